using CPF.Cef;
using Newtonsoft.Json.Linq;

namespace LRCJQ
{
    /// <summary>
    /// Calls to the browser's DevTools protocol.
    /// </summary>
    public class WebSocketService
    {
        /// <summary>PNG of the page region at (x, y), width by height, in page coordinates.</summary>
        public static async Task<byte[]> GetBitmap(double x, double y, IntPtr hwnd, double width, double height, CefFrame frame, int scale)
        {
            var json = await frame.Browser.GetHost().ExecuteDevToolsMethodAsync("Page.captureScreenshot", new { format = "png", clip = new { x, y, width, height, scale }, captureBeyondViewport = true });
            return Convert.FromBase64String(JObject.Parse(json)["data"].ToString());
        }
    }
}
