/*
 * Starts the elevated process. Main first sets the global Serilog logger, then builds a generic
 * host backed by an Autofac container that RegisterComponents fills. The container supplies
 * logging, signature checking, module loading, the system interfaces and one message handler per
 * request family. The two hosted services registered last, the named-pipe service and the
 * module-loading service, are the work the host runs. Run blocks until the host stops, and the
 * logger is flushed on the way out even when the host throws.
 */
using System.IO;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Devices;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.ModuleApi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Resources;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Tpm;
using IXVEVO.SecurityDashboard.SystemInterfaces.Uefi;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace IXVEVO.SecurityDashboard.ElevatedProcess
{
    /// <summary>
    /// The elevated program: connects to the pipe of the host that started it, answers its requests with the message
    /// handlers and loads the elevated modules.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Logs to the console and to the log folder, then runs the generic host until the host's pipe closes.
        /// </summary>
        public static void Main(string[] args)
        {
            // With Debug as the minimum level, debug events reach the file while the console takes
            // only Information and above. Daily rolling adds the date to the file name, and
            // shared: true lets more than one process write the same file.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.Console(Serilog.Events.LogEventLevel.Information)
                .WriteTo.File(Path.Combine(LogFolders.Logs, "SystemInterface-.log"), rollingInterval: RollingInterval.Day, shared: true)
                .CreateLogger();

            try
            {
                // ConfigureContainer<ContainerBuilder> only works because the Autofac factory is
                // set just before it, since the callback's builder type must match the factory's.
                Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder(args)
                    .UseServiceProviderFactory(new AutofacServiceProviderFactory())
                    .ConfigureContainer<ContainerBuilder>(RegisterComponents)
                    .Build()
                    .Run();
            }
            finally
            {
                // This runs whether Run returns or throws, so buffered events still reach the log
                // file and the global logger is disposed.
                Log.CloseAndFlush();
            }
        }

        private static void RegisterComponents(ContainerBuilder containerBuilder)
        {
            // One HostLogger instance serves both logger interfaces and wraps the Serilog logger
            // set in Main, which already exists because Build runs after it is set.
            containerBuilder.RegisterInstance(new HostLogger(Log.Logger)).As<IHostLogger>().As<IXVEVO.Honeycomb.Sdk.Win10.Logging.ILogger>();
            containerBuilder.RegisterType<GuidFactory>().As<IGuidFactory>().SingleInstance();
            // The lambda defers building the signature service until it is first resolved;
            // SingleInstance then reuses it, so the organization name list is read once.
            containerBuilder.Register(a => new DigitalSignatureService(CertificateSupportedOrganizationNames.GetList()))
                .As<IDigitalSignatureService>()
                .SingleInstance();

            // Module loading: the locators, the loader and this program's module factory.
            containerBuilder.RegisterModuleManagementComponents();
            containerBuilder.RegisterType<CustomModuleAssemblyLocator>().As<ICustomModuleAssemblyLocator>().SingleInstance();
            containerBuilder.RegisterType<DeduplicatedModuleAssemblyLocator>().As<IDeduplicatedModuleAssemblyLocator>().SingleInstance();
            containerBuilder.RegisterType<ModuleLoader>().As<IModuleLoader>().SingleInstance();
            // A single instance serves both IModuleFactory and IModuleAssemblyLifetimeScope, so
            // the scopes recorded through Register are the same ones the factory looks up.
            // Separate registrations would give each interface its own dictionary.
            containerBuilder.RegisterType<ModuleFactory>().As<IModuleFactory>().As<IModuleAssemblyLifetimeScope>().SingleInstance();
            containerBuilder.RegisterType<CompleteModuleLoader>().As<ICompleteModuleLoader>().SingleInstance();

            // The system interfaces and the devices behind them.
            containerBuilder.RegisterType<RegistryWrapper>().As<IRegistry>().SingleInstance();
            // Each system interface is a single instance, so every handler that depends on one
            // shares the same object.
            containerBuilder.RegisterType<TpmChip>().As<ITpm>().SingleInstance();
            containerBuilder.RegisterType<UefiVariableStore>().As<IUefiManager>().SingleInstance();
            containerBuilder.RegisterType<WmiExecutor>().As<IWmiExecutor>().SingleInstance();
            containerBuilder.RegisterType<PublicWmiExecutor>().As<IPublicWmiExecutor>().SingleInstance();
            containerBuilder.RegisterType<FeatureByteReader>().As<IFeatureByteReader>().SingleInstance();

            // One handler per request family.
            containerBuilder.RegisterType<RegistryMessageHandler>().As<IRegistryMessageHandler>().SingleInstance();
            containerBuilder.RegisterType<UefiMessageHandler>().As<IUefiMessageHandler>().SingleInstance();
            containerBuilder.RegisterType<TpmMessageHandler>().As<ITpmMessageHandler>().SingleInstance();
            containerBuilder.RegisterType<PrivateWmiMessageHandler>().As<IPrivateWmiMessageHandler>().SingleInstance();
            containerBuilder.RegisterType<PublicWmiMessageHandler>().As<IPublicWmiMessageHandler>().SingleInstance();
            containerBuilder.RegisterType<TaskSchedulerMessageHandler>().As<ITaskSchedulerMessageHandler>().SingleInstance();
            containerBuilder.RegisterType<ModuleApiMessageHandler>().As<IModuleApiMessageHandler>().SingleInstance();
            containerBuilder.RegisterType<LogCollectionMessageHandler>().As<ILogCollectionMessageHandler>().SingleInstance();

            // The generic host starts hosted services in registration order, so the pipe service
            // starts before module loading.
            containerBuilder.RegisterType<NamedPipeService>().As<IHostedService>().SingleInstance();
            containerBuilder.RegisterType<ModuleLoadingService>().As<IHostedService>().SingleInstance();
        }
    }
}
