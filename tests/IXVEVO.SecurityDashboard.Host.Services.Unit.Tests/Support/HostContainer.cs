/*
 * Builds a new Autofac container with a Serilog-backed host logger, one shared message queue, the
 * host service and module management registrations, and the elevated process's module factory.
 * Each call returns an independent container, which the caller disposes.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.SecurityDashboard.ElevatedProcess;
using Serilog;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support
{
    /// <summary>
    /// The container as the dashboard host (and examples/HostExample) composes it.
    /// </summary>
    internal static class HostContainer
    {
        public static IContainer Build()
        {
            var containerBuilder = new ContainerBuilder();
            // One logger instance serves both IHostLogger and ILogger. The LoggerConfiguration
            // adds no sinks, so log events go nowhere.
            containerBuilder.RegisterInstance(new HostLogger(new LoggerConfiguration().CreateLogger()))
                .As<IHostLogger>()
                .As<IXVEVO.Honeycomb.Sdk.Win10.Logging.ILogger>();
            // SingleInstance makes publishers and Record's subscriptions use the same queue.
            containerBuilder.RegisterType<MessageQueue>().As<IMessageQueue>().SingleInstance();
            containerBuilder.RegisterHostServiceComponents();
            containerBuilder.RegisterModuleManagementComponents();
            // Under Autofac's default, the last registration wins, so this factory is the
            // IModuleFactory resolved even if an earlier registration supplied one. FixtureHost
            // relies on casting it to IModuleAssemblyLifetimeScope.
            containerBuilder.RegisterType<ElevatedProcess.ModuleFactory>().As<IModuleFactory>().SingleInstance();
            return containerBuilder.Build();
        }
    }
}
