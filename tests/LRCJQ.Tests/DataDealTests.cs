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
        public async Task DataDealWindowGivesATagOrACopyOfAStepAndItsEditorsTakeTheirSettings()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            using var ui = UiSession.Begin();
            var encoding = new Collection<(string, string)> { ("Name", "编码转换") };
            var steps = new List<Collection<(string, string)>> { encoding, new() { ("Name", "内容截取") } };

            var window = new DataDealWindow(steps);
            var closed = window.ShowDialog(null);
            Assert.Contains("selected=\"转换成UTF-8\"", ui.TakeOutput());
            ui.Execute("click 转换成GB2312编码");
            Assert.Contains(("Encoding", "gb2312"), encoding);
            ui.Execute("click 转换成BIG5编码");
            Assert.Contains(("Encoding", "big5"), encoding);
            var editor = window.Find<ListBox>("changeItem").FindParent<EncodingForm>();
            editor.RaiseEvent(nameof(UIElement.DoubleClick), new RoutedEventArgs(editor));
            var copy = Assert.IsType<Collection<(string, string)>>(await closed);
            Assert.NotSame(encoding, copy);
            Assert.Equal(encoding, copy);

            var picker = new DataDealWindow(steps);
            var picked = picker.ShowDialog(null);
            ui.Execute("click 内容截取");
            Assert.Equal(104, await picked);
            Assert.Equal("内容截取", picker.StepName(104));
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

            Assert.Contains("#Message \"34\"", ui.Execute("click 34"));
            ui.Execute("close");
            ui.Execute("click 删除");
            Assert.Equal("b", Assert.IsType<TaskItem>(Assert.Single(grid.Datas)).TaskName);
        }
    }
}
