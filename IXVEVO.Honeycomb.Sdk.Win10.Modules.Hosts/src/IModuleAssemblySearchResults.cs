using System.Collections.Generic;
using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    /// <summary>
    /// The module assemblies found under one folder.
    /// </summary>
    [PublicAPI]
    public interface IModuleAssemblySearchResults
    {
        /// <summary>The folder that was searched.</summary>
        string ModuleAssemblyRootSearchDirectory { get; }

        /// <summary>The file name pattern that was searched for.</summary>
        string SearchPattern { get; }

        /// <summary>The full paths of the module assemblies found.</summary>
        IReadOnlyCollection<string> ModuleAssemblyPaths { get; }
    }
}
