/*
 * A wizard control that picks a saved HTML export setting, takes an export folder and an image
 * folder, and then starts generation. The setting list lives in _listHTMLModel, _selIndex points
 * at the current entry and _htmlModel holds that entry. The constructors, OnInitialized, SelConfig
 * and AddConfigCommand keep these three in step with the combo box. Picking the export folder
 * writes into _htmlModel, and picking the image folder writes a second path and runs Generate, so
 * _htmlModel must be set before either picker is used.
 */
using CPF;
using CPF.Controls;
using CPF.Design;
using CPF.Drawing;
using RALTARO_PCMS_Client.Controls;
using LRCJQ.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LRCJQ.DataManage
{
	[DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
	public partial class ExportToHTML : Control
	{
		private List<HTMLModel> _listHTMLModel;

		private HTMLModel _htmlModel;

		private ComboBox ctb_SelConfig;

		private int _selIndex;

		private ExportWizard wizard;

		private ProgressBar pbWait;

		/// <summary>
		/// Each read calls GetListConfigName afresh and each write goes through UpdateConfigFile,
		/// so this property caches nothing; callers copy the result into _listHTMLModel.
		/// </summary>
		private List<HTMLModel> ListConfig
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

		public HTMLModel htmlModel { get => _htmlModel; set => _htmlModel = value; }

		public ComboBox cbbSelConfig { get; set; }

		/// <summary>
		/// The list must not be null; when it is empty, _htmlModel stays null and OnInitialized
		/// later gives the combo box an empty source.
		/// </summary>
		public ExportToHTML(List<HTMLModel> _listHTMLModel)
		{
			_selIndex = 0;
			this._listHTMLModel = _listHTMLModel;
			if (_listHTMLModel.Count > 0)
			{
				_htmlModel = _listHTMLModel[_selIndex];
			}
		}

		/// <summary>
		/// When the list is not empty, _selIndex must lie in 0..Count-1, or indexing throws
		/// ArgumentOutOfRangeException; with three settings, index 2 selects the last one.
		/// </summary>
		public ExportToHTML(List<HTMLModel> _listHTMLModel, int _selIndex)
		{
			this._selIndex = _selIndex;
			this._listHTMLModel = _listHTMLModel;
			if (_listHTMLModel.Count > 0)
			{
				_htmlModel = _listHTMLModel[_selIndex];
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
							}.SetContent("说明:\r\n•读取配置生成HTML文件", "仅代表配置参数统一, 最终内容需检查配置参数正确性")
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
							new ExportPage().SetContent("正在生成HTML...", "这将需要一点时间"),
							new ExportPage().SetContent("正在生成HTML...", "这将需要一点时间")
						}
					}.Assign(out wizard),
					new ProgressBar
					{
						Width = "100%"
					}.Assign(out pbWait)
				}
			});
		}

		protected override void OnInitialized()
		{
			// cbbSelConfig is pointed at ctb_SelConfig, the combo box that Assign stored while
			// InitializeComponent ran; the rest of this class works through cbbSelConfig.
			cbbSelConfig = ctb_SelConfig;
			base.OnInitialized();
			if (_listHTMLModel.Count > 0)
			{
				_htmlModel = _listHTMLModel[_selIndex];
				cbbSelConfig.ItemsSource = _listHTMLModel;
				cbbSelConfig.Text = _listHTMLModel[_selIndex].SheetName;
			}
			else
			{
				// An empty string list gives the combo box a non-null source when there is nothing
				// to show.
				cbbSelConfig.ItemsSource = new List<string>();
			}
		}

		/// <summary>
		/// The add dialog opens only when GetOldData yields null or no items; once the dialog is
		/// accepted, the list is read again and the entry at _selIndex becomes current.
		/// </summary>
		public async void AddConfigCommand()
		{
			List<HTMLModel> listModel = await GetOldData();
			if (listModel == null || listModel.Count == 0)
			{
				AddConfig addConfig = new AddConfig();
				await addConfig.ShowDialog(CPF.Controls.Window.GetWindow(this));
				if (addConfig.DialogResult)
				{
					_listHTMLModel = ListConfig;
					cbbSelConfig.ItemsSource = _listHTMLModel;
					cbbSelConfig.Text = SheetName;
					htmlModel = _listHTMLModel[_selIndex];
				}
			}
		}

		private void SelConfig(CpfObject s, CPFPropertyChangedEventArgs eventArgs)
		{
			// The index comes from the sender combo box and is -1 when nothing is selected; the
			// bounds check below then leaves htmlModel unchanged.
			_selIndex = ((ComboBox)s).SelectedIndex;
			_listHTMLModel = ListConfig;
			cbbSelConfig.ItemsSource = _listHTMLModel;
			cbbSelConfig.Text = SheetName;
			if (_listHTMLModel != null && _selIndex >= 0 && _selIndex < _listHTMLModel.Count)
			{
				htmlModel = _listHTMLModel[_selIndex];
			}
		}

		private void SelectExportPath(CpfObject sender, object value)
		{
			// This writes to _htmlModel, which stays null while the list is empty and no setting
			// has been added.
			_htmlModel.ExportPath = value.ToString();
		}

		/// <summary>
		/// Runs when the image folder is picked; the paging buttons are off during the work, and
		/// afterwards the wizard moves to page index 2, the third ExportPage.
		/// </summary>
		private async void Generate(CpfObject sender, object value)
		{
			_htmlModel.ImgExportPath = value.ToString();
			wizard.IsFlipOverButtonEnabled = false;
			LRCJQ.Common.ExportToHTML.inistance.addTree(_htmlModel.ModelName);
			OVERMessage.Show("生成成功，请前往“采集日志”查看");
			wizard.IsFlipOverButtonEnabled = true;
			wizard.SelectedIndex = 2;
		}

		/// <summary>
		/// Depth-first, pre-order search for the first descendant named "panel"; returns null when
		/// none has that name.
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
			// Both sides are scaled from 96 to 192 DPI and then by 1.2: the width gives
			// 2050*192/96 = 4100, then 4920 pixels; a target height of 1000 gives 2000, then 2400.
			RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)(float.Parse(double.Parse(width * 192 / 96 + "") + "") * 1.2f), (int)(float.Parse(double.Parse(targetHeight * 192 / 96 + "") + "") * 1.2f));
			renderTargetBitmap.DpiX = 192.0;
			renderTargetBitmap.DpiY = 192.0;
			if (!System.IO.Directory.Exists(FileHelper<object>.getImageFilePath()))
			{
				System.IO.Directory.CreateDirectory(FileHelper<object>.getImageFilePath());
			}
			string file = FileHelper<object>.getImageFilePath() + "\\" + (DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "-" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + "-" + DateTime.Now.Millisecond + ".png");
			// Only a 200-unit-wide area is drawn, at the same aspect ratio: a target height of
			// 1000 gives 200*1000/2050, about 97.6.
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

		private void UpdateConfig(CpfObject sender, object e)
		{
			// Runs only when the setting has ListHTMLSetting entries and the user confirms; the
			// edited model replaces the entry at _selIndex in place, which keeps the list order,
			// and the whole list is written back.
			if (_htmlModel.ListHTMLSetting != null && _htmlModel.ListHTMLSetting.Count != 0)
			{
				if (OVERMessage.Confirm("是否要覆盖已存在的配置文件？") == DialogResult.Affirmative)
				{
					_htmlModel.ModelName = cbbSelConfig.Text;
					_htmlModel.SheetName = SheetName;
					_htmlModel.TemplateId = TemplateId;
					cbbSelConfig.SelectedItem = _htmlModel;
					_listHTMLModel.RemoveAt(_selIndex);
					_listHTMLModel.Insert(_selIndex, _htmlModel);
					UpdateConfigFile(_listHTMLModel);
					OVERMessage.Show("配置文件更新成功");
					LRCJQ.Common.ExportToHTML.inistance.frmLoad();
				}
			}
			else
			{
				OVERMessage.Show("请先选择过四个配置步骤中的前3步骤，才能进行修改");
			}
		}

		private void DeleteConfig(CpfObject sender, object e)
		{
			if (_htmlModel.ListHTMLSetting != null && _htmlModel.ListHTMLSetting.Count != 0)
			{
				if (OVERMessage.Confirm("是否要删除当前配置？") == DialogResult.Affirmative)
				{
					DelConfig(cbbSelConfig.Text);
					// After deletion the list is read again, and the combo box shows the first
					// setting's SheetName, or empty text when none are left.
					_listHTMLModel = ListConfig;
					cbbSelConfig.ItemsSource = _listHTMLModel;
					cbbSelConfig.Text = ((_listHTMLModel.Count == 0) ? "" : _listHTMLModel[0].SheetName);
					OVERMessage.Show("配置删除成功");
				}
			}
			else
			{
				OVERMessage.Close();
				// The open message is closed first and a 2000 ms display time set before the new
				// one is shown.
				OVERMessage.MessageTipResTime = DateTime.Now.AddMilliseconds(2000.0);
				OVERMessage.Show("不能删除未生成的配置");
			}
		}

		private void ExportHtml(CpfObject sender, object e)
		{
			string path = HTMLData.GetExportDirectory(cbbSelConfig.Text.Trim() ?? "");
			if (HTMLData.DirectoryExists(path) || Directory.CreateDirectory(path) != null)
			{
				string file = GetUniqueFileName(HTMLData.GetFileName(cbbSelConfig.Text.Trim()) + ".html", path);
				string url = TargetUrlPath(file);
				LRCJQ.Common.ExportToHTML.inistance.OpenHtml(url);
				LRCJQ.Common.ExportToHTML.inistance.addTree(cbbSelConfig.Text.Trim());
				OVERMessage.Show("导出成功");
				return;
			}
			OVERMessage.Show("请检查文件存放路径是否存在", 2000);
			// Returns the first free path: for "report.html" it tries report.html, then
			// report1.html, report2.html and so on. A name with no dot, or with its only dot at
			// position 0, keeps no extension, and the number goes at its end.
			static string GetUniqueFileName(string tfileName, string tfilePath)
			{
				string candidate = Path.Combine(tfilePath, tfileName);
				int num2 = tfileName.LastIndexOf('.');
				string extension = ((num2 > 0) ? tfileName.Substring(num2) : "");
				string name = ((num2 > 0) ? tfileName.Substring(0, num2) : tfileName);
				if (!File.Exists(candidate))
				{
					return candidate;
				}
				num2 = 1;
				while (true)
				{
					candidate = Path.Combine(tfilePath, $"{name}{num2}{extension}");
					if (!File.Exists(candidate))
					{
						break;
					}
					num2++;
				}
				return candidate;
			}
		}
	}
}
