using System.Collections.Generic;
using CPF;

namespace LRCJQ
{
    /// <summary>The main window's entries of the task groups (bound by name from its view).</summary>
    public partial class MainWindow
    {
        /// <summary>创建任务组: a new group folder beside the others.</summary>
        private void CreateTaskGroup(CpfObject a, object b)
        {
            new CreateGroupWindow().Show(this);
        }

        /// <summary>
        /// 单网站采集: the quick-config task as a new task row, put in the group chosen in SelectTaskGroup;
        /// a row that gets its group is added to the task tree.
        /// </summary>
        private void AddConfigTask(CpfObject a, object b)
        {
            List<TaskItem> rows = new List<TaskItem> { new TaskItem() };
            SelectTaskGroup selectTaskGroup = new SelectTaskGroup { IListItems = rows };
            selectTaskGroup.Closed += (s, e) => { if (rows[0].GroupName != null) AddToTree(rows[0].GroupName, rows[0].TaskName, ""); };
            selectTaskGroup.Show(this);
        }
    }
}
