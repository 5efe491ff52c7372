/*
 * Extension methods that prepare a CAD drawing for a chosen object code and provide geometry tests
 * on points, polylines, multilines, hatches and segments. SetEnvironment reads one TIO_Row and
 * writes the database's current layer, color, linetype, lineweight and, depending on the geometry
 * kind, blocks, hatch or multiline settings. The geometry helpers work on XY only, and they meet
 * Clipper through one integer scale of 100000: ToIntPoint and the ToClippPath/ToClippPaths calls
 * must use the same multiplier or the point tests compare mismatched coordinates. The remaining
 * helpers handle viewing, sheet naming from coordinates, label angles and arc sampling.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Teigha.Geometry;
using Teigha.DatabaseServices;
using Teigha.Colors;

using Bricscad.ApplicationServices;
using Bricscad.EditorInput;

using ClipperLib;

using DxfColor = Teigha.Colors.Color;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Sukuria ir pastatoma aktyvius layerius, linetype,textstyle,multilinestyle
        /// </summary>
        /// <param name="db"></param>
        /// <param name="acTrans"></param>
        /// <param name="TIOrow"></param>
        public static void SetEnvironment(this Database db, Transaction acTrans, SkaiTopasDataSet.TIO_Row TIOrow)
        {
            // The row's Kodas is the shared key: it names the linetype, layer, block, hatch
            // pattern and multiline style set up below, so each of these must exist under that
            // name.
            string TIO_kodas = TIOrow.Kodas;
            SetSnap(db, 1, false);
            CopyReplaceLinetypeFromTemplateDatabase(db, acTrans, TIO_kodas);
            CreateTextStyle_TimesNewRoman(db, acTrans);
            SetLayer(db, acTrans, TIOrow.Kodas, TIOrow.Spalva, TIOrow.Kodas, TIOrow.Storis, TIOrow.Pavadinimas, true, false);

            // Bruksniuotes_spalva of -1 means the row gives no separate color, so the current
            // color falls back to the row's Spalva; for example Spalva 3 with -1 makes the current
            // color ACI 3.
            short bruksnio_spalva = TIOrow.Bruksniuotes_spalva;
            if (TIOrow.Bruksniuotes_spalva == -1)
            {
                bruksnio_spalva = TIOrow.Spalva;
            }
            db.Cecolor = DxfColor.FromColorIndex(ColorMethod.ByAci, bruksnio_spalva);
            SetLinetype(db, acTrans, TIO_kodas, true);
            db.Celtscale = 1;

            // Only codes listed in NetworksWithDiferentLineWeihgt get the fixed 0.40 mm weight,
            // and only while the NetworksLineWeightBold switch is on; every other case casts
            // Storis straight to LineWeight, so Storis must hold a valid LineWeight value.
            if (MyConstants.NetworksWithDiferentLineWeihgt.Contains(TIO_kodas) && MyCommands.NetworksLineWeightBold)
            {
                db.Celweight = LineWeight.LineWeight040;

            }
            else
            {
                db.Celweight = (LineWeight)TIOrow.Storis;
            }
            // Resets the other current-entity properties so new objects start flat, at zero
            // elevation and with zero polyline width.
            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
            db.Thickness = 0;
            db.Plinewid = 0;
            db.Elevation = 0;

            // Each geometry kind gets its own setup; the plain Polilinija, Tekstas and
            // PolilinijaTekstas kinds need nothing beyond the layer, color and linetype set above.
            switch (TIOrow.Geometrinis_elementas)
            {
                case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:
                case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:

                       // Kinds that include a point need the block named by the code, copied from
                       // the template drawing.
                       CopyReplaceBlockFromTemplateDatabase(db, acTrans, TIO_kodas);



                    break;
                case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                    // Area objects are drawn as hatches: the pattern name is the code, and the
                    // hatch scale follows the drawing's LTSCALE, so area patterns scale with
                    // linetypes.
                    Application.SetSystemVariable("HPNAME", TIOrow.Kodas);
                    Application.SetSystemVariable("HPANG", 0);
                    Application.SetSystemVariable("HPASSOC", 1);
                    Application.SetSystemVariable("HPSCALE", db.Ltscale);
                    Application.SetSystemVariable("HPSEPARATE", 1);
                    Application.SetSystemVariable("HPTRANSPARENCY", ".");

                    // For the two listed ACADVER strings HPCOLOR is left unchanged; every other
                    // version gets "." for it, as HPTRANSPARENCY does.
                    string BricsCADver = (string)Application.GetSystemVariable("ACADVER");
                    if (BricsCADver == "20.1 BricsCAD" || BricsCADver == "21.0 BricsCAD") { }
                    else
                    {
                        Application.SetSystemVariable("HPCOLOR", ".");
                    }
                   
                    break;
                case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                    // Multiline justification 1 and a scale equal to LTSCALE are set before the
                    // style is copied in and made current.
                    db.Cmljust = 1;
                    db.Cmlscale = db.Ltscale;
                    CopyReplaceSetCurrentMultiLineStyleFromTemplateDatabase(db, acTrans, TIO_kodas);

                    break;
                case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                    break;
                case SkaiTopasDataSet.GeometrinisElementas.Tekstas:
                    break;
                case SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas:
                    break;
            }
            
        }

        /// <summary>
        /// Returns the block that new entities should go into; the caller's transaction must remain
        /// open while the record is used.
        /// </summary>
        public static Teigha.DatabaseServices.BlockTableRecord GetCurrentSpace(this Database db, Transaction acTrans, OpenMode mode)
        {
            BlockTable acBlkTbl;
            acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            BlockTableRecord acBlkTblRec;
            acBlkTblRec = (BlockTableRecord)acTrans.GetObject(db.CurrentSpaceId, mode);

            // On a layout (TileMode off) where the active viewport is not the paper-space viewport
            // itself, the user is working inside a floating viewport, so model space is returned
            // instead, and it is opened ForWrite whatever mode was asked for.
            if (!db.TileMode && db.PaperSpaceVportId != ObjectId.Null && ed.CurrentViewportObjectId != db.PaperSpaceVportId)
            {
                acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            }
            return acBlkTblRec;
        }
        /// <summary>
        /// Stores a WKT projection text in the named objects dictionary under ESRI_PRJ, creating
        /// the Xrecord on first use and overwriting its data on every later call.
        /// </summary>
        public static void SetCoordinateSystemLKS94(this Database db, Transaction acTrans)
        {
            Xrecord ESRI_PRJ;
            DBDictionary namedObjectsDictionary = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);
            try
            {
                // DBDictionary.GetAt throws when the key is missing, so the catch branch serves as
                // the "not found" path.
                ESRI_PRJ = (Xrecord)acTrans.GetObject(namedObjectsDictionary.GetAt("ESRI_PRJ"), OpenMode.ForWrite, false);
            }
            catch
            {
                ESRI_PRJ = new Xrecord();
                namedObjectsDictionary.SetAt("ESRI_PRJ", ESRI_PRJ);
                acTrans.AddNewlyCreatedDBObject(ESRI_PRJ, true);
                // The record is fetched again from the dictionary after it is added, so the code
                // below always writes through an object opened by the transaction.
                ESRI_PRJ = (Xrecord)acTrans.GetObject(namedObjectsDictionary.GetAt("ESRI_PRJ"), OpenMode.ForWrite, false);
            }

            // Group code 1 holds the WKT as one string; any earlier data in the record is
            // replaced, not appended.
            ESRI_PRJ.Data = new ResultBuffer(new TypedValue(1, @"PROJCS[""LKS_1994_Lithuania_TM"",GEOGCS[""GCS_LKS_1994"",DATUM[""D_Lithuania_1994"",SPHEROID[""GRS_1980"",6378137.0,298.257222101]],PRIMEM[""Greenwich"",0.0],UNIT[""Degree"",0.0174532925199433]],PROJECTION[""Transverse_Mercator""],PARAMETER[""False_Easting"",500000.0],PARAMETER[""False_Northing"",0.0],PARAMETER[""Central_Meridian"",24.0],PARAMETER[""Scale_Factor"",0.9998],PARAMETER[""Latitude_Of_Origin"",0.0],UNIT[""Meter"",1.0]]"));
        }
        /// <summary>
        /// Gets or creates a block definition by name and returns its ObjectId; an existing
        /// definition is returned untouched, so its contents are never checked or rebuilt.
        /// </summary>
        public static ObjectId CreateCardBlockDef(this Database db, Transaction acTrans, string BlockName)
        {
            ObjectId returnId = ObjectId.Null;
            BlockTable acBlkTbl;
            acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            if (!acBlkTbl.Has(BlockName))
            {
                BlockTableRecord acBlkTblRec = new BlockTableRecord();
                acBlkTblRec.Name = BlockName;

                // The block table is opened ForRead above and upgraded only when a record must be
                // added, so a lookup of an existing name never needs write access.
                acBlkTbl.UpgradeOpen();
                returnId = acBlkTbl.Add(acBlkTblRec);

                acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

                Circle acCir = new Circle();
                acCir.Radius = 0.5;
                acCir.Normal = new Vector3d(0, 0, 1);
                acCir.Center = new Point3d(0, 0, 0);
                acBlkTblRec.AppendEntity(acCir);

                // Layer 0 with color index 0 and linetype ByBlock make the circle (radius 0.5,
                // centered on the insertion point) take the color and linetype of each block
                // reference.
                acCir.Layer = "0";

                acCir.ColorIndex = 0;
                acCir.Linetype = "ByBlock";
                acCir.LinetypeScale = 1;
                acCir.LineWeight = LineWeight.LineWeight040;
                acTrans.AddNewlyCreatedDBObject(acCir, true);
            }
            else
            {
                returnId = acBlkTbl[BlockName];
            }

            return returnId;
        }
        
        /// <summary>
        /// Fits the current view to the given extents, which are in WCS; throws
        /// ArgumentNullException for a null editor.
        /// </summary>
        public static void Zoom(this Editor ed, Extents3d ext)
        {
            if (ed == null)
                throw new ArgumentNullException("ed");
            using (Teigha.DatabaseServices.ViewTableRecord view = ed.GetCurrentView())
            {
                // World-to-DCS matrix: project onto the view plane, move the target to the origin,
                // then apply the view twist, so the extents can be measured in view coordinates.
                var tf = Matrix3d.WorldToPlane(view.ViewDirection)
                         * Matrix3d.Displacement(Point3d.Origin - view.Target)
                         * Matrix3d.Rotation(view.ViewTwist, view.ViewDirection, view.Target);

                ext.TransformBy(tf);

                // Width and height are the DCS box size, so the whole box is just visible; an
                // empty box gives zero width and height.
                view.Width = ext.MaxPoint.X - ext.MinPoint.X;
                view.Height = ext.MaxPoint.Y - ext.MinPoint.Y;
                view.CenterPoint = new Point2d((ext.MaxPoint.X + ext.MinPoint.X) / 2.0, (ext.MaxPoint.Y + ext.MinPoint.Y) / 2.0);

                ed.SetCurrentView(view);
            }
        }

        public static Point3d ScreenCenterPointWCS(this ViewTableRecord acView)
        {
            Point3d ans = Point3d.Origin;

            Matrix3d mtx;

            // Builds DCS to WCS: turn the view plane to world, shift by the target, then undo the
            // twist, which is the inverse of the transform in Zoom.
            mtx = Matrix3d.PlaneToWorld(acView.ViewDirection);
            mtx = Matrix3d.Displacement(acView.Target - Point3d.Origin) * mtx;
            mtx = Matrix3d.Rotation(-acView.ViewTwist, acView.ViewDirection, acView.Target) * mtx;
            // CenterPoint is a 2D DCS point, so it is raised to z = 0 before being mapped back to
            // world coordinates.
            ans = new Point3d(acView.CenterPoint.X, acView.CenterPoint.Y, 0);
            ans = ans.TransformBy(mtx);

            return ans;
        }

        /// <summary>
        /// Copies points in collection order; an empty collection gives an empty list.
        /// </summary>
        public static List<Point3d> ToList(this Point3dCollection p3dColl)
        {
            List<Point3d> ansList = new List<Point3d>();

            foreach (Point3d point in p3dColl)
            {
                ansList.Add(point);
            }

            return ansList;
        }
        public static Point3dCollection ToPoint3dCollection(this List<Point3d> list)
        {
            Point3dCollection ansP3dColl = new Point3dCollection();

            foreach (Point3d point3d in list)
            {
                ansP3dColl.Add(point3d);
            }

            return ansP3dColl;
        }
        /// <summary>
        /// Rotates the point order by offset places through the generic List Rotate; a closed ring
        /// keeps its repeated end point.
        /// </summary>
        public static Point3dCollection Rotate(this Point3dCollection p3dColl,int offset)
        {
            Point3dCollection ansP3dColl=new Point3dCollection();

            List<Point3d> pointerList = p3dColl.ToList();
            pointerList = pointerList.Rotate<Point3d>(offset);

            ansP3dColl = pointerList.ToPoint3dCollection();

            return ansP3dColl;
        }
        /// <summary>
        /// Moves the first offset items to the end; for a closed list (first equals last) the
        /// duplicate end is dropped first and re-added after. Example: A,B,C,A with offset 1
        /// becomes B,C,A then B,C,A,B.
        /// </summary>
        public static List<T> Rotate<T>(this List<T> list, int offset)
        {
            List<T> resultList = new List<T>();
            // A list with 0 or 1 items returns a new empty list rather than a copy.
            if (list.Count > 1)
            {
                bool closed = false;
                if (list[0].Equals(list[list.Count - 1]))
                {
                    closed = true;
                }
                if (closed)
                {
                    // This RemoveAt changes the caller's list, which loses its closing point.
                    list.RemoveAt(list.Count - 1);
                }
                // Skip and Take clamp out-of-range counts: an offset at or past Count, or a
                // negative one, leaves the order unchanged.
                resultList = list.Skip(offset).Concat(list.Take(offset)).ToList();
                if (closed)
                {
                    resultList.Add(resultList[0]);
                }
            }
            return resultList;
        }
        /// <summary>
        /// Sums XY lengths of the polyline between two vertex indexes, so Z is ignored. Example:
        /// points (0,0),(3,4),(3,10) with indexes 0 and 2 give 5 + 6 = 11.
        /// </summary>
        public static double GetDistance2d(this Point3dCollection p3dColl, int startIndex, int endIndex)
        {
            double ansDist = 0;

            // Returns 0 when endIndex is past the end or startIndex is not below endIndex.
            if (endIndex < p3dColl.Count && startIndex < endIndex)
            {
                for (int i = startIndex + 1; i <= endIndex; i++)
                {
                    ansDist = ansDist + p3dColl[i].ToPoint2d().GetDistanceTo(p3dColl[i - 1].ToPoint2d());
                }
            }

            return ansDist;
        }
        /// <summary>
        /// Maps each index of M_p3dColl to the first G_p3dColl point lying within tolerance in XY;
        /// M points with no match get no key, and because each index is added once Add cannot hit a
        /// duplicate.
        /// </summary>
        public static Dictionary<int, Point3d> GetIntersectionBy2D(this Point3dCollection M_p3dColl, Point3dCollection G_p3dColl, double tolerance = 0.02)
        {
            Dictionary<int, Point3d> ansList = new Dictionary<int, Point3d>();

            for (int i = 0; i < M_p3dColl.Count; i++)
            {
                Point2d sp2d = M_p3dColl[i].ToPoint2d();
                foreach (Point3d p3d in G_p3dColl)
                {
                    Point2d pp2d = p3d.ToPoint2d();
                    if (sp2d.GetDistanceTo(pp2d) <= tolerance)
                    {
                        ansList.Add(i, p3d);
                        break;
                    }
                }
            }

            return ansList;
        }
        public static bool IsUniformlyScaled(this Matrix3d mat)
        {
            bool retVal = false;
            double[] ma = mat.ToArray();
            // Takes the rotation about Z from the first column, then turns it back to recover
            // the X and Y scale. Exact == comparison means float rounding can make a uniform
            // scale report false.
            double signZ = ma[10] < 0 ? -1 : 1;
            double rotationZ = Math.Atan2(ma[4] * signZ, ma[0] * signZ);
            double scaleX = ma[0] * Math.Cos(rotationZ) + ma[4] * Math.Sin(rotationZ);
            double scaleY = ma[5] * Math.Cos(rotationZ) - ma[1] * Math.Sin(rotationZ);
            double scaleZ = ma[10];
            if ((scaleX == scaleY) && (scaleX == scaleZ))
            {
                retVal = true;
            }
            return retVal;
        }
        
        /// <summary>
        /// Offsets a point by a distance along an angle given in radians from the X axis; the
        /// Point3d overload keeps the original Z.
        /// </summary>
        public static Point2d GetPolarPoint(this Point2d pPt, double dAng, double dDist)
        {
            return new Point2d(pPt.X + (dDist * Math.Cos(dAng)), pPt.Y + (dDist * Math.Sin(dAng)));
        }
        public static Point3d GetPolarPoint(this Point3d pPt, double dAng, double dDist)
        {
            return new Point3d(pPt.X + (dDist * Math.Cos(dAng)), pPt.Y + (dDist * Math.Sin(dAng)), pPt.Z);
        }

        /// <summary>
        /// Scales by the multiplier so Clipper's integer grid keeps five decimals: (1.5, 2.25)
        /// becomes (150000, 225000).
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
        /// Tests whether a point is inside or on a closed polyline, counting points within
        /// tolerance of the outline as on it; open polylines always give false.
        /// </summary>
        public static bool IsInClosedPolyline(this Point2d p2d, Polyline ClosedPolyline, double tolerance)
        {
            bool ret = false;

            if (ClosedPolyline.Closed)
            {
                // The 100000 factor here must match ToIntPoint's default, or the point and path
                // sit on different grids.
                var clippPath = ClosedPolyline.ToClippPath(100000);
                ClipperLib.IntPoint p = p2d.ToIntPoint();

                // Clipper's PointInPolygon gives 0 outside, 1 inside and -1 on the boundary, so
                // any non-zero result counts as a hit.
                int tes = ClipperLib.Clipper.PointInPolygon(p, clippPath);
                if (tes != 0)
                {
                    ret = true;
                }
                else
                {
                    // A point just outside the integer polygon can still be within tolerance, so
                    // the true distance to the curve is checked next.
                    Point3d pt3d = new Point3d(p2d.X, p2d.Y, 0);
                    Point3d cp = ClosedPolyline.GetClosestPointTo(pt3d, false);
                    double dist = pt3d.DistanceTo(cp);
                    if (dist <= tolerance)
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Looks at top-level contours and their direct children only: a point counts only if the
        /// last outer contour tested contains it and no hole tested after it does; deeper nesting
        /// levels are not visited.
        /// </summary>
        public static bool IsInClipperPolyTree(this Point2d p2d, ClipperLib.PolyTree PolyTree)
        {
            bool retInside = false, retOutside = false;

            ClipperLib.IntPoint p = p2d.ToIntPoint();
            //Inside area:
            foreach (PolyNode polyNode in PolyTree.Childs)
            {
                var clippPath = polyNode.Contour;
                if (polyNode.IsHole)
                {
                    // Each assignment overwrites the flag, so only the most recently tested hole
                    // or outer contour decides its flag.
                    retOutside = IsInClipperPolygon(p, clippPath);
                }
                else
                {
                    retInside = IsInClipperPolygon(p, clippPath);
                }
                foreach (PolyNode secondPolyNode in polyNode.Childs)
                {
                    var secondClippPath = secondPolyNode.Contour;
                    if (secondPolyNode.IsHole)
                    {
                        retOutside = IsInClipperPolygon(p, secondClippPath);
                    }
                    else
                    {
                        retInside = IsInClipperPolygon(p, secondClippPath);
                    }
                    // Once the point is found inside a hole, the remaining children of this
                    // contour are not tested.
                    if (retOutside)
                    {
                        break;
                    }
                }
                // The loop stops at the first top-level contour that leaves the point inside and
                // outside every hole; otherwise the next contour is tested with the flags still
                // set from the one before.
                if (retInside && !retOutside)
                {
                    break;
                }
            }

            return retInside && !retOutside;
        }
        
        /// <summary>
        /// Same grid as the Point2d overload; Z is dropped.
        /// </summary>
        public static ClipperLib.IntPoint ToIntPoint(this Point3d p3d, long DoubleToLongMultiplier = 100000)
        {
            return new ClipperLib.IntPoint(p3d.X * DoubleToLongMultiplier, p3d.Y * DoubleToLongMultiplier);
        }

        public static Point2d ToPoint2d(this Point3d p3d)
        {
            return new Point2d(p3d.X, p3d.Y);
        }

        /// <summary>
        /// Tests the point against each polyline segment in turn and stops at the first one that
        /// contains it within the tolerance.
        /// </summary>
        public static bool IsOnPolyline(this Point3d pt, Polyline pl, Tolerance t)
        {
            bool ret = false;

            for (int i = 0; i <= pl.NumberOfVertices - 1; i++)
            {
                Curve3d cSegm = null;
                SegmentType sType = pl.GetSegmentType(i);
                // Segment types other than Arc or Line (such as zero-length segments) are not
                // built and so are never tested.
                if (sType == SegmentType.Arc)
                {
                    cSegm = pl.GetArcSegmentAt(i);
                }
                else if (sType == SegmentType.Line)
                {
                    cSegm = pl.GetLineSegmentAt(i);
                }
                if (cSegm != null)
                {
                    ret = cSegm.IsOn(pt, t);
                    // The geometry segment is disposed right after testing, before any break, so
                    // each segment created is released.
                    cSegm.Dispose();
                    if (ret == true)
                    {
                        break;
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Same test as the Point3d overload, with the 2D point lifted to z = 0 before checking.
        /// </summary>
        public static bool IsOnPolyline(this Point2d pt, Polyline pl, Tolerance t)
        {
            bool ret = false;

            for (int i = 0; i <= pl.NumberOfVertices - 1; i++)
            {
                Curve3d cSegm = null;
                SegmentType sType = pl.GetSegmentType(i);
                if (sType == SegmentType.Arc)
                {
                    cSegm = pl.GetArcSegmentAt(i);
                }
                else if (sType == SegmentType.Line)
                {
                    cSegm = pl.GetLineSegmentAt(i);
                }
                if (cSegm != null)
                {
                    ret = cSegm.IsOn(pt.ToPoint3d(), t);
                    cSegm.Dispose();
                    if (ret == true)
                    {
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Tests the point against the lines joining consecutive multiline vertices, plus the
        /// closing line when the multiline is closed.
        /// </summary>
        public static bool IsOnMultiLine(this Point3d pt, Mline ml, Tolerance t)
        {
            bool ret = false;

            int vc = ml.NumberOfVertices;
            Point3d p1 = ml.VertexAt(0);
            Point3d p2 = ml.VertexAt(vc - 1);
            // A closed multiline whose first and last vertices coincide already ends where it
            // starts, so no separate closing segment is added for it.
            bool eqPoints = p1.Equals(p2);

            for (int i = 0; i <= vc - 1; i++)
            {
                int ip = i + 1;
                // The last vertex has no following vertex, so it starts no segment here.
                if (ip <= vc - 1)
                {
                    LineSegment3d cSegm = new LineSegment3d(ml.VertexAt(i), ml.VertexAt(ip));
                    ret = cSegm.IsOn(pt, t);
                    cSegm.Dispose();

                    if (ret == true)
                    {
                        break;
                    }
                }
            }

            if (ml.IsClosed && ret == false && eqPoints == false)
            {
                LineSegment3d cSegm = new LineSegment3d(p1, p2);
                ret = cSegm.IsOn(pt, t);
                cSegm.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Grows each hatch boundary outward by Tolerance and then tests the point, so points
        /// inside the hatch or within Tolerance of its edge count as on it.
        /// </summary>
        public static bool IsOnHatch(this Point3d pt, Hatch h, double Tolerance)
        {
            bool ret = false;
            Point2d p2d = pt.ToPoint2d();
            var clippPaths = h.ToClippPaths(100000);
            // Miter limit 2 and arc tolerance 0.25 are in integer units; the offset delta is
            // Tolerance scaled by the same 100000, so 0.02 becomes 2000.
            ClipperOffset co = new ClipperOffset(2, 0.25);
            co.AddPaths(clippPaths, JoinType.jtRound, EndType.etClosedPolygon);
            ClipperLib.PolyTree pt_tree = new ClipperLib.PolyTree();
            // Executing into a PolyTree keeps the outer/hole nesting that IsInClipperPolyTree
            // relies on.
            co.Execute(ref pt_tree, Tolerance * 100000);
            ret = IsInClipperPolyTree(p2d, pt_tree);
            
            return ret;
        }
        /// <summary>
        /// Same as the Point3d overload, but takes the 2D point directly.
        /// </summary>
        public static bool IsOnHatch(this Point2d pt, Hatch h, double Tolerance)
        {
            bool ret = false;
            var clippPaths = h.ToClippPaths(100000);
            ClipperOffset co = new ClipperOffset(2, 0.25);
            co.AddPaths(clippPaths, JoinType.jtRound, EndType.etClosedPolygon);
            ClipperLib.PolyTree pt_tree = new ClipperLib.PolyTree();
            co.Execute(ref pt_tree, Tolerance * 100000);
            ret = IsInClipperPolyTree(pt, pt_tree);

            return ret;
        }

        /// <summary>
        /// Builds a sheet name from coordinates: two 5000-unit grid indexes from the shifted X and
        /// Y, then a cell number within that square whose grid size depends on Ltscale.
        /// </summary>
        public static string Nomenklatura(this Point3d pt, double Ltscale, bool IntegerStyle = false)
        {

            double ptY = pt.Y;
            double ptX = pt.X;

            int count = 20;
            string format = "0000";

            // Example: X 215300 and Y 5912700 give n50000 = 3 and a50000 = 2, leaving offsets 300
            // and 2700 inside that square.
            int n50000 = (int)Math.Truncate((ptX - 200000) / 5000);
            int a50000 = (int)Math.Truncate((ptY - 5900000) / 5000);

            ptY = Math.Truncate(ptY - (a50000 * 5000 + 5900000));
            ptX = Math.Truncate(ptX - (n50000 * 5000 + 200000));

            // Only 0.5, 1, 2 and 5 are matched; any other scale, 10 included, keeps 20 cells and
            // the "0000" format.
            switch (Ltscale)
            {
                case 0.5:
                    count = 20;
                    format = "0000";
                    break;
                case 1:
                    count = 10;
                    format = "000";
                    break;
                case 2:
                    count = 5;
                    format = "00";
                    break;
                case 5:
                    count = 2;
                    format = "0";
                    break;
            }

            // 5000 / count is integer division (250, 500, 1000 or 2500 here); rows are counted
            // from the top. With Ltscale 1 in the example: a500 = 10 - 5 = 5 and n500 = 9 - 0 = 9.
            int a500 = count - (int)Math.Truncate(ptY / ((5000) / count));
            int n500 = (count - 1) - (int)Math.Truncate(ptX / ((5000) / count));

            // The example gives 5 * 10 - 9 = 41, formatted as "041", so the result is "3/2-041",
            // or "32041" in integer style.
            int letterCount = a500 * count - n500;

            if (IntegerStyle == true)
            {
                // Scale 10 returns only the square indexes, with no cell number.
                if (Ltscale == 10)
                {
                    return n50000.ToString() + a50000.ToString();
                }
                else
                {
                    return n50000.ToString() + a50000.ToString() + letterCount.ToString(format);
                }
            }
            else
            {
                if (Ltscale == 10)
                {
                    return n50000.ToString() + "/" + a50000.ToString();
                }
                else
                {
                    return n50000.ToString() + "/" + a50000.ToString() + "-" + letterCount.ToString(format);
                }
            }
        }

        /// <summary>
        /// Returns a text angle in radians that keeps labels readable: segment angles over 90
        /// degrees and under 270 are turned by 180 degrees. Example: a segment at 135 degrees gives
        /// 315, one at 200 degrees gives 20.
        /// </summary>
        public static double GetAnnotationRotation(this Curve3d seg)
        {
            double angleDegree = 0;
            Vector2d segmentVector = new Vector2d(seg.EndPoint.X - seg.StartPoint.X, seg.EndPoint.Y - seg.StartPoint.Y);
            angleDegree = segmentVector.Angle;
            if (angleDegree > Math.PI / 2) //Jeigu pasuke apsivercia
            {
                // After adding pi the angle is above 3pi/2, so the next check cannot turn it back;
                // angles of exactly pi/2 and from 3pi/2 upward stay as they are.
                if (angleDegree < Math.PI)
                {
                    angleDegree = angleDegree + Math.PI;
                }
                if (angleDegree >= Math.PI && angleDegree < Math.PI * 3 / 2)
                {
                    angleDegree = angleDegree - Math.PI;
                }
            }
            return angleDegree;
        }
        /// <summary>
        /// The point itself is not used: the result depends only on angle (radians) and distance,
        /// and is always flat with Z = 0.
        /// </summary>
        public static Vector3d GetVector3dByAngleAndDistance_z0(this Point3d pt, double angle, double distance)
        {
            Vector3d ret = new Vector3d(0, 0, 0);
            double dx = Math.Cos(angle) * distance;
            double dy = Math.Sin(angle) * distance;
            ret = new Vector3d(dx, dy, 0);
            return ret;
        }
        /// <summary>
        /// Same angle rule as the overload above, and also reports the original segment angle and
        /// whether it was turned by 180 degrees.
        /// </summary>
        public static double GetAnnotationRotation(this Curve3d seg, out bool rotated180, out double segmentangle2D)
        {
            double angleDegree = 0;
            rotated180 = false;
            Vector2d segmentVector = new Vector2d(seg.EndPoint.X - seg.StartPoint.X, seg.EndPoint.Y - seg.StartPoint.Y);
            angleDegree = segmentVector.Angle;
            segmentangle2D = angleDegree;
            if (angleDegree > Math.PI / 2) //Jeigu pasuke apsivercia
            {
                if (angleDegree < Math.PI)
                {
                    angleDegree = angleDegree + Math.PI;
                    rotated180 = true;
                }
                if (angleDegree >= Math.PI && angleDegree < Math.PI * 3 / 2)
                {
                    angleDegree = angleDegree - Math.PI;
                    rotated180 = true;
                }
            }
            return angleDegree;
        }


        /// <summary>
        /// Get Points using some chord-height-tolerance
        /// </summary>
        /// <param name="arc"></param>
        /// <param name="chordHeightTolerance"></param>
        /// <returns></returns>
        public static List<Point2d> GetSamplePointsbyTolerance(this CircularArc2d arc, double chordHeightTolerance)
        {
            int div = 0;
            double alfa, l;
            double R;
            R = arc.Radius;
            if (R > 0)
            {
                // l is the central angle whose chord sags exactly chordHeightTolerance below the
                // arc. Example: R = 10 and tolerance 0.01 give acos(0.999) * 2, about 0.0894 rad.
                l = 2 * Math.Acos((R - chordHeightTolerance) / R);

                // The arc's EndAngle is taken as its swept angle when counting steps.
                alfa = arc.EndAngle;
                div = (int)Math.Truncate(alfa / l);

                // n steps need n + 1 points; a leftover fraction needs one more step, so a sweep
                // of pi/2 with l = 0.0894 gives 17.56 steps, so 17 + 2 = 19 points.
                double liek5 = (alfa / l) - div;
                if (liek5>0.00001)
                {
                    div = div + 2;
                }
                else
                {
                    div = div + 1;
                }
            }
            else
            {
                // A zero radius falls back to a count of 1 for GetSamplePoints.
                div=1;
            }
            
            var points2d = arc.GetSamplePoints(div);

            return points2d.ToList();
        }

        /// <summary>
        /// Returns the shared part of two collinear segments, or null when they are not collinear,
        /// do not touch, or meet only at a point.
        /// </summary>
        public static LineSegment2d GetOverlap(this LineSegment2d MainSegm, LineSegment2d TestSegm, Tolerance t)
        {
            LineSegment2d retSegm = null;

            if (MainSegm.IsColinearTo(TestSegm, t))
            {
                
                bool startObjPoinsBoolO1 = MainSegm.IsOn(TestSegm.StartPoint, t);
                bool endObjPoinsBoolO1 = MainSegm.IsOn(TestSegm.EndPoint, t);
                bool startObjPoinsBoolO2 = TestSegm.IsOn(MainSegm.StartPoint, t);
                bool endObjPoinsBoolO2 = TestSegm.IsOn(MainSegm.EndPoint, t);

                // At least one endpoint of either segment must lie on the other, otherwise there
                // is no overlap.
                if (startObjPoinsBoolO1 | endObjPoinsBoolO1 | startObjPoinsBoolO2 | endObjPoinsBoolO2)
                {
                    Point2d Start = new Point2d();
                    Point2d End = new Point2d();

                    // Branch order matters: full containment of Test, then of Main, then partial
                    // overlaps starting from Test's start or end point.
                    if (startObjPoinsBoolO1 & endObjPoinsBoolO1)
                    {
                        Start = TestSegm.StartPoint;
                        End = TestSegm.EndPoint;
                    }
                    else if (startObjPoinsBoolO2 & endObjPoinsBoolO2)
                    {
                        Start = MainSegm.StartPoint;
                        End = MainSegm.EndPoint;
                    }
                    else if(startObjPoinsBoolO1)
                    {
                        Start = TestSegm.StartPoint;
                        if (startObjPoinsBoolO2)
                        {
                            End = MainSegm.StartPoint;
                        }
                        else
                        {
                            End = MainSegm.EndPoint;
                        }
                    }
                    else if (endObjPoinsBoolO1)
                    {
                        Start = TestSegm.EndPoint;
                        if (startObjPoinsBoolO2)
                        {
                            End = MainSegm.StartPoint;
                        }
                        else
                        {
                            End = MainSegm.EndPoint;
                        }
                    }
                    // Overlaps no longer than EqualPoint plus a small margin, such as segments
                    // touching end to end, give null.
                    if (Start.GetDistanceTo(End) > t.EqualPoint +0.00001)
                    {
                        retSegm = new LineSegment2d(Start, End);
                    }
                }
            }

            return retSegm;
        }
    }
}
