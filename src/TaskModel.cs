/*
 * Holds the settings of one collection task as a tree of CpfObject-derived classes: the task
 * carries request, login, export, dial and schedule options, a list of variables and a list of
 * pages; each page carries its fields, and each field may carry a download setting. No member runs
 * anything, so every rule about how values combine lives in the code that reads them. TaskFilePath
 * is marked with Newtonsoft's JsonIgnore, so it is left out when the task is written as JSON with
 * that library and must be set by the code that loads the file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CPF;
namespace LRCJQ;
/// <summary>
/// 采集任务对象
/// </summary>
public partial class TaskModel : CpfObject
{
    /// <summary>
    /// 任务名称
    /// </summary>
    public string TaskName { get; set; }
    /// <summary>
    /// Creation and update times are plain strings rather than DateTime, so no format is enforced
    /// here.
    /// </summary>
    public string CreateTime { get; set; }

    public string UpdateTime { get; set; }
    /// <summary>
    /// 起始页地址
    /// </summary>
    public string StartUrls { get; set; }
    /// <summary>
    /// Nothing here ties PostBody to IsPost; each is stored on its own and any check must be made
    /// by the caller.
    /// </summary>
    public bool IsPost { get; set; }
    public string PostBody { get; set; }

    public bool NeedLogin { get; set; }
    /// <summary>
    /// Cookies are kept as one unparsed string.
    /// </summary>
    public string RawCookies { get; set; }
    public bool IsHomePage { get; set; }
    public string HomePageUrl { get; set; }
    /// <summary>
    /// MaxThreadNum and RequestInterval are plain ints with no range check, so zero or negative
    /// values are stored as given.
    /// </summary>
    public int MaxThreadNum { get; set; }
    public string UrlEncoding { get; set; }
    public bool IsDelayLoad { get; set; }

    public int RequestInterval { get; set; }
    public string Delimiter { get; set; }
    public bool EnableAutoExport { get; set; }
    /// <summary>
    /// The whole export configuration is held in a single string.
    /// </summary>
    public string ExportConfig { get; set; }
    public bool EnableShield { get; set; }
    public bool IsDefaultAdsRule { get; set; }
    public bool IsCustomAdsRule { get; set; }
    /// <summary>
    /// The ad rules are one string beside two separate flags; this class does not say how the flags
    /// choose between default and custom rules.
    /// </summary>
    public string AdsRuleList { get; set; }  
    
    public bool EnableDial { get; set; }
    public string DialType { get; set; }
    public string DialUser { get; set; }
    public string DialPwd { get; set; }
    public string VpnServer { get; set; }
    public string RouterScript { get; set; }
    /// <summary>
    /// DialInterval is a string, unlike RequestInterval, which is an int.
    /// </summary>
    public string DialInterval { get; set; } 
    /// <summary>
    /// Header entries are unnamed pairs of strings.
    /// </summary>
    public Collection<(string, string)> Header { get; set; }
    /// <summary>
    /// These nested settings objects and lists have no initializer here.
    /// </summary>
    public BrowserSettingModel BrowserSetting { get; set; }

    public SimpleModeModel SimpleMode { get; set; }

    public List<Variable> Variables { get; set; }

    public List<Page> Pages { get; set; }
    public RunScheduleModel RunSchedule { get; set; }
    /// <summary>
    /// 任务文件路径（读取时设置，不保存）
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public string TaskFilePath { get; set; }
    /// <summary>
    /// Returns a new instance with no arguments, the same as calling the constructor.
    /// </summary>
    public static TaskModel New() => new TaskModel();
    /// <summary>
    /// Per-task browser options: switches for prompts, images, scripts and frames, a user agent,
    /// and proxy address and login fields beside the IsProxy flag.
    /// </summary>
    public class BrowserSettingModel:CpfObject
    {
        public bool DisablePrompt { get; set; }
        public bool DisableImg { get; set; }
        public bool DisableJS { get; set; }
        public bool DisableFrame { get; set; }
        public string UserAgent { get; set; }
        public bool IsProxy { get; set; }
        public string ProxyIP { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPass { get; set; }
    }
    /// <summary>
    /// Simple-mode flag with a title and description; each Variable has its own IsSimpleFormParam
    /// flag.
    /// </summary>
    public class SimpleModeModel : CpfObject
    {
        public bool IsSampleMod { get; set; }
        public string Title { get; set; }
        public string Description{ get; set; }
    }
    /// <summary>
    /// 变量
    /// </summary>
    public class Variable : CpfObject
    {
        /// <summary>
        /// 变量名
        /// </summary>
        public string VarName { get; set; }
        /// <summary>
        /// 变量的值
        /// </summary>    
        public string VarValue { get; set; }
        /// <summary>
        /// 变量备注
        /// </summary>
        public string VarRemark { get; set; }
        /// <summary>
        /// 是否是快捷模式的表单参数
        /// </summary>
        public bool IsSimpleFormParam { get; set; }
    }
    /// <summary>
    /// 页面模型，对应分页节点
    /// </summary>
    public partial class Page : CpfObject
    {
        /// <summary>
        /// 页面的序号
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 页面测试地址
        /// </summary>
        public string TestPageUrl { get; set; }
        /// <summary>
        /// 页面地址的格式内容（url转入变量部分）
        /// </summary>
        public string FormatRegex { get; set; }
        /// <summary>
        /// 列表区域，列表的节点迭代范围
        /// </summary>
        public string RowXPath { get; set; }
        /// <summary>
        /// 页面上的字段模型
        /// </summary>
        public Collection<FieldModel> Fields { get; set; }
        /// <summary>
        /// 页面载入完成后执行的命令文本
        /// </summary>
        public string CommandOnPage { get; set; }
        /// <summary>
        /// 在页面上执行的命令列表
        /// </summary>
        public List<Collection<(string, string)>> CommandList { get; set; }
        /// <summary>
        /// Encoding gets "UTF-8" both from its initializer and from the metadata attribute, so both
        /// give the same starting value.
        /// </summary>
        [PropertyMetadata("UTF-8")]
        public string Encoding { get; set; } = "UTF-8";
        [PropertyMetadata("浏览器引擎")]
        public string EngineType { get; set; } = "浏览器引擎";
        /// <summary>
        /// 行循环模式：0表示文档节点每行处理，1表示按页处理
        /// </summary>
        [PropertyMetadata(1)]
        public int RowMode { get; set; }
        /// <summary>
        /// 分页模式：0表示无分页，1表示单击模式，2表示URL模式
        /// </summary>
        public int PaginationMode { get; set; }
        /// <summary>
        /// 分页按钮的XPath
        /// </summary>
        public string PaginationXPath { get; set; }
        /// <summary>
        /// 分页按钮的最大点击次数
        /// </summary>
        public int PaginationMaxNum { get; set; }
        /// <summary>
        /// Verification settings: the flag and type sit beside XPaths for the verification image,
        /// its input box and its submit button.
        /// </summary>
        public bool EnableValid { get; set; }
        [PropertyMetadata("手动打码")]
        public string ValidType { get; set; } = "手动打码";
        public string ValidImgXPath { get; set; }
        /// <summary>
        /// AddSize is a double that starts at 0 through both the attribute and the initializer.
        /// </summary>
        [PropertyMetadata(0)]
        public double AddSize { get; set; }= 0;
        public string ValidInputXPath { get; set; }
        public string ValidButtonXPath { get; set; }
        public string PauseELeXPath { get; set; }//发现相应节点则中止页面继续工作
        /// <summary>
        /// HtmlContain and ContainStr are a flag and a search text kept as separate properties.
        /// </summary>
        public bool HtmlContain { get; set; }
        public string ContainStr { get; set; }
        [PropertyMetadata("超级鹰")]
        public string AutoValidType { get; set; } = "超级鹰";
        /// <summary>
        /// Login name and password for the automatic verification type above, stored as plain
        /// strings.
        /// </summary>
        public string avUserName { get; set; }
        public string avPwd { get; set; }
        /// <summary>
        /// The code type is a string with a fixed starting value, passed on as text.
        /// </summary>
        [PropertyMetadata("1902")]
        public string avCodeType { get; set; } = "1902";
    }
    /// <summary>
    /// 字段模型，对应列表区域中数据列表的节点
    /// </summary>
    public class FieldModel : CpfObject
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 深入采集
        /// </summary>
        public bool DeepIn { get; set; }
        /// <summary>
        /// 是否启用唯一性验证
        /// </summary>
        public bool UniqueIndex { get; set; } 
        /// <summary>
        /// 是否非空
        /// </summary>
        public bool NoEmpty { get; set; }
        /// <summary>
        /// 节点XPath
        /// </summary>
        public string XPath { get; set; }
        /// <summary>
        /// 节点的内容来自的属性，为空时表示为元素节点的innerText，否则表示节点的属性名
        /// </summary>
        [PropertyMetadata("InnerText")]
        public string Attribute { get; set; }
        /// <summary>
        /// 使用定义的值：留空表示使用上述节点取值的结果，否则替换取值的结果
        /// </summary>
        [PropertyMetadata("(无)")]
        public string DefineValue { get; set; }
        /// <summary>
        /// 为字段节点的操作记录存入指定的变量
        /// </summary>
        public string SaveToVar { get; set; }
        /// <summary>
        /// 数据处理（依次在取值结果上运行的命令）
        /// </summary>
        public List<Collection<(string, string)>> DataDealList { get; set; }
        /// <summary>
        /// 数据过滤
        /// </summary>
        public Collection<(string, string)> FilterList { get; set; }
        /// <summary>
        /// 下载文件配置节点
        /// </summary>
        public DownloadModel Download { get; set; }
    }
    /// <summary>
    /// 字段内容的下载工具模型,如果启用，将把字段节点属性中的网址下载为本地文件，并以下载后的本地路径为字段的值
    /// </summary>
    public class DownloadModel : CpfObject
    {
        /// <summary>
        /// 是否启用下载配置
        /// </summary>
        public bool Enable { get; set; }
        /// <summary>
        /// 保存的文件类型：文件扩展名
        /// </summary>
        public string ContentType { get; set; }
        /// <summary>
        /// 文件重命名规则
        /// </summary>
        public string Filename { get; set; }
        /// <summary>
        /// 下载后文件本地存储的路径
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// 是否以图片地址为当前系统中存储的相对地址？如果图片在本机存储，将把当前图片地址替换为本机存储目录中的本机存储的前缀文本
        /// </summary>
        public bool IsLocalUrl { get; set; }
        /// <summary>
        /// 本地存储的图片的当前系统完整地址的前缀
        /// </summary>
        public string LocalPrefix { get; set; }
    }
    /// <summary>
    /// Schedule options; IsOnce, IsIntervalTime, IsRepeat and IsCron are independent flags, and
    /// nothing here stops more than one being true.
    /// </summary>
    public class RunScheduleModel:CpfObject
    {
        public bool EnableSchedule { get; set; }
        public string ScheduleType { get; set; }
        [PropertyMetadata(true)]
        public bool IsOnce { get; set; }
        public bool IsIntervalTime { get; set; }
        public bool IsRepeat { get; set; }
        public bool IsCron { get; set; }
        /// <summary>
        /// IsRepeatByDay starts marked true through the attribute, while the week and month flags
        /// have no attribute.
        /// </summary>
        [PropertyMetadata(true)]
        public bool IsRepeatByDay { get; set; }
        public bool IsRepeatByWeek { get; set; }
        public bool IsRepeatByMonth { get; set; }
        /// <summary>
        /// RestTime goes with TimeUnit, whose attribute value is minutes, so the pair describes an
        /// interval such as 10 minutes.
        /// </summary>
        [PropertyMetadata(10)]
        public int RestTime { get; set; }
        [PropertyMetadata("分钟")]
        public string TimeUnit { get; set; }
        public string RepeatType { get; set; }
        /// <summary>
        /// 隔天：
        /// </summary>
        [PropertyMetadata(1)]
        public int DelayDays { get; set; }
        /// <summary>
        /// Times of day for each repeat kind are strings, while calendar dates elsewhere in this
        /// class are DateTime.
        /// </summary>
        public string TimeOfDays { get; set; }
        /// <summary>
        /// Chosen weekdays and months are lists of strings, each paired with its own time string.
        /// </summary>
        public List<string> WeeksList { get; set; }
        public string TimeOfWeeks { get; set; }
        public List<string> MonthsList { get; set; }
        public string TimeOfMonth { get; set; }
        /// <summary>
        /// A one-time run is split into a DateTime date and a separate string time.
        /// </summary>
        public DateTime DateOfOnce { get; set; }
        public string TimeOfOnce { get; set; }
        public string Cron { get; set; }
        /// <summary>
        /// Start and end are each split into a DateTime date and a string time.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string StartTime { get;set; }
        public string EndTime { get; set; }
        /// <summary>
        /// NoEndTime is a flag stored next to EndDate and EndTime; this class does not clear them
        /// when it is set.
        /// </summary>
        public bool NoEndTime { get; set; }
    }

}
