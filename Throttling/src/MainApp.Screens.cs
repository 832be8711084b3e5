/*
 * Builds one ink window per connected display and keeps the view model's pressed flag in step with
 * those windows. SecondaryScreenRefresher is the entry point. It handles the windows from its
 * previous run, then maps ScreenWindowFactory over Screen.AllScreens to build each display's
 * window on the parent window's dispatcher. It then merges every window's pressed stream into
 * ToolsViewModel.InkWindowPressed through AnyTrueChecker and BehaviorSubjectPusher. Each window is
 * described by a six-part tuple: the window, its index, stroke and text getters, a visibility
 * setter and a pressed observable, which the selector, predicate and hider classes take apart.
 * Mutable FSharpRef cells for the stroke history, the current window list and the live
 * subscription are shared by reference between these closures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Ink;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

public static partial class MainApp
{
    /// <summary>
    /// Two-argument closure used with Seq.mapIndexed. It takes a display's position and its Screen
    /// and returns the tuple describing the ink window built for that display, with construction
    /// moved onto the parent window's UI thread.
    /// </summary>
    [System.Serializable]
    internal sealed class ScreenWindowFactory : OptimizedClosures.FSharpFunc<int, System.Windows.Forms.Screen, Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>
    {
        /// <summary>
        /// Every field below except parentWindow is passed unchanged to InkWindowState. The refs
        /// and subjects are the same instances the refresher holds, so all windows built in one
        /// refresh share one stroke history and one undo stream.
        /// </summary>
        public FSharpTypeFunc subscribeOnThread;

        public ViewModel.ViewModel.ToolsViewModel viewModel;

        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        public BehaviorSubject<Stroke[]> inkStrokes;

        public IEnumerable<TextSurface.TextItem> initialTextItems;

        public Subject<FSharpMap<int, Tuple<Stroke[], UIElement[]>>> newUndoStateObv;

        public FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistory;

        public FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistoryPlusHead;

        public FSharpFunc<int, FSharpFunc<FSharpMap<int, Tuple<Stroke[], UIElement[]>>, Tuple<Stroke[], UIElement[]>>> getUndoStateFromMap;

        public FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit> takeScreenshot;

        public BehaviorSubject<bool> whiteScreen;

        /// <summary>
        /// Only its Dispatcher is used, to run window construction on the thread that owns this
        /// window.
        /// </summary>
        public Window parentWindow;

        /// <summary>
        /// Copied from the bool given to SecondaryScreenRefresher.Invoke, so it is the same for
        /// every display in one refresh.
        /// </summary>
        public bool first;

        internal ScreenWindowFactory(FSharpTypeFunc subscribeOnThread, ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, BehaviorSubject<Stroke[]> inkStrokes, IEnumerable<TextSurface.TextItem> initialTextItems, Subject<FSharpMap<int, Tuple<Stroke[], UIElement[]>>> newUndoStateObv, FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistoryPlusHead, FSharpFunc<int, FSharpFunc<FSharpMap<int, Tuple<Stroke[], UIElement[]>>, Tuple<Stroke[], UIElement[]>>> getUndoStateFromMap, FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit> takeScreenshot, BehaviorSubject<bool> whiteScreen, Window parentWindow, bool first)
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

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the caller blocks until the delegate for screen i
        /// has run. It is called once per entry of Screen.AllScreens, with i counting up from 0.
        /// </summary>
        public override Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>> Invoke(int i, System.Windows.Forms.Screen screenInfo)
        {
            // Starts as None, which is null at run time. The InkWindowState delegate must store
            // Some tuple here, because the value is read as soon as the dispatcher call returns.
            FSharpRef<FSharpOption<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>> result = new FSharpRef<FSharpOption<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>>(null);
            this.parentWindow.Dispatcher.Invoke(new System.Action(new InkWindowState(this.subscribeOnThread, this.viewModel, this.settingsVewModel, this.inkStrokes, this.initialTextItems, this.newUndoStateObv, this.strokeHistory, this.strokeHistoryPlusHead, this.getUndoStateFromMap, this.takeScreenshot, this.whiteScreen, this.first, i, screenInfo, result).Invoke));
            // Reading Value needs the cell to hold Some. If it still held None, this would
            // dereference null and throw.
            return result.contents.Value;
        }
    }

    /// <summary>
    /// Identity function, so Seq.exists can test the booleans themselves rather than a property of
    /// them.
    /// </summary>
    [Serializable]
    internal sealed class IdentityBool : FSharpFunc<bool, bool>
    {
        public override bool Invoke(bool x)
        {
            return x;
        }

        internal IdentityBool()
        {
        }
    }

    [Serializable]
    internal sealed class AnyTrueChecker : FSharpFunc<IList<bool>, bool>
    {
        /// <summary>
        /// True when at least one window reports pressed. For example, [false; true; false] gives
        /// true, while all false or an empty list gives false. Cast&lt;bool&gt; lets the IList from
        /// CombineLatest be used as an F# seq.
        /// </summary>
        public override bool Invoke(IList<bool> pressedStates)
        {
            return SeqModule.Exists<bool>(new IdentityBool(), SeqModule.Cast<bool>(pressedStates));
        }

        internal AnyTrueChecker()
        {
        }
    }

    /// <summary>
    /// Projects a window tuple to its sixth item, the pressed observable. The other items are
    /// unpacked but not used.
    /// </summary>
    [Serializable]
    internal sealed class SecondaryScreenObservableSelector : FSharpFunc<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>, IObservable<bool>>
    {
        public override IObservable<bool> Invoke(Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>> tupledArg)
        {
            Window window = tupledArg.Item1;
            int index = tupledArg.Item2;
            FSharpFunc<Unit, IEnumerable<Stroke>> getStrokes = tupledArg.Item3;
            FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>> getTextItems = tupledArg.Item4;
            FSharpFunc<bool, Unit> setVisible = tupledArg.Item5;
            IObservable<bool> pressed = tupledArg.Item6;
            return pressed;
        }
    }

    /// <summary>
    /// Wraps a BehaviorSubject as an F# callback so ObservableModule.subscribe can push values into
    /// it.
    /// </summary>
    [Serializable]
    internal sealed class BehaviorSubjectPusher : FSharpFunc<bool, Unit>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public BehaviorSubject<bool> subject;

        internal BehaviorSubjectPusher(BehaviorSubject<bool> subject)
        {
            this.subject = subject;
        }

        public override Unit Invoke(bool value)
        {
            this.subject.OnNext(value);
            // null is the run-time value of F# unit.
            return null;
        }
    }

    /// <summary>
    /// Rebuilds the windows for all displays. Invoking it again replaces both the windows and the
    /// pressed subscription left by the previous call.
    /// </summary>
    [Serializable]
    internal sealed class SecondaryScreenRefresher : FSharpFunc<bool, Unit>
    {
        public FSharpTypeFunc subscribeOnThread;

        public ViewModel.ViewModel.ToolsViewModel viewModel;

        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;

        public BehaviorSubject<Stroke[]> inkStrokes;

        public IEnumerable<TextSurface.TextItem> initialTextItems;

        public Subject<FSharpMap<int, Tuple<Stroke[], UIElement[]>>> newUndoStateObv;

        public FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistory;

        public FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistoryPlusHead;

        public FSharpFunc<int, FSharpFunc<FSharpMap<int, Tuple<Stroke[], UIElement[]>>, Tuple<Stroke[], UIElement[]>>> getUndoStateFromMap;

        public FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit> takeScreenshot;

        public BehaviorSubject<bool> whiteScreen;

        public Window parentWindow;

        /// <summary>
        /// Written at the end of Invoke and read at its start, so each call can pass on exactly the
        /// tuples the previous call created.
        /// </summary>
        public FSharpRef<FSharpList<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>> lastSecondaryScreens;

        /// <summary>
        /// Holds the subscription feeding InkWindowPressed after any Invoke. Each call disposes it
        /// and replaces it.
        /// </summary>
        public FSharpRef<FSharpOption<IDisposable>> mousePressedDisp;

        internal SecondaryScreenRefresher(FSharpTypeFunc subscribeOnThread, ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, BehaviorSubject<Stroke[]> inkStrokes, IEnumerable<TextSurface.TextItem> initialTextItems, Subject<FSharpMap<int, Tuple<Stroke[], UIElement[]>>> newUndoStateObv, FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistoryPlusHead, FSharpFunc<int, FSharpFunc<FSharpMap<int, Tuple<Stroke[], UIElement[]>>, Tuple<Stroke[], UIElement[]>>> getUndoStateFromMap, FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit> takeScreenshot, BehaviorSubject<bool> whiteScreen, Window parentWindow, FSharpRef<FSharpList<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>> lastSecondaryScreens, FSharpRef<FSharpOption<IDisposable>> mousePressedDisp)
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

        /// <summary>
        /// first is forwarded to ScreenWindowFactory and reaches every display's window in this
        /// refresh.
        /// </summary>
        public override Unit Invoke(bool first)
        {
            // Runs before any new window is made, so the previous call's windows are handed to
            // CloseWindowOnDispatcher before a new set is built for the same displays.
            ListModule.Iterate(new CloseWindowOnDispatcher(), this.lastSecondaryScreens.contents);
            // ToList forces the lazy mapIndexed, so every window is created right here. Each
            // display costs one blocking dispatcher call, taken in AllScreens order with indexes
            // 0, 1, 2 and so on.
            FSharpList<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>> secondaryScreens = SeqModule.ToList(SeqModule.MapIndexed(new ScreenWindowFactory(this.subscribeOnThread, this.viewModel, this.settingsVewModel, this.inkStrokes, this.initialTextItems, this.newUndoStateObv, this.strokeHistory, this.strokeHistoryPlusHead, this.getUndoStateFromMap, this.takeScreenshot, this.whiteScreen, this.parentWindow, first), System.Windows.Forms.Screen.AllScreens));
            // The old subscription is disposed before the new one is made, so InkWindowPressed
            // stops taking values from the replaced windows' streams.
            FSharpOption<IDisposable> previousSubscription = this.mousePressedDisp.contents;
            if (previousSubscription != null)
            {
                previousSubscription.Value.Dispose();
            }
            FSharpRef<FSharpOption<IDisposable>> subscriptionRef = this.mousePressedDisp;
            AnyTrueChecker anyPressed = new AnyTrueChecker();
            IEnumerable<IObservable<bool>> pressedStreams = ListModule.Map(new SecondaryScreenObservableSelector(), secondaryScreens);
            // CombineLatest emits only after every window's stream has produced a value. From then
            // on, each change emits the latest values of all streams. For example, two screens
            // reporting (false, true) are mapped to true.
            IObservable<bool> anyWindowPressed = FSharp.Control.Reactive.ObservableModule.map<IList<bool>, bool>(anyPressed, System.Reactive.Linq.Observable.CombineLatest<bool>(pressedStreams));
            BehaviorSubject<bool> inkWindowPressed = this.viewModel.InkWindowPressed;
            // Stored as Some so the next Invoke can dispose it.
            subscriptionRef.contents = FSharpOption<IDisposable>.Some(FSharp.Control.Reactive.ObservableModule.subscribe<bool>(new BehaviorSubjectPusher(inkWindowPressed), anyWindowPressed));
            // Saved last, after the subscription is in place, so the next call works on exactly
            // these windows.
            this.lastSecondaryScreens.contents = secondaryScreens;
            return null;
        }
    }

    /// <summary>
    /// Matches by position alone: index 0 gives true, every other index gives false, and the
    /// ScreenInfo argument is ignored.
    /// </summary>
    [Serializable]
    internal sealed class PrimaryScreenPredicate : OptimizedClosures.FSharpFunc<int, InkWindow.ScreenInfo, bool>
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
    /// Hides one display's window by calling its visibility setter, the fifth tuple item, with
    /// false. The unit it returns is that setter's own result.
    /// </summary>
    [Serializable]
    internal sealed class SecondaryWindowHider : FSharpFunc<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>, Unit>
    {
        public override Unit Invoke(Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>> tupledArg)
        {
            Window window = tupledArg.Item1;
            int index = tupledArg.Item2;
            FSharpFunc<Unit, IEnumerable<Stroke>> getStrokes = tupledArg.Item3;
            FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>> getTextItems = tupledArg.Item4;
            FSharpFunc<bool, Unit> setVisible = tupledArg.Item5;
            IObservable<bool> pressed = tupledArg.Item6;
            return setVisible.Invoke(false);
        }
    }

    [Serializable]
    internal sealed partial class SecondaryScreenCloser : FSharpFunc<Unit, Unit>
    {
        /// <summary>
        /// These are the same ref cells the refresher and factory hold, so a write through any
        /// holder is seen here too.
        /// </summary>
        public FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistory;

        public FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistoryPlusHead;

        /// <summary>
        /// Shares the refresher's cell, so it reflects whichever window list the latest refresh
        /// stored.
        /// </summary>
        public FSharpRef<FSharpList<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>> lastSecondaryScreens;

        internal SecondaryScreenCloser(FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Tuple<Stroke[], UIElement[]>>>> strokeHistoryPlusHead, FSharpRef<FSharpList<Tuple<Window, int, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<bool, Unit>, IObservable<bool>>>> lastSecondaryScreens)
        {
            this.strokeHistory = strokeHistory;
            this.strokeHistoryPlusHead = strokeHistoryPlusHead;
            this.lastSecondaryScreens = lastSecondaryScreens;
        }
    }
}
