// Stand-in for the CPF UI framework (no registry serves it): views. CPF.Resources.ResourceLoader.LoadFromClassKey(this)
// and CPFLoader.LoadFromXaml(this, type) build the view of a class from a plain XML file.
//
// Where: Views/<full class name>.xml, else Views/<class name>.xml, in the program's folder
// (AppContext.BaseDirectory). Views are kept in src/Views/ and copied to the output folder.
// Format (only the parts the code looks up or binds go into a view):
//   <MainWindow Title="采集器" Width="1200">                  root = the class itself: its attributes set its properties
//     <TabControl Name="tabMain">                              element = control type (CPF's, or the program's own class)
//       <TabItem Header="主界面" />                             attribute = property (Name, Text, Content, Header, Width, ...)
//     </TabControl>
//     <Button Content="退出" Click="ExitApplication" />        attribute named like an event: the owner's method of that name
//     <Label Name="Message">text</Label>                       inner text: Content (or Text)
//     <Button.ContextMenu><ContextMenu>...</ContextMenu></Button.ContextMenu>   a property given as an element
//     <Resources><ContextMenu Key="leftCxtMenu">...</ContextMenu></Resources>   resources for FindResource
//   </MainWindow>
// A child element goes to its parent's Items (list-like controls), Child (Border, Scroller, Popup), Content
// (content controls: Button, Label, TabItem, ListBoxItem, CheckBox, ContentControl) or Children (panels, windows).
// Values: numbers, true/false, enum names, "100%", "#rrggbb" or colour names, "l,t,r,b" thicknesses, "w,h" sizes.
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using CPF.Controls;
using CPF.Drawing;

namespace CPF
{
    public static partial class CPFLoader
    {
        public static void LoadFromXaml(UIElement target, Type type) => Loader.Load(target, type);
    }

    internal static partial class Loader
    {
        public static void Load(UIElement owner, Type type)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Views");
            var file = new[] { type.FullName, type.Name }.Select(n => Path.Combine(dir, n + ".xml")).FirstOrDefault(File.Exists)
                ?? throw new FileNotFoundException("no view for " + type.FullName + " in " + dir);
            Apply(owner, XDocument.Load(file).Root, owner);
        }

        static void Apply(UIElement e, XElement x, UIElement owner)
        {
            foreach (var a in x.Attributes())
            {
                var name = a.Name.LocalName;
                if (name.Contains('.')) name = name.Substring(name.LastIndexOf('.') + 1);
                if (e.FindEvent(name) != null) e.Commands.Add(name, a.Value, owner);
                else e.SetByName(name, a.Value);
            }
            if (!x.HasElements && !string.IsNullOrWhiteSpace(x.Value))
                e.SetByName(e.GetType().GetProperty("Content") != null ? "Content" : "Text", x.Value.Trim());
            foreach (var c in x.Elements())
            {
                var tag = c.Name.LocalName;
                if (tag == "Resources")
                {
                    foreach (var r in c.Elements())
                    {
                        var built = Build(r, owner);
                        e.Resources[(string)r.Attribute("Key") ?? built.Name] = built;
                    }
                }
                else if (tag.Contains('.'))
                    e.SetByName(tag.Substring(tag.IndexOf('.') + 1), c.Elements().Select(r => Build(r, owner)).FirstOrDefault());
                else
                {
                    var child = Build(c, owner);
                    if (e is Decorator d) d.Child = child;
                    else if (e is ContentControl or Button or Label or TabItem or ListBoxItem or ToggleButton) ((Control)e).Content = child;
                    else e.Children.Add(child);
                }
            }
        }

        static UIElement Build(XElement x, UIElement owner)
        {
            var type = FindType(x.Name.LocalName, owner.GetType().Assembly)
                ?? throw new TypeLoadException("view: no control type " + x.Name.LocalName);
            var e = (UIElement)Activator.CreateInstance(type, true);
            Apply(e, x, owner);
            return e;
        }

        static Type FindType(string name, Assembly own)
        {
            foreach (var ns in new[] { "CPF.Controls.", "CPF.Shapes.", "CPF.", "CPF.Cef." })
                if (typeof(UIElement).Assembly.GetType(ns + name) is Type t) return t;
            return new[] { own }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException r) { return r.Types.Where(t => t != null); } })
                .FirstOrDefault(t => t.Name == name && typeof(UIElement).IsAssignableFrom(t));
        }

        static float[] Numbers(string s) => s.Split(',', ' ').Where(p => p.Length > 0).Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();

        /// <summary>The value as the given type (from view text, or from another type through its conversions).</summary>
        public static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string s)
            {
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t == typeof(Thickness))
                {
                    var n = Numbers(s);
                    return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
                }
                if (t == typeof(Size)) { var n = Numbers(s); return new Size(n[0], n[1]); }
                if (t == typeof(Point)) { var n = Numbers(s); return new Point(n[0], n[1]); }
                if (t == typeof(Image) || t == typeof(Bitmap)) return new Bitmap(s);
                if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            var op = t.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (op != null) return op.Invoke(null, new[] { value });
            if (t == typeof(string)) return value.ToString();
            return CpfObject.ConvertTo(value, type);
        }
    }
}

namespace CPF.Resources
{
    public static partial class ResourceLoader
    {
        /// <summary>Loads the view of the element's class (see CPF.CPFLoader).</summary>
        public static void LoadFromClassKey(UIElement element) => CPF.Loader.Load(element, element.GetType());
    }
}
