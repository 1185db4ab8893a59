using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace LRCJQ;

/// <summary>
/// A task item as a row: of the run panel's grid, of a task's tables (TaskModel.DataTable1-4) and of its run
/// history. Only these members are kept in JSON: the rest of the item belongs to the tree.
/// </summary>
[JsonObject(MemberSerialization.OptIn), MetadataType(typeof(TaskItemJson))]
public partial class TaskItem
{
    [JsonProperty] public string Schedule { get; set; }
    [JsonProperty] public string ScheduleType { get; set; }
    [JsonProperty] public string StartUrl { get; set; }
    [JsonProperty] public string TableName { get; set; }
    [JsonProperty] public int Number { get; set; }
    [JsonProperty] public string OperaDate { get; set; }
    [JsonProperty] public bool ChkSelect1 { get; set; }
    [JsonProperty] public bool ChkSelect2 { get; set; }
    [JsonProperty] public bool chkfilter { get; set; }
    [JsonProperty] public bool chkfilter1 { get; set; }
    [JsonProperty] public bool chkfilter2 { get; set; }
}

/// <summary>The row members of TaskItem declared beside the tree's, kept in JSON too.</summary>
class TaskItemJson
{
    [JsonProperty] public string TaskName { get; set; }
    [JsonProperty] public string State { get; set; }
    [JsonProperty] public bool ChkSelect { get; set; }
}

/// <summary>
/// One run of a task, kept in its ~ file and shown as a row of the run panel's grid: its number, schedule type and
/// start time are the grid's Number, ScheduleType and OperaDate.
/// </summary>
public class HisTaskModel : TaskItem
{
    [JsonProperty] public string TaskId { get; set; }
    public int RunNumber { get => Number; set => Number = value; }
    public string RunScheduleType { get => ScheduleType; set => ScheduleType = value; }
    public string StartTime { get => OperaDate; set => OperaDate = value; }
}
