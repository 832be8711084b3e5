/*
 * Builds keyboard shortcut bindings for a tools view model out of curried functions, each stage a
 * class that stores what it needs and returns the next stage. A factory such as
 * BlackboardHotkeyHandler stores the tools view model, the settings view model, the window and a
 * SynchronizationContext. Called with a bool, it passes all five values to
 * CreateHotkeyRegistration and wraps the result. That result next takes an action such as
 * BlackboardHotkeyAction, TriggerUndoHandler or TakeScreenshotHotkeyAction, and last a
 * BehaviorSubject of shortcut tuples. The stages must be called in that order, bool, then action,
 * then subject, and only the last one returns Unit.
 */
using System;
using System.Reactive.Subjects;
using System.Windows.Input;
using Microsoft.FSharp.Core;

public static partial class MainApp
{
    /// <summary>
    /// Curried factory: bool, then a Unit-to-Unit action, then a BehaviorSubject of (ModifierKeys,
    /// optional ModifierKeys, optional ModifierKeys, Key) tuples, ending in Unit.
    /// </summary>
    [System.Serializable]
    internal sealed class BlackboardHotkeyHandler  : FSharpFunc<bool, FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>>>
    {
        /// <summary>
        /// Passed unchanged as the first argument of CreateHotkeyRegistration each time Invoke
        /// runs.
        /// </summary>
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        /// <summary>
        /// Second argument of CreateHotkeyRegistration; the field name is used as it stands.
        /// </summary>
        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        /// <summary>
        /// Third argument of CreateHotkeyRegistration.
        /// </summary>
        public System.Windows.Window parentWindow;

        /// <summary>
        /// Captured so that CreateHotkeyRegistration can receive it along with the other values; this class itself never
        /// posts anything to the context.
        /// </summary>
        public System.Threading.SynchronizationContext context;

        /// <summary>
        /// Only stores the four values; nothing is checked here, so a null reaches
        /// CreateHotkeyRegistration only when Invoke is called.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal BlackboardHotkeyHandler(ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, System.Windows.Window parentWindow, System.Threading.SynchronizationContext context)
        {
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
            this.parentWindow = parentWindow;
            this.context = context;
        }

        /// <summary>
        /// Partial application: the bool is handed to CreateHotkeyRegistration together with the
        /// captured view model, settings, window and context, and the result still waits for an
        /// action and a key stream. The BinderFactoryAdapter wrapper lets that result accept a
        /// BehaviorSubject where CreateHotkeyRegistration expects an IObservable.
        /// </summary>
        public override FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>> Invoke(bool arg00)
        {
            return new MainApp.BinderFactoryAdapter(MainApp.CreateHotkeyRegistration(viewModel, settingsVewModel, parentWindow, context, arg00));
        }
    }

    /// <summary>
    /// Action for the whiteboard shortcut; it can be given as the second stage of any factory above
    /// or below.
    /// </summary>
    [System.Serializable]
    internal sealed class BlackboardHotkeyAction  : FSharpFunc<Unit, Unit>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        [System.Diagnostics.DebuggerNonUserCode]
        internal BlackboardHotkeyAction(ViewModel.ViewModel.ToolsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Reads the current mode from the subject's Value, picks the next mode and pushes it back
        /// onto the same subject.
        /// </summary>
        public override Unit Invoke(Unit unitVar0)
        {
            BehaviorSubject<ViewModel.ViewModel.WhiteboardMode> subject = viewModel.WhiteboardMode;
            ViewModel.ViewModel.WhiteboardMode nextMode;
            // From Off the shortcut switches the board to Black, and from Black or White it
            // switches it Off.
            if (viewModel.WhiteboardMode.Value.Tag == ViewModel.ViewModel.WhiteboardMode.Tags.Off)
            {
                nextMode = ViewModel.ViewModel.WhiteboardMode.Black;
            }
            else
            {
                nextMode = ViewModel.ViewModel.WhiteboardMode.Off;
            }

            // OnNext makes the new mode the subject's Value, so the next press reads it. Two
            // presses starting from Off give Off, Black, Off, and one press from White gives Off.
            subject.OnNext(nextMode);
            // Unit has no instance to return, so null stands for the unit value, as it does
            // throughout this file.
            return null;
        }
    }

    /// <summary>
    /// Last stage of the BlackboardHotkeyHandler and ShortcutBindingFactoryAlt chain; it takes the
    /// key-tuple subject and returns Unit.
    /// </summary>
    [System.Serializable]
    internal sealed class KeyStreamAdapter  : FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>
    {
        /// <summary>
        /// Function returned by CreateHotkeyRegistration once the bool and the action were applied;
        /// it accepts any IObservable of key tuples.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit> innerHandler;

        [System.Diagnostics.DebuggerNonUserCode]
        internal KeyStreamAdapter(FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit> innerHandler)
        {
            this.innerHandler = innerHandler;
        }

        public override Unit Invoke(BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> arg20)
        {
            // The subject is passed on as an IObservable, so the inner handler subscribes
            // to the same subject. Because it is a BehaviorSubject, a new subscriber gets the
            // current shortcut tuple at once and then each later change.
            return innerHandler.Invoke(arg20);
        }
    }

    /// <summary>
    /// Middle stage: it takes the action and returns a KeyStreamAdapter that still waits for the
    /// key subject.
    /// </summary>
    [System.Serializable]
    internal sealed class BinderFactoryAdapter  : FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>>
    {
        /// <summary>
        /// The partly applied CreateHotkeyRegistration result, already holding the bool and the
        /// four stored values.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>> binderFactory;

        [System.Diagnostics.DebuggerNonUserCode]
        internal BinderFactoryAdapter(FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>> binderFactory)
        {
            this.binderFactory = binderFactory;
        }

        public override FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit> Invoke(FSharpFunc<Unit, Unit> arg10)
        {
            // binderFactory runs as soon as the action arrives, before any key subject exists, and
            // each call builds a new KeyStreamAdapter around what it returns.
            return new MainApp.KeyStreamAdapter(binderFactory.Invoke(arg10));
        }
    }

    /// <summary>
    /// Same shape as BlackboardHotkeyHandler and built from the same CreateHotkeyRegistration
    /// call; it differs only in the wrapper classes it returns, so the three factories must stay in
    /// step if CreateHotkeyRegistration's signature changes.
    /// </summary>
    [System.Serializable]
    internal sealed class ShortcutBindingFactoryAlt  : FSharpFunc<bool, FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>>>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        public System.Windows.Window parentWindow;

        public System.Threading.SynchronizationContext context;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ShortcutBindingFactoryAlt(ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, System.Windows.Window parentWindow, System.Threading.SynchronizationContext context)
        {
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
            this.parentWindow = parentWindow;
            this.context = context;
        }

        public override FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>> Invoke(bool arg00)
        {
            // The four captured values are passed to CreateHotkeyRegistration in the same order as in the other
            // factories; swapping any of them here would bind the shortcut to the wrong window or
            // context.
            return new MainApp.BinderFactoryAdapter(MainApp.CreateHotkeyRegistration(viewModel, settingsVewModel, parentWindow, context, arg00));
        }
    }

    /// <summary>
    /// Action that signals an undo by pushing the unit value onto the view model's UndoClicked
    /// subject.
    /// </summary>
    [System.Serializable]
    internal sealed class TriggerUndoHandler  : FSharpFunc<Unit, Unit>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        [System.Diagnostics.DebuggerNonUserCode]
        internal TriggerUndoHandler(ViewModel.ViewModel.ToolsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            // The null is the unit value and carries no data; only the fact that UndoClicked fired
            // matters to its subscribers.
            viewModel.UndoClicked.OnNext(null);
            return null;
        }
    }

    /// <summary>
    /// Same behaviour as KeyStreamAdapter: it passes the subject straight on as an IObservable. It
    /// is the last stage of the ShortcutBindingFactoryThird chain.
    /// </summary>
    [System.Serializable]
    internal sealed class KeyStreamForwarder  : FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit> innerHandler;

        [System.Diagnostics.DebuggerNonUserCode]
        internal KeyStreamForwarder(FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit> innerHandler)
        {
            this.innerHandler = innerHandler;
        }

        public override Unit Invoke(BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> arg20)
        {
            return innerHandler.Invoke(arg20);
        }
    }

    /// <summary>
    /// Same behaviour as BinderFactoryAdapter, except that it returns a KeyStreamForwarder as the
    /// last stage.
    /// </summary>
    [System.Serializable]
    internal sealed class BinderFactoryForwarder  : FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>> binderFactory;

        [System.Diagnostics.DebuggerNonUserCode]
        internal BinderFactoryForwarder(FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>> binderFactory)
        {
            this.binderFactory = binderFactory;
        }

        public override FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit> Invoke(FSharpFunc<Unit, Unit> arg10)
        {
            return new MainApp.KeyStreamForwarder(binderFactory.Invoke(arg10));
        }
    }

    /// <summary>
    /// Third factory of the same shape: a bool, then an action, then the key subject.
    /// </summary>
    [System.Serializable]
    internal sealed class ShortcutBindingFactoryThird  : FSharpFunc<bool, FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>>>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        public System.Windows.Window parentWindow;

        public System.Threading.SynchronizationContext context;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ShortcutBindingFactoryThird(ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, System.Windows.Window parentWindow, System.Threading.SynchronizationContext context)
        {
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
            this.parentWindow = parentWindow;
            this.context = context;
        }

        public override FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>> Invoke(bool arg00)
        {
            // The arguments go to CreateHotkeyRegistration in the same order as in the other two
            // factories; only the wrapper returned differs.
            return new MainApp.BinderFactoryForwarder(MainApp.CreateHotkeyRegistration(viewModel, settingsVewModel, parentWindow, context, arg00));
        }
    }

    /// <summary>
    /// Action that pushes the unit value onto TakeScreenshotClicked, so each press of the bound
    /// shortcut raises one notification there.
    /// </summary>
    [System.Serializable]
    internal sealed class TakeScreenshotHotkeyAction  : FSharpFunc<Unit, Unit>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        [System.Diagnostics.DebuggerNonUserCode]
        internal TakeScreenshotHotkeyAction(ViewModel.ViewModel.ToolsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            // As with UndoClicked, the null is the unit value; each call emits exactly one item.
            viewModel.TakeScreenshotClicked.OnNext(null);
            return null;
        }
    }

    [System.Serializable]
    internal sealed partial class HotkeyBindingHandler  : FSharpFunc<System.Windows.RoutedEventArgs, Unit>
    {
        /// <summary>
        /// HotkeyBindingHandler is a function from RoutedEventArgs to Unit, so it fits a WPF routed
        /// event. It stores the values a binding needs, but unlike the factories it holds no
        /// SynchronizationContext.
        /// </summary>
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        /// <summary>
        /// Has the same Unit-to-Unit shape as the action classes in this file, so it can be used
        /// wherever one of those actions is accepted.
        /// </summary>
        public FSharpFunc<Unit, Unit> toggleLastColor;

        public System.Windows.Window parentWindow;

        /// <summary>
        /// Only stores the four values; nothing is checked here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal HotkeyBindingHandler(ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, FSharpFunc<Unit, Unit> toggleLastColor, System.Windows.Window parentWindow)
        {
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
            this.toggleLastColor = toggleLastColor;
            this.parentWindow = parentWindow;
        }
    }
}
