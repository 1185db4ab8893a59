/*
 * Shows a small dialog that asks for a task group name and, on confirm, creates that group's
 * folder under CSPath.taskPath, seeded from the template files in CSPath.modelPath. A blank or
 * existing name stops with a message box and leaves the dialog open. Cancel closes the window
 * without touching the disk.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using LRCJQ.Bll;
using Newtonsoft.Json;
using System.IO;
using System.Linq;

namespace LRCJQ
{
    public class CreateGroupWindow : Window
    {
        /// <summary>
        /// Created once through ??= in InitializeComponent and read by the confirm handler.
        /// </summary>
        TextBox txtGroupName;
        protected override void InitializeComponent()
        {
            Locate = WindowLocate.CenterScreen;
            Size = new Size(400, 137);
            HideMaximizeBox = true;
            HideMinimizeBox = true;
            HideMenuBox = true;
            Title = "创建任务组";
            Padding = Thickness.One;
            Content = new StackPanel
            {
                Children =
                {
                    new DockPanel
                    {
                        Margin = Thickness.Top(20),
                        Children =
                        {
                            new TextBlock
                            {
                                Margin = new Thickness(10d,0d,0d,0d),
                                VerticalAlignment = VerticalAlignment.Center,
                                Text="名称"
                            },
                            (txtGroupName ??= new TextBox
                            {
                                Name = "txtGroupName",
                                Margin = new Thickness(10d,0d,10d,0d),
                                VerticalAlignment = VerticalAlignment.Center,
                                Text = "新任务组"
                            })
                        }
                    },
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Margin=new Thickness(0d,10d,10d,0d),
                        Children =
                        {
                            new Button
                            {
                                Width = 75d,
                                Content="确定",
                                Events =
                                {
                                    { Button.ClickEvent,btnSure_Click }
                                }
                            },
                            new Button
                            {
                                Width = 75d,
                                Margin=new Thickness(10d,0d,0d,0d),
                                Content="取消",
                                Events =
                                {
                                    { Button.ClickEvent,btnCancle_Click }
                                }
                            }
                        }
                    }
                }
            };
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        /// <summary>
        /// The group name must be given and name no folder under taskPath (as the file system
        /// compares names, so a name differing only in letter case is refused where case is
        /// ignored). The new folder gets a task.json built from the TaskModel template, plus a copy
        /// of the template data.db.
        /// </summary>
        private void btnSure_Click(CpfObject a, object b)
        {
            string groupName = txtGroupName.Text;
            if (string.IsNullOrWhiteSpace(groupName))
            {
                Global.ShowMsgBoxAsync("请先设置任务组名称");
                return;
            }
            // taskPath is joined with no separator, so it has to end with one, as newPath below
            // also assumes.
            if (Directory.Exists(CSPath.taskPath + groupName))
            {
                Global.ShowMsgBoxAsync("任务组名已存在");
                return;
            }
            string newPath = $@"{CSPath.taskPath}{groupName}{Path.DirectorySeparatorChar}";
            Directory.CreateDirectory(newPath);

            string taskJsonPath = $@"{CSPath.modelPath}TaskModel.json";
            // A template that deserializes to null falls back to a default TaskModel; the group
            // and task names are then overwritten.
            TaskModel taskModel = JsonConvert.DeserializeObject<TaskModel>(File.ReadAllText(taskJsonPath)) ?? new TaskModel();
            taskModel.GroupName = groupName;
            taskModel.TaskName = "新建任务";

            string taskJson = newPath + "task.json";
            File.WriteAllText(taskJson, JsonConvert.SerializeObject(taskModel));

            string dbFilePath = $@"{CSPath.modelPath}data.db";
            string targetFilePath = newPath + "data.db";
            // The overwrite flag is true, so an existing data.db in the folder is replaced.
            File.Copy(dbFilePath, targetFilePath, true);

            this.Close();
        }

        private void btnCancle_Click(CpfObject a, object b)
        {
            this.Close();
        }
    }
}
