/*
 * Settings holder with one dictionary from string keys to string sets; the constructor leaves it
 * null.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;


namespace SkaiTopas
{
    public class GeoMapDrawingRules
    {
        public Dictionary<string, HashSet<string>> AttributesZeroIifEmpty { get; set; }
        public GeoMapDrawingRules() { }
    }
}
