/*
 * Connects WPF touch and stylus events on an InkCanvas to F# function values that draw strokes and
 * record undo steps. Factory and invoker classes turn curried F# callbacks into the delegate type
 * each event expects, and add/remove classes attach and detach those delegates. The AsEventArgs
 * classes widen touch and stylus arguments to EventArgs, so a single handler can serve both input
 * kinds. PressHandler, ToolPressHandler and ReleaseHandler get a (device type, device id, point
 * reader) tuple from getInputDeviceInfo and pass it, with dictionaries keyed by device, to the
 * stroke functions. StrokesReplacedUndoHandler and RestoreUndoState share one mutable flag so that
 * AddStrokesUndoState can tell a restore from a user edit.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using Microsoft.FSharp.Core;

public static partial class InkWindow
{
    internal sealed partial class StrokesReplacedEventAdapter
    {
        /// <summary>
        /// Passes sender and args to the curried callback in one step; InvokeFast applies both
        /// arguments together rather than first building the intermediate one-argument function.
        /// </summary>
        internal void Invoke(object sender, InkCanvasStrokesReplacedEventArgs e)
        {
            FSharpFunc<object, InkCanvasStrokesReplacedEventArgs>.InvokeFast(callback, sender, e);
        }
    }

    /// <summary>
    /// Turns a curried F# callback into an InkCanvasStrokesReplacedEventHandler. Each call wraps
    /// the callback in a new adapter object, so two calls with the same callback give delegates
    /// that are not equal, and one cannot be used to detach the other.
    /// </summary>
    internal sealed class StrokesReplacedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<InkCanvasStrokesReplacedEventArgs, Unit>>, InkCanvasStrokesReplacedEventHandler>
    {
        internal StrokesReplacedHandlerFactory()
        {
        }

        public override InkCanvasStrokesReplacedEventHandler Invoke(FSharpFunc<object, FSharpFunc<InkCanvasStrokesReplacedEventArgs, Unit>> callback)
        {
            return new InkCanvasStrokesReplacedEventHandler(new StrokesReplacedEventAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// Calls AddStrokesUndoState whenever the canvas's stroke collection is replaced. The fields
    /// are captured once at construction and are not changed afterwards.
    /// </summary>
    internal sealed class StrokesReplacedUndoHandler : FSharpFunc<InkCanvasStrokesReplacedEventArgs, Unit>
    {
        public FSharpFunc<UndoState, Unit> addNewUndoState;
        public InkOverlayWindow window;
        /// <summary>
        /// Reference cell shared with RestoreUndoState; reading its contents gives the value at
        /// event time, not at construction, so writes made during a restore are seen here.
        /// </summary>
        public FSharpRef<bool> undoInProgress;

        internal StrokesReplacedUndoHandler(FSharpFunc<UndoState, Unit> addNewUndoState, InkOverlayWindow window, FSharpRef<bool> undoInProgress)
        {
            this.addNewUndoState = addNewUndoState;
            this.window = window;
            this.undoInProgress = undoInProgress;
        }

        public override Unit Invoke(InkCanvasStrokesReplacedEventArgs x)
        {
            // Every replacement of the stroke collection records a step; the shared undoInProgress
            // flag lets AddStrokesUndoState tell a user edit from a restore done by RestoreUndoState.
            AddStrokesUndoState(addNewUndoState, window, undoInProgress, null);
            // F# unit is represented by null when returned from C#.
            return null;
        }
    }

    /// <summary>
    /// Applies a saved undo state, given as a pair of strokes and text elements, to the window. It
    /// shares the undoInProgress cell with StrokesReplacedUndoHandler.
    /// </summary>
    internal sealed class RestoreUndoState : FSharpFunc<Tuple<Stroke[], UIElement[]>, Unit>
    {
        public InkOverlayWindow window;
        public FSharpRef<bool> undoInProgress;
        public Subject<UIElement[]> newTextUndoState;

        internal RestoreUndoState(InkOverlayWindow window, FSharpRef<bool> undoInProgress, Subject<UIElement[]> newTextUndoState)
        {
            this.window = window;
            this.undoInProgress = undoInProgress;
            this.newTextUndoState = newTextUndoState;
        }

        public override Unit Invoke(Tuple<Stroke[], UIElement[]> state)
        {
            Stroke[] strokes = state.Item1;
            UIElement[] textElements = state.Item2;
            // The flag must be raised before the assignment. Setting Strokes raises
            // StrokesReplaced synchronously, which reaches StrokesReplacedUndoHandler while the
            // flag is still true; raising it later would let the restore look like a user edit.
            undoInProgress.contents = true;
            // A new StrokeCollection is built from the array, so the saved array is not handed to
            // the canvas. The Stroke objects themselves are shared, not cloned: a state of three
            // strokes gives a collection holding those same three objects.
            window.inkCanvas.Strokes = new StrokeCollection(strokes);
            undoInProgress.contents = false;
            // Text elements are published only after the flag is cleared, so subscribers of
            // newTextUndoState run with undoInProgress false.
            newTextUndoState.OnNext(textElements);
            return null;
        }
    }

    /// <summary>
    /// Point reader for stylus events. It keeps the event args and returns the points they carry,
    /// in coordinates relative to whichever element is passed in.
    /// </summary>
    internal sealed class StylusPointsFromStylus<TElement> : FSharpFunc<TElement, StylusPointCollection> where TElement : IInputElement
    {
        public StylusEventArgs e;

        internal StylusPointsFromStylus(StylusEventArgs e)
        {
            this.e = e;
        }

        public override StylusPointCollection Invoke(TElement element)
        {
            // The element is chosen by the caller when the reader is invoked, not when it is
            // built, so one reader can serve several coordinate spaces.
            return e.GetStylusPoints(element);
        }
    }

    /// <summary>
    /// Point reader for touch events. A touch reports only one position, so the reader builds a
    /// one-point collection.
    /// </summary>
    internal sealed class StylusPointsFromTouch<TElement> : FSharpFunc<TElement, StylusPointCollection> where TElement : IInputElement
    {
        public TouchEventArgs e;

        internal StylusPointsFromTouch(TouchEventArgs e)
        {
            this.e = e;
        }

        public override StylusPointCollection Invoke(TElement element)
        {
            // Example: a touch 120 px right of and 40 px below the element's origin yields one
            // StylusPoint at (120, 40) with the default pressure factor.
            Point position = e.GetTouchPoint(element).Position;
            StylusPoint[] points = { new StylusPoint(position.X, position.Y) };
            return new StylusPointCollection(points);
        }
    }

    /// <summary>
    /// Wraps getInputDeviceInfo as an F# function value; the result is the device type, the device id and
    /// a reader for the points.
    /// </summary>
    internal sealed class TouchInfoFromEvent<TElement> : FSharpFunc<EventArgs, Tuple<Type, int, FSharpFunc<TElement, StylusPointCollection>>> where TElement : IInputElement
    {
        internal TouchInfoFromEvent()
        {
        }

        public override Tuple<Type, int, FSharpFunc<TElement, StylusPointCollection>> Invoke(EventArgs e)
        {
            // Forwards to the generic getInputDeviceInfo with the element type fixed by this
            // instance.
            return getInputDeviceInfo<TElement>(e);
        }
    }

    /// <summary>
    /// Carries a generic Create method because an F# function value cannot itself be generic;
    /// passing this object lets a callee get a device-info reader for any element type.
    /// </summary>
    internal abstract class TouchInfoReaderFactory
    {
        internal abstract FSharpFunc<EventArgs, Tuple<Type, int, FSharpFunc<TElement, StylusPointCollection>>> Create<TElement>() where TElement : IInputElement;

        public TouchInfoReaderFactory()
        {
        }
    }

    internal sealed class DefaultTouchInfoReaderFactory : TouchInfoReaderFactory
    {
        public DefaultTouchInfoReaderFactory()
        {
        }

        internal override FSharpFunc<EventArgs, Tuple<Type, int, FSharpFunc<TElement, StylusPointCollection>>> Create<TElement>()
        {
            // Returns a new reader on each call. The reader holds no state, so instances are
            // interchangeable.
            return new TouchInfoFromEvent<TElement>();
        }
    }

    /// <summary>
    /// Starts a stroke on each press. Both dictionaries are keyed by (device type, device id);
    /// Tuple equality compares values, so a touch and a stylus that report the same id map to
    /// different entries.
    /// </summary>
    internal sealed class PressHandler : FSharpFunc<EventArgs, Unit>
    {
        public InkOverlayWindow window;
        public Dictionary<Tuple<Type, int>, Stroke> touchStrokes;
        public Dictionary<Tuple<Type, int>, Point> touchDowns;

        internal PressHandler(InkOverlayWindow window, Dictionary<Tuple<Type, int>, Stroke> touchStrokes, Dictionary<Tuple<Type, int>, Point> touchDowns)
        {
            this.window = window;
            this.touchStrokes = touchStrokes;
            this.touchDowns = touchDowns;
        }

        public override Unit Invoke(EventArgs x)
        {
            // InkCanvas is the element type, so the point reader gives positions relative to the
            // canvas.
            Tuple<Type, int, FSharpFunc<InkCanvas, StylusPointCollection>> info = getInputDeviceInfo<InkCanvas>(x);
            startTouchStroke(window, touchStrokes, touchDowns, info.Item1, info.Item2, info.Item3);
            return null;
        }
    }

    /// <summary>
    /// Attaches a delegate to TouchDown. Detaching through the matching remove class only works
    /// with a delegate equal to the one attached, such as the same instance built by
    /// TouchDownHandlerFactory.
    /// </summary>
    internal sealed class AddTouchDownHandler : FSharpFunc<EventHandler<TouchEventArgs>, Unit>
    {
        public InkCanvas eventTarget;

        internal AddTouchDownHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(EventHandler<TouchEventArgs> eventDelegate)
        {
            eventTarget.TouchDown += eventDelegate;
            return null;
        }
    }

    internal sealed class RemoveTouchDownHandler : FSharpFunc<EventHandler<TouchEventArgs>, Unit>
    {
        public InkCanvas eventTarget;

        internal RemoveTouchDownHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(EventHandler<TouchEventArgs> eventDelegate)
        {
            eventTarget.TouchDown -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Adapts the two-argument TouchEventArgs handler signature to a curried F# callback.
    /// </summary>
    internal sealed class TouchDownInvoker
    {
        public FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>> callback;

        public TouchDownInvoker(FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, TouchEventArgs e)
        {
            FSharpFunc<object, TouchEventArgs>.InvokeFast(callback, sender, e);
        }
    }

    internal sealed class TouchDownHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>>, EventHandler<TouchEventArgs>>
    {
        internal TouchDownHandlerFactory()
        {
        }

        public override EventHandler<TouchEventArgs> Invoke(FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>> callback)
        {
            // Each call builds a fresh invoker, so keep the returned delegate if it must be
            // detached later.
            return new EventHandler<TouchEventArgs>(new TouchDownInvoker(callback).Invoke);
        }
    }

    /// <summary>
    /// Widens touch arguments to EventArgs so touch and stylus presses can reach handlers typed on
    /// EventArgs, such as PressHandler. The same object is returned; only its static type changes.
    /// </summary>
    internal sealed class TouchDownAsEventArgs : FSharpFunc<TouchEventArgs, EventArgs>
    {
        internal TouchDownAsEventArgs()
        {
        }

        public override EventArgs Invoke(TouchEventArgs a)
        {
            return a;
        }
    }

    /// <summary>
    /// StylusDown uses its own StylusDownEventHandler delegate type, which is why it has separate
    /// add and remove classes from the touch pair.
    /// </summary>
    internal sealed class AddStylusDownHandler : FSharpFunc<StylusDownEventHandler, Unit>
    {
        public InkCanvas eventTarget;

        internal AddStylusDownHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(StylusDownEventHandler eventDelegate)
        {
            eventTarget.StylusDown += eventDelegate;
            return null;
        }
    }

    internal sealed class RemoveStylusDownHandler : FSharpFunc<StylusDownEventHandler, Unit>
    {
        public InkCanvas eventTarget;

        internal RemoveStylusDownHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(StylusDownEventHandler eventDelegate)
        {
            eventTarget.StylusDown -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Adapts the StylusDownEventHandler signature to a curried F# callback, as TouchDownInvoker
    /// does for touch.
    /// </summary>
    internal sealed class StylusDownInvoker
    {
        public FSharpFunc<object, FSharpFunc<StylusDownEventArgs, Unit>> callback;

        public StylusDownInvoker(FSharpFunc<object, FSharpFunc<StylusDownEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, StylusDownEventArgs e)
        {
            FSharpFunc<object, StylusDownEventArgs>.InvokeFast(callback, sender, e);
        }
    }

    /// <summary>
    /// Builds a StylusDownEventHandler around a fresh invoker on each call; detaching needs the
    /// same delegate instance that was attached.
    /// </summary>
    internal sealed class StylusDownHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<StylusDownEventArgs, Unit>>, StylusDownEventHandler>
    {
        internal StylusDownHandlerFactory()
        {
        }

        public override StylusDownEventHandler Invoke(FSharpFunc<object, FSharpFunc<StylusDownEventArgs, Unit>> callback)
        {
            return new StylusDownEventHandler(new StylusDownInvoker(callback).Invoke);
        }
    }

    /// <summary>
    /// Stylus counterpart of TouchDownAsEventArgs.
    /// </summary>
    internal sealed class StylusDownAsEventArgs : FSharpFunc<StylusDownEventArgs, EventArgs>
    {
        internal StylusDownAsEventArgs()
        {
        }

        public override EventArgs Invoke(StylusDownEventArgs a)
        {
            return a;
        }
    }

    /// <summary>
    /// Press handler for tool input. It reads device info for a general IInputElement rather than
    /// for the canvas, and hands it with the stroke dictionary to HandleToolTouch. It receives no
    /// touch-down dictionary.
    /// </summary>
    internal sealed class ToolPressHandler : FSharpFunc<EventArgs, Unit>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;
        public Dictionary<Tuple<Type, int>, Stroke> touchStrokes;

        internal ToolPressHandler(ViewModel.ViewModel.ToolsViewModel viewModel, Dictionary<Tuple<Type, int>, Stroke> touchStrokes)
        {
            this.viewModel = viewModel;
            this.touchStrokes = touchStrokes;
        }

        public override Unit Invoke(EventArgs x)
        {
            Tuple<Type, int, FSharpFunc<IInputElement, StylusPointCollection>> info = getInputDeviceInfo<IInputElement>(x);
            HandleToolTouch(viewModel, touchStrokes, info.Item1, info.Item2, info.Item3);
            return null;
        }
    }

    /// <summary>
    /// Attaches a delegate to TouchUp, mirroring the TouchDown pair; removal again needs an equal
    /// delegate.
    /// </summary>
    internal sealed class AddTouchUpHandler : FSharpFunc<EventHandler<TouchEventArgs>, Unit>
    {
        public InkCanvas eventTarget;

        internal AddTouchUpHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(EventHandler<TouchEventArgs> eventDelegate)
        {
            eventTarget.TouchUp += eventDelegate;
            return null;
        }
    }

    internal sealed class RemoveTouchUpHandler : FSharpFunc<EventHandler<TouchEventArgs>, Unit>
    {
        public InkCanvas eventTarget;

        internal RemoveTouchUpHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(EventHandler<TouchEventArgs> eventDelegate)
        {
            eventTarget.TouchUp -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Adapts TouchUp's two-argument handler signature to a curried F# callback.
    /// </summary>
    internal sealed class TouchUpInvoker
    {
        public FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>> callback;

        public TouchUpInvoker(FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, TouchEventArgs e)
        {
            FSharpFunc<object, TouchEventArgs>.InvokeFast(callback, sender, e);
        }
    }

    internal sealed class TouchUpHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>>, EventHandler<TouchEventArgs>>
    {
        internal TouchUpHandlerFactory()
        {
        }

        public override EventHandler<TouchEventArgs> Invoke(FSharpFunc<object, FSharpFunc<TouchEventArgs, Unit>> callback)
        {
            return new EventHandler<TouchEventArgs>(new TouchUpInvoker(callback).Invoke);
        }
    }

    internal sealed class TouchUpAsEventArgs : FSharpFunc<TouchEventArgs, EventArgs>
    {
        internal TouchUpAsEventArgs()
        {
        }

        public override EventArgs Invoke(TouchEventArgs a)
        {
            return a;
        }
    }

    /// <summary>
    /// StylusUp is typed as the plain StylusEventHandler with StylusEventArgs, unlike StylusDown.
    /// </summary>
    internal sealed class AddStylusUpHandler : FSharpFunc<StylusEventHandler, Unit>
    {
        public InkCanvas eventTarget;

        internal AddStylusUpHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(StylusEventHandler eventDelegate)
        {
            eventTarget.StylusUp += eventDelegate;
            return null;
        }
    }

    internal sealed class RemoveStylusUpHandler : FSharpFunc<StylusEventHandler, Unit>
    {
        public InkCanvas eventTarget;

        internal RemoveStylusUpHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(StylusEventHandler eventDelegate)
        {
            eventTarget.StylusUp -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Adapts the StylusEventHandler signature to a curried F# callback.
    /// </summary>
    internal sealed class StylusUpInvoker
    {
        public FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback;

        public StylusUpInvoker(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, StylusEventArgs e)
        {
            FSharpFunc<object, StylusEventArgs>.InvokeFast(callback, sender, e);
        }
    }

    /// <summary>
    /// Builds a StylusEventHandler around a fresh invoker on each call.
    /// </summary>
    internal sealed class StylusUpHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>>, StylusEventHandler>
    {
        internal StylusUpHandlerFactory()
        {
        }

        public override StylusEventHandler Invoke(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback)
        {
            return new StylusEventHandler(new StylusUpInvoker(callback).Invoke);
        }
    }

    /// <summary>
    /// Widens stylus-up arguments to EventArgs so they can reach ReleaseHandler alongside touch-up
    /// arguments.
    /// </summary>
    internal sealed class StylusUpAsEventArgs : FSharpFunc<StylusEventArgs, EventArgs>
    {
        internal StylusUpAsEventArgs()
        {
        }

        public override EventArgs Invoke(StylusEventArgs a)
        {
            return a;
        }
    }

    /// <summary>
    /// Ends a stroke on each release. It receives touchStrokes but not touchDowns.
    /// </summary>
    internal sealed class ReleaseHandler : FSharpFunc<EventArgs, Unit>
    {
        public InkOverlayWindow window;
        public Dictionary<Tuple<Type, int>, Stroke> touchStrokes;

        internal ReleaseHandler(InkOverlayWindow window, Dictionary<Tuple<Type, int>, Stroke> touchStrokes)
        {
            this.window = window;
            this.touchStrokes = touchStrokes;
        }

        public override Unit Invoke(EventArgs x)
        {
            // The key comes from the same getInputDeviceInfo call that PressHandler makes, so a
            // press and a release from one device carry equal (device type, device id) pairs.
            Tuple<Type, int, FSharpFunc<InkCanvas, StylusPointCollection>> info = getInputDeviceInfo<InkCanvas>(x);
            EndTouchStroke(window, touchStrokes, info.Item1, info.Item2, info.Item3);
            return null;
        }
    }
}
