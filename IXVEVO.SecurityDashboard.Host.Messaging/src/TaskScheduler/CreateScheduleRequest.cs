/*
 * Request message describing a scheduled task to create: folder and name locate it, executable and
 * arguments say what runs, and Time with Days say when.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler
{
    public sealed class CreateScheduleRequest : CorrelatedMessageBase<CreateScheduleRequestBody>
    {
        public static readonly Guid TypeId = new Guid("33CA52EA-7553-491F-A163-F851063F9E84");
        public CreateScheduleRequest() : base(default, default) { }
        public CreateScheduleRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class CreateScheduleRequestBody
    {
        public string TaskFolder { get; set; }
        public string TaskName { get; set; }
        public string TaskExe { get; set; }
        public string TaskExeArgs { get; set; }
        /// <summary>
        /// Defaults to DateTime.MinValue, and Days defaults to null, when a sender leaves them
        /// unset; nothing here validates either.
        /// </summary>
        public DateTime Time { get; set; }
        public DayOfWeek[] Days { get; set; }
    }
}
