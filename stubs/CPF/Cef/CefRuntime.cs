// Stand-in for CPF.Cef (CEF, which no registry serves): the runtime, written from the calls in
// Program.cs. The work is handed on to Debian's Chromium (/usr/bin/chromium) through PuppeteerSharp:
// one headless browser per process, launched on first use, with CefSettings.CachePath as its
// user-data folder. There are no helper processes, so ExecuteProcess always returns -1.
using PuppeteerSharp;

namespace CPF.Cef
{
    public partial class CpfCefMainArgs
    {
        public CpfCefMainArgs(string[] args) { }
    }

    public partial class CpfCefApp
    {
    }

    public partial class CefSettings
    {
        public string CachePath { get; set; }
        public bool PersistSessionCookies { get; set; }
    }

    public static partial class CefRuntime
    {
        static CefSettings settings;
        static Task<IBrowser> browser;
        static readonly object gate = new object();

        // Chromium's processes end with the program, as CEF's helper processes do.
        static CefRuntime()
        {
            AppDomain.CurrentDomain.ProcessExit += (_, _) =>
            {
                try { if (browser?.IsCompletedSuccessfully == true) browser.Result.Process?.Kill(true); } catch { }
            };
        }

        public static int ExecuteProcess(CpfCefMainArgs args, CpfCefApp application, IntPtr windowsSandboxInfo) => -1;

        public static void Initialize(CpfCefMainArgs args, CefSettings settings, CpfCefApp application, IntPtr windowsSandboxInfo)
        {
            CefRuntime.settings = settings;
        }

        /// <summary>Closes the browser; a later page launches a new one.</summary>
        public static void Shutdown()
        {
            Task<IBrowser> b;
            lock (gate) { b = browser; browser = null; }
            if (b != null && !b.Result.CloseAsync().Wait(TimeSpan.FromSeconds(10)))
                b.Result.Process?.Kill(true);
        }

        internal static Task<IBrowser> Browser
        {
            get
            {
                lock (gate)
                    return browser ??= Puppeteer.LaunchAsync(new LaunchOptions
                    {
                        Headless = true,
                        ExecutablePath = "/usr/bin/chromium",
                        UserDataDir = settings?.CachePath,
                        Args = new[] { "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync" },
                    });
            }
        }
    }
}
