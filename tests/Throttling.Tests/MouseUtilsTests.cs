/*
 * Checks how a drag end point is snapped while Shift is held. Each test calls SnapDrag with a drag
 * starting at the origin and reads back the adjusted end point. The first flag picks
 * eight-direction snapping, as for lines, or diagonal snapping, as for shapes.
 */
using System;
using System.Windows;
using Xunit;

public class MouseUtilsTests
{
    /// <summary>
    /// The input nests as (eightWay, (shift, (start, end, state))), and Item2 of the result is the
    /// snapped end point.
    /// </summary>
    static Point Snap(bool eightWay, bool shift, Point drag) =>
        new MouseUtils.SnapDrag().Invoke(Tuple.Create(eightWay, Tuple.Create(shift,
            Tuple.Create(new Point(0, 0), drag, MouseUtils.DragState.Dragging)))).Item2;

    [Fact]
    public void ShiftSnapsALineToTheNearestOfEightDirections()
    {
        Assert.Equal(new Point(10, 0), Snap(true, true, new Point(10, 2)));
        Assert.Equal(new Point(0, -10), Snap(true, true, new Point(-3, -10)));
        // (10, 8) is about 39° off the x axis, nearer the 45° diagonal than the axis, so it snaps
        // to (10, 10).
        Assert.Equal(new Point(10, 10), Snap(true, true, new Point(10, 8)));
    }

    [Fact]
    public void ShiftSnapsAShapeToTheDiagonal()
    {
        // Without eight-way snapping, (-3, -10) still goes to the diagonal. It takes the larger
        // extent, 10, on both axes and keeps the signs.
        Assert.Equal(new Point(-10, -10), Snap(false, true, new Point(-3, -10)));
    }

    [Fact]
    public void WithoutShiftTheDragPointIsKept()
    {
        Assert.Equal(new Point(10, 2), Snap(true, false, new Point(10, 2)));
    }
}
