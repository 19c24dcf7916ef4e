// SKELETON (to be replaced): stand-in for WMI's System.Management.
using System.Collections;
using System.Collections.Generic;
namespace System.Management
{
    public class SelectQuery { public SelectQuery(string query) { } }
    public class ManagementScope { public ManagementScope(string path) { } public void Connect() { throw new NotImplementedException(); } }
    public class ManagementObject { public object this[string name] { get { throw new NotImplementedException(); } } }
    public class ManagementObjectCollection : IEnumerable
    {
        public int Count { get { throw new NotImplementedException(); } }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string query) { }
        public ManagementObjectSearcher(ManagementScope scope, SelectQuery query) { }
        public ManagementObjectCollection Get() { throw new NotImplementedException(); }
    }
}
