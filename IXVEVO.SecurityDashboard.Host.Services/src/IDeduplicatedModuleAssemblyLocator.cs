using System.Collections.Generic;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Finds module assemblies in the registry's folders and the default modules folder, each
	/// module file once.
	/// </summary>
	public interface IDeduplicatedModuleAssemblyLocator
	{
		/// <summary>
		/// Searches every folder and drops searches whose module files were already found.
		/// </summary>
		IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths();
	}
}
