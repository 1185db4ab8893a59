/*
 * Drives MainWindow through UiSession commands: click, type, menu (an item of a task's context
 * menu), close and show, which prints the window tree as indented text. Tasks made through the
 * 创建任务 input box go under the 新建任务 group and are written at once to treeviewTask.xml. Clicking a
 * task opens a TabItem holding a TaskForm, and 运行任务 opens one holding a RunTaskControl. Settings
 * typed into a tab are saved to the task's .lrc file when the test clicks 主界面. Run tests point a
 * task at local pages and poll its SQLite table for the collected rows.
 */
using System.Diagnostics;
using CPF;
using CPF.Controls;
using Newtonsoft.Json;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>The main window driven through the UI stand-in's loop commands (issue 5's jobs).</summary>
    [Collection("main window")]
    public class MainWindowTests
    {
        /// <summary>
        /// The saved task tree; tests read it to check that every tree change is written at once.
        /// </summary>
        static readonly string TreeFile = Path.Combine(Sys.AppPath, "Data", "treeviewTask.xml");

        /// <summary>
        /// xUnit builds the class anew for each test, so every test starts without a saved tree or
        /// 新建任务 folder and earlier names cannot trigger 此名称已存在.
        /// </summary>
        public MainWindowTests()
        {
            if (File.Exists(TreeFile)) File.Delete(TreeFile);
            if (Directory.Exists(Sys.AppPath + "任务组/新建任务")) Directory.Delete(Sys.AppPath + "任务组/新建任务", true);
        }

        /// <summary>
        /// Builds one root item holding a group TaskItem with a folder icon and a single task, and
        /// writes it with XmlUtil.InputXmlLRC for the next MainWindow to load.
        /// </summary>
        static void SaveTree(string group, string task, string taskPath)
        {
            var tv = new TreeView { Items = { new TreeViewItem { Items = {
                new TaskItem { inputValue = group, name = group, IconOnGroup = "Folder", Items = {
                    new TaskItem { inputValue = task, name = task, taskPath = taskPath } } } } } } };
            new XmlUtil().InputXmlLRC(tv);
        }

        static MainWindow Start(UiSession ui)
        {
            var main = new MainWindow();
            main.Show();
            // Startup output is discarded so later assertions see only what their own commands
            // print.
            ui.TakeOutput();
            return main;
        }

        static void CreateTask(UiSession ui, string name)
        {
            // Opens the name input box, types the name and confirms it, which adds the task under
            // 新建任务.
            ui.Execute("click 创建任务");
            ui.Execute("type inputText " + name);
            ui.Execute("click inputButton");
        }

        static TaskForm OpenTab(UiSession ui, MainWindow main, string task)
        {
            ui.Execute("click " + task);
            // Clicking a task selects its tab, whose content is the task's TaskForm.
            var form = (TaskForm)((TabItem)main.tabMain.SelectedItem).Content;
            // Waits up to 30 seconds (300 × 100 ms) for the tab's browser to load, because run
            // commands need the page.
            for (int i = 0; i < 300 && !form.webWindow.IsLoaded; i++) Thread.Sleep(100);
            return form;
        }

        [Fact]
        public void The_start_command_shows_the_main_window_with_the_saved_task_tree()
        {
            SaveTree("电商", "淘宝", "");
            var settings = SignInServer.StandIn.Load(Path.Combine(AppContext.BaseDirectory, "signin.json"));
            int port = LoginTests.FreePort();
            using var server = new SignInServer.StandIn(settings, port);
            // Reuses the dotnet host running the tests when there is one, otherwise starts dotnet
            // from the PATH.
            var dotnet = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
            // HOME is a fresh folder and XDG_CONFIG_HOME is empty, so the program's settings go
            // under HOME/.config, which the last assertion checks.
            string home = Directory.CreateTempSubdirectory().FullName;
            var start = new ProcessStartInfo(dotnet, "LRCJQ.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                Environment = { ["LRCJQ_SERVER_URL"] = $"http://127.0.0.1:{port}/", ["HOME"] = home, ["XDG_CONFIG_HOME"] = "" },
            };
            using var program = Process.Start(start);
            var seen = new System.Text.StringBuilder();
            program.OutputDataReceived += (s, e) => { lock (seen) seen.AppendLine(e.Data); };
            program.BeginOutputReadLine();
            // The program reads loop commands from standard input, so the login is typed the same
            // way a UiSession would type it.
            program.StandardInput.WriteLine($"type 账号 {settings.UserName}");
            program.StandardInput.WriteLine($"type 密码 {settings.Password}");
            program.StandardInput.WriteLine("click 登录");
            Func<string> output = () => { lock (seen) return seen.ToString(); };
            // Waits up to 60 seconds (600 × 100 ms) for the printed tree to show the main window.
            for (int i = 0; i < 600 && !output().Contains("Window MainWindow"); i++) Thread.Sleep(100);
            program.StandardInput.WriteLine("show");
            // Closing standard input ends the command stream, after which the program must exit
            // within 60 seconds.
            program.StandardInput.Close();
            Assert.True(program.WaitForExit(60000));
            // The parameterless WaitForExit also waits for the asynchronous output handlers to
            // finish, so output() holds everything printed.
            program.WaitForExit();

            Assert.Contains("Window MainWindow", output());
            Assert.Contains("TabItem \"主界面\" (selected)", output());
            // The group prints at six spaces of indent and its task at twelve; carriage returns
            // are removed so the check holds for either line ending.
            Assert.Contains("      TaskItem \"电商\"\n            TaskItem \"淘宝\"", output().Replace("\r", ""));
            Assert.True(Directory.Exists(Path.Combine(home, ".config", "懒人采集器")));
        }

        [Fact]
        public void Creating_a_task_refuses_an_empty_name_and_adds_the_name_under_新建任务()
        {
            using var ui = UiSession.Begin();
            Start(ui);

            Assert.Contains("TextBox #inputText \"", ui.Execute("click 创建任务"));
            ui.Execute("type inputText \"\"");
            // An empty name is refused with a message box, and 确定 closes it so the same input box
            // takes the next name.
            Assert.Contains("Label #Message \"内容不能为空\"", ui.Execute("click inputButton"));
            ui.Execute("click 确定");
            ui.Execute("type inputText 淘宝");
            ui.Execute("click inputButton");

            var shown = ui.Execute("show");
            Assert.Contains("TaskItem \"新建任务\"", shown);
            Assert.Contains("TaskItem \"淘宝\"", shown);
            Assert.DoesNotContain("InputBox", shown);
        }

        [Fact]
        public void A_tasks_menu_opens_deletes_renames_and_copies_it()
        {
            using var ui = UiSession.Begin();
            var main = Start(ui);
            CreateTask(ui, "淘宝");
            CreateTask(ui, "京东");
            // Creating a task writes the tree file at once.
            Assert.Contains("inputValue=\"京东\"", File.ReadAllText(TreeFile));

            ui.Execute("menu 淘宝 重命名");
            ui.Execute("type inputText 京东");
            // Renaming to a name already in the tree is refused; after 确定 the box stays open for
            // another name.
            Assert.Contains("此名称已存在", ui.Execute("click inputButton"));
            ui.Execute("click 确定");
            ui.Execute("type inputText 天猫");
            ui.Execute("click inputButton");
            Assert.Contains("inputValue=\"天猫\"", File.ReadAllText(TreeFile));

            // Copying follows the same duplicate check as renaming, and the copy is added to both
            // the tree and the file.
            ui.Execute("menu 天猫 复制");
            ui.Execute("type inputText 天猫");
            Assert.Contains("此名称已存在", ui.Execute("click inputButton"));
            ui.Execute("click 确定");
            ui.Execute("type inputText 天猫2");
            ui.Execute("click inputButton");
            Assert.Contains("TaskItem \"天猫2\"", ui.Execute("show"));
            Assert.Contains("inputValue=\"天猫2\"", File.ReadAllText(TreeFile));

            // Deleting asks for confirmation first; 取消 keeps the task and 确定 removes it from the
            // tree and the file.
            Assert.Contains("是否删除此项，删除后无法恢复", ui.Execute("menu 天猫 删除"));
            ui.Execute("click 取消");
            Assert.Contains("TaskItem \"天猫\"", ui.Execute("show"));
            ui.Execute("menu 天猫 删除");
            ui.Execute("click 确定");
            Assert.DoesNotContain("TaskItem \"天猫\"", ui.Execute("show"));
            Assert.DoesNotContain("inputValue=\"天猫\"", File.ReadAllText(TreeFile));

            // 打开此链接 opens and selects a tab named after the task, holding a TaskForm.
            ui.Execute("menu 京东 打开此链接");
            var tab = (TabItem)main.tabMain.SelectedItem;
            Assert.Equal("京东", tab.Header.ToString());
            Assert.IsType<TaskForm>(tab.Content);
        }

        [Fact]
        public void Clicking_a_task_opens_its_tab()
        {
            using var ui = UiSession.Begin();
            Start(ui);
            CreateTask(ui, "淘宝");

            var shown = ui.Execute("click 淘宝") + ui.Execute("show");

            // The TaskForm prints six spaces under the selected tab; carriage returns are removed
            // so either line ending matches.
            Assert.Contains("TabItem \"淘宝\" (selected)\n      TaskForm", shown.Replace("\r", ""));
        }

        [Fact]
        public void Tasks_read_back_from_the_tree_file_and_copies_answer_their_menu_and_click()
        {
            SaveTree("电商", "淘宝", "");
            using var ui = UiSession.Begin();
            Start(ui);
            // The task was loaded from the tree file, not created in this session, and its copy
            // must still answer a click.
            ui.Execute("menu 淘宝 复制");
            ui.Execute("type inputText 淘宝2");
            ui.Execute("click inputButton");

            var shown = ui.Execute("click 淘宝2") + ui.Execute("show");

            Assert.Contains("TabItem \"淘宝2\" (selected)\n      TaskForm", shown.Replace("\r", ""));
        }

        [Fact]
        public void A_copy_starts_with_the_settings_of_its_tab_or_task_file_as_its_own()
        {
            using var ui = UiSession.Begin();
            // Reads a task's saved settings from its .lrc file in its own folder under the 新建任务
            // group.
            TaskModel Saved(string task) => JsonHelper.ReadJson<TaskModel>(Path.Combine(LRCJQ.Bll.CSPath.taskPath, "新建任务", task, task + ".lrc"));
            void Copy(string task, string copy)
            {
                ui.Execute($"menu {task} 复制");
                ui.Execute("type inputText " + copy);
                ui.Execute("click inputButton");
            }
            Start(ui);
            CreateTask(ui, "苹果");
            ui.Execute("click 苹果");
            ui.Execute("type listXPath //ul/li");
            // Leaving the tab for 主界面 saves the tab's settings to the task file, which the Saved
            // checks below rely on.
            ui.Execute("click 主界面");
            // With the original's tab open, the copy takes the tab's settings, so 苹果1 shows
            // //ul/li until it is edited.
            Copy("苹果", "苹果1");
            ui.Execute("click 苹果1");
            Assert.Contains("TextBoxMultiple #listXPath \"//ul/li\"", ui.Execute("show"));
            ui.Execute("type listXPath //p");
            ui.Execute("click 主界面");
            Assert.Equal(("苹果", "//ul/li"), (Saved("苹果").TaskName, Saved("苹果").Pages[0].RowXPath));
            // Editing the copy leaves the original's file unchanged, and each file keeps its own
            // TaskName.
            Assert.Equal(("苹果1", "//p"), (Saved("苹果1").TaskName, Saved("苹果1").Pages[0].RowXPath));

            // A fresh main window has no open tab, so this copy takes its settings from 苹果1's task
            // file.
            Start(ui);
            Copy("苹果1", "苹果2");
            Assert.Equal(("苹果2", "//p"), (Saved("苹果2").TaskName, Saved("苹果2").Pages[0].RowXPath));
        }

        [Fact]
        public void A_tasks_settings_are_kept_in_its_task_file_for_its_tab_and_run_panel_after_a_restart()
        {
            using var ui = UiSession.Begin();
            Start(ui);
            CreateTask(ui, "淘宝");
            ui.Execute("menu 淘宝 运行任务");
            ui.Execute("click 主界面");
            ui.Execute("click 淘宝");
            string file = Path.Combine(LRCJQ.Bll.CSPath.taskPath, "新建任务", "淘宝", "淘宝.lrc");
            // Sets TaskRuns in the file behind the open tab; the assertion below shows that the
            // tab's later save keeps it.
            JsonHelper.WriteJson(new { TaskRuns = 5 }, file);
            ui.Execute("type listXPath //ul/li");
            ui.Execute("click 主界面");
            Assert.Equal(5, JsonHelper.ReadJson<TaskModel>(file).TaskRuns);

            // A new main window stands for a restart: the tab and the run panel must both read the
            // saved XPath back from the file.
            var main = Start(ui);
            ui.Execute("click 淘宝");
            Assert.Contains("TextBoxMultiple #listXPath \"//ul/li\"", ui.Execute("show"));
            ui.Execute("click 主界面");
            ui.Execute("menu 淘宝 运行任务");
            Assert.Equal("//ul/li", ((RunTaskControl)((TabItem)main.tabMain.SelectedItem).Content).taskModel.Pages[0].RowXPath);
            // Once the task has a row XPath, the run panel's 启动 button is enabled.
            Assert.DoesNotContain("Button \"启动\" (disabled)", ui.Execute("show"));
        }

        [Fact]
        public void The_main_windows_commands_act_on_every_task_tab()
        {
            string dir = Directory.CreateTempSubdirectory("mainwindow").FullName, page = Path.Combine(dir, "list.html"), taskFile = Path.Combine(dir, "淘宝.json");
            // A unique table name keeps rows from earlier runs out of this test's query.
            string table = "t" + Guid.NewGuid().ToString("N");
            File.WriteAllText(page, "<html><body><ul><li>甲</li><li>乙</li></ul></body></html>");
            // The task file gives one page whose //li rows each store their inner text in the 名称
            // column.
            File.WriteAllText(taskFile, JsonConvert.SerializeObject(new TaskModel
            {
                TaskName = table, StartUrls = "{startUrl}file://" + page,
                Pages = new List<TaskModel.Page> { new TaskModel.Page { RowXPath = "//li", Fields = new Collection<TaskModel.FieldModel> { new TaskModel.FieldModel { Name = "名称", XPath = ".", Attribute = "InnerText" } } } }
            }));
            using var ui = UiSession.Begin();
            var main = Start(ui);
            CreateTask(ui, table);
            ((TaskItem)((TaskItem)((TreeViewItem)main.tvTask.Items[0]).Items[0]).Items[0]).lrcqPath = taskFile;
            var form = OpenTab(ui, main, table);

            // 全部运行 prints nothing; the collection is checked through the rows it writes.
            Assert.Empty(ui.Execute("click 全部运行"));
            var rows = new System.Data.DataTable();
            // Polls up to 30 seconds; GetDataTable throws until the table exists, so exceptions
            // are swallowed and polling goes on.
            for (int i = 0; i < 300 && rows.Rows.Count < 2; i++, Thread.Sleep(100))
                try { rows = form.webWindow.sdal.GetDataTable($"select * from [{table}]"); } catch { }
            Assert.Equal(new[] { "甲", "乙" }, rows.Rows.Cast<System.Data.DataRow>().Select(r => r["名称"] + ""));
            Assert.Empty(ui.Execute("click 全部停止"));
            ui.Execute("click 取消自动关闭");
            ui.Execute("click 取消自动下载");
            // The two commands turn off automatic closing and downloading on every task tab.
            Assert.False(form.IsAutoClose || form.IsAutoDown);
            Assert.Contains("DevTools: devtools://devtools/bundled/inspector.html?ws=127.0.0.1:", ui.Execute("click 打开开发者工具"));
            Assert.Contains("DevTools closed", ui.Execute("click 关闭开发者工具"));
            Assert.Empty(ui.Execute("click 刷新页面"));
            ui.Execute("click 添加测试页");
            Assert.Contains("TabItem \"测试_电商", ui.Execute("show"));

            // 通知 opens the message popup, and closing it clears the unread dot.
            Assert.Contains("Popup MessagePopup", ui.Execute("click 通知"));
            ui.Execute("close");
            Assert.DoesNotContain("unreadDot", ui.Execute("show"));

            // 退出 asks for confirmation, naming the task still open in braces; 取消 leaves the window
            // and its page in place.
            Assert.Contains($"Label #Message \"请确认：{{{table}}}将退出采集。\"", ui.Execute("click 退出"));
            ui.Execute("click 取消");
            Assert.StartsWith("Window MainWindow", ui.Execute("show"));
            Assert.NotEqual(0, form.cefPage.GetFrameCount());
        }

        [Fact]
        public void Settings_typed_into_a_tasks_tab_with_a_data_step_are_what_its_run_collects()
        {
            string table = "t" + Guid.NewGuid().ToString("N");
            using var listener = LoginTests.Serve(ctx => "<html><body><ul><li>价格:12元</li><li>价格:34元</li></ul></body></html>", out string root);
            using var ui = UiSession.Begin();
            var main = Start(ui);
            CreateTask(ui, "淘宝");
            var form = OpenTab(ui, main, "淘宝");
            ui.Execute("type title " + table);
            ui.Execute("type startUrls " + root + "list.html");
            ui.Execute("type listXPath //ul/li");
            // The 数据处理 clicks add a 内容截取 step whose start and end strings are then typed, so
            // "价格:12元" is stored as "12".
            ui.Execute("click 数据处理");
            ui.Execute("click 内容截取");
            ui.Execute("click 数据处理");
            ui.Execute("type StartStr 价格:");
            ui.Execute("type EndStr 元");
            ui.Execute("close");

            ui.Execute("click 全部运行");
            var rows = new System.Data.DataTable();
            for (int i = 0; i < 300 && rows.Rows.Count < 2; i++, Thread.Sleep(100))
                try { rows = form.webWindow.sdal.GetDataTable($"select * from [{table}]"); } catch { }
            // Without named fields, each row's text goes into a 内容 column.
            Assert.Equal(new[] { "12", "34" }, rows.Rows.Cast<System.Data.DataRow>().Select(r => r["内容"] + ""));
        }

        [Fact]
        public void A_task_typed_in_its_tab_without_fields_stores_each_rows_text_in_its_groups_table_following_its_link_XPath()
        {
            string task = "水果" + Guid.NewGuid().ToString("N")[..6];
            using var listener = LoginTests.Serve(ctx =>
            {
                // The page number is the last character of the path, so "/p2" gives 2; pages 1 and
                // 2 link to the next one and page 3 ends the chain.
                int n = ctx.Request.Url.AbsolutePath[^1] - '0';
                return $"<html><body><ul><li>甲{n}</li><li>乙{n}</li></ul>" + (n < 3 ? $"<a id='next' href='p{n + 1}'>下一页</a>" : "") + "</body></html>";
            }, out string root);
            using var ui = UiSession.Begin();
            var main = Start(ui);
            CreateTask(ui, task);
            OpenTab(ui, main, task);
            ui.Execute("type startUrls " + root + "p1");
            ui.Execute("type listXPath //li");
            ui.Execute("type nextLinkXPath //a[@id='next']");

            Assert.Empty(ui.Execute("click 全部运行"));
            var rows = new System.Data.DataTable();
            for (int i = 0; i < 300 && rows.Rows.Count < 6; i++, Thread.Sleep(100))
                try { rows = new SqliteDal_CJDB("新建任务").GetDataTable($"select * from [{task}]"); } catch { }
            // Following the next link through three pages of two rows gives six rows in page
            // order.
            Assert.Equal(new[] { "甲1", "乙1", "甲2", "乙2", "甲3", "乙3" }, rows.Rows.Cast<System.Data.DataRow>().Select(r => r["内容"] + ""));
        }

        [Fact]
        public void Running_a_task_from_its_menu_opens_its_run_panel_and_leaves_the_tree_as_it_was()
        {
            SaveTree("电商", "淘宝", "");
            using var ui = UiSession.Begin();
            var main = Start(ui);

            ui.Execute("menu 淘宝 运行任务");

            Assert.IsType<RunTaskControl>(((TabItem)main.tabMain.SelectedItem).Content);
            // Running from the menu must not add or move tree items: the group still holds exactly
            // one task.
            var group = (TaskItem)Assert.Single(((TreeViewItem)main.tvTask.Items[0]).Items);
            Assert.Equal("淘宝", ((TaskItem)Assert.Single(group.Items)).inputValue);
        }
    }
}
