/*
 * Exercises TaskSchedulerMessageHandler through create, get and delete requests that all use one
 * task folder, and takes each result from the response Body. The Create and Get helpers fill in
 * the folder and the fixed executable fields, so each fact varies only the task name, time and
 * days. Each fact uses its own task name, so schedules left behind by one fact do not collide with
 * another's.
 */
using System;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler;
using IXVEVO.SecurityDashboard.Host.Messaging.TaskScheduler;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Handlers
{
    public sealed class TaskSchedulerMessageHandlerTests
    {
        private const string Folder = @"\IXVEVO\HandlersTests";
        private readonly TaskSchedulerMessageHandler _handler = new TaskSchedulerMessageHandler(Silent.Logger);

        /// <summary>
        /// Days is a params array, so calling Create with no days sends an empty array, which is
        /// the case ScheduleWithoutDaysIsRefused relies on.
        /// </summary>
        private CreateScheduleResponseBody Create(string name, DateTime time, params DayOfWeek[] days) =>
            _handler.HandleCreateSchedule(new CreateScheduleRequest(Guid.NewGuid())
            {
                Body = { TaskFolder = Folder, TaskName = name, TaskExe = "/usr/bin/true", TaskExeArgs = "--scan", Time = time, Days = days }
            }).Body;

        private GetScheduleResponseBody Get(string name) =>
            _handler.HandleGetSchedule(new GetScheduleRequest(Guid.NewGuid()) { Body = { TaskFolder = Folder, TaskName = name } }).Body;

        [Fact]
        public void ScheduleReadsBackUntilDeleted()
        {
            var time = new DateTime(2030, 1, 2, 3, 4, 0);
            Assert.Null(Create("Created", time, DayOfWeek.Monday, DayOfWeek.Friday).ExceptionBody);
            var schedule = Get("Created");
            Assert.True(schedule.IsCreated);
            Assert.True(schedule.IsEnabled);
            Assert.Equal(time, schedule.Time);
            // Array equality is order-sensitive, so the days must come back as Monday before
            // Friday.
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, schedule.Days);

            Assert.Null(_handler.HandleDeleteSchedule(new DeleteScheduleRequest(Guid.NewGuid()) { Body = { TaskFolder = Folder, TaskName = "Created" } }).Body.ExceptionBody);
            Assert.False(Get("Created").IsCreated);
        }

        [Fact]
        public void CreatingUnderAnExistingNameReplacesTheSchedule()
        {
            // The first create's result is not checked. Only the second create under the same name
            // must succeed, and its time and days must replace the first.
            Create("Replaced", new DateTime(2030, 1, 1, 1, 0, 0), DayOfWeek.Sunday);
            var time = new DateTime(2030, 1, 1, 22, 30, 0);
            Assert.Null(Create("Replaced", time, DayOfWeek.Saturday).ExceptionBody);
            var schedule = Get("Replaced");
            Assert.Equal(time, schedule.Time);
            Assert.Equal(new[] { DayOfWeek.Saturday }, schedule.Days);
        }

        [Fact]
        public void ScheduleWithoutDaysIsRefused()
        {
            var response = Create("NoDays", DateTime.Today);
            Assert.NotNull(response.ExceptionBody);
            Assert.Equal(uint.MaxValue, response.ReturnCode);
            Assert.False(Get("NoDays").IsCreated);
        }
    }
}
