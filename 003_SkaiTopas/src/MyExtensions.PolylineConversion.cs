/*
 * Converts drawing geometry into other forms: hatch loops, lightweight polylines and multilines
 * become point lists, Clipper integer paths, topology line segments or new entities, and some
 * polylines are edited in place. Arcs are flattened the same way everywhere, by sampling each arc
 * with GetSamplePointsbyTolerance at a chord-height tolerance, and the hatch-loop ToClippPath
 * builds its path from ToPoints2d, which ToClippPaths then orients loop by loop. Methods that take
 * a Transaction and a BlockTableRecord append their new entity to that space and register it with
 * the transaction, so they need an open transaction and a space open for write. Whether a polyline
 * has already been fitted and de-bulged is kept as a named entry in its extension dictionary,
 * written by SetIsFitNoBulges and read by IsFitNoBulges.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using System;
using ClipperLib;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Returns endpoints that at least two later segments in the list touch within Tolerance.
        /// Each later segment adds at most one to a count, even if both of its ends are near the
        /// point. Only segments after index i are compared, so the last segment never adds a point.
        /// Example: four segments meeting at P give P twice, because segment 0 sees three touches
        /// and segment 1 sees two.
        /// </summary>
        public static Point2dCollection GetCoincidePoints(this List<TopologyLineSegment2d> HatchLinesColl, double Tolerance)
        {
            Point2dCollection OutPoints2d = new Point2dCollection();
            for (int i = 0; i < HatchLinesColl.Count; i++)
            {
                LineSegment2d LS1 = HatchLinesColl[i].LineSegment2d;
                Point2d Pnt1 = LS1.StartPoint;
                Point2d Pnt2 = LS1.EndPoint;
                int StartPointCount = 0;
                int EndPointCount = 0;
                if (i < HatchLinesColl.Count - 1)
                {
                    for (int j = i + 1; j <= HatchLinesColl.Count - 1; j++)
                    {
                        LineSegment2d LS2 = HatchLinesColl[j].LineSegment2d;
                        if (LS2.StartPoint.GetDistanceTo(Pnt1) <= Tolerance || LS2.EndPoint.GetDistanceTo(Pnt1) <= Tolerance)
                        {
                            StartPointCount++;
                        }
                        if (LS2.StartPoint.GetDistanceTo(Pnt2) <= Tolerance || LS2.EndPoint.GetDistanceTo(Pnt2) <= Tolerance)
                        {
                            EndPointCount++;
                        }
                    }
                    if (StartPointCount >= 2)
                    {
                        OutPoints2d.Add(Pnt1);
                    }

                    if (EndPointCount >= 2)
                    {
                        OutPoints2d.Add(Pnt2);
                    }
                }
            }

            return OutPoints2d;
        }

        public static Line GetDBLine(this LineSegment2d ls2d)
        {
            // The Line gets Z = 0 and is not added to any database here.
            return new Line(ls2d.StartPoint.ToPoint3d(0), ls2d.EndPoint.ToPoint3d(0));
        }
        /// <summary>
        /// Flattens a hatch loop into an ordered point list: polyline loops are read vertex by
        /// vertex, curve loops curve by curve, and arcs in either kind are replaced by sample
        /// points.
        /// </summary>
        public static List<Point2d> ToPoints2d(this HatchLoop hloop, double chordHeightTolerance)
        {
            List<Point2d> outputPoints2d = new List<Point2d>();
            int forcounter = 0;
            List<Point2d> samplePoints = new List<Point2d>();

            if (hloop.IsPolyline)
            {
                BulgeVertexCollection bulgeVtxCollection = hloop.Polyline;

                Point2d StandPointNextFirst = new Point2d();
                Point2d startpoint2d;
                double bulge;
                Point2d nextpoint2d;
                int bulgeVtxCollection_Count = bulgeVtxCollection.Count;
                foreach (BulgeVertex item in bulgeVtxCollection)
                {
                    forcounter++;
                    startpoint2d = item.Vertex;
                    bulge = item.Bulge;
                    // The first vertex is kept so that a bulge on the last vertex can arc back to
                    // it.
                    if (forcounter == 1)
                    {
                        StandPointNextFirst = startpoint2d;
                    }
                    if (bulge != 0)
                    {
                        // forcounter was already incremented, so it equals the index of the
                        // following vertex.
                        if (forcounter < bulgeVtxCollection_Count)
                        {
                            nextpoint2d = bulgeVtxCollection[forcounter].Vertex;
                        }
                        else
                        {
                            nextpoint2d = StandPointNextFirst;
                        }
                        var arc = new CircularArc2d(startpoint2d, nextpoint2d, bulge, false);
                        samplePoints = arc.GetSamplePointsbyTolerance(chordHeightTolerance);
                        // Every sample except the final one is added.
                        for (int i = 0; i <= samplePoints.Count - 2; i++)
                        {
                            outputPoints2d.Add(samplePoints[i]);
                        }
                    }
                    else
                    {
                        // A straight segment adds only its own start vertex.
                        outputPoints2d.Add(startpoint2d);
                    }
                }
            }
            else
            {
                Curve2dCollection curves = hloop.Curves;
                forcounter = 0;
                int curves_count = curves.Count;
                foreach (Curve2d item in curves)
                {
                    forcounter++;
                    if (item is CircularArc2d)
                    {
                        CircularArc2d circularArc2d = (CircularArc2d)item;
                        samplePoints = circularArc2d.GetSamplePointsbyTolerance(chordHeightTolerance);
                        for (int i = 0; i <= samplePoints.Count - 2; i++)
                        {
                            outputPoints2d.Add(samplePoints[i]);
                        }
                        // A loop made of one arc adds its final sample as well.
                        if (curves_count == 1) //for circles
                        {
                            outputPoints2d.Add(samplePoints[samplePoints.Count - 1]);
                        }
                    }
                    if (item is LineSegment2d)
                    {
                        // A line segment adds its start point.
                        outputPoints2d.Add(item.StartPoint);
                    }
                    // The last curve also adds its end point, so the loop's final point is
                    // present.
                    if (forcounter == curves_count)
                    {
                        outputPoints2d.Add(item.EndPoint);
                    }
                }
            }


            // Loops flagged NotClosed get their first point appended unless it already equals the
            // last; indexing element 0 needs at least one point in the list.
            bool isNotClosed = hloop.LoopType.HasFlag(HatchLoopTypes.NotClosed);
            if (isNotClosed)
            {
                if (!outputPoints2d[0].Equals(outputPoints2d[outputPoints2d.Count - 1]))
                {
                    outputPoints2d.Add(outputPoints2d[0]);
                }
            }
            return outputPoints2d;
        }


        /// <summary>
        /// True exactly when IsExternal returns false.
        /// </summary>
        public static bool IsOutermost(this HatchLoop hloop)
        {
            return !hloop.IsExternal();
        }
        public static bool IsExternal(this HatchLoop hloop)
        {
            // Works on the raw flag value: any odd value, or any even value below 16, counts as
            // external. Traced: 1 and 17 give true, 2 gives true, 16 and 18 give false.
            int loopTypeInt = (int)hloop.LoopType;
            int residue = loopTypeInt % 2;
            if (residue != 0 || (loopTypeInt < 16 && residue == 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a lightweight polyline from the multiline's vertices, with zero bulge and width,
        /// dropping Z. It copies closed state, colour, lineweight, linetype scale and layer, and
        /// does not add the result to a database.
        /// </summary>
        public static Polyline ToPolyline(this Mline mline)
        {
            Polyline outPline = new Polyline();
            int count = mline.NumberOfVertices;
            for (int i = 0; i <= count - 1; i++)
            {
                Point3d p3d = mline.VertexAt(i);
                Point2d p2d = new Point2d(p3d.X, p3d.Y);
                outPline.AddVertexAt(i, p2d, 0, 0, 0);
            }

            outPline.Closed = mline.IsClosed;
            outPline.ColorIndex = mline.ColorIndex;
            outPline.LineWeight = mline.LineWeight;
            outPline.LinetypeScale = mline.LinetypeScale;

            outPline.Layer = mline.Layer;

            return outPline;
        }

        /// <summary>
        /// Like the overload above, but it copies only closed state and linetype scale, then
        /// appends the result to CurSpace inside acTrans.
        /// </summary>
        public static Polyline ToPolyline(this Mline mline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline outPline = new Polyline();
            outPline.LinetypeScale = mline.LinetypeScale;
            int count = mline.NumberOfVertices;
            for (int i = 0; i <= count - 1; i++)
            {
                Point3d p3d = mline.VertexAt(i);
                Point2d p2d = new Point2d(p3d.X, p3d.Y);
                outPline.AddVertexAt(i, p2d, 0, 0, 0);
            }

            outPline.Closed = mline.IsClosed;
            CurSpace.AppendEntity(outPline);
            acTrans.AddNewlyCreatedDBObject(outPline, true);
            return outPline;
        }

        /// <summary>
        /// Builds a copy of the multiline in the named style, looked up with GetMlineStyle. It
        /// copies normal, scale, linetype scale, vertices and closed state, then appends the copy
        /// to CurSpace.
        /// </summary>
        public static Mline ToNewMline(this Mline mline, Transaction acTrans, BlockTableRecord CurSpace, string MultiLineStyle)
        {
            Mline outMline = new Mline();
            ObjectId MultiLineStyleId = GetMlineStyle(mline.Database, acTrans, MultiLineStyle);
            outMline.Style = MultiLineStyleId;
            outMline.Normal = mline.Normal;
            outMline.Scale = mline.Scale;
            outMline.LinetypeScale = mline.LinetypeScale;
            int count = mline.NumberOfVertices;
            for (int i = 0; i <= count - 1; i++)
            {
                Point3d p3d = mline.VertexAt(i);
                outMline.AppendSegment(p3d);
            }

            outMline.IsClosed = mline.IsClosed;
            CurSpace.AppendEntity(outMline);
            acTrans.AddNewlyCreatedDBObject(outMline, true);
            return outMline;
        }

        public static Mline ToMultiline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace, string MultiLineStyle)
        {
            Mline outMline = new Mline();
            ObjectId MultiLineStyleId = GetMlineStyle(pline.Database, acTrans, MultiLineStyle);
            outMline.Style = MultiLineStyleId;
            outMline.Normal = pline.Normal;
            // The multiline scale is the polyline's linetype scale times the drawing's global
            // LTSCALE; for example 2 × 0.5 gives 1.
            double twdefpscale = pline.LinetypeScale * pline.Database.Ltscale;
            outMline.Scale = twdefpscale;
            outMline.LinetypeScale = pline.LinetypeScale;
            int count = pline.NumberOfVertices;
            for (int i = 0; i <= count - 1; i++)
            {
                Point3d p3d = pline.GetPoint3dAt(i);
                outMline.AppendSegment(p3d);
            }
            outMline.IsClosed = pline.Closed;
            CurSpace.AppendEntity(outMline);
            acTrans.AddNewlyCreatedDBObject(outMline, true);
            return outMline;
        }
        public static void ToFitNoBulgesPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            // Runs only once per polyline: a polyline whose extension dictionary already holds the
            // marker is left untouched.
            if (pline.IsFitNoBulges(acTrans) == false)
            {
                // ToFitPolyline already erases pline, so the IsErased check below keeps it from
                // being erased a second time.
                Polyline outPline = pline.ToFitPolyline(acTrans, CurSpace);
                // The fitted result is de-bulged with a fixed chord-height tolerance of 0.02 and
                // then marked.
                outPline.RemoveBulges(0.02);
                outPline.SetIsFitNoBulges(acTrans);
                if (!pline.IsErased) pline.Erase();
            }
        }

        public static Polyline ToFitPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline outpline = new Polyline();
            // A temporary Polyline2d outside the database carries out the curve fit. It is
            // disposed once its geometry has been copied into outpline.
            Polyline2d pline2d = pline.ConvertTo(false);
            pline2d.CurveFit();
            outpline.ConvertFrom(pline2d, false);
            pline2d.Dispose();
            CurSpace.AppendEntity(outpline);
            acTrans.AddNewlyCreatedDBObject(outpline, true);
            // The link GUID is read from the source before the source is erased at the end, and is
            // copied only when it is non-empty.
            string GUID = pline.GetLinkGuidGKTR2020(acTrans);
            if (GUID.Length > 0)
            {
                outpline.SaveLinkGuidGKTR2020(acTrans, GUID);
            }
            pline.Erase();

            return outpline;
        }
        /// <summary>
        /// Repeats full scans until a scan removes no adjacent duplicate. Each scan stops at the
        /// first duplicate it finds, removes the later vertex, and starts again from vertex 0.
        /// </summary>
        public static void WeedDuplicateVertices(this Polyline pline, Transaction acTrans)
        {
            Point2d prevPnt;
            int i;
            Point2d crntPnt;
            bool IsContinue = true;
            int counter;
            int forRange;
            while (IsContinue)
            {
                forRange = pline.NumberOfVertices - 1;
                counter = 0;
                IsContinue = false;
                // prevPnt stays as vertex 0 for the whole scan and is compared only against the
                // last vertex.
                prevPnt = pline.GetPoint2dAt(0);
                for (i = 0; i <= forRange; i++)
                {
                    counter++;
                    crntPnt = pline.GetPoint2dAt(i);
                    // counter is always i + 1 here, the index of the next vertex.
                    if (i < forRange)
                    {
                        if (pline.GetPoint2dAt(counter).Equals(crntPnt))
                        {
                            pline.RemoveVertexAt(counter);
                            IsContinue = true;
                            break;
                        }
                    }
                    else
                    {
                        if (crntPnt.Equals(prevPnt))
                        {
                            // A last vertex equal to the first is dropped and the polyline is
                            // marked closed instead. Example: A,B,B,C,A becomes A,B,C,A after the
                            // first scan and closed A,B,C after the second.
                            pline.RemoveVertexAt(i);
                            pline.Closed = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces each arc segment with straight segments through its sample points. The interior
        /// samples are inserted as new zero-bulge vertices right after the arc's start vertex, and
        /// i skips past them so they are not visited again.
        /// </summary>
        public static void RemoveBulges(this Polyline pline, double chordHeightTolerance)
        {
            // Starts at -1 because the loop body increments before it uses i.
            int i = -1;
            int endIndex;
            do
            {
                i++;
                List<Point2d> samplePnts;
                SegmentType segType = pline.GetSegmentType(i);
                if (segType == SegmentType.Arc)
                {
                    CircularArc2d arc2d = pline.GetArcSegment2dAt(i);
                    samplePnts = arc2d.GetSamplePointsbyTolerance(chordHeightTolerance);
                    pline.SetBulgeAt(i, 0);
                    for (int ix = 1; ix <= samplePnts.Count - 2; ix++)
                    {
                        i++;
                        // Example: an arc sampled into 5 points sets bulge 0 at i and inserts 3
                        // vertices at i+1, i+2, i+3; i ends on the last inserted vertex, so the
                        // next pass reaches the arc's original end vertex.
                        pline.AddVertexAt(i, samplePnts[ix], 0, 0, 0);
                    }
                }
                // Recomputed on every pass because insertions raise the vertex count; the final
                // pass also covers the last vertex's segment, the closing one on a closed
                // polyline.
                endIndex = pline.NumberOfVertices - 1;
            } while (i < endIndex);
        }
        /// <summary>
        /// Flattens the polyline into 2D points, sampling each bulged segment and adding a single
        /// vertex for each straight one. When the polyline is closed and
        /// IfClosedStartEndPointsEquals is set, the first point is appended again at the end; a
        /// closed square gives 5 points.
        /// </summary>
        public static List<Point2d> ToPoint2dList(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {
            List<Point2d> output = new List<Point2d>();
            Point2d startPntFirst = Point2d.Origin;
            for (int i = 0; i <= pline.NumberOfVertices - 1; i++)
            {
                double bulge = pline.GetBulgeAt(i);
                Point2d startPoint2d = pline.GetPoint2dAt(i);
                if (i == 0)
                {
                    startPntFirst = startPoint2d;
                }
                if (bulge != 0)
                {
                    Point2d endPoint2d;
                    if (i < pline.NumberOfVertices - 1)
                    {
                        endPoint2d = pline.GetPoint2dAt(i + 1);
                    }
                    else
                    {
                        // On an open polyline the last vertex has no outgoing segment, so its
                        // bulge is ignored. Only the vertex is added, and the jump skips the arc
                        // code.
                        if (!pline.Closed)
                        {
                            output.Add(startPoint2d);
                            goto IfClosedStartEndPointsEqualsBlock;
                        }
                        endPoint2d = startPntFirst;
                    }
                    CircularArc2d arc = new CircularArc2d(startPoint2d, endPoint2d, bulge, false);
                    output.AddRange(arc.GetSamplePointsbyTolerance(chordHeightTolerance));
                    // The arc's final sample is removed.
                    output.RemoveAt(output.Count - 1);
                }
                else
                {
                    output.Add(startPoint2d);
                }

            // The label lets the jump from the open-polyline branch still reach the closing-point
            // check.
            IfClosedStartEndPointsEqualsBlock:
                if (i == pline.NumberOfVertices - 1 && pline.Closed && IfClosedStartEndPointsEquals)
                {
                    output.Add(startPntFirst);
                }
            }
            return output;
        }
        /// <summary>
        /// Same algorithm as ToPoint2dList, but it adds 3D points with Z set to the polyline's
        /// Elevation. The 2D vertices and Elevation are in the polyline's own coordinate system and
        /// are not transformed, so they match world coordinates only when its Normal is the Z axis.
        /// </summary>
        public static Point3dCollection ToPoint3dCollection(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {
            double z = pline.Elevation;
            Point3dCollection output = new Point3dCollection();
            Point2d startPntFirst = Point2d.Origin;
            for (int i = 0; i <= pline.NumberOfVertices - 1; i++)
            {
                double bulge = pline.GetBulgeAt(i);
                Point2d startPoint2d = pline.GetPoint2dAt(i);
                if (i == 0)
                {
                    startPntFirst = startPoint2d;
                }
                if (bulge != 0)
                {
                    Point2d endPoint2d;
                    if (i < pline.NumberOfVertices - 1)
                    {
                        endPoint2d = pline.GetPoint2dAt(i + 1);
                    }
                    else
                    {
                        if (!pline.Closed)
                        {
                            output.Add(startPoint2d.ToPoint3d(z));
                            goto IfClosedStartEndPointsEqualsBlock;
                        }
                        endPoint2d = startPntFirst;
                    }
                    CircularArc2d arc = new CircularArc2d(startPoint2d, endPoint2d, bulge, false);
                    var pnts = arc.GetSamplePointsbyTolerance(chordHeightTolerance);
                    foreach (var pnt in pnts)
                    {
                        output.Add(pnt.ToPoint3d(z));
                    }
                    // The arc's final sample is removed.
                    output.RemoveAt(output.Count - 1);
                }
                else
                {
                    output.Add(startPoint2d.ToPoint3d(z));
                }

            IfClosedStartEndPointsEqualsBlock:
                if (i == pline.NumberOfVertices - 1 && pline.Closed && IfClosedStartEndPointsEquals)
                {
                    output.Add(startPntFirst.ToPoint3d(z));
                }
            }
            return output;
        }
        public static bool IsFitNoBulges(this Polyline pline, Transaction acTrans)
        {
            // A polyline with no extension dictionary cannot carry the marker.
            if (pline.ExtensionDictionary.IsNull)
            {
                return false;
            }
            DBDictionary dictionary = (DBDictionary)acTrans.GetObject(pline.ExtensionDictionary, OpenMode.ForRead);
            // Only whether the key exists matters; the stored value is not read.
            if (dictionary.Contains("SKAITOP2_POLYFITNOBULGES"))
            {
                return true;
            }
            return false;
        }
        public static void SetIsFitNoBulges(this Polyline pline, Transaction acTrans)
        {
            // Upgrades pline to write when needed, because creating an extension dictionary
            // requires write access.
            if (!pline.IsWriteEnabled) pline.UpgradeOpen();
            if (pline.ExtensionDictionary.IsNull)
            {
                pline.CreateExtensionDictionary();
            }
            DBDictionary dictionary = (DBDictionary)acTrans.GetObject(pline.ExtensionDictionary, OpenMode.ForWrite);
            if (!dictionary.Contains("SKAITOP2_POLYFITNOBULGES"))
            {
                Xrecord xrecPData = new Xrecord();
                // Group code 290 is the DXF boolean type; the record stores true as the marker's
                // value.
                xrecPData.Data = new ResultBuffer(new TypedValue(290, true));
                dictionary.SetAt("SKAITOP2_POLYFITNOBULGES", xrecPData);
                // The new Xrecord is registered with the transaction only after SetAt has placed
                // it in the dictionary.
                acTrans.AddNewlyCreatedDBObject(xrecPData, true);
            }
        }
        /// <summary>
        /// Tests only the inner polyline's vertices with the point overload; segments between
        /// vertices and arc bulges are not checked. A polyline with no vertices returns true.
        /// </summary>
        public static bool IsInClosedPolyline(this Polyline InnerPolyline, Polyline OuterPolyline, double tolerance)
        {
            bool isInclude = true;
            for (int i = 0; i <= InnerPolyline.NumberOfVertices - 1; i++)
            {
                Point2d pnt = InnerPolyline.GetPoint2dAt(i);

                if (!IsInClosedPolyline(pnt, OuterPolyline, tolerance))
                {
                    isInclude = false;
                    break;
                }
            }
            return isInclude;
        }

        /// <summary>
        /// Converts vertex positions, ignoring bulges, to Clipper integer points scaled by
        /// DoubleToLongMultiplier. A closed polyline gets its first point repeated at the end
        /// unless the last point already matches.
        /// </summary>
        public static List<IntPoint> ToClippPath(this Polyline pline, long DoubleToLongMultiplier = 100000)
        {
            List<IntPoint> path = new List<IntPoint>();
            for (int i = 0; i <= pline.NumberOfVertices - 1; i++)
            {
                IntPoint pointInner = pline.GetPoint2dAt(i).ToIntPoint(DoubleToLongMultiplier);
                path.Add(pointInner);
            }
            if (pline.Closed && path[0] != path[path.Count - 1])
            {
                path.Add(path[0]);
            }
            return path;
        }

        /// <summary>
        /// Appends a TopologyLineSegment2d for each straight segment of P, tagged with
        /// PlineOrMlineId; arc segments add nothing. The two flags mark whether the segment's start
        /// and end points count.
        /// </summary>
        public static void AddLineSegmentsToColl(this Polyline P, ref List<TopologyLineSegment2d> LSColl, ObjectId PlineOrMlineId)
        {
            int Endindex = P.NumberOfVertices - 1;
            bool IncludeStartPnt;
            bool IncludeEndPnt;
            bool IsClosedPoly = P.Closed;
            // A polyline not flagged Closed but whose last vertex equals its first is still
            // treated as closed.
            if (!P.Closed) //check whether last point coords equal the first
            {
                Point2d startPnt = P.GetPoint2dAt(0);
                Point2d endPnt = P.GetPoint2dAt(Endindex);
                if (startPnt.Equals(endPnt))
                {
                    IsClosedPoly = true;
                }
            }
            for (int i1 = 0; i1 <= Endindex; i1++)
            {
                SegmentType segType = P.GetSegmentType(i1);
                if (segType == SegmentType.Line)
                {
                    IncludeStartPnt = true;
                    IncludeEndPnt = true;
                    // Only on open polylines are the outer ends excluded: the first segment loses
                    // its start and the segment ending at the last vertex loses its end. Example:
                    // with 4 vertices (Endindex 3), segment 0 excludes its start, segment 2
                    // excludes its end, and segment 1 keeps both; with 2 vertices, segment 0
                    // excludes both.
                    if (!IsClosedPoly && (i1 >= 0 & i1 < Endindex))
                    {
                        if (i1 == 0)
                        {
                            IncludeStartPnt = false;
                        }
                        if (i1 + 1 == Endindex)
                        {
                            IncludeEndPnt = false;
                        }
                    }
                    LSColl.Add(new TopologyLineSegment2d(P.GetLineSegment2dAt(i1), IncludeStartPnt, IncludeEndPnt, PlineOrMlineId));
                }
            }
        }

        /// <summary>
        /// Returns the string form of every value in the Xrecord's data, in buffer order; the type
        /// codes are not returned.
        /// </summary>
        public static List<string> ReadXrecordDataValues(this Xrecord Xrec)
        {
            List<string> resultValues = new List<string>();
            ResultBufferEnumerator enumerator = Xrec.Data.GetEnumerator();
            while (enumerator.MoveNext())
            {
                TypedValue currentTypedVal = enumerator.Current;
                resultValues.Add(currentTypedVal.Value.ToString());
            }
            return resultValues;
        }

        /// <summary>
        /// Clipper.Orientation is true when the signed area of the path is zero or positive, which
        /// is counter-clockwise with Y pointing up. The path comes from vertices only, so bulges
        /// are ignored.
        /// </summary>
        public static bool Orientation(this Polyline pol)
        {
            var path = pol.ToClippPath();
            return Clipper.Orientation(path);
        }

        /// <summary>
        /// Builds one Clipper path per hatch loop, in loop order, and reverses some of them so
        /// their orientation reflects each loop's role. A single loop is always given a
        /// non-negative signed area.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this Hatch H, long DoubleToLongMultiplier = 100000)
        {
            List<List<IntPoint>> paths = new List<List<IntPoint>>();
            int loopsNumber = H.NumberOfLoops;

            if (loopsNumber == 1)
            {
                HatchLoop havingHatchloop = H.GetLoopAt(0);
                List<IntPoint> path = havingHatchloop.ToClippPath(DoubleToLongMultiplier);
                bool isClockWise = Clipper.Orientation(path);
                if (!isClockWise) path.Reverse();
                paths.Add(path);
            }
            else
            {
                List<IntPoint> mainPath = new List<IntPoint>();
                bool isFirstLoop = true;
                bool isFirstOuterLoop = true;
                for (int ix = 0; ix < loopsNumber; ix++)
                {
                    HatchLoop currentHatchloop = H.GetLoopAt(ix);
                    List<IntPoint> path = currentHatchloop.ToClippPath(DoubleToLongMultiplier);
                    // isClockWise holds Clipper.Orientation, true for a non-negative signed area.
                    bool isClockWise = Clipper.Orientation(path);
                    bool isExternal = currentHatchloop.LoopType.HasFlag(HatchLoopTypes.External);
                    bool isOutermost = currentHatchloop.LoopType.HasFlag(HatchLoopTypes.Outermost);
                    bool isNotClosedLoop = currentHatchloop.LoopType.HasFlag(HatchLoopTypes.NotClosed);

                    // This runs at most twice. An external loop that is the first of its group
                    // becomes mainPath with a non-negative area. A later external loop that lies
                    // inside mainPath gets a negative area. An external loop outside mainPath
                    // resets isFirstLoop, so the second pass makes it the new mainPath.
                    while (isExternal)
                    {
                        if (isFirstLoop)
                        {
                            if (!isClockWise) path.Reverse();
                            mainPath = path;
                            isFirstLoop = false;
                            goto End;
                        }
                        bool isInPolygon = IsInClipperPolygon(path, mainPath);
                        if (isInPolygon)
                        {
                            if (isClockWise)
                                path.Reverse();
                            goto End;
                        }
                        else
                        {
                            isFirstLoop = true;
                        }
                    }
                    if (isOutermost)
                    {
                        // An Outermost loop makes the next external loop start a new group.
                        // Outermost loops flagged NotClosed get a non-negative area, the rest a
                        // negative one.
                        isFirstLoop = true;
                        if (isNotClosedLoop)
                        {
                            if (!isClockWise) path.Reverse();
                        }
                        else
                        {
                            if (isClockWise) path.Reverse();
                        }
                    }
                    else if (isFirstOuterLoop)
                    {
                        // Loops that are neither external nor outermost alternate between
                        // non-negative and negative area, starting with non-negative;
                        // isFirstOuterLoop tracks which comes next.
                        if (!isClockWise) path.Reverse();
                        isFirstOuterLoop = false;
                    }
                    else
                    {
                        if (isClockWise) path.Reverse();
                        isFirstOuterLoop = true;
                    }
                End:
                    paths.Add(path);
                }
            }
            return paths;
        }

        /// <summary>
        /// Flattens the loop with a fixed chord-height tolerance of 0.001 and scales each
        /// coordinate by DoubleToLongMultiplier. Clipper's IntPoint constructor with doubles casts
        /// to its integer type, cutting off the fraction: 1.234567 × 100000 gives 123456. No
        /// closing point is added here beyond what ToPoints2d adds.
        /// </summary>
        public static List<IntPoint> ToClippPath(this HatchLoop hl, long DoubleToLongMultiplier = 100000)
        {
            IList<IntPoint> path = new List<IntPoint>();
            List<Point2d> hatchPoints = hl.ToPoints2d(0.001);
            foreach (Point2d item in hatchPoints)
            {
                path.Add(new IntPoint(item.X * DoubleToLongMultiplier, item.Y * DoubleToLongMultiplier));
            }
            return (List<IntPoint>)path;
        }


        /// <summary>
        /// Adds every straight edge of every hatch loop as a segment with both ends included,
        /// tagged with the hatch's ObjectId and, if WithLayerName is set, with its layer.
        /// </summary>
        public static void AddLineSegmentsToColl(this Hatch H, ref List<TopologyLineSegment2d> LSColl, bool WithLayerName = false)
        {
            ObjectId hatchId = H.ObjectId;
            for (int i = 0; i < H.NumberOfLoops; i++)
            {
                HatchLoop HatchLoop = H.GetLoopAt(i);
                if (HatchLoop.IsPolyline)
                {
                    BulgeVertexCollection bulgeVtxCol = HatchLoop.Polyline;
                    Point2d startPoint2d;
                    Point2d nextPoint2d;
                    int till = 0;
                    // With Count vertices, edges run from 0 to 1 up to Count−2 and then from
                    // Count−2 back to vertex 0; the vertex at Count−1 is never read. Example:
                    // A,B,C,D,A gives A-B, B-C, C-D, D-A. Bulges are ignored, so bulged edges are
                    // added as straight chords.
                    till = bulgeVtxCol.Count - 2;
                    for (int ix = 0; ix <= till; ix++)
                    {
                        startPoint2d = bulgeVtxCol[ix].Vertex;
                        if (ix < till)
                        {
                            nextPoint2d = bulgeVtxCol[ix + 1].Vertex;
                        }
                        else
                        {
                            nextPoint2d = bulgeVtxCol[0].Vertex;
                        }
                        TopologyLineSegment2d t = new TopologyLineSegment2d(new LineSegment2d(startPoint2d, nextPoint2d), true, true, hatchId);
                        if (WithLayerName) t.Layer = H.Layer;
                        LSColl.Add(t);
                    }
                }
                else
                {
                    Curve2dCollection curves = HatchLoop.Curves;
                    foreach (Curve2d curve in curves)
                    {
                        // In curve-based loops only line segments are added; arcs and other curves
                        // are skipped.
                        if (curve is LineSegment2d)
                        {
                            LineSegment2d ls2 = new LineSegment2d(curve.StartPoint, curve.EndPoint);
                            TopologyLineSegment2d TopoLS = new TopologyLineSegment2d(ls2, true, true, hatchId);
                            if (WithLayerName) TopoLS.Layer = H.Layer;
                            LSColl.Add(TopoLS);
                        }
                    }
                }
            }
        }



    }
}
