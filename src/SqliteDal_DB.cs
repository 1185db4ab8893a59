/*
 * Opens a SQLite database file under DBclassHelper.database_folder, and for one name also creates
 * and seeds it, by setting the inherited connection string and intNewFile flag. The constructor
 * builds m_Conn first and then checks whether the file exists. Only when the name is "数据库" and the
 * file is missing does it create the file, build 配置表, seven 网页临时数据表 tables, 文件管理 and 界面设置, insert
 * two rows into 配置表 and pass the 界面设置 folder to UIManager. Failures are reported through
 * MessageShow rather than thrown.
 */
using CPF.Drawing;
using System;
using System.Data.Common;
using System.Data.SQLite;

namespace LRCJQ
{
    /// <summary>
    /// SQLite数据库操作
    /// </summary>
    public partial class SqliteDal_DB : SqliteDal
    {
        /// <summary>
        /// 创建数据库
        /// </summary>
        /// <param name="dbName">数据库名称</param>
        public SqliteDal_DB(string dbName)
        {

            // m_Conn is assigned before any file check, so it is set even when the file is missing
            // and not created; the DBExcute calls below run after it is in place. dbName carries
            // no .s3db extension.
            m_Conn = "Data Source=" + DBclassHelper.database_folder + "/" + dbName + ".s3db";
            try
            {
                if (!DBclassHelper.FileExist(DBclassHelper.database_folder + "/" + dbName + ".s3db"))
                {
                    // Only the name "数据库" is created on demand. Any other missing database just
                    // shows a message, and intNewFile stays untouched.
                    if (dbName == "数据库")
                    {
                        // CreateDirectory does nothing when the folder already exists, so this
                        // step only matters the first time the folder is used.
                        Directory.CreateDirectory(DBclassHelper.database_folder);
                        SQLiteConnection.CreateFile(DBclassHelper.database_folder + "/" + dbName + ".s3db" );
                        // The file is checked again after CreateFile. Only when it is present is
                        // intNewFile set to 1 and the schema built.
                        if (DBclassHelper.FileExist(DBclassHelper.database_folder + "/" + dbName + ".s3db"))
                        {
                            MessageShow.Show("创建成功 ： " + dbName + " 数据库文件");
                            this.intNewFile = 1;
                            // 配置表 is created first because the two inserts that follow write into
                            // it. Each statement runs on its own through DBExcute, in the order
                            // shown.
                            SQLStr = "create table 配置表 (编号 INTEGER ,模块路径 varchar(255) ,区域编号 varchar(20) ,类型 varchar(20) ,值 varchar(255) ,模块值 varchar(255))  ";
                            this.DBExcute(SQLStr);

                            SQLStr = "insert into 配置表(编号, 模块路径, 区域编号, 类型, 值, 模块值) values(11111, '', 'aaaaaa', 'aaaaa', '多线程提速', '多线程提速')  ";
                            this.DBExcute(SQLStr);
                            SQLStr = "insert into 配置表(编号, 模块路径, 区域编号, 类型, 值, 模块值) values(0, './/', '在两行中间增加几行', 'Web', '多线程提速', 'null')  ";
                            this.DBExcute(SQLStr);

                            // The seven 网页临时数据表 tables share one column layout and differ only in
                            // the trailing number.
                            SQLStr = "create table 网页临时数据表1(网页地址 varchar(255),数据用途 varchar(255),数据格式 varchar(16),数据内容 longtext)  ";
                            this.DBExcute(SQLStr);
                            SQLStr = "create table 网页临时数据表2(网页地址 varchar(255),数据用途 varchar(255),数据格式 varchar(16),数据内容 longtext)  ";
                            this.DBExcute(SQLStr);
                            SQLStr = "create table 网页临时数据表3(网页地址 varchar(255),数据用途 varchar(255),数据格式 varchar(16),数据内容 longtext)  ";
                            this.DBExcute(SQLStr);
                            SQLStr = "create table 网页临时数据表4(网页地址 varchar(255),数据用途 varchar(255),数据格式 varchar(16),数据内容 longtext)  ";
                            this.DBExcute(SQLStr);
                            SQLStr = "create table 网页临时数据表5(网页地址 varchar(255),数据用途 varchar(255),数据格式 varchar(16),数据内容 longtext)  ";
                            this.DBExcute(SQLStr);
                            SQLStr = "create table 网页临时数据表6(网页地址 varchar(255),数据用途 varchar(255),数据格式 varchar(16),数据内容 longtext)  ";
                            this.DBExcute(SQLStr);
                            SQLStr = "create table 网页临时数据表7(网页地址 varchar(255),数据用途 varchar(255),数据格式 varchar(16),数据内容 longtext)  ";
                            this.DBExcute(SQLStr);


                            SQLStr = "create table 文件管理(文件路径 varchar(255),文件名称 varchar(255),备注1 varchar(255),备注2 varchar(255),备注3 varchar(255),备注4 varchar(255))  ";
                            this.DBExcute(SQLStr);

                            SQLStr = "create table 界面设置(UI名称 varchar(255),元素名称 varchar(255),text文字 varchar(255),tag数据 varchar(255),备注1 varchar(255),备注2 varchar(255))  ";
                            this.DBExcute(SQLStr);
                            // Only the last statement, the 界面设置 create, is printed, because SQLStr
                            // is overwritten at each step.
                            debug.PrintLine(this.SQLStr);
                            // Runs only after 界面设置 exists. It passes the win/界面设置/ folder under
                            // the application base path, with an empty second argument.
                            UIManager.Instance().ChangeDataToDB(Constant.App.BasePath + @"win/界面设置/", "");
                        }
                        else
                        {
                            MessageShow.Show("创建失败 ： " + dbName + " 数据库文件");
                        }
                    }
                    else
                    {
                        // Any other missing database gets only this message.
                        MessageShow.Show(dbName + ".s3db" + "-当前DB路径不存在！");
                    }
                }
                else
                {
                    // An existing file is left as it is: no tables are checked or added, so it
                    // keeps whatever schema it already has.
                    this.intNewFile = 0;
                }
            }
            catch (Exception e)
            {
                // An exception from any step, including a DBExcute during seeding, stops the
                // remaining steps and shows only its message. By then intNewFile may already be 1.
                MessageShow.Show(e.Message);
            }
        }
    }
}
