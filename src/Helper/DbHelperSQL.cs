using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using SqlSugar;

namespace LRCJQ.Helper
{
    /// <summary>The SQL Server export page's access to SQL Server, over Microsoft.Data.SqlClient.</summary>
    public class DbHelperSQL
    {
        public string ConnectionString { get; set; }

        /// <summary>The "Columns" schema of ConnectionString's server for one database; null when it cannot be read (no connection).</summary>
        public Task<DataTable> GetSchemaColumnsFirstDataBasesAsync(string database) => GetColumnsAsync(database);

        /// <summary>The "Columns" schema (COLUMN_NAME, ...) of one table: { database, table }; null when it cannot be read.</summary>
        public Task<DataTable> GetSchemaColumnsDataBasesAsync(string[] databaseAndTable) => GetColumnsAsync(databaseAndTable[0], null, databaseAndTable[1]);

        async Task<DataTable> GetColumnsAsync(params string[] restrictions)
        {
            try
            {
                await using var connection = new SqlConnection(ForSqlClient(ConnectionString));
                await connection.OpenAsync();
                return await connection.GetSchemaAsync("Columns", restrictions);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Whether the database holds the table.</summary>
        public async Task<bool> TableExists(string connectionString, string tableName)
        {
            await using var connection = new SqlConnection(ForSqlClient(connectionString));
            await connection.OpenAsync();
            await using var command = new SqlCommand("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @name", connection);
            command.Parameters.AddWithValue("@name", tableName);
            return (int)await command.ExecuteScalarAsync() > 0;
        }

        /// <summary>
        /// The parts of a connection string that SQL Server takes: the page's strings also carry a
        /// TableName part and a chosen driver.
        /// </summary>
        internal static string ForSqlClient(string connectionString)
        {
            var given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var builder = new SqlConnectionStringBuilder();
            foreach (string key in given.Keys)
                if (builder.ContainsKey(key)) builder[key] = given[key];
            return builder.ConnectionString;
        }
    }

    public static partial class DataPorterHelp
    {
        /// <summary>A SqlSugar client of a SQL Server connection string.</summary>
        public static SqlSugarClient SqlSugarSQLServerHelper(string connectionString) => new SqlSugarClient(DbHelperSQL.ForSqlClient(connectionString));
    }

    /// <summary>A choice of a combo box: its key and the text shown.</summary>
    public class KeyValuePairModel
    {
        public KeyValuePairModel(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
