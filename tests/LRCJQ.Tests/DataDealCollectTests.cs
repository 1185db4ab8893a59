/*
 * Runs whole collection tasks end to end. Each test builds a TaskModel whose fields carry
 * DataDealList steps, writes it to a JSON task file and opens a WebWindow on it. The test polls
 * isInit and then isRun through WebWindowTests.Get, and finally reads the stored rows back from
 * the task's table. The local server echoes the decoded body of a POST, answers /article.html with
 * an article page, and answers any other path with a two-item price list.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using CPF;
using LRCJQ;
using Newtonsoft.Json;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>
    /// A field's data-processing steps applied where the collection reads the field, on a page served from 127.0.0.1.
    /// </summary>
    public class DataDealCollectTests : IDisposable
    {
        readonly HttpListener listener;
        /// <summary>
        /// A new temporary folder for each test instance; it holds that test's task.json.
        /// </summary>
        readonly string root, dir = Directory.CreateTempSubdirectory("datadeal").FullName;
        WebWindow window;

        public DataDealCollectTests()
        {
            listener = LoginTests.Serve(ctx => ctx.Request.HttpMethod == "POST" ? "<html><body>收到:" + WebUtility.UrlDecode(new StreamReader(ctx.Request.InputStream).ReadToEnd()) + "</body></html>"
                : ctx.Request.Url.AbsolutePath == "/article.html" ? "<html><head><title>新闻</title></head><body><div class=\"content\" id=\"article\"><p>" + string.Concat(Enumerable.Repeat("这是一篇普通文章的正文。", 30)) + "</p></div></body></html>"
                : "<html><body><ul><li><b>价格:12元</b></li><li><b>价格:34元</b></li></ul></body></html>", out root);
        }

        public void Dispose()
        {
            // window stays null if Run was never reached.
            window?.webBrowser1.Dispose();
            listener.Close();
        }

        [Fact]
        public async Task AFieldIsCollectedWithItsStepsApplied()
        {
            // Each step is a collection of key/value pairs whose "Name" picks the step, and the
            // steps run in order. Trace for "价格:12元": cutting between "价格:" and "元" gives "12",
            // the regex swaps the two digits to "21", and the JavaScript step appends "!" to give
            // "21!".
            var field = new TaskModel.FieldModel
            {
                Name = "price",
                XPath = "b",
                DataDealList = new List<Collection<(string, string)>>
                {
                    new() { ("Name", "内容截取"), ("StartStr", "价格:"), ("EndStr", "元") },
                    new() { ("Name", "文本解析替换"), ("Pattern", @"(\d)(\d)"), ("Replacement", "$2$1"), ("IsUseRegex", "True") },
                    new() { ("Name", "javaScript解析"), ("Js", "value + '!'") },
                },
            };
            // The row XPath gives one row per li, and the field XPath "b" is read relative to each
            // li.
            var rows = (await Run("list.html", "//ul/li", false, field)).Select(r => r["price"] + "");
            Assert.Equal(new[] { "21!", "43!" }, rows);
        }

        [Fact]
        public async Task APostTaskPostsItsQueryAndWithoutListXPathStoresThePageTextAndItsStepsConvert()
        {
            // Builds a field with a fixed DefineValue, written as "key=value|key=value". Each pair
            // is split at its first '=' only, so "CSCode=value.ToUpper() + value.Length" keeps its
            // whole code string as the value.
            TaskModel.FieldModel Field(string name, string value, params string[] steps) => new TaskModel.FieldModel { Name = name, DefineValue = value,
                DataDealList = steps.Select(t => new Collection<(string, string)>(t.Split('|').Select(p => (p.Split('=')[0], p[(p.IndexOf('=') + 1)..])))).ToList() };
            // With IsPost and no row XPath, field 页 stores the page text, the echo of the posted
            // query. 码 URL-encodes "中". C runs C# on "abc", giving "ABC" plus the length 3. 文
            // fetches the URL held in its value and then extracts the article. 空 matches nothing,
            // so the extractor gets empty input.
            var row = Assert.Single(await Run("form?a=1&b=%E4%B8%AD", "", true, new TaskModel.FieldModel { Name = "页" },
                Field("码", "中", "Name=编码转换"), Field("C", "abc", "Name=CSharp解析|CSCode=value.ToUpper() + value.Length"),
                Field("文", root + "article.html", "Name=请求采集", "Name=文章提取器"),
                new TaskModel.FieldModel { Name = "空", XPath = "//nothing", DataDealList = new() { new() { ("Name", "文章提取器") } } }));

            Assert.Equal("收到:a=1&b=中", row["页"]);
            Assert.Equal("%e4%b8%ad", row["码"]);
            Assert.Equal("ABC3", row["C"]);
            Assert.Matches("^新闻\n.*这是一篇普通文章的正文。$", row["文"] + "");
            Assert.Equal("", row["空"]);
        }

        [Fact]
        public async Task TheArticleExtractorGivenThePagesTextReadsThePage()
        {
            var field = new TaskModel.FieldModel { Name = "文", DataDealList = new() { new() { ("Name", "文章提取器") } } };
            var row = Assert.Single(await Run("article.html", "", false, field));
            Assert.Matches("^新闻\n.*这是一篇普通文章的正文。$", row["文"] + "");
        }

        [Fact]
        public async Task ACSharpCodeErrorStopsTheRunWithItsMessage()
        {
            // The session captures the run's output, which includes the C# compiler's diagnostic
            // for value.Nope().
            using var ui = UiSession.Begin();
            var field = new TaskModel.FieldModel { Name = "C", DataDealList = new() { new() { ("Name", "CSharp解析"), ("CSCode", "value.Nope()") } } };
            // The error stops the run before any row is stored, so Run's query fails and it
            // returns an empty list.
            Assert.Empty(await Run("list.html", "//ul/li", false, field));
            Assert.Contains("采集任务，出现错误：(1,7): error CS1061", ui.TakeOutput());
        }

        /// <summary>Runs a task of one page through WebWindow's task-file constructor and gives the rows it stored.</summary>
        async Task<List<System.Data.DataRow>> Run(string start, string rowXPath, bool post, params TaskModel.FieldModel[] fields)
        {
            var task = new TaskModel
            {
                TaskName = "价格",
                StartUrls = "{startUrl}" + root + start,
                IsPost = post,
                Pages = new List<TaskModel.Page> { new TaskModel.Page { RowXPath = rowXPath, Fields = new Collection<TaskModel.FieldModel>(fields) } },
            };
            string path = Path.Combine(dir, "task.json");
            File.WriteAllText(path, JsonConvert.SerializeObject(task));
            // A fresh name on each call, so no two runs share it.
            window = new WebWindow(path, "datadeal_" + Guid.NewGuid().ToString("N"));
            // Waits up to 90 s, polling every 100 ms; once the deadline passes, Assert.True fails
            // the test.
            for (var end = DateTime.Now.AddSeconds(90); !WebWindowTests.Get<bool>(window, "isInit"); await Task.Delay(100)) Assert.True(DateTime.Now < end);
            window.StartRun();
            for (var end = DateTime.Now.AddSeconds(90); WebWindowTests.Get<bool>(window, "isRun"); await Task.Delay(100)) Assert.True(DateTime.Now < end);
            // The table is named after TaskName. The catch turns a missing table, as after a
            // failed run, into an empty list.
            try { return window.sdal.GetDataTable("select * from [价格] order by id").Rows.Cast<System.Data.DataRow>().ToList(); }
            catch { return new(); }
        }
    }
}
