/*
 * Settings classes for exporting data, each a CpfObject so that CPF property handling applies.
 * ExportModel groups the settings as one list per export target. Each target class holds an export
 * name, a file path and integer option codes whose defaults come from PropertyMetadata attributes.
 */
using System.Collections.Generic;
using CPF;

namespace LRCJQ
{
    /// <summary>
    /// The lists have no initializer, so each one stays null until a caller assigns it.
    /// </summary>
    public class ExportModel : CpfObject
    {
        public List<ExcelModel> listExcelModel { get; set; }

		public List<CSVModel> listCSVModel { get; set; }
        
        public List<TXTModel> listTXTModel { get; set; }

        public List<HTMLModel> listHTMLModel { get; set; }

        public List<SQLiteModel> listSQLiteModel { get; set; }

        public List<AccessModel> listAccessModel { get; set; }

        public List<SQLServerModel> listSQLServerModel { get; set; }

        public List<MySQLModel> listMySQLModel { get; set; }
    }

    
    public class ExcelModel : CpfObject
	{
		public string ExportName { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// PropertyMetadata(0) gives this property a default of 0 until it is set.
        /// </summary>
        [PropertyMetadata(0)]
        public int FileType { get; set; }

        [PropertyMetadata(0)]
        public int TargetDataType { get; set; }

        [PropertyMetadata(0)]
        public int ExsitFileDealType { get; set; }

        /// <summary>
        /// Defaults to true through the initializer rather than through PropertyMetadata.
        /// </summary>
        public bool IsUplateStaus { get; set; } = true;
    }

    public class CSVModel : CpfObject
    {
        public string ExportName { get; set; }

        public string FilePath { get; set; }

        [PropertyMetadata(0)]
        public int TargetDataType { get; set; }

        [PropertyMetadata(0)]
        public int ExsitFileDealType { get; set; }

        public bool IsUplateStaus { get; set; } = true;
    }

    public class TXTModel : CpfObject
    {
        public string ExportName { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// FileEncode defaults to the string "UTF-8", so the encoding is held as a name in text,
        /// not as an Encoding object.
        /// </summary>
        [PropertyMetadata("UTF-8")]
        public string FileEncode { get; set; }

        [PropertyMetadata(0)]
        public int TargetDataType { get; set; }

        [PropertyMetadata(0)]
        public int ExsitFileDealType { get; set; }

        /// <summary>
        /// Defaults to true, like IsUplateStaus below.
        /// </summary>
        public bool IsFiles { get; set; } = true;

        public bool IsUplateStaus { get; set; } = true;
    }

    public class HTMLModel : CpfObject
    {
        public string ExportName { get; set; }

        public string FilePath { get; set; }

        // The HTML page's setting: its names, the folders it writes to, and its steps.
        public string SheetName { get; set; }
        public string ModelName { get; set; }
        public string TemplateId { get; set; }
        public string ExportPath { get; set; }
        public string ImgExportPath { get; set; }
        /// <summary>
        /// Holds MappingField entries, and without an initializer it is null until assigned.
        /// </summary>
        public List<MappingField> ListHTMLSetting { get; set; }

        /// <summary>
        /// HTMLModel repeats the TXTModel options, so both default FileEncode to "UTF-8" and
        /// IsFiles to true.
        /// </summary>
        [PropertyMetadata("UTF-8")]
        public string FileEncode { get; set; }

        [PropertyMetadata(0)]
        public int TargetDataType { get; set; }

        [PropertyMetadata(0)]
        public int ExsitFileDealType { get; set; }

        public bool IsFiles { get; set; } = true;

        public bool IsUplateStaus { get; set; } = true;
    }
}
