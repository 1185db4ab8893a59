// Stand-in for the CPF UI framework (no registry serves it): the element tree. It renders nothing;
// it keeps elements, their properties and events so that the program's own code runs.
// Every stand-in class is partial: each area of the stand-in adds its members in a file of its own.
namespace CPF
{
    public partial class UIElement : CpfObject
    {
    }
}

namespace CPF.Controls
{
    public partial class Control : UIElement
    {
    }

    public partial class Window : Control
    {
    }
}

namespace CPF.Drawing
{
    public partial struct Color
    {
    }
}
