using Microsoft.Data.SqlClient;
using LRCJQ.Helper;

namespace LRCJQ.DataManage
{
    public partial class ExportToSqlServer
    {
        /// <summary>The export of the task's rows to a SQL Server setting: its commands run on the setting's connection.</summary>
        static ExportGo SetExportGo(SQLServerModel model)
        {
            ExportGo export = ExportGo.Create(model);
            export.BaseHelper = new DbHelperSQL { ConnectionString = model.ConncetionString };
            return export;
        }

        /// <summary>The checked connection on another database of its server.</summary>
        string ConnectionOf(string database) =>
            new SqlConnectionStringBuilder(DbHelperSQL.ForSqlClient(this.sqlHelper.ConnectionString)) { InitialCatalog = database ?? "" }.ConnectionString;
    }
}
