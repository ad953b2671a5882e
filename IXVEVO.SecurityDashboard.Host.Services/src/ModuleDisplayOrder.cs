/*
 * Orders the loaded modules by their preferred display rank and reports a module's position in
 * that order. The order is a snapshot that changes only when RefreshModuleOrderList is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	public class ModuleDisplayOrder : IModuleDisplayOrder
	{
		public ModuleDisplayOrder(IModuleLoader moduleLoader)
		{
			_moduleLoader = moduleLoader;
		}

		public void RefreshModuleOrderList()
		{
			// Modules without a preferred rank get uint.MaxValue and sort last, and ties are
			// broken by Id. For example, ranks 5, none and 2 give positions 0 for 2, 1 for 5 and 2
			// for none.
			_orderedModules = _moduleLoader.GetLoadedModules()
				.Select(x => new OrderedModule
				{
					Module = x,
					Rank = x is IHavePreferredDisplayRank y ? y.PreferredDisplayRank : uint.MaxValue
				})
				.OrderBy(x => x.Rank)
				.ThenBy(x => x.Module.SdkIdentifier.Id)
				.ToList();
		}

		public uint GetDisplayOrderRank(SdkIdentifier sdkId)
		{
			try
			{
				var first = _orderedModules.First(x => x.Module?.SdkIdentifier.Id == sdkId.Id);
				return (uint)_orderedModules.IndexOf(first);
			}
			catch (InvalidOperationException)
			{
				// First throws when no module matches, including before any refresh, while the
				// list is still empty.
				return 0xFFFFFFFF;
			}
		}

		private struct OrderedModule
		{
			public IModule Module { get; set; }
			public uint Rank { get; set; }
		}

		private readonly IModuleLoader _moduleLoader;
		private IList<OrderedModule> _orderedModules = new List<OrderedModule>();
	}
}
