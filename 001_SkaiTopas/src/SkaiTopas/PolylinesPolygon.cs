// A polygon built from closed polylines: one outer boundary and the holes inside it.
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    /// <summary>
    /// GetPolylinesPolygon fills one per outer closed polyline; ToClippPaths turns it into Clipper
    /// paths (outer first, then the holes). A default instance has a null OuterPolyline and no
    /// InnerPolylines collection.
    /// </summary>
    public struct PolylinesPolygon
    {
        public ObjectId OuterPolyline { get; set; }
        public ObjectIdCollection InnerPolylines { get; set; }
    }
}
