using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler
{
    /// <summary>
    /// Handles the Task Scheduler requests.
    /// </summary>
    public interface ITaskSchedulerMessageHandler : IMessageHandler
    {
        /// <summary>Creates (or replaces) a weekly scheduled task.</summary>
        CreateScheduleResponse HandleCreateSchedule(CreateScheduleRequest request);

        /// <summary>Gets a scheduled task's state and schedule.</summary>
        GetScheduleResponse HandleGetSchedule(GetScheduleRequest request);

        /// <summary>Deletes a scheduled task.</summary>
        DeleteScheduleResponse HandleDeleteSchedule(DeleteScheduleRequest request);
    }
}
