// Replacement for the ClipperLib polygon clipping library: conversions between its paths and Clipper2's.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    internal static class PathConvert
    {
        internal static Path64 ToPath64(List<IntPoint> path)
        {
            Path64 result = new Path64(path.Count);
            foreach (IntPoint p in path)
            {
                result.Add(new Point64(p.X, p.Y));
            }
            return result;
        }

        internal static Paths64 ToPaths64(List<List<IntPoint>> paths)
        {
            Paths64 result = new Paths64(paths.Count);
            foreach (List<IntPoint> p in paths)
            {
                result.Add(ToPath64(p));
            }
            return result;
        }

        internal static List<IntPoint> ToList(Path64 path)
        {
            List<IntPoint> result = new List<IntPoint>(path.Count);
            foreach (Point64 p in path)
            {
                IntPoint ip;
                ip.X = p.X;
                ip.Y = p.Y;
                result.Add(ip);
            }
            return result;
        }

        internal static void Fill(List<List<IntPoint>> target, Paths64 paths)
        {
            target.Clear();
            foreach (Path64 p in paths)
            {
                target.Add(ToList(p));
            }
        }

        /// <summary>
        /// Every fill type becomes NonZero; ClipperLib itself also has even-odd, positive and
        /// negative filling, which this enumeration lacks.
        /// </summary>
        internal static FillRule ToFillRule(PolyFillType fill)
        {
            switch (fill)
            {
                case PolyFillType.pftNonZero:
                default:
                    return FillRule.NonZero;
            }
        }

        /// <summary>
        /// Anything but intersection or union becomes Difference; ClipperLib itself also has ctXor,
        /// which the enumeration here lacks.
        /// </summary>
        internal static Clipper2Lib.ClipType ToClipType(ClipType ct)
        {
            switch (ct)
            {
                case ClipType.ctIntersection:
                    return Clipper2Lib.ClipType.Intersection;
                case ClipType.ctUnion:
                    return Clipper2Lib.ClipType.Union;
                default:
                    return Clipper2Lib.ClipType.Difference;
            }
        }

        internal static Clipper2Lib.JoinType ToJoinType(JoinType jt)
        {
            switch (jt)
            {
                case JoinType.jtSquare:
                    return Clipper2Lib.JoinType.Square;
                case JoinType.jtRound:
                    return Clipper2Lib.JoinType.Round;
                default:
                    return Clipper2Lib.JoinType.Miter;
            }
        }

        internal static Clipper2Lib.EndType ToEndType(EndType et)
        {
            switch (et)
            {
                case EndType.etClosedLine:
                    return Clipper2Lib.EndType.Joined;
                case EndType.etOpenButt:
                    return Clipper2Lib.EndType.Butt;
                case EndType.etOpenSquare:
                    return Clipper2Lib.EndType.Square;
                case EndType.etOpenRound:
                    return Clipper2Lib.EndType.Round;
                default:
                    return Clipper2Lib.EndType.Polygon;
            }
        }
    }
}
