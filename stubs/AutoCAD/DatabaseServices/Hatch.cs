// Stand-in for the CAD system's .NET API: hatches (Hatch) and their boundary loops (HatchLoop, BulgeVertex).
// Loops are 2D, in the hatch's plane (normal, elevation). A loop is either a polyline (bulge vertices) or a
// list of 2D curves (LineSegment2d, CircularArc2d). A closed polyline boundary gives a polyline loop whose
// last vertex repeats the first. In the drawing file each loop is one value of the list loop.N:
// "<type flags>|P|x y bulge;x y bulge;..." or "<type flags>|C|L x1 y1 x2 y2;A cx cy r start end refx refy cw;...".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Flags]
    public enum HatchLoopTypes
    {
        Default = 0,
        External = 1,
        Polyline = 2,
        Derived = 4,
        Textbox = 8,
        Outermost = 16,
        NotClosed = 32,
        SelfIntersecting = 64,
        TextIsland = 128,
        Duplicate = 256
    }

    public enum HatchPatternType
    {
        UserDefined = 0,
        PreDefined = 1,
        CustomDefined = 2
    }

    public enum HatchStyle
    {
        Normal = 0,
        Outer = 1,
        Ignore = 2
    }

    /// <summary>A vertex of a polyline hatch loop with the bulge of the segment that starts there.</summary>
    public partial class BulgeVertex
    {
        public BulgeVertex(Point2d vertex, double bulge)
        {
            Vertex = vertex;
            Bulge = bulge;
        }

        public Point2d Vertex { get; set; }

        public double Bulge { get; set; }
    }

    public partial class BulgeVertexCollection : IEnumerable<BulgeVertex>
    {
        private readonly List<BulgeVertex> m_items = new List<BulgeVertex>();

        public BulgeVertexCollection() { }

        public int Count => m_items.Count;

        public BulgeVertex this[int index]
        {
            get => m_items[index];
            set => m_items[index] = value;
        }

        public int Add(BulgeVertex value)
        {
            m_items.Add(value);
            return m_items.Count - 1;
        }

        public IEnumerator<BulgeVertex> GetEnumerator() => m_items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A boundary loop of a hatch.</summary>
    public partial class HatchLoop
    {
        public HatchLoop(HatchLoopTypes loopType)
        {
            LoopType = loopType;
            Polyline = new BulgeVertexCollection();
            Curves = new Curve2dCollection();
        }

        public HatchLoopTypes LoopType { get; set; }

        /// <summary>True when the loop is given by bulge vertices (Polyline), not by curves.</summary>
        public bool IsPolyline => (LoopType & HatchLoopTypes.Polyline) != 0;

        public BulgeVertexCollection Polyline { get; set; }

        public Curve2dCollection Curves { get; set; }

        /// <summary>An independent copy.</summary>
        internal HatchLoop Copy()
        {
            var c = new HatchLoop(LoopType);
            foreach (BulgeVertex v in Polyline) c.Polyline.Add(new BulgeVertex(v.Vertex, v.Bulge));
            foreach (Curve2d k in Curves) c.Curves.Add(k);
            return c;
        }

        /// <summary>The loop's pieces as (x, y, bulge) runs: closed polylines of the hatch's plane.</summary>
        internal List<double[]> Vertices()
        {
            var result = new List<double[]>();
            if (IsPolyline)
            {
                foreach (BulgeVertex v in Polyline) result.Add(new[] { v.Vertex.X, v.Vertex.Y, v.Bulge });
                // The repeated closing vertex is left out.
                if (result.Count > 1)
                {
                    double[] a = result[0], b = result[result.Count - 1];
                    if (Math.Abs(a[0] - b[0]) < 1e-10 && Math.Abs(a[1] - b[1]) < 1e-10) result.RemoveAt(result.Count - 1);
                }
                return result;
            }
            foreach (Curve2d c in Curves)
            {
                if (c is CircularArc2d arc)
                {
                    double sweep = arc.EndAngle - arc.StartAngle;
                    double sign = arc.IsClockWise ? -1 : 1;
                    if (Math.Abs(sweep) >= 2 * Math.PI - 1e-12)
                    {
                        // A whole circle: two half circles.
                        Point2d s = arc.StartPoint;
                        Point2d m = new Point2d(2 * arc.Center.X - s.X, 2 * arc.Center.Y - s.Y);
                        result.Add(new[] { s.X, s.Y, sign });
                        result.Add(new[] { m.X, m.Y, sign });
                    }
                    else
                    {
                        result.Add(new[] { arc.StartPoint.X, arc.StartPoint.Y, sign * Math.Tan(sweep / 4) });
                    }
                }
                else
                {
                    result.Add(new[] { c.StartPoint.X, c.StartPoint.Y, 0.0 });
                }
            }
            return result;
        }

        internal string Format()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(((int)LoopType).ToString(CultureInfo.InvariantCulture));
            if (IsPolyline)
            {
                sb.Append("|P|");
                sb.Append(string.Join(";", Polyline.Select(v => DrawingFields.FormatDoubles(new[] { v.Vertex.X, v.Vertex.Y, v.Bulge }))));
            }
            else
            {
                sb.Append("|C|");
                sb.Append(string.Join(";", Curves.Select(c =>
                {
                    if (c is CircularArc2d a)
                        return "A " + DrawingFields.FormatDoubles(new[] { a.Center.X, a.Center.Y, a.Radius, a.StartAngle, a.EndAngle, a.ReferenceVector.X, a.ReferenceVector.Y, a.IsClockWise ? 1.0 : 0.0 });
                    return "L " + DrawingFields.FormatDoubles(new[] { c.StartPoint.X, c.StartPoint.Y, c.EndPoint.X, c.EndPoint.Y });
                })));
            }
            return sb.ToString();
        }

        internal static HatchLoop Parse(string text)
        {
            string[] parts = text.Split(new[] { '|' }, 3);
            var loop = new HatchLoop((HatchLoopTypes)int.Parse(parts[0], CultureInfo.InvariantCulture));
            string body = parts.Length > 2 ? parts[2] : "";
            foreach (string item in body.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (parts[1] == "P")
                {
                    double[] d = DrawingFields.ParseDoubles(item);
                    loop.Polyline.Add(new BulgeVertex(new Point2d(d[0], d[1]), d.Length > 2 ? d[2] : 0));
                }
                else
                {
                    string kind = item.Trim().Substring(0, 1);
                    double[] d = DrawingFields.ParseDoubles(item.Trim().Substring(1));
                    if (kind == "A")
                        loop.Curves.Add(new CircularArc2d(new Point2d(d[0], d[1]), d[2], d[3], d[4], new Vector2d(d[5], d[6]), d[7] != 0));
                    else
                        loop.Curves.Add(new LineSegment2d(new Point2d(d[0], d[1]), new Point2d(d[2], d[3])));
                }
            }
            return loop;
        }
    }

    public partial class Hatch : Entity
    {
        private List<HatchLoop> m_loops = new List<HatchLoop>();
        private HatchPatternType m_patternType = HatchPatternType.PreDefined;
        private string m_patternName = "";
        private double m_patternScale = 1.0;
        private double m_patternAngle;
        private double m_patternSpace = 1.0;
        private bool m_patternDouble;
        private HatchStyle m_hatchStyle = HatchStyle.Normal;
        private Point2d m_origin;
        private Color m_backgroundColor = Color.FromColorIndex(ColorMethod.None, 257);
        private bool m_associative;
        private double m_elevation;
        private Vector3d m_normal = Vector3d.ZAxis;

        public Hatch() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetList("loop", m_loops, l => l.Format());
            fields.SetEnum("patternType", m_patternType);
            fields.SetString("patternName", m_patternName);
            fields.SetDouble("patternScale", m_patternScale);
            fields.SetDouble("patternAngle", m_patternAngle);
            fields.SetDouble("patternSpace", m_patternSpace);
            fields.SetBool("patternDouble", m_patternDouble);
            fields.SetEnum("hatchStyle", m_hatchStyle);
            fields.SetPoint2d("origin", m_origin);
            if (m_backgroundColor.ColorMethod != ColorMethod.None) fields.SetColor("backgroundColor", m_backgroundColor);
            fields.SetBool("associative", m_associative);
            fields.SetDouble("elevation", m_elevation);
            fields.SetVector3d("normal", m_normal);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_loops = fields.GetList("loop", HatchLoop.Parse);
            m_patternType = fields.GetEnum("patternType", HatchPatternType.PreDefined);
            m_patternName = fields.GetString("patternName", "");
            m_patternScale = fields.GetDouble("patternScale", 1.0);
            m_patternAngle = fields.GetDouble("patternAngle");
            m_patternSpace = fields.GetDouble("patternSpace", 1.0);
            m_patternDouble = fields.GetBool("patternDouble");
            m_hatchStyle = fields.GetEnum("hatchStyle", HatchStyle.Normal);
            m_origin = fields.GetPoint2d("origin");
            m_backgroundColor = fields.GetColor("backgroundColor", Color.FromColorIndex(ColorMethod.None, 257));
            m_associative = fields.GetBool("associative");
            m_elevation = fields.GetDouble("elevation");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
        }

        internal override void DeepCopyFields() { m_loops = m_loops.Select(l => l.Copy()).ToList(); }

        // ---- pattern ----

        public void SetHatchPattern(HatchPatternType patType, string patName)
        {
            if (string.IsNullOrEmpty(patName)) throw Database.Error(ErrorStatus.InvalidInput, "No pattern name.");
            NoteModified();
            m_patternType = patType;
            m_patternName = patName;
        }

        public HatchPatternType PatternType => m_patternType;

        public string PatternName => m_patternName;

        public bool IsSolidFill => string.Equals(m_patternName, "SOLID", StringComparison.OrdinalIgnoreCase);

        public double PatternScale
        {
            get => m_patternScale;
            set
            {
                if (value <= 0) throw Database.Error(ErrorStatus.InvalidInput, "The pattern scale must be positive.");
                NoteModified();
                m_patternScale = value;
            }
        }

        public double PatternAngle
        {
            get => m_patternAngle;
            set
            {
                NoteModified();
                m_patternAngle = NormalizeAngle(value);
            }
        }

        /// <summary>Line spacing of a user-defined pattern.</summary>
        public double PatternSpace
        {
            get => m_patternSpace;
            set
            {
                if (value <= 0) throw Database.Error(ErrorStatus.InvalidInput, "The pattern spacing must be positive.");
                NoteModified();
                m_patternSpace = value;
            }
        }

        /// <summary>Crossed lines of a user-defined pattern.</summary>
        public bool PatternDouble
        {
            get => m_patternDouble;
            set
            {
                NoteModified();
                m_patternDouble = value;
            }
        }

        public HatchStyle HatchStyle
        {
            get => m_hatchStyle;
            set
            {
                NoteModified();
                m_hatchStyle = value;
            }
        }

        /// <summary>The pattern's origin in the hatch's plane.</summary>
        public Point2d Origin
        {
            get => m_origin;
            set
            {
                NoteModified();
                m_origin = value;
            }
        }

        /// <summary>The fill behind the pattern (ColorMethod.None, index 257, for none).</summary>
        public Color BackgroundColor
        {
            get => m_backgroundColor;
            set
            {
                NoteModified();
                m_backgroundColor = value ?? Color.FromColorIndex(ColorMethod.None, 257);
            }
        }

        public bool Associative
        {
            get => m_associative;
            set
            {
                NoteModified();
                m_associative = value;
            }
        }

        public double Elevation
        {
            get => m_elevation;
            set
            {
                NoteModified();
                m_elevation = value;
            }
        }

        // ---- loops ----

        public int NumberOfLoops => m_loops.Count;

        /// <summary>A copy of a loop.</summary>
        public HatchLoop GetLoopAt(int loopIndex)
        {
            if (loopIndex < 0 || loopIndex >= m_loops.Count) throw Database.Error(ErrorStatus.InvalidIndex, "Loop " + loopIndex + ".");
            return m_loops[loopIndex].Copy();
        }

        public void AppendLoop(HatchLoop hatchLoop) { InsertLoopAt(m_loops.Count, hatchLoop); }

        public void InsertLoopAt(int loopIndex, HatchLoop hatchLoop)
        {
            if (hatchLoop == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No loop.");
            if (loopIndex < 0 || loopIndex > m_loops.Count) throw Database.Error(ErrorStatus.InvalidIndex, "Loop " + loopIndex + ".");
            bool empty = hatchLoop.IsPolyline ? hatchLoop.Polyline.Count < 2 : hatchLoop.Curves.Count == 0;
            if (empty) throw Database.Error(ErrorStatus.InvalidInput, "The loop is empty.");
            NoteModified();
            m_loops.Insert(loopIndex, hatchLoop.Copy());
        }

        /// <summary>Adds a loop made of the boundary objects (a closed polyline, a circle, or curves meeting end to end).</summary>
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds) { InsertLoopAt(m_loops.Count, loopType, dbObjIds); }

        public void InsertLoopAt(int loopIndex, HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            if (dbObjIds == null || dbObjIds.Count == 0) throw Database.Error(ErrorStatus.InvalidInput, "No boundary objects.");
            NoteModified();
            var curves = new List<Curve>();
            foreach (ObjectId id in dbObjIds)
            {
                var c = id.Target as Curve;
                if (c == null || c.IsErased) throw Database.Error(ErrorStatus.InvalidInput, "A boundary object is not a curve.");
                curves.Add(c);
            }
            InsertLoopAt(loopIndex, LoopOfCurves(loopType, curves));
        }

        // A loop of boundary curves, in this hatch's plane.
        private HatchLoop LoopOfCurves(HatchLoopTypes loopType, List<Curve> curves)
        {
            if (curves.Count == 1 && curves[0] is Polyline pl)
            {
                var loop = new HatchLoop(loopType | HatchLoopTypes.Polyline);
                if (!pl.Closed && !(pl.NumberOfVertices > 2 && pl.StartPoint.DistanceTo(pl.EndPoint) < 1e-10))
                    throw Database.Error(ErrorStatus.InvalidInput, "The boundary polyline is not closed.");
                m_elevation = pl.Elevation;
                m_normal = pl.Normal;
                for (int i = 0; i < pl.NumberOfVertices; i++) loop.Polyline.Add(new BulgeVertex(pl.GetPoint2dAt(i), pl.GetBulgeAt(i)));
                if (pl.Closed && pl.NumberOfVertices > 0) loop.Polyline.Add(new BulgeVertex(pl.GetPoint2dAt(0), 0));
                return loop;
            }
            // Curves: their pieces, chained end to end.
            var result = new HatchLoop(loopType & ~HatchLoopTypes.Polyline);
            var segs = new List<Seg>();
            foreach (Curve c in curves) segs.AddRange(c.GetSegs());
            if (curves.Count > 0)
            {
                m_normal = curves[0].PlaneNormal;
                if (segs.Count > 0) m_elevation = Ocs.FromWorld(m_normal, segs[0].Start).Z;
            }
            foreach (Seg s in Chain(segs)) result.Curves.Add(ToCurve2d(s));
            Point2d start = result.Curves[0].StartPoint, end = result.Curves[result.Curves.Count - 1].EndPoint;
            if (start.GetDistanceTo(end) > 1e-6) result.LoopType |= HatchLoopTypes.NotClosed;
            return result;
        }

        // Orders pieces so that each starts where the previous ended (turning pieces around as needed).
        private static List<Seg> Chain(List<Seg> segs)
        {
            var rest = new List<Seg>(segs);
            var chain = new List<Seg>();
            if (rest.Count == 0) return chain;
            chain.Add(rest[0]);
            rest.RemoveAt(0);
            while (rest.Count > 0)
            {
                Point3d end = chain[chain.Count - 1].End;
                int best = -1;
                bool reverse = false;
                double bestD = double.MaxValue;
                for (int i = 0; i < rest.Count; i++)
                {
                    double ds = rest[i].Start.DistanceTo(end), de = rest[i].End.DistanceTo(end);
                    if (ds < bestD) { bestD = ds; best = i; reverse = false; }
                    if (de < bestD) { bestD = de; best = i; reverse = true; }
                }
                chain.Add(reverse ? rest[best].Reversed() : rest[best]);
                rest.RemoveAt(best);
            }
            return chain;
        }

        // A piece as a 2D curve of the hatch's plane.
        private Curve2d ToCurve2d(Seg s)
        {
            Point3d a = Ocs.FromWorld(m_normal, s.Start), b = Ocs.FromWorld(m_normal, s.End);
            if (!s.IsArc) return new LineSegment2d(new Point2d(a.X, a.Y), new Point2d(b.X, b.Y));
            Point3d c = Ocs.FromWorld(m_normal, s.Center);
            double startAngle = Math.Atan2(a.Y - c.Y, a.X - c.X);
            bool ccw = (s.Sweep >= 0) == (s.Normal.DotProduct(m_normal) >= 0);
            double sweep = Math.Abs(s.Sweep);
            // The arc turns from the reference vector (1, 0) by the angle, clockwise when isClockWise.
            double start = ccw ? startAngle : -startAngle;
            return new CircularArc2d(new Point2d(c.X, c.Y), s.Radius, start, start + sweep, new Vector2d(1, 0), !ccw);
        }

        public void RemoveLoopAt(int loopIndex)
        {
            if (loopIndex < 0 || loopIndex >= m_loops.Count) throw Database.Error(ErrorStatus.InvalidIndex, "Loop " + loopIndex + ".");
            NoteModified();
            m_loops.RemoveAt(loopIndex);
        }

        /// <summary>Rebuilds the fill: the stand-in works the fill out from the loops whenever it is asked for (area,
        /// extents), so this only marks the hatch changed.</summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            // The underEstimateNumLines argument is ignored here. In AutoCAD, EvaluateHatch
            // computes the hatch's pattern lines or solid fill from its loops.
            NoteModified();
        }

        // ---- geometry ----

        /// <summary>The loops as closed polylines in world coordinates.</summary>
        internal List<Curve> LoopCurves()
        {
            var result = new List<Curve>();
            foreach (HatchLoop loop in m_loops)
            {
                var pl = new Polyline();
                pl.Normal = m_normal;
                pl.Elevation = m_elevation;
                int i = 0;
                foreach (double[] v in loop.Vertices()) pl.AddVertexAt(i++, new Point2d(v[0], v[1]), v[2], 0, 0);
                pl.Closed = true;
                result.Add(pl);
            }
            return result;
        }

        /// <summary>The filled area: loops inside an odd number of other loops are holes.</summary>
        public double Area
        {
            get
            {
                List<Curve> loops = LoopCurves();
                double area = 0;
                for (int i = 0; i < loops.Count; i++)
                {
                    List<Seg> segs = loops[i].GetSegs();
                    if (segs.Count == 0) continue;
                    Point3d probe = segs[0].PointAt(0.5);
                    int depth = 0;
                    for (int j = 0; j < loops.Count; j++)
                    {
                        if (j != i && Contains(loops[j], probe)) depth++;
                    }
                    double a = Math.Abs(Curve.SignedArea(segs, m_normal));
                    area += depth % 2 == 0 ? a : -a;
                }
                return Math.Abs(area);
            }
        }

        // True when a point lies inside a closed loop (ray crossing on a fine polygon of the loop, in its plane).
        internal bool Contains(Curve loop, Point3d point)
        {
            var pts = new List<Point3d>();
            foreach (Seg s in loop.GetSegs())
            {
                int n = s.IsArc ? 64 : 1;
                for (int k = 0; k < n; k++) pts.Add(Ocs.FromWorld(m_normal, s.PointAt((double)k / n)));
            }
            Point3d p = Ocs.FromWorld(m_normal, point);
            bool inside = false;
            for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
            {
                if ((pts[i].Y > p.Y) != (pts[j].Y > p.Y) &&
                    p.X < (pts[j].X - pts[i].X) * (p.Y - pts[i].Y) / (pts[j].Y - pts[i].Y) + pts[i].X)
                    inside = !inside;
            }
            return inside;
        }

        internal override Extents3d? ComputeExtents()
        {
            var points = new List<Point3d>();
            foreach (Curve c in LoopCurves())
                foreach (Seg s in c.GetSegs()) s.AddExtentsTo(points);
            return ExtentsOf(points);
        }

        internal override void TransformCore(Matrix3d transform)
        {
            Vector3d newNormal = m_normal.TransformBy(transform).GetNormal();
            bool mirror = Mirrors(transform);
            double scale = ScaleOf(transform);
            Point3d Move(double x, double y) => Ocs.FromWorld(newNormal, Ocs.ToWorld(m_normal, x, y, m_elevation).TransformBy(transform));
            double newElevation = Move(0, 0).Z;
            var loops = new List<HatchLoop>();
            foreach (HatchLoop loop in m_loops)
            {
                var moved = new HatchLoop(loop.LoopType);
                if (loop.IsPolyline)
                {
                    foreach (BulgeVertex v in loop.Polyline)
                    {
                        Point3d p = Move(v.Vertex.X, v.Vertex.Y);
                        moved.Polyline.Add(new BulgeVertex(new Point2d(p.X, p.Y), mirror ? -v.Bulge : v.Bulge));
                    }
                }
                else
                {
                    foreach (Curve2d c in loop.Curves)
                    {
                        Point3d a = Move(c.StartPoint.X, c.StartPoint.Y), b = Move(c.EndPoint.X, c.EndPoint.Y);
                        if (c is CircularArc2d arc)
                        {
                            Point3d center = Move(arc.Center.X, arc.Center.Y);
                            bool cw = arc.IsClockWise != mirror;
                            double sa = Math.Atan2(a.Y - center.Y, a.X - center.X);
                            double sweep = arc.EndAngle - arc.StartAngle;
                            double start = cw ? -sa : sa;
                            moved.Curves.Add(new CircularArc2d(new Point2d(center.X, center.Y), arc.Radius * scale, start, start + sweep, new Vector2d(1, 0), cw));
                        }
                        else
                        {
                            moved.Curves.Add(new LineSegment2d(new Point2d(a.X, a.Y), new Point2d(b.X, b.Y)));
                        }
                    }
                }
                loops.Add(moved);
            }
            Point3d origin = Move(m_origin.X, m_origin.Y);
            m_origin = new Point2d(origin.X, origin.Y);
            m_loops = loops;
            m_patternAngle = NormalizeAngle(m_patternAngle + TransformAngle(0, transform));
            m_patternScale *= scale;
            m_patternSpace *= scale;
            m_elevation = newElevation;
            m_normal = newNormal;
        }

        /// <summary>The boundary loops as closed polylines.</summary>
        internal override List<Entity> ExplodeCore() => LoopCurves().Cast<Entity>().ToList();
    }
}
