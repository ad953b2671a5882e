using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler
{
    /// <summary>Creates, deletes and reads weekly scheduled tasks through the elevated process.</summary>
    public interface ITaskSchedulerService
    {
        /// <summary>Creates or replaces a task that runs a program weekly.</summary>
        /// <param name="taskFolder">The task's folder.</param>
        /// <param name="taskName">The task's name.</param>
        /// <param name="taskExe">The program to run.</param>
        /// <param name="taskExeArgs">The program's arguments.</param>
        /// <param name="time">The time of day to run at.</param>
        /// <param name="days">The days of the week to run on.</param>
        Task CreateScheduleAsync(string taskFolder, string taskName, string taskExe, string taskExeArgs, DateTime time, DayOfWeek[] days);

        /// <summary>Deletes a task.</summary>
        /// <param name="taskFolder">The task's folder.</param>
        /// <param name="taskName">The task's name.</param>
        Task DeleteScheduleAsync(string taskFolder, string taskName);

        /// <summary>Reads a task's schedule.</summary>
        /// <param name="taskFolder">The task's folder.</param>
        /// <param name="taskName">The task's name.</param>
        /// <returns>Whether the task exists and is enabled, its time and its days.</returns>
        Task<(bool IsCreated, bool IsEnabled, DateTime? Time, IList<DayOfWeek> Days)> GetScheduleAsync(string taskFolder, string taskName);
    }
}
