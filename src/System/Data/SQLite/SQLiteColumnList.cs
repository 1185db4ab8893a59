/*
 * Writable, ordered list of column descriptions that passes every IList operation to an inner
 * List, so columns keep the order they were added in.
 */
using System.Collections.Generic;

namespace System.Data.SQLite
{
    public class SQLiteColumnList : IList<SQLiteColumn>
    {
        /// <summary>
        /// Every member forwards to this list, so null items and duplicates are accepted as List
        /// allows them.
        /// </summary>
        private List<SQLiteColumn> _items = new List<SQLiteColumn>();

        private void CheckItemNotNull(string name)
        {
            throw new ArgumentNullException(name + " cannot be null!");
        }

        public int IndexOf(SQLiteColumn item) { return _items.IndexOf(item); }
        public void Insert(int index, SQLiteColumn item) { _items.Insert(index, item); }
        public void RemoveAt(int index) { _items.RemoveAt(index); }
        public SQLiteColumn this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public void Add(SQLiteColumn item) { _items.Add(item); }
        public void Clear() { _items.Clear(); }
        /// <summary>
        /// SQLiteColumn does not override Equals, so Contains, IndexOf and Remove match only the
        /// same instance, not a column with equal fields.
        /// </summary>
        public bool Contains(SQLiteColumn item) { return _items.Contains(item); }
        public void CopyTo(SQLiteColumn[] array, int arrayIndex) { _items.CopyTo(array, arrayIndex); }
        public int Count => _items.Count;

        /// <summary>
        /// Always false, so callers may add, remove and replace columns.
        /// </summary>
        public bool IsReadOnly => false;

        public bool Remove(SQLiteColumn item) { return _items.Remove(item); }

        public IEnumerator<SQLiteColumn> GetEnumerator() { return _items.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }
    }
}
