/*
 * Gives no task-scheduler-specific text: TryParse sets an empty message, so it returns false for
 * every exception.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;

namespace IXVEVO.SecurityDashboard.Host.Services.TaskScheduler
{
    public static class TaskSchedulerServiceErrorParser
    {
        internal static bool TryParse(TaskSchedulerServiceException tsk, out string message)
        {
            message = string.Empty;

            return !string.IsNullOrEmpty(message);
        }
    }
}
