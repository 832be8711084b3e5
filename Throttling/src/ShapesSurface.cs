/*
 * Builds a transparent WPF canvas on which the user drags out a line, rectangle, ellipse or arrow,
 * shows a live preview during the drag, and hands the finished shape, its colour and its thickness
 * to a callback. Brush mode, colour, pen size, shift key and UI scale arrive as BehaviorSubjects,
 * and small function objects subscribed to them keep five shared preview shapes in step. Drag
 * events are combined with the latest pen size and mode, drawn as a preview, then filtered down to
 * drag-state changes and turned into a DrawnShape. DrawnShape is a four-case union with
 * value-based equality and hashing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FSharp.Control.Reactive;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using ViewModel;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class ShapesSurface
{
    /// <summary>
    /// Seeds res with the case index (0 Line, 1 Rectangle, 2 Ellipse, 3 Arrow) and then folds in
    /// each field from the last to the first. Because the seeds differ, a Line and an Arrow with
    /// matching points still start from different values. Each step is res = -1640531527 +
    /// (fieldHash + (res &lt;&lt; 6) + (res &gt;&gt; 2)) in default unchecked int arithmetic, so
    /// overflow wraps and does not throw. The comparer decides how each Point or double is hashed.
    /// Any case that is not Line, Rectangle or Ellipse is cast as an Arrow.
    /// </summary>
    internal static int ComputeShapeHash(IEqualityComparer comp, ShapesSurface.DrawnShape DrawnShape, Unit unitVar)
    {
        int res = 0;

        if (DrawnShape.IsLine)
        {
            ShapesSurface.DrawnShape.Line line = (ShapesSurface.DrawnShape.Line)DrawnShape;

            // Worked example with field hashes h2 and h1: the first step gives r = -1640531527 +
            // h2, because both shifts of 0 are 0. The second step gives -1640531527 + h1 + (r <<
            // 6) + (r >> 2). The earlier value is shifted before it is combined, so swapping the
            // two endpoints normally changes the hash.
            res = 0;
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, line.Item2) + ((res << 6) + (res >> 2)));
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, line.Item1) + ((res << 6) + (res >> 2)));

            return res;
        }
        else if (DrawnShape.IsRectangle)
        {
            ShapesSurface.DrawnShape.Rectangle rectangle = (ShapesSurface.DrawnShape.Rectangle)DrawnShape;

            res = 1;
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, rectangle.Item3) + ((res << 6) + (res >> 2)));
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, rectangle.Item2) + ((res << 6) + (res >> 2)));
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, rectangle.Item1) + ((res << 6) + (res >> 2)));

            return res;
        }
        else if (DrawnShape.IsEllipse)
        {
            ShapesSurface.DrawnShape.Ellipse ellipse = (ShapesSurface.DrawnShape.Ellipse)DrawnShape;

            res = 2;
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ellipse.Item3) + ((res << 6) + (res >> 2)));
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ellipse.Item2) + ((res << 6) + (res >> 2)));
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ellipse.Item1) + ((res << 6) + (res >> 2)));

            return res;
        }
        else
        {
            ShapesSurface.DrawnShape.Arrow arrow = (ShapesSurface.DrawnShape.Arrow)DrawnShape;

            res = 3;
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, arrow.Item4) + ((res << 6) + (res >> 2)));
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, arrow.Item3) + ((res << 6) + (res >> 2)));
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, arrow.Item2) + ((res << 6) + (res >> 2)));
            res = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, arrow.Item1) + ((res << 6) + (res >> 2)));

            return res;
        }
    }

    /// <summary>
    /// Compares two shapes field by field with the supplied comparer and stops at the first
    /// mismatch. The caller must already have checked that both tags match, because the second
    /// shape is cast to the first one's case and a different case would throw InvalidCastException.
    /// Points go through the comparer. The Rectangle and Ellipse doubles use ==, so the comparer
    /// has no say for them, and a NaN width or radius never equals itself.
    /// </summary>
    internal static bool ShapesStructurallyEqual(ShapesSurface.DrawnShape DrawnShape, ShapesSurface.DrawnShape that, IEqualityComparer comp, Unit unitVar)
    {
        if (DrawnShape.IsLine)
        {
            ShapesSurface.DrawnShape.Line line = (ShapesSurface.DrawnShape.Line)DrawnShape;
            ShapesSurface.DrawnShape.Line line2 = (ShapesSurface.DrawnShape.Line)that;

            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, line.Item1, line2.Item1)
                ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, line.Item2, line2.Item2)
                : false;
        }
        else if (DrawnShape.IsRectangle)
        {
            ShapesSurface.DrawnShape.Rectangle rectangle = (ShapesSurface.DrawnShape.Rectangle)DrawnShape;
            ShapesSurface.DrawnShape.Rectangle rectangle2 = (ShapesSurface.DrawnShape.Rectangle)that;

            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, rectangle.Item1, rectangle2.Item1)
                ? rectangle.Item2 == rectangle2.Item2
                    ? rectangle.Item3 == rectangle2.Item3
                    : false
                : false;
        }
        else if (DrawnShape.IsEllipse)
        {
            ShapesSurface.DrawnShape.Ellipse ellipse = (ShapesSurface.DrawnShape.Ellipse)DrawnShape;
            ShapesSurface.DrawnShape.Ellipse ellipse2 = (ShapesSurface.DrawnShape.Ellipse)that;

            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ellipse.Item1, ellipse2.Item1)
                ? ellipse.Item2 == ellipse2.Item2
                    ? ellipse.Item3 == ellipse2.Item3
                    : false
                : false;
        }
        else
        {
            ShapesSurface.DrawnShape.Arrow arrow = (ShapesSurface.DrawnShape.Arrow)DrawnShape;
            ShapesSurface.DrawnShape.Arrow arrow2 = (ShapesSurface.DrawnShape.Arrow)that;

            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, arrow.Item1, arrow2.Item1)
                ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, arrow.Item2, arrow2.Item2)
                    ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, arrow.Item3, arrow2.Item3)
                        ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, arrow.Item4, arrow2.Item4)
                        : false
                    : false
                : false;
        }
    }

    /// <summary>
    /// Walks the fields in the same way as ShapesStructurallyEqual and needs the same precondition
    /// that both shapes are the same case. Here Points use F#'s ER equality and doubles use
    /// double.Equals, both of which count NaN as equal to NaN. That is the one place the two
    /// comparisons can disagree.
    /// </summary>
    internal static bool ShapesEqual(ShapesSurface.DrawnShape DrawnShape, ShapesSurface.DrawnShape obj, Unit unitVar)
    {
        if (DrawnShape.IsLine)
        {
            ShapesSurface.DrawnShape.Line line = (ShapesSurface.DrawnShape.Line)DrawnShape;
            ShapesSurface.DrawnShape.Line line2 = (ShapesSurface.DrawnShape.Line)obj;

            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(line.Item1, line2.Item1)
                ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(line.Item2, line2.Item2)
                : false;
        }
        else if (DrawnShape.IsRectangle)
        {
            ShapesSurface.DrawnShape.Rectangle rectangle = (ShapesSurface.DrawnShape.Rectangle)DrawnShape;
            ShapesSurface.DrawnShape.Rectangle rectangle2 = (ShapesSurface.DrawnShape.Rectangle)obj;

            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(rectangle.Item1, rectangle2.Item1)
                ? rectangle.Item2.Equals(rectangle2.Item2)
                    ? rectangle.Item3.Equals(rectangle2.Item3)
                    : false
                : false;
        }
        else if (DrawnShape.IsEllipse)
        {
            ShapesSurface.DrawnShape.Ellipse ellipse = (ShapesSurface.DrawnShape.Ellipse)DrawnShape;
            ShapesSurface.DrawnShape.Ellipse ellipse2 = (ShapesSurface.DrawnShape.Ellipse)obj;

            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ellipse.Item1, ellipse2.Item1)
                ? ellipse.Item2.Equals(ellipse2.Item2)
                    ? ellipse.Item3.Equals(ellipse2.Item3)
                    : false
                : false;
        }
        else
        {
            ShapesSurface.DrawnShape.Arrow arrow = (ShapesSurface.DrawnShape.Arrow)DrawnShape;
            ShapesSurface.DrawnShape.Arrow arrow2 = (ShapesSurface.DrawnShape.Arrow)obj;

            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(arrow.Item1, arrow2.Item1)
                ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(arrow.Item2, arrow2.Item2)
                    ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(arrow.Item3, arrow2.Item3)
                        ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(arrow.Item4, arrow2.Item4)
                        : false
                    : false
                : false;
        }
    }

    /// <summary>
    /// Returns the name of the union case that x holds, read through F# reflection against the
    /// static type a, so x must be a value of an F# union type. In this file it supplies the drag
    /// state's case name for the trace message in DragModeChangeHandler.
    /// </summary>
    internal static string GetUnionCaseName<a>(a x)
    {
        Tuple<UnionCaseInfo, object[]> unionFields = FSharpValue.GetUnionFields(x, typeof(a), null);
        return unionFields.Item1.Name;
    }

    /// <summary>
    /// Divides both components by the vector's Euclidean length, so (3,4), which has length 5,
    /// becomes (0.6,0.8). A zero vector gives 0/0, and both components come out NaN.
    /// ArrowHeadPoints discards that result in its equal-points branch.
    /// </summary>
    internal static Point Normalise(Point point)
    {
        double length = Math.Sqrt(point.X * point.X + point.Y * point.Y);

        return new Point(point.X / length, point.Y / length);
    }

    /// <summary>
    /// Wraps the angle, in radians, in a PointRotator so the rotation can be passed around and
    /// invoked as an F# function value.
    /// </summary>
    internal static FSharpFunc<Point, Point> MakeRotation(double angle)
    {
        return new PointRotator(angle);
    }

    /// <summary>
    /// Scales the unit vector to the given length, rotates it by angle and adds it to endPoint,
    /// which gives the tip of one barb. The normalised vector should point from the arrow's end
    /// back toward its start so that the barb folds back along the shaft.
    /// </summary>
    internal static Point ArrowHeadPoint(Point endPoint, Point normalised, double length, double angle)
    {
        Point arrowVec = new Point(normalised.X * length, normalised.Y * length);
        Point arrowPoint = MakeRotation(angle).Invoke(arrowVec);

        return new Point(endPoint.X + arrowPoint.X, endPoint.Y + arrowPoint.Y);
    }

    /// <summary>
    /// Computes the two barb tips for an arrow from tupledArg0 (start) to tupledArg1 (end). The
    /// vector start minus end points back along the shaft. The barbs are that vector, scaled to the
    /// barb size, rotated by plus and minus 30 degrees (Math.PI / 6) and placed at the end point.
    /// Example: start (0,0) and end (90,0) give length 90, barb size 30 and vector (-30,0), with
    /// tips at about (64.02,-15) and (64.02,15).
    /// </summary>
    internal static Tuple<Point, Point> ArrowHeadPoints(Point tupledArg0, Point tupledArg1)
    {
        Point realVec = new Point(tupledArg0.X - tupledArg1.X, tupledArg0.Y - tupledArg1.Y);
        double length = Math.Sqrt(realVec.X * realVec.X + realVec.Y * realVec.Y);
        Point unitVec = Normalise(realVec);
        // Barbs are a third of the shaft but never longer than 50. A shaft of 300 gives
        // min(50,100) = 50, while a shaft of 30 gives a small head of 10.
        double arrowSize = Math.Min(50.0, length / 3.0);

        // Points are compared exactly, by value. A zero-length arrow returns the end point for
        // both barbs, so the NaN vector from Normalise above is never used and the barbs collapse
        // onto the end point.
        if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tupledArg0, tupledArg1))
        {
            return new Tuple<Point, Point>(tupledArg1, tupledArg1);
        }
        else
        {
            return new Tuple<Point, Point>(ArrowHeadPoint(tupledArg1, unitVec, arrowSize, Math.PI / 6.0), ArrowHeadPoint(tupledArg1, unitVec, arrowSize, -Math.PI / 6.0));
        }
    }

    /// <summary>
    /// The pen size's thickness on all five preview elements, so the preview is drawn as thick as
    /// the stroke it becomes.
    /// </summary>
    internal static void ApplyStrokeThickness(Line line, Ellipse ellipse, Rectangle rectangle, Line arrowLine1, Line arrowLine2, double thickness)
    {
        line.StrokeThickness = thickness;
        ellipse.StrokeThickness = thickness;
        rectangle.StrokeThickness = thickness;
        arrowLine1.StrokeThickness = thickness;
        arrowLine2.StrokeThickness = thickness;
    }

    /// <summary>
    /// Turns a finished drag into a DrawnShape for the current brush mode, passes it with the
    /// current colour and pen size to newLine, and then hides the preview shapes. Mode, colour and
    /// pen size are read from the subjects' Value when the drag ends, so a change made during the
    /// drag applies to the stored shape. The geometry comes only from the two drag points. The
    /// thickness is handed over separately and is not folded into the size, unlike in
    /// UpdatePreview.
    /// </summary>
    internal static void CreateShapeFromDrag(BehaviorSubject<ViewModel.ViewModel.PenSize> penSize, FSharpFunc<Tuple<DrawnShape, Color, double>, Unit> newLine, BehaviorSubject<ViewModel.ViewModel.Color> color, BehaviorSubject<ViewModel.ViewModel.BrushMode> brushMode, Line line, Ellipse ellipse, Rectangle rectangle, Line arrowLine1, Line arrowLine2, Point startPoint, Point dragPoint, Unit unitVar)
    {
        ShapesSurface.DrawnShape shape;

        switch (brushMode.Value.Tag)
        {
            case ViewModel.ViewModel.BrushMode.Tags.Line:
                shape = DrawnShape.NewLine(startPoint, dragPoint);
                break;
            case ViewModel.ViewModel.BrushMode.Tags.Ellipse:
                // The ellipse is stored as a centre and two half-axis lengths. Start (10,20) and
                // drag (50,80) give centre (30,50), half-width 20 and half-height 30. Math.Abs
                // makes the result the same whichever corner the drag started from.
                var centrePoint = new Point((startPoint.X + dragPoint.X) / 2.0, (startPoint.Y + dragPoint.Y) / 2.0);
                var width2 = Math.Abs((startPoint.X - dragPoint.X) / 2.0);
                var height2 = Math.Abs((startPoint.Y - dragPoint.Y) / 2.0);
                shape = DrawnShape.NewEllipse(centrePoint, width2, height2);
                break;
            case ViewModel.ViewModel.BrushMode.Tags.Rectangle:
                // The rectangle is stored as a top-left corner plus non-negative width and height,
                // so dragging up and to the left also works. Start (50,80) and drag (10,20) give
                // top-left (10,20), width 40 and height 60.
                var topLeft = new Point(Math.Min(startPoint.X, dragPoint.X), Math.Min(startPoint.Y, dragPoint.Y));
                var botRight = new Point(Math.Max(startPoint.X, dragPoint.X), Math.Max(startPoint.Y, dragPoint.Y));
                var width = botRight.X - topLeft.X;
                var height = botRight.Y - topLeft.Y;
                shape = DrawnShape.NewRectangle(topLeft, width, height);
                break;
            case ViewModel.ViewModel.BrushMode.Tags.Arrow:
                // The barb tips are computed once here and stored in the shape, from the same two
                // points the preview used, so the stored arrow matches what was shown.
                var arrowPoints = ArrowHeadPoints(startPoint, dragPoint);
                shape = DrawnShape.NewArrow(startPoint, dragPoint, arrowPoints.Item1, arrowPoints.Item2);
                break;
            default:
                // Reached when the brush mode is anything but tags 5 to 8. CanvasHitTestUpdater
                // turns hit testing off for those other modes, so a drag should not normally
                // finish here in them. A mode change in the middle of a drag still gets here: the
                // drag ends with no shape, and its preview is hidden below.
                shape = null;
                break;
        }

        if (shape != null)
        {
            // The view-model colour's red, green and blue bytes become an opaque WPF Color. The
            // pen size goes through Core.penSizeToFloat, the same conversion PenSizeStrokeUpdater
            // applies to the preview, so the stored thickness matches the previewed stroke.
            newLine.Invoke(new Tuple<DrawnShape, Color, double>(shape, System.Windows.Media.Color.FromRgb(color.Value.Red, color.Value.Green, color.Value.Blue), Core.penSizeToFloat(penSize.Value)));
        }
        // All five shapes are hidden, not just the current mode's. Arrow mode shows three at once,
        // the shared line plus both barb lines, and the line is also used by Line mode.
        line.Visibility = System.Windows.Visibility.Hidden;
        arrowLine1.Visibility = Visibility.Hidden;
        arrowLine2.Visibility = Visibility.Hidden;
        ellipse.Visibility = Visibility.Hidden;
        rectangle.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Redraws the preview for one drag step. It makes the current mode's shapes visible and sets
    /// their geometry from the drag start and the current point. It only ever makes shapes visible;
    /// hiding is left to CreateShapeFromDrag when the drag ends. Modes that have no preview make no
    /// changes.
    /// </summary>
    internal static void UpdatePreview(Line line, Ellipse ellipse, Rectangle rectangle, Line arrowLine1, Line arrowLine2, Point startPoint, Point dragPoint, ViewModel.ViewModel.BrushMode brushMode, double lineThickness, Unit unitVar)
    {
        switch (brushMode.Tag)
        {
            case ViewModel.ViewModel.BrushMode.Tags.Line:
                line.Visibility = System.Windows.Visibility.Visible;
                line.X1 = startPoint.X;
                line.Y1 = startPoint.Y;
                line.X2 = dragPoint.X;
                line.Y2 = dragPoint.Y;
                break;
            case ViewModel.ViewModel.BrushMode.Tags.Ellipse:
                ellipse.Visibility = System.Windows.Visibility.Visible;
                // Ellipse and Rectangle draw their stroke inside their bounds. The box is
                // therefore grown by one thickness and shifted up and left by half of it, so the
                // stroke's centre runs along the dragged outline. Start (10,20), drag (50,80) and
                // thickness 4 give width 44, height 64, left 8 and top 18. Line and the barbs need
                // no such adjustment because a Line's stroke is centred on its endpoints.
                ellipse.Width = Math.Abs(startPoint.X - dragPoint.X) + lineThickness;
                ellipse.Height = Math.Abs(startPoint.Y - dragPoint.Y) + lineThickness;
                Canvas.SetLeft(ellipse, Math.Min(startPoint.X, dragPoint.X) - lineThickness / 2.0);
                Canvas.SetTop(ellipse, Math.Min(startPoint.Y, dragPoint.Y) - lineThickness / 2.0);
                break;
            case ViewModel.ViewModel.BrushMode.Tags.Rectangle:
                rectangle.Visibility = Visibility.Visible;
                rectangle.Visibility = Visibility.Visible;
                // Uses the same one-thickness enlargement and half-thickness offset as the
                // ellipse, so the rectangle's stroke centre follows the dragged box.
                rectangle.Width = Math.Abs(startPoint.X - dragPoint.X) + lineThickness;
                rectangle.Height = Math.Abs(startPoint.Y - dragPoint.Y) + lineThickness;
                Canvas.SetLeft(rectangle, Math.Min(startPoint.X, dragPoint.X) - lineThickness / 2.0);
                Canvas.SetTop(rectangle, Math.Min(startPoint.Y, dragPoint.Y) - lineThickness / 2.0);
                break;
            case ViewModel.ViewModel.BrushMode.Tags.Arrow:
                // Arrow mode reuses the plain line as the shaft and draws each barb as a separate
                // line from the drag point to a tip from ArrowHeadPoints. The preview therefore
                // matches the Arrow that CreateShapeFromDrag will store from the same two points.
                line.Visibility = Visibility.Visible;
                arrowLine1.Visibility = Visibility.Visible;
                arrowLine2.Visibility = Visibility.Visible;
                line.X1 = startPoint.X;
                line.Y1 = startPoint.Y;
                line.X2 = dragPoint.X;
                line.Y2 = dragPoint.Y;
                var tuple = ArrowHeadPoints(startPoint, dragPoint);
                var arrowP2 = tuple.Item2;
                var arrowP1 = tuple.Item1;
                arrowLine1.X1 = dragPoint.X;
                arrowLine1.Y1 = dragPoint.Y;
                arrowLine1.X2 = arrowP1.X;
                arrowLine1.Y2 = arrowP1.Y;
                arrowLine2.X1 = dragPoint.X;
                arrowLine2.Y1 = dragPoint.Y;
                arrowLine2.X2 = arrowP2.X;
                arrowLine2.Y2 = arrowP2.Y;
                break;
            // These modes have no preview, so the empty cases leave every shape untouched.
            case ViewModel.ViewModel.BrushMode.Tags.Cursor:
            case ViewModel.ViewModel.BrushMode.Tags.Pen:
            case ViewModel.ViewModel.BrushMode.Tags.Highlighter:
            case ViewModel.ViewModel.BrushMode.Tags.Eraser:
            case ViewModel.ViewModel.BrushMode.Tags.Text:
            case ViewModel.ViewModel.BrushMode.Tags.Screenshot:
            case 10:
                break;
        }
    }

    /// <summary>
    /// Builds the canvas and the five preview shapes, then subscribes them to the input subjects
    /// and the drag stream. Every input is a BehaviorSubject, which replays its current value on
    /// subscription. As a result, hit testing, scale, colour and thickness are already set when the
    /// canvas is returned.
    /// </summary>
    public static Canvas createShapesTipSurface(BehaviorSubject<ViewModel.ViewModel.BrushMode> brushMode, BehaviorSubject<ViewModel.ViewModel.Color> color, BehaviorSubject<ViewModel.ViewModel.PenSize> penSize, FSharpFunc<Tuple<DrawnShape, Color, double>, Unit> newLine, BehaviorSubject<bool> isShiftDown, BehaviorSubject<double> uiScale)
    {
        Canvas patternInputSurface;
        Canvas canvas = new Canvas();
        // A transparent brush, unlike a null background, lets the whole canvas area receive mouse
        // input, so a drag can start anywhere on it. Whether input is taken at all is governed by
        // IsHitTestVisible, set from the brush mode.
        canvas.Background = Brushes.Transparent;
        patternInputSurface = canvas;
        // Hit testing follows the brush mode. In non-shape modes the canvas takes no mouse input,
        // and WPF passes that input to elements beneath it.
        IDisposable dispose = ObservableExtensions.Subscribe<ViewModel.ViewModel.BrushMode>(brushMode, new CanvasHitTestUpdater(patternInputSurface).Invoke);
        // The UI scale is applied as a LayoutTransform, so the canvas is scaled before layout and
        // takes up scaled space in its parent, rather than being scaled only when it is rendered.
        ScaleTransform transform = new ScaleTransform();
        dispose = ObservableModule.subscribe<double>(new ScaleTransformUpdater(transform), uiScale);
        patternInputSurface.LayoutTransform = transform;
        // Five preview shapes are created hidden: this line, used in Line mode and as the arrow
        // shaft; an ellipse; a rectangle; and two lines for the arrow barbs. Round caps give the
        // preview strokes rounded ends.
        var line = new Line();
        line.StrokeEndLineCap = PenLineCap.Round;
        line.StrokeStartLineCap = PenLineCap.Round;
        line.Visibility = System.Windows.Visibility.Hidden;
        var line1 = line;
        var ellipse = new Ellipse();
        ellipse.StrokeEndLineCap = PenLineCap.Round;
        ellipse.StrokeStartLineCap = PenLineCap.Round;
        ellipse.Visibility = System.Windows.Visibility.Hidden;
        var ellipse1 = ellipse;
        var rectangle = new Rectangle();
        rectangle.StrokeEndLineCap = PenLineCap.Round;
        rectangle.StrokeStartLineCap = PenLineCap.Round;
        rectangle.StrokeLineJoin = PenLineJoin.Round;
        rectangle.Visibility = System.Windows.Visibility.Hidden;
        var rectangle1 = rectangle;
        var line2 = new Line();
        line2.StrokeEndLineCap = PenLineCap.Round;
        line2.StrokeStartLineCap = PenLineCap.Round;
        line2.Visibility = System.Windows.Visibility.Hidden;
        var line3 = line2;
        var line4 = new Line();
        line4.StrokeEndLineCap = PenLineCap.Round;
        line4.StrokeStartLineCap = PenLineCap.Round;
        line4.Visibility = System.Windows.Visibility.Hidden;
        var line5 = line4;
        // Colour and pen size are pushed into all five shapes whether visible or not, so whichever
        // shape a later drag shows already carries the current stroke.
        dispose = ObservableModule.subscribe<ViewModel.ViewModel.Color>(new StrokeColorUpdater(line1, ellipse1, rectangle1, line3, line5), color);
        dispose = ObservableModule.subscribe<ViewModel.ViewModel.PenSize>(new PenSizeStrokeUpdater(line1, ellipse1, rectangle1, line3, line5), penSize);
        // These endpoints are only initial values. UpdatePreview overwrites them in the same call
        // that makes the line visible, so they do not appear during a drag.
        line1.X1 = 20.0;
        line1.Y1 = 20.0;
        line1.X2 = 600.0;
        line1.Y2 = 600.0;
        // Writes a trace message on each left button press over the canvas. The event is built
        // from an add function and a remove function on MouseLeftButtonDown, plus a factory that
        // adapts a curried callback into a MouseButtonEventHandler. Subscribing runs the add
        // function, which attaches the handler.
        Microsoft.FSharp.Control.CommonExtensions.AddToObservable<MouseButtonEventArgs>(
            Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(
                new MouseDownSubscriber(canvas),
                new MouseDownUnsubscriber(canvas),
                new MouseHandlerFactory()),
            new MouseDownLogger());
        // True only in Line and Arrow mode. It is passed together with isShiftDown to
        // MouseUtils.getDragObservable.
        IObservable<bool> isLineOrArrowMode = ObservableModule.map<ViewModel.ViewModel.BrushMode, bool>(new ArrowModePredicate(), brushMode);
        DragModeChangeHandler handleDragFinish = new DragModeChangeHandler(brushMode, color, penSize, newLine, line1, ellipse1, rectangle1, line3, line5);
        DragStateSelector getPoints = new DragStateSelector();
        PenSizeDragCombiner drawTipSurfaceFeedback = new PenSizeDragCombiner(line1, ellipse1, rectangle1, line3, line5);
        // Pairs the drag stream with the latest brush mode. combineLatest emits nothing until both
        // sources have produced a value. After that, a mode change on its own re-emits the last
        // drag triple with the new mode.
        IObservable<Tuple<ViewModel.ViewModel.BrushMode, Tuple<Point, Point, MouseUtils.DragState>>> dragObservableAndBrushModeObservable = ObservableModule.combineLatest<ViewModel.ViewModel.BrushMode, Tuple<Point, Point, MouseUtils.DragState>>(brushMode, MouseUtils.getDragObservable(canvas, isShiftDown, isLineOrArrowMode));
        // From the inside out, the pipeline works like this. Pen size is paired with mode and
        // drag. PenSizeDragCombiner redraws the preview and cuts the tuple back to (start,
        // current, state). Items whose drag state equals the previous one are dropped, and the
        // rest go to DragModeChangeHandler. So the preview is drawn on every step, while the
        // handler sees only state transitions, including the move into the state with Tag 2 that
        // creates the shape. A pen size change re-runs the preview with the last points.
        dispose = ObservableModule.subscribe<Tuple<Point, Point, MouseUtils.DragState>>(handleDragFinish, 
            ObservableModule.distinctUntilChangedKey<Tuple<Point, Point, MouseUtils.DragState>, MouseUtils.DragState>(getPoints,
            ObservableModule.map<Tuple<ViewModel.ViewModel.PenSize, Tuple<ViewModel.ViewModel.BrushMode, Tuple<Point, Point, MouseUtils.DragState>>>, Tuple<Point, Point, MouseUtils.DragState>>(
                drawTipSurfaceFeedback, 
                ObservableModule.combineLatest<ViewModel.ViewModel.PenSize, Tuple<ViewModel.ViewModel.BrushMode, Tuple<Point, Point, MouseUtils.DragState>>>(penSize, dragObservableAndBrushModeObservable))));

        // Later children draw on top, so the rectangle lies over the ellipse, which lies over the
        // barb lines and the shaft.
        int index = canvas.Children.Add(line1);
        index = canvas.Children.Add(line3);
        index = canvas.Children.Add(line5);
        index = canvas.Children.Add(ellipse1);
        index = canvas.Children.Add(rectangle1);

        return patternInputSurface;
    }

    /// <summary>
    /// A closed set of four shape cases told apart by _tag (0 Line, 1 Rectangle, 2 Ellipse, 3
    /// Arrow), each a nested subclass with read-only fields. Outside the assembly, instances come
    /// only from the New* factories because the case constructors are internal. Equality and
    /// hashing compare the case and the field values, not references.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class DrawnShape : IEquatable<DrawnShape>, IStructuralEquatable
    {
        /// <summary>
        /// Each case constructor sets _tag once. IsLine, IsRectangle, IsEllipse and IsArrow test
        /// it, and the Equals methods compare it before casting, so a mismatched case returns false
        /// and does not throw.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DebuggerNonUserCode]
        internal DrawnShape(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Each New* factory builds one case and returns it typed as the base DrawnShape, so
        /// callers tell cases apart through the Is* properties or Tag.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static DrawnShape NewLine(Point item1, Point item2)
        {
            return new Line(item1, item2);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsLine
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 0;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static DrawnShape NewRectangle(Point item1, double item2, double item3)
        {
            return new Rectangle(item1, item2, item3);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsRectangle
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 1;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static DrawnShape NewEllipse(Point item1, double item2, double item3)
        {
            return new Ellipse(item1, item2, item3);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsEllipse
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 2;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        public static DrawnShape NewArrow(Point item1, Point item2, Point item3, Point item4)
        {
            return new Arrow(item1, item2, item3, item4);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsArrow
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 3;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag;
            }
        }

        /// <summary>
        /// The DebuggerDisplay attribute calls this to show the shape in F# structured format.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ShapesSurface.DrawnShape, string>>(new PrintfFormat<FSharpFunc<ShapesSurface.DrawnShape, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Prints the shape in F# structured format, which shows the case name followed by its
        /// field values.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ShapesSurface.DrawnShape, string>>(new PrintfFormat<FSharpFunc<ShapesSurface.DrawnShape, string>, Unit, string, string, ShapesSurface.DrawnShape>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Delegates to ComputeShapeHash with the given comparer. The parameterless override below
        /// supplies F#'s generic equality comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return this != null ? ShapesSurface.ComputeShapeHash(comp, this, null) : 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality for IStructuralEquatable. It returns false for null or a
        /// non-DrawnShape and false for a different case; otherwise it compares field by field with
        /// comp. The tag check must come first because ShapesStructurallyEqual casts the other
        /// shape to this one's case.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                ShapesSurface.DrawnShape drawnShape = obj as ShapesSurface.DrawnShape;
                return drawnShape != null && this._tag == drawnShape._tag && ShapesSurface.ShapesStructurallyEqual(this, drawnShape, comp, null);
            }
            return obj == null;
        }

        /// <summary>
        /// Typed equality used by IEquatable and by Equals(object). Null and different cases give
        /// false, and the tag check again guards the casts inside ShapesEqual.
        /// </summary>
        public bool Equals(ShapesSurface.DrawnShape obj)
        {
            if (this != null)
                return obj != null && this._tag == obj._tag && ShapesSurface.ShapesEqual(this, obj, null);
            return obj == null;
        }

        /// <summary>
        /// Sends any object through the typed Equals after an as-cast, so a null or non-shape
        /// argument gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            ShapesSurface.DrawnShape shape = obj as ShapesSurface.DrawnShape;
            return shape != null && this.Equals(shape);
        }

        /// <summary>
        /// Line case (tag 0). As built by CreateShapeFromDrag, Item1 is the drag start and Item2
        /// the drag end.
        /// </summary>
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(ShapesSurface.DrawnShape.LineDebugView))]
        [SpecialName]
        [Serializable]
        public class Line : DrawnShape
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Point item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Point item2;

            [DebuggerNonUserCode]
            internal Line(Point item1, Point item2)
              : base(0)
            {
                this.item1 = item1;
                this.item2 = item2;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public Point Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode]
            public Point Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }
        }

        /// <summary>
        /// Rectangle case (tag 1). Item1 is the top-left corner, Item2 the width and Item3 the
        /// height; width and height are non-negative when built by CreateShapeFromDrag.
        /// </summary>
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(ShapesSurface.DrawnShape.RectangleDebugView))]
        [SpecialName]
        [Serializable]
        public class Rectangle : DrawnShape
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Point item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double item2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double item3;

            [DebuggerNonUserCode]
            internal Rectangle(Point item1, double item2, double item3)
              : base(1)
            {
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public Point Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public double Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [DebuggerNonUserCode]
            public double Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item3;
                }
            }
        }

        /// <summary>
        /// Ellipse case (tag 2). Item1 is the centre, and Item2 and Item3 are the horizontal and
        /// vertical half-axis lengths, half of the dragged box's width and height.
        /// </summary>
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(ShapesSurface.DrawnShape.EllipseDebugView))]
        [SpecialName]
        [Serializable]
        public class Ellipse : DrawnShape
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Point item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double item2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double item3;

            [DebuggerNonUserCode]
            internal Ellipse(Point item1, double item2, double item3)
              : base(2)
            {
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public Point Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            public double Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode]
            public double Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item3;
                }
            }
        }

        /// <summary>
        /// Arrow case (tag 3). Item1 is the start, Item2 the end where the head sits, and Item3 and
        /// Item4 are the barb tips from ArrowHeadPoints. Equal start and end points give barbs
        /// equal to the end point.
        /// </summary>
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(ShapesSurface.DrawnShape.ArrowDebugView))]
        [SpecialName]
        [Serializable]
        public class Arrow : DrawnShape
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Point item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Point item2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Point item3;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Point item4;

            [DebuggerNonUserCode]
            internal Arrow(Point item1, Point item2, Point item3, Point item4)
              : base(3)
            {
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
                this.item4 = item4;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public Point Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public Point Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            public Point Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item3;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            public Point Item4
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item4;
                }
            }
        }

        /// <summary>
        /// Debugger proxy named by DebuggerTypeProxy on Line. It shows the case fields as Item1 and
        /// Item2 in place of the hidden backing fields, and the three views below do the same for
        /// the other cases.
        /// </summary>
        [SpecialName]
        internal class LineDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ShapesSurface.DrawnShape.Line _obj;

            [DebuggerNonUserCode]
            public LineDebugView(ShapesSurface.DrawnShape.Line obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public Point Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode]
            public Point Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }
        }

        [SpecialName]
        internal class RectangleDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ShapesSurface.DrawnShape.Rectangle _obj;

            [DebuggerNonUserCode]
            public RectangleDebugView(ShapesSurface.DrawnShape.Rectangle obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public Point Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public double Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [DebuggerNonUserCode]
            public double Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item3;
                }
            }
        }

        [SpecialName]
        internal class EllipseDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ShapesSurface.DrawnShape.Ellipse _obj;

            [DebuggerNonUserCode]
            public EllipseDebugView(ShapesSurface.DrawnShape.Ellipse obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public Point Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            public double Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode]
            public double Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item3;
                }
            }
        }

        [SpecialName]
        internal class ArrowDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ShapesSurface.DrawnShape.Arrow _obj;

            [DebuggerNonUserCode]
            public ArrowDebugView(ShapesSurface.DrawnShape.Arrow obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public Point Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public Point Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            public Point Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item3;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            public Point Item4
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item4;
                }
            }
        }
    }

    /// <summary>
    /// On each brush mode value, logs the mode and turns hit testing on for Line, Ellipse,
    /// Rectangle and Arrow and off for every other mode. With hit testing off, the canvas gets no
    /// mouse events.
    /// </summary>
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class CanvasHitTestUpdater
    {
        public Canvas canvas;

        internal CanvasHitTestUpdater(Canvas canvas)
          : base()
        {
            this.canvas = canvas;
        }

        internal void Invoke(ViewModel.ViewModel.BrushMode mode)
        {
            Trace.TraceInformation(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("shapes mode: %s")).Invoke(mode.ToString()));
            int isShapeMode;
            switch (mode.Tag)
            {
                case ViewModel.ViewModel.BrushMode.Tags.Line:
                case ViewModel.ViewModel.BrushMode.Tags.Ellipse:
                case ViewModel.ViewModel.BrushMode.Tags.Rectangle:
                case ViewModel.ViewModel.BrushMode.Tags.Arrow:
                    isShapeMode = 1;
                    break;
                default:
                    isShapeMode = 0;
                    break;
            }
            this.canvas.IsHitTestVisible = isShapeMode != 0;
        }
    }

    /// <summary>
    /// Sets both axes of the shared ScaleTransform to each uiScale value, so the scale stays
    /// uniform. The transform object itself never changes, so the canvas's LayoutTransform needs no
    /// reassignment.
    /// </summary>
    [Serializable]
    internal sealed class ScaleTransformUpdater : FSharpFunc<double, Unit>
    {
        public ScaleTransform transform;

        [DebuggerNonUserCode]
        internal ScaleTransformUpdater(ScaleTransform transform)
          : base()
        {
            this.transform = transform;
        }

        public override Unit Invoke(double scale)
        {
            this.transform.ScaleX = scale;
            this.transform.ScaleY = scale;
            return null;
        }
    }

    /// <summary>
    /// Builds one opaque SolidColorBrush per colour value, since FromRgb sets full alpha. That
    /// single brush is assigned to all five preview shapes, so they share one stroke colour.
    /// </summary>
    [Serializable]
    internal sealed class StrokeColorUpdater : FSharpFunc<ViewModel.ViewModel.Color, Unit>
    {
        public Line line;
        public Ellipse ellipse;
        public Rectangle rectangle;
        public Line arrowLine1;
        public Line arrowLine2;

        [DebuggerNonUserCode]
        internal StrokeColorUpdater(Line line, Ellipse ellipse, Rectangle rectangle, Line arrowLine1, Line arrowLine2)
          : base()
        {
            this.line = line;
            this.ellipse = ellipse;
            this.rectangle = rectangle;
            this.arrowLine1 = arrowLine1;
            this.arrowLine2 = arrowLine2;
        }

        public override Unit Invoke(ViewModel.ViewModel.Color color)
        {
            SolidColorBrush solidColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.Red, color.Green, color.Blue));
            this.line.Stroke = solidColorBrush;
            this.arrowLine1.Stroke = solidColorBrush;
            this.arrowLine2.Stroke = solidColorBrush;
            this.ellipse.Stroke = solidColorBrush;
            this.rectangle.Stroke = solidColorBrush;
            return null;
        }
    }

    /// <summary>
    /// Converts each pen size with Core.penSizeToFloat and applies it to the five preview shapes
    /// through ApplyStrokeThickness.
    /// </summary>
    [Serializable]
    internal sealed class PenSizeStrokeUpdater : FSharpFunc<ViewModel.ViewModel.PenSize, Unit>
    {
        public Line line;
        public Ellipse ellipse;
        public Rectangle rectangle;
        public Line arrowLine1;
        public Line arrowLine2;

        [DebuggerNonUserCode]
        internal PenSizeStrokeUpdater(Line line, Ellipse ellipse, Rectangle rectangle, Line arrowLine1, Line arrowLine2)
          : base()
        {
            this.line = line;
            this.ellipse = ellipse;
            this.rectangle = rectangle;
            this.arrowLine1 = arrowLine1;
            this.arrowLine2 = arrowLine2;
        }

        public override Unit Invoke(ViewModel.ViewModel.PenSize x)
        {
            ShapesSurface.ApplyStrokeThickness(this.line, this.ellipse, this.rectangle, this.arrowLine1, this.arrowLine2, Core.penSizeToFloat(x));
            return null;
        }
    }

    /// <summary>
    /// Add function for the mouse-down event built in createShapesTipSurface. It attaches the given
    /// handler to the canvas's MouseLeftButtonDown.
    /// </summary>
    [Serializable]
    internal sealed class MouseDownSubscriber : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        public Canvas canvas;

        [DebuggerNonUserCode]
        internal MouseDownSubscriber(Canvas canvas)
          : base()
        {
            this.canvas = canvas;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            this.canvas.MouseLeftButtonDown += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Matching remove function. It detaches the handler, which must be the same delegate that the
    /// add function received for the removal to take effect.
    /// </summary>
    [Serializable]
    internal sealed class MouseDownUnsubscriber : FSharpFunc<MouseButtonEventHandler, Unit>
    {
        public Canvas canvas;

        [DebuggerNonUserCode]
        internal MouseDownUnsubscriber(Canvas canvas)
          : base()
        {
            this.canvas = canvas;
        }

        public override Unit Invoke(MouseButtonEventHandler eventDelegate)
        {
            this.canvas.MouseLeftButtonDown -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Bridges a curried F# callback, taking the sender and then the event args, to the
    /// two-argument MouseButtonEventHandler signature. InvokeFast applies both arguments in one
    /// call.
    /// </summary>
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class MouseHandlerCallbackInvoker
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback;

        internal MouseHandlerCallbackInvoker(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
          : base()
        {
            this.callback = callback;
        }

        internal void Invoke(object delegateArg0, MouseButtonEventArgs delegateArg1)
        {
            FSharpFunc<object, MouseButtonEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1);
        }
    }

    /// <summary>
    /// Wraps each callback in a fresh invoker and returns that invoker's Invoke as a
    /// MouseButtonEventHandler.
    /// </summary>
    [Serializable]
    internal sealed class MouseHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>>, MouseButtonEventHandler>
    {
        [DebuggerNonUserCode]
        internal MouseHandlerFactory()
          : base()
        {
        }

        public override MouseButtonEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> callback)
        {
            return new MouseButtonEventHandler(new MouseHandlerCallbackInvoker(callback).Invoke);
        }
    }

    /// <summary>
    /// Ignores the event arguments and writes a trace line for each press.
    /// </summary>
    [Serializable]
    internal sealed class MouseDownLogger : FSharpFunc<MouseButtonEventArgs, Unit>
    {
        [DebuggerNonUserCode]
        internal MouseDownLogger()
          : base()
        {
        }

        public override Unit Invoke(MouseButtonEventArgs _arg1)
        {
            Trace.TraceInformation("mouse down shapes");
            return null;
        }
    }

    /// <summary>
    /// Maps a brush mode to true for Line and Arrow only. Ellipse, Rectangle and all other modes
    /// give false.
    /// </summary>
    [Serializable]
    internal sealed class ArrowModePredicate : FSharpFunc<ViewModel.ViewModel.BrushMode, bool>
    {
        [DebuggerNonUserCode]
        internal ArrowModePredicate()
          : base()
        {
        }

        public override bool Invoke(ViewModel.ViewModel.BrushMode _arg1)
        {
            bool result;
            switch (_arg1.Tag)
            {
                case ViewModel.ViewModel.BrushMode.Tags.Line:
                case ViewModel.ViewModel.BrushMode.Tags.Arrow:
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// Rotates a point about the origin by angle radians using the standard rotation matrix. WPF's
    /// y axis points down, so a positive angle turns clockwise on screen. Example: (1,0) rotated by
    /// Math.PI / 6 gives about (0.866, 0.5).
    /// </summary>
    [Serializable]
    internal sealed class PointRotator : FSharpFunc<Point, Point>
    {
        public double angle;

        [DebuggerNonUserCode]
        internal PointRotator(double angle)
          : base()
        {
            this.angle = angle;
        }

        public override Point Invoke(Point p)
        {
            double sin = Math.Sin(this.angle);
            double cos = Math.Cos(this.angle);
            return new Point(p.X * cos - p.Y * sin, p.X * sin + p.Y * cos);
        }
    }

    /// <summary>
    /// Last link of the curried format chain. It holds the printf function after the mode name and
    /// x have been applied, and applying y produces the message.
    /// </summary>
    [Serializable]
    internal sealed class FormatStringFunction : FSharpFunc<double, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, string> Format;

        [DebuggerNonUserCode]
        internal FormatStringFunction(FSharpFunc<double, string> format)
          : base()
        {
            this.Format = format;
        }

        public override string Invoke(double value)
        {
            return this.Format.Invoke(value);
        }
    }

    /// <summary>
    /// Middle link. It applies the x coordinate to the function that already has the mode name,
    /// then wraps the result so that y can be applied next.
    /// </summary>
    [Serializable]
    internal sealed class FormatCurriedDouble : FSharpFunc<double, FSharpFunc<double, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, string>> Prefix;

        [DebuggerNonUserCode]
        internal FormatCurriedDouble(FSharpFunc<double, FSharpFunc<double, string>> prefix)
          : base()
        {
            this.Prefix = prefix;
        }

        public override FSharpFunc<double, string> Invoke(double value)
        {
            return new FormatStringFunction(this.Prefix.Invoke(value));
        }
    }

    /// <summary>
    /// Outer link over the format "mode change - mode: %s dragpoint: %f,%f". Applying the mode name
    /// yields a FormatCurriedDouble. Chaining the three wrappers lets InvokeFast feed the name, x
    /// and y in a single call.
    /// </summary>
    [Serializable]
    internal sealed class FormatCurriedString : FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, string>>> Template;

        [DebuggerNonUserCode]
        internal FormatCurriedString(FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, string>>> template)
          : base()
        {
            this.Template = template;
        }

        public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(string value)
        {
            return new FormatCurriedDouble(this.Template.Invoke(value));
        }
    }

    /// <summary>
    /// Map step of the drag pipeline. It unpacks (pen size, (mode, (start, current, state))) and
    /// redraws the preview for every state except the one with Tag 2. It then returns only (start,
    /// current, state), so the later filter and handler stages see the drag alone.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class PenSizeDragCombiner : FSharpFunc<Tuple<ViewModel.ViewModel.PenSize, Tuple<ViewModel.ViewModel.BrushMode, Tuple<Point, Point, MouseUtils.DragState>>>, Tuple<Point, Point, MouseUtils.DragState>>
    {
        public Line line;
        public Ellipse ellipse;
        public Rectangle rectangle;
        public Line arrowLine1;
        public Line arrowLine2;

        [DebuggerNonUserCode]
        internal PenSizeDragCombiner(Line line, Ellipse ellipse, Rectangle rectangle, Line arrowLine1, Line arrowLine2)
          : base()
        {
            this.line = line;
            this.ellipse = ellipse;
            this.rectangle = rectangle;
            this.arrowLine1 = arrowLine1;
            this.arrowLine2 = arrowLine2;
        }

        public override Tuple<Point, Point, MouseUtils.DragState> Invoke(Tuple<ViewModel.ViewModel.PenSize, Tuple<ViewModel.ViewModel.BrushMode, Tuple<Point, Point, MouseUtils.DragState>>> tupledArg)
        {
            Tuple<Point, Point, MouseUtils.DragState> tuple;
            ViewModel.ViewModel.PenSize keyPenSize = tupledArg.Item1;
            Tuple<ViewModel.ViewModel.BrushMode, Tuple<Point, Point, MouseUtils.DragState>> brushModeDragObservabletupled = tupledArg.Item2;
            {

                Point pointFrom = brushModeDragObservabletupled.Item2.Item1;
                MouseUtils.DragState state = brushModeDragObservabletupled.Item2.Item3;
                Point dragPoint = brushModeDragObservabletupled.Item2.Item2;
                ViewModel.ViewModel.BrushMode brushmode = brushModeDragObservabletupled.Item1;
                // The thickness is converted on each step from the latest pen size.
                // UpdatePreview's size and offset adjustments therefore use the same thickness
                // that PenSizeStrokeUpdater sets on the strokes.
                double lineThickness = Core.penSizeToFloat(keyPenSize);

                // For the state with Tag 2 the preview is left as it is. DragModeChangeHandler
                // then builds the shape from the same points and hides the preview.
                switch (state.Tag)
                {
                    case 2:
                        break;
                    default:

                        ShapesSurface.UpdatePreview(line, ellipse, rectangle, arrowLine1, arrowLine2, pointFrom, dragPoint, brushmode, lineThickness, null);

                        break;
                }
                // A new tuple with the same three values is returned, without pen size or mode.
                // distinctUntilChangedKey downstream keys on its third item.
                tuple = new Tuple<Point, Point, MouseUtils.DragState>(pointFrom, dragPoint, state);
            }

            return tuple;
        }
    }

    /// <summary>
    /// End of the drag pipeline, reached only when the drag state differs from the previous one. It
    /// logs the state's case name and the drag point. For the state with Tag 2 it then calls
    /// CreateShapeFromDrag with the captured subjects, the callback and the preview shapes.
    /// </summary>
    [Serializable]
    internal sealed class DragModeChangeHandler : FSharpFunc<Tuple<Point, Point, MouseUtils.DragState>, Unit>
    {
        public BehaviorSubject<ViewModel.ViewModel.BrushMode> brushMode;
        public BehaviorSubject<ViewModel.ViewModel.Color> color;
        public BehaviorSubject<ViewModel.ViewModel.PenSize> penSize;
        public FSharpFunc<Tuple<DrawnShape, Color, double>, Unit> newLine;
        public Line line;
        public Ellipse ellipse;
        public Rectangle rectangle;
        public Line arrowLine1;
        public Line arrowLine2;

        [DebuggerNonUserCode]
        internal DragModeChangeHandler(BehaviorSubject<ViewModel.ViewModel.BrushMode> brushMode, BehaviorSubject<ViewModel.ViewModel.Color> color, BehaviorSubject<ViewModel.ViewModel.PenSize> penSize, FSharpFunc<Tuple<DrawnShape, Color, double>, Unit> newLine, Line line, Ellipse ellipse, Rectangle rectangle, Line arrowLine1, Line arrowLine2)
          : base()
        {
            this.brushMode = brushMode;
            this.color = color;
            this.penSize = penSize;
            this.newLine = newLine;
            this.line = line;
            this.ellipse = ellipse;
            this.rectangle = rectangle;
            this.arrowLine1 = arrowLine1;
            this.arrowLine2 = arrowLine2;
        }

        public override Unit Invoke(Tuple<Point, Point, MouseUtils.DragState> tupledArg)
        {
            Point startPoint = tupledArg.Item1;
            Point dragPoint = tupledArg.Item2;
            MouseUtils.DragState dragState = tupledArg.Item3;
            // The trace text is built on every call, including states that create no shape. Output
            // looks like "mode change - mode: <case name> dragpoint: 12.000000,34.000000", because
            // %f prints six decimals.
            FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, string>>>, Unit, string, string, Tuple<string, double, double>>("mode change - mode: %s dragpoint: %f,%f"));
            Trace.TraceInformation(FSharpFunc<string, double>.InvokeFast<double, string>(new FormatCurriedString(format), ShapesSurface.GetUnionCaseName<MouseUtils.DragState>(dragState), dragPoint.X, dragPoint.Y));
            if (dragState.Tag == 2)
            {
                ShapesSurface.CreateShapeFromDrag(penSize, newLine, color, brushMode, line, ellipse, rectangle, arrowLine1, arrowLine2, startPoint, dragPoint, null);
            }
            return null;
        }
    }

    /// <summary>
    /// Key selector for distinctUntilChangedKey. It returns only the drag state, so items whose
    /// points change while the state stays the same are dropped before DragModeChangeHandler.
    /// </summary>
    [Serializable]
    internal sealed class DragStateSelector : FSharpFunc<Tuple<Point, Point, MouseUtils.DragState>, MouseUtils.DragState>
    {
        [DebuggerNonUserCode]
        internal DragStateSelector()
          : base()
        {
        }

        public override MouseUtils.DragState Invoke(Tuple<Point, Point, MouseUtils.DragState> tupledArg)
        {
            return tupledArg.Item3;
        }
    }
}
