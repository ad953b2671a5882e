/*
 * Holds one container that xUnit builds with the fixture and disposes when the class finishes;
 * initialisation has nothing to do. The static helpers rewrite the boot time in the repository
 * JSON and start the upload agent as a separate dotnet process.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Autofac;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.EndToEnd;

/// <summary>One host container, and so one elevated program, shared by the tests of a class.</summary>
public sealed class HostFixture : IAsyncLifetime
{
    public IContainer Container { get; } = HostContainer.Build();

    public T Resolve<T>() => Container.Resolve<T>();

    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync() => await Container.DisposeAsync();

    public static void SetLastBoot(DateTime? boot)
    {
        var file = Path.Combine(StandIn.Root, "wmi-repository.json");
        // Reads the copy under StandIn.Root if present, else Repository.json from the output
        // folder; the result is always written to the copy.
        var repository = JsonNode.Parse(File.ReadAllText(File.Exists(file) ? file : Path.Combine(StandIn.OutputFolder, "Repository.json")))!;
        // Null clears the value; otherwise it uses the form yyyyMMddHHmmss.ffffff plus +000,
        // formatted invariantly so the current culture cannot change it.
        repository["root\\cimv2"]!["Win32_OperatingSystem"]!["Instances"]![0]!["LastBootUpTime"] =
            boot == null ? null : boot.Value.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + "+000";
        File.WriteAllText(file, repository.ToJsonString());
    }

    public static Process StartUploadAgent(string? maxBytes)
    {
        // The caller owns the returned process and must stop it.
        var start = new ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(StandIn.OutputFolder, "upload-agent", "UploadAgent.dll") } };
        start.Environment["WINDOWS_STANDIN_ROOT"] = StandIn.Root;
        if (maxBytes != null)
        {
            start.Environment["UPLOAD_AGENT_MAX_BYTES"] = maxBytes;
        }

        return Process.Start(start)!;
    }
}
