/*
 * Runs topology checks on CAD polylines, each one an extension method on a collection of polyline
 * ids that reads entities through the caller's open transaction and returns a set of rule errors.
 * Every method follows the same path: it opens each id, breaks the geometry into points, end
 * points or 2D line segments tagged with their source id, and compares them pairwise or against a
 * second collection within the given tolerance. For each violation it calls
 * DrawTopologyErrorMarker with CurSpace and acTrans. Each error then pairs the marker ids that
 * call returns with the ids of the offending polylines. Most methods turn MLINE entities into a
 * new polyline with GetAsNewPolyline; R23 and R24 cast every id straight to Polyline. The methods
 * share no state with each other, so they can be called in any order within one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        // R10.	M objektas turi būti perskeltas taške, pažymėtame kaip defektas.
        public static HashSet<TopologyRuleError> Topology_PolylineMustBreakAtPoint(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_PointObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            // Stays empty and is returned as is when there are no M polylines or no G points.
            HashSet<TopologyRuleError> ret = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // Only the X and Y of each G insertion point are kept, with Z set to 0. Every G id
                // must be a BlockReference, or the cast below throws.
                Point3dCollection pts = new Point3dCollection();

                foreach (ObjectId acObjId in G_PointObjects)
                {
                    BlockReference acEnt = (BlockReference)acTrans.GetObject(acObjId, OpenMode.ForRead);

                    Point3d ptemp = acEnt.Position;

                    pts.Add(new Point3d(ptemp.X, ptemp.Y, 0));
                }

                // The same value serves as both point and vector tolerance for the on-curve test,
                // while the end-point exclusion below compares raw distances against it.
                Tolerance totWork = new Tolerance(Tolerance, Tolerance);

                // Every point is tested against every polyline, so a point lying on two polylines
                // yields two separate errors, one per polyline.
                foreach (Point3d pt in pts)
                {
                    foreach (ObjectId plyId in M_PolylineObjects)
                    {
                        Polyline acPoly;

                        // MLINE entities are converted to a new polyline for the test; any other
                        // id is cast directly and must be a polyline.
                        if (plyId.ObjectClass.DxfName == "MLINE")
                            acPoly = plyId.GetAsNewPolyline(acTrans);
                        else
                            acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);

                        // A point on the polyline that is not one of its ends means the line runs
                        // through it without being split there. Example with tolerance 0.01 and a
                        // polyline (0,0)-(10,0): a point at (5,0) is reported, while a point at
                        // (10.005,0) is within 0.01 of the end point and skipped.
                        if (IsOnPolyline(pt, acPoly, totWork) == true)
                        {
                            if (acPoly.EndPoint.DistanceTo(pt) <= Tolerance)
                                continue;

                            if (acPoly.StartPoint.DistanceTo(pt) <= Tolerance)
                                continue;

                            // The marker is drawn at the point, and the single offending polyline
                            // id is recorded with it.
                            ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(pt, TopologyRules.R10, acTrans, CurSpace);

                            TopologyRuleError errorObj = new TopologyRuleError();

                            foreach (ObjectId id in errorMarkersOC)
                            {
                                errorObj.ErrorMarker.Add(id);
                            }

                            errorObj.BadObjects.Add(plyId);

                            ret.Add(errorObj);
                        }
                    }
                }
            }

            return ret;
        }


        // R12.	M objektai turi būti perskelti lygiai kaip jungiamieji** vieno iš jų galo taške, pažymėtame kaip defektas.
        public static HashSet<TopologyRuleError> Topology_PolylinesMustBeJoined(this ObjectIdCollection M_PolylineObjects,  double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ret = new HashSet<TopologyRuleError>();

            // At least two polylines are needed to form a pair.
            if (M_PolylineObjects.Count > 1)
            {
                List<StartEndPoints> seps = new List<StartEndPoints>();

                foreach (ObjectId plyId in M_PolylineObjects)
                {
                    Polyline acPoly;

                    if (plyId.ObjectClass.DxfName == "MLINE")
                        acPoly = plyId.GetAsNewPolyline(acTrans);
                    else
                        acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);

                    // Closed polylines have no free ends, so only open ones enter the end-point
                    // list and can take part in a pair.
                    if (acPoly.Closed == false)
                    {
                        StartEndPoints sp = new StartEndPoints(acPoly);

                        seps.Add(sp);
                    }
                }

                Point2d ptND;
                // bND is declared once for all pairs and is changed only through NotJoinedPoint.
                bool bND = false;

                // Each unordered pair of open polylines is checked once: with three of them the
                // pairs are (0,1), (0,2) and (1,2).
                for (int j=0; j <= (seps.Count)-2; j++)
                {
                    for (int k=j+1; k <= (seps.Count) - 1; k++)
                    {
                        // ptND is rebuilt for every pair, so a point from an earlier pair is not
                        // handed in again.
                        ptND = new Point2d();
                        // NotJoinedPoint fills ptND and bND through ref; when bND comes back true,
                        // ptND is where the marker is drawn.
                        seps[j].NotJoinedPoint(seps[k], Tolerance, ref ptND, ref bND);


                        if (bND == true)
                        {
                            ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(ptND, TopologyRules.R12, acTrans, CurSpace);

                            TopologyRuleError errorObj = new TopologyRuleError();

                            foreach (ObjectId id in errorMarkersOC)
                            {
                                errorObj.ErrorMarker.Add(id);
                            }

                            // Both polylines of the pair are recorded, the lower list index first.
                            errorObj.BadObjects.Add(seps[j].PlineObjectId);
                            errorObj.BadObjects.Add(seps[k].PlineObjectId);

                            ret.Add(errorObj);
                        }
                    }
                }
            }


            return ret;
        }



        // R13.	M objektai neturi persidengti bendrojoje erdvėje.
        // the returned HashSet will have TopologyRuleError-s, each containing ErrorMarker (ObjectIdCollection) and 2 (indexes 0 and 1) instances of Bad polyline (ObjectIds)
        public static HashSet<TopologyRuleError> Topology_PolyLinesMustNoOverlap(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ret = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // Segments from all M polylines go into one list, each tagged with its polyline
                // id. Because of this, overlaps between two polylines and between segments of the
                // same polyline are both found.
                List<TopologyLineSegment2d> o_lines = new List<TopologyLineSegment2d>();

                foreach (ObjectId plyId in M_PolylineObjects)
                {
                    Polyline acPoly;

                    if (plyId.ObjectClass.DxfName == "MLINE")
                        acPoly = plyId.GetAsNewPolyline(acTrans);
                    else
                        acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);

                    AddLineSegmentsToColl(acPoly, ref o_lines, plyId);
                }


                // A single segment has nothing to overlap with, so no pairs are compared.
                if (o_lines.Count > 1)
                {
                    List<Tuple<TopologyLineSegment2d, TopologyLineSegment2d, LineSegment2d>> ovrlps = new List<Tuple<TopologyLineSegment2d, TopologyLineSegment2d, LineSegment2d>>();

                    Tolerance totWork = new Tolerance(Tolerance, Tolerance);

                    // Every unordered pair of segments is compared once. Overlaps are collected
                    // first, and markers are drawn only after the whole scan.
                    for (int j = 0; j <= (o_lines.Count) - 1; j++)
                    {
                        TopologyLineSegment2d tls2d_j = o_lines[j];

                        if (j < (o_lines.Count) - 1)
                        {
                            for (int k = j + 1; k <= (o_lines.Count) - 1; k++)
                            {
                                TopologyLineSegment2d tls2d_k = o_lines[k];

                                // A non-null result is the shared stretch of the two segments, and
                                // that stretch, not a point, is what the marker is drawn from.
                                LineSegment2d overlap = GetOverlap(tls2d_j.LineSegment2d, tls2d_k.LineSegment2d, totWork);

                                if (overlap != null)
                                {
                                    ovrlps.Add(new Tuple<TopologyLineSegment2d, TopologyLineSegment2d, LineSegment2d>(tls2d_j, tls2d_k, overlap));
                                }
                            }
                        }
                    }

                    foreach (Tuple<TopologyLineSegment2d, TopologyLineSegment2d, LineSegment2d> tpl in ovrlps)
                    {

                        ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(tpl.Item3, TopologyRules.R13, acTrans, CurSpace);

                        TopologyRuleError errorObj = new TopologyRuleError();

                        foreach (ObjectId id in errorMarkersOC)
                        {
                            errorObj.ErrorMarker.Add(id);
                        }

                        // When both segments come from the same polyline, the id is added once. A
                        // self-overlap error therefore carries one bad object, and an overlap
                        // between two polylines carries two.
                        errorObj.BadObjects.Add(tpl.Item2.ObjectId);

                        if (tpl.Item2.ObjectId != tpl.Item1.ObjectId)
                            errorObj.BadObjects.Add(tpl.Item1.ObjectId);

                        ret.Add(errorObj);
                    }
                }

                o_lines = null;
            }

            return ret;
        }


        // R17p.	G objektai turi persidengti su M arba kitu G objektų dalimis bendrojoje erdvėje.
        // the returned HashSet will have TopologyRuleError-s, each containing ErrorMarker (ObjectIdCollection) and 2 (indexes 0 and 1) instances of Bad polyline (ObjectIds)
        public static HashSet<TopologyRuleError> Topology_PolyLinesMustOverlap(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ret = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // o_lines holds the G segments that may cover the M segments. When G is empty it
                // stays empty, and every M segment is later reported whole.
                List<TopologyLineSegment2d> o_lines = new List<TopologyLineSegment2d>();

                if (G_PolylineObjects.Count > 0)
                {
                    foreach (ObjectId plyId in G_PolylineObjects)
                    {
                        Polyline acPoly;

                        if (plyId.ObjectClass.DxfName == "MLINE")
                            acPoly = plyId.GetAsNewPolyline(acTrans);
                        else
                            acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);

                        AddLineSegmentsToColl(acPoly, ref o_lines, plyId);
                    }
                }

                List<TopologyLineSegment2d> m_lines = new List<TopologyLineSegment2d>();

                foreach (ObjectId plyId in M_PolylineObjects)
                {
                    Polyline acPoly;

                    if (plyId.ObjectClass.DxfName == "MLINE")
                        acPoly = plyId.GetAsNewPolyline(acTrans);
                    else
                        acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);

                    AddLineSegmentsToColl(acPoly, ref m_lines, plyId);
                }

                // A single tolerance object is shared by every GetOverlap call below.
                Tolerance totWork = new Tolerance(Tolerance, Tolerance);

                // res starts as the whole M segment and is cut down by every G segment that
                // overlaps it. What is left at the end is the part of the M segment that no G
                // segment covers.
                foreach (TopologyLineSegment2d tlSeg2D in m_lines) // m_lines
                {
                    List<TopologyLineSegment2d> res = new List<TopologyLineSegment2d>();

                    res.Add(tlSeg2D);

                    foreach (TopologyLineSegment2d seg2D in o_lines)
                    {
                        // The do-while repeats the scan against the same G segment until no piece
                        // in res overlaps it, because replacing one piece changes res and its
                        // indexes.
                        bool restart;

                        do
                        {
                            restart = false;

                            // res2 is a snapshot of res taken before any change, so at the first
                            // overlap, index j points to the same piece in both lists. The break
                            // right after the first change keeps that alignment valid.
                            List<TopologyLineSegment2d> res2 = new List<TopologyLineSegment2d>();

                            foreach (TopologyLineSegment2d t2L in res)
                            {
                                res2.Add(t2L);
                            }

                            for (int j = 0; j <= (res2.Count) - 1; j++)
                            {
                                TopologyLineSegment2d t2L = res2[j];

                                // Each remaining piece is compared with the current G segment;
                                // seg2D stays fixed for the whole do-while.
                                LineSegment2d overlap = GetOverlap(t2L.LineSegment2d, seg2D.LineSegment2d, totWork);

                                if (overlap != null)
                                {
                                    // The overlapping piece is removed and replaced by what
                                    // GetSubtract returns for it once the overlap is taken out,
                                    // and the new pieces keep the M polyline's id. The loop ends
                                    // only when none of those results overlap seg2D within
                                    // tolerance.
                                    res.RemoveAt(j);

                                    t2L = res2[j];

                                    List<LineSegment2d> subtRes = GetSubtract(t2L.LineSegment2d, overlap);

                                    foreach (LineSegment2d ls2D in subtRes)
                                    {
                                        res.Add(new TopologyLineSegment2d { LineSegment2d = ls2D, ObjectId = res2[j].ObjectId });
                                    }

                                    restart = true;
                                    break;
                                }
                            }
                        } while (restart);
                    }

                    // Each uncovered piece becomes its own error, so one M segment can produce
                    // several errors, one per uncovered stretch.
                    if (res.Count > 0)
                    {
                        foreach (TopologyLineSegment2d t2L in res)
                        {
                            ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(t2L.LineSegment2d, TopologyRules.R17, acTrans, CurSpace);

                            TopologyRuleError errorObj = new TopologyRuleError();

                            foreach (ObjectId id in errorMarkersOC)
                            {
                                errorObj.ErrorMarker.Add(id);
                            }

                            errorObj.BadObjects.Add(t2L.ObjectId);

                            ret.Add(errorObj);
                        }
                    }
                }

                o_lines = null;
                m_lines = null;
            }

            return ret;
        }


        // R2.	Linijos neturi savęs kirsti.
        // the returned HashSet will have TopologyRuleError-s, each containing ErrorMarker (ObjectIdCollection) and 2 (indexes 0 and 1) instances of Bad polyline (ObjectIds)
        public static HashSet<TopologyRuleError> Topology_PolylinesMustNoIntersect(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ret = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // All segments of all M polylines go into one list, so the intersection search
                // sees the segments of every polyline together.
                List<TopologyLineSegment2d> o_lines = new List<TopologyLineSegment2d>();

                foreach (ObjectId plyId in M_PolylineObjects)
                {
                    Polyline acPoly;

                    if (plyId.ObjectClass.DxfName == "MLINE")
                        acPoly = plyId.GetAsNewPolyline(acTrans);
                    else
                        acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);

                    AddLineSegmentsToColl(acPoly, ref o_lines, plyId);
                }

                // Each intersection found is reported with both ids it carries, M_PolylineObjectId
                // first and then G_PolylineObjectId, even though here both come from the same M
                // collection.
                HashSet<TopologyLineSegmentsIntersection> LineIntersects = LinesIntersectionPoints(o_lines, Tolerance, true);

                foreach (TopologyLineSegmentsIntersection tlsi in LineIntersects)
                {
                    ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(tlsi.IntersectionPoint, TopologyRules.R2, acTrans, CurSpace);

                    TopologyRuleError errorObj = new TopologyRuleError();

                    foreach (ObjectId id in errorMarkersOC)
                    {
                        errorObj.ErrorMarker.Add(id);
                    }

                    errorObj.BadObjects.Add(tlsi.M_PolylineObjectId);
                    errorObj.BadObjects.Add(tlsi.G_PolylineObjectId);

                    ret.Add(errorObj);
                }

                o_lines = null;
            }

            return ret;
        }


        // R10p.	M objektai neturi kirsti savęs.
        // the returned HashSet will have TopologyRuleError-s, each containing ErrorMarker (ObjectIdCollection) and 1 (indexes 0, only one element) instance of Bad polyline (ObjectIds)
        public static HashSet<TopologyRuleError> Topology_PolylineCannotSelfIntersect(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ret = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                foreach (ObjectId plyId in M_PolylineObjects)
                {
                    // A fresh list for each polyline limits the intersection search to that
                    // polyline's own segments, so crossings between different polylines are not
                    // reported by this rule.
                    List<TopologyLineSegment2d> o_lines = new List<TopologyLineSegment2d>();

                    Polyline acPoly;

                    if (plyId.ObjectClass.DxfName == "MLINE")
                        acPoly = plyId.GetAsNewPolyline(acTrans);
                    else
                        acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);

                    AddLineSegmentsToColl(acPoly, ref o_lines, plyId);

                    HashSet<TopologyLineSegmentsIntersection> LineIntersects = LinesIntersectionPoints(o_lines, Tolerance, true);

                    foreach (TopologyLineSegmentsIntersection tlsi in LineIntersects)
                    {
                        ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(tlsi.IntersectionPoint, TopologyRules.R10p, acTrans, CurSpace);

                        TopologyRuleError errorObj = new TopologyRuleError();

                        foreach (ObjectId id in errorMarkersOC)
                        {
                            errorObj.ErrorMarker.Add(id);
                        }

                        // Only the M id of the intersection is recorded, giving one bad object per
                        // error.
                        errorObj.BadObjects.Add(tlsi.M_PolylineObjectId);

                        ret.Add(errorObj);
                    }
                }
            }

            return ret;
        }



        // *Jungiamasis objektas – tai objektas, naudojamas jungimo reikalavimams nustatyti. 
        // Pavyzdžiui: keliui yra nustatytas R3 reikalavimas – galai visada privalo būti įsiremę į kelio mazgą. Šiuo atveju 
        // jungiamieji objektai bus: kelio mazgas ir kelio ašis.
        
        // R3.	Visi linijos galai turi būti įsiremę į jungiamajį* objektą.
        // the returned HashSet will have TopologyRuleError-s, each containing ErrorMarker (ObjectIdCollection) and 1 (indexes 0, only one element) instance of Bad polyline (ObjectIds)
        public static HashSet<TopologyRuleError> Topology_PolylinesCannotHaveFreeEnds(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            // the main problem here is evaluating line start & end points
            // basically, we will iterate every line, get its start & end points and they will be processed each one by one

            // how will we evaluate if point is start point of the line? obviously only IF that line is NOT closed.
            // if it's closed – it doesn't have start or end points

            // this what I mean here: it's open


            //  ----------------R3
            // |
            //  ----
            //      |
            //       ---E2E1---------R3


            // and this one is closed, so no R3 errors should be thrown

            // -------------------------
            // |                        /
            // |                       /
            // |                      /
            //  ---E2E1---------R3


            // closed polyline points will be ignored, since they don't have start or end points.


            HashSet<TopologyRuleError> ret = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // One tolerance object is shared by every IsOn and IsOnPolyline test below.
                Tolerance totWork = new Tolerance(Tolerance, Tolerance);
                


                // invalid points and markers will be calculated and drawn here, after all cycles we will know what errors we have for sure

                foreach (ObjectId plyId in M_PolylineObjects)
                {
                    Polyline acPoly;

                    if (plyId.ObjectClass.DxfName == "MLINE")
                        acPoly = plyId.GetAsNewPolyline(acTrans);
                    else
                        acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);

                    // Closed polylines are skipped entirely, as the comment above explains. For an
                    // open polyline, each end is checked independently.
                    if (acPoly.Closed == false)
                    {
                        Point3d startPt = acPoly.StartPoint;
                        Point3d endPt = acPoly.EndPoint;
                       
                        // 2D copies of the ends are needed for LineSegment2d.IsOn; Z is dropped.
                        Point2d startP2d = new Point2d(startPt.X, startPt.Y);
                        Point2d endP2d = new Point2d(endPt.X, endPt.Y);

                        bool foundStart = false;
                        bool foundEnd = false;

                        // The polyline is first checked against itself: an end that touches one of
                        // its own segments counts as supported. This runs only with four or more
                        // vertices, and only straight segments are tested; arc segments are
                        // skipped.
                        if (acPoly.NumberOfVertices >= 4)
                        {
                            for (int j = 0; j <= acPoly.NumberOfVertices - 1; j++)
                            {
                                SegmentType st = acPoly.GetSegmentType(j);

                                if (st == SegmentType.Line)
                                {
                                    // if first segment is a line – let's process it differently:
                                    // it mustn't have end point on it
                                    // cuz, if it's start point – that's R3 error
                                    LineSegment2d lsJ = acPoly.GetLineSegment2dAt(j);

                                    // The first segment always contains the start point and the
                                    // last always contains the end point, so testing them for
                                    // those points would always succeed; each is tested only for
                                    // the opposite end. With 4 vertices, segment 0 is tested for
                                    // the end, segment 1 for both ends, and segment 2 (index
                                    // NumberOfVertices - 2) for the start.
                                    if (j == 0)
                                    {
                                        if (lsJ.IsOn(endP2d, totWork) == true)
                                            foundEnd = true;
                                    }
                                    else if (j == acPoly.NumberOfVertices - 2)
                                    {
                                        if (lsJ.IsOn(startP2d, totWork) == true)
                                            foundStart = true;
                                    }
                                    else
                                    {
                                        if (lsJ.IsOn(endP2d, totWork) == true)
                                            foundEnd = true;
                                        if (lsJ.IsOn(startP2d, totWork) == true)
                                            foundStart = true;
                                    }
                                }
                            }
                        }

                        // Every other M polyline is tried next. The loop stops early once both
                        // ends are found, and the polyline's own id is skipped here.
                        foreach (ObjectId plyId2 in M_PolylineObjects)
                        {
                            if (foundStart & foundEnd)
                                break;

                            if (plyId.Equals(plyId2) == false)
                            {

                                Polyline acPoly2;

                                if (plyId2.ObjectClass.DxfName == "MLINE")
                                    acPoly2 = plyId2.GetAsNewPolyline(acTrans);
                                else
                                    acPoly2 = (Polyline)acTrans.GetObject(plyId2, OpenMode.ForRead);


                                // An end lying anywhere on another polyline within tolerance
                                // counts as supported, not only an end that meets one of that
                                // polyline's vertices.
                                if (IsOnPolyline(startPt, acPoly2, totWork) == true)
                                    foundStart = true;

                                if (IsOnPolyline(endPt, acPoly2, totWork) == true)
                                    foundEnd = true;
                            }

                        }

                        // Start and end are reported separately, so an isolated open polyline
                        // gives two errors, one at each end, both naming the same polyline.
                        if (foundStart == false) // draw R3 error start
                        {
                            ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(startPt, TopologyRules.R3, acTrans, CurSpace);

                            TopologyRuleError errorObj = new TopologyRuleError();

                            foreach (ObjectId id in errorMarkersOC)
                            {
                                errorObj.ErrorMarker.Add(id);
                            }

                            errorObj.BadObjects.Add(plyId);

                            ret.Add(errorObj);
                        }

                        if (foundEnd == false) // draw R3 error end
                        {
                            ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(endPt, TopologyRules.R3, acTrans, CurSpace);

                            TopologyRuleError errorObj = new TopologyRuleError();

                            foreach (ObjectId id in errorMarkersOC)
                            {
                                errorObj.ErrorMarker.Add(id);
                            }

                            errorObj.BadObjects.Add(plyId);

                            ret.Add(errorObj);
                        }
                    }
                }
            }

            return ret;
        }



        // R23.	M objekto kontūras turi sutapti su G objekto kontūro linijų atkarpomis bendrojoje erdvėje.
        // the returned HashSet will have TopologyRuleError-s, each containing ErrorMarker (ObjectIdCollection) and 2 (indexes 0 and 1) instances of Bad polyline (ObjectIds)
        public static HashSet<TopologyRuleError> Topology_PolylinesMustBeHatchBoundary(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ret = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                // M ids are cast straight to Polyline here, with no MLINE conversion, so every id
                // must be a polyline.
                List<TopologyLineSegment2d> m_lines = new List<TopologyLineSegment2d>();

                foreach (ObjectId plyId in M_PolylineObjects)
                {
                    Polyline acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);
                    AddLineSegmentsToColl(acPoly, ref m_lines, plyId);
                }


                // g_lines collects the hatch boundary segments. This rule passes false to the
                // helper and uses only the geometry, while R24 passes true and reads Layer from
                // its segments.
                List<TopologyLineSegment2d> g_lines = new List<TopologyLineSegment2d>();

                foreach (ObjectId plyId in G_HatchObjects)
                {
                    Hatch acPoly = (Hatch)acTrans.GetObject(plyId, OpenMode.ForRead);
                    AddLineSegmentsToColl(acPoly, ref g_lines, false);
                }



                Tolerance totWork = new Tolerance(Tolerance, Tolerance);

                // This uses the same subtraction as R17p: res starts as the whole M segment, each
                // overlapping hatch segment is cut out, and the snapshot res2 keeps index j
                // aligned until the break. Whatever remains is the stretch of the M line that does
                // not lie on any hatch boundary.
                foreach (TopologyLineSegment2d tlSeg2D in m_lines) // m_lines
                {
                    List<TopologyLineSegment2d> res = new List<TopologyLineSegment2d>();

                    res.Add(tlSeg2D);

                    foreach (TopologyLineSegment2d seg2D in g_lines)
                    {
                        bool restart;

                        do
                        {
                            restart = false;

                            List<TopologyLineSegment2d> res2 = new List<TopologyLineSegment2d>();

                            foreach (TopologyLineSegment2d t2L in res)
                            {
                                res2.Add(t2L);
                            }

                            for (int j = 0; j <= (res2.Count) - 1; j++)
                            {
                                TopologyLineSegment2d t2L = res2[j];

                                LineSegment2d overlap = GetOverlap(t2L.LineSegment2d, seg2D.LineSegment2d, totWork);

                                if (overlap != null)
                                {
                                    res.RemoveAt(j);

                                    t2L = res2[j];

                                    List<LineSegment2d> subtRes = GetSubtract(t2L.LineSegment2d, overlap);

                                    foreach (LineSegment2d ls2D in subtRes)
                                    {
                                        res.Add(new TopologyLineSegment2d { LineSegment2d = ls2D, ObjectId = res2[j].ObjectId });
                                    }

                                    restart = true;
                                    break;
                                }
                            }
                        } while (restart);
                    }

                    // Each leftover piece becomes one error, with one bad object: the M polyline
                    // it came from.
                    if (res.Count > 0)
                    {
                        foreach (TopologyLineSegment2d t2L in res)
                        {
                            ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(t2L.LineSegment2d, TopologyRules.R23, acTrans, CurSpace);

                            TopologyRuleError errorObj = new TopologyRuleError();

                            foreach (ObjectId id in errorMarkersOC)
                            {
                                errorObj.ErrorMarker.Add(id);
                            }

                            errorObj.BadObjects.Add(t2L.ObjectId);

                            ret.Add(errorObj);
                        }
                    }
                }


                m_lines = null;
                g_lines = null;
            }

            return ret;
        }



        // R24 M objektas turi būti padalintas lygiai tiek pat kartų, kiek lygiai jo paties sluoksnio HATČAI joje patenka.
        public static HashSet<TopologyRuleError> Topology_PolylineMustSplitSameLayerHatch(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ret = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                List<TopologyLineSegment2d> m_lines = new List<TopologyLineSegment2d>();

                foreach (ObjectId plyId in M_PolylineObjects)
                {
                    // Every M id is cast directly to Polyline, so MLINE entities cannot be passed
                    // to this rule.
                    Polyline acPoly = (Polyline)acTrans.GetObject(plyId, OpenMode.ForRead);
                    AddLineSegmentsToColl(acPoly, ref m_lines, plyId);
                }


                List<TopologyLineSegment2d> g_lines = new List<TopologyLineSegment2d>();

                foreach (ObjectId plyId in G_HatchObjects)
                {
                    Hatch acPoly = (Hatch)acTrans.GetObject(plyId, OpenMode.ForRead);
                    // Passing true here gives segments whose Layer is read below.
                    AddLineSegmentsToColl(acPoly, ref g_lines, true);
                }


                Tolerance totWork = new Tolerance(Tolerance, Tolerance);

                foreach (TopologyLineSegment2d tlSeg2D in m_lines) // m_lines
                {
                    // res2 counts overlapping hatch segments, and hl1 and hl2 hold the layers of
                    // the first two; success means at least two were found.
                    int res2 = 0;
                    string hl1 = null;
                    string hl2 = null;

                    bool success = false;

                    // this cycle takes a look at HatchLayer1==HatchLayer2 result:
                    // it stores 2 possible hatch layers of the first 2 overlapping g_lines segments
                    // and the segment is reported only in those cases where these layers are different

                    foreach (TopologyLineSegment2d seg2d in g_lines)
                    {
                        // Overlap is tested against the whole M segment, with no subtraction, so
                        // two hatch segments covering different parts of it both count.
                        LineSegment2d overlap = GetOverlap(tlSeg2D.LineSegment2d, seg2d.LineSegment2d, totWork);

                        if (overlap != null)
                        {
                            res2++;

                            if (res2 == 1)
                            {
                                hl1 = seg2d.Layer;
                            }
                            else if (res2 == 2)
                            {
                                // The second overlap completes the pair to compare, and a third
                                // one ends the scan, so hatch segments beyond that are never
                                // examined.
                                hl2 = seg2d.Layer;
                                success = true;
                            }
                            // no need to look further once overlaps with 2 hatch segments were found
                            else
                                break;
                        }
                    }


                    // An error needs at least two overlaps whose first two layers differ, compared
                    // as strings by value. Example: layers A and B report the segment, A and A do
                    // not, and a segment overlapping only one hatch segment is never reported.
                    if (success == true && hl1 != hl2)
                    {
                        ObjectIdCollection errorMarkersOC = DrawTopologyErrorMarker(tlSeg2D.LineSegment2d, TopologyRules.R24, acTrans, CurSpace);

                        TopologyRuleError errorObj = new TopologyRuleError();

                        foreach (ObjectId id in errorMarkersOC)
                        {
                            errorObj.ErrorMarker.Add(id);
                        }

                        // The whole M segment, not just an overlapping part, is marked and named
                        // as the bad object.
                        errorObj.BadObjects.Add(tlSeg2D.ObjectId);

                        ret.Add(errorObj);
                    }
                }


                m_lines = null;
                g_lines = null;
            }

            return ret;
        }

    }
}
