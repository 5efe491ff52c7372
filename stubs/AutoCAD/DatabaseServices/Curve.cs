// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.DatabaseServices.Curve, the base of lines, arcs and polylines.
// Every curve is measured through its pieces (Seg, world coordinates); a curve kind maps its parameter to a
// piece and a fraction of it (polylines: vertex index + fraction; lines: distance; arcs and circles: angle).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Curve : Entity
    {
        protected Curve() { }

        /// <summary>The pieces of the curve in world coordinates, in order.</summary>
        internal abstract List<Seg> GetSegs();

        /// <summary>The normal of the curve's plane (for areas and offsets).</summary>
        internal virtual Vector3d PlaneNormal => Vector3d.ZAxis;

        internal virtual bool IsClosedCurve => false;

        // ---- parameter mapping (default: parameter = piece index + fraction) ----

        internal virtual double ParamOf(List<Seg> segs, int index, double t) => index + t;

        internal virtual void PieceOf(List<Seg> segs, double param, out int index, out double t)
        {
            if (segs.Count == 0)
            {
                index = -1;
                t = 0;
                return;
            }
            index = (int)Math.Floor(param);
            if (index >= segs.Count) index = segs.Count - 1;
            if (index < 0) index = 0;
            t = param - index;
        }

        public virtual double StartParam => 0.0;

        public virtual double EndParam => GetSegs().Count;

        public Point3d StartPoint => GetPointAtParameter(StartParam);

        public Point3d EndPoint => GetPointAtParameter(EndParam);

        // ---- points and parameters ----

        private void CheckParam(double param)
        {
            double tol = 1e-9 * Math.Max(1.0, Math.Abs(EndParam));
            if (param < StartParam - tol || param > EndParam + tol)
                throw Database.Error(ErrorStatus.InvalidInput, "Parameter " + param + " is off the curve.");
        }

        public Point3d GetPointAtParameter(double value)
        {
            List<Seg> segs = GetSegs();
            if (segs.Count == 0) return EmptyCurvePoint();
            CheckParam(value);
            PieceOf(segs, value, out int i, out double t);
            return segs[i].PointAt(t);
        }

        /// <summary>The point of a curve without pieces (a one-vertex polyline ...).</summary>
        internal virtual Point3d EmptyCurvePoint() => throw Database.Error(ErrorStatus.DegenerateGeometry, "The curve is empty.");

        public double GetParameterAtPoint(Point3d point)
        {
            List<Seg> segs = GetSegs();
            if (segs.Count == 0) return StartParam;
            FindClosest(segs, point, false, out int i, out double t, out Point3d closest);
            if (closest.DistanceTo(point) > OnCurveTolerance(segs))
                throw Database.Error(ErrorStatus.InvalidInput, "The point is not on the curve.");
            return ParamOf(segs, i, t);
        }

        private static double OnCurveTolerance(List<Seg> segs)
        {
            double size = 0;
            foreach (Seg s in segs) size = Math.Max(size, Math.Max(Math.Abs(s.Start.X) + Math.Abs(s.Start.Y), s.Length));
            return 1e-6 * Math.Max(1.0, size) + 1e-6;
        }

        public double GetDistanceAtParameter(double value)
        {
            List<Seg> segs = GetSegs();
            if (segs.Count == 0) return 0;
            CheckParam(value);
            PieceOf(segs, value, out int index, out double t);
            double d = 0;
            for (int i = 0; i < index; i++) d += segs[i].Length;
            return d + segs[index].Length * t;
        }

        public double GetParameterAtDistance(double dist)
        {
            List<Seg> segs = GetSegs();
            if (segs.Count == 0) return StartParam;
            double total = segs.Sum(s => s.Length);
            if (dist < -1e-9 || dist > total + 1e-9 * Math.Max(1, total))
                throw Database.Error(ErrorStatus.InvalidInput, "Distance " + dist + " is off the curve.");
            double rest = Math.Max(0, dist);
            for (int i = 0; i < segs.Count; i++)
            {
                double len = segs[i].Length;
                if (rest <= len || i == segs.Count - 1) return ParamOf(segs, i, Math.Min(1, segs[i].TAtLength(rest)));
                rest -= len;
            }
            return EndParam;
        }

        public Point3d GetPointAtDist(double value) => GetPointAtParameter(GetParameterAtDistance(value));

        public double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));

        /// <summary>Length of the whole curve.</summary>
        public double Length => GetSegs().Sum(s => s.Length);

        /// <summary>The nearest point of the curve; extend lets the end pieces of an open curve go on as lines.</summary>
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            List<Seg> segs = GetSegs();
            if (segs.Count == 0) return EmptyCurvePoint();
            FindClosest(segs, givenPoint, extend && !IsClosedCurve, out _, out _, out Point3d closest);
            return closest;
        }

        internal void FindClosest(List<Seg> segs, Point3d p, bool extend, out int index, out double t, out Point3d closest)
        {
            index = 0;
            t = 0;
            closest = segs[0].Start;
            double best = double.MaxValue;
            for (int i = 0; i < segs.Count; i++)
            {
                Seg s = segs[i];
                // With extend, only straight end pieces are continued; an arc piece is never
                // extended in this stub, unlike AutoCAD, where extending an arc treats it as its
                // whole circle.
                bool ext = extend && !s.IsArc && (i == 0 || i == segs.Count - 1);
                double ti = s.ClosestT(p, ext);
                if (ext)
                {
                    // Only the outer end of an end piece goes on.
                    if (i == 0 && segs.Count > 1 && ti > 1) ti = 1;
                    if (i == segs.Count - 1 && segs.Count > 1 && ti < 0) ti = 0;
                }
                Point3d q = s.PointAt(ti);
                double d = q.DistanceTo(p);
                if (d < best - 1e-12)
                {
                    best = d;
                    index = i;
                    t = ti;
                    closest = q;
                }
            }
        }

        // ---- area ----

        /// <summary>Signed area in the plane of a normal (positive counterclockwise about it).</summary>
        internal static double SignedArea(List<Seg> segs, Vector3d normal)
        {
            if (segs.Count == 0) return 0;
            Vector3d n = normal.GetNormal();
            double area = 0;
            Point3d first = Ocs.FromWorld(n, segs[0].Start);
            Point3d last = first;
            foreach (Seg s in segs)
            {
                Point3d a = Ocs.FromWorld(n, s.Start), b = Ocs.FromWorld(n, s.End);
                area += (a.X * b.Y - b.X * a.Y) / 2;
                if (s.IsArc)
                {
                    double sweep = Math.Abs(s.Sweep);
                    double seg = s.Radius * s.Radius / 2 * (sweep - Math.Sin(sweep));
                    bool ccw = (s.Sweep >= 0) == (s.Normal.DotProduct(n) >= 0);
                    area += ccw ? seg : -seg;
                }
                last = b;
            }
            area += (last.X * first.Y - first.X * last.Y) / 2;
            return area;
        }

        // ---- extents, transformation help ----

        internal override Extents3d? ComputeExtents()
        {
            var points = new List<Point3d>();
            foreach (Seg s in GetSegs()) s.AddExtentsTo(points);
            if (points.Count == 0) return EmptyExtents();
            return ExtentsOf(points);
        }

        internal virtual Extents3d? EmptyExtents() => null;

        // ---- offsets and splits ----

        /// <summary>
        /// Curves at a distance: positive to the right of the direction of travel (outside of a
        /// counterclockwise closed curve), negative to the left.
        /// </summary>
        public DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            var result = new DBObjectCollection();
            foreach (Curve c in OffsetCore(offsetDist)) result.Add(c);
            return result;
        }

        internal virtual List<Curve> OffsetCore(double offsetDist)
        {
            List<Seg> pieces = OffsetSegs(GetSegs(), offsetDist, PlaneNormal, IsClosedCurve);
            if (pieces == null) throw Database.Error(ErrorStatus.InvalidInput, "The offset makes no curve.");
            Curve c = PieceFrom(pieces, IsClosedCurve);
            c.SetPropertiesFrom(this);
            return new List<Curve> { c };
        }

        /// <summary>The curve split at points of it (points at the ends of an open curve are left out).</summary>
        public DBObjectCollection GetSplitCurves(Point3dCollection points)
        {
            var parameters = new List<double>();
            foreach (Point3d p in points) parameters.Add(GetParameterAtPoint(GetClosestPointTo(p, false)));
            return SplitAt(parameters);
        }

        private DBObjectCollection SplitAt(List<double> parameters)
        {
            var result = new DBObjectCollection();
            List<Seg> segs = GetSegs();
            double sp = StartParam, ep = EndParam;
            double tol = 1e-9 * Math.Max(1, Math.Abs(ep - sp));
            var cuts = new List<double>();
            foreach (double p in parameters.OrderBy(x => x))
            {
                if (p < sp - tol || p > ep + tol) throw Database.Error(ErrorStatus.InvalidInput, "Parameter " + p + " is off the curve.");
                bool atEnd = p <= sp + tol || p >= ep - tol;
                if (atEnd && !IsClosedCurve) continue;
                double q = atEnd ? sp : p;
                if (cuts.Count > 0 && Math.Abs(cuts[cuts.Count - 1] - q) <= tol) continue;
                if (cuts.Count > 0 && Math.Abs(cuts[0] - q) <= tol) continue;
                cuts.Add(q);
            }
            cuts.Sort();
            if (cuts.Count == 0) return result;
            var ranges = new List<double[]>();
            if (IsClosedCurve)
            {
                for (int i = 0; i + 1 < cuts.Count; i++) ranges.Add(new[] { cuts[i], cuts[i + 1] });
                ranges.Add(new[] { cuts[cuts.Count - 1], cuts[0] });   // through the end and the start
            }
            else
            {
                double from = sp;
                foreach (double c in cuts)
                {
                    ranges.Add(new[] { from, c });
                    from = c;
                }
                ranges.Add(new[] { from, ep });
            }
            foreach (double[] r in ranges)
            {
                List<Seg> part = r[0] < r[1] ? SegsBetween(segs, r[0], r[1]) : SegsBetween(segs, r[0], ep).Concat(SegsBetween(segs, sp, r[1])).ToList();
                if (part.Count == 0) continue;
                Curve piece = PieceFrom(part, false);
                piece.SetPropertiesFrom(this);
                result.Add(piece);
            }
            return result;
        }

        /// <summary>The pieces between two parameters (zero-length parts left out).</summary>
        internal List<Seg> SegsBetween(List<Seg> segs, double from, double to)
        {
            var result = new List<Seg>();
            if (to <= from) return result;
            PieceOf(segs, from, out int i0, out double t0);
            PieceOf(segs, to, out int i1, out double t1);
            if (i1 > i0 && t1 <= 1e-12)
            {
                i1--;
                t1 = 1;
            }
            for (int i = i0; i <= i1; i++)
            {
                double a = i == i0 ? t0 : 0, b = i == i1 ? t1 : 1;
                if (b - a > 1e-12) result.Add(segs[i].Part(a, b));
            }
            return result;
        }

        /// <summary>A curve of this kind (or a polyline) made of pieces.</summary>
        internal virtual Curve PieceFrom(List<Seg> pieces, bool closed) => Polyline.FromSegs(pieces, PlaneNormal, closed);

        /// <summary>
        /// The pieces of a chain moved sideways by a distance (right of travel positive), with neighbours
        /// meeting at the crossings of their moved lines/circles; null when an arc would vanish.
        /// </summary>
        internal static List<Seg> OffsetSegs(List<Seg> segs, double d, Vector3d normal, bool closed)
        {
            Vector3d n = normal.GetNormal();
            var moved = new List<Seg>();
            foreach (Seg s in segs)
            {
                if (s.IsArc)
                {
                    // Right of travel is away from the centre for an arc turning left (counterclockwise about n).
                    bool ccw = (s.Sweep >= 0) == (s.Normal.DotProduct(n) >= 0);
                    double r = ccw ? s.Radius + d : s.Radius - d;
                    if (r <= 1e-12) return null;
                    moved.Add(Seg.Arc(s.Center, r, s.XAxis, s.YAxis, s.StartAngle, s.Sweep));
                }
                else
                {
                    Vector3d dir = s.End - s.Start;
                    if (dir.Length == 0)
                    {
                        moved.Add(s);
                        continue;
                    }
                    Vector3d right = dir.CrossProduct(n).GetNormal();
                    moved.Add(Seg.Line(s.Start + right * d, s.End + right * d));
                }
            }
            int count = moved.Count;
            // Where neighbours meet.
            var joints = new Point3d?[count + 1];
            for (int i = 0; i < count; i++)
            {
                int j = i + 1;
                if (j == count)
                {
                    if (!closed) break;
                    j = 0;
                }
                Point3d original = segs[i].End;
                List<Point3d> meets = Seg.Intersect(moved[i], moved[j], true, true);
                Point3d joint = meets.Count == 0
                    ? moved[i].End
                    : meets.OrderBy(p => p.DistanceTo(original)).First();
                if (j == 0) joints[0] = joint;
                joints[i + 1] = joint;
            }
            var result = new List<Seg>();
            for (int i = 0; i < count; i++)
            {
                Seg m = moved[i];
                Point3d a = joints[i] ?? m.Start, b = joints[i + 1] ?? m.End;
                if (i == count - 1 && !closed) b = m.End;
                if (i == 0 && !closed) a = m.Start;
                if (!m.IsArc)
                {
                    result.Add(Seg.Line(new Point3d(a.X, a.Y, m.Start.Z), new Point3d(b.X, b.Y, m.End.Z)));
                }
                else
                {
                    Vector3d va = a - m.Center, vb = b - m.Center;
                    double aa = Math.Atan2(va.DotProduct(m.YAxis), va.DotProduct(m.XAxis));
                    double ab = Math.Atan2(vb.DotProduct(m.YAxis), vb.DotProduct(m.XAxis));
                    double sweep = m.Sweep >= 0 ? NormalizeAngle(ab - aa) : -NormalizeAngle(aa - ab);
                    // The joints move the ends only a little: keep the turn closest to the moved arc's.
                    if (sweep - m.Sweep > Math.PI) sweep -= 2 * Math.PI;
                    else if (m.Sweep - sweep > Math.PI) sweep += 2 * Math.PI;
                    result.Add(Seg.Arc(m.Center, m.Radius, m.XAxis, m.YAxis, aa, sweep));
                }
            }
            return result;
        }
    }
}
