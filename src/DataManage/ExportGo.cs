using System.Data;
using System.Data.Common;

namespace LRCJQ
{
    /// <summary>An export target's settings as an export uses them: the field mapping and the target table.</summary>
    public interface IExportBase
    {
        List<MappingField> XFields { get; set; }

        string TableName { get; set; }
    }

    /// <summary>
    /// An export of the task's collected rows to one target: the collected fields, and one INSERT
    /// per collected record into the target's table through its mapping (the fields with a
    /// TargetField), run on the target by BaseHelper.
    /// </summary>
    public class ExportGo
    {
        /// <summary>
        /// Where the collected rows are: the task's group's data file and its table, as the run stores them
        /// (WebWindow); set where the export pages open.
        /// </summary>
        public static SqliteDal Source { get; set; }

        public static string SourceTable { get; set; }

        List<ExportCmd> listCmds;

        public ExportGo(IExportBase model)
        {
            Model = model;
        }

        /// <summary>The target's settings: its mapping and table.</summary>
        public IExportBase Model { get; set; }

        /// <summary>Runs the commands on the target database.</summary>
        public ExportDbHelper BaseHelper { get; set; }

        static string Quote(string name) => "[" + name.Replace("]", "]]") + "]";

        /// <summary>The collected rows (with " limit 0", none: only their columns).</summary>
        public static DataTable SourceRows(string limit = "") => Source.GetDataTable("select * from " + Quote(SourceTable) + limit);

        /// <summary>The collected fields of the rows: their columns but the row id.</summary>
        public static List<DataColumn> Fields(DataTable rows) =>
            rows.Columns.Cast<DataColumn>().Where(c => !string.Equals(c.ColumnName, "id", StringComparison.OrdinalIgnoreCase)).ToList();

        /// <summary>Fills the model's mapping with every collected field, each to the target column of its name.</summary>
        public static Task LoadAllFields(ExportGo export)
        {
            (export.Model.XFields ??= new List<MappingField>()).AddRange(Fields(SourceRows(" limit 0")).Select(c => new MappingField { SourceField = c.ColumnName, TargetField = c.ColumnName }));
            return Task.CompletedTask;
        }

        /// <summary>One INSERT per collected record, in their order (Page is the record's number).</summary>
        public List<ExportCmd> ListCmds => listCmds ??= BuildCmds();

        List<ExportCmd> BuildCmds()
        {
            var map = (Model.XFields ?? new List<MappingField>()).Where(f => !string.IsNullOrEmpty(f.TargetField)).ToList();
            var cmds = new List<ExportCmd>();
            if (map.Count == 0) return cmds;
            string text = $"INSERT INTO {Quote(Model.TableName)} ({string.Join(",", map.Select(f => Quote(f.TargetField)))}) VALUES ({string.Join(",", map.Select((f, i) => "@p" + i))})";
            DataTable rows = SourceRows();
            for (int r = 0; r < rows.Rows.Count; r++)
                cmds.Add(new ExportCmd { Page = r, SQL = new ExportSql(text, map.Select(f => rows.Rows[r][f.SourceField]).ToArray()) });
            return cmds;
        }
    }

    /// <summary>One command of an export: the statement for one collected record, and the record's number.</summary>
    public class ExportCmd
    {
        public int Page { get; set; }

        public ExportSql SQL { get; set; }
    }

    /// <summary>A statement and its values, bound as the parameters @p0, @p1, ...</summary>
    public class ExportSql
    {
        public ExportSql(string text, params object[] values)
        {
            Text = text;
            Values = values;
        }

        public string Text { get; }

        public object[] Values { get; }

        public override string ToString() => Text;
    }

    /// <summary>Runs statements on the export's target database, one connection each.</summary>
    public class ExportDbHelper
    {
        readonly Func<DbConnection> connect;

        public ExportDbHelper(Func<DbConnection> connect)
        {
            this.connect = connect;
        }

        public Task<int> ExecuteNonQueryAsync(string sql) => ExecuteNonQueryAsync(new ExportSql(sql));

        public async Task<int> ExecuteNonQueryAsync(ExportSql sql)
        {
            await using var connection = connect();
            await connection.OpenAsync();
            await using var command = connection.CreateCommand();
            command.CommandText = sql.Text;
            for (int i = 0; i < sql.Values.Length; i++)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = sql.Values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return await command.ExecuteNonQueryAsync();
        }
    }
}
