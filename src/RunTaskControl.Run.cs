using CPF.Controls;

namespace LRCJQ
{
    public partial class RunTaskControl
    {
        /// <summary>The runs of this run id that the grid shows.</summary>
        List<HisTaskModel> dataRunRecord;
        TextBlock labelSpecifyOrder = new TextBlock { Name = "labelSpecifyOrder" };
        TextBlock labelDataSource = new TextBlock { Name = "labelDataSource" };

        /// <summary>A task's runs are known by its group and name.</summary>
        public string GetIDByName(string groupName, string taskName) => groupName + "/" + taskName;

        string TaskFile(string prefix = "") => AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + TaskName + "/" + prefix + TaskName + ".lrc";

        // The row menu: 计划采集 and 定时采集 do what the 计划任务 and 定时采集 buttons do, 定时设置 what its button does.
        void mentTimer() => Find<Button>("btnPlanTimer").RaiseEvent("Click", null);
        void mentInterval() => Find<Button>("btnTimedTask").RaiseEvent("Click", null);
        void mentMore() => Find<Button>("btnTaskMoreSet").RaiseEvent("Click", null);

        /// <summary>删除记录: the selected run leaves the history.</summary>
        void delData()
        {
            if (dataGridTable.SelectedItem is HisTaskModel run)
                DeleteRuns(h => h.RunNumber == run.RunNumber && h.StartTime == run.StartTime);
        }

        /// <summary>清空记录: every run of this run id leaves the history.</summary>
        void delAll() => DeleteRuns(h => true);

        void DeleteRuns(Predicate<HisTaskModel> match)
        {
            var runs = JsonHelper.ReadJsonList<HisTaskModel>(TaskFile("~"));
            runs.RemoveAll(h => h.TaskId == RunId && match(h));
            JsonHelper.WriteJson(runs, TaskFile("~"));
            RefreshTable();
        }
    }
}
