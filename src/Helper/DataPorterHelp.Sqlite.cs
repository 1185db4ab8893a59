using System.Collections;
using System.Data.SQLite;

namespace LRCJQ.Helper
{
    public static partial class DataPorterHelp
    {
        /// <summary>The tables of a SQLite file (its own sqlite_ tables left out), by name.</summary>
        public static List<string> GetTablesFromSqliteDB(string connectionString) =>
            Names(connectionString, "select name from sqlite_master where type = 'table' and name not like 'sqlite_%' order by name", null);

        /// <summary>The column names of a table of a SQLite file, in column order.</summary>
        public static IList GetTableColumns(string connectionString, string tableName) =>
            Names(connectionString, "select name from pragma_table_info(@table) order by cid", tableName);

        static List<string> Names(string connectionString, string sql, string table)
        {
            using var connection = new SQLiteConnection(connectionString);
            connection.Open();
            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@table", table);
            using var reader = command.ExecuteReader();
            var names = new List<string>();
            while (reader.Read()) names.Add(reader.GetString(0));
            return names;
        }
    }
}
