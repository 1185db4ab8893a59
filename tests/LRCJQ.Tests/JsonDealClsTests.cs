/*
 * Checks JsonDealCls round trips: parsing JSON text with an error message, the task folder layout,
 * saving and reading task files, and export and app settings kept as files. Tests that write files
 * first point the working directory or Config.ConfigDir at a fresh temporary folder and put the
 * old value back in finally. That keeps their files apart from the real settings and from other
 * tests.
 */
using LRCJQ;
using Xunit;

public class JsonDealClsTests
{
    [Fact]
    public void GetJsonObject_ParsesObjectOrOneItemArray()
    {
        // GetJsonObject accepts text padded with spaces and an array holding one object, and
        // returns that object, so "a" reads 1.
        Assert.Equal(1, (int)JsonDealCls.GetJsonObject(" [{\"a\":1}] ")["a"]);
        Assert.Equal("x", (string)JsonDealCls.JsonToObject("{\"b\":\"x\"}", out var none)["b"]);
        // On success JsonToObject sets its error out-value to an empty string; on malformed JSON
        // it returns an empty object and a non-empty message.
        Assert.Equal("", none);
        Assert.Empty(JsonDealCls.JsonToObject("{oops", out var err));
        Assert.NotEqual("", err);
    }

    [Fact]
    public void TaskPath_SaveAndRead()
    {
        var cwd = Environment.CurrentDirectory;
        try
        {
            // GetTaskPath builds its folders under the working directory, so the test moves that
            // directory to a fresh folder.
            Environment.CurrentDirectory = Directory.CreateTempSubdirectory().FullName;
            var (groupPath, taskPath) = JsonDealCls.GetTaskPath("组1", "任务1", false);
            Assert.Equal(Path.Combine(Environment.CurrentDirectory, "dataBase", "Task", "组1"), groupPath);
            // GetTaskPath creates the group folder as well as returning its path.
            Assert.True(Directory.Exists(groupPath));
            Assert.Equal(Path.Combine(groupPath, "任务1.json"), taskPath);

            var m = TaskModel.New();
            m.TaskName = "任务1";
            m.StartUrls = "{startUrl}http://nullable.com/[1-2]";
            JsonDealCls.SaveTaskModel(m, taskPath);
            m.PostBody = "a=1";
            // The second save overwrites the first, so the model read back carries PostBody.
            JsonDealCls.SaveTaskModel(m, taskPath);
            var back = JsonDealCls.GetTaskModel(taskPath);
            Assert.Equal("任务1", back.TaskName);
            Assert.Equal("{startUrl}http://nullable.com/[1-2]", back.StartUrls);
            Assert.Equal("a=1", back.PostBody);
            // A field never set reads back as an empty string, not null.
            Assert.Equal("", back.RawCookies);
            Assert.Equal(taskPath, back.TaskFilePath);
            // TaskFilePath is filled in from the path that was read and is not written into the
            // file.
            Assert.DoesNotContain("TaskFilePath", File.ReadAllText(taskPath));
        }
        finally { Environment.CurrentDirectory = cwd; }
    }

    [Fact]
    public void ExportAndAppSettings_KeptInFile()
    {
        var dir = Config.ConfigDir;
        try
        {
            Config.ConfigDir = Directory.CreateTempSubdirectory().FullName;
            // A fresh ConfigDir has no export file, so the SQLite list comes back null.
            Assert.Null(JsonDealCls.GetExportModels().listSQLiteModel);
            JsonDealCls.SaveExportModels(new ExportModel { listHTMLModel = new List<HTMLModel> { new HTMLModel { ExportName = "h1", FilePath = "/tmp/h1" } } });
            var h = JsonDealCls.GetExportModels().listHTMLModel.Single();
            // FileEncode is "UTF-8" when the saved model leaves it unset.
            Assert.Equal(("h1", "/tmp/h1", "UTF-8"), (h.ExportName, h.FilePath, h.FileEncode));

            var app = JsonDealCls.GetAppModel();
            app.userModel.UserName = "u1";
            JsonDealCls.SaveAppModel(app);
            Assert.Equal("u1", JsonDealCls.GetAppModel().userModel.UserName);
        }
        finally { Config.ConfigDir = dir; }
    }
}
