/*
 * Function objects in this file connect a text box, a text block, a move circle, a grid, a preview
 * canvas and a cursor rectangle to reactive streams, in a form that F# code can call. Subscribe
 * and unsubscribe pairs attach and detach WPF event handlers, and factories turn curried F#
 * callbacks into those WPF handler delegates. Pen-size and colour handlers resize and recolour the
 * controls, then rebuild the TextItem stored in the text box's Tag. Mouse enter and leave push
 * true or false into a shared BehaviorSubject, and the cursor rectangle's visibility and
 * translation follow the mouse. Small boolean, brush-mode and element predicates support
 * filtering, and a pointer-down handler forwards points to EraseElementsAt.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.FSharp.Core;
using static ViewModel.ViewModel;
using Color = ViewModel.ViewModel.Color;

public static partial class TextSurface
{
    /// <summary>
    /// Attaches the given handler to the captured text box's FocusableChanged event;
    /// FocusableChangedUnsubscribe removes it, and removal only works when the caller passes the
    /// very same delegate instance that was attached.
    /// </summary>
    internal sealed class FocusableChangedSubscribe : FSharpFunc<DependencyPropertyChangedEventHandler, Unit>
    {
        public TextBox textBox;

        internal FocusableChangedSubscribe(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(DependencyPropertyChangedEventHandler eventDelegate)
        {
            textBox.FocusableChanged += eventDelegate;
            // F# represents the unit value as null in .NET, so returning null is how this function
            // object yields unit.
            return null;
        }
    }

    internal sealed class FocusableChangedUnsubscribe : FSharpFunc<DependencyPropertyChangedEventHandler, Unit>
    {
        public TextBox textBox;

        internal FocusableChangedUnsubscribe(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(DependencyPropertyChangedEventHandler eventDelegate)
        {
            textBox.FocusableChanged -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Holds a curried F# callback of sender then event args, and exposes it as a method with the
    /// two-parameter signature a WPF DependencyPropertyChangedEventHandler needs.
    /// </summary>
    internal sealed class PropertyChangedCallbackAdapter
    {
        public FSharpFunc<object, FSharpFunc<DependencyPropertyChangedEventArgs, Unit>> callback;

        public PropertyChangedCallbackAdapter(FSharpFunc<object, FSharpFunc<DependencyPropertyChangedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, DependencyPropertyChangedEventArgs args)
        {
            // InvokeFast applies sender and args in one step instead of first building the
            // partially applied function for the sender and then applying the args.
            FSharpFunc<object, DependencyPropertyChangedEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    /// <summary>
    /// Each call wraps the callback in a fresh adapter, so two calls with the same callback give
    /// delegates with different targets that do not compare equal; the caller must keep the
    /// returned delegate to detach it later.
    /// </summary>
    internal sealed class PropertyChangedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<DependencyPropertyChangedEventArgs, Unit>>, DependencyPropertyChangedEventHandler>
    {
        internal PropertyChangedHandlerFactory()
        {
        }

        public override DependencyPropertyChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<DependencyPropertyChangedEventArgs, Unit>> callback)
        {
            return new DependencyPropertyChangedEventHandler(new PropertyChangedCallbackAdapter(callback).Invoke);
        }
    }

    internal sealed class FocusTraceLogger : FSharpFunc<DependencyPropertyChangedEventArgs, Unit>
    {
        public TextBox textBox;

        internal FocusTraceLogger(TextBox textBox)
        {
            this.textBox = textBox;
        }

        public override Unit Invoke(DependencyPropertyChangedEventArgs args)
        {
            // The event args are ignored; focus is read from the text box when the event fires and
            // logged as "focused: true" or "focused: false".
            Trace.TraceInformation(string.Format("focused: {0}", textBox.IsFocused ? "true" : "false"));
            return null;
        }
    }

    internal sealed class PenSizeChangedHandler : FSharpFunc<PenSize, Unit>
    {
        /// <summary>
        /// A plain Subject keeps no value, so subscribers that join after a size was published
        /// never see that size.
        /// </summary>
        public Subject<PenSize> penSizeDelayed;
        public TextBox textBox;
        public TextBlock textBlock;
        public TextMoveCircle moveCircle;

        internal PenSizeChangedHandler(Subject<PenSize> penSizeDelayed, TextBox textBox, TextBlock textBlock, TextMoveCircle moveCircle)
        {
            this.penSizeDelayed = penSizeDelayed;
            this.textBox = textBox;
            this.textBlock = textBlock;
            this.moveCircle = moveCircle;
        }

        public override Unit Invoke(PenSize size)
        {
            // The move circle's base diameter is the numeric pen size with a floor of 3, while the
            // font size is not floored. If sizeToNum gives 2, the font is 60 and the diameter base
            // is 3. The circle is then 36 by 36 with a margin of -45 on the left and top; if it
            // gives 5, the font is 150, the circle is 60 by 60 and the margin is -75.
            double moveCircleDiameter = Math.Max(3d, sizeToNum(size));
            textBox.FontSize = sizeToNum(size) * 30d;
            textBlock.FontSize = sizeToNum(size) * 30d;

            // The factors 60/5 and 75/5 are 12 and 15, so the negative margin shifts the circle up
            // and left by 1.25 times its own width.
            moveCircle.Width = moveCircleDiameter * (60d / 5d);
            moveCircle.Height = moveCircleDiameter * (60d / 5d);
            moveCircle.Margin = new Thickness(-(moveCircleDiameter * (75d / 5d)), -(moveCircleDiameter * (75d / 5d)), 0d, 0d);

            // The cast requires Tag to already hold a TextItem. The item is rebuilt with the new
            // size while its text, position and colour are kept, so the tag keeps tracking the
            // current pen size.
            TextItem item = (TextItem)textBox.Tag;
            textBox.Tag = new TextItem(item.Text, size, item.Position, item.Color);

            // Published after the controls and tag are updated, so subscribers see the new state
            // already in place.
            penSizeDelayed.OnNext(size);
            return null;
        }
    }

    /// <summary>
    /// Picks a contrasting fill using F# structural equality: black when the colour equals white,
    /// white for every other colour.
    /// </summary>
    internal sealed class FillInverter : FSharpFunc<Shape, Unit>
    {
        public Color col;

        internal FillInverter(Color col)
        {
            this.col = col;
        }

        public override Unit Invoke(Shape item)
        {
            item.Fill = col.Equals(ViewModel.ViewModel.white, LanguagePrimitives.GenericEqualityComparer)
                ? new SolidColorBrush(Colors.Black)
                : new SolidColorBrush(Colors.White);
            return null;
        }
    }

    internal sealed class ColorChangedHandler : FSharpFunc<Color, Unit>
    {
        public TextBox textBox;
        public TextBlock textBlock;
        public TextMoveCircle moveCircle;

        internal ColorChangedHandler(TextBox textBox, TextBlock textBlock, TextMoveCircle moveCircle)
        {
            this.textBox = textBox;
            this.textBlock = textBlock;
            this.moveCircle = moveCircle;
        }

        public override Unit Invoke(Color col)
        {
            // Each target gets a separate call to ColorToBrush instead of sharing one result.
            textBlock.Foreground = ColorToBrush(col);
            textBox.SelectionBrush = ColorToBrush(col);
            moveCircle.circleEllipse.Fill = ColorToBrush(col);

            FillInverter toggleBlackWhite = new FillInverter(col);
            // Cast<Shape> throws InvalidCastException as soon as a child of Layer_1 is not a
            // Shape, so that layer must hold only shapes.
            foreach (Shape shape in moveCircle.Layer_1.Children.Cast<Shape>())
            {
                // One FillInverter is built per colour change and applied to every shape, so all
                // of them get the same contrasting fill.
                toggleBlackWhite.Invoke(shape);
            }

            // As with pen size, the tag is rebuilt rather than mutated, keeping text, pen size and
            // position and swapping only the colour.
            TextItem item = (TextItem)textBox.Tag;
            textBox.Tag = new TextItem(item.Text, item.Size, item.Position, col);
            return null;
        }
    }

    internal sealed class MouseEnterSubscribe : FSharpFunc<MouseEventHandler, Unit>
    {
        public Grid grid;

        internal MouseEnterSubscribe(Grid grid)
        {
            this.grid = grid;
        }

        public override Unit Invoke(MouseEventHandler eventDelegate)
        {
            // Each call adds another subscription; calling it twice with one delegate makes the
            // handler run twice per MouseEnter until it is removed twice.
            grid.MouseEnter += eventDelegate;
            return null;
        }
    }

    internal sealed class MouseEnterUnsubscribe : FSharpFunc<MouseEventHandler, Unit>
    {
        public Grid grid;

        internal MouseEnterUnsubscribe(Grid grid)
        {
            this.grid = grid;
        }

        public override Unit Invoke(MouseEventHandler eventDelegate)
        {
            grid.MouseEnter -= eventDelegate;
            return null;
        }
    }

    internal sealed class MouseEventCallbackAdapter
    {
        public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

        public MouseEventCallbackAdapter(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, MouseEventArgs args)
        {
            FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    internal sealed class MouseEventCallbackFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler>
    {
        internal MouseEventCallbackFactory()
        {
        }

        public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
        {
            return new MouseEventHandler(new MouseEventCallbackAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// With MouseLeaveSetFalse this keeps the BehaviorSubject equal to whether the pointer is over
    /// the grid, and the subject replays the latest value to each new subscriber.
    /// </summary>
    internal sealed class MouseEnterSetTrue : FSharpFunc<MouseEventArgs, Unit>
    {
        public BehaviorSubject<bool> MouseOverSubject;

        internal MouseEnterSetTrue(BehaviorSubject<bool> mouseOverSubject)
        {
            MouseOverSubject = mouseOverSubject;
        }

        public override Unit Invoke(MouseEventArgs args)
        {
            MouseOverSubject.OnNext(true);
            return null;
        }
    }

    internal sealed class MouseLeaveSubscribe : FSharpFunc<MouseEventHandler, Unit>
    {
        public Grid grid;

        internal MouseLeaveSubscribe(Grid grid)
        {
            this.grid = grid;
        }

        public override Unit Invoke(MouseEventHandler eventDelegate)
        {
            grid.MouseLeave += eventDelegate;
            return null;
        }
    }

    internal sealed class MouseLeaveUnsubscribe : FSharpFunc<MouseEventHandler, Unit>
    {
        public Grid grid;

        internal MouseLeaveUnsubscribe(Grid grid)
        {
            this.grid = grid;
        }

        public override Unit Invoke(MouseEventHandler eventDelegate)
        {
            grid.MouseLeave -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Behaves exactly like MouseEventCallbackAdapter; it is only a separate type used for the
    /// MouseLeave wiring.
    /// </summary>
    internal sealed class MouseEventCallbackAdapterB
    {
        public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

        public MouseEventCallbackAdapterB(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, MouseEventArgs args)
        {
            FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    /// <summary>
    /// Like the other mouse factories, this returns a new delegate per call, so the one returned
    /// must be kept for unsubscribing.
    /// </summary>
    internal sealed class MouseEventCallbackFactoryB : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler>
    {
        internal MouseEventCallbackFactoryB()
        {
        }

        public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
        {
            return new MouseEventHandler(new MouseEventCallbackAdapterB(callback).Invoke);
        }
    }

    internal sealed class MouseLeaveSetFalse : FSharpFunc<MouseEventArgs, Unit>
    {
        public BehaviorSubject<bool> MouseOverSubject;

        internal MouseLeaveSetFalse(BehaviorSubject<bool> mouseOverSubject)
        {
            MouseOverSubject = mouseOverSubject;
        }

        public override Unit Invoke(MouseEventArgs args)
        {
            // The event args are ignored; leaving the grid only publishes false.
            MouseOverSubject.OnNext(false);
            return null;
        }
    }

    internal sealed class CursorVisibilitySetter : FSharpFunc<bool, Unit>
    {
        public Rectangle cursorRect;

        internal CursorVisibilitySetter(Rectangle cursorRect)
        {
            this.cursorRect = cursorRect;
        }

        public override Unit Invoke(bool mouseOnSurf)
        {
            // Hidden rather than Collapsed keeps the rectangle's layout space, so only its drawing
            // disappears while the mouse is off the surface.
            cursorRect.Visibility = mouseOnSurf ? Visibility.Visible : Visibility.Hidden;
            return null;
        }
    }

    internal sealed class TupleAndOperator : FSharpFunc<Tuple<bool, bool>, bool>
    {
        internal TupleAndOperator()
        {
        }

        /// <summary>
        /// Logical AND of a pair, for example (true, true) gives true while (true, false) and
        /// (false, true) give false.
        /// </summary>
        public override bool Invoke(Tuple<bool, bool> tupledArg)
        {
            bool first = tupledArg.Item1;
            bool second = tupledArg.Item2;
            if (first)
            {
                return second;
            }
            return false;
        }
    }

    internal sealed class TupleAndNotOperator : FSharpFunc<Tuple<bool, bool>, bool>
    {
        internal TupleAndNotOperator()
        {
        }

        /// <summary>
        /// True only when the first value is false and the second is true, for example (false,
        /// true) gives true and (true, true) gives false.
        /// </summary>
        public override bool Invoke(Tuple<bool, bool> tupledArg)
        {
            bool first = tupledArg.Item1;
            bool second = tupledArg.Item2;
            if (!first)
            {
                return second;
            }
            return false;
        }
    }

    internal sealed class BrushModeMatcher : FSharpFunc<ViewModel.ViewModel.BrushMode, bool>
    {
        public ViewModel.ViewModel.BrushMode BrushMode;

        internal BrushModeMatcher(ViewModel.ViewModel.BrushMode brushMode)
        {
            BrushMode = brushMode;
        }

        public override bool Invoke(ViewModel.ViewModel.BrushMode other)
        {
            // Uses F# generic equality, so brush modes match by structure rather than by
            // reference.
            return BrushMode.Equals(other, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    internal sealed class PreviewCanvasMouseMoveSubscribe : FSharpFunc<MouseEventHandler, Unit>
    {
        public Canvas previewCanvas;

        internal PreviewCanvasMouseMoveSubscribe(Canvas previewCanvas)
        {
            this.previewCanvas = previewCanvas;
        }

        public override Unit Invoke(MouseEventHandler eventDelegate)
        {
            // Same rule as the other subscribe objects: the delegate passed here must be the one
            // later given to PreviewCanvasMouseMoveUnsubscribe.
            previewCanvas.MouseMove += eventDelegate;
            return null;
        }
    }

    internal sealed class PreviewCanvasMouseMoveUnsubscribe : FSharpFunc<MouseEventHandler, Unit>
    {
        public Canvas previewCanvas;

        internal PreviewCanvasMouseMoveUnsubscribe(Canvas previewCanvas)
        {
            this.previewCanvas = previewCanvas;
        }

        public override Unit Invoke(MouseEventHandler eventDelegate)
        {
            previewCanvas.MouseMove -= eventDelegate;
            return null;
        }
    }

    internal sealed class MouseEventCallbackAdapterC
    {
        public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback;

        public MouseEventCallbackAdapterC(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, MouseEventArgs args)
        {
            FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    internal sealed class MouseEventCallbackFactoryC : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler>
    {
        internal MouseEventCallbackFactoryC()
        {
        }

        public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> callback)
        {
            return new MouseEventHandler(new MouseEventCallbackAdapterC(callback).Invoke);
        }
    }

    internal sealed class CursorFollowsMouse : FSharpFunc<MouseEventArgs, Unit>
    {
        public Canvas previewCanvas;
        public Rectangle cursorRect;

        internal CursorFollowsMouse(Canvas previewCanvas, Rectangle cursorRect)
        {
            this.previewCanvas = previewCanvas;
            this.cursorRect = cursorRect;
        }

        public override Unit Invoke(MouseEventArgs args)
        {
            // The position is taken relative to the preview canvas, so a mouse at (40, 25) in that
            // canvas moves the rectangle's translation to X 40, Y 25.
            Point point = args.GetPosition(previewCanvas);
            ((TranslateTransform)cursorRect.RenderTransform).SetValue(TranslateTransform.XProperty, point.X);
            ((TranslateTransform)cursorRect.RenderTransform).SetValue(TranslateTransform.YProperty, point.Y);
            return null;
        }
    }

    internal sealed class ElementEqualityPredicate : FSharpFunc<UIElement, bool>
    {
        public UIElement Element;

        internal ElementEqualityPredicate(UIElement element)
        {
            Element = element;
        }

        public override bool Invoke(UIElement other)
        {
            // The static object.Equals handles nulls, giving true when both are null and false
            // when only one is.
            return object.Equals(Element, other);
        }
    }

    internal sealed class ElementPredicateNegation : FSharpFunc<UIElement, bool>
    {
        public FSharpFunc<UIElement, bool> func1;

        internal ElementPredicateNegation(FSharpFunc<UIElement, bool> func1)
        {
            this.func1 = func1;
        }

        /// <summary>
        /// Wrapped around an ElementEqualityPredicate, this matches every element except the
        /// captured one.
        /// </summary>
        public override bool Invoke(UIElement x)
        {
            return !func1.Invoke(x);
        }
    }

    /// <summary>
    /// Captures the brush-mode subject, the undo callback and both canvases so that a single point
    /// can be handed to the erase routine.
    /// </summary>
    internal sealed class CanvasPointerDownHandler : FSharpFunc<Point, Unit>
    {
        public BehaviorSubject<BrushMode> brushMode;
        public FSharpFunc<UIElement[], Unit> addNewUndoState;
        public Canvas commitCanvas;
        public TextBlock hackTextBlock;

        internal CanvasPointerDownHandler(BehaviorSubject<BrushMode> brushMode, FSharpFunc<UIElement[], Unit> addNewUndoState, Canvas commitCanvas, TextBlock hackTextBlock)
        {
            this.brushMode = brushMode;
            this.addNewUndoState = addNewUndoState;
            this.commitCanvas = commitCanvas;
            this.hackTextBlock = hackTextBlock;
        }

        public override Unit Invoke(Point pos)
        {
            // Every pointer-down point is handed to EraseElementsAt with a final argument of 0, along
            // with the brush-mode subject, the undo callback and both canvases.
            EraseElementsAt(brushMode, addNewUndoState, commitCanvas, hackTextBlock, pos, 0);
            return null;
        }
    }

    internal sealed partial class CommitCanvasMouseButtonSubscribe : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        /// <summary>
        /// Canvas captured when this subscribe object is created.
        /// </summary>
        public Canvas commitCanvas;
    }
}
