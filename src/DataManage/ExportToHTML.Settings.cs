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

        /// <summary>Settings left unmade, to be mended before another is added: none, as an HTML setting is whole once saved.</summary>
        private Task<List<HTMLModel>> GetOldData() => Task.FromResult(new List<HTMLModel>());

        private void DelConfig(string sheetName)
        {
            GetListConfigName().RemoveAll(m => m.SheetName == sheetName);
            ExportSettings.Save();
        }

        private string TargetUrlPath(string file) => new Uri(file).AbsoluteUri;
    }
}
