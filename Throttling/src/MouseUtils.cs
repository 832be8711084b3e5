/*
 * Turns the raw WPF mouse and stylus events of one element into a single stream of (start point,
 * current point, DragState) tuples, and snaps the current point to fixed angles while a Shift flag
 * is true. getDragObservable wraps each event in an F# event whose handler is attached on
 * subscribe and removed on dispose, built from the small Add*, Remove*, *Handler and *Invoker
 * function classes, and reads every position relative to the canvas. A press, or entering with the
 * button or tip down, becomes a start. A release, or leaving while down, becomes an end, and each
 * mouse move with the button held becomes a drag point measured from the latest start. The merged
 * stream is joined with the latest Shift and eight-way flags and passed through SnapDrag, which
 * uses GetAngle, SnapX and SnapY to move the point onto a 45° diagonal, or in eight-way mode also
 * onto a horizontal or vertical line. DragState is a three-case union compared and hashed by its
 * integer tag.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using FSharpObservable = Microsoft.FSharp.Control.ObservableModule;
using FSharpRuntimeHelpers = Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers;
using ObservableModule = FSharp.Control.Reactive.ObservableModule;
using Rx = System.Reactive.Linq.Observable;

/// <summary>
/// Holds the pipeline builder and the function objects it composes; each nested FSharpFunc class is
/// one step that the F# observable helpers call.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class MouseUtils
{
  /// <summary>
  /// Angle in degrees of the vector from startPoint to dragPoint, from -180 to 180, and 0 when the
  /// points are equal. WPF's y axis grows downward, so positive angles point down the screen: from
  /// (0,0), a drag to (10,10) gives 45, to (0,10) gives 90 and to (-10,0) gives 180.
  /// </summary>
  internal static double GetAngle(Point startPoint, Point dragPoint)
  {
    double x = dragPoint.X - startPoint.X;
    double y = dragPoint.Y - startPoint.Y;
    return Math.Atan2(y, x) * 180.0 / Math.PI;
  }

  /// <summary>
  /// Y coordinate for diagonal snapping. In the horizontal-leaning sectors it replaces the vertical
  /// offset with the horizontal one, keeping its size and choosing the sign by sector, so the point
  /// lands on a 45° line. Steeper angles keep dragPoint.Y and leave the adjustment to the X side.
  /// </summary>
  internal static double SnapY(
    Point startPoint,
    Point dragPoint,
    double angle,
    Unit unitVar)
  {
    // Sector at most -135 (left and up): dx is negative, so start.Y + dx moves up by |dx|. From
    // (0,0), a drag to (-10,-8) gives about -141° and Y = -10.
    if (angle <= -180.0 + 45.0)
      return startPoint.Y + (dragPoint.X - startPoint.X);
    // Sector (0, 45] (right, slightly down): a drag to (10,8) gives about 38.7° and Y = 0 + 10 =
    // 10, on the down-right diagonal.
    if (angle > 0.0 && angle <= 45.0)
      return startPoint.Y + (dragPoint.X - startPoint.X);
    // (-45, 0] mirrors the previous case upward: (10,-8) gives Y = -10, and exactly 0° with dx =
    // 10 also gives Y = -10. Angles above 135 get start.Y - dx, so (-10,8) gives Y = 10. Angles at
    // most -135 already returned above, so every steeper angle keeps dragPoint.Y.
    return angle > -45.0 && angle <= 0.0 ? startPoint.Y - (dragPoint.X - startPoint.X) : ((angle <= -180.0 + 45.0 ? 1 : (angle > 180.0 - 45.0 ? 1 : 0)) == 0 ? dragPoint.Y : startPoint.Y - (dragPoint.X - startPoint.X));
  }

  /// <summary>
  /// X counterpart of SnapY for the downward steep sectors and the horizontal-leaning ones.
  /// SnapDrag handles the upward steep sectors itself and calls this only for angles above -45 or
  /// at most -135.
  /// </summary>
  internal static double SnapX(
    bool eightWaySnap,
    Point startPoint,
    Point dragPoint,
    double angle,
    Unit unitVar)
  {
    // Eight-way mode only: within 22.5° of straight down, (67.5, 112.5], X is pinned to the start,
    // giving a vertical line.
    if (angle > 90.0 - 22.5 && angle <= 90.0 + 22.5 && eightWaySnap)
      return startPoint.X;
    // In the horizontal-leaning sectors X stays as dragged, because SnapY moves Y there instead;
    // the next check does the same beyond ±135.
    if (angle > -45.0 && angle <= 45.0)
      return dragPoint.X;
    if ((angle > 180.0 - 45.0 ? 1 : (angle <= -180.0 + 45.0 ? 1 : 0)) != 0)
      return dragPoint.X;
    // (90, 135], down-left: dy is positive, so start.X - dy moves left. A drag to (-8,10) gives
    // about 128.7° and X = -10, matching Y = 10 on the diagonal.
    if (angle > 90.0 && angle <= 90.0 + 45.0)
      return startPoint.X - (dragPoint.Y - startPoint.Y);
    // (45, 90], down-right: a drag to (8,10) gives about 51.3° and X = 0 + 10 = 10.
    return angle <= 90.0 && angle > 90.0 - 45.0 ? startPoint.X + (dragPoint.Y - startPoint.Y) : dragPoint.Y;
  }

  /// <summary>
  /// Nothing is attached to canvas until the result is subscribed, and disposing the subscription
  /// removes the handlers again. Both flag streams must each produce a value before anything is
  /// emitted, since they are joined with combineLatest. In each tuple, Start has current equal to
  /// start, Dragging carries each held mouse move, and End carries the release or leave point.
  /// </summary>
  public static IObservable<Tuple<Point, Point, MouseUtils.DragState>> getDragObservable(
    UIElement canvas,
    IObservable<bool> isShiftDown,
    IObservable<bool> eightWaySnap)
  {
    // Uses the tunnelling PreviewMouseLeftButtonDown, which reaches the canvas before its child
    // elements, so a press on a child still starts a stroke even if the child marks the event
    // handled.
    IObservable<Point> mousePressed = ObservableModule.map<MouseButtonEventArgs, Point>(new MouseUtils.MouseDownPosition(canvas), FSharpRuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new MouseUtils.AddMouseDown(canvas), new MouseUtils.RemoveMouseDown(canvas), new MouseUtils.MouseDownHandler()));
    MouseUtils.MouseEnterPosition mouseEnterPosition = new MouseUtils.MouseEnterPosition(canvas);
    Microsoft.FSharp.Control.IEvent<MouseEventHandler, MouseEventArgs> mouseEntered = FSharpRuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new MouseUtils.AddMouseEnter(canvas), new MouseUtils.RemoveMouseEnter(canvas), new MouseUtils.MouseEnterHandler());
    // Entering the canvas with the left button still held counts as a new start, so a stroke that
    // left the canvas resumes from the re-entry point rather than from its old origin.
    IObservable<Point> mouseStart = Rx.Merge<Point>(mousePressed, ObservableModule.map<MouseEventArgs, Point>(mouseEnterPosition, ObservableModule.filter<MouseEventArgs>(new MouseUtils.IsMouseEnterPressed(), mouseEntered)));
    IObservable<Point> stylusPressed = ObservableModule.map<StylusDownEventArgs, Point>(new MouseUtils.StylusDownPosition(canvas), FSharpRuntimeHelpers.CreateEvent<StylusDownEventHandler, StylusDownEventArgs>(new MouseUtils.AddStylusDown(canvas), new MouseUtils.RemoveStylusDown(canvas), new MouseUtils.StylusDownHandler()));
    MouseUtils.StylusEnterPosition stylusEnterPosition = new MouseUtils.StylusEnterPosition(canvas);
    Microsoft.FSharp.Control.IEvent<StylusEventHandler, StylusEventArgs> stylusEntered = FSharpRuntimeHelpers.CreateEvent<StylusEventHandler, StylusEventArgs>(new MouseUtils.AddStylusEnter(canvas), new MouseUtils.RemoveStylusEnter(canvas), new MouseUtils.StylusEnterHandler());
    // Stylus counterpart: a tip-down event, or entering while the tip touches the surface, starts
    // a stroke.
    IObservable<Point> stylusStart = Rx.Merge<Point>(stylusPressed, ObservableModule.map<StylusEventArgs, Point>(stylusEnterPosition, ObservableModule.filter<StylusEventArgs>(new MouseUtils.IsStylusEnterTouching(), stylusEntered)));
    // Releasing the left button, or leaving the canvas while it is still held, ends a mouse
    // stroke.
    IObservable<Point> mouseEnd = Rx.Merge<Point>(ObservableModule.map<MouseButtonEventArgs, Point>(new MouseUtils.MouseUpPosition(canvas), FSharpRuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new MouseUtils.AddMouseUp(canvas), new MouseUtils.RemoveMouseUp(canvas), new MouseUtils.MouseUpHandler())), ObservableModule.map<MouseEventArgs, Point>(new MouseUtils.MouseLeavePosition(canvas), ObservableModule.filter<MouseEventArgs>(new MouseUtils.IsMouseLeavePressed(), FSharpRuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new MouseUtils.AddMouseLeave(canvas), new MouseUtils.RemoveMouseLeave(canvas), new MouseUtils.MouseLeaveHandler()))));
    // Lifting the stylus, or leaving the canvas while it still touches, ends a stylus stroke.
    IObservable<Point> stylusEnd = Rx.Merge<Point>(ObservableModule.map<StylusEventArgs, Point>(new MouseUtils.StylusUpPosition(canvas), FSharpRuntimeHelpers.CreateEvent<StylusEventHandler, StylusEventArgs>(new MouseUtils.AddStylusUp(canvas), new MouseUtils.RemoveStylusUp(canvas), new MouseUtils.StylusUpHandler())), ObservableModule.map<StylusEventArgs, Point>(new MouseUtils.StylusLeavePosition(canvas), ObservableModule.filter<StylusEventArgs>(new MouseUtils.IsStylusLeaveTouching(), FSharpRuntimeHelpers.CreateEvent<StylusEventHandler, StylusEventArgs>(new MouseUtils.AddStylusLeave(canvas), new MouseUtils.RemoveStylusLeave(canvas), new MouseUtils.StylusLeaveHandler()))));
    // Mouse and stylus starts share one stream, so whichever device started last is the origin for
    // the following moves and ends.
    IObservable<Point> starts = Rx.Merge<Point>(stylusStart, mouseStart);
    IObservable<Point> ends = Rx.Merge<Point>(stylusEnd, mouseEnd);
    // Choose drops the None results of MouseMovePressedPosition, so only moves with the left
    // button down become drag points; there is no separate stylus move stream.
    IObservable<Point> mouseDragged = FSharpObservable.Choose<MouseEventArgs, Point>(new MouseUtils.MouseMovePressedPosition(canvas), FSharpRuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new MouseUtils.AddMouseMove(canvas), new MouseUtils.RemoveMouseMove(canvas), new MouseUtils.MouseMoveHandler()));
    MouseUtils.SnapDrag snap = new MouseUtils.SnapDrag();
    // WithLatestFrom pairs each move with the most recent start, so no Dragging event can appear
    // before the first start, and a new start alone gives none (it would pair with the previous
    // stroke's last move). Every move is measured from the latest start. ToDragging swaps the pair
    // into (start, point).
    IObservable<Tuple<Point, Point, MouseUtils.DragState>> dragging = ObservableModule.map<Tuple<Point, Point>, Tuple<Point, Point, MouseUtils.DragState>>(new MouseUtils.ToDragging(), Rx.WithLatestFrom<Point, Point, Tuple<Point, Point>>(mouseDragged, starts, Tuple.Create));
    // Each start is emitted as a zero-length drag. Its angle is 0, and snapping at angle 0 returns
    // the start's own coordinates, so a Start is never moved.
    IObservable<Tuple<Point, Point, MouseUtils.DragState>> started = ObservableModule.map<Point, Tuple<Point, Point, MouseUtils.DragState>>(new MouseUtils.ToStart(), starts);
    // combineLatest pairs each end point with the latest start, but it also re-emits the old end
    // point whenever a new start arrives. Keying distinctUntilChanged on the end point suppresses
    // those repeats. The same rule drops an end whose point equals the previous end's point, and
    // nothing is emitted until both a start and an end have occurred.
    IObservable<Tuple<Point, Point, MouseUtils.DragState>> ended = ObservableModule.map<Tuple<Point, Tuple<Point, MouseUtils.DragState>>, Tuple<Point, Point, MouseUtils.DragState>>(new MouseUtils.ToEnd(), ObservableModule.distinctUntilChangedKey<Tuple<Point, Tuple<Point, MouseUtils.DragState>>, Point>(new MouseUtils.EndPointKey(), ObservableModule.combineLatest<Point, Tuple<Point, MouseUtils.DragState>>(starts, ObservableModule.map<Point, Tuple<Point, MouseUtils.DragState>>(new MouseUtils.MarkEnd(), ends))));
    // starts feeds three consumers here (dragging, started and ended). Each one subscribes to it
    // separately and so attaches its own set of handlers to the canvas.
    IObservable<Tuple<Point, Point, MouseUtils.DragState>> dragStates = Rx.Merge<Tuple<Point, Point, MouseUtils.DragState>>(Rx.Merge<Tuple<Point, Point, MouseUtils.DragState>>(dragging, started), ended);
    // DistinctUntilChanged keeps repeated equal Shift values from replaying the last tuple. A real
    // Shift change, or any eightWaySnap value, since those are not filtered, re-emits and re-snaps
    // the latest tuple, so a Start or End can appear again with the new snapping.
    return ObservableModule.map<Tuple<bool, Tuple<bool, Tuple<Point, Point, MouseUtils.DragState>>>, Tuple<Point, Point, MouseUtils.DragState>>(snap, ObservableModule.combineLatest<bool, Tuple<bool, Tuple<Point, Point, MouseUtils.DragState>>>(eightWaySnap, ObservableModule.combineLatest<bool, Tuple<Point, Point, MouseUtils.DragState>>(Rx.DistinctUntilChanged<bool>(isShiftDown), dragStates)));
  }

  /// <summary>
  /// The mouse position now, relative to the given element (the ink canvas for the eraser).
  /// </summary>
  public static Point getMouseLocation(IInputElement relativeTo)
  {
    // Reads the pointer position at call time instead of from an event, so it works outside the
    // drag stream.
    return Mouse.GetPosition(relativeTo);
  }

  /// <summary>
  /// Union with three data-less cases, Start, Dragging and End. The case properties return shared
  /// instances, and comparison, equality and hashing all use the integer tag alone, which orders
  /// Start &lt; Dragging &lt; End.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed class DragState : IEquatable<DragState>, IStructuralEquatable, IComparable<DragState>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// 0 for Start, 1 for Dragging, 2 for End; the Is* properties, comparisons and hashing read
    /// only this.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;
    /// <summary>
    /// Shared instances returned by the case properties, so every read of Start, Dragging or End
    /// yields the same object.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly DragState _unique_Start = new DragState(0);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly DragState _unique_Dragging = new DragState(1);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly DragState _unique_End = new DragState(2);

    [DebuggerNonUserCode]
    internal DragState(int _tag)
    {
      this._tag = _tag;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static DragState Start
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get
      {
        return _unique_Start;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsStart
    {
      [DebuggerNonUserCode] get
      {
        return Tag == 0;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static DragState Dragging
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get
      {
        return _unique_Dragging;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDragging
    {
      [DebuggerNonUserCode] get
      {
        return Tag == 1;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static DragState End
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get
      {
        return _unique_End;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEnd
    {
      [DebuggerNonUserCode] get
      {
        return Tag == 2;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
      [DebuggerNonUserCode] get
      {
        return _tag;
      }
    }

    /// <summary>
    /// Backs the DebuggerDisplay attribute, formatting through F#'s %A structured printing.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DragState, string>>(new PrintfFormat<FSharpFunc<DragState, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// Uses the same F# %A structured printing as the debugger display.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DragState, string>>(new PrintfFormat<FSharpFunc<DragState, string>, Unit, string, string, DragState>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Result is the tag difference, so Start compared with End returns -2 and End with Start
    /// returns 2. A null argument sorts first, so any case compared with null returns 1.
    /// </summary>
    public int CompareTo(DragState obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int tag = this._tag;
          int objTag = obj._tag;
          if (tag != objTag)
            return tag - objTag;
          else
            return 0;
        }
        else
          return 1;
      }
      else
        return obj == null ? 0 : -1;
    }

    /// <summary>
    /// The explicit cast throws InvalidCastException for an argument that is not a DragState; null
    /// passes through and is handled as in the typed overload.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((DragState) obj);
    }

    /// <summary>
    /// Same tag ordering as the typed overload, and the cast fails the same way on other types.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      DragState dragState = (DragState) obj;
      if (this != null)
      {
        if ((object) (DragState) obj != null)
        {
          int tag = this._tag;
          int objTag = dragState._tag;
          if (tag != objTag)
            return tag - objTag;
          else
            return 0;
        }
        else
          return 1;
      }
      else
        return (object) (DragState) obj == null ? 0 : -1;
    }

    /// <summary>
    /// The hash is the tag itself (0, 1 or 2), which matches tag-based Equals.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      return this == null ? 0 : this._tag;
    }

    public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Any object that is not a DragState, including null, compares unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        DragState dragState = obj as MouseUtils.DragState;
        if (dragState != null)
        {
          int tag = this._tag;
          int objTag = dragState._tag;
          return tag == objTag;
        }
        else
          return false;
      }
      else
        return obj == null;
    }

    /// <summary>
    /// Equal exactly when the tags match; a null argument is unequal.
    /// </summary>
    public bool Equals(DragState obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int tag = this._tag;
          int objTag = obj._tag;
          return tag == objTag;
        }
        else
          return false;
      }
      else
        return obj == null;
    }

    /// <summary>
    /// A non-DragState argument returns false before the typed comparison runs.
    /// </summary>
    public override bool Equals(object obj)
    {
      DragState dragState = obj as MouseUtils.DragState;
      if (dragState != null)
        return this.Equals(dragState);
      return false;
    }
  }

  /// <summary>
  /// Reads a button-down position relative to canvas, the coordinate space shared by every point in
  /// the output.
  /// </summary>
  [Serializable]
  internal sealed class MouseDownPosition : FSharpFunc<MouseButtonEventArgs, Point>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal MouseDownPosition(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Point Invoke(MouseButtonEventArgs args)
    {
      return args.GetPosition(this.canvas);
    }
  }

  /// <summary>
  /// Attach half of the F# event wrapper around PreviewMouseLeftButtonDown, called when a
  /// subscriber arrives. It returns null, the runtime value of F# unit.
  /// </summary>
  [Serializable]
  internal sealed class AddMouseDown : FSharpFunc<MouseButtonEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal AddMouseDown(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseButtonEventHandler eventDelegate)
    {
      this.canvas.PreviewMouseLeftButtonDown += eventDelegate;
      return null;
    }
  }

  /// <summary>
  /// Detach half, called on dispose. It must name the same event as AddMouseDown, or the handler
  /// would stay attached.
  /// </summary>
  [Serializable]
  internal sealed class RemoveMouseDown : FSharpFunc<MouseButtonEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal RemoveMouseDown(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseButtonEventHandler eventDelegate)
    {
      this.canvas.PreviewMouseLeftButtonDown -= eventDelegate;
      return null;
    }
  }

  /// <summary>
  /// Adapts a curried F# callback, taking the sender and then the args, to the two-argument WPF
  /// delegate signature. InvokeFast applies both arguments in one call.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class MouseDownInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback;

    public MouseDownInvoker(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, MouseButtonEventArgs delegateArg1)
    {
      FSharpFunc<object, MouseButtonEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  /// <summary>
  /// Factory used by CreateEvent to wrap the F# callback in a MouseButtonEventHandler, which the
  /// Add and Remove classes then attach and detach.
  /// </summary>
  [Serializable]
  internal sealed class MouseDownHandler : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>>, MouseButtonEventHandler>
  {
    [DebuggerNonUserCode]
    internal MouseDownHandler()
    {
    }

    public override MouseButtonEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
    {
      return new MouseButtonEventHandler(new MouseUtils.MouseDownInvoker(callback).Invoke);
    }
  }

  /// <summary>
  /// Reads the entry position relative to canvas, so a resumed stroke starts where the pointer
  /// crossed in.
  /// </summary>
  [Serializable]
  internal sealed class MouseEnterPosition : FSharpFunc<MouseEventArgs, Point>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal MouseEnterPosition(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Point Invoke(MouseEventArgs args)
    {
      return args.GetPosition(this.canvas);
    }
  }

  /// <summary>
  /// Same attach and detach pattern as the mouse-down classes, here for MouseEnter.
  /// </summary>
  [Serializable]
  internal sealed class AddMouseEnter : FSharpFunc<MouseEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal AddMouseEnter(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate)
    {
      this.canvas.MouseEnter += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class RemoveMouseEnter : FSharpFunc<MouseEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal RemoveMouseEnter(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate)
    {
      this.canvas.MouseEnter -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class MouseEnterInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

    public MouseEnterInvoker(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, MouseEventArgs delegateArg1)
    {
      FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class MouseEnterHandler : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler>
  {
    [DebuggerNonUserCode]
    internal MouseEnterHandler()
    {
    }

    public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
    {
      return new MouseEventHandler(new MouseUtils.MouseEnterInvoker(callback).Invoke);
    }
  }

  /// <summary>
  /// Keeps only entries made with the left button held, so passing over the canvas with no button
  /// down starts nothing.
  /// </summary>
  [Serializable]
  internal sealed class IsMouseEnterPressed : FSharpFunc<MouseEventArgs, bool>
  {
    [DebuggerNonUserCode]
    internal IsMouseEnterPressed()
    {
    }

    public override bool Invoke(MouseEventArgs args)
    {
      return args.LeftButton == MouseButtonState.Pressed;
    }
  }

  /// <summary>
  /// Reads the tip-down position relative to canvas.
  /// </summary>
  [Serializable]
  internal sealed class StylusDownPosition : FSharpFunc<StylusDownEventArgs, Point>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal StylusDownPosition(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Point Invoke(StylusDownEventArgs args)
    {
      return args.GetPosition(this.canvas);
    }
  }

  /// <summary>
  /// Same attach and detach pattern, for StylusDown.
  /// </summary>
  [Serializable]
  internal sealed class AddStylusDown : FSharpFunc<StylusDownEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal AddStylusDown(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(StylusDownEventHandler eventDelegate)
    {
      this.canvas.StylusDown += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class RemoveStylusDown : FSharpFunc<StylusDownEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal RemoveStylusDown(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(StylusDownEventHandler eventDelegate)
    {
      this.canvas.StylusDown -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class StylusDownInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<StylusDownEventArgs, Unit>> callback;

    public StylusDownInvoker(FSharpFunc<object, FSharpFunc<StylusDownEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, StylusDownEventArgs delegateArg1)
    {
      FSharpFunc<object, StylusDownEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class StylusDownHandler : FSharpFunc<FSharpFunc<object, FSharpFunc<StylusDownEventArgs, Unit>>, StylusDownEventHandler>
  {
    [DebuggerNonUserCode]
    internal StylusDownHandler()
    {
    }

    public override StylusDownEventHandler Invoke(FSharpFunc<object, FSharpFunc<StylusDownEventArgs, Unit>> callback)
    {
      return new StylusDownEventHandler(new MouseUtils.StylusDownInvoker(callback).Invoke);
    }
  }

  /// <summary>
  /// Reads the stylus entry position relative to canvas.
  /// </summary>
  [Serializable]
  internal sealed class StylusEnterPosition : FSharpFunc<StylusEventArgs, Point>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal StylusEnterPosition(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Point Invoke(StylusEventArgs args)
    {
      return args.GetPosition(this.canvas);
    }
  }

  /// <summary>
  /// Same attach and detach pattern, for StylusEnter.
  /// </summary>
  [Serializable]
  internal sealed class AddStylusEnter : FSharpFunc<StylusEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal AddStylusEnter(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(StylusEventHandler eventDelegate)
    {
      this.canvas.StylusEnter += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class RemoveStylusEnter : FSharpFunc<StylusEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal RemoveStylusEnter(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(StylusEventHandler eventDelegate)
    {
      this.canvas.StylusEnter -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class StylusEnterInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback;

    public StylusEnterInvoker(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, StylusEventArgs delegateArg1)
    {
      FSharpFunc<object, StylusEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class StylusEnterHandler : FSharpFunc<FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>>, StylusEventHandler>
  {
    [DebuggerNonUserCode]
    internal StylusEnterHandler()
    {
    }

    public override StylusEventHandler Invoke(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback)
    {
      return new StylusEventHandler(new MouseUtils.StylusEnterInvoker(callback).Invoke);
    }
  }

  /// <summary>
  /// InAir is true while the stylus hovers, so only entries made in contact with the surface pass.
  /// </summary>
  [Serializable]
  internal sealed class IsStylusEnterTouching : FSharpFunc<StylusEventArgs, bool>
  {
    [DebuggerNonUserCode]
    internal IsStylusEnterTouching()
    {
    }

    public override bool Invoke(StylusEventArgs args)
    {
      return !args.InAir;
    }
  }

  /// <summary>
  /// Reads the release position relative to canvas; it becomes the End tuple's current point.
  /// </summary>
  [Serializable]
  internal sealed class MouseUpPosition : FSharpFunc<MouseButtonEventArgs, Point>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal MouseUpPosition(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Point Invoke(MouseButtonEventArgs args)
    {
      return args.GetPosition(this.canvas);
    }
  }

  /// <summary>
  /// Uses the bubbling MouseLeftButtonUp rather than a preview event, so a child element that
  /// handles the release keeps it from reaching this handler.
  /// </summary>
  [Serializable]
  internal sealed class AddMouseUp : FSharpFunc<MouseButtonEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal AddMouseUp(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseButtonEventHandler eventDelegate)
    {
      this.canvas.MouseLeftButtonUp += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class RemoveMouseUp : FSharpFunc<MouseButtonEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal RemoveMouseUp(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseButtonEventHandler eventDelegate)
    {
      this.canvas.MouseLeftButtonUp -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class MouseUpInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback;

    public MouseUpInvoker(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, MouseButtonEventArgs delegateArg1)
    {
      FSharpFunc<object, MouseButtonEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class MouseUpHandler : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>>, MouseButtonEventHandler>
  {
    [DebuggerNonUserCode]
    internal MouseUpHandler()
    {
    }

    public override MouseButtonEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
    {
      return new MouseButtonEventHandler(new MouseUtils.MouseUpInvoker(callback).Invoke);
    }
  }

  /// <summary>
  /// Reads the exit position relative to canvas, which can lie on or just outside its edge.
  /// </summary>
  [Serializable]
  internal sealed class MouseLeavePosition : FSharpFunc<MouseEventArgs, Point>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal MouseLeavePosition(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Point Invoke(MouseEventArgs args)
    {
      return args.GetPosition(this.canvas);
    }
  }

  /// <summary>
  /// Only leaving with the left button held ends a stroke; leaving with no button down is ignored.
  /// </summary>
  [Serializable]
  internal sealed class IsMouseLeavePressed : FSharpFunc<MouseEventArgs, bool>
  {
    [DebuggerNonUserCode]
    internal IsMouseLeavePressed()
    {
    }

    public override bool Invoke(MouseEventArgs args)
    {
      return args.LeftButton == MouseButtonState.Pressed;
    }
  }

  /// <summary>
  /// Same attach and detach pattern, for MouseLeave.
  /// </summary>
  [Serializable]
  internal sealed class AddMouseLeave : FSharpFunc<MouseEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal AddMouseLeave(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate)
    {
      this.canvas.MouseLeave += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class RemoveMouseLeave : FSharpFunc<MouseEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal RemoveMouseLeave(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate)
    {
      this.canvas.MouseLeave -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class MouseLeaveInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

    public MouseLeaveInvoker(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, MouseEventArgs delegateArg1)
    {
      FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class MouseLeaveHandler : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler>
  {
    [DebuggerNonUserCode]
    internal MouseLeaveHandler()
    {
    }

    public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
    {
      return new MouseEventHandler(new MouseUtils.MouseLeaveInvoker(callback).Invoke);
    }
  }

  /// <summary>
  /// Reads the lift position relative to canvas.
  /// </summary>
  [Serializable]
  internal sealed class StylusUpPosition : FSharpFunc<StylusEventArgs, Point>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal StylusUpPosition(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Point Invoke(StylusEventArgs args)
    {
      return args.GetPosition(this.canvas);
    }
  }

  /// <summary>
  /// Same attach and detach pattern, for StylusUp.
  /// </summary>
  [Serializable]
  internal sealed class AddStylusUp : FSharpFunc<StylusEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal AddStylusUp(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(StylusEventHandler eventDelegate)
    {
      this.canvas.StylusUp += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class RemoveStylusUp : FSharpFunc<StylusEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal RemoveStylusUp(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(StylusEventHandler eventDelegate)
    {
      this.canvas.StylusUp -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class StylusUpInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback;

    public StylusUpInvoker(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, StylusEventArgs delegateArg1)
    {
      FSharpFunc<object, StylusEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class StylusUpHandler : FSharpFunc<FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>>, StylusEventHandler>
  {
    [DebuggerNonUserCode]
    internal StylusUpHandler()
    {
    }

    public override StylusEventHandler Invoke(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback)
    {
      return new StylusEventHandler(new MouseUtils.StylusUpInvoker(callback).Invoke);
    }
  }

  /// <summary>
  /// Reads the stylus exit position relative to canvas.
  /// </summary>
  [Serializable]
  internal sealed class StylusLeavePosition : FSharpFunc<StylusEventArgs, Point>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal StylusLeavePosition(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Point Invoke(StylusEventArgs args)
    {
      return args.GetPosition(this.canvas);
    }
  }

  /// <summary>
  /// Only leaving while the tip touches ends a stroke; a hovering exit is ignored.
  /// </summary>
  [Serializable]
  internal sealed class IsStylusLeaveTouching : FSharpFunc<StylusEventArgs, bool>
  {
    [DebuggerNonUserCode]
    internal IsStylusLeaveTouching()
    {
    }

    public override bool Invoke(StylusEventArgs args)
    {
      return !args.InAir;
    }
  }

  /// <summary>
  /// Same attach and detach pattern, for StylusLeave.
  /// </summary>
  [Serializable]
  internal sealed class AddStylusLeave : FSharpFunc<StylusEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal AddStylusLeave(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(StylusEventHandler eventDelegate)
    {
      this.canvas.StylusLeave += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class RemoveStylusLeave : FSharpFunc<StylusEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal RemoveStylusLeave(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(StylusEventHandler eventDelegate)
    {
      this.canvas.StylusLeave -= eventDelegate;
      return null;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class StylusLeaveInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback;

    public StylusLeaveInvoker(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, StylusEventArgs delegateArg1)
    {
      FSharpFunc<object, StylusEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class StylusLeaveHandler : FSharpFunc<FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>>, StylusEventHandler>
  {
    [DebuggerNonUserCode]
    internal StylusLeaveHandler()
    {
    }

    public override StylusEventHandler Invoke(FSharpFunc<object, FSharpFunc<StylusEventArgs, Unit>> callback)
    {
      return new StylusEventHandler(new MouseUtils.StylusLeaveInvoker(callback).Invoke);
    }
  }

  /// <summary>
  /// Returns null, the runtime form of F# None, when the left button is up, so Choose drops the
  /// move. Otherwise it returns Some of the position relative to canvas.
  /// </summary>
  [Serializable]
  internal sealed class MouseMovePressedPosition : FSharpFunc<MouseEventArgs, FSharpOption<Point>>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal MouseMovePressedPosition(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override FSharpOption<Point> Invoke(MouseEventArgs args)
    {
      if (args.LeftButton == MouseButtonState.Pressed)
        return FSharpOption<Point>.Some(args.GetPosition(this.canvas));
      else
        return null;
    }
  }

  /// <summary>
  /// Same attach and detach pattern, for MouseMove.
  /// </summary>
  [Serializable]
  internal sealed class AddMouseMove : FSharpFunc<MouseEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal AddMouseMove(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate)
    {
      this.canvas.MouseMove += eventDelegate;
      return null;
    }
  }

  [Serializable]
  internal sealed class RemoveMouseMove : FSharpFunc<MouseEventHandler, Unit>
  {
    public UIElement canvas;

    [DebuggerNonUserCode]
    internal RemoveMouseMove(UIElement canvas)
    {
      this.canvas = canvas;
    }

    public override Unit Invoke(MouseEventHandler eventDelegate)
    {
      this.canvas.MouseMove -= eventDelegate;
      return null;
    }
  }

  /// <summary>
  /// Curried-to-delegate adapter for MouseMove, shaped like the other invokers.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class MouseMoveInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

    public MouseMoveInvoker(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
    {
      this.callback = callback;
    }

    internal void Invoke(object delegateArg0, MouseEventArgs delegateArg1)
    {
      FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
    }
  }

  [Serializable]
  internal sealed class MouseMoveHandler : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler>
  {
    [DebuggerNonUserCode]
    internal MouseMoveHandler()
    {
    }

    public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
    {
      return new MouseEventHandler(new MouseUtils.MouseMoveInvoker(callback).Invoke);
    }
  }

  /// <summary>
  /// Unpacks (eightWaySnap, (shift, (start, current, state))) in the nesting built by the two
  /// combineLatest calls. It returns the same start and state with only the current point snapped,
  /// and with Shift false the point passes through unchanged.
  /// </summary>
  [Serializable]
  internal sealed class SnapDrag : FSharpFunc<Tuple<bool, Tuple<bool, Tuple<Point, Point, MouseUtils.DragState>>>, Tuple<Point, Point, MouseUtils.DragState>>
  {
    [DebuggerNonUserCode]
    internal SnapDrag()
    {
    }

    public override Tuple<Point, Point, MouseUtils.DragState> Invoke(Tuple<bool, Tuple<bool, Tuple<Point, Point, MouseUtils.DragState>>> tupledArg)
    {
      bool forceEightWay = tupledArg.Item1;
      Tuple<bool, Tuple<Point, Point, MouseUtils.DragState>> shiftAndDrag = tupledArg.Item2;
      Point startPoint = shiftAndDrag.Item2.Item1;
      bool isShiftDown = shiftAndDrag.Item1;
      MouseUtils.DragState dragState = shiftAndDrag.Item2.Item3;
      Point dragPoint = shiftAndDrag.Item2.Item2;
      // One angle drives both axes, so the X and Y branches always pick matching sectors.
      double angle = MouseUtils.GetAngle(startPoint, dragPoint);
      double snappedY;
      if (isShiftDown)
      {
        // In eight-way mode, within 22.5° of horizontal ((-22.5, 22.5], above 157.5 or at most
        // -157.5), Y is pinned to the start for a level line. Otherwise SnapY decides, so with
        // eight-way off a drag to (10,1) gets Y = 10 and lands on the diagonal.
        snappedY = (angle <= -22.5 || angle > 22.5 ? (!(angle <= -180.0 + 22.5) ? (angle <= 180.0 - 22.5 ? 0 : (forceEightWay ? 1 : 0)) : (forceEightWay ? 1 : 0)) : (forceEightWay ? 1 : 0)) == 0 ? MouseUtils.SnapY(startPoint, dragPoint, angle, null) : startPoint.Y;
      }
      else
        snappedY = dragPoint.Y;
      double snappedX;
      if (isShiftDown)
      {
        // X covers the upward half. Eight-way pins X within 22.5° of straight up, (-112.5, -67.5].
        // (-90, -45] gives start.X - dy and (-135, -90] gives start.X + dy, both onto an upward
        // diagonal, and all other angles go to SnapX. Example: (8,-10) is about -51.3°, so X = 10
        // while Y stays -10.
        snappedX = angle <= -90.0 - 22.5 || angle > -90.0 + 22.5 || !forceEightWay ? (angle <= -90.0 || angle > -90.0 + 45.0 ? (angle > -90.0 || angle <= -90.0 - 45.0 ? MouseUtils.SnapX(forceEightWay, startPoint, dragPoint, angle, null) : startPoint.X + (dragPoint.Y - startPoint.Y)) : startPoint.X - (dragPoint.Y - startPoint.Y)) : startPoint.X;
      }
      else
        snappedX = dragPoint.X;
      // With eight-way off the result lies on a 45° diagonal: a drag to (2,10) from (0,0) becomes
      // (10,10). With eight-way on the same drag is within 22.5° of vertical and becomes (0,10).
      return new Tuple<Point, Point, MouseUtils.DragState>(startPoint, new Point(snappedX, snappedY), dragState);
    }
  }

  /// <summary>
  /// Labels every move paired with a start as Dragging.
  /// </summary>
  [Serializable]
  internal sealed class ToDragging : FSharpFunc<Tuple<Point, Point>, Tuple<Point, Point, MouseUtils.DragState>>
  {
    [DebuggerNonUserCode]
    internal ToDragging()
    {
    }

    public override Tuple<Point, Point, MouseUtils.DragState> Invoke(Tuple<Point, Point> tupledArg)
    {
      Point item1 = tupledArg.Item1;
      Point item2 = tupledArg.Item2;
      return new Tuple<Point, Point, MouseUtils.DragState>(item2, item1, MouseUtils.DragState.Dragging);
    }
  }

  /// <summary>
  /// Turns a start point into a zero-length tuple whose start and current are the same point.
  /// </summary>
  [Serializable]
  internal sealed class ToStart : FSharpFunc<Point, Tuple<Point, Point, MouseUtils.DragState>>
  {
    [DebuggerNonUserCode]
    internal ToStart()
    {
    }

    public override Tuple<Point, Point, MouseUtils.DragState> Invoke(Point p)
    {
      return new Tuple<Point, Point, MouseUtils.DragState>(p, p, MouseUtils.DragState.Start);
    }
  }

  /// <summary>
  /// Flattens (start, (end point, End)) from the end pipeline into the common (start, current,
  /// state) shape.
  /// </summary>
  [Serializable]
  internal sealed class ToEnd : FSharpFunc<Tuple<Point, Tuple<Point, MouseUtils.DragState>>, Tuple<Point, Point, MouseUtils.DragState>>
  {
    [DebuggerNonUserCode]
    internal ToEnd()
    {
    }

    public override Tuple<Point, Point, MouseUtils.DragState> Invoke(Tuple<Point, Tuple<Point, MouseUtils.DragState>> tupledArg)
    {
      Point item1 = tupledArg.Item1;
      Tuple<Point, MouseUtils.DragState> tuple = tupledArg.Item2;
      return new Tuple<Point, Point, MouseUtils.DragState>(item1, tuple.Item1, tuple.Item2);
    }
  }

  /// <summary>
  /// The key is only the end point, so a new start paired with an unchanged end counts as no
  /// change.
  /// </summary>
  [Serializable]
  internal sealed class EndPointKey : FSharpFunc<Tuple<Point, Tuple<Point, MouseUtils.DragState>>, Point>
  {
    [DebuggerNonUserCode]
    internal EndPointKey()
    {
    }

    public override Point Invoke(Tuple<Point, Tuple<Point, MouseUtils.DragState>> tupledArg)
    {
      return tupledArg.Item2.Item1;
    }
  }

  /// <summary>
  /// Tags each end point as End before it is paired with the latest start.
  /// </summary>
  [Serializable]
  internal sealed class MarkEnd : FSharpFunc<Point, Tuple<Point, MouseUtils.DragState>>
  {
    [DebuggerNonUserCode]
    internal MarkEnd()
    {
    }

    public override Tuple<Point, MouseUtils.DragState> Invoke(Point p)
    {
      return new Tuple<Point, MouseUtils.DragState>(p, MouseUtils.DragState.End);
    }
  }
}
