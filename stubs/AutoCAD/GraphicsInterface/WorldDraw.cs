// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.GraphicsInterface, where a jig draws. The stand-in
// has no screen: nothing drawn is shown.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>The drawing context of a jig's WorldDraw.</summary>
    public partial class WorldDraw
    {
        public WorldDraw()
        {
            Geometry = new WorldGeometry();
        }

        /// <summary>True when the drawing should stop early (never in the stand-in).</summary>
        public bool RegenAbort => false;

        public WorldGeometry Geometry { get; }
    }

    /// <summary>Draws entities (the stand-in has no screen, so nothing is shown).</summary>
    public partial class WorldGeometry
    {
        public bool Draw(Entity entity)
        {
            return true;
        }
    }
}
