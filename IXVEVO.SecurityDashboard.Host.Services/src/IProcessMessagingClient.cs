using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// The host's end of the named pipe to the elevated process.
	/// </summary>
	public interface IProcessMessagingClient
	{
		/// <summary>
		/// Whether a client is connected to the pipe.
		/// </summary>
		bool IsConnected { get; }

		/// <summary>
		/// Opens the pipe for the process with the given id and waits for it to connect.
		/// </summary>
		/// <param name="pid">The id of the elevated process.</param>
		Task WaitForConnectionAsync(int pid);

		/// <summary>
		/// Sends a request over the pipe and receives its response.
		/// </summary>
		/// <typeparam name="TRequest">The request message type.</typeparam>
		/// <typeparam name="TResponse">The response message type.</typeparam>
		/// <param name="request">The request to send.</param>
		/// <returns>The response correlated with the request.</returns>
		Task<TResponse> SendMessageAsync<TRequest, TResponse>(TRequest request)
			where TRequest : ICorrelatedMessage
			where TResponse : ICorrelatedMessage;
	}
}
