/*
 * Holds the latest alert collection for each module in memory, together with a per-module
 * last-updated time. A "last viewed" time is persisted as a QWord registry value under the user
 * Neo key. UpdateAlerts and ClearAlerts replace or drop a module's alerts and publish
 * AlertsUpdatedMessage. The unread count compares each alert's time with the persisted last-viewed
 * time, and marking all read stores the current UTC time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using Microsoft.Win32;

namespace IXVEVO.SecurityDashboard.Host.Services.Alerts
{
    public sealed class AlertService : IAlertService, IAlertResolver
    {
        private const string AlertsLastViewedRegistryName = "AlertsLastViewed";
        private static string NeoRegistryKeyPath => KeyPathValidation.ToString(UserKeyPath.Neo);
        private readonly IMessageQueue _messageQueue;
        private readonly IRegistryServiceLocal _registryServiceLocal;
        private readonly IHostLogger _hostLogger;
        private readonly ConcurrentDictionary<SdkIdentifier, IEnumerable<IAlert>> _moduleAlerts = new();
        /// <summary>
        /// Only modules that have passed through UpdateAlerts get an entry, and SetLastViewedTime
        /// advances only those existing entries.
        /// </summary>
        private readonly ConcurrentDictionary<SdkIdentifier, DateTime> _lastUpdated = new();

        public AlertService(IMessageQueue messageQueue, IRegistryServiceLocal registryServiceLocal, IHostLogger hostLogger)
        {
            _messageQueue = messageQueue;
            _registryServiceLocal = registryServiceLocal;
            _hostLogger = hostLogger;
        }

        public void SetLastViewedTime()
        {
            DateTime utcNow = DateTime.UtcNow;
            // ToBinary keeps the DateTime kind in the stored long, and GetLastViewedTime reverses
            // it with FromBinary.
            _registryServiceLocal.SetValue(NeoRegistryKeyPath, AlertsLastViewedRegistryName, utcNow.ToBinary(), RegistryValueKind.QWord);
            // When user clicks "Mark all read", we also want to update the lastUpdatedTime for all the modules so that new Alerts can be logged for them.
            foreach ((SdkIdentifier sdkIdentifier, _) in _lastUpdated.ToArray())
            {
                _lastUpdated[sdkIdentifier] = utcNow;
            }
        }

        /// <summary>
        /// Falls back to DateTime.MinValue if nothing is stored, the read throws, or the long is
        /// not a valid binary DateTime. In that case every alert dated after MinValue counts as
        /// unread.
        /// </summary>
        private DateTime GetLastViewedTime()
        {
            long lastViewedValue = DateTime.MinValue.ToBinary();
            var lastViewedDateTime = DateTime.MinValue;
            try
            {
                lastViewedValue = (long)_registryServiceLocal.GetValue(NeoRegistryKeyPath, AlertsLastViewedRegistryName, DateTime.MinValue.ToBinary());
            }
            catch (Exception e)
            {
                _hostLogger.Debug(e, "Exception thrown while retrieving Last Viewed DateTime in AlertService - setting to default value: {MinValue}", DateTime.MinValue);
            }

            try
            {
                lastViewedDateTime = DateTime.FromBinary(lastViewedValue);
            }
            catch (ArgumentException e)
            {
                _hostLogger.Debug("Exception thrown while parsing Last Viewed DateTime in AlertService: {e}", e);
            }

            return lastViewedDateTime;
        }

        public void UpdateAlerts(SdkIdentifier sdkIdentifier, IEnumerable<IAlert> alerts)
        {
            _moduleAlerts[sdkIdentifier] = alerts;
            // A module's first update seeds its entry from the persisted last-viewed time; the
            // entry is then overwritten with the current time after publishing.
            if (!_lastUpdated.TryGetValue(sdkIdentifier, out _))
            {
                _lastUpdated[sdkIdentifier] = GetLastViewedTime();
            }

            _messageQueue.Publish(new AlertsUpdatedMessage(sdkIdentifier));
            _lastUpdated[sdkIdentifier] = DateTime.UtcNow;
        }

        public void ClearAlerts(SdkIdentifier sdkIdentifier)
        {
            // For an unknown module this only logs, and no message is published.
            if (!_moduleAlerts.TryRemove(sdkIdentifier, out _))
            {
                _hostLogger.Debug($"The dictionary for module's alerts does not contain specified key : {sdkIdentifier}");
                return;
            }

            _messageQueue.Publish(new AlertsUpdatedMessage(sdkIdentifier));
        }

        public IEnumerable<IAlert> GetAlerts(SdkIdentifier sdkIdentifier)
        {
            // GetOrAdd stores the empty list, so querying an unknown module creates an entry that
            // then appears in GetAllAlerts.
            return _moduleAlerts.GetOrAdd(sdkIdentifier, new List<IAlert>());
        }

        public IReadOnlyDictionary<SdkIdentifier, IEnumerable<IAlert>> GetAllAlerts()
        {
            // The snapshot ignores later updates, but its values are the same alert enumerables
            // the service holds.
            return _moduleAlerts.ToImmutableDictionary();
        }

        public int GetTotalUnreadAlerts()
        {
            // GetLastViewedTime runs inside the predicate, so the registry is read once per alert.
            // Only alerts strictly newer than that time count.
            return _moduleAlerts.SelectMany(x => x.Value)
                .Where(alert => alert.DateTime > GetLastViewedTime()).Count();
        }
    }
}
