/*
 * Adapts WPF ink-canvas input events and view-model values into F# function objects so they can be
 * wired into observables and applied to an ink overlay window. Event wiring works in sets: an add
 * function and a remove function attach or detach a delegate on the canvas, a factory builds that
 * delegate from a curried F# callback, and a converter widens the event args to EventArgs. Value
 * observers each write one view-model setting (pen size, colour, brush mode, visibility,
 * whiteboard background) onto the window's canvas or whiteboard. A window-procedure hook stops the
 * overlay from taking activation on click and pushes DPI changes into a subject. A partial handler
 * class holds the state shared by canvas initialization.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.FSharp.Core;

public static partial class InkWindow {
    /// <summary>
    /// Attaches a given delegate to the canvas TouchMove event. Returning null is how F# represents
    /// the unit value, so the null return in this and the other Unit-returning Invoke methods is
    /// the normal result.
    /// </summary>
    internal sealed class TouchMoveAddHandler : FSharpFunc<EventHandler<TouchEventArgs>, Unit> {
        public InkCanvas eventTarget;

        internal TouchMoveAddHandler(InkCanvas eventTarget) {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(EventHandler<TouchEventArgs> eventDelegate) {
            eventTarget.TouchMove += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Must receive the same delegate instance that was attached. A second delegate built by the
    /// factory wraps a new adapter object, so it is not equal to the first and would detach
    /// nothing.
    /// </summary>
    internal sealed class TouchMoveRemoveHandler : FSharpFunc<EventHandler<TouchEventArgs>, Unit> {
        public InkCanvas eventTarget;

        internal TouchMoveRemoveHandler(InkCanvas eventTarget) {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(EventHandler<TouchEventArgs> eventDelegate) {
            eventTarget.TouchMove -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Bridges a curried F# callback (sender, then args) to the two-argument .NET handler shape.
    /// InvokeFast applies both arguments in one call instead of first building a partial
    /// application.
    /// </summary>
    internal sealed class TouchMoveHandlerAdapter {
        public FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>> callback;

        public TouchMoveHandlerAdapter(FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>> callback) {
            this.callback = callback;
        }

        internal void Invoke(object sender, TouchEventArgs args) {
            FSharpFunc<object, TouchEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    internal sealed class TouchMoveHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>>, EventHandler<TouchEventArgs>> {
        internal TouchMoveHandlerFactory() {
        }

        public override EventHandler<TouchEventArgs> Invoke(FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>> callback) {
            // Each call makes a new adapter and delegate, so a caller that needs to detach later
            // must keep the returned delegate.
            return new EventHandler<TouchEventArgs>(new TouchMoveHandlerAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// Returns the same object typed as EventArgs, so touch events can be combined with other input
    /// streams under a common type.
    /// </summary>
    internal sealed class TouchEventArgsConverter : FSharpFunc<TouchEventArgs, EventArgs> {
        internal TouchEventArgsConverter() {
        }

        public override EventArgs Invoke(TouchEventArgs a) {
            return a;
        }
    }

    /// <summary>
    /// Same attach pattern as the touch set, for the canvas StylusMove event.
    /// </summary>
    internal sealed class StylusMoveAddHandler : FSharpFunc<StylusEventHandler, Unit> {
        public InkCanvas eventTarget;

        internal StylusMoveAddHandler(InkCanvas eventTarget) {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(StylusEventHandler eventDelegate) {
            eventTarget.StylusMove += eventDelegate;
            return null;
        }
    }

    internal sealed class StylusMoveRemoveHandler : FSharpFunc<StylusEventHandler, Unit> {
        public InkCanvas eventTarget;

        internal StylusMoveRemoveHandler(InkCanvas eventTarget) {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(StylusEventHandler eventDelegate) {
            eventTarget.StylusMove -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Forwards stylus-move events to the curried callback in the same way as the touch adapter.
    /// </summary>
    internal sealed class StylusMoveHandlerAdapter {
        public FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback;

        public StylusMoveHandlerAdapter(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback) {
            this.callback = callback;
        }

        internal void Invoke(object sender, StylusEventArgs args) {
            FSharpFunc<object, StylusEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    internal sealed class StylusMoveHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>>, StylusEventHandler> {
        internal StylusMoveHandlerFactory() {
        }

        public override StylusEventHandler Invoke(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback) {
            return new StylusEventHandler(new StylusMoveHandlerAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// Widens StylusEventArgs to EventArgs without copying.
    /// </summary>
    internal sealed class StylusEventArgsConverter : FSharpFunc<StylusEventArgs, EventArgs> {
        internal StylusEventArgsConverter() {
        }

        public override EventArgs Invoke(StylusEventArgs a) {
            return a;
        }
    }

    /// <summary>
    /// Attaches to PreviewMouseDown, the tunnelling event, which reaches the canvas handler before
    /// the bubbling MouseDown.
    /// </summary>
    internal sealed class MouseAddHandler : FSharpFunc<MouseButtonEventHandler, Unit> {
        public InkCanvas eventTarget;

        internal MouseAddHandler(InkCanvas eventTarget) {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate) {
            eventTarget.PreviewMouseDown += eventDelegate;
            return null;
        }
    }

    internal sealed class MouseRemoveHandler : FSharpFunc<MouseButtonEventHandler, Unit> {
        public InkCanvas eventTarget;

        internal MouseRemoveHandler(InkCanvas eventTarget) {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate) {
            eventTarget.PreviewMouseDown -= eventDelegate;
            return null;
        }
    }

    internal sealed class MouseDownHandlerAdapter {
        public FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback;

        public MouseDownHandlerAdapter(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback) {
            this.callback = callback;
        }

        internal void Invoke(object sender, MouseButtonEventArgs args) {
            FSharpFunc<object, MouseButtonEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    /// <summary>
    /// Builds the PreviewMouseDown delegate; each call wraps a fresh adapter.
    /// </summary>
    internal sealed class MouseDownHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>>, MouseButtonEventHandler> {
        internal MouseDownHandlerFactory() {
        }

        public override MouseButtonEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback) {
            return new MouseButtonEventHandler(new MouseDownHandlerAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// Marks a mouse-up as handled when its position exactly equals a stored touch-down point,
    /// which stops later handlers that skip handled events.
    /// </summary>
    internal sealed class MouseUpObserver : FSharpFunc<MouseButtonEventArgs, Unit> {
        public InkOverlayWindow window;
        /// <summary>
        /// Keyed by a type and an integer; only the stored points are read here, and the whole map
        /// is emptied after every mouse-up.
        /// </summary>
        public Dictionary<Tuple<Type, int>, Point> touchDowns;

        internal MouseUpObserver(InkOverlayWindow window, Dictionary<Tuple<Type, int>, Point> touchDowns) {
            this.window = window;
            this.touchDowns = touchDowns;
        }

        public override Unit Invoke(MouseButtonEventArgs e) {
            // Takes the position relative to the canvas, so it matches the touch-down points only
            // if they were recorded in canvas coordinates.
            var p = e.GetPosition(window.inkCanvas);
            foreach (var point in touchDowns.Values) {
                // Point equality is exact, with no tolerance: (10, 20) matches only (10, 20), not
                // (10.01, 20). Several matching points set Handled more than once, with no further
                // effect.
                if (point == p) {
                    e.Handled = true;
                }
            }

            // Cleared whether or not a match was found, so each stored point can suppress at most
            // the next mouse-up.
            touchDowns.Clear();
            return null;
        }
    }

    /// <summary>
    /// Despite its name, this attaches to PreviewMouseUp.
    /// </summary>
    internal sealed class MouseLeaveAddHandler : FSharpFunc<MouseButtonEventHandler, Unit> {
        public InkCanvas eventTarget;

        internal MouseLeaveAddHandler(InkCanvas eventTarget) {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate) {
            eventTarget.PreviewMouseUp += eventDelegate;
            return null;
        }
    }

    internal sealed class MouseLeaveRemoveHandler : FSharpFunc<MouseButtonEventHandler, Unit> {
        public InkCanvas eventTarget;

        internal MouseLeaveRemoveHandler(InkCanvas eventTarget) {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate) {
            eventTarget.PreviewMouseUp -= eventDelegate;
            return null;
        }
    }

    internal sealed class MouseUpHandlerAdapter {
        public FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback;

        public MouseUpHandlerAdapter(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback) {
            this.callback = callback;
        }

        internal void Invoke(object sender, MouseButtonEventArgs args) {
            FSharpFunc<object, MouseButtonEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    /// <summary>
    /// Builds the PreviewMouseUp delegate that the MouseLeave add and remove functions take.
    /// </summary>
    internal sealed class MouseLeaveHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>>, MouseButtonEventHandler> {
        internal MouseLeaveHandlerFactory() {
        }

        public override MouseButtonEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback) {
            return new MouseButtonEventHandler(new MouseUpHandlerAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// Pushes a unit value into the subject; Rx subjects call their current observers synchronously
    /// inside OnNext.
    /// </summary>
    internal sealed class PenStrokeCompletedForwarder : FSharpFunc<Unit, Unit> {
        public Subject<Unit> objectArg;

        internal PenStrokeCompletedForwarder(Subject<Unit> objectArg) {
            this.objectArg = objectArg;
        }

        public override Unit Invoke(Unit value) {
            objectArg.OnNext(value);
            return null;
        }
    }

    /// <summary>
    /// Ignores the mouse event args and runs the wrapped unit function, turning a mouse-button
    /// stream into a plain trigger.
    /// </summary>
    internal sealed class MouseButtonUnitInvoker : FSharpFunc<MouseButtonEventArgs, Unit> {
        public FSharpFunc<Unit, Unit> func2;

        internal MouseButtonUnitInvoker(FSharpFunc<Unit, Unit> func2) {
            this.func2 = func2;
        }

        public override Unit Invoke(MouseButtonEventArgs x) {
            return func2.Invoke(null);
        }
    }

    /// <summary>
    /// Converts the view-model pen size to a number with Core.penSizeToFloat and passes it to
    /// updatePenSize for this window.
    /// </summary>
    internal sealed class PenSizeApplier : FSharpFunc<ViewModel.ViewModel.PenSize, Unit> {
        public InkOverlayWindow window;

        internal PenSizeApplier(InkOverlayWindow window) {
            this.window = window;
        }

        public override Unit Invoke(ViewModel.ViewModel.PenSize x) {
            updatePenSize(window, Core.penSizeToFloat(x));
            return null;
        }
    }

    /// <summary>
    /// Sets the colour that new strokes take; strokes already on the canvas keep their own
    /// attributes.
    /// </summary>
    internal sealed class ColorObserver : FSharpFunc<ViewModel.ViewModel.Color, Unit> {
        public InkOverlayWindow window;

        internal ColorObserver(InkOverlayWindow window) {
            this.window = window;
        }

        public override Unit Invoke(ViewModel.ViewModel.Color c) {
            // Color.FromRgb gives a fully opaque colour, so any alpha is dropped.
            window.inkCanvas.DefaultDrawingAttributes.Color = Color.FromRgb(c.Red, c.Green, c.Blue);
            return null;
        }
    }

    /// <summary>
    /// Switches the canvas between drawing, highlighting and erasing. The cursor, editing mode and
    /// highlighter flag are set together so they never disagree.
    /// </summary>
    internal sealed class BrushModeApplier : FSharpFunc<ViewModel.ViewModel.BrushMode, Unit> {
        public InkOverlayWindow window;

        internal BrushModeApplier(InkOverlayWindow window) {
            this.window = window;
        }

        public override Unit Invoke(ViewModel.ViewModel.BrushMode brushMode) {
            // There is no default branch; a tag outside the three listed leaves the canvas
            // unchanged.
            switch (brushMode.Tag) {
                case ViewModel.ViewModel.BrushMode.Tags.Pen: {
                    window.inkCanvas.Cursor = TextSurface.Cursors.Pencil;
                    window.inkCanvas.EditingMode = InkCanvasEditingMode.Ink;

                    // Reset here so that pen strokes drawn after highlighter mode are not
                    // semi-transparent.
                    window.inkCanvas.DefaultDrawingAttributes.IsHighlighter = false;

                    break;
                }
                case ViewModel.ViewModel.BrushMode.Tags.Highlighter: {
                    window.inkCanvas.Cursor = TextSurface.Cursors.Highlighter;
                    window.inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    window.inkCanvas.DefaultDrawingAttributes.IsHighlighter = true;
                    break;
                }
                case ViewModel.ViewModel.BrushMode.Tags.Eraser: {
                    window.inkCanvas.Cursor = TextSurface.Cursors.Eraser;
                    // EraseByStroke removes each whole stroke the eraser touches, rather than
                    // cutting out part of it.
                    window.inkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
                    window.inkCanvas.DefaultDrawingAttributes.IsHighlighter = false;
                    break;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Hides the ink by setting the window's opacity to zero instead of changing its visibility, so
    /// the window stays shown.
    /// </summary>
    internal sealed class InkVisibilityApplier : FSharpFunc<bool, Unit> {
        public InkOverlayWindow window;

        internal InkVisibilityApplier(InkOverlayWindow window) {
            this.window = window;
        }

        public override Unit Invoke(bool inkVisible) {
            window.Opacity = inkVisible ? 1.0d : 0.0d;
            return null;
        }
    }

    /// <summary>
    /// Window-procedure hook for the overlay's native window, handling mouse activation and
    /// DPI-change messages and passing every other message through.
    /// </summary>
    internal sealed class DpiChangeWndProc {
        internal const int WM_MOUSEACTIVATE = 0x0021;
        internal const int MA_NOACTIVATE = 3;
        internal const int WM_DPICHANGED = 0x02E0;

        /// <summary>
        /// Receives the new scale with the suggested window rectangle; the option type lets other
        /// sources push a scale with no rectangle.
        /// </summary>
        public Subject<Tuple<double, FSharpOption<_RECT>>> onStartAndDPIChangeSubject;

        public DpiChangeWndProc(Subject<Tuple<double, FSharpOption<_RECT>>> onStartAndDPIChangeSubject) {
            this.onStartAndDPIChangeSubject = onStartAndDPIChangeSubject;
        }

        internal IntPtr Invoke(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            // Answering WM_MOUSEACTIVATE with MA_NOACTIVATE asks Windows not to activate the
            // overlay when it is clicked, so focus stays with the application underneath. The
            // answer counts only when the message is marked handled.
            if (msg == WM_MOUSEACTIVATE) {
                handled = true;
                return new IntPtr(MA_NOACTIVATE);
            }
            if (msg == WM_DPICHANGED) {
                // The high word of wParam holds the new vertical DPI, divided by the 96-DPI
                // baseline: at 144 DPI, 144 / 96 gives a scale of 1.5.
                double scale = (wParam.ToInt64() >> 16) / 96d;
                // For this message, lParam points to a RECT with the size and position Windows
                // suggests for the new DPI. It is copied out here because it is valid only during
                // the call.
                _RECT suggestedRect = Marshal.PtrToStructure<_RECT>(lParam);
                onStartAndDPIChangeSubject.OnNext(new Tuple<double, FSharpOption<_RECT>>(scale, FSharpOption<_RECT>.Some(suggestedRect)));
                handled = true;
                return IntPtr.Zero;
            }
            // Other messages leave handled false, so WPF's default processing still runs for them.
            return IntPtr.Zero;
        }
    }

    /// <summary>
    /// Paints the whiteboard layer white or black; any other mode tag falls to the default and
    /// makes it transparent.
    /// </summary>
    internal sealed class WhiteboardBackgroundApplier : FSharpFunc<ViewModel.ViewModel.WhiteboardMode, Unit> {
        public InkOverlayWindow window;

        internal WhiteboardBackgroundApplier(InkOverlayWindow window) {
            this.window = window;
        }

        public override Unit Invoke(ViewModel.ViewModel.WhiteboardMode mode) {
            Color color;
            switch (mode.Tag) {
                case ViewModel.ViewModel.WhiteboardMode.Tags.White: {
                    color = Colors.White;
                    break;
                }
                case ViewModel.ViewModel.WhiteboardMode.Tags.Black: {
                    color = Colors.Black;
                    break;
                }
                default: {
                    color = Colors.Transparent;
                    break;
                }
            }
            // A new brush is created on each call instead of changing a shared one.
            window.whiteboard.Background = new SolidColorBrush(color);
            return null;
        }
    }

    internal sealed partial class InitializeInkCanvasHandler : FSharpFunc<RoutedEventArgs, Unit> {
        /// <summary>
        /// Holds the values captured for canvas initialization: screen info, the tools view model,
        /// the starting strokes, undo streams, a thread-scheduling function, UI scale and the ink
        /// transform.
        /// </summary>
        public IObservable<ScreenInfo> screenInfo;
        public ViewModel.ViewModel.ToolsViewModel viewModel;
        public Stroke[] initialInkStrokes;
        public IObservable<Tuple<Stroke[], UIElement[]>> newUndoState;
        public FSharpFunc<UndoState, Unit> addNewUndoState;
        public FSharpTypeFunc subscribeOnThread;
        /// <summary>
        /// A BehaviorSubject gives new subscribers its latest scale straight away.
        /// </summary>
        public BehaviorSubject<double> uiScale;
        public InkOverlayWindow window;
        /// <summary>
        /// A shared mutable reference cell, so a change through one holder is seen by every other
        /// holder of the same cell.
        /// </summary>
        public FSharpRef<bool> undoInProgress;
        public Subject<UIElement[]> newTextUndoState;
        public ScaleTransform inkTransform;

        internal InitializeInkCanvasHandler(
                IObservable<ScreenInfo> screenInfo,
                ViewModel.ViewModel.ToolsViewModel viewModel,
                Stroke[] initialInkStrokes,
                IObservable<Tuple<Stroke[], UIElement[]>> newUndoState,
                FSharpFunc<UndoState, Unit> addNewUndoState,
                FSharpTypeFunc subscribeOnThread,
                BehaviorSubject<double> uiScale,
                InkOverlayWindow window,
                FSharpRef<bool> undoInProgress,
                Subject<UIElement[]> newTextUndoState,
                ScaleTransform inkTransform) {
            this.screenInfo = screenInfo;
            this.viewModel = viewModel;
            this.initialInkStrokes = initialInkStrokes;
            this.newUndoState = newUndoState;
            this.addNewUndoState = addNewUndoState;
            this.subscribeOnThread = subscribeOnThread;
            this.uiScale = uiScale;
            this.window = window;
            this.undoInProgress = undoInProgress;
            this.newTextUndoState = newTextUndoState;
            this.inkTransform = inkTransform;
        }
    }
}
