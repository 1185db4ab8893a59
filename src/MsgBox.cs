using CPF.Controls;

namespace LRCJQ
{
    public class MsgBox
    {
        public static void ShowPopup(string _message)
        {
        }


        public static async void ShowPopup(string _message, TimeSpan ts)
        {
        }
        public static void ShowPopup(string _message, TimeSpan ts, Control c)
        {
        }
    }
}
