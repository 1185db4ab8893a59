namespace LRCJQ.Common
{
    /// <summary>File and folder checks of the export pages.</summary>
    public static class Common
    {
        public static bool DirectoryExists(string path) => Directory.Exists(path);

        /// <summary>Creates the folder; null when it cannot be created.</summary>
        public static DirectoryInfo CreateDirectory(string path)
        {
            try { return Directory.CreateDirectory(path); }
            catch (Exception) { return null; }
        }

        public static bool File_Exists(string path) => File.Exists(path);
    }
}
