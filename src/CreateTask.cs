/*
 * Edits one task's settings in a single-tab form. The constructor loads the TaskModel template and
 * sets its group, InitializeComponent builds the controls, and OnInitialized fills the group list
 * from folders, binds each box two-way to the model or its first page, and adds menu entries to
 * the context menus. Those entries open helper dialogs and write their results back into the
 * boxes, and the bindings then push the text into the model. A caller reads the public taskModel
 * to get the edited task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CPF;
using CPF.Controls;
using CPF.Drawing;
using LRCJQ.Bll;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static System.Net.Mime.MediaTypeNames;
using static CPF.Controls.TabControl;

namespace LRCJQ
{
    [CPF.Design.DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class CreateTask : Control
    {
        //标题
        TextBox title;
        //起始链接
        TextBoxMultiple startUrls;
        //列表XPath
        TextBoxMultiple listXPath;
        //链表XPath
        TextBoxMultiple nextLinkXPath;
        //分组名称
        public ComboBox cbbGroupName;
        //是否启用Post
        CheckBox ckbIsPost;
        /// <summary>
        /// OnInitialized binds the controls to this object, so edits in the form land here.
        /// </summary>
        public TaskModel taskModel;

        /// <summary>
        /// Reading returns each item's text; setting replaces every item with one ComboBoxItem per
        /// string.
        /// </summary>
        public List<string> GroupList
        {
            get
            {
                IEnumerable<ComboBoxItem> items = cbbGroupName.Items.OfType<ComboBoxItem>();
                return items.Select(t => t.Text).ToList();
            }
            set
            {
                cbbGroupName.Items = value.ConvertAll(item => new ComboBoxItem { Text = item });
            }
        }
        /// <summary>
        /// Gives an empty string when nothing is selected. Setting selects the one item whose text
        /// matches; with no match the selection becomes null, and SingleOrDefault throws if two
        /// items share that text.
        /// </summary>
        private string GroupName
        {
            get
            {
                if (cbbGroupName.SelectedItem == null!) return string.Empty;
                return (string)cbbGroupName.SelectedItem.Text!;
            }
            set
            {
                if (cbbGroupName.Items == null) return;
                cbbGroupName.SelectedItem = cbbGroupName.Items.OfType<ComboBoxItem>().SingleOrDefault(t => t.Text == value)!;
            }
        }

        public string StartUrls
        {
            get { return startUrls.Text; }
            set { startUrls.Text = value; }
        }

        /// <summary>
        /// The group is stored on the model here and only selected in the combo box later, once
        /// OnInitialized has filled it.
        /// </summary>
        public CreateTask(string groupName)
        {
            string jsonPath = $@"{CSPath.modelPath}TaskModel.json";
            this.taskModel = JsonConvert.DeserializeObject<TaskModel>(File.ReadAllText(jsonPath)) ?? new TaskModel();
            this.taskModel.GroupName = groupName;
        }

        /// <summary>
        /// Each size change of startUrls resets its height to 100. The handler is removed before it
        /// is added, so it stays registered once if this runs again.
        /// </summary>
        protected override void InitializeComponent()
        {

            Content = new TabControl
            {
                Name = "taskTabControl",
                TabStripPlacement = TabPlacement.Top,
                Margin = Thickness.One,
                Items =
                {
                    new TabItem
                    {
                        Header="采集配置",
                        Padding=new Thickness(10d,5d,10d,5d),
                        Content=new DockPanel
                        {
                            Background=Brushes.White,
                            Margin=Thickness.Left(2d)+Thickness.Top(2d),
                            Children =
                            {
                                new DockPanel
                                {
                                    DockAlign=Direction.Top,
                                    Children =
                                    {
                                        new DockPanel
                                        {
                                            DockAlign=Direction.Top,
                                            Margin = Thickness.Top(10d) + Thickness.Left(10d) + Thickness.Right(10d),
                                            Children =
                                            {
                                                new TextBlock
                                                {
                                                    Width = 80,
                                                    Text = "分组名称：",
                                                    DockAlign = Direction.Left,
                                                    VerticalAlignment = VerticalAlignment.Center
                                                },
                                                (cbbGroupName ??= new ComboBox
                                                {
                                                    Name = "cbbGroupName",
                                                    Height = 30,
                                                    MenuMaxHeight = 130,
                                                })
                                            }
                                        },
                                        new DockPanel
                                        {
                                            DockAlign=Direction.Top,
                                            Margin = Thickness.Top(10d) + Thickness.Left(10d) + Thickness.Right(10d),
                                            Children =
                                            {
                                                new TextBlock
                                                {
                                                    Width = 80,
                                                    Text = "标题：",
                                                    DockAlign = Direction.Left,
                                                    VerticalAlignment = VerticalAlignment.Center
                                                },
                                                (title ??= new TextBox
                                                {
                                                    Name = "title",
                                                    Height = 30
                                                })
                                            }
                                        },
                                        new DockPanel
                                        {
                                            DockAlign=Direction.Top,
                                            Margin = Thickness.Top(10d) + Thickness.Left(10d) + Thickness.Right(10d),
                                            Children =
                                            {
                                                new TextBlock
                                                {
                                                    Width = 80,
                                                    Text = "起始链接：",
                                                    DockAlign = Direction.Left
                                                },
                                                (startUrls ??= new TextBoxMultiple
                                                {
                                                    Name = "startUrls",
                                                    LayoutAction=new Action<Rect, Rect, bool>((oldFinalRect, finalRect, arrangeRequest) =>
                                                    {
                                                        if (oldFinalRect.Size == finalRect.Size) return;
                                                        startUrls.Height = 100;
                                                    }),
                                                    AcceptsReturn=true,
                                                    ContextMenu=CreateContextMenu(startUrls)
                                                })
                                            }
                                        },
                                        new DockPanel
                                        {
                                            DockAlign=Direction.Top,
                                            Margin = Thickness.Top(10d) + Thickness.Left(10d) + Thickness.Right(10d),
                                            Children =
                                            {
                                                new TextBlock
                                                {
                                                    Text="列表XPath：",
                                                    DockAlign = Direction.Left,
                                                    Width = 80
                                                },
                                                new Button { Content = "数据处理", DockAlign = Direction.Right, Commands = { { nameof(Button.Click), OpenDataDeal } } },
                                                (listXPath ??= new TextBoxMultiple
                                                {
                                                    Name = "listXPath",
                                                    ContextMenu=CreateContextMenu(listXPath)
                                                })
                                            }
                                        },
                                        new DockPanel
                                        {
                                            DockAlign=Direction.Top,
                                            Margin = Thickness.Top(10d) + Thickness.Left(10d) + Thickness.Right(10d),
                                            Children =
                                            {
                                                new TextBlock
                                                {
                                                    Width = 80,
                                                    Text = "链接XPath：",
                                                    DockAlign = Direction.Left
                                                },
                                                (nextLinkXPath??=new TextBoxMultiple
                                                {
                                                    Name = "nextLinkXPath",
                                                    ContextMenu=CreateContextMenu(nextLinkXPath)
                                                })
                                            }
                                        },
                                        new DockPanel
                                        {
                                            DockAlign=Direction.Top,
                                            Margin = Thickness.Top(10d) + Thickness.Left(10d) + Thickness.Right(10d),
                                            Children =
                                            {
                                                new TextBlock
                                                {
                                                    Width = 80,
                                                    Text = "是否Post：",
                                                    DockAlign = Direction.Left,
                                                    VerticalAlignment = VerticalAlignment.Center
                                                },
                                                (ckbIsPost ??= new CheckBox
                                                {
                                                    Name = "ckbIsPost",
                                                    HorizontalAlignment = HorizontalAlignment.Left,
                                                    VerticalAlignment = VerticalAlignment.Center,
                                                    Width = 20,
                                                    Height = 20
                                                })
                                            }
                                        },
                                    }
                                },
                                new TextBlock
                                {
                                    DockAlign=Direction.Outer,
                                    Margin=new Thickness(10d),
                                    Text="提示：表单数据要写在起始URL后面，例如http://qq.com/hellokitty.aspx?__EVENTARGUMENT={0}&__EVENTTARGET=&page={1}&__EVENTVALIDATION=&__VIEWSTATE=" +
                                    "去掉采集窗口URL前缀http://qq.com/，表单设置为__EVENTARGUMENT=或者__EVENTARGUMENT={1}。替换第一个点位符数值内容（多个表单数据用&分隔）。"
                                }
                            }
                        }
                    },
                }
            };
            ((TabControl)Content).Events.Remove(SelectionChangedEvent, taskTabControl_SelectionChanged);
            ((TabControl)Content).Events.Add(SelectionChangedEvent, taskTabControl_SelectionChanged);
        }

        /// <summary>
        /// Lists the group folders with the task's group selected, and binds the boxes to the task: the
        /// start URLs one a line in the box, as a {startUrl} rule (joined by '|') in the task; the list and
        /// link XPaths to its first page's row and pagination XPaths.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Path.GetFileName turns each folder path into its last segment, e.g. a path ending in
            // News gives News.
            GroupList = Directory.GetDirectories(CSPath.taskPath).Select(Path.GetFileName).ToList();
            // Runs before the SelectionChanged handler is attached, so this first selection does
            // not write back; a group with no folder leaves nothing selected.
            GroupName = taskModel.GroupName;
            cbbGroupName.SelectionChanged += (s, e) => taskModel.GroupName = GroupName;
            // Pages must hold at least one page or this throws; the form edits only the first
            // page.
            TaskModel.Page page = taskModel.Pages[0];
            title.Bind(TextBox.TextProperty, taskModel, nameof(TaskModel.TaskName), BindingMode.TwoWay);
            // One URL per line in the box maps to a single rule: typing a, newline, b stores
            // {startUrl}a|b, and that rule shows again as two lines; '\r' is stripped so Windows
            // line breaks leave no stray characters.
            startUrls.Bind(TextBox.TextProperty, taskModel, nameof(TaskModel.StartUrls), BindingMode.TwoWay,
                (string rule) => rule?.Replace("{startUrl}", "").Replace('|', '\n'), (string text) => "{startUrl}" + text.Replace("\r", "").Replace('\n', '|'));
            listXPath.Bind(TextBox.TextProperty, page, nameof(page.RowXPath), BindingMode.TwoWay);
            nextLinkXPath.Bind(TextBox.TextProperty, page, nameof(page.PaginationXPath), BindingMode.TwoWay);
            // 填了链接XPath即单击该链接翻页，直到没有该链接；留空不翻页
            nextLinkXPath.TextChanged += (s, e) => page.PaginationMode = nextLinkXPath.Text == "" ? 0 : 1;
            // IsChecked is bound by name through a UIProperty.
            ckbIsPost.Bind(new UIProperty(nameof(CheckBox.IsChecked)), taskModel, nameof(TaskModel.IsPost), BindingMode.TwoWay);
            // These entries are added after the three that CreateContextMenu gives each box.
            startUrls.ContextMenu.Items.Add(MenuEntry("构造批量网址规则", OpenStartUrlsKey));
            listXPath.ContextMenu.Items.Add(MenuEntry("行标签XPath", () => OpenRowXPath(page)));
            nextLinkXPath.ContextMenu.Items.Add(MenuEntry("分页地址识别", OpenPagingXPath));
        }

        /// <summary>
        /// The click arguments are ignored; the item just runs the action.
        /// </summary>
        MenuItem MenuEntry(string header, Action action)
        {
            MenuItem item = new MenuItem { Header = header };
            item.Click += (s, e) => action();
            return item;
        }

        /// <summary>Adds the rule CreateStartUrlsKey builds ([step-start-end]) at the end of the start URLs.</summary>
        async void OpenStartUrlsKey()
        {
            CreateStartUrlsKey keyWindow = new CreateStartUrlsKey();
            // Only a result of true passes, so cancel or closing the window adds nothing. Step 1,
            // start 0 and end 20 append [1-0-20].
            if (await keyWindow.ShowDialog(FindParent<Window>()) is true)
                startUrls.Text += $"[{keyWindow.numStepLength.Value}-{keyWindow.numStartNum.Value}-{keyWindow.numEndNum.Value}]";
        }

        async void OpenRowXPath(TaskModel.Page page)
        {
            // The dialog edits the page itself; after it closes, whatever RowXPath then holds is
            // copied into the box, whether it was confirmed or not.
            await new RowXPathWindow(page).ShowDialog(FindParent<Window>());
            listXPath.Text = page.RowXPath;
        }

        async void OpenPagingXPath()
        {
            // The dialog starts from the current text in the box.
            PagingXPathWindow pagingWindow = new PagingXPathWindow { PagingXPath = nextLinkXPath.Text };
            await pagingWindow.ShowDialog(FindParent<Window>());
            // A null result leaves the box unchanged; a new value sets the text, which fires the
            // TextChanged handler that updates PaginationMode.
            if (pagingWindow.PagingXPath != null) nextLinkXPath.Text = pagingWindow.PagingXPath;
        }

        /// <summary>
        /// Builds a new menu on each call, so entries added later to one box do not appear on the
        /// others. No click handlers are attached to these three items here.
        /// </summary>
        private ContextMenu CreateContextMenu(TextBoxMultiple textBoxMultiple)
        {
            return new ContextMenu
            {
                Items = new UIElement[]
                {
                    new MenuItem
                    {
                        Header="Json示例"
                    },
                    new MenuItem
                    {
                        Header="详情示例"
                    },
                    new MenuItem
                    {
                        Header="加载配置"
                    }
                }
            };
        }

        void taskTabControl_SelectionChanged(CpfObject s, object e)
        {
        }
    }
}
