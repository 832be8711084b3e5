/*
 * Supplies the function objects and event adapters InkWindow uses to keep an ink overlay window in
 * step with display scale and to record stroke changes for undo. A DPI resetter uses reflection to
 * force a window's composition target back to a 1.0 scale. A stylus plug-in passes each pen down,
 * move and up to scaleStylusInput together with a UI scale subject, and a point scaler multiplies
 * point coordinates by a factor. Add/remove pairs and handler factories connect curried F#
 * callbacks to Loaded, DpiChanged, StrokeCollected, StrokeErased and StrokesReplaced. A transform
 * updater applies a scale and a chosen screen to the window, and both undo handlers feed the same
 * AddStrokesUndoState call.
 */
using System;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using Microsoft.FSharp.Core;

public static partial class InkWindow
{
    internal sealed partial class CompositionDpiResetter : FSharpFunc<EventArgs, Unit>
    {
        /// <summary>
        /// Requires the window to be attached to a PresentationSource, since FromVisual must yield
        /// a source whose CompositionTarget can be read. It also requires the object read through
        /// currentDPIScale to have a private instance field named dpiScale. That field is
        /// overwritten with 1.0 on both axes. The renderer is then notified, the world transform is
        /// rebuilt from the changed object, and the window settings are updated. The DPI value is
        /// changed before these three reflective calls, so each of them sees the 1.0 scale. Returns
        /// null, which is how F# represents Unit.
        /// </summary>
        public override Unit Invoke(EventArgs _arg1)
        {
            CompositionTarget compositionTarget = PresentationSource.FromVisual(window).CompositionTarget;
            // The same object is later passed to UpdateWorldTransform, so the modified instance is
            // the one the transform is rebuilt from, whether it is a reference type or a boxed
            // struct.
            object value = currentDPIScale.GetValue(compositionTarget);
            Type type = value.GetType();
            FieldInfo field = type.GetField("dpiScale", BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(value, new DpiScale(1.0, 1.0));
            // Each reflective call gets its arguments as an object array: one boolean true here,
            // the modified scale object next, and none for the last.
            object obj = NotifyRendererOfDpiChange.Invoke(compositionTarget, new object[1] { true });
            obj = UpdateWorldTransform.Invoke(compositionTarget, new object[1] { value });
            obj = UpdateWindowSettings.Invoke(compositionTarget, new object[0]);
            return null;
        }
    }

    /// <summary>
    /// Writes a scaled copy of a stylus point into a target collection at a given index. Deriving
    /// from the two-argument optimized closure lets it be called with index and point together
    /// rather than one argument at a time.
    /// </summary>
    [Serializable]
    internal sealed class StylusPointScaler : OptimizedClosures.FSharpFunc<int, StylusPoint, Unit>
    {
        /// <summary>
        /// Target collection. The index passed to Invoke must lie within its bounds, or the
        /// StylusPointCollection indexer throws.
        /// </summary>
        public StylusPointCollection newStylusPoints;

        /// <summary>
        /// Factor applied equally to X and Y. A value of 1.0 leaves coordinates unchanged.
        /// </summary>
        public double scale;

        [DebuggerNonUserCode]
        internal StylusPointScaler(StylusPointCollection newStylusPoints, double scale)
        {
            this.newStylusPoints = newStylusPoints;
            this.scale = scale;
        }

        /// <summary>
        /// StylusPoint is a struct, so the copy keeps pressure and any other properties of p while
        /// only X and Y change. For example, a scale of 1.5 turns a point at (100, 40) into (150,
        /// 60) stored at index i.
        /// </summary>
        public override Unit Invoke(int i, StylusPoint p)
        {
            StylusPoint stylusPoint = p;
            stylusPoint.X = p.X * scale;
            stylusPoint.Y = p.Y * scale;
            newStylusPoints[i] = stylusPoint;
            return null;
        }
    }

    /// <summary>
    /// Hooks into WPF's stylus plug-in pipeline, where these overrides are called on the pen thread
    /// rather than the UI thread. The base handler runs first in each override, and then
    /// scaleStylusInput receives the raw input.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilerGenerated]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class UiScaleStylusPlugIn : StylusPlugIn
    {
        /// <summary>
        /// Holds the current UI scale. A BehaviorSubject always keeps its latest value, so one is
        /// available from the first pen event onward.
        /// </summary>
        public BehaviorSubject<double> uiScale;

        protected override void OnStylusDown(RawStylusInput rawInput)
        {
            base.OnStylusDown(rawInput);
            InkWindow.scaleStylusInput(uiScale, rawInput);
        }

        protected override void OnStylusMove(RawStylusInput rawInput)
        {
            base.OnStylusMove(rawInput);
            InkWindow.scaleStylusInput(uiScale, rawInput);
        }

        protected override void OnStylusUp(RawStylusInput rawInput)
        {
            base.OnStylusUp(rawInput);
            InkWindow.scaleStylusInput(uiScale, rawInput);
        }
    }

    /// <summary>
    /// Attaches a given delegate to the window's Loaded event. It pairs with LoadedUnsubscriber,
    /// which removes it.
    /// </summary>
    [Serializable]
    internal sealed class LoadedSubscriber : FSharpFunc<RoutedEventHandler, Unit>
    {
        public InkWindow.InkOverlayWindow window;

        [DebuggerNonUserCode]
        internal LoadedSubscriber(InkWindow.InkOverlayWindow window)
        {
            this.window = window;
        }

        /// <summary>
        /// Subscribing the same delegate twice makes the handler run twice per Loaded event.
        /// </summary>
        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            window.Loaded += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Detaches a delegate from Loaded. Removal only takes effect for a delegate equal to one that
    /// was added, meaning the same target and method.
    /// </summary>
    [Serializable]
    internal sealed class LoadedUnsubscriber : FSharpFunc<RoutedEventHandler, Unit>
    {
        public InkWindow.InkOverlayWindow window;

        [DebuggerNonUserCode]
        internal LoadedUnsubscriber(InkWindow.InkOverlayWindow window)
        {
            this.window = window;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            window.Loaded -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Lets a curried F# callback taking sender and RoutedEventArgs serve as the target of a
    /// RoutedEventHandler delegate.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilerGenerated]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class RoutedEventAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

        public RoutedEventAdapter(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        /// <summary>
        /// InvokeFast applies both arguments in one call when the callback is a two-argument
        /// optimized closure; otherwise it applies them one at a time.
        /// </summary>
        internal void Invoke(object delegateArg0, RoutedEventArgs delegateArg1)
        {
            FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(callback, delegateArg0, delegateArg1);
        }
    }

    [Serializable]
    internal sealed class RoutedEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
        [DebuggerNonUserCode]
        internal RoutedEventHandlerFactory()
        {
        }

        /// <summary>
        /// Each call builds a new adapter, so two calls with the same callback give delegates with
        /// different targets that do not compare equal. To unsubscribe later, keep the delegate
        /// returned here.
        /// </summary>
        public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            return new RoutedEventHandler(new InkWindow.RoutedEventAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// Reduces a DpiChanged event to its new DPI, discarding the old one.
    /// </summary>
    [Serializable]
    internal sealed class DpiChangedScaleSelector : FSharpFunc<DpiChangedEventArgs, DpiScale>
    {
        [DebuggerNonUserCode]
        internal DpiChangedScaleSelector()
        {
        }

        public override DpiScale Invoke(DpiChangedEventArgs args)
        {
            return args.NewDpi;
        }
    }

    /// <summary>
    /// Attaches a delegate to the window's DpiChanged event. It pairs with DpiChangedRemoveHandler.
    /// </summary>
    [Serializable]
    internal sealed class DpiChangedAddHandler : FSharpFunc<DpiChangedEventHandler, Unit>
    {
        public InkWindow.InkOverlayWindow window;

        [DebuggerNonUserCode]
        internal DpiChangedAddHandler(InkWindow.InkOverlayWindow window)
        {
            this.window = window;
        }

        public override Unit Invoke(DpiChangedEventHandler eventDelegate)
        {
            window.DpiChanged += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Detaches a delegate from DpiChanged. It only has an effect for a delegate equal to one
    /// previously added.
    /// </summary>
    [Serializable]
    internal sealed class DpiChangedRemoveHandler : FSharpFunc<DpiChangedEventHandler, Unit>
    {
        public InkWindow.InkOverlayWindow window;

        [DebuggerNonUserCode]
        internal DpiChangedRemoveHandler(InkWindow.InkOverlayWindow window)
        {
            this.window = window;
        }

        public override Unit Invoke(DpiChangedEventHandler eventDelegate)
        {
            window.DpiChanged -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Gives a curried sender-and-args F# callback the shape of a DpiChangedEventHandler.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilerGenerated]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class DpiChangedEventAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<DpiChangedEventArgs, Unit>> callback;

        public DpiChangedEventAdapter(FSharpFunc<object, FSharpFunc<DpiChangedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object delegateArg0, DpiChangedEventArgs delegateArg1)
        {
            FSharpFunc<object, DpiChangedEventArgs>.InvokeFast<Unit>(callback, delegateArg0, delegateArg1);
        }
    }

    /// <summary>
    /// Wraps each callback in its own DpiChangedEventAdapter. The returned delegate is the one that
    /// must be used for removal.
    /// </summary>
    [Serializable]
    internal sealed class DpiChangedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<DpiChangedEventArgs, Unit>>, DpiChangedEventHandler>
    {
        [DebuggerNonUserCode]
        internal DpiChangedHandlerFactory()
        {
        }

        public override DpiChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<DpiChangedEventArgs, Unit>> callback)
        {
            return new DpiChangedEventHandler(new InkWindow.DpiChangedEventAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// Pushes the scale part of a (scale, optional rectangle) pair into the UI scale subject. The
    /// rectangle is ignored, so two pairs with the same scale and different rectangles publish the
    /// same value.
    /// </summary>
    [Serializable]
    internal sealed class UiScalePublisher : FSharpFunc<Tuple<double, FSharpOption<_RECT>>, Unit>
    {
        public BehaviorSubject<double> uiScale;

        [DebuggerNonUserCode]
        internal UiScalePublisher(BehaviorSubject<double> uiScale)
        {
            this.uiScale = uiScale;
        }

        public override Unit Invoke(Tuple<double, FSharpOption<_RECT>> tupledArg)
        {
            // BehaviorSubject replays this value to later subscribers and holds it as its current
            // value.
            uiScale.OnNext(tupledArg.Item1);
            return null;
        }
    }

    /// <summary>
    /// Wraps a double-to-string function from an F# format, so the formatted result can be produced
    /// with one more argument.
    /// </summary>
    [Serializable]
    internal sealed class ScaleFormatter : FSharpFunc<double, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, string> scaleFormat;

        [DebuggerNonUserCode]
        internal ScaleFormatter(FSharpFunc<double, string> scaleFormat)
        {
            this.scaleFormat = scaleFormat;
        }

        public override string Invoke(double value)
        {
            return scaleFormat.Invoke(value);
        }
    }

    /// <summary>
    /// Partially applies a format that expects a string then a double. It takes the string, and the
    /// returned ScaleFormatter then takes the double.
    /// </summary>
    [Serializable]
    internal sealed class FormatTemplateBuilder : FSharpFunc<string, FSharpFunc<double, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<double, string>> formatTemplate;

        [DebuggerNonUserCode]
        internal FormatTemplateBuilder(FSharpFunc<string, FSharpFunc<double, string>> formatTemplate)
        {
            this.formatTemplate = formatTemplate;
        }

        public override FSharpFunc<double, string> Invoke(string text)
        {
            FSharpFunc<double, string> scaleFormat = formatTemplate.Invoke(text);
            return new InkWindow.ScaleFormatter(scaleFormat);
        }
    }

    [Serializable]
    internal sealed class InkTransformUpdater : FSharpFunc<Tuple<double, Tuple<DpiScale, ScreenInfo>>, Unit>
    {
        public InkWindow.InkOverlayWindow window;

        public ScaleTransform inkTransform;

        [DebuggerNonUserCode]
        internal InkTransformUpdater(InkWindow.InkOverlayWindow window, ScaleTransform inkTransform)
        {
            this.window = window;
            this.inkTransform = inkTransform;
        }

        /// <summary>
        /// Ignores the DpiScale in the tuple and uses only the scale and the screen. The ink
        /// transform gets the same factor on both axes. The root grid stays at opacity 0 while the
        /// title and bounds are changed and returns to 1 afterwards.
        /// </summary>
        public override Unit Invoke(Tuple<double, Tuple<DpiScale, ScreenInfo>> tupledArg)
        {
            double scale = tupledArg.Item1;
            Tuple<DpiScale, ScreenInfo> dpiAndScreen = tupledArg.Item2;
            ScreenInfo screenInfo = dpiAndScreen.Item2;
            inkTransform.ScaleX = scale;
            inkTransform.ScaleY = scale;
            window.rootGrid.Opacity = 0.0;
            // Only the Secondary case reads item2. Any other value is cast to Primary and reads
            // item.
            System.Windows.Forms.Screen screen = ((!(screenInfo is ScreenInfo.Secondary)) ? ((ScreenInfo.Primary)screenInfo).item : ((ScreenInfo.Secondary)screenInfo).item2);
            window.Title = screen.DeviceName;
            // The format puts the device name and the scale on lines split by a carriage return,
            // with the scale rounded to two decimals. For example, a scale of 1.3333 shows as "UI
            // Scale: 1.33".
            window.titleTextBlock.Text = FSharpFunc<string, double>.InvokeFast<string>(new InkWindow.FormatTemplateBuilder(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<double, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<double, string>>, Unit, string, string, Tuple<string, double>>("Device Name: %s\rUI Scale: %.2f"))), screen.DeviceName, scale);
            // Rectangle is a struct, so each read of Bounds yields a fresh copy. The window takes
            // its left, top, width and height from the screen's bounds.
            System.Drawing.Rectangle bounds = screen.Bounds;
            window.Left = bounds.X;
            bounds = screen.Bounds;
            window.Top = bounds.Y;
            bounds = screen.Bounds;
            window.Width = bounds.Width;
            bounds = screen.Bounds;
            window.Height = bounds.Height;
            window.rootGrid.Opacity = 1.0;
            // Rect is a struct, so the copy must be changed and assigned back or the geometry
            // stays as it was. Only its size follows the window, and its X and Y are kept.
            Rect rect = window.captureGrayGeometry.Rect;
            rect.Width = window.Width;
            rect.Height = window.Height;
            window.captureGrayGeometry.Rect = rect;
            return null;
        }
    }

    /// <summary>
    /// Attaches a delegate to the ink canvas's StrokeCollected event. It pairs with
    /// StrokeCollectedRemoveHandler.
    /// </summary>
    [Serializable]
    internal sealed class StrokeCollectedAddHandler : FSharpFunc<InkCanvasStrokeCollectedEventHandler, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InkCanvas eventTarget;

        [DebuggerNonUserCode]
        internal StrokeCollectedAddHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(InkCanvasStrokeCollectedEventHandler eventDelegate)
        {
            eventTarget.StrokeCollected += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Detaches a StrokeCollected delegate. Only a delegate equal to the one added is removed.
    /// </summary>
    [Serializable]
    internal sealed class StrokeCollectedRemoveHandler : FSharpFunc<InkCanvasStrokeCollectedEventHandler, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InkCanvas eventTarget;

        [DebuggerNonUserCode]
        internal StrokeCollectedRemoveHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(InkCanvasStrokeCollectedEventHandler eventDelegate)
        {
            eventTarget.StrokeCollected -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Lets a curried sender-and-args F# callback serve as an InkCanvasStrokeCollectedEventHandler.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilerGenerated]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class StrokeCollectedEventAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<InkCanvasStrokeCollectedEventArgs, Unit>> callback;

        public StrokeCollectedEventAdapter(FSharpFunc<object, FSharpFunc<InkCanvasStrokeCollectedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object delegateArg0, InkCanvasStrokeCollectedEventArgs delegateArg1)
        {
            FSharpFunc<object, InkCanvasStrokeCollectedEventArgs>.InvokeFast<Unit>(callback, delegateArg0, delegateArg1);
        }
    }

    [Serializable]
    internal sealed class StrokeCollectedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<InkCanvasStrokeCollectedEventArgs, Unit>>, InkCanvasStrokeCollectedEventHandler>
    {
        [DebuggerNonUserCode]
        internal StrokeCollectedHandlerFactory()
        {
        }

        /// <summary>
        /// A new adapter is created on every call, so keep the returned delegate to detach it.
        /// </summary>
        public override InkCanvasStrokeCollectedEventHandler Invoke(FSharpFunc<object, FSharpFunc<InkCanvasStrokeCollectedEventArgs, Unit>> callback)
        {
            return new InkCanvasStrokeCollectedEventHandler(new InkWindow.StrokeCollectedEventAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// Records an undo state whenever a stroke is collected. The event arguments are not used.
    /// </summary>
    [Serializable]
    internal sealed class StrokeCollectedUndoHandler : FSharpFunc<InkCanvasStrokeCollectedEventArgs, Unit>
    {
        public FSharpFunc<InkWindow.UndoState, Unit> addNewUndoState;

        public InkWindow.InkOverlayWindow window;

        /// <summary>
        /// Shared mutable flag. Because FSharpRef is a reference cell, every holder of this same
        /// cell sees changes made by AddStrokesUndoState or by other code.
        /// </summary>
        public FSharpRef<bool> undoInProgress;

        [DebuggerNonUserCode]
        internal StrokeCollectedUndoHandler(FSharpFunc<InkWindow.UndoState, Unit> addNewUndoState, InkWindow.InkOverlayWindow window, FSharpRef<bool> undoInProgress)
        {
            this.addNewUndoState = addNewUndoState;
            this.window = window;
            this.undoInProgress = undoInProgress;
        }

        public override Unit Invoke(InkCanvasStrokeCollectedEventArgs x)
        {
            // Passes the undo callback, the window and the shared flag, with null as the final
            // argument. RoutedUndoHandler makes the same call.
            InkWindow.AddStrokesUndoState(addNewUndoState, window, undoInProgress, null);
            return null;
        }
    }

    /// <summary>
    /// Despite its name, it attaches the delegate to the ink canvas's StrokeErased event, which
    /// uses a plain RoutedEventHandler.
    /// </summary>
    [Serializable]
    internal sealed class RoutedAddHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InkCanvas eventTarget;

        [DebuggerNonUserCode]
        internal RoutedAddHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            eventTarget.StrokeErased += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Detaches a delegate from StrokeErased. It pairs with RoutedAddHandler.
    /// </summary>
    [Serializable]
    internal sealed class RoutedRemoveHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InkCanvas eventTarget;

        [DebuggerNonUserCode]
        internal RoutedRemoveHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            eventTarget.StrokeErased -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Lets a curried sender-and-args F# callback be the target of a RoutedEventHandler for
    /// StrokeErased.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilerGenerated]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class RoutedEventArgsAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

        public RoutedEventArgsAdapter(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object delegateArg0, RoutedEventArgs delegateArg1)
        {
            FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(callback, delegateArg0, delegateArg1);
        }
    }

    [Serializable]
    internal sealed class RoutedEventHandlerBuilder : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
        [DebuggerNonUserCode]
        internal RoutedEventHandlerBuilder()
        {
        }

        /// <summary>
        /// Builds a fresh RoutedEventArgsAdapter per call. Equality of the returned delegates
        /// therefore depends on the adapter instance, not on the callback.
        /// </summary>
        public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            return new RoutedEventHandler(new InkWindow.RoutedEventArgsAdapter(callback).Invoke);
        }
    }

    /// <summary>
    /// Records an undo state when a stroke is erased. It calls the same AddStrokesUndoState as the
    /// collected-stroke handler, so both kinds of change enter one undo history.
    /// </summary>
    [Serializable]
    internal sealed class RoutedUndoHandler : FSharpFunc<RoutedEventArgs, Unit>
    {
        public FSharpFunc<InkWindow.UndoState, Unit> addNewUndoState;

        public InkWindow.InkOverlayWindow window;

        public FSharpRef<bool> undoInProgress;

        [DebuggerNonUserCode]
        internal RoutedUndoHandler(FSharpFunc<InkWindow.UndoState, Unit> addNewUndoState, InkWindow.InkOverlayWindow window, FSharpRef<bool> undoInProgress)
        {
            this.addNewUndoState = addNewUndoState;
            this.window = window;
            this.undoInProgress = undoInProgress;
        }

        public override Unit Invoke(RoutedEventArgs x)
        {
            InkWindow.AddStrokesUndoState(addNewUndoState, window, undoInProgress, null);
            return null;
        }
    }

    /// <summary>
    /// Attaches a delegate to the ink canvas's StrokesReplaced event. It pairs with
    /// StrokesReplacedRemoveHandler.
    /// </summary>
    [Serializable]
    internal sealed class StrokesReplacedAddHandler : FSharpFunc<InkCanvasStrokesReplacedEventHandler, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InkCanvas eventTarget;

        [DebuggerNonUserCode]
        internal StrokesReplacedAddHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(InkCanvasStrokesReplacedEventHandler eventDelegate)
        {
            eventTarget.StrokesReplaced += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Detaches a StrokesReplaced delegate. Only a delegate equal to one that was added is removed.
    /// </summary>
    [Serializable]
    internal sealed class StrokesReplacedRemoveHandler : FSharpFunc<InkCanvasStrokesReplacedEventHandler, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public InkCanvas eventTarget;

        [DebuggerNonUserCode]
        internal StrokesReplacedRemoveHandler(InkCanvas eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(InkCanvasStrokesReplacedEventHandler eventDelegate)
        {
            eventTarget.StrokesReplaced -= eventDelegate;
            return null;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilerGenerated]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed partial class StrokesReplacedEventAdapter
    {
        /// <summary>
        /// Curried callback that receives the sender and then the StrokesReplaced arguments.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<InkCanvasStrokesReplacedEventArgs, Unit>> callback;

        /// <summary>
        /// Stores the callback without checking it. A null callback is only noticed when it is
        /// invoked.
        /// </summary>
        public StrokesReplacedEventAdapter(FSharpFunc<object, FSharpFunc<InkCanvasStrokesReplacedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }
    }
}
