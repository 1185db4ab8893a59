/*
 * Dialog that asks for the start, end and step of a numeric range (defaults 0, 20 and 1) in public
 * boxes the caller reads afterwards; confirm closes with result true, cancel with none.
 */
using CPF;
using CPF.Controls;
using CPF.Drawing;

namespace LRCJQ
{
    public class CreateStartUrlsKey : Window
    {
        public NumericUpDown numStartNum;
        public NumericUpDown numEndNum;
        public NumericUpDown numStepLength;
        protected override void InitializeComponent()
        {
            Locate = WindowLocate.CenterScreen;
            Size = new Size(400, 145);
            HideMaximizeBox = true;
            HideMinimizeBox = true;
            HideMenuBox = true;
            Title = "构造批量网址规则";
            Padding = Thickness.One;
            Content = new StackPanel
            {
                Children =
                {
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Margin=new Thickness(10d,10d,10d,10d),
                        Children=
                        {
                            new TextBlock
                            {
                                HorizontalAlignment = HorizontalAlignment.Right,
                                Text="起始数",
                                Width=35,
                                VerticalAlignment = VerticalAlignment.Center,
                            },
                            (numStartNum??=new NumericUpDown
                            {
                                Name = "numStartNum",
                                HorizontalAlignment = HorizontalAlignment.Right,
                                Width=70,
                                Margin=new Thickness(10d,0d,0d,0d),
                                Value=0
                            }),
                            new TextBlock
                            {
                                HorizontalAlignment = HorizontalAlignment.Right,
                                Text="结束数",
                                Width=35,
                                Margin=new Thickness(10d,0d,0d,0d),
                                VerticalAlignment = VerticalAlignment.Center,
                            },
                            (numEndNum??=new NumericUpDown
                            {
                                Name = "numEndNum",
                                HorizontalAlignment = HorizontalAlignment.Right,
                                Width=70,
                                Margin=new Thickness(10d,0d,0d,0d),
                                Value=20
                            }),
                            new TextBlock
                            {
                                HorizontalAlignment = HorizontalAlignment.Right,
                                Text="步长",
                                Width=35,
                                Margin=new Thickness(10d,0d,0d,0d),
                                VerticalAlignment = VerticalAlignment.Center,
                            },
                            (numStepLength??=new NumericUpDown
                            {
                                Name = "numStepLength",
                                HorizontalAlignment = HorizontalAlignment.Right,
                                Width=70,
                                Margin=new Thickness(10d,0d,0d,0d),
                                Value=1
                            }),
                        }
                    },
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Margin=new Thickness(0d,10d,10d,0d),
                        Children =
                        {
                            new Button
                            {
                                Width = 75d,
                                Content="确定",
                                Events =
                                {
                                    { Button.ClickEvent,btnSure_Click }
                                }
                            },
                            new Button
                            {
                                Width = 75d,
                                Margin=new Thickness(10d,0d,0d,0d),
                                Content="取消",
                                Events =
                                {
                                    { Button.ClickEvent,btnCancle_Click }
                                }
                            }
                        }
                    }
                }
            };
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        private void btnSure_Click(CpfObject a, object b)
        {
            this.Close(true);
        }

        private void btnCancle_Click(CpfObject a, object b)
        {
            this.Close();
        }
    }
}
