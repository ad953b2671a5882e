using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// The connection to the elevated system interface process.
	/// </summary>
	public interface IConnection
	{
		/// <summary>
		/// Whether the process runs and its pipe is connected.
		/// </summary>
		bool IsConnected();

		/// <summary>
		/// Starts the process when it does not run and connects to its pipe.
		/// </summary>
		/// <returns>Whether the connection is up afterwards.</returns>
		Task<bool> ConnectAsync();
	}
}
