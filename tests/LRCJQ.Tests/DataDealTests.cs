/*
 * Drives the data-processing window and the task grid's cells through UiSession. Its Execute takes
 * text commands such as "click <label>" and returns what the UI displayed. The first test opens a
 * CreateTask form, adds an encoding step, changes its setting, then double-clicks the step's
 * editor to duplicate the step. The second test shows a grid whose cells show a row's number in a
 * message and delete the row.
 */
using System.Text;
using CPF;
using CPF.Controls;
using LRCJQ;
using Xunit;

namespace LRCJQ.Tests
{
    /// <summary>
    /// The data-processing window and its step editors, and the task rows' grid cells, driven through the
    /// UI stand-in's commands.
    /// </summary>
    public class DataDealTests
    {
        [Fact]
        public void TheFieldEditorAddsThePickedStepAndACopyOfADoubleClickedOneAndTheEncodingEditorTakesItsSetting()
        {
            // On .NET Core only a few encodings are built in, so the code-pages provider is needed
            // for gb2312 and big5.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            using var ui = UiSession.Begin();
            new Window { Content = new CreateTask("组") }.Show();

            ui.Execute("click 数据处理");
            var steps = ((DataDealWindow)ui.Front).DataDealList;
            ui.Execute("click 编码转换");
            var step = Assert.Single(steps);
            Assert.Equal(("Name", "编码转换"), step[0]);

            // Opening the editor a second time shows the new step's default choice as selected.
            Assert.Contains("selected=\"转换成UTF-8\"", ui.Execute("click 数据处理"));
            ui.Execute("click 转换成GB2312编码");
            Assert.Contains(("Encoding", "gb2312"), step);
            ui.Execute("click 转换成BIG5编码");
            Assert.Contains(("Encoding", "big5"), step);
            var editor = ((Window)ui.Front).Find<ListBox>("changeItem").FindParent<EncodingForm>();
            // Double-clicking the editor appends a copy of its step. The copy is equal element by
            // element but is a separate collection, so editing one doesn't change the other.
            editor.RaiseEvent(nameof(UIElement.DoubleClick), new RoutedEventArgs(editor));
            Assert.Equal(2, steps.Count);
            Assert.NotSame(step, steps[1]);
            Assert.Equal(step, steps[1]);
        }

        [Fact]
        public void GridCellsDeleteTheirRowAndShowTheirData()
        {
            using var ui = UiSession.Begin();
            var grid = new DataGrid();
            grid.AddDataColumn("采集数据", "Number", 150, typeof(DataPreviewCellTemplate));
            grid.AddDataColumn("操作", "Cpt", 300, typeof(OperationCellTemplate));
            grid.Datas = new List<TaskItem> { new TaskItem { TaskName = "a", Number = 12 }, new TaskItem { TaskName = "b", Number = 34 } };
            var window = new Window();
            window.Children.Add(grid);
            window.Show();

            // Clicking the cell showing 34 raises a message with that value; the next command
            // closes it.
            Assert.Contains("#Message \"34\"", ui.Execute("click 34"));
            ui.Execute("close");
            // Deleting removes row a, leaving b as the only item.
            ui.Execute("click 删除");
            Assert.Equal("b", Assert.IsType<TaskItem>(Assert.Single(grid.Datas)).TaskName);
        }
    }
}
