/*
 * Four editor commands on the active drawing. They rewrite a point block's altitude and reference
 * code from the pipe it touches, export hatch intersections with their extended data to CSV, place
 * cadastral attribute blocks over selected well blocks, and label an averaged pipe depth between
 * two pairs of altitude blocks. Each method prompts the user and does its drawing reads and writes
 * in one transaction whose Commit is its last step, so any early return disposes the transaction
 * uncommitted and leaves the drawing as it was. The methods share no fields; they work only
 * through the drawing, extension helpers and the static MyCommands and MyFunctions members.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using System.Text;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using ClipperLib;
using System.Windows.Forms;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Takes one point block and one pipe line, checks them in order, then writes a recomputed
        /// Altitude and a possibly changed Atskaita code back into the block. Every failed check
        /// prints a message and returns before Commit, so no attribute is changed unless all checks
        /// pass.
        /// </summary>
        public void ReverseAltitudeReading()
        {
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database dataBase = document.Database;
            Editor ed = document.Editor;
            PromptEntityOptions peo1 = new PromptEntityOptions("\nParink aukščio tašką: ");
            peo1.SetRejectMessage("\nKlaida! Parink bloką! ");
            // Passing false allows classes derived from BlockReference as well as BlockReference
            // itself.
            peo1.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult per1 = ed.GetEntity(peo1);
            // Anything other than OK, such as a cancel, ends the command before a transaction is
            // opened.
            if (per1.Status != PromptStatus.OK) { return; }

            using (Transaction acTrans = dataBase.TransactionManager.StartTransaction())
            {
                BlockReference blkRef1 = (BlockReference)acTrans.GetObject(per1.ObjectId, OpenMode.ForRead);
                string blkName = blkRef1.OriginName();
                // Attribute tags are looked up by exact key, so a block whose tag is spelled
                // differently fails the checks below.
                Dictionary<string, string> blkAtts = blkRef1.GetAllAttribRefValues(acTrans);
                if (!blkAtts.ContainsKey("Altitude"))
                {
                    ed.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! "); return;
                }
                string attValue1 = blkAtts["Altitude"];
                if (!attValue1.IsNumeric())
                {
                    ed.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! "); return;
                }
                // The written altitude later keeps this count of decimals, so the value is
                // rewritten with the precision of the text it replaces.
                int digitsAfterDecimal = MyFunctions.DigitsAfterDecimal(attValue1);
                string blkAttkaita = "";
                if (!blkAtts.ContainsKey("Atskaita"))
                {
                    ed.WriteMessage("\nBlokas neturi atributo „Atskaita“! Komanda nutraukta! "); return;
                }
                blkAttkaita = blkAtts["Atskaita"];
                // Only these four reference codes are accepted; any other text, including an empty
                // one, ends the command.
                if (blkAttkaita != "vv" && blkAttkaita != "va" && blkAttkaita != "avv" && blkAttkaita != "ava")
                {
                    ed.WriteMessage("\nBloko atributo „Atskaita“ reikšmė turi būti „vv“ arba „va“ arba „avv“ arba „ava“! Komanda nutraukta! ");  return;
                }
                // The same 0.001 is used for both point equality and vector equality in the touch
                // test below.
                Autodesk.AutoCAD.Geometry.Tolerance buffer = new Autodesk.AutoCAD.Geometry.Tolerance(0.001, 0.001);
                // The block's Z is dropped, so the touch test is purely in plan.
                Point2d point = blkRef1.Position.ToPoint2d();
                IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();

                PromptEntityOptions peo2 = new PromptEntityOptions("\nParink linijinį EO, išreiškiantį vamzdį: ");
                peo2.SetRejectMessage("\nKlaida! Parink poliliniją arba multiliniją! ");
                peo2.AddAllowedClass(typeof(Polyline), false);
                peo2.AddAllowedClass(typeof(Mline), false);
                PromptEntityResult per2 = ed.GetEntity(peo2);
                if (per2.Status != PromptStatus.OK) { return;  }
                ObjectId idPline = per2.ObjectId;
                string typeOfObjetct = idPline.ObjectClass.DxfName;
                Polyline pline;
                // A multiline is turned into a new polyline only so that it can be tested
                // geometrically. The original ObjectId, not this polyline, is what goes to
                // TIOentity below.
                if (typeOfObjetct == "MLINE") // paverčiu multileinija į polilinija, kurios kreivių tipas „standartinis“
                {
                    pline = idPline.GetAsNewPolyline(acTrans);
                }
                else
                {
                    pline = (Polyline)acTrans.GetObject(idPline, OpenMode.ForRead);
                }
                // The block's insertion point must lie on the pipe within the 0.001 tolerance. If
                // it does not, nothing is read from the pipe's data.
                if (!point.IsOnPolyline(pline, buffer))
                {
                    ed.WriteMessage("\nParinktas linijinis EO nesiliečia su aukščio tašku! Komanda nutraukta! "); return;
                }
                // The pipe's attached record is read here. A null TIOrow means the line has no
                // matching record, and the command stops.
                TIOentity EOpline2 = new TIOentity(idPline, acTrans, ref idPointsAnnotations, null, true);
                if (EOpline2.TIOrow == null)
                {
                    ed.WriteMessage("\nLaužtė, su kuria liečiasi aukščio taškas, nėra GKTR EO! Komanda nutraukta! ");
                    return;
                }
                // Both diameters must be present as keys; their values are only parsed inside
                // ReversePipeAltitudeReading.
                if (!EOpline2.XDATAValueCollection.ContainsKey("Diam_isor") || !EOpline2.XDATAValueCollection.ContainsKey("Diam_vid"))
                {
                    ed.WriteMessage("\nLinijinis EO neturi savybių „Diam_vid“ ir „Diam_isor“! Komanda nutraukta! ");
                    return;
                }
                string diam_isor = EOpline2.XDATAValueCollection["Diam_isor"];
                string diam_vid = EOpline2.XDATAValueCollection["Diam_vid"];
                // blkAttkaita is passed by ref, so after this call it holds the reference code
                // that is written back at the end. A false parseSuccess means the returned number
                // must not be used, so the command returns before any write.
                double correctedAltitude = MyFunctions.ReversePipeAltitudeReading(attValue1, ref blkAttkaita, diam_isor, diam_vid, out bool parseSuccess);
                if (!parseSuccess)
                {
                    ed.WriteMessage("\nVamzdžio išorinis ir / arba vidinis diametrai nėra skaičiai! Komanda nutraukta! ");
                    return;
                }
                // The attributes are opened for write only after every check has passed. The new
                // code is written together with the altitude, so the pair stays consistent.
                AttributeReference atributaiAtskaita = blkRef1.GetAttributeReference(acTrans, "Atskaita", OpenMode.ForWrite); atributaiAtskaita.TextString = blkAttkaita;
                AttributeReference atributaiAltitude = blkRef1.GetAttributeReference(acTrans, "Altitude", OpenMode.ForWrite); atributaiAltitude.TextString = correctedAltitude.AsString(digitsAfterDecimal);
                acTrans.Commit();
            }
        }
        /// <summary>
        /// Intersects one picked hatch with every hatch in the current space that lies on the layer
        /// of a second picked hatch. It draws each non-empty intersection as a new solid hatch on a
        /// dedicated layer and writes a CSV row per intersection, with the other hatch's extended
        /// data and the intersection area.
        /// </summary>
        public void GetAreaIntersectionsData()
        {
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = document.Editor;
            Database db = document.Database;
            
            // teritorijų sankirtos sluoksnio pavadinimas
            string ts_sluoksnis = "_Teritoriju_sankirtos";

            // choose teritorij polygon 1 for intersection - echo poligon, kuri dalyvaus sankirtoje
            PromptEntityOptions promptEntityOptionsTP = new PromptEntityOptions("\nParink teritoriją (brūkšniavimą): ");
            promptEntityOptionsTP.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            // Passing false also accepts classes derived from Hatch.
            promptEntityOptionsTP.AddAllowedClass(typeof(Hatch), false);
            PromptEntityResult promptEntityResultTP = ed.GetEntity(promptEntityOptionsTP); // get selection
            ObjectId polyId1 = promptEntityResultTP.ObjectId;
            if (promptEntityResultTP.Status != PromptStatus.OK) { return; }
            // choose teritorij polygon 2 for intersection - echo poligonas, pagal kurio sluoksnį filtruos duomenis
            PromptEntityOptions promptEntityOptionsTP2 = new PromptEntityOptions("\nParink vieną iš sankirtos teritorijų (brūkšniavimų) filtravimui pagal sluoksnį: ");
            promptEntityOptionsTP2.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            promptEntityOptionsTP2.AddAllowedClass(typeof(Hatch), false);
            PromptEntityResult promptEntityResultTP2 = ed.GetEntity(promptEntityOptionsTP2); // get selection
            ObjectId polyId2 = promptEntityResultTP2.ObjectId;
            if (promptEntityResultTP2.Status != PromptStatus.OK) { return; }

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                Hatch poly2 = (Hatch)acTrans.GetObject(polyId1, OpenMode.ForRead);
                Hatch poly22 = (Hatch)acTrans.GetObject(polyId2, OpenMode.ForRead);
                // Only this layer name is kept from the second pick. The filtered set includes the
                // second hatch itself, and the first hatch too when it shares that layer.
                string filtravimoSluoksnis = poly22.Layer;
                Clipper clipper = new Clipper();
                // The same factor must go to ToClippPaths and ToHatchLoops, so that integer
                // clipper coordinates convert back to drawing units unchanged.
                long clipperScale = 1000000000;

                // The subject outline is converted once and re-added for every candidate, because
                // Clear below empties both subject and clip.
                List<List<IntPoint>> poly2Path = poly2.ToClippPaths(clipperScale);

                BlockTableRecord currSpace = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                // Results of an earlier run are erased first, so only the intersections of this
                // run remain on the layer. This happens before the save dialog and is committed
                // even if the dialog is cancelled.
                foreach (ObjectId eo in currSpace)
                {
                    Entity e = (Entity)acTrans.GetObject(eo, OpenMode.ForRead);
                    if (e.Layer == ts_sluoksnis)
                    {
                        e.UpgradeOpen();
                        e.Erase();
                    }
                }

                // izvelgiu ant disko teritoriju sankirtu duomenu csv faila

                var utf8withoutBom = new System.Text.UTF8Encoding(false);
                // The short date follows the current culture's format, so the suggested file name
                // differs between machines.
                string nameToSave = "Teritoriju_sankirtos_duomenys_" + DateTime.Today.ToShortDateString();
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "CSV file|*.csv";
                sfd.Title = "Save CSV file";
                sfd.FileName = nameToSave;
                sfd.RestoreDirectory = true;
                // The dialog opens in the drawing's folder.
                sfd.InitialDirectory = System.IO.Path.GetDirectoryName(document.Name);
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Column names are the registered application names in the second hatch's
                    // extended data. They are kept in first-seen order without duplicates, so
                    // hatches are expected to share that hatch's set of names.
                    List<string> headeriaibase = new List<string>();
                    ResultBuffer headerRBuffer = poly22.XData;
                    if (headerRBuffer != null)
                    {
                        ResultBufferEnumerator headerRBufferEnum = headerRBuffer.GetEnumerator();
                        while (headerRBufferEnum.MoveNext())
                        {
                            TypedValue value = headerRBufferEnum.Current;
                            if (value.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                            {
                                string name = value.Value.ToString();
                                if (!headeriaibase.Contains(name))
                                {
                                    headeriaibase.Add(name);
                                }
                            }
                        }
                    }
                    // Each name is followed by a comma, and the area column closes the line. For
                    // names A and B the header is "A,B,SKAITOP2_SANKIRTOS_PLOTAS_m²".
                    string headerString = "";
                    for (int i = 0; i < headeriaibase.Count; i++)
                    {
                        if (i == 0)
                        {
                            headerString = headeriaibase[i] + ",";
                        }
                        else
                        {
                            headerString = headerString + headeriaibase[i] + ",";
                        }
                    }
                    headerString = headerString + "SKAITOP2_SANKIRTOS_PLOTAS_m²" + Environment.NewLine;

                    foreach (ObjectId eo in currSpace)
                    {
                        if (eo.ObjectClass.DxfName == "HATCH")
                        {
                            Hatch hatch1 = (Hatch)acTrans.GetObject(eo, OpenMode.ForRead);
                            if (hatch1.Layer == filtravimoSluoksnis)
                            {
                                // Clearing before each candidate keeps earlier clip paths from
                                // joining the next intersection.
                                clipper.Clear();
                                clipper.AddPaths(poly2Path, PolyType.ptSubject, true);
                                List<List<IntPoint>> polygon22Path = hatch1.ToClippPaths(clipperScale);
                                clipper.AddPaths(polygon22Path, PolyType.ptClip, true);
                                PolyTree solution = new PolyTree();
                                // With NonZero filling, overlapping or same-direction loops within
                                // one hatch count as filled rather than cancelling out.
                                clipper.Execute(ClipType.ctIntersection, solution, PolyFillType.pftNonZero);

                                // An empty result creates no hatch and no CSV row for this
                                // candidate.
                                if (solution.Total > 0)
                                {
                                    // hatch zonai suzymet is sluoksniu
                                    var clippLoops = solution.ToHatchLoops(out bool chatchisloop, clipperScale);
                                    Hatch teritSanZona = new Hatch();
                                    
                                    // The hatch is added to the space and the transaction before
                                    // loops are appended and before EvaluateHatch. The loops are
                                    // then built on a database-resident object.
                                    currSpace.AppendEntity(teritSanZona); acTrans.AddNewlyCreatedDBObject(teritSanZona, true);

                                    foreach (HatchLoop clippLoop in clippLoops) { teritSanZona.AppendLoop(clippLoop); }
                                    // Called for every intersection with color index 1 and the
                                    // continuous linetype. The new hatch takes its color,
                                    // lineweight and linetype from this layer.
                                    db.SetLayer(acTrans, ts_sluoksnis, 1, "continuous", -3, "Laikinas teritorijų sankirtų sluoksnis", false, false);

                                    teritSanZona.Layer = ts_sluoksnis;
                                    teritSanZona.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                                    teritSanZona.Transparency = new Transparency(50);
                                    teritSanZona.LineWeight = LineWeight.ByLayer; teritSanZona.ColorIndex = 256; teritSanZona.Linetype = "Continuous";
                                    teritSanZona.Associative = false;
                                    teritSanZona.HatchStyle = HatchStyle.Normal;
                                    // Evaluating after the pattern and loops are set gives the
                                    // hatch the geometry that its Area reads below.
                                    teritSanZona.EvaluateHatch(true);
                                    
                                    ResultBuffer rBuffer = hatch1.XData;
                                    if (rBuffer != null)
                                    {

                                        // Maps each registered application name to its last ASCII
                                        // string. A name with no string after it keeps an empty
                                        // value.
                                        Dictionary<string, string> pagrindDuomenys = new Dictionary<string, string>();
                                        string appName = "";
                                        ResultBufferEnumerator rBufferEnum = rBuffer.GetEnumerator();
                                        // Each registered application name opens a section, and
                                        // each ASCII string after it overwrites that section's
                                        // value, so only the last string is kept. Strings before
                                        // any application name, and non-string values, are
                                        // ignored. A value holding a comma, quote or line break
                                        // is written in quotes, with inner quotes doubled.
                                        while (rBufferEnum.MoveNext())
                                        {
                                            TypedValue value = rBufferEnum.Current;
                                            switch (value.TypeCode)
                                            {
                                                case (short)DxfCode.ExtendedDataAsciiString:

                                                    // appName starts empty and is not a key, so strings
                                                    // before the first application name are skipped.
                                                    if (pagrindDuomenys.ContainsKey(appName))
                                                    {
                                                        string sVal = value.Value.ToString();
                                                        if (sVal.Contains(",") || sVal.Contains("\"") || sVal.Contains("\n") || sVal.Contains("\r"))
                                                        {
                                                            sVal = "\"" + sVal.Replace("\"", "\"\"") + "\"";
                                                        }
                                                        pagrindDuomenys[appName] = sVal;
                                                    }
                                                    break;
                                                case (short)DxfCode.ExtendedDataRegAppName:
                                                    appName = value.Value.ToString();
                                                    if (!pagrindDuomenys.ContainsKey(appName)) { pagrindDuomenys.Add(appName, ""); }
                                                    break;
                                            }
                                        }
                                        // A hatch whose extended data holds no application name
                                        // adds no row, even though its intersection hatch was
                                        // drawn.
                                        if (pagrindDuomenys.Count > 0)
                                        {
                                            string dataForEclipseIntersectionDataBase = "";
                                            // Values follow the header order, and a missing name
                                            // gives an empty cell. With headers A and B, a hatch
                                            // holding only A = x,y and an area of 12.5 gives
                                            // "\"x,y\",,12.500" if AsString(3) formats three
                                            // decimals.
                                            for (int i = 0; i < headeriaibase.Count; i++)
                                            {
                                                string header = headeriaibase[i];
                                                string value = "";
                                                if (pagrindDuomenys.ContainsKey(header)) { value = pagrindDuomenys[header]; }
                                                if (i == 0)
                                                {
                                                    dataForEclipseIntersectionDataBase = value + ",";
                                                }
                                                else
                                                {
                                                    dataForEclipseIntersectionDataBase = dataForEclipseIntersectionDataBase + value + ",";
                                                }
                                            }
                                            dataForEclipseIntersectionDataBase = dataForEclipseIntersectionDataBase + teritSanZona.Area.AsString(3) + Environment.NewLine;
                                            // Rows are appended to the header text, and the whole
                                            // file is written once after the loop.
                                            headerString += dataForEclipseIntersectionDataBase;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The encoding object was created with false, so the file is UTF-8 with no
                    // byte-order mark.
                    File.WriteAllText(sfd.FileName, headerString, utf8withoutBom);
                }
                // Commit keeps the erased old intersections and the new hatches whether or not a
                // file was saved.
                acTrans.Commit();
            }
        }
        /// <summary>
        /// Lets the user select block references whose names are in the card-name set, and places
        /// over each one a new NuotSalinTinkl_Sulinys block. The new block's attributes are filled
        /// from data read from the selected block.
        /// </summary>
        public void SKADA_3x09_Duomenys()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            HashSet<string> GKTRsulinioPavadinimai = MyCommands.DataSet.TIO.CardNamesList;
            // The filter needs three openers, one block-name entry per card name and two closers.
            // For 2 names the length is 7: openers at 0 to 2, names at 3 and 4, OR> at 5 and AND>
            // at 6.
            TypedValue[] acTypValAr = new TypedValue[GKTRsulinioPavadinimai.Count + 5];
            acTypValAr.SetValue(new TypedValue(-4, "<AND"), 0); // logical AND
            acTypValAr.SetValue(new TypedValue(0, "INSERT"), 1);
            acTypValAr.SetValue(new TypedValue(-4, "<OR"), 2); // logical OR
            // i starts at the "<OR" index and is incremented before each write, so the first name
            // lands right after the opener.
            int i = 2;
            foreach (string kortele in GKTRsulinioPavadinimai)
            {
                i++;
                acTypValAr.SetValue(new TypedValue(2, kortele), i);
            }
            acTypValAr.SetValue(new TypedValue(-4, "OR>"), i + 1);
            acTypValAr.SetValue(new TypedValue(-4, "AND>"), i + 2);

            PromptSelectionOptions selectionOptions = new PromptSelectionOptions();
            selectionOptions.MessageForAdding = "\nParink EO „Šulinį / kamerą aprašantis taškas“ (įvesk _ALL visiems): ";
            SelectionFilter selectionFilter = new SelectionFilter(acTypValAr);

            // The selection holds only INSERT entities whose block name matches one of the card
            // names.
            PromptSelectionResult selectedS = ed.GetSelection(selectionOptions, selectionFilter);
            if (selectedS.Status != PromptStatus.OK) { return; }

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                BlockTable blkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                BlockTableRecord blkTblRec = (BlockTableRecord)db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                // The layer is prepared once, before the loop.
                db.SetLayer(acTrans, "pazymejimai_NuotSalinTinkl", 7, "continuous", -3, "Nuotekų šalinimo tinklo kadastro duomenys", true, false);
                string blockName = "NuotSalinTinkl_Sulinys";
                foreach (SelectedObject selObj in selectedS.Value)
                {
                    ObjectId selObjID = selObj.ObjectId;
                    BlockReference blkRef = (BlockReference)acTrans.GetObject(selObjID, OpenMode.ForRead);
                    // pasiemu duomenis, kuriuos desim i atributus
                    KadastroDuomenys3x09 currKadDuom = new KadastroDuomenys3x09(blkRef, acTrans);
                    // Has is checked on every pass, so the definition is copied from the template
                    // database only for the first selected block that finds it missing.
                    if (!blkTbl.Has(blockName)) { db.CopyReplaceBlockFromTemplateDatabase(acTrans, blockName, MyCommands.SKadaTemplateDatabase); } // tikrinu ar yra blokas jau perkeltas į brėžinio failą, jei ne tai perkeliu jį iš SKadaTemplateDatabase
                    ObjectId blkDefId = blkTbl[blockName];
                    BlockTableRecord blkDef = (BlockTableRecord)acTrans.GetObject(blkDefId, OpenMode.ForRead);
                    // The new reference sits at the same insertion point as the selected one, with
                    // a uniform scale equal to the drawing's LTSCALE. The selected block is left
                    // in place.
                    BlockReference br = new BlockReference(blkRef.Position, blkDef.ObjectId)
                    {
                        ScaleFactors = new Scale3d(db.Ltscale)
                    };
                    br.SetDatabaseDefaults();
                    blkTblRec.AppendEntity(br);
                    acTrans.AddNewlyCreatedDBObject(br, true);
                    // Attribute references must be appended from the definition before
                    // FillAttribRefValues2020 can set their values.
                    br.NewBlockRefAppendAttribFromBlockDef(acTrans, blkDef);
                    br.FillAttribRefValues2020(acTrans, currKadDuom.ToDataDictionary(), null);
                }
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Reads four Altitude values from four picked blocks, averages the two differences, and
        /// puts a depth label halfway between the first and third picks. Any cancel, missing
        /// Altitude attribute or non-numeric value returns silently, with no message and no commit.
        /// </summary>
        public void SKADA_VamzdynoGylis()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                string altitudeAttrTag = "Altitude";
                PromptEntityOptions peo1 = new PromptEntityOptions("\nParink vamzdžio pradžios aukščio tašką: ");
                peo1.SetRejectMessage("\nParink tik bloką! ");
                // true makes the match exact, so classes derived from BlockReference are rejected.
                peo1.AddAllowedClass(typeof(BlockReference), true);
                PromptEntityResult per1 = ed.GetEntity(peo1);
                if (per1.Status != PromptStatus.OK) { return; }
                BlockReference altitudeBlRef1 = (BlockReference)acTrans.GetObject(per1.ObjectId, OpenMode.ForRead);
                AttributeReference atribute = altitudeBlRef1.GetAttributeReference(acTrans, altitudeAttrTag, OpenMode.ForRead);
                if (atribute == null) { return; }
                string blRefTextString = atribute.TextString;
                if (!blRefTextString.IsNumeric()) { return; }
                // The parse flag is discarded because IsNumeric has already accepted the text.
                double aukstis1 = blRefTextString.ToMyDouble(out _);
                // The same options object is reused for all four picks; only the message changes,
                // and the reject message and allowed class stay.
                peo1.Message = "\nParink vamzdžio pradžios žemės paviršiaus aukščio tašką: ";
                per1 = ed.GetEntity(peo1);
                if (per1.Status != PromptStatus.OK) { return; }
                BlockReference zemPavrAukstisBlRef1 = (BlockReference)acTrans.GetObject(per1.ObjectId, OpenMode.ForRead);
                AttributeReference atribute2 = zemPavrAukstisBlRef1.GetAttributeReference(acTrans, altitudeAttrTag, OpenMode.ForRead);
                if (atribute2 == null) { return; }
                string blRef2TextString = atribute2.TextString;
                if (!blRef2TextString.IsNumeric()) { return; }
                double aukstis2 = blRef2TextString.ToMyDouble(out _);
                peo1.Message = "\nParink vamzdžio galo aukščio tašką: ";
                per1 = ed.GetEntity(peo1);
                if (per1.Status != PromptStatus.OK) { return; }
                BlockReference altitudeBlRef3 = (BlockReference)acTrans.GetObject(per1.ObjectId, OpenMode.ForRead);
                AttributeReference atribute3 = altitudeBlRef3.GetAttributeReference(acTrans, altitudeAttrTag, OpenMode.ForRead);
                if (atribute3 == null) { return; }
                string blRef3TextString = atribute3.TextString;
                if (!blRef3TextString.IsNumeric()) { return; }
                double aukstis3 = blRef3TextString.ToMyDouble(out _);
                peo1.Message = "\nParink vamzdžio galo žemės paviršiaus aukščio tašką: ";
                per1 = ed.GetEntity(peo1);
                if (per1.Status != PromptStatus.OK) { return; }
                BlockReference zemPavrAukstisBlRef4 = (BlockReference)acTrans.GetObject(per1.ObjectId, OpenMode.ForRead);
                AttributeReference atribute4 = zemPavrAukstisBlRef4.GetAttributeReference(acTrans, altitudeAttrTag, OpenMode.ForRead);
                if (atribute4 == null) { return; }
                string blRef4TextString = atribute4.TextString;
                if (!blRef4TextString.IsNumeric()) { return; }
                double aukstis4 = blRef4TextString.ToMyDouble(out _);
                // Each pipe end gives one difference (second pick minus first, fourth minus
                // third), and the two are averaged. For 10.20, 12.00, 9.80 and 11.90 this is (1.80
                // + 2.10) / 2 = 1.95.
                double vamzdynoGylis = ((aukstis2 - aukstis1) + (aukstis4 - aukstis3)) / 2;
                BlockTable blkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                BlockTableRecord spaceBlRec = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                db.SetLayer(acTrans, "_SKADA_VAMZDYNU_GYLIAI", 7, "continuous", -3, "Vamzdynų gyliai", true, false);
                DBText newPoiTextGylis = new DBText();
                newPoiTextGylis.SetDatabaseDefaults();
                newPoiTextGylis.ColorIndex = 256; newPoiTextGylis.Linetype = "ByLayer"; newPoiTextGylis.LineWeight = LineWeight.ByLayer;
                // Text height follows LTSCALE. The position is the first pick plus half the vector
                // to the third pick, for example (0,0,0) and (10,4,0) give (5,2,0). The second and
                // fourth picks give only their values.
                newPoiTextGylis.Height = db.Ltscale; newPoiTextGylis.TextString = "gylis = " + vamzdynoGylis.AsString(2); newPoiTextGylis.Position = altitudeBlRef1.Position.Add((altitudeBlRef1.Position.GetVectorTo(altitudeBlRef3.Position)).DivideBy(2));
                // The label is added to the current space and registered with the transaction. It
                // is kept only by the Commit that follows.
                spaceBlRec.AppendEntity(newPoiTextGylis); acTrans.AddNewlyCreatedDBObject(newPoiTextGylis, true);
                acTrans.Commit();
            }
        }
    }
}
