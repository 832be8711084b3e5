using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using FSharp.Control.Reactive;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.Win32;
using static ViewModel.ViewModel;

public static partial class InkWindow
{
    /// <summary>
    /// Turns a curried F# key callback into a WPF KeyEventHandler. Each call wraps the callback in
    /// a new bridge object, so two calls give two different delegates. Code that detaches a handler
    /// must therefore pass the same delegate instance it attached.
    /// </summary>
    internal sealed class KeyHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<KeyEventArgs, Unit>>, KeyEventHandler>
    {
        internal KeyHandlerFactory()
        {
        }

        public override KeyEventHandler Invoke(FSharpFunc<object, FSharpFunc<KeyEventArgs, Unit>> callback)
        {
            return new KeyEventHandler(new KeyEventHandlerBridge(callback).Invoke);
        }
    }

    /// <summary>
    /// Pushes true only for keys accepted by isShiftKey; all other keys leave the subject untouched.
    /// </summary>
    internal sealed class KeyPressedSignal : FSharpFunc<KeyEventArgs, Unit>
    {
        /// <summary>
        /// Shared with KeyReleasedSignal when both are built on one subject, so the subject's
        /// current value is whichever of the two ran last.
        /// </summary>
        public BehaviorSubject<bool> BoolSubject;

        internal KeyPressedSignal(BehaviorSubject<bool> bs)
        {
            this.BoolSubject = bs;
        }

        public override Unit Invoke(KeyEventArgs args)
        {
            if (isShiftKey(args.Key))
            {
                BoolSubject.OnNext(true);
            }
            return null;
        }
    }

    /// <summary>
    /// Used as the add half of an add/remove pair. The remove half is KeyUpDetacher, which works on
    /// the same window.
    /// </summary>
    internal sealed class KeyUpAttacher : FSharpFunc<KeyEventHandler, Unit>
    {
        public InkOverlayWindow window;

        internal KeyUpAttacher(InkOverlayWindow window)
        {
            this.window = window;
        }

        public override Unit Invoke(KeyEventHandler eventDelegate)
        {
            // KeyUp is a routed event, so this registers the handler on the window itself; the
            // handler also sees key-ups that bubble up from child elements.
            window.KeyUp += eventDelegate;
            return null;
        }
    }

    internal sealed class KeyUpDetacher : FSharpFunc<KeyEventHandler, Unit>
    {
        public InkOverlayWindow window;

        internal KeyUpDetacher(InkOverlayWindow window)
        {
            this.window = window;
        }

        public override Unit Invoke(KeyEventHandler eventDelegate)
        {
            // This removes a handler only if it is the same delegate instance that was added.
            // Passing a delegate that was never attached does nothing.
            window.KeyUp -= eventDelegate;
            return null;
        }
    }

    internal sealed class KeyEventForwarder
    {
        public FSharpFunc<object, FSharpFunc<KeyEventArgs, Unit>> callback;

        public KeyEventForwarder(FSharpFunc<object, FSharpFunc<KeyEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, KeyEventArgs args)
        {
            // InvokeFast applies both curried arguments in one call, which avoids building the
            // partial closure for sender. The Unit result is thrown away, because a WPF handler
            // returns void.
            FSharpFunc<object, KeyEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    /// <summary>
    /// Works like KeyHandlerFactory, but wraps the callback in a KeyEventForwarder. Each call again
    /// gives a new delegate.
    /// </summary>
    internal sealed class KeyEventForwarderFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<KeyEventArgs, Unit>>, KeyEventHandler>
    {
        internal KeyEventForwarderFactory()
        {
        }

        public override KeyEventHandler Invoke(FSharpFunc<object, FSharpFunc<KeyEventArgs, Unit>> callback)
        {
            return new KeyEventHandler(new KeyEventForwarder(callback).Invoke);
        }
    }

    /// <summary>
    /// Counterpart of KeyPressedSignal: the same isShiftKey filter, but pushes false, so the subject holds
    /// whether a matching key is currently down.
    /// </summary>
    internal sealed class KeyReleasedSignal : FSharpFunc<KeyEventArgs, Unit>
    {
        public BehaviorSubject<bool> BoolSubject;

        internal KeyReleasedSignal(BehaviorSubject<bool> bs)
        {
            this.BoolSubject = bs;
        }

        public override Unit Invoke(KeyEventArgs args)
        {
            if (isShiftKey(args.Key))
            {
                BoolSubject.OnNext(false);
            }
            return null;
        }
    }

    /// <summary>
    /// Keeps a one-step history of brush modes in two refs that are shared by reference with
    /// ScreenshotRequestHandler and BrushModeRestorer.
    /// </summary>
    internal sealed class BrushModeTracker : FSharpFunc<BrushMode, Unit>
    {
        public FSharpRef<BrushMode> previousBrushMode;
        public FSharpRef<BrushMode> curBrushMode;

        internal BrushModeTracker(FSharpRef<BrushMode> previousBrushMode, FSharpRef<BrushMode> curBrushMode)
        {
            this.previousBrushMode = previousBrushMode;
            this.curBrushMode = curBrushMode;
        }

        public override Unit Invoke(BrushMode brushMode)
        {
            // The current value must be copied before it is overwritten. For example, if the mode
            // was Cursor and the new mode arrives, previous becomes Cursor and current becomes the
            // new mode. If the two lines were swapped, previous would equal the new mode. If the
            // same mode arrives twice, previous and current end up equal.
            previousBrushMode.Value = curBrushMode.Value;
            curBrushMode.Value = brushMode;
            return null;
        }
    }

    internal sealed class ScreenshotRequestHandler : FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit>
    {
        public ToolsViewModel viewModel;
        public FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit> takeScreenshot;
        public InkOverlayWindow window;
        /// <summary>
        /// This is read when Invoke runs, not when the handler is built. It therefore sees whatever
        /// BrushModeTracker stored last.
        /// </summary>
        public FSharpRef<BrushMode> previousBrushMode;

        internal ScreenshotRequestHandler(ToolsViewModel viewModel, FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit> takeScreenshot, InkOverlayWindow window, FSharpRef<BrushMode> previousBrushMode)
        {
            this.viewModel = viewModel;
            this.takeScreenshot = takeScreenshot;
            this.window = window;
            this.previousBrushMode = previousBrushMode;
        }

        public override Unit Invoke(Tuple<FSharpOption<Rect>, bool> args)
        {
            FSharpOption<Rect> newPos = args.Item1;
            bool pressCtrl = args.Item2;

            // A previous Screenshot mode is swapped for Cursor, so finishing a screenshot never
            // drops the user back into taking one.
            BrushMode newPreviousBrushMode = previousBrushMode.Value.IsScreenshot
                ? BrushMode.Cursor
                : previousBrushMode.Value;

            // The mode is pushed to the view model before the screenshot is taken. Subscribers to
            // BrushMode react first, and then the capture runs.
            viewModel.BrushMode.OnNext(newPreviousBrushMode);

            //Calculate and add offsets from current window to make it absolute
            FSharpOption<Rect> shouldBeginScreenshot;
            // An F# None option is represented as null, so a missing region is passed on as None
            // and is not offset.
            if (newPos == null)
            {
                shouldBeginScreenshot = null;
            }
            else
            {
                // Rect is a struct, so x is a copy, and changing it leaves newPos untouched. For
                // example, a region at (10,20) in a window at Left 100 and Top 50 becomes
                // (110,70). Width and Height are kept as they are.
                Rect x = newPos.Value;
                x.X = x.X + window.Left;
                x.Y = x.Y + window.Top;
                shouldBeginScreenshot = FSharpOption<Rect>.Some(x);
            }

            //Take screenshot
            return takeScreenshot.Invoke(new Tuple<FSharpOption<Rect>, bool>(shouldBeginScreenshot, pressCtrl));
        }
    }

    internal sealed class BrushModeRestorer : FSharpFunc<Unit, Unit>
    {
        public ToolsViewModel viewModel;
        public FSharpRef<BrushMode> previousBrushMode;

        internal BrushModeRestorer(ToolsViewModel viewModel, FSharpRef<BrushMode> previousBrushMode)
        {
            this.viewModel = viewModel;
            this.previousBrushMode = previousBrushMode;
        }

        /// <summary>
        /// The Unit argument is ignored. The mode that gets restored is whatever previousBrushMode
        /// holds at the moment of the call.
        /// </summary>
        public override Unit Invoke(Unit unit)
        {
            viewModel.BrushMode.OnNext(previousBrushMode.Value);
            return null;
        }
    }

    internal sealed class TraceLogger : FSharpFunc<string, Unit>
    {
        internal TraceLogger()
        {
        }

        public override Unit Invoke(string message)
        {
            // The message goes to the listeners configured for System.Diagnostics.Trace. With no
            // listeners it has no visible effect.
            Trace.TraceInformation(message);
            return null;
        }
    }

    internal sealed class BoolToStringAdapter : FSharpFunc<bool, string>
    {
        public FSharpFunc<bool, string> Inner;

        internal BoolToStringAdapter(FSharpFunc<bool, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(bool value)
        {
            // Passes the value straight to the wrapped function, so the result and any exception
            // are exactly those of Inner.
            return Inner.Invoke(value);
        }
    }

    internal sealed class StrokesProvider : FSharpFunc<Unit, IEnumerable<Stroke>>
    {
        public InkOverlayWindow window;

        internal StrokesProvider(InkOverlayWindow window)
        {
            this.window = window;
        }

        public override IEnumerable<Stroke> Invoke(Unit unit)
        {
            // Seq.cast is lazy, so the stroke collection is read only when the result is
            // enumerated. Strokes added between this call and enumeration are included.
            return SeqModule.Cast<Stroke>(window.inkCanvas.Strokes);
        }
    }

    internal sealed class BoolSubjectPusher : FSharpFunc<bool, Unit>
    {
        public BehaviorSubject<bool> BoolSubject;

        internal BoolSubjectPusher(BehaviorSubject<bool> bs)
        {
            this.BoolSubject = bs;
        }

        public override Unit Invoke(bool value)
        {
            // Because the target is a BehaviorSubject, the latest value is also replayed to anyone
            // who subscribes later.
            BoolSubject.OnNext(value);
            return null;
        }
    }

    internal sealed class DragNotEndedPredicate : FSharpFunc<Tuple<Point, Point, MouseUtils.DragState>, bool>
    {
        internal DragNotEndedPredicate()
        {
        }

        public override bool Invoke(Tuple<Point, Point, MouseUtils.DragState> args)
        {
            // Only the drag state is checked; both points are ignored. This returns true for every
            // state except End.
            return !args.Item3.IsEnd;
        }
    }

    internal sealed class ThrottledSignalTrigger : FSharpFunc<object, Unit>
    {
        internal ThrottledSignalTrigger()
        {
        }

        /// <summary>
        /// The event payload is dropped; only the fact that the display changed is passed on to
        /// resolutionChanged.
        /// </summary>
        public override Unit Invoke(object x)
        {
            // Null is the F# unit value. Subscribers get one notice per burst of display changes
            // that passes the throttle.
            InkWindow.resolutionChanged.OnNext(null);
            return null;
        }
    }

    internal sealed class DisplaySettingsSubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal DisplaySettingsSubscriber()
        {
        }

        public override Unit Invoke(EventHandler eventDelegate)
        {
            // DisplaySettingsChanged is a static event, so the registered delegate stays
            // referenced until DisplaySettingsUnsubscriber removes the same instance.
            SystemEvents.DisplaySettingsChanged += eventDelegate;
            return null;
        }
    }

    internal sealed class DisplaySettingsUnsubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal DisplaySettingsUnsubscriber()
        {
        }

        public override Unit Invoke(EventHandler eventDelegate)
        {
            SystemEvents.DisplaySettingsChanged -= eventDelegate;
            return null;
        }
    }

    internal sealed class EventHandlerForwarder
    {
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

        public EventHandlerForwarder(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, EventArgs args)
        {
            // Applies both curried arguments in one call and discards the Unit result, in the same
            // way as KeyEventForwarder.
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    internal sealed class EventHandlerForwarderFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
    {
        internal EventHandlerForwarderFactory()
        {
        }

        public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            return new EventHandler(new EventHandlerForwarder(callback).Invoke);
        }
    }
}

namespace Throttling
{
    internal static class DisplayChangeMonitor
    {
        internal static readonly BehaviorSubject<Unit> loadAndResChange;
        internal static readonly BehaviorSubject<Unit> resolutionChanged;
        internal static readonly IDisposable ThrottledSubscription;
        internal static int PendingCount;

        static DisplayChangeMonitor()
        {
            // The subject starts out holding unit. A BehaviorSubject replays that value, so every
            // subscriber gets one notice as soon as it subscribes, before any display change
            // happens.
            resolutionChanged = new BehaviorSubject<Unit>(null);

            // CreateEvent builds an observable from the add, remove and delegate-factory
            // functions. Each subscription creates a forwarding delegate and attaches it to
            // DisplaySettingsChanged. Disposing that subscription detaches the same delegate.
            IObservable<object> displaySettingsChanged = RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(
                new InkWindow.DisplaySettingsSubscriber(),
                new InkWindow.DisplaySettingsUnsubscriber(),
                new InkWindow.EventHandlerForwarderFactory());

            // Throttle passes on an event only after one second with no further event. For
            // example, changes at 0, 0.4 and 0.7 seconds give a single notice at about 1.7
            // seconds. The notice runs on an Rx scheduler thread, not on the thread that raised
            // the system event. Storing the subscription in this field keeps the display-change
            // handler attached for as long as the subscription is not disposed.
            ThrottledSubscription = ObservableModule.subscribe<object>(
                new InkWindow.ThrottledSignalTrigger(),
                Observable.Throttle(displaySettingsChanged, TimeSpan.FromSeconds(1)));

            // loadAndResChange is the same subject the throttled trigger pushes to, so subscribers to
            // it receive the throttled notices.
            loadAndResChange = InkWindow.resolutionChanged;
        }
    }
}
