/*
 * Lets the user pick or type a task group; OK either copies the 配置快捷配置 template into an existing
 * group or creates the task, and then updates the last entry of IListItems.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Platform;
using System.IO;
using System.Linq;
using System;

namespace LRCJQ
{
    public class SelectTaskGroup : Window
    {
        public string GroupName { get; set; }
        public string TaskName { get; set; }
        public System.Collections.IList IListItems { get; set; }
        protected override void InitializeComponent()
        {
            this.Icon = new Bitmap("avares://CPFManager/Resources/Curl.ico");

            this.Background = Brushes.GhostWhite;
            this.Title = "任务分组";
            this.Width = 500;
            this.Height = 300;
            this.Left = (Desktop.Width - Width) / 2;
            this.Top = (Desktop.Height - Height) / 2;
            this.StartupLocation = WindowStartupLocation.CenterScreen;
            this.Padding = new Thickness(1);
            //mainPanel用于包含所有内容
            StackPanel mainPanel = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Background = new SolidColorBrush(new Color(248, 249, 250)),
                Margin = new Thickness { Horizontal = 5, Vertical = 10 },
            };
            StackPanel groupPanel = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness { Horizontal = 15, Vertical = 10 },
            };
            mainPanel.Children.Add(groupPanel);

            groupPanel.Children.Add(new Label() { Content = "选择分组", FontSize = 20 });
            groupPanel.Children.Add(new Label() { Content = "任务将被归到一个已有的分组或新建分组下", FontSize = 12, Margin = new Thickness().SetTop(20) });
            ComboBox comboBox = new ComboBox() { Height = 25, Name = "comboBox", IsEditable = true };
            comboBox.ControlTemplate = new levelTwoVideoGroup();

            groupPanel.Children.Add(comboBox);

            StackPanel buttonPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
            };
            mainPanel.Children.Add(buttonPanel);
            Button btnDicideTask = new Button
            {
                Width = 100,
                Height = 30,
                Background = Colors.DodgerBlue,
                Foreground = Colors.White,
                ParentType = "SelectTaskGroup",
                Content = "确认"
            };
            btnDicideTask.Click.Subscribe((s, e) =>
            {
                string groupName = comboBox.SelectedText?.Trim();
                if (string.IsNullOrEmpty(groupName) == true)
                {
                    MessageBox.Show("请先设置任务组名称");
                    return;
                }
                var mainWindow = FindParent<MainWindow>();
                if (mainWindow.IsModal == true)
                {
                    MessageBox.Show("已经添加了一个任务,请先关闭弹出任务窗口!");
                    return;
                }
                mainWindow.IsModal = true;

                string batDir = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + groupName + "/";
                if (Directory.Exists(batDir))
                {
                    TaskItem row = IListItems[IListItems.Count - 1] as TaskItem;
                    row.ChkSelect = false;
                    row.State = "采集完成";
                    row.TaskNum = new Taskmgrs().TaskCount(groupName).ToString();
                    row.GroupName = groupName;
                    row.TaskName = "单网站采集";
                    row.IsConfigTask = "已配置";
                    TaskGroups taskGroup = new TaskGroups();
                    taskGroup.GroupName = groupName;
                    taskGroup.TaskName = "单网站采集";

                    string strFrom = AppDomain.CurrentDomain.BaseDirectory + "任务组/配置快捷配置";
                    string strTo = batDir + "单网站采集";
                    //复制目录及文件
                    Taskmgrs.CopyDirectory(strFrom, strTo);
                    IListItems.RemoveAt(IListItems.Count - 1);
                    IListItems.Add(row);
                    this.Close();
                    mainWindow.IsModal = false;
                    return;
                }
                SelectedDataCollector collector = new SelectedDataCollector();
                collector.DataCollectorWebSite("单网站采集", groupName, "fromconfigfile");
                //新建分组下的任务同样交回任务树
                IListItems[IListItems.Count - 1] = new TaskItem { GroupName = groupName, TaskName = "单网站采集" };
                this.Close();
                mainWindow.IsModal = false;
            });

            Button btnCancel = new Button
            {
                Width = 100,
                Height = 30,
                Margin = new Thickness { Left = 20 },
                Background = Colors.LightGray,
                Foreground = Colors.White,
                ParentType = "SelectTaskGroup",
                Content = "取消"
            };
            btnCancel.Click.Subscribe((s, e) =>
            {
                this.Close();
            });
            buttonPanel.Children.Add(btnDicideTask);
            buttonPanel.Children.Add(btnCancel);
            this.Children.Add(mainPanel);

            DirectoryInfo directoryInfo = new DirectoryInfo(Bll.CSPath.taskPath);
            DirectoryInfo[] directoryInfos = directoryInfo.GetDirectories();
            for (int i = 0; i < directoryInfos.Length; i++)
            {
                comboBox.Items.Add(new ListItem
                {
                    Value = directoryInfos[i].Name,
                    Content = directoryInfos[i].Name,
                });
            }
            if (directoryInfos.Length >= 0)
            {
                comboBox.SelectedIndex = directoryInfos.Length - 1;
            }
        }
        protected override void OnInitialized()
        {
        }
    }
}
