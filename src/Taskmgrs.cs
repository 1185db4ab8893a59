using System.IO;
using LRCJQ.Bll;

namespace LRCJQ
{
    /// <summary>Task folders of the task groups (任务组/G/T/).</summary>
    public class Taskmgrs
    {
        /// <summary>The number of task folders in the group.</summary>
        public int TaskCount(string groupName)
        {
            string groupPath = CSPath.taskPath + groupName;
            return Directory.Exists(groupPath) ? Directory.GetDirectories(groupPath).Length : 0;
        }

        /// <summary>
        /// Copies a folder with its files and subfolders; files already there are overwritten. The source is
        /// listed before the target is made, so a target inside the source is not copied into itself.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string targetDir)
        {
            string[] files = Directory.GetFiles(sourceDir), dirs = Directory.GetDirectories(sourceDir);
            Directory.CreateDirectory(targetDir);
            foreach (string file in files)
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
            foreach (string dir in dirs)
                CopyDirectory(dir, Path.Combine(targetDir, Path.GetFileName(dir)));
        }
    }

    public class TaskGroups
    {
        public string GroupName { get; set; }
        public string TaskName { get; set; }
    }

    /// <summary>Makes a task from the quick-config task (任务组/配置快捷配置).</summary>
    public class SelectedDataCollector
    {
        /// <summary>
        /// Makes the group's folder, if missing, and the task in it as a copy of the quick-config task
        /// (source "fromconfigfile").
        /// </summary>
        public void DataCollectorWebSite(string taskName, string groupName, string source)
        {
            if (source == "fromconfigfile")
                Taskmgrs.CopyDirectory(CSPath.taskPath + "配置快捷配置", CSPath.taskPath + groupName + Path.DirectorySeparatorChar + taskName);
        }
    }
}
