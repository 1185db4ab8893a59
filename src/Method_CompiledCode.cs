using CPF;

namespace LRCJQ
{
    /// <summary>
    /// The program's hidden text helper. Its code is hidden from a reader and is not rebuilt: A gives
    /// the text back unchanged, which is all its callers need to run.
    /// </summary>
    public class Method_CompiledCode
    {
        public string A(int mode, string text) => text;
    }

    /// <summary>
    /// The program's hidden layout hook of the tree items. Its code is hidden from a reader and is not
    /// rebuilt: its callers run without it, so Q does nothing.
    /// </summary>
    public class Method_Control
    {
        public void Q(UIElement element, bool afterLayout) { }
    }
}
