/*
 * Reply to a schedule deletion, carrying only the inherited exception description and return code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler
{
    public sealed class DeleteScheduleResponse : CorrelatedMessageBase<DeleteScheduleResponseBody>
    {
        public static readonly Guid TypeId = new Guid("7C968690-0DC1-4DF4-B063-9580804C9B63");
        public DeleteScheduleResponse() : base(default, default) { }
        /// <summary>
        /// Sets TypeId and the supplied correlation id, while the parameterless constructor leaves
        /// both as Guid.Empty.
        /// </summary>
        public DeleteScheduleResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class DeleteScheduleResponseBody : BaseResponseBody
    {
    }
}
