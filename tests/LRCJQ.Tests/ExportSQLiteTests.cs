/*
 * Holds the helpers shared by the export tests and a test of the SQLite export page. The helpers
 * store a task's rows in the group's SQLite file and show ExportPages for a task. The test walks
 * the page's validation messages, creates a target table, maps fields, and finally exports the two
 * rows into a separate database whose table it created itself, then reads them back.
 */
using System.Data.SQLite;
using CPF;
using CPF.Controls;
using LRCJQ.DataManage;
using Xunit;

// The program keeps its folders and settings in statics (Config.ConfigDir, DBclassHelper.database_folder,
// ExportGo.Source), which tests set: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LRCJQ.Tests
{
    /// <summary>The SQLite export page of a task's 数据导出 tab, driven with the loop's commands.</summary>
    public class ExportSQLiteTests
    {
        /// <summary>The group of the tests' tasks: their rows are in its file, 提取数据库/&lt;group&gt;.s3db.</summary>
        internal const string Group = "导出组";

        /// <summary>The task's collected table with a row for each dictionary, as a run stores them.</summary>
        internal static void TaskRows(string task, params Dictionary<string, object>[] rows)
        {
            var dal = new SqliteDal_CJDB(Group);
            // Columns come from the first row's keys, so at least one row is needed and every row
            // is expected to have those keys.
            dal.CreateTable("[" + task + "]", rows[0].Keys.ToList());
            foreach (var row in rows) dal.Insert("[" + task + "]", row);
        }

        internal static readonly Dictionary<string, object>[] TwoRows =
            { new() { { "title", "a" }, { "url", "u1" } }, new() { { "title", "b" }, { "url", "u2" } } };

        /// <summary>The task's export pages in a window of their own, settings kept in dir.</summary>
        internal static void ShowPages(string task, string dir)
        {
            // Static and shared across tests, so each caller restores the previous value in its
            // finally block.
            Config.ConfigDir = dir;
            var window = new Window { Title = "数据导出" };
            // ExportPages gets the task and the group through delegates rather than plain values.
            window.Children.Add(new ExportPages(() => task, () => Group));
            window.Show();
        }
        [Fact]
        public void SettingsTablesFieldsAndTheExportOfTheTasksRows()
        {
            string dir = Directory.CreateTempSubdirectory("export").FullName, configDir = Config.ConfigDir;
            string task = "export_" + Guid.NewGuid().ToString("N"), outDb = Path.Combine(dir, "out.db"), newsDb = Path.Combine(dir, "news.db");
            TaskRows(task, TwoRows);
            using var ui = UiSession.Begin();
            try
            {
                ShowPages(task, dir);
                string Run(string line) => ui.Execute(line);
                string Answer(string line) { var text = Run(line); Run("click 确定"); return text; }

                Assert.Contains("请选择文件", Answer("click btnAddConfig"));
                Run("type txtSqllitePath " + outDb);
                Run("type txtTargetTableName empty1");
                Assert.Contains("配置已保存：empty1", Answer("click btnAddConfig"));
                // A second setting for out.db is refused, named by the file's stem "out".
                Assert.Contains("配置已存在：out", Answer("click btnAddConfig"));
                Assert.Contains("请输入目标表名", Answer("click btnCreateTable"));

                Run("click btnPickPath");
                Run("type path " + outDb);
                Run("click 确定");
                Run("type txtTargetTableName empty1");
                Assert.Contains("表创建成功", Answer("click btnCreateTable"));
                // Creating empty1 again shows SQLite's "already exists" error in a warning box.
                Assert.Matches("MessageBox \"警告\"[\\s\\S]*already exists", Answer("click btnCreateTable"));
                Run("type cbbTable empty1");
                Run("click 下一步");
                Assert.Contains("- ID", Run("show"));
                Assert.Contains("字段加载成功", Answer("click btnRefreshFields"));
                Assert.Contains("- url -> url", Run("show"));

                Run("click 上一步");
                Assert.Contains("没有字段与表的列匹配", Answer("type cbbSelConfig out"));

                using (var c = new SQLiteConnection("Data Source=" + newsDb))
                {
                    c.Open();
                    // The table's Title differs in case from the task's title column, and the
                    // assertion at 578 shows it is still filled.
                    new SQLiteCommand("create table news (ID integer primary key, Title text, url text)", c).ExecuteNonQuery();
                }
                Run("type txtSqllitePath " + newsDb);
                Run("type txtTargetTableName news");
                Answer("click btnAddConfig");
                // Picking the setting exports right away and reports two records.
                Assert.Contains("导出记录数：2", Answer("type cbbSelConfig news"));
                Assert.Equal(new[] { "a u1", "b u2" }, DataPorterHelpRows(newsDb));
            }
            finally { Config.ConfigDir = configDir; }
        }

        /// <summary>
        /// Reads back each news row as "Title url" in ID order.
        /// </summary>
        static List<string> DataPorterHelpRows(string db)
        {
            using var c = new SQLiteConnection("Data Source=" + db);
            c.Open();
            using var r = new SQLiteCommand("select Title || ' ' || url from news order by ID", c).ExecuteReader();
            var list = new List<string>();
            while (r.Read()) list.Add(r.GetString(0));
            return list;
        }
    }
}
