/*
 * Defines the reply to a clear-logs request. Its body adds nothing to BaseResponseBody, so the
 * reply carries only what the base body holds.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.LogCollection
{
    /// <summary>Answers a <see cref="ClearLogsRequest"/>.</summary>
    public sealed class ClearLogsResponse : CorrelatedMessageBase<ClearLogsResponseBody>
    {
        public static readonly Guid TypeId = new Guid("8E3E38DF-2388-4DC8-9D5B-AB7CAF4A20B3");
        public ClearLogsResponse() : base(default, default) { }
        /// <summary>
        /// Pass the request's correlation id so the sender can match this reply to its request.
        /// </summary>
        public ClearLogsResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ClearLogsResponseBody : BaseResponseBody
    {
    }
}
