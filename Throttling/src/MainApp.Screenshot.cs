using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The screenshot pieces that CaptureScreenWorkflow and ScreenShotSaveWorkflow
/// (MainApp.Capture.cs) call: the PNG writer, the clipboard copy and the GDI calls.
/// </summary>
public static partial class MainApp
{
    /// <summary>
    /// Writes the capture to the stream as a PNG; the stream is closed by whoever opened it.
    /// </summary>
    internal static void writeScreenShot(Bitmap screenShot, FileStream stream)
    {
        screenShot.Save(stream, ImageFormat.Png);
    }

    /// <summary>
    /// Puts the capture on the clipboard. It runs on the UI thread (an STA thread, which the
    /// clipboard needs); the image is copied onto the clipboard, so the caller may dispose the
    /// bitmap afterwards.
    /// </summary>
    [Serializable]
    internal sealed class CopyToClipboardAction
    {
        public Bitmap screenShot;

        [DebuggerNonUserCode]
        internal CopyToClipboardAction(Bitmap screenShot) { this.screenShot = screenShot; }

        internal void Invoke()
        {
            System.Windows.Forms.Clipboard.SetImage(this.screenShot);
        }
    }

    [DllImport("user32.dll")]
    internal static extern IntPtr GetDesktopWindow();

    [DllImport("user32.dll")]
    internal static extern IntPtr GetWindowDC(IntPtr hWnd);

    [DllImport("user32.dll")]
    internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

    [DllImport("gdi32.dll")]
    internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);

    [DllImport("gdi32.dll")]
    internal static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);

    [DllImport("gdi32.dll")]
    internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

    [DllImport("gdi32.dll", SetLastError = true)]
    internal static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, CopyPixelOperation rop);

    [DllImport("gdi32.dll")]
    internal static extern bool DeleteObject(IntPtr hObject);

    [DllImport("gdi32.dll")]
    internal static extern bool DeleteDC(IntPtr hdc);
}
