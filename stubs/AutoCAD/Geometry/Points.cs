// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Geometry points (Point2d, Point3d).
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// An immutable point in the plane. Equality (==, Equals) compares within Tolerance.Global.
    /// </summary>
    public partial struct Point2d
    {
        private readonly double x;
        private readonly double y;

        public Point2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X => x;
        public double Y => y;

        public static Point2d Origin => new Point2d(0.0, 0.0);

        public Point2d Add(Vector2d v) => new Point2d(x + v.X, y + v.Y);

        /// <summary>The vector from this point to p.</summary>
        public Vector2d GetVectorTo(Point2d p) => new Vector2d(p.x - x, p.y - y);

        public double GetDistanceTo(Point2d p)
        {
            double dx = p.x - x;
            double dy = p.y - y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public bool IsEqualTo(Point2d p, Tolerance t) => GetDistanceTo(p) <= t.EqualPoint;

        public static bool operator ==(Point2d a, Point2d b) => a.IsEqualTo(b, Tolerance.Global);
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);

        public override bool Equals(object obj) => obj is Point2d p && this == p;

        public override int GetHashCode()
        {
            // Rounded so that points equal within the global tolerance usually share a hash.
            return Math.Round(x, 8).GetHashCode() ^ (Math.Round(y, 8).GetHashCode() * 397);
        }

        public override string ToString()
        {
            return "(" + x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }

    /// <summary>
    /// An immutable point in space. Equality (==, Equals) compares within Tolerance.Global.
    /// </summary>
    public partial struct Point3d
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Point3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double X => x;
        public double Y => y;
        public double Z => z;

        public static Point3d Origin => new Point3d(0.0, 0.0, 0.0);

        public Point3d Add(Vector3d v) => new Point3d(x + v.X, y + v.Y, z + v.Z);
        public Point3d Subtract(Vector3d v) => new Point3d(x - v.X, y - v.Y, z - v.Z);

        /// <summary>The vector from this point to p.</summary>
        public Vector3d GetVectorTo(Point3d p) => new Vector3d(p.x - x, p.y - y, p.z - z);

        public double DistanceTo(Point3d p) => GetVectorTo(p).Length;

        /// <summary>The point moved by the matrix (rotation, scale and translation).</summary>
        public Point3d TransformBy(Matrix3d m)
        {
            return new Point3d(
                m[0, 0] * x + m[0, 1] * y + m[0, 2] * z + m[0, 3],
                m[1, 0] * x + m[1, 1] * y + m[1, 2] * z + m[1, 3],
                m[2, 0] * x + m[2, 1] * y + m[2, 2] * z + m[2, 3]);
        }

        public bool IsEqualTo(Point3d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;

        /// <summary>
        /// The point's coordinates in the plane's own axes (Plane.GetCoordinateSystem), after
        /// projecting it onto the plane along the normal.
        /// </summary>
        public Point2d Convert2d(Plane plane)
        {
            CoordinateSystem3d cs = plane.GetCoordinateSystem();
            Vector3d v = cs.Origin.GetVectorTo(this);
            return new Point2d(v.DotProduct(cs.Xaxis), v.DotProduct(cs.Yaxis));
        }

        public static Point3d operator +(Point3d p, Vector3d v) => p.Add(v);
        public static Point3d operator -(Point3d p, Vector3d v) => p.Subtract(v);
        public static Vector3d operator -(Point3d a, Point3d b) => b.GetVectorTo(a);
        public static bool operator ==(Point3d a, Point3d b) => a.IsEqualTo(b, Tolerance.Global);
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);

        public override bool Equals(object obj) => obj is Point3d p && this == p;

        public override int GetHashCode()
        {
            // Rounded so that points equal within the global tolerance usually share a hash.
            int h = Math.Round(x, 8).GetHashCode();
            h = h * 397 ^ Math.Round(y, 8).GetHashCode();
            return h * 397 ^ Math.Round(z, 8).GetHashCode();
        }

        public override string ToString()
        {
            return "(" + x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture)
                + "," + z.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
