// Stand-in for the CAD system's .NET API: the stand-in's drawing file (plain text), read by
// Database.ReadDwgFile and written by Database.SaveAs.
//
// THE DRAWING FILE FORMAT (plain UTF-8 text; the stand-in reads and writes only this, not real DWG):
//
//   STANDIN-DRAWING 1                       first line: format name and version
//   HEADER                                  the drawing's header block:
//   blockTable=1                              ids of the tables and of the named objects dictionary
//   layerTable=2 ... namedObjects=6           (hex handles; 0 = none)
//   CLAYER=9                                  header values (system variables) by name
//   LTSCALE=1                                 (ids as hex handles, numbers in invariant culture)
//                                           a blank line ends a block (so does the next
//                                             HEADER, OBJECT or END line)
//   OBJECT LayerTableRecord 9 owner=2       one block per object: class name (of namespace
//   name=0                                    Autodesk.AutoCAD.DatabaseServices), handle (hex),
//   color=aci 7                               owner's handle (hex, 0 = none), then key=value lines
//   linetype=8                                written by the class's SaveFields (base class first)
//
//   END                                     last line (optional)
//
// Rules of the key=value lines:
//   - A line is split at its first '='; the key is before, the value after (kept as is, spaces too).
//   - In values, backslash escapes: \\ is a backslash, \n a line feed, \r a carriage return.
//   - Numbers use the invariant culture ("R" round-trip format for doubles); bools are true/false.
//   - Points and vectors are numbers separated by spaces: "x y z" (Point3d, Vector3d), "x y" (Point2d).
//   - An ObjectId is the hex handle of its object (0 for ObjectId.Null); handles are resolved after
//     every object of the file was created, so an object may name objects further down the file.
//   - Enums are written by name (e.g. lineWeight=ByLayer, or "A, B" for flags).
//   - Colours: bylayer, byblock, "aci N" or "rgb R G B"; transparency: bylayer, byblock, "alpha N".
//   - A list is written as key.0, key.1, ... (one line per item, no gaps); e.g. a block's entities are
//     entity.0=1F, entity.1=20 and a dictionary's entries key.N (name) with value.N (handle).
//   - XData and xrecord data are lists (xdata.N, data.N) of "<DXF code> <kind> <value>", kind being
//     s string, d double, h short, i int, l long, b bool, p Point3d, q Point2d, v Vector3d,
//     id ObjectId (hex handle), n no value; e.g. xdata.0=1001 s SKAITOP2_KODAS, xdata.1=1000 s 5101.
//   - Every DBObject may have extensionDictionary=<handle> and xdata.N lines.
//   - Lines starting with '#' are comments. Keys a class does not know are ignored; a missing key
//     gives the class's default value, so a file written by hand may leave out most values.
//   - Erased objects are not written, nor objects whose owner is not written.
//   - The header may leave out the table ids (then the first table of each class is taken) and
//     currentLayout (the handle of the current Layout; model space when left out).
// An object is created from its class name by the class's parameterless constructor (it may be
// non-public), added to the drawing under its handle, and then given its values by LoadFields.
//
// Keys of the database classes (the entity classes document theirs in their own files):
//   BlockTable, LayerTable, LinetypeTable, TextStyleTable, RegAppTable: record.N (the records)
//   BlockTableRecord: name, origin, layout (its Layout, model and paper spaces), entity.N, blockScaling
//   LayerTableRecord: name, color, lineWeight, linetype, off, frozen, hidden (description = XData of
//     AcAecLayerStandard); LinetypeTableRecord: name, description, dashes ("1.5 -0.5 0 -0.5");
//   TextStyleTableRecord: name, fileName, textSize, xScale; RegAppTableRecord: name;
//   ViewTableRecord: name, center, height, width, target, direction, twist
//   DBDictionary: key.N with value.N; Xrecord: data.N; Layout: layoutName, tabOrder, block;
//   MlineStyle: name, offsets; TableStyle: name, textStyle.<Row>, textHeight.<Row>, alignment.<Row>,
//     dataType.<Row>, unitType.<Row> (Row = TitleRow, HeaderRow, DataRow), margin.<cell style>.<Top|...>;
//   DrawOrderTable (in a block's extension dictionary under ACAD_SORTENTS): entity.N (bottom first)
//
// A minimal drawing written by hand:
//   STANDIN-DRAWING 1
//   OBJECT BlockTable 1 owner=0
//   record.0=10
//
//   OBJECT LayerTable 2 owner=0
//   record.0=20
//
//   OBJECT LayerTableRecord 20 owner=2
//   name=0
//
//   OBJECT BlockTableRecord 10 owner=1
//   name=*Model_Space
//   entity.0=30
//
//   OBJECT Line 30 owner=10
//   layer=0
//   start=0 0 0
//   end=10 5 0
//   END
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The version of the drawing file to write (the stand-in writes its own text format).</summary>
    public enum DwgVersion
    {
        Current = 0,
        AC1027 = 29,
    }

    public partial class Database
    {
        internal const string FileSignature = "STANDIN-DRAWING";
        internal const int FileFormatVersion = 1;

        /// <summary>
        /// Reads a drawing file of the stand-in (the text format described in DrawingFile.cs) into this
        /// drawing, replacing what it held. A path written with '\' also works where '/' separates folders.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare shareMode, bool allowCPConversion, string password)
        {
            string path = ResolvePath(fileName);
            if (!File.Exists(path)) throw Error(ErrorStatus.FileNotFound, fileName);
            if (TransactionManager.NumberOfActiveTransactions > 0) throw Error(ErrorStatus.InvalidInput, "A transaction is active.");
            string text;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, shareMode | FileShare.Read))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            ReadDrawingText(text, fileName);
            Filename = Path.GetFullPath(path);
            m_modified = false;
        }

        /// <summary>The whole file was read by ReadDwgFile; nothing is left to load.</summary>
        public void CloseInput(bool closeFile) { }

        /// <summary>Writes the drawing to a file of the stand-in's text format (whatever the version).</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            string path = ToLocalPath(fileName);
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) throw Error(ErrorStatus.FileAccessErr, "No folder " + dir);
            File.WriteAllText(path, WriteDrawingText(), new UTF8Encoding(false));
            Filename = Path.GetFullPath(path);
            m_modified = false;
        }

        // ---- paths ----

        /// <summary>The path with '\' turned into the local folder separator when that is '/'.</summary>
        internal static string ToLocalPath(string fileName)
        {
            if (fileName == null) throw Error(ErrorStatus.InvalidInput, "No file name.");
            return Path.DirectorySeparatorChar == '/' ? fileName.Replace('\\', '/') : fileName;
        }

        internal static string ResolvePath(string fileName)
        {
            if (fileName == null) throw Error(ErrorStatus.InvalidInput, "No file name.");
            if (File.Exists(fileName)) return fileName;
            return ToLocalPath(fileName);
        }

        // ---- writing ----

        internal string WriteDrawingText()
        {
            var sb = new StringBuilder();
            sb.Append(FileSignature).Append(' ').Append(FileFormatVersion.ToString(CultureInfo.InvariantCulture)).Append('\n');

            var header = new DrawingFields(this);
            header.SetId("blockTable", m_blockTableId);
            header.SetId("layerTable", m_layerTableId);
            header.SetId("linetypeTable", m_linetypeTableId);
            header.SetId("textStyleTable", m_textStyleTableId);
            header.SetId("regAppTable", m_regAppTableId);
            header.SetId("namedObjects", m_namedObjectsDictionaryId);
            SaveHeader(header);
            sb.Append("HEADER\n");
            WriteFields(sb, header);
            sb.Append('\n');

            var written = new Dictionary<long, bool>();
            foreach (long handle in m_objects.Keys.OrderBy(h => h))
            {
                DBObject obj = m_objects[handle];
                if (!IsWritten(obj, written)) continue;
                var fields = new DrawingFields(this);
                obj.SaveFields(fields);
                sb.Append("OBJECT ").Append(obj.GetType().Name).Append(' ').Append(handle.ToString("X", CultureInfo.InvariantCulture))
                  .Append(" owner=").Append(DrawingFields.FormatHandle(obj.OwnerId)).Append('\n');
                WriteFields(sb, fields);
                sb.Append('\n');
            }
            sb.Append("END\n");
            return sb.ToString();
        }

        // An object is written when it is not erased and its owner (if any) is written.
        private bool IsWritten(DBObject obj, Dictionary<long, bool> memo)
        {
            if (memo.TryGetValue(obj.m_handle, out bool known)) return known;
            memo[obj.m_handle] = false;   // guards against ownership loops
            bool result = !obj.IsErased;
            if (result && !obj.OwnerId.IsNull)
            {
                DBObject owner = obj.OwnerId.Database == this ? GetObjectOfHandle(obj.OwnerId.HandleValue) : null;
                result = owner != null && IsWritten(owner, memo);
            }
            memo[obj.m_handle] = result;
            return result;
        }

        private static void WriteFields(StringBuilder sb, DrawingFields fields)
        {
            foreach (string key in fields.Keys)
            {
                string value = fields.Get(key);
                if (value == null) continue;
                sb.Append(key).Append('=').Append(Escape(value)).Append('\n');
            }
        }

        internal static string Escape(string value)
        {
            if (value.IndexOfAny(new[] { '\\', '\n', '\r' }) < 0) return value;
            return value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        internal static string Unescape(string value)
        {
            if (value.IndexOf('\\') < 0) return value;
            var sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    char n = value[++i];
                    sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        // ---- reading ----

        private sealed class ObjectBlock
        {
            public string ClassName;
            public long Handle;
            public long Owner;
            public DrawingFields Fields;
            public DBObject Object;
            public int Line;
        }

        internal void ReadDrawingText(string text, string fileName)
        {
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            int i = 0;
            while (i < lines.Length && (lines[i].Trim().Length == 0 || lines[i].StartsWith("#", StringComparison.Ordinal))) i++;
            if (i >= lines.Length || !lines[i].Trim().StartsWith(FileSignature, StringComparison.Ordinal))
                throw Error(ErrorStatus.FilerError, fileName + " is not a drawing of the stand-in (first line must be \"" + FileSignature + " 1\").");
            i++;

            DrawingFields header = null;
            var blocks = new List<ObjectBlock>();
            DrawingFields current = null;
            for (; i < lines.Length; i++)
            {
                string line = lines[i];
                string trimmed = line.Trim();
                if (trimmed.StartsWith("#", StringComparison.Ordinal)) continue;
                if (trimmed.Length == 0)
                {
                    current = null;
                    continue;
                }
                // HEADER, OBJECT and END lines also end the block before them.
                if (trimmed == "END") break;
                if (trimmed == "HEADER")
                {
                    header = current = new DrawingFields(this);
                    continue;
                }
                if (trimmed.StartsWith("OBJECT ", StringComparison.Ordinal))
                {
                    blocks.Add(ParseObjectLine(trimmed, i + 1, fileName));
                    current = blocks[blocks.Count - 1].Fields = new DrawingFields(this);
                    continue;
                }
                if (current == null)
                {
                    throw Error(ErrorStatus.FilerError, fileName + "(" + (i + 1) + "): expected HEADER, OBJECT or END, found \"" + trimmed + "\".");
                }
                int eq = line.IndexOf('=');
                if (eq <= 0) throw Error(ErrorStatus.FilerError, fileName + "(" + (i + 1) + "): expected key=value, found \"" + trimmed + "\".");
                current.Set(line.Substring(0, eq).Trim(), Unescape(line.Substring(eq + 1)));
            }

            // Replace the drawing's contents: create every object first, then give them their values.
            Clear();
            foreach (ObjectBlock block in blocks)
            {
                if (block.Handle == 0 || m_objects.ContainsKey(block.Handle))
                    throw Error(ErrorStatus.FilerError, fileName + "(" + block.Line + "): handle " + block.Handle.ToString("X") + " is 0 or used twice.");
                Type type = FindClass(block.ClassName);
                if (type == null) throw Error(ErrorStatus.FilerError, fileName + "(" + block.Line + "): unknown class " + block.ClassName + ".");
                DBObject obj;
                try
                {
                    obj = (DBObject)Activator.CreateInstance(type, true);
                }
                catch (System.Exception ex)
                {
                    throw Error(ErrorStatus.FilerError, fileName + "(" + block.Line + "): cannot create " + block.ClassName + ": " + ex.Message);
                }
                obj.m_writeEnabled = false;
                AddDBObject(obj, ObjectId.Null, block.Handle);
                block.Object = obj;
            }
            foreach (ObjectBlock block in blocks)
            {
                block.Object.m_ownerId = GetObjectIdOfHandle(block.Owner);
            }
            foreach (ObjectBlock block in blocks)
            {
                try
                {
                    block.Object.LoadFields(block.Fields);
                }
                catch (Runtime.Exception)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    throw Error(ErrorStatus.FilerError, fileName + "(" + block.Line + "): bad value in " + block.ClassName + ": " + ex.Message);
                }
                block.Object.m_writeEnabled = false;
            }
            if (header == null) header = new DrawingFields(this);
            m_blockTableId = header.GetId("blockTable");
            m_layerTableId = header.GetId("layerTable");
            m_linetypeTableId = header.GetId("linetypeTable");
            m_textStyleTableId = header.GetId("textStyleTable");
            m_regAppTableId = header.GetId("regAppTable");
            m_namedObjectsDictionaryId = header.GetId("namedObjects");
            // A hand-written file may leave the table ids out: take the first table of each class.
            if (m_blockTableId.IsNull) m_blockTableId = FirstOfClass<BlockTable>();
            if (m_layerTableId.IsNull) m_layerTableId = FirstOfClass<LayerTable>();
            if (m_linetypeTableId.IsNull) m_linetypeTableId = FirstOfClass<LinetypeTable>();
            if (m_textStyleTableId.IsNull) m_textStyleTableId = FirstOfClass<TextStyleTable>();
            if (m_regAppTableId.IsNull) m_regAppTableId = FirstOfClass<RegAppTable>();
            if (m_namedObjectsDictionaryId.IsNull)
                m_namedObjectsDictionaryId = m_objects.Values.Where(o => o is DBDictionary && o.OwnerId.IsNull).Select(o => o.ObjectId).FirstOrDefault();
            LoadHeader(header);
            if (m_currentLayoutId.IsNull)
            {
                var blocksTable = m_blockTableId.Target as BlockTable;
                var model = blocksTable?.Find(BlockTableRecord.ModelSpace) as BlockTableRecord;
                if (model != null) m_currentLayoutId = model.LayoutId;
            }
        }

        private ObjectId FirstOfClass<T>() where T : DBObject =>
            m_objects.Values.Where(o => o.GetType() == typeof(T) && !o.IsErased).OrderBy(o => o.m_handle).Select(o => o.ObjectId).FirstOrDefault();

        private static ObjectBlock ParseObjectLine(string line, int lineNumber, string fileName)
        {
            // OBJECT <ClassName> <handle> owner=<handle>
            string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3) throw Error(ErrorStatus.FilerError, fileName + "(" + lineNumber + "): expected \"OBJECT <class> <handle> owner=<handle>\".");
            var block = new ObjectBlock { ClassName = parts[1], Line = lineNumber };
            try
            {
                block.Handle = long.Parse(parts[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                foreach (string part in parts.Skip(3))
                {
                    if (part.StartsWith("owner=", StringComparison.Ordinal))
                        block.Owner = long.Parse(part.Substring(6), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
                throw Error(ErrorStatus.FilerError, fileName + "(" + lineNumber + "): handles are hex numbers.");
            }
            return block;
        }

        /// <summary>The DBObject class of a name (short name of this namespace, or a full name).</summary>
        internal static Type FindClass(string name)
        {
            var assembly = typeof(DBObject).Assembly;
            Type t = assembly.GetType("Autodesk.AutoCAD.DatabaseServices." + name) ?? assembly.GetType(name);
            if (t == null)
            {
                t = assembly.GetTypes().FirstOrDefault(x => x.Name == name && typeof(DBObject).IsAssignableFrom(x));
            }
            return t != null && typeof(DBObject).IsAssignableFrom(t) && !t.IsAbstract ? t : null;
        }
    }
}
