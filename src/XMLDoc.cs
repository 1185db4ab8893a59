using CPF.Cef;
using System.Xml;

namespace LRCJQ
{
    /// <summary>
    /// A frame's document as XML, queried by XPath: the page serializes its live DOM, which is
    /// loaded into an XmlDocument without the XHTML namespace so that plain XPaths match.
    /// </summary>
    public class XMLDoc
    {
        static XmlDocument Load(CefFrame frame)
        {
            var doc = new XmlDocument();
            doc.LoadXml(frame.ExecuteJavaScriptAsync("new XMLSerializer().serializeToString(document.documentElement)").Result.ToString().Replace(" xmlns=\"http://www.w3.org/1999/xhtml\"", ""));
            return doc;
        }

        /// <summary>"true" when the XPath finds an element in the frame, else "false".</summary>
        public static Task<object> PathIsExist(CefFrame frame, string xpath) => Task.Run(() => (object)(PathNode(frame, xpath) != null ? "true" : "false"));

        public static XmlElement SelectSingleNode(WebBrowserEx wbe, string xpath, CefFrame frame) => PathNode(frame, xpath);

        public static XmlElement PathNode(CefFrame frame, string xpath) => Load(frame).SelectSingleNode(xpath) as XmlElement;

        public static XmlNodeList PathNodes(CefFrame frame, string xpath) => Load(frame).SelectNodes(xpath);

        public Task<XmlNodeList> SelectNodes(CefFrame frame, string xpath) => Task.Run(() => PathNodes(frame, xpath));
    }

    public static class CefFrameExtensions
    {
        /// <summary>The first element the XPath finds in the frame, or null.</summary>
        public static Task<XmlElement> ExistXpath(this CefFrame frame, string xpath) => Task.Run(() => XMLDoc.PathNode(frame, xpath));
    }
}
