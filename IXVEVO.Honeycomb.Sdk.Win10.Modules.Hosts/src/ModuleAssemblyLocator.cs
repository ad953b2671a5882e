/*
 * Turns each search parameter into an absolute folder, lists the files under it that match its
 * pattern, and returns one result per parameter in input order. The root folder comes from
 * GetRoot, and the relative path is joined onto it. All folders are searched when
 * FindModuleAssemblyPaths is called, and the results are collected into a list before it returns.
 * A folder that does not exist still gives a result, with no paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    /// <summary>
    /// Locates Honeycomb Module Assemblies in folders relative to a known root.
    /// </summary>
    [PublicAPI]
    public sealed class ModuleAssemblyLocator : IModuleAssemblyLocator
    {
        private readonly IHostLogger _hostLogger;

        /// <summary>Creates a locator.</summary>
        /// <param name="hostLogger">The logger.</param>
        public ModuleAssemblyLocator(IHostLogger hostLogger)
        {
            _hostLogger = hostLogger ?? throw new ArgumentNullException(nameof(hostLogger));
        }

        /// <summary>
        /// Gives one result per search parameter, in order: every file under the folder it names, subfolders
        /// included, that matches its pattern. A missing folder gives a result with no paths.
        /// </summary>
        public IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths(IEnumerable<ModuleAssemblySearchParameters> searchParameters)
        {
            if (searchParameters == null)
            {
                throw new ArgumentNullException(nameof(searchParameters));
            }

            var results = new List<IModuleAssemblySearchResults>();
            foreach (var parameters in searchParameters)
            {
                // When RelativePath is empty the root itself is used, and GetFullPath resolves "."
                // and ".." segments. For example, root C:\App with "..\Mods" gives C:\Mods.
                // Path.Combine returns a rooted RelativePath unchanged, so the root is then
                // ignored.
                var directory = Path.GetFullPath(Path.Combine(GetRoot(parameters.RootSearchDirectory), parameters.RelativePath));
                // Starting from an empty array means a missing folder still yields one result, so
                // results stay aligned one to one with the parameters.
                var paths = ImmutableArray<string>.Empty;
                if (Directory.Exists(directory))
                {
                    // AllDirectories includes every subfolder. Because the folder is absolute, the
                    // returned paths are full paths.
                    paths = Directory.GetFiles(directory, parameters.SearchPattern, SearchOption.AllDirectories).ToImmutableArray();
                    _hostLogger.Debug("Found {Count} module assemblies under {Path}", paths.Length, directory);
                }
                else
                {
                    _hostLogger.Debug("Module assembly folder {Path} does not exist", directory);
                }

                // The stored folder is the resolved absolute folder, not the relative path that
                // was passed in.
                results.Add(new ModuleAssemblySearchResults(directory, parameters.SearchPattern, paths));
            }

            return results;
        }

        /// <summary>
        /// Maps the enum to a folder path. Any value other than AssemblyLocation throws, so adding
        /// a member needs a case here.
        /// </summary>
        private static string GetRoot(ModuleAssemblyRootSearchDirectory rootSearchDirectory)
        {
            switch (rootSearchDirectory)
            {
                case ModuleAssemblyRootSearchDirectory.AssemblyLocation:
                    // Without an entry assembly (e.g. when hosted natively) the application's base folder stands in.
                    var location = Assembly.GetEntryAssembly()?.Location;
                    // For a non-empty location, the root is the folder that contains the entry
                    // assembly file, not the file itself.
                    return string.IsNullOrEmpty(location) ? AppContext.BaseDirectory : Path.GetDirectoryName(location);
                default:
                    throw new ArgumentOutOfRangeException(nameof(rootSearchDirectory), rootSearchDirectory, "Unknown module assembly root search directory");
            }
        }

        /// <summary>
        /// Read-only holder; its values are fixed at construction.
        /// </summary>
        private sealed class ModuleAssemblySearchResults : IModuleAssemblySearchResults
        {
            public ModuleAssemblySearchResults(string moduleAssemblyRootSearchDirectory, string searchPattern, IReadOnlyCollection<string> moduleAssemblyPaths)
            {
                ModuleAssemblyRootSearchDirectory = moduleAssemblyRootSearchDirectory;
                SearchPattern = searchPattern;
                ModuleAssemblyPaths = moduleAssemblyPaths;
            }

            public string ModuleAssemblyRootSearchDirectory { get; }

            public string SearchPattern { get; }

            public IReadOnlyCollection<string> ModuleAssemblyPaths { get; }
        }
    }
}
