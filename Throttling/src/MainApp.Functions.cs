/*
 * Helper functions for the ink overlay app: hotkey modifier accessors read through to startup
 * values, and undo history kept as a list of layer maps whose head is the latest state and which
 * new snapshots are pushed onto. They also name and start screenshots, hook the ink window's
 * initialization and load events, parse version strings and hex MAC strings, and write the current
 * view model state to the settings file. Most builders return F# function objects, so callers
 * apply them later rather than acting immediately.
 */
using System.Windows.Input;
using Hotkey = System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Ink;
using Layer = System.Tuple<System.Windows.Ink.Stroke[], System.Windows.UIElement[]>;


    public static partial class MainApp
    {
        /// <summary>
        /// Each modifier property is expression-bodied, so every read goes back to
        /// Throttling.StartupValues instead of holding a copy here.
        /// </summary>
        internal static FSharpOption<ModifierKeys> StrokeSizeDownSecondaryModifier => Throttling.StartupValues.StrokeSizeDownSecondaryModifier;

        internal static FSharpOption<ModifierKeys> LinePrimaryModifier => Throttling.StartupValues.LinePrimaryModifier;

        internal static FSharpOption<ModifierKeys> LineSecondaryModifier => Throttling.StartupValues.LineSecondaryModifier;

        internal static FSharpOption<ModifierKeys> EllipsePrimaryModifier => Throttling.StartupValues.EllipsePrimaryModifier;

        internal static FSharpOption<ModifierKeys> EllipseSecondaryModifier => Throttling.StartupValues.EllipseSecondaryModifier;

        internal static FSharpOption<ModifierKeys> RectanglePrimaryModifier => Throttling.StartupValues.RectanglePrimaryModifier;

        internal static FSharpOption<ModifierKeys> RectangleSecondaryModifier => Throttling.StartupValues.RectangleSecondaryModifier;

        internal static FSharpOption<ModifierKeys> ArrowPrimaryModifier => Throttling.StartupValues.ArrowPrimaryModifier;

        internal static FSharpOption<ModifierKeys> ArrowSecondaryModifier => Throttling.StartupValues.ArrowSecondaryModifier;

        internal static FSharpOption<ModifierKeys> TextPrimaryModifier => Throttling.StartupValues.TextPrimaryModifier;

        internal static FSharpOption<ModifierKeys> TextSecondaryModifier => Throttling.StartupValues.TextSecondaryModifier;

        internal static FSharpOption<ModifierKeys> WhiteboardPrimaryModifier => Throttling.StartupValues.WhiteboardPrimaryModifier;

        internal static FSharpOption<ModifierKeys> WhiteboardSecondaryModifier => Throttling.StartupValues.WhiteboardSecondaryModifier;

        internal static FSharpOption<ModifierKeys> BlackboardPrimaryModifier => Throttling.StartupValues.BlackboardPrimaryModifier;

        internal static FSharpOption<ModifierKeys> BlackboardSecondaryModifier => Throttling.StartupValues.BlackboardSecondaryModifier;

        internal static FSharpOption<ModifierKeys> LastColorPrimaryModifier => Throttling.StartupValues.LastColorPrimaryModifier;

        internal static FSharpOption<ModifierKeys> LastColorSecondaryModifier => Throttling.StartupValues.LastColorSecondaryModifier;

        /// <summary>
        /// Wraps func in an ObservableSubscriber, which is an F# function object; applying it to an
        /// observable yields the IDisposable for that subscription.
        /// </summary>
        internal static FSharpFunc<IObservable<T>, IDisposable> SubscribeWith<T>(FSharpFunc<T, Unit> func)
        {
            return new InkWindow.ObservableSubscriber<T>(func);
        }

        /// <summary>
        /// Takes the newest map from strokeHistoryPlusHead and pushes a fresh map built by running
        /// every layer through LayerCopier, so the next edit does not work on the stored snapshot's
        /// map. The Unit argument is unused and lets this serve as a unit-to-unit callback once the
        /// two refs are applied.
        /// </summary>
        internal static void PushCopyOfLatest(FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead, Unit unit)
        {
            FSharpList<FSharpMap<int, Layer>> history = strokeHistoryPlusHead.contents;
            FSharpMap<int, Layer> latest;
            if (history.IsEmpty)
            {
                // With no history yet an empty map is used, so a push still happens and the
                // history gains its first entry.
                latest = MapModule.OfList(FSharpList<Tuple<int, Layer>>.Empty);
            }
            else
            {
                latest = history.Head;
            }
            PushHistoryState(strokeHistory, strokeHistoryPlusHead, MapModule.Map<int, Layer, Layer>(new LayerCopier(), latest));
        }

        /// <summary>
        /// Returns an UndoStateRecorder closed over both history refs and the given index; applying
        /// it to an InkWindow.UndoState returns Unit.
        /// </summary>
        internal static FSharpFunc<InkWindow.UndoState, Unit> CreateUndoStateHandler(FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistory, FSharpRef<FSharpList<FSharpMap<int, Layer>>> strokeHistoryPlusHead, int index)
        {
            return new UndoStateRecorder(strokeHistory, strokeHistoryPlusHead, index);
        }

        /// <summary>
        /// A missing index yields a new layer with zero strokes and zero elements; it is not added
        /// to the map, so the map stays unchanged.
        /// </summary>
        internal static Layer GetLayerAt(int index, FSharpMap<int, Layer> map)
        {
            if (map.ContainsKey(index))
            {
                return map[index];
            }
            return new Layer(new Stroke[0], new UIElement[0]);
        }

        /// <summary>
        /// Date and time use the current culture's short patterns, with "/" and ":" replaced, since
        /// neither is allowed in Windows file names; other separators are left as they are. The
        /// loop starts at count and increases it until the name is free in SaveScreenFolderPath.
        /// For example, with count 1 and an existing unsuffixed file, the second pass tries the
        /// name ending " - 2.png".
        /// </summary>
        internal static string GetScreenshotFileName(ViewModel.ViewModel.SettingsViewModel settingsVewModel, DateTime now, int count)
        {
            string date = now.ToString("d").Replace("/", "-");
            string time = now.ToString("t").Replace(":", ".");
            while (true)
            {
                // Count 1 means no suffix; higher counts are formatted with the invariant culture
                // so the digits do not depend on locale.
                string suffix = count == 1 ? "" : " - " + count.ToString(CultureInfo.InvariantCulture);
                string fileName = string.Format("Screen Shot {0} at {1}{2}.png", date, time, suffix);
                if (!File.Exists(Path.Combine(settingsVewModel.SaveScreenFolderPath.Value, fileName)))
                {
                    return fileName;
                }
                count = count + 1;
            }
        }

        /// <summary>
        /// Unpacks the optional region and the flag, wraps the capture in a delayed async workflow
        /// and starts it without a cancellation token (null is None). The call returns at once and
        /// does not wait for the capture.
        /// </summary>
        internal static void StartScreenshot(ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, Tuple<FSharpOption<Rect>, bool> args)
        {
            FSharpOption<Rect> region = args.Item1;
            bool flag = args.Item2;
            FSharpAsync<Unit> work = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new CaptureScreenWorkflow(viewModel, settingsVewModel, region, flag));
            FSharpAsync.Start(work, null);
        }

        /// <summary>
        /// The HotKeyBinder is curried: it first takes a unit-to-unit action, then an observable of
        /// hotkey tuples (primary modifier, two optional modifiers, key), and returns Unit.
        /// </summary>
        internal static FSharpFunc<FSharpFunc<Unit, Unit>, FSharpFunc<IObservable<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>, Unit>> CreateHotkeyRegistration(ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.SettingsViewModel settingsVewModel, Window parentWindow, SynchronizationContext context, bool proTool)
        {
            return new HotKeyBinder(viewModel, settingsVewModel, parentWindow, context, proTool);
        }

        /// <summary>
        /// The subscriptions ref starts empty and is shared by disposeAll and BrushModeSubscriber,
        /// so the returned cleanup function sees any subscriptions added after this method has
        /// returned. SourceInitialized is routed to ExtendedStyleInitializer and Loaded to
        /// BrushModeSubscriber; both are wired through event add/remove delegate pairs bound to
        /// inkWindow.
        /// </summary>
        internal static FSharpFunc<Unit, Unit> AttachInkWindowEvents(FSharpTypeFunc subscribeOnThread, ViewModel.ViewModel.ToolsViewModel viewModel, Window inkWindow)
        {
            FSharpRef<FSharpList<IDisposable>> subscriptions = new FSharpRef<FSharpList<IDisposable>>(FSharpList<IDisposable>.Empty);
            FSharpFunc<Unit, Unit> disposeAll = new DisposeAllSubscriptions(subscriptions);
            CommonExtensions.AddToObservable<EventArgs>(RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new AddSourceInitializedHandler(inkWindow), new RemoveSourceInitializedHandler(inkWindow), new EventHandlerFactory()), new ExtendedStyleInitializer(inkWindow));
            CommonExtensions.AddToObservable<RoutedEventArgs>(RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(new AddLoadedHandler2(inkWindow), new RemoveLoadedHandler2(inkWindow), new RoutedEventHandlerFactory2()), new BrushModeSubscriber(subscribeOnThread, viewModel, inkWindow, subscriptions));
            return disposeAll;
        }

        /// <summary>
        /// Splits on "." and parses each part as an int, so "1.2.10" gives [1, 2, 10]. Nothing here
        /// catches errors, so an empty or non-numeric part makes the call throw.
        /// </summary>
        internal static int[] ParseVersion(string version)
        {
            string[] parts = version.Split('.');
            int[] numbers = new int[parts.Length];
            for (int i = 0; i < numbers.Length; i = i + 1)
            {
                numbers[i] = LanguagePrimitives.ParseInt32(parts[i]);
            }
            return numbers;
        }

        /// <summary>
        /// Builds a full EPSettings snapshot from both view models plus the current licence and
        /// writes it to "settings.json". The Unit argument is unused.
        /// </summary>
        internal static void SaveSettings(ViewModel.ViewModel.ToolsViewModel viewModel, ViewModel.ViewModel.Lang systemLang, ViewModel.ViewModel.SettingsViewModel settingsVewModel, FSharpRef<FSharpOption<LicenceSettings>> currentLicence, Unit unit)
        {
            // VirtualScreen spans all monitors, so the stored size is the combined desktop bounds,
            // not the primary screen.
            Rectangle virtualScreen = SystemInformation.VirtualScreen;
            FSharpOption<Tuple<int, int>> screenSize = FSharpOption<Tuple<int, int>>.Some(new Tuple<int, int>(virtualScreen.Width, virtualScreen.Height));
            LangugaeMode languageMode;
            // If the chosen language equals the system language, it is stored as System rather
            // than as that specific language value.
            if (viewModel.Lang.Value.Equals(systemLang, LanguagePrimitives.GenericEqualityComparer))
            {
                languageMode = LangugaeMode.System;
            }
            else
            {
                languageMode = LangugaeMode.NewSpecified(viewModel.Lang.Value);
            }
            // Arguments are positional and must match EPSettings' constructor order. Several
            // values are wrapped in Some even though they are always present here, and the fourth
            // argument is always false.
            EPSettings settings = new EPSettings(
                viewModel.PenSize.Value,
                settingsVewModel.RememberContentWhenClosed.Value,
                FSharpOption<bool>.Some(settingsVewModel.HideProTools.Value),
                false,
                settingsVewModel.HotkeysEnabled.Value,
                FSharpOption<ViewModel.ViewModel.Color>.Some(viewModel.CurrentColor.Value),
                settingsVewModel.InkVisibleHotkey.Value,
                settingsVewModel.CursorHotkey.Value,
                settingsVewModel.PencilHotkey.Value,
                settingsVewModel.HighlighterHotkey.Value,
                settingsVewModel.EraserHotkey.Value,
                settingsVewModel.UndoHotkey.Value,
                settingsVewModel.ClearScreenHotkey.Value,
                settingsVewModel.TakeScreenshotHotkey.Value,
                settingsVewModel.StrokeSizeUpHotkey.Value,
                settingsVewModel.StrokeSizeDownHotkey.Value,
                FSharpOption<Hotkey>.Some(settingsVewModel.LineHotKey.Value),
                FSharpOption<Hotkey>.Some(settingsVewModel.EllipseHotKey.Value),
                FSharpOption<Hotkey>.Some(settingsVewModel.RectangleHotKey.Value),
                FSharpOption<Hotkey>.Some(settingsVewModel.ArrowHotKey.Value),
                FSharpOption<Hotkey>.Some(settingsVewModel.TextHotKey.Value),
                FSharpOption<Hotkey>.Some(settingsVewModel.WhiteboardHotKey.Value),
                FSharpOption<Hotkey>.Some(settingsVewModel.BlackboardHotKey.Value),
                FSharpOption<Hotkey>.Some(settingsVewModel.LastColorHotkey.Value),
                screenSize,
                viewModel.WindowPosition.Value,
                currentLicence.contents,
                FSharpOption<ViewModel.ViewModel.SaveScreenShotMode>.Some(settingsVewModel.SaveScreenShotMode.Value),
                FSharpOption<string>.Some(settingsVewModel.SaveScreenFolderPath.Value),
                FSharpOption<bool>.Some(settingsVewModel.ScreenshotOfRegion.Value),
                FSharpOption<bool>.Some(viewModel.LineToolTipShown.Value),
                FSharpOption<bool>.Some(viewModel.EllipseToolTipShown.Value),
                FSharpOption<bool>.Some(viewModel.RectangleToolTipShown.Value),
                FSharpOption<bool>.Some(viewModel.ArrowToolTipShown.Value),
                FSharpOption<LangugaeMode>.Some(languageMode));
            saveFile<EPSettings>("settings.json", settings);
        }

        /// <summary>
        /// Splits on "-" and parses each part as hexadecimal into a ushort, so a part "1A" becomes
        /// 26. Only the first six values are used: extra parts are parsed but dropped. Fewer than
        /// six parts, a null string, non-hex text or a value above FFFF all throw inside the try
        /// block and end up as None.
        /// </summary>
        internal static FSharpOption<Tuple<ushort, ushort, ushort, ushort, ushort, ushort>> TryParseMacAddress(string str)
        {
            try
            {
                string[] parts = str.Split('-');
                ushort[] values = new ushort[parts.Length];
                for (int i = 0; i < values.Length; i = i + 1)
                {
                    values[i] = ushort.Parse(parts[i], NumberStyles.HexNumber);
                }
                return FSharpOption<Tuple<ushort, ushort, ushort, ushort, ushort, ushort>>.Some(new Tuple<ushort, ushort, ushort, ushort, ushort, ushort>(values[0], values[1], values[2], values[3], values[4], values[5]));
            }
            catch (Exception)
            {
                // In F# interop, null is the None case of an option.
                return null;
            }
        }
    }
