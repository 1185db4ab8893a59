// Stand-in for the CPF UI framework (no registry serves it): the event loop and the way tests drive windows.
//
// UiSession holds the open windows (and open popups), front-most last, and runs one command line at a time
// against the front-most one, under UiSession.Lock (the one UI lock: Update(action) and CpfApp.RunForUI take it):
//   show                   prints the window: its title, then each visible element (type, #Name, "text",
//                          [x]/[ ] for checks, value=, selected=, (disabled)), indented
//   click <target>         a left click: checks, selects a list/tree/tab/combo-box item (or a grid row),
//                          then raises MouseDown, MouseUp (bubbling) and Click
//   menu <target> <item>   opens the target's context menu (its own or its nearest ancestor's; a grid's row
//                          menu) and clicks the item with that header
//   type <target> <text>   sets a text box's text, a number box's value, a date/time, or selects the
//                          combo-box item with that text
//   close                  closes the front-most window (a dialog then completes with null)
// <target> is an element's Name or its shown text (a grid or list row's text too); put it in "quotes" when it
// has spaces. Whatever a window shows when it appears (a window opening, a message box and its text) is printed.
//
// Application.Run(window) reads the commands from standard input and prints to standard output. Tests call
// the same commands without a console:
//   using var ui = UiSession.Begin();          // a desktop of its own for this test (its flow, AsyncLocal)
//   new MainWindow().Show();  ui.TakeOutput();  // what was printed so far
//   string text = ui.Execute("click 创建任务"); // runs one command, returns what it printed
// UiSession.Run(line) does the same on the current session.
using System.Collections;
using System.Text;
using CPF.Controls;
using CPF.Input;

namespace CPF
{
    public sealed partial class UiSession : IDisposable
    {
        /// <summary>The one UI lock, held while a command runs.</summary>
        public static readonly object Lock = new object();
        static readonly AsyncLocal<UiSession> current = new AsyncLocal<UiSession>();
        public static UiSession Default { get; } = new UiSession();
        /// <summary>The session of this flow (see Begin), else the default one.</summary>
        public static UiSession Current => current.Value ?? Default;

        readonly List<UIElement> layers = new List<UIElement>();
        readonly StringBuilder output = new StringBuilder();
        UiSession previous;

        /// <summary>Where printed text also goes at once (standard output under Application.Run).</summary>
        public TextWriter Echo { get; set; }

        /// <summary>A new session, current for this flow (and the tasks it starts) until disposed.</summary>
        public static UiSession Begin()
        {
            var s = new UiSession { previous = current.Value };
            current.Value = s;
            return s;
        }

        public void Dispose()
        {
            if (current.Value == this) current.Value = previous;
        }

        public IReadOnlyList<Window> Windows { get { lock (layers) return layers.OfType<Window>().ToList(); } }
        public UIElement Front { get { lock (layers) return layers.LastOrDefault(); } }

        public static string Run(string line) => Current.Execute(line);

        internal void Open(UIElement layer)
        {
            lock (Lock)
            {
                layer.OpenIn = this;
                lock (layers) { layers.Remove(layer); layers.Add(layer); }
                Print(Render(layer));
            }
        }

        internal static void Close(UIElement layer)
        {
            var s = layer.OpenIn;
            if (s != null) lock (s.layers) s.layers.Remove(layer);
        }

        internal void Print(string text)
        {
            lock (output)
            {
                output.AppendLine(text);
                Echo?.WriteLine(text);
            }
        }

        /// <summary>What was printed since the last call (or command).</summary>
        public string TakeOutput()
        {
            lock (output)
            {
                var s = output.ToString();
                output.Clear();
                return s;
            }
        }

        /// <summary>Runs one command line against the front-most window; returns what it printed.</summary>
        public string Execute(string line)
        {
            lock (Lock)
            {
                var context = SynchronizationContext.Current;
                var flow = current.Value;
                SynchronizationContext.SetSynchronizationContext(new LoopContext(this));
                current.Value = this;
                try { Dispatch(line?.Trim() ?? ""); }
                catch (Exception e) { Print("error: " + e.GetBaseException().Message); }
                finally
                {
                    current.Value = flow;
                    SynchronizationContext.SetSynchronizationContext(context);
                }
                return TakeOutput();
            }
        }

        void Dispatch(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var front = Front;
            if (verb.Length == 0) return;
            if (front == null) { Print("no window is open"); return; }
            switch (verb)
            {
                case "show": Print(Render(front)); break;
                case "close":
                    if (front is Window w) w.Close(null);
                    else if (front is Popup p) p.Hide();
                    break;
                case "click": Click(Target(Unquote(rest))); break;
                case "menu":
                    {
                        var (target, item) = Split(rest);
                        Menu(Target(target), item);
                        break;
                    }
                case "type":
                    {
                        var (target, text) = Split(rest);
                        Type(Target(target), text);
                        break;
                    }
                default: Print("unknown command: " + verb + " (show, click, menu, type, close)"); break;
            }
        }

        static string Unquote(string s) => s.Length > 1 && s[0] == '"' && s[^1] == '"' ? s[1..^1] : s;

        static (string, string) Split(string s)
        {
            if (s.StartsWith('"'))
            {
                var end = s.IndexOf('"', 1);
                if (end > 0) return (s.Substring(1, end - 1), Unquote(s.Substring(end + 1).Trim()));
            }
            var i = s.IndexOf(' ');
            return i < 0 ? (s, "") : (s.Substring(0, i), Unquote(s.Substring(i + 1).Trim()));
        }

        /// <summary>An element (or a row of a list or grid) found by Name, else by shown text.</summary>
        (UIElement element, object row) Target(string name)
        {
            List<UIElement> list;
            lock (layers) list = Enumerable.Reverse(layers).ToList();
            foreach (var layer in list)
            {
                var all = Visible(layer).ToList();
                var hit = all.FirstOrDefault(e => e.Name == name) ?? all.FirstOrDefault(e => e.ShownText() == name);
                if (hit != null) return (hit, null);
                foreach (var e in all)
                    if (e.Rows is IEnumerable rows)
                        foreach (var r in rows)
                            if (e.RowText(r) == name || (e is DataGrid g && g.Columns.Any(c => DataGrid.Cell(r, c.Binding)?.ToString() == name)))
                                return (e, r);
                if (layer is Window) break;
            }
            throw new InvalidOperationException("no element \"" + name + "\" in the front-most window");
        }

        internal static IEnumerable<UIElement> Visible(UIElement root)
        {
            foreach (var c in root.VisibleChildren())
            {
                yield return c;
                foreach (var d in Visible(c)) yield return d;
            }
        }

        static bool Enabled(UIElement e)
        {
            for (; e != null; e = e.Parent)
                if (!e.IsEnabled) return false;
            return true;
        }

        void Click((UIElement element, object row) t)
        {
            var (e, row) = t;
            if (!Enabled(e)) { Print(e.GetType().Name + " is disabled"); return; }
            if (row != null) { e.SelectRow(row); return; }
            if (e is Button && Window.GetWindow(e) is Window w) w.ClickedButtonText = e.ShownText();
            e.OnLoopClick();
            var down = new MouseButtonEventArgs(MouseButton.Left) { OriginalSource = e };
            for (var x = e; x != null && !down.Handled; x = x.Parent) x.RaiseEvent(nameof(UIElement.MouseDown), down);
            var up = new MouseButtonEventArgs(MouseButton.Left) { OriginalSource = e };
            for (var x = e; x != null && !up.Handled; x = x.Parent) x.RaiseEvent(nameof(UIElement.MouseUp), up);
            e.RaiseEvent(nameof(UIElement.Click), new RoutedEventArgs(e));
        }

        void Menu((UIElement element, object row) t, string item)
        {
            var (e, row) = t;
            if (row != null) e.SelectRow(row);
            ContextMenu menu = null;
            for (var x = e; x != null && menu == null; x = x.Parent) menu = x.LoopContextMenu();
            if (menu == null) { Print("no context menu"); return; }
            var items = menu.Descendants().OfType<MenuItem>().ToList();
            var hit = items.FirstOrDefault(m => m.Name == item) ?? items.FirstOrDefault(m => m.ShownText() == item);
            if (hit == null) { Print("menu: " + string.Join(", ", items.Select(m => m.ShownText()))); return; }
            if (!hit.IsEnabled) { Print(item + " is disabled"); return; }
            hit.RaiseEvent(nameof(UIElement.Click), new RoutedEventArgs(hit));
        }

        void Type((UIElement element, object row) t, string text)
        {
            var (e, _) = t;
            if (!Enabled(e)) { Print(e.GetType().Name + " is disabled"); return; }
            switch (e)
            {
                case TextBox box: box.Text = text; break;
                case NumericUpDown n: n.Value = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture); break;
                case DatePicker d: d.SelectedDate = DateTime.Parse(text); break;
                case TimePicker p: p.TimeSpan = TimeSpan.Parse(text); break;
                case ComboBox c:
                    {
                        var entries = c.Entries();
                        var i = entries.Cast<object>().ToList().FindIndex(x => c.EntryText(x) == text);
                        if (i >= 0) c.SelectedIndex = i;
                        else if (c.IsEditable) c.Text = text;
                        else Print("no item \"" + text + "\" in " + (c.Name ?? "ComboBox"));
                        break;
                    }
                default: Print("cannot type into " + e.GetType().Name); break;
            }
        }

        /// <summary>The window (or popup) as a user sees it.</summary>
        static string Render(UIElement layer)
        {
            var sb = new StringBuilder();
            var title = layer is Window w ? w.Title : null;
            sb.Append(layer is Window ? "Window " : "Popup ").Append(layer.GetType().Name);
            if (!string.IsNullOrEmpty(title)) sb.Append(" \"").Append(title).Append('"');
            sb.AppendLine();
            Render(layer, 1, sb);
            return sb.ToString().TrimEnd();
        }

        static void Render(UIElement parent, int depth, StringBuilder sb)
        {
            foreach (var e in parent.VisibleChildren())
            {
                sb.Append(' ', depth * 2).Append(e.GetType().Name);
                if (!string.IsNullOrEmpty(e.Name)) sb.Append(" #").Append(e.Name);
                var text = e.ShownText();
                if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text).Append('"');
                sb.Append(e.Extra());
                if (!e.IsEnabled) sb.Append(" (disabled)");
                sb.AppendLine();
                if (e.Rows is IEnumerable rows)
                    foreach (var r in rows)
                        sb.Append(' ', depth * 2 + 2).Append("- ").Append(e.RowText(r)).Append(e.RowSelected(r) ? " (selected)" : "").AppendLine();
                Render(e, depth + 1, sb);
            }
        }
    }

    /// <summary>Runs continuations of the handlers at once where they complete; a handler's exception is printed.</summary>
    sealed partial class LoopContext : SynchronizationContext
    {
        readonly UiSession session;
        public LoopContext(UiSession session) { this.session = session; }
        public override void Post(SendOrPostCallback d, object state) => Send(d, state);
        public override void Send(SendOrPostCallback d, object state)
        {
            try { d(state); }
            catch (Exception e) { session.Print("error: " + e.GetBaseException().Message); }
        }
        public override SynchronizationContext CreateCopy() => this;
    }

    public partial class UIElement
    {
        /// <summary>The session whose open layers (windows, popups) hold this element.</summary>
        internal UiSession OpenIn;

        /// <summary>The text a user sees on the element (null when none).</summary>
        internal virtual string ShownText()
        {
            var m = GetType().GetMethod(nameof(ToString), Type.EmptyTypes);
            return m.DeclaringType.Assembly != typeof(UIElement).Assembly && m.DeclaringType != typeof(object) ? ToString() : null;
        }
        internal virtual string Extra() => "";
        internal virtual void OnLoopClick() { }
        /// <summary>Children a user sees: visible ones; popups and template parts are not in the window.</summary>
        internal virtual IEnumerable<UIElement> VisibleChildren() =>
            LogicalChildren().Where(c => c.Visibility == Visibility.Visible && !c.IsTemplatePart && c is not Popup && c is not CPF.Controls.ContextMenu);
        internal virtual IEnumerable Rows => null;
        internal virtual string RowText(object row) => row?.ToString();
        internal virtual void SelectRow(object row) { }
        internal virtual bool RowSelected(object row) => false;
        internal virtual ContextMenu LoopContextMenu() => ContextMenu;
    }
}
