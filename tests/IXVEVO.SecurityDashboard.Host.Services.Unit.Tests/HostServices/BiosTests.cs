/*
 * Sends command objects to WmiExecutor as DataIn requests and reads the DataOut back, with the
 * BIOS state held in bios.json under StandIn.Root. Send converts the command's method, command and
 * command type to their wire forms and attaches GetDataWithSignMod as the data. Status decodes the
 * status reply with BlackjackStatus.Create. Provision and UpdateSignKey are given a certificate,
 * or a signature from a freshly made RSA key, and CertificateHelper is checked on its own.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;
using IXVEVO.SecurityDashboard.Host.Services.Blackjack.Helper;
using IXVEVO.SecurityDashboard.Host.Services.Blackjack.WmiCommands;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData.Flags;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using Org.BouncyCastle.Asn1.X509;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.HostServices;

// The BIOS behind WMI: status, provisioning and sign-key update commands, and the password checks.
public sealed class BiosTests : IDisposable
{
    /// <summary>
    /// Deleting this file in the constructor and again in Dispose starts and ends every fact
    /// without saved state. File.Delete does not fail when the file is absent.
    /// </summary>
    private static readonly string State = Path.Combine(StandIn.Root, "bios.json");

    public BiosTests() => File.Delete(State);

    public void Dispose() => File.Delete(State);

    [Fact]
    public void StatusIsReadThroughTheCommandInterface()
    {
        var sign = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
        var kek = sign.Reverse().ToArray();
        // The state JSON is written by hand with both 256-byte moduli in base64. sign counts 0 to
        // 255 and kek is the same bytes reversed, so a swap of the two fields would be caught.
        File.WriteAllText(State, $"{{\"ProvisionFlags\":2,\"Counter\":7,\"SignMod\":\"{Convert.ToBase64String(sign)}\",\"KekMod\":\"{Convert.ToBase64String(kek)}\"}}");
        var output = Send(new GetBlackjackStatus());
        Assert.Equal(0u, output.rwReturnCode);
        var status = BlackjackStatus.Create(output.Data);
        Assert.Equal((ProvisionFlags.Configured, (byte)1, Capabilities.KekKey | Capabilities.SignKey, 7u),
            (status.ProvisionState, status.MajorVersion, status.Capabilities, status.Counter));
        Assert.Equal(sign, status.SignMod);
        Assert.Equal(kek, status.KekMod);
    }

    [Fact]
    public void ProvisioningIsRefusedForAWrongBiosPassword()
    {
        StandIn.SetBiosPassword("Right1");
        using var rsa = RSA.Create(2048);
        // The code 6 is the same one ValidateBiosPassword returns for a wrong password in
        // BiosPasswordIsReportedAndChecked.
        Assert.Equal(6u, Send(new Provision("Wrong1", Certificate(rsa))).rwReturnCode);
        Assert.Equal(ProvisionFlags.NotProvisioned, Status().ProvisionState);
    }

    [Fact]
    public void SignKeyUpdateIsRefusedForAWrongCounter()
    {
        using var rsa = RSA.Create(2048);
        Assert.Equal(0u, Send(new Provision(string.Empty, Certificate(rsa))).rwReturnCode);
        // The update is signed with the same key whose certificate was just provisioned, so the
        // only wrong input is the counter, two past the current one, which is refused with 0x12.
        var update = new UpdateSignKey(Status().Counter + 2, new byte[256]);
        update.SetSignedData(rsa.SignData(update.GetData(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        Assert.Equal(0x12u, Send(update).rwReturnCode);
    }

    [Fact]
    public void BiosPasswordIsReportedAndChecked()
    {
        var executor = new PublicWmiExecutor();
        Assert.Equal(0u, executor.IsSetBiosPassword());
        StandIn.SetBiosPassword("Right1");
        Assert.Equal(1u, executor.IsSetBiosPassword());
        Assert.Equal(6u, executor.ValidateBiosPassword("Wrong1"));
        Assert.Equal(0u, executor.ValidateBiosPassword("Right1"));
    }

    private static BlackjackStatus Status() => BlackjackStatus.Create(Send(new GetBlackjackStatus()).Data);

    [Fact]
    public void ProvisioningCertificatesGiveTheirSerialAsTheAuthorityKeyIdentifierDoes()
    {
        using var rsa = RSA.Create(2048);
        var key = rsa.ExportParameters(false);
        // Repeating the check sixteen times shows that the serial match holds on each call, not
        // just once.
        for (var i = 0; i < 16; i++)
        {
            var structure = CertificateHelper.CreateCertificateStructure("user", "machine", key.Modulus!, key.Exponent!);
            var authority = AuthorityKeyIdentifier.GetInstance(structure.Extensions.GetExtension(X509Extensions.AuthorityKeyIdentifier).GetParsedValue());
            Assert.Equal(authority.AuthorityCertSerialNumber, structure.SerialNumber.Value);
        }
    }

    /// <summary>
    /// The self-signed certificate is valid from a day before now to a day after, so it is current
    /// whenever the test runs. Only its DER bytes are returned.
    /// </summary>
    private static byte[] Certificate(RSA rsa)
    {
        using var certificate = new CertificateRequest("CN=Test KEK", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        return certificate.RawData;
    }

    /// <summary>
    /// Each enum goes through its Validation helper: the method becomes the string DataIn is built
    /// from, and the command and command type become unsigned integers.
    /// </summary>
    private static DataOut Send(BaseWmiData command) =>
        new WmiExecutor().InvokeMethod(new DataIn(WmiMethodValidation.ToString(command.WmiMethod))
        {
            Command = CommandValidation.ToUInt(command.Command),
            CommandType = CommandTypeValidation.ToUInt(command.CommandType),
            hpqBData = command.GetDataWithSignMod()
        });
}
