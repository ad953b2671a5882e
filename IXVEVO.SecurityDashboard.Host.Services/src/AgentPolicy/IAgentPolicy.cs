namespace IXVEVO.SecurityDashboard.Host.Services.AgentPolicy
{
	/// <summary>
	/// The administrator's policies for what the dashboard may show.
	/// </summary>
	public interface IAgentPolicy
	{
		/// <summary>
		/// Whether the console window may be shown.
		/// </summary>
		bool ShouldShowConsoleWindow();

		/// <summary>
		/// Whether the alerts page may be shown.
		/// </summary>
		bool ShouldShowAlerts();
	}
}
