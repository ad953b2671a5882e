/*
 * Defines an in-process message that names one module, by its SdkIdentifier, under a fixed type
 * identifier. Receivers can tell which module's alerts it refers to.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class AlertsUpdatedMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("93CB9E96-81C8-4EAA-A411-A301052C277E");

        public Guid TypeId { get; } = MessageTypeId;

        public AlertsUpdatedMessage(SdkIdentifier sdkIdentifier)
        {
            SdkIdentifier = sdkIdentifier;
        }

        public SdkIdentifier SdkIdentifier { get; }
    }
}
