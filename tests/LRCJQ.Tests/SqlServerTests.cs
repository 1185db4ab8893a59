/*
 * Checks the SQL Server settings model and export page with no live server. Both tests point at a
 * free local port, so every connection is refused, and short Connect Timeout values keep those
 * failures quick. The tests then judge the connection-string round trip, how the page reports the
 * refusal, and the commands SetExportGo builds.
 */
using System.Net;
using System.Net.Sockets;
using CPF;
using CPF.Controls;
using LRCJQ;
using LRCJQ.DataManage;
using LRCJQ.Helper;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>The SQL Server export's parts that need no server (none runs on these machines).</summary>
    public class SqlServerTests
    {
        [Fact]
        public async Task A_setting_gives_its_connection_string_and_a_refused_connection_reads_as_failed()
        {
            // The password holds a semicolon, so reading it back intact shows the connection
            // string quotes the value instead of splitting on it.
            var model = new SQLServerModel { Server = $"127.0.0.1,{LoginTests.FreePort()}", DbAuthType = 1, UserName = "sa", PassWord = "a;b", DbName = "shop", TableName = "orders" };

            string cs = model.ConncetionString;
            Assert.Equal("a;b", SQLServerModel.query(cs, "Password"));
            Assert.Equal("orders", SQLServerModel.query(cs, "TableName"));
            // A model with nothing set defaults to integrated security.
            Assert.Equal("True", SQLServerModel.query(new SQLServerModel().ConncetionString, "Integrated Security"));
            var typed = new SQLServerModel { ConncetionString = "Data Source=db1;Initial Catalog=shop;User ID=u;Password=p;TrustServerCertificate=True" };
            // Parsing a typed string fills the fields back in, and a user ID with a password gives
            // DbAuthType 1.
            Assert.Equal(("db1", "shop", "u", 1), (typed.Server, typed.DbName, typed.UserName, typed.DbAuthType));
            Assert.Equal("True", SQLServerModel.query(typed.ConncetionString, "TrustServerCertificate"));

            // The page appends a driver part; a refused connection gives null, which the page reports as failed.
            var helper = new DbHelperSQL { ConnectionString = cs + ";Connect Timeout=3;Driver=net.sourceforge.jtds.jdbc.Driver" };
            // Nothing listens on the free port, so the schema call returns null instead of
            // throwing.
            Assert.Null(await helper.GetSchemaColumnsFirstDataBasesAsync("ConncetionString"));
        }

        [Fact]
        public async Task The_page_reports_a_refused_check_and_export_and_builds_the_rows_commands()
        {
            string task = "export_" + Guid.NewGuid().ToString("N");
            ExportSQLiteTests.TaskRows(task, ExportSQLiteTests.TwoRows);
            (ExportGo.Source, ExportGo.SourceTable) = (new SqliteDal_CJDB(ExportSQLiteTests.Group), task);
            var model = new SQLServerModel { ConncetionString = "Server=db1;Database=shop;User ID=u;Password=p", TableName = "orders" };
            using var ui = UiSession.Begin();
            var window = new Window { Title = "导出到SQL Server" };
            window.Children.Add(new ExportToSqlServer(new List<SQLServerModel> { model }) { sqlServerModel = model });
            window.Show();
            ui.Execute($"type txtSQLServerPath Server=127.0.0.1,{LoginTests.FreePort()};User ID=sa;Password=x;Connect Timeout=3");
            ui.Execute("type txtTargetTableName orders");
            ui.Execute("type cbbSpecificType net.sourceforge.jtds.jdbc.Driver");
            foreach (string button in new[] { "btnAddConfig", "btnCreateTable" })
            {
                string shown = ui.Execute("click " + button);
                // The check runs asynchronously, so output is polled every 100 ms for up to ten
                // seconds until a message box appears.
                for (int i = 0; i < 100 && !shown.Contains("MessageBox"); i++) { await Task.Delay(100); shown += ui.TakeOutput(); }
                Assert.Contains("连接失败", shown);
                ui.Execute("click 确定");
            }

            ExportGo export = ExportToSqlServer.SetExportGo(model);
            // Columns are bracketed and bound in order as @p0 and @p1, and the second command
            // carries the second row's values.
            Assert.Equal("INSERT INTO [orders] ([title],[url]) VALUES (@p0,@p1)", export.ListCmds[0].SQL.Text);
            Assert.Equal(new object[] { "b", "u2" }, export.ListCmds[1].SQL.Values);
        }
    }
}
