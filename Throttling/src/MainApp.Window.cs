using System;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

/// <summary>
/// The window-style calls of cursor mode (ExtendedStyleInitializer and ClickThroughStyleSetter,
/// MainApp.OverlayWindows.cs): the user32 window-long functions and the two cells shared by every overlay.
/// </summary>
public static partial class MainApp
{
    /// <summary>
    /// The window-long setter chosen for the process (SetWindowLong or SetWindowLongPtr); the
    /// startup cell Throttling.StartupValues.setWindowLong.
    /// </summary>
    internal static FSharpRef<FSharpOption<FSharpFunc<Tuple<IntPtr, int, int>, int>>> setWindowLong => Throttling.StartupValues.setWindowLong;

    /// <summary>
    /// An overlay's extended style (GWL_EXSTYLE) before cursor mode; the startup cell
    /// Throttling.StartupValues.extendedStyle.
    /// </summary>
    internal static FSharpRef<FSharpOption<int>> extendedStyle => Throttling.StartupValues.extendedStyle;

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    /// <summary>
    /// The 64-bit form: the style travels as a pointer-sized value, the callers' int widened.
    /// </summary>
    internal static int SetWindowLongPtr(IntPtr hWnd, int nIndex, int dwNewLong)
    {
        return (int)SetWindowLongPtrW(hWnd, nIndex, new IntPtr(dwNewLong)).ToInt64();
    }

    [DllImport("user32.dll")]
    private static extern IntPtr SetWindowLongPtrW(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

    [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
    internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    internal static int GetWindowLongPtr(IntPtr hWnd, int nIndex)
    {
        return (int)GetWindowLongPtrW(hWnd, nIndex).ToInt64();
    }

    [DllImport("user32.dll")]
    private static extern IntPtr GetWindowLongPtrW(IntPtr hWnd, int nIndex);
}
