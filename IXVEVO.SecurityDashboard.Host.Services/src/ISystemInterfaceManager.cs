using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Sends requests to the elevated system interface process, starting it and connecting to it
	/// first when needed.
	/// </summary>
	public interface ISystemInterfaceManager
	{
		/// <summary>
		/// Sends a request to the elevated process and waits for its response.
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
