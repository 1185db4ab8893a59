using System.Collections;
using System.Data;
using MySqlConnector;

namespace LRCJQ
{
    /// <summary>
    /// The MySQL export page's access to MySQL/MariaDB over MySqlConnector (apart from MySqlConnector's
    /// own MySqlHelper). Each query binds @dBName to the connection's database.
    /// </summary>
    public class MySqlHelper
    {
        readonly string connString;

        public MySqlHelper(string connString)
        {
            this.connString = connString;
        }

        /// <summary>The rows of a query, e.g. the tables of the database with their comments.</summary>
        public IList GetDataTableSheetRows(string sql) => Query(sql).Result.DefaultView;

        public IList GetTableInfo(string sql) => GetDataTableSheetRows(sql);

        /// <summary>The result of one configured query (item is its entry in the table config).</summary>
        public Task<DataTable> GetDataTable(string sql, ExeSql item) => Query(sql);

        /// <summary>
        /// One row per column of the table sheetName: its name under "ColumnName", its field name (the
        /// column's comment, else its name) at position 11 and its field id (its position) at 16,
        /// where Generate reads them, and the bulletin's BulletinID.
        /// </summary>
        public async Task<DataTable> GetPreviewDataTable(string sheetName, DataTable bulletin)
        {
            var preview = await Query("SELECT COLUMN_NAME AS ColumnName, TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION, COLUMN_DEFAULT, "
                + "IS_NULLABLE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE, "
                + "COALESCE(NULLIF(COLUMN_COMMENT, ''), COLUMN_NAME) AS FieldName, COLUMN_TYPE, COLUMN_KEY, EXTRA, PRIVILEGES, ORDINAL_POSITION AS FieldId "
                + "FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @dBName AND TABLE_NAME = @sheetName ORDER BY ORDINAL_POSITION", ("@sheetName", sheetName));
            string bulletinId = bulletin.Columns.Contains("BulletinID") && bulletin.Rows.Count > 0 ? bulletin.Rows[0]["BulletinID"].ToString() : "";
            preview.Columns.Add(new DataColumn("BulletinID", typeof(string)) { DefaultValue = bulletinId });
            return preview;
        }

        async Task<DataTable> Query(string sql, params (string Name, object Value)[] parameters)
        {
            // Not bound to the caller's context, so the page's synchronous calls can wait on it.
            using var connection = new MySqlConnection(connString);
            await connection.OpenAsync().ConfigureAwait(false);
            using var command = new MySqlCommand(sql, connection);
            command.Parameters.AddWithValue("@dBName", connection.Database);
            foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
            using var reader = await command.ExecuteReaderAsync().ConfigureAwait(false);
            var table = new DataTable();
            table.Load(reader);
            return table;
        }
    }

    public static class ConnStringHelper
    {
        /// <summary>
        /// The connection string of "MySql" or "SQL Server": the LRCJQ_MYSQL or LRCJQ_SQLSERVER setting
        /// (an environment variable); by default the test database on this machine for MySQL and a
        /// new SQL Server setting's connection for SQL Server.
        /// </summary>
        public static string GetConnString(string kind)
        {
            bool mySql = kind == "MySql";
            string set = Environment.GetEnvironmentVariable(mySql ? "LRCJQ_MYSQL" : "LRCJQ_SQLSERVER");
            if (!string.IsNullOrEmpty(set)) return set;
            return mySql ? "Server=127.0.0.1;Port=3306;Database=lrcjq_test;User ID=lrcjq;Password=lrcjq" : new SQLServerModel().ConncetionString;
        }
    }
}
