/*
 * Defines an in-process message with no payload, identified only by its fixed type identifier,
 * shared by every instance.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class HomeMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("CF535B9D-15B6-4634-A698-AA6856E667AC");
        public Guid TypeId { get; } = MessageTypeId;

        public HomeMessage(){}
    }
}
