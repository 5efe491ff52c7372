// Stand-in for the CAD system's .NET API: the line and arc pieces that the curve entities are measured by
// (length, point at a distance, closest point, intersections), internal to the stand-in.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A straight piece or a circular arc in world coordinates. An arc is
    /// Center + Radius * (cos a * XAxis + sin a * YAxis) for a = StartAngle + t * Sweep, t in [0, 1];
    /// a negative Sweep runs clockwise about Normal (= XAxis x YAxis).
    /// </summary>
    internal sealed class Seg
    {
        public bool IsArc;
        public Point3d Start, End;
        public Point3d Center;
        public double Radius, StartAngle, Sweep;
        public Vector3d XAxis, YAxis;

        public static Seg Line(Point3d a, Point3d b) => new Seg { Start = a, End = b };

        public static Seg Arc(Point3d center, double radius, Vector3d xAxis, Vector3d yAxis, double startAngle, double sweep)
        {
            var s = new Seg { IsArc = true, Center = center, Radius = radius, XAxis = xAxis, YAxis = yAxis, StartAngle = startAngle, Sweep = sweep };
            s.Start = s.PointAt(0);
            s.End = s.PointAt(1);
            return s;
        }

        public Vector3d Normal => XAxis.CrossProduct(YAxis);

        public double Length => IsArc ? Radius * Math.Abs(Sweep) : Start.DistanceTo(End);

        public Point3d PointAt(double t)
        {
            if (!IsArc) return Start + (End - Start) * t;
            double a = StartAngle + t * Sweep;
            return Center + XAxis * (Radius * Math.Cos(a)) + YAxis * (Radius * Math.Sin(a));
        }

        /// <summary>The parameter t of the closest point (t clamped to [0,1] unless extend).</summary>
        public double ClosestT(Point3d p, bool extend)
        {
            if (!IsArc)
            {
                Vector3d d = End - Start;
                double len2 = d.DotProduct(d);
                if (len2 == 0) return 0;
                double t = (p - Start).DotProduct(d) / len2;
                return extend ? t : Math.Max(0, Math.Min(1, t));
            }
            Vector3d v = p - Center;
            double x = v.DotProduct(XAxis), y = v.DotProduct(YAxis);
            if (x == 0 && y == 0) return 0;
            double a = Math.Atan2(y, x);
            // Angle from the start, measured in the arc's direction.
            double rel = Sweep >= 0 ? a - StartAngle : StartAngle - a;
            rel = Entity.NormalizeAngle(rel);
            double sweep = Math.Abs(Sweep);
            if (rel <= sweep + 1e-12) return sweep == 0 ? 0 : rel / sweep;
            // Outside: the nearer end.
            return p.DistanceTo(Start) <= p.DistanceTo(End) ? 0 : 1;
        }

        /// <summary>The parameter t at a length along the piece.</summary>
        public double TAtLength(double length)
        {
            double len = Length;
            return len == 0 ? 0 : length / len;
        }

        /// <summary>The part of the piece between t0 and t1.</summary>
        public Seg Part(double t0, double t1)
        {
            if (!IsArc) return Line(PointAt(t0), PointAt(t1));
            return Arc(Center, Radius, XAxis, YAxis, StartAngle + t0 * Sweep, (t1 - t0) * Sweep);
        }

        public Seg Reversed()
        {
            if (!IsArc) return Line(End, Start);
            return Arc(Center, Radius, XAxis, YAxis, StartAngle + Sweep, -Sweep);
        }

        public void AddExtentsTo(List<Point3d> points)
        {
            points.Add(Start);
            points.Add(End);
            if (!IsArc) return;
            // The extreme points of the circle in X, Y, Z that lie on the arc.
            for (int axis = 0; axis < 3; axis++)
            {
                double cx = axis == 0 ? XAxis.X : axis == 1 ? XAxis.Y : XAxis.Z;
                double cy = axis == 0 ? YAxis.X : axis == 1 ? YAxis.Y : YAxis.Z;
                if (cx == 0 && cy == 0) continue;
                double a = Math.Atan2(cy, cx);
                foreach (double cand in new[] { a, a + Math.PI })
                {
                    double rel = Sweep >= 0 ? cand - StartAngle : StartAngle - cand;
                    if (Entity.NormalizeAngle(rel) <= Math.Abs(Sweep))
                        points.Add(Center + XAxis * (Radius * Math.Cos(cand)) + YAxis * (Radius * Math.Sin(cand)));
                }
            }
        }

        // ---- intersections in the XY plane (z taken from this piece) ----

        /// <summary>
        /// Points where two pieces meet, seen from above (XY). extendThis / extendOther: a straight piece
        /// counts as its whole line, an arc as its whole circle.
        /// </summary>
        public static List<Point3d> Intersect(Seg a, Seg b, bool extendThis, bool extendOther)
        {
            var result = new List<Point3d>();
            var cands = new List<double[]>();   // x, y
            if (!a.IsArc && !b.IsArc)
            {
                double x1 = a.Start.X, y1 = a.Start.Y, dx1 = a.End.X - x1, dy1 = a.End.Y - y1;
                double x2 = b.Start.X, y2 = b.Start.Y, dx2 = b.End.X - x2, dy2 = b.End.Y - y2;
                double den = dx1 * dy2 - dy1 * dx2;
                if (Math.Abs(den) < 1e-15) return result;
                double t = ((x2 - x1) * dy2 - (y2 - y1) * dx2) / den;
                cands.Add(new[] { x1 + t * dx1, y1 + t * dy1 });
            }
            else if (a.IsArc && b.IsArc)
            {
                CircleCircle(a.Center.X, a.Center.Y, a.Radius, b.Center.X, b.Center.Y, b.Radius, cands);
            }
            else
            {
                Seg line = a.IsArc ? b : a, arc = a.IsArc ? a : b;
                LineCircle(line.Start.X, line.Start.Y, line.End.X, line.End.Y, arc.Center.X, arc.Center.Y, arc.Radius, cands);
            }
            foreach (double[] c in cands)
            {
                if (!a.Contains2d(c[0], c[1], extendThis) || !b.Contains2d(c[0], c[1], extendOther)) continue;
                double z = a.ZAt2d(c[0], c[1]);
                var p = new Point3d(c[0], c[1], z);
                bool dup = false;
                foreach (Point3d q in result) if (q.DistanceTo(p) < 1e-9) dup = true;
                if (!dup) result.Add(p);
            }
            return result;
        }

        private double ZAt2d(double x, double y)
        {
            if (!IsArc)
            {
                double dx = End.X - Start.X, dy = End.Y - Start.Y;
                double len2 = dx * dx + dy * dy;
                if (len2 == 0) return Start.Z;
                double t = ((x - Start.X) * dx + (y - Start.Y) * dy) / len2;
                return Start.Z + t * (End.Z - Start.Z);
            }
            return Center.Z;
        }

        // True when (x, y) lies on the piece seen from above.
        private bool Contains2d(double x, double y, bool extend)
        {
            const double eps = 1e-9;
            if (!IsArc)
            {
                if (extend) return true;
                double dx = End.X - Start.X, dy = End.Y - Start.Y;
                double len2 = dx * dx + dy * dy;
                if (len2 == 0) return Math.Abs(x - Start.X) < eps && Math.Abs(y - Start.Y) < eps;
                double t = ((x - Start.X) * dx + (y - Start.Y) * dy) / len2;
                double tol = eps / Math.Sqrt(len2);
                return t >= -tol && t <= 1 + tol;
            }
            if (extend) return true;
            double a = Math.Atan2(y - Center.Y, x - Center.X);
            // The arc's angles seen from above: turn direction flips when the arc's normal points down.
            bool ccwSeenFromAbove = (Sweep >= 0) == (Normal.Z >= 0);
            double startSeen = Math.Atan2(Start.Y - Center.Y, Start.X - Center.X);
            double rel = ccwSeenFromAbove ? a - startSeen : startSeen - a;
            rel = Entity.NormalizeAngle(rel);
            double sweep = Math.Abs(Sweep);
            double tolA = Radius > 0 ? eps / Radius : 0;
            return rel <= sweep + tolA || rel >= 2 * Math.PI - tolA;
        }

        internal static void LineCircle(double x1, double y1, double x2, double y2, double cx, double cy, double r, List<double[]> result)
        {
            double dx = x2 - x1, dy = y2 - y1;
            double a = dx * dx + dy * dy;
            if (a == 0) return;
            double fx = x1 - cx, fy = y1 - cy;
            double b = 2 * (fx * dx + fy * dy);
            double c = fx * fx + fy * fy - r * r;
            double disc = b * b - 4 * a * c;
            if (disc < -1e-12 * Math.Max(1, b * b)) return;
            if (disc < 0) disc = 0;
            double sq = Math.Sqrt(disc);
            double t1 = (-b - sq) / (2 * a), t2 = (-b + sq) / (2 * a);
            result.Add(new[] { x1 + t1 * dx, y1 + t1 * dy });
            if (sq > 0) result.Add(new[] { x1 + t2 * dx, y1 + t2 * dy });
        }

        internal static void CircleCircle(double x1, double y1, double r1, double x2, double y2, double r2, List<double[]> result)
        {
            double dx = x2 - x1, dy = y2 - y1;
            double d = Math.Sqrt(dx * dx + dy * dy);
            if (d == 0 || d > r1 + r2 + 1e-12 || d < Math.Abs(r1 - r2) - 1e-12) return;
            double a = (r1 * r1 - r2 * r2 + d * d) / (2 * d);
            double h2 = r1 * r1 - a * a;
            double h = h2 > 0 ? Math.Sqrt(h2) : 0;
            double mx = x1 + a * dx / d, my = y1 + a * dy / d;
            result.Add(new[] { mx + h * dy / d, my - h * dx / d });
            if (h > 0) result.Add(new[] { mx - h * dy / d, my + h * dx / d });
        }
    }

    /// <summary>The object coordinate system of a normal (the CAD's arbitrary axis rule).</summary>
    internal static class Ocs
    {
        public static bool IsWorldZ(Vector3d n) => Math.Abs(n.X) < 1e-12 && Math.Abs(n.Y) < 1e-12 && n.Z > 0;

        public static void Axes(Vector3d normal, out Vector3d xAxis, out Vector3d yAxis)
        {
            Vector3d n = normal.GetNormal();
            Vector3d ax = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64
                ? Vector3d.YAxis.CrossProduct(n)
                : Vector3d.ZAxis.CrossProduct(n);
            xAxis = ax.GetNormal();
            yAxis = n.CrossProduct(xAxis).GetNormal();
        }

        /// <summary>A point of the object coordinate system in world coordinates.</summary>
        public static Point3d ToWorld(Vector3d normal, double x, double y, double z)
        {
            if (IsWorldZ(normal)) return new Point3d(x, y, z);
            Axes(normal, out Vector3d ax, out Vector3d ay);
            Vector3d n = normal.GetNormal();
            return Point3d.Origin + ax * x + ay * y + n * z;
        }

        /// <summary>A world point in the object coordinate system (x, y, z).</summary>
        public static Point3d FromWorld(Vector3d normal, Point3d p)
        {
            if (IsWorldZ(normal)) return p;
            Axes(normal, out Vector3d ax, out Vector3d ay);
            Vector3d v = p - Point3d.Origin;
            return new Point3d(v.DotProduct(ax), v.DotProduct(ay), v.DotProduct(normal.GetNormal()));
        }
    }
}
