using System.Collections.Generic;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts
{
    /// <summary>Service that lets a module publish its alerts to the Host Console.</summary>
    public interface IAlertService
    {
        /// <summary>Replaces the alerts of a module.</summary>
        /// <param name="sdkIdentifier">SDK identifier of the module.</param>
        /// <param name="alerts">The module's current alerts.</param>
        void UpdateAlerts(SdkIdentifier sdkIdentifier, IEnumerable<IAlert> alerts);

        /// <summary>Removes every alert of a module.</summary>
        /// <param name="sdkIdentifier">SDK identifier of the module.</param>
        void ClearAlerts(SdkIdentifier sdkIdentifier);

        /// <summary>Gets the alerts of a module; an empty list when it has none.</summary>
        /// <param name="sdkIdentifier">SDK identifier of the module.</param>
        IEnumerable<IAlert> GetAlerts(SdkIdentifier sdkIdentifier);
    }
}
