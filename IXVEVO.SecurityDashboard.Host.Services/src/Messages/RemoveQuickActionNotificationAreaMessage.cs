/*
 * Asks for one notification to be removed from the quick-action area. The notification is named by
 * its id together with the owning module's SdkIdentifier.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class RemoveQuickActionNotificationAreaMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("09281B68-5F32-4E48-8600-DFCD4C3231E7");

        public Guid TypeId { get; } = MessageTypeId;

        public SdkIdentifier SdkIdentifier { get; }
        /// <summary>
        /// A plain string that has to match the id of a notification already shown for the same
        /// module.
        /// </summary>
        public string NotificationId { get; }

        public RemoveQuickActionNotificationAreaMessage(SdkIdentifier sdkIdentifier, String notificationId)
        {
            SdkIdentifier = sdkIdentifier;
            NotificationId = notificationId;
        }

    }
}
