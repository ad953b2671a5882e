/*
 * Supplies the base module factory with the Autofac lifetime scope each module belongs to.
 * Register records one scope per module assembly. TryGetLifetimeScopeForModuleInfo finds the
 * loaded assembly whose module infos contain the module, then returns the scope recorded for that
 * assembly. An assembly must be registered before its modules are created; otherwise the lookup
 * logs a warning and fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using Autofac;

namespace IXVEVO.SecurityDashboard.ElevatedProcess
{
    public sealed class ModuleFactory : IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts.ModuleFactory, IModuleAssemblyLifetimeScope
    {
        private readonly IHostLogger _hostLogger;
        private readonly IModuleAssemblyLoader _moduleAssemblyLoader;

        /// <summary>
        /// Holds one entry per module assembly, filled by Register and read by
        /// TryGetLifetimeScopeForModuleInfo; it is not synchronized.
        /// </summary>
        private readonly IDictionary<IModuleAssembly, ILifetimeScope> _lifetimeScopesByModuleAssembly =
            new Dictionary<IModuleAssembly, ILifetimeScope>();

        public ModuleFactory(IModuleAssemblyLoader moduleAssemblyLoader, IHostLogger hostLogger)
            : base(moduleAssemblyLoader, hostLogger)
        {
            _hostLogger = hostLogger;
            _moduleAssemblyLoader = moduleAssemblyLoader;
        }

        public void Register(IModuleAssembly moduleAssembly, ILifetimeScope lifetimeScope)
        {
            // Dictionary.Add throws ArgumentException if the same assembly is registered twice.
            _lifetimeScopesByModuleAssembly.Add( moduleAssembly, lifetimeScope );
        }

        protected override bool TryGetLifetimeScopeForModuleInfo( IModuleInfo moduleInfo, [NotNullWhen(true)] out ILifetimeScope lifetimeScope )
        {
            lifetimeScope = null;

            // SingleOrDefault gives null when no loaded assembly contains the module info, and
            // throws InvalidOperationException when more than one does.
            var moduleAssembly = _moduleAssemblyLoader.LoadedModuleAssemblies.SingleOrDefault( y => y.ModuleInfos.Contains( moduleInfo ) );
            if ( moduleAssembly == null )
            {
                _hostLogger.Warning( "Unable to find Module Assembly for Module: {module}", moduleInfo.SdkIdentifier );
                return false;
            }

            if ( !_lifetimeScopesByModuleAssembly.TryGetValue( moduleAssembly, out lifetimeScope ) )
            {
                _hostLogger.Warning( "Unable to find Module Lifetime for Module: {module}", moduleInfo.SdkIdentifier );
            }

            // A failed TryGetValue leaves lifetimeScope null, so this returns false; a scope
            // registered as null also returns false.
            return lifetimeScope != null;
        }
    }
}
