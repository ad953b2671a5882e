using System.Collections.Generic;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Creates and loads modules and keeps the loaded ones.
	/// </summary>
	public interface IModuleLoader
	{
		/// <summary>
		/// Creates and loads the modules described, skipping ones already loaded.
		/// </summary>
		/// <param name="moduleInfos">The modules to load.</param>
		void LoadModules(IEnumerable<IModuleInfo> moduleInfos);

		/// <summary>
		/// Gets the modules loaded so far.
		/// </summary>
		IReadOnlyCollection<IModule> GetLoadedModules();
	}
}
