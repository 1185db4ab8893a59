// Stand-in for the CPF UI framework (no registry serves it): a TreeView read and written by XmlSerializer
// (the program keeps its task tree with XmlSerializer(typeof(TreeView))). Each item is an element with its
// type and, as attributes, its string header and the program's own plain properties (string, bool, number,
// enum; [XmlIgnore] ones left out); the item's children are its child elements.
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CPF.Controls
{
    public partial class TreeView : IXmlSerializable
    {
        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            foreach (var item in Items.OfType<UIElement>()) Write(writer, item);
        }

        static void Write(XmlWriter writer, UIElement item)
        {
            var type = item.GetType();
            writer.WriteStartElement(type.Name);
            writer.WriteAttributeString("Type", type.FullName + ", " + type.Assembly.GetName().Name);
            foreach (var p in Saved(type))
            {
                var v = p.GetValue(item);
                if (v != null) writer.WriteAttributeString(p.Name, Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            }
            if (item is ItemsControl list)
                foreach (var child in list.Items.OfType<UIElement>()) Write(writer, child);
            writer.WriteEndElement();
        }

        static IEnumerable<PropertyInfo> Saved(Type type) => type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<XmlIgnoreAttribute>() == null)
            .Where(p => p.Name == "Header" || p.DeclaringType.Assembly != typeof(UIElement).Assembly)
            .Where(p => p.PropertyType == typeof(string) || p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.Name == "Header");

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var root = (XElement)XNode.ReadFrom(reader);
            foreach (var x in root.Elements()) Items.Add(Read(x));
        }

        static UIElement Read(XElement x)
        {
            var type = Type.GetType((string)x.Attribute("Type"), true);
            var item = (UIElement)Activator.CreateInstance(type);
            foreach (var p in Saved(type))
                if (x.Attribute(p.Name) is XAttribute a)
                    p.SetValue(item, p.PropertyType == typeof(object) ? a.Value : Loader.Convert(a.Value, p.PropertyType));
            foreach (var c in x.Elements()) ((ItemsControl)item).Items.Add(Read(c));
            return item;
        }
    }
}
