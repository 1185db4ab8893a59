using CPF;

namespace LRCJQ.DataManage
{
    /// <summary>The HTML page's settings: the saved HTML settings (ExportSettings), and the one at _selIndex.</summary>
    public partial class ExportToHTML
    {
        private UIElement uiXaml => this;

        private HTMLModel Selected => _listHTMLModel != null && _selIndex >= 0 && _selIndex < _listHTMLModel.Count ? _listHTMLModel[_selIndex] : null;

        private string SheetName => Selected?.SheetName ?? "";

        private string TemplateId => Selected?.TemplateId;

        private List<HTMLModel> GetListConfigName() => ExportSettings.Models.listHTMLModel;

        private void UpdateConfigFile(List<HTMLModel> list)
        {
            ExportSettings.Models.listHTMLModel = list;
            ExportSettings.Save();
        }

        /// <summary>The settings saved so far: a new one is asked for only when there are none.</summary>
        private Task<List<HTMLModel>> GetOldData() => Task.FromResult(GetListConfigName());

        private void DelConfig(string sheetName)
        {
            GetListConfigName().RemoveAll(m => m.SheetName == sheetName);
            ExportSettings.Save();
        }

        private string TargetUrlPath(string file) => new Uri(file).AbsoluteUri;
    }
}
