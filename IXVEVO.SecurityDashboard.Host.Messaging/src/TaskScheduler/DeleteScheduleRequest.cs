/*
 * Request message naming a scheduled task to remove by its folder and task name.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler
{
    public sealed class DeleteScheduleRequest : CorrelatedMessageBase<DeleteScheduleRequestBody>
    {
        public static readonly Guid TypeId = new Guid("0C9F73FE-7884-4D17-A583-DCAB9769858B");
        public DeleteScheduleRequest() : base(default, default) { }
        public DeleteScheduleRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// Both strings start null, since neither has an initializer.
    /// </summary>
    public sealed class DeleteScheduleRequestBody
    {
        public string TaskFolder { get; set; }
        public string TaskName { get; set; }
    }
}
