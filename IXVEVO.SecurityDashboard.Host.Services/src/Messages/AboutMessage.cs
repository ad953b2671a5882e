/*
 * Defines an in-process message with no payload. Its only content is a fixed type identifier that
 * receivers match on.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class AboutMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("7D9D7F60-B521-4BDA-BA6E-A1620EE0A8F0");

        public Guid TypeId { get; } = MessageTypeId;
        
        public AboutMessage(){}
    }
}
