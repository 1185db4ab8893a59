using System.Text;
using CPF.Cef;
using Newtonsoft.Json;

namespace LRCJQ
{
    /// <summary>
    /// What EvaluateScript gives: the script's value as text.
    /// </summary>
    public class JavascriptResponse
    {
        public string Result { get; set; }
    }

    public partial class WebWindow
    {
        /// <summary>
        /// The browser that RunTaskControl drives, opened on the page script it runs with.
        /// </summary>
        public WebWindow(string html)
        {
            InitializeComponent();
            pageScript = html + "\n";
            LoadHTML(html);
        }

        /// <summary>
        /// The page script runs before each script evaluated here, so its functions are there on
        /// whatever page is loaded.
        /// </summary>
        string pageScript = "";

        /// <summary>
        /// The window of one task: the task file, and the name of the collected-data file
        /// (提取数据库/&lt;dataFlowFile&gt;.s3db) whose table named after the task takes the rows.
        /// </summary>
        public WebWindow(string taskModelPath, string dataFlowFile)
        {
            InitializeComponent();
            this.taskModelPath = taskModelPath;
            this.dataFlowFile = dataFlowFile;
            taskModel = JsonDealCls.GetTaskModel(taskModelPath);
            sdal = new SqliteDal_CJDB(dataFlowFile);
            LoadURL("about:blank");
        }

        /// <summary>The task the window collects.</summary>
        public TaskModel TaskModel { get => taskModel; set => taskModel = value; }

        protected override void InitializeComponent()
        {
            Content = webBrowser1 = new WebBrowserEx();
        }

        /// <summary>
        /// False from a LoadURL or LoadHTML until its page has loaded.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// The window is ready (isInit) once its first page has loaded.
        /// </summary>
        public Task LoadURL(string url)
        {
            IsLoaded = false;
            return loading = Load(loading, url);
        }

        /// <summary>
        /// Loads follow one another, so the page last asked for is the one that stays.
        /// </summary>
        Task loading = Task.CompletedTask;

        async Task Load(Task previous, string url)
        {
            await previous;
            await webBrowser1.LoadAsync(url);
            IsLoaded = isInit = true;
        }

        public Task LoadHTML(string html) => LoadURL("data:text/html;charset=utf-8;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(html)));

        /// <summary>
        /// The page's top frame (the browser lists its frames in no set order).
        /// </summary>
        CefFrame MainFrame => webBrowser1.GetFrameIdentifiers().Select(webBrowser1.GetFrame).First(f => f.ExecuteJavaScriptAsync("window===top").Result + "" == "true");

        /// <summary>
        /// A script that a navigation cuts off runs again on the page that replaces it.
        /// </summary>
        public async Task<JavascriptResponse> EvaluateScript(string script)
        {
            for (int i = 0; ; i++)
                try { return new JavascriptResponse { Result = (await MainFrame.ExecuteJavaScriptAsync(pageScript + script)) + "" }; }
                catch (Exception e) when (i < 100 && e.ToString().Contains("Execution context was destroyed")) { await Task.Delay(50); }
        }

        public void BeginEvaluateScript(string script) => EvaluateScript(script);

        public void GoBack() => EvaluateScript("history.back()").Wait();

        /// <summary>
        /// Collects the task: each start URL, with each of the task's pages on it and its next pages,
        /// every row at the page's RowXPath into the task's table, until the URLs are done or StopRun
        /// clears isRun.
        /// </summary>
        async Task StartRunAsync()
        {
            try
            {
                RestClientProxy.Setting.Value = taskModel.BrowserSetting;
                string table = "[" + taskModel.TaskName + "]";
                var pages = taskModel.Pages ?? new List<TaskModel.Page>();
                // 页面没有字段时采集一个字段“内容”：行的文本（与打开数据处理时所加的相同）
                sdal.CreateTable(table, pages.SelectMany(p => p.FieldsOrContent()).Select(f => f.Name).Distinct().ToList());
                foreach (string startUrl in FormatClass.FormartStartUrls(taskModel.StartUrls))
                {
                    string url = FormatClass.FormatStr(FormatClass.FormatVar(startUrl, taskModel.Variables ?? new()));
                    foreach (var page in pages)
                    {
                        if (!isRun) return;
                        await Task.Delay(taskModel.RequestInterval);
                        await Open(url);
                        for (int n = 0; ; n++)
                        {
                            await SaveRows(table, page);
                            if (page.PaginationMode == 0 || page.PaginationMaxNum > 0 && n >= page.PaginationMaxNum || !isRun || await Script("function(x){return document.evaluate(x,document,null,9,null).singleNodeValue!=null}", page.PaginationXPath) != "true") break;
                            await Task.Delay(taskModel.RequestInterval);
                            if (page.PaginationMode == 2)
                                await webBrowser1.LoadAsync(await Script("function(x){return document.evaluate(x,document,null,9,null).singleNodeValue.href}", page.PaginationXPath));
                            else
                                await Leave(() => Script("function(x){document.evaluate(x,document,null,9,null).singleNodeValue.click()}", page.PaginationXPath));
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Program.ShowMessage($"采集任务，出现错误：{err.Message}");
            }
            finally
            {
                isRun = false;
            }
        }

        /// <summary>
        /// Collects the task as StartRun does (the run panel's 启动) into 提取数据库/&lt;group&gt;.s3db, table
        /// named after the task, until the run ends; StopRun stops it before its next page.
        /// </summary>
        public Task Collect(TaskModel task, string group)
        {
            taskModel = task;
            sdal = new SqliteDal_CJDB(group);
            isRun = true;
            return StartRunAsync();
        }

        /// <summary>
        /// Loads a start URL. A Post task posts its PostBody to the URL's address, each {n} of it
        /// (regexPost) filled with the n-th value of the URL's query, counted from the end when negative;
        /// without a PostBody it posts the URL's query (the form data written after the start URL).
        /// </summary>
        async Task Open(string url)
        {
            if (!taskModel.IsPost)
            {
                await webBrowser1.LoadAsync(url);
                return;
            }
            var query = url.Contains('?') ? url[(url.IndexOf('?') + 1)..].Split('&').Select(s => s[(s.IndexOf('=') + 1)..]).ToArray() : new string[0];
            string body = string.IsNullOrEmpty(taskModel.PostBody) ? string.Join("?", url.Split('?').Skip(1)) : regexPost.Replace(taskModel.PostBody, m =>
            {
                int i = int.Parse(m.Value.Trim('{', '}'));
                return Uri.UnescapeDataString(query[i < 0 ? query.Length + i : i]);
            });
            await Leave(() => Script("function(a,b){var f=document.createElement('form');f.method='post';f.action=a;new URLSearchParams(b).forEach(function(v,k){var i=document.createElement('input');i.type='hidden';i.name=k;i.value=v;f.appendChild(i)});document.documentElement.appendChild(f);f.submit()}", url.Split('?')[0], body));
        }

        /// <summary>
        /// Runs a step that leaves the page (a click, a form post) and waits, at most 30 s, until the
        /// page it leads to has loaded.
        /// </summary>
        async Task Leave<T>(Func<Task<T>> step)
        {
            await MainFrame.ExecuteJavaScriptAsync("window.lrcOld=1");
            await step();
            for (int i = 0; i < 300; i++)
            {
                await Task.Delay(100);
                try
                {
                    if (await Script("function(){return !window.lrcOld&&document.readyState=='complete'}") == "true") return;
                }
                catch { }
            }
        }

        /// <summary>
        /// Calls a script function in the page with the arguments given as JavaScript values.
        /// </summary>
        async Task<string> Script(string function, params object[] args)
        {
            return (await MainFrame.ExecuteJavaScriptAsync("(" + function + ")(" + string.Join(",", args.Select(a => JsonConvert.SerializeObject(a))) + ")")) + "";
        }

        /// <summary>
        /// Reads every row at the page's RowXPath (the whole page as one row without it): each field
        /// by its XPath within the row and its Attribute (InnerText, or the attribute of that name),
        /// DefineValue in place of what was read; rows with an empty NoEmpty field or with UniqueIndex
        /// values already stored are left out; Download fields are saved as files first.
        /// </summary>
        async Task SaveRows(string table, TaskModel.Page page)
        {
            var fields = (page.Fields ?? new()).ToList();
            string json = await Script(@"function(r,fs){var o=[],n=r?document.evaluate(r,document,null,7,null):null;
for(var i=0;i<(n?n.snapshotLength:1);i++){var b=n?n.snapshotItem(i):document;
o.push(fs.map(function(f){var e=f[0]?document.evaluate(f[0],b,null,9,null).singleNodeValue:b.documentElement||b;
var v=!e?null:!f[1]||f[1]=='InnerText'?(e.innerText??e.textContent):e.getAttribute?e.getAttribute(f[1]):null;
return v==null?'':f[2]?new URL(v,location.href).href:v}))}
return JSON.stringify(o)}", page.RowXPath, fields.Select(f => new object[] { f.XPath, f.Attribute, f.Download?.Enable == true }));
            foreach (var values in JsonConvert.DeserializeObject<List<List<string>>>(json))
            {
                var row = new Dictionary<string, object>();
                var unique = new Dictionary<string, object>();
                bool empty = false;
                for (int i = 0; i < fields.Count; i++)
                {
                    var f = fields[i];
                    string value = string.IsNullOrEmpty(f.DefineValue) || f.DefineValue == "(无)" ? values[i] : f.DefineValue;
                    value = await DataDeal.Apply(f.DataDealList, value, (js, v) => Script("function(value,js){return eval(js)}", v, js));
                    empty |= f.NoEmpty && value == "";
                    if (f.UniqueIndex) unique[f.Name] = value;
                    row[f.Name] = value;
                }
                if (empty || unique.Count > 0 && sdal.Exist(table, unique)) continue;
                foreach (var f in fields.Where(f => f.Download?.Enable == true && row[f.Name] + "" != ""))
                {
                    row[f.Name] = await Download(f.Download, row[f.Name] + "");
                }
                sdal.Insert(table, row);
            }
        }

        /// <summary>
        /// Saves the file at url under Download.Path, named by Download.Filename (FormatStr) with
        /// ContentType as its extension; gives the local path, or LocalPrefix + name when IsLocalUrl,
        /// and the url itself when the file could not be had.
        /// </summary>
        async Task<string> Download(TaskModel.DownloadModel download, string url)
        {
            string name = FormatClass.FormatStr(string.IsNullOrEmpty(download.Filename) ? "{i}" : download.Filename) + (string.IsNullOrEmpty(download.ContentType) ? "" : "." + download.ContentType.TrimStart('.'));
            if (!string.IsNullOrEmpty(download.Path)) Directory.CreateDirectory(download.Path);
            if (!await TryLoadAndSaveFile(url, name, download.Path)) return url;
            return download.IsLocalUrl ? download.LocalPrefix + name : Path.Combine(download.Path + "", name);
        }
    }
}
