/*
 * Runs the app's root with the main window's root, returning its result as the exit code.
 */
using System;

public static class Program
{
    [STAThread]
    public static int Main()
    {
        return new main.App().Root.Run(new main.MainWindow().Root);
    }
}
