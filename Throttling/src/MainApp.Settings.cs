/*
 * Persists the settings as indented JSON through Newtonsoft.Json in a "Throttling" folder under
 * the user's application data. It gives the stored records F#-style structural equality and
 * ordering. LangugaeMode is a two-case union: one shared System instance, and a Specified subclass
 * carrying a Lang, told apart by Tag. saveFile and loadFile pair by file name, and LoadSettings
 * wraps loadFile so that any failure falls back to the caller's defaults instead of throwing.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Newtonsoft.Json;
using static ViewModel.ViewModel;

using Tp = System.Tuple<
    System.Windows.Input.ModifierKeys,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    System.Windows.Input.Key>;

/// <summary>
/// The settings: the licence and language records stored in them, the rest of EPSettings, and
/// settings.json in the user's application-data folder.
/// </summary>
static public partial class MainApp
{
    /// <summary>The activation code the licence was activated with, and what the server said of it.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class LicenceSettings : IEquatable<LicenceSettings>, IStructuralEquatable, IComparable<LicenceSettings>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Stores both values as given, with no null checks; the activation code is six ushort
        /// parts.
        /// </summary>
        public LicenceSettings(Tuple<ushort, ushort, ushort, ushort, ushort, ushort> activationCode, LicenceInfo licenceInfo)
        {
            this.activationCode = activationCode;
            this.licenceInfo = licenceInfo;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public Tuple<ushort, ushort, ushort, ushort, ushort, ushort> activationCode { get; }
        [CompilationMapping(SourceConstructFlags.Field, 1)] public LicenceInfo licenceInfo { get; }

        /// <summary>
        /// Orders by activation code first, and by licence info only when the codes compare equal;
        /// a null other sorts this one after it (1), and an object of another type throws on the
        /// cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            LicenceSettings other = (LicenceSettings)obj;
            if (other == null) return 1;
            int c = comp.Compare(activationCode, other.activationCode);
            return c != 0 ? c : comp.Compare(licenceInfo, other.licenceInfo);
        }
        public int CompareTo(LicenceSettings obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int CompareTo(object obj) => CompareTo((LicenceSettings)obj);
        /// <summary>
        /// The activation code's hash times 31 plus the licence info's hash, with a null licence
        /// info counting as 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => comp.GetHashCode(activationCode) * 31 + (licenceInfo == null ? 0 : licenceInfo.GetHashCode(comp));
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// True only for another LicenceSettings whose two fields are both equal under comp.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is LicenceSettings other && comp.Equals(activationCode, other.activationCode) && comp.Equals(licenceInfo, other.licenceInfo);
        /// <summary>
        /// The ER comparer treats NaN as equal to itself, so Equals stays reflexive where a field
        /// holds floating-point values.
        /// </summary>
        public bool Equals(LicenceSettings obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
    }

    /// <summary>System (follow the system's language) | Specified of Lang.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class LangugaeMode : IEquatable<LangugaeMode>, IStructuralEquatable, IComparable<LangugaeMode>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// All System values are this one instance, but IsSystem and equality test Tag, not
        /// reference.
        /// </summary>
        private static readonly LangugaeMode _System = new LangugaeMode();
        internal LangugaeMode() { }
        public virtual int Tag => 0;
        public static LangugaeMode System { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _System; }
        /// <summary>
        /// Each call builds a new Specified, so two Specified values for the same Lang are equal by
        /// value, not by reference.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)] public static LangugaeMode NewSpecified(Lang item) => new Specified(item);
        public bool IsSystem => Tag == 0;
        public bool IsSpecified => Tag == 1;

        [Serializable]
        public sealed class Specified : LangugaeMode
        {
            internal Specified(Lang item) { Item = item; }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)] public Lang Item { get; }
            public override int Tag => 1;
        }

        /// <summary>
        /// Null for System, which is why the methods below check Tag before touching it.
        /// </summary>
        private Lang ItemOrNull => (this as Specified)?.Item;
        public int CompareTo(object obj, IComparer comp)
        {
            LangugaeMode other = (LangugaeMode)obj;
            if (other == null) return 1;
            int c = Tag.CompareTo(other.Tag);
            // System (tag 0) sorts before any Specified (tag 1), and two System values are equal;
            // when both are Specified their Lang values decide, and the Tag == 0 short-circuit
            // keeps CompareTo from being called on a null item.
            return c != 0 || Tag == 0 ? c : ItemOrNull.CompareTo(other.ItemOrNull);
        }
        public int CompareTo(LangugaeMode obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int CompareTo(object obj) => CompareTo((LangugaeMode)obj);
        /// <summary>
        /// comp is ignored: System hashes to 0, and Specified to 1 plus its Lang's tag, so a Lang
        /// with tag 2 gives 3.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => Tag == 0 ? 0 : 1 + ItemOrNull.Tag;
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// comp is ignored here too, and equality goes through CompareTo, so two values are equal
        /// exactly when their ordering gives 0.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as LangugaeMode);
        public bool Equals(LangugaeMode obj) => obj != null && CompareTo(obj) == 0;
        public sealed override bool Equals(object obj) => Equals(obj as LangugaeMode);
        public override string ToString() => Tag == 0 ? "System" : "Specified " + ItemOrNull;
    }

    /// <summary>
    /// The second piece of EPSettings: the constructor (its parameter names are the property
    /// names, so Newtonsoft.Json reads the record back through it), and structural equality and
    /// ordering over the 35 fields in declaration order.
    /// </summary>
    public sealed partial class EPSettings
    {
        /// <summary>
        /// An option parameter missing from the JSON arrives as null, which is None, and loadWindow
        /// then resolves it with OrDefault; a parameter renamed away from its property name would
        /// no longer be filled from the file.
        /// </summary>
        public EPSettings(PenSize BrushSize, bool RememberContentWhenClosed, FSharpOption<bool> HideProTools, bool SendStatistics,
                          bool EnableHotkeys, FSharpOption<Color> BrushColor, Tp InkVisibleHotkey, Tp CursorHotkey, Tp PencilHotkey,
                          Tp HighlighterHotkey, Tp EraserHotkey, Tp UndoHotkey, Tp ClearHotkey, Tp ScreenshotHotkey, Tp StrokeSizeUpHotKey,
                          Tp StrokSizeDownHotKey, FSharpOption<Tp> LineHotKey, FSharpOption<Tp> EllipseHotKey, FSharpOption<Tp> RectangleHotKey,
                          FSharpOption<Tp> ArrowHotKey, FSharpOption<Tp> TextHotKey, FSharpOption<Tp> WhiteboardHotKey,
                          FSharpOption<Tp> BlackboardHotKey, FSharpOption<Tp> LastColorHotKey, FSharpOption<Tuple<int, int>> LastScreenSize,
                          FSharpOption<Tuple<int, int>> LastScreenPos, FSharpOption<LicenceSettings> Licence,
                          FSharpOption<SaveScreenShotMode> SaveScreenshotMode, FSharpOption<string> SaveScreenshotFolder,
                          FSharpOption<bool> ScreenshotOfRegion, FSharpOption<bool> LineToolTipShown, FSharpOption<bool> EllipseToolTipShown,
                          FSharpOption<bool> RectangleToolTipShown, FSharpOption<bool> ArrowToolTipShown, FSharpOption<LangugaeMode> Language)
        {
            // RememberContentWhenClosed is kept in RememberContentStore; every other parameter
            // goes to the store named after it.
            BrushSizeStore = BrushSize;
            RememberContentStore = RememberContentWhenClosed;
            HideProToolsStore = HideProTools;
            SendStatisticsStore = SendStatistics;
            EnableHotkeysStore = EnableHotkeys;
            BrushColorStore = BrushColor;
            InkVisibleHotkeyStore = InkVisibleHotkey;
            CursorHotkeyStore = CursorHotkey;
            PencilHotkeyStore = PencilHotkey;
            HighlighterHotkeyStore = HighlighterHotkey;
            EraserHotkeyStore = EraserHotkey;
            UndoHotkeyStore = UndoHotkey;
            ClearHotkeyStore = ClearHotkey;
            ScreenshotHotkeyStore = ScreenshotHotkey;
            StrokeSizeUpHotKeyStore = StrokeSizeUpHotKey;
            StrokSizeDownHotKeyStore = StrokSizeDownHotKey;
            LineHotKeyStore = LineHotKey;
            EllipseHotKeyStore = EllipseHotKey;
            RectangleHotKeyStore = RectangleHotKey;
            ArrowHotKeyStore = ArrowHotKey;
            TextHotKeyStore = TextHotKey;
            WhiteboardHotKeyStore = WhiteboardHotKey;
            BlackboardHotKeyStore = BlackboardHotKey;
            LastColorHotKeyStore = LastColorHotKey;
            LastScreenSizeStore = LastScreenSize;
            LastScreenPosStore = LastScreenPos;
            LicenceStore = Licence;
            SaveScreenshotModeStore = SaveScreenshotMode;
            SaveScreenshotFolderStore = SaveScreenshotFolder;
            ScreenshotOfRegionStore = ScreenshotOfRegion;
            LineToolTipShownStore = LineToolTipShown;
            EllipseToolTipShownStore = EllipseToolTipShown;
            RectangleToolTipShownStore = RectangleToolTipShown;
            ArrowToolTipShownStore = ArrowToolTipShown;
            LanguageStore = Language;
        }

        /// <summary>
        /// The order of this array is the order that comparison, hashing and equality walk, so a
        /// new field must be added here as well as in the constructor. Each call builds a fresh
        /// array, boxing the bool fields.
        /// </summary>
        private object[] Fields() => new object[] {
            BrushSizeStore, RememberContentStore, HideProToolsStore, SendStatisticsStore, EnableHotkeysStore, BrushColorStore,
            InkVisibleHotkeyStore, CursorHotkeyStore, PencilHotkeyStore, HighlighterHotkeyStore, EraserHotkeyStore, UndoHotkeyStore,
            ClearHotkeyStore, ScreenshotHotkeyStore, StrokeSizeUpHotKeyStore, StrokSizeDownHotKeyStore, LineHotKeyStore,
            EllipseHotKeyStore, RectangleHotKeyStore, ArrowHotKeyStore, TextHotKeyStore, WhiteboardHotKeyStore, BlackboardHotKeyStore,
            LastColorHotKeyStore, LastScreenSizeStore, LastScreenPosStore, LicenceStore, SaveScreenshotModeStore,
            SaveScreenshotFolderStore, ScreenshotOfRegionStore, LineToolTipShownStore, EllipseToolTipShownStore,
            RectangleToolTipShownStore, ArrowToolTipShownStore, LanguageStore };

        /// <summary>
        /// Lexicographic: the first field pair that compares unequal decides, and 0 means all 35
        /// compare equal; null sorts this one after it, and an object of another type throws on the
        /// cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            if (obj == null) return 1;
            object[] a = Fields(), b = ((EPSettings)obj).Fields();
            for (int i = 0; i < a.Length; i++)
            {
                int c = comp.Compare(a[i], b[i]);
                if (c != 0) return c;
            }
            return 0;
        }
        public int CompareTo(EPSettings obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        /// <summary>
        /// This overload goes straight to the comparer overload, so a null argument also gives 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            foreach (object field in Fields())
            {
                // Folds each field hash into the running value; a null field contributes 0 and any
                // overflow wraps. Starting from 0, a first field hashing to 10 gives -1640531527 +
                // 10 + 0 = -1640531517.
                hash = -1640531527 + ((field == null ? 0 : comp.GetHashCode(field)) + ((hash << 6) + (hash >> 2)));
            }
            return hash;
        }
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Null or any other type is unequal.
            if (!(obj is EPSettings other)) return false;
            object[] a = Fields(), b = other.Fields();
            for (int i = 0; i < a.Length; i++)
            {
                // Stops at the first field pair that comp finds unequal.
                if (!comp.Equals(a[i], b[i])) return false;
            }
            return true;
        }
        public bool Equals(EPSettings obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
    }

    /// <summary>The folder the program keeps its files in: "Throttling" under the user's application data.</summary>
    internal static string UserFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Throttling");

    /// <summary>Writes value as JSON to the file of that name in the user folder, creating the folder if needed.</summary>
    internal static void saveFile<T>(string name, T value)
    {
        // Does nothing when the folder already exists.
        Directory.CreateDirectory(UserFolder);
        // Replaces the whole file each time rather than merging with what was there.
        File.WriteAllText(Path.Combine(UserFolder, name), JsonConvert.SerializeObject(value, Formatting.Indented));
    }

    /// <summary>Reads back what saveFile wrote under that name; throws if the file is absent or unreadable.</summary>
    internal static T loadFile<T>(string name)
    {
        // A file holding only JSON null deserialises to null for reference types, which callers
        // must handle.
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(UserFolder, name)));
    }

    /// <summary>
    /// The settings stored in settings.json, or the given defaults (Main's) when the file is
    /// absent or cannot be read as settings.
    /// </summary>
    internal static EPSettings LoadSettings(EPSettings defaults)
    {
        // Any failure, including a missing file, malformed JSON or values of the wrong type, is
        // swallowed, and the defaults take over.
        try
        {
            // The ?? covers a settings.json that deserialises to null, which throws nothing.
            return loadFile<EPSettings>("settings.json") ?? defaults;
        }
        catch (Exception)
        {
            // The caught exception is dropped without being logged.
            return defaults;
        }
    }
}
