using System.Management;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
	/// <summary>
	/// Creates watchers for changes of registry values.
	/// </summary>
	public interface IRegistryWatcherFactory
	{
		/// <summary>
		/// Creates a watcher that reports changes of one value.
		/// </summary>
		/// <param name="keyName">The full key name, starting with its hive.</param>
		/// <param name="valueName">The value to watch.</param>
		ManagementEventWatcher CreateWatcher(string keyName, string valueName);
	}
}
