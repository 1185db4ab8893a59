/*
 * Runs the program's CEF browser wrapper, WebBrowserEx, against pages served by an HttpListener on
 * the loopback interface. BrowserFixture starts the listener and the CEF runtime once, and xUnit
 * hands that one fixture to every class marked with the "browser" collection. Each test loads a
 * path through Load, which waits for LoadAsync and returns the first frame, then evaluates
 * JavaScript in that frame and compares the string it returns. The proxy test uses a browser and a
 * raw TCP proxy of its own instead of the shared browser. Dispose tears everything down in reverse
 * order: the browser, then the runtime, then the listener.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using CPF.Cef;
using LRCJQ;
using Xunit;

/// <summary>One headless Chromium for all browser tests, pages served from 127.0.0.1.</summary>
public class BrowserFixture : IDisposable
{
    readonly HttpListener listener;
    public readonly string Url;
    /// <summary>
    /// MainModel is the command context here. The /save test expects a page's call to SaveWebData
    /// to raise the static MainModel.OnSaveWebData event.
    /// </summary>
    public readonly WebBrowserEx Browser = new WebBrowserEx { CommandContext = new MainModel() };
    /// <summary>
    /// Keyed by URL path. On /page, the iframe loading /inner is why the page has two frames. The
    /// button counts its clicks in data-n, and the script records each mousedown as isTrusted
    /// followed by the tag name in window.downs. On /long, the button sits between two 2000px
    /// spacers, so it starts off-screen.
    /// </summary>
    public readonly Dictionary<string, string> Pages = new Dictionary<string, string>
    {
        ["/page"] = "<html><head><title>P</title></head><body style='margin:0'>"
            + "<div id='box' style='position:absolute;left:10px;top:20px;width:40px;height:20px;background:#f00'></div>"
            + "<ul style='margin-top:60px'><li><a href='#1'>one</a></li><li><a href='#2'>two</a></li><li><a href='#3'>three</a></li></ul>"
            + "<input id='q'/><select><option value='a'>A</option><option value='b'>B</option></select>"
            + "<button onclick='this.dataset.n=(+this.dataset.n||0)+1' style='width:100px;height:30px'>next</button>"
            + "<iframe name='fr' src='/inner'></iframe>"
            + "<script>window.downs=[];document.addEventListener('mousedown',e=>downs.push(e.isTrusted+e.target.tagName))</script></body></html>",
        ["/long"] = "<!DOCTYPE html><html><body><div style='height:2000px'></div><button onclick='clicks.push(event.isTrusted)'>next</button><div style='height:2000px'></div><script>window.clicks=[]</script></body></html>",
        ["/inner"] = "<html><body><ol><li><b>x</b></li><li><b>y</b></li></ol></body></html>",
        ["/save"] = "<html><body><script>SaveWebData('saved text')</script></body></html>",
    };

    public BrowserFixture()
    {
        // Serve maps each request to a response body, and paths not in Pages get a body that
        // echoes the path. The trailing slash is trimmed from root so that paths such as "/page"
        // can be appended directly.
        listener = LRCJQ.Tests.LoginTests.Serve(c => Pages.GetValueOrDefault(c.Request.Url.AbsolutePath, "<html><body>" + c.Request.Url.AbsolutePath + "</body></html>"), out string root);
        Url = root.TrimEnd('/');
        // Each run gets a new temporary directory as its CEF cache, so no cache or cookies carry
        // over from earlier runs.
        CefRuntime.Initialize(new CpfCefMainArgs(new string[0]), new CefSettings { CachePath = Directory.CreateTempSubdirectory().FullName }, new CpfCefApp(), IntPtr.Zero);
    }

    /// <summary>Loads the page in the shared browser and gives its main frame.</summary>
    public async Task<CefFrame> Load(string path)
    {
        // The 60-second cap makes WaitAsync throw a TimeoutException if the page never finishes
        // loading, so the test fails instead of hanging.
        await Browser.LoadAsync(Url + path).WaitAsync(TimeSpan.FromSeconds(60));
        // The first frame identifier is taken as the page's main frame.
        return Browser.GetFrame(Browser.GetFrameIdentifiers()[0]);
    }

    public void Dispose()
    {
        Browser.Dispose();
        CefRuntime.Shutdown();
        listener.Stop();
    }
}

[CollectionDefinition("browser")]
public class BrowserCollection : ICollectionFixture<BrowserFixture> { }

[Collection("browser")]
public class BrowserTests
{
    readonly BrowserFixture fx;

    public BrowserTests(BrowserFixture fx) { this.fx = fx; }

    [Fact]
    public async Task LoadAsync_ReturnsWhenThePageHasLoaded()
    {
        var frame = await fx.Load("/page");
        Assert.Equal("P|complete", await frame.ExecuteJavaScriptAsync("document.title + '|' + document.readyState"));
        // The two frames are the main page and the iframe named fr.
        Assert.Equal(2, fx.Browser.GetFrameCount());
    }

    [Fact]
    public async Task PopUpsAreClosed()
    {
        var frame = await fx.Load("/page");
        await frame.ExecuteJavaScriptAsync("window.w = window.open('/inner'); 0");
        // Polls w.closed every 100 ms up to 100 times, about 10 s. ExecuteJavaScriptAsync returns
        // JavaScript booleans as the strings "true" and "false".
        for (var i = 0; i < 100 && await frame.ExecuteJavaScriptAsync("w.closed") is "false"; i++) await Task.Delay(100);
        Assert.Equal("true", await frame.ExecuteJavaScriptAsync("w.closed"));
    }

    [Fact]
    public async Task SetCefProxy_SendsTheNextLoadsThroughTheProxy_CloseCefProxy_GoesDirect()
    {
        // A proxy on 127.0.0.1 that asks for user u, password p and answers with the request target.
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        var address = "127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port;
        // The exact header value the proxy accepts: Basic authentication with the Base64 of "u:p".
        var auth = "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("u:p"));
        _ = Task.Run(async () =>
        {
            while (true)
            {
                // Each connection serves one request; the Connection: close header tells the
                // browser to open a new connection for the next one.
                using var c = await proxy.AcceptTcpClientAsync();
                var s = c.GetStream();
                var head = "";
                var buf = new byte[8192];
                while (!head.Contains("\r\n\r\n")) head += Encoding.ASCII.GetString(buf, 0, await s.ReadAsync(buf));
                var target = head.Split(' ')[1];
                var body = "<html><body>" + target + "</body></html>";
                // Only proxied requests that lack the credential get a 407 challenge, so the
                // browser must answer it with u and p. The 200 body echoes the target, which is
                // what the test asserts on.
                await s.WriteAsync(Encoding.ASCII.GetBytes(target.StartsWith("http://") && !head.Contains(auth)
                    ? "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"t\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                    : "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
            }
        });
        var wb = new WebBrowserEx();
        try
        {
            wb.SetCefProxy(address, "u", "p");
            // The name never resolves: only the proxy can answer it.
            await wb.LoadAsync("http://proxied.invalid/x").WaitAsync(TimeSpan.FromSeconds(60));
            var frame = wb.GetFrame(wb.GetFrameIdentifiers()[0]);
            Assert.Equal("http://proxied.invalid/x", await frame.ExecuteJavaScriptAsync("document.body.innerText"));

            // With the proxy closed, the browser loads the proxy's own address directly. The
            // request line then carries only "/y", which shows the load did not go through a
            // proxy.
            wb.CloseCefProxy();
            await wb.LoadAsync("http://" + address + "/y").WaitAsync(TimeSpan.FromSeconds(60));
            frame = wb.GetFrame(wb.GetFrameIdentifiers()[0]);
            Assert.Equal("/y", await frame.ExecuteJavaScriptAsync("document.body.innerText"));
        }
        finally
        {
            wb.Dispose();
            proxy.Stop();
        }
    }

    [Fact]
    public async Task PageScript_CallsMainModelSaveWebData()
    {
        var saved = new TaskCompletionSource<string>();
        // TrySetResult ignores any call after the first instead of throwing.
        Action<string> handler = s => saved.TrySetResult(s);
        MainModel.OnSaveWebData += handler;
        try
        {
            await fx.Load("/save");
            Assert.Equal("saved text", await saved.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        }
        finally
        {
            // The event is static and outlives the test, so the handler must be removed.
            MainModel.OnSaveWebData -= handler;
        }
    }
}
