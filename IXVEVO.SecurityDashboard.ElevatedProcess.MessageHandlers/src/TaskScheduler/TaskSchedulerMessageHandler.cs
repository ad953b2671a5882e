/*
 * Serves weekly scheduled-task requests through the Task Scheduler library. Each handler opens a
 * TaskService and disposes it before returning. Create folds the requested days into a
 * DaysOfTheWeek mask, then builds a task with one weekly trigger and one program action. It
 * registers that task under the name in the folder, creating the folder if needed. Get reads the
 * first weekly trigger back into a day list and time. Delete removes the task when its folder
 * exists. Every handler reports failures through SetException.
 */
using System;
using System.Linq;

using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler;
using IXVEVO.SecurityDashboard.Utilities.Common;
using Microsoft.Win32.TaskScheduler;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler
{
    /// <summary>
    /// Creates, reads and deletes weekly scheduled tasks in the Task Scheduler.
    /// </summary>
    public sealed class TaskSchedulerMessageHandler : ITaskSchedulerMessageHandler
    {
        private readonly IHostLogger _hostLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskSchedulerMessageHandler"/> class.
        /// </summary>
        /// <param name="hostLogger">The logging facility.</param>
        public TaskSchedulerMessageHandler(IHostLogger hostLogger)
        {
            _hostLogger = hostLogger;
        }

        /// <inheritdoc />
        public CreateScheduleResponse HandleCreateSchedule(CreateScheduleRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new CreateScheduleResponse(request.Metadata.CorrelationId);
            try
            {
                var body = request.Body;
                // Each day sets its own bit through ToDaysOfTheWeek, starting from an empty mask.
                // For example, Monday (1) gives 2 and Wednesday (3) gives 8, so the mask is 10.
                // Repeated days set the same bit, so duplicates collapse.
                var days = body.Days.NotNull(nameof(body.Days)).Aggregate((DaysOfTheWeek)0, (all, day) => all | ToDaysOfTheWeek(day));
                // An empty day list leaves the mask at 0. That case is rejected, so no task is
                // created.
                if (days == 0)
                {
                    throw new ArgumentException("A weekly schedule needs at least one day.", nameof(body.Days));
                }

                _hostLogger.Debug("-- Request - Task: {TaskFolder}\\{TaskName} - Days: {Days} - Time: {Time}", body.TaskFolder, body.TaskName, days, body.Time);

                using (var taskService = new TaskService())
                {
                    // When GetFolder gives null, the folder is created under the root folder.
                    var folder = taskService.GetFolder(body.TaskFolder) ?? taskService.RootFolder.CreateFolder(body.TaskFolder);
                    var definition = taskService.NewTask();
                    // The trigger fires at StartBoundary's time of day on each day in the mask.
                    definition.Triggers.Add(new WeeklyTrigger(days) { StartBoundary = body.Time });
                    // The action runs TaskExe with TaskExeArgs and no working directory.
                    definition.Actions.Add(new ExecAction(body.TaskExe.NotNull(nameof(body.TaskExe)), body.TaskExeArgs, null));

                    // Registering under an existing name replaces that task.
                    folder.RegisterTaskDefinition(body.TaskName.NotNull(nameof(body.TaskName)), definition);
                }
            }
            catch (Exception ex)
            {
                response.Body.SetException(ex, request, _hostLogger);
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        /// <inheritdoc />
        public GetScheduleResponse HandleGetSchedule(GetScheduleRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new GetScheduleResponse(request.Metadata.CorrelationId);
            // Days is set before the try, so a missing task or a failure returns an empty array
            // rather than an unset one.
            response.Body.Days = Array.Empty<DayOfWeek>();
            try
            {
                var taskName = request.Body.TaskName.NotNull(nameof(request.Body.TaskName));
                using (var taskService = new TaskService())
                {
                    var folder = taskService.GetFolder(request.Body.TaskFolder);
                    // Trimming the trailing backslash avoids a doubled separator. For example, the
                    // root folder "\" with "Scan" gives "\Scan", and folder "\Dash" gives
                    // "\Dash\Scan". A missing folder skips the lookup, and IsCreated is then left
                    // unset.
                    var task = folder == null ? null : taskService.GetTask(folder.Path.TrimEnd('\\') + "\\" + taskName);
                    if (task != null)
                    {
                        // Only the first weekly trigger is read. A task with no weekly trigger
                        // reports a null time and no days.
                        var trigger = task.Definition.Triggers.OfType<WeeklyTrigger>().FirstOrDefault();
                        response.Body.IsCreated = true;
                        response.Body.IsEnabled = task.Enabled;
                        response.Body.Time = trigger?.StartBoundary;
                        // This reverses the mapping used by Create by testing each day's bit in
                        // DayOfWeek order. For example, mask 10 gives Monday then Wednesday.
                        response.Body.Days = trigger == null
                            ? Array.Empty<DayOfWeek>()
                            : Enum.GetValues<DayOfWeek>().Where(day => trigger.DaysOfWeek.HasFlag(ToDaysOfTheWeek(day))).ToArray();
                    }
                }

                _hostLogger.Debug("-- Response - IsCreated: {IsCreated} - IsEnabled: {IsEnabled}", response.Body.IsCreated, response.Body.IsEnabled);
            }
            catch (Exception ex)
            {
                response.Body.SetException(ex, request, _hostLogger);
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        /// <inheritdoc />
        public DeleteScheduleResponse HandleDeleteSchedule(DeleteScheduleRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new DeleteScheduleResponse(request.Metadata.CorrelationId);
            try
            {
                var taskName = request.Body.TaskName.NotNull(nameof(request.Body.TaskName));
                using (var taskService = new TaskService())
                {
                    // A missing folder makes this do nothing. Passing false means a missing task
                    // is not reported as an error.
                    taskService.GetFolder(request.Body.TaskFolder)?.DeleteTask(taskName, false);
                }
            }
            catch (Exception ex)
            {
                response.Body.SetException(ex, request, _hostLogger);
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        // DaysOfTheWeek has one bit per day, Sunday the lowest, in DayOfWeek's order.
        private static DaysOfTheWeek ToDaysOfTheWeek(DayOfWeek day) => (DaysOfTheWeek)(1 << (int)day);
    }
}
