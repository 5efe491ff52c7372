// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Geometry 3D curves (LineSegment3d, CircularArc3d, Line3d) and their Interval.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// A bounded 3D curve whose parameter runs from 0 at StartPoint to 1 at EndPoint. Curves
    /// hold no native resources here, so Dispose does nothing; callers dispose them after use.
    /// </summary>
    public abstract partial class Curve3d : IDisposable
    {
        public abstract Point3d StartPoint { get; }
        public abstract Point3d EndPoint { get; }

        /// <summary>The point at parameter t in [0, 1].</summary>
        public abstract Point3d EvaluatePoint(double t);

        /// <summary>The parameter in [0, 1] of the curve point closest to p.</summary>
        public abstract double GetParameterOf(Point3d p);

        /// <summary>The length between two parameters; the tolerance is not needed for lines and arcs.</summary>
        public abstract double GetLength(double fromParameter, double toParameter, double tolerance);

        /// <summary>The parameter range of the curve, 0 to 1.</summary>
        public Interval GetInterval() => new Interval(0.0, 1.0);

        /// <summary>The curve point closest to p.</summary>
        public Point3d GetClosestPointTo(Point3d p) => EvaluatePoint(GetParameterOf(p));

        /// <summary>True when p lies within t.EqualPoint of the curve.</summary>
        public bool IsOn(Point3d p, Tolerance t) => GetClosestPointTo(p).DistanceTo(p) <= t.EqualPoint;

        public void Dispose() { }
    }

    /// <summary>A parameter range from LowerBound to UpperBound.</summary>
    public class Interval
    {
        public Interval(double lowerBound, double upperBound)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        public double LowerBound { get; }
        public double UpperBound { get; }
    }

    /// <summary>The straight segment from StartPoint to EndPoint.</summary>
    public partial class LineSegment3d : Curve3d
    {
        private readonly Point3d start;
        private readonly Point3d end;

        public LineSegment3d(Point3d startPoint, Point3d endPoint)
        {
            start = startPoint;
            end = endPoint;
        }

        public override Point3d StartPoint => start;
        public override Point3d EndPoint => end;

        public double Length => start.DistanceTo(end);

        public override Point3d EvaluatePoint(double t)
        {
            return new Point3d(start.X + t * (end.X - start.X), start.Y + t * (end.Y - start.Y), start.Z + t * (end.Z - start.Z));
        }

        public override double GetParameterOf(Point3d p)
        {
            Vector3d d = start.GetVectorTo(end);
            double len2 = d.DotProduct(d);
            if (len2 == 0.0)
                return 0.0;
            return Math.Max(0.0, Math.Min(1.0, start.GetVectorTo(p).DotProduct(d) / len2));
        }

        public override double GetLength(double fromParameter, double toParameter, double tolerance)
        {
            return Math.Abs(toParameter - fromParameter) * Length;
        }
    }

    /// <summary>
    /// A circular arc in the plane through Center with the given Normal: the points
    /// Center + Radius * (cos a * X + sin a * Y), for a from StartAngle to EndAngle, where X is
    /// ReferenceVector (made perpendicular to Normal) and Y is Normal x X. The arc therefore
    /// runs counterclockwise seen from the tip of Normal; use a -Z normal for a clockwise arc
    /// in the XY plane.
    /// </summary>
    public partial class CircularArc3d : Curve3d
    {
        private readonly Point3d center;
        private readonly Vector3d normal;
        private readonly Vector3d xAxis;
        private readonly Vector3d yAxis;
        private readonly double radius;
        private readonly double startAngle;
        private readonly double endAngle;

        public CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius,
            double startAngle, double endAngle)
        {
            this.center = center;
            this.normal = normal.GetNormal();
            Vector3d x = referenceVector - this.normal.MultiplyBy(referenceVector.DotProduct(this.normal));
            if (x.Length == 0.0)
                x = new Plane(center, this.normal).GetCoordinateSystem().Xaxis;
            xAxis = x.GetNormal();
            yAxis = this.normal.CrossProduct(xAxis).GetNormal();
            this.radius = radius;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
        }

        public override Point3d StartPoint => PointAtAngle(startAngle);
        public override Point3d EndPoint => PointAtAngle(endAngle);

        public override Point3d EvaluatePoint(double t) => PointAtAngle(startAngle + t * (endAngle - startAngle));

        public override double GetParameterOf(Point3d p)
        {
            double sweep = endAngle - startAngle;
            if (sweep <= 0.0)
                return 0.0;
            Vector3d v = center.GetVectorTo(p);
            double px = v.DotProduct(xAxis);
            double py = v.DotProduct(yAxis);
            if (px == 0.0 && py == 0.0)
                return 0.0; // the centre is equally far from every arc point
            // The angle of p's projection, counted from StartAngle in [0, 2pi).
            double a = Math.Atan2(py, px) - startAngle;
            a -= 2.0 * Math.PI * Math.Floor(a / (2.0 * Math.PI));
            if (a <= sweep)
                return a / sweep;
            // Outside the sweep the nearer end is closest.
            return p.DistanceTo(StartPoint) <= p.DistanceTo(EndPoint) ? 0.0 : 1.0;
        }

        public override double GetLength(double fromParameter, double toParameter, double tolerance)
        {
            return Math.Abs(toParameter - fromParameter) * Math.Abs(endAngle - startAngle) * radius;
        }

        /// <summary>
        /// The tangent line at the arc point closest to p. Its Direction is the unit tangent
        /// pointing back along the arc, against the direction of travel (towards StartPoint):
        /// the callers (the polyline jigs) take Direction.MultiplyBy(-1) at the arc's end point
        /// as the direction in which the arc arrives there.
        /// </summary>
        public Line3d GetTangent(Point3d p)
        {
            double a = startAngle + GetParameterOf(p) * (endAngle - startAngle);
            Vector3d travel = xAxis.MultiplyBy(-Math.Sin(a)) + yAxis.MultiplyBy(Math.Cos(a));
            return new Line3d(PointAtAngle(a), -travel);
        }

        private Point3d PointAtAngle(double a)
        {
            return center.Add(xAxis.MultiplyBy(radius * Math.Cos(a)) + yAxis.MultiplyBy(radius * Math.Sin(a)));
        }
    }

    /// <summary>The infinite line through a point with a direction (a unit vector).</summary>
    public partial class Line3d : IDisposable
    {
        public Line3d(Point3d point, Vector3d direction)
        {
            PointOnLine = point;
            Direction = direction.GetNormal();
        }

        public Point3d PointOnLine { get; }
        public Vector3d Direction { get; }

        public void Dispose() { }
    }
}
