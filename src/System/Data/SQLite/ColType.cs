namespace System.Data.SQLite
{
    /// <summary>
    /// Data type of an SQLiteColumn.
    /// </summary>
    public enum ColType
    {
        Text,
        DateTime,
        Integer,
        Decimal,
        BLOB
    }
}
