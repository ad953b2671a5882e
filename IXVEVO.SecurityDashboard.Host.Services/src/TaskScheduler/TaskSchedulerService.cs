/*
 * Creates, deletes and reads a named scheduled task in a folder by packing each call's arguments
 * into a request message and sending it through the system interface manager, instead of calling
 * the scheduler directly. All three methods run the same sequence: build a request with a new
 * GUID, log it, await the typed response, log it, and, when the response carries an exception
 * body, log that and pass it with the return code to HostServiceExceptionHelper. The class holds
 * no state beyond its three injected dependencies.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler;
using IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services.TaskScheduler
{
    public sealed class TaskSchedulerService : ITaskSchedulerService
    {
        private readonly IHostLogger _hostLogger;

        /// <summary>
        /// Supplies the GUID that each request is constructed with, so every call sends a request
        /// with its own identifier.
        /// </summary>
        private readonly IGuidFactory _guidFactory;

        /// <summary>
        /// Carries requests across and returns the response; the generic arguments pair each
        /// request type with its response type.
        /// </summary>
        private readonly ISystemInterfaceManager _systemInterfaceManager;

        public TaskSchedulerService(
            IHostLogger hostLogger,
            IGuidFactory guidFactory,
            ISystemInterfaceManager systemInterfaceManager)
        {
            _guidFactory = guidFactory;
            _hostLogger = hostLogger;
            _systemInterfaceManager = systemInterfaceManager;
        }

        public async Task CreateScheduleAsync(
            string taskFolder,
            string taskName,
            string taskExe,
            string taskExeArgs,
            DateTime time,
            DayOfWeek[] days)
        {
            // The nested initializer assigns into the request's existing Body rather than
            // replacing it, so Body must already be created by the request constructor.
            var request = new CreateScheduleRequest(_guidFactory.CreateGuid())
                          {
                              Body =
                              {
                                  TaskFolder = taskFolder,
                                  TaskName = taskName,
                                  TaskExe = taskExe,
                                  TaskExeArgs = taskExeArgs,
                                  Time = time,
                                  Days = days
                              }
                          };

            _hostLogger.Debug("Sending {@Request} with {@Metadata} and  {time}, {days}", request.GetType(), request.Metadata, time, days);
            // ConfigureAwait(false) lets the rest of the method continue without returning to the
            // caller's synchronization context, so the logging and error check after it do not
            // depend on that context.
            var response = await _systemInterfaceManager
                        .SendMessageAsync<CreateScheduleRequest, CreateScheduleResponse>(request)
                        .ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            // A non-null ExceptionBody marks a failure on the far side; when it is null the method
            // completes with no further action.
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);

                // The operation name, the remote exception body and the return code go to the
                // helper, with TaskSchedulerServiceException as the exception type to use.
                HostServiceExceptionHelper.ThrowHostServiceException<TaskSchedulerServiceException>("Failed to perform task CreateScheduleAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
            }
        }

        public async Task DeleteScheduleAsync(
            string taskFolder,
            string taskName)
        {
            // Only the folder and task name identify the task to remove; no other fields are set.
            var request = new DeleteScheduleRequest(_guidFactory.CreateGuid())
                          {
                              Body =
                              {
                                  TaskFolder = taskFolder,
                                  TaskName = taskName
                              }
                          };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response = await _systemInterfaceManager
                        .SendMessageAsync<DeleteScheduleRequest, DeleteScheduleResponse>(request)
                        .ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);

                HostServiceExceptionHelper.ThrowHostServiceException<TaskSchedulerServiceException>("Failed to perform task DeleteScheduleAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
            }
        }

        /// <summary>
        /// Reports whether the task exists, whether it is enabled, its time, which can be null, and
        /// its days.
        /// </summary>
        public async Task<(bool IsCreated, bool IsEnabled, DateTime? Time, IList<DayOfWeek> Days)> GetScheduleAsync(
            string taskFolder,
            string taskName)
        {
            var request = new GetScheduleRequest(_guidFactory.CreateGuid())
                          {
                              Body =
                              {
                                  TaskFolder = taskFolder,
                                  TaskName = taskName
                              }
                          };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response = await _systemInterfaceManager
                        .SendMessageAsync<GetScheduleRequest, GetScheduleResponse>(request)
                        .ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);

                HostServiceExceptionHelper.ThrowHostServiceException<TaskSchedulerServiceException>("Failed to perform task GetScheduleAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            // The body's fields are returned as they are, with no mapping or defaults applied
            // here.
            return (
                response.Body.IsCreated,
                response.Body.IsEnabled,
                response.Body.Time,
                response.Body.Days);
        }
    }
}
