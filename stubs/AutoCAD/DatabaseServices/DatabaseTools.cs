// Stand-in for the CAD system's .NET API: drawing-wide services (working drawing, purge, linetype files, saving).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Services of the host application to the drawings.</summary>
    public static partial class HostApplicationServices
    {
        /// <summary>
        /// The drawing that new objects take their defaults from (current layer, text style ...) and
        /// that LayoutManager.Current works on; the active document's drawing unless set otherwise.
        /// </summary>
        public static Database WorkingDatabase
        {
            get => s_workingDatabase;
            set => s_workingDatabase = value;
        }

        private static Database s_workingDatabase;
    }

    /// <summary>Security settings of a saved drawing (the stand-in keeps none).</summary>
    public partial struct SecurityParameters { }

    /// <summary>A list of objects (not ids), e.g. the pieces of an exploded entity.</summary>
    public partial class DBObjectCollection : IEnumerable<DBObject>, IDisposable
    {
        private readonly List<DBObject> m_objects = new List<DBObject>();

        public DBObjectCollection() { }

        public int Count => m_objects.Count;

        public DBObject this[int index]
        {
            get => m_objects[index];
            set => m_objects[index] = value;
        }

        public int Add(DBObject value)
        {
            m_objects.Add(value);
            return m_objects.Count - 1;
        }

        public IEnumerator<DBObject> GetEnumerator() => m_objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }

    public partial class Database
    {
        /// <summary>The drawing's security settings (none in the stand-in).</summary>
        public SecurityParameters SecurityParameters => default(SecurityParameters);

        /// <summary>Saves the drawing; bakAndRename keeps the file it replaces as .bak.</summary>
        public void SaveAs(string fileName, bool bakAndRename, DwgVersion version, SecurityParameters security)
        {
            string path = ToLocalPath(fileName);
            if (bakAndRename && File.Exists(path))
            {
                string bak = Path.ChangeExtension(path, ".bak");
                File.Copy(path, bak, true);
            }
            SaveAs(fileName, version);
        }

        // ---- purge ----

        /// <summary>
        /// Leaves in ids only the objects nothing refers to (they may be erased). Layer 0, Defpoints,
        /// the linetypes ByBlock/ByLayer/Continuous, the Standard text style, the layout blocks, the
        /// current layer, linetype and text style always stay referenced.
        /// </summary>
        public void Purge(ObjectIdCollection ids)
        {
            if (ids == null) throw Error(ErrorStatus.NullObjectPointer, "No ids.");
            HashSet<ObjectId> referenced = ReferencedIds();
            var live = m_objects.Values.Where(o => !o.IsErased).ToList();
            var layerNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var linetypeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var appNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DBObject o in live)
            {
                foreach (var app in o.m_xdata) appNames.Add(app.Key);
                if (o is Entity e)
                {
                    string layer = SafeGet(() => e.Layer);
                    if (layer != null) layerNames.Add(layer);
                    string linetype = SafeGet(() => e.Linetype);
                    if (linetype != null) linetypeNames.Add(linetype);
                }
            }
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                ObjectId id = ids[i];
                DBObject obj = id.Target;
                bool keep = obj == null || obj.IsErased || referenced.Contains(id);
                if (!keep && obj is LayerTableRecord layerRec)
                {
                    keep = layerNames.Contains(layerRec.Name) || layerRec.Name == "0" || layerRec.Name.Equals("Defpoints", StringComparison.OrdinalIgnoreCase);
                }
                else if (!keep && obj is LinetypeTableRecord ltRec)
                {
                    keep = linetypeNames.Contains(ltRec.Name) || new[] { "ByBlock", "ByLayer", "Continuous" }.Contains(ltRec.Name, StringComparer.OrdinalIgnoreCase);
                }
                else if (!keep && obj is TextStyleTableRecord tsRec)
                {
                    keep = tsRec.Name.Equals("Standard", StringComparison.OrdinalIgnoreCase);
                }
                else if (!keep && obj is BlockTableRecord btr)
                {
                    keep = btr.IsLayout;
                }
                else if (!keep && obj is RegAppTableRecord appRec)
                {
                    keep = appNames.Contains(appRec.Name) || appRec.Name.Equals("ACAD", StringComparison.OrdinalIgnoreCase);
                }
                if (keep) ids.RemoveAt(i);
            }
        }

        private static string SafeGet(Func<string> get)
        {
            try
            {
                return get();
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        // The ids that the live objects and the header name (ObjectId properties other than the owner's
        // own lists), e.g. a layer's linetype, a block reference's block, the current layer.
        private HashSet<ObjectId> ReferencedIds()
        {
            var result = new HashSet<ObjectId> { Clayer, Celtype, Textstyle, CmlstyleID };
            var skip = new HashSet<string> { "ObjectId", "OwnerId", "ExtensionDictionary", "Id", "DrawOrderTableId" };
            var propertiesByType = new Dictionary<Type, PropertyInfo[]>();
            foreach (DBObject o in m_objects.Values.Where(o => !o.IsErased).ToList())
            {
                Type t = o.GetType();
                if (!propertiesByType.TryGetValue(t, out PropertyInfo[] props))
                {
                    props = t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .Where(p => p.PropertyType == typeof(ObjectId) && p.CanRead && p.GetIndexParameters().Length == 0 && !skip.Contains(p.Name))
                        .ToArray();
                    propertiesByType[t] = props;
                }
                foreach (PropertyInfo p in props)
                {
                    try
                    {
                        var id = (ObjectId)p.GetValue(o);
                        // A table's or dictionary's own entries are not references.
                        DBObject target = id.Target;
                        if (target != null && target.OwnerId != o.ObjectId) result.Add(id);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            return result;
        }

        // ---- linetype files ----

        /// <summary>
        /// Loads a linetype (a name, or "*" for all) from a .lin file: "*NAME,description" followed by
        /// "A,dash,gap,..." (positive dash, negative gap, 0 dot; [..] shape and text parts are left out).
        /// The file is looked up as given, then by name (any case) in the drawing's folder, the current
        /// folder, the application folder and the folders of the loaded assemblies.
        /// </summary>
        public void LoadLineTypeFile(string ltypeName, string filename)
        {
            string path = FindSupportFile(filename);
            if (path == null) throw Error(ErrorStatus.FileNotFound, filename);
            var linetypes = m_linetypeTableId.Target as LinetypeTable;
            if (linetypes == null) throw Error(ErrorStatus.NullObjectId, "The drawing has no linetype table.");
            bool all = ltypeName == "*";
            bool found = false;
            foreach (var def in ReadLinFile(path))
            {
                if (!all && !string.Equals(def.Key, ltypeName, StringComparison.OrdinalIgnoreCase)) continue;
                found = true;
                if (linetypes.Has(def.Key))
                {
                    if (all) continue;
                    throw Error(ErrorStatus.DuplicateRecordName, "Linetype " + def.Key + " is already loaded.");
                }
                var rec = new LinetypeTableRecord { Name = def.Key, AsciiDescription = def.Value.Item1 };
                rec.Dashes = def.Value.Item2;
                linetypes.Add(rec);
            }
            if (!found) throw Error(ErrorStatus.KeyNotFound, "Linetype " + ltypeName + " is not in " + filename + ".");
        }

        private static List<KeyValuePair<string, Tuple<string, List<double>>>> ReadLinFile(string path)
        {
            var result = new List<KeyValuePair<string, Tuple<string, List<double>>>>();
            string name = null, description = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int comment = line.IndexOf(";;", StringComparison.Ordinal);
                if (comment >= 0) line = line.Substring(0, comment).Trim();
                if (line.Length == 0) continue;
                if (line.StartsWith("*", StringComparison.Ordinal))
                {
                    int comma = line.IndexOf(',');
                    name = (comma < 0 ? line.Substring(1) : line.Substring(1, comma - 1)).Trim();
                    description = comma < 0 ? "" : line.Substring(comma + 1).Trim();
                }
                else if (name != null && (line.StartsWith("A", StringComparison.OrdinalIgnoreCase)))
                {
                    // Leave out the [..] shape and text parts.
                    var plain = new System.Text.StringBuilder();
                    int depth = 0;
                    foreach (char c in line)
                    {
                        if (c == '[') depth++;
                        else if (c == ']') depth--;
                        else if (depth == 0) plain.Append(c);
                    }
                    var dashes = new List<double>();
                    foreach (string part in plain.ToString().Split(',').Skip(1))
                    {
                        if (double.TryParse(part.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) dashes.Add(d);
                    }
                    result.Add(new KeyValuePair<string, Tuple<string, List<double>>>(name, Tuple.Create(description, dashes)));
                    name = null;
                }
            }
            return result;
        }

        /// <summary>Finds a support file (linetype file ...) as described at LoadLineTypeFile, or null.</summary>
        internal string FindSupportFile(string fileName)
        {
            string local = ToLocalPath(fileName);
            if (File.Exists(fileName)) return fileName;
            if (File.Exists(local)) return local;
            string bare = Path.GetFileName(local);
            var folders = new List<string>();
            if (!string.IsNullOrEmpty(Filename)) folders.Add(Path.GetDirectoryName(Path.GetFullPath(Filename)));
            folders.Add(Environment.CurrentDirectory);
            folders.Add(AppDomain.CurrentDomain.BaseDirectory);
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    if (!a.IsDynamic && !string.IsNullOrEmpty(a.Location)) folders.Add(Path.GetDirectoryName(a.Location));
                }
                catch (System.Exception)
                {
                }
            }
            foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)).Distinct())
            {
                string exact = Path.Combine(folder, bare);
                if (File.Exists(exact)) return exact;
                string any = Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), bare, StringComparison.OrdinalIgnoreCase));
                if (any != null) return any;
            }
            return null;
        }
    }
}
