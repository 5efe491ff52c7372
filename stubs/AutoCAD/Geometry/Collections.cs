// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Geometry collections of points and curves.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>An ordered, indexable list of Point2d.</summary>
    public partial class Point2dCollection : IEnumerable<Point2d>
    {
        private readonly List<Point2d> items = new List<Point2d>();

        public int Count => items.Count;

        public Point2d this[int index]
        {
            get => items[index];
        }

        /// <summary>Appends p and returns its index.</summary>
        public int Add(Point2d p)
        {
            items.Add(p);
            return items.Count - 1;
        }

        /// <summary>True when a point equal to p (within Tolerance.Global) is present.</summary>
        public bool Contains(Point2d p) => items.Contains(p);

        public void RemoveAt(int index) => items.RemoveAt(index);

        public IEnumerator<Point2d> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>An ordered, indexable list of Point3d.</summary>
    public partial class Point3dCollection : IEnumerable<Point3d>
    {
        private readonly List<Point3d> items = new List<Point3d>();

        public int Count => items.Count;

        public Point3d this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        /// <summary>Appends p and returns its index.</summary>
        public int Add(Point3d p)
        {
            items.Add(p);
            return items.Count - 1;
        }

        public void RemoveAt(int index) => items.RemoveAt(index);

        public IEnumerator<Point3d> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>An ordered, indexable list of 2D curves (for example the edges of a hatch loop).</summary>
    public partial class Curve2dCollection : IEnumerable<Curve2d>
    {
        private readonly List<Curve2d> items = new List<Curve2d>();

        public int Count => items.Count;

        public Curve2d this[int index] => items[index];

        /// <summary>Appends c and returns its index.</summary>
        public int Add(Curve2d c)
        {
            items.Add(c);
            return items.Count - 1;
        }

        public IEnumerator<Curve2d> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
