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
    internal static FSharpOption<bool> DefaultFlagOption => StartupValues.InitialFlag;
    internal static FSharpOption<Color> DefaultColorOption => StartupValues.OptionalColor;
    internal static FSharpOption<ModifierKeys> DefaultModifierOne => StartupValues.PrimaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierTwo => StartupValues.SecondaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierThree => StartupValues.EndPrimaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierFour => StartupValues.EndSecondaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierFive => StartupValues.HomePrimaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierSix => StartupValues.HomeSecondaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierSeven => StartupValues.LeftPrimaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierEight => StartupValues.LeftSecondaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierNine => StartupValues.UpPrimaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierTen => StartupValues.UpSecondaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierEleven => StartupValues.RightPrimaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierTwelve => StartupValues.RightSecondaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierThirteen => StartupValues.DownPrimaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierFourteen => StartupValues.DownSecondaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierFifteen => StartupValues.SelectPrimaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierSixteen => StartupValues.SelectSecondaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierSeventeen => StartupValues.PrintPrimaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierEighteen => StartupValues.PrintSecondaryModifier;
    internal static FSharpOption<ModifierKeys> DefaultModifierNineteen => StartupValues.ExtraPrimaryModifier1;
    internal static Tp DefaultHotkeyOne => StartupValues.EndKeyBinding;
    internal static Tp DefaultHotkeyTwo => StartupValues.HomeKeyBinding;
    internal static Tp DefaultHotkeyThree => StartupValues.LeftKeyBinding;
    internal static Tp DefaultHotkeyFour => StartupValues.UpKeyBinding;
    internal static Tp DefaultHotkeyFive => StartupValues.RightKeyBinding;
    internal static Tp DefaultHotkeySix => StartupValues.DownKeyBinding;
    internal static Tp DefaultHotkeySeven => StartupValues.SelectKeyBinding;
    internal static Tp DefaultHotkeyEight => StartupValues.PrintKeyBinding;
    internal static Tp DefaultHotkeyNine => StartupValues.ExtraKeyBinding1;
}
