/*
 * Fills the shared language table with Chinese texts for the export pages' keys; captions and
 * prompts looked up by key, such as Success and Help173, come from here.
 */
namespace LRCJQ
{
    /// <summary>The texts of the language keys the export pages show (CPFApplication.Current.Language), set when the program's code loads.</summary>
    static class Languages
    {
#pragma warning disable CA2255 // set once for the whole program, before any page shows a text
        /// <summary>
        /// A module initializer runs once, before other code of this assembly uses the module, so
        /// every key is present before a page reads it.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Load()
        {
            var language = CPF.CPFApplication.Current.Language;
            // Indexer assignment adds or replaces a key, so running this again overwrites texts
            // rather than duplicating them.
            language["Warning"] = "警告";
            language["Success"] = "成功";
            language["SelPlzFile"] = "请选择文件";
            language["SelNeedDB"] = "请选择数据库";
            // ExportRows appends the number of executed commands to this text.
            language["Help173"] = "导出记录数：";
            language["Help174"] = "配置已存在：";
            language["Help175"] = "配置已保存：";
            language["Help176"] = "选择SQLite文件";
            language["Help177"] = "请选择SQLite文件路径";
            language["Help178"] = "请输入目标表名";
            language["Help179"] = "表创建成功";
            language["Help180"] = "请先选择SQLite配置";
            language["Help181"] = "字段加载成功";
            language["Help182"] = "没有找到字段";
            language["Help183"] = "数据库文件不存在";
            language["Help184"] = "表名为空";
            language["Help185"] = "没有字段与表的列匹配";
            language["Help4"] = "连接成功";
            language["Help14"] = "连接";
            language["Help38"] = "修改";
            language["Help167"] = "请输入连接字符串";
            language["Help168"] = "连接失败";
            language["Help169"] = "该连接和表已保存";
            language["Help170"] = "字段加载成功";
            language["Help171"] = "表";
            language["Help172"] = "不存在";
            language["SelNeedTableSqlserver"] = "请选择数据表";
            language["SelNeedDBSQLServerPath"] = "请输入SQL Server连接字符串";
            language["SelNeedTableName"] = "请输入表名";
        }
    }
}
