// Stand-in for WMI (System.Management), which Mono lacks. It holds only the members the
// program calls and answers "SELECT * FROM Win32_PnPEntity" from the plug-and-play records
// that Windows keeps in the registry: each instance key under
// HKLM\SYSTEM\CurrentControlSet\Enum\USB\<VID_xxxx&PID_yyyy>\<instance> that has a
// FriendlyName is one entity, with Name = FriendlyName and
// PNPDeviceID = USB\<VID_xxxx&PID_yyyy>\<instance>. Other queries find nothing.
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;

namespace System.Management
{
    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; private set; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string query) : base(query)
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        readonly ObjectQuery query;

        public ManagementObjectSearcher(string query) : this(new ObjectQuery(query))
        {
        }

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementObject> found = new List<ManagementObject>();
            // Any query naming Win32_PnPEntity passes this substring test, and its WHERE clause
            // and column list are ignored. So every USB instance with a FriendlyName is returned,
            // unlike WMI, which filters the rows.
            if (!query.QueryString.ToUpperInvariant().Contains("FROM WIN32_PNPENTITY"))
                return new ManagementObjectCollection(found);
            const string usb = @"SYSTEM\CurrentControlSet\Enum\USB";
            using (RegistryKey bus = Registry.LocalMachine.OpenSubKey(usb))
            {
                if (bus == null) return new ManagementObjectCollection(found);
                foreach (string device in bus.GetSubKeyNames())
                    using (RegistryKey dev = bus.OpenSubKey(device))
                        foreach (string instance in dev.GetSubKeyNames())
                            using (RegistryKey inst = dev.OpenSubKey(instance))
                            {
                                object name = inst.GetValue("FriendlyName");
                                if (name != null)
                                    found.Add(new ManagementObject(name, @"USB\" + device + @"\" + instance));
                            }
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        public PropertyDataCollection Properties { get; private set; }

        internal ManagementBaseObject(object name, string pnpDeviceId)
        {
            Properties = new PropertyDataCollection(name, pnpDeviceId);
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(object name, string pnpDeviceId) : base(name, pnpDeviceId)
        {
        }
    }

    public class PropertyDataCollection
    {
        readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();

        internal PropertyDataCollection(object name, string pnpDeviceId)
        {
            properties["Name"] = new PropertyData(name);
            properties["PNPDeviceID"] = new PropertyData(pnpDeviceId);
        }

        public PropertyData this[string propertyName]
        {
            // A property other than Name or PNPDeviceID throws KeyNotFoundException here, where
            // System.Management throws ManagementException.
            get { return properties[propertyName]; }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
