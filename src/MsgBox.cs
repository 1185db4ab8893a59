/*
 * Shows a CPF popup with a text message and hides it after a delay, three seconds by default. The
 * async void overloads return to the caller at once, and the hide is queued to the UI thread
 * through CpfApp.RunForUI.
 */
using CPF.Controls;

namespace LRCJQ
{
    public class MsgBox
    {
        public static void ShowPopup(string _message)
        {
            ShowPopup(_message, TimeSpan.FromSeconds(3));
        }


        public static async void ShowPopup(string _message, TimeSpan ts)
        {
            ShowPopup(_message, ts, null);
        }
        public static async void ShowPopup(string _message, TimeSpan ts, Control c)
        {
            var popup = new Popup { Child = new TextBlock { Text = _message } };
            if (c == null) popup.Show(); else popup.Show(c);
            await Task.Delay(ts);
            CPF.CpfApp.RunForUI(o => popup.Hide(), null);
        }
    }
}
