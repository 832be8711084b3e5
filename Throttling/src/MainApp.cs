using System;

public static partial class MainApp
{
    /// <summary>
    /// Curried shortcut binder for the blackboard toggle: bool, then the action to run, then the
    /// subject holding the shortcut as (modifiers, optional modifier, optional modifier, key). Each
    /// call stage returns a new function object and keeps no state of its own.
    /// </summary>
    [System.Serializable]
    internal sealed class BlackboardHotkeyHandler  : Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>>>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        public System.Windows.Window parentWindow;

        /// <summary>
        /// Captured so that CreateHotkeyRegistration can receive it along with the other values; this class itself never
        /// posts anything to the context.
        /// </summary>
        public System.Threading.SynchronizationContext context;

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
        public override Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> Invoke(bool arg00)
        {
            Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> a = MainApp.CreateHotkeyRegistration(viewModel, settingsVewModel, parentWindow, context, arg00);
            return new MainApp.BinderFactoryAdapter(a);
        }
    }

    [System.Serializable]
    internal sealed class BlackboardHotkeyAction  : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        [System.Diagnostics.DebuggerNonUserCode]
        internal BlackboardHotkeyAction(ViewModel.ViewModel.ToolsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar0)
        {
            // The subject is read once into a local, but the test below reads
            // viewModel.WhiteboardMode again. Both reads must refer to the same subject; replacing
            // the property's subject between them would test one subject and push to another.
            System.Reactive.Subjects.BehaviorSubject<ViewModel.ViewModel.WhiteboardMode> a = viewModel.WhiteboardMode;
            ViewModel.ViewModel.WhiteboardMode b;
            // Tag 2 is Off, the third case of WhiteboardMode (White, Black, Off): from Off the
            // shortcut switches the board to Black, and from Black or White it switches it Off.
            // Reordering the cases of WhiteboardMode changes which one is tag 2 and silently
            // changes this branch.
            if (viewModel.WhiteboardMode.Value.Tag == 2)
            {
                b = ViewModel.ViewModel.WhiteboardMode.Black;
            }
            else
            {
                b = ViewModel.ViewModel.WhiteboardMode.Off;
            }

            ((System.Reactive.Subjects.SubjectBase<ViewModel.ViewModel.WhiteboardMode>)a).OnNext(b);
            // F# represents unit as null in compiled code, so returning null here is the normal
            // unit result.
            return null;
        }
    }

    /// <summary>
    /// Lets a handler written against IObservable accept the BehaviorSubject that holds a shortcut.
    /// It makes no copy of the stream and adds no filtering of its own.
    /// </summary>
    [System.Serializable]
    internal sealed class KeyStreamAdapter  : Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit> innerHandler;

        [System.Diagnostics.DebuggerNonUserCode]
        internal KeyStreamAdapter(Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit> innerHandler)
        {
            this.innerHandler = innerHandler;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>> arg20)
        {
            // The cast only widens BehaviorSubject to IObservable, so the inner handler subscribes
            // to the same subject. Because it is a BehaviorSubject, a new subscriber gets the
            // current shortcut tuple at once and then each later change.
            return innerHandler.Invoke((System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>)arg20);
        }
    }

    /// <summary>
    /// Middle stage of the curried binder: receives the action and returns a KeyStreamAdapter
    /// around what the factory builds for it.
    /// </summary>
    [System.Serializable]
    internal sealed class BinderFactoryAdapter  : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> binderFactory;

        [System.Diagnostics.DebuggerNonUserCode]
        internal BinderFactoryAdapter(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> binderFactory)
        {
            this.binderFactory = binderFactory;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> arg10)
        {
            // The action is passed straight to the factory; this adapter adds no behaviour beyond
            // wrapping the result so it can take a BehaviorSubject key stream.
            Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit> a = binderFactory.Invoke(arg10);
            return new MainApp.KeyStreamAdapter(a);
        }
    }

    /// <summary>
    /// Same shape as BlackboardHotkeyHandler and built from the same CreateHotkeyRegistration
    /// call; it differs only in the wrapper classes it returns, so the three factories must stay in
    /// step if CreateHotkeyRegistration's signature changes.
    /// </summary>
    [System.Serializable]
    internal sealed class ShortcutBindingFactoryAlt  : Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>>>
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

        public override Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> Invoke(bool arg00)
        {
            // The four captured values are passed to CreateHotkeyRegistration in the same order as in the other
            // factories; swapping any of them here would bind the shortcut to the wrong window or
            // context.
            Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> a = MainApp.CreateHotkeyRegistration(viewModel, settingsVewModel, parentWindow, context, arg00);
            return new MainApp.BinderFactoryAdapter(a);
        }
    }

    [System.Serializable]
    internal sealed class TriggerUndoHandler  : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        [System.Diagnostics.DebuggerNonUserCode]
        internal TriggerUndoHandler(ViewModel.ViewModel.ToolsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar0)
        {
            ((System.Reactive.Subjects.SubjectBase<Microsoft.FSharp.Core.Unit>)viewModel.UndoClicked).OnNext((Microsoft.FSharp.Core.Unit)null);
            return null;
        }
    }

    /// <summary>
    /// Identical in behaviour to KeyStreamAdapter; kept as a separate type for the third binder
    /// chain.
    /// </summary>
    [System.Serializable]
    internal sealed class KeyStreamForwarder  : Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit> innerHandler;

        [System.Diagnostics.DebuggerNonUserCode]
        internal KeyStreamForwarder(Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit> innerHandler)
        {
            this.innerHandler = innerHandler;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>> arg20)
        {
            return innerHandler.Invoke((System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>)arg20);
        }
    }

    /// <summary>
    /// Identical in behaviour to BinderFactoryAdapter, returning KeyStreamForwarder instead.
    /// </summary>
    [System.Serializable]
    internal sealed class BinderFactoryForwarder  : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> binderFactory;

        [System.Diagnostics.DebuggerNonUserCode]
        internal BinderFactoryForwarder(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> binderFactory)
        {
            this.binderFactory = binderFactory;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> arg10)
        {
            Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit> a = binderFactory.Invoke(arg10);
            return new MainApp.KeyStreamForwarder(a);
        }
    }

    /// <summary>
    /// Third instance of the curried binder; apart from the wrapper classes it returns, it behaves
    /// like ShortcutBindingFactoryAlt.
    /// </summary>
    [System.Serializable]
    internal sealed class ShortcutBindingFactoryThird  : Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>>>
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

        public override Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.Reactive.Subjects.BehaviorSubject<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> Invoke(bool arg00)
        {
            Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<System.IObservable<System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>>, Microsoft.FSharp.Core.Unit>> a = MainApp.CreateHotkeyRegistration(viewModel, settingsVewModel, parentWindow, context, arg00);
            return new MainApp.BinderFactoryForwarder(a);
        }
    }

    [System.Serializable]
    internal sealed class TakeScreenshotHotkeyAction  : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        [System.Diagnostics.DebuggerNonUserCode]
        internal TakeScreenshotHotkeyAction(ViewModel.ViewModel.ToolsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar0)
        {
            ((System.Reactive.Subjects.SubjectBase<Microsoft.FSharp.Core.Unit>)viewModel.TakeScreenshotClicked).OnNext((Microsoft.FSharp.Core.Unit)null);
            return null;
        }
    }

    [System.Serializable]
    internal sealed partial class HotkeyBindingHandler  : Microsoft.FSharp.Core.FSharpFunc<System.Windows.RoutedEventArgs, Microsoft.FSharp.Core.Unit>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;

        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        /// <summary>
        /// A unit-to-unit action stored as-is for later calls; it is not invoked while this handler
        /// is being constructed.
        /// </summary>
        public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> toggleLastColor;

        public System.Windows.Window parentWindow;

        [System.Diagnostics.DebuggerNonUserCode]
        internal HotkeyBindingHandler(ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> toggleLastColor, System.Windows.Window parentWindow)
        {
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
            this.toggleLastColor = toggleLastColor;
            this.parentWindow = parentWindow;
        }
    }
}
