/*
 * Extracts a page's title, time and main text from raw HTML using length heuristics. GetArticle
 * turns each <br> into an empty paragraph, narrows to the body and rewrites CSS rules so
 * display:none becomes block. It then runs several passes that tag elements with braces against
 * growing length thresholds, and passes the brace-free result to GetContent. GetContent walks the
 * HtmlAgilityPack tree breadth-first, keeping a trailing window of long text and of the matching
 * markup. The static fields _depth, _prev, _min and _limit control the passes, the windows and the
 * final scoring.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace LRCJQ
{
    /// <summary>
    /// Stateless apart from the static tuning fields; every entry point is static.
    /// </summary>
    public class Html2Article
    {
        private static readonly string[][] _filterLabel;
        /// <summary>
        /// When true, the text buffer is cut back after every kept node, not only after p or br
        /// nodes.
        /// </summary>
        private static bool _appendMode = false;
        /// <summary>
        /// GetArticle runs threshold passes for i = 1 up to _depth−1. Together with _prev, it also
        /// caps how many node collections GetContent keeps queued.
        /// </summary>
        private static int _depth = 6;
        /// <summary>
        /// A body longer than this returns from GetArticle immediately, leaving Quality and Type
        /// unset.
        /// </summary>
        private static int _limit = 180;
        /// <summary>
        /// Sets the kept text window (_prev × _min characters) and the markup window ((_prev + 1) ×
        /// the accumulated HTML length).
        /// </summary>
        private static int _prev = 2;
        /// <summary>
        /// Used three ways: a node's trimmed text must be longer than this to be kept, each pass's
        /// threshold grows by this step, and a body must exceed it to count.
        /// </summary>
        private static int _min = 20;

        /// <summary>
        /// 是否以追加模式添加段落
        /// </summary>
        public static bool AppendMode
        {
            get { return true; }
            set { }
        }
        /// <summary>
        /// 尝试的次数
        /// </summary>
        public static int Depth
        {
            get { return 0; }
            set { }
        }
        /// <summary>
        /// 提取指定数量的文章后立刻终止
        /// </summary>
        public static int LimitCount
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// 生成实例
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static Article GetArticle(string html)
        {
            // Null or empty html returns null. With _min 20 and _depth 6, the passes use
            // thresholds 20, 40, 60, 80 and 100.
            Regex _regBR = new Regex(@"<br\s?/?>", RegexOptions.IgnoreCase);
            Regex _regBody = new Regex(@"<body[^>]*?>([\s\S]*)?<\/body>", RegexOptions.IgnoreCase);
            Regex _regRemove = new Regex(@"<(iframe|script|style|form|input|button|meta|head|select|label|textarea|option|link)[^>]*?>[\s\S]*?((<\/(iframe|script|style|form|input|button|meta|head|select|label|textarea|option|link)>)|\/>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex _regCSS = new Regex(@"(.+?){(.+?)}", RegexOptions.Singleline);
            Regex _regTag = new Regex(@"<\w+[^>]*?>", RegexOptions.Singleline);
            if (string.IsNullOrEmpty(html))
                return null;
            Article result = new Article();
            // Each <br> becomes an empty <p></p>, so GetContent meets line breaks as paragraph
            // nodes.
            html = _regBR.Replace(html, "<p></p>");
            Match match = _regBody.Match(html);
            // Without a <body> match the whole document is used. The title is always read from the
            // full html.
            string text = match.Success ? match.Value : html;
            text = _regCSS.Replace(text, Html2Article.FixDisplayStyle);
            result.Title = Html2Article.GetTitle(html);
            try
            {
                // Any failure in Parser or ParseDate is swallowed, leaving CreateTime at its
                // default.
                result.CreateTime = Html2Article.ParseDate(
                    new Parser().GetHtmlTime(text)
                    );

            }
            catch
            {


            }
            if (_depth > 0)
            {
                // Removes scripts, styles, form controls, the head and similar elements together
                // with their contents before any pass.
                string bodyText = _regRemove.Replace(text, "");
                for (int i = 1; i < _depth; i++)
                {
                    int threshold = i * _min;
                    // In each pass, opening tags no longer than the threshold get "{" appended and
                    // longer ones get "}", while self-closing tags are untouched. Then every
                    // "x{y}" whose inner part is shorter than the threshold collapses to x.
                    bodyText = _regCSS.Replace(_regTag.Replace(bodyText, delegate (Match m)
                    {
                        string value = m.Value;
                        if (m.Value.EndsWith("/>"))
                        {
                            return value;
                        }
                        if (m.Value.Length <= threshold)
                        {
                            value += "{";
                        }
                        else
                        {
                            value += "}";
                        }
                        return value;
                    }), delegate (Match m)
                    {
                        if (m.Groups[2].Value.Length < threshold)
                        {
                            return m.Groups[1].Value;
                        }
                        return m.Groups[1].Value + "{" + m.Groups[2].Value + "}";
                    });
                }
                string body;
                string bodyWithTag;
                // The braces are stripped before parsing so they never reach the extracted text.
                Html2Article.GetContent(bodyText.Replace("{", "").Replace("}", ""), out body, out bodyWithTag);
                result.Body = body;
                result.BodyWithTag = bodyWithTag;
                int length = body.Length;
                // For example, a 200-character body returns early without a score. A 100-character
                // body gets Quality 100 and Type Depth. A 15-character body keeps the defaults.
                if (length > Html2Article._min && length > _limit)
                {
                    return result;
                }
                if (length > Html2Article._min)
                {
                    result.Quality = length;
                    result.Type = emType.Depth;
                }
            }
            return result;
        }

        /// <summary>
        /// Splits the declarations on ";" and then on the first ":", storing them under lower-cased
        /// names; the last duplicate wins. A rule without display is returned verbatim. Otherwise
        /// display:none becomes display:block so hidden content stays in play. The rule is rebuilt
        /// from the map, which drops declarations that have no colon.
        /// </summary>
        private static string FixDisplayStyle(Match rule)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string[] declarations = rule.Groups[2].Value.Split(new char[]
            {
                ';'
            }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < declarations.Length; i++)
            {
                string[] declaration = declarations[i].Trim().Split(new char[]
                {
                    ':'
                }, 2);
                if (declaration.Length == 2)
                {
                    dictionary[declaration[0].ToLower()] = declaration[1];
                }
            }
            if (!dictionary.ContainsKey("display"))
            {
                return rule.Value;
            }
            if (dictionary["display"].ToLower() == "none")
            {
                dictionary["display"] = "block";
            }
            return rule.Groups[1].Value + "{" + string.Join(";", dictionary.Select(
                delegate (KeyValuePair<string, string> m)
                {
                    return m.Key + ":" + m.Value;
                })) + "}";

        }

        /// <summary>
        /// Returns the text of the first &lt;title&gt;, matched case-insensitively. Because "."
        /// does not cross newlines, a title broken across lines gives an empty string.
        /// </summary>
        private static string GetTitle(string html)
        {
            Regex _regTitle = new Regex(@"<title[^>]*?>(.*)?<\/title>", RegexOptions.IgnoreCase);
            Match match = _regTitle.Match(html);
            string result;
            if (match.Success)
            {
                result = match.Groups[1].Value;
            }
            else
            {
                result = string.Empty;
            }
            return result;
        }
        /// <summary>
        /// Tries three parses in turn: the raw text, the text with double quotes removed, and the
        /// original text with 年, 月 and 日 replaced by hyphens. If all fail, it falls back to
        /// DateTime.Now.
        /// </summary>
        private static DateTime ParseDate(string text)
        {

            DateTime date;
            if (!DateTime.TryParse(text, out date))
            {
                string lastResult = text.Replace("\"", "");
                if (!DateTime.TryParse(lastResult, out date))
                {
                    lastResult = text.Replace("年", "-").Replace("月", "-").Replace("日", "-");
                    if (!DateTime.TryParse(lastResult, out date))
                    {
                         date = DateTime.Now;
                    }
                }
            }
            return date;

        } 

        /// <summary>
        /// Without a body node the queue holds only null, and both outputs are empty. Ancestors and
        /// descendants are both visited, so the same text can be appended more than once.
        /// </summary>
        private static void GetContent(string bodyText, out string content, out string contentWithTags)
        {
            try
            {
                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(bodyText);
                HtmlAgilityPack.HtmlNode body = doc.DocumentNode.SelectSingleNode("//body");
                char[] trimChar = new char[]
                {
                '\t',
                '\r',
                '\n',
                ' ',
                '\u3000'
                };
                Queue<HtmlAgilityPack.HtmlNodeCollection> queue = new Queue<HtmlAgilityPack.HtmlNodeCollection>();
                queue.Enqueue(body == null ? null : body.ChildNodes);
                int htmlLength = 0;
                StringBuilder warpWithTag = new StringBuilder();
                StringBuilder stringBuilder = new StringBuilder();
                while (queue.Count > 0)
                {
                    HtmlAgilityPack.HtmlNodeCollection htmlNodeCollection = queue.Dequeue();
                    if (htmlNodeCollection != null)
                    {
                        foreach (HtmlAgilityPack.HtmlNode htmlNode in htmlNodeCollection)
                        {
                            if (!(htmlNode is HtmlAgilityPack.HtmlCommentNode))
                            {
                                htmlLength += htmlNode.OuterHtml.Length;
                                // New child collections are queued only while fewer than _depth +
                                // _prev (8 by default) are waiting. This bounds how deep the walk
                                // goes.
                                if (queue.Count < _depth + _prev)
                                {
                                    queue.Enqueue(htmlNode.ChildNodes);
                                }
                                string text = htmlNode.InnerText;
                                text = text.Trim(trimChar);
                                if (text.Length > 0)
                                {
                                    bool isParagraph = htmlNode.Name == "br" || htmlNode.Name == "p";
                                    // A node is kept if its trimmed text is longer than _min or it
                                    // is a p or br node, even a short one.
                                    if (text.Length > _min || isParagraph)
                                    {
                                        stringBuilder.Append(text);
                                        if (_appendMode || isParagraph)
                                        {
                                            while (stringBuilder.Length > _prev * _min)
                                            {
                                                // Removing Length − _prev × _min characters leaves
                                                // exactly the last 40 characters by default, so this
                                                // loop body runs once.
                                                stringBuilder.Remove(0, stringBuilder.Length - _prev * _min);
                                            }
                                        }
                                        warpWithTag.Append(htmlNode.OuterHtml);
                                        while (warpWithTag.Length > (_prev + 1) * htmlLength)
                                        {
                                            // Keeps the last (_prev + 1) × htmlLength characters
                                            // of the collected markup. htmlLength grows with every
                                            // non-comment node visited.
                                            warpWithTag.Remove(0, warpWithTag.Length - (_prev + 1) * htmlLength);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (htmlLength > warpWithTag.Length)
                {
                    // Clamps the length so the Substring below never runs past the buffer.
                    htmlLength = warpWithTag.Length;
                }
                content = stringBuilder.ToString();
                contentWithTags = warpWithTag.ToString().Substring(0, htmlLength);

            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
