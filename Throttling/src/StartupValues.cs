/*
 * Fills a set of static start-up defaults and then starts the application from the STA entry
 * point. Main sets the pen size, pro-tools flag and brush colour, then eighteen Primary/Secondary
 * modifier pairs, each a Some(Shift) primary and a None secondary, and builds the hotkey tuples in
 * the layout (Control, primary option, secondary option, key). The tuples and the EPSettings call
 * read their modifiers and defaults through MainApp members of the same names rather than through
 * these fields. Settings is assigned only after every hotkey exists, and the application's Run
 * result ends up in ExitCode.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Input;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;

namespace Throttling
{
    /// <summary>
    /// Static holder for start-up values; in the code shown, its fields are written only by Main,
    /// in declaration order, before the application starts.
    /// </summary>
    internal static class StartupValues
    {
        /// <summary>
        /// DebuggerBrowsable(Never) hides a field from the debugger's variable windows; every field
        /// in this class carries it, so naming the field in a watch expression is the way to see
        /// it. This ref cell holds an optional function from a (handle, int, int) tuple to an int
        /// and starts out as None.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpRef<FSharpOption<FSharpFunc<Tuple<IntPtr, int, int>, int>>> setWindowLong;

        /// <summary>
        /// Mutable ref cell holding an optional int; Main creates it holding None, so a reader has
        /// to handle the None case until something stores a value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpRef<FSharpOption<int>> extendedStyle;

        /// <summary>
        /// Assembled once at the end of Main from the hotkey tuples and option values. Any code
        /// that reads it before that call sees null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static MainApp.EPSettings Settings;

        /// <summary>
        /// Main sets this to Medium; the EPSettings call reads MainApp.DefaultPenSize, not this
        /// field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static ViewModel.ViewModel.PenSize DefaultPenSize;

        /// <summary>
        /// Some(false) rather than None, so the value is always present once Main has run.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<bool> DefaultHideProTools;

        /// <summary>
        /// Main leaves this as None (F# represents None as null), so no brush colour is preset.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ViewModel.ViewModel.Color> DefaultBrushColor;

        /// <summary>
        /// Each Primary/Secondary pair below is an optional ModifierKeys. Main gives every primary
        /// Some(Shift) and every secondary None, on top of the fixed Control in each hotkey tuple.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> InkVisiblePrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> InkVisibleSecondaryModifier;

        /// <summary>
        /// Hotkey layout used throughout: Item1 is the required modifier (always Control here),
        /// Item2 and Item3 are the optional extra modifiers, and Item4 is the key.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DefaultInkVisibleHotkey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> CursorPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> CursorSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DefaultCursorHotkey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> PencilPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> PencilSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DefaultPencilHotkey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> HighlighterPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> HighlighterSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DefaultHighlighterHotkey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> EraserPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> EraserSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DefaultEraserHotkey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> UndoPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> UndoSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DefaultUndoHotkey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ClearPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ClearSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DefaultClearHotkey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ScreenshotPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ScreenshotSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DefaultScreenshotHotkey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> StrokeSizeUpPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> StrokeSizeUpSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DefaultStrokeSizeUpHotkey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> StrokeSizeDownPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> StrokeSizeDownSecondaryModifier;

        /// <summary>
        /// From Line onward the class stores only the modifier pairs; the matching hotkey tuples
        /// live as locals inside Main and reach the program only through the EPSettings call.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> LinePrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> LineSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> EllipsePrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> EllipseSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> RectanglePrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> RectangleSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ArrowPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ArrowSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> TextPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> TextSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> WhiteboardPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> WhiteboardSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> BlackboardPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> BlackboardSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> LastColorPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> LastColorSecondaryModifier;

        /// <summary>
        /// Receives the int returned by Run on the new EpicPenApp instance, and is assigned as the
        /// last step of Main.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int ExitCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int StartupCounter;

        /// <summary>
        /// WPF needs its UI thread to be single-threaded apartment, which is why Main carries
        /// STAThread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Passing null to the ref cell constructor stores None, because F# represents None as
            // null; no window-long function is set at start-up.
            setWindowLong = new FSharpRef<FSharpOption<FSharpFunc<Tuple<IntPtr, int, int>, int>>>(null);
            // Same pattern: the extended-style cell starts out empty (None).
            extendedStyle = new FSharpRef<FSharpOption<int>>(null);
            DefaultPenSize = ViewModel.ViewModel.PenSize.Medium;
            // Some(value: false) makes the option explicitly present and false, unlike the None
            // brush colour below.
            DefaultHideProTools = FSharpOption<bool>.Some(value: false);
            // A null FSharpOption is None, so no default brush colour is passed on.
            DefaultBrushColor = null;
            // Shift becomes the primary modifier for the ink-visible hotkey; the same Shift/None
            // pattern repeats for every later hotkey.
            InkVisiblePrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            // The secondary modifier stays None, so no third modifier is configured.
            InkVisibleSecondaryModifier = null;
            // Control plus the digit keys D1 to D8 go, in order, to the eight hotkeys from InkVisible
            // through Screenshot. If a digit is reused, two hotkeys share one chord.
            DefaultInkVisibleHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.InkVisiblePrimaryModifier,
                MainApp.InkVisibleSecondaryModifier,
                Key.D1
            );
            // Cursor hotkey: Control with the key D2.
            CursorPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            CursorSecondaryModifier = null;
            DefaultCursorHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.CursorPrimaryModifier,
                MainApp.CursorSecondaryModifier,
                Key.D2
            );
            // Pencil hotkey: Control with the key D3.
            PencilPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            PencilSecondaryModifier = null;
            DefaultPencilHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.PencilPrimaryModifier,
                MainApp.PencilSecondaryModifier,
                Key.D3
            );
            // Highlighter hotkey: Control with the key D4.
            HighlighterPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            HighlighterSecondaryModifier = null;
            DefaultHighlighterHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.HighlighterPrimaryModifier,
                MainApp.HighlighterSecondaryModifier,
                Key.D4
            );
            // Eraser hotkey: Control with the key D5.
            EraserPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            EraserSecondaryModifier = null;
            DefaultEraserHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.EraserPrimaryModifier,
                MainApp.EraserSecondaryModifier,
                Key.D5
            );
            // Undo hotkey: Control with the key D6.
            UndoPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            UndoSecondaryModifier = null;
            DefaultUndoHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.UndoPrimaryModifier,
                MainApp.UndoSecondaryModifier,
                Key.D6
            );
            // Clear hotkey: Control with the key D7.
            ClearPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ClearSecondaryModifier = null;
            DefaultClearHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.ClearPrimaryModifier,
                MainApp.ClearSecondaryModifier,
                Key.D7
            );
            // Screenshot hotkey: Control with the key D8, the last of the digit run.
            ScreenshotPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ScreenshotSecondaryModifier = null;
            DefaultScreenshotHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.ScreenshotPrimaryModifier,
                MainApp.ScreenshotSecondaryModifier,
                Key.D8
            );
            // The stroke-size pair follows the same Shift primary and None secondary modifier
            // pattern as the digit hotkeys.
            StrokeSizeUpPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            StrokeSizeUpSecondaryModifier = null;
            // OemOpenBrackets here and OemCloseBrackets in strokeSizeDownHotkey form a pair of
            // Control chords.
            DefaultStrokeSizeUpHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.StrokeSizeUpPrimaryModifier,
                MainApp.StrokeSizeUpSecondaryModifier,
                Key.OemOpenBrackets
            );
            // The stroke-size-down modifiers are stored in fields like the others, but the hotkey
            // built from them is not.
            StrokeSizeDownPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            StrokeSizeDownSecondaryModifier = null;
            // Kept as a local rather than a field, and passed bare (not wrapped in an option) as
            // the tenth hotkey argument. The first ten hotkey parameters of EPSettings take plain
            // tuples, and the ones after it take options.
            var strokeSizeDownHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.StrokeSizeDownPrimaryModifier,
                MainApp.StrokeSizeDownSecondaryModifier,
                Key.OemCloseBrackets
            );
            // Each of the shape, text, board and colour hotkeys sets its Shift and None modifier fields
            // before its tuple is built. The tuple itself takes its optional modifiers from MainApp.
            LinePrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            // None here means the line hotkey has no third modifier; MainApp.LineSecondaryModifier
            // is what the tuple actually reads.
            LineSecondaryModifier = null;
            // These hotkeys are wrapped in Some, so each of them carries a binding. The options
            // that get null in the EPSettings call carry None instead.
            var lineHotkey = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.LinePrimaryModifier,
                    MainApp.LineSecondaryModifier,
                    Key.L
                )
            );
            // Shape hotkeys use letter keys with Control: E for ellipse here, then R for
            // rectangle, A for arrow and T for text.
            EllipsePrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            EllipseSecondaryModifier = null;
            var ellipseHotkey = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.EllipsePrimaryModifier,
                    MainApp.EllipseSecondaryModifier,
                    Key.E
                )
            );
            // Rectangle uses the key R, wrapped in Some like the other letter hotkeys.
            RectanglePrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            RectangleSecondaryModifier = null;
            var rectangleHotkey = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.RectanglePrimaryModifier,
                    MainApp.RectangleSecondaryModifier,
                    Key.R
                )
            );
            // Arrow uses the key A.
            ArrowPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ArrowSecondaryModifier = null;
            var arrowHotkey = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.ArrowPrimaryModifier,
                    MainApp.ArrowSecondaryModifier,
                    Key.A
                )
            );
            // Text uses the key T.
            TextPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            TextSecondaryModifier = null;
            var textHotkey = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.TextPrimaryModifier,
                    MainApp.TextSecondaryModifier,
                    Key.T
                )
            );
            // Board hotkeys: W for whiteboard here and B for blackboard below, both with Control.
            WhiteboardPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            WhiteboardSecondaryModifier = null;
            var whiteboardHotkey = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.WhiteboardPrimaryModifier,
                    MainApp.WhiteboardSecondaryModifier,
                    Key.W
                )
            );
            // Blackboard uses the key B.
            BlackboardPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            BlackboardSecondaryModifier = null;
            var blackboardHotkey = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.BlackboardPrimaryModifier,
                    MainApp.BlackboardSecondaryModifier,
                    Key.B
                )
            );
            // The last-colour hotkey has neither a field nor a local; its tuple is built inline in
            // the EPSettings call with the key D9, just after the D1 to D8 run.
            LastColorPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            LastColorSecondaryModifier = null;
            // Arguments are positional apart from the three named booleans. After the eight
            // Some-wrapped hotkeys, three nulls pass None for the next three options. Then come
            // the PresetFolder screenshot mode, the current user's Desktop path from
            // Environment.GetFolderPath, one Some(true), four Some(false) values and the System
            // language mode. Reordering any of these shifts values into the wrong parameters
            // without a compile error wherever the types match, such as the five option-of-bool
            // arguments.
            Settings = new MainApp.EPSettings(
                MainApp.DefaultPenSize,
                RememberContentWhenClosed: false,
                MainApp.DefaultHideProTools,
                SendStatistics: false,
                EnableHotkeys: true,
                MainApp.DefaultBrushColor,
                MainApp.DefaultInkVisibleHotkey,
                MainApp.DefaultCursorHotkey,
                MainApp.DefaultPencilHotkey,
                MainApp.DefaultHighlighterHotkey,
                MainApp.DefaultEraserHotkey,
                MainApp.DefaultUndoHotkey,
                MainApp.DefaultClearHotkey,
                MainApp.DefaultScreenshotHotkey,
                MainApp.DefaultStrokeSizeUpHotkey,
                strokeSizeDownHotkey,
                lineHotkey,
                ellipseHotkey,
                rectangleHotkey,
                arrowHotkey,
                textHotkey,
                whiteboardHotkey,
                blackboardHotkey,
                FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                    new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                        ModifierKeys.Control,
                        MainApp.LastColorPrimaryModifier,
                        MainApp.LastColorSecondaryModifier,
                        Key.D9
                    )
                ),
                null,
                null,
                null,
                FSharpOption<ViewModel.ViewModel.SaveScreenShotMode>.Some(ViewModel.ViewModel.SaveScreenShotMode.PresetFolder),
                FSharpOption<string>.Some(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)),
                FSharpOption<bool>.Some(value: true),
                FSharpOption<bool>.Some(value: false),
                FSharpOption<bool>.Some(value: false),
                FSharpOption<bool>.Some(value: false),
                FSharpOption<bool>.Some(value: false),
                FSharpOption<MainApp.LangugaeMode>.Some(MainApp.LangugaeMode.System)
            );
            // Runs last, after Settings is assigned. loadWindow is called first, its result is
            // passed to Run on a new EpicPenApp, and the returned int is stored in ExitCode.
            ExitCode = new MainApp.EpicPenApp().Run(MainApp.loadWindow());
        }
    }
}
