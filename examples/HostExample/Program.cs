/*
 * Builds an Autofac container holding a console logger that shows warnings and above, an
 * in-process message queue, the host's service and module-management registrations and the
 * elevated program's module factory. It then resolves services from that container to write a
 * string registry value, read it back and read the BIOS status, printing each result.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using Serilog;
using Serilog.Events;

namespace HostExample
{
    /// <summary>
    /// Does the dashboard host's part: composes the host's services, writes and reads back one registry value and reads
    /// the BIOS status, both through the elevated program, and prints what it read.
    /// </summary>
    public static class Program
    {
        public static async Task Main()
        {
            var containerBuilder = new ContainerBuilder();
            containerBuilder.RegisterInstance(new HostLogger(new LoggerConfiguration().WriteTo.Console(LogEventLevel.Warning).CreateLogger()))
                .As<IHostLogger>()
                .As<IXVEVO.Honeycomb.Sdk.Win10.Logging.ILogger>();
            // SingleInstance makes every component that resolves IMessageQueue share one queue.
            containerBuilder.RegisterType<MessageQueue>().As<IMessageQueue>().SingleInstance();
            containerBuilder.RegisterHostServiceComponents();
            containerBuilder.RegisterModuleManagementComponents();
            containerBuilder.RegisterType<IXVEVO.SecurityDashboard.ElevatedProcess.ModuleFactory>().As<IModuleFactory>().SingleInstance();

            // await using disposes the container, and the instances it owns, when Main ends, after
            // both reads are done.
            await using var container = containerBuilder.Build();

            var registryService = container.Resolve<IRegistryService>();
            // The round-trip "O" format puts the current time into the value, so each run writes a
            // new value and the read below shows whether this run's write took effect.
            await registryService.SetStringAsync(KeyPath.SettingsPath, "HostExample", $"written at {DateTime.Now:O}").ConfigureAwait(false);
            var value = await registryService.GetStringAsync(KeyPath.SettingsPath, "HostExample").ConfigureAwait(false);
            Console.WriteLine($"Registry value HostExample: {value}");

            var status = await container.Resolve<IBlackjackService>().GetBlackjackStatusAsync().ConfigureAwait(false);
            Console.WriteLine($"BIOS status: {status.ProvisionState}, version {status.MajorVersion}.{status.MinorVersion}, capabilities {status.Capabilities}, counter {status.Counter}");
        }
    }
}
