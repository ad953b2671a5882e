using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    /// <summary> Instruct the Host Console to updateUX the provided module's UI to indicate the security features are healthy.</summary>
    public interface IModuleUpdateHealth
    {
        /// <summary> Update the provided module's UI to indicate the security features are healthy.</summary>
        /// <param name="sdkIdentifier">SDK Guid to describe this module.</param>
        /// <param name="appHealth">appHealth flag to  indicate whether all the important security features are enabled.</param>
        void UpdateHealth(SdkIdentifier sdkIdentifier, ApplicationHealth appHealth);

        /// <summary> Updates the module status text </summary>
        /// <param name="sdkIdentifier">SDK Guid to describe this module.</param>
        /// <param name="statusText">status text which is displayed in UI</param>
        void UpdateModuleStatusText(SdkIdentifier sdkIdentifier, string statusText);
                
        /// <summary> Updates the module message </summary>
        /// <param name="sdkIdentifier">SDK Guid to describe this module.</param>
        /// <param name="message">main message</param>
        /// <param name="helpInfo">help information which appears on mouseover</param>
        /// <param name="showColorBar">whether to the colored bar on the left</param>
        void UpdateModuleMessage(SdkIdentifier sdkIdentifier, string message, string helpInfo = "", bool showColorBar = true);

    }
}
