/*
 * Exports the active drawing's model space into a new DWG built from a template that sits beside
 * the assembly, keeping only entities whose attached data row carries a qualifying code. After the
 * user picks an output path, optionally enters a qualification number and decides whether "0001"
 * and "_XY" objects go too, the method reads the template into a separate database and makes it
 * the working database. It then walks the source model space in a read transaction that encloses a
 * write transaction on the template database. Block references, polylines, multilines, hatches and
 * single-line texts are recreated on the layer named by their code, and block references may also
 * gain attribute values, hidden attributes and copied polylines. The result is saved to the chosen
 * path, opened as the active document and summarised with per-kind counts, and a finally block
 * restores the working database and disposes the template database.
 */
using MailKit;
using MimeKit;
using System;
using System.Data.SqlClient;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Whole export runs in this one method: dialog, two prompts, template load, copy loop,
        /// save, reopen and report, in that order; cancelling the dialog ends it with nothing
        /// changed.
        /// </summary>
        public void CreateEDRbySTtemplate()
        {
            // Kept so the saved result can be opened through the same document manager at the end.
            ZwSoft.ZwCAD.ApplicationServices.DocumentCollection dm = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager;
            ZwSoft.ZwCAD.ApplicationServices.Document adoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.EditorInput.Editor ed = adoc.Editor;
            // Source database; it is only opened for read, and it becomes the working database
            // again before the result is saved.
            ZwSoft.ZwCAD.DatabaseServices.Database db = adoc.Database;

            // Create SaveFileDialog  
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            // Starts the dialog in the folder of the current drawing, so the export lands next to
            // its source by default.
            dlg.InitialDirectory = System.IO.Path.GetDirectoryName(adoc.Name);

            System.DateTime dt = System.DateTime.Now;
            // Date and time parts are joined without zero padding, so hour 9, minute 5 and second
            // 7 give "957" after the dash.
            dlg.FileName = "EDR_st" + dt.Year + dt.Month + dt.Day + "-" + dt.Hour + dt.Minute + dt.Second;
            // Set filter for file extension and default file extension  
            dlg.Filter = "Brėžinys|*.dwg";
            // Set dialog title  
            dlg.Title = "EDR pagal „SkaiTopas“ šabloną";

            // Display SaveFileDialog by calling ShowDialog method  
            System.Nullable<bool> result = dlg.ShowDialog();

            // Continue only when a file name was chosen
            if (result == true && true)
            {
                // Open document
                ZwSoft.ZwCAD.ApplicationServices.Document doc1;

                // The lock is held across the prompts, both transactions, the save and the opening
                // of the new document.
                using (adoc.LockDocument())
                {
                    // Attribute tag that receives the qualification number on exported blocks.
                    string myQualNr = "Kval_nr";
                    // Stays empty unless a valid number is entered; the attribute step near the
                    // end of the INSERT case checks its length.
                    string myKvalificationFullNumber = "";
                    // AllowNone lets a bare Enter end the prompt without a number; the limits keep
                    // the accepted number between 1 and 9999.
                    ZwSoft.ZwCAD.EditorInput.PromptIntegerOptions pKvalNr = new ZwSoft.ZwCAD.EditorInput.PromptIntegerOptions("\nGeodezininko kvalifikacijos pažymėjimo Nr. 1GKV-(spausk ENTER tuščiai reikšmei): ")
                    {
                        UpperLimit = 9999,
                        LowerLimit = 1,
                        AllowNone = true
                    };
                    ZwSoft.ZwCAD.EditorInput.PromptIntegerResult rKvalNr = ed.GetInteger(pKvalNr);

                    // Any status other than OK, including a bare Enter or a cancel, leaves the
                    // number empty and skips the attribute step.
                    if (rKvalNr.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                    {
                        // For example, entering 123 gives "1GKV-123".
                        myKvalificationFullNumber = "1GKV-" + rKvalNr.Value;
                    }

                    // When true, entities coded "0001" or "_XY" pass the filter too, and "_XY"
                    // ones are moved to layer "2801".
                    bool doCopyPointsToLayer2801 = false;
                    ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions pOpts = new ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions("")
                    {
                        Message = "Ar eksportuoti EO „0001“ → „0001“ ir „_XY“ → „2801“? ",
                    };
                    pOpts.Keywords.Add("Taip");
                    pOpts.Keywords.Add("Ne");
                    // "Ne" is offered as the default keyword.
                    pOpts.Keywords.Default = "Ne";

                    ZwSoft.ZwCAD.EditorInput.PromptResult pKeyRes =
                        ed.GetKeywords(pOpts);
                    // Only an OK result with the keyword "Taip" turns the flag on; anything else
                    // leaves it false.
                    if (pKeyRes.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK
                        && pKeyRes.StringResult == "Taip")
                        doCopyPointsToLayer2801 = true;


                    IdPointsAnnotations measuredPointAnnotationIDs = new IdPointsAnnotations();

                    // Read before the working database is switched, so the template copy can take
                    // the source's linetype scale.
                    double ltscale = db.Ltscale;
                    // Starts as an empty database with no document attached; ReadDwgFile below
                    // fills it from the template.
                    ZwSoft.ZwCAD.DatabaseServices.Database xrefdb =
                              new ZwSoft.ZwCAD.DatabaseServices.Database(false, true);
                    // The finally block puts the working database back and disposes the template
                    // database even when any step below throws.
                    try
                    {

                    // Block, layer, linetype and pattern names used below are looked up in this
                    // template, so it must define them.
                    string fileName = System.IO.Path.Combine(
                        MyCommands.MyAssemblyPath, "SkaiTopas2_GKTR_3.01.2023_export_TIIIS.dwt");
                    xrefdb.ReadDwgFile(fileName,
                        System.IO.FileShare.Read, true, null);

                    // we're done with this file, so let's close it
                    // (not doing that could cause a sharing violation
                    // later on), but let's be sure not to close and
                    // discard any changes made to the database...
                    xrefdb.CloseInput(true);

                    // change the working database

                    ZwSoft.ZwCAD.DatabaseServices.
                        HostApplicationServices.WorkingDatabase = xrefdb;
                    // Copies LTSCALE so dashed linetypes in the export scale as they did in the
                    // source.
                    xrefdb.Ltscale = ltscale;
                    // Matched entities, counted before the switch, so it also includes ones later
                    // skipped for an unknown block or unhandled class.
                    int totalCounter = 0;
                    // Every model-space entity seen, matched or not.
                    int modelSpaceCounter = 0;
                    // Only block references whose block exists in the template; these four
                    // per-kind counters add up to the "moved" figure in the report.
                    int TIOsCounter = 0;
                    int linesCounter = 0;
                    int hatchesCounter = 0;
                    int textsCounter = 0;

                    // The outer transaction reads the source; it encloses the inner one so source
                    // objects stay open while copies are written.
                    using (ZwSoft.ZwCAD.DatabaseServices.Transaction otherTr = db.TransactionManager.StartTransaction())
                    {
                        ZwSoft.ZwCAD.DatabaseServices.BlockTable bt =
                                (ZwSoft.ZwCAD.DatabaseServices.BlockTable)otherTr.GetObject(
                                    db.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead, false);

                        // Open the Block table record Model space for read
                        ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord btr =
                            (ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord)otherTr.GetObject(
                                            bt[ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord.ModelSpace],
                                            ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);

                        // The inner transaction on the template database owns every new entity; it
                        // is committed before the outer one.
                        using (ZwSoft.ZwCAD.DatabaseServices.Transaction otherTrInnner = xrefdb.TransactionManager.StartTransaction())
                        {
                            ZwSoft.ZwCAD.DatabaseServices.BlockTable bt2 =
                                    (ZwSoft.ZwCAD.DatabaseServices.BlockTable)otherTrInnner.GetObject(
                                        xrefdb.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead, false);

                            // Opened for write because every exported entity is appended to this
                            // model space.
                            ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord btr2 =
                                (ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord)otherTrInnner.GetObject(
                                    bt2[ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord.ModelSpace],
                                    ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

                            // One text style in the output database, applied to all copied texts
                            // and attributes whatever style the source used.
                            var outTextStyleID = MyExtensions.CreateTextStyle_TimesNewRoman(xrefdb, otherTrInnner);

                            foreach (ObjectId id in btr.Cast<ObjectId>())
                            {
                                // A null row means the entity has no attached data and is skipped
                                // without being counted as matched.
                                SkaiTopasDataSet.TIO_Row tioRow1 = MyExtensions.GetTIOrow(id, otherTr);

                                modelSpaceCounter++;
                                if (tioRow1 != null)
                                {
                                    string objClass = id.ObjectClass.DxfName;

                                    string tio_Kodas = tioRow1.Kodas;

                                    bool tio_kodas_XY = tio_Kodas=="_XY";
                                    bool tio_kodas_zero001 = tio_Kodas=="0001";
                                    // A numeric code above 2000 always passes, e.g. "2801"; "0001"
                                    // parses to 1 and falls to the else branch, which passes it
                                    // only when the user chose "Taip".
                                    if (tio_Kodas.IsNumeric() && tio_Kodas.ToMyInteger(out bool correctKodas) is int kodas_code
                                        && kodas_code > 2000)
                                    {
                                        // A TEXT entity passes only if its row marks its geometric
                                        // element as text; other TEXT entities are skipped before
                                        // counting.
                                        if (objClass == "TEXT" && tioRow1.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.Tekstas)
                                            continue;
                                        else
                                            totalCounter++;
                                    }
                                    else
                                    {
                                        // Non-numeric or low codes pass only for "0001" or "_XY"
                                        // with the flag on; every other code skips the entity.
                                        if (tio_kodas_zero001 && doCopyPointsToLayer2801)
                                            totalCounter++;
                                        else if (tio_kodas_XY && doCopyPointsToLayer2801)
                                                totalCounter++;
                                        else
                                            continue;
                                    }

                                    // Only block references, lightweight polylines, multilines,
                                    // hatches and texts are copied; other classes fall to default
                                    // and are dropped.
                                    switch (objClass)
                                    {
                                        case "INSERT":

                                            // process the block insert
                                            ZwSoft.ZwCAD.DatabaseServices.BlockReference blkRef =
                                                       (ZwSoft.ZwCAD.DatabaseServices.BlockReference)otherTr.GetObject(
                                                            id, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                                            // The block name is the code itself, so a reference
                                            // whose code has no block in the template is skipped
                                            // and not counted in TIOsCounter.
                                            string blkName = tio_Kodas;
                                            if (!bt2.Has(blkName))
                                                continue;

                                            TIOsCounter++;
                                            // Collects the source reference's dynamic properties,
                                            // attribute parameters and transform used further
                                            // down.
                                            BlockRefParameters blkrefParams = new BlockRefParameters(blkRef, otherTr);

                                            ObjectId idOfBt2 = bt2[blkName];
                                                


                                            BlockTableRecord blkrecOfBt2 = (BlockTableRecord)otherTrInnner.GetObject(idOfBt2, OpenMode.ForRead);

                                            // Tags defined on the template block decide which
                                            // source attribute values can be carried over and
                                            // whether a Kval_nr attribute already exists.
                                            var atrefTags = MyExtensions.GetAttributeTags(blkrecOfBt2, otherTrInnner);

                                            // there's still work to do to make a truly
                                            // independent block copy (in this case, we would
                                            // need to iterate the whole block definition, but
                                            // creating new objects as we go to ensure all
                                            // objects in the block table record are cloned),
                                            // but this will at least get you a reference in it

                                            ZwSoft.ZwCAD.DatabaseServices.BlockReference newBlkRef =
                                                new ZwSoft.ZwCAD.DatabaseServices.BlockReference(blkRef.Position, bt2[blkName])
                                                {
                                                    Rotation = blkRef.Rotation,
                                                    ScaleFactors = blkRef.ScaleFactors
                                                };

                                            // "_XY" points go to layer "2801"; every other code,
                                            // "0001" included, stays on the layer named after it.
                                            if (tio_kodas_XY)
                                                newBlkRef.Layer = "2801";
                                            else
                                                newBlkRef.Layer = tio_Kodas;

                                            newBlkRef.ColorIndex = blkRef.ColorIndex;
                                            newBlkRef.LineWeight = blkRef.LineWeight;

                                            btr2.AppendEntity(newBlkRef);
                                            otherTrInnner.AddNewlyCreatedDBObject(newBlkRef, true);
                                            // Set only after the reference is in the output
                                            // database, so the name is resolved against that
                                            // database's linetypes.
                                            newBlkRef.Linetype = blkRef.Linetype;
                                            // Adds attribute references from the template
                                            // definition; this must come before the attribute loop
                                            // below, which fetches them by tag.
                                            newBlkRef.NewBlockRefAppendAttribFromBlockDef(otherTrInnner, blkrecOfBt2);

                                            // skaitliukai virsūnių
                                            bool co = false;
                                            // co, set only by a "+ nuo" value, triggers the
                                            // polyline copy and keeps Nuolydis visible; cp, set by
                                            // "+ nuo" or "+ L=", keeps Ilgis visible. Both stay
                                            // false for other blocks.
                                            bool cp = false;


                                            // Only block names in this list get the visibility
                                            // check; for the rest co and cp stay false, so their
                                            // Nuolydis and Ilgis attributes get hidden.
                                            bool isslopeIdPoint = MyCommands.DataSet.TIO.SlopeIdPointNamesList.Contains(blkName);

                                            if (isslopeIdPoint)
                                            {
                                                bool hasNuolydis = atrefTags.Contains("Nuolydis");

                                                // The check needs both a Nuolydis tag in the
                                                // template block and a dynamic source reference.
                                                if (hasNuolydis && blkrefParams.IsDynamicBlock)
                                                {
                                                    var blkRefDynPropColl = blkrefParams.BlockRefDynPropColl;
                                                    // Only the first "Matomumas" property matters: the
                                                    // loop breaks on it whatever its value, and "Origin"
                                                    // and other properties are passed over.
                                                    foreach (DynamicBlockReferenceProperty pr in blkRefDynPropColl)
                                                    {
                                                        if (pr.PropertyName != "Origin")
                                                        {
                                                            if (pr.PropertyName == "Matomumas")
                                                            {
                                                                // For example "+ nuo 2%" sets both flags, "+ L=5"
                                                                // sets only cp, and any other value leaves both
                                                                // false.
                                                                if (pr.Value.ToString().StartsWith("+ nuo"))
                                                                {
                                                                    co = true;
                                                                    cp = true;
                                                                    break;
                                                                }
                                                                else if (pr.Value.ToString().StartsWith("+ L="))
                                                                {
                                                                    cp = true;
                                                                    break;
                                                                }
                                                                else
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                }

                                                // When co is set, lightweight polylines drawn
                                                // directly in the source block definition are copied
                                                // into model space as standalone geometry.
                                                if (co)
                                                {
                                                    // Reads the definition the source reference points
                                                    // at, not the template's block of the same name.
                                                    var origBlkRecID = blkRef.BlockTableRecord;
                                                    BlockTableRecord btr22 = (BlockTableRecord)otherTr.GetObject(
                                                      origBlkRecID,
                                                      OpenMode.ForRead);

                                                    foreach (ObjectId origBlkRecObjID in btr22)
                                                    {
                                                        if (origBlkRecObjID.ObjectClass.DxfName == "LWPOLYLINE")
                                                        {
                                                            Polyline polyOld = (Polyline)otherTr.GetObject(origBlkRecObjID, OpenMode.ForRead);

                                                            // skaitliukai virsūnių
                                                            Polyline newPoly = new Polyline();

                                                            // Vertices are added at their own index, so order,
                                                            // bulges and start and end widths match the source.
                                                            for (int j = 0; j < polyOld.NumberOfVertices; j++)
                                                            {
                                                                newPoly.AddVertexAt(j, polyOld.GetPoint2dAt(j), polyOld.GetBulgeAt(j), polyOld.GetStartWidthAt(j), polyOld.GetEndWidthAt(j));
                                                            }
                                                            newPoly.Layer = "0001";
                                                            newPoly.ColorIndex = newBlkRef.ColorIndex;
                                                            newPoly.LinetypeScale = 1;
                                                            // Zeroed before the transform, so the copy's final
                                                            // elevation comes from the block transform alone.
                                                            newPoly.Elevation = 0;
                                                            newPoly.LineWeight = newBlkRef.LineWeight;

                                                            // Maps the polyline from block coordinates to world
                                                            // coordinates using the source reference's position,
                                                            // rotation and scale.
                                                            newPoly.TransformBy(blkrefParams.BlockTransform);

                                                            btr2.AppendEntity(newPoly);
                                                            otherTrInnner.AddNewlyCreatedDBObject(newPoly, true);
                                                            // Set after the polyline joins the output database,
                                                            // so "0001" must exist as a linetype in the
                                                            // template.
                                                            newPoly.Linetype = "0001";
                                                        }
                                                    }
                                                }

                                            }

                                            // "_XY" references take all their parameters in one
                                            // call and skip the per-tag copy and the
                                            // qualification-number step.
                                            if (tio_kodas_XY)
                                                newBlkRef.SetByParameters(otherTrInnner, blkrefParams, null);
                                            else
                                                foreach (var atrefTag in blkrefParams.AttribRefParams.Keys)
                                                {
                                                    // Source attributes whose tag is missing from the
                                                    // template block are dropped.
                                                    if (atrefTags.Contains(atrefTag))
                                                    {
                                                        var atref = newBlkRef.GetAttributeReference(otherTrInnner, atrefTag, OpenMode.ForWrite);
                                                        var atpar =  blkrefParams.AttribRefParams[atrefTag];
                                                        atpar.SetAttributeReferenceParameters(atref);
                                                        // Applied after the copied parameters, so the shared
                                                        // output style wins over any style they carry.
                                                        atref.TextStyleId = outTextStyleID;

                                                        // When co is false, Nuolydis is forced hidden; when
                                                        // co is true, the visibility from the copied
                                                        // parameters is kept. Ilgis follows cp the same way.
                                                        if (atrefTag == "Nuolydis" && !co)
                                                        {
                                                            // apsauga nuo nunuolydžių skaitliukų
                                                            atref.Invisible = !co;
                                                        }

                                                        if (atrefTag == "Ilgis" && !cp)
                                                        {
                                                            // apsauga nuo nunuolydžių skaitliukų
                                                            atref.Invisible = !cp;
                                                        }
                                                    }
                                                }
                                            // visi 2801 šichtoj elementai
                                            if (myKvalificationFullNumber.Length > 0
                                                && !tio_kodas_XY && !tio_kodas_zero001)
                                            {
                                                // Runs only when a number was entered, and never for
                                                // "_XY" or "0001"; an existing Kval_nr attribute
                                                // gets the value, otherwise a hidden one is created.
                                                if (atrefTags.Contains(myQualNr))
                                                {
                                                    var atref2 = newBlkRef.GetAttributeReference(otherTrInnner, myQualNr, OpenMode.ForWrite);
                                                    atref2.TextString = myKvalificationFullNumber;
                                                }
                                                else
                                                {
                                                    // The new attribute gets a fixed position of (0.1,
                                                    // -0.3) and is 0.2 high with width factor 0.8,
                                                    // whatever the reference's own placement.
                                                    AttributeReference itsKval_nr = new AttributeReference()
                                                    {
                                                        Position = new Point3d(0.1, -0.3, 0),
                                                        TextString = myKvalificationFullNumber,
                                                        Tag = myQualNr,
                                                        TextStyleId = outTextStyleID
                                                    };
                                                    // Appended to the reference first and then
                                                    // registered with the transaction; layer, linetype
                                                    // and other properties are set once it belongs to
                                                    // the database.
                                                    newBlkRef.AttributeCollection.AppendAttribute(itsKval_nr);
                                                    otherTrInnner.AddNewlyCreatedDBObject(itsKval_nr, true);
                                                    itsKval_nr.Layer = "0";
                                                    itsKval_nr.ColorIndex = 0; // by block
                                                    itsKval_nr.Linetype = "ByBlock";
                                                    itsKval_nr.LinetypeScale = 1;
                                                    itsKval_nr.LineWeight = LineWeight.ByBlock;
                                                    itsKval_nr.Annotative = ZwSoft.ZwCAD.DatabaseServices.AnnotativeStates.True;
                                                    itsKval_nr.Justify = AttachmentPoint.BaseLeft;
                                                    itsKval_nr.Height = 0.2;
                                                    itsKval_nr.Rotation = 0.0;
                                                    itsKval_nr.WidthFactor = 0.8;
                                                    itsKval_nr.Oblique = 0;
                                                    // Hidden, so the number is stored in the drawing
                                                    // without being shown.
                                                    itsKval_nr.Invisible = true;
                                                    itsKval_nr.LockPositionInBlock = false;
                                                }
                                            }

                                            break;
                                        case "LWPOLYLINE":
                                        case "MLINE":
                                            // "ByLayer" is only a starting value; both branches
                                            // below replace it.
                                            string blkLineType = "ByLayer";
                                            Polyline poly;
                                            // A multiline is turned into a polyline for its
                                            // vertices, but its linetype is read from the
                                            // multiline itself.
                                            if (objClass == "MLINE")
                                            {
                                                Mline blkMline = (Mline)otherTr.GetObject(id, OpenMode.ForRead);
                                                blkLineType = blkMline.Linetype;
                                                poly = blkMline.ToPolyline();
                                            }
                                            else
                                            {
                                                poly = (Polyline)otherTr.GetObject(id, OpenMode.ForRead);
                                                blkLineType = poly.Linetype;
                                            }

                                            linesCounter++;

                                            // process lwpolines or mlines
                                            Polyline newPoly1 = new Polyline();

                                            // Copies vertices with bulges and widths in order;
                                            // Closed is copied next, so closed outlines stay
                                            // closed.
                                            for (int j = 0; j < poly.NumberOfVertices; j++)
                                            {
                                                newPoly1.AddVertexAt(j, poly.GetPoint2dAt(j), poly.GetBulgeAt(j), poly.GetStartWidthAt(j), poly.GetEndWidthAt(j));
                                            }
                                            newPoly1.Closed = poly.Closed;
                                            // Same check as tio_kodas_XY: "_XY" goes to "2801",
                                            // every other code to its own layer.
                                            if (tio_Kodas== "_XY")
                                                newPoly1.Layer = "2801";
                                            else
                                                newPoly1.Layer = tio_Kodas;

                                            newPoly1.ColorIndex = poly.ColorIndex;
                                            newPoly1.LinetypeScale = poly.LinetypeScale;
                                            newPoly1.Plinegen = poly.Plinegen;
                                            newPoly1.Elevation = poly.Elevation;
                                            newPoly1.LineWeight = poly.LineWeight;

                                            btr2.AppendEntity(newPoly1);
                                            otherTrInnner.AddNewlyCreatedDBObject(newPoly1, true);
                                            // Set after appending, so the source linetype name
                                            // must exist in the template.
                                            newPoly1.Linetype = blkLineType;

                                            break;
                                        case "HATCH":

                                            Hatch blkHatch = (Hatch)otherTr.GetObject(id, OpenMode.ForRead);
                                            hatchesCounter++;

                                            // The new hatch is added to model space before its
                                            // properties and loops are set.
                                            Hatch newHatch = new Hatch();

                                            btr2.AppendEntity(newHatch);
                                            otherTrInnner.AddNewlyCreatedDBObject(newHatch, true);

                                            newHatch.Layer = tio_kodas_XY ? "2801" : tio_Kodas;

                                            // The source linetype is copied only when it is not
                                            // null.
                                            if (blkHatch.Linetype != null)
                                                newHatch.Linetype = blkHatch.Linetype;
                                            newHatch.ColorIndex = blkHatch.ColorIndex;

                                            // The pattern keeps the source pattern type and name,
                                            // so the template or support path must be able to
                                            // resolve that pattern.
                                            newHatch.SetHatchPattern(blkHatch.PatternType, blkHatch.PatternName);
                                            newHatch.PatternScale = blkHatch.PatternScale;
                                            newHatch.PatternSpace = blkHatch.PatternSpace;
                                            newHatch.PatternAngle = blkHatch.PatternAngle;
                                            newHatch.Transparency = blkHatch.Transparency;
                                            newHatch.LineWeight = blkHatch.LineWeight;
                                            newHatch.LinetypeScale = blkHatch.LinetypeScale;

                                            newHatch.Elevation = blkHatch.Elevation;

                                            // Loops are inserted at matching indexes, so outer and
                                            // inner boundaries keep their order.
                                            for (int j = 0; j < blkHatch.NumberOfLoops; j++)
                                            {
                                                HatchLoop loop = blkHatch.GetLoopAt(j);
                                                newHatch.InsertLoopAt(j, loop);
                                            }

                                            newHatch.Origin = blkHatch.Origin;
                                            // The loops are copied as geometry with no boundary
                                            // objects behind them, so the copy is not associative.
                                            newHatch.Associative = false;
                                            // Builds the fill from the copied pattern and loops;
                                            // it has to come after the loops are in place.
                                            newHatch.EvaluateHatch(true);

                                            break;
                                        case "TEXT":
                                            DBText blkText = (DBText)otherTr.GetObject(id, OpenMode.ForRead);
                                            textsCounter++;


                                            DBText newText = new DBText();
                                            // Justify is set first because it decides which point
                                            // places the text.
                                            newText.Justify = blkText.Justify;
                                            // Left-baseline text is placed by Position; any other
                                            // justification, such as MiddleCenter, is placed by
                                            // AlignmentPoint.
                                            if (newText.Justify == AttachmentPoint.BaseLeft)
                                                newText.Position = blkText.Position;
                                            else
                                                newText.AlignmentPoint = blkText.AlignmentPoint;

                                            newText.TextString = blkText.TextString;
                                            // The source style is replaced with the shared output
                                            // style; height and width factor are copied from the
                                            // source.
                                            newText.TextStyleId = outTextStyleID;
                                            newText.Height = blkText.Height;
                                            newText.Visible = blkText.Visible;
                                            newText.WidthFactor = blkText.WidthFactor;
                                            if (tio_Kodas== "_XY")
                                                newText.Layer = "2801";
                                            else
                                                newText.Layer = tio_Kodas;
                                            newText.LinetypeScale = blkText.LinetypeScale;
                                            newText.LineWeight = blkText.LineWeight;
                                            newText.ColorIndex = blkText.ColorIndex;
                                            newText.Oblique = blkText.Oblique;
                                            newText.Rotation = blkText.Rotation;

                                            btr2.AppendEntity(newText);
                                            otherTrInnner.AddNewlyCreatedDBObject(newText, true);
                                            // Set after appending, so the source linetype name is
                                            // resolved against the template's linetypes.
                                            newText.Linetype = blkText.Linetype;
                                            break;
                                        default:
                                            // Continues the loop and drops any other class, though
                                            // totalCounter has already counted it.
                                            continue;
                                    }
                                }

                            }
                            // Makes the copies permanent in the template database; the outer
                            // transaction only read the source.
                            otherTrInnner.Commit();
                        }

                        otherTr.Commit();
                    }



                    // restore the old working database
                    ZwSoft.ZwCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = db;
                    // The working database is switched back first, then the filled template is
                    // written to the chosen path in the AC1027 format.
                    xrefdb.SaveAs(dlg.FileName, ZwSoft.ZwCAD.DatabaseServices.DwgVersion.AC1027);

                    // Opens the saved file for editing (not read-only) and makes it the active
                    // document.
                    doc1 = dm.Open(dlg.FileName, false);
                    dm.MdiActiveDocument = doc1;

                    // "Moved" is the sum of the four per-kind counters, so with 10 matches and 2
                    // references whose block is missing from the template it reads 8.
                    var atskaita=
                        "Iš viso modelio erdvėje rasta objektų: " + modelSpaceCounter + System.Environment.NewLine+
                        " Rasta GKTR 3.01:2023 atitinkančių objektų: " + totalCounter + System.Environment.NewLine+
                        " Perkelta objektų: " + (textsCounter + linesCounter + TIOsCounter + hatchesCounter) 
                        + System.Environment.NewLine +
                        "  iš jų taškinių - " + TIOsCounter + System.Environment.NewLine +
                        "  linijinių - " + linesCounter + System.Environment.NewLine +
                        "  plotinių - " + hatchesCounter + System.Environment.NewLine +
                        "  tekstinių - " + textsCounter;
                    System.Windows.Forms.MessageBox.Show(atskaita);
                    // Queued on the new document's command line, so zoom extents runs after this
                    // method returns.
                    doc1.SendStringToExecute("._zoom\ne\n", true, false, false);
                    }
                    finally
                    {
                        // Needed only when an exception skipped the restore above; on success the
                        // source database is already the working one.
                        if (ZwSoft.ZwCAD.DatabaseServices.HostApplicationServices.WorkingDatabase == xrefdb)
                            ZwSoft.ZwCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = db;
                        // Disposed whether the export succeeded or not; the result is on disk by
                        // then and is reopened from the file.
                        xrefdb.Dispose();
                    }

                }
            }


        }
    }
}
