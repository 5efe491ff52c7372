/*
 * Runs editing commands on the active ZwCAD document, each inside one transaction: copying GKTR
 * data from one block reference, polyline or hatch onto others of the same DXF class, moving
 * raster images to the bottom of the draw order, joining hatches, and splitting hatches. Entities
 * are matched to a TIO row through MyExtensions.GetTIOrow. When a row exists, a TIOentity is built
 * to read the entity's XDATA values, attribute visibility and linked ID point block references.
 * Where a polyline or hatch receives data, its old ID points are erased and a new ID point block
 * named by the TIO Kodas is inserted into the current space. The entity and its new ID point are
 * then tied by one shared GUID string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using static SkaiTopas.MyExtensions;
using static SkaiTopas.MyCommands;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using Dbent = ZwSoft.ZwCAD.DatabaseServices.Entity;
using Dbhatch = ZwSoft.ZwCAD.DatabaseServices.Hatch;
using Dbidppastos = SkaiTopas.IdPointsAnnotations;
using Dbpline = ZwSoft.ZwCAD.DatabaseServices.Polyline;
using Dbsert = ZwSoft.ZwCAD.DatabaseServices.BlockReference;


namespace SkaiTopas
{
    /// <summary>
    /// Has no fields, so no state is kept between commands; each method reads the active document,
    /// editor and database afresh.
    /// </summary>
    public class MyDwgFunctions
    {
        /// <summary>
        /// Asks for one source entity, then for targets filtered to the source's DXF class, and
        /// rewrites each target from the source. A source without a TIO row, or one that is itself
        /// an ID point, is reported and nothing is changed.
        /// </summary>
        public void CopyProperties()
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;



            var peo = new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions("\nParink EO, kurio savybes kopijuosi: ");
            peo.SetRejectMessage("\nKlaida! Parink bloką, poliliniją arba brūkšniavimą! ");
            // These three allowed classes are what the DXF name switches below handle as
            // LWPOLYLINE, HATCH and INSERT.
            peo.AddAllowedClass(typeof(Dbpline), false);
            peo.AddAllowedClass(typeof(Dbhatch), false);
            peo.AddAllowedClass(typeof(Dbsert), false);

            PromptEntityResult selRes = ed.GetEntity(peo);

            if (selRes.Status == PromptStatus.OK)
            {
                using (Transaction t = db.TransactionManager.StartTransaction())
                {
                    ZwSoft.ZwCAD.DatabaseServices.ObjectId selId = selRes.ObjectId;
                    // A null row means the picked entity is not a GKTR object, which is reported
                    // in the else branch near the end.
                    SkaiTopasDataSet.TIO_Row selTIOrow = MyExtensions.GetTIOrow(selId, t);

                    if (selTIOrow != null)
                    {
                        string selKodas = selTIOrow.Kodas;
                        string selClass = selId.ObjectClass.DxfName;

                        // A block reference whose Kodas is in the ID point name list is an ID
                        // point itself and cannot act as a source.
                        if (selClass == "INSERT" && MyCommands.DataSet.TIO.IdPointNamesList.Contains(selKodas))
                        {
                            ed.WriteMessage("\nParinktas EO yra ID taškas ir netinka savybių kopijavimui! ");
                        }
                        else
                        {
                            Dbent selEnt;
                            selEnt = (Dbent)t.GetObject(selId, OpenMode.ForRead);
                            // The source stays highlighted while targets are picked and is
                            // unhighlighted after the target loop.
                            selEnt.Highlight();

                            TypedValue[] filList = new TypedValue[1];

                            // The one-element filter limits the second selection to the source's
                            // DXF class, so each target below is cast to the source's type without
                            // a check.
                            switch (selClass)
                            {
                                case "INSERT":
                                    filList.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                                    break;
                                case "LWPOLYLINE":
                                    filList.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
                                    break;
                                case "HATCH":
                                    filList.SetValue(new TypedValue((int)DxfCode.Start, "HATCH"), 0);
                                    break;
                            }

                            SelectionFilter filter = new SelectionFilter(filList);
                            PromptSelectionOptions pso = new PromptSelectionOptions();
                            pso.MessageForAdding = "\nParink EO, kuriems savybes įklijuosi: ";


                            PromptSelectionResult selection = ed.GetSelection(pso, filter);

                            if (selection.Status == PromptStatus.OK)
                            {
                                // This single IdPointsAnnotations instance is passed by ref into
                                // every TIOentity built during the command.
                                Dbidppastos selDbidppastos = new Dbidppastos();

                                BlockTable bt = (BlockTable)t.GetObject(db.BlockTableId, OpenMode.ForRead);
                                // Current space is opened for write because new block references
                                // are appended to it.
                                BlockTableRecord btr = MyExtensions.GetCurrentSpace(db, t, OpenMode.ForWrite);

                                TIOentity selTIOentity = new TIOentity(selId, t, ref selDbidppastos, selTIOrow, true);
                                Dictionary<string, string> selXdata = selTIOentity.XDATAValueCollection;
                                // Ilgis and Nuolydis are blanked before this dictionary is written
                                // onto targets and into ID point attributes, so those two values
                                // are not carried over; all other keys go across as read from the
                                // source.
                                if (selXdata.ContainsKey("Ilgis")) { selXdata["Ilgis"] = ""; }
                                if (selXdata.ContainsKey("Nuolydis")) { selXdata["Nuolydis"] = ""; }

                                // Used when filling the attributes of each new ID point, so they
                                // follow the source's visibility.
                                Dictionary<string, bool> selAttributesVisibilityCollection = selTIOentity.AttributesVisibilityCollection;

                                



                                foreach (SelectedObject item in selection.Value)
                                {

                                    ZwSoft.ZwCAD.DatabaseServices.ObjectId entryId = item.ObjectId;
                                    // The source can also fall inside the target selection;
                                    // skipping it keeps it from being replaced or erased.
                                    if (entryId != selId)
                                    {
                                        Dbent entryEnt;
                                        entryEnt = (Dbent)t.GetObject(entryId, OpenMode.ForWrite);
                                        switch (selClass)
                                        {
                                            // A block target is not edited in place: a new
                                            // reference to the source's definition is inserted at
                                            // the target's position and the old target is erased,
                                            // so the result has a new ObjectId.
                                            case "INSERT":
                                                Dbsert selSertEnt = (Dbsert)selEnt;
                                                BlockRefParameters selBR = new BlockRefParameters(selSertEnt, t);

                                                string selOriginName = MyExtensions.OriginName(selSertEnt);

                                                // The definition is found by the name OriginName
                                                // returns for the source, and that same definition
                                                // supplies both the new reference and its attribute
                                                // set.
                                                ZwSoft.ZwCAD.DatabaseServices.ObjectId selBlockDefId = bt[selOriginName];
                                                BlockTableRecord selBTR = (BlockTableRecord)t.GetObject(selBlockDefId, OpenMode.ForRead);

                                                Dbsert entrySertEnt = (Dbsert)entryEnt;
                                                Dbsert newSert = new Dbsert(
                                                    entrySertEnt.Position,
                                                    selBlockDefId);
                                                {
                                                    btr.AppendEntity(newSert);
                                                    t.AddNewlyCreatedDBObject(newSert, true);
                                                    Dbent newEnt = (Dbent)newSert;
                                                    // Properties are copied before the attributes are
                                                    // created from the definition; values, heights and
                                                    // visibility of those attributes are then taken from
                                                    // the source through selBR.
                                                    MyExtensions.CopyProperties(selEnt, ref newEnt, false);

                                                    MyExtensions.NewBlockRefAppendAttribFromBlockDef(newSert, t, selBTR);
                                                    selBR.CopyAttribRefsValueHeightVisibility(newSert, t);

                                                    // XDATA on a new block reference is attached with
                                                    // false as the last argument, whereas polyline and
                                                    // hatch targets use true.
                                                    MyExtensions.AttachXDataGKTR2020(newSert, t, selXdata, false);
                                                    entrySertEnt.Erase();
                                                    // The new reference is complete here, so control
                                                    // moves straight to the next selected target.
                                                    continue;
                                                }
                                            case "LWPOLYLINE":
                                            case "HATCH":

                                                // Defaults for the new ID point: scale equal to the
                                                // drawing's LTSCALE, zero rotation, and the origin,
                                                // which serves as the marker for no position found
                                                // yet.
                                                Scale3d ent2020Scale3d = new Scale3d(db.Ltscale);
                                                double ent2020Rotation = 0;
                                                Point3d ent2020Point = Point3d.Origin;

                                                

                                                // The source's first ID point sets the scale when
                                                // one exists; for example, a source ID point scaled
                                                // 0.5 gives every new ID point scale 0.5 whatever
                                                // LTSCALE is.
                                                if (selTIOentity.IdPoints2020.Count > 0)
                                                {
                                                    Dbsert sertEnt0 = (Dbsert)t.GetObject(selTIOentity.IdPoints2020[0].ObjectId, OpenMode.ForRead);
                                                    ent2020Scale3d = sertEnt0.ScaleFactors;
                                                }

                                                // The target's own ID points are reached through its
                                                // TIO row; a target without a row has none to erase.
                                                SkaiTopasDataSet.TIO_Row entryTIOrow = MyExtensions.GetTIOrow(entryId, t);

                                                if (entryTIOrow != null)
                                                {
                                                    TIOentity entTIOentity = new TIOentity(entryId, t, ref selDbidppastos, entryTIOrow, true);

                                                    // Each old ID point is erased and its position kept;
                                                    // with several ID points the last one visited
                                                    // decides where the new one goes.
                                                    foreach (Dbidppastos.IdPoint2020 item0 in entTIOentity.IdPoints2020)
                                                    {
                                                        Dbsert deleteIdPointEnt = (Dbsert)t.GetObject(item0.ObjectId, OpenMode.ForWrite);
                                                        ent2020Point = deleteIdPointEnt.Position;
                                                        deleteIdPointEnt.Erase();
                                                    }
                                                }

                                                // If no ID point position was found, or the only one
                                                // lay exactly at the origin, the position is taken
                                                // from GetIdBlockRefPosition on the target itself.
                                                if (ent2020Point == Point3d.Origin) { ent2020Point = MyExtensions.GetIdBlockRefPosition(entryEnt); }


                                                // Properties are copied first, so
                                                // GetIdBlockRefRotation works on the already updated
                                                // target; its out point is discarded.
                                                MyExtensions.CopyProperties(selEnt, ref entryEnt, false);
                                                ent2020Rotation = MyExtensions.GetIdBlockRefRotation(entryEnt,
                                                    ent2020Point,
                                                    out Point3d _);

                                                MyExtensions.AttachXDataGKTR2020(entryEnt, t, selXdata, true);

                                                // A missing Kodas block is first copied from the
                                                // template database; the second Has check means no
                                                // ID point is placed if that copy did not add it.
                                                if (!bt.Has(selKodas))
                                                {
                                                    MyExtensions.CopyReplaceBlockFromTemplateDatabase(db, t, selKodas);
                                                }

                                                if (bt.Has(selKodas))
                                                {
                                                    ZwSoft.ZwCAD.DatabaseServices.ObjectId idPointId = bt[selKodas];
                                                    BlockTableRecord idPointBtr = (BlockTableRecord)t.GetObject(idPointId, OpenMode.ForRead);

                                                    Dbsert idPointSert = new Dbsert(ent2020Point, idPointId);
                                                    {
                                                        btr.AppendEntity(idPointSert);
                                                        t.AddNewlyCreatedDBObject(idPointSert, true);
                                                        Dbent newEnt = (Dbent)idPointSert;
                                                        MyExtensions.CopyProperties(selEnt, ref newEnt, false);


                                                        // Scale and rotation are assigned after the property
                                                        // copy, so any values the copy set for them are
                                                        // overwritten.
                                                        idPointSert.ScaleFactors = ent2020Scale3d;
                                                        idPointSert.Rotation = ent2020Rotation;

                                                        MyExtensions.NewBlockRefAppendAttribFromBlockDef(
                                                            idPointSert,
                                                            t,
                                                            idPointBtr);

                                                        // Attribute values come from the source XDATA with
                                                        // Ilgis and Nuolydis already blanked, and visibility
                                                        // from the source's visibility map.
                                                        MyExtensions.FillAttribRefValues2020(
                                                            idPointSert,
                                                            t,
                                                            selXdata,
                                                            selAttributesVisibilityCollection);


                                                        // The same 32-hex-digit GUID string (N format, no
                                                        // hyphens) is saved on the target and on its new ID
                                                        // point, which is what links the pair.
                                                        string gt0 = Guid.NewGuid().ToString("N");
                                                        MyExtensions.SaveLinkGuidGKTR2020(entryEnt, t, gt0);
                                                        MyExtensions.SaveLinkGuidGKTR2020(idPointSert, t, gt0);

                                                    }
                                                }


                                                break;
                                        }

                                    }
                                }
                            }
                            // Reached after the target loop or after a cancelled target selection.
                            selEnt.Unhighlight();
                        }
                    }
                    else
                    {
                        ed.WriteMessage("\nParinktas EO nėra GKTR objektas! ");
                    }
                    // Commit also runs when the source was rejected or the target selection was
                    // cancelled; in those cases nothing was modified.
                    t.Commit();
                }
            }
        }
        /// <summary>
        /// atsiunčia nuotraukas į dugną
        /// </summary>
        public void SendImagesBack()
        {
            // Only the current space is scanned, so images in other layouts or block definitions
            // keep their draw order.
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;


            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = MyExtensions.GetCurrentSpace(db, t, OpenMode.ForRead);

                ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection imageIds = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();
                foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId entId in btr)
                {
                    // Images are recognised by DXF name from the ObjectId alone, without opening
                    // each entity.
                    if (entId.ObjectClass.DxfName == "IMAGE")
                    {
                        imageIds.Add(entId);
                    }
                }


                // The draw order table is opened for write only when there is at least one image
                // to move.
                if (imageIds.Count > 0)
                {
                    DrawOrderTable dot = (DrawOrderTable)t.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite);
                    dot.MoveToBottom(imageIds);
                }

                


                t.Commit();
            }

        }
        /// <summary>
        /// Merges other hatches into one picked hatch, then erases the merged hatches together with
        /// any ID points found for them. The picked hatch keeps its ObjectId.
        /// </summary>
        public void JoinHatch()
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;

            // Passed to Join; a false return from Join is reported as a refused multi-part result.
            bool allowMultipleHatches = false;


            var peo = new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions("\nParink brūkšniavimą, kurį nori sujungti su kitu. " +
                "Ar leidi daugianarius? ");
            peo.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            peo.AddAllowedClass(typeof(Dbhatch), false);
            peo.Keywords.Add("Taip");
            peo.Keywords.Add("Ne");
            peo.Keywords.Default = "Ne";

            PromptEntityResult selRes;

            // The same prompt repeats after each keyword: Ne clears the flag, any other keyword
            // sets it, and the chosen keyword becomes the default shown next time. Any status
            // other than a keyword, including cancel, leaves the loop.
            while (true)
            {
                selRes = ed.GetEntity(peo);
                if (selRes.Status == PromptStatus.Keyword)
                {

                    if (selRes.StringResult.StartsWith("Ne"))
                    {
                        allowMultipleHatches = false;
                        peo.Keywords.Default = "Ne";
                    }
                    else
                    {
                        peo.Keywords.Default = "Taip";
                        allowMultipleHatches = true;
                    }
                }
                else
                {
                    break;
                }
            }


            // Only a picked hatch goes on; cancelling ends the command before any transaction
            // starts.
            if (selRes.Status == PromptStatus.OK)
            {

                ZwSoft.ZwCAD.DatabaseServices.ObjectId selId = selRes.ObjectId;

                using (Transaction t = db.TransactionManager.StartTransaction())
                {
                    Dbhatch selDbhatch = (Dbhatch)t.GetObject(selId, OpenMode.ForRead);
                    selDbhatch.Highlight();

                    TypedValue[] filList = new TypedValue[1];
                    filList.SetValue(new TypedValue((int)DxfCode.Start, "HATCH"), 0);
                    SelectionFilter filter = new SelectionFilter(filList);
                    PromptSelectionOptions pso = new PromptSelectionOptions();
                    pso.MessageForAdding = "\nParink prijungiamus brūkšniavimus: ";
                    pso.SingleOnly = false;

                    PromptSelectionResult selection = ed.GetSelection(pso, filter);
                    if (selection.Status == PromptStatus.OK)
                    {
                        ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection objIdCol = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();
                        foreach (SelectedObject item in selection.Value)
                        {
                            // The target is left out of the set to join, so picking only the
                            // target leaves the collection empty and leads to the same-object
                            // message below.
                            if (item.ObjectId != selId)
                            {
                                objIdCol.Add(item.ObjectId);
                            }
                        }
                       

                        // Counted before Join and reported as the number of joined hatches.
                        int selCount = objIdCol.Count;
                        Dbidppastos selDbidppastos = new Dbidppastos();

                        int deletedIDpointsCount = 0;

                        if (selCount > 0)
                        {
                            // Join gets the open transaction and the flag; the erasing below runs
                            // only when it returns true, otherwise only a message is written.
                            bool patched = selDbhatch.Join(objIdCol, t, allowMultipleHatches);
                            if(patched)
                            {
                                foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId item in objIdCol)
                                {
                                    Dbhatch hatchEnt = (Dbhatch)t.GetObject(item, OpenMode.ForWrite);

                                    // Each merged hatch with a TIO row also loses its ID points,
                                    // each one adding to the reported count; for example, joining
                                    // two hatches with one ID point each reports 2 hatches and 2
                                    // ID points.
                                    SkaiTopasDataSet.TIO_Row entryTIOrow = MyExtensions.GetTIOrow(item, t);

                                    if (entryTIOrow != null)
                                    {
                                        TIOentity entTIOentity = new TIOentity(item, t, ref selDbidppastos, entryTIOrow, true);

                                        foreach (Dbidppastos.IdPoint2020 item0 in entTIOentity.IdPoints2020)
                                        {
                                            Dbent deleteIdPointEnt = (Dbent)t.GetObject(item0.ObjectId, OpenMode.ForWrite);

                                            deleteIdPointEnt.Erase();
                                            deletedIDpointsCount += 1;
                                        }
                                    }

                                    // Every merged hatch is erased, whether or not it had a TIO
                                    // row.
                                    hatchEnt.Erase();
                                }
                                ed.WriteMessage("\nPrijungta brūkšniavimų – " + selCount.ToString() + " vnt., ištrinta ID taškų – " + deletedIDpointsCount.ToString() + " vnt. ");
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
                    // Unhighlight and commit also run when the target selection was cancelled or
                    // Join returned false.
                    selDbhatch.Unhighlight();
                    t.Commit();

                }

            }

        }

        /// <summary>
        /// Splits a hatch either into one hatch per loop group, when it has more than one group, or
        /// along a picked polyline. New hatches are moved to the bottom of the draw order. If the
        /// original had a TIO row, its ID points are replaced by one new ID point per new hatch,
        /// carrying the original's XDATA.
        /// </summary>
        public void SplitHatch()
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;

            var peo = new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions("\nParink brūkšniavimą, kurį nori skaidyti: ");
            peo.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            peo.AddAllowedClass(typeof(Dbhatch), false);

            PromptEntityResult selRes = ed.GetEntity(peo);

            if (selRes.Status == PromptStatus.OK)
            {
                ZwSoft.ZwCAD.DatabaseServices.ObjectId selId = selRes.ObjectId;

                // Collects every hatch created, with or without TIO data, for the draw order move
                // and the count message.
                ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection entryObjectIds = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();

                using (Transaction t = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)t.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btr = MyExtensions.GetCurrentSpace(db, t, OpenMode.ForWrite);

                    Dbent selEnt = (Dbent)t.GetObject(selId, OpenMode.ForRead);

                    Dictionary<string, string> selXdata = new Dictionary<string, string>();
                    Dictionary<string, bool> selAttributesVisibilityCollection = new Dictionary<string, bool>();

                    // Used only when the original has no ID points.
                    Scale3d newIdScale3d = new Scale3d(db.Ltscale);

                    string idPointKodas = "";

                    // Old ID point ids are gathered now but erased only after hatches with TIO
                    // data have been created.
                    ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection idPointBREntIdCol = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();

                    SkaiTopasDataSet.TIO_Row selTIOrow = MyExtensions.GetTIOrow(selId, t);
                    bool selIsValidTIO = selTIOrow != null;


                    if (selIsValidTIO)
                    {
                        Dbidppastos selDbidppastos = new Dbidppastos();

                        TIOentity selTIOentity = new TIOentity(selId, t, ref selDbidppastos, selTIOrow, true);

                        selXdata = selTIOentity.XDATAValueCollection;
                        selAttributesVisibilityCollection = selTIOentity.AttributesVisibilityCollection;


                        // Each ID point's scale replaces the previous one, so the last one visited
                        // sets the scale of every new ID point.
                        foreach (Dbidppastos.IdPoint2020 item in selTIOentity.IdPoints2020)
                        {
                            idPointBREntIdCol.Add(item.ObjectId);

                            ZwSoft.ZwCAD.DatabaseServices.BlockReference BR10Ent = (ZwSoft.ZwCAD.DatabaseServices.BlockReference)t.GetObject(item.ObjectId, OpenMode.ForRead);
                            newIdScale3d = BR10Ent.ScaleFactors;
                        }

                        idPointKodas = selTIOrow.Kodas;

                    }
                    

                    Dbhatch selDbhatch = (Dbhatch)selEnt;

                    var newHatches = new List<Dbhatch>();
                    // More than one key takes the per-group path; one key or none takes the
                    // polyline path.
                    Dictionary<int, HashSet<HatchLoop>> loopGroups = MyExtensions.GetSingleHatchLoopGroups(selDbhatch);

                    if (loopGroups.Keys.Count > 1)
                    {
                        var pko = new ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions("\nParinktas brūkšniavimas yra daugianaris. Ar skaidysi vienanariais? ");
                        pko.Keywords.Add("Taip");
                        pko.Keywords.Add("Ne");
                        pko.Keywords.Default = "Taip";

                        ZwSoft.ZwCAD.EditorInput.PromptResult pkr = ed.GetKeywords(pko);

                        // Enter accepts the default Taip; any other answer, or a cancel, ends with
                        // a message and leaves the hatch unchanged.
                        if (pkr.Status == PromptStatus.OK && pkr.StringResult == "Taip")
                        {
                            foreach (HashSet<HatchLoop> singleLoopGroup in loopGroups.Values)
                            {
                                // The new hatch receives this group's loops in the HashSet's
                                // order; for example, three groups give three new hatches, and
                                // then the original is erased.
                                Dbhatch newHatch = new Dbhatch();
                                foreach (HatchLoop loop in singleLoopGroup)
                                {
                                    newHatch.AppendLoop(loop);
                                }

                                //2020-10-29 patikslinta, kad splitintu neassociative
                                newHatch.Associative = false;

                                // Appended before the property copy and evaluation, with true as
                                // the CopyProperties flag for every split result.
                                btr.AppendEntity(newHatch);
                                t.AddNewlyCreatedDBObject(newHatch, true);
                                Dbent newEnt = newHatch;
                                MyExtensions.CopyProperties(selEnt, ref newEnt, true);
                                // Evaluated after the property copy, so evaluation works with the
                                // copied settings.
                                newHatch.EvaluateHatch(true);

                                entryObjectIds.Add(newHatch.ObjectId);
                                // Only hatches split from a TIO entity get an ID point later.
                                if (selIsValidTIO)
                                {
                                    newHatches.Add(newHatch);
                                }
                            }

                            // The original was opened for read, so it must be upgraded before it
                            // can be erased.
                            selDbhatch.UpgradeOpen();
                            selDbhatch.Erase();

                            // The count message after both paths also prints, so this path reports
                            // its count twice.
                            ed.WriteMessage("\nDaugianaris brūkšniavimas suskaidytas į vienanarius (" + loopGroups.Keys.Count.ToString() + " vnt.)");
                        }
                        else { ed.WriteMessage("\nKomanda nutraukta."); }
                    }
                    else
                    {

                        var ppo = new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions("\nParink poliliniją, kuri skiria brūkšniavimą: ");
                        ppo.SetRejectMessage("\nKlaida! Parink poliliniją! ");
                        ppo.AddAllowedClass(typeof(Dbpline), false);
                        PromptEntityResult sepResult = ed.GetEntity(ppo);
                        if (sepResult.Status == PromptStatus.OK)
                        {
                            Dbpline separatorPolyline = (Dbpline)t.GetObject(sepResult.ObjectId, OpenMode.ForRead);
                            // Split returns hatches that are not yet in the database; they are
                            // added here. An empty list means the polyline did not divide the
                            // hatch, and the original is kept.
                            List<Dbhatch> results = selDbhatch.Split(separatorPolyline, t);

                            foreach (Dbhatch item in results)
                            {
                                btr.AppendEntity(item);
                                t.AddNewlyCreatedDBObject(item, true);

                                Dbent newEnt = item;
                                MyExtensions.CopyProperties(selEnt, ref newEnt, true);
                                item.EvaluateHatch(true);

                                entryObjectIds.Add(item.ObjectId);

                                if (selIsValidTIO)
                                {
                                    newHatches.Add(item);
                                }
                            }

                            if (results.Count > 0)
                            {
                                selDbhatch.UpgradeOpen();
                                selDbhatch.Erase();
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

                    // Both paths meet here. Every new hatch is moved beneath the other entities of
                    // the current space, and the count includes all of them.
                    if (entryObjectIds.Count > 0)
                    {
                        DrawOrderTable dot = (DrawOrderTable)t.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite);
                        dot.MoveToBottom(entryObjectIds);

                        ed.WriteMessage("\nBrūkšniavimas suskaidytas į " + entryObjectIds.Count.ToString() + " vnt.");
                    }

                    // The list is non-empty only when the original had a TIO row and at least one
                    // hatch was made, so ID points are never replaced after a cancelled or
                    // unsuccessful split.
                    if (newHatches.Count > 0)
                    {
                        foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId item0 in idPointBREntIdCol)
                        {
                            Dbsert deleteIdPointEnt = (Dbsert)t.GetObject(item0, OpenMode.ForWrite);


                            deleteIdPointEnt.Erase();
                        }

                        // idPointKodas is the original's Kodas; a missing definition is copied
                        // from the template, and if it is still absent the hatches get XDATA but
                        // no ID point.
                        if (!bt.Has(idPointKodas))
                        {
                            MyExtensions.CopyReplaceBlockFromTemplateDatabase(db, t, idPointKodas);
                        }


                        foreach (Dbhatch newHatch in newHatches)
                        {

                            // Each ID point goes at the hatch's Origin, passed to ToPoint3d with
                            // 0, and its rotation is fixed at 0 instead of being derived as in
                            // CopyProperties.
                            Point3d newIdPoint = MyExtensions.ToPoint3d(newHatch.Origin, 0);

                            // Attached with true, as for polyline and hatch targets in
                            // CopyProperties.
                            MyExtensions.AttachXDataGKTR2020(newHatch, t, selXdata, true);

                            if (bt.Has(idPointKodas))
                            {
                                ZwSoft.ZwCAD.DatabaseServices.ObjectId newIdId = bt[idPointKodas];
                                BlockTableRecord newIDBTR = (BlockTableRecord)t.GetObject(newIdId, OpenMode.ForRead);

                                Dbsert newIdSert = new Dbsert(newIdPoint, newIdId);
                                {
                                    btr.AppendEntity(newIdSert);
                                    t.AddNewlyCreatedDBObject(newIdSert, true);
                                    Dbent newEnt = newIdSert;
                                    MyExtensions.CopyProperties(selEnt, ref newEnt, false);

                                    // Assigned after the property copy, so the scale taken from
                                    // the original's ID points is the one that stays.
                                    newIdSert.ScaleFactors = newIdScale3d;
                                    newIdSert.Rotation = 0;

                                    MyExtensions.NewBlockRefAppendAttribFromBlockDef(
                                        newIdSert,
                                        t,
                                        newIDBTR);

                                    MyExtensions.FillAttribRefValues2020(
                                        newIdSert,
                                        t,
                                        selXdata,
                                        selAttributesVisibilityCollection);


                                    // One fresh GUID per hatch is saved on both that hatch and its
                                    // ID point, which is what links each pair.
                                    string gt0 = Guid.NewGuid().ToString("N");
                                    MyExtensions.SaveLinkGuidGKTR2020(newHatch, t, gt0);
                                    MyExtensions.SaveLinkGuidGKTR2020(newIdSert, t, gt0);
                                }
                            }
                        }
                    }

                    
                    // Commits the split, the draw order change and the ID point replacement
                    // together; after a cancel nothing was changed.
                    t.Commit();
                }

            }

        }








    }
}
