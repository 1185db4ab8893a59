/*
 * Drives a task's RunTaskControl, opened from the main window's 运行任务 menu and worked with loop
 * commands. The tests cover starting and pausing a collection, the run history kept beside the
 * task file, scheduled multi-thread runs, the history rows' menu and the filters on the task
 * tables. RunPanelFixture serves local pages that count hits per path and saves each task under a
 * randomly named group folder. Open makes the main window on first use and adds each task to its
 * tree. The filter rules are also checked directly on a list of rows.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using CPF;
using CPF.Controls;
using LRCJQ.Common;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>TaskTimer runs tasks in the one main window (LoginCls.Instance.LocalMainWindow): no other test makes one meanwhile.</summary>
    [CollectionDefinition("main window", DisableParallelization = true)]
    public class MainWindowCollection { }

    /// <summary>
    /// A task's run panel (RunTaskControl), opened from the main window's task menu (运行任务) and driven with the
    /// loop's commands, over pages served from 127.0.0.1.
    /// </summary>
    public abstract class RunPanelFixture : IDisposable
    {
        readonly HttpListener listener;
        protected readonly string root;
        /// <summary>
        /// Request counts per path; the listener's task writes them while the test reads them, so
        /// every access holds the lock.
        /// </summary>
        readonly Dictionary<string, int> hits = new Dictionary<string, int>();
        /// <summary>Paths answered with an empty page (no data: the page script reads "Error").</summary>
        protected readonly HashSet<string> empty = new HashSet<string>();
        /// <summary>
        /// A random group name gives each test its own task folders and its own database tables.
        /// </summary>
        protected readonly string group = "组" + Guid.NewGuid().ToString("N")[..8];
        protected readonly UiSession ui = UiSession.Begin();
        /// <summary>
        /// Made by the first Open and reused for every later task in the same test.
        /// </summary>
        protected MainWindow main;

        protected RunPanelFixture()
        {
            // The tree file keeps the tasks of earlier tests, whose names the menu commands would find first.
            if (File.Exists(Sys.AppPath + "Data/treeviewTask.xml")) File.Delete(Sys.AppPath + "Data/treeviewTask.xml");
            // Each page shows its path in a paragraph plus a btnAddData button that sets the title
            // to "added", which 添加导出数据 relies on.
            listener = LoginTests.Serve(ctx =>
            {
                string path = ctx.Request.Url.AbsolutePath;
                // Hits takes the same lock again; Monitor locks are re-entrant, so this does not
                // deadlock.
                lock (hits) hits[path] = Hits(path) + 1;
                string body = empty.Contains(path) ? "" : $"<p>{path}</p><button id='btnAddData' onclick=\"document.title='added'\">add</button>";
                return "<html><head><title>page</title></head><body>" + body + "</body></html>";
            }, out root);
        }

        public void Dispose()
        {
            // Browsers are disposed before the listener closes and the session ends; the group
            // folder is removed only when Open has made a main window.
            foreach (var panel in Panels()) panel.webWindow.webBrowser1.Dispose();
            listener.Close();
            ui.Dispose();
            if (main != null) Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + "任务组/" + group, true);
        }

        /// <summary>
        /// A path never requested counts as 0.
        /// </summary>
        protected int Hits(string path) { lock (hits) return hits.GetValueOrDefault(path); }

        /// <summary>
        /// A prefix of "~" names the task's run history file, which Runs and History use.
        /// </summary>
        protected string TaskFile(string task, string prefix = "") => AppDomain.CurrentDomain.BaseDirectory + "任务组/" + group + "/" + task + "/" + prefix + task + ".lrc";

        /// <summary>Saves the task in its group folder, puts it in the main window's tree and opens its run panel.</summary>
        protected RunTaskControl Open(TaskModel task)
        {
            // The group name decides which folder and which database the task saves to.
            task.GroupName = group;
            JsonHelper.WriteJson(task, TaskFile(task.TaskName));
            if (main == null)
            {
                main = new MainWindow();
                main.Show();
            }
            main.AddToTree(group, task.TaskName, "");
            ui.Execute($"menu {task.TaskName} 运行任务");
            // The panel just opened is the last run panel among the tabs.
            return Panels().Last();
        }

        /// <summary>
        /// Empty when no main window exists, so Dispose also works for a test that never opened a
        /// panel.
        /// </summary>
        IEnumerable<RunTaskControl> Panels() => main?.tabMain.Items.OfType<TabItem>().Select(t => t.Content).OfType<RunTaskControl>() ?? [];

        protected static async Task Until(Func<bool> done, int seconds = 60)
        {
            // Checks every 100 ms and fails with "timed out" once the given seconds (60 by
            // default) have passed.
            for (var end = DateTime.Now.AddSeconds(seconds); !done(); await Task.Delay(100))
                Assert.True(DateTime.Now < end, "timed out");
        }

        protected List<HisTaskModel> Runs(string task) => JsonHelper.ReadJsonList<HisTaskModel>(TaskFile(task, "~"));

        /// <summary>The title of the panel's page, null before its browser has one.</summary>
        protected static string Title(RunTaskControl panel)
        {
            // Before the browser is ready, reading the evaluation's Result throws an
            // AggregateException, which is reported as null.
            try { return panel.webWindow.EvaluateScript("document.title").Result.Result; }
            catch (AggregateException) { return null; }
        }

        protected TaskModel Saved(string task) => JsonHelper.ReadJson<TaskModel>(TaskFile(task));

        /// <summary>Runs of the task already in its history (run ids are group/task).</summary>
        protected void History(string task, params HisTaskModel[] runs)
        {
            foreach (var run in runs)
            {
                (run.TaskId, run.TaskName) = (group + "/" + task, task);
                JsonHelper.AppendJson(run, TaskFile(task, "~"));
            }
        }
    }

    [Collection("main window")]
    public class RunTaskTests : RunPanelFixture
    {
        [Fact]
        public async Task StartCollectsTheTaskRecordsTheRunAndPauses()
        {
            // While /one is empty the page yields no data, so the collection keeps requesting it
            // until paused.
            empty.Add("/one");
            var panel = Open(new TaskModel { TaskName = "单线程", StartUrls = "{startUrl}" + root + "one", AcquisitionType = "单线程采集", TaskState = true, IsFlash = true, TimesDelay = 100,
                Pages = new() { new TaskModel.Page { RowXPath = "//p" } } });
            // Opening the panel loads the start page once before any run.
            await Until(() => Hits("/one") == 1);

            ui.Execute("click 启动");
            await Until(() => Hits("/one") > 3);
            ui.Execute("click 暂停");
            await Task.Delay(1000);
            int stopped = Hits("/one");
            await Task.Delay(1000);
            // No request arrives during the second after the pause, so the collection has stopped.
            Assert.Equal(stopped, Hits("/one"));
            ui.Execute("click 运行日志");
            string log = ui.Execute("show");
            Assert.Contains("开始采集", log);
            Assert.Contains("任务暂停", log);
            Assert.DoesNotContain("任务完成", log);
            // Starting a run raises the task file's TaskRuns by one.
            Assert.Equal(1, JsonHelper.ReadJson<TaskModel>(TaskFile("单线程")).TaskRuns);

            ui.Execute("click 日志台账");
            var row = Assert.Single(panel.dataGridTable.Datas.Cast<HisTaskModel>());
            Assert.Equal(group + "/单线程", row.TaskId);
            Assert.Contains(" | 1 | ", ui.Execute("show"));
            ui.Execute("click False");
            // With data served again, the next start collects /one's paragraph and ends by itself,
            // turning its button back to 启动.
            empty.Clear();
            ui.Execute("click 启动");
            await Until(() => panel.btnStart.Text == "启动");
            Assert.Equal("停止采集", row.State);
            Assert.Equal("/one", new SqliteDal_CJDB(group).GetDataTable("select * from [单线程]").Rows[0]["内容"]);
            Assert.Equal(2, JsonHelper.ReadJson<TaskModel>(TaskFile("单线程")).TaskRuns);
            // Each start appends a run to the history, numbered in order.
            Assert.Equal(new[] { 1, 2 }, Runs("单线程").Select(r => r.RunNumber));

            ui.Execute("click 运行日志");
            Assert.Contains("任务完成", ui.Execute("show"));

            // 暂停 while the collection waits before its page: the run ends after that page without 任务完成
            int hits = Hits("/one");
            // A 2000 ms interval makes the pause fall while the collection waits before its page.
            panel.taskModel.RequestInterval = 2000;
            ui.Execute("click 启动");
            await Until(() => WebWindowTests.Get<bool>(panel.webWindow, "isRun"));
            ui.Execute("click 暂停");
            // The page waited for is still requested after the pause; the run ends there without
            // 任务完成.
            await Until(() => Hits("/one") == hits + 2);
            await Task.Delay(1000);
            Assert.DoesNotContain("任务完成", ui.Execute("show"));

            // the next start, from the placeholder page, is not ended by that 暂停
            (panel.taskModel.RequestInterval, panel.taskModel.IsFlash) = (0, false);
            ui.Execute("click 启动");
            await Until(() => panel.btnStart.Text == "启动");
            Assert.Contains("任务完成", ui.Execute("show"));
            // The table now also holds rows from the earlier runs, three in all.
            Assert.Equal(3, new SqliteDal_CJDB(group).GetDataTable("select * from [单线程]").Rows.Count);
        }
    
        [Fact]
        public async Task AMultiThreadTaskRunsEachRowAtItsScheduleMovingOnAfterAResultOrFiveErrors()
        {
            // /b stays empty, so its row never gets a result and counts errors instead.
            empty.Add("/b");
            var task = new TaskModel { TaskName = "多线程", StartUrls = root + "start", AcquisitionType = "多线程采集", TaskState = true, IsFlash = true,
                ScheduleStartTime = DateTime.Now.AddSeconds(3).ToString("HH:mm:ss"),
                DataTable4 = { new TaskItem { StartUrl = root + "a" }, new TaskItem { StartUrl = root + "b" } } };
            History("多线程", new HisTaskModel { RunNumber = 1 });
            var panel = Open(task);
            // This multi-thread task opens with 启动 disabled, and the test starts it through
            // btnPlanTimer instead.
            Assert.Contains("Button \"启动\" (disabled)", ui.Execute("show"));

            ui.Execute("click 日志台账");
            ui.Execute("click False");
            ui.Execute("click btnPlanTimer");
            var rows = panel.taskModel.DataTable4;
            // Row b ends as 重新采集 after five errors (no_data_stop reaches 5), while row a ends as
            // 停止采集 after its result.
            await Until(() => rows[1].State == "重新采集" && panel.taskModel.no_data_stop == 5);
            Assert.Equal("停止采集", rows[0].State);
            Assert.True(Hits("/a") >= 1 && Hits("/b") >= 1);
        }

        [Fact]
        public async Task TheRowMenuAndExportWorkOnTheHistory()
        {
            var panel = Open(new TaskModel { TaskName = "菜单", StartUrls = root + "m", TaskState = true });
            History("菜单", new HisTaskModel { RunNumber = 1 }, new HisTaskModel { RunNumber = 2 }, new HisTaskModel { RunNumber = 3 });
            await Until(() => Title(panel) == "page");
            ui.Execute("click 运行日志");
            ui.Execute("click 日志台账");

            // 删除记录 removes the first history row from both the grid and the file, leaving runs 2
            // and 3.
            ui.Execute("menu False 删除记录");
            Assert.Equal(new[] { 2, 3 }, Runs("菜单").Select(r => r.RunNumber));
            Assert.Equal(2, panel.dataGridTable.Datas.Count);
            // 计划采集 and 定时采集 write the schedule kind straight into the saved task file.
            ui.Execute("menu False 计划采集");
            Assert.Equal("Interval", Saved("菜单").Schedule);
            ui.Execute("menu False 定时采集");
            Assert.Equal(("Timer", "定时采集"), (Saved("菜单").Schedule, Saved("菜单").ScheduleType));
            Assert.Contains("Window MoreSet \"计划定时\"", ui.Execute("menu False 定时设置"));
            ui.Execute("click 取消");

            // 添加导出数据 presses the page's button, whose new title shows the click happened, and the
            // log records 导出数据.
            ui.Execute("click 添加导出数据");
            await Until(() => Title(panel) == "added");
            ui.Execute("click 运行日志");
            Assert.Contains("导出数据", ui.Execute("show"));

            ui.Execute("click 日志台账");
            // 清空记录 empties both the history file and the grid.
            ui.Execute("menu False 清空记录");
            Assert.Empty(Runs("菜单"));
            Assert.Empty(panel.dataGridTable.Datas);
        }

        [Fact]
        public void TheTablesAndTheHistoryAreFilteredByTheTasksSavedFilter()
        {
            var task = new TaskModel { TaskName = "筛选", StartUrls = root + "f" };
            for (int n = 1; n <= 4; n++)
            {
                task.DataTable1.Add(new TaskItem { Number = n, StartUrl = "/p?id=" + n });
                task.DataTable2.Add(new TaskItem { Number = n, StartUrl = "/p?id=" + n });
                task.DataTable3.Add(new TaskItem { Number = n });
            }
            JsonHelper.WriteJson(task, TaskFile("筛选"));
            // This second write only adds filter settings to the same file: numbers 2 to 3 for the
            // first two tables, with filtering turned on.
            JsonHelper.WriteJson(new { ChkSelect = true, chkfilter = true, ChkSelect1 = true, chkfilter1 = true, TaskFilterToNumbers = 2, TaskFilterToNumbere = 3 }, TaskFile("筛选"));
            History("筛选", new HisTaskModel { RunNumber = 1 }, new HisTaskModel { RunNumber = 2 }, new HisTaskModel { RunNumber = 3 });

            var panel = Open(JsonHelper.ReadJson<TaskModel>(TaskFile("筛选")));
            // Tables 1 and 2 keep rows 2 and 3 and the totals count only those, while table 3
            // keeps all four rows.
            Assert.Equal(new[] { 2, 3 }, panel.taskModel.DataTable1.Select(r => r.Number));
            Assert.Equal(2, panel.taskModel.TotalItems1);
            Assert.Equal(4, panel.taskModel.DataTable3.Count);
            Assert.Contains("TextBlock #labelDataSource \"2\"", ui.Execute("show"));

            ui.Execute("click 日志台账");
            // The same number range filters the history grid, leaving runs 2 and 3.
            Assert.Equal(new[] { 2, 3 }, panel.dataGridTable.Datas.Cast<HisTaskModel>().Select(r => r.RunNumber));
        }

        [Fact]
        public void TheFilterRules()
        {
            var rows = new List<TaskItem>
            {
                new TaskItem { Number = 1, StartUrl = "a?x=1", TaskName = "苹果", OperaDate = "2024-01-01" },
                new HisTaskModel { RunNumber = 2, StartUrl = "http://h/b?x=2", TaskName = "香蕉", StartTime = "2024-03-01" },
                new TaskItem { Number = 3, StartUrl = "c?x=2&y=1", TaskName = "苹果派", OperaDate = "2024-05-01" },
            };
            List<int> Pass(taskmodelMager settings, bool byUrl = false)
            {
                var filter = new taskItemFilter { Settings = settings };
                // Relative URLs in the rows are combined with this base before the URL regex is
                // tried.
                filter.urlCombine("http://h/list/");
                return rows.CommonFilter(byUrl ? filter.FilterTaskGatherByUrlRegex : filter.FilterTaskGather, 0).Select(r => r is HisTaskModel h ? h.RunNumber : r.Number).ToList();
            }
            // A start number of 2 drops row 1; the date cut-off likewise keeps only the two later
            // rows.
            Assert.Equal(new[] { 2, 3 }, Pass(new taskmodelMager { _StartNumbers = 2 }));
            Assert.Equal(new[] { 2, 3 }, Pass(new taskmodelMager { _NumberHisDate = new DateTime(2024, 2, 1) }));
            Assert.Equal(new[] { 2 }, Pass(new taskmodelMager { _From = 2, _To = 2 }));
            // Includes match TaskName: 苹果 matches rows 1 and 3, and excluding 派 drops row 3.
            Assert.Equal(new[] { 1 }, Pass(new taskmodelMager { IncludeStr = "苹果", ExcludeStr = "派" }));
            Assert.Equal(new[] { 2, 3 }, Pass(new taskmodelMager { IncludeStr = "香蕉|派", IsRegex = true }));
            // Query-string matching finds x=2 in rows 2 and 3, the latter among other pairs.
            Assert.Equal(new[] { 2, 3 }, Pass(new taskmodelMager { _QueryString = "x=2" }));
            // Rows 1 and 3 are relative and resolve under the base, so they match; row 2's
            // absolute URL points elsewhere.
            Assert.Equal(new[] { 1, 3 }, Pass(new taskmodelMager { UrlRegexFilter = "^http://h/list/" }, true));
        }
    }
}
