using System.Text.RegularExpressions;
using CPF.Controls;

namespace LRCJQ;

/// <summary>
/// The task manager (任务管理器) of scheduled tasks: while the program runs, each task added runs at its
/// schedule. A task is known by its group and name; adding it again replaces its schedule.
/// </summary>
public class TaskTimer
{
    static readonly Dictionary<string, Timer> manager = new Dictionary<string, Timer>();

    public void AddTaskToManager(TaskModel task)
    {
        string key = task.GroupName + "/" + task.TaskName;
        DateTime now = DateTime.Now;
        DateTime? next = NextRun(task, now);
        lock (manager)
        {
            if (manager.Remove(key, out Timer old)) old.Dispose();
            if (next == null) return;
            manager[key] = new Timer(_ =>
            {
                if (task.Schedule == "Timer") AddTaskToManager(task);
                else lock (manager) manager.Remove(key);
                Run(task);
            }, null, next.Value - now, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>The scheduled tasks (group/name).</summary>
    public static string[] Tasks { get { lock (manager) return manager.Keys.ToArray(); } }

    /// <summary>
    /// The next run after now. Interval (计划采集) runs once, at the first-run time (today, else tomorrow). Timer
    /// (定时运行) repeats from the first-run time: AfterMinutes every ScheduleAfterminutes ("hh:mm:ss", a day when
    /// unset), AfterWeeks on ScheduleWeek ("1".."7", Monday to Sunday), AfterMonths on the day ScheduleMonths
    /// names ("N 号", the month's last day when shorter). No schedule, no run.
    /// </summary>
    public static DateTime? NextRun(TaskModel task, DateTime now)
    {
        TimeSpan.TryParse(task.ScheduleStartTime, out TimeSpan at);
        DateTime next = now.Date + at;
        if (task.Schedule == "Interval")
            return next > now ? next : next.AddDays(1);
        if (task.Schedule != "Timer")
            return null;
        switch (task.RepeatType)
        {
            case "AfterWeeks":
                int.TryParse(task.ScheduleWeek, out int week);
                next = next.AddDays(((week % 7) - (int)now.DayOfWeek + 7) % 7);
                return next > now ? next : next.AddDays(7);
            case "AfterMonths":
                int.TryParse(Regex.Match(task.ScheduleMonths ?? "", @"\d+").Value, out int day);
                for (DateTime month = now.Date.AddDays(1 - now.Day); ; month = month.AddMonths(1))
                {
                    next = month.AddDays(Math.Clamp(day, 1, DateTime.DaysInMonth(month.Year, month.Month)) - 1) + at;
                    if (next > now) return next;
                }
            default:
                if (!TimeSpan.TryParse(task.ScheduleAfterminutes, out TimeSpan every) || every <= TimeSpan.Zero)
                    every = TimeSpan.FromDays(1);
                if (next > now) return next;
                return next + every * (Math.Floor((now - next) / every) + 1);
        }
    }

    /// <summary>Runs the task: its run panel in the main window (opened by MainWindow.RunTask when needed) starts, unless it runs already.</summary>
    static void Run(TaskModel task)
    {
        MainWindow main = LoginCls.Instance.LocalMainWindow;
        main?.Update(() =>
        {
            var panel = Panel(main, task);
            if (panel == null) main.RunTask(null, task.GroupName, task.TaskName);
            panel ??= Panel(main, task);
            if (panel?.btnStart.Text == "启动") panel.btnStart.RaiseEvent("Click", null);
        });
    }

    static RunTaskControl Panel(MainWindow main, TaskModel task) => main.tabMain.Items.OfType<TabItem>().Select(t => t.Content as RunTaskControl)
        .LastOrDefault(p => p?.taskModel.GroupName == task.GroupName && p.taskModel.TaskName == task.TaskName);
}
