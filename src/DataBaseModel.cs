using System.Collections.Generic;
using CPF;

namespace LRCJQ
{
    /// <summary>
    /// SQLite export settings. The four export models share a layout: a field mapping list, a
    /// target data type defaulting to 0, and an update flag starting true.
    /// </summary>
    public class SQLiteModel: CpfObject
    {
        /// <summary>
        /// Pairs each source column with a target column. It is not created here, so it is null
        /// until assigned.
        /// </summary>
        public List<MappingField> listMappingField { get; set; }
        public string ExportName { get; set; }


        private string _FilePath;
        public string FilePath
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
        /// Set by its initializer, so a new instance starts true.
        /// </summary>
        public bool IsUplateStaus { get; set; } = true;
    }

    /// <summary>
    /// Access export settings. The target is a database file, optionally opened with a user name
    /// and password.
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

    public class SQLServerModel : CpfObject
    {
        public List<MappingField> listMappingField { get; set; }
        public string ExportName { get; set; }



        private string _Server;
        /// <summary>
        /// Declared default server for a new SQL Server export.
        /// </summary>
        [PropertyMetadata("(local)")]
        public string Server
        {
            get { return _Server; }
            set { this._Server = value; }
        }
        /// <summary>
        /// Integer code for the authentication mode. The declared default is 0.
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
   

        [PropertyMetadata(0)]
        public int TargetDataType  { get; set; }

        /// <summary>
        /// Integer code for how an existing target is handled. The declared default is 0.
        /// </summary>
        [PropertyMetadata(0)]
        public int ExsitFileDealType { get; set; }
        public bool IsUplateStaus { get; set; } = true;
    }

    public class MySQLModel : CpfObject
    {
        public List<MappingField> listMappingField { get; set; }
        public string ExportName { get; set; }


        private string _Server;
        [PropertyMetadata("localhost")]
        public string Server
        {
            get { return _Server; }
            set { this._Server = value; }
        }
        /// <summary>
        /// Declared default is 3306, with the server defaulting to localhost.
        /// </summary>
        [PropertyMetadata(3306)]
        public int Port { get; set; }
        

        /// <summary>
        /// Character set name for the connection. The declared default is utf8.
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
        /// <summary>
        /// Marks the target column as part of a unique index.
        /// </summary>
        public bool UniqueIndex { get; set; }
    }
}
