using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    /// <summary>
    /// Mutable struct: changing a copy taken from a list or foreach leaves the stored element
    /// unchanged, so write it back.
    /// </summary>
    public struct TopologyLineSegment2d
    {
        /// <summary>
        /// Represents a Topology Line Segment. The Topology Line Segment holds a line segment
        /// and whether its StartPoint and EndPoint connect to a next Line Segment.
        /// It also stores from which polyline it was created.
        /// </summary>
        public TopologyLineSegment2d(LineSegment2d LineSegment, bool StartPointHasNextSegment,
                                     bool EndPointHasNextSegment, ObjectId PolylineObjectID)
        {
            LineSegment2d = LineSegment;
            StartPointHasNextLineSegment = StartPointHasNextSegment;
            EndPointHasNextLineSegment = EndPointHasNextSegment;
            ObjectId = PolylineObjectID;
            // A struct constructor must assign every property; Layer stays null until the caller
            // sets it.
            Layer = null;
        }

        public LineSegment2d LineSegment2d { get; set; }

        public ObjectId ObjectId { get; set; }

        public bool StartPointHasNextLineSegment { get; set; }

        public bool EndPointHasNextLineSegment { get; set; }

		public string Layer { get; set; }
    }
}
