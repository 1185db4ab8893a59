/*
 * A CEF lifespan handler that stops pages from opening popup windows; WebBrowserEx installs it and
 * passes itself as the argument.
 */
using System;
using CPF;
using CPF.Cef;
using Console = System.Console;
using static System.Net.Mime.MediaTypeNames;
using CPF.Utilities;

namespace LRCJQ
{
    public class MyCpfCefLifeSpanHandler : CpfCefLifeSpanHandler
    {
        WebBrowserEx browser;
        public MyCpfCefLifeSpanHandler(WebBrowserEx webBrowserEx)
        {
            browser = webBrowserEx;
        }
        protected override bool OnBeforePopup(CefBrowser browser, CefFrame frame, string targetUrl, string targetFrameName, CefWindowOpenDisposition targetDisposition, bool userGesture, CefPopupFeatures popupFeatures, CefWindowInfo windowInfo, ref CefClient client, CefBrowserSettings settings, ref CefDictionaryValue extraInfo, ref bool noJavascriptAccess)
        {
          
            // Returning true tells CEF to cancel the popup, so a new-window request for targetUrl
            // opens nothing.
            return true;
        }
    }
}
