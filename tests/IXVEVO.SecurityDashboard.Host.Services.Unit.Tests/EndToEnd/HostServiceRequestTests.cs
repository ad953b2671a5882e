/*
 * Sends each kind of request from a resolved host service through to the elevated program. It
 * checks the effect by reading back, by a follow-up request that must fail, or by the elevated
 * log. All tests share HostFixture's container, so state left by one is seen by the next. Tests
 * that set the BIOS password clear it in finally, and the NV test first deletes leftovers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.AgentUpload;
using IXVEVO.SecurityDashboard.Host.Services.Blackjack.WmiCommands;
using IXVEVO.SecurityDashboard.Host.Services.LogCollection;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData.Flags;
using IXVEVO.SecurityDashboard.Sdk.Services.ModuleApi;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Uefi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.EndToEnd;

/// <summary>Each request job from a host service through the pipe and the elevated program to the stand-ins.</summary>
public sealed class HostServiceRequestTests : IClassFixture<HostFixture>
{
    private const string UefiName = "4DC94DAD";
    private const string UefiGuid = "{34C6D749-A442-47F0-99A4-18D468652F1A}";
    /// <summary>
    /// 32-byte auth value 1, 2, … 32, used for every TPM key and NV write here.
    /// </summary>
    private static readonly byte[] KeyAuth = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    private readonly HostFixture _host;

    public HostServiceRequestTests(HostFixture host) => _host = host;

    [Fact]
    public async Task RegistryValuesKeepTheirKind()
    {
        var registry = _host.Resolve<IRegistryService>();
        // One value of each kind, read back with the matching getter so a change of kind would
        // show.
        await registry.SetDWordAsync(KeyPath.HcsmTestingPath, "E2E.DWord", 0x12345678u);
        await registry.SetStringAsync(KeyPath.HcsmTestingPath, "E2E.String", "e2e text");
        await registry.SetBytesAsync(KeyPath.HcsmTestingPath, "E2E.Bytes", new byte[] { 0, 255, 7 });
        Assert.Equal(0x12345678u, await registry.GetDWordAsync(KeyPath.HcsmTestingPath, "E2E.DWord"));
        Assert.Equal("e2e text", await registry.GetStringAsync(KeyPath.HcsmTestingPath, "E2E.String"));
        Assert.Equal(new byte[] { 0, 255, 7 }, await registry.GetBytesAsync(KeyPath.HcsmTestingPath, "E2E.Bytes"));
    }

    [Fact]
    public async Task TheElevatedProgramChecksTheSignatureOfTheHostItConnectsTo()
    {
        // A request forces the connection; afterwards the log must hold a signature line for this
        // process's own path.
        await _host.Resolve<IRegistryService>().SetStringAsync(KeyPath.HcsmTestingPath, "E2E.Connected", "yes");
        Assert.Contains(StandIn.ElevatedLogLines(), line => line.Contains($"Server process {Environment.ProcessPath} has a valid digital signature"));
    }

    [Fact]
    public async Task UefiKeyIsSavedLoadedDeletedAndThenMissing()
    {
        var uefi = _host.Resolve<IUefiService>();
        await uefi.SaveKeyAsync(UefiName, new byte[] { 1, 2, 3 }, UefiGuid);
        Assert.Equal(new byte[] { 1, 2, 3 }, await uefi.LoadKeyAsync(UefiName, UefiGuid));
        await uefi.DeleteKeyAsync(UefiName, UefiGuid);
        // After delete, loading throws rather than returning empty data.
        await Assert.ThrowsAsync<UefiServiceException>(() => uefi.LoadKeyAsync(UefiName, UefiGuid));
    }

    [Fact]
    public async Task TpmKeyPairSignsGivesItsModulusAndIsClearedAway()
    {
        var tpm = _host.Resolve<ITpmService>();
        var pair = await tpm.GenerateKeyPairAsync(HandleIndex.Sk, KeyAuth);
        var data = Encoding.UTF8.GetBytes("e2e data");
        // The signature is then checked with .NET RSA from the returned modulus and exponent,
        // SHA-256 and PKCS#1 padding.
        var signature = await tpm.SignWithKeyAsync(HandleIndex.Sk, KeyAuth, pair.PublicKey, pair.PrivateKey, data);
        using var rsa = RSA.Create(new RSAParameters { Modulus = pair.PublicModulus, Exponent = pair.PublicExponent });
        Assert.True(rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        Assert.Equal(pair.PublicModulus, await tpm.GetPublicKeyModAsync(pair.PublicKey));
        // After the handle is cleared, the same pair can no longer sign.
        await tpm.ClearAllKeysAsync(HandleIndex.Sk);
        await Assert.ThrowsAsync<TpmServiceException>(() => tpm.SignWithKeyAsync(HandleIndex.Sk, KeyAuth, pair.PublicKey, pair.PrivateKey, data));
    }

    [Fact]
    public async Task WrongTpmKeyAuthFailsWithTheInvalidPinMessage()
    {
        var tpm = _host.Resolve<ITpmService>();
        var pair = await tpm.GenerateKeyPairAsync(HandleIndex.Sk, KeyAuth);
        // Bytes 32 down to 1: right length, wrong value.
        var wrongAuth = KeyAuth.Reverse().ToArray();
        var exception = await Assert.ThrowsAsync<TpmServiceException>(() => tpm.SignWithKeyAsync(HandleIndex.Sk, wrongAuth, pair.PublicKey, pair.PrivateKey, new byte[] { 1 }));
        Assert.Equal(Strings.InvalidPinError, exception.ErrorMessage);
    }

    [Fact]
    public async Task TpmNvDataIsSavedReadAndDeleted()
    {
        var tpm = _host.Resolve<ITpmService>();
        try
        {
            // A TpmServiceException is ignored, so an empty index does not stop the test.
            await tpm.DeleteFromNvAsync(NvIndex.Index0);
        }
        catch (TpmServiceException)
        {
        }

        await tpm.SaveToNvAsync(NvIndex.Index0, KeyAuth, new byte[] { 9, 8, 7 });
        Assert.Equal(new byte[] { 9, 8, 7 }, await tpm.ReadFromNvAsync(NvIndex.Index0));
        await tpm.DeleteFromNvAsync(NvIndex.Index0);
        await Assert.ThrowsAsync<TpmServiceException>(() => tpm.ReadFromNvAsync(NvIndex.Index0));
    }

    [Fact]
    public async Task PcrIsExtended() => await _host.Resolve<ITpmService>().ExtendPcrAsync(PcrIndex.Pcr16);

    [Fact]
    public async Task PrivateWmiCommandsReachTheBiosAndItsRefusalsFail()
    {
        StandIn.SetBiosPassword("");
        var wmi = _host.Resolve<IPrivateWmiService>();
        var status = await wmi.ExecutePrivateWmiAsync<GetBlackjackStatus>();
        Assert.Equal(1024, status.Length);
        // Byte 1 is the major version in the layout tested in SdkPartsTests.
        Assert.Equal(1, status[1]);
        var update = new UpdateSignKey(1, new byte[256]);
        // A 256-byte zero signature fills the required slot; the BIOS refuses the update with
        // error code 0x14.
        update.SetSignedData(new byte[256]);
        var exception = await Assert.ThrowsAsync<WmiServiceException>(() => wmi.ExecutePrivateWmiAsync(update));
        Assert.Equal(0x14u, exception.ErrorCode);
    }

    [Fact]
    public async Task PublicWmiQueryReadsTheAskedProperties()
    {
        var result = await _host.Resolve<IPublicWmiService>().ExecutePublicWmiAsync<OperatingSystemQuery>();
        Assert.Equal("Stand-in operating system", Assert.Single(result).Value);
    }

    [Fact]
    public async Task PublicWmiChecksTheBiosPassword()
    {
        var wmi = _host.Resolve<IPublicWmiService>();
        StandIn.SetBiosPassword("wmi-pass");
        try
        {
            Assert.True(await wmi.IsPasswordSetAsync());
            Assert.True(await wmi.ValidatePasswordAsync("wmi-pass"));
            Assert.False(await wmi.ValidatePasswordAsync("wmi-wrong"));
        }
        finally
        {
            StandIn.SetBiosPassword("");
        }

        // Checked after finally: clearing the password makes IsPasswordSet false again.
        Assert.False(await wmi.IsPasswordSetAsync());
    }

    [Fact]
    public async Task PublicWmiReadsLastBootAndFeatureByte()
    {
        var wmi = _host.Resolve<IPublicWmiService>();
        // Written into the repository; GetLastBoot must parse it back to the same value.
        HostFixture.SetLastBoot(new DateTime(2024, 1, 2, 3, 4, 5));
        try
        {
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), await wmi.GetLastBoot());
        }
        finally
        {
            HostFixture.SetLastBoot(null);
        }

        var featureByte = await wmi.GetFeatureByte();
        // One substring the feature byte contains and one it does not.
        Assert.True(featureByte.ContainsSubstring("aq"));
        Assert.False(featureByte.ContainsSubstring("qb"));
    }

    [Fact]
    public async Task BlackjackIsProvisionedWithTpmKeysThenDeprovisioned()
    {
        var blackjack = _host.Resolve<IBlackjackService>();
        StandIn.SetBiosPassword("bj-pass");
        try
        {
            Assert.Equal(ProvisionFlags.NotProvisioned, (await blackjack.GetBlackjackStatusAsync()).ProvisionState);
            Assert.Equal(ManagementState.Unprovisioned, await blackjack.GetManagementStateAsync());
            // The right BIOS password moves the provision state to Provisioned and the management
            // state to Managed.
            await blackjack.ProvisionBlackjackAsync(KeyAuth, "bj-pass");
            Assert.Equal(ProvisionFlags.Provisioned, (await blackjack.GetBlackjackStatusAsync()).ProvisionState);
            Assert.Equal(ManagementState.Managed, await blackjack.GetManagementStateAsync());
            // Deprovisioning leaves NotManaged rather than Unprovisioned, and reading the sign key
            // pair then throws UefiServiceException.
            await blackjack.DeprovisionBlackjackAsync(KeyAuth);
            Assert.Equal(ManagementState.NotManaged, await blackjack.GetManagementStateAsync());
            await Assert.ThrowsAsync<UefiServiceException>(() => blackjack.GetSignKeyPairAsync());
        }
        finally
        {
            StandIn.SetBiosPassword("");
        }
    }

    [Fact]
    public async Task BlackjackProvisioningIsRefusedForAWrongBiosPassword()
    {
        var blackjack = _host.Resolve<IBlackjackService>();
        StandIn.SetBiosPassword("bj-pass");
        try
        {
            // A wrong BIOS password is refused with code 6, and the state stays Unprovisioned.
            var exception = await Assert.ThrowsAsync<WmiServiceException>(() => blackjack.ProvisionBlackjackAsync(KeyAuth, "bj-wrong"));
            Assert.Equal(6u, exception.ErrorCode);
            Assert.Equal(ManagementState.Unprovisioned, await blackjack.GetManagementStateAsync());
        }
        finally
        {
            StandIn.SetBiosPassword("");
        }
    }

    [Fact]
    public async Task WeeklyScheduleIsCreatedReadAndDeleted()
    {
        var scheduler = _host.Resolve<ITaskSchedulerService>();
        // Only the start value's time of day, 10:30, is read back; the days return in the order
        // given.
        await scheduler.CreateScheduleAsync("E2E", "E2E.Weekly", "/usr/bin/true", "--e2e", new DateTime(2000, 1, 1, 10, 30, 0), new[] { DayOfWeek.Monday, DayOfWeek.Friday });
        var (isCreated, isEnabled, time, days) = await scheduler.GetScheduleAsync("E2E", "E2E.Weekly");
        Assert.True(isCreated);
        Assert.True(isEnabled);
        Assert.Equal(new TimeSpan(10, 30, 0), time?.TimeOfDay);
        Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, days);
        await scheduler.DeleteScheduleAsync("E2E", "E2E.Weekly");
        Assert.False((await scheduler.GetScheduleAsync("E2E", "E2E.Weekly")).IsCreated);
    }

    [Theory]
    [InlineData(null, UploadOutcome.Success)]
    [InlineData("1", UploadOutcome.FileTooBig)]
    public async Task CollectedLogBundleIsUploadedByTheAgentAndDeleted(string? maxBytes, UploadOutcome outcome)
    {
        var logs = _host.Resolve<ILogCollection>();
        var bundles = await logs.CollectLogBundles();
        Assert.True(File.Exists(Assert.Single(bundles)));
        var outcomes = new List<UploadOutcome>();
        // Subscribing before the agent starts ensures the finished message cannot arrive unseen.
        using var subscription = _host.Resolve<IMessageQueue>().Subscribe(
            AgentUploadFinishedMessage.MessageTypeId, message => outcomes.Add(((AgentUploadFinishedMessage)message).Outcome));
        using var agent = HostFixture.StartUploadAgent(maxBytes);
        try
        {
            var upload = new List<LogBundle> { new("E2E-" + Guid.NewGuid().ToString("N"), bundles[0], "e2e") };
            // WaitAsync throws TimeoutException after 20 seconds instead of hanging.
            await _host.Resolve<IAgentUpload>().UploadLogs(upload).WaitAsync(TimeSpan.FromSeconds(20));
        }
        finally
        {
            // Killed whatever the upload did, so no agent outlives the test.
            agent.Kill();
        }

        // Exactly one finished message, with the expected outcome.
        Assert.Equal(new[] { outcome }, outcomes);
        await logs.DeleteLogBundles(bundles);
        Assert.False(File.Exists(bundles[0]));
    }

    [Fact]
    public async Task LogFilesNotInUseAreCleared()
    {
        // SYSTEM_INTERFACE_LOG_FOLDER must be set.
        var folder = Environment.GetEnvironmentVariable("SYSTEM_INTERFACE_LOG_FOLDER")!;
        File.WriteAllText(Path.Combine(folder, "e2e-stale.log"), "stale");
        await _host.Resolve<ILogCollection>().ClearLogFiles();
        Assert.False(File.Exists(Path.Combine(folder, "e2e-stale.log")));
        // Files matching SystemInterface-*.log remain after the clear.
        Assert.NotEmpty(Directory.GetFiles(folder, "SystemInterface-*.log"));
    }

    [Fact]
    public async Task UnknownModuleApiIsRefused() =>
        await Assert.ThrowsAsync<ModuleApiServiceException>(() => _host.Resolve<IModuleApiInvoker>().Invoke(new EchoApiData(Guid.NewGuid(), "e2e")));

    /// <summary>
    /// Result row type: only Name is mapped from the instance.
    /// </summary>
    public sealed class OsInfo
    {
        [WmiProperty("Name", typeof(string))]
        public string Name { get; set; }
    }

    public sealed class OperatingSystemQuery : BasePublicWmiDataIn<OsInfo>
    {
        public OperatingSystemQuery()
            : base(@"root\cimv2", "SELECT * FROM Win32_OperatingSystem")
        {
        }
    }
}
