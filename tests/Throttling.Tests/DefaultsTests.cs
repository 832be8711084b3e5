using System;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Xunit;
using SV = Throttling.StartupValues;

/// <summary>
/// Main cannot run under Mono (it starts WPF), so this sets the startup cells in Main's order and
/// reads each default name where Main reads it: every default chord must get Shift beside Ctrl.
/// </summary>
public class DefaultsTests
{
    static readonly FSharpOption<ModifierKeys> Shift = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);

    // Each name pair must read the cells Main set just before it (a name joined to a cell set
    // later still reads null here, since the cells are set one pair at a time).
    static void Set(Action<FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>> cells, Func<FSharpOption<ModifierKeys>> first, Func<FSharpOption<ModifierKeys>> second)
    {
        cells(Shift, null);
        Assert.Equal(Shift, first());
        Assert.Null(second());
    }

    [Fact]
    public void EveryDefaultChordCarriesShiftBesideCtrl()
    {
        foreach (var f in typeof(SV).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
            if (f.FieldType == typeof(FSharpOption<ModifierKeys>)) f.SetValue(null, null);

        Set((p, s) => { SV.PrimaryModifier = p; SV.SecondaryModifier = s; }, () => MainApp.DefaultModifierOne, () => MainApp.DefaultModifierTwo);
        Set((p, s) => { SV.EndPrimaryModifier = p; SV.EndSecondaryModifier = s; }, () => MainApp.DefaultModifierThree, () => MainApp.DefaultModifierFour);
        Set((p, s) => { SV.HomePrimaryModifier = p; SV.HomeSecondaryModifier = s; }, () => MainApp.DefaultModifierFive, () => MainApp.DefaultModifierSix);
        Set((p, s) => { SV.LeftPrimaryModifier = p; SV.LeftSecondaryModifier = s; }, () => MainApp.DefaultModifierSeven, () => MainApp.DefaultModifierEight);
        Set((p, s) => { SV.UpPrimaryModifier = p; SV.UpSecondaryModifier = s; }, () => MainApp.DefaultModifierNine, () => MainApp.DefaultModifierTen);
        Set((p, s) => { SV.RightPrimaryModifier = p; SV.RightSecondaryModifier = s; }, () => MainApp.DefaultModifierEleven, () => MainApp.DefaultModifierTwelve);
        Set((p, s) => { SV.DownPrimaryModifier = p; SV.DownSecondaryModifier = s; }, () => MainApp.DefaultModifierThirteen, () => MainApp.DefaultModifierFourteen);
        Set((p, s) => { SV.SelectPrimaryModifier = p; SV.SelectSecondaryModifier = s; }, () => MainApp.DefaultModifierFifteen, () => MainApp.DefaultModifierSixteen);
        Set((p, s) => { SV.PrintPrimaryModifier = p; SV.PrintSecondaryModifier = s; }, () => MainApp.DefaultModifierSeventeen, () => MainApp.DefaultModifierEighteen);
        Set((p, s) => { SV.ExtraPrimaryModifier1 = p; SV.ExtraSecondaryModifier1 = s; }, () => MainApp.DefaultModifierNineteen, () => MainApp.ModifierOption1);
        Set((p, s) => { SV.ShortcutSlot1PrimaryModifier = p; SV.ShortcutSlot1SecondaryModifier = s; }, () => MainApp.ModifierOption2, () => MainApp.ModifierOption3);
        Set((p, s) => { SV.ShortcutSlot2PrimaryModifier = p; SV.ShortcutSlot2SecondaryModifier = s; }, () => MainApp.ModifierOption4, () => MainApp.ModifierOption5);
        Set((p, s) => { SV.ShortcutSlot3PrimaryModifier = p; SV.ShortcutSlot3SecondaryModifier = s; }, () => MainApp.ModifierOption6, () => MainApp.ModifierOption7);
        Set((p, s) => { SV.ShortcutSlot4PrimaryModifier = p; SV.ShortcutSlot4SecondaryModifier = s; }, () => MainApp.ModifierOption8, () => MainApp.ModifierOption9);
        Set((p, s) => { SV.ShortcutSlot5PrimaryModifier = p; SV.ShortcutSlot5SecondaryModifier = s; }, () => MainApp.ModifierOption10, () => MainApp.ModifierOption11);
        Set((p, s) => { SV.ShortcutSlot6PrimaryModifier = p; SV.ShortcutSlot6SecondaryModifier = s; }, () => MainApp.ModifierOption12, () => MainApp.ModifierOption13);
        Set((p, s) => { SV.ShortcutSlot7PrimaryModifier = p; SV.ShortcutSlot7SecondaryModifier = s; }, () => MainApp.ModifierOption14, () => MainApp.ModifierOption15);
        Set((p, s) => { SV.ShortcutSlot8PrimaryModifier = p; SV.ShortcutSlot8SecondaryModifier = s; }, () => MainApp.ModifierOption16, () => MainApp.ModifierOption17);
    }
}
