// Stand-in for CPF.Cef (CEF, which no registry serves): CPF's WebBrowser control with its client,
// handlers, settings and request context, written from the calls in WebBrowserEx.cs,
// MyCpfCefLifeSpanHandler.cs, MyCpfCefLoadHandler.cs, WebClass.cs, MainModel.cs and ValidConfig.cs.
// Each control has one Chromium page (PuppeteerSharp) in the process's one browser; a request context
// with a proxy gets a browser context of its own, used from the next load on.
using System.Reflection;
using System.Text.Json;
using CPF.Controls;
using PuppeteerSharp;

namespace CPF.Cef
{
    /// <summary>Marks a method of the browser's CommandContext that page script can call by its name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class JSFunctionAttribute : Attribute
    {
    }

    public partial class WebBrowser : Control
    {
        protected CefBrowserSettings settings;
        /// <summary>Null until the page exists.</summary>
        protected CefBrowser webBrowser;
        CpfCefClient client;
        CefRequestContext pageContext;
        IBrowserContext context;

        /// <summary>Used by the pages made from the next load on.</summary>
        public CefRequestContext requestContext { get; set; }

        public bool UseScale { get; set; }

        protected virtual CpfCefClient OnCreateWebBrowser(CefBrowserSettings settings) => new CpfCefClient(settings.url, settings);

        /// <summary>
        /// Makes a new client from the settings and loads settings.url in the background; the client's
        /// load handler hears when loading starts and stops.
        /// </summary>
        public void Init()
        {
            var s = settings ?? new CefBrowserSettings("about:blank", this);
            var c = client = OnCreateWebBrowser(s);
            c.loadHandler?.LoadingStateChange(webBrowser, true);
            Task.Run(async () =>
            {
                try
                {
                    if (webBrowser == null || pageContext != requestContext) await CreatePageAsync();
                    await webBrowser.page.GoToAsync(s.url);
                }
                catch (Exception e) { Console.Error.WriteLine("WebBrowser: " + e.Message); }
                finally { c.loadHandler?.LoadingStateChange(webBrowser, false); }
            });
        }

        async Task CreatePageAsync()
        {
            var browser = await CefRuntime.Browser;
            var (oldPage, oldContext, rc) = (webBrowser?.page, context, requestContext);
            pageContext = rc;
            context = rc == null ? null : await browser.CreateBrowserContextAsync(new BrowserContextOptions { ProxyServer = rc.proxy, ProxyBypassList = rc.bypass });
            var page = await (context == null ? browser.NewPageAsync() : context.NewPageAsync());
            if (rc?.Preference("http_proxy.user") is string user && user != "")
                await page.AuthenticateAsync(new Credentials { Username = user, Password = rc.Preference("http_proxy.password") as string });
            if (rc?.Preference("enable_do_not_track") is true)
                await page.SetExtraHttpHeadersAsync(new Dictionary<string, string> { ["DNT"] = "1" });
            var cb = new CefBrowser(page);
            page.Request += (_, e) =>
            {
                if (e.Request.IsNavigationRequest && e.Request.Frame == page.MainFrame) client.loadHandler?.LoadingStateChange(cb, true);
            };
            page.Load += (_, _) => client.loadHandler?.LoadingStateChange(cb, false);
            IPage lastPopup = null; // PuppeteerSharp may report one pop-up twice
            page.Popup += (_, e) =>
            {
                if (e.PopupPage == lastPopup) return;
                lastPopup = e.PopupPage;
                if (client.lifeSpanHandler?.BeforePopup(cb, cb.Frame(page.MainFrame), e.PopupPage.Url) == true) e.PopupPage.CloseAsync();
            };
            var target = CommandContext;
            foreach (var m in target?.GetType().GetMethods().Where(m => m.IsDefined(typeof(JSFunctionAttribute))) ?? [])
            {
                var ps = m.GetParameters();
                await page.ExposeFunctionAsync(m.Name, (JsonElement a) => m.Invoke(target, ps.Length == 0 ? null : new[] { a.Deserialize(ps[0].ParameterType) }));
            }
            webBrowser = cb;
            if (oldPage != null) await oldPage.CloseAsync();
            if (oldContext != null) await oldContext.CloseAsync();
        }

        public int GetFrameCount() => webBrowser?.page.Frames.Length ?? 0;

        public long[] GetFrameIdentifiers() => webBrowser?.page.Frames.Select(f => webBrowser.Frame(f).id).ToArray() ?? [];

        public CefFrame GetFrame(long identifier) => webBrowser?.page.Frames.Select(webBrowser.Frame).FirstOrDefault(f => f.id == identifier);

        public void Dispose()
        {
            webBrowser?.page.CloseAsync().Wait(TimeSpan.FromSeconds(10));
            context?.CloseAsync().Wait(TimeSpan.FromSeconds(10));
            webBrowser = null;
        }
    }

    public static partial class CpfCef
    {
        public static CefBrowserSettings CreateBrowserSettings(string url, WebBrowser owner, object extra) => new CefBrowserSettings(url, owner);
    }

    public partial class CefBrowserSettings
    {
        public string url;

        public CefBrowserSettings(string url, WebBrowser owner) { this.url = url; }
    }

    public partial class CefClient
    {
    }

    public partial class CpfCefClient : CefClient
    {
        public CpfCefLifeSpanHandler lifeSpanHandler;
        public CpfCefLoadHandler loadHandler;

        public CpfCefClient(string url, CefBrowserSettings settings) { }
    }

    public partial class CpfCefLoadHandler
    {
        /// <summary>Called with isLoading true as a page starts loading and false when it has loaded.</summary>
        protected virtual void OnLoadingStateChange(CefBrowser browser, bool isLoading, bool canGoBack, bool canGoForward) { }

        internal void LoadingStateChange(CefBrowser browser, bool isLoading) => OnLoadingStateChange(browser, isLoading, false, false);
    }

    public enum CefWindowOpenDisposition { NewPopup }

    public partial class CefPopupFeatures { }

    public partial class CefWindowInfo { }

    public partial class CefDictionaryValue { }

    public partial class CpfCefLifeSpanHandler
    {
        /// <summary>Called when page script opens a window; true closes the pop-up.</summary>
        protected virtual bool OnBeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName, CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo, ref CefClient client, CefBrowserSettings settings, ref CefDictionaryValue extraInfo, ref bool noJavascriptAccess) => false;

        internal bool BeforePopup(CefBrowser browser, CefFrame frame, string targetUrl)
        {
            CefClient client = null;
            CefDictionaryValue extraInfo = null;
            bool noJavascriptAccess = false;
            return OnBeforePopup(browser, frame, targetUrl, "", CefWindowOpenDisposition.NewPopup, true, new CefPopupFeatures(), new CefWindowInfo(), ref client, new CefBrowserSettings(targetUrl, null), ref extraInfo, ref noJavascriptAccess);
        }
    }

    public partial class RequestContextSettings
    {
        public bool javascript;
        public string cache_path;
    }

    /// <summary>Proxy and preferences for the pages made after it is set on a WebBrowser.</summary>
    public partial class CefRequestContext
    {
        internal string proxy;
        internal string[] bypass;
        readonly Dictionary<string, object> preferences = new Dictionary<string, object>();

        public CefRequestContext(RequestContextSettings settings) { }

        /// <summary>An empty proxy means a direct connection.</summary>
        public void SetProxyOverride(string proxy, string bypassList)
        {
            this.proxy = proxy == "" ? null : proxy;
            bypass = bypassList == "" ? null : bypassList.Split(';', ',');
        }

        public void SetPreference(string name, string value) => preferences[name] = value;

        public void SetPreference(string name, bool value) => preferences[name] = value;

        public void ClearHttpAuthCredentials()
        {
            preferences.Remove("http_proxy.user");
            preferences.Remove("http_proxy.password");
        }

        internal object Preference(string name) => preferences.GetValueOrDefault(name);
    }

    /// <summary>Receives a string that CEF hands over, such as a frame's source.</summary>
    public abstract partial class CefStringVisitor
    {
        protected abstract void Visit(string value);
    }
}
