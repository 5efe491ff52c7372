// Replacement for the ClipperLib polygon clipping library: Clipper, the boolean operations and path helpers, handing the work on to Clipper2.
using System;
using System.Collections.Generic;
using Clipper2Lib;
using C2 = Clipper2Lib.Clipper;

namespace ClipperLib
{
    /// <summary>
    /// Collects subject and clip paths, then intersects, unites or subtracts them. The paths stay
    /// added across calls to Execute until Clear. Outer contours of a result run positive
    /// (counterclockwise, Orientation true) and holes negative.
    /// </summary>
    public partial class Clipper
    {
        private readonly Clipper64 engine = NewEngine();

        private static Clipper64 NewEngine()
        {
            Clipper64 c = new Clipper64();
            c.PreserveCollinear = false; // collinear vertices are dropped from results
            return c;
        }

        /// <summary>
        /// Adds paths as subjects or clips. closed false makes open lines, which only a subject
        /// can be; an open line comes back as the pieces of it the operation keeps.
        /// </summary>
        public void AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            if (!closed && polyType == PolyType.ptClip)
            {
                throw new ArgumentException("Open paths can only be subjects.");
            }
            Paths64 p = PathConvert.ToPaths64(paths);
            if (polyType == PolyType.ptClip)
            {
                engine.AddClip(p);
            }
            else if (closed)
            {
                engine.AddSubject(p);
            }
            else
            {
                engine.AddOpenSubject(p);
            }
        }

        /// <summary>Removes every path added so far.</summary>
        public void Clear()
        {
            engine.Clear();
        }

        /// <summary>Runs the operation into a tree, which is emptied first.</summary>
        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType fillType)
        {
            return Execute(clipType, polytree, fillType, fillType);
        }

        /// <summary>
        /// Runs the operation into a tree, which is emptied first. Clipper2 takes one fill rule
        /// for both sets; the only fill type there is gives the same rule for either.
        /// </summary>
        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            PolyTree64 closed = new PolyTree64();
            Paths64 open = new Paths64();
            bool ok = engine.Execute(PathConvert.ToClipType(clipType), PathConvert.ToFillRule(subjFillType), closed, open);
            polytree.Load(closed, open);
            return ok;
        }

        /// <summary>Runs the operation into a flat list of closed contours, which is emptied first.</summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType fillType)
        {
            Paths64 closed = new Paths64();
            bool ok = engine.Execute(PathConvert.ToClipType(clipType), PathConvert.ToFillRule(fillType), closed);
            PathConvert.Fill(solution, closed);
            return ok;
        }

        /// <summary>True when the path runs counterclockwise (positive area, Y up); an empty path counts as true.</summary>
        public static bool Orientation(List<IntPoint> poly)
        {
            return C2.IsPositive(PathConvert.ToPath64(poly));
        }

        /// <summary>0 when the point is outside the polygon, 1 inside, -1 on its boundary.</summary>
        public static int PointInPolygon(IntPoint pt, List<IntPoint> path)
        {
            switch (C2.PointInPolygon(new Point64(pt.X, pt.Y), PathConvert.ToPath64(path)))
            {
                case PointInPolygonResult.IsInside:
                    return 1;
                case PointInPolygonResult.IsOn:
                    return -1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A copy of a closed polygon without repeated vertices and without vertices lying within
        /// distance of the line through their neighbours (which also drops vertices closer than
        /// distance to a neighbour). What is left of a polygon with fewer than three vertices is
        /// returned empty.
        /// </summary>
        public static List<IntPoint> CleanPolygon(List<IntPoint> path, double distance)
        {
            Path64 p = C2.StripDuplicates(PathConvert.ToPath64(path), true);
            p = C2.SimplifyPath(p, distance, true);
            if (p.Count == 3)
            {
                // SimplifyPath leaves triangles alone: a vertex of a triangle within distance of
                // the line through the other two leaves no area.
                double d2 = distance * distance;
                for (int i = 0; i < 3; i++)
                {
                    if (C2.PerpendicDistFromLineSqrd(p[i], p[(i + 2) % 3], p[(i + 1) % 3]) < d2)
                    {
                        return new List<IntPoint>();
                    }
                }
            }
            if (p.Count < 3)
            {
                return new List<IntPoint>();
            }
            return PathConvert.ToList(p);
        }

        /// <summary>The closed contours of a tree at every depth, each before its children; open paths are left out.</summary>
        public static List<List<IntPoint>> ClosedPathsFromPolyTree(PolyTree polytree)
        {
            List<List<IntPoint>> result = new List<List<IntPoint>>();
            for (PolyNode pn = polytree.GetFirst(); pn != null; pn = pn.GetNext())
            {
                if (!pn.IsOpen)
                {
                    result.Add(new List<IntPoint>(pn.Contour));
                }
            }
            return result;
        }
    }
}
