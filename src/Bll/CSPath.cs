using System;
using System.IO;
using System.Threading.Tasks;
using CPF.Controls;

namespace LRCJQ.Bll
{
    /// <summary>
    /// The program's folders, each ending with a separator: taskPath holds one folder per task group
    /// (任务组/ under the program's folder, the folder the other windows use), modelPath the templates
    /// shipped with the program (TaskModel.json and data.db).
    /// </summary>
    public static class CSPath
    {
        public static string taskPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "任务组") + Path.DirectorySeparatorChar;
        public static string modelPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Model") + Path.DirectorySeparatorChar;
    }

    public static class Global
    {
        /// <summary>Shows the message in a message box.</summary>
        public static Task ShowMsgBoxAsync(string message)
        {
            MessageBox.Show(message);
            return Task.CompletedTask;
        }
    }
}
