using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    /// <summary> Instruct the Host Console to update the provided module's state.</summary>
    public interface IModuleUpdateState
    {
        /// <summary> Update the provided module's state.</summary>
        /// <param name="sdkIdentifier">SDK Guid to describe this module.</param>
        /// <param name="moduleState">module state to indicate whether module is present, not prsent or uninstalled.</param>
        void UpdateState(SdkIdentifier sdkIdentifier, ModuleState moduleState);
    }
}
