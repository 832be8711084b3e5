/*
 * Checks the version comparison that decides whether the update screen is shown, using parsed
 * version strings of three and four parts.
 */
using Xunit;

public class UpdateCheckTests
{
    static bool Newer(string latest, string current) =>
        MainApp.isNewerVersion(MainApp.ParseVersion(latest), MainApp.ParseVersion(current), 0);

    [Fact]
    public void OnlyANewerVersionRaisesTheUpdateScreen()
    {
        Assert.False(Newer("1.2.3.0", "1.2.3.0"));
        // Parts compare as numbers, not as text, so 10 beats 9 in the third place.
        Assert.True(Newer("1.2.10.0", "1.2.9.0"));
        Assert.False(Newer("1.1.9.0", "1.2.0.0"));
    }

    [Fact]
    public void AVersionWithMorePartsIsNewerOnlyWhenAnExtraPartIsAboveZero()
    {
        Assert.True(Newer("1.2.3.1", "1.2.3"));
        // A missing fourth part acts like 0: an extra .1 is newer, an extra .0 is not, and 1.2.3
        // is not newer than 1.2.3.1.
        Assert.False(Newer("1.2.3.0", "1.2.3"));
        Assert.False(Newer("1.2.3", "1.2.3.1"));
    }
}
