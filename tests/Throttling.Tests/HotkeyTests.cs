using System;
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
        vm.WhiteboardMode.OnNext(WhiteboardMode.White);
        toggle.Invoke(null);
        Assert.Equal(WhiteboardMode.Off, vm.WhiteboardMode.Value);
    }
}
