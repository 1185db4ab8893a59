using System.Collections;
using System.Data;
using CPF;

namespace LRCJQ.DataManage
{
    public partial class ExportToMySQL
    {
        /// <summary>The columns of the mapping grid.</summary>
        static readonly string[] ColData = { "FieldId", "FieldName", "SqlConfigName", "ListName", "TabelName", "SheetIndex", "FieldType", "SubType",
            "ImgWidthLimit", "DefaultValue", "IsJson", "RichText", "TitleSplit", "NoImage", "RemoveCode", "RemoveLine", "RemoveStyle", "RemoveSpace" };

        /// <summary>What RenderImage draws: the page itself.</summary>
        UIElement uiXaml => this;

        /// <summary>The chosen setting's config file, and its template.</summary>
        string SheetName => Chosen?.SheetName;
        string TemplateId => Chosen?.TemplateId;
        MySQLModel Chosen => _listMySQLModel != null && _selIndex >= 0 && _selIndex < _listMySQLModel.Count ? _listMySQLModel[_selIndex] : null;

        /// <summary>The saved MySQL settings.</summary>
        static List<MySQLModel> GetListConfigName() => JsonDealCls.GetExportModels().listMySQLModel ?? new List<MySQLModel>();

        static void UpdateConfigFile(List<MySQLModel> list)
        {
            ExportModel models = JsonDealCls.GetExportModels();
            models.listMySQLModel = list;
            JsonDealCls.SaveExportModels(models);
        }

        /// <summary>Removes the setting whose config file is sheetName, and that file.</summary>
        static void DelConfig(string sheetName)
        {
            UpdateConfigFile(GetListConfigName().Where(m => m.SheetName != sheetName).ToList());
            if (File.Exists(sheetName)) File.Delete(sheetName);
        }

        /// <summary>Settings still to be made (added, with no table config written yet): one must be finished before another is added.</summary>
        static Task<List<MySQLModel>> GetOldData() => Task.Run(() => GetListConfigName().Where(m => !File.Exists(m.SheetName)).ToList());

        /// <summary>
        /// The BulletinID a config gives a query's output: the first value of its "BulletinID" mapping field's
        /// default among the query's fields (cols "*" = all); "" when it has none.
        /// </summary>
        static string GetJsonToContent(string name, string[] cols, TableConfigModel config) =>
            config.ListSqlForDataTable.Where(e => e.Name == name).SelectMany(e => e.ListMappingField)
                .Where(f => f.FieldName == "BulletinID" && (cols.Contains("*") || cols.Contains(f.FieldName)))
                .Select(f => f.DefaultValue).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "";

        /// <summary>The database options the page reads (LoadTables knows these two), shown by SheetName; sql is the kind's connection.</summary>
        static DataTable GetDataTableToConfig(IList grid)
        {
            var options = new DataTable();
            options.Columns.Add("SheetName");
            options.Columns.Add("sql");
            foreach (string kind in new[] { "MySql", "SQL Server" }) options.Rows.Add(kind, ConnStringHelper.GetConnString(kind));
            return options;
        }
    }
}
