// Stand-in for the CPF UI framework (no registry serves it): sizes, colours, brushes and bitmaps. Nothing is
// drawn; values are kept as given. Bitmaps are decoded by SkiaSharp (the CPF.Skia parse factory).
using System.Globalization;
using SkiaSharp;

namespace CPF
{
    /// <summary>A length: a number, or a percentage written as "100%".</summary>
    public partial struct FloatField
    {
        public FloatField(float value, bool percent = false) { Value = value; IsPercent = percent; }
        public float Value { get; }
        public bool IsPercent { get; }
        public static implicit operator FloatField(float v) => new FloatField(v);
        public static implicit operator FloatField(double v) => new FloatField((float)v);
        public static implicit operator FloatField(string s) => s != null && s.Trim().EndsWith('%')
            ? new FloatField(float.Parse(s.Trim().TrimEnd('%'), CultureInfo.InvariantCulture) / 100, true)
            : new FloatField(float.Parse(s ?? "0", CultureInfo.InvariantCulture));
        public static implicit operator float(FloatField f) => f.Value;
        public override string ToString() => IsPercent ? (Value * 100).ToString(CultureInfo.InvariantCulture) + "%" : Value.ToString(CultureInfo.InvariantCulture);
    }

    public partial struct Point
    {
        public Point(double x, double y) { X = (float)x; Y = (float)y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public partial struct Size
    {
        public Size(double width, double height) { Width = (float)width; Height = (float)height; }
        public float Width { get; set; }
        public float Height { get; set; }
        public static bool operator ==(Size a, Size b) => a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(Size a, Size b) => !(a == b);
        public override bool Equals(object o) => o is Size s && s == this;
        public override int GetHashCode() => HashCode.Combine(Width, Height);
    }

    public partial struct Rect
    {
        public Rect(double x, double y, double width, double height) { X = (float)x; Y = (float)y; Width = (float)width; Height = (float)height; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public Size Size => new Size(Width, Height);
    }

    public partial struct CornerRadius
    {
        public CornerRadius(double all) { TopLeft = TopRight = BottomRight = BottomLeft = (float)all; }
        public float TopLeft { get; set; }
        public float TopRight { get; set; }
        public float BottomRight { get; set; }
        public float BottomLeft { get; set; }
    }

    public partial struct Thickness
    {
        public Thickness(double all) : this(all, all, all, all) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = (float)left; Top = (float)top; Right = (float)right; Bottom = (float)bottom;
        }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
        /// <summary>Left and Right together.</summary>
        public float Horizontal { get => Left; set => Left = Right = value; }
        /// <summary>Top and Bottom together.</summary>
        public float Vertical { get => Top; set => Top = Bottom = value; }
        public static Thickness One => new Thickness(1);
        public Thickness SetTop(double top) => new Thickness(Left, top, Right, Bottom);
        public static Thickness operator +(Thickness a, Thickness b) => new Thickness(a.Left + b.Left, a.Top + b.Top, a.Right + b.Right, a.Bottom + b.Bottom);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public static partial class ThicknessExtensions
    {
        /// <summary>Thickness.Top(d), Thickness.Left(d)... beside the Top, Left... properties.</summary>
        extension(Thickness)
        {
            public static Thickness Top(double d) => new Thickness(0, d, 0, 0);
            public static Thickness Left(double d) => new Thickness(d, 0, 0, 0);
            public static Thickness Right(double d) => new Thickness(0, 0, d, 0);
            public static Thickness Bottom(double d) => new Thickness(0, 0, 0, d);
        }
    }
}

namespace CPF.Drawing
{
    public partial struct Color
    {
        public Color(byte r, byte g, byte b, byte a = 255) { R = r; G = g; B = b; A = a; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
        public static Color Empty => default;
        public static Color White => Colors.White;
        public static Color Black => Colors.Black;

        /// <summary>From 0xAARRGGBB.</summary>
        public static Color FromUInt32(uint argb) => new Color((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));

        /// <summary>"#rgb", "#rrggbb", "#aarrggbb" or a name of Colors.</summary>
        public static Color Parse(string s)
        {
            s = s.Trim();
            if (!s.StartsWith('#'))
                return (Color)(typeof(Colors).GetProperty(s, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase)?.GetValue(null)
                    ?? throw new FormatException("colour " + s));
            var h = s.Substring(1);
            if (h.Length == 3) h = string.Concat(h.Select(c => new string(c, 2)));
            var v = uint.Parse(h, NumberStyles.HexNumber);
            return FromUInt32(h.Length == 6 ? 0xFF000000 | v : v);
        }

        public static implicit operator Color(string s) => Parse(s);
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public static partial class Colors
    {
        public static Color Transparent => new Color(255, 255, 255, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color Red => new Color(255, 0, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color Gray => new Color(128, 128, 128);
        public static Color LightGray => new Color(211, 211, 211);
        public static Color GhostWhite => new Color(248, 248, 255);
        public static Color DodgerBlue => new Color(30, 144, 255);
        public static Color Pink => new Color(255, 192, 203);
        public static Color DarkSlateGray => new Color(47, 79, 79);
    }

    public abstract partial class Brush
    {
        public static implicit operator Brush(Color c) => new SolidColorBrush(c);
        public static implicit operator Brush(string s) => new SolidColorBrush(s);
        public static implicit operator Brush(uint argb) => new SolidColorBrush(Color.FromUInt32(argb));
    }

    public partial class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public SolidColorBrush(string color) : this(Color.Parse(color)) { }
        public Color Color { get; set; }
        public override string ToString() => Color.ToString();
    }

    public static partial class Brushes
    {
        public static SolidColorBrush White => new SolidColorBrush(Colors.White);
        public static SolidColorBrush Black => new SolidColorBrush(Colors.Black);
        public static SolidColorBrush Blue => new SolidColorBrush(Colors.Blue);
        public static SolidColorBrush GhostWhite => new SolidColorBrush(Colors.GhostWhite);
        public static SolidColorBrush DarkSlateGray => new SolidColorBrush(Colors.DarkSlateGray);
        public static SolidColorBrush Transparent => new SolidColorBrush(Colors.Transparent);
    }

    public partial class Pen
    {
        public Brush Brush { get; set; }
        public float Thickness { get; set; }
    }

    public partial struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = (float)x; Y = (float)y; Width = (float)width; Height = (float)height; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public abstract partial class Image
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }
    }

    /// <summary>A picture: from a resource address (kept, not loaded) or from encoded bytes (decoded by SkiaSharp).</summary>
    public partial class Bitmap : Image, IDisposable
    {
        public Bitmap(string uri) { Uri = uri; }
        public Bitmap(int width, int height) { Width = width; Height = height; }
        public Bitmap(Stream stream)
        {
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            Data = ms.ToArray();
            using var bmp = SKBitmap.Decode(Data) ?? throw new ArgumentException("not a picture");
            Width = bmp.Width; Height = bmp.Height;
        }
        public string Uri { get; }
        /// <summary>The encoded picture.</summary>
        public byte[] Data { get; }
        /// <summary>
        /// Dispose releases nothing in this stub, which keeps only the encoded bytes and the size;
        /// CPF's bitmap holds a platform image that disposing frees.
        /// </summary>
        public void Dispose() { }
    }

    public partial class RenderTargetBitmap : Bitmap
    {
        public RenderTargetBitmap(int width, int height) : base(width, height) { }
        public double DpiX { get; set; } = 96;
        public double DpiY { get; set; } = 96;
        /// <summary>Writes a blank picture of the bitmap's size (nothing is rendered).</summary>
        public void SavePng(string path)
        {
            using var bmp = new SKBitmap(Math.Max(1, Width), Math.Max(1, Height));
            using var data = bmp.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(path, data.ToArray());
        }
    }

    public partial interface IBitmapParseFactory
    {
        object Deserialize(Stream stream);
    }

    /// <summary>Services by type.</summary>
    public partial class IoC
    {
        public static IoC Default { get; } = new IoC();
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        public bool TryAdd<T>(T service) { lock (services) return services.TryAdd(typeof(T), service); }
        public T Resolve<T>() { lock (services) return services.TryGetValue(typeof(T), out var s) ? (T)s : default; }
    }
}

namespace CPF.Skia
{
    public partial class SkiaParseFactory : CPF.Drawing.IBitmapParseFactory
    {
        public object Deserialize(Stream stream) => new CPF.Drawing.Bitmap(stream);
    }

    public partial class SkiaDrawingFactory : CPF.Platform.DrawingFactory
    {
    }
}
