/*
 * Tracks the notifications each module currently shows in the notification area and mirrors every
 * change onto the message queue. Entries are keyed by module identifier and, within a module's
 * list, by notification Id. When a state-change message reports a module going Inactive, each of
 * its notifications gets a remove message and its entry is dropped. GetNotifications returns a
 * snapshot of the map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class NotificationAreaProvider : INotificationAreaProvider, IDisposable
    {
        private readonly IMessageQueue _messageQueue;

        /// <summary>
        /// Each list holds at most one notification per Id, because AddOrUpdate removes any match
        /// before adding.
        /// </summary>
        private ConcurrentDictionary<SdkIdentifier, List<Notification>> _activeNotifications;

        private MessageQueueSubscriber _messageQueueSubscriber;

        public NotificationAreaProvider(IMessageQueue messageQueue)
        {
            _messageQueue = messageQueue;
            _activeNotifications = new ConcurrentDictionary<SdkIdentifier, List<Notification>>();

            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                .Subscribe<ModuleStateChangeMessage>(ModuleStateChangeMessage.MessageTypeId,
                    HandleModuleStateChangeMessage);
        }

        public void AddOrUpdate(SdkIdentifier sdkIdentifier, Notification notification)
        {
            if (_activeNotifications.TryGetValue(sdkIdentifier, out var activeNotifications))
            {
                // Removing and then adding moves an updated notification to the end of the list.
                // For example, updating the first of [a, b] gives [b, a'].
                activeNotifications.RemoveAll(x => x.Id == notification.Id);
            }
            else
            {
                _activeNotifications.TryAdd(sdkIdentifier, new List<Notification>());
            }

            _activeNotifications[sdkIdentifier].Add(notification);
            // The update message is published whether the notification was new or replaced.
            _messageQueue.Publish(new AddOrUpdateQuickActionNotificationAreaMessage(sdkIdentifier, notification));
        }

        public void Remove(SdkIdentifier sdkIdentifier, string notificationId)
        {
            if (_activeNotifications.TryGetValue(sdkIdentifier, out var activeNotifications))
            {
                activeNotifications.RemoveAll(x => x.Id == notificationId);
            }

            // The remove message is published even when the module or Id was not tracked.
            _messageQueue.Publish(new RemoveQuickActionNotificationAreaMessage(sdkIdentifier, notificationId));
        }

        public IReadOnlyDictionary<SdkIdentifier, List<Notification>> GetNotifications()
        {
            // The snapshot copies the map, but the lists inside are the same objects the provider
            // keeps changing.
            return _activeNotifications.ToImmutableDictionary();
        }

        public void HandleModuleStateChangeMessage(ModuleStateChangeMessage message)
        {
            if (message != null && message.CurrentState == ModuleState.Inactive && _activeNotifications.ContainsKey(message.SdkIdentifier))
            {
                //Cleanup notifications for the module going to inactive state
                var notifications = _activeNotifications[message.SdkIdentifier];
                foreach (var notification in notifications)
                {
                    _messageQueue.Publish(new RemoveQuickActionNotificationAreaMessage(message.SdkIdentifier, notification.Id));
                }

                _activeNotifications.TryRemove(message.SdkIdentifier, out _);
            }
        }

        public void Dispose()
        {
            _messageQueueSubscriber?.Dispose();
        }
    }
}
