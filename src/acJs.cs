/*
 * Control whose Js text is edited in a multiline text box bound two ways.
 */
using CPF;
using CPF.Controls;
using CPF.Design;

namespace LRCJQ
{
    [DesignerLoadStyle("res://$safeprojectname$/Stylesheet1.css")]
    public class acJs : Control
    {
        public string Js { get; set; }
        protected override void InitializeComponent()
        {
            var box = new TextBox { Name = nameof(Js), Multiline = true, AcceptsReturn = true };
            Children.Add(box);
            box.Bind(TextBox.TextProperty, this, nameof(Js), BindingMode.TwoWay);
        }
        protected override void OnInitialized() { }
    }
}
