/*
 * Adds drawing commands that work from Lithuanian map coordinates. Two of them take the WCS point
 * at the centre of the current view, check it against a fixed coordinate box and open a web map in
 * the default browser at that point. The ORT10LT command asks for a point and works out a sheet
 * code from it. It then looks for a matching .tif or .sid orthophoto in the drawing's folder, the
 * saved ORT10LT folder or a folder the user picks, and inserts it as a raster image on its own
 * layer, pushed to the bottom of the draw order. The CSV import command only opens a modal dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsSystem;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {

        /// <summary>
        /// Modal and NoPaperSpace, so the command runs only from model space and not while another
        /// command is active.
        /// </summary>
        [CommandMethod("SkaiBrowse", CommandFlags.Modal |
                                     CommandFlags.NoPaperSpace
            )]
        public void BrowseGeoportal()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;
            ViewTableRecord acView = ed.GetCurrentView();
            // The view centre is used instead of a picked point, so the map opens at whatever the
            // user is currently looking at.
            Point3d p3 = MyExtensions.ScreenCenterPointWCS(acView);
            // The cast to int truncates the decimals: a centre of (417565.68, 6164956.41) gives X
            // = 417565 and Y = 6164956, which lies inside the box and becomes x=417565&y=6164956
            // in the URL.
            int Y = (int)p3.Y;
            int X = (int)p3.X;
            // The same box (X between 200000 and 685000, Y between 5900000 and 6260000, all
            // exclusive) is repeated in each coordinate command, and any point outside it only
            // produces the warning.
            if (Y > 5900000 & Y < 6260000 & X > 200000 & X < 685000)
            {
                string Address = "https://www.geoportal.lt/map/#s=3346&x=" + X + "&y=" + Y + "&l=12&b=default";
                // Process.Start with a URL hands it to the shell, which opens the system's default
                // browser.
                System.Diagnostics.Process.Start(Address);
            }
            else
            {
                MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine + "X = " + Y + Environment.NewLine + "Y = " + X,
                  "Klaida!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        } // public void BrowseGeoportal() 

        /// <summary>
        /// Same flow as SkaiBrowse, but it opens the Regia map and also passes the drawing's file
        /// name.
        /// </summary>
        [CommandMethod("SkaiBrowseRegia", CommandFlags.Modal |
                                     CommandFlags.NoPaperSpace
            )]
        public void BrowseRegia()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;
            ViewTableRecord acView = ed.GetCurrentView();
            Point3d p3 = MyExtensions.ScreenCenterPointWCS(acView);
            int Y = (int)p3.Y;
            int X = (int)p3.X;
            if (Y > 5900000 & Y < 6260000 & X > 200000 & X < 685000)
            {
                string Name = Path.GetFileName(acDoc.Name);
                // The file name is escaped with Uri.EscapeDataString so spaces or non-ASCII
                // letters don't break the query string. The `?? ""` keeps the call from receiving
                // null. The scale is fixed at 2000.
                string Address = "https://www.regia.lt/map/regia2?x=" + X + "&y=" + Y + "&scale=2000&text=" + Uri.EscapeDataString(Name ?? "") + "&sluo_ids=";
                System.Diagnostics.Process.Start(Address);
            }
            else
            {
                MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine + "X = " + Y + Environment.NewLine + "Y = " + X,
                  "Klaida!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        } // public void BrowseRegia()


        [CommandMethod("SkaiORT10LT", CommandFlags.Modal |
                                     CommandFlags.NoPaperSpace
            )]
        public void InsertORT10LT()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            // AllowNone lets Enter end the prompt without a point. The "Aplankas" keyword lets the
            // user choose the ORT10LT folder before picking.
            PromptPointOptions ppo = new PromptPointOptions("\nRodyk tašką ORT10LT įkelimui: ");
            ppo.AllowNone = true;
            ppo.Keywords.Add("Aplankas");

            // The folder is read from application settings, and it is written back there whenever
            // the user picks a new one in this command.
            string ORT10LT_Path = Properties.Settings.Default.ORT10LT_Path;
            PromptPointResult ppr;

            // Get the point clicked by user
            while (true)
            {
                // A loop keeps prompting after each keyword so the user can change the folder and
                // then still pick a point. Any status other than Keyword ends the loop.
                ppr = ed.GetPoint(ppo);
                if (ppr.Status != PromptStatus.Keyword)
                    break;
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                fbd.ShowNewFolderButton = false;
                fbd.Description = "Nurodyk ORT10LT kelią";
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    ORT10LT_Path = fbd.SelectedPath;
                    Properties.Settings.Default.ORT10LT_Path = ORT10LT_Path;
                }
            }
            // Only a real point continues. Enter (None) or Cancel ends the command with no
            // message.
            if (ppr.Status == PromptStatus.OK)
            {
                Point3d clickedPoint = ppr.Value;
                int Y = (int)clickedPoint.Y;
                int X = (int)clickedPoint.X;

                // tikriname ar taškas patenka į Lietuvos teritoriją
                if (Y > 5900000 & Y < 6260000 & X > 200000 & X < 685000) // https://www.geoportal.lt/map/#s=3346&x=417565.68&y=6164956.41&l=12&b=
                {
                    // pagal plano pilną vardą aptinkame kelią
                    string dirName = Path.GetDirectoryName(acDoc.Name);

                    // jeigu plano aplanko nėra, naudojame vartotojo dokumentų aplanką
                    if (!Directory.Exists(dirName))
                    {
                        // If the drawing's folder does not exist, the search falls back to the
                        // user's Documents folder.
                        dirName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }

                    // pagal koordinates apskaičiuojame nomenklatūrą pvz. 6096
                    string Nom = MyExtensions.Nomenklatura(clickedPoint, 10, false);
                    // Y1 is taken from characters 0–1 of the sheet code and X1 from characters
                    // 3–4, skipping the character at index 2, so the code must be at least five
                    // characters long.
                    string Y1 = Nom.Substring(0, 2);
                    string X1 = Nom.Substring(3, 2);

                    // formuojami skirtingi failo pavadinimai
                    string sss = Y1 + "_" + X1; // 60_96
                    // With Y1 = "60" and X1 = "96", the four candidates are searched in this
                    // order: 60_96.tif, 6096.tif, 60_96.sid, 6096.sid.
                    string ss = Y1 + X1; //6096
                    string ssss1 = sss + ".sid";
                    string ssss2 = sss + ".tif";
                    string sssss1 = ss + ".sid";
                    string sssss2 = ss + ".tif";
                    string[] s1;

                    // tikriname ar plano aplankas turi skaitmeninės ortofotografijos failą
                    s1 = Directory.GetFiles(dirName, ssss2);
                    if (s1.Length == 0)
                    {
                        s1 = Directory.GetFiles(dirName, sssss2);
                    }
                    if (s1.Length == 0)
                    {
                        s1 = Directory.GetFiles(dirName, ssss1);
                    }
                    if (s1.Length == 0)
                    {
                        s1 = Directory.GetFiles(dirName, sssss1);
                    }

                    // jeigu plano aplanke failo nebuvo, tikriname išsaugotame ORT10LT kelyje
                    if (s1.Length == 0)
                    {
                        // The saved folder is searched only if it exists on disk, using the same
                        // tif-before-sid order.
                        if (Directory.Exists(ORT10LT_Path))
                        {
                            s1 = Directory.GetFiles(ORT10LT_Path, ssss2);
                            if (s1.Length == 0)
                            {
                                s1 = Directory.GetFiles(ORT10LT_Path, sssss2);
                            }
                            if (s1.Length == 0)
                            {
                                s1 = Directory.GetFiles(ORT10LT_Path, ssss1);
                            }
                            if (s1.Length == 0)
                            {
                                s1 = Directory.GetFiles(ORT10LT_Path, sssss1);
                            }
                        }
                    }

                    // jeigu niekur failo nepavyko rasti, prašome nurodyti
                    // ORT10LT failų katalogą
                    if (s1.Length == 0)
                    {
                        // As a last resort the user is asked for a folder, which is saved and
                        // searched once more. Cancelling leaves s1 empty, so the "not found"
                        // message follows.
                        FolderBrowserDialog fbd = new FolderBrowserDialog();
                        fbd.ShowNewFolderButton = false;
                        fbd.Description = "Nurodyk ORT10LT kelią";
                        if (fbd.ShowDialog() == DialogResult.OK)
                        {
                            ORT10LT_Path = fbd.SelectedPath;
                            Properties.Settings.Default.ORT10LT_Path = ORT10LT_Path;
                            // ieškome ORT10 fotografijos dar kartą
                            s1 = Directory.GetFiles(ORT10LT_Path, ssss2);
                            if (s1.Length == 0)
                            {
                                s1 = Directory.GetFiles(ORT10LT_Path, sssss2);
                            }
                            if (s1.Length == 0)
                            {
                                s1 = Directory.GetFiles(ORT10LT_Path, ssss1);
                            }
                            if (s1.Length == 0)
                            {
                                s1 = Directory.GetFiles(ORT10LT_Path, sssss1);
                            }
                        }
                    }

                    // patikrinam ar pavyko aptikti ieškomą ORT10 raster fotografiją
                    // greičiausiai bus tif arba sid formato
                    if (s1.Length != 0)
                    {
                        string imgPath = s1[0];
                        // skaidome aptikto failo kelią į atskirus aplankų pavadinimus 
                        IEnumerable<string> t;
                        char[] array = new char[] { Path.DirectorySeparatorChar };
                        // The found file's folder path is split on the directory separator. Last()
                        // then gives the name of the folder holding the file, e.g.
                        // C:\Foto\ORT10LT\60_96.tif gives "ORT10LT".
                        t = Path.GetDirectoryName(imgPath).Split(array);
                        // nustatome kokiame aplanke jis buvo aptiktas
                        string p = t.Last();

                        // pvz vardą sukuriame iš failo pavadinimo ir aplanko kuriame jis yra pavadinimo
                        sss = Path.GetFileName(imgPath) + " (" + p + ")";

                        // Set only when this call creates the image definition; it decides below
                        // whether the definition object is disposed here.
                        bool newlyRasterCreated = false;

                        // Start a transaction
                        using (Transaction myTrans = acDb.TransactionManager.StartTransaction())
                        {
                            String layer = MyConstants.ORT10LTSluoksnis;
                            // sukuriame šiam objecktui sluoksnį kuriame
                            MyExtensions.SetLayer(acDb, myTrans, layer, 7, "continuous", -3, "", false, false);
                            try
                            {
                                // The drawing's image dictionary is created on first use if the
                                // drawing has none yet.
                                var imageDictionaryId = RasterImageDef.GetImageDictionary(acDb);
                                if (imageDictionaryId.IsNull)
                                {
                                    imageDictionaryId = RasterImageDef.CreateImageDictionary(acDb);
                                }

                                DBDictionary imageDictionary = (DBDictionary)myTrans.GetObject(imageDictionaryId, OpenMode.ForRead);

                                ObjectId rasterImageDefId;

                                RasterImageDef rasterImageDef;
                                // The dictionary key is the file name plus its folder, e.g.
                                // "60_96.tif (ORT10LT)". Inserting the same tile again reuses one
                                // definition, while tiles with the same name from different
                                // folders get separate entries.
                                if (imageDictionary.Contains(sss)) // raster def already exists in dictionary
                                {
                                    rasterImageDefId = imageDictionary.GetAt(sss);
                                    rasterImageDef = (RasterImageDef)myTrans.GetObject(rasterImageDefId, OpenMode.ForWrite);
                                    if (!rasterImageDef.IsLoaded)
                                    {
                                        // A reused definition may have been unloaded, so it is
                                        // reloaded before a new image is attached to it.
                                        rasterImageDef.Load();
                                    }
                                }
                                else // create a new raster def
                                {
                                    rasterImageDef = new RasterImageDef();
                                    rasterImageDef.SourceFileName = imgPath;
                                    // The dictionary was opened for read and is upgraded only in
                                    // the branch that writes a new entry.
                                    imageDictionary.UpgradeOpen();
                                    rasterImageDefId = imageDictionary.SetAt(sss, rasterImageDef);
                                    myTrans.AddNewlyCreatedDBObject(rasterImageDef, true);
                                    rasterImageDef.Load();
                                    newlyRasterCreated = true;
                                }

                                RasterImage rasterImage = new RasterImage();

                                // associate the RasterImage with the RasterDef
                                rasterImage.ImageDefId = rasterImageDefId;

                                // translate the image
                                Vector3d u = new Vector3d(5000.00, 0, 0);
                                // The u and v vectors make the image 5000 × 5000 drawing units,
                                // the size of one sheet, whatever its pixel size.
                                Vector3d v = new Vector3d(0, 5000.00, 0);

                                bool bRet;
                                // The success flags from the conversion are not checked; the
                                // returned integers are used as they are.
                                int iY = MyExtensions.ToMyInteger(Y1, out bRet);
                                int iX = MyExtensions.ToMyInteger(X1, out bRet);
                                // For Y1 = "60" and X1 = "96": dTopY = 60 × 5000 + 200000 = 500000
                                // and dLeftX = 96 × 5000 + 5900000 = 6380000, each then passed
                                // through MyExtensions.Fix.
                                double dTopY = iY * 5000 + 200000;
                                double dLeftX = iX * 5000 + 5900000;
                                dTopY = MyExtensions.Fix(dTopY);
                                dLeftX = MyExtensions.Fix(dLeftX);

                                // dTopY becomes the X and dLeftX the Y of the image origin, so the
                                // example places the sheet's corner at (500000, 6380000), with the
                                // image spreading 5000 units along each axis from there.
                                var coordinateSystem = new CoordinateSystem3d(new Point3d(dTopY, dLeftX, 0), u, v);

                                rasterImage.Orientation = coordinateSystem;
                                rasterImage.ImageTransparency = false;
                                rasterImage.ShowImage = true;
                                rasterImage.Layer = layer;
                                // Colour index 256 is ByLayer. Together with the ByLayer
                                // lineweight, transparency and linetype below, this lets the
                                // ORT10LT layer control how the image is displayed.
                                rasterImage.ColorIndex = 256;
                                rasterImage.LineWeight = LineWeight.ByLayer;
                                rasterImage.Transparency = new ZwSoft.ZwCAD.Colors.Transparency(ZwSoft.ZwCAD.Colors.TransparencyMethod.ByLayer);


                                // open the block table
                                BlockTable acBlkTbl =
                                    myTrans.GetObject(acDb.BlockTableId,
                                                   OpenMode.ForRead) as BlockTable;

                                // open the block table record model space for write
                                BlockTableRecord acBlkTblRec =
                                    myTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                   OpenMode.ForWrite) as BlockTableRecord;

                                // add the new object to the block table record and the transaction
                                acBlkTblRec.AppendEntity(rasterImage);
                                // The linetype is set only after the image is appended to model
                                // space and added to the transaction.
                                myTrans.AddNewlyCreatedDBObject(rasterImage, true);


                                // ORT10LT neturi būti linetype, o byLayer rodyk
                                rasterImage.Linetype = "ByLayer";

                                // associate the RasterImage with the RasterDef

                                rasterImage.AssociateRasterDef(rasterImageDef);

                                // An existing definition was opened through the transaction, which
                                // manages it. Only the object constructed with new in this call is
                                // disposed here.
                                if (newlyRasterCreated == true) // avoid dispose if RasterDef already exists
                                {
                                    rasterImageDef.Dispose();
                                }

                                // The image is moved to the bottom of model space's draw order so
                                // existing linework stays drawn on top of the photo.
                                DrawOrderTable drawOrderTable =
                                (DrawOrderTable)myTrans.GetObject(acBlkTblRec.DrawOrderTableId, OpenMode.ForWrite);


                                ObjectIdCollection ids = new ObjectIdCollection();
                                ids.Add(rasterImage.ObjectId);

                                drawOrderTable.MoveToBottom(ids);
                            } catch (System.Exception ex)
                            {
                                // Any failure inside the try block is shown as a message instead
                                // of ending the command.
                                System.Windows.Forms.MessageBox.Show("ORT10LT įkėlimo klaida:" + Environment.NewLine + ex.Message, "Klaida!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            // Save the new object to the database
                            myTrans.Commit(); // https://stackoverflow.com/questions/72096020/get-file-location-from-db-dictionary

                        } // using ..
                    } //   if (s1.Length != 0)
                    else
                    {
                        // Shown when none of the three searches found a file.
                        System.Windows.Forms.MessageBox.Show("Tinkamas ORT10LT failas nerastas!",
                            "Informacija", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                }
                else
                {
                    MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine +
                        "X = " + Y + Environment.NewLine + "Y = " + X,
                        "Klaida!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        [CommandMethod("SkaiImportCsv", CommandFlags.Modal |
                                     CommandFlags.NoPaperSpace
            )]
        public void PointImport()
        {
            Dlg_PointImport dialog = new Dlg_PointImport();
            // Everything the import does happens inside the dialog. ShowModalDialog blocks the
            // command until the dialog closes.
            Application.ShowModalDialog(dialog);
        }
    }
}
