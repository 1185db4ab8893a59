using System.Net;
using System.Net.Sockets;
using LRCJQ;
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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var model = new SQLServerModel { Server = $"127.0.0.1,{port}", DbAuthType = 1, UserName = "sa", PassWord = "a;b", DbName = "shop", TableName = "orders" };

            string cs = model.ConncetionString;
            Assert.Equal("a;b", SQLServerModel.query(cs, "Password"));
            Assert.Equal("orders", SQLServerModel.query(cs, "TableName"));
            Assert.Equal("True", SQLServerModel.query(new SQLServerModel().ConncetionString, "Integrated Security"));

            // The page appends a driver part; a refused connection gives null, which the page reports as failed.
            var helper = new DbHelperSQL { ConnectionString = cs + ";Connect Timeout=3;Driver=net.sourceforge.jtds.jdbc.Driver" };
            Assert.Null(await helper.GetSchemaColumnsFirstDataBasesAsync("ConncetionString"));
        }
    }
}
