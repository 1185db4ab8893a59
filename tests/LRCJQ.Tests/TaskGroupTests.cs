/*
 * Drives group and task creation through UiSession commands. click, type, menu and show return the
 * rendered output, and TakeOutput collects what a window printed on opening. Tests that touch
 * CSPath.taskPath use a random group name and delete its folder in finally, so runs do not clash
 * or leave folders behind. When an action is refused, the message box is closed with a second 确定
 * before the next step.
 */
using CPF;
using CPF.Controls;
using LRCJQ;
using LRCJQ.Bll;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Issue 6: task groups and a task's settings, driven through the UI stand-in's commands.</summary>
[Collection("main window")]
public class TaskGroupTests
{
    /// <summary>
    /// Eight hex digits from a new GUID make the name unlikely to match an existing group folder.
    /// </summary>
    static string NewGroupName() => "组" + Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>A CreateTask form of the group, shown in a window of its own.</summary>
    static CreateTask ShowCreateTask(string group)
    {
        var form = new CreateTask(group);
        var window = new Window { Title = "任务" };
        window.Children.Add(form);
        window.Show();
        return form;
    }

    [Fact]
    public void CreateGroup_MakesFolderFromTemplates_RefusesExistingOrEmptyName()
    {
        using var ui = UiSession.Begin();
        // taskPath is joined by concatenation, so it must end with a separator.
        string group = NewGroupName(), dir = CSPath.taskPath + group;
        try
        {
            new MainWindow().Show();
            Assert.Contains("创建任务组", ui.Execute("click 创建任务组"));
            ui.Execute("type txtGroupName " + group);
            ui.Execute("click 确定");
            // The new folder's task.json names the group and holds the template task 新建任务.
            var task = JObject.Parse(File.ReadAllText(Path.Combine(dir, "task.json")));
            Assert.Equal(group, (string)task["GroupName"]);
            Assert.Equal("新建任务", (string)task["TaskName"]);
            // data.db is copied byte for byte from the model folder.
            Assert.Equal(File.ReadAllBytes(CSPath.modelPath + "data.db"), File.ReadAllBytes(Path.Combine(dir, "data.db")));

            ui.Execute("click 创建任务组");
            ui.Execute("type txtGroupName " + group);
            // A name already on disk is refused, and an empty name typed as "" gets its own
            // message.
            Assert.Contains("任务组名已存在", ui.Execute("click 确定"));
            ui.Execute("click 确定");
            ui.Execute("type txtGroupName \"\"");
            Assert.Contains("请先设置任务组名称", ui.Execute("click 确定"));
        }
        finally { if (Directory.Exists(dir)) Directory.Delete(dir, true); }
    }

    [Fact]
    public void CreateTask_ShowsTemplateAndGroups_TakesTypedSettings()
    {
        using var ui = UiSession.Begin();
        string group = NewGroupName(), dir = CSPath.taskPath + group;
        Directory.CreateDirectory(dir);
        try
        {
            var form = ShowCreateTask(group);
            Assert.Contains("TextBox #title \"新建任务\"", ui.TakeOutput());
            Assert.Contains(group, form.GroupList);
            Assert.Contains("ComboBox #cbbGroupName \"" + group + "\"", ui.Execute("show"));

            ui.Execute("type title 列表");
            // The two typed lines are stored as one value: the {startUrl} prefix followed by the
            // lines joined by |.
            ui.Execute("type startUrls http://127.0.0.1/a\nhttp://127.0.0.1/b");
            ui.Execute("type listXPath //li");
            ui.Execute("type nextLinkXPath //a[@class='next']");
            ui.Execute("click ckbIsPost");
            var task = form.taskModel;
            Assert.Equal("列表", task.TaskName);
            Assert.Equal("{startUrl}http://127.0.0.1/a|http://127.0.0.1/b", task.StartUrls);
            // The list and next-link XPaths go to the first page of the task.
            Assert.Equal("//li", task.Pages[0].RowXPath);
            Assert.Equal("//a[@class='next']", task.Pages[0].PaginationXPath);
            Assert.True(task.IsPost);
            Assert.Equal(group, task.GroupName);
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void StartUrlsKey_AddsRuleThatExpands()
    {
        using var ui = UiSession.Begin();
        var form = ShowCreateTask("新建任务");
        ui.Execute("type startUrls http://127.0.0.1/p/");
        Assert.Contains("构造批量网址规则", ui.Execute("menu startUrls 构造批量网址规则"));
        ui.Execute("type numStartNum 2");
        ui.Execute("type numEndNum 10");
        ui.Execute("type numStepLength 4");
        ui.Execute("click 确定");
        // Start 2, end 10 and step 4 are written as [4-2-10], step first, and expand to 2, 6 and
        // 10.
        Assert.Contains("\"http://127.0.0.1/p/[4-2-10]\"", ui.Execute("show"));
        Assert.Equal(new[] { "http://127.0.0.1/p/2", "http://127.0.0.1/p/6", "http://127.0.0.1/p/10" },
            FormatClass.FormartStartUrls(form.taskModel.StartUrls));

        ui.Execute("menu startUrls 构造批量网址规则");
        ui.Execute("click 取消");
        // Opening the dialog again and cancelling leaves the rule untouched.
        Assert.Equal("{startUrl}http://127.0.0.1/p/[4-2-10]", form.taskModel.StartUrls);
    }

    [Fact]
    public void SelectTaskGroup_AddsQuickConfigTask()
    {
        using var ui = UiSession.Begin();
        string group = NewGroupName(), fresh = NewGroupName();
        Directory.CreateDirectory(CSPath.taskPath + group);
        try
        {
            var main = new MainWindow();
            main.Show();
            Assert.Contains("任务分组", ui.Execute("click 快捷配置"));
            ui.Execute("type comboBox \"\"");
            Assert.Contains("请先设置任务组名称", ui.Execute("click 确认"));
            ui.Execute("click 确定");

            // Setting IsModal by hand makes confirm refuse with 请先关闭弹出任务窗口. It is reset before the
            // real confirm.
            main.IsModal = true;
            ui.Execute("type comboBox " + group);
            Assert.Contains("请先关闭弹出任务窗口", ui.Execute("click 确认"));
            ui.Execute("click 确定");
            main.IsModal = false;

            ui.Execute("click 确认");
            // Confirming writes 单网站采集/单网站采集.lrc under the group and leaves the window non-modal.
            Assert.True(File.Exists(Path.Combine(CSPath.taskPath, group, "单网站采集", "单网站采集.lrc")));
            Assert.False(main.IsModal);
            // Looks through each root node's group items for the one whose inputValue is name and
            // returns its only task. Single throws if either match is not exactly one.
            TaskItem Added(string name) => main.tvTask.Items.OfType<TreeViewItem>().SelectMany(r => r.Items.OfType<TaskItem>())
                .Single(g => g.inputValue == name).Items.OfType<TaskItem>().Single();
            Assert.Equal("单网站采集", Added(group).inputValue);

            ui.Execute("click 快捷配置");
            // A group with no folder yet is created on confirm and gets the same task file.
            ui.Execute("type comboBox " + fresh);
            ui.Execute("click 确认");
            Assert.Equal(Path.Combine(CSPath.taskPath, fresh, "单网站采集", "单网站采集.lrc"), Added(fresh).lrcqPath);
            Assert.True(File.Exists(Added(fresh).lrcqPath));
        }
        finally
        {
            foreach (var g in new[] { group, fresh })
                if (Directory.Exists(CSPath.taskPath + g)) Directory.Delete(CSPath.taskPath + g, true);
        }
    }

    [Fact]
    public void XPathWindows_OkTakesTypedXPath_CancelLeavesIt()
    {
        using var ui = UiSession.Begin();
        var page = ShowCreateTask("新建任务").taskModel.Pages[0];

        ui.Execute("menu listXPath 行标签XPath");
        // OK with an empty box shows a message. The second 确定 closes that message, and the XPath
        // window stays open for typing.
        Assert.Contains("请先输入行标签路径！", ui.Execute("click 确定"));
        ui.Execute("click 确定");
        ui.Execute("type txtRowXPath //table/tr");
        ui.Execute("click 确定");
        Assert.Equal("//table/tr", page.RowXPath);
        ui.Execute("menu listXPath 行标签XPath");
        ui.Execute("type txtRowXPath //ul/li");
        // 取消 keeps the earlier XPath in both the page and the listXPath box.
        ui.Execute("click 取消");
        Assert.Equal("//table/tr", page.RowXPath);
        Assert.Contains("TextBoxMultiple #listXPath \"//table/tr\"", ui.Execute("show"));

        ui.Execute("menu nextLinkXPath 分页地址识别");
        // The paging window follows the same rules: an empty box is refused, and 取消 keeps the
        // earlier value.
        Assert.Contains("请先输入分页标签路径！", ui.Execute("click 确定"));
        ui.Execute("click 确定");
        ui.Execute("type txtPagingXPath //a[text()='下一页']");
        ui.Execute("click 确定");
        Assert.Equal("//a[text()='下一页']", page.PaginationXPath);
        ui.Execute("menu nextLinkXPath 分页地址识别");
        ui.Execute("type txtPagingXPath //b");
        ui.Execute("click 取消");
        Assert.Equal("//a[text()='下一页']", page.PaginationXPath);
    }

    [Fact]
    public void ValidConfigTextBoxes_KeepTypedTextAndTakeTheirStyles()
    {
        using var ui = UiSession.Begin();
        var single = new TextBoxSingle { Name = "single" };
        var xpath = new TextBoxXPath { Name = "xpath" };
        var window = new Window();
        window.Children.Add(new ValidConfig(new TaskModel.Page()));
        window.Children.Add(single);
        window.Children.Add(xpath);
        // A TreeViewItemTemplate with a header must render, and the show output proves it by
        // containing the header text.
        window.Children.Add(new TreeView { Items = { new TreeViewItemTemplate { Header = "节点" } } });
        window.Show();
        ui.Execute("type single http://127.0.0.1/");
        ui.Execute("type xpath //div[@id='a']");
        Assert.Equal("http://127.0.0.1/", single.Text);
        Assert.Equal("//div[@id='a']", xpath.Text);
        // GetStyle gives the box a style whose names include its own type name.
        Assert.Contains("TextBoxSingle", TaskModel.Page.GetStyle(single).Names);
        Assert.Contains("节点", ui.Execute("show"));
    }
}
