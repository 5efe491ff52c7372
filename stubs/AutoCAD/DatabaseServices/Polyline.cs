// Stand-in for the CAD system's .NET API: the lightweight polyline (Polyline) with bulges and widths.
// Vertices are 2D points of the polyline's plane (its normal and elevation); a vertex's bulge is
// tan(sweep / 4) of the arc to the next vertex, positive counterclockwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>What a polyline segment is.</summary>
    public enum SegmentType
    {
        Line = 0,
        Arc = 1,
        Coincident = 2,
        Point = 3,
        Empty = 4
    }

    public partial class Polyline : Curve
    {
        internal struct Vertex
        {
            public double X, Y, Bulge, StartWidth, EndWidth;
        }

        internal List<Vertex> m_vertices = new List<Vertex>();
        private bool m_closed;
        private double m_elevation;
        private Vector3d m_normal = Vector3d.ZAxis;
        private bool m_plinegen;
        private double m_thickness;

        public Polyline() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetList("vertex", m_vertices, v => DrawingFields.FormatDoubles(new[] { v.X, v.Y, v.Bulge, v.StartWidth, v.EndWidth }));
            fields.SetBool("closed", m_closed);
            fields.SetDouble("elevation", m_elevation);
            fields.SetVector3d("normal", m_normal);
            fields.SetBool("plinegen", m_plinegen);
            fields.SetDouble("thickness", m_thickness);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_vertices = fields.GetList("vertex", s =>
            {
                double[] d = DrawingFields.ParseDoubles(s);
                return new Vertex
                {
                    X = d[0],
                    Y = d[1],
                    Bulge = d.Length > 2 ? d[2] : 0,
                    StartWidth = d.Length > 3 ? d[3] : 0,
                    EndWidth = d.Length > 4 ? d[4] : 0
                };
            });
            m_closed = fields.GetBool("closed");
            m_elevation = fields.GetDouble("elevation");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_plinegen = fields.GetBool("plinegen");
            m_thickness = fields.GetDouble("thickness");
        }

        internal override void DeepCopyFields() { m_vertices = new List<Vertex>(m_vertices); }

        // ---- vertices ----

        public int NumberOfVertices => m_vertices.Count;

        private void CheckIndex(int index, int count)
        {
            if (index < 0 || index >= count) throw Database.Error(ErrorStatus.InvalidIndex, "Vertex index " + index + " (of " + count + ").");
        }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > m_vertices.Count) throw Database.Error(ErrorStatus.InvalidIndex, "Vertex index " + index + ".");
            NoteModified();
            m_vertices.Insert(index, new Vertex { X = pt.X, Y = pt.Y, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }

        public void RemoveVertexAt(int index)
        {
            CheckIndex(index, m_vertices.Count);
            NoteModified();
            m_vertices.RemoveAt(index);
        }

        public Point2d GetPoint2dAt(int index)
        {
            CheckIndex(index, m_vertices.Count);
            return new Point2d(m_vertices[index].X, m_vertices[index].Y);
        }

        /// <summary>A vertex in world coordinates.</summary>
        public Point3d GetPoint3dAt(int value)
        {
            CheckIndex(value, m_vertices.Count);
            return Ocs.ToWorld(m_normal, m_vertices[value].X, m_vertices[value].Y, m_elevation);
        }

        public void SetPointAt(int index, Point2d pt)
        {
            CheckIndex(index, m_vertices.Count);
            NoteModified();
            Vertex v = m_vertices[index];
            v.X = pt.X;
            v.Y = pt.Y;
            m_vertices[index] = v;
        }

        public double GetBulgeAt(int index)
        {
            CheckIndex(index, m_vertices.Count);
            return m_vertices[index].Bulge;
        }

        public void SetBulgeAt(int index, double bulge)
        {
            CheckIndex(index, m_vertices.Count);
            NoteModified();
            Vertex v = m_vertices[index];
            v.Bulge = bulge;
            m_vertices[index] = v;
        }

        public double GetStartWidthAt(int index)
        {
            CheckIndex(index, m_vertices.Count);
            return m_vertices[index].StartWidth;
        }

        public double GetEndWidthAt(int index)
        {
            CheckIndex(index, m_vertices.Count);
            return m_vertices[index].EndWidth;
        }

        public void SetStartWidthAt(int index, double startWidth)
        {
            CheckIndex(index, m_vertices.Count);
            NoteModified();
            Vertex v = m_vertices[index];
            v.StartWidth = startWidth;
            m_vertices[index] = v;
        }

        public void SetEndWidthAt(int index, double endWidth)
        {
            CheckIndex(index, m_vertices.Count);
            NoteModified();
            Vertex v = m_vertices[index];
            v.EndWidth = endWidth;
            m_vertices[index] = v;
        }

        /// <summary>The width of every segment; reading gives -1 when the widths differ.</summary>
        public double ConstantWidth
        {
            get
            {
                if (m_vertices.Count == 0) return 0;
                double w = m_vertices[0].StartWidth;
                foreach (Vertex v in m_vertices)
                    if (v.StartWidth != w || v.EndWidth != w) return -1;
                return w;
            }
            set
            {
                NoteModified();
                for (int i = 0; i < m_vertices.Count; i++)
                {
                    Vertex v = m_vertices[i];
                    v.StartWidth = v.EndWidth = value;
                    m_vertices[i] = v;
                }
            }
        }

        public bool HasBulges => m_vertices.Any(v => v.Bulge != 0);

        public bool Closed
        {
            get => m_closed;
            set
            {
                NoteModified();
                m_closed = value;
            }
        }

        internal override bool IsClosedCurve => m_closed;

        /// <summary>Height of the polyline's plane along its normal.</summary>
        public double Elevation
        {
            get => m_elevation;
            set
            {
                NoteModified();
                m_elevation = value;
            }
        }

        public Vector3d Normal
        {
            get => m_normal;
            set
            {
                if (value.Length == 0) throw Database.Error(ErrorStatus.InvalidInput, "A zero normal.");
                NoteModified();
                m_normal = value.GetNormal();
            }
        }

        internal override Vector3d PlaneNormal => m_normal;

        /// <summary>Linetype pattern runs on over the vertices.</summary>
        public bool Plinegen
        {
            get => m_plinegen;
            set
            {
                NoteModified();
                m_plinegen = value;
            }
        }

        public double Thickness
        {
            get => m_thickness;
            set
            {
                NoteModified();
                m_thickness = value;
            }
        }

        // ---- segments ----

        private int SegmentCount => m_vertices.Count < 2 ? 0 : (m_closed ? m_vertices.Count : m_vertices.Count - 1);

        public SegmentType GetSegmentType(int index)
        {
            if (m_vertices.Count == 1 && index == 0) return SegmentType.Point;
            if (index < 0 || index >= SegmentCount) return SegmentType.Empty;
            Vertex a = m_vertices[index], b = m_vertices[(index + 1) % m_vertices.Count];
            if (a.X == b.X && a.Y == b.Y) return SegmentType.Coincident;
            return a.Bulge != 0 ? SegmentType.Arc : SegmentType.Line;
        }

        private void CheckSegment(int index, SegmentType type)
        {
            if (GetSegmentType(index) != type) throw Database.Error(ErrorStatus.InvalidIndex, "Segment " + index + " is no " + type + ".");
        }

        public LineSegment2d GetLineSegment2dAt(int index)
        {
            CheckSegment(index, SegmentType.Line);
            return new LineSegment2d(GetPoint2dAt(index), GetPoint2dAt((index + 1) % m_vertices.Count));
        }

        public CircularArc2d GetArcSegment2dAt(int index)
        {
            CheckSegment(index, SegmentType.Arc);
            return new CircularArc2d(GetPoint2dAt(index), GetPoint2dAt((index + 1) % m_vertices.Count), m_vertices[index].Bulge, false);
        }

        public LineSegment3d GetLineSegmentAt(int index)
        {
            CheckSegment(index, SegmentType.Line);
            return new LineSegment3d(GetPoint3dAt(index), GetPoint3dAt((index + 1) % m_vertices.Count));
        }

        public CircularArc3d GetArcSegmentAt(int index)
        {
            CheckSegment(index, SegmentType.Arc);
            Seg s = SegOf(index);
            // Counterclockwise about the returned normal.
            Vector3d normal = s.Sweep >= 0 ? s.Normal : -s.Normal;
            double start = s.Sweep >= 0 ? s.StartAngle : -s.StartAngle;
            return new CircularArc3d(s.Center, normal, s.XAxis, s.Radius, start, start + Math.Abs(s.Sweep));
        }

        /// <summary>Segment index in world coordinates.</summary>
        private Seg SegOf(int index)
        {
            Vertex a = m_vertices[index], b = m_vertices[(index + 1) % m_vertices.Count];
            return MakeSeg(m_normal, m_elevation, a.X, a.Y, b.X, b.Y, a.Bulge);
        }

        /// <summary>The piece from (x1,y1) to (x2,y2) of a plane (normal, elevation) with a bulge.</summary>
        internal static Seg MakeSeg(Vector3d normal, double elevation, double x1, double y1, double x2, double y2, double bulge)
        {
            Point3d p1 = Ocs.ToWorld(normal, x1, y1, elevation), p2 = Ocs.ToWorld(normal, x2, y2, elevation);
            double chord = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            if (bulge == 0 || chord == 0) return Seg.Line(p1, p2);
            double sweep = 4 * Math.Atan(bulge);
            double ux = (x2 - x1) / chord, uy = (y2 - y1) / chord;
            double mx = (x1 + x2) / 2, my = (y1 + y2) / 2;
            double off = chord / 2 * (1 - bulge * bulge) / (2 * bulge);
            double cx = mx - uy * off, cy = my + ux * off;
            double radius = Math.Sqrt((x1 - cx) * (x1 - cx) + (y1 - cy) * (y1 - cy));
            double start = Math.Atan2(y1 - cy, x1 - cx);
            Vector3d ax, ay;
            if (Ocs.IsWorldZ(normal))
            {
                ax = Vector3d.XAxis;
                ay = Vector3d.YAxis;
            }
            else
            {
                Ocs.Axes(normal, out ax, out ay);
            }
            Seg s = Seg.Arc(Ocs.ToWorld(normal, cx, cy, elevation), radius, ax, ay, start, sweep);
            s.Start = p1;
            s.End = p2;
            return s;
        }

        internal override List<Seg> GetSegs()
        {
            var segs = new List<Seg>();
            for (int i = 0; i < SegmentCount; i++) segs.Add(SegOf(i));
            return segs;
        }

        public override double EndParam => m_vertices.Count == 0 ? 0 : SegmentCount;

        internal override Point3d EmptyCurvePoint()
        {
            if (m_vertices.Count == 1) return GetPoint3dAt(0);
            return base.EmptyCurvePoint();
        }

        internal override Extents3d? EmptyExtents()
        {
            if (m_vertices.Count == 1) return new Extents3d(GetPoint3dAt(0), GetPoint3dAt(0));
            return null;
        }

        /// <summary>Builds a polyline of pieces lying in a plane of the normal.</summary>
        internal static Polyline FromSegs(List<Seg> pieces, Vector3d normal, bool closed)
        {
            var pl = new Polyline();
            pl.m_normal = normal.GetNormal();
            if (pieces.Count == 0) return pl;
            pl.m_elevation = Ocs.FromWorld(pl.m_normal, pieces[0].Start).Z;
            foreach (Seg s in pieces)
            {
                Point3d a = Ocs.FromWorld(pl.m_normal, s.Start);
                double bulge = 0;
                if (s.IsArc)
                {
                    bool ccw = (s.Sweep >= 0) == (s.Normal.DotProduct(pl.m_normal) >= 0);
                    bulge = Math.Tan(Math.Abs(s.Sweep) / 4) * (ccw ? 1 : -1);
                }
                pl.m_vertices.Add(new Vertex { X = a.X, Y = a.Y, Bulge = bulge });
            }
            if (!closed)
            {
                Point3d e = Ocs.FromWorld(pl.m_normal, pieces[pieces.Count - 1].End);
                pl.m_vertices.Add(new Vertex { X = e.X, Y = e.Y });
            }
            pl.m_closed = closed;
            return pl;
        }

        internal override Curve PieceFrom(List<Seg> pieces, bool closed)
        {
            Polyline pl = FromSegs(pieces, m_normal, closed);
            pl.m_plinegen = m_plinegen;
            pl.m_thickness = m_thickness;
            return pl;
        }

        // ---- transformation ----

        internal override void TransformCore(Matrix3d transform)
        {
            Vector3d newNormal = m_normal.TransformBy(transform);
            if (newNormal.Length == 0) throw Database.Error(ErrorStatus.DegenerateGeometry, "The transformation flattens the polyline.");
            newNormal = newNormal.GetNormal();
            bool mirror = Mirrors(transform);
            double scale = ScaleOf(transform);
            double? elevation = null;
            for (int i = 0; i < m_vertices.Count; i++)
            {
                Vertex v = m_vertices[i];
                Point3d w = Ocs.ToWorld(m_normal, v.X, v.Y, m_elevation).TransformBy(transform);
                Point3d o = Ocs.FromWorld(newNormal, w);
                v.X = o.X;
                v.Y = o.Y;
                if (!elevation.HasValue) elevation = o.Z;
                if (mirror) v.Bulge = -v.Bulge;
                v.StartWidth *= scale;
                v.EndWidth *= scale;
                m_vertices[i] = v;
            }
            if (elevation.HasValue) m_elevation = elevation.Value;
            else m_elevation = Ocs.FromWorld(newNormal, Ocs.ToWorld(m_normal, 0, 0, m_elevation).TransformBy(transform)).Z;
            m_normal = newNormal;
            m_thickness *= scale;
        }

        // ---- explode, join, convert ----

        internal override List<Entity> ExplodeCore()
        {
            var pieces = new List<Entity>();
            foreach (Seg s in GetSegs())
            {
                if (s.Length == 0) continue;
                pieces.Add(s.IsArc ? (Entity)Arc.FromSeg(s, m_normal) : new Line(s.Start, s.End));
            }
            return pieces;
        }

        /// <summary>
        /// Adds polylines, lines and arcs that meet this polyline's ends (in any order and direction) to it.
        /// </summary>
        public void JoinEntities(Entity[] otherEntities)
        {
            if (otherEntities == null) return;
            if (m_closed) throw Database.Error(ErrorStatus.InvalidInput, "A closed polyline can't be joined.");
            NoteModified();
            var pending = otherEntities.Where(e => e != null && e != this).ToList();
            const double tol = 1e-6;
            bool progress = true;
            while (pending.Count > 0 && progress)
            {
                progress = false;
                foreach (Entity e in pending.ToList())
                {
                    var curve = e as Curve;
                    if (curve == null) throw Database.Error(ErrorStatus.InvalidInput, e.GetType().Name + " can't be joined to a polyline.");
                    List<Seg> segs = curve.GetSegs();
                    if (segs.Count == 0)
                    {
                        pending.Remove(e);
                        progress = true;
                        continue;
                    }
                    if (m_vertices.Count == 0)
                    {
                        AppendSegs(segs);
                    }
                    else
                    {
                        Point3d myStart = GetPoint3dAt(0), myEnd = GetPoint3dAt(m_vertices.Count - 1);
                        Point3d s = segs[0].Start, en = segs[segs.Count - 1].End;
                        if (s.DistanceTo(myEnd) < tol) AppendSegs(segs);
                        else if (en.DistanceTo(myEnd) < tol) AppendSegs(Reverse(segs));
                        else if (en.DistanceTo(myStart) < tol) PrependSegs(segs);
                        else if (s.DistanceTo(myStart) < tol) PrependSegs(Reverse(segs));
                        else continue;
                    }
                    pending.Remove(e);
                    progress = true;
                }
            }
            if (pending.Count > 0) throw Database.Error(ErrorStatus.InvalidInput, "Some entities don't meet the polyline's ends.");
            // A chain that came back to its start is closed.
            if (m_vertices.Count > 2)
            {
                Vertex a = m_vertices[0], b = m_vertices[m_vertices.Count - 1];
                if (Math.Abs(a.X - b.X) < tol && Math.Abs(a.Y - b.Y) < tol)
                {
                    m_vertices.RemoveAt(m_vertices.Count - 1);
                    m_closed = true;
                }
            }
        }

        private static List<Seg> Reverse(List<Seg> segs)
        {
            var r = segs.Select(s => s.Reversed()).ToList();
            r.Reverse();
            return r;
        }

        private double BulgeOf(Seg s)
        {
            if (!s.IsArc) return 0;
            bool ccw = (s.Sweep >= 0) == (s.Normal.DotProduct(m_normal) >= 0);
            return Math.Tan(Math.Abs(s.Sweep) / 4) * (ccw ? 1 : -1);
        }

        private void AppendSegs(List<Seg> segs)
        {
            if (m_vertices.Count == 0)
            {
                Point3d a = Ocs.FromWorld(m_normal, segs[0].Start);
                m_elevation = a.Z;
                m_vertices.Add(new Vertex { X = a.X, Y = a.Y });
            }
            foreach (Seg s in segs)
            {
                Vertex last = m_vertices[m_vertices.Count - 1];
                last.Bulge = BulgeOf(s);
                m_vertices[m_vertices.Count - 1] = last;
                Point3d e = Ocs.FromWorld(m_normal, s.End);
                m_vertices.Add(new Vertex { X = e.X, Y = e.Y });
            }
        }

        private void PrependSegs(List<Seg> segs)
        {
            for (int i = segs.Count - 1; i >= 0; i--)
            {
                Point3d a = Ocs.FromWorld(m_normal, segs[i].Start);
                m_vertices.Insert(0, new Vertex { X = a.X, Y = a.Y, Bulge = BulgeOf(segs[i]) });
            }
        }

        /// <summary>Takes the vertices of a 2D polyline (and its plane, closure and properties).</summary>
        public void ConvertFrom(Entity entity, bool transferId)
        {
            var pl2d = entity as Polyline2d;
            if (pl2d == null) throw Database.Error(ErrorStatus.WrongObjectType, "Only a Polyline2d converts to a Polyline.");
            if (pl2d.PolyType == Poly2dType.CubicSplinePoly || pl2d.PolyType == Poly2dType.QuadSplinePoly)
                throw Database.Error(ErrorStatus.NotApplicable, "A spline-fit 2D polyline doesn't convert.");
            NoteModified();
            SetPropertiesFrom(pl2d);
            m_vertices = new List<Vertex>();
            foreach (Polyline2d.VertexData v in pl2d.DrawnVertices())
            {
                m_vertices.Add(new Vertex { X = v.X, Y = v.Y, Bulge = v.Bulge, StartWidth = v.StartWidth, EndWidth = v.EndWidth });
            }
            m_closed = pl2d.Closed;
            m_elevation = pl2d.Elevation;
            m_normal = pl2d.Normal;
            m_thickness = pl2d.Thickness;
            m_plinegen = pl2d.LinetypeGenerationOn;
            if (transferId && pl2d.Database != null) pl2d.HandOverTo(this);
        }

        /// <summary>A 2D polyline with the same vertices (not in any drawing unless transferId).</summary>
        public Polyline2d ConvertTo(bool transferId)
        {
            var pl2d = new Polyline2d();
            pl2d.SetPropertiesFrom(this);
            foreach (Vertex v in m_vertices)
                pl2d.AddVertexData(new Polyline2d.VertexData { X = v.X, Y = v.Y, Bulge = v.Bulge, StartWidth = v.StartWidth, EndWidth = v.EndWidth });
            pl2d.SetPlane(m_closed, m_elevation, m_normal, m_thickness, m_plinegen);
            if (transferId && Database != null) HandOverTo(pl2d);
            return pl2d;
        }

        public override string ToString() => "Polyline(" + m_vertices.Count.ToString(CultureInfo.InvariantCulture) + " vertices)";
    }
}
