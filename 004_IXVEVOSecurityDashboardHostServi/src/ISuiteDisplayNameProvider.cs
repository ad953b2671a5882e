namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// The display name of the suite the dashboard belongs to.
	/// </summary>
	public interface ISuiteDisplayNameProvider
	{
		/// <summary>
		/// The suite's name, or null when none is set; only the first non-empty name is kept.
		/// </summary>
		string SuiteDisplayName { get; set; }
	}
}
