/*
 * Registers the host's services with an Autofac container builder, each mapped to the interface or
 * interfaces that other components ask for, with one shared instance per container. The method
 * only records registrations, so nothing is created here. Instances are made when first resolved,
 * except the startables, which Autofac creates at build time. A build callback then wires the
 * registered error parser into the static exception helper. Apart from IStartable, which gathers
 * two registrations, each interface is registered once, so the order of these calls does not
 * decide which implementation a consumer receives.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Services.AgentPolicy;
using IXVEVO.SecurityDashboard.Host.Services.AgentUpload;
using IXVEVO.SecurityDashboard.Host.Services.Alerts;
using IXVEVO.SecurityDashboard.Host.Services.AppHealth;
using IXVEVO.SecurityDashboard.Host.Services.Blackjack;
using IXVEVO.SecurityDashboard.Host.Services.LogCollection;
using IXVEVO.SecurityDashboard.Host.Services.ModuleApis;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Host.Services.TaskScheduler;
using IXVEVO.SecurityDashboard.Host.Services.Telemetry;
using IXVEVO.SecurityDashboard.Host.Services.Tpm;
using IXVEVO.SecurityDashboard.Host.Services.Uefi;
using IXVEVO.SecurityDashboard.Host.Services.Wmi;
using IXVEVO.SecurityDashboard.Host.Services.Wmi.HP;
using IXVEVO.SecurityDashboard.Sdk.Services.Resources;
using IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using IXVEVO.SecurityDashboard.Utilities.ProcessManagement;
using JetBrains.Annotations;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	public static class ContainerBuilderExtensions
	{
		/// <summary>
		/// Returns the same builder so these registrations can be chained with other extension
		/// calls. A SingleInstance registration keeps its object for the container's lifetime, and
		/// Autofac disposes that object with the container if it implements IDisposable.
		/// </summary>
		public static ContainerBuilder RegisterHostServiceComponents(
			[NotNull] this ContainerBuilder containerBuilder)
		{
			containerBuilder.RegisterType<GuidFactory>()
							.As<IGuidFactory>()
							.SingleInstance();

			containerBuilder.RegisterType<SystemInterfaceProcess>()
							.As<IProcessManager>()
							.SingleInstance();

			// The lambda supplies the constructor argument. It runs on first resolve, not when
			// this method runs, so that is when the organization name list is fetched.
			containerBuilder.Register(
								a => new DigitalSignatureService(
									CertificateSupportedOrganizationNames.GetList()))
							.As<IDigitalSignatureService>()
							.SingleInstance();

			containerBuilder.RegisterType<SignedProcessMessagingClient>()
							.As<IProcessMessagingClient>()
							.SingleInstance();

			// SystemInterfaceManager is registered twice, and each registration keeps its own
			// singleton. ISystemInterfaceManager and IConnection therefore resolve to two distinct
			// objects, unlike the multi-interface registrations of AlertService and
			// ModuleUpdateHealth below.
			containerBuilder.RegisterType<SystemInterfaceManager>()
							.As<ISystemInterfaceManager>()
							.SingleInstance();

			containerBuilder.RegisterType<SystemInterfaceManager>()
							.As<IConnection>()
							.SingleInstance();

			containerBuilder.RegisterType<RegistryWrapper>()
							.As<IRegistry>()
							.SingleInstance();

			containerBuilder.RegisterType<FeatureByteReader>()
							.As<IFeatureByteReader>()
							.SingleInstance();

			containerBuilder.RegisterType<RegistryService>()
							.As<Sdk.Services.Registry.IRegistryService>()
							.SingleInstance();

			containerBuilder.RegisterType<RegistryServiceLocal>()
							.As<Sdk.Services.Registry.IRegistryServiceLocal>()
							.SingleInstance();
			containerBuilder.RegisterType<RegistryWatcherFactory>()
							.As<IRegistryWatcherFactory>()
							.SingleInstance();

			containerBuilder.RegisterType<UefiService>()
							.As<Sdk.Services.Uefi.IUefiService>()
							.SingleInstance();

			containerBuilder.RegisterType<TpmService>()
							.As<Sdk.Services.Tpm.ITpmService>()
							.SingleInstance();

			containerBuilder.RegisterType<PrivateWmiService>()
							.As<Sdk.Services.Wmi.HP.IPrivateWmiService>()
							.SingleInstance();

			containerBuilder.RegisterType<PublicWmiService>()
							.As<Sdk.Services.Wmi.IPublicWmiService>()
							.SingleInstance();

			containerBuilder.RegisterType<PublicWmiServiceLocal>()
							.As<Sdk.Services.Wmi.IPublicWmiServiceLocal>()
							.SingleInstance();

			containerBuilder.RegisterType<TaskSchedulerService>()
							.As<Sdk.Services.TaskScheduler.ITaskSchedulerService>()
							.SingleInstance();

			containerBuilder.RegisterType<BlackjackService>()
							.As<Sdk.Services.Blackjack.IBlackjackService>()
							.SingleInstance();

			containerBuilder.RegisterType<BiosPasswordService>()
							.As<Sdk.Services.Blackjack.IBiosPasswordService>()
							.SingleInstance();

			containerBuilder.RegisterType<ModuleApiInvokerService>()
							.As<Sdk.Services.ModuleApi.IModuleApiInvoker>()
							.SingleInstance();

			// Because the container owns this single instance, ModuleLoader's Dispose, which
			// unloads every loaded module, runs when the container is disposed.
			containerBuilder.RegisterType<ModuleLoader>()
							.As<IModuleLoader>()
							.SingleInstance();

			// ModuleDisplayOrder is handed this same ModuleLoader instance, so the modules it
			// ranks are the ones that loader holds.
			containerBuilder.RegisterType<ModuleDisplayOrder>()
							.As<IModuleDisplayOrder>()
							.SingleInstance();

			// AlertService holds the alerts, so both of its interfaces resolve to the one instance.
			containerBuilder.RegisterType<AlertService>()
							.As<Sdk.Services.Alerts.IAlertService>()
							.As<Sdk.Services.Alerts.IAlertResolver>()
							.SingleInstance();

			containerBuilder.RegisterType<AlertViewModelManager>()
							.As<IAlertViewModelManager>()
							.SingleInstance();

			containerBuilder.RegisterType<AgentPolicy.AgentPolicy>()
							.As<IAgentPolicy>()
							.SingleInstance();

			containerBuilder.RegisterType<NavigationService>()
							.As<Sdk.Services.INavigationService>()
							.SingleInstance();

			containerBuilder.RegisterType<NotificationAreaProvider>()
							.As<INotificationAreaProvider>()
							.SingleInstance();

			containerBuilder.RegisterType<ModuleUpdateState>()
							.As<Sdk.Services.IModuleUpdateState>()
							.SingleInstance();

			// One instance: the health that modules report is the health the app health controller reads.
			containerBuilder.RegisterType<ModuleUpdateHealth>()
							.As<Sdk.Services.IModuleUpdateHealth>()
							.As<Sdk.Services.AppHealth.IModuleHealthController>()
							.SingleInstance();

			containerBuilder.RegisterType<ModuleLoggingStatus>()
							.As<Sdk.Services.IModuleLoggingStatus>()
							.SingleInstance();

			// Startables: the container calls Start when it is built.
			containerBuilder.RegisterType<AppHealthController>()
							.As<Sdk.Services.AppHealth.IAppHealthController>()
							.As<IStartable>()
							.SingleInstance();

			// TelemetryService is exposed only as IStartable, so no other component can request it
			// by its own type. It exists only through the startable mechanism.
			containerBuilder.RegisterType<TelemetryService>()
							.As<IStartable>()
							.SingleInstance();

			containerBuilder.RegisterType<ModuleContextMenu>()
							.As<Sdk.Services.IModuleContextMenu>()
							.SingleInstance();

			containerBuilder.RegisterType<WelcomeEula>()
							.As<IWelcomeEula>()
							.SingleInstance();

			containerBuilder.RegisterType<SuiteDisplayNameProvider>()
							.As<ISuiteDisplayNameProvider>()
							.SingleInstance();

			containerBuilder.RegisterType<SuiteFeatureProvider>()
							.As<ISuiteFeatureProvider>()
							.SingleInstance();

			// Service exceptions get their messages from the registered parser once the container
			// is built.
			containerBuilder.RegisterType<ServiceErrorParser>()
							.As<IServiceErrorParser>()
							.SingleInstance();
			// Until this callback runs, the helper keeps its default delegate, which reports only
			// the exception type and code. The parser resolved here is the singleton registered
			// just above.
			containerBuilder.RegisterBuildCallback(
								scope => HostServiceExceptionHelper.ServiceErrorParser =
											 scope.Resolve<IServiceErrorParser>().GetErrorString);

			containerBuilder.RegisterType<LogCollectionService>()
							.As<ILogCollection>()
							.SingleInstance();

			containerBuilder.RegisterType<AgentUploadService>()
							.As<IAgentUpload>()
							.SingleInstance();

			containerBuilder.RegisterType<CustomModuleAssemblyLocator>()
							.As<ICustomModuleAssemblyLocator>()
							.SingleInstance();

			// The deduplicating locator takes the custom locator through its constructor and puts
			// those results ahead of the built-in module folder search. On a shared file name, the
			// registry-listed folder is kept and the later search is dropped.
			containerBuilder.RegisterType<DeduplicatedModuleAssemblyLocator>()
							.As<IDeduplicatedModuleAssemblyLocator>()
							.SingleInstance();

			return containerBuilder;
		}
	}
}
