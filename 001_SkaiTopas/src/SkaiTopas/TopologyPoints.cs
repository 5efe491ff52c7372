using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    /// <summary>
    /// Default instances carry ObjectId.Null and the origin; only this constructor fills them.
    /// </summary>
    public struct TopologyPoint2d
    {
        /// <summary>
        /// Get Topology Point as a 2D coordinate.
        /// </summary>
        /// <param name="BlkRefId">Points to a Block Reference located at 3D coordinate.</param>
        public TopologyPoint2d(ObjectId BlkRefId, Transaction acTrans)
        {
            // Throws InvalidCastException if the id is not a block reference; acTrans must still
            // be open.
            var blkRef = (BlockReference)acTrans.GetObject(BlkRefId, OpenMode.ForRead);
            Position = blkRef.Position.ToPoint2d();
            ObjectId = BlkRefId;
        }

        public Point2d Position { get; }
        public ObjectId ObjectId { get; }
    }

    /// <summary>
    /// Immutable record of where two polylines cross and which two they are.
    /// </summary>
    public struct TopologyLineSegmentsIntersection
    {
        public TopologyLineSegmentsIntersection(ObjectId m_PolylineId, ObjectId g_PolylineId,
                                                Point2d intersectionPoint)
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
        /// <summary>
        /// Get Topology Point as a 3D coordinate.
        /// </summary>
        /// <param name="BlkRefId">Points to a Block Reference located at 3D coordinate.</param>
        public TopologyPoint3d(ObjectId BlkRefId, Transaction acTrans)
        {
            var blkRef = (BlockReference)acTrans.GetObject(BlkRefId, OpenMode.ForRead);
            // Keeps Z, unlike TopologyPoint2d.
            Position = blkRef.Position;
            ObjectId = BlkRefId;
        }

        public Point3d Position { get; }
        public ObjectId ObjectId { get; }
    }
}
