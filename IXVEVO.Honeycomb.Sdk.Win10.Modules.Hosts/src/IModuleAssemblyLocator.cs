/*
 * Declares how module assembly files are found: search parameters go in, and out come the search
 * results that ModuleAssemblyLoader.LoadModuleAssemblies takes as its input.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    /// <summary>
    /// Locates Honeycomb Module Assemblies on disk.
    /// </summary>
    [PublicAPI]
    public interface IModuleAssemblyLocator
    {
        IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths(IEnumerable<ModuleAssemblySearchParameters> searchParameters);

        /// <summary>
        /// Lets callers pass parameters inline. The cast selects the enumerable overload, so this
        /// method doesn't call itself.
        /// </summary>
        IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths(params ModuleAssemblySearchParameters[] searchParameters) =>
            FindModuleAssemblyPaths((IEnumerable<ModuleAssemblySearchParameters>) searchParameters);
    }
}
