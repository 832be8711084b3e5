using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using Xunit;
using static ViewModel.ViewModel;

public class TextSurfaceTests
{
    [Fact]
    public void EachPenSizeGivesItsTextSizeFactor()
    {
        // The live and committed text take sizeToNum(pen size) * 30 as font size.
        Assert.Equal(new[] { 0.4, 0.7, 1.5, 3.2, 6.0 },
            new[] { PenSize.Small, PenSize.Medium, PenSize.Large, PenSize.Party, PenSize.Huge }
                .Select(TextSurface.sizeToNum));
    }

    [Fact]
    public void CommittedTextSurvivesTheJsonOfTheContentKeptAtQuit()
    {
        // The overlay's content file holds the text items as JSON (MainApp.saveFile/loadFile).
        var items = new[] { new TextSurface.TextItem("hi", PenSize.Party, new Point(3.5, 4), new Color(1, 2, 3)) };
        Assert.Equal(items, JsonConvert.DeserializeObject<TextSurface.TextItem[]>(JsonConvert.SerializeObject(items)));
    }
}
