// Stand-in for the CPF UI framework (no registry serves it): namespaces the program imports without using a
// type from them; each needs one type to exist.
namespace CPF.Designer { public static partial class DesignerInfo { } }
namespace CPF.Styling { public partial class Style { } }
namespace CPF.Mvvm { public partial class ViewModelBase : CpfObject { } }
namespace CPF.Animation { public partial class Storyboard { } }
namespace CPF.Compiler { public static partial class CompilerInfo { } }
namespace CPF.Utilities { public static partial class UtilityInfo { } }
