using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
	/// <summary>
	/// Hands log bundles to the upload agent and reports the outcome.
	/// </summary>
	public interface IAgentUpload
	{
		/// <summary>
		/// Requests the upload of each bundle and waits until the agent has answered for all of
		/// them; the outcome is published as an <see cref="AgentUploadFinishedMessage"/>.
		/// </summary>
		/// <param name="bundles">The bundles to upload; answered ones are removed from the list.</param>
		Task UploadLogs(List<LogBundle> bundles);
	}
}
