/*
 * A wizard control that runs the SQL queries of a saved table setting against a chosen database
 * and turns each result into mapping rows and exported output. SelConfig keeps _listMySQLModel,
 * _selIndex and _mySQLModel in step with the setting combo box. Picking a database option runs
 * LoadTables, which builds mysqlhelper and lists that database's tables. Picking the export folder
 * stores a path, and picking the image folder runs Generate. Generate therefore needs mysqlhelper
 * from LoadTables, _mySQLModel from the selection and the DataView that OnInitialized stores in
 * IListData. Several helpers treat the setting combo box text as the path to the setting's JSON
 * file.
 */
using CPF;
using CPF.Controls;
using CPF.Design;
using CPF.Drawing;
using RALTARO_PCMS_Client.Controls;
using LRCJQ.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace LRCJQ.DataManage
{
	[DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
	public partial class ExportToMySQL : Control
	{
		private List<MySQLModel> _listMySQLModel;

		private MySQLModel _mySQLModel;

		private ComboBox ctb_SelConfig;

		private int _selIndex;

		private ComboBox ctb_DbOption;

		private ComboBox ctb_Table;

		private ExportWizard wizard;

		private ProgressBar pbWait;

		private Panel panel;

		private Panel panel2;

		private MySqlHelper mysqlhelper;

		private string _connString;

		private string _password;

		/// <summary>
		/// Option table built in OnInitialized; its default view feeds the database combo box, and
		/// its "sql" column feeds IListItems1.
		/// </summary>
		public DataTable dtGrid;

		/// <summary>
		/// Each read calls GetListConfigName afresh and each write goes through UpdateConfigFile;
		/// nothing is cached here.
		/// </summary>
		private List<MySQLModel> ListConfig
		{
			get
			{
				return GetListConfigName();
			}
			set
			{
				UpdateConfigFile(value);
			}
		}

		public MySQLModel mySQLModel { get => _mySQLModel; set => _mySQLModel = value; }

		public ComboBox cbbSelConfig { get; set; }

		/// <summary>
		/// Holds the DataView made in OnInitialized; Generate casts it back to DataView and appends
		/// mapping rows to it.
		/// </summary>
		public System.Collections.IList IListData { get; set; }

		public System.Collections.IList IlistComboboxTable { get; set; }

		public IList<string> IlistCombobox1 { get; set; }

		public System.Collections.IList IListItems1 { get; set; }

		public ExportToMySQL(List<MySQLModel> _listMySQLModel)
		{
			_selIndex = 0;
			this._listMySQLModel = _listMySQLModel;
			if (_listMySQLModel.Count > 0)
			{
				_mySQLModel = _listMySQLModel[_selIndex];
			}
		}

		/// <summary>
		/// When the list is not empty, _selIndex must lie in 0..Count-1, or indexing the list
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public ExportToMySQL(List<MySQLModel> _listMySQLModel, int _selIndex)
		{
			this._selIndex = _selIndex;
			this._listMySQLModel = _listMySQLModel;
			if (_listMySQLModel.Count > 0)
			{
				_mySQLModel = _listMySQLModel[_selIndex];
			}
		}

		protected override void InitializeComponent()
		{
			Children.Add(new Panel
			{
				Width = "100%",
				Height = "100%",
				Children =
				{
					new ExportWizard
					{
						PageMargin = new Thickness(10f),
						Width = "100%",
						Height = "100%",
						PageChildren =
						{
							new ExportPage
							{
								IsSelected = true
							}.SetContent("说明:\r\n•读取配置生成JSON文件", "仅代表配置参数统一, 最终内容需检查配置参数正确性")
							.AddChild(new Label { Text = "选择配置：" })
							.AddChild(new ComboBox
							{
								PlaceholderText = "请输入关键词...",
								DisplayMemberPath = "SheetName",
								Width = "100%",
								SelectedIndex = _selIndex,
								Commands =
								{
									{ nameof(ComboBox.SelectedIndex), (s, e) => SelConfig(s, (CPFPropertyChangedEventArgs)e) }
								}
							}.Assign(out ctb_SelConfig))
							.AddChild(new Label { Text = "选择数据库选项：" })
							.AddChild(new ComboBox
							{
								PlaceholderText = "请选择数据库选项...",
								Width = "100%",
								DisplayMemberPath = "SheetName",
								Commands =
								{
									{ nameof(ComboBox.SelectedIndex), (s, e) => LoadTables((ComboBox)s) }
								}
							}.Assign(out ctb_DbOption))
							.AddChild(new Label { Text = "选择数据表" })
							.AddChild(new ComboBox
							{
								PlaceholderText = "请选择数据表选项...",
								Width = "100%",
								DisplayMemberPath = "SheetName"
							}.Assign(out ctb_Table))
							.AddChild(new PasswordBox
							{
								PlaceholderText = "请输入连接MySQL密码，无密码请空白...",
								Width = "100%"
							})
							.AddChild(new Panel
							{
								Children =
								{
									new Label
									{
										Margin = new Thickness(5f),
										Text = "连接字符串示例：Server=127.0.0.1;port=3306;Database=Danji;Uid=root;Pwd="
									}
								}
							}.Assign(out panel))
							.AddChild(new Label { Text = "选择JSON文件导出路径：" })
							.AddChild(new FolderPickBox
							{
								PlaceholderText = "请选择导出目录...",
								Width = "100%",
								Commands =
								{
									{ "Selected", (s, e) => SelectExportPath(s, e) }
								}
							})
							.AddChild(new Label { Text = "选择图片上传参数：" })
							.AddChild(new ComboBox
							{
								IsEditable = false,
								DisplayMemberPath = "SheetName",
								Width = "100%"
							})
							.AddChild(new FolderPickBox
							{
								PlaceholderText = "请选择图片导出目录...",
								Width = "100%",
								Commands =
								{
									{ "Selected", (s, e) => Generate(s, e) }
								}
							}),
							new ExportPage().SetContent("正在生成JSON...", "这将需要一点时间"),
							new ExportPage().SetContent("正在生成JSON...", "这将需要一点时间")
						}
					}.Assign(out wizard),
					new ProgressBar
					{
						Width = "100%"
					}.Assign(out pbWait),
					new Panel
					{
						Children =
						{
							new Label
							{
								Margin = new Thickness(5f),
								Text = "添加数据库时，地址请输入IP，如：192.168.2.2"
							}
						}
					}.Assign(out panel2)
				}
			});
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			cbbSelConfig = ctb_SelConfig;
			if (_listMySQLModel.Count > 0)
			{
				_mySQLModel = _listMySQLModel[_selIndex];
				ctb_SelConfig.ItemsSource = _listMySQLModel;
				ctb_SelConfig.Text = _listMySQLModel[_selIndex].SheetName;
			}
			else
			{
				ctb_SelConfig.ItemsSource = new List<string>();
			}
			// The data list is read once here; its view becomes the option table, whose rows
			// supply both the combo box items and the list of "sql" strings.
			IListData = new MysqlModels().GetDataList("", ColData).DefaultView;
			dtGrid = GetDataTableToConfig(IListData);
			ctb_DbOption.ItemsSource = dtGrid.DefaultView;
			IListItems1 = dtGrid.Rows.Cast<DataRow>().Select((DataRow t) => t["sql"].ToString()).ToList();
		}

		private string GetConnString()
		{
			string result = string.Empty;
			try
			{
				// The string is read from the "ConnString" entry of the parent's source config
				// JSON and then AES-decrypted. A missing entry makes the indexer return null, so
				// ToString throws, and that failure, like any other, ends in an empty string.
				JToken child = JObject.Parse(SourceConfigHelper.SourceConfig(base.Parent as UIElement).ConfigJson)["ConnString"];
				result = SecurityConfig.AESDecrypt(child.ToString());
				return result;
			}
			catch (Exception)
			{
				return result;
			}
		}

		private void CreateSheetFile()
		{
			// The trimmed combo box text is taken as the setting file path; nothing happens when
			// that file is missing or the config directory can't be created.
			string str = cbbSelConfig.Text.Trim();
			string configDir = PathConfig.ConfigDir;
			if ((!LRCJQ.Common.Common.DirectoryExists(configDir) && LRCJQ.Common.Common.CreateDirectory(configDir) == null) || !File.Exists(str))
			{
				return;
			}
			string json = System.IO.File.ReadAllText(str);
			TableConfigModel tableConfig = JsonHelper.JsonConvertModel(json);
			string mySQLSheetPath = MysqlModels.GetMySQLSheetPath(tableConfig);
			// Any earlier sheet file is removed so the workbook is created fresh, and then the
			// field list is written into it.
			if (File.Exists(mySQLSheetPath))
			{
				System.IO.File.Delete(mySQLSheetPath);
			}
			string tableJson = JsonHelper.GetJson(tableConfig);
			NpoiHelper.Instance.CreateNewExcel(mySQLSheetPath, tableJson);
			DataTable fieldList = MysqlModels.GetFieldList(tableConfig);
			NpoiHelper.Instance.ReWriteContent(mySQLSheetPath, "", fieldList);
			MainForm.inistance.My();
		}

		public async void AddConfigCommand()
		{
			List<MySQLModel> listModel = await GetOldData();
			if (listModel == null || listModel.Count == 0)
			{
				AddConfig addConfig = new AddConfig();
				await addConfig.ShowDialog(CPF.Controls.Window.GetWindow(this));
				if (addConfig.DialogResult)
				{
					_listMySQLModel = ListConfig;
					ctb_SelConfig.ItemsSource = _listMySQLModel;
					ctb_SelConfig.Text = SheetName;
					mySQLModel = _listMySQLModel[_selIndex];
				}
			}
		}

		private void SelConfig(CpfObject s, CPFPropertyChangedEventArgs eventArgs)
		{
			// Here the index comes from ctb_SelConfig, not the sender; -1 leaves mySQLModel
			// unchanged through the bounds check.
			_selIndex = ctb_SelConfig.SelectedIndex;
			_listMySQLModel = ListConfig;
			ctb_SelConfig.ItemsSource = _listMySQLModel;
			ctb_SelConfig.Text = SheetName;
			if (_listMySQLModel != null && _selIndex >= 0 && _selIndex < _listMySQLModel.Count)
			{
				mySQLModel = _listMySQLModel[_selIndex];
			}
		}

		private void UpdateConfig(CpfObject sender, object e)
		{
			// Only a setting with mapping fields can be updated, and no confirmation is asked; the
			// model replaces the entry at _selIndex in place before the whole list is saved.
			if (_mySQLModel.ListMappingField != null && _mySQLModel.ListMappingField.Count != 0)
			{
				_mySQLModel.ModelName = ctb_SelConfig.Text;
				_mySQLModel.SheetName = SheetName;
				_mySQLModel.TemplateId = TemplateId;
				ctb_SelConfig.SelectedItem = _mySQLModel;
				_listMySQLModel.RemoveAt(_selIndex);
				_listMySQLModel.Insert(_selIndex, _mySQLModel);
				UpdateConfigFile(_listMySQLModel);
				OVERMessage.Show("配置文件更新成功");
				new MainPage().RefreshConfig();
			}
			else
			{
				OVERMessage.Show("请先选择过四个配置步骤中的前3步骤，才能进行修改");
			}
		}

		private void DeleteConfig(CpfObject sender, object e)
		{
			// After deletion the list is read again, and the first setting's SheetName, or empty
			// text, is shown.
			if (_mySQLModel.ListMappingField != null && _mySQLModel.ListMappingField.Count != 0)
			{
				if (OVERMessage.Confirm("是否要删除当前配置？") == DialogResult.Affirmative)
				{
					DelConfig(ctb_SelConfig.Text);
					_listMySQLModel = ListConfig;
					ctb_SelConfig.ItemsSource = _listMySQLModel;
					ctb_SelConfig.Text = ((_listMySQLModel.Count == 0) ? "" : _listMySQLModel[0].SheetName);
					OVERMessage.Show("配置删除成功");
				}
			}
			else
			{
				OVERMessage.Close();
				OVERMessage.MessageTipResTime = DateTime.Now.AddMilliseconds(2000.0);
				OVERMessage.Show("不能删除未生成的配置");
			}
		}

		private void MatchTags(CpfObject sender, object args)
		{
			// The dictionary maps each query name to its SQL, with the title query "获取标题" added
			// first. For repeated names, FirstOrDefault means the first matching query's SQL is
			// used, and the dialog opens only when at least one entry exists.
			string configPath = ctb_SelConfig.Text;
			if (IsNotEmpty(configPath))
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				if (LRCJQ.Common.Common.File_Exists(configPath))
				{
					TableConfigModel tableConfig = JsonHelper.JsonConvertModel(System.IO.File.ReadAllText(configPath));
					if (Enumerable.Any<ExeSql>(tableConfig.ListSqlForDataTable))
					{
						IEnumerable<string> source = tableConfig.ListSqlForDataTable.Select((ExeSql t) => t.Name);
						if (Enumerable.Any(Enumerable.Where<string>(source, (string e) => e == "获取标题")))
						{
							ExeSql item = Enumerable.FirstOrDefault(Enumerable.Where<ExeSql>(tableConfig.ListSqlForDataTable, (ExeSql e) => e.Name == "获取标题"));
							if (dictionary.ContainsKey("获取标题"))
							{
								dictionary["获取标题"] = item.Sql;
							}
							else
							{
								dictionary.Add("获取标题", item.Sql);
							}
						}
						IEnumerable<string> source2 = source.Where((string e) => e != "获取标题");
						foreach (string item2 in source2)
						{
							ExeSql sql = tableConfig.ListSqlForDataTable.FirstOrDefault((ExeSql t) => t.Name == item2);
							if (dictionary.ContainsKey(item2))
							{
								dictionary[item2] = sql.Sql;
							}
							else
							{
								dictionary.Add(item2, sql.Sql);
							}
						}
						if (dictionary.Count != 0)
						{
							MatchTag matchTag = new MatchTag(dictionary);
							matchTag.ShowDialog((CPF.Controls.Window)base.Parent);
						}
					}
					else
					{
						OVERMessage.Show("没有找到可导出的配置！", 2000);
					}
				}
				else
				{
					OVERMessage.Show("请先生成数据表配置！", 2000);
				}
			}
			else
			{
				OVERMessage.Show("请先完成第一步到第三步配置！", 2000);
			}
			static bool IsNotEmpty(string s)
			{
				if (string.IsNullOrEmpty(s))
				{
					return false;
				}
				return true;
			}
		}

		private void LoadTables(ComboBox options)
		{
			// Only the texts "SQL Server" and "MySql" are handled; any other option leaves
			// mysqlhelper and the table list as they were. Both branches build mysqlhelper from
			// the option text, and their queries carry an @dBName parameter that this method
			// doesn't bind itself.
			string kind = options.Text ?? "";
			if (!(kind == "SQL Server"))
			{
				if (kind == "MySql")
				{
					mysqlhelper = new MySqlHelper(ConnStringHelper.GetConnString(options.Text));
					string commandText = "select table_name, table_comment from information_schema.`TABLES` WHERE table_schema =@dBName";
					IList list = mysqlhelper.GetDataTableSheetRows(commandText);
					IlistComboboxTable = list;
					ctb_Table.DisplayMemberPath = "TABLE_NAME";
					ctb_Table.ItemsSource = IlistComboboxTable;
				}
			}
			else
			{
				mysqlhelper = new MySqlHelper(ConnStringHelper.GetConnString(options.Text));
				// For SQL Server, each table's comment comes from its MS_Description extended
				// property, read by a subquery.
				string commandText = " SELECT TABLE_NAME,TABLE_COMMENT = (SELECT value FROM sys.extended_properties WHERE major_id= object_id AND minor_id=0 AND name='MS_Description') FROM INFORMATION_SCHEMA.TABLES  WHERE TABLE_CATALOG =@dBName";
				IList list = mysqlhelper.GetTableInfo(commandText);
				IlistComboboxTable = list;
				ctb_Table.DisplayMemberPath = "TABLE_NAME";
				ctb_Table.ItemsSource = IlistComboboxTable;
			}
		}

		private void SelectExportPath(CpfObject sender, object value)
		{
			_mySQLModel.ExportPath = value.ToString();
		}

		private async void Generate(CpfObject sender, object value)
		{
			// The paging buttons stay off until the run ends, and every early return turns them
			// back on.
			_mySQLModel.ImgExportPath = value.ToString();
			wizard.IsFlipOverButtonEnabled = false;
			// Nothing further happens when WriteTaskRows reports failure.
			if (!await WriteTaskRows())
			{
				wizard.IsFlipOverButtonEnabled = true;
				return;
			}
			TableConfigModel tableConfig = JsonHelper.GetModelToJson(cbbSelConfig.Text);
			// The JSON output goes to the folder chosen on the page.
			tableConfig.ExportPath = _mySQLModel.ExportPath;
			// The cast holds because OnInitialized stored a DefaultView in IListData.
			DataView dataView = (DataView)IListData;
			if (!Enumerable.Any(tableConfig.ListSqlForDataTable))
			{
				wizard.IsFlipOverButtonEnabled = true;
				return;
			}
			List<ExeSql> listSql = Enumerable.ToList(tableConfig.ListSqlForDataTable);
			DataTable dt_content;
			// Queries run one at a time in configuration order; a thrown exception or an empty
			// result stops the whole run with a message, and rows already added to dataView stay
			// there.
			foreach (ExeSql item in listSql)
			{
				DataTable newData = new DataTable();
				try
				{
					newData = await mysqlhelper.GetDataTable(item.Sql, item);
				}
				catch (Exception ex)
				{
					wizard.IsFlipOverButtonEnabled = true;
					OVERMessage.Show(ex.Message, 5000);
					return;
				}
				// The BulletinID marks and the mapping below read the first row.
				if (newData.Rows.Count == 0)
				{
					wizard.IsFlipOverButtonEnabled = true;
					OVERMessage.Show("查询没有返回数据：" + item.Name, 5000);
					return;
				}
				dt_content = new DataTable();
				// The title query takes a BulletinID from the setting or, failing that, a
				// timestamp to the millisecond. If the result has no such column, its first row
				// gets the ID with "_01" appended, so ABC becomes ABC_01.
				if (item.Name == "获取标题")
				{
					string bid = GetJsonToContent(item.Name, new[] { "*" }, tableConfig);
					if (string.IsNullOrEmpty(bid))
					{
						bid = DateTime.Now.ToString("yyyyMMddHHmmssFFF");
					}
					dt_content.Columns.Add("BulletinID", typeof(string));
					dt_content.Rows.Add(bid);
					if (!Enumerable.Any(Enumerable.Cast<DataColumn>(newData.Columns), (DataColumn x) => x.ColumnName == "BulletinID"))
					{
						newData.Columns.Add("BulletinID");
						// The suffix "_01" marks the first row.
						newData.Rows[0]["BulletinID"] = bid + "_01";
					}
					// A mapping row for BulletinID is appended to the shared view, so the
					// generated ID is kept with the other fields.
					MappingField bidMf = new MappingField
					{
						ListName = tableConfig.TabelName,
						TabelName = tableConfig.TabelName,
						SheetIndex = "标题",
						FieldName = "BulletinID",
						FieldType = "NVARCHAR",
						SubType = "A",
						DefaultValue = "",
						ImgWidthLimit = "",
						IsJson = "N",
						RichText = "N",
						TitleSplit = "N",
						NoImage = "N",
						RemoveCode = "N",
						RemoveLine = "N",
						RemoveSpace = "N",
						RemoveStyle = "N",
						Id = newData.Rows[0]["BulletinID"].ToString()
					};
					DataRowView row = dataView.AddNew();
					row["FieldId"] = bidMf.Id;
					row["FieldName"] = bidMf.FieldName;
					row["SqlConfigName"] = item.Name;
					row["ListName"] = bidMf.ListName;
					row["TabelName"] = bidMf.TabelName;
					row["SheetIndex"] = bidMf.SheetIndex;
					row["FieldType"] = bidMf.FieldType;
					row["SubType"] = bidMf.SubType;
					row["ImgWidthLimit"] = bidMf.ImgWidthLimit;
					row["DefaultValue"] = bidMf.DefaultValue;
					row["IsJson"] = bidMf.IsJson;
					row["RichText"] = bidMf.RichText;
					row["TitleSplit"] = bidMf.TitleSplit;
					row["NoImage"] = bidMf.NoImage;
					row["RemoveCode"] = bidMf.RemoveCode;
					row["RemoveLine"] = bidMf.RemoveLine;
					row["RemoveStyle"] = bidMf.RemoveStyle;
					row["RemoveSpace"] = bidMf.RemoveSpace;
					row.EndEdit();
				}
				else
				{
					if (!Enumerable.Any(Enumerable.Cast<DataColumn>(newData.Columns), (DataColumn x) => x.ColumnName == "BulletinID"))
					{
						// A query without its own BulletinID column is refused with a message when
						// the setting also has a title query; otherwise it gets an ID the same way
						// the title query does.
						if (Enumerable.Any(tableConfig.ListSqlForDataTable, (ExeSql er) => er.Name == "获取标题"))
						{
							wizard.IsFlipOverButtonEnabled = true;
							MessageBox.Show("填写的数据表有误，请检查\r\n如sql配置需要BulletinID,请先运行【获取标题】sql获取BulletinID");
							return;
						}
						string bid = GetJsonToContent(item.Name, new[] { "*" }, tableConfig);
						if (string.IsNullOrEmpty(bid))
						{
							bid = DateTime.Now.ToString("yyyyMMddHHmmssFFF");
						}
						dt_content.Columns.Add("BulletinID", typeof(string));
						dt_content.Rows.Add(bid);
						newData.Columns.Add("BulletinID");
						newData.Rows[0]["BulletinID"] = bid + "_01";
					}
					// The preview table built for this query's sheet name replaces dt_content; its
					// rows are matched by ColumnName below.
					dt_content = await mysqlhelper.GetPreviewDataTable(item.SheetName, dt_content);
					if (!Enumerable.Any(Enumerable.Cast<DataColumn>(newData.Columns), (DataColumn x) => x.ColumnName == "BulletinID"))
					{
						newData.Columns.Add("BulletinID");
						newData.Rows[0]["BulletinID"] = dt_content.Rows[0]["BulletinID"].ToString();
					}
					List<MappingField> mfList = new List<MappingField>();
					// One candidate mapping is made per result column. The column name is looked
					// up in the preview table, the field name is read from position 11 and the
					// field ID from position 16 of the matching row, and the column's value in the
					// first result row becomes the Id.
					for (int i = 0; i < Enumerable.Count(Enumerable.Cast<DataColumn>(newData.Columns)); i++)
					{
						DataColumn column = newData.Columns[i];
						// Single quotes are doubled for the DataTable.Select expression, so a
						// column named O'Name gives ColumnName='O''Name'.
						string filter = $"ColumnName='{column.ColumnName.Replace("'", "''")}'";
						string fieldName = (dt_content.Select(filter).Any() ? dt_content.Select(filter)[0].ItemArray[11].ToString() : "");
						MappingField mappingField = Enumerable.FirstOrDefault(Enumerable.Where(tableConfig.ListSqlForDataTable.SelectMany((ExeSql sqlconfig) => sqlconfig.ListMappingField), (MappingField er) => er.FieldName == fieldName));
						// A configured mapping with the same field name is stamped with this
						// query's sheet name.
						if (mappingField != null)
						{
							mappingField.UseSheetName = item.SheetName;
						}
						MappingField mappingField2 = new MappingField
						{
							ListName = item.SheetName,
							TabelName = item.SheetName,
							SheetIndex = item.Name,
							FieldId = dt_content.Select(filter).Any() ? dt_content.Select(filter)[0].ItemArray[16].ToString() : "",
							FieldName = dt_content.Select(filter).Any() ? dt_content.Select(filter)[0].ItemArray[11].ToString() : "",
							FieldType = "NVARCHAR",
							SubType = "A",
							DefaultValue = "",
							ImgWidthLimit = "",
							IsJson = "N",
							RichText = "N",
							TitleSplit = "N",
							NoImage = "N",
							RemoveCode = "N",
							RemoveLine = "N",
							RemoveStyle = "N",
							RemoveSpace = "N",
							Id = newData.Rows[0][i].ToString(),
							UseSheetName = ""
						};
						mfList.Add(mappingField2);
					}
					// Only candidates whose field name also appears among the configured mapping
					// fields are added to the shared view.
					foreach (MappingField mf in mfList)
					{
						MappingField configured = tableConfig.ListSqlForDataTable.SelectMany((ExeSql t) => t.ListMappingField).FirstOrDefault((MappingField t) => t.FieldName == mf.FieldName);
						if (configured != null)
						{
							DataRowView row = dataView.AddNew();
							row["FieldId"] = mf.Id;
							row["FieldName"] = mf.FieldName;
							row["SqlConfigName"] = item.Name;
							row["ListName"] = mf.ListName;
							row["TabelName"] = mf.TabelName;
							row["SheetIndex"] = mf.SheetIndex;
							row["FieldType"] = mf.FieldType;
							row["SubType"] = mf.SubType;
							row["ImgWidthLimit"] = mf.ImgWidthLimit;
							row["DefaultValue"] = mf.DefaultValue;
							row["IsJson"] = mf.IsJson;
							row["RichText"] = mf.RichText;
							row["TitleSplit"] = mf.TitleSplit;
							row["NoImage"] = mf.NoImage;
							row["RemoveCode"] = mf.RemoveCode;
							row["RemoveLine"] = mf.RemoveLine;
							row["RemoveStyle"] = mf.RemoveStyle;
							row["RemoveSpace"] = mf.RemoveSpace;
							row.EndEdit();
						}
					}
				}
				// After its mapping rows are added, each query's result is handed on together with
				// the setting and the query.
				Up2Oss.TextInputOut(tableConfig, item, newData);
			}
			// After every query has run, the model name goes to addTree and the wizard moves to
			// page index 2.
			LRCJQ.Common.ExportToHTML.inistance.addTree(_mySQLModel.ModelName);
			OVERMessage.Show("生成成功，请前往“采集日志”查看");
			wizard.IsFlipOverButtonEnabled = true;
			wizard.SelectedIndex = 2;
		}

		/// <summary>
		/// Depth-first, pre-order search for the first descendant named "panel", or null.
		/// </summary>
		private UIElement FindPanel(UIElement obj)
		{
			foreach (UIElement child in obj.GetChildren())
			{
				if (child.Name == "panel")
				{
					return child;
				}
				UIElement found = FindPanel(child);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private string RenderImage(float targetHeight)
		{
			int width = 2050;
			// Same sizing as the HTML control: a width of 2050 gives 4100 and then 4920 pixels,
			// and a height of h gives about 2.4*h.
			RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)(float.Parse(double.Parse(width * 192 / 96 + "") + "") * 1.2f), (int)(float.Parse(double.Parse(targetHeight * 192 / 96 + "") + "") * 1.2f));
			renderTargetBitmap.DpiX = 192.0;
			renderTargetBitmap.DpiY = 192.0;
			if (!System.IO.Directory.Exists(FileHelper<object>.getImageFilePath()))
			{
				System.IO.Directory.CreateDirectory(FileHelper<object>.getImageFilePath());
			}
			string file = FileHelper<object>.getImageFilePath() + "\\" + (DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "-" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + "-" + DateTime.Now.Millisecond + ".png");
			Rect rect = new Rect(0f, 0f, 200f, 200f * targetHeight / width);
			uiXaml.Render(renderTargetBitmap, rect, rect);
			if (File.Exists(file))
			{
				File.SetAttributes(file, FileAttributes.Normal);
				File.Delete(file);
			}
			renderTargetBitmap.SavePng(file);
			return file;
		}

		private void ModifyExportPath(CpfObject sender, object value)
		{
			// The picked path is written only when the combo box text names an existing setting
			// file; otherwise it is ignored.
			if (File.Exists(ctb_SelConfig.Text))
			{
				JsonHelper.ModifyExportPath(ctb_SelConfig.Text, value.ToString());
			}
		}

		private void ModifyImgExportPath(CpfObject sender, object value)
		{
			if (File.Exists(ctb_SelConfig.Text))
			{
				JsonHelper.ModifyImgExportPath(ctb_SelConfig.Text, value.ToString());
			}
		}

		private void ModifyPointsField(CpfObject sender, object value)
		{
			if (File.Exists(ctb_SelConfig.Text))
			{
				TableConfigModel tableConfig = JsonHelper.GetModelToJson(ctb_SelConfig.Text);
				// The points field is written only when some query's ExportTitle equals the picked
				// value; otherwise the user is told to generate the title first.
				if (Enumerable.Any(Enumerable.Where(tableConfig.ListSqlForDataTable, (ExeSql t) => t.ExportTitle == value.ToString())))
				{
					JsonHelper.ModifyPointsField(ctb_SelConfig.Text, value.ToString());
				}
				else
				{
					MessageBox.Show("数据库配置表并未生成标题，请先生成标题");
				}
			}
		}
	}
}
