using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CPF;

namespace LRCJQ
{
    public partial class TaskModel
    {
        public string GroupName { get; set; }

        public partial class Page
        {
            /// <summary>The page's fields; a page with none gets one, "内容", the row's text.</summary>
            public Collection<FieldModel> FieldsOrContent()
            {
                Fields ??= new Collection<FieldModel>();
                if (Fields.Count == 0) Fields.Add(new FieldModel { Name = "内容" });
                return Fields;
            }

            static readonly ConditionalWeakTable<UIElement, PageStyle> styles = new ConditionalWeakTable<UIElement, PageStyle>();

            /// <summary>The style CreateStyle made for the control, null before.</summary>
            public static PageStyle GetStyle(UIElement element) => styles.TryGetValue(element, out var style) ? style : null;

            /// <summary>Makes the control's style, once, and adds the named style to it.</summary>
            public static void CreateStyle(UIElement element, string name, UIElement target = null)
            {
                styles.GetValue(element, e => new PageStyle()).ReloadStyle(name, target);
            }
        }
    }

    /// <summary>The named styles a control of a task page takes (its type, its page's type entry, its variable).</summary>
    public class PageStyle
    {
        public List<string> Names { get; } = new List<string>();

        public void ReloadStyle(string name, UIElement target = null)
        {
            if (!string.IsNullOrEmpty(name) && !Names.Contains(name)) Names.Add(name);
        }
    }
}
