// Stand-in for the CPF UI framework (no registry serves it): events and commands. An element's event is
// one object: `x.Click += h`, `x.Click.Subscribe(h)`, `x.Commands.Add("Click", h)`,
// `x.Events.Add(Button.ClickEvent, h)` and `Commands.Add("Click", "Method", target, ...)` all reach it.
// A command named after a property instead runs when that property changes (args: CPFPropertyChangedEventArgs).
using System.Collections;
using System.Reflection;
using CPF.Input;

namespace CPF
{
    public partial interface IUIEvent
    {
        void Add(Delegate key, Action<CpfObject, object> call);
        void Remove(Delegate key);
        void Raise(CpfObject sender, object args);
    }

    public sealed partial class UIEvent<T> : IUIEvent where T : class
    {
        readonly CpfObject owner;
        readonly List<(Delegate key, Action<CpfObject, object> call)> handlers = new List<(Delegate, Action<CpfObject, object>)>();

        public UIEvent(CpfObject owner) { this.owner = owner; }

        public void Add(Delegate key, Action<CpfObject, object> call) { lock (handlers) handlers.Add((key, call)); }

        public void Remove(Delegate key)
        {
            lock (handlers)
            {
                var i = handlers.FindLastIndex(h => Same(h.key, key));
                if (i >= 0) handlers.RemoveAt(i);
            }
        }

        internal static bool Same(Delegate a, Delegate b) => a != null && b != null && a.Target == b.Target && a.Method == b.Method;

        public void Subscribe(Action<CpfObject, T> handler) => Add(handler, (s, e) => handler(s, e as T));

        public static UIEvent<T> operator +(UIEvent<T> e, Action<CpfObject, T> handler) { e.Subscribe(handler); return e; }
        public static UIEvent<T> operator -(UIEvent<T> e, Action<CpfObject, T> handler) { e.Remove(handler); return e; }

        public void Raise(CpfObject sender, object args)
        {
            List<(Delegate, Action<CpfObject, object>)> copy;
            lock (handlers) copy = handlers.ToList();
            foreach (var (_, call) in copy) call(sender ?? owner, args);
        }

        public void Invoke(CpfObject sender, T args) => Raise(sender, args);
    }

    public enum CommandParameter { EventSender, EventArgs }

    public partial class CPFPropertyChangedEventArgs : EventArgs
    {
        public CPFPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
        {
            PropertyName = propertyName; OldValue = oldValue; NewValue = newValue;
        }
        public string PropertyName { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public partial class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs() { }
        public RoutedEventArgs(object source) { OriginalSource = source; }
        public object OriginalSource { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>An element's commands and events by name.</summary>
    public partial class CommandCollection : IEnumerable
    {
        readonly UIElement owner;
        readonly Dictionary<string, List<(Delegate key, Action<CpfObject, object> call)>> propertyCommands = new();

        public CommandCollection(UIElement owner) { this.owner = owner; }

        public void Add(string name, Action<CpfObject, object> handler) => Add(name, handler, handler);

        /// <summary>Calls target's method of that name (public or not) when the event is raised, with the
        /// given parameters, or with as many of (sender, args) as the method takes.</summary>
        public void Add(string name, string methodName, object target, params CommandParameter[] parameters)
        {
            target ??= owner.CommandContext ?? owner.DataContext;
            Add(name, null, (s, e) => CallMethod(target, methodName, s, e, parameters));
        }

        void Add(string name, Delegate key, Action<CpfObject, object> call)
        {
            var ev = owner.FindEvent(name);
            if (ev != null) { ev.Add(key, call); return; }
            lock (propertyCommands)
            {
                if (!propertyCommands.TryGetValue(name, out var list)) propertyCommands[name] = list = new();
                list.Add((key, call));
            }
        }

        public void Remove(string name, Delegate handler)
        {
            var ev = owner.FindEvent(name);
            if (ev != null) { ev.Remove(handler); return; }
            lock (propertyCommands)
                if (propertyCommands.TryGetValue(name, out var list)) list.RemoveAll(h => UIEvent<EventArgs>.Same(h.key, handler));
        }

        internal void RaiseProperty(string name, object oldValue, object newValue)
        {
            List<(Delegate, Action<CpfObject, object>)> copy;
            lock (propertyCommands)
            {
                if (!propertyCommands.TryGetValue(name, out var list)) return;
                copy = list.ToList();
            }
            var args = new CPFPropertyChangedEventArgs(name, oldValue, newValue);
            foreach (var (_, call) in copy) call(owner, args);
        }

        internal static void CallMethod(object target, string methodName, object sender, object args, CommandParameter[] parameters = null)
        {
            MethodInfo m = null;
            for (var t = target?.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == methodName).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            if (m == null) throw new MissingMethodException(target?.GetType().Name, methodName);
            var ps = m.GetParameters();
            var values = parameters != null && parameters.Length > 0
                ? parameters.Select(p => p == CommandParameter.EventSender ? sender : args).ToArray()
                : ps.Length == 1 ? new[] { args } : new[] { sender, args };
            var call = new object[ps.Length];
            for (int i = 0; i < ps.Length && i < values.Length; i++)
                call[i] = ps[i].ParameterType.IsInstanceOfType(values[i]) ? values[i] : null;
            try { m.Invoke(m.IsStatic ? null : target, call); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public IEnumerator GetEnumerator() => propertyCommands.Keys.ToList().GetEnumerator();
    }
}

namespace CPF.Input
{
    public enum MouseButton { Left, Middle, Right }

    public partial class MouseButtonEventArgs : RoutedEventArgs
    {
        public MouseButtonEventArgs() { }
        public MouseButtonEventArgs(MouseButton button) { MouseButton = button; }
        public MouseButton MouseButton { get; set; }
    }

    public enum Keys { None, Enter, Escape, Tab, Back, Delete, Space, Up, Down, Left, Right }

    public partial class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs() { }
        public KeyEventArgs(Keys key) { Key = key; }
        public Keys Key { get; set; }
    }

    /// <summary>Dragged data by type.</summary>
    public partial class DataObject
    {
        readonly Dictionary<Type, object> data = new Dictionary<Type, object>();
        public DataObject() { }
        public DataObject(object value) { if (value != null) data[value.GetType()] = value; }
        public bool Contains(Type type) => data.ContainsKey(type);
        public object Get(Type type) => data.TryGetValue(type, out var v) ? v : null;
        public void Set(Type type, object value) => data[type] = value;
    }

    public partial class DragEventArgs : RoutedEventArgs
    {
        public DragEventArgs() { }
        public DragEventArgs(DataObject data) { Data = data; }
        public DataObject Data { get; set; } = new DataObject();
    }
}
