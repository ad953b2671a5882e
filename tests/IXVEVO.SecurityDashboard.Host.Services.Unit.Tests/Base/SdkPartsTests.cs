/*
 * Tests SDK parts directly: system information read from the tables in the repository JSON, the
 * status record's fixed byte layout, the signature prefix on WMI command data, the attribute scan
 * of query properties, the certificate list and opening a URL. Two tests work with files under
 * StandIn.Root, and the one that rewrites the repository restores it in finally so later tests see
 * the original data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData.Flags;
using IXVEVO.SecurityDashboard.Sdk.Services.Browser;
using IXVEVO.SecurityDashboard.Sdk.Services.HpSystemInformation;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Base;

// The SDK's own parts (005): system information, BIOS data layouts, WMI data, certificates, browser.
public sealed class SdkPartsTests
{
    [Fact]
    public void SystemInformationComesFromTheSmBiosTables()
    {
        var info = new HpSystemInformationService().GetSystemInformation();
        Assert.Equal(("Example Computers Inc.", "ExampleBook 840", "1.0", "SN0001", "SKU-840", "ExampleBook", (byte?)6),
            (info.Manufacturer, info.ProductName, info.Version, info.SerialNumber, info.SkuNumber, info.Family, info.WakeupType));
        // The UUID is compared as the 16 raw bytes built from the hex string.
        Assert.Equal(Convert.FromHexString("2B0A1F5E4D3C5F4E8A9B000000000840"), info.Uuid.Value.ToArray());
    }

    [Fact]
    public void SystemInformationWithoutASystemTableIsNull()
    {
        new HpSystemInformationService().GetSystemInformation();
        var file = Path.Combine(StandIn.Root, "wmi-repository.json");
        var repository = File.ReadAllText(file);
        try
        {
            // The negative lookahead skips values starting with uint8; every other SMBiosData
            // string gets one fixed base64 value, after which the fields read as null.
            File.WriteAllText(file, Regex.Replace(repository, "\"SMBiosData\": *\"(?!uint8)[^\"]*\"", "\"SMBiosData\":\"fwT//gAA\""));
            var info = new HpSystemInformationService().GetSystemInformation();
            Assert.Null(info.Manufacturer);
            Assert.Null(info.Uuid);
        }
        finally
        {
            File.WriteAllText(file, repository);
        }
    }

    [Fact]
    public void BlackjackStatusIsReadAndWrittenBack()
    {
        // Builds a 1024-byte record: byte 0 is the provision state, bytes 1 and 2 the version,
        // bytes 4 to 7 the capabilities and bytes 8 to 11 the counter, both in machine byte order
        // through BitConverter.
        var data = new byte[1024];
        data[0] = 2;
        data[1] = 1;
        data[2] = 3;
        BitConverter.GetBytes(3u).CopyTo(data, 4);
        BitConverter.GetBytes(0x01020304u).CopyTo(data, 8);
        // The two 256-byte SignMod and KekMod areas get different patterns, 0 to 255 at offset 40
        // and their complements at 296, so a swap or shift would show; bytes from 552 stay zero.
        for (var i = 0; i < 256; i++)
        {
            data[40 + i] = (byte)i;
            data[296 + i] = (byte)~i;
        }

        var status = BlackjackStatus.Create(data);
        // Byte value 2 reads as Configured and 3 as KekKey | SignKey.
        Assert.Equal((ProvisionFlags.Configured, (byte)1, (byte)3, Capabilities.KekKey | Capabilities.SignKey, 0x01020304u),
            (status.ProvisionState, status.MajorVersion, status.MinorVersion, status.Capabilities, status.Counter));
        Assert.Equal(data[40..296], status.SignMod);
        Assert.Equal(data[296..552], status.KekMod);
        // ToBytes reproduces all 1024 bytes, zero padding included.
        Assert.Equal(data, status.ToBytes());
    }

    [Fact]
    public void BlackjackStatusRejectsWrongLengths()
    {
        // Assert.Throws matches the exact type, so each case must throw System.Exception itself:
        // one byte short, a 255-byte SignMod, a 257-byte KekMod.
        Assert.Throws<Exception>(() => BlackjackStatus.Create(new byte[1023]));
        Assert.Throws<Exception>(() => new BlackjackStatus(ProvisionFlags.Provisioned, 1, 0, Capabilities.None, 0, new byte[255], new byte[256]));
        Assert.Throws<Exception>(() => new BlackjackStatus(ProvisionFlags.Provisioned, 1, 0, Capabilities.None, 0, new byte[256], new byte[257]));
    }

    [Fact]
    public void WmiDataPutsTheSignatureFirstAndChecksTheSize()
    {
        var signature = Enumerable.Repeat((byte)9, 256).ToArray();
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, new TestCommand(4).GetDataWithSignMod());
        // 260 is 256 signature bytes plus the 4 data bytes.
        var signed = new TestCommand(260);
        Assert.Equal(WmiMethod.NoOutput, signed.WmiMethod);
        // Until a signature is set, the signed data throws, and a 255-byte signature is refused.
        Assert.Throws<FormatException>(() => signed.GetDataWithSignMod());
        Assert.Throws<FormatException>(() => signed.SetSignedData(new byte[255]));
        signed.SetSignedData(signature);
        Assert.Equal(signature.Concat(new byte[] { 1, 2, 3, 4 }), signed.GetDataWithSignMod());
    }

    [Fact]
    public void PublicWmiDataCollectsItsMarkedProperties() =>
        Assert.Equal(new[] { ("Feature Byte", "Data"), ("Name", "Value") },
            new TestQuery().Properties.Select(p => (p.PropName, p.PropValueName)).OrderBy(p => p.PropName));

    [Fact]
    public void CertificateHelperGivesFourCertificates() =>
        Assert.Equal(4, CertificateHelper.GetCertificates().Select(c => c.Thumbprint).Distinct().Count());

    [Fact]
    public void BrowserNavigateHandsTheUrlToTheOpener()
    {
        // A fresh GUID keeps a line left by an earlier run from satisfying the check.
        var url = $"https://example.com/{Guid.NewGuid():N}";
        var file = Path.Combine(StandIn.Root, "opened-urls.txt");
        new BrowserNavigate().OpenUrl(new Uri(url));
        // Polls up to 100 times, 100 ms apart, about ten seconds in all; the assertion after the
        // loop reports the failure.
        for (var i = 0; i < 100 && !(File.Exists(file) && File.ReadAllLines(file).Contains(url)); i++)
        {
            Thread.Sleep(100);
        }

        Assert.Contains(url, File.ReadAllLines(file));
    }

    private sealed class TestCommand : BaseWmiData
    {
        public TestCommand(uint size) : base(Command.ManageabilityFeatureTwo, CommandType.BlackJack, size) { }

        public override byte[] GetData() => new byte[] { 1, 2, 3, 4 };
    }

    /// <summary>
    /// Uses itself as the result type, so the property scan runs over this class.
    /// </summary>
    private sealed class TestQuery : BasePublicWmiDataIn<TestQuery>
    {
        public TestQuery() : base(@"root\cimv2", "SELECT * FROM Win32_OperatingSystem") { }

        [WmiProperty("Name", typeof(string))]
        public string Name { get; set; }

        [WmiProperty("Feature Byte", typeof(string), "Data")]
        public string FeatureByte { get; set; }

        public string Unmarked { get; set; }
    }
}
