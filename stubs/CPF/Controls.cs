// Stand-in for the CPF UI framework (no registry serves it): the controls the program uses. They keep their
// content, items, selection and text; the loop (UiSession) clicks, types into and prints them.
// List-like controls keep their Items in Children, so both names reach one list.
using System.Collections;
using System.Data;
using System.Reflection;
using CPF.Drawing;
using CPF.Input;

namespace CPF.Controls
{
    public enum Dock { Left, Top, Right, Bottom }
    public enum HeaderPlacement { Top, Bottom, Left, Right }
    public enum TabPlacement { Top, Bottom, Left, Right }

    public partial class ControlTemplate { }

    public partial class Control : UIElement
    {
        /// <summary>Content: an element becomes a child; anything else is shown as text.</summary>
        public object Content
        {
            get => GetValue<object>();
            set
            {
                var old = GetValue<object>();
                if (ReferenceEquals(old, value)) return;
                DetachChild(old as UIElement);
                SetValue(value);
                AttachChild(value as UIElement);
            }
        }
        public Color BorderColor { get => GetValue<Color>(); set => SetValue(value); }
        public Thickness BorderThickness { get => GetValue<Thickness>(); set => SetValue(value); }
        public Thickness BorderPadding { get => GetValue<Thickness>(); set => SetValue(value); }

        internal override IEnumerable<UIElement> LogicalChildren() =>
            Content is UIElement c ? base.LogicalChildren().Append(c) : base.LogicalChildren();

        internal override string ShownText() => Content is UIElement || Content == null ? base.ShownText() : Content.ToString();
    }

    public partial class ContentControl : Control { }

    /// <summary>An element with one child.</summary>
    public partial class Decorator : Control
    {
        public UIElement Child
        {
            get => GetValue<UIElement>();
            set
            {
                var old = GetValue<UIElement>();
                if (ReferenceEquals(old, value)) return;
                DetachChild(old);
                SetValue(value);
                AttachChild(value);
            }
        }

        internal override IEnumerable<UIElement> LogicalChildren() =>
            Child != null ? base.LogicalChildren().Append(Child) : base.LogicalChildren();
    }

    public partial class Border : Decorator { }
    public partial class Scroller : Decorator { }

    public partial class Panel : UIElement { }
    public partial class Canvas : Panel { }
    public partial class WrapPanel : Panel { }
    public partial class StackPanel : Panel
    {
        public Orientation Orientation { get => GetValue<Orientation>(); set => SetValue(value); }
        public Color BorderColor { get => GetValue<Color>(); set => SetValue(value); }
        public Thickness BorderThickness { get => GetValue<Thickness>(); set => SetValue(value); }
    }

    public partial class DockPanel : Panel
    {
        public static readonly UIProperty DockProperty = new UIProperty("Dock");
        public static void SetDock(UIElement element, Dock dock) => element.SetValue(DockProperty, dock);
        public static Dock GetDock(UIElement element) => element.GetValue(DockProperty) is Dock d ? d : Dock.Left;
        [PropertyMetadata(true)] public bool LastChildFill { get => GetValue<bool>(); set => SetValue(value); }
    }

    public partial class TextBlock : UIElement
    {
        public string Text { get => GetValue<string>(); set => SetValue(value); }
        public TextAlignment TextAlignment { get => GetValue<TextAlignment>(); set => SetValue(value); }
        public Brush TextColor { get => GetValue<Brush>(); set => SetValue(value); }
        public bool SizeHeightAuto { get => GetValue<bool>(); set => SetValue(value); }
        public bool SizeWidthAuto { get => GetValue<bool>(); set => SetValue(value); }
        internal override string ShownText() => Text;
    }

    /// <summary>Text shown through its template part, a TextBlock named "_TextLabel".</summary>
    public partial class Label : Control
    {
        readonly TextBlock textLabel = new TextBlock { Name = "_TextLabel", IsTemplatePart = true };
        public Label() { AttachChild(textLabel); }
        public string Text { get => Content?.ToString(); set => Content = value; }
        protected override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnPropertyChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(Content)) textLabel.Text = newValue as string ?? (newValue is UIElement ? null : newValue?.ToString());
        }
        internal override IEnumerable<UIElement> LogicalChildren() => base.LogicalChildren().Prepend(textLabel);
    }

    public partial class TextBox : Control
    {
        public static readonly UIProperty TextProperty = new UIProperty(nameof(Text));
        public string Text { get => GetValue<string>() ?? ""; set => SetValue(value); }
        public UIEvent<EventArgs> TextChanged { get => Ev<EventArgs>(); set { } }
        public bool Multiline { get => GetValue<bool>(); set => SetValue(value); }
        public bool AcceptsReturn { get => GetValue<bool>(); set => SetValue(value); }
        public bool IsReadOnly { get => GetValue<bool>(); set => SetValue(value); }
        public float LineDistance { get => GetValue<float>(); set => SetValue(value); }
        public string PlaceholderText { get => GetValue<string>(); set => SetValue(value); }
        public Color SelectionBackgroundColor { get => GetValue<Color>(); set => SetValue(value); }
        public Pen Border { get => GetValue<Pen>(); set => SetValue(value); }
        public Action<Rect, Rect, bool> LayoutAction { get => GetValue<Action<Rect, Rect, bool>>(); set => SetValue(value); }
        /// <summary>The box's drop-down (an empty popup until one is set).</summary>
        public Popup CurrentPopup { get => GetValue<Popup>() ?? (CurrentPopup = new Popup { PlacementTarget = this }); set => SetValue(value); }

        protected override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnPropertyChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(Text)) RaiseEvent(nameof(TextChanged), EventArgs.Empty);
        }
        internal override string ShownText() => Text;
    }

    public partial class PasswordBox : TextBox { }

    public partial class Button : Control
    {
        public const string ClickEvent = nameof(Click);
        public string Text { get => Content?.ToString(); set => Content = value; }
        public string IconFont { get => GetValue<string>(); set => SetValue(value); }
        public Brush ForegroundIconFont { get => GetValue<Brush>(); set => SetValue(value); }
        public Color FontColor { get => GetValue<Color>(); set => SetValue(value); }
        public Color FontBackgroundColor { get => GetValue<Color>(); set => SetValue(value); }
        public string ParentType { get => GetValue<string>(); set => SetValue(value); }
        internal override string ShownText() => base.ShownText() ?? (ToolTip as string);
    }

    public partial class ToggleButton : Control
    {
        public bool? IsChecked { get => GetValue<bool?>(); set => SetValue(value); }
        public string Text { get => Content?.ToString(); set => Content = value; }
        public UIEvent<RoutedEventArgs> Checked { get => Ev<RoutedEventArgs>(); set { } }
        public UIEvent<RoutedEventArgs> Unchecked { get => Ev<RoutedEventArgs>(); set { } }
        protected override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnPropertyChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(IsChecked)) RaiseEvent(newValue is true ? nameof(Checked) : nameof(Unchecked), new RoutedEventArgs(this));
        }
        internal override void OnLoopClick() => IsChecked = IsChecked != true;
        internal override string Extra() => IsChecked == true ? " [x]" : " [ ]";
    }

    public partial class CheckBox : ToggleButton { }

    public partial class RadioButton : ToggleButton
    {
        public string GroupName { get => GetValue<string>(); set => SetValue(value); }
        /// <summary>Checking one unchecks the others of its group in the same window.</summary>
        protected override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnPropertyChanged(propertyName, oldValue, newValue);
            if (propertyName != nameof(IsChecked) || newValue is not true) return;
            UIElement root = this;
            while (root.Parent != null) root = root.Parent;
            foreach (var r in root.Descendants().OfType<RadioButton>())
                if (r != this && r.GroupName == GroupName && r.IsChecked == true) r.IsChecked = false;
        }
        internal override void OnLoopClick() => IsChecked = true;
    }

    /// <summary>Controls with items (kept in Children) and, for lists, an ItemsSource of plain objects.</summary>
    public partial class ItemsControl : Control
    {
        public IList Items
        {
            get => Children;
            set
            {
                var copy = value?.Cast<UIElement>().ToList() ?? new List<UIElement>();
                Children.Clear();
                foreach (var e in copy) Children.Add(e);
            }
        }
        public IEnumerable ItemsSource { get => GetValue<IEnumerable>(); set => SetValue(value); }
        public string DisplayMemberPath { get => GetValue<string>(); set => SetValue(value); }
        public string ValueMemberPath { get => GetValue<string>(); set => SetValue(value); }
        public UIEvent<EventArgs> SelectionChanged { get => Ev<EventArgs>(); set { } }

        /// <summary>The entries that can be selected: ItemsSource's objects, else the items.</summary>
        internal IList Entries() => ItemsSource != null ? ItemsSource.Cast<object>().ToList() : Children.Cast<object>().ToList();

        internal string EntryText(object entry)
        {
            if (entry is UIElement e) return e.ShownText();
            var path = DisplayMemberPath;
            if (!string.IsNullOrEmpty(path) && entry is DataRowView row)
                return row.Row.Table.Columns.Contains(path) ? row[path]?.ToString() : null;
            if (!string.IsNullOrEmpty(path))
            {
                var p = entry?.GetType().GetProperties().FirstOrDefault(x => string.Equals(x.Name, path, StringComparison.OrdinalIgnoreCase));
                if (p != null) return p.GetValue(entry)?.ToString();
            }
            return entry?.ToString();
        }

        internal override IEnumerable Rows => ItemsSource;
        internal override string RowText(object row) => EntryText(row);
        internal override void SelectRow(object row) => Select(row);
        internal override bool RowSelected(object row) => row != null && Equals(SelectedEntry, row);
        internal virtual void Select(object entry) { }
        internal virtual object SelectedEntry => null;
    }

    public partial class ListBoxItem : Control
    {
        internal override void OnLoopClick() => FindParent<ItemsControl>()?.Select(this);
    }

    public partial class ListItem : ListBoxItem
    {
        public object Value { get => GetValue<object>(); set => SetValue(value); }
    }

    public partial class ComboBoxItem : ListBoxItem
    {
        public string Text { get => Content?.ToString(); set => Content = value; }
    }

    public partial class ListBox : ItemsControl
    {
        public bool IsAutoWidth { get => GetValue<bool>(); set => SetValue(value); }
        public long[] SelectedIndexes { get => GetValue<long[]>() ?? Array.Empty<long>(); set => SetValue(value); }
        public int SelectedIndex { get => SelectedIndexes.Length > 0 ? (int)SelectedIndexes[0] : -1; set => SelectedIndexes = value < 0 ? Array.Empty<long>() : new long[] { value }; }
        public object SelectedItem
        {
            get { var e = Entries(); return SelectedIndex >= 0 && SelectedIndex < e.Count ? e[SelectedIndex] : null; }
            set => SelectedIndex = Entries().IndexOf(value);
        }
        internal override void Select(object entry) => SelectedItem = entry;
        internal override object SelectedEntry => SelectedItem;
        protected override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnPropertyChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(SelectedIndexes)) RaiseEvent(nameof(SelectionChanged), EventArgs.Empty);
        }
        internal override string Extra() => SelectedItem is object o ? $" selected=\"{EntryText(o)}\"" : "";
    }

    public partial class ListView : ListBox { }

    public partial class ComboBox : ItemsControl
    {
        [PropertyMetadata(-1)] public int SelectedIndex { get => GetValue<int>(); set => SelectAt(value); }
        /// <summary>The selected entry: an item element, or an object of ItemsSource.</summary>
        public dynamic SelectedItem
        {
            get { var e = Entries(); int i = SelectedIndex; return i >= 0 && i < e.Count ? e[i] : null; }
            set => SelectAt(Entries().IndexOf((object)value));
        }
        public object SelectedValue
        {
            get
            {
                object e = SelectedItem;
                if (e is ListItem li) return li.Value;
                var p = string.IsNullOrEmpty(ValueMemberPath) ? null : e?.GetType().GetProperty(ValueMemberPath);
                return p != null ? p.GetValue(e) : e;
            }
        }
        /// <summary>The text of the selected entry.</summary>
        public string SelectedText => IsEditable ? Text : SelectedItem is object o ? EntryText(o) : null;
        public string Text { get => GetValue<string>(); set => SetValue(value); }
        public string PlaceholderText { get => GetValue<string>(); set => SetValue(value); }
        public bool IsEditable { get => GetValue<bool>(); set => SetValue(value); }
        public float MenuMaxHeight { get => GetValue<float>(); set => SetValue(value); }

        /// <summary>Selects the entry at i: Text first, then SelectedIndex (its commands see the new Text).</summary>
        void SelectAt(int i)
        {
            var e = Entries();
            if (i >= 0 && i < e.Count) Text = EntryText(e[i]);
            if (SetValue(i, nameof(SelectedIndex))) RaiseEvent(nameof(SelectionChanged), EventArgs.Empty);
        }
        internal override void Select(object entry) => SelectedItem = entry;
        internal override object SelectedEntry => (object)SelectedItem;
        internal override string ShownText() => SelectedText ?? Text;
    }

    public partial class TabControl : ItemsControl
    {
        public const string SelectionChangedEvent = nameof(SelectionChanged);
        public int SelectedIndex
        {
            get { var i = GetValue<int?>() ?? 0; return Children.Count == 0 ? -1 : Math.Min(i, Children.Count - 1); }
            set { if (SetValue<int?>(value)) RaiseEvent(nameof(SelectionChanged), EventArgs.Empty); }
        }
        public object SelectedItem
        {
            get => SelectedIndex >= 0 ? Children[SelectedIndex] : null;
            set => SelectedIndex = Children.IndexOf(value as UIElement);
        }
        public HeaderPlacement HeaderPlacement { get => GetValue<HeaderPlacement>(); set => SetValue(value); }
        public TabPlacement TabStripPlacement { get => GetValue<TabPlacement>(); set => SetValue(value); }
        public float HeaderHeight { get => GetValue<float>(); set => SetValue(value); }
        public Thickness HeaderPadding { get => GetValue<Thickness>(); set => SetValue(value); }
        internal override void Select(object entry) => SelectedItem = entry;
        internal override string Extra() => SelectedItem is UIElement t ? $" selected=\"{t.ShownText()}\"" : "";
    }

    public static partial class HeaderText
    {
        internal static string Of(object header) => header is UIElement e ? e.ShownText() : header?.ToString();
    }

    public partial class TabItem : Control
    {
        public object Header { get => GetValue<object>(); set => SetValue(value); }
        public bool IsSelected => Parent is TabControl t && t.SelectedItem == this;
        internal override string ShownText() => HeaderText.Of(Header) ?? base.ShownText();
        internal override void OnLoopClick() => (Parent as TabControl)?.Select(this);
        /// <summary>Only the selected tab's content is seen.</summary>
        internal override IEnumerable<UIElement> VisibleChildren() => IsSelected ? base.VisibleChildren() : Enumerable.Empty<UIElement>();
        internal override string Extra() => IsSelected ? " (selected)" : "";
    }

    public partial class TreeView : ItemsControl
    {
        public object SelectedItem
        {
            get => GetValue<object>();
            set { if (SetValue(value)) RaiseEvent(nameof(SelectionChanged), EventArgs.Empty); }
        }
        internal override void Select(object entry) => SelectedItem = entry;
    }

    public partial class TreeViewItem : ItemsControl
    {
        public object Header { get => GetValue<object>(); set => SetValue(value); }
        [PropertyMetadata(true)] public bool IsExpanded { get => GetValue<bool>(); set => SetValue(value); }
        public bool IsSelected => FindParent<TreeView>()?.SelectedItem == this;
        internal override string ShownText() => HeaderText.Of(Header) ?? base.ShownText();
        internal override void OnLoopClick() => FindParent<TreeView>()?.Select(this);
        internal override IEnumerable<UIElement> VisibleChildren() => IsExpanded ? base.VisibleChildren() : Enumerable.Empty<UIElement>();
        internal override string Extra() => IsSelected ? " (selected)" : "";
    }

    public partial class MenuItem : ItemsControl
    {
        public object Header { get => GetValue<object>(); set => SetValue(value); }
        internal override string ShownText() => HeaderText.Of(Header) ?? base.ShownText();
    }

    public partial class ContextMenu : ItemsControl { }

    public partial class NumericUpDown : Control
    {
        public double Value { get => GetValue<double>(); set => SetValue(value); }
        public double Minimum { get => GetValue<double>(); set => SetValue(value); }
        [PropertyMetadata(100d)] public double Maximum { get => GetValue<double>(); set => SetValue(value); }
        internal override string Extra() => $" value={Value}";
    }

    public partial class ProgressBar : Control
    {
        public float Value { get => GetValue<float>(); set => SetValue(value); }
        [PropertyMetadata(100f)] public float Maximum { get => GetValue<float>(); set => SetValue(value); }
        internal override string Extra() => $" value={Value}";
    }

    public partial class TimePicker : Control
    {
        public static readonly UIProperty TimeSpanProperty = new UIProperty(nameof(TimeSpan));
        public TimeSpan TimeSpan { get => GetValue<TimeSpan>(); set => SetValue(value); }
        internal override string ShownText() => TimeSpan.ToString();
    }

    public partial class DatePicker : Control
    {
        public static readonly UIProperty SelectedDateProperty = new UIProperty(nameof(SelectedDate));
        public DateTime? SelectedDate { get => GetValue<DateTime?>(); set => SetValue(value); }
        internal override string ShownText() => SelectedDate?.ToString("yyyy-MM-dd");
    }

    /// <summary>A popup: shown over its window as a layer of its own (see UiSession), not in the window's tree.</summary>
    public partial class Popup : Decorator
    {
        public bool IsOpen { get; private set; }
        [PropertyMetadata(true)] public bool StaysOpen { get => GetValue<bool>(); set => SetValue(value); }
        public UIElement PlacementTarget { get => GetValue<UIElement>(); set => SetValue(value); }
        public void Show() => Show(null);
        public void Show(UIElement placementTarget)
        {
            if (placementTarget != null) PlacementTarget = placementTarget;
            Attach();
            IsOpen = true;
            UiSession.Current.Open(this);
        }
        public void Show(Window owner, Point location) { this.Location(location); Show(owner); }
        public void Hide()
        {
            IsOpen = false;
            UiSession.Close(this);
        }
        public void Close() => Hide();
    }

    /// <summary>The grid's row menu: each item calls ContextControl's method of the given name.</summary>
    public partial class GridRowMenu
    {
        internal readonly List<(string text, string method)> Entries = new List<(string, string)>();
        public object ContextControl { get; set; }
        public void ClearItems() => Entries.Clear();
        public void AddItem(string text, string methodName) => Entries.Add((text, methodName));
        public void AddSplitLine() => Entries.Add((null, null));
    }

    public partial class DataGridColumn
    {
        public string Header { get; set; }
        public string Binding { get; set; }
        public float Width { get; set; }
    }

    /// <summary>A grid over Datas (rows are plain objects or DataRowViews); its cells are values of the columns' paths.</summary>
    public partial class DataGrid : Control
    {
        public bool AutoGenerateColumns { get => GetValue<bool>(); set => SetValue(value); }
        public List<DataGridColumn> Columns { get; } = new List<DataGridColumn>();
        public void AddDataColumn(string header, string bindingPath, float width) =>
            Columns.Add(new DataGridColumn { Header = header, Binding = bindingPath, Width = width });
        public float ColumnHeaderHeight { get => GetValue<float>(); set => SetValue(value); }
        public bool ShowColumnBottomLine { get => GetValue<bool>(); set => SetValue(value); }
        public bool ShowColumnHeaderBackground { get => GetValue<bool>(); set => SetValue(value); }
        public Brush ColumnHeaderBackground { get => GetValue<Brush>(); set => SetValue(value); }
        public Color SelectionBackgroundColor { get => GetValue<Color>(); set => SetValue(value); }
        public Brush HorizontalColumnLineBrush { get => GetValue<Brush>(); set => SetValue(value); }
        public Brush VerticalColumnLineBrush { get => GetValue<Brush>(); set => SetValue(value); }
        public IList Datas { get => GetValue<IList>(); set => SetValue(value); }
        public object SelectedItem { get => GetValue<object>(); set => SetValue(value); }
        public int SelectedIndex { get => Datas?.IndexOf(SelectedItem) ?? -1; set => SelectedItem = Datas != null && value >= 0 && value < Datas.Count ? Datas[value] : null; }
        public GridRowMenu GridRowMenu { get; } = new GridRowMenu();
        public void RemoveDataRow(object row)
        {
            if (row == null || Datas == null) return;
            Datas.Remove(row);
            if (SelectedItem == row) SelectedItem = null;
        }

        internal static object Cell(object row, string path)
        {
            if (row is DataRowView v) return v.Row.Table.Columns.Contains(path) ? v[path] : null;
            if (row is DataRow r) return r.Table.Columns.Contains(path) ? r[path] : null;
            return row?.GetType().GetProperty(path, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(row);
        }

        internal override IEnumerable Rows => Datas;
        internal override string RowText(object row) => Columns.Count == 0 ? row?.ToString()
            : string.Join(" | ", Columns.Select(c => Cell(row, c.Binding)?.ToString() ?? ""));
        internal override void SelectRow(object row) => SelectedItem = row;
        internal override bool RowSelected(object row) => SelectedItem == row;
        internal override ContextMenu LoopContextMenu()
        {
            if (GridRowMenu.Entries.Count == 0) return base.LoopContextMenu();
            var menu = new ContextMenu();
            foreach (var (text, method) in GridRowMenu.Entries.Where(x => x.text != null))
            {
                var item = new MenuItem { Header = text };
                item.Click += (s, e) => CommandCollection.CallMethod(GridRowMenu.ContextControl ?? this, method, s, e);
                menu.Items.Add(item);
            }
            return menu;
        }
        internal override string Extra() => Columns.Count == 0 ? "" : " [" + string.Join(" | ", Columns.Select(c => c.Header)) + "]";
    }

    /// <summary>A grid cell's content for one row.</summary>
    public partial class DataGridCellTemplate : Control
    {
        public object DataRow { get => GetValue<object>() ?? DataContext; set => SetValue(value); }
        public DataGrid DataControl { get => GetValue<DataGrid>() ?? FindParent<DataGrid>(); set => SetValue(value); }
    }

    public partial class Desktop
    {
        /// <summary>
        /// The desktop size is fixed at 1920 by 1080 in this stub, whatever the display, where the
        /// real framework takes it from the screen.
        /// </summary>
        public static float Width => 1920;
        public static float Height => 1080;
    }
}

namespace CPF.Shapes
{
    public partial class Shape : UIElement { }
    public partial class Ellipse : Shape { }
}

namespace CPF.Design
{
    /// <summary>Stylesheet used at design time only.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class DesignerLoadStyleAttribute : Attribute
    {
        public DesignerLoadStyleAttribute(string path) { Path = path; }
        public string Path { get; }
    }
}
