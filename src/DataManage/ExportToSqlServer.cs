/*
 * Lets the user describe a SQL Server export target by connection string and table, save it as a
 * setting, choose a database and table, and copy the export's rows into that table.
 * sqlHelper.ConnectionString is shared state: AddConfigCommand sets it to the checked string,
 * OnDatabaseChanged points it at the chosen database, and later column lookups run on it.
 * selectedSqlServerModel is the setting that RefreshFields and ExportData work on; SelConfig and
 * AddConfigCommand set it. ExportData empties the target table, then runs the export's commands
 * while the progress bar advances page by page.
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

namespace LRCJQ.DataManage
{
    [CPF.Design.DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public partial class ExportToSqlServer : CPF.Controls.Control
    {
        /// <summary>
        /// SQLServer配置数据
        /// </summary>
        private List<SQLServerModel> sqlServerModels;

        /// <summary>
        /// SQLServer配置数据
        /// </summary>
        private List<SQLServerModel> listSQLServerModel
        {
            get { return this.sqlServerModels; }
            set { this.sqlServerModels = value; }
        }

        /// <summary>
        /// The setting that RefreshFields and ExportData act on. ExportData overwrites its
        /// connection string and table with the validated text box values before building the
        /// export.
        /// </summary>
        private SQLServerModel selectedSqlServerModel;

        /// <summary>
        /// 选择的SQLServer配置
        /// </summary>
        public SQLServerModel sqlServerModel
        {
            get { return this.selectedSqlServerModel; }
            set { this.selectedSqlServerModel = value; }
        }

        /// <summary>
        /// SQLServer配置下拉框
        /// </summary>
        private CPF.Controls.ComboBox selConfigComboBox;

        /// <summary>
        /// SQLServer配置下拉框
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
        /// 选择数据库的下拉框
        /// </summary>
        private CPF.Controls.ComboBox selectDatabaseComboBox;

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
        /// SQLServer数据库操作
        /// </summary>
        private DbHelperSQL sqlHelper = new DbHelperSQL();

        /// <summary>
        /// 选择的表
        /// </summary>
        private string selectedTableName;

        /// <summary>
        /// 已连接的数据库
        /// </summary>
        private string connectedDatabase;

        public DataTable dtGrid;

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
        public IList<string> IlistCombobox1 { get; set; }

        /// <summary>
        /// combobox1绑定数据
        /// </summary>
        public IList IListItems1 { get; set; }

        /// <summary>
        /// Stores the settings list without binding it here. OnInitialized binds it to the box
        /// named cbbQuickBackup, the name InitializeComponent also resolves as cbbSelConfig, so
        /// SelConfig and ApplyQuickBackup both answer that box's selection.
        /// </summary>
        public ExportToSqlServer(List<SQLServerModel> _listSQLServerModel)
        {
            this.InitializeComponent();

            this.listSQLServerModel = _listSQLServerModel;
            this.cbbSelConfig.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), (s, e) => this.SelConfig(s, e as CPF.CPFPropertyChangedEventArgs));
        }

        /// <summary>
        /// Selects _selIndex before the SelConfig command exists, so that first selection neither
        /// runs SelConfig nor changes selectedSqlServerModel.
        /// </summary>
        public ExportToSqlServer(List<SQLServerModel> _listSQLServerModel,int _selIndex)
        {
            this.InitializeComponent();

            this.listSQLServerModel = _listSQLServerModel;
            this.cbbSelConfig.SelectedIndex = _selIndex;
            this.cbbSelConfig.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), (s, e) => this.SelConfig(s, e as CPF.CPFPropertyChangedEventArgs));
        }

        /// <summary>
        /// cbbSelConfig is resolved from the control named cbbQuickBackup, the same name
        /// OnInitialized later binds to the settings list.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            CPFLoader.LoadFromXaml(this, this.GetType());
            this.selConfigComboBox = this.FindName("cbbQuickBackup") as CPF.Controls.ComboBox;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Each lookup below depends on exportWizard and its panels. A missing one leaves its
            // field null and skips the wiring that needs it.
            this.exportWizard = this.FindName("exportWizard") as ExportWizard;
            if (this.exportWizard != null)
            {
                this.progressBar = this.exportWizard.FindName("ProgressBar1") as CPF.Controls.ProgressBar;
                this.fillInDataPanel = this.exportWizard.FindName("pnlFillInData") as Panel;
                this.mappingPanel = this.exportWizard.FindName("pnlMapping") as Panel;
            }
            if (this.fillInDataPanel != null)
            {
                // With no preselected setting the boxes are left as loaded, whatever the combo box
                // shows.
                if (this.selectedSqlServerModel != null)
                {
                    CPF.Controls.TextBox txtSQLServerPath = this.fillInDataPanel.FindName("txtSQLServerPath") as CPF.Controls.TextBox;
                    CPF.Controls.TextBox txtTargetTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
                    // Only -1 falls back to the preselected setting; index 0 uses the combo box's
                    // own item.
                    if (this.selConfigComboBox.SelectedIndex == -1)
                    {
                        txtSQLServerPath.Text = this.selectedSqlServerModel?.ConncetionString;
                        txtTargetTableName.Text = this.selectedSqlServerModel?.TableName;
                    }
                    else
                    {
                        txtSQLServerPath.Text = (this.selConfigComboBox.SelectedItem as SQLServerModel)?.ConncetionString;
                        txtTargetTableName.Text = (this.selConfigComboBox.SelectedItem as SQLServerModel)?.TableName;
                    }
                }
                // The settings box shows each setting's "name" and gives its "id" as
                // SelectedValue.
                CPF.Controls.ComboBox cbbSettings = this.fillInDataPanel.FindName("cbbQuickBackup") as CPF.Controls.ComboBox;
                if (cbbSettings != null)
                {
                    cbbSettings.ItemsSource = this.listSQLServerModel;
                    cbbSettings.DisplayMemberPath = "name";
                    cbbSettings.ValueMemberPath = "id";
                }
                // Driver choices for cbbSpecificType, each with the same key and shown value.
                // AddConfigCommand appends the chosen value to the connection string.
                List<KeyValuePairModel> drivers = new List<KeyValuePairModel>();
                KeyValuePairModel kvp1 = new KeyValuePairModel("com.microsoft.jdbc.sqlserver.SQLServerDriver", "com.microsoft.jdbc.sqlserver.SQLServerDriver");
                KeyValuePairModel kvp2 = new KeyValuePairModel("net.sourceforge.jtds.jdbc.Driver", "net.sourceforge.jtds.jdbc.Driver");
                KeyValuePairModel kvp3 = new KeyValuePairModel("\tcom.microsoft.jdbc.sqlserver.SQLServerDriver", "\tcom.microsoft.jdbc.sqlserver.SQLServerDriver");
                KeyValuePairModel kvp4 = new KeyValuePairModel("com.microsoft.sqlserver.jdbc.SQLServerDriver", "com.microsoft.sqlserver.jdbc.SQLServerDriver");
                drivers.Add(kvp1);
                drivers.Add(kvp2);
                drivers.Add(kvp3);
                drivers.Add(kvp4);
                CPF.Controls.ComboBox cbbSpecificType = this.fillInDataPanel.FindName("cbbSpecificType") as CPF.Controls.ComboBox;
                if (cbbSpecificType != null)
                {
                    cbbSpecificType.ItemsSource = drivers;
                    cbbSpecificType.ValueMemberPath = "Key";
                    cbbSpecificType.DisplayMemberPath = "Value";
                }

                CPF.Controls.Button btnAddConfig = this.fillInDataPanel.FindName("btnAddConfig") as CPF.Controls.Button;
                if (btnAddConfig != null)
                {
                    btnAddConfig.Commands.Add(nameof(CPF.Controls.Button.Click), (s, e) => this.AddConfigCommand());
                }
                CPF.Controls.Button btnCreateTable = this.fillInDataPanel.FindName("btnCreateTable") as CPF.Controls.Button;
                if (btnCreateTable != null)
                {
                    // The button named btnCreateTable starts ExportData, which needs an existing
                    // table and empties it before writing.
                    btnCreateTable.Commands.Add(nameof(CPF.Controls.Button.Click), this.ExportData);
                }
                CPF.Controls.ComboBox cbbQuickBackup = this.fillInDataPanel.FindName("cbbQuickBackup") as CPF.Controls.ComboBox;
                if (cbbQuickBackup != null)
                {
                    // ApplyQuickBackup reads the picked item's connection string directly, so the
                    // selected item must be a SQLServerModel.
                    cbbQuickBackup.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), (CpfObject s, Object args) => {
                        this.ApplyQuickBackup(s as CPF.Controls.ComboBox);
                    });
                }
                CPF.Controls.ComboBox cbbDatabases = this.fillInDataPanel.FindName("cbbDatabases") as CPF.Controls.ComboBox;
                if (cbbDatabases != null)
                {
                    // The database box is stored before its handler is attached, because
                    // AttachDatabaseHandler reads the field.
                    this.selectDatabaseComboBox = cbbDatabases;
                    this.AttachDatabaseHandler();
                }
                CPF.Controls.ComboBox cbbTable = this.fillInDataPanel.FindName("cbbTable") as CPF.Controls.ComboBox;
                if (cbbTable != null)
                {
                    // tableComboBox is set only here; ToggleConnection and OnDatabaseChanged use
                    // it without looking it up again.
                    this.tableComboBox = cbbTable;
                    cbbTable.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), this.OnTableSelected);
                }
                CPF.Controls.Button btnConnect = this.fillInDataPanel.FindName("btnConnect") as CPF.Controls.Button;
                if (btnConnect != null)
                {
                    // ToggleConnection either unlocks the database and table boxes, or loads the
                    // chosen table's columns and locks the boxes.
                    btnConnect.Commands.Add(nameof(CPF.Controls.Button.Click), this.ToggleConnection);
                }
            }
            if (this.mappingPanel != null)
            {
                CPF.Controls.Button btnRefreshFields = this.mappingPanel.FindName("btnRefreshFields") as CPF.Controls.Button;
                if (btnRefreshFields != null)
                {
                    btnRefreshFields.Commands.Add(nameof(CPF.Controls.Button.Click), this.RefreshFields);
                }
            }
        }

        /// <summary>
        /// Maps a display label to a column key. "连接字符串" and "connection string" both give
        /// "ConncetionString", and any other label comes back unchanged; for example, "TableName"
        /// stays "TableName".
        /// </summary>
        private string MapColumnName(string label)
        {
            switch (label)
            {
                case "连接字符串":
                case "connection string":
                    return "ConncetionString";
                default:
                    return label;
            }
        }

        /// <summary>
        /// Wires OnDatabaseChanged to the database box; with no box, nothing is attached.
        /// </summary>
        private void AttachDatabaseHandler()
        {
            if (this.selectDatabaseComboBox != null)
            {
                this.selectDatabaseComboBox.Commands.Add(nameof(CPF.Controls.ComboBox.SelectedIndex), this.OnDatabaseChanged);
            }
        }

        /// <summary>
        /// Checks and saves a new setting, then lists the server's databases. The driver from
        /// cbbSpecificType is appended to the text box value: "Server=s;Database=d" with driver X
        /// becomes "Server=s;Database=d;Driver=X". This combined string is what is tested, compared
        /// for duplicates and stored. Without the driver box, the method ends silently.
        /// </summary>
        public async void AddConfigCommand()
        {
            if (this.fillInDataPanel == null) return;
            CPF.Controls.ComboBox cbbSpecificType = this.fillInDataPanel.FindName("cbbSpecificType") as CPF.Controls.ComboBox;
            CPF.Controls.TextBox txtConnectionString = this.fillInDataPanel.FindName("txtSQLServerPath") as CPF.Controls.TextBox;
            CPF.Controls.TextBox txtTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
            string connectionString = txtConnectionString.Text;
            string tableName = txtTableName.Text;
            if (cbbSpecificType != null)
            {
                string driver = cbbSpecificType.SelectedValue as string;
                if(!string.IsNullOrEmpty(driver))
                {
                    connectionString += string.Format(";Driver={0}", driver);
                }
            }
            else
            {
                return;
            }
            if (string.IsNullOrEmpty(connectionString))
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help167"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The helper keeps this string for later schema, table and database calls. A null or
            // column-less schema result is treated as a failed connection, and nothing is saved.
            this.sqlHelper.ConnectionString = connectionString;
            DataTable schema = await this.sqlHelper.GetSchemaColumnsFirstDataBasesAsync(this.MapColumnName("连接字符串"));
            if (schema == null || schema.Columns.Count == 0)
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help168"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // A duplicate needs both the full connection string, driver part included, and the
            // table name to match ignoring case. The same string with another table is accepted.
            foreach (SQLServerModel model in this.listSQLServerModel)
            {
                string connstr = model.ConncetionString;
                string table = model.TableName;
                if (string.Equals(connectionString, connstr, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(tableName, table, StringComparison.OrdinalIgnoreCase))
                {
                    Window owner = CPFApplication.MainWindow;
                    string caption = CPF.CPFApplication.Current.Language["Warning"];
                    string message = CPF.CPFApplication.Current.Language["Help169"];
                    MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            // The checked connection and table become the chosen setting, saved; the inputs are
            // cleared before the database list is loaded.
            this.listSQLServerModel.Add(this.selectedSqlServerModel = new SQLServerModel { ConncetionString = connectionString, TableName = tableName });
            ExportSettings.Save();
            txtConnectionString.Text = string.Empty;
            txtTableName.Text = string.Empty;
            Window mainWindow = CPFApplication.MainWindow;
            string successCaption = CPF.CPFApplication.Current.Language["Success"];
            string successMessage = CPF.CPFApplication.Current.Language["Help4"];
            MessageBox.Shared.Show(mainWindow, successMessage, successCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // The database list is read through a SqlSugar client on the combined string and bound
            // to selectDatabaseComboBox; choosing a database then runs OnDatabaseChanged.
            var client = DataPorterHelp.SqlSugarSQLServerHelper(connectionString);
            this.IlistCombobox1 = client.DbMaintenance.GetDataBaseList();
            this.selectDatabaseComboBox.ItemsSource = this.IlistCombobox1;
        }

        /// <summary>
        /// Fills connection and table text from the chosen setting, which the export then uses;
        /// index -1 uses the preselected setting.
        /// </summary>
        void SelConfig(CpfObject s, CPF.CPFPropertyChangedEventArgs eventArgs)
        {
            if ((s as ComboBox).SelectedIndex == -1)
            {
                TextBox txtSQLServerPath = this.fillInDataPanel.FindName("txtSQLServerPath") as CPF.Controls.TextBox;
                TextBox txtTargetTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
                txtSQLServerPath.Text = this.selectedSqlServerModel?.ConncetionString;
                txtTargetTableName.Text = this.selectedSqlServerModel?.TableName;
            }
            else
            {
                // A real selection replaces the setting that RefreshFields and ExportData act on;
                // index -1 keeps the previous one.
                this.selectedSqlServerModel = (s as ComboBox).SelectedItem as SQLServerModel;
                TextBox txtSQLServerPath = this.fillInDataPanel.FindName("txtSQLServerPath") as CPF.Controls.TextBox;
                TextBox txtTargetTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
                txtSQLServerPath.Text = ((s as ComboBox).SelectedItem as SQLServerModel)?.ConncetionString;
                txtTargetTableName.Text = ((s as ComboBox).SelectedItem as SQLServerModel)?.TableName;
            }
        }

        /// <summary>
        /// Replaces the setting's XFields with an empty list, builds the export through SetExportGo
        /// and shows that list through IListData. Without a preselected setting it warns and stops,
        /// and only a Button sender does the work.
        /// </summary>
        private async void RefreshFields(CpfObject sender, Object args)
        {
            if (this.mappingPanel == null) return;

            if (this.selectedSqlServerModel == null)
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["SelNeedDB"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            CPF.Controls.Button btn = sender as CPF.Controls.Button;
            if (btn != null)
            {
                this.selectedSqlServerModel.XFields = new List<MappingField>();
                ExportGo export = SetExportGo(this.selectedSqlServerModel);
                this.IListData = this.selectedSqlServerModel.XFields;
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Success"];
                string message = CPF.CPFApplication.Current.Language["Help170"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Info);
            }
        }

        /// <summary>
        /// 按钮连接切换数据库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ToggleConnection(CpfObject sender, Object e)
        {
            // The button's text holds the state. The Help38 label means the boxes are locked, so a
            // click unlocks them and relabels the button Help14. Any other label means unlocked,
            // so a click loads columns and locks the boxes again.
            if (sender is CPF.Controls.Button)
            {
                if (string.Equals((sender as CPF.Controls.Button).Content as string, CPF.CPFApplication.Current.Language["Help38"]))
                {
                    this.selectDatabaseComboBox.IsEnabled = true;
                    this.tableComboBox.IsEnabled = true;
                    (sender as CPF.Controls.Button).Content = CPF.CPFApplication.Current.Language["Help14"];
                    this.selectDatabaseComboBox.Background = Color.White;
                    this.tableComboBox.Background = Color.White;
                    // Unlocked boxes narrower than 95 are widened to exactly 95; wider ones keep
                    // their width.
                    if (this.selectDatabaseComboBox.ActualSize.Width < 95)
                    {
                        this.selectDatabaseComboBox.Width = 95;
                    }
                    if (this.tableComboBox.ActualSize.Width < 95)
                    {
                        this.tableComboBox.Width = 95;
                    }
                }
                else
                {
                    // Locking needs both a database and a table. If either is missing, a warning
                    // is shown and the boxes stay unlocked.
                    if (this.selectDatabaseComboBox.SelectedIndex == -1)
                    {
                        Window owner = CPFApplication.MainWindow;
                        string caption = CPF.CPFApplication.Current.Language["Warning"];
                        string message = CPF.CPFApplication.Current.Language["SelNeedDB"];
                        MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    if (this.tableComboBox.SelectedIndex == -1)
                    {
                        Window owner = CPFApplication.MainWindow;
                        string caption = CPF.CPFApplication.Current.Language["Warning"];
                        string message = CPF.CPFApplication.Current.Language["SelNeedTableSqlserver"];
                        MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    string databaseName = this.selectDatabaseComboBox.SelectedItem as string;
                    string name = this.tableComboBox.SelectedItem as string;
                    // connectedDatabase is the database last chosen in OnDatabaseChanged. When it
                    // matches, the table index saved by OnTableSelected is restored; otherwise the
                    // first table is selected. In both cases the name read before that reset is
                    // stored as selectedTableName.
                    if (string.Equals(connectedDatabase, databaseName))
                    {
                        // Asks for the columns of the given database and table and keeps their
                        // COLUMN_NAME values as the page's data.
                        DataTable schema = await this.sqlHelper.GetSchemaColumnsDataBasesAsync(new string[2] { databaseName, name });
                        List<string> columns = new List<string>();
                        foreach (DataRow row in schema.Rows)
                        {
                            // Example: schema rows with COLUMN_NAME values Id and Name give an
                            // IListData of ["Id", "Name"].
                            columns.Add(row["COLUMN_NAME"].ToString());
                        }
                        this.IListData = columns;
                        // When the index actually changes, this fires OnTableSelected, which
                        // writes its own column list into IListData after the one just set.
                        this.tableComboBox.SelectedIndex = selectedTableIndex;

                        if (this.tableComboBox.ActualSize.Width < 95)
                        {
                            this.tableComboBox.Width = 95;
                        }
                        // Locked boxes are disabled and tinted, and the button returns to the
                        // Help38 label that the next click tests.
                        this.selectDatabaseComboBox.IsEnabled = false;
                        this.tableComboBox.IsEnabled = false;
                        (sender as CPF.Controls.Button).Content = CPF.CPFApplication.Current.Language["Help38"];
                        this.selectDatabaseComboBox.Background = new Color(236, 240, 241, 123);
                        this.tableComboBox.Background = new Color(236, 240, 241, 123);
                        this.selectedTableName = name;
                    }
                    else
                    {
                        DataTable schema = await this.sqlHelper.GetSchemaColumnsDataBasesAsync(new string[2] { databaseName, name });
                        List<string> columns = new List<string>();
                        foreach (DataRow row in schema.Rows)
                        {
                            columns.Add(row["COLUMN_NAME"].ToString());
                        }
                        this.IListData = columns;
                        // With a different database, the table box starts again at its first
                        // table.
                        this.tableComboBox.SelectedIndex = 0;

                        if (this.tableComboBox.ActualSize.Width < 95)
                        {
                            this.tableComboBox.Width = 95;
                        }
                        this.selectDatabaseComboBox.IsEnabled = false;
                        this.tableComboBox.IsEnabled = false;
                        (sender as CPF.Controls.Button).Content = CPF.CPFApplication.Current.Language["Help38"];
                        this.selectDatabaseComboBox.Background = new Color(236, 240, 241, 123);
                        this.tableComboBox.Background = new Color(236, 240, 241, 123);
                        this.selectedTableName = name;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the picked setting's connection string into the path box. The table name, taken
        /// via SQLServerModel.query with the key "TableName", goes into the table box. A table
        /// selected in cbbTable wins over that name for the column list, which is read through a
        /// SqlSugar client on the setting's connection string.
        /// </summary>
        private void ApplyQuickBackup(CPF.Controls.ComboBox comboBox)
        {
            if (comboBox != null && this.fillInDataPanel != null)
            {
                var val = (comboBox.SelectedItem as SQLServerModel).ConncetionString;
                if (val != null)
                {
                    TextBox txtSQLServerPath = this.fillInDataPanel.FindName("txtSQLServerPath") as CPF.Controls.TextBox;
                    txtSQLServerPath.Text = val;

                    TextBox txtTargetTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;
                    txtTargetTableName.Text = SQLServerModel.query(val, "TableName");
                    var tbName = (this.fillInDataPanel.FindName("cbbTable") as CPF.Controls.ComboBox).SelectedItem as string;
                    if(!string.IsNullOrEmpty(tbName))
                    {
                        this.selectedTableName = tbName;
                        this.IListData = DataPorterHelp.SqlSugarSQLServerHelper((comboBox.SelectedItem as SQLServerModel).ConncetionString).GetTableColumns(tbName);
                    }
                    else
                    {
                        this.selectedTableName = SQLServerModel.query(val, "TableName");
                        this.IListData = DataPorterHelp.SqlSugarSQLServerHelper((comboBox.SelectedItem as SQLServerModel).ConncetionString).GetTableColumns(SQLServerModel.query(val, "TableName"));
                    }
                }
            }
        }

        /// <summary>
        /// Validates the two boxes, confirms the table exists, stores both values in the selected
        /// setting, empties the table and runs each export command in order. Each failing check
        /// shows a warning and returns before anything is written. selectedSqlServerModel must
        /// already be set by SelConfig or AddConfigCommand.
        /// </summary>
        private async void ExportData(CpfObject sender, Object e)
        {
            //验证填写连接字符串与表名
            if (this.fillInDataPanel == null) return;

            TextBox txtConnectionString = this.fillInDataPanel.FindName("txtSQLServerPath") as CPF.Controls.TextBox;
            TextBox txtTableName = this.fillInDataPanel.FindName("txtTargetTableName") as CPF.Controls.TextBox;

            string cs = txtConnectionString.Text;
            string tbName = txtTableName.Text;
            if (string.IsNullOrEmpty(cs))
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["SelNeedDBSQLServerPath"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (string.IsNullOrEmpty(tbName))
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["SelNeedTableName"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // sqlHelper now targets the entered string, replacing any database chosen in
            // OnDatabaseChanged.
            this.sqlHelper.ConnectionString = cs;
            // A missing table stops the export before any row is deleted; a refused connection is
            // reported as the check (AddConfigCommand) reports it.
            bool isExist;
            try
            {
                isExist = await this.sqlHelper.TableExists(cs, tbName);
            }
            catch (Microsoft.Data.SqlClient.SqlException)
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help168"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!isExist)
            {
                Window owner = CPFApplication.MainWindow;
                string caption = CPF.CPFApplication.Current.Language["Warning"];
                string message = CPF.CPFApplication.Current.Language["Help171"] + tbName + CPF.CPFApplication.Current.Language["Help172"];
                MessageBox.Shared.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The setting takes the connection and table just checked, so the commands go there.
            this.selectedSqlServerModel.ConncetionString = cs;
            this.selectedSqlServerModel.TableName = tbName;
            ExportGo export = ExportToSqlServer.SetExportGo(this.selectedSqlServerModel);
            //清空表数据
            await export.BaseHelper.ExecuteNonQueryAsync(string.Format("DELETE FROM [{0}]", tbName.Replace("]", "]]")));

            // step is the advance per page change: 100 divided by the command count with integer
            // division. Example: 3 commands give 33. With 0 commands step is 100, but the loop
            // does not run and the bar is simply set to 100 at the end.
            int step = 0;
            if (this.progressBar != null)
            {
                step = export.ListCmds.Count > 0 ? 100 / export.ListCmds.Count : 100;
                this.progressBar.Value = 0;
            }
            int i = 0;
            // The first command's page is the starting page, so the bar moves only when a later
            // command belongs to a new page. Example: pages 1, 1, 2, 3 over 4 commands give a step
            // of 25. The bar reads 0, then 25 at the first page-2 command, then 50 at page 3, then
            // 100 after the loop.
            int page = export.ListCmds.Count > 0 ? export.ListCmds[0].Page : 0;
            foreach (var item in export.ListCmds)
            {
                if (this.progressBar != null)
                {
                    if (item.Page != page)
                    {
                        // Any advance past 100 is capped at 100.
                        if (this.progressBar.Value + step <= 100)
                            this.progressBar.Value = this.progressBar.Value + step;
                        else
                            this.progressBar.Value = 100;
                        page = item.Page;
                    }
                }
                // Commands run one at a time in ListCmds order, each awaited before the next
                // starts.
                await export.BaseHelper.ExecuteNonQueryAsync(item.SQL);
                i++;
            }
            if (this.progressBar != null)
            {
                this.progressBar.Value = 100;
            }

            string successCaption = CPF.CPFApplication.Current.Language["Success"];
            // The number shown is ListCmds.Count, the number of commands that were run.
            string successMessage = CPF.CPFApplication.Current.Language["Help173"] + export.ListCmds.Count;
            CPF.Dialogs.MessageBox.Shared.Show(this.exportWizard, successMessage, successCaption, MessageBoxButtons.OK, MessageBoxIcon.Info);
            // The message is owned by the wizard, which then moves on with ToNext(false).
            this.exportWizard.ToNext(false);
        }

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

        private void OnDatabaseSelected(CpfObject sender, Object e)
        {
        }

        /// <summary>
        /// Records the picked table's index and name for ToggleConnection to reuse, then shows that
        /// table's columns. An empty or non-string item changes nothing.
        /// </summary>
        private void OnTableSelected(CpfObject sender, Object e)
        {
            if (sender is CPF.Controls.ComboBox)
            {
                if ((sender as CPF.Controls.ComboBox).SelectedItem != null && this.fillInDataPanel != null)
                {
                    var val = (sender as CPF.Controls.ComboBox).SelectedItem as string;
                    if (!string.IsNullOrEmpty(val))
                    {
                        this.selectedTableIndex = (sender as CPF.Controls.ComboBox).SelectedIndex;
                        this.selectedTableName = val;
                        // Reads the columns on the checked connection, now on the chosen database.
                        this.IListData = DataPorterHelp.SqlSugarSQLServerHelper(this.sqlHelper.ConnectionString).GetTableColumns(val);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the chosen database on the wizard and loads that server's tables into
        /// tableComboBox.
        /// </summary>
        private void OnDatabaseChanged(CpfObject sender, Object e)
        {
            if (sender is CPF.Controls.ComboBox)
            {
                if ((sender as CPF.Controls.ComboBox).SelectedItem != null && this.fillInDataPanel != null)
                {
                    var val = (sender as CPF.Controls.ComboBox).SelectedItem as string;
                    if (!string.IsNullOrEmpty(val))
                    {
                        // The wizard receives the database name before the connection is switched.
                        this.exportWizard.DatabaseName = val;

                        // The checked connection goes to the chosen database, whose tables are listed.
                        this.sqlHelper.ConnectionString = this.ConnectionOf(this.connectedDatabase = val);
                        // IlistCombobox1 now holds the table list. The database box keeps the list
                        // object it was bound to in AddConfigCommand, so only this property
                        // changes.
                        this.IlistCombobox1 = DataPorterHelp.SqlSugarSQLServerHelper(this.sqlHelper.ConnectionString).DbMaintenance.GetTableInfoList(false);
                        this.tableComboBox.ItemsSource = this.IlistCombobox1;
                        // Selecting index 0 shows the first table and fires OnTableSelected when
                        // the index actually changes.
                        this.tableComboBox.SelectedIndex = 0;
                    }
                }
            }
        }
    }
}
