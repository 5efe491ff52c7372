/*
 * Extension methods that do 2D geometry work for drawing entities. They trim one line segment by
 * another and find junction and crossing points among tagged polyline segments. They also flatten
 * hatch loops and polylines into point lists by replacing each arc with points from
 * GetSamplePointsbyTolerance, dropping the final sample where the next vertex will supply that
 * position. Database-facing methods take an open Transaction and, where they add entities, a
 * BlockTableRecord to append to. A polyline that has been fitted and stripped of bulges is marked
 * with a named Xrecord in its extension dictionary, so that ToFitNoBulgesPolyline skips it on
 * later calls.
 */
using System.Collections.Generic;
using System;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;

namespace SkaiTopas
{
    /// <summary>
    /// MyExtensions class which is used to add extra functionality
    /// in AutoCAD Extension Methods
    /// ( http://msdn.microsoft.com/en-us/library/bb383977.aspx )
    /// </summary>
    public static partial class MyExtensions
    {
        #region "LineSegment2d"
        /// <summary>
        /// Returns the parts of MainSegm left after removing the stretch covered by SubtractSegm.
        /// Both ends of the subtractor are projected onto MainSegm as parameters, where 0 is
        /// MainSegm's start and 1 its end. Example: main (0,0)-(10,0) and subtract (3,0)-(6,0) give
        /// 0.3 and 0.6, so the pieces are (0,0)-(3,0) and (6,0)-(10,0).
        /// </summary>
        public static List<LineSegment2d> GetSubtract(this LineSegment2d MainSegm, LineSegment2d SubtractSegm)
        {
            List<LineSegment2d> LinesAfterSubtract = new List<LineSegment2d>();
            var SegmStarParam = MainSegm.GetParameterOf(SubtractSegm.StartPoint);
            var SegmEndParam = MainSegm.GetParameterOf(SubtractSegm.EndPoint);
            // Sorts the two parameters into ascending order, so the branches below do not depend
            // on which way SubtractSegm was drawn.
            if (SegmStarParam > SegmEndParam)
            {
                double Temp = SegmStarParam;
                SegmStarParam = SegmEndParam;
                SegmEndParam = Temp;
            }
            // A start parameter below 0 is clamped to 0 so that a subtract segment overhanging the
            // start falls into the "cut from start" branch. An end parameter above 1 is clamped to
            // 1 in the same way, so an overhang past the end falls into the "cut to end" branch.
            if (SegmStarParam < 0)
            {
                SegmStarParam = 0;
            }
            if (SegmEndParam > 1)
            {
                SegmEndParam = 1;
            }
            // Any piece shorter than 0.001 drawing units is discarded, so a cut that ends almost
            // exactly at an endpoint does not leave a sliver.
            LineSegment2d NewLine2d;
            // The cut lies strictly inside MainSegm, so a head piece and a tail piece remain.
            if ((SegmStarParam > 0) && (SegmEndParam < 1))
            {
                NewLine2d = new LineSegment2d(MainSegm.EvaluatePoint(0), MainSegm.EvaluatePoint(SegmStarParam));
                if (NewLine2d.Length > 0.001)
                {
                    LinesAfterSubtract.Add(NewLine2d);
                }
                NewLine2d = new LineSegment2d(MainSegm.EvaluatePoint(SegmEndParam), MainSegm.EvaluatePoint(1));
                if (NewLine2d.Length > 0.001)
                {
                    LinesAfterSubtract.Add(NewLine2d);
                }
            }
            else if ((SegmStarParam == 0) && (SegmEndParam < 1))
            {
                // The cut reaches the start, so only the tail from the upper parameter to the end
                // remains. If both parameters were clamped (0 and 1), none of the three branches
                // runs and the result is empty.
                NewLine2d = new LineSegment2d(MainSegm.EvaluatePoint(SegmEndParam), MainSegm.EvaluatePoint(1));
                if (NewLine2d.Length > 0.001)
                {
                    LinesAfterSubtract.Add(NewLine2d);
                }
            }
            else if ((SegmStarParam > 0) && (SegmEndParam == 1))
            {
                // The cut reaches the end, so only the head from the start to the lower parameter
                // remains.
                NewLine2d = new LineSegment2d(MainSegm.EvaluatePoint(0), MainSegm.EvaluatePoint(SegmStarParam));
                if (NewLine2d.Length > 0.001)
                {
                    LinesAfterSubtract.Add(NewLine2d);
                }
            }
            return LinesAfterSubtract;
        }
        /// <summary>
        /// Convert LineSegment2d to database Line
        /// </summary>
        public static Line GetDBLine(this LineSegment2d ls2d)
        {
            // Lifts both endpoints with ToPoint3d(0), which ToPoint3dCollection calls with the
            // polyline elevation, and wraps them in a new Line that is not yet added to any
            // database.
            return new Line(ls2d.StartPoint.ToPoint3d(0), ls2d.EndPoint.ToPoint3d(0));
        }
        #endregion
        #region "List<LineSegment2d>"
        /// <summary>
        /// Checks every unordered pair of segments exactly once (i before qi) and collects their
        /// junction and crossing points, each tagged with the ObjectIds of both owners. An endpoint
        /// that touches the other segment counts only when its segment continues past that point,
        /// so dangling open ends are ignored.
        /// </summary>
        public static HashSet<TopologyLineSegmentsIntersection> LinesIntersectionPoints(this List<TopologyLineSegment2d> LinesColl, double Tolerance, bool OnlyDifferentPolyline = true)
        {
            HashSet<TopologyLineSegmentsIntersection> Points = new HashSet<TopologyLineSegmentsIntersection>();
            // Built from the caller's Tolerance with a slightly larger second component. It is
            // used by the IsOn tests and the final crossing test, while the quick reject below
            // uses a fixed 0.01.
            Tolerance tolerance = new Tolerance(Tolerance, Tolerance + 0.00001);
            // Records points already reported by the endpoint branches, so a junction shared by
            // several pairs is added only once through those branches.
            Point2dCollection AlreadyIntersections = new Point2dCollection();
            for (int i = 0; i <= LinesColl.Count - 2; i++)
            {
                TopologyLineSegment2d ls1 = LinesColl[i];
                for (int qi = i + 1; qi <= LinesColl.Count - 1; qi++)
                {
                    TopologyLineSegment2d ls2 = LinesColl[qi];
                    // Segments from the same polyline are skipped when OnlyDifferentPolyline is
                    // true. Otherwise they go on, and the shared-endpoint test below is applied to
                    // them.
                    var IsOnleOnePolyline = ls1.ObjectId.Equals(ls2.ObjectId);

                    if (IsOnleOnePolyline && OnlyDifferentPolyline)
                    {
                        continue;
                    }


                    // Quick reject: a pair with no intersection at a fixed 0.01 tolerance cannot
                    // have a junction, so it is skipped before the more detailed endpoint tests.
                    var inters = ls1.LineSegment2d.IntersectWith(ls2.LineSegment2d, new Tolerance(0.01, 0.01));
                    if (inters == null || inters.Count() == 0)
                    {
                        continue;
                    }

                    var IsSameStartEndPoints = ls1.LineSegment2d.StartPoint.Equals(ls2.LineSegment2d.StartPoint) ||
                                                ls1.LineSegment2d.StartPoint.Equals(ls2.LineSegment2d.EndPoint) ||
                                                ls1.LineSegment2d.EndPoint.Equals(ls2.LineSegment2d.StartPoint) ||
                                                ls1.LineSegment2d.EndPoint.Equals(ls2.LineSegment2d.EndPoint);
                    // Neighbouring segments of one polyline always share a vertex, and that shared
                    // vertex is not a junction.
                    if (IsSameStartEndPoints && IsOnleOnePolyline)
                    {
                        continue;
                    }
                    // These four flags tell whether any endpoint of one segment lies on the other,
                    // as at a T-junction or where two ends meet. Only if none does is the pair
                    // treated as a proper crossing.
                    var ls2edPointOnls1 = ls1.LineSegment2d.IsOn(ls2.LineSegment2d.EndPoint, tolerance);
                    var ls2stPointOnls1 = ls1.LineSegment2d.IsOn(ls2.LineSegment2d.StartPoint, tolerance);
                    var ls1edPointOnls2 = ls2.LineSegment2d.IsOn(ls1.LineSegment2d.EndPoint, tolerance);
                    var ls1stPointOnls2 = ls2.LineSegment2d.IsOn(ls1.LineSegment2d.StartPoint, tolerance);
                    var HasIntersectionPoint = false;
                    if (ls2stPointOnls1 || ls2edPointOnls1 || ls1edPointOnls2 || ls1stPointOnls2)
                    {
                        // Example: ls1 is (0,0)-(10,0), and ls2 starts at (5,0) with a segment
                        // after it. The start is more than Tolerance from both ends of ls1, so
                        // (5,0) is reported. If instead it sat on an end of ls1, that end of ls1
                        // would also have to continue for the point to be reported.
                        if (ls2stPointOnls1 && ls2.StartPointHasNextLineSegment)
                        {
                            if (ls1.LineSegment2d.StartPoint.GetDistanceTo(ls2.LineSegment2d.StartPoint) > Tolerance &&
                                ls1.LineSegment2d.EndPoint.GetDistanceTo(ls2.LineSegment2d.StartPoint) > Tolerance)
                            {
                                HasIntersectionPoint = true;
                            }
                            else if ((ls1.LineSegment2d.StartPoint.GetDistanceTo(ls2.LineSegment2d.StartPoint) <= Tolerance && ls1.StartPointHasNextLineSegment) ||
                                     (ls1.LineSegment2d.EndPoint.GetDistanceTo(ls2.LineSegment2d.StartPoint) <= Tolerance && ls1.EndPointHasNextLineSegment))
                            {
                                HasIntersectionPoint = true;
                            }
                            if (HasIntersectionPoint)
                            {
                                if (!AlreadyIntersections.Contains(ls2.LineSegment2d.StartPoint))
                                {
                                    Points.Add(new TopologyLineSegmentsIntersection(ls1.ObjectId, ls2.ObjectId, ls2.LineSegment2d.StartPoint));
                                    AlreadyIntersections.Add(ls2.LineSegment2d.StartPoint);
                                }
                            }
                        }
                        // Each later endpoint test runs only if no earlier one matched, so at most
                        // one endpoint junction is reported per pair.
                        if (ls2edPointOnls1 && ls2.EndPointHasNextLineSegment && (HasIntersectionPoint == false))
                        {
                            if (ls1.LineSegment2d.StartPoint.GetDistanceTo(ls2.LineSegment2d.EndPoint) > Tolerance &&
                                                    ls1.LineSegment2d.EndPoint.GetDistanceTo(ls2.LineSegment2d.EndPoint) > Tolerance)
                            {
                                HasIntersectionPoint = true;
                            }
                            else if ((ls1.LineSegment2d.StartPoint.GetDistanceTo(ls2.LineSegment2d.EndPoint) <= Tolerance && ls1.StartPointHasNextLineSegment) ||
                                    (ls1.LineSegment2d.EndPoint.GetDistanceTo(ls2.LineSegment2d.EndPoint) <= Tolerance && ls1.EndPointHasNextLineSegment))
                            {
                                HasIntersectionPoint = true;
                            }
                            // The non-short-circuit & still gives the same result here, because
                            // both operands are plain booleans.
                            if (HasIntersectionPoint & !AlreadyIntersections.Contains(ls2.LineSegment2d.EndPoint))
                            {
                                Points.Add(new TopologyLineSegmentsIntersection(ls1.ObjectId, ls2.ObjectId, ls2.LineSegment2d.EndPoint));
                                AlreadyIntersections.Add(ls2.LineSegment2d.EndPoint);
                            }

                        }
                        if (ls1stPointOnls2 && ls1.StartPointHasNextLineSegment && (HasIntersectionPoint == false))
                        {
                            if (ls2.LineSegment2d.StartPoint.GetDistanceTo(ls1.LineSegment2d.StartPoint) > Tolerance &&
                                                    ls2.LineSegment2d.EndPoint.GetDistanceTo(ls1.LineSegment2d.StartPoint) > Tolerance)
                            {
                                HasIntersectionPoint = true;
                            }
                            else if ((ls2.LineSegment2d.StartPoint.GetDistanceTo(ls1.LineSegment2d.StartPoint) <= Tolerance && ls2.StartPointHasNextLineSegment) ||
                                    (ls2.LineSegment2d.EndPoint.GetDistanceTo(ls1.LineSegment2d.StartPoint) <= Tolerance & ls2.EndPointHasNextLineSegment))
                            {
                                HasIntersectionPoint = true;
                            }
                            if (HasIntersectionPoint && !AlreadyIntersections.Contains(ls1.LineSegment2d.StartPoint))
                            {
                                Points.Add(new TopologyLineSegmentsIntersection(ls1.ObjectId, ls2.ObjectId, ls1.LineSegment2d.StartPoint));
                                AlreadyIntersections.Add(ls1.LineSegment2d.StartPoint);
                            }
                        }
                        if (ls1edPointOnls2 && ls1.EndPointHasNextLineSegment && (HasIntersectionPoint == false))
                        {
                            if (ls2.LineSegment2d.StartPoint.GetDistanceTo(ls1.LineSegment2d.EndPoint) > Tolerance &&
                                                    ls2.LineSegment2d.EndPoint.GetDistanceTo(ls1.LineSegment2d.EndPoint) > Tolerance)
                            {
                                HasIntersectionPoint = true;
                            }
                            else if ((ls2.LineSegment2d.StartPoint.GetDistanceTo(ls1.LineSegment2d.EndPoint) <= Tolerance && ls2.StartPointHasNextLineSegment) ||
                                    (ls2.LineSegment2d.EndPoint.GetDistanceTo(ls1.LineSegment2d.EndPoint) <= Tolerance && ls2.EndPointHasNextLineSegment))
                            {
                                HasIntersectionPoint = true;
                            }

                            if (HasIntersectionPoint && !AlreadyIntersections.Contains(ls1.LineSegment2d.EndPoint))
                            {
                                Points.Add(new TopologyLineSegmentsIntersection(ls1.ObjectId, ls2.ObjectId, ls1.LineSegment2d.EndPoint));
                                AlreadyIntersections.Add(ls1.LineSegment2d.EndPoint);
                            }
                        }
                    }
                    else
                    {
                        // Interior crossing: the first intersection point is taken, added to the
                        // result and recorded in AlreadyIntersections.
                        var intersPoints = ls1.LineSegment2d.IntersectWith(ls2.LineSegment2d, tolerance);
                        if (intersPoints != null && intersPoints.Count() > 0)
                        {
                            Point2d intersPt = intersPoints[0];
                            AlreadyIntersections.Add(intersPt);
                            Points.Add(new TopologyLineSegmentsIntersection(ls1.ObjectId, ls2.ObjectId, intersPt));
                        }
                    }
                }
            }
            return Points;
        }
        /// <summary>
        /// Finds endpoints where at least three segments meet. For each segment it counts the later
        /// segments that have an endpoint within Tolerance of its start, and separately of its end.
        /// A count of 2 or more means that point joins this segment and two later ones. Example:
        /// three segments meeting at P add P once, from the first of them, because the second sees
        /// only one later segment there.
        /// </summary>
        public static Point2dCollection GetCoincidePoints(this List<TopologyLineSegment2d> HatchLinesColl, double Tolerance)
        {
            Point2dCollection CoincidePoints = new Point2dCollection();
            for (int i = 0; i < HatchLinesColl.Count; i++)
            {
                LineSegment2d curLine = HatchLinesColl[i].LineSegment2d;
                Point2d curLineStPoint = curLine.StartPoint;
                Point2d curLineEdPoint = curLine.EndPoint;
                var HatchStCloseToPointsCount = 0;
                var HatchEdCloseToPointsCount = 0;
                // The last segment has no later segments to compare with, so it never adds a
                // point.
                if (i < HatchLinesColl.Count - 1)
                {
                    for (int j = i + 1; j <= HatchLinesColl.Count - 1; j++)
                    {
                        LineSegment2d tempLine = HatchLinesColl[j].LineSegment2d;
                        if (tempLine.StartPoint.GetDistanceTo(curLineStPoint) <= Tolerance ||
                            tempLine.EndPoint.GetDistanceTo(curLineStPoint) <= Tolerance)
                        {
                            HatchStCloseToPointsCount++;
                        }
                        // This continue only skips the end-point count. The start-point count for
                        // the same j has already been made above.
                        if (tempLine.StartPoint.GetDistanceTo(curLineEdPoint) > Tolerance &&
                            tempLine.EndPoint.GetDistanceTo(curLineEdPoint) > Tolerance)
                        {
                            continue;
                        }
                        else
                        {
                            HatchEdCloseToPointsCount++;
                        }
                    }
                    if (HatchStCloseToPointsCount >= 2)
                    {
                        CoincidePoints.Add(curLineStPoint);
                    }
                    if (HatchEdCloseToPointsCount >= 2)
                    {
                        CoincidePoints.Add(curLineEdPoint);
                    }
                }
            }
            return CoincidePoints;
        }
        #endregion
        #region "HatchLoop"
        /// <summary>
        /// Convert HatchLoop to Point2d list, arcs are replaced by sample points
        /// </summary>
        public static List<Point2d> ToPoints2d(this HatchLoop hloop, double chordHeightTolerance)
        {
            // Flattens a hatch loop into an ordered point list. Straight parts contribute their
            // vertices, and arcs are replaced by sample points taken within chordHeightTolerance.
            // A loop flagged NotClosed is closed by repeating its first point.
            List<Point2d> points = new List<Point2d>();
            int curVertex = 0;
            List<Point2d> SamplePts;
            if (hloop.IsPolyline)
            {
                BulgeVertexCollection bulgeVertices = hloop.Polyline;
                Point2d StartPoint = default(Point2d);
                int VertexCount = bulgeVertices.Count;
                foreach (BulgeVertex bVertex in bulgeVertices)
                {
                    // curVertex is 1-based after this increment, so bulgeVertices[curVertex] below
                    // is the vertex after the current one.
                    curVertex++;
                    Point2d curPt = bVertex.Vertex;
                    double Bulge = bVertex.Bulge;
                    if (curVertex == 1)
                    {
                        StartPoint = curPt;
                    }
                    if (Bulge != 0)
                    {
                        Point2d NextPoint;
                        // The arc from the last vertex wraps back to the first vertex, which was
                        // saved in StartPoint on the first pass.
                        if (curVertex < VertexCount)
                        {
                            NextPoint = bulgeVertices[curVertex].Vertex;
                        }
                        else
                        {
                            NextPoint = StartPoint;
                        }
                        CircularArc2d pArc = new CircularArc2d(curPt, NextPoint, Bulge, false);
                        SamplePts = GetSamplePointsbyTolerance(pArc, chordHeightTolerance);
                        // Every sample except the last is added, because the last coincides with
                        // the next vertex, which is added on its own pass.
                        for (int i = 0; i <= SamplePts.Count - 2; i++)
                        {
                            points.Add(SamplePts[i]);
                        }
                    }
                    else
                    {
                        points.Add(curPt);
                    }
                }
            }
            else
            {
                Curve2dCollection curves = hloop.Curves;
                curVertex = 0;
                int CurvesCount = curves.Count;
                // For curve-based loops, an arc adds all samples but its last, and a line adds its
                // start. Only the final curve adds its end point, so adjacent curves do not
                // duplicate their shared point.
                foreach (Curve2d curve in curves)
                {
                    curVertex++;
                    if (curve is CircularArc2d)
                    {
                        CircularArc2d pArc = (CircularArc2d)curve;
                        SamplePts = GetSamplePointsbyTolerance(pArc, chordHeightTolerance);
                        for (int i = 0; i <= SamplePts.Count - 2; i++)
                        {
                            points.Add(SamplePts[i]);
                        }
                        if (CurvesCount == 1)
                        {
                            points.Add(SamplePts[SamplePts.Count - 1]);
                        }
                    }
                    if (curve is LineSegment2d)
                    {
                        points.Add(curve.StartPoint);
                    }
                    if (curVertex == CurvesCount)
                    {
                        points.Add(curve.EndPoint);
                    }
                }
            }
            // A loop flagged NotClosed gets its first point appended, unless the list already ends
            // on it.
            bool IsNotClosed = hloop.LoopType.HasFlag(HatchLoopTypes.NotClosed);
            if (IsNotClosed)
            {
                if (!points[0].Equals(points[points.Count - 1]))
                {
                    points.Add(points[0]);
                }
            }
            return points;
        }
        public static bool IsOutermost(this HatchLoop hloop)
        {
            // Simply the negation of IsExternal, so this returns true only for even LoopType
            // values of 16 or more.
            return !hloop.IsExternal();
        }
        public static bool IsExternal(this HatchLoop hloop)
        {
            // Decides from the raw flag value. An odd value has the External bit (1) set and
            // returns true. An even value below 16 also returns true. An even value of 16 or more
            // returns false. Examples: 2 gives true, 17 gives true, 18 gives false.
            int LoopTypeValue = (int)hloop.LoopType;
            int Remainder = LoopTypeValue % 2;
            if (Remainder != 0 || (LoopTypeValue < 16 && Remainder == 0))
            {
                return true;
            }
            return false;
        }
        #endregion
        #region "PolyLine"
        /// <summary>
        /// Convert Polyline to DBPoint2d coll in OCS
        /// </summary>
        public static List<Point2d> ToPoint2dList(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {
            // Flattens the polyline into 2D points in its own coordinate system. A bulged segment
            // is replaced by arc samples within chordHeightTolerance. When the polyline is closed
            // and IfClosedStartEndPointsEquals is true, the first point is repeated at the end.
            // Example: a closed square with that flag set gives 5 points, the first equal to the
            // last.
            List<Point2d> points = new List<Point2d>();
            // Origin is only a placeholder. StartPoint is overwritten at vertex 0 before it is
            // read.
            Point2d StartPoint = Point2d.Origin;
            for (int curVertex = 0; curVertex <= pline.NumberOfVertices - 1; curVertex++)
            {
                double Bulge = pline.GetBulgeAt(curVertex);
                Point2d curPt = pline.GetPoint2dAt(curVertex);
                if (curVertex == 0)
                {
                    StartPoint = curPt;
                }
                if (Bulge != 0)
                {
                    Point2d NextPoint;
                    if (curVertex < pline.NumberOfVertices - 1)
                    {
                        NextPoint = pline.GetPoint2dAt(curVertex + 1);
                    }
                    else
                    {
                        // On an open polyline the last vertex has no following segment, so any
                        // bulge stored on it is ignored and the vertex is added plain.
                        if (pline.Closed == false)
                        {
                            points.Add(curPt);
                            continue;
                        }
                        else
                        {
                            NextPoint = StartPoint;
                        }
                    }
                    // The arc runs from this vertex to the next one, or back to the start for a
                    // closed polyline. Its last sample is removed because the next vertex, or the
                    // appended StartPoint, supplies that position.
                    CircularArc2d pArc = new CircularArc2d(curPt, NextPoint, Bulge, false);
                    points.AddRange(GetSamplePointsbyTolerance(pArc, chordHeightTolerance));
                    points.RemoveAt(points.Count - 1);
                }
                else
                {
                    points.Add(curPt);
                }
                // This runs after the last vertex has been handled, so the repeated start point
                // lands at the very end of the list.
                if ((curVertex == pline.NumberOfVertices - 1) & pline.Closed & IfClosedStartEndPointsEquals)
                {
                    points.Add(StartPoint);
                }
            }
            return points;
        }
        /// <summary>
        /// Convert Polyline to DBPoint3d coll in OCS
        /// </summary>
        public static Point3dCollection ToPoint3dCollection(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {
            // Does the same walk as ToPoint2dList, but lifts every point to 3D with the polyline's
            // Elevation, so all points share that elevation in the polyline's coordinate system.
            var Ev = pline.Elevation;
            Point3dCollection points = new Point3dCollection();
            Point2d StartPoint = Point2d.Origin;
            for (int curVertex = 0; curVertex <= pline.NumberOfVertices - 1; curVertex++)
            {
                double Bulge = pline.GetBulgeAt(curVertex);
                Point2d curPt = pline.GetPoint2dAt(curVertex);
                if (curVertex == 0)
                {
                    StartPoint = curPt;
                }
                if (Bulge != 0)
                {
                    Point2d NextPoint;
                    if (curVertex < pline.NumberOfVertices - 1)
                    {
                        NextPoint = pline.GetPoint2dAt(curVertex + 1);
                    }
                    else
                    {
                        if (pline.Closed == false)
                        {
                            points.Add(curPt.ToPoint3d(Ev));
                            continue;
                        }
                        else
                        {
                            NextPoint = StartPoint;
                        }
                    }
                    CircularArc2d pArc = new CircularArc2d(curPt, NextPoint, Bulge, false);
                    var ArcSamplePts = GetSamplePointsbyTolerance(pArc, chordHeightTolerance);
                    foreach (var pt in ArcSamplePts)
                    {
                        points.Add(pt.ToPoint3d(Ev));
                    }
                    // Drops the final arc sample for the same reason as in ToPoint2dList: the next
                    // vertex or the closing start point provides it.
                    points.RemoveAt(points.Count - 1);
                }
                else
                {
                    points.Add(curPt.ToPoint3d(Ev));
                }
                if ((curVertex == pline.NumberOfVertices - 1) & pline.Closed & IfClosedStartEndPointsEquals)
                {
                    points.Add(StartPoint.ToPoint3d(Ev));
                }
            }
            return points;
        }
        /// <summary>
        /// Clipper path
        /// </summary>
        public static List<ClipperLib.IntPoint> ToClippPath(this Polyline pline, long DoubleToLongMultiplier = 100000L)
        {
            // Scales each vertex to integer coordinates with DoubleToLongMultiplier (100000 by
            // default, so 1.23456 becomes 123456) to build a Clipper path. Bulges are not sampled,
            // so arcs become chords.
            List<ClipperLib.IntPoint> PolyPoints = new List<ClipperLib.IntPoint>();
            for (int curVertex = 0; curVertex <= pline.NumberOfVertices - 1; curVertex++)
            {
                ClipperLib.IntPoint mPt = pline.GetPoint2dAt(curVertex).ToIntPoint(DoubleToLongMultiplier);
                PolyPoints.Add(mPt);
            }
            // For a closed polyline, the first point is appended when the path does not already
            // end on it, so the path is explicitly closed.
            if (pline.Closed && PolyPoints[0] != PolyPoints[PolyPoints.Count - 1])
            {
                PolyPoints.Add(PolyPoints[0]);
            }
            return PolyPoints;
        }
        /// <summary>
        /// Fill Collection type List<TopologyLineSegment2d>
        /// </summary>
        public static void AddLineSegmentsToColl(this Polyline P, ref List<TopologyLineSegment2d> LSColl, ObjectId PlineOrMlineId)
        {
            // Appends one TopologyLineSegment2d for each straight segment of P, tagged with
            // PlineOrMlineId. Arc segments are skipped. Each entry carries flags saying whether
            // another segment continues past its start and its end, which LinesIntersectionPoints
            // uses to ignore dangling ends.
            var lastVertex = P.NumberOfVertices - 1;
            bool EndPointHasNextSeg;
            bool StartPointHasNextSeg;
            bool IsClosed = P.Closed;
            // An open polyline whose first and last vertices are equal is treated as closed, so
            // neither of its ends counts as dangling.
            if (!P.Closed)
            {
                Point2d StartPoint = P.GetPoint2dAt(0);
                Point2d EndPoint = P.GetPoint2dAt(lastVertex);
                if (StartPoint.Equals(EndPoint))
                {
                    IsClosed = true;
                }
            }
            for (int curVertex = 0; curVertex <= lastVertex; curVertex++)
            {
                SegmentType curSegType = P.GetSegmentType(curVertex);
                if (curSegType == SegmentType.Line)
                {
                    EndPointHasNextSeg = true;
                    StartPointHasNextSeg = true;
                    // Only an open polyline has free ends: the first segment's start, and the end
                    // of the segment that reaches the last vertex. Example: 3 vertices (lastVertex
                    // 2) give segment 0 flags (false, true) and segment 1 flags (true, false).
                    // With 2 vertices, segment 0 gets (false, false).
                    if ((IsClosed == false) & ((curVertex >= 0) & (curVertex < lastVertex)))
                    {
                        if (curVertex == 0)
                        {
                            StartPointHasNextSeg = false;
                        }
                        if (curVertex + 1 == lastVertex)
                        {
                            EndPointHasNextSeg = false;
                        }
                    }
                    LSColl.Add(new TopologyLineSegment2d(P.GetLineSegment2dAt(curVertex), StartPointHasNextSeg, EndPointHasNextSeg, PlineOrMlineId));
                }
            }
        }
        /// <summary>
        /// Change current Polyline to fit noBulges polyline. And insert new port to drawing. Change FitNoBulges property of new polyline.
        /// </summary>
        public static void ToFitNoBulgesPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            // Replaces the polyline with a curve-fitted copy whose arcs are sampled into straight
            // vertices at a 0.02 chord height, then marks the copy. A polyline that already
            // carries the mark is left alone.
            var IsFitNoBulges = pline.IsFitNoBulges(acTrans);
            if (!IsFitNoBulges)
            {
                Polyline FitPolyline = ToFitPolyline(pline, acTrans, CurSpace);
                FitPolyline.RemoveBulges(0.02);
                FitPolyline.SetIsFitNoBulges(acTrans);
                // ToFitPolyline has already erased pline, so checking IsErased keeps Erase from
                // being called a second time.
                if (!pline.IsErased)
                {
                    pline.Erase();
                }
            }
        }
        /// <summary>
        /// Change current Polyline to fit curve polyline. And insert new port to drawing.
        /// </summary>
        public static Polyline ToFitPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            // Curve-fits a temporary copy of the polyline and copies the result into a new
            // lightweight polyline. The new polyline is appended to CurSpace and registered with
            // the transaction, the link value is carried across when it is non-empty, and the
            // source polyline is erased.
            Polyline FitPolyline = new Polyline();
            var PlineTemp = pline.ConvertTo(false);
            PlineTemp.CurveFit();
            FitPolyline.ConvertFrom(PlineTemp, false);
            // The temporary copy is needed only as a source for ConvertFrom, so it is disposed as
            // soon as its geometry has been copied.
            PlineTemp.Dispose();
            CurSpace.AppendEntity(FitPolyline);
            acTrans.AddNewlyCreatedDBObject(FitPolyline, true);
            var LinkGuidVal = pline.GetLinkGuidGKTR2020(acTrans);
            if (LinkGuidVal.Length > 0)
            {
                FitPolyline.SaveLinkGuidGKTR2020(acTrans, LinkGuidVal);
            }
            pline.Erase();
            return FitPolyline;
        }

        /// <summary>
        /// Weed duplicate vertices on polyline
        /// </summary>
        public static void WeedDuplicateVertices(this Polyline pline, Transaction acTrans)
        {
            // Removes consecutive equal vertices. Every removal shifts the indices, so the scan
            // starts over from vertex 0 until a full pass removes nothing. A last vertex equal to
            // the first is removed too, and the polyline is set to Closed. Example: A,A,B,A
            // becomes A,B, closed.
            bool HasBreak;
            while (true)
            {
                int pointsCount = pline.NumberOfVertices - 1;
                int nextVertexIndex = 0;
                Point2d FirstPoint = pline.GetPoint2dAt(0);
                HasBreak = false;
                for (int j = 0; j <= pointsCount; j++)
                {
                    nextVertexIndex += 1;
                    Point2d curPoint2d = pline.GetPoint2dAt(j);
                    if (j < pointsCount)
                    {
                        Point2d nextPoint2d = pline.GetPoint2dAt(nextVertexIndex);
                        if (nextPoint2d.Equals(curPoint2d))
                        {
                            pline.RemoveVertexAt(nextVertexIndex);
                            HasBreak = true;
                            break;
                        }
                    }
                    else
                    {
                        // The last vertex is compared with the first. Removing it on the final
                        // iteration ends the for loop, so HasBreak stays false and the outer loop
                        // stops.
                        if (curPoint2d.Equals(FirstPoint))
                        {
                            pline.RemoveVertexAt(j);
                            pline.Closed = true;
                        }
                    }
                }
                if (HasBreak == false)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Remove bulges and create new segments by Tolerance
        /// </summary>
        public static void RemoveBulges(this Polyline pline, double chordHeightTolerance)
        {
            // Walks the vertices and replaces each arc segment with straight segments. The bulge
            // is zeroed and all arc samples but the first and last are inserted as new vertices
            // directly after it. curVertex advances past each inserted vertex, so the next pass
            // resumes at the original following vertex.
            int curVertex = -1;
            int lastVertex;
            do
            {
                curVertex += 1;
                if (pline.GetSegmentType(curVertex) == SegmentType.Arc)
                {
                    var pArc = pline.GetArcSegment2dAt(curVertex);
                    var SamplePts = GetSamplePointsbyTolerance(pArc, chordHeightTolerance);
                    pline.SetBulgeAt(curVertex, 0);
                    for (int i = 1; i <= SamplePts.Count - 2; i++)
                    {
                        curVertex += 1;
                        pline.AddVertexAt(curVertex, SamplePts[i], 0, 0, 0);
                    }
                }
                // The vertex count grows as samples are inserted, so the loop limit is recomputed
                // on every pass.
                lastVertex = pline.NumberOfVertices - 1;
            } while (curVertex < lastVertex);
        }
        /// <summary>
        /// Check dictionary sign of Fit polyline
        /// </summary>
        public static bool IsFitNoBulges(this Polyline pline, Transaction acTrans)
        {
            // Returns true only if the extension dictionary exists and contains the marker key
            // written by SetIsFitNoBulges. The Xrecord's value is never read.
            if (pline.ExtensionDictionary.IsNull)
            {
                return false;
            }
            DBDictionary PolyDict = (DBDictionary)acTrans.GetObject(pline.ExtensionDictionary, OpenMode.ForRead);
            if (PolyDict.Contains("SKAITOP2_POLYFITNOBULGES"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// We should set dictionary sign to Fit polyline
        /// </summary>
        public static void SetIsFitNoBulges(this Polyline pline, Transaction acTrans)
        {
            // The polyline must be open for write before an extension dictionary can be created on
            // it.
            if (!pline.IsWriteEnabled) pline.UpgradeOpen();
            if (pline.ExtensionDictionary.IsNull)
            {
                pline.CreateExtensionDictionary();
            }
            DBDictionary PolyDict = (DBDictionary)acTrans.GetObject(pline.ExtensionDictionary, OpenMode.ForWrite);
            if (!PolyDict.Contains("SKAITOP2_POLYFITNOBULGES"))
            {
                Xrecord PolyFitNoBulges = new Xrecord();
                // Group code 290 holds a boolean. Only the presence of the key is checked by
                // IsFitNoBulges.
                PolyFitNoBulges.Data = new ResultBuffer(new TypedValue(290, true));
                PolyDict.SetAt("SKAITOP2_POLYFITNOBULGES", PolyFitNoBulges);
                acTrans.AddNewlyCreatedDBObject(PolyFitNoBulges, true);
            }
        }
        /// <summary>
        /// OuterPolyline is closed polyline
        /// </summary>
        public static bool IsInClosedPolyline(this Polyline InnerPolyline, Polyline OuterPolyline, double tolerance)
        {
            // Returns true when every vertex of InnerPolyline passes the point-level
            // IsInClosedPolyline test against OuterPolyline, and stops at the first vertex that
            // fails. Only vertices are tested; the segments between them are not.
            var NPt = InnerPolyline.NumberOfVertices - 1;
            bool IsIn = true;
            for (int i = 0; i <= NPt; i++)
            {
                var curPt = InnerPolyline.GetPoint2dAt(i);
                var IsInRes = curPt.IsInClosedPolyline(OuterPolyline, tolerance);
                if (!IsInRes)
                {
                    IsIn = false;
                    break;
                }
            }
            return IsIn;
        }
        public static bool Orientation(this Polyline pol)
        {
            // Uses the default 100000 scaling, and passes the path to Clipper's Orientation, which
            // returns true when the signed area of the polygon is positive. The repeated closing
            // point adds no area.
            var clipperPath = pol.ToClippPath();
            return ClipperLib.Clipper.Orientation(clipperPath);
        }
        #endregion
        #region "Mline"
        /// <summary>
        /// Convert Mline TO polyline
        /// </summary>
        public static Polyline ToPolyline(this Mline mline)
        {
            // Copies the Mline's vertices into a new polyline with zero bulge and width, keeping
            // only X and Y. The result is not appended to any database, so the caller must add it.
            Polyline MlinePolyline = new Polyline();
            int Nvert = mline.NumberOfVertices;
            for (int curVertex = 0; curVertex <= Nvert - 1; curVertex++)
            {
                Point3d curPoint3d = mline.VertexAt(curVertex);
                Point2d curPoint = new Point2d(curPoint3d.X, curPoint3d.Y);
                MlinePolyline.AddVertexAt(curVertex, curPoint, 0, 0, 0);
            }
            // Only colour index, lineweight, linetype scale and layer are copied. Other entity
            // properties keep the new polyline's defaults.
            MlinePolyline.Closed = mline.IsClosed;

            //Copy important properties 
            MlinePolyline.ColorIndex = mline.ColorIndex;
            MlinePolyline.LineWeight = mline.LineWeight;
            MlinePolyline.LinetypeScale = mline.LinetypeScale;
            MlinePolyline.Layer = mline.Layer;

            return MlinePolyline;
        }
        /// <summary>
        /// Same vertex copy as the overload above, but the polyline is appended to CurSpace and
        /// registered with acTrans. Of the display properties, only LinetypeScale is carried over
        /// here.
        /// </summary>
        public static Polyline ToPolyline(this Mline mline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline MlinePolyline = new Polyline();
            MlinePolyline.LinetypeScale = mline.LinetypeScale;
            int Nvert = mline.NumberOfVertices;
            for (int curVertex = 0; curVertex <= Nvert - 1; curVertex++)
            {
                Point3d curPoint3d = mline.VertexAt(curVertex);
                Point2d curPoint = new Point2d(curPoint3d.X, curPoint3d.Y);
                MlinePolyline.AddVertexAt(curVertex, curPoint, 0, 0, 0);
            }
            MlinePolyline.Closed = mline.IsClosed;
            CurSpace.AppendEntity(MlinePolyline);
            acTrans.AddNewlyCreatedDBObject(MlinePolyline, true);
            return MlinePolyline;
        }
        /// <summary>
        /// Transliteration and return new mline 
        /// </summary>
        public static Mline ToNewMline(this Mline mline, Transaction acTrans, BlockTableRecord CurSpace, String MultiLineStyle)
        {
            // Rebuilds the Mline with the style found by name through GetMlineStyle. Normal,
            // Scale, LinetypeScale, vertices and closure are kept, and the new Mline is appended
            // to CurSpace within acTrans. The source Mline is left in place.
            Mline NewMline = new Mline();
            NewMline.Style = mline.Database.GetMlineStyle(acTrans, MultiLineStyle);
            NewMline.Normal = mline.Normal;
            NewMline.Scale = mline.Scale;
            NewMline.LinetypeScale = mline.LinetypeScale;
            int Nvert = mline.NumberOfVertices;
            for (int curVertex = 0; curVertex <= Nvert - 1; curVertex++)
            {
                Point3d curPoint3d = mline.VertexAt(curVertex);
                NewMline.AppendSegment(curPoint3d);
            }
            NewMline.IsClosed = mline.IsClosed;
            CurSpace.AppendEntity(NewMline);
            acTrans.AddNewlyCreatedDBObject(NewMline, true);
            return NewMline;
        }
        /// <summary>
        /// Convert polyline and return new mline 
        /// </summary>
        public static Mline ToMultiline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace, String MultiLineStyle)
        {
            // Builds an Mline through the polyline's vertices using the named style, appends it to
            // CurSpace and leaves the polyline untouched. Bulges are not carried over.
            Mline mline = new Mline();
            mline.Style = pline.Database.GetMlineStyle(acTrans, MultiLineStyle);
            mline.Normal = pline.Normal;
            // The Mline scale is the entity's linetype scale times the drawing's global Ltscale.
            // Example: 2 × 10 gives 20.
            double Scale = pline.LinetypeScale * pline.Database.Ltscale;
            mline.Scale = Scale;
            mline.LinetypeScale = pline.LinetypeScale;
            int Nvert = pline.NumberOfVertices;
            for (int curVertex = 0; curVertex <= Nvert - 1; curVertex++)
            {
                Point3d curPoint = pline.GetPoint3dAt(curVertex);
                mline.AppendSegment(curPoint);
            }
            mline.IsClosed = pline.Closed;
            CurSpace.AppendEntity(mline);
            acTrans.AddNewlyCreatedDBObject(mline, true);
            return mline;
        }
        #endregion
        #region "Xrecord"
        /// <summary>
        /// Read Xrecord string data
        /// </summary>
        public static List<string> ReadXrecordDataValues(this Xrecord Xrec)
        {
            // Returns the string form of each value in the Xrecord's data, in order. Group codes
            // are discarded, so numbers and booleans come back as text.
            List<String> strs = new List<string>();
            ResultBufferEnumerator rbEnumTypes = Xrec.Data.GetEnumerator();
            while (rbEnumTypes.MoveNext())
            {
                TypedValue tVal = (TypedValue)rbEnumTypes.Current;
                strs.Add(tVal.Value.ToString());
            }
            return strs;
        }
        #endregion
    }
}
