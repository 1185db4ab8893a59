/*
 * Edits the schedule of one task model and saves it. The pickers are bound two-way to the model's
 * string fields through the two TimeSpan converters, so the model changes as the user edits.
 * OnInitialized refreshes those fields from the task's saved .lrc file, checks the matching
 * schedule radio and picks which repeat panel to show. The OK handler copies the radio choices and
 * combo selections into the model, writes it back as JSON and registers it with a new TaskTimer
 * before closing.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Input;
using CPF.Platform;
using CPF.Shapes;
using LRCJQ.Common;
using System;

namespace LRCJQ
{
    public class MoreSet : Window
    {
        private Panel panelTop;
        private Panel panelStartTime;
        private Panel panelHisDate;
        private Panel panelEveryDay;
        private Panel panelEveryWeek;
        private Panel panelEveryMonth;
        private WrapPanel panelMonth;
        /// <summary>
        /// OK turns the chosen day into ScheduleWeek by stripping 周 and mapping the rest, so 周三
        /// becomes "3" and 周日 "7". OnInitialized reverses this by index, so "3" selects item 2.
        /// </summary>
        public ComboBox cbbWeeks;
        /// <summary>
        /// Holds 1 to 31 in order, so an item's index is the day minus one. OK stores the selected
        /// text plus " 号", e.g. "15 号".
        /// </summary>
        public ComboBox cbbMonths;
        /// <summary>
        /// Pickers write into this model as soon as they change, before OK is pressed, and the OK
        /// handler writes the radio choices into it.
        /// </summary>
        private TaskModel _taskModel { get; set; }
        /// <summary>
        /// The OK handler compares this with the DataContext values of the ScheduleType radios.
        /// "Timer" sets Schedule and, depending on RepeatType, the week or month field. "Interval"
        /// sets only Schedule and ScheduleType. Any other value changes neither, but the file is
        /// still written.
        /// </summary>
        [RadioButtonGroupAttribute("ScheduleType")]
        public string ScheduleType { get; set; }
        /// <summary>
        /// Matched against AfterMinutes, AfterWeeks or AfterMonths, the DataContext values of the
        /// three repeat radios; it is copied to the model only under Timer.
        /// </summary>
        [RadioButtonGroupAttribute("RepeatType")]
        public string RepeatType { get; set; }

        private string GroupName { get; set; }
        /// <summary>
        /// The fields are set before InitializeComponent because the bindings made there read the
        /// model.
        /// </summary>
        public MoreSet(TaskModel _taskModel, string groupName)
        {
            this._taskModel = _taskModel;
            this.GroupName = groupName;
            InitializeComponent();
        }
        /// <summary>
        /// Builds the layout top to bottom: title, schedule radios, first-run time, the three
        /// repeat panels, history date and the button row. OK saves to
        /// 任务组/GroupName/TaskName/TaskName.lrc under the app base directory, using the group passed
        /// to the constructor.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.Icon = new Bitmap("avares://CPFManager/Resources/Curl.ico");

            this.ShowInTaskbar = false;
            this.Topmost = true;
            this.CanResize = false;
            this.MinimizeButtonVisible = false;
            this.MaximizeButtonVisible = false;
            this.Background = Brushes.GhostWhite;
            this.Title = "计划定时";
            Width = 360;
            Height = 500;
            this.StartupLocation = WindowStartupLocation.CenterParent;

            StackPanel mainPanel = new StackPanel
            {
                Width = 360,
                Height = 500,
                Orientation = Orientation.Vertical,
                Padding = new Thickness { Horizontal = 20, Vertical = 10 },
                Margin = new Thickness { Horizontal = 10, Vertical = 10 },
            };
            Children.Add(mainPanel);

            Panel panelTitle = new Panel
            {
                Height = 30,
            };
            TextBlock labelTitle = new TextBlock
            {
                Name = "labelTask",
                PresenterFor = this,
                Text = "未命名",
                FontSize = 18,
                Foreground = Brushes.Blue,
            };
            panelTitle.Children.Add(labelTitle);
            panelTop = new Panel
            {
                Height = 40,
                Bounds = new Rectangle(10, 45, Width, 40),
            };
            RadioButton rbtnTimer = new RadioButton
            {
                Name = "rbtnTimer",
                PresenterFor = this,
                Text = "定时运行",
                Bounds = new Rectangle(10, 10, 80, 30),
                GroupName = "ScheduleType",
                DataContext = "Timer"
            };
            RadioButton rbtnInterval = new RadioButton
            {
                Name = "rbtnInterval",
                PresenterFor = this,
                Text = "计划采集",
                Bounds = new Rectangle(90, 10, 80, 30),
                GroupName = "ScheduleType",
                DataContext = "Interval"
            };
            panelTop.Children.Add(rbtnTimer);
            panelTop.Children.Add(rbtnInterval);

            panelStartTime = new Panel
            {
                Height = 90,
                Bounds = new Rectangle(10, 90, 340, 90),
                Background = Brushes.White,
            };

            Label labelStartTime = new Label
            {
                Width = 80,
                Content = "第一次运行时间：",
                Bounds = new Rectangle(0, 10, 90, 30),
            };
            panelStartTime.Children.Add(labelStartTime);

            TimePicker timePickerStartTime = new TimePicker
            {
                Name = "timePickerStartTime",
                Bounds = new Rectangle(100, 10, 110, 30),
                Padding = new Thickness { Vertical = 5, Horizontal = 10, },
                BorderThickness = new Thickness() { Horizontal = 1, Vertical = 2 },
            };
            timePickerStartTime.ControlTemplate = new levelTwoVideoGroup();
            timePickerStartTime.Bind(TimePicker.TimeSpanProperty, _taskModel, nameof(_taskModel.ScheduleStartTime), BindingMode.TwoWay, StringToTimeSpan, TimeSpanToString);

            panelStartTime.Children.Add(timePickerStartTime);

            panelEveryDay = new Panel
            {
                Height = 40,
                Bounds = new Rectangle(10, 180, 340, 40),
                Background = Brushes.White,
            };

            RadioButton rbtnAfterminutes = new RadioButton
            {
                Text = "每",
                Bounds = new Rectangle(0, 10, 40, 30),
                GroupName = "RepeatType",
                DataContext = "AfterMinutes"
            };
            panelEveryDay.Children.Add(rbtnAfterminutes);

            TimePicker timePickerAfterminutes = new TimePicker
            {

                Bounds = new Rectangle(50, 10, 100, 30),
                Padding = new Thickness { Vertical = 5, Horizontal = 10, },
                BorderThickness = new Thickness() { Horizontal = 1, Vertical = 2 },
            };
            timePickerAfterminutes.ControlTemplate = new levelTwoVideoGroup();
            timePickerAfterminutes.Bind(TimePicker.TimeSpanProperty, _taskModel, nameof(_taskModel.ScheduleAfterminutes), BindingMode.TwoWay, StringToTimeSpan, TimeSpanToString);
            panelEveryDay.Children.Add(timePickerAfterminutes);

            panelEveryWeek = new Panel
            {
                Height = 40,
                Bounds = new Rectangle(10, 180, 340, 40),
                Background = Brushes.White,
            };

            RadioButton rbtnEveryWeek = new RadioButton
            {
                Text = "每周",
                Bounds = new Rectangle(0, 10, 40, 30),
                GroupName = "RepeatType",
                DataContext = "AfterWeeks"
            };
            panelEveryWeek.Children.Add(rbtnEveryWeek);

            cbbWeeks = new ComboBox
            {
                Name = "cbbWeeks",
                Bounds = new Rectangle(50, 10, 100, 30),
                Padding = new Thickness { Vertical = 5, Horizontal = 10, }
            };
            cbbWeeks.Items.Add(new ListItem
            {
                Content = "周一",
                Value = "周一",
            });
            cbbWeeks.Items.Add(new ListItem
            {
                Content = "周二",
                Value = "周二",
            });
            cbbWeeks.Items.Add(new ListItem
            {
                Content = "周三",
                Value = "周三",
            });
            cbbWeeks.Items.Add(new ListItem
            {
                Content = "周四",
                Value = "周四",
            });
            cbbWeeks.Items.Add(new ListItem
            {
                Content = "周五",
                Value = "周五",
            });
            cbbWeeks.Items.Add(new ListItem
            {
                Content = "周六",
                Value = "周六",
            });
            cbbWeeks.Items.Add(new ListItem
            {
                Content = "周日",
                Value = "周日",
            });

            panelEveryWeek.Children.Add(cbbWeeks);

            panelEveryMonth = new Panel
            {
                Height = 80,
                Bounds = new Rectangle(10, 180, 340, 80),
                Background = Brushes.White,
            };
            RadioButton rbtnEveryMonth = new RadioButton
            {
                Text = "每月",
                Bounds = new Rectangle(0, 0, 40, 30),
                GroupName = "RepeatType",
                DataContext = "AfterMonths"
            };
            panelEveryMonth.Children.Add(rbtnEveryMonth);

            panelMonth = new WrapPanel
            {
                Bounds = new Rectangle(50, 0, 270, 80),
            };
            cbbMonths = new ComboBox { Name = "cbbMonths" };
            for (int i = 1; i <= 31; i++)
            {
                cbbMonths.Items.Add(new ListItem { Content = i.ToString(), Value = i.ToString() });
                Button btnSelectMonth = new Button
                {
                    Width = 30,
                    Height = 30,
                    Content = i.ToString(),
                };
                panelMonth.Children.Add(btnSelectMonth);
            }
            panelEveryMonth.Children.Add(panelMonth);
            panelEveryMonth.Children.Add(cbbMonths);

            panelHisDate = new Panel
            {
                Height = 160,
                Bounds = new Rectangle(10, 280, 340, 60),
                Background = Brushes.White,
            };

            Label labelHisDate = new Label
            {
                Width = 80,
                Content = "历史数据有效期：",
                Bounds = new Rectangle(0, 10, 90, 30),
            };
            panelHisDate.Children.Add(labelHisDate);

            DatePicker datePickerHisDate = new DatePicker
            {
                Bounds = new Rectangle(100, 10, 110, 30),
                Padding = new Thickness { Vertical = 5, Horizontal = 10, },
                BorderThickness = new Thickness() { Horizontal = 1, Vertical = 2 },
            };
            datePickerHisDate.ControlTemplate = new levelTwoVideoGroup();
            datePickerHisDate.Bind(DatePicker.SelectedDateProperty, _taskModel, nameof(_taskModel.ScheduleHisDate), BindingMode.TwoWay);
            panelHisDate.Children.Add(datePickerHisDate);

            Panel panelAway = new Panel
            {
                Width = 360,
                Height = 80,
                Bounds = new Rectangle(0, 0, 356, 90),
            };
            Button btnOK = new Button
            {
                Bounds = new Rectangle(30, 10, 100, 30),
                FontBackgroundColor = Colors.DodgerBlue,
                FontColor = Colors.White,
                Content = "确定"
            };
            btnOK.Click.Subscribe((s, e) =>
            {
                #region 获取运行类型，对应 定时采集、计划采集
                string SelectedGroupName = "ScheduleType";
                //获取当前选择的radiobutton
                string SelectedScheduleValue = ScheduleType;
                #endregion

                #region 获取定时启动方式
                if (SelectedScheduleValue == "Timer")
                {
                    //手工设置值 timer 或 interval
                    _taskModel.Schedule = SelectedScheduleValue;
                    //手工重置采集类型
                    _taskModel.ScheduleType = SelectedGroupName;

                    //定时运行时
                    //获取当前选择的radiobutton
                    string SelectedCheckValue = RepeatType;

                    //每天循环,定时间隔后自动运行
                    if (SelectedCheckValue == "AfterMinutes")
                    {
                        //手工重置重复类型
                        _taskModel.RepeatType = SelectedCheckValue;
                    }
                    //每周
                    else if (SelectedCheckValue == "AfterWeeks")
                    {
                        string week = cbbWeeks.SelectedText.Replace("周", "");
                        switch (week)
                        {
                            case "一":
                                _taskModel.ScheduleWeek = "1";
                                break;

                            case "二":
                                _taskModel.ScheduleWeek = "2";
                                break;

                            case "三":
                                _taskModel.ScheduleWeek = "3";
                                break;

                            case "四":
                                _taskModel.ScheduleWeek = "4";
                                break;

                            case "五":
                                _taskModel.ScheduleWeek = "5";
                                break;

                            case "六":
                                _taskModel.ScheduleWeek = "6";
                                break;

                            case "日":
                                _taskModel.ScheduleWeek = "7";
                                break;

                            case "天":
                                _taskModel.ScheduleWeek = "7";
                                break;
                        }


                        //手工重置重复类型
                        _taskModel.RepeatType = SelectedCheckValue;
                    }
                    //每月
                    else if (SelectedCheckValue == "AfterMonths")
                    {
                        //手工修改选择每月
                        _taskModel.RepeatType = SelectedCheckValue;

                        //手工修改每月的哪几天
                        _taskModel.ScheduleMonths = cbbMonths.SelectedText + " 号";
                    }
                }
                else if (SelectedScheduleValue == "Interval")
                {
                    //保存值 timer 或 interval
                    _taskModel.Schedule = SelectedScheduleValue;
                    //计划采集时
                    //手工重置采集类型
                    _taskModel.ScheduleType = SelectedGroupName;
                }
                #endregion
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + GroupName + "/" + _taskModel.TaskName + "/" + _taskModel.TaskName + ".lrc";
                JsonHelper.WriteJson<TaskModel>(_taskModel, filePath);
                TaskTimer timer = new TaskTimer();
                timer.AddTaskToManager(_taskModel);

                this.Close();
            });
            Panel panelCancel = new Panel
            {
                Bounds = new Rectangle(260, 10, 100, 30),
            };
            Button btnCancel = new Button
            {
                Bounds = new Rectangle(170, 10, 100, 30),

                BorderColor = Colors.LightGray,
                Content = "取消"
            };
            btnCancel.Click.Subscribe((s, e) =>
            {
                this.Close();
            });
            panelCancel.Children.Add(btnCancel);


            panelAway.Children.Add(btnOK);
            panelAway.Children.Add(panelCancel);
            mainPanel.Children.Add(panelTitle);
            mainPanel.Children.Add(panelTop);
            mainPanel.Children.Add(panelStartTime);
            mainPanel.Children.Add(panelEveryDay);
            mainPanel.Children.Add(panelEveryWeek);
            mainPanel.Children.Add(panelEveryMonth);
            mainPanel.Children.Add(panelHisDate);
            mainPanel.Children.Add(panelAway);
        }
        protected override void OnInitialized()
        {
            // Links the radio groups named in the attributes to the two string properties.
            RadioButtonGroupAttribute.Bind(this);
            var value = _taskModel;
            FindPresenterByName<TextBlock>("labelTask").Text = value.TaskName;
            // The path comes from the model's own GroupName and TaskName.
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "任务组/" + value.GroupName + "/" + value.TaskName + "/" + value.TaskName + ".lrc";
            if (System.IO.File.Exists(filePath) == true)
            {
                // Only the schedule fields are refreshed from the saved file; Schedule keeps the
                // caller's value, and that value decides the radios below.
                TaskModel taskObj = JsonHelper.ReadJson<TaskModel>(filePath);
                value.ScheduleStartTime = taskObj.ScheduleStartTime;
                value.ScheduleAfterminutes = taskObj.ScheduleAfterminutes;
                value.ScheduleWeek = taskObj.ScheduleWeek;
                value.ScheduleMonths = taskObj.ScheduleMonths;
                value.RepeatType = taskObj.RepeatType;
                value.ScheduleHisDate = taskObj.ScheduleHisDate;
            }
            // A stored week of "3" selects index 2; a missing or non-numeric value gives -1, which
            // means no selection.
            cbbWeeks.SelectedIndex = int.TryParse(value.ScheduleWeek, out int week) ? week - 1 : -1;
            // "15 号" strips to "15" and selects index 14; a null value skips Replace, TryParse
            // fails, and the index is -1.
            cbbMonths.SelectedIndex = int.TryParse(value.ScheduleMonths?.Replace(" 号", ""), out int day) ? day - 1 : -1;
            //定时或指定时间
            if (value.Schedule == "Timer")
            {
                FindPresenterByName<RadioButton>("rbtnTimer").IsChecked = true;
                FindPresenterByName<RadioButton>("rbtnInterval").IsChecked = false;

                //显示定时启动
                panelTop.Visibility = Visibility.Visible;

                //根据上面的选项显示面板
                if (value.RepeatType == "AfterMinutes")
                {
                    // Only the panel matching RepeatType is shown; any other RepeatType leaves all
                    // three panels as they were built.
                    panelEveryDay.Visibility = Visibility.Visible;
                    panelEveryWeek.Visibility = Visibility.Collapsed;
                    panelEveryMonth.Visibility = Visibility.Collapsed;
                }
                else if (value.RepeatType == "AfterWeeks")
                {
                    panelEveryDay.Visibility = Visibility.Collapsed;
                    panelEveryWeek.Visibility = Visibility.Visible;
                    panelEveryMonth.Visibility = Visibility.Collapsed;
                }
                else if (value.RepeatType == "AfterMonths")
                {
                    panelEveryDay.Visibility = Visibility.Collapsed;
                    panelEveryWeek.Visibility = Visibility.Collapsed;
                    panelEveryMonth.Visibility = Visibility.Visible;
                }
            }
            //指定时间
            else if (value.Schedule == "Interval")
            {
                FindPresenterByName<RadioButton>("rbtnTimer").IsChecked = false;
                FindPresenterByName<RadioButton>("rbtnInterval").IsChecked = true;
                //定时运行与计划采集的选项仍显示，可切回定时运行
                panelTop.Visibility = Visibility.Visible;

                // Interval uses no repeat settings, so all three repeat panels are hidden.
                panelEveryDay.Visibility = Visibility.Collapsed;
                panelEveryWeek.Visibility = Visibility.Collapsed;
                panelEveryMonth.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Converts the model's time text for the pickers. Null or empty text becomes zero; other
        /// text goes through TimeSpan.Parse, which throws on text it cannot read. For example,
        /// "08:30:00" gives 8 h 30 min.
        /// </summary>
        private Func<string, TimeSpan> StringToTimeSpan => str =>
        {
            if (string.IsNullOrEmpty(str) == true)
            {
                return new TimeSpan(0, 0, 0, 0, 0);
            }
            return TimeSpan.Parse(str);
        };

        /// <summary>
        /// Converts back to text in TimeSpan's default format, e.g. 08:30:00, which
        /// StringToTimeSpan can parse again.
        /// </summary>
        private Func<TimeSpan, string> TimeSpanToString => ts => ts.ToString();

        private void RbtnTimer_Checked(CpfObject s, object e)
        {
            RadioButton radioButton = s as RadioButton;
            //获取当前勾选的状态，为true时显示
            this.Visibility = radioButton.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void RbtnInterval_Checked(CpfObject s, object e)
        {
            RadioButton radioButton = s as RadioButton;
            this.Visibility = radioButton.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;

        }

        private void RbtnAfterminutes_Checked(CpfObject s, object e)
        {
            RadioButton radioButton = s as RadioButton;
            //发生变化执行
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }
            panelEveryDay.Visibility = radioButton.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void RbtnWeek_Checked(CpfObject s, object e)
        {
            RadioButton radioButton = s as RadioButton;
            //发生变化执行
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }
            panelEveryWeek.Visibility = radioButton.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void RbtnMonths_Checked(CpfObject s, object e)
        {
            RadioButton radioButton = s as RadioButton;
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }
            panelEveryMonth.Visibility = radioButton.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
