using CPF.Controls;

namespace LRCJQ
{
    /// <summary>The look of the run panel's tabs.</summary>
    public class TabItemTemplate : ControlTemplate
    {
    }
}
