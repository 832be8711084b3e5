using System.Collections.Concurrent;
using Xunit;

public class CountdownTests
{
    [Fact]
    public void StartCountsDownToZeroThenResetsToTenAndStops()
    {
        var viewModel = new ViewModels.MainViewModel();
        // The countdown starts from the current Count: from 2 the test sees the last steps and the reset.
        viewModel.Count = 2;
        var counts = new BlockingCollection<int>();
        viewModel.PropertyChanged += (_, e) => { if (e.PropertyName == "Count") counts.Add(viewModel.Count); };

        var start = viewModel.StartAsyncCommand;
        start.Execute(null);
        // Start can't be pressed again while the countdown runs, and can once it is over.
        Assert.False(start.CanExecute(null));

        foreach (var expected in new[] { 1, 0, 10 }) {
            Assert.True(counts.TryTake(out var count, 5000));
            Assert.Equal(expected, count);
        }
        Assert.False(counts.TryTake(out _, 1500));
        Assert.True(start.CanExecute(null));
    }
}
