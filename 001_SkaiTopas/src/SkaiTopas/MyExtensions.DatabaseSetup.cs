/*
 * Extension methods that prepare a drawing database for drawing one object type: they create or
 * reuse a text style, a table style, layers, linetypes and a circle block, set the current entity
 * and hatch settings, and write a projection record. SetEnvironment is the main path. It takes a
 * TIO_Row and copies the linetype from the template. It creates the text style and the layer, sets
 * the current colour, linetype and lineweight, and then does extra setup that depends on the
 * geometry kind. GetSystemVariables and SetSystemVariables read and write the same fields, so
 * settings can be saved and put back. Most methods need the caller's open transaction: they
 * register new objects with it and rely on the caller to commit. The view helpers convert between
 * world and display coordinates, and the last two methods copy points between collection types.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using static SkaiTopas.SkaiTopasDataSet;

namespace SkaiTopas
{
  public static partial class MyExtensions
  {
    /// <summary>
    /// Nustato inžinerinį tekstą
    /// </summary>
    /// <param name="acTrans"></param>
    /// <returns>Teksto stiliaus ID</returns>
    public static ObjectId CreateTextStyle_TimesNewRoman(this Database acCurDb, Transaction acTrans)
    {
      TextStyleTable acTxtStlTbl;

      // The table is opened for read and upgraded only when a record has to be added.
      acTxtStlTbl = (TextStyleTable)acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead);
      ObjectId acTxtStlId;
      // If the style already exists, it is reused as it is, and its size, width and font are not
      // reset.
      if (!acTxtStlTbl.Has("Times New Roman"))
      {
        TextStyleTableRecord acTxtStlTblRec = new TextStyleTableRecord();
        acTxtStlTblRec.Name = "Times New Roman";
        // A height of 0 leaves the text height free for each text instead of fixing it in the
        // style.
        acTxtStlTblRec.TextSize = 0;
        // Characters are drawn at 80% of their normal width.
        acTxtStlTblRec.XScale = 0.8;
        // If times.ttf is not in the system Fonts folder, FileName stays unset and the style is
        // still created.
        string timesNewRomanPath = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + "\\times.ttf";
        if (File.Exists(timesNewRomanPath))
        {
          acTxtStlTblRec.FileName = timesNewRomanPath;
        }
        acTxtStlTbl.UpgradeOpen();
        acTxtStlTbl.Add(acTxtStlTblRec);
        // A new object must be registered with the transaction, or it is not committed with it.
        acTrans.AddNewlyCreatedDBObject(acTxtStlTblRec, true);
      }

      // Whether the style is new or existing, it becomes the drawing's current text style, so
      // every call has this side effect.
      acTxtStlId = acTxtStlTbl["Times New Roman"];
      acCurDb.Textstyle = acTxtStlId;

      return acTxtStlId;
    }
    /// <summary>
    /// Nustato Skai@Topas lentelės stilių
    /// </summary>
    public static ObjectId ITO_SetTableStyle(this Database db, Transaction acTrans)
    {
      ObjectId stid = ObjectId.Null;
      // The dictionary is opened for write even when the style already exists.
      DBDictionary dict = (DBDictionary)acTrans.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite);

      string sn = "ITO_ataskaita";
      double textheight = 2;
      double cellmargin = 0.6;
      // This runs before the Contains check, so it makes Times New Roman current even when the
      // table style is only looked up.
      ObjectId TextFontStyleID = CreateTextStyle_TimesNewRoman(db, acTrans);

      if (!dict.Contains(sn))
      {
        TableStyle st = new();

        //dropdown displayed per swatches for [data, header, title] with [Title, Header, and Data]
        st.SetMargin(CellMargins.Bottom, cellmargin, "_DATA");
        st.SetMargin(CellMargins.Left, cellmargin, "_DATA");
        st.SetMargin(CellMargins.Right, cellmargin, "_DATA");
        st.SetMargin(CellMargins.Top, cellmargin, "_DATA");
        st.SetDataType(DataType.String, UnitType.Distance, RowType.DataRow);
        st.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
        st.SetTextStyle(TextFontStyleID, (int)RowType.DataRow);
        st.SetTextHeight(textheight, (int)RowType.DataRow);

        st.SetMargin(CellMargins.Bottom, cellmargin, "_HEADER");
        st.SetMargin(CellMargins.Left, cellmargin, "_HEADER");
        st.SetMargin(CellMargins.Right, cellmargin, "_HEADER");
        st.SetMargin(CellMargins.Top, cellmargin, "_HEADER");
        st.SetDataType(DataType.String, UnitType.Distance, RowType.HeaderRow);
        st.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
        st.SetTextStyle(TextFontStyleID, (int)RowType.HeaderRow);
        st.SetTextHeight(textheight, (int)RowType.HeaderRow);

        st.SetMargin(CellMargins.Bottom, cellmargin, "_TITLE");
        st.SetMargin(CellMargins.Left, cellmargin, "_TITLE");
        st.SetMargin(CellMargins.Right, cellmargin, "_TITLE");
        st.SetMargin(CellMargins.Top, cellmargin, "_TITLE");
        st.SetDataType(DataType.String, UnitType.Distance, RowType.TitleRow);
        st.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.TitleRow);
        st.SetTextStyle(TextFontStyleID, (int)RowType.TitleRow);
        st.SetTextHeight(textheight, (int)RowType.TitleRow);

        // SetAt stores the style under the name and returns its id, which is then registered with
        // the transaction.
        stid = dict.SetAt(sn, st);
        acTrans.AddNewlyCreatedDBObject(st, true);
      }
      else
      {
        // An existing ITO_ataskaita style is returned unchanged, so the margin, height and
        // alignment values above reach only drawings that do not have it yet.
        stid = dict.GetAt(sn);
      }
      dict.Dispose();

      return stid;
    }
    /// <summary>
    /// Entity defaults come from Database properties. Hatch settings are application system
    /// variables, so they come from the application and not from db.
    /// </summary>
    public static CADSystemVariables GetSystemVariables(this Database db)
    {
      CADSystemVariables csv = new();
      csv.CLayer = db.Clayer;
      csv.Celtype = db.Celtype;
      csv.Celtscale = db.Celtscale;
      csv.Celweight = db.Celweight;
      csv.Cecolor = db.Cecolor;
      csv.Cetransparency = db.Cetransparency;
      csv.Thickness = db.Thickness;

      // Each cast must match the variable's type, so HPASSOC and HPSEPARATE are read as short and
      // HPANG and HPSCALE as double.
      csv.Hpname = (string)Application.GetSystemVariable("HPNAME");
      csv.Hpang = (double)Application.GetSystemVariable("HPANG");
      csv.Hpassoc = (short)Application.GetSystemVariable("HPASSOC");
      csv.Hpscale = (double)Application.GetSystemVariable("HPSCALE");
      csv.Hpseparate = (short)Application.GetSystemVariable("HPSEPARATE");
      csv.Hptransparency = (string)Application.GetSystemVariable("HPTRANSPARENCY");
      csv.Hplayer = (string)Application.GetSystemVariable("HPLAYER");
      string acVer = (string)Application.GetSystemVariable("ACADVER");
      // When ACADVER is one of the two listed version strings, HPCOLOR and HPBACKGROUNDCOLOR are
      // not read, and those fields keep their defaults.
      if (acVer != "20.1 BricsCAD" && acVer != "21.0 BricsCAD")
      {
        csv.Hpcolor = (string)Application.GetSystemVariable("HPCOLOR");
        csv.Hpbackgroundcolor = (string)Application.GetSystemVariable("HPBACKGROUNDCOLOR");
      }
      return csv;
    }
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
      // The same version check applies here, so on those versions the two hatch colour fields are
      // never written back.
      string acVer = (string)Application.GetSystemVariable("ACADVER");
      if (acVer != "20.1 BricsCAD" && acVer != "21.0 BricsCAD")
      {
        Application.SetSystemVariable("HPCOLOR", sv.Hpcolor);
        Application.SetSystemVariable("HPBACKGROUNDCOLOR", sv.Hpbackgroundcolor);
      }
    }
    /// <summary>
    /// Išvalo nenaudojamus sluoksnius.
    /// </summary>
    public static void PurgeUnUsedLayers(this Database db, Transaction acTrans)
    {
      // Layer 0 is made current first, because the current layer cannot be erased.
      LayerTable acLyrTbl = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForWrite);
      db.Clayer = acLyrTbl["0"];

      ObjectIdCollection emptyLayClctn = new ObjectIdCollection();
      // Every layer id is collected. Purge then removes from the collection the ids still
      // referenced, so only the unused layers remain for the loop below.
      foreach (ObjectId acObjId in acLyrTbl)
      {
        emptyLayClctn.Add(acObjId);
      }
      db.Purge(emptyLayClctn);
      // Erasing takes effect only when the caller commits the transaction.
      foreach (ObjectId acObjId in emptyLayClctn)
      {
        DBObject acObj = acTrans.GetObject(acObjId, OpenMode.ForWrite);
        acObj.Erase();
      }
    }
    /// <summary>
    /// Sukuria sluoksnį, jeigu nerastas.
    /// Naudoja Database LYR failą
    /// </summary>
    /// <param name="Linetype">Loadinimo metu, jei tokio linetipo dar nėra, to pat db ieško reikiamo linetipe žodyne skaitopas2.lin</param>
    /// <param name="Name">Sluoksnio vardas</param>
    public static void SetLayer(this Database db, Transaction acTrans,
                                                    string Name,
                                                    short ColorIndex,
                                                    string Linetype,
                                                    int LineWeight,
                                                    string Description,
                                                    bool SetCurrent,
                                                    bool IfExistsSetProperties = false)
    {
      LayerTable acLyrTbl = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForRead);
      LinetypeTable acLinTbl = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);

      LayerTableRecord acLyrTblRec;
      // An existing layer is always opened for write, and its linetype is reassigned even when
      // IfExistsSetProperties is false.
      if (acLyrTbl.Has(Name))
      {
        acLyrTblRec = (LayerTableRecord)acTrans.GetObject(acLyrTbl[Name], OpenMode.ForWrite);
        if (IfExistsSetProperties)
        {
          acLyrTblRec.Description = Description;
          acLyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
          // The int must be a LineWeight enum value in hundredths of a millimetre; for example, 30
          // becomes LineWeight030.
          acLyrTblRec.LineWeight = (LineWeight)LineWeight;
        }
        // Any failure while looking up or loading the linetype is swallowed, and the layer keeps
        // the linetype it already had.
        try
        {
          if (!acLinTbl.Has(Linetype))
          {
            // The linetype is loaded from skaitopas2.lin only when it is not already in the
            // drawing's linetype table.
            db.LoadLineTypeFile(Linetype, "skaitopas2.lin");
          }
          acLyrTblRec.LinetypeObjectId = acLinTbl[Linetype];
        }
        catch
        {
        }
      }
      else
      {
        // Colour, weight, name and linetype are set before the record is added. The description is
        // set after it is registered.
        acLyrTblRec = new LayerTableRecord();
        acLyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
        acLyrTblRec.LineWeight = (LineWeight)LineWeight;
        acLyrTblRec.Name = Name;
        try
        {
          if (!acLinTbl.Has(Linetype))
          {
            db.LoadLineTypeFile(Linetype, "skaitopas2.lin");
          }
          acLyrTblRec.LinetypeObjectId = acLinTbl[Linetype];
        }
        catch
        {
        }

        acLyrTbl.UpgradeOpen();
        acLyrTbl.Add(acLyrTblRec);
        acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
        acLyrTblRec.Description = Description;
      }
      // This applies to both branches, so an existing layer can also be made current.
      if (SetCurrent)
      {
        db.Clayer = acLyrTblRec.ObjectId;
      }
    }
    /// <summary>
    /// Sukuria topologinį sluoksnį, jeigu nerastas.
    /// Naudoja Database LYR failą
    /// </summary>
    /// <param name="Name">Sluoksnio vardas</param>
    public static void SetTopologyLayer(this Database db, Transaction acTrans, string Name, short ColorIndex)
    {
      LayerTable acLyrTbl = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForRead);
      // An existing layer is never changed. A new layer gets only a name, a colour and a fixed
      // 0.30 mm weight, with no linetype or description.
      if (!acLyrTbl.Has(Name))
      {
        LayerTableRecord acLyrTblRec = new();
        acLyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
        acLyrTblRec.LineWeight = LineWeight.LineWeight030;//tam, kad poteplis nepanasus į normalius
        acLyrTblRec.Name = Name;

        acLyrTbl.UpgradeOpen();
        acLyrTbl.Add(acLyrTblRec);
        acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
      }
    }
    /// <summary>
    /// Nustato linetype, taip pat užkrauna iš skaitopas2.lin kataloogo
    /// </summary>
    /// <param name="Linetype">Name of linetype</param>
    /// <param name="SetCurrent">true: nustato dabartiniu Linetype</param>
    public static void SetLinetype(this Database db, Transaction acTrans, string Linetype, bool SetCurrent)
    {
      // Errors from the lookup or the load are swallowed; in that case Celtype stays as it was.
      LinetypeTable acLinTbl = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);
      try
      {
        if (!acLinTbl.Has(Linetype))
        {
          db.LoadLineTypeFile(Linetype, "skaitopas2.lin");
        }
        if (SetCurrent) db.Celtype = acLinTbl[Linetype];
      }
      catch
      { }
    }
    /// <summary>
    /// Nustato visas linetype menines naudojant tuos pačius pavadinimus kaip Layerių
    /// </summary>
    /// <param name="TIOrow"></param>
    public static void SetEnvironment(this Database db, Transaction acTrans, TIO_Row TIOrow)
    {
      // Kodas is used as the name of the layer, linetype, block, hatch pattern and multiline
      // style.
      string Linetype = TIOrow.Kodas;

      db.SetSnap(1, false);//atstatom standartiniuose brėžiniuose

      // This runs before SetLayer. When the copy puts the linetype into the table, SetLayer's Has
      // check finds it and does not load from skaitopas2.lin.
      db.CopyReplaceLinetypeFromTemplateDatabase(acTrans, Linetype);

      db.CreateTextStyle_TimesNewRoman(acTrans);

      // IfExistsSetProperties is false, so an existing layer keeps its colour, weight and
      // description and is only made current.
      db.SetLayer(acTrans, TIOrow.Kodas, TIOrow.Spalva, TIOrow.Kodas, TIOrow.Storis, TIOrow.Pavadinimas, true, false);

      // nustatant Bruksnuote_spalva, visos vidinės bruksniuotės, polilinijos, tekstai ir daugialinijos bus tos pačios spalvos
      short ColorIndex = TIOrow.Bruksniuotes_spalva;
      // -1 means the layer colour is used. For example, Bruksniuotes_spalva -1 and Spalva 3 make
      // the current colour ACI 3. In every case the colour is set explicitly, not as ByLayer.
      if (TIOrow.Bruksniuotes_spalva == -1) ColorIndex = TIOrow.Spalva;
      db.Cecolor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);

      // SetLayer does not change the current linetype, so it is set here.
      db.SetLinetype(acTrans, Linetype, true);

      db.Celtscale = 1;
      // Codes in the listed networks get 0.40 mm when the bold flag is on. Otherwise Storis is
      // cast directly; for example, 25 gives LineWeight025.
      if (MyConstants.NetworksWithDiferentLineWeihgt.Contains(Linetype) && MyCommands.NetworksLineWeightBold) db.Celweight = LineWeight.LineWeight040;
      else db.Celweight = (LineWeight)TIOrow.Storis;

      // Transparency, thickness, polyline width and elevation are reset so that values from
      // earlier work do not carry into the new objects.
      db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
      db.Thickness = 0;

      db.Plinewid = 0;
      db.Elevation = 0; //double

      // Point kinds copy the block named by the code, and areas set the hatch defaults. Multilines
      // set justification, scale and style. All other kinds need no extra setup.
      switch (TIOrow.Geometrinis_elementas)
      {
        case GeometrinisElementas.Taskas:
        case GeometrinisElementas.TaskasPolilinijaTekstas:
        case GeometrinisElementas.TaskasPolilinijaTekstasLentele:
          db.CopyReplaceBlockFromTemplateDatabase(acTrans, Linetype);
          break;
        case GeometrinisElementas.Plotas:
          // The hatch pattern has the code's name, and its scale follows LTSCALE. "." for
          // transparency and colour means the current values, which were set above.
          Application.SetSystemVariable("HPNAME", TIOrow.Kodas);
          Application.SetSystemVariable("HPANG", 0);
          Application.SetSystemVariable("HPASSOC", 1);
          Application.SetSystemVariable("HPSCALE", db.Ltscale);
          Application.SetSystemVariable("HPSEPARATE", 1);
          Application.SetSystemVariable("HPTRANSPARENCY", ".");
          string acVer = (string)Application.GetSystemVariable("ACADVER");
          if (acVer != "20.1 BricsCAD" && acVer != "21.0 BricsCAD")
          {
            Application.SetSystemVariable("HPCOLOR", ".");
          }
          break;
        case GeometrinisElementas.PolilinijaMultilinija:
          // Justification 1 centres the multiline on the picked points, and its scale follows
          // LTSCALE like the hatches.
          db.Cmljust = 1;
          db.Cmlscale = db.Ltscale;//ar ne db.Celtscale ar galbūt db.AnnoScale
          db.CopyReplaceSetCurrentMultiLineStyleFromTemplateDatabase(acTrans, Linetype);
          break;
        case GeometrinisElementas.Polilinija:
        case GeometrinisElementas.PolilinijaTekstas:
        case GeometrinisElementas.Tekstas:
        default:
          break;
      }
    }

    /// <summary>
    /// Gauna dabar esamą erdvę
    /// </summary>
    /// <param name="mode">nurodyt dominanti režimą</param>
    public static BlockTableRecord GetCurrentSpace(this Database db, Transaction acTrans, OpenMode mode)
    {
      // This normally returns the current space opened in the given mode. On a layout, when the
      // active viewport is not the paper-space viewport (work inside a floating viewport), it
      // returns model space opened for write, whatever mode was asked.
      BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
      // The viewport check uses the active document's editor, not an editor obtained from db.
      Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

      BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(db.CurrentSpaceId, mode);
      if (!db.TileMode)
      {
        if (db.PaperSpaceVportId != ObjectId.Null &&
             ed.CurrentViewportObjectId != db.PaperSpaceVportId)
        {
          acBlkTblRec = (BlockTableRecord)acTrans.GetObject(
              acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite
          );
        }
      }
      return acBlkTblRec;
    }
    /// <summary>
    /// Nustato koordinačių sistemą
    /// </summary>
    public static void SetCoordinateSystemLKS94(this Database db, Transaction acTrans)
    {
      //Netestuota Bricscade
      Xrecord pXrec;
      DBDictionary db_NamedObjectsDictionary = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);
      try
      {
        // GetAt throws when the ESRI_PRJ key is missing, and the catch then creates the Xrecord
        // and adds it to the named objects dictionary.
        pXrec = (Xrecord)acTrans.GetObject(db_NamedObjectsDictionary.GetAt("ESRI_PRJ"), OpenMode.ForWrite, false);
      }
      catch
      {
        pXrec = new Xrecord();
        db_NamedObjectsDictionary.SetAt("ESRI_PRJ", pXrec);
        acTrans.AddNewlyCreatedDBObject(pXrec, true);
        pXrec = (Xrecord)acTrans.GetObject(db_NamedObjectsDictionary.GetAt("ESRI_PRJ"), OpenMode.ForWrite, false);
        // Netestuota ar ištrina prieš tai buvusį pagal 
        //https://adndevblog.typepad.com/autocad/2017/12/get-current-map-name-with-net-api.html
      }
      // Any earlier data is replaced by one text value that holds the projection definition.
      pXrec.Data = new ResultBuffer(
      new TypedValue((int)DxfCode.Text, "PROJCS[\"LKS_1994_Lithuania_TM\",GEOGCS[\"GCS_LKS_1994\",DATUM[\"D_Lithuania_1994\",SPHEROID["
      + "\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],"
      + "PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",24.0],PARAMETER[\"Scale_Factor\",0.9998],"
      + "PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]"));
    }
    /// <summary>
    /// The new block holds one circle with radius 0.5, centred at the origin. If a block with this
    /// name already exists, its id is returned and its contents are left unchanged.
    /// </summary>
    public static ObjectId CreateCardBlockDef(this Database db, Transaction acTrans, string BlockName)
    {
      ObjectId btrId = ObjectId.Null;
      BlockTable acBlkTbl;
      acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);

      if (!acBlkTbl.Has(BlockName))
      {
        BlockTableRecord acBlkTblRec = new BlockTableRecord();
        acBlkTblRec.Name = BlockName;//prekių ženklai formuojami iš kvadrato arba apskritimo

        acBlkTbl.UpgradeOpen();
        btrId = acBlkTbl.Add(acBlkTblRec);
        acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

        Circle acCirc = new Circle();
        acCirc.Radius = 0.5;
        acCirc.Normal = new Vector3d(0.0, 0.0, 1.0);
        acCirc.Center = new Point3d(0, 0, 0);

        acBlkTblRec.AppendEntity(acCirc);
        // The circle is placed on layer 0 with colour 0 (ByBlock) and linetype ByBlock, so each
        // inserted reference shows the colour and linetype of its insert.
        acCirc.Layer = "0";
        acCirc.ColorIndex = 0;
        acCirc.Linetype = "ByBlock";
        acCirc.LinetypeScale = 1.0;
        acCirc.LineWeight = LineWeight.LineWeight040;
        acTrans.AddNewlyCreatedDBObject(acCirc, true);
      }
      else
      {
        btrId = acBlkTbl[BlockName];
      }
      return btrId;
    }

    // Zoom to fit database extents.
    /// <summary>
    /// Initializes the view.
    /// </summary>
    /// <param name="ed">The ed.</param>
    /// <param name="ext">The Extents3d to zoom to.</param>
    public static void Zoom(this Editor ed, Extents3d ext)
    {
      if (ed == null) { throw new ArgumentNullException("ed"); }

      // The view record from GetCurrentView is disposed after it has been applied.
      using (ViewTableRecord view = ed.GetCurrentView())
      {
        // Extents are moved from world to display coordinates with the view's direction, target
        // and twist, and width, height and centre are taken from there. For example, a plan view
        // with target at the origin, no twist and extents (0,0)–(100,50) gives width 100, height
        // 50 and centre (50,25).
        Matrix3d worldToEye =
            Matrix3d.WorldToPlane(view.ViewDirection) *
            Matrix3d.Displacement(Point3d.Origin - view.Target) *
            Matrix3d.Rotation(view.ViewTwist, view.ViewDirection, view.Target);
        ext.TransformBy(worldToEye);
        view.Width = ext.MaxPoint.X - ext.MinPoint.X;
        view.Height = ext.MaxPoint.Y - ext.MinPoint.Y;
        view.CenterPoint = new Point2d(
            (ext.MaxPoint.X + ext.MinPoint.X) / 2.0,
            (ext.MaxPoint.Y + ext.MinPoint.Y) / 2.0);
        ed.SetCurrentView(view);
      }
    }

    /// <summary>
    /// The view's 2D centre is taken as a point at z = 0 in the view plane and mapped back to world
    /// coordinates.
    /// </summary>
    public static Point3d ScreenCenterPointWCS(this ViewTableRecord acView)
    {
      Point3d ScreenCenterPointWCS = Point3d.Origin;
      Matrix3d m = new Matrix3d();

      // This is the inverse of the transform in Zoom: go from the view plane to world, shift by the
      // target, then undo the twist. A plan view with target at the origin and centre (50,25)
      // gives (50,25,0).
      m = Matrix3d.Rotation(
        -acView.ViewTwist,
        acView.ViewDirection,
        acView.Target
        );
      m = m * Matrix3d.Displacement(acView.Target - Point3d.Origin);
      m = m * Matrix3d.PlaneToWorld(acView.ViewDirection);
      ScreenCenterPointWCS = new Point3d(
        acView.CenterPoint.X,
        acView.CenterPoint.Y,
        0
        ).TransformBy(m);

      return ScreenCenterPointWCS;
    }
    /// <summary>
    /// Points are copied in order into a new list; an empty collection gives an empty list.
    /// </summary>
    public static List<Point3d> ToList(this Point3dCollection p3dColl)
    {
      List<Point3d> list = new();
      foreach (Point3d item in p3dColl)
      {
        list.Add(item);
      }
      return list;
    }
    /// <summary>
    /// Points are copied in order into a new collection, and the source list is left unchanged.
    /// </summary>
    public static Point3dCollection ToPoint3dCollection(this List<Point3d> list)
    {
      Point3dCollection p3dColl = new();
      foreach (Point3d item in list)
      {
        p3dColl.Add(item);
      }
      return p3dColl;
    }
  }
}
