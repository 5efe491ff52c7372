/*
 * One reported error, holding two id collections, BadObjects and ErrorMarker, both created empty
 * here.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    public class TopologyRuleError
    {
        public TopologyRuleError()
        {
            BadObjects = new ObjectIdCollection();
            ErrorMarker = new ObjectIdCollection();
        }
        public ObjectIdCollection BadObjects { get; }

        public ObjectIdCollection ErrorMarker { get; }
    }
}
