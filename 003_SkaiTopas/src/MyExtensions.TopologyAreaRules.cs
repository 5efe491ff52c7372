/*
 * Runs topology checks on hatches, polylines, points and the working-area outline. Each check is
 * an extension method on an ObjectIdCollection that reads its entities through the caller's
 * Transaction and returns a set of TopologyRuleError. Geometry is handled in one of two ways. For
 * edge-level comparisons it is split into TopologyLineSegment2d pieces. For area work
 * (intersection, difference and outward offset) it becomes Clipper integer paths at a scale of
 * 100000. Whenever a rule finds a problem, it draws marker entities into CurSpace through
 * DrawTopologyErrorMarker and stores the marker ids together with the offending object ids. The
 * working-area rules share WorkingArea_ClippPath and WorkingAreaIsMultiPart: for a multi-part area
 * only the single-loop rule reports, and the others return an empty set.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using ClipperLib;
using ZwSoft.ZwCAD.BoundaryRepresentation;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Exception = ZwSoft.ZwCAD.BoundaryRepresentation.Exception;
using System.Net.Http.Headers;
using System.Management;
using Topas_Preview;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Reports every stretch of hatch boundary that does not lie on some polyline segment
        /// within Tolerance. Each hatch edge starts as a one-item list. Every polyline segment in
        /// turn cuts away the part it overlaps, and whatever survives all polyline segments is
        /// drawn as an error. Each leftover piece gets its own marker and error.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustHaveBoundaryPolylines(
            this ObjectIdCollection M_HatchObjects, ObjectIdCollection G_PolylineObjects,
            double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Result = new HashSet<TopologyRuleError>();
            if (M_HatchObjects.Count > 0)
            {
                List<TopologyLineSegment2d> G_LinesSegments = new List<TopologyLineSegment2d>();
                // An empty polyline collection is accepted; then nothing covers the hatch edges
                // and every hatch edge is reported.
                if (G_PolylineObjects.Count > 0)
                {   //jeigu polilinijos nebuvo netyčia paimtos?
                    foreach (ObjectId objectId in G_PolylineObjects)
                    {
                        Polyline polyline = (Polyline)acTrans.GetObject(objectId, OpenMode.ForRead);
                        AddLineSegmentsToColl(polyline, ref G_LinesSegments, objectId);
                    }
                }

                List<TopologyLineSegment2d> M_LinesSegments = new List<TopologyLineSegment2d>();
                foreach (ObjectId objectId in M_HatchObjects)
                {
                    Hatch hatch = (Hatch)acTrans.GetObject(objectId, OpenMode.ForRead);
                    AddLineSegmentsToColl(hatch, ref M_LinesSegments, false);
                }
                // The same value is used for both the vector and the point tolerance handed to
                // GetOverlap.
                Tolerance Tolerance2d = new Tolerance(Tolerance, Tolerance);

                foreach (TopologyLineSegment2d M_LineSeg in M_LinesSegments)
                {
                    // Holds the still uncovered pieces of this one hatch edge; it starts as the
                    // whole edge and shrinks or splits as polyline segments are applied.
                    List<TopologyLineSegment2d> M_SegmentList = new List<TopologyLineSegment2d>();
                    M_SegmentList.Add(M_LineSeg);
                    foreach (TopologyLineSegment2d G_LineSeg in G_LinesSegments)
                    {
                        // After any split the list has changed, so the scan restarts from the
                        // first piece against the same polyline segment; the loop ends only when a
                        // full pass finds no overlap or the list is empty.
                        bool ResetIteration = true;
                        while (ResetIteration)
                        {
                            ResetIteration = false;
                            // A snapshot is iterated so that M_SegmentList can be edited inside
                            // the loop; both lists match index for index at the start of each
                            // pass, so RemoveAt(i) removes the piece that was read from the
                            // snapshot.
                            List<TopologyLineSegment2d> M_SegmentList2 =
                              new List<TopologyLineSegment2d>();
                            foreach (TopologyLineSegment2d M_SegmentItem in M_SegmentList)
                            {
                                M_SegmentList2.Add(M_SegmentItem);
                            }

                            for (int i = 0; i < M_SegmentList2.Count; i++)
                            {
                                TopologyLineSegment2d M_SegmentItem = M_SegmentList2[i];
                                LineSegment2d Overlap =
                                  GetOverlap(M_SegmentItem.LineSegment2d, G_LineSeg.LineSegment2d, Tolerance2d);
                                if (Overlap != null)
                                {
                                    // The overlapped piece is replaced by the parts GetSubtract
                                    // returns, appended at the end with the same ObjectId. For
                                    // example, a piece from x=0 to x=10 that overlaps a polyline
                                    // segment from 0 to 4 is replaced by whatever GetSubtract
                                    // gives back, such as 4..10. If nothing is returned, the piece
                                    // is simply gone.
                                    M_SegmentList.RemoveAt(i);
                                    M_SegmentItem = M_SegmentList2[i];
                                    List<LineSegment2d> LineSegments =
                                      GetSubtract(M_SegmentItem.LineSegment2d, Overlap);
                                    foreach (LineSegment2d LineSegment2d in LineSegments)
                                    {
                                        M_SegmentList.Add(new TopologyLineSegment2d
                                        {
                                            LineSegment2d = LineSegment2d,
                                            ObjectId = M_SegmentList2[i].ObjectId
                                        });
                                    }
                                    ResetIteration = true;
                                    // Leaves the for loop at once, because indices in
                                    // M_SegmentList no longer line up with the snapshot after the
                                    // removal and additions.
                                    break;
                                }
                            }
                        }
                    }

                    // Anything still in the list had no polyline coverage; each error names the
                    // object id carried by the segment.
                    if (M_SegmentList.Count > 0)
                    {
                        foreach (TopologyLineSegment2d segm in M_SegmentList)
                        {
                            ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker(
                              segm.LineSegment2d, TopologyRules.HatchesMustHaveBoundaryAlignment_at_Polylines,
                              acTrans, CurSpace);
                            TopologyRuleError error = new TopologyRuleError();
                            foreach (ObjectId ErrObjId in ErrorMarkers)
                            {
                                error.ErrorMarker.Add(ErrObjId);
                            }

                            error.BadObjects.Add(segm.ObjectId);
                            Result.Add(error);
                        }
                    }
                }
                G_LinesSegments = null;
                M_LinesSegments = null;
            }
            return Result;
        }

        /// <summary>
        /// Flags hatch loops that break the single-loop rule. Loop 0, when external, becomes the
        /// outer polygon. A later external loop is accepted only while no non-external loop has
        /// been seen, and only if it lies inside that outer polygon. Once a non-external loop
        /// appears, every later external loop is flagged.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustBeSingleLoop(
            this ObjectIdCollection M_HatchObjects, Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Result = new HashSet<TopologyRuleError>();
            if (M_HatchObjects.Count > 0)
            {
                foreach (ObjectId objectId in M_HatchObjects)
                {
                    Hatch hatch = (Hatch)acTrans.GetObject(objectId, OpenMode.ForRead);
                    List<int> BadLoopIDx = new List<int>();
                    bool ExtPass = false;
                    // A hatch with a single loop skips the scan, so BadLoopIDx stays empty and
                    // nothing is reported for it.
                    if (hatch.NumberOfLoops > 1)
                    {
                        List<IntPoint> OuterPolygon = new List<IntPoint>();
                        for (int i = 0; i <= hatch.NumberOfLoops - 1; i++)
                        {
                            HatchLoop loop = hatch.GetLoopAt(i);
                            if (IsExternal(loop))
                            {
                                if (i == 0)
                                {
                                    // 100000 is the scale used for every Clipper path in this
                                    // file, so this outline is comparable with the loop paths
                                    // built below.
                                    OuterPolygon = ToClippPath(loop, 100000L);
                                }
                                else
                                {
                                    // Trace for loops [external, external inside loop 0,
                                    // non-external, external]: loop 1 is tested against loop 0 and
                                    // passes, loop 2 sets ExtPass, and loop 3 is flagged without
                                    // any geometric test.
                                    if (!ExtPass)
                                    {
                                        List<IntPoint> LoopPolygon = ToClippPath(loop, 100000L);
                                        if (!IsInClipperPolygon(LoopPolygon, OuterPolygon))
                                            BadLoopIDx.Add(i);
                                    }
                                    else
                                        BadLoopIDx.Add(i);
                                }
                            }
                            else
                            {
                                if (!ExtPass)
                                    ExtPass = true;
                            }
                        }
                    }
                    if (BadLoopIDx.Count > 0)
                    {
                        // Each bad loop is drawn and reported separately against the same hatch
                        // id, so one hatch can yield several errors.
                        foreach (int idx in BadLoopIDx)
                        {
                            HatchLoop loop = hatch.GetLoopAt(idx);
                            ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker(
                                loop, TopologyRules.HatchesMustBeSingleLoop, acTrans, CurSpace);
                            TopologyRuleError error = new TopologyRuleError();
                            foreach (ObjectId ErrObjId in ErrorMarkers)
                            {
                                error.ErrorMarker.Add(ErrObjId);
                            }

                            error.BadObjects.Add(objectId);
                            Result.Add(error);
                        }
                    }
                }

            }

            return Result;
        }

        /// <summary>
        /// Checks every pair of hatches once with i &lt; j, so n hatches give n(n-1)/2
        /// intersections; for example, 4 hatches give 6. The paths of hatch i are converted once
        /// and reused for each partner j.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustNoOverlap(
            this ObjectIdCollection M_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Result = new HashSet<TopologyRuleError>();
            int objCnt = M_HatchObjects.Count;
            if (objCnt > 1)
            {
                // One Clipper is reused for all pairs. Clear at the start of each pair removes the
                // previous partner's paths, which would otherwise join this intersection.
                Clipper c = new Clipper();
                for (int i = 0; i <= objCnt - 2; i++)
                {
                    ObjectId objectId = M_HatchObjects[i];
                    Hatch hatch = (Hatch)acTrans.GetObject(objectId, OpenMode.ForRead);

                    List<List<IntPoint>> M_HatchPaths = ToClippPaths(hatch, 100000L);
                    for (int j = i + 1; j <= objCnt - 1; j++)
                    {
                        c.Clear();
                        c.AddPaths(M_HatchPaths, PolyType.ptSubject, true);
                        ObjectId objectId2 = M_HatchObjects[j];
                        hatch = (Hatch)acTrans.GetObject(objectId2, OpenMode.ForRead);
                        c.AddPaths(ToClippPaths(hatch, 100000L), PolyType.ptClip, true);

                        PolyTree pTree = new PolyTree();
                        // With a single fill type, Clipper applies nonzero to both subject and
                        // clip, so a region counts as inside a hatch wherever its winding number
                        // is not zero.
                        c.Execute(ClipType.ctIntersection, pTree, PolyFillType.pftNonZero);
                        // Any resulting polygon means the two hatches share area. An error is only
                        // kept when DrawTopologyErrorMarker returned markers, so overlaps it draws
                        // nothing for are dropped.
                        if (pTree.Total > 0)
                        {
                            ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker
                              (pTree, TopologyRules.HatchesMustNoOverlap, Tolerance, acTrans, CurSpace);
                            if (ErrorMarkers.Count > 0)
                            {
                                TopologyRuleError error = new TopologyRuleError();
                                foreach (ObjectId ErrObjId in ErrorMarkers)
                                {
                                    error.ErrorMarker.Add(ErrObjId);
                                }

                                // Both hatches are listed because the overlap belongs to the pair,
                                // not to either hatch alone.
                                error.BadObjects.Add(objectId);
                                error.BadObjects.Add(objectId2);
                                Result.Add(error);
                            }
                        }

                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Looks for self-intersections and coincident points within each hatch's own boundary
        /// segments; each point found becomes a separate error naming that hatch.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustBeGeometricallyCorrect(
            this ObjectIdCollection M_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Result = new HashSet<TopologyRuleError>();
            if (M_HatchObjects.Count > 0)
            {
                List<TopologyLineSegment2d> M_LinesSegments = new List<TopologyLineSegment2d>();
                foreach (ObjectId objectId in M_HatchObjects)
                {
                    M_LinesSegments.Clear();  //negali būti gabaliukai paimti iš keleto plaušų
                    Hatch hatch = (Hatch)acTrans.GetObject(objectId, OpenMode.ForRead);
                    AddLineSegmentsToColl(hatch, ref M_LinesSegments, false);

                    HashSet<TopologyLineSegmentsIntersection> Interscts =
                      LinesIntersectionPoints(M_LinesSegments, Tolerance, false);

                    foreach (TopologyLineSegmentsIntersection Intersect in Interscts)
                    {
                        ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker(Intersect.IntersectionPoint,
                          TopologyRules.HatchesMustBeGeometricallyCorrect, acTrans, CurSpace);
                        TopologyRuleError error = new TopologyRuleError();
                        foreach (ObjectId ErrObjId in ErrorMarkers)
                        {
                            error.ErrorMarker.Add(ErrObjId);
                        }

                        error.BadObjects.Add(objectId);
                        Result.Add(error);
                    }

                    // Coincident points are a second, independent test on the same segment list,
                    // so one spot may be marked by both tests.
                    Point2dCollection MHatchLinesCoinciedePoints =
                      GetCoincidePoints(M_LinesSegments, Tolerance);

                    foreach (Point2d point in MHatchLinesCoinciedePoints)
                    {
                        ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker(point,
                          TopologyRules.HatchesMustBeGeometricallyCorrect, acTrans, CurSpace);
                        TopologyRuleError error = new TopologyRuleError();
                        foreach (ObjectId ErrObjId in ErrorMarkers)
                        {
                            error.ErrorMarker.Add(ErrObjId);
                        }

                        error.BadObjects.Add(objectId);
                        Result.Add(error);
                    }
                }

                M_LinesSegments = null;
            }
            return Result;
        }

        /// <summary>
        /// Measures the part of the working area not covered by any hatch. The area is the subject,
        /// every hatch is a clip, and the difference is what remains unfilled. All markers go into
        /// one error that names every working-area polyline, since the gap belongs to the area as a
        /// whole.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_WorkingAreaNotFilled(
            this ObjectIdCollection M_WorkingAreaPolylines, ObjectIdCollection G_HatchObjects,
            double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath,
            bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Result = new HashSet<TopologyRuleError>();
            // A multi-part area is left to the single-loop rule; only a single-part area is tested
            // here.
            if (WorkingAreaIsMultiPart)
                return Result;
            if (WorkingArea_ClippPath.Count > 0)
            {
                Clipper c = new Clipper();
                // Only the first entry of WorkingArea_ClippPath is used as the area.
                c.AddPaths(WorkingArea_ClippPath[0], PolyType.ptSubject, true);
                // With no hatches the clip side is empty, and the whole working area comes back as
                // unfilled.
                if (G_HatchObjects.Count > 0)
                {
                    foreach (ObjectId objectId in G_HatchObjects)
                    {
                        Hatch hatch = (Hatch)acTrans.GetObject(objectId, OpenMode.ForRead);
                        c.AddPaths(ToClippPaths(hatch, 100000L), PolyType.ptClip, true);
                    }
                }

                PolyTree pTree = new PolyTree();
                // Nonzero on the clip side makes overlapping hatches together cover their union
                // rather than cancel each other.
                c.Execute(ClipType.ctDifference, pTree, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker
                  (pTree, TopologyRules.WorkingAreaNotFilled, Tolerance, acTrans, CurSpace);
                // The marker collection can be empty even when the tree is not; then no error is
                // produced.
                if (ErrorMarkers.Count > 0)
                {
                    TopologyRuleError error = new TopologyRuleError();
                    foreach (ObjectId ErrObjId in ErrorMarkers)
                    {
                        error.ErrorMarker.Add(ErrObjId);
                    }

                    foreach (ObjectId M_WorkAreaPolyId in M_WorkingAreaPolylines)
                    {
                        error.BadObjects.Add(M_WorkAreaPolyId);
                    }

                    Result.Add(error);
                }
                c = null;
            }

            return Result;
        }

        /// <summary>
        /// Reports a multi-part working area as one error. Its markers trace all of
        /// WorkingArea_ClippPath, and its bad objects are every working-area polyline. A
        /// single-part area yields an empty set.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_WorkinSpaceMustBeSingleLoop(
            this ObjectIdCollection WorkingAreaPolylines, List<List<List<IntPoint>>> WorkingArea_ClippPath,
            bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Result = new HashSet<TopologyRuleError>();
            if (WorkingAreaIsMultiPart)
            {
                ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker
                  (WorkingArea_ClippPath, TopologyRules.WorkingSpaceMustBeSingleLoop, acTrans, CurSpace);
                TopologyRuleError error = new TopologyRuleError();
                foreach (ObjectId ErrObjId in ErrorMarkers)
                {
                    error.ErrorMarker.Add(ErrObjId);
                }

                foreach (ObjectId M_WorkAreaPolyId in WorkingAreaPolylines)
                {
                    error.BadObjects.Add(M_WorkAreaPolyId);
                }

                Result.Add(error);
            }
            return Result;
        }

        /// <summary>
        /// For each hatch, computes the hatch minus the working area; any remainder is the part
        /// lying outside. An error is kept only if markers were drawn for it. Each entry of
        /// WorkingArea_ClippPath is tested separately, and the hatch is converted again for each
        /// entry.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HatchesMustBeInWorkingSpace(
            this ObjectIdCollection M_HatchObjects, double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath,
            bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {
            var Result = new HashSet<TopologyRuleError>();
            if (WorkingAreaIsMultiPart)
                return Result;
            if (M_HatchObjects.Count > 0)
            {
                Clipper c = new Clipper();
                foreach (List<List<IntPoint>> AreaPath in WorkingArea_ClippPath)
                {
                    foreach (ObjectId objectId in M_HatchObjects)
                    {
                        Hatch hatch = (Hatch)acTrans.GetObject(objectId, OpenMode.ForRead);
                        List<List<IntPoint>> M_HatchPaths = ToClippPaths(hatch, 100000L);
                        c.Clear();
                        // The area is the clip and the hatch the subject, so the difference is
                        // hatch minus area; swapped, it would measure the area not covered by the
                        // hatch.
                        c.AddPaths(AreaPath, PolyType.ptClip, true);
                        c.AddPaths(M_HatchPaths, PolyType.ptSubject, true);
                        PolyTree pTree = new PolyTree();
                        c.Execute(ClipType.ctDifference, pTree, PolyFillType.pftNonZero);
                        if (pTree.Total > 0)
                        {
                            ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker
                              (pTree, TopologyRules.HatchesMustBeInWorkingSpace, Tolerance,
                              acTrans, CurSpace);
                            if (ErrorMarkers.Count > 0)
                            {
                                TopologyRuleError error = new TopologyRuleError();
                                foreach (ObjectId ErrObjId in ErrorMarkers)
                                {
                                    error.ErrorMarker.Add(ErrObjId);
                                }

                                error.BadObjects.Add(objectId);
                                Result.Add(error);
                            }
                        }
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Tests each polyline or MLINE against the working area widened outward by Tolerance, so a
        /// line running along the border within Tolerance is not reported. Any piece of the line
        /// left after subtracting the widened area counts as outside. Unlike the hatch rules, the
        /// error is added even when no markers were drawn.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylineMustBeInWorkingSpace(
            this ObjectIdCollection M_PolylineObjects, double Tolerance,
            List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, Transaction acTrans,
            BlockTableRecord CurSpace)
        {
            var Result = new HashSet<TopologyRuleError>();
            if (WorkingAreaIsMultiPart)
                return Result;
            if (M_PolylineObjects.Count > 0)
            {
                Clipper c = new Clipper();
                // Round joins keep the widened outline at a constant distance around corners;
                // arcTolerance 0.25 is measured in Clipper's integer units.
                ClipperOffset co = new ClipperOffset(miterLimit: 2.0, arcTolerance: 0.25);
                foreach (List<List<IntPoint>> AreaPathR in WorkingArea_ClippPath)
                {
                    co.Clear();
                    co.AddPaths(AreaPathR, JoinType.jtRound, EndType.etClosedPolygon);
                    PolyTree PtreeWorkingArea = new PolyTree();
                    // Tolerance * 100000 puts the tolerance into the integer units of paths built
                    // at scale 100000; for example, a Tolerance of 0.01 offsets by 1000, and a
                    // positive delta grows the outline outward.
                    co.Execute(ref PtreeWorkingArea, Tolerance * 100000L);

                    foreach (ObjectId objectId in M_PolylineObjects)
                    {
                        Polyline ActivePolyline;
                        // An MLINE is not a Polyline, so GetAsNewPolyline supplies one for it;
                        // other entities are cast directly and must be Polylines.
                        if (objectId.ObjectClass.DxfName == "MLINE")
                        {
                            ActivePolyline = GetAsNewPolyline(objectId, acTrans);
                        }
                        else
                        {
                            ActivePolyline = (Polyline)acTrans.GetObject(objectId, OpenMode.ForRead);
                        }

                        List<List<IntPoint>> M_LineSegPath = new List<List<IntPoint>>();
                        M_LineSegPath.Add(ToClippPath(ActivePolyline, 100000L));
                        c.Clear();
                        // The closed outlines of the widened area are pulled out of the PolyTree
                        // to serve as clip paths.
                        c.AddPaths(Clipper.ClosedPathsFromPolyTree(PtreeWorkingArea), PolyType.ptClip, true);
                        // The polyline is added as an open subject, so the difference returns line
                        // pieces rather than areas. Clipper returns open results only through a
                        // PolyTree, which is why one is used.
                        c.AddPaths(M_LineSegPath, PolyType.ptSubject, false);
                        PolyTree pTree = new PolyTree();
                        c.Execute(ClipType.ctDifference, pTree, PolyFillType.pftNonZero);
                        // Total counts the open pieces as well, so any stretch of the line outside
                        // the widened area triggers an error.
                        if (pTree.Total > 0)
                        {
                            ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker
                              (pTree, TopologyRules.PolylinesMustBeInWorkingSpace, Tolerance,
                              acTrans, CurSpace);
                            TopologyRuleError error = new TopologyRuleError();
                            foreach (ObjectId ErrObjId in ErrorMarkers)
                            {
                                error.ErrorMarker.Add(ErrObjId);
                            }

                            error.BadObjects.Add(objectId);
                            Result.Add(error);
                        }
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Tests point objects against the working area widened by Tolerance, as for polylines, but
        /// with a point-in-polygon test instead of clipping. Each point found outside gets its own
        /// marker and error.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeInWorkingSpace(
            this ObjectIdCollection M_PointObjects, double Tolerance,
            List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, Transaction acTrans,
            BlockTableRecord CurSpace)
        {
            var Result = new HashSet<TopologyRuleError>();
            if (WorkingAreaIsMultiPart)
                return Result;
            if (M_PointObjects.Count > 0)
            {
                // Points are read through the transaction once, so every area entry reuses the
                // same positions.
                HashSet<TopologyPoint2d> M_PointColl = new HashSet<TopologyPoint2d>();
                //surenkam visus taškus
                foreach (ObjectId objectId in M_PointObjects)
                {
                    M_PointColl.Add(new TopologyPoint2d(objectId, acTrans));
                }

                foreach (List<List<IntPoint>> AreaPath in WorkingArea_ClippPath)
                {
                    // A fresh ClipperOffset is built for each area entry, so no Clear is needed
                    // between entries.
                    ClipperOffset co = new ClipperOffset(miterLimit: 2.0, arcTolerance: 0.25);
                    co.AddPaths(AreaPath, JoinType.jtRound, EndType.etClosedPolygon);
                    PolyTree PtreeWorkingArea = new PolyTree();
                    co.Execute(ref PtreeWorkingArea, Tolerance * 100000L);
                    foreach (TopologyPoint2d M_PointER in M_PointColl)
                    {
                        Point2d pnt = M_PointER.Position;
                        // With several entries in WorkingArea_ClippPath, a point is tested, and
                        // possibly reported, against each entry separately.
                        bool IsInPolygon = IsInClipperPolyTree(pnt, PtreeWorkingArea);
                        if (!IsInPolygon)
                        {
                            ObjectIdCollection ErrorMarkers = DrawTopologyErrorMarker(pnt,
                            TopologyRules.PointsMustBeInWorkingSpace, acTrans, CurSpace);
                            TopologyRuleError error = new TopologyRuleError();
                            foreach (ObjectId ErrObjId in ErrorMarkers)
                            {
                                error.ErrorMarker.Add(ErrObjId);
                            }

                            error.BadObjects.Add(M_PointER.ObjectId);
                            Result.Add(error);
                        }
                    }
                }
            }
            return Result;
        }
    }
}
