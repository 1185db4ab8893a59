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
            string task = "export_" + Guid.NewGuid().ToString("N"), table = "t_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            ExportSQLiteTests.TaskRows(task, ExportSQLiteTests.TwoRows);
            var server = new MySqlConnectionStringBuilder(ConnStringHelper.GetConnString("MySql"));
            await using var db = new MySqlConnection(server.ConnectionString);
            await db.OpenAsync();
            await new MySqlCommand($"CREATE TABLE `{table}` (id INT AUTO_INCREMENT PRIMARY KEY, title TEXT, url TEXT)", db).ExecuteNonQueryAsync();
            using var ui = UiSession.Begin();
            try
            {
                ExportSQLiteTests.ShowPages(task, dir);
                string Run(string line) => ui.Execute(line);
                string Answer(string line) { var text = Run(line); Run("click 确定"); return text; }
                void Fill(string tableName)
                {
                    Run("click btnAddMySql");
                    foreach (var (box, text) in new[] { ("txtServer", server.Server), ("txtPort", server.Port.ToString()), ("txtUser", server.UserID),
                        ("txtPassword", server.Password), ("txtDatabase", server.Database), ("txtTable", tableName) })
                        Run($"type {box} {text}");
                }

                Run("click MySQL");
                Fill("");
                Assert.Contains("请填写服务器、端口、用户名、数据库和数据表", Answer("click btnSave"));
                Run("type txtTable " + table);
                Run("click btnSave");
                Fill(table);
                Assert.Contains("该数据库配置已存在", Answer("click btnSave"));
                Run("close");

                Run("click MySql");
                Assert.Contains("- " + table, Run("show"));
                Run("click 请选择导出目录...");
                Run("type path " + Path.Combine(dir, "json"));
                Run("click 确定");
                Run("click 请选择图片导出目录...");
                Run("type path " + dir);
                string shown = Run("click 确定");
                for (int i = 0; i < 100 && !shown.Contains("生成成功"); i++) { await Task.Delay(100); shown += ui.TakeOutput(); }
                Assert.True(shown.Contains("生成成功"), shown);

                var written = new List<string>();
                await using (var reader = await new MySqlCommand($"SELECT CONCAT(title, ' ', url) FROM `{table}` ORDER BY id", db).ExecuteReaderAsync())
                    while (await reader.ReadAsync()) written.Add(reader.GetString(0));
                Assert.Equal(new[] { "a u1", "b u2" }, written);
                Assert.Contains("\"u2\"", File.ReadAllText(Path.Combine(dir, "json", "获取标题.json")));
            }
            finally
            {
                Config.ConfigDir = configDir;
                await new MySqlCommand($"DROP TABLE `{table}`", db).ExecuteNonQueryAsync();
            }
        }
    }
}
