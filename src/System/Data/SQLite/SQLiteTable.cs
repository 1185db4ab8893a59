/*
 * Pairs a table name with its list of column descriptions.
 */
namespace System.Data.SQLite
{
    public class SQLiteTable
    {
        public string TableName;
        public SQLiteColumnList Columns;

        /// <summary>
        /// Columns starts empty, so callers can Add without creating it.
        /// </summary>
        public SQLiteTable() { Columns = new SQLiteColumnList(); }

        public SQLiteTable(string name) : this() { TableName = name; }
    }
}
