using System.Text;
using System.Text.RegularExpressions;
using CPF;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;

namespace LRCJQ
{
    /// <summary>
    /// 数据处理：字段的取值依次经过 FieldModel.DataDealList 的各步骤
    /// </summary>
    public static class DataDeal
    {
        /// <summary>
        /// The value after each step, in order, as far as the settings of the step's editor say. A step
        /// whose editor says nothing to do with the value (二级采集终止判断, 列表采集终止判断)
        /// leaves it. runScript(js, value) runs a javaScript解析 step's script on the page (and reads
        /// the page's HTML for a 文章提取器 step given text); a CSharp解析
        /// step's code sees the value as `value` and gives the new text.
        /// </summary>
        public static async Task<string> Apply(List<Collection<(string, string)>> steps, string value, Func<string, string, Task<string>> runScript)
        {
            foreach (var step in steps ?? new List<Collection<(string, string)>>())
            {
                switch (step.FirstOrDefault(s => s.Item1 == "Name").Item2)
                {
                    case "文本检测提取":
                    case "内容截取":
                        var cut = DataDealStep.Load(new ContentExtract(), step);
                        int start = value.IndexOf(cut.StartStr);
                        int end = start < 0 ? -1 : cut.EndStr == "" ? value.Length : value.IndexOf(cut.EndStr, start + cut.StartStr.Length);
                        value = end < 0 ? "" : value[(start + cut.StartStr.Length)..end];
                        break;
                    case "文本解析替换":
                    case "文本替换":
                        var replace = DataDealStep.Load(new ContentReplace(), step);
                        value = replace.Pattern == "" ? value : replace.IsUseRegex ? Regex.Replace(value, replace.Pattern, replace.Replacement)
                            : value.Replace(replace.Pattern, replace.Replacement);
                        break;
                    case "文章提取器":
                        var article = DataDealStep.Load(new ArticleExtract(), step);
                        var got = Html2Article.GetArticle(value == "" || Regex.IsMatch(value, @"<\w+[^>]*>") ? value : await runScript("document.documentElement.outerHTML", value)) ?? new Article();
                        value = string.Join("\n", new[] { article.IsGetTitle ? got.Title : null,
                            article.IsGetContent ? (article.IsContentWithTags ? got.BodyWithTag : got.Body) : null }.Where(s => s != null));
                        break;
                    case "编码转换":
                        var encoding = DataDealStep.Load(new EncodingForm(), step);
                        value = FormatClass.ReplaceUrlEncode(value, encoding.Encoding == "" ? "UTF-8" : encoding.Encoding);
                        break;
                    case "请求采集":
                        value = await Request(DataDealStep.Load(new Http(), step), value);
                        break;
                    case "CSharp解析":
                        value = await CSharpScript.EvaluateAsync<object>(DataDealStep.Load(new CSharpCode(), step).CSCode, ScriptOptions.Default, new CSharpValue { value = value }) + "";
                        break;
                    case "javaScript解析":
                        value = await runScript(DataDealStep.Load(new JavaScript(), step).Js, value);
                        break;
                }
            }
            return value;
        }

        /// <summary>What a CSharp解析 step's code sees.</summary>
        public class CSharpValue { public string value; }

        /// <summary>
        /// The answer to a request of the URL: GET, or POST with PostData; redirects followed when
        /// IsRedirect; read in ResponeCoding, else in the answer's own charset.
        /// </summary>
        static async Task<string> Request(Http http, string url)
        {
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = http.IsRedirect });
            bool post = http.Method.Equals("POST", StringComparison.OrdinalIgnoreCase);
            var request = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, url);
            if (post) request.Content = new StringContent(http.PostData, Encoding.UTF8, "application/x-www-form-urlencoded");
            using var response = await client.SendAsync(request);
            return http.ResponeCoding == "" ? await response.Content.ReadAsStringAsync()
                : Encoding.GetEncoding(http.ResponeCoding).GetString(await response.Content.ReadAsByteArrayAsync());
        }
    }
}
