/*
 * Geometry helpers for the CAD platform's points and curves and for the Clipper polygon library.
 * They convert between Point2d, Point3d, Point3dCollection and Clipper IntPoint, rotate vertex
 * lists, and match or measure points in plan (X and Y only). They also test whether a point lies
 * on or inside polylines, multilines, hatches and Clipper polygon trees, work out readable text
 * angles along segments, sample arcs, overlap or subtract collinear 2D segments, and find junction
 * points among topology line segments. Point-in-area tests go through Clipper's integer space.
 * ToIntPoint scales coordinates by 100000, and the hatch tests grow the boundary by Tolerance *
 * 100000 before asking IsInClipperPolyTree, so the offset and the point use the same scale.
 */
using ClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.Geometry;
using ZCAD = ZwSoft.ZwCAD;

namespace SkaiTopas {

    public static partial class MyExtensions {
        #region Point3d extensions

        // <summary>
        // Transform Collection of Points from Point3d to Point3dCollection
        // </summary>
        // <param name="list"></param>
        // <returns></returns>
        public static Point3dCollection ToPoint3dCollection(this List<Point3d> list) {
            // Points are copied in list order, and an empty list gives an empty collection.
            var p3dColl = new Point3dCollection();
            foreach ( Point3d p3d in list ) {
                p3dColl.Add(p3d);
            }
            return p3dColl;

        }
        // <summary>
        // Rotate Collection of Points by index
        // </summary>
        // <param name="p3dColl"></param>
        // <param name="Offset"></param>
        // <returns></returns>
        public static Point3dCollection Rotate(this Point3dCollection p3dColl, int offset) {
            var newColl = new Point3dCollection();
            // Goes through Rotate<T>, so the closing-ring handling there applies: a collection
            // whose first and last points are equal comes back still closed, with the new first
            // point repeated at the end.
            var newList = p3dColl.ToList();
            newList = newList.Rotate(offset);
            newColl = newList.ToPoint3dCollection();

            return newColl;
        }
        
        // <summary>
        // Rotate Collection of Things by index
        // </summary>
        // <param name="list"></param>
        // <param name="offset"></param>
        // <returns></returns>
        public static List<T> Rotate<T>(this List<T> list, int offset) {
            // A list with zero or one item gives an empty list, not a copy of the input.
            var offsetList = new List<T>();
            if ( list.Count > 1 ) {
                var closedPolyLine = false;
                // Equals is an exact comparison here. A ring whose last point differs from the
                // first by any amount is treated as open and rotated as a plain list.
                if ( list[0].Equals(list[list.Count - 1]) ) {
                    closedPolyLine = true;
                }

                // The repeated closing item is removed from the caller's list itself, not from a
                // copy, so it is not moved into the middle. Example: [A,B,C,A] with offset 1
                // becomes [A,B,C], then [B,C,A], and B is appended to give [B,C,A,B].
                if ( closedPolyLine )
                    list.RemoveAt(list.Count - 1);
                // Skip and Take clamp their counts. An offset of at least Count skips everything
                // and takes everything, and a negative offset skips nothing and takes nothing, so
                // both return the items in their original order.
                offsetList = list.Skip(offset).Concat(list.Take(offset)).ToList();
                if ( closedPolyLine )
                    offsetList.Add(offsetList[0]);
            }

            return offsetList;
        }
        // <summary>
        // Returns the 2d (x,y)distance of two Points in point collection
        // </summary>
        // <param name="p3dColl"></param>
        // <param name="startIndex"></param>
        // <param name="endIndex"></param>
        // <returns></returns>
        public static double GetDistance2d(this Point3dCollection p3dColl, int startIndex, int endIndex) {
            // Sums the plan lengths of the legs from startIndex to endIndex. When endIndex is past
            // the end or startIndex is not below endIndex, it returns 0. Example: (0,0,0),
            // (3,4,9), (3,10,0) with indices 0 and 2 gives 5 + 6 = 11, and the Z values play no
            // part.
            double totalDistance = 0.0;
            if ( endIndex < p3dColl.Count && startIndex < endIndex ) {
                for ( int i = startIndex + 1; i <= endIndex; i++ ) {
                    totalDistance += p3dColl[i].ToPoint2d().GetDistanceTo(p3dColl[i - 1].ToPoint2d());

                }
            }
            return totalDistance;
        }

        // <summary>
        // Returns the 2d (x,y) index and Point3d of intersections of two Point in point collection
        // </summary>
        // <param name="M_p3dColl"></param>
        // <param name="G_p3dColl"></param>
        // <param name="tolerance"></param>
        // <returns></returns>
        public static Dictionary<int, Point3d> GetIntersectionBy2D(this Point3dCollection M_p3dColl, Point3dCollection G_p3dColl, double tolerance = 0.02) {
            // Keys are indexes into M_p3dColl, and values are the matching points from G_p3dColl.
            var found = new Dictionary<int, Point3d>();

            for ( int i = 0; i < M_p3dColl.Count; i++ ) {
                var pt1 = M_p3dColl[i].ToPoint2d();
                foreach ( Point3d p3d in G_p3dColl ) {
                    var pt2 = p3d.ToPoint2d();
                    // The first G point within tolerance in plan wins. The break keeps each M
                    // index to a single entry, which also prevents Add from throwing on a repeated
                    // key.
                    if ( pt1.GetDistanceTo(pt2) <= tolerance ) {
                        found.Add(i, p3d);
                        break;
                    }
                }
            }

            return found;
        }

        // <summary>
        // Checks if the matrix is Uniformly Scaled
        // </summary>
        // <param name="mat"></param>
        // <returns></returns>
        public static bool IsUniformlyScaled(this Matrix3d mat) {
            bool blnuniformlyscaled = false;
            // The scales are read from the matrix's array elements: 0, 1, 4 and 5 give the
            // rotation in plan and the X and Y scales, and element 10 gives the Z scale. Example:
            // a pure scale of 2 has elements 0, 5 and 10 equal to 2 and elements 1 and 4 equal to
            // 0. The rotation is then atan(0) = 0, the X and Y scales are both 2, and the result
            // is true.
            double[] arrMat3d = mat.ToArray();
            double dblrotation = Math.Atan(arrMat3d[4 ] / arrMat3d[0 ]);
            double dblscalex = arrMat3d[0 ] * Math.Cos(dblrotation) + arrMat3d[4 ] * Math.Sin(dblrotation);
            double dblscaley = arrMat3d[5 ] * Math.Cos(dblrotation) - arrMat3d[1 ] * Math.Sin(dblrotation);
            double dblscalez = arrMat3d[10 ];
            // The scales are compared with exact equality and no tolerance.
            if ( ( dblscalex == dblscaley ) && ( dblscalex == dblscalez ) )
                blnuniformlyscaled = true;
            return blnuniformlyscaled;
        }
        // <summary>
        // Finds Polar Point and returns 2d Point
        // </summary>
        // <param name="pPt"></param>
        // <param name="dAng"></param>
        // <param name="dDist"></param>
        // <returns></returns>
        public static Point2d GetPolarPoint(this Point2d pPt, double dAng, double dDist) {
            // The angle is in radians, counterclockwise from the X axis. Example: from (1,1) at
            // angle π/2 and distance 2 the result is (1,3), up to floating-point rounding in the
            // cosine.
            return new Point2d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng));
        }
        // <summary>
        // Finds Polar Point and returns 3d Point
        // </summary>
        // <param name="pPt"></param>
        // <param name="dAng"></param>
        // <param name="dDist"></param>
        // <returns></returns>
        public static Point3d GetPolarPoint(this Point3d pPt, double dAng, double dDist) {
            // Only X and Y move, and Z is kept from the input point.
            return new Point3d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng), pPt.Z);
        }
        #endregion
        #region Point2d extensions
        // <summary>
        // Transfomr 2dPoint to IntPoint with multiplication
        // </summary>
        // <param name="p2d"></param>
        // <param name="DoubleToLongMultiplier"></param>
        // <returns></returns>
        public static IntPoint ToIntPoint(this Point2d p2d, long DoubleToLongMultiplier = 100000) {
            // Clipper's IntPoint(double, double) casts each scaled value to a long, so digits
            // beyond the multiplier are dropped. Example: X = 1.234567 with the default 100000
            // gives 123456.7, which is stored as 123456.
            return new IntPoint(p2d.X * DoubleToLongMultiplier, p2d.Y * DoubleToLongMultiplier);
        }
     
        // <summary>
        // Point2dToPoint3d
        // </summary>
        // <param name="p2d"></param>
        // <param name="z"></param>
        // <returns></returns>
        public static Point3d ToPoint3d(this Point2d p2d, double z = 0) {
            return new Point3d(p2d.X, p2d.Y, z);
        }
        // <summary>
        // Check if Point2d is inside ClosedPolyline or on the ClosedPolyline
        // </summary>
        // <param name="p2d"></param>
        // <param name="ClosedPolyline"></param>
        // <param name="tolerance"></param>
        // <returns></returns>
        public static bool IsInClosedPolyline(this Point2d p2d, ZCAD.DatabaseServices.Polyline ClosedPolyline, double tolerance) {
            var found = false;

            // A polyline that is not closed gives false without any test.
            if ( ClosedPolyline.Closed ) {
                var p3_clipp = ClosedPolyline.ToClippPath();
                var p2d_clipp = p2d.ToIntPoint();
                // Clipper.PointInPolygon returns 0 for outside, 1 for inside and -1 for on the
                // boundary. Both nonzero values count as found.
                var result = Clipper.PointInPolygon(p2d_clipp, p3_clipp);
                if ( result != 0 ) {
                    found = true;
                } else {
                    // If Clipper says outside, the point is tested again against the real curve at
                    // Z 0. It is found when it lies within tolerance of the nearest point on the
                    // polyline, and GetClosestPointTo with false does not extend the curve.
                    var p3d = new Point3d(p2d.X, p2d.Y, 0);
                    var closest = ClosedPolyline.GetClosestPointTo(p3d, false);
                    var distance = p3d.DistanceTo(closest);
                    if ( distance <= tolerance ) {
                        found = true;
                    }
                }
            }
            return found;
        }
 
        /// <summary>
        /// Looks only at the tree's top-level nodes and their direct children. The point counts as
        /// inside when it falls in at least one outer contour and in no hole visited, so an empty
        /// tree gives false.
        /// </summary>
        public static bool IsInClipperPolyTree(this Point2d p2d, PolyTree PolyTree) {
            var isinpolytree = false;
            var holefound=false;
            var p2d_clipp = p2d.ToIntPoint();
            foreach ( PolyNode polynode in PolyTree.Childs ) {
                var p_clipp = polynode.Contour;
                if ( polynode.IsHole ) {
                    // The flags are combined with OR, so one hit in any contour is kept for the
                    // rest of the scan.
                    holefound |= p2d_clipp.IsInClipperPolygon(p_clipp);
                } else {
                    isinpolytree |= p2d_clipp.IsInClipperPolygon(p_clipp);
                }
                foreach ( PolyNode childpoly in polynode.Childs ) {
                    var child_p_clipp = childpoly.Contour;
                    if ( childpoly.IsHole ) {
                        holefound |= p2d_clipp.IsInClipperPolygon(child_p_clipp);
                    } else {
                        isinpolytree |= p2d_clipp.IsInClipperPolygon(child_p_clipp);
                    }
                    // A hole hit stops scanning this node's children only. The outer loop carries
                    // on, but holefound stays true, so the final result is already false.
                    if ( holefound )
                        break;
                }

            }
            return (isinpolytree && !holefound) ? true : false;
        }
        #endregion

        #region Point3d extensions

        // <summary>
        //Point3dToIntPoint
        // </summary>
        // <param name="p3d"></param>
        // <param name="DoubleToLongMultiplier"></param>
        // <returns></returns>
        public static IntPoint ToIntPoint(this Point3d p3d, long DoubleToLongMultiplier = 100000) {
            // Z is dropped, so points that differ only in height map to the same IntPoint.
            return new IntPoint(p3d.X * DoubleToLongMultiplier, p3d.Y * DoubleToLongMultiplier);
        }
      
        // <summary>
        //  3d Point to 2d Point
        // </summary>
        // <param name="p3d"></param>
        // <returns></returns>
        public static Point2d ToPoint2d(this Point3d p3d) {
            return new Point2d(p3d.X, p3d.Y);
        }
        // <summary>
        // Check if 3d Point is On Polyline
        // </summary>
        // <param name="pt"></param>
        // <param name="pl"></param>
        // <param name="t"></param>
        // <returns></returns>
        public static bool IsOnPolyline(this Point3d pt, ZCAD.DatabaseServices.Polyline pl, Tolerance t) {
            var found = false;
            // Tries each vertex index as a segment start and returns on the first segment that
            // contains the point. A polyline with no vertices gives false.
            for ( int i = 0; i <= pl.NumberOfVertices - 1; i++ ) {

                ZCAD.Geometry.Curve3d segment = null;
                ZCAD.DatabaseServices.SegmentType type = pl.GetSegmentType(i);
                // Indexes whose segment type is neither Arc nor Line get no segment and are
                // skipped.
                if ( type == ZCAD.DatabaseServices.SegmentType.Arc ) {
                    segment = pl.GetArcSegmentAt(i);

                } else if ( type == ZCAD.DatabaseServices.SegmentType.Line ) {
                    segment = pl.GetLineSegmentAt(i);

                }
                if ( segment != null ) {
                    found = segment.IsOn(pt, t);
                    // Each segment returned by GetArcSegmentAt or GetLineSegmentAt is a new
                    // geometry object, and it is disposed as soon as it has been tested.
                    segment.Dispose();
                    if ( found )
                        break;
                }
            }

            return found;
        }
        // <summary>
        // Check if 2d Point ( with sero Z value ) is On Polyline
        // </summary>
        // <param name="pt"></param>
        // <param name="pl"></param>
        // <param name="t"></param>
        // <returns></returns>
        public static bool IsOnPolyline(this Point2d pt, ZCAD.DatabaseServices.Polyline pl, Tolerance t) {
            var found = false;
            for ( int i = 0; i <= pl.NumberOfVertices - 1; i++ ) {

                ZCAD.Geometry.Curve3d segment = null;
                ZCAD.DatabaseServices.SegmentType type = pl.GetSegmentType(i);
                if ( type == ZCAD.DatabaseServices.SegmentType.Arc ) {
                    segment = pl.GetArcSegmentAt(i);

                } else if ( type == ZCAD.DatabaseServices.SegmentType.Line ) {
                    segment = pl.GetLineSegmentAt(i);

                }
                if ( segment != null ) {
                    // The point is tested at Z 0. A polyline whose segments lie at another
                    // elevation will not match, even when the point lies on it in plan.
                    found = segment.IsOn(new Point3d(pt.X, pt.Y, 0), t);
                    segment.Dispose();

                    if ( found )
                        break;
                }
            }

            return found;
        }
        // <summary>
        // Checks 3d Point is On Multiline
        // </summary>
        // <param name="pt"></param>
        // <param name="ml"></param>
        // <returns></returns>
        public static bool IsOnMultiLine(this Point3d pt, ZCAD.DatabaseServices.Mline ml, Tolerance t) {
            var found = false;

            // Builds straight segments between consecutive vertices. The loop runs
            // NumberOfVertices times, but the i_plus check leaves only NumberOfVertices - 1 pairs.
            var nLinesCount = ml.NumberOfVertices;
            var pt1 = ml.VertexAt(0);
            var pt2 = ml.VertexAt(nLinesCount - 1);
            // isclosed means the first and last vertices are equal, so the vertex list already
            // returns to its start.
            var isclosed = pt1.Equals(pt2);

            for ( int i = 0; i <= nLinesCount - 1; i++ ) {
                var i_plus = i + 1;
                if ( i_plus <= nLinesCount - 1 ) {
                    var mlLinesegm = new LineSegment3d(ml.VertexAt(i), ml.VertexAt(i_plus));
                    found = mlLinesegm.IsOn(pt, t);
                    mlLinesegm.Dispose();
                    if ( found )
                        break;
                }
            }
            // The closing segment from the last vertex back to the first is tested only when three
            // things hold: the multiline is flagged closed, no segment matched yet, and its end
            // vertices differ. This avoids testing a zero-length segment.
            if ( ml.IsClosed && ( !found ) && ( !isclosed ) ) {
                var mlLinesegm = new LineSegment3d(pt1, pt2);
                found = mlLinesegm.IsOn(pt, t);
                mlLinesegm.Dispose();
            }
            return found;
        }
        // <summary>
        // Checks if 3dPoint is On Hatch
        // </summary>
        // <param name="pt"></param>
        // <param name="h"></param>
        // <param name="Tolerance"></param>
        // <returns></returns>
        public static bool IsOnHatch(this Point3d pt, ZCAD.DatabaseServices.Hatch h, double Tolerance) {
            var found = false;
            var p2d_pt = pt.ToPoint2d();
            // The hatch boundaries become Clipper paths and are grown outward by the tolerance
            // with round joins. A point within Tolerance of the boundary therefore lands inside
            // the grown area.
            var hatchpoly = h.ToClippPaths();

            var polyoffset = new ClipperOffset();
            polyoffset.AddPaths(hatchpoly, JoinType.jtRound, EndType.etClosedPolygon);
            var hole = new PolyTree();
            // The delta uses the same 100000 scale as ToIntPoint's default. Example: a tolerance
            // of 0.02 grows the boundary by 2000 integer units.
            polyoffset.Execute(ref hole, Tolerance * 100000);

            found = p2d_pt.IsInClipperPolyTree(hole);

            return found;
        }
        // <summary>
        // Checks if 2dPoint is On Hatch
        // </summary>
        // <param name="pt"></param>
        // <param name="h"></param>
        // <param name="Tolerance"></param>
        // <returns></returns>
        public static bool IsOnHatch(this Point2d pt, ZCAD.DatabaseServices.Hatch h, double Tolerance) {
            var found = false;

            // Works the same way as the Point3d overload, but the point is already in plan.
            var hatchpoly = h.ToClippPaths();

            var polyoffset = new ClipperOffset();
            polyoffset.AddPaths(hatchpoly, JoinType.jtRound, EndType.etClosedPolygon);
            var hole = new PolyTree();
            polyoffset.Execute(ref hole, Tolerance * 100000);

            found = pt.IsInClipperPolyTree(hole);

            return found;
        }
        // <summary>
        // Calculates number accordingly to scale arg.
        // and reports it as DisponentedXXXX basic satndart (10,20,50) or in Integer format(1,2,5) * scale
        // </summary>
        // <param name="pt"></param>
        // <param name="Ltscale"></param>
        // <param name="IntegerStyle"></param>
        // <returns></returns>
        public static string Nomenklatura(this Point3d pt, double Ltscale, bool IntegerStyle = false) {

            // Works out a code for the point from fixed 5000-unit blocks counted from X = 200000
            // and Y = 5900000, plus a cell number inside that block. Example: X = 212345, Y =
            // 5917890 and Ltscale 1 give block 2 in X and 3 in Y, with relative coordinates 2345
            // and 2890.
            var Yneg = pt.Y;// center of Geographical point
            var Xneg = pt.X;// bottom left of Geographical point

            var factor = (int)20; // 20x50 --> 0.5m x 0.5m
            var segment5km = (int)0;//segmants by 5 km in y coordinates 
            var segment5kmX = (int)0;//segmants by 5 km in x coordinates 
            var formatstr = "0000";
            var res = (string)"";

            segment5kmX = (int)Math.Truncate(( Xneg - 200000 ) / 5000);//Xdispos 00E
            segment5km = (int)Math.Truncate(( Yneg - 5900000 ) / 5000);   // Ydispos 00W           
            Yneg = Math.Truncate(Yneg - ( segment5km * 5000 + 5900000 ));//Defined relative Y --> from 0 to 5000
            Xneg = Math.Truncate(Xneg - ( segment5kmX * 5000 + 200000 ));//Defined relative X --> from 0 to 5000

            // The switch uses exact double equality. Any other Ltscale, including 10, keeps the
            // defaults of factor 20 and format "0000".
            switch ( Ltscale ) {
                case 0.5d:
                    //1:200
                    factor = 20;
                    formatstr = "0000";
                    break;
                case 1d:
                    //1:500
                    factor = 10;
                    formatstr = "000";
                    break;
                case 2d:
                    //1:1000
                    factor = 5;
                    formatstr = "00";
                    break;
                case 5d:
                    //1:2500
                    factor = 2;
                    formatstr = "0";
                    break;
            }

            // 5000 / factor is integer division, so the cell size is 250, 500, 1000 or 2500 units.
            // NumY counts rows down from the top of the block, and NumX counts columns back from
            // the right. In the example above with a cell size of 500: NumY = 10 - 5 = 5, NumX =
            // 10 - (4 + 1) = 5, and Num = 5 * 10 - 5 = 45.
            var NumY = factor - (int)Math.Truncate(Yneg / ( 5000 / factor ));
            var NumX = factor - ( (int)Math.Truncate(Xneg / ( 5000 / factor )) + 1 );
            var Num = NumY * factor - NumX;

            // With IntegerStyle the parts are joined with no separators, so the example gives
            // "23045". Otherwise it gives "2/3-045". With Ltscale 10 only the block numbers are
            // written and Num is left out.
            if ( IntegerStyle ) {
                res = ( Ltscale == 10 )
                    ? segment5kmX.ToString() + segment5km.ToString()
                    : segment5kmX.ToString() + segment5km.ToString() + Num.ToString(formatstr);
            } else {
                res = ( Ltscale == 10 )
                    ? segment5kmX.ToString() + "/" + segment5km.ToString()
                    : segment5kmX.ToString() + "/" + segment5km.ToString() + "-" + Num.ToString(formatstr);
            }

            return res;
        }




        #endregion

        #region CurveExtenstions

        public static double GetAnnotationRotation(this Curve3d seg) {
            var rot = 0.0; //radians

            // Uses only the end points in X and Y, so for an arc this is the chord direction.
            // Vector2d.Angle lies in the range [0, 2π).
            var segVector = new Vector2d(seg.EndPoint.X - seg.StartPoint.X, seg.EndPoint.Y - seg.StartPoint.Y);
            rot = segVector.Angle;

            // Flips angles that would put text upside down. An angle in (π/2, π) gains π and lands
            // in (3π/2, 2π), and an angle in [π, 3π/2) loses π and lands in [0, π/2). Example: a
            // segment from (0,0) to (-1,1) has angle 3π/4 and comes out as 7π/4. The first branch
            // leaves the angle at or above 3π/2, so the second branch never also fires.
            if ( rot > Math.PI / 2 ) {
                if ( rot < Math.PI )
                    rot = rot + Math.PI;
                if ( rot >= Math.PI & rot < Math.PI * 1.5 )
                    rot = rot - Math.PI;
            }

            return rot;
        }
        /// <summary>
        /// Returns a vector of length distance at the given angle in radians in the XY plane, with
        /// Z 0. Example: angle 0 and distance 5 give (5,0,0).
        /// </summary>
        public static Vector3d GetVector3dByAngleAndDistance_z0(this Point3d pt, double angle, double distance) {
            var mvect = new Vector3d(0, 0, 0);

            var xPoint = Math.Cos(angle) * distance;
            var yPoint = Math.Sin(angle) * distance;

            mvect = new Vector3d(xPoint, yPoint, 0);

            return mvect;

        }

        /// <summary>
        /// Works the same way as the one-argument GetAnnotationRotation. It also returns the raw
        /// chord angle in segmentangle2D and sets rotated180 when the angle was flipped by π.
        /// Example: a raw angle of 5π/4 gives π/4 with rotated180 true.
        /// </summary>
        public static double GetAnnotationRotation(this Curve3d seg, out bool rotated180, out double segmentangle2D) {
            var rot = 0.0; //radians
            rotated180 = false;

            var segVector = new Vector2d(seg.EndPoint.X - seg.StartPoint.X, seg.EndPoint.Y - seg.StartPoint.Y);
            rot = segVector.Angle;
            segmentangle2D = rot;
            if ( rot > Math.PI / 2 ) {
                if ( rot < Math.PI ) {
                    rot = rot + Math.PI;
                    rotated180 = true;
                }
                if ( rot >= Math.PI & rot < Math.PI * 1.5 ) {
                    rot = rot - Math.PI;
                    rotated180 = true;
                }
            }

            return rot;
        }

        /// <summary>
        /// Picks enough sample points that each chord stays within chordHeightTolerance of the arc.
        /// maxangle is the largest angle whose chord has a sagitta of at most that tolerance, from
        /// 2·acos((r - h) / r).
        /// </summary>
        public static List<Point2d> GetSamplePointsbyTolerance(this CircularArc2d arc, double chordHeightTolerance) {

            var maxangle = 0.0;

            var arcrad = arc.Radius;
            int sampCount;

            if ( arcrad > 0 ) {
                maxangle = 2 * Math.Acos(( arcrad - chordHeightTolerance ) / arcrad);


                var endAngle = arc.EndAngle;
                // Example: r = 10 and h = 0.1 give maxangle = 2·acos(0.99) ≈ 0.283. With EndAngle
                // = π/2 the quotient is about 5.55, so the count truncates to 5. The remainder is
                // above 1e-5, so the count becomes 7 points, or 6 intervals. An exact quotient of
                // 5 gives 6 points.
                sampCount = (int)Math.Truncate(endAngle / maxangle);
                var remainder = endAngle / maxangle - sampCount;
                if ( remainder > 0.00001 ) {
                    sampCount += 2;
                } else {
                    sampCount++;
                }
            } else {
                // A zero radius gives one sample point.
                sampCount = 1;
            }


            var sampPts2d = arc.GetSamplePoints(sampCount);

            return sampPts2d.ToList();

        }
        public static LineSegment2d GetOverlap(this LineSegment2d MainSegm, LineSegment2d TestSegm, Tolerance t) {
            LineSegment2d overlap = null;

            // Works only on collinear segments. Otherwise, or when no end point of either segment
            // lies on the other, the result is null.
            var colinear = MainSegm.IsColinearTo(TestSegm, t);

            if ( colinear ) {
                var b1 = MainSegm.IsOn(TestSegm.StartPoint, t);
                var b2 = MainSegm.IsOn(TestSegm.EndPoint, t);
                var b3 = TestSegm.IsOn(MainSegm.StartPoint, t);
                var b4 = TestSegm.IsOn(MainSegm.EndPoint, t);

                // b1 and b2 mean Test's end points lie on Main, and b3 and b4 mean Main's end
                // points lie on Test. If both of Test's end points are on Main, Test itself is the
                // overlap. If both of Main's are on Test, Main is the overlap. Otherwise the
                // overlap runs from the Test end point that is inside Main to the Main end point
                // that is inside Test.
                if ( b1 | b2 | b3 | b4 ) {
                    var overLapped = new Point2d();
                    var overLapped2 = new Point2d();

                    if ( b1 & b2 ) {
                        overLapped = TestSegm.StartPoint;
                        overLapped2 = TestSegm.EndPoint;
                    } else if ( b3 & b4 ) {
                        overLapped = MainSegm.StartPoint;
                        overLapped2 = MainSegm.EndPoint;
                    } else if ( b1 ) {
                        overLapped = TestSegm.StartPoint;
                        if ( b3 )
                            overLapped2 = MainSegm.StartPoint;
                        else
                            overLapped2 = MainSegm.EndPoint;
                    } else if ( b2 ) {
                        overLapped = TestSegm.EndPoint;
                        if ( b3 )
                            overLapped2 = MainSegm.StartPoint;
                        else
                            overLapped2 = MainSegm.EndPoint;
                    }
                    // An overlap no longer than EqualPoint plus 0.00001 gives null. Segments that
                    // only touch end to end therefore report no overlap.
                    if ( overLapped.GetDistanceTo(overLapped2) > ( t.EqualPoint + 0.00001 ) ) {
                        overlap = new LineSegment2d(overLapped, overLapped2);
                    }
                }
            }
            return overlap;
        }
        public static List<LineSegment2d> GetSubtract(this LineSegment2d MainSegm, LineSegment2d SubtractSegm) {

            var ssegm = new List<LineSegment2d>();


            // The code treats parameters 0 and 1 as MainSegm's start and end. SubtractSegm's ends
            // are ordered low to high and clamped to that range before the cases below are chosen.
            var p1Par = MainSegm.GetParameterOf(SubtractSegm.StartPoint);
            var p2Par = MainSegm.GetParameterOf(SubtractSegm.EndPoint);

            //swap parameters if not from lower/upper
            if ( p1Par > p2Par ) {
                var tempPar = p1Par;
                p1Par = p2Par;
                p2Par = tempPar;
            }
            LineSegment2d newsegm;

            if ( p1Par < 0 )
                p1Par = 0;
            if ( p2Par > 1 )
                p2Par = 1;

            // Example: Main (0,0)-(10,0) minus (3,0)-(6,0) gives parameters 0.3 and 0.6, and the
            // two pieces (0,0)-(3,0) and (6,0)-(10,0). A removal that covers 0 keeps only the end
            // piece, and one that covers 1 keeps only the start piece. One that covers both gives
            // an empty list.
            if ( p1Par > 0 && p2Par < 1 ) {// inside
                newsegm = new LineSegment2d(MainSegm.EvaluatePoint(0), MainSegm.EvaluatePoint(p1Par));
                // Pieces of 0.001 or shorter are dropped, so an end point that almost touches a
                // removal does not leave a sliver.
                if ( newsegm.Length > 0.001 ) {
                    ssegm.Add(newsegm);
                }

                newsegm = new LineSegment2d(MainSegm.EvaluatePoint(p2Par), MainSegm.EvaluatePoint(1));
                if ( newsegm.Length > 0.001 ) {
                    ssegm.Add(newsegm);
                }
            } else if ( p1Par == 0 && p2Par < 1 ) {
                newsegm = new LineSegment2d(MainSegm.EvaluatePoint(p2Par), MainSegm.EvaluatePoint(1));
                if ( newsegm.Length > 0.001 ) {
                    ssegm.Add(newsegm);
                }
            } else if ( p1Par > 0 && p2Par == 1 ) {
                newsegm = new LineSegment2d(MainSegm.EvaluatePoint(0), MainSegm.EvaluatePoint(p1Par));
                if ( newsegm.Length > 0.001 ) {
                    ssegm.Add(newsegm);
                }
            }
            return ssegm;
        }
        #endregion
        // <summary>
        // Used for Parent calculation for part
        // </summary>
        // <param name="LinesColl"></param>
        // <param name="Tolerance"></param>
        // <param name="OnlyDifferentPolyline"></param>
        // <returns></returns>
        public static HashSet<TopologyLineSegmentsIntersection> LinesIntersectionPoints(this List<TopologyLineSegment2d> LinesColl, double Tolerance,  bool OnlyDifferentPolyline = true) {

            var found = new HashSet<TopologyLineSegmentsIntersection>();
            // The looser tol is used for the end point and crossing tests. The first IntersectWith
            // below uses a fixed 0.01 instead.
            var tol = new ZCAD.Geometry.Tolerance(Tolerance, Tolerance + 0.00001);

            // Records every end point and crossing point already reported. A shared end point met
            // again through another pair is then not added a second time, with matching done by
            // Contains.
            var PointRegistry = new Point2dCollection();

            // Compares each unordered pair of segments once, because t starts at i + 1.
            for ( int i = 0; i <= LinesColl.Count - 2; i++ ) {
                var Line2d1 = LinesColl[i];
                for ( int t = i + 1; t <= LinesColl.Count - 1; t++ ) {
                    var Line2d2 = LinesColl[t];

                    //calculating if points in same Polyline in nonclosed Polyline
                    var isSamePoly = (bool)( Line2d1.ObjectId.Equals(Line2d2.ObjectId) );

                    // With OnlyDifferentPolyline true, pairs from the same ObjectId are skipped.
                    // With false, every pair is compared.
                    if ( !( isSamePoly & OnlyDifferentPolyline ) ) {
                        Point2d[] IntersectionPoints = Line2d1.LineSegment2d.IntersectWith(Line2d2.LineSegment2d, new ZCAD.Geometry.Tolerance(0.01, 0.01));


                        if ( ( IntersectionPoints != null ) && ( IntersectionPoints.Length > 0 ) ) {
                            //calculating if points are same endpoints are sameinpolyline
                            var EndPointsAreSame = (bool)( ( Line2d1.LineSegment2d.StartPoint.Equals(Line2d2.LineSegment2d.StartPoint) ) |
                                                           ( Line2d1.LineSegment2d.StartPoint.Equals(Line2d2.LineSegment2d.EndPoint) ) |
                                                           ( Line2d1.LineSegment2d.EndPoint.Equals(Line2d2.LineSegment2d.StartPoint) ) |
                                                           ( Line2d1.LineSegment2d.EndPoint.Equals(Line2d2.LineSegment2d.EndPoint) ) );

                            //Check if the Endpoints are same in same Polyline
                            if ( !( EndPointsAreSame & isSamePoly ) ) {

                                // found1 to found4 mean an end point of one segment lies on the
                                // other, which happens for T contacts and end-to-end contacts.
                                var found1 = Line2d1.LineSegment2d.IsOn(Line2d2.LineSegment2d.EndPoint, tol);
                                var found2 = Line2d1.LineSegment2d.IsOn(Line2d2.LineSegment2d.StartPoint, tol);
                                var found3 = Line2d2.LineSegment2d.IsOn(Line2d1.LineSegment2d.EndPoint, tol);
                                var found4 = Line2d2.LineSegment2d.IsOn(Line2d1.LineSegment2d.StartPoint, tol);

                                //establish correct nexthas point
                                var foundnext = false;
                                // Each end point that touches is accepted in one of two cases.
                                // Either it lies more than Tolerance from both end points of the
                                // other segment, which is a T junction, or it sits on an end point
                                // of the other segment that has its own HasNextLineSegment flag
                                // set. The checks run in this order: Line2d2 start, Line2d2 end,
                                // Line2d1 start, Line2d1 end. Once foundnext is set the remaining
                                // checks are skipped, so each pair contributes at most one end
                                // point.
                                if ( found2 | found1 | found3 | found4 ) {
                                    // Example: Line1 (0,0)-(10,0) and Line2 (5,0)-(5,5) with
                                    // Line2's start flag set. Both distances are 5, above
                                    // Tolerance, so (5,0) is reported.
                                    if ( found2 & Line2d2.StartPointHasNextLineSegment ) {
                                        if ( ( Line2d1.LineSegment2d.StartPoint.GetDistanceTo(Line2d2.LineSegment2d.StartPoint) > Tolerance ) &
                                                ( Line2d1.LineSegment2d.EndPoint.GetDistanceTo(Line2d2.LineSegment2d.StartPoint) > Tolerance ) )
                                            foundnext = true;
                                        else if ( ( ( Line2d1.LineSegment2d.StartPoint.GetDistanceTo(Line2d2.LineSegment2d.StartPoint) <= Tolerance ) &
                                                ( Line2d1.StartPointHasNextLineSegment ) ) |
                                                ( ( Line2d1.LineSegment2d.EndPoint.GetDistanceTo(Line2d2.LineSegment2d.StartPoint) <= Tolerance ) &
                                                ( Line2d1.EndPointHasNextLineSegment ) ) )
                                            foundnext = true;

                                        if ( ( foundnext ) && ( !( PointRegistry.Contains(Line2d2.LineSegment2d.StartPoint) ) ) ) {
                                            found.Add(new TopologyLineSegmentsIntersection(Line2d1.ObjectId, Line2d2.ObjectId, Line2d2.LineSegment2d.StartPoint));
                                            PointRegistry.Add(Line2d2.LineSegment2d.StartPoint);
                                        }
                                    }
                                    if ( found1 & Line2d2.EndPointHasNextLineSegment & !foundnext ) {
                                        if ( ( Line2d1.LineSegment2d.StartPoint.GetDistanceTo(Line2d2.LineSegment2d.EndPoint) > Tolerance ) &
                                                    ( Line2d1.LineSegment2d.EndPoint.GetDistanceTo(Line2d2.LineSegment2d.EndPoint) > Tolerance ) )
                                            foundnext = true;
                                        else if ( ( ( Line2d1.LineSegment2d.StartPoint.GetDistanceTo(Line2d2.LineSegment2d.EndPoint) <= Tolerance ) &
                                                ( Line2d1.StartPointHasNextLineSegment ) ) |
                                                ( ( Line2d1.LineSegment2d.EndPoint.GetDistanceTo(Line2d2.LineSegment2d.EndPoint) <= Tolerance ) &
                                                ( Line2d1.EndPointHasNextLineSegment ) ) )
                                            foundnext = true;
                                        if ( ( foundnext ) & ( !( PointRegistry.Contains(Line2d2.LineSegment2d.EndPoint) ) ) ) {
                                            found.Add(new TopologyLineSegmentsIntersection(Line2d1.ObjectId, Line2d2.ObjectId, Line2d2.LineSegment2d.EndPoint));
                                            PointRegistry.Add(Line2d2.LineSegment2d.EndPoint);
                                        }
                                    }
                                    if ( found4 & Line2d1.StartPointHasNextLineSegment & !foundnext ) {
                                        if ( ( Line2d2.LineSegment2d.StartPoint.GetDistanceTo(Line2d1.LineSegment2d.StartPoint) > Tolerance ) &
                                                ( Line2d2.LineSegment2d.EndPoint.GetDistanceTo(Line2d1.LineSegment2d.StartPoint) > Tolerance ) )
                                            foundnext = true;
                                        else if ( ( ( Line2d2.LineSegment2d.StartPoint.GetDistanceTo(Line2d1.LineSegment2d.StartPoint) <= Tolerance ) & ( Line2d2.StartPointHasNextLineSegment ) ) |
                                                ( ( Line2d2.LineSegment2d.EndPoint.GetDistanceTo(Line2d1.LineSegment2d.StartPoint) <= Tolerance ) & ( Line2d2.EndPointHasNextLineSegment ) ) )
                                            foundnext = true;
                                        if ( ( foundnext ) && ( !( PointRegistry.Contains(Line2d1.LineSegment2d.StartPoint) ) ) ) {
                                            found.Add(new TopologyLineSegmentsIntersection(Line2d1.ObjectId, Line2d2.ObjectId, Line2d1.LineSegment2d.StartPoint));
                                            PointRegistry.Add(Line2d1.LineSegment2d.StartPoint);
                                        }
                                    }
                                    if ( found3 & Line2d1.EndPointHasNextLineSegment & !foundnext ) {
                                        if ( ( Line2d2.LineSegment2d.StartPoint.GetDistanceTo(Line2d1.LineSegment2d.EndPoint) > Tolerance ) &
                                                ( Line2d2.LineSegment2d.EndPoint.GetDistanceTo(Line2d1.LineSegment2d.EndPoint) > Tolerance ) )
                                            foundnext = true;
                                        else if ( ( ( Line2d2.LineSegment2d.StartPoint.GetDistanceTo(Line2d1.LineSegment2d.EndPoint) <= Tolerance ) &
                                                ( Line2d2.StartPointHasNextLineSegment ) ) |
                                                ( ( Line2d2.LineSegment2d.EndPoint.GetDistanceTo(Line2d1.LineSegment2d.EndPoint) <= Tolerance ) &
                                                ( Line2d2.EndPointHasNextLineSegment ) ) )
                                            foundnext = true;
                                        if ( ( foundnext ) && ( !( PointRegistry.Contains(Line2d1.LineSegment2d.EndPoint) ) ) ) {
                                            found.Add(new TopologyLineSegmentsIntersection(Line2d1.ObjectId, Line2d2.ObjectId, Line2d1.LineSegment2d.EndPoint));
                                            PointRegistry.Add(Line2d1.LineSegment2d.EndPoint);
                                        }
                                    }
                                } else {
                                    // When the segments cross with no end point on the other
                                    // segment, the first crossing point is recorded. Example:
                                    // (0,0)-(10,10) and (0,10)-(10,0) give (5,5).
                                    var intPoints = Line2d1.LineSegment2d.IntersectWith(Line2d2.LineSegment2d, tol);
                                    if ( ( intPoints != null ) && ( intPoints.Length > 0 ) ) {
                                        var iPoint = intPoints[0];
                                        PointRegistry.Add(iPoint);
                                        found.Add(new TopologyLineSegmentsIntersection(Line2d1.ObjectId, Line2d2.ObjectId, iPoint));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return found;
        }



    }
}
