/*
 * Defines an in-process message with no payload and a fixed type identifier. Guid.Parse ignores
 * letter case, so the lowercase text parses like any other.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class AlertsViewedMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("cce7dc96-a6f7-4286-b9c3-9f695a388f00");
        
        public Guid TypeId { get; } = MessageTypeId;
        
        public AlertsViewedMessage(){}
    }
}
