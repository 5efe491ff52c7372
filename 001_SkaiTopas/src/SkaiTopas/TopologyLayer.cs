/*
 * Pairs a layer name with a colour index; the constructor stores both as given, with no check on
 * the name or on the index range.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace SkaiTopas
{
    public struct TopologyLayer
    { 
        public TopologyLayer(string name, short colorindex)
        {
        Name = name;
        ColorIndex = colorindex;
        }
        public string Name { get; set; }
        public short ColorIndex { get; set; }
    }
}
