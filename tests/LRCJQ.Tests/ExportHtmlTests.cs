/*
 * Stores one collected row whose title holds HTML-special characters and opens the export pages
 * with their settings kept in a temporary folder. It then adds two HTML settings, picks the output
 * and image folders, and checks that the written report escapes the title. Config.ConfigDir is
 * static, so the finally block restores it.
 */
using CPF;
using CPF.Controls;
using LRCJQ.DataManage;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>The HTML export page of a task's 数据导出 tab, driven with the loop's commands.</summary>
    public class ExportHtmlTests
    {
        [Fact]
        public void AnAddedSettingWritesTheTasksRowsAsHtml()
        {
            string dir = Directory.CreateTempSubdirectory("export").FullName, configDir = Config.ConfigDir;
            string task = "html_" + Guid.NewGuid().ToString("N");
            ExportSQLiteTests.TaskRows(task, new Dictionary<string, object> { { "title", "<a>&b" } });
            using var ui = UiSession.Begin();
            try
            {
                ExportSQLiteTests.ShowPages(task, dir);
                ui.Execute("click HTML");
                foreach (string name in new[] { "报告", "报告2" })
                {
                    ui.Execute("click 添加配置");
                    ui.Execute("type txtConfigName " + name);
                    ui.Execute("click 确定");
                }
                // Both settings are kept, in the order they were added, and the first one is the
                // one selected.
                Assert.Equal(new[] { "报告", "报告2" }, ExportSettings.Models.listHTMLModel.Select(m => m.SheetName));
                Assert.Contains("ComboBox \"报告\"", ui.Execute("show"));
                ui.Execute("click 请选择导出目录...");
                ui.Execute("type path " + Path.Combine(dir, "html"));
                ui.Execute("click 确定");
                ui.Execute("click 请选择图片导出目录...");
                ui.Execute("type path " + Path.Combine(dir, "img"));
                // Confirming the image folder is what starts generation.
                Assert.Contains("生成成功", ui.Execute("click 确定"));
                // The file is named after the selected setting, and <, > and & in the row's value
                // are written as entities.
                Assert.Contains("<th>title</th></tr>\n<tr><td>&lt;a&gt;&amp;b</td></tr>", File.ReadAllText(Path.Combine(dir, "html", "报告.html")));
            }
            finally { Config.ConfigDir = configDir; }
        }
    }
}
