// Stand-in for the sign-in server that LoginCls posts to (POST collector/kaijia). It is not the real
// server and not a licence server: it only answers a login with the `status` LoginCls reads, 1 for the
// user and password in signin.json beside it, -3 with a notice otherwise, and grants nothing else.
// Start: dotnet run --project stubs/SignInServer [port]   (port from signin.json when not given)
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

namespace SignInServer
{
    public class Settings
    {
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>The salt text LoginCls puts between the machine code and the password.</summary>
        public string Salt { get; set; }
    }

    public sealed class StandIn : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Settings settings;

        public StandIn(Settings settings, int port)
        {
            this.settings = settings;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(Serve);
        }

        public static Settings Load(string path) => JsonSerializer.Deserialize<Settings>(File.ReadAllText(path));

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath.TrimEnd('/') != "/collector/kaijia")
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var form = HttpUtility.ParseQueryString(body);
            // The password comes as MD5(machine code + salt + password), as LoginCls makes it.
            string expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(form["machinecode"] + settings.Salt + settings.Password)));
            bool ok = form["action"] == "login" && form["username"] == settings.UserName
                && string.Equals(form["password"], expected, StringComparison.OrdinalIgnoreCase);
            string json = ok ? "{\"status\":1}" : "{\"status\":-3,\"notify\":\"用户名或密码错误\"}";
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }

        public void Dispose() => listener.Close();

        static void Main(string[] args)
        {
            var settings = Load(Path.Combine(AppContext.BaseDirectory, "signin.json"));
            int port = args.Length > 0 ? int.Parse(args[0]) : settings.Port;
            using var server = new StandIn(settings, port);
            Console.WriteLine($"Sign-in stand-in listening on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
