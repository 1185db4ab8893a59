namespace LRCJQ
{
    /// <summary>A task as a row of a task list (SelectTaskGroup fills the row of a new task).</summary>
    public partial class TaskItem
    {
        public bool ChkSelect { get; set; }
        public string State { get; set; }
        public string TaskNum { get; set; }
        public string GroupName { get; set; }
        public string TaskName { get; set; }
        public string IsConfigTask { get; set; }
    }
}
