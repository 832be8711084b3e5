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

public static partial class InkWindow
{
    [DllImport("shcore.dll")]
    public static extern uint GetDpiForMonitor(IntPtr hmonitor, int dpiType, ref uint dpiX, ref uint dpiY);

    [DllImport("user32.dll")]
    public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

    [DllImport("gdi32.dll")]
    public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    internal static FSharpFunc<IObservable<T>, IDisposable> subscribeWith<T>(FSharpFunc<T, Unit> func)
    {
        return FSharpFunc<IObservable<T>, IDisposable>.FromConverter(source => ObservableModule.subscribe(func, source));
    }

    internal static void scaleStylusInput(BehaviorSubject<double> uiScale, RawStylusInput rawInput)
    {
        var pts = rawInput.GetStylusPoints();
        // The points are scaled into a clone, and then the whole collection is written back with
        // SetStylusPoints; the raw input is changed only through that call.
        var newPts = pts.Clone();

        double scale;
        // Device id 0 keeps the points unscaled; every other stylus device is multiplied by the
        // current UI scale. For example, at 150% a point at (100, 40) becomes (150, 60).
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
            newPts[i] = stylusPoint;
        }

        rawInput.SetStylusPoints(newPts);
    }

    /// <summary>
    /// Returns the event type, the device id, and a function that gets the points relative to an
    /// element. A touch event yields a single point, and any event other than stylus or touch
    /// throws. The type and id together form the key that tracks strokes per device.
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
                throw new MatchFailureException("C:\\Users\\developer\\Projects\\EpicPen\\InkWindow.fs", 298, 26);
            }
        }

        return new Tuple<Type, int, FSharpFunc<TElement, StylusPointCollection>>(type, device.Item1, device.Item2);
    }

    internal static void startTouchStroke(InkWindowView window,
                                          Dictionary<Tuple<Type, int>, Stroke> touchStrokes,
                                          Dictionary<Tuple<Type, int>, Point> touchDowns,
                                          Type inputType,
                                          int deviceId,
                                          FSharpFunc<InkCanvas, StylusPointCollection> getStylusPoints)
    {
        // A stroke still recorded for this device is dropped from tracking before a new one
        // starts, so each device has at most one live stroke.
        if (touchStrokes.ContainsKey(new Tuple<Type, int>(inputType, deviceId)))
        {
            Tuple<Type, int> key = new Tuple<Type, int>(inputType, deviceId);
            touchStrokes.Remove(key);
        }

        if (window.inkCanvas.EditingMode == InkCanvasEditingMode.Ink)
        {
            // The drawing attributes are cloned, so a later change to the default pen does not
            // reach strokes already drawn.
            var stroke = new Stroke(getStylusPoints.Invoke(window.inkCanvas), window.inkCanvas.DefaultDrawingAttributes.Clone());

            touchStrokes[new Tuple<Type, int>(inputType, deviceId)] = stroke;

            // The first stylus point is stored as the down position, so the points getter must
            // return at least one point.
            touchDowns[new Tuple<Type, int>(inputType, deviceId)] = new Point(stroke.StylusPoints[0].X, stroke.StylusPoints[0].Y);
            window.inkCanvas.Strokes.Add(stroke);
        }
    }

    internal static FSharpFunc<T, Unit> createClearWindow<T>(InkWindowView window, FSharpRef<bool> undoInProgress, FSharpFunc<Unit, Unit> clearText)
    {
        return FSharpFunc<T, Unit>.FromConverter(_ =>
        {
            // The flag is raised for the duration of the clear, so undo tracking can tell these
            // removals apart from user edits; it is lowered only after the text has been cleared
            // too.
            undoInProgress.Value = true;
            window.inkCanvas.Strokes.Clear();
            clearText.Invoke(null);
            undoInProgress.Value = false;
            return null;
        });
    }

    /// <summary>
    /// This rotates (1, 0) by the angle in radians, which amounts to (cos, sin).
    /// </summary>
    internal static Point pointOnUnitCircle(double angle)
    {
        Point start = new Point(1.0, 0.0);
        double sin = Math.Sin(angle);
        double cos = Math.Cos(angle);
        return new Point(start.X * cos - start.Y * sin, start.X * sin + start.Y * cos);
    }

    /// <summary>
    /// The unit point is stretched by the x and y radii and shifted to the centre; note that the y
    /// radius comes first in the parameter list.
    /// </summary>
    internal static Point scaleToEllipse(double yRad, double xRad, Point centre, Point p)
    {
        return new Point(p.X * xRad + centre.X, p.Y * yRad + centre.Y);
    }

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
        var uiScale = new BehaviorSubject<double>(1.0);

        var window = new InkWindowView();

        // Reflects on WPF internals by name; if the first field is absent the code falls back to
        // the other set of members, and that path assumes every member it looks up exists, so a
        // null lookup there throws when it is used.
        FieldInfo _setDpi = typeof(HwndTarget).GetField("_setDpi", BindingFlags.Static | BindingFlags.NonPublic);

        if (_setDpi != null)
        {
            _setDpi.SetValue(null, false);
            typeof(HwndTarget).GetProperty("ProcessDpiAwareness", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 1, null);
        }
        else
        {
            var _currentDpiScale = typeof(HwndTarget).GetField("_currentDpiScale", BindingFlags.NonPublic | BindingFlags.Instance);

            var NotifyRendererOfDpiChange = typeof(HwndTarget).GetMethod("NotifyRendererOfDpiChange", BindingFlags.NonPublic | BindingFlags.Instance);
            var UpdateWorldTransform = typeof(HwndTarget).GetMethod("UpdateWorldTransform", BindingFlags.NonPublic | BindingFlags.Instance);
            var UpdateWindowSettings = typeof(HwndTarget).GetMethod("UpdateWindowSettings", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { }, new ParameterModifier[] { });

            window.SourceInitialized += (sender, eventArgs) =>
            {
                var hwndSource = PresentationSource.FromVisual(window) as HwndSource;
                if (hwndSource == null)
                {
                    return;
                }

                var hwndTarget = hwndSource.CompositionTarget;
                var matrix = hwndTarget.TransformToDevice;
                double scaleX = matrix.M11;
                double scaleY = matrix.M22;

                // The cached scale is forced to match the device transform so rendering uses the
                // same scale that input and layout use; the renderer, window settings and world
                // transform are refreshed only when the two differ.
                var dpiScale = (DpiScale)_currentDpiScale.GetValue(hwndTarget);

                if ((dpiScale.DpiScaleX != scaleX) || (dpiScale.DpiScaleY != scaleY))
                {
                    var newDpiScale = new DpiScale(scaleX, scaleY);
                    _currentDpiScale.SetValue(hwndTarget, newDpiScale);
                    NotifyRendererOfDpiChange.Invoke(hwndTarget, new object[] { });
                    UpdateWindowSettings.Invoke(hwndTarget, new object[] { });
                    UpdateWorldTransform.Invoke(hwndTarget, new object[] { 0 });
                }
            };

            var inkPlugIn = new ScalingStylusPlugIn(uiScale);

            var stylusPlugIns = (StylusPlugInCollection)typeof(InkCanvas).GetProperty("StylusPlugIns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window.inkCanvas);
            var dynamicRenderer = (StylusPlugIn)typeof(InkCanvas).GetProperty("DynamicRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window.inkCanvas);
            var index = stylusPlugIns.IndexOf(dynamicRenderer);
            // The scaling plug-in goes in just before the dynamic renderer, so live ink is drawn
            // from points that are already scaled; placed after it, the preview and the committed
            // stroke would disagree by the UI scale.
            stylusPlugIns.Insert(index, inkPlugIn);

            var processDpiAwareness = typeof(HwndTarget).GetProperty("ProcessDpiAwareness", BindingFlags.Static | BindingFlags.NonPublic);
            var awarenessType = processDpiAwareness.GetMethod.ReturnType.GenericTypeArguments[0];
            // The property's return type is generic (a nullable enum), so its type argument is
            // read to box the value 1 as that enum rather than as an int.
            processDpiAwareness.SetValue(null, Enum.ToObject(awarenessType, 1), null);
        }

        var _setDpiDimension = typeof(UIElement).GetField("_setDpi", BindingFlags.Static | BindingFlags.NonPublic);
        _setDpiDimension.SetValue(null, false);

        // Both DPI lists get 1.0 at index 0, so any lookup by index 0 resolves to unscaled 1.0.
        var DpiScaleXValuesField = (List<double>)typeof(UIElement).GetField("DpiScaleXValues", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        DpiScaleXValuesField.Insert(0, 1.0);
        var DpiScaleYValuesField = (List<double>)typeof(UIElement).GetField("DpiScaleYValues", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        DpiScaleYValuesField.Insert(0, 1.0);

        // To hide when still rendering correctly
        window.rootGrid.Opacity = 0;

        // Ink undos
        FSharpRef<bool> undoInProgress = new FSharpRef<bool>(false);
        // This seeds the undo history with the starting strokes, so the first undo returns to
        // them.
        addNewUndoState.Invoke(UndoState.NewStroke(initialInkStrokes));

        var addNewText = new Subject<UIElement[]>();

        var canvasTransform = new ScaleTransform();
        window.inkCanvas.LayoutTransform = canvasTransform;
        window.captureButtonsGrid.LayoutTransform = canvasTransform;

        window.Loaded += (source, routedEventArgs) =>
        {
            screenInfo.Subscribe(x =>
            {
                // The bounds are in physical pixels, so they are divided by the scale fraction to
                // get WPF units; for example, x = 2880 at 150% gives Left = 1920.
                window.Left = x.Bounds.x / (x.Scale.Percent / 100.0);
                window.Top = x.Bounds.y / (x.Scale.Percent / 100.0);
                // The ScaleX and ScaleY ratios fit the canvas to the cutout rectangle; a zero-size
                // cutout gives infinity or NaN.
                canvasTransform.ScaleX = window.contentGrid.ActualWidth / window.captureCutoutRectangle.Rect.Width;
                canvasTransform.ScaleY = window.contentGrid.ActualHeight / window.captureCutoutRectangle.Rect.Height;
                uiScale.OnNext(x.Scale.Percent / 100.0);
            });

            clearWindow(window, initialInkStrokes, newUndoState, undoInProgress, addNewUndoState, addNewText);
            window.rootGrid.Opacity = 1;
        };

        var windowActiveObservable = new BehaviorSubject<bool>(false);
        window.Activated += (sender, eArgs) => windowActiveObservable.OnNext(true);
        window.Deactivated += (sender, eArgs) => windowActiveObservable.OnNext(false);

        var screenPointObservable = Observable.FromEventPattern<MouseEventHandler, MouseEventArgs>(handler => window.inkCanvas.MouseMove += handler,
                                                                    handler => window.inkCanvas.MouseMove -= handler)
                                               .Select(pattern => pattern.EventArgs)
                                               .Where(mouseArgs => mouseArgs.StylusDevice == null)
                                               .Select(t => MouseUtils.getMouseLocation(window));

        var tuple = TextSurface.createTextSurface(initialText,
                                                   viewModel.BrushMode,
                                                   windowActiveObservable,
                                                   viewModel.PenSize,
                                                   viewModel.CurrentColor,
                                                   addNewText,
                                                   FSharpFunc<UIElement[], Unit>.FromConverter(texts => addNewUndoState.Invoke(UndoState.NewText(texts))),
                                                   screenPointObservable);
        var textSurface = tuple.Item1;
        var getText = tuple.Item3;
        var clearText = tuple.Item2;

        textSurface.LayoutTransform = canvasTransform;
        window.rootGrid.Children.Add(textSurface);

        foreach (var element in new UIElement[] { window.inkCanvas, textSurface })
        {
            element.PreviewMouseWheel += (sender, wheelArgs) =>
            {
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

        // There are 360 points at 1° steps from 1° to 360°, so the last one closes the ellipse
        // back at angle 0.
        var points = Enumerable.Range(1, 360).Select(i => pointOnUnitCircle(i * (Math.PI / 180.0))).ToArray();

        var addNewShape = FSharpFunc<Tuple<ShapesSurface.DrawnShape, Color, double>, Unit>.FromConverter(tupledArg =>
        {
            var drawingShape = tupledArg.Item1;
            var lineColor_ = tupledArg.Item2;
            var penSize_ = tupledArg.Item3;

            var drawingAttributes = window.inkCanvas.DefaultDrawingAttributes.Clone();
            drawingAttributes.Color = lineColor_;
            drawingAttributes.Width = penSize_;
            drawingAttributes.Height = penSize_;

            Stroke stroke = null;
            switch (drawingShape.Tag)
            {
                case ShapesSurface.DrawnShape.Tags.Ellipse:
                    {
                        var ellipse = (ShapesSurface.DrawnShape.Ellipse)drawingShape;
                        // The unit-circle points are reused for every ellipse; only scaling and
                        // offset are applied to them.
                        var ellipsePoints = points.Select(point => scaleToEllipse(ellipse.Item4, ellipse.Item3, ellipse.Item2, point));
                        stroke = new Stroke(new StylusPointCollection(ellipsePoints), drawingAttributes);
                        break;
                    }
                case ShapesSurface.DrawnShape.Tags.Rectangle:
                    {
                        var rect = (ShapesSurface.DrawnShape.Rectangle)drawingShape;
                        stroke = new Stroke(rect.Item2, drawingAttributes);
                        break;
                    }
                case ShapesSurface.DrawnShape.Tags.Arrow:
                    {
                        var arrow_ = (ShapesSurface.DrawnShape.Arrow)drawingShape;
                        var tip = arrow_.Item3;
                        var direction = (Vector)arrow_.Item2;

                        // A zero-length direction cannot be normalized, so such an arrow adds no
                        // stroke and no undo state.
                        if (direction.Length > 0.0)
                        {
                            direction.Normalize();
                            // The head arms are three pen widths long and turned ±150° from the
                            // shaft direction, so they sweep back 30° on each side of the reversed
                            // shaft.
                            var headLength = penSize_ * 3.0;

                            var leftRotation = Matrix.Identity;
                            leftRotation.Rotate(150.0);
                            var rightRotation = Matrix.Identity;
                            rightRotation.Rotate(-150.0);

                            var left = tip + leftRotation.Transform(direction) * headLength;
                            var right = tip + rightRotation.Transform(direction) * headLength;

                            stroke = new Stroke(new StylusPointCollection(new[] { left, tip, right }), drawingAttributes);
                        }
                        break;
                    }
            }

            if (stroke != null)
            {
                window.inkCanvas.Strokes.Add(stroke);
                // The undo state records a snapshot of every stroke, not just the new one.
                addNewUndoState.Invoke(UndoState.NewStroke(window.inkCanvas.Strokes.ToArray()));
            }

            return null;
        });

        var shiftKeyDownObservable = new BehaviorSubject<bool>(false);
        window.PreviewKeyDown += (sender, eArgs) =>
        {
            if (eArgs.Key == Key.LeftShift || eArgs.Key == Key.RightShift)
            {
                shiftKeyDownObservable.OnNext(true);
            }
        };
        window.PreviewKeyUp += (sender, eArgs) =>
        {
            if (eArgs.Key == Key.LeftShift || eArgs.Key == Key.RightShift)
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

        // The mode in use before the latest change is kept, so the capture callbacks can return to
        // it afterwards.
        var brushMode = viewModel.BrushMode.Value;
        var currentBrushMode = viewModel.BrushMode.Value;

        viewModel.BrushMode.DistinctUntilChanged().Subscribe(mode =>
        {
            // The previous current mode becomes the mode to restore; DistinctUntilChanged stops
            // repeated values from overwriting it with the same mode.
            brushMode = currentBrushMode;
            currentBrushMode = mode;
        });

        var func = FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit>.FromConverter(tuple_ =>
        {
            takeScreenshot.Invoke(tuple_);

            // After the screenshot is taken, the brush mode goes back to what it was before
            // capture mode.
            viewModel.BrushMode.OnNext(brushMode);
            return null;
        });

        var func1 = FSharpFunc<Unit, Unit>.FromConverter(_ =>
        {
            viewModel.BrushMode.OnNext(brushMode);
            return null;
        });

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

        shiftKeyDownObservable.Select(isDown => "isShiftKeyDown: " + (isDown ? "true" : "false"))
                              .Subscribe(x => Console.WriteLine(x));

        var func3 = FSharpFunc<Unit, IEnumerable<Stroke>>.FromConverter(_ => window.inkCanvas.Strokes.ToArray());

        var test2 = new BehaviorSubject<bool>(false);
        // Only changes in whether a drag-move is in progress are forwarded, so subscribers see a
        // transition and not every mouse event.
        MouseUtils.getDragObservable(window.rootGrid, new BehaviorSubject<bool>(false), new BehaviorSubject<bool>(false))
                  .Select(t => t.Item3 == MouseUtils.DragState.DragMove)
                  .DistinctUntilChanged()
                  .Subscribe(x => test2.OnNext(x));

        IObservable<bool> dragObservable2 = test2;

        // Returns the window, a getter for a snapshot of the strokes, the text getter, the clear
        // action, and the drag-move state.
        return new Tuple<Window, FSharpFunc<Unit, IEnumerable<Stroke>>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>, FSharpFunc<T, Unit>, IObservable<bool>>(window, func3, getText, createClearWindow<T>(window, undoInProgress, clearText), dragObservable2);
    }

    public static BehaviorSubject<Unit> loadAndResChange { get; } = new BehaviorSubject<Unit>(null);

    internal static BehaviorSubject<Unit> resolutionChanged { get; } = new BehaviorSubject<Unit>(null);
}
