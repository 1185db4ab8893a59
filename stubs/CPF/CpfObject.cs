// Stand-in for the CPF UI framework (no registry serves it): the property store that CPF's
// objects share, written from the calls this program makes. It renders nothing.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CPF
{
    /// <summary>Default value of a CpfObject property, applied when the object is made.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public partial class PropertyMetadataAttribute : Attribute
    {
        public PropertyMetadataAttribute(object defaultValue) { DefaultValue = defaultValue; }
        public object DefaultValue { get; }
    }

    /// <summary>Object with a property store keyed by property name, and change notification.</summary>
    public partial class CpfObject : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static readonly System.Collections.Concurrent.ConcurrentDictionary<(Type, string), PropertyMetadataAttribute> metas = new();

        public event PropertyChangedEventHandler PropertyChanged;

        public CpfObject()
        {
            foreach (var p in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var meta = p.GetCustomAttribute<PropertyMetadataAttribute>();
                if (meta == null || !p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                var current = p.GetValue(this);
                var empty = p.PropertyType.IsValueType ? Activator.CreateInstance(p.PropertyType) : null;
                if (Equals(current, empty))
                    p.SetValue(this, ConvertTo(meta.DefaultValue, p.PropertyType));
            }
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsEnum ? Enum.ToObject(target, value) : Convert.ChangeType(value, target);
        }

        /// <summary>The value stored under the calling property's name, else its [PropertyMetadata] default.</summary>
        public T GetValue<T>([CallerMemberName] string propertyName = null)
        {
            if (values.TryGetValue(propertyName, out var v)) return (T)v;
            var meta = metas.GetOrAdd((GetType(), propertyName), k => k.Item1.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(p => p.Name == k.Item2)?.GetCustomAttribute<PropertyMetadataAttribute>());
            return meta == null ? default : (T)ConvertTo(meta.DefaultValue, typeof(T));
        }

        public object GetValue(string propertyName) => values.TryGetValue(propertyName, out var v) ? v : null;

        /// <summary>Stores the value under the calling property's name; true when it changed.</summary>
        public bool SetValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            values.TryGetValue(propertyName, out var old);
            if (values.ContainsKey(propertyName) && Equals(old, value)) return false;
            values[propertyName] = value;
            OnPropertyChanged(propertyName, old, value);
            return true;
        }

        protected virtual void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}


namespace CPF
{
    /// <summary>CPF's observable list.</summary>
    public partial class Collection<T> : ObservableCollection<T>
    {
        public Collection() { }
        public Collection(IEnumerable<T> items) : base(items) { }
    }
}
