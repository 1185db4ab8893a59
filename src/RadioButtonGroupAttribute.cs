using System.Reflection;
using CPF;
using CPF.Controls;

namespace LRCJQ.Common
{
    /// <summary>Binds a string property to a group of radio buttons: a checked button of the group sets it to the button's DataContext.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RadioButtonGroupAttribute : Attribute
    {
        public string GroupName { get; }

        public RadioButtonGroupAttribute(string groupName) { GroupName = groupName; }

        /// <summary>Binds the owner's properties that carry the attribute to the radio buttons under the owner.</summary>
        public static void Bind(UIElement owner)
        {
            var radios = Descendants(owner).OfType<RadioButton>().ToList();
            foreach (var p in owner.GetType().GetProperties())
                if (p.GetCustomAttribute<RadioButtonGroupAttribute>() is RadioButtonGroupAttribute a)
                    foreach (var r in radios.Where(r => r.GroupName == a.GroupName))
                        r.Checked += (s, e) => p.SetValue(owner, r.DataContext);
        }

        static IEnumerable<UIElement> Descendants(UIElement e) => e.GetChildren().SelectMany(c => Descendants(c).Prepend(c));
    }
}
