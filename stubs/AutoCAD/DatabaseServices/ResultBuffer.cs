// Stand-in for the CAD system's .NET API: typed values (DXF code + value), result buffers and DXF codes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The DXF group codes that the plug-in names (with their DXF numbers).</summary>
    public enum DxfCode
    {
        /// <summary>
        /// This stub defines only a few group codes, while AutoCAD's DxfCode enum names many more,
        /// so a code not listed here has no name and must be written as its number.
        /// </summary>
        Operator = -4,
        Start = 0,
        Text = 1,
        BlockName = 2,
        LinetypeName = 6,
        LayerName = 8,
        Visibility = 60,
        Int32 = 90,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
    }

    /// <summary>One value with its DXF group code.</summary>
    public partial struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        internal TypedValue(int typeCode)
        {
            TypeCode = (short)typeCode;
            Value = null;
        }

        public short TypeCode { get; }

        public object Value { get; }

        public override string ToString() =>
            "(" + TypeCode.ToString(CultureInfo.InvariantCulture) + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";
    }

    /// <summary>A list of typed values (XData, xrecord data, LISP arguments, selection filters).</summary>
    public partial class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        private readonly List<TypedValue> m_values = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values)
        {
            if (values != null) m_values.AddRange(values);
        }

        public void Add(TypedValue value) { m_values.Add(value); }

        public TypedValue[] AsArray() => m_values.ToArray();

        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(m_values);

        IEnumerator<TypedValue> IEnumerable<TypedValue>.GetEnumerator() => m_values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_values.GetEnumerator();

        /// <summary>
        /// Dispose does nothing in this stub, while AutoCAD's ResultBuffer is a wrapper whose
        /// Dispose releases the native result buffer chain it holds.
        /// </summary>
        public void Dispose() { }

        public override string ToString() => "(" + string.Join("", m_values.Select(v => v.ToString())) + ")";

        // ---- the drawing file: one value per line, "<code> <kind> <value>" ----
        // kinds: s string, d double, h short, i int, l long, b bool, p Point3d, q Point2d, v Vector3d,
        // id ObjectId (hex handle), n no value.

        internal static void SaveValues(DrawingFields fields, string key, IEnumerable<TypedValue> values)
        {
            fields.SetList(key, values, FormatValue);
        }

        internal static List<TypedValue> LoadValues(DrawingFields fields, string key) =>
            fields.GetList(key, text => ParseValue(fields, text));

        private static string FormatValue(TypedValue tv)
        {
            string code = tv.TypeCode.ToString(CultureInfo.InvariantCulture);
            object v = tv.Value;
            switch (v)
            {
                case null: return code + " n";
                case string s: return code + " s " + s;
                case double d: return code + " d " + DrawingFields.FormatDouble(d);
                case float f: return code + " d " + DrawingFields.FormatDouble(f);
                case short sh: return code + " h " + sh.ToString(CultureInfo.InvariantCulture);
                case int i: return code + " i " + i.ToString(CultureInfo.InvariantCulture);
                case long l: return code + " l " + l.ToString(CultureInfo.InvariantCulture);
                case bool b: return code + " b " + DrawingFields.FormatBool(b);
                case Point3d p: return code + " p " + DrawingFields.FormatPoint3d(p);
                case Point2d q: return code + " q " + DrawingFields.FormatPoint2d(q);
                case Vector3d vec: return code + " v " + DrawingFields.FormatVector3d(vec);
                case ObjectId id: return code + " id " + DrawingFields.FormatHandle(id);
                default: return code + " s " + Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        private static TypedValue ParseValue(DrawingFields fields, string text)
        {
            string[] parts = text.Split(new[] { ' ' }, 3);
            int code = int.Parse(parts[0], CultureInfo.InvariantCulture);
            string kind = parts.Length > 1 ? parts[1] : "n";
            string value = parts.Length > 2 ? parts[2] : "";
            switch (kind)
            {
                case "s": return new TypedValue(code, value);
                case "d": return new TypedValue(code, DrawingFields.ParseDouble(value));
                case "h": return new TypedValue(code, short.Parse(value, CultureInfo.InvariantCulture));
                case "i": return new TypedValue(code, int.Parse(value, CultureInfo.InvariantCulture));
                case "l": return new TypedValue(code, long.Parse(value, CultureInfo.InvariantCulture));
                case "b": return new TypedValue(code, DrawingFields.ParseBool(value));
                case "p": return new TypedValue(code, DrawingFields.ParsePoint3d(value));
                case "q": return new TypedValue(code, DrawingFields.ParsePoint2d(value));
                case "v": return new TypedValue(code, DrawingFields.ParseVector3d(value));
                case "id": return new TypedValue(code, fields.ParseId(value));
                default: return new TypedValue(code);
            }
        }
    }

    /// <summary>Walks the values of a ResultBuffer.</summary>
    public sealed partial class ResultBufferEnumerator : IEnumerator<TypedValue>
    {
        private readonly List<TypedValue> m_values;
        private int m_index = -1;

        internal ResultBufferEnumerator(List<TypedValue> values) { m_values = values.ToList(); }

        public TypedValue Current => m_values[m_index];

        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            if (m_index < m_values.Count) m_index++;
            return m_index < m_values.Count;
        }

        public void Reset() { m_index = -1; }

        public void Dispose() { }
    }
}
