using System;
using System.Diagnostics;
using System.Reactive.Subjects;
using Microsoft.FSharp.Core;
using static ViewModel.ViewModel;

/// <summary>
/// The hotkey actions that HotkeyBindingHandler (MainApp.HotkeyBinding.cs) binds beside the ones in
/// MainApp.cs: each does to the view model what its tool button does.
/// </summary>
public static partial class MainApp
{
    /// <summary>
    /// Selects a tool: the cursor, pencil, highlighter, eraser, text and shape hotkeys differ only
    /// by the BrushMode they push.
    /// </summary>
    [Serializable]
    internal sealed class BrushModeHotkeyAction : FSharpFunc<Unit, Unit>
    {
        public ToolsViewModel viewModel;

        public BrushMode mode;

        [DebuggerNonUserCode]
        internal BrushModeHotkeyAction(ToolsViewModel viewModel, BrushMode mode)
        {
            this.viewModel = viewModel;
            this.mode = mode;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            ((SubjectBase<BrushMode>)viewModel.BrushMode).OnNext(mode);
            return null;
        }
    }

    [Serializable]
    internal sealed class InkVisibleHotkeyAction : FSharpFunc<Unit, Unit>
    {
        public ToolsViewModel viewModel;

        [DebuggerNonUserCode]
        internal InkVisibleHotkeyAction(ToolsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            ((SubjectBase<bool>)viewModel.InkVisible).OnNext(!viewModel.InkVisible.Value);
            return null;
        }
    }

    /// <summary>
    /// The whiteboard counterpart of BlackboardHotkeyAction: from Off (tag 2) to White, from White
    /// or Black to Off.
    /// </summary>
    [Serializable]
    internal sealed class WhiteboardHotkeyAction : FSharpFunc<Unit, Unit>
    {
        public ToolsViewModel viewModel;

        [DebuggerNonUserCode]
        internal WhiteboardHotkeyAction(ToolsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            BehaviorSubject<WhiteboardMode> a = viewModel.WhiteboardMode;
            WhiteboardMode b;
            if (viewModel.WhiteboardMode.Value.Tag == 2)
            {
                b = WhiteboardMode.White;
            }
            else
            {
                b = WhiteboardMode.Off;
            }

            ((SubjectBase<WhiteboardMode>)a).OnNext(b);
            return null;
        }
    }
}
