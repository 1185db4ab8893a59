/*
 * Drives pages in a CEF browser through injected JavaScript built around XPath strings: it checks,
 * clicks, fills and highlights elements, reads their position, size and markup, and captures
 * element images. Most methods splice the XPath into a document.evaluate call, run it with
 * ExecuteJavaScriptAsync on a CefFrame and turn the result into a bool, a string or a JSON-decoded
 * Element_GetElementByXPath. GetElementByXPath(frame, xpath) is the shared lookup: the mouse-click
 * methods and GetImgByteForCef rely on its page coordinates. GetXPathByXPath and GetFrameElement
 * walk the browser's frames to find one where an XPath matches, using XMLDoc for the XML-side
 * lookups. Two helpers parse Base64 text or raw bytes into CPF images.
 */
using CPF.Cef;
using CPF.Drawing;
using CPF.Shapes;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;

namespace LRCJQ
{
    /// <summary>
    /// Holds only static methods and no fields; each call works on the frame or browser it is
    /// given.
    /// </summary>
    public class WebClass
    {
        //判断元素是否存在
        public static async Task<bool> ElementExist(CefFrame frame, string xpath)
        {
            // An empty XPath counts as absent, and no script is run.
            if (xpath == "")
            {
                return false;
            }
            // The XPath is spliced between single quotes, so it must not contain a single quote
            // itself. Only a result whose string form is exactly "true" counts as present.
            var result = await frame.ExecuteJavaScriptAsync("document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue!=null;");
            if (result.ToString() == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clicks through the DOM click() method, so no scrolling or screen coordinates are
        /// involved. The empty-XPath message refers to a next-page button, as in the other click
        /// helpers.
        /// </summary>
        public static async Task<bool> ClickElement(CefFrame frame, string xpath)
        {
            if (xpath == "")
            {
                MessageShow.Show("当前页没有‘下一页’按钮");
                return false;
            }
            try
            {
                // The script result is not inspected: true is returned once the call completes
                // without throwing.
                var result = await frame.ExecuteJavaScriptAsync("document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.click();");
                MessageShow.Show("点击完成");
                return true;
            }
            catch
            {
                MessageShow.Show("‘下一页’按钮点击失败");
                return false;
            }
        }

        /// <summary>
        /// Sets an element's value property. When inputtype is "id" the argument is treated as an
        /// XPath; any other inputtype treats it as a CSS selector for querySelector, placed inside
        /// double quotes. JavaScriptStringEncode with quotes added turns the value into a quoted
        /// script literal; for example, He said "hi" becomes "He said \"hi\"". Only the assignment
        /// happens, and no input or change event is raised.
        /// </summary>
        public static async Task<bool> ElementWrite(CefFrame frame, string xpath, string value, string inputtype)
        {
            try
            {
                if (inputtype == "id")
                {
                    var result = await frame.ExecuteJavaScriptAsync("\r\ndocument.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.value=" + System.Web.HttpUtility.JavaScriptStringEncode(value, true) + ";\r\n");
                }
                else
                {
                    var result = await frame.ExecuteJavaScriptAsync("document.querySelector(\"" + xpath + "\").value=" + System.Web.HttpUtility.JavaScriptStringEncode(value, true) + ";");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Works like the XPath branch of ElementWrite. On a select element, setting value picks
        /// the option whose value matches.
        /// </summary>
        public static async Task<bool> ElementSelect(CefFrame frame, string xpath, string value)
        {
            try
            {

                var result = await frame.ExecuteJavaScriptAsync("document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.value=" + System.Web.HttpUtility.JavaScriptStringEncode(value, true) + ";");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns an XPath that ends in /text() into one that selects every attribute of the matched
        /// element. It returns "" for null or empty input, or when no /text() step is found.
        /// </summary>
        private static string TextXPathToAttributeXPath(string xpath)

        {
            if (!string.IsNullOrEmpty(xpath))
            {
                // Worked example: //div[@id='a']/span/text() gives group 1 = //div[@id='a' and
                // group 2 = ]/span, so the result is //div[@id='a']/span/@*. Without a bracket,
                // //p/text() gives group 1 = //p and an empty group 2, so the result is //p/@*.
                Match match = Regex.Match(xpath, @"(//.+?)(\]/.+?)?/text\(\)");
                if (match.Success)
                {
                    string path = match.Groups[1].Value;
                    // Groups.Count is always 3 for this pattern, so rest is group 2, which is
                    // empty when that optional part did not match.
                    string rest = match.Groups[match.Groups.Count - 1].Value;
                    string attribute = "";
                    if (!string.IsNullOrEmpty(path))
                    {
                        // A successful match puts at least "//" and one more character in group 1,
                        // so this branch always runs and /@* is always appended.
                        attribute = "/@*";
                    }
                    if (string.IsNullOrEmpty(rest))
                    {
                        return (path + attribute);
                    }
                    return (path + rest + attribute);
                }
            }
            return "";
        }

        /// <summary>
        /// Scrolls the element into view and clicks it once with a real left mouse click at its
        /// centre.
        /// </summary>
        public static async Task<bool> MouseClickElement(CefFrame frame, string xpath)
        {
            if (xpath == "")
            {
                MessageShow.Show("当前页没有‘下一页’按钮");
                return false;
            }

            try
            {
                // Mouse events take view coordinates: the element's page coordinates less the scroll.
                var result = await frame.ExecuteJavaScriptAsync("document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.scrollIntoView(); JSON.stringify({'x' : document.documentElement.scrollLeft, 'y' : document.documentElement.scrollTop});");
                // The scroll JSON has only x and y, decoded into the same element type. The lookup
                // below reads the position after scrollIntoView has already moved the page.
                Element_GetElementByXPath scroll = JsonHelper.Decode<Element_GetElementByXPath>(result.ToString());
                // GetElementByXPath returns page coordinates (view position plus scroll), so
                // subtracting the scroll gives the view position back. Example: an element at page
                // (100, 1500), 200x40, with scroll (0, 1300), is clicked at (100 + 100, 200 + 20)
                // = (200, 220). A null element or a failed decode ends in the catch.
                Element_GetElementByXPath element = await WebClass.GetElementByXPath(frame, xpath);
                //执行鼠标点击元素中间位置操作
                frame.Browser.GetHost().SendMouseClickEvent((int)(element.x - scroll.x + (element.width / 2)), (int)(element.y - scroll.y + element.height / 2), CefMouseButton.Left, false, 1, CefEventFlags.None);
                // The press (mouseUp false) above and this release (mouseUp true), at the same
                // point with click count 1, make one left click. The half sizes are doubles before
                // the int cast, so the point is truncated, not rounded.
                frame.Browser.GetHost().SendMouseClickEvent((int)(element.x - scroll.x + (element.width / 2)), (int)(element.y - scroll.y + element.height / 2), CefMouseButton.Left, true, 1, CefEventFlags.None);
                MessageShow.Show("点击完成");
                return true;
            }
            catch
            {
                MessageShow.Show("‘下一页’按钮点击失败");
                return false;
            }


        }
        /// <summary>
        /// Picks one text or markup field of an element that has already been fetched. The name
        /// must match exactly ("text", "outerHTML", "innerHTML", "outerXML", "innerXML"); a null
        /// element or any other name gives "".
        /// </summary>
        public static string GetEleInfo(Element_GetElementByXPath ele, string infotype)
        {
            if (infotype == "text")
            {
                if (ele != null)
                    return ele.text;
                else return "";
            }
            else if (infotype == "outerHTML")
            {
                if (ele != null)
                    return ele.outerHTML;
                else return "";
            }
            else if (infotype == "innerHTML")
            {
                if (ele != null)
                    return ele.innerHTML;
                else return "";
            }
            else if (infotype == "outerXML")
            {
                if (ele != null)
                    return ele.outerXML;
                else return "";
            }
            else if (infotype == "innerXML")
            {
                if (ele != null)
                    return ele.innerXML;
                else return "";
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Reads an element's page position, size and five text fields in one script, then decodes
        /// the JSON into Element_GetElementByXPath. JSON.stringify leaves out any key whose value
        /// is undefined, so those fields get no value from the page.
        /// </summary>
        public static async Task<Element_GetElementByXPath> GetElementByXPath(CefFrame frame, string xpath)
        {
            try {
                // An empty XPath gives null before any script runs; GetImgByteForCef treats null
                // as "not found".
                if (xpath == "") return null;
                // The XPath is evaluated again for each value: six times after the test. x and y
                // add the document scroll to the viewport rectangle; for example, rect.top 200
                // with scrollTop 1300 gives y = 1500.
                var result = await frame.ExecuteJavaScriptAsync("if(document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null)!=null) {const rect = document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.getBoundingClientRect(); x = rect.left + document.documentElement.scrollLeft;  y = rect.top + document.documentElement.scrollTop;"
                    + "JSON.stringify({'x' : rect.left + document.documentElement.scrollLeft,"
                    + "'y' : rect.top + document.documentElement.scrollTop,"
                    + "'width' : rect.width,"
                    + "'height' : rect.height,"
                    + "'text' : document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.text,"
                    + "'innerHTML' : document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.innerHTML,"
                    + "'outerHTML' : document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.outerHTML,"
                    + "'innerXML' : document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.innerXML,"
                    + "'outerXML' : document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.outerXML});}");
                // An empty result, or any exception, including a decode failure, becomes null.
                if (result.ToString() == "")
                {
                    return null;
                }
                else
                {
                    return JsonHelper.Decode<Element_GetElementByXPath>(result.ToString());
                }
            }
            catch
            {
                return null ;
            }
      }
        /// <summary>
        /// Checks whether rowxpath + "/" + xpath matches in one of the browser's frames and returns
        /// that combined XPath, or "" when it cannot. The last step of xpath is split into
        /// attribute, predicate and step name; a non-empty attribute selects the lookup form below.
        /// Frames are tried in GetFrameIdentifiers order, and the first one that both passes
        /// PathIsExist and yields a child node for xpath under its row ends the search.
        /// </summary>
        public static async Task<string> GetXPathByXPath(WebBrowserEx wbe, string rowxpath, string xpath)
        {
            string step = xpath;
            // Worked example: td[2]/@href gives step @href and attribute href; td/a[3] gives step
            // a[3], predicate [3] and step name a. An xpath that ends in / leaves an empty step,
            // so the whole xpath is used as the step.
            step = step.Substring(step.LastIndexOf('/') + 1);
            if (step.Length == 0)
            {
                step = xpath;
            }
            string attribute = "";
            if (step.Contains("@"))
            {
                attribute = step.Substring(step.LastIndexOf('@') + 1);
            }
            string predicate = step.Contains("[") ? step.Substring(step.LastIndexOf('[')) : "";
            string stepName = step.Contains("[") ? step.Substring(0, step.LastIndexOf('[')) : step;
            int found = 0;
            CefFrame frame = null;
            // Identical row and field XPaths return "" at once, before any frame is touched.
            if (xpath == rowxpath)
            {
                return "";
            }

            //获取当前页面<iframe>
            if (wbe.GetFrameCount() > 0)
            {
                long[] frameIdentiferArray = wbe.GetFrameIdentifiers();
                foreach (long identifer in frameIdentiferArray)
                {
                    CefFrame candidate = wbe.GetFrame(identifer);
                    // found stays 0 until something is returned, so in practice every frame is
                    // tried.
                    if (found == 0 || candidate.Name == "")
                    {
                        frame = candidate;
                        candidate.SetFocus(true);
                        // PathIsExist checks the combined row/field path in the candidate frame;
                        // its result is compared with the string "false" below.
                        var result = XMLDoc.PathIsExist(candidate, rowxpath + "/" + xpath);
                        try
                        {
                            // A frame that does not answer within a second is passed over.
                            result = result.WaitAsync(new System.TimeSpan(0, 0, 0, 1));
                        }
                        catch
                        {

                        }
                        // Only a cancelled task stops the whole search here. A timed-out wait
                        // shows up at the await below, where the catch moves on to the next frame.
                        if (result.IsCanceled)
                        {
                            return "";
                        }
                        try
                        {
                            

                            if ((await result).ToString() == "false")
                            {
                                continue;
                            }

                            // The row node comes from XMLDoc as XML. If anything from here on
                            // throws, including a null row, the catch moves on to the next frame.
                            XmlElement rowElement = XMLDoc.SelectSingleNode(wbe, rowxpath + "", frame);

                            XmlElement element;
                            // With an attribute step, the XPath is used as given; otherwise it
                            // gets a ./ prefix so it is read relative to the row. If
                            // SelectSingleNode finds nothing, the first SelectNodes hit is used,
                            // and an empty result ends the search with "".
                            if (attribute != "")
                            {
                                element = (XmlElement)rowElement.SelectSingleNode(xpath);

                                if (element == null)
                                {
                                    System.Xml.XmlNodeList nodes = rowElement.SelectNodes(xpath);
                                    if (nodes.Count > 0 && element == null)
                                    {
                                        element = (XmlElement)nodes[0];
                                    }
                                    else
                                    {
                                        return "";
                                    }
                                }
                            }
                            else
                            {
                                element = (XmlElement)rowElement.SelectSingleNode("./" + xpath);

                                if (element == null)
                                {
                                    System.Xml.XmlNodeList nodes = rowElement.SelectNodes(xpath);
                                    if (nodes.Count > 0 && element == null)
                                    {
                                        element = (XmlElement)nodes[0];
                                    }
                                    else
                                    {
                                        return "";
                                    }
                                }
                            }
                            // Both branches return the same combined XPath; a named frame is given
                            // focus again first.
                            if (frame.Name == "")
                            {
                                found++;

                                return rowxpath + "/" + xpath;
                            }
                            else
                            {
                                frame.SetFocus(true);
                                found++;

                                return rowxpath + "/" + xpath;
                            }
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            frame.SetFocus(true);
            // Reached when no return happened inside the loop. An unnamed frame, or the one named
            // WebBrowserEx.XpathFrameName, is searched in XML: first the XPath as given, then with
            // ./ in front, then the first SelectNodes hit. If all three find nothing, "" is
            // returned.
            if (frame.Name == "" || frame.Name == WebBrowserEx.XpathFrameName)
            {
                XmlElement rowElement = XMLDoc.SelectSingleNode(wbe, rowxpath + "", frame);

                XmlElement element;
                element = (XmlElement)rowElement.SelectSingleNode(xpath);
                if (element == null)
                {
                    element = (XmlElement)rowElement.SelectSingleNode("./" + xpath);

                    if (element == null)
                    {
                        System.Xml.XmlNodeList nodes = rowElement.SelectNodes(xpath);
                        if (nodes.Count > 0 && element == null)
                        {
                            element = (XmlElement)nodes[0];
                        }
                        else
                        {
                            return "";
                        }
                    }
                }

                return rowxpath + "/" + xpath;
            }

            // Any other named frame falls back to a script that pushes the element's page x and y
            // onto query_resultx and passes the array to window.echoData. Here rowxpath and xpath
            // are joined with no slash between them.
            frame.SetFocus(true);
            // query_resultx and window.echoData must already exist in the page.
            string js = "const rect = document.evaluate(\"" + rowxpath + xpath + "\",document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue; x = rect.left + document.documentElement.scrollLeft;  y = rect.top + document.documentElement.scrollTop;"
                + "query_resultx.push({'x' : rect.left + document.documentElement.scrollLeft,"
                        + "'y' : rect.top + document.documentElement.scrollTop }); window.echoData({'status' : query_resultx});";
            // The string form of the script's value is returned; "" comes back when that value is
            // empty or the call throws.
            var jsResult = frame.ExecuteJavaScriptAsync(js);

            try
            {
                if (!string.IsNullOrEmpty((await jsResult).ToString()))
                {
                    return (await jsResult).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }


        }

        /// <summary>
        /// Removes the parent prefix and any leading slashes: parent //ul/li with child
        /// //ul/li/a/span gives a/span. The check is a plain string prefix test, so parent //ul/li
        /// also accepts child //ul/lix/a and gives x/a. A child that does not start with the parent
        /// throws ArgumentException.
        /// </summary>
        public static string GetRelativeXpath(string strParentXpath, string strChildXpath)
        {
            // 检查子XPath是否以父XPath开始
            if (strChildXpath.StartsWith(strParentXpath))
            {
                // 提取相对部分并移除起始位的斜杠
                return strChildXpath.Substring(strParentXpath.Length).TrimStart('/');
            }
            else
            {
                throw new System.ArgumentException("子XPath不是以父XPath开始");
            }
        }


        /// <summary>
        /// Uses only snapshot item 0, the first node matched by list_xpath, and returns the string
        /// form of whatever the querySelector expression evaluates to.
        /// </summary>
        public static async Task<string> GetElementByXPath(CefFrame frame, string list_xpath, string relative_xpath)
        {
            // relative_xpath must be a CSS selector, because it goes to querySelector.
            var result = await frame.ExecuteJavaScriptAsync("document.evaluate(\"" + list_xpath + "\",document,null,window.XPathResult.UNORDERED_NODE_SNAPSHOT_TYPE,null).snapshotItem(0).querySelector(\"" + relative_xpath + "\")");

            return result.ToString();
        }
        //左键点击元素中心位置
        public static async Task<bool> ClickByXPath(CefFrame frame, string xpath)
        {
            // Same empty-XPath guard and messages as the other click helpers.
            if (xpath == "")
            {
                MessageShow.Show("当前页没有‘下一页’按钮");
                return false;
            }
            try
            {
                // As in MouseClickElement: into view, then one mouse click in view coordinates.
                var result = await frame.ExecuteJavaScriptAsync("document.evaluate('" + xpath + "',document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.scrollIntoView(); JSON.stringify({'x' : document.documentElement.scrollLeft, 'y' : document.documentElement.scrollTop});");

                debug.PrintLine(result);
                Element_GetElementByXPath scroll = JsonHelper.Decode<Element_GetElementByXPath>(result.ToString());
                Element_GetElementByXPath element = await WebClass.GetElementByXPath(frame, xpath);

                //执行鼠标点击元素中间位置操作
                frame.Browser.GetHost().SendMouseMoveEvent((int)(element.x - scroll.x + element.width / 2), (int)(element.y - scroll.y + element.height / 2), false, CefEventFlags.None);
                // The press and release follow a mouse move to the same point, which
                // MouseClickElement does not send, so hover handlers see the pointer on the
                // element first.
                frame.Browser.GetHost().SendMouseClickEvent((int)(element.x - scroll.x + (element.width / 2)), (int)(element.y - scroll.y + element.height / 2), CefMouseButton.Left, false, 1, CefEventFlags.None);
                frame.Browser.GetHost().SendMouseClickEvent((int)(element.x - scroll.x + (element.width / 2)), (int)(element.y - scroll.y + element.height / 2), CefMouseButton.Left, true, 1, CefEventFlags.None);
                MessageShow.Show("点击完成");
                return true;
            }
            catch
            {
                MessageShow.Show("‘下一页’按钮点击失败");
                return false;
            }


        }

        /// <summary>
        /// Counts the XPath's matches with an ordered iterator. Then, for each 1-based index i, it
        /// fetches the XML node for that index through XMLDoc and reads the element's page position
        /// by script; each hit becomes an Element_WebLoadList whose text is the node's OuterXml.
        /// Because [i] is appended to the whole XPath, //ul/li[2] means the second li within each
        /// ul, not the second li overall.
        /// </summary>
        public static async Task<List<Element_WebLoadList>> GetElementList(CefFrame frame, string xpath)
        {
            //javascript先获取xpath路径下的元素数量

            var result = await frame.ExecuteJavaScriptAsync("var iterator = document.evaluate(\"" + xpath + "\",document,null,window.XPathResult.ORDERED_NODE_ITERATOR_TYPE,null);var thisNode = iterator.iterateNext();var num = 0; while (thisNode){num++;thisNode = iterator.iterateNext();} num;");
            List<Element_WebLoadList> 数据集 = new List<Element_WebLoadList>();
            // (int)result unboxes the script value, so it must come back as a boxed int. A count
            // of 0 skips the loop and returns an empty list.
            for (int 循环i = 1; 循环i <= (int)result; 循环i++)
            {
                XmlElement node = XMLDoc.PathNode(frame, "/" + xpath + "[" + 循环i + "]");
                // An index whose XML node is missing is skipped, so the list can be shorter than
                // the count.
                if (node !=null)
                {
                    try
                    {

                        // The script ends with the assignment to data, so the x/y object is the
                        // value that comes back. A failure to read the position or decode it drops
                        // that item without any message.
                        var position = await frame.ExecuteJavaScriptAsync("var rect = document.evaluate(\"" + xpath + "[" + 循环i + "]\",document,null,XPathResult.FIRST_ORDERED_NODE_TYPE,null).singleNodeValue.getBoundingClientRect();"

                        + "data = {'x' : rect.left + document.documentElement.scrollLeft,"
               + "'y' : rect.top + document.documentElement.scrollTop}");
                        Element_WebLoadList 返回 = JsonHelper.Decode<Element_WebLoadList>(position.ToString());
                        返回.text = node.OuterXml;
                        数据集.Add(返回);
                    }
                    catch
                    {

                    }

                }
            }

            return 数据集;

        }
        /// <summary>
        /// Shows the outer XML of each element node among XMLDoc's matches for xpath, one message
        /// each, and always returns "". Text and other non-element nodes are skipped.
        /// </summary>
        public static async Task<string> AutoCreateField(CefFrame frame, string xpath)
        {
            //获取区域列表
            XmlNodeList nodes = XMLDoc.PathNodes(frame, "" + xpath);

            //遍历节点并显示其内容
            foreach (XmlNode childNode in nodes)
            {
                if (childNode is XmlElement)
                {
                    MessageShow.Show(childNode.OuterXml);
                }
            }
            return "";
        }

        /// <summary>
        /// Adds the highlight-style class to every match, creating a single style element with a
        /// red 3px !important border on the first call; later calls reuse it and never remove
        /// earlier highlights. The XPath is placed inside double quotes. The call is not awaited,
        /// so the method returns without waiting for the script.
        /// </summary>
        public static void SetHighlightBorder(CefFrame frame, string xpath)
        {
            frame.ExecuteJavaScriptAsync("\r\n" +
     "// XPath 表达式\r\n" +
     "var xpath = \"" + xpath + "\";\r\n" +
     "\r\n" +
     "// 样式名称和边框样式\r\n" +
     "var styleName = \"highlight-style\";\r\n" +
     "var borderStyle = \"3px solid red\";\r\n" +
     "\r\n" +
     "// 检测样式是否已存在\r\n" +
     "if (!document.getElementById(styleName)) {\r\n" +
     "    // 创建新的样式元素并定义样式\r\n" +
     "    var style = document.createElement(\"style\");\r\n" +
     "    style.id = styleName; // 为样式元素设置 ID，便于检测\r\n" +
     "    style.type = \"text/css\";\r\n" +
     "    style.innerHTML = '.' + styleName + ' { border: ' + borderStyle + ' !important; }';\r\n" +
     "    document.head.appendChild(style); // 添加样式到文档头部\r\n" +
     "}\r\n" +
     "\r\n" +
     "// 使用 XPath 查找元素\r\n" +
     "var elements = document.evaluate(\r\n" +
     "    xpath,\r\n" +
     "    document,\r\n" +
     "    null,\r\n" +
     "    XPathResult.ORDERED_NODE_SNAPSHOT_TYPE,\r\n" +
     "    null\r\n" +
     ");\r\n" +
     "\r\n" +
     "// 遍历查找到的元素，并添加样式类\r\n" +
     "for (var i = 0; i < elements.snapshotLength; i++) {\r\n" +
     "    var element = elements.snapshotItem(i);\r\n" +
     "    if (!element.classList.contains(styleName)) {  // 检查元素是否已有样式类\r\n" +
     "        element.classList.add(styleName);\r\n" +
     "    }\r\n" +
     "}\r\n");
        }

        /// <summary>
        /// First removes earlier highlight classes, then gives each match a border whose color
        /// cycles through six colors by index: match 0 is red, match 5 orange, and match 6 red
        /// again. Each color's style element is removed and added again for every match that uses
        /// it. Returns 1 once the script call completes; the script's value is not read.
        /// </summary>
        public static async Task<int> SetHighlightNextpageBorder(CefFrame frame, string xpath)
        {
            var result = await frame.ExecuteJavaScriptAsync(@"
// XPath 表达式
var xpath = """ + xpath + @""";

// 样式名称、边框样式和颜色
var styleName = ""highlight-style"";
var borderStyle = ""3px solid"";
var colors = [""red"", ""blue"", ""green"", ""yellow"", ""purple"", ""orange""];

// 清除旧的样式类
function removeOldHighlights() {
    var oldElements = document.querySelectorAll('[class*=' + styleName + ']');
    for (var i = 0; i < oldElements.length; i++) {
        oldElements[i].classList.remove(styleName, ...colors.map(color => styleName + '-' + color));
        if (oldElements[i].style.borderColor) {
            oldElements[i].style.border = '';
        }
    }
}

// 创建并应用样式
function createAndApplyStyle(color) {
    var existingStyle = document.getElementById(styleName + ""-"" + color);
    if (existingStyle) {
        existingStyle.remove();  // 删除旧的样式
    }
    var style = document.createElement(""style"");
    style.id = styleName + ""-"" + color;
    style.type = ""text/css"";
    style.innerHTML = '.' + styleName + '-' + color + ' { border: ' + borderStyle + ' ' + color + ' !important; }';
    document.head.appendChild(style);
}

// 调用清除旧样式的函数
removeOldHighlights();

// 使用 XPath 查找元素
var elements = document.evaluate(
    xpath, 
    document, 
    null, 
    XPathResult.ORDERED_NODE_SNAPSHOT_TYPE, 
    null
);

// 遍历查找到的元素，应用样式
for (var i = 0; i < elements.snapshotLength; i++) {
    var element = elements.snapshotItem(i);
    var colorIndex = i % colors.length; // 循环使用颜色数组中的颜色
    var color = colors[colorIndex];
    createAndApplyStyle(color); // 确保使用最新样式
    element.classList.add(styleName + ""-"" + color); // 应用新的颜色样式
}
");
            return 1;
        }
        /// <summary>
        /// Clears the inline border of every element on the page, not only highlighted ones, and
        /// removes both kinds of highlight class. Style rules are deleted only when their selector
        /// starts with .highlight-style-, so the single red rule added by SetHighlightBorder stays
        /// in its style element.
        /// </summary>
        public static async Task DelAllHighlightBorder(CefFrame frame)
        {
            // Deleting a rule while k moves forward skips the rule that follows it. A cross-origin
            // stylesheet, whose cssRules cannot be read, is passed over.
            await frame.ExecuteJavaScriptAsync(@"
// 遍历页面上所有元素以清除样式
(function() {
    var elements = document.getElementsByTagName('*');
    for (var i = 0; i < elements.length; i++) {
        // 清除常规边框样式
        if (elements[i].style.border) {
            elements[i].style.border = '';
        }
        // 清除高亮样式类
        if (elements[i].classList.contains(""highlight-style"")) {
            elements[i].classList.remove(""highlight-style"");
        }

        // 清除带颜色的高亮样式类
        var classes = elements[i].className.split(' ');
        classes = classes.filter(className => !className.startsWith('highlight-style-'));
        elements[i].className = classes.join(' ');
    }

    // 清除动态样式表中的样式规则
    var styleSheets = document.styleSheets;
    for (var j = 0; j < styleSheets.length; j++) {
        try { var rules = styleSheets[j].cssRules || styleSheets[j].rules; } catch (e) { continue; }
        for (var k = 0; k < rules.length; k++) {
            var selector = rules[k].selectorText;
            if (selector && selector.startsWith('.highlight-style-')) {
                styleSheets[j].deleteRule(k);
            }
        }
    }
})();
");
        }

        /// <summary>
        /// Outlines only the first list item's descendant; see the single-snapshot lookup above.
        /// </summary>
        public static void SetHighlightBorder(CefFrame frame, string list_xpath, string relative_xpath)
        {
            // The border is set inline, not through a class. removeOldHighlights visits only
            // elements that carry a highlight-style class, so it leaves this border alone;
            // DelAllHighlightBorder clears it. The call is not awaited.
            frame.ExecuteJavaScriptAsync(
            "document.evaluate(\"" + list_xpath + "\",document,null,window.XPathResult.UNORDERED_NODE_SNAPSHOT_TYPE,null).snapshotItem(0).querySelector(\"" + relative_xpath + "\").style.border = \"3px solid red\";");
        }

        /// <summary>
        /// Returns, as a string, the innerHTML of the first descendant matching the CSS selector
        /// relative_xpath under the first list node.
        /// </summary>
        public static async Task<string> GetElementList(CefFrame frame, string list_xpath, string relative_xpath)
        {
            var result = await frame.ExecuteJavaScriptAsync("document.evaluate(\"" + list_xpath + "\",document,null,window.XPathResult.UNORDERED_NODE_SNAPSHOT_TYPE,null).snapshotItem(0).querySelector(\"" + relative_xpath + "\").innerHTML");

            return result.ToString();
        }

        /// <summary>
        /// Captures the element's area as image bytes and shows the element's text before
        /// capturing. The origin is moved back by addsize and the size grows by addsize. Example: x
        /// 100, y 50, 80x40 with addsize 5 gives origin (95, 45) and size 85x45, so the box grows
        /// to the left and top but keeps the same right and bottom edges.
        /// </summary>
        public static async Task<byte[]> GetImgByteForCef(CefFrame frame, string strXPath ,double addsize=0)
        {
            //当前页面<iframe>
           
            frame.SetFocus(true);
            Element_GetElementByXPath eleinfo = await WebClass.GetElementByXPath(frame, strXPath);
            if (eleinfo == null)
            {
                MessageShow.Show("获取图片失败，请检查元素路径或者重新获取");
                return null;
            }
            MessageShow.Show(eleinfo.text);
            try
            {
                // These are page coordinates, scroll included, passed with the browser's window
                // handle and the frame; the final 1 is passed as it stands.
                return await WebSocketService.GetBitmap(eleinfo.x - addsize, eleinfo.y - addsize, frame.Browser.GetHost().WindowHandle, eleinfo.width + addsize, eleinfo.height + addsize, frame, 1);
            }
            catch
            {
                MessageShow.Show("获取图片失败，请检查元素路径或者重新获取");
                return null;
            }
        }

        /// <summary>
        /// Accepts bare Base64 or a data URL. When a comma is present, only the text between the
        /// first and second comma is kept; for example, data:image/png;base64,&lt;data&gt; keeps
        /// &lt;data&gt;. Invalid Base64 throws FormatException from Convert.FromBase64String.
        /// </summary>
        public static CPF.Drawing.Image ConvertBase64ToImage(string base64String)
        {
            // 删除可能存在的前缀
            var base64Data = base64String.Contains(',') ? base64String.Split(',')[1] : base64String;

            // 将Base64字符串转换为字节数组
            byte[] imageBytes = System.Convert.FromBase64String(base64Data);

            // 创建MemoryStream对象，用于读取字节数组
            MemoryStream ms = new MemoryStream(imageBytes);

            // 将字节流解析为图像
            CPF.Drawing.IoC.Default.TryAdd<CPF.Drawing.IBitmapParseFactory>(new CPF.Skia.SkiaParseFactory());
            CPF.Drawing.IBitmapParseFactory parseFactory = CPF.Drawing.IoC.Default.Resolve<CPF.Drawing.IBitmapParseFactory>();
            // The Deserialize result is cast to Bitmap, so a parser that returns another Image
            // type makes the cast throw InvalidCastException.
            return (CPF.Drawing.Bitmap)parseFactory.Deserialize(ms);
        }

        /// <summary>
        /// Same parsing as ConvertBase64ToImage, starting from raw bytes; a null array throws from
        /// the MemoryStream constructor.
        /// </summary>
        public static CPF.Drawing.Image ConvertBytesImage(byte[] imageBytes)
        {

            // 创建MemoryStream对象，用于读取字节数组
            MemoryStream ms = new MemoryStream(imageBytes);

            // 将字节流解析为图像
            CPF.Drawing.IoC.Default.TryAdd<CPF.Drawing.IBitmapParseFactory>(new CPF.Skia.SkiaParseFactory());
            CPF.Drawing.IBitmapParseFactory parseFactory = CPF.Drawing.IoC.Default.Resolve<CPF.Drawing.IBitmapParseFactory>();
            return (CPF.Drawing.Bitmap)parseFactory.Deserialize(ms);
        }
        /// <summary>
        /// Runs any given script in the frame and shows a completion message once the call returns.
        /// The script's value is ignored; only an exception from the call gives false.
        /// </summary>
        public static async Task<bool> JsOperation(CefFrame frame, string js)
        {
            try
            {
                var result = await frame.ExecuteJavaScriptAsync("" + js + "");

                MessageShow.Show("操作完毕");
                return true;
            }
            catch
            {
                return false;
            }
        }
        //在两层frame状态下，点击确定后，会处于一层解析状态，无法自主返回两层状态。这个函数会自动返回两层
        public static async Task<CefFrame> GetFrameElement(WebBrowserEx wb, string xpath)
        {
            // A null browser or XPath gives null, and so does a browser that reports no frames.
            if (wb == null || xpath == null)
            {
                return null;
            }
            //浏览器窗口数量
            if (wb.GetFrameCount() >= 1)
            {
                //当前页面的所有window标识符
                long[] array = wb.GetFrameIdentifiers();
                // Three passes, each returning the first frame where XMLDoc finds nodes. Pass one
                // runs the XPath as given on every frame, in identifier order. Pass two tries only
                // the last frame, with every / replaced by /自. Pass three runs that replaced XPath
                // on every frame. Exceptions inside a pass are swallowed and the search goes on.
                foreach (long identifier in array)
                {
                    //获取当前页面的window
                    CefFrame frame = wb.GetFrame(identifier);
                    XmlNodeList nodes;
                    try
                    {
                        nodes = await new XMLDoc().SelectNodes(frame, xpath);
                        if (nodes != null && nodes.Count > 0)
                        {
                            return frame;
                        }
                    }
                    catch (Exception ex)
                    {
                        
                    }
                }
                //获取当前页面的window
                CefFrame lastFrame = wb.GetFrame(array[array.Length -1]);
                XmlElement xmlElement;
                try
                {
                    xmlElement = await lastFrame.ExistXpath(xpath);
                    if (lastFrame != null)
                    {
                        // Worked example: //div/a becomes /自/自div/自a.
                        string value = xpath.Replace("/", "/自");
                        XmlNodeList nodes = await new XMLDoc().SelectNodes(lastFrame, value);
                        if (nodes != null && nodes.Count > 0)
                        {
                            return lastFrame;
                        }
                    }
                }
                catch (Exception ex)
                {

                }

                foreach (long identifier in array)
                {
                    //获取当前页面的window
                    CefFrame frame = wb.GetFrame(identifier);
                    XmlNodeList nodes;
                    try
                    {
                        string value = xpath.Replace("/", "/自");
                        nodes = await new XMLDoc().SelectNodes(frame, value);
                        if (nodes != null && nodes.Count > 0)
                        {

                            return frame;
                        }
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }
                }

                // No pass matched in any frame.
                return null;
            }
            else
            {
                return null;
            }


        }






    }
}
