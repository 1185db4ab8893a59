// Stand-in for the CPF UI framework (no registry serves it): the element tree. It renders nothing;
// it keeps elements, their properties and events so that the program's own code runs.
// Every stand-in class is partial: each area of the stand-in adds its members in a file of its own.
// Tree: Children / Content / Child (Items of list-like controls are their Children), Parent, FindParent<T>,
// and lookup by Name (Find, FindName, FindItem, FindPresenterByName search the same tree).
// Lifecycle: InitializeComponent runs once (not again when a constructor of the class calls it itself),
// then OnInitialized (and one OnLayoutUpdated), when the element is first shown (Window.Show) or attached to a shown tree.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using CPF.Controls;
using CPF.Drawing;
using CPF.Input;

namespace CPF
{
    /// <summary>Key of a property for SetValue, Bind and property commands.</summary>
    public sealed partial class UIProperty
    {
        public UIProperty(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public enum Visibility { Visible, Hidden, Collapsed }
    public enum BindingMode { OneWay, TwoWay, OneWayToSource, OneTime }

    public partial class UIElement : CpfObject
    {
        UIElementCollection children;
        CommandCollection commands;
        readonly Dictionary<string, IUIEvent> events = new Dictionary<string, IUIEvent>();
        readonly List<Binding> bindings = new List<Binding>();
        bool live, initialized;
        internal bool IsTemplatePart;

        public static readonly UIProperty DataContextProperty = new UIProperty(nameof(DataContext));

        public UIElementCollection Children => children ??= new UIElementCollection(this);
        public UIElement Parent { get; internal set; }
        public string Name { get => GetValue<string>(); set => SetValue(value); }
        public object Tag { get => GetValue<object>(); set => SetValue(value); }
        public Visibility Visibility { get => GetValue<Visibility>(); set => SetValue(value); }
        public bool IsVisible { get => Visibility == Visibility.Visible; set => Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        [PropertyMetadata(true)] public bool IsEnabled { get => GetValue<bool>(); set => SetValue(value); }
        public bool IsEnable { get => IsEnabled; set => IsEnabled = value; }
        /// <summary>Inherited from the parent when not set here.</summary>
        public object DataContext { get => GetValue<object>() ?? Parent?.DataContext; set => SetValue(value); }
        public object CommandContext { get => GetValue<object>() ?? Parent?.CommandContext; set => SetValue(value); }
        public UIElement PresenterFor { get => GetValue<UIElement>(); set => SetValue(value); }
        public Dictionary<string, object> Resources { get; } = new Dictionary<string, object>();
        public CommandCollection Commands => commands ??= new CommandCollection(this);
        public CommandCollection Events => Commands;
        public bool IsInitialized => initialized;

        /// <summary>The event of that name, made on first use; Commands reach the same object.</summary>
        protected UIEvent<T> Ev<T>([CallerMemberName] string name = null) where T : class
        {
            lock (events)
            {
                if (!events.TryGetValue(name, out var e)) events[name] = e = new UIEvent<T>(this);
                return (UIEvent<T>)e;
            }
        }

        internal IUIEvent FindEvent(string name)
        {
            var p = GetType().GetProperties().FirstOrDefault(x => x.Name == name && typeof(IUIEvent).IsAssignableFrom(x.PropertyType));
            return (IUIEvent)p?.GetValue(this);
        }

        /// <summary>Raises the named event (if anyone listens) with the given arguments.</summary>
        public void RaiseEvent(string name, object args)
        {
            IUIEvent e;
            lock (events) events.TryGetValue(name, out e);
            e?.Raise(this, args);
        }

        public UIEvent<MouseButtonEventArgs> MouseDown { get => Ev<MouseButtonEventArgs>(); set { } }
        public UIEvent<MouseButtonEventArgs> MouseUp { get => Ev<MouseButtonEventArgs>(); set { } }
        public UIEvent<RoutedEventArgs> Click { get => Ev<RoutedEventArgs>(); set { } }
        public UIEvent<RoutedEventArgs> DoubleClick { get => Ev<RoutedEventArgs>(); set { } }
        public UIEvent<KeyEventArgs> KeyDown { get => Ev<KeyEventArgs>(); set { } }
        public UIEvent<KeyEventArgs> KeyUp { get => Ev<KeyEventArgs>(); set { } }
        public UIEvent<DragEventArgs> DragDrop { get => Ev<DragEventArgs>(); set { } }
        public UIEvent<EventArgs> Initialized { get => Ev<EventArgs>(); set { } }

        protected virtual void InitializeComponent() { }
        protected virtual void OnInitialized() { }
        protected virtual void OnLayoutUpdated() { }

        static readonly ConcurrentDictionary<Type, bool> ctorInits = new ConcurrentDictionary<Type, bool>();

        /// <summary>True when a constructor of the element's own classes calls InitializeComponent itself.</summary>
        static bool CtorCallsInit(Type type) => ctorInits.GetOrAdd(type, t =>
        {
            for (var x = t; x != null && x != typeof(UIElement); x = x.BaseType)
                foreach (var c in x.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var il = c.GetMethodBody()?.GetILAsByteArray() ?? Array.Empty<byte>();
                    for (int i = 0; i + 4 < il.Length; i++)
                        if (il[i] == 0x28 || il[i] == 0x6F)
                            try
                            {
                                var m = x.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1), x.IsGenericType ? x.GetGenericArguments() : null, null);
                                if (m.Name == nameof(InitializeComponent)) return true;
                            }
                            catch { }
                }
            return false;
        });

        /// <summary>Makes the element part of a shown tree: initializes it once, then its children.</summary>
        internal void Attach()
        {
            if (live) return;
            live = true;
            if (!initialized)
            {
                initialized = true;
                if (!CtorCallsInit(GetType())) InitializeComponent();
                OnInitialized();
                RaiseEvent(nameof(Initialized), EventArgs.Empty);
                OnLayoutUpdated();
            }
            foreach (var c in LogicalChildren().ToList()) c.Attach();
        }

        internal void AttachChild(UIElement c)
        {
            if (c == null) return;
            c.Parent = this;
            if (live) c.Attach();
        }

        internal void DetachChild(UIElement c)
        {
            if (c != null && c.Parent == this) c.Parent = null;
        }

        /// <summary>Children, Content and Child together (and template parts), in that order.</summary>
        internal virtual IEnumerable<UIElement> LogicalChildren() => children ?? Enumerable.Empty<UIElement>();

        public IEnumerable<UIElement> GetChildren() => LogicalChildren().Where(c => !c.IsTemplatePart);

        public void RemoveFromParent()
        {
            var p = Parent;
            if (p == null) return;
            if (p.children != null && p.children.Contains(this)) p.children.Remove(this);
            else if (p is Control c && c.Content == this) c.Content = null;
            else if (p is Decorator d && d.Child == this) d.Child = null;
            Parent = null;
        }

        public T FindParent<T>() where T : class
        {
            for (var p = Parent ?? (this as Window)?.Owner; p != null; p = p.Parent ?? (p as Window)?.Owner)
                if (p is T t) return t;
            return null;
        }

        internal IEnumerable<UIElement> Descendants()
        {
            foreach (var c in LogicalChildren().ToList())
            {
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }

        public T Find<T>(string name) where T : class => Descendants().FirstOrDefault(e => e.Name == name && e is T) as T;
        public UIElement Find(string name) => Find<UIElement>(name);
        public T FindItem<T>(string name) where T : class => Find<T>(name);
        public UIElement FindItem(string name) => Find<UIElement>(name);
        public object FindName(string name) => Find<UIElement>(name);
        public T FindPresenterByName<T>(string name) where T : class => Find<T>(name);

        /// <summary>A resource of this element or its ancestors, else of the application.</summary>
        public object FindResource(string key)
        {
            for (var e = this; e != null; e = e.Parent)
                if (e.Resources.TryGetValue(key, out var v)) return v;
            return CPFApplication.Current.Resources.TryGetValue(key, out var a) ? a : null;
        }

        /// <summary>Runs the action under the UI lock (the one the loop holds while it handles a command).</summary>
        public void Update(Action action)
        {
            lock (UiSession.Lock) action();
        }

        public void Update() { }
        public void Invalidate() { }

        public void SetValue(UIProperty property, object value) => SetByName(property.Name, value);
        public void SetValue(UIProperty property, string value) => SetByName(property.Name, value);
        public object GetValue(UIProperty property) => GetByName(property.Name);

        static PropertyInfo Prop(object o, string name) =>
            o?.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);

        /// <summary>Sets a property by name: a real property when there is one, else an attached value in the store.</summary>
        internal void SetByName(string name, object value)
        {
            var p = Prop(this, name);
            if (p != null && p.CanWrite) p.SetValue(this, Loader.Convert(value, p.PropertyType));
            else SetValue(value, name);
        }

        internal object GetByName(string name)
        {
            var p = Prop(this, name);
            return p != null ? p.GetValue(this) : GetValue(name);
        }

        /// <summary>Binds a property of this element to the property at sourcePath of source. A path the
        /// source lacks is looked for on its DataContext, then on its ancestors (and theirs).</summary>
        public void Bind(UIProperty property, object source, string sourcePath, BindingMode mode = BindingMode.OneWay,
            Delegate convert = null, Delegate convertBack = null)
        {
            var b = new Binding(this, property.Name, source, sourcePath, mode, convert, convertBack);
            bindings.Add(b);
            b.Push();
            if (source is System.ComponentModel.INotifyPropertyChanged n)
                n.PropertyChanged += (s, e) => { if (e.PropertyName == sourcePath) b.Push(); };
        }

        protected override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnPropertyChanged(propertyName, oldValue, newValue);
            foreach (var b in bindings.ToList())
                if (b.TargetName == propertyName) b.PushBack(newValue);
            commands?.RaiseProperty(propertyName, oldValue, newValue);
        }

        sealed partial class Binding
        {
            readonly UIElement target;
            readonly object source;
            readonly string path;
            readonly BindingMode mode;
            readonly Delegate convert, back;
            bool busy;
            public readonly string TargetName;

            public Binding(UIElement target, string targetName, object source, string path, BindingMode mode, Delegate convert, Delegate back)
            {
                this.target = target; TargetName = targetName; this.source = source; this.path = path;
                this.mode = mode; this.convert = convert; this.back = back;
            }

            (object, PropertyInfo) Resolve()
            {
                var o = source;
                while (o != null)
                {
                    var p = Prop(o, path);
                    if (p != null) return (o, p);
                    if (o is not UIElement e) break;
                    var dc = e.GetValue(nameof(DataContext));
                    if (dc != null && Prop(dc, path) is PropertyInfo q) return (dc, q);
                    o = e.Parent;
                }
                return (null, null);
            }

            public void Push()
            {
                if (busy || mode == BindingMode.OneWayToSource) return;
                var (o, p) = Resolve();
                if (o == null || !p.CanRead) return;
                busy = true;
                try
                {
                    var v = p.GetValue(o);
                    target.SetByName(TargetName, convert != null ? convert.DynamicInvoke(v) : v);
                }
                finally { busy = false; }
            }

            public void PushBack(object value)
            {
                if (busy || mode == BindingMode.OneWay || mode == BindingMode.OneTime) return;
                var (o, p) = Resolve();
                if (o == null || !p.CanWrite) return;
                busy = true;
                try { p.SetValue(o, Loader.Convert(back != null ? back.DynamicInvoke(value) : value, p.PropertyType)); }
                finally { busy = false; }
            }
        }
    }

    /// <summary>Children of an element: adding attaches (sets Parent), removing detaches.</summary>
    public partial class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;
        public UIElementCollection(UIElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.AttachChild(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            owner.DetachChild(this[index]);
            base.SetItem(index, item);
            owner.AttachChild(item);
        }

        protected override void RemoveItem(int index)
        {
            owner.DetachChild(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var c in this) owner.DetachChild(c);
            base.ClearItems();
        }
    }
}
