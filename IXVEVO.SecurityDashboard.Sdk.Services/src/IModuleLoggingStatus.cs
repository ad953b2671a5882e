using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    /// <summary> Instruct the Host Console to update the provided module's UI to indicate the security features have been locked/unlocked or not.</summary>
    public interface IModuleLoggingStatus
    {
        /// <summary>Updates the module logging status of whether the Logging feature has been locked.</summary>
        /// <param name="sdkIdentifier">Module Guid to describe this module.</param>
        /// <param name="isUnlocked">true: Log offline attacks to threat container only | false: Log all attacks to threat container.</param>
        void UpdateUnlockedStatus(SdkIdentifier sdkIdentifier, bool isUnlocked);

        /// <summary>Updates the module logging status of whether the Logging feature has been enabled.</summary>
        /// <param name="sdkIdentifier">Module Guid to describe this module.</param>
        /// <param name="isEnabled">true: logging in is enabled | false: logging in is disabled.</param>
        void UpdateEnabledStatus(SdkIdentifier sdkIdentifier, bool isEnabled);
    }
}
