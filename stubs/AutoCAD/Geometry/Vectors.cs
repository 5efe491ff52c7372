// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Geometry vectors (Vector2d, Vector3d).
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>An immutable vector in the plane.</summary>
    public partial struct Vector2d
    {
        private readonly double x;
        private readonly double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X => x;
        public double Y => y;

        public double Length => Math.Sqrt(x * x + y * y);

        /// <summary>Angle from the +X axis, counterclockwise, in [0, 2pi).</summary>
        public double Angle
        {
            get
            {
                double a = Math.Atan2(y, x);
                if (a < 0.0)
                    a += 2.0 * Math.PI;
                if (a >= 2.0 * Math.PI)
                    a = 0.0;
                return a;
            }
        }

        public Vector2d MultiplyBy(double f) => new Vector2d(x * f, y * f);

        /// <summary>The unit vector in the same direction (the zero vector stays zero).</summary>
        public Vector2d GetNormal()
        {
            double len = Length;
            return len == 0.0 ? this : MultiplyBy(1.0 / len);
        }

        public double DotProduct(Vector2d v) => x * v.x + y * v.y;

        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.x + b.x, a.y + b.y);
        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.x - b.x, a.y - b.y);
    }

    /// <summary>An immutable vector in space.</summary>
    public partial struct Vector3d
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double X => x;
        public double Y => y;
        public double Z => z;

        public static Vector3d XAxis => new Vector3d(1.0, 0.0, 0.0);
        public static Vector3d YAxis => new Vector3d(0.0, 1.0, 0.0);
        public static Vector3d ZAxis => new Vector3d(0.0, 0.0, 1.0);

        public double Length => Math.Sqrt(x * x + y * y + z * z);

        public Vector3d MultiplyBy(double f) => new Vector3d(x * f, y * f, z * f);
        public Vector3d DivideBy(double f) => new Vector3d(x / f, y / f, z / f);

        /// <summary>The unit vector in the same direction (the zero vector stays zero).</summary>
        public Vector3d GetNormal()
        {
            double len = Length;
            return len == 0.0 ? this : DivideBy(len);
        }

        public double DotProduct(Vector3d v) => x * v.x + y * v.y + z * v.z;

        public Vector3d CrossProduct(Vector3d v)
        {
            return new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        /// <summary>The vector under the matrix; translation does not apply to vectors.</summary>
        public Vector3d TransformBy(Matrix3d m)
        {
            return new Vector3d(
                m[0, 0] * x + m[0, 1] * y + m[0, 2] * z,
                m[1, 0] * x + m[1, 1] * y + m[1, 2] * z,
                m[2, 0] * x + m[2, 1] * y + m[2, 2] * z);
        }

        /// <summary>
        /// Angle of the vector's projection onto the plane, measured counterclockwise about the
        /// plane normal from the plane's X axis, in [0, 2pi).
        /// </summary>
        public double AngleOnPlane(Plane plane)
        {
            CoordinateSystem3d cs = plane.GetCoordinateSystem();
            double a = Math.Atan2(DotProduct(cs.Yaxis), DotProduct(cs.Xaxis));
            if (a < 0.0)
                a += 2.0 * Math.PI;
            if (a >= 2.0 * Math.PI)
                a = 0.0;
            return a;
        }

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.x, -a.y, -a.z);
        public static Vector3d operator *(Vector3d a, double f) => a.MultiplyBy(f);
        public static Vector3d operator *(double f, Vector3d a) => a.MultiplyBy(f);

        public override string ToString()
        {
            return "(" + x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture)
                + "," + z.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
