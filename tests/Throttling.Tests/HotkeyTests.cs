/*
 * Checks three hotkey helpers: MainApp.HotkeyEnabledFilter, which decides from a (licensed,
 * enabled) pair whether a chord is registered; MainApp.BlackboardHotkeyAction, which flips a
 * ToolsViewModel's WhiteboardMode; and ToolsUI.chordOf, which turns held modifiers and a key into
 * a chord or None.
 */
using System;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Xunit;
using static ViewModel.ViewModel;

public class HotkeyTests
{
    [Theory]
    // proTool, licensed, hotkeys enabled → registered
    [InlineData(true, true, true, true)]
    [InlineData(true, false, true, false)]
    [InlineData(false, false, true, true)]
    [InlineData(false, true, false, false)]
    [InlineData(true, true, false, false)]
    public void AChordIsOnWithTheSettingAndAProToolsChordOnlyWithALicence(bool proTool, bool licensed, bool enabled, bool expected)
    {
        // From the rows: a pro tool needs both the licence and the setting (true, false, true
        // gives false), while an ordinary chord follows the setting alone (false, false, true
        // gives true).
        Assert.Equal(expected, new MainApp.HotkeyEnabledFilter(proTool).Invoke(Tuple.Create(licensed, enabled)));
    }

    [Fact]
    public void TheBlackboardChordTurnsTheBoardOnFromOffAndOffFromEitherBoard()
    {
        var vm = new ToolsViewModel(PenSize.Medium, new Color(0, 0, 0), Lang.English, false, false, false, false, null);
        var toggle = new MainApp.BlackboardHotkeyAction(vm);
        toggle.Invoke(null);
        Assert.Equal(WhiteboardMode.Black, vm.WhiteboardMode.Value);
        toggle.Invoke(null);
        Assert.Equal(WhiteboardMode.Off, vm.WhiteboardMode.Value);
        // Setting White directly shows that the chord also turns off the white board, not only its
        // own black one.
        vm.WhiteboardMode.OnNext(WhiteboardMode.White);
        toggle.Invoke(null);
        Assert.Equal(WhiteboardMode.Off, vm.WhiteboardMode.Value);
    }

    [Fact]
    public void AKeyPressedWithNoModifierIsNoChord()
    {
        // The chord box leaves such a key alone (Tab moves on); with modifiers the first held leads.
        Assert.Null(ToolsUI.chordOf(ModifierKeys.None, Key.Tab));
        Assert.Equal(Tuple.Create(ModifierKeys.Control, FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift), (FSharpOption<ModifierKeys>)null, Key.K),
                     ToolsUI.chordOf(ModifierKeys.Shift | ModifierKeys.Control, Key.K));
    }
}
