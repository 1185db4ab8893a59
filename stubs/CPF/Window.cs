// Stand-in for the CPF UI framework (no registry serves it): windows, message boxes and the application.
// A window shown is printed by the loop (UiSession) and becomes its front-most window until it closes.
using CPF.Drawing;
using CPF.Platform;
using CPF.UnitlyForm;

namespace CPF.Controls
{
    public enum WindowStartupLocation { Manual, CenterScreen, CenterParent }
    public enum WindowLocate { Manual, CenterScreen, CenterOwner }
    public enum WindowStartPosition { Manual, CenterScreen, CenterParent }
    public enum WindowResizeType { None, CanResize, CanMinimize }

    public partial class ClosingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public partial class Window : Control
    {
        TaskCompletionSource<object> dialog;
        bool closed;
        internal string ClickedButtonText;

        public string Title { get => GetValue<string>(); set => SetValue(value); }
        public Image Icon { get => GetValue<Image>(); set => SetValue(value); }
        public float Left { get => GetValue<float>(); set => SetValue(value); }
        public float Top { get => GetValue<float>(); set => SetValue(value); }
        public Size Size { get => new Size(Width, Height); set { Width = value.Width; Height = value.Height; } }
        public bool Topmost { get => GetValue<bool>(); set => SetValue(value); }
        [PropertyMetadata(true)] public bool ShowInTaskbar { get => GetValue<bool>(); set => SetValue(value); }
        [PropertyMetadata(true)] public bool CanResize { get => GetValue<bool>(); set => SetValue(value); }
        [PropertyMetadata(true)] public bool MinimizeButtonVisible { get => GetValue<bool>(); set => SetValue(value); }
        [PropertyMetadata(true)] public bool MaximizeButtonVisible { get => GetValue<bool>(); set => SetValue(value); }
        public bool HideMaximizeBox { get => GetValue<bool>(); set => SetValue(value); }
        public bool HideMinimizeBox { get => GetValue<bool>(); set => SetValue(value); }
        public bool HideMenuBox { get => GetValue<bool>(); set => SetValue(value); }
        public WindowStartupLocation StartupLocation { get => GetValue<WindowStartupLocation>(); set => SetValue(value); }
        public WindowLocate Locate { get => GetValue<WindowLocate>(); set => SetValue(value); }
        public WindowStartPosition StartPosition { get => GetValue<WindowStartPosition>(); set => SetValue(value); }
        [PropertyMetadata(WindowResizeType.CanResize)] public WindowResizeType WindowResizeType { get => GetValue<WindowResizeType>(); set => SetValue(value); }
        /// <summary>True while a modal dialog of this window is open.</summary>
        public bool Blocked { get => GetValue<bool>(); set => SetValue(value); }
        public bool DialogResult { get => GetValue<bool>(); set => SetValue(value); }
        public Window Owner { get; private set; }
        /// <summary>The caption's close button (a template part).</summary>
        public Button CloseButton { get; } = new Button { Name = "CloseButton", IsTemplatePart = true, Visibility = Visibility.Collapsed };
        public bool IsClosed => closed;

        public UIEvent<ClosingEventArgs> Closing { get => Ev<ClosingEventArgs>(); set { } }
        public UIEvent<EventArgs> Closed { get => Ev<EventArgs>(); set { } }

        public Window()
        {
            AttachChild(CloseButton);
            CloseButton.Click += (s, e) => Close(null);
        }

        internal override IEnumerable<UIElement> LogicalChildren() => base.LogicalChildren().Prepend(CloseButton);

        public static Window GetWindow(UIElement element)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e is Window w) return w;
            return null;
        }

        public void Show() => Show(null);

        public void Show(Window owner)
        {
            Owner ??= owner;
            closed = false;
            Attach();
            UiSession.Current.Open(this);
        }

        public Task<object> ShowDialog(Window owner)
        {
            dialog = new TaskCompletionSource<object>();
            if (owner != null) owner.Blocked = true;
            Show(owner);
            return dialog.Task;
        }

        /// <summary>Shows the window with buttons of these captions (those it lacks are added) and completes
        /// with the caption of the button clicked to close it, or null when it closes otherwise.</summary>
        public async Task<string> ShowDialog(Window owner, params string[] buttons)
        {
            Attach();
            var shown = new HashSet<string>(UiSession.Visible(this).OfType<Button>().Select(e => e.ShownText()));
            foreach (var caption in buttons.Where(b => !shown.Contains(b)))
            {
                var b = new Button { Content = caption };
                b.Click += (s, e) => Close();
                Children.Add(b);
            }
            var result = await ShowDialog(owner);
            return result as string;
        }

        /// <summary>Closes with the caption of the button last clicked in the window (a dialog's result).</summary>
        public void Close() => Close(ClickedButtonText);

        public void Close(object result)
        {
            if (closed) return;
            var e = new ClosingEventArgs();
            OnClosing(e);
            if (e.Cancel) return;
            closed = true;
            if (Owner != null) Owner.Blocked = false;
            UiSession.Close(this);
            RaiseEvent(nameof(Closed), EventArgs.Empty);
            dialog?.TrySetResult(result);
        }

        protected virtual void OnClosing(ClosingEventArgs e) => RaiseEvent(nameof(Closing), e);

        public void Activate() => (OpenIn ?? UiSession.Current).Open(this);
    }

    /// <summary>A message box: a window with the text and its buttons; Show completes with the clicked caption.</summary>
    public partial class MessageBox : Window
    {
        public static MessageBox Shared { get; } = new MessageBox();

        static Task<string> Open(UIElement owner, string text, string caption, params string[] buttons)
        {
            var box = new MessageBox { Title = caption ?? "" };
            box.Children.Add(new TextBlock { Name = "Message", Text = text });
            return box.ShowDialog(owner as Window ?? GetWindow(owner), buttons.Length == 0 ? new[] { "确定" } : buttons);
        }

        public static Task<string> Show(string text) => Open(null, text, "");
        public static Task<string> Show(string text, string caption) => Open(null, text, caption);
        /// <summary>Opens the box; it does not wait (the loop is what closes it).</summary>
        public static void ShowSync(string text) => Open(null, text, "");

        public Task<string> Show(UIElement owner, string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None) =>
            Open(owner, text, caption, buttons switch
            {
                MessageBoxButtons.OKCancel => new[] { "确定", "取消" },
                MessageBoxButtons.YesNo => new[] { "是", "否" },
                MessageBoxButtons.YesNoCancel => new[] { "是", "否", "取消" },
                _ => new[] { "确定" }
            });
    }
}

namespace CPF.Dialogs
{
    public partial class MessageBox
    {
        public static CPF.Controls.MessageBox Shared => CPF.Controls.MessageBox.Shared;
    }

    /// <summary>File dialogs: the loop asks for the path (a window with a text box "path" and 确定/取消).</summary>
    public partial class CommonDialog
    {
        public static async Task<string[]> ShowOpenFileDialog(CPF.Controls.Window owner, string title)
        {
            var w = new CPF.Controls.Window { Title = title };
            var box = new CPF.Controls.TextBox { Name = "path" };
            w.Children.Add(box);
            var r = await w.ShowDialog(owner, "确定", "取消");
            return r == "确定" && box.Text.Length > 0 ? new[] { box.Text } : null;
        }
    }
}

namespace CPF.UnitlyForm
{
    public enum MessageBoxButtons { OK, OKCancel, YesNo, YesNoCancel }
    public enum MessageBoxIcon { None, Info, Warning, Error, Question, Success }
}

namespace CPF
{
    /// <summary>Runs actions on the UI: at once, under the UI lock.</summary>
    public static partial class CpfApp
    {
        public static void RunForUI(Action<object> action, object state)
        {
            lock (UiSession.Lock) action(state);
        }
    }

    public partial class Language
    {
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        /// <summary>The text of a key; the key itself when it has none.</summary>
        public string this[string key] { get => texts.TryGetValue(key, out var t) ? t : key; set => texts[key] = value; }
    }

    public partial class CPFApplication
    {
        public static CPFApplication Current { get; } = new CPFApplication();
        /// <summary>The first window opened by Application.Run, else the front-most open window.</summary>
        public static CPF.Controls.Window MainWindow { get => main ?? UiSession.Current.Windows.LastOrDefault(); set => main = value; }
        static CPF.Controls.Window main;
        public Language Language { get; } = new Language();
        public Dictionary<string, object> Resources { get; } = new Dictionary<string, object>();
    }
}

namespace CPF.Platform
{
    public enum OperatingSystemType { Windows, Linux, OSX }

    public abstract partial class RuntimePlatform { }
    public abstract partial class DrawingFactory { }

    public static partial class Application
    {
        /// <summary>Nothing to set up: the stand-in draws nothing.</summary>
        public static void Initialize(params (OperatingSystemType os, RuntimePlatform platform, DrawingFactory factory)[] platforms) { }

        /// <summary>The event loop: shows the window, then runs the commands read from standard input
        /// (see UiSession) until the input ends or no window is open.</summary>
        public static void Run(CPF.Controls.Window window)
        {
            var session = UiSession.Current;
            session.Echo = Console.Out;
            CPFApplication.MainWindow = window;
            window.Show();
            session.TakeOutput();
            string line;
            while (session.Windows.Count > 0 && (line = Console.ReadLine()) != null)
                session.Execute(line);
        }
    }
}

namespace CPF.Windows
{
    public partial class WindowsPlatform : CPF.Platform.RuntimePlatform { }
}
