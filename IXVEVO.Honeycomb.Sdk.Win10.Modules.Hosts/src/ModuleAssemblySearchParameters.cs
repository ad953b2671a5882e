using System;
using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    /// <summary>
    /// Where to search for module assemblies: a folder relative to a root, searched with its subfolders.
    /// </summary>
    [PublicAPI]
    public sealed class ModuleAssemblySearchParameters
    {
        /// <summary>The file name pattern of module assemblies.</summary>
        public const string DefaultSearchPattern = "*.honeycomb.dll";

        /// <summary>Creates search parameters.</summary>
        /// <param name="rootSearchDirectory">The root the folder is relative to.</param>
        /// <param name="relativePath">The folder, relative to the root; empty for the root itself.</param>
        /// <param name="searchPattern">The file name pattern to search for.</param>
        public ModuleAssemblySearchParameters(ModuleAssemblyRootSearchDirectory rootSearchDirectory, string relativePath, string searchPattern = DefaultSearchPattern)
        {
            RootSearchDirectory = rootSearchDirectory;
            RelativePath = relativePath ?? throw new ArgumentNullException(nameof(relativePath));
            SearchPattern = searchPattern ?? throw new ArgumentNullException(nameof(searchPattern));
        }

        /// <summary>The root the folder is relative to.</summary>
        public ModuleAssemblyRootSearchDirectory RootSearchDirectory { get; }

        /// <summary>The folder, relative to the root.</summary>
        public string RelativePath { get; }

        /// <summary>The file name pattern to search for.</summary>
        public string SearchPattern { get; }
    }
}
