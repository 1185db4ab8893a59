/*
 * Main window of a task-collection app built on CPF. It reads a task tree from an XML file under
 * the app's Data folder and puts it in the tab headed "主界面". Each task item gets a click handler
 * and a menu to open, delete, rename, copy or run it, and tree edits are written back with
 * XmlUtil.InputXmlLRC. Tasks open as tabs holding a TaskForm or RunTaskControl, and the toolbar
 * handlers loop over the tabs to save, run, stop, refresh or toggle dev tools on each TaskForm.
 * The file also defines MessageBoxEx, a titled message dialog with an Ok button, and MessageItem,
 * a fixed-layout list item.
 */
using CPF.Controls;
using CPF.Shapes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CPF;
using CPF.Input;
using CPF.Designer;
using RestSharp;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CPF.Drawing;
using Path = System.IO.Path;
using static System.Net.Mime.MediaTypeNames;
using RestSharp.Authenticators;
using Task = System.Threading.Tasks.Task;

namespace LRCJQ
{
    public partial class MainWindow : Window
    {
        private string lastVersion;
        /// <summary>
        /// The getter reads only LoginCls.Instance.LastVersion. The setter writes both that and
        /// lastVersion, but the getter never reads lastVersion.
        /// </summary>
        private string LastVersion
        {
            get { return LoginCls.Instance.LastVersion; }
            set { lastVersion = value; LoginCls.Instance.LastVersion = value; }
        }
        private CPF.Controls.WrapPanel noticeContainer;
        private TreeView taskTree;
        public TabControl tabMain;
        private CPF.Controls.TextBox searchBox;
        private CPF.Controls.TextBlock messageCountText;
        private Ellipse unreadDot;
        private Popup msgPopup;
        private ContextMenu leftCxtMenu;
        public bool IsModal { get; set; }
        /// <summary>
        /// The task click handler passes this field's name to Reflect.GetFieldValueByType and
        /// parses the result as a bool. If the value is true, or the text doesn't parse, the click
        /// opens no tab.
        /// </summary>
        bool isFormMax;
        /// <summary>
        /// MessageBoxEx.AdjustLayout reads this through LoginCls.Instance.LocalMainWindow. While it
        /// is false, message boxes that can't be resized hide their miniMax panel.
        /// </summary>
        public bool skinSettingLoadSuccess;

        /// <summary>
        /// Public alias for taskTree; the methods below use this name when they reach the tree.
        /// </summary>
        public TreeView tvTask
        {
            get { return taskTree; }
            set { taskTree = value; }
        }

        /// <summary>
        /// Another name for msgPopup, used by SetPopupContent.
        /// </summary>
        private Popup CurrentPopup
        {
            get { return this.msgPopup; }
            set { this.msgPopup = value; }
        }

        /// <summary>
        /// The window is registered in LoginCls before its components are built. This lets
        /// MessageBoxEx.AdjustLayout find it through LoginCls.Instance.LocalMainWindow.
        /// </summary>
        public MainWindow()
        {
            LoginCls.Instance.LocalMainWindow = this;
            this.InitializeComponent();
        }

        #region InitializeComponent
        /// <summary>
        /// Loads the layout from resources by class key, then finds tabMain before building the
        /// tree, because the tree is placed inside it. The loop uses continue rather than break, so
        /// every tab headed "主界面" gets the same TreeView. The named parts and the message popup are
        /// looked up or created afterwards.
        /// </summary>
        protected override void InitializeComponent()
        {
            CPF.Resources.ResourceLoader.LoadFromClassKey(this);
            tabMain = this.Find<TabControl>("tabMain");
            tvTask = LoadTaskTree();
            for (int j = 0; j < tabMain.Items.Count; j++)
            {
                TabItem tabItem = (TabItem)tabMain.Items[j];
                if (tabItem.Header.ToString() == "主界面")
                {
                    tabItem.Content = tvTask;
                    continue;
                }
            }
            this.leftCxtMenu = (ContextMenu)this.FindResource("leftCxtMenu");
            this.noticeContainer = this.Find<WrapPanel>("noticeContainer");
            this.searchBox = this.Find<CPF.Controls.TextBox>("searchBox");
            this.messageCountText = this.Find<TextBlock>("messageCountText");
            this.unreadDot = this.Find<Ellipse>("unreadDot");

            this.msgPopup = new MessagePopup();
        }
        #endregion

        #region 执行任务
        /// <summary>
        /// Needs tvTask to have a root item at index 0 whose children are groups. If no group and
        /// task match by name, no tab is added. RunId is passed unchanged to the new
        /// RunTaskControl.
        /// </summary>
        public void RunTask(string RunId, string groupName, string taskName)
        {

            TreeViewItem root = this.tvTask.Items[0] as TreeViewItem;
            for (int i = 0; i < root.Items.Count; i++)
            {
                TaskItem groupItem = root.Items[i] as TaskItem;
                if (groupItem.inputValue == groupName)
                {
                    for (int j = 0; j < groupItem.Items.Count; j++)
                    {
                        TaskItem taskItem = groupItem.Items[j] as TaskItem;
                        if (taskItem.inputValue == taskName)
                        {
                            // The task is found by group name, then by task name, and only the
                            // first match is used. Its path goes to AddToTree, which adds no
                            // entry without a name, so the tree stays as it was.
                            AddToTree("", "", taskItem.taskPath);
                            // The new tab is headed with the task name and becomes the selected
                            // tab, since it is last in the list.
                            tabMain.Items.Add(new TabItem { Header = taskName, Content = new RunTaskControl(groupName, taskName, RunId) });
                            tabMain.SelectedIndex = tabMain.Items.Count - 1;
                            return;
                        }
                    }
                }
            }
        }

        private TreeView LoadTaskTree()
        {
            // Sys.AppPath is joined to "Data" with no separator between them, so it has to end in
            // one for the file to be found.
            string strPath = Sys.AppPath + "Data" + Sys.PathSeparator + "treeviewTask.xml";
            // A missing file gives a TreeView holding only its root item. Otherwise the whole file
            // is deserialized as a TreeView.
            if (!File.Exists(strPath))
                return new TreeView { Items = { new TreeViewItem() } };
            string content = File.ReadAllText(strPath);

            var reader = System.Xml.XmlReader.Create(new StringReader(content));
            var ser = new System.Xml.Serialization.XmlSerializer(typeof(TreeView));
            // The whole file is read into a string first, and then the complete TreeView is
            // rebuilt from it by XmlSerializer.
            var model = (TreeView)ser.Deserialize(reader);
            // The tasks read back (under the groups of the root item) get their menu and click.
            foreach (TaskItem task in model.Items.OfType<TreeViewItem>().SelectMany(r => r.Items.OfType<TaskItem>()).SelectMany(g => g.Items.OfType<TaskItem>()))
                SetTaskMenus(task);
            return model;
        }
        #endregion

        #region 创建任务
        /// <summary>
        /// Opens a name prompt. Confirming adds the task to the group "新建任务" with an empty task
        /// path.
        /// </summary>
        public void CreateTask(CpfObject obj, MouseButtonEventArgs eventArgs)
        {
            InputBox inputBox = new InputBox("创建任务", "请填入任务名称");
            // The "hh" format is the 12-hour clock, so names made at 02:00 and at 14:00 share the
            // same hour digits, "02".
            inputBox.defaultInput = DateTime.Now.ToString("yyMMddhhmmss") + "新建任务";
            inputBox.inputButton.Click += (s1, e1) =>
            {
                // The text is trimmed, so input made only of spaces counts as empty and is refused
                // with a message. The prompt then stays open.
                string text = inputBox.defaultInput.Trim();
                if (string.IsNullOrEmpty(text))
                {
                    new MessageBoxEx("内容不能为空").ShowDialog(this);
                    return;
                }
                // With an empty path, AddToTree picks the group by this name and creates it if
                // needed. The prompt closes only after the tree has been saved.
                AddToTree("新建任务", text, "");
                inputBox.Close();
            };
            inputBox.Show(this);
        }

        /// <summary>
        /// Assumes tvTask has a root item at index 0 whose children are the groups. With an empty
        /// taskPath the group is found or created by strGroupName; otherwise the group name comes
        /// from the path. An empty task name adds nothing (null); an added task is written to the
        /// tree file.
        /// </summary>
        public TaskItem AddToTree(string strGroupName, string strTaskName, string taskPath)
        {
            if (string.IsNullOrEmpty(strTaskName))
                return null;
            TreeViewItem root = this.tvTask.Items[0] as TreeViewItem;
            TaskItem groupItem = null;
            if (string.IsNullOrEmpty(taskPath))
            {
                // Groups are matched on inputValue, and the first match wins. The as-cast means
                // every root child is treated as a TaskItem.
                for (int i = 0; i < root.Items.Count; i++)
                {
                    TaskItem item = root.Items[i] as TaskItem;
                    if (item.inputValue == strGroupName)
                    {
                        groupItem = item;
                        break;
                    }
                }
                if (groupItem == null)
                {
                    // A missing group is created with the folder icon, so the task always gets a
                    // parent.
                    groupItem = new TaskItem();
                    groupItem.inputValue = strGroupName;
                    groupItem.name = strGroupName;
                    groupItem.IconOnGroup = "Folder";
                    root.Items.Add(groupItem);
                }
            }
            else
            {
                // taskPath must contain a path separator. If it has none, LastIndexOf gives -1 and
                // Substring throws. For "/Tasks/Shop/a.xml" the group path is "/Tasks/Shop" and the
                // group name is "Shop".
                var lastIndex = taskPath.LastIndexOf(Sys.PathSeparator);
                var groupPath = taskPath.Substring(0, lastIndex);
                string groupName = Path.GetFileName(groupPath);
                for (int i = 0; i < root.Items.Count; i++)
                {
                    TaskItem item = root.Items[i] as TaskItem;
                    if (item.inputValue == groupName)
                    {
                        groupItem = item;
                        break;
                    }
                }
                if (groupItem == null)
                {
                    groupItem = new TaskItem();
                    groupItem.inputValue = groupName;
                    groupItem.name = groupName;
                    groupItem.IconOnGroup = "Folder";
                    root.Items.Add(groupItem);
                }
            }


            // Menus are attached before the item joins its group, and the whole tree is then
            // written to file. An item added later without SetTaskMenus would have no menu or
            // click.
            TaskItem taskItem = new TaskItem();
            taskItem.inputValue = strTaskName;
            taskItem.name = strTaskName;
            taskItem.taskPath = taskPath;
            // Appending "" turns a null result into an empty string, so SourceUrl is never null
            // here.
            taskItem.SourceUrl = Reflect.GetFieldValueByType(this, "SourceUrl") + "";
            SetTaskMenus(taskItem);
            groupItem.Items.Add(taskItem);
            XmlUtil xmlUtil = new XmlUtil();
            xmlUtil.InputXmlLRC(this.tvTask);
            return taskItem;
        }

        /// <summary>
        /// The task's menu and click: for the tasks AddToTree adds, those LoadTaskTree reads back and
        /// the copies 复制 makes.
        /// </summary>
        void SetTaskMenus(TaskItem taskItem)
        {
            // The handler works on the tree's current selection, not on the item it is attached
            // to. It returns early when nothing is selected or a group is selected. Otherwise it
            // adds a TaskForm tab headed by the TaskItem itself and selects it.
            taskItem.MouseUp += (s, e) =>
            {
                if (tvTask.SelectedItem == null)
                {
                    return;
                }
                TaskItem taskItem = tvTask.SelectedItem as TaskItem;
                if (taskItem.IsGroup)
                {
                    return;
                }
                string isFormMaxText = Reflect.GetFieldValueByType(this, "isFormMax") + "";
                if (!bool.TryParse(isFormMaxText, out bool isFormMax))
                {
                    return;
                }
                if (!isFormMax)
                {
                    TabItem tabItem = new TabItem();
                    tabItem.Content = new TaskForm(this, this.tvTask.SelectedItem as TaskItem);
                    tabItem.Header = this.tvTask.SelectedItem as TaskItem;
                    tabMain.Items.Add(tabItem);
                    this.tabMain.SelectedIndex = tabMain.Items.Count - 1;
                }
            };
            List<MenuItem> menus = new List<MenuItem>();
            MenuItem openItem = new MenuItem();
            openItem.Header = "打开此链接";
            openItem.Tag = taskItem;
            // The item comes from the menu's Tag. If it has no TaskModel, TaskForm.OpenTaskPath
            // opens it from its lrcqPath with the parent taken as a CJItem; otherwise a new
            // TaskForm tab is opened and selected.
            openItem.Click += (s1, e1) =>
            {
                TaskItem task = ((s1 as MenuItem).Tag as TaskItem);
                if (task.TaskModel == null)
                {
                    CJItem group = task.Parent as CJItem;
                    TaskForm.OpenTaskPath(this, task, task.lrcqPath, group);
                    return;
                }
                TabItem tabItem = new TabItem();
                tabItem.Content = new TaskForm(this, taskItem);
                tabItem.Header = taskItem;
                tabMain.Items.Add(tabItem);
                this.tabMain.SelectedIndex = tabMain.Items.Count - 1;
            };
            MenuItem deleteItem = new MenuItem();
            deleteItem.Header = "删除";
            deleteItem.Tag = taskItem;
            // Only the "确定" answer deletes; a null result or "取消" leaves the tree untouched. The
            // item is removed from its parent and the whole tree is saved again.
            deleteItem.Click += async (s1, e1) =>
            {
                TaskItem task = ((s1 as MenuItem).Tag as TaskItem);
                var result = await new MessageBoxEx("是否删除此项，删除后无法恢复", "询问").ShowDialog(this, "确定", "取消");
                if (result == null)
                    return;
                if (result != "确定")
                {
                    return;
                }
                (task.Parent as CJItem).Items.Remove(task);
                XmlUtil xmlUtil = new XmlUtil();
                xmlUtil.InputXmlLRC(this.tvTask);
            };
            MenuItem renameItem = new MenuItem();
            renameItem.Header = "重命名";
            renameItem.Tag = taskItem;
            // The new name is checked against siblings other than the task itself, so keeping the
            // current name is allowed. Only inputValue changes; name keeps its old value. The
            // prompt closes before the tree is saved.
            renameItem.Click += (s1, e1) =>
            {
                TaskItem task = ((s1 as MenuItem).Tag as TaskItem);
                InputBox inputBox = new InputBox("重命名", "");
                inputBox.defaultInput = task.inputValue;
                inputBox.inputButton.Click += (s2, e2) =>
                {
                    string text = inputBox.defaultInput.Trim();
                    if (string.IsNullOrEmpty(text))
                    {
                        new MessageBoxEx("内容不能为空").ShowDialog(this);
                        return;
                    }
                    TaskItem group = task.Parent as TaskItem;
                    bool bExistResult = false;
                    for (int j = 0; j < group.Items.Count; j++)
                    {
                        TaskItem sibling = group.Items[j] as TaskItem;
                        if (sibling == task)
                        {
                            continue;
                        }
                        if (sibling.inputValue == text)
                        {
                            bExistResult = true;
                            break;
                        }
                    }
                    if (bExistResult)
                    {
                        new MessageBoxEx("此名称已存在").ShowDialog(this);
                        return;
                    }
                    task.inputValue = text;
                    inputBox.Close();
                    XmlUtil xmlUtil = new XmlUtil();
                    xmlUtil.InputXmlLRC(this.tvTask);
                };
                inputBox.Show(this);

            };
            MenuItem copyItem = new MenuItem();
            copyItem.Header = "复制";
            copyItem.Tag = taskItem;
            // The default copy name adds "1" to the source name, so "Shop" gives "Shop1". The
            // duplicate check includes the source itself, so a copy can never take the source's
            // name.
            copyItem.Click += (s1, e1) =>
            {
                TaskItem source = ((s1 as MenuItem).Tag as TaskItem);
                InputBox inputBox = new InputBox("复制任务", "请填入复制的名称");
                inputBox.defaultInput = source.inputValue + "1";
                inputBox.inputButton.Click += (s2, e2) =>
                {
                    string text = inputBox.defaultInput.Trim();
                    if (string.IsNullOrEmpty(text))
                    {
                        new MessageBoxEx("内容不能为空").ShowDialog(this);
                        return;
                    }
                    // The copy shares the source's sourceUrl and taskPath, and its own name goes
                    // into both inputValue and name.
                    TaskItem item = new TaskItem();
                    item.inputValue = text;
                    item.name = text;
                    item.sourceUrl = source.sourceUrl;
                    item.taskPath = source.taskPath;
                    TaskItem group = source.Parent as TaskItem;
                    bool bExistResult = false;
                    for (int j = 0; j < group.Items.Count; j++)
                    {
                        TaskItem sibling = group.Items[j] as TaskItem;
                        if (sibling.inputValue == text)
                        {
                            bExistResult = true;
                            break;
                        }
                    }
                    if (bExistResult)
                    {
                        new MessageBoxEx("此名称已存在").ShowDialog(this);
                        return;
                    }
                    SetTaskMenus(item);
                    group.Items.Add(item);
                    // 复制的任务有自己的任务文件：原任务此时的设置（其标签页的，否则其任务文件的），任务名为复制的名称
                    JObject settings = source.TaskModel != null ? JObject.FromObject(source.TaskModel) : JsonHelper.ReadJson<JObject>(source.lrcqPath);
                    // If no settings can be read, the copy still joins the tree, but no task file
                    // is written for it.
                    if (settings != null) { settings["TaskName"] = text; JsonHelper.WriteJson(settings, item.lrcqPath); }
                    XmlUtil xmlUtil = new XmlUtil();
                    xmlUtil.InputXmlLRC(this.tvTask);
                    inputBox.Close();
                };
                inputBox.Show(this);
            };
            menus.Add(openItem);
            menus.Add(deleteItem);
            menus.Add(renameItem);
            menus.Add(copyItem);
            MenuItem runItem = new MenuItem { Header = "运行任务", Tag = taskItem };
            // RunTask is called with a null RunId and looks the task up by group name and task
            // name. If names repeat, the first task with that name in that group runs.
            runItem.Click += (s1, e1) => RunTask(null, (taskItem.Parent as TaskItem).inputValue, taskItem.inputValue);
            menus.Add(runItem);

            taskItem.Menus = menus;
        }
        #endregion

        #region 事件
        /// <summary>
        /// Showing the popup counts as reading the messages, so the unread dot is hidden.
        /// </summary>
        private void ShowMessagePopup(CpfObject a, object b)
        {
            this.msgPopup.Show();
            this.unreadDot.Visibility = CPF.Visibility.Hidden;
        }

        /// <summary>
        /// Whatever is set here replaces the popup's current content.
        /// </summary>
        private void SetPopupContent(UIElement a)
        {
            this.CurrentPopup.Child = a;
        }
        #endregion

        #region 尾部Tab页
        /// <summary>
        /// tabMain is looked up again by name. Empty slots and tabs whose content is not a TaskForm
        /// are skipped, and each other tab has IsAutoClose cleared.
        /// </summary>
        private void DisableAutoClose(CpfObject a, object b)
        {
            TabControl tabControl = this.Find<TabControl>("tabMain");
            for (int j = 0; j < tabControl.Items.Count; j++)
            {
                if (tabControl.Items[j] == null) continue;
                TabItem tabItem = (TabItem)tabControl.Items[j];
                TaskForm t = tabItem.Content as TaskForm;
                if (t == null) continue;
                t.IsAutoClose = false;
            }
        }

        /// <summary>
        /// Same tab loop as DisableAutoClose, but it clears IsAutoDown.
        /// </summary>
        private void DisableAutoDown(CpfObject a, object b)
        {
            TabControl tabControl = this.Find<TabControl>("tabMain");
            for (int j = 0; j < tabControl.Items.Count; j++)
            {
                if (tabControl.Items[j] == null) continue;
                TabItem tabItem = (TabItem)tabControl.Items[j];
                TaskForm t = tabItem.Content as TaskForm;
                if (t == null) continue;
                t.IsAutoDown = false;
            }
        }

        /// <summary>
        /// The header adds a timestamp with seven fraction digits, which keeps test tab names
        /// apart. The TaskForm gets no task, and unlike the other openers this one doesn't select
        /// the new tab.
        /// </summary>
        private void AddTestTab(CpfObject a, object b)
        {
            TabItem tabItem = new TabItem();
            tabItem.Header = "测试_电商" + string.Format("{0:yyyyMMddHHmmssfffffff}", DateTime.Now);
            tabItem.Content = new TaskForm(this, null);
            this.tabMain.Items.Add(tabItem);
        }

        /// <summary>
        /// Saves every TaskForm tab and collects the names of tasks with open browsers. It then
        /// asks for confirmation and, only on "退出", closes every browser and ends the process.
        /// </summary>
        private async void ExitApplication(CpfObject a, object b)
        {
            TabControl tabControl = this.Find<TabControl>("tabMain");
            List<string> openTasks = new List<string>();
            List<TaskForm> forms = new List<TaskForm>();
            for (int j = 0; j < tabControl.Items.Count; j++)
            {
                if (tabControl.Items[j] == null) continue;
                TabItem tabItem = (TabItem)tabControl.Items[j];
                TaskForm t = tabItem.Content as TaskForm;
                if (t == null) continue;
                // The tab's settings go to its task file first.
                t.Save();
                // The prompt names the tasks whose browsers are open; they are closed only once 退出
                // is chosen, so choosing cancel leaves every tab working.
                var openTask = t.DisposeBrowser(false);
                if (!string.IsNullOrEmpty(openTask)) openTasks.Add(openTask);
                forms.Add(t);
            }
            // In the interpolated string, the tripled braces give literal braces around the names.
            // Open tasks "A" and "B" give "请确认：{A，B}将退出采集。", and no open tasks give "{}".
            var result = await new MessageBoxEx($"请确认：{{{string.Join("，", openTasks)}}}将退出采集。").ShowDialog(this, "退出", "取消");
            if (result == null) return;
            if (result != "退出") return;
            // DisposeBrowser is called here with its default argument, after the user confirmed.
            // Environment.Exit then ends the process with code 0.
            forms.ForEach(t => t.DisposeBrowser());
            Environment.Exit(0);

        }

        /// <summary>
        /// Calls RunTask on each TaskForm tab in tab order. Tabs of other kinds are skipped.
        /// </summary>
        private void RunAllTasks(CpfObject a, object b)
        {
            TabControl tabControl = this.Find<TabControl>("tabMain");
            for (int j = 0; j < tabControl.Items.Count; j++)
            {
                if (tabControl.Items[j] == null) continue;
                TabItem tabItem = (TabItem)tabControl.Items[j];
                TaskForm t = tabItem.Content as TaskForm;
                if (t == null) continue;
                t.RunTask();
            }
        }

        /// <summary>
        /// Calls StopTask on each TaskForm tab, skipping the same tabs as RunAllTasks.
        /// </summary>
        private void StopAllTasks(CpfObject a, object b)
        {
            TabControl tabControl = this.Find<TabControl>("tabMain");
            for (int j = 0; j < tabControl.Items.Count; j++)
            {
                if (tabControl.Items[j] == null) continue;
                TabItem tabItem = (TabItem)tabControl.Items[j];
                TaskForm t = tabItem.Content as TaskForm;
                if (t == null) continue;
                t.StopTask();
            }
        }

        /// <summary>
        /// Opens dev tools for each TaskForm tab with DevTools(true); CloseDevTools below passes
        /// false.
        /// </summary>
        private void OpenDevTools(CpfObject a, object b)
        {
            TabControl tabControl = this.Find<TabControl>("tabMain");
            for (int j = 0; j < tabControl.Items.Count; j++)
            {
                if (tabControl.Items[j] == null) continue;
                TabItem tabItem = (TabItem)tabControl.Items[j];
                TaskForm t = tabItem.Content as TaskForm;
                if (t == null) continue;
                t.DevTools(true);
            }
        }

        private void CloseDevTools(CpfObject a, object b)
        {
            TabControl tabControl = this.Find<TabControl>("tabMain");
            for (int j = 0; j < tabControl.Items.Count; j++)
            {
                if (tabControl.Items[j] == null) continue;
                TabItem tabItem = (TabItem)tabControl.Items[j];
                TaskForm t = tabItem.Content as TaskForm;
                if (t == null) continue;
                t.DevTools(false);
            }
        }

        /// <summary>
        /// Each TaskForm's cefPage is invalidated first, so the Update that follows repaints it.
        /// </summary>
        private void RefreshPages(CpfObject a, object b)
        {
            TabControl tabControl = this.Find<TabControl>("tabMain");
            for (int j = 0; j < tabControl.Items.Count; j++)
            {
                if (tabControl.Items[j] == null) continue;
                TabItem tabItem = (TabItem)tabControl.Items[j];
                TaskForm t = tabItem.Content as TaskForm;
                if (t == null) continue;
                t.cefPage.Invalidate();
                t.cefPage.Update();
            }
        }
        #endregion

        /// <summary>
        /// The popup's right edge lines up with the window's right edge. For a window 1200 wide and
        /// a popup 300 wide, x is 900; y is fixed at 37.5.
        /// </summary>
        private void ShowPopupAtRight(CpfObject a, object b)
        {
            this.msgPopup.Show(this, new Point((double)(this.Width - this.msgPopup.Width), 37.5));

        }

        /// <summary>
        /// Looks up the element named "pop" and casts it to Popup, so the cast fails if that name
        /// holds another type.
        /// </summary>
        private void ShowPop(CpfObject a, object b)
        {
            ((Popup)this.Find("pop")).Show(this);
        }

        /// <summary>
        /// DebuggerHidden makes the debugger step over this method instead of into it.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        private void CloseWindow()
        {
            this.Close();
        }
    }

    /// <summary>
    /// 消息弹框
    /// </summary>
    public class MessageBoxEx : Window
    {
        /// <summary>
        /// Both fields are set before InitializeComponent runs, because it copies them into the
        /// labels.
        /// </summary>
        private string message;
        private string title;

        /// <summary>
        /// The one-argument form uses the title "消息"; both constructors attach OkClick to the
        /// button named "Ok".
        /// </summary>
        public MessageBoxEx(string _message)
        {
            this.message = _message;
            this.title = "消息";
            InitializeComponent();
            Button button = this.Find<Button>("Ok");
            button.Click += OkClick;
        }

        public MessageBoxEx(string _message, string _title)
        {
            this.message = _message;
            this.title = _title;
            InitializeComponent();
            Button button = this.Find<Button>("Ok");
            button.Click += OkClick;
        }

        /// <summary>
        /// Appending "" shows a null message or title as empty text. AdjustLayout is called
        /// directly with null arguments, since it ignores them.
        /// </summary>
        protected override void InitializeComponent()
        {
            CPF.Resources.ResourceLoader.LoadFromClassKey(this);
            Label label = this.Find<Label>("Message");
            label.Text = this.message + "";
            Label titleLabel = this.Find<Label>("titleLabel");
            titleLabel.Text = this.title + "";
            this.AdjustLayout(null, null);
        }

        /// <summary>
        /// Hides the select and close buttons, so the dialog offers only the buttons its caller
        /// passes to ShowDialog.
        /// </summary>
        protected override void OnInitialized()
        {
            this.Find("btnSelect").Visibility = Visibility.Hidden;
            this.Find("btnClose").Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The message text block is found inside the Message label under the name "_TextLabel".
        /// Its size is set to 264 by 60 after the auto-size flags.
        /// </summary>
        private void AdjustLayout(CpfObject a, object b)
        {
            TextBlock messageText = ((Label)this.Find("Message")).Find<TextBlock>("_TextLabel");
            messageText.SizeHeightAuto = true;
            messageText.SizeWidthAuto = true;
            messageText.Width = 264;
            messageText.Height = 60;
            // The panel is hidden only when there is no main window, or its skin didn't load, and
            // this dialog can't be resized.
            if (LoginCls.Instance.LocalMainWindow == null || !LoginCls.Instance.LocalMainWindow.skinSettingLoadSuccess)
            {
                //无皮肤时关闭最大化最小化
                if (this.WindowResizeType == WindowResizeType.None)
                {
                    Panel miniMax = this.Find<Panel>("miniMax");
                    miniMax.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The close and the clearing of Blocked run through CpfApp.RunForUI, so they happen on the
        /// UI thread even when the click comes from elsewhere.
        /// </summary>
        private void OkClick(CpfObject a, object b)
        {
            CpfApp.RunForUI((o) =>
            {
                this.Close();
                this.Blocked = false;
            }, null);
        }
    }

    /// <summary>
    /// 消息盒子
    /// </summary>
    public class MessageItem : ListBoxItem
    {
        /// <summary>
        /// Builds a fixed 230 by 80 item: a white canvas over the item's blue background. It has
        /// three rows: a red title at y 5, a scrollable content area from y 30 to 60, and a footer
        /// at y 58. The footer holds a time label and "查看详情" at x 190, and the content area
        /// overlaps it by 2 pixels.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.Size(new CPF.Size(230D, 80D));
            this.Background(0xFF1E84F6);
            this.CornerRadius(new CPF.CornerRadius(0));
            Canvas canvas1 = new Canvas();
            canvas1.ForeColor("#FF808080");
            canvas1.Size(new CPF.Size(230D, 80D));
            canvas1.Background(0xFFFFFFFF);
            {
                Panel area1 = new Panel();
                canvas1.Children.Add(area1);
                area1.Location(new CPF.Point(8D, 5D));
                area1.Size(new CPF.Size(220D, 25D));
                Scroller scroller1 = new Scroller();
                area1.Children.Add(scroller1);
                scroller1.Size(new CPF.Size(220D, 25D));
                StackPanel stackPanel1 = new StackPanel();
                scroller1.Child = stackPanel1;
                stackPanel1.Orientation(Orientation.Vertical);
                stackPanel1.VerticalAlignment(VerticalAlignment.Top);
                TextBlock label1 = new TextBlock();
                stackPanel1.Append(label1);
                label1.ForeColor("#FFFF0000");
                label1.Size(0.9f);
                label1.Text = "标题";
                label1.FontSize(14F);
                label1.SizeHeightAuto = true;
                label1.VerticalAlignment(VerticalAlignment.Center);
                Panel area2 = new Panel();
                canvas1.Children.Add(area2);
                area2.Location(new CPF.Point(8D, 30D));
                area2.Size(new CPF.Size(220D, 30D));
                Scroller scroller2 = new Scroller();
                area2.Children.Add(scroller2);
                scroller2.Size(new CPF.Size(220D, 30D));
                StackPanel stackPanel2 = new StackPanel();
                scroller2.Child = stackPanel2;
                stackPanel2.Orientation(Orientation.Vertical);
                stackPanel2.VerticalAlignment(VerticalAlignment.Top);
                TextBlock label2 = new TextBlock();
                stackPanel2.Append(label2);
                label2.Foreground(new SolidColorBrush("#FF000000"));
                label2.Text = "这里是消息内容1!";
                label2.SizeHeightAuto = true;
                label2.VerticalAlignment(VerticalAlignment.Center);
                label2.Location(new CPF.Point(15D, 7.5D));
                label2.Size(0.9f);
                Panel panel1 = new Panel();
                panel1.VerticalAlignment(VerticalAlignment.Bottom);
                panel1.Size(new CPF.Size(220D, 20D));
                canvas1.Children.Add(panel1);
                panel1.Location(new CPF.Point(8D, 58D));
                TextBlock label3 = new TextBlock();
                panel1.Children.Add(label3);
                label3.ForeColor("#FF969696");
                label3.Text = "2024/07/23 13:46:01";
                label3.FontSize(10F);
                label3.SizeHeightAuto = true;
                label3.VerticalAlignment(VerticalAlignment.Center);
                TextBlock label4 = new TextBlock();
                panel1.Children.Add(label4);
                label4.ForeColor("#FF000000");
                label4.Text = "查看详情";
                label4.Location(new CPF.Point(190D, 0D));
                label4.Size(0.9f);
                label4.SizeHeightAuto = true;
                label4.SizeWidthAuto = true;
                label4.VerticalAlignment(VerticalAlignment.Center);
            }
            this.Content = canvas1;
        }

        /// <summary>
        /// The whole layout is built in code at construction; no resources are loaded.
        /// </summary>
        public MessageItem()
        {
            InitializeComponent();
        }
    }
}
