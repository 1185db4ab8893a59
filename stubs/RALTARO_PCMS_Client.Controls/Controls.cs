// Replacement for RALTARO_PCMS_Client.Controls (no registry serves it), written from the export pages' calls:
// the tip message, its confirm answer and the folder pick box, over the CPF stand-in's windows.
using CPF;
using CPF.Controls;

namespace RALTARO_PCMS_Client.Controls
{
    public enum DialogResult { Affirmative, Negative }

    /// <summary>Tip messages: each shows as a message box.</summary>
    public static class OVERMessage
    {
        static CPF.Controls.MessageBox last;

        /// <summary>Until when the next tip is meant to stay up.</summary>
        public static DateTime MessageTipResTime { get; set; }

        public static void Show(string message) => Show(message, 0);

        /// <summary>Shows the tip; with a time, it closes itself after that many milliseconds.</summary>
        public static void Show(string message, int milliseconds)
        {
            CPF.Controls.MessageBox.Show(message);
            var box = last = UiSession.Current.Windows.OfType<CPF.Controls.MessageBox>().LastOrDefault();
            if (milliseconds > 0)
                Task.Delay(milliseconds).ContinueWith(_ => { lock (UiSession.Lock) box?.Close(null); });
        }

        public static void Close() => last?.Close(null);

        /// <summary>Asks the question and waits for the answer: the loop's commands run until the box closes.</summary>
        public static DialogResult Confirm(string message)
        {
            var answer = CPF.Controls.MessageBox.Shared.Show(null, message, "", CPF.UnitlyForm.MessageBoxButtons.OKCancel);
            string line;
            while (!answer.IsCompleted && (line = Console.ReadLine()) != null)
                UiSession.Run(line);
            return answer.IsCompleted && answer.Result == "确定" ? DialogResult.Affirmative : DialogResult.Negative;
        }
    }

    /// <summary>A box that shows its placeholder (then the folder chosen); a click asks for the folder and raises Selected with its path.</summary>
    public class FolderPickBox : Control
    {
        public FolderPickBox()
        {
            Click += async (s, e) =>
            {
                var chosen = await CPF.Dialogs.CommonDialog.ShowOpenFileDialog(Window.GetWindow(this), PlaceholderText);
                if (chosen == null) return;
                Content = chosen[0];
                RaiseEvent(nameof(Selected), chosen[0]);
            };
        }

        public string PlaceholderText { get => GetValue<string>(); set { SetValue(value); Content ??= value; } }

        public UIEvent<string> Selected { get => Ev<string>(); set { } }
    }
}
