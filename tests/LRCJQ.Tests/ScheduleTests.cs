/*
 * Drives the run panel's schedule buttons and the MoreSet dialog against saved task settings, then
 * checks TaskTimer.NextRun on its own. In the first two tests, History seeds a run record, Open
 * shows the task, and Saved reads the stored model back after each click, so every assertion
 * follows the click that changed it. Because the class is in the "main window" collection, xUnit
 * never runs these tests in parallel with other tests that drive that window.
 */
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>Schedules set from the run panel (定时采集, 计划任务, 定时设置 with MoreSet) and run by TaskTimer.</summary>
    [Collection("main window")]
    public class ScheduleTests : RunPanelFixture
    {
        [Fact]
        public async Task TimedAndPlannedCollectionScheduleTheSelectedTaskAndTaskTimerRunsItAtEveryTick()
        {
            History("定时", new HisTaskModel { RunNumber = 1 });
            // The start time is three seconds ahead and ScheduleAfterminutes is two seconds, so
            // the wait below can see two runs soon after the test starts.
            Open(new TaskModel { TaskName = "定时", StartUrls = "{startUrl}" + root + "t", AcquisitionType = "单线程采集", TaskState = true, IsFlash = true, TimesDelay = 100,
                ScheduleStartTime = DateTime.Now.AddSeconds(3).ToString("HH:mm:ss"), ScheduleAfterminutes = "00:00:02", Pages = new() { new TaskModel.Page { RowXPath = "//p" } } });
            ui.Execute("click 日志台账");
            // With no task selected the button refuses with a message box, which 确定 closes before
            // the task is picked.
            Assert.Contains("请先选择任务！", ui.Execute("click btnTimedTask"));
            ui.Execute("click 确定");

            ui.Execute("click False");
            ui.Execute("click btnPlanTimer");
            // btnPlanTimer stores the "Interval" schedule and btnTimedTask then replaces it with
            // "Timer", so the next assertion also shows the second click overwrites the first.
            Assert.Equal("Interval", Saved("定时").Schedule);
            ui.Execute("click btnTimedTask");
            Assert.Equal(("Timer", "定时采集"), (Saved("定时").Schedule, Saved("定时").ScheduleType));
            Assert.Equal(0, Saved("定时").TaskRuns);
            try
            {
                // Two runs are expected to show both as TaskRuns 2 and as two rows in the task's
                // own table, which is why both conditions are awaited.
                await Until(() => Saved("定时")?.TaskRuns == 2);
                await Until(() => new SqliteDal_CJDB(group).GetDataTable("select * from [定时]").Rows.Count == 2);
            }
            finally { new TaskTimer().AddTaskToManager(new TaskModel { GroupName = group, TaskName = "定时" }); }
        }

        [Fact]
        public void MoreSetShowsTheSavedScheduleAndSavesTheChosenOne()
        {
            History("计划", new HisTaskModel { RunNumber = 1 });
            Open(new TaskModel { TaskName = "计划", StartUrls = root + "s", Schedule = "Timer", RepeatType = "AfterWeeks", ScheduleWeek = "3",
                ScheduleStartTime = "08:30:00", ScheduleHisDate = new DateTime(2030, 1, 2) });
            ui.Execute("click 日志台账");
            ui.Execute("click False");

            // The saved week "3", start time and date must already be shown when the dialog opens.
            string shown = ui.Execute("click btnTaskMoreSet");
            Assert.Contains("RadioButton #rbtnTimer \"定时运行\" [x]", shown);
            Assert.Contains("ComboBox #cbbWeeks \"周三\"", shown);
            Assert.Contains("TimePicker #timePickerStartTime \"08:30:00\"", shown);
            Assert.Contains("\"2030-01-02\"", shown);
            Assert.DoesNotContain("\"每月\"", shown);
            // The dialog keeps the main window modal until 确定 or 取消 closes it.
            Assert.True(main.IsModal);
            ui.Execute("click 每周");
            ui.Execute("type cbbWeeks 周五");
            ui.Execute("type timePickerStartTime 09:15:00");
            ui.Execute("click 确定");
            var saved = Saved("计划");
            // Choosing 周五 is stored as week "5", the same numbering that showed "3" as 周三.
            Assert.Equal(("Timer", "AfterWeeks", "5", "09:15:00"), (saved.Schedule, saved.RepeatType, saved.ScheduleWeek, saved.ScheduleStartTime));
            Assert.False(main.IsModal);

            ui.Execute("click btnTaskMoreSet");
            ui.Execute("click 每周");
            ui.Execute("type cbbWeeks 周一");
            // 取消 discards the 周一 choice, so the saved week stays "5".
            ui.Execute("click 取消");
            Assert.Equal("5", Saved("计划").ScheduleWeek);

            // a planned task's MoreSet still offers 定时运行
            ui.Execute("click btnPlanTimer");
            ui.Execute("click btnTaskMoreSet");
            ui.Execute("click 定时运行");
            ui.Execute("click 确定");
            Assert.Equal("Timer", Saved("计划").Schedule);
        }

        /// <summary>
        /// Worked rows: the interval row at 10:00 is past 09:00, so it moves to the next day. 10:20
        /// is the first 20-minute step from 09:00 after 10:05. 2024-05-08 is a Wednesday and day 7
        /// lands on Sunday the 12th. June has no 31st, so the run goes to 31 July. February 2024
        /// ends on the 29th, which is taken for 31 号. No schedule gives null.
        /// </summary>
        [Theory]
        [InlineData("Interval", null, null, null, "2024-05-08 10:00", "2024-05-09 09:00")]
        [InlineData("Timer", "AfterMinutes", "00:20:00", null, "2024-05-08 10:05", "2024-05-08 10:20")]
        [InlineData("Timer", "AfterWeeks", null, "7", "2024-05-08 10:00", "2024-05-12 09:00")]
        [InlineData("Timer", "AfterMonths", null, "31 号", "2024-06-30 10:00", "2024-07-31 09:00")]
        [InlineData("Timer", "AfterMonths", null, "31 号", "2024-02-01 10:00", "2024-02-29 09:00")]
        [InlineData(null, null, null, null, "2024-05-08 10:00", null)]
        public void NextRun(string schedule, string repeat, string every, string day, string now, string next)
        {
            // Every row starts at 09:00:00, and only the AfterMinutes row sets an interval.
            var task = new TaskModel { Schedule = schedule, RepeatType = repeat, ScheduleStartTime = "09:00:00", ScheduleAfterminutes = every };
            // The day goes to ScheduleWeek for weekly rows and to ScheduleMonths otherwise, so
            // each repeat type finds it in the field it reads.
            if (repeat == "AfterWeeks") task.ScheduleWeek = day; else task.ScheduleMonths = day;
            Assert.Equal(next == null ? null : DateTime.Parse(next), TaskTimer.NextRun(task, DateTime.Parse(now)));
        }
    }
}
