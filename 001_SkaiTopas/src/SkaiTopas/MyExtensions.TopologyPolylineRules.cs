/*
 * Runs topology checks on polylines and hatches in an AutoCAD drawing, as extension methods on
 * ObjectIdCollection. Each check opens the entities through the caller's transaction, turning
 * MLINE entities into polylines where the check supports them. It then breaks the geometry into 2D
 * line segments or end points and compares them within one Tolerance value. Each violation draws a
 * marker through DrawTopologyErrorMarker into CurSpace and becomes a TopologyRuleError holding the
 * marker ids and the offending object ids, gathered in the returned HashSet. Several checks cut
 * covering segments out of each segment and report the pieces that remain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace SkaiTopas
{
    public static partial class MyExtensions 
    {
        /// <summary>
        /// Reports pairs of open polylines whose ends are not joined, as decided by
        /// StartEndPoints.NotJoinedPoint within Tolerance. Each pair of open polylines is compared
        /// once, so three open polylines give three comparisons. Closed polylines are left out
        /// because they have no free ends. Fewer than two ids returns an empty set without opening
        /// anything.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylinesMustBeJoined(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            // Every check returns its set even when nothing was tested, so the result is an empty
            // set rather than null.
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 1)
            {
                List<StartEndPoints> Pts = new List<StartEndPoints>();
                foreach (ObjectId PlineId in M_PolylineObjects)
                {
                    Polyline APolyline;
                    // MLINE entities are not Polyline objects, so GetAsNewPolyline builds one for
                    // them; for every other id the cast expects the id to refer to a Polyline.
                    if (PlineId.ObjectClass.DxfName == "MLINE")
                    {
                        APolyline = PlineId.GetAsNewPolyline(acTrans); 
                    }
                    else
                    {
                        APolyline = acTrans.GetObject(PlineId, OpenMode.ForRead) as Polyline;
                    }
                    if (!APolyline.Closed)
                    {
                        // Only open polylines are kept; StartEndPoints also carries the source id
                        // that is put into BadObjects below.
                        StartEndPoints APts = new StartEndPoints(APolyline) ;
                        Pts.Add(APts);
                    }
                }


                // NotJoined and PointJoin are passed by ref, so NotJoinedPoint writes the verdict
                // and the marker location into them for each pair.
                bool NotJoined = false;
                // n stops at Count-2 and m starts at n+1, so no polyline is compared with itself
                // and no pair is compared twice.
                for (int n = 0; n <= Pts.Count - 2; n++)
                {
                    for (int m = n + 1; m <= Pts.Count - 1; m++)
                    {
                        Point2d PointJoin = new Point2d();
                        Pts[n].NotJoinedPoint(Pts[m], Tolerance, ref PointJoin, ref NotJoined);
                        if (NotJoined)
                        {
                            // The marker ids and both polylines' ids go into a single error, so
                            // one error describes the whole pair.
                            ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(PointJoin, TopologyRules.PolylinesMustBeJoined, acTrans, CurSpace);
                            TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                            foreach (ObjectId MarkerId in TopologyMarker)
                            {
                                ATopologyRuleError.ErrorMarker.Add(MarkerId);
                            }
                            ATopologyRuleError.BadObjects.Add(Pts[n].PlineObjectId);
                            ATopologyRuleError.BadObjects.Add(Pts[m].PlineObjectId);
                            MyErrors.Add(ATopologyRuleError);

                        }
                    }
                }
            }

            return MyErrors;
        }


        /// <summary>
        /// Reports every stretch where two line segments overlap, whether they come from different
        /// polylines or from the same one. All polylines are flattened into one segment list by
        /// AddLineSegmentsToColl. Each unordered pair of segments is then tested with GetOverlap,
        /// so n segments give n(n-1)/2 tests, for example 45 tests for 10 segments.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolyLinesMustNoOverlap(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 0)
            {
                List<TopologyLineSegment2d> M_LineSegments = new List<TopologyLineSegment2d>();

                foreach (ObjectId PlineId in M_PolylineObjects)
                {
                    Polyline APolyline;
                    if (PlineId.ObjectClass.DxfName == "MLINE")
                    {
                        APolyline = PlineId.GetAsNewPolyline(acTrans);
                    }
                    else
                    {
                        APolyline = acTrans.GetObject(PlineId, OpenMode.ForRead) as Polyline;
                    }
                    // AddLineSegmentsToColl appends this polyline's segments tagged with PlineId,
                    // so each overlap can be traced back to its source.
                    AddLineSegmentsToColl(APolyline, ref M_LineSegments, PlineId);
                }

                // A single segment has nothing to overlap, so the pair loop runs only when there
                // are two or more segments.
                if (M_LineSegments.Count > 1)
                {
                    // The same value serves as both the vector and the point tolerance of the
                    // geometry library, so with Tolerance 0.01 points closer than 0.01 count as
                    // equal.
                    Autodesk.AutoCAD.Geometry.Tolerance ATolerance = new Autodesk.AutoCAD.Geometry.Tolerance(Tolerance, Tolerance);

                    for (int n = 0; n <= M_LineSegments.Count - 1; n++)
                    {
                        TopologyLineSegment2d MySegment = M_LineSegments[n];
                        // The last segment has no later partner, so it is skipped; each pair is
                        // handled once, from its lower index.
                        if (n < M_LineSegments.Count - 1)
                        {
                            for (int j = n + 1; j <= M_LineSegments.Count - 1; j++)
                            {
                                TopologyLineSegment2d NextSegment = M_LineSegments[j];
                                // GetOverlap returns the shared piece of the two segments, or null
                                // when they do not overlap within ATolerance.
                                LineSegment2d OverLapingSegment = MySegment.LineSegment2d.GetOverlap(NextSegment.LineSegment2d, ATolerance);
                                if (OverLapingSegment != null)
                                {
                                    // The marker follows the overlapping piece only, not the whole
                                    // segments.
                                    ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(OverLapingSegment, TopologyRules.PolylinesMustNoOverlap, acTrans, CurSpace);
                                    TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                                    foreach (ObjectId MarkerId in TopologyMarker)
                                    {
                                        ATopologyRuleError.ErrorMarker.Add(MarkerId);
                                    }
                                    ATopologyRuleError.BadObjects.Add(NextSegment.ObjectId);
                                    // When both segments belong to the same polyline, its id is
                                    // added only once, so BadObjects holds one or two ids.
                                    if (NextSegment.ObjectId != MySegment.ObjectId)
                                    {
                                        ATopologyRuleError.BadObjects.Add(MySegment.ObjectId);
                                    }
                                    MyErrors.Add(ATopologyRuleError);
                                }
                            }
                        }
                    }
                }
                M_LineSegments = null;
                
            }
            return MyErrors;
        }

        /// <summary>
        /// Reports the parts of M polylines that no G polyline segment covers. Each M segment is
        /// cut down by removing every stretch that overlaps a G segment. Each piece that survives
        /// is uncovered and becomes its own error. With an empty G collection nothing is removed,
        /// so every M segment is reported whole.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolyLinesMustOverlap(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 0)
            {
                List<TopologyLineSegment2d> G_LineSegments = new List<TopologyLineSegment2d>();
                // G segments form the covering set; with no G polylines the list stays empty.
                if (G_PolylineObjects.Count > 0)
                {
                    foreach (ObjectId PlineId in G_PolylineObjects)
                    {
                        Polyline APolyline;

                        if (PlineId.ObjectClass.DxfName == "MLINE")
                        {
                            APolyline = PlineId.GetAsNewPolyline(acTrans);
                        }
                        else
                        {
                            APolyline = acTrans.GetObject(PlineId, OpenMode.ForRead) as Polyline;
                        }
                        AddLineSegmentsToColl(APolyline, ref G_LineSegments, PlineId);
                    }
                }

                List<TopologyLineSegment2d> M_LineSegments = new List<TopologyLineSegment2d>();
                foreach (ObjectId PlineId in M_PolylineObjects)
                {
                    Polyline APolyline;
                    if (PlineId.ObjectClass.DxfName == "MLINE")
                    {
                        APolyline = PlineId.GetAsNewPolyline(acTrans);
                    }
                    else
                    {
                        APolyline = acTrans.GetObject(PlineId, OpenMode.ForRead) as Polyline;
                    }
                    // Both lists are complete before any comparison starts, so the order in which
                    // they are built does not change the result.
                    AddLineSegmentsToColl(APolyline, ref M_LineSegments, PlineId);
                }

                Autodesk.AutoCAD.Geometry.Tolerance ATolerance = new Autodesk.AutoCAD.Geometry.Tolerance(Tolerance, Tolerance);
                
                // The work list for this M segment starts as the whole segment, and covered pieces
                // are replaced by their remainders as the loop goes on.
                foreach (TopologyLineSegment2d MySegment in M_LineSegments)
                {
                    List<TopologyLineSegment2d> SubtractedSegment = new List<TopologyLineSegment2d>();
                    SubtractedSegment.Add(MySegment);
                    foreach (TopologyLineSegment2d GSegment in G_LineSegments)
                    {
                        // One G segment can overlap several pieces, so the cut is repeated until
                        // no piece overlaps it; Changed restarts the scan after each cut.
                        bool Changed = true;
                        while (Changed)
                        {
                            Changed = false;
                            // The scan runs over a copy because SubtractedSegment is changed
                            // inside the loop; since the loop breaks right after the first cut,
                            // index i still points at the same piece in both lists.
                            List<TopologyLineSegment2d> SubtractedSegmentAsList = new List<TopologyLineSegment2d>();
                            foreach (TopologyLineSegment2d PartSegment in SubtractedSegment)
                            {
                                SubtractedSegmentAsList.Add(PartSegment);
                            }
                            for (int i = 0; i <= SubtractedSegmentAsList.Count - 1; i++)
                            {
                                TopologyLineSegment2d AnotherSegment = SubtractedSegmentAsList[i];
                                LineSegment2d OverLapingSegment = AnotherSegment.LineSegment2d.GetOverlap(GSegment.LineSegment2d, ATolerance);
                                if (OverLapingSegment != null)
                                {
                                    // The overlapping piece is replaced by what GetSubtract leaves
                                    // of it. Example: piece (0,0)-(10,0) and G segment (2,0)-(5,0)
                                    // overlap on (2,0)-(5,0). If GetSubtract returns (0,0)-(2,0)
                                    // and (5,0)-(10,0), those two take its place and are tested
                                    // again against the same G segment.
                                    SubtractedSegment.RemoveAt(i);
                                    List<LineSegment2d> RestSegments = AnotherSegment.LineSegment2d.GetSubtract(OverLapingSegment);
                                    foreach (LineSegment2d Asegment in RestSegments)
                                    {
                                        // New pieces carry the parent's ObjectId, so a leftover
                                        // piece still points to its source polyline.
                                        SubtractedSegment.Add(new TopologyLineSegment2d { LineSegment2d = Asegment, ObjectId = AnotherSegment.ObjectId });
                                    }
                                    Changed = true;
                                    break;
                                }
                            }
                        }
                        // Once no pieces are left the segment is fully covered, and the remaining
                        // G segments need not be tried.
                        if (SubtractedSegment.Count == 0)
                        {
                            break;
                        }
                    }
                    // Each leftover piece is an uncovered stretch, and the marker is drawn along
                    // that piece only.
                    if (SubtractedSegment.Count > 0)
                    {
                        foreach (TopologyLineSegment2d FinalSegment in SubtractedSegment)
                        {
                            ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(FinalSegment.LineSegment2d, TopologyRules.PolylinesMustOverlap, acTrans, CurSpace);
                            TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                            foreach (ObjectId MarkerId in TopologyMarker)
                            {
                                ATopologyRuleError.ErrorMarker.Add(MarkerId);
                            }
                            // Only the uncovered polyline's id is recorded, since the gap has no
                            // covering object to name.
                            ATopologyRuleError.BadObjects.Add(FinalSegment.ObjectId);
                            MyErrors.Add(ATopologyRuleError);
                        }
                    }

                }
                M_LineSegments = null;
                G_LineSegments = null;
            }
            return MyErrors;
        }

        /// <summary>
        /// Reports points where segments of the polylines cross. All segments go into one list, and
        /// LinesIntersectionPoints finds the intersections within Tolerance. Its last argument is
        /// true here, while the self-intersection check passes false. Each intersection gives one
        /// error with a marker at the point and the two polyline ids the intersection record holds.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylinesMustNoIntersect(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 0)
            {
                List<TopologyLineSegment2d> M_LineSegments = new List<TopologyLineSegment2d>();

                foreach (ObjectId PlineId in M_PolylineObjects)
                {
                    Polyline APolyline ;
                    if (PlineId.ObjectClass.DxfName == "MLINE")
                    {
                        APolyline = PlineId.GetAsNewPolyline(acTrans);
                    }
                    else
                    {
                        APolyline = acTrans.GetObject(PlineId, OpenMode.ForRead) as Polyline;
                    }
                    AddLineSegmentsToColl(APolyline, ref M_LineSegments, PlineId);
                }

                HashSet<TopologyLineSegmentsIntersection> MyIntersections = LinesIntersectionPoints(M_LineSegments, Tolerance, true);
                foreach (TopologyLineSegmentsIntersection Inters in MyIntersections)
                {
                    // The marker is placed at the intersection point returned in the record.
                    ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(Inters.IntersectionPoint, TopologyRules.PolylinesMustNoIntersect, acTrans, CurSpace);
                    TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                    foreach (ObjectId MarkerId in TopologyMarker)
                    {
                        ATopologyRuleError.ErrorMarker.Add(MarkerId);
                    }
                    ATopologyRuleError.BadObjects.Add(Inters.M_PolylineObjectId);
                    ATopologyRuleError.BadObjects.Add(Inters.G_PolylineObjectId);
                    MyErrors.Add(ATopologyRuleError);
                }
                M_LineSegments = null;
            }
            return MyErrors;
        }

        /// <summary>
        /// Checks each polyline on its own. A fresh segment list is built for each id, so segments
        /// of different polylines are never compared. Each intersection that
        /// LinesIntersectionPoints finds within that list is reported against that polyline only.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylineCannotSelfIntersect(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 0)
            {
                foreach (ObjectId AnID in M_PolylineObjects)
                {
                    // Created inside the loop so that each polyline starts with an empty list.
                    List<TopologyLineSegment2d> M_LineSegments = new List<TopologyLineSegment2d>();

                    Polyline APolyline;
                    if (AnID.ObjectClass.DxfName == "MLINE")
                    {
                        APolyline = AnID.GetAsNewPolyline(acTrans);
                    }
                    else
                    {
                        APolyline = acTrans.GetObject(AnID, OpenMode.ForRead) as Polyline;
                    }
                    AddLineSegmentsToColl(APolyline, ref M_LineSegments, AnID);

                    HashSet<TopologyLineSegmentsIntersection> MyIntersections = LinesIntersectionPoints(M_LineSegments, Tolerance, false);
                    foreach (TopologyLineSegmentsIntersection Inters in MyIntersections)
                    {
                        ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(Inters.IntersectionPoint, TopologyRules.PolylineCannotSelfIntersect, acTrans, CurSpace);
                        TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                        foreach (ObjectId MarkerId in TopologyMarker)
                        {
                            ATopologyRuleError.ErrorMarker.Add(MarkerId);
                        }
                        // The list holds only this polyline's segments, so its own id is the only
                        // one recorded.
                        ATopologyRuleError.BadObjects.Add(Inters.M_PolylineObjectId);
                        MyErrors.Add(ATopologyRuleError);
                    }
                }


            }
            return MyErrors;
        }

        /// <summary>
        /// Reports open polyline ends that connect to nothing. An end counts as connected if it
        /// lies, within Tolerance, on a non-adjacent straight segment of the same polyline, or on
        /// another polyline of the collection as tested by IsOnPolyline. Each free end gives its
        /// own error with a marker at that end, so a polyline with two free ends gives two errors.
        /// Closed polylines are skipped.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylinesCannotHaveFreeEnds(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 0)
            {
                // Built once and shared by the own-segment tests and the IsOnPolyline tests for
                // every polyline.
                Autodesk.AutoCAD.Geometry.Tolerance ATolerance = new Autodesk.AutoCAD.Geometry.Tolerance(Tolerance, Tolerance);
                foreach (ObjectId PlineId in M_PolylineObjects)
                {
                    Polyline APolyline;
                    if (PlineId.ObjectClass.DxfName == "MLINE")
                    {
                        APolyline = PlineId.GetAsNewPolyline(acTrans);
                    }
                    else
                    {
                        APolyline = acTrans.GetObject(PlineId, OpenMode.ForRead) as Polyline;
                    }

                    if (!APolyline.Closed)
                    {
                        // The ends are also taken as 2D points because the segment tests below
                        // work in 2D, while IsOnPolyline and the markers use the 3D points.
                        Point3d StartPoint = APolyline.StartPoint;
                        Point3d EndPoint = APolyline.EndPoint;
                        Point2d StartPoint2d = new Point2d(StartPoint.X, StartPoint.Y);
                        Point2d EndPoint2d = new Point2d(EndPoint.X, EndPoint.Y);
                        bool StartPointIsOn = false;
                        bool EndPointIsOn = false;
                        // Only polylines with at least four vertices are tested against their own
                        // segments; shorter ones can be connected only through other polylines.
                        if (APolyline.NumberOfVertices >= 4)
                        {
                            for (int i = 0; i <= APolyline.NumberOfVertices - 1; i++)
                            {
                                SegmentType SegType = APolyline.GetSegmentType(i);
                                // Only straight segments are tested, so an arc segment of the same
                                // polyline never counts as a connection.
                                if (SegType == SegmentType.Line)
                                {
                                    LineSegment2d Segment = APolyline.GetLineSegment2dAt(i);
                                    // The first segment starts at StartPoint, so only EndPoint is
                                    // tested against it; testing StartPoint there would always
                                    // succeed.
                                    if (i == 0)
                                    {
                                        if (Segment.IsOn(EndPoint2d, ATolerance))
                                        {
                                            EndPointIsOn = true;
                                        }
                                    }
                                    else if (i == APolyline.NumberOfVertices - 2)
                                    {
                                        // Segment NumberOfVertices-2 is the last segment of an
                                        // open polyline and ends at EndPoint, so only StartPoint
                                        // is tested against it. Example: 5 vertices give segments
                                        // 0 to 3; segment 0 tests EndPoint, segment 3 tests
                                        // StartPoint, and segments 1 and 2 test both ends.
                                        if (Segment.IsOn(StartPoint2d, ATolerance))
                                        {
                                            StartPointIsOn = true;
                                        }
                                    }
                                    else
                                    {
                                        // Middle segments touch neither end, so a hit here means
                                        // the polyline runs back onto itself at that end.
                                        if (Segment.IsOn(EndPoint2d, ATolerance))
                                        {
                                            EndPointIsOn = true;
                                        }
                                        if (Segment.IsOn(StartPoint2d, ATolerance))
                                        {
                                            StartPointIsOn = true;
                                        }
                                    }
                                }
                            }
                        }
                        // Every other polyline is opened and tested, and the loop ends early once
                        // both ends are connected; the polyline itself is skipped by comparing
                        // ids.
                        foreach (ObjectId SecondPlineId in M_PolylineObjects)
                        {
                            if (StartPointIsOn && EndPointIsOn)
                            {
                                break;
                            }
                            if (!PlineId.Equals(SecondPlineId))
                            {
                                Polyline SecondPolyline;
                                if (SecondPlineId.ObjectClass.DxfName == "MLINE")
                                {
                                    SecondPolyline = SecondPlineId.GetAsNewPolyline(acTrans);
                                }
                                else
                                {
                                    SecondPolyline = acTrans.GetObject(SecondPlineId, OpenMode.ForRead) as Polyline;
                                }

                                // A flag that has been set stays true, so one touching polyline is
                                // enough for each end.
                                if (StartPoint.IsOnPolyline(SecondPolyline, ATolerance))
                                {
                                    StartPointIsOn = true;
                                }
                                if (EndPoint.IsOnPolyline(SecondPolyline, ATolerance))
                                {
                                    EndPointIsOn = true;
                                }
                            }
                        }
                        // Each free end is reported separately, with its own marker at the 3D end
                        // point.
                        if (!StartPointIsOn)
                        {
                            ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(StartPoint, TopologyRules.PolylinesCannotHaveFreeEnds, acTrans, CurSpace);
                            TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                            foreach (ObjectId MarkerId in TopologyMarker)
                            {
                                ATopologyRuleError.ErrorMarker.Add(MarkerId);
                            }
                            ATopologyRuleError.BadObjects.Add(PlineId);
                            MyErrors.Add(ATopologyRuleError);
                        }
                        if (!EndPointIsOn)
                        {
                            ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(EndPoint, TopologyRules.PolylinesCannotHaveFreeEnds, acTrans, CurSpace);
                            TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                            foreach (ObjectId MarkerId in TopologyMarker)
                            {
                                ATopologyRuleError.ErrorMarker.Add(MarkerId);
                            }
                            ATopologyRuleError.BadObjects.Add(PlineId);
                            MyErrors.Add(ATopologyRuleError);
                        }


                    }
                }
            }
            return MyErrors;
        }


        /// <summary>
        /// Reports the parts of M polylines that do not lie on the boundary of any G hatch. It uses
        /// the same cut-and-report loop as Topology_PolyLinesMustOverlap, with hatch boundary
        /// segments as the covering set. Ids are cast straight to Polyline and Hatch here, with no
        /// MLINE conversion.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylinesMustBeHatchBoundary(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 0)
            {
                List<TopologyLineSegment2d> M_LineSegments = new List<TopologyLineSegment2d>();
                foreach (ObjectId PlineId in M_PolylineObjects)
                {
                    Polyline APolyline = acTrans.GetObject(PlineId, OpenMode.ForRead) as Polyline;
                    AddLineSegmentsToColl(APolyline, ref M_LineSegments, PlineId);
                }

                List<TopologyLineSegment2d> G_LineSegments = new List<TopologyLineSegment2d>();
                foreach (ObjectId HatchId in G_HatchObjects)
                {
                    Hatch AHatch = acTrans.GetObject(HatchId, OpenMode.ForRead) as Hatch;
                    // The hatch overload of AddLineSegmentsToColl gets false here, while
                    // Topology_PolylineMustSplitSameLayerHatch passes true and then compares the
                    // Layer of the hatch segments.
                    AddLineSegmentsToColl(AHatch, ref G_LineSegments, false);
                }

                Autodesk.AutoCAD.Geometry.Tolerance ATolerance = new Autodesk.AutoCAD.Geometry.Tolerance(Tolerance, Tolerance);

                // Pieces of MySegment that overlap a hatch boundary segment are cut away until
                // none overlaps, and the leftovers are reported.
                foreach (TopologyLineSegment2d MySegment in M_LineSegments)
                {
                    List<TopologyLineSegment2d> SubtractedSegment = new List<TopologyLineSegment2d>();
                    SubtractedSegment.Add(MySegment);
                    foreach (TopologyLineSegment2d GSegment in G_LineSegments)
                    {
                        bool Changed = true;
                        while (Changed)
                        {
                            Changed = false;
                            List<TopologyLineSegment2d> SubtractedSegmentAsList = new List<TopologyLineSegment2d>();
                            foreach (TopologyLineSegment2d PartSegment in SubtractedSegment)
                            {
                                SubtractedSegmentAsList.Add(PartSegment);
                            }
                            for (int i = 0; i <= SubtractedSegmentAsList.Count - 1; i++)
                            {
                                TopologyLineSegment2d AnotherSegment = SubtractedSegmentAsList[i];
                                LineSegment2d OverLapingSegment = AnotherSegment.LineSegment2d.GetOverlap(GSegment.LineSegment2d, ATolerance);
                                if (OverLapingSegment != null)
                                {
                                    // Index i is still valid in SubtractedSegment because the scan
                                    // list is a copy and the loop breaks right after this removal.
                                    SubtractedSegment.RemoveAt(i);
                                    List<LineSegment2d> RestSegments = AnotherSegment.LineSegment2d.GetSubtract(OverLapingSegment);
                                    foreach (LineSegment2d Asegment in RestSegments)
                                    {
                                        SubtractedSegment.Add(new TopologyLineSegment2d { LineSegment2d = Asegment, ObjectId = AnotherSegment.ObjectId });
                                    }
                                    Changed = true;
                                    break;
                                }
                            }
                        }
                        if (SubtractedSegment.Count == 0)
                        {
                            break;
                        }
                    }
                    // Leftover pieces are stretches of the polyline that lie on no hatch boundary.
                    if (SubtractedSegment.Count > 0)
                    {
                        foreach (TopologyLineSegment2d FinalSegment in SubtractedSegment)
                        {
                            ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(FinalSegment.LineSegment2d, TopologyRules.PolylinesMustBeHatchBoundary, acTrans, CurSpace);
                            TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                            foreach (ObjectId MarkerId in TopologyMarker)
                            {
                                ATopologyRuleError.ErrorMarker.Add(MarkerId);
                            }
                            ATopologyRuleError.BadObjects.Add(FinalSegment.ObjectId);
                            MyErrors.Add(ATopologyRuleError);
                        }
                    }

                }
                M_LineSegments = null;
                G_LineSegments = null;
            }
            return MyErrors;
        }

        /// <summary>
        /// Reports polyline segments that lie on the boundaries of hatches from different layers.
        /// For each segment it counts the overlapping hatch boundary segments and remembers the
        /// layers of the first two. A segment with at least two overlaps whose first two layers
        /// differ is reported as a whole.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylineMustSplitSameLayerHatch(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 0)
            {
                List<TopologyLineSegment2d> M_LineSegments = new List<TopologyLineSegment2d>();
                foreach (ObjectId PlineId in M_PolylineObjects)
                {
                    Polyline APolyline = acTrans.GetObject(PlineId, OpenMode.ForRead) as Polyline;
                    AddLineSegmentsToColl(APolyline, ref M_LineSegments, PlineId);
                }

                List<TopologyLineSegment2d> G_LineSegments = new List<TopologyLineSegment2d>();
                foreach (ObjectId HatchId in G_HatchObjects)
                {
                    Hatch AHatch = acTrans.GetObject(HatchId, OpenMode.ForRead) as Hatch;
                    // Passes true, unlike Topology_PolylinesMustBeHatchBoundary; the Layer values
                    // compared below come from these segments.
                    AddLineSegmentsToColl(AHatch, ref G_LineSegments, true);
                }

                Autodesk.AutoCAD.Geometry.Tolerance ATolerance = new Autodesk.AutoCAD.Geometry.Tolerance(Tolerance, Tolerance);

                foreach (TopologyLineSegment2d MySegment in M_LineSegments)
                {
                    // cntr counts overlapping hatch segments, FirstLayer and SecondtLayer hold the
                    // layers of the first and second hits, and Many records that a second hit
                    // exists.
                    int cntr = 0;
                    string FirstLayer = null;
                    string SecondtLayer = null;
                    bool Many = false;
                    foreach (TopologyLineSegment2d HatchSegment in G_LineSegments)
                    {
                        LineSegment2d OverLapingSegment = MySegment.LineSegment2d.GetOverlap(HatchSegment.LineSegment2d, ATolerance);
                        if (OverLapingSegment != null)
                        {
                            cntr++;
                            if (cntr == 1)
                            {
                                FirstLayer = HatchSegment.Layer;
                            }
                            else if (cntr == 2)
                            {
                                SecondtLayer = HatchSegment.Layer;
                                Many = true;
                            }
                            else
                            {
                                // A third overlap ends the scan, so only the first two layers
                                // found are ever compared.
                                break;
                            }
                        }
                    }
                    // Example: overlaps with hatch edges on layers A and B give an error, while
                    // two overlaps both on A, or a single overlap, give none. The string
                    // comparison is by value and case-sensitive.
                    if (Many && FirstLayer != SecondtLayer)
                    {
                        // The marker covers the whole polyline segment, not just the shared
                        // stretch.
                        ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(MySegment.LineSegment2d, TopologyRules.PolylineMustSplitSameLayerHatch, acTrans, CurSpace);
                        TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                        foreach (ObjectId MarkerId in TopologyMarker)
                        {
                            ATopologyRuleError.ErrorMarker.Add(MarkerId);
                        }
                        ATopologyRuleError.BadObjects.Add(MySegment.ObjectId);
                        MyErrors.Add(ATopologyRuleError);
                    }
                }
                M_LineSegments = null;
                G_LineSegments = null;
            }
            return MyErrors;
        }

        /// <summary>
        /// Works the other way round from Topology_PolylinesMustBeHatchBoundary: hatch boundary
        /// segments are the ones cut down, and G polyline segments do the covering. Any stretch of
        /// a hatch boundary that does not lie on a polyline within Tolerance is reported. With no G
        /// polylines, every boundary segment is reported whole.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustHaveBoundaryPolylines(this ObjectIdCollection M_HatchObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> MyErrors = new HashSet<TopologyRuleError>();
            if (M_HatchObjects.Count > 0)
            {

                List<TopologyLineSegment2d> G_LineSegments = new List<TopologyLineSegment2d>();
                if (G_PolylineObjects.Count > 0)
                {
                    foreach (ObjectId PlineId in G_PolylineObjects)
                    {
                        Polyline APolyline = acTrans.GetObject(PlineId, OpenMode.ForRead) as Polyline;
                        AddLineSegmentsToColl(APolyline, ref G_LineSegments, PlineId);
                    }
                }

                List<TopologyLineSegment2d> M_LineSegments = new List<TopologyLineSegment2d>();
                foreach (ObjectId HatchId in M_HatchObjects)
                {
                    Hatch AHatch = acTrans.GetObject(HatchId, OpenMode.ForRead) as Hatch;
                    // Passes false, as Topology_PolylinesMustBeHatchBoundary does, since no layer
                    // comparison follows.
                    AddLineSegmentsToColl(AHatch, ref M_LineSegments, false);
                }

                Autodesk.AutoCAD.Geometry.Tolerance ATolerance = new Autodesk.AutoCAD.Geometry.Tolerance(Tolerance, Tolerance);

                foreach (TopologyLineSegment2d MySegment in M_LineSegments)
                {
                    List<TopologyLineSegment2d> SubtractedSegment = new List<TopologyLineSegment2d>();
                    SubtractedSegment.Add(MySegment);
                    foreach (TopologyLineSegment2d GSegment in G_LineSegments)
                    {
                        bool Changed = true;
                        while (Changed)
                        {
                            Changed = false;
                            List<TopologyLineSegment2d> SubtractedSegmentAsList = new List<TopologyLineSegment2d>();
                            foreach (TopologyLineSegment2d PartSegment in SubtractedSegment)
                            {
                                SubtractedSegmentAsList.Add(PartSegment);
                            }
                            for (int i = 0; i <= SubtractedSegmentAsList.Count - 1; i++)
                            {
                                TopologyLineSegment2d AnotherSegment = SubtractedSegmentAsList[i];
                                LineSegment2d OverLapingSegment = AnotherSegment.LineSegment2d.GetOverlap(GSegment.LineSegment2d, ATolerance);
                                if (OverLapingSegment != null)
                                {
                                    SubtractedSegment.RemoveAt(i);
                                    List<LineSegment2d> RestSegments = AnotherSegment.LineSegment2d.GetSubtract(OverLapingSegment);
                                    foreach (LineSegment2d Asegment in RestSegments)
                                    {
                                        SubtractedSegment.Add(new TopologyLineSegment2d { LineSegment2d = Asegment, ObjectId = AnotherSegment.ObjectId });
                                    }
                                    Changed = true;
                                    break;
                                }
                            }
                        }
                        if (SubtractedSegment.Count == 0)
                        {
                            break;
                        }
                    }
                    if (SubtractedSegment.Count > 0)
                    {
                        foreach (TopologyLineSegment2d FinalSegment in SubtractedSegment)
                        {
                            ObjectIdCollection TopologyMarker = DrawTopologyErrorMarker(FinalSegment.LineSegment2d, TopologyRules.HatchesMustHaveBoundaryPolylines, acTrans, CurSpace);
                            TopologyRuleError ATopologyRuleError = new TopologyRuleError();
                            foreach (ObjectId MarkerId in TopologyMarker)
                            {
                                ATopologyRuleError.ErrorMarker.Add(MarkerId);
                            }
                            // The id is the one AddLineSegmentsToColl recorded for the hatch
                            // segment, passed unchanged to each leftover piece.
                            ATopologyRuleError.BadObjects.Add(FinalSegment.ObjectId);
                            MyErrors.Add(ATopologyRuleError);
                        }

                    }

                }
                G_LineSegments = null;
                M_LineSegments = null;
            }
            return MyErrors;
        }

    }
}
