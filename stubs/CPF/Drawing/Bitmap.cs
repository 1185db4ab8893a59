// Stand-in for CPF's drawing types (no registry serves CPF): Image, Bitmap, the IoC registry and
// CPF.Skia's bitmap parse factory, written from the calls in WebClass.cs. Decoding is handed on to
// SkiaSharp.
using SkiaSharp;

namespace CPF.Drawing
{
    public partial class Image
    {
    }

    /// <summary>A decoded picture.</summary>
    public partial class Bitmap : Image
    {
        internal readonly SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap) { this.bitmap = bitmap; }
    }

    /// <summary>Turns encoded picture bytes into a Bitmap (null when they are no picture).</summary>
    public interface IBitmapParseFactory
    {
        object Deserialize(Stream stream);
    }

    /// <summary>One service object per type.</summary>
    public partial class IoC
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static IoC Default { get; } = new IoC();

        public bool TryAdd<T>(T service)
        {
            lock (services) return services.TryAdd(typeof(T), service);
        }

        public T Resolve<T>()
        {
            lock (services) return services.TryGetValue(typeof(T), out var s) ? (T)s : default;
        }
    }
}

namespace CPF.Skia
{
    public partial class SkiaParseFactory : CPF.Drawing.IBitmapParseFactory
    {
        public object Deserialize(Stream stream) => SKBitmap.Decode(stream) is SKBitmap b ? new CPF.Drawing.Bitmap(b) : null;
    }
}
