/*
 * Holds three tool cursors, each looked up by name through TextSurface.Cursors once, before the
 * class is first used.
 */
using System.Windows.Input;
namespace Throttling
{
    static class ToolCursors
    {
        internal static readonly Cursor PencilCursor;
        internal static readonly Cursor EraserCursor;
        internal static readonly Cursor HighlighterCursor;
        /// <summary>
        /// Unlike the cursors, this is writable anywhere in the assembly and starts at zero.
        /// </summary>
        internal static int CursorIndex;
        static ToolCursors()
        {
            PencilCursor = TextSurface.Cursors.getCursor("Pencil");
            EraserCursor = TextSurface.Cursors.getCursor("eraser");
            HighlighterCursor = TextSurface.Cursors.getCursor("highlighter");
        }
    }
}
