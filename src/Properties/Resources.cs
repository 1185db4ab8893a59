namespace LRCJQ.Properties;

/// <summary>The program's built-in resources.</summary>
internal static class Resources
{
    /// <summary>The page script of the run panel (Resources/web.js), UTF-8.</summary>
    internal static byte[] web
    {
        get
        {
            using var stream = typeof(Resources).Assembly.GetManifestResourceStream("web");
            using var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return bytes.ToArray();
        }
    }
}
