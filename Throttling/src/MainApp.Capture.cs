/*
 * Captures the whole virtual screen or a given rectangle into a Bitmap and sends it to the
 * clipboard, to a timestamped file in a preset folder, or out through the tools view model for a
 * stream-based save. CaptureScreenWorkflow grabs the pixels through GDI as soon as it is invoked.
 * It may switch the save mode from PresetFolder to Ask, then returns an async that binds an empty
 * first step to a delayed ScreenShotSaveWorkflow, which reads the mode only when it runs.
 * HotKeyBinder gates a key combination on pro status and hotkey settings, then hands it to
 * HotKeyManager.createHotKey. Smaller function wrappers adapt curried F# functions to .NET
 * delegates and window events.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using FSharp.Control.Reactive;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static ViewModel.ViewModel;
using ObservableModule = FSharp.Control.Reactive.ObservableModule;

public static partial class MainApp
{
    /// <summary>
    /// Wraps a curried two-string function. Applying the first string calls InnerFunc with it and
    /// wraps the resulting one-string function in StringFuncForwarder.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal PartialStringFunc(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) { this.InnerFunc = innerFunc; }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            var innerFunc = this.InnerFunc;
            return (FSharpFunc<string, string>)(new StringFuncForwarder(innerFunc.Invoke(arg20)));
        }
    }

    /// <summary>
    /// Wraps a curried three-string function. Applying the first string yields a PartialStringFunc
    /// around the partly applied InnerCurried, so the three strings reach InnerCurried one call at
    /// a time through this chain of wrappers.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerCurried;

        [DebuggerNonUserCodeAttribute]
        internal StringCurryWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerCurried) { this.InnerCurried = innerCurried; }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            var innerCurried = this.InnerCurried;
            return (FSharpFunc<string, FSharpFunc<string, string>>)(new PartialStringFunc(innerCurried.Invoke(arg10)));
        }
    }

    /// <summary>
    /// Body handed to the async Using builder. It writes the bitmap into the stream synchronously
    /// and returns an already completed async, and Using disposes the stream once that async
    /// finishes.
    /// </summary>
    [Serializable]
    internal sealed class AsyncScreenShotWriter : FSharpFunc<FileStream, FSharpAsync<Unit>>
    {
        public Bitmap screenShot;

        [DebuggerNonUserCodeAttribute]
        internal AsyncScreenShotWriter(Bitmap screenShot) { this.screenShot = screenShot; }

        public override FSharpAsync<Unit> Invoke(FileStream _arg1)
        {
            FileStream arg00 = _arg1;
            writeScreenShot(this.screenShot, arg00);
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }


    /// <summary>
    /// Synchronous writer passed out through getScreenShotSaveStream. Whoever receives it supplies
    /// the FileStream and calls Invoke, and this type disposes neither the stream nor the bitmap.
    /// </summary>
    [Serializable]
    internal sealed class ScreenShotWriter : FSharpFunc<FileStream, Unit>
    {
        public Bitmap screenShot;

        [DebuggerNonUserCodeAttribute]
        internal ScreenShotWriter(Bitmap screenShot) { this.screenShot = screenShot; }

        public override Unit Invoke(FileStream arg00)
        {
            writeScreenShot(this.screenShot, arg00);
            // F# represents the unit value as null, so returning null here means the call
            // completed.
            return null;
        }

    }

    /// <summary>
    /// Final save step of a capture, built through Delay so it runs only after the mode check that
    /// precedes it in CaptureScreenWorkflow. It reads SaveScreenShotMode at that point rather than
    /// when the capture was taken.
    /// </summary>
    [Serializable]
    internal sealed class ScreenShotSaveWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public ToolsViewModel viewModel;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public SettingsViewModel settingsVewModel;

        public bool clipboard;
        public Bitmap screenShot;

        [DebuggerNonUserCodeAttribute]
        internal ScreenShotSaveWorkflow(ToolsViewModel viewModel, SettingsViewModel settingsVewModel, bool clipboard, Bitmap screenShot)
        {
            this.viewModel = viewModel; this.settingsVewModel = settingsVewModel;
            this.clipboard = clipboard; this.screenShot = screenShot;
        }


        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // Dispatcher.Invoke blocks until the copy has run on the UI thread, where WPF requires
            // clipboard access. The Dispose that follows therefore cannot run while the copy is
            // still using the bitmap.
            if (clipboard)
            {
                Application.Current.Dispatcher.Invoke(new Action(new CopyToClipboardAction(screenShot).Invoke));
                screenShot.Dispose();
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
            if (settingsVewModel.SaveScreenShotMode.Value.IsPresetFolder)
            {
                var timeNow = DateTime.Now;
                // The file name depends on the settings and the current local time.
                var filename = GetScreenshotFileName(settingsVewModel, timeNow, 1);

                var filepath = Path.Combine(settingsVewModel.SaveScreenFolderPath.Value, filename);
                // File.Create runs when this step executes and overwrites any existing file of the
                // same name. Using then disposes the FileStream after AsyncScreenShotWriter's
                // async completes.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Using<FileStream, Unit>(File.Create(filepath), (FSharpFunc<FileStream, FSharpAsync<Unit>>)(new AsyncScreenShotWriter(screenShot)));

            }
            else
            {
                // The async completes at once without waiting for a stream. The bitmap is written
                // only when a subscriber invokes the ScreenShotWriter with a FileStream, and it is
                // not disposed on this path.
                viewModel.getScreenShotSaveStream.OnNext(new ScreenShotWriter(screenShot));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }

        }
    }

    /// <summary>
    /// Ignores its unit argument and returns the prebuilt async it was given, so it can act as the
    /// continuation of a bind.
    /// </summary>
    [Serializable]
    internal sealed class StoredComputation : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation2;

        [DebuggerNonUserCodeAttribute]
        internal StoredComputation(FSharpAsync<Unit> computation2) { this.computation2 = computation2; }

        public override FSharpAsync<Unit> Invoke(Unit unitVar0) { return this.computation2; }
    }

    /// <summary>
    /// Runs computation1 on the given activation context, then passes its unit result to part2 and
    /// continues with the async that part2 returns.
    /// </summary>
    [Serializable]
    internal sealed class AsyncBindStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation1;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<Unit>> part2;

        [DebuggerNonUserCodeAttribute]
        internal AsyncBindStep(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<Unit>> part2)
        {
            this.computation1 = computation1; this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
        { return AsyncPrimitives.Bind(ctxt, this.computation1, this.part2); }
    }

    /// <summary>
    /// Takes the screenshot immediately inside Invoke; only the saving is deferred into the
    /// returned async. rect selects a full or a region capture, and clipboard is passed through to
    /// the save step.
    /// </summary>
    [Serializable]
    internal sealed class CaptureScreenWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public ToolsViewModel viewModel;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public SettingsViewModel settingsVewModel;

        /// <summary>
        /// None, represented as null, means the whole virtual screen. Some gives a region in the
        /// same screen coordinates that VirtualScreen uses.
        /// </summary>
        public FSharpOption<Rect> rect;

        public bool clipboard;

        [DebuggerNonUserCodeAttribute]
        internal CaptureScreenWorkflow(ToolsViewModel viewModel, SettingsViewModel settingsVewModel, FSharpOption<Rect> rect, bool clipboard)
        {
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
            this.rect = rect;
            this.clipboard = clipboard;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            Bitmap screenShot;
            System.Drawing.Rectangle screenRectangle;
            // VirtualScreen spans all monitors, so a full capture covers every display. Its X and
            // Y can be negative on multi-monitor layouts, so BitBlt below copies from them.
            screenRectangle = System.Windows.Forms.SystemInformation.VirtualScreen;

            IntPtr hdcSrc;
            IntPtr hdcDest;
            IntPtr hBitmap;
            if (rect == null)
            {

                // Gets the desktop window DC and builds a compatible memory DC and bitmap sized to
                // the virtual screen. It blits into that bitmap with CaptureBlt, so layered
                // windows are included, then copies the result into a managed Bitmap. Because
                // FromHbitmap makes its own copy, hBitmap can be deleted afterwards, once the old
                // object has been selected back into the memory DC.
                hdcSrc = GetWindowDC(GetDesktopWindow());
                hdcDest = CreateCompatibleDC(hdcSrc);
                hBitmap = CreateCompatibleBitmap(hdcSrc, screenRectangle.Width, screenRectangle.Height);
                var hBitmapOld = SelectObject(hdcDest, hBitmap);
                // With two monitors where VirtualScreen is X=-1920, Y=0, W=3840, H=1080, the blit
                // reads from (-1920,0) and writes to (0,0). The left monitor therefore fills the
                // left half of the 3840x1080 bitmap.
                var b = BitBlt(hdcDest, 0, 0, screenRectangle.Width, screenRectangle.Height, hdcSrc, screenRectangle.X, screenRectangle.Y, CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt);
                var image = Image.FromHbitmap(hBitmap);
                var hBitmap2 = SelectObject(hdcDest, hBitmapOld);
                var b2 = DeleteObject(hBitmap);
                var b3 = DeleteDC(hdcDest);
                var r3 = ReleaseDC(GetDesktopWindow(), hdcSrc);

                screenShot = image;
            }
            else
            {
                //Window Size
                var r2 = rect.Value;


                hdcSrc = GetWindowDC(GetDesktopWindow());
                hdcDest = CreateCompatibleDC(hdcSrc);
                // The Rect's doubles are truncated by the int casts. For example, Rect(10.7, 20.2,
                // 300.9, 200.5) copies a 300x200 block from screen point (10,20).
                hBitmap = CreateCompatibleBitmap(hdcSrc, (int)r2.Width, (int)r2.Height);
                var hBitmapOld = SelectObject(hdcDest, hBitmap);
                var b = BitBlt(hdcDest, 0, 0, (int)r2.Width, (int)r2.Height, hdcSrc, (int)r2.X, (int)r2.Y, CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt);
                var image = Image.FromHbitmap(hBitmap);
                var hBitmap2 = SelectObject(hdcDest, hBitmapOld);
                var b2 = DeleteObject(hBitmap);
                var b3 = DeleteDC(hdcDest);
                var r3 = ReleaseDC(GetDesktopWindow(), hdcSrc);

                screenShot = image;
            }
            FSharpAsync<Unit> part10;
            // When the save mode is PresetFolder and the configured folder no longer exists, the mode is
            // switched to Ask before the save step runs. The save step re-reads the mode, so it
            // takes the stream branch instead of calling File.Create on a missing directory.
            if (settingsVewModel.SaveScreenShotMode.Value.IsPresetFolder)
            {
                if (Directory.Exists(settingsVewModel.SaveScreenFolderPath.Value))
                {
                    // Every branch yields an empty async, so the only effect of this block is the
                    // possible OnNext above. That change is already made before the returned async
                    // starts.
                    part10 = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();

                }
                else
                {
                    settingsVewModel.SaveScreenShotMode.OnNext(SaveScreenShotMode.Ask);
                    part10 = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
            }
            else
            {
                part10 = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();

            }

            var computation1 = part10;
            // Delay defers ScreenShotSaveWorkflow.Invoke until the bind reaches it, so the save
            // step sees a mode already reset to Ask when the folder was missing.
            var computation2 = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>((FSharpFunc<Unit, FSharpAsync<Unit>>)(new ScreenShotSaveWorkflow(viewModel, settingsVewModel, clipboard, screenShot)));
            var part2 = new StoredComputation(computation2);

            // The result runs computation1, then computation2 through StoredComputation. Nothing
            // runs until the caller starts this async.
            return AsyncPrimitives.MakeAsync(new AsyncBindStep(computation1, part2));
        }
    }
    /// <summary>
    /// Adapts a (rect option, clipboard flag) pair into a StartScreenshot call with the stored view
    /// models.
    /// </summary>
    [Serializable]
    internal sealed class CaptureTupleHandler : FSharpFunc<Tuple<FSharpOption<Rect>, bool>, Unit>
    {
        public ToolsViewModel viewModel;

        public SettingsViewModel settingsVewModel;

        [DebuggerNonUserCodeAttribute]
        internal CaptureTupleHandler(ToolsViewModel viewModel, SettingsViewModel settingsVewModel)
        {
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
        }

        public override Unit Invoke(Tuple<FSharpOption<Rect>, bool> tupledArg)
        {
            StartScreenshot(viewModel, settingsVewModel, tupledArg);
            return null;
        }
    }

    /// <summary>
    /// When ScreenshotOfRegion is set, it switches BrushMode to Screenshot and captures nothing
    /// itself. Otherwise it starts a full-screen capture that is not copied to the clipboard,
    /// passing (null, false).
    /// </summary>
    [Serializable]
    internal sealed class DefaultCaptureHandler : FSharpFunc<Unit, Unit>
    {
        public ToolsViewModel viewModel;

        public SettingsViewModel settingsVewModel;

        [DebuggerNonUserCodeAttribute]
        internal DefaultCaptureHandler(ToolsViewModel viewModel, SettingsViewModel settingsVewModel)
        {
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            if (settingsVewModel.ScreenshotOfRegion.Value)
            {
                viewModel.BrushMode.OnNext(BrushMode.Screenshot);
                return null;
            }
            else
            {
                StartScreenshot(viewModel, settingsVewModel, new Tuple<FSharpOption<Rect>, bool>(null, false));
                return null;
            }
        }
    }

    /// <summary>
    /// Attaches the given delegate to parentWindow.Loaded.
    /// </summary>
    [Serializable]
    internal sealed class AddLoadedHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        public Window parentWindow;

        [DebuggerNonUserCodeAttribute]
        internal AddLoadedHandler(Window parentWindow) { this.parentWindow = parentWindow; }

        public override Unit Invoke(RoutedEventHandler eventDelegate)
        {
            this.parentWindow.Loaded += eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Detaches a delegate from parentWindow.Loaded. It must be given the same delegate instance
    /// that was added, or the handler stays attached.
    /// </summary>
    [Serializable]
    internal sealed class RemoveLoadedHandler : FSharpFunc<RoutedEventHandler, Unit>
    {
        public Window parentWindow;

        [DebuggerNonUserCodeAttribute]
        internal RemoveLoadedHandler(Window parentWindow) { this.parentWindow = parentWindow; }

        public override Unit Invoke(RoutedEventHandler eventDelegate) {
            parentWindow.Loaded -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Holds a curried F# callback and calls it with both event arguments through InvokeFast,
    /// giving it the (sender, args) shape that RoutedEventHandler needs.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class RoutedEventCallback
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

        public RoutedEventCallback(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback) { this.callback = callback; }

        internal void Invoke(object delegateArg0, RoutedEventArgs delegateArg1) { FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, delegateArg0, delegateArg1); }
    }
    /// <summary>
    /// Each call builds a new RoutedEventHandler around a new RoutedEventCallback. To detach a
    /// handler later, keep the instance returned here, because a second call with the same callback
    /// gives a different delegate.
    /// </summary>
    [Serializable]
    internal sealed class RoutedEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
        [DebuggerNonUserCodeAttribute]
        internal RoutedEventHandlerFactory() { }

        public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback) { return new RoutedEventHandler(new RoutedEventCallback(callback).Invoke); }
    }


    /// <summary>
    /// Has the shape of an HwndSourceHook (hwnd, msg, wParam, lParam, ref handled) and keeps no
    /// state.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class HotKeyWindowHook
    {
        public HotKeyWindowHook() { }

        internal IntPtr Invoke(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_MOUSEACTIVATE is marked handled and gets MA_NOACTIVATE back, so a click does not
            // activate the window. WM_DPICHANGED is marked handled so no default processing runs
            // for it. Everything else returns zero unhandled.
            if (msg == InkWindow.DpiChangeWndProc.WM_MOUSEACTIVATE)
            {
                handled = true;
                return new IntPtr(InkWindow.DpiChangeWndProc.MA_NOACTIVATE);
            }
            else
            {
                if (msg == InkWindow.DpiChangeWndProc.WM_DPICHANGED)
                {
                    handled = true;
                    return IntPtr.Zero;
                }
                else
                {
                    return IntPtr.Zero;
                }
            }
        }
    }

    /// <summary>
    /// Decides whether hotkeys are active from the (isPro, isSupressed) pair, where Item2 comes
    /// from HotkeysEnabled in HotKeyBinder. Traced: (true, x) gives x; (false, x) with proTool
    /// gives false; (false, x) without proTool gives x. Hotkeys of a pro tool therefore work only
    /// when isPro is true.
    /// </summary>
    [Serializable]
    internal sealed class HotkeyEnabledFilter : FSharpFunc<Tuple<bool, bool>, bool>
    {
        public bool proTool;

        [DebuggerNonUserCodeAttribute]
        internal HotkeyEnabledFilter(bool proTool) { this.proTool = proTool; }

        public override bool Invoke(Tuple<bool, bool> tupledArg)
        {
            var isPro = tupledArg.Item1;
            var isSupressed = tupledArg.Item2;
            if (isPro)
            {
                return isSupressed;
            }
            else
            {
                if (proTool)
                {
                    return false;
                }
                else
                {
                    return isSupressed;
                }
            }
        }
    }

    [Serializable]
    internal sealed class HotKeyBinder : OptimizedClosures.FSharpFunc<FSharpFunc<Unit, Unit>, IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public ToolsViewModel viewModel;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public SettingsViewModel settingsVewModel;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public Window parentWindow;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public SynchronizationContext context;

        public bool proTool;

        [DebuggerNonUserCodeAttribute]
        internal HotKeyBinder(ToolsViewModel viewModel, SettingsViewModel settingsVewModel, Window parentWindow, SynchronizationContext context, bool proTool)
        {
            this.viewModel = viewModel;
            this.settingsVewModel = settingsVewModel;
            this.parentWindow = parentWindow;
            this.context = context;
            this.proTool = proTool;
        }

        /// <summary>
        /// func is the action to run on the hotkey, and hotKey streams the key combination to
        /// register.
        /// </summary>
        public override Unit Invoke(FSharpFunc<Unit, Unit> func, IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> hotKey)
        {
            // DistinctUntilChanged drops a repeated identical combination before it reaches
            // HotKeyManager. ObserveOn delivers the combinations on the stored
            // SynchronizationContext.
            var hotKey2 = hotKey.DistinctUntilChanged().ObserveOn(this.context);

            var k = this.parentWindow.Dispatcher;
            // Handle is IntPtr.Zero while the window has no native handle yet. It is read once
            // here and passed on as it is.
            var result = new WindowInteropHelper(this.parentWindow).Handle;

            var hotkeyEnabled = new HotkeyEnabledFilter(proTool);
            // combineLatest emits only after both isPro and HotkeysEnabled have produced a value,
            // and then again on every change of either. The filter maps each pair to the enabled
            // flag, and DistinctUntilChanged passes on only real changes.
            var j = ObservableModule.map<Tuple<bool, bool>, bool>(hotkeyEnabled, ObservableModule.combineLatest<bool, bool>(this.viewModel.isPro, this.settingsVewModel.HotkeysEnabled)).DistinctUntilChanged();
            HotKeyManager.createHotKey(func, k, result, j, ((IObservable<bool>)this.settingsVewModel.HotkeysTemporailySuspended).DistinctUntilChanged(), hotKey2);

            return null;
        }
    }

    /// <summary>
    /// Lets a handler that takes an IObservable accept a BehaviorSubject of key combinations. A
    /// BehaviorSubject replays its current value to each new subscriber, so the handler sees the
    /// present combination at once.
    /// </summary>
    [Serializable]
    internal sealed class ObservableSubjectHandler : FSharpFunc<BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit> ObservableHandler;

        [DebuggerNonUserCodeAttribute]
        internal ObservableSubjectHandler(FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit> observableHandler) { this.ObservableHandler = observableHandler; }

        public override Unit Invoke(BehaviorSubject<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> arg20)
        {
            return this.ObservableHandler.Invoke(arg20);
        }
    }
}
