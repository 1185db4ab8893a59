// Stand-in for CPF.Cef (CEF, which no registry serves): a WebBrowser's DevTools, for TaskForm.DevTools.
// A headless page has no DevTools window of its own: showing them prints the address at which Chromium serves
// the page's DevTools (a page's main frame id is its target id; open the address in a desktop Chromium);
// closing them says so.
namespace CPF.Cef
{
    public partial class WebBrowser
    {
        public bool IsDevToolsOpen { get; private set; }

        public void ShowDevTools()
        {
            if (webBrowser == null) return;
            IsDevToolsOpen = true;
            var endpoint = new Uri(CefRuntime.Browser.Result.WebSocketEndpoint);
            UiSession.Current.Print($"DevTools: devtools://devtools/bundled/inspector.html?ws={endpoint.Authority}/devtools/page/{webBrowser.page.MainFrame.Id}");
        }

        public void CloseDevTools()
        {
            if (!IsDevToolsOpen) return;
            IsDevToolsOpen = false;
            UiSession.Current.Print("DevTools closed");
        }
    }
}
