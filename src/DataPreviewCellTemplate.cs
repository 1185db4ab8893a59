/*
 * A DataGrid cell template that shows the cell's value as text and, when the cell is clicked,
 * shows that same text in a message box.
 */
using CPF;
using CPF.Drawing;
using CPF.Styling;
using CPF.Controls;
using static CPF.Controls.Button;
using System.Resources;
using CPF.Design;

namespace LRCJQ
{
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public class DataPreviewCellTemplate : DataGridCellTemplate
    {
        /// <summary>
        /// Set in InitializeComponent and null until then, so ToString returns null before
        /// initialization.
        /// </summary>
        TextBlock tb;
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            Content = tb = new TextBlock { Text = CellValue?.ToString() };
        }
        protected override void OnInitialized()
        {
            base.OnInitialized();
            Click += DataPreviewCellTemplate_Click;
        }

        private void DataPreviewCellTemplate_Click(object sender, object e)
        {
            MessageBox.Show(tb.Text);
        }

        /// <summary>
        /// 单元格显示的数据
        /// </summary>
        public override string ToString() => tb?.Text;
    }
}
