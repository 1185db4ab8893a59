using Newtonsoft.Json;

namespace LRCJQ
{
    /// <summary>
    /// JSON reading and writing for the program's models and page-script results.
    /// </summary>
    public partial class JsonHelper
    {
        public static T Decode<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
