/*
 * Lets the user pick or enter an SQLite file and target table for an export, save that pair as a
 * setting, create the table, and start the export. Saved settings feed two combo boxes. A path set
 * by typing, by the file dialog or by a quick-backup pick runs OnPathChanged, which lists the
 * file's tables and publishes one table's columns through IListData. connectionString is shared
 * state: each path handler rewrites it and OnTableSelected reads it, so columns follow the latest
 * path. InitializeComponent must run first in both constructors, and OnInitialized finds the
 * panels the handlers need.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Shapes;
using CPF.UnitlyForm;
using LRCJQ.Helper;
using System.IO;
using System.Data.SQLite;

namespace LRCJQ.DataManage
{
    [CPF.Design.DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class ExportToSQLite : CPF.Controls.Control
    {
        /// <summary>
        /// SQLite配置数据
        /// </summary>
        private List<SQLiteModel> sqliteModels;

        /// <summary>
        /// SQLite配置数据
        /// </summary>
        private List<SQLiteModel> listSQLiteModel
        {
            get { return this.sqliteModels; }
            set { this.sqliteModels = value; }
        }

        /// <summary>
        /// Preselected setting. It is the fallback whenever the config combo box has index -1 or
        /// its item has no path. PrepareExport and RefreshFields build their export object from
        /// this setting, never from the combo box item.
        /// </summary>
        private SQLiteModel selectedSqliteModel;
        
        /// <summary>
        /// 选择的SQLite配置
        /// </summary>
        public SQLiteModel sqliteModel
        {
            get { return this.selectedSqliteModel; }
            set { this.selectedSqliteModel = value; }
        }

        /// <summary>
        /// SQLite配置下拉框
        /// </summary>
        private CPF.Controls.ComboBox selConfigComboBox;

        /// <summary>
        /// SQLite配置下拉框
        /// </summary>
        public CPF.Controls.ComboBox cbbSelConfig
        {
            get { return this.selConfigComboBox; }
            set { this.selConfigComboBox = value; }
        }

        /// <summary>
        /// 表下拉框
        /// </summary>
        private CPF.Controls.ComboBox tableComboBox;

        /// <summary>
        /// 选择的表
        /// </summary>
        private int selectedTableIndex;

        /// <summary>
        /// SQLite数据库连接地址
        /// </summary>
        private string connectionString;

        /// <summary>
        /// 导出向导界面
        /// </summary>
        private ExportWizard exportWizard;

        /// <summary>
        /// 进度条
        /// </summary>
        private CPF.Controls.ProgressBar progressBar;

        /// <summary>
        /// 视图1
        /// </summary>
        private Panel fillInDataPanel;

        /// <summary>
        /// 视图2
        /// </summary>
        private Panel mappingPanel;

        /// <summary>
        /// SQLite配置数据访问
        /// </summary>
        private SqliteDal_DB sqliteDal = new SqliteDal_DB("数据库");

        public DataTable dtGrid;

        /// <summary>
        /// 选择的表
        /// </summary>
        private string SelectedTableName { get; set; }

        /// <summary>
        /// SQLite配置数据访问
        /// </summary>
        private SqliteDal_DB SqliteDal
        {
            get { return this.sqliteDal; }
            set { this.sqliteDal = value; }
        }

        /// <summary>
        /// 配置数据
        /// </summary>
        public System.Collections.IList IListData { get => GetValue<IList>(); set => SetValue(value); }

        /// <summary>
        /// 表数据绑定
        /// </summary>
        public IList IlistComboboxTable { get; set; }

        /// <summary>
        /// combobox1绑定数据
        /// </summary>
        public IList IlistCombobox1 { get; set; }

        /// <summary>
        /// Binds the given list to the config combo box and runs SelConfig on each later
        /// SelectedIndex change. The same list object is kept in listSQLiteModel, which
        /// OnInitialized also hands to cbbQuickBackup, so both boxes show the same items.
        /// </summary>
        public ExportToSQLite(List<SQLiteModel> _listSQLiteModel)
        {
            this.InitializeComponent();

            this.cbbSelConfig.ItemsSource = this.listSQLiteModel = _listSQLiteModel;
            this.cbbSelConfig.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), (s, e) => this.SelConfig(s, e as CPF.CPFPropertyChangedEventArgs));
        }

        /// <summary>
        /// Works like the one-list constructor but selects _selIndex first. That index is set
        /// before the SelConfig command is added, so this first selection does not fill the text
        /// boxes through SelConfig. OnInitialized fills them instead, but only when a preselected
        /// setting exists.
        /// </summary>
        public ExportToSQLite(List<SQLiteModel> _listSQLiteModel,int _selIndex)
        {
            this.InitializeComponent();

            this.cbbSelConfig.ItemsSource = this.listSQLiteModel = _listSQLiteModel;
            this.cbbSelConfig.SelectedIndex = _selIndex;
            this.cbbSelConfig.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), (s, e) => this.SelConfig(s, e as CPF.CPFPropertyChangedEventArgs));
        }

        /// <summary>
        /// Loads the XAML layout for this type and then resolves cbbSelConfig by name. The layout
        /// must contain a ComboBox named cbbSelConfig, because both constructors use it right after
        /// this call.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            CPFLoader.LoadFromXaml(this, this.GetType());
            this.cbbSelConfig = this.FindName("cbbSelConfig") as CPF.Controls.ComboBox;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Every control below is looked up under exportWizard or its two panels. A missing
            // part leaves its field null and skips the wiring that depends on it.
            this.exportWizard = this.FindName("exportWizard") as ExportWizard;
            if (this.exportWizard != null)
            {
                this.progressBar = this.exportWizard.FindName("ProgressBar1") as CPF.Controls.ProgressBar;
                this.fillInDataPanel = this.exportWizard.FindName("pnlFillInData") as Panel;
                this.mappingPanel = this.exportWizard.FindName("pnlMapping") as Panel;
            }
            if (this.fillInDataPanel != null)
            {
                // The text boxes are prefilled only when a preselected setting exists. With none,
                // they stay as the layout left them, even if the combo box already has a
                // selection.
                if (this.selectedSqliteModel != null)
                {
                    CPF.Controls.TextBox txtSqllitePath = this.fillInDataPanel.FindName("txtSqllitePath") as CPF.Controls.TextBox;
                    CPF.Controls.TextBox txtTargetTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
                    // Index -1 (nothing chosen) falls back to the preselected setting; any other
                    // index takes the combo box's own item.
                    if (this.selConfigComboBox.SelectedIndex == -1)
                    {
                        txtSqllitePath.Text = this.selectedSqliteModel?.Path;
                        txtTargetTableName.Text = this.selectedSqliteModel?.TableName;
                    }
                    else
                    {
                        txtSqllitePath.Text = (this.selConfigComboBox.SelectedItem as SQLiteModel)?.Path;
                        txtTargetTableName.Text = (this.selConfigComboBox.SelectedItem as SQLiteModel)?.TableName;
                    }
                }
                // cbbQuickBackup shares listSQLiteModel with the config combo box. It uses the
                // "name" member both as the shown text and as the value.
                CPF.Controls.ComboBox cbbQuickBackup = this.fillInDataPanel.FindName("cbbQuickBackup") as CPF.Controls.ComboBox;
                // tableComboBox is resolved only inside this branch. Without cbbQuickBackup it
                // stays null, and CreateTable, OnPathChanged and AttachSelectionHandlers then skip
                // their work on it.
                if (cbbQuickBackup != null)
                {
                    cbbQuickBackup.ItemsSource = this.listSQLiteModel;
                    cbbQuickBackup.ValueMemberPath = "name";
                    cbbQuickBackup.DisplayMemberPath = "name";
                    // The table combo box (cbbTable) takes the file's table names from
                    // CreateTable and OnPathChanged.
                    this.tableComboBox = this.fillInDataPanel.FindName("cbbTable") as CPF.Controls.ComboBox;
                }
                CPF.Controls.Button btnAddConfig = this.fillInDataPanel.FindName("btnAddConfig") as CPF.Controls.Button;
                if (btnAddConfig != null)
                {
                    // The Click arguments are dropped, because AddConfigCommand reads everything
                    // it needs from fillInDataPanel.
                    btnAddConfig.Commands.Add(nameof(CPF.Controls.Button.Click), (s, e) => this.AddConfigCommand());
                }
                CPF.Controls.Button btnPickPath = this.fillInDataPanel.FindName("btnPickPath") as CPF.Controls.Button;
                if (btnPickPath != null)
                {
                    // SelectFile only writes the chosen path into txtSqllitePath; the Text command
                    // added further down then lists that file's tables.
                    btnPickPath.Commands.Add(nameof(CPF.Controls.Button.Click), this.SelectFile);
                }
                CPF.Controls.Button btnCreateTable = this.fillInDataPanel.FindName("btnCreateTable") as CPF.Controls.Button;
                if (btnCreateTable != null)
                {
                    // CreateTable reads its inputs from the nearest Panel above the clicked
                    // button, not from fillInDataPanel directly.
                    btnCreateTable.Commands.Add(nameof(CPF.Controls.Button.Click), this.CreateTable);
                }
                // Picking a quick-backup entry runs ApplyQuickBackup, which copies the entry's
                // path and table into the boxes and loads the file's tables and columns.
                CPF.Controls.ComboBox cbbQuickBackup1 = this.fillInDataPanel.FindName("cbbQuickBackup") as CPF.Controls.ComboBox;
                if (cbbQuickBackup1 != null)
                {
                    cbbQuickBackup1.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), (CpfObject s, Object args) => {
                        this.ApplyQuickBackup(s as CPF.Controls.ComboBox);
                    });
                }
                CPF.Controls.TextBox txtSqllitePath1 = this.fillInDataPanel.FindName("txtSqllitePath") as CPF.Controls.TextBox;
                if (txtSqllitePath1 != null)
                {
                    // Runs on every text change, whether typed or set by SelectFile, SelConfig or
                    // ApplyQuickBackup, so each path edit re-reads the file's table list.
                    txtSqllitePath1.Commands.Add(nameof(CPF.Controls.TextBox.Text), this.OnPathChanged);
                }
                CPF.Controls.ComboBox cbbTable = this.fillInDataPanel.FindName("cbbTable") as CPF.Controls.ComboBox;
                if (cbbTable != null)
                {
                    // Column lists for a picked table are read with connectionString, so they come
                    // from whichever path was set most recently.
                    cbbTable.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), this.OnTableSelected);
                }
            }
            if (this.mappingPanel != null)
            {
                CPF.Controls.Button btnRefreshFields = this.mappingPanel.FindName("btnRefreshFields") as CPF.Controls.Button;
                if (btnRefreshFields != null)
                {
                    // RefreshFields acts on the preselected setting, not on the text boxes.
                    btnRefreshFields.Commands.Add(nameof(CPF.Controls.Button.Click), this.RefreshFields);
                }
            }
            // Called last because it needs tableComboBox, which is only set inside the
            // fillInDataPanel branch above.
            this.AttachSelectionHandlers();
        }

        /// <summary>
        /// Hooks the start of the export to the config combo box. Together with the constructor's
        /// SelConfig command, each SelectedIndex change both refills the text boxes and runs
        /// PrepareExport.
        /// </summary>
        private void AttachSelectionHandlers()
        {
            if (this.selConfigComboBox != null)
            {
                this.selConfigComboBox.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), this.PrepareExport);
            }
            if (this.tableComboBox != null)
            {
                this.tableComboBox.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), this.OnTableComboSelected);
            }
        }

        /// <summary>
        /// Saves the path box as a new setting named after the file. Example: a path ending in
        /// sales.db gives the name "sales". If any stored row's name matches it ignoring case, say
        /// "SALES", a warning is shown, the table box is cleared and nothing is saved. Otherwise
        /// the name, path and table text are inserted.
        /// </summary>
        public void AddConfigCommand()
        {
            string path = string.Empty;
            CPF.Controls.TextBox txtSqllitePath = this.fillInDataPanel?.FindName("txtSqllitePath") as CPF.Controls.TextBox;
            if (txtSqllitePath != null)
            {
                path = txtSqllitePath.Text;
            }
            else
            {
                // Without the panel or its path box there is nothing to save, so the method ends
                // silently.
                return;
            }
            if (string.IsNullOrEmpty(path))
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["SelPlzFile"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string fileName = System.IO.Path.GetFileNameWithoutExtension(path);
            // The duplicate check reads only the stored rows' name column. Paths and table names
            // are not compared, so two files with the same base name in different folders count as
            // duplicates.
            DataTable dt = this.SqliteDal.GetDataTable();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string name = dt.Rows[i]["name"].ToString();
                if (string.Equals(fileName, name, StringComparison.OrdinalIgnoreCase))
                {
                    Window owner = CPFApplication.MainWindow;
                    string caption = CPF.CPFApplication.Current.Language["Warning"];
                    string message = CPF.CPFApplication.Current.Language["Help174"] + fileName;
                    MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    TextBox txt2 = this.fillInDataPanel.FindName("txtTargetTableName") as TextBox;
                    txt2.Text = string.Empty;
                    return;
                }
            }
            TextBox txt = this.fillInDataPanel.FindName("txtTargetTableName") as TextBox;
            if (txt != null)
            {
                // The row is inserted even when the table box is empty; the success message then
                // names the file instead of the table.
                this.SqliteDal.InsertData(fileName, path, txt.Text);
                if (string.IsNullOrEmpty(txt.Text))
                {
                    Window owner = CPFApplication.MainWindow;
                    string caption = CPF.CPFApplication.Current.Language["Success"];
                    string message = CPF.CPFApplication.Current.Language["Help175"] + fileName;
                    MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Success);
                    txt.Text = string.Empty;
                }
                else
                {
                    Window owner = CPFApplication.MainWindow;
                    string caption = CPF.CPFApplication.Current.Language["Success"];
                    string message = CPF.CPFApplication.Current.Language["Help175"] + txt.Text;
                    MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Success);
                }
            }
            // After a save, IListData is replaced with the result of GetDBSQLiteEntitys_PageSplit.
            // This step depends only on the config combo box having been found.
            if (this.selConfigComboBox != null)
            {
                this.IListData = this.SqliteDal.GetDBSQLiteEntitys_PageSplit();
            }
        }

        /// <summary>
        /// Fills path and table text from the chosen setting; index -1 uses the preselected
        /// setting, which may be null and then empties both boxes.
        /// </summary>
        void SelConfig(CpfObject s, CPF.CPFPropertyChangedEventArgs eventArgs)
        {
            if ((s as ComboBox).SelectedIndex == -1)
            {
                // SelConfig writes straight into the boxes, so it relies on OnInitialized having
                // found fillInDataPanel first.
                TextBox txtSqllitePath = this.fillInDataPanel.FindName("txtSqllitePath") as CPF.Controls.TextBox;
                TextBox txtTargetTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
                txtSqllitePath.Text = this.selectedSqliteModel?.Path;
                txtTargetTableName.Text = this.selectedSqliteModel?.TableName;
            }
            else
            {
                TextBox txtSqllitePath = this.fillInDataPanel.FindName("txtSqllitePath") as CPF.Controls.TextBox;
                TextBox txtTargetTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
                txtSqllitePath.Text = ((s as ComboBox).SelectedItem as SQLiteModel)?.Path;
                txtTargetTableName.Text = ((s as ComboBox).SelectedItem as SQLiteModel)?.TableName;
            }
        }

        /// <summary>
        /// Checks the chosen target before export: a path, an existing file and a table name, then
        /// matches record fields to the table's columns and, when any match, exports the records.
        /// </summary>
        private void PrepareExport(CpfObject sender, Object e)
        {
            // The combo box item's path wins, and only an empty one falls back to the preselected
            // setting. Example: an item Path of "" with a preselected Path of "a.db" gives "a.db".
            // The selected item must be a SQLiteModel, because its Path is read directly.
            string path = string.IsNullOrEmpty((this.selConfigComboBox.SelectedItem as SQLiteModel).Path) ? this.selectedSqliteModel?.Path : (this.selConfigComboBox.SelectedItem as SQLiteModel).Path;

            if (string.IsNullOrEmpty(path))
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["SelNeedDB"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // An existing file is required here, unlike in CreateTable, which opens the path
            // without such a check.
            if (!File.Exists(path))
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help183"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Only the combo box item's table name is tested here, with no fallback to the
            // preselected setting.
            if (string.IsNullOrEmpty((this.selConfigComboBox.SelectedItem as SQLiteModel).TableName))
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help184"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The export object is built from the preselected setting, even when the combo box
            // item supplied the path and table.
            ExportGo export = ExportToSQLite.InitExportGo(this.selectedSqliteModel);
            int selCnt = 0;
            this.connectionString = string.Format("Data Source={0}", path);
            string tbname = string.IsNullOrEmpty((this.selConfigComboBox.SelectedItem as SQLiteModel).TableName) ? this.selectedSqliteModel?.TableName : (this.selConfigComboBox.SelectedItem as SQLiteModel).TableName;
            this.SelectedTableName = tbname;
            // The mapping target is the combo box item when that item is a SQLiteModel, and the
            // preselected setting otherwise.
            IExportBase target = this.selConfigComboBox.SelectedItem as SQLiteModel;
            if(target == null)
            {
                target = this.selectedSqliteModel;
            }
            // MatchFields gets the export, the target and the chosen table's column list, read
            // through the new connection string. The count it returns decides whether anything is
            // exported.
            selCnt = MatchFields(export, target, DataPorterHelp.GetTableColumns(this.connectionString, this.SelectedTableName));

            // A count of zero shows a warning and stops. A positive count sets the progress bar,
            // when one exists, to 20 before ExportRows runs.
            if (selCnt == 0)
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help185"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (this.progressBar != null)
            {
                this.progressBar.Value = 20;
            }
            if (selCnt > 0) this.ExportRows(export);
        }

        /// <summary>
        /// Opens the file dialog with a localized title. A cancelled dialog (null or no files)
        /// leaves the path box as it was; when several files are chosen, only the first is used.
        /// </summary>
        private async void SelectFile(CpfObject sender, Object args)
        {
            string[] files = await CPF.Dialogs.CommonDialog.ShowOpenFileDialog(CPFApplication.MainWindow, CPFApplication.Current.Language["Help176"]);
            if (files != null && files.Length > 0)
            {
                TextBox txt = this.fillInDataPanel?.FindName("txtSqllitePath") as TextBox;
                if (txt != null)
                {
                    txt.Text = files[0];
                }
            }
        }

        /// <summary>
        /// Creates a table holding only an auto-increment ID primary key in the SQLite file named
        /// in the path box. The inputs come from the clicked button's nearest Panel ancestor. If no
        /// such panel is found, both strings stay empty and the path warning is shown.
        /// </summary>
        private void CreateTable(CpfObject sender, Object args)
        {
            string filePath = string.Empty;
            string sqlitePath = string.Empty;
            string tableName = string.Empty;
            UIElement panel = this.FindParentPanel(sender as UIElement);
            if (panel != null)
            {
                TextBox txt = (panel.FindName("txtSqllitePath") as CPF.Controls.TextBox);
                filePath = txt.Text;
                TextBox txt2 = panel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
                tableName = txt2.Text;
                sqlitePath = string.Format("Data Source={0}", filePath);
            }
            if (string.IsNullOrEmpty(filePath))
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help177"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (string.IsNullOrEmpty(tableName))
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help178"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // System.Data.SQLite's Open creates a missing file by default, so this step can make a
            // new database file at the given path.
            using (SQLiteConnection connection = new SQLiteConnection(sqlitePath))
            {
                connection.Open();
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    // The table name is bracket-quoted with each ] doubled, so a name such as a]b
                    // is written as [a]]b] and stays one identifier.
                    command.CommandText = string.Format("CREATE TABLE [{0}] (ID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL)", tableName.Replace("]", "]]"));
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        // A refused CREATE (a table of that name already in the file) is a warning.
                        Window owner = CPFApplication.MainWindow;
                        string caption = CPF.CPFApplication.Current.Language["Warning"];
                        MessageBox.Shared.Show(owner, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }
            // This point is reached only when the CREATE succeeded, since the catch returns.
            Window mainWindow = CPFApplication.MainWindow;
            string successCaption = CPF.CPFApplication.Current.Language["Success"];
            string successMessage = CPF.CPFApplication.Current.Language["Help179"];
            MessageBox.Shared.Show(mainWindow, successMessage, successCaption, MessageBoxButtons.OK, MessageBoxIcon.Success);
            // The table list is reloaded from the same connection string used for the CREATE and
            // goes only into tableComboBox, not into IListData.
            if(this.tableComboBox != null)
            {
                this.IlistComboboxTable = DataPorterHelp.GetTablesFromSqliteDB(sqlitePath);
                this.tableComboBox.ItemsSource = this.IlistComboboxTable;
            }

        }

        /// <summary>
        /// Copies the picked setting into the boxes and loads its file's tables and columns.
        /// Writing the path also fires OnPathChanged, which repeats the table load. A missing file
        /// stops the method once the path and connection string are set, so the table box and
        /// IListData keep their earlier contents.
        /// </summary>
        private void ApplyQuickBackup(ComboBox comboBox)
        {
            if (comboBox != null && this.fillInDataPanel != null)
            {
                var val = (comboBox.SelectedItem as SQLiteModel);
                if (val != null)
                {
                    TextBox txtSqllitePath = this.fillInDataPanel.FindName("txtSqllitePath") as CPF.Controls.TextBox;
                    txtSqllitePath.Text = val.Path;
                    this.connectionString = string.Format("Data Source={0}", val.Path);
                    if (!File.Exists(val.Path)) return;
                    this.IlistComboboxTable = DataPorterHelp.GetTablesFromSqliteDB(this.connectionString);
                    this.tableComboBox.ItemsSource = this.IlistComboboxTable;

                    CPF.Controls.TextBox txtTargetTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
                    txtTargetTableName.Text = val.TableName;
                    // A table already selected in cbbTable takes precedence over the setting's
                    // stored name. Example: with cbbTable showing orders and the setting holding
                    // items, the columns of orders are loaded.
                    var tbName = (this.fillInDataPanel.FindName("cbbTable") as CPF.Controls.ComboBox).SelectedItem as string;
                    if (!string.IsNullOrEmpty(tbName))
                    {
                        this.SelectedTableName = tbName;
                        this.IListData = DataPorterHelp.GetTableColumns(this.connectionString, tbName);
                    }
                    else
                    {
                        this.SelectedTableName = val.TableName;
                        this.IListData = DataPorterHelp.GetTableColumns(this.connectionString, val.TableName);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps connectionString in step with the path box on every edit, even for a path that
        /// does not exist; in that case only the table and column loads are skipped.
        /// </summary>
        private void OnPathChanged(CpfObject sender, Object e)
        {
            if (sender is CPF.Controls.TextBox)
            {
                string path = (sender as CPF.Controls.TextBox).Text;
                this.connectionString = string.Format("Data Source={0}", path);
                if (!File.Exists(path)) return;

                this.IlistComboboxTable = DataPorterHelp.GetTablesFromSqliteDB(this.connectionString);
                if (this.tableComboBox != null) this.tableComboBox.ItemsSource = this.IlistComboboxTable;
                //选择一个表返回所有列
                if(this.tableComboBox != null && this.tableComboBox.SelectedIndex > -1)
                {
                    var tbName = this.tableComboBox.SelectedItem as string;
                    this.SelectedTableName = tbName;
                    this.IListData = DataPorterHelp.GetTableColumns(this.connectionString, tbName);
                }
                else if (this.IlistComboboxTable != null && this.IlistComboboxTable.Count > 0)
                {
                    this.IListData = DataPorterHelp.GetTableColumns(this.connectionString, this.IlistComboboxTable[0] as string);
                }
            }
        }

        /// <summary>
        /// Reloads the mapping fields for the preselected setting. XFields is replaced by an empty
        /// list before the awaited load, so a non-empty list afterwards holds only what this load
        /// added; that list then becomes IListData. Only a Button sender starts the load.
        /// </summary>
        private async void RefreshFields(CpfObject sender, Object e)
        {
            if (this.mappingPanel == null) return;

            if (this.selectedSqliteModel == null)
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help180"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            CPF.Controls.Button btn = sender as CPF.Controls.Button;
            if (btn != null)
            {
                this.selectedSqliteModel.XFields = new List<MappingField>();
                ExportGo export = ExportToSQLite.InitExportGo(this.selectedSqliteModel);
                await ExportGo.LoadAllFields(export);
                if (this.selectedSqliteModel.XFields != null && this.selectedSqliteModel.XFields.Count > 0)
                {
                    this.IListData = this.selectedSqliteModel.XFields;
                    Window owner = CPFApplication.MainWindow;
                    string caption = CPF.CPFApplication.Current.Language["Success"];
                    string message = CPF.CPFApplication.Current.Language["Help181"];
                    MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Success);
                }
                else
                {
                    Window owner = CPFApplication.MainWindow;
                    string caption = CPF.CPFApplication.Current.Language["Warning"];
                    string message = CPF.CPFApplication.Current.Language["Help182"];
                    MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Walks up the Parent chain and returns the first ancestor that is a Panel. The element
        /// itself is not tested, and null is returned when the root is reached without finding one.
        /// The argument must not be null.
        /// </summary>
        private CPF.UIElement FindParentPanel(CPF.UIElement element)
        {
            if (element.Parent != null)
            {
                var parent = element.Parent;
                if (parent is CPF.Controls.Panel)
                {
                    return parent as CPF.Controls.Panel;
                }
                else
                {
                    return FindParentPanel(parent);
                }
            }
            return null;
        }

        private string FormatValue(float value)
        {
            return value.ToString();
        }

        private void OnTableComboSelected(CpfObject sender, Object e)
        {
        }

        /// <summary>
        /// Shows the picked table's columns, read through connectionString, which holds the most
        /// recently set path. SelectedTableName is not updated here.
        /// </summary>
        private void OnTableSelected(CpfObject sender, Object e)
        {
            if (sender != null && sender is CPF.Controls.ComboBox)
            {
                if ((sender as CPF.Controls.ComboBox).SelectedItem != null && this.fillInDataPanel != null)
                {
                    var val = (sender as CPF.Controls.ComboBox).SelectedItem as string;
                    if (!string.IsNullOrEmpty(val))
                    {
                        this.IListData = DataPorterHelp.GetTableColumns(this.connectionString, val);
                    }
                }
            }
        }

        private void ApplySelectedConfig(CPF.CpfObject sender, object e)
        {
            if (sqliteModel != null)
            {
                if (selConfigComboBox.SelectedIndex != -1)
                {
                    this.sqliteModel = selConfigComboBox.SelectedItem as SQLiteModel;
                }
            }
            TextBox txtSqllitePath = this.fillInDataPanel.FindName("txtSqllitePath") as CPF.Controls.TextBox;
            this.connectionString = string.Format("Data Source={0}", txtSqllitePath.Text);
        }

    }
}
