// Replacement for System.Management (WMI) on Linux: the result objects and their properties.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>The objects a search found.</summary>
    public partial class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>One WMI object: a set of named property values.</summary>
    public partial class ManagementObject
    {
        internal ManagementObject(Dictionary<string, object> values, List<string> selected)
        {
            List<PropertyData> props = new List<PropertyData>();
            foreach (KeyValuePair<string, object> kv in values)
            {
                if (selected == null || selected.Exists(s => string.Equals(s, kv.Key, StringComparison.OrdinalIgnoreCase)))
                {
                    props.Add(new PropertyData(kv.Key, kv.Value));
                }
            }
            Properties = new PropertyDataCollection(props);
        }

        public PropertyDataCollection Properties { get; private set; }
    }

    /// <summary>The properties of an object.</summary>
    public partial class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> items;

        internal PropertyDataCollection(List<PropertyData> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>A property: its name and value (null when the machine does not tell it).</summary>
    public partial class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
