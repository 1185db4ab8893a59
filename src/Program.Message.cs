using CPF.Controls;

namespace LRCJQ
{
    partial class Program
    {
        /// <summary>
        /// Tells the user something in a message box.
        /// </summary>
        public static void ShowMessage(string text)
        {
            MessageBox.Show(text);
        }
    }
}
