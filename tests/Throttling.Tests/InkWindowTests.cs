/*
 * Checks pieces of the drawing overlay on their own: how points are mapped onto an ellipse, how
 * the brush mode comes back after a cancelled region screenshot, the display-change signal, and
 * the answer both window hooks give to a mouse-activation message. Each test builds only the
 * objects it needs and calls the tracker, restorer, trigger and hook classes directly through
 * Invoke, with no live window.
 */
using System;
using System.Reactive.Linq;
using FSharp.Control.Reactive;
using Microsoft.FSharp.Core;
using Xunit;
using static ViewModel.ViewModel;
using Point = System.Windows.Point;

public class InkWindowTests
{
    [Fact]
    public void AnEllipseShapeStretchesTheUnitCircleByEachRadius()
    {
        // ShapeStrokeRenderer maps each unit-circle point with scaleToEllipse(yRadius, xRadius, centre, p).
        var centre = new Point(10, 20);
        // The asserts fix which radius is which: the angle-0 point moves 5 along x to (15, 20),
        // and the π/2 point moves 2 along y to (10, 22). So the first radius scales y and the
        // second scales x. The 9 in each assert is the number of decimal places compared, which
        // absorbs the rounding of cos and sin.
        var right = InkWindow.scaleToEllipse(2, 5, centre, InkWindow.pointOnUnitCircle(0));
        var below = InkWindow.scaleToEllipse(2, 5, centre, InkWindow.pointOnUnitCircle(Math.PI / 2));
        Assert.Equal(15, right.X, 9);
        Assert.Equal(20, right.Y, 9);
        Assert.Equal(10, below.X, 9);
        Assert.Equal(22, below.Y, 9);
    }

    [Fact]
    public void CancellingARegionScreenshotGoesBackToTheToolBeforeIt()
    {
        var viewModel = new ToolsViewModel(PenSize.Medium, new Color(255, 0, 0), Lang.English, false, false, false, false, null);
        // The overlay's wiring (loadInkWindow): the tracker follows the distinct brush modes.
        var previous = new FSharpRef<BrushMode>(viewModel.BrushMode.Value);
        var current = new FSharpRef<BrushMode>(viewModel.BrushMode.Value);
        // The subscription goes through DistinctUntilChanged, so the repeated Screenshot below
        // never reaches the tracker. The tracker sees Pen and then Screenshot, once each.
        ObservableModule.subscribe(new InkWindow.BrushModeTracker(previous, current), viewModel.BrushMode.DistinctUntilChanged());
        viewModel.BrushMode.OnNext(BrushMode.Pen);
        viewModel.BrushMode.OnNext(BrushMode.Screenshot);
        viewModel.BrushMode.OnNext(BrushMode.Screenshot);

        // Invoking the restorer stands for cancelling the region screenshot. The assert expects it
        // to set the mode back to Pen, the mode held before Screenshot.
        new InkWindow.BrushModeRestorer(viewModel, previous).Invoke(null);

        Assert.Equal(BrushMode.Pen, viewModel.BrushMode.Value);
    }

    [Fact]
    public void ADisplayChangeReachesTheSignalTheOverlaysAreRebuiltOn()
    {
        var heard = 0;
        // Disposing the subscription at the end of the block detaches the counter, so heard stops
        // changing once the trigger has fired.
        using (InkWindow.resolutionChanged.Subscribe(_ => heard++))
        {
            new InkWindow.ThrottledSignalTrigger().Invoke(null);
        }
        // The held value at subscription, then the change.
        Assert.Equal(2, heard);
        // The overlay signal must be the very object the display monitor exposes, so a change
        // raised by the monitor is the one the overlays listen on.
        Assert.Same(InkWindow.resolutionChanged, Throttling.DisplayChangeMonitor.loadAndResChange);
    }

    [Fact]
    public void AClickActivatesNeitherAnOverlayNorTheHotkeyWindow()
    {
        // WM_MOUSEACTIVATE: the MA_NOACTIVATE answer counts only when the hook marks it handled.
        var overlayHandled = false;
        // The overlay hook is built with a null argument and given zero handles and parameters.
        // That is enough for this message, since only the message number is used for this answer.
        var overlayAnswer = new InkWindow.DpiChangeWndProc(null).Invoke(IntPtr.Zero, 0x21, IntPtr.Zero, IntPtr.Zero, ref overlayHandled);
        var hotkeyWindowHandled = false;
        var hotkeyWindowAnswer = new MainApp.HotKeyWindowHook().Invoke(IntPtr.Zero, 0x21, IntPtr.Zero, IntPtr.Zero, ref hotkeyWindowHandled);
        Assert.True(overlayHandled);
        Assert.Equal(new IntPtr(3), overlayAnswer);
        Assert.True(hotkeyWindowHandled);
        Assert.Equal(new IntPtr(3), hotkeyWindowAnswer);
    }
}
