// Replacement for the ClipperLib polygon clipping library: PolyTree and PolyNode, the nested result of a clip or offset.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    /// <summary>
    /// One contour of a result tree. The children of an outer contour are its holes, the children
    /// of a hole are the islands inside it, and so on. Open paths (from open subjects) are leaves
    /// directly under the tree root.
    /// </summary>
    public partial class PolyNode
    {
        private readonly List<IntPoint> contour = new List<IntPoint>();
        private readonly List<PolyNode> childs = new List<PolyNode>();
        private PolyNode parent;
        private int index; // position in parent's Childs

        public List<IntPoint> Contour
        {
            get { return contour; }
        }

        public List<PolyNode> Childs
        {
            get { return childs; }
        }

        /// <summary>True for a closed contour at an odd nesting depth (a hole).</summary>
        public bool IsHole { get; private set; }

        /// <summary>True for an open path.</summary>
        public bool IsOpen { get; private set; }

        /// <summary>
        /// The next node in depth-first order (a node before its children), so walking from
        /// PolyTree.GetFirst visits every contour of the tree; null after the last one.
        /// </summary>
        public PolyNode GetNext()
        {
            if (childs.Count > 0)
            {
                return childs[0];
            }
            PolyNode node = this;
            while (node.parent != null)
            {
                if (node.index + 1 < node.parent.childs.Count)
                {
                    return node.parent.childs[node.index + 1];
                }
                node = node.parent;
            }
            return null;
        }

        internal PolyNode AddChild(List<IntPoint> points, bool isHole, bool isOpen)
        {
            PolyNode child = new PolyNode();
            child.contour.AddRange(points);
            child.IsHole = isHole;
            child.IsOpen = isOpen;
            child.parent = this;
            child.index = childs.Count;
            childs.Add(child);
            return child;
        }

        internal void ClearChilds()
        {
            childs.Clear();
        }

        /// <summary>Copies the children of a Clipper2 tree node below this node, recursively.</summary>
        internal void AddChilds(PolyPathBase from)
        {
            foreach (PolyPath64 pp in from)
            {
                PolyNode child = AddChild(PathConvert.ToList(pp.Polygon), pp.IsHole, false);
                child.AddChilds(pp);
            }
        }

        internal int CountDescendants()
        {
            int n = childs.Count;
            foreach (PolyNode c in childs)
            {
                n += c.CountDescendants();
            }
            return n;
        }
    }

    /// <summary>The root of a result tree; it has no contour of its own.</summary>
    public partial class PolyTree : PolyNode
    {
        /// <summary>Number of contours in the tree at every depth, holes and open paths included.</summary>
        public int Total
        {
            get { return CountDescendants(); }
        }

        /// <summary>The first contour in depth-first order, or null for an empty tree.</summary>
        public PolyNode GetFirst()
        {
            return Childs.Count > 0 ? Childs[0] : null;
        }

        /// <summary>Replaces the content with a Clipper2 result: closed contours nested, then open paths.</summary>
        internal void Load(PolyTree64 closed, Paths64 open)
        {
            ClearChilds();
            AddChilds(closed);
            if (open != null)
            {
                foreach (Path64 p in open)
                {
                    AddChild(PathConvert.ToList(p), false, true);
                }
            }
        }
    }
}
