using System.Reflection;
using CPF;
using CPF.Controls;

namespace LRCJQ
{
    // The designer halves of the step editors: each loads its view (Views/<class>.xml), whose parts
    // named like the editor's settings show and take them.
    public partial class ArticleExtract
    {
        void InitInstance(ArticleExtract self) => DataDealStep.Show(self);
    }

    public partial class ContentExtract
    {
        void InitInstance(ContentExtract self) => DataDealStep.Show(self);
    }

    public partial class ContentReplace
    {
        void InitInstance(ContentReplace self) => DataDealStep.Show(self);
    }

    public partial class CSharpCode
    {
        void InitInstance(CSharpCode self) => DataDealStep.Show(self);
    }

    public partial class EncodingForm
    {
        private ListBox changeItem;

        void InitInstance(EncodingForm self)
        {
            DataDealStep.Show(self);
            panelEncoding = Find<Panel>(nameof(panelEncoding));
            changeItem = Find<ListBox>(nameof(changeItem));
        }
    }

    public partial class Http
    {
        void InitInstance(Http self) => DataDealStep.Show(self);
    }

    public partial class JavaScript
    {
        void InitInstance(JavaScript self) => DataDealStep.Show(self);
    }

    /// <summary>
    /// A step of FieldModel.DataDealList is a list of (name, value): ("Name", the step's label in
    /// DataDealWindow's list) and one pair per setting of its editor, named like the editor's property.
    /// </summary>
    public static class DataDealStep
    {
        /// <summary>The editor's settings: its own string and bool properties.</summary>
        static IEnumerable<PropertyInfo> Settings(Control editor) =>
            editor.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.CanWrite && (p.PropertyType == typeof(string) || p.PropertyType == typeof(bool)));

        /// <summary>The property of a view part that shows a setting.</summary>
        static string Shown(UIElement part) => part is ToggleButton ? nameof(ToggleButton.IsChecked) : nameof(TextBox.Text);

        /// <summary>Loads the editor's view and binds its parts to the settings of the same name.</summary>
        public static void Show(Control editor)
        {
            CPFLoader.LoadFromXaml(editor, editor.GetType());
            foreach (var p in Settings(editor))
            {
                if (editor.Find(p.Name) is UIElement part)
                {
                    part.Bind(new UIProperty(Shown(part)), editor, p.Name, BindingMode.TwoWay);
                }
            }
        }

        /// <summary>The editor with the step's settings.</summary>
        public static T Load<T>(T editor, Collection<(string, string)> step) where T : Control
        {
            foreach (var (name, value) in step)
            {
                var p = Settings(editor).FirstOrDefault(s => s.Name == name);
                p?.SetValue(editor, Convert.ChangeType(value, p.PropertyType));
            }
            return editor;
        }

        /// <summary>
        /// The editor with the step's settings; once it is shown and initialized, the step takes the
        /// settings it lacks as the editor shows them, and then what the user changes in the editor.
        /// </summary>
        public static Control Link(Control editor, Collection<(string, string)> step)
        {
            Load(editor, step);
            void Save(bool all = true)
            {
                foreach (var p in Settings(editor))
                {
                    int i = step.ToList().FindIndex(s => s.Item1 == p.Name);
                    var setting = (p.Name, p.GetValue(editor)?.ToString() ?? "");
                    if (i < 0) step.Add(setting); else if (all) step[i] = setting;
                }
            }
            editor.Initialized += (s, e) =>
            {
                Save(false);
                foreach (var p in Settings(editor))
                {
                    if (editor.Find(p.Name) is UIElement part) part.Commands.Add(Shown(part), (a, b) => Save());
                }
                if (editor.Find<ListBox>("changeItem") is ListBox list) list.SelectionChanged += (a, b) => Save();
            };
            return editor;
        }
    }
}
