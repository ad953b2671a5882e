using System.Collections.Generic;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Finds module assemblies in the folders listed in the registry.
	/// </summary>
	public interface ICustomModuleAssemblyLocator
	{
		/// <summary>
		/// Searches each listed folder for module assemblies.
		/// </summary>
		IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths();
	}
}
