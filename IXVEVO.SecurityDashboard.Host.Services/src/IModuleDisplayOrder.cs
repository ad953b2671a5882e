using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Orders the loaded modules for display.
	/// </summary>
	public interface IModuleDisplayOrder
	{
		/// <summary>
		/// Rebuilds the order from the modules loaded now.
		/// </summary>
		void RefreshModuleOrderList();

		/// <summary>
		/// Gets a module's position in the order; 0xFFFFFFFF when it is not in it.
		/// </summary>
		/// <param name="sdkId">The module's identifier.</param>
		uint GetDisplayOrderRank(SdkIdentifier sdkId);
	}
}
