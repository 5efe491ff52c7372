/*
 * Groups drawing commands that all act on the active AutoCAD document. They select entities by
 * layer and by block references lying on polylines, turn lightweight polylines into 3D polylines
 * with elevations taken from POINT entities, and draw a legend of the drawing's named objects.
 * Others reset or edit block attributes, or copy references of nine named blocks into a newly
 * saved drawing. Each method fetches the document, database and editor itself, builds its
 * selection filters from TypedValue arrays and works inside its own transaction, so no state
 * passes from one to another. Geometry, layer and block-definition work is handed to MyExtensions
 * helpers, and the shared layer codes come from MyCommands.DataSet.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Collects, without prompting, the ids of every entity on the layers listed in
        /// CodesNotBelongingTopoPilnasTurinys, then adds block references that seven layer-paired
        /// passes find on polylines, and leaves the whole set as the pickfirst selection. Each pass
        /// pairs LWPOLYLINEs on one group of layers with INSERTs on another group and keeps the
        /// INSERTs that GetPointsOnPolyline returns for a 0.001 tolerance. The passes only run when
        /// the first SelectAll returns OK, so a drawing with nothing on the listed layers ends the
        /// method with no selection change.
        /// </summary>
        public void ParinkPozeminiusObjektus()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // These codes are used as layer names in the first filter.
            var codesNotBelongingTurinys = MyCommands.DataSet.TIO.CodesNotBelongingTopoPilnasTurinys;

            // The names are wrapped in a single OR group, so the array needs two slots beyond the
            // name count: for three names, index 0 holds "<OR", indexes 1 to 3 hold the names and
            // index 4 holds "OR>".
            var tvArr = new TypedValue[codesNotBelongingTurinys.Count + 2];
            tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            // i ends equal to the number of names written, which makes i + 1 the closing slot.
            int i = 0;
            foreach (string pozymis in codesNotBelongingTurinys)
            {
                i++;
                tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, pozymis), i);
            }
            // A HashSet keeps each entity once, even when it sits on a listed layer and is also
            // returned by a pass, or is returned by more than one pass.
            var notBelongingTurinys = new HashSet<ObjectId>();
            tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), i + 1);
            var selFilterNotBelongingTurinys = new SelectionFilter(tvArr);


            // SelectAll searches the whole drawing without asking the user; any status other than
            // OK, including no match, skips everything below.
            var res = ed.SelectAll(selFilterNotBelongingTurinys);
            if (res.Status == PromptStatus.OK)
            {
                foreach (SelectedObject selectedObject in res.Value)
                {
                    notBelongingTurinys.Add(selectedObject.ObjectId);
                }

                // The transaction is handed to GetPointsOnPolyline for its geometry reads; the
                // passes themselves create nothing.
                using (Transaction myT = db.TransactionManager.StartTransaction())
                {
                    // The polylines to test against and the INSERTs tested on them; both are
                    // replaced at the start of every later pass.
                    ObjectIdCollection polylinesLayer3101 = new ObjectIdCollection();
                    ObjectIdCollection pointsInsert = new ObjectIdCollection();

                    // Nine entries express AND(OR(layer 3101, 3102, 3103, 3108), type LWPOLYLINE):
                    // the nested OR needs its own open and close markers inside the AND pair.
                    tvArr = new TypedValue[9];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3101"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3102"), 3);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3103"), 4);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3108"), 5);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 7);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    SelectionFilter selFilterPolylinesLayer3101 = new SelectionFilter(tvArr);
                    // With no matching polyline the collection simply stays empty for this pass.
                    res = ed.SelectAll(selFilterPolylinesLayer3101);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            polylinesLayer3101.Add(selectedObject.ObjectId);
                        }
                    }

                    // Four entries express AND(layer 3156, type INSERT); a single layer needs no
                    // OR group.
                    tvArr = new TypedValue[4];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3156"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    var selFilterPointsInsertLayer3156 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPointsInsertLayer3156);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            pointsInsert.Add(selectedObject.ObjectId);
                        }
                    }

                    // Every id returned for the 0.001 tolerance joins the result set; each
                    // following pass ends with the same call, tolerance and merge.
                    HashSet<ObjectId> pointsOnPolylines3101 = MyExtensions.GetPointsOnPolyline(pointsInsert, polylinesLayer3101, 0.001, myT);
                    foreach (ObjectId pointOnPolyline in pointsOnPolylines3101)
                    {
                        notBelongingTurinys.Add(pointOnPolyline);
                    }



                    // New collections keep the polylines and INSERTs of the previous pass out of
                    // this one; the variables keep their first-pass names although the layers
                    // change.
                    polylinesLayer3101 = new ObjectIdCollection();
                    pointsInsert = new ObjectIdCollection();

                    // Second pass: LWPOLYLINEs on 3201 or 3202, tested against INSERTs on 3222,
                    // 3223, 3225 or 3256.
                    tvArr = new TypedValue[7];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3201"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3202"), 3);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 5);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);
                    selFilterPolylinesLayer3101 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPolylinesLayer3101);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            polylinesLayer3101.Add(selectedObject.ObjectId);
                        }
                    }

                    tvArr = new TypedValue[9];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3222"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3223"), 3);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3225"), 4);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3256"), 5);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    selFilterPointsInsertLayer3156 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPointsInsertLayer3156);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            pointsInsert.Add(selectedObject.ObjectId);
                        }
                    }

                    pointsOnPolylines3101 = MyExtensions.GetPointsOnPolyline(pointsInsert, polylinesLayer3101, 0.001, myT);
                    foreach (ObjectId pointOnPolyline in pointsOnPolylines3101)
                    {
                        notBelongingTurinys.Add(pointOnPolyline);
                    }




                    polylinesLayer3101 = new ObjectIdCollection();
                    pointsInsert = new ObjectIdCollection();

                    // Third pass: LWPOLYLINEs on 3301 only, against INSERTs on 3322, 3323, 3325 or
                    // 3356; with a single layer the polyline filter drops the OR group and shrinks
                    // to four entries.
                    tvArr = new TypedValue[4];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3301"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    selFilterPolylinesLayer3101 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPolylinesLayer3101);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            polylinesLayer3101.Add(selectedObject.ObjectId);
                        }
                    }

                    tvArr = new TypedValue[9];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3322"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3323"), 3);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3325"), 4);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3356"), 5);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    selFilterPointsInsertLayer3156 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPointsInsertLayer3156);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            pointsInsert.Add(selectedObject.ObjectId);
                        }
                    }

                    pointsOnPolylines3101 = MyExtensions.GetPointsOnPolyline(pointsInsert, polylinesLayer3101, 0.001, myT);
                    foreach (ObjectId pointOnPolyline in pointsOnPolylines3101)
                    {
                        notBelongingTurinys.Add(pointOnPolyline);
                    }




                    polylinesLayer3101 = new ObjectIdCollection();
                    pointsInsert = new ObjectIdCollection();

                    // Fourth pass: LWPOLYLINEs on 3401, against INSERTs on 3422, 3423, 3425 or
                    // 3456.
                    tvArr = new TypedValue[4];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3401"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    selFilterPolylinesLayer3101 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPolylinesLayer3101);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            polylinesLayer3101.Add(selectedObject.ObjectId);
                        }
                    }

                    tvArr = new TypedValue[9];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3422"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3423"), 3);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3425"), 4);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3456"), 5);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    selFilterPointsInsertLayer3156 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPointsInsertLayer3156);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            pointsInsert.Add(selectedObject.ObjectId);
                        }
                    }

                    pointsOnPolylines3101 = MyExtensions.GetPointsOnPolyline(pointsInsert, polylinesLayer3101, 0.001, myT);
                    foreach (ObjectId pointOnPolyline in pointsOnPolylines3101)
                    {
                        notBelongingTurinys.Add(pointOnPolyline);
                    }




                    polylinesLayer3101 = new ObjectIdCollection();
                    pointsInsert = new ObjectIdCollection();

                    // Fifth pass: LWPOLYLINEs on 3501 or 3506, against INSERTs on 3522, 3523, 3525
                    // or 3556.
                    tvArr = new TypedValue[7];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3501"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3506"), 3);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 5);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);
                    selFilterPolylinesLayer3101 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPolylinesLayer3101);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            polylinesLayer3101.Add(selectedObject.ObjectId);
                        }
                    }

                    tvArr = new TypedValue[9];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3522"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3523"), 3);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3525"), 4);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3556"), 5);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 7);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 8);
                    selFilterPointsInsertLayer3156 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPointsInsertLayer3156);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            pointsInsert.Add(selectedObject.ObjectId);
                        }
                    }

                    pointsOnPolylines3101 = MyExtensions.GetPointsOnPolyline(pointsInsert, polylinesLayer3101, 0.001, myT);
                    foreach (ObjectId pointOnPolyline in pointsOnPolylines3101)
                    {
                        notBelongingTurinys.Add(pointOnPolyline);
                    }



                    polylinesLayer3101 = new ObjectIdCollection();
                    pointsInsert = new ObjectIdCollection();

                    // Sixth pass: LWPOLYLINEs on 3801 or 3802, against INSERTs on layer 3856 only.
                    tvArr = new TypedValue[7];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3801"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3802"), 3);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 5);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);
                    selFilterPolylinesLayer3101 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPolylinesLayer3101);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            polylinesLayer3101.Add(selectedObject.ObjectId);
                        }
                    }

                    tvArr = new TypedValue[4];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3856"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    selFilterPointsInsertLayer3156 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPointsInsertLayer3156);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            pointsInsert.Add(selectedObject.ObjectId);
                        }
                    }

                    pointsOnPolylines3101 = MyExtensions.GetPointsOnPolyline(pointsInsert, polylinesLayer3101, 0.001, myT);
                    foreach (ObjectId pointOnPolyline in pointsOnPolylines3101)
                    {
                        notBelongingTurinys.Add(pointOnPolyline);
                    }




                    polylinesLayer3101 = new ObjectIdCollection();
                    pointsInsert = new ObjectIdCollection();

                    // Seventh pass: LWPOLYLINEs on 3901, against INSERTs on 3922 or 3956; the
                    // seven-entry INSERT filter is the two-layer form of the OR group.
                    tvArr = new TypedValue[4];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3901"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    selFilterPolylinesLayer3101 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPolylinesLayer3101);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            polylinesLayer3101.Add(selectedObject.ObjectId);
                        }
                    }

                    tvArr = new TypedValue[7];
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3922"), 2);
                    tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, "3956"), 3);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 4);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 5);
                    tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);
                    selFilterPointsInsertLayer3156 = new SelectionFilter(tvArr);
                    res = ed.SelectAll(selFilterPointsInsertLayer3156);
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            pointsInsert.Add(selectedObject.ObjectId);
                        }
                    }

                    pointsOnPolylines3101 = MyExtensions.GetPointsOnPolyline(pointsInsert, polylinesLayer3101, 0.001, myT);
                    foreach (ObjectId pointOnPolyline in pointsOnPolylines3101)
                    {
                        notBelongingTurinys.Add(pointOnPolyline);
                    }



                    myT.Commit();
                }

                if (notBelongingTurinys.Count > 0)
                {
                    // SetImpliedSelection takes an array, so the set is copied out; i restarts at
                    // -1 because it is incremented before each write, which puts the first id at
                    // index 0.
                    ObjectId[] ObjectsIds = new ObjectId[notBelongingTurinys.Count];
                    i = -1;
                    foreach (ObjectId pointOnPolyline in notBelongingTurinys)
                    {
                        i++;
                        ObjectsIds[i] = pointOnPolyline;
                    }
                    // The ids become the implied (pickfirst) selection, so the next command the
                    // user runs can act on them directly.
                    ed.SetImpliedSelection(ObjectsIds);
                }
            }


        }

        /// <summary>
        /// Builds a 3D polyline for each picked lightweight polyline whose vertices can be matched
        /// to POINT entities, taking elevations from the matched points and interpolating the
        /// vertices between them. The POINTs come from the whole drawing, not from the user's pick.
        /// Vertex generation and matching are left to ToPoint3dCollection and GetIntersectionBy2D.
        /// The new polylines go into the current space on the _ST_Poli3D layer with ByLayer
        /// properties, and the source polylines are not changed.
        /// </summary>
        public void PolylineTo3Dpolyline()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string layer3Dpoli = "_ST_Poli3D";

            // Type code 0 is the entity type, so only LWPOLYLINE entities can be picked.
            TypedValue[] tvs = new TypedValue[]
            {
                new TypedValue(0,"LWPOLYLINE")
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "\nParink polilinijas: ";
            pso.MessageForRemoval = "\nPašalink polilinijas: ";

            // A cancelled or empty pick only reports that nothing was selected.
            PromptSelectionResult psr = ed.GetSelection(pso, sf);

            if (psr.Status == PromptStatus.OK)
            {
                tvs = new TypedValue[]
                {
                    new TypedValue(0, "POINT")
                };
                sf = new SelectionFilter(tvs);

                // All POINT entities in the drawing are the elevation source; without any, no
                // polyline is converted and the user is pointed to another command.
                PromptSelectionResult psrPoints = ed.SelectAll(sf);
                if (psrPoints.Status == PromptStatus.OK)
                {
                    // The two counters feed the closing message: polylines picked versus 3D
                    // polylines actually created.
                    int visosPolilinijos = psr.Value.Count;
                    int my3polilinijos = 0;

                    // STK2_POLI_POLI3D is a Session command, so the drawing is locked before it is
                    // changed.
                    using (DocumentLock documentLock = doc.LockDocument())
                    using (Transaction t = db.TransactionManager.StartTransaction())
                    {
                        // The target layer is prepared through SetLayer before any new polyline is
                        // placed on it, since each new polyline is later assigned to it by name.
                        MyExtensions.SetLayer(db, t, layer3Dpoli, 7, "Continuous", -3, "", false, false);
                        // Point positions are gathered once and reused for every polyline.
                        Point3dCollection pTsCollection = new Point3dCollection();
                        foreach (SelectedObject so in psrPoints.Value)
                        {
                            // The filter allowed only POINT, so the cast yields a DBPoint.
                            DBPoint dbP = t.GetObject(so.ObjectId, OpenMode.ForRead) as DBPoint;
                            pTsCollection.Add(dbP.Position);
                        }
                        // The space returned by GetCurrentSpace is opened for write and receives
                        // every new polyline.
                        BlockTableRecord btr = MyExtensions.GetCurrentSpace(db, t, OpenMode.ForWrite);


                        foreach (SelectedObject soPoly in psr.Value)
                        {
                            Polyline poly = t.GetObject(soPoly.ObjectId, OpenMode.ForRead) as Polyline;
                            // The polyline becomes a point collection through ToPoint3dCollection
                            // with 0.02 and true; the indices of this collection are the keys used
                            // by GetIntersectionBy2D and by every step below.
                            Point3dCollection poly3D = poly.ToPoint3dCollection(0.02, true);
                            // The result maps a vertex index to its matched point within the 0.05
                            // tolerance; copying that point into the vertex is what carries the
                            // elevation over.
                            Dictionary<int, Point3d> tapacIntersections = MyExtensions.GetIntersectionBy2D(poly3D, pTsCollection, 0.05);


                            // On a closed polyline the start vertex is arbitrary, so when some
                            // vertex matched but vertex 0 did not, the collection is rotated by
                            // the index of the first dictionary entry and matched again, because
                            // the old indices no longer point at the same vertices.
                            if (poly.Closed)
                            {
                                if (tapacIntersections.Count >= 1 && !tapacIntersections.ContainsKey(0))
                                {
                                    KeyValuePair<int, Point3d> firstPoint = tapacIntersections.First();
                                    int firstindex = firstPoint.Key;
                                    poly3D = poly3D.Rotate(firstindex);
                                    tapacIntersections = MyExtensions.GetIntersectionBy2D(poly3D, pTsCollection, 0.05);
                                }
                            }

                            if (tapacIntersections.Count >= 1)
                            {
                                // Operator precedence makes this (open and both end vertices
                                // matched) or closed. An open polyline is converted only when its
                                // first and last vertices have elevations, so every unmatched
                                // vertex lies between two matches; a closed one needs only the
                                // match found above.
                                if (!poly.Closed && tapacIntersections.ContainsKey(0) && tapacIntersections.ContainsKey(poly3D.Count - 1) || poly.Closed)
                                {
                                    // Each matched vertex is overwritten by its match, then the
                                    // loop looks ahead for the next matched vertex and fills in
                                    // the unmatched ones between them.
                                    for (int intersectionPoint = 0; intersectionPoint < poly3D.Count; intersectionPoint++)
                                    {
                                        if (tapacIntersections.ContainsKey(intersectionPoint))
                                        {
                                            poly3D[intersectionPoint] = tapacIntersections[intersectionPoint];

                                            // The look-ahead runs only while at least two vertices
                                            // follow; a matched last vertex is still written when
                                            // the outer loop reaches it.
                                            if (intersectionPoint + 1 < poly3D.Count - 1)
                                            {
                                                for (int intersectionPoint2 = intersectionPoint + 1; intersectionPoint2 < poly3D.Count; intersectionPoint2++)
                                                {
                                                    if (tapacIntersections.ContainsKey(intersectionPoint2))
                                                    {
                                                        poly3D[intersectionPoint2] = tapacIntersections[intersectionPoint2];


                                                        // Adjacent matches leave nothing to interpolate.
                                                        if (intersectionPoint2 - intersectionPoint <= 1)
                                                        {
                                                            break;
                                                        }


                                                        // Elevations between two matches follow a straight
                                                        // line in Z over the running plan length from the
                                                        // first match, divided by the length GetDistance2d
                                                        // gives for the pair. Example: z1 = 10, z2 = 12,
                                                        // ilgis = 20, a vertex 5 along gives zSk = -2, ratio
                                                        // 0.25, delta = -0.5, new Z = 10.5.
                                                        double z1 = poly3D[intersectionPoint].Z;
                                                        double z2 = poly3D[intersectionPoint2].Z;
                                                        double zSk = z1 - z2;
                                                        double ilgis = poly3D.GetDistance2d(intersectionPoint, intersectionPoint2);
                                                        double iLldavimoIlgis = 0;
                                                        // iLldavimoIlgis grows by each plan segment before
                                                        // the ratio is taken, so the first in-between vertex
                                                        // already counts the segment leading from the first
                                                        // match.
                                                        for (int i = intersectionPoint + 1; i < intersectionPoint2; i++)
                                                        {
                                                            iLldavimoIlgis += poly3D[i].ToPoint2d().GetDistanceTo(poly3D[i - 1].ToPoint2d());
                                                            double saitSkaiciavimui = iLldavimoIlgis / ilgis;
                                                            double delta = zSk * saitSkaiciavimui;
                                                            double naujasZ = z1 - delta;
                                                            poly3D[i] = new Point3d(poly3D[i].X, poly3D[i].Y, naujasZ);
                                                        }
                                                        // Only the nearest following match is used; the
                                                        // outer loop reaches that match later and handles
                                                        // the next stretch from there.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }


                                    if (poly.Closed)
                                    {
                                        // For closed input the last collected point is dropped,
                                        // and the closing segment comes from the Closed flag
                                        // instead.
                                        poly3D.RemoveAt(poly3D.Count - 1);
                                    }

                                    my3polilinijos++;
                                    // One Polyline3d is built for each converted polyline, and the
                                    // counter counts these.
                                    Polyline3d poly3Dd = new Polyline3d();
                                    foreach (Point3d pt3d in poly3D)
                                    {
                                        PolylineVertex3d v3d = new PolylineVertex3d(pt3d);
                                        // The polyline is not in the database yet, so it owns
                                        // the appended vertex, which is not disposed here.
                                        poly3Dd.AppendVertex(v3d);
                                    }

                                    poly3Dd.Closed = poly.Closed;
                                    // SetDatabaseDefaults runs first, so the explicit settings
                                    // after it win: layer, colour 256 (ByLayer), line weight,
                                    // linetype, linetype scale and transparency.
                                    poly3Dd.SetDatabaseDefaults();
                                    poly3Dd.Layer = layer3Dpoli;
                                    poly3Dd.ColorIndex = 256;
                                    poly3Dd.LineWeight = LineWeight.ByLayer;
                                    poly3Dd.Linetype = "ByLayer";
                                    poly3Dd.LinetypeScale = 1;
                                    poly3Dd.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                    // The entity is appended to the space and registered with the
                                    // transaction, so the commit keeps it.
                                    btr.AppendEntity(poly3Dd);
                                    t.AddNewlyCreatedDBObject(poly3Dd, true);

                                }
                            }
                        }

                        // One commit covers all created polylines; an exception before it discards
                        // every one of them.
                        t.Commit();
                    }

                    // The counts show how many picked polylines were skipped for lack of matches.
                    ed.WriteMessage($"\nParinkta polilinijų – {visosPolilinijos} vnt. Sukurta 3D polilinijų – {my3polilinijos} vnt. ");
                }
                else
                {
                    ed.WriteMessage("\nBrežinyje nėra TAŠKŲ (POINT)! Naudok komandą „STK2_TASKAI3D“! ");
                }
            }
            else
            {
                ed.WriteMessage("\nNieko neparinkta! ");
            }

        }
    
        // https://www.theswamp.org/index.php?topic=35730.msg422245#msg422245
        public void DrawingStructure()
        {
            // Draws a legend of the drawing's named objects in model space from a picked point:
            // five columns 80 units apart list layers, linetypes, multiline styles, text styles
            // and blocks that are not layouts. Each column has a heading 3 units high, then one
            // name per row 2 units high, rows 5 units apart and indented 5 to the right. Linetype,
            // multiline style and block rows also get a sample placed 30 units right of the name.
            // Everything is created inside one transaction.
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            // The transaction opens before the prompt and commits even when the pick is cancelled,
            // in which case it holds no new objects.
            using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = Tx.GetObject(acCurDb.BlockTableId,OpenMode.ForRead) as BlockTable;
                // Model space is opened for write up front, and every label and sample goes there
                // whatever space is current.
                BlockTableRecord ms = Tx.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],OpenMode.ForWrite) as BlockTableRecord;

                // paste keeps the picked point and anchors every column; pasteInitial is the
                // moving insertion point.
                Point3d paste = Point3d.Origin;

                PromptPointOptions opt = new PromptPointOptions("\nRodyk tašką: ");
                PromptPointResult res = ed.GetPoint(opt);
                if (res.Status == PromptStatus.OK)
                {
                    paste = res.Value;
                    Point3d pasteInitial = new Point3d(paste.X,paste.Y,paste.Z);
                    // Each row moves 5 down, and the first row under a heading also moves 5 right.
                    // Example: a pick at (0, 0) puts the heading at (0, 0), the first layer name
                    // at (5, -5) and the second at (5, -10).
                    Vector3d verticalMove = new Vector3d(0.0,-5.0,0.0);
                    Vector3d horisontalMove = new Vector3d(5.0,0.0,0.0);

                    // LAYERS
                    // Get the layer table from the drawing.
                    LayerTable acLyrTbl = (LayerTable)Tx.GetObject(
                                              acCurDb.LayerTableId,
                                              OpenMode.ForRead);
                    // Add text

                    DBText acText = new DBText();

                    // Headings sit on layer 0 with ByLayer colour and line weight.
                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Layers:";
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);


                    acText.Linetype = "ByLayer";

                    // The horizontal step is taken once per column, so all its rows share the same
                    // indent.
                    pasteInitial = pasteInitial.Add(horisontalMove);


                    // Every layer record gets a row, in the order the table enumerates them.
                    foreach (ObjectId acObjId in acLyrTbl)
                    {
                        LayerTableRecord acLyrTblRec = (LayerTableRecord)Tx.GetObject(acObjId,OpenMode.ForRead);

                        pasteInitial = pasteInitial.Add(verticalMove);

                        // Add text

                        acText = new DBText();

                        // Each name is placed on the layer it names, so with ByLayer colour it
                        // shows that layer's colour, and a frozen or off layer hides its own
                        // label.
                        acText.LayerId = acObjId;
                        acText.LineWeight = LineWeight.ByLayer; //-1;
                        acText.ColorIndex = 256;

                        acText.Position = pasteInitial;
                        acText.TextString = acLyrTblRec.Name;
                        acText.Height = 2.0;

                        ms.AppendEntity(acText);
                        Tx.AddNewlyCreatedDBObject(acText, true);


                        acText.Linetype = "ByLayer";


                    }


                    // LINETYPES
                    pasteInitial = paste.Add(new Vector3d(80.0,0.0,0.0));
                    // Get the linetype table from the drawing.
                    LinetypeTable acLinTbl = (LinetypeTable)Tx.GetObject(
                                                   acCurDb.LinetypeTableId,
                                                   OpenMode.ForRead);
                    // Add text

                    acText = new DBText();

                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Linetypes:";
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);


                    acText.Linetype = "ByLayer";

                    pasteInitial = pasteInitial.Add(horisontalMove);

                    // Step through and list each line type.
                    foreach (ObjectId acObjId in acLinTbl)
                    {
                        // Linetypes follow the same row pattern, each with a sample line.
                        LinetypeTableRecord acLinTblRec;
                        acLinTblRec = (LinetypeTableRecord)Tx.GetObject(
                                          acObjId,
                                          OpenMode.ForRead);

                        pasteInitial = pasteInitial.Add(verticalMove);

                        // Add text
                        acText = new DBText();
                       
                        acText.Layer = "0";
                        acText.LineWeight = LineWeight.ByLayer; //-1;
                        acText.ColorIndex = 256;

                        acText.Position = pasteInitial;
                        acText.TextString = acLinTblRec.Name;
                        acText.Height = 2.0;

                        ms.AppendEntity(acText);
                        Tx.AddNewlyCreatedDBObject(acText, true);


                        acText.Linetype = "ByLayer";


                        // Add line
                        Line acLine = new Line(
                            pasteInitial.Add(new Vector3d(30, 1.0, 0.0)),
                            pasteInitial.Add(new Vector3d(60, 1.0, 0.0)));
                      
                        acLine.Layer = "0";
                        acLine.ColorIndex = 256;
                        acLine.LineWeight = LineWeight.ByLayer;

                        ms.AppendEntity(acLine);
                        Tx.AddNewlyCreatedDBObject(acLine, true);
                        // The sample line takes the listed linetype. Example: with pasteInitial at
                        // (85, -5) the line runs from (115, -4) to (145, -4), the 1-unit rise
                        // lifting it toward the middle of the 2-high name.
                        acLine.LinetypeId = acObjId;
                       
                    }


                    // MLINE STYLES
                    pasteInitial = paste.Add(new Vector3d(160.0, 0.0, 0.0));
                    // Get the multiline style dictionary from the drawing.
                    DBDictionary mLineStyleList = (DBDictionary)Tx.GetObject((acCurDb.NamedObjectsDictionaryId), OpenMode.ForRead);
                    // Multiline styles are not a symbol table; they are entries of the
                    // ACAD_MLINESTYLE dictionary inside the named objects dictionary.
                    DBDictionary sub = (DBDictionary)Tx.GetObject(mLineStyleList.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);
                    // Add text

                    acText = new DBText();

                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Multiline styles:"; 
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);

                    acText.Linetype = "ByLayer";

                    pasteInitial = pasteInitial.Add(horisontalMove);

                    // Step through and list each multiline style.
                    foreach (DBDictionaryEntry item in sub)
                    {
                        // The entry key is the style name shown in the row.
                        string mLineStyle = item.m_key;

                        pasteInitial = pasteInitial.Add(verticalMove);

                        // Add text
                        acText = new DBText();

                        acText.Layer = "0";
                        acText.LineWeight = LineWeight.ByLayer; //-1;
                        acText.ColorIndex = 256;

                        acText.Position = pasteInitial;
                        acText.TextString = mLineStyle; 
                        acText.Height = 2.0;

                        ms.AppendEntity(acText);
                        Tx.AddNewlyCreatedDBObject(acText, true);

                        acText.Linetype = "ByLayer";


                        // Add MLine
                        Mline acMLine = new Mline();
                        // Each entry value is the style's ObjectId, so the sample Mline is drawn
                        // in that style between the same two offsets as the linetype samples.
                        acMLine.Style = (ObjectId)item.Value;
                        acMLine.Scale = 1.0;
                        // A Z-up normal keeps the two-vertex sample in the world XY plane.
                        acMLine.Normal = new Vector3d(0, 0, 1);
                        acMLine.AppendSegment(pasteInitial.Add(new Vector3d(30, 1.0, 0.0)));
                        acMLine.AppendSegment(pasteInitial.Add(new Vector3d(60, 1.0, 0.0)));

                        acMLine.Layer = "0";
                        acMLine.ColorIndex = 256;
                        acMLine.LineWeight = LineWeight.ByLayer;

                        ms.AppendEntity(acMLine);
                        Tx.AddNewlyCreatedDBObject(acMLine, true);

                        acMLine.Linetype = "ByLayer";


                    }


                    // TEXT STYLES
                    pasteInitial = paste.Add(new Vector3d(240.0, 0.0, 0.0));
                    // Get the text style table from the drawing.
                    TextStyleTable acTxtStylTbl = (TextStyleTable)Tx.GetObject(
                                                   acCurDb.TextStyleTableId,
                                                   OpenMode.ForRead);
                    // Add text

                    acText = new DBText();

                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Text styles:";
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);


                    acText.Linetype = "ByLayer";

                    pasteInitial = pasteInitial.Add(horisontalMove);

                    // Step through and list each text style table record.
                    foreach (ObjectId acObjId in acTxtStylTbl)
                    {
                        TextStyleTableRecord acTxtStylTblRec = (TextStyleTableRecord)Tx.GetObject(acObjId, OpenMode.ForRead);

                        // Records with an empty name are skipped and take no row.
                        if (acTxtStylTblRec.Name.Length > 0)
                        {
                            pasteInitial = pasteInitial.Add(verticalMove);

                            // Add text
                            acText = new DBText();

                            acText.Layer = "0";
                            acText.LineWeight = LineWeight.ByLayer; //-1;
                            acText.ColorIndex = 256;

                            acText.Position = pasteInitial;
                            acText.TextString = acTxtStylTblRec.Name;
                            // The label is drawn in the style it names, so the text itself shows
                            // that style's font.
                            acText.TextStyleId = acObjId;
                            acText.Height = 2.0;

                            ms.AppendEntity(acText);
                            Tx.AddNewlyCreatedDBObject(acText, true);


                            acText.Linetype = "Bylayer";


                        }
                    }


                    // BLOCKS
                    pasteInitial = paste.Add(new Vector3d(320.0, 0.0, 0.0));
                    // Add text

                    acText = new DBText();

                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Blocks:"; 
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);


                    acText.Linetype = "ByLayer";

                    pasteInitial = pasteInitial.Add(horisontalMove);

                    // Step through the Block table record


                    foreach (ObjectId acObjId in acBlkTbl)
                    {
                        BlockTableRecord acBlkTblRec = (BlockTableRecord)Tx.GetObject(acObjId, OpenMode.ForRead);

                        // Layout records such as model and paper space are skipped; every other
                        // block record, anonymous or external ones included, gets a row and a
                        // reference.
                        if (!acBlkTblRec.IsLayout)
                        {

                            pasteInitial = pasteInitial.Add(verticalMove);

                            // Add text
                            acText = new DBText();

                            acText.Layer = "0";
                            acText.LineWeight = LineWeight.ByLayer; //-1;
                            acText.ColorIndex = 256;

                            acText.Position = pasteInitial;
                            acText.TextString = acBlkTblRec.Name; 
                            acText.Height = 2.0;

                            ms.AppendEntity(acText);
                            Tx.AddNewlyCreatedDBObject(acText, true);


                            acText.Linetype = "Bylayer";


                            // INSERT BLOCK REFERENCE
                            BlockReference acBlkRef = new BlockReference(pasteInitial.Add(new Vector3d(30.0, 1.0, 0.0)), acObjId);
                            acBlkRef.ScaleFactors = new Scale3d(1.0, 1.0, 1.0);

                            acBlkRef.Layer = "0";
                            acBlkRef.ColorIndex = 256;
                            acBlkRef.LineWeight = LineWeight.ByLayer;

                            ms.AppendEntity(acBlkRef);
                            Tx.AddNewlyCreatedDBObject(acBlkRef, true);
                            acBlkRef.Linetype = "ByLayer";



                            // IF THERE IS ATTRIBUTE - ADD THE ATTRIBUTE
#pragma warning disable CS0618
                            acBlkRef.NewBlockRefAppendAttribFromBlockDef(Tx, acBlkTblRec);
#pragma warning restore CS0618

                        }
                    }
                }

                Tx.Commit();
            }

        }


        // 22.05.04
        public void AttribRefRotation0()
        {
            // https://help.autodesk.com/view/OARX/2021/ENU/?guid=GUID-C0C209CC-9FDE-4FA2-940A-6794A161DAE9
            // ** Docs are outdated **
            // They ask for Attribute, not the AttributeReference!!!!!!!!!!!
            // Use CTRL+Z to get previous rotation

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            // Sets the rotation of one picked attribute to zero. GetNestedEntity lets the user
            // pick inside a block reference; only an entity whose DXF class name is ATTRIB is
            // changed, and any other pick leaves the drawing as it was while the transaction still
            // commits.
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
            {
                PromptNestedEntityOptions opt = new PromptNestedEntityOptions("\nParink bloko atributą, kurio posukimo kampą nustatysi į 0°: ");
                PromptNestedEntityResult res = ed.GetNestedEntity(opt);

                if (res.Status == PromptStatus.OK)
                {
                    Entity nestedEnt = Tx.GetObject(res.ObjectId, OpenMode.ForRead) as Entity;

                    // The class name is read from the ObjectId itself, so the test needs no opened
                    // object.
                    string dxfName = res.ObjectId.ObjectClass.DxfName;
                    // https://forums.autodesk.com/t5/net/what-is-the-dxfname-for-a-text/m-p/7140219
                    if (dxfName == "ATTRIB")
                    {
                        // The object is reopened for write as an AttributeReference, which is what
                        // an ATTRIB pick inside a reference is.
                        AttributeReference objAttribRef = Tx.GetObject(res.ObjectId, OpenMode.ForWrite) as AttributeReference; //Attribute doesn't work
                        // Rotation is in radians, so 0.0 aligns the text with the X axis of its
                        // coordinate system.
                        objAttribRef.Rotation = 0.0;
                    }
                }


                Tx.Commit();
            }

        }


        public void BlockAttribRefEditor()
        {
            // https://knowledge.autodesk.com/support/autocad/learn-explore/caas/CloudHelp/cloudhelp/2017/ENU/AutoCAD-DotNet/files/GUID-C8F97234-785A-4B93-9B81-F71E1F218101-htm.html

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            // Lets the user pick block references and hands the selection, together with the open
            // transaction, to a modal dialog. The commit runs only after the window closes, so any
            // change the dialog makes through that transaction is kept; it also runs when the pick
            // is cancelled.
            Editor ed = acDoc.Editor;

            Database acCurDb = acDoc.Database;

            using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
            {
                // https://help.autodesk.com/view/OARX/2019/ENU/?guid=GUID-6906D324-FEBF-4ED9-90E9-DDD11D7C6AF2
                // Create filter string
                TypedValue[] acTypValAr = new TypedValue[1];
                // Type code 0 limits the pick to INSERT entities; typing _ALL takes every one in
                // the drawing.
                acTypValAr.SetValue(new TypedValue(0, "INSERT"), 0);


                PromptSelectionOptions selection = new PromptSelectionOptions();
                selection.MessageForAdding = "\nParink blokus (įvesk _ALL visiems): ";
                SelectionFilter flt = new SelectionFilter(acTypValAr);

                PromptSelectionResult res = ed.GetSelection(selection,flt);

                if (res.Status == PromptStatus.OK)
                {
                    // https://help.autodesk.com/view/OARX/2019/ENU/?guid=GUID-98C83928-F834-4B6E-BB8F-91EFC15EC2FC
                    MyClasses.BlockAttribRefEditor.Dlg_BlockAttribRefEditor dlg = new MyClasses.BlockAttribRefEditor.Dlg_BlockAttribRefEditor(res.Value, Tx);

                    // ShowModalWindow blocks until the dialog closes, with the AutoCAD main window
                    // as its owner.
                    Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);

                }

                Tx.Commit();
            }

        }


        // 2024.04.15. Somthing that was in Acad2Lt
        public void Create3x09File()
        {
            // Collects the insertion points of references to the nine blocks named 3109 to 3909,
            // grouped by block name, and recreates them in a new drawing the user saves. The
            // points are read in a transaction on the active drawing that ends before the file
            // dialog. The new file is created empty, opened, made active and then filled under a
            // document lock. For every point a reference to the definition returned by
            // CreateCardBlockDef is placed on a layer named after the source block, and the total
            // is shown in a message box.
            DocumentCollection acDocMgr = Application.DocumentManager;
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            // Create filter string
            TypedValue[] acTypValAr = new TypedValue[12];
            // This first entry sits outside the OR group, and top-level filter entries combine as
            // AND, so the pick means an INSERT whose block name is one of the nine listed.
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3109"), 2);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3209"), 3);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3309"), 4);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3409"), 5);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3509"), 6);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3609"), 7);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3709"), 8);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3809"), 9);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3909"), 10);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 11);

            PromptSelectionOptions opt = new PromptSelectionOptions();
            opt.MessageForAdding = "\nParink EO „Šulinį / kamerą aprašantis taškas“ (įvesk _ALL visiems): ";
            SelectionFilter flt = new SelectionFilter(acTypValAr);

            PromptSelectionResult res = ed.GetSelection(opt, flt);

            if (res.Status == PromptStatus.OK)
            {

                // Keys are block names; each value lists insertion points in selection order.
                Dictionary<string, Point3dCollection> dicBlkToPoint = new Dictionary<string, Point3dCollection>();

                using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
                {

                    foreach (SelectedObject so in res.Value)
                    {

                        // The selection was limited to INSERT, so the cast yields a
                        // BlockReference.
                        BlockReference acBlkRef = Tx.GetObject(so.ObjectId, OpenMode.ForRead) as BlockReference;

                        // 2 variables for the dictionary
                        string acBlkName = acBlkRef.Name;

                        // Check if the block name already exists in the dictionary
                        if (!dicBlkToPoint.ContainsKey(acBlkName))
                        {
                            // If it is not, then create a new key with empty value
                            dicBlkToPoint.Add(acBlkName, new Point3dCollection());
                        }
                        // Example: three picked references of 3209 and one of 3509 give two keys,
                        // holding three points and one point.
                        dicBlkToPoint[acBlkName].Add(acBlkRef.Position);
                    }

                    // Only the points leave this transaction, and it is committed before the
                    // dialog opens.
                    Tx.Commit();
                }






                // http://help.autodesk.com/view/ACD/2013/ENU/?guid=GUID-56161481-D3B1-4ED2-A883-870EB879F65C
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                //# https://stackoverflow.com/questions/26527861/how-to-get-dir-of-opened-file
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(acDoc.Name); // Use current value for initial dir //

                System.DateTime currentDate = System.DateTime.Now;

                // The proposed file name is fixed, and only .dwg files are offered.
                dlg.FileName = "3x09_tiiis_rezervavimui";
                dlg.Filter = "Brėžinys|*.dwg";
                dlg.Title = "Šulinių numerių rezervavimo EDR";

                // Show save file dialog box
                System.Nullable<bool> result = dlg.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    // Save the file 
                    // https://help.autodesk.com/view/OARX/2019/ENU/?guid=GUID-A72E3390-7A62-457C-A7CF-D028CEE401B7

                    using (Database acSrcDb = new Database(true, true))
                    {
                        // Save acDocSrc
                        acSrcDb.SaveAs(dlg.FileName, DwgVersion.Current);
                    }

                    // The empty database saved above, built with default tables and no document,
                    // has already been disposed; the saved file is now opened writable as a
                    // document of its own.
                    acDoc = acDocMgr.Open(dlg.FileName, false);
                    acDocMgr.MdiActiveDocument = acDoc; // Not important

                    acCurDb = acDoc.Database; // Change the DB, as CreateCardBlockDef uses HostApplicationServices.WorkingDatabase
                    HostApplicationServices.WorkingDatabase = acCurDb;

                    // acIntQty counts the references created, one per collected point.
                    int acIntQty = 0;

                    using (DocumentLock documentLock = acDoc.LockDocument())
                    using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
                    {

                        // Get the block table from the drawing
                        BlockTable acBlkTbl = Tx.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                        // Open the Block table record Model space for write
                        BlockTableRecord acBlkTblRec = Tx.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                            OpenMode.ForWrite) as BlockTableRecord;
                        // The coordinate system is set on the new drawing through
                        // SetCoordinateSystemLKS94 before any reference is added.
                        MyExtensions.SetCoordinateSystemLKS94(acCurDb, Tx);

                        foreach (string dicKey in dicBlkToPoint.Keys)
                        {
                            foreach (Point3d acPnt3d in dicBlkToPoint[dicKey])
                            {
                                // 21.10.25 - the same code in DwgFunctions
                                acIntQty++;
                                // CreateCardBlockDef is called for every point with the source
                                // block name, and the new reference uses whatever definition id it
                                // returns.
                                ObjectId acObjIdPoly = MyExtensions.CreateCardBlockDef(acCurDb, Tx, dicKey);
                                // Place the block reference onto the layer
                                BlockReference acBlkRef = new BlockReference(acPnt3d, acObjIdPoly);
                                // The layer named after the block is prepared with SetLayer before
                                // the reference is assigned to it, and it is requested again for
                                // every point.
                                MyExtensions.SetLayer(acCurDb, Tx, dicKey, 7, "ByLayer", (int)LineWeight.ByLineWeightDefault, "", false, false);
                                acBlkRef.Layer = dicKey;

                                acBlkTblRec.AppendEntity(acBlkRef);
                                Tx.AddNewlyCreatedDBObject(acBlkRef, true);
                            }
                        }

                        Tx.Commit();
                    }

                    string acStrMsg = $"Rasta EO „Šulinį / kamerą aprašantis taškas“: {acIntQty} vnt. ";
                    // The count is shown in a Windows Forms message box, not on the command line.
                    System.Windows.Forms.MessageBox.Show(acStrMsg);

                    // SendStringToExecute queues a zoom to extents on the new document; it runs
                    // after the current command ends, so the view takes in every inserted
                    // reference.
                    acDoc.SendStringToExecute("._zoom\ne\n", true, false, false);

                }
            }
        }
    }
}
