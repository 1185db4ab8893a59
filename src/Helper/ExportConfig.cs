using System.Data;
using Newtonsoft.Json;

namespace LRCJQ
{
    public static class PathConfig
    {
        /// <summary>The program's one config folder.</summary>
        public static string ConfigDir => Config.ConfigDir;
    }

    /// <summary>A MySQL page table config: its queries and where their output goes.</summary>
    public class TableConfigModel
    {
        public string TabelName { get; set; }
        /// <summary>The folder the queries' output files are written to; the config folder when empty.</summary>
        public string ExportPath { get; set; }
        public string ImgExportPath { get; set; }
        /// <summary>The ExportTitle of the query whose output gives the points field.</summary>
        public string PointsField { get; set; }
        public List<ExeSql> ListSqlForDataTable { get; set; } = new List<ExeSql>();
    }

    /// <summary>One configured query of a table config.</summary>
    public class ExeSql
    {
        public string Name { get; set; }
        public string Sql { get; set; }
        public string SheetName { get; set; }
        public string ExportTitle { get; set; }
        public List<MappingField> ListMappingField { get; set; } = new List<MappingField>();
    }

    public static class Up2Oss
    {
        /// <summary>Writes one query's rows as a JSON file named after the query, in the config's export folder.</summary>
        public static void TextInputOut(TableConfigModel tableConfig, ExeSql item, DataTable data)
        {
            string folder = string.IsNullOrEmpty(tableConfig.ExportPath) ? PathConfig.ConfigDir : tableConfig.ExportPath;
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, item.Name + ".json"), JsonConvert.SerializeObject(data, Formatting.Indented));
        }
    }
}
