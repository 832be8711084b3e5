/*
 * Holds one set of application settings as a sealed, serializable class nested in MainApp. Each
 * setting lives in an internal backing field ending in Store, and a matching public property
 * exposes it read-only. Code in the same assembly can write the fields directly, while outside
 * code sees only getters. Hotkeys share the Tp shape declared above: a tuple of one required
 * modifier set, two optional extra modifier sets and a key. Settings wrapped in FSharpOption can
 * be absent, and F# represents None as null at runtime, so readers must test IsSome before using
 * Value.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

using Microsoft.FSharp.Core;
using static ViewModel.ViewModel;


using Tp = System.Tuple<
    System.Windows.Input.ModifierKeys,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    System.Windows.Input.Key>;


static public partial class MainApp {
    [Serializable]
    public sealed partial class EPSettings : IEquatable<EPSettings>, System.Collections.IStructuralEquatable, IComparable<EPSettings>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Every backing field carries DebuggerBrowsable Never, so the debugger lists only the
        /// public properties and no value is shown twice. Because the class is Serializable,
        /// field-based formatters such as BinaryFormatter write these fields under their names.
        /// Renaming or retyping a field changes which earlier serialized data can be read back.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PenSize BrushSizeStore;
        /// <summary>
        /// Plain bool with no absent state, unlike several later flags, so it reads false in any
        /// instance where it was never assigned.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool RememberContentStore;
        /// <summary>
        /// Optional flag: None, which is null at runtime, stays distinct from Some false, so code
        /// can tell a setting never stored from one turned off.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> HideProToolsStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool SendStatisticsStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool EnableHotkeysStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Color> BrushColorStore;
        /// <summary>
        /// First of the required hotkeys. Each is a bare Tp with no option wrapper, so unlike the
        /// tool hotkeys below, its type offers no None case for an unassigned key. A value has the
        /// shape (ModifierKeys.Control, None, None, Key.P): the first item is always present and
        /// the two middle items are optional.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp InkVisibleHotkeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp CursorHotkeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp PencilHotkeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp HighlighterHotkeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp EraserHotkeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp UndoHotkeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp ClearHotkeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp ScreenshotHotkeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp StrokeSizeUpHotKeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tp StrokSizeDownHotKeyStore;
        /// <summary>
        /// From here on the tool hotkeys are FSharpOption&lt;Tp&gt;, so each can be left as None. A
        /// set value nests the same four-part tuple inside Some, and readers must unwrap two
        /// layers: the outer option, then the optional modifiers inside the tuple.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tp> LineHotKeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tp> EllipseHotKeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tp> RectangleHotKeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tp> ArrowHotKeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tp> TextHotKeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tp> WhiteboardHotKeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tp> BlackboardHotKeyStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tp> LastColorHotKeyStore;
        /// <summary>
        /// Both screen fields pair two ints in an optional tuple, so None leaves them with no value
        /// at all rather than a zero pair.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tuple<int, int>> LastScreenSizeStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tuple<int, int>> LastScreenPosStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<LicenceSettings> LicenceStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<SaveScreenShotMode> SaveScreenshotModeStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> SaveScreenshotFolderStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> ScreenshotOfRegionStore;
        /// <summary>
        /// The four ToolTipShown flags are optional bools, so each has three states: None, Some
        /// false and Some true. Code that treats None as false merges the first two.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> LineToolTipShownStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> EllipseToolTipShownStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> RectangleToolTipShownStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> ArrowToolTipShownStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<LangugaeMode> LanguageStore;

        /// <summary>
        /// Every property below only returns its Store field, with no copy or check, so callers
        /// receive the same tuple or option instance the field holds. The System.Tuple and
        /// FSharpOption wrappers are immutable, so sharing them does not let a caller alter the
        /// stored wrapper.
        /// </summary>
        public PenSize BrushSize { get { return this.BrushSizeStore; } }
        /// <summary>
        /// The property name differs from its field, RememberContentStore, so a search by one name
        /// will not find the other.
        /// </summary>
        public bool RememberContentWhenClosed { get { return this.RememberContentStore; } }
        public FSharpOption<bool> HideProTools { get { return this.HideProToolsStore; } }
        public bool SendStatistics { get { return this.SendStatisticsStore; } }
        public bool EnableHotkeys { get { return this.EnableHotkeysStore; } }
        public FSharpOption<Color> BrushColor { get { return this.BrushColorStore; } }
        /// <summary>
        /// The hotkey properties spell out the full tuple type instead of the Tp alias, but both
        /// name the same type, so each getter returns its field unchanged.
        /// </summary>
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> InkVisibleHotkey { get { return this.InkVisibleHotkeyStore; } }
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> CursorHotkey { get { return this.CursorHotkeyStore; } }
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> PencilHotkey { get { return this.PencilHotkeyStore; } }
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> HighlighterHotkey { get { return this.HighlighterHotkeyStore; } }
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> EraserHotkey { get { return this.EraserHotkeyStore; } }
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> UndoHotkey { get { return this.UndoHotkeyStore; } }
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> ClearHotkey { get { return this.ClearHotkeyStore; } }
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> ScreenshotHotkey { get { return this.ScreenshotHotkeyStore; } }
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> StrokeSizeUpHotKey { get { return this.StrokeSizeUpHotKeyStore; } }
        public Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key> StrokSizeDownHotKey { get { return this.StrokSizeDownHotKeyStore; } }
        /// <summary>
        /// Returns None until the field is set. Because None is null, reading Value from C# without
        /// checking IsSome throws a NullReferenceException.
        /// </summary>
        public FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> LineHotKey { get { return this.LineHotKeyStore; } }
        public FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> EllipseHotKey { get { return this.EllipseHotKeyStore; } }
        public FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> RectangleHotKey { get { return this.RectangleHotKeyStore; } }
        public FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> ArrowHotKey { get { return this.ArrowHotKeyStore; } }
        public FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> TextHotKey { get { return this.TextHotKeyStore; } }
        public FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> WhiteboardHotKey { get { return this.WhiteboardHotKeyStore; } }
        public FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> BlackboardHotKey { get { return this.BlackboardHotKeyStore; } }
        public FSharpOption<Tuple<ModifierKeys, FSharpOption<ModifierKeys>, FSharpOption<ModifierKeys>, Key>> LastColorHotKey { get { return this.LastColorHotKeyStore; } }
        /// <summary>
        /// Item1 and Item2 give the two ints once the option is Some; no range or sign is enforced
        /// here, so zero or negative values pass through as stored.
        /// </summary>
        public FSharpOption<Tuple<int, int>> LastScreenSize { get { return this.LastScreenSizeStore; } }
        public FSharpOption<Tuple<int, int>> LastScreenPos { get { return this.LastScreenPosStore; } }
        public FSharpOption<LicenceSettings> Licence { get { return this.LicenceStore; } }
        public FSharpOption<SaveScreenShotMode> SaveScreenshotMode { get { return this.SaveScreenshotModeStore; } }
        /// <summary>
        /// The folder is an optional string, so three cases reach readers: None, Some with an empty
        /// string, and Some with a path. Each needs its own handling.
        /// </summary>
        public FSharpOption<string> SaveScreenshotFolder { get { return this.SaveScreenshotFolderStore; } }
        public FSharpOption<bool> ScreenshotOfRegion { get { return this.ScreenshotOfRegionStore; } }
        public FSharpOption<bool> LineToolTipShown { get { return this.LineToolTipShownStore; } }
        public FSharpOption<bool> EllipseToolTipShown { get { return this.EllipseToolTipShownStore; } }
        public FSharpOption<bool> RectangleToolTipShown { get { return this.RectangleToolTipShownStore; } }
        public FSharpOption<bool> ArrowToolTipShown { get { return this.ArrowToolTipShownStore; } }
        /// <summary>
        /// Typed by LangugaeMode as spelled. Like the other late settings it is optional, so
        /// readers must supply their own choice when it is None.
        /// </summary>
        public FSharpOption<LangugaeMode> Language { get { return this.LanguageStore; } }
    }
}
