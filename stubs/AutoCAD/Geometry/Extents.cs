// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Geometry axis-aligned extents (Extents3d).
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// An axis-aligned box, a value type: copies are independent, and TransformBy / AddPoint
    /// change the instance they are called on.
    /// </summary>
    public partial struct Extents3d
    {
        private Point3d min;
        private Point3d max;

        /// <summary>The box spanned by two corners (taken componentwise, in any order).</summary>
        public Extents3d(Point3d min, Point3d max)
        {
            this.min = new Point3d(Math.Min(min.X, max.X), Math.Min(min.Y, max.Y), Math.Min(min.Z, max.Z));
            this.max = new Point3d(Math.Max(min.X, max.X), Math.Max(min.Y, max.Y), Math.Max(min.Z, max.Z));
        }

        public Point3d MinPoint => min;
        public Point3d MaxPoint => max;

        /// <summary>Grows the box to hold p.</summary>
        public void AddPoint(Point3d p)
        {
            min = new Point3d(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
            max = new Point3d(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
        }

        /// <summary>Grows the box to hold another box.</summary>
        public void AddExtents(Extents3d e)
        {
            AddPoint(e.min);
            AddPoint(e.max);
        }

        /// <summary>Replaces the box by the axis-aligned box around its eight transformed corners.</summary>
        public void TransformBy(Matrix3d m)
        {
            Point3d a = min;
            Point3d b = max;
            bool first = true;
            for (int i = 0; i < 8; i++)
            {
                Point3d corner = new Point3d((i & 1) == 0 ? a.X : b.X, (i & 2) == 0 ? a.Y : b.Y, (i & 4) == 0 ? a.Z : b.Z)
                    .TransformBy(m);
                if (first)
                {
                    min = corner;
                    max = corner;
                    first = false;
                }
                else
                {
                    AddPoint(corner);
                }
            }
        }

        public override string ToString() => "(" + min + "," + max + ")";
    }
}
