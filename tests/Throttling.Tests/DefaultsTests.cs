/*
 * Tests the default hotkey chords without running Main. It first clears every non-public static
 * field of StartupValues that holds an optional modifier. Then, one pair at a time and in a fixed
 * order, it stores Shift as the primary modifier and None as the secondary, and reads the matching
 * pair of names on MainApp. Each name must give back exactly what its pair of cells holds at that
 * moment. A name bound to the wrong cell, or to a cell of a later pair, fails one of the two
 * asserts.
 */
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
    /// <summary>
    /// One shared Some Shift. F# options compare by value, so Assert.Equal would also accept an
    /// equal option built elsewhere.
    /// </summary>
    static readonly FSharpOption<ModifierKeys> Shift = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);

    // Each name pair must read the cells Main set just before it (a name joined to a cell set
    // later still reads null here, since the cells are set one pair at a time).
    static void Set(Action<FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>> cells, Func<FSharpOption<ModifierKeys>> first, Func<FSharpOption<ModifierKeys>> second)
    {
        // Null is None for an F# option, so the secondary cell counts as unset and second() must
        // pass that None through unchanged.
        cells(Shift, null);
        Assert.Equal(Shift, first());
        Assert.Null(second());
    }

    [Fact]
    public void EveryDefaultChordCarriesShiftBesideCtrl()
    {
        // Writing null to each field stores None. A name wrongly joined to a later pair's cell
        // then reads None and fails, instead of passing on a Shift left behind by an earlier test
        // in the same process.
        foreach (var f in typeof(SV).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
            if (f.FieldType == typeof(FSharpOption<ModifierKeys>)) f.SetValue(null, null);

        // Eighteen pairs, one per tool or action chord. Each lambda writes the primary and
        // secondary cells of one StartupValues pair, and the two readers fetch the MainApp names
        // that must mirror those cells.
        Set((p, s) => { SV.InkVisiblePrimaryModifier = p; SV.InkVisibleSecondaryModifier = s; }, () => MainApp.InkVisiblePrimaryModifier, () => MainApp.InkVisibleSecondaryModifier);
        Set((p, s) => { SV.CursorPrimaryModifier = p; SV.CursorSecondaryModifier = s; }, () => MainApp.CursorPrimaryModifier, () => MainApp.CursorSecondaryModifier);
        Set((p, s) => { SV.PencilPrimaryModifier = p; SV.PencilSecondaryModifier = s; }, () => MainApp.PencilPrimaryModifier, () => MainApp.PencilSecondaryModifier);
        Set((p, s) => { SV.HighlighterPrimaryModifier = p; SV.HighlighterSecondaryModifier = s; }, () => MainApp.HighlighterPrimaryModifier, () => MainApp.HighlighterSecondaryModifier);
        Set((p, s) => { SV.EraserPrimaryModifier = p; SV.EraserSecondaryModifier = s; }, () => MainApp.EraserPrimaryModifier, () => MainApp.EraserSecondaryModifier);
        Set((p, s) => { SV.UndoPrimaryModifier = p; SV.UndoSecondaryModifier = s; }, () => MainApp.UndoPrimaryModifier, () => MainApp.UndoSecondaryModifier);
        Set((p, s) => { SV.ClearPrimaryModifier = p; SV.ClearSecondaryModifier = s; }, () => MainApp.ClearPrimaryModifier, () => MainApp.ClearSecondaryModifier);
        Set((p, s) => { SV.ScreenshotPrimaryModifier = p; SV.ScreenshotSecondaryModifier = s; }, () => MainApp.ScreenshotPrimaryModifier, () => MainApp.ScreenshotSecondaryModifier);
        Set((p, s) => { SV.StrokeSizeUpPrimaryModifier = p; SV.StrokeSizeUpSecondaryModifier = s; }, () => MainApp.StrokeSizeUpPrimaryModifier, () => MainApp.StrokeSizeUpSecondaryModifier);
        Set((p, s) => { SV.StrokeSizeDownPrimaryModifier = p; SV.StrokeSizeDownSecondaryModifier = s; }, () => MainApp.StrokeSizeDownPrimaryModifier, () => MainApp.StrokeSizeDownSecondaryModifier);
        Set((p, s) => { SV.LinePrimaryModifier = p; SV.LineSecondaryModifier = s; }, () => MainApp.LinePrimaryModifier, () => MainApp.LineSecondaryModifier);
        Set((p, s) => { SV.EllipsePrimaryModifier = p; SV.EllipseSecondaryModifier = s; }, () => MainApp.EllipsePrimaryModifier, () => MainApp.EllipseSecondaryModifier);
        Set((p, s) => { SV.RectanglePrimaryModifier = p; SV.RectangleSecondaryModifier = s; }, () => MainApp.RectanglePrimaryModifier, () => MainApp.RectangleSecondaryModifier);
        Set((p, s) => { SV.ArrowPrimaryModifier = p; SV.ArrowSecondaryModifier = s; }, () => MainApp.ArrowPrimaryModifier, () => MainApp.ArrowSecondaryModifier);
        Set((p, s) => { SV.TextPrimaryModifier = p; SV.TextSecondaryModifier = s; }, () => MainApp.TextPrimaryModifier, () => MainApp.TextSecondaryModifier);
        Set((p, s) => { SV.WhiteboardPrimaryModifier = p; SV.WhiteboardSecondaryModifier = s; }, () => MainApp.WhiteboardPrimaryModifier, () => MainApp.WhiteboardSecondaryModifier);
        Set((p, s) => { SV.BlackboardPrimaryModifier = p; SV.BlackboardSecondaryModifier = s; }, () => MainApp.BlackboardPrimaryModifier, () => MainApp.BlackboardSecondaryModifier);
        Set((p, s) => { SV.LastColorPrimaryModifier = p; SV.LastColorSecondaryModifier = s; }, () => MainApp.LastColorPrimaryModifier, () => MainApp.LastColorSecondaryModifier);
    }
}
