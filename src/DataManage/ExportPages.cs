using CPF.Controls;

namespace LRCJQ.DataManage
{
    /// <summary>
    /// A task's 数据导出 (data export) tab: the export pages over the task's collected rows (its
    /// table in its group's 提取数据库/&lt;group&gt;.s3db, as the run stores them) and the saved export settings.
    /// The pages work on the task whose tab was opened or clicked last.
    /// </summary>
    public class ExportPages : TabControl
    {
        readonly Func<string> taskName, groupName;

        public ExportPages(Func<string> taskName, Func<string> groupName)
        {
            this.taskName = taskName;
            this.groupName = groupName;
            MouseDown += (s, e) => UseTask();
        }

        void UseTask()
        {
            ExportGo.SourceTable = taskName();
            ExportGo.Source = new SqliteDal_CJDB(groupName());
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            UseTask();
            var html = new ExportToHTML(ExportSettings.Models.listHTMLModel);
            var add = new Button { Content = "添加配置" };
            add.Click += (s, e) => html.AddConfigCommand();
            Items.Add(new TabItem { Header = "SQLite", Content = new ExportToSQLite(ExportSettings.Models.listSQLiteModel) { sqliteModel = new SQLiteModel() } });
            Items.Add(new TabItem { Header = "HTML", Content = new StackPanel { Children = { add, html } } });
            var mysql = new ExportToMySQL(ExportSettings.Models.listMySQLModel ??= new List<MySQLModel>());
            var addMySql = new Button { Name = "btnAddMySql", Content = "添加数据库" };
            addMySql.Click += (s, e) => mysql.AddConfigCommand();
            Items.Add(new TabItem { Header = "MySQL", Content = new StackPanel { Children = { addMySql, mysql } } });
            Items.Add(new TabItem { Header = "SQL Server", Content = new ExportToSqlServer(ExportSettings.Models.listSQLServerModel ??= new List<SQLServerModel>()) });
        }
    }
}
