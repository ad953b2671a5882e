using System.Collections.Generic;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services.AppHealth
{
    /// <summary>Gives the health that each active module reports.</summary>
    public interface IModuleHealthController
    {
        /// <summary>Gets the health of every loaded module that reports one and is active.</summary>
        IReadOnlyDictionary<SdkIdentifier, ApplicationHealth> GetModulesHealth();
    }
}
