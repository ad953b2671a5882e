/*
 * Pairs a module's SdkIdentifier with a Notification under a fixed type identifier, forming the
 * add-or-update request for the quick-action notification area.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public class AddOrUpdateQuickActionNotificationAreaMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("ADF45D04-B674-48D7-89AF-042CC5530AAD");

        public Guid TypeId { get; } = MessageTypeId;
        
        public SdkIdentifier SdkIdentifier { get; }
        
        /// <summary>
        /// Unlike the identifier, this has a public setter, so the notification can be replaced
        /// after the message is built.
        /// </summary>
        public Notification Notification { get; set; }

        public AddOrUpdateQuickActionNotificationAreaMessage(SdkIdentifier sdkIdentifier, Notification notification)
        {
            SdkIdentifier = sdkIdentifier;
            Notification = notification;
        }
    }

}
