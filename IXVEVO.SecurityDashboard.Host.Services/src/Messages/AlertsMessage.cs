/*
 * Defines an in-process message with no payload, recognised only by its fixed type identifier, the
 * same value on every instance.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class AlertsMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("F8C06981-6232-446F-AD60-66CA38F43702");

        public Guid TypeId { get; } = MessageTypeId;
        
        public AlertsMessage(){}
    }
}
