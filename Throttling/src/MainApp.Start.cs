using System;
using System.Collections.Generic;
using System.Diagnostics;
using Rectangle = System.Drawing.Rectangle;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Ink;
using FSharp.Control.Reactive;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using ObservableModule = FSharp.Control.Reactive.ObservableModule;
using static ViewModel.ViewModel;
using Layer = System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>;
using SecondaryScreen = System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>;
using Window = System.Windows.Window;
using Color = ViewModel.ViewModel.Color;

/// <summary>
/// The start: loadWindow creates the view models, the host window, the overlays, the undo
/// history, the licence state and the update check, and joins the closures of MainApp*.cs.
/// </summary>
public static partial class MainApp
{
    internal static Window loadWindow()
    {
        EPSettings settings = LoadSettings(Throttling.StartupValues.Settings);
        EPSettings defaults = Throttling.StartupValues.Settings;
        Lang systemLang = Lang.English;
        Lang lang = settings.Language != null && settings.Language.Value is LangugaeMode.Specified specified ? specified.Item : systemLang;
        // The tools window goes back to its place only while the screens are laid out as when it
        // was saved.
        Rectangle virtualScreen = SystemInformation.VirtualScreen;
        FSharpOption<Tuple<int, int>> windowPosition =
            settings.LastScreenSize != null && settings.LastScreenSize.Value.Equals(new Tuple<int, int>(virtualScreen.Width, virtualScreen.Height))
                ? settings.LastScreenPos : null;
        var viewModel = new ToolsViewModel(settings.BrushSize, OrDefault(settings.BrushColor, defaults.BrushColor, white), lang,
            OrDefault(settings.LineToolTipShown, null, false), OrDefault(settings.EllipseToolTipShown, null, false),
            OrDefault(settings.RectangleToolTipShown, null, false), OrDefault(settings.ArrowToolTipShown, null, false), windowPosition);
        var settingsVewModel = new SettingsViewModel(settings.InkVisibleHotkey, settings.CursorHotkey, settings.PencilHotkey,
            settings.HighlighterHotkey, settings.EraserHotkey, settings.UndoHotkey, settings.ClearHotkey, settings.ScreenshotHotkey,
            settings.StrokeSizeUpHotKey, settings.StrokSizeDownHotKey,
            OrDefault(settings.LineHotKey, defaults.LineHotKey, null), OrDefault(settings.EllipseHotKey, defaults.EllipseHotKey, null),
            OrDefault(settings.RectangleHotKey, defaults.RectangleHotKey, null), OrDefault(settings.ArrowHotKey, defaults.ArrowHotKey, null),
            OrDefault(settings.TextHotKey, defaults.TextHotKey, null), OrDefault(settings.WhiteboardHotKey, defaults.WhiteboardHotKey, null),
            OrDefault(settings.BlackboardHotKey, defaults.BlackboardHotKey, null), OrDefault(settings.LastColorHotKey, defaults.LastColorHotKey, null),
            settings.EnableHotkeys, OrDefault(settings.HideProTools, null, false), settings.RememberContentWhenClosed,
            OrDefault(settings.SaveScreenshotMode, defaults.SaveScreenshotMode, SaveScreenShotMode.Ask),
            OrDefault(settings.SaveScreenshotFolder, defaults.SaveScreenshotFolder, ""),
            OrDefault(settings.ScreenshotOfRegion, defaults.ScreenshotOfRegion, true));

        // The licence stored in settings.json is kept, but not trusted by itself: only a Success
        // from the licence server, for its code asked again here, makes the status Licenced.
        var licencingStatus = new BehaviorSubject<LicencingStatus>(LicencingStatus.NotLicenced);
        var currentLicence = new FSharpRef<FSharpOption<LicenceSettings>>(settings.Licence);
        ObservableModule.subscribe(new BoolSubjectForwarder(viewModel.isPro), ObservableModule.map(new LicencedFilter(), licencingStatus));
        var activate = new ActivationCodeHandler(viewModel, systemLang, settingsVewModel, licencingStatus, currentLicence);
        var upgradeViewModel = new UpgradeViewModel(activate);
        if (settings.Licence != null)
        {
            FSharpAsync.Start(FSharpAsync.Ignore(activate.Invoke(settings.Licence.Value.activationCode)), null);
        }

        // The host window: never seen, it carries the hotkeys on its handle and owns the tools
        // window; the overlays are built on its dispatcher.
        var parentWindow = new Window
        {
            Width = 0, Height = 0, Left = -100, Top = -100, WindowStyle = WindowStyle.None,
            ShowInTaskbar = false, ShowActivated = false, ResizeMode = ResizeMode.NoResize,
        };

        FSharpTypeFunc subscribeOnThread = new InkWindow.SubscribeFactory();
        var strokeHistory = new FSharpRef<FSharpList<FSharpMap<int, Layer>>>(FSharpList<FSharpMap<int, Layer>>.Empty);
        var strokeHistoryPlusHead = new FSharpRef<FSharpList<FSharpMap<int, Layer>>>(FSharpList<FSharpMap<int, Layer>>.Empty);
        var newUndoStateObv = new System.Reactive.Subjects.Subject<FSharpMap<int, Layer>>();
        var lastSecondaryScreens = new FSharpRef<FSharpList<SecondaryScreen>>(FSharpList<SecondaryScreen>.Empty);
        var takeScreenshot = new CaptureTupleHandler(viewModel, settingsVewModel);
        var refreshScreens = new SecondaryScreenRefresher(subscribeOnThread, viewModel, settingsVewModel,
            new BehaviorSubject<Stroke[]>(new Stroke[0]), Enumerable.Empty<TextSurface.TextItem>(), newUndoStateObv, strokeHistory,
            strokeHistoryPlusHead, new UndoLayerSelector(), takeScreenshot, new BehaviorSubject<bool>(false), parentWindow,
            lastSecondaryScreens, new FSharpRef<FSharpOption<IDisposable>>(null));

        ObservableModule.subscribe(new UndoHandler(strokeHistory, strokeHistoryPlusHead, newUndoStateObv), viewModel.UndoClicked);
        ObservableModule.subscribe(new SecondaryScreenCloser(strokeHistory, strokeHistoryPlusHead, lastSecondaryScreens), viewModel.ClearClicked);
        ObservableModule.subscribe(new DefaultCaptureHandler(viewModel, settingsVewModel), viewModel.TakeScreenshotClicked);
        var lastColor = new FSharpRef<Color>(viewModel.CurrentColor.Value);
        ObservableModule.subscribe(new ColorHistoryRecorder(lastColor, new FSharpRef<Color>(viewModel.CurrentColor.Value)), viewModel.CurrentColor);
        FSharpFunc<Unit, Unit> toggleLastColor = new LastColorToggler(viewModel, lastColor);

        CommonExtensions.AddToObservable(RuntimeHelpers.CreateEvent<UnhandledExceptionEventHandler, UnhandledExceptionEventArgs>(
            new AddUnhandledExceptionHandler(AppDomain.CurrentDomain), new RemoveUnhandledExceptionHandler(AppDomain.CurrentDomain),
            new UnhandledExceptionHandlerFactory()), new UnhandledExceptionLogger());
        // On Loaded, in this order: the overlays, then the tools window above them, then the hotkeys.
        CommonExtensions.AddToObservable(RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(
            new LoadedEventSubscriber(parentWindow), new LoadedEventUnsubscriber(parentWindow), new RoutedEventHandlerFactory3()),
            new ScreensLoader(refreshScreens, strokeHistory, strokeHistoryPlusHead));
        CommonExtensions.AddToObservable(RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(
            new LoadedEventSubscriber(parentWindow), new LoadedEventUnsubscriber(parentWindow), new RoutedEventHandlerFactory3()),
            new AboutClickHandler(subscribeOnThread, viewModel, systemLang, settingsVewModel, upgradeViewModel, parentWindow,
                lastSecondaryScreens, licencingStatus, currentLicence));
        CommonExtensions.AddToObservable(RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(
            new AddLoadedHandler(parentWindow), new RemoveLoadedHandler(parentWindow), new RoutedEventHandlerFactory()),
            new HotkeyBindingHandler(viewModel, settingsVewModel, toggleLastColor, parentWindow));
        // A display change rebuilds the overlays (DisplayChangeMonitor throttles the system event).
        ObservableModule.subscribe(new ScreensRebuilder(refreshScreens, strokeHistory, strokeHistoryPlusHead), System.Reactive.Linq.Observable.Skip(InkWindow.loadAndResChange, 1));

        FSharpAsync.Start(new DelayedUpdateCheck(viewModel, new FSharpRef<string>(""), new FSharpRef<string>(""),
            new FSharpRef<string>(""), parentWindow).Invoke(null), null);
        return parentWindow;
    }

    static T OrDefault<T>(FSharpOption<T> value, FSharpOption<T> fallback, T last) =>
        value != null ? value.Value : fallback != null ? fallback.Value : last;

    /// <summary>Is the first version newer than the second, from part index on (a missing part is 0).</summary>
    internal static bool isNewerVersion(int[] latest, int[] current, int index)
    {
        if (index >= latest.Length && index >= current.Length)
        {
            return false;
        }
        int l = index < latest.Length ? latest[index] : 0;
        int c = index < current.Length ? current[index] : 0;
        return l != c ? l > c : isNewerVersion(latest, current, index + 1);
    }

    /// <summary>Pushes a new head state: the old head becomes the state undo goes back to.</summary>
    internal static void PushHistoryState(FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead, FSharpMap<int, Layer> state)
    {
        strokeHistory.contents = strokeHistoryPlusHead.contents;
        strokeHistoryPlusHead.contents = FSharpList<FSharpMap<int, Layer>>.Cons(state, strokeHistoryPlusHead.contents);
    }

    /// <summary>After a clear: the blank overlays are the state undo goes back to, and no further.</summary>
    internal static void ResetStrokeHistory(FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead, Unit unit)
    {
        strokeHistory.contents = FSharpList<FSharpMap<int, Layer>>.Empty;
        strokeHistoryPlusHead.contents = FSharpList<FSharpMap<int, Layer>>.Cons(MapModule.Empty<int, Layer>(), FSharpList<FSharpMap<int, Layer>>.Empty);
    }

    /// <summary>Copies a layer, so the state pushed by PushCopyOfLatest shares no array with the one before.</summary>
    [Serializable]
    internal sealed class LayerCopier : OptimizedClosures.FSharpFunc<int, Layer, Layer>
    {
        public override Layer Invoke(int index, Layer layer) => new Layer(layer.Item1.ToArray(), layer.Item2.ToArray());
    }

    /// <summary>Records a new state of the overlay at index: its layer in a copy of the latest map.</summary>
    [Serializable]
    internal sealed class UndoStateRecorder : FSharpFunc<InkWindow.UndoState, Unit>
    {
        public FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory;
        public FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead;
        public int index;

        internal UndoStateRecorder(FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead, int index)
        {
            this.strokeHistory = strokeHistory;
            this.strokeHistoryPlusHead = strokeHistoryPlusHead;
            this.index = index;
        }

        public override Unit Invoke(InkWindow.UndoState state)
        {
            FSharpMap<int, Layer> latest = strokeHistoryPlusHead.contents.IsEmpty
                ? MapModule.Empty<int, Layer>() : strokeHistoryPlusHead.contents.Head;
            Layer layer = GetLayerAt(index, latest);
            Layer next = state is InkWindow.UndoState.Stroke strokes ? new Layer(strokes.Item, layer.Item2)
                : state is InkWindow.UndoState.Text text ? new Layer(layer.Item1, text.Item)
                : new Layer(((InkWindow.UndoState.Composit)state).Item1, ((InkWindow.UndoState.Composit)state).Item2);
            PushHistoryState(strokeHistory, strokeHistoryPlusHead, latest.Add(index, next));
            return null;
        }
    }

    /// <summary>getUndoStateFromMap: the layer of one overlay in a state.</summary>
    [Serializable]
    internal sealed class UndoLayerSelector : OptimizedClosures.FSharpFunc<int, FSharpMap<int, Layer>, Layer>
    {
        public override Layer Invoke(int index, FSharpMap<int, Layer> map) => GetLayerAt(index, map);
    }

    /// <summary>
    /// UndoClicked: drops the head state and puts the one before back on every overlay; the last
    /// state of the history is the base, which undo does not go past.
    /// </summary>
    [Serializable]
    internal sealed class UndoHandler : FSharpFunc<Unit, Unit>
    {
        public FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory;
        public FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead;
        public System.Reactive.Subjects.Subject<FSharpMap<int, Layer>> newUndoStateObv;

        internal UndoHandler(FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead, System.Reactive.Subjects.Subject<FSharpMap<int, Layer>> newUndoStateObv)
        {
            this.strokeHistory = strokeHistory;
            this.strokeHistoryPlusHead = strokeHistoryPlusHead;
            this.newUndoStateObv = newUndoStateObv;
        }

        public override Unit Invoke(Unit unitVar)
        {
            FSharpList<FSharpMap<int, Layer>> rest = strokeHistory.contents;
            if (rest.IsEmpty)
            {
                return null;
            }
            strokeHistoryPlusHead.contents = rest;
            strokeHistory.contents = rest.Tail;
            newUndoStateObv.OnNext(rest.Head);
            return null;
        }
    }

    /// <summary>Remembers the colour used before the current one.</summary>
    [Serializable]
    internal sealed class ColorHistoryRecorder : FSharpFunc<Color, Unit>
    {
        public FSharpRef<Color> lastColor;
        public FSharpRef<Color> currentColor;

        internal ColorHistoryRecorder(FSharpRef<Color> lastColor, FSharpRef<Color> currentColor)
        {
            this.lastColor = lastColor;
            this.currentColor = currentColor;
        }

        public override Unit Invoke(Color color)
        {
            if (!color.Equals(currentColor.contents))
            {
                lastColor.contents = currentColor.contents;
                currentColor.contents = color;
            }
            return null;
        }
    }

    /// <summary>toggleLastColor: swaps the current colour with the one used before.</summary>
    [Serializable]
    internal sealed class LastColorToggler : FSharpFunc<Unit, Unit>
    {
        public ToolsViewModel viewModel;
        public FSharpRef<Color> lastColor;

        internal LastColorToggler(ToolsViewModel viewModel, FSharpRef<Color> lastColor)
        {
            this.viewModel = viewModel;
            this.lastColor = lastColor;
        }

        public override Unit Invoke(Unit unitVar)
        {
            viewModel.CurrentColor.OnNext(lastColor.contents);
            return null;
        }
    }

    [Serializable]
    internal sealed class UnhandledExceptionLogger : FSharpFunc<UnhandledExceptionEventArgs, Unit>
    {
        public override Unit Invoke(UnhandledExceptionEventArgs args)
        {
            Trace.TraceError("unhandled exception: " + args.ExceptionObject);
            return null;
        }
    }

    /// <summary>Builds the first overlays once the host window is loaded, on its dispatcher.</summary>
    [Serializable]
    internal sealed class ScreensLoader : FSharpFunc<RoutedEventArgs, Unit>
    {
        public FSharpFunc<bool, Unit> refreshScreens;
        public FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory;
        public FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead;

        internal ScreensLoader(FSharpFunc<bool, Unit> refreshScreens, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead)
        {
            this.refreshScreens = refreshScreens;
            this.strokeHistory = strokeHistory;
            this.strokeHistoryPlusHead = strokeHistoryPlusHead;
        }

        public override Unit Invoke(RoutedEventArgs args)
        {
            refreshScreens.Invoke(true);
            // The content the overlays start with (each seeded its layer) is the base state.
            strokeHistoryPlusHead.contents = FSharpList<FSharpMap<int, Layer>>.Cons(strokeHistoryPlusHead.contents.Head, FSharpList<FSharpMap<int, Layer>>.Empty);
            strokeHistory.contents = FSharpList<FSharpMap<int, Layer>>.Empty;
            return null;
        }
    }

    /// <summary>
    /// A display change: the overlays are built anew, each with its screen's content in the latest
    /// state; the states they record as they are built hold that same content and are dropped, so
    /// undo goes back to the state before it.
    /// </summary>
    [Serializable]
    internal sealed class ScreensRebuilder : FSharpFunc<Unit, Unit>
    {
        public FSharpFunc<bool, Unit> refreshScreens;
        public FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory;
        public FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead;

        internal ScreensRebuilder(FSharpFunc<bool, Unit> refreshScreens, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead)
        {
            this.refreshScreens = refreshScreens;
            this.strokeHistory = strokeHistory;
            this.strokeHistoryPlusHead = strokeHistoryPlusHead;
        }

        public override Unit Invoke(Unit unitVar)
        {
            FSharpList<FSharpMap<int, Layer>> history = strokeHistory.contents;
            FSharpList<FSharpMap<int, Layer>> historyPlusHead = strokeHistoryPlusHead.contents;
            refreshScreens.Invoke(false);
            strokeHistory.contents = history;
            strokeHistoryPlusHead.contents = historyPlusHead;
            return null;
        }
    }

    /// <summary>
    /// The content of an overlay kept across runs: its strokes as ink serialized format, and its
    /// text items.
    /// </summary>
    internal static string ContentFileName(int index) => "content" + index + ".json";

    internal sealed partial class ScreenContent
    {
        internal void Invoke()
        {
            var strokes = new StrokeCollection(getStrokes.Invoke(null));
            using (var isf = new MemoryStream())
            {
                strokes.Save(isf);
                saveFile(ContentFileName(index), new Tuple<byte[], TextSurface.TextItem[]>(isf.ToArray(), getText.Invoke(null).ToArray()));
            }
        }
    }

    /// <summary>The content saved for overlay index, or none.</summary>
    internal static Tuple<Stroke[], IEnumerable<TextSurface.TextItem>> LoadScreenContent(int index)
    {
        try
        {
            Tuple<byte[], TextSurface.TextItem[]> content = loadFile<Tuple<byte[], TextSurface.TextItem[]>>(ContentFileName(index));
            return new Tuple<Stroke[], IEnumerable<TextSurface.TextItem>>(new StrokeCollection(new MemoryStream(content.Item1)).ToArray(), content.Item2);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>Quit: saves the settings and, while remember content is on, each overlay's content.</summary>
    internal sealed partial class ToolsViewSubscription
    {
        public override Unit Invoke(Unit unitVar)
        {
            SaveSettings(viewModel, systemLang, settingsVewModel, currentLicence, null);
            if (settingsVewModel.RememberContentWhenClosed.Value)
            {
                ListModule.Iterate(new ShowOnSecondaryScreen(), lastSecondaryScreens.contents);
            }
            System.Windows.Application.Current.Shutdown();
            return null;
        }
    }
}
