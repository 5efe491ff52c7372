/*
 * Checks point topology rules in an AutoCAD drawing and draws error markers where they are broken.
 * Each rule method reads the entities behind the given ObjectIds through the caller's open
 * transaction. It tests distance or containment against the given tolerance and, for each failing
 * object, draws a marker and stores the marker ids and the offending id in a TopologyRuleError.
 * The DrawTopologyErrorMarker overloads turn a line segment, clipper paths, a hatch loop or a
 * clipper PolyTree into entities on the layer that MyConstants.TopolgiesLayers assigns to the
 * rule, after SetTopologyLayer has prepared that layer. Clipper geometry uses integer coordinates
 * scaled by 100000, so tolerances are multiplied by 100000 before they reach Clipper, and every
 * new entity stays only if the caller commits acTrans.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ClipperLib;
using System;
using System.Collections.Generic;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        // ------------------- Topology: Error markers -----------------------------

        // Topology error marker line
        public static ObjectIdCollection DrawTopologyErrorMarker(this LineSegment2d ls2d, TopologyRules TopologyRule,
            Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection oIDs = new ObjectIdCollection();
            Database acCurDB = CurSpace.Database;
            // Get Topology Marker Layer
            String LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            Int16 LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;
            // The rule's layer is set up before the line is given its name, so the Layer
            // assignment below refers to a layer that is already prepared.
            SetTopologyLayer(acCurDB, acTrans, LayerName, LayerColor);
            Line wpLine = GetDBLine(ls2d);
            // DB LINE
            wpLine.Layer = LayerName;
            wpLine.LineWeight = LineWeight.ByLayer;
            // Colour index 256 means ByLayer, so with the ByLayer lineweight and linetype the
            // marker takes its whole look from the rule layer.
            wpLine.ColorIndex = 256;
            // The line is appended to the caller's space and registered with the transaction, so
            // committing acTrans keeps it and aborting drops it.
            CurSpace.AppendEntity(wpLine);
            acTrans.AddNewlyCreatedDBObject(wpLine, true);
            wpLine.Linetype = "ByLayer";
            // Back to main function
            oIDs.Add(wpLine.ObjectId);
            // A one-id collection, matching the other overloads so callers can copy marker ids the
            // same way.
            return oIDs;
        }

        // Topology error marker hatch
        public static ObjectIdCollection DrawTopologyErrorMarker(this List<List<List<IntPoint>>> ClosedClippPaths, TopologyRules TopologyRule,
            Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection oIDs = new ObjectIdCollection();
            Database acCurDB = CurSpace.Database;
            // Get Topology Marker Layer
            String LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            Int16 LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;
            SetTopologyLayer(acCurDB, acTrans, LayerName, LayerColor);
            // Hatch
            Autodesk.AutoCAD.DatabaseServices.Hatch Hatch = new Autodesk.AutoCAD.DatabaseServices.Hatch();
            Hatch.Layer = LayerName;
            Hatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, "SOLID");
            // Alpha 76 out of 255 leaves the solid fill largely see-through, so the geometry under
            // the marker stays visible.
            Hatch.Transparency = new Autodesk.AutoCAD.Colors.Transparency(Convert.ToByte(76));
            Hatch.LineWeight = LineWeight.ByLayer;
            Hatch.ColorIndex = 256;
            CurSpace.AppendEntity(Hatch);
            acTrans.AddNewlyCreatedDBObject(Hatch, true);
            Hatch.Linetype = "ByLayer";
            Hatch.Associative = false;
            Hatch.HatchStyle = HatchStyle.Normal;
            // Each outer list is one group of paths, and every inner path becomes one hatch loop
            // through ToHatchLoop, in the order given.
            for (int i = 0; i <= ClosedClippPaths.Count - 1; i++)
            {
                for (int j = 0; j <= ClosedClippPaths[i].Count - 1; j++)
                {
                    HatchLoop hl = ToHatchLoop(ClosedClippPaths[i][j]);
                    Hatch.AppendLoop(hl);
                }
            }
            // With no paths no loops are added and evaluation is skipped, but the empty hatch is
            // still in CurSpace and its id is still returned.
            if (Hatch.NumberOfLoops > 0)
                Hatch.EvaluateHatch(true);
            oIDs.Add(Hatch.ObjectId);
            return oIDs;
        }

        public static ObjectIdCollection DrawTopologyErrorMarker(this HatchLoop HatchLoop, TopologyRules TopologyRule,
            Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection oIDs = new ObjectIdCollection();
            Database acCurDB = CurSpace.Database;
            // Get Topology Marker Layer
            String LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            Int16 LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;
            SetTopologyLayer(acCurDB, acTrans, LayerName, LayerColor);
            // Hatch
            Autodesk.AutoCAD.DatabaseServices.Hatch Hatch = new Autodesk.AutoCAD.DatabaseServices.Hatch();
            Hatch.Layer = LayerName;
            Hatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, "SOLID");
            Hatch.Transparency = new Autodesk.AutoCAD.Colors.Transparency(Convert.ToByte(76));
            Hatch.LineWeight = LineWeight.ByLayer;
            Hatch.ColorIndex = 256;
            CurSpace.AppendEntity(Hatch);
            acTrans.AddNewlyCreatedDBObject(Hatch, true);
            Hatch.Linetype = "ByLayer";
            Hatch.Associative = false;
            Hatch.HatchStyle = HatchStyle.Normal;
            // Exactly one loop is appended, so EvaluateHatch runs without a loop-count check and
            // relies on the given loop forming a usable boundary.
            Hatch.AppendLoop(HatchLoop);
            Hatch.EvaluateHatch(true);
            oIDs.Add(Hatch.ObjectId);
            return oIDs;
        }

        // Topology error marker clipper path
        public static ObjectIdCollection DrawTopologyErrorMarker(this PolyTree PolyTree, TopologyRules TopologyRule,
            double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection oIDs = new ObjectIdCollection();
            Database acCurDB = CurSpace.Database;
            // Get Topology Marker Layer
            String LayerName = MyConstants.TopolgiesLayers[TopologyRule].Name;
            Int16 LayerColor = MyConstants.TopolgiesLayers[TopologyRule].ColorIndex;

            // Map markers depending on rule type
            if (TopologyRule == TopologyRules.HatchMustBeInWorkingSpace ||
                      TopologyRule == TopologyRules.HatchesMustNoOverlap)
            {
                // Marker is a hatched region
                Hatch MarkerHatch = PolyTree.ToDBHatch(acTrans, CurSpace, Tolerance);
                // ToDBHatch builds one hatch from the whole tree using Tolerance; when it returns
                // null no layer is prepared and the collection comes back empty.
                if (MarkerHatch != null)
                {
                    SetTopologyLayer(acCurDB, acTrans, LayerName, LayerColor);
                    MarkerHatch.Layer = LayerName;
                    MarkerHatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, "SOLID");
                    // Alpha 255 makes this fill fully opaque, unlike the 76 used by the path and
                    // loop overloads.
                    MarkerHatch.Transparency = new Autodesk.AutoCAD.Colors.Transparency(Convert.ToByte(255));
                    MarkerHatch.LineWeight = LineWeight.ByLayer;
                    MarkerHatch.ColorIndex = 256;
                    MarkerHatch.Linetype = "Continuous";
                    MarkerHatch.Associative = false;
                    MarkerHatch.HatchStyle = HatchStyle.Normal;
                    oIDs.Add(MarkerHatch.ObjectId);
                }
            }
            else if (TopologyRule == TopologyRules.PolylineMustBeInWorkingSpace)
            {
                // Marker is a polyline
                SetTopologyLayer(acCurDB, acTrans, LayerName, LayerColor);
                // GetFirst and GetNext walk every node of the tree, outer contours and holes at
                // any depth, and each node becomes its own polyline.
                for (PolyNode pn = PolyTree.GetFirst(); pn != null; pn = pn.GetNext())
                {
                    List<IntPoint> ip = pn.Contour;
                    var Pline = ToPolyline(ip);
                    // Open nodes come from clipping open paths and are left open; closed contours
                    // are closed so the last vertex joins the first.
                    if (!pn.IsOpen)
                    {
                        Pline.Closed = true;
                    }
                    Pline.Layer = LayerName;
                    Pline.LineWeight = LineWeight.ByLayer;
                    Pline.ColorIndex = 256;
                    CurSpace.AppendEntity(Pline);
                    acTrans.AddNewlyCreatedDBObject(Pline, true);
                    Pline.Linetype = "Continuous";
                    oIDs.Add(Pline.ObjectId);
                }
            }
            else if (TopologyRule == TopologyRules.WorkingAreaMustBeFilled)
            {
                // Marker is a hatched region

                double TempScale = 100000 * Tolerance + 1.41;

                // TempScale is the CleanPolygon distance in clipper units, so vertices closer than
                // it are merged; for Tolerance 0.001 it is 100000 * 0.001 + 1.41 = 101.41 units.
                // Only the top-level nodes start a hatch, giving one marker hatch per top-level
                // contour.
                foreach (PolyNode pn in PolyTree.Childs)
                {
                    List<IntPoint> ip = pn.Contour;
                    ip = Clipper.CleanPolygon(ip, TempScale);
                    // A cleaned contour needs at least three vertices to enclose an area; smaller
                    // ones make no hatch, and their child contours are skipped with them.
                    if (ip.Count > 2)
                    {
                        // SetTopologyLayer runs again for each qualifying contour, before the new
                        // hatch is placed on that layer.
                        SetTopologyLayer(acCurDB, acTrans, LayerName, LayerColor);

                        Autodesk.AutoCAD.DatabaseServices.Hatch MarkerHatch = new Autodesk.AutoCAD.DatabaseServices.Hatch();
                        MarkerHatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, "SOLID");
                        MarkerHatch.Layer = LayerName;
                        MarkerHatch.Transparency = new Autodesk.AutoCAD.Colors.Transparency(Convert.ToByte(255));
                        MarkerHatch.LineWeight = LineWeight.ByLayer;
                        MarkerHatch.ColorIndex = 256;
                        CurSpace.AppendEntity(MarkerHatch);
                        acTrans.AddNewlyCreatedDBObject(MarkerHatch, true);
                        MarkerHatch.Linetype = "ByLayer";
                        MarkerHatch.Associative = false;
                        MarkerHatch.HatchStyle = HatchStyle.Normal;

                        // Create polyline path
                        Polyline path = new Polyline();
                        // The integer contour is turned back into drawing coordinates with the
                        // same factor 100000 and becomes a temporary closed polyline.
                        for (int i = 0; i <= ip.Count - 1; i++)
                        {
                            path.AddVertexAt(i, ToPoint2d(ip[i], 100000), 0.0, 0.0, 0.0);
                        }
                        path.Closed = true;

                        // The boundary must be in the database so AppendLoop can read it by
                        // ObjectId.
                        CurSpace.AppendEntity(path);
                        acTrans.AddNewlyCreatedDBObject(path, true);

                        // A top-level node that is a hole becomes an Outermost loop; any other
                        // becomes an External loop.
                        if (pn.IsHole)
                        {
                            ObjectIdCollection oIDColl = new ObjectIdCollection();
                            oIDColl.Add(path.ObjectId);
                            MarkerHatch.AppendLoop(HatchLoopTypes.Outermost, oIDColl);
                        }
                        else
                        {
                            ObjectIdCollection oIDColl = new ObjectIdCollection();
                            oIDColl.Add(path.ObjectId);
                            MarkerHatch.AppendLoop(HatchLoopTypes.External, oIDColl);
                        }
                        // The temporary boundary is erased once its loop is appended; the hatch is
                        // non-associative, so it does not stay tied to the erased polyline.
                        path.Erase();
                        // Only the direct children of the top-level node add loops, and deeper
                        // nodes are not visited; each child is cleaned and needs three vertices,
                        // just like its parent.
                        foreach (PolyNode pnn in pn.Childs)
                        {
                            ip = pnn.Contour;
                            ip = Clipper.CleanPolygon(ip, TempScale);
                            if (ip.Count > 2)
                            {
                                Polyline path2 = new Polyline();
                                for (int i = 0; i <= ip.Count - 1; i++)
                                {
                                    path2.AddVertexAt(i, ToPoint2d(ip[i], 100000), 0.0, 0.0, 0.0);
                                }
                                path2.Closed = true;

                                CurSpace.AppendEntity(path2);
                                acTrans.AddNewlyCreatedDBObject(path2, true);

                                // Child holes become Outermost loops and other children Default
                                // loops, and their temporary polylines are erased in the same way.
                                if (pnn.IsHole)
                                {
                                    ObjectIdCollection oIDColl = new ObjectIdCollection();
                                    oIDColl.Add(path2.ObjectId);
                                    MarkerHatch.AppendLoop(HatchLoopTypes.Outermost, oIDColl);
                                }
                                else
                                {
                                    ObjectIdCollection oIDColl = new ObjectIdCollection();
                                    oIDColl.Add(path2.ObjectId);
                                    MarkerHatch.AppendLoop(HatchLoopTypes.Default, oIDColl);
                                }
                                path2.Erase();
                            }
                        }

                        // The hatch is evaluated once, after the outer loop and all child loops of
                        // this contour are appended.
                        MarkerHatch.EvaluateHatch(true);
                        oIDs.Add(MarkerHatch.ObjectId);
                    }
                }
            }
            // Rules other than the four handled here return an empty collection, and no layer is
            // prepared for them.
            return oIDs;
        }

        //Topology Rules
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnPoint(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PointObjects, Double Tolerance,
            Transaction acTrans, BlockTableRecord CurSpace)
        {
            // Reports every main point that has no point of G_PointObjects within Tolerance; an
            // empty M gives no errors, and an empty G makes every main point an error.
            var Topology_Errors = new HashSet<TopologyRuleError>();

            // Check main Objects
            if (M_PointObjects.Count > 0)
            {
                HashSet<TopologyPoint2d> TopologyMainPoints = new HashSet<TopologyPoint2d>();
                HashSet<TopologyPoint2d> TopologyMatchPoints = new HashSet<TopologyPoint2d>();

                // Main
                foreach (ObjectId oId in M_PointObjects)
                {
                    TopologyMainPoints.Add(new TopologyPoint2d(oId, acTrans));
                }

                // Matched
                foreach (ObjectId oId in G_PointObjects)
                {
                    TopologyMatchPoints.Add(new TopologyPoint2d(oId, acTrans));
                }

                // Now start to evaluate Main Objects and comapre to Matched...
                foreach (TopologyPoint2d TopologyMainPoint in TopologyMainPoints)
                {
                    Boolean IsOnMachtedGeometry = false;
                    Point2d MainPointPos = TopologyMainPoint.Position;
                    // Each main point scans the matched points linearly and stops at the first
                    // hit, so the cost grows with main count times matched count.
                    foreach (TopologyPoint2d TopologyMatchPoint in TopologyMatchPoints)
                    {
                        Point2d MatchPointPos = TopologyMatchPoint.Position;
                        // The comparison is inclusive, so with Tolerance 0.01 two points exactly
                        // 0.01 apart count as matched.
                        if (MainPointPos.GetDistanceTo(MatchPointPos) <= Tolerance)
                        {
                            IsOnMachtedGeometry = true;
                            break;
                        }
                    }
                    if (IsOnMachtedGeometry == false)
                    {
                        // Set topology error marker at position of Point
                        ObjectIdCollection Marker_OIDs = MainPointPos.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnPoint,
                            acTrans, CurSpace);
                        // One error per unmatched point, holding the marker ids and the point's
                        // own ObjectId as the bad object.
                        TopologyRuleError RuleError = new TopologyRuleError();
                        foreach (ObjectId item in Marker_OIDs)
                            RuleError.ErrorMarker.Add(item);
                        RuleError.BadObjects.Add(TopologyMainPoint.ObjectId);
                        Topology_Errors.Add(RuleError);
                    }
                }
            }
            return Topology_Errors;
        }

        public static HashSet<TopologyRuleError> Topology_PointMustBeSingle(this ObjectIdCollection M_PointObjects, Double Tolerance,
            Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Topology_Errors = new HashSet<TopologyRuleError>();
            List<TopologyPoint2d> TopologVertices = new List<TopologyPoint2d>();
            // With fewer than two points there is no pair to compare, so the result is empty.
            if (M_PointObjects.Count > 1)
            {
                foreach (ObjectId oId in M_PointObjects)
                {
                    TopologVertices.Add(new TopologyPoint2d(oId, acTrans));
                }
                // Each unordered pair is checked once because j starts at i + 1, and the error
                // goes on the earlier point only. For three coincident points A, B and C, the
                // pairs A-B, A-C and B-C create two errors with markers at A, one at B and none at
                // C.
                for (int i = 0; i <= TopologVertices.Count - 2; i++)
                {
                    TopologyPoint2d MainPoint = TopologVertices[i];
                    for (int j = i + 1; j <= TopologVertices.Count - 1; j++)
                    {
                        TopologyPoint2d MachPoint = TopologVertices[j];
                        if (MainPoint.Position.GetDistanceTo(MachPoint.Position) <= Tolerance)
                        {
                            // Set topology error marker at position of Point
                            ObjectIdCollection Marker_OIDs = MainPoint.Position.DrawTopologyErrorMarker(TopologyRules.PointMustBeSingle,
                                acTrans, CurSpace);
                            TopologyRuleError RuleError = new TopologyRuleError();
                            foreach (ObjectId item in Marker_OIDs)
                                RuleError.ErrorMarker.Add(item);
                            RuleError.BadObjects.Add(MainPoint.ObjectId);
                            Topology_Errors.Add(RuleError);
                        }
                    }
                }
            }

            return Topology_Errors;
        }

        public static HashSet<TopologyRuleError> Topology_PointMustBeOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects, Double Tolerance,
            Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Topology_Errors = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {

                HashSet<TopologyPoint2d> TopologyPoints = new HashSet<TopologyPoint2d>();

                // Points
                foreach (ObjectId oId in M_PointObjects)
                {
                    TopologyPoints.Add(new TopologyPoint2d(oId, acTrans));
                }

                // The same value serves as both point and vector tolerance for IsOnPolyline.
                Autodesk.AutoCAD.Geometry.Tolerance GeometricTolerance = new Autodesk.AutoCAD.Geometry.Tolerance(Tolerance, Tolerance);

                foreach (TopologyPoint2d TopologyPoint in TopologyPoints)
                {
                    Boolean IsOnGeometry = false;
                    if (G_PolylineObjects.Count > 0)
                    {
                        // Polylines are read again, or converted again, for each point; nothing is
                        // cached between points.
                        foreach (ObjectId oId in G_PolylineObjects)
                        {
                            Polyline PolylineToCheck;
                            // MLINE entities are converted to a polyline for the test; every other
                            // id is cast to Polyline, so it must refer to one or the cast throws.
                            if (oId.ObjectClass.DxfName == "MLINE")
                            {
                                PolylineToCheck = oId.GetAsNewPolyline(acTrans);
                            }
                            else
                            {
                                PolylineToCheck = (Polyline)acTrans.GetObject(oId, OpenMode.ForRead);
                            }

                            if (TopologyPoint.Position.IsOnPolyline(PolylineToCheck, GeometricTolerance))
                            {
                                IsOnGeometry = true;
                                break;
                            }
                        }
                    }
                    // A point on no polyline is an error, and so is every point when
                    // G_PolylineObjects is empty; its marker uses the
                    // PointMustHaveMatchingGeometry layer.
                    if (IsOnGeometry == false)
                    {
                        // Set topology error marker at position of Point
                        ObjectIdCollection Marker_OIDs = TopologyPoint.Position.DrawTopologyErrorMarker(TopologyRules.PointMustHaveMatchingGeometry,
                            acTrans, CurSpace);
                        TopologyRuleError RuleError = new TopologyRuleError();
                        foreach (ObjectId item in Marker_OIDs)
                            RuleError.ErrorMarker.Add(item);
                        RuleError.BadObjects.Add(TopologyPoint.ObjectId);
                        Topology_Errors.Add(RuleError);
                    }
                }
            }
            return Topology_Errors;
        }

        public static HashSet<TopologyRuleError> Topology_PointCannotBeOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects, Double Tolerance,
            Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Topology_Errors = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {

                HashSet<TopologyPoint2d> TopologyPoints = new HashSet<TopologyPoint2d>();

                // Points
                foreach (ObjectId oId in M_PointObjects)
                {
                    TopologyPoints.Add(new TopologyPoint2d(oId, acTrans));
                }

                Autodesk.AutoCAD.Geometry.Tolerance GeometricTolerance = new Autodesk.AutoCAD.Geometry.Tolerance(Tolerance, Tolerance);

                foreach (TopologyPoint2d TopologyPoint in TopologyPoints)
                {
                    // This is the inverse of the must-be-on rule: the first polyline that contains
                    // the point makes it an error, and with no polylines nothing is reported.
                    Boolean IsOnMachtedGeometry = false;
                    if (G_PolylineObjects.Count > 0)
                    {
                        foreach (ObjectId oId in G_PolylineObjects)
                        {
                            Polyline PolylineToCheck;
                            // The MLINE conversion and Polyline cast work as in
                            // Topology_PointMustBeOnPolyline, so every non-MLINE id must be a
                            // Polyline.
                            if (oId.ObjectClass.DxfName == "MLINE")
                            {
                                PolylineToCheck = oId.GetAsNewPolyline(acTrans);
                            }
                            else
                            {
                                PolylineToCheck = (Polyline)acTrans.GetObject(oId, OpenMode.ForRead);
                            }

                            if (TopologyPoint.Position.IsOnPolyline(PolylineToCheck, GeometricTolerance))
                            {
                                IsOnMachtedGeometry = true;
                                break;
                            }
                        }
                    }
                    if (IsOnMachtedGeometry == true)
                    {
                        // Set topology error marker at position of Point
                        ObjectIdCollection Marker_OIDs = TopologyPoint.Position.DrawTopologyErrorMarker(TopologyRules.PointCannotBeOnPolyline,
                            acTrans, CurSpace);
                        TopologyRuleError RuleError = new TopologyRuleError();
                        foreach (ObjectId item in Marker_OIDs)
                            RuleError.ErrorMarker.Add(item);
                        RuleError.BadObjects.Add(TopologyPoint.ObjectId);
                        Topology_Errors.Add(RuleError);
                    }
                }
            }
            return Topology_Errors;
        }

        public static HashSet<TopologyRuleError> Topology_PointMustBeOnHatch(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_HatchObjects, double Tolerance,
            Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Topology_Errors = new HashSet<TopologyRuleError>();
            Point2dCollection ErrorPoints = new Point2dCollection();
            // Points inside any tolerance-grown hatch are removed from the list, and whatever
            // remains is reported.
            if (M_PointObjects.Count > 0)
            {
                // Convert main objects to topology points, and sorts out points placed on matched geometry
                List<TopologyPoint2d> TopologyMainPoints = new List<TopologyPoint2d>();
                foreach (ObjectId oId in M_PointObjects)
                {
                    TopologyMainPoints.Add(new TopologyPoint2d(oId, acTrans));
                }
                HashSet<TopologyPoint2d> TopologyMainPoints_Clean = new HashSet<TopologyPoint2d>();

                // Convert matching hatch entities to Clipperpaths
                if (G_HatchObjects.Count > 0)
                {
                    foreach (ObjectId oId in G_HatchObjects)
                    {
                        Hatch MatchPolyline = (Hatch)acTrans.GetObject(oId, OpenMode.ForRead);
                        // Hatch loops are scaled by 100000 into integer clipper paths.
                        List<List<IntPoint>> PolylineClipperPath = ToClippPaths(MatchPolyline, 100000);

                        // Convert Hatch to PolyTree with Clipper and offset it with buffer
                        ClipperOffset co = new ClipperOffset(2, 0.25);
                        co.AddPaths(PolylineClipperPath, JoinType.jtRound, EndType.etClosedPolygon);
                        PolyTree MachPT = new PolyTree();
                        // The offset delta is the tolerance in clipper units, and it grows the
                        // hatch outward: Tolerance 0.05 gives 5000 units, so a point up to 0.05
                        // outside the boundary still counts as on it.
                        co.Execute(ref MachPT, Tolerance * 100000);

                        //Inspect each main Vertex
                        for (int i = TopologyMainPoints.Count - 1; i >= 0; i--)
                        {
                            // The loop runs backwards so RemoveAt does not shift indices still to
                            // be visited; points removed here are not tested against later
                            // hatches.
                            Point2d MainPointPos = TopologyMainPoints[i].Position;
                            Boolean IsOnMachtedGeometry = IsInClipperPolyTree(MainPointPos, MachPT);
                            if (IsOnMachtedGeometry == true)
                                TopologyMainPoints.RemoveAt(i);
                        }
                    }
                }

                // Walk through rest of them
                foreach (TopologyPoint2d TopologyPoint in TopologyMainPoints)
                {
                    // Every point still listed matched no hatch, or G_HatchObjects was empty, and
                    // each one gets its own error.
                    Point2d ErrorPosition = TopologyPoint.Position;
                    ObjectIdCollection Marker_OIDs = ErrorPosition.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnHatch,
                        acTrans, CurSpace);
                    TopologyRuleError RuleError = new TopologyRuleError();
                    foreach (ObjectId item in Marker_OIDs)
                        RuleError.ErrorMarker.Add(item);
                    RuleError.BadObjects.Add(TopologyPoint.ObjectId);
                    Topology_Errors.Add(RuleError);
                }
            }
            return Topology_Errors;
        }

        public static HashSet<TopologyRuleError> Topology_PolylineMustBreakAtPoint(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_PointObjects, Double Tolerance,
            Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Topology_Errors = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // Points in G must be block references for this cast; their Z is set to 0 before
                // testing against the polylines.
                Point3dCollection p3dColl = new Point3dCollection();
                // Collect point positions
                foreach (ObjectId oId in G_PointObjects)
                {
                    BlockReference br = (BlockReference)acTrans.GetObject(oId, OpenMode.ForRead);
                    Point3d BR3D = br.Position;
                    p3dColl.Add(new Point3d(BR3D.X, BR3D.Y, 0));
                }
                Autodesk.AutoCAD.Geometry.Tolerance PointTolerance = new Autodesk.AutoCAD.Geometry.Tolerance(Tolerance, Tolerance);
                // Points drive the outer loop, so a polyline passed by several points gets one
                // error per point.
                foreach (Point3d p3D in p3dColl)
                {
                    foreach (ObjectId oId in M_PolylineObjects)
                    {
                        Boolean IsOnItem = false;
                        Polyline PolyToCheck;

                        if (oId.ObjectClass.DxfName == "MLINE")
                        {
                            PolyToCheck = oId.GetAsNewPolyline(acTrans);
                        }
                        else
                        {
                            PolyToCheck = (Polyline)acTrans.GetObject(oId, OpenMode.ForRead);
                        }

                        IsOnItem = p3D.IsOnPolyline(PolyToCheck, PointTolerance);
                        if (IsOnItem == true)
                        {
                            // A point within Tolerance of either end already splits the polyline
                            // there, so only interior hits are errors. For a polyline from (0,0)
                            // to (10,0) with Tolerance 0.01, a point at (5,0) on it is an error,
                            // while (0.005,0) lies within 0.01 of the start and is not.
                            if (PolyToCheck.EndPoint.DistanceTo(p3D) > Tolerance)
                            {
                                if (PolyToCheck.StartPoint.DistanceTo(p3D) > Tolerance)
                                {
                                    ObjectIdCollection Marker_OIDs = p3D.DrawTopologyErrorMarker(TopologyRules.PolylineMustBreakAtIntersection,
                                        acTrans, CurSpace);
                                    TopologyRuleError RuleError = new TopologyRuleError();
                                    foreach (ObjectId item in Marker_OIDs)
                                        RuleError.ErrorMarker.Add(item);
                                    // The polyline, not the point, is recorded as the bad object,
                                    // and the marker uses the PolylineMustBreakAtIntersection
                                    // layer.
                                    RuleError.BadObjects.Add(oId);
                                    Topology_Errors.Add(RuleError);
                                }
                            }
                        }
                    }
                }
            }

            return Topology_Errors;
        }

    }
}
