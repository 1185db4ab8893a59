/*
 * Holds an article's extracted title, time, text and quality, and reads the first date and time
 * found in a page's HTML, with its separators rewritten as hyphens.
 */
using System.Text.RegularExpressions;

namespace LRCJQ
{
    /// <summary>
    /// 正文提取结果
    /// </summary>
    public class Article
    {
        public string Title { get; set; }
        public DateTime CreateTime { get; set; }
        public string Body { get; set; }
        public string BodyWithTag { get; set; }
        public int Quality { get; set; }
        public emType Type { get; set; }
    }

    public enum emType
    {
        None,
        Depth
    }

    public class Parser
    {
        /// <summary>
        /// 页面中的第一个日期时间（2024-01-02 10:20、2024/1/2、2024年1月2日 10:20:30），写成2024-1-2 10:20的形式，没有时为空串
        /// </summary>
        public string GetHtmlTime(string html)
        {
            Match m = Regex.Match(html, @"(\d{4}[-/年]\d{1,2}[-/月]\d{1,2})日?\s*(\d{1,2}:\d{2}(:\d{2})?)?");
            // For example, "2024年1月2日 10:20" gives group 1 "2024年1月2" (日 lies outside it), which
            // becomes "2024-1-2", and then "2024-1-2 10:20". With no time, Trim drops the trailing
            // space.
            return m.Success ? (Regex.Replace(m.Groups[1].Value, "[年月/]", "-") + " " + m.Groups[2].Value).Trim() : "";
        }
    }
}
