using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts
{
    /// <summary>An alert that a module reports to the Host Console.</summary>
    public interface IAlert
    {
        /// <summary>An object describing the source of the alert.</summary>
        AlertSource Source { get; }

        /// <summary>The icon to be displayed for the alert type.</summary>
        object Icon { get; }

        /// <summary>The human readable string describing the alert type.</summary>
        string Type { get; }

        /// <summary>The date and time the alert was created.</summary>
        DateTime DateTime { get; }

        /// <summary>The filter the alert is listed under; empty when it has none.</summary>
        string Filter { get; }
    }
}
