using CPF;
using System;
using System.Xml;

namespace LRCJQ
{
    /// <summary>
    /// Signed-in user's account and membership state. Config creates one at startup and exposes it
    /// as Config.userInfo.
    /// </summary>
    public class UserInfo : CpfObject
    {
        private int iToken;
        private DateTime dtToken;

        public bool IsLogin { get; set; }
        public string UserName { get; set; }
        public bool EVABC { get; set; }
        public int iLrVip { get; set; }
        public DateTime dtLrVipEnd { get; set; }
        /// <summary>
        /// CPF property metadata makes 免费用户 the value until another is assigned.
        /// </summary>
        [PropertyMetadata("免费用户")]
        public string SoftTypeText { get; set; }
        public int UserGold { get; set; }
        public bool IsShowJihuo { get; set; }
    }

    public class Config
    {
        // 爬虫服务器网址
        public const string strServerUrl = "http://www.collector-server.example";

        // 当前软件目录
        private static string _SoftDir;
        public static string SoftDir { get => _SoftDir; set => _SoftDir = value; }
        // 当前配置目录
        private static string _ConfigDir;
        /// <summary>
        /// TasksDir is derived once, in the static constructor. Assigning ConfigDir later does not
        /// move TasksDir.
        /// </summary>
        public static string ConfigDir { get => _ConfigDir; set => _ConfigDir = value; }
        // 当前任务目录
        private static string _TasksDir;
        public static string TasksDir { get => _TasksDir; set => _TasksDir = value; }

        static UserInfo _userInfo;
        public static UserInfo userInfo { get => _userInfo; set => _userInfo = value; }

        /// <summary>
        /// Runs once, before the first use of any Config member. An exception here, such as a
        /// failure to create the folder, surfaces as TypeInitializationException and leaves Config
        /// unusable for the rest of the process.
        /// </summary>
        static Config()
        {
            // Created first so userInfo is not null on first access; the public setter can still
            // replace it.
            _userInfo = new UserInfo();

            SoftDir = GetCurrentLocalPath();
            // Per-user application data folder, so each account on the machine keeps its own
            // settings and tasks.
            // Created when missing: GetFolderPath gives "" for a missing folder.
            ConfigDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "懒人采集器");
            // Must come after ConfigDir, which it is built on.
            TasksDir = System.IO.Path.Combine(ConfigDir, "Task_data");

            // CreateDirectory also creates missing parent folders, so ConfigDir exists afterwards
            // as well.
            if (!System.IO.Directory.Exists(TasksDir))
                System.IO.Directory.CreateDirectory(TasksDir);
        }


        private static string GetCurrentLocalPath()
        {
            return AppContext.BaseDirectory;
        }
    }

    /// <summary>
    /// Static helpers to add, read, convert and edit XML nodes and attributes. The DateTime
    /// reader's fallback must always be passed.
    /// </summary>
    public class cXml
    {
        /// <summary>
        /// 新增XML节点
        /// </summary>
        /// <param name="xmlDoc"> XML文档 </param>
        /// <param name="parentNode"> 父节点 </param>
        /// <param name="nodeName"> 节点名称 </param>
        /// <param name="innerText"> 节点文本 </param>
        public static void AddNode(XmlDocument xmlDoc, XmlNode parentNode, string nodeName, string innerText) { parentNode.AppendChild(xmlDoc.CreateElement(nodeName)).InnerText = innerText; }

        /// <summary>
        /// 读取XML节点内容，返回串
        /// </summary>
        /// <param name="targetNode">XML节点</param>
        /// <param name="tagName">标签名</param>
        /// <param name="DefaultValue">默认值</param>
        public static string GetInnerTextToString(XmlNode targetNode, string tagName, string DefaultValue = "") { return targetNode.SelectSingleNode(tagName)?.InnerText ?? DefaultValue; }

        /// <summary>
        /// 读取XML节点内容，转换整型
        /// </summary>
        /// <param name="selNode">XML节点</param>
        /// <param name="tagName">标签名</param>
        public static int GetInnerTextToInt(XmlNode selNode, string tagName, int DefaultValue = 0) { return int.TryParse(GetInnerTextToString(selNode, tagName), out var v) ? v : DefaultValue; }

        /// <summary>
        /// 读取XML节点内容，转换布尔
        /// </summary>
        /// <param name="selNode">XML节点</param>
        /// <param name="tagName">标签名</param>
        public static bool GetInnerTextToBool(XmlNode selNode, string tagName, bool DefaultValue = false) { return bool.TryParse(GetInnerTextToString(selNode, tagName), out var v) ? v : DefaultValue; }

        /// <summary>
        /// 读取XML节点内容，转换日期
        /// </summary>
        /// <param name="selNode">XML节点</param>
        /// <param name="tagName">标签名</param>
        public static DateTime GetInnerTextToDateTime(XmlNode selNode, string tagName, DateTime DefaultValue) { return DateTime.TryParse(GetInnerTextToString(selNode, tagName), out var v) ? v : DefaultValue; }

        /// <summary>
        /// 读取Element节点属性，返回串
        /// </summary>
        /// <param name="xele">XML节点</param>
        /// <param name="strAttributeName">Element节点属性</param>
        /// <param name="DefaultValue">默认值</param>
        public static string GetAttributeToString(XmlElement xele, string strAttributeName, string DefaultValue = "") { return xele.HasAttribute(strAttributeName) ? xele.GetAttribute(strAttributeName) : DefaultValue; }

        /// <summary>
        /// 读取Element节点属性，转换整型
        /// </summary>
        /// <param name="xele">XML节点</param>
        /// <param name="strAttributeName">Element节点属性</param>
        public static int GetAttributeToInt(XmlElement xele, string strAttributeName, int DefaultValue = 0) { return int.TryParse(xele.GetAttribute(strAttributeName), out var v) ? v : DefaultValue; }

        /// <summary>
        /// 读取Element节点属性，转换布尔
        /// </summary>
        /// <param name="xele">XML节点</param>
        /// <param name="strAttributeName">XML节点属性</param>
        public static bool GetAttributeToBool(XmlElement xele, string strAttributeName, bool DefaultValue = false) { return bool.TryParse(xele.GetAttribute(strAttributeName), out var v) ? v : DefaultValue; }

        /// <summary>
        /// EditNode
        /// </summary>
        public static void EditNodeValue(XmlDocument objXmlDoc, string nodPath, string NewValue) { objXmlDoc.SelectSingleNode(nodPath).InnerText = NewValue; }


        /// <summary>
        /// EditChildNode
        /// </summary>
        public static void EditChildNodeValue(XmlNode xn, string strChildName, string strValue) { xn.SelectSingleNode(strChildName).InnerText = strValue; }

        /// <summary>
        /// xml文件内容转换成DataSet
        /// </summary>
        /// <param name="xmlFile">xml文件名（包括路径）</param>
        /// <returns>DataSet</returns>
        public static System.Data.DataSet ConvertXMLToDataSet(string xmlFile) { var ds = new System.Data.DataSet(); ds.ReadXml(xmlFile); return ds; }

        /// <summary>
        /// xpath内容重写  &amp;符号转换
        /// </summary>
        public static string EncaseXpathString(string input) { return StrDeal.EncaseXpathString(input); }
    }
}
