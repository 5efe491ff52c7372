/*
 * Adds AutoCAD commands to the partial class: writing each polyline segment's length as a text
 * label, opening the current view centre in Google Earth, Geoportal or Regia, inserting an ORT10LT
 * raster tile found by map-sheet name near a picked point, opening a point-import dialog, rotating
 * blocks and texts, and copying attribute data between blocks. Each command takes the active
 * document, asks the user through its Editor and then makes its changes inside one transaction
 * that it commits. Four commands share the same coordinate window check (northing
 * 5,900,000–6,260,000, easting 200,000–685,000) and show the same warning when a point falls
 * outside it. The ORT10LT folder is kept in Properties.Settings.Default.ORT10LT_Path, which
 * InsertORT10LT both reads and overwrites.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
// AutoCAD
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.PlottingServices;

using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Internal;
using System.Globalization;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        #region Polilinijos atkarpų ilgių užrašymas
        /// <summary>
        /// Writes one length label per polyline segment, placed at the segment's midpoint and moved
        /// sideways by an offset, using a text height and an offset that the user can change or
        /// accept with Enter.
        /// </summary>
        public void DrawDistAnnotationsAlongPoyline()
        {
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Request user to select a polyline
            PromptEntityOptions entity_options = new PromptEntityOptions("\nParink poliliniją atkarpų ilgių užrašymui: ");
            entity_options.SetRejectMessage("\nKlaida! Parink poliliniją! ");
            // Only Polyline entities pass the selection; the false argument also admits classes
            // derived from Polyline.
            entity_options.AddAllowedClass(typeof(Polyline), false);
            PromptEntityResult entity_result = ed.GetEntity(entity_options);

            // Any status other than OK ends the command before any prompt or transaction, so
            // nothing is drawn.
            if (entity_result.Status == PromptStatus.OK)
            {
                // Defaults in drawing units: an offset of 0.5 and a text height of 1. Pressing
                // Enter keeps them, because UseDefaultValue and AllowNone are set on the prompt
                // below.
                double dist_from_plinia = 0.5;
                double text_height = 1;
                PromptDoubleOptions height_options = new PromptDoubleOptions("\nTeksto aukštis: ");
                height_options.DefaultValue = text_height;
                height_options.UseDefaultValue = true;
                height_options.AllowNone = true;
                PromptDoubleResult height_result = ed.GetDouble(height_options);
                // If the prompt is cancelled, text_height keeps its default and the command still
                // goes on to the offset prompt.
                if (height_result.Status == PromptStatus.OK)
                {
                    text_height = height_result.Value;
                }
                // The same options object is reused for the offset prompt. Only its message and
                // default change, so Enter again returns the default.
                height_options.Message = "\nTeksto poslinkis polilinijos atžvilgiu: ";
                height_options.DefaultValue = dist_from_plinia;
                height_result = ed.GetDouble(height_options);
                if (height_result.Status == PromptStatus.OK)
                {
                    dist_from_plinia = height_result.Value;
                }
                
                // All labels go on this layer, and every text property below is set ByLayer so the
                // layer controls how they look.
                string layer_name = "_Atkarpu_ilgiai";

                // Start the transaction
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The text style and the layer are set up inside the same transaction, before
                    // any text refers to layer_name.
                    MyExtensions.CreateTextStyle_TimesNewRoman(db, tr);
                    MyExtensions.SetLayer(db, tr, layer_name, 7, "continuous", -3, "", false, false);
                    // Labels go into the current space (model or the active layout), not always
                    // into model space.
                    BlockTableRecord currSpace = MyExtensions.GetCurrentSpace(db, tr, OpenMode.ForWrite);

                    ObjectId entId = entity_result.ObjectId;
                    Polyline pl = (Polyline)tr.GetObject(entId, OpenMode.ForRead);
                    // Luprec is the drawing's linear-unit precision, so the labels use the same
                    // number of decimals as the drawing's own units.
                    int db_precision = db.Luprec;

                    // Every vertex index is visited. Any segment type other than Arc or Line
                    // leaves crv null, and that index gets no label.
                    for (int i = 0; i < pl.NumberOfVertices; i++)
                    {
                        Curve3d crv = null;
                        switch (pl.GetSegmentType(i))
                        {
                            case SegmentType.Arc:
                                crv = pl.GetArcSegmentAt(i);
                                break;
                            case SegmentType.Line:
                                crv = pl.GetLineSegmentAt(i);
                                break;
                        }
                        if (crv != null)
                        {
                            bool reverse_direction = false;
                            // The helper returns the text angle and, through its out parameters, a
                            // reversed flag and the angle named normal. Both are used to compute
                            // the offset below.
                            double text_rotation = MyExtensions.GetAnnotationRotation(crv, out reverse_direction, out double normal);
                            Interval range = crv.GetInterval();
                            // The length is measured over the curve's whole parameter interval, so
                            // an arc segment reports its arc length, not its chord.
                            double ilgis = crv.GetLength(range.LowerBound, range.UpperBound, 0);
                            // Evaluating at the middle of the parameter range gives the geometric
                            // midpoint for both line and circular arc segments.
                            Point3d locationpoint = crv.EvaluatePoint((range.LowerBound + range.UpperBound) / 2);
                            double shift_dist = dist_from_plinia;
                            // A reversed label is pushed one text height further away. For
                            // example, offset 0.5 and height 1 give a shift of 1.5 instead of 0.5.
                            if (reverse_direction) { shift_dist += text_height; }

                            // The shift runs at the normal angle plus 90 degrees, at a distance of
                            // shift_dist from the midpoint.
                            Vector3d dirShift = MyExtensions.GetVector3dByAngleAndDistance_z0(locationpoint, 
                                                normal + Math.PI / 2, shift_dist);
                            locationpoint = locationpoint.Add(dirShift);

                            DBText txt = new DBText();
                            txt.Layer = layer_name;
                            txt.LineWeight = LineWeight.ByLayer;
                            // Colour index 256 means ByLayer.
                            txt.ColorIndex = 256;
                            txt.Transparency = new Transparency(TransparencyMethod.ByLayer);
                            txt.LinetypeScale = 1;
                            txt.Thickness = 0;
                            txt.Rotation = text_rotation;
                            txt.Position = locationpoint;
                            // With any justification other than BaseLeft, AutoCAD places the text
                            // by AlignmentPoint, so Position and AlignmentPoint are given the same
                            // point.
                            txt.Justify = AttachmentPoint.BaseCenter;
                            txt.AlignmentPoint = locationpoint;
                            txt.Height = text_height;
                            // The length is formatted with the drawing's precision read above.
                            txt.TextString = MyExtensions.AsString(ilgis, db_precision);
                            // Add text entity to the current space
                            currSpace.AppendEntity(txt);
                            // Each new text must be registered with the transaction, or it would
                            // not be kept when the transaction is committed.
                            tr.AddNewlyCreatedDBObject(txt, true);

                            // Explicitly set Linetype property after adding the text into CurrSpace!
                            txt.Linetype = "ByLayer";
                        }
                    }
                    // Commit the transaction
                    tr.Commit();
                    ed.WriteMessage("\nPolilinijos atkarpų ilgiai užrašyti sėkmingai. ");
                }
            }
        }
        #endregion

        #region Google žemėlapiai ir Regia.lt

        #region BrowseGoogleEarth
        /// <summary>
        /// Opens Google Earth centred on the current view. The view centre is converted by
        /// ConvertLKS94ToWGS84 and written into the URL as latitude and longitude.
        /// </summary>
        public void BrowseGoogleEarth()
        {
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            ViewTableRecord currView = ed.GetCurrentView();

            // The screen centre in WCS is used, so the result does not depend on the current UCS.
            Point3d centerWCS = currView.ScreenCenterPointWCS();
            // Y is taken as the northing and X as the easting. The casts truncate the fractions
            // before the window check.
            int northing_center = (int)(centerWCS.Y);
            int easthing_center = (int)(centerWCS.X);

            // The non-short-circuit & operators work here like && because every operand is a plain
            // comparison. The warning labels the northing X and the easting Y.
            if ((northing_center > 5900000 & northing_center < 6260000) &
                (easthing_center > 200000 & easthing_center < 685000))
            {
                double[] pointLKS = { easthing_center, northing_center };
                // Element 0 of the result is written as the latitude and element 1 as the
                // longitude.
                double[] pointWGS = MyExtensions.ConvertLKS94ToWGS84(pointLKS);
                // InvariantCulture keeps a dot as the decimal separator in the URL whatever the
                // Windows regional settings are. F8 gives eight decimals.
                string lattd = pointWGS[0].ToString("F8", CultureInfo.InvariantCulture);
                string longt = pointWGS[1].ToString("F8", CultureInfo.InvariantCulture);
                string url = "https://earth.google.com/web/@" + lattd + "," + longt + ",150a,700d,30y,0h,0t,0r";
                // The URL is passed to Process.Start, which opens it in the system's default
                // handler.
                Process.Start(url);
            }
            else
            {
                MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine +
                    "X = " + northing_center.ToString() + Environment.NewLine +
                    "Y = " + easthing_center.ToString(), "Klaida!",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion

        #region BrowseGeoportal
        /// <summary>
        /// Opens Geoportal at the current view centre. Unlike Google Earth, the projected integer
        /// coordinates go straight into the URL with no conversion.
        /// </summary>
        public void BrowseGeoportal()
        {
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            ViewTableRecord currView = ed.GetCurrentView();
            
            Point3d centerWCS = currView.ScreenCenterPointWCS();
            int northing_cente = (int)(centerWCS.Y );
            int easting_center = (int)(centerWCS.X);

            if ((northing_cente > 5900000 & northing_cente < 6260000) &
                (easting_center > 200000 & easting_center < 685000))
            {
                // Integer ToString adds no group separators, so the coordinates reach the URL as
                // plain digits.
                string url = "https://www.geoportal.lt/map/#s=3346&x=" + easting_center.ToString() + 
                    "&y=" + northing_cente.ToString() + "&l=12&b=default";
                Process.Start(url);
            }
            else
            {
                MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine +
                    "X = " + northing_cente.ToString() + Environment.NewLine +
                    "Y = " + easting_center.ToString(), "Klaida!", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion

        #region BrowseRegia
        /// <summary>
        /// Opens Regia at the current view centre at a fixed scale parameter, and adds the
        /// drawing's file name as the text parameter.
        /// </summary>
        public void BrowseRegia()
        {
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            ViewTableRecord currView = ed.GetCurrentView();

            Point3d centerWCS = currView.ScreenCenterPointWCS();
            int northing_center = (int)(centerWCS.Y);
            int easting_center = (int)(centerWCS.X);

            if ((northing_center > 5900000 & northing_center < 6260000) &
                (easting_center > 200000 & easting_center < 685000))
            {
                // GetFileName keeps only the name part of doc.Name, so no folder path is put into
                // the URL.
                string nameFile = Path.GetFileName(doc.Name);
                string url = "https://www.regia.lt/map/regia2?x=" + easting_center.ToString() +
                    "&y=" + northing_center.ToString() + "&scale=2000" + 
                    "&text=" + nameFile + 
                    "&sluo_ids=";
                Process.Start(url);
            }
            else
            {
                MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine +
                    "X = " + northing_center.ToString() + Environment.NewLine +
                    "Y = " + easting_center.ToString(), "Klaida!",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion

        #endregion

        #region Erdvinio vaizdo (ORT10LT) importavimas
        /// <summary>
        /// Inserts one ORT10LT raster tile. It takes a picked point, builds possible tile file
        /// names from the point's map-sheet code, searches the drawing's folder, then the saved
        /// folder, then a folder the user chooses, and places the first match in model space as a
        /// 5000 × 5000 unit image at the bottom of the draw order.
        /// </summary>
        public void InsertORT10LT()
        {
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptPointOptions pOptions = new PromptPointOptions("\nRodyk tašką ORT10LT įkelimui: ");
            // Enter ends the command without doing anything. The "Aplankas" keyword lets the user
            // change the saved ORT10LT folder before picking a point.
            pOptions.AllowNone = true;
            pOptions.Keywords.Add("Aplankas");
            string ORT_dir = Properties.Settings.Default.ORT10LT_Path;

            PromptPointResult pResult;
            // Each keyword answer opens the folder dialog and then asks for the point again. Any
            // other status (a point, Enter or cancel) leaves the loop.
            while (true)
            {
                pResult = ed.GetPoint(pOptions);
                if (pResult.Status != PromptStatus.Keyword) break;
                FolderBrowserDialog folderDlg = new FolderBrowserDialog();
                folderDlg.ShowNewFolderButton = false;
                folderDlg.Description = "Nurodyk ORT10LT kelią";
                if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ORT_dir = folderDlg.SelectedPath;
                    // The chosen folder is stored in the settings object, so later searches in
                    // this call and later runs of the command use it.
                    Properties.Settings.Default.ORT10LT_Path = ORT_dir;
                }
            }
            
            // Only a picked point continues. Enter or cancel ends the command silently.
            if (pResult.Status == PromptStatus.OK)
            {
                Point3d pickingPoint = pResult.Value;
                int northing_center = (int)(pickingPoint.Y);
                int easting_center = (int)(pickingPoint.X);

                if ((northing_center > 5900000 & northing_center < 6260000) &
                    (easting_center > 200000 & easting_center < 685000))
                {
                    // The search starts in the drawing's own folder. If doc.Name has no existing
                    // directory, for example for a drawing that has never been saved, the
                    // Documents folder is used instead.
                    string folderName = Path.GetDirectoryName(doc.Name);
                    if (!Directory.Exists(folderName))
                    {
                        folderName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }

                    // Sudarome galimų aerofoto tekstūrų vardų kombinacijas.
                    string nomenklatura1 = MyExtensions.Nomenklatura(pickingPoint, 10, false);
                    // The map-sheet string must be at least five characters long. Characters 0–1
                    // become N1 and characters 3–4 become E1, and the character at index 2 is
                    // skipped. For example, "12x34…" gives "12_34" and "1234" as the two name
                    // forms.
                    string N1 = nomenklatura1.Substring(0, 2);
                    string E1 = nomenklatura1.Substring(3, 2);
                    string namingOption1 = (N1 + "_" + E1);
                    string namingOption2 = (N1 + E1);
                    // Four exact file names are built. They are searched in this order: underscore
                    // .tif, compact .tif, underscore .sid, compact .sid.
                    string filePattern1 = namingOption1 + ".sid";
                    string filePattern2 = namingOption1 + ".tif";
                    string filePattern3 = namingOption2 + ".sid";
                    string filePattern4 = namingOption2 + ".tif";

                    // Surandame ORT10LT failus atitinkančius sukurtas vardų kombinacijas.            
                    string[] aerofoto_files = Directory.GetFiles(folderName, filePattern2);
                    // A pattern with no wildcards matches one exact file name in the top folder
                    // only. The first search that returns anything wins, and the later patterns
                    // are not tried.
                    if (aerofoto_files.Length == 0)
                        aerofoto_files = Directory.GetFiles(folderName, filePattern4);
                    if (aerofoto_files.Length == 0)
                        aerofoto_files = Directory.GetFiles(folderName, filePattern1);
                    if (aerofoto_files.Length == 0)
                        aerofoto_files = Directory.GetFiles(folderName, filePattern3);

                    // naudotojas nurodo, kad tekstūrų turi ieškoti programos parametruose įrašytame kelyje.
                    if (aerofoto_files.Length == 0)
                    {
                        // The saved folder is searched only when the drawing's folder gave nothing
                        // and the saved path exists.
                        if (Directory.Exists(ORT_dir))
                        {
                            aerofoto_files = Directory.GetFiles(ORT_dir, filePattern2);
                            if (aerofoto_files.Length == 0)
                                aerofoto_files = Directory.GetFiles(ORT_dir, filePattern4);
                            if (aerofoto_files.Length == 0)
                                aerofoto_files = Directory.GetFiles(ORT_dir, filePattern1);
                            if (aerofoto_files.Length == 0)
                                aerofoto_files = Directory.GetFiles(ORT_dir, filePattern3);
                        }
                        // As a last resort the user picks a folder, which is also saved.
                        // Cancelling the dialog leaves the array empty, and the "file not found"
                        // message is shown.
                        if (aerofoto_files.Length == 0)
                        {
                            FolderBrowserDialog folderDlg = new FolderBrowserDialog();
                            folderDlg.ShowNewFolderButton = false;
                            folderDlg.Description = "Nurodyk ORT10LT kelią";
                            if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                ORT_dir = folderDlg.SelectedPath;
                                Properties.Settings.Default.ORT10LT_Path = ORT_dir;
                                aerofoto_files = Directory.GetFiles(ORT_dir, filePattern2);
                                if (aerofoto_files.Length == 0)
                                    aerofoto_files = Directory.GetFiles(ORT_dir, filePattern4);
                                if (aerofoto_files.Length == 0)
                                    aerofoto_files = Directory.GetFiles(ORT_dir, filePattern1);
                                if (aerofoto_files.Length == 0)
                                    aerofoto_files = Directory.GetFiles(ORT_dir, filePattern3);
                            }
                        }
                    }

                    if (aerofoto_files.Length != 0)
                    {
                        // Only the first match is used.
                        string imagePath = aerofoto_files[0];
                        // The dictionary key joins the file name and the name of its parent
                        // folder. For example, "12_34.tif" in "…\Tiles" becomes "12_34.tif
                        // (Tiles)", so files with the same name in two folders get separate
                        // definitions.
                        string folder = Path.GetDirectoryName(imagePath).Split(Path.DirectorySeparatorChar).Last();
                        namingOption1 = Path.GetFileName(imagePath) + " (" + folder + ")";
                        
                        // This flag records whether the definition was created in this call. Only
                        // such a definition is disposed later.
                        bool newImageDef = false;
                        using (Transaction tr1 = db.TransactionManager.StartTransaction())
                        {
                            string layerName = MyConstants.ORT10LTSluoksnis;
                            // The raster layer is set up in the same transaction, before the image
                            // is assigned to it.
                            MyExtensions.SetLayer(db, tr1, layerName, 7, "continuous", -3, "", false, false);
                            try
                            {
                                // Retrieve the image dictionary ID, create the dictionary if it doesn't exist
                                ObjectId imageDictId = RasterImageDef.GetImageDictionary(db);
                                // The named image dictionary is created the first time a drawing
                                // gets an image through this command.
                                if (imageDictId.IsNull)
                                {
                                    imageDictId = RasterImageDef.CreateImageDictionary(db);
                                }
                                DBDictionary imageDict = (DBDictionary)tr1.GetObject(imageDictId, OpenMode.ForRead);

                                // Do we have our image in the dictionary already?
                                ObjectId rasterDefId;
                                RasterImageDef rasterImageDef;
                                // If a definition with the same key already exists, it is reused,
                                // and it is reloaded if it is unloaded. Inserting the same tile
                                // again therefore adds only a new image entity.
                                if (imageDict.Contains(namingOption1))
                                {
                                    rasterDefId = imageDict.GetAt(namingOption1);
                                    rasterImageDef = (RasterImageDef)tr1.GetObject(rasterDefId, OpenMode.ForWrite);
                                    if (!rasterImageDef.IsLoaded)
                                    {
                                        rasterImageDef.Load();
                                    }
                                }
                                else
                                {
                                    // At this point create a RasterImageDef object and use it as usual
                                    // Create a RasterImageDef object
                                    rasterImageDef = new RasterImageDef();

                                    // Set the source for the image file
                                    rasterImageDef.SourceFileName = imagePath;

                                    // Load the image into memory
                                    rasterImageDef.Load();

                                    // Set resolution units and size

                                    rasterImageDef.ResolutionUnits = Unit.Meter;
                                    rasterImageDef.ResolutionMMPerPixel = new Vector2d(500, 500);

                                    // Add the RasterImageDef to the dictionary first,
                                    // then associate it to the RasterImage later
                                    imageDict.UpgradeOpen();
                                    rasterDefId = imageDict.SetAt(namingOption1, rasterImageDef);
                                    tr1.AddNewlyCreatedDBObject(rasterImageDef, true);
                                    newImageDef = true;
                                }

                                // Now create the RasterImage object and associate it
                                // with the RasterImageDef object
                                RasterImage rasterImage = new RasterImage();
                                // The image entity points to the definition by its ObjectId. The
                                // two are linked again by AssociateRasterDef once the image is in
                                // the database.
                                rasterImage.ImageDefId = rasterDefId;

                                // The lengths of these axis vectors set the image's full width and
                                // height: 5000 drawing units each, whatever the pixel size of the
                                // file.
                                Vector3d xAxis = new Vector3d(5000, 0.0, 0.0); // X orientation of the image
                                Vector3d yAxis = new Vector3d(0.0, 5000, 0.0); // Y orientation of the image

                                int N1int = MyExtensions.ToMyInteger(N1, out bool success);
                                int E1int = MyExtensions.ToMyInteger(E1, out success);
                                // N1 becomes the X origin and E1 the Y origin, in 5000-unit steps.
                                // For example, N1 "12" and E1 "34" give X = 12·5000+200000 =
                                // 260000 and Y = 34·5000+5900000 = 6070000. Despite the names,
                                // northing10 holds X and easting10 holds Y.
                                double northing10 = N1int * 5000 + 200000;
                                double easting10 = E1int * 5000 + 5900000;

                                northing10 = MyExtensions.Fix(northing10);
                                easting10 = MyExtensions.Fix(easting10);
                                CoordinateSystem3d coordSystem = 
                                    new CoordinateSystem3d(new Point3d(northing10, easting10, 0), xAxis, yAxis);
                                rasterImage.Orientation = coordSystem;
                                rasterImage.ImageTransparency = false;
                                rasterImage.ShowImage = true;

                                rasterImage.Layer = layerName;
                                rasterImage.ColorIndex = 256;
                                rasterImage.LineWeight = LineWeight.ByLayer;
                                rasterImage.Transparency = new Transparency(TransparencyMethod.ByLayer);

                                // Add raster image to the model space
                                BlockTable currBTR = (BlockTable)tr1.GetObject(db.BlockTableId, OpenMode.ForRead);
                                // The image always goes into model space, even when a layout is
                                // current.
                                BlockTableRecord currSpace = (BlockTableRecord)tr1.GetObject(currBTR[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                                currSpace.AppendEntity(rasterImage);
                                tr1.AddNewlyCreatedDBObject(rasterImage, true);

                                // Explicitly set Linetype property after adding the image into CurrSpace!
                                rasterImage.Linetype = "ByLayer";
                                
                                // Enable raster image reactors
                                RasterImage.EnableReactors(true);
                                
                                // The image is linked to its definition only after the image has
                                // been appended and registered with the transaction.
                                rasterImage.AssociateRasterDef(rasterImageDef);

                                // Release the def if newly created
                                if (newImageDef)
                                {
                                    // A reused definition came from tr1.GetObject and is left to
                                    // the transaction. Only one made with new in this call is
                                    // disposed.
                                    rasterImageDef.Dispose();
                                }

                                // Image soonest to the Bottom
                                DrawOrderTable doTab = 
                                    (DrawOrderTable)tr1.GetObject(currSpace.DrawOrderTableId, OpenMode.ForWrite);
                                // The image is moved to the bottom of model space's draw order, so
                                // existing linework is drawn on top of the photo.
                                ObjectIdCollection ids = new ObjectIdCollection();
                                ids.Add(rasterImage.ObjectId);
                                doTab.MoveToBottom(ids);
                            }
                            catch (System.Exception ex)
                            {
                                // An exception only shows a message. The Commit below still runs,
                                // so any changes made before the failure, such as the layer or a
                                // dictionary entry, are kept.
                                System.Windows.Forms.MessageBox.Show
                                    ("ORT10LT įkėlimo klaida:" + Environment.NewLine + ex.Message, "Klaida!",
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            tr1.Commit();
                        }
                    }
                    else
                    {
                        // Shown when none of the three folder searches found any of the four
                        // names.
                        MessageBox.Show("Tinkamas ORT10LT failas nerastas!", 
                            "Informacija", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    // The picked point was outside the coordinate window, so nothing was searched
                    // or inserted.
                    MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine +
                        "X = " + northing_center.ToString() + Environment.NewLine +
                        "Y = " + easting_center.ToString(), "Klaida!",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
        #endregion

        #region Taškų importavimas
        /// <summary>
        /// All the point-import work happens inside the modal Dlg_PointImport dialog. This method
        /// only opens it.
        /// </summary>
        public void PointImport()
        {
            Dlg_PointImport formPoints = new Dlg_PointImport();
            Acad.ShowModalDialog(formPoints);
        }
        #endregion

        /// <summary>
        /// Rotates selected blocks and single-line texts. By default each one turns by π about its
        /// own insertion point. If the user picks a reference polyline segment instead, each object
        /// is aligned to that segment's angle.
        /// </summary>
        public void Rotate180()
        {
            Document docActive = Acad.DocumentManager.MdiActiveDocument;
            Database CurrentDatabase = docActive.Database;
            Editor ed = docActive.Editor;

            // The filter is an OR of two entity type names, so only block references (INSERT) and
            // single-line texts (TEXT) can be selected. MTEXT is not included.
            TypedValue[] SFvals = new TypedValue[4];
            SFvals.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            SFvals.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 1);
            SFvals.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 2);
            SFvals.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 3);

            SelectionFilter selFilter = new SelectionFilter(SFvals);
            PromptSelectionOptions selOpts = new PromptSelectionOptions();

            selOpts.MessageForAdding = "\nParink blokus arba tekstus, kuriuos pasuksi (įvesk _ALL visiems): ";

            PromptSelectionResult selRes = ed.GetSelection(selOpts, selFilter);

            int objSk = 0;

            bool atkIsParinkta = false;

            if (selRes.Status == PromptStatus.OK)
            {
                // The transaction starts before the angle prompt. Returning on cancel disposes it
                // without a commit, and at that point nothing has been changed yet.
                using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
                {
                    // π radians is the default 180-degree turn. refAngle is used only after a
                    // reference segment has been picked.
                    double radians = Math.PI;
                    double refAngle = 0;
                    //Set the default values for keywords
                    PromptKeywordOptions kwOpts = new PromptKeywordOptions("");
                    kwOpts.Message = "\nPasukimo kampas: ";
                    kwOpts.Keywords.Add("180°");
                    kwOpts.Keywords.Add("pagal Atkarpą");
                    kwOpts.Keywords.Default = "180°";
                    // Arbitrary input is accepted. Only an OK result starting with capital "A"
                    // switches to reference mode; every other OK result, including Enter for the
                    // default, keeps π.
                    kwOpts.AllowArbitraryInput = true;

                    // Prompt user for keyword
                    PromptResult kwRes = docActive.Editor.GetKeywords(kwOpts);
                    // A cancelled prompt changes nothing.
                    if (kwRes.Status == PromptStatus.Cancel) return;

                    if (kwRes.Status == PromptStatus.OK && kwRes.StringResult.StartsWith("A"))
                    {
                        // User selection options
                        PromptEntityOptions pEOpts = new PromptEntityOptions("\nParink polilinijos atkarpą referenciniam kampui: ");
                        pEOpts.SetRejectMessage("\nKlaida! Parink poliliniją! ");
                        pEOpts.AddAllowedClass(typeof(Polyline), false);
                        // Ask user to select the reference polyline
                        PromptEntityResult pEres = ed.GetEntity(pEOpts);
                        // Cancelling the polyline pick aborts the whole command. Any other status
                        // other than OK falls through to the plain π rotation.
                        if (pEres.Status == PromptStatus.Cancel) return;
                        if (pEres.Status == PromptStatus.OK)
                        {
                            Polyline pl = (Polyline)acTrans.GetObject(pEres.ObjectId, OpenMode.ForRead);
                            Point3d refPoint;
                            // The helper reads the reference angle from the polyline at the picked
                            // point. refPoint is not used afterwards.
                            refAngle = pl.GetIdBlockRefRotation(pEres.PickedPoint, out refPoint);
                            atkIsParinkta = true;
                        }                        
                    }

                    SelectionSet acSSet = selRes.Value;
                    foreach (SelectedObject sObj in acSSet)
                    {
                        ObjectId pass = sObj.ObjectId;
                        // Because of the selection filter, anything that is not INSERT here is
                        // TEXT, which makes the DBText cast below valid.
                        if (pass.ObjectClass.DxfName == "INSERT")
                        {
                            BlockReference blk = (BlockReference)acTrans.GetObject(sObj.ObjectId, OpenMode.ForWrite);
                            if (atkIsParinkta)
                            {
                                // In reference mode each block turns by the difference to its
                                // current rotation, so it ends exactly at refAngle. For example,
                                // refAngle 0.5 and Rotation 0.2 give a turn of 0.3.
                                radians = refAngle - blk.Rotation;
                            }
                            // The rotation is about the block's own insertion point and normal, so
                            // each block turns in place.
                            blk.TransformBy(Matrix3d.Rotation(radians, blk.Normal, blk.Position));
                        }
                        else
                        {
                            DBText txt = (DBText)acTrans.GetObject(sObj.ObjectId, OpenMode.ForWrite);
                            Point3d base0 = txt.Position;
                            // BaseLeft text is anchored at Position. Every other justification is
                            // anchored at AlignmentPoint, so the turn is made about the point the
                            // text visibly hangs from.
                            if (txt.Justify != AttachmentPoint.BaseLeft)
                            {
                                base0 = txt.AlignmentPoint;
                            }
                            if (atkIsParinkta)
                            {
                                // In reference mode the text's Rotation is set directly, not
                                // transformed, so its anchor point stays where it is.
                                txt.Rotation = refAngle;
                            }
                            else
                            {
                                txt.TransformBy(Matrix3d.Rotation(radians, txt.Normal, base0));
                            }


                        }
                        // Every selected object is counted, whichever branch handled it.
                        objSk++;
                    }
                    acTrans.Commit();
                }
                ed.WriteMessage("\nPasuktų blokų ir tekstų: " + objSk.ToString() + " vnt. ");
            }
        }

        /// <summary>
        /// Copies attribute data from one source block to other selected blocks. The user can also
        /// copy attribute visibility and erase the source block.
        /// </summary>
        public void CopyBlockAttributes()
        {
            Document docActive = Acad.DocumentManager.MdiActiveDocument;
            Database CurrentDatabase = docActive.Database;
            Editor ed = docActive.Editor;
            // Ask the user to select an entity
            PromptEntityOptions peo = new PromptEntityOptions("\nParink bloką. Ar kopijuosi atributų matomumą? ");

            peo.SetRejectMessage("\nKlaida! Parink bloką! ");
            peo.AddAllowedClass(typeof(BlockReference), false);

            // The Taip/Ne keywords switch visibility copying on or off. The loop below asks again
            // after each keyword and makes the last answer the new default.
            peo.Keywords.Add("Taip");
            peo.Keywords.Add("Ne");
            peo.Keywords.Default = "Ne";

            bool visiblitityCopy = false;

            PromptEntityResult per;
            do
            {
                per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.Keyword)
                {
                    if (per.StringResult.StartsWith("Ne"))
                    {
                        visiblitityCopy = false;
                        peo.Keywords.Default = "Ne";
                    }
                    else
                    {
                        peo.Keywords.Default = "Taip";
                        visiblitityCopy = true;
                    }
                }
            }
            while (per.Status == PromptStatus.Keyword);

            // Only an actual block pick continues. Cancel or any other status ends the command.
            if (per.Status == PromptStatus.OK)
            {
                using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
                {
                    ObjectId pass = per.ObjectId;
                    BlockReference blk = (BlockReference)acTrans.GetObject(pass, OpenMode.ForRead);

                    // The source block stays highlighted during the prompts that follow and is
                    // unhighlighted before the commit.
                    blk.Highlight();

                    // If the source block has no attributes, nothing is copied, and the
                    // transaction is still committed with no changes.
                    if (blk.AttributeCollection.Count > 0)
                    {
                        // The parameters are read from the source block before the optional erase
                        // below, while it is still intact.
                        BlockRefParameters blRefPars = new BlockRefParameters(blk, acTrans);

                        PromptKeywordOptions ansDelBlock = new PromptKeywordOptions("");
                        ansDelBlock.Message = "\nAr ištrinti atributų kopijavimui parinktą bloką (spausk ENTER, jei ne)?  ";
                        ansDelBlock.Keywords.Add("Taip");
                        // With AllowNone, Enter returns None, and the source block is kept. Only
                        // an explicit "Taip" erases it.
                        ansDelBlock.AllowNone = true;
                        PromptResult pr = ed.GetKeywords(ansDelBlock);
                        if (pr.Status == PromptStatus.OK)
                        {
                            // The block was opened for read, so it must be upgraded before Erase.
                            blk.UpgradeOpen();
                            blk.Erase();
                        }

                        TypedValue[] SFvals = new TypedValue[1];
                        SFvals.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                        SelectionFilter selFilter = new SelectionFilter(SFvals);
                        PromptSelectionOptions selOpts = new PromptSelectionOptions();
                        selOpts.MessageForAdding = "\nParink blokus, kuriems perkelsi nukopijuotus atributus: ";
                        selOpts.SingleOnly = false;

                        PromptSelectionResult selRes = ed.GetSelection(selOpts, selFilter); ;

                        if (selRes.Status == PromptStatus.OK)
                        {
                            SelectionSet acSSet = selRes.Value;
                            foreach (SelectedObject sObj in acSSet)
                            {
                                // Each target is opened for write. Targets without attributes are
                                // skipped by the check below.
                                BlockReference blockRef = (BlockReference)acTrans.GetObject(sObj.ObjectId, OpenMode.ForWrite);
                                if (blockRef.AttributeCollection.Count > 0)
                                {
                                    // The visibility choice made at the first prompt decides
                                    // whether visibility is copied along with the values.
                                    blockRef.SetByParameters(acTrans, blRefPars, visiblitityCopy);                                    
                                }
                                
                            }
                        }
                    }
                    blk.Unhighlight();

                    // Committing is cheaper than aborting
                    acTrans.Commit();
                }
            }
        }
    }
}
