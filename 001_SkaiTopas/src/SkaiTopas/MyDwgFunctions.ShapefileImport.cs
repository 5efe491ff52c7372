/*
 * Imports ESRI shapefiles into the active drawing's model space, and turns the string extended
 * data of picked entities into multiline text labels. The parameterless SHP_Import shows a file
 * dialog and passes the picked paths to the overload. The overload extracts each zip that holds a
 * .shp into its own folder beside the archive, gathers all .shp paths, and reads them one by one
 * inside a single transaction. A record whose KODAS matches a TIO catalog row is drawn with that
 * code's pattern, block and trimmed attributes; other records go to a layer named after the file.
 * Xdata_MText is independent: it reads each selected entity's XData strings and places them as
 * MText.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Colors;

namespace SkaiTopas
{
  public partial class MyDwgFunctions
    {
        /// <summary>
        /// Lets the user pick several .shp and .zip files at once and hands all of them to
        /// SHP_Import(string[]); when the dialog is cancelled nothing else happens.
        /// </summary>
        public void SHP_Import()
        {
            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = dwg.Editor;
            Database db = dwg.Database;

            OpenFileDialog OpFileDilog = new OpenFileDialog();
            OpFileDilog.CheckFileExists = true;
            // A single filter entry lists both extensions, so archives and loose shapefiles can be
            // picked together in one dialog.
            OpFileDilog.Filter = "ESRI Shapefile|*.zip;*.shp";
            OpFileDilog.Title = "Nurodyk SHAPE rinkmenas ir / arba jų ZIP archyvą (importas gali užtrukti)";
            // With Multiselect on, FileNames below holds every picked path, not just the first.
            OpFileDilog.Multiselect = true;

            DialogResult dr = OpFileDilog.ShowDialog();

            if (dr == DialogResult.OK)
            {
                // The overload does all the work; this method only gathers paths.
                SHP_Import(OpFileDilog.FileNames); //Pasirinktų failų sąrašas
            }
        }

        /// <summary>
        /// The import after SHP_Import's file dialog: the picked .shp files and the .shp files inside
        /// the picked .zip files.
        /// </summary>
        public void SHP_Import(string[] files)
        {
            // The overload fetches the active document itself, so it can also be called with a
            // path list that did not come from the dialog.
            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = dwg.Editor;
            Database db = dwg.Database;
            {
                // shps ends up with full paths from both sources; mydirs records every extraction
                // folder so it can be deleted after the import.
                List<string> shps = new List<string>(); //Shape failų sąrašas
                List<string> mydirs = new List<string>(); //Katalogų sąrašas (ištrauktų zip failų SHP failų kintamiesiems)

                //bendras pasirinktų failų kintamasis
                foreach (string file in files)
                    {
                    // The extension test ignores case, so "DATA.ZIP" is treated as an archive too.
                    if (file.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) == true) //jei .zip failas
                    {
                        // The archive is opened only to see whether any entry is a shapefile; the
                        // extraction itself is done by ExtractToDirectory below.
                        using (var archive = System.IO.Compression.ZipFile.OpenRead(file)) //tikrinam ar jame yra SHP failų
                        {
                            foreach (var entry in archive.Entries)
                            {
                                // entry.Name is the file-name part of the entry path, so a .shp
                                // stored inside a folder of the archive also matches. The first
                                // match triggers one extraction of the whole archive, and the
                                // break at the end of this block stops further entries from
                                // extracting it again.
                                if (entry.Name.EndsWith(".shp", StringComparison.OrdinalIgnoreCase) == true) //jei .shp failas
                                {
                                    //ištraukiam zip failą į atskirą katalogą
                                    string subpath = System.IO.Path.GetDirectoryName(file) + @"\" + System.IO.Path.GetFileNameWithoutExtension(file) + "_" + Guid.NewGuid().ToString("N");
                                    // Recorded before extraction so the folder is cleaned up along
                                    // with the others after the import.
                                    mydirs.Add(subpath);
                                    // The folder is created before ExtractToDirectory writes the
                                    // archive's entries into it.
                                    System.IO.Directory.CreateDirectory(subpath);

                                    // The folder name is made unique, so a folder of the user's
                                    // beside the archive is never deleted. The whole archive is
                                    // extracted, so files stored beside each .shp come out with it.
                                    System.IO.Compression.ZipFile.ExtractToDirectory(file, subpath);

                                    //tikrinam ar randam SHP failą
                                    List<string> mydirfiles = System.IO.Directory.GetFiles(subpath).ToList();
                                    //Jei SHP neradom, gali būti daugiau pakatalogių negu vienas sub
                                    if (mydirfiles.Count == 0)
                                    {
                                        // Reached when the archive keeps its files in folders,
                                        // e.g. roads/roads.shp: the top level of subpath is empty,
                                        // so the files of each immediate subfolder are gathered
                                        // instead. Only one level down is searched.
                                        string[] subdirs = System.IO.Directory.GetDirectories(subpath);
                                        foreach(string dir in subdirs)
                                        {
                                            // The first subfolder's files replace the empty list
                                            // and later subfolders append to it, so the result is
                                            // the files of all immediate subfolders together.
                                            if (mydirfiles.Count == 0)
                                            {
                                                mydirfiles = System.IO.Directory.GetFiles(dir).ToList();
                                            }
                                            else
                                            {
                                                List<string> dirfiles = System.IO.Directory.GetFiles(dir).ToList();
                                                mydirfiles.AddRange(dirfiles);
                                            }
                                        }
                                    }

                                    //tikrinam ar yra .SHP failas ir prilyginam pasirinktiems failams
                                    foreach (string f in mydirfiles)
                                    {
                                        // Only .shp paths are queued; the companion files
                                        // extracted beside them stay on disk in the same folder
                                        // for the reader to use.
                                        if (f.EndsWith(".shp", StringComparison.OrdinalIgnoreCase) == true)
                                        {
                                            shps.Add(f);
                                        }
                                    }
                                    // Leaves the entry loop so the archive is extracted and
                                    // scanned only once, however many .shp entries it holds.
                                    break; // išeinam iš ciklo, kai įrašėm SHP failus sąrašan
                                }
                            }
                        }
                    }
                    else
                    {
                        // Picked files that are neither .zip nor .shp are skipped without a
                        // message.
                        if (file.EndsWith(".shp", StringComparison.OrdinalIgnoreCase) == true)
                        {
                            shps.Add(file);
                        }
                    }


                    //darom ciklą tol, kol visi failai sutikrinti
                }

                // When no shapefile was found anywhere, the user only gets a message and no
                // transaction is started.
                if (shps.Count > 0) //Jei radom failus
                {
                    // The meter's limit is the number of shapefiles, and it is advanced once per
                    // file, so three files move it in thirds.
                    ProgressMeter progmeter = new ProgressMeter(); //Progreso juosta
                    progmeter.SetLimit(shps.Count); //Reikšmė, kai pasiekiama bus 100 proc
                    progmeter.Start("Importuojami SHP failai:");
                    // One transaction covers every file, and it is committed only after the last
                    // one; if an exception escapes, the transaction is disposed without Commit and
                    // AutoCAD aborts it, so none of the imported entities remain.
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockTable BLTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        // Model space is opened for write because every created hatch, point,
                        // polyline and block reference is appended to it.
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(BLTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                        foreach (var file in shps) //Importuojam kiekvieną SHP failą po vieną
                        {
                            //ESRI Shapefile tipą nuskaitysim naudodami GIS plėtinį "ArcShapeFile",
                            //kad lengviau būtų nuskaityti SHP tipą ir jo koordinates bei privalomus atributus KODAS ir TIIIS_NR
                            progmeter.MeterProgress(); //progreso juosta
                            // The file name without its extension, e.g. "roads" for roads.shp, is
                            // the layer used for records whose KODAS is not in the catalog.
                            string layer = System.IO.Path.GetFileNameWithoutExtension(file);
                            int i, j;

                            using (ArcShapeFile.ShapeFile reader = new ArcShapeFile.ShapeFile())
                            {
                                // Loads the shapefile; the reader is disposed at the end of the
                                // using block, before the extraction folders are deleted.
                                reader.Open(file, true); //nuskaitom SHP failą į ArcShapeFile objektą "reader"
                                // An empty shapefile creates nothing but still counts on the
                                // progress meter.
                                if (reader.RecordCount > 0)
                                {
                                    // Declared outside the record loop, so it keeps the last
                                    // matched code; it is only read on records where IsBlock has
                                    // just been set to true.
                                    string Klasifikatorius = "";
                                    // The loop reads Fields, Parts and Vertices as they stand for
                                    // the current record and relies on MoveNext at its end to
                                    // advance to the next one.
                                    for (i = 0; i < reader.RecordCount; i++)
                                    {
                                        bool IsBlock = false;
                                        // A fresh dictionary for each record, keyed by the
                                        // shapefile field name, holding every field as text.
                                        Dictionary<string, string> DataFields = new Dictionary<string, string>();//Atributų informacija

                                        for (j = 0; j < reader.Fields.Count; j++)
                                        {
                                            string key = reader.Fields[j].Name;
                                            string value = "";
                                            object fvalue = reader.Fields[j].Value; //paimamas SHP atributo lauko turinys
                                            // A null field value is stored as "", so the later
                                            // Length checks and string comparisons never meet
                                            // null.
                                            if (fvalue != null) //jei nėra tuščias, tai rakto reikšmę keičiam į string
                                            {
                                                value = fvalue.ToString();
                                            }
                                            // Dictionary.Add throws ArgumentException if two
                                            // fields share the same name.
                                            DataFields.Add(key, value); //Į XData raktą įkeliame SHP atributo laukų turinį
                                        }

                                        //tikrinam ar KODAS ir TIIIS_NR nėra tušti
                                        SkaiTopasDataSet.TIO_Row myTio = null;
                                        // Both fields must be present for a catalog lookup; only
                                        // KODAS's value is used, while TIIIS_NR is only tested for
                                        // presence.
                                        if (DataFields.ContainsKey("KODAS") == true &&
                                            DataFields.ContainsKey("TIIIS_NR") == true)
                                        {
                                            Klasifikatorius = DataFields["KODAS"];
                                            // A null result means the code is unknown to the
                                            // catalog and the record takes the plain layer path
                                            // below.
                                            myTio = MyCommands.DataSet.TIO.FindByKodas(Klasifikatorius); //randam ar yra objektas pagal KODAS
                                            if (myTio != null)
                                            {
                                                IsBlock = true;
                                                // Runs before any entity is made for this record,
                                                // because the entities created below call
                                                // SetDatabaseDefaults and so pick up the drawing's
                                                // current settings.
                                                MyExtensions.SetEnvironment(db, tr, myTio);
                                            }
                                        }

                                        // Only catalog records have their fields trimmed;
                                        // unmatched records keep all fields in their XData.
                                        if (IsBlock == true) //jei KODAS nurodo kažką iš mūsų TIO katalogo
                                        {
                                            //Patikrinam ar reikia įrašyt stacionaro numerį, jei tušto
                                            List<string> sdel = new List<string>();
                                            // Blokam įrašoma tik privalomi atributai
                                            if (MyCommands.DataSet.TIO.CardNamesList.Contains(Klasifikatorius) == true &&
                                                DataFields.ContainsKey("Kort_nr") == true &&
                                                DataFields["Kort_nr"].Length == 0 &&
                                                DataFields.ContainsKey("Stac_nr") == true &&
                                                DataFields["Stac_nr"].Length > 0)
                                            {
                                                // Example: when the code is in CardNamesList,
                                                // Kort_nr is "" and Stac_nr is "12", Kort_nr becomes
                                                // "12". If either field is missing, or Kort_nr
                                                // already has a value, nothing changes.
                                                DataFields["Kort_nr"] = DataFields["Stac_nr"]; //SHP "Kort_nr" tuščiai užpildom "Stac_nr" reikšme //Kad suderėtų DataFields raktai su KODAS Atributais
                                            }
                                            // Keys to drop are collected in sdel and removed after
                                            // the loop, because removing entries from a Dictionary
                                            // while enumerating its Keys throws
                                            // InvalidOperationException.
                                            foreach (string k in DataFields.Keys)
                                            {
                                                //ShapeFile gali būti visur sušalinti nulukai (0), tad >>0<< reikia panaikinti
                                                if (DataFields[k] == "0" && (k != "Altitude"))
                                                {
                                                    // Any field whose value is exactly "0" is dropped,
                                                    // except Altitude; an Altitude of "0" is not dropped
                                                    // here but still faces the checks that follow.
                                                    sdel.Add(k);
                                                    continue;
                                                }
                                                //pašalinam tuščius laukus
                                                else
                                                {
                                                    // A field survives only if the TIOS table has it or
                                                    // it is one of Kval_nr, Tiksl_a, Tiksl_p or Plotis;
                                                    // every other shapefile field is dropped.
                                                    if (MyCommands.DataSet.TIOS.Has(k)==false && k != "Kval_nr" && k!="Tiksl_a" && k!="Tiksl_p" && k!="Plotis")
                                                    {
                                                        sdel.Add(k);
                                                        continue;
                                                    }
                                                    //pašalinam Pavadinimą, nes tas pats, kaip ir TIO
                                                    else
                                                    {
                                                        // myTio is non-null here, since IsBlock is set only
                                                        // after a successful lookup; a Pavad equal to the
                                                        // catalog name adds nothing and is dropped.
                                                        if (k == "Pavad" && DataFields[k] == myTio.Pavadinimas)
                                                        {
                                                            sdel.Add(k);
                                                            continue;
                                                        }
                                                        else
                                                        {
                                                            //pašalinam Kiekis, kuris yra 1
                                                            if (k == "Kiekis" && DataFields[k] == "1")
                                                            {
                                                                // A Kiekis of exactly "1" is dropped; other
                                                                // quantities are kept.
                                                                sdel.Add(k);
                                                                continue;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            //pašaliname tuščius laukus //pašaliname Pavadinimą, nes tas pats, kaip ir TIO //pašaliname Kiekis, kuris yra 1
                                            foreach (string s in sdel)
                                            {
                                                // Removal happens only now, after enumeration of the
                                                // keys has finished.
                                                DataFields.Remove(s);
                                            }
                                        }
                                        else
                                        {
                                            //Sluoksnio nustatymai į DWG, kai TIO KODAS nesutampa
                                            MyExtensions.SetLayer(db, tr, layer, 7, //spalva balta
                                                "continuous", -3, "", true, false);
                                            // Color index 256 means ByLayer. These lines reset the
                                            // current entity settings so that geometry made with
                                            // SetDatabaseDefaults follows the file's layer and
                                            // does not keep settings left by SetEnvironment for an
                                            // earlier matched record.
                                            db.Cecolor=Color.FromColorIndex(ColorMethod.ByAci, 256);
                                            MyExtensions.SetLinetype(db, tr, "ByLayer", true);
                                            db.Celtscale = 1;
                                            db.Celweight=LineWeight.ByLayer;
                                            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
                                            // Thickness, polyline width and elevation are reset to
                                            // zero as well, so unmatched geometry is flat, thin
                                            // and at Z 0.
                                            db.Thickness = 0;
                                            db.Plinewid = 0;
                                            db.Elevation = 0;
                                        }

                                        //po privalomų reikalavimų ir priklausomybės laukų tikrinimo į XData atributus įtraukiam informaciją
                                        switch (reader.ShapeType)
                                        {
                                            // Each polygon record becomes one hatch whose loops
                                            // come from the record's parts.
                                            case ArcShapeFile.eShapeType.shpPolygon:
                                            case ArcShapeFile.eShapeType.shpPolygonZ:
                                                // Stays null unless the record is matched and a part
                                                // carries centroid values; without a centroid no
                                                // block reference is placed for the polygon.
                                                Point3d? hatchCentroid = null; //brūkšniavimo centras
                                                Hatch hatch = new Hatch();
                                                hatch.SetDatabaseDefaults();
                                                if (IsBlock == true) //jei randam, kad ploto šrufto failas, tai nustatom brūkšniuojimą jei ne solid
                                                {
                                                    // The origin is the midpoint of the reader's
                                                    // xMin–xMax and yMin–yMax range; e.g. x 100..300 and
                                                    // y 50..150 give (200, 100).
                                                    hatch.Origin = new Point2d(reader.xMax - (reader.xMax-reader.xMin)/2, reader.yMax - (reader.yMax- reader.yMin) / 2);
                                                    // The hatch pattern has the same name as the KODAS
                                                    // code, and its scale follows the drawing's Ltscale.
                                                    hatch.SetHatchPattern(HatchPatternType.CustomDefined, Klasifikatorius);
                                                    hatch.PatternScale = db.Ltscale;
                                                } 
                                                else
                                                {
                                                    hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                                                    // Convert.ToByte rounds 76.5 to the even neighbour,
                                                    // so the alpha value is 76 out of 255.
                                                    hatch.Transparency = new Transparency(Convert.ToByte(76.5));
                                                }
                                                // The loops are built from vertex lists rather than
                                                // from boundary objects, so the hatch is not
                                                // associative.
                                                hatch.Associative = false;
                                                btr.AppendEntity(hatch);
                                                tr.AddNewlyCreatedDBObject(hatch, true);

                                                //Iškiriam SHP plotus parts, kadangi yra vidaus ribos, kurios turi būti tuštumos
                                                foreach (var part in reader.Parts)
                                                {
                                                    // Each shapefile part is one closed ring and becomes
                                                    // one hatch loop.
                                                    HatchLoop hatchLoop;
                                                    if (IsBlock == true)
                                                    {
                                                        // The centroid is overwritten for every part that
                                                        // has one, so the last such part fixes where the
                                                        // block reference goes.
                                                        if (part.CentroidX != null && part.CentroidY != null && part.CentroidX != null && part.CentroidY != null)
                                                        {
                                                            hatchCentroid = new Point3d((double)part.CentroidX, (double)part.CentroidY, 0);
                                                        }
                                                    }
                                                    // The part's IsHole flag chooses the loop type:
                                                    // holes get Polyline|Outermost, other rings
                                                    // External|Polyline.
                                                    if (part.IsHole)
                                                    {
                                                        hatchLoop = new HatchLoop(HatchLoopTypes.Polyline | HatchLoopTypes.Outermost);
                                                    }
                                                    else
                                                    {
                                                        hatchLoop = new HatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline);
                                                    }
                                                    // Begins and Ends are inclusive indexes into
                                                    // reader.Vertices; e.g. Begins 0 and Ends 4 add five
                                                    // vertices. Bulge 0 keeps every edge straight.
                                                    for (int v = part.Begins; v <= part.Ends; v++)
                                                    {
                                                        BulgeVertex myVertex = new BulgeVertex(new Point2d(reader.Vertices[v].X_Cord, reader.Vertices[v].Y_Cord), 0);
                                                        hatchLoop.Polyline.Add(myVertex);
                                                    }

                                                    hatch.AppendLoop(hatchLoop);
                                                }

                                                // The hatch carries the XData in both cases: the
                                                // trimmed fields for a catalog record, every field
                                                // otherwise.
                                                MyExtensions.AttachXDataGKTR2020(hatch, tr, DataFields, false);
                                                if (hatchCentroid != null && IsBlock == true)
                                                {
                                                    // A block definition missing from the drawing is
                                                    // brought in from the template before it is looked
                                                    // up by name.
                                                    if (BLTable.Has(Klasifikatorius) == false)
                                                    {
                                                        MyExtensions.CopyReplaceBlockFromTemplateDatabase(db, tr, Klasifikatorius);
                                                    }
                                                    ObjectId bdef = BLTable[Klasifikatorius];
                                                    BlockTableRecord btrdef = (BlockTableRecord)tr.GetObject(bdef, OpenMode.ForRead);
                                                    BlockReference blockref = new BlockReference(hatchCentroid.Value, bdef);
                                                    // The block is scaled uniformly by Ltscale, the same
                                                    // factor used for the hatch pattern.
                                                    blockref.ScaleFactors = new Scale3d(db.Ltscale);
                                                    // Called after construction so the reference takes
                                                    // the drawing's current layer and other settings,
                                                    // which SetEnvironment has just set.
                                                    blockref.SetDatabaseDefaults();
                                                    btr.AppendEntity(blockref);
                                                    tr.AddNewlyCreatedDBObject(blockref, true);

                                                    // Attribute references are first created from the
                                                    // definition and then filled from the trimmed
                                                    // fields; null passes no visibility overrides.
                                                    MyExtensions.NewBlockRefAppendAttribFromBlockDef(blockref, tr, btrdef);
                                                    MyExtensions.FillAttribRefValues2020(blockref, tr, DataFields, null);

                                                    //Nustatom hatchui ir blokui priskyrimo nuorodos guid
                                                    string guid = Guid.NewGuid().ToString("N");
                                                    // The same 32-digit GUID is saved on the hatch and
                                                    // on its block reference, so each can be matched
                                                    // with the other later.
                                                    MyExtensions.SaveLinkGuidGKTR2020(hatch, tr, guid);
                                                    MyExtensions.SaveLinkGuidGKTR2020(blockref, tr, guid);
                                                }
                                                // Ends the polygon case; a polygon without a
                                                // centroid gets no block reference and no link GUID.
                                                break;

                                            // A point record is placed at its first vertex; the Z
                                            // value is not used, so everything lands at Z 0.
                                            case ArcShapeFile.eShapeType.shpPoint:
                                            case ArcShapeFile.eShapeType.shpPointZ:
                                                // Catalog points become block references carrying
                                                // both attributes and XData; other points become
                                                // plain DBPoints carrying XData only.
                                                if (IsBlock == true)
                                                {
                                                    // Here the block definition is looked up directly,
                                                    // without the template copy used in the polygon and
                                                    // polyline cases.
                                                    ObjectId bdef = BLTable[Klasifikatorius];
                                                    BlockTableRecord btrdef = (BlockTableRecord)tr.GetObject(bdef, OpenMode.ForRead);
                                                    BlockReference blockref = new BlockReference(new Point3d(reader.Vertices[0].X_Cord, reader.Vertices[0].Y_Cord, 0), bdef);
                                                    blockref.ScaleFactors = new Scale3d(db.Ltscale);
                                                    blockref.SetDatabaseDefaults();
                                                    btr.AppendEntity(blockref);
                                                    tr.AddNewlyCreatedDBObject(blockref, true);

                                                    MyExtensions.NewBlockRefAppendAttribFromBlockDef(blockref, tr, btrdef);
                                                    MyExtensions.FillAttribRefValues2020(blockref, tr, DataFields, null);
                                                    // Unlike the polygon case, the XData goes on the
                                                    // block reference itself, since no other entity is
                                                    // created for the point.
                                                    MyExtensions.AttachXDataGKTR2020(blockref, tr, DataFields, false);
                                                }
                                                else
                                                {
                                                    // An unmatched point becomes a DBPoint on the layer
                                                    // and ByLayer settings chosen above.
                                                    DBPoint point = new DBPoint();
                                                    point.SetDatabaseDefaults();
                                                    point.Position = new Point3d(reader.Vertices[0].X_Cord, reader.Vertices[0].Y_Cord, 0);
                                                    btr.AppendEntity(point);
                                                    tr.AddNewlyCreatedDBObject(point, true);

                                                    MyExtensions.AttachXDataGKTR2020(point, tr, DataFields, false);
                                                }
                                                break;

                                            // Every part of a polyline record becomes its own
                                            // lightweight polyline, and each one gets a full copy
                                            // of the record's XData.
                                            case ArcShapeFile.eShapeType.shpPolyLine:
                                            case ArcShapeFile.eShapeType.shpPolyLineZ:
                                                foreach (var part in reader.Parts) //polilinijos pagal atributų informaciją susiskiria (eina iš eilės)
                                                {
                                                    Polyline pl = new Polyline();
                                                    pl.SetDatabaseDefaults();
                                                    Point2d pt;
                                                    // v starts at -1 so the first vertex goes to index 0
                                                    // and every later one is appended after the
                                                    // previous.
                                                    int v = -1;
                                                    for (int n = part.Begins; n <= part.Ends; n++)
                                                    {
                                                        pt = new Point2d(reader.Vertices[n].X_Cord, reader.Vertices[n].Y_Cord);
                                                        v += 1;
                                                        // Start width, end width and bulge are all 0, so
                                                        // segments are straight and thin.
                                                        pl.AddVertexAt(v, pt, 0, 0, 0);
                                                    }
                                                    btr.AppendEntity(pl);
                                                    tr.AddNewlyCreatedDBObject(pl, true);

                                                    // XData is attached to each part's polyline, whether
                                                    // or not the record matched the catalog.
                                                    MyExtensions.AttachXDataGKTR2020(pl, tr, DataFields, false);

                                                    if (IsBlock == true)
                                                    {
                                                        // The block goes at the halfway point along the
                                                        // polyline's length; e.g. a part 80 units long
                                                        // places it 40 units from its start.
                                                        Point3d ptBlock = pl.GetPointAtParameter(pl.GetParameterAtDistance(pl.Length / 2));

                                                        // As in the polygon case, a missing block definition
                                                        // is copied in from the template before the lookup.
                                                        if (BLTable.Has(Klasifikatorius) == false)
                                                        {
                                                            MyExtensions.CopyReplaceBlockFromTemplateDatabase(db, tr, Klasifikatorius);
                                                        }
                                                        ObjectId bdef = BLTable[Klasifikatorius];
                                                        BlockTableRecord btrdef = (BlockTableRecord)tr.GetObject(bdef, OpenMode.ForRead);
                                                        BlockReference blockref = new BlockReference(ptBlock, bdef);
                                                        blockref.ScaleFactors = new Scale3d(db.Ltscale);
                                                        Point3d snapPoint;
                                                        // The rotation is computed by GetIdBlockRefRotation
                                                        // from the polyline and the midpoint.
                                                        blockref.Rotation = MyExtensions.GetIdBlockRefRotation(pl, ptBlock, out snapPoint);
                                                        blockref.SetDatabaseDefaults();
                                                        btr.AppendEntity(blockref);
                                                        tr.AddNewlyCreatedDBObject(blockref, true);

                                                        MyExtensions.NewBlockRefAppendAttribFromBlockDef(blockref, tr, btrdef);
                                                        // The default visibility of each attribute
                                                        // definition is read so that it can be overridden
                                                        // per reference before filling.
                                                        Dictionary<string, bool> attDefsVis = MyExtensions.GetBlockAttribDefsVisibility(btrdef, tr);
                                                        //Jei yra papildomas galinis atributas "Busena", tai teigiamam atvejui padarom nematomą.
                                                        if (DataFields.ContainsKey("Busena") && attDefsVis.ContainsKey("Busena"))
                                                        {
                                                            // "v" and "nt" must match exactly, while
                                                            // "veikiantis" matches in any letter case; any other
                                                            // state leaves visibility unchanged.
                                                            if (DataFields["Busena"] == "v" || DataFields["Busena"] == "nt" || DataFields["Busena"].ToLower() == "veikiantis")
                                                            {
                                                                if (attDefsVis["Busena"] == true)
                                                                {
                                                                    // Only switches a visible Busena attribute off; an
                                                                    // attribute already hidden stays hidden.
                                                                    attDefsVis["Busena"] = false;
                                                                }
                                                            }
                                                        }
                                                        // The adjusted visibility map is passed along with
                                                        // the values, so a Busena of "v" is filled in but
                                                        // not shown.
                                                        MyExtensions.FillAttribRefValues2020(blockref, tr, DataFields, attDefsVis);
                                                        
                                                        //Nustatom polilinijai ir blokui priskyrimo nuorodos guid
                                                        string guid = Guid.NewGuid().ToString("N");
                                                        // A new GUID for each part links that part's
                                                        // polyline to its own block reference.
                                                        MyExtensions.SaveLinkGuidGKTR2020(pl, tr, guid);
                                                        MyExtensions.SaveLinkGuidGKTR2020(blockref, tr, guid);
                                                    }
                                                }
                                                break;
                                            // Multipoint and M-type records, and any shape type
                                            // not listed, create no entity, although the layer or
                                            // environment settings chosen for the record have
                                            // already been applied.
                                            case ArcShapeFile.eShapeType.shpMultiPointZ:
                                            case ArcShapeFile.eShapeType.shpPointM:
                                            case ArcShapeFile.eShapeType.shpMultiPointM:
                                                break;
                                            default:
                                                break;
                                        }
                            // Advances the reader so that the next pass of the record loop sees
                            // the next record's fields and vertices.
                            reader.MoveNext();
                                    }
                                }
                            }
                        }
                        // Commits every file's entities at once, after the last shapefile has been
                        // read.
                        tr.Commit();
                    }
                    // The meter is stopped and disposed only after the commit.
                    progmeter.Stop();
                    progmeter.Dispose();

                    //Ištrinam zip failus, kurie buvo išarchyvuoti
                    foreach(string mydir in mydirs)
                    {
                        // Each extraction folder is deleted with everything in it; by now every
                        // reader has been disposed, so its files are no longer open.
                        if (System.IO.Directory.Exists(mydir)== true)
                        System.IO.Directory.Delete(mydir, true);
                    }
                }
                else
                {
                    //http://msdn.microsoft.com/en-us/library/system.windows.forms.messagebox.aspx
                    MessageBox.Show("SHP failai nerasti!", "Pranešimas",
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Information);
                }
            }
          
        }

       /// <summary>
       /// Lets the user pick hatches, polylines, multilines, blocks and points, and adds to model
       /// space an MText for each picked entity with string XData, listing one line per string.
       /// </summary>
       public void Xdata_MText()
        {
            // Get the current document and database, and start a transaction
            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = dwg.Editor;
            Database db = dwg.Database;

            // The OR group accepts any of the five entity types; the selection ignores all other
            // types.
            var sfil = new TypedValue[7]
            {
                         new TypedValue((int)DxfCode.Operator, "<OR"),
                         new TypedValue((int)DxfCode.Start, "LWpolyline"),
                         new TypedValue((int)DxfCode.Start, "Mline"),
                         new TypedValue((int)DxfCode.Start, "Insert"),
                         new TypedValue((int)DxfCode.Start, "Point"),
                         new TypedValue((int)DxfCode.Start, "Hatch"),
                         new TypedValue((int)DxfCode.Operator, "OR>")
            };
            var selectionFilter = new SelectionFilter(sfil);
            var selectionOptions = new PromptSelectionOptions();
            selectionOptions.MessageForAdding = "\nParink brūkšniavimus, polilinijas, multilinijas, blokus ir taškus: ";
            // GetSelection prompts with the message above and applies the filter; on cancel or an
            // empty pick nothing else is done.
            PromptSelectionResult psr = ed.GetSelection(selectionOptions, selectionFilter);

            if (psr.Status == PromptStatus.OK)
            {
                using (Transaction myT = db.TransactionManager.StartTransaction())
                {
                    BlockTable btable = (BlockTable)myT.GetObject(db.BlockTableId, OpenMode.ForRead);
                    // Model space is opened for write because the new MText objects are appended
                    // to it.
                    BlockTableRecord btr = (BlockTableRecord)myT.GetObject(btable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    SelectionSet selSet = psr.Value;

                    Entity ent;
                    foreach (SelectedObject so in selSet)
                    {
                        // Entities are only read; the new text is a separate object, and the
                        // picked entity is left unchanged.
                        ent = (Entity)myT.GetObject(so.ObjectId, OpenMode.ForRead);
                        // XData holds the data of every registered application on the entity; it
                        // is null when there is none.
                        ResultBuffer rb = ent.XData;

                        if (rb != null)
                        {
                            List<string> result = new List<string>();
                            // Holds the most recent application name; strings that come before any
                            // name get an empty prefix.
                            string resApp = "";
                            foreach (TypedValue rbData in rb)
                            {

                                switch (rbData.TypeCode)
                                {
                                    //string label
                                    case 1000:
                                        // Example: for XData APP1, "A", "B" the list becomes
                                        // "APP1=A" and "APP1=B". Reals, integers and other group
                                        // codes are not shown.
                                        result.Add(resApp + "=" + rbData.Value);
                                        break;
                                    //application name
                                    case 1001:
                                        // Group code 1001 starts a new application's block, so the
                                        // following strings are prefixed with this name.
                                        resApp = (rbData.Value.ToString());
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // An entity whose XData has no string values gets no MText.
                            if (result.Count > 0)
                            {
                                MText mt = new MText();
                                // The text copies the entity's layer, color, linetype and
                                // lineweight so it reads as part of the same object.
                                mt.Layer = ent.Layer;
                                mt.Color = ent.Color;
                                mt.Linetype = ent.Linetype;
                                mt.LineWeight = ent.LineWeight;
                                // Text height follows the drawing scale; e.g. Ltscale 2 gives
                                // height 1.
                                mt.TextHeight = db.Ltscale * 0.5;

                                // Lines are joined with \P, the MText paragraph break; e.g. three
                                // strings give "a\Pb\Pc", shown on three lines.
                                for (int c = 0; c < result.Count; c++)
                                {
                                    if (c == 0)
                                    {
                                        mt.Contents = result[c];
                                    }
                                    else
                                    {
                                        mt.Contents = mt.Contents + @"\P" + result[c];
                                    }
                                }

                                //Nustatinėjam teksto įterpimo tašką
                                switch (so.ObjectId.ObjectClass.DxfName)
                                {
                                    // For a hatch the label goes at the centre of its bounding
                                    // box.
                                    case "HATCH":
                                        Hatch h = (Hatch)ent;
                                        var hb = h.Bounds;
                                        var hbn = hb.Value;
                                        Point3d hc = hbn.MaxPoint;
                                        // v is half the vector from the maximum to the minimum
                                        // corner; e.g. max (10,10) and min (0,0) give v (-5,-5),
                                        // and max plus v is (5,5).
                                        Vector3d v = hc.GetVectorTo(hbn.MinPoint);
                                        v = v.DivideBy(2);
                                        hc = hbn.MaxPoint;
                                        var hpoint = hc.Add(v);
                                        mt.Location = hpoint;
                                        h.Dispose();
                                        break;
                                    case "LWPOLYLINE":
                                    case "MLINE":
                                        Polyline p;
                                        // A multiline is first converted to a polyline, so both
                                        // types can be measured the same way.
                                        if (so.ObjectId.ObjectClass.DxfName == "MLINE")
                                        {
                                            Mline m = (Mline)ent;
                                            p = MyExtensions.ToPolyline(m);
                                        }
                                        else
                                        {
                                            p = (Polyline)ent;
                                        }
                                        // The label goes at the point halfway along the path; e.g.
                                        // a length of 30 puts it 15 units from the start.
                                        double pac = p.Length / 2;
                                        var ppoint = p.GetPointAtDist(pac);
                                        mt.Location = ppoint;
                                        p.Dispose();
                                        break;
                                    // For a block reference the label goes at its insertion point.
                                    case "INSERT":
                                        BlockReference hidline = (BlockReference)ent;
                                        mt.Location = hidline.Position;
                                        hidline.Dispose();
                                        break;
                                    // For a point the label goes at the point's position.
                                    case "POINT":
                                        DBPoint dp = (DBPoint)ent;
                                        mt.Location = dp.Position;
                                        dp.Dispose();
                                        break;
                                    // For any other type the location is not set.
                                    default:
                                        break;
                                }

                                // The MText is appended and registered with the transaction so the
                                // commit below saves it.
                                btr.AppendEntity(mt);
                                myT.AddNewlyCreatedDBObject(mt, true);
                            }
                        }
                    }
                    // One commit saves the labels for all picked entities together.
                    myT.Commit();
                }
            }
        }
    }
}
