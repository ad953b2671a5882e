using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using static System.StringComparison;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	public sealed class DeduplicatedModuleAssemblyLocator : IDeduplicatedModuleAssemblyLocator
	{
		// This imposes on us the assumption that each module will be found in a member of a defined parallel set of
		//  'ModuleAssemblyPaths' from each of the 'IModuleAssemblySearchResults'
		public DeduplicatedModuleAssemblyLocator(
			ILogger logger,
			IModuleAssemblyLocator assemblyLocator,
			ICustomModuleAssemblyLocator customModuleAssemblyLocator)
		{
			_logger = logger;
			_assemblyLocator = assemblyLocator;
			_customModuleAssemblyLocator = customModuleAssemblyLocator;
		}

		/// <summary>
		/// Registry folders are searched before the default "modules" folder next to the host
		/// assembly. When names clash, the earlier search is kept and the later one is dropped.
		/// </summary>
		public IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths()
		{
			var custom = _customModuleAssemblyLocator.FindModuleAssemblyPaths();
			var explicitModules = _assemblyLocator.FindModuleAssemblyPaths(
				new ModuleAssemblySearchParameters(
					ModuleAssemblyRootSearchDirectory.AssemblyLocation,
					"modules"));
			var searches = custom.Concat(explicitModules);

			var foundFileNames = new List<string>();
			var deduplicated = new List<IModuleAssemblySearchResults>();
			foreach (var search in searches)
			{
				// This keeps the file name with its leading directory separator, so
				// "/m/a/x.honeycomb.dll" gives "/x.honeycomb.dll". Duplicates are found by file
				// name, compared case-sensitively.
				var fileNames = search.ModuleAssemblyPaths.Select(
					x =>
					{
						var end = x.Length;
						var start = x.LastIndexOf(Path.DirectorySeparatorChar);
						var count = end - start;
						return x.Substring(start, count);
					});

				// If there is already a match in the previous searches, then don't add it to our list of locations to
				//  deduplicate.
				if (foundFileNames.Intersect(fileNames).Any())
				{
					var ignoredDlls = search.ModuleAssemblyPaths.Where(x => x.EndsWith(".dll", InvariantCultureIgnoreCase));
					_logger.Warning($"Ignoring the following duplicate module dlls - {string.Join(", ", ignoredDlls)}");
					continue;
				}

				foundFileNames.AddRange(fileNames);
				deduplicated.Add(search);
			}

			return deduplicated;
		}

		private readonly ILogger                        _logger;
		private readonly IModuleAssemblyLocator         _assemblyLocator;
		private readonly ICustomModuleAssemblyLocator   _customModuleAssemblyLocator;
	}
}
