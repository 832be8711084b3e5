/*
 * Defines a WPF overlay window whose visual tree is loaded from the "InkWindow.xaml" resource at
 * construction, plus two value types used alongside it. The window's public properties are thin
 * lookups: each one asks the FsXaml MemberAccessor for the element carrying a given x:Name, so
 * they only return something useful after InitializeComponent has injected the XAML. _RECT is a
 * fixed-layout record of four integer edges with field-by-field equality, hashing and
 * lexicographic ordering. UndoState is a closed union with three cases (strokes, UI elements, or
 * both), whose Tag, equality and hash all dispatch on which case an instance is.
 */
using FsXaml;

public static partial class InkWindow
{

    
    /// <summary>
    /// The window is built entirely from XAML at runtime rather than through generated field
    /// assignments, which is why no element fields exist and every element is reached through a
    /// named lookup.
    /// </summary>
    public class InkOverlayWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Guards InitializeComponent so the XAML is injected into this instance at most once, even
        /// if the interface method is called again after construction.
        /// </summary>
        private bool __components_initialized;

        
        /// <summary>
        /// Calling through the IComponentConnector interface is needed because InitializeComponent
        /// is implemented explicitly and has no public name on this class; the constructor
        /// therefore guarantees the named-element properties below are backed by loaded XAML before
        /// any caller can reach them.
        /// </summary>
        public InkOverlayWindow()
        {
            ((System.Windows.Markup.IComponentConnector)this).InitializeComponent();
        }

        
        /// <summary>
        /// Each getter calls MemberAccessor.GetNamedMember on every access and stores nothing in
        /// this class; the string must match the x:Name in InkWindow.xaml exactly, and the type
        /// argument must match the element's declared type, so renaming either side in only one
        /// place breaks the lookup.
        /// </summary>
        public System.Windows.Shapes.Path closeStroke2
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Path>(this, "closeStroke2");
            }
        }

        
        public System.Windows.Shapes.Path closeStroke1
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Path>(this, "closeStroke1");
            }
        }

        
        public System.Windows.Shapes.Ellipse closeFillShape
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Ellipse>(this, "closeFillShape");
            }
        }

        
        public System.Windows.Controls.Canvas g62
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Canvas>(this, "g62");
            }
        }

        
        public System.Windows.Controls.Canvas g27
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Canvas>(this, "g27");
            }
        }

        
        public System.Windows.Controls.Grid closeButtonGrid
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Grid>(this, "closeButtonGrid");
            }
        }

        
        public System.Windows.Shapes.Path copyStrokePath
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Path>(this, "copyStrokePath");
            }
        }

        
        public System.Windows.Shapes.Polygon copyAccentPath
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Polygon>(this, "copyAccentPath");
            }
        }

        
        public System.Windows.Shapes.Polygon copyFillPath
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Polygon>(this, "copyFillPath");
            }
        }

        
        public System.Windows.Controls.Grid copyButtonGrid
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Grid>(this, "copyButtonGrid");
            }
        }

        
        public System.Windows.Shapes.Path saveLineStrokePath
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Path>(this, "saveLineStrokePath");
            }
        }

        
        public System.Windows.Shapes.Path saveLineFillPath
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Path>(this, "saveLineFillPath");
            }
        }

        
        public System.Windows.Controls.Grid saveButtonGrid
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Grid>(this, "saveButtonGrid");
            }
        }

        
        public System.Windows.Controls.Grid captureButtonsRevealGrid
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Grid>(this, "captureButtonsRevealGrid");
            }
        }

        
        public System.Windows.Controls.Grid captureButtonsGrid
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Grid>(this, "captureButtonsGrid");
            }
        }

        
        public System.Windows.Shapes.Rectangle captureCutoutRectangle
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Rectangle>(this, "captureCutoutRectangle");
            }
        }

        
        /// <summary>
        /// Unlike the neighbouring properties this returns a RectangleGeometry, not a
        /// FrameworkElement, so the XAML must give the geometry itself an x:Name for the lookup to
        /// find it; the same holds for captureGrayGeometry below.
        /// </summary>
        public System.Windows.Media.RectangleGeometry captureCutoutGeometry
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Media.RectangleGeometry>(this, "captureCutoutGeometry");
            }
        }

        
        public System.Windows.Media.RectangleGeometry captureGrayGeometry
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Media.RectangleGeometry>(this, "captureGrayGeometry");
            }
        }

        
        public System.Windows.Shapes.Path capturePath
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Shapes.Path>(this, "capturePath");
            }
        }

        
        public System.Windows.Controls.Grid captureGrid
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Grid>(this, "captureGrid");
            }
        }

        
        /// <summary>
        /// Strokes drawn by the user live on this InkCanvas; UndoState's Stroke and Composit cases
        /// hold arrays of System.Windows.Ink.Stroke, the same type an InkCanvas stores.
        /// </summary>
        public System.Windows.Controls.InkCanvas inkCanvas
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.InkCanvas>(this, "inkCanvas");
            }
        }

        
        public System.Windows.Controls.Canvas whiteboard
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Canvas>(this, "whiteboard");
            }
        }

        
        public System.Windows.Controls.TextBlock titleTextBlock
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.TextBlock>(this, "titleTextBlock");
            }
        }

        
        public System.Windows.Controls.TextBlock betaTextBlock
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.TextBlock>(this, "betaTextBlock");
            }
        }

        
        /// <summary>
        /// The lookup string keeps the capitalised spelling "BorderMarkersGrid", so it differs in
        /// case from the other names and must be matched exactly in the XAML.
        /// </summary>
        public System.Windows.Controls.Grid BorderMarkersGrid
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Grid>(this, "BorderMarkersGrid");
            }
        }

        
        public System.Windows.Controls.Grid rootGrid
        {
            get
            {
                return MemberAccessor.GetNamedMember<System.Windows.Controls.Grid>(this, "rootGrid");
            }
        }

        
        /// <summary>
        /// Setting the flag before loading means a second call, including one made while InjectXaml
        /// is still running, returns immediately; if loading throws, the flag stays true and a
        /// later call will not retry the load.
        /// </summary>
        void System.Windows.Markup.IComponentConnector.InitializeComponent()
        {
            InkWindow.InkOverlayWindow window = this;
            if (!window.__components_initialized)
            {
                window.__components_initialized = true;
                InjectXaml.from("InkWindow.xaml", true, window);
            }
        }

        
        /// <summary>
        /// Left empty because no connection ids are wired here; elements are reached by name
        /// through the properties above instead of being assigned per id.
        /// </summary>
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
        }

    }

    /// <summary>
    /// Explicit layout pins the four int fields at offsets 0, 4, 8 and 12, giving a 16-byte value
    /// in the order and offsets used by the Win32 RECT structure, so it can be marshalled where
    /// that layout is expected.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public struct _RECT : System.IEquatable<InkWindow._RECT>, System.Collections.IStructuralEquatable, System.IComparable<InkWindow._RECT>, System.IComparable, System.Collections.IStructuralComparable
    {
        
        /// <summary>
        /// The DefaultValue attribute lets the field start at zero without an explicit initializer,
        /// so a default _RECT has all four edges equal to 0.
        /// </summary>
        [Microsoft.FSharp.Core.DefaultValueAttribute()]
        [System.Runtime.InteropServices.FieldOffset(0)]
        public int left;
        
        [Microsoft.FSharp.Core.DefaultValueAttribute()]
        [System.Runtime.InteropServices.FieldOffset(4)]
        public int top;
        
        [Microsoft.FSharp.Core.DefaultValueAttribute()]
        [System.Runtime.InteropServices.FieldOffset(8)]
        public int right;
        
        [Microsoft.FSharp.Core.DefaultValueAttribute()]
        [System.Runtime.InteropServices.FieldOffset(12)]
        public int bottom;

        
        /// <summary>
        /// Orders rectangles lexicographically: left first, then top, then right, then bottom,
        /// returning the first non-zero result and 0 only when all four match; for example
        /// (1,5,0,0) against (1,3,9,9) ties on left, then top 5 &gt; 3 gives 1 without looking at
        /// right or bottom.
        /// </summary>
        public int CompareTo(InkWindow._RECT obj)
        {
            // Taking a ref to the by-value parameter avoids another struct copy for the field
            // reads that follow; it still refers to the local copy, not the caller's value.
            ref InkWindow._RECT other = ref obj;
            int leftOrder;
            if (this.left < other.left)
            {
                leftOrder = -1;
            }
            else
            {
                leftOrder = this.left > other.left ? 1 : 0;
            }
            if (leftOrder < 0)
            {
                return leftOrder;
            }
            else
            {
                if (leftOrder > 0)
                {
                    return leftOrder;
                }
                else
                {
                    int topOrder;
                    if (this.top < other.top)
                    {
                        topOrder = -1;
                    }
                    else
                    {
                        topOrder = this.top > other.top ? 1 : 0;
                    }
                    if (topOrder < 0)
                    {
                        return topOrder;
                    }
                    else
                    {
                        if (topOrder > 0)
                        {
                            return topOrder;
                        }
                        else
                        {
                            int rightOrder;
                            if (this.right < other.right)
                            {
                                rightOrder = -1;
                            }
                            else
                            {
                                rightOrder = this.right > other.right ? 1 : 0;
                            }
                            if (rightOrder < 0)
                            {
                                return rightOrder;
                            }
                            else
                            {
                                if (rightOrder > 0)
                                {
                                    return rightOrder;
                                }
                                else
                                {
                                    // Bottom is the last tiebreaker, so its result is returned
                                    // directly whether it is -1, 0 or 1.
                                    if (this.bottom < other.bottom)
                                    {
                                        return -1;
                                    }
                                    else
                                    {
                                        return this.bottom > other.bottom ? 1 : 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Unboxes the argument and defers to the typed overload, so a non-_RECT argument throws
        /// InvalidCastException and a null argument throws NullReferenceException rather than
        /// returning a value.
        /// </summary>
        public int CompareTo(object obj)
        {

            return this.CompareTo(((InkWindow._RECT)(obj)));
        }

        
        /// <summary>
        /// Produces the same ordering as CompareTo(_RECT) for any boxed _RECT, with the same cast
        /// failures for null or other types; the comparison is done inline on the unboxed copy.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            InkWindow._RECT objtemp = ((InkWindow._RECT)(obj));
            ref InkWindow._RECT other = ref objtemp;
            int leftOrder;
            if (this.left < other.left)
            {
                leftOrder = -1;
            }
            else
            {
                leftOrder = this.left > other.left ? 1 : 0;
            }
            if (leftOrder < 0)
            {
                return leftOrder;
            }
            else
            {
                if (leftOrder > 0)
                {
                    return leftOrder;
                }
                else
                {
                    int topOrder;
                    if (this.top < other.top)
                    {
                        topOrder = -1;
                    }
                    else
                    {
                        topOrder = this.top > other.top ? 1 : 0;
                    }
                    if (topOrder < 0)
                    {
                        return topOrder;
                    }
                    else
                    {
                        if (topOrder > 0)
                        {
                            return topOrder;
                        }
                        else
                        {
                            int rightOrder;
                            if (this.right < other.right)
                            {
                                rightOrder = -1;
                            }
                            else
                            {
                                rightOrder = this.right > other.right ? 1 : 0;
                            }
                            if (rightOrder < 0)
                            {
                                return rightOrder;
                            }
                            else
                            {
                                if (rightOrder > 0)
                                {
                                    return rightOrder;
                                }
                                else
                                {
                                    if (this.bottom < other.bottom)
                                    {
                                        return -1;
                                    }
                                    else
                                    {
                                        return this.bottom > other.bottom ? 1 : 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Folds the fields in reverse order, bottom first and left last; each step shifts the
        /// running hash left by 6 and right by 2, adds both to the field and adds the constant.
        /// Starting from 0, the first step yields bottom - 1640531527 (wrapping in an unchecked
        /// context). Equal rectangles always produce equal hashes, as Equals requires.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (this.bottom + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (this.right + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (this.top + ((hash << 6) + (hash >> 2)));
            return -1640531527 + (this.left + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>
        /// Routes through the comparer overload with F#'s generic equality comparer so both hash
        /// entry points give the same value.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The type test returns false for null and for any boxed value that is not a _RECT, so
        /// mismatched types are unequal rather than throwing as CompareTo(object) does.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (!Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<InkWindow._RECT>(obj))
            {
                return false;
            }
            else
            {
                InkWindow._RECT objtemp = ((InkWindow._RECT)(obj));
                ref InkWindow._RECT other = ref objtemp;
                // All four edges must match; the nested checks stop at the first differing field,
                // in the order left, top, right, bottom.
                if (this.left == other.left)
                {
                    if (this.top == other.top)
                    {
                        if (this.right == other.right)
                        {
                            return this.bottom == other.bottom;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        
        /// <summary>
        /// Typed equality used by IEquatable; it compares the same four fields in the same order as
        /// the comparer overload, so both agree for any pair.
        /// </summary>
        public bool Equals(InkWindow._RECT obj)
        {
            ref InkWindow._RECT other = ref obj;
            if (this.left == other.left)
            {
                if (this.top == other.top)
                {
                    if (this.right == other.right)
                    {
                        return this.bottom == other.bottom;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Boxes stay safe here: a null or foreign object fails the type test and returns false
        /// before any unboxing happens.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<InkWindow._RECT>(obj))
            {
                return false;
            }
            else
            {
                return this.Equals(((InkWindow._RECT)(obj)));
            }
        }

    }

    [System.Serializable]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public abstract partial class UndoState : System.IEquatable<InkWindow.UndoState>, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// An internal constructor means only types inside this assembly can derive from UndoState,
        /// which keeps the set of cases closed to Stroke, Text and Composit.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal UndoState() {
        }

        /// <summary>
        /// The union-case attribute index 0 matches the value Tag returns for this case; NewText
        /// uses 1 and NewComposit 2.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        public static InkWindow.UndoState NewStroke(System.Windows.Ink.Stroke[] item)
        {
            return new InkWindow.UndoState.Stroke(item);
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsStroke
        {
            get
            {
                return this is InkWindow.UndoState.Stroke;
            }
        }
        /// <summary>
        /// Records an undo step made of UI elements; the array is passed straight to the case
        /// constructor.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        public static InkWindow.UndoState NewText(System.Windows.UIElement[] item)
        {
            return new InkWindow.UndoState.Text(item);
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsText
        {
            get
            {
                return this is InkWindow.UndoState.Text;
            }
        }
        /// <summary>
        /// Records a mixed step holding both strokes (item1) and UI elements (item2); equality and
        /// hashing treat the two arrays as separate components.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        public static InkWindow.UndoState NewComposit(System.Windows.Ink.Stroke[] item1, System.Windows.UIElement[] item2)
        {
            return new InkWindow.UndoState.Composit(item1, item2);
        }
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsComposit
        {
            get
            {
                return this is InkWindow.UndoState.Composit;
            }
        }

        /// <summary>
        /// Composit is tested first, then Text, and anything else falls through to 0, so any
        /// instance that is neither of those two cases reports the Stroke tag.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int Tag
        {
            get
            {
                int tag;
                if (this is InkWindow.UndoState.Composit)
                {
                    tag = 2;
                }
                else
                {
                    if (this is InkWindow.UndoState.Text)
                    {
                        tag = 1;
                    }
                    else
                    {
                        tag = 0;
                    }
                }
                return tag;
            }
        }
        /// <summary>
        /// Feeds the debugger display named in the DebuggerDisplay attribute, using F# %A
        /// structured printing with extra flags so the debugger shows the case name and its
        /// contents.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal object __DebugDisplay()
        {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<InkWindow.UndoState, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<InkWindow.UndoState, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Formats the value with F#'s %+A structured printer, which prints the case name followed
        /// by its array contents.
        /// </summary>
        public override string ToString()
        {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<InkWindow.UndoState, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<InkWindow.UndoState, string>, Microsoft.FSharp.Core.Unit, string, string, InkWindow.UndoState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Seeds the hash with the case's tag so different cases holding equal arrays still tend to
        /// hash apart. Worked through: Stroke starts at 0, so the result is h(item) - 1640531527;
        /// Text starts at 1, whose mix is (1&lt;&lt;6)+(1&gt;&gt;2) = 64, giving h(item) + 64 -
        /// 1640531527; Composit starts at 2, mixing 128 into h(item2) first and then folding in
        /// h(item1).
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (((object)this) == null)
            {
                return 0;
            }
            else
            {
                int hash = 0;
                if (this is InkWindow.UndoState.Text)
                {
                    InkWindow.UndoState.Text text = ((InkWindow.UndoState.Text)(this));
                    hash = 1;
                    // Arrays are hashed through F#'s generic hashing with the supplied comparer,
                    // which hashes element by element rather than by array reference, so equal
                    // contents give equal hashes.
                    hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Windows.UIElement[]>(comp, text.item) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                else
                {
                    if (this is InkWindow.UndoState.Composit)
                    {
                        InkWindow.UndoState.Composit composit = ((InkWindow.UndoState.Composit)(this));
                        hash = 2;
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Windows.UIElement[]>(comp, composit.item2) + ((hash << 6) + (hash >> 2)));
                        return -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Windows.Ink.Stroke[]>(comp, composit.item1) + ((hash << 6) + (hash >> 2)));
                    }
                    else
                    {
                        InkWindow.UndoState.Stroke stroke = ((InkWindow.UndoState.Stroke)(this));
                        hash = 0;
                        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Windows.Ink.Stroke[]>(comp, stroke.item) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                }
            }
        }

        /// <summary>
        /// Sealed so no case can change hashing independently of Equals; it supplies F#'s generic
        /// equality comparer to the overload above.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two values are equal only when both are UndoState, share a Tag, and their arrays match
        /// through the given comparer; a Tag mismatch or a non-UndoState object returns false
        /// before any array is inspected.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (((object)this) == null)
            {
                return ((object)obj) == null;
            }
            else
            {
                InkWindow.UndoState other = obj as InkWindow.UndoState;
                if (other != null)
                {
                    // Comparing tags first is what makes the case casts below valid: once tags
                    // match, other is known to be the same case as this.
                    if (this.Tag == other.Tag)
                    {
                        if (this is InkWindow.UndoState.Text)
                        {
                            InkWindow.UndoState.Text thisText = ((InkWindow.UndoState.Text)(this));
                            InkWindow.UndoState.Text otherText = ((InkWindow.UndoState.Text)(other));
                            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Windows.UIElement[]>(comp, thisText.item, otherText.item);
                        }
                        else
                        {
                            if (this is InkWindow.UndoState.Composit)
                            {
                                InkWindow.UndoState.Composit thisComposit = ((InkWindow.UndoState.Composit)(this));
                                InkWindow.UndoState.Composit otherComposit = ((InkWindow.UndoState.Composit)(other));
                                // For Composit the stroke arrays are compared first and the
                                // element arrays only when those match, so a stroke mismatch
                                // short-circuits to false.
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Windows.Ink.Stroke[]>(comp, thisComposit.item1, otherComposit.item1))
                                {
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Windows.UIElement[]>(comp, thisComposit.item2, otherComposit.item2);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                InkWindow.UndoState.Stroke thisStroke = ((InkWindow.UndoState.Stroke)(this));
                                InkWindow.UndoState.Stroke otherStroke = ((InkWindow.UndoState.Stroke)(other));
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Windows.Ink.Stroke[]>(comp, thisStroke.item, otherStroke.item);
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Typed equality with the same structure as the comparer overload, but comparing arrays
        /// through F#'s equivalence-relation generic equality instead of a passed comparer; a null
        /// argument returns false.
        /// </summary>
        public bool Equals(InkWindow.UndoState obj)
        {
            if (((object)this) == null)
            {
                return ((object)obj) == null;
            }
            else
            {
                if (obj != null)
                {
                    if (this.Tag == obj.Tag)
                    {
                        if (this is InkWindow.UndoState.Text)
                        {
                            InkWindow.UndoState.Text thisText = ((InkWindow.UndoState.Text)(this));
                            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Windows.UIElement[]>(thisText.item, ((InkWindow.UndoState.Text)(obj)).item);
                        }
                        else
                        {
                            if (this is InkWindow.UndoState.Composit)
                            {
                                InkWindow.UndoState.Composit thisComposit = ((InkWindow.UndoState.Composit)(this));
                                InkWindow.UndoState.Composit otherComposit = ((InkWindow.UndoState.Composit)(obj));
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Windows.Ink.Stroke[]>(thisComposit.item1, otherComposit.item1))
                                {
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Windows.UIElement[]>(thisComposit.item2, otherComposit.item2);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                InkWindow.UndoState.Stroke thisStroke = ((InkWindow.UndoState.Stroke)(this));
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Windows.Ink.Stroke[]>(thisStroke.item, ((InkWindow.UndoState.Stroke)(obj)).item);
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sealed for the same reason as GetHashCode; an object that is null or not an UndoState
        /// gives false, everything else goes to the typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            InkWindow.UndoState other = obj as InkWindow.UndoState;
            if (other != null)
            {
                return this.Equals(other);
            }
            else
            {
                return false;
            }
        }
        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [System.Diagnostics.DebuggerTypeProxy(typeof(InkWindow.UndoState.StrokeDebugView))]
        [System.Runtime.CompilerServices.SpecialName()]
        public partial class Stroke : InkWindow.UndoState
        {

            /// <summary>
            /// Hidden from the debugger's field view because the debugger type proxy presents the
            /// case's contents instead.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly System.Windows.Ink.Stroke[] item;
            /// <summary>
            /// Stores the caller's array reference as is, so later changes to that array are
            /// visible through this undo entry and affect its equality and hash.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal Stroke(System.Windows.Ink.Stroke[] item) {
                this.item = item;
            }
        }
    }
}
