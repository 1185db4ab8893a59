using CPF;
using Newtonsoft.Json;

namespace LRCJQ;

/// <summary>
/// The run and schedule state of a task that RunTaskControl, MoreSet and TaskTimer keep in the task's .lrc file.
/// </summary>
public partial class TaskModel
{
    /// <summary>The task's start address: the first URL its StartUrls rule gives.</summary>
    [JsonIgnore]
    public string StartUrl => FormatClass.FormartStartUrls(StartUrls ?? "").FirstOrDefault() ?? StartUrls;
    public bool IsFlash { get; set; }
    public bool TaskState { get; set; }
    public string AcquisitionType { get; set; }
    public int TimesDelay { get; set; }
    public int TimesOneNumbers { get; set; }
    public int no_data_stop { get; set; }
    [JsonIgnore]
    public int No_data_stop { get => no_data_stop; set => no_data_stop = value; }
    public int TaskRuns { get; set; }
    public int TaskTimerNumber { get; set; }
    public List<TaskItem> DataTable1 { get; set; } = new List<TaskItem>();
    public List<TaskItem> DataTable2 { get; set; } = new List<TaskItem>();
    public List<TaskItem> DataTable3 { get; set; } = new List<TaskItem>();
    public List<TaskItem> DataTable4 { get; set; } = new List<TaskItem>();
    public int TotalItems { get; set; }
    public int TotalItems1 { get; set; }
    public int TotalItems2 { get; set; }
    public string Date1 { get; set; }
    public string DATA1 { get; set; }
    public string DATA2 { get; set; }
    public string DATA3 { get; set; }

    /// <summary>"Timer" (定时运行) or "Interval" (计划采集).</summary>
    public string Schedule { get; set; }
    public string ScheduleType { get; set; }
    /// <summary>"AfterMinutes", "AfterWeeks" or "AfterMonths".</summary>
    public string RepeatType { get; set; }
    public string ScheduleWeek { get; set; }
    public string ScheduleMonths { get; set; }
    // The three below are bound to MoreSet's pickers, so they tell of their changes.
    public string ScheduleStartTime { get => GetValue<string>(); set => SetValue(value); }
    public string ScheduleAfterminutes { get => GetValue<string>(); set => SetValue(value); }
    public DateTime? ScheduleHisDate { get => GetValue<DateTime?>(); set => SetValue(value); }
}
