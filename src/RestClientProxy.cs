using System.Net;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace LRCJQ
{
    /// <summary>
    /// The proxy of the task whose run is going on (it flows with the run's awaits), for the files
    /// the run downloads.
    /// </summary>
    public static class RestClientProxy
    {
        internal static readonly AsyncLocal<TaskModel.BrowserSettingModel> Setting = new AsyncLocal<TaskModel.BrowserSettingModel>();

        /// <summary>
        /// The client itself when the task has no proxy; else one with its cookies that goes through
        /// the task's ProxyIP, with ProxyUser and ProxyPass when given.
        /// </summary>
        public static RestClient SetRestClientProxy(this RestClient client)
        {
            var setting = Setting.Value;
            if (setting?.IsProxy != true) return client;
            var proxy = new WebProxy(setting.ProxyIP) { Credentials = string.IsNullOrEmpty(setting.ProxyUser) ? null : new NetworkCredential(setting.ProxyUser, setting.ProxyPass) };
            return new RestClient(new RestClientOptions { CookieContainer = client.Options.CookieContainer, Proxy = proxy });
        }

        /// <summary>
        /// Every cookie the browser holds (HttpOnly ones too), each with its domain and path, ready
        /// for a CookieContainer.
        /// </summary>
        public static CookieCollection GetAllCookie(this WebBrowserEx browser)
        {
            var host = browser.GetFrame(browser.GetFrameIdentifiers()[0]).Browser.GetHost();
            var cookies = new CookieCollection();
            foreach (var c in JObject.Parse(host.ExecuteDevToolsMethodAsync("Network.getAllCookies", new { }).Result)["cookies"])
            {
                cookies.Add(new Cookie((string)c["name"], (string)c["value"], (string)c["path"], (string)c["domain"]));
            }
            return cookies;
        }
    }
}
