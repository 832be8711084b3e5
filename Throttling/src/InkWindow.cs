/*
 * Builds the ink overlay window and the helpers its input handling uses. It uses reflection into
 * WPF's DPI internals so the window runs without WPF's DPI scaling, and a stylus plug-in
 * multiplies raw pen points by the current uiScale value. The ink canvas, text, shape, tooltip and
 * capture surfaces share one ScaleTransform on the root grid. Touch and stylus strokes are tracked
 * in a dictionary keyed by input type and device id: a press creates and registers a stroke, a
 * move appends points, and a release removes it and signals completion. Undo states are recorded
 * only while undoInProgress is false.
 */
using FSharp.Control.Reactive;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.FSharp.Core.CompilerServices;

public static partial class InkWindow
{
    /// <summary>
    /// Win32 per-monitor DPI query; the return value is an HRESULT, and the two DPI values come
    /// back through the ref parameters.
    /// </summary>
    [DllImport("shcore.dll")]
    public static extern uint GetDpiForMonitor(IntPtr hmonitor, int dpiType, ref uint dpiX, ref uint dpiY);

    [DllImport("user32.dll")]
    public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

    [DllImport("gdi32.dll")]
    public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    internal static FSharpFunc<IObservable<T>, IDisposable> subscribeWith<T>(FSharpFunc<T, Unit> func)
    {
        // One helper under the names the closures use (SubscribeOnUiThread, SubscribeOnContext): the
        // callbacks run on the synchronization context of the thread that subscribes.
        return new ObservableSubscriber<T>(func);
    }

    /// <summary>
    /// Rewrites the points of a raw stylus packet in place before later plug-ins see them. For
    /// example, with uiScale at 1.5, a point at (100, 40) becomes (150, 60).
    /// </summary>
    internal static void scaleStylusInput(BehaviorSubject<double> uiScale, RawStylusInput rawInput)
    {
        var pts = rawInput.GetStylusPoints();
        // The clone is filled while the original is read, and the whole collection is set back at
        // the end.
        var newPts = pts.Clone();

        double scale;
        // Device id 0 keeps its points unscaled; every other id is multiplied by whatever uiScale
        // holds when the packet arrives.
        switch (rawInput.StylusDeviceId)
        {
            case 0:
                scale = 1.0;
                break;
            default:
                scale = uiScale.Value;
                break;
        }

        for (int i = 0; i < pts.Count; i++)
        {
            var stylusPoint = pts[i];
            stylusPoint.X = stylusPoint.X * scale;
            stylusPoint.Y = stylusPoint.Y * scale;
            // StylusPoint is a struct, so the scaled copy has to be stored back; changing
            // stylusPoint alone would change nothing in newPts.
            newPts[i] = stylusPoint;
        }

        rawInput.SetStylusPoints(newPts);
    }

    /// <summary>
    /// Turns a stylus or touch event into its runtime args type, the device id, and a function that
    /// reads the event's points relative to a given element, so callers can treat both kinds of
    /// input the same way.
    /// </summary>
    internal static Tuple<Type, int, FSharpFunc<TElement, StylusPointCollection>> getInputDeviceInfo<TElement>(EventArgs te) where TElement : IInputElement
    {
        Type type = te.GetType();
        Tuple<int, FSharpFunc<TElement, StylusPointCollection>> device;

        var stylusArgs = te as StylusEventArgs;
        if (stylusArgs != null)
        {
            device = new Tuple<int, FSharpFunc<TElement, StylusPointCollection>>(
                stylusArgs.StylusDevice.Id,
                FSharpFunc<TElement, StylusPointCollection>.FromConverter(element => stylusArgs.GetStylusPoints(element)));
        }
        else
        {
            var touchArgs = te as TouchEventArgs;
            if (touchArgs != null)
            {
                // A touch event yields a one-point collection at the touch position. Pressure and
                // other stylus data are not carried over.
                device = new Tuple<int, FSharpFunc<TElement, StylusPointCollection>>(
                    touchArgs.TouchDevice.Id,
                    FSharpFunc<TElement, StylusPointCollection>.FromConverter(element =>
                    {
                        var touchPoint = touchArgs.GetTouchPoint(element);
                        return new StylusPointCollection(new[] { new StylusPoint(touchPoint.Position.X, touchPoint.Position.Y) });
                    }));
            }
            else
            {
                // Any other EventArgs type has no device to read and ends here with
                // MatchFailureException.
                throw new MatchFailureException("C:\\Users\\developer\\Projects\\EpicPen\\InkWindow.fs", 298, 26);
            }
        }

        return new Tuple<Type, int, FSharpFunc<TElement, StylusPointCollection>>(type, device.Item1, device.Item2);
    }

    /// <summary>
    /// Called on a press. The key pairs the input type with the device id, so a stylus and a touch
    /// device with equal ids are tracked apart.
    /// </summary>
    internal static void startTouchStroke(InkOverlayWindow window,
                                          Dictionary<Tuple<Type, int>, Stroke> touchStrokes,
                                          Dictionary<Tuple<Type, int>, Point> touchDowns,
                                          Type inputType,
                                          int deviceId,
                                          FSharpFunc<InkCanvas, StylusPointCollection> getStylusPoints)
    {
        // Any earlier stroke for this device leaves tracking but stays on the canvas. Outside Ink
        // mode no new stroke replaces it, so without this later moves would keep extending the old
        // stroke.
        if (touchStrokes.ContainsKey(new Tuple<Type, int>(inputType, deviceId)))
        {
            Tuple<Type, int> key = new Tuple<Type, int>(inputType, deviceId);
            touchStrokes.Remove(key);
        }

        if (window.inkCanvas.EditingMode == InkCanvasEditingMode.Ink)
        {
            // The default attributes are cloned, so later pen size or colour changes don't alter
            // this stroke. The Stroke constructor needs at least one point, and the press supplies
            // it.
            var stroke = new Stroke(getStylusPoints.Invoke(window.inkCanvas), window.inkCanvas.DefaultDrawingAttributes.Clone());

            touchStrokes[new Tuple<Type, int>(inputType, deviceId)] = stroke;

            // The first point of the stroke is saved as the device's press position.
            touchDowns[new Tuple<Type, int>(inputType, deviceId)] = new Point(stroke.StylusPoints[0].X, stroke.StylusPoints[0].Y);
            window.inkCanvas.Strokes.Add(stroke);
        }
    }

    /// <summary>
    /// A touch or stylus move: the points of the event are added to the stroke that its device
    /// started; a device with no live stroke (the pen was not in Ink mode at the press) adds none.
    /// </summary>
    internal static void EndTouchStroke(InkOverlayWindow window,
                                        Dictionary<Tuple<Type, int>, Stroke> touchStrokes,
                                        Type inputType,
                                        int deviceId,
                                        FSharpFunc<InkCanvas, StylusPointCollection> getStylusPoints)
    {
        Stroke stroke;
        if (touchStrokes.TryGetValue(new Tuple<Type, int>(inputType, deviceId), out stroke))
        {
            stroke.StylusPoints.Add(getStylusPoints.Invoke(window.inkCanvas));
        }
    }

    /// <summary>
    /// A touch or stylus release: the device's stroke is finished, so it leaves tracking, and the
    /// view model hears that a pen stroke was completed, as it does for a mouse stroke.
    /// </summary>
    internal static void HandleToolTouch(ViewModel.ViewModel.ToolsViewModel viewModel,
                                         Dictionary<Tuple<Type, int>, Stroke> touchStrokes,
                                         Type inputType,
                                         int deviceId,
                                         FSharpFunc<IInputElement, StylusPointCollection> getStylusPoints)
    {
        // Remove returns true only when a stroke was tracked, so PenStrokeCompleted fires at most
        // once per stroke, and a release that started outside Ink mode signals nothing.
        if (touchStrokes.Remove(new Tuple<Type, int>(inputType, deviceId)))
        {
            viewModel.PenStrokeCompleted.OnNext(null);
        }
    }

    /// <summary>
    /// Records the canvas strokes as an undo step after a user edit (collected, erased, replaced);
    /// while an undo or clear is replacing the strokes, nothing is recorded.
    /// </summary>
    internal static void AddStrokesUndoState(FSharpFunc<UndoState, Unit> addNewUndoState, InkOverlayWindow window, FSharpRef<bool> undoInProgress, Unit unitVar)
    {
        if (!undoInProgress.contents)
        {
            // ToArray takes a snapshot of the stroke list, so strokes added to the canvas later
            // don't change the recorded state.
            addNewUndoState.Invoke(UndoState.NewStroke(window.inkCanvas.Strokes.ToArray()));
        }
    }

    /// <summary>
    /// The pen width and height for new ink; strokes already drawn keep their own attributes.
    /// </summary>
    internal static void updatePenSize(InkOverlayWindow window, double size)
    {
        // Width and height are set to the same size, so the pen tip keeps its proportions at every
        // size.
        window.inkCanvas.DefaultDrawingAttributes.Width = size;
        window.inkCanvas.DefaultDrawingAttributes.Height = size;
    }

    /// <summary>
    /// Whether the key is a Shift key, the modifier that snaps the shape tools.
    /// </summary>
    internal static bool isShiftKey(Key key)
    {
        return key == Key.LeftShift || key == Key.RightShift;
    }

    /// <summary>
    /// Rotates (1, 0) by the angle in radians, which gives (cos, sin). For example, π/2 gives
    /// roughly (0, 1).
    /// </summary>
    internal static Point pointOnUnitCircle(double angle)
    {
        Point start = new Point(1.0, 0.0);
        double sin = Math.Sin(angle);
        double cos = Math.Cos(angle);
        return new Point(start.X * cos - start.Y * sin, start.X * sin + start.Y * cos);
    }

    /// <summary>
    /// Note the radius order: yRad comes before xRad. For example, p (0, 1) with xRad 50, yRad 20
    /// and centre (100, 100) gives (100, 120).
    /// </summary>
    internal static Point scaleToEllipse(double yRad, double xRad, Point centre, Point p)
    {
        return new Point(p.X * xRad + centre.X, p.Y * yRad + centre.Y);
    }

    /// <summary>
    /// A plug-in on the stylus pipeline that scales each down, move and up packet, so every point
    /// of a stroke gets the same treatment.
    /// </summary>
    private sealed class ScalingStylusPlugIn : StylusPlugIn
    {
        private readonly BehaviorSubject<double> uiScale;

        public ScalingStylusPlugIn(BehaviorSubject<double> uiScale)
        {
            this.uiScale = uiScale;
        }

        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            scaleStylusInput(uiScale, rawStylusInput);
            base.OnStylusDown(rawStylusInput);
        }

        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            scaleStylusInput(uiScale, rawStylusInput);
            base.OnStylusMove(rawStylusInput);
        }

        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            scaleStylusInput(uiScale, rawStylusInput);
            base.OnStylusUp(rawStylusInput);
        }
    }

    /// <summary>
    /// Returns the window, a stroke snapshot getter, the text getter, a clear handler and a
    /// drag-state observable. The reflection steps below run before the window is shown, so its
    /// source starts with the DPI settings they make.
    /// </summary>
    public static Tuple<Window, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<T, Unit>, IObservable<bool>> loadInkWindow<T>(
                                                    IObservable<ScreenInfo> screenInfo,
                                                    ViewModel.ViewModel.ToolsViewModel viewModel,
                                                    BehaviorSubject<bool> screenshotOfRegion,
                                                    Stroke[] initialInkStrokes,
                                                    IEnumerable<UIElement> initialText,
                                                    IObservable<Tuple<Stroke[], UIElement[]>> newUndoState,
                                                    bool createSeedUndo,
                                                    FSharpFunc<UndoState, Unit> addNewUndoState,
                                                    FSharpFunc<Unit, Unit> penSizeDown,
                                                    FSharpFunc<Unit, Unit> penSizeUp,
                                                    BehaviorSubject<bool> whiteScreen,
                                                    FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit> takeScreenshot)
    {
        // The UI scale starts at 1.0 and is shared by the stylus plug-in, the canvas handler, the
        // shapes surface and the tooltip surface.
        var uiScale = new BehaviorSubject<double>(1.0);

        var window = new InkOverlayWindow();

        // Which branch runs depends on whether HwndTarget has a static _setDpi field; each branch
        // sets the process DPI awareness value through reflection.
        FieldInfo _setDpi = typeof(HwndTarget).GetField("_setDpi", BindingFlags.Static | BindingFlags.NonPublic);

        if (_setDpi != null)
        {
            _setDpi.SetValue(null, false);
            typeof(HwndTarget).GetProperty("ProcessDpiAwareness", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 1, null);
        }
        else
        {
            // These instance members of HwndTarget are looked up once here and passed to
            // CompositionDpiResetter, which gets them on SourceInitialized.
            var _currentDpiScale = typeof(HwndTarget).GetField("_currentDpiScale", BindingFlags.NonPublic | BindingFlags.Instance);

            var NotifyRendererOfDpiChange = typeof(HwndTarget).GetMethod("NotifyRendererOfDpiChange", BindingFlags.NonPublic | BindingFlags.Instance);
            var UpdateWorldTransform = typeof(HwndTarget).GetMethod("UpdateWorldTransform", BindingFlags.NonPublic | BindingFlags.Instance);
            var UpdateWindowSettings = typeof(HwndTarget).GetMethod("UpdateWindowSettings", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { }, new ParameterModifier[] { });

            // On SourceInitialized the composition target's DPI scale is reset to 1.0, so the window is
            // placed and drawn in device pixels (InkTransformUpdater) and the ink is scaled instead.
            Microsoft.FSharp.Control.CommonExtensions.AddToObservable<EventArgs>(
                RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new SourceInitializedSubscriber(window),
                                                                     new SourceInitializedUnsubscriber(window),
                                                                     new EventHandlerFactory()),
                new CompositionDpiResetter(window, _currentDpiScale, NotifyRendererOfDpiChange, UpdateWorldTransform, UpdateWindowSettings));

            // The plug-in is inserted at the DynamicRenderer's index, which puts it just before
            // the renderer, so both the live ink and the collected strokes get scaled points.
            var inkPlugIn = new ScalingStylusPlugIn(uiScale);

            var stylusPlugIns = (StylusPlugInCollection)typeof(InkCanvas).GetProperty("StylusPlugIns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window.inkCanvas);
            var dynamicRenderer = (StylusPlugIn)typeof(InkCanvas).GetProperty("DynamicRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window.inkCanvas);
            var index = stylusPlugIns.IndexOf(dynamicRenderer);
            stylusPlugIns.Insert(index, inkPlugIn);

            var processDpiAwareness = typeof(HwndTarget).GetProperty("ProcessDpiAwareness", BindingFlags.Static | BindingFlags.NonPublic);
            // The property's type is generic, so its first type argument is the enum type.
            // Enum.ToObject turns 1 into that enum, because SetValue rejects a boxed int of the
            // wrong type.
            var awarenessType = processDpiAwareness.GetMethod.ReturnType.GenericTypeArguments[0];
            processDpiAwareness.SetValue(null, Enum.ToObject(awarenessType, 1), null);
        }

        var _setDpiDimension = typeof(UIElement).GetField("_setDpi", BindingFlags.Static | BindingFlags.NonPublic);
        // The same switch-off is applied to UIElement's DPI state, and 1.0 is put at the front of
        // its static X and Y scale lists.
        _setDpiDimension.SetValue(null, false);

        var DpiScaleXValuesField = (List<double>)typeof(UIElement).GetField("DpiScaleXValues", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        DpiScaleXValuesField.Insert(0, 1.0);
        var DpiScaleYValuesField = (List<double>)typeof(UIElement).GetField("DpiScaleYValues", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        DpiScaleYValuesField.Insert(0, 1.0);

        // To hide when still rendering correctly
        window.rootGrid.Opacity = 0;

        // Ink undos
        FSharpRef<bool> undoInProgress = new FSharpRef<bool>(false);
        // A seed state holds the strokes the overlay opens with, so the undo history can go back
        // to them.
        if (createSeedUndo)
        {
            addNewUndoState.Invoke(UndoState.NewStroke(initialInkStrokes));
        }

        // This one subject is handed to both the canvas handler on Loaded and the text surface,
        // and it carries text elements between them.
        var addNewText = new System.Reactive.Subjects.Subject<UIElement[]>();

        // One transform is shared by the canvas, the capture buttons and the text surface, so
        // changing its scale resizes all of them together.
        var canvasTransform = new ScaleTransform();
        window.inkCanvas.LayoutTransform = canvasTransform;
        window.captureButtonsGrid.LayoutTransform = canvasTransform;

        // A closed overlay (a display change builds new ones) no longer follows the undo states.
        var windowClosed = Observable.FromEventPattern(handler => window.Closed += handler, handler => window.Closed -= handler);
        // On Loaded the canvas gets its strokes, cursor, undo recording, touch and stylus strokes,
        // pen size, colour, brush mode, ink visibility and background, and the window its place
        // on the screen, its DPI hook and UI scale.
        window.Loaded += (source, routedEventArgs) =>
        {
            new InitializeInkCanvasHandler(screenInfo, viewModel, initialInkStrokes, newUndoState.TakeUntil(windowClosed), addNewUndoState,
                                           new SubscribeFactory(), uiScale, window, undoInProgress, addNewText,
                                           canvasTransform).Invoke(routedEventArgs);
            // The grid is shown again only after the canvas handler has run; it was hidden above
            // until then.
            window.rootGrid.Opacity = 1;
        };

        // The active state starts false and follows Activated and Deactivated; the text surface
        // receives it.
        var windowActiveObservable = new BehaviorSubject<bool>(false);
        window.Activated += (sender, eArgs) => windowActiveObservable.OnNext(true);
        window.Deactivated += (sender, eArgs) => windowActiveObservable.OnNext(false);

        // Mouse events that WPF raises from stylus or touch input carry a StylusDevice. The filter
        // keeps only real mouse moves.
        var screenPointObservable = Observable.FromEventPattern<MouseEventHandler, MouseEventArgs>(handler => window.inkCanvas.MouseMove += handler,
                                                                    handler => window.inkCanvas.MouseMove -= handler)
                                               .Select(pattern => pattern.EventArgs)
                                               .Where(mouseArgs => mouseArgs.StylusDevice == null)
                                               // In the ink canvas's coordinates, which the text surface shares (same
                                               // transform and origin): its commit canvas is hit-tested at this point.
                                               .Select(t => MouseUtils.getMouseLocation(window.inkCanvas));

        var tuple = TextSurface.createTextSurface(initialText,
                                                   viewModel.BrushMode,
                                                   windowActiveObservable,
                                                   viewModel.PenSize,
                                                   viewModel.CurrentColor,
                                                   addNewText,
                                                   FSharpFunc<UIElement[], Unit>.FromConverter(texts => addNewUndoState.Invoke(UndoState.NewText(texts))),
                                                   screenPointObservable);
        // Note the tuple order: Item2 is the clear function and Item3 is the text getter.
        var textSurface = tuple.Item1;
        var getText = tuple.Item3;
        var clearText = tuple.Item2;
        // A closed overlay gives its text elements up: the undo states hold them for the overlay
        // built in its place.
        window.Closed += (sender, eArgs) => clearText.Invoke(null);

        textSurface.LayoutTransform = canvasTransform;
        window.rootGrid.Children.Add(textSurface);

        // Both elements use the tunnelling preview event, so the wheel changes the pen size before
        // any child element can handle it.
        foreach (var element in new UIElement[] { window.inkCanvas, textSurface })
        {
            element.PreviewMouseWheel += (sender, wheelArgs) =>
            {
                // Only a positive delta grows the pen; a zero or negative delta shrinks it.
                if (wheelArgs.Delta > 0)
                {
                    penSizeUp.Invoke(null);
                }
                else
                {
                    penSizeDown.Invoke(null);
                }
            };
        }

        // These are 360 points at 1° to 360°, converted to radians; the last point, at 2π, lands
        // back on (1, 0) and closes the loop.
        var points = Enumerable.Range(1, 360).Select(i => pointOnUnitCircle(i * (Math.PI / 180.0))).ToArray();

        var addNewShape = new ShapeStrokeRenderer(addNewUndoState, window, points);

        // Shift state starts false. The window's preview key events see the key whichever child
        // element has focus, and only the two Shift keys change the state.
        var shiftKeyDownObservable = new BehaviorSubject<bool>(false);
        window.PreviewKeyDown += (sender, eArgs) =>
        {
            if (isShiftKey(eArgs.Key))
            {
                shiftKeyDownObservable.OnNext(true);
            }
        };
        window.PreviewKeyUp += (sender, eArgs) =>
        {
            if (isShiftKey(eArgs.Key))
            {
                shiftKeyDownObservable.OnNext(false);
            }
        };

        var shapesSurface = ShapesSurface.createShapesTipSurface(viewModel.BrushMode,
                                                                  viewModel.CurrentColor,
                                                                  viewModel.PenSize,
                                                                  addNewShape,
                                                                  shiftKeyDownObservable,
                                                                  uiScale);
        window.rootGrid.Children.Add(shapesSurface);

        var toolTipSurface = ToolTipSurface.createToolTipSurface(viewModel.LineToolTipShown,
                                                                   viewModel.EllipseToolTipShown,
                                                                   viewModel.RectangleToolTipShown,
                                                                   viewModel.ArrowToolTipShown,
                                                                   viewModel.BrushMode,
                                                                   viewModel.Lang,
                                                                   uiScale);
        window.rootGrid.Children.Add(toolTipSurface);

        // Both refs start from the current brush mode and are then kept up to date by
        // BrushModeTracker.
        var brushMode = new FSharpRef<ViewModel.ViewModel.BrushMode>(viewModel.BrushMode.Value);
        var currentBrushMode = new FSharpRef<ViewModel.ViewModel.BrushMode>(viewModel.BrushMode.Value);

        // DistinctUntilChanged stops repeated values from overwriting the previous mode with the
        // same mode.
        ObservableModule.subscribe(new BrushModeTracker(brushMode, currentBrushMode), viewModel.BrushMode.DistinctUntilChanged());

        // After the screenshot is taken, the brush mode goes back to what it was before capture
        // mode; the region is moved by the window's place on the desktop.
        var func = new ScreenshotRequestHandler(viewModel, takeScreenshot, window, brushMode);

        // The screenshot handler and this restorer share the same brushMode ref as the tracker, so
        // they read the mode that was saved.
        var func1 = new BrushModeRestorer(viewModel, brushMode);

        CaptureSurface.initialiseCaptureSurface(viewModel.BrushMode,
                                                 screenshotOfRegion,
                                                 window.captureGrid,
                                                 window.captureCutoutGeometry,
                                                 window.capturePath,
                                                 window.captureCutoutRectangle,
                                                 func,
                                                 func1,
                                                 whiteScreen,
                                                 viewModel.Lang);

        // Each shift change is written to the console. Because a BehaviorSubject replays its
        // value, the first line is always the initial false.
        shiftKeyDownObservable.Select(isDown => "isShiftKeyDown: " + (isDown ? "true" : "false"))
                              .Subscribe(x => Console.WriteLine(x));

        // Each call returns a fresh array of the canvas strokes at that moment.
        var func3 = FSharpFunc<Unit, IEnumerable<Stroke>>.FromConverter(_ => window.inkCanvas.Strokes.ToArray());

        var test2 = new BehaviorSubject<bool>(false);
        // DistinctUntilChanged passes on only changes between dragging and not dragging. test2
        // starts false, so a new subscriber hears false at once.
        MouseUtils.getDragObservable(window.rootGrid, new BehaviorSubject<bool>(false), new BehaviorSubject<bool>(false))
                  .Select(t => t.Item3 == MouseUtils.DragState.Dragging)
                  .DistinctUntilChanged()
                  .Subscribe(x => test2.OnNext(x));

        // It is exposed as IObservable, so callers can listen but can't push values.
        IObservable<bool> dragObservable2 = test2;

        // The clear handler gets undoInProgress and clearText, the same state the undo recorder
        // checks and the text surface's clear function.
        return new Tuple<Window, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<T, Unit>, IObservable<bool>>(window, func3, getText, new ClearStrokesHandler<T>(window, undoInProgress, clearText), dragObservable2);
    }

    /// <summary>
    /// The display-change signal: the throttled DisplaySettingsChanged notices of
    /// Throttling.DisplayChangeMonitor; loadAndResChange is the same subject. It holds unit from
    /// the start, so a subscriber hears it at once, and again after each display change.
    /// </summary>
    internal static BehaviorSubject<Unit> resolutionChanged => Throttling.DisplayChangeMonitor.resolutionChanged;

    public static BehaviorSubject<Unit> loadAndResChange => Throttling.DisplayChangeMonitor.loadAndResChange;
}
