/*
 * Tests PublicWmiServiceLocal and PublicWmiExecutor against the data in wmi-repository.json under
 * StandIn.Root. The feature byte is read and parsed, queries return only the properties they ask
 * for, and the boot time is compared with the machine's uptime. FeatureByte.Parse is also given
 * malformed text directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using IXVEVO.SecurityDashboard.Host.Services.Wmi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using Serilog;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.HostServices;

// Public WMI over the stand-in: the feature byte, queries for properties, and the last boot time.
public sealed class PublicWmiTests
{
    private readonly PublicWmiServiceLocal _service = new(new HostLogger(new LoggerConfiguration().CreateLogger()), new FeatureByteReader());

    [Fact]
    public void FeatureByteIsReadAndParsed()
    {
        var featureByte = _service.GetFeatureByte();
        // In the raw text, Wh occurs across the pieces hW and hk, yet ContainsSubstring must miss
        // it, so it matches whole pieces only.
        Assert.Equal("FeatureByte: { 3K 4a 7A aq b8 hW hk }", featureByte.ToString());
        Assert.True(featureByte.ContainsSubstring("hW"));
        Assert.False(featureByte.ContainsSubstring("Wh"));
    }

    [Fact]
    public void BadFeatureByteGivesTheEmptyOneAndAMissingOneFails()
    {
        // The first call runs before the file is edited, so the later asserts pass only if each
        // call reads the file again.
        _service.GetFeatureByte();
        var file = Path.Combine(StandIn.Root, "wmi-repository.json");
        var repository = File.ReadAllText(file);
        try
        {
            // Changing only the part after the dot must give FeatureByte.Empty rather than an
            // exception. Renaming the property instead makes GetFeatureByte throw.
            File.WriteAllText(file, repository.Replace("3K4a7Aaqb8hWhk.89", "3K4a7Aaqb8hWhk.88"));
            Assert.Equal(FeatureByte.Empty().ToString(), _service.GetFeatureByte().ToString());
            File.WriteAllText(file, repository.Replace("\"Feature Byte\"", "\"Other\""));
            Assert.Throws<InvalidOperationException>(() => _service.GetFeatureByte());
        }
        finally
        {
            // The original text is restored in finally because the other facts read the same file.
            File.WriteAllText(file, repository);
        }
    }

    [Theory]
    [InlineData("3K4a")]
    [InlineData("3K4.13")]
    [InlineData("3K4a.00")]
    [InlineData("3K4a.1")]
    public void MalformedFeatureBytesAreRefused(string text) =>
        Assert.Throws<FormatException>(() => FeatureByte.Parse(text));

    [Fact]
    public void QueriesReturnTheRequestedProperties()
    {
        var executor = new PublicWmiExecutor();
        Assert.Equal(new Dictionary<string, string> { ["Feature Byte"] = "3K4a7Aaqb8hWhk.89" },
            executor.ExecuteQuery(@"root\HP\InstrumentedBIOS", "SELECT * FROM HP_BIOSString", new[] { Property("Feature Byte") }));
        Assert.Equal(new Dictionary<string, string> { ["Name"] = "Stand-in operating system" },
            executor.ExecuteQuery(@"root\cimv2", "SELECT * FROM Win32_OperatingSystem", new[] { Property("Name"), Property("Missing") }));
    }

    [Fact]
    public void LastBootTimeIsWhenTheMachineStarted()
    {
        // The first field of /proc/uptime is the number of seconds since boot. It is parsed with
        // the invariant culture so the dot reads as a decimal point, and the two-minute window
        // absorbs the gap between the two clocks.
        var boot = DateTime.Now.AddSeconds(-double.Parse(File.ReadAllText("/proc/uptime").Split(' ')[0], CultureInfo.InvariantCulture));
        Assert.InRange(new PublicWmiExecutor().GetLastBootUpTime(), boot.AddMinutes(-2), boot.AddMinutes(2));
    }

    private static WmiPropertyMessage Property(string name) => new() { PropName = name, PropValueName = "Value" };
}
