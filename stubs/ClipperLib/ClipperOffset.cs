// Replacement for the ClipperLib polygon clipping library: ClipperOffset, growing and shrinking paths, handing the work on to Clipper2.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    /// <summary>
    /// Collects paths with their join and end styles, then offsets all of them by a distance
    /// (positive grows, negative shrinks). The paths stay added until Clear.
    /// </summary>
    public partial class ClipperOffset
    {
        private readonly Clipper2Lib.ClipperOffset engine;

        /// <param name="miterLimit">Longest miter join, in multiples of the offset distance.</param>
        /// <param name="arcTolerance">Largest gap between a true arc and its flattened edges, for round joins and ends.</param>
        public ClipperOffset(double miterLimit, double arcTolerance)
        {
            engine = new Clipper2Lib.ClipperOffset(miterLimit, arcTolerance, false, false);
        }

        public double MiterLimit
        {
            get { return engine.MiterLimit; }
            set { engine.MiterLimit = value; }
        }

        public double ArcTolerance
        {
            get { return engine.ArcTolerance; }
            set { engine.ArcTolerance = value; }
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            AddPaths(new List<List<IntPoint>> { path }, joinType, endType);
        }

        /// <summary>
        /// Adds one group of paths. For closed polygons the group is first turned so that its
        /// lowest path (an outer one) runs positive, holes the other way; Clipper2 would otherwise
        /// hand back a group given clockwise with its result clockwise too, while the results here
        /// always have positive outers.
        /// </summary>
        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            Paths64 p = PathConvert.ToPaths64(paths);
            if (endType == EndType.etClosedPolygon)
            {
                OrientLowestPathPositive(p);
            }
            engine.AddPaths(p, PathConvert.ToJoinType(joinType), PathConvert.ToEndType(endType));
        }

        public void Clear()
        {
            engine.Clear();
        }

        /// <summary>Offsets every path added into a flat list of closed contours, replacing the list.</summary>
        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            Paths64 result = new Paths64();
            engine.Execute(delta, result);
            if (solution == null)
            {
                solution = new List<List<IntPoint>>();
            }
            PathConvert.Fill(solution, result);
        }

        /// <summary>Offsets every path added into a tree of outers and holes, replacing its content.</summary>
        public void Execute(ref PolyTree solution, double delta)
        {
            PolyTree64 result = new PolyTree64();
            engine.Execute(delta, result);
            if (solution == null)
            {
                solution = new PolyTree();
            }
            solution.Load(result, null);
        }

        /// <summary>
        /// The lowest path (holding the vertex with the greatest Y, leftmost on a tie) is an outer
        /// one; if it runs negative, every path of the group is reversed.
        /// </summary>
        private static void OrientLowestPathPositive(Paths64 paths)
        {
            int lowest = -1;
            Point64 best = new Point64(long.MaxValue, long.MinValue);
            for (int i = 0; i < paths.Count; i++)
            {
                foreach (Point64 pt in paths[i])
                {
                    if (pt.Y > best.Y || (pt.Y == best.Y && pt.X < best.X))
                    {
                        best = pt;
                        lowest = i;
                    }
                }
            }
            if (lowest >= 0 && Clipper2Lib.Clipper.Area(paths[lowest]) < 0)
            {
                foreach (Path64 path in paths)
                {
                    path.Reverse();
                }
            }
        }
    }
}
