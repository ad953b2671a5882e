/*
 * Reply describing a scheduled task: whether it exists, whether it is enabled, and its time and
 * days.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler
{
    public sealed class GetScheduleResponse : CorrelatedMessageBase<GetScheduleResponseBody>
    {
        public static readonly Guid TypeId = new Guid("D0BC2CD9-0C81-45E5-BBDB-BA4292880336");
        public GetScheduleResponse() : base(default, default) { }
        public GetScheduleResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetScheduleResponseBody : BaseResponseBody
    {
        public bool IsCreated { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Nullable, so a reply can state no time at all; Days likewise starts null rather than as
        /// an empty list.
        /// </summary>
        public DateTime? Time { get; set; }
        public IList<DayOfWeek> Days { get; set; }
    }
}
