// Replacement for System.Management (WMI) on Linux: ManagementScope, SelectQuery and ManagementObjectSearcher.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// A WMI namespace path such as \\MACHINE\root\cimv2. Only the local machine can be asked
    /// (by its name, "." or "localhost").
    /// </summary>
    public partial class ManagementScope
    {
        public ManagementScope(string path)
        {
            Path = path ?? "";
        }

        internal string Path { get; private set; }

        /// <summary>The machine named at the start of the path, or "." when none is.</summary>
        internal string Server
        {
            get
            {
                string p = Path.Replace('/', '\\');
                if (!p.StartsWith("\\\\"))
                {
                    return ".";
                }
                string rest = p.Substring(2);
                int slash = rest.IndexOf('\\');
                return slash < 0 ? rest : rest.Substring(0, slash);
            }
        }
    }

    /// <summary>
    /// A WQL query of the form: select * | Prop1, Prop2 from Class [where Prop = value]; the value
    /// is a number or a quoted string.
    /// </summary>
    public partial class SelectQuery
    {
        private static readonly Regex QueryPattern = new Regex(
            @"^\s*select\s+(?<props>.+?)\s+from\s+(?<cls>\w+)(\s+where\s+(?<cond>.+?))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex ConditionPattern = new Regex(
            @"^\s*(?<prop>\w+)\s*=\s*('(?<s>[^']*)'|""(?<s>[^""]*)""|(?<n>[^\s'""]+))\s*$");

        public SelectQuery(string queryString)
        {
            Match m = QueryPattern.Match(queryString ?? "");
            if (!m.Success)
            {
                throw new ArgumentException("Unsupported WQL query: " + queryString);
            }
            ClassName = m.Groups["cls"].Value;
            string props = m.Groups["props"].Value.Trim();
            if (props != "*")
            {
                SelectedProperties = new List<string>();
                foreach (string p in props.Split(','))
                {
                    SelectedProperties.Add(p.Trim());
                }
            }
            if (m.Groups["cond"].Success)
            {
                Match c = ConditionPattern.Match(m.Groups["cond"].Value);
                if (!c.Success)
                {
                    throw new ArgumentException("Unsupported WQL condition: " + m.Groups["cond"].Value);
                }
                ConditionProperty = c.Groups["prop"].Value;
                ConditionValue = c.Groups["s"].Success ? c.Groups["s"].Value : c.Groups["n"].Value;
            }
        }

        internal string ClassName { get; private set; }

        /// <summary>Properties asked for, or null for all (*).</summary>
        internal List<string> SelectedProperties { get; private set; }

        /// <summary>Property of the where clause, or null when there is none.</summary>
        internal string ConditionProperty { get; private set; }

        internal string ConditionValue { get; private set; }

        /// <summary>True when an object passes the where clause; numbers and strings compare as text, ignoring case.</summary>
        internal bool Matches(Dictionary<string, object> properties)
        {
            if (ConditionProperty == null)
            {
                return true;
            }
            foreach (KeyValuePair<string, object> kv in properties)
            {
                if (string.Equals(kv.Key, ConditionProperty, StringComparison.OrdinalIgnoreCase))
                {
                    return kv.Value != null &&
                        string.Equals(Convert.ToString(kv.Value, Globalization.CultureInfo.InvariantCulture),
                                      ConditionValue, StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }
    }

    /// <summary>Runs a query in a scope.</summary>
    public partial class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope scope;
        private readonly SelectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, SelectQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        /// <summary>The objects of the query's class that pass its where clause.</summary>
        public ManagementObjectCollection Get()
        {
            string server = scope.Server;
            if (server != "." && !string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(server, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Only the local machine can be queried, not " + server + ".");
            }
            List<ManagementObject> found = new List<ManagementObject>();
            foreach (Dictionary<string, object> props in LinuxWmiClasses.GetInstances(query.ClassName))
            {
                if (query.Matches(props))
                {
                    found.Add(new ManagementObject(props, query.SelectedProperties));
                }
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }
    }
}
