/*
 * Records and reads whether the welcome EULA prompt has been shown, as a value under the user's
 * SupportAssistantKey through the local registry service. A stored "1" means shown, while any
 * other value, a missing value or a read error means not shown. Both methods catch every exception
 * and only log a warning.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using Microsoft.Win32;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class WelcomeEula : IWelcomeEula
    {
        private const string WelcomeEulaPromptShown = "1";
        /// <summary>
        /// The registry value is named after the constant's identifier, not its content, so the
        /// value WelcomeEulaPromptShown holds "1".
        /// </summary>
        private static string WelcomeEulaPromptShownRegistryValueName => nameof(WelcomeEulaPromptShown);

        private readonly IHostLogger _hostLogger;
        private readonly IRegistryServiceLocal _registryServiceLocal;

        public WelcomeEula(IHostLogger hostLogger, IRegistryServiceLocal registryServiceLocal)
        {
            _hostLogger = hostLogger;
            _registryServiceLocal = registryServiceLocal;
        }

        public bool HasUserBeenPrompted()
        {
            try
            {
                // string.Empty is the fallback passed to GetValue, and it never equals "1", so a
                // missing value counts as not prompted.
                return _registryServiceLocal.GetValue(
                        KeyPathValidation.ToString(UserKeyPath.SupportAssistantKey),
                        WelcomeEulaPromptShownRegistryValueName,
                        string.Empty)
                    .ToString() == WelcomeEulaPromptShown;
            }
            catch (Exception)
            {
                _hostLogger.Warning("Unable to get {RegValue} setting - using the default value of ({Default})",
                    WelcomeEulaPromptShownRegistryValueName,
                    false);
            }

            return false;
        }
 
        public void SetPromptShown()
        {
            try
            {
                _registryServiceLocal.SetValue(
                    KeyPathValidation.ToString(UserKeyPath.SupportAssistantKey),
                    WelcomeEulaPromptShownRegistryValueName,
                    WelcomeEulaPromptShown,
                    RegistryValueKind.Unknown);
            }
            catch (Exception)
            {
                // The failure is swallowed, so HasUserBeenPrompted keeps returning false and the
                // prompt may be shown again.
                _hostLogger.Warning("Unable to set {RegValue} setting", WelcomeEulaPromptShownRegistryValueName);
            }
        }
    }
}
