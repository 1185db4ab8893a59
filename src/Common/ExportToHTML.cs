using System.Data;
using System.Diagnostics;
using System.Net;
using System.Text;

namespace LRCJQ.Common
{
    /// <summary>
    /// The HTML exports: writes a setting's HTML file of the task's collected rows and keeps the
    /// files written in the 采集日志 tree.
    /// </summary>
    public class ExportToHTML
    {
        public static ExportToHTML inistance { get; } = new ExportToHTML();

        /// <summary>The 采集日志 tree: the HTML files written.</summary>
        public List<string> Tree { get; } = new List<string>();

        /// <summary>
        /// Writes the collected rows as a table to &lt;ExportPath&gt;/&lt;modelName&gt;.html of the HTML
        /// setting of that model name, in its encoding, and adds the file to the tree.
        /// </summary>
        public void addTree(string modelName)
        {
            HTMLModel model = ExportSettings.Models.listHTMLModel.FirstOrDefault(m => m.ModelName == modelName);
            if (model == null)
            {
                // Another page's output (the MySQL page's queries): only its name goes into the tree.
                Tree.Add(modelName);
                return;
            }
            DataTable rows = ExportGo.SourceRows();
            List<DataColumn> fields = ExportGo.Fields(rows);
            var html = new StringBuilder($"<!DOCTYPE html>\n<html><head><meta charset=\"{model.FileEncode}\"><title>{WebUtility.HtmlEncode(modelName)}</title></head><body>\n<table border=\"1\">\n");
            html.Append("<tr>").AppendJoin("", fields.Select(c => "<th>" + WebUtility.HtmlEncode(c.ColumnName) + "</th>")).Append("</tr>\n");
            foreach (DataRow row in rows.Rows)
                html.Append("<tr>").AppendJoin("", fields.Select(c => "<td>" + WebUtility.HtmlEncode(row[c].ToString()) + "</td>")).Append("</tr>\n");
            html.Append("</table>\n</body></html>\n");
            Directory.CreateDirectory(model.ExportPath);
            string file = Path.Combine(model.ExportPath, modelName + ".html");
            File.WriteAllText(file, html.ToString(), Encoding.GetEncoding(model.FileEncode));
            Tree.Add(file);
        }

        /// <summary>Reads the tree again: the HTML files in the saved settings' export folders.</summary>
        public void frmLoad()
        {
            Tree.Clear();
            foreach (var model in ExportSettings.Models.listHTMLModel.Where(m => Directory.Exists(m.ExportPath)))
                Tree.AddRange(Directory.GetFiles(model.ExportPath, "*.html"));
        }

        /// <summary>Opens the page in the system's browser.</summary>
        public void OpenHtml(string url) => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }

    /// <summary>Where the HTML page's exports of a setting (by its shown name) go.</summary>
    public static class HTMLData
    {
        public static string GetExportDirectory(string sheetName) => ExportSettings.Models.listHTMLModel.FirstOrDefault(m => m.SheetName == sheetName)?.ExportPath ?? "";

        public static bool DirectoryExists(string path) => Directory.Exists(path);

        public static string GetFileName(string sheetName) => sheetName;
    }

    public static class FileHelper<T>
    {
        /// <summary>The folder of the rendered page images.</summary>
        public static string getImageFilePath() => Path.Combine(Config.ConfigDir, "images");
    }
}
