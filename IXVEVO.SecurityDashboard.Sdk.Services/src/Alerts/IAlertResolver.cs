using System.Collections.Generic;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts
{
    /// <summary>Gives the Host Console the alerts of every module and tracks which ones were read.</summary>
    public interface IAlertResolver
    {
        /// <summary>Gets the alerts of every module, by module.</summary>
        IReadOnlyDictionary<SdkIdentifier, IEnumerable<IAlert>> GetAllAlerts();

        /// <summary>Counts the alerts created after the user last viewed the alerts.</summary>
        int GetTotalUnreadAlerts();

        /// <summary>Records now as the time the user last viewed the alerts.</summary>
        void SetLastViewedTime();
    }
}
