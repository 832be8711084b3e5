/*
 * Exposes the startup defaults to the rest of MainApp as read-only properties. Each getter reads
 * the matching StartupValues member on every access instead of copying it once, so a reader sees
 * whatever that member holds at the moment of the read. Modifier defaults are F# options, and each
 * hotkey default is a Tp tuple, the same shape EPSettings stores hotkeys in.
 */
using System;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using static ViewModel.ViewModel;

using Tp = System.Tuple<
    System.Windows.Input.ModifierKeys,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    System.Windows.Input.Key>;
using StartupValues = Throttling.StartupValues;

static public partial class MainApp
{
    /// <summary>
    /// The startup defaults under the names Main reads them by: each is the StartupValues cell
    /// that Main sets just before reading the name.
    /// </summary>
    internal static PenSize DefaultPenSize => StartupValues.DefaultPenSize;
    /// <summary>
    /// An FSharpOption that is null means None, so there is no default here; loadWindow then falls
    /// back further through OrDefault, for example to false for HideProTools.
    /// </summary>
    internal static FSharpOption<bool> DefaultHideProTools => StartupValues.DefaultHideProTools;
    internal static FSharpOption<Color> DefaultBrushColor => StartupValues.DefaultBrushColor;
    /// <summary>
    /// For each action there is a primary and a secondary modifier option, and a null option means
    /// no modifier in that slot.
    /// </summary>
    internal static FSharpOption<ModifierKeys> InkVisiblePrimaryModifier => StartupValues.InkVisiblePrimaryModifier;
    internal static FSharpOption<ModifierKeys> InkVisibleSecondaryModifier => StartupValues.InkVisibleSecondaryModifier;
    internal static FSharpOption<ModifierKeys> CursorPrimaryModifier => StartupValues.CursorPrimaryModifier;
    internal static FSharpOption<ModifierKeys> CursorSecondaryModifier => StartupValues.CursorSecondaryModifier;
    internal static FSharpOption<ModifierKeys> PencilPrimaryModifier => StartupValues.PencilPrimaryModifier;
    internal static FSharpOption<ModifierKeys> PencilSecondaryModifier => StartupValues.PencilSecondaryModifier;
    internal static FSharpOption<ModifierKeys> HighlighterPrimaryModifier => StartupValues.HighlighterPrimaryModifier;
    internal static FSharpOption<ModifierKeys> HighlighterSecondaryModifier => StartupValues.HighlighterSecondaryModifier;
    internal static FSharpOption<ModifierKeys> EraserPrimaryModifier => StartupValues.EraserPrimaryModifier;
    internal static FSharpOption<ModifierKeys> EraserSecondaryModifier => StartupValues.EraserSecondaryModifier;
    internal static FSharpOption<ModifierKeys> UndoPrimaryModifier => StartupValues.UndoPrimaryModifier;
    internal static FSharpOption<ModifierKeys> UndoSecondaryModifier => StartupValues.UndoSecondaryModifier;
    internal static FSharpOption<ModifierKeys> ClearPrimaryModifier => StartupValues.ClearPrimaryModifier;
    internal static FSharpOption<ModifierKeys> ClearSecondaryModifier => StartupValues.ClearSecondaryModifier;
    internal static FSharpOption<ModifierKeys> ScreenshotPrimaryModifier => StartupValues.ScreenshotPrimaryModifier;
    internal static FSharpOption<ModifierKeys> ScreenshotSecondaryModifier => StartupValues.ScreenshotSecondaryModifier;
    internal static FSharpOption<ModifierKeys> StrokeSizeUpPrimaryModifier => StartupValues.StrokeSizeUpPrimaryModifier;
    internal static FSharpOption<ModifierKeys> StrokeSizeUpSecondaryModifier => StartupValues.StrokeSizeUpSecondaryModifier;
    /// <summary>
    /// StrokeSizeDown has only this primary modifier, unlike the actions above that come in primary
    /// and secondary pairs.
    /// </summary>
    internal static FSharpOption<ModifierKeys> StrokeSizeDownPrimaryModifier => StartupValues.StrokeSizeDownPrimaryModifier;
    /// <summary>
    /// A Tp holds, in order, a required modifier, two optional further modifiers and the key, for
    /// example (Control, None, None, Key.Z) for a single-modifier hotkey.
    /// </summary>
    internal static Tp DefaultInkVisibleHotkey => StartupValues.DefaultInkVisibleHotkey;
    internal static Tp DefaultCursorHotkey => StartupValues.DefaultCursorHotkey;
    internal static Tp DefaultPencilHotkey => StartupValues.DefaultPencilHotkey;
    internal static Tp DefaultHighlighterHotkey => StartupValues.DefaultHighlighterHotkey;
    internal static Tp DefaultEraserHotkey => StartupValues.DefaultEraserHotkey;
    internal static Tp DefaultUndoHotkey => StartupValues.DefaultUndoHotkey;
    internal static Tp DefaultClearHotkey => StartupValues.DefaultClearHotkey;
    internal static Tp DefaultScreenshotHotkey => StartupValues.DefaultScreenshotHotkey;
    internal static Tp DefaultStrokeSizeUpHotkey => StartupValues.DefaultStrokeSizeUpHotkey;
}
