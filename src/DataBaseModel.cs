/*
 * Holds the export settings the program edits: one model per target database (SQLite, Access, SQL
 * Server, MySQL), each with MappingField source-to-target pairs, connection parts, a
 * TargetDataType and an IsUplateStaus flag. The SQLite, SQL Server and MySQL models implement
 * IExportBase through an XFields list, while AccessModel does not. SQLServerModel joins its parts
 * into one connection string and splits a typed one back into them. MySQLModel builds its string
 * with MySqlConnector. MappingField also carries the MySQL page's per-field options as strings.
 */
using System.Collections.Generic;
using CPF;

namespace LRCJQ
{
    /// <summary>
    /// ToString gives name, so any list or combo box that shows the object as text shows name.
    /// </summary>
    public class SQLiteModel: CpfObject, IExportBase
    {
        public List<MappingField> XFields { get; set; }
        public string name { get; set; }


        private string _FilePath;
        public string Path
        {
            get { return _FilePath; }
            set { this._FilePath = value; }
        }

        private string _TableName;
        public string TableName
        {
            get { return _TableName; }
            set { this._TableName = value; }
        }
        [PropertyMetadata(0)]
        public int TargetDataType { get; set; }

        /// <summary>
        /// IsUplateStaus starts true here and in each of the other models unless set otherwise.
        /// </summary>
        public bool IsUplateStaus { get; set; } = true;

        public override string ToString() => name;
    }

    /// <summary>
    /// Unlike the other three models, AccessModel does not implement IExportBase and keeps its
    /// pairs in listMappingField, so code typed against IExportBase cannot take it.
    /// </summary>
    public class AccessModel : CpfObject
    {
        public List<MappingField> listMappingField { get; set; }
        public string ExportName { get; set; }


        private string _FilePath;
        public string FilePath
        {
            get { return _FilePath; }
            set { this._FilePath = value; }
        }



        public string UserName { get; set; }


        public string PassWord { get; set; }
        [PropertyMetadata(0)]
        public int TargetDataType { get; set; }

        public bool IsUplateStaus { get; set; } = true;
    }

    public class SQLServerModel : CpfObject, IExportBase
    {
        public List<MappingField> XFields { get; set; }
        public string ExportName { get; set; }



        private string _Server;
        [PropertyMetadata("(local)")]
        public string Server
        {
            get { return _Server; }
            set { this._Server = value; }
        }
        /// <summary>
        /// In ConncetionString, DbAuthType 0 means Windows sign-in (Integrated Security=True); any
        /// other value writes User ID and Password instead.
        /// </summary>
        [PropertyMetadata(0)] 
        public int DbAuthType { get; set; }
        private string _UserName;
        [PropertyMetadata("sa")]
        public string UserName
        {
            get { return _UserName; }
            set { this._UserName = value; }
        }



        public string PassWord { get; set; }



        public string DbName { get; set; }

        public string TableName { get; set; }
   

        /// <summary>The connection string typed, kept as given.</summary>
        private string _Given;

        /// <summary>
        /// The setting as one connection string: the one typed, as given, else built of the server,
        /// then Windows sign-in for DbAuthType 0 or the user and password otherwise, and the database;
        /// with the TableName part that query reads.
        /// </summary>
        public string ConncetionString
        {
            // A typed string wins over the parts. Once the setter has stored one, later changes to
            // Server, UserName, PassWord, DbName or DbAuthType no longer show here. Only TableName
            // is still added to or replaced in it.
            get
            {
                if (!string.IsNullOrEmpty(_Given))
                    return string.IsNullOrEmpty(TableName) ? _Given : new System.Data.Common.DbConnectionStringBuilder { ConnectionString = _Given, ["TableName"] = TableName }.ConnectionString;
                // For example, Server "(local)", DbAuthType 0, DbName "shop" and an empty
                // TableName give Server, Integrated Security=True and Database=shop with no
                // TableName part. An empty DbName likewise drops Database.
                var builder = new System.Data.Common.DbConnectionStringBuilder { ["Server"] = Server };
                if (DbAuthType == 0) builder["Integrated Security"] = "True";
                else { builder["User ID"] = UserName; builder["Password"] = PassWord; }
                if (!string.IsNullOrEmpty(DbName)) builder["Database"] = DbName;
                if (!string.IsNullOrEmpty(TableName)) builder["TableName"] = TableName;
                return builder.ConnectionString;
            }
            // A typed connection string gives the parts (a part it lacks is left as it was).
            set
            {
                _Given = value;
                // Part returns the typed string's value for key, else the fallback, so nested
                // calls act as alternatives. Server prefers "Server", then "Data Source", then its
                // old value.
                string Part(string key, string was) => query(value, key) is { Length: > 0 } v ? v : was;
                // For example, "Data Source=db1;Initial Catalog=shop;User ID=u;Password=p" sets
                // Server db1, DbName shop, UserName u, PassWord p and DbAuthType 1.
                Server = Part("Server", Part("Data Source", Server));
                UserName = Part("User ID", UserName);
                PassWord = Part("Password", PassWord);
                DbName = Part("Database", Part("Initial Catalog", DbName));
                TableName = Part("TableName", TableName);
                // Only an Integrated Security value of "True", in any letter case, gives 0. An
                // absent part, "False" or any other value gives 1.
                DbAuthType = string.Equals(query(value, "Integrated Security"), "True", StringComparison.OrdinalIgnoreCase) ? 0 : 1;
            }
        }

        /// <summary>The text the settings' combo box shows.</summary>
        public string name => string.IsNullOrEmpty(ExportName) ? $"{Server}/{DbName}/{TableName}" : ExportName;

        /// <summary>The value of one part (e.g. "TableName") of a connection string; "" when it has none.</summary>
        public static string query(string connectionString, string key)
        {
            // DbConnectionStringBuilder matches keys regardless of case, so "tablename" finds
            // "TableName". A malformed string throws here instead of returning "".
            var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
            return builder.TryGetValue(key, out var value) ? value?.ToString() : "";
        }

        [PropertyMetadata(0)]
        public int TargetDataType  { get; set; }

        [PropertyMetadata(0)]
        public int ExsitFileDealType { get; set; }
        public bool IsUplateStaus { get; set; } = true;
    }

    public class MySQLModel : CpfObject, IExportBase
    {
        public List<MappingField> ListMappingField { get; set; }
        public string ExportName { get; set; }
        public string ModelName { get; set; }
        public string SheetName { get; set; }
        public string TemplateId { get; set; }
        public string ExportPath { get; set; }
        public string ImgExportPath { get; set; }
        /// <summary>
        /// IExportBase callers read and write ListMappingField through this explicit XFields, so
        /// both names reach the same list.
        /// </summary>
        List<MappingField> IExportBase.XFields { get => ListMappingField; set => ListMappingField = value; }
        /// <summary>The setting's server and database as a MySqlConnector connection string.</summary>
        public string ConnString => new MySqlConnector.MySqlConnectionStringBuilder { Server = Server, Port = (uint)Port, UserID = UserName, Password = PassWord, Database = DbName }.ConnectionString;


        private string _Server;
        [PropertyMetadata("localhost")]
        public string Server
        {
            get { return _Server; }
            set { this._Server = value; }
        }
        /// <summary>
        /// ConnString casts Port to uint.
        /// </summary>
        [PropertyMetadata(3306)]
        public int Port { get; set; }
        

        /// <summary>
        /// ConnString does not use Encode or TableName; it takes only Server, Port, UserName,
        /// PassWord and DbName.
        /// </summary>
        [PropertyMetadata("utf8")]
        public string Encode   { get; set; }
        
        private string _UserName;
        [PropertyMetadata("root")]
        public string UserName
        {
            get { return _UserName; }
            set { this._UserName = value; }
        }

        
        public string PassWord { get; set; }
        
        public string DbName { get; set; }
        
        public string TableName { get; set; }
        
        
        [PropertyMetadata(0)]
        public int TargetDataType{ get; set; }

        [PropertyMetadata(0)]
        public int ExsitFileDealType { get; set; }

        public bool IsUplateStaus { get; set; } = true;
    }


    public class MappingField : CpfObject
    {
        public string SourceField { get; set; }
        public string TargetField { get; set; }
        public bool UniqueIndex { get; set; }

        // The MySQL page's field description, one string each as the page writes them.
        public string Id { get; set; }
        public string FieldId { get; set; }
        public string FieldName { get; set; }
        public string ListName { get; set; }
        public string TabelName { get; set; }
        public string SheetIndex { get; set; }
        public string UseSheetName { get; set; }
        public string FieldType { get; set; }
        public string SubType { get; set; }
        public string DefaultValue { get; set; }
        public string ImgWidthLimit { get; set; }
        public string IsJson { get; set; }
        public string RichText { get; set; }
        public string TitleSplit { get; set; }
        public string NoImage { get; set; }
        public string RemoveCode { get; set; }
        public string RemoveLine { get; set; }
        public string RemoveSpace { get; set; }
        public string RemoveStyle { get; set; }

        /// <summary>
        /// For example, SourceField "Title" and TargetField "name" show as "Title -&gt; name".
        /// </summary>
        public override string ToString() => SourceField + " -> " + TargetField;
    }
}
