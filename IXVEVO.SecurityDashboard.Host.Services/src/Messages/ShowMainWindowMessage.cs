/*
 * Defines an in-process message with no payload, identified only by its fixed type identifier,
 * shared by every instance.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class ShowMainWindowMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("93F0EE02-2A66-4FA0-A4C9-B107CCDD8FEC");

        public Guid TypeId { get; } = MessageTypeId;
        
        public ShowMainWindowMessage(){}
    }
}
