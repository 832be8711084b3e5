/*
 * Adapts WPF window, canvas and element events into F# function objects and observables, and turns
 * drawn shapes into ink strokes that are recorded as undo snapshots. Each event gets an adder and
 * a remover that attach or detach a WPF delegate on one fixed target. A factory wraps a curried F#
 * callback in a bridge object whose Invoke matches that delegate's signature, and
 * RuntimeHelpers.CreateEvent joins the three into an observable event. Handler objects, such as
 * the pen-size wheel handler, the shape renderer and the stroke clearer, run when those events
 * fire. They share the InkOverlayWindow and its inkCanvas, a BehaviorSubject, and an
 * undo-recording callback captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

public static partial class InkWindow
{
  internal sealed partial class DeactivatedHandlerBridge
  {
    public DeactivatedHandlerBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object sender, EventArgs e)
    {
      // InvokeFast passes both sender and event args in one call when the callback accepts two
      // arguments at once; otherwise it applies them one at a time, so both curried forms of
      // callback work here.
      FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, e);
    }
  }

  [Serializable]
  internal sealed class DeactivatedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
  {
    [DebuggerNonUserCode]
    internal DeactivatedHandlerFactory()
    {
    }

    /// <summary>
    /// Each call builds a new bridge and a new EventHandler, so two calls with the same callback
    /// give delegates that are not the same instance.
    /// </summary>
    public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
    {
      return new EventHandler(new DeactivatedHandlerBridge(callback).Invoke);
    }
  }

  [Serializable]
  internal sealed class SetBehaviorTrue : FSharpFunc<EventArgs, Unit>
  {
    public BehaviorSubject<bool> StateSubject;

    [DebuggerNonUserCode]
    internal SetBehaviorTrue(BehaviorSubject<bool> stateSubject)
    {
      this.StateSubject = stateSubject;
    }

    /// <summary>
    /// Fires with the event args of whatever this is attached to, ignores them, and publishes true.
    /// </summary>
    public override Unit Invoke(EventArgs args)
    {
      // A BehaviorSubject keeps the last value it received, so a subscriber added after this call
      // still gets true at once, and current subscribers get it now.
      StateSubject.OnNext(true);
      return null;
    }
  }

  [Serializable]
  internal sealed class DeactivatedAdder : FSharpFunc<EventHandler, Unit>
  {
    public InkOverlayWindow window;

    [DebuggerNonUserCode]
    internal DeactivatedAdder(InkOverlayWindow window)
    {
      this.window = window;
    }

    /// <summary>
    /// Used as the add half of an observable event: it attaches the delegate made by the handler
    /// factory to the window's Deactivated event.
    /// </summary>
    public override Unit Invoke(EventHandler eventDelegate)
    {
      window.Deactivated += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class DeactivatedRemover : FSharpFunc<EventHandler, Unit>
  {
    public InkOverlayWindow window;

    [DebuggerNonUserCode]
    internal DeactivatedRemover(InkOverlayWindow window)
    {
      this.window = window;
    }

    public override Unit Invoke(EventHandler eventDelegate)
    {
      // A delegate is only removed if it equals one that was added, so this must receive the same
      // delegate instance the adder got; CreateEvent keeps that instance per subscription and
      // hands it back on unsubscribe.
      window.Deactivated -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class ActivatedHandlerBridge
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

    public ActivatedHandlerBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object sender, EventArgs e)
    {
      // Same two-argument forwarding as the Deactivated bridge, so an Activated event reaches the
      // curried F# callback with its sender and args.
      FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, e);
    }
  }

  [Serializable]
  internal sealed class ActivatedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
  {
    [DebuggerNonUserCode]
    internal ActivatedHandlerFactory()
    {
    }

    public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
    {
      return new EventHandler(new ActivatedHandlerBridge(callback).Invoke);
    }
  }

  [Serializable]
  internal sealed class SetBehaviorFalse : FSharpFunc<EventArgs, Unit>
  {
    public BehaviorSubject<bool> StateSubject;

    [DebuggerNonUserCode]
    internal SetBehaviorFalse(BehaviorSubject<bool> stateSubject)
    {
      this.StateSubject = stateSubject;
    }

    /// <summary>
    /// Counterpart of SetBehaviorTrue: it publishes false, and that becomes the subject's current
    /// value for later subscribers.
    /// </summary>
    public override Unit Invoke(EventArgs args)
    {
      StateSubject.OnNext(false);
      return null;
    }
  }

  [Serializable]
  internal sealed class MousePositionGetter : FSharpFunc<MouseEventArgs, Point>
  {
    public InkOverlayWindow window;

    [DebuggerNonUserCode]
    internal MousePositionGetter(InkOverlayWindow window)
    {
      this.window = window;
    }

    public override Point Invoke(MouseEventArgs args)
    {
      // The position is measured relative to inkCanvas, so (0,0) is the canvas's top-left corner
      // wherever the canvas sits in the window; a point outside the canvas gives negative or
      // larger-than-size coordinates.
      return args.GetPosition(window.inkCanvas);
    }
  }

  [Serializable]
  internal sealed class MouseMoveAdder : FSharpFunc<MouseEventHandler, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public InkCanvas eventTarget;

    [DebuggerNonUserCode]
    internal MouseMoveAdder(InkCanvas eventTarget)
    {
      this.eventTarget = eventTarget;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate)
    {
      // MouseMove is raised on inkCanvas itself, so moves outside the canvas do not reach this
      // delegate unless the mouse is captured.
      eventTarget.MouseMove += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class MouseMoveRemover : FSharpFunc<MouseEventHandler, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public InkCanvas eventTarget;

    [DebuggerNonUserCode]
    internal MouseMoveRemover(InkCanvas eventTarget)
    {
      this.eventTarget = eventTarget;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate)
    {
      eventTarget.MouseMove -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class MouseMoveHandlerBridge
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

    public MouseMoveHandlerBridge(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object sender, MouseEventArgs e)
    {
      // Forwards each MouseMove to the curried callback with its sender, so downstream F# code can
      // map the args through MousePositionGetter and filter them with LeftButtonPressedTest.
      FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(callback, sender, e);
    }
  }

  [Serializable]
  internal sealed class MouseMoveHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler>
  {
    [DebuggerNonUserCode]
    internal MouseMoveHandlerFactory()
    {
    }

    public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
    {
      return new MouseEventHandler(new MouseMoveHandlerBridge(callback).Invoke);
    }
  }

  [Serializable]
  internal sealed class LeftButtonPressedTest : FSharpFunc<MouseEventArgs, bool>
  {
    [DebuggerNonUserCode]
    internal LeftButtonPressedTest()
    {
    }

    public override bool Invoke(MouseEventArgs args)
    {
      // Reads the button state carried by this event's args, so it is true only while the left
      // button is held during the move; right or middle drags give false.
      return args.LeftButton == MouseButtonState.Pressed;
    }
  }

  [Serializable]
  internal sealed class TextUndoRecorder : FSharpFunc<UIElement[], Unit>
  {
    public FSharpFunc<UndoState, Unit> addNewUndoState;

    [DebuggerNonUserCode]
    internal TextUndoRecorder(FSharpFunc<UndoState, Unit> addNewUndoState)
    {
      this.addNewUndoState = addNewUndoState;
    }

    public override Unit Invoke(UIElement[] textElements)
    {
      // Wraps the given text elements in the Text case of UndoState and hands that to the shared
      // undo recorder, so the undo history gets one entry per call.
      return addNewUndoState.Invoke(UndoState.NewText(textElements));
    }
  }

  [Serializable]
  internal sealed class ClearStrokesHandler<T> : FSharpFunc<T, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public InkOverlayWindow window;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<bool> undoInProgress;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, Unit> clearText;

    [DebuggerNonUserCode]
    internal ClearStrokesHandler(InkOverlayWindow window, FSharpRef<bool> undoInProgress, FSharpFunc<Unit, Unit> clearText)
    {
      this.window = window;
      this.undoInProgress = undoInProgress;
      this.clearText = clearText;
    }

    /// <summary>
    /// The incoming value is not read; calling this clears text, then replaces the whole stroke
    /// collection with an empty one.
    /// </summary>
    public override Unit Invoke(T lastScreen)
    {
      // Text is cleared before the strokes are swapped, so the strokes are still present at the
      // time clearText runs.
      clearText.Invoke(null);
      // undoInProgress is a ref cell shared with whatever created this handler, so code that reads
      // it during the Strokes assignment below sees true, and it goes back to false once the new
      // collection is in place.
      undoInProgress.contents = true;
      // A new collection is assigned rather than clearing the old one, so the canvas's old
      // StrokeCollection object is left intact and is no longer the canvas's collection.
      window.inkCanvas.Strokes = new StrokeCollection();
      undoInProgress.contents = false;
      return null;
    }
  }

  [Serializable]
  internal sealed class MouseWheelAdder : FSharpFunc<MouseWheelEventHandler, Unit>
  {
    public UIElement elem;

    [DebuggerNonUserCode]
    internal MouseWheelAdder(UIElement elem)
    {
      this.elem = elem;
    }

    public override Unit Invoke(MouseWheelEventHandler eventDelegate)
    {
      elem.MouseWheel += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class MouseWheelRemover : FSharpFunc<MouseWheelEventHandler, Unit>
  {
    public UIElement elem;

    [DebuggerNonUserCode]
    internal MouseWheelRemover(UIElement elem)
    {
      this.elem = elem;
    }

    public override Unit Invoke(MouseWheelEventHandler eventDelegate)
    {
      elem.MouseWheel -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class MouseWheelHandlerBridge
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<MouseWheelEventArgs, Unit>> callback;

    public MouseWheelHandlerBridge(FSharpFunc<object, FSharpFunc<MouseWheelEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object sender, MouseWheelEventArgs e)
    {
      FSharpFunc<object, MouseWheelEventArgs>.InvokeFast<Unit>(callback, sender, e);
    }
  }

  [Serializable]
  internal sealed class MouseWheelHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseWheelEventArgs, Unit>>, MouseWheelEventHandler>
  {
    [DebuggerNonUserCode]
    internal MouseWheelHandlerFactory()
    {
    }

    public override MouseWheelEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseWheelEventArgs, Unit>> callback)
    {
      return new MouseWheelEventHandler(new MouseWheelHandlerBridge(callback).Invoke);
    }
  }

  [Serializable]
  internal sealed class PenSizeWheelHandler : FSharpFunc<MouseWheelEventArgs, Unit>
  {
    public FSharpFunc<Unit, Unit> penSizeDown;

    public FSharpFunc<Unit, Unit> penSizeUp;

    [DebuggerNonUserCode]
    internal PenSizeWheelHandler(FSharpFunc<Unit, Unit> penSizeDown, FSharpFunc<Unit, Unit> penSizeUp)
    {
      this.penSizeDown = penSizeDown;
      this.penSizeUp = penSizeUp;
    }

    public override Unit Invoke(MouseWheelEventArgs args)
    {
      // A wheel turned up (positive delta) calls penSizeUp, and any other delta calls penSizeDown.
      if (args.Delta > 0)
      {
        return penSizeUp.Invoke(null);
      }

      return penSizeDown.Invoke(null);
    }
  }

  [Serializable]
  internal sealed class PenSizeWheelBinder : FSharpFunc<UIElement, Unit>
  {
    public FSharpFunc<Unit, Unit> penSizeDown;

    public FSharpFunc<Unit, Unit> penSizeUp;

    [DebuggerNonUserCode]
    internal PenSizeWheelBinder(FSharpFunc<Unit, Unit> penSizeDown, FSharpFunc<Unit, Unit> penSizeUp)
    {
      this.penSizeDown = penSizeDown;
      this.penSizeUp = penSizeUp;
    }

    public override Unit Invoke(UIElement elem)
    {
      // Subscribing to the observable made from the adder, remover and factory attaches one
      // MouseWheel delegate to elem; no subscription handle is kept here, so nothing in this
      // method detaches it again.
      CommonExtensions.AddToObservable<MouseWheelEventArgs>(RuntimeHelpers.CreateEvent<MouseWheelEventHandler, MouseWheelEventArgs>(new MouseWheelAdder(elem), new MouseWheelRemover(elem), new MouseWheelHandlerFactory()), new PenSizeWheelHandler(penSizeDown, penSizeUp));
      return null;
    }
  }

  [Serializable]
  internal sealed class ShapeStrokeRenderer : FSharpFunc<Tuple<ShapesSurface.DrawnShape, Color, double>, Unit>
  {
    public FSharpFunc<UndoState, Unit> addNewUndoState;

    public InkOverlayWindow window;

    public Point[] circlePoints;

    [DebuggerNonUserCode]
    internal ShapeStrokeRenderer(FSharpFunc<UndoState, Unit> addNewUndoState, InkOverlayWindow window, Point[] circlePoints)
    {
      this.addNewUndoState = addNewUndoState;
      this.window = window;
      this.circlePoints = circlePoints;
    }

    /// <summary>
    /// Draws one shape as a single ink stroke in colour c, with the pen width w used for both
    /// height and width, then records every stroke on the canvas as one undo entry.
    /// </summary>
    public override Unit Invoke(Tuple<ShapesSurface.DrawnShape, Color, double> tupledArg)
    {
      ShapesSurface.DrawnShape shape = tupledArg.Item1;
      Color c = tupledArg.Item2;
      double w = tupledArg.Item3;
      // Tag picks the union case: 1 is Rectangle, 2 is Ellipse, 3 is Arrow, and any other tag is
      // cast to Line, which throws InvalidCastException if the shape is not a Line.
      switch (shape.Tag)
      {
        case 1:
        {
          ShapesSurface.DrawnShape.Rectangle rectangle = (ShapesSurface.DrawnShape.Rectangle)shape;
          double rectWidth = rectangle.item2;
          Point origin = rectangle.item1;
          double rectHeight = rectangle.item3;
          // Walks the outline clockwise in screen coordinates and repeats the origin at the end so
          // the stroke closes; for origin (10,20), width 30 and height 40 the points are (10,20),
          // (40,20), (40,60), (10,60), (10,20).
          FSharpList<Point> corners = FSharpList<Point>.Cons(origin, FSharpList<Point>.Cons(new Point(origin.X + rectWidth, origin.Y), FSharpList<Point>.Cons(new Point(origin.X + rectWidth, origin.Y + rectHeight), FSharpList<Point>.Cons(new Point(origin.X, origin.Y + rectHeight), FSharpList<Point>.Cons(origin, FSharpList<Point>.Empty)))));
          window.inkCanvas.Strokes.Add(new Stroke(new StylusPointCollection(corners), new DrawingAttributes
          {
            Color = c,
            Height = w,
            Width = w
          }));
          break;
        }
        case 2:
        {
          ShapesSurface.DrawnShape.Ellipse ellipse = (ShapesSurface.DrawnShape.Ellipse)shape;
          double radiusB = ellipse.item3;
          double radiusA = ellipse.item2;
          Point center = ellipse.item1;
          // With no circle points, the ellipse case throws ArgumentNullException before any stroke
          // is added or any undo entry is recorded.
          if (circlePoints == null)
          {
            throw new ArgumentNullException("array");
          }

          // The ellipse stroke always has exactly as many points as circlePoints, so the
          // smoothness of every ellipse depends on that shared array.
          Point[] ellipsePoints = new Point[circlePoints.Length];
          for (int index = 0; index < ellipsePoints.Length; index++)
          {
            // item3 is passed before item2 here, so scaleToEllipse receives the third union field
            // as its first argument and the second field as its second.
            ellipsePoints[index] = scaleToEllipse(radiusB, radiusA, center, circlePoints[index]);
          }

          window.inkCanvas.Strokes.Add(new Stroke(new StylusPointCollection(ellipsePoints), new DrawingAttributes
          {
            Color = c,
            Height = w,
            Width = w
          }));
          break;
        }
        case 3:
        {
          ShapesSurface.DrawnShape.Arrow arrow = (ShapesSurface.DrawnShape.Arrow)shape;
          Point tail = arrow.item1;
          Point tip = arrow.item2;
          Point barb2 = arrow.item4;
          Point barb1 = arrow.item3;
          // The arrow is one continuous stroke: tail to tip, out to barb1, back to tip, then out
          // to barb2. Tip is listed twice in a row, which adds a zero-length segment before the
          // first barb.
          window.inkCanvas.Strokes.Add(new Stroke(new StylusPointCollection(FSharpList<Point>.Cons(tail, FSharpList<Point>.Cons(tip, FSharpList<Point>.Cons(tip, FSharpList<Point>.Cons(barb1, FSharpList<Point>.Cons(tip, FSharpList<Point>.Cons(barb2, FSharpList<Point>.Empty))))))), new DrawingAttributes
          {
            Color = c,
            Height = w,
            Width = w
          }));
          break;
        }
        default:
        {
          ShapesSurface.DrawnShape.Line line = (ShapesSurface.DrawnShape.Line)shape;
          Point lineEnd = line.item2;
          Point lineStart = line.item1;
          // A line is a two-point stroke from item1 to item2; if both points are the same, the
          // stroke has no length and only the pen tip shape appears.
          window.inkCanvas.Strokes.Add(new Stroke(new StylusPointCollection(FSharpList<Point>.Cons(lineStart, FSharpList<Point>.Cons(lineEnd, FSharpList<Point>.Empty))), new DrawingAttributes
          {
            Color = c,
            Height = w,
            Width = w
          }));
          break;
        }
      }

      // The undo entry is a new array holding every stroke now on the canvas, not just the one
      // added, so undoing to it restores the whole canvas state after this shape.
      return addNewUndoState.Invoke(UndoState.NewStroke(SeqModule.ToArray<Stroke>(window.inkCanvas.Strokes)));
    }
  }

  [Serializable]
  internal sealed class KeyDownAdder : FSharpFunc<KeyEventHandler, Unit>
  {
    public InkOverlayWindow window;

    [DebuggerNonUserCode]
    internal KeyDownAdder(InkOverlayWindow window)
    {
      this.window = window;
    }

    public override Unit Invoke(KeyEventHandler eventDelegate)
    {
      // KeyDown is a bubbling routed event, so a handler on the window sees key presses from
      // focused child elements unless an element lower down marks them handled.
      window.KeyDown += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class KeyDownRemover : FSharpFunc<KeyEventHandler, Unit>
  {
    public InkOverlayWindow window;

    [DebuggerNonUserCode]
    internal KeyDownRemover(InkOverlayWindow window)
    {
      this.window = window;
    }

    public override Unit Invoke(KeyEventHandler eventDelegate)
    {
      window.KeyDown -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class KeyEventHandlerBridge
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<KeyEventArgs, Unit>> callback;

    public KeyEventHandlerBridge(FSharpFunc<object, FSharpFunc<KeyEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    /// <summary>
    /// Matches the KeyEventHandler signature so the F# key callback can be wrapped as a WPF
    /// delegate, and passes the key args on unchanged.
    /// </summary>
    internal void Invoke(object sender, KeyEventArgs e)
    {
      FSharpFunc<object, KeyEventArgs>.InvokeFast<Unit>(callback, sender, e);
    }
  }
}
