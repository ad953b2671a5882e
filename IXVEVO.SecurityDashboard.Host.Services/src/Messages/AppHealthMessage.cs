/*
 * Defines an in-process message with no payload, identified only by its fixed type identifier, the
 * same value on every instance.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class AppHealthMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("C1908485-11C5-4632-9414-6C0DD74F4D47");

        public Guid TypeId { get; } = MessageTypeId;
        
        public AppHealthMessage(){}
    }
}
