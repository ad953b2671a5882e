using System;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts
{
    /// <summary>Implementation of an alert, that contains a human readable type and a Dictionary containing alert key:value data.</summary>
    public sealed class AlertBasic : AlertBase, IAlert
    {
        public AlertBasic(DateTime dateTime, AlertSource alertSource, string alertType, Dictionary<string, string> details, object icon, object iconHighContrast, string filter = "")
            : base(dateTime, alertSource, alertType, icon, iconHighContrast, filter)
        {
            // Keeps the caller's dictionary itself; later changes to it show in the alert, and
            // null is accepted.
            Details = details;
        }

        public Dictionary<string, string> Details { get; }
    }
}
