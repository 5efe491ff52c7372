using System;
using System.Collections.Generic;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
//----------------------------רשימת בדיקות טופולוגיות -----------------------------------

        public static HashSet<TopologyRuleError> Topology_PolylineMustBreakAtPoint(this Teigha.DatabaseServices.ObjectIdCollection M_PolylineObjects, Teigha.DatabaseServices.ObjectIdCollection G_PointObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {
            // Each rule returns a set of TopologyRuleError. Each error holds the marker entities
            // drawn into CurSpace and the ids of the objects at fault. An empty input gives back
            // an empty set, and nothing is drawn.
            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // Every G point block is reduced to its insertion position with Z forced to 0, so
                // the test against each polyline runs in plan only.
                Teigha.Geometry.Point3dCollection Point3dCollection_Line = new Teigha.Geometry.Point3dCollection();

                // Every id in G_PointObjects is cast to BlockReference. Any other entity type in
                // this collection throws an InvalidCastException.
                foreach (Teigha.DatabaseServices.ObjectId plineOid in G_PointObjects)
                {
                    Teigha.DatabaseServices.BlockReference B_blkRef = (Teigha.DatabaseServices.BlockReference)acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead);
                    Teigha.Geometry.Point3d blkPoint = B_blkRef.Position;
                    Point3dCollection_Line.Add(new Teigha.Geometry.Point3d(blkPoint.X, blkPoint.Y, 0));
                }

                // The same value serves as both the point tolerance and the vector tolerance of
                // the geometry Tolerance.
                Teigha.Geometry.Tolerance tole = new Teigha.Geometry.Tolerance(Tolerance, Tolerance);
                foreach (Teigha.Geometry.Point3d pt in Point3dCollection_Line)
                {
                    // This is a point-by-polyline loop, so the cost is points times polylines.
                    // Each MLINE is converted afresh on every pass of the outer loop.
                    foreach (Teigha.DatabaseServices.ObjectId m_plineOid in M_PolylineObjects)
                    {
                        Teigha.DatabaseServices.Polyline polyMin;
                        // MLINE entities are not Polylines. They are converted first, so the rest
                        // of the check can treat every master object the same way.
                        if (m_plineOid.ObjectClass.DxfName == "MLINE")
                        {
                            polyMin = GetAsNewPolyline(m_plineOid, acTrans);
                        }
                        else
                        {
                            polyMin = (Teigha.DatabaseServices.Polyline)acTrans.GetObject(m_plineOid, Teigha.DatabaseServices.OpenMode.ForRead);
                        }
                        // A point only needs to split a polyline when it lies inside it. A point
                        // on either end already counts as a break, so both ends are skipped below.
                        if (IsOnPolyline(pt, polyMin, tole))
                        {
                            // The end checks use the plain Tolerance distance, so a point within
                            // Tolerance of an end counts as a break. For example, with Tolerance
                            // 0.01, a point 0.005 from StartPoint raises no error.
                            if (polyMin.EndPoint.DistanceTo(pt) <= Tolerance)
                            {
                                continue;
                            }

                            if (polyMin.StartPoint.DistanceTo(pt) <= Tolerance)
                            {
                                continue;
                            }

                            // Create the needed display error markers and assemble them into a TopologyRuleError instance
                            Teigha.DatabaseServices.ObjectIdCollection errs = DrawTopologyErrorMarker(pt, TopologyRules.T20_M_Break_At_Point, acTrans, CurSpace);
                            TopologyRuleError err = new TopologyRuleError();
                            foreach (Teigha.DatabaseServices.ObjectId oid in errs)
                                err.ErrorMarker.Add(oid);
                            // The same point can fail on several polylines. Each one gets its own
                            // error and its own marker at that point.
                            err.BadObjects.Add(m_plineOid);
                            colErrors.Add(err);
                        }
                    }
                }
            }
            return colErrors;
        }



        public static HashSet<TopologyRuleError> Topology_PolylinesMustBeJoined(this Teigha.DatabaseServices.ObjectIdCollection M_PolylineObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            // Joining needs at least two polylines. With fewer, no pair can be compared, so the
            // result is empty.
            if (M_PolylineObjects.Count > 1)
            {
                List<StartEndPoints> startEndpoints = new List<StartEndPoints>();

                foreach (Teigha.DatabaseServices.ObjectId plineOid in M_PolylineObjects)
                {
                    Teigha.DatabaseServices.Polyline poly;
                    if (plineOid.ObjectClass.DxfName == "MLINE")
                    {
                        poly = GetAsNewPolyline(plineOid, acTrans);
                    }
                    else
                    {
                        poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    }
                    // Closed polylines have no free ends to join, so they are left out of the
                    // pairwise comparison.
                    if (!poly.Closed)
                    {
                        StartEndPoints sePoint = new StartEndPoints(poly);
                        startEndpoints.Add(sePoint);
                    }
                }

                // limPrecExc is passed by ref and is never reset here. The pairwise loop relies on
                // NotJoinedPoint to set it for each pair it compares.
                bool limPrecExc = false;
                // Each unordered pair (i, j) with i < j is visited exactly once. For example, 4
                // open polylines give 6 pairs.
                for (int i = 0, loopTo = startEndpoints.Count - 2; i <= loopTo; i++)
                {
                    for (int j = i + 1, loopTo1 = startEndpoints.Count - 1; j <= loopTo1; j++)
                    {
                        Teigha.Geometry.Point2d vtx = new Teigha.Geometry.Point2d();
                        startEndpoints[i].NotJoinedPoint(startEndpoints[j], Tolerance, ref vtx, ref limPrecExc);
                        if (limPrecExc)
                        {
                            // Create the needed display error markers and assemble them into a TopologyRuleError instance
                            Teigha.DatabaseServices.ObjectIdCollection errs = DrawTopologyErrorMarker(vtx, TopologyRules.T19_M_Must_Be_Joined, acTrans, CurSpace);
                            TopologyRuleError err = new TopologyRuleError();
                            foreach (Teigha.DatabaseServices.ObjectId oid in errs)
                                err.ErrorMarker.Add(oid);
                            // Both polylines of the pair are recorded, because the fault belongs
                            // to the pair and not to either line alone.
                            err.BadObjects.Add(startEndpoints[i].PlineObjectId);
                            err.BadObjects.Add(startEndpoints[j].PlineObjectId);
                            colErrors.Add(err);
                        }
                    }
                }
            }

            return colErrors;
        }



        // Method that check if the polylines overlap each other
        public static HashSet<TopologyRuleError> Topology_PolyLinesMustNoOverlap(this Teigha.DatabaseServices.ObjectIdCollection M_PolylineObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // Get all the line segments of the Master layer
                List<TopologyLineSegment2d> lineSegColl = new List<TopologyLineSegment2d>();
                foreach (Teigha.DatabaseServices.ObjectId plineOid in M_PolylineObjects)
                {
                    Teigha.DatabaseServices.Polyline poly;
                    if (plineOid.ObjectClass.DxfName == "MLINE")
                    {
                        poly = GetAsNewPolyline(plineOid, acTrans);
                    }
                    else
                    {
                        poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    }
                    // The segments of all master polylines go into one list, each tagged with its
                    // owner id. Overlaps are therefore found both between polylines and within a
                    // single polyline.
                    AddLineSegmentsToColl(poly, ref lineSegColl, plineOid);
                }
                // At least two segments are needed to form a pair.
                if (lineSegColl.Count > 1)
                {
                    // Try to find overlap between the line segments
                    Teigha.Geometry.Tolerance tole = new Teigha.Geometry.Tolerance(Tolerance, Tolerance);
                    for (int i = 0, loopTo = lineSegColl.Count - 1; i <= loopTo; i++)
                    {
                        // this is what we want to check
                        TopologyLineSegment2d lineSegMaster = lineSegColl[i];

                        // The last segment has no later partner to compare with. The j loop starts
                        // at i + 1, so each pair is tested once.
                        if (i < lineSegColl.Count - 1)
                        {
                            for (int j = i + 1, loopTo1 = lineSegColl.Count - 1; j <= loopTo1; j++)
                            {
                                // this is what we check it against
                                TopologyLineSegment2d lineSegSlcved = lineSegColl[j];

                                Teigha.Geometry.LineSegment2d cur = GetOverlap(lineSegMaster.LineSegment2d, lineSegSlcved.LineSegment2d, tole);
                                if (cur != null)
                                {
                                    // Create the needed display error markers and assemble them into a TopologyRuleError instance
                                    Teigha.DatabaseServices.ObjectIdCollection err_markers = DrawTopologyErrorMarker(cur, TopologyRules.t1_M_No_Overlap, acTrans, CurSpace);
                                    TopologyRuleError err = new TopologyRuleError();
                                    foreach (Teigha.DatabaseServices.ObjectId oid in err_markers)
                                        err.ErrorMarker.Add(oid);
                                    err.BadObjects.Add(lineSegSlcved.ObjectId);
                                    // When both segments belong to the same polyline, its id is
                                    // recorded only once.
                                    if (lineSegSlcved.ObjectId != lineSegMaster.ObjectId)
                                        err.BadObjects.Add(lineSegMaster.ObjectId);
                                    colErrors.Add(err);
                                }
                            }
                        }
                    }
                }
                // This only drops the local reference. The returned errors do not depend on the
                // list.
                lineSegColl = null;
            }
            return colErrors;
        }



        public static HashSet<TopologyRuleError> Topology_PolyLinesMustOverlap(this Teigha.DatabaseServices.ObjectIdCollection M_PolylineObjects, Teigha.DatabaseServices.ObjectIdCollection G_PolylineObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // Get all the line segments of the Ground layers
                List<TopologyLineSegment2d> G_lineSegColl = new List<TopologyLineSegment2d>();
                // With no G polylines, nothing is subtracted, so every master segment is reported
                // whole as not overlapping.
                if (G_PolylineObjects.Count > 0)
                {
                    foreach (Teigha.DatabaseServices.ObjectId plineOid in G_PolylineObjects)
                    {
                        Teigha.DatabaseServices.Polyline G_poly;
                        if (plineOid.ObjectClass.DxfName == "MLINE")
                        {
                            G_poly = GetAsNewPolyline(plineOid, acTrans);
                        }
                        else
                        {
                            G_poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                        }
                        AddLineSegmentsToColl(G_poly, ref G_lineSegColl, plineOid);
                    }
                }

                // Get all the line segments of the Master layer
                List<TopologyLineSegment2d> M_lineSegColl = new List<TopologyLineSegment2d>();
                foreach (Teigha.DatabaseServices.ObjectId plineOid in M_PolylineObjects)
                {
                    Teigha.DatabaseServices.Polyline M_poly;
                    if (plineOid.ObjectClass.DxfName == "MLINE")
                    {
                        M_poly = GetAsNewPolyline(plineOid, acTrans);
                    }
                    else
                    {
                        M_poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    }
                    AddLineSegmentsToColl(M_poly, ref M_lineSegColl, plineOid);
                }

                // Try to find overlap between the line segments
                Teigha.Geometry.Tolerance tole = new Teigha.Geometry.Tolerance(Tolerance, Tolerance);
                foreach (TopologyLineSegment2d lineSeg in M_lineSegColl) // For each line in the Master layer
                {
                    // Create a list for storing the segments that need to be checked
                    List<TopologyLineSegment2d> localSegments = new List<TopologyLineSegment2d>();
                    // localSegments holds the parts of this master segment that no G segment has
                    // covered so far. Whatever remains at the end is reported.
                    localSegments.Add(lineSeg);

                    // Test this line for overlaps with each line in the Ground layer
                    foreach (TopologyLineSegment2d lineSegTest in G_lineSegColl) // For each line in the Ground layer
                    {
                        bool restart = true;
                        // A covered piece is replaced by its remainders, so the scan restarts
                        // against the same G segment until no remaining piece overlaps it.
                        while (restart)
                        {
                            restart = false;
                            // As we are working with the same list, we will duplicate the list so that we can continue working with the original
                            List<TopologyLineSegment2d> loopList = new List<TopologyLineSegment2d>();
                            foreach (TopologyLineSegment2d lSeg in localSegments)
                                loopList.Add(lSeg);


                            for (int i = 0, loopTo = loopList.Count - 1; i <= loopTo; i++)
                            {
                                TopologyLineSegment2d curSeg = loopList[i];


                                // Check if there is overlap between this line we need to check and the Ground line
                                Teigha.Geometry.LineSegment2d cur = GetOverlap(curSeg.LineSegment2d, lineSegTest.LineSegment2d, tole);


                                if (cur != null)
                                {
                                    // There is overlap - generate extra line segments if needed
                                    // So, first remove the current segment from the list...
                                    localSegments.RemoveAt(i);
                                    // loopList still holds the removed segment at index i, so this
                                    // reads the piece that was just taken out of localSegments.
                                    curSeg = loopList[i];
                                    // Now find the 'remainder' line segments
                                    List<Teigha.Geometry.LineSegment2d> lineSegs = GetSubtract(curSeg.LineSegment2d, cur);

                                    // Add these new segments to the list
                                    foreach (Teigha.Geometry.LineSegment2d lsv in lineSegs)
                                        localSegments.Add(new TopologyLineSegment2d()
                                        {
                                            LineSegment2d = lsv,
                                            ObjectId = loopList[i].ObjectId
                                        });

                                    // Test this segment again against other lines in the Ground layer
                                    restart = true;
                                    break;
                                }
                            }
                        }

                        // if no overlap, then check the next Master line against the Ground layer
                    }

                    // Create a TopologyRuleError instance containing the necessary information
                    // for triggering the error dialog to update itself appropriately
                    if (localSegments.Count > 0)
                    {
                        // Each uncovered piece becomes its own error. A single master segment can
                        // therefore yield several errors and markers.
                        foreach (TopologyLineSegment2d lsv in localSegments)
                        {
                            // Create the needed display error markers and assemble them into a TopologyRuleError instance
                            Teigha.DatabaseServices.ObjectIdCollection err_markers = DrawTopologyErrorMarker(lsv.LineSegment2d, TopologyRules.T13_M_Must_Overlap_G_Poly, acTrans, CurSpace);
                            TopologyRuleError err = new TopologyRuleError();
                            foreach (Teigha.DatabaseServices.ObjectId oid in err_markers)
                                err.ErrorMarker.Add(oid);
                            err.BadObjects.Add(lsv.ObjectId);
                            colErrors.Add(err);
                        }
                    }
                }
                G_lineSegColl = null;
                M_lineSegColl = null;
            }

            return colErrors;
        }



        // Method that check if the polylines intersect each other
        public static HashSet<TopologyRuleError> Topology_PolylinesMustNoIntersect(this Teigha.DatabaseServices.ObjectIdCollection M_PolylineObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // Get all the line segments of the Master Poly
                List<TopologyLineSegment2d> lineSegColl = new List<TopologyLineSegment2d>();
                foreach (Teigha.DatabaseServices.ObjectId plineOid in M_PolylineObjects)
                {
                    Teigha.DatabaseServices.Polyline poly;
                    if (plineOid.ObjectClass.DxfName == "MLINE")
                    {
                        poly = GetAsNewPolyline(plineOid, acTrans);
                    }
                    else
                    {
                        poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    }
                    AddLineSegmentsToColl(poly, ref lineSegColl, plineOid);
                }

                // Try to find intersections between the line segments
                HashSet<TopologyLineSegmentsIntersection> intColl = LinesIntersectionPoints(lineSegColl, Tolerance, true);

                foreach (TopologyLineSegmentsIntersection tpi in intColl)
                {
                    // Create the needed display error markers and assemble them into a TopologyRuleError instance
                    Teigha.DatabaseServices.ObjectIdCollection err_markers = DrawTopologyErrorMarker(tpi.IntersectionPoint, TopologyRules.t2_M_No_Intersections, acTrans, CurSpace);
                    TopologyRuleError err = new TopologyRuleError();
                    foreach (Teigha.DatabaseServices.ObjectId oid in err_markers)
                        err.ErrorMarker.Add(oid);
                    // Both ids taken from the intersection record are added to BadObjects.
                    err.BadObjects.Add(tpi.M_PolylineObjectId);
                    err.BadObjects.Add(tpi.G_PolylineObjectId);
                    colErrors.Add(err);
                }

                lineSegColl = null;
            }

            return colErrors;
        }



        // Method that check if the polylines self-intersect themselves
        public static HashSet<TopologyRuleError> Topology_PolylineCannotSelfIntersect(this Teigha.DatabaseServices.ObjectIdCollection M_PolylineObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                foreach (Teigha.DatabaseServices.ObjectId plineOid in M_PolylineObjects)
                {

                    // The segment list is rebuilt for each polyline, so only crossings within that
                    // one polyline are found here.
                    List<TopologyLineSegment2d> lineSegColl = new List<TopologyLineSegment2d>();

                    Teigha.DatabaseServices.Polyline poly;
                    if (plineOid.ObjectClass.DxfName == "MLINE")
                    {
                        poly = GetAsNewPolyline(plineOid, acTrans);
                    }
                    else
                    {
                        poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    }
                    AddLineSegmentsToColl(poly, ref lineSegColl, plineOid);

                    // Try to find self-intersection between the line segments
                    HashSet<TopologyLineSegmentsIntersection> intColl = LinesIntersectionPoints(lineSegColl, Tolerance, true);

                    foreach (TopologyLineSegmentsIntersection tpi in intColl)
                    {
                        // Create the needed display error markers and assemble them into a TopologyRuleError instance
                        Teigha.DatabaseServices.ObjectIdCollection err_markers = DrawTopologyErrorMarker(tpi.IntersectionPoint, TopologyRules.t10_M_Cannot_Self_Intersect, acTrans, CurSpace);
                        TopologyRuleError err = new TopologyRuleError();
                        foreach (Teigha.DatabaseServices.ObjectId oid in err_markers)
                            err.ErrorMarker.Add(oid);
                        err.BadObjects.Add(tpi.M_PolylineObjectId);
                        colErrors.Add(err);
                    }
                }
            }

            return colErrors;
        }



        public static HashSet<TopologyRuleError> Topology_PolylinesCannotHaveFreeEnds(this Teigha.DatabaseServices.ObjectIdCollection M_PolylineObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                Teigha.Geometry.Tolerance tole = new Teigha.Geometry.Tolerance(Tolerance, Tolerance);

                // Check each polyline to see if its endpoints are connected to some other
                // polyline's endpoint or to the middle of any other polyline
                foreach (Teigha.DatabaseServices.ObjectId plineOid in M_PolylineObjects)
                {
                    Teigha.DatabaseServices.Polyline poly;
                    if (plineOid.ObjectClass.DxfName == "MLINE")
                    {
                        poly = GetAsNewPolyline(plineOid, acTrans);
                    }
                    else
                    {
                        poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    }
                    // A closed polyline has no free ends, so it is skipped entirely.
                    if (!poly.Closed)
                    {
                        Teigha.Geometry.Point3d testPtA = poly.StartPoint;
                        Teigha.Geometry.Point3d testPtB = poly.EndPoint;
                        Teigha.Geometry.Point2d p2dA = new Teigha.Geometry.Point2d(testPtA.X, testPtA.Y);
                        Teigha.Geometry.Point2d p2dB = new Teigha.Geometry.Point2d(testPtB.X, testPtB.Y);
                        bool foundConnectionA = false;
                        bool foundConnectionB = false;
                        // If there are 4 or more vertices, check the polyline's own line segments for a connection
                        if (poly.NumberOfVertices >= 4)
                        {
                            for (int i = 0, loopTo = poly.NumberOfVertices - 1; i <= loopTo; i++)
                            {
                                var st = poly.GetSegmentType(i);
                                if (st == Teigha.DatabaseServices.SegmentType.Line)
                                {
                                    Teigha.Geometry.Curve2d curve2d = poly.GetLineSegment2dAt(i);
                                    // The first segment is tested only for the far end, since it
                                    // always contains the start point. The segment at
                                    // NumberOfVertices - 2 is the last one, and it always contains
                                    // the end point, so it is tested only for the start.
                                    if (i == 0)
                                    {
                                        if (curve2d.IsOn(p2dB, tole))
                                            foundConnectionB = true;
                                    }
                                    else if (i == poly.NumberOfVertices - 2)
                                    {
                                        if (curve2d.IsOn(p2dA, tole))
                                            foundConnectionA = true;
                                    }
                                    else
                                    {
                                        if (curve2d.IsOn(p2dB, tole))
                                            foundConnectionB = true;
                                        if (curve2d.IsOn(p2dA, tole))
                                            foundConnectionA = true;
                                    }
                                }
                            }
                        }

                        // Check every other polyline's endpoints 
                        foreach (Teigha.DatabaseServices.ObjectId plineOtherOid in M_PolylineObjects)
                        {
                            // Once both ends are connected, no further polylines need to be
                            // opened.
                            if (foundConnectionA & foundConnectionB)
                                break; // At this point we can stop checking: we found connections to both endpoints!

                            if (!(plineOid.Equals(plineOtherOid)))
                            {
                                Teigha.DatabaseServices.Polyline otherPoly;
                                if (plineOtherOid.ObjectClass.DxfName == "MLINE")
                                {
                                    otherPoly = GetAsNewPolyline(plineOtherOid, acTrans);
                                }
                                else
                                {
                                    otherPoly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOtherOid, Teigha.DatabaseServices.OpenMode.ForRead));
                                }
                                // IsOnPolyline accepts a hit anywhere along the other polyline, so
                                // an end that lands mid-line on another polyline is connected.
                                if (IsOnPolyline(testPtA, otherPoly, tole))
                                    foundConnectionA = true;
                                if (IsOnPolyline(testPtB, otherPoly, tole))
                                    foundConnectionB = true;
                            }
                        }

                        // Each unconnected end gets its own error, so one polyline can produce two
                        // errors.
                        if (!foundConnectionA)
                        {
                            // Here, we did not find a connecting endpoint or polyline: mark this point as erroneous
                            Teigha.DatabaseServices.ObjectIdCollection errors = DrawTopologyErrorMarker(testPtA, TopologyRules.t3_M_Cannot_Have_Free_Ends, acTrans, CurSpace);
                            TopologyRuleError err = new TopologyRuleError();
                            foreach (Teigha.DatabaseServices.ObjectId oid in errors)
                                err.ErrorMarker.Add(oid);
                            err.BadObjects.Add(plineOid);
                            colErrors.Add(err);
                        }

                        if (!foundConnectionB)
                        {
                            // Here, we did not find a connecting endpoint or polyline: mark this point as erroneous
                            Teigha.DatabaseServices.ObjectIdCollection errors = DrawTopologyErrorMarker(testPtB, TopologyRules.t3_M_Cannot_Have_Free_Ends, acTrans, CurSpace);
                            TopologyRuleError err = new TopologyRuleError();
                            foreach (Teigha.DatabaseServices.ObjectId oid in errors)
                                err.ErrorMarker.Add(oid);
                            err.BadObjects.Add(plineOid);
                            colErrors.Add(err);
                        }
                    }
                }
            }

            return colErrors;
        }



        public static HashSet<TopologyRuleError> Topology_PolylinesMustBeHatchBoundary(this Teigha.DatabaseServices.ObjectIdCollection M_PolylineObjects, Teigha.DatabaseServices.ObjectIdCollection G_HatchObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // Get all the line segments of the Master & Ground layers
                List<TopologyLineSegment2d> lineSegMastrColl = new List<TopologyLineSegment2d>();
                foreach (Teigha.DatabaseServices.ObjectId plineOid in M_PolylineObjects)
                {
                    // In this rule every master id is cast straight to Polyline, with no MLINE
                    // conversion.
                    Teigha.DatabaseServices.Polyline poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    AddLineSegmentsToColl(poly, ref lineSegMastrColl, plineOid);
                }


                List<TopologyLineSegment2d> lineSegHatchColl = new List<TopologyLineSegment2d>();
                foreach (Teigha.DatabaseServices.ObjectId plineOid in G_HatchObjects)
                {
                    Teigha.DatabaseServices.Hatch hatch = (Teigha.DatabaseServices.Hatch)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    // The false flag is passed to the hatch segment extraction here. The split
                    // rule below passes true.
                    AddLineSegmentsToColl(hatch, ref lineSegHatchColl, false);
                }




                // Try to find overlap between the line segments
                Teigha.Geometry.Tolerance tole = new Teigha.Geometry.Tolerance(Tolerance, Tolerance);

                // For each line in the Master layer
                foreach (TopologyLineSegment2d lineSeg in lineSegMastrColl)
                {
                    // Create a list for storing the segments that need to be checked
                    List<TopologyLineSegment2d> localSegments = new List<TopologyLineSegment2d>();
                    localSegments.Add(lineSeg);

                    // Test this line for overlaps with each line in the Ground layer
                    foreach (TopologyLineSegment2d lineSegTest in lineSegHatchColl)
                    {
                        // For each line in the Ground layer
                        bool restart = true;
                        while (restart)
                        {
                            restart = false;
                            // As we are working with the same list, we will duplicate the list so that we can continue working with the original
                            List<TopologyLineSegment2d> loopList = new List<TopologyLineSegment2d>();
                            foreach (TopologyLineSegment2d lSeg in localSegments)
                                loopList.Add(lSeg);
                            for (int i = 0, loopTo1 = loopList.Count - 1; i <= loopTo1; i++)
                            {
                                TopologyLineSegment2d curSeg = loopList[i];

                                // Check if there is overlap between this line we need to check and the Ground line
                                Teigha.Geometry.LineSegment2d cur = GetOverlap(curSeg.LineSegment2d, lineSegTest.LineSegment2d, tole);

                                if (cur != null)
                                {
                                    // There is overlap - generate extra line segments if needed
                                    // So, first remove the current segment from the list...
                                    localSegments.RemoveAt(i);
                                    curSeg = loopList[i];
                                    // Now find the 'remainder' line segments
                                    List<Teigha.Geometry.LineSegment2d> lineSegs = GetSubtract(curSeg.LineSegment2d, cur);

                                    // Add these new segments to the list
                                    foreach (Teigha.Geometry.LineSegment2d lsv in lineSegs)
                                        localSegments.Add(new TopologyLineSegment2d()
                                        {
                                            LineSegment2d = lsv,
                                            ObjectId = loopList[i].ObjectId
                                        });

                                    // Test this segment again against other lines in the Ground layer
                                    restart = true;
                                    break;
                                }
                            }
                        }

                        // if no overlap, then check the next Master line against the Ground layer
                    }

                    // Create a TopologyRuleError instance containing the necessary information
                    // for triggering the error dialog to update itself appropriately
                    if (localSegments.Count > 0)
                    {
                        foreach (TopologyLineSegment2d lsv in localSegments)
                        {
                            // Create the needed display error markers and assemble them into a TopologyRuleError instance
                            Teigha.DatabaseServices.ObjectIdCollection err_markers = DrawTopologyErrorMarker(lsv.LineSegment2d, TopologyRules.t11_M_Must_Be_Closed_Polyline, acTrans, CurSpace);
                            TopologyRuleError err = new TopologyRuleError();
                            foreach (Teigha.DatabaseServices.ObjectId oid in err_markers)
                                err.ErrorMarker.Add(oid);
                            err.BadObjects.Add(lsv.ObjectId);
                            colErrors.Add(err);
                        }
                    }
                }

                lineSegHatchColl = null;
                lineSegMastrColl = null;
            }

            return colErrors;
        }





        public static HashSet<TopologyRuleError> Topology_PolylineMustSplitSameLayerHatch(this Teigha.DatabaseServices.ObjectIdCollection M_PolylineObjects, Teigha.DatabaseServices.ObjectIdCollection G_HatchObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // Get all the line segments of the Master & Ground layers
                List<TopologyLineSegment2d> lineSegMastrColl = new List<TopologyLineSegment2d>();
                foreach (Teigha.DatabaseServices.ObjectId plineOid in M_PolylineObjects)
                {
                    Teigha.DatabaseServices.Polyline poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    AddLineSegmentsToColl(poly, ref lineSegMastrColl, plineOid);
                }


                List<TopologyLineSegment2d> lineSegHatchColl = new List<TopologyLineSegment2d>();

                // Create a Hatch boundry
                foreach (Teigha.DatabaseServices.ObjectId plineOid in G_HatchObjects)
                {
                    Teigha.DatabaseServices.Hatch hatch = (Teigha.DatabaseServices.Hatch)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    AddLineSegmentsToColl(hatch, ref lineSegHatchColl, true);
                }



                // Try to find overlap between the line segments
                Teigha.Geometry.Tolerance tole = new Teigha.Geometry.Tolerance(Tolerance, Tolerance);

                // For each line in the Master layer
                foreach (TopologyLineSegment2d lineSeg in lineSegMastrColl)

                {
                    // The split rule counts how many hatch boundary segments overlap this master
                    // segment, keeping the layers of the first two. It stops at a third.
                    int cntr = 0;
                    string layer0 = null;
                    string layer1 = null;
                    bool doError = false;

                    // Test this line for overlaps with each line in the Ground layer
                    foreach (TopologyLineSegment2d lineSegTest in lineSegHatchColl)
                    {
                        // Check if there is overlap between this line we need to check and the Ground line
                        Teigha.Geometry.LineSegment2d cur = GetOverlap(lineSeg.LineSegment2d, lineSegTest.LineSegment2d, tole);

                        if (cur != null)
                        {
                            cntr += 1;
                            if (cntr == 1)
                            {
                                layer0 = lineSegTest.Layer;
                            }
                            else if (cntr == 2)
                            {
                                layer1 = lineSegTest.Layer;
                                doError = true;
                            }
                            else
                                break;
                        }
                    }

                    // Create a TopologyRuleError instance containing the necessary information
                    // for triggering the error dialog to update itself appropriately
                    if (doError & layer0 != layer1)
                    {
                        // Create the needed display error markers and assemble them into a TopologyRuleError instance
                        Teigha.DatabaseServices.ObjectIdCollection err_markers = DrawTopologyErrorMarker(lineSeg.LineSegment2d, TopologyRules.t22_M_Must_Split_Same_Layer_Hatch, acTrans, CurSpace);
                        TopologyRuleError err = new TopologyRuleError();
                        foreach (Teigha.DatabaseServices.ObjectId oid in err_markers)
                            err.ErrorMarker.Add(oid);
                        // The whole master segment is marked, not just the overlapping part.
                        err.BadObjects.Add(lineSeg.ObjectId);
                        colErrors.Add(err);
                    }
                }
                lineSegHatchColl = null;
                lineSegMastrColl = null;
            }

            return colErrors;
        }


        public static HashSet<TopologyRuleError> Topology_HathesMustHaveBoundaryPolylines(this Teigha.DatabaseServices.ObjectIdCollection M_HatchObjects, Teigha.DatabaseServices.ObjectIdCollection G_PolylineObjects, double Tolerance, Teigha.DatabaseServices.Transaction acTrans, Teigha.DatabaseServices.BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> colErrors = new HashSet<TopologyRuleError>();

            if (M_HatchObjects.Count > 0)
            {
                // Get all the line segments of the Master & Ground layers
                List<TopologyLineSegment2d> lineSegColl = new List<TopologyLineSegment2d>();

                // With no G polylines, every hatch boundary segment stays uncovered and is
                // reported.
                if (G_PolylineObjects.Count > 0)
                {
                    // Get all the line segments of the Ground layers
                    foreach (Teigha.DatabaseServices.ObjectId plineOid in G_PolylineObjects)
                    {
                        Teigha.DatabaseServices.Polyline poly = (Teigha.DatabaseServices.Polyline)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                        AddLineSegmentsToColl(poly, ref lineSegColl, plineOid);
                    }
                }
                // Create a Hatch boundry
                List<TopologyLineSegment2d> lineSegHatchColl = new List<TopologyLineSegment2d>();
                foreach (Teigha.DatabaseServices.ObjectId plineOid in M_HatchObjects)
                {
                    Teigha.DatabaseServices.Hatch hatch = (Teigha.DatabaseServices.Hatch)(acTrans.GetObject(plineOid, Teigha.DatabaseServices.OpenMode.ForRead));
                    AddLineSegmentsToColl(hatch, ref lineSegHatchColl, false);
                }

                // Try to find overlap between the line segments
                Teigha.Geometry.Tolerance tole = new Teigha.Geometry.Tolerance(Tolerance, Tolerance);

                // For each line in the Master layer
                foreach (TopologyLineSegment2d lineSeg in lineSegHatchColl)

                {

                    // Create a list for storing the segments that need to be checked
                    List<TopologyLineSegment2d> localSegments = new List<TopologyLineSegment2d>();
                    localSegments.Add(lineSeg);

                    // Test this line for overlaps with each line in the Ground layer
                    foreach (TopologyLineSegment2d lineSegTest in lineSegColl)
                    {
                        // For each line in the Ground layer
                        bool restart = true;
                        while (restart)
                        {
                            restart = false;
                            // As we are working with the same list, we will duplicate the list so that we can continue working with the original
                            List<TopologyLineSegment2d> loopList = new List<TopologyLineSegment2d>();
                            foreach (TopologyLineSegment2d lSeg in localSegments)
                                loopList.Add(lSeg);

                            for (int i = 0, loopTo1 = loopList.Count - 1; i <= loopTo1; i++)
                            {
                                TopologyLineSegment2d curSeg = loopList[i];

                                // Check if there is overlap between this line we need to check and the Ground line
                                Teigha.Geometry.LineSegment2d cur = GetOverlap(curSeg.LineSegment2d, lineSegTest.LineSegment2d, tole);

                                if (cur != null)
                                {
                                    // There is overlap - generate extra line segments if needed
                                    // So, first remove the current segment from the list...
                                    localSegments.RemoveAt(i);
                                    curSeg = loopList[i];
                                    // Now find the 'remainder' line segments
                                    List<Teigha.Geometry.LineSegment2d> lineSegs = GetSubtract(curSeg.LineSegment2d, cur);

                                    // Add these new segments to the list
                                    foreach (Teigha.Geometry.LineSegment2d lsv in lineSegs)
                                        localSegments.Add(new TopologyLineSegment2d()
                                        {
                                            LineSegment2d = lsv,
                                            ObjectId = loopList[i].ObjectId
                                        });

                                    // Test this segment again against other lines in the Ground layer
                                    restart = true;
                                    break;
                                }
                            }
                        }

                        // if no overlap, then check the next Master line against the Ground layer
                    }

                    // Create a TopologyRuleError instance containing the necessary information
                    // for triggering the error dialog to update itself appropriately
                    if (localSegments.Count > 0)
                    {
                        foreach (TopologyLineSegment2d lsv in localSegments)
                        {
                            // Create the needed display error markers and assemble them into a TopologyRuleError instance
                            Teigha.DatabaseServices.ObjectIdCollection err_markers = DrawTopologyErrorMarker(lsv.LineSegment2d, TopologyRules.t4_M_Hatch_Boundary_Polyline, acTrans, CurSpace);
                            TopologyRuleError err = new TopologyRuleError();
                            foreach (Teigha.DatabaseServices.ObjectId oid in err_markers)
                                err.ErrorMarker.Add(oid);
                            err.BadObjects.Add(lsv.ObjectId);
                            colErrors.Add(err);
                        }
                    }
                }
                lineSegColl = null;
                lineSegHatchColl = null;
            }

            return colErrors;
        }

    }
}
