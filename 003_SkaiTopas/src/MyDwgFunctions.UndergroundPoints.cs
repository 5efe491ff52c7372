/*
 * Two editor commands on the active drawing, with no shared state: each opens its own document,
 * editor, database and transaction. ParinkPozeminiusObjektus gathers entities on a configured list
 * of layer codes. It adds the block references that MyExtensions.GetPointsOnPolyline returns for
 * seven fixed pairs of polyline layers and block layers, then leaves the union as the drawing's
 * implied selection. PolylineTo3Dpolyline takes lightweight polylines picked by the user and
 * matches their vertices against every POINT entity in the drawing. Matched vertices take the
 * point's 3D position, vertices between two matches get a linearly interpolated Z, and a new
 * Polyline3d is created on its own layer.
 */
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using static MyCommands.DataSet;
using MyCommands;

namespace SkaiTopas
{
    /// <summary>
    /// The methods keep no fields, so each call starts from the active document alone and the two
    /// commands can run in any order.
    /// </summary>
    public class MyDwgFunctions
    {
        #region ParinkPozeminiusObjektus
        /// <summary>
        /// Builds one combined selection in four stages: entities on the configured layer codes,
        /// then seven polyline/block-reference searches, then a merge in a HashSet, then
        /// SetImpliedSelection.
        /// </summary>
        public void ParinkPozeminiusObjektus()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // Each code in this set becomes one layer-name test, and the tests are joined by a
            // single OR group.
            HashSet<string> pilnasTurinys = TIO.CodesNotBelongingTopoPilnasTurinys;
            // Sized for the opening "<OR", one entry per code and the closing "OR>": with 3 codes
            // the array has 5 slots, "<OR" at 0, the codes at 1..3 and "OR>" at 4.
            TypedValue[] acTypValAr = new TypedValue[pilnasTurinys.Count + 2];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            // count is incremented before each write, so the codes fill slots 1..Count and the
            // loop ends with count equal to Count, which puts the closing operator at Count + 1.
            int count = 0;
            foreach (string code in pilnasTurinys)
            {
                count++;
                acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, code), count);
            }

            // A HashSet lets an entity found both by the layer-code filter and by a later polyline
            // search appear only once in the final selection.
            HashSet<ObjectId> oidsPilnasTurinysTaskai = new HashSet<ObjectId>();
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), count + 1);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            // SelectAll searches the whole drawing without prompting the user.
            PromptSelectionResult Result = ed.SelectAll(acSelFtr);
            // Every later stage, all seven searches included, runs only when this first selection
            // returns OK. Otherwise the method returns without writing a message or changing the
            // selection.
            if (Result.Status == PromptStatus.OK)
            {
                foreach (SelectedObject so in Result.Value)
                {
                    oidsPilnasTurinysTaskai.Add(so.ObjectId);
                }
                // The transaction gives GetPointsOnPolyline a context to open the polylines and
                // block references it receives by id.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // These two collections are refilled for each of the seven groups: the first
                    // holds the polylines and the second the block references to test against
                    // them.
                    ObjectIdCollection collectionIdsPLsIeskomasTasksPilnas1 = new ObjectIdCollection();
                    ObjectIdCollection collectionIdsKrastaiIeskomaTasksPilnas1 = new ObjectIdCollection();
                    // Filter shape is <AND <OR layer… OR> type AND>: an entity must be on one of
                    // the listed layers and also be an LWPOLYLINE. Four layers plus four operators
                    // plus the type test gives nine entries.
                    acTypValAr = new TypedValue[9];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3101"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3102"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3103"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3108"), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 7);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    // Result is reused for every search, and each status is checked on its own. A
                    // search that finds nothing leaves its collection empty and the group still
                    // calls GetPointsOnPolyline.
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsPLsIeskomasTasksPilnas1.Add(so.ObjectId);
                        }
                    }

                    // A single layer needs no OR group, so this filter is just <AND layer type
                    // AND> in four entries, selecting INSERT entities (block references).
                    acTypValAr = new TypedValue[4];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3156"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsKrastaiIeskomaTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Block references go first and polylines second, and the same 0.001 value is
                    // passed in every group. The returned ids are merged into the running set
                    // below.
                    HashSet<ObjectId> oidsParinktiTaskais = MyExtensions.GetPointsOnPolyline(collectionIdsKrastaiIeskomaTasksPilnas1,
                                                                                                  collectionIdsPLsIeskomasTasksPilnas1,
                                                                                                  0.001,
                                                                                                  tr);

                    // Adding to the HashSet drops ids already gathered by the first selection or
                    // by an earlier group.
                    foreach (ObjectId oid in oidsParinktiTaskais)
                    {
                        oidsPilnasTurinysTaskai.Add(oid);
                    }

                    //2 === M L ===
                    collectionIdsPLsIeskomasTasksPilnas1 = new ObjectIdCollection();
                    // Fresh collections keep the previous group's polylines and blocks out of this
                    // group's search.
                    collectionIdsKrastaiIeskomaTasksPilnas1 = new ObjectIdCollection();
                    // Two polyline layers give a seven-entry filter: <AND, <OR, two layers, OR>,
                    // type, AND>.
                    acTypValAr = new TypedValue[7];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3201"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3202"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsPLsIeskomasTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Block references for this group come from four layers, so the OR group holds
                    // four tests.
                    acTypValAr = new TypedValue[9];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3222"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3223"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3225"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3256"), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsKrastaiIeskomaTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Same call pattern as the first group; only the layer lists differ between
                    // groups.
                    oidsParinktiTaskais = MyExtensions.GetPointsOnPolyline(collectionIdsKrastaiIeskomaTasksPilnas1,
                                                                           collectionIdsPLsIeskomasTasksPilnas1,
                                                                           0.001,
                                                                           tr);
                    foreach (ObjectId oid in oidsParinktiTaskais)
                    {
                        oidsPilnasTurinysTaskai.Add(oid);
                    }

                    //3 === M S ===
                    collectionIdsPLsIeskomasTasksPilnas1 = new ObjectIdCollection();
                    // Group 3 uses one polyline layer and four block layers.
                    collectionIdsKrastaiIeskomaTasksPilnas1 = new ObjectIdCollection();
                    acTypValAr = new TypedValue[4];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3301"), 1);
                    // DxfCode.Start matches the entity type name, so only lightweight polylines
                    // qualify, not 2D or 3D polylines.
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsPLsIeskomasTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Nine entries again: the four block layers inside the OR group, then the
                    // INSERT type test.
                    acTypValAr = new TypedValue[9];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3322"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3323"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3325"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3356"), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsKrastaiIeskomaTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Results of group 3 join the same set, so the final selection grows with each
                    // group.
                    oidsParinktiTaskais = MyExtensions.GetPointsOnPolyline(collectionIdsKrastaiIeskomaTasksPilnas1,
                                                                           collectionIdsPLsIeskomasTasksPilnas1,
                                                                           0.001,
                                                                           tr);
                    foreach (ObjectId oid in oidsParinktiTaskais)
                    {
                        oidsPilnasTurinysTaskai.Add(oid);
                    }

                    //4
                    collectionIdsPLsIeskomasTasksPilnas1 = new ObjectIdCollection();
                    // Group 4 follows the same one-polyline-layer, four-block-layer layout as
                    // group 3.
                    collectionIdsKrastaiIeskomaTasksPilnas1 = new ObjectIdCollection();
                    acTypValAr = new TypedValue[4];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3401"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsPLsIeskomasTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    acTypValAr = new TypedValue[9];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3422"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3423"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3425"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3456"), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsKrastaiIeskomaTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Polylines and blocks from group 4 are passed together, so only pairs within
                    // this group are compared.
                    oidsParinktiTaskais = MyExtensions.GetPointsOnPolyline(collectionIdsKrastaiIeskomaTasksPilnas1,
                                                                           collectionIdsPLsIeskomasTasksPilnas1,
                                                                           0.001,
                                                                           tr);
                    foreach (ObjectId oid in oidsParinktiTaskais)
                    {
                        oidsPilnasTurinysTaskai.Add(oid);
                    }

                    //5
                    collectionIdsPLsIeskomasTasksPilnas1 = new ObjectIdCollection();
                    // Group 5 goes back to two polyline layers in an OR group.
                    collectionIdsKrastaiIeskomaTasksPilnas1 = new ObjectIdCollection();
                    acTypValAr = new TypedValue[7];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3501"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3506"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsPLsIeskomasTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    acTypValAr = new TypedValue[9];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3522"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3523"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3525"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3556"), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsKrastaiIeskomaTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // The returned set is merged below; duplicates with earlier groups are ignored
                    // by the HashSet.
                    oidsParinktiTaskais = MyExtensions.GetPointsOnPolyline(collectionIdsKrastaiIeskomaTasksPilnas1,
                                                                           collectionIdsPLsIeskomasTasksPilnas1,
                                                                           0.001,
                                                                           tr);
                    foreach (ObjectId oid in oidsParinktiTaskais)
                    {
                        oidsPilnasTurinysTaskai.Add(oid);
                    }

                    //6
                    collectionIdsPLsIeskomasTasksPilnas1 = new ObjectIdCollection();
                    // Group 6 pairs two polyline layers with block references from one layer.
                    collectionIdsKrastaiIeskomaTasksPilnas1 = new ObjectIdCollection();
                    acTypValAr = new TypedValue[7];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3801"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3802"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsPLsIeskomasTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Only one block layer here, so the four-entry form without an OR group is
                    // used.
                    acTypValAr = new TypedValue[4];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3856"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsKrastaiIeskomaTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Group 6 results are merged the same way.
                    oidsParinktiTaskais = MyExtensions.GetPointsOnPolyline(collectionIdsKrastaiIeskomaTasksPilnas1,
                                                                           collectionIdsPLsIeskomasTasksPilnas1,
                                                                           0.001,
                                                                           tr);
                    foreach (ObjectId oid in oidsParinktiTaskais)
                    {
                        oidsPilnasTurinysTaskai.Add(oid);
                    }

                    //7
                    collectionIdsPLsIeskomasTasksPilnas1 = new ObjectIdCollection();
                    // Group 7 pairs one polyline layer with block references from two layers.
                    collectionIdsKrastaiIeskomaTasksPilnas1 = new ObjectIdCollection();
                    acTypValAr = new TypedValue[4];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3901"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsPLsIeskomasTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Two block layers give the seven-entry form.
                    acTypValAr = new TypedValue[7];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3922"), 2);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "3956"), 3);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 5);
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);
                    acSelFtr = new SelectionFilter(acTypValAr);
                    Result = ed.SelectAll(acSelFtr);
                    if (Result.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject so in Result.Value)
                        {
                            collectionIdsKrastaiIeskomaTasksPilnas1.Add(so.ObjectId);
                        }
                    }
                    // Last group; after this merge the set holds everything the command will
                    // select.
                    oidsParinktiTaskais = MyExtensions.GetPointsOnPolyline(collectionIdsKrastaiIeskomaTasksPilnas1,
                                                                           collectionIdsPLsIeskomasTasksPilnas1,
                                                                           0.001,
                                                                           tr);
                    foreach (ObjectId oid in oidsParinktiTaskais)
                    {
                        oidsPilnasTurinysTaskai.Add(oid);
                    }
                    // Commit closes the transaction used for all seven searches before the
                    // selection is applied.
                    tr.Commit();
                }
                // An empty set leaves the editor's current selection as it was.
                if (oidsPilnasTurinysTaskai.Count > 0)
                {
                    ObjectId[] oidsParinktiTaskai = new ObjectId[oidsPilnasTurinysTaskai.Count];
                    // Starts at -1 because it is incremented before the write, so the first id
                    // goes to index 0 and the last to Count - 1.
                    int count1 = -1;
                    foreach (ObjectId objectId in oidsPilnasTurinysTaskai)
                    {
                        count1 += 1;
                        oidsParinktiTaskai[count1] = objectId;
                    }
                    // SetImpliedSelection takes an array, hence the copy out of the HashSet; the
                    // entities become the pickfirst selection for the next command.
                    ed.SetImpliedSelection(oidsParinktiTaskai);
                }
            }
        }
        #endregion

        #region PolylineTo3Dpolyline
        /// <summary>
        /// Converts each picked lightweight polyline into a Polyline3d whose vertex heights come
        /// from POINT entities lying at its vertices. It reports how many polylines were picked and
        /// how many 3D polylines were created.
        /// </summary>
        public void PolylineTo3Dpolyline()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Every created 3D polyline is put on this layer, which SetLayer prepares inside the
            // transaction before any entity refers to it.
            string layerName = "_ST_Poli3D";
            
            //#1 - Select Polylines
            TypedValue[] tv = { new TypedValue((int)DxfCode.Start, "LWPOLYLINE") };
            // Limits the interactive pick to lightweight polylines, so the cast to Polyline below
            // always holds.
            SelectionFilter filter = new SelectionFilter(tv);
            PromptSelectionOptions pOptions = new PromptSelectionOptions();
            pOptions.MessageForAdding = "\nParink polilinijas: ";
            pOptions.MessageForRemoval = "\nPašalink polilinijas: ";

            // The custom messages replace the default prompts for adding objects to, and removing
            // them from, the selection.
            PromptSelectionResult selRes1 = ed.GetSelection(pOptions, filter);
            if (selRes1.Status == PromptStatus.OK)
            {
                //#2 - Select Points
                TypedValue[] tv1 = { new TypedValue((int)DxfCode.Start, "POINT") };
                SelectionFilter filter1 = new SelectionFilter(tv1);
                // The height source is every POINT in the drawing, collected with SelectAll rather
                // than picked by the user.
                PromptSelectionResult selRes2 = ed.SelectAll(filter1);
                if (selRes2.Status == PromptStatus.OK)
                {
                    // count1 is the number of picked polylines, including any that are later
                    // skipped for lack of matches, so it can be larger than count3.
                    int count1 = selRes1.Value.Count;
                    // count3 counts only the 3D polylines actually appended to the drawing.
                    int count3 = 0;

                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // The layer is set up before the loop because each new Polyline3d is
                        // assigned layerName by name.
                        MyExtensions.SetLayer(db, tr, layerName, 7, "Continuous", -3, "", false, false);

                        // Get a collection of Points \\
                        Point3dCollection point3dCollection1 = new Point3dCollection();
                        foreach (SelectedObject selObj1 in selRes2.Value)
                        {
                            // The POINT filter guarantees each selected object is a DBPoint, so
                            // the direct cast is used.
                            var point1 = (DBPoint)tr.GetObject(selObj1.ObjectId, OpenMode.ForRead);
                            point3dCollection1.Add(point1.Position);

                        }

                        // Opened for write because new entities are appended to it below.
                        BlockTableRecord btrCurrentSpace = MyExtensions.GetCurrentSpace(db, tr, OpenMode.ForWrite);
                        foreach (SelectedObject selObj1 in selRes1.Value)
                        {
                            var polyline = (Polyline)tr.GetObject(selObj1.ObjectId, OpenMode.ForRead);
                            // The vertex list that is edited in place and becomes the 3D
                            // polyline's vertices; 0.02 and true are passed through to
                            // ToPoint3dCollection unchanged.
                            var pointCollection1 = polyline.ToPoint3dCollection(0.02, true);
                            // The result maps a vertex index in pointCollection1 to the Point3d
                            // that replaces that vertex; the loops below rely on this index key.
                            Dictionary<int, Point3d> dictionary1 = pointCollection1.GetIntersectionBy2D(point3dCollection1, 0.05);
                            // A closed figure has no fixed start, so when vertex 0 has no match it
                            // is rotated to start at a matched vertex.
                            if (polyline.Closed)
                            {
                                if (dictionary1.Count >= 1)
                                {
                                    if (!dictionary1.ContainsKey(0))
                                    {
                                        // Uses the first entry the dictionary enumerates as the
                                        // rotation amount.
                                        var kvp1 = dictionary1.First();
                                        int numRotate = kvp1.Key;
                                        pointCollection1 = pointCollection1.Rotate(numRotate);
                                        // Indices change after rotating, so the matches are
                                        // recomputed against the new order.
                                        dictionary1 = pointCollection1.GetIntersectionBy2D(point3dCollection1, 0.05);
                                    }
                                }
                            }
                            // A polyline with no matched vertex produces no 3D polyline and is not
                            // counted in count3.
                            if (dictionary1.Count >= 1)
                            {
                                // An open polyline is converted only when both its first and last
                                // vertices are matched, which puts a known height at both ends. A
                                // closed polyline needs just one match.
                                if ((!polyline.Closed && dictionary1.ContainsKey(0) && dictionary1.ContainsKey(pointCollection1.Count - 1)) || polyline.Closed)
                                {
                                    // Walks the vertices. At each matched index it writes the
                                    // matched point and, where the next match lies further on,
                                    // interpolates the heights in between. Vertices outside any
                                    // pair of matches keep their original Z.
                                    for (int i = 0; i < pointCollection1.Count; i++)
                                    {
                                        if (dictionary1.ContainsKey(i))
                                        {
                                            pointCollection1[i] = dictionary1[i];
                                            // The forward scan runs only when i is at most Count -
                                            // 3; a match at one of the last two vertices is
                                            // written by this outer loop when it reaches that
                                            // index.
                                            if (i + 1 < pointCollection1.Count - 1)
                                            {
                                                for (int j = i + 1; j < pointCollection1.Count; j++)
                                                {
                                                    if (dictionary1.ContainsKey(j))
                                                    {
                                                        pointCollection1[j] = dictionary1[j];
                                                        // Adjacent matches have no vertices between them to
                                                        // interpolate.
                                                        if (j - i <= 1)
                                                            break;
                                                        double z1 = pointCollection1[i].Z;
                                                        double z2 = pointCollection1[j].Z;
                                                        // Positive when the height falls from i to j; it is
                                                        // subtracted proportionally below.
                                                        double zDelta = z1 - z2;
                                                        // The interpolation divides the running 2D length
                                                        // from vertex i by this value to get each vertex's
                                                        // share of the height change.
                                                        double wallsDistance = pointCollection1.GetDistance2d(i, j);
                                                        // Accumulates the 2D length travelled from vertex i
                                                        // to the current vertex k.
                                                        double distanceCounter = 0d;
                                                        for (int k = i + 1; k < j; k++)
                                                        {
                                                            Point2d pt1 = pointCollection1[k].ToPoint2d();
                                                            Point2d pt2 = pointCollection1[k - 1].ToPoint2d();
                                                            distanceCounter += pt1.GetDistanceTo(pt2);
                                                            // Example: z1 = 10, z2 = 6, so zDelta = 4; with
                                                            // wallsDistance = 20 and 5 units travelled to the
                                                            // first inner vertex, r1 = 0.25, r2 = 1 and z = 9.
                                                            double r1 = distanceCounter / wallsDistance;
                                                            double r2 = zDelta * r1;
                                                            double z = z1 - r2;
                                                            // Only Z is changed; X and Y stay as sampled from
                                                            // the polyline.
                                                            pointCollection1[k] = new Point3d(pointCollection1[k].X, pointCollection1[k].Y, z);
                                                        }
                                                        // Stops at the first later match; the outer loop
                                                        // reaches j itself and starts the next span from
                                                        // there.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    //********** Uždaros figūros sujungimas **********\\
                                    if (polyline.Closed)
                                    {
                                        // For a closed polyline the last entry is dropped, and the
                                        // closing segment comes from the Closed flag set below.
                                        pointCollection1.RemoveAt(pointCollection1.Count - 1);
                                    }
                                    //************************************************\\

                                    count3++;
                                    //********** 3D polilinijos sukūrimas **********\\
                                    var polyline3d = new Polyline3d();

                                    // One PolylineVertex3d per remaining point, in collection
                                    // order, which after rotation may start at a different vertex
                                    // than the source polyline.
                                    foreach (Point3d pt in pointCollection1)
                                    {
                                        // The polyline is not in the database yet, so it
                                        // owns each appended vertex; the vertex is not
                                        // disposed here.
                                        polyline3d.AppendVertex(new PolylineVertex3d(pt));
                                    }

                                    // Copies the source's open or closed state so the shape
                                    // matches the picked polyline.
                                    polyline3d.Closed = polyline.Closed;

                                    // Defaults are applied first, so the explicit ByLayer settings
                                    // that follow take precedence over them.
                                    polyline3d.SetDatabaseDefaults();
                                    polyline3d.Layer = layerName;
                                    // Color index 256 means ByLayer, so the entity shows the color
                                    // of the layer that SetLayer prepared.
                                    polyline3d.ColorIndex = 256;
                                    polyline3d.LineWeight = LineWeight.ByLayer;
                                    polyline3d.Linetype = "ByLayer";
                                    polyline3d.LinetypeScale = 1.0;
                                    polyline3d.Transparency = new Transparency(TransparencyMethod.ByLayer); // ByLayer

                                    // The entity must be appended to the space and then registered
                                    // with the transaction, or the commit does not keep it in the
                                    // drawing.
                                    btrCurrentSpace.AppendEntity(polyline3d);
                                    tr.AddNewlyCreatedDBObject(polyline3d, true);
                                    //**********************************************\\
                                }
                            }
                        }
                        // A single commit writes all the 3D polylines created in this call.
                        tr.Commit();
                    }
                    // Reports picked versus created counts; the difference is the polylines
                    // skipped for having no usable matches.
                    ed.WriteMessage("\nParinkta polilinijų – " + count1.ToString() + " vnt" + ". Sukurta 3D polilinijų – " + count3.ToString() + " vnt" + ". ");
                }
                else
                {
                    // Reached when the drawing has no POINT entities; the message names another
                    // command that provides them.
                    ed.WriteMessage("\nBrežinyje nėra TAŠKŲ (POINT)! Naudok komandą „STK2_TASKAI3D“! ");
                }
            }
            else
            {
                // Reached when the polyline pick is cancelled or empty; no transaction is opened.
                ed.WriteMessage("\nNieko neparinkta! ");
            }
        }
        #endregion
    }
}
