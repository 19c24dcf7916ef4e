// Stand-in for WMI (System.Management), a Windows service that this machine lacks. It holds only the
// members that Elneto.Utilities calls and answers the WQL that NetworkUtils sends (SELECT listed
// properties or * FROM a class, WHERE with = 'value', <> NULL and AND) from this machine:
//   Win32_Process                       Name (executable name + ".exe"), ProcessId
//   Win32_NetworkAdapter                NetConnectionID (NetworkInterface.Name), NetConnectionStatus
//                                       (2 when up, 7 otherwise), MACAddress
//   Win32_NetworkAdapterConfiguration   SettingID (NetworkInterface.Id), IPEnabled, MACAddress
// A scope connects only to \\.\ROOT\CIMV2 or \\<this machine's name>\ROOT\CIMV2.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
namespace System.Management
{
    public class SelectQuery
    {
        internal readonly string Text;
        public SelectQuery(string query) { Text = query; }
    }

    public class ManagementScope
    {
        readonly string path;
        public ManagementScope(string path) { this.path = path; }

        public void Connect()
        {
            Match m = Regex.Match(path, @"^\\\\([^\\]+)\\ROOT\\CIMV2$", RegexOptions.IgnoreCase);
            // Real WMI can also connect to other namespaces and to remote machines. Here any other
            // path throws COMException without contacting anything.
            if (!m.Success || (m.Groups[1].Value != "." && !m.Groups[1].Value.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)))
                throw new Runtime.InteropServices.COMException("The RPC server is unavailable: " + path);
        }
    }

    public class ManagementObject
    {
        readonly Dictionary<string, object> properties;
        internal ManagementObject(Dictionary<string, object> properties) { this.properties = properties; }
        /// <summary>
        /// A property that is unknown or was not selected throws KeyNotFoundException here, where
        /// System.Management throws ManagementException.
        /// </summary>
        public object this[string name] { get { return properties[name]; } }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> objects;
        internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }
        public int Count { get { return objects.Count; } }
        public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }
        public void Dispose() { objects.Clear(); }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        const string Condition = @"(\w+)\s*(=|<>)\s*(NULL|'(?:\\.|[^'\\])*')";
        readonly string query;

        public ManagementObjectSearcher(string query) { this.query = query; }
        /// <summary>
        /// The scope is ignored here, where the real searcher runs the query in that scope.
        /// </summary>
        public ManagementObjectSearcher(ManagementScope scope, SelectQuery query) { this.query = query.Text; }
        public void Dispose() { }

        public ManagementObjectCollection Get()
        {
            Match q = Regex.Match(query, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)(?:\s+WHERE\s+(" + Condition + @"(?:\s+AND\s+" + Condition + @")*))?\s*$", RegexOptions.IgnoreCase);
            // Real WMI accepts more WQL, such as OR and LIKE, and reports a bad query or class
            // with ManagementException rather than ArgumentException.
            if (!q.Success) throw new ArgumentException("Invalid query: " + query);
            string[] selected = q.Groups[1].Value.Split(',').Select(s => s.Trim()).ToArray();
            MatchCollection conditions = Regex.Matches(q.Groups[3].Value, Condition);
            List<ManagementObject> found = new List<ManagementObject>();
            foreach (Dictionary<string, object> instance in Instances(q.Groups[2].Value))
            {
                if (conditions.Cast<Match>().All(c => Holds(instance[c.Groups[1].Value], c.Groups[2].Value, c.Groups[3].Value)))
                {
                    found.Add(new ManagementObject(selected.SequenceEqual(new[] { "*" }) ? instance
                        : selected.ToDictionary(name => name, name => instance[name], StringComparer.OrdinalIgnoreCase)));
                }
            }
            return new ManagementObjectCollection(found);
        }

        /// <summary>WQL compares text without regard to case; a backslash escapes the next character.</summary>
        static bool Holds(object value, string op, string literal)
        {
            bool equal = literal.Equals("NULL", StringComparison.OrdinalIgnoreCase) ? value == null
                : value != null && string.Equals(Convert.ToString(value), Regex.Replace(literal.Substring(1, literal.Length - 2), @"\\(.)", "$1"), StringComparison.OrdinalIgnoreCase);
            return op == "=" ? equal : !equal;
        }

        static IEnumerable<Dictionary<string, object>> Instances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_process":
                    foreach (Process p in Process.GetProcesses())
                    {
                        string name;
                        try { name = p.ProcessName; } catch (InvalidOperationException) { continue; } // it has exited
                        // Every name gets ".exe", so a system process comes out as System.exe,
                        // where real WMI reports System.
                        yield return Instance("Name", name + ".exe", "ProcessId", (uint)p.Id);
                    }
                    break;
                case "win32_networkadapter":
                    foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                        yield return Instance("NetConnectionID", n.Name, "NetConnectionStatus", (ushort)(n.OperationalStatus == OperationalStatus.Up ? 2 : 7), "MACAddress", Mac(n));
                    break;
                case "win32_networkadapterconfiguration":
                    foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                        yield return Instance("SettingID", n.Id, "IPEnabled", n.Supports(NetworkInterfaceComponent.IPv4) || n.Supports(NetworkInterfaceComponent.IPv6), "MACAddress", Mac(n));
                    break;
                default:
                    throw new ArgumentException("Invalid class: " + className);
            }
        }

        static Dictionary<string, object> Instance(params object[] namesAndValues)
        {
            Dictionary<string, object> instance = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < namesAndValues.Length; i += 2) instance.Add((string)namesAndValues[i], namesAndValues[i + 1]);
            return instance;
        }

        /// <summary>As Windows writes it, e.g. 02:FC:00:00:00:01; null when the interface has none.</summary>
        static string Mac(NetworkInterface n)
        {
            byte[] bytes = n.GetPhysicalAddress().GetAddressBytes();
            return bytes.Length == 0 ? null : string.Join(":", bytes.Select(b => b.ToString("X2")));
        }
    }
}
