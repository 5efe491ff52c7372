/*
 * Settings record for one named layer group, with the entity ids gathered into it during a check.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    public class Feature
    {
        public Feature()
        {
            // Empty defaults let the later Contains and Add calls work when the JSON omits these
            // fields.
            entitiesIDs = new ObjectIdCollection();
            sourceLayers = new string[0];
            polygonRingLayers = new string[0];
            objectTypes = new string[0];
        }
        public string name { get; set; }
        public string[] sourceLayers { get; set; }
        public string type { get; set; }
        public string[] polygonRingLayers { get; set; }
        public string[] objectTypes { get; set; }
        public ObjectIdCollection entitiesIDs { get; set; }
    }
}
