/*
 * Implements four AutoCAD commands in the "Savadaran" group that edit hatches, polylines, block
 * references and raster images in the current space: copying one object's properties and XDATA
 * onto a selection, moving images to the bottom of the draw order, joining hatches, and splitting
 * a hatch. Each command takes the active document, prompts through its editor, and does all reads
 * and writes in one transaction that is committed at the end, even on branches that only print a
 * message. For hatches and polylines with a TIO row, the command keeps a labelling block reference
 * (an ID point) next to each polygon. Old ID points found through TIOentity are erased, and a new
 * reference to the block named by the object's code is inserted and filled from the XDATA values.
 * The object and its label then get the same new GUID. Missing block definitions are brought in
 * with CopyReplaceBlockFromTemplateDatabase before insertion.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Kopijuoja savybes
        /// </summary>
        [CommandMethod("Savadaran", "STcopyProperties", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void CopyProperties()
        {
            // The document, editor and database are all taken from the active document, so the
            // command works only on the drawing that has focus.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            PromptEntityOptions prEnt01 = new PromptEntityOptions("\nParink EO, kurio savybes kopijuosi: ");
            prEnt01.SetRejectMessage("\nKlaida! Parink bloką, poliliniją arba brūkšniavimą! ");
            // The source pick accepts only Polyline, Hatch and BlockReference; exactMatch false
            // also lets subclasses of these through.
            prEnt01.AddAllowedClass(typeof(Polyline), false);
            prEnt01.AddAllowedClass(typeof(Hatch), false);
            prEnt01.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult perEnt01 = ed.GetEntity(prEnt01);
            // If the pick is cancelled, no transaction is started and nothing changes.
            if (perEnt01.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ObjectId idEnt01 = perEnt01.ObjectId;
                    var tioRow = idEnt01.GetTIOrow(tr);
                    // A null TIO row is reported as "not a GKTR object" in the else branch, and
                    // the transaction is still committed with no changes.
                    if (tioRow != null)
                    {
                        string code = tioRow.Kodas;
                        string dxf = idEnt01.ObjectClass.DxfName;
                        // A block reference whose code is in the ID point names list is itself a
                        // label, so it is refused as a source.
                        if (dxf == "INSERT" && MyCommands.DataSet.TIO.IdPointNamesList.Contains(code))
                        {
                            ed.WriteMessage("\nParinktas EO yra ID taškas ir netinka savybių kopijavimui! ");
                        }
                        else
                        {
                            // The source is only opened for read; it is highlighted while the
                            // targets are chosen and read from, but never modified.
                            Entity ent01 = (Entity)tr.GetObject(idEnt01, OpenMode.ForRead);                            
                            ent01.Highlight();
                            TypedValue[] filList01 = new TypedValue[1];
                            // The filter limits the target selection to the source's DXF type. For
                            // example, a picked hatch lets the user select only hatches, and a
                            // lightweight polyline only LWPOLYLINE entities.
                            switch (dxf)
                            {
                                case "INSERT":
                                    filList01.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                                    break;
                                case "LWPOLYLINE":
                                    filList01.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
                                    break;
                                case "HATCH":
                                    filList01.SetValue(new TypedValue((int)DxfCode.Start, "HATCH"), 0);
                                    break;
                            }                            
                            SelectionFilter selFil01 = new SelectionFilter(filList01);                                                        
                            PromptSelectionOptions selOpt01 = new PromptSelectionOptions();
                            selOpt01.MessageForAdding = "\nParink EO, kuriems savybes įklijuosi: ";                                                        
                            PromptSelectionResult selRes01 = ed.GetSelection(selOpt01, selFil01);
                            if (selRes01.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                // This one IdPointsAnnotations instance is passed by ref to every
                                // TIOentity built below, so all of them share it.
                                IdPointsAnnotations idpa = new IdPointsAnnotations();
                                BlockTable blkt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                                // The current space is opened for write because new block
                                // references are appended to it for each target.
                                BlockTableRecord btrMs = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                                
                                // The source's TIOentity supplies the XDATA values and attribute
                                // visibility that are written to every target.
                                var tio = new TIOentity(idEnt01, tr, ref idpa, tioRow, true);                        
                                var xdataCollection = tio.XDATAValueCollection;
                                // The "Ilgis" and "Nuolydis" entries are cleared to empty strings
                                // only when they are present, so targets do not receive the
                                // source's values for these keys; absent keys are not added.
                                if (xdataCollection.ContainsKey("Ilgis")) xdataCollection["Ilgis"] = "";
                                if (xdataCollection.ContainsKey("Nuolydis")) xdataCollection["Nuolydis"] = "";
                                var attribVisibilityCollection = tio.AttributesVisibilityCollection;
                                foreach (SelectedObject selEnt01 in selRes01.Value)
                                {
                                    ObjectId idEnt02 = selEnt01.ObjectId;
                                    // The source may be inside the selection, and it is skipped so
                                    // it is not replaced by or copied onto itself.
                                    if (idEnt02 != idEnt01)
                                    {
                                        Entity ent02 = (Entity)tr.GetObject(idEnt02, OpenMode.ForWrite);
                                        switch (dxf)
                                        {
                                            case "INSERT":
                                                {
                                                // Block targets are not edited in place. A new
                                                // reference to the source's block definition is made
                                                // at the target's position and gets the source's
                                                // properties, the definition's attributes, the
                                                // source's attribute values, heights and visibility,
                                                // and the XDATA. After that the old target is
                                                // erased.
                                                BlockReference br01 = (BlockReference)ent01;
                                                var br01Parameters = new BlockRefParameters(br01, tr);
                                                string br01Origin = br01.OriginName();
                                                // The block table is indexed by the name that
                                                // OriginName returns for the source, and that
                                                // definition is also used to create the new
                                                // attributes.
                                                ObjectId blkRecId = blkt[br01Origin];
                                                BlockTableRecord br01RecDef = (BlockTableRecord)tr.GetObject(blkRecId, OpenMode.ForRead);
                                                BlockReference ent02br = (BlockReference)ent02;
                                                BlockReference br02 = new BlockReference(ent02br.Position, blkRecId);
                                                btrMs.AppendEntity(br02);
                                                // The new reference is appended and registered with
                                                // the transaction before its attributes are added,
                                                // so it is already database-resident when the
                                                // attribute references are attached.
                                                tr.AddNewlyCreatedDBObject(br02, true);
                                                Entity br02Ent = br02;
                                                ent01.CopyProperties(ref br02Ent, false);
                                                br02.NewBlockRefAppendAttribFromBlockDef(tr, br01RecDef);
                                                br01Parameters.CopyAttribRefsValueHeightVisibility(br02, tr);
                                                br02.AttachXDataGKTR2020(tr, xdataCollection, false);
                                                // Only the target's position survives; everything
                                                // else on the new reference comes from the source.
                                                ent02br.Erase();
                                                break;
                                                }
                                            // Polyline and hatch targets keep their own geometry.
                                            // They receive the source's properties and XDATA, and
                                            // their ID point is rebuilt with the source's code.
                                            case "LWPOLYLINE":
                                            case "HATCH":
                                                // The label scale defaults to the drawing's LTSCALE
                                                // on all three axes. If the source has ID points,
                                                // the scale of its first one is used instead.
                                                Scale3d scl01 = new Scale3d(db.Ltscale);
                                                double lbRot = 0;
                                                Point3d idPoint = Point3d.Origin;
                                                if (tio.IdPoints2020.Count > 0)
                                                {
                                                    BlockReference i2020 = (BlockReference)tr.GetObject(tio.IdPoints2020[0].ObjectId, OpenMode.ForRead);
                                                    scl01 = i2020.ScaleFactors;
                                                }
                                                var entTIOrow = idEnt02.GetTIOrow(tr);
                                                if (entTIOrow != null)
                                                {
                                                    var entTIO = new TIOentity(idEnt02, tr, ref idpa, entTIOrow, true);
                                                    // Every existing ID point of the target is erased,
                                                    // and idPoint ends up at the position of the last
                                                    // one visited.
                                                    foreach (IdPointsAnnotations.IdPoint2020 idp2020 in entTIO.IdPoints2020)
                                                    {
                                                        BlockReference i2020 = (BlockReference)tr.GetObject(idp2020.ObjectId, OpenMode.ForWrite);
                                                        idPoint = i2020.Position;
                                                        i2020.Erase();
                                                    }
                                                }
                                                // Point3d.Origin serves as the "no position" marker.
                                                // If the target had no ID point, or its last one sat
                                                // exactly at the origin, the position is computed
                                                // from the entity's geometry.
                                                if (idPoint == Point3d.Origin)
                                                {
                                                    idPoint = ent02.GetIdBlockRefPosition();
                                                }

                                                ent01.CopyProperties(ref ent02, false);
                                                // The label rotation is derived from the target's
                                                // geometry and the chosen position, after the
                                                // source's properties have been copied onto it.
                                                lbRot = ent02.GetIdBlockRefRotation(idPoint, out Point3d plCen02);
                                                ent02.AttachXDataGKTR2020(tr, xdataCollection, true);
                                                // A block named by the source code that is missing
                                                // is copied from the template database. The second
                                                // Has check covers the case where the copy did not
                                                // provide it; then no label is created, but the
                                                // XDATA is already attached.
                                                if (!blkt.Has(code))
                                                {
                                                    db.CopyReplaceBlockFromTemplateDatabase(tr, code);
                                                }

                                                if (blkt.Has(code))
                                                {
                                                    ObjectId blkRecId01 = blkt[code];
                                                    BlockTableRecord br02RecDef = (BlockTableRecord)tr.GetObject(blkRecId01, OpenMode.ForRead);
                                                    BlockReference br02 = new BlockReference(idPoint, blkRecId01);
                                                    btrMs.AppendEntity(br02);                                                    
                                                    tr.AddNewlyCreatedDBObject(br02, true);
                                                    Entity br02Ent = br02;
                                                    ent01.CopyProperties(ref br02Ent, false);                                                    
                                                    // Scale and rotation are assigned after
                                                    // CopyProperties, so these values are the ones that
                                                    // remain on the label.
                                                    br02.ScaleFactors = scl01;
                                                    br02.Rotation = lbRot;
                                                    br02.NewBlockRefAppendAttribFromBlockDef(tr, br02RecDef);
                                                    // Attribute references are first created from the
                                                    // definition and then filled from the XDATA values,
                                                    // with visibility taken from the source's visibility
                                                    // map.
                                                    br02.FillAttribRefValues2020(tr, xdataCollection, attribVisibilityCollection);
                                                    // The "N" format yields 32 hex digits without
                                                    // hyphens. The same string is stored on the target
                                                    // and on its new label so the pair can be matched
                                                    // later.
                                                    string linkGuid = Guid.NewGuid().ToString("N");
                                                    ent02.SaveLinkGuidGKTR2020(tr, linkGuid);
                                                    br02.SaveLinkGuidGKTR2020(tr, linkGuid);
                                                }
                                                break;
                                        }

                                    }
                                }
                            }
                            // The source is unhighlighted after all targets are processed, and
                            // also when the target selection was cancelled.
                            ent01.Unhighlight();
                        }
                        
                    }
                    else
                    {
                        ed.WriteMessage("\nParinktas EO nėra GKTR objektas! ");
                    }
                    // The commit runs on every path inside the transaction, so erasures and new
                    // objects from the loop are kept.
                    tr.Commit();
                }

            }            
        }

        /// <summary>
        /// Nuleidžia img žemiau bloko
        /// </summary>
        [CommandMethod("Savadaran", "STsendImagesBack", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void SendImagesBack()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Only the current space is scanned; images in other layouts or block definitions
                // keep their order.
                BlockTableRecord btrMs = db.GetCurrentSpace(tr, OpenMode.ForRead);
                ObjectIdCollection imgIds = new ObjectIdCollection();
                foreach (ObjectId id in btrMs)
                {
                    // Images are recognised by DXF class name, so no object is opened just to test
                    // its type.
                    if (id.ObjectClass.DxfName == "IMAGE")
                    {
                        imgIds.Add(id);
                    }
                }
                // The draw order table is opened only when at least one image was found.
                if (imgIds.Count > 0)
                {
                    DrawOrderTable draw = (DrawOrderTable)tr.GetObject(btrMs.DrawOrderTableId, OpenMode.ForWrite);
                    // All collected images are moved beneath the other entities of this space in
                    // one call.
                    draw.MoveToBottom(imgIds);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Sujungia brūkšniavimą su kitu
        /// </summary>
        [CommandMethod("Savadaran", "STjoinHatch", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void JoinHatch()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // This flag is handed to Join. It starts false, matching the default "Ne" keyword, and
            // changes only through the keyword answers below.
            bool allowPolyline = false;
            PromptEntityOptions set = new PromptEntityOptions("\nParink brūkšniavimą, kurį nori sujungti su kitu. Ar leidi daugianarius? ");
            set.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            set.AddAllowedClass(typeof(Hatch), exactMatch: false);
            set.Keywords.Add("Taip");
            set.Keywords.Add("Ne");
            set.Keywords.Default = "Ne";

            PromptEntityResult per01;
            do
            {
                // The prompt repeats after each keyword answer until the user picks a hatch or
                // cancels. Any answer not starting with "Ne" sets the flag to true, and the last
                // answer becomes the prompt's default keyword.
                per01 = ed.GetEntity(set);
                if (per01.Status == PromptStatus.Keyword)
                {
                    if (per01.StringResult.StartsWith("Ne"))
                    {
                        allowPolyline = false;
                        set.Keywords.Default = "Ne";
                    }
                    else
                    {
                        set.Keywords.Default = "Taip";
                        allowPolyline = true;
                    }
                }
            }
            while (per01.Status == PromptStatus.Keyword);

            
            // On cancel or any status other than OK, the command ends without opening a
            // transaction.
            if (per01.Status == PromptStatus.OK)
            {
                ObjectId idHatch01 = per01.ObjectId;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Hatch hatch0 = (Hatch)tr.GetObject(idHatch01, OpenMode.ForRead);
                    hatch0.Highlight();

                    TypedValue[] filList02 = new TypedValue[1];
                    // The selection of hatches to attach is filtered to HATCH entities only.
                    filList02.SetValue(new TypedValue((int)DxfCode.Start, "HATCH"), 0);
                    SelectionFilter selFil02 = new SelectionFilter(filList02);

                    PromptSelectionOptions promptEntityAddOptions = new PromptSelectionOptions();                                        
                    promptEntityAddOptions.MessageForAdding = "\nParink prijungiamus brūkšniavimus: ";
                    // Multiple picks are allowed, so several hatches can be attached in one run.
                    promptEntityAddOptions.SingleOnly = false;
                    PromptSelectionResult acSSPrompt = ed.GetSelection(promptEntityAddOptions, selFil02);
                    if (acSSPrompt.Status == PromptStatus.OK)
                    {
                        ObjectIdCollection hatch1s = new ObjectIdCollection();
                        foreach (SelectedObject selOb02 in acSSPrompt.Value)
                        {
                            // The base hatch is dropped from the list. If it was the only object
                            // selected, joinCount is 0 and the "same object" message is shown.
                            if (selOb02.ObjectId != idHatch01) hatch1s.Add(selOb02.ObjectId);
                        }
                        var joinCount = hatch1s.Count;
                        var idp = new IdPointsAnnotations();                        
                        int deletedIdPoints = 0;                        
                        if (joinCount > 0)
                        {                            
                            // Join merges the listed hatches into hatch0. Its boolean result
                            // decides whether the attached hatches and their ID points are erased;
                            // on false nothing is erased and the multi-part message is printed.
                            var jn = hatch0.Join(hatch1s, tr, allowPolyline);
                            if (jn)
                            {
                                foreach (ObjectId oid in hatch1s)
                                {
                                    Hatch hatch1 = (Hatch)tr.GetObject(oid, OpenMode.ForWrite);
                                    SkaiTopasDataSet.TIO_Row ioTIOrow = oid.GetTIOrow(tr);
                                    if (ioTIOrow != null)
                                    {                                        
                                        // The ID points of each attached hatch are erased and
                                        // counted, while the base hatch keeps its own.
                                        TIOentity IO = new TIOentity(oid, tr, ref idp, ioTIOrow, true);
                                        foreach (IdPointsAnnotations.IdPoint2020 id2020 in IO.IdPoints2020)
                                        {
                                            Entity i2020 = (Entity)tr.GetObject(id2020.ObjectId, OpenMode.ForWrite);
                                            i2020.Erase();
                                            deletedIdPoints++;
                                        }
                                    }
                                    hatch1.Erase(true);
                                }
                                // For example, joining three hatches that each had one ID point
                                // reports 3 hatches and 3 ID points.
                                ed.WriteMessage("\nPrijungta brūkšniavimų – " + joinCount.ToString() + " vnt., ištrinta ID taškų – " + deletedIdPoints.ToString() + " vnt. ");
                            }
                            else
                            {
                                ed.WriteMessage("\nKomanda nutraukta – daugianaris brūkšniavimas neleidžiamas! ");
                            }
                        }                        
                        else
                        {
                            ed.WriteMessage("\nKomanda nutraukta – sujungiamas ir prijungiamas brūkšniavimas yra tas pats objektas! ");
                        }
                    }
                    // The base hatch is unhighlighted and the transaction committed whether or not
                    // the selection or the join succeeded.
                    hatch0.Unhighlight();
                    tr.Commit();
                }

            }
        }

        /// <summary>
        /// Skaido brūkšniavimą, paliekant atributus su XDATA
        /// </summary>
        [CommandMethod("Savadaran", "STsplitHatch", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void SplitHatch()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            PromptEntityOptions prEnt01 = new PromptEntityOptions("\nParink brūkšniavimą, kurį nori skaidyti: ");
            prEnt01.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            prEnt01.AddAllowedClass(typeof(Hatch), false);
            PromptEntityResult perEnt01 = ed.GetEntity(prEnt01);
            if (perEnt01.Status == PromptStatus.OK)
            {
                ObjectId idHatch01 = perEnt01.ObjectId;
                // The new hatches from either split branch are collected here, then moved to the
                // bottom of the draw order and counted in the final message.
                ObjectIdCollection ent02Ids = new ObjectIdCollection();
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable blkt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btrMs = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                    Entity hatch0 = (Entity)tr.GetObject(idHatch01, OpenMode.ForRead);
                    // These defaults stay in place when the hatch has no TIO row. hatchNew then
                    // stays empty, so no XDATA or labels are written.
                    Dictionary<string, string> cellValuesNew = new Dictionary<string, string>();
                    Dictionary<string, bool> attrVisibleNew = new Dictionary<string, bool>();
                    Scale3d scl01 = new Scale3d(db.Ltscale);
                    string dsnCodeStr = "";                                        
                    var idpointIds = new ObjectIdCollection();
                    var oldPointTIOrow = idHatch01.GetTIOrow(tr);
                    bool isLandTIO = oldPointTIOrow != null;
                    if (isLandTIO)
                    {
                        var idp = new IdPointsAnnotations();
                        var ta = new TIOentity(idHatch01, tr, ref idp, oldPointTIOrow, true);
                        cellValuesNew = ta.XDATAValueCollection;
                        attrVisibleNew = ta.AttributesVisibilityCollection;
                        // Every ID point of the original is remembered for later erasure, and the
                        // label scale is taken from the last one visited.
                        foreach (IdPointsAnnotations.IdPoint2020 id2020 in ta.IdPoints2020)
                        {
                            idpointIds.Add(id2020.ObjectId);
                            BlockReference id = (BlockReference)tr.GetObject(id2020.ObjectId, OpenMode.ForRead);
                            scl01 = id.ScaleFactors;
                        }                        
                        dsnCodeStr = oldPointTIOrow.Kodas;
                    }
                    var hatchNew = new List<Hatch>();
                    var hatch = (Hatch)hatch0;
                    // More than one loop group means a multi-part hatch, which is split by group
                    // after confirmation. A single group leads to splitting by a picked polyline
                    // instead.
                    var groupedHatchLoops = hatch.GetSingleHatchLoopGroups();
                    if (groupedHatchLoops.Keys.Count > 1)
                    {
                        PromptKeywordOptions pkop01 = new PromptKeywordOptions("\nParinktas brūkšniavimas yra daugianaris. Ar skaidysi vienanariais? ");
                        pkop01.Keywords.Add("Taip");
                        pkop01.Keywords.Add("Ne");
                        pkop01.Keywords.Default = "Taip";
                        var pkr01 = ed.GetKeywords(pkop01);
                        // Only "Taip", typed or accepted as the default, splits the hatch; "Ne" or
                        // cancel leaves it untouched.
                        if (pkr01.Status == PromptStatus.OK && pkr01.StringResult == "Taip")
                        {
                            foreach (HashSet<HatchLoop> hsHl in groupedHatchLoops.Values)
                            {
                                // Each loop group becomes a new non-associative hatch in the
                                // current space with the original's properties. It is evaluated
                                // only after its loops and properties are set.
                                Hatch hatch1 = new Hatch();
                                foreach (HatchLoop hl in hsHl) hatch1.AppendLoop(hl);
                                hatch1.Associative = false;
                                btrMs.AppendEntity(hatch1);
                                tr.AddNewlyCreatedDBObject(hatch1, true);
                                Entity hatch1Ent = hatch1;
                                hatch0.CopyProperties(ref hatch1Ent, true);
                                hatch1.EvaluateHatch(true);
                                ent02Ids.Add(hatch1.ObjectId);
                                if (isLandTIO) hatchNew.Add(hatch1);

                            }
                            ((Hatch)hatch0).UpgradeOpen();
                            hatch0.Erase();
                            // The reported count is the number of loop groups, for example 3 for a
                            // hatch with three separate parts.
                            ed.WriteMessage("\nDaugianaris brūkšniavimas suskaidytas į vienanarius (" + groupedHatchLoops.Keys.Count.ToString() + " vnt.)");
                        }
                        else
                        {
                            ed.WriteMessage("\nKomanda nutraukta.");
                        }

                    }
                    else
                    {
                        hatch0.Highlight();
                        PromptEntityOptions prEnt02 = new PromptEntityOptions("\nParink poliliniją, kuri skiria brūkšniavimą: ");
                        prEnt02.SetRejectMessage("\nKlaida! Parink poliliniją! ");
                        prEnt02.AddAllowedClass(typeof(Polyline), false);
                        PromptEntityResult perEnt02 = ed.GetEntity(prEnt02);

                        if (perEnt02.Status == PromptStatus.OK)
                        {
                            Polyline divPoly01 = (Polyline)tr.GetObject(perEnt02.ObjectId, OpenMode.ForRead);
                            // Split returns hatches that are not yet in the database; each is
                            // appended and registered before its properties are copied.
                            var ent02sNew = hatch.Split(divPoly01, tr);                            
                            foreach (Hatch hatch1 in ent02sNew)
                            {
                                btrMs.AppendEntity(hatch1);
                                tr.AddNewlyCreatedDBObject(hatch1, true);
                                Entity hatch1Ent = hatch1;
                                hatch0.CopyProperties(ref hatch1Ent, true);
                                hatch1.EvaluateHatch(true);                                
                                ent02Ids.Add(hatch1.ObjectId);
                                if (isLandTIO) hatchNew.Add(hatch1);
                            }
                            hatch0.Unhighlight();
                            // An empty result means the polyline does not divide the hatch, so the
                            // original is kept.
                            if (ent02sNew.Count > 0)
                            {
                                ((Hatch)hatch0).UpgradeOpen();
                                hatch0.Erase();
                            }
                            else
                            {
                                ed.WriteMessage("\nBrūkšniavimas nesuskaidytas, nes polilinija neskiria brūkšniavimo! ");
                            }
                        }
                        else
                        {
                            hatch0.Unhighlight();
                            ed.WriteMessage("\nKomanda nutraukta.");
                        }
                    }
                    // The new pieces are placed under all other entities of the current space.
                    if (ent02Ids.Count > 0)
                    {
                        DrawOrderTable draw = (DrawOrderTable)tr.GetObject(btrMs.DrawOrderTableId, OpenMode.ForWrite);
                        draw.MoveToBottom(ent02Ids);
                        ed.WriteMessage("\nBrūkšniavimas suskaidytas į " + ent02Ids.Count.ToString() + " vnt.");
                    }
                    // This runs only for a hatch with a TIO row whose split produced pieces. The
                    // original's ID points are erased first, and each piece then gets its own
                    // label.
                    if (hatchNew.Count > 0)
                    {
                        foreach (ObjectId idPoint in idpointIds)
                        {
                            BlockReference bref = (BlockReference)tr.GetObject(idPoint, OpenMode.ForWrite);
                            bref.Erase();
                        }
                        // The block for the original's code is copied from the template database
                        // if missing. If it is still absent afterwards, the pieces get XDATA but
                        // no label.
                        if (!blkt.Has(dsnCodeStr))
                        {
                            db.CopyReplaceBlockFromTemplateDatabase(tr, dsnCodeStr);
                        }
                        foreach (Hatch newHatch in hatchNew)
                        {
                            // Each label is inserted at the hatch's pattern origin with rotation 0
                            // and the scale taken from the original's ID point.
                            Point3d hatchOrigin = newHatch.Origin.ToPoint3d();
                            newHatch.AttachXDataGKTR2020(tr, cellValuesNew, true);
                            if (blkt.Has(dsnCodeStr))
                            {
                                ObjectId blkRecId01 = blkt[dsnCodeStr];
                                BlockTableRecord br02RecDef = (BlockTableRecord)tr.GetObject(blkRecId01, OpenMode.ForRead);
                                BlockReference br02 = new BlockReference(hatchOrigin, blkRecId01);
                                btrMs.AppendEntity(br02);
                                tr.AddNewlyCreatedDBObject(br02, true);
                                Entity br02Ent = br02;
                                // Label properties come from the original hatch, so all labels
                                // share its layer-related settings regardless of the piece.
                                hatch0.CopyProperties(ref br02Ent, false);
                                br02.ScaleFactors = scl01;
                                br02.Rotation = 0;
                                br02.NewBlockRefAppendAttribFromBlockDef(tr, br02RecDef);
                                br02.FillAttribRefValues2020(tr, cellValuesNew, attrVisibleNew);
                                // A separate GUID per piece pairs each new hatch with its own
                                // label.
                                string linkGuid = Guid.NewGuid().ToString("N");
                                newHatch.SaveLinkGuidGKTR2020(tr, linkGuid);
                                br02.SaveLinkGuidGKTR2020(tr, linkGuid);
                            }
                        }
                    }

                    // Committing keeps whichever changes the chosen branch made, including when
                    // the command only reported that it stopped.
                    tr.Commit();
                }

            }

        }
    }
}
