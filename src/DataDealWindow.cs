/*
 * Shows a window for picking a data-processing step and returns the user's choice through Close.
 * The left list's items each close the window with a fixed numeric tag when clicked, and an int
 * dropped on the right panel closes it the same way. The right panel holds one editor per entry of
 * DataDealList, built in OnInitialized after InitializeComponent has created panelForm and
 * listBoxRule. Double-clicking an editor closes the window with a copy of that entry's pairs
 * instead. Small controls below keep the editable settings of each step type.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using CPF;
using CPF.Controls;
using CPF.Design;
using CPF.Drawing;
using CPF.Input;
using CPF.Shapes;

namespace LRCJQ
{
    public class DataDealWindow : CPF.Controls.Window
    {
        private CPF.Controls.ListBox listBoxRule;
        /// <summary>
        /// Editors in the order of DataDealList, so index i here is entry i there.
        /// </summary>
        private List<CPF.Controls.Control> listRule = new List<CPF.Controls.Control>();
        private CPF.Controls.Panel panelForm;
        /// <summary>
        /// Holds the panel's heading TextBlock, which createListRuleData keeps a reference to
        /// before clearing panelForm.
        /// </summary>
        private CPF.Controls.TextBlock taskStatus;
        /// <summary>
        /// Each entry is a list of (key, value) pairs for one step; the pair keyed "Name" picks its
        /// editor.
        /// </summary>
        private List<Collection<(string, string)>> dataDealList = new List<Collection<(string, string)>>();

        /// <summary>
        /// 数据处理
        /// </summary>
        public List<Collection<(string, string)>> DataDealList
        {
            get => dataDealList;
            set => dataDealList = value;
        }

        public DataDealWindow(List<Collection<(string, string)>> dataDealList)
        {
            // Assigned before InitializeComponent and before OnInitialized, where
            // createListRuleData reads the list.
            DataDealList = dataDealList;
            InitializeComponent();
        }
        protected override void InitializeComponent()
        {
            AllowDrop = true;
            //窗体图标
            Icon = new Bitmap("/LRCJQ/res/garvitix.ico");
            Title = "作用类型列表";
            Width = 620;
            Height = 450;
            StartPosition = WindowStartPosition.CenterScreen;
            var dockPanel = new DockPanel();
            //左侧数据作用类型列表
            var panel = new CPF.Controls.Panel
            {
                Background = "#e3e3e3",
                Padding = new Thickness(10, 10, 10, 10),
                Width = 140,
                ClipToBounds = true,
                Children =
                {
                    new TextBlock
                    {
                        Text = "数据作用类型列表",
                        TextColor = "#1894ff",
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(0, 0, 0, 5),
                        FontSize = 11,
                        VerticalAlignment = VerticalAlignment.Top,
                        IsVisible = false
                    },
                    (listBoxRule = new ListBox
                    {
                        FontSize = 11,
                        MinHeight = 200,
                        Background = "#ccffff",
                        IsAutoWidth = true,
                        MinWidth = 120,
                        Children =
                        {
                            new ListBoxItem
                            {
                                Content = "文本检测提取",
                                Tag = 101,
                                Commands = { { nameof(MouseUp), SelectTextExtract } }
                            },
                            new ListBoxItem
                            {
                                Content = "文本解析替换",
                                Tag = 102,
                                Commands = { { nameof(MouseUp), SelectTextReplace } }
                            },
                            new ListBoxItem
                            {
                                Content = "文章提取器",
                                Tag = 103,
                                Commands = { { nameof(MouseUp), SelectArticleExtract } }
                            },
                            new ListBoxItem
                            {
                                Content = "内容截取",
                                Tag = 104,
                                Commands = { { nameof(MouseUp), SelectContentExtract } }
                            },
                            new ListBoxItem
                            {
                                Content = "编码转换",
                                Tag = 105,
                                Commands = { { nameof(MouseUp), SelectEncoding } }
                            },
                            new ListBoxItem
                            {
                                Content = "请求采集",
                                Tag = 106,
                                Commands = { { nameof(MouseUp), SelectHttp } }
                            },
                            new ListBoxItem
                            {
                                Content = "javaScript解析",
                                Tag = 107,
                                Commands = { { nameof(MouseUp), SelectJavaScript } }
                            },
                            new CPF.Controls.Panel
                            {
                                Height = 6,
                            },
                            new ListBoxItem
                            {
                                Content = "二级采集终止判断",
                                Tag = 201,
                                Commands = { { nameof(MouseUp), SelectDetailStop } }
                            },
                            new ListBoxItem
                            {
                                Content = "列表采集终止判断",
                                Tag = 202,
                                Commands = { { nameof(MouseUp), SelectListStop } }
                            },
                            new CPF.Controls.Panel
                            {
                                Height = 6,
                            },
                            new ListBoxItem
                            {
                                Content = "CSharp解析",
                                Tag = 301,
                                Commands = { { nameof(MouseUp), SelectCSharp } }
                            }
                        }
                    })
                }
            };
            dockPanel.Children.Add(panel);
            //设置子元素dock为左侧
            DockPanel.SetDock(panel, Dock.Left);
            //右侧表单
            panelForm = new CPF.Controls.Panel
            {
                Background = "#ffffff",
                Padding = new Thickness(10, 5, 10, 5),
                ClipToBounds = true,
                Children =
                {
                    new TextBlock
                    {
                        Text = "数据处理面板",
                        TextColor = "#1894ff",
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(0, 0, 0, 5),
                        FontSize = 12,
                        VerticalAlignment = VerticalAlignment.Top,
                    }
                }
            };
            dockPanel.Children.Add(panelForm);
            panelForm.SetValue(DockPanel.DockProperty, Dock.Right);
            //选择列表框的数据
            listBoxRule.SelectionChanged += (sender, e) =>
            {
                for (var i = 0; i < listRule.Count; i++)
                {
                    listRule[i].IsVisible = (listBoxRule.SelectedIndexes.Length!=0 && i == listBoxRule.SelectedIndexes[0]);
                    if (listRule[i].IsVisible == true)
                    {
                        taskStatus.IsVisible = true;
                        break;
                    }
                }
            };
            //监听拖动事件
            panelForm.DragDrop += (sender, e) =>
            {
                Log.Info($"拖动开始:{sender},{e},{e.Data.Contains(typeof(int)) == true},{e.Data.Get(typeof(int))}");
                if (e.Data.Contains(typeof(int)) == true)
                {
                    //获取数据
                    //关闭
                    this.Close((int)e.Data.Get(typeof(int)));
                }
            };

            //监听窗口关闭事件
            this.Closed += (sender, e) =>
            {
                Log.Info("数据处理窗口关闭");
                this.Close();
            };

            Content = dockPanel;
        }
        /// <summary>
        /// Any later change to Opacity animates over 280 ms with an ease-out cubic curve.
        /// </summary>
        protected override void OnInitialized()
        {
            //窗体关闭透明度动画
            Transitions = new()
                {
                    new DoubleTransition() { Property = nameof(Opacity), Duration = TimeSpan.FromMilliseconds(280), Ease = new CubicEase() { Type = EasingType.Out } }
                };

            //根据窗体类型添加具体数据和控件
            createListRuleData();
        }
        /// <summary>
        /// 创建listRule
        /// </summary>
        void createListRuleData()
        {
            //清空默认子元素
            foreach (var item in panelForm.Children)
            {
                // The first TextBlock found is the heading built in InitializeComponent; the loop
                // stops there.
                if (item as TextBlock != null)
                {
                    taskStatus = item as TextBlock;
                    break;
                }
            }
            // From here on taskStatus is no longer a child of panelForm.
            panelForm.Children.Clear();
            //轮询DataDealList
            for (int i = 0; i < DataDealList.Count; i++)
            {
                Collection<(string, string)> item = DataDealList[i];
                //轮询item.Value获取类型
                string name = string.Empty;
                // Only the first pair whose key is exactly "Name" counts; with no such pair name
                // stays empty and ChooseControl returns a plain Control.
                foreach ((string, string) tuple in item)
                {
                    if (tuple.Item1.Equals("Name"))
                    {
                        name = tuple.Item2;
                        break;
                    }
                }
                //创建到listRule当中
                //创建type对应的控件
                CPF.Controls.Control control = DataDealStep.Link(ChooseControl(name, item), item);
                //创建一个区域
                listRule.Add(control);
                // Added by index, which matches the control just appended because listRule grows
                // by one per loop pass.
                panelForm.Children.Add(listRule[i]);
                //双击
                control.DoubleClick += (sender, e) =>
                {
                    //切断和原有数据的链接
                    Collection<(string, string)> newCollection = new Collection<(string, string)>();
                    // The pairs are value tuples, so copying them leaves the entry in DataDealList
                    // out of whatever the caller does with the result.
                    if (item.Count > 0)
                    {
                        foreach (var setting in item)
                        {
                            newCollection.Add(setting);
                        }
                    }
                    this.Close(newCollection);
                };
                // Only the first editor starts visible; the list's SelectionChanged handler
                // compares listRule indexes with the first selected index, and an empty selection
                // hides every editor.
                if (i == 0)
                {
                    listRule[i].IsVisible = true;
                }
                else
                {
                    listRule[i].IsVisible = false;
                }
            }
        }
        /// <summary>
        ///根据类型选择控件
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        CPF.Controls.Control ChooseControl(string type, Collection<(string, string)> itemParam = null)
        {
            // Matching is exact and case-sensitive: the labels are the list's texts, which name the steps.
            switch (type)
            {
                // Example: an entry with ("Name", "编码转换") gets an EncodingForm; "内容截取" shares
                // ContentExtract with "文本检测提取", and the two stop-check labels fall to the default.
                case "文本检测提取":
                    return new ContentExtract();
                case "文本解析替换":
                    return new ContentReplace();
                case "文章提取器":
                    return new ArticleExtract();
                case "内容截取":
                    return new ContentExtract();
                case "文本替换":
                    return new ContentReplace();
                case "编码转换":
                    return new EncodingForm();
                case "请求采集":
                    return new Http();
                case "javaScript解析":
                    return new JavaScript();
                case "CSharp解析":
                    return new CSharpCode();
                default:
                    return new CPF.Controls.Control();
            }
        }
        /// <summary>
        /// 步骤名称：列表中带该标记的项的文字
        /// </summary>
        public string StepName(int tag)
        {
            // Spacer Panels among the children fail the ListBoxItem test and are skipped.
            foreach (var item in listBoxRule.Children)
            {
                // The static object Equals boxes tag, so StepName(201) returns "二级采集终止判断"; a tag
                // not in the list returns null, as does content that is not a string.
                if (item is ListBoxItem listItem && Equals(listItem.Tag, tag))
                {
                    return listItem.Content as string;
                }
            }
            return null;
        }
        /// <summary>
        /// 非鼠标操作或鼠标左键
        /// </summary>
        private static bool IsLeftButton(object b)
        {
            // Non-mouse arguments, null included, count as a left press; a right or middle release
            // returns false.
            return !(b is MouseButtonEventArgs args) || args.MouseButton == MouseButton.Left;
        }
        /// <summary>
        /// Each of these handlers closes with the same number as its item's Tag, so StepName on the
        /// result gives the item's text; the two must be changed together.
        /// </summary>
        private void SelectDetailStop(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(201);
            }
        }
        private void SelectListStop(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(202);
            }
        }
        /// <summary>
        /// 301 is the only tag in the third group.
        /// </summary>
        private void SelectCSharp(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(301);
            }
        }
        /// <summary>
        /// 105 for the encoding item; the editors' EncodingForm is not involved here.
        /// </summary>
        private void SelectEncoding(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(105);
            }
        }
        private void SelectContentExtract(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(104);
            }
        }
        private void SelectJavaScript(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(107);
            }
        }
        private void SelectHttp(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(106);
            }
        }
        private void SelectArticleExtract(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(103);
            }
        }
        private void SelectTextReplace(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(102);
            }
        }
        private void SelectTextExtract(CpfObject a, object b)
        {
            if (IsLeftButton(b))
            {
                this.Close(101);
            }
        }
    }
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class ArticleExtract : CPF.Controls.Control
    {
        /// <summary>
        /// Title and content are both extracted by default, content without tags.
        /// </summary>
        public bool IsGetTitle { get; set; } = true;
        public bool IsGetContent { get; set; } = true;
        public bool IsContentWithTags { get; set; } = false;
        protected override void InitializeComponent()
        {
            this.InitInstance(this);
        }
        protected override void OnInitialized()
        {
        }

    }
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class ContentExtract : CPF.Controls.Control
    {
        /// <summary>
        /// Empty strings are the defaults for both bounds.
        /// </summary>
        public string StartStr { get; set; } = string.Empty;
        public string EndStr { get; set; } = string.Empty;
        protected override void InitializeComponent()
        {
            this.InitInstance(this);
        }
        protected override void OnInitialized()
        {

        }
    }
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class ContentReplace : CPF.Controls.Control
    {
        /// <summary>
        /// Pattern is read as a regular expression by default, since IsUseRegex starts true.
        /// </summary>
        public string Pattern { get; set; } = "";
        public string Replacement { get; set; } = "";
        public bool IsUseRegex { get; set; } = true;
        protected override void InitializeComponent()
        {
            this.InitInstance(this);
        }
        protected override void OnInitialized()
        {

        }
    }
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class CSharpCode : CPF.Controls.Control
    {
        public string CSCode { get; set; } = "";
        protected override void InitializeComponent()
        {
            this.InitInstance(this);
        }
        protected override void OnInitialized()
        {
        }
    }
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class EncodingForm : CPF.Controls.Control
    {
        /// <summary>
        /// Set only by the SelectionChanged handler in OnInitialized.
        /// </summary>
        public string TransformType { get; set; } = string.Empty;
        /// <summary>
        /// Inside this class Encoding names this property, which is why the handler spells out
        /// System.Text.Encoding.
        /// </summary>
        public string Encoding { get; set; } = string.Empty;
        protected override void InitializeComponent()
        {
            this.InitInstance(this);
        }
        protected override void OnInitialized()
        {
            //监听模式下拉框事件
            changeItem.SelectionChanged += (sender, e) =>
            {
                // Indexes other than 0, 1 and 2 leave both properties unchanged.
                switch (changeItem.SelectedIndexes[0])
                {
                    case 0:
                        //转换成UTF-8
                        TransformType = "转换成UTF-8";
                        // Stores the encoding's header name, "utf-8" for UTF-8, not the label.
                        Encoding = System.Text.Encoding.UTF8.HeaderName;
                        break;
                    case 1:
                        //转换成GB2312
                        TransformType = "转换成GB2312编码";
                        Encoding = System.Text.Encoding.GetEncoding("gb2312").HeaderName;
                        break;
                    case 2:
                        //转换成BIG5编码
                        TransformType = "转换成BIG5编码";
                        Encoding = System.Text.Encoding.GetEncoding("Big5").HeaderName;
                        break;
                }
            };
            // Assigned after subscribing, so any SelectionChanged it raises already reaches the
            // handler above.
            changeItem.SelectedIndexes = new long[] { 0 };
        }

        private void SelectUtf8(CpfObject a, object b)
        {
            // Same left-button rule as DataDealWindow.IsLeftButton, written inline.
            if (!(b is MouseButtonEventArgs args) || args.MouseButton == MouseButton.Left)
            {
                changeItem.SelectedIndexes = new long[] { 0 };
            }

        }
        private CPF.Controls.Panel panelEncoding;
    }
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class Http : CPF.Controls.Control
    {
        /// <summary>
        /// Empty by default; IsRedirect starts false.
        /// </summary>
        public string Method { get; set; } = string.Empty;
        public string ResponeCoding { get; set; } = string.Empty;
        public bool IsRedirect { get; set; } = false;
        public string PostData { get; set; } = string.Empty;
        protected override void InitializeComponent()
        {
            this.InitInstance(this);
        }
        protected override void OnInitialized()
        {

        }
    }
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class JavaScript : CPF.Controls.Control
    {
        /// <summary>
        /// Holds script text as a string, empty by default.
        /// </summary>
        public string Js { get; set; } = string.Empty;
        protected override void InitializeComponent()
        {
            this.InitInstance(this);
        }
        protected override void OnInitialized()
        {
        }

    }
}
