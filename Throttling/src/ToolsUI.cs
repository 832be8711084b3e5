/*
 * Builds the tools window from ToolsWindow.xaml and binds it both ways to the tools, settings,
 * about and upgrade view models. Each control's event pushes a value into a view-model subject,
 * and a subscription made through show writes that subject's values back onto the controls on the
 * window's dispatcher. createWindow does this wiring in one pass and returns the window. chordOf
 * and chordText turn key presses into stored hotkey tuples and back into text for the editor rows
 * that addHotkeyEditor appends. Closing the window is routed through QuitClicked, and the window's
 * position is read once at creation and written back on each move.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static ViewModel.ViewModel;
using Color = ViewModel.ViewModel.Color;
using ObservableModule = FSharp.Control.Reactive.ObservableModule;
using Hotkey = System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>;

/// <summary>
/// The tools window: the toolbar over the tools view model, and the settings, about and
/// activation pages. Every control writes a view-model subject, and shows the subject's value
/// through a subscription (run on the window's dispatcher, since the overlays, hotkeys and
/// screenshot workflow push from other threads).
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class ToolsUI
{
    /// <summary>
    /// The window the XAML is loaded into: the constructor runs InitializeComponent, which injects
    /// ToolsWindow.xaml, so named elements can be fetched with Get as soon as construction returns.
    /// </summary>
    public class ToolsWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Guards InitializeComponent so a second call does not inject the XAML into the same
        /// window again.
        /// </summary>
        private bool __components_initialized;

        public ToolsWindow()
        {
            ((IComponentConnector)this).InitializeComponent();
        }

        /// <summary>The element named name in ToolsWindow.xaml.</summary>
        public T Get<T>(string name)
        {
            // Lookup is by the element's name in the XAML, so renaming an element there also means
            // changing the matching Get call in createWindow.
            return FsXaml.MemberAccessor.GetNamedMember<T>(this, name);
        }

        /// <summary>
        /// Explicit interface member; the constructor reaches it through the IComponentConnector
        /// cast.
        /// </summary>
        void IComponentConnector.InitializeComponent()
        {
            if (!__components_initialized) {
                __components_initialized = true;
                FsXaml.InjectXaml.@from("ToolsWindow.xaml", true, this);
            }
        }

        /// <summary>
        /// Nothing is connected here: createWindow attaches the handlers in code after fetching the
        /// elements by name.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }
    }

    /// <summary>Runs show with each value of source on the window's thread.</summary>
    static IDisposable show<T>(Window window, IObservable<T> source, Action<T> show)
    {
        // ObserveOn queues each value on the window's dispatcher rather than running show on the
        // pushing thread. A BehaviorSubject source also delivers its current value on subscribe,
        // which is how controls get their initial state. createWindow ignores the returned
        // subscription, so each binding lasts as long as its subject.
        return source.ObserveOn(window.Dispatcher).Subscribe(show);
    }

    /// <summary>
    /// The chord of a key pressed with the modifiers held: the first modifier (Control, Alt, Shift,
    /// Windows in that order), the second if any, then the others; null (no chord) when none is held.
    /// </summary>
    internal static Hotkey chordOf(ModifierKeys held, Key key)
    {
        // The fixed order decides which modifier goes in which slot. For example,
        // Control+Shift+Windows held gives [Control, Shift, Windows], so the result is (Control,
        // Some Shift, Some Windows, key). With all four held, the third slot holds Shift|Windows,
        // combined by the Aggregate.
        var mods = new[] { ModifierKeys.Control, ModifierKeys.Alt, ModifierKeys.Shift, ModifierKeys.Windows }
            .Where(m => (held & m) != 0).ToArray();
        // With no modifier held there is no chord; the editor relies on this null to leave plain
        // keys such as Tab alone.
        if (mods.Length == 0) return null;
        // A null option is F#'s None, so a one-modifier chord is (modifier, None, None, key).
        return new Hotkey(
            mods[0],
            mods.Length > 1 ? FSharpOption<ModifierKeys>.Some(mods[1]) : null,
            mods.Length > 2 ? FSharpOption<ModifierKeys>.Some(mods.Skip(2).Aggregate((a, b) => a | b)) : null,
            key);
    }

    /// <summary>
    /// Turns a chord into display text by joining its modifiers and its key with '+'.
    /// </summary>
    static string chordText(Hotkey chord)
    {
        // Item1 is wrapped as an option so all three slots are filtered alike. None slots and
        // ModifierKeys.None are dropped. A combined flags value prints as "Shift, Windows" and is
        // rewritten to "Shift+Windows", so (Control, Some Alt, Some Shift|Windows, S) reads
        // "Control+Alt+Shift+Windows+S".
        var parts = new[] { (FSharpOption<ModifierKeys>)chord.Item1, chord.Item2, chord.Item3 }
            .Where(m => m != null && m.Value != ModifierKeys.None)
            .Select(m => m.Value.ToString().Replace(", ", "+"));
        // The key always comes last, after the modifiers.
        return string.Join("+", parts.Concat(new[] { chord.Item4.ToString() }));
    }

    /// <summary>
    /// A read-only box showing the chord; while it has the keyboard focus the global hotkeys are
    /// suspended (so the chord reaches the box), and the first non-modifier key pressed, with the
    /// modifiers held, becomes the chord; a key pressed with no modifier is left alone (Tab moves on).
    /// </summary>
    static void addHotkeyEditor(Window window, Grid grid, string label, BehaviorSubject<Hotkey> hotkey,
                                BehaviorSubject<bool> suspended)
    {
        // The new row's index is the row count before adding, so each call appends one row below
        // the earlier editors: label in column 0, box in column 1.
        int row = grid.RowDefinitions.Count;
        grid.RowDefinitions.Add(new RowDefinition());
        var text = new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 6, 0) };
        var box = new TextBox { IsReadOnly = true, IsReadOnlyCaretVisible = false, Margin = new Thickness(1) };
        Grid.SetRow(text, row);
        Grid.SetRow(box, row);
        Grid.SetColumn(box, 1);
        grid.Children.Add(text);
        grid.Children.Add(box);

        // All editors share one suspension subject. When focus moves straight from one box to
        // another, WPF raises LostKeyboardFocus on the old box (false) before GotKeyboardFocus on
        // the new one (true), so the suspension stays on.
        box.GotKeyboardFocus += (s, e) => suspended.OnNext(true);
        box.LostKeyboardFocus += (s, e) => suspended.OnNext(false);
        box.PreviewKeyDown += (s, e) => {
            // With Alt held the key arrives as Key.System and the real key is in SystemKey;
            // without this, an Alt chord would be recorded with the key System.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var chord = chordOf(Keyboard.Modifiers, key);
            // No modifier held: the event stays unhandled, so the key keeps its normal effect.
            if (chord == null) return;
            // A lone modifier press also yields a chord, because that modifier is held. It is
            // consumed here but not stored by the switch below, so capture waits for the
            // non-modifier key.
            e.Handled = true;
            switch (key) {
                case Key.LeftCtrl: case Key.RightCtrl: case Key.LeftAlt: case Key.RightAlt:
                case Key.LeftShift: case Key.RightShift: case Key.LWin: case Key.RWin:
                    return;
            }
            // Storing the chord in the subject updates the box through the subscription below, not
            // directly.
            hotkey.OnNext(chord);
            // Leaving the box ends the capture (and the suspension).
            Keyboard.ClearFocus();
        };
        // The box shows whatever chord the subject holds, including the value it has when the
        // editor is created.
        show(window, hotkey, chord => box.Text = chordText(chord));
    }

    /// <summary>
    /// Any status other than Licenced reads "Not licensed".
    /// </summary>
    static string licenceText(LicencingStatus status)
    {
        if (status is LicencingStatus.Licenced licenced)
            return "Licensed: " + Licensing.licenceTypeToStr(licenced.Item.licenceType) + " licence, " + licenced.Item.licenceeName;
        return "Not licensed";
    }

    /// <summary>
    /// A result that is not Success is read as a Failure. Its reason picks the message, and a
    /// reason matching none of the three checks falls to the unreadable-answer text.
    /// </summary>
    static string activationText(ActivationResult result)
    {
        if (result is ActivationResult.Success success)
            return "Activated. " + licenceText(LicencingStatus.NewLicenced(success.Item));
        var failure = ((ActivationResult.Failure)result).Item;
        if (failure.Equals(ActivationFailure.InvalidActivationCode)) return "This activation code is not valid.";
        if (failure.Equals(ActivationFailure.TooManyDevicesActivated)) return "This code is already activated on too many devices.";
        if (failure.Equals(ActivationFailure.NetworkError)) return "The licence server could not be reached.";
        return "The licence server's answer could not be read.";
    }

    public static Window createWindow(ToolsViewModel viewModel, SettingsViewModel settingsVewModel,
                                      AboutViewModel aboutViewModel, UpgradeViewModel upgradeViewModel)
    {
        // The XAML is injected during construction, so every Get below finds its element.
        var window = new ToolsWindow();

        // toolbar: tools
        var tools = new[] {
            Tuple.Create("cursorButton", BrushMode.Cursor), Tuple.Create("penButton", BrushMode.Pen),
            Tuple.Create("highlighterButton", BrushMode.Highlighter), Tuple.Create("eraserButton", BrushMode.Eraser),
            Tuple.Create("lineButton", BrushMode.Line), Tuple.Create("ellipseButton", BrushMode.Ellipse),
            Tuple.Create("rectangleButton", BrushMode.Rectangle), Tuple.Create("arrowButton", BrushMode.Arrow),
            Tuple.Create("textButton", BrushMode.Text)
        };
        // A click toggles a ToggleButton's own IsChecked, but the BrushMode subscription below
        // resets every tool button from the mode. Clicking the active tool therefore leaves it
        // checked, since the subject emits again even for the same value.
        foreach (var tool in tools) {
            var button = window.Get<ToggleButton>(tool.Item1);
            var mode = tool.Item2;
            button.Click += (s, e) => viewModel.BrushMode.OnNext(mode);
        }
        // The screenshot button goes through TakeScreenshotClicked, which (for a region) turns the
        // brush to Screenshot, or captures the whole screen at once.
        var screenshotButton = window.Get<ToggleButton>("screenshotButton");
        screenshotButton.Click += (s, e) => {
            // null is F#'s unit value, the payload of a click signal.
            viewModel.TakeScreenshotClicked.OnNext(null);
            // The click toggled the button: it shows the brush again (a full-screen capture
            // leaves the brush as it was).
            screenshotButton.IsChecked = viewModel.BrushMode.Value.Equals(BrushMode.Screenshot);
        };
        // For each mode, the button with that mode is checked and the others are unchecked.
        // Screenshot mode checks only the screenshot button.
        show(window, viewModel.BrushMode, mode => {
            foreach (var tool in tools)
                window.Get<ToggleButton>(tool.Item1).IsChecked = mode.Equals(tool.Item2);
            screenshotButton.IsChecked = mode.Equals(BrushMode.Screenshot);
        });

        // toolbar: pen sizes
        var sizes = new[] {
            Tuple.Create("smallButton", PenSize.Small), Tuple.Create("mediumButton", PenSize.Medium),
            Tuple.Create("largeButton", PenSize.Large), Tuple.Create("partyButton", PenSize.Party),
            Tuple.Create("hugeButton", PenSize.Huge)
        };
        // Same scheme as the tools: the click pushes the size, and the subscription decides which
        // size button shows checked.
        foreach (var size in sizes) {
            var penSize = size.Item2;
            window.Get<ToggleButton>(size.Item1).Click += (s, e) => viewModel.PenSize.OnNext(penSize);
        }
        show(window, viewModel.PenSize, penSize => {
            foreach (var size in sizes)
                window.Get<ToggleButton>(size.Item1).IsChecked = penSize.Equals(size.Item2);
        });

        // toolbar: colours
        var colourPanel = window.Get<WrapPanel>("colourPanel");
        // A fixed palette of seven colours. The current colour is matched by equality, so a colour
        // outside this list leaves every border at 1.
        var colours = new[] {
            new Color(0, 0, 0), new Color(255, 255, 255), new Color(230, 30, 30), new Color(255, 200, 0),
            new Color(40, 180, 60), new Color(30, 100, 230), new Color(160, 60, 200)
        };
        // Select has side effects (creating each button and adding it to the panel); ToArray runs
        // them exactly once, since enumerating the query again would create a fresh set of
        // buttons.
        var colourButtons = colours.Select(colour => {
            var button = new Button {
                Width = 22, Height = 22, BorderBrush = Brushes.Gray,
                Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(colour.Red, colour.Green, colour.Blue))
            };
            button.Click += (s, e) => viewModel.CurrentColor.OnNext(colour);
            colourPanel.Children.Add(button);
            return button;
        }).ToArray();
        // Index i pairs each button with its colour, because both arrays come from the same list
        // in the same order.
        show(window, viewModel.CurrentColor, current => {
            for (int i = 0; i < colours.Length; i++)
                colourButtons[i].BorderThickness = new Thickness(current.Equals(colours[i]) ? 3 : 1);
        });

        // toolbar: actions
        window.Get<Button>("undoButton").Click += (s, e) => viewModel.UndoClicked.OnNext(null);
        window.Get<Button>("clearButton").Click += (s, e) => viewModel.ClearClicked.OnNext(null);
        window.Get<Button>("quitButton").Click += (s, e) => viewModel.QuitClicked.OnNext(null);
        // Closing the window quits as the quit button does (saving the settings), unless the quit
        // already runs: its shutdown closes the window too.
        var quitting = false;
        // Any QuitClicked value sets the flag, including the one the Closing handler pushes, so a
        // Close during the quit is allowed through.
        viewModel.QuitClicked.Subscribe(_ => quitting = true);
        window.Closing += (s, e) => {
            // The first close attempt is cancelled and turned into a quit.
            if (!quitting) {
                e.Cancel = true;
                viewModel.QuitClicked.OnNext(null);
            }
        };
        var whiteboardButton = window.Get<ToggleButton>("whiteboardButton");
        var blackboardButton = window.Get<ToggleButton>("blackboardButton");
        // A board button turns its board on, or off when it is already on.
        whiteboardButton.Click += (s, e) => viewModel.WhiteboardMode.OnNext(
            viewModel.WhiteboardMode.Value.Equals(WhiteboardMode.White) ? WhiteboardMode.Off : WhiteboardMode.White);
        blackboardButton.Click += (s, e) => viewModel.WhiteboardMode.OnNext(
            viewModel.WhiteboardMode.Value.Equals(WhiteboardMode.Black) ? WhiteboardMode.Off : WhiteboardMode.Black);
        // Off leaves both board buttons unchecked.
        show(window, viewModel.WhiteboardMode, board => {
            whiteboardButton.IsChecked = board.Equals(WhiteboardMode.White);
            blackboardButton.IsChecked = board.Equals(WhiteboardMode.Black);
        });
        var hideInkButton = window.Get<ToggleButton>("hideInkButton");
        // The button is checked while ink is hidden, so its state is the inverse of InkVisible.
        hideInkButton.Click += (s, e) => viewModel.InkVisible.OnNext(!viewModel.InkVisible.Value);
        show(window, viewModel.InkVisible, visible => hideInkButton.IsChecked = !visible);

        // pro tools: usable only with a licence (as their hotkeys), hidden by the setting
        var proButtons = new[] { "lineButton", "ellipseButton", "rectangleButton", "arrowButton", "textButton",
                                 "whiteboardButton", "blackboardButton" }.Select(name => window.Get<ToggleButton>(name)).ToArray();
        // combineLatest emits only once both subjects have a value. Item1 (isPro) enables the pro
        // buttons and Item2 (HideProTools) collapses them. For example, isPro false and
        // HideProTools false gives visible but disabled buttons.
        show(window, ObservableModule.combineLatest<bool, bool>(viewModel.isPro, settingsVewModel.HideProTools), state => {
            foreach (var button in proButtons) {
                button.IsEnabled = state.Item1;
                button.Visibility = state.Item2 ? Visibility.Collapsed : Visibility.Visible;
            }
        });

        // A click on an overlay activates it and raises it over the toolbar: the toolbar goes back on
        // top, without taking the focus, when it loses the focus and after each pen stroke.
        Action raise = () => { window.Topmost = false; window.Topmost = true; };
        // Switching Topmost off and on puts the toolbar back on top. After Deactivated it is
        // queued on the dispatcher instead of running inside the event.
        window.Deactivated += (s, e) => window.Dispatcher.BeginInvoke(raise);
        show(window, viewModel.PenStrokeCompleted, _ => raise());

        // While the user draws on an overlay the toolbar fades and lets the pointer through.
        show(window, viewModel.InkWindowPressed, pressed => {
            window.Opacity = pressed ? 0.3 : 1.0;
            window.IsHitTestVisible = !pressed;
        });

        // settings: hotkeys
        var hotkeyGrid = window.Get<Grid>("hotkeyGrid");
        // This list's order is the row order of the editors in the hotkey grid.
        var hotkeys = new[] {
            Tuple.Create("Hide ink", settingsVewModel.InkVisibleHotkey), Tuple.Create("Cursor", settingsVewModel.CursorHotkey),
            Tuple.Create("Pen", settingsVewModel.PencilHotkey), Tuple.Create("Highlighter", settingsVewModel.HighlighterHotkey),
            Tuple.Create("Eraser", settingsVewModel.EraserHotkey), Tuple.Create("Undo", settingsVewModel.UndoHotkey),
            Tuple.Create("Clear screen", settingsVewModel.ClearScreenHotkey), Tuple.Create("Screenshot", settingsVewModel.TakeScreenshotHotkey),
            Tuple.Create("Bigger stroke", settingsVewModel.StrokeSizeUpHotkey), Tuple.Create("Smaller stroke", settingsVewModel.StrokeSizeDownHotkey),
            Tuple.Create("Line", settingsVewModel.LineHotKey), Tuple.Create("Ellipse", settingsVewModel.EllipseHotKey),
            Tuple.Create("Rectangle", settingsVewModel.RectangleHotKey), Tuple.Create("Arrow", settingsVewModel.ArrowHotKey),
            Tuple.Create("Text", settingsVewModel.TextHotKey), Tuple.Create("Whiteboard", settingsVewModel.WhiteboardHotKey),
            Tuple.Create("Blackboard", settingsVewModel.BlackboardHotKey), Tuple.Create("Last colour", settingsVewModel.LastColorHotkey)
        };
        foreach (var hotkey in hotkeys)
            addHotkeyEditor(window, hotkeyGrid, hotkey.Item1, hotkey.Item2, settingsVewModel.HotkeysTemporailySuspended);

        // settings: switches
        var checks = new[] {
            Tuple.Create("hotkeysEnabledCheck", settingsVewModel.HotkeysEnabled),
            Tuple.Create("rememberContentCheck", settingsVewModel.RememberContentWhenClosed),
            Tuple.Create("hideProToolsCheck", settingsVewModel.HideProTools),
            Tuple.Create("screenshotOfRegionCheck", settingsVewModel.ScreenshotOfRegion)
        };
        // On Click, IsChecked already holds the new state; comparing with true turns an
        // indeterminate (null) state into false.
        foreach (var check in checks) {
            var box = window.Get<CheckBox>(check.Item1);
            var subject = check.Item2;
            box.Click += (s, e) => subject.OnNext(box.IsChecked == true);
            show(window, subject, value => box.IsChecked = value);
        }

        // settings: screenshot mode and folder
        var askRadio = window.Get<RadioButton>("askRadio");
        var presetFolderRadio = window.Get<RadioButton>("presetFolderRadio");
        askRadio.Click += (s, e) => settingsVewModel.SaveScreenShotMode.OnNext(SaveScreenShotMode.Ask);
        presetFolderRadio.Click += (s, e) => settingsVewModel.SaveScreenShotMode.OnNext(SaveScreenShotMode.PresetFolder);
        show(window, settingsVewModel.SaveScreenShotMode, mode => {
            askRadio.IsChecked = mode.Equals(SaveScreenShotMode.Ask);
            presetFolderRadio.IsChecked = mode.Equals(SaveScreenShotMode.PresetFolder);
        });
        var folderBox = window.Get<TextBox>("folderBox");
        // The guard here and the one in the subscription below stop a loop: a typed path is pushed
        // once, and the subscription's write-back is skipped because the text already matches.
        folderBox.TextChanged += (s, e) => {
            if (folderBox.Text != settingsVewModel.SaveScreenFolderPath.Value)
                settingsVewModel.SaveScreenFolderPath.OnNext(folderBox.Text);
        };
        show(window, settingsVewModel.SaveScreenFolderPath, path => {
            if (folderBox.Text != path)
                folderBox.Text = path;
        });
        window.Get<Button>("browseButton").Click += (s, e) => {
            // The dialog opens at the stored folder; cancelling leaves the path unchanged.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = settingsVewModel.SaveScreenFolderPath.Value }) {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    settingsVewModel.SaveScreenFolderPath.OnNext(dialog.SelectedPath);
            }
        };

        // settings: language, one item per case of Lang
        var languageCombo = window.Get<ComboBox>("languageCombo");
        // The combo offers only the cases listed here, each item tagged with its Lang value.
        foreach (var lang in new[] { Lang.English })
            languageCombo.Items.Add(new ComboBoxItem { Content = lang.ToString(), Tag = lang });
        languageCombo.SelectionChanged += (s, e) => {
            // Skipping a language equal to the current one keeps the subscription's own
            // SelectedItem change from pushing the same value back.
            if (languageCombo.SelectedItem is ComboBoxItem item && !item.Tag.Equals(viewModel.Lang.Value))
                viewModel.Lang.OnNext((Lang)item.Tag);
        };
        // A language with no matching item gives null, which clears the selection.
        show(window, viewModel.Lang, lang =>
            languageCombo.SelectedItem = languageCombo.Items.Cast<ComboBoxItem>().FirstOrDefault(item => item.Tag.Equals(lang)));

        // about
        var versionText = window.Get<TextBlock>("versionText");
        var betaText = window.Get<TextBlock>("betaText");
        var licenceTextBlock = window.Get<TextBlock>("licenceText");
        // The version tuple (1, 2, 3) reads "Version 1.2.3".
        show(window, aboutViewModel.CurrentVersion, v => versionText.Text = string.Format("Version {0}.{1}.{2}", v.Item1, v.Item2, v.Item3));
        show(window, aboutViewModel.IsBeta, beta => betaText.Visibility = beta ? Visibility.Visible : Visibility.Collapsed);
        show(window, aboutViewModel.LicencingStatus, status => licenceTextBlock.Text = licenceText(status));

        // activation
        var activationBox = window.Get<TextBox>("activationBox");
        var activateButton = window.Get<Button>("activateButton");
        var activationMessage = window.Get<TextBlock>("activationMessage");
        Action activate = () => {
            // A null result means None: the text did not parse, nothing is sent, and the format
            // message is shown.
            var code = MainApp.TryParseMacAddress(activationBox.Text.Trim());
            if (code == null) {
                activationMessage.Text = "The code must read xxxx-xxxx-xxxx-xxxx-xxxx-xxxx (hexadecimal digits).";
                return;
            }
            activationMessage.Text = "Activating...";
            // Disabled until the attempt finishes, so a second click or Enter cannot start another
            // activation alongside it.
            activateButton.IsEnabled = false;
            // activate runs in a UI event handler, so FromCurrentSynchronizationContext captures
            // the window's context and the continuation can touch the controls. A failed task
            // carries its exception wrapped, hence InnerException.
            FSharpAsync.StartAsTask(upgradeViewModel.Activate.Invoke(code.Value), null, null).ContinueWith(task => {
                activateButton.IsEnabled = true;
                activationMessage.Text = task.IsFaulted ? "Activation failed: " + task.Exception.InnerException.Message
                                                        : activationText(task.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        };
        activateButton.Click += (s, e) => activate();
        // Enter in the code box activates, like the button.
        activationBox.KeyDown += (s, e) => { if (e.Key == Key.Enter) activate(); };

        // the update screen
        show(window, viewModel.ShowUpdateScreen, info => {
            var answer = MessageBox.Show(window,
                string.Format("A new version is available.\n\nCurrent version: {0}\nLatest version: {1}\n\nDownload it now?",
                              info.currentVersion, info.latestVersion),
                "Update", MessageBoxButton.YesNo, MessageBoxImage.Information);
            // Only a Yes answer passes the download URL to Process.Start.
            if (answer == MessageBoxResult.Yes)
                Process.Start(info.downloadUrl);
        });

        // the save dialog of a screenshot: the writer gets the created file's stream
        show(window, viewModel.getScreenShotSaveStream, write => {
            // The writer is called only if the user confirms a file name. It writes into the
            // created file, which the using block closes once the writer returns; cancelling
            // writes nothing.
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "PNG image (*.png)|*.png", DefaultExt = ".png", FileName = "Screen Shot.png" };
            if (dialog.ShowDialog(window) == true) {
                using (var stream = File.Create(dialog.FileName))
                    write.Invoke(stream);
            }
        });

        // the window's position
        var position = viewModel.WindowPosition.Value;
        // With no stored position (None), the window keeps the startup location from the XAML.
        if (position != null) {
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = position.Value.Item1;
            window.Top = position.Value.Item2;
        }
        // Left and Top are truncated to int when stored, so a position of 120.7 is saved as 120.
        window.LocationChanged += (s, e) => viewModel.WindowPosition.OnNext(
            FSharpOption<Tuple<int, int>>.Some(new Tuple<int, int>((int)window.Left, (int)window.Top)));

        return window;
    }
}
