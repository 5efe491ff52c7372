// Replacement for the ClipperLib polygon clipping library: IntPoint, the integer vertex of a path.
using System;

namespace ClipperLib
{
    /// <summary>
    /// A vertex with 64-bit integer coordinates. The plug-in scales drawing coordinates (by 100000)
    /// before building one, and the constructor truncates the scaled values toward zero.
    /// </summary>
    public partial struct IntPoint : IEquatable<IntPoint>
    {
        public long X;
        public long Y;

        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }

        public static bool operator ==(IntPoint a, IntPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(IntPoint a, IntPoint b)
        {
            return !(a == b);
        }

        public bool Equals(IntPoint other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is IntPoint && this == (IntPoint)obj;
        }

        public override int GetHashCode()
        {
            return (X.GetHashCode() * 397) ^ Y.GetHashCode();
        }
    }
}
