/*
 * Runs a region-capture overlay. The user drags a rectangle on a grid, and save, copy and close
 * buttons then appear beside it. initialiseCaptureSurface looks up named elements and binds the
 * tooltip text to the language stream and the button colours to hover state. It also wires the
 * click handlers and subscriptions around two shared pieces of state: the rectDragable subject,
 * which gates whether drags draw a selection, and the currentRect cell, which holds the last
 * finished rectangle. Save and copy raise whiteScreen, wait 100 ms, then call release with that
 * rectangle and a clipboard flag.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.FSharp.Core.CompilerServices;
using UIStrings;
using static MouseUtils;
using static UIUtils;

public static class CaptureSurface
{
    /// <summary>
    /// Raises whiteScreen at once, then sleeps on a background task and marshals back through
    /// capturePath's dispatcher, since the WPF elements may only be touched on their owning thread.
    /// </summary>
    internal static void StartDelayedCapture(BehaviorSubject<bool> whiteScreen, Rectangle selectionRectangle, RectangleGeometry selectionGeometry, FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit> release, Path capturePath, FSharpRef<FSharpOption<Rect>> currentRect, bool clipboard)
    {
        whiteScreen.OnNext(true);

        new Task(() =>
        {
            // Leaves the white fill that the whiteScreen subscription applies in place for this
            // long before release is called.
            Thread.Sleep(100);

            capturePath.Dispatcher.Invoke(() =>
            {
                whiteScreen.OnNext(false);
                // currentRect.contents is read at this moment, so it can be None if no drag has
                // finished since the last reset. The selection is cleared only after release
                // returns.
                release.Invoke(new Tuple<FSharpOption<Rect>, bool>(currentRect.contents, clipboard));
                selectionGeometry.Rect = new Rect();
                selectionRectangle.Visibility = Visibility.Hidden;
            });
        }).Start();
    }

    /// <summary>
    /// Stores rect in currentRect even when it is None and always ends by turning dragging off. For
    /// Some, the buttons are pinned under the rectangle's bottom-right corner, flipped up above the
    /// bottom edge when they would overflow the grid. Example: grid 1080 high, rect bottom 1050,
    /// buttons 40 high at scale 1 gives 1090 &gt; 1080, so the top is set to 1050 - 40 = 1010.
    /// </summary>
    internal static void PositionCaptureButtons(
        Grid grid,
        Grid captureButtonsGrid,
        Grid captureButtonsRevealGrid,
        BehaviorSubject<bool> rectDragable,
        FSharpRef<FSharpOption<Rect>> currentRect,
        FSharpOption<Rect> rect)
    {
        currentRect.contents = rect;

        if (rect != null)
        {
            var rectValue = rect.Value;
            // ActualWidth and ActualHeight are measured before the layout transform, so both are
            // multiplied by ScaleX. The cast requires that transform to be a ScaleTransform.
            var captureButtonsGridScale = ((ScaleTransform)captureButtonsGrid.LayoutTransform).ScaleX;
            var below =
                rectValue.Bottom +
                captureButtonsGrid.ActualHeight * captureButtonsGridScale
                >
                grid.ActualHeight;

            // The right edge of the buttons lands one pixel past the rectangle's right edge.
            captureButtonsGrid.SetValue(Canvas.LeftProperty,
                rectValue.Left + rectValue.Width - captureButtonsGrid.ActualWidth * captureButtonsGridScale + 1);
            captureButtonsGrid.SetValue(Canvas.TopProperty,
                rectValue.Bottom + (below ? -captureButtonsGrid.ActualHeight * captureButtonsGridScale : 0));
            captureButtonsGrid.Visibility = Visibility.Visible;
            // When flipped, the reveal grid anchors at the bottom so the height animation grows
            // upward instead of downward.
            captureButtonsRevealGrid.VerticalAlignment = below ? VerticalAlignment.Bottom : VerticalAlignment.Top;

            // Grows the reveal grid from 0 to the buttons grid's Height over 200 ms with a steep
            // ease-out.
            captureButtonsRevealGrid.BeginAnimation(FrameworkElement.HeightProperty, new DoubleAnimation(
                0, captureButtonsGrid.Height, TimeSpan.FromMilliseconds(200))
            {
                EasingFunction = new ExponentialEase()
                {
                    Exponent = 7,
                    EasingMode = EasingMode.EaseOut
                }
            });
        }

        rectDragable.OnNext(false);
    }

    /// <summary>
    /// Both the surface visibility and the drag-enabling subscription decide "region mode" through
    /// this one check.
    /// </summary>
    internal static bool RegionBrushModePredicate(ViewModel.ViewModel.BrushMode mode)
    {
        return mode.IsScreenshot;
    }

    public static void initialiseCaptureSurface(
        BehaviorSubject<ViewModel.ViewModel.BrushMode> brushMode,
        BehaviorSubject<bool> screenshotOfRegion,
        Grid grid,
        RectangleGeometry selectionGeometry,
        Path capturePath,
        Rectangle selectionRectangle,
        FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit> release,
        FSharpFunc<Unit, Unit> cancel,
        BehaviorSubject<bool> whiteScreen,
        BehaviorSubject<ViewModel.ViewModel.Lang> lang)
    {
        // get elements in code-behind by name.

        var captureButtonsGrid = (Grid)grid.FindName("captureButtonsGrid");
        var captureButtonsRevealGrid = (Grid)grid.FindName("captureButtonsRevealGrid");
        var saveButtonGrid = (Grid)grid.FindName("saveButtonGrid");
        var copyButtonGrid = (Grid)grid.FindName("copyButtonGrid");
        var closeButtonGrid = (Grid)grid.FindName("closeButtonGrid");

        var saveButtonToolTip = new ToolTip();
        var copyButtonToolTip = new ToolTip();
        var closeButtonToolTip = new ToolTip();

        // Tooltips share the buttons grid's transform so their text is scaled like the buttons.
        saveButtonToolTip.LayoutTransform = captureButtonsGrid.LayoutTransform;
        copyButtonToolTip.LayoutTransform = captureButtonsGrid.LayoutTransform;
        closeButtonToolTip.LayoutTransform = captureButtonsGrid.LayoutTransform;

        saveButtonGrid.ToolTip = saveButtonToolTip;
        copyButtonGrid.ToolTip = copyButtonToolTip;
        closeButtonGrid.ToolTip = closeButtonToolTip;

        // subscription to the button tooltip texts

        var tips = langMap(lang).Subscribe(getStr =>
        {
            // Runs on each value from langMap, replacing all three tooltips with the strings for
            // that language.
            saveButtonToolTip.Content = getStr.Invoke(Strings.screenshot_save);
            copyButtonToolTip.Content = getStr.Invoke(Strings.screenshot_copytoclipboard);
            closeButtonToolTip.Content = getStr.Invoke(Strings.screenshot_cancel);
        });

        // the elements of the ui control that react to hover over the save/copy/close buttons

        var buttons = new[]
        {
            Tuple.Create(saveButtonGrid, "saveLineFillPath", (string)null, new[] { "saveLineStrokePath" }),
            Tuple.Create(copyButtonGrid, "copyFillPath", "copyAccentPath", new[] { "copyStrokePath" }),
            Tuple.Create(closeButtonGrid, "closeFillShape", (string)null, new[] { "closeStroke1", "closeStroke2" })
        };

        foreach (var button in buttons)
        {
            // Each tuple gives the button grid, its fill shape, an optional accent shape and its
            // stroke shapes. Hover makes the fill cyan, mouse down makes the strokes cyan, and the
            // accent stays white.
            Shape fillPoly = (Shape)grid.FindName(button.Item2);
            var accentPoly = button.Item3 != null ? (Shape)grid.FindName(button.Item3) : null;
            var strokePaths = Array.ConvertAll(button.Item4, stroke => (Shape)grid.FindName(stroke));

            UIElementToButtonsStateObv(button.Item1).Subscribe(state =>
            {
                fillPoly.Fill = colToBrush.Invoke(
                    state.Tag == ButtonState.Tags.Hover ? UIColors.cyan : UIColors.white);

                if (accentPoly != null)
                    accentPoly.Fill = colToBrush.Invoke(UIColors.white);

                foreach (var strokePath in strokePaths)
                {
                    strokePath.Fill = colToBrush.Invoke(
                        state.Tag == ButtonState.Tags.MouseDown ? UIColors.cyan : UIColors.black);
                }
            });
        }

        /////////////////
        // initialisation

        var rectDragable = new BehaviorSubject<bool>(false);
        // Starts as None, since null represents FSharpOption None. Written by
        // PositionCaptureButtons and read by StartDelayedCapture.
        FSharpRef<FSharpOption<Rect>> currentRect = new FSharpRef<FSharpOption<Rect>>(null);

        ////////////////
        // event handlers

        saveButtonGrid.MouseLeftButtonUp += (sender, e) =>
        {
            // Save passes false for the clipboard flag. Copy below passes true.
            StartDelayedCapture(whiteScreen, selectionRectangle, selectionGeometry, release, capturePath, currentRect, false);
        };

        copyButtonGrid.MouseLeftButtonUp += (sender, e) =>
        {
            StartDelayedCapture(whiteScreen, selectionRectangle, selectionGeometry, release, capturePath, currentRect, true);
        };

        closeButtonGrid.MouseLeftButtonUp += (sender, e) =>
        {
            selectionGeometry.Rect = new Rect();
            selectionRectangle.Visibility = Visibility.Hidden;
            // Close skips the white flash and release, clearing the selection and calling cancel
            // with unit.
            cancel.Invoke(null);
        };

        ////////////////
        // subscriptions

        var isScreenshotMode =
                FSharp.Control.Reactive.ObservableModule.combineLatest(screenshotOfRegion, brushMode);

        // whiteScreen only retriggers this; its value is ignored. The grid shows only while
        // screenshotOfRegion is true and the brush mode is screenshot.
        FSharp.Control.Reactive.ObservableModule.combineLatest(whiteScreen, isScreenshotMode).Subscribe(x =>
        {
            var (screenshot, mode) = x.Item2;

            // make the surface visible here because
            // then it won't flash black when it's initialising capture
            // since the css transition for opacity is 0 to x

            grid.Visibility =
                screenshot && RegionBrushModePredicate(mode) ?
                    
                Visibility.Visible : Visibility.Hidden;
        });

        // want this to happen even on screenshot selection
        // in case they cancel the selection without
        // making a selection

        brushMode.DistinctUntilChanged().Select(m => RegionBrushModePredicate(m)).Subscribe(_ =>
        {
            // On entering screenshot mode with region capture, the buttons hide and dragging is
            // enabled. Without region capture, passing None clears currentRect and disables
            // dragging. Leaving screenshot mode changes nothing here.
            if (screenshotOfRegion.Value)
            {
                if (_)
                {
                    captureButtonsGrid.Visibility = Visibility.Hidden;
                    rectDragable.OnNext(true);
                }
            }
            else
            {
                if (_)
                    PositionCaptureButtons(grid, captureButtonsGrid, captureButtonsRevealGrid, rectDragable, currentRect, null);
            }
        });

        whiteScreen.Subscribe(_ =>
        {
            if (_)
            {
                // Opaque white during the capture delay, otherwise black at 25% opacity to dim the
                // screen.
                capturePath.Opacity = 1;
                capturePath.Fill = new SolidColorBrush(Colors.White);
            }
            else
            {
                capturePath.Opacity = 0.25;
                capturePath.Fill = new SolidColorBrush(Colors.Black);
            }
        });

        // handle drag event on the capture surface

        MouseUtils.getDragObservable(grid, new BehaviorSubject<bool>(false), new BehaviorSubject<bool>(false)).Where(_ => rectDragable.Value).Subscribe(t =>
        {
            // Drag events reach here only while rectDragable is true. PositionCaptureButtons
            // switches it off after each completed drag.
            var (start, end, state) = t;

            switch (state.Tag)
            {
                case 1:    // mouse move (DragState.Dragging)
                    var rect = new Rect(start, end);

                    // Grows the rectangle by one pixel on each side. A drag from (10,10) to
                    // (110,60) gives 100x50, which becomes 102x52 at (9,9); the highlight
                    // rectangle copies these inflated bounds.
                    rect.Inflate(1, 1);

                    selectionGeometry.Rect = rect;

                    selectionRectangle.Width = rect.Width;
                    selectionRectangle.Height = rect.Height;
                    selectionRectangle.SetValue(Canvas.TopProperty, rect.Top);
                    selectionRectangle.SetValue(Canvas.LeftProperty, rect.Left);
                    selectionRectangle.Visibility = Visibility.Visible;

                    break;
                case 0:   // mouse down (DragState.Start)
                    selectionGeometry.Rect = new Rect();
                    selectionRectangle.Visibility = Visibility.Hidden;

                    break;
                case 2:   // mouse up (DragState.End)

                    // Stores the uninflated rectangle. Rect built from two points normalises
                    // corners, so dragging up or left still gives a positive size.
                    PositionCaptureButtons(grid, captureButtonsGrid, captureButtonsRevealGrid, rectDragable, currentRect, FSharpOption<Rect>.Some(new Rect(start, end)));

                    break;
            }
        });
    }
}
