/*
 * Throws each exception type through HostServiceExceptionHelper with a chosen code, catches it
 * with Assert.Throws and passes it to ServiceErrorParser.GetErrorString. The theory shows that
 * more than one TPM code can give the same message.
 */
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.HostServices;

// ServiceErrorParser: the TPM codes give their messages, anything else the default text with its code.
public sealed class ServiceErrorParserTests
{
    [Theory]
    [InlineData(0x85u, "The TPM is disabled.")]
    [InlineData(0x8028400Fu, "The TPM is disabled.")]
    [InlineData(0x8Eu, "The PIN is not correct.")]
    [InlineData(0x98Eu, "The PIN is not correct.")]
    [InlineData(0x9Fu, "The TPM has been cleared.")]
    public void TpmCodesGiveTheirMessages(uint code, string expected) =>
        Assert.Equal(expected, Parse<TpmServiceException>(code));

    [Fact]
    public void OtherErrorsGiveTheDefaultTextWithTheirCode()
    {
        // The default text embeds the code in decimal and does not use the Failed message given
        // when throwing.
        Assert.Equal("An unexpected error occurred (code 5).", Parse<TpmServiceException>(5));
        Assert.Equal("An unexpected error occurred (code 7).", Parse<RegistryServiceException>(7));
    }

    /// <summary>
    /// Constraining T to HostServiceException lets one helper cover each service's exception type.
    /// </summary>
    private static string Parse<T>(uint code) where T : HostServiceException =>
        new ServiceErrorParser().GetErrorString(Assert.Throws<T>(() => HostServiceExceptionHelper.ThrowHostServiceException<T>("Failed", code)));
}
