namespace LRCJQ
{
    /// <summary>The texts of the language keys the SQL Server export page shows, set when the program's code loads.</summary>
    static class SqlServerLanguages
    {
#pragma warning disable CA2255 // set once for the whole program, before any page shows a text
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Load()
        {
            var language = CPF.CPFApplication.Current.Language;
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
