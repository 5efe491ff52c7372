/*
 * Checks point objects against topology rules and draws a marker on a rule-specific layer for each
 * violation. Each Topology_ method reads the points through the caller's transaction into
 * TopologyPoint2d values and compares them with other points, polylines or hatches within a
 * distance tolerance. For every failing point it calls a DrawTopologyErrorMarker overload, which
 * ensures the rule's layer exists and appends a marker entity to the given space. It then packs
 * the marker ids and the offending object id into a TopologyRuleError. Clipper geometry uses
 * integer coordinates scaled by 100000, so tolerances are multiplied by that factor before any
 * Clipper call.
 */
using System;
using System.Collections.Generic;
using ClipperLib;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Colors;
using Entity = ZwSoft.ZwCAD.DatabaseServices.Entity;
using DBObject = ZwSoft.ZwCAD.DatabaseServices.DBObject;

using Vector3d = ZwSoft.ZwCAD.Geometry.Vector3d;

using ZwSoft.ZwCAD.Geometry;
using Tolerance = ZwSoft.ZwCAD.Geometry.Tolerance;

namespace SkaiTopas
{
    /// <summary>
    /// Extensions for database operations that rely
    /// on also referencing ZwSoft.ZwCAD.Runtime.
    /// </summary>

    public static partial class MyExtensions
    {
        #region Drawing markers

        /// <summary>
        /// Draws a circle marker centred on the point with normal +Z and radius 0.25 × the
        /// drawing's Ltscale; with Ltscale 2 the radius is 0.5. It returns a collection holding
        /// that one id, the same shape every overload returns, so callers can copy the ids into
        /// ErrorMarker the same way.
        /// </summary>
        public static ObjectIdCollection DrawTopologyErrorMarker(this Point3d pnt3d, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection MarkerIds = new ObjectIdCollection();

            Database CurDB = CurSpace.Database;

            // The layer name and color for the marker are looked up per rule, so each rule's
            // markers land on their own layer.
            string LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            // The layer is created or updated before any entity is assigned to it, so the Layer
            // assignment below names a layer that is already in the database.
            SetTopologyLayer(CurDB, acTrans, LayerName, LayerColor);

            Circle acCirc = new Circle(pnt3d, new Vector3d(0, 0, 1), 0.25 * CurDB.Ltscale);
            acCirc.Layer = LayerName;
            acCirc.LineWeight = LineWeight.ByLayer;
            // Color index 256 means ByLayer, so the marker shows the color that SetTopologyLayer
            // gave the rule's layer.
            acCirc.ColorIndex = 256;
            // The entity is appended to the space and registered with the transaction, which gives
            // it the ObjectId that is returned; the transaction must be committed by the caller
            // for the marker to persist.
            CurSpace.AppendEntity(acCirc);
            acTrans.AddNewlyCreatedDBObject(acCirc, true);
            acCirc.Linetype = "ByLayer";
            MarkerIds.Add(acCirc.ObjectId);

            return MarkerIds;
        }

        public static ObjectIdCollection DrawTopologyErrorMarker(this Point2d pnt2d, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection MarkerIds = new ObjectIdCollection();

            Database CurDB = CurSpace.Database;

            string LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            SetTopologyLayer(CurDB, acTrans, LayerName, LayerColor);

            // The 2D point is lifted to Z = 0 and then handled exactly like the Point3d overload.
            Circle acCirc = new Circle(ToPoint3d(pnt2d, 0), new Vector3d(0, 0, 1), 0.25 * CurDB.Ltscale);
            acCirc.Layer = LayerName;
            acCirc.LineWeight = LineWeight.ByLayer;
            acCirc.ColorIndex = 256;
            CurSpace.AppendEntity(acCirc);
            acTrans.AddNewlyCreatedDBObject(acCirc, true);
            acCirc.Linetype = "ByLayer";
            MarkerIds.Add(acCirc.ObjectId);

            return MarkerIds;
        }


        public static ObjectIdCollection DrawTopologyErrorMarker(this LineSegment2d ls2d, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection MarkerIds = new ObjectIdCollection();

            Database CurDB = CurSpace.Database;

            string LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            SetTopologyLayer(CurDB, acTrans, LayerName, LayerColor);

            // GetDBLine turns the segment into a Line entity that covers the segment itself as the
            // marker.
            Line acLine = GetDBLine(ls2d);
            acLine.Layer = LayerName;
            acLine.LineWeight = LineWeight.ByLayer;
            acLine.ColorIndex = 256;
            CurSpace.AppendEntity(acLine);
            acTrans.AddNewlyCreatedDBObject(acLine, true);
            acLine.Linetype = "ByLayer";
            MarkerIds.Add(acLine.ObjectId);

            return MarkerIds;
        }

        /// <summary>
        /// Builds one solid hatch marker whose loops are every closed Clipper path in every group
        /// of the nested list. The paths are in scaled integer coordinates, which ToHatchLoop
        /// converts back.
        /// </summary>
        public static ObjectIdCollection DrawTopologyErrorMarker(this List<List<List<IntPoint>>> ClosedClippPaths, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection MarkerIds = new ObjectIdCollection();

            Database CurDB = CurSpace.Database;

            string LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            SetTopologyLayer(CurDB, acTrans, LayerName, LayerColor);

            // The hatch is added to the space before its loops are appended; its pattern,
            // transparency and layer are fixed here for all loops alike.
            Hatch acHatch = new Hatch();
            acHatch.Layer = LayerName;
            acHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            acHatch.Transparency = new Transparency(76);
            acHatch.LineWeight = LineWeight.ByLayer;
            acHatch.ColorIndex = 256;
            CurSpace.AppendEntity(acHatch);
            acTrans.AddNewlyCreatedDBObject(acHatch, true);
            acHatch.Linetype = "ByLayer";
            acHatch.Associative = false;
            acHatch.HatchStyle = HatchStyle.Normal;

            // All groups are flattened into the same hatch, so a list with three groups of two
            // paths gives one hatch with six loops.
            for (int i = 0; i <= ClosedClippPaths.Count - 1; i++)
            {
                for (int j = 0; j <= ClosedClippPaths[i].Count - 1; j++)
                {
                    HatchLoop acHatchLoop = ToHatchLoop(ClosedClippPaths[i][j]);
                    acHatch.AppendLoop(acHatchLoop);
                }
            }

            // Evaluation is skipped when no loop was added, but the empty hatch entity is still in
            // the space and its id is still returned.
            if (acHatch.NumberOfLoops > 0) { acHatch.EvaluateHatch(true); }

            MarkerIds.Add(acHatch.ObjectId);

            return MarkerIds;
        }

        /// <summary>
        /// Same solid hatch marker as above, but with the single given loop, which is evaluated
        /// unconditionally.
        /// </summary>
        public static ObjectIdCollection DrawTopologyErrorMarker(this HatchLoop HatchLoop, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection MarkerIds = new ObjectIdCollection();

            Database CurDB = CurSpace.Database;

            string LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            SetTopologyLayer(CurDB, acTrans, LayerName, LayerColor);

            Hatch acHatch = new Hatch();
            acHatch.Layer = LayerName;
            acHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            acHatch.Transparency = new Transparency(76);
            acHatch.LineWeight = LineWeight.ByLayer;
            acHatch.ColorIndex = 256;
            CurSpace.AppendEntity(acHatch);
            acTrans.AddNewlyCreatedDBObject(acHatch, true);
            acHatch.Linetype = "ByLayer";
            acHatch.Associative = false;
            acHatch.HatchStyle = HatchStyle.Normal;

            acHatch.AppendLoop(HatchLoop);
            acHatch.EvaluateHatch(true);

            MarkerIds.Add(acHatch.ObjectId);

            return MarkerIds;
        }

        /// <summary>
        /// Chooses the marker form by rule: a converted hatch for the two hatch rules, one polyline
        /// per contour for the polyline rule, and rebuilt hatches for the filled-area rule. Any
        /// other rule draws nothing and returns an empty collection.
        /// </summary>
        public static ObjectIdCollection DrawTopologyErrorMarker(this PolyTree PolyTree, TopologyRules TopologyRule, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection MarkerIds = new ObjectIdCollection();

            Database CurDB = CurSpace.Database;

            string LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            short LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            if (TopologyRule == TopologyRules.HatchMustBeInWorkingSpace || TopologyRule == TopologyRules.HatchesMustNoOverlap)
            {
                // ToDBHatch is given the transaction, the space and the tolerance, and the id is
                // read straight from its result. When it returns null, no layer is set up and
                // nothing is returned.
                Hatch Hatch = PolyTree.ToDBHatch(acTrans, CurSpace, Tolerance);

                if (Hatch != (Hatch)null)
                {
                    SetTopologyLayer(CurDB, acTrans, LayerName, LayerColor);

                    Hatch.Layer = LayerName;
                    Hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                    Hatch.Transparency = new Transparency(Convert.ToByte(255));
                    Hatch.LineWeight = LineWeight.ByLayer;
                    Hatch.ColorIndex = 256;
                    Hatch.Linetype = "Continuous";
                    Hatch.Associative = false;
                    Hatch.HatchStyle = HatchStyle.Normal;

                    MarkerIds.Add(Hatch.ObjectId);
                }
            }
            else if (TopologyRule == TopologyRules.PolylineMustBeInWorkingSpace)
            {
                SetTopologyLayer(CurDB, acTrans, LayerName, LayerColor);

                // GetFirst/GetNext walks every node of the Clipper tree in depth-first order, so
                // outer contours and holes at all depths each become their own polyline.
                for (PolyNode MyPolyNode = PolyTree.GetFirst(); MyPolyNode != null; MyPolyNode = MyPolyNode.GetNext())
                {
                    List<IntPoint> PolyNodeContour = MyPolyNode.Contour;

                    Polyline DBClosedClippPath = ToPolyline(PolyNodeContour);
                    // Open Clipper paths stay open polylines; only closed contours are flagged
                    // Closed.
                    if (!MyPolyNode.IsOpen) { DBClosedClippPath.Closed = true; }

                    DBClosedClippPath.Layer = LayerName;
                    DBClosedClippPath.LineWeight = LineWeight.ByLayer;
                    DBClosedClippPath.ColorIndex = 256;
                    CurSpace.AppendEntity(DBClosedClippPath);
                    acTrans.AddNewlyCreatedDBObject(DBClosedClippPath, true);
                    DBClosedClippPath.Linetype = "Continuous";
                    MarkerIds.Add(DBClosedClippPath.ObjectId);
                }
            }
            else if (TopologyRule == TopologyRules.WorkingAreaMustBeFilled)
            {
                // The tolerance is scaled by 100000 to Clipper units and 1.41 units are added.
                // With Tolerance 0.001 this gives 100 + 1.41 = 101.41.
                double NewTolerance = 100000 * Tolerance + 1.41;

                foreach (PolyNode MyPolyNode in PolyTree.Childs)
                {
                    List<IntPoint> MyPath = MyPolyNode.Contour;

                    // CleanPolygon removes vertices that lie closer than this distance to their
                    // neighbours or nearly on a line with them. A contour left with fewer than
                    // three points has collapsed, so it gets no hatch.
                    MyPath = Clipper.CleanPolygon(MyPath, NewTolerance);

                    if (MyPath.Count > 2)
                    {
                        // The layer is only ensured once at least one contour survives cleaning,
                        // so an all-sliver tree leaves the drawing untouched.
                        SetTopologyLayer(CurDB, acTrans, LayerName, LayerColor);

                        Hatch acHatch = new Hatch();
                        acHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                        acHatch.Layer = LayerName;
                        acHatch.Transparency = new Transparency(255);
                        acHatch.LineWeight = LineWeight.ByLayer;
                        acHatch.ColorIndex = 256;
                        CurSpace.AppendEntity(acHatch);
                        acTrans.AddNewlyCreatedDBObject(acHatch, true);
                        acHatch.Linetype = "ByLayer";
                        acHatch.Associative = false;
                        acHatch.HatchStyle = HatchStyle.Normal;

                        // A temporary closed polyline carries the cleaned contour, with
                        // coordinates divided back by 100000 and zero bulge and width. It is
                        // appended to the database because AppendLoop takes boundary entity ids.
                        Polyline acPoly = new Polyline();

                        for (int i = 0; i <= MyPath.Count - 1; i++)
                        {
                            acPoly.AddVertexAt(i, ToPoint2d(MyPath[i], 100000), 0, 0, 0);
                        }
                        acPoly.Closed = true;
                        CurSpace.AppendEntity(acPoly);
                        acTrans.AddNewlyCreatedDBObject(acPoly, true);

                        // A top-level hole contributes an Outermost loop; a top-level outer
                        // contour contributes an External loop.
                        if (MyPolyNode.IsHole)
                        {
                            ObjectIdCollection acOCol = new ObjectIdCollection();
                            acOCol.Add(acPoly.ObjectId);
                            acHatch.AppendLoop(HatchLoopTypes.Outermost, acOCol);
                        }
                        else
                        {
                            ObjectIdCollection acOCol = new ObjectIdCollection();
                            acOCol.Add(acPoly.ObjectId);
                            acHatch.AppendLoop(HatchLoopTypes.External, acOCol);
                        }
                        // The helper polyline is erased once its boundary has been appended, so
                        // only the hatch remains as the marker.
                        acPoly.Erase();

                        // Only the direct children of each top-level node are added as inner loops
                        // of the same hatch, cleaned and filtered by the same three-point rule.
                        foreach (PolyNode ChildPolyNode in MyPolyNode.Childs)
                        {
                            MyPath = ChildPolyNode.Contour;
                            MyPath = Clipper.CleanPolygon(MyPath, NewTolerance);

                            if (MyPath.Count > 2)
                            {
                                Polyline acInnerPoly = new Polyline();

                                for (int i = 0; i <= MyPath.Count - 1; i++)
                                {
                                    acInnerPoly.AddVertexAt(i, ToPoint2d(MyPath[i], 100000), 0, 0, 0);
                                }
                                acInnerPoly.Closed = true;
                                CurSpace.AppendEntity(acInnerPoly);
                                acTrans.AddNewlyCreatedDBObject(acInnerPoly, true);

                                // A child hole becomes an Outermost loop; any other child becomes
                                // a Default loop.
                                if (ChildPolyNode.IsHole)
                                {
                                    ObjectIdCollection acOCol = new ObjectIdCollection();
                                    acOCol.Add(acInnerPoly.ObjectId);
                                    acHatch.AppendLoop(HatchLoopTypes.Outermost, acOCol);
                                }
                                else
                                {
                                    ObjectIdCollection acOCol = new ObjectIdCollection();
                                    acOCol.Add(acInnerPoly.ObjectId);
                                    acHatch.AppendLoop(HatchLoopTypes.Default, acOCol);
                                }
                                acInnerPoly.Erase();
                            }
                        }

                        // The hatch is evaluated once, after all its loops are present, giving one
                        // hatch marker per surviving top-level contour.
                        acHatch.EvaluateHatch(true);
                        MarkerIds.Add(acHatch.ObjectId);
                    }
                }
            }

            return MarkerIds;
        }

        #endregion

        #region Toplogies

        /// <summary>
        /// Flags every M point that has no G point within Tolerance. The result is empty when M is
        /// empty, and every M point is flagged when G is empty.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnPoint(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PointObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {
                // Hash sets collapse input points that TopologyPoint2d's equality treats as the
                // same before any comparison.
                var MPointObjectsHashSet = new HashSet<TopologyPoint2d>();
                var GPointObjectsHashSet = new HashSet<TopologyPoint2d>();
                foreach (ObjectId ObjID in M_PointObjects)
                {
                    MPointObjectsHashSet.Add(new TopologyPoint2d(ObjID, acTrans));
                }
                foreach (ObjectId ObjID in G_PointObjects)
                {
                    GPointObjectsHashSet.Add(new TopologyPoint2d(ObjID, acTrans));
                }

                // This is a brute-force check of every M point against G points that stops at the
                // first match, so it costs up to M × G distance tests.
                foreach (TopologyPoint2d MTopoPnt2D in MPointObjectsHashSet)
                {
                    bool ItIsOnPointG = false;
                    Point2d Pnt2DM = MTopoPnt2D.Position;
                    foreach (TopologyPoint2d GTopoPnt2D in GPointObjectsHashSet)
                    {
                        Point2d Pnt2DG = GTopoPnt2D.Position;
                        // The comparison is inclusive: with Tolerance 0.05, two points exactly
                        // 0.05 apart count as on each other.
                        if ((Pnt2DM.GetDistanceTo(Pnt2DG)) <= (Tolerance))
                        {
                            ItIsOnPointG = true;
                            break;
                        }
                    }
                    if (!ItIsOnPointG)
                    {
                        // Each failing point yields one error holding its circle marker ids and
                        // the failing point's own id as the bad object.
                        ObjectIdCollection MarkerIds = Pnt2DM.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnPoint, acTrans, CurSpace);
                        TopologyRuleError TopologyError = new TopologyRuleError();
                        foreach (ObjectId ObjID in MarkerIds)
                        {
                            TopologyError.ErrorMarker.Add(ObjID);
                        }
                        TopologyError.BadObjects.Add(MTopoPnt2D.ObjectId);
                        MyErrors.Add(TopologyError);
                    }
                }
            }

            return MyErrors;
        }

        /// <summary>
        /// Flags points that lie within Tolerance of another point in the same collection.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeSingle(this ObjectIdCollection M_PointObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();

            List<TopologyPoint2d> TopologyPoints = new List<TopologyPoint2d>();
            // With fewer than two points there is nothing to compare, so the result is empty.
            if (M_PointObjects.Count > 1)
            {
                foreach (ObjectId ObjID in M_PointObjects)
                {
                    TopologyPoints.Add(new TopologyPoint2d(ObjID, acTrans));
                }
                // With j starting at i + 1, each unordered pair is tested exactly once.
                for (int i = 0; i <= TopologyPoints.Count - 2; i++)
                {
                    TopologyPoint2d TopoPnt2D_1 = TopologyPoints[i];
                    for (int j = i + 1; j <= TopologyPoints.Count - 1; j++)
                    {
                        TopologyPoint2d TopoPnt2D_2 = TopologyPoints[j];
                        if ((TopoPnt2D_1.Position.GetDistanceTo(TopoPnt2D_2.Position)) <= (Tolerance))
                        {
                            // Only the first point of a close pair is marked and recorded. Three
                            // coincident points A, B and C give pairs AB, AC and BC, which produce
                            // errors for A, A and B; C never appears as a bad object.
                            ObjectIdCollection MarkerIds = TopoPnt2D_1.Position.DrawTopologyErrorMarker(TopologyRules.PointMustBeSingle, acTrans, CurSpace);
                            TopologyRuleError TopologyError = new TopologyRuleError();
                            foreach (ObjectId ObjID_Out in MarkerIds)
                            {
                                TopologyError.ErrorMarker.Add(ObjID_Out);
                            }
                            TopologyError.BadObjects.Add(TopoPnt2D_1.ObjectId);
                            MyErrors.Add(TopologyError);
                        }
                    }
                }
            }

            return MyErrors;
        }

        /// <summary>
        /// Flags each M point that lies on none of the G polylines within Tolerance; with no G
        /// objects every point is flagged.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {
                var MPointObjectsHashSet = new HashSet<TopologyPoint2d>();
                foreach (ObjectId ObjID in M_PointObjects)
                {
                    MPointObjectsHashSet.Add(new TopologyPoint2d(ObjID, acTrans));
                }

                // The same value serves as both the point and the vector tolerance passed to
                // IsOnPolyline.
                Tolerance MyTol = new Tolerance(Tolerance, Tolerance);

                foreach (TopologyPoint2d MTopoPnt2D in MPointObjectsHashSet)
                {
                    bool ItIsOnPolyline = false;
                    if (G_PolylineObjects.Count > 0)
                    {
                        foreach (ObjectId GPolylineObjectId in G_PolylineObjects)
                        {
                            Polyline CurPoly;

                            // MLINE entities are converted to a new Polyline through
                            // GetAsNewPolyline. Every other id is cast directly, so G may only
                            // hold Polyline or MLINE entities or the cast throws.
                            if (GPolylineObjectId.ObjectClass.DxfName == "MLINE")
                            {
                                CurPoly = GPolylineObjectId.GetAsNewPolyline(acTrans);
                            }
                            else
                            {
                                CurPoly = (Polyline)acTrans.GetObject(GPolylineObjectId, OpenMode.ForRead);
                            }

                            // The search stops at the first polyline the point lies on.
                            if (MTopoPnt2D.Position.IsOnPolyline(CurPoly, MyTol))
                            {
                                ItIsOnPolyline = true;
                                break;
                            }
                        }
                    }
                    if (!ItIsOnPolyline)
                    {
                        ObjectIdCollection MarkerIds = MTopoPnt2D.Position.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnPolyline, acTrans, CurSpace);
                        TopologyRuleError TopologyError = new TopologyRuleError();
                        foreach (ObjectId ObjID in MarkerIds)
                        {
                            TopologyError.ErrorMarker.Add(ObjID);
                        }
                        TopologyError.BadObjects.Add(MTopoPnt2D.ObjectId);
                        MyErrors.Add(TopologyError);
                    }
                }
            }

            return MyErrors;
        }

        /// <summary>
        /// The inverse of Topology_PointMustBeOnPolyline: a point is flagged when it lies on any G
        /// polyline within Tolerance, so an empty G collection yields no errors.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointCannotBeOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {
                HashSet<TopologyPoint2d> MPointObjectsHashSet = new HashSet<TopologyPoint2d>();
                foreach (ObjectId ObjID in M_PointObjects)
                {
                    MPointObjectsHashSet.Add(new TopologyPoint2d(ObjID, acTrans));
                }

                Tolerance MyTol = new Tolerance(Tolerance, Tolerance);

                foreach (TopologyPoint2d MTopoPnt2D in MPointObjectsHashSet)
                {
                    bool ItIsOnPolyline = false;
                    if (G_PolylineObjects.Count > 0)
                    {
                        foreach (ObjectId GPolylineObjectId in G_PolylineObjects)
                        {
                            Polyline CurPoly;

                            // MLINE entities are converted through GetAsNewPolyline the same way,
                            // and any other id must be a Polyline for the cast to succeed.
                            if (GPolylineObjectId.ObjectClass.DxfName == "MLINE")
                            {
                                CurPoly = GPolylineObjectId.GetAsNewPolyline(acTrans);
                            }
                            else
                            {
                                CurPoly = (Polyline)acTrans.GetObject(GPolylineObjectId, OpenMode.ForRead);
                            }

                            if (MTopoPnt2D.Position.IsOnPolyline(CurPoly, MyTol))
                            {
                                ItIsOnPolyline = true;
                                break;
                            }
                        }
                    }
                    // The error is recorded when a match was found, not when it is missing.
                    if (ItIsOnPolyline)
                    {
                        ObjectIdCollection MarkerIds = MTopoPnt2D.Position.DrawTopologyErrorMarker(TopologyRules.PointCannotBeOnPolyline, acTrans, CurSpace);
                        TopologyRuleError TopologyError = new TopologyRuleError();
                        foreach (ObjectId ObjID in MarkerIds)
                        {
                            TopologyError.ErrorMarker.Add(ObjID);
                        }
                        TopologyError.BadObjects.Add(MTopoPnt2D.ObjectId);
                        MyErrors.Add(TopologyError);
                    }
                }
            }

            return MyErrors;
        }

        /// <summary>
        /// Flags M points that fall inside no G hatch, where each hatch is first grown outward by
        /// Tolerance. Points found inside a hatch are dropped from the candidate list, and whatever
        /// is left at the end is reported.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnHatch(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();

            Point2dCollection Point2dCol = new Point2dCollection();

            if (M_PointObjects.Count > 0)
            {
                // A list rather than a hash set is used because matched points are removed by
                // index.
                List<TopologyPoint2d> TopologyPoints = new List<TopologyPoint2d>();
                foreach (ObjectId ObjID in M_PointObjects)
                {
                    TopologyPoints.Add(new TopologyPoint2d(ObjID, acTrans));
                }

                var GHatchObjectsPaths = new HashSet<TopologyPoint2d>();

                if (G_HatchObjects.Count > 0)
                {
                    foreach (ObjectId HatchObjID in G_HatchObjects)
                    {
                        Hatch acHatch = (Hatch)acTrans.GetObject(HatchObjID, OpenMode.ForRead);
                        // Hatch boundaries are converted to Clipper paths scaled by 100000,
                        // matching the scaling applied to Tolerance below.
                        List<List<IntPoint>> ClippPaths = acHatch.ToClippPaths(100000);

                        // The offsetter uses miter limit 2 and arc tolerance 0.25 Clipper units.
                        // With round joins on closed polygons, each boundary is grown by Tolerance
                        // × 100000; a Tolerance of 0.01 grows it by 1000 units.
                        ClipperOffset offset = new ClipperOffset(2, 0.25);
                        offset.AddPaths(ClippPaths, JoinType.jtRound, EndType.etClosedPolygon);
                        PolyTree PPaths = new PolyTree();
                        // The result goes into a PolyTree so that hole nesting is kept for the
                        // point test in IsInClipperPolyTree.
                        offset.Execute(ref PPaths, Tolerance * 100000);

                        // Iterating backwards keeps RemoveAt from shifting indices that are still
                        // to be visited. Points already matched by an earlier hatch are not tested
                        // against later hatches.
                        for (int j = TopologyPoints.Count - 1; j >= 0; j--)
                        {
                            Point2d Pnt2D = TopologyPoints[j].Position;
                            bool InClippPolys = IsInClipperPolyTree(Pnt2D, PPaths);
                            if (InClippPolys)
                            {
                                TopologyPoints.RemoveAt(j);
                            }

                        }
                    }
                }

                // Every point left matched no hatch; with no G hatches at all, each input point is
                // flagged.
                foreach (TopologyPoint2d MTopoPnt2D in TopologyPoints)
                {
                    Point2d Pnt2D = MTopoPnt2D.Position;
                    ObjectIdCollection MarkerIds = Pnt2D.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnHatch, acTrans, CurSpace);
                    TopologyRuleError TopologyError = new TopologyRuleError();
                    foreach (ObjectId ObjID in MarkerIds)
                    {
                        TopologyError.ErrorMarker.Add(ObjID);
                    }
                    TopologyError.BadObjects.Add(MTopoPnt2D.ObjectId);
                    MyErrors.Add(TopologyError);
                }
            }
            return MyErrors;
        }

        #endregion
    }
}
