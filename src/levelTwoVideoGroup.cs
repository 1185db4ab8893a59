using CPF.Controls;

namespace LRCJQ
{
    /// <summary>The program's shared look of its second-level controls (combo and text boxes, buttons).</summary>
    public class levelTwoVideoGroup : ControlTemplate
    {
    }
}
