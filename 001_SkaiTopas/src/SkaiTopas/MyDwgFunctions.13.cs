using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MyCommands.DataSet;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    public class MyDwgFunctions
    {
        /// <summary>
        /// Selects every object on the layers listed in TIO.CodesNotBelongingTopoPilnasTurinys. It
        /// also selects block inserts on point layers that lie on utility polylines of the same
        /// layer series, and hands the result to SetImpliedSelection. No entity is modified.
        /// </summary>
        public void ParinkPozeminiusObjektus()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            var codesNotBelongingTurinys = TIO.CodesNotBelongingTopoPilnasTurinys;

            // The two extra slots hold the "<OR" and "OR>" operators around one layer-name test
            // per code. With an empty code list only the two operators remain.
            var tvArr = new TypedValue[codesNotBelongingTurinys.Count + 2];
            tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            int i = 0;
            foreach (string pozymis in codesNotBelongingTurinys)
            {
                i++;
                tvArr.SetValue(new TypedValue((int)DxfCode.LayerName, pozymis), i);
            }
            // A HashSet, so a point lying on several polylines, or already picked by its layer, is
            // selected once.
            var notBelongingTurinys = new HashSet<ObjectId>();
            tvArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), i + 1);
            var selFilterNotBelongingTurinys = new SelectionFilter(tvArr);


            var res = ed.SelectAll(selFilterNotBelongingTurinys);
            // Everything below, including the point-on-line passes, runs only when this first
            // selection returns OK. If no object lies on the listed layers, no points are selected
            // either.
            if (res.Status == PromptStatus.OK)
            {
                foreach (SelectedObject selectedObject in res.Value)
                {
                    notBelongingTurinys.Add(selectedObject.ObjectId);
                }

                using (Transaction myT = db.TransactionManager.StartTransaction())
                {
                    ObjectIdCollection polylinesLayer3101 = new ObjectIdCollection();
                    ObjectIdCollection pointsInsert = new ObjectIdCollection();

                    // Each group pairs polyline layers with the insert layers of the same series.
                    // The collections are renewed before each group, so points are tested only
                    // against polylines of their own group.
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
                    res = ed.SelectAll(selFilterPolylinesLayer3101);
                    // When nothing matches, the status is not OK and the collection stays empty,
                    // so that group adds nothing.
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject selectedObject in res.Value)
                        {
                            polylinesLayer3101.Add(selectedObject.ObjectId);
                        }
                    }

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

                    // 0.001 is the distance tolerance passed for a point to count as lying on a
                    // polyline.
                    HashSet<ObjectId> pointsOnPolylines3101 = MyExtensions.GetPointsOnPolyline(pointsInsert, polylinesLayer3101, 0.001, myT);
                    foreach (ObjectId pointOnPolyline in pointsOnPolylines3101)
                    {
                        notBelongingTurinys.Add(pointOnPolyline);
                    }



                    polylinesLayer3101 = new ObjectIdCollection();
                    pointsInsert = new ObjectIdCollection();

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
                    // SetImpliedSelection takes an array, so the set is copied in its enumeration
                    // order.
                    ObjectId[] ObjectsIds = new ObjectId[notBelongingTurinys.Count];
                    i = -1;
                    foreach (ObjectId pointOnPolyline in notBelongingTurinys)
                    {
                        i++;
                        ObjectsIds[i] = pointOnPolyline;
                    }
                    ed.SetImpliedSelection(ObjectsIds);
                }
            }


        }

        /// <summary>
        /// Turns the user's selected lightweight polylines into 3D polylines on layer _ST_Poli3D.
        /// Heights come from POINT entities matched to vertices, and the vertices between matches
        /// are interpolated. At least one POINT must exist in the drawing, and the source polylines
        /// are only read.
        /// </summary>
        public void PolylineTo3Dpolyline()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string layer3Dpoli = "_ST_Poli3D";

            TypedValue[] tvs = new TypedValue[]
            {
                new TypedValue(0,"LWPOLYLINE")
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "\nParink polilinijas: ";
            pso.MessageForRemoval = "\nPašalink polilinijas: ";

            PromptSelectionResult psr = ed.GetSelection(pso, sf);

            if (psr.Status == PromptStatus.OK)
            {
                tvs = new TypedValue[]
                {
                    new TypedValue(0, "POINT")
                };
                sf = new SelectionFilter(tvs);

                // Every POINT in the drawing is a height source, not only those near the selected
                // polylines.
                PromptSelectionResult psrPoints = ed.SelectAll(sf);
                if (psrPoints.Status == PromptStatus.OK)
                {
                    int visosPolilinijos = psr.Value.Count;
                    int my3polilinijos = 0;

                    using (Transaction t = db.TransactionManager.StartTransaction())
                    {
                        // The target layer is set up before any 3D polyline is placed on it,
                        // because assigning Layer a name that is not in the layer table fails.
                        MyExtensions.SetLayer(db, t, layer3Dpoli, 7, "Continuous", -3, "", false, false);
                        Point3dCollection pTsCollection = new Point3dCollection();
                        foreach (SelectedObject so in psrPoints.Value)
                        {
                            // The filter above admits only POINT entities, so the cast gives a
                            // DBPoint.
                            DBPoint dbP = t.GetObject(so.ObjectId, OpenMode.ForRead) as DBPoint;
                            pTsCollection.Add(dbP.Position);
                        }
                        BlockTableRecord btr = MyExtensions.GetCurrentSpace(db, t, OpenMode.ForWrite);


                        foreach (SelectedObject soPoly in psr.Value)
                        {
                            // The selection filter keeps only LWPOLYLINE entities, which open as
                            // Polyline.
                            Polyline poly = t.GetObject(soPoly.ObjectId, OpenMode.ForRead) as Polyline;
                            Point3dCollection poly3D = poly.ToPoint3dCollection(0.02, true);
                            // 0.05 is the tolerance passed to the matching. The keys are used
                            // below as vertex indices of poly3D, and the values replace those
                            // vertices.
                            Dictionary<int, Point3d> tapacIntersections = MyExtensions.GetIntersectionBy2D(poly3D, pTsCollection, 0.05);


                            if (poly.Closed)
                            {
                                // A closed polyline is re-ordered to start at the vertex of the
                                // first match entry, so the pairing below begins on a known
                                // height. The matches are then recomputed because the rotation
                                // shifts every vertex index that the dictionary keys refer to.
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
                                // && binds tighter than ||, so this reads (open and both end
                                // vertices matched) or closed. An open polyline with an unmatched
                                // end is skipped and is not counted. A closed one goes on with any
                                // match, since the count check above has already passed.
                                if (!poly.Closed && tapacIntersections.ContainsKey(0) && tapacIntersections.ContainsKey(poly3D.Count - 1) || poly.Closed)
                                {
                                    for (int intersectionPoint = 0; intersectionPoint < poly3D.Count; intersectionPoint++)
                                    {
                                        // A matched vertex takes the value from the match table, Z
                                        // included. The loop then looks ahead for the next match
                                        // and fills the vertices between the two.
                                        if (tapacIntersections.ContainsKey(intersectionPoint))
                                        {
                                            poly3D[intersectionPoint] = tapacIntersections[intersectionPoint];

                                            // When the match is the last or next-to-last vertex
                                            // there is no span ahead to fill. The final vertex
                                            // still gets its value when the outer loop reaches it.
                                            if (intersectionPoint + 1 < poly3D.Count - 1)
                                            {
                                                for (int intersectionPoint2 = intersectionPoint + 1; intersectionPoint2 < poly3D.Count; intersectionPoint2++)
                                                {
                                                    if (tapacIntersections.ContainsKey(intersectionPoint2))
                                                    {
                                                        poly3D[intersectionPoint2] = tapacIntersections[intersectionPoint2];


                                                        // Adjacent matches have no vertices between them to
                                                        // interpolate.
                                                        if (intersectionPoint2 - intersectionPoint <= 1)
                                                        {
                                                            break;
                                                        }


                                                        double z1 = poly3D[intersectionPoint].Z;
                                                        double z2 = poly3D[intersectionPoint2].Z;
                                                        double zSk = z1 - z2;
                                                        // ilgis is the 2D length between the two matched
                                                        // vertices and is the denominator of the ratio
                                                        // below.
                                                        double ilgis = poly3D.GetDistance2d(intersectionPoint, intersectionPoint2);
                                                        double iLldavimoIlgis = 0;
                                                        for (int i = intersectionPoint + 1; i < intersectionPoint2; i++)
                                                        {
                                                            // The walked distance is summed vertex by vertex in
                                                            // XY only, so the Z values written earlier in this
                                                            // loop do not change the ratio.
                                                            iLldavimoIlgis += poly3D[i].ToPoint2d().GetDistanceTo(poly3D[i - 1].ToPoint2d());
                                                            // Heights are interpolated linearly by 2D distance
                                                            // along the line. With z1 = 10, z2 = 12, ilgis = 40
                                                            // and 10 units walked so far, the ratio is 0.25,
                                                            // delta = -2 * 0.25 = -0.5, and the vertex gets Z =
                                                            // 10.5.
                                                            double saitSkaiciavimui = iLldavimoIlgis / ilgis;
                                                            double delta = zSk * saitSkaiciavimui;
                                                            double naujasZ = z1 - delta;
                                                            poly3D[i] = new Point3d(poly3D[i].X, poly3D[i].Y, naujasZ);
                                                        }
                                                        // Only the nearest following match is used. The
                                                        // outer loop continues from that match, so each span
                                                        // between two consecutive matches is filled once.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }


                                    if (poly.Closed)
                                    {
                                        // The last vertex is dropped because Closed = true below
                                        // joins the end back to the start. This relies on the
                                        // collection ending on a copy of its first vertex.
                                        poly3D.RemoveAt(poly3D.Count - 1);
                                    }

                                    // Counts only polylines actually converted. The difference
                                    // from visosPolilinijos in the final message is the number of
                                    // skipped ones.
                                    my3polilinijos++;
                                    Polyline3d poly3Dd = new Polyline3d();
                                    foreach (Point3d pt3d in poly3D)
                                    {
                                        PolylineVertex3d v3d = new PolylineVertex3d(pt3d);
                                        poly3Dd.AppendVertex(v3d);
                                        v3d.Dispose();
                                    }

                                    // The 3D polyline is closed exactly when the source polyline
                                    // is.
                                    poly3Dd.Closed = poly.Closed;
                                    // SetDatabaseDefaults must come before the property
                                    // assignments, because it would reset layer, color and
                                    // linetype to the drawing's current values.
                                    poly3Dd.SetDatabaseDefaults();
                                    poly3Dd.Layer = layer3Dpoli;
                                    // Color index 256 means ByLayer, so the colour follows the
                                    // _ST_Poli3D layer.
                                    poly3Dd.ColorIndex = 256;
                                    poly3Dd.LineWeight = LineWeight.ByLayer;
                                    poly3Dd.Linetype = "ByLayer";
                                    poly3Dd.LinetypeScale = 1;
                                    poly3Dd.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                    btr.AppendEntity(poly3Dd);
                                    t.AddNewlyCreatedDBObject(poly3Dd, true);

                                }
                            }
                        }

                        t.Commit();
                    }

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
    }
}
