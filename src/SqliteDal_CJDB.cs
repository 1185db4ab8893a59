using System;
using System.Data.Common;
using System.Data.SQLite;

namespace LRCJQ
{
    /// <summary>
    /// SQLite数据库操作
    /// </summary>
    public class SqliteDal_CJDB : SqliteDal
    {
        /// <summary>
        /// 创建数据库
        /// </summary>
        /// <param name="dbName">数据库名称</param>
        public SqliteDal_CJDB(string dbName)
        {

            // dbName is a name without extension. The file lives under the "提取数据库" subfolder of
            // database_folder.
            m_Conn = "Data Source=" + DBclassHelper.database_folder + "/提取数据库/" + dbName + ".s3db";

            try
            {
                // A new file gets intNewFile = 1 and an existing one gets 0. If creation fails, the
                // flag is left as it was. No tables are created here.
                if (!DBclassHelper.DBpath_Exist_database(".s3db", "提取数据库/" + dbName))
                {
                    Directory.CreateDirectory(DBclassHelper.database_folder + "/提取数据库");
                    SQLiteConnection.CreateFile(DBclassHelper.database_folder + "/提取数据库/" + dbName + ".s3db");
                    if (DBclassHelper.FileExist(DBclassHelper.database_folder + "/提取数据库/" + dbName + ".s3db"))
                    {
                        MessageShow.Show("创建成功 ： " + dbName + " 数据库文件");
                        this.intNewFile = 1;
                    }
                    else
                    {
                        MessageShow.Show("创建失败 ： " + dbName + " 数据库文件");
                    }
                }
                else
                {
                    this.intNewFile = 0;
                }
            }
            catch (Exception e)
            {
                MessageShow.Show(e.Message);
            }
        }
    }
}
