using System;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts
{
    /// <summary>Object describing the origin of an alert.</summary>
    public class AlertSource
    {
        /// <summary>Icon representing the source of the alert.</summary>
        public object Icon { get; }

        /// <summary>Human readable string describing the source of the alert.</summary>
        public string DisplayText { get; }
        
        /// <summary>
        /// Both values are stored as given, with no null checks.
        /// </summary>
        public AlertSource(object icon, string displayText)
        {
            this.Icon        = icon;
            this.DisplayText = displayText;
        }
    }
}
