using System.Data;
using CPF.Controls;
using LRCJQ.BigData;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace LRCJQ.DataManage
{
    /// <summary>The MySQL settings' mapping fields as tables, and where a table config's sheet file goes.</summary>
    public class MysqlModels
    {
        /// <summary>The mapping fields of the saved settings whose field name contains filter, in the given columns.</summary>
        public DataTable GetDataList(string filter, string[] columns) =>
            Table((JsonDealCls.GetExportModels().listMySQLModel ?? new List<MySQLModel>()).SelectMany(m => m.ListMappingField ?? new List<MappingField>())
                .Where(f => (f.FieldName ?? "").Contains(filter)), columns);

        public static string GetMySQLSheetPath(TableConfigModel config) => Path.Combine(PathConfig.ConfigDir, "MySQL", config.TabelName + ".xlsx");

        /// <summary>The fields of every query of the config.</summary>
        public static DataTable GetFieldList(TableConfigModel config) =>
            Table(config.ListSqlForDataTable.SelectMany(e => e.ListMappingField), typeof(MappingField).GetProperties().Where(p => p.PropertyType == typeof(string)).Select(p => p.Name).ToArray());

        static DataTable Table(IEnumerable<MappingField> fields, string[] columns)
        {
            var table = new DataTable();
            foreach (string c in columns) table.Columns.Add(c);
            foreach (MappingField f in fields) table.Rows.Add(columns.Select(c => typeof(MappingField).GetProperty(c)?.GetValue(f)).ToArray());
            return table;
        }
    }

    /// <summary>Sheet files of the table configs, over NPOI.</summary>
    public class NpoiHelper
    {
        public static NpoiHelper Instance { get; } = new NpoiHelper();

        /// <summary>A new workbook whose first sheet holds the config's JSON.</summary>
        public void CreateNewExcel(string path, string json)
        {
            var book = new XSSFWorkbook();
            book.CreateSheet("config").CreateRow(0).CreateCell(0).SetCellValue(json);
            Save(book, path);
        }

        /// <summary>Writes the table (header row, then its rows) into the named sheet ("" = a sheet named after the table, "fields" when it has no name).</summary>
        public void ReWriteContent(string path, string sheetName, DataTable table)
        {
            IWorkbook book;
            using (var stream = File.OpenRead(path)) book = new XSSFWorkbook(stream);
            string name = sheetName != "" ? sheetName : table.TableName != "" ? table.TableName : "fields";
            if (book.GetSheetIndex(name) >= 0) book.RemoveSheetAt(book.GetSheetIndex(name));
            ISheet sheet = book.CreateSheet(name);
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < table.Columns.Count; c++) header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
            for (int r = 0; r < table.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < table.Columns.Count; c++) row.CreateCell(c).SetCellValue(table.Rows[r][c]?.ToString());
            }
            Save(book, path);
        }

        static void Save(IWorkbook book, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using var stream = File.Create(path);
            book.Write(stream);
        }
    }

    /// <summary>The main form's list of sheets (the saved MySQL settings), read again by My.</summary>
    public class MainForm
    {
        public static MainForm inistance { get; } = new MainForm();
        public List<MySQLModel> Sheets { get; private set; } = new List<MySQLModel>();
        public void My() => Sheets = JsonDealCls.GetExportModels().listMySQLModel ?? new List<MySQLModel>();
    }

    public class MainPage
    {
        public void RefreshConfig() => MainForm.inistance.My();
    }

    /// <summary>The data source an element stands for (its DataContext): its config as JSON.</summary>
    public class SourceConfig
    {
        public string ConfigJson { get; set; }
    }

    public static class SourceConfigHelper
    {
        public static SourceConfig SourceConfig(CPF.UIElement element) => element?.DataContext as SourceConfig ?? new SourceConfig();
    }

    public static class SecurityConfig
    {
        /// <summary>A value written as "{hex key}cipher text", decrypted as FormatClass's {AESDecrypt{key}text} is.</summary>
        public static string AESDecrypt(string value)
        {
            int end = value.IndexOf('}');
            using SKCEncryptClass aes = new SKCEncryptClass();
            return aes.Decrypt(value.Substring(end + 1), ObrarioCrawler.helper.RSACodeClass.ConvertHex(value.Substring(1, end - 1)));
        }
    }

    /// <summary>Shows each query name with its SQL.</summary>
    public class MatchTag : Window
    {
        public MatchTag(Dictionary<string, string> nameToSql)
        {
            Title = "匹配标签";
            foreach (var pair in nameToSql) Children.Add(new TextBlock { Name = pair.Key, Text = pair.Key + ": " + pair.Value });
        }
    }
}
