/*
 * Extension methods that prepare a drawing database for drawing one object type: they create or
 * reuse a text style, a table style, layers, linetypes and a block definition, and set the current
 * layer, colour, linetype, lineweight and hatch settings. SetEnvironment is the main path: it
 * reads one data row, copies or loads the named resources, and then sets the drawing defaults that
 * suit that row's geometry type. GetSystemVariables and SetSystemVariables take a snapshot of the
 * same settings and put it back later. The rest are helpers for choosing the current space,
 * storing a projection definition, zooming, finding the view centre and converting point
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using System.IO;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Runtime;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Finds the text style by name or creates it, makes it the current text style on every
        /// call, and returns its id. TextSize 0 leaves the height unfixed, so each text object sets
        /// its own height. XScale 0.8 draws glyphs at 80% width. The font file is attached only if
        /// times.ttf exists in the system Fonts folder; otherwise the style is created without a
        /// file name.
        /// </summary>
        public static ObjectId CreateTextStyle_TimesNewRoman(this Database acCurDb, Transaction acTrans)
        {
            TextStyleTable acTxtStyleTbl;
            acTxtStyleTbl = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

            ObjectId id;
            if (!acTxtStyleTbl.Has("Times New Roman"))
            {
                TextStyleTableRecord acTxtStyleTblRec = new TextStyleTableRecord();
                acTxtStyleTblRec.Name = "Times New Roman";
                acTxtStyleTblRec.TextSize = 0;
                acTxtStyleTblRec.XScale = 0.8;
                string FileName = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + @"\times.ttf";
                if (File.Exists(FileName))
                {
                    acTxtStyleTblRec.FileName = FileName;
                }

                // The table is opened for read and upgraded only when a record has to be added, so
                // an existing style needs no write access.
                acTxtStyleTbl.UpgradeOpen();
                acTxtStyleTbl.Add(acTxtStyleTblRec);
                acTrans.AddNewlyCreatedDBObject(acTxtStyleTblRec, true);
            }
            // Runs for both the new and the existing style, so the current text style is always
            // reset to this one.
            id = acTxtStyleTbl["Times New Roman"];
            acCurDb.Textstyle = id;
            return id;
        }
        /// <summary>
        /// Returns the id of the "ITO_ataskaita" table style, creating it if the dictionary lacks
        /// it. An existing style is returned as is; its margins and heights are not updated. The
        /// text style call also makes that style current as a side effect.
        /// </summary>
        public static ObjectId ITO_SetTableStyle(this Database db, Transaction acTrans)
        {
            ObjectId id = ObjectId.Null;
            DBDictionary acTblStyleDic = acTrans.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite) as DBDictionary;
            string tblstyle = "ITO_ataskaita";
            double textHeight = 2.0;
            double margin = 0.6;
            ObjectId txtStyleId = CreateTextStyle_TimesNewRoman(db, acTrans);

            if (!acTblStyleDic.Contains(tblstyle))
            {
                TableStyle tblStyle = new TableStyle();
                // Data, header and title cells get the same settings: 0.6 margins on all four
                // sides, string data, centred text, the shared text style and a 2.0 text height.
                // Each margin call names the cell style, and each other call names the matching
                // row type.
                tblStyle.SetMargin(CellMargins.Bottom, margin, "_DATA");
                tblStyle.SetMargin(CellMargins.Left, margin, "_DATA");
                tblStyle.SetMargin(CellMargins.Right, margin, "_DATA");
                tblStyle.SetMargin(CellMargins.Top, margin, "_DATA");
                tblStyle.SetDataType(DataType.String, UnitType.Distance, RowType.DataRow);
                tblStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                tblStyle.SetTextStyle(txtStyleId, (int)RowType.DataRow);
                tblStyle.SetTextHeight(textHeight, (int)RowType.DataRow);
                
                tblStyle.SetMargin(CellMargins.Bottom, margin, "_HEADER");
                tblStyle.SetMargin(CellMargins.Left, margin, "_HEADER");
                tblStyle.SetMargin(CellMargins.Right, margin, "_HEADER");
                tblStyle.SetMargin(CellMargins.Top, margin, "_HEADER");
                tblStyle.SetDataType(DataType.String, UnitType.Distance, RowType.HeaderRow);
                tblStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
                tblStyle.SetTextStyle(txtStyleId, (int)RowType.HeaderRow);
                tblStyle.SetTextHeight(textHeight, (int)RowType.HeaderRow);

                tblStyle.SetMargin(CellMargins.Bottom, margin, "_TITLE");
                tblStyle.SetMargin(CellMargins.Left, margin, "_TITLE");
                tblStyle.SetMargin(CellMargins.Right, margin, "_TITLE");
                tblStyle.SetMargin(CellMargins.Top, margin, "_TITLE");
                tblStyle.SetDataType(DataType.String, UnitType.Distance, RowType.TitleRow);
                tblStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.TitleRow);
                tblStyle.SetTextStyle(txtStyleId, (int)RowType.TitleRow);
                tblStyle.SetTextHeight(textHeight, (int)RowType.TitleRow);

                // SetAt adds the style under its name and returns its id, which is the value this
                // method returns.
                id = acTblStyleDic.SetAt(tblstyle, tblStyle);
                acTrans.AddNewlyCreatedDBObject(tblStyle, true);
            }
            else
            {
                id = acTblStyleDic.GetAt(tblstyle);
            }
            acTblStyleDic.Dispose();
            return id;
        }
        /// <summary>
        /// Takes a snapshot of the current entity defaults and hatch settings, so a command can
        /// change them through SetEnvironment and restore them afterwards with SetSystemVariables.
        /// </summary>
        public static CADSystemVariables GetSystemVariables(this Database db)
        {
            CADSystemVariables newSysVar;
            newSysVar = new CADSystemVariables();
            newSysVar.CLayer = db.Clayer;
            newSysVar.Celtype = db.Celtype;
            newSysVar.Celtscale = db.Celtscale;
            newSysVar.Celweight = db.Celweight;
            newSysVar.Cecolor = db.Cecolor;
            newSysVar.Cetransparency = db.Cetransparency;
            newSysVar.Thickness = db.Thickness;
            newSysVar.Hpname = (string)Application.GetSystemVariable("HPNAME");
            newSysVar.Hpang = (double)Application.GetSystemVariable("HPANG");
            newSysVar.Hpassoc = (short)Application.GetSystemVariable("HPASSOC");
            newSysVar.Hpscale = (double)Application.GetSystemVariable("HPSCALE");
            newSysVar.Hpseparate = (short)Application.GetSystemVariable("HPSEPARATE");
            newSysVar.Hptransparency = (string)Application.GetSystemVariable("HPTRANSPARENCY");
            newSysVar.Hplayer = (string)Application.GetSystemVariable("HPLAYER");
            // HPCOLOR and HPBACKGROUNDCOLOR are skipped for the two ACADVER values listed.
            // SetSystemVariables uses the same check, so it never writes back fields this method
            // left unset.
            string version = (string)Application.GetSystemVariable("ACADVER");
            if (version != "20.1 BricsCAD" && version != "21.0 BricsCAD")
            {
                newSysVar.Hpcolor = (string)Application.GetSystemVariable("HPCOLOR");
                newSysVar.Hpbackgroundcolor = (string)Application.GetSystemVariable("HPBACKGROUNDCOLOR");
            }
            return newSysVar;
        }
        /// <summary>
        /// Writes back a snapshot from GetSystemVariables. Database properties are set directly,
        /// and hatch settings go through application system variables.
        /// </summary>
        public static void SetSystemVariables(this Database db, CADSystemVariables sv)
        {
            db.Celtscale = sv.Celtscale;
            db.Celweight = sv.Celweight;
            db.Clayer = sv.CLayer;
            db.Celtype = sv.Celtype;
            db.Cecolor = sv.Cecolor;
            db.Cetransparency = sv.Cetransparency;
            db.Thickness = sv.Thickness;
            Application.SetSystemVariable("HPNAME", sv.Hpname);
            Application.SetSystemVariable("HPANG", sv.Hpang);
            Application.SetSystemVariable("HPASSOC", sv.Hpassoc);
            Application.SetSystemVariable("HPSCALE", sv.Hpscale);
            Application.SetSystemVariable("HPSEPARATE", sv.Hpseparate);
            Application.SetSystemVariable("HPTRANSPARENCY", sv.Hptransparency);
            Application.SetSystemVariable("HPLAYER", sv.Hplayer);
            string version = (string)Application.GetSystemVariable("ACADVER");
            if (version != "20.1 BricsCAD" && version != "21.0 BricsCAD")
            {
                Application.SetSystemVariable("HPCOLOR", sv.Hpcolor);
                Application.SetSystemVariable("HPBACKGROUNDCOLOR", sv.Hpbackgroundcolor);
            }
        }
        /// <summary>
        /// Makes layer 0 current first, so the layer that was current can be purged if nothing else
        /// uses it. Purge trims the collection down to the unreferenced layers, and each one left
        /// is then erased within the transaction.
        /// </summary>
        public static void PurgeUnUsedLayers(this Database db, Transaction acTrans)
        {
            var layerTable = acTrans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
            db.Clayer = layerTable["0"];
            ObjectIdCollection layerIds = new ObjectIdCollection();
            foreach (ObjectId layId in layerTable)
            {
                layerIds.Add(layId);
            }
            db.Purge(layerIds);
            foreach (ObjectId layId in layerIds)
            {
                DBObject dBObject = acTrans.GetObject(layId, OpenMode.ForWrite);
                dBObject.Erase();
            }
        }
        /// <summary>
        /// Creates the layer or opens the existing one. Colour, lineweight and description change
        /// on an existing layer only when IfExistsSetProperties is true, but the linetype is
        /// applied either way. A linetype missing from the drawing is loaded from skaitopas2.lin.
        /// Any failure while loading or assigning it is swallowed, so the layer keeps its previous
        /// linetype (new layers keep the default).
        /// </summary>
        public static void SetLayer(this Database db, Transaction acTrans,
            string Name, short ColorIndex, string Linetype, Int32 LineWeight, string Description, bool SetCurrent, bool IfExistsSetProperties = false)
        {
            LayerTable acLyrTbl;
            acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            LinetypeTable lt = acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
            LayerTableRecord acLyrTblRec;

            // Create the layer
            if (acLyrTbl.Has(Name))
            {
                acLyrTblRec = acTrans.GetObject(acLyrTbl[Name], OpenMode.ForWrite) as LayerTableRecord;

                if (IfExistsSetProperties)
                {
                    acLyrTblRec.Description = Description;
                    acLyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                    acLyrTblRec.LineWeight = (ZwSoft.ZwCAD.DatabaseServices.LineWeight)LineWeight;
                }
                try
                {
                    if (!lt.Has(Linetype))
                    {
                        db.LoadLineTypeFile(Linetype, "skaitopas2.lin");
                    }
                    acLyrTblRec.LinetypeObjectId = lt[Linetype];
                }
                catch { }
            }
            else
            {
                acLyrTblRec = new LayerTableRecord();
                acLyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                acLyrTblRec.LineWeight = (ZwSoft.ZwCAD.DatabaseServices.LineWeight)LineWeight;
                acLyrTblRec.Name = Name;
                try
                {
                    if (!lt.Has(Linetype))
                    {
                        db.LoadLineTypeFile(Linetype, "skaitopas2.lin");
                    }
                    acLyrTblRec.LinetypeObjectId = lt[Linetype];
                }
                catch { }
                // The new record is added before the layer is made current, because Clayer needs
                // the ObjectId that it only gets once added.
                acLyrTbl.UpgradeOpen();
                acLyrTbl.Add(acLyrTblRec);
                acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                acLyrTblRec.Description = Description;
            }
            if (SetCurrent)
            {
                db.Clayer = acLyrTblRec.ObjectId;
            }
        }
        /// <summary>
        /// Adds a layer with the given colour and a fixed 0.30 lineweight only if it is missing. An
        /// existing layer is left unchanged, and the current layer is never changed.
        /// </summary>
        public static void SetTopologyLayer(this Database db, Transaction acTrans,
            string Name, short ColorIndex)
        {
            LayerTable acLyrTbl;
            acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            if (!acLyrTbl.Has(Name))
            {
                LayerTableRecord acLyrTblRec = new LayerTableRecord();
                acLyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                acLyrTblRec.LineWeight = LineWeight.LineWeight030;
                acLyrTblRec.Name = Name;
                acLyrTbl.UpgradeOpen();
                acLyrTbl.Add(acLyrTblRec);
                acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
            }
        }
        /// <summary>
        /// Makes sure the linetype is in the drawing, loading it from skaitopas2.lin if needed, and
        /// makes it current when SetCurrent is true. Errors are swallowed, so the current linetype
        /// stays as it was if the load fails.
        /// </summary>
        public static void SetLinetype(this Database db, Transaction acTrans,
            string Linetype, bool SetCurrent)
        {
            LinetypeTable acLnTbl;
            acLnTbl = acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
            try
            {
                if (!acLnTbl.Has(Linetype))
                {
                    db.LoadLineTypeFile(Linetype, "skaitopas2.lin");
                }
                if (SetCurrent)
                {
                    db.Celtype = acLnTbl[Linetype];
                }
            }
            catch { }
        }
        /// <summary>
        /// Prepares the drawing for one object type described by the row. The row's code names the
        /// linetype, the layer, and the block, hatch pattern or multiline style. The template
        /// linetype is copied before SetLayer, so SetLayer usually finds it present instead of
        /// loading it from file.
        /// </summary>
        public static void SetEnvironment(this Database db, Transaction acTrans, SkaiTopasDataSet.TIO_Row TIOrow)
        {
            string Name = TIOrow.Kodas;
            db.SetSnap(1, false);
            db.CopyReplaceLinetypeFromTemplateDatabase(acTrans, Name);
            db.CreateTextStyle_TimesNewRoman(acTrans);
            db.SetLayer(acTrans, TIOrow.Kodas,
                TIOrow.Spalva, TIOrow.Kodas, TIOrow.Storis, TIOrow.Pavadinimas, true);
            // A hatch colour of -1 means the layer colour is used. For example, Spalva 3 with
            // Bruksniuotes_spalva -1 gives a current colour of ACI 3.
            short Spalva = TIOrow.Bruksniuotes_spalva;
            if (TIOrow.Bruksniuotes_spalva == -1)
            {
                Spalva = TIOrow.Spalva;
            }
            db.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, Spalva);
            db.SetLinetype(acTrans, Name, true);
            db.Celtscale = 1;
            // Network codes in the constant list get 0.40 lineweight when the bold option is on.
            // Otherwise the row's Storis value is cast directly to a LineWeight.
            if (MyConstants.NetworksWithDiferentLineWeihgt.Contains(Name) && MyCommands.NetworksLineWeightBold)
            {
                db.Celweight = LineWeight.LineWeight040;
            }
            else
            {
                db.Celweight = (LineWeight)TIOrow.Storis;
            }

            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
            db.Thickness = 0;
            db.Plinewid = 0;
            db.Elevation = 0;

            // Geometry types not listed here get only the common settings above.
            switch (TIOrow.Geometrinis_elementas)
            {
                case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:
                case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:
                    db.CopyReplaceBlockFromTemplateDatabase(acTrans, Name);
                    break;
                case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                    Application.SetSystemVariable("HPNAME", TIOrow.Kodas);
                    Application.SetSystemVariable("HPANG", 0);
                    Application.SetSystemVariable("HPASSOC", 1);
                    // The hatch scale follows the drawing's linetype scale, so patterns scale with
                    // the same factor as dashed lines.
                    Application.SetSystemVariable("HPSCALE", db.Ltscale);
                    Application.SetSystemVariable("HPSEPARATE", 1);
                    Application.SetSystemVariable("HPTRANSPARENCY", ".");
                    string version = (string)Application.GetSystemVariable("ACADVER");
                    if (version != "20.1 BricsCAD" && version != "21.0 BricsCAD")
                    {
                        Application.SetSystemVariable("HPCOLOR", ".");
                    }
                    break;
                case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                    // The multiline justification is set and its scale is tied to the linetype
                    // scale, as the hatch scale is, before the template style for this code is
                    // made current.
                    db.Cmljust = 1;
                    db.Cmlscale = db.Ltscale;
                    db.CopyReplaceSetCurrentMultiLineStyleFromTemplateDatabase(acTrans, Name);
                    break;
            }
        }
        /// <summary>
        /// Returns the current space opened in the requested mode. The special case is a layout
        /// where the user is working inside a floating viewport, not the paper space viewport.
        /// There, model space is returned instead and opened for write whatever mode was asked for.
        /// The Editor comes from the active document, so one must be open.
        /// </summary>
        public static BlockTableRecord GetCurrentSpace(this Database db, Transaction acTrans, OpenMode mode)
        {
            BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            BlockTableRecord acBlkTblRec = acTrans.GetObject(db.CurrentSpaceId, mode) as BlockTableRecord;
            if (!db.TileMode && db.PaperSpaceVportId != ObjectId.Null && ed.CurrentViewportObjectId != db.PaperSpaceVportId)
            {
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            }
            return acBlkTblRec;
        }
        public static void SetCoordinateSystemLKS94(this Database db, Transaction acTrans)
        {
            Xrecord acXRecord;
            // GetAt throws when the key is missing, and the catch then creates and registers an
            // empty Xrecord under "ESRI_PRJ". An existing record is reused, and its data is
            // replaced on every call.
            DBDictionary acLyrTbl = acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false) as DBDictionary;
            try
            {
                acXRecord = acTrans.GetObject(acLyrTbl.GetAt("ESRI_PRJ"), OpenMode.ForWrite, false) as Xrecord;
            }
            catch
            {
                acXRecord = new Xrecord();
                acLyrTbl.SetAt("ESRI_PRJ", acXRecord);
                acTrans.AddNewlyCreatedDBObject(acXRecord, true);
                acXRecord = acTrans.GetObject(acLyrTbl.GetAt("ESRI_PRJ"), OpenMode.ForWrite, false) as Xrecord;
            }
            // The whole projection definition is stored as a single text value, in the WKT form
            // that the key name refers to.
            acXRecord.Data = new ResultBuffer(
                    new TypedValue((int)DxfCode.Text,
                    "PROJCS[\"LKS_1994_Lithuania_TM\",GEOGCS[\"GCS_LKS_1994\",DATUM[\"D_Lithuania_1994\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",24.0],PARAMETER[\"Scale_Factor\",0.9998],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]")
                    );
        }
        /// <summary>
        /// Returns the id of the named block, creating it if missing. A new definition holds one
        /// circle of radius 0.5 at the origin. An existing block is returned without checking what
        /// it contains.
        /// </summary>
        public static ObjectId CreateCardBlockDef(this Database db, Transaction acTrans, string BlockName)
        {
            ObjectId Result = ObjectId.Null;
            // Open the Block table for read
            var acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

            // Check the block name, to see whether it's
            // already in use
            if (acBlkTbl.Has(BlockName) == false)
            {
                // Create our new block table record...
                BlockTableRecord acBlkTblRec = new BlockTableRecord();

                // ... and set its properties
                acBlkTblRec.Name = BlockName;

                // Add the new block to the block table
                acBlkTbl.UpgradeOpen();
                Result = acBlkTbl.Add(acBlkTblRec);
                acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

                var circ = new Circle();
                circ.Radius = 0.5;
                circ.Normal = new Vector3d(0, 0, 1);
                circ.Center = new Point3d(0, 0, 0);

                // Add an entity to the block
                acBlkTblRec.AppendEntity(circ);
                // Layer 0, colour index 0 (ByBlock) and ByBlock linetype let each insert take its
                // colour and linetype from the block reference. The lineweight is fixed at 0.40.
                circ.Layer = "0";
                circ.ColorIndex = 0;
                circ.Linetype = "ByBlock";
                circ.LinetypeScale = 1;
                circ.LineWeight = LineWeight.LineWeight040;

                // Add the new entity to the transaction
                acTrans.AddNewlyCreatedDBObject(circ, true);
            }
            else
            {
                Result = acBlkTbl[BlockName];
            }
            return Result;
        }
        public static void Zoom(this Editor ed, Extents3d ext)
        {
            if (ed == null)
                throw new ArgumentNullException("ed");

            using (var view = ed.GetCurrentView())
            {
                // Builds the map from world coordinates to display coordinates. The rightmost
                // matrix is applied first: the twist is turned around the target, the target is
                // moved to the origin, and the point is projected onto the view plane.
                var wcsToDcs = Matrix3d.WorldToPlane(view.ViewDirection);
                var displacement = Matrix3d.Displacement(Point3d.Origin - view.Target);
                var rotation = Matrix3d.Rotation(view.ViewTwist, view.ViewDirection, view.Target);

                var transformation = wcsToDcs * displacement * rotation;

                ext.TransformBy(transformation);

                // Width, height and centre are taken from the extents in display coordinates. For
                // example, in plan view with the target at the origin and no twist, extents from
                // (0,0) to (100,50) give width 100, height 50 and centre (50,25).
                view.Width = ext.MaxPoint.X - ext.MinPoint.X;
                view.Height = ext.MaxPoint.Y - ext.MinPoint.Y;
                view.CenterPoint = new Point2d(
                    (ext.MaxPoint.X + ext.MinPoint.X) / 2.0,
                    (ext.MaxPoint.Y + ext.MinPoint.Y) / 2.0);

                ed.SetCurrentView(view);
            }
        }
        public static Point3d ScreenCenterPointWCS(this ViewTableRecord acView)
        {
            Point3d cen = Point3d.Origin;
            Matrix3d mtx;
            // This is the inverse of the chain in Zoom: the plane is mapped to world, the origin
            // is moved to the target, and the twist is applied back, so a display-coordinate
            // centre becomes a WCS point on the view plane.
            mtx = Matrix3d.Rotation(-acView.ViewTwist, acView.ViewDirection, acView.Target);
            mtx = mtx * Matrix3d.Displacement(acView.Target - Point3d.Origin);
            mtx = mtx * Matrix3d.PlaneToWorld(acView.ViewDirection);
            // CenterPoint is a 2D display point, and z 0 puts it on the view plane. For example,
            // in plan view with the target at the origin and no twist, centre (50,25) maps to
            // (50,25,0) in world coordinates.
            cen = new Point3d(acView.CenterPoint.X, acView.CenterPoint.Y, 0);
            cen = cen.TransformBy(mtx);
            return cen;
        }
        /// <summary>
        /// Copies the points into a new list in enumeration order; an empty collection gives an
        /// empty list.
        /// </summary>
        public static List<Point3d> ToList(this Point3dCollection p3dColl)
        {
            List<Point3d> List =new List<Point3d>();
            foreach (Point3d item in p3dColl)
            {
                List.Add(item);
            }
            return List;
        }
    }
}
