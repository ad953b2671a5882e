/*
 * Creates modules through the module factory, calls Load on each, and keeps the ones that load,
 * skipping any Id already held. LoadModules can be called repeatedly, GetLoadedModules hands out a
 * snapshot, and Dispose unloads every held module in load order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Implementation of <see cref="IModuleLoader"/>.
	/// </summary>
	public sealed class ModuleLoader : IModuleLoader, IDisposable
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ModuleLoader(IHostLogger hostLogger, IModuleFactory moduleFactory)
		{
			_hostLogger = hostLogger;
			_moduleFactory = moduleFactory;
		}

		/// <summary>
		/// Loads the <see cref="IModule"/> instances.
		/// </summary>
		/// <param name="moduleInfos">The enumerable collection of <see cref="IModuleInfo"/> instances.</param>
		public void LoadModules(IEnumerable<IModuleInfo> moduleInfos)
		{
			// A null argument is treated as an empty sequence.
			foreach (var moduleInfo in moduleInfos ?? Array.Empty<IModuleInfo>())
			{
				// Only modules that loaded are in the list. So an Id that failed before is tried
				// again, while a repeated Id later in the same batch is skipped.
				if (_modules.Any(x => x.SdkIdentifier.Id == moduleInfo.SdkIdentifier.Id))
				{
					_hostLogger.Debug("Already loaded module {@SdkIdentifier} v{Version}",
									  moduleInfo.SdkIdentifier,
									  moduleInfo.Version);
					continue;
				}

				IModule module;
				try
				{
					_hostLogger.Debug("Creating module {@SdkIdentifier} v{Version}",
									  moduleInfo.SdkIdentifier,
									  moduleInfo.Version);

					module = _moduleFactory.CreateModule(moduleInfo);
				}
				catch (Exception)
				{
					// The exception is not passed to the logger here, so only the identifier is
					// recorded.
					_hostLogger.Error("Unable to Create Module {@SdkIdentifier}", moduleInfo.SdkIdentifier);
					continue;
				}

				try
				{
					_hostLogger.Debug("Loading module {@SdkIdentifier} v{Version}",
									  moduleInfo.SdkIdentifier,
									  moduleInfo.Version);
					module.Load();
					// The module is added only after Load returns, so a module whose Load throws
					// is neither kept nor unloaded later.
					_modules.Add(module);
				}
				catch (Exception exception)
				{
					_hostLogger.Error(exception, "Unable to Load Module {@SdkIdentifier}", moduleInfo.SdkIdentifier);
				}
			}
		}

		/// <summary>
		/// Gets the loaded <see cref="IModule"/> instances.
		/// </summary>
		/// <returns>The read-only collection of <see cref="IModule"/> instances that were loaded.</returns>
		public IReadOnlyCollection<IModule> GetLoadedModules() => _modules.ToImmutableList();

		/// <inheritdoc />
		public void Dispose()
		{
			foreach (var module in _modules)
			{
				_hostLogger.Debug("Unloading module {@SdkIdentifier}", module.SdkIdentifier);
				module.Unload();
			}

			// Clearing makes a second Dispose call do nothing.
			_modules.Clear();
		}

		/// <summary>
		/// GetLoadedModules copies this list on each call, so callers never see later additions or
		/// the clear in Dispose.
		/// </summary>
		private readonly IList<IModule> _modules = new List<IModule>();
		private readonly IHostLogger _hostLogger;
		private readonly IModuleFactory _moduleFactory;
	}
}
