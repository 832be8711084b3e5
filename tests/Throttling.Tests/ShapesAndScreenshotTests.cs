/*
 * Checks arrow-head geometry, the localised strings for the screenshot and Shift hints, the PNG
 * written for a screenshot, and how screenshot file names avoid existing files. The name test pins
 * the thread culture and, in a finally block, restores it and deletes its folder. The PNG test
 * writes a temporary file and reads it back with System.Drawing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reactive.Subjects;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;
using static ViewModel.ViewModel;
using Point = System.Windows.Point;

public class ShapesAndScreenshotTests
{
    [Fact]
    public void TheArrowHeadLeansBackThirtyDegreesEachSideOfTheShaft()
    {
        var head = ShapesSurface.ArrowHeadPoints(new Point(0, 0), new Point(90, 0));
        // The head is a third of the 90-long shaft: 30 back along it, turned by ±30°.
        Assert.Equal(90 - 30 * Math.Cos(Math.PI / 6), head.Item1.X, 6);
        // Y is ∓30·sin(30°) = ∓15, and the first head point is the one on the negative-y side.
        Assert.Equal(-15, head.Item1.Y, 6);
        Assert.Equal(90 - 30 * Math.Cos(Math.PI / 6), head.Item2.X, 6);
        Assert.Equal(15, head.Item2.Y, 6);
    }

    [Fact]
    public void AnArrowWithoutLengthHasItsHeadOnTheTip()
    {
        // With a zero-length shaft, both head points fall on the tip.
        var head = ShapesSurface.ArrowHeadPoints(new Point(5, 5), new Point(5, 5));
        Assert.Equal(new Point(5, 5), head.Item1);
        Assert.Equal(new Point(5, 5), head.Item2);
    }

    [Fact]
    public void TheShiftHintsSplitIntoTextBeforeTheKeyAndAfter()
    {
        FSharpFunc<FSharpList<Tuple<Lang, string>>, string> text = null;
        // The source is a BehaviorSubject, which hands over its current language at once, so text
        // is set before the next line uses it.
        UIUtils.langMap(new BehaviorSubject<Lang>(Lang.English)).Subscribe(f => text = f);
        Assert.Equal("Copy to clipboard", text.Invoke(UIStrings.Strings.screenshot_copytoclipboard));
        foreach (var hint in new[] { UIStrings.Strings.shapesurface_holdshiftline, UIStrings.Strings.shapesurface_holdshiftellipse,
                                     UIStrings.Strings.shapesurface_holdshiftrectangle, UIStrings.Strings.shapesurface_holdshiftarrow })
        {
            // Each hint marks the key with asterisks. Splitting gives the text before, the key
            // "Shift" and the text after, even when an outer part is empty.
            var parts = text.Invoke(hint).Split('*');
            Assert.Equal(3, parts.Length);
            Assert.Equal("Shift", parts[1]);
        }
    }

    [Fact]
    public void AScreenshotIsWrittenAsAPng()
    {
        var path = Path.GetTempFileName();
        using (var bitmap = new Bitmap(3, 2))
        {
            bitmap.SetPixel(2, 1, System.Drawing.Color.FromArgb(255, 10, 200, 30));
            using (var stream = File.Create(path))
                MainApp.writeScreenShot(bitmap, stream);
        }
        var bytes = File.ReadAllBytes(path);
        // These are the first four bytes of the PNG file signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });
        using (var read = new Bitmap(path))
        {
            Assert.Equal(new Size(3, 2), read.Size);
            // Comparing ARGB integers checks that the one coloured pixel came back exactly, as PNG
            // is lossless.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 10, 200, 30).ToArgb(), read.GetPixel(2, 1).ToArgb());
        }
        File.Delete(path);
    }

    [Fact]
    public void ATakenScreenshotNameGetsANumber()
    {
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        var settings = new SettingsViewModel(null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                                             true, false, false, SaveScreenShotMode.PresetFolder, folder, false);
        var culture = Thread.CurrentThread.CurrentCulture;
        // The expected names below assume invariant formatting of the date and time.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            var now = new DateTime(2024, 3, 14, 9, 5, 0);
            // Both calls pass 1 as the last argument. The " - 2" suffix comes from the file
            // already in the folder, not from this argument.
            var first = MainApp.GetScreenshotFileName(settings, now, 1);
            // 9:05 on 14 March 2024 is written as month-day-year, then hours.minutes.
            Assert.Equal("Screen Shot 03-14-2024 at 09.05.png", first);
            File.WriteAllText(Path.Combine(folder, first), "");
            Assert.Equal("Screen Shot 03-14-2024 at 09.05 - 2.png", MainApp.GetScreenshotFileName(settings, now, 1));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Directory.Delete(folder, true);
        }
    }
}
