/*
 * Abstract base for telemetry messages. Subclasses supply TypeId, Type and Timestamp, and set
 * Message from their constructors.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public abstract class BaseTelemetryMessage : IMessage
    {
        public abstract Guid TypeId { get; }

        public abstract long Timestamp { get; }

        public abstract int Type { get; }

        public string Message { get; protected set; } = "";

        /// <summary>
        /// Each subclass inherits Source 0x700, and the subclasses shown use Types just above it,
        /// 0x701 and 0x702.
        /// </summary>
        public int Source { get; } = 0x700;//1792

        protected BaseTelemetryMessage()
        {

        }
    }
}
