/*
 * In-process message that carries the combined outcome of one log upload run; a fixed type id
 * identifies it on the queue.
 */
using System;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
    public class AgentUploadFinishedMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("519A0D17-ED45-4E36-A8EF-0EBF8B2E1573");
        public Guid TypeId { get; } = MessageTypeId;

        public UploadOutcome Outcome { get; set; }
    }
}
