/*
 * Provides the shared temporary user folder and a fixed set of default settings. It also tests
 * loading from a broken settings file and the limits of the pen size steps. TempUserFolder points
 * XDG_CONFIG_HOME at a fresh path under the temp directory for one test instance and restores the
 * earlier value on Dispose. Defaults is also the fallback the save test hands to LoadSettings.
 */
using System;
using System.IO;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Xunit;
using static ViewModel.ViewModel;

using Tp = System.Tuple<System.Windows.Input.ModifierKeys, Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>, System.Windows.Input.Key>;

/// <summary>
/// A temporary application-data folder for the test (Mono reads it from XDG_CONFIG_HOME); the
/// classes that use it share one collection, so they never run at the same time.
/// </summary>
public sealed class TempUserFolder : IDisposable
{
    readonly string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    /// <summary>
    /// A new GUID per instance keeps each test's folder apart. The folder is only named here, not
    /// created.
    /// </summary>
    readonly string config = Path.Combine(Path.GetTempPath(), "settings-tests-" + Guid.NewGuid());

    public TempUserFolder() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);

    public void Dispose()
    {
        // If the variable was unset before, oldConfig is null, and setting it to null removes the
        // variable again.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
        // The check covers tests that never wrote anything, where the folder was never created.
        if (Directory.Exists(config)) Directory.Delete(config, true);
    }
}

[Collection("UserFolder")]
public class SettingsTests : IDisposable
{
    readonly TempUserFolder folder = new TempUserFolder();

    public void Dispose() => folder.Dispose();

    static Tp Chord(Key key, FSharpOption<ModifierKeys> extra) => Tuple.Create(ModifierKeys.Control, extra, (FSharpOption<ModifierKeys>)null, key);

    /// <summary>
    /// Built once and shared with SaveSettingsTests. The load test compares against it by
    /// reference.
    /// </summary>
    internal static readonly MainApp.EPSettings Defaults = DefaultSettings();

    static MainApp.EPSettings DefaultSettings()
    {
        var shift = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
        var some = FSharpOption<Tp>.Some(Chord(Key.L, shift));
        return new MainApp.EPSettings(PenSize.Medium, true, FSharpOption<bool>.Some(false), false, true, FSharpOption<Color>.Some(new Color(1, 2, 3)),
            Chord(Key.D1, shift), Chord(Key.D2, null), Chord(Key.D3, shift), Chord(Key.D4, shift), Chord(Key.D5, shift),
            Chord(Key.D6, shift), Chord(Key.D7, shift), Chord(Key.D8, shift), Chord(Key.OemOpenBrackets, shift),
            Chord(Key.OemCloseBrackets, shift), some, some, null, some, some, some, some, some,
            FSharpOption<Tuple<int, int>>.Some(Tuple.Create(1920, 1080)), null, null,
            FSharpOption<SaveScreenShotMode>.Some(SaveScreenShotMode.PresetFolder), FSharpOption<string>.Some("/tmp"),
            FSharpOption<bool>.Some(true), null, FSharpOption<bool>.Some(false), FSharpOption<bool>.Some(true),
            FSharpOption<bool>.Some(false), FSharpOption<MainApp.LangugaeMode>.Some(MainApp.LangugaeMode.System));
    }

    [Fact]
    public void AnUnreadableSettingsFileGivesTheDefaults()
    {
        Directory.CreateDirectory(MainApp.UserFolder);
        // The JSON stops before its closing braces, so reading it fails.
        File.WriteAllText(Path.Combine(MainApp.UserFolder, "settings.json"), "{\"BrushSize\": {\"Case\": \"Tiny\"");

        // Same rather than Equal: the fallback object itself must be returned when the file cannot
        // be read.
        Assert.Same(Defaults, MainApp.LoadSettings(Defaults));
    }

    [Fact]
    public void PenSizeStepsStopAtTheEnds()
    {
        var vm = new ToolsViewModel(PenSize.Party, white, Lang.English, false, false, false, false, null);
        // From Party, the first step up reaches Huge and the second is held at the top. Five steps
        // down from Huge end at Small, one more than the four the range needs.
        vm.PenSizeUp.OnNext(null);
        vm.PenSizeUp.OnNext(null);
        Assert.Equal(PenSize.Huge, vm.PenSize.Value);
        for (int i = 0; i < 5; i++) vm.PenSizeDown.OnNext(null);
        Assert.Equal(PenSize.Small, vm.PenSize.Value);
    }
}
