// Stand-in for the CPF UI framework: the few element members and namespaces that the browser files
// use, kept here until the UI stand-in serves them (then this file goes).
namespace CPF
{
    public partial class UIElement
    {
        /// <summary>Object whose [JSFunction] methods a WebBrowser offers to page script.</summary>
        public object CommandContext { get; set; }
    }
}

namespace CPF.Design { }

namespace CPF.Utilities { }
