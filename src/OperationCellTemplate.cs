/*
 * A grid cell whose delete button removes the cell's own row from the grid.
 */
using CPF;
using CPF.Controls;
using CPF.Design;
using CPF.Drawing;

namespace LRCJQ
{
    [DesignerLoadStyle("res://CPFManager/Stylesheet1.css")]
    public class OperationCellTemplate : DataGridCellTemplate
    {
        protected override void InitializeComponent()
        {
            Background = Brushes.Transparent;
            Button deleteDataBtn = new Button
            {
                IconFont = "\ue7e5",
                Foreground = Colors.Red,
                Margin = new Thickness(20, 3, 0, 3),
                FontSize = 16,
                Cursor = new WindowCursor(AppCursorType.Hand),
                ToolTip = "删除",
            };
            deleteDataBtn.Click.Subscribe((a, b) =>
            {
                TaskItem deleteDataRow = this.DataRow as TaskItem;
                this.DataControl.RemoveDataRow(deleteDataRow);
            });
            Children.Add(deleteDataBtn);
        }
    }
}
