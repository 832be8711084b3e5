using System;
using System.Collections.Generic;
using System.Linq;

public static partial class MainApp
{
    /// <summary>
    /// Builds one overlay window for a screen, given the screen's position in Screen.AllScreens and
    /// the screen itself. It returns the window, its index, getters for its strokes and text items,
    /// a visibility setter, and its pressed stream.
    /// </summary>
    [System.Serializable]
    internal sealed class ScreenWindowFactory : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, System.Windows.Forms.Screen, System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>>
    {
        public Microsoft.FSharp.Core.FSharpTypeFunc subscribeOnThread;

        public ViewModel.ViewModel.ToolsViewModel viewModel;

        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        public System.Reactive.Subjects.BehaviorSubject<System.Windows.Ink.Stroke[]> inkStrokes;

        public IEnumerable<TextSurface.TextItem> initialTextItems;

        public System.Reactive.Subjects.Subject<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>> newUndoStateObv;

        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistory;

        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistoryPlusHead;

        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>> getUndoStateFromMap;

        public Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Microsoft.FSharp.Core.FSharpOption<System.Windows.Rect>, bool>, Microsoft.FSharp.Core.Unit> takeScreenshot;

        public System.Reactive.Subjects.BehaviorSubject<bool> whiteScreen;

        public System.Windows.Window parentWindow;

        public bool first;

        internal ScreenWindowFactory(Microsoft.FSharp.Core.FSharpTypeFunc subscribeOnThread, ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, System.Reactive.Subjects.BehaviorSubject<System.Windows.Ink.Stroke[]> inkStrokes, IEnumerable<TextSurface.TextItem> initialTextItems, System.Reactive.Subjects.Subject<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>> newUndoStateObv, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistory, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistoryPlusHead, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>> getUndoStateFromMap, Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Microsoft.FSharp.Core.FSharpOption<System.Windows.Rect>, bool>, Microsoft.FSharp.Core.Unit> takeScreenshot, System.Reactive.Subjects.BehaviorSubject<bool> whiteScreen, System.Windows.Window parentWindow, bool first)
        {
            this.subscribeOnThread = subscribeOnThread;
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
            this.inkStrokes = inkStrokes;
            this.initialTextItems = initialTextItems;
            this.newUndoStateObv = newUndoStateObv;
            this.strokeHistory = strokeHistory;
            this.strokeHistoryPlusHead = strokeHistoryPlusHead;
            this.getUndoStateFromMap = getUndoStateFromMap;
            this.takeScreenshot = takeScreenshot;
            this.whiteScreen = whiteScreen;
            this.parentWindow = parentWindow;
            this.first = first;
        }

        public override System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>> Invoke(int i, System.Windows.Forms.Screen screenInfo)
        {
            // This cell lets the dispatched work hand its tuple back across the thread boundary,
            // since a System.Action cannot return a value.
            Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>>> result = new Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>>>(null);
            // The window has to be built on the dispatcher thread of the parent window, because
            // WPF objects belong to the thread that creates them. Dispatcher.Invoke blocks until
            // the work is done, so the result cell is filled in before it is read below.
            this.parentWindow.Dispatcher.Invoke(new System.Action(new InkWindowState(this.subscribeOnThread, this.viewModel, this.settingsVewModel, this.inkStrokes, this.initialTextItems, this.newUndoStateObv, this.strokeHistory, this.strokeHistoryPlusHead, this.getUndoStateFromMap, this.takeScreenshot, this.whiteScreen, this.first, i, screenInfo, result).Invoke));
            // Value is read right after the synchronous dispatch. If the dispatched work never set
            // the result cell, this read fails instead of returning a missing window.
            return result.contents.Value;
        }
    }

    [Serializable]
    internal sealed class IdentityBool : Microsoft.FSharp.Core.FSharpFunc<bool, bool>
    {
        public override bool Invoke(bool x)
        {
            return x;
        }

        internal IdentityBool()
        {
        }
    }

    /// <summary>
    /// Reduces the latest pressed flags of all overlays to one value for the toolbar.
    /// </summary>
    [Serializable]
    internal sealed class AnyTrueChecker : Microsoft.FSharp.Core.FSharpFunc<IList<bool>, bool>
    {
        public override bool Invoke(IList<bool> pressedStates)
        {
            // Returns true when any overlay reports pressed. With no overlays the result is false.
            return Microsoft.FSharp.Collections.SeqModule.Exists<bool>(new IdentityBool(), Microsoft.FSharp.Collections.SeqModule.Cast<bool>(pressedStates));
        }

        internal AnyTrueChecker()
        {
        }
    }

    /// <summary>
    /// Takes the pressed stream out of an overlay tuple. The remaining fields are unpacked only to
    /// name them.
    /// </summary>
    [Serializable]
    internal sealed class SecondaryScreenObservableSelector : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>, System.IObservable<bool>>
    {
        public override System.IObservable<bool> Invoke(System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>> tupledArg)
        {
            System.Windows.Window window = tupledArg.Item1;
            int index = tupledArg.Item2;
            Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>> getStrokes = tupledArg.Item3;
            Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>> getTextItems = tupledArg.Item4;
            Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit> setVisible = tupledArg.Item5;
            System.IObservable<bool> pressed = tupledArg.Item6;
            return pressed;
        }
    }

    /// <summary>
    /// Forwards each value to the subject it wraps, so that subscribers of the subject see the
    /// combined pressed state.
    /// </summary>
    [Serializable]
    internal sealed class BehaviorSubjectPusher : Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.Reactive.Subjects.BehaviorSubject<bool> subject;

        internal BehaviorSubjectPusher(System.Reactive.Subjects.BehaviorSubject<bool> subject)
        {
            this.subject = subject;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(bool value)
        {
            this.subject.OnNext(value);
            return null;
        }
    }

    /// <summary>
    /// Rebuilds every per-screen overlay when called. The argument is handed to each window it
    /// creates. The reference cells for the last window list and the pressed subscription carry
    /// state from one call to the next.
    /// </summary>
    [Serializable]
    internal sealed class SecondaryScreenRefresher : Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>
    {
        public Microsoft.FSharp.Core.FSharpTypeFunc subscribeOnThread;

        public ViewModel.ViewModel.ToolsViewModel viewModel;

        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        public System.Reactive.Subjects.BehaviorSubject<System.Windows.Ink.Stroke[]> inkStrokes;

        public IEnumerable<TextSurface.TextItem> initialTextItems;

        public System.Reactive.Subjects.Subject<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>> newUndoStateObv;

        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistory;

        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistoryPlusHead;

        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>> getUndoStateFromMap;

        public Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Microsoft.FSharp.Core.FSharpOption<System.Windows.Rect>, bool>, Microsoft.FSharp.Core.Unit> takeScreenshot;

        public System.Reactive.Subjects.BehaviorSubject<bool> whiteScreen;

        public System.Windows.Window parentWindow;

        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>>> lastSecondaryScreens;

        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.IDisposable>> mousePressedDisp;

        internal SecondaryScreenRefresher(Microsoft.FSharp.Core.FSharpTypeFunc subscribeOnThread, ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, System.Reactive.Subjects.BehaviorSubject<System.Windows.Ink.Stroke[]> inkStrokes, IEnumerable<TextSurface.TextItem> initialTextItems, System.Reactive.Subjects.Subject<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>> newUndoStateObv, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistory, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistoryPlusHead, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>> getUndoStateFromMap, Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Microsoft.FSharp.Core.FSharpOption<System.Windows.Rect>, bool>, Microsoft.FSharp.Core.Unit> takeScreenshot, System.Reactive.Subjects.BehaviorSubject<bool> whiteScreen, System.Windows.Window parentWindow, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>>> lastSecondaryScreens, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.IDisposable>> mousePressedDisp)
        {
            this.subscribeOnThread = subscribeOnThread;
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
            this.inkStrokes = inkStrokes;
            this.initialTextItems = initialTextItems;
            this.newUndoStateObv = newUndoStateObv;
            this.strokeHistory = strokeHistory;
            this.strokeHistoryPlusHead = strokeHistoryPlusHead;
            this.getUndoStateFromMap = getUndoStateFromMap;
            this.takeScreenshot = takeScreenshot;
            this.whiteScreen = whiteScreen;
            this.parentWindow = parentWindow;
            this.lastSecondaryScreens = lastSecondaryScreens;
            this.mousePressedDisp = mousePressedDisp;
        }

        public override Microsoft.FSharp.Core.Unit Invoke(bool first)
        {
            // Every overlay built on the previous refresh is closed before any new window is
            // created, so an overlay is never left open for a screen that has since been removed.
            // On the first call the list may hold no entries, and the iteration then does nothing.
            Microsoft.FSharp.Collections.ListModule.Iterate((Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>, Microsoft.FSharp.Core.Unit>)new CloseWindowOnDispatcher(), this.lastSecondaryScreens.contents);
            // Screen.AllScreens is read afresh on each refresh, so the window count follows the
            // current display setup. MapIndexed passes each screen's position as the index, and
            // ToList forces every window to be built right here, not lazily later, so each overlay
            // exists before the pressed streams are wired up.
            Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>> secondaryScreens = Microsoft.FSharp.Collections.SeqModule.ToList((IEnumerable<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>>)Microsoft.FSharp.Collections.SeqModule.MapIndexed((Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<System.Windows.Forms.Screen, System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>>>)new ScreenWindowFactory(this.subscribeOnThread, this.viewModel, this.settingsVewModel, this.inkStrokes, this.initialTextItems, this.newUndoStateObv, this.strokeHistory, this.strokeHistoryPlusHead, this.getUndoStateFromMap, this.takeScreenshot, this.whiteScreen, this.parentWindow, first), (System.Collections.Generic.IEnumerable<System.Windows.Forms.Screen>)System.Windows.Forms.Screen.AllScreens));
            // The old pressed subscription is disposed before the new one is stored, so events
            // from closed windows can no longer reach the toolbar. Without this, a stale stream
            // could keep pushing its last pressed state into InkWindowPressed.
            Microsoft.FSharp.Core.FSharpOption<System.IDisposable> previousSubscription = this.mousePressedDisp.contents;
            // An empty option is held as null, which is the state before the first refresh, when
            // there is no subscription yet to dispose.
            if (previousSubscription != null)
            {
                previousSubscription.Value.Dispose();
            }
            Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.IDisposable>> subscriptionRef = this.mousePressedDisp;
            AnyTrueChecker anyPressed = new AnyTrueChecker();
            System.Collections.Generic.IEnumerable<System.IObservable<bool>> pressedStreams = Microsoft.FSharp.Collections.ListModule.Map((Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>, System.IObservable<bool>>)new SecondaryScreenObservableSelector(), secondaryScreens);
            // CombineLatest emits only after every overlay's pressed stream has produced at least
            // one value, and after that on every change. The map then folds the latest set into
            // one flag, for example [false, true, false] gives true.
            System.IObservable<bool> anyWindowPressed = FSharp.Control.Reactive.ObservableModule.map<System.Collections.Generic.IList<bool>, bool>(anyPressed, System.Reactive.Linq.Observable.CombineLatest<bool>(pressedStreams));
            System.Reactive.Subjects.BehaviorSubject<bool> inkWindowPressed = this.viewModel.InkWindowPressed;
            // The toolbar's BehaviorSubject receives the combined flag. The handle is kept so the
            // next refresh can detach it, and the same reference cell is shared by every call of
            // this refresher.
            subscriptionRef.contents = Microsoft.FSharp.Core.FSharpOption<System.IDisposable>.Some(FSharp.Control.Reactive.ObservableModule.subscribe<bool>(new BehaviorSubjectPusher(inkWindowPressed), anyWindowPressed));
            // The new list is stored only after the subscription is in place, so the next refresh
            // closes exactly the windows that this call created.
            this.lastSecondaryScreens.contents = secondaryScreens;
            return null;
        }
    }

    /// <summary>
    /// Index 0 is taken as the first entry of the screen sequence. The screen value itself is not
    /// consulted.
    /// </summary>
    [Serializable]
    internal sealed class PrimaryScreenPredicate : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, InkWindow.ScreenInfo, bool>
    {
        public override bool Invoke(int i, InkWindow.ScreenInfo screen)
        {
            return i == 0;
        }

        internal PrimaryScreenPredicate()
        {
        }
    }

    /// <summary>
    /// Hides an overlay through its visibility setter and leaves the window open.
    /// </summary>
    [Serializable]
    internal sealed class SecondaryWindowHider : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>, Microsoft.FSharp.Core.Unit>
    {
        public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>> tupledArg)
        {
            System.Windows.Window window = tupledArg.Item1;
            int index = tupledArg.Item2;
            Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>> getStrokes = tupledArg.Item3;
            Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>> getTextItems = tupledArg.Item4;
            Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit> setVisible = tupledArg.Item5;
            System.IObservable<bool> pressed = tupledArg.Item6;
            return setVisible.Invoke(false);
        }
    }

    [Serializable]
    internal sealed partial class SecondaryScreenCloser : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
    {
        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistory;

        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistoryPlusHead;

        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>>> lastSecondaryScreens;

        internal SecondaryScreenCloser(Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistory, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>>>> strokeHistoryPlusHead, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>>> lastSecondaryScreens)
        {
            this.strokeHistory = strokeHistory;
            this.strokeHistoryPlusHead = strokeHistoryPlusHead;
            this.lastSecondaryScreens = lastSecondaryScreens;
        }
    }
}
