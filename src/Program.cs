/*
 * Starts the app: registers code-page encodings, sets up CPF with the Windows platform and Skia
 * drawing, and lets CEF handle its own subprocess launches. It then initialises CEF with an
 * on-disk cache and persistent session cookies, runs the login window bound to one MainModel, and
 * shuts CEF down when the window loop returns.
 */
using CPF.Cef;
using CPF.Platform;
using CPF.Windows;
using System;
using System.IO;

namespace LRCJQ
{
    internal partial class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            Application.Initialize(
                (OperatingSystemType.Windows, new WindowsPlatform(), new CPF.Skia.SkiaDrawingFactory()));
            var mainArgs = new CpfCefMainArgs(args);
            var app = new CpfCefApp();

            // ExecuteProcess returns -1 only in the main browser process; CEF child processes
            // finish their work and exit here.
            if (CefRuntime.ExecuteProcess(mainArgs, app, IntPtr.Zero) != -1)
                return;

            var cachePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CPF",
                "WebViewCache");
            CefRuntime.Initialize(mainArgs, new CefSettings() { CachePath = cachePath, PersistSessionCookies = true }, app,
                IntPtr.Zero);
            MainModel mainViewModel = new MainModel();
            Application.Run(new LoginWindow()
            {
                DataContext = mainViewModel,
                CommandContext = mainViewModel
            });
            CefRuntime.Shutdown();
        }
    }
}
