/*
 * Lets callers load a page, await its completion, and turn a proxy on or off. OnCreateWebBrowser
 * installs a popup-blocking lifespan handler and the load handler whose isComplete flag Wait
 * polls, and LoadAsync runs Init and then Wait.
 */
using System;
using System.Threading.Tasks;
using CPF;
using CPF.Cef;
using CPF.Design;
namespace LRCJQ
{
    public class WebBrowserEx : WebBrowser
    {
        MyCpfCefLoadHandler cefLoadHandler;
        public static string XpathFrameName;
        /// <summary>
        /// Each call makes a new load handler and stores it in cefLoadHandler, so Wait polls the
        /// handler from the most recent call.
        /// </summary>
        protected override CpfCefClient OnCreateWebBrowser(CefBrowserSettings settings)
        {
            var client = new CpfCefClient(settings.url, settings);
           
            cefLoadHandler = new MyCpfCefLoadHandler();
            client.lifeSpanHandler = new MyCpfCefLifeSpanHandler(this);
            client.loadHandler = cefLoadHandler;
            return client;
        }
    
        /// <summary>
        /// With a null address the existing settings are kept; otherwise they are rebuilt for the
        /// new address before Init, and the task ends only once the load handler reports
        /// completion.
        /// </summary>
        public async Task LoadAsync(string address = null)
        {
            if (address!=null)
            {
                settings = CpfCef.CreateBrowserSettings(address, this, null);
            }
            Init();
            await Wait();
        }
        /// <summary>
        /// Polls every 100 ms with no time limit until webBrowser is set.
        /// </summary>
        public async Task WaitInitializationed()
        {
            while (this.webBrowser==null)
            {
                await Task.Delay(100);
            }
            return;
        }


        /// <summary>
        /// Needs OnCreateWebBrowser to have run first, because cefLoadHandler is null until then;
        /// it loops every 500 ms with no time limit.
        /// </summary>
        public async Task Wait()
        {
            while (!cefLoadHandler.isComplete)
            {
                await Task.Delay(500);
            }
            return;
       }



        public void SetCefProxy(string address,string username="",string password="")
        {
            // Recreating the client here also replaces cefLoadHandler, which resets the flag that
            // Wait polls.
            OnCreateWebBrowser(new CefBrowserSettings("about:blank",this));
            RequestContextSettings settings = new()
            {
                javascript = true,
                cache_path = System.AppContext.BaseDirectory + "/proxy_cache/",
            };
            this.requestContext = new CefRequestContext(settings);
            requestContext.ClearHttpAuthCredentials();
            requestContext.SetProxyOverride(address,"");
            requestContext.SetPreference("http_proxy.user", username);
            requestContext.SetPreference("http_proxy.password", password);
            requestContext.SetPreference("enable_do_not_track", true);
            requestContext.SetPreference("enable_do_not_track", true);
            requestContext.SetPreference("enable_referrers", false);
        }
        public void CloseCefProxy()
        {
            OnCreateWebBrowser(new CefBrowserSettings("about:blank", this));
            RequestContextSettings settings = new()
            {
                javascript = true,
                cache_path = System.AppContext.BaseDirectory + "/proxy_cache/",
                
            };
            this.requestContext = new CefRequestContext(settings);
            requestContext.SetProxyOverride("","");
            requestContext.ClearHttpAuthCredentials();
         

            requestContext.SetPreference("enable_do_not_track", false);
            requestContext.SetPreference("enable_referrers", true);
        }
        
    }
}
