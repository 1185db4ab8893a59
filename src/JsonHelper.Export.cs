/*
 * Reads and writes the MySQL page's TableConfigModel JSON files; each Modify call reloads the
 * file, changes one property and rewrites the whole file indented.
 */
using Newtonsoft.Json;

namespace LRCJQ
{
    /// <summary>The MySQL page's table configs as JSON files.</summary>
    public partial class JsonHelper
    {
        /// <summary>
        /// JSON that deserializes to null, such as the literal null, gives an empty config instead.
        /// </summary>
        public static TableConfigModel JsonConvertModel(string json) => JsonConvert.DeserializeObject<TableConfigModel>(json) ?? new TableConfigModel();

        public static string GetJson(TableConfigModel config) => JsonConvert.SerializeObject(config, Formatting.Indented);

        public static TableConfigModel GetModelToJson(string path) => JsonConvertModel(File.ReadAllText(path));

        public static void ModifyExportPath(string path, string value) => Modify(path, c => c.ExportPath = value);

        public static void ModifyImgExportPath(string path, string value) => Modify(path, c => c.ImgExportPath = value);

        public static void ModifyPointsField(string path, string value) => Modify(path, c => c.PointsField = value);

        static void Modify(string path, Action<TableConfigModel> change)
        {
            // Read, change, write: keys the model lacks are dropped on rewrite, and a missing file
            // throws.
            TableConfigModel config = GetModelToJson(path);
            change(config);
            File.WriteAllText(path, GetJson(config));
        }
    }
}
