// Stand-in for the CAD system's .NET API: the named text values of one object in the stand-in's drawing file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// The values of one object in the stand-in's drawing file (see DrawingFile.cs): named text values,
    /// kept in the order they were set. The Set*/Get* helpers format and parse values (invariant culture);
    /// each Get* returns its default when the key is missing. A list is written as key.0, key.1, ...
    /// </summary>
    public sealed partial class DrawingFields
    {
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        private readonly List<string> m_keys = new List<string>();

        internal DrawingFields(Database database) { Database = database; }

        /// <summary>The drawing the object is read into / written from (resolves ObjectIds by handle).</summary>
        public Database Database { get; internal set; }

        // Turns a handle into an id when the values come from another drawing (copying objects).
        internal Func<long, ObjectId> Resolver { get; set; }

        /// <summary>A copy of the values that resolves handles through the given function.</summary>
        internal DrawingFields WithResolver(Database database, Func<long, ObjectId> resolver)
        {
            var copy = new DrawingFields(database) { Resolver = resolver };
            foreach (string key in m_keys) copy.Set(key, m_values[key]);
            return copy;
        }

        /// <summary>The keys in the order they were set.</summary>
        public IEnumerable<string> Keys => m_keys;

        public void Set(string key, string value)
        {
            if (!m_values.ContainsKey(key)) m_keys.Add(key);
            m_values[key] = value;
        }

        public string Get(string key) => m_values.TryGetValue(key, out var v) ? v : null;

        public bool Has(string key) => m_values.ContainsKey(key);

        public void Remove(string key)
        {
            if (m_values.Remove(key)) m_keys.Remove(key);
        }

        // ---- plain values ----

        /// <summary>A string (null writes nothing; newlines are escaped in the file).</summary>
        public void SetString(string key, string value)
        {
            if (value == null) Remove(key);
            else Set(key, value);
        }

        public string GetString(string key, string defaultValue = null) => Get(key) ?? defaultValue;

        public void SetDouble(string key, double value) { Set(key, FormatDouble(value)); }

        public double GetDouble(string key, double defaultValue = 0.0)
        {
            string s = Get(key);
            return s == null ? defaultValue : ParseDouble(s);
        }

        public void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public int GetInt(string key, int defaultValue = 0)
        {
            string s = Get(key);
            return s == null ? defaultValue : int.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public void SetBool(string key, bool value) { Set(key, FormatBool(value)); }

        public bool GetBool(string key, bool defaultValue = false)
        {
            string s = Get(key);
            return s == null ? defaultValue : ParseBool(s);
        }

        /// <summary>An enum value, written by name (e.g. MiddleCenter; flags as "A, B").</summary>
        public void SetEnum<T>(string key, T value) where T : struct { Set(key, value.ToString()); }

        public T GetEnum<T>(string key, T defaultValue = default(T)) where T : struct
        {
            string s = Get(key);
            return s == null ? defaultValue : (T)Enum.Parse(typeof(T), s.Trim(), true);
        }

        // ---- geometry ----

        public void SetPoint3d(string key, Point3d value) { Set(key, FormatPoint3d(value)); }

        public Point3d GetPoint3d(string key, Point3d defaultValue = default(Point3d))
        {
            string s = Get(key);
            return s == null ? defaultValue : ParsePoint3d(s);
        }

        public void SetPoint2d(string key, Point2d value) { Set(key, FormatPoint2d(value)); }

        public Point2d GetPoint2d(string key, Point2d defaultValue = default(Point2d))
        {
            string s = Get(key);
            return s == null ? defaultValue : ParsePoint2d(s);
        }

        public void SetVector3d(string key, Vector3d value) { Set(key, FormatVector3d(value)); }

        public Vector3d GetVector3d(string key, Vector3d defaultValue = default(Vector3d))
        {
            string s = Get(key);
            return s == null ? defaultValue : ParseVector3d(s);
        }

        /// <summary>Several numbers in one value, separated by spaces.</summary>
        public void SetDoubles(string key, IEnumerable<double> values) { Set(key, FormatDoubles(values)); }

        public double[] GetDoubles(string key)
        {
            string s = Get(key);
            return s == null ? new double[0] : ParseDoubles(s);
        }

        // ---- references ----

        /// <summary>An ObjectId, written as the object's handle (hex; 0 for ObjectId.Null).</summary>
        public void SetId(string key, ObjectId id) { Set(key, FormatHandle(id)); }

        /// <summary>The ObjectId of the handle in this drawing (ObjectId.Null when missing or unknown).</summary>
        public ObjectId GetId(string key)
        {
            string s = Get(key);
            return s == null ? ObjectId.Null : ParseId(s);
        }

        // ---- lists: key.0, key.1, ... ----

        public void SetList<T>(string key, IEnumerable<T> items, Func<T, string> format)
        {
            ClearList(key);
            int i = 0;
            foreach (T item in items)
            {
                Set(key + "." + i.ToString(CultureInfo.InvariantCulture), format(item));
                i++;
            }
        }

        public List<T> GetList<T>(string key, Func<string, T> parse)
        {
            var list = new List<T>();
            for (int i = 0; ; i++)
            {
                string s = Get(key + "." + i.ToString(CultureInfo.InvariantCulture));
                if (s == null) break;
                list.Add(parse(s));
            }
            return list;
        }

        /// <summary>Number of items of a list.</summary>
        public int GetListCount(string key)
        {
            int i = 0;
            while (Has(key + "." + i.ToString(CultureInfo.InvariantCulture))) i++;
            return i;
        }

        private void ClearList(string key)
        {
            foreach (string k in m_keys.Where(k => k.StartsWith(key + ".", StringComparison.Ordinal)).ToList())
            {
                string rest = k.Substring(key.Length + 1);
                if (rest.Length > 0 && rest.All(char.IsDigit)) Remove(k);
            }
        }

        public void SetStrings(string key, IEnumerable<string> items) { SetList(key, items, s => s ?? ""); }
        public List<string> GetStrings(string key) => GetList(key, s => s);
        public void SetDoubleList(string key, IEnumerable<double> items) { SetList(key, items, FormatDouble); }
        public List<double> GetDoubleList(string key) => GetList(key, ParseDouble);
        public void SetPoint3ds(string key, IEnumerable<Point3d> items) { SetList(key, items, FormatPoint3d); }
        public List<Point3d> GetPoint3ds(string key) => GetList(key, ParsePoint3d);
        public void SetIds(string key, IEnumerable<ObjectId> items) { SetList(key, items, FormatHandle); }
        public List<ObjectId> GetIds(string key) => GetList(key, ParseId);

        // ---- formatting and parsing of single values (for composite values of a class) ----

        public static string FormatDouble(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        public static double ParseDouble(string text) => double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

        public static string FormatBool(bool value) => value ? "true" : "false";

        public static bool ParseBool(string text)
        {
            string s = text.Trim();
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Numbers separated by single spaces.</summary>
        public static string FormatDoubles(IEnumerable<double> values) => string.Join(" ", values.Select(FormatDouble));

        public static double[] ParseDoubles(string text) =>
            text.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseDouble).ToArray();

        public static string FormatPoint3d(Point3d p) => FormatDoubles(new[] { p.X, p.Y, p.Z });

        public static Point3d ParsePoint3d(string text)
        {
            double[] v = ParseDoubles(text);
            return new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0.0);
        }

        public static string FormatPoint2d(Point2d p) => FormatDoubles(new[] { p.X, p.Y });

        public static Point2d ParsePoint2d(string text)
        {
            double[] v = ParseDoubles(text);
            return new Point2d(v[0], v[1]);
        }

        public static string FormatVector3d(Vector3d v) => FormatDoubles(new[] { v.X, v.Y, v.Z });

        public static Vector3d ParseVector3d(string text)
        {
            double[] v = ParseDoubles(text);
            return new Vector3d(v[0], v[1], v.Length > 2 ? v[2] : 0.0);
        }

        /// <summary>The handle of an ObjectId in hex ("0" for ObjectId.Null).</summary>
        public static string FormatHandle(ObjectId id) => id.IsNull ? "0" : id.Handle.Value.ToString("X", CultureInfo.InvariantCulture);

        /// <summary>The ObjectId of a hex handle in this drawing.</summary>
        public ObjectId ParseId(string text)
        {
            long h = long.Parse(text.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (h == 0) return ObjectId.Null;
            if (Resolver != null) return Resolver(h);
            return Database == null ? ObjectId.Null : Database.GetObjectIdOfHandle(h);
        }
    }
}
