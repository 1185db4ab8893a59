using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LRCJQ;

/// <summary>JSON files of a task: its .lrc file, its run history (~) and its snapshots (@).</summary>
public static partial class JsonHelper
{
    /// <summary>The file's object, or null when the file is missing.</summary>
    public static T ReadJson<T>(string path)
    {
        return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default;
    }

    /// <summary>The file's JSON array, or an empty list.</summary>
    public static List<T> ReadJsonList<T>(string path) => ReadJson<List<T>>(path) ?? new List<T>();

    /// <summary>
    /// Writes the object to the file, creating its folder. An object is written over the file's object,
    /// so keys of the file that the type does not have (a task's saved filter) stay.
    /// </summary>
    public static void WriteJson<T>(T obj, string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        JToken json = JToken.FromObject(obj);
        if (json is JObject o && ReadJson<JToken>(path) is JObject old)
        {
            old.Merge(o, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            json = old;
        }
        File.WriteAllText(path, json.ToString());
    }

    /// <summary>Adds the item to the JSON array of the file.</summary>
    public static void AppendJson(object item, string path)
    {
        var list = ReadJsonList<JToken>(path);
        list.Add(JToken.FromObject(item));
        WriteJson(list, path);
    }

    /// <summary>Writes one page of the data: {PageIndex, PageSize, Total, Data}.</summary>
    public static void WritePageJson(int pageSize, int pageIndex, IList data, string path)
    {
        var page = data.Cast<object>().Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
        WriteJson(new { PageIndex = pageIndex, PageSize = pageSize, Total = data.Count, Data = page }, path);
    }
}
