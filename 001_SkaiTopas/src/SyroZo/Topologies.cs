/*
 * Root of the deserialized settings: the layer groups, the topologies, and the working-area paths
 * that TopologiesGroup fills before CheckTopologies runs.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace SkaiTopas
{
    public class Topologies
    {
        public Topologies()
        {
            // An empty path list and a false flag mean there is no working area until
            // TopologiesGroup adds one.
            WorkingArea_ClippPath = new List<List<List<ClipperLib.IntPoint>>>();
            WorkingAreaIsMultiPart = false;
            ErrorCount = 0;
        }
        public Feature[] layers { get; set; }
        public Topology[] topologies { get; set; }
        public int ErrorCount { get; private set; }

        public List<List<List<ClipperLib.IntPoint>>> WorkingArea_ClippPath { get; set; }
        public bool WorkingAreaIsMultiPart { get; set; }

        /// <summary>
        /// Runs each topology in order with the shared working-area data and adds its count to
        /// ErrorCount, which is only ever added to here, so a second call adds on top of the first.
        /// </summary>
        public void CheckTopologies(Transaction acTrans, BlockTableRecord CurSpace)
        {
            ProgressMeter progMeter = new ProgressMeter();

            progMeter.SetLimit(topologies.Length);

            progMeter.Start("Atliekama topologijos patikra:");

            foreach (Topology topology in topologies)
            {
                progMeter.MeterProgress();
                topology.CheckTopology(acTrans, CurSpace, WorkingArea_ClippPath, WorkingAreaIsMultiPart);
                ErrorCount += topology.ErrorCount;
            }
            progMeter.Stop();
            progMeter.Dispose();
        }
    }

}
