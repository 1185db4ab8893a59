using System.Collections;
using System.Data;

namespace LRCJQ
{
    /// <summary>The saved SQLite export settings (ExportSettings), as the SQLite export page reads and adds them.</summary>
    public partial class SqliteDal_DB
    {
        /// <summary>One row per saved setting: name, path, tablename.</summary>
        public DataTable GetDataTable()
        {
            var table = new DataTable();
            table.Columns.Add("name");
            table.Columns.Add("path");
            table.Columns.Add("tablename");
            foreach (var model in ExportSettings.Models.listSQLiteModel)
                table.Rows.Add(model.name, model.Path, model.TableName);
            return table;
        }

        public void InsertData(string name, string path, string tableName)
        {
            ExportSettings.Models.listSQLiteModel.Add(new SQLiteModel { name = name, Path = path, TableName = tableName });
            ExportSettings.Save();
        }

        /// <summary>The saved settings, all on one page.</summary>
        public IList GetDBSQLiteEntitys_PageSplit() => ExportSettings.Models.listSQLiteModel;
    }
}
