using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LRCJQ.Common
{
    /// <summary>The filter a task keeps in its .lrc file beside its settings.</summary>
    public class SaveDataFilterForm
    {
        public int? TaskFilterToNumbers { get; set; }
        public int? TaskFilterToNumbere { get; set; }
        public DateTime? TaskFilterHisDate { get; set; }
        public int? TaskFilterFrom { get; set; }
        public int? TaskFilterTo { get; set; }
        public string ContentCss { get; set; }
        public string TaskFilterInclude { get; set; }
        public string TaskFilterNotInclude { get; set; }
        public string TaskUrlRegexFilter { get; set; }
        public string TaskQueryStrFilter { get; set; }
        public bool IsRegex { get; set; }
    }

    /// <summary>The settings of a taskItemFilter; read from a task file it takes the saved filter's keys.</summary>
    public class taskmodelMager
    {
        [JsonProperty("TaskFilterToNumbers")] public int? _StartNumbers { get; set; }
        [JsonProperty("TaskFilterToNumbere")] public int? _EndNumbers { get; set; }
        [JsonProperty("TaskFilterHisDate")] public DateTime? _NumberHisDate { get; set; }
        [JsonProperty("TaskFilterFrom")] public int? _From { get; set; }
        [JsonProperty("TaskFilterTo")] public int? _To { get; set; }
        [JsonProperty("ContentCss")] public string _ContentCss { get; set; }
        [JsonProperty("TaskFilterInclude")] public string IncludeStr { get; set; }
        [JsonProperty("TaskFilterNotInclude")] public string ExcludeStr { get; set; }
        [JsonProperty("TaskUrlRegexFilter")] public string UrlRegexFilter { get; set; }
        [JsonProperty("TaskQueryStrFilter")] public string _QueryString { get; set; }
        public bool IsRegex { get; set; }
    }

    /// <summary>Tests the rows of a task's tables and run history against a filter.</summary>
    public class taskItemFilter
    {
        public taskmodelMager Settings { get; set; }
        Uri baseUrl;

        /// <summary>Relative row URLs are read against the task's start URL.</summary>
        public void urlCombine(string startUrl) => Uri.TryCreate(startUrl, UriKind.Absolute, out baseUrl);

        /// <summary>
        /// The row at this position (from 0) passes: its number (run number) within the numbers, its date (start
        /// time) not before the history date, its position (from 1) within from/to, its text including the
        /// include text and not the exclude text (regexes when IsRegex), its URL holding the query string.
        /// </summary>
        public bool FilterTaskGather(object row, int index)
        {
            var f = Settings;
            if (f == null) return true;
            var his = row as HisTaskModel;
            var item = row as TaskItem;
            int number = his?.RunNumber ?? item?.Number ?? 0;
            bool dated = DateTime.TryParse(his?.StartTime ?? item?.OperaDate, out DateTime date);
            string text = string.Join(" ", JObject.FromObject(row).Properties().Select(p => p.Value.ToString()));
            return number >= (f._StartNumbers ?? int.MinValue) && number <= (f._EndNumbers ?? int.MaxValue)
                && (f._NumberHisDate == null || dated && date >= f._NumberHisDate)
                && index + 1 >= (f._From ?? 1) && index + 1 <= (f._To ?? int.MaxValue)
                && (string.IsNullOrEmpty(f.IncludeStr) || Has(text, f.IncludeStr))
                && (string.IsNullOrEmpty(f.ExcludeStr) || !Has(text, f.ExcludeStr))
                && (string.IsNullOrEmpty(f._QueryString) || (Url(item)?.Query ?? "").Contains(f._QueryString));
        }

        /// <summary>The row passes when its URL matches the URL regex.</summary>
        public bool FilterTaskGatherByUrlRegex(object row, int index)
        {
            var url = Url(row as TaskItem);
            return url != null && Regex.IsMatch(url.AbsoluteUri, Settings.UrlRegexFilter);
        }

        bool Has(string text, string part) => Settings.IsRegex ? Regex.IsMatch(text, part) : text.Contains(part);

        Uri Url(TaskItem item) =>
            item?.StartUrl == null ? null : baseUrl != null ? new Uri(baseUrl, item.StartUrl) : Uri.TryCreate(item.StartUrl, UriKind.Absolute, out var u) ? u : null;
    }

    public static class FilterExtensions
    {
        /// <summary>The rows of a table (0: run history, 1-3: DataTable1-3) that the filter passes, in order.</summary>
        public static List<T> CommonFilter<T>(this List<T> rows, Func<object, int, bool> filter, int table) =>
            rows.Where((row, index) => filter(row, index)).ToList();
    }
}
