/*
 * Turns AutoCAD hatch loops, lightweight polylines and multilines into plain point lists, new
 * entities or integer Clipper paths, and merges touching hatches. Arcs are flattened by
 * GetSamplePointsbyTolerance: each arc's sample points are kept except the last, which the next
 * vertex or the closing step supplies. ToPoints2d feeds ToClippPath(HatchLoop), which feeds
 * ToClippPaths(Hatch), which sets loop winding so that outer boundaries and holes turn opposite
 * ways. Join relies on that winding when it grows the hatches outward, unions them, shrinks the
 * result back and rebuilds the hatch loops. Methods that take a Transaction and a BlockTableRecord
 * append what they create to that space and register it, and some erase their input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.LayerFilters;
using System.Windows.Media;
using ClipperLib;


namespace SkaiTopas
{
    public static partial class MyExtensions
    {

        /// <summary>
        /// Точки контура штриховки
        /// </summary>
        public static List<Point2d> ToPoints2d(this HatchLoop hloop, double chordHeightTolerance)
        {
            // Collects the flattened loop; lcv is a 1-based counter of the current vertex or
            // curve.
            List<Point2d> ePointColl2 = new List<Point2d>();
            int lcv = 0;

            
            // In a polyline loop each vertex stands for the segment that starts there, and a
            // nonzero bulge makes that segment an arc.
            if (hloop.IsPolyline) // Контур - полилиния
            {
                Autodesk.AutoCAD.DatabaseServices.BulgeVertexCollection HLColl = hloop.Polyline;
                Point2d LStartPnt = new Point2d();
                Point2d LEndPnt = new Point2d();
                Point2d LFirstPnt = new Point2d();
                double Bulge = 0;
                int VCount = HLColl.Count;

                foreach (Autodesk.AutoCAD.DatabaseServices.BulgeVertex BV in HLColl)
                {
                    lcv = lcv + 1;
                    LStartPnt = BV.Vertex;
                    Bulge = BV.Bulge;
                    
                    // The first vertex is kept so that an arc on the last vertex can end back at
                    // the start.
                    if (lcv == 1)
                    {
                        LFirstPnt = LStartPnt;
                    }


                    if (Bulge != 0)
                    {
                        if (lcv < VCount)
                        {
                            // Because lcv is 1-based, HLColl[lcv] is the vertex after the current
                            // one; for example, the vertex with lcv 2 sits at index 1 and its arc
                            // ends at index 2.
                            LEndPnt = HLColl[lcv].Vertex;
                        }
                        else
                        {
                            // Only the last vertex reaches here, so its arc wraps back to the
                            // first vertex.
                            LEndPnt = LFirstPnt;// замкнутый контур , начальная ==конечная
                        }


                        CircularArc2d CArc2d = new CircularArc2d(LStartPnt, LEndPnt, Bulge, false);
                        var LPoints = GetSamplePointsbyTolerance(CArc2d, chordHeightTolerance);

                        // The last sample is skipped because it equals the next vertex, which its
                        // own iteration adds; if sampling gives 5 points, j runs 0 to 3 and adds
                        // 4.
                        for (int j = 0; j <= LPoints.Count - 2; j++)
                        {
                            ePointColl2.Add(LPoints[j]);
                        }
                    }

                    else
                    {
                        ePointColl2.Add(LStartPnt);
                    }
                }
            }
            else      //Контур - не полилиния
            {
                // A loop that is not a polyline is a sequence of 2D curves; only circular arcs and
                // line segments add points here, and any other curve type adds only its end point,
                // and only when it is the last curve.
                Autodesk.AutoCAD.Geometry.Curve2dCollection HLColl = hloop.Curves;
                lcv = 0;
                
                int CrvCount = HLColl.Count;

                foreach (Autodesk.AutoCAD.Geometry.Curve2d Crv in HLColl)
                {
                    lcv = lcv + 1;
                
                    if (Crv is Autodesk.AutoCAD.Geometry.CircularArc2d)
                    {
                        Autodesk.AutoCAD.Geometry.CircularArc2d CArc = (Autodesk.AutoCAD.Geometry.CircularArc2d)Crv;
                        var LPoints = GetSamplePointsbyTolerance(CArc, chordHeightTolerance);

                        for (int j = 0; j <= LPoints.Count - 2; j++)
                        {
                            ePointColl2.Add(LPoints[j]);
                        }
                        // A loop made of one arc, such as a full circle, has no following curve to
                        // add its end point, so the final sample is added here.
                        if (CrvCount == 1) //овал
                        {
                            ePointColl2.Add(LPoints[LPoints.Count - 1]);
                        }
                    }
                    // A line segment adds only its start point, since the next curve begins at its
                    // end.
                    if (Crv is Autodesk.AutoCAD.Geometry.LineSegment2d)
                    {
                        ePointColl2.Add(Crv.StartPoint);
                    }

                    // The last curve's end point closes the list, so a closed loop ends where it
                    // started.
                    if (lcv == CrvCount)
                    {
                        ePointColl2.Add(Crv.EndPoint);
                    }
                }
            }
            // For a loop flagged NotClosed the first point is appended when the last one differs,
            // so the returned list always ends where it starts.
            bool IsNotClosed = hloop.LoopType.HasFlag(HatchLoopTypes.NotClosed);
            if (IsNotClosed)
            {
                if (!ePointColl2[0].Equals(ePointColl2[ePointColl2.Count - 1]))
                {
                    ePointColl2.Add(ePointColl2[0]);
                }

            }

            return ePointColl2;

        }
        /// <summary>
        /// Returns the exact complement of IsExternal.
        /// </summary>
        public static bool IsOutermost(this HatchLoop hloop)
        {
            return !IsExternal(hloop);
        }

        /// <summary>
        /// Reads the HatchLoopTypes bits as an integer: an odd value has the External bit set and
        /// gives true, and an even value gives true only when it is below 16, the Outermost bit.
        /// For example, 6 (Polyline and Derived) gives true, while 18 (Outermost and Polyline) and
        /// 32 (NotClosed) give false.
        /// </summary>
        public static bool IsExternal(this HatchLoop hloop)
        {
            int Res = (int)hloop.LoopType;
            int R = Res % 2;
            if ((R != 0)|(Res<16 & R==0))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Builds a lightweight polyline from the multiline's vertices, dropping Z and setting
        /// every bulge and width to zero. It copies the closed flag, color, lineweight, linetype
        /// scale and layer, and the new polyline is not added to any database, so the caller must
        /// append or dispose it.
        /// </summary>
        public static Polyline ToPolyline(this Mline mline)
        {
            Polyline pl = new Polyline();

            int V = mline.NumberOfVertices;

            for (int i = 0; i <= V - 1; i++)
            {
                Point3d P3d = mline.VertexAt(i);
                Point2d p2d = new Point2d(P3d.X, P3d.Y);
                pl.AddVertexAt(i, p2d, 0, 0, 0);
            }

            pl.Closed = mline.IsClosed;
            pl.ColorIndex = mline.ColorIndex;
            pl.LineWeight = mline.LineWeight;
            pl.LinetypeScale = mline.LinetypeScale;
            pl.Layer = mline.Layer;

            return pl;

        }
        /// <summary>
        /// Same vertex copy as the overload above, but only the linetype scale and closed flag are
        /// carried over. The polyline is appended to CurSpace and registered with acTrans, so it is
        /// committed or rolled back together with the transaction.
        /// </summary>
        public static Polyline ToPolyline(this Mline mline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline pl = new Polyline();
            pl.LinetypeScale = mline.LinetypeScale;

            int V = mline.NumberOfVertices;

            for (int i = 0; i <= V - 1; i++)
            {
                Point3d P3d = mline.VertexAt(i);
                Point2d p2d = new Point2d(P3d.X, P3d.Y);
                pl.AddVertexAt(i, p2d, 0, 0, 0);
            }

            pl.Closed = mline.IsClosed;

            CurSpace.AppendEntity(pl);
            acTrans.AddNewlyCreatedDBObject(pl, true);

            return pl;

        }
        /// <summary>
        /// Creates a copy of the multiline in the named style, keeping its normal, scale, linetype
        /// scale, vertices and closed state. The source multiline is left as it is, and the copy is
        /// appended to CurSpace inside acTrans.
        /// </summary>
        public static Mline ToNewMline(this Mline mline, Transaction acTrans, BlockTableRecord CurSpace, string MultiLineStyle)
        {
            Mline Mln = new Mline();

            // The style is resolved by name through GetMlineStyle against the source's own
            // database.
            Mln.Style = GetMlineStyle(mline.Database, acTrans, MultiLineStyle);
            Mln.Normal = mline.Normal;
            Mln.Scale = mline.Scale;
            Mln.LinetypeScale = mline.LinetypeScale;

            int V = mline.NumberOfVertices;

            for (int i = 0; i <= V - 1; i++)
            {
                Point3d P3d = mline.VertexAt(i);
                // Vertices are appended in order, and the closed state is set only after all
                // segments exist.
                Mln.AppendSegment(P3d);
            }

            Mln.IsClosed = mline.IsClosed;

            CurSpace.AppendEntity(Mln);
            acTrans.AddNewlyCreatedDBObject(Mln, true);

            return Mln;

        }

        /// <summary>
        /// Builds a multiline along the polyline's vertices in the named style; bulges are ignored,
        /// so arc segments become straight.
        /// </summary>
        public static Mline ToMultiline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace, string MultiLineStyle)
        {
            Mline Mln = new Mline();

            Mln.Style = GetMlineStyle(pline.Database, acTrans, MultiLineStyle);
            Mln.Normal = pline.Normal;
            // The multiline's width scale is the entity's linetype scale times the drawing's
            // global LTSCALE; for example, 2 × 0.5 gives a scale of 1.
            double LinetypeScale = pline.LinetypeScale * pline.Database.Ltscale;
            Mln.Scale = LinetypeScale;
            Mln.LinetypeScale = pline.LinetypeScale;

            int V = pline.NumberOfVertices;

            for (int i = 0; i <= V - 1; i++)
            {
                // GetPoint3dAt returns each vertex as a WCS point at the polyline's elevation.
                Point3d P3d = pline.GetPoint3dAt(i);
                Mln.AppendSegment(P3d);
            }

            Mln.IsClosed = pline.Closed;

            CurSpace.AppendEntity(Mln);
            acTrans.AddNewlyCreatedDBObject(Mln, true);

            return Mln;

        }

        /// <summary>
        /// Polyline converting to Fit Polyline
        /// Old Polyline Erase!!!
        /// </summary>
        public static void ToFitNoBulgesPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            // Does nothing when the polyline already carries the fit flag. Otherwise it builds a
            // curve-fitted copy, flattens that copy's arcs with a chord height of 0.02 and tags it
            // so later calls skip it.
            if (!pline.IsFitNoBulges(acTrans))
            {
                Polyline P1 = pline.ToFitPolyline(acTrans, CurSpace);
                P1.RemoveBulges(0.02);
                P1.SetIsFitNoBulges(acTrans);
                // ToFitPolyline has already erased pline, so this check stops a second Erase.
                if (!pline.IsErased)
                {
                    pline.Erase();
                }
            }
        }
        /// <summary>
        /// Fits a curve through the polyline by round-tripping it through a heavy 2D polyline, and
        /// puts the result in a new lightweight polyline in CurSpace. The link GUID is copied to
        /// the new polyline, and the original is erased, so pline must be open for write by then.
        /// </summary>
        public static Polyline ToFitPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline pl_out = new Polyline();

            // ConvertTo(false) returns a new Polyline2d outside the database without taking over
            // pline's ObjectId, so it is disposed once its geometry has been copied.
            Polyline2d pl2d = pline.ConvertTo(false);
            pl2d.CurveFit();

            pl_out.ConvertFrom(pl2d, false);
            pl2d.Dispose();

            CurSpace.AppendEntity(pl_out);
            acTrans.AddNewlyCreatedDBObject(pl_out, true);

            // The link value is copied only when non-empty, so polylines without it stay without
            // it.
            string LinkGuidGKTR2018 = GetLinkGuidGKTR2020(pline, acTrans);
            if (LinkGuidGKTR2018.Length >0)
            {
                SaveLinkGuidGKTR2020(pl_out,acTrans, LinkGuidGKTR2018);
            }

            pline.Erase();

            return pl_out;
        }
        /// <summary>
        /// Если найдены повторяющиеся точки полилинии , то удалить эти однозначные точки
        /// </summary>
        public static void WeedDuplicateVertices(this Polyline pline, Transaction acTrans)
        {
            // Each pass stops at the first pair of equal neighbours, removes the second vertex and
            // starts over, because the removal shifts every later index. A last vertex equal to
            // the first is removed and the polyline is marked closed instead. For example,
            // A,B,B,C,A: pass one removes one B; pass two finds A at the end, removes it and
            // closes, leaving A,B,C.
            bool Removed;
            do
            {
                Removed = false;
                int NVertLastIndex = pline.NumberOfVertices - 1;

                int Tryindex = 0;
                Point2d StartPoint = pline.GetPoint2dAt(0);
                for (int i = 0; i <= NVertLastIndex; i++)
                {
                    // Tryindex is always i + 1, the index of the vertex after TryPoint.
                    Tryindex += 1;
                    Point2d TryPoint = pline.GetPoint2dAt(i);

                    if (i < NVertLastIndex)
                    {
                        Point2d TryNextPoint = pline.GetPoint2dAt(Tryindex);
                        if (TryNextPoint.Equals(TryPoint))
                        {
                            pline.RemoveVertexAt(Tryindex);
                            Removed = true;
                            break; // Закольцевать процесс проверки до тех пор , когда исчезнут одинаковые последовательные вершины
                        }
                    }

                    // The closing test runs only on a pass that reached the end with no neighbour
                    // removed; it does not set Removed, so the loop then ends.
                    if (i == NVertLastIndex)
                    {
                        if (TryPoint.Equals(StartPoint))
                        {
                            pline.RemoveVertexAt(i);
                            pline.Closed = true;
                        }
                    }
                }
            } while (Removed);
        }

        /// <summary>
        /// Если есть дуги , то - аппроксимация кривизны отрезками прямых линий
        /// с введением дополнительных вершин полилинии
        /// </summary>
        public static void RemoveBulges(this Polyline pline, double chordHeightTolerance)
        {
            // Walks the vertices by cnt. Each arc segment gets its bulge set to zero, and the
            // interior sample points are inserted right after its start vertex, with cnt moved
            // past them. indMax is read again on every pass because the inserts make the polyline
            // longer. For example, an arc sampled into 5 points gets 3 new vertices between its
            // ends.
            int cnt = -1;
            int indMax;
            do
            {
                cnt += 1;
                SegmentType Sg = pline.GetSegmentType(cnt);
                if (Sg == SegmentType.Arc)
                {

                    CircularArc2d CArc = pline.GetArcSegment2dAt(cnt);
                    List<Point2d> ListPoints = GetSamplePointsbyTolerance(CArc, chordHeightTolerance);

                    pline.SetBulgeAt(cnt, 0);

                    // Starting at 1 and stopping before the last sample skips the arc's two ends,
                    // which are already vertices.
                    for (int i = 1; i <= ListPoints.Count - 2; i++)
                    {
                        cnt += 1;
                        pline.AddVertexAt(cnt, ListPoints[i], 0, 0, 0);
                    }

                }
                indMax = pline.NumberOfVertices - 1;
            } while (cnt < indMax);
        }

        /// <summary>
        /// Flattens the polyline vertex by vertex. A straight segment adds its start point, and an
        /// arc adds its samples without the end point. The bulge on the last vertex counts only
        /// when the polyline is closed, since an open polyline has no segment after it.
        /// </summary>
        public static List<Point2d> ToPoint2dList(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {

            List<Point2d> ePointColl2 = new List<Point2d>();

            {
                int LVertCnt = pline.NumberOfVertices;
                double Bulge = 0;
                Point2d StartPointPolyline = Point2d.Origin;

                for (int i = 0; i <= LVertCnt - 1; i++)
                {
                    Point2d LStartPnt, LEndPnt;
                    Bulge = pline.GetBulgeAt(i);
                    LStartPnt = pline.GetPoint2dAt(i);

                    if (i == 0)
                    {
                        StartPointPolyline = LStartPnt;
                    }

                    if (Bulge != 0 && (i < LVertCnt - 1 || pline.Closed))
                    {
                        if (i < LVertCnt - 1)
                        {
                            LEndPnt = pline.GetPoint2dAt(i + 1);
                        }
                        else
                        {
                            // On a closed polyline the arc on the last vertex ends at the first
                            // vertex.
                            LEndPnt = StartPointPolyline;
                        }


                        CircularArc2d CArc2d = new CircularArc2d(LStartPnt, LEndPnt, Bulge, false);

                        ePointColl2.AddRange(GetSamplePointsbyTolerance(CArc2d, chordHeightTolerance));
                        // The arc's end point is dropped because the next vertex, or the optional
                        // closing point, adds it.
                        ePointColl2.RemoveAt(ePointColl2.Count - 1);
                    }
                    else
                    {
                        ePointColl2.Add(LStartPnt);
                    }

                    if (i == LVertCnt - 1)
                    {
                        if (pline.Closed)
                        {
                            // The start point is repeated at the end only for a closed polyline
                            // and only when the caller asks, so a closed result can be either
                            // open-ended or ring-shaped.
                            if (IfClosedStartEndPointsEquals)
                            {
                                ePointColl2.Add(StartPointPolyline);
                            }
                        }
                    }
                }
            }
            return ePointColl2;
        }
        /// <summary>
        /// Same flattening as ToPoint2dList, but every 2D point is lifted to Z = the polyline's
        /// elevation in a Point3dCollection.
        /// </summary>
        public static Point3dCollection ToPoint3dCollection(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {
            double elev = pline.Elevation;

            Point3dCollection ePointColl3 = new Point3dCollection();

            {
                int LVertCnt = pline.NumberOfVertices;
                double Bulge = 0;
                var StartPointPolyline = Point2d.Origin;

                for (int i = 0; i <= LVertCnt - 1; i++)
                {
                    Point2d LStartPnt, LEndPnt;
                    Bulge = pline.GetBulgeAt(i);
                    LStartPnt = pline.GetPoint2dAt(i);

                    if (i == 0)
                    {
                        StartPointPolyline = LStartPnt;
                    }

                    if (Bulge != 0 && (i < LVertCnt - 1 || pline.Closed))
                    {
                        if (i < LVertCnt - 1)
                        {
                            LEndPnt = pline.GetPoint2dAt(i + 1);
                        }
                        else
                        {
                            LEndPnt = StartPointPolyline;
                        }


                        CircularArc2d CArc2d = new CircularArc2d(LStartPnt, LEndPnt, Bulge, false);

                        var LPoints = GetSamplePointsbyTolerance(CArc2d, chordHeightTolerance);

                        foreach (var p2d in LPoints)
                        {
                            ePointColl3.Add(ToPoint3d(p2d, elev));
                        }

                        // Removes the arc's end point for the same reason as in ToPoint2dList.
                        ePointColl3.RemoveAt(ePointColl3.Count - 1);
                    }
                    else
                    {
                        ePointColl3.Add(ToPoint3d(LStartPnt, elev));
                    }

                    if (i == LVertCnt - 1)
                    {
                        if (pline.Closed)
                        {
                            if (IfClosedStartEndPointsEquals)
                            {
                                ePointColl3.Add(ToPoint3d(StartPointPolyline, elev));
                            }
                        }
                    }
                }
            }
            return ePointColl3;
        }


        /// <summary>
        /// True only when the polyline has an extension dictionary holding the fit-without-bulges
        /// key; a polyline with no dictionary gives false.
        /// </summary>
        public static bool IsFitNoBulges(this Polyline pline, Transaction acTrans)
        {

            if (!(pline.ExtensionDictionary.IsNull))
            {
                DBDictionary polyFitExtDictionary = (DBDictionary)acTrans.GetObject(pline.ExtensionDictionary, OpenMode.ForRead);

                if (polyFitExtDictionary.Contains("SKAITOP2_POLYFITNOBULGES"))
                {

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tags the polyline with the key IsFitNoBulges looks for. The object is upgraded to write,
        /// and the extension dictionary is created if missing; calling it again leaves an existing
        /// entry as it is.
        /// </summary>
        public static void SetIsFitNoBulges(this Polyline pline, Transaction acTrans)
        {
            if (!pline.IsWriteEnabled)
            {
                pline.UpgradeOpen();
            }

            if (pline.ExtensionDictionary.IsNull)
            {
                pline.CreateExtensionDictionary();
            }

            DBDictionary polyFitExtDictionary = (DBDictionary)acTrans.GetObject(pline.ExtensionDictionary, OpenMode.ForWrite);

            if (!polyFitExtDictionary.Contains("SKAITOP2_POLYFITNOBULGES"))
            {
                Xrecord polyFitXrecord = new Xrecord();
                // Group code 290 is the DXF code for a boolean value, so the Xrecord holds a
                // single true.
                polyFitXrecord.Data = new ResultBuffer(new TypedValue(290, true));
                polyFitExtDictionary.SetAt("SKAITOP2_POLYFITNOBULGES", polyFitXrecord);
                acTrans.AddNewlyCreatedDBObject(polyFitXrecord, true);

            }


        }

        /// <summary>
        /// Tests only the inner polyline's vertices against the outer one with the point overload,
        /// and stops at the first vertex outside. Bulged edges between vertices are not checked,
        /// and a polyline with no vertices counts as inside.
        /// </summary>
        public static bool IsInClosedPolyline(this Polyline InnerPolyline, Polyline OuterPolyline, double tolerance)
        {
            bool Inner = true;

            for (int i = 0; i <= InnerPolyline.NumberOfVertices - 1; i++)
            {
                Point2d p2d = InnerPolyline.GetPoint2dAt(i);
                if (!IsInClosedPolyline(p2d, OuterPolyline, tolerance))
                {
                    Inner = false;
                    break;
                }
            }
            return Inner;
        }

 
        /// <summary>
        /// Scales each vertex by the multiplier into a Clipper integer point; bulges are ignored.
        /// </summary>
        public static List<IntPoint> ToClippPath(this Polyline pline, long DoubleToLongMultiplier=100000)
        {
   
            List<IntPoint> pth = new List<IntPoint>();


            for (int i = 0; i <= pline.NumberOfVertices - 1; i++)
            {
                var intpoint = ToIntPoint(pline.GetPoint2dAt(i), DoubleToLongMultiplier);


                pth.Add(intpoint);

            }

            // A closed polyline whose last point differs from its first gets the first point
            // repeated, so the path is explicitly closed.
            if (pline.Closed && pth[0] != pth[pth.Count - 1])
            {
                pth.Add(pth[0]);
            }


            return pth;
        }
        
        /// <summary>
        /// Adds only the straight segments to LSColl and skips arcs. The polyline counts as closed
        /// when it is flagged Closed or when its first and last points coincide.
        /// </summary>
        public static void AddLineSegmentsToColl(this Polyline P, ref List<TopologyLineSegment2d> LSColl, ObjectId PlineOrMlineId)
        {
            int V = P.NumberOfVertices - 1;

            bool StartSegment, OutSegment;

            bool IsClosePline = P.Closed;

            if (!P.Closed)
            {
                var FirstPnt = P.GetPoint2dAt(0);
                var LastPnt = P.GetPoint2dAt(V);
                if (FirstPnt.Equals(LastPnt))
                {
                    IsClosePline = true;
                }
            }
            // On an open polyline GetSegmentType at the last vertex gives no line, so only closed
            // polylines contribute the wrapping segment.
            for (int i = 0; i <= V; i++)
            {
                SegmentType Sgmttype = P.GetSegmentType(i);

                if (Sgmttype == SegmentType.Line)
                {
                    StartSegment = true;
                    OutSegment = true;
                    // On an open polyline the first segment gets StartSegment false and the last
                    // gets OutSegment false. For example, with 4 vertices (V = 3), segment 0 has
                    // StartSegment false, segment 2 has OutSegment false, and segment 1 keeps both
                    // true; with 2 vertices the single segment has both false.
                    if (!IsClosePline)
                    {
                        if (i >= 0 & i < V)
                        {
                            if (i == 0)
                            {
                                StartSegment = false;
                            }
                            if (i + 1 == V)
                            {
                                OutSegment = false;
                            }
                        }
                    }



                    LSColl.Add(new TopologyLineSegment2d(P.GetLineSegment2dAt(i), StartSegment, OutSegment, PlineOrMlineId));
                }
            }
        }

        /// <summary>
        /// Returns each TypedValue's value as text in buffer order; the group codes are dropped.
        /// </summary>
        public static List<string> ReadXrecordDataValues(this Xrecord Xrec)
        {
            List<string> Res = new List<string>();
            var lot = Xrec.Data.GetEnumerator();
            while (lot.MoveNext())
            {
                var cur = lot.Current;
                Res.Add(cur.Value.ToString());
            }

            return Res;
        }

        /// <summary>
        /// Uses Clipper's orientation test on the vertex-only path at the default scale: true means
        /// a non-negative signed area, that is counter-clockwise with Y up.
        /// </summary>
        public static bool Orientation(this Polyline pol)
        {
            List<IntPoint> Intpnts = ToClippPath(pol);
            return Clipper.Orientation(Intpnts);
        }
        /// <summary>
        /// Builds one Clipper path per loop and reverses paths so outer boundaries turn
        /// counter-clockwise and holes clockwise, which the union in Join expects. A hatch with one
        /// loop is always made counter-clockwise. With more loops, external loops are grouped by
        /// nesting, loops flagged Outermost start a new group, and the remaining loops alternate
        /// direction.
        /// </summary>
        public static List<List<IntPoint>> ToClippPaths(this Hatch H, long DoubleToLongMultiplier = 100000 )
        {


            List<List<IntPoint>> LLRes = new List<List<IntPoint>>();

            var LCnt = H.NumberOfLoops;

            if (LCnt == 1)
            {
                HatchLoop Tloop = H.GetLoopAt(0);
                var p = ToClippPath(Tloop, DoubleToLongMultiplier);
                var orient = Clipper.Orientation(p);

                if (!orient) //Clockwise
                {
                    p.Reverse();
                }
                LLRes.Add(p);
            }
            else
            {
                // LastPathClippKraz holds the external loop that started the current group; First
                // means the next external loop starts a new one.
                List<IntPoint> LastPathClippKraz = new List<IntPoint>();
                bool First = true;
                bool First2 = true;
                for (int i = 0; i < LCnt; i++)
                {


                    HatchLoop Tloop = H.GetLoopAt(i);
                    var p = ToClippPath(Tloop, DoubleToLongMultiplier);
                    var orient = Clipper.Orientation(p);

                    bool IsOutLop2 = Tloop.LoopType.HasFlag(HatchLoopTypes.External);
                    bool IsOutLop = Tloop.LoopType.HasFlag(HatchLoopTypes.Outermost);
                    bool IsNotClosedLoop = Tloop.LoopType.HasFlag(HatchLoopTypes.NotClosed);
                    if (IsOutLop2)
                    {
                        // An external loop that is not inside the loop that started the current
                        // group starts a new group.
                        if (!First && !IsInClipperPolygon(p, LastPathClippKraz))
                        {
                            First = true;
                        }

                        // The loop that starts a group is made counter-clockwise and remembered,
                        // and later external loops inside it are made clockwise, as holes. For
                        // example, external A, then external B inside A, then external C outside A
                        // gives A counter-clockwise, B clockwise and C counter-clockwise.
                        if (First)
                        {
                            if (!orient)
                            {
                                p.Reverse();

                            }

                            LastPathClippKraz = p;
                            First = false;
                        }
                        else
                        {
                            if (orient)
                            {
                                p.Reverse();
                            }
                        }
                    }

                    else if (IsOutLop) { First = true;   //Первый Кулачок будет с него

                        // An Outermost loop flagged NotClosed is made counter-clockwise; any other
                        // Outermost loop is made clockwise.
                        if (IsNotClosedLoop)
                        {
                            if (!orient)
                            {
                                p.Reverse();
                            }

                        }
                        else
                        {
                            if (orient)
                            {
                                p.Reverse();
                            }
                        }
                    }

                    else
                    {
                        // Loops with neither flag alternate: counter-clockwise, then clockwise,
                        // then counter-clockwise again.
                        if (First2)
                        {
                            if (!orient)
                            {
                                p.Reverse();
                            }
                            First2 = false;
                        }
                        else
                        {
                            if (orient)
                            {
                                p.Reverse();
                            }
                            First2 = true;

                        }
                    }
                    LLRes.Add(p);
                }
            }

            return LLRes;
        }

        /// <summary>
        /// Flattens the loop with a fixed chord height of 0.001 drawing units before scaling. The
        /// IntPoint constructor truncates: 1.2345678 × 100000 = 123456.78 becomes 123456.
        /// </summary>
        public static List<IntPoint> ToClippPath(this HatchLoop hl, long DoubleToLongMultiplier = 100000)
        {
            List<IntPoint> Res = new List<IntPoint>();
            List<Point2d> ePointColl2 = ToPoints2d(hl, 0.001);
            foreach (var p2 in ePointColl2)
            {
                Res.Add(new IntPoint(p2.X * DoubleToLongMultiplier, p2.Y * DoubleToLongMultiplier));

            }

            return Res;
        }

        /// <summary>
        /// Adds straight edges of every hatch loop to LSColl, each marked with both flags true and
        /// tied to the hatch's ObjectId, and optionally tagged with the hatch layer. Bulges in
        /// polyline loops and arcs in curve loops contribute no curved segments.
        /// </summary>
        public static void AddLineSegmentsToColl(this Hatch H, ref List<TopologyLineSegment2d> LSColl, bool WithLayerName = false)
        {
            {
                ObjectId HtchId = H.ObjectId;

                var LCnt = H.NumberOfLoops; //Hatchloop Collection Count


                for (int i = 0; i < LCnt; i++)
                {

                    HatchLoop Tloop = H.GetLoopAt(i);
               
                    if (Tloop.IsPolyline)
                    {

                        var HLColl = Tloop.Polyline;


                        int HlcollCount = 0;
                        // The edges run from vertex j to j+1 for j up to Count-2, and the edge at
                        // j = Count-2 goes to vertex 0, so the last stored vertex is never an edge
                        // end. For example, 5 stored vertices A,B,C,D,A give A-B, B-C, C-D, D-A.
                        HlcollCount = HLColl.Count - 2;

                        for (int j = 0; j <= HlcollCount; j++)
                        {
                            Point2d LStartPnt = HLColl[j].Vertex;
                            Point2d LEndPnt;
                            if (j < HlcollCount)
                            {
                                LEndPnt = HLColl[j + 1].Vertex;
                            }
                            else
                            {
                                LEndPnt = HLColl[0].Vertex;
                            }

                            TopologyLineSegment2d TLS = new TopologyLineSegment2d(new LineSegment2d(LStartPnt, LEndPnt), true, true, HtchId);
                            if (WithLayerName)
                            {
                                TLS.Layer = H.Layer;
                            }

                            LSColl.Add(TLS);
                        }
                    }
                    else
                    {
                        var HLColl = Tloop.Curves;
                        foreach (Autodesk.AutoCAD.Geometry.Curve2d Crv in HLColl)
                        {
                              if (Crv is Autodesk.AutoCAD.Geometry.LineSegment2d)
                            {
                                LineSegment2d LnSegm = new LineSegment2d(Crv.StartPoint, Crv.EndPoint);

                                TopologyLineSegment2d TLS = new TopologyLineSegment2d(LnSegm, true, true, HtchId);
                                if (WithLayerName)
                                {
                                    TLS.Layer = H.Layer;
                                }

                                LSColl.Add(TLS);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges H with the neighbour hatches in HatchIdColl into one outline and writes it back
        /// into H. Every hatch is grown outward by delta, the shapes are unioned, and the union is
        /// shrunk back by delta, so gaps narrower than about twice delta close up while outer edges
        /// return to their place. Neighbours are only read and stay in the drawing. Returns true
        /// only when H's loops were replaced.
        /// </summary>
        public static bool Join(this Hatch H, 
            ObjectIdCollection HatchIdColl, 
            Transaction acTrans, 
            bool EnableMultiPolygon)
        {
            bool Res = false;
            bool IsMultiPolygon = false;
            

            // With a scale of 1e9, delta is 500000 integer units, which is 0.0005 drawing units.
            long DoubleToLongMultiplier = 1000000000;
            double delta = DoubleToLongMultiplier * 0.0005;


            List<List<IntPoint>> LLExtBaseHatch = ToClippPaths(H, DoubleToLongMultiplier); // Contour for ext offset

            // The miter limit given here is replaced by 50 on the next line; 0.25 is the arc
            // tolerance in integer units.
            ClipperOffset neu = new ClipperOffset(2, 0.25);
            neu.MiterLimit = 50;
            neu.AddPaths(LLExtBaseHatch, JoinType.jtMiter, EndType.etClosedPolygon);

            List<List<IntPoint>> LL = new List<List<IntPoint>>();
            neu.Execute(ref LL, delta); //Offset  ext

            Clipper clp1 = new Clipper();
            // The base hatch is the subject and every neighbour is a clip path; a union merges
            // both groups.
            clp1.AddPaths(LL, PolyType.ptSubject, true);


            foreach (ObjectId oid in HatchIdColl)
            {
                Hatch NeighborHatch = (Hatch)acTrans.GetObject(oid, OpenMode.ForRead);
                List<List<IntPoint>> LLExtNeighborHatch = ToClippPaths(NeighborHatch, DoubleToLongMultiplier);

                // The same offsetter is reused, so it has to be cleared before each hatch's paths
                // are added.
                neu.Clear();
                neu.AddPaths(LLExtNeighborHatch, JoinType.jtMiter, EndType.etClosedPolygon);
                List<List<IntPoint>> LL2 = new List<List<IntPoint>>();
                neu.Execute(ref LL2, delta); // Offset  ext


                clp1.AddPaths(LL2, PolyType.ptClip, true);
            }


            List<List<IntPoint>> LLunion = new List<List<IntPoint>>();
            // Nonzero filling treats clockwise holes inside counter-clockwise outers as empty,
            // which is why ToClippPaths sets the winding.
            clp1.Execute(ClipType.ctUnion, LLunion, PolyFillType.pftNonZero);

            if (LLunion.Count > 0)
            {
                neu.Clear();
                neu.AddPaths(LLunion, JoinType.jtMiter, EndType.etClosedPolygon);

                PolyTree lineRes = new PolyTree();
                // The inward offset writes into a PolyTree so that the nesting of outers and holes
                // survives into ToHatchLoops.
                neu.Execute(ref lineRes, -delta); //Offset int

                var newHatchLoopColl = ToHatchLoops(lineRes, out IsMultiPolygon, DoubleToLongMultiplier);


                if (newHatchLoopColl.Count > 0)
                {
                    // A result of several separate polygons is applied only when
                    // EnableMultiPolygon allows it; a single polygon is always applied.
                    if (!IsMultiPolygon | (IsMultiPolygon & EnableMultiPolygon))
                    {
                        if (!H.IsWriteEnabled)
                        {
                            H.UpgradeOpen();
                        }

                        int LC = H.NumberOfLoops;
                        // The new loops have no boundary objects, so associativity is turned off
                        // before the loops are replaced.
                        H.Associative = false;

                        // Index 0 is removed LC times because each removal shifts the remaining
                        // loops down.
                        for (int i = 0; i < LC; i++)
                        {
                            H.RemoveLoopAt(0);
                        }

                        foreach (HatchLoop hl in newHatchLoopColl)
                        {

                            H.AppendLoop(hl);
                        }

                        // The hatch is evaluated again so its pattern fills the new boundary.
                        H.EvaluateHatch(true);

                        Res = true;
                    }
                }
            }
            return Res;

        }
    }
}
