/*
 * Runs SQLite work through System.Data.SQLite. CreateConn or CreateEncryptionConn sets the
 * connection string, and then each method opens its own connection, runs one command and disposes
 * both. Values travel as named parameters passed to AttachParameters, while table names, column
 * names and delete conditions are written into the SQL text as given. Insert, Update and Exist
 * build their statements from dictionary keys, and the schema helpers read sqlite_master or the
 * columns a query returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace LRCJQ
{
    //数据库操作类
    public partial class SqliteDal
    {
        /// <summary>
        /// Empty until CreateEncryptionConn or CreateConn runs (or a subclass sets m_Conn); every
        /// query method below opens its own connection from this string.
        /// </summary>
        private string connStr = "";

        /// <summary>
        /// Leaves connStr empty, so CreateConn or CreateEncryptionConn has to run before any query
        /// method.
        /// </summary>
        public SqliteDal()
        {
        }

        /// <summary>
        /// 修改数据库密码
        /// </summary>
        /// <param name="filePath">原数据库文件</param>
        /// <param name="newPassword">新密码</param>
        public void ChangePassword(string filePath, string newPassword, string originalPassword)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source = " + filePath + ";Pooling = true; FailIfMissing = false;"))
            {
                // The current password must be set before Open so the file can be read; with
                // FailIfMissing=false, a missing file is created instead of raising an error.
                conn.SetPassword(originalPassword);
                conn.Open();

                // Re-keys the file to newPassword. connStr is not touched, so CreateEncryptionConn
                // still uses its own fixed password afterwards.
                conn.ChangePassword(newPassword);
            }
        }

        public void CreateEncryptionConn(string filePath)
        {
            // Only stores the string; nothing is opened until a query method runs.
            this.connStr = "Data Source = " + filePath + ";Version=3;Password=YOUR_DB_PASSWORD;Pooling = true; FailIfMissing = false;";
        }

        public void CreateConn(string sConn)
        {
            // sConn must supply at least the Data Source part. For example, "Data Source=a.db"
            // becomes "Data Source=a.db;Version=3;Pooling = true; FailIfMissing = false;".
            this.connStr = sConn + ";Version=3;Pooling = true; FailIfMissing = false;";
        }

        public object ExecuteScalar(string strSql, Dictionary<string, object> dicParameters = null)
        {
            using (SQLiteConnection conn = new SQLiteConnection(this.connStr))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(strSql, conn))
                {
                    AttachParameters(cmd, dicParameters);
                    // Returns the first column of the first row; ADO.NET gives null when the query
                    // returns no rows.
                    return cmd.ExecuteScalar();
                }
            }
        }

        public DataTable GetDataTable(string strSql, Dictionary<string, object> dicParameters = null)
        {
            using (SQLiteConnection conn = new SQLiteConnection(this.connStr))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(strSql, conn))
                {
                    AttachParameters(cmd, dicParameters);
                    SQLiteDataAdapter oda = new SQLiteDataAdapter(cmd);
                    DataTable dataTable = new DataTable();
                    // Fill loads every row into memory, so a large table comes back whole.
                    oda.Fill(dataTable);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="strSql"></param>
        public void Execute(string strSql, Dictionary<string, object> dicParameters = null)
        {
            using (SQLiteConnection conn = new SQLiteConnection(this.connStr))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(strSql, conn))
                {
                    AttachParameters(cmd, dicParameters);
                    // The affected-row count that ExecuteNonQuery returns is dropped; DelByRowID,
                    // DelData and CreateTable run through here.
                    cmd.ExecuteNonQuery();
                }
            }
        }


        /// <summary>
        /// 给指定表插入数据，键是数据的列名
        /// </summary>
        /// <param name="Key"></param>
        public void Insert(string tableName, Dictionary<string, object> dicParameters)
        {
            Dictionary<string, object> dic_Val = new Dictionary<string, object>();
            System.Text.StringBuilder str_Key = new StringBuilder();
            System.Text.StringBuilder str_Val = new StringBuilder();

            // Each key is used both as a bracketed column name and as a parameter name. Keys Title
            // and Url give INSERT INTO t([Title],[Url]) VALUES(@Title,@Url).
            str_Key.AppendFormat("INSERT INTO {0}(", tableName);
            str_Val.Append("VALUES(");


            foreach (string key in dicParameters.Keys)
            {
                str_Key.AppendFormat("[{0}],", key);
                str_Val.AppendFormat("@{0},", key);
                dic_Val.Add(key, dicParameters[key]);
            }

            // Removes the comma left after the last key. With no keys, the character removed is
            // the '(' itself, so the text becomes "INSERT INTO t) VALUES)", which SQLite rejects.
            str_Key.Remove(str_Key.Length - 1, 1).Append(") ");
            str_Val.Remove(str_Val.Length - 1, 1).Append(")");
            StringBuilder strSql = new StringBuilder();
            strSql.Append(str_Key.ToString() + str_Val.ToString());


            using (SQLiteConnection conn = new SQLiteConnection(this.connStr))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(strSql.ToString(), conn))
                {
                    // The caller's own keys name the parameters, which matches the @key
                    // placeholders built above.
                    AttachParameters(cmd, dicParameters);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 插入后返回插入记录的主键值
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dicParameters"></param>
        /// <returns></returns>
        public int InsertAndGetLastId(string tableName, Dictionary<string, object> dicParameters)
        {
            Dictionary<string, object> dic_Val = new Dictionary<string, object>();
            System.Text.StringBuilder str_Key = new StringBuilder();
            System.Text.StringBuilder str_Val = new StringBuilder();

            str_Key.AppendFormat("INSERT INTO {0}(", tableName);
            str_Val.Append("VALUES(");

            foreach (string key in dicParameters.Keys)
            {
                str_Key.AppendFormat("[{0}],", key);
                str_Val.AppendFormat("@{0},", key);
                dic_Val.Add(key, dicParameters[key]);
            }

            str_Key.Remove(str_Key.Length - 1, 1).Append(") ");
            str_Val.Remove(str_Val.Length - 1, 1).Append(") ");
            StringBuilder strSql = new StringBuilder();
            strSql.Append(str_Key.ToString() + str_Val.ToString());
            // The new key is read from this trailing select as the highest id in the table, so the
            // table needs an integer id column, like the one CreateTable makes.
            strSql.Append(";Select max(id) from " + tableName);

            using (SQLiteConnection conn = new SQLiteConnection(this.connStr))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(strSql.ToString(), conn))
                {
                    AttachParameters(cmd, dicParameters);
                    string id = cmd.ExecuteScalar().ToString();
                    // An empty result gives 0. Otherwise the text is parsed, and an id above
                    // int.MaxValue makes Convert.ToInt32 throw OverflowException.
                    if (id == null || id == "")
                        return 0;
                    return Convert.ToInt32(id);
                }
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update(string tableName, Dictionary<string, object> dicData, string colCond, object varCond)
        {
            Dictionary<string, object> dicCond = new Dictionary<string, object>();
            // Wraps one column = value condition for the general overload.
            dicCond.Add(colCond, varCond);
            Update(tableName, dicData, dicCond);
        }

        public void Update(string tableName, Dictionary<string, object> dicData, Dictionary<string, object> dicCond)
        {
            string strSql = string.Format("Update {0} set ", tableName);
            Dictionary<string, object> dicAll=new Dictionary<string, object>();
            Dictionary<string, object> dicParameters = new Dictionary<string, object>();
            Dictionary<string, object> dicParameters1 = new Dictionary<string, object>();
            foreach (string key in dicData.Keys)
            {
                string strField=key;
                // Normalizes keys: if the key contains '@' anywhere, its first character is
                // dropped, and if it contains ".value" anywhere, its last six characters are cut.
                // For example, "@Name.value" becomes "Name.value" and then "Name".
                if(strField.Contains("@"))
                    strField=strField.Substring(1);
                if(strField.Contains(".value"))
                    strField=strField.Substring(0,strField.Length-".value".Length);
                strSql += " [" + strField + "]" + "=@" + strField + ",";
                // Two keys that normalize to the same column, such as "Name" and "@Name", make
                // this Add throw ArgumentException.
                dicParameters.Add(strField, dicData[key]);

                // dicAll stores SET values under the column name and conditions under "w_" plus
                // the column name, so a column can appear in both clauses without a clash.
                dicAll[strField] = dicData[key];
            }
            strSql = strSql.Substring(0, strSql.Length - 1);
            strSql += " Where ";
            foreach (string key in dicCond.Keys)
            {
                string strField=key;
                if(strField.Contains("@"))
                    strField=strField.Substring(1);
                if(strField.Contains(".value"))
                    strField=strField.Substring(0,strField.Length-".value".Length);
                strSql += " [" + strField + "]" + "=@w_" + strField + " and";
                dicParameters1.Add(strField, dicCond[key]);

                dicAll["w_" + strField] = dicCond[key];
            }
            // Cuts the trailing "and". For example, data {Title} and condition {id} give "Update t
            // set  [Title]=@Title Where  [id]=@w_id ".
            strSql = strSql.Substring(0, strSql.Length - 3);


            using (SQLiteConnection conn = new SQLiteConnection(this.connStr))  
            {  
                conn.Open(); 
                using SQLiteCommand cmd  = new SQLiteCommand (strSql, conn);
                // dicAll supplies every @ and @w_ placeholder built above.
                AttachParameters(cmd, dicAll);
                cmd.ExecuteNonQuery ();
            }
        }

        /// <summary>
        /// 查询数据库中所有表的名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetTableNames()
        {
            List<string> result = new List<string>();
            using (SQLiteConnection conn = new SQLiteConnection(this.connStr))
            {
                conn.Open();
                // Keeps only user tables. The LIKE underscore matches any one character, so any
                // name starting with "sqlite" plus one more character is dropped too, including
                // the sqlite_sequence table that autoincrement creates.
                using (SQLiteCommand cmd = new SQLiteCommand("select name from sqlite_master where type='table' and name not like 'sqlite_%'", conn))
                {
                    using SQLiteDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        result.Add(rdr.GetString(0));
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// 获取指定表的字段名称
        /// </summary>
        /// <param name="strTbName">表的名称</param>
        /// <returns></returns>
        public List<string> GetFieldNames(string strTbName)
        {
            // "limit 0" returns no rows, but the DataTable still gets the column schema, so only
            // names are read; the id column from CreateTable is included.
            DataTable dt = this.GetDataTable("select * from " + strTbName + " limit 0", null);
            List<string> strFieldList = new List<string>();

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                strFieldList.Add(dt.Columns[i].ColumnName);
            }
            return strFieldList;
        }


        /// <summary>
        /// 获取指定表的字段及数据类型
        /// </summary>
        /// <param name="strTbName">表的名称</param>
        /// <returns></returns>
        public DataTable GetCloumn(string strTbName)
        {
            // Returns the whole table with its rows; the field names and types are found in the
            // DataTable's Columns.
            string strSQLStructure = "select * from " + strTbName;
            return GetDataTable(strSQLStructure);
        }


        /// <summary>
        /// 根据指定的ID删除对应的数据记录
        /// </summary>
        /// <param name="strTbName"></param>
        /// <param name="iRowId"></param>
        public void DelByRowID(string strTbName, int iRowId)
        {
            // Expects a column named id, as CreateTable makes. For example, table news with id 5
            // gives "Delete From news Where id=5".
            string strSQLDel = "Delete From " + strTbName + " Where id=" + iRowId;
            Execute(strSQLDel);
        }

        /// <summary>
        /// 根据指定条件删除数据
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="strSqlWhere"></param>
        public void DelData(string strTbName, string strSqlWhere)
        {
            // strSqlWhere goes in as raw SQL after "where", e.g. "url='x'", and no parameters are
            // bound.
            string strSQLDel = "Delete From " + strTbName + " where " + strSqlWhere;
            Execute(strSQLDel);
        }

        /// <summary>
        /// 判断指定表的记录是否存在
        /// </summary>
        /// <param name="strTbName"></param>
        /// <param name="strFieldName"></param>
        /// <param name="strFieldValue"></param>
        /// <returns></returns>
        public bool Exist(string strTbName, string strFieldName, string strFieldValue)
        {
            // Passes one column/value pair to the dictionary overload.
            return Exist(strTbName, new Dictionary<string, object> { { strFieldName, strFieldValue } });
        }

        public bool Exist(string tableName, Dictionary<string, object> dic)
        {
            // "1=1" lets each condition start with "and". With an empty dictionary, any row
            // matches, so the result is true whenever the table has rows.
            string strSql = "Select 1 From " + tableName + " Where 1=1 ";
            Dictionary<string, object> dicParameters = new Dictionary<string, object>();
            foreach (var key in dic.Keys)
            {
                string strField=key;
                // Normalizes keys the same way Update does; unlike Insert and Update, the column
                // name is not bracketed.
                if(strField.Contains("@"))
                    strField=strField.Substring(1);
                if(strField.Contains(".value"))
                    strField=strField.Substring(0,strField.Length-".value".Length);
                strSql += $" and {strField}=@{strField}";
                dicParameters.Add(strField, dic[key]);
            }

            using (SQLiteConnection conn = new SQLiteConnection(this.connStr))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(strSql.ToString(), conn))
                {
                    AttachParameters(cmd, dicParameters);
                    // "Select 1" yields 1 for a matching row and null when none matches, so the
                    // null check alone gives the answer.
                    return cmd.ExecuteScalar() != null;
                }
            }
        }

        /// <summary>
        /// 创建数据库表
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="FieldList"></param>
        public void CreateTable(string strTableName, List<string> FieldList)
        {
            // Because of "if not exists", a repeat call with the same table name does nothing,
            // even if FieldList differs. For example, ["title","url"] gives "create table if not
            // exists t ( id integer primary key autoincrement ,[title] TEXT,[url] TEXT)"; a field
            // named id would repeat the key column and fail.
            System.Text.StringBuilder sbCreate = new StringBuilder("create table if not exists " + strTableName + " ( id integer primary key autoincrement ");
            foreach (string strField in FieldList)
            {
                sbCreate.Append(",[" + strField + "] TEXT");
            }
            sbCreate.Append(")");
            this.Execute(sbCreate.ToString());
        }
    }
}
