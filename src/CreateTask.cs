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
        TaskModel taskModel;

        /// <summary>
        /// The setter replaces all items with one entry per string; the getter reads back only the
        /// items' texts.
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
        /// Returns an empty string when nothing is selected. The setter selects the item whose text
        /// matches, or nothing if none does; SingleOrDefault throws if two items share the same
        /// text.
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
        /// The template is read at construction so the group name is set on the model before the UI
        /// is built.
        /// </summary>
        public CreateTask(string groupName)
        {
            string jsonPath = $@"{CSPath.modelPath}TaskModel.json";
            this.taskModel = JsonConvert.DeserializeObject<TaskModel>(File.ReadAllText(jsonPath)) ?? new TaskModel();
            this.taskModel.GroupName = groupName;
        }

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

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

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
