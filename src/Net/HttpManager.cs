using RestSharp;

namespace LRCJQ.Net
{
    /// <summary>
    /// Client settings for the sign-in server. Its address is the LRCJQ_SERVER_URL setting (an
    /// environment variable), Config.strServerUrl when that is not set.
    /// </summary>
    public class HttpManager
    {
        public static HttpManager Instance { get; } = new HttpManager();

        public RestClientOptions apiOptions = new RestClientOptions(
            Environment.GetEnvironmentVariable("LRCJQ_SERVER_URL") is { Length: > 0 } url ? url : Config.strServerUrl);

        /// <summary>This program's version, sent with the login.</summary>
        public string Version { get; } = typeof(HttpManager).Assembly.GetName().Version?.ToString();
    }
}
