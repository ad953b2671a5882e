/*
 * Tests module discovery and loading. Find runs the locator over one relative folder, and Load
 * passes its results to a loader built with a DigitalSignatureService for the supported
 * organization names. The tests then read back which assemblies and module infos the loader kept.
 * The class is its own Serilog sink, so every event the shared logger writes lands in _events, and
 * xUnit gives each test a new instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using IXVEVO.SecurityDashboard.Sdk.Services.Resources;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;
using ModuleFactory = IXVEVO.SecurityDashboard.ElevatedProcess.ModuleFactory;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Base;

// Finding and loading module assemblies (002) and the module factory's scope rule.
public sealed class ModuleLoadingTests : ILogEventSink
{
    /// <summary>
    /// The fixture assembly's two module ids, in the order the loader lists them; the assertions
    /// compare sequences, so order matters.
    /// </summary>
    private static readonly Guid[] FixtureIds = { new("6D1C7E0B-3F55-4B7A-9E0D-2B8C4A1F9E31"), new("A4E5F3C2-1B0D-4C9E-8F7A-6B5D4C3B2A19") };
    private readonly List<LogEvent> _events = new();
    private readonly HostLogger _logger;

    public ModuleLoadingTests() => _logger = new HostLogger(new LoggerConfiguration().WriteTo.Sink(this).CreateLogger());

    void ILogEventSink.Emit(LogEvent logEvent) => _events.Add(logEvent);

    [Fact]
    public void LoadsTheFixtureAssemblyWithItsTwoModulesOnlyOnce()
    {
        var found = Find("fixture-modules");
        var loader = Load(found);
        // The search yields one result whose only path is the fixture assembly.
        Assert.Equal(new[] { StandIn.FixtureModule }, found.Single().ModuleAssemblyPaths);
        Assert.Single(loader.LoadedModuleAssemblies);
        Assert.Equal(FixtureIds, loader.LoadedModuleInfos.Select(m => m.SdkIdentifier.Id));
        // Loading the same result twice more, into a new empty container, must add neither an
        // assembly nor a module info.
        loader.LoadModuleAssemblies(new ContainerBuilder().Build(), found.Concat(found));
        Assert.Single(loader.LoadedModuleAssemblies);
        Assert.Equal(FixtureIds, loader.LoadedModuleInfos.Select(m => m.SdkIdentifier.Id));
    }

    [Fact]
    public void SkipsDuplicateModulesUnmarkedAssembliesAndUntrustedFiles()
    {
        var folder = Path.Combine(StandIn.Root, "module-skips");
        // Folders a and b each get a copy of the fixture and c gets Tpm2Lib.dll under the module
        // name pattern; File.Copy overwrites, so reruns start from the same files.
        foreach (var (sub, source, name) in new[] { ("a", StandIn.FixtureModule, "Fixture"), ("b", StandIn.FixtureModule, "Fixture"), ("c", Path.Combine(StandIn.OutputFolder, "Tpm2Lib.dll"), "x") })
        {
            Directory.CreateDirectory(Path.Combine(folder, sub));
            File.Copy(source, Path.Combine(folder, sub, name + ".honeycomb.dll"), true);
        }

        // A path that is never created, listed through the Results record below.
        var missing = Path.Combine(folder, "missing.honeycomb.dll");
        // Find takes a relative path, so the folder under StandIn.Root is given relative to
        // StandIn.OutputFolder.
        var found = Find(Path.GetRelativePath(StandIn.OutputFolder, folder));
        var loader = Load(found.Append(new Results(missing)));
        Assert.Equal(3, found.Single().ModuleAssemblyPaths.Count);
        // Both fixture copies load as assemblies and the Tpm2Lib copy does not, yet the second
        // copy adds no module info.
        Assert.Equal(new[] { "Fixture.honeycomb", "Fixture.honeycomb" }, loader.LoadedAssemblies.Select(a => a.GetName().Name));
        Assert.Equal(FixtureIds, loader.LoadedModuleInfos.Select(m => m.SdkIdentifier.Id));
        // The pattern match needs a string scalar Path property equal to the missing file on an
        // Error event, and there must be none.
        Assert.DoesNotContain(_events, e => e.Level == LogEventLevel.Error && e.Properties.TryGetValue("Path", out var path) && path is ScalarValue { Value: string p } && p == missing);
    }

    [Fact]
    public void CreatingAModuleWithoutItsLifetimeScopeFails()
    {
        var loader = Load(Find("fixture-modules"));
        var factory = new ModuleFactory(loader, _logger);
        // This factory has no lifetime scope, and CreateModule throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => factory.CreateModule(loader.LoadedModuleInfos.First()));
    }

    /// <summary>
    /// ToList lets callers enumerate the results more than once, as the first test does.
    /// </summary>
    private List<IModuleAssemblySearchResults> Find(string relativePath) =>
        new ModuleAssemblyLocator(_logger).FindModuleAssemblyPaths(new[] { new ModuleAssemblySearchParameters(ModuleAssemblyRootSearchDirectory.AssemblyLocation, relativePath) }).ToList();

    private ModuleAssemblyLoader Load(IEnumerable<IModuleAssemblySearchResults> results)
    {
        var loader = new ModuleAssemblyLoader(new DigitalSignatureService(CertificateSupportedOrganizationNames.GetList()), _logger);
        loader.LoadModuleAssemblies(new ContainerBuilder().Build(), results);
        return loader;
    }

    /// <summary>
    /// A hand-made result for one path, whether or not the file exists; the positional Path hides
    /// System.IO.Path, hence the full name below.
    /// </summary>
    private sealed record Results(string Path) : IModuleAssemblySearchResults
    {
        public string ModuleAssemblyRootSearchDirectory => System.IO.Path.GetDirectoryName(Path);
        public string SearchPattern => ModuleAssemblySearchParameters.DefaultSearchPattern;
        public IReadOnlyCollection<string> ModuleAssemblyPaths => new[] { Path };
    }
}
