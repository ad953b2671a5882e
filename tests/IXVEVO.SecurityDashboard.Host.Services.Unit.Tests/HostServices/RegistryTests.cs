/*
 * Values are written to and read back from a test key in HKEY_CURRENT_USER. Each KeyPath and
 * UserKeyPath member is compared with its full key name, and the per-user telemetry name is
 * compared only after its sid placeholder is replaced with the current user's SID.
 */
using System;
using System.Security.Principal;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using Microsoft.Win32;
using Serilog;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.HostServices;

// Registry values through RegistryWrapper and RegistryServiceLocal, and the keys KeyPathValidation names.
public sealed class RegistryTests
{
    private const string Key = @"HKEY_CURRENT_USER\SOFTWARE\HostServicesTests";
    private const string Neo = @"HKEY_LOCAL_MACHINE\SOFTWARE\IXVEVO\Security Update Service";
    private const string User = @"HKEY_CURRENT_USER\SOFTWARE\IXVEVO\";

    /// <summary>
    /// The expected object carries the type that must come back: a QWord written from the int 5
    /// reads back as the long 5L, while Unknown keeps the int it was given.
    /// </summary>
    [Theory]
    [InlineData(RegistryValueKind.DWord, 42, 42)]
    [InlineData(RegistryValueKind.QWord, 5, 5L)]
    [InlineData(RegistryValueKind.String, "text", "text")]
    [InlineData(RegistryValueKind.MultiString, new[] { "a", "b" }, new[] { "a", "b" })]
    [InlineData(RegistryValueKind.Binary, new byte[] { 1, 2 }, new byte[] { 1, 2 })]
    [InlineData(RegistryValueKind.Unknown, 7, 7)]
    public void ValuesKeepTheirKind(RegistryValueKind kind, object value, object expected)
    {
        var registry = new RegistryServiceLocal(new HostLogger(new LoggerConfiguration().CreateLogger()), new RegistryWrapper());
        registry.SetValue(Key, "Kind" + kind, value, kind);
        var actual = registry.GetValue(Key, "Kind" + kind, null);
        // IsType requires the exact runtime type, so a subtype or a widened number fails here.
        Assert.IsType(expected.GetType(), actual);
        Assert.Equal(expected, actual);
    }

    [Fact]
    public void MissingKeysGiveTheDefaultAndUnknownHivesFail()
    {
        var registry = new RegistryWrapper();
        // Writing under the Present subkey creates it, so KeyExists has a key that is sure to
        // exist.
        registry.SetValue(Key + @"\Present", "Value", 1, RegistryValueKind.DWord);
        Assert.True(registry.KeyExists(Key + @"\Present"));
        Assert.False(registry.KeyExists(Key + @"\Missing"));
        // Reading from a missing key is not an error and returns the caller's default. Only an
        // unrecognized hive name throws.
        Assert.Equal("none", registry.GetValue(Key + @"\Missing", "Value", "none"));
        Assert.Throws<ArgumentException>(() => registry.GetValue(@"HKEY_NOWHERE\Key", "Value", null));
    }

    /// <summary>
    /// The path parameter is typed object because the data mixes KeyPath and UserKeyPath members.
    /// The pattern match picks the matching ToString overload.
    /// </summary>
    [Theory]
    [InlineData(KeyPath.HcsmTestingPath, @"HKEY_LOCAL_MACHINE\SOFTWARE\IXVEVO\IXVEVO Client Security Manager")]
    [InlineData(KeyPath.HcsrTestingPath, @"HKEY_LOCAL_MACHINE\SOFTWARE\IXVEVO\IXVEVO Cloud Platform Recovery")]
    [InlineData(KeyPath.RootPath, Neo)]
    [InlineData(KeyPath.PoliciesPath, Neo + @"\Policies")]
    [InlineData(KeyPath.SettingsPath, Neo + @"\Settings")]
    [InlineData(KeyPath.StatePath, Neo + @"\State")]
    [InlineData(KeyPath.UserTelemetryPath, Neo + @"\Profiles\{sid}\Components\UserInterface\Event")]
    [InlineData(KeyPath.LogUploadRequest1, Neo + @"\Components\UserInterface\Upload")]
    [InlineData(KeyPath.LogUploadStatus1, Neo + @"\Components\UserInterface\UploadProgress")]
    [InlineData(KeyPath.CurrentUserSoftwareSystemController, User + "System Controller")]
    [InlineData(UserKeyPath.HcsmTestingUserPath, User + "IXVEVO Client Security Manager")]
    [InlineData(UserKeyPath.Neo, User + "Security Update Service")]
    [InlineData(UserKeyPath.SupportAssistantKey, User + "Support Assistant")]
    public void KeyPathsNameTheirKeys(object path, string expected) =>
        Assert.Equal(expected.Replace("{sid}", WindowsIdentity.GetCurrent().User.Value),
            path is KeyPath keyPath ? KeyPathValidation.ToString(keyPath) : KeyPathValidation.ToString((UserKeyPath)path));

    [Fact]
    public void UnknownKeyPathsAreRefused()
    {
        // Both enums refuse an undefined value with InvalidCastException rather than
        // ArgumentException.
        Assert.Throws<InvalidCastException>(() => KeyPathValidation.ToString((KeyPath)99));
        Assert.Throws<InvalidCastException>(() => KeyPathValidation.ToString((UserKeyPath)99));
    }
}
