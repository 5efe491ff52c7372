// Replacement for the ArcShapeFile shapefile reading library: ShapeFile, a record-by-record reader, handing the work on to NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;

namespace ArcShapeFile
{
    /// <summary>
    /// Reads a shapefile (.shp with its .dbf) one record at a time. Open reads every record that is
    /// not marked deleted and puts the reader on the first one; Fields, Vertices, Parts and the
    /// extents describe the current record, and MoveNext goes to the next.
    /// </summary>
    public partial class ShapeFile : IDisposable
    {
        private sealed class Record
        {
            internal object[] Values;
            internal Geometry Shape;
        }

        private readonly List<Record> records = new List<Record>();
        private string[] fieldNames = new string[0];
        private int current;

        public ShapeFile()
        {
            Fields = new List<Field>();
            Vertices = new List<Vertice>();
            Parts = new List<Part>();
        }

        /// <summary>Shape type of the file, from its header.</summary>
        public eShapeType ShapeType { get; private set; }

        /// <summary>Number of records (deleted ones not counted).</summary>
        public int RecordCount
        {
            get { return records.Count; }
        }

        /// <summary>Attribute fields of the current record, in file order, with their values.</summary>
        public List<Field> Fields { get; private set; }

        /// <summary>Every vertex of the current record, part after part.</summary>
        public List<Vertice> Vertices { get; private set; }

        /// <summary>Rings of a polygon or lines of a polyline, as ranges of Vertices; empty for points.</summary>
        public List<Part> Parts { get; private set; }

        /// <summary>Extents of the current record's shape.</summary>
        public double xMin { get; private set; }
        public double xMax { get; private set; }
        public double yMin { get; private set; }
        public double yMax { get; private set; }

        /// <summary>
        /// Reads the shapefile and goes to its first record. The reader never writes, so a
        /// file is always opened read-only, whatever readOnly says.
        /// </summary>
        public void Open(string fileName, bool readOnly)
        {
            records.Clear();
            ShapefileReaderOptions options = new ShapefileReaderOptions();
            // Rings are sorted into outers and holes by containment when their direction is wrong,
            // rather than the record being refused.
            options.GeometryBuilderMode = GeometryBuilderMode.FixInvalidShapes;
            using (ShapefileReader reader = Shapefile.OpenRead(fileName, options))
            {
                ShapeType = ToShapeType(reader.ShapeType);
                fieldNames = new string[reader.Fields.Count];
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    fieldNames[i] = reader.Fields[i].Name;
                }
                bool deleted;
                while (reader.Read(out deleted))
                {
                    if (deleted)
                    {
                        continue;
                    }
                    Record r = new Record();
                    r.Values = reader.Fields.GetValues();
                    r.Shape = reader.Geometry;
                    records.Add(r);
                }
            }
            current = 0;
            LoadCurrent();
        }

        /// <summary>Goes to the next record; past the last one the record state is empty.</summary>
        public void MoveNext()
        {
            if (current < records.Count)
            {
                current++;
            }
            LoadCurrent();
        }

        public void Dispose()
        {
            records.Clear();
            current = 0;
            LoadCurrent();
        }

        private void LoadCurrent()
        {
            Fields = new List<Field>();
            Vertices = new List<Vertice>();
            Parts = new List<Part>();
            xMin = xMax = yMin = yMax = 0;
            if (current >= records.Count)
            {
                return;
            }
            Record r = records[current];
            for (int i = 0; i < fieldNames.Length; i++)
            {
                Fields.Add(new Field(fieldNames[i], r.Values[i]));
            }
            Geometry g = r.Shape;
            if (g == null || g.IsEmpty)
            {
                return;
            }
            Envelope env = g.EnvelopeInternal;
            xMin = env.MinX;
            xMax = env.MaxX;
            yMin = env.MinY;
            yMax = env.MaxY;
            AddGeometry(g);
        }

        private void AddGeometry(Geometry g)
        {
            if (g is Polygon)
            {
                Polygon poly = (Polygon)g;
                AddPart(poly.Shell, false, true);
                foreach (LinearRing hole in poly.Holes)
                {
                    AddPart(hole, true, true);
                }
            }
            else if (g is LineString)
            {
                AddPart((LineString)g, false, false);
            }
            else if (g is Point)
            {
                Vertices.Add(new Vertice(((Point)g).X, ((Point)g).Y));
            }
            else if (g is GeometryCollection)
            {
                // MultiPolygon, MultiLineString, MultiPoint: their members in order
                GeometryCollection gc = (GeometryCollection)g;
                for (int i = 0; i < gc.NumGeometries; i++)
                {
                    AddGeometry(gc.GetGeometryN(i));
                }
            }
        }

        private void AddPart(LineString line, bool isHole, bool isRing)
        {
            Part part = new Part();
            part.Begins = Vertices.Count;
            foreach (Coordinate c in line.Coordinates)
            {
                Vertices.Add(new Vertice(c.X, c.Y));
            }
            part.Ends = Vertices.Count - 1;
            part.IsHole = isHole;
            if (isRing && line.NumPoints >= 4)
            {
                // Area centroid of the ring; a ring enclosing no area has none.
                Polygon area = line.Factory.CreatePolygon(line.Coordinates);
                if (area.Area > 0)
                {
                    Point c = area.Centroid;
                    part.CentroidX = c.X;
                    part.CentroidY = c.Y;
                }
            }
            Parts.Add(part);
        }

        private static eShapeType ToShapeType(ShapeType t)
        {
            switch (t)
            {
                case NetTopologySuite.IO.Esri.ShapeType.Point: return eShapeType.shpPoint;
                case NetTopologySuite.IO.Esri.ShapeType.PolyLine: return eShapeType.shpPolyLine;
                case NetTopologySuite.IO.Esri.ShapeType.Polygon: return eShapeType.shpPolygon;
                case NetTopologySuite.IO.Esri.ShapeType.PointZM: return eShapeType.shpPointZ;
                case NetTopologySuite.IO.Esri.ShapeType.PolyLineZM: return eShapeType.shpPolyLineZ;
                case NetTopologySuite.IO.Esri.ShapeType.PolygonZM: return eShapeType.shpPolygonZ;
                case NetTopologySuite.IO.Esri.ShapeType.MultiPointZM: return eShapeType.shpMultiPointZ;
                case NetTopologySuite.IO.Esri.ShapeType.PointM: return eShapeType.shpPointM;
                case NetTopologySuite.IO.Esri.ShapeType.MultiPointM: return eShapeType.shpMultiPointM;
                case NetTopologySuite.IO.Esri.ShapeType.MultiPoint: return (eShapeType)8;
                case NetTopologySuite.IO.Esri.ShapeType.PolyLineM: return (eShapeType)23;
                case NetTopologySuite.IO.Esri.ShapeType.PolygonM: return (eShapeType)25;
                case NetTopologySuite.IO.Esri.ShapeType.MultiPatch: return (eShapeType)31;
                default: return (eShapeType)0;
            }
        }
    }

    /// <summary>An attribute field of the current record: its name and its value (null when empty).</summary>
    public partial class Field
    {
        public Field(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    /// <summary>A vertex of the current record.</summary>
    public partial class Vertice
    {
        public Vertice(double x, double y)
        {
            X_Cord = x;
            Y_Cord = y;
        }

        public double X_Cord { get; private set; }

        public double Y_Cord { get; private set; }
    }

    /// <summary>
    /// One ring or line of the current record: Vertices[Begins] to Vertices[Ends], both included.
    /// For a ring, the centroid of the area it encloses (null when it encloses none, and for lines).
    /// </summary>
    public partial class Part
    {
        public int Begins { get; internal set; }

        public int Ends { get; internal set; }

        public bool IsHole { get; internal set; }

        public double? CentroidX { get; internal set; }

        public double? CentroidY { get; internal set; }
    }
}
