using System;
using System.Diagnostics.CodeAnalysis;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    /// <summary>
    /// Creates modules from the lifetime scope of the module assembly that offers them; a host says which scope
    /// that is.
    /// </summary>
    [PublicAPI]
    public abstract class ModuleFactory : IModuleFactory
    {
        private readonly IHostLogger _hostLogger;

        /// <summary>Creates the factory.</summary>
        /// <param name="moduleAssemblyLoader">The loader of the module assemblies the modules come from.</param>
        /// <param name="hostLogger">The logger.</param>
        protected ModuleFactory(IModuleAssemblyLoader moduleAssemblyLoader, IHostLogger hostLogger)
        {
            if (moduleAssemblyLoader == null)
            {
                throw new ArgumentNullException(nameof(moduleAssemblyLoader));
            }

            _hostLogger = hostLogger ?? throw new ArgumentNullException(nameof(hostLogger));
        }

        /// <summary>
        /// Resolves the module's type from the lifetime scope of its module assembly.
        /// </summary>
        /// <exception cref="InvalidOperationException">The module has no lifetime scope.</exception>
        public IModule CreateModule(IModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
            {
                throw new ArgumentNullException(nameof(moduleInfo));
            }

            if (!TryGetLifetimeScopeForModuleInfo(moduleInfo, out var lifetimeScope))
            {
                throw new InvalidOperationException($"No lifetime scope for module {moduleInfo.SdkIdentifier}");
            }

            _hostLogger.Debug("Creating module {@SdkIdentifier} of type {TypeName}", moduleInfo.SdkIdentifier, moduleInfo.ModuleType.FullName);
            return (IModule)lifetimeScope.Resolve(moduleInfo.ModuleType);
        }

        /// <summary>Gives the lifetime scope the module is resolved from.</summary>
        /// <param name="moduleInfo">The module.</param>
        /// <param name="lifetimeScope">The scope; null when there is none.</param>
        /// <returns>Whether there is a scope.</returns>
        protected abstract bool TryGetLifetimeScopeForModuleInfo(IModuleInfo moduleInfo, [NotNullWhen(true)] out ILifetimeScope lifetimeScope);
    }
}
