/*
 * Checks the string LoginCls.Login returns against three servers. The first is a StandIn loaded
 * from signin.json, the second a local HttpListener that answers every request with the same JSON,
 * and the third a free port with nothing listening. Each test points
 * HttpManager.Instance.apiOptions.BaseUrl at its server before logging in. That setting is shared
 * by the whole process, so the class belongs to the sign-in collection, which runs one test at a
 * time. FreePort and Serve are also used by the window and run-panel tests.
 */
using System.Net;
using System.Net.Sockets;
using LRCJQ;
using LRCJQ.Net;
using SignInServer;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>LoginCls.Login against the sign-in stand-in (stubs/SignInServer) run in this process on 127.0.0.1.</summary>
    [Collection("sign-in")]
    public class LoginTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port; the listener is stopped
        /// again so the caller can bind that port itself.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Serves pages on 127.0.0.1 (root is its address): each request is answered with page(request) as UTF-8 HTML.</summary>
        internal static HttpListener Serve(Func<HttpListenerContext, string> page, out string root)
        {
            // The prefix ends in a slash because HttpListener accepts prefixes only in that form.
            root = $"http://127.0.0.1:{FreePort()}/";
            var listener = new HttpListener { Prefixes = { root } };
            listener.Start();
            // Requests are answered one at a time on a background task for as long as the listener
            // runs, so page is called off the test's thread.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var ctx = await listener.GetContextAsync();
                    string body = page(ctx);
                    ctx.Response.ContentType = "text/html; charset=utf-8";
                    ctx.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes(body));
                    ctx.Response.Close();
                }
            });
            return listener;
        }

        [Fact]
        public async Task Login_gives_ok_for_the_stand_ins_user_and_its_notice_for_a_wrong_password()
        {
            var settings = StandIn.Load(Path.Combine(AppContext.BaseDirectory, "signin.json"));
            int port = FreePort();
            using var server = new StandIn(settings, port);
            HttpManager.Instance.apiOptions.BaseUrl = new Uri($"http://127.0.0.1:{port}/");

            // A successful login returns "ok" and records the user name in LoginResStaticWebData;
            // a wrong password returns the server's notice text instead.
            Assert.Equal("ok", await LoginCls.Instance.Login(settings.UserName, settings.Password, "pc"));
            Assert.Equal(settings.UserName, LoginResStaticWebData.Loginusername);
            Assert.Equal("用户名或密码错误", await LoginCls.Instance.Login(settings.UserName, settings.Password + "x", "pc"));
        }

        [Fact]
        public async Task A_refusal_with_status_minus_9_gives_no_ok()
        {
            using var server = Serve(ctx => "{\"status\":-9}", out string root);
            HttpManager.Instance.apiOptions.BaseUrl = new Uri(root);

            // A refusing status is returned as its number in text, here "-9".
            Assert.Equal("-9", await LoginCls.Instance.Login("demo", "demo123", "pc"));
        }

        [Fact]
        public async Task An_unreachable_server_gives_the_network_message_and_no_login()
        {
            HttpManager.Instance.apiOptions.BaseUrl = new Uri($"http://127.0.0.1:{FreePort()}/");

            // With nothing listening, the string overload returns the network notice and the
            // overload without a client type returns false.
            Assert.Equal(Notify.NotifyMsg.Network, await LoginCls.Instance.Login("demo", "demo123", "pc"));
            Assert.False(await LoginCls.Instance.Login("demo", "demo123"));
        }
    }
}
