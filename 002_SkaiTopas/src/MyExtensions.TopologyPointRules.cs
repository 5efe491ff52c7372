/*
 * Checks point-based topology rules on a Teigha drawing database and draws a visible marker for
 * each violation. Each Topology_ method wraps the input point ids in TopologyPoint2d and compares
 * their positions against other points, polylines (MLINE entities are first converted with
 * GetAsNewPolyline) or hatch areas within a tolerance. For each offending point it calls a
 * DrawTopologyErrorMarker overload, which prepares the rule's layer with SetTopologyLayer, appends
 * a circle, line, hatch or polylines to the given space and registers it with the caller's
 * transaction. Marker ids and the offending object id are packed into a TopologyRuleError, so
 * results only persist if the caller commits that transaction.
 */
using System;
using System.Collections.Generic;
using ClipperLib;
using System.Security.Cryptography;
using System.Windows.Forms;
using DaPolyline = Teigha.DatabaseServices.Polyline;
using TD = Teigha.DatabaseServices;
using Teigha.Colors;
using TG = Teigha.Geometry;
using Teigha.Geometry;
using Teigha.DatabaseServices;
using Teigha.Runtime;


namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Groups the flat path list from ToClippPaths into polygons with holes: a path with
        /// positive orientation starts a new group, and each following path with negative
        /// orientation joins the most recent group. Example: paths [outer A, hole a1, hole a2,
        /// outer B] give [[A, a1, a2], [B]]. The first path must be positive, because a negative
        /// path reached while the result is still empty indexes Count - 1 = -1 and the list access
        /// throws.
        /// </summary>
        public static List<List<List<IntPoint>>> ToSingleClippPathsList(this PolyNode polyNode)
        {
            var MyPolyNodesListSingle = new List<List<List<IntPoint>>>();
           List<List<IntPoint>> MyPolyNodes = ToClippPaths(polyNode);
           foreach (var item in MyPolyNodes)
           {
               // Clipper.Orientation is true for a positive signed area, which in Clipper output
               // marks outer contours, while holes come out negative.
               var orientation = Clipper.Orientation(item);
               if (orientation)
               {
                   MyPolyNodesListSingle.Add(new List<List<IntPoint>>());
                   // The new group was just added at the end, so Count - 1 addresses it.
                   MyPolyNodesListSingle[MyPolyNodesListSingle.Count - 1].Add(item);
               }
               else
               {
                        // A hole belongs to the last outer contour seen, which relies on
                        // ToClippPaths emitting each outer contour before its holes.
                        MyPolyNodesListSingle[MyPolyNodesListSingle.Count - 1].Add(item);
               }
            }
            return MyPolyNodesListSingle;
        }
        /// <summary>
        /// Returns the ids of the points in M_PointObjects that lie within Tolerance of at least
        /// one polyline in G_PolylineObjects. If either collection is empty, no geometry is read
        /// and an empty set is returned. It is the non-marking counterpart of
        /// Topology_PointMustBeOnPolyline, using the same MLINE handling and on-polyline test.
        /// </summary>
        public static HashSet<ObjectId> GetPointsOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans)
        {
            var markerIds = new HashSet<ObjectId>();
            if (M_PointObjects.Count > 0 && G_PolylineObjects.Count > 0)
            {
                // Collected in a HashSet, so points that TopologyPoint2d equality treats as the
                // same are tested only once.
                var Points = new HashSet<TopologyPoint2d>();
                foreach (ObjectId idPoint in M_PointObjects)
                {
                    Points.Add(new TopologyPoint2d(idPoint, acTrans));
                }
                // The same value is used for both the point and the vector tolerance that
                // IsOnPolyline receives.
                var myTol = new TG.Tolerance(Tolerance, Tolerance);
                foreach (var myPoint in Points)
                {
                    bool found = false;
                    foreach (ObjectId idPoly in G_PolylineObjects)
                    {
                        Polyline myPolyline;

                        // MLINE entities are not Polyline objects, so they go through
                        // GetAsNewPolyline; any other id is cast directly and throws
                        // InvalidCastException if it does not refer to a Polyline.
                        if (idPoly.ObjectClass.DxfName == "MLINE")
                        {
                            myPolyline = GetAsNewPolyline(idPoly, acTrans);
                        }
                        else
                        {
                            myPolyline = (Polyline)acTrans.GetObject(idPoly, OpenMode.ForRead);
                        }
                        if (myPoint.Position.IsOnPolyline(myPolyline, myTol))
                        {
                            found = true;
                            // One matching polyline is enough, so the remaining polylines are
                            // skipped for this point.
                            break;
                        }
                    }
                    if (found)
                    {
                        markerIds.Add(myPoint.ObjectId);
                    }
                }
            }
            return markerIds;
        }
        /// <summary>
        /// Vykresli marker na zobrazeni chyby v topologii
        /// </summary>
        /// <param name="pnt3d">souradnice kam ma byt vykreslen marker</param>
        /// <param name="TopologyRule">druh chyby v topologii</param>
        /// <param name="acTrans">aktualni transakce</param>
        /// <param name="CurSpace">aktualni prostor, kde se zobrazuje chyba</param>
        /// <returns>id zobrazeneho markeru</returns>
        public static ObjectIdCollection DrawTopologyErrorMarker(this Teigha.Geometry.Point3d pnt3d,
                                                          TopologyRules TopologyRule,
                                                          Transaction acTrans,
                                                          BlockTableRecord CurSpace)
        {
            // Draws a circle centred on the point with normal +Z and radius 0.25 times the
            // database Ltscale, so with Ltscale 2 the radius is 0.5 drawing units. The layer name
            // and colour come from MyConstants.TopolgiesLayers for the rule, and an unknown rule
            // makes that lookup fail before anything is drawn. The returned collection holds
            // exactly one id, the new circle.
            ObjectIdCollection markerIds = new ObjectIdCollection();
            Teigha.DatabaseServices.Database acCurDb = CurSpace.Database;
            string layerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short layerColorIndex = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            // The layer is prepared before the circle refers to it by name.
            SetTopologyLayer(acCurDb, acTrans, layerName, layerColorIndex);

            Teigha.DatabaseServices.Circle targetCircle = new Teigha.DatabaseServices.Circle(pnt3d,
                                                new Teigha.Geometry.Vector3d(0, 0, 1), 0.25 * acCurDb.Ltscale);

            targetCircle.Layer = layerName;
            targetCircle.LineWeight = LineWeight.ByLayer;
            // Colour index 256 is ByLayer, so the marker takes its colour from the rule layer.
            targetCircle.ColorIndex = 256;

            CurSpace.AppendEntity(targetCircle);
            // Registering the new entity with the transaction makes it part of the drawing once
            // the caller commits; the linetype is set only after this step.
            acTrans.AddNewlyCreatedDBObject(targetCircle, true);
            targetCircle.Linetype = "ByLayer";

            markerIds.Add(targetCircle.ObjectId);
            return markerIds;
        }
        /// <summary>
        /// Vykresli marker na zobrazeni chyby v topologii
        /// </summary>
        /// <param name="pnt2d">souradnice kam ma byt vykreslen marker</param>
        /// <param name="TopologyRule">druh chyby v topologii</param>
        /// <param name="acTrans">aktualni transakce</param>
        /// <param name="CurSpace">aktualni prostor, kde se zobrazuje chyba</param>
        /// <returns>id zobrazeneho markeru</returns>
        public static ObjectIdCollection DrawTopologyErrorMarker(this Teigha.Geometry.Point2d pnt2d,
                                                          TopologyRules TopologyRule,
                                                          Transaction acTrans,
                                                          BlockTableRecord CurSpace)
        {
            // Same marker as the Point3d overload, with the 2D point lifted to Z = 0. This is the
            // overload the point rules below use for every reported point.
            ObjectIdCollection markerIds = new ObjectIdCollection();
            Teigha.DatabaseServices.Database acCurDb = CurSpace.Database;

            string layerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short layerColorIndex = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;
            SetTopologyLayer(acCurDb, acTrans, layerName, layerColorIndex);


            Teigha.DatabaseServices.Circle targetCircle = new Teigha.DatabaseServices.Circle(pnt2d.ToPoint3d(0),
                                                new Teigha.Geometry.Vector3d(0, 0, 1), 0.25 * acCurDb.Ltscale);

            targetCircle.Layer = layerName;
            targetCircle.LineWeight = LineWeight.ByLayer;
            targetCircle.ColorIndex = 256;

            CurSpace.AppendEntity(targetCircle);
            acTrans.AddNewlyCreatedDBObject(targetCircle, true);
            targetCircle.Linetype = "ByLayer";

            markerIds.Add(targetCircle.ObjectId);
            return markerIds;
        }

        /// <summary>
        /// Vykresli marker na zobrazeni chyby v topologii
        /// </summary>
        /// <param name="ls2d">usecka, ktera ma byt vykreslena jako marker</param>
        /// <param name="TopologyRule">druh chyby v topologii</param>
        /// <param name="acTrans">aktualni transakce</param>
        /// <param name="CurSpace">aktualni prostor, kde se zobrazuje chyba</param>
        /// <returns>id zobrazeneho markeru</returns>
        public static ObjectIdCollection DrawTopologyErrorMarker(this LineSegment2d ls2d,
                                                          TopologyRules TopologyRule,
                                                          Transaction acTrans,
                                                          BlockTableRecord CurSpace)
        {
            ObjectIdCollection markerIds = new ObjectIdCollection();
            Teigha.DatabaseServices.Database acCurDb = CurSpace.Database;
            string layerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short layerColorIndex = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            SetTopologyLayer(acCurDb, acTrans, layerName, layerColorIndex);
            // GetDBLine turns the 2D segment into a new Line entity, which is styled and appended
            // as the marker in place of a circle.
            Line lineCopy = ls2d.GetDBLine();
            lineCopy.Layer = layerName;
            lineCopy.LineWeight = LineWeight.ByLayer;
            lineCopy.ColorIndex = 256;

            CurSpace.AppendEntity(lineCopy);
            acTrans.AddNewlyCreatedDBObject(lineCopy, true);
            lineCopy.Linetype = "ByLayer";

            markerIds.Add(lineCopy.ObjectId);
            return markerIds;
        }
        /// <summary>
        /// Vykresli marker na zobrazeni chyby v topologii
        /// </summary>
        /// <param name="ClosedClippPaths">uzavrene obrysy, ktere maji byt vykresleny jako marker</param>
        /// <param name="TopologyRule">druh chyby v topologii</param>
        /// <param name="acTrans">aktualni transakce</param>
        /// <param name="CurSpace">aktualni prostor, kde se zobrazuje chyba</param>
        /// <returns>id zobrazeneho markeru</returns>
        public static ObjectIdCollection DrawTopologyErrorMarker(this List<List<List<IntPoint>>> ClosedClippPaths,
                                                          TopologyRules TopologyRule,
                                                          Transaction acTrans,
                                                          BlockTableRecord CurSpace)
        {
            // Fills every closed path in every group with one solid hatch, flattening the nesting,
            // so a list such as the one from ToSingleClippPathsList becomes a single hatch entity.
            // The hatch is appended and registered before any loop is added, and loops are
            // evaluated only afterwards.
            ObjectIdCollection markerIds = new ObjectIdCollection();
            Teigha.DatabaseServices.Database acCurDb = CurSpace.Database;
            string layerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short layerColorIndex = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            SetTopologyLayer(acCurDb, acTrans, layerName, layerColorIndex);

            Hatch hatch = new Hatch();

            hatch.Layer = layerName;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            // Semi-transparent fill, so the geometry under the marker stays visible.
            hatch.Transparency = new Teigha.Colors.Transparency((byte)76);
            hatch.LineWeight = LineWeight.ByLayer;
            hatch.ColorIndex = 256;
            CurSpace.AppendEntity(hatch);
            acTrans.AddNewlyCreatedDBObject(hatch, true);
            hatch.Linetype = "ByLayer";
            hatch.Associative = false;
            hatch.HatchStyle = HatchStyle.Normal;
            // Each path is converted separately with ToHatchLoop and appended in group order; with
            // HatchStyle.Normal, nested loops alternate between filled and unfilled.
            for (int i = 0; i < ClosedClippPaths.Count; i++)
            {
                for (int j = 0; j < ClosedClippPaths[i].Count; j++)
                {
                    HatchLoop loop = ClosedClippPaths[i][j].ToHatchLoop();
                    hatch.AppendLoop(loop);
                }
            }
            // With an empty input no loop exists and evaluation is skipped, but the empty hatch is
            // still in the space and its id is still returned.
            if (hatch.NumberOfLoops > 0)
                hatch.EvaluateHatch(true);
            markerIds.Add(hatch.ObjectId);
            return markerIds;
        }
        /// <summary>
        /// Vykresli marker na zobrazeni chyby v topologii
        /// </summary>
        /// <param name="HatchLoop">smycka, ktera ma byt vykreslena jako marker</param>
        /// <param name="TopologyRule">druh chyby v topologii</param>
        /// <param name="acTrans">aktualni transakce</param>
        /// <param name="CurSpace">aktualni prostor, kde se zobrazuje chyba</param>
        /// <returns>id zobrazeneho markeru</returns>
        public static ObjectIdCollection DrawTopologyErrorMarker(this HatchLoop HatchLoop,
                                                          TopologyRules TopologyRule,
                                                          Transaction acTrans,
                                                          BlockTableRecord CurSpace)
        {
            // Same solid, semi-transparent hatch marker as the path-list overload, built from one
            // ready HatchLoop. EvaluateHatch runs without a loop-count check, because exactly one
            // loop is always appended first.
            ObjectIdCollection markerIds = new ObjectIdCollection();
            Database acCurDb = CurSpace.Database;
            string layerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short layerColorIndex = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            SetTopologyLayer(acCurDb, acTrans, layerName, layerColorIndex);

            Hatch hatch = new Hatch();
            hatch.Layer = layerName;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            hatch.Transparency = new Teigha.Colors.Transparency((byte)76);
            hatch.LineWeight = LineWeight.ByLayer;
            hatch.ColorIndex = 256;
            CurSpace.AppendEntity(hatch);
            acTrans.AddNewlyCreatedDBObject(hatch, true);
            hatch.Linetype = "ByLayer";
            hatch.Associative = false;
            hatch.HatchStyle = HatchStyle.Normal;
            hatch.AppendLoop(HatchLoop);
            hatch.EvaluateHatch(true);
            markerIds.Add(hatch.ObjectId);
            return markerIds;
        }
        /// <summary>
        /// Vykresli marker na zobrazeni chyby v topologii
        /// </summary>
        /// <param name="PolyTree">polygony, ktere maji byt vykresleny jako marker</param>
        /// <param name="TopologyRule">druh chyby v topologii</param>
        /// <param name="Tolerance">Tolerance v metrech</param>
        /// <param name="acTrans">aktualni transakce</param>
        /// <param name="CurSpace">aktualni prostor, kde se zobrazuje chyba</param>
        /// <returns>id zobrazeneho markeru</returns>
        public static ObjectIdCollection DrawTopologyErrorMarker(this PolyTree PolyTree,
                                                                 TopologyRules TopologyRule,
                                                                 double Tolerance,
                                                                 Transaction acTrans,
                                                                 BlockTableRecord CurSpace)
        {
            // Chooses the marker shape from the rule: a hatch for the two hatch rules, polylines
            // for PolylineMustBeInWorkingSpace, and per-region hatches for
            // WorkingAreaMustBeFilled. For any other rule, nothing is drawn, the layer is not
            // prepared and the returned collection is empty. The integer coordinates in the tree
            // are treated as drawing units scaled by 100000.
            ObjectIdCollection markerIds = new ObjectIdCollection();
            Database acCurDb = CurSpace.Database;
            string layerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short layerColorIndex = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            //pripravene polygony jsou hatche
            if (TopologyRule == TopologyRules.HatchMustBeInWorkingSpace || TopologyRule == TopologyRules.HatchesMustNoOverlap)
            {
                // ToDBHatch builds the hatch from the tree using Tolerance; when it returns null,
                // no layer is prepared and no id is returned.
                Hatch hatch = PolyTree.ToDBHatch(acTrans, CurSpace, Tolerance);
                if (hatch != null)
                {
                    SetTopologyLayer(acCurDb, acTrans, layerName, layerColorIndex);
                    hatch.Layer = layerName;
                    hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                    // Transparency 255 here, unlike the value 76 used by the path and loop
                    // overloads.
                    hatch.Transparency = new Teigha.Colors.Transparency(System.Convert.ToByte(255));
                    hatch.LineWeight = LineWeight.ByLayer;
                    hatch.ColorIndex = 256;
                    hatch.Linetype = "Continuous";
                    hatch.Associative = false;
                    hatch.HatchStyle = HatchStyle.Normal;
                    markerIds.Add(hatch.ObjectId);
                }
            }
            //pripravene polygony jsou polyliny
            else if (TopologyRule == TopologyRules.PolylineMustBeInWorkingSpace)
            {
                SetTopologyLayer(acCurDb, acTrans, layerName, layerColorIndex);
                // GetFirst and GetNext walk every node of the tree, outer contours and holes
                // alike, so each contour becomes its own polyline marker.
                for (PolyNode pnode = PolyTree.GetFirst(); pnode != null; pnode = pnode.GetNext())
                {
                    List<IntPoint> PolylinePoints = pnode.Contour;
                    DaPolyline pl = PolylinePoints.ToPolyline();
                    // Open paths, which appear when open lines were clipped, are left as open
                    // polylines; only closed contours are closed.
                    if (!pnode.IsOpen)
                    {
                        pl.Closed = true;
                    }
                    pl.Layer = layerName;
                    pl.LineWeight = LineWeight.ByLayer;
                    pl.ColorIndex = 256;
                    CurSpace.AppendEntity(pl);
                    acTrans.AddNewlyCreatedDBObject(pl, true);
                    pl.Linetype = "Continuous";
                    markerIds.Add(pl.ObjectId);
                }
            }
            //jedna se o plochu
            else if (TopologyRule == TopologyRules.WorkingAreaMustBeFilled)
            {
                // Cleaning distance in scaled integer units: the tolerance times 100000 plus a
                // little over √2, so one-unit diagonal steps are removed as well. Example:
                // Tolerance 0.01 gives 1000 + 1.41 = 1001.41 units.
                double cleantol = ((100000d * Tolerance) + 1.41);

                // Only the top-level nodes and their direct children are read, so any deeper
                // nesting in the tree is not drawn.
                foreach (var childt in PolyTree.Childs)
                {
                    var childt1 = childt.Contour;

                    // CleanPolygon drops vertices that lie within the distance of a neighbour or
                    // are nearly collinear, so a thin sliver can shrink below three points.
                    var childt2 = Clipper.CleanPolygon(childt1, cleantol);
                    // Fewer than three vertices enclose no area, so no hatch or layer work is done
                    // for such a contour.
                    if (childt2.Count > 2)
                    {
                        // Each remaining top-level contour gets its own hatch, and the layer is
                        // prepared again for each one.
                        SetTopologyLayer(acCurDb, acTrans, layerName, layerColorIndex);
                        Hatch hatch = new Hatch();
                        hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                        hatch.Layer = layerName;
                        hatch.Transparency = new Teigha.Colors.Transparency(255);
                        hatch.LineWeight = LineWeight.ByLayer;
                        hatch.ColorIndex = 256;
                        CurSpace.AppendEntity(hatch);
                        acTrans.AddNewlyCreatedDBObject(hatch, true);
                        hatch.Linetype = "ByLayer";
                        hatch.Associative = false;
                        hatch.HatchStyle = HatchStyle.Normal;
                        // A temporary closed polyline serves as the loop boundary, because this
                        // AppendLoop overload takes boundary entity ids rather than geometry; the
                        // vertices are scaled back by 100000.
                        Polyline pl = new Polyline();
                        for (int i = 0; i <= childt2.Count - 1; i++)
                        {
                            pl.AddVertexAt(i, childt2[i].ToPoint2d(100000), 0, 0, 0);
                        }
                        pl.Closed = true;
                        CurSpace.AppendEntity(pl);
                        acTrans.AddNewlyCreatedDBObject(pl, true);
                        // A top-level hole becomes an Outermost loop, and any other top-level
                        // contour an External loop.
                        if (childt.IsHole)
                        {
                            ObjectIdCollection oids = new ObjectIdCollection();
                            oids.Add(pl.ObjectId);
                            hatch.AppendLoop(HatchLoopTypes.Outermost, oids);
                        }
                        else
                        {
                            ObjectIdCollection oids = new ObjectIdCollection();
                            oids.Add(pl.ObjectId);
                            hatch.AppendLoop(HatchLoopTypes.External, oids);
                        }
                        // The hatch is non-associative, so the boundary polyline can be erased
                        // once its geometry has been taken into the loop.
                        pl.Erase();
                        // Direct children are added to the same hatch as extra loops after the
                        // same cleaning and three-vertex check.
                        foreach (var child in childt.Childs)
                        {
                            var child1 = child.Contour;

                            var child2 = Clipper.CleanPolygon(child1, cleantol);
                            if (child2.Count > 2)
                            {
                                Polyline pl1 = new Polyline();
                                for (int i = 0; i <= child2.Count - 1; i++)
                                {
                                    pl1.AddVertexAt(i, child2[i].ToPoint2d(100000), 0, 0, 0);
                                }
                                pl1.Closed = true;
                                CurSpace.AppendEntity(pl1);
                                acTrans.AddNewlyCreatedDBObject(pl1, true);
                                // A child hole becomes an Outermost loop and a child outer contour
                                // a Default loop, which differs from the top-level mapping above.
                                if (child.IsHole)
                                {
                                    ObjectIdCollection oids = new ObjectIdCollection();
                                    oids.Add(pl1.ObjectId);
                                    hatch.AppendLoop(HatchLoopTypes.Outermost, oids);
                                }
                                else
                                {
                                    ObjectIdCollection oids = new ObjectIdCollection();
                                    oids.Add(pl1.ObjectId);
                                    hatch.AppendLoop(HatchLoopTypes.Default, oids);
                                }
                                pl1.Erase();
                            }
                        }

                        // Evaluated only after all of this contour's loops are appended, so the
                        // fill accounts for the holes.
                        hatch.EvaluateHatch(true);
                        markerIds.Add(hatch.ObjectId);
                    }
                }
            }
            return markerIds;
        }

        /// <summary>
        /// Vrati seznam chyb pro pravidlo S03_PointMustBeOnPoint
        /// </summary>
        /// <param name="M_PointObjects">seznam ObjectId bodu 2d</param>
        /// <param name="G_PointObjects">seznam ObjectId bodu 2d nebo 3d</param>
        /// <param name="Tolerance">Tolerance v metrech</param>
        /// <param name="acTrans">Aktulani transakce</param>
        /// <param name="CurSpace">Blok aktualniho prostoru</param>
        /// <returns></returns>
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnPoint(this ObjectIdCollection M_PointObjects,
                                                                         ObjectIdCollection G_PointObjects,
                                                                         double Tolerance,
                                                                         Transaction acTrans,
                                                                         BlockTableRecord CurSpace)
        {
            // Reports every point of M_PointObjects that has no point of G_PointObjects within
            // Tolerance, with the distance inclusive. Example: with Tolerance 0.05, M at (0,0) and
            // G at (0.03,0.04) are 0.05 apart, so the M point passes. An empty G collection
            // reports every M point, an empty M collection returns an empty set, and each report
            // carries one circle marker and one bad object.
            HashSet<TopologyRuleError> error_list = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {
                var M_PointPositions = new HashSet<TopologyPoint2d>();
                var G_PointPositions = new HashSet<TopologyPoint2d>();

                foreach (ObjectId idPoints in M_PointObjects)
                {
                    M_PointPositions.Add(new TopologyPoint2d(idPoints, acTrans));
                }
                // Read even when G is empty, in which case the inner search finds nothing and
                // every M point fails.
                foreach (ObjectId idPoints in G_PointObjects)
                {
                    G_PointPositions.Add(new TopologyPoint2d(idPoints, acTrans));
                }

                foreach (var pnt1 in M_PointPositions)
                {
                    bool found = false;
                    Point2d TestPoint = pnt1.Position;
                    // Linear scan over all base points for each tested point, so the cost grows
                    // with the product of the two counts.
                    foreach (var pnt2 in G_PointPositions)
                    {
                        Point2d BasePoint = pnt2.Position;
                        // Plain Euclidean distance compared with Tolerance, without the
                        // TG.Tolerance used by the polyline rules.
                        if (TestPoint.GetDistanceTo(BasePoint) <= Tolerance)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)//ohlas nejsoucony bod
                    {
                        ObjectIdCollection markerIds = TestPoint.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnPoint, acTrans, CurSpace);
                        TopologyRuleError error = new TopologyRuleError();
                        foreach (ObjectId id in markerIds)
                        {
                            error.ErrorMarker.Add(id);
                        }
                        error.BadObjects.Add(pnt1.ObjectId);
                        error_list.Add(error);
                    }
                }
            }
            return error_list;
        }
        /// <summary>
        /// Vrati seznam chyb pro pravidlo S01_PointMustBeSingle
        /// </summary>
        /// <param name="M_PointObjects">seznam ObjectId bodu 2d</param>
        /// <param name="Tolerance">Tolerance v metrech</param>
        /// <param name="acTrans">Aktulani transakce</param>
        /// <param name="CurSpace">Blok aktualniho prostoru</param>
        /// <returns></returns>
        public static HashSet<TopologyRuleError> Topology_PointMustBeSingle(this ObjectIdCollection M_PointObjects,
                                                                             double Tolerance,
                                                                             Transaction acTrans,
                                                                             BlockTableRecord CurSpace)
        {
            // Finds points closer than or equal to Tolerance to another point by comparing each
            // unordered pair once (i < j). Fewer than two points means no comparison and an empty
            // result.
            HashSet<TopologyRuleError> error_list = new HashSet<TopologyRuleError>();
            List<TopologyPoint2d> M_PointPositions = new List<TopologyPoint2d>();
            if (M_PointObjects.Count > 1)
            {
                foreach (ObjectId idPoints in M_PointObjects)
                {
                    M_PointPositions.Add(new TopologyPoint2d(idPoints, acTrans));
                }

                // Each close pair produces an error for the earlier point of the pair only.
                // Example: three coincident points A, B, C give the pairs AB, AC and BC, so A gets
                // two errors and markers, B gets one, and C gets none.
                for (int i = 0; i <= M_PointPositions.Count - 2; i++)
                {
                    TopologyPoint2d point1 = M_PointPositions[i];
                    for (int j = i + 1; j <= M_PointPositions.Count - 1; j++)
                    {
                        TopologyPoint2d point2 = M_PointPositions[j];
                        if (point1.Position.GetDistanceTo(point2.Position) <= Tolerance)
                        {
                            // A new marker circle is drawn for every close pair, so a point with
                            // several close neighbours gets stacked circles on the same spot.
                            ObjectIdCollection markerIds = point1.Position.DrawTopologyErrorMarker(TopologyRules.PointMustBeSingle, acTrans, CurSpace);
                            TopologyRuleError error = new TopologyRuleError();
                            foreach (ObjectId id in markerIds)
                            {
                                error.ErrorMarker.Add(id);
                            }
                            error.BadObjects.Add(point1.ObjectId);
                            error_list.Add(error);
                        }
                    }
                }
            }
            return error_list;
        }
        /// <summary>
        /// Vrati seznam chyb pro pravidlo S21_PointMustBeOn_Polyline
        /// </summary>
        /// <param name="M_PointObjects">seznam ObjectId bodu 2d</param>
        /// <param name="G_PolylineObjects">seznam ObjectId polyliny 2d</param>
        /// <param name="Tolerance">Tolerance v metrech</param>
        /// <param name="acTrans">Aktulani transakce</param>
        /// <param name="CurSpace">Blok aktualniho prostoru</param>
        /// <returns></returns>
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnPolyline(this ObjectIdCollection M_PointObjects,
                                                                                        ObjectIdCollection G_PolylineObjects,
                                                                                        double Tolerance,
                                                                                        Transaction acTrans,
                                                                                        BlockTableRecord CurSpace)
        {
            // Reports each point that lies within Tolerance of none of the polylines, with the
            // same MLINE conversion and IsOnPolyline test as GetPointsOnPolyline. When
            // G_PolylineObjects is empty every point is reported; the marker uses the
            // ShouldBeOnPolylineGeom layer rather than a rule of the same name.
            HashSet<TopologyRuleError> error_list = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {
                var Points = new HashSet<TopologyPoint2d>();
                foreach (ObjectId idPoint in M_PointObjects)
                {
                    Points.Add(new TopologyPoint2d(idPoint, acTrans));
                }

                var myTol = new TG.Tolerance(Tolerance, Tolerance);

                foreach (var point in Points)
                {
                    bool found = false;
                    // With no polylines, found stays false and the point is reported.
                    if (G_PolylineObjects.Count > 0)
                    {
                        foreach (ObjectId idPoly in G_PolylineObjects)
                        {
                            Polyline myPolyline;

                            if (idPoly.ObjectClass.DxfName == "MLINE")
                            {
                                myPolyline = GetAsNewPolyline(idPoly, acTrans);
                            }
                            else
                            {
                                myPolyline = (Teigha.DatabaseServices.Polyline)acTrans.GetObject(idPoly, OpenMode.ForRead);
                            }
                            if (point.Position.IsOnPolyline(myPolyline, myTol))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)//ohlas nejsoucony bod
                    {
                        ObjectIdCollection markerIds = point.Position.DrawTopologyErrorMarker(TopologyRules.ShouldBeOnPolylineGeom, acTrans, CurSpace);
                        TopologyRuleError error = new TopologyRuleError();
                        foreach (ObjectId id in markerIds)
                        {
                            error.ErrorMarker.Add(id);
                        }
                        error.BadObjects.Add(point.ObjectId);
                        error_list.Add(error);
                    }
                }
            }
            return error_list;
        }
        /// <summary>
        /// Vrati seznam chyb pro pravidlo S19_PointCannotBeOnPolyline
        /// </summary>
        /// <param name="M_PointObjects">seznam ObjectId bodu 2d</param>
        /// <param name="G_PolylineObjects">seznam ObjectId polyliny 2d</param>
        /// <param name="Tolerance">Tolerance v metrech</param>
        /// <param name="acTrans">Aktulani transakce</param>
        /// <param name="CurSpace">Blok aktualniho prostoru</param>
        /// <returns></returns>
        public static HashSet<TopologyRuleError> Topology_PointCannotBeOnPolyline(this ObjectIdCollection M_PointObjects,
                                                                                        ObjectIdCollection G_PolylineObjects,
                                                                                        double Tolerance,
                                                                                        Transaction acTrans,
                                                                                        BlockTableRecord CurSpace)
        {
            // Mirror of Topology_PointMustBeOnPolyline: a point is reported when it lies within
            // Tolerance of at least one polyline. With an empty polyline collection no point can
            // match, so the result is empty.
            HashSet<TopologyRuleError> error_list = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {
                var Points = new HashSet<TopologyPoint2d>();
                foreach (ObjectId idPoint in M_PointObjects)
                {
                    Points.Add(new TopologyPoint2d(idPoint, acTrans));
                }

                var myTol = new TG.Tolerance(Tolerance, Tolerance);

                foreach (var point in Points)
                {
                    bool found = false;
                    if (G_PolylineObjects.Count > 0)
                    {
                        foreach (ObjectId idPoly in G_PolylineObjects)
                        {
                            Polyline myPolyline;

                            if (idPoly.ObjectClass.DxfName == "MLINE")
                            {
                                myPolyline = GetAsNewPolyline(idPoly, acTrans);
                            }
                            else
                            {
                                myPolyline = (Teigha.DatabaseServices.Polyline)acTrans.GetObject(idPoly, OpenMode.ForRead);
                            }
                            if (point.Position.IsOnPolyline(myPolyline, myTol))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    // Reported on a match, which is the opposite condition from
                    // Topology_PointMustBeOnPolyline.
                    if (found)
                    {
                        ObjectIdCollection markerIds = point.Position.DrawTopologyErrorMarker(TopologyRules.PointCannotBeOnPolyline, acTrans, CurSpace);
                        TopologyRuleError error = new TopologyRuleError();
                        foreach (ObjectId id in markerIds)
                        {
                            error.ErrorMarker.Add(id);
                        }
                        error.BadObjects.Add(point.ObjectId);
                        error_list.Add(error);
                    }
                }
            }
            return error_list;
        }

        /// <summary>
        /// Vrati seznam chyb pro pravidlo S25_PointMustBeInWorkingArea
        /// </summary>
        /// <param name="M_PointObjects">seznam ObjectId bodu 2d</param>
        /// <param name="G_HatchObjects">seznam ObjectId hatchu borderu 2d</param>
        /// <param name="Tolerance">Tolerance v metrech</param>
        /// <param name="acTrans">Aktulani transakce</param>
        /// <param name="CurSpace">Blok aktualniho prostoru</param>
        /// <returns></returns>
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnHatch(this ObjectIdCollection M_PointObjects,
                                                                           ObjectIdCollection G_HatchObjects,
                                                                           double Tolerance,
                                                                           Transaction acTrans,
                                                                           BlockTableRecord CurSpace)
        {
            // Reports each point that lies inside none of the hatches after each hatch is grown
            // outward by Tolerance. With an empty hatch collection every point is reported, and an
            // empty point collection returns an empty set.
            HashSet<TopologyRuleError> error_list = new HashSet<TopologyRuleError>();
            TG.Point2dCollection p2dc = new TG.Point2dCollection();

            if (M_PointObjects.Count > 0)
            {
                List<TopologyPoint2d> points = new List<TopologyPoint2d>();
                foreach (ObjectId id in M_PointObjects)
                {
                    points.Add(new TopologyPoint2d(id, acTrans));
                }
                HashSet<TopologyPoint2d> bpoints = new HashSet<TopologyPoint2d>();//body mimo hatch

                //vyhodit body, ktere lezi v hatchi
                if (G_HatchObjects.Count > 0)
                {
                    foreach (ObjectId m_id in G_HatchObjects)
                    {
                        Hatch hatch = (Hatch)acTrans.GetObject(m_id, OpenMode.ForRead);
                        // Hatch boundaries become integer paths scaled by 100000, which is the
                        // scale the offset distance below must match.
                        var ClippPaths = hatch.ToClippPaths(100000);

                        // Miter limit 2.0 and arc tolerance 0.25, in scaled units, with round
                        // joins on closed polygons, so the grown outline follows the hatch with
                        // rounded corners.
                        ClipperOffset co = new ClipperOffset(2.0, 0.25);
                        co.AddPaths(ClippPaths, JoinType.jtRound, EndType.etClosedPolygon);
                        PolyTree poly_tree = new PolyTree();
                        // Offset distance in scaled units; Tolerance 0.02 gives 2000 units, which
                        // is 0.02 drawing units outward. A negative tolerance would shrink the
                        // hatch instead.
                        co.Execute(ref poly_tree, (Tolerance * 100000));

                        // Iterates backwards so RemoveAt does not shift the indices of points not
                        // yet tested; a removed point is not tested against the later hatches.
                        for (int i = points.Count - 1; i >= 0; i--)
                        {
                            Point2d pnt = points[i].Position;
                            // IsInClipperPolyTree decides containment against the grown tree; a
                            // point inside any hatch is removed and therefore never reported.
                            bool isIn = pnt.IsInClipperPolyTree(poly_tree);
                            if (isIn)
                            {
                                points.RemoveAt(i);
                            }
                        }
                    }
                }

                //body s chybou
                foreach (TopologyPoint2d point in points)
                {
                    Point2d pnt = point.Position;
                    ObjectIdCollection markerIds = pnt.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnHatch, acTrans, CurSpace);
                    TopologyRuleError error = new TopologyRuleError();
                    foreach (ObjectId markerid in markerIds)
                    {
                        error.ErrorMarker.Add(markerid);
                    }
                    error.BadObjects.Add(point.ObjectId);
                    error_list.Add(error);
                }
            }
            return error_list;
        }
    }
}
