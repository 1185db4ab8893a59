/*
 * Hosts one task's run panel: schedule buttons, start/pause, data export, tabs for records, export
 * and logs, and an embedded WebWindow that runs the collection scripts. The task model is read
 * from 任务组/GroupName/TaskName/TaskName.lrc in InitializeComponent and rewritten at load, at each
 * start and on each table refresh. Start launches a background loop that polls
 * appCollection.GetRequiredData and either reloads the start URL or collects. Each start is also
 * recorded in the ~TaskName.lrc history, which RefreshTable reads back by RunId. The paused flag
 * is shared between the Start/Pause button and that loop.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Platform;
using LRCJQ.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;


namespace LRCJQ
{
    [CPF.Design.DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class RunTaskControl : Control
    {
        /// <summary>
        /// Loaded with the HTML embedded in the resources; Start and the buttons drive collection
        /// through scripts evaluated in it.
        /// </summary>
        public WebWindow webWindow;
        private string TaskName { get; set; }
        private string GroupName { get; set; }
        /// <summary>
        /// InitializeComponent replaces this with the saved model when the .lrc file exists. A
        /// TaskTimerNumber of 1 then forces ScheduleType "999" and RepeatType AfterMinutes, and
        /// GroupName and TaskName are always taken from the constructor.
        /// </summary>
        public TaskModel taskModel { get; set; }

        /// <summary>
        /// Start replaces its text with the start line; WriteLog appends lines after that.
        /// </summary>
        private TextBox textLog;
        /// <summary>
        /// Its text holds the state. 启动 starts a run and switches the text to 暂停; 暂停 calls
        /// appCollection.Stop in the page, stops the WebWindow and sets paused before switching
        /// back. OnInitialized enables it from TaskState and disables it for 多线程采集 tasks.
        /// </summary>
        public Button btnStart;
        public Button btnAddData;
        /// <summary>
        /// Its selected row receives the state changes during a single-thread run, and the schedule
        /// and 定时设置 buttons do nothing but show a message when no row is selected.
        /// </summary>
        public DataGrid dataGridTable { get; set; }
        /// <summary>
        /// Selecting this tab calls RefreshTable(true), which runs the run history through the
        /// saved filters.
        /// </summary>
        public TabItem tabRunRecords { get; set; }
        public IList dataGather { get; set; }

        /// <summary>
        /// Its header is set to the task name at load.
        /// </summary>
        private TabItem tabBackground;

        /// <summary>
        /// OnInitialized replaces this with GetIDByName; RefreshTable filters history entries by
        /// this id, and Start writes them under it.
        /// </summary>
        private string RunId;
        TaskItem _taskItem;
        /// <summary>
        /// The two schedule buttons set this label. 定时采集 sets Schedule to Timer and sets
        /// ScheduleType on both the model and the selected row; 计划任务 sets only Schedule to
        /// Interval. Each button then writes the model to the selected row's task file and adds it
        /// to a new TaskTimer.
        /// </summary>
        TextBlock labelRunScheduleType;
        /// <summary>暂停后为 true，至下次启动：暂停的运行不再采集，也不记任务完成</summary>
        bool paused;

        /// <summary>
        /// Defaults exist before InitializeComponent so it can replace them, and the names are set
        /// first because the load path is built from them.
        /// </summary>
        public RunTaskControl(string groupName, string taskName, string runId)
        {
            this.GroupName = groupName;
            this.TaskName = taskName;
            this.RunId = runId;
            if (taskModel == null)
            {
                taskModel = new TaskModel();
            }
            if (dataGather == null)
            {
                dataGather = new List<TaskModel>();
            }
            InitializeComponent();
        }
        /// <summary>
        /// Builds the layout and loads the model. The 定时设置 button opens MoreSet on this same
        /// taskModel and keeps the main window's IsModal set until that dialog closes.
        /// </summary>
        protected override void InitializeComponent()
        {
            StackPanel mainPanel = new StackPanel
            {
                Orientation = Orientation.Vertical,
            };


            // Create a Border first
            Border border = new Border
            {
                BorderColor = Colors.Transparent,
                BorderThickness = new Thickness(1),
            };
            border.Child = mainPanel;
            Children.Add(border);

            Panel panelTotals = new Panel
            {
                Background = new SolidColorBrush(new Color(247, 247, 247)),
                Height = 90,
            };
            Panel panelTop = new Panel
            {
                Background = Brushes.White,
                Height = 90,
            };
            mainPanel.Children.Add(panelTotals);
            panelTotals.Children.Add(labelSpecifyOrder); panelTotals.Children.Add(labelDataSource);
            mainPanel.Children.Add(panelTop);

            Panel panelRunScheduleType = new Panel
            {
                Bounds = new Rectangle(20, 0, 300, 40),
                Background = Color.Empty,
            };
            panelTop.Children.Add(panelRunScheduleType);

            ControlTemplate vg = new levelTwoVideoGroup();
            Button btnTimedTask = new Button
            {
                Name = "btnTimedTask",
                IconFont = "\ue641",
                ForegroundIconFont = new SolidColorBrush(new Color(33, 150, 243)),
                Height = 32,
                Width = 32,
                Bounds = new Rectangle(20, 6, 32, 32),
                Background = Colors.GhostWhite,
                BorderColor = Colors.GhostWhite,
                Cursor = new WindowCursor(AppCursorType.Hand),
                ControlTemplate = vg,
                ToolTip = "定时采集",
            };
            btnTimedTask.Click.Subscribe((s, e) =>
            {
                TaskItem timerControlTask = dataGridTable.SelectedItem as TaskItem;
                if (timerControlTask == null)
                {
                    MessageBox.Show("请先选择任务！");
                    return;
                }
                taskModel.Schedule = timerControlTask.Schedule = "Timer";
                taskModel.ScheduleType = timerControlTask.ScheduleType = "定时采集";
                labelRunScheduleType.Text = "定时采集";
                string conPath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + timerControlTask.TaskName + "/" + timerControlTask.TaskName + ".lrc";
                JsonHelper.WriteJson<TaskModel>(taskModel, conPath);
                //新增定时任务到任务管理器
                TaskTimer timer = new TaskTimer();
                timer.AddTaskToManager(taskModel);
            });
            panelRunScheduleType.Children.Add(btnTimedTask);
            Button btnPlanTimer = new Button
            {
                Name = "btnPlanTimer",
                IconFont = "\ue629",
                ForegroundIconFont = new SolidColorBrush(new Color(33, 150, 243)),
                Height = 32,
                Width = 32,
                Bounds = new Rectangle(80, 6, 32, 32),
                Background = Colors.GhostWhite,
                BorderColor = Colors.GhostWhite,
                Cursor = new WindowCursor(AppCursorType.Hand),
                ControlTemplate = vg,
                ToolTip = "计划任务",
            };
            btnPlanTimer.Click.Subscribe((s, e) =>
            {
                TaskItem planControlTask = dataGridTable.SelectedItem as TaskItem;
                if (planControlTask == null)
                {
                    MessageBox.Show("请先选择任务！");
                    return;
                }
                taskModel.Schedule = planControlTask.Schedule = "Interval";
                labelRunScheduleType.Text = "计划任务";
                string conPath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + planControlTask.TaskName + "/" + planControlTask.TaskName + ".lrc";
                JsonHelper.WriteJson<TaskModel>(taskModel, conPath);
                //新增定时任务到任务管理器
                TaskTimer timer = new TaskTimer();
                timer.AddTaskToManager(taskModel);
            });
            panelRunScheduleType.Children.Add(btnPlanTimer);

            labelRunScheduleType = new TextBlock
            {
                Bounds = new Rectangle(125, 6, 130, 30),
                Foreground = Brushes.Black,
                Background = Colors.GhostWhite,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            panelRunScheduleType.Children.Add(labelRunScheduleType);

            Button btnTaskMoreSet = new Button
            {
                Name = "btnTaskMoreSet",
                IconFont = "\ue67a",
                ForegroundIconFont = new SolidColorBrush(new Color(33, 150, 243)),
                Height = 32,
                Width = 32,
                Bounds = new Rectangle(265, 6, 32, 32),
                Background = Colors.GhostWhite,
                BorderColor = Colors.GhostWhite,
                Cursor = new WindowCursor(AppCursorType.Hand),
                ControlTemplate = vg,
                ToolTip = "定时设置",
            };
            panelRunScheduleType.Children.Add(btnTaskMoreSet);
            btnTaskMoreSet.Click.Subscribe((s, e) =>
            {
                var mainwindow = FindParent<MainWindow>();
                var TimerTask = dataGridTable.SelectedItem as TaskItem;
                if (TimerTask == null)
                {
                    MessageBox.Show("请选择一个任务");
                    return;
                }
                mainwindow.IsModal = true;
                MoreSet moreSet = new MoreSet(taskModel, GroupName);
                moreSet.Title = "计划定时";
                moreSet.Show();

                moreSet.Closed += (a, b) =>
                {
                    mainwindow.IsModal = false;
                };
            });

            StackPanel sp_RunTask = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Bounds = new Rectangle(0, 45, 450, 40),
                Orientation = Orientation.Horizontal,
                Background = Color.Empty,
            };
            panelTop.Children.Add(sp_RunTask);
            StackPanel sp_RunCommand = new StackPanel
            {
                BorderThickness = new Thickness(1, 1, 1, 1),
                BorderColor = new Color(248, 248, 248),
                Background = Colors.GhostWhite,
                Height = 30,
                Width = 150,
                Margin = new Thickness(20,0,0,0),
                Padding = new Thickness(5),
                Orientation = Orientation.Horizontal,
            };
            sp_RunTask.Children.Add(sp_RunCommand);

            btnStart = new Button
            {
                Width = 30,
                Height = 30,
                Background = Colors.DodgerBlue,
                BorderColor = new Color(248, 248, 248),
                Foreground = Colors.White,
                Text = "启动",
                ToolTip = "启动",
                ControlTemplate = new levelTwoVideoGroup(),
            };
            sp_RunCommand.Children.Add(btnStart);

            btnStart.Click.Subscribe((s, e) =>
            {
                switch (btnStart.Text)
                {
                    case "启动":
                        btnStart.Text = "暂停";
                        btnStart.ToolTip = "暂停";
                        paused = false;
                        Start();
                        break;
                    case "暂停":
                        btnStart.Text = "启动";
                        btnStart.ToolTip = "启动";
                        webWindow.BeginEvaluateScript("javascript:appCollection.Stop();");
                        webWindow.StopRun();
                        paused = true;
                        this.WriteLog($"----{ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }----任务暂停----");
                        break;
                }
            });

            Label labelStartPause = new Label
            {
                Bounds = new Rectangle(70, 5, 60, 30),
                Content = "开始/暂停",
                Foreground = Brushes.DarkSlateGray,
                FontSize = 14,
                FontWeight = CPF.Text.FontWeight.Bold,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            sp_RunCommand.Children.Add(labelStartPause);

            StackPanel panelAndData = new StackPanel
            {
                Margin = new Thickness(20, 0, 0, 0),
                Padding = new Thickness(5),
                Orientation = Orientation.Horizontal,
            };
            sp_RunTask.Children.Add(panelAndData);

            btnAddData = new Button
            {
                IconFont = "\ue612",
                Foreground = Colors.Gray,
                Width = 30,
                Height = 30,
                Padding = new Thickness(0),
                ToolTip = "添加导出数据"
            };
            btnAddData.Click.Subscribe((s, e) =>
            {
                webWindow.BeginEvaluateScript(@"$('#btnAddData').click();");
                TaskItem timerControlTask = dataGridTable.SelectedItem as TaskItem;
                if (timerControlTask == null)
                {
                    return;
                }
                WriteLog($"----- { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }----导出数据----");
            });
            panelAndData.Children.Add(btnAddData);

            Panel panelAndDataTip = new Panel() { Padding = new Thickness { Top = 10, Left = 10 } };
            panelAndDataTip.Children.Add(new Label { Content = "导出数据", Foreground = Brushes.DarkSlateGray, FontSize = 14, FontWeight = CPF.Text.FontWeight.Bold });
            panelAndData.Children.Add(panelAndDataTip);

            TabControl tabControl = new TabControl
            {
                HeaderPlacement = HeaderPlacement.Top,
                HeaderHeight = 40,
                HeaderPadding = new Thickness() { Bottom = 0 },
            };

            TabItem tabHandling = new TabItem
            {
                Header = "处理台账",
                BorderPadding = new Thickness(),
                Padding = new Thickness(),
            };
            tabHandling.ControlTemplate = new TabItemTemplate();

            ListView listHandling = new ListView
            {
                Background = new SolidColorBrush(new Color(65, 139, 250))
            };
            listHandling.ControlTemplate = new levelTwoVideoGroup();
            tabHandling.Children.Add(listHandling);

            tabRunRecords = new TabItem
            {
                Header = "日志台账",
                BorderPadding = new Thickness(),
                Padding = new Thickness(),
            };
            tabRunRecords.ControlTemplate = new TabItemTemplate();


            dataGridTable = new DataGrid
            {
                AutoGenerateColumns = false,
                ShowColumnBottomLine = false,
                ShowColumnHeaderBackground = false,
                ColumnHeaderBackground = Colors.White,
                SelectionBackgroundColor = new Color(231, 240, 252, 127),
                Background = Colors.Transparent,
                HorizontalColumnLineBrush = new SolidColorBrush(new Color(222, 226, 230)),
                VerticalColumnLineBrush = new SolidColorBrush(new Color(222, 226, 230)),
                ColumnHeaderHeight = 35,

            };
            dataGridTable.AddDataColumn("", "ChkSelect", 30);
            dataGridTable.AddDataColumn("采集状态", "State", 100);
            dataGridTable.AddDataColumn("计划类型", "ScheduleType", 140);
            dataGridTable.AddDataColumn("运行方式", "RepeatType", 140);
            dataGridTable.AddDataColumn("采集方式", "AcquisitionType", 100);
            dataGridTable.AddDataColumn("原始数据", "Number", 150, typeof(DataPreviewCellTemplate));
            dataGridTable.AddDataColumn("采集数据", "Number2", 150, typeof(DataPreviewCellTemplate));
            dataGridTable.AddDataColumn("执行时间", "TimeSpan", 150);
            dataGridTable.AddDataColumn("更新时间", "OperaDate", 150);
            dataGridTable.AddDataColumn("操作", "Cpt", 300, typeof(OperationCellTemplate));
            dataGridTable.ControlTemplate = new levelTwoVideoGroup();
            tabRunRecords.Children.Add(dataGridTable);

            tabBackground = new TabItem
            {
                Header = "后台窗口",
                BorderPadding = new Thickness(),
                Padding = new Thickness()
            };
            tabBackground.ControlTemplate = new TabItemTemplate();

            #region
            TextBlock textBackground = new TextBlock
            {
                Text = "数据导出",
                Background = Colors.Pink,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            textBackground.ControlTemplate = new levelTwoVideoGroup();
            tabBackground.Children.Add(textBackground);
            #endregion


            TabItem tabLog = new TabItem
            {
                Header = "运行日志",
                BorderPadding = new Thickness(),
                Padding = new Thickness()
            };
            tabLog.ControlTemplate = new TabItemTemplate();

            textLog = new TextBox
            {
                Text = "运行日志",
                Background = Brushes.White,
                LineDistance = 20,
                Multiline = true,
                Padding = new Thickness(10, 2, 0, 0),
                BorderPadding = new Thickness(10, 2, 0, 0),
                SelectionBackgroundColor = new Color(231, 240, 252),

            };
            textLog.ControlTemplate = new levelTwoVideoGroup();
            tabLog.Children.Add(textLog);
            tabControl.Children.Add(tabHandling);
            tabControl.Children.Add(tabRunRecords);
            tabControl.Children.Add(tabBackground);
            tabControl.Children.Add(new TabItem { Header = "数据导出", Content = new DataManage.ExportPages(() => TaskName, () => GroupName) });
            tabControl.Children.Add(tabLog);
            tabControl.SelectionChanged += (s, e) => { if (tabRunRecords.IsSelected) RefreshTable(true); };

            //任务组名称和任务名称为0时的初始值，避免报空错误
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + TaskName + "/" + TaskName + ".lrc";
            if (File.Exists(filePath) == true)
            {
                TaskModel savedModel = JsonHelper.ReadJson<TaskModel>(filePath);
                if (savedModel != null)
                {
                    taskModel = savedModel;
                }
            }
            #region 设置任务属性值
            if (taskModel.TaskTimerNumber == 1)
            {
                taskModel.ScheduleType = "999";
                taskModel.RepeatType = "AfterMinutes";
            }
            taskModel.GroupName = GroupName;
            taskModel.TaskName = TaskName;
            #endregion

            mainPanel.Children.Add(tabControl);
            string webHtml = Encoding.UTF8.GetString(Properties.Resources.web);
            webWindow = new WebWindow(webHtml);
            mainPanel.Children.Add(webWindow);
        }
        public int PageIndex { get; set; }
        public int PageSize
        {
            get
            {
                return 5000;
            }
        }
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // The row menu uses this control as its command context; the menu is cleared first so
            // only these items show.
            dataGridTable.GridRowMenu.ContextControl = this;
            dataGridTable.GridRowMenu.ClearItems();
            dataGridTable.GridRowMenu.AddItem("计划采集", "mentTimer");
            dataGridTable.GridRowMenu.AddItem("定时采集", "mentInterval");
            dataGridTable.GridRowMenu.AddSplitLine();
            dataGridTable.GridRowMenu.AddItem("定时设置", "mentMore");
            dataGridTable.GridRowMenu.AddSplitLine();
            dataGridTable.GridRowMenu.AddItem("删除记录", "delData");
            dataGridTable.GridRowMenu.AddItem("清空记录", "delAll");

            // An empty TaskName means no task is open, and the else branch resets to a blank model
            // and list.
            if (string.IsNullOrEmpty(TaskName) == false)
            {
                this.RunId = GetIDByName(GroupName, TaskName);

                tabBackground.Header = TaskName;
                btnStart.IsEnable = taskModel.TaskState;

                if (taskModel.AcquisitionType == "多线程采集")
                {
                    btnStart.IsEnable = false;
                }

                webWindow.LoadURL(taskModel.StartUrl);

                // Any Schedule other than Timer is shown as 计划采集.
                labelRunScheduleType.Text = taskModel.Schedule == "Timer" ? "定时采集" : "计划采集";
                textLog.Text = $"{ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }  任务加载成功";

                // The task is saved whole, with its schedule fields and names.
                TaskModel saveTk = new TaskModel
                {
                    RepeatType = taskModel.RepeatType,
                    ScheduleStartTime = taskModel.ScheduleStartTime,
                    ScheduleType = taskModel.ScheduleType,
                    ScheduleAfterminutes = taskModel.ScheduleAfterminutes,
                    ScheduleWeek = taskModel.ScheduleWeek,
                    ScheduleMonths = taskModel.ScheduleMonths,
                    ScheduleHisDate = taskModel.ScheduleHisDate,
                    TaskName = TaskName,
                    GroupName = GroupName,
                    Schedule = taskModel.Schedule,
                    TaskTimerNumber = taskModel.TaskTimerNumber
                };
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + TaskName + "/" + TaskName + ".lrc";
                // Writes taskModel itself, including the overrides made in InitializeComponent,
                // back to the task file.
                JsonHelper.WriteJson<TaskModel>(taskModel, filePath);
                LoadDataGrid();
            }
            else
            {
                taskModel = new TaskModel();
                dataGather = new List<TaskModel>();
            }
        }
        /// <summary>
        /// Goes through Update, like the other UI writes made from the background loops.
        /// </summary>
        public void RefreshTotalData(int num)
        {
            Update(() =>
            {
                labelSpecifyOrder.Text = num.ToString();
            });

        }
        /// <summary>
        /// Appends one line; the collection loop calls this from its background task, so the change
        /// goes through Update.
        /// </summary>
        public void WriteLog(string str)
        {
            Update(() =>
            {
                textLog.Text += Environment.NewLine + str;
            });
        }

        public void Start()
        {
            #region 启动设置
            #region 视图是否显示
            // When IsFlash is false, the view is dimmed to 0.1 opacity and shows the local
            // catching.html instead of the start URL.
            if (taskModel.IsFlash == false)
            {
                webWindow.Opacity = 0.1;
                string text = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "Resources/catching.html");
                webWindow.LoadHTML(text);
            }
            else
            {
                webWindow.Opacity = 1;
                webWindow.LoadURL(taskModel.StartUrl);
            }
            #endregion

            #region 启动模式
            textLog.Text = $"{ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }  开始采集";
            switch (taskModel.AcquisitionType)
            {
                case "单线程采集":
                    // Single-thread mode waits until the view reports loaded, checking every
                    // TimesDelay, and then reads the page result once per pass.
                    Task.Run(async () =>
                    {
                        while (true)
                        {
                            if (webWindow.IsLoaded == false)
                            {
                                await Task.Delay(taskModel.TimesDelay);
                                continue;
                            }
                            TaskItem selectedTask = dataGridTable.SelectedItem as TaskItem;
                            if (selectedTask != null)
                            {
                                selectedTask.State = "采集中";
                            }
                            // The result arrives URL-encoded and is decoded as UTF-8 before it is
                            // compared; the view goes back one page after every read, whatever the
                            // result.
                            var resulttext = await webWindow.EvaluateScript("appCollection.GetRequiredData();");
                            string result = resulttext.Result;
                            string shtml = HttpUtility.UrlDecode(result, Encoding.UTF8);
                            this.Update(() =>
                            {
                                webWindow.GoBack();
                            });

                            // On "Error" (or a "Stop" left by an earlier 暂停) the start URL is reloaded and the loop
                            // tries again after the delay, with no retry limit.
                            if (shtml == "Error" || shtml == "Stop" && !paused)
                            {
                                if (selectedTask != null)
                                {
                                    selectedTask.State = "重新采集";
                                }
                                //根据配置的XPath路径跳转到起始页面
                                this.Update(() =>
                                {
                                    webWindow.LoadURL(taskModel.StartUrl);
                                });
                            }
                            else
                            {
                                // 起始页有内容：按任务的设置采集（提取数据库/任务组名.s3db，表名为任务名），采集完可再启动；暂停的不记任务完成
                                if (!paused) await webWindow.Collect(taskModel, GroupName);
                                if (selectedTask != null)
                                {
                                    selectedTask.State = "停止采集";
                                }
                                // A paused run also ends here. A "Stop" result with paused set
                                // misses the retry branch, skips Collect and the completion log,
                                // but still resets the button and leaves the loop.
                                this.Update(() => { btnStart.Text = "启动"; btnStart.ToolTip = "启动"; });
                                if (!paused) WriteLog($"----{DateTime.Now:yyyy-MM-dd HH:mm:ss}----任务完成----");
                                return;
                            }
                            // Reached only after the retry branch, because the other branch
                            // returns.
                            await Task.Delay(taskModel.TimesDelay);
                        }
                    });
                    break;
                case "多线程采集":
                    // Multi-thread mode prepares the page, then works through DataTable4 row by
                    // row, sending each row's start URL as an encoded SimulationReset command.
                    Task.Run(async () =>
                    {
                        this.Update(() =>
                        {
                            webWindow.BeginEvaluateScript("py.CopyTestTask();");
                            //以模拟任务启动
                            webWindow.BeginEvaluateScript("qq_dispatcher();");
                        });
                        //多个线程启动－》类似于启动（线程数）个相同的任务组
                        //按行启动
                        for (int i = 0; i < taskModel.DataTable4.Count; i++)
                        {
                            TaskItem row = taskModel.DataTable4[i];
                            taskModel.TimesOneNumbers = 0;
                            taskModel.no_data_stop = 0;
                            row.State = "采集中";
                            //以模拟任务继续启动
                            //字符串'SimulationReset|Url'
                            string resetCommand = $"SimulationReset|{row.StartUrl}";
                            //以uri编码发送
                            webWindow.BeginEvaluateScript($"platform.encodeTransfer('{HttpUtility.UrlEncode(resetCommand)}');");
                            // For each row, reads repeat with no delay until one result is not
                            // Error or five Errors have been counted. For example, five Errors in
                            // a row leave the row at 重新采集 and move on to the next row.
                            while (taskModel.TimesOneNumbers == 0 && taskModel.no_data_stop < 5)
                            {
                                var resulttext = await webWindow.EvaluateScript("appCollection.GetRequiredData();");
                                string result = resulttext.Result;
                                string shtml = HttpUtility.UrlDecode(result, Encoding.UTF8);
                                this.Update(() =>
                                {
                                    webWindow.GoBack();
                                });
                                if (shtml == "Error")
                                {
                                    row.State = "重新采集";
                                    taskModel.no_data_stop += 1;
                                    //根据配置的XPath路径跳转到起始页面
                                    this.Update(() =>
                                    {
                                        webWindow.LoadURL(row.StartUrl);
                                    });
                                }
                                else
                                {
                                    taskModel.TimesOneNumbers = 1;
                                    row.State = "停止采集";
                                }
                            }
                        }
                    });
                    break;
            }
            #endregion
            #endregion
            #region 启动记录
            // Runs right after the background task is launched, not when it ends, so the run count
            // and history entry are written even if collection later fails.
            taskModel.TaskRuns += 1;
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + TaskName + "/" + TaskName + ".lrc";
            JsonHelper.WriteJson<TaskModel>(taskModel, filePath);

            HisTaskModel hTask = new HisTaskModel();
            hTask.TaskId = this.RunId;
            hTask.RunNumber = taskModel.TaskRuns;
            hTask.RunScheduleType = taskModel.Schedule;
            hTask.StartTime = DateTime.Now.ToString();
            hTask.TaskName = TaskName;

            // The ~ file is the run history that RefreshTable reads; each start appends one entry
            // carrying RunId and the new run number.
            filePath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + TaskName + "/" + "~" + TaskName + ".lrc";
            JsonHelper.AppendJson(hTask, filePath);
            #endregion
        }
        /// <summary>
        /// Each of the three data tables is filtered only when both its chkfilter and ChkSelect
        /// flags are set; every other case calls RefreshTable. With no flags set, RefreshTable
        /// therefore runs three times and can append three snapshots.
        /// </summary>
        public void LoadDataGrid()
        {
            taskItemFilter filter = new taskItemFilter { Settings = JsonHelper.ReadJson<taskmodelMager>(TaskFile()) };
            // When the file yields no item, a new TaskItem supplies the default flags.
            _taskItem = JsonHelper.ReadJson<TaskItem>(TaskFile()) ?? new TaskItem();

            if ((_taskItem.chkfilter) && (_taskItem.ChkSelect == true))
            {//添加确认升降级

                taskModel.DataTable1 = taskModel.DataTable1.CommonFilter(filter.FilterTaskGather, 1);
                taskModel.TotalItems = taskModel.DataTable1.Count;
            }
            else
            {
                RefreshTable();
            }

            if ((_taskItem.chkfilter1) && (_taskItem.ChkSelect1 == true))
            {//添加确认地址
                taskModel.DataTable2 = taskModel.DataTable2.CommonFilter(filter.FilterTaskGather, 2);
                taskModel.TotalItems1 = taskModel.DataTable2.Count;
            }
            else
            {
                RefreshTable();
            }

            if ((_taskItem.chkfilter2) && (_taskItem.ChkSelect2 == true))
            {//添加确认凭证
                taskModel.DataTable3 = taskModel.DataTable3.CommonFilter(filter.FilterTaskGather, 3);
                taskModel.TotalItems2 = taskModel.DataTable3.Count;
            }
            else
            {
                RefreshTable();
            }
        }

        /// <summary>
        /// Shows the run history for this RunId. Without the ~ file it returns before touching the
        /// labels or files. Otherwise it updates the total, rewrites the task file and appends a
        /// snapshot, then either shows all runs (isSelected false) or runs them through the saved
        /// filters.
        /// </summary>
        public async void RefreshTable(bool isSelected = false)
        {
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + TaskName + "/" + "~" + TaskName + ".lrc";
            if (File.Exists(filePath) == true)
            {
                List<HisTaskModel> history = JsonHelper.ReadJsonList<HisTaskModel>(filePath);
                // Keeps only the entries written under this control's RunId.
                List<HisTaskModel> runs = history.FindAll(s => s.TaskId == this.RunId);
                if (runs != null)
                {
                    dataRunRecord = runs;
                }
                else
                {
                    dataRunRecord = null;
                }
            }
            else
            {
                dataRunRecord = null;
            }

            if (dataRunRecord == null)
            {
                return;
            }

            //总量刷新
            labelDataSource.Text = taskModel.TotalItems.ToString();

            // Records the counters and the three table sizes, stamped with the current time.
            TaskModel snapshot = new TaskModel()
            {
                TaskTimerNumber = taskModel.TaskTimerNumber,
                TaskRuns = taskModel.TaskRuns,
                Schedule = taskModel.Schedule,
                No_data_stop = taskModel.No_data_stop,
                Date1 = DateTime.Now.ToString(),
                DATA1 = taskModel.DataTable1.Count.ToString(),
                DATA2 = taskModel.DataTable2.Count.ToString(),
                DATA3 = taskModel.DataTable3.Count.ToString()
            };
            string taskFilePath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + TaskName + "/" + TaskName + ".lrc";
            JsonHelper.WriteJson<TaskModel>(taskModel, taskFilePath);
            if (dataGather == null)
            {
                dataGather = new List<TaskModel>();
            }
            dataGather.Add(snapshot);
            string snapshotPath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + TaskName + "/" + "@" + TaskName + ".lrc";
            JsonHelper.WritePageJson(10, 1, dataGather, snapshotPath);

            IList filterData = null;
            //表格部分
            if (isSelected == false)
            {
                dataGridTable.Datas = dataRunRecord;
                return;
            }
            //筛选保存部分
            SaveDataFilterForm saveDataFilterForm = JsonHelper.ReadJson<SaveDataFilterForm>(AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + TaskName + "/" + TaskName + "" + ".lrc");
            // The filter settings come from the same TaskName.lrc file, read as
            // SaveDataFilterForm, and are copied field by field into a taskmodelMager.
            taskItemFilter filter = new taskItemFilter();
            taskmodelMager filterSettings = new taskmodelMager()
            {
                _StartNumbers = saveDataFilterForm.TaskFilterToNumbers,
                _EndNumbers = saveDataFilterForm.TaskFilterToNumbere,
                _NumberHisDate = saveDataFilterForm.TaskFilterHisDate,
                _From = saveDataFilterForm.TaskFilterFrom,
                _To = saveDataFilterForm.TaskFilterTo,
                _ContentCss = saveDataFilterForm.ContentCss,
                IncludeStr = saveDataFilterForm.TaskFilterInclude,
                UrlRegexFilter = saveDataFilterForm.TaskUrlRegexFilter,
                _QueryString = saveDataFilterForm.TaskQueryStrFilter,
                ExcludeStr = saveDataFilterForm.TaskFilterNotInclude,
                IsRegex = saveDataFilterForm.IsRegex
            };
            filter.Settings = filterSettings;
            filter.urlCombine(taskModel.StartUrl);

            // An empty UrlRegexFilter filters with FilterTaskGather; any pattern switches to
            // FilterTaskGatherByUrlRegex.
            if (string.IsNullOrEmpty(filter.Settings.UrlRegexFilter) == true)
            {
                filterData = dataRunRecord.CommonFilter(filter.FilterTaskGather, 0);
            }
            else
            {
                filterData = dataRunRecord.CommonFilter(filter.FilterTaskGatherByUrlRegex, 0);
            }
            // A null filter result falls back to showing the unfiltered history.
            if (filterData != null)
            {
                dataGridTable.Datas = filterData;
            }
            else
            {
                dataGridTable.Datas = dataRunRecord;
            }
        }

        private bool IsNotExcludedTable(TaskItem item)
        {
            var excludedTables = new[] { "分区表", "区域维护表", "时区表" };
            return !excludedTables.Contains(item.TableName);
        }
    }
}
