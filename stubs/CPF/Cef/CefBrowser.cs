// Stand-in for CPF.Cef (CEF, which no registry serves): browser, frame and host, written from the
// calls in WebClass.cs and WebSocketService.cs. A CefBrowser is one Chromium page (PuppeteerSharp
// IPage), a CefFrame one of its frames. Scripts, mouse events and DevTools calls of one browser run
// in the order they were made, on the thread pool, so no caller's thread is needed to finish them.
using System.Text.Json;
using PuppeteerSharp;

namespace CPF.Cef
{
    public enum CefMouseButton { Left, Middle, Right }

    [Flags]
    public enum CefEventFlags { None = 0 }

    public partial class CefBrowser
    {
        internal readonly IPage page;
        readonly Dictionary<IFrame, CefFrame> frames = new Dictionary<IFrame, CefFrame>();
        Task last = Task.CompletedTask;

        internal CefBrowser(IPage page) { this.page = page; }

        public CefBrowserHost GetHost() => new CefBrowserHost(this);

        /// <summary>Queues work behind everything sent to this browser before it.</summary>
        internal Task<T> Run<T>(Func<Task<T>> work)
        {
            lock (frames)
            {
                var t = last.ContinueWith(_ => work(), TaskScheduler.Default).Unwrap();
                last = t;
                return t;
            }
        }

        internal CefFrame Frame(IFrame f)
        {
            lock (frames)
            {
                if (!frames.TryGetValue(f, out var frame))
                    frames[f] = frame = new CefFrame(this, f, frames.Count + 1);
                return frame;
            }
        }
    }

    public partial class CefFrame
    {
        readonly IFrame frame;
        internal readonly long id;

        internal CefFrame(CefBrowser browser, IFrame frame, long id) { Browser = browser; this.frame = frame; this.id = id; }

        public CefBrowser Browser { get; }

#pragma warning disable CS0618 // the name CDP reports when the frame navigates
        public string Name => frame.Name ?? "";
#pragma warning restore CS0618

        /// <summary>
        /// Runs the script in the frame and gives the value of its last expression: a boolean as
        /// "true"/"false", a whole number as int, a string as is, an object as JSON text, undefined or
        /// null as "". A script error throws.
        /// </summary>
        public Task<object> ExecuteJavaScriptAsync(string code)
            => Browser.Run(async () => ToResult(await frame.EvaluateExpressionAsync<JsonElement?>(code)));

        public void SetFocus(bool focus)
        {
            if (focus) ExecuteJavaScriptAsync("window.focus()").ContinueWith(t => t.Exception);
        }

        static object ToResult(JsonElement? value)
        {
            if (value is not JsonElement e) return "";
            switch (e.ValueKind)
            {
                case JsonValueKind.True: return "true";
                case JsonValueKind.False: return "false";
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt32(out var i) ? (object)i : e.GetDouble();
                case JsonValueKind.Null:
                case JsonValueKind.Undefined: return "";
                default: return e.GetRawText();
            }
        }
    }

    public partial class CefBrowserHost
    {
        readonly CefBrowser browser;

        internal CefBrowserHost(CefBrowser browser) { this.browser = browser; }

        /// <summary>No native window behind a headless page.</summary>
        public IntPtr WindowHandle => IntPtr.Zero;

        /// <summary>Presses (mouseUp false) or releases the button at (x, y) of the view, as CEF does.</summary>
        public void SendMouseClickEvent(int x, int y, CefMouseButton type, bool mouseUp, int clickCount, CefEventFlags modifiers)
            => Mouse(new { type = mouseUp ? "mouseReleased" : "mousePressed", x, y, button = type.ToString().ToLowerInvariant(), clickCount, buttons = mouseUp ? 0 : new[] { 1, 4, 2 }[(int)type] });

        public void SendMouseMoveEvent(int x, int y, bool mouseLeave, CefEventFlags modifiers)
            => Mouse(new { type = "mouseMoved", x, y });

        void Mouse(object args) => ExecuteDevToolsMethodAsync("Input.dispatchMouseEvent", args).ContinueWith(t => t.Exception);

        /// <summary>Calls a DevTools protocol method of this page and gives its result as JSON text.</summary>
        public Task<string> ExecuteDevToolsMethodAsync(string method, object parameters)
            => browser.Run(async () => (await browser.page.Client.SendAsync<JsonElement>(method, parameters)).GetRawText());
    }
}
