/*
 * Defines an in-process message with no payload, identified only by its fixed type identifier, the
 * same value on every instance.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class SettingsMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("3D932113-A7A9-4FE6-8CE5-62454536B93A");

        public Guid TypeId { get; } = MessageTypeId;
        
        public SettingsMessage(){}
    }
}
