/*
 * Builds a WPF text-entry surface from two stacked canvases and returns the outer grid together
 * with two functions built over the lower canvas. The upper canvas holds an editing grid (a text
 * box whose own glyphs are invisible, a text block over it, a blinking pen-preview caret and a
 * hidden move handle) plus a second pen preview that follows the mouse. The lower canvas holds
 * committed elements and an invisible "T" text block. Mouse, text and focus events are turned into
 * observables with RuntimeHelpers.CreateEvent and combined with the supplied subjects for brush
 * mode, focus, pen size and colour, so visual state is recomputed from their latest values. Undo
 * snapshots leave through addNewUndoState and come back through newUndoState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Reactive.Subjects;
using System.Windows.Shapes;
using System.Reactive.Linq;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using ObservableModule = FSharp.Control.Reactive.ObservableModule;
using ViewModel;
using System.Windows.Media.Animation;
using Microsoft.FSharp.Control;
using static ViewModel.ViewModel;
using Color = ViewModel.ViewModel.Color;

public static partial class TextSurface
{
	/// <summary>
	/// Returns (outer grid, reset function, item-listing function); both functions wrap the lower
	/// canvas. Wiring order matters: several local variables are rebound partway through, so each
	/// helper object sees the element or subject the variable held when it was constructed.
	/// addNewUndoState is invoked once during construction with the initial items.
	/// </summary>
	public static Tuple<Grid, FSharpFunc<Unit, Unit>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>> createTextSurface(IEnumerable<UIElement> initialTextItems, BehaviorSubject<BrushMode> brushMode, BehaviorSubject<bool> windowHasFocus, BehaviorSubject<PenSize> penSize, BehaviorSubject<Color> penColor, IObservable<UIElement[]> newUndoState, FSharpFunc<UIElement[], Unit> addNewUndoState, IObservable<Point> eraseMousePos)
	{
		// Upper, interactive layer; it is added to the outer grid last, so it renders above the
		// commit layer and is hit-tested first whenever it is hit-test visible.
		Canvas canvas = new Canvas
		{
			SnapsToDevicePixels = true,
			UseLayoutRounding = true
		};
		// Commit layer: receives initialTextItems and the invisible "T" block, and is the canvas
		// the returned functions and the undo refresher operate on.
		Canvas canvas2 = new Canvas
		{
			SnapsToDevicePixels = true,
			UseLayoutRounding = true
		};
		// Plain Subject with no initial value; it emits only when something pushes into it, and it
		// is handed to the text-mode mouse-down handler further down.
		Subject<Unit> enterPresseds = new Subject<Unit>();
		// Pushed by PenSizeChangedHandler; each push is mapped to false in the caret stream.
		Subject<PenSize> subject = new Subject<PenSize>();
		// Mouse-button flag for the upper canvas: set on its MouseDown, cleared on its MouseUp,
		// starting false. The variable is reused below, so the flag survives as behaviorSubject2.
		BehaviorSubject<bool> behaviorSubject = new BehaviorSubject<bool>(false);
		CommonExtensions.AddToObservable<MouseEventArgs>(RuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new TextSurface.CanvasMouseDownAdder(canvas), new TextSurface.CanvasMouseDownRemover(canvas), new TextSurface.MouseDownHandlerFactory()), new TextSurface.BehaviorFlagSetter(behaviorSubject));
		CommonExtensions.AddToObservable<MouseEventArgs>(RuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new TextSurface.CanvasMouseUpAdder(canvas), new TextSurface.CanvasMouseUpRemover(canvas), new TextSurface.MouseCallbackHandlerFactory()), new TextSurface.BehaviorFlagClearer(behaviorSubject));
		BehaviorSubject<bool> behaviorSubject2 = behaviorSubject;
		// Two previews from the same pen size and colour: oldCursor follows the mouse over the
		// upper canvas, while the second becomes the blinking caret inside the editing grid.
		Rectangle oldCursor = CreatePenPreview(penSize, penColor, null);
		Rectangle rectangle = CreatePenPreview(penSize, penColor, null);
		// One-second cycle repeated forever: opacity is 1 at 0 ms and still 1 at 500 ms, fades
		// linearly to 0 by 800 ms, then holds 0 until 1000 ms and restarts.
		DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames
		{
			Duration = new Duration(TimeSpan.FromMilliseconds(1000.0)),
			RepeatBehavior = RepeatBehavior.Forever
		};
		int num = doubleAnimationUsingKeyFrames.KeyFrames.Add(new DiscreteDoubleKeyFrame(1.0, KeyTime.FromPercent(0.0)));
		num = doubleAnimationUsingKeyFrames.KeyFrames.Add(new DiscreteDoubleKeyFrame(1.0, KeyTime.FromPercent(0.5)));
		num = doubleAnimationUsingKeyFrames.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromPercent(0.8)));
		rectangle.BeginAnimation(UIElement.OpacityProperty, doubleAnimationUsingKeyFrames);
		Rectangle cursorAnimated = rectangle;
		// Offsets the text box 2 units left and 45 units up from the editing grid's origin.
		Thickness thickness = new Thickness(-2.0, -45.0, 0.0, 0.0);
		// Background, caret and foreground are all transparent, so the box draws none of its text
		// or caret; only a selection shows, painted black at full opacity. Tag starts as a
		// TextItem with empty text, the current pen size and colour, and point (0,0); the
		// subjects' Value is read once here.
		TextBox textBox = new TextBox
		{
			FontFamily = new FontFamily("Segoe UI"),
			FontWeight = FontWeights.SemiBold,
			AcceptsReturn = true,
			BorderThickness = new Thickness(0.0),
			Background = (Brush)new SolidColorBrush(Colors.Transparent).GetAsFrozen(),
			CaretBrush = (Brush)new SolidColorBrush(Colors.Transparent).GetAsFrozen(),
			Foreground = (Brush)new SolidColorBrush(Colors.Transparent).GetAsFrozen(),
			SelectionBrush = new SolidColorBrush(Colors.Black),
			SelectionOpacity = 1.0,
			Margin = thickness,
			UseLayoutRounding = true,
			Tag = new TextSurface.TextItem("", penSize.Value, default(Point), penColor.Value)
		};
		TextBox textBox2 = textBox;
		// Added after the text box in the same grid, so it lies on top; IsHitTestVisible false
		// lets clicks pass through to the box underneath.
		TextBlock textBlock = new TextBlock
		{
			FontFamily = new FontFamily("Segoe UI"),
			FontWeight = FontWeights.SemiBold,
			Background = (Brush)new SolidColorBrush(Colors.Transparent).GetAsFrozen(),
			IsHitTestVisible = false,
			Margin = new Thickness(0.0),
			UseLayoutRounding = true
		};
		TextBlock measuringTB = textBlock;
		IDisposable disposable = ObservableModule.subscribe<PenSize>(new TextSurface.PenSizeLayoutUpdater(textBox2, measuringTB), penSize);
		// Every TextChanged on the box is handed to TextBoxSyncHandler together with this text
		// block.
		CommonExtensions.AddToObservable<TextChangedEventArgs>(RuntimeHelpers.CreateEvent<TextChangedEventHandler, TextChangedEventArgs>(new TextSurface.TextChangedAdder(textBox2), new TextSurface.TextChangedDetacher(textBox2), new TextSurface.TextChangedHandlerFactory()), new TextSurface.TextBoxSyncHandler(textBox2, measuringTB));
		disposable = ObservableModule.subscribe<RoutedEventArgs>(new TextSurface.FocusColorUpdater(penColor, textBox2, measuringTB), RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(new TextSurface.AttachSelectionChangedHandler(textBox2), new TextSurface.DetachSelectionChangedHandler(textBox2), new TextSurface.RoutedEventHandlerFactoryA()));
		TextSurface.CaratVisibilitySetter caratVisibilitySetter = new TextSurface.CaratVisibilitySetter(cursorAnimated);
		TextSurface.BoolPairConjunction boolPairConjunction = new TextSurface.BoolPairConjunction();
		BrushMode brushMode2 = BrushMode.Text;
		// Caret visibility comes from pairing "brush mode equals Text" with window focus via
		// combineLatest; both sources are BehaviorSubjects, so a first value arrives on
		// subscription. Example: mode Text, focus false gives the pair (true,false), which
		// BoolPairConjunction receives.
		disposable = ObservableModule.subscribe<bool>(caratVisibilitySetter, ObservableModule.map<Tuple<bool, bool>, bool>(boolPairConjunction, ObservableModule.combineLatest<bool, bool>(ObservableModule.map<BrushMode, bool>(new TextSurface.BrushModeEqualityPredicate(brushMode2), brushMode), windowHasFocus)));
		// Stops the box from keeping its own undo stack.
		textBox2.IsUndoEnabled = false;
		TextSurface.CaratAnimator caratAnimator = new TextSurface.CaratAnimator(penSize, cursorAnimated, textBox2);
		// Caret-animator signals: true for each event from the C-suffixed routed handler, false
		// for each pen-size push on subject and for each enterPresseds value.
		IObservable<bool> left = Observable.Merge<bool>(Observable.Merge<bool>(ObservableModule.map<RoutedEventArgs, bool>(new TextSurface.AlwaysTrueRoutedEventPredicateB(), RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(new TextSurface.AttachSelectionChangedHandlerC(textBox2), new TextSurface.DetachSelectionChangedHandlerC(textBox2), new TextSurface.RoutedEventHandlerFactoryE())), ObservableModule.map<PenSize, bool>(new TextSurface.AlwaysFalsePenSizePredicate(), subject)), ObservableModule.map<Unit, bool>(new TextSurface.AlwaysFalseUnitPredicate(), enterPresseds));
		// A fresh BehaviorSubject(false) merged in so the animator receives false as soon as it
		// subscribes.
		behaviorSubject = new BehaviorSubject<bool>(false);
		disposable = ObservableModule.subscribe<bool>(caratAnimator, Observable.Merge<bool>(left, behaviorSubject));
		// Editing grid; the TranslateTransform lets it be offset at render time without changing
		// layout.
		Grid grid = new Grid
		{
			RenderTransform = new TranslateTransform()
		};
		// Drag handle, hidden until MoveCircleVisibilityUpdater changes it on text changes.
		TextSurface.TextMoveCircle textMoveCircle = new TextSurface.TextMoveCircle
		{
			HorizontalAlignment = HorizontalAlignment.Left,
			VerticalAlignment = VerticalAlignment.Top,
			Cursor = System.Windows.Input.Cursors.Hand,
			Visibility = Visibility.Hidden
		};
		// Drag flag: true on the handle's MouseDown, false on the handle's MouseUp or on any
		// upper-canvas press reported through PreviewMouseDownAdder.
		BehaviorSubject<bool> subject2 = new BehaviorSubject<bool>(false);
		disposable = ObservableModule.subscribe<bool>(new TextSurface.BoolSubjectPusher(subject2), Observable.Merge<bool>(Observable.Merge<bool>(ObservableModule.map<MouseButtonEventArgs, bool>(new TextSurface.AlwaysTrueMouseButtonPredicate(), RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new TextSurface.AttachMoveCircleMouseDownHandler(textMoveCircle), new TextSurface.DetachMoveCircleMouseDownHandler(textMoveCircle), new TextSurface.MouseButtonHandlerFactory())), ObservableModule.map<MouseButtonEventArgs, bool>(new TextSurface.AlwaysFalseMouseButtonPredicate(), RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new TextSurface.MoveCircleMouseUpAttacher(textMoveCircle), new TextSurface.MoveCircleMouseUpDetacher(textMoveCircle), new TextSurface.MouseButtonHandlerFactory()))), ObservableModule.map<MouseButtonEventArgs, bool>(new TextSurface.AlwaysFalseMouseButtonPredicate(), RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new TextSurface.PreviewMouseDownAdder(canvas), new TextSurface.PreviewMouseDownRemover(canvas), new TextSurface.MouseButtonHandlerFactory()))));
		behaviorSubject = subject2;
		TextSurface.GridMoveAndTagUpdater gridMoveAndTagUpdater = new TextSurface.GridMoveAndTagUpdater(textBox2, grid);
		TextSurface.IsDraggingPredicate isDraggingPredicate = new TextSurface.IsDraggingPredicate(behaviorSubject);
		// Each press on the handle is projected, relative to the upper canvas and the editing
		// grid, into a point plus a pair of doubles captured at the start of the drag.
		IObservable<Tuple<Point, Tuple<double, double>>> source = ObservableModule.map<MouseButtonEventArgs, Tuple<Point, Tuple<double, double>>>(new TextSurface.MousePositionProjector(canvas, grid), RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new TextSurface.AttachMoveCircleMouseDownHandler(textMoveCircle), new TextSurface.DetachMoveCircleMouseDownHandler(textMoveCircle), new TextSurface.MouseButtonHandlerFactory()));
		// Pairs each mouse position on the upper canvas with the latest press snapshot and passes
		// the pair on only while the drag flag is true. combineLatest waits for at least one move
		// and one press before anything reaches GridMoveAndTagUpdater.
		disposable = ObservableModule.subscribe<Tuple<Point, Tuple<Point, Tuple<double, double>>>>(gridMoveAndTagUpdater, ObservableModule.filter<Tuple<Point, Tuple<Point, Tuple<double, double>>>>(isDraggingPredicate, ObservableModule.combineLatest<Point, Tuple<Point, Tuple<double, double>>>(ObservableModule.map<MouseEventArgs, Point>(new TextSurface.CommitCanvasMousePosition(canvas), RuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new TextSurface.PreviewCanvasMouseMoveSubscribe(canvas), new TextSurface.PreviewCanvasMouseMoveUnsubscribe(canvas), new TextSurface.MouseMoveHandlerFactory())), source)));
		// A separate subscription to the handle's MouseDown, given to MouseButtonHandledMarker.
		CommonExtensions.AddToObservable<MouseButtonEventArgs>(RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new TextSurface.AttachMoveCircleMouseDownHandler(textMoveCircle), new TextSurface.DetachMoveCircleMouseDownHandler(textMoveCircle), new TextSurface.MouseButtonHandlerFactory()), new TextSurface.MouseButtonHandledMarker());
		disposable = ObservableModule.subscribe<TextChangedEventArgs>(new TextSurface.MoveCircleVisibilityUpdater(textBox2, textMoveCircle), RuntimeHelpers.CreateEvent<TextChangedEventHandler, TextChangedEventArgs>(new TextSurface.TextChangedAdder(textBox2), new TextSurface.TextChangedDetacher(textBox2), new TextSurface.TextChangedHandlerFactory()));
		CommonExtensions.AddToObservable<DependencyPropertyChangedEventArgs>(RuntimeHelpers.CreateEvent<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(new TextSurface.FocusableChangedSubscribe(textBox2), new TextSurface.FocusableChangedUnsubscribe(textBox2), new TextSurface.PropertyChangedHandlerFactory()), new TextSurface.FocusTraceLogger(textBox2));
		// This handler also receives subject, which is how pen-size changes reach the caret stream
		// as false.
		disposable = ObservableModule.subscribe<PenSize>(new TextSurface.PenSizeChangedHandler(subject, textBox2, measuringTB, textMoveCircle), penSize);
		disposable = ObservableModule.subscribe<Color>(new TextSurface.ColorChangedHandler(textBox2, measuringTB, textMoveCircle), penColor);
		// Holds only the caret rectangle, layered above the text box and text block.
		Canvas panBorders = new Canvas
		{
			Opacity = 1.0
		};
		num = panBorders.Children.Add(cursorAnimated);
		// Hover flag over the editing grid: true on MouseEnter, false on MouseLeave, starting
		// false.
		subject2 = new BehaviorSubject<bool>(false);
		CommonExtensions.AddToObservable<MouseEventArgs>(RuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new TextSurface.MouseEnterSubscribe(grid), new TextSurface.MouseEnterUnsubscribe(grid), new TextSurface.MouseEventCallbackFactory()), new TextSurface.MouseEnterSetTrue(subject2));
		CommonExtensions.AddToObservable<MouseEventArgs>(RuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new TextSurface.MouseLeaveSubscribe(grid), new TextSurface.MouseLeaveUnsubscribe(grid), new TextSurface.MouseEventCallbackFactoryB()), new TextSurface.MouseLeaveSetFalse(subject2));
		behaviorSubject = subject2;
		TextSurface.CursorVisibilitySetter cursorVisibilitySetter = new TextSurface.CursorVisibilitySetter(oldCursor);
		TextSurface.TupleAndOperator tupleAndOperator = new TextSurface.TupleAndOperator();
		// Combines hover with the upper-canvas mouse-button flag through TupleAndNotOperator; the
		// result is then paired with "mode is Text" to drive the free-floating preview's
		// visibility.
		left = ObservableModule.map<Tuple<bool, bool>, bool>(new TextSurface.TupleAndNotOperator(), ObservableModule.combineLatest<bool, bool>(behaviorSubject, behaviorSubject2));
		brushMode2 = BrushMode.Text;
		disposable = ObservableModule.subscribe<bool>(cursorVisibilitySetter, ObservableModule.map<Tuple<bool, bool>, bool>(tupleAndOperator, ObservableModule.combineLatest<bool, bool>(ObservableModule.map<BrushMode, bool>(new TextSurface.BrushModeMatcher(brushMode2), brushMode), left)));
		// Child order sets stacking inside the grid: text box at the bottom, then text block,
		// caret canvas, and the move handle on top.
		num = grid.Children.Add(textBox2);
		num = grid.Children.Add(measuringTB);
		num = grid.Children.Add(panBorders);
		num = grid.Children.Add(textMoveCircle);
		// Packing into a tuple and unpacking again leaves both variables as they were.
		Tuple<Grid, TextBox> tuple = new Tuple<Grid, TextBox>(grid, textBox2);
		textBox2 = tuple.Item2;
		grid = tuple.Item1;
		// The upper canvas holds the editing grid and the mouse-following preview, with an I-beam
		// cursor shown over it.
		num = canvas.Children.Add(grid);
		num = canvas.Children.Add(oldCursor);
		canvas.Cursor = System.Windows.Input.Cursors.IBeam;
		CommonExtensions.AddToObservable<MouseEventArgs>(RuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new TextSurface.PreviewCanvasMouseMoveSubscribe(canvas), new TextSurface.PreviewCanvasMouseMoveUnsubscribe(canvas), new TextSurface.MouseEventCallbackFactoryC()), new TextSurface.CursorFollowsMouse(canvas, oldCursor));
		// measuringTB is rebound here: helpers built earlier keep the grid's text block, while
		// those built from here on get this invisible "T" block on the commit layer.
		textBlock = new TextBlock
		{
			IsHitTestVisible = false,
			Text = "T",
			Opacity = 0.0
		};
		measuringTB = textBlock;
		num = canvas2.Children.Add(measuringTB);
		// Merges erase positions, commit-layer press positions and commit-layer mouse moves that
		// pass IsLeftButtonPressed into a single point stream for CanvasPointerDownHandler.
		TextSurface.CanvasPointerDownHandler canvasPointerDownHandler = new TextSurface.CanvasPointerDownHandler(brushMode, addNewUndoState, canvas2, measuringTB);
		IEvent<MouseButtonEventHandler, MouseButtonEventArgs> changed4 = RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new TextSurface.CommitCanvasMouseButtonSubscribe(canvas2), new TextSurface.CommitMouseDownRemover(canvas2), new TextSurface.MouseButtonHandlerFactory());
		IObservable<Point> pointSource = Observable.Merge<Point>(eraseMousePos, ObservableModule.map<MouseButtonEventArgs, Point>(new TextSurface.CommitCanvasButtonPosition(canvas2), changed4));
		TextSurface.CommitCanvasMousePosition commitCanvasMousePosition = new TextSurface.CommitCanvasMousePosition(canvas2);
		IEvent<MouseEventHandler, MouseEventArgs> changed5 = RuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new TextSurface.CommitMouseMoveAdder(canvas2), new TextSurface.CommitMouseMoveRemover(canvas2), new TextSurface.MouseMoveHandlerFactory());
		disposable = ObservableModule.subscribe<Point>(canvasPointerDownHandler, Observable.Merge<Point>(pointSource, ObservableModule.map<MouseEventArgs, Point>(commitCanvasMousePosition, ObservableModule.filter<MouseEventArgs>(new TextSurface.IsLeftButtonPressed(), changed5))));
		// Adds each initial item to the commit layer in sequence order; the index returned by Add
		// is discarded. WPF's Add throws if an element already has a visual parent.
		FSharpFunc<UIElement, int> addToCanvas = new TextSurface.AddToElementCollection(canvas2.Children);
		SeqModule.Iterate<UIElement>(new TextSurface.InvokeAndDiscard(addToCanvas), initialTextItems);
		// Lazy view of the commit layer's children; it is materialized by ToArray in the next
		// call.
		IEnumerable<UIElement> commitChildren = SeqModule.Cast<UIElement>(canvas2.Children);
		FSharpFunc<UIElement, bool> predicate = new TextSurface.ElementEquals(measuringTB);
		// First undo snapshot: every commit-layer child except the "T" block. Example: three
		// initial items give an array of three elements.
		addNewUndoState.Invoke(SeqModule.ToArray<UIElement>(SeqModule.Filter<UIElement>(new TextSurface.NegatedElementPredicate(predicate), commitChildren)));
		// NegateBool lets only false focus values through, so this fires whenever the window loses
		// focus, and at once on subscription if focus is already false.
		disposable = ObservableModule.subscribe<bool>(new TextSurface.OnTextModeToggled(penColor, addNewUndoState, canvas2, textBox2, grid, measuringTB), ObservableModule.filter<bool>(new TextSurface.NegateBool(), windowHasFocus));
		// Bubbling MouseLeftButtonDown handler: presses that the text box or the move handle mark
		// handled do not reach it.
		CommonExtensions.AddToObservable<MouseButtonEventArgs>(RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new TextSurface.PreviewMouseDownAdder(canvas), new TextSurface.PreviewMouseDownRemover(canvas), new TextSurface.MouseButtonHandlerFactoryAlt()), new TextSurface.TextModeMouseDownHandler(brushMode, penSize, penColor, addNewUndoState, canvas, canvas2, enterPresseds, textBox2, grid, measuringTB));
		// A transparent, non-null background makes the whole canvas area hit-testable, not just
		// its children.
		canvas.Background = new SolidColorBrush(Colors.Transparent);
		// grid is rebound to the outer container; the editing grid stays inside the upper canvas.
		grid = new Grid();
		// Commit-layer hit-testing follows IsEraserMode and upper-canvas hit-testing follows "mode
		// is Text"; both are applied immediately from the brushMode subject's current value.
		disposable = ObservableModule.subscribe<bool>(new TextSurface.SetCommitHitTestVisible(canvas2), ObservableModule.map<BrushMode, bool>(new TextSurface.IsEraserMode(), brushMode));
		TextSurface.SetPreviewHitTestVisible setPreviewHitTestVisible = new TextSurface.SetPreviewHitTestVisible(canvas);
		brushMode2 = BrushMode.Text;
		disposable = ObservableModule.subscribe<bool>(setPreviewHitTestVisible, ObservableModule.map<BrushMode, bool>(new TextSurface.BrushModeEquals(brushMode2), brushMode));
		// Both returned functions close over the commit layer, and the reset also receives the "T"
		// block.
		FSharpFunc<Unit, Unit> item3 = new TextSurface.ResetCommitCanvas(canvas2, measuringTB);
		FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>> item4 = new TextSurface.TextItemsProvider(canvas2);
		// Each snapshot arriving on newUndoState goes to CommitCanvasRefresher together with the
		// commit layer and the "T" block.
		disposable = ObservableModule.subscribe<UIElement[]>(new TextSurface.CommitCanvasRefresher(canvas2, measuringTB), newUndoState);
		// Commit layer first and upper canvas second, so the upper canvas draws on top.
		num = grid.Children.Add(canvas2);
		num = grid.Children.Add(canvas);
		return new Tuple<Grid, FSharpFunc<Unit, Unit>, FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>>>(grid, item3, item4);
	}
}
