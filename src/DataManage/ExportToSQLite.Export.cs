using System.Collections;
using System.Data.SQLite;
using CPF;
using CPF.Controls;
using CPF.UnitlyForm;

namespace LRCJQ.DataManage
{
    public partial class ExportToSQLite
    {
        public static ExportGo InitExportGo(IExportBase model) => new ExportGo(model);

        /// <summary>
        /// Pairs the model's mapping (every collected field when it has none) with the table's
        /// columns of the same name, case aside: sets each field's TargetField (null when no column
        /// matches), makes the model the export's target, and returns how many fields matched.
        /// </summary>
        public static int MatchFields(ExportGo export, IExportBase model, IList tableColumns)
        {
            export.Model = model;
            if (model.XFields == null || model.XFields.Count == 0)
                ExportGo.LoadAllFields(export).Wait();
            var columns = tableColumns.Cast<string>().ToList();
            foreach (var field in model.XFields)
                field.TargetField = columns.FirstOrDefault(c => string.Equals(c, field.SourceField, StringComparison.OrdinalIgnoreCase));
            return model.XFields.Count(f => f.TargetField != null);
        }

        /// <summary>
        /// The export after the check and match: runs the export's commands (one INSERT per
        /// collected record) on the chosen file, the bar going on from 20 to 100, then tells how many.
        /// </summary>
        private async void ExportRows(ExportGo export)
        {
            export.BaseHelper = new ExportDbHelper(() => new SQLiteConnection(this.connectionString));
            for (int i = 0; i < export.ListCmds.Count; i++)
            {
                await export.BaseHelper.ExecuteNonQueryAsync(export.ListCmds[i].SQL);
                if (this.progressBar != null) this.progressBar.Value = 20 + 80 * (i + 1) / export.ListCmds.Count;
            }
            string caption = CPFApplication.Current.Language["Success"];
            string message = CPFApplication.Current.Language["Help173"] + export.ListCmds.Count;
            MessageBox.Shared.Show(CPFApplication.MainWindow, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Success);
        }
    }
}
