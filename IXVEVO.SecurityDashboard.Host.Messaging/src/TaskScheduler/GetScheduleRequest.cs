/*
 * Request message asking about one scheduled task, identified by folder and task name, both null
 * until assigned.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler
{
    public sealed class GetScheduleRequest : CorrelatedMessageBase<GetScheduleRequestBody>
    {
        public static readonly Guid TypeId = new Guid("651E9445-4EDE-4698-AF58-DFE64E336C38");
        public GetScheduleRequest() : base(default, default) { }
        /// <summary>
        /// Only this constructor stamps TypeId; the parameterless one leaves it as Guid.Empty.
        /// </summary>
        public GetScheduleRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetScheduleRequestBody
    {
        public string TaskFolder { get; set; }
        public string TaskName { get; set; }
    }
}
