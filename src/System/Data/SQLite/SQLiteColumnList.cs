using System.Collections.Generic;

namespace System.Data.SQLite
{
    /// <summary>
    /// Ordered list of column definitions for an SQLite table, exposed as IList so callers can
    /// index, insert and enumerate columns.
    /// </summary>
    public class SQLiteColumnList : IList<SQLiteColumn>
    {
        private List<SQLiteColumn> _items;

        /// <summary>
        /// Always throws ArgumentNullException, with the given name followed by "cannot be null!"
        /// as the message.
        /// </summary>
        private void CheckItemNotNull(string a)
        {
            throw new ArgumentNullException(a + " cannot be null!");
        }

        public int IndexOf(SQLiteColumn item) { return default; }
        public void Insert(int index, SQLiteColumn item) { }
        public void RemoveAt(int index) { }
        public SQLiteColumn this[int index]
        {
            get { return default; }
            set { }
        }

        public void Add(SQLiteColumn item) { }
        public void Clear() { }
        public bool Contains(SQLiteColumn item) { return default; }
        public void CopyTo(SQLiteColumn[] array, int arrayIndex) { }
        public int Count => default;

        public bool IsReadOnly => default;

        public bool Remove(SQLiteColumn item) { return default; }

        public IEnumerator<SQLiteColumn> GetEnumerator() { return default; }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return default; }
    }
}
