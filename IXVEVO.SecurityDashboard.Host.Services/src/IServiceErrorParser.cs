using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Turns a service exception into a readable message.
	/// </summary>
	public interface IServiceErrorParser
	{
		/// <summary>
		/// Gets the message for the exception's error code.
		/// </summary>
		/// <param name="exception">The exception thrown by a host service.</param>
		string GetErrorString(HostServiceException exception);
	}
}
