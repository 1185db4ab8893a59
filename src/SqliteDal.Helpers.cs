using System.Data.SQLite;

namespace LRCJQ
{
    public partial class SqliteDal
    {
        /// <summary>
        /// 1 when the constructor created a new database file, 0 when it was there already.
        /// </summary>
        public int intNewFile;

        protected string SQLStr;

        /// <summary>
        /// The subclasses' name for the one connection string every query opens.
        /// </summary>
        protected string m_Conn { get => connStr; set => connStr = value; }

        protected void DBExcute(string strSql) => Execute(strSql);

        /// <summary>
        /// Adds each key and value as a parameter (the key with or without its "@").
        /// </summary>
        static void AttachParameters(SQLiteCommand cmd, Dictionary<string, object> dicParameters)
        {
            if (dicParameters == null) return;
            foreach (var p in dicParameters)
                cmd.Parameters.AddWithValue(p.Key.StartsWith("@") ? p.Key : "@" + p.Key, p.Value);
        }
    }

    public class DBclassHelper
    {
        /// <summary>
        /// 数据库文件夹
        /// </summary>
        public static string database_folder = Path.Combine(Config.SoftDir, "database");

        public static bool FileExist(string path) => File.Exists(path);

        /// <summary>
        /// 数据库文件夹下的文件（相对名称，不带扩展名）是否存在
        /// </summary>
        public static bool DBpath_Exist_database(string ext, string relName) => File.Exists(database_folder + "/" + relName + ext);
    }

    public class Constant
    {
        public class App
        {
            /// <summary>
            /// 程序目录（带结尾分隔符）
            /// </summary>
            public static string BasePath = Config.SoftDir;
        }
    }

    public class UIManager
    {
        static readonly UIManager instance = new UIManager();

        public static UIManager Instance() => instance;

        /// <summary>
        /// 把界面设置文件夹中的文件导入数据库的界面设置表：文件名为UI名称，每行为
        /// 元素名称、text文字、tag数据、备注1、备注2，以Tab分隔。strUIName不为空时只导入该UI。
        /// </summary>
        public void ChangeDataToDB(string strFolder, string strUIName)
        {
            if (!Directory.Exists(strFolder)) return;
            var db = new SqliteDal_DB("数据库");
            foreach (var file in Directory.GetFiles(strFolder))
            {
                var ui = Path.GetFileNameWithoutExtension(file);
                if (strUIName != "" && ui != strUIName) continue;
                foreach (var line in File.ReadAllLines(file).Where(l => l.Trim() != ""))
                {
                    var v = line.Split('\t').Concat(new string[5]).ToArray();
                    db.Insert("界面设置", new Dictionary<string, object> { { "UI名称", ui }, { "元素名称", v[0] }, { "text文字", v[1] }, { "tag数据", v[2] }, { "备注1", v[3] }, { "备注2", v[4] } });
                }
            }
        }
    }
}
