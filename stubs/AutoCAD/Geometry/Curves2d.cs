// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Geometry 2D curves (LineSegment2d, CircularArc2d).
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// A bounded 2D curve. Curves hold no native resources here, so Dispose does nothing; it is
    /// kept because callers dispose curves after use.
    /// </summary>
    public abstract partial class Curve2d : IDisposable
    {
        public abstract Point2d StartPoint { get; }
        public abstract Point2d EndPoint { get; }

        public void Dispose() { }
    }

    /// <summary>
    /// The straight segment from StartPoint to EndPoint. Its parameter runs from 0 at
    /// StartPoint to 1 at EndPoint.
    /// </summary>
    public partial class LineSegment2d : Curve2d
    {
        private readonly Point2d start;
        private readonly Point2d end;

        public LineSegment2d(Point2d startPoint, Point2d endPoint)
        {
            start = startPoint;
            end = endPoint;
        }

        public override Point2d StartPoint => start;
        public override Point2d EndPoint => end;

        public double Length => start.GetDistanceTo(end);

        /// <summary>The point at parameter t (0 = start, 1 = end; other values extend the line).</summary>
        public Point2d EvaluatePoint(double t)
        {
            return new Point2d(start.X + t * (end.X - start.X), start.Y + t * (end.Y - start.Y));
        }

        /// <summary>
        /// The parameter of the foot of the perpendicular from p onto the segment's line, so a
        /// point on the segment gives a value in [0, 1]. Example: on (0,0)-(10,0), (6,0) gives 0.6.
        /// </summary>
        public double GetParameterOf(Point2d p)
        {
            Vector2d d = start.GetVectorTo(end);
            double len2 = d.DotProduct(d);
            if (len2 == 0.0)
                return 0.0;
            return start.GetVectorTo(p).DotProduct(d) / len2;
        }

        /// <summary>True when p lies within t.EqualPoint of the segment.</summary>
        public bool IsOn(Point2d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;

        /// <summary>
        /// True when the two segments lie on one line: their directions agree within
        /// t.EqualVector (as unit vectors, either sense) and both ends of other lie within
        /// t.EqualPoint of this segment's line.
        /// </summary>
        public bool IsColinearTo(LineSegment2d other, Tolerance t)
        {
            Vector2d u1 = start.GetVectorTo(end).GetNormal();
            Vector2d u2 = other.start.GetVectorTo(other.end).GetNormal();
            if (u1.Length == 0.0 || u2.Length == 0.0)
                return false;
            if ((u1 - u2).Length > t.EqualVector && (u1 + u2).Length > t.EqualVector)
                return false;
            return LineDistanceTo(other.start) <= t.EqualPoint && LineDistanceTo(other.end) <= t.EqualPoint;
        }

        /// <summary>
        /// The intersection point of two segments, as a one-element array, or null when they do
        /// not meet. Crossing lines meet at their line intersection when that point lies within
        /// t.EqualPoint of both segments. Parallel segments (directions within t.EqualVector)
        /// meet only when they lie on one line and touch end to end (shared stretch not longer
        /// than t.EqualPoint); colinear segments sharing a longer stretch give null.
        /// </summary>
        public Point2d[] IntersectWith(LineSegment2d other, Tolerance t)
        {
            Vector2d d1 = start.GetVectorTo(end);
            Vector2d d2 = other.start.GetVectorTo(other.end);
            double len1 = d1.Length;
            double len2 = d2.Length;
            if (len1 == 0.0 || len2 == 0.0)
            {
                // A degenerate segment is a point: it meets the other when it lies on it.
                Point2d p = len1 == 0.0 ? start : other.start;
                LineSegment2d s = len1 == 0.0 ? other : this;
                return s.IsOn(p, t) ? new[] { p } : null;
            }
            double cross = d1.X * d2.Y - d1.Y * d2.X;
            if (Math.Abs(cross) / (len1 * len2) > t.EqualVector)
            {
                Vector2d w = start.GetVectorTo(other.start);
                double s1 = (w.X * d2.Y - w.Y * d2.X) / cross;
                Point2d p = EvaluatePoint(s1);
                if (DistanceTo(p) <= t.EqualPoint && other.DistanceTo(p) <= t.EqualPoint)
                    return new[] { p };
                return null;
            }
            // Parallel: only colinear segments touching end to end meet in one point.
            if (LineDistanceTo(other.start) > t.EqualPoint || LineDistanceTo(other.end) > t.EqualPoint)
                return null;
            double a = GetParameterOf(other.start);
            double b = GetParameterOf(other.end);
            double lo = Math.Max(0.0, Math.Min(a, b));
            double hi = Math.Min(1.0, Math.Max(a, b));
            double overlap = (hi - lo) * len1;
            if (overlap < -t.EqualPoint || overlap > t.EqualPoint)
                return null;
            return new[] { EvaluatePoint((lo + hi) / 2.0) };
        }

        /// <summary>The shortest distance from p to the segment.</summary>
        internal double DistanceTo(Point2d p)
        {
            double u = Math.Max(0.0, Math.Min(1.0, GetParameterOf(p)));
            return EvaluatePoint(u).GetDistanceTo(p);
        }

        // Distance from p to the infinite line through the segment.
        private double LineDistanceTo(Point2d p)
        {
            return EvaluatePoint(GetParameterOf(p)).GetDistanceTo(p);
        }
    }

    /// <summary>
    /// A circular arc: the points Center + Radius * (ReferenceVector turned by a), for a from
    /// StartAngle to EndAngle, turned counterclockwise, or clockwise when IsClockWise.
    /// </summary>
    public partial class CircularArc2d : Curve2d
    {
        private readonly Point2d center;
        private readonly double radius;
        private readonly double startAngle;
        private readonly double endAngle;
        private readonly Vector2d referenceVector;
        private readonly bool isClockWise;

        /// <summary>
        /// The arc about center from startAngle to endAngle, measured from referenceVector
        /// (counterclockwise, or clockwise when isClockWise). The arc is stored with StartAngle 0
        /// and EndAngle equal to the sweep (endAngle - startAngle), its ReferenceVector turned
        /// to point at the start point, as callers read EndAngle as the arc's sweep.
        /// </summary>
        public CircularArc2d(Point2d center, double radius, double startAngle, double endAngle,
            Vector2d referenceVector, bool isClockWise)
        {
            this.center = center;
            this.radius = radius;
            this.isClockWise = isClockWise;
            this.referenceVector = Turn(referenceVector.GetNormal(), isClockWise ? -startAngle : startAngle);
            this.startAngle = 0.0;
            this.endAngle = endAngle - startAngle;
        }

        /// <summary>
        /// The arc from startPoint to endPoint given by a polyline bulge. With bulgeFlag false,
        /// bulge is tan(sweep / 4), positive for a counterclockwise arc, negative for clockwise.
        /// With bulgeFlag true, bulge is the signed height of the arc above its chord. The
        /// result has StartAngle 0, EndAngle equal to the sweep, and its ReferenceVector points
        /// from the centre to startPoint.
        /// </summary>
        public CircularArc2d(Point2d startPoint, Point2d endPoint, double bulge, bool bulgeFlag)
        {
            double chord = startPoint.GetDistanceTo(endPoint);
            double b = bulgeFlag ? (chord == 0.0 ? 0.0 : 2.0 * bulge / chord) : bulge;
            if (b == 0.0 || chord == 0.0)
                throw new ArgumentException("A zero bulge or a zero-length chord makes no arc.");
            double sweep = 4.0 * Math.Atan(Math.Abs(b));
            radius = chord / (2.0 * Math.Sin(sweep / 2.0));
            // The centre lies on the chord's perpendicular bisector, on the left of start->end
            // for a counterclockwise arc (b > 0) and on the right for a clockwise one.
            Vector2d along = startPoint.GetVectorTo(endPoint).MultiplyBy(1.0 / chord);
            Vector2d left = new Vector2d(-along.Y, along.X);
            Point2d mid = new Point2d((startPoint.X + endPoint.X) / 2.0, (startPoint.Y + endPoint.Y) / 2.0);
            center = mid.Add(left.MultiplyBy(chord / 2.0 * (1.0 - b * b) / (2.0 * b)));
            referenceVector = center.GetVectorTo(startPoint).GetNormal();
            startAngle = 0.0;
            endAngle = sweep;
            isClockWise = b < 0.0;
        }

        public Point2d Center => center;
        public double Radius => radius;
        public double StartAngle => startAngle;
        public double EndAngle => endAngle;
        public Vector2d ReferenceVector => referenceVector;
        public bool IsClockWise => isClockWise;

        public override Point2d StartPoint => PointAtAngle(startAngle);
        public override Point2d EndPoint => PointAtAngle(endAngle);

        /// <summary>
        /// numSample points evenly spaced along the arc from StartPoint to EndPoint, both
        /// included; a single sample is the start point.
        /// </summary>
        public Point2d[] GetSamplePoints(int numSample)
        {
            if (numSample <= 0)
                return new Point2d[0];
            Point2d[] points = new Point2d[numSample];
            if (numSample == 1)
            {
                points[0] = StartPoint;
                return points;
            }
            for (int i = 0; i < numSample; i++)
                points[i] = PointAtAngle(startAngle + (endAngle - startAngle) * i / (numSample - 1));
            return points;
        }

        private Point2d PointAtAngle(double a)
        {
            return center.Add(Turn(referenceVector, isClockWise ? -a : a).MultiplyBy(radius));
        }

        // v turned counterclockwise by angle a.
        private static Vector2d Turn(Vector2d v, double a)
        {
            double c = Math.Cos(a);
            double n = Math.Sin(a);
            return new Vector2d(v.X * c - v.Y * n, v.X * n + v.Y * c);
        }
    }
}
