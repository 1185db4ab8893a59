/*
 * Drives LoginWindow through a UiSession. Execute sends text commands (type, click, close) to
 * named controls, Windows lists the open windows and TakeOutput returns what the session has
 * printed since the last call. Each test starts a StandIn on a free port, opens the login window
 * and waits with Until for a MainWindow or MessageBox, because login finishes asynchronously. A
 * module initializer moves Config.ConfigDir to a temporary folder before any test runs. The
 * remembered login written there by one window is what the next window reads.
 */
using System.Runtime.CompilerServices;
using CPF;
using CPF.Controls;
using LRCJQ.Net;
using SignInServer;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>The sign-in tests share the server address and the login cache: they run alone, one at a time.</summary>
    [CollectionDefinition("sign-in", DisableParallelization = true)]
    public class SignInCollection
    {
        /// <summary>The tests keep the program's settings (the login cache) in a folder of their own.</summary>
        [ModuleInitializer]
        internal static void OwnConfigDir() => Config.ConfigDir = Directory.CreateTempSubdirectory().FullName;
    }

    /// <summary>LoginWindow driven as a user does, against the sign-in stand-in run in this process.</summary>
    [Collection("sign-in")]
    public class LoginWindowTests
    {
        /// <summary>
        /// Sets the shared base address before the StandIn starts, and hands back the server so a
        /// test can dispose it midway and log in again with nothing listening.
        /// </summary>
        static StandIn Serve()
        {
            int port = LoginTests.FreePort();
            HttpManager.Instance.apiOptions.BaseUrl = new Uri($"http://127.0.0.1:{port}/");
            return new StandIn(StandIn.Load(Path.Combine(AppContext.BaseDirectory, "signin.json")), port);
        }

        /// <summary>The login window as Program.Main opens it, with the program's model to hand on.</summary>
        static LoginWindow Start(MainModel model = null)
        {
            // DataContext and CommandContext both get the model so the test can check that the
            // main window receives that same instance.
            var login = new LoginWindow { DataContext = model, CommandContext = model };
            login.Show();
            return login;
        }

        static async Task<T> Until<T>(Func<T> found) where T : class
        {
            // Polls every 50 ms, up to 300 times (about 15 seconds), then returns found's last
            // answer, which stays null if nothing appeared.
            for (int i = 0; i < 300 && found() == null; i++) await Task.Delay(50);
            return found();
        }

        [Fact]
        public async Task The_stand_ins_user_reaches_the_main_window_with_the_programs_model()
        {
            using var ui = UiSession.Begin();
            using var server = Serve();
            var model = new MainModel();
            var login = Start(model);
            ui.Execute("type 账号 demo");
            ui.Execute("type 密码 demo123");
            ui.Execute("click 登录");

            var main = await Until(() => ui.Windows.OfType<MainWindow>().FirstOrDefault());
            Assert.Same(model, main.DataContext);
            Assert.Same(model, main.CommandContext);
            Assert.True(login.IsClosed);
        }

        [Fact]
        public async Task A_wrong_password_or_no_server_shows_the_failure_and_stays()
        {
            using var ui = UiSession.Begin();
            // Not in a using block, because the test disposes the server halfway to make the
            // second login find no server.
            var server = Serve();
            var login = Start();
            ui.Execute("type 账号 demo");
            ui.Execute("type 密码 wrong");
            ui.Execute("click 登录");
            Assert.NotNull(await Until(() => ui.Windows.OfType<MessageBox>().FirstOrDefault()));
            // A failed login opens a MessageBox whose printed text carries the quoted "登录失败".
            Assert.Contains("\"登录失败\"", ui.TakeOutput());

            // The close command dismisses the message box so the next commands reach the login
            // window again.
            ui.Execute("close");
            server.Dispose();
            ui.Execute("type 密码 demo123");
            ui.Execute("click 登录");
            Assert.NotNull(await Until(() => ui.Windows.OfType<MessageBox>().FirstOrDefault()));
            Assert.Contains("\"登录失败\"", ui.TakeOutput());
            Assert.False(login.IsClosed);
            Assert.Empty(ui.Windows.OfType<MainWindow>());
        }

        [Fact]
        public async Task Automatic_login_is_remembered_and_the_next_start_logs_in_by_itself_until_it_is_unchecked()
        {
            using var ui = UiSession.Begin();
            // Reassigned after the no-server part, so it is disposed in finally rather than by a
            // using block.
            var server = Serve();
            try
            {
                var login = Start();
                var (automatic, remember) = (login.FindItem<CheckBox>("自动登录"), login.FindItem<CheckBox>("记住密码"));
                // Checking 自动登录 also checks 记住密码, and unchecking 记住密码 unchecks 自动登录; the third
                // click sets automatic login again before logging in.
                ui.Execute("click 自动登录");
                Assert.True(remember.IsChecked);
                ui.Execute("click 记住密码");
                Assert.False(automatic.IsChecked);
                ui.Execute("click 自动登录");
                ui.Execute("type 账号 demo");
                ui.Execute("type 密码 demo123");
                ui.Execute("click 登录");
                Assert.NotNull(await Until(() => ui.Windows.OfType<MainWindow>().FirstOrDefault()));
                ui.TakeOutput();

                var again = Start();
                // The next login window fills the account from the remembered login and logs in by
                // itself, so it closes and a second MainWindow opens.
                Assert.Contains("TextBox #账号 \"demo\"", ui.TakeOutput());
                Assert.True(await Until(() => again.IsClosed ? "closed" : null) != null);
                Assert.Equal(2, ui.Windows.OfType<MainWindow>().Count());

                // with no server the automatic login fails; unchecked, the next login is remembered as not automatic
                server.Dispose();
                var failed = Start();
                Assert.NotNull(await Until(() => ui.Windows.OfType<MessageBox>().FirstOrDefault()));
                ui.Execute("close");
                ui.Execute("click 自动登录");
                server = Serve();
                ui.Execute("click 登录");
                Assert.True(await Until(() => failed.IsClosed ? "closed" : null) != null);
                // The login after unchecking 自动登录 is remembered without it, so a fresh window
                // starts unchecked.
                Assert.False(Start().FindItem<CheckBox>("自动登录").IsChecked);
            }
            finally { server.Dispose(); File.Delete(Path.Combine(Config.ConfigDir, "LoginCache.json")); }
        }
    }
}
