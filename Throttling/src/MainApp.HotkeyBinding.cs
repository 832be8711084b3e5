/*
 * Wires the user's configured hotkeys to view-model actions once a routed event reaches this
 * handler. Invoke reads the current synchronization context and hooks the parent window's message
 * procedure with a HotKeyWindowHook. It then passes each hotkey setting through BindHotkey,
 * pairing a binder object with a flag and the action to run. HotKeyManager listening starts only
 * after every binding is in place.
 */
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Reactive.Subjects;
using Microsoft.FSharp.Core;
using ViewModel;
using static ViewModel.ViewModel;
using HotkeyChord = System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>;

public static partial class MainApp
{
    internal sealed partial class HotkeyBindingHandler : FSharpFunc<RoutedEventArgs, Unit>
    {
        /// <summary>
        /// Runs as an F# function from RoutedEventArgs to Unit, so it can be passed wherever F#
        /// code expects a curried event callback.
        /// </summary>
        public override Unit Invoke(RoutedEventArgs args)
        {
            // Captured on the thread raising the event. Each binder gets this context alongside
            // the view models and window.
            var context = SynchronizationContext.Current;
            // Gets the Win32 message source behind parentWindow, whose handle is read through
            // WindowInteropHelper, so a hook can be attached to its window procedure.
            var source = HwndSource.FromHwnd(new WindowInteropHelper(parentWindow).Handle);
            source.AddHook(new HwndSourceHook(new HotKeyWindowHook().Invoke));

            // Each line builds a fresh binder, then applies it to a boolean flag, an action taking
            // Unit, and the BehaviorSubject holding that hotkey's current chord. The flag is true
            // for the line, ellipse, rectangle, arrow, text, whiteboard and blackboard bindings
            // and false for the rest.
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, new InkVisibleHotkeyAction(viewModel), settingsVewModel.InkVisibleHotkey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, new BrushModeHotkeyAction(viewModel, BrushMode.Cursor), settingsVewModel.CursorHotkey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, new BrushModeHotkeyAction(viewModel, BrushMode.Pen), settingsVewModel.PencilHotkey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), true, new BrushModeHotkeyAction(viewModel, BrushMode.Line), settingsVewModel.LineHotKey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), true, new BrushModeHotkeyAction(viewModel, BrushMode.Ellipse), settingsVewModel.EllipseHotKey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), true, new BrushModeHotkeyAction(viewModel, BrushMode.Rectangle), settingsVewModel.RectangleHotKey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), true, new BrushModeHotkeyAction(viewModel, BrushMode.Arrow), settingsVewModel.ArrowHotKey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), true, new BrushModeHotkeyAction(viewModel, BrushMode.Text), settingsVewModel.TextHotKey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, new BrushModeHotkeyAction(viewModel, BrushMode.Highlighter), settingsVewModel.HighlighterHotkey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, new BrushModeHotkeyAction(viewModel, BrushMode.Eraser), settingsVewModel.EraserHotkey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, new SubjectNextForwarder(viewModel.PenSizeUp), settingsVewModel.StrokeSizeUpHotkey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, new SubjectNextForwarder(viewModel.PenSizeDown), settingsVewModel.StrokeSizeDownHotkey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, toggleLastColor, settingsVewModel.LastColorHotkey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, new SubjectNextForwarder(viewModel.ClearClicked), settingsVewModel.ClearScreenHotkey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), true, new WhiteboardHotkeyAction(viewModel), settingsVewModel.WhiteboardHotKey);
            // Of these bindings, only the blackboard hotkey uses BlackboardHotkeyHandler as its
            // binder.
            BindHotkey(new BlackboardHotkeyHandler(viewModel, settingsVewModel, parentWindow, context), true, new BlackboardHotkeyAction(viewModel), settingsVewModel.BlackboardHotKey);
            BindHotkey(new ShortcutBindingFactoryAlt(viewModel, settingsVewModel, parentWindow, context), false, new TriggerUndoHandler(viewModel), settingsVewModel.UndoHotkey);
            // The screenshot hotkey uses ShortcutBindingFactoryThird as its binder.
            BindHotkey(new ShortcutBindingFactoryThird(viewModel, settingsVewModel, parentWindow, context), false, new TakeScreenshotHotkeyAction(viewModel), settingsVewModel.TakeScreenshotHotkey);

            // Called once, after all the bindings above.
            HotKeyManager.startListening();
            // F# represents Unit as null in compiled code, so null is the unit result.
            return null;
        }

        private static void BindHotkey(
            FSharpFunc<bool, FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<BehaviorSubject<HotkeyChord>, Unit>>> binder,
            bool flag,
            FSharpFunc<Unit, Unit> action,
            BehaviorSubject<HotkeyChord> hotkey)
        {
            // The binder is curried. InvokeFast applies the flag and the action in one call and
            // yields a function over the hotkey subject, which is then invoked with it.
            FSharpFunc<bool, FSharpFunc<Unit, Unit>>.InvokeFast(binder, flag, action).Invoke(hotkey);
        }
    }
}
