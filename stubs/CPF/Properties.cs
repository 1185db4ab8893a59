// Stand-in for the CPF UI framework (no registry serves it): the look-and-layout properties every element
// keeps (nothing is laid out or drawn), the enums they take, and the fluent setters callers use beside them
// (label.Size(0.9f), canvas.Background(0xFF1E84F6), ...).
using CPF.Controls;
using CPF.Drawing;

namespace CPF
{
    public enum Orientation { Horizontal, Vertical }
    public enum HorizontalAlignment { Stretch, Left, Center, Right }
    public enum VerticalAlignment { Stretch, Top, Center, Bottom }
    public enum TextAlignment { Left, Center, Right, Justify }
    public enum Direction { Left, Top, Right, Bottom, Outer }
    public enum AppCursorType { Arrow, Hand, Ibeam, Wait, Cross, SizeAll }

    public partial class WindowCursor
    {
        public WindowCursor(AppCursorType type) { Type = type; }
        public AppCursorType Type { get; }
    }

    public partial class UIElement
    {
        public FloatField Width { get => GetValue<FloatField>(); set => SetValue(value); }
        public FloatField Height { get => GetValue<FloatField>(); set => SetValue(value); }
        public FloatField MinWidth { get => GetValue<FloatField>(); set => SetValue(value); }
        public FloatField MinHeight { get => GetValue<FloatField>(); set => SetValue(value); }
        public FloatField MaxWidth { get => GetValue<FloatField>(); set => SetValue(value); }
        public FloatField MaxHeight { get => GetValue<FloatField>(); set => SetValue(value); }
        /// <summary>Position and size in the parent: sets the margin's left/top, Width and Height.</summary>
        public Rectangle Bounds
        {
            get => new Rectangle(Margin.Left, Margin.Top, Width, Height);
            set { Margin = new Thickness(value.X, value.Y, Margin.Right, Margin.Bottom); Width = value.Width; Height = value.Height; }
        }
        /// <summary>
        /// ActualSize here is only the Width and Height values that were set, with 0 for a percent
        /// share, because nothing is laid out; in CPF it is the size the element received from
        /// layout.
        /// </summary>
        public Size ActualSize => new Size(Width.IsPercent ? 0 : Width, Height.IsPercent ? 0 : Height);
        public Thickness Margin { get => GetValue<Thickness>(); set => SetValue(value); }
        public Thickness Padding { get => GetValue<Thickness>(); set => SetValue(value); }
        public HorizontalAlignment HorizontalAlignment { get => GetValue<HorizontalAlignment>(); set => SetValue(value); }
        public VerticalAlignment VerticalAlignment { get => GetValue<VerticalAlignment>(); set => SetValue(value); }
        public Direction? DockAlign { get => GetValue<Direction?>(); set => SetValue(value); }
        public bool ClipToBounds { get => GetValue<bool>(); set => SetValue(value); }
        public bool AllowDrop { get => GetValue<bool>(); set => SetValue(value); }
        public Brush Background { get => GetValue<Brush>(); set => SetValue(value); }
        public Brush Foreground { get => GetValue<Brush>(); set => SetValue(value); }
        [PropertyMetadata(12f)] public float FontSize { get => GetValue<float>(); set => SetValue(value); }
        public CPF.Text.FontWeight FontWeight { get => GetValue<CPF.Text.FontWeight>(); set => SetValue(value); }
        [PropertyMetadata(1d)] public double Opacity { get => GetValue<double>(); set => SetValue(value); }
        public WindowCursor Cursor { get => GetValue<WindowCursor>(); set => SetValue(value); }
        public object ToolTip { get => GetValue<object>(); set => SetValue(value); }
        public ControlTemplate ControlTemplate { get => GetValue<ControlTemplate>(); set => SetValue(value); }
        public ContextMenu ContextMenu { get => GetValue<ContextMenu>(); set => SetValue(value); }
        public Transitions Transitions { get => GetValue<Transitions>(); set => SetValue(value); }
        /// <summary>No native window: always 0.</summary>
        public int Hwnd => 0;
        /// <summary>The shown tree this element is in (null when not shown).</summary>
        public VisualTree VisualTree => live ? new VisualTree() : null;
    }

    /// <summary>Messages to a native window: there is none, so nothing happens.</summary>
    public partial class VisualTree
    {
        public long SendMessage(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam) => 0;
    }

    public enum EasingType { In, Out, InOut }

    public partial class CubicEase
    {
        public EasingType Type { get; set; }
    }

    /// <summary>An animation of a number property (kept, not played).</summary>
    public partial class DoubleTransition
    {
        public string Property { get; set; }
        public TimeSpan Duration { get; set; }
        public CubicEase Ease { get; set; }
    }

    public partial class Transitions : List<DoubleTransition> { }

    /// <summary>Fluent setters beside the properties of the same names.</summary>
    public static partial class ElementExtensions
    {
        public static T Assign<T>(this T element, out T variable) { variable = element; return element; }
        public static void Size(this UIElement e, Size size) { e.Width = size.Width; e.Height = size.Height; }
        /// <summary>A share of the parent's width (0.9f is 90%).</summary>
        public static void Size(this UIElement e, float share) => e.Width = new FloatField(share, true);
        public static void Background(this UIElement e, Brush brush) => e.Background = brush;
        public static void Background(this UIElement e, uint argb) => e.Background = argb;
        public static void Foreground(this UIElement e, Brush brush) => e.Foreground = brush;
        public static void ForeColor(this UIElement e, string color) => e.Foreground = color;
        public static void CornerRadius(this UIElement e, CornerRadius radius) => e.SetValue(radius, nameof(CornerRadius));
        public static void Location(this UIElement e, Point p) => e.Margin = new Thickness(p.X, p.Y, e.Margin.Right, e.Margin.Bottom);
        public static void Orientation(this StackPanel e, Orientation o) => e.Orientation = o;
        public static void VerticalAlignment(this UIElement e, VerticalAlignment a) => e.VerticalAlignment = a;
        public static void FontSize(this UIElement e, float size) => e.FontSize = size;
        public static void Append(this UIElement e, UIElement child) => e.Children.Add(child);
    }
}

namespace CPF.Text
{
    public enum FontWeight { Normal, Bold }
}
