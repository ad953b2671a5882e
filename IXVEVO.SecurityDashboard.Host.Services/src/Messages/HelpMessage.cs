/*
 * Defines an in-process message with no payload, identified only by its fixed type identifier, the
 * same value on every instance.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class HelpMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("F177BB1C-7A5D-44D9-8DF0-9DB391B08412");

        public Guid TypeId { get; } = MessageTypeId;
        
        public HelpMessage(){}
    }
}
