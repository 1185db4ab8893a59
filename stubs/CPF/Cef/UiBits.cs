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

// Namespaces that the browser files import; a namespace is seen from another assembly only by its types.
namespace CPF.Design { class NamespacePlaceholder { } }

namespace CPF.Utilities { class NamespacePlaceholder { } }

namespace CPF.Shapes { class NamespacePlaceholder { } }
