/*
 * Finds module assemblies, loads them through a certificate filter, and then opens one child
 * Autofac lifetime scope per loaded assembly. In each scope, only modules that implement an
 * interface marked with ModuleRequiresElevationAttribute are registered and handed to the module
 * loader. The injected ILifetimeScope is the parent of every per-assembly scope. Each new scope is
 * recorded in IModuleAssemblyLifetimeScope against its assembly before its modules load.
 * ICompleteModuleLoader is signalled after every assembly has been tried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers;
using Autofac;
using Microsoft.Extensions.Hosting;

namespace IXVEVO.SecurityDashboard.ElevatedProcess
{
    public sealed class ModuleLoadingService : BackgroundService
    {
        private readonly IHostLogger _hostLogger;
        private readonly IModuleAssemblyLoader _moduleAssemblyLoader;
        private readonly IDeduplicatedModuleAssemblyLocator _moduleAssemblyLocator;
        private readonly IModuleLoader _moduleLoader;
        private readonly IModuleAssemblyLifetimeScope _moduleAssemblyLifetimeScope;
        private readonly ICompleteModuleLoader _completeModuleLoader;
        /// <summary>
        /// Parent of each module-assembly scope that FindAndLoadModules begins.
        /// </summary>
        private readonly ILifetimeScope _lifetimeScope;

        public ModuleLoadingService(IHostLogger hostLogger, IModuleAssemblyLoader moduleAssemblyLoader, IDeduplicatedModuleAssemblyLocator moduleAssemblyLocator, IModuleLoader moduleLoader, IModuleAssemblyLifetimeScope moduleAssemblyLifetimeScope, ICompleteModuleLoader completeModuleLoader, ILifetimeScope lifetimeScope)
        {
            _hostLogger = hostLogger;
            _moduleAssemblyLoader = moduleAssemblyLoader;
            _moduleAssemblyLocator = moduleAssemblyLocator;
            _moduleLoader = moduleLoader;
            _moduleAssemblyLifetimeScope = moduleAssemblyLifetimeScope;
            _completeModuleLoader = completeModuleLoader;
            _lifetimeScope = lifetimeScope;
        }

        public override Task StartAsync(System.Threading.CancellationToken cancellationToken)
        {
            _hostLogger.Information("Module Loading Service Starting");
            return base.StartAsync( cancellationToken );
        }

        /// <summary>
        /// The await on Task.Run lets the base StartAsync return before discovery ends. The token
        /// only keeps the work from starting if it is already cancelled; a running
        /// FindAndLoadModules is not interrupted.
        /// </summary>
        protected override async Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            _hostLogger.Information("Module Loading Service Executing");

            await Task.Run( () =>
            {
                FindAndLoadModules( lifetimeScope: _lifetimeScope );
            }, stoppingToken );
        }

        private void FindAndLoadModules(ILifetimeScope lifetimeScope)
        {
            _hostLogger.Verbose( "Finding Modules" );
            var moduleAssemblySearchResults = _moduleAssemblyLocator.FindModuleAssemblyPaths();

            // Both flags are fixed to true. The certificates come from the same
            // CertificateHelper.GetCertificates source that NamedPipeService uses to check the
            // pipe server's public key.
            bool loadModulesWithBenignCertificatesOnly = true;
            bool loadModulesWithoutCertificates = true;
            List<X509Certificate2> includedCertificates =
                new List<X509Certificate2>();

            includedCertificates.AddRange( CertificateHelper.GetCertificates() );

            // create generic lifetime scope for module assembly, but do not register any modules 
            _hostLogger.Verbose( "Loading Module Assemblies" );
            // Fills LoadedModuleAssemblies, which the loop below reads, so this call must come
            // first. The positional flags (false, true, false) are passed unnamed as they stand.
            _moduleAssemblyLoader.LoadModuleAssemblies( lifetimeScope, moduleAssemblySearchResults,
                loadModulesWithBenignCertificatesOnly, loadModulesWithoutCertificates, false, true, false,
                includedCertificates );

            // create lifetime scopes for each module, register modules, and then load them
            _hostLogger.Verbose( "Loading Modules & Creating Module Lifetime Scopes" );

            // Each assembly has its own try, so a failing assembly is logged and the loop moves on
            // to the next.
            foreach ( var moduleAssembly in _moduleAssemblyLoader.LoadedModuleAssemblies )
            {
                try
                {
                    // create a lifetime scope for the module assembly
                    var moduleAssemblyLifetimeScope = lifetimeScope.BeginLifetimeScope( c =>
                    {
                        // Built inside the configuration action so that the build callback below
                        // loads exactly the modules this scope registered.
                        List<IModuleInfo> elevatedModules = new List<IModuleInfo>();
                        // register components at the module assembly level based on which modules are included in that module assembly
                        foreach ( IModuleInfo module in moduleAssembly.ModuleInfos )
                        {
                            foreach ( Type moduleInterface in module.ModuleType.GetInterfaces() )
                            {
                                // A module qualifies when any of its interfaces carries the
                                // attribute, looked up with inherit set. Its components are
                                // registered, and it is added to the list once per matching
                                // interface. Modules with no such interface get nothing in this
                                // scope and are not loaded here.
                                if ( moduleInterface.GetCustomAttributes( typeof( ModuleRequiresElevationAttribute ), true ).Any() )
                                {
                                    module.RegisterComponents( c );
                                    elevatedModules.Add( module );
                                }
                                
                            }
                        }

                        // stash away a reference to the ILifetimeScope, which we will need to pass to the IModuleFactory (although we do not have an instance of it yet),
                        // so that we can use the module-specific lifetime scope (the ILifetimeScope) to resolve the modules that are registered at the module assembly level (i.e. 
                        // this scope).
                        c.RegisterBuildCallback( x =>
                        {
                            // Autofac runs build callbacks when the scope is built, inside
                            // BeginLifetimeScope, so x is the new scope. It is recorded before
                            // LoadModules, so the assembly's scope is already registered when its
                            // modules load.
                            _moduleAssemblyLifetimeScope.Register(moduleAssembly, x);
                            _moduleLoader.LoadModules(elevatedModules);
                        } );
                    } );
                }
                catch (Exception exception)
                {
                    // Logs the runtime type name of the module-assembly object. Exceptions thrown
                    // from the build callback, including from LoadModules, also land here.
                    _hostLogger.Error( exception, "Modules of module assembly {ModuleAssembly} could not be registered", moduleAssembly.GetType().FullName );
                }
            }
            // Reached after every assembly has been tried, even if some failed. An exception from
            // the locator or from LoadModuleAssemblies skips it and faults the ExecuteAsync task.
            _completeModuleLoader.SignalModulesLoaded();
        }

        /// <summary>
        /// Base StopAsync cancels stoppingToken and waits for the ExecuteAsync task or for
        /// cancellationToken, whichever comes first.
        /// </summary>
        public override Task StopAsync(System.Threading.CancellationToken cancellationToken)
        {
            _hostLogger.Information("Module Loading Service Stopping");
            return base.StopAsync( cancellationToken );
        }
    }
}
