// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Geometry matrices, planes, scales and tolerances.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// A 4x4 affine transform acting on column vectors: p' = M p. A * B applies B first, then A.
    /// The default value (new Matrix3d()) is the identity.
    /// </summary>
    public partial struct Matrix3d
    {
        // Row-major 4x4; null stands for the identity.
        private readonly double[] m;

        /// <summary>Builds a matrix from 16 values, row by row.</summary>
        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16)
                throw new ArgumentException("A Matrix3d needs 16 values.", nameof(data));
            m = (double[])data.Clone();
        }

        public static Matrix3d Identity => new Matrix3d();

        public double this[int row, int column]
        {
            get
            {
                if (m == null)
                    return row == column ? 1.0 : 0.0;
                return m[row * 4 + column];
            }
        }

        /// <summary>The 16 values, row by row (translation in elements 3, 7 and 11).</summary>
        public double[] ToArray()
        {
            double[] a = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    a[r * 4 + c] = this[r, c];
            return a;
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] p = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    double s = 0.0;
                    for (int k = 0; k < 4; k++)
                        s += a[r, k] * b[k, c];
                    p[r * 4 + c] = s;
                }
            return new Matrix3d(p);
        }

        /// <summary>Translation by v.</summary>
        public static Matrix3d Displacement(Vector3d v)
        {
            return new Matrix3d(new double[]
            {
                1, 0, 0, v.X,
                0, 1, 0, v.Y,
                0, 0, 1, v.Z,
                0, 0, 0, 1
            });
        }

        /// <summary>Rotation by angle (radians, right-hand rule) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            double c = Math.Cos(angle);
            double s = Math.Sin(angle);
            double t = 1.0 - c;
            double x = u.X, y = u.Y, z = u.Z;
            double[] r =
            {
                t * x * x + c,     t * x * y - s * z, t * x * z + s * y,
                t * x * y + s * z, t * y * y + c,     t * y * z - s * x,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c
            };
            return Linear(r, center);
        }

        /// <summary>Uniform scaling by factor about center.</summary>
        public static Matrix3d Scaling(double factor, Point3d center)
        {
            double[] r =
            {
                factor, 0, 0,
                0, factor, 0,
                0, 0, factor
            };
            return Linear(r, center);
        }

        /// <summary>
        /// Maps coordinates in the plane through the origin with the given normal (axes from
        /// Plane.GetCoordinateSystem) to world coordinates.
        /// </summary>
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            CoordinateSystem3d cs = new Plane(Point3d.Origin, normal).GetCoordinateSystem();
            return new Matrix3d(new double[]
            {
                cs.Xaxis.X, cs.Yaxis.X, cs.Zaxis.X, 0,
                cs.Xaxis.Y, cs.Yaxis.Y, cs.Zaxis.Y, 0,
                cs.Xaxis.Z, cs.Yaxis.Z, cs.Zaxis.Z, 0,
                0, 0, 0, 1
            });
        }

        /// <summary>The inverse of PlaneToWorld(normal): world coordinates into the plane's.</summary>
        public static Matrix3d WorldToPlane(Vector3d normal)
        {
            CoordinateSystem3d cs = new Plane(Point3d.Origin, normal).GetCoordinateSystem();
            return new Matrix3d(new double[]
            {
                cs.Xaxis.X, cs.Xaxis.Y, cs.Xaxis.Z, 0,
                cs.Yaxis.X, cs.Yaxis.Y, cs.Yaxis.Z, 0,
                cs.Zaxis.X, cs.Zaxis.Y, cs.Zaxis.Z, 0,
                0, 0, 0, 1
            });
        }

        // A 3x3 linear part (row-major) applied about a fixed point: p' = R (p - c) + c.
        private static Matrix3d Linear(double[] r, Point3d c)
        {
            double tx = c.X - (r[0] * c.X + r[1] * c.Y + r[2] * c.Z);
            double ty = c.Y - (r[3] * c.X + r[4] * c.Y + r[5] * c.Z);
            double tz = c.Z - (r[6] * c.X + r[7] * c.Y + r[8] * c.Z);
            return new Matrix3d(new double[]
            {
                r[0], r[1], r[2], tx,
                r[3], r[4], r[5], ty,
                r[6], r[7], r[8], tz,
                0, 0, 0, 1
            });
        }
    }

    /// <summary>Scale factors along X, Y and Z.</summary>
    public partial struct Scale3d
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        /// <summary>The same factor on all three axes.</summary>
        public Scale3d(double factor) : this(factor, factor, factor) { }

        public Scale3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double X => x;
        public double Y => y;
        public double Z => z;

        public Scale3d MultiplyBy(double f) => new Scale3d(x * f, y * f, z * f);
    }

    /// <summary>
    /// An infinite plane through a point with a normal. The default plane is the world XY plane.
    /// </summary>
    public partial class Plane
    {
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }

        public Plane(Point3d origin, Vector3d normal)
        {
            if (normal.Length == 0.0)
                throw new ArgumentException("A plane needs a non-zero normal.", nameof(normal));
            PointOnPlane = origin;
            Normal = normal.GetNormal();
        }

        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }

        /// <summary>
        /// The plane's own axes, chosen by the arbitrary-axis rule of drawing files: X is
        /// (world Y x N) when N is within 1/64 of the world Z axis, else (world Z x N).
        /// </summary>
        public CoordinateSystem3d GetCoordinateSystem()
        {
            Vector3d n = Normal;
            Vector3d ax = Math.Abs(n.X) < 1.0 / 64.0 && Math.Abs(n.Y) < 1.0 / 64.0
                ? Vector3d.YAxis.CrossProduct(n)
                : Vector3d.ZAxis.CrossProduct(n);
            ax = ax.GetNormal();
            Vector3d ay = n.CrossProduct(ax).GetNormal();
            return new CoordinateSystem3d(PointOnPlane, ax, ay);
        }
    }

    /// <summary>An origin with X and Y axes; Z is X x Y.</summary>
    public partial struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin;
            Xaxis = xAxis;
            Yaxis = yAxis;
        }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis => Xaxis.CrossProduct(Yaxis).GetNormal();
    }

    /// <summary>
    /// Comparison tolerances: EqualVector for directions (unit vectors) and EqualPoint for
    /// distances between points. The constructor takes the vector tolerance first.
    /// </summary>
    public partial struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint)
        {
            EqualVector = equalVector;
            EqualPoint = equalPoint;
        }

        public double EqualVector { get; }
        public double EqualPoint { get; }

        /// <summary>The tolerance used by == and Equals on points.</summary>
        public static Tolerance Global => new Tolerance(1e-12, 1e-10);
    }
}
