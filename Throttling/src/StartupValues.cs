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
    /// Holds the startup defaults. No field has an initializer, so each stays null or zero until
    /// Main assigns it. Anything that reads these fields before Main has run sees those empty
    /// values.
    /// </summary>
    internal static class StartupValues
    {
        /// <summary>
        /// The DebuggerBrowsable attributes hide these fields from the debugger's variable windows.
        /// To see their values, read them through a watch expression or from code.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpRef<FSharpOption<FSharpFunc<Tuple<IntPtr, int, int>, int>>> HookProcRef;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpRef<FSharpOption<int>> HookIdRef;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static MainApp.EPSettings Settings;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static ViewModel.ViewModel.PenSize DefaultPenSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<bool> InitialFlag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ViewModel.ViewModel.Color> OptionalColor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> PrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> SecondaryModifier;

        /// <summary>
        /// Every binding tuple has the same layout: the required modifier first, then two optional
        /// extra modifiers, then the key.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> EndKeyBinding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> EndPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> EndSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> HomeKeyBinding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> HomePrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> HomeSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> LeftKeyBinding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> LeftPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> LeftSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> UpKeyBinding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> UpPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> UpSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> RightKeyBinding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> RightPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> RightSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> DownKeyBinding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> DownPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> DownSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> SelectKeyBinding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> SelectPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> SelectSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> PrintKeyBinding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> PrintPrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> PrintSecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> ExtraKeyBinding1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ExtraPrimaryModifier1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ExtraSecondaryModifier1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot1PrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot1SecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot2PrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot2SecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot3PrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot3SecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot4PrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot4SecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot5PrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot5SecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot6PrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot6SecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot7PrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot7SecondaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot8PrimaryModifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<ModifierKeys> ShortcutSlot8SecondaryModifier;

        /// <summary>
        /// Receives whatever Application.Run returned once the app shut down. Main itself returns
        /// void.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int ExitCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int StartupCounter;

        /// <summary>
        /// WPF needs a single-threaded apartment on the UI thread. Without this attribute, creating
        /// the application or a window throws.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // FSharpRef is a mutable cell. Its contents start as None, because null is how F#
            // represents None for an option. The field keeps the same cell, so whatever is later
            // stored in it is seen by every holder of that cell.
            HookProcRef = new FSharpRef<FSharpOption<FSharpFunc<Tuple<IntPtr, int, int>, int>>>(null);
            HookIdRef = new FSharpRef<FSharpOption<int>>(null);
            DefaultPenSize = ViewModel.ViewModel.PenSize.Medium;
            // Some(false) counts as a set value, which is not the same as None. Code that matches
            // on the option takes the Some branch here.
            InitialFlag = FSharpOption<bool>.Some(value: false);
            // Null here is None, meaning no colour is chosen.
            OptionalColor = null;
            PrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            SecondaryModifier = null;
            // Control plus the digit keys D1 to D8 go, in order, to the eight bindings from End
            // through Print. If a digit is reused, two bindings share one chord.
            EndKeyBinding = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierOne,
                MainApp.DefaultModifierTwo,
                Key.D1
            );
            EndPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            EndSecondaryModifier = null;
            HomeKeyBinding = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierThree,
                MainApp.DefaultModifierFour,
                Key.D2
            );
            HomePrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            HomeSecondaryModifier = null;
            LeftKeyBinding = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierFive,
                MainApp.DefaultModifierSix,
                Key.D3
            );
            LeftPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            LeftSecondaryModifier = null;
            UpKeyBinding = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierSeven,
                MainApp.DefaultModifierEight,
                Key.D4
            );
            UpPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            UpSecondaryModifier = null;
            RightKeyBinding = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierNine,
                MainApp.DefaultModifierTen,
                Key.D5
            );
            RightPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            RightSecondaryModifier = null;
            DownKeyBinding = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierEleven,
                MainApp.DefaultModifierTwelve,
                Key.D6
            );
            DownPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            DownSecondaryModifier = null;
            SelectKeyBinding = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierThirteen,
                MainApp.DefaultModifierFourteen,
                Key.D7
            );
            SelectPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            SelectSecondaryModifier = null;
            PrintKeyBinding = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierFifteen,
                MainApp.DefaultModifierSixteen,
                Key.D8
            );
            PrintPrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            PrintSecondaryModifier = null;
            // OemOpenBrackets here and OemCloseBrackets in extraHotkey form a pair of Control
            // chords.
            ExtraKeyBinding1 = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierSeventeen,
                MainApp.DefaultModifierEighteen,
                Key.OemOpenBrackets
            );
            ExtraPrimaryModifier1 = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ExtraSecondaryModifier1 = null;
            // These locals feed the EPSettings constructor by position, not by name. Their order
            // below must match the constructor's parameter order.
            var penSize = MainApp.DefaultPenSize;
            // firstFlag, secondFlag and thirdFlag are plain bools that sit next to one another in
            // the constructor call. Swapping two of them still compiles.
            var firstFlag = false;
            // flagOption and colorOption come from MainApp and are passed through unchanged.
            var flagOption = MainApp.DefaultFlagOption;
            var secondFlag = false;
            var thirdFlag = true;
            var colorOption = MainApp.DefaultColorOption;
            var hotkeyOne = MainApp.DefaultHotkeyOne;
            var hotkeyTwo = MainApp.DefaultHotkeyTwo;
            var hotkeyThree = MainApp.DefaultHotkeyThree;
            var hotkeyFour = MainApp.DefaultHotkeyFour;
            var hotkeyFive = MainApp.DefaultHotkeyFive;
            var hotkeySix = MainApp.DefaultHotkeySix;
            var hotkeySeven = MainApp.DefaultHotkeySeven;
            var hotkeyEight = MainApp.DefaultHotkeyEight;
            var hotkeyNine = MainApp.DefaultHotkeyNine;
            // The second optional modifier comes from MainApp.ModifierOption1, while the first comes from the
            // numbered defaults. Both go into the tuple as they stand.
            var extraHotkey = new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                ModifierKeys.Control,
                MainApp.DefaultModifierNineteen,
                MainApp.ModifierOption1,
                Key.OemCloseBrackets
            );
            // Each shortcut slot sets its Shift and None modifier fields before its binding tuple
            // is built. The tuple itself takes its optional modifiers from the MainApp fields.
            ShortcutSlot1PrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ShortcutSlot1SecondaryModifier = null;
            // The shortcut slots are wrapped in Some, so each of them carries a binding. The slots
            // that get null in the EPSettings call carry None instead.
            var shortcutOne = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.ModifierOption2,
                    MainApp.ModifierOption3,
                    Key.L
                )
            );
            ShortcutSlot2PrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ShortcutSlot2SecondaryModifier = null;
            var shortcutTwo = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.ModifierOption4,
                    MainApp.ModifierOption5,
                    Key.E
                )
            );
            ShortcutSlot3PrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ShortcutSlot3SecondaryModifier = null;
            var shortcutThree = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.ModifierOption6,
                    MainApp.ModifierOption7,
                    Key.R
                )
            );
            ShortcutSlot4PrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ShortcutSlot4SecondaryModifier = null;
            var shortcutFour = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.ModifierOption8,
                    MainApp.ModifierOption9,
                    Key.A
                )
            );
            ShortcutSlot5PrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ShortcutSlot5SecondaryModifier = null;
            var shortcutFive = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.ModifierOption10,
                    MainApp.ModifierOption11,
                    Key.T
                )
            );
            ShortcutSlot6PrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ShortcutSlot6SecondaryModifier = null;
            var shortcutSix = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.ModifierOption12,
                    MainApp.ModifierOption13,
                    Key.W
                )
            );
            ShortcutSlot7PrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ShortcutSlot7SecondaryModifier = null;
            var shortcutSeven = FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                    ModifierKeys.Control,
                    MainApp.ModifierOption14,
                    MainApp.ModifierOption15,
                    Key.B
                )
            );
            ShortcutSlot8PrimaryModifier = FSharpOption<ModifierKeys>.Some(ModifierKeys.Shift);
            ShortcutSlot8SecondaryModifier = null;
            Settings = new MainApp.EPSettings(
                penSize,
                firstFlag,
                flagOption,
                secondFlag,
                thirdFlag,
                colorOption,
                hotkeyOne,
                hotkeyTwo,
                hotkeyThree,
                hotkeyFour,
                hotkeyFive,
                hotkeySix,
                hotkeySeven,
                hotkeyEight,
                hotkeyNine,
                extraHotkey,
                shortcutOne,
                shortcutTwo,
                shortcutThree,
                shortcutFour,
                shortcutFive,
                shortcutSix,
                shortcutSeven,
                FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>>.Some(
                    new Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>(
                        ModifierKeys.Control,
                        MainApp.ModifierOption16,
                        MainApp.ModifierOption17,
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
            // C# evaluates the receiver before the arguments, so the EpicPenApp instance exists
            // before loadWindow runs. Application.Current is therefore already set while the
            // window is built. Run blocks until the application shuts down.
            ExitCode = new MainApp.EpicPenApp().Run(MainApp.loadWindow());
        }
    }
}
