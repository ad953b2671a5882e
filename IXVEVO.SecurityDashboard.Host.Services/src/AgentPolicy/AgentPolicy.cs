using System;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentPolicy
{
	/// <summary>
	/// Reads the policies from DWORD values under the policies key: a value of 0 hides the console
	/// window or the alerts page; anything else, or no value, shows it.
	/// </summary>
	public sealed class AgentPolicy : IAgentPolicy
	{
		private const string ShowConsoleWindowValueName = "ShowConsoleWindow";
		private const string ShowAlertsValueName = "ShowAlerts";

		private readonly IRegistryServiceLocal _registryServiceLocal;
		private readonly IHostLogger _hostLogger;

		/// <summary>
		/// Constructor.
		/// </summary>
		public AgentPolicy(IRegistryServiceLocal registryServiceLocal, IHostLogger hostLogger)
		{
			_registryServiceLocal = registryServiceLocal;
			_hostLogger = hostLogger;
		}

		/// <inheritdoc />
		public bool ShouldShowConsoleWindow() => IsAllowed(ShowConsoleWindowValueName);

		/// <inheritdoc />
		public bool ShouldShowAlerts() => IsAllowed(ShowAlertsValueName);

		private bool IsAllowed(string valueName)
		{
			try
			{
				var value = _registryServiceLocal.GetValue(KeyPathValidation.ToString(KeyPath.PoliciesPath), valueName, 1);
				return value == null || Convert.ToInt64(value) != 0;
			}
			catch (Exception exception)
			{
				_hostLogger.Warning(exception, "Unable to read policy {ValueName} - allowing by default", valueName);
				return true;
			}
		}
	}
}
