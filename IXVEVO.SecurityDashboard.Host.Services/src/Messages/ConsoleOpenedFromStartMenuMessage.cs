/*
 * Telemetry message with Type 0x702 under the shared Source 0x700. Its fixed Message text says the
 * dashboard was opened from the start menu or exe.
 */
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class ConsoleOpenedFromStartMenuMessage:BaseTelemetryMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("78f11756-dfac-4eda-af1d-4a37191cf6b6");

        public override Guid TypeId { get; } = MessageTypeId;

        public override int Type { get; } = 0x702;//1794

        /// <summary>
        /// Initialised per instance, so it records the UTC Unix time in milliseconds at the moment
        /// the message is constructed.
        /// </summary>
        public override long Timestamp { get; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public ConsoleOpenedFromStartMenuMessage() : base()
        {
            Message = "Dashboard opened from the start menu or exe.";
        }
    }
}
