// Stand-in for the CAD system's .NET API: where two entities meet (Entity.IntersectWith), seen from above.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>How far the operands of IntersectWith go.</summary>
    public enum Intersect
    {
        OnBothOperands = 0,
        ExtendThis = 1,
        ExtendArgument = 2,
        ExtendBoth = 3
    }

    internal static class Intersections
    {
        /// <summary>
        /// The points where two entities meet in the XY plane (z of the first). Curves meet by their line and
        /// arc pieces; block references by the entities of their blocks; other entities by their outlines.
        /// Extending makes straight pieces whole lines and arcs whole circles (for the curve kinds Line and Arc,
        /// and the end pieces of open polylines).
        /// </summary>
        public static List<Point3d> Find(Entity a, Entity b, Intersect mode)
        {
            var result = new List<Point3d>();
            if (a == null || b == null) return result;
            bool extendA = mode == Intersect.ExtendThis || mode == Intersect.ExtendBoth;
            bool extendB = mode == Intersect.ExtendArgument || mode == Intersect.ExtendBoth;
            List<Seg> sa = SegsOf(a), sb = SegsOf(b);
            for (int i = 0; i < sa.Count; i++)
            {
                for (int j = 0; j < sb.Count; j++)
                {
                    bool ea = extendA && Extendable(a, sa, i), eb = extendB && Extendable(b, sb, j);
                    foreach (Point3d p in Seg.Intersect(sa[i], sb[j], ea, eb))
                    {
                        bool dup = false;
                        foreach (Point3d q in result) if (q.DistanceTo(p) < 1e-9) dup = true;
                        if (!dup) result.Add(p);
                    }
                }
            }
            return result;
        }

        // A piece may be extended when it is a whole line/arc or an end piece of an open polyline.
        private static bool Extendable(Entity e, List<Seg> segs, int index)
        {
            if (e is Line || e is Arc) return true;
            if (e is Curve c && !c.Closed && !segs[index].IsArc) return index == 0 || index == segs.Count - 1;
            return false;
        }

        internal static List<Seg> SegsOf(Entity e)
        {
            if (e is Curve c) return c.GetSegs();
            var segs = new List<Seg>();
            if (e is BlockReference br)
            {
                foreach (Entity part in br.TransformedEntities()) segs.AddRange(SegsOf(part));
                return segs;
            }
            if (e is Hatch h)
            {
                foreach (Curve loop in h.LoopCurves()) segs.AddRange(loop.GetSegs());
                return segs;
            }
            // Text and others: the outline of the box around them.
            Extents3d? box = e.Bounds;
            if (box.HasValue)
            {
                Point3d lo = box.Value.MinPoint, hi = box.Value.MaxPoint;
                var p1 = new Point3d(lo.X, lo.Y, lo.Z);
                var p2 = new Point3d(hi.X, lo.Y, lo.Z);
                var p3 = new Point3d(hi.X, hi.Y, lo.Z);
                var p4 = new Point3d(lo.X, hi.Y, lo.Z);
                segs.Add(Seg.Line(p1, p2));
                segs.Add(Seg.Line(p2, p3));
                segs.Add(Seg.Line(p3, p4));
                segs.Add(Seg.Line(p4, p1));
            }
            return segs;
        }
    }
}
