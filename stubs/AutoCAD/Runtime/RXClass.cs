// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Runtime class descriptions (RXClass) and LISP types.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Describes the class of a drawing object: its CAD class name (e.g. AcDbPolyline) and its DXF name
    /// (e.g. LWPOLYLINE). One instance per .NET type (GetClass).
    /// </summary>
    public partial class RXClass
    {
        // .NET type name -> (CAD class name, DXF name) for the types whose names don't follow "AcDb" + name.
        private static readonly Dictionary<string, string[]> s_names = new Dictionary<string, string[]>
        {
            { "Polyline", new[] { "AcDbPolyline", "LWPOLYLINE" } },
            { "Polyline2d", new[] { "AcDb2dPolyline", "POLYLINE" } },
            { "Polyline3d", new[] { "AcDb3dPolyline", "POLYLINE" } },
            { "Vertex2d", new[] { "AcDb2dVertex", "VERTEX" } },
            { "PolylineVertex3d", new[] { "AcDb3dPolylineVertex", "VERTEX" } },
            { "BlockReference", new[] { "AcDbBlockReference", "INSERT" } },
            { "DBText", new[] { "AcDbText", "TEXT" } },
            { "MText", new[] { "AcDbMText", "MTEXT" } },
            { "DBPoint", new[] { "AcDbPoint", "POINT" } },
            { "AttributeDefinition", new[] { "AcDbAttributeDefinition", "ATTDEF" } },
            { "AttributeReference", new[] { "AcDbAttribute", "ATTRIB" } },
            { "RasterImage", new[] { "AcDbRasterImage", "IMAGE" } },
            { "RasterImageDef", new[] { "AcDbRasterImageDef", "IMAGEDEF" } },
            { "Table", new[] { "AcDbTable", "ACAD_TABLE" } },
            { "DBDictionary", new[] { "AcDbDictionary", "DICTIONARY" } },
            { "Xrecord", new[] { "AcDbXrecord", "XRECORD" } },
            { "BlockTableRecord", new[] { "AcDbBlockTableRecord", "BLOCK_RECORD" } },
            { "LayerTableRecord", new[] { "AcDbLayerTableRecord", "LAYER" } },
            { "TextStyleTableRecord", new[] { "AcDbTextStyleTableRecord", "STYLE" } },
            { "LinetypeTableRecord", new[] { "AcDbLinetypeTableRecord", "LTYPE" } },
            { "ViewTableRecord", new[] { "AcDbViewTableRecord", "VIEW" } },
            { "RegAppTableRecord", new[] { "AcDbRegAppTableRecord", "APPID" } },
            { "MlineStyle", new[] { "AcDbMlineStyle", "MLINESTYLE" } },
            { "DrawOrderTable", new[] { "AcDbSortentsTable", "SORTENTSTABLE" } },
        };

        private static readonly Dictionary<Type, RXClass> s_classes = new Dictionary<Type, RXClass>();

        private RXClass(Type type)
        {
            Type = type;
            if (s_names.TryGetValue(type.Name, out var names))
            {
                Name = names[0];
                DxfName = names[1];
            }
            else
            {
                Name = "AcDb" + type.Name;
                DxfName = type.Name.ToUpperInvariant();
            }
        }

        /// <summary>The .NET type this class describes.</summary>
        public Type Type { get; }

        /// <summary>The CAD class name, e.g. AcDbPolyline.</summary>
        public string Name { get; }

        /// <summary>The DXF name, e.g. LWPOLYLINE.</summary>
        public string DxfName { get; }

        /// <summary>The one RXClass of a .NET type.</summary>
        public static RXClass GetClass(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            lock (s_classes)
            {
                if (!s_classes.TryGetValue(type, out var c))
                {
                    c = new RXClass(type);
                    s_classes[type] = c;
                }
                return c;
            }
        }
    }

    /// <summary>The type codes of values passed between LISP and .NET in a ResultBuffer.</summary>
    public enum LispDataType
    {
        None = 5000,
        Double = 5001,
        Point2d = 5002,
        Int16 = 5003,
        Angle = 5004,
        Text = 5005,
        ObjectId = 5006,
        SelectionSet = 5007,
        Orientation = 5008,
        Point3d = 5009,
        Int32 = 5010,
        Void = 5014,
        ListBegin = 5016,
        ListEnd = 5017,
        DottedPair = 5018,
        Nil = 5019,
        T_atom = 5021,
    }
}
