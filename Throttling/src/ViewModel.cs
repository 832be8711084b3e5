/*
 * Defines the shared state of an ink-on-screen program as F#-style unions, records and view
 * models, with each piece of changing state held in a BehaviorSubject that windows read and push
 * to. Cases that carry no fields derive from NullaryUnion, which gives them equality, ordering and
 * hashing by integer tag; the records and the unions with fields define their own. ToolsViewModel
 * wires its PenSizeUp and PenSizeDown subjects to PenSizeStepper in its constructor, so pushing
 * onto either subject moves PenSize by one case. The settings, about and upgrade view models hold
 * only the values they are built with, or fixed starting values, until other code pushes new ones.
 */
using System;
using System.Collections;
using System.IO;
using System.Reactive.Subjects;
using System.Windows.Input;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

using Hotkey = System.Tuple<
    System.Windows.Input.ModifierKeys,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    Microsoft.FSharp.Core.FSharpOption<System.Windows.Input.ModifierKeys>,
    System.Windows.Input.Key>;

namespace ViewModel
{
    /// <summary>
    /// The view-model module: the unions and records every part of the program shares, and the
    /// view models whose BehaviorSubjects hold the state that the windows bind to. Nothing here
    /// touches a WPF window type.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ViewModel
    {
        /// <summary>
        /// The equality, ordering, hashing and printing shared by the unions whose cases carry no
        /// fields: all of it goes by the tag, and a case prints as its name.
        /// </summary>
        [Serializable]
        public abstract class NullaryUnion<T> : IEquatable<T>, IStructuralEquatable, IComparable<T>, IComparable, IStructuralComparable
            where T : NullaryUnion<T>
        {
            /// <summary>
            /// The case number; Equals, CompareTo and both GetHashCode overloads use only this, so
            /// two instances with the same tag are interchangeable.
            /// </summary>
            internal readonly int _tag;
            /// <summary>
            /// Only ToString reads the name; it plays no part in equality or ordering.
            /// </summary>
            internal readonly string _name;
            internal NullaryUnion(int tag, string name) { _tag = tag; _name = name; }
            public int Tag => _tag;
            public override string ToString() => _name;
            /// <summary>
            /// A null argument sorts before this case (the method returns 1); otherwise cases sort
            /// by tag, e.g. PenSize Small (0) before Huge (4).
            /// </summary>
            public int CompareTo(T obj) => obj == null ? 1 : _tag.CompareTo(obj._tag);
            /// <summary>
            /// The cast throws InvalidCastException when obj is of another type, while a null obj
            /// passes through to the null rule above.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((T)obj);
            public int CompareTo(object obj, IComparer comp) => CompareTo((T)obj);
            /// <summary>
            /// The comparer is ignored; the hash is the tag alone, which keeps it in line with
            /// Equals.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) => _tag;
            public sealed override int GetHashCode() => _tag;
            /// <summary>
            /// obj as T turns any other type into null, which Equals(T) answers with false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as T);
            /// <summary>
            /// Compares tags, not references, so a case rebuilt through the internal constructor
            /// still equals the shared instance.
            /// </summary>
            public bool Equals(T obj) => obj != null && _tag == obj._tag;
            public sealed override bool Equals(object obj) => Equals(obj as T);
        }

        /// <summary>
        /// Tag 0 (Cursor) lets clicks through to the desktop; tags 5 to 8 are the shape tools; tag 9
        /// is the region screenshot.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class BrushMode : NullaryUnion<BrushMode>
        {
            /// <summary>
            /// These constants must match the positions in names and cases below, since the
            /// constructor reads names[tag] and each getter indexes cases by the same number.
            /// </summary>
            public static class Tags
            {
                public const int Cursor = 0;
                public const int Pen = 1;
                public const int Highlighter = 2;
                public const int Eraser = 3;
                public const int Text = 4;
                public const int Line = 5;
                public const int Ellipse = 6;
                public const int Rectangle = 7;
                public const int Arrow = 8;
                public const int Screenshot = 9;
            }

            /// <summary>
            /// Declared before cases because static initializers run in textual order and the
            /// BrushMode constructor reads names[tag]; swapping the two lines would leave names
            /// null while cases is built.
            /// </summary>
            private static readonly string[] names = { "Cursor", "Pen", "Highlighter", "Eraser", "Text", "Line", "Ellipse", "Rectangle", "Arrow", "Screenshot" };
            /// <summary>
            /// Builds one instance per tag, 0 through 9, which the getters below hand out; e.g.
            /// cases[5] has tag 5 and the name "Line".
            /// </summary>
            private static readonly BrushMode[] cases = Array.ConvertAll(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, i => new BrushMode(i));
            /// <summary>
            /// tag must lie in 0 to 9, or names[tag] throws IndexOutOfRangeException.
            /// </summary>
            internal BrushMode(int tag) : base(tag, names[tag]) { }

            /// <summary>
            /// The attribute records the case number for F# reflection, and it must equal the index
            /// read here.
            /// </summary>
            public static BrushMode Cursor { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => cases[0]; }
            public static BrushMode Pen { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => cases[1]; }
            public static BrushMode Highlighter { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get => cases[2]; }
            public static BrushMode Eraser { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get => cases[3]; }
            public static BrushMode Text { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] get => cases[4]; }
            public static BrushMode Line { [CompilationMapping(SourceConstructFlags.UnionCase, 5)] get => cases[5]; }
            public static BrushMode Ellipse { [CompilationMapping(SourceConstructFlags.UnionCase, 6)] get => cases[6]; }
            public static BrushMode Rectangle { [CompilationMapping(SourceConstructFlags.UnionCase, 7)] get => cases[7]; }
            public static BrushMode Arrow { [CompilationMapping(SourceConstructFlags.UnionCase, 8)] get => cases[8]; }
            public static BrushMode Screenshot { [CompilationMapping(SourceConstructFlags.UnionCase, 9)] get => cases[9]; }
            /// <summary>
            /// The Is tests compare the tag against Tags, so they hold for any instance with that
            /// tag, not just the shared one.
            /// </summary>
            public bool IsCursor => _tag == Tags.Cursor;
            public bool IsPen => _tag == Tags.Pen;
            public bool IsHighlighter => _tag == Tags.Highlighter;
            public bool IsEraser => _tag == Tags.Eraser;
            public bool IsText => _tag == Tags.Text;
            public bool IsLine => _tag == Tags.Line;
            public bool IsEllipse => _tag == Tags.Ellipse;
            public bool IsRectangle => _tag == Tags.Rectangle;
            public bool IsArrow => _tag == Tags.Arrow;
            public bool IsScreenshot => _tag == Tags.Screenshot;
        }

        /// <summary>Ordered by size, so PenSizeUp and PenSizeDown step along the tags.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class PenSize : NullaryUnion<PenSize>
        {
            /// <summary>
            /// The same declaration-order rule as in BrushMode; the index into this list is the tag
            /// that PenSizeStepper adds its step to.
            /// </summary>
            private static readonly string[] names = { "Small", "Medium", "Large", "Party", "Huge" };
            /// <summary>
            /// Internal rather than private because PenSizeStepper indexes it directly and uses its
            /// Length as the upper clamp; adding a case here raises the largest reachable tag.
            /// </summary>
            internal static readonly PenSize[] cases = Array.ConvertAll(new[] { 0, 1, 2, 3, 4 }, i => new PenSize(i));
            internal PenSize(int tag) : base(tag, names[tag]) { }

            public static PenSize Small { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => cases[0]; }
            public static PenSize Medium { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => cases[1]; }
            public static PenSize Large { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get => cases[2]; }
            public static PenSize Party { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get => cases[3]; }
            public static PenSize Huge { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] get => cases[4]; }
            /// <summary>
            /// These tests use bare numbers instead of a Tags class, so they must be kept in step
            /// with the order of names.
            /// </summary>
            public bool IsSmall => _tag == 0;
            public bool IsMedium => _tag == 1;
            public bool IsLarge => _tag == 2;
            public bool IsParty => _tag == 3;
            public bool IsHuge => _tag == 4;
        }

        /// <summary>White and Black paint the board; Off (tag 2) leaves the ink over the screen.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class WhiteboardMode : NullaryUnion<WhiteboardMode>
        {
            /// <summary>
            /// Tags give the indexes into names and cases below; the same declaration-order rule as
            /// in BrushMode applies.
            /// </summary>
            public static class Tags
            {
                public const int White = 0;
                public const int Black = 1;
                public const int Off = 2;
            }

            private static readonly string[] names = { "White", "Black", "Off" };
            private static readonly WhiteboardMode[] cases = Array.ConvertAll(new[] { 0, 1, 2 }, i => new WhiteboardMode(i));
            internal WhiteboardMode(int tag) : base(tag, names[tag]) { }

            public static WhiteboardMode White { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => cases[0]; }
            public static WhiteboardMode Black { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => cases[1]; }
            public static WhiteboardMode Off { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get => cases[2]; }
            public bool IsWhite => _tag == Tags.White;
            public bool IsBlack => _tag == Tags.Black;
            public bool IsOff => _tag == Tags.Off;
        }

        /// <summary>
        /// Two cases built directly with their names, so no names array is needed;
        /// SettingsViewModel keeps the chosen case next to SaveScreenFolderPath.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class SaveScreenShotMode : NullaryUnion<SaveScreenShotMode>
        {
            /// <summary>
            /// Ask is tag 0 and PresetFolder tag 1; the Is tests below use those numbers directly.
            /// </summary>
            private static readonly SaveScreenShotMode _Ask = new SaveScreenShotMode(0, "Ask");
            private static readonly SaveScreenShotMode _PresetFolder = new SaveScreenShotMode(1, "PresetFolder");
            internal SaveScreenShotMode(int tag, string name) : base(tag, name) { }

            public static SaveScreenShotMode Ask { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _Ask; }
            public static SaveScreenShotMode PresetFolder { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => _PresetFolder; }
            public bool IsAsk => _tag == 0;
            public bool IsPresetFolder => _tag == 1;
        }

        /// <summary>The languages the program has text for.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class Lang : NullaryUnion<Lang>
        {
            /// <summary>
            /// The only case, so every Lang value equals English and compares as equal to it.
            /// </summary>
            private static readonly Lang _English = new Lang(0, "English");
            internal Lang(int tag, string name) : base(tag, name) { }

            public static Lang English { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _English; }
            public bool IsEnglish => _tag == 0;
        }

        /// <summary>
        /// Three cases whose tags order LicenceInfo comparisons: Personal (0) before Acedemic (1)
        /// before Business (2).
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class LicenceType : NullaryUnion<LicenceType>
        {
            private static readonly LicenceType _Personal = new LicenceType(0, "Personal");
            private static readonly LicenceType _Acedemic = new LicenceType(1, "Acedemic");
            private static readonly LicenceType _Business = new LicenceType(2, "Business");
            internal LicenceType(int tag, string name) : base(tag, name) { }

            public static LicenceType Personal { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _Personal; }
            public static LicenceType Acedemic { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => _Acedemic; }
            public static LicenceType Business { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get => _Business; }
            public bool IsPersonal => _tag == 0;
            public bool IsAcedemic => _tag == 1;
            public bool IsBusiness => _tag == 2;
        }

        /// <summary>Tags 2 and 3 are the answers after which a stored licence is dropped.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class ActivationFailure : NullaryUnion<ActivationFailure>
        {
            /// <summary>
            /// Tags 0 to 3 in declaration order; through NullaryUnion.ToString each prints its own
            /// name.
            /// </summary>
            private static readonly ActivationFailure _NetworkError = new ActivationFailure(0, "NetworkError");
            private static readonly ActivationFailure _CouldNotParseResponse = new ActivationFailure(1, "CouldNotParseResponse");
            private static readonly ActivationFailure _InvalidActivationCode = new ActivationFailure(2, "InvalidActivationCode");
            private static readonly ActivationFailure _TooManyDevicesActivated = new ActivationFailure(3, "TooManyDevicesActivated");
            internal ActivationFailure(int tag, string name) : base(tag, name) { }

            public static ActivationFailure NetworkError { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _NetworkError; }
            public static ActivationFailure CouldNotParseResponse { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => _CouldNotParseResponse; }
            public static ActivationFailure InvalidActivationCode { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get => _InvalidActivationCode; }
            public static ActivationFailure TooManyDevicesActivated { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get => _TooManyDevicesActivated; }
            public bool IsNetworkError => _tag == 0;
            public bool IsCouldNotParseResponse => _tag == 1;
            public bool IsInvalidActivationCode => _tag == 2;
            public bool IsTooManyDevicesActivated => _tag == 3;
        }

        /// <summary>
        /// An RGB record of its own; equality, ordering and hashing all go through Key.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class Color : IEquatable<Color>, IStructuralEquatable, IComparable<Color>, IComparable, IStructuralComparable
        {
            public Color(byte Red, byte Green, byte Blue) { this.Red = Red; this.Green = Green; this.Blue = Blue; }
            [CompilationMapping(SourceConstructFlags.Field, 0)] public byte Red { get; }
            [CompilationMapping(SourceConstructFlags.Field, 1)] public byte Green { get; }
            [CompilationMapping(SourceConstructFlags.Field, 2)] public byte Blue { get; }
            /// <summary>
            /// Packs the channels into one 24-bit number with red highest: (255, 128, 0) gives
            /// 0xFF8000 = 16744448. Distinct colours get distinct keys, so ordering runs by red,
            /// then green, then blue, and no two different colours share a hash.
            /// </summary>
            private int Key => (Red << 16) | (Green << 8) | Blue;
            /// <summary>
            /// Null sorts first; otherwise the packed keys decide.
            /// </summary>
            public int CompareTo(Color obj) => obj == null ? 1 : Key.CompareTo(obj.Key);
            public int CompareTo(object obj) => CompareTo((Color)obj);
            public int CompareTo(object obj, IComparer comp) => CompareTo((Color)obj);
            public int GetHashCode(IEqualityComparer comp) => Key;
            public override int GetHashCode() => Key;
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as Color);
            /// <summary>
            /// Equal exactly when all three channels match, whichever instances they are.
            /// </summary>
            public bool Equals(Color obj) => obj != null && Key == obj.Key;
            public override bool Equals(object obj) => Equals(obj as Color);
        }

        /// <summary>
        /// A property, so each read builds a new Color; it still equals any other white by key,
        /// though a reference comparison would not find it equal.
        /// </summary>
        public static Color white => new Color(255, 255, 255);

        /// <summary>
        /// The licence type and licensee name as one record, compared field by field.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class LicenceInfo : IEquatable<LicenceInfo>, IStructuralEquatable, IComparable<LicenceInfo>, IComparable, IStructuralComparable
        {
            public LicenceInfo(LicenceType licenceType, string licenceeName) { this.licenceType = licenceType; this.licenceeName = licenceeName; }
            [CompilationMapping(SourceConstructFlags.Field, 0)] public LicenceType licenceType { get; }
            [CompilationMapping(SourceConstructFlags.Field, 1)] public string licenceeName { get; }
            /// <summary>
            /// Orders by licence type tag first, then by the name in ordinal order, so a Personal
            /// licence sorts before any Business one whatever the names.
            /// </summary>
            public int CompareTo(LicenceInfo obj)
            {
                if (obj == null) return 1;
                int c = licenceType.CompareTo(obj.licenceType);
                // string.CompareOrdinal accepts null, placing a null name before any non-null one.
                return c != 0 ? c : string.CompareOrdinal(licenceeName, obj.licenceeName);
            }
            public int CompareTo(object obj) => CompareTo((LicenceInfo)obj);
            public int CompareTo(object obj, IComparer comp) => CompareTo((LicenceInfo)obj);
            /// <summary>
            /// The comparer argument is ignored; e.g. a Business licence (tag 2) with a null name
            /// hashes to 2 * 31 + 0 = 62.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) => licenceType.Tag * 31 + (licenceeName == null ? 0 : licenceeName.GetHashCode());
            /// <summary>
            /// Routes through the overload above so both hash paths give the same number.
            /// </summary>
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as LicenceInfo);
            /// <summary>
            /// Names compare with string.Equals, which is ordinal, matching the ordinal ordering
            /// above; two null names count as equal.
            /// </summary>
            public bool Equals(LicenceInfo obj) => obj != null && licenceType.Equals(obj.licenceType) && string.Equals(licenceeName, obj.licenceeName);
            public override bool Equals(object obj) => Equals(obj as LicenceInfo);
        }

        /// <summary>
        /// Three strings handed on through ToolsViewModel.ShowUpdateScreen; it overrides no
        /// equality members, so two instances compare by reference.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class UpdateScreenInfo
        {
            public UpdateScreenInfo(string currentVersion, string latestVersion, string downloadUrl) { this.currentVersion = currentVersion; this.latestVersion = latestVersion; this.downloadUrl = downloadUrl; }
            [CompilationMapping(SourceConstructFlags.Field, 0)] public string currentVersion { get; }
            [CompilationMapping(SourceConstructFlags.Field, 1)] public string latestVersion { get; }
            [CompilationMapping(SourceConstructFlags.Field, 2)] public string downloadUrl { get; }
        }

        /// <summary>Success of LicenceInfo | Failure of ActivationFailure.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract class ActivationResult
        {
            /// <summary>
            /// The tag numbers both subclasses report through Tag; IsSuccess and IsFailure test
            /// against them.
            /// </summary>
            public static class Tags
            {
                public const int Success = 0;
                public const int Failure = 1;
            }

            /// <summary>
            /// Internal, so outside the assembly a result can only be built through NewSuccess or
            /// NewFailure.
            /// </summary>
            internal ActivationResult() { }
            public abstract int Tag { get; }
            public bool IsSuccess => Tag == Tags.Success;
            public bool IsFailure => Tag == Tags.Failure;
            /// <summary>
            /// Returns a Success wrapping the licence; callers test IsSuccess and cast to
            /// ActivationResult.Success to read Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)] public static ActivationResult NewSuccess(LicenceInfo item) => new Success(item);
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)] public static ActivationResult NewFailure(ActivationFailure item) => new Failure(item);

            [Serializable]
            public sealed class Success : ActivationResult
            {
                internal Success(LicenceInfo item) { Item = item; }
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)] public LicenceInfo Item { get; }
                public override int Tag => Tags.Success;
                /// <summary>
                /// Prints "Success " followed by Item's own text.
                /// </summary>
                public override string ToString() => "Success " + Item;
            }

            [Serializable]
            public sealed class Failure : ActivationResult
            {
                internal Failure(ActivationFailure item) { Item = item; }
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)] public ActivationFailure Item { get; }
                public override int Tag => Tags.Failure;
                /// <summary>
                /// Prints e.g. "Failure TooManyDevicesActivated", since ActivationFailure prints
                /// its case name.
                /// </summary>
                public override string ToString() => "Failure " + Item;
            }
        }

        /// <summary>NotLicenced | Licenced of LicenceInfo; equal when the tags and the licences are.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public class LicencingStatus : IEquatable<LicencingStatus>, IStructuralEquatable
        {
            /// <summary>
            /// The base class itself serves as the NotLicenced case: one shared instance with Tag
            /// 0, while Licenced overrides Tag to 1.
            /// </summary>
            private static readonly LicencingStatus _NotLicenced = new LicencingStatus();
            internal LicencingStatus() { }
            public virtual int Tag => 0;
            public static LicencingStatus NotLicenced { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _NotLicenced; }
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)] public static LicencingStatus NewLicenced(LicenceInfo item) => new Licenced(item);
            public bool IsNotLicenced => Tag == 0;
            public bool IsLicenced => Tag == 1;

            [Serializable]
            public sealed class Licenced : LicencingStatus
            {
                internal Licenced(LicenceInfo item) { Item = item; }
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)] public LicenceInfo Item { get; }
                public override int Tag => 1;
            }

            /// <summary>
            /// NotLicenced hashes to 0 and a Licenced value to one more than its licence's hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) => this is Licenced l ? 1 + l.Item.GetHashCode() : 0;
            public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as LicencingStatus);
            /// <summary>
            /// Tags must match; when this is Licenced, obj has the same tag 1, so it is cast to
            /// Licenced and the two LicenceInfo values decide. NotLicenced values are equal on tag
            /// alone.
            /// </summary>
            public bool Equals(LicencingStatus obj) =>
                obj != null && Tag == obj.Tag && (!(this is Licenced l) || l.Item.Equals(((Licenced)obj).Item));
            public sealed override bool Equals(object obj) => Equals(obj as LicencingStatus);
            /// <summary>
            /// Prints "NotLicenced", or "Licenced " followed by the licence's text.
            /// </summary>
            public override string ToString() => this is Licenced l ? "Licenced " + l.Item : "NotLicenced";
        }

        /// <summary>
        /// Moves the pen size one case up or down (step +1 or -1) along PenSize's order, staying at
        /// the smallest and largest sizes.
        /// </summary>
        [Serializable]
        internal sealed class PenSizeStepper : FSharpFunc<Unit, Unit>
        {
            /// <summary>
            /// The subject the stepper both reads and writes; it is ToolsViewModel's PenSize.
            /// </summary>
            public BehaviorSubject<PenSize> penSize;
            /// <summary>
            /// +1 for PenSizeUp and -1 for PenSizeDown, as wired in ToolsViewModel.
            /// </summary>
            public int step;

            internal PenSizeStepper(BehaviorSubject<PenSize> penSize, int step)
            {
                this.penSize = penSize;
                this.step = step;
            }

            public override Unit Invoke(Unit unitVar0)
            {
                // Adds step to the current tag and clamps it to 0 to cases.Length - 1: from Huge
                // (4) a +1 gives min(4, 5) = 4, and from Small (0) a -1 gives max(0, -1) = 0.
                int tag = Math.Max(0, Math.Min(PenSize.cases.Length - 1, penSize.Value.Tag + step));
                // Pushes even when the clamp left the size unchanged, so subscribers still get a
                // value at either end.
                penSize.OnNext(PenSize.cases[tag]);
                // null is how F# represents the unit value.
                return null;
            }
        }

        /// <summary>The state of the toolbar and the ink windows, and the clicks they report.</summary>
        [Serializable]
        public sealed class ToolsViewModel
        {
            /// <summary>
            /// Only the pen size, colour, language, four tooltip flags and window position come
            /// from the caller; the other subjects start from fixed values below.
            /// </summary>
            public ToolsViewModel(PenSize penSize, Color currentColor, Lang lang, bool lineToolTipShown, bool ellipseToolTipShown,
                                  bool rectangleToolTipShown, bool arrowToolTipShown, FSharpOption<Tuple<int, int>> windowPosition)
            {
                // Every tools view model starts on Cursor, whatever mode was in use before.
                BrushMode = new BehaviorSubject<ViewModel.BrushMode>(ViewModel.BrushMode.Cursor);
                PenSize = new BehaviorSubject<ViewModel.PenSize>(penSize);
                CurrentColor = new BehaviorSubject<Color>(currentColor);
                Lang = new BehaviorSubject<ViewModel.Lang>(lang);
                LineToolTipShown = new BehaviorSubject<bool>(lineToolTipShown);
                EllipseToolTipShown = new BehaviorSubject<bool>(ellipseToolTipShown);
                RectangleToolTipShown = new BehaviorSubject<bool>(rectangleToolTipShown);
                ArrowToolTipShown = new BehaviorSubject<bool>(arrowToolTipShown);
                // Whiteboard starts Off and ink visible, with the ink window not pressed and isPro
                // false until other code pushes otherwise.
                WhiteboardMode = new BehaviorSubject<ViewModel.WhiteboardMode>(ViewModel.WhiteboardMode.Off);
                InkVisible = new BehaviorSubject<bool>(true);
                InkWindowPressed = new BehaviorSubject<bool>(false);
                // A None windowPosition carries through as the first value, for when no position
                // was given.
                WindowPosition = new BehaviorSubject<FSharpOption<Tuple<int, int>>>(windowPosition);
                isPro = new BehaviorSubject<bool>(false);
                // PenSizeUp and PenSizeDown are set by their property initializers, which run
                // before this constructor body, so they already exist when subscribed here.
                ObservableModule.Add(new PenSizeStepper(PenSize, 1), PenSizeUp);
                ObservableModule.Add(new PenSizeStepper(PenSize, -1), PenSizeDown);
            }

            public BehaviorSubject<ViewModel.BrushMode> BrushMode { get; }
            public BehaviorSubject<ViewModel.PenSize> PenSize { get; }
            public BehaviorSubject<Color> CurrentColor { get; }
            public BehaviorSubject<ViewModel.Lang> Lang { get; }
            public BehaviorSubject<bool> LineToolTipShown { get; }
            public BehaviorSubject<bool> EllipseToolTipShown { get; }
            public BehaviorSubject<bool> RectangleToolTipShown { get; }
            public BehaviorSubject<bool> ArrowToolTipShown { get; }
            public BehaviorSubject<ViewModel.WhiteboardMode> WhiteboardMode { get; }
            public BehaviorSubject<bool> InkVisible { get; }
            public BehaviorSubject<bool> InkWindowPressed { get; }
            public BehaviorSubject<FSharpOption<Tuple<int, int>>> WindowPosition { get; }
            public BehaviorSubject<bool> isPro { get; }
            /// <summary>
            /// These are plain Subjects: unlike the BehaviorSubjects above they keep no value, so a
            /// subscriber sees only events pushed after it subscribes.
            /// </summary>
            public Subject<Unit> PenStrokeCompleted { get; } = new Subject<Unit>();
            public Subject<Unit> QuitClicked { get; } = new Subject<Unit>();
            public Subject<Unit> TakeScreenshotClicked { get; } = new Subject<Unit>();
            public Subject<Unit> UndoClicked { get; } = new Subject<Unit>();
            public Subject<Unit> ClearClicked { get; } = new Subject<Unit>();
            /// <summary>
            /// Pushing a unit here runs the stepper wired in the constructor, moving PenSize one
            /// case up.
            /// </summary>
            public Subject<Unit> PenSizeUp { get; } = new Subject<Unit>();
            /// <summary>
            /// Likewise moves PenSize one case down, stopping at Small.
            /// </summary>
            public Subject<Unit> PenSizeDown { get; } = new Subject<Unit>();
            /// <summary>
            /// Carries the current and latest version strings and the download address to whatever
            /// shows the update screen.
            /// </summary>
            public Subject<UpdateScreenInfo> ShowUpdateScreen { get; } = new Subject<UpdateScreenInfo>();
            /// <summary>
            /// Publishes callbacks that take a FileStream; the subject itself does nothing with
            /// them.
            /// </summary>
            public Subject<FSharpFunc<FileStream, Unit>> getScreenShotSaveStream { get; } = new Subject<FSharpFunc<FileStream, Unit>>();
        }

        /// <summary>The settings page: the hotkey chords and the switches, each starting from the stored settings.</summary>
        [Serializable]
        public sealed class SettingsViewModel
        {
            /// <summary>
            /// Each Hotkey is a tuple of a modifier set, two optional further modifier sets and a
            /// key, as the alias at the top of the file defines.
            /// </summary>
            public SettingsViewModel(Hotkey inkVisible, Hotkey cursor, Hotkey pencil, Hotkey highlighter, Hotkey eraser, Hotkey undo,
                                     Hotkey clearScreen, Hotkey takeScreenshot, Hotkey strokeSizeUp, Hotkey strokeSizeDown,
                                     Hotkey line, Hotkey ellipse, Hotkey rectangle, Hotkey arrow, Hotkey text,
                                     Hotkey whiteboard, Hotkey blackboard, Hotkey lastColor,
                                     bool hotkeysEnabled, bool hideProTools, bool rememberContentWhenClosed,
                                     SaveScreenShotMode saveScreenShotMode, string saveScreenFolderPath, bool screenshotOfRegion)
            {
                // Each chord gets its own BehaviorSubject seeded from the stored value, so a
                // subscriber receives the current chord at once and every later change.
                InkVisibleHotkey = new BehaviorSubject<Hotkey>(inkVisible);
                CursorHotkey = new BehaviorSubject<Hotkey>(cursor);
                PencilHotkey = new BehaviorSubject<Hotkey>(pencil);
                HighlighterHotkey = new BehaviorSubject<Hotkey>(highlighter);
                EraserHotkey = new BehaviorSubject<Hotkey>(eraser);
                UndoHotkey = new BehaviorSubject<Hotkey>(undo);
                ClearScreenHotkey = new BehaviorSubject<Hotkey>(clearScreen);
                TakeScreenshotHotkey = new BehaviorSubject<Hotkey>(takeScreenshot);
                StrokeSizeUpHotkey = new BehaviorSubject<Hotkey>(strokeSizeUp);
                StrokeSizeDownHotkey = new BehaviorSubject<Hotkey>(strokeSizeDown);
                LineHotKey = new BehaviorSubject<Hotkey>(line);
                EllipseHotKey = new BehaviorSubject<Hotkey>(ellipse);
                RectangleHotKey = new BehaviorSubject<Hotkey>(rectangle);
                ArrowHotKey = new BehaviorSubject<Hotkey>(arrow);
                TextHotKey = new BehaviorSubject<Hotkey>(text);
                WhiteboardHotKey = new BehaviorSubject<Hotkey>(whiteboard);
                BlackboardHotKey = new BehaviorSubject<Hotkey>(blackboard);
                LastColorHotkey = new BehaviorSubject<Hotkey>(lastColor);
                HotkeysEnabled = new BehaviorSubject<bool>(hotkeysEnabled);
                HideProTools = new BehaviorSubject<bool>(hideProTools);
                RememberContentWhenClosed = new BehaviorSubject<bool>(rememberContentWhenClosed);
                SaveScreenShotMode = new BehaviorSubject<ViewModel.SaveScreenShotMode>(saveScreenShotMode);
                SaveScreenFolderPath = new BehaviorSubject<string>(saveScreenFolderPath);
                ScreenshotOfRegion = new BehaviorSubject<bool>(screenshotOfRegion);
            }

            public BehaviorSubject<Hotkey> InkVisibleHotkey { get; }
            public BehaviorSubject<Hotkey> CursorHotkey { get; }
            public BehaviorSubject<Hotkey> PencilHotkey { get; }
            public BehaviorSubject<Hotkey> HighlighterHotkey { get; }
            public BehaviorSubject<Hotkey> EraserHotkey { get; }
            public BehaviorSubject<Hotkey> UndoHotkey { get; }
            public BehaviorSubject<Hotkey> ClearScreenHotkey { get; }
            public BehaviorSubject<Hotkey> TakeScreenshotHotkey { get; }
            public BehaviorSubject<Hotkey> StrokeSizeUpHotkey { get; }
            public BehaviorSubject<Hotkey> StrokeSizeDownHotkey { get; }
            public BehaviorSubject<Hotkey> LineHotKey { get; }
            public BehaviorSubject<Hotkey> EllipseHotKey { get; }
            public BehaviorSubject<Hotkey> RectangleHotKey { get; }
            public BehaviorSubject<Hotkey> ArrowHotKey { get; }
            public BehaviorSubject<Hotkey> TextHotKey { get; }
            public BehaviorSubject<Hotkey> WhiteboardHotKey { get; }
            public BehaviorSubject<Hotkey> BlackboardHotKey { get; }
            public BehaviorSubject<Hotkey> LastColorHotkey { get; }
            public BehaviorSubject<bool> HotkeysEnabled { get; }
            /// <summary>
            /// Not a constructor parameter: it starts false on every build and is kept apart from
            /// HotkeysEnabled, which comes from the stored settings.
            /// </summary>
            public BehaviorSubject<bool> HotkeysTemporailySuspended { get; } = new BehaviorSubject<bool>(false);
            public BehaviorSubject<bool> HideProTools { get; }
            public BehaviorSubject<bool> RememberContentWhenClosed { get; }
            public BehaviorSubject<ViewModel.SaveScreenShotMode> SaveScreenShotMode { get; }
            public BehaviorSubject<string> SaveScreenFolderPath { get; }
            public BehaviorSubject<bool> ScreenshotOfRegion { get; }
        }

        [Serializable]
        public sealed class AboutViewModel
        {
            /// <summary>
            /// Starts at (0, 0, 0), not beta and NotLicenced until other code pushes the real
            /// values.
            /// </summary>
            public BehaviorSubject<Tuple<int, int, int>> CurrentVersion { get; } = new BehaviorSubject<Tuple<int, int, int>>(new Tuple<int, int, int>(0, 0, 0));
            public BehaviorSubject<bool> IsBeta { get; } = new BehaviorSubject<bool>(false);
            /// <summary>
            /// NotLicenced is the shared instance, so this starting value equals any other
            /// NotLicenced.
            /// </summary>
            public BehaviorSubject<ViewModel.LicencingStatus> LicencingStatus { get; } = new BehaviorSubject<ViewModel.LicencingStatus>(ViewModel.LicencingStatus.NotLicenced);
        }

        /// <summary>Holds the handler that sends an activation code off and answers with the result.</summary>
        [Serializable]
        public sealed class UpgradeViewModel
        {
            /// <summary>
            /// The six ushort values arrive as one tuple; the function returns an FSharpAsync, so
            /// no work runs until that async is started.
            /// </summary>
            public UpgradeViewModel(FSharpFunc<Tuple<ushort, ushort, ushort, ushort, ushort, ushort>, FSharpAsync<ActivationResult>> activate)
            {
                Activate = activate;
            }

            /// <summary>
            /// Stored as given; this view model never calls it.
            /// </summary>
            public FSharpFunc<Tuple<ushort, ushort, ushort, ushort, ushort, ushort>, FSharpAsync<ActivationResult>> Activate { get; }
        }
    }
}
