/*
 * Telemetry message with Type 0x701 under the shared Source 0x700. Its fixed Message text says the
 * dashboard was opened from the tray menu.
 */
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class ConsoleOpenedFromTrayMessage: BaseTelemetryMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("B50E3341-0B9B-48EA-A196-C3F851A3B6D5");

        public override Guid TypeId { get; } = MessageTypeId;

        public override int Type { get; } = 0x701;//1793

        /// <summary>
        /// Set when the message is created, in UTC Unix milliseconds, not when it is sent.
        /// </summary>
        public override long Timestamp { get; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public ConsoleOpenedFromTrayMessage():base()
        {
            Message = "Dashboard opened from the tray icon menu.";
        }
    }
}
