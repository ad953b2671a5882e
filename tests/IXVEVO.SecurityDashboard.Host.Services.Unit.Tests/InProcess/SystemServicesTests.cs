/*
 * Tests the in-process registry, feature byte and module locator services on the real registry of
 * the machine running the tests, each test on a fresh HostContainer. The emulator tests construct
 * their emulators directly and read through the plain IRegistry to see where values are kept. The
 * locator test writes registry values and folders and removes them in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Host.Services.Registry.Emulator;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using IXVEVO.SecurityDashboard.Host.Services.Wmi;
using IXVEVO.SecurityDashboard.Host.Services.Wmi.Emulator;
using IXVEVO.SecurityDashboard.Sdk.Services._Emulator;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.InProcess;

// The in-process registry and feature byte services, their emulators, the registry watcher factory and the module locators.
public sealed class SystemServicesTests
{
    [Fact]
    public void TheLocalRegistryKeepsValuesAndGivesTheDefaultForMissingOnes()
    {
        using var container = HostContainer.Build();
        var registry = container.Resolve<IRegistryServiceLocal>();
        // The value is written under the current user's hive and is not removed afterwards, so it
        // stays between runs.
        const string key = @"HKEY_CURRENT_USER\SOFTWARE\InProcessTests\Local";
        registry.SetValue(key, "Number", 5L, RegistryValueKind.QWord);
        Assert.Equal(5L, registry.GetValue(key, "Number", null));
        Assert.Equal("default", registry.GetValue(key, "Missing", "default"));
        // A missing key yields the default just as a missing value does. An unknown hive name
        // throws ArgumentException instead of returning the default.
        Assert.Equal("default", registry.GetValue(key + @"\Missing", "Number", "default"));
        Assert.Throws<ArgumentException>(() => registry.GetValue(@"HKEY_NOWHERE\Key", "Number", null));
    }

    [Fact]
    public void TheLocalFeatureByteIsReadFromTheBiosInPairs()
    {
        using var container = HostContainer.Build();
        var featureByte = container.Resolve<IPublicWmiServiceLocal>().GetFeatureByte();
        // Only two-character pieces are checked, so the test holds whatever else the string
        // contains.
        Assert.True(featureByte.ContainsSubstring("hW"));
        Assert.False(featureByte.ContainsSubstring("K4"));
    }

    [Fact]
    public void AWatcherQueryNamesTheHiveKeyAndValueEscaped()
    {
        using var container = HostContainer.Build();
        var factory = container.Resolve<IRegistryWatcherFactory>();
        var watcher = factory.CreateWatcher(@"HKEY_LOCAL_MACHINE\SOFTWARE\It's\Key", "Value's");
        // The hive stands alone in the query. In the key path each backslash is doubled and each
        // apostrophe gets a backslash before it, and the value name is escaped the same way, so
        // It's becomes It\'s.
        Assert.Equal(
            @"SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' AND KeyPath = 'SOFTWARE\\It\'s\\Key' AND ValueName = 'Value\'s'",
            watcher.Query.QueryString);
        Assert.Throws<ArgumentException>(() => factory.CreateWatcher(@"HKEY_NOWHERE\Key", "Value"));
    }

    [Fact]
    public void TheRegistryEmulatorKeepsValuesUnderTheEmulatorKey()
    {
        using var container = HostContainer.Build();
        var emulator = new RegistryEmulator(container.Resolve<ILogger>());
        var registry = container.Resolve<IRegistry>();
        const string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\InProcessTests\Emulated";
        // The emulator stores under EmulatorKey.Location, then RegistryEmulator\, then the hash
        // string of the full key name. The emulated key itself is never written, which the null in
        // the tuple below checks.
        var location = EmulatorKey.Location + @"RegistryEmulator\" + key.GetHashString();
        emulator.SetValue(key, "Value", 3, RegistryValueKind.DWord);
        Assert.Equal((3, 3, null), (emulator.GetValue(key, "Value", null), registry.GetValue(location, "Value", null), registry.GetValue(key, "Value", null)));
        // Reading a missing value returns the given default and also stores it, so the raw read
        // that follows finds 9.
        Assert.Equal(9L, emulator.GetValue(key, "Default", 9L));
        Assert.Equal(9L, registry.GetValue(location, "Default", null));
        Assert.Null(emulator.GetValue(key, "NeverSet", null));
        // Once Count has been stored as 7, a later default of 0 is ignored.
        Assert.Equal(7, emulator.GetValue(key, "Count", 7));
        Assert.Equal(7, emulator.GetValue(key, "Count", 0));
    }

    [Fact]
    public void TheFeatureByteEmulatorReadsItsStringFromTheEmulatorKey()
    {
        using var container = HostContainer.Build();
        var emulator = new FeatureByteReaderEmulator(container.Resolve<ILogger>());
        var key = EmulatorKey.Location + @"FeatureByteReaderEmulator\FEATURE_BYTE";
        var registry = container.Resolve<IRegistry>();
        // Deleting the value first makes the test start with no stored string, whatever an earlier
        // run left behind.
        RegistryHelper.GetBaseKeyFromKeyName(key, out var subKey).OpenSubKey(subKey, true)?.DeleteValue("FEATURE_BYTE_STRING", false);
        // With no stored string, the emulator writes its own string into the key and returns it
        // with a dot and a suffix. The suffix follows the string, as the read after the change
        // shows.
        Assert.Equal("hW.BF", emulator.GetFeatureByte());
        Assert.Equal("hW", registry.GetValue(key, "FEATURE_BYTE_STRING", null));
        registry.SetValue(key, "FEATURE_BYTE_STRING", "0A1B", RegistryValueKind.String);
        Assert.Equal("0A1B.E4", emulator.GetFeatureByte());
        // A lowercase string in the key is expected not to reach the result of a local service
        // built on this emulator.
        registry.SetValue(key, "FEATURE_BYTE_STRING", "ab1", RegistryValueKind.String);
        Assert.False(new PublicWmiServiceLocal(container.Resolve<Honeycomb.Sdk.Win10.Logging.Hosts.IHostLogger>(), emulator).GetFeatureByte().ContainsSubstring("ab"));
    }

    [Fact]
    public void RegistryFoldersAreSearchedBeforeTheModulesFolderAndALaterFileOfTheSameNameIsDropped()
    {
        string Folder(string path, string file)
        {
            Directory.CreateDirectory(path);
            File.WriteAllBytes(Path.Combine(path, file), Array.Empty<byte>());
            return path;
        }

        var first = Folder(Path.Combine(StandIn.Root, "InProcessModulesA"), "InProcessTwice.honeycomb.dll");
        var second = Folder(Path.Combine(StandIn.Root, "InProcessModulesB"), "InProcessTwice.honeycomb.dll");
        // A file is placed in a folder under modules so that modules appears among the roots and
        // the range check below can find its index.
        var modules = Path.GetFullPath(Path.Combine(StandIn.OutputFolder, "modules"));
        var own = Folder(Path.Combine(modules, "InProcessModules"), "InProcessOnce.honeycomb.dll");
        // Creating this key under HKEY_LOCAL_MACHINE needs write access to that hive, so the test
        // fails without it.
        using var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(StandIn.ModulesKey);
        key.SetValue("InProcessModulesA", first);
        key.SetValue("InProcessModulesB", second);
        try
        {
            using var container = HostContainer.Build();
            var roots = container.Resolve<IDeduplicatedModuleAssemblyLocator>().FindModuleAssemblyPaths().Select(r => r.ModuleAssemblyRootSearchDirectory).ToList();
            Assert.DoesNotContain(second, roots);
            // The range runs from 0 to one less than the modules index, so it passes only if first
            // is found and comes before modules. If either is missing, IndexOf gives -1 and the
            // check fails.
            Assert.InRange(roots.IndexOf(first), 0, roots.IndexOf(modules) - 1);
        }
        finally
        {
            // Only the two values and the folder under modules are removed. The key stays, and the
            // folders under Root go when StandIn deletes Root at process exit.
            key.DeleteValue("InProcessModulesA", false);
            key.DeleteValue("InProcessModulesB", false);
            Directory.Delete(own, true);
        }
    }
}
