namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// The display name of the suite the dashboard belongs to.
	/// </summary>
	public interface ISuiteDisplayNameProvider
	{
		/// <summary>
		/// The suite's name: the first non-empty name set; null before it. Later names are ignored.
		/// </summary>
		string SuiteDisplayName { get; set; }
	}
}
