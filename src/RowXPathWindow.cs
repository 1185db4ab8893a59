/*
 * Edits the page's RowXPath: the box starts with its value, OK writes a non-empty entry back, and
 * Cancel changes nothing.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Platform;

namespace LRCJQ
{
    public class RowXPathWindow : Window
    {
        private TaskModel.Page _page;
        public RowXPathWindow(TaskModel.Page _page)
        {
            this._page = _page;
        }
        protected override void InitializeComponent()
        {
            this.Icon = new Bitmap("avares://CPFManager/Resources/Curl.ico");

            this.Background = Brushes.GhostWhite;
            this.Title = "TableHeader Xpath";
            this.Width = 500;
            this.Height = 300;
            this.Left = (Desktop.Width - Width) / 2;
            this.Top = (Desktop.Height - Height) / 2;
            this.Padding = new Thickness(1);
            StackPanel mainPanel = new StackPanel
            {
                Margin = new Thickness { Horizontal = 5, Vertical = 10 },
                Orientation = Orientation.Vertical,
                Padding = new Thickness(10),
            };

            mainPanel.Children.Add(new Label { Content = "请输入行标签XPath路径", Foreground = new SolidColorBrush(new Color(56, 98, 161)), FontSize = 12, FontWeight = CPF.Text.FontWeight.Bold });

            ContentControl labelRowXPath = new ContentControl
            {
                Content = "行标签XPath路径：",
                Margin = new Thickness(0, 10, 0, 0),
            };
            TextBox txtRowXPath = new TextBox
            {
                Name = "txtRowXPath",
                Bounds = new Rectangle(0, 40, 460, 30),
                Padding = new Thickness { Vertical = 5, Horizontal = 10 },
                Text = _page.RowXPath,
                Border = new Pen() { Brush = Colors.GhostWhite, Thickness = 1 }
            };
            txtRowXPath.ControlTemplate = new levelTwoVideoGroup();

            StackPanel panelButtons = new StackPanel
            {
                Margin = new Thickness { Horizontal = 10, Vertical = 10 },
                Orientation = Orientation.Horizontal,
            };
            Button btnDecide = new Button
            {
                Width = 100,
                Height = 30,
                Background = Colors.DodgerBlue,
                Foreground = Colors.White,
                Padding = new Thickness { Horizontal = 30, Vertical = 4 },
                Content = "确定"
            };
            btnDecide.Click.Subscribe((s, e) =>
            {
                if (string.IsNullOrEmpty(txtRowXPath.Text) == true)
                {
                    MessageBox.Show("请先输入行标签路径！");
                    return;
                }
                _page.RowXPath = txtRowXPath.Text;
                this.Close();
            });
            Button btnCancel = new Button
            {
                Width = 100,
                Height = 30,
                Margin = new Thickness { Left = 20 },
                Background = Colors.DodgerBlue,
                Foreground = Colors.White,
                Padding = new Thickness { Horizontal = 30, Vertical = 4 },
                Content = "取消"
            };
            btnCancel.Click.Subscribe((s, e) =>
            {
                this.Close();
            });
            panelButtons.Children.Add(btnDecide);
            panelButtons.Children.Add(btnCancel);

            mainPanel.Children.Add(labelRowXPath);
            mainPanel.Children.Add(txtRowXPath);

            mainPanel.Children.Add(panelButtons);

            this.Children.Add(mainPanel);
        }
        protected override void OnInitialized()
        {

        }
    }
}
