/*
 * Editor commands for the active drawing that copy classification data and display properties
 * between entities, push raster images to the bottom of the draw order, and join or split hatches.
 * Each command takes the active document, prompts the user, does all its work inside one
 * transaction and commits it at the end, including on paths that only print a message. Classified
 * polylines and hatches are tied to separate "ID point" block references by a GUID stored on both
 * objects. Whenever a command replaces, merges or splits such an entity, it erases the old ID
 * point blocks. CopyProperties and SplitHatch then create new ID points whose attributes are
 * filled from the source's XDATA and attribute visibility.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using BC = Bricscad.Colors;
using Bricscad.PlottingServices;
using System.Collections.Generic;
using System.Linq;
using Bricscad.Windows;
using System;


namespace SkaiTopas
{
    public class MyDwgFunctions
    {
        /// <summary>
        /// Copies the class code, XDATA, attribute visibility and display properties of one picked
        /// entity onto the entities picked next. Block references are replaced by new references to
        /// the source's block, placed at each target's position. Polylines and hatches keep their
        /// geometry, take the source's properties and XDATA, and have their ID points rebuilt.
        /// </summary>
        public void CopyProperties()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            PromptEntityOptions PEO = new PromptEntityOptions("\nParink EO, kurio savybes kopijuosi: ");
            PEO.SetRejectMessage("\nKlaida! Parink bloką, poliliniją arba brūkšniavimą! ");
            // The false exactMatch flag also lets the prompt accept classes derived from the three
            // listed ones.
            PEO.AddAllowedClass(typeof(Polyline), false);
            PEO.AddAllowedClass(typeof(Hatch), false);
            PEO.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult PER = ed.GetEntity(PEO);

            if (PER.Status == PromptStatus.OK)
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    ObjectId EntID1 = PER.ObjectId;
                    // A null row means the picked entity has no classification record; that path
                    // only writes a message and still commits an empty transaction.
                    SkaiTopasDataSet.TIO_Row rowPER = MyExtensions.GetTIOrow(EntID1, acTrans);

                    if (rowPER != null)
                    {
                        string KodasPER = rowPER.Kodas;
                        // The DXF class name picks the branch both here and in the per-target
                        // switch below, so targets are always handled by the source's kind.
                        string ClassNameEnt1 = EntID1.ObjectClass.DxfName;

                        // Block references whose code is in the ID point list are refused, because
                        // ID points are the annotations that this command itself erases and
                        // recreates.
                        if (ClassNameEnt1 == "INSERT" && MyCommands.DataSet.TIO.IdPointNamesList.Contains(KodasPER))
                        {
                            ed.WriteMessage("\nParinktas EO yra ID taškas ir netinka savybių kopijavimui! ");
                        }
                        else
                        {
                            Entity Ent1 = acTrans.GetObject(EntID1, OpenMode.ForRead) as Entity;
                            Ent1.Highlight();
                            // A single-element filter on DxfCode.Start restricts the following
                            // selection to entities of the same DXF class as the source, e.g.
                            // picking a hatch limits the selection to hatches.
                            TypedValue[] acTypValAr1 = new TypedValue[1];
                            switch (ClassNameEnt1)
                            {
                                case "INSERT":
                                    {
                                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                                    }
                                    break;
                                case "LWPOLYLINE":
                                    {
                                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
                                    }
                                    break;
                                case "HATCH":
                                    {
                                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "HATCH"), 0);
                                    }
                                    break;
                            }

                            SelectionFilter SF = new SelectionFilter(acTypValAr1);
                            PromptSelectionOptions PSO = new PromptSelectionOptions();
                            PSO.MessageForAdding = "\nParink EO, kuriems savybes įklijuosi: ";
                            PromptSelectionResult PSR = ed.GetSelection(PSO, SF);
                            if (PSR.Status == PromptStatus.OK)
                            {
                                IdPointsAnnotations IDannotations = new IdPointsAnnotations();
                                BlockTable bt = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                                BlockTableRecord CurSpace = MyExtensions.GetCurrentSpace(db, acTrans, OpenMode.ForWrite);
                                // Source data is read once, before the loop, so every target
                                // receives the same XDATA dictionary and visibility map.
                                TIOentity xAttDataSource = new TIOentity(EntID1, acTrans, ref IDannotations, rowPER, true);
                                //1. nuskaitomi GKTR2020 XDATA iš šaltinio objekto
                                Dictionary<string, string> xdataDictSourceEnt = xAttDataSource.XDATAValueCollection;

                                //2. iš šių XDATA ištrinu netinkamus duomenis 'Ilgis' ir 'Nuolydis'
                                if (xdataDictSourceEnt.ContainsKey("Ilgis"))
                                {
                                    // The key is kept but emptied rather than removed, so the
                                    // dictionary passed to AttachXDataGKTR2020 still carries the
                                    // entry, with no value.
                                    xdataDictSourceEnt["Ilgis"] = "";
                                }
                                if (xdataDictSourceEnt.ContainsKey("Nuolydis"))
                                {
                                    xdataDictSourceEnt["Nuolydis"] = "";
                                }

                                //3. nuskaitoma šaltinio objekto atributų matomumo informacija
                                Dictionary<string, bool> attribVisibilityDictEnt = xAttDataSource.AttributesVisibilityCollection;

                                foreach (SelectedObject SelectedEnt2 in PSR.Value)
                                {
                                    ObjectId EntID2 = SelectedEnt2.ObjectId;
                                    // Skipping the source matters: the INSERT branch erases each
                                    // target, and the polyline/hatch branch erases the target's ID
                                    // points.
                                    if (EntID2 != EntID1)
                                    {
                                        Entity Ent2 = acTrans.GetObject(EntID2, OpenMode.ForWrite) as Entity;

                                        switch (ClassNameEnt1)
                                        {
                                            case "INSERT":
                                                {
                                                    BlockReference acBlkRefEnt = (BlockReference)Ent1;
                                                    // BPoints is built from the source reference, so the
                                                    // attribute values, heights and visibility copied
                                                    // onto the new block come from the source and not
                                                    // from the target.
                                                    BlockRefParameters BPoints = new BlockRefParameters(acBlkRefEnt, acTrans);
                                                    string BlockRefName = MyExtensions.OriginName(acBlkRefEnt);
                                                    ObjectId BTRid = bt[BlockRefName];
                                                    BlockTableRecord BTRdef = acTrans.GetObject(BTRid, OpenMode.ForRead) as BlockTableRecord;
                                                    BlockReference BlckRefENT2 = acTrans.GetObject(EntID2, OpenMode.ForWrite) as BlockReference;
                                                    // Only the target's position is taken; the old
                                                    // target reference is erased at the end of this
                                                    // case, after the new one holds the attributes and
                                                    // XDATA.
                                                    BlockReference NewBlckRef = new BlockReference(BlckRefENT2.Position, BTRid);
                                                    CurSpace.AppendEntity(NewBlckRef);
                                                    acTrans.AddNewlyCreatedDBObject(NewBlckRef, true);
                                                    Entity NewEntA = NewBlckRef as Entity;

                                                    // Properties are copied before attributes are
                                                    // appended, so the attribute references are created
                                                    // on an entity that already has the source's
                                                    // properties.
                                                    MyExtensions.CopyProperties(Ent1, ref NewEntA, false);

                                                    MyExtensions.NewBlockRefAppendAttribFromBlockDef(NewBlckRef, acTrans, BTRdef);

                                                    BPoints.CopyAttribRefsValueHeightVisibility(NewBlckRef, acTrans);

                                                    MyExtensions.AttachXDataGKTR2020(NewBlckRef, acTrans, xdataDictSourceEnt, false);
                                                    BlckRefENT2.Erase();
                                                }
                                                break;

                                            case "LWPOLYLINE":
                                            case "HATCH":
                                                {
                                                    #region Skaičiuojama galimybė panaudoti id. taško perkėlimą
                                                    // These defaults are reset for every target: a
                                                    // uniform scale equal to the drawing's LTSCALE,
                                                    // rotation 0 and the origin as a "no position yet"
                                                    // marker.
                                                    Scale3d idBlockRefSourceScale = new Scale3d(db.Ltscale);
                                                    double idBlockRefSourceRotation = 0;
                                                    Point3d idBlockRefSourcePosition = Point3d.Origin;

                                                    //paimamos ir nustatomos naudotino ID bloko mastelio reikšmės
                                                    if (xAttDataSource.IdPoints2020.Count > 0)
                                                    {
                                                        // Only the first of the source's ID points is used
                                                        // for the scale; with no ID points, the LTSCALE
                                                        // default stays.
                                                        BlockReference SourceIdBlock = acTrans.GetObject(xAttDataSource.IdPoints2020[0].ObjectId, OpenMode.ForRead) as BlockReference;
                                                        idBlockRefSourceScale = SourceIdBlock.ScaleFactors;
                                                    }

                                                    //bandoma nuskaityti objekto duomenis
                                                    SkaiTopasDataSet.TIO_Row rowPIK = MyExtensions.GetTIOrow(EntID2, acTrans);

                                                    //esami objekto ID taškai ištrinami, jų pozicija įsimenama
                                                    if (rowPIK != null)
                                                    {
                                                        // Each existing ID point of the target is erased.
                                                        // When there are several, the loop leaves the
                                                        // position of the last one, and the new ID point is
                                                        // placed there.
                                                        TIOentity POIK = new TIOentity(EntID2, acTrans, ref IDannotations, rowPIK, true);
                                                        foreach (IdPointsAnnotations.IdPoint2020 IdAnnotation in POIK.IdPoints2020)
                                                        {
                                                            BlockReference IdBlockRefNEW = acTrans.GetObject(IdAnnotation.ObjectId, OpenMode.ForWrite) as BlockReference;
                                                            idBlockRefSourcePosition = IdBlockRefNEW.Position;
                                                            IdBlockRefNEW.Erase();
                                                        }
                                                    }
                                                    #endregion

                                                    // The origin stands for "no old ID point found", so
                                                    // a target whose old ID point sat exactly at (0,0,0)
                                                    // also gets a computed position.
                                                    if (idBlockRefSourcePosition == Point3d.Origin)
                                                    {
                                                        idBlockRefSourcePosition = MyExtensions.GetIdBlockRefPosition(Ent2);
                                                    }

                                                    // Properties are copied before the rotation is
                                                    // computed and XDATA is attached, so
                                                    // GetIdBlockRefRotation sees the target with the
                                                    // source's properties already applied.
                                                    MyExtensions.CopyProperties(Ent1, ref Ent2, false);

                                                    idBlockRefSourceRotation = MyExtensions.GetIdBlockRefRotation(Ent2, idBlockRefSourcePosition, out Point3d newIdBlockPos);
                                                    MyExtensions.AttachXDataGKTR2020(Ent2, acTrans, xdataDictSourceEnt, true);

                                                    //3. įdedamas naujas ID taškas
                                                    if (bt.Has(KodasPER) == false)
                                                    {
                                                        // The block definition for the source code is
                                                        // brought in from the template only when missing.
                                                        // The second Has check below guards the case where
                                                        // that copy did not add it, in which case no ID
                                                        // point or link GUID is written.
                                                        MyExtensions.CopyReplaceBlockFromTemplateDatabase(db, acTrans, KodasPER);
                                                    }
                                                    if (bt.Has(KodasPER) == true)
                                                    {


                                                        ObjectId TPid = bt[KodasPER];
                                                        BlockTableRecord ID_TP = acTrans.GetObject(TPid, OpenMode.ForRead) as BlockTableRecord;
                                                        BlockReference Id_BlckRef = new BlockReference(idBlockRefSourcePosition, TPid);
                                                        CurSpace.AppendEntity(Id_BlckRef);
                                                        acTrans.AddNewlyCreatedDBObject(Id_BlckRef, true);
                                                        Entity Id_BlockRef_Ent = Id_BlckRef as Entity;
                                                        MyExtensions.CopyProperties(Ent1, ref Id_BlockRef_Ent, false);


                                                        // Scale and rotation are set after CopyProperties,
                                                        // so the scale taken from the source's ID point and
                                                        // the computed rotation are the final values.
                                                        Id_BlckRef.ScaleFactors = idBlockRefSourceScale;
                                                        Id_BlckRef.Rotation = idBlockRefSourceRotation;
                                                        MyExtensions.NewBlockRefAppendAttribFromBlockDef(Id_BlckRef, acTrans, ID_TP);
                                                        // Attribute references must exist before
                                                        // FillAttribRefValues2020 writes the source XDATA
                                                        // values and visibility into them.
                                                        MyExtensions.FillAttribRefValues2020(Id_BlckRef, acTrans, xdataDictSourceEnt, attribVisibilityDictEnt);

                                                        //4. po idetu ID tasku, sarasomi abiejuose objektuose linkai.
                                                        string LinkGuid = Guid.NewGuid().ToString("N"); //vienodas GUID abiems objektams
                                                        // Format "N" gives 32 hex digits with no hyphens.
                                                        // The same string goes on the polyline or hatch and
                                                        // on its new ID point, which is what pairs them.
                                                        MyExtensions.SaveLinkGuidGKTR2020(Ent2, acTrans, LinkGuid);
                                                        MyExtensions.SaveLinkGuidGKTR2020(Id_BlckRef, acTrans, LinkGuid);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                            // Unhighlight happens only in this branch because Highlight was called
                            // only here; it runs even if the selection was cancelled.
                            Ent1.Unhighlight();
                        }
                    }
                    else
                    {
                        ed.WriteMessage("\nParinktas EO nėra GKTR objektas! ");
                    }

                    // Commit also runs on the refusal and no-record paths, where nothing has been
                    // modified.
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Collects every IMAGE entity in the current space and moves them together to the bottom
        /// of that space's draw order, so other geometry is drawn over them.
        /// </summary>
        public void SendImagesBack()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = MyExtensions.GetCurrentSpace(db, acTrans, OpenMode.ForRead);
                ObjectIdCollection imagesIDs = new ObjectIdCollection();
                foreach (ObjectId id in space)
                {
                    // Entities are classified by DXF class name from the ObjectId, so the loop
                    // does not open any entity.
                    if (id.ObjectClass.DxfName == "IMAGE")
                    {
                        imagesIDs.Add(id);
                    }
                }
                // The draw order table is opened for write only when there is at least one image
                // to move.
                if (imagesIDs.Count > 0)
                {
                    DrawOrderTable dot = acTrans.GetObject(space.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
                    dot.MoveToBottom(imagesIDs);
                }
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Merges chosen hatches into a picked base hatch with MyExtensions.Join, then erases the
        /// merged hatches and their ID point blocks. The usePoly flag, set by keyword, is passed to
        /// Join and controls whether a multi-part result is allowed.
        /// </summary>
        public void JoinHatch()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            bool usePoly = false;
            PromptEntityOptions PEO = new PromptEntityOptions("\nParink brūkšniavimą, kurį nori sujungti su kitu. Ar leidi daugianarius? ");
            PEO.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            PEO.AddAllowedClass(typeof(Hatch), false);
            PEO.Keywords.Add("Taip");
            PEO.Keywords.Add("Ne");
            PEO.Keywords.Default = "Ne";
            PromptEntityResult PER;
            // Answering a keyword instead of picking sets the flag and prompts again; any other
            // status, OK or cancel, leaves the loop. The default keyword is moved to match the
            // current choice.
            while(true)
            {
                PER = ed.GetEntity(PEO);

                if (PER.Status != PromptStatus.Keyword)
                {
                    break;
                }
                else if (PER.StringResult.StartsWith("Ne"))
                {
                    usePoly = false;
                    PEO.Keywords.Default = "Ne";
                    continue;
                }
                else
                {
                    PEO.Keywords.Default = "Taip";
                    usePoly = true;
                    continue;
                }
            }
            if (PER.Status == PromptStatus.OK)
            {
                ObjectId EntID1 = PER.ObjectId;
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {

                    Hatch baseHatch = acTrans.GetObject(EntID1, OpenMode.ForRead) as Hatch;
                    baseHatch.Highlight();
                    TypedValue[] acTypValAr1 = new TypedValue[1];
                    acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "HATCH"), 0);
                    SelectionFilter joinHatchSF = new SelectionFilter(acTypValAr1);
                    PromptSelectionOptions PSO = new PromptSelectionOptions();
                    PSO.MessageForAdding = "\nParink prijungiamus brūkšniavimus: ";
                    PSO.SingleOnly = false;
                    PromptSelectionResult PSR = ed.GetSelection(PSO, joinHatchSF);
                    if (PSR.Status == PromptStatus.OK)
                    {
                        ObjectIdCollection joinIDs = new ObjectIdCollection();
                        foreach (SelectedObject SelEnt in PSR.Value)
                        {
                            // The base hatch is removed from the list even if it was selected
                            // again; if nothing else remains, the command stops with a message.
                            if (SelEnt.ObjectId != EntID1)
                            {
                                joinIDs.Add(SelEnt.ObjectId);
                            }
                        }
                        int nrHatches2Join = joinIDs.Count;
                        IdPointsAnnotations IDannotations = new IdPointsAnnotations();
                        int TotalIDPointNumber = 0;

                        if (nrHatches2Join > 0)
                        {
                            // Merged hatches and their ID points are erased only when Join reports
                            // success; a false result leaves every selected hatch in place.
                            bool DoJoin = MyExtensions.Join(baseHatch, joinIDs, acTrans, usePoly);
                            if (DoJoin == true)
                            {
                                foreach (ObjectId HatchEntId in joinIDs)
                                {
                                    // Opened for write before its record is checked, so a merged
                                    // hatch without a classification record is still erased below.
                                    Hatch JoinHatchENT = acTrans.GetObject(HatchEntId, OpenMode.ForWrite) as Hatch;
                                    SkaiTopasDataSet.TIO_Row rowJH = MyExtensions.GetTIOrow(HatchEntId, acTrans);
                                    if (rowJH != null)
                                    {
                                        TIOentity TJH = new TIOentity(HatchEntId, acTrans, ref IDannotations, rowJH, true);
                                        foreach (IdPointsAnnotations.IdPoint2020 IdAnnotation in TJH.IdPoints2020)
                                        {
                                            Entity IdBlockRefENT = acTrans.GetObject(IdAnnotation.ObjectId, OpenMode.ForWrite) as Entity;
                                            IdBlockRefENT.Erase();
                                            // The counter covers every merged hatch; for example,
                                            // three hatches with one ID point each report 3 joined
                                            // and 3 ID points erased.
                                            TotalIDPointNumber = TotalIDPointNumber + 1;
                                        }
                                    }
                                    JoinHatchENT.Erase();
                                }
                                ed.WriteMessage("\nPrijungta brūkšniavimų – " + nrHatches2Join.ToString() + " vnt., ištrinta ID taškų – " + TotalIDPointNumber.ToString() + " vnt. ");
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
                    // Unhighlight and commit run whether or not the selection succeeded.
                    baseHatch.Unhighlight();
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Splits one hatch into several. A hatch with more than one loop group is split into one
        /// hatch per group after confirmation; otherwise it is cut by a picked polyline through
        /// MyExtensions.Split. New hatches replace the original and go to the bottom of the draw
        /// order. If the source was classified, the new hatches receive its XDATA and new ID
        /// points, and its old ID points are erased.
        /// </summary>
        public void SplitHatch()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            PromptEntityOptions PEO = new PromptEntityOptions("\nParink brūkšniavimą, kurį nori skaidyti: ");
            PEO.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            PEO.AddAllowedClass(typeof(Hatch), false);
            PromptEntityResult PER = ed.GetEntity(PEO);
            if (PER.Status == PromptStatus.OK)
            {
                ObjectId HatchSourceId = PER.ObjectId;
                ObjectIdCollection addedHatchesIDs = new ObjectIdCollection();
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord CurSpace = MyExtensions.GetCurrentSpace(db, acTrans, OpenMode.ForWrite);
                    Entity hatch_or = acTrans.GetObject(HatchSourceId, OpenMode.ForRead) as Entity;

                    Dictionary<string, string> xdataDictSourceEnt = new Dictionary<string, string>();
                    Dictionary<string, bool> parAttVisibilDict = new Dictionary<string, bool>();

                    // Fallback ID point scale, the drawing's LTSCALE, used when the source has no
                    // ID points.
                    Scale3d sourceHatchBlockScale = new Scale3d(db.Ltscale);
                    string sourceHatchClassCode = "";
                    ObjectIdCollection sourceHatchIdPointNewBlocks = new ObjectIdCollection(); 

                    #region Paimamos XDATA ir atributų matomumo reikšmės iš šaltinio brūkšniavimo ir taikomos ateityje sukuriamiems brūkšniavimams
                    SkaiTopasDataSet.TIO_Row rowSourceHatch = MyExtensions.GetTIOrow(HatchSourceId, acTrans);
                    // The flag simply records whether the source has a classification record;
                    // every later classified step depends on it.
                    bool newHatch2020 = (rowSourceHatch != null) ? true : false; /*GKTR2020 atveju visi naujai sukuriami objektai gaus šaltinio duomenis*/
                    if (newHatch2020 == true)
                    {
                        IdPointsAnnotations IDannotations = new IdPointsAnnotations();
                        TIOentity sourceHatchEnt1 = new TIOentity(HatchSourceId, acTrans, ref IDannotations, rowSourceHatch, true);
                        xdataDictSourceEnt = sourceHatchEnt1.XDATAValueCollection;
                        parAttVisibilDict = sourceHatchEnt1.AttributesVisibilityCollection;

                        // All ID point ids are kept for erasing later. The loop overwrites the
                        // scale, so the last ID point's scale is the one used for the new ID
                        // points.
                        foreach(IdPointsAnnotations.IdPoint2020 idAnnot in sourceHatchEnt1.IdPoints2020)
                        {
                            sourceHatchIdPointNewBlocks.Add(idAnnot.ObjectId);

                            BlockReference IdBlockRefNEW = acTrans.GetObject(idAnnot.ObjectId, OpenMode.ForRead) as BlockReference;
                            sourceHatchBlockScale = IdBlockRefNEW.ScaleFactors;
                        }

                        sourceHatchClassCode = rowSourceHatch.Kodas;
                    }
                    #endregion

                    Hatch dynamicHatch_or = (Hatch)hatch_or;

                    List<Hatch> newHatch2020HatchesList = new List<Hatch>();

                    // More than one key means the hatch is multi-part; with a single group the
                    // polyline split path is used instead.
                    Dictionary<int, HashSet<HatchLoop>> mHatchLoopGroups = MyExtensions.GetSingleHatchLoopGroups(dynamicHatch_or); /*tikrinamas šaltinio brūkšniavimo daugianariškumo statusas*/
                    if (mHatchLoopGroups.Keys.Count > 1) /*aptikus daugianarį, vartotojo klausiama, ar skaidyti vienanariais*/
                    {
                        PromptKeywordOptions PKO = new PromptKeywordOptions("\nParinktas brūkšniavimas yra daugianaris. Ar skaidysi vienanariais? ");
                        PKO.Keywords.Add("Taip");
                        PKO.Keywords.Add("Ne");
                        PKO.Keywords.Default = "Taip";
                        PromptResult PKR = ed.GetKeywords(PKO);
                        // Only an explicit or default "Taip" splits; "Ne" or a cancelled prompt
                        // ends the command without changes.
                        if (PKR.Status == PromptStatus.OK && PKR.StringResult == "Taip")
                        {
                            foreach (var boundary in mHatchLoopGroups.Values)
                            {
                                Hatch newHatch = new Hatch();
                                foreach (HatchLoop loop in boundary)
                                {
                                    newHatch.AppendLoop(loop);
                                }
                                // Associativity is turned off because the new hatch is built from
                                // copied loops and has no boundary objects of its own.
                                newHatch.Associative = false;
                                CurSpace.AppendEntity(newHatch);
                                acTrans.AddNewlyCreatedDBObject(newHatch, true);

                                Entity hatchEnt1 = newHatch;
                                MyExtensions.CopyProperties(hatch_or, ref hatchEnt1, true);

                                // The pattern is evaluated after the properties are copied, so it
                                // is drawn with the copied pattern settings.
                                newHatch.EvaluateHatch(true);

                                addedHatchesIDs.Add(newHatch.ObjectId); 

                                if (newHatch2020 == true)
                                {
                                    newHatch2020HatchesList.Add(newHatch);
                                }
                            }
                            // The source was opened for read, so it must be upgraded before it can
                            // be erased.
                            dynamicHatch_or.UpgradeOpen();
                            dynamicHatch_or.Erase();
                            // On this path a second message with the same count is written by the
                            // draw order block below.
                            ed.WriteMessage("\nDaugianaris brūkšniavimas suskaidytas į vienanarius (" + mHatchLoopGroups.Keys.Count.ToString() + " vnt.)");
                        }
                        else
                        {
                            ed.WriteMessage("\nKomanda nutraukta.");
                        }
                    }
                    else
                    {
                        PromptEntityOptions PEO1 = new PromptEntityOptions("\nParink poliliniją, kuri skiria brūkšniavimą: ");
                        PEO1.SetRejectMessage("\nKlaida! Parink poliliniją! ");
                        PEO1.AddAllowedClass(typeof(Polyline), false);
                        PromptEntityResult PER1 = ed.GetEntity(PEO1);
                        if (PER1.Status == PromptStatus.OK)
                        {
                            Polyline SplitPLine = acTrans.GetObject(PER1.ObjectId, OpenMode.ForRead) as Polyline;
                            // Split returns new, not-yet-added hatches; an empty list means the
                            // polyline does not divide the hatch, and the original is then left
                            // untouched.
                            List<Hatch> splitHatches = MyExtensions.Split(dynamicHatch_or, SplitPLine, acTrans);
                            foreach (Hatch iHatch in splitHatches)
                            {
                                CurSpace.AppendEntity(iHatch);
                                acTrans.AddNewlyCreatedDBObject(iHatch, true);
                                Entity hatchEnt1 = iHatch;
                                MyExtensions.CopyProperties(hatch_or, ref hatchEnt1, true);

                                iHatch.EvaluateHatch(true);
                                addedHatchesIDs.Add(iHatch.ObjectId); 

                                if(newHatch2020 == true)
                                {
                                    newHatch2020HatchesList.Add(iHatch);
                                }
                            }
                            if (splitHatches.Count > 0)
                            {
                                dynamicHatch_or.UpgradeOpen();
                                dynamicHatch_or.Erase();
                            }
                            else
                            {
                                ed.WriteMessage("\nBrūkšniavimas nesuskaidytas, nes polilinija neskiria brūkšniavimo! ");
                            }

                        }
                        else
                        {
                            ed.WriteMessage("\nKomanda nutraukta.");
                        }
                    }

                    // New hatches are moved to the bottom of the draw order as one group, so they
                    // sit beneath the existing drawing content.
                    if (addedHatchesIDs.Count > 0)
                    {
                        DrawOrderTable dot = acTrans.GetObject(CurSpace.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
                        dot.MoveToBottom(addedHatchesIDs);

                        ed.WriteMessage("\nBrūkšniavimas suskaidytas į " + addedHatchesIDs.Count.ToString() + " vnt.");
                    }

                    // This runs only when the source was classified and at least one new hatch was
                    // made, so a cancelled or failed split keeps the source's ID points.
                    if(newHatch2020HatchesList.Count > 0)
                    {
                        //ištrinami šaltinio brūkšniavimo ID taškų blokai
                        foreach(ObjectId delIDblock in sourceHatchIdPointNewBlocks)
                        {
                            BlockReference IdBlockRefNEW = acTrans.GetObject(delIDblock, OpenMode.ForWrite) as BlockReference;
                            IdBlockRefNEW.Erase();
                        }

                        //GKTR 2020 atveju įrašomi XDATA ir sukuriami ID taškai
                        if (bt.Has(sourceHatchClassCode) == false)
                        {
                            MyExtensions.CopyReplaceBlockFromTemplateDatabase(db, acTrans, sourceHatchClassCode);
                        }
                        foreach (Hatch iHatch in newHatch2020HatchesList)
                        {
                            // Each new ID point is placed at the hatch's Origin, lifted to 3D with
                            // a Z of 0, and gets rotation 0 with the scale taken earlier from the
                            // source.
                            Point3d createdIDpointPos = MyExtensions.ToPoint3d(iHatch.Origin, 0);

                            // Every new hatch receives the same source XDATA, even when the block
                            // definition for the code is unavailable and no ID point is created.
                            MyExtensions.AttachXDataGKTR2020(iHatch, acTrans, xdataDictSourceEnt, true); //irasomi GKTR2020 XDATA

                            //sukuriami ir įrašomi id. taškai
                            if (bt.Has(sourceHatchClassCode) == true)
                            {
                                ObjectId BTRobjectID = bt[sourceHatchClassCode];
                                BlockTableRecord BTRobject = acTrans.GetObject(BTRobjectID, OpenMode.ForRead) as BlockTableRecord;

                                //sukuriamas ir įrašomas BlockRef objektas - id. taškas
                                BlockReference IDblockREF = new BlockReference(createdIDpointPos, BTRobjectID);
                                CurSpace.AppendEntity(IDblockREF);
                                acTrans.AddNewlyCreatedDBObject(IDblockREF, true);

                                //nukopijuojamos šaltinio brūkšniavimo savybės
                                Entity IDblock1 = IDblockREF;
                                // Properties come from the original hatch, which is erased by now
                                // but still readable in this transaction.
                                MyExtensions.CopyProperties(hatch_or, ref IDblock1, false);
                                IDblockREF.ScaleFactors = sourceHatchBlockScale;

                                IDblockREF.Rotation = 0;
                                MyExtensions.NewBlockRefAppendAttribFromBlockDef(IDblockREF, acTrans, BTRobject);
                                MyExtensions.FillAttribRefValues2020(IDblockREF, acTrans, xdataDictSourceEnt, parAttVisibilDict); //įrašomi atributai

                                //brūkšniavimas ir id. taškas susiejami vienodu GUID
                                string linkGuid = Guid.NewGuid().ToString("N");
                                // A fresh GUID per hatch pairs each new hatch with its own ID
                                // point only.
                                MyExtensions.SaveLinkGuidGKTR2020(iHatch, acTrans, linkGuid);
                                MyExtensions.SaveLinkGuidGKTR2020(IDblockREF, acTrans, linkGuid);
                            }
                        }
                    }
                    
                    acTrans.Commit();
                }
            }
        }
    }
}
