/*
 * Runs licence activation against a local test server and checks what happens when activation
 * reports InvalidActivationCode. The licence must then be gone from the status subject, from the
 * in-memory reference and from the saved settings file. The temporary user folder makes the
 * settings write land in a folder of the test's own. The UserFolder collection keeps this class
 * from running alongside the other classes that redirect the same environment variable.
 */
using System;
using System.IO;
using System.Reactive.Subjects;
using System.Windows.Input;
using LicenceServerStandIn;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Xunit;
using static ViewModel.ViewModel;

[Collection("UserFolder")]
public class LicenceActivationTests : IDisposable
{
    /// <summary>
    /// xUnit makes one instance per test, so each test gets a fresh folder, and Dispose restores
    /// the environment afterwards.
    /// </summary>
    readonly TempUserFolder folder = new TempUserFolder();
    public void Dispose() => folder.Dispose();

    [Fact]
    public void ACodeRefusedByTheServerDropsTheStoredLicenceAndLeavesTheUserNotLicenced()
    {
        // One Ctrl+A chord with no extra modifiers fills every hotkey slot of the settings view
        // model below.
        var key = Tuple.Create(ModifierKeys.Control, (FSharpOption<ModifierKeys>)null, (FSharpOption<ModifierKeys>)null, Key.A);
        var viewModel = new ToolsViewModel(PenSize.Medium, white, Lang.English, false, false, false, false, null);
        var settingsViewModel = new SettingsViewModel(key, key, key, key, key, key, key, key, key, key, key, key, key, key, key, key, key, key,
                                                      true, false, false, SaveScreenShotMode.PresetFolder, "", true);
        // The same six-part code is both the licence already stored and the code submitted, so the
        // refusal concerns the licence the user holds.
        var code = Tuple.Create<ushort, ushort, ushort, ushort, ushort, ushort>(0x1a2b, 1, 2, 3, 4, 5);
        // as loadWindow sets them up, with a licence read from settings.json, which is not trusted by itself
        var licencingStatus = new BehaviorSubject<LicencingStatus>(LicencingStatus.NotLicenced);
        var currentLicence = new FSharpRef<FSharpOption<MainApp.LicenceSettings>>(
            FSharpOption<MainApp.LicenceSettings>.Some(new MainApp.LicenceSettings(code, new LicenceInfo(LicenceType.Personal, "Ann"))));
        var activate = new UpgradeViewModel(new MainApp.ActivationCodeHandler(viewModel, Lang.English, settingsViewModel, licencingStatus, currentLicence)).Activate;

        // the activation saves the settings, in a folder of the test's own
        using (var server = new RefusingLicenceServer())
        {
            // The activation is pointed at the local server through this environment variable.
            Environment.SetEnvironmentVariable("LICENCE_SERVER", server.Address);
            var result = FSharpAsync.RunSynchronously(activate.Invoke(code), null, null);
            // The cast throws if activation returned a Success, so it also checks the result case.
            Assert.Equal(ActivationFailure.InvalidActivationCode, ((ActivationResult.Failure)result).Item);
        }
        Assert.True(licencingStatus.Value.IsNotLicenced);
        Assert.Null(currentLicence.contents);
        // Reading settings.json back from the temporary folder shows the dropped licence was also
        // saved, not only changed in memory.
        Assert.Null(MainApp.loadFile<MainApp.EPSettings>("settings.json").Licence);
    }
}
