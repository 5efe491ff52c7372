/*
 * Inserts one orthophoto raster tile under the point the user picks. The pick's coordinates are
 * checked against a fixed window and turned into a two-part tile code by the Nomenklatura
 * extension, and that code builds four candidate file names. Files are sought first in the
 * drawing's folder, then in the folder held in the ORT10LT_Path setting, and last in a folder the
 * user browses to. The first match is registered once per file-and-folder key in the image
 * dictionary. It is then placed as a 5000 by 5000 raster on the orthophoto layer and sent to the
 * bottom of the draw order.
 */
using System;
using System.IO;
using System.Linq;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using System.Windows.Forms;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void InsertORT10LT()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            //
            PromptPointOptions ppo1 = new PromptPointOptions("\nRodyk tašką ORT10LT įkelimui: ");
            // AllowNone lets Enter end the prompt with status None; the loop below breaks on it as
            // on cancel, and nothing is inserted.
            ppo1.AllowNone = true;
            ppo1.Keywords.Add("Aplankas");
            string ortPath = Properties.Settings.Default.ORT10LT_Path;
            //
            PromptPointResult pr1;
            // The Aplankas keyword opens a folder dialog and then asks for the point again, so the
            // search folder can be changed any number of times before picking.
            while (true)
            {
                pr1 = ed.GetPoint(ppo1);
                if (pr1.Status == PromptStatus.Keyword)
                {
                    FolderBrowserDialog fd1 = new FolderBrowserDialog();
                    fd1.ShowNewFolderButton = false;
                    fd1.Description = "Nurodyk ORT10LT kelią";
                    if (fd1.ShowDialog() == DialogResult.OK)
                    {
                        ortPath = fd1.SelectedPath;
                        // Both the local ortPath and the setting take the chosen folder; a
                        // cancelled dialog leaves both unchanged.
                        Properties.Settings.Default.ORT10LT_Path = ortPath;
                    }
                    continue;
                }
                break;
            }

            //
            if (pr1.Status == PromptStatus.OK)
            {
                Point3d pnt1 = pr1.Value;
                // The names are swapped: x holds the drawing Y and y holds the drawing X, both
                // truncated toward zero. A pick at (500000.7, 6100000.3) gives x = 6100000 and y =
                // 500000, which lies inside the window checked below.
                int x = (int)pnt1.Y;
                int y = (int)pnt1.X;
                //
                if (x > 5900000 & x < 6260000 & y > 200000 & y < 685000)
                {
                    //
                    string subPath;
                    // Characters 0–1 and 3–4 of the code are taken, so the code must be at least
                    // five characters long; for a tile file named 53_27.tif, nr is 53 and nc is
                    // 27.
                    string nr = (pnt1.Nomenklatura(10, false)).Substring(0, 2);
                    string nc = (pnt1.Nomenklatura(10, false)).Substring(3, 2);
                    //
                    string fileName = nr + "_" + nc;
                    string fileName1 = nr + nc;
                    //
                    string extension1 = fileName + ".sid";
                    string extension2 = fileName + ".tif";
                    string extension3 = fileName1 + ".sid";
                    string extension4 = fileName1 + ".tif";
                    
                    //
                    string[] myOrt;
                    // If the drawing's folder does not exist, the user's Documents folder is
                    // searched instead.
                    subPath = Path.GetDirectoryName(doc.Name);
                    if (!Directory.Exists(subPath))
                    {
                        subPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                    //
                    myOrt = Directory.GetFiles(subPath, extension2);
                    if (myOrt.Length == 0) { myOrt = Directory.GetFiles(subPath, extension4); }
                    if (myOrt.Length == 0) { myOrt = Directory.GetFiles(subPath, extension1); }
                    if (myOrt.Length == 0) { myOrt = Directory.GetFiles(subPath, extension3); }
                    //
                    if (myOrt.Length == 0)
                    {
                        //neradus paieškom kelyje kurį pasiėmėm iš naujo
                        if (Directory.Exists(ortPath))
                        {
                            // This is reached only when the first folder had none of the four
                            // names, and only if the saved folder still exists.
                            myOrt = Directory.GetFiles(ortPath, extension2);
                            if (myOrt.Length == 0) { myOrt = Directory.GetFiles(ortPath, extension4); }
                            if (myOrt.Length == 0) { myOrt = Directory.GetFiles(ortPath, extension1); }
                            if (myOrt.Length == 0) { myOrt = Directory.GetFiles(ortPath, extension3); }
                        }
                        //
                        if (myOrt.Length == 0)
                        {
                            // As a last resort the user picks a folder; it is searched with the
                            // same four names and becomes the saved path.
                            FolderBrowserDialog fd1 = new FolderBrowserDialog();
                            fd1.ShowNewFolderButton = false;
                            fd1.Description = "Nurodyk ORT10LT kelią";
                            if (fd1.ShowDialog() == DialogResult.OK)
                            {
                                ortPath = fd1.SelectedPath;
                                Properties.Settings.Default.ORT10LT_Path = ortPath;
                                myOrt = Directory.GetFiles(ortPath, extension2);
                                if (myOrt.Length == 0) { myOrt = Directory.GetFiles(ortPath, extension4); }
                                if (myOrt.Length == 0) { myOrt = Directory.GetFiles(ortPath, extension1); }
                                if (myOrt.Length == 0) { myOrt = Directory.GetFiles(ortPath, extension3); }
                            }
                        }

                    }
                    if (myOrt.Length != 0)
                    {
                        //raster image parameters
                        string sourceFileName = myOrt[0];
                        // The parent folder's name is kept so that tiles with the same file name
                        // from different folders get separate image dictionary keys.
                        string parentFolder = Path.GetDirectoryName(sourceFileName).Split(Path.DirectorySeparatorChar).Last(); //e.g. "ORT10LT_2021_2024"
                        fileName = Path.GetFileName(sourceFileName) + " (" + parentFolder + ")"; //e.g. "53_27.tif (ORT10LT_2021_2024)"
                        //sudedam į sluoksnį....
                        ObjectId rId; bool rDefinedHere = false;
                        using (Transaction myT = db.TransactionManager.StartTransaction())
                        {
                            string layerName = MyConstants.ORT10LTSluoksnis;
                            db.SetLayer(myT, layerName, 7, "continuous", (int)LineWeight.ByLineWeightDefault, "", false, false);
                            //
                            try
                            {
                                ObjectId imageDictionaryId = RasterImageDef.GetImageDictionary(db);
                                if (imageDictionaryId.IsNull)
                                {
                                    // The image dictionary is created on first use when the
                                    // drawing has none yet.
                                    imageDictionaryId = RasterImageDef.CreateImageDictionary(db);
                                }
                                DBDictionary imageDictionary = (DBDictionary)myT.GetObject(imageDictionaryId, OpenMode.ForRead);
                                RasterImageDef imageDef;
                                if (imageDictionary.Contains(fileName))
                                {
                                    // An existing definition under the same key is reused and
                                    // loaded again if unloaded, so repeated insertions of one tile
                                    // share a single definition.
                                    rId = imageDictionary.GetAt(fileName);
                                    imageDef = (RasterImageDef)myT.GetObject(rId, OpenMode.ForWrite);
                                    if (!imageDef.IsLoaded)
                                    {
                                        imageDef.Load();
                                    }
                                }
                                else
                                {
                                    imageDef = new RasterImageDef();
                                    imageDef.SourceFileName = sourceFileName;
                                    imageDictionary.UpgradeOpen();
                                    rId = imageDictionary.SetAt(fileName, imageDef);
                                    myT.AddNewlyCreatedDBObject(imageDef, true);
                                    imageDef.Load();
                                    // rDefinedHere marks a definition created in this call; only
                                    // such a definition is disposed after the raster is linked to
                                    // it.
                                    rDefinedHere = true;
                                }
                                //----------------------------------------------------------
                                //the raster entity
                                RasterImage raster = new RasterImage();
                                raster.ImageDefId = rId;
                                // The two direction vectors give the raster a width and height of
                                // 5000 drawing units along X and Y, with no rotation.
                                Vector3d dir1 = new Vector3d(5000, 0, 0);
                                Vector3d dir2 = new Vector3d(0, 5000, 0);
                                //
                                int raster_x = MyExtensions.ToMyInteger(nr, out _);
                                int raster_y = MyExtensions.ToMyInteger(nc, out _);
                                //
                                double insertionX = raster_x * 5000 + 200000;
                                double insertionY = raster_y * 5000 + 5900000;
                                insertionX = MyExtensions.Fix(insertionX);
                                insertionY = MyExtensions.Fix(insertionY);
                                CoordinateSystem3d coords = new CoordinateSystem3d(new Point3d(insertionX, insertionY, 0), dir1, dir2);
                                raster.Orientation = coords;
                                raster.ImageTransparency = false;
                                raster.ShowImage = true; //true to ID raster in dwg's
                                raster.Layer = layerName;
                                raster.ColorIndex = 256; //ByLayer
                                raster.LineWeight = LineWeight.ByLayer;
                                raster.Transparency = new Teigha.Colors.Transparency(Teigha.Colors.TransparencyMethod.ByLayer);
                                //
                                BlockTable bt = (BlockTable)myT.GetObject(db.BlockTableId, OpenMode.ForRead);
                                BlockTableRecord btr = (BlockTableRecord)myT.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                                btr.AppendEntity(raster);
                                myT.AddNewlyCreatedDBObject(raster, true);
                                raster.Linetype = "ByLayer";
                                //on the database, we need to associate the entity and the definition
                                raster.AssociateRasterDef(imageDef);
                                if (rDefinedHere) { imageDef.Dispose(); }
                                //sutvarkom dravingoder
                                DrawOrderTable orderTable = (DrawOrderTable)myT.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite);
                                ObjectIdCollection sendParent = new ObjectIdCollection();
                                sendParent.Add(raster.ObjectId);
                                // Moving the raster to the bottom of the model space draw order
                                // keeps vector objects drawn on top of it.
                                orderTable.MoveToBottom(sendParent);
                            }
                            catch (Exception exc)
                            {
                                // Any exception in the raster steps is shown in a message box. The
                                // transaction is still committed below, so objects added before
                                // the failure are kept.
                                MessageBox.Show("ORT10LT įkėlimo klaida:" + Environment.NewLine
                                                  + exc.Message, "Klaida!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            }
                            //
                            myT.Commit();
                        }
                    }
                    else
                    {
                        // Shown when none of the four names was found in any searched folder, or
                        // when the last folder dialog was cancelled.
                        MessageBox.Show("Tinkamas ORT10LT failas nerastas!", "Informacija", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                else
                {
                    MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine + "X = " + x + Environment.NewLine + "Y = " + y,
                            "Klaida!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
        }

    }
}
