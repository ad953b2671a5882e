using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services.LogCollection
{
	/// <summary>
	/// Collects, deletes and clears log bundles through the elevated process.
	/// </summary>
	public interface ILogCollection
	{
		/// <summary>
		/// Collects the logs into bundles.
		/// </summary>
		/// <returns>The locations of the bundles.</returns>
		Task<IList<string>> CollectLogBundles();

		/// <summary>
		/// Deletes the given bundles.
		/// </summary>
		/// <param name="logBundles">The locations of the bundles.</param>
		Task DeleteLogBundles(IList<string> logBundles);

		/// <summary>
		/// Clears the log files.
		/// </summary>
		Task ClearLogFiles();
	}
}
