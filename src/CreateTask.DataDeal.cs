using CPF;
using CPF.Controls;

namespace LRCJQ
{
    public partial class CreateTask
    {
        /// <summary>
        /// 数据处理：打开列表行字段的数据处理窗口。选中步骤类型时加入该类型的新步骤，双击已有步骤时加入其设置的副本。
        /// The field is the first of the task's first page; a page with none gets one, "内容", the row's text.
        /// </summary>
        async void OpenDataDeal(CpfObject sender, object e)
        {
            TaskModel.FieldModel field = taskModel.Pages[0].FieldsOrContent()[0];
            field.DataDealList ??= new List<Collection<(string, string)>>();
            DataDealWindow window = new DataDealWindow(field.DataDealList);
            object chosen = await window.ShowDialog(FindParent<Window>());
            if (chosen is int tag) field.DataDealList.Add(new Collection<(string, string)> { ("Name", window.StepName(tag)) });
            else if (chosen is Collection<(string, string)> copy) field.DataDealList.Add(copy);
        }
    }
}
