/*
 * Exercises the SQLite data layer on real files in temporary folders: SqliteDal_CJDB for extract
 * databases, SqliteDal_DB for the main database with its seeded tables, and the SQLiteTable column
 * model. Each DAL test points DBclassHelper.database_folder at a fresh folder before building a
 * DAL, because the file is placed under that folder. intNewFile is 1 on the construction that
 * created the file and 0 when the file already exists.
 */
using System.Data.SQLite;
using LRCJQ;
using Xunit;

// DBclassHelper.database_folder and Constant.App.BasePath are set only here (one class: its tests run one at a time)
public class SqliteDalTests
{
    /// <summary>
    /// Builds a dictionary from alternating key and value arguments. An odd count throws on the
    /// missing value, and a repeated key throws from Add.
    /// </summary>
    static Dictionary<string, object> D(params object[] kv)
    {
        var d = new Dictionary<string, object>();
        for (int i = 0; i < kv.Length; i += 2) d.Add((string)kv[i], kv[i + 1]);
        return d;
    }

    [Fact]
    public void Dal_OnAnExtractFile()
    {
        DBclassHelper.database_folder = Directory.CreateTempSubdirectory().FullName;
        var dal = new SqliteDal_CJDB("数据1");
        Assert.True(File.Exists(Path.Combine(DBclassHelper.database_folder, "提取数据库", "数据1.s3db")));
        Assert.Equal(1, dal.intNewFile);
        Assert.Equal(0, new SqliteDal_CJDB("数据1").intNewFile);

        // The table gets an id column ahead of the named ones, as GetFieldNames shows, which is
        // why InsertAndGetLastId gives 2 and 3 after the first insert.
        dal.CreateTable("t1", new List<string> { "name", "url" });
        dal.Insert("t1", D("name", "a", "url", "u1"));
        Assert.Equal(2, dal.InsertAndGetLastId("t1", D("name", "b", "url", "u2")));
        Assert.Equal(3, dal.InsertAndGetLastId("t1", D("name", "c", "url", "u3")));
        var plain = new SqliteDal();
        // A plain SqliteDal opened on the same path sees only t1.
        plain.CreateConn("Data Source=" + Path.Combine(DBclassHelper.database_folder, "提取数据库", "数据1.s3db"));
        Assert.Equal(new[] { "t1" }, plain.GetTableNames());
        Assert.Equal(new[] { "id", "name", "url" }, dal.GetFieldNames("t1"));

        dal.Update("t1", D("url", "u1x"), "name", "a");
        // This overload takes the where clause as a dictionary with "@"-prefixed keys; here it
        // renames b to b2.
        dal.Update("t1", D("name", "b2"), D("@name", "b"));
        Assert.Equal("u1x", dal.ExecuteScalar("select url from t1 where id=@id", D("id", 1)));
        Assert.True(dal.Exist("t1", "name", "b2"));
        Assert.False(dal.Exist("t1", "name", "b"));
        Assert.True(dal.Exist("t1", D("@name", "c", "url.value", "u3")));

        // Removing id 1 and then the row named c leaves only b2.
        dal.DelByRowID("t1", 1);
        dal.DelData("t1", "name='c'");
        var t = dal.GetDataTable("select * from t1");
        Assert.Equal("b2", t.Rows[0]["name"]); Assert.Equal(1, t.Rows.Count);
    }

    [Fact]
    public void DalDb_CreatesItsTables()
    {
        // The database subfolder does not exist yet, so the DAL has to create it.
        DBclassHelper.database_folder = Path.Combine(Directory.CreateTempSubdirectory().FullName, "database");
        // BasePath ends in a slash because the paths below are built by concatenation.
        Constant.App.BasePath = Directory.CreateTempSubdirectory().FullName + "/";
        Directory.CreateDirectory(Constant.App.BasePath + "win/界面设置");
        // One tab-separated line of element, text and tag becomes one 界面设置 row, whose UI名称 is the
        // file name 主界面.
        File.WriteAllText(Constant.App.BasePath + "win/界面设置/主界面.txt", "btnRun\t启动\trun\n");

        var db = new SqliteDal_DB("数据库");
        Assert.Equal(1, db.intNewFile);
        var expected = new[] { "配置表", "网页临时数据表1", "网页临时数据表2", "网页临时数据表3", "网页临时数据表4", "网页临时数据表5", "网页临时数据表6", "网页临时数据表7", "文件管理", "界面设置" };
        // Both lists are sorted, so only the set of ten tables matters, not their order.
        Assert.Equal(expected.OrderBy(x => x), db.GetTableNames().OrderBy(x => x));
        Assert.Equal(2L, db.ExecuteScalar("select count(*) from 配置表"));
        var uit = db.GetDataTable("select * from 界面设置"); var ui = uit.Rows[0]; Assert.Equal(1, uit.Rows.Count);
        Assert.Equal(("主界面", "btnRun", "启动", "run"), ((string)ui["UI名称"], (string)ui["元素名称"], (string)ui["text文字"], (string)ui["tag数据"]));
        Assert.Equal(0, new SqliteDal_DB("数据库").intNewFile);
    }

    [Fact]
    public void SqliteTable_HoldsItsColumns()
    {
        var t = new SQLiteTable("t");
        t.Columns.Add(new SQLiteColumn("id", ColType.Integer, true, true, true, null));
        // Inserting at 0 puts name before id, which moves id to index 1.
        t.Columns.Insert(0, new SQLiteColumn("name", ColType.Text));
        Assert.Equal(("t", 2, "name", 1), (t.TableName, t.Columns.Count, t.Columns[0].ColumnName, t.Columns.IndexOf(t.Columns[1])));
        Assert.True(t.Columns[1].PrimaryKey && t.Columns[1].AutoIncrement && t.Columns[1].NotNull);
        Assert.Equal(new[] { "name", "id" }, t.Columns.Select(c => c.ColumnName));
    }
}
