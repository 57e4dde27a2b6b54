// Stand-in for WMI (System.Management), which Mono does not implement: its GetInstances throws
// NotImplementedException. It holds only the members Frmlogin.GetMachineIdentifier calls and
// answers the two classes it asks for from this machine's id (/etc/machine-id); any other class
// has no instances.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string _path;

        public ManagementClass(string path)
        {
            _path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            var instances = new List<ManagementObject>();
            string id = MachineId();
            // Values come from the machine id, not from the hardware: ProcessorId is its first 16
            // characters, and a single disk C: gets its last 8 as VolumeSerialNumber.
            switch (_path.ToLowerInvariant())
            {
                case "win32_processor":
                    instances.Add(new ManagementObject(new PropertyData("ProcessorId", id.Substring(0, 16))));
                    break;
                case "win32_logicaldisk":
                    instances.Add(new ManagementObject(new PropertyData("DeviceID", "C:"),
                        new PropertyData("VolumeSerialNumber", id.Substring(id.Length - 8))));
                    break;
            }
            return new ManagementObjectCollection(instances);
        }

        private static string MachineId()
        {
            foreach (string file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                if (File.Exists(file))
                {
                    return File.ReadAllText(file).Trim().ToUpperInvariant();
                }
            }
            throw new InvalidOperationException("No machine id found");
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        internal ManagementObject(params PropertyData[] properties)
        {
            Properties = new PropertyDataCollection(properties);
        }

        public PropertyDataCollection Properties { get; }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }
    }

    public class PropertyDataCollection
    {
        private readonly PropertyData[] _properties;

        internal PropertyDataCollection(PropertyData[] properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// Names are matched ignoring case, as WMI does.
        /// </summary>
        public PropertyData this[string propertyName]
        {
            get
            {
                foreach (PropertyData property in _properties)
                {
                    if (string.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return property;
                    }
                }
                // WMI throws ManagementException (Not found) here, not InvalidOperationException.
                throw new InvalidOperationException("Not found: " + propertyName);
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
