using System.Net;
using System.Net.Sockets;
using System.Text;
using CPF;
using CPF.Controls;
using LRCJQ.Common;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>
    /// A task's run panel (RunTaskControl), opened from the main window's task menu (运行任务) and driven with the
    /// loop's commands, over pages served from 127.0.0.1.
    /// </summary>
    public class RunTaskTests : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        protected readonly string root;
        readonly Dictionary<string, int> hits = new Dictionary<string, int>();
        /// <summary>Paths answered with an empty page (no data: the page script reads "Error").</summary>
        protected readonly HashSet<string> empty = new HashSet<string>();
        protected readonly string group = "组" + Guid.NewGuid().ToString("N")[..8];
        protected readonly UiSession ui = UiSession.Begin();
        protected MainWindow main;

        public RunTaskTests()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            root = $"http://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}/";
            l.Stop();
            listener.Prefixes.Add(root);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var ctx = await listener.GetContextAsync();
                    string path = ctx.Request.Url.AbsolutePath;
                    lock (hits) hits[path] = Hits(path) + 1;
                    string body = empty.Contains(path) ? "" : $"<p>{path}</p><button id='btnAddData' onclick=\"document.title='added'\">add</button>";
                    var bytes = Encoding.UTF8.GetBytes("<html><head><title>page</title></head><body>" + body + "</body></html>");
                    ctx.Response.ContentType = "text/html; charset=utf-8";
                    ctx.Response.OutputStream.Write(bytes);
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            foreach (var panel in Panels()) panel.webWindow1.webBrowser1.Dispose();
            listener.Close();
            ui.Dispose();
            Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + "任务组/" + group, true);
        }

        protected int Hits(string path) { lock (hits) return hits.GetValueOrDefault(path); }

        protected string TaskFile(string task, string prefix = "") => AppDomain.CurrentDomain.BaseDirectory + "任务组/" + group + "/" + task + "/" + prefix + task + ".lrc";

        /// <summary>Saves the task in its group folder, puts it in the main window's tree and opens its run panel.</summary>
        protected RunTaskControl Open(TaskModel task)
        {
            task.GroupName = group;
            JsonHelper.WriteJson(task, TaskFile(task.TaskName));
            if (main == null)
            {
                main = new MainWindow();
                main.Show();
            }
            main.AddToTree(group, task.TaskName, "");
            ui.Execute($"menu {task.TaskName} 运行任务");
            return Panels().Last();
        }

        IEnumerable<RunTaskControl> Panels() => main?.tabMain.Items.OfType<TabItem>().Select(t => t.Content).OfType<RunTaskControl>() ?? [];

        protected static async Task Until(Func<bool> done, int seconds = 60)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !done(); await Task.Delay(100))
                Assert.True(DateTime.Now < end, "timed out");
        }

        protected List<HisTaskModel> Runs(string task) => JsonHelper.ReadJsonList<HisTaskModel>(TaskFile(task, "~"));

        [Fact]
        public async Task StartReadsThePageRecordsTheRunAndPauses()
        {
            empty.Add("/one");
            var panel = Open(new TaskModel { TaskName = "单线程", StartUrls = root + "one", AcquisitionType = "单线程采集", TaskState = true, IsFlash = true, TimesDelay = 100 });
            await Until(() => Hits("/one") == 1);

            ui.Execute("click 启动");
            await Until(() => Hits("/one") > 3);
            ui.Execute("click 暂停");
            await Task.Delay(1000);
            int stopped = Hits("/one");
            await Task.Delay(1000);
            Assert.Equal(stopped, Hits("/one"));
            ui.Execute("click 运行日志");
            string log = ui.Execute("show");
            Assert.Contains("开始采集", log);
            Assert.Contains("任务暂停", log);
            Assert.Equal(1, JsonHelper.ReadJson<TaskModel>(TaskFile("单线程")).TaskRuns);

            ui.Execute("click 日志台账");
            var row = Assert.Single(panel.dataGridTable.Datas.Cast<HisTaskModel>());
            Assert.Equal(group + "/单线程", row.TaskId);
            ui.Execute("click False");
            empty.Clear();
            ui.Execute("click 启动");
            await Until(() => row.State == "停止采集");
            Assert.Equal(2, JsonHelper.ReadJson<TaskModel>(TaskFile("单线程")).TaskRuns);
            Assert.Equal(new[] { 1, 2 }, Runs("单线程").Select(r => r.RunNumber));
        }
    
        [Fact]
        public async Task AMultiThreadTaskRunsEachRowAtItsScheduleMovingOnAfterAResultOrFiveErrors()
        {
            empty.Add("/b");
            var task = new TaskModel { TaskName = "多线程", StartUrls = root + "start", AcquisitionType = "多线程采集", TaskState = true, IsFlash = true,
                ScheduleStartTime = DateTime.Now.AddSeconds(3).ToString("HH:mm:ss"),
                DataTable4 = { new TaskItem { StartUrl = root + "a" }, new TaskItem { StartUrl = root + "b" } } };
            JsonHelper.AppendJson(new HisTaskModel { TaskId = group + "/多线程", RunNumber = 1 }, TaskFile("多线程", "~"));
            var panel = Open(task);
            Assert.Contains("Button \"启动\" (disabled)", ui.Execute("show"));

            ui.Execute("click 日志台账");
            ui.Execute("click False");
            ui.Execute("click btnPlanTimer");
            var rows = panel.taskModel.DataTable4;
            await Until(() => rows[1].State == "重新采集" && panel.taskModel.no_data_stop == 5);
            Assert.Equal("停止采集", rows[0].State);
            Assert.True(Hits("/a") >= 1 && Hits("/b") >= 1);
        }
    }
}
