namespace LRCJQ
{
    /// <summary>
    /// The saved export settings (JsonDealCls.GetExportModels/SaveExportModels in the config
    /// folder), read once per folder and shared by the export pages, so that a setting saved on a
    /// page shows in their lists at once.
    /// </summary>
    public static class ExportSettings
    {
        static string folder;
        static ExportModel models;

        public static ExportModel Models
        {
            get
            {
                if (folder != Config.ConfigDir)
                {
                    models = JsonDealCls.GetExportModels();
                    models.listSQLiteModel ??= new List<SQLiteModel>();
                    models.listHTMLModel ??= new List<HTMLModel>();
                    folder = Config.ConfigDir;
                }
                return models;
            }
        }

        public static void Save() => JsonDealCls.SaveExportModels(Models);
    }
}
