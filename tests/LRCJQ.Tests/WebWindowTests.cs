/*
 * These tests drive a WebWindow against pages served by a local HttpListener. Each task is written
 * as JSON into a temp directory. Each test waits for the window's private isInit flag, then starts
 * a run and reads the stored rows back through the window's sdal table. Page records every
 * requested path and calls the replaceable onRequest hook, which lets a test act in the middle of
 * a run. Dispose disposes each window's browser, closes the listener and deletes the temp
 * directory.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using LRCJQ;
using Newtonsoft.Json;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>
    /// WebWindow runs a task in Chromium (the browser tests' one browser) on list pages served from
    /// 127.0.0.1.
    /// </summary>
    [Collection("browser")]
    public class WebWindowTests : IDisposable
    {
        readonly HttpListener listener;
        readonly string root;
        /// <summary>
        /// Page runs on listener threads while a test reads this list, so every access takes a lock
        /// on it.
        /// </summary>
        readonly List<string> requested = new List<string>();
        readonly List<WebWindow> windows = new List<WebWindow>();
        readonly string dir = Directory.CreateTempSubdirectory("webwindow").FullName;
        /// <summary>
        /// The default does nothing; a test assigns its own hook before starting a run.
        /// </summary>
        Action<string> onRequest = _ => { };

        public WebWindowTests(BrowserFixture browser)
        {
            listener = LoginTests.Serve(Page, out root);
        }

        /// <summary>
        /// /listN.html: a list of two rows, "N-1" and "N-2", each with a link; /cookie sets an HttpOnly
        /// cookie; /file.bin answers with the Cookie header it was sent.
        /// </summary>
        string Page(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            lock (requested) requested.Add(path);
            onRequest(path);
            string body = "<html><body>ok</body></html>";
            if (path.StartsWith("/list"))
            {
                // The range drops the five characters of "/list" and of ".html", so "/list12.html"
                // gives "12".
                string n = path[5..^5];
                body = $"<html><body><ul><li><b>{n}-1</b> <a href='/d/{n}-1'>more</a></li><li><b>{n}-2</b> <a href='/d/{n}-2'>more</a></li></ul></body></html>";
            }
            else if (path == "/cookie")
                ctx.Response.Headers.Add("Set-Cookie", "sid=abc; Path=/; HttpOnly");
            else if (path == "/file.bin")
                body = ctx.Request.Headers["Cookie"] + "";
            return body;
        }

        public void Dispose()
        {
            foreach (var w in windows) w.webBrowser1.Dispose();
            listener.Close();
            Directory.Delete(dir, true);
        }

        static async Task Until(Func<bool> done, int seconds = 90)
        {
            // The deadline is computed once, the condition is polled every 100 ms, and the
            // assertion fails once the deadline has passed.
            for (var end = DateTime.Now.AddSeconds(seconds); !done(); await Task.Delay(100))
                Assert.True(DateTime.Now < end, "timed out");
        }

        /// <summary>A private field or property of the window (its isInit and isRun flags).</summary>
        internal static T Get<T>(WebWindow w, string name)
        {
            var f = typeof(WebWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            // A field is looked up first, and a non-public property of that name is used when no
            // field exists.
            return (T)(f != null ? f.GetValue(w) : typeof(WebWindow).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w));
        }

        /// <summary>
        /// A task over the given start URLs: rows at //ul/li, "title" from b and "link" from a's href.
        /// </summary>
        WebWindow TaskWindow(string startUrls)
        {
            var task = new TaskModel
            {
                TaskName = "列表",
                StartUrls = startUrls,
                Pages = new List<TaskModel.Page>
                {
                    new TaskModel.Page
                    {
                        RowXPath = "//ul/li",
                        Fields = new CPF.Collection<TaskModel.FieldModel>
                        {
                            new TaskModel.FieldModel { Name = "title", XPath = "b" },
                            new TaskModel.FieldModel { Name = "link", XPath = "a", Attribute = "href" },
                        },
                    },
                },
            };
            string path = Path.Combine(dir, "task.json");
            File.WriteAllText(path, JsonConvert.SerializeObject(task));
            // The Guid in "N" format is 32 hex digits with no dashes, so each window gets a
            // distinct name.
            var w = new WebWindow(path, "webwindow_" + Guid.NewGuid().ToString("N"));
            windows.Add(w);
            return w;
        }

        List<string> Rows(WebWindow w)
            => w.sdal.GetDataTable("select title, link from [列表] order by id").Rows.Cast<System.Data.DataRow>().Select(r => r[0] + " " + r[1]).ToList();

        [Fact]
        public async Task StartRunCollectsTheRowsOfEveryStartUrl()
        {
            // The range is expected to expand to list1.html and list2.html, giving two rows from
            // each page in that order.
            var w = TaskWindow("{startUrl}" + root + "list[1-2].html");
            await Until(() => Get<bool>(w, "isInit"));
            w.StartRun();
            await Until(() => !Get<bool>(w, "isRun"));
            Assert.Equal(new[] { "1-1 /d/1-1", "1-2 /d/1-2", "2-1 /d/2-1", "2-2 /d/2-2" }, Rows(w));
        }

        [Fact]
        public async Task StopRunStopsBeforeTheNextPage()
        {
            var w = TaskWindow("{startUrl}" + root + "list[1-4].html");
            // The stop is requested while list2 is being served, and that page's rows are still
            // expected to be stored.
            onRequest = p => { if (p == "/list2.html") w.StopRun(); };
            await Until(() => Get<bool>(w, "isInit"));
            w.StartRun();
            await Until(() => Rows(w).Count == 4);
            // The pause gives a run that failed to stop time to add rows or to request
            // /list3.html.
            await Task.Delay(2000);
            Assert.Equal(4, Rows(w).Count);
            lock (requested) Assert.DoesNotContain("/list3.html", requested);
        }

        [Fact]
        public void StartRunBeforeReadySaysSo()
        {
            var w = TaskWindow("{startUrl}" + root + "list1.html");
            // The window has not been given time to initialize, so StartRun is expected to report
            // that and leave isRun false.
            using var ui = CPF.UiSession.Begin();
            w.StartRun();
            Assert.Contains("程序未初始化完成", ui.TakeOutput());
            Assert.False(Get<bool>(w, "isRun"));
        }

        [Fact]
        public async Task TryLoadAndSaveFileSavesHttpFilesWithCookiesAndDataUris()
        {
            var w = new WebWindow("<p>page script</p>");
            windows.Add(w);
            await Until(() => Get<bool>(w, "isInit"));
            // Loading /cookie leaves an HttpOnly sid cookie in the browser, and /file.bin echoes
            // it back, which shows that the download sent the browser's cookies.
            await w.LoadURL(root + "cookie");
            var save = typeof(WebWindow).GetMethod("TryLoadAndSaveFile", BindingFlags.Instance | BindingFlags.NonPublic);

            Assert.True(await (Task<bool>)save.Invoke(w, new object[] { root + "file.bin", "f.bin", dir }));
            Assert.Equal("sid=abc", File.ReadAllText(Path.Combine(dir, "f.bin")));

            // Two data URIs are joined into one string. The PNG is expected to be saved as img.jpg
            // and the text as img_1.txt.
            string uris = "data:image/png;base64," + Convert.ToBase64String(new byte[] { 1, 2 }) + "data:text/plain;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes("hi"));
            Assert.True(await (Task<bool>)save.Invoke(w, new object[] { uris, "img", dir }));
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Path.Combine(dir, "img.jpg")));
            Assert.Equal("hi", File.ReadAllText(Path.Combine(dir, "img_1.txt")));
        }
    }
}
