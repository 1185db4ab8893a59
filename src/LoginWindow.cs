/*
 * Runs the login dialog: on initialization it wires the login button, popup button, both
 * checkboxes and the Enter key to handlers, restores the checkbox states from the login cache and
 * fills the username and password from a saved entry matched to the first network interface's MAC
 * address. The two text boxes bind two-way to properties that read and write the AppModel's user
 * model, so typed text is what the login call receives. A successful login saves the checkbox
 * states and credentials, opens MainWindow with the same contexts and closes this window. The
 * checkbox handlers stop automatic login from staying on without remember password.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Input;
using CPF.Mvvm;
using LRCJQ.Models;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Window = CPF.Controls.Window;
using System.Net.NetworkInformation;
using UIElement = CPF.UIElement;

namespace LRCJQ
{
    public class LoginWindow : Window
    {
        CheckBox rememberPassword;
        CheckBox automaticLogin;
        AppModel model = new AppModel();
        /// <summary>
        /// Wraps the model's user fields, so the two-way text box bindings read and write the model
        /// directly.
        /// </summary>
        private string UserName
        {
            get { return model.userModel.UserName; }
            set { model.userModel.UserName = value; }
        }
        private string PassWord
        {
            get { return model.userModel.Password; }
            set { model.userModel.Password = value; }
        }
        protected override void InitializeComponent()
        {
            CPF.Resources.ResourceLoader.LoadFromClassKey(this);
        }

        protected override void OnInitialized()
        {
            CloseButton.IsVisible = true;
            var button = FindItem<Button>("Button");
            button.Commands.Add(nameof(Button.Click), LoginButton_Click);
            automaticLogin = FindItem<CheckBox>("自动登录");
            rememberPassword = FindItem<CheckBox>("记住密码");
            // Blocks until the cache task finishes; only the first cached entry is used for the
            // checkbox states.
            var loginCache = LoginCls.GetLoginCache().Result;

            // With no cache entry the text falls back to "false"; stored values come from
            // bool.ToString, such as "True", which bool.Parse accepts.
            automaticLogin.IsChecked = bool.Parse(loginCache.FirstOrDefault()?.AutomaticLogin ?? "false");
            rememberPassword.IsChecked = bool.Parse(loginCache.FirstOrDefault()?.RememberPassword ?? "false");

            Commands.Add(nameof(KeyUp), nameof(WinKeyDown), this, CommandParameter.EventSender, CommandParameter.EventArgs);
            FindItem("弹出按钮").Commands.Add(nameof(Button.Click), PopupButton_Click);
            automaticLogin.Commands.Add(nameof(CheckBox.Click), AutomaticLogin_Click);
            rememberPassword.Commands.Add(nameof(CheckBox.Click), RememberPassword_Click);
            // Picks the saved entry whose LocalMac equals the first interface's address string; if
            // none matches, the fields keep the model's values.
            var setModel = LoginCls.GetLocalHashSet().FirstOrDefault(t => t.LocalMac == NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault()?.GetPhysicalAddress().ToString());
            if (setModel != null)
            {
                UserName = setModel.Username;
                PassWord = setModel.Password;
            }
            // Bound after the assignments above, so the boxes open showing any restored
            // credentials.
            FindItem<TextBox>("账号").Bind(TextBox.TextProperty, this, nameof(UserName), BindingMode.TwoWay);
            FindItem<TextBox>("密码").Bind(TextBox.TextProperty, this, nameof(PassWord), BindingMode.TwoWay);

            // Auto-login needs both boxes checked and runs before base.OnInitialized.
            if (automaticLogin.IsChecked == true&& rememberPassword.IsChecked == true)
            {
                LoginButton_Click(button, null);
            }
            base.OnInitialized();
        }
        async void LoginButton_Click(CpfObject s, object e)
        {
            LoadingAllert.Default.SetAnimation(AnimationType.Rotate).Start();
            LoadingAllert.Default.Blur = 5;
            var loginInfo = await LoginCls.Instance.Login(UserName, PassWord);
            if (loginInfo)
            {
                // A null state becomes false, so the saved text is "False" rather than an empty
                // string, which bool.Parse would reject on the next start.
                automaticLogin.IsChecked = automaticLogin.IsChecked ?? false;
                //记下本次两个勾选框的状态（取消勾选后下次不再自动登录），密码只在记住密码时记下
                var setModel = new SetModel() { Id = Guid.NewGuid().ToString().Replace("-", ""), AutomaticLogin = automaticLogin.IsChecked.ToString(), RememberPassword = (rememberPassword.IsChecked == true).ToString(), Username = UserName, Password = rememberPassword.IsChecked == true ? PassWord : "" };
                LoginCls.SaveLoginCache(setModel);
                new MainWindow() { DataContext = DataContext, CommandContext = CommandContext }.Show();
                Close();
            }
            else
            {
                MessageBox.ShowSync("登录失败");
                // On failure the overlay is hidden so the user can retry; on success it stays
                // until the window closes.
                LoadingAllert.Hide();
            }
        }
        void WinKeyDown(CpfObject obj, KeyEventArgs eventArgs)
        {
            if (eventArgs.Key == Keys.Enter)
            {
                // Enter anywhere in the window runs the same login as the button.
                LoginButton_Click(obj, eventArgs);
            }
        }
        void PopupButton_Click(CpfObject s, object e)
        {
            FindItem<TextBox>("账号").CurrentPopup.Show();
        }
        void AutomaticLogin_Click(CpfObject s, object e)
        {
            var checkBox = s as CheckBox;

            if (checkBox != null)
            {
                if (checkBox.IsChecked == true)
                {
                    rememberPassword.IsChecked = true;
                }
            }
        }
        void RememberPassword_Click(CpfObject s, object e)
        {
            var checkBox = s as CheckBox;
            if (checkBox != null)
            {
                if (checkBox.IsChecked == false)
                {
                    automaticLogin.IsChecked = false;
                }
            }
        }
    }
}
