/*
 * Drives licence activation as a chain of F# async steps and also holds small function objects for
 * window events and observables. AttemptLicenceActivation delays an ActivationAttempt, which binds
 * the server call to ActivationResultHandler. The handler updates the shared currentLicence ref
 * and licencingStatus subject, then runs DeferredActivationResult to save settings. A
 * SuccessContinuation ends the chain with the result it started from. Each class stores its
 * captured values in public fields and does its work in Invoke, which returns null where F#
 * expects Unit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Ink;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static ViewModel.ViewModel;
using SecondaryScreen = System.Tuple<System.Windows.Window, int, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>;

public static partial class MainApp
{
    internal sealed partial class SecondaryScreenCloser : FSharpFunc<Unit, Unit>
    {
        /// <summary>
        /// Runs the SecondaryWindowHider on each screen currently held in lastSecondaryScreens,
        /// then resets the stroke history buffers; the null passed last is the F# unit argument.
        /// </summary>
        public override Unit Invoke(Unit unitValue)
        {
            // The list is read from the ref once, so a list swapped into lastSecondaryScreens
            // during iteration is not visited.
            FSharpList<SecondaryScreen> screens = lastSecondaryScreens.contents;
            ListModule.Iterate<SecondaryScreen>(new SecondaryWindowHider(), screens);
            ResetStrokeHistory(strokeHistory, strokeHistoryPlusHead, null);
            return null;
        }
    }

    /// <summary>
    /// A predicate that accepts every LicencingStatus case except NotLicenced, so a licenced status
    /// with any payload passes.
    /// </summary>
    [Serializable]
    internal sealed class LicencedFilter : FSharpFunc<LicencingStatus, bool>
    {
        internal LicencedFilter()
        {
        }

        public override bool Invoke(LicencingStatus status)
        {
            return !status.IsNotLicenced;
        }
    }

    /// <summary>
    /// Lets F# code push a bool into a BehaviorSubject as a plain function; subscribers get the
    /// value synchronously inside OnNext, and late subscribers still get the latest value.
    /// </summary>
    [Serializable]
    internal sealed class BoolSubjectForwarder : FSharpFunc<bool, Unit>
    {
        public BehaviorSubject<bool> subject;

        internal BoolSubjectForwarder(BehaviorSubject<bool> subject)
        {
            this.subject = subject;
        }

        public override Unit Invoke(bool value)
        {
            subject.OnNext(value);
            return null;
        }
    }

    /// <summary>
    /// Drops any stored licence and announces NotLicenced.
    /// </summary>
    [Serializable]
    internal sealed class LicenceResetter : FSharpFunc<Unit, Unit>
    {
        public BehaviorSubject<LicencingStatus> licencingStatus;
        public FSharpRef<FSharpOption<LicenceSettings>> currentLicence;

        internal LicenceResetter(BehaviorSubject<LicencingStatus> licencingStatus, FSharpRef<FSharpOption<LicenceSettings>> currentLicence)
        {
            this.licencingStatus = licencingStatus;
            this.currentLicence = currentLicence;
        }

        public override Unit Invoke(Unit unitValue)
        {
            // The ref is cleared before OnNext so that a subscriber reading currentLicence while
            // handling NotLicenced already sees None.
            currentLicence.contents = FSharpOption<LicenceSettings>.None;
            licencingStatus.OnNext(LicencingStatus.NotLicenced);
            return null;
        }
    }

    /// <summary>
    /// Completes an async step at once with the stored activationResult, without waiting on
    /// anything.
    /// </summary>
    [Serializable]
    internal sealed class SuccessContinuation : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        public ActivationResult activationResult;

        internal SuccessContinuation(ActivationResult activationResult)
        {
            this.activationResult = activationResult;
        }

        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> context)
        {
            return context.OnSuccess(activationResult);
        }
    }

    /// <summary>
    /// Runs the settings save and then yields the result; it is built inside Delay so the save
    /// happens only when the chain reaches this step, not when the step is constructed.
    /// </summary>
    [Serializable]
    internal sealed class DeferredActivationResult : FSharpFunc<Unit, FSharpAsync<ActivationResult>>
    {
        public ToolsViewModel viewModel;
        public Lang systemLang;
        public SettingsViewModel settingsVewModel;
        public FSharpRef<FSharpOption<LicenceSettings>> currentLicence;
        public ActivationResult activationResult;

        internal DeferredActivationResult(ToolsViewModel viewModel, Lang systemLang, SettingsViewModel settingsVewModel, FSharpRef<FSharpOption<LicenceSettings>> currentLicence, ActivationResult activationResult)
        {
            this.viewModel = viewModel;
            this.systemLang = systemLang;
            this.settingsVewModel = settingsVewModel;
            this.currentLicence = currentLicence;
            this.activationResult = activationResult;
        }

        public override FSharpAsync<ActivationResult> Invoke(Unit unitValue)
        {
            // The settings, with the licence as the result left it, are saved before the result is
            // handed on, so settings.json holds that licence before the caller sees the result.
            SaveSettings(viewModel, systemLang, settingsVewModel, currentLicence, null);
            // The original activation result is passed through unchanged, whatever the save did.
            return AsyncPrimitives.MakeAsync<ActivationResult>(new SuccessContinuation(activationResult));
        }
    }

    /// <summary>
    /// Ignores its unit argument and returns the async it was given, which lets an already-built
    /// computation serve as the second half of a Bind.
    /// </summary>
    [Serializable]
    internal sealed class ComputationProvider : FSharpFunc<Unit, FSharpAsync<ActivationResult>>
    {
        public FSharpAsync<ActivationResult> computation2;

        internal ComputationProvider(FSharpAsync<ActivationResult> computation2)
        {
            this.computation2 = computation2;
        }

        public override FSharpAsync<ActivationResult> Invoke(Unit unitValue)
        {
            return computation2;
        }
    }

    /// <summary>
    /// Runs computation1 to completion, then calls part2 and continues with the async it returns;
    /// cancellation and exceptions flow through AsyncPrimitives.Bind.
    /// </summary>
    [Serializable]
    internal sealed class SequentialActivation : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation1;
        public FSharpFunc<Unit, FSharpAsync<ActivationResult>> part2;

        internal SequentialActivation(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<ActivationResult>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> context)
        {
            return AsyncPrimitives.Bind<ActivationResult, Unit>(context, computation1, part2);
        }
    }

    /// <summary>
    /// Turns the server's answer into a state change on currentLicence and licencingStatus, then
    /// continues with a settings save that returns the same answer.
    /// </summary>
    [Serializable]
    internal sealed class ActivationResultHandler : FSharpFunc<ActivationResult, FSharpAsync<ActivationResult>>
    {
        public ToolsViewModel viewModel;
        public Lang systemLang;
        public SettingsViewModel settingsVewModel;
        public BehaviorSubject<LicencingStatus> licencingStatus;
        public FSharpRef<FSharpOption<LicenceSettings>> currentLicence;
        public Tuple<ushort, ushort, ushort, ushort, ushort, ushort> activationCode;

        internal ActivationResultHandler(ToolsViewModel viewModel, Lang systemLang, SettingsViewModel settingsVewModel, BehaviorSubject<LicencingStatus> licencingStatus, FSharpRef<FSharpOption<LicenceSettings>> currentLicence, Tuple<ushort, ushort, ushort, ushort, ushort, ushort> activationCode)
        {
            this.viewModel = viewModel;
            this.systemLang = systemLang;
            this.settingsVewModel = settingsVewModel;
            this.licencingStatus = licencingStatus;
            this.currentLicence = currentLicence;
            this.activationCode = activationCode;
        }

        public override FSharpAsync<ActivationResult> Invoke(ActivationResult activationResult)
        {
            FSharpAsync<Unit> statusUpdate;
            // Any value that is not a Failure is treated as Success below, so the cast there
            // assumes ActivationResult has just these two cases.
            if (activationResult is ActivationResult.Failure failure)
            {
                ActivationFailure reason = failure.Item;
                // Only failure cases with tag 2 or 3 withdraw the current licence and publish
                // NotLicenced; any other failure is only traced, and any licence stored earlier
                // stays in place.
                if (reason.Tag == 2 || reason.Tag == 3)
                {
                    currentLicence.contents = FSharpOption<LicenceSettings>.None;
                    licencingStatus.OnNext(LicencingStatus.NotLicenced);
                }
                else
                {
                    // The failure reason goes to the trace listeners and is not shown to the user
                    // here.
                    Trace.TraceInformation("activation fail: " + reason.ToString());
                }
                statusUpdate = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
            else
            {
                // The code the user typed and the licence details from the server are stored
                // together, so a saved settings file holds both.
                LicenceInfo licenceInfo = ((ActivationResult.Success)activationResult).Item;
                // currentLicence is set before the subject fires, so subscribers to NewLicenced
                // read the new licence from the ref.
                currentLicence.contents = FSharpOption<LicenceSettings>.Some(new LicenceSettings(activationCode, licenceInfo));
                licencingStatus.OnNext(LicencingStatus.NewLicenced(licenceInfo));
                statusUpdate = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

            // The settings save is delayed so that it runs after the licence ref and subject have
            // been updated above, and reads the new currentLicence value.
            FSharpAsync<ActivationResult> refresh = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ActivationResult>(new DeferredActivationResult(viewModel, systemLang, settingsVewModel, currentLicence, activationResult));
            FSharpFunc<Unit, FSharpAsync<ActivationResult>> next = new ComputationProvider(refresh);
            // The state change has already happened synchronously; statusUpdate is an empty step,
            // and the save runs after it, so the async chain always ends by returning the same
            // activationResult it received.
            return AsyncPrimitives.MakeAsync<ActivationResult>(new SequentialActivation(statusUpdate, next));
        }
    }

    /// <summary>
    /// Binds the server computation to the handler, passing the ActivationResult from the first
    /// into the second.
    /// </summary>
    [Serializable]
    internal sealed class BoundActivation : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        public FSharpAsync<ActivationResult> computation;
        public FSharpFunc<ActivationResult, FSharpAsync<ActivationResult>> binder;

        internal BoundActivation(FSharpAsync<ActivationResult> computation, FSharpFunc<ActivationResult, FSharpAsync<ActivationResult>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> context)
        {
            return AsyncPrimitives.Bind<ActivationResult, ActivationResult>(context, computation, binder);
        }
    }

    /// <summary>
    /// Builds the whole activation pipeline each time it is invoked, so every run of the outer
    /// Delay makes a fresh server request.
    /// </summary>
    [Serializable]
    internal sealed class ActivationAttempt : FSharpFunc<Unit, FSharpAsync<ActivationResult>>
    {
        public ToolsViewModel viewModel;
        public Lang systemLang;
        public SettingsViewModel settingsVewModel;
        public BehaviorSubject<LicencingStatus> licencingStatus;
        public FSharpRef<FSharpOption<LicenceSettings>> currentLicence;
        public Tuple<ushort, ushort, ushort, ushort, ushort, ushort> activationCode;

        internal ActivationAttempt(ToolsViewModel viewModel, Lang systemLang, SettingsViewModel settingsVewModel, BehaviorSubject<LicencingStatus> licencingStatus, FSharpRef<FSharpOption<LicenceSettings>> currentLicence, Tuple<ushort, ushort, ushort, ushort, ushort, ushort> activationCode)
        {
            this.viewModel = viewModel;
            this.systemLang = systemLang;
            this.settingsVewModel = settingsVewModel;
            this.licencingStatus = licencingStatus;
            this.currentLicence = currentLicence;
            this.activationCode = activationCode;
        }

        public override FSharpAsync<ActivationResult> Invoke(Unit unitValue)
        {
            // The six parts of the code are passed to Licensing.attemptActivation in tuple order,
            // Item1 through Item6.
            FSharpAsync<ActivationResult> attempt = Licensing.attemptActivation(activationCode.Item1, activationCode.Item2, activationCode.Item3, activationCode.Item4, activationCode.Item5, activationCode.Item6);
            // The handler captures the same activationCode, so the licence it stores always
            // matches the code that was sent.
            FSharpFunc<ActivationResult, FSharpAsync<ActivationResult>> handler = new ActivationResultHandler(viewModel, systemLang, settingsVewModel, licencingStatus, currentLicence, activationCode);
            return AsyncPrimitives.MakeAsync<ActivationResult>(new BoundActivation(attempt, handler));
        }
    }

    /// <summary>
    /// Captures the view models, language, subject and licence ref once, so callers need only
    /// supply a six-part activation code to start an attempt.
    /// </summary>
    [Serializable]
    internal sealed class ActivationCodeHandler : FSharpFunc<Tuple<ushort, ushort, ushort, ushort, ushort, ushort>, FSharpAsync<ActivationResult>>
    {
        public ToolsViewModel viewModel;
        public Lang systemLang;
        public SettingsViewModel settingsVewModel;
        public BehaviorSubject<LicencingStatus> licencingStatus;
        public FSharpRef<FSharpOption<LicenceSettings>> currentLicence;

        internal ActivationCodeHandler(ToolsViewModel viewModel, Lang systemLang, SettingsViewModel settingsVewModel, BehaviorSubject<LicencingStatus> licencingStatus, FSharpRef<FSharpOption<LicenceSettings>> currentLicence)
        {
            this.viewModel = viewModel;
            this.systemLang = systemLang;
            this.settingsVewModel = settingsVewModel;
            this.licencingStatus = licencingStatus;
            this.currentLicence = currentLicence;
        }

        public override FSharpAsync<ActivationResult> Invoke(Tuple<ushort, ushort, ushort, ushort, ushort, ushort> activationCode)
        {
            return AttemptLicenceActivation(viewModel, systemLang, settingsVewModel, licencingStatus, currentLicence, activationCode);
        }
    }

    /// <summary>
    /// Asks the licence server about the code, then sets currentLicence and licencingStatus from the
    /// answer (ActivationResultHandler) and saves the settings. Nothing runs until the async is
    /// started.
    /// </summary>
    internal static FSharpAsync<ActivationResult> AttemptLicenceActivation(ToolsViewModel viewModel, Lang systemLang, SettingsViewModel settingsVewModel, BehaviorSubject<LicencingStatus> licencingStatus, FSharpRef<FSharpOption<LicenceSettings>> currentLicence, Tuple<ushort, ushort, ushort, ushort, ushort, ushort> activationCode)
    {
        // Delay makes the returned async cold: nothing is sent and no state changes until it is
        // started, and starting it twice repeats the request and the save.
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<ActivationResult>(new ActivationAttempt(viewModel, systemLang, settingsVewModel, licencingStatus, currentLicence, activationCode));
    }

    /// <summary>
    /// Matches only the exact, case-sensitive argument "-a"; a null argument gives false.
    /// </summary>
    [Serializable]
    internal sealed class AutoFlagMatcher : FSharpFunc<string, bool>
    {
        internal AutoFlagMatcher()
        {
        }

        public override bool Invoke(string s)
        {
            // The static string.Equals compares ordinally and accepts null on either side without
            // throwing.
            return string.Equals(s, "-a");
        }
    }

    /// <summary>
    /// Adds a handler to the window's Loaded event; paired with LoadedEventUnsubscriber, it lets F#
    /// treat Loaded as an event source that can be subscribed and released.
    /// </summary>
    [Serializable]
    internal sealed class LoadedEventSubscriber : FSharpFunc<RoutedEventHandler, Unit>
    {
        public Window parentWindow;

        internal LoadedEventSubscriber(Window parentWindow)
        {
            this.parentWindow = parentWindow;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            parentWindow.Loaded += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Removes a handler from the window's Loaded event.
    /// </summary>
    [Serializable]
    internal sealed class LoadedEventUnsubscriber : FSharpFunc<RoutedEventHandler, Unit>
    {
        public Window parentWindow;

        internal LoadedEventUnsubscriber(Window parentWindow)
        {
            this.parentWindow = parentWindow;
        }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            // Removal only works when eventDelegate is the same delegate instance that was added
            // earlier.
            parentWindow.Loaded -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Holds a curried F# callback so that it can be exposed as an ordinary two-argument method for
    /// a RoutedEventHandler delegate.
    /// </summary>
    [Serializable]
    internal sealed class RoutedEventCallback2
    {
        public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

        public RoutedEventCallback2(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, RoutedEventArgs e)
        {
            // InvokeFast applies both arguments in one call when the callback supports it, instead
            // of first building a partial function for the sender.
            FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }

    /// <summary>
    /// Wraps a curried F# callback in a new RoutedEventHandler on each call; because each call
    /// yields a distinct delegate, the instance returned is the one to pass to
    /// LoadedEventUnsubscriber.
    /// </summary>
    [Serializable]
    internal sealed class RoutedEventHandlerFactory3 : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
        internal RoutedEventHandlerFactory3()
        {
        }

        public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
        {
            return new RoutedEventHandler(new RoutedEventCallback2(callback).Invoke);
        }
    }

    /// <summary>
    /// Publishes a LicencingStatus to the given subject, so F# code can feed status changes into
    /// the same BehaviorSubject that the activation steps above write to.
    /// </summary>
    [Serializable]
    internal sealed class LicencingStatusForwarder : FSharpFunc<LicencingStatus, Unit>
    {
        public BehaviorSubject<LicencingStatus> subject;

        internal LicencingStatusForwarder(BehaviorSubject<LicencingStatus> subject)
        {
            this.subject = subject;
        }

        public override Unit Invoke(LicencingStatus status)
        {
            subject.OnNext(status);
            return null;
        }
    }
}
