using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using ObservableModule = FSharp.Control.Reactive.ObservableModule;
#nullable disable

public static partial class InkWindow
{
	internal sealed partial class InitializeInkCanvasHandler : FSharpFunc<RoutedEventArgs, Unit>
	{
		/// <summary>
		/// Sets up the ink canvas once this handler runs: strokes, the DPI-driven transform, undo
		/// recording, pen and touch input, and the view-model settings. Returns null, which is F#'s
		/// unit.
		/// </summary>
		public override Unit Invoke(RoutedEventArgs args)
		{
			// The grid starts fully transparent, and nothing in this method makes it visible
			// again.
			window.rootGrid.Opacity = 0;
			// The canvas gets its own collection holding the initial strokes, so adding or
			// removing strokes on the canvas leaves initialInkStrokes' membership unchanged.
			window.inkCanvas.Strokes = new StrokeCollection(this.initialInkStrokes);
			IObservable<DpiScale> dpiScales;
			IObservable<DpiScale> dpiChanges = ObservableModule.map<DpiChangedEventArgs, DpiScale>(new DpiChangedScaleSelector(), RuntimeHelpers.CreateEvent<DpiChangedEventHandler, DpiChangedEventArgs>(new DpiChangedAddHandler(this.window), new DpiChangedRemoveHandler(this.window), new DpiChangedHandlerFactory()));
			// Seeded with the current DPI so dpiScales has a value before any DPI change arrives.
			// combineLatest emits nothing until every source has emitted once.
			BehaviorSubject<DpiScale> initialDpi = new BehaviorSubject<DpiScale>(VisualTreeHelper.GetDpi(this.window.rootGrid));
			dpiScales = Observable.Merge<DpiScale>(dpiChanges, initialDpi);
			// Fed by the window hook added at the end of this method. Each message passes through
			// UiScalePublisher into uiScale.
			Subject<Tuple<double, FSharpOption<_RECT>>> dpiMessages = new Subject<Tuple<double, FSharpOption<_RECT>>>();
			IDisposable subscription = ObservableModule.subscribe<Tuple<double, FSharpOption<_RECT>>>(new UiScalePublisher(this.uiScale), dpiMessages);
			IObservable<Tuple<double, Tuple<DpiScale, ScreenInfo>>> scaleInputs;
			IObservable<Tuple<DpiScale, ScreenInfo>> dpiAndScreen = ObservableModule.combineLatest<DpiScale, ScreenInfo>(dpiScales, this.screenInfo);
			// The ink transform updates only after uiScale, dpiScales and screenInfo have each
			// produced a value, and again whenever any of them changes. This method pushes a value
			// into uiScale further down, from the monitor DPI.
			scaleInputs = ObservableModule.combineLatest<double, Tuple<DpiScale, ScreenInfo>>(this.uiScale, dpiAndScreen);
			subscription = subscribeWith<Tuple<double, Tuple<DpiScale, ScreenInfo>>>(new InkTransformUpdater(window, this.inkTransform)).Invoke(scaleInputs);
			this.window.inkCanvas.Cursor = TextSurface.Cursors.Pencil;
			this.window.inkCanvas.UseCustomCursor = true;
			// With pressure not ignored, stylus pressure changes the drawn width along a stroke.
			this.window.inkCanvas.DefaultDrawingAttributes.IgnorePressure = false;
			InkCanvas canvas = this.window.inkCanvas;
			// Collected strokes, the routed event below and replaced strokes each record an undo
			// state. They share undoInProgress with the restore handler further down.
			CommonExtensions.AddToObservable<InkCanvasStrokeCollectedEventArgs>(RuntimeHelpers.CreateEvent<InkCanvasStrokeCollectedEventHandler, InkCanvasStrokeCollectedEventArgs>(new StrokeCollectedAddHandler(canvas), new StrokeCollectedRemoveHandler(canvas), new StrokeCollectedHandlerFactory()), new StrokeCollectedUndoHandler(addNewUndoState, window, undoInProgress));
			canvas = this.window.inkCanvas;
			CommonExtensions.AddToObservable<RoutedEventArgs>(RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(new RoutedAddHandler(canvas), new RoutedRemoveHandler(canvas), new RoutedEventHandlerBuilder()), new RoutedUndoHandler(addNewUndoState, window, undoInProgress));
			canvas = this.window.inkCanvas;
			CommonExtensions.AddToObservable<InkCanvasStrokesReplacedEventArgs>(RuntimeHelpers.CreateEvent<InkCanvasStrokesReplacedEventHandler, InkCanvasStrokesReplacedEventArgs>(new StrokesReplacedAddHandler(canvas), new StrokesReplacedRemoveHandler(canvas), new StrokesReplacedHandlerFactory()), new StrokesReplacedUndoHandler(addNewUndoState, window, undoInProgress));
			subscription = subscribeWith<Tuple<Stroke[], UIElement[]>>(new RestoreUndoState(window, undoInProgress, newTextUndoState)).Invoke(newUndoState);
			// Both maps are shared by the press, release and move observers below, so an entry
			// added on one event is seen by the others.
			Dictionary<Tuple<Type, int>, Stroke> activeStrokes = new Dictionary<Tuple<Type, int>, Stroke>();
			Dictionary<Tuple<Type, int>, Point> startPoints = new Dictionary<Tuple<Type, int>, Point>();
			PressHandler strokeStartObserver = new PressHandler(window, activeStrokes, startPoints);
			canvas = this.window.inkCanvas;
			IObservable<EventArgs> touchArgs;
			IObservable<TouchEventArgs> touchEvents = RuntimeHelpers.CreateEvent<EventHandler<TouchEventArgs>, TouchEventArgs>(new AddTouchDownHandler(canvas), new RemoveTouchDownHandler(canvas), new TouchDownHandlerFactory());
			touchArgs = ObservableModule.map<TouchEventArgs, EventArgs>(new TouchDownAsEventArgs(), touchEvents);
			canvas = this.window.inkCanvas;
			IObservable<StylusDownEventArgs> stylusDownEvents = RuntimeHelpers.CreateEvent<StylusDownEventHandler, StylusDownEventArgs>(new AddStylusDownHandler(canvas), new RemoveStylusDownHandler(canvas), new StylusDownHandlerFactory());
			// Stylus and touch presses are merged into one EventArgs stream, so one observer
			// handles both.
			subscription = ObservableModule.subscribe<EventArgs>(strokeStartObserver, Observable.Merge<EventArgs>(ObservableModule.map<StylusDownEventArgs, EventArgs>(new StylusDownAsEventArgs(), stylusDownEvents), touchArgs));
			ToolPressHandler eraseObserver = new ToolPressHandler(viewModel, activeStrokes);
			canvas = this.window.inkCanvas;
			touchEvents = RuntimeHelpers.CreateEvent<EventHandler<TouchEventArgs>, TouchEventArgs>(new AddTouchUpHandler(canvas), new RemoveTouchUpHandler(canvas), new TouchUpHandlerFactory());
			touchArgs = ObservableModule.map<TouchEventArgs, EventArgs>(new TouchUpAsEventArgs(), touchEvents);
			canvas = this.window.inkCanvas;
			IObservable<StylusEventArgs> stylusEvents = RuntimeHelpers.CreateEvent<StylusEventHandler, StylusEventArgs>(new AddStylusUpHandler(canvas), new RemoveStylusUpHandler(canvas), new StylusUpHandlerFactory());
			subscription = ObservableModule.subscribe<EventArgs>(eraseObserver, Observable.Merge<EventArgs>(ObservableModule.map<StylusEventArgs, EventArgs>(new StylusUpAsEventArgs(), stylusEvents), touchArgs));
			ReleaseHandler pointObserver = new ReleaseHandler(window, activeStrokes);
			canvas = this.window.inkCanvas;
			touchEvents = RuntimeHelpers.CreateEvent<EventHandler<TouchEventArgs>, TouchEventArgs>(new TouchMoveAddHandler(canvas), new TouchMoveRemoveHandler(canvas), new TouchMoveHandlerFactory());
			touchArgs = ObservableModule.map<TouchEventArgs, EventArgs>(new TouchEventArgsConverter(), touchEvents);
			canvas = this.window.inkCanvas;
			stylusEvents = RuntimeHelpers.CreateEvent<StylusEventHandler, StylusEventArgs>(new StylusMoveAddHandler(canvas), new StylusMoveRemoveHandler(canvas), new StylusMoveHandlerFactory());
			subscription = ObservableModule.subscribe<EventArgs>(pointObserver, Observable.Merge<EventArgs>(ObservableModule.map<StylusEventArgs, EventArgs>(new StylusEventArgsConverter(), stylusEvents), touchArgs));
			canvas = this.window.inkCanvas;
			CommonExtensions.AddToObservable<MouseButtonEventArgs>(RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new MouseAddHandler(canvas), new MouseRemoveHandler(canvas), new MouseDownHandlerFactory()), new MouseUpObserver(this.window, startPoints));
			canvas = this.window.inkCanvas;
			IObservable<MouseButtonEventArgs> mouseButtonEvents = RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new MouseLeaveAddHandler(canvas), new MouseLeaveRemoveHandler(canvas), new MouseLeaveHandlerFactory());
			CommonExtensions.AddToObservable<MouseButtonEventArgs>(mouseButtonEvents, new MouseButtonUnitInvoker(new PenStrokeCompletedForwarder(viewModel.PenStrokeCompleted)));
			// BehaviorSubject replays its current value on subscribe, so each of these applies the
			// present setting to the window at once, not only on the next change.
			BehaviorSubject<ViewModel.ViewModel.PenSize> penSize = this.viewModel.PenSize;
			subscription = subscribeWith<ViewModel.ViewModel.PenSize>(new PenSizeApplier(window)).Invoke(penSize);
			BehaviorSubject<ViewModel.ViewModel.Color> currentColor = this.viewModel.CurrentColor;
			subscription = subscribeWith<ViewModel.ViewModel.Color>(new ColorObserver(window)).Invoke(currentColor);
			BehaviorSubject<ViewModel.ViewModel.BrushMode> brushMode = this.viewModel.BrushMode;
			subscription = subscribeWith<ViewModel.ViewModel.BrushMode>(new BrushModeApplier(window)).Invoke(brushMode);
			BehaviorSubject<bool> inkVisible = this.viewModel.InkVisible;
			subscription = subscribeWith<bool>(new InkVisibilityApplier(window)).Invoke(inkVisible);
			double scale;
			IntPtr hwnd = new WindowInteropHelper(window).Handle;
			// Flag 0 is MONITOR_DEFAULTTONULL: no monitor is substituted if the window is on none.
			IntPtr monitor = MonitorFromWindow(hwnd, 0U);
			uint dpiX = 0;
			uint dpiY = 0;
			System.Drawing.Graphics graphics;
			IntPtr hdc;
			int logPixelsX, logPixelsY;
			// If the per-monitor call throws, the DPI of the screen device context is used
			// instead. The context is released before the graphics object is disposed.
			try {
				InkWindow.GetDpiForMonitor(monitor, 0, ref dpiX, ref dpiY);
			} catch (Exception) {
				graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
				hdc = graphics.GetHdc();
				logPixelsX = InkWindow.GetDeviceCaps(hdc, 88);
				logPixelsY = InkWindow.GetDeviceCaps(hdc, 90);
				graphics.ReleaseHdc(hdc);
				graphics.Dispose();
				dpiX = (uint) logPixelsX;
				dpiY = (uint) logPixelsY;
			}
			// 96 DPI is scale 1, so for example 144 DPI gives 1.5. Only the horizontal DPI is
			// used.
			scale = dpiX / (double) 96;
			this.uiScale.OnNext(scale);
			HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
			// Added after the first scale is pushed. From here on, window messages pass through
			// DpiChangeWndProc into dpiMessages.
			hwndSource.AddHook(new HwndSourceHook(new DpiChangeWndProc(dpiMessages).Invoke));
			BehaviorSubject<ViewModel.ViewModel.WhiteboardMode> whiteboardMode = this.viewModel.WhiteboardMode;
			subscription = subscribeWith<ViewModel.ViewModel.WhiteboardMode>(new WhiteboardBackgroundApplier(window)).Invoke(whiteboardMode);
			return null;
		}
	}

	/// <summary>
	/// The add half of the pair that CreateEvent uses to attach to the window's Activated event;
	/// the remove half follows.
	/// </summary>
	[Serializable]
	internal sealed class ActivatedAddHandler : FSharpFunc<EventHandler, Unit>
	{
		public InkWindow.InkOverlayWindow window;

		[DebuggerNonUserCode()]
		internal ActivatedAddHandler(InkWindow.InkOverlayWindow window)
		{
			this.window = window;
		}
		
		public override Unit Invoke(EventHandler eventDelegate)
		{
			this.window.Activated += eventDelegate;
			return null;
		}
	}

	[Serializable]
	internal sealed class ActivatedRemoveHandler : FSharpFunc<EventHandler, Unit>
	{
		public InkWindow.InkOverlayWindow window;

		[DebuggerNonUserCode()]
		internal ActivatedRemoveHandler(InkWindow.InkOverlayWindow window)
		{
			this.window = window;
		}
		
		public override Unit Invoke(EventHandler eventDelegate)
		{
			this.window.Activated -= eventDelegate;
			return null;
		}
	}

	[Serializable]
	internal sealed partial class DeactivatedHandlerBridge
	{
		/// <summary>
		/// A curried handler, applied first to the sender and then to the event args.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;
	}
}
