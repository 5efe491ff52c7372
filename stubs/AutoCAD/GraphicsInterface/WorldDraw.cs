// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.GraphicsInterface, where a jig draws. The stand-in
// has no screen: what is drawn is kept in a list.
using System.Collections.Generic;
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

    /// <summary>Draws entities and lines; keeps what was drawn.</summary>
    public partial class WorldGeometry
    {
        private readonly List<object> m_drawn = new List<object>();

        public bool Draw(Entity entity)
        {
            m_drawn.Add(entity);
            return true;
        }
    }
}
