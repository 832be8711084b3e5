/*
 * Checks that MainApp.TryParseMacAddress turns six dash-joined hex groups, upper or lower case,
 * into six ushorts, and gives None for five groups, a non-hex group or a group above ffff.
 */
using System;
using Xunit;

public class ActivationCodeTests
{
    [Fact]
    public void ACodeOfSixHexGroupsGivesTheSixValues()
    {
        var code = MainApp.TryParseMacAddress("0a1b-2C3D-4e5f-6071-8293-ffff");

        Assert.Equal(Tuple.Create<ushort, ushort, ushort, ushort, ushort, ushort>(0x0a1b, 0x2c3d, 0x4e5f, 0x6071, 0x8293, 0xffff), code.Value);
    }

    [Theory]
    [InlineData("0a1b-2c3d-4e5f-6071-8293")]        // five groups
    [InlineData("0a1b-2c3d-4e5f-6071-8293-zzzz")]   // not hex
    [InlineData("0a1b-2c3d-4e5f-6071-8293-10000")]  // above ffff
    public void AMalformedCodeGivesNone(string text)
    {
        // None is null.
        Assert.Null(MainApp.TryParseMacAddress(text));
    }
}
