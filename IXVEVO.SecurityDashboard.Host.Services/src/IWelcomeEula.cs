namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Whether the user has been shown the welcome and license prompt.
	/// </summary>
	public interface IWelcomeEula
	{
		/// <summary>
		/// Whether the prompt was shown before.
		/// </summary>
		bool HasUserBeenPrompted();

		/// <summary>
		/// Records that the prompt was shown.
		/// </summary>
		void SetPromptShown();
	}
}
