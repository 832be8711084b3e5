/*
 * Saves settings built from fresh view models into a folder of the test's own, then checks
 * selected fields of what comes back: pen size, colour, one hotkey, last screen position, licence,
 * screenshot mode and language. The shared collection keeps other classes that redirect the user
 * folder from running at the same time.
 */
using System;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Xunit;
using static ViewModel.ViewModel;

using Tp = System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>;

/// <summary>What SaveSettings (the quit path) writes from the view models, LoadSettings (the start) reads back.</summary>
[Collection("UserFolder")]
public class SaveSettingsTests : IDisposable
{
    readonly TempUserFolder folder = new TempUserFolder();

    public void Dispose() => folder.Dispose();

    [Fact]
    public void SettingsSavedFromTheViewModelsAreReadBack()
    {
        // Every hotkey is Ctrl+Shift with a different key, so a chord read back into the wrong
        // slot would show up as a different key.
        Tp chord(Key key) => Tuple.Create(ModifierKeys.Control, FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift), (FSharpOption<ModifierKeys>)null, key);
        var tools = new ToolsViewModel(PenSize.Large, new Color(10, 20, 30), Lang.English, true, false, true, false,
                                       FSharpOption<Tuple<int, int>>.Some(Tuple.Create(40, 50)));
        var settings = new SettingsViewModel(chord(Key.D1), chord(Key.D2), chord(Key.D3), chord(Key.D4), chord(Key.D5), chord(Key.D6),
            chord(Key.D7), chord(Key.D8), chord(Key.OemOpenBrackets), chord(Key.OemCloseBrackets), chord(Key.L), chord(Key.E),
            chord(Key.R), chord(Key.A), chord(Key.T), chord(Key.W), chord(Key.B), chord(Key.D9),
            true, true, false, SaveScreenShotMode.Ask, "/tmp", false);
        var licence = FSharpOption<MainApp.LicenceSettings>.Some(new MainApp.LicenceSettings(
            Tuple.Create<ushort, ushort, ushort, ushort, ushort, ushort>(1, 2, 3, 4, 5, 6), new LicenceInfo(LicenceType.Personal, "X")));

        MainApp.SaveSettings(tools, Lang.English, settings, new FSharpRef<FSharpOption<MainApp.LicenceSettings>>(licence), null);
        // LoadSettings is given Defaults as its fallback. Defaults hold Medium, colour (1, 2, 3)
        // and position (1920, 1080), so the asserts below pass only if the file supplied the
        // values.
        var loaded = MainApp.LoadSettings(SettingsTests.Defaults);

        Assert.Equal(PenSize.Large, loaded.BrushSize);
        Assert.Equal(new Color(10, 20, 30), loaded.BrushColor.Value);
        Assert.Equal(chord(Key.B), loaded.BlackboardHotKey.Value);
        // This is the optional (40, 50) passed to the ToolsViewModel constructor.
        Assert.Equal(Tuple.Create(40, 50), loaded.LastScreenPos.Value);
        Assert.Equal(licence.Value, loaded.Licence.Value);
        Assert.Equal(SaveScreenShotMode.Ask, loaded.SaveScreenshotMode.Value);
        // The language reads back as the System mode, even though Lang.English was passed to
        // SaveSettings.
        Assert.True(loaded.Language.Value.IsSystem);
    }
}
