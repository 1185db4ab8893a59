/*
 * Describes one column of a SQLite table: its name, type, primary-key, auto-increment and not-null
 * flags, and default value, all as public fields.
 */
namespace System.Data.SQLite
{
    public class SQLiteColumn
    {
        public string ColumnName;
        public bool PrimaryKey;
        public ColType ColDataType;
        public bool AutoIncrement;
        public bool NotNull;
        public string DefaultValue;

        /// <summary>
        /// Any field that a constructor does not set keeps its default: false for the flags and
        /// null for the name and default value.
        /// </summary>
        public SQLiteColumn() { }
        public SQLiteColumn(string colName) { ColumnName = colName; }
        public SQLiteColumn(string colName, ColType colDataType) { ColumnName = colName; ColDataType = colDataType; }
        /// <summary>
        /// Only the name and auto-increment flag are set, so PrimaryKey stays false unless set
        /// afterwards.
        /// </summary>
        public SQLiteColumn(string colName, bool autoIncrement) { ColumnName = colName; AutoIncrement = autoIncrement; }

        public SQLiteColumn(string colName, ColType colDataType, bool primaryKey, bool autoIncrement, bool notNull, string defaultValue)
        {
            ColumnName = colName; ColDataType = colDataType; PrimaryKey = primaryKey; AutoIncrement = autoIncrement; NotNull = notNull; DefaultValue = defaultValue;
        }
    }
}
