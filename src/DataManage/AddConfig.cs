using CPF.Controls;

namespace LRCJQ.DataManage
{
    /// <summary>The new-setting dialog of the HTML page: 确定 saves an HTML setting under the name typed and closes with DialogResult true.</summary>
    public class AddConfig : Window
    {
        readonly TextBox txtConfigName = new TextBox { Name = "txtConfigName" };

        public AddConfig()
        {
            Title = "添加配置";
            var ok = new Button { Content = "确定" };
            ok.Click += (s, e) => Save();
            Children.Add(new Label { Text = "配置名称：" });
            Children.Add(txtConfigName);
            Children.Add(ok);
        }

        void Save()
        {
            string name = txtConfigName.Text;
            ExportSettings.Models.listHTMLModel.Add(new HTMLModel { ExportName = name, SheetName = name, ModelName = name });
            ExportSettings.Save();
            DialogResult = true;
            Close();
        }
    }
}
