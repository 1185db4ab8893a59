using Microsoft.Data.SqlClient;
using LRCJQ.Helper;

namespace LRCJQ.DataManage
{
    public partial class ExportToSqlServer
    {
        /// <summary>
        /// The export of the task's rows to a SQL Server setting, through its mapping (every collected field,
        /// each to the column of its name, when it maps none): its commands run on the setting's connection.
        /// </summary>
        public static ExportGo SetExportGo(SQLServerModel model)
        {
            var export = new ExportGo(model) { BaseHelper = new ExportDbHelper(() => new SqlConnection(DbHelperSQL.ForSqlClient(model.ConncetionString))) };
            if (model.XFields == null || model.XFields.Count == 0) ExportGo.LoadAllFields(export).Wait();
            return export;
        }

        /// <summary>The checked connection on another database of its server.</summary>
        string ConnectionOf(string database) =>
            new SqlConnectionStringBuilder(DbHelperSQL.ForSqlClient(this.sqlHelper.ConnectionString)) { InitialCatalog = database ?? "" }.ConnectionString;
    }
}
