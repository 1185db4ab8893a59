/*
 * Writes the TreeView as XML with XmlSerializer, replacing any earlier file at that path.
 */
using System.Xml.Serialization;
using CPF.Controls;

namespace LRCJQ
{
    public class XmlUtil
    {
        /// <summary>
        /// 保存任务树到 Data/treeviewTask.xml（MainWindow.LoadTaskTree 读回）
        /// </summary>
        public void InputXmlLRC(TreeView tv)
        {
            string strPath = Sys.AppPath + "Data" + Sys.PathSeparator + "treeviewTask.xml";
            // Creates the Data folder if it is missing, because StreamWriter cannot create
            // folders.
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            using var writer = new StreamWriter(strPath);
            new XmlSerializer(typeof(TreeView)).Serialize(writer, tv);
        }
    }
}
