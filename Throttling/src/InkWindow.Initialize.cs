using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
#nullable disable

public static partial class InkWindow
{
	internal sealed partial class InitializeInkCanvasHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs, global::Microsoft.FSharp.Core.Unit>
	{
		public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.RoutedEventArgs args)
		{
			window.rootGrid.Opacity = 0;
			window.inkCanvas.Strokes = new global::System.Windows.Ink.StrokeCollection((global::System.Collections.Generic.IEnumerable<global::System.Windows.Ink.Stroke>) this.initialInkStrokes);
			global::System.IObservable<global::System.Windows.DpiScale> dpiScales;
			global::System.IObservable<global::System.Windows.DpiScale> dpiChanges = global::FSharp.Control.Reactive.ObservableModule.map<global::System.Windows.DpiChangedEventArgs, global::System.Windows.DpiScale>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.DpiChangedEventArgs, global::System.Windows.DpiScale>) new InkWindow.DpiChangedScaleSelector(), (global::System.IObservable<global::System.Windows.DpiChangedEventArgs>) global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.Windows.DpiChangedEventHandler, global::System.Windows.DpiChangedEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.DpiChangedEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.DpiChangedAddHandler(this.window), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.DpiChangedEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.DpiChangedRemoveHandler(this.window), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.DpiChangedEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.Windows.DpiChangedEventHandler>) new InkWindow.DpiChangedHandlerFactory()));
			global::System.Reactive.Subjects.BehaviorSubject<global::System.Windows.DpiScale> initialDpi = new global::System.Reactive.Subjects.BehaviorSubject<global::System.Windows.DpiScale>(global::System.Windows.Media.VisualTreeHelper.GetDpi((global::System.Windows.Media.Visual) this.window.rootGrid));
			dpiScales = global::System.Reactive.Linq.Observable.Merge<global::System.Windows.DpiScale>(dpiChanges, (global::System.IObservable<global::System.Windows.DpiScale>) initialDpi);
			global::System.Reactive.Subjects.Subject<global::System.Tuple<double, global::Microsoft.FSharp.Core.FSharpOption<InkWindow._RECT>>> dpiMessages = new global::System.Reactive.Subjects.Subject<global::System.Tuple<double, global::Microsoft.FSharp.Core.FSharpOption<InkWindow._RECT>>>();
			global::System.IDisposable subscription = global::FSharp.Control.Reactive.ObservableModule.subscribe<global::System.Tuple<double, global::Microsoft.FSharp.Core.FSharpOption<InkWindow._RECT>>>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<double, global::Microsoft.FSharp.Core.FSharpOption<InkWindow._RECT>>, global::Microsoft.FSharp.Core.Unit>) new InkWindow.UiScalePublisher(this.uiScale), (global::System.IObservable<global::System.Tuple<double, global::Microsoft.FSharp.Core.FSharpOption<InkWindow._RECT>>>) dpiMessages);
			global::System.IObservable<global::System.Tuple<double, global::System.Tuple<global::System.Windows.DpiScale, InkWindow.ScreenInfo>>> scaleInputs;
			global::System.IObservable<global::System.Tuple<global::System.Windows.DpiScale, InkWindow.ScreenInfo>> dpiAndScreen = global::FSharp.Control.Reactive.ObservableModule.combineLatest<global::System.Windows.DpiScale, InkWindow.ScreenInfo>(dpiScales, this.screenInfo);
			scaleInputs = global::FSharp.Control.Reactive.ObservableModule.combineLatest<double, global::System.Tuple<global::System.Windows.DpiScale, InkWindow.ScreenInfo>>((global::System.IObservable<double>) this.uiScale, dpiAndScreen);
			subscription = InkWindow.subscribeWith<global::System.Tuple<double, global::System.Tuple<global::System.Windows.DpiScale, InkWindow.ScreenInfo>>>(new InkWindow.InkTransformUpdater(window, this.inkTransform)).Invoke(scaleInputs);
			((global::System.Windows.FrameworkElement) this.window.inkCanvas).Cursor = global::TextSurface.Cursors.Pencil;
			this.window.inkCanvas.UseCustomCursor = true;
			this.window.inkCanvas.DefaultDrawingAttributes.IgnorePressure = false;
			global::System.Windows.Controls.InkCanvas canvas = this.window.inkCanvas;
			global::Microsoft.FSharp.Control.CommonExtensions.AddToObservable<global::System.Windows.Controls.InkCanvasStrokeCollectedEventArgs>((global::System.IObservable<global::System.Windows.Controls.InkCanvasStrokeCollectedEventArgs>) global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.Windows.Controls.InkCanvasStrokeCollectedEventHandler, global::System.Windows.Controls.InkCanvasStrokeCollectedEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.InkCanvasStrokeCollectedEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.StrokeCollectedAddHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.InkCanvasStrokeCollectedEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.StrokeCollectedRemoveHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.InkCanvasStrokeCollectedEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.Windows.Controls.InkCanvasStrokeCollectedEventHandler>) new InkWindow.StrokeCollectedHandlerFactory()), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.InkCanvasStrokeCollectedEventArgs, global::Microsoft.FSharp.Core.Unit>) new InkWindow.StrokeCollectedUndoHandler(addNewUndoState, window, undoInProgress));
			canvas = this.window.inkCanvas;
			global::Microsoft.FSharp.Control.CommonExtensions.AddToObservable<global::System.Windows.RoutedEventArgs>((global::System.IObservable<global::System.Windows.RoutedEventArgs>) global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.Windows.RoutedEventHandler, global::System.Windows.RoutedEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.RoutedAddHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.RoutedRemoveHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.Windows.RoutedEventHandler>) new InkWindow.RoutedEventHandlerBuilder()), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs, global::Microsoft.FSharp.Core.Unit>) new InkWindow.RoutedUndoHandler(addNewUndoState, window, undoInProgress));
			canvas = this.window.inkCanvas;
			global::Microsoft.FSharp.Control.CommonExtensions.AddToObservable<global::System.Windows.Controls.InkCanvasStrokesReplacedEventArgs>((global::System.IObservable<global::System.Windows.Controls.InkCanvasStrokesReplacedEventArgs>) global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.Windows.Controls.InkCanvasStrokesReplacedEventHandler, global::System.Windows.Controls.InkCanvasStrokesReplacedEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.InkCanvasStrokesReplacedEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.StrokesReplacedAddHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.InkCanvasStrokesReplacedEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.StrokesReplacedRemoveHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.InkCanvasStrokesReplacedEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.Windows.Controls.InkCanvasStrokesReplacedEventHandler>) new InkWindow.StrokesReplacedHandlerFactory()), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.InkCanvasStrokesReplacedEventArgs, global::Microsoft.FSharp.Core.Unit>) new InkWindow.StrokesReplacedUndoHandler(addNewUndoState, window, undoInProgress));
			subscription = InkWindow.subscribeWith<global::System.Tuple<global::System.Windows.Ink.Stroke[], global::System.Windows.UIElement[]>>(new InkWindow.RestoreUndoState(window, undoInProgress, newTextUndoState)).Invoke(newUndoState);
			global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.Type, int>, global::System.Windows.Ink.Stroke> activeStrokes = new global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.Type, int>, global::System.Windows.Ink.Stroke>();
			global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.Type, int>, global::System.Windows.Point> startPoints = new global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.Type, int>, global::System.Windows.Point>();
			InkWindow.PressHandler strokeStartObserver = new InkWindow.PressHandler(window, activeStrokes, startPoints);
			canvas = this.window.inkCanvas;
			global::System.IObservable<global::System.EventArgs> touchArgs;
			global::System.IObservable<global::System.Windows.Input.TouchEventArgs> touchEvents = global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>, global::System.Windows.Input.TouchEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>, global::Microsoft.FSharp.Core.Unit>) new InkWindow.AddTouchDownHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>, global::Microsoft.FSharp.Core.Unit>) new InkWindow.RemoveTouchDownHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.TouchEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>>) new InkWindow.TouchDownHandlerFactory());
			touchArgs = global::FSharp.Control.Reactive.ObservableModule.map<global::System.Windows.Input.TouchEventArgs, global::System.EventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.TouchEventArgs, global::System.EventArgs>) new InkWindow.TouchDownAsEventArgs(), (global::System.IObservable<global::System.Windows.Input.TouchEventArgs>) touchEvents);
			canvas = this.window.inkCanvas;
			global::System.IObservable<global::System.Windows.Input.StylusDownEventArgs> stylusDownEvents = global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.Windows.Input.StylusDownEventHandler, global::System.Windows.Input.StylusDownEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusDownEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.AddStylusDownHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusDownEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.RemoveStylusDownHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusDownEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.Windows.Input.StylusDownEventHandler>) new InkWindow.StylusDownHandlerFactory());
			subscription = global::FSharp.Control.Reactive.ObservableModule.subscribe<global::System.EventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>) strokeStartObserver, global::System.Reactive.Linq.Observable.Merge<global::System.EventArgs>(global::FSharp.Control.Reactive.ObservableModule.map<global::System.Windows.Input.StylusDownEventArgs, global::System.EventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusDownEventArgs, global::System.EventArgs>) new InkWindow.StylusDownAsEventArgs(), (global::System.IObservable<global::System.Windows.Input.StylusDownEventArgs>) stylusDownEvents), touchArgs));
			InkWindow.ToolPressHandler eraseObserver = new InkWindow.ToolPressHandler(viewModel, activeStrokes);
			canvas = this.window.inkCanvas;
			touchEvents = global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>, global::System.Windows.Input.TouchEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>, global::Microsoft.FSharp.Core.Unit>) new InkWindow.AddTouchUpHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>, global::Microsoft.FSharp.Core.Unit>) new InkWindow.RemoveTouchUpHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.TouchEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>>) new InkWindow.TouchUpHandlerFactory());
			touchArgs = global::FSharp.Control.Reactive.ObservableModule.map<global::System.Windows.Input.TouchEventArgs, global::System.EventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.TouchEventArgs, global::System.EventArgs>) new InkWindow.TouchUpAsEventArgs(), (global::System.IObservable<global::System.Windows.Input.TouchEventArgs>) touchEvents);
			canvas = this.window.inkCanvas;
			global::System.IObservable<global::System.Windows.Input.StylusEventArgs> stylusEvents = global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.Windows.Input.StylusEventHandler, global::System.Windows.Input.StylusEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.AddStylusUpHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.RemoveStylusUpHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.Windows.Input.StylusEventHandler>) new InkWindow.StylusUpHandlerFactory());
			subscription = global::FSharp.Control.Reactive.ObservableModule.subscribe<global::System.EventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>) eraseObserver, global::System.Reactive.Linq.Observable.Merge<global::System.EventArgs>(global::FSharp.Control.Reactive.ObservableModule.map<global::System.Windows.Input.StylusEventArgs, global::System.EventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusEventArgs, global::System.EventArgs>) new InkWindow.StylusUpAsEventArgs(), (global::System.IObservable<global::System.Windows.Input.StylusEventArgs>) stylusEvents), touchArgs));
			InkWindow.ReleaseHandler pointObserver = new InkWindow.ReleaseHandler(window, activeStrokes);
			canvas = this.window.inkCanvas;
			touchEvents = global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>, global::System.Windows.Input.TouchEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>, global::Microsoft.FSharp.Core.Unit>) new InkWindow.TouchMoveAddHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>, global::Microsoft.FSharp.Core.Unit>) new InkWindow.TouchMoveRemoveHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.TouchEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.EventHandler<global::System.Windows.Input.TouchEventArgs>>) new InkWindow.TouchMoveHandlerFactory());
			touchArgs = global::FSharp.Control.Reactive.ObservableModule.map<global::System.Windows.Input.TouchEventArgs, global::System.EventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.TouchEventArgs, global::System.EventArgs>) new InkWindow.TouchEventArgsConverter(), (global::System.IObservable<global::System.Windows.Input.TouchEventArgs>) touchEvents);
			canvas = this.window.inkCanvas;
			stylusEvents = global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.Windows.Input.StylusEventHandler, global::System.Windows.Input.StylusEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.StylusMoveAddHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.StylusMoveRemoveHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.Windows.Input.StylusEventHandler>) new InkWindow.StylusMoveHandlerFactory());
			subscription = global::FSharp.Control.Reactive.ObservableModule.subscribe<global::System.EventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>) pointObserver, global::System.Reactive.Linq.Observable.Merge<global::System.EventArgs>(global::FSharp.Control.Reactive.ObservableModule.map<global::System.Windows.Input.StylusEventArgs, global::System.EventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.StylusEventArgs, global::System.EventArgs>) new InkWindow.StylusEventArgsConverter(), (global::System.IObservable<global::System.Windows.Input.StylusEventArgs>) stylusEvents), touchArgs));
			canvas = this.window.inkCanvas;
			global::Microsoft.FSharp.Control.CommonExtensions.AddToObservable<global::System.Windows.Input.MouseButtonEventArgs>((global::System.IObservable<global::System.Windows.Input.MouseButtonEventArgs>) global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.Windows.Input.MouseButtonEventHandler, global::System.Windows.Input.MouseButtonEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.MouseButtonEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.MouseAddHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.MouseButtonEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.MouseRemoveHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.MouseButtonEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.Windows.Input.MouseButtonEventHandler>) new InkWindow.MouseDownHandlerFactory()), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.MouseButtonEventArgs, global::Microsoft.FSharp.Core.Unit>) new InkWindow.MouseUpObserver(this.window, startPoints));
			canvas = this.window.inkCanvas;
			global::System.IObservable<global::System.Windows.Input.MouseButtonEventArgs> mouseButtonEvents = global::Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<global::System.Windows.Input.MouseButtonEventHandler, global::System.Windows.Input.MouseButtonEventArgs>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.MouseButtonEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.MouseLeaveAddHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.MouseButtonEventHandler, global::Microsoft.FSharp.Core.Unit>) new InkWindow.MouseLeaveRemoveHandler(canvas), (global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.MouseButtonEventArgs, global::Microsoft.FSharp.Core.Unit>>, global::System.Windows.Input.MouseButtonEventHandler>) new InkWindow.MouseLeaveHandlerFactory());
			global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit> strokeCompleted;
			global::System.Reactive.Subjects.Subject<global::Microsoft.FSharp.Core.Unit> penStrokeCompleted = viewModel.PenStrokeCompleted;
			strokeCompleted = new InkWindow.PenStrokeCompletedForwarder(penStrokeCompleted);
			global::Microsoft.FSharp.Control.CommonExtensions.AddToObservable<global::System.Windows.Input.MouseButtonEventArgs>(mouseButtonEvents, (global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Input.MouseButtonEventArgs, global::Microsoft.FSharp.Core.Unit>) new InkWindow.MouseButtonUnitInvoker(strokeCompleted));
			global::System.Reactive.Subjects.BehaviorSubject<global::ViewModel.ViewModel.PenSize> penSize = this.viewModel.PenSize;
			global::Microsoft.FSharp.Core.FSharpFunc<global::ViewModel.ViewModel.PenSize, global::Microsoft.FSharp.Core.Unit> applyPenSize = new InkWindow.PenSizeApplier(window);
			subscription = InkWindow.subscribeWith<global::ViewModel.ViewModel.PenSize>(applyPenSize).Invoke((global::System.IObservable<global::ViewModel.ViewModel.PenSize>) penSize);
			global::System.Reactive.Subjects.BehaviorSubject<global::ViewModel.ViewModel.Color> currentColor = this.viewModel.CurrentColor;
			global::Microsoft.FSharp.Core.FSharpFunc<global::ViewModel.ViewModel.Color, global::Microsoft.FSharp.Core.Unit> applyColor = new InkWindow.ColorObserver(window);
			subscription = InkWindow.subscribeWith<global::ViewModel.ViewModel.Color>(applyColor).Invoke((global::System.IObservable<global::ViewModel.ViewModel.Color>) currentColor);
			global::System.Reactive.Subjects.BehaviorSubject<global::ViewModel.ViewModel.BrushMode> brushMode = this.viewModel.BrushMode;
			global::Microsoft.FSharp.Core.FSharpFunc<global::ViewModel.ViewModel.BrushMode, global::Microsoft.FSharp.Core.Unit> applyBrushMode = new InkWindow.BrushModeApplier(window);
			subscription = InkWindow.subscribeWith<global::ViewModel.ViewModel.BrushMode>(applyBrushMode).Invoke((global::System.IObservable<global::ViewModel.ViewModel.BrushMode>) brushMode);
			global::System.Reactive.Subjects.BehaviorSubject<bool> inkVisible = this.viewModel.InkVisible;
			global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit> applyInkVisible = new InkWindow.InkVisibilityApplier(window);
			subscription = InkWindow.subscribeWith<bool>(applyInkVisible).Invoke((global::System.IObservable<bool>) inkVisible);
			double scale;
			global::System.IntPtr hwnd = new global::System.Windows.Interop.WindowInteropHelper((global::System.Windows.Window) window).Handle;
			global::System.IntPtr monitor = InkWindow.MonitorFromWindow(hwnd, 0U);
			uint dpiX = 0;
			uint dpiY = 0;
			global::System.Drawing.Graphics graphics;
			global::System.IntPtr hdc;
			int logPixelsX, logPixelsY;
			try {
				InkWindow.GetDpiForMonitor(monitor, 0, ref dpiX, ref dpiY);
			} catch (global::System.Exception) {
				graphics = global::System.Drawing.Graphics.FromHwnd(global::System.IntPtr.Zero);
				hdc = graphics.GetHdc();
				logPixelsX = InkWindow.GetDeviceCaps(hdc, 88);
				logPixelsY = InkWindow.GetDeviceCaps(hdc, 90);
				graphics.ReleaseHdc(hdc);
				graphics.Dispose();
				dpiX = (uint) logPixelsX;
				dpiY = (uint) logPixelsY;
			}
			scale = dpiX / (double) 96;
			((global::System.Reactive.Subjects.SubjectBase<double>) this.uiScale).OnNext(scale);
			global::System.Windows.Interop.HwndSource hwndSource = global::System.Windows.Interop.HwndSource.FromHwnd(new global::System.Windows.Interop.WindowInteropHelper((global::System.Windows.Window) window).Handle);
			hwndSource.AddHook(new global::System.Windows.Interop.HwndSourceHook(new InkWindow.DpiChangeWndProc(dpiMessages).Invoke));
			global::System.Reactive.Subjects.BehaviorSubject<global::ViewModel.ViewModel.WhiteboardMode> whiteboardMode = this.viewModel.WhiteboardMode;
			global::Microsoft.FSharp.Core.FSharpFunc<global::ViewModel.ViewModel.WhiteboardMode, global::Microsoft.FSharp.Core.Unit> applyWhiteboardMode = new InkWindow.WhiteboardBackgroundApplier(window);
			subscription = InkWindow.subscribeWith<global::ViewModel.ViewModel.WhiteboardMode>(applyWhiteboardMode).Invoke((global::System.IObservable<global::ViewModel.ViewModel.WhiteboardMode>) whiteboardMode);
			return null;
		}
	}

	[global::System.Serializable]
	internal sealed class ActivatedAddHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler, global::Microsoft.FSharp.Core.Unit>
	{
		public InkWindow.InkOverlayWindow window;

		[global::System.Diagnostics.DebuggerNonUserCode()]
		internal ActivatedAddHandler(InkWindow.InkOverlayWindow window)
		{
			this.window = window;
		}
		
		public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.EventHandler eventDelegate)
		{
			this.window.Activated += eventDelegate;
			return null;
		}
	}

	[global::System.Serializable]
	internal sealed class ActivatedRemoveHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler, global::Microsoft.FSharp.Core.Unit>
	{
		public InkWindow.InkOverlayWindow window;

		[global::System.Diagnostics.DebuggerNonUserCode()]
		internal ActivatedRemoveHandler(InkWindow.InkOverlayWindow window)
		{
			this.window = window;
		}
		
		public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.EventHandler eventDelegate)
		{
			this.window.Activated -= eventDelegate;
			return null;
		}
	}

	[global::System.Serializable]
	internal sealed partial class DeactivatedHandlerBridge
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<object, global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs, global::Microsoft.FSharp.Core.Unit>> callback;
	}
}
