using System;
using Microsoft.FSharp.Collections;
using static ViewModel.ViewModel;

namespace UIStrings
{
    /// <summary>
    /// The program's texts: each key is a table of (language, text) pairs, one pair for each
    /// language the program ships, read through UIUtils.langMap. The hold-Shift hints put '*' on
    /// each side of the key's name; ToolTipSurface splits them there.
    /// </summary>
    public static class Strings
    {
        static FSharpList<Tuple<Lang, string>> texts(string english)
        {
            return FSharpList<Tuple<Lang, string>>.Cons(new Tuple<Lang, string>(Lang.English, english), FSharpList<Tuple<Lang, string>>.Empty);
        }

        public static FSharpList<Tuple<Lang, string>> screenshot_save { get; } = texts("Save");

        public static FSharpList<Tuple<Lang, string>> screenshot_copytoclipboard { get; } = texts("Copy to clipboard");

        public static FSharpList<Tuple<Lang, string>> screenshot_cancel { get; } = texts("Cancel");

        public static FSharpList<Tuple<Lang, string>> shapesurface_holdshiftline { get; } = texts("Hold *Shift* to snap the line to 45° steps");

        public static FSharpList<Tuple<Lang, string>> shapesurface_holdshiftellipse { get; } = texts("Hold *Shift* to draw a circle");

        public static FSharpList<Tuple<Lang, string>> shapesurface_holdshiftrectangle { get; } = texts("Hold *Shift* to draw a square");

        public static FSharpList<Tuple<Lang, string>> shapesurface_holdshiftarrow { get; } = texts("Hold *Shift* to snap the arrow to 45° steps");
    }
}
