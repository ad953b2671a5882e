/*
 * Reply to a schedule-creation request; the body has no fields beyond the shared exception
 * description and return code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler
{
    public sealed class CreateScheduleResponse : CorrelatedMessageBase<CreateScheduleResponseBody>
    {
        public static readonly Guid TypeId = new Guid("AD5A422C-9B5C-4F30-B5FD-E6BE9F12D632");
        public CreateScheduleResponse() : base(default, default) { }
        /// <summary>
        /// Stamps TypeId and the given correlation id; the parameterless form leaves both at
        /// Guid.Empty.
        /// </summary>
        public CreateScheduleResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class CreateScheduleResponseBody : BaseResponseBody
    {
    }
}
