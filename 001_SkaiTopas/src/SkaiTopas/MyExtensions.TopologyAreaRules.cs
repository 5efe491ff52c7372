/*
 * Runs topology checks on AutoCAD hatches, polylines and points, both against each other and
 * against a working area, using Clipper integer polygons built at a scale of 100000 from drawing
 * coordinates. Each public extension method reads entities through the caller's transaction and
 * tests one rule. For each violation it calls DrawTopologyErrorMarker to draw marker entities into
 * the given space, and it stores their ids with the offending object ids in a TopologyRuleError.
 * Results come back as a HashSet the caller can merge. The working-area rules share one flag: the
 * single-loop rule reports only when the area is multi-part, and the fill and containment rules
 * return an empty set in that case.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {

        /// <summary>
        /// Walks each hatch's loops in order and flags stray external loops. An external loop 0
        /// becomes the reference. A later external loop seen before any non-external loop is
        /// flagged only if IsInClipperPolygon rejects it against that reference. Any external loop
        /// after the first non-external loop is always flagged. Example: loops [external, external,
        /// internal, external] check loop 1 against loop 0 and flag loop 3 outright. Each flagged
        /// loop gives its own TopologyRuleError, all carrying the same hatch id.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustBeSingleLoop(this ObjectIdCollection M_HatchObjects, Transaction acTrans, BlockTableRecord CurSpace)
        {

            var RuleViolation = new HashSet<TopologyRuleError>();

            if (M_HatchObjects.Count <= 0) return RuleViolation;
            foreach (ObjectId G_HatchObject in M_HatchObjects)
            {
                var HO = (Hatch)acTrans.GetObject(G_HatchObject, OpenMode.ForRead);
                var IntErrorLoopIndexes = new List<int>();
                var BaseLoopFound = false;
                // Hatches with zero or one loop cannot break this rule and are skipped before any
                // loop is read.
                if (HO.NumberOfLoops <= 1) continue;
                var RefLoopPoly = new List<IntPoint>();

                for (int i = 0, loopTo = HO.NumberOfLoops - 1; i <= loopTo; i++)
                {
                    HatchLoop Loop = HO.GetLoopAt(i);

                    if (Loop.IsExternal())
                    {
                        if (i == 0)
                        {
                            // The reference is taken only from loop 0. If loop 0 is not external,
                            // RefLoopPoly stays empty and the first non-external loop sets
                            // BaseLoopFound, so every later external loop is flagged.
                            RefLoopPoly = Loop.ToClippPath(100000L);
                        }
                        else if (!BaseLoopFound)
                        {
                            var ThisLoopIsGood = false;
                            var LoopPoly = default(List<IntPoint>);
                            LoopPoly = Loop.ToClippPath(100000L);
                            ThisLoopIsGood = IsInClipperPolygon(LoopPoly, RefLoopPoly);
                            if (!ThisLoopIsGood)
                                IntErrorLoopIndexes.Add(i);
                        }
                        else
                            IntErrorLoopIndexes.Add(i);
                    }
                    else if (!BaseLoopFound)
                        BaseLoopFound = true;
                }


                // Markers are drawn only after the loop scan is complete, so loop indexes can be
                // collected first and read again by index.
                if (IntErrorLoopIndexes.Count <= 0) continue;
                foreach (var IntErrorLoopIndex in IntErrorLoopIndexes)
                {
                    var Loop = HO.GetLoopAt(IntErrorLoopIndex);
                    // The loop geometry itself is passed for marking, so the marker follows the
                    // offending loop rather than the whole hatch.
                    var ErrorMarkerColl = DrawTopologyErrorMarker(Loop, TopologyRules.HathesMustBeSingleLoop, acTrans, CurSpace);
                    var SIC = new TopologyRuleError();
                    foreach (ObjectId ErrorMarker in ErrorMarkerColl)
                        SIC.ErrorMarker.Add(ErrorMarker);
                    SIC.BadObjects.Add(G_HatchObject);
                    RuleViolation.Add(SIC);
                }
            }

            return RuleViolation;

        }

        




        /// <summary>
        /// Intersects every unordered pair of hatches once, with j always greater than i, so n
        /// hatches take n(n-1)/2 Clipper runs; 4 hatches give 6. A pair is reported only when the
        /// intersection tree is non-empty and the marker call returned at least one marker. Both
        /// hatch ids go into the same error.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustNoOverlap(this ObjectIdCollection M_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {

            var RuleViolation = new HashSet<TopologyRuleError>();
            var HatchCount = M_HatchObjects.Count;

            if (HatchCount > 1)
            {
                var CC = new Clipper();
                for (int i = 0, loopTo = HatchCount - 2; i <= loopTo; i++)
                {
                    var S = M_HatchObjects[i];
                    var iHO = (Hatch)acTrans.GetObject(S, OpenMode.ForRead);
                    // The first hatch of the pair is converted once per i and reused as the
                    // subject for every j.
                    var iHOClip = iHO.ToClippPaths(100000L);

                    // CIBLE Collection zum vergleichen
                    for (int j = i + 1, loopTo1 = HatchCount - 1; j <= loopTo1; j++)
                    {
                        // The Clipper instance is shared across pairs. Without Clear, clip paths
                        // from earlier j hatches would accumulate and produce false overlaps.
                        CC.Clear();
                        CC.AddPaths(iHOClip, PolyType.ptSubject, true);

                        var V = M_HatchObjects[j];
                        var jHO = (Hatch)acTrans.GetObject(V, OpenMode.ForRead);
                        CC.AddPaths(jHO.ToClippPaths(100000L), PolyType.ptClip, true);
                        var PT = new PolyTree();
                        // Non-zero filling decides which areas count as inside each hatch before
                        // they are intersected.
                        CC.Execute(ClipType.ctIntersection, PT, PolyFillType.pftNonZero);

                        if (PT.Total > 0)
                        {
                            var ErrorMarkerColl = DrawTopologyErrorMarker(PT, TopologyRules.HathesMustNoOverlap, Tolerance, acTrans, CurSpace);
                            if (ErrorMarkerColl.Count > 0)
                            {
                                var SIC = new TopologyRuleError();
                                foreach (ObjectId ErrorMarker in ErrorMarkerColl)
                                    SIC.ErrorMarker.Add(ErrorMarker);
                                SIC.BadObjects.Add(S); SIC.BadObjects.Add(V);


                                RuleViolation.Add(SIC);
                            }
                        }
                    }
                }
            }
            return RuleViolation;

        }



        /// <summary>
        /// Collects the line segments of one hatch at a time and reports two kinds of points within
        /// Tolerance: segment intersections and coincident points. Each point becomes a separate
        /// error with that hatch's id, so a hatch can appear in many errors.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustBeGeometricallyCorrect(this ObjectIdCollection M_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {

            var RuleViolation = new HashSet<TopologyRuleError>();
            {
                if (M_HatchObjects.Count <= 0)
                    return RuleViolation;
                var AllLinesSegments = new List<TopologyLineSegment2d>();
                foreach (ObjectId G_HatchObjectId in M_HatchObjects)
                {
                    // Clearing per hatch keeps segments of different hatches from being tested
                    // against each other.
                    AllLinesSegments.Clear();
                    var HatchObject = (Hatch)acTrans.GetObject(G_HatchObjectId, OpenMode.ForRead);
                    HatchObject.AddLineSegmentsToColl(ref AllLinesSegments, false);
                    var IntErr = AllLinesSegments.LinesIntersectionPoints(Tolerance, false);
                    foreach (var V in IntErr)
                    {
                        var ErrorMarkerColl = DrawTopologyErrorMarker(V.IntersectionPoint, TopologyRules.HathesMustBeGeometricallyCorrect, acTrans, CurSpace);
                        var SIC = new TopologyRuleError();
                        foreach (ObjectId ErrorMarker in ErrorMarkerColl)
                            SIC.ErrorMarker.Add(ErrorMarker);
                        SIC.BadObjects.Add(G_HatchObjectId);
                        RuleViolation.Add(SIC);
                    }

                    // The coincidence test runs on the same segment list as the intersection test
                    // above.
                    var CoincideErr = AllLinesSegments.GetCoincidePoints(Tolerance);
                    foreach (Point2d V in CoincideErr)
                    {
                        var ErrorMarkerColl = DrawTopologyErrorMarker(V, TopologyRules.HathesMustBeGeometricallyCorrect, acTrans, CurSpace);
                        var SIC = new TopologyRuleError();
                        foreach (ObjectId ErrorMarker in ErrorMarkerColl)
                            SIC.ErrorMarker.Add(ErrorMarker);
                        SIC.BadObjects.Add(G_HatchObjectId);
                        RuleViolation.Add(SIC);
                    }
                }

                AllLinesSegments = null;
                return RuleViolation;
            }

        }



        /// <summary>
        /// Subtracts all hatches, unioned as clip paths with non-zero fill, from the working area.
        /// Whatever remains is unfilled area. Only the first part of WorkingArea_ClippPath is used,
        /// which fits the single-part case this method is limited to. All gaps are reported as one
        /// error, and its bad objects are the working-area polylines rather than any hatch.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_WorkingAreaNotFilled(this ObjectIdCollection M_WorkingAreaPolylines, ObjectIdCollection G_HatchObjects, double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {

            var RuleViolation = new HashSet<TopologyRuleError>();

            // A multi-part working area is left to Topology_WorkinSpaceMustBeSingleLoop, so this
            // rule reports nothing then.
            if (WorkingAreaIsMultiPart) return RuleViolation;
            if (WorkingArea_ClippPath.Count > 0)
            {
                var C = new Clipper();
                C.AddPaths(WorkingArea_ClippPath[0], PolyType.ptSubject, true);

                // With no hatches the difference is the whole working area, and that whole area is
                // marked as unfilled.
                if (G_HatchObjects.Count > 0)
                {
                    foreach (ObjectId HatchObjectId in G_HatchObjects)
                    {
                        var HatchObject = (Hatch)acTrans.GetObject(HatchObjectId, OpenMode.ForRead);

                        C.AddPaths(HatchObject.ToClippPaths(100000L), PolyType.ptClip, true);
                    }
                }



                var PT = new PolyTree();
                C.Execute(ClipType.ctDifference, PT, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                // Tolerance goes to the marker call, and an error is recorded only when that call
                // returned markers.
                var ErrorMarkerColl = DrawTopologyErrorMarker(PT, TopologyRules.WorkingAreaNotFilled, Tolerance, acTrans, CurSpace);
                if (ErrorMarkerColl.Count > 0)
                {
                    var SIC = new TopologyRuleError();
                    foreach (ObjectId ErrorMarker in ErrorMarkerColl)
                        SIC.ErrorMarker.Add(ErrorMarker);

                    // The loop variable is named Hatch but walks the working-area polyline ids.
                    foreach (ObjectId Hatch in M_WorkingAreaPolylines)
                        SIC.BadObjects.Add(Hatch);

                    RuleViolation.Add(SIC);
                }

                C = null;
            }

            return RuleViolation;

        }

        /// <summary>
        /// Reports the opposite case of the other working-area rules: only a multi-part working
        /// area is an error. The whole set of working-area paths is marked at once as a single
        /// error listing every working-area polyline.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_WorkinSpaceMustBeSingleLoop(this ObjectIdCollection WorkingAreaPolylines, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {

            var RuleViolation = new HashSet<TopologyRuleError>();

            if (!WorkingAreaIsMultiPart) return RuleViolation;
            {
                var ErrorMarkerColl = DrawTopologyErrorMarker(WorkingArea_ClippPath, TopologyRules.WorkingSpaceMustBeSingleLoop, acTrans, CurSpace);
                var SIC = new TopologyRuleError();
                foreach (ObjectId ErrorMarker in ErrorMarkerColl)
                    SIC.ErrorMarker.Add(ErrorMarker);

                foreach (ObjectId Hatch in WorkingAreaPolylines)
                    SIC.BadObjects.Add(Hatch);

                RuleViolation.Add(SIC);
            }

            return RuleViolation;

        }

        /// <summary>
        /// For each working-area part and each hatch, subtracts the part from the hatch. Anything
        /// left over lies outside the working area. Because a multi-part area returns early, the
        /// outer loop normally runs over the paths of a single part. Each hatch is read and
        /// converted again for every part.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HatchesMustBeInWorkingSpace(this ObjectIdCollection M_HatchObjects, double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {

            var RuleViolation = new HashSet<TopologyRuleError>();

            if (WorkingAreaIsMultiPart) return RuleViolation;
            if (M_HatchObjects.Count > 0)
            {
                var C = new Clipper();
                foreach (var Outer in WorkingArea_ClippPath)
                {
                    foreach (ObjectId HatchObjectId in M_HatchObjects)
                    {
                        var HatchObject = (Hatch)acTrans.GetObject(HatchObjectId, OpenMode.ForRead);
                        var iHOClip = HatchObject.ToClippPaths(100000L);

                        C.Clear();
                        // The working area is the clip and the hatch is the subject, so the
                        // difference is the portion of the hatch outside the area.
                        C.AddPaths(Outer, PolyType.ptClip, true);
                        C.AddPaths(iHOClip, PolyType.ptSubject, true);

                        var PT = new PolyTree();
                        // A non-empty tree only leads to an error when the marker call also
                        // returns markers.
                        C.Execute(ClipType.ctDifference, PT, PolyFillType.pftNonZero);
                        if (PT.Total > 0)
                        {
                            var ErrorMarkerColl = DrawTopologyErrorMarker(PT, TopologyRules.HatchesMustBeInWorkingSpace, Tolerance, acTrans, CurSpace);
                            if (ErrorMarkerColl.Count > 0)
                            {
                                var SIC = new TopologyRuleError();
                                foreach (ObjectId ErrorMarker in ErrorMarkerColl)
                                    SIC.ErrorMarker.Add(ErrorMarker);

                                SIC.BadObjects.Add(HatchObjectId);

                                RuleViolation.Add(SIC);
                            }
                        }
                    }
                }
            }
            return RuleViolation;

        }


        /// <summary>
        /// Grows each working-area part outward by Tolerance scaled onto the same 100000 integer
        /// grid, using round joins. Tolerance 0.01 gives an offset of 1000 units. It then clips
        /// each polyline against the grown area as an open path. Any part of a polyline left
        /// outside becomes an error. Unlike the hatch rules, the error is added even if the marker
        /// call returned no markers.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylineMustBeInWorkingSpace(this ObjectIdCollection M_PolylineObjects, double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {

            var RuleViolation = new HashSet<TopologyRuleError>();

            if (WorkingAreaIsMultiPart) return RuleViolation;

            if (M_PolylineObjects.Count > 0)
            {
                var C = new Clipper();
                // The arguments are Clipper's miter limit and arc tolerance, which control how the
                // round joins of the offset are approximated.
                var CO = new ClipperOffset(2.0, 0.25);

                foreach (var Outer in WorkingArea_ClippPath)
                {
                    CO.Clear();
                    CO.AddPaths(Outer, JoinType.jtRound, EndType.etClosedPolygon);
                    var PTNew = new PolyTree();
                    // Offsetting once per part lets every polyline be tested against the same
                    // grown area.
                    CO.Execute(ref PTNew, Tolerance * 100000.0);

                    foreach (ObjectId PolylineObjectId in M_PolylineObjects)
                    {
                        Polyline PolylineObject;

                        // MLINE entities are not Polyline objects, so they are first turned into a
                        // new polyline. Every other id is cast directly to Polyline.
                        if (PolylineObjectId.ObjectClass.DxfName == "MLINE")
                        {
                            PolylineObject = PolylineObjectId.GetAsNewPolyline(acTrans);
                        }
                        else
                        {
                            PolylineObject = (Polyline)acTrans.GetObject(PolylineObjectId, OpenMode.ForRead);
                        }

                        var IPCs = new List<List<IntPoint>>();
                        IPCs.Add(PolylineObject.ToClippPath(100000L));

                        C.Clear();
                        // The offset tree is flattened to closed paths again for each polyline,
                        // because the Clipper instance is cleared every time.
                        C.AddPaths(Clipper.ClosedPathsFromPolyTree(PTNew), PolyType.ptClip, true);
                        // Passing false marks the polyline as an open subject, so the difference
                        // returns the outside segments of the line and not an area.
                        C.AddPaths(IPCs, PolyType.ptSubject, false);
                        var PT = new PolyTree();
                        C.Execute(ClipType.ctDifference, PT, PolyFillType.pftNonZero);
                        if (PT.Total > 0)
                        {
                            var ErrorMarkerColl = DrawTopologyErrorMarker(PT, TopologyRules.PolylineMustBeInWorkingSpace, Tolerance, acTrans, CurSpace);

                            var SIC = new TopologyRuleError();
                            foreach (ObjectId ErrorMarker in ErrorMarkerColl)
                                SIC.ErrorMarker.Add(ErrorMarker);
                            SIC.BadObjects.Add(PolylineObjectId);

                            RuleViolation.Add(SIC);
                        }
                    }
                }
            }

            return RuleViolation;

        }


        /// <summary>
        /// Builds one TopologyPoint2d per point id, then tests each position against every
        /// working-area part, grown by the scaled Tolerance in the same way as for polylines. A
        /// point outside a grown part gets its own error, marked at its position.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeInWorkingSpace(this ObjectIdCollection M_PointObjects, double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {

            var RuleViolation = new HashSet<TopologyRuleError>();

            if (WorkingAreaIsMultiPart) return RuleViolation;

            if (M_PointObjects.Count > 0)
            {
                var ObjInWorkSpacePoints = new HashSet<TopologyPoint2d>();
                // Point objects are read once here and reused for every working-area part.
                foreach (ObjectId PointObjectId in M_PointObjects)
                    ObjInWorkSpacePoints.Add(new TopologyPoint2d(PointObjectId, acTrans));

                foreach (var Outer in WorkingArea_ClippPath)
                {
                    // A fresh ClipperOffset per part means no paths from an earlier part are
                    // carried over.
                    var CO = new ClipperOffset(2.0, 0.25);

                    CO.AddPaths(Outer, JoinType.jtRound, EndType.etClosedPolygon);
                    var PTNew = new PolyTree();
                    CO.Execute(ref PTNew, Tolerance * 100000.0);
                    foreach (var Pt in ObjInWorkSpacePoints)
                    {
                        var Pos = Pt.Position;
                        // The test is done on the offset tree, so points within Tolerance outside
                        // the boundary still count as inside.
                        var IsInside = IsInClipperPolyTree(Pos, PTNew);
                        if (!IsInside)
                        {
                            var ErrorMarkerColl = DrawTopologyErrorMarker(Pos, TopologyRules.PointMustBeInWorkingSpace, acTrans, CurSpace);

                            var SIC = new TopologyRuleError();
                            foreach (ObjectId ErrorMarker in ErrorMarkerColl)
                                SIC.ErrorMarker.Add(ErrorMarker);
                            SIC.BadObjects.Add(Pt.ObjectId);
                            RuleViolation.Add(SIC);
                        }
                    }
                }
            }
            return RuleViolation;
        }


    }
}
