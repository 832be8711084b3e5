/*
 * Checks how a raw server reply becomes an activation result. Reply parses the body and maps any
 * exception thrown while parsing to a failure. Three replies cover a body that is not JSON, JSON
 * whose result value is not recognised, and a success that carries licence details.
 */
using System;
using Microsoft.FSharp.Control;
using Xunit;
using static ViewModel.ViewModel;

public class LicensingTests
{
    /// <summary>
    /// Blocks until the result arrives, passing null for both the timeout and the cancellation
    /// token so the defaults apply.
    /// </summary>
    static ActivationResult Run(FSharpAsync<ActivationResult> activation) =>
        FSharpAsync.RunSynchronously(activation, null, null);

    // The server's reply as attemptActivation turns it into a result: parsed, or the exception mapped.
    static ActivationResult Reply(string body)
    {
        try { return Run(new Licensing.ParseActivationResponse().Invoke(body)); }
        catch (Exception e) { return Run(Licensing.ToActivationFailure(e)); }
    }

    static ActivationFailure FailureOf(ActivationResult result) => ((ActivationResult.Failure)result).Item;

    [Fact]
    public void AMalformedReplyCouldNotBeParsed()
    {
        Assert.Equal(ActivationFailure.CouldNotParseResponse, FailureOf(Reply("<html>busy</html>")));
    }

    [Fact]
    public void AnUnknownResultCountsAsANetworkError()
    {
        // This body parses, so the failure is not CouldNotParseResponse. The unrecognised result
        // value ends up as NetworkError instead.
        Assert.Equal(ActivationFailure.NetworkError, FailureOf(Reply("{\"result\":\"expired\",\"licenceInfo\":null}")));
    }

    [Fact]
    public void AReplyWithLicenceDetailsIsASuccessWithThem()
    {
        var info = ((ActivationResult.Success)Reply("{\"result\":\"validActivationCode\",\"licenceInfo\":{\"licenceType\":\"b\",\"licenceeName\":\"Ann\"}}")).Item;
        // The short licence type code "b" in the reply reads back as Business.
        Assert.Equal("Business", Licensing.licenceTypeToStr(info.licenceType));
        Assert.Equal("Ann", info.licenceeName);
    }
}
