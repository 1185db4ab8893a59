using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using CPF;
using CPF.Controls;
using MySqlConnector;
using RALTARO_PCMS_Client.Controls;

namespace LRCJQ.DataManage
{
    public partial class ExportToMySQL
    {
        /// <summary>The columns of the mapping grid.</summary>
        static readonly string[] ColData = { "FieldId", "FieldName", "SqlConfigName", "ListName", "TabelName", "SheetIndex", "FieldType", "SubType",
            "ImgWidthLimit", "DefaultValue", "IsJson", "RichText", "TitleSplit", "NoImage", "RemoveCode", "RemoveLine", "RemoveStyle", "RemoveSpace" };

        /// <summary>What RenderImage draws: the page itself.</summary>
        UIElement uiXaml => this;

        /// <summary>The chosen setting's config file, and its template.</summary>
        string SheetName => Chosen?.SheetName;
        string TemplateId => Chosen?.TemplateId;
        MySQLModel Chosen => _listMySQLModel != null && _selIndex >= 0 && _selIndex < _listMySQLModel.Count ? _listMySQLModel[_selIndex] : null;

        /// <summary>The saved MySQL settings.</summary>
        static List<MySQLModel> GetListConfigName() => ExportSettings.Models.listMySQLModel ??= new List<MySQLModel>();

        static void UpdateConfigFile(List<MySQLModel> list)
        {
            ExportSettings.Models.listMySQLModel = list;
            ExportSettings.Save();
        }

        /// <summary>Removes the setting whose config file is sheetName, and that file.</summary>
        static void DelConfig(string sheetName)
        {
            UpdateConfigFile(GetListConfigName().Where(m => m.SheetName != sheetName).ToList());
            if (File.Exists(sheetName)) File.Delete(sheetName);
        }

        /// <summary>Settings left unmade (saved, their table config missing): they must be mended before another is added.</summary>
        static Task<List<MySQLModel>> GetOldData() => Task.FromResult(GetListConfigName().Where(m => !File.Exists(m.SheetName)).ToList());

        /// <summary>
        /// The BulletinID a config gives a query's output: the default of the query's "BulletinID" mapping field
        /// (among cols, "*" = all); "" when it has none.
        /// </summary>
        static string GetJsonToContent(string name, string[] cols, TableConfigModel config) =>
            config.ListSqlForDataTable.Where(e => e.Name == name).SelectMany(e => e.ListMappingField)
                .Where(f => f.FieldName == "BulletinID" && (cols.Contains("*") || cols.Contains(f.FieldName)))
                .Select(f => f.DefaultValue).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "";

        /// <summary>The database options of the page: the kinds LoadTables reads, shown by SheetName, each with its connection (sql).</summary>
        static DataTable GetDataTableToConfig(IList grid)
        {
            var options = new DataTable();
            options.Columns.Add("SheetName");
            options.Columns.Add("sql");
            foreach (string kind in new[] { "MySql", "SQL Server" }) options.Rows.Add(kind, ConnStringHelper.GetConnString(kind));
            return options;
        }

        /// <summary>
        /// Writes the task's rows into the chosen setting's table on its server with ExportGo's commands (their
        /// names quoted for MySQL), through its mapping: every collected field, each to the column of its own
        /// name, when it has none (LoadAllFields). A failure is shown and stops the generation.
        /// </summary>
        async Task<bool> WriteTaskRows()
        {
            try
            {
                var export = new ExportGo(_mySQLModel);
                if (_mySQLModel.ListMappingField == null || _mySQLModel.ListMappingField.Count == 0) await ExportGo.LoadAllFields(export);
                var helper = new ExportDbHelper(() => new MySqlConnection(_mySQLModel.ConnString));
                foreach (ExportCmd cmd in export.ListCmds)
                    await helper.ExecuteNonQueryAsync(new ExportSql(Regex.Replace(cmd.SQL.Text, @"\[((?:[^\]]|\]\])*)\]", m => "`" + m.Groups[1].Value.Replace("]]", "]").Replace("`", "``") + "`"), cmd.SQL.Values));
                return true;
            }
            catch (Exception ex)
            {
                OVERMessage.Show(ex.Message, 5000);
                return false;
            }
        }

        /// <summary>
        /// The MySQL page's new-setting dialog (添加数据库): server, port, user, password, database and table. It is
        /// refused when a box is empty or the same server, port, database and table is saved; else the setting is
        /// saved with its table config (one query reading the table) and DialogResult is true.
        /// </summary>
        class AddConfig : Window
        {
            readonly MySQLModel model = new MySQLModel();
            readonly TextBox server = new TextBox { Name = "txtServer" }, port = new TextBox { Name = "txtPort" }, user = new TextBox { Name = "txtUser" },
                password = new PasswordBox { Name = "txtPassword" }, database = new TextBox { Name = "txtDatabase" }, table = new TextBox { Name = "txtTable" };

            public AddConfig()
            {
                Title = "添加数据库";
                (server.Text, port.Text, user.Text) = (model.Server, model.Port.ToString(), model.UserName);
                foreach (var box in new[] { server, port, user, password, database, table }) Children.Add(box);
                var save = new Button { Name = "btnSave", Content = "保存" };
                save.Click += (s, e) => Save();
                Children.Add(save);
            }

            void Save()
            {
                if (new[] { server, port, user, database, table }.Any(b => b.Text.Trim() == "") || !int.TryParse(port.Text, out int p))
                {
                    MessageBox.Show("请填写服务器、端口、用户名、数据库和数据表");
                    return;
                }
                (model.Server, model.Port, model.UserName, model.PassWord, model.DbName, model.TableName) = (server.Text.Trim(), p, user.Text.Trim(), password.Text, database.Text.Trim(), table.Text.Trim());
                List<MySQLModel> list = GetListConfigName();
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
                UpdateConfigFile(list);
                DialogResult = true;
                Close();
            }
        }
    }
}
