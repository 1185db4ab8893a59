/*
 * Exercises the MySQL export against the server from ConnStringHelper.GetConnString("MySql"). Each
 * test creates a uniquely named table, stores the task's rows in the SQLite group file, and drives
 * the export pages with commands. The first test checks validation and the duplicate-setting
 * message, then exports and reads the table back. The second checks the messages for a source with
 * no rows and for a dropped table, and that controls are enabled again after each. Generate keeps
 * collecting output because the export reports its result later, not in the reply to the command.
 */
using CPF;
using CPF.Controls;
using LRCJQ.DataManage;
using MySqlConnector;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>The MySQL export page of a task's 数据导出 tab on MariaDB (the LRCJQ_MYSQL setting, else .ci/run's test database), driven with the loop's commands.</summary>
    public class ExportMySqlTests
    {
        [Fact]
        public async Task A_setting_the_tables_and_the_tasks_rows_written_to_the_chosen_table()
        {
            string dir = Directory.CreateTempSubdirectory("export").FullName, configDir = Config.ConfigDir;
            // "t_" plus 12 hex characters of a GUID, unique for each run and short enough for a
            // table name.
            string task = "export_" + Guid.NewGuid().ToString("N"), table = "t_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            ExportSQLiteTests.TaskRows(task, ExportSQLiteTests.TwoRows);
            var server = new MySqlConnectionStringBuilder(ConnStringHelper.GetConnString("MySql"));
            await using var db = new MySqlConnection(server.ConnectionString);
            await db.OpenAsync();
            // The auto-increment id keeps insert order for the ORDER BY when reading back.
            await new MySqlCommand($"CREATE TABLE `{table}` (id INT AUTO_INCREMENT PRIMARY KEY, title TEXT, url TEXT)", db).ExecuteNonQueryAsync();
            using var ui = UiSession.Begin();
            try
            {
                ExportSQLiteTests.ShowPages(task, dir);
                string Run(string line) => ui.Execute(line);
                // Returns the text of the message box the command raised and dismisses the box
                // with 确定.
                string Answer(string line) { var text = Run(line); Run("click 确定"); return text; }
                void Fill(string tableName) => ExportMySqlTests.Fill(ui, server, tableName);

                Run("click MySQL");
                // With the table box left empty, saving asks for all the required fields.
                Fill("");
                Assert.Contains("请填写服务器、端口、用户名、数据库和数据表", Answer("click btnSave"));
                // Fills in the missing table in the still-open dialog, so the next save succeeds.
                Run("type txtTable " + table);
                Run("click btnSave");
                Fill(table);
                // The same server, database and table a second time is rejected.
                Assert.Contains("该数据库配置已存在", Answer("click btnSave"));
                Run("close");

                Run("click MySql");
                Assert.Contains("- " + table, Run("show"));
                // PickFolders ends by confirming the image folder, which starts the export.
                Assert.Contains("生成成功", await Generate(ui, "生成成功", PickFolders(dir)));

                var written = new List<string>();
                await using (var reader = await new MySqlCommand($"SELECT CONCAT(title, ' ', url) FROM `{table}` ORDER BY id", db).ExecuteReaderAsync())
                    while (await reader.ReadAsync()) written.Add(reader.GetString(0));
                Assert.Equal(new[] { "a u1", "b u2" }, written);
                // The JSON export of the same rows lands in dir/json.
                Assert.Contains("\"u2\"", File.ReadAllText(Path.Combine(dir, "json", "获取标题.json")));
            }
            finally
            {
                Config.ConfigDir = configDir;
                await new MySqlCommand($"DROP TABLE `{table}`", db).ExecuteNonQueryAsync();
            }
        }

        [Fact]
        public async Task A_query_without_rows_or_a_failing_one_is_told_and_gives_page_flipping_back()
        {
            string dir = Directory.CreateTempSubdirectory("export").FullName, configDir = Config.ConfigDir;
            string task = "export_" + Guid.NewGuid().ToString("N"), table = "t_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // Creates the task's table with columns but no rows, so the export query returns
            // nothing.
            new SqliteDal_CJDB(ExportSQLiteTests.Group).CreateTable("[" + task + "]", new List<string> { "title", "url" });
            var server = new MySqlConnectionStringBuilder(ConnStringHelper.GetConnString("MySql"));
            await using var db = new MySqlConnection(server.ConnectionString);
            await db.OpenAsync();
            await new MySqlCommand($"CREATE TABLE `{table}` (id INT AUTO_INCREMENT PRIMARY KEY, title TEXT, url TEXT)", db).ExecuteNonQueryAsync();
            using var ui = UiSession.Begin();
            try
            {
                ExportSQLiteTests.ShowPages(task, dir);
                ui.Execute("click MySQL");
                Fill(ui, server, table);
                ui.Execute("click btnSave");
                ui.Execute("click MySql");
                Assert.Contains("查询没有返回数据：获取标题", await Generate(ui, "查询没有返回数据", PickFolders(dir)));
                ui.Execute("click 确定");
                // After the failure, no control is left disabled.
                Assert.DoesNotContain("(disabled)", ui.Execute("show"));

                // Dropping the target table makes the next export fail with the server's own
                // "doesn't exist" error.
                await new MySqlCommand($"DROP TABLE `{table}`", db).ExecuteNonQueryAsync();
                Assert.Contains("doesn't exist", await Generate(ui, "doesn't exist", "click " + dir, "type path " + dir, "click 确定"));
                ui.Execute("click 确定");
                Assert.DoesNotContain("(disabled)", ui.Execute("show"));
            }
            finally
            {
                Config.ConfigDir = configDir;
                await new MySqlCommand($"DROP TABLE IF EXISTS `{table}`", db).ExecuteNonQueryAsync();
            }
        }

        /// <summary>Fills the page's new-setting dialog (添加数据库) with the server's connection and the table.</summary>
        static void Fill(UiSession ui, MySqlConnectionStringBuilder server, string tableName)
        {
            ui.Execute("click btnAddMySql");
            // Takes each value from the parsed connection string, so the dialog targets the same
            // server as the test's own connection.
            foreach (var (box, text) in new[] { ("txtServer", server.Server), ("txtPort", server.Port.ToString()), ("txtUser", server.UserID),
                ("txtPassword", server.Password), ("txtDatabase", server.Database), ("txtTable", tableName) })
                ui.Execute($"type {box} {text}");
        }

        /// <summary>The commands that pick the JSON folder (dir/json) and then the image folder (dir), which generates.</summary>
        static string[] PickFolders(string dir) => new[] { "click 请选择导出目录...", "type path " + Path.Combine(dir, "json"), "click 确定",
            "click 请选择图片导出目录...", "type path " + dir, "click 确定" };

        /// <summary>Runs the commands; what they show until done appears (at most 10 s).</summary>
        static async Task<string> Generate(UiSession ui, string done, params string[] lines)
        {
            // Gathers the output of all commands in order.
            string shown = string.Concat(lines.Select(ui.Execute));
            // Polls up to 100 times at 100 ms, adding newly captured output until done appears.
            // The text is returned either way, so a failed assertion shows what was displayed.
            for (int i = 0; i < 100 && !shown.Contains(done); i++) { await Task.Delay(100); shown += ui.TakeOutput(); }
            return shown;
        }
    }
}
