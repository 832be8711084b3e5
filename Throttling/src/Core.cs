using System.Reflection;
using Microsoft.FSharp.Core;

/// <summary>Small values shared by the whole program.</summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class Core
{
    /// <summary>The running program's version, e.g. "1.0.0.0"; the update check compares it with the latest.</summary>
    public static string AssemblyVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

    /// <summary>
    /// The stroke width of each pen size, in the proportions of TextSurface.sizeToNum (0.4, 0.7,
    /// 1.5, 3.2, 6) times five.
    /// </summary>
    public static double penSizeToFloat(ViewModel.ViewModel.PenSize penSize)
    {
        if (penSize.IsSmall) return 2.0;
        if (penSize.IsMedium) return 3.5;
        if (penSize.IsLarge) return 7.5;
        if (penSize.IsParty) return 16.0;
        return 30.0;
    }
}
