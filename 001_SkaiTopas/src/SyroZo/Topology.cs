/*
 * Runs one named topology's rules with its own tolerance and totals their error counts.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    public class Topology
    {
        public Topology()
        {
            ErrorCount = 0;
        }
        public string name { get; set; }
        public double tolerance { get; set; }
        public Rule[] rules { get; set; }

        public int ErrorCount { get; private set; }

        public void CheckTopology(Transaction acTrans, BlockTableRecord CurSpace, List<List<List<ClipperLib.IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart)
        {
            string debuginfo = "";
            try
            {
                foreach (Rule r in rules)
                {
                    // debuginfo is taken before each rule runs, so an exception's message box
                    // names the rule that failed; the rules after it in this topology are skipped,
                    // and counts already added stay.
                    debuginfo = r.Description + ", " + r.rule;

                    r.CheckRule(acTrans, CurSpace, WorkingArea_ClippPath, WorkingAreaIsMultiPart, tolerance);
                    ErrorCount += r.ErrorCount;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ", " + debuginfo);
            }
        }
    }
}
