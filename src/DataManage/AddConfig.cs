using CPF.Controls;

namespace LRCJQ.DataManage
{
    /// <summary>
    /// Adds a MySQL setting (添加数据库): server, port, user, password, database and table. It is refused when a
    /// box is empty or the same server, port, database and table is already saved; else it is saved with its
    /// table config (one query reading the table), and DialogResult is true.
    /// </summary>
    public class AddConfig : Window
    {
        readonly MySQLModel model = new MySQLModel();
        readonly TextBox server = new TextBox { Name = "txtServer" }, port = new TextBox { Name = "txtPort" }, user = new TextBox { Name = "txtUser" },
            password = new PasswordBox { Name = "txtPassword" }, database = new TextBox { Name = "txtDatabase" }, table = new TextBox { Name = "txtTable" };

        public AddConfig()
        {
            Title = "添加数据库";
            server.Text = model.Server;
            port.Text = model.Port.ToString();
            user.Text = model.UserName;
            foreach (var box in new[] { server, port, user, password, database, table }) Children.Add(box);
            var ok = new Button { Name = "btnSave", Content = "保存" };
            ok.Click += (s, e) => Save();
            Children.Add(ok);
        }

        void Save()
        {
            if (new[] { server, port, user, database, table }.Any(b => b.Text.Trim() == "") || !int.TryParse(port.Text, out int p))
            {
                MessageBox.Show("请填写服务器、端口、用户名、数据库和数据表");
                return;
            }
            List<MySQLModel> list = JsonDealCls.GetExportModels().listMySQLModel ?? new List<MySQLModel>();
            (model.Server, model.Port, model.UserName, model.PassWord, model.DbName, model.TableName) = (server.Text.Trim(), p, user.Text.Trim(), password.Text, database.Text.Trim(), table.Text.Trim());
            if (list.Any(m => string.Equals(m.Server, model.Server, StringComparison.OrdinalIgnoreCase) && m.Port == p
                && string.Equals(m.DbName, model.DbName, StringComparison.OrdinalIgnoreCase) && string.Equals(m.TableName, model.TableName, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show("该数据库配置已存在：" + model.DbName + "." + model.TableName);
                return;
            }
            model.ModelName = model.ExportName = model.DbName + "." + model.TableName;
            model.SheetName = Path.Combine(PathConfig.ConfigDir, "MySQL", $"{model.Server}_{p}_{model.ModelName}.json");
            Directory.CreateDirectory(Path.GetDirectoryName(model.SheetName));
            var query = new ExeSql { Name = "获取标题", SheetName = model.TableName, Sql = $"SELECT * FROM `{model.TableName.Replace("`", "``")}`" };
            File.WriteAllText(model.SheetName, JsonHelper.GetJson(new TableConfigModel { TabelName = model.TableName, ListSqlForDataTable = { query } }));
            list.Add(model);
            ExportModel models = JsonDealCls.GetExportModels();
            models.listMySQLModel = list;
            JsonDealCls.SaveExportModels(models);
            DialogResult = true;
            Close();
        }
    }
}
