// Stand-in for the CAD system's .NET API: the old-style 2D polyline (Polyline2d, with curve and spline fit)
// and the 3D polyline (Polyline3d) with its vertices (PolylineVertex3d).
// Their vertices are kept inside the polyline (written to the drawing file as lists), not as separate objects.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Poly2dType
    {
        SimplePoly = 0,
        FitCurvePoly = 1,
        QuadSplinePoly = 2,
        CubicSplinePoly = 3
    }

    public enum Poly3dType
    {
        SimplePoly = 0,
        QuadSplinePoly = 1,
        CubicSplinePoly = 2
    }

    public partial class Polyline2d : Curve
    {
        /// <summary>A vertex in the polyline's plane; Fit marks vertices that a curve fit added.</summary>
        internal struct VertexData
        {
            public double X, Y, Bulge, StartWidth, EndWidth;
            public bool Fit;
        }

        private List<VertexData> m_vertices = new List<VertexData>();
        private Poly2dType m_polyType = Poly2dType.SimplePoly;
        private bool m_closed;
        private double m_elevation;
        private Vector3d m_normal = Vector3d.ZAxis;
        private double m_thickness;
        private bool m_linetypeGeneration;

        /// <summary>Segments per span of a spline fit (the CAD's SPLINESEGS default).</summary>
        internal const int SplineSegments = 8;

        public Polyline2d() { }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetList("vertex", m_vertices, v => DrawingFields.FormatDoubles(new[] { v.X, v.Y, v.Bulge, v.StartWidth, v.EndWidth, v.Fit ? 1.0 : 0.0 }));
            fields.SetEnum("polyType", m_polyType);
            fields.SetBool("closed", m_closed);
            fields.SetDouble("elevation", m_elevation);
            fields.SetVector3d("normal", m_normal);
            fields.SetDouble("thickness", m_thickness);
            fields.SetBool("linetypeGeneration", m_linetypeGeneration);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_vertices = fields.GetList("vertex", s =>
            {
                double[] d = DrawingFields.ParseDoubles(s);
                return new VertexData
                {
                    X = d[0],
                    Y = d[1],
                    Bulge = d.Length > 2 ? d[2] : 0,
                    StartWidth = d.Length > 3 ? d[3] : 0,
                    EndWidth = d.Length > 4 ? d[4] : 0,
                    Fit = d.Length > 5 && d[5] != 0
                };
            });
            m_polyType = fields.GetEnum("polyType", Poly2dType.SimplePoly);
            m_closed = fields.GetBool("closed");
            m_elevation = fields.GetDouble("elevation");
            m_normal = fields.GetVector3d("normal", Vector3d.ZAxis);
            m_thickness = fields.GetDouble("thickness");
            m_linetypeGeneration = fields.GetBool("linetypeGeneration");
        }

        internal override void DeepCopyFields() { m_vertices = new List<VertexData>(m_vertices); }

        internal void AddVertexData(VertexData v)
        {
            NoteModified();
            m_vertices.Add(v);
        }

        internal void SetPlane(bool closed, double elevation, Vector3d normal, double thickness, bool linetypeGeneration)
        {
            NoteModified();
            m_closed = closed;
            m_elevation = elevation;
            m_normal = normal;
            m_thickness = thickness;
            m_linetypeGeneration = linetypeGeneration;
        }

        public Poly2dType PolyType
        {
            get => m_polyType;
            set
            {
                NoteModified();
                if (value == Poly2dType.SimplePoly) Straighten();
                else if (value == Poly2dType.FitCurvePoly) CurveFitCore();
                else
                {
                    Straighten();
                    m_polyType = value;
                }
            }
        }

        /// <summary>
        /// Read-only in this stub, unlike AutoCAD's Polyline2d.Closed, which can also be set; here
        /// only SetPlane changes it.
        /// </summary>
        public bool Closed
        {
            get => m_closed;
        }

        internal override bool IsClosedCurve => m_closed;

        /// <summary>
        /// Elevation, Normal and Thickness are read-only in this stub, whereas each has a setter in
        /// AutoCAD; here they change only through SetPlane or a transform.
        /// </summary>
        public double Elevation
        {
            get => m_elevation;
        }

        public Vector3d Normal
        {
            get => m_normal;
        }

        internal override Vector3d PlaneNormal => m_normal;

        public double Thickness
        {
            get => m_thickness;
        }

        /// <summary>
        /// Internal in this stub, while AutoCAD exposes LinetypeGenerationOn as a public read-write
        /// property.
        /// </summary>
        internal bool LinetypeGenerationOn
        {
            get => m_linetypeGeneration;
        }

        /// <summary>Removes a curve or spline fit: only the vertices given by the user remain, straight.</summary>
        internal void Straighten()
        {
            // Internal in this stub, whereas AutoCAD's Polyline2d.Straighten is public.
            NoteModified();
            m_vertices = m_vertices.Where(v => !v.Fit).Select(v => new VertexData { X = v.X, Y = v.Y, StartWidth = v.StartWidth, EndWidth = v.EndWidth }).ToList();
            m_polyType = Poly2dType.SimplePoly;
        }

        /// <summary>
        /// Fits a smooth curve through the vertices: between two neighbours two arcs (a biarc) meeting at an
        /// added fit vertex, tangent at each vertex to the direction from its previous to its next vertex.
        /// </summary>
        public void CurveFit()
        {
            NoteModified();
            CurveFitCore();
        }

        private void CurveFitCore()
        {
            var pts = m_vertices.Where(v => !v.Fit).ToList();
            int n = pts.Count;
            m_polyType = Poly2dType.FitCurvePoly;
            if (n < 2)
            {
                m_vertices = pts;
                return;
            }
            var tangents = new double[n][];
            for (int i = 0; i < n; i++)
            {
                bool hasPrev = i > 0 || m_closed, hasNext = i < n - 1 || m_closed;
                if (hasPrev && hasNext)
                {
                    VertexData p = pts[(i - 1 + n) % n], c = pts[i], q = pts[(i + 1) % n];
                    double[] a = Unit(c.X - p.X, c.Y - p.Y), b = Unit(q.X - c.X, q.Y - c.Y);
                    tangents[i] = Unit(a[0] + b[0], a[1] + b[1]);
                    if (tangents[i][0] == 0 && tangents[i][1] == 0) tangents[i] = b;
                }
            }
            for (int i = 0; i < n; i++)
            {
                if (tangents[i] != null) continue;
                // An open end: the tangent that makes the end span one arc (the neighbour's tangent mirrored
                // about the chord), or the chord itself for a two-vertex polyline.
                int j = i == 0 ? 1 : n - 2;
                double[] chord = i == 0 ? Unit(pts[1].X - pts[0].X, pts[1].Y - pts[0].Y) : Unit(pts[n - 1].X - pts[n - 2].X, pts[n - 1].Y - pts[n - 2].Y);
                double[] t = tangents[j];
                if (t == null) tangents[i] = chord;
                else
                {
                    double dot = chord[0] * t[0] + chord[1] * t[1];
                    tangents[i] = new[] { 2 * dot * chord[0] - t[0], 2 * dot * chord[1] - t[1] };
                }
            }
            var result = new List<VertexData>();
            int spans = m_closed ? n : n - 1;
            for (int i = 0; i < n; i++)
            {
                VertexData v = pts[i];
                if (i >= spans)
                {
                    v.Bulge = 0;
                    result.Add(v);
                    continue;
                }
                VertexData w = pts[(i + 1) % n];
                double[] t0 = tangents[i], t1 = tangents[(i + 1) % n];
                if (!Biarc(v.X, v.Y, t0, w.X, w.Y, t1, out double mx, out double my, out double b1, out double b2))
                {
                    v.Bulge = 0;
                    result.Add(v);
                    continue;
                }
                v.Bulge = b1;
                result.Add(v);
                result.Add(new VertexData { X = mx, Y = my, Bulge = b2, StartWidth = v.EndWidth, EndWidth = v.EndWidth, Fit = true });
            }
            m_vertices = result;
        }

        private static double[] Unit(double x, double y)
        {
            double l = Math.Sqrt(x * x + y * y);
            return l == 0 ? new[] { 0.0, 0.0 } : new[] { x / l, y / l };
        }

        // The biarc from (x0,y0) with tangent t0 to (x1,y1) with tangent t1: joint point and the two bulges.
        private static bool Biarc(double x0, double y0, double[] t0, double x1, double y1, double[] t1,
            out double mx, out double my, out double bulge1, out double bulge2)
        {
            mx = my = bulge1 = bulge2 = 0;
            double vx = x1 - x0, vy = y1 - y0;
            double vv = vx * vx + vy * vy;
            if (vv == 0) return false;
            double tx = t0[0] + t1[0], ty = t0[1] + t1[1];
            double vt = vx * tx + vy * ty;
            double a = 2 * (t0[0] * t1[0] + t0[1] * t1[1] - 1);   // t.t - 4
            double d;
            if (Math.Abs(a) < 1e-12)
            {
                if (Math.Abs(vt) < 1e-12) return false;
                d = vv / (2 * vt);
            }
            else
            {
                double disc = vt * vt - a * vv;
                if (disc < 0) return false;
                double r1 = (vt + Math.Sqrt(disc)) / a, r2 = (vt - Math.Sqrt(disc)) / a;
                d = r1 > 0 ? r1 : r2;
                if (r1 > 0 && r2 > 0) d = Math.Min(r1, r2);
            }
            if (d <= 0) return false;
            mx = (x0 + d * t0[0] + x1 - d * t1[0]) / 2;
            my = (y0 + d * t0[1] + y1 - d * t1[1]) / 2;
            bulge1 = BulgeFromStartTangent(x0, y0, t0, mx, my);
            bulge2 = -BulgeFromStartTangent(x1, y1, new[] { -t1[0], -t1[1] }, mx, my);
            return true;
        }

        // The bulge of the arc from (x0,y0) to (x1,y1) leaving along tangent t.
        private static double BulgeFromStartTangent(double x0, double y0, double[] t, double x1, double y1)
        {
            double cx = x1 - x0, cy = y1 - y0;
            double angle = Math.Atan2(t[0] * cy - t[1] * cx, t[0] * cx + t[1] * cy);   // from tangent to chord
            return Math.Tan(angle / 2);   // sweep = 2 * angle, bulge = tan(sweep / 4)
        }

        /// <summary>The vertices as drawn: spline-fit polylines give their sampled spline points.</summary>
        internal List<VertexData> DrawnVertices()
        {
            if (m_polyType != Poly2dType.QuadSplinePoly && m_polyType != Poly2dType.CubicSplinePoly) return new List<VertexData>(m_vertices);
            var control = m_vertices.Where(v => !v.Fit).Select(v => new[] { v.X, v.Y }).ToList();
            int degree = m_polyType == Poly2dType.QuadSplinePoly ? 2 : 3;
            return SplinePoints(control, degree, m_closed).Select(p => new VertexData { X = p[0], Y = p[1] }).ToList();
        }

        /// <summary>Points of a uniform B-spline (clamped when open, periodic when closed) through control points.</summary>
        internal static List<double[]> SplinePoints(List<double[]> control, int degree, bool closed)
        {
            int n = control.Count;
            if (n <= degree) return control.Select(c => new[] { c[0], c[1] }).ToList();
            var pts = new List<double[]>(control);
            if (closed) for (int i = 0; i < degree; i++) pts.Add(control[i]);
            int m = pts.Count;
            var knots = new double[m + degree + 1];
            for (int i = 0; i < knots.Length; i++)
            {
                if (closed) knots[i] = i;
                else knots[i] = i <= degree ? 0 : i >= m ? m - degree : i - degree;
            }
            double u0 = knots[degree], u1 = knots[m];
            // The count of points per span is fixed at SplineSegments here, while AutoCAD takes it
            // from the SPLINESEGS system variable in effect when the spline is fitted.
            int samples = (int)Math.Round(u1 - u0) * SplineSegments;
            var result = new List<double[]>();
            for (int s = 0; s <= samples; s++)
            {
                if (closed && s == samples) break;   // the closing segment comes from Closed
                double u = u0 + (u1 - u0) * s / samples;
                result.Add(DeBoor(pts, knots, degree, u));
            }
            return result;
        }

        private static double[] DeBoor(List<double[]> pts, double[] knots, int p, double u)
        {
            int m = pts.Count;
            int k = p;
            while (k < m - 1 && u >= knots[k + 1]) k++;
            var d = new double[p + 1][];
            for (int j = 0; j <= p; j++) d[j] = new[] { pts[j + k - p][0], pts[j + k - p][1] };
            for (int r = 1; r <= p; r++)
            {
                for (int j = p; j >= r; j--)
                {
                    double den = knots[j + 1 + k - r] - knots[j + k - p];
                    double alpha = den == 0 ? 0 : (u - knots[j + k - p]) / den;
                    d[j] = new[] { (1 - alpha) * d[j - 1][0] + alpha * d[j][0], (1 - alpha) * d[j - 1][1] + alpha * d[j][1] };
                }
            }
            return d[p];
        }

        internal override List<Seg> GetSegs()
        {
            List<VertexData> v = DrawnVertices();
            var segs = new List<Seg>();
            int count = v.Count < 2 ? 0 : (m_closed ? v.Count : v.Count - 1);
            for (int i = 0; i < count; i++)
            {
                VertexData a = v[i], b = v[(i + 1) % v.Count];
                segs.Add(Polyline.MakeSeg(m_normal, m_elevation, a.X, a.Y, b.X, b.Y, a.Bulge));
            }
            return segs;
        }

        internal override void TransformCore(Matrix3d transform)
        {
            Vector3d newNormal = m_normal.TransformBy(transform).GetNormal();
            bool mirror = Mirrors(transform);
            double scale = ScaleOf(transform);
            double elevation = Ocs.FromWorld(newNormal, Ocs.ToWorld(m_normal, 0, 0, m_elevation).TransformBy(transform)).Z;
            for (int i = 0; i < m_vertices.Count; i++)
            {
                VertexData v = m_vertices[i];
                Point3d o = Ocs.FromWorld(newNormal, Ocs.ToWorld(m_normal, v.X, v.Y, m_elevation).TransformBy(transform));
                v.X = o.X;
                v.Y = o.Y;
                if (i == 0) elevation = o.Z;
                if (mirror) v.Bulge = -v.Bulge;
                v.StartWidth *= scale;
                v.EndWidth *= scale;
                m_vertices[i] = v;
            }
            m_elevation = elevation;
            m_normal = newNormal;
            m_thickness *= scale;
        }

        /// <summary>Lines and arcs of the drawn polyline.</summary>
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

        /// <summary>A 2D polyline of pieces (split and offset results).</summary>
        internal override Curve PieceFrom(List<Seg> pieces, bool closed)
        {
            return Polyline.FromSegs(pieces, m_normal, closed).ConvertTo(false);
        }
    }

    public partial class Polyline3d : Curve
    {
        private List<PolylineVertex3d> m_vertices = new List<PolylineVertex3d>();
        private bool m_closed;
        private Poly3dType m_polyType = Poly3dType.SimplePoly;

        public Polyline3d() { }

        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            m_polyType = type;
            foreach (Point3d p in vertices) m_vertices.Add(new PolylineVertex3d(p));
            m_closed = closed;
        }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3ds("vertex", m_vertices.Select(v => v.Position));
            fields.SetBool("closed", m_closed);
            fields.SetEnum("polyType", m_polyType);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_vertices = fields.GetPoint3ds("vertex").Select(p => new PolylineVertex3d(p)).ToList();
            m_closed = fields.GetBool("closed");
            m_polyType = fields.GetEnum("polyType", Poly3dType.SimplePoly);
        }

        internal override void DeepCopyFields() { m_vertices = m_vertices.Select(v => new PolylineVertex3d(v.Position)).ToList(); }

        /// <summary>Adds a vertex at the end.</summary>
        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend)
        {
            if (vertexToAppend == null) throw Database.Error(ErrorStatus.NullObjectPointer, "No vertex.");
            NoteModified();
            m_vertices.Add(vertexToAppend);
            // The stub appends the vertex even when the polyline is in no drawing and always
            // returns ObjectId.Null; AutoCAD throws unless the polyline is already in a database,
            // and returns the appended vertex's own ObjectId.
            return ObjectId.Null;
        }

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

        internal override Vector3d PlaneNormal
        {
            get
            {
                // Newell's normal of the vertices (Z when they don't span a plane).
                double nx = 0, ny = 0, nz = 0;
                int n = m_vertices.Count;
                for (int i = 0; i < n; i++)
                {
                    Point3d a = m_vertices[i].Position, b = m_vertices[(i + 1) % n].Position;
                    nx += (a.Y - b.Y) * (a.Z + b.Z);
                    ny += (a.Z - b.Z) * (a.X + b.X);
                    nz += (a.X - b.X) * (a.Y + b.Y);
                }
                var v = new Vector3d(nx, ny, nz);
                return v.Length < 1e-12 ? Vector3d.ZAxis : v.GetNormal();
            }
        }

        internal override List<Seg> GetSegs()
        {
            var segs = new List<Seg>();
            int n = m_vertices.Count;
            int count = n < 2 ? 0 : (m_closed ? n : n - 1);
            for (int i = 0; i < count; i++) segs.Add(Seg.Line(m_vertices[i].Position, m_vertices[(i + 1) % n].Position));
            return segs;
        }

        internal override Point3d EmptyCurvePoint()
        {
            if (m_vertices.Count == 1) return m_vertices[0].Position;
            return base.EmptyCurvePoint();
        }

        internal override void TransformCore(Matrix3d transform)
        {
            foreach (PolylineVertex3d v in m_vertices) v.TransformCore(transform);
        }

        internal override List<Entity> ExplodeCore() => GetSegs().Where(s => s.Length > 0).Select(s => (Entity)new Line(s.Start, s.End)).ToList();

        internal override Curve PieceFrom(List<Seg> pieces, bool closed)
        {
            var pts = new Point3dCollection();
            foreach (Seg s in pieces) pts.Add(s.Start);
            if (pieces.Count > 0 && !closed) pts.Add(pieces[pieces.Count - 1].End);
            return new Polyline3d(Poly3dType.SimplePoly, pts, closed);
        }
    }

    /// <summary>A vertex of a 3D polyline.</summary>
    public partial class PolylineVertex3d : Entity
    {
        private Point3d m_position;

        public PolylineVertex3d() { }

        public PolylineVertex3d(Point3d point) { m_position = point; }

        protected internal override void SaveFields(DrawingFields fields)
        {
            base.SaveFields(fields);
            fields.SetPoint3d("position", m_position);
        }

        protected internal override void LoadFields(DrawingFields fields)
        {
            base.LoadFields(fields);
            m_position = fields.GetPoint3d("position");
        }

        /// <summary>
        /// Read-only in this stub, while AutoCAD's PolylineVertex3d.Position can also be set.
        /// </summary>
        public Point3d Position
        {
            get => m_position;
        }

        internal override void TransformCore(Matrix3d transform) { m_position = m_position.TransformBy(transform); }

        internal override Extents3d? ComputeExtents() => new Extents3d(m_position, m_position);
    }
}
