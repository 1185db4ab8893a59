using CPF.Controls;

namespace LRCJQ
{
    /// <summary>
    /// 任务页：主界面一个任务标签页的内容，持有该任务的 WebWindow（cefPage 即其浏览器）
    /// </summary>
    public class TaskForm : Control
    {
        MainWindow mainWindow;
        TaskItem taskItem;
        public WebWindow webWindow;
        CreateTask createTask;
        public WebBrowserEx cefPage => webWindow.webBrowser1;
        /// <summary>
        /// 采集完成后自动关闭
        /// </summary>
        public bool IsAutoClose { get; set; } = true;
        /// <summary>
        /// 采集完成后自动下载
        /// </summary>
        public bool IsAutoDown { get; set; } = true;

        public TaskForm(MainWindow mainWindow, TaskItem taskItem)
        {
            this.mainWindow = mainWindow;
            this.taskItem = taskItem;
            // 采集数据存入任务组的数据库（提取数据库/任务组名.s3db），表名为任务名
            string file = File.Exists(taskItem?.lrcqPath) ? taskItem.lrcqPath : null;
            webWindow = new WebWindow(file, (taskItem?.Parent as TaskItem)?.inputValue ?? "测试");
            createTask = new CreateTask((taskItem?.Parent as TaskItem)?.inputValue);
            // 运行面板先写下的任务文件没有页面设置和采集方式，取表单模板的
            webWindow.TaskModel.Pages ??= createTask.taskModel.Pages;
            if (string.IsNullOrEmpty(webWindow.TaskModel.AcquisitionType)) (webWindow.TaskModel.TaskState, webWindow.TaskModel.AcquisitionType) = (createTask.taskModel.TaskState, createTask.taskModel.AcquisitionType);
            // 任务的模型（任务项已有的；否则有任务文件时读自该文件，无则为表单按模板所建的）：设置表单所编辑的即浏览器所采集的
            createTask.taskModel = webWindow.TaskModel = taskItem?.TaskModel ?? (file == null ? createTask.taskModel : webWindow.TaskModel);
            // 首次打开且无任务文件时任务的模型取任务树中的任务名（表名即任务名）
            if (taskItem != null && taskItem.TaskModel == null && file == null) createTask.taskModel.TaskName = taskItem.inputValue;
            if (taskItem != null) taskItem.TaskModel = createTask.taskModel;
            // 离开或打开标签页时（主界面切换标签页）任务页的设置写入任务文件
            mainWindow.tabMain.SelectionChanged += (s, e) => Save();
        }

        /// <summary>
        /// 把任务页的设置写入任务文件，并入文件已有的键（运行面板所存的运行次数、计划等不变）
        /// </summary>
        public void Save()
        {
            if (taskItem?.lrcqPath == null) return;
            TaskModel m = webWindow.TaskModel;
            JsonHelper.WriteJson(new { m.TaskName, m.GroupName, m.StartUrls, m.IsPost, m.Pages, m.TaskState, m.AcquisitionType }, taskItem.lrcqPath);
        }

        /// <summary>
        /// 任务的设置表单（CreateTask），分组为任务在任务树中的上级
        /// </summary>
        protected override void InitializeComponent()
        {
            Children.Add(createTask);
        }

        /// <summary>
        /// 从任务文件打开任务（无文件时为新任务，模型由任务页定），并在主界面新开其标签页
        /// </summary>
        public static void OpenTaskPath(MainWindow mainWindow, TaskItem taskItem, string lrcqPath, CJItem parent)
        {
            taskItem.lrcqPath = lrcqPath;
            TabItem tabItem = new TabItem { Header = taskItem.inputValue, Content = new TaskForm(mainWindow, taskItem) };
            mainWindow.tabMain.Items.Add(tabItem);
            mainWindow.tabMain.SelectedIndex = mainWindow.tabMain.Items.Count - 1;
        }

        public void RunTask()
        {
            webWindow.StartRun();
        }

        public void StopTask()
        {
            webWindow.StopRun();
        }

        public void DevTools(bool open)
        {
            if (open) cefPage.ShowDevTools(); else cefPage.CloseDevTools();
        }

        /// <summary>
        /// 关闭任务的浏览器（dispose 为 false 时不关）；浏览器在运行时返回任务名，否则返回空串
        /// </summary>
        public string DisposeBrowser(bool dispose = true)
        {
            if (cefPage.GetFrameCount() == 0)
                return "";
            if (dispose) { webWindow.StopRun(); cefPage.Dispose(); }
            return taskItem?.inputValue ?? "";
        }
    }
}
