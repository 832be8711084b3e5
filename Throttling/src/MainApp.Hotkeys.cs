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
            viewModel.BrushMode.OnNext(mode);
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
            viewModel.InkVisible.OnNext(!viewModel.InkVisible.Value);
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
            BehaviorSubject<WhiteboardMode> subject = viewModel.WhiteboardMode;
            WhiteboardMode nextMode;
            if (viewModel.WhiteboardMode.Value.Tag == WhiteboardMode.Tags.Off)
            {
                nextMode = WhiteboardMode.White;
            }
            else
            {
                nextMode = WhiteboardMode.Off;
            }

            subject.OnNext(nextMode);
            return null;
        }
    }
}
