/*
 * Extension methods for planar geometry on AutoCAD points, point collections, polylines,
 * multilines, hatches and 2D line segments; most of them work in the XY plane and drop Z.
 * Containment tests go through ClipperLib. Coordinates are scaled by 100000 into integer points by
 * ToIntPoint, and boundaries are converted with the same factor. Hatch boundaries are first grown
 * by the tolerance, and IsInClipperPolyTree then walks the resulting tree. On-curve tests instead
 * walk polyline or multiline segments and ask each AutoCAD geometry curve whether the point lies
 * on it. The segment helpers compute overlaps, differences, crossing nodes and shared endpoints,
 * and Nomenklatura turns a coordinate into a label built from 5000-unit blocks.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Cyclically shifts the points so that the point at index offset comes first, delegating
        /// to the generic List rotation below.
        /// </summary>
        public static Point3dCollection Rotate(this Point3dCollection p3dColl, int offset)
        {
            Point3dCollection reorderedPoints = new Point3dCollection();
            List<Point3d> list = p3dColl.ToList();
            list = list.Rotate(offset);
            reorderedPoints = list.ToPoint3dCollection();
            return reorderedPoints;
        }
        /// <summary>
        /// A closed sequence, whose first element equals its last, is rotated without its duplicate
        /// closing element and is then closed again. For example [A,B,C,D,A] with offset 1 becomes
        /// [B,C,D,A,B]. Lists with fewer than two elements give an empty list. An offset at or
        /// above the open count leaves the order unchanged, because Skip returns nothing and Take
        /// returns everything.
        /// </summary>
        public static List<T> Rotate<T>(this List<T> list, int offset)
        {
            List<T> rotatedList = new List<T>();
            if (list.Count > 1)
            {
                bool closed = false;
                if (list[0].Equals(list[list.Count - 1]))
                {
                    closed = true;
                }
                if (closed)
                {
                    // The closing duplicate is dropped before rotating so that it does not end up
                    // in the middle of the rotated sequence.
                    list.RemoveAt(list.Count - 1);
                }
                rotatedList = list.Skip(offset).Concat(list.Take(offset)).ToList();
                if (closed)
                {
                    // The new first element is appended again, so the rotated sequence is closed
                    // again.
                    rotatedList.Add(rotatedList[0]);
                }
            }
            return rotatedList;
        }
        /// <summary>
        /// Sums the XY lengths of the legs from startIndex to endIndex, ignoring Z. For example,
        /// the points (0,0),(3,4),(6,8) with indices 0 and 2 give 5+5=10. An endIndex past the end,
        /// or a startIndex not below endIndex, gives 0.
        /// </summary>
        public static double GetDistance2d(this Point3dCollection p3dColl, int startIndex, int endIndex)
        {
            double sumDistance = 0;
            if (endIndex < p3dColl.Count && startIndex < endIndex)
            {
                for (int i = startIndex + 1; i <= endIndex; i++)
                {
                    sumDistance += p3dColl[i].ToPoint2d().GetDistanceTo(p3dColl[i - 1].ToPoint2d());
                }
            }
            return sumDistance;
        }

        /// <summary>
        /// Maps each index of M_p3dColl to the first point of G_p3dColl within tolerance of it in
        /// XY. The stored value is the G point with its own Z. Indices without a match are absent.
        /// Each index is visited once, so Add never meets a duplicate key.
        /// </summary>
        public static Dictionary<int, Point3d> GetIntersectionBy2D(this Point3dCollection M_p3dColl, Point3dCollection G_p3dColl, double tolerance = 0.02)
        {
            Dictionary<int, Point3d> M_G_intersections = new Dictionary<int, Point3d>();
            for (int i = 0; i < M_p3dColl.Count; i++)
            {
                Point2d p1 = M_p3dColl[i].ToPoint2d();
                foreach (Point3d g in G_p3dColl)
                {
                    Point2d g2d = g.ToPoint2d();
                    if (p1.GetDistanceTo(g2d) <= tolerance)
                    {
                        M_G_intersections.Add(i, g);
                        break;
                    }
                }
            }
            return M_G_intersections;
        }
        /// <summary>
        /// Reports true only when the X, Y and Z scales derived below are exactly equal. For
        /// example, a uniform scale of 2 gives a rotation of 0 and the scales 2, 2 and 2. A uniform
        /// scale of -2 gives signZ -1, and the rotation again comes out as 0, so all three scales
        /// are -2 and still match.
        /// </summary>
        public static bool IsUniformlyScaled(this Matrix3d mat)
        {
            bool IsUniformlyScaled = false;
            var ma = mat.ToArray();

            // The scales are derived for a rotation about Z only: ma[0] and ma[5] hold s cos a,
            // ma[4] holds s sin a, ma[1] holds -s sin a, and ma[10] is the Z scale. They are
            // compared exactly.
            double signZ = ma[10] < 0 ? -1 : 1;
            // Multiplying both Atan2 arguments by signZ picks the rotation whose derived X and Y
            // scales carry the same sign as the Z scale, so a uniformly mirrored matrix still
            // compares equal.
            double rotationZ = Math.Atan2(ma[4] * signZ, ma[0] * signZ);
            double scaleX = ma[0] * Math.Cos(rotationZ) + ma[4] * Math.Sin(rotationZ);
            double scaleY = ma[5] * Math.Cos(rotationZ) - ma[1] * Math.Sin(rotationZ);
            double scaleZ = ma[10];
            if (scaleX == scaleY && scaleX == scaleZ)
            {
                IsUniformlyScaled = true;
            }
            return IsUniformlyScaled;
        }
        /// <summary>
        /// Moves dDist from the point along the direction dAng, which is in radians and measured
        /// counter-clockwise from +X. For example, (0,0) with π/2 and 10 gives approximately
        /// (0,10).
        /// </summary>
        public static Point2d GetPolarPoint(this Point2d pPt, double dAng, double dDist)
        {
            return new Point2d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng));
        }
        /// <summary>
        /// This is the same polar offset in XY, and the point's Z is kept unchanged.
        /// </summary>
        public static Point3d GetPolarPoint(this Point3d pPt, double dAng, double dDist)
        {
            return new Point3d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng), pPt.Z);
        }
        /// <summary>
        /// Scales the coordinates by the multiplier into Clipper's integer space, so the default
        /// resolution is 0.00001 drawing units. The multiplier has to match the one used to build
        /// the paths that the point is tested against.
        /// </summary>
        public static ClipperLib.IntPoint ToIntPoint(this Point2d p2d, long DoubleToLongMultiplier = 100000)
        {
            return new ClipperLib.IntPoint(p2d.X * DoubleToLongMultiplier, p2d.Y * DoubleToLongMultiplier);
        }
        public static Point3d ToPoint3d(this Point2d p2d, double z = 0)
        {
            return new Point3d(p2d.X, p2d.Y, z);
        }
        /// <summary>
        /// Open polylines always give false. For a closed polyline, Clipper's PointInPolygon
        /// returns 0 for outside and a nonzero value for inside or on the boundary. The outline is
        /// built with the factor 100000, the same as ToIntPoint's default.
        /// </summary>
        public static bool IsInClosedPolyline(this Point2d p2d, Polyline ClosedPolyline, double tolerance)
        {
            bool IsInClosedPolyline = false;
            if (ClosedPolyline.Closed)
            {
                List<ClipperLib.IntPoint> clipperPoints = ClosedPolyline.ToClippPath(100000);
                ClipperLib.IntPoint ip = p2d.ToIntPoint();
                int PointInPolygonResult = ClipperLib.Clipper.PointInPolygon(ip, clipperPoints);
                if (PointInPolygonResult != 0)
                {
                    IsInClosedPolyline = true;
                }
                else
                {
                    // A point just outside the integer outline still counts when its distance to
                    // the real curve, arcs included, is within tolerance.
                    Point3d p3d = new Point3d(p2d.X, p2d.Y, 0);
                    var pt = ClosedPolyline.GetClosestPointTo(p3d, false);
                    double distance = p3d.DistanceTo(pt);
                    if (distance <= tolerance)
                    {
                        IsInClosedPolyline = true;
                    }
                }
            }
            return IsInClosedPolyline;
        }
        /// <summary>
        /// Tests the top-level contours and their direct children, and no deeper level of the tree.
        /// Outer contours set IsInPolyTree and holes set IsOnHole. Each test overwrites the
        /// previous value of its own flag. The search stops once a hole contains the point, or once
        /// the point is inside an outer contour and not flagged in a hole. The result is true only
        /// for inside and not in a hole.
        /// </summary>
        public static bool IsInClipperPolyTree(this Point2d p2d, ClipperLib.PolyTree PolyTree)
        {
            bool IsInPolyTree = false;
            bool IsOnHole = false;
            ClipperLib.IntPoint ip = p2d.ToIntPoint();
            foreach (ClipperLib.PolyNode pn in PolyTree.Childs)
            {
                // első szintű
                List<ClipperLib.IntPoint> polygon = pn.Contour;
                if (pn.IsHole)
                {
                    IsOnHole = ip.IsInClipperPolygon(polygon);
                }
                else
                {
                    IsInPolyTree = ip.IsInClipperPolygon(polygon);
                }
                foreach (ClipperLib.PolyNode pn2 in pn.Childs)
                {
                    // másodszintű
                    polygon = pn2.Contour;
                    if (pn2.IsHole)
                    {
                        IsOnHole = ip.IsInClipperPolygon(polygon);
                    }
                    else
                    {
                        IsInPolyTree = ip.IsInClipperPolygon(polygon);
                    }
                    if (IsOnHole)
                    {
                        break;
                    }
                }
                if (IsInPolyTree && !IsOnHole)
                {
                    break;
                }
            }
            return (IsInPolyTree && !IsOnHole);
        }
        public static ClipperLib.IntPoint ToIntPoint(this Point3d p3d, long DoubleToLongMultiplier = 100000)
        {
            return new ClipperLib.IntPoint(p3d.X * DoubleToLongMultiplier, p3d.Y * DoubleToLongMultiplier);
        }
        public static Point2d ToPoint2d(this Point3d p3d)
        {
            return new Point2d(p3d.X, p3d.Y);
        }
        /// <summary>
        /// Returns true at the first segment whose AutoCAD geometry curve contains the point within
        /// t, using the point's own Z. Only Arc and Line segment types produce a curve. Other
        /// types, such as zero-length segments, are skipped.
        /// </summary>
        public static bool IsOnPolyline(this Point3d pt, Polyline pl, Tolerance t)
        {
            bool IsOnPolyline = false;
            for (int i = 0; i <= pl.NumberOfVertices - 1; i++)
            {
                Curve3d crv = null;
                if (pl.GetSegmentType(i) == SegmentType.Arc)
                {
                    crv = pl.GetArcSegmentAt(i);
                }
                else if (pl.GetSegmentType(i) == SegmentType.Line)
                {
                    crv = pl.GetLineSegmentAt(i);
                }

                if (crv != null)
                {
                    IsOnPolyline = crv.IsOn(pt, t);
                    // The temporary geometry segment is disposed on each pass, before the loop can
                    // break.
                    crv.Dispose();
                    if (IsOnPolyline)
                        break;
                }
            }
            return IsOnPolyline;
        }
        /// <summary>
        /// This works like the Point3d overload, but the point is lifted to Z = 0 before the
        /// on-curve test.
        /// </summary>
        public static bool IsOnPolyline(this Point2d pt, Polyline pl, Tolerance t)
        {
            bool IsOnPolyline = false;
            for (int i = 0; i <= pl.NumberOfVertices - 1; i++)
            {
                Curve3d crv = null;
                if (pl.GetSegmentType(i) == SegmentType.Arc)
                {
                    crv = pl.GetArcSegmentAt(i);
                }
                else if (pl.GetSegmentType(i) == SegmentType.Line)
                {
                    crv = pl.GetLineSegmentAt(i);
                }

                if (crv != null)
                {
                    IsOnPolyline = crv.IsOn(new Point3d(pt.X, pt.Y, 0), t);
                    crv.Dispose();
                    if (IsOnPolyline)
                        break;
                }
            }
            return IsOnPolyline;
        }
        /// <summary>
        /// Tests only the straight legs between the vertices that VertexAt returns, one after
        /// another.
        /// </summary>
        public static bool IsOnMultiLine(this Point3d pt, Mline ml, Tolerance t)
        {
            bool isOnMultiLine = false;
            int lastSegmentIndex = ml.NumberOfVertices - 1;

            Point3d p3dStart = ml.VertexAt(0);
            Point3d p3dEnd = ml.VertexAt(lastSegmentIndex);
            bool isMlineClosed = p3dStart.Equals(p3dEnd);

            for (int i = 0; i <= lastSegmentIndex; i++)
            {
                int segmentIndexTest = i + 1;
                // The last index has no following vertex, so it starts no segment.
                if (segmentIndexTest <= lastSegmentIndex)
                {
                    LineSegment3d seg = new LineSegment3d(ml.VertexAt(i), ml.VertexAt(segmentIndexTest));
                    isOnMultiLine = seg.IsOn(pt, t);
                    seg.Dispose();
                    if (isOnMultiLine)
                        break;
                }
            }
            // The closing leg from the last vertex to the first is added only for a closed
            // multiline whose end vertices differ, so no zero-length segment is tested.
            if (ml.IsClosed && isOnMultiLine == false && isMlineClosed == false)
            {
                LineSegment3d seg = new LineSegment3d(p3dStart, p3dEnd);
                isOnMultiLine = seg.IsOn(pt, t);
                seg.Dispose();
            }
            return isOnMultiLine;
        }
        /// <summary>
        /// Grows the hatch boundaries outward by Tolerance and then tests containment in the grown
        /// area. A point lying within Tolerance of the filled region therefore counts as on the
        /// hatch, while hole edges are pulled inward.
        /// </summary>
        public static bool IsOnHatch(this Point3d pt, Hatch h, double Tolerance)
        {
            bool isOnHatch = false;
            Point2d p2d = pt.ToPoint2d();
            List<List<ClipperLib.IntPoint>> paths = h.ToClippPaths(100000);
            // The miter limit is 2 and the arc tolerance is 0.25, both in scaled integer units.
            // Round joins keep the grown outline at a constant distance around corners.
            ClipperLib.ClipperOffset co = new ClipperLib.ClipperOffset(2, (0.25));
            co.AddPaths(paths, ClipperLib.JoinType.jtRound, ClipperLib.EndType.etClosedPolygon);
            ClipperLib.PolyTree pt2 = new ClipperLib.PolyTree();
            // The offset delta has to be scaled by the same 100000 as the paths. For example, a
            // tolerance of 0.01 becomes a delta of 1000 integer units.
            co.Execute(ref pt2, Tolerance * 100000);
            isOnHatch = p2d.IsInClipperPolyTree(pt2);
            return isOnHatch;
        }
        /// <summary>
        /// This is the same grown-hatch test as the Point3d overload, taking the 2D point directly.
        /// </summary>
        public static bool IsOnHatch(this Point2d pt, Hatch h, double Tolerance)
        {
            bool isOnHatch = false;
           
            List<List<ClipperLib.IntPoint>> paths = h.ToClippPaths(100000);
            ClipperLib.ClipperOffset co = new ClipperLib.ClipperOffset(2, (0.25));
            co.AddPaths(paths, ClipperLib.JoinType.jtRound, ClipperLib.EndType.etClosedPolygon);
            ClipperLib.PolyTree pt2 = new ClipperLib.PolyTree();
            co.Execute(ref pt2, Tolerance * 100000);
            isOnHatch = pt.IsInClipperPolyTree(pt2);
            return isOnHatch;
        }
        /// <summary>
        /// Splits the plane into 5000-unit blocks starting at X 200000 and Y 5900000. It then
        /// divides each block into pieces×pieces cells and numbers them from 1, left to right and
        /// top to bottom. The non-integer form is "satnum/snum-cell". For example, 12, 34 and cell
        /// 56 at scale 1 give "12/34-056", and "1234056" in IntegerStyle.
        /// </summary>
        public static string Nomenklatura(this Point3d pt, double Ltscale, bool IntegerStyle = false)
        {
            double _y = pt.Y;
            double _x = pt.X;
            int pieces = 20;
            string format = "0000";
            // integer esetén nem kell * pieces mert 1-től indít a számlálás
            int satnum = (int)(Math.Truncate((_x - 200000) / 5000));
            int snum = (int)(Math.Truncate((_y - 5900000) / 5000));

            _y = Math.Truncate(_y - (((snum) * 5000) + 5900000));
            _x = Math.Truncate(_x - ((satnum) * 5000 + 200000));

            // The scale is matched exactly. Any value not listed, 10 included, keeps 20 pieces and
            // the "0000" format.
            switch (Ltscale)
            {
                case 0.5:
                    pieces = 20;
                    format = "0000";
                    break;

                case 1:
                    pieces = 10;
                    format = "000";
                    break;

                case 2:
                    pieces = 5;
                    format = "00";
                    break;

                case 5:
                    pieces = 2;
                    format = "0";
                    break;
            }
            // 5000/pieces is integer division, giving cells of 250, 500, 1000 or 2500. x_siffra is
            // the row counted from the top starting at 1, and y_siffra is the column counted from
            // the right starting at 0. At scale 1, offsets (250,4750) give row 1 and column 9, so
            // cell 1*10-9=1. Offsets (4750,250) give 10*10-0=100.
            int x_siffra = pieces - (int)Math.Truncate(_y / (5000 / pieces));
            int y_siffra = pieces - ((int)Math.Truncate(_x / (5000 / pieces)) + 1);
            int y_betu = (x_siffra * pieces) - y_siffra;

            if (IntegerStyle)
            {
                // At scale 10 only the two block numbers are returned, with no cell part.
                if (Ltscale == 10)
                {
                    return satnum.ToString() + snum.ToString();
                }
                return satnum.ToString() + snum.ToString() + y_betu.ToString(format);
            }
            else
            {
                if (Ltscale == 10)
                {
                    return satnum.ToString() + "/" + snum.ToString();
                }
                return satnum.ToString() + "/" + snum.ToString() + "-" + y_betu.ToString(format);
            }
        }
        /// <summary>
        /// Takes the XY direction from start to end, which Vector2d.Angle gives in [0,2π). It flips
        /// that direction by π when it points leftward, so the result lies in [0,π/2] or [3π/2,2π)
        /// and text reads left to right. For example, 120° becomes 300° and 200° becomes 20°.
        /// </summary>
        public static double GetAnnotationRotation(this Curve3d seg)
        {
            double ang = 0;
            Vector2d _v2 = new Vector2d(seg.EndPoint.X - seg.StartPoint.X, seg.EndPoint.Y - seg.StartPoint.Y);
            ang = _v2.Angle;
            if (ang > Math.PI / 2)
            {
                if (ang < Math.PI)
                {
                    // After adding π the angle is at least 3π/2, so the second test below cannot
                    // undo this flip.
                    ang = ang + Math.PI;
                }
                if (ang >= Math.PI && ang < 3 * Math.PI / 2)
                {
                    ang = ang - Math.PI;
                }
            }
            return ang;
        }
        /// <summary>
        /// Builds a flat vector of length distance in the direction angle, given in radians from
        /// +X, with Z fixed at 0.
        /// </summary>
        public static Vector3d GetVector3dByAngleAndDistance_z0(this Point3d pt, double angle, double distance)
        {
            Vector3d v3d = new Vector3d(0, 0, 0);
            double x = Math.Cos(angle) * distance;
            double y = Math.Sin(angle) * distance;
            v3d = new Vector3d(x, y, 0);
            return v3d;
        }
        /// <summary>
        /// Uses the same flipping rule as the overload above. segmentangle2D returns the unflipped
        /// direction, and rotated180 reports whether π was added or subtracted.
        /// </summary>
        public static double GetAnnotationRotation(this Curve3d seg, out bool rotated180, out double segmentangle2D)
        {
            double ang = 0;
            rotated180 = false;
            Vector2d _v2 = new Vector2d(seg.EndPoint.X - seg.StartPoint.X, seg.EndPoint.Y - seg.StartPoint.Y);
            ang = _v2.Angle;
            segmentangle2D = ang;
            if (ang > Math.PI / 2)
            {
                if (ang < Math.PI)
                {
                    ang = ang + Math.PI;
                    rotated180 = true;
                }
                if (ang >= Math.PI && ang < 3 * Math.PI / 2)
                {
                    ang = ang - Math.PI;
                    rotated180 = true;
                }
            }
            return ang;
        }
        /// <summary>
        /// Picks a point count so that no chord strays from the arc by more than
        /// chordHeightTolerance. A chord of height h spans a central angle theta of
        /// 2·acos((r-h)/r). For example, r=10 and h=0.1 give theta≈0.283. An EndAngle of π/2 gives
        /// 5.55, so 6 chords and 7 points.
        /// </summary>
        public static List<Point2d> GetSamplePointsbyTolerance(this CircularArc2d arc, double chordHeightTolerance)
        {
            double r = arc.Radius;
            double ang, theta;
            int pointnum;
            if (r > 0)
            {
                theta = 2 * Math.Acos((r - chordHeightTolerance) / r);
                ang = arc.EndAngle;
                // EndAngle is used as the swept angle, and the quotient is the number of whole
                // steps that fit in it.
                pointnum = (int)Math.Truncate(ang / theta);

                // szám utáni 5 tizedesnél nagyobb?
                double mod = ((ang / theta) - pointnum);

                // Any remainder needs one more chord, plus one point for the arc's start. An exact
                // fit needs only the start point added.
                if (mod > 0.00001)
                {
                    pointnum = pointnum + 2;
                }
                else
                {
                    pointnum = pointnum + 1;
                }
            }
            else
            {
                // A radius of zero or less falls back to a single sample point.
                pointnum = 1;
            }
            var samplePoints = arc.GetSamplePoints(pointnum);
            return samplePoints.ToList();
        }
        /// <summary>
        /// Returns the shared stretch of two collinear segments, or null. For example, Main
        /// (0,0)-(10,0) and Test (5,0)-(15,0) set isOn1 and isOn4, giving (5,0)-(10,0). Segments
        /// that only touch, such as Test (10,0)-(15,0), collapse to a zero-length result and return
        /// null. The result's direction follows the chosen endpoints, not necessarily Main's
        /// direction.
        /// </summary>
        public static LineSegment2d GetOverlap(this LineSegment2d MainSegm, LineSegment2d TestSegm, Tolerance t)
        {
            LineSegment2d OverlapLineSegment = null;

            if (MainSegm.IsColinearTo(TestSegm, t))
            {
                bool isOn1 = MainSegm.IsOn(TestSegm.StartPoint, t);
                bool isOn2 = MainSegm.IsOn(TestSegm.EndPoint, t);
                bool isOn3 = TestSegm.IsOn(MainSegm.StartPoint, t);
                bool isOn4 = TestSegm.IsOn(MainSegm.EndPoint, t);

                if (isOn1 || isOn2 || isOn3 || isOn4)
                {
                    Point2d p1 = new Point2d();
                    Point2d p2 = new Point2d();
                    // Test lies inside Main, so Test itself is the overlap. The next branch
                    // handles the case where Main lies inside Test.
                    if (isOn1 && isOn2)
                    {
                        p1 = TestSegm.StartPoint;
                        p2 = TestSegm.EndPoint;
                    }
                    else if (isOn3 && isOn4)
                    {
                        p1 = MainSegm.StartPoint;
                        p2 = MainSegm.EndPoint;
                    }
                    else if (isOn1)
                    {
                        p1 = TestSegm.StartPoint;
                        if (isOn3)
                        {
                            p2 = MainSegm.StartPoint;
                        }
                        else
                        {
                            p2 = MainSegm.EndPoint;
                        }
                    }
                    else if (isOn2)
                    {
                        p1 = TestSegm.EndPoint;
                        if (isOn3)
                        {
                            p2 = MainSegm.StartPoint;
                        }
                        else
                        {
                            p2 = MainSegm.EndPoint;
                        }
                    }
                    // Overlaps no longer than the point tolerance plus a small margin are treated
                    // as touching, not overlapping.
                    if (p1.GetDistanceTo(p2) > t.EqualPoint + 0.00001)
                    {
                        OverlapLineSegment = new LineSegment2d(p1, p2);
                    }
                }
            }
            return OverlapLineSegment;
        }
        /// <summary>
        /// Removes the stretch covered by SubtractSegm from MainSegm and returns the pieces left.
        /// The endpoint parameters are ordered and clamped to Main's 0..1 range. For example, Main
        /// (0,0)-(10,0) minus (3,0)-(6,0) gives (0,0)-(3,0) and (6,0)-(10,0). A subtraction
        /// covering all of Main returns an empty list.
        /// </summary>
        public static List<LineSegment2d> GetSubtract(this LineSegment2d MainSegm, LineSegment2d SubtractSegm)
        {
            List<LineSegment2d> SubtractResult = new List<LineSegment2d>();
            double p1 = MainSegm.GetParameterOf(SubtractSegm.StartPoint);
            double p2 = MainSegm.GetParameterOf(SubtractSegm.EndPoint);
            LineSegment2d MyLine;
            if (p1 > p2)
            {
                double dtemp = p1;
                p1 = p2;
                p2 = dtemp;
            }
            if (p1 < 0)
                p1 = 0;
            if (p2 > 1)
                p2 = 1;
            // The removed stretch is strictly inside, so both the head and the tail remain. Pieces
            // of 0.001 or shorter are dropped.
            if (p1 > 0 && p2 < 1)
            {
                MyLine = new LineSegment2d(MainSegm.EvaluatePoint(0), MainSegm.EvaluatePoint(p1));
                if (MyLine.Length > 0.001)
                    SubtractResult.Add(MyLine);
                MyLine = new LineSegment2d(MainSegm.EvaluatePoint(p2), MainSegm.EvaluatePoint(1));
                if (MyLine.Length > 0.001)
                    SubtractResult.Add(MyLine);
            }
            else if (p1 == 0 && p2 < 1)
            {
                MyLine = new LineSegment2d(MainSegm.EvaluatePoint(p2), MainSegm.EvaluatePoint(1));
                if (MyLine.Length > 0.001)
                    SubtractResult.Add(MyLine);
            }
            else if (p1 > 0 && p2 == 1)
            {
                MyLine = new LineSegment2d(MainSegm.EvaluatePoint(0), MainSegm.EvaluatePoint(p1));
                if (MyLine.Length > 0.001)
                    SubtractResult.Add(MyLine);
            }
            return SubtractResult;
        }
        /// <summary>
        /// Compares every pair of segments once, which is quadratic in the count. It collects the
        /// node points where segments meet or cross, each tagged with both ObjectIds. With
        /// OnlyDifferentPolyline set, pairs from the same object are skipped. pClosestPoints
        /// remembers the points already recorded, so an endpoint node is added only once.
        /// </summary>
        public static HashSet<TopologyLineSegmentsIntersection> LinesIntersectionPoints(this List<TopologyLineSegment2d> LinesColl, double Tolerance, bool OnlyDifferentPolyline = true)
        {
            HashSet<TopologyLineSegmentsIntersection> intersections = new HashSet<TopologyLineSegmentsIntersection>();
            Tolerance t = new Tolerance(Tolerance, Tolerance + 0.00001);
            Point2dCollection pClosestPoints = new Point2dCollection();
            for (int i = 0; i <= LinesColl.Count - 2; i++)
            {
                TopologyLineSegment2d main = LinesColl[i];
                for (int j = i + 1; j <= LinesColl.Count - 1; j++)
                {
                    TopologyLineSegment2d test = LinesColl[j];
                    bool isSameId = main.ObjectId.Equals(test.ObjectId);
                    if (!(isSameId && OnlyDifferentPolyline))
                    {
                        // A fixed 0.01 tolerance decides whether the pair is examined at all,
                        // independent of the Tolerance argument.
                        var InterSectPR = main.LineSegment2d.IntersectWith(test.LineSegment2d, new Tolerance(0.01, 0.01));
                        if (InterSectPR != null)
                        {
                            if (InterSectPR.Length > 0)
                            {
                                bool hasSameVertex = main.LineSegment2d.StartPoint.Equals(test.LineSegment2d.StartPoint)
                                            | main.LineSegment2d.StartPoint.Equals(test.LineSegment2d.EndPoint)
                                            | main.LineSegment2d.EndPoint.Equals(test.LineSegment2d.StartPoint)
                                            | main.LineSegment2d.EndPoint.Equals(test.LineSegment2d.EndPoint);
                                // Adjacent segments of the same object that share a vertex always
                                // meet there, so that meeting is not recorded as a node.
                                if (!(hasSameVertex && isSameId))
                                {
                                    bool isOnOverlaps = main.LineSegment2d.IsOn(test.LineSegment2d.EndPoint, t);
                                    bool isOnOverlaps2 = main.LineSegment2d.IsOn(test.LineSegment2d.StartPoint, t);
                                    bool isOnOverlaps3 = test.LineSegment2d.IsOn(main.LineSegment2d.EndPoint, t);
                                    bool isOnOverlaps4 = test.LineSegment2d.IsOn(main.LineSegment2d.StartPoint, t);
                                    bool Found = false;
                                    // An endpoint lies on the other segment, as at a T-junction or
                                    // a shared end. The checks below (b1 to b4) try each endpoint
                                    // in turn and stop at the first accepted one.
                                    if (isOnOverlaps2 || isOnOverlaps || isOnOverlaps3 || isOnOverlaps4)
                                    {
                                        // lehet hogy egy közel lezárt 2 dimenziós vonalkoszorú
                                        // a probléma azzal kezdődik hogy egy ponttól indúlt metszés
                                        // ahol a 2 metszéspont és a metszett végpont húzott vonalon van

                                        // a b1-nél ellenőrzöm hogy szomszédos e a vonal

                                        if (isOnOverlaps2 && test.StartPointHasNextLineSegment)
                                        {//b1
                                            // The node is accepted when the endpoint falls inside
                                            // the other segment, away from both of its ends. It is
                                            // also accepted when the endpoint coincides with an
                                            // end of the other segment that has a next segment of
                                            // its own.
                                            if (main.LineSegment2d.StartPoint.GetDistanceTo(test.LineSegment2d.StartPoint) > Tolerance
                                                && main.LineSegment2d.EndPoint.GetDistanceTo(test.LineSegment2d.StartPoint) > Tolerance)
                                                Found = true;
                                            else if (main.LineSegment2d.StartPoint.GetDistanceTo(test.LineSegment2d.StartPoint) <= Tolerance && main.StartPointHasNextLineSegment ||
                                                       main.LineSegment2d.EndPoint.GetDistanceTo(test.LineSegment2d.StartPoint) <= Tolerance && main.EndPointHasNextLineSegment)
                                                Found = true;
                                            if (Found && !pClosestPoints.Contains(test.LineSegment2d.StartPoint))
                                            {
                                                intersections.Add(new TopologyLineSegmentsIntersection(main.ObjectId, test.ObjectId, test.LineSegment2d.StartPoint));
                                                pClosestPoints.Add(test.LineSegment2d.StartPoint);
                                            }
                                        }
                                        // The later checks run only while no earlier check has
                                        // accepted a node for this pair.
                                        if (isOnOverlaps && test.EndPointHasNextLineSegment && !Found)
                                        {//b2
                                            if (main.LineSegment2d.StartPoint.GetDistanceTo(test.LineSegment2d.EndPoint) > Tolerance
                                                && main.LineSegment2d.EndPoint.GetDistanceTo(test.LineSegment2d.EndPoint) > Tolerance)
                                                Found = true;
                                            else if (main.LineSegment2d.StartPoint.GetDistanceTo(test.LineSegment2d.EndPoint) <= Tolerance && main.StartPointHasNextLineSegment ||
                                                        main.LineSegment2d.EndPoint.GetDistanceTo(test.LineSegment2d.EndPoint) <= Tolerance && main.EndPointHasNextLineSegment)
                                                Found = true;
                                            if (Found && !pClosestPoints.Contains(test.LineSegment2d.EndPoint))
                                            {
                                                intersections.Add(new TopologyLineSegmentsIntersection(main.ObjectId, test.ObjectId, test.LineSegment2d.EndPoint));
                                                pClosestPoints.Add(test.LineSegment2d.EndPoint);
                                            }
                                        }

                                        if (isOnOverlaps4 && main.StartPointHasNextLineSegment && !Found)
                                        {//b3
                                            if (test.LineSegment2d.StartPoint.GetDistanceTo(main.LineSegment2d.StartPoint) > Tolerance
                                                && test.LineSegment2d.EndPoint.GetDistanceTo(main.LineSegment2d.StartPoint) > Tolerance)
                                                Found = true;
                                            else if (test.LineSegment2d.StartPoint.GetDistanceTo(main.LineSegment2d.StartPoint) <= Tolerance && test.StartPointHasNextLineSegment ||
                                                        test.LineSegment2d.EndPoint.GetDistanceTo(main.LineSegment2d.StartPoint) <= Tolerance & test.EndPointHasNextLineSegment)
                                                Found = true;
                                            if (Found && !pClosestPoints.Contains(main.LineSegment2d.StartPoint))
                                            {
                                                intersections.Add(new TopologyLineSegmentsIntersection(main.ObjectId, test.ObjectId, main.LineSegment2d.StartPoint));
                                                pClosestPoints.Add(main.LineSegment2d.StartPoint);
                                            }
                                        }

                                        if (isOnOverlaps3 && main.EndPointHasNextLineSegment && !Found)
                                        {//b4
                                            if (test.LineSegment2d.StartPoint.GetDistanceTo(main.LineSegment2d.EndPoint) > Tolerance
                                                && test.LineSegment2d.EndPoint.GetDistanceTo(main.LineSegment2d.EndPoint) > Tolerance)
                                                Found = true;
                                            else if (test.LineSegment2d.StartPoint.GetDistanceTo(main.LineSegment2d.EndPoint) <= Tolerance && test.StartPointHasNextLineSegment ||
                                                        test.LineSegment2d.EndPoint.GetDistanceTo(main.LineSegment2d.EndPoint) <= Tolerance && test.EndPointHasNextLineSegment)
                                                Found = true;
                                            if (Found && !pClosestPoints.Contains(main.LineSegment2d.EndPoint))
                                            {
                                                intersections.Add(new TopologyLineSegmentsIntersection(main.ObjectId, test.ObjectId, main.LineSegment2d.EndPoint));
                                                pClosestPoints.Add(main.LineSegment2d.EndPoint);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // elmenti a default metszéspontot a main-nak
                                        var pr = main.LineSegment2d.IntersectWith(test.LineSegment2d, t);
                                        if (pr != null)
                                        {
                                            if (pr.Length > 0)
                                            {
                                                Point2d two = pr[0];
                                                pClosestPoints.Add(two);
                                                intersections.Add(new TopologyLineSegmentsIntersection(main.ObjectId, test.ObjectId, two));
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            return intersections;
        }
        /// <summary>
        /// Collects segment endpoints that two or more later segments also touch within Tolerance.
        /// For example, with three segments A, B and C meeting at P, A sees B and C, so P is added
        /// once, while B sees only C. Only later segments are counted, so the last segment is never
        /// examined as main.
        /// </summary>
        public static Point2dCollection GetCoincidePoints(this List<TopologyLineSegment2d> HatchLinesColl, double Tolerance)
        {
            Point2dCollection pClosestPoints = new Point2dCollection();
            for (int i = 0; i < HatchLinesColl.Count; i++)
            {
                LineSegment2d main = HatchLinesColl[i].LineSegment2d;
                
                Point2d sp = main.StartPoint;
                Point2d ep = main.EndPoint;
                int count1 = 0;
                int count2 = 0;
                if (i < HatchLinesColl.Count - 1)
                {
                    for (int j = i + 1; j <= HatchLinesColl.Count - 1; j++)
                    {
                        LineSegment2d test = HatchLinesColl[j].LineSegment2d;
                        if (test.StartPoint.GetDistanceTo(sp) <= Tolerance || test.EndPoint.GetDistanceTo(sp) <= Tolerance) 
                            count1++;
                        if (test.StartPoint.GetDistanceTo(ep) <= Tolerance || test.EndPoint.GetDistanceTo(ep) <= Tolerance) 
                            count2++;
                    }
                    if (count1 >= 2)
                        pClosestPoints.Add(sp);
                    if (count2 >= 2)
                        pClosestPoints.Add(ep);
                }
            }
            return pClosestPoints;
        }
        /// <summary>
        /// Builds a new database Line at Z = 0 that is not yet in any database. The caller has to
        /// add it to a database or dispose of it.
        /// </summary>
        public static Line GetDBLine(this LineSegment2d ls2d)
        {
            return new Line(ls2d.StartPoint.ToPoint3d(), ls2d.EndPoint.ToPoint3d());
        }
    }
}
