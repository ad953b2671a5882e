/*
 * Checks that the elevated program finds the fixture module assembly in the modules folder under
 * the output, or in a folder named by a registry value. Of the fixture's two modules, only
 * ElevatedModuleId may be loaded. Each test undoes its placement in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using IXVEVO.SecurityDashboard.Sdk.Services.ModuleApi;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.EndToEnd;

/// <summary>The elevated program loads the elevated modules it finds and answers their APIs.</summary>
public sealed class ElevatedModuleTests
{
    private static readonly Guid EchoApiId = new("0F3B2A71-5C44-4E2B-8D6A-9A1E7C3D5B20");
    /// <summary>
    /// The same two ids as FixtureIds in ModuleLoadingTests, lower-cased to match the log text.
    /// </summary>
    private const string ElevatedModuleId = "6d1c7e0b-3f55-4b7a-9e0d-2b8c4a1f9e31";
    private const string PlainModuleId = "a4e5f3c2-1b0d-4c9e-8f7a-6b5d4c3b2a19";
    private static readonly string FolderModule = Path.Combine(StandIn.OutputFolder, "modules", "Fixture.honeycomb.dll");

    [Fact]
    public async Task ElevatedModuleInTheModulesFolderAnswersItsApi()
    {
        // Deleted in finally, so the registry test finds no copy here.
        Directory.CreateDirectory(Path.GetDirectoryName(FolderModule)!);
        File.Copy(StandIn.FixtureModule, FolderModule, true);
        try
        {
            await AssertOnlyTheElevatedModuleAnswers();
        }
        finally
        {
            File.Delete(FolderModule);
        }
    }

    [Fact]
    public async Task ElevatedModuleInAFolderListedInTheRegistryAnswersItsApi()
    {
        // Ensures that only the registry-listed folder can supply the fixture.
        Assert.False(File.Exists(FolderModule));
        var folder = Directory.CreateDirectory(Path.Combine(StandIn.Root, "e2e-modules")).FullName;
        File.Copy(StandIn.FixtureModule, Path.Combine(folder, "Fixture.honeycomb.dll"), true);
        using var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(StandIn.ModulesKey);
        // Removed in finally, without throwing if it is already gone.
        key.SetValue("E2EFixture", folder);
        try
        {
            await AssertOnlyTheElevatedModuleAnswers();
        }
        finally
        {
            key.DeleteValue("E2EFixture", false);
        }
    }

    private static async Task AssertOnlyTheElevatedModuleAnswers()
    {
        // The container is disposed at the end of this block, before the log is read.
        await using (var container = HostContainer.Build())
        {
            Assert.Equal("echo: e2e", await container.Resolve<IModuleApiInvoker>().Invoke(new EchoApiData(EchoApiId, "e2e")));
        }

        // Only module-loading lines count, so ids mentioned elsewhere in the log are ignored.
        var log = StandIn.ElevatedLogLines().Where(line => line.Contains("Loading module")).ToList();
        Assert.Contains(log, line => line.Contains(ElevatedModuleId));
        Assert.DoesNotContain(log, line => line.Contains(PlainModuleId));
    }
}

/// <summary>A module API call carrying a message.</summary>
public sealed class EchoApiData : BaseApiDataIn
{
    private readonly string _message;

    public EchoApiData(Guid apiId, string message)
        : base(apiId) => _message = message;

    public override string GetData() => _message;
}
