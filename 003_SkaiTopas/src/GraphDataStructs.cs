/*
 * Value types that hold what the topology code reads from a ZwCAD drawing: block insertion points
 * in 2d and 3d, polyline segments with flags for connected neighbours, intersections between two
 * polylines, and groups of object ids sorted by layer. The point constructors open each block
 * reference read-only through the caller's transaction, so they must run while that transaction is
 * active.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace SkaiTopas
{
    //==============================
    //// GLOBAR DATA STRUCTS   ///////
    //==============================

    public struct TopologyPoint2d
    {
        /// <summary>
        /// The cast fails if the id does not refer to a block reference.
        /// </summary>
        public TopologyPoint2d(ObjectId BlkRefId, Transaction acTrans)
        {
            BlockReference blkRef = (BlockReference)acTrans.GetObject(BlkRefId, OpenMode.ForRead);
            Position = blkRef.Position.ToPoint2d();
            ObjectId = BlkRefId;
        }

        public Point2d Position { get; }
        public ObjectId ObjectId { get; }
    }

    public struct TopologyLineSegmentsIntersection
    {
        public TopologyLineSegmentsIntersection(ObjectId m_PolylineId, ObjectId g_PolylineId, Point2d intersectionPoint)
        {
            IntersectionPoint = intersectionPoint;
            M_PolylineObjectId = m_PolylineId;
            G_PolylineObjectId = g_PolylineId;
        }

        public Point2d IntersectionPoint { get; }
        public ObjectId M_PolylineObjectId { get; }
        public ObjectId G_PolylineObjectId { get; }
    }

    public struct TopologyPoint3d
    {

        public TopologyPoint3d(ObjectId BlkRefId, Transaction acTrans)
        {
            BlockReference blkRef = (BlockReference)acTrans.GetObject(BlkRefId, OpenMode.ForRead);
            Position = blkRef.Position;
            ObjectId = BlkRefId;
        }

        public Point3d Position { get; }
        public ObjectId ObjectId { get; }
    }

    /// <summary>
    /// Layer starts as null, and callers fill it in later; since this is a struct, setting a
    /// property on a copy taken from a list leaves the stored element unchanged.
    /// </summary>
    public struct TopologyLineSegment2d
    {
        public TopologyLineSegment2d(LineSegment2d LineSegment, bool StartPointHasNextSegment, bool EndPointHasNextSegment, ObjectId PolylineObjectID)
        {
            LineSegment2d = LineSegment;
            StartPointHasNextLineSegment = StartPointHasNextSegment;
            EndPointHasNextLineSegment = EndPointHasNextSegment;
            ObjectId = PolylineObjectID;
            Layer = null;
        }

        public LineSegment2d LineSegment2d { get; set; }
        public ObjectId ObjectId { get; set; }
        public bool StartPointHasNextLineSegment { get; set; }
        public bool EndPointHasNextLineSegment { get; set; }
        public string Layer { get; set; }
    }

    /// <summary>
    /// Both id collections are created in the constructor and held by reference, so copies of this
    /// struct share and fill the same collections.
    /// </summary>
    public struct AssocObjectGroup
    {
        private string ol;
        private List<string> aol;
        private ObjectIdCollection ao;
        private ObjectIdCollection o;

        public AssocObjectGroup(string ObjectLayer, List<string> AssocObjectLayers)
        {
            this.ol = ObjectLayer;
            this.aol = AssocObjectLayers;
            this.ao = new ObjectIdCollection();
            this.o = new ObjectIdCollection();
        }

        /// <summary>
        /// A null layer on either side counts as an empty string, so a null layer matches a group
        /// whose layer is "" and the other way round.
        /// </summary>
        public bool IsObjectLayer(string Layer)
        {
            return (this.ol ?? "") == (Layer ?? "");
        }

        /// <summary>
        /// The match uses the list's default string comparison, which is case-sensitive.
        /// </summary>
        public bool AssocObjectLayersContains(string Layer)
        {
            return this.aol.Contains(Layer);
        }

        public void AddObject_ObjectId(ObjectId id)
        {
            this.o.Add(id);
        }

        public void AddAssocObject_ObjectId(ObjectId id)
        {
            this.ao.Add(id);
        }

        public string ObjectLayer { get { return this.ol; } }
        public List<string> AssocObjectLayers { get { return this.aol; } }
        public ObjectIdCollection Object_IDs { get { return this.o; } }
        public ObjectIdCollection AssocObject_IDs { get { return this.ao; } }
    }
}
