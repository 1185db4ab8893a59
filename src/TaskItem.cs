using System.Collections.Generic;
using System.Xml.Serialization;
using CPF.Controls;

namespace LRCJQ
{
    /// <summary>
    /// 任务树的节点（任务组、任务的基类）
    /// </summary>
    public partial class CJItem : TreeViewItem
    {
    }

    /// <summary>
    /// 任务树中的任务组或任务
    /// </summary>
    public partial class TaskItem : CJItem
    {
        /// <summary>
        /// 显示的名称
        /// </summary>
        public string inputValue
        {
            get { return Header as string; }
            set { Header = value; }
        }
        public string name { get; set; }
        /// <summary>
        /// "Folder" 为任务组
        /// </summary>
        public string IconOnGroup { get; set; }
        public bool IsGroup => IconOnGroup == "Folder";
        public string taskPath { get; set; }
        public string SourceUrl { get; set; }
        [XmlIgnore]
        public string sourceUrl { get => SourceUrl; set => SourceUrl = value; }
        string _lrcqPath;
        /// <summary>
        /// 任务文件：未另设时为 任务组/任务组名/任务名/任务名.lrc（按任务树中当前的名称，故不存入任务树）
        /// </summary>
        [XmlIgnore]
        public string lrcqPath
        {
            get { return _lrcqPath ?? (Parent is not TaskItem g ? null : Path.Combine(Bll.CSPath.taskPath, g.inputValue, inputValue, inputValue + ".lrc")); }
            set { _lrcqPath = value; }
        }
        [XmlIgnore]
        public TaskModel TaskModel { get; set; }
        /// <summary>
        /// 右键菜单
        /// </summary>
        [XmlIgnore]
        public List<MenuItem> Menus
        {
            get { return ContextMenu?.Items.OfType<MenuItem>().ToList(); }
            set { ContextMenu = new ContextMenu(); foreach (var m in value) ContextMenu.Items.Add(m); }
        }

        public override string ToString()
        {
            return inputValue;
        }
    }
}
