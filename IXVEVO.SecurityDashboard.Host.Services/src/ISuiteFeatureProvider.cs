using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// The suite features that are switched on.
	/// </summary>
	public interface ISuiteFeatureProvider
	{
		/// <summary>
		/// The features switched on.
		/// </summary>
		SuiteFeatureFlags Features { get; }

		/// <summary>
		/// Whether all the given features are on.
		/// </summary>
		bool Contains(SuiteFeatureFlags features);

		/// <summary>
		/// Switches the given features off.
		/// </summary>
		void Disable(SuiteFeatureFlags features);

		/// <summary>
		/// Switches the given features on.
		/// </summary>
		void Enable(SuiteFeatureFlags features);
	}
}
