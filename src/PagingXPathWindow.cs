/*
 * Asks for the next-page XPath, bound two-way to PagingXPath; OK requires it to be non-empty, and
 * Cancel sets it to null.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Platform;
using System;

namespace LRCJQ
{
    public class PagingXPathWindow : Window
    {
        public string PagingXPath { get; set; }

        protected override void InitializeComponent()
        {
            this.Icon = new Bitmap("avares://CPFManager/Resources/Curl.ico");
            this.Background = Brushes.GhostWhite;
            this.Title = "分页地址识别";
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

            mainPanel.Children.Add(new Label { Content = "生成分页XPath路径", Foreground = new SolidColorBrush(new Color(56, 98, 161)), FontSize = 12, FontWeight = CPF.Text.FontWeight.Bold });

            ContentControl labelPagingXPath = new ContentControl
            {
                Content = "点击下一页的XPath路径：",
                Margin = new Thickness(0, 10, 0, 0),
            };
            TextBox txtPagingXPath = new TextBox
            {
                Name = "txtPagingXPath",
                Bounds = new Rectangle(0, 40, 460, 30),
                Padding = new Thickness { Vertical = 5, Horizontal = 10 },
                Border = new Pen() { Brush = Colors.GhostWhite, Thickness = 1 },
                DataContext = PagingXPath,
            };
            txtPagingXPath.ControlTemplate = new levelTwoVideoGroup();
            mainPanel.Bind(StackPanel.DataContextProperty, this, nameof(PagingXPath), BindingMode.TwoWay);
            txtPagingXPath.Bind(TextBox.TextProperty, this, nameof(PagingXPath), BindingMode.TwoWay);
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
                if (string.IsNullOrEmpty(PagingXPath) == true)
                {
                    MessageBox.Show("请先输入分页标签路径！");
                    return;
                }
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
                PagingXPath = null;
                this.Close();
            });
            panelButtons.Children.Add(btnDecide);
            panelButtons.Children.Add(btnCancel);

            mainPanel.Children.Add(labelPagingXPath);
            mainPanel.Children.Add(txtPagingXPath);

            mainPanel.Children.Add(panelButtons);

            this.Children.Add(mainPanel);
        }

        protected override void OnInitialized()
        {
        }
    }
}
