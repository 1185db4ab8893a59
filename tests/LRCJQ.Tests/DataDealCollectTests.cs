using System.Net;
using System.Net.Sockets;
using System.Reflection;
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
        readonly HttpListener listener = new HttpListener();
        readonly string root, dir = Directory.CreateTempSubdirectory("datadeal").FullName;
        WebWindow window;

        public DataDealCollectTests()
        {
            root = $"http://127.0.0.1:{LoginTests.FreePort()}/";
            listener.Prefixes.Add(root);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var ctx = await listener.GetContextAsync();
                    ctx.Response.ContentType = "text/html; charset=utf-8";
                    ctx.Response.OutputStream.Write(Encoding.UTF8.GetBytes("<html><body><ul><li><b>价格:12元</b></li><li><b>价格:34元</b></li></ul></body></html>"));
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            window?.webBrowser1.Dispose();
            listener.Close();
        }

        [Fact]
        public async Task AFieldIsCollectedWithItsStepsApplied()
        {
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
            var task = new TaskModel
            {
                TaskName = "价格",
                StartUrls = "{startUrl}" + root + "list.html",
                Pages = new List<TaskModel.Page> { new TaskModel.Page { RowXPath = "//ul/li", Fields = new Collection<TaskModel.FieldModel> { field } } },
            };
            string path = Path.Combine(dir, "task.json");
            File.WriteAllText(path, JsonConvert.SerializeObject(task));
            window = new WebWindow(path, "datadeal_" + Guid.NewGuid().ToString("N"));
            bool Flag(string name) => (bool)(typeof(WebWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(window)
                ?? typeof(WebWindow).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window));
            for (var end = DateTime.Now.AddSeconds(90); !Flag("isInit"); await Task.Delay(100)) Assert.True(DateTime.Now < end);
            window.StartRun();
            for (var end = DateTime.Now.AddSeconds(90); Flag("isRun"); await Task.Delay(100)) Assert.True(DateTime.Now < end);

            var rows = window.sdal.GetDataTable("select price from [价格] order by id").Rows.Cast<System.Data.DataRow>().Select(r => r[0] + "");
            Assert.Equal(new[] { "21!", "43!" }, rows);
        }
    }
}
