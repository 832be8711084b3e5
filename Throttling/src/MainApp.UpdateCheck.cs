/*
 * Checks an online XML feed for a newer or still-valid build, builds the tools window with a fresh
 * about view model, and adapts F# closures and events to .NET delegates. The update check is
 * layered as DelayedUpdateCheck, then CatchUpdateErrors around DownloadUpdateFeed, whose
 * downloaded string is bound through BindAsyncContinuation into UpdateFeedParser, so a failure
 * anywhere in the chain ends quietly with unit. The FSharpRef cells mainWebsite, latestVersion and
 * latestVersionDownload are shared by reference: the parser writes them and UpdateScreenNotifier
 * reads them, so parsing must finish before the notifier runs. UI work is pushed onto a window's
 * Dispatcher, while parsing runs wherever the awaited download resumes. The remaining classes let
 * an F# callback taking sender and args be attached to and detached from
 * AppDomain.UnhandledException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Ink;
using System.Xml.Linq;
using FSharp.Control.Reactive;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using ObservableModule = FSharp.Control.Reactive.ObservableModule;
using SecondaryScreen = System.Tuple<System.Windows.Window, int,
    Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<System.Windows.Ink.Stroke>>,
    Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, System.Collections.Generic.IEnumerable<TextSurface.TextItem>>,
    Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.Unit>, System.IObservable<bool>>;

public static partial class MainApp
{
    internal sealed partial class ScreenContent
    {
        /// <summary>
        /// Captured state for the dispatcher callback: the screen index plus two deferred getters
        /// that yield the strokes and text items only when they are called.
        /// </summary>
        public int index;
        public FSharpFunc<Unit, IEnumerable<Stroke>> getStrokes;
        public FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>> getText;

        public ScreenContent(int index, FSharpFunc<Unit, IEnumerable<Stroke>> getStrokes,
                             FSharpFunc<Unit, IEnumerable<TextSurface.TextItem>> getText)
        {
            this.index = index;
            this.getStrokes = getStrokes;
            this.getText = getText;
        }
    }

    /// <summary>
    /// Takes a secondary-screen tuple of window, index, stroke getter, text getter, a bool callback
    /// and a bool observable; only the first four items are read here.
    /// </summary>
    internal sealed class ShowOnSecondaryScreen : FSharpFunc<SecondaryScreen, Unit>
    {
        internal ShowOnSecondaryScreen()
        {
        }

        public override Unit Invoke(SecondaryScreen screen)
        {
            Window window = screen.Item1;
            // Dispatcher.Invoke is synchronous, so this blocks the calling thread until the
            // window's UI thread has run the content callback built from items two to four.
            window.Dispatcher.Invoke(new Action(new ScreenContent(screen.Item2, screen.Item3, screen.Item4).Invoke));
            // F# represents its single unit value as null, so returning null is the unit result.
            return null;
        }
    }

    internal sealed partial class ToolsViewSubscription : FSharpFunc<Unit, Unit>
    {
        /// <summary>
        /// Captured state only; the FSharpRef fields are shared cells, so a later write to the
        /// secondary-screen list or the licence through any holder is seen by this closure as well.
        /// </summary>
        public ViewModel.ViewModel.ToolsViewModel viewModel;
        public ViewModel.ViewModel.Lang systemLang;
        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;
        public FSharpRef<FSharpList<SecondaryScreen>> lastSecondaryScreens;
        public FSharpRef<FSharpOption<LicenceSettings>> currentLicence;

        internal ToolsViewSubscription(ViewModel.ViewModel.ToolsViewModel viewModel,
                                       ViewModel.ViewModel.Lang systemLang,
                                       ViewModel.ViewModel.SettingsViewModel settingsVewModel,
                                       FSharpRef<FSharpList<SecondaryScreen>> lastSecondaryScreens,
                                       FSharpRef<FSharpOption<LicenceSettings>> currentLicence)
        {
            this.viewModel = viewModel;
            this.systemLang = systemLang;
            this.settingsVewModel = settingsVewModel;
            this.lastSecondaryScreens = lastSecondaryScreens;
            this.currentLicence = currentLicence;
        }
    }

    /// <summary>
    /// Runs when the about button is clicked: fills a new about view model, opens the tools window
    /// over the parent and wires up the quit handler.
    /// </summary>
    internal sealed class AboutClickHandler : FSharpFunc<RoutedEventArgs, Unit>
    {
        public FSharpTypeFunc subscribeOnThread;
        public ViewModel.ViewModel.ToolsViewModel viewModel;
        public ViewModel.ViewModel.Lang systemLang;
        public ViewModel.ViewModel.SettingsViewModel settingsVewModel;
        public ViewModel.ViewModel.UpgradeViewModel upgradeViewModel;
        public Window parentWindow;
        public FSharpRef<FSharpList<SecondaryScreen>> lastSecondaryScreens;
        /// <summary>
        /// A BehaviorSubject replays its latest value to each new subscriber, so the about view
        /// receives the current licensing status as soon as the forwarder subscribes.
        /// </summary>
        public BehaviorSubject<ViewModel.ViewModel.LicencingStatus> licencingStatus;
        public FSharpRef<FSharpOption<LicenceSettings>> currentLicence;

        internal AboutClickHandler(FSharpTypeFunc subscribeOnThread,
                                   ViewModel.ViewModel.ToolsViewModel viewModel,
                                   ViewModel.ViewModel.Lang systemLang,
                                   ViewModel.ViewModel.SettingsViewModel settingsVewModel,
                                   ViewModel.ViewModel.UpgradeViewModel upgradeViewModel,
                                   Window parentWindow,
                                   FSharpRef<FSharpList<SecondaryScreen>> lastSecondaryScreens,
                                   BehaviorSubject<ViewModel.ViewModel.LicencingStatus> licencingStatus,
                                   FSharpRef<FSharpOption<LicenceSettings>> currentLicence)
        {
            this.subscribeOnThread = subscribeOnThread;
            this.viewModel = viewModel;
            this.systemLang = systemLang;
            this.settingsVewModel = settingsVewModel;
            this.upgradeViewModel = upgradeViewModel;
            this.parentWindow = parentWindow;
            this.lastSecondaryScreens = lastSecondaryScreens;
            this.licencingStatus = licencingStatus;
            this.currentLicence = currentLicence;
        }

        public override Unit Invoke(RoutedEventArgs args)
        {
            var aboutViewModel = new ViewModel.ViewModel.AboutViewModel();
            // ParseVersion is expected to yield at least three parts; indices 0 to 2 are read, so a shorter
            // result throws IndexOutOfRangeException.
            int[] version = ParseVersion(Core.AssemblyVersion);
            // The first three parsed parts become the shown version; for example parts 2, 3 and 1
            // are pushed as the tuple (2, 3, 1).
            aboutViewModel.CurrentVersion.OnNext(new Tuple<int, int, int>(version[0], version[1], version[2]));
            aboutViewModel.IsBeta.OnNext(false);

            // Every status published on licencingStatus is forwarded into the about view model's
            // own stream; each click adds another such subscription.
            ObservableModule.subscribe<ViewModel.ViewModel.LicencingStatus>(
                new LicencingStatusForwarder(aboutViewModel.LicencingStatus), licencingStatus);

            Window window = ToolsUI.createWindow(viewModel, settingsVewModel, aboutViewModel, upgradeViewModel);
            // Setting Owner makes WPF keep the tools window above the parent and minimise and
            // close it together with the parent.
            window.Owner = parentWindow;
            window.Show();

            FSharpFunc<Unit, Unit> onQuit =
                new ToolsViewSubscription(viewModel, systemLang, settingsVewModel, lastSecondaryScreens, currentLicence);
            // The quit handler is bound to viewModel.QuitClicked through SubscribeWith after the window is
            // shown.
            SubscribeWith<Unit>(onQuit).Invoke(viewModel.QuitClicked);
            return null;
        }
    }

    internal sealed class CurrentVersionMatcher : FSharpFunc<string, bool>
    {
        internal CurrentVersionMatcher()
        {
        }

        public override bool Invoke(string build)
        {
            return string.Equals(Core.AssemblyVersion, build);
        }
    }

    /// <summary>
    /// Pushes the current and latest versions and the download address onto ShowUpdateScreen,
    /// reading the shared cells at call time, so it must run after the feed has been parsed.
    /// </summary>
    internal sealed class UpdateScreenNotifier
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;
        public FSharpRef<string> latestVersion;
        public FSharpRef<string> latestVersionDownload;

        public UpdateScreenNotifier(ViewModel.ViewModel.ToolsViewModel viewModel, FSharpRef<string> latestVersion,
                                    FSharpRef<string> latestVersionDownload)
        {
            this.viewModel = viewModel;
            this.latestVersion = latestVersion;
            this.latestVersionDownload = latestVersionDownload;
        }

        internal void Invoke()
        {
            var info = new ViewModel.ViewModel.UpdateScreenInfo(Core.AssemblyVersion, latestVersion.contents,
                                                                latestVersionDownload.contents);
            // This runs through the parent window's Dispatcher, so subscribers of ShowUpdateScreen
            // are called on the UI thread.
            viewModel.ShowUpdateScreen.OnNext(info);
        }
    }

    /// <summary>
    /// Reads the feed text, stores its site, version and download fields in the shared cells, ends
    /// a beta build that is no longer listed, and raises the update screen when the feed's version
    /// is newer.
    /// </summary>
    internal sealed class UpdateFeedParser : FSharpFunc<string, FSharpAsync<Unit>>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;
        public FSharpRef<string> mainWebsite;
        public FSharpRef<string> latestVersion;
        public FSharpRef<string> latestVersionDownload;
        public Window parentWindow;

        internal UpdateFeedParser(ViewModel.ViewModel.ToolsViewModel viewModel, FSharpRef<string> mainWebsite,
                                  FSharpRef<string> latestVersion, FSharpRef<string> latestVersionDownload,
                                  Window parentWindow)
        {
            this.viewModel = viewModel;
            this.mainWebsite = mainWebsite;
            this.latestVersion = latestVersion;
            this.latestVersionDownload = latestVersionDownload;
            this.parentWindow = parentWindow;
        }

        public override FSharpAsync<Unit> Invoke(string feed)
        {
            // XDocument.Parse throws on malformed XML, and Element returns null for a missing
            // element, so .Value then throws; either exception reaches SwallowExceptionHandler and
            // the check simply ends.
            XElement root = XDocument.Parse(feed).Root;
            // The cells are written one by one, so if downloadUrl is missing, mainWebsite and
            // latestVersion already hold the new values when the exception is raised.
            mainWebsite.contents = root.Element("WebSite").Value;
            latestVersion.contents = root.Element("CurrentVersion").Value;
            latestVersionDownload.contents = root.Element("downloadUrl").Value;

            // null stands for None when no validBuilds element exists. Entries are split on commas
            // without trimming, so "1.0.0,1.0.1" gives two exact entries, while "1.0.0, 1.0.1"
            // leaves " 1.0.1" with a leading space that can never match.
            FSharpOption<string[]> validBuilds = root.Elements("validBuilds").Any()
                ? FSharpOption<string[]>.Some(root.Element("validBuilds").Value.Split(','))
                : null;

            // TryFind returns None, represented as null, when no listed build equals the running
            // version exactly; with no validBuilds element this block is skipped.
            if (validBuilds != null &&
                SeqModule.TryFind(new CurrentVersionMatcher(), validBuilds.Value) == null)
            {
                // The message box blocks this thread until it is dismissed; then the update page
                // is handed to Process.Start, and unit is pushed on QuitClicked so the quit
                // subscription runs.
                System.Windows.Forms.MessageBox.Show(
                    "The beta period for this build of Epic Pen has expired. Please update at https://www.product-site.example/update");
                Process.Start("https://www.product-site.example/update");
                viewModel.QuitClicked.OnNext(null);
            }

            // Runs after the beta check even when that check has already pushed QuitClicked, so a
            // stale beta can still raise the update screen. isNewerVersion and ParseVersion are called as shown; the
            // third argument 0 is passed through unchanged.
            if (isNewerVersion(ParseVersion(latestVersion.contents), ParseVersion(Core.AssemblyVersion), 0))
            {
                // Dispatcher.Invoke runs the notifier synchronously on the parent window's UI
                // thread.
                parentWindow.Dispatcher.Invoke(
                    new Action(new UpdateScreenNotifier(viewModel, latestVersion, latestVersionDownload).Invoke));
            }
            // All the parser's work has already happened synchronously; Zero is an async that
            // completes at once with unit.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }

    internal sealed class BindAsyncContinuation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<string> computation;
        public FSharpFunc<string, FSharpAsync<Unit>> binder;

        internal BindAsyncContinuation(FSharpAsync<string> computation, FSharpFunc<string, FSharpAsync<Unit>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            // Bind starts computation in the context ctxt and, once it yields the feed string,
            // calls binder with it and continues with the async it returns, so an exception in
            // either one propagates to the enclosing TryWith.
            return AsyncPrimitives.Bind<Unit, string>(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Creates the web request and returns an async that waits for the feed and then parses it.
    /// </summary>
    internal sealed class DownloadUpdateFeed : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;
        public FSharpRef<string> mainWebsite;
        public FSharpRef<string> latestVersion;
        public FSharpRef<string> latestVersionDownload;
        public Window parentWindow;

        internal DownloadUpdateFeed(ViewModel.ViewModel.ToolsViewModel viewModel, FSharpRef<string> mainWebsite,
                                    FSharpRef<string> latestVersion, FSharpRef<string> latestVersionDownload,
                                    Window parentWindow)
        {
            this.viewModel = viewModel;
            this.mainWebsite = mainWebsite;
            this.latestVersion = latestVersion;
            this.latestVersionDownload = latestVersionDownload;
            this.parentWindow = parentWindow;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            var client = new WebClient();
            // The running assembly version is sent with the request as a custom header.
            client.Headers.Add("x-epicpen-version", Core.AssemblyVersion);
            // The download starts as soon as this Invoke runs, not when the returned async is
            // awaited; the Delay in DelayedUpdateCheck is what defers this call.
            var downloadTask = client.DownloadStringTaskAsync("https://updates.product-site.example/updates.xml");
            // The client is released once the download completes or fails.
            downloadTask.ContinueWith(done => client.Dispose());
            // AwaitTask raises a failed or cancelled download as an exception inside the async,
            // where CatchUpdateErrors handles it.
            FSharpAsync<string> download = FSharpAsync.AwaitTask(downloadTask);
            FSharpFunc<string, FSharpAsync<Unit>> parseFeed =
                new UpdateFeedParser(viewModel, mainWebsite, latestVersion, latestVersionDownload, parentWindow);
            return AsyncPrimitives.MakeAsync<Unit>(new BindAsyncContinuation(download, parseFeed));
        }
    }

    internal sealed class SwallowExceptionHandler : FSharpFunc<Exception, FSharpOption<FSharpAsync<Unit>>>
    {
        internal SwallowExceptionHandler()
        {
        }

        public override FSharpOption<FSharpAsync<Unit>> Invoke(Exception error)
        {
            // TryWith treats Some as handled, so every exception type is absorbed and the check
            // completes with unit, without any logging or report.
            return FSharpOption<FSharpAsync<Unit>>.Some(ExtraTopLevelOperators.DefaultAsyncBuilder.Zero());
        }
    }

    internal sealed class CatchUpdateErrors : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        public FSharpAsync<Unit> computation;

        internal CatchUpdateErrors(FSharpAsync<Unit> computation)
        {
            this.computation = computation;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        {
            // TryWith wraps the whole download-and-parse chain, covering the feed parser that runs
            // after the bind.
            return AsyncPrimitives.TryWith<Unit>(ctxt, computation, new SwallowExceptionHandler());
        }
    }

    internal sealed class DelayedUpdateCheck : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public ViewModel.ViewModel.ToolsViewModel viewModel;
        public FSharpRef<string> mainWebsite;
        public FSharpRef<string> latestVersion;
        public FSharpRef<string> latestVersionDownload;
        public Window parentWindow;

        internal DelayedUpdateCheck(ViewModel.ViewModel.ToolsViewModel viewModel, FSharpRef<string> mainWebsite,
                                    FSharpRef<string> latestVersion, FSharpRef<string> latestVersionDownload,
                                    Window parentWindow)
        {
            this.viewModel = viewModel;
            this.mainWebsite = mainWebsite;
            this.latestVersion = latestVersion;
            this.latestVersionDownload = latestVersionDownload;
            this.parentWindow = parentWindow;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // Delay defers DownloadUpdateFeed.Invoke until the async starts, so exceptions from
            // creating the client also fall inside the TryWith, and each start issues a new
            // request.
            FSharpAsync<Unit> check = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(
                new DownloadUpdateFeed(viewModel, mainWebsite, latestVersion, latestVersionDownload, parentWindow));
            return AsyncPrimitives.MakeAsync<Unit>(new CatchUpdateErrors(check));
        }
    }

    internal sealed class AddUnhandledExceptionHandler : FSharpFunc<UnhandledExceptionEventHandler, Unit>
    {
        public AppDomain eventTarget;

        internal AddUnhandledExceptionHandler(AppDomain eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(UnhandledExceptionEventHandler eventDelegate)
        {
            // The same delegate instance must later go to RemoveUnhandledExceptionHandler, because
            // -= only removes a delegate equal to one already added.
            eventTarget.UnhandledException += eventDelegate;
            return null;
        }
    }

    internal sealed class RemoveUnhandledExceptionHandler : FSharpFunc<UnhandledExceptionEventHandler, Unit>
    {
        public AppDomain eventTarget;

        internal RemoveUnhandledExceptionHandler(AppDomain eventTarget)
        {
            this.eventTarget = eventTarget;
        }

        public override Unit Invoke(UnhandledExceptionEventHandler eventDelegate)
        {
            eventTarget.UnhandledException -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Turns a curried F# callback taking sender, then args into an ordinary method that can back
    /// an UnhandledExceptionEventHandler.
    /// </summary>
    internal sealed class UnhandledExceptionForwarder
    {
        public FSharpFunc<object, FSharpFunc<UnhandledExceptionEventArgs, Unit>> callback;

        public UnhandledExceptionForwarder(FSharpFunc<object, FSharpFunc<UnhandledExceptionEventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, UnhandledExceptionEventArgs args)
        {
            // InvokeFast applies both arguments in one call when the callback supports it,
            // otherwise it applies them one at a time.
            FSharpFunc<object, UnhandledExceptionEventArgs>.InvokeFast<Unit>(callback, sender, args);
        }
    }

    internal sealed class UnhandledExceptionHandlerFactory
        : FSharpFunc<FSharpFunc<object, FSharpFunc<UnhandledExceptionEventArgs, Unit>>, UnhandledExceptionEventHandler>
    {
        internal UnhandledExceptionHandlerFactory()
        {
        }

        public override UnhandledExceptionEventHandler Invoke(
            FSharpFunc<object, FSharpFunc<UnhandledExceptionEventArgs, Unit>> callback)
        {
            // Each call builds a new forwarder and delegate, so two calls with the same callback
            // give delegates that do not compare equal for removal.
            return new UnhandledExceptionEventHandler(new UnhandledExceptionForwarder(callback).Invoke);
        }
    }
}
