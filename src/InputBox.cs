/*
 * A prompt window: callers hook the public inputButton's Click and read or preset the text through
 * defaultInput.
 */
using CPF.Controls;

namespace LRCJQ
{
    /// <summary>
    /// 输入框：提示、文本框和确定按钮；确定按钮的处理由调用方挂接
    /// </summary>
    public class InputBox : Window
    {
        string prompt;
        TextBox textBox;
        public Button inputButton;

        /// <summary>
        /// 文本框的内容
        /// </summary>
        public string defaultInput
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public InputBox(string title, string prompt)
        {
            this.Title = title;
            this.prompt = prompt;
            // Runs after prompt is assigned, because the first TextBlock takes its text from it.
            InitializeComponent();
        }

        protected override void InitializeComponent()
        {
            Children.Add(new TextBlock { Text = prompt });
            Children.Add(textBox = new TextBox { Name = "inputText" });
            Children.Add(inputButton = new Button { Name = "inputButton", Content = "确定" });
        }
    }
}
