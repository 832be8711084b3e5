using System.Windows.Input;
using Microsoft.FSharp.Core;

public static partial class TextSurface
{
    /// <summary>
    /// The tool cursors of the ink canvas and the text surface. They are loaded once, by
    /// Throttling.ToolCursors (the module's startup holder), from the cursor resources
    /// "Pencil", "eraser" and "highlighter" (src/cursors, placeholder art).
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Cursors
    {
        public static Cursor Pencil => Throttling.ToolCursors.PencilCursor;

        public static Cursor Eraser => Throttling.ToolCursors.EraserCursor;

        public static Cursor Highlighter => Throttling.ToolCursors.HighlighterCursor;

        /// <summary>
        /// The cursor in the embedded resource name + ".cur".
        /// </summary>
        public static Cursor getCursor(string name)
        {
            return new Cursor(typeof(Cursors).Assembly.GetManifestResourceStream(name + ".cur"));
        }
    }
}
