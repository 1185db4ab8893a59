// Replacement for System.Management (WMI), which throws on Linux. It answers the WMI classes the
// program reads (Win32_Processor, Win32_PhysicalMemory, Win32_LogicalDisk) from Linux itself:
// /proc/cpuinfo, /proc/meminfo and the file systems' ids (statfs). Only the members the program calls.
using System.Runtime.InteropServices;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class PropertyData
    {
        public PropertyData(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }

    public class PropertyDataCollection
    {
        internal readonly Dictionary<string, object> values = new(StringComparer.OrdinalIgnoreCase);
        public PropertyData this[string name] => values.TryGetValue(name, out var v) ? new PropertyData(name, v) : null;
    }

    public class ManagementObject
    {
        readonly string path;
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public ManagementObject(string path) { this.path = path; }

        /// <summary>Reads the object named by the path, e.g. win32_logicaldisk.deviceid="/".</summary>
        public void Get()
        {
            var dot = path.IndexOf('.');
            var q1 = path.IndexOf('"');
            if (dot < 0 || q1 < 0 || !path.Substring(0, dot).Equals("Win32_LogicalDisk", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Not found: " + path);
            var id = path.Substring(q1 + 1, path.LastIndexOf('"') - q1 - 1);
            var buf = new byte[256];
            if (!Path.Exists(id)) throw new ManagementException("Not found: " + path);
            Properties.values["DeviceID"] = id;
            // struct statfs on 64-bit Linux (x86_64 and arm64): seven 8-byte words, then f_fsid (two ints)
            Properties.values["VolumeSerialNumber"] = statfs(id, buf) != 0 ? "" : BitConverter.ToUInt32(buf, 56).ToString("X8") + BitConverter.ToUInt32(buf, 60).ToString("X8");
        }

        public object GetPropertyValue(string name) => Properties[name]?.Value ?? throw new ManagementException("Not found: " + name);

        [DllImport("libc", SetLastError = true)]
        static extern int statfs(string path, [Out] byte[] buf);
    }

    public class ManagementObjectCollection : List<ManagementObject> { }

    public class ManagementClass
    {
        readonly string name;
        public ManagementClass(string name) { this.name = name; }

        public ManagementObjectCollection GetInstances()
        {
            var list = new ManagementObjectCollection();
            var mo = new ManagementObject(name);
            if (name.Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
            {
                // the first processor's identity: vendor, family, model, stepping (x86) or implementer, part, revision (Arm)
                var keys = new[] { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU architecture", "CPU variant", "CPU part", "CPU revision" };
                var first = File.ReadAllText("/proc/cpuinfo").Split("\n\n")[0].Split('\n').Select(l => l.Split(':', 2))
                    .Where(p => p.Length == 2 && keys.Contains(p[0].Trim())).Select(p => p[1].Trim());
                mo.Properties.values["ProcessorId"] = string.Join("-", first);
            }
            else if (name.Equals("Win32_PhysicalMemory", StringComparison.OrdinalIgnoreCase))
            {
                var kb = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:")).Split(' ', StringSplitOptions.RemoveEmptyEntries)[1];
                mo.Properties.values["Capacity"] = ulong.Parse(kb) * 1024;
            }
            else throw new ManagementException("Invalid class: " + name);
            list.Add(mo);
            return list;
        }
    }
}
