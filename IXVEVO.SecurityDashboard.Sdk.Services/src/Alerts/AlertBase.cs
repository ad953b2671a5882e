using System;
using System.Windows;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts
{
    /// <summary>The base class for an alert with helpers to determine certain fields.</summary>
    public abstract class AlertBase : IAlert
    {
        /// <summary>The base constructor for an alert.</summary>
        /// <param name="dateTime">DateTime that the alert was made.</param>
        /// <param name="alertSource">Object describing the Origin of this Alert</param>
        /// <param name="alertType">The human readable type of the alert.</param>
        /// <param name="icon">The icon that represents the alert type.</param>
        /// <param name="iconHighContrast">The high contrast icon that represents the alert type.</param>
        protected AlertBase(DateTime dateTime, AlertSource alertSource, string alertType, object icon, object iconHighContrast, string filter = "")
        {
            DateTime = dateTime;
            Source = alertSource;
            Type = alertType;
            _icon = icon;
            _highContrastIcon = iconHighContrast;
            Filter = filter;
        }

        /// <summary>An object describing the source of the alert.</summary>
        public AlertSource Source { get; }

        /// <summary>The icon to be displayed for the alert type.</summary>
        public object Icon
        {
            // Chosen on every read, so switching the Windows high-contrast setting changes the
            // icon without recreating the alert.
            get => GetTypeIcon();
        }


        /// <summary>The human readable string describing the alert type.</summary>
        public string Type { get; }

        /// <summary>The date and time the alert was created.</summary>
        public DateTime DateTime { get; }


        /// <summary>
        /// Empty string unless the constructor is given one.
        /// </summary>
        public string Filter { get; }


        /// <summary>Returns the icon for the alert.</summary>
        /// <returns></returns>
        private object GetTypeIcon()
        {
            return SystemParameters.HighContrast ? _highContrastIcon : _icon;
        }
        /// <summary>
        /// The constructor always overwrites these, so a null icon argument stays null rather than
        /// an empty string.
        /// </summary>
        protected object _icon = string.Empty;
        protected object _highContrastIcon = string.Empty;
    }
}
