/*
 * Provides interactive drawing commands for the active document: each method prompts on the
 * command line, picks an action from the reply, and then queues a native command through
 * SendStringToExecute, runs an insertion jig or a modal dialog, or edits the selected entities
 * inside one transaction that is committed once at the end. The three change methods follow the
 * same path: a filtered selection, one IdPointsAnnotations instance shared by every TIOentity
 * built in the loop, the block table opened for read, the current space opened for write, and a
 * single commit. Interpolate is public and does not open its own transaction, so its caller must
 * supply an open transaction and the current space record. The methods share no fields; each one
 * reads the active document afresh.
 */
using System;
using System.Collections.Generic;
using Teigha.Runtime;
using Bricscad.Runtime;
using Bricscad;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Colors;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {

        /// <summary>
        /// Shows a keyword menu and runs one action for the chosen keyword; Code names the block
        /// that the "S" action inserts and the "K" action filters the selection on.
        /// </summary>
        private void DrawCoordinateGrid(string Code)
        {
            #region Draw my rectangular coordinate grid jig

            // Name of the layer that the north-arrow branch makes current before it inserts the
            // arrow block.
            const string Zero = "0";

            Document doc =
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The message is set after construction, so the constructor gets an empty prompt
            // string.
            PromptKeywordOptions pko = new PromptKeywordOptions("");
            pko.Message = "\nApiforminimo elementai: ";

            pko.Keywords.Add("Sankirta");
            pko.Keywords.Add("sankirtos Koordinatės");
            pko.Keywords.Add("Rėmelis");
            pko.Keywords.Add("Numeris");
            pko.Keywords.Add("Šiaurės rodyklė");
            pko.Keywords.Add("nustatyti Veiklos duomenis");
            pko.Keywords.Add("tvarkyti Ataskaitą");

            pko.AllowNone = true;

            // Arbitrary input is accepted as well as the listed keywords, so the reply may be any
            // text; only its first character decides the branch below.
            pko.AllowArbitraryInput = true;
            PromptResult sel = ed.GetKeywords(pko);

            // On Cancel or an empty Enter (AllowNone) the status is not OK and the method returns
            // without doing anything.
            if (sel.Status == PromptStatus.OK)
            {
                // Dispatch is on the first character only, and the match is case-sensitive; a
                // reply whose first character matches no case reaches default and has no effect.
                string keyword = sel.StringResult.Substring(0, 1);

                switch (keyword)
                {
                    case "S":

                        #region if Origin

                        // SetSnap gets a spacing scaled from LTSCALE (for example 0.5 * 100 = 50)
                        // and true while the jig places grid blocks; the later call with 1 and
                        // false runs only after the jig has returned.
                        db.SetSnap(db.Ltscale * 100, true);
                        //grid block references insert by block jig
                        InsertMyBlocksJig(Code, false);
                        db.SetSnap(1, false);

                        #endregion

                        break;

                    case "K":

                        #region if Originial connections

                        // The filter admits only INSERT entities whose block name equals Code, so
                        // only references of the grid block can be picked.
                        TypedValue[] filList = new TypedValue[4];
                        filList.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                        filList.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 1);
                        filList.SetValue(new TypedValue((int)DxfCode.BlockName, Code), 2);
                        filList.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                        SelectionFilter filter = new SelectionFilter(filList);

                        PromptSelectionOptions pso = new PromptSelectionOptions();
                        pso.MessageForAdding = "\nParink koordinačių tinklo ašių sankirtą: ";

                        // SingleOnly ends the selection after the first pick, so selRes.Value[0]
                        // is the only object the code reads.
                        pso.SingleOnly = true;
                        PromptSelectionResult selRes = ed.GetSelection(pso, filter);

                        if (selRes.Status == PromptStatus.OK)
                        {
                            using (Transaction acTrans = db.TransactionManager.StartTransaction())
                            {
                                // Open the selected object for write
                                BlockReference acEnt = acTrans.GetObject(selRes.Value[0].ObjectId,
                                                                         OpenMode.ForWrite) as BlockReference;
                                // GetAttributeReference returns null when the reference has no
                                // attribute with this tag, which is why each write is guarded.
                                AttributeReference attXRef = acEnt.GetAttributeReference(acTrans, "X", OpenMode.ForWrite);
                                if (attXRef != null)
                                {
                                    // The attribute tagged X receives the drawing's Y coordinate
                                    // and the attribute tagged Y receives the drawing's X; for a
                                    // reference at X = 500, Y = 6100, X shows 6100 and Y shows
                                    // 500.
                                    attXRef.TextString = acEnt.Position.Y.AsString(0);
                                }
                                AttributeReference attYRef = acEnt.GetAttributeReference(acTrans, "Y", OpenMode.ForWrite);
                                if (attYRef != null)
                                {
                                    attYRef.TextString = acEnt.Position.X.AsString(0);
                                }
                                // The attribute texts are written only if the commit is reached;
                                // disposing the transaction without a commit discards them.
                                acTrans.Commit();
                            }

                            // Updates the display - to finish drawing the actual block reference with new attributes.
                            ed.Regen();
                        }

                        #endregion

                        break;

                    // Rėmelio polilinijos sudarymas.
                    case "R":

                        #region if Frame

                        // The snap spacing is scaled by 500 here (LTSCALE 2 gives 1000), and
                        // nothing in this branch resets it once the polyline command ends.
                        db.SetSnap(db.Ltscale * 500, true);
                        // SendStringToExecute queues PLINE to run after the current command
                        // returns, so the frame is drawn by the user at the native prompt and not
                        // inside this method.
                        doc.SendStringToExecute("_.pline\n", false, false, true);

                        #endregion

                        break;

                    case "N":

                        #region if Number

                        // The point prompt allows an empty reply; in that case nothing is created.
                        PromptPointOptions ppo = new PromptPointOptions("");
                        ppo.Message = "\nRodyk tašką: ";
                        ppo.AllowNone = true;
                        PromptPointResult ppr = ed.GetPoint(ppo);

                        if (ppr.Status == PromptStatus.OK)
                        {
                            using (Transaction acTrans = db.TransactionManager.StartTransaction())
                            {
                                Point3d pt = ppr.Value;
                                // The text goes into whichever space is current (model or a
                                // layout), which is opened for write so the entity can be
                                // appended.
                                BlockTableRecord curSpace = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                                DBText acText = new DBText();
                                acText.SetDatabaseDefaults();
                                acText.Position = pt;
                                // The text height follows LTSCALE, so a scale of 5 gives text 10
                                // units high.
                                acText.Height = db.Ltscale * 2;
                                // The label is whatever Nomenklatura returns for the picked point
                                // and the current LTSCALE; the point sets only the text's position
                                // and content.
                                acText.TextString = pt.Nomenklatura(db.Ltscale, false);
                                curSpace.AppendEntity(acText);
                                acTrans.AddNewlyCreatedDBObject(acText, true);
                                acTrans.Commit();
                            }
                        }

                        #endregion

                        break;

                    case "Š":

                        #region if North arrow

                        // The current layer, color, linetype, linetype scale, lineweight,
                        // transparency and thickness are reset before insertion, so the arrow
                        // block takes these neutral defaults and not whatever the user had set.
                        using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        {
                            LayerTable acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                            // Layer "0" exists in every drawing, so the indexer lookup cannot miss
                            // here.
                            ObjectId id = acLyrTbl[Zero];
                            db.Clayer = id;
                            // ACI index 256 means ByLayer.
                            db.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, 256);
                            db.SetLinetype(acTrans, "ByLayer", true);
                            db.Celtscale = 1;
                            db.Celweight = LineWeight.ByLayer;
                            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
                            db.Thickness = 0;
                            // The block definition is copied from the template inside this
                            // transaction and committed before the jig starts, so the definition
                            // exists by the time InsertMyBlocksMovingRotatingJig places a
                            // reference to it.
                            db.CopyReplaceBlockFromTemplateDatabase(acTrans, "Siaures_rodykle");
                            acTrans.Commit();
                        }
                        InsertMyBlocksMovingRotatingJig("Siaures_rodykle", 1);

                        #endregion

                        break;

                    case "V":

                        #region if Activity data

                        // The activity-data dialog is shown modally over the main window, and the
                        // method does not continue until it closes.
                        ActivityDetails.Dlg_ActivityDetails SkaiT_AtlikimoDuomenys =
                            new SkaiTopas.ActivityDetails.Dlg_ActivityDetails();
                        Bricscad.ApplicationServices.Application.ShowModalWindow(Bricscad.ApplicationServices.Application.MainWindow.Handle,
                                    SkaiT_AtlikimoDuomenys, true);

                        #endregion

                        break;

                    case "A":

                        #region if Report

                        // The transaction stays open for the whole time the report dialog is shown
                        // and is passed to it, so the dialog reads and writes the drawing through
                        // it; whatever it changes is kept by the commit once the dialog closes.
                        using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        {

                            MyClasses.Ataskaita.Dlg_Ataskaita ReportByFilter = new SkaiTopas.MyClasses.Ataskaita.Dlg_Ataskaita(acTrans, db);
                            Bricscad.ApplicationServices.Application.ShowModalWindow(Bricscad.ApplicationServices.Application.MainWindow.Handle,
                                        ReportByFilter, true);
                            acTrans.Commit();
                        }

                        #endregion

                        break;

                    default:

                        break;
                }
            }

            #endregion
        }

        /// <summary>
        /// Grafinių elementų parinkimas ir atitinkamai pagal tai -
        /// polilinijų, multilinijų sudarymas ar atitinkama jų apdaila.
        /// </summary>
        private void DrawMultilinePolyline()
        {
            #region Polyline / Multiline / Width

            Document doc =
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptKeywordOptions pko = new PromptKeywordOptions("");
            pko.Message = "\nPasirink grafinio elemento tipą: ";

            // "Multilinija" is the default, so it is what an empty Enter chooses when the host
            // applies defaults; the switch still acts only on an OK status.
            pko.Keywords.Add("Polilinija");
            pko.Keywords.Add("Multilinija");
            pko.Keywords.Add("Keisk multilinijos plotį");

            pko.Keywords.Default = "Multilinija";

            pko.AllowNone = true;

            pko.AllowArbitraryInput = true;
            PromptResult sel = ed.GetKeywords(pko);

            if (sel.Status == PromptStatus.OK)
            {
                string keyword = sel.StringResult.Substring(0, 1);

                switch (keyword)
                {
                    // Both drawing branches only queue a native command (PLINE or MLINE) and
                    // return; the user draws at that command's prompts.
                    case "P":
                        #region if Polyline

                        doc.SendStringToExecute("_.pline\n", false, false, true);

                        #endregion

                        break;
                    case "M":
                        #region if Multiline

                        doc.SendStringToExecute("_.ml\n", false, false, true);

                        #endregion
                        break;
                    case "K":

                        #region if Multiline Width

                        // The width defaults to the current LTSCALE, and zero and negative values
                        // are refused at the prompt, so pdr.Value is always positive when the
                        // status is OK.
                        PromptDoubleOptions pdo =
                            new PromptDoubleOptions("")
                            {
                                Message = "\nĮvesk multilinijos plotį, m: ",

                                DefaultValue = db.Ltscale,
                                UseDefaultValue = true,

                                AllowNegative = false,

                                AllowZero = false,

                                AllowNone = true
                            };
                        PromptDoubleResult pdr = ed.GetDouble(pdo);

                        if (pdr.Status == PromptStatus.OK)
                        {
                            // The linetype scale is the typed width divided by LTSCALE; with a
                            // width of 2 and LTSCALE 0.5 the multiline gets LinetypeScale 4 and
                            // Scale 2.
                            double ltscaleRec = pdr.Value / db.Ltscale;

                            // The filter admits only MLINE entities, so the cast to Mline below
                            // matches the selected type.
                            TypedValue[] filList = new TypedValue[1];
                            filList.SetValue(new TypedValue((int)DxfCode.Start, "MLINE"), 0);

                            SelectionFilter filter = new SelectionFilter(filList);

                            PromptSelectionOptions pso = new PromptSelectionOptions();
                            pso.MessageForAdding = "\nParink multiliniją: ";

                            pso.SingleOnly = true;
                            PromptSelectionResult psr = ed.GetSelection(pso, filter);

                            if (psr.Status == PromptStatus.OK)
                            {
                                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                                {
                                    Mline Mline_Sel = acTrans.GetObject(psr.Value[0].ObjectId,
                                                                         OpenMode.ForWrite) as Mline;

                                    // LinetypeScale and Scale are set together in one transaction,
                                    // so the dash pattern is rescaled along with the width.
                                    Mline_Sel.LinetypeScale = ltscaleRec;
                                    Mline_Sel.Scale = pdr.Value;

                                    acTrans.Commit();
                                }

                            }

                        }

                        #endregion

                        break;
                    default:

                        break;
                }
            }
            #endregion

        }

        /// <summary>
        /// Either colors spot-height blocks against a height the user types and then starts a
        /// polyline for drawing a contour, or turns the selected contour polylines into fitted
        /// ones.
        /// </summary>
        private void DrawContour()
        {
            #region Draw Izobats / contour, and adjust to required scheme

            Document doc =
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptKeywordOptions pko = new PromptKeywordOptions("");
            pko.Message = "\nPasirink veiksmą: ";

            pko.Keywords.Add("Brėžti");
            pko.Keywords.Add("Gludinti ir keisti laužtėmis");

            pko.AllowNone = true;

            // Unlike the other menus, arbitrary input is not allowed here, so only the two
            // keywords or an empty reply are accepted.
            PromptResult sel = ed.GetKeywords(pko);

            if (sel.Status == PromptStatus.OK)
            {
                string keyword = sel.StringResult.Substring(0, 1);

                switch (keyword)
                {
                    case "B":

                        #region Draw

                        // The OR filter matches entities by block name for four fixed codes;
                        // SelectAll then takes every matching entity in the drawing without asking
                        // the user.
                        TypedValue[] flvs = new TypedValue[6];
                        flvs.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
                        flvs.SetValue(new TypedValue((int)DxfCode.BlockName, "2131"), 1);
                        flvs.SetValue(new TypedValue((int)DxfCode.BlockName, "2132"), 2);
                        flvs.SetValue(new TypedValue((int)DxfCode.BlockName, "2133"), 3);
                        flvs.SetValue(new TypedValue((int)DxfCode.BlockName, "2134"), 4);
                        flvs.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 5);
                        SelectionFilter filst = new SelectionFilter(flvs);

                        PromptSelectionResult selResst = ed.SelectAll(filst);

                        // When no such blocks exist, the coloring is skipped, but PLINE is still
                        // queued below.
                        if (selResst.Status == PromptStatus.OK)
                        {
                            PromptDoubleOptions pdo = new PromptDoubleOptions("")
                            {
                                Message = "\nĮvesk altitudę aukščio taškų nuspalvinimui " +
                                          "(atstatyk spalvas su ESC): ",

                                AllowNone = true
                            };
                            PromptDoubleResult pdr = ed.GetDouble(pdo);

                            // One transaction covers both outcomes: a height entered recolors the
                            // blocks, and anything else (Esc or empty Enter) resets them all.
                            using (Transaction acTrans = db.TransactionManager.StartTransaction())
                            {
                                if (pdr.Status == PromptStatus.OK)
                                {
                                    double strashbaze = pdr.Value;

                                    foreach (SelectedObject so in selResst.Value)
                                    {
                                        BlockReference acEnt = acTrans.GetObject(so.ObjectId,
                                                                       OpenMode.ForWrite) as BlockReference;
                                        // GetZ gives the block's height; blocks strictly below the
                                        // entered height get color 7 and all others get color 1,
                                        // so with 100.0 entered a block at 99.5 gets 7 and a block
                                        // at exactly 100.0 gets 1.
                                        double tadaro = acEnt.GetZ(acTrans);

                                        if (tadaro < strashbaze)
                                        {
                                            acEnt.ColorIndex = 7;
                                        }
                                        else
                                        {
                                            acEnt.ColorIndex = 1;
                                        }
                                    }

                                }
                                else
                                {
                                    // Without a height, every matched block goes back to color 7,
                                    // the same color used for blocks below the height.
                                    foreach (SelectedObject so in selResst.Value)
                                    {
                                        BlockReference acEnt = acTrans.GetObject(so.ObjectId,
                                                                       OpenMode.ForWrite) as BlockReference;

                                        acEnt.ColorIndex = 7;
                                    }
                                }
                                acTrans.Commit();
                            }
                        }

                        // PLINE is queued after the recoloring, so the user draws the contour
                        // while the colored spot heights are visible.
                        doc.SendStringToExecute("_.pline\n", false, false, true);

                        #endregion

                        break;
                    case "G":

                        #region Adjust and replace to polylines

                        // The filter is LWPOLYLINE AND (linetype 2121 OR linetype 2122), so only
                        // lightweight polylines with one of these two linetypes pass.
                        TypedValue[] flv = new TypedValue[7];

                        flv.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                        flv.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 1);
                        flv.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 2);
                        flv.SetValue(new TypedValue((int)DxfCode.LinetypeName, "2121"), 3);
                        flv.SetValue(new TypedValue((int)DxfCode.LinetypeName, "2122"), 4);
                        flv.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 5);
                        flv.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);
                        SelectionFilter fil = new SelectionFilter(flv);

                        PromptSelectionOptions pso = new PromptSelectionOptions();
                        pso.MessageForAdding = "\nParink horizontales ir / arba izobatas (įvesk _ALL visoms): ";

                        // SingleOnly is not set here, so any number of polylines can be picked in
                        // one selection.
                        PromptSelectionResult selRes = ed.GetSelection(pso, fil);

                        if (selRes.Status == PromptStatus.OK)
                        {
                            using (Transaction acTrans = db.TransactionManager.StartTransaction())
                            {

                                // The current space is opened for write once and passed into each
                                // conversion, since ToFitNoBulgesPolyline receives it together
                                // with the transaction.
                                BlockTableRecord curSpace = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                                foreach (SelectedObject so in selRes.Value)
                                {
                                    Polyline acPlEnt = acTrans.GetObject(so.ObjectId,
                                                                       OpenMode.ForWrite) as Polyline;
                                    acPlEnt.ToFitNoBulgesPolyline(acTrans, curSpace);
                                }

                                // All conversions are committed together; an exception in any one
                                // leaves the transaction uncommitted, and disposing it discards
                                // every conversion.
                                acTrans.Commit();
                            }
                        }

                        #endregion


                        break;

                    default:

                        break;

                }

            }
            #endregion

        }
        // 2016.09.12
        /// <summary>
        /// Pakeičia taškinius EO pagal naują meniu pasirinktą tipą.
        /// </summary>
        /// <param name="NewTIOrow">Pasirinktas taškas iš meniu duomenų bazės.</param>
        private void PointObjectReplace(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            #region Point Object change

            Document doc =
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            #region dwg objektai, kurie turėtų pasikeisti

            // Any block reference may be picked; the filter does not check the block name, so each
            // reference is handed to TIOentity whatever block it uses.
            TypedValue[] flvs = new TypedValue[1];
            flvs.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);

            SelectionFilter filst = new SelectionFilter(flvs);

            PromptSelectionOptions psos = new PromptSelectionOptions
            {
                MessageForAdding = "\nParink taškinius EO, keičiamus į „" + NewTIOrow.Kodas + "“: ",
            };

            PromptSelectionResult selRes = ed.GetSelection(psos, filst);

            #endregion

            #region Keičiamo EO iteravimas

            if (selRes.Status == PromptStatus.OK)
            {

                //Milestone List:
                IdPointsAnnotations Milestone_idpts = new IdPointsAnnotations();

                // One IdPointsAnnotations instance is passed by ref to every TIOentity built in
                // this transaction, so all replacements in one selection share it.
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read:
                    BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    // The block table is opened for read and the current space for write once,
                    // before the loop, and both are reused by every ReplacePointObject call.
                    BlockTableRecord curSpace = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    foreach (SelectedObject so in selRes.Value)
                    {
                        TIOentity ChangeTIO = new TIOentity(so.ObjectId, acTrans, ref Milestone_idpts, null, true);
                        ChangeTIO.ReplacePointObject(NewTIOrow, acBlkTbl, ref curSpace);
                    }

                    // All replacements are committed together after the loop, so the whole
                    // selection is changed in one undoable step.
                    acTrans.Commit();
                }
            }

            #endregion

            #endregion

        }

        /// <summary>
        /// Pakeičia linijinius EO pagal naują meniu pasirinktą tipą,
        /// leidžiant sukeisti polilinijas / multilinijas.
        /// </summary>
        /// <param name="NewTIOrow">Pasirinktas taškas iš meniu duomenų bazės.</param>
        private void LineObjectChange(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            #region Line - Area Object change

            Document doc =
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            #region dwg objektai, kurie turėtų pasikeisti

            // The OR filter admits lightweight polylines and multilines together, so a single
            // selection can mix both kinds.
            TypedValue[] flvs = new TypedValue[4];
            flvs.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            flvs.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 1);
            flvs.SetValue(new TypedValue((int)DxfCode.Start, "MLINE"), 2);
            flvs.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 3);

            SelectionFilter filst = new SelectionFilter(flvs);

            PromptSelectionOptions pso = new PromptSelectionOptions();
            // The keywords can be typed during the selection prompt; "Ne" is the default, and
            // GetDisplayString(false) appends their list to the message.
            pso.Keywords.Add("Taip");
            pso.Keywords.Add("Ne");
            pso.Keywords.Default = "Ne";

            string kwords = pso.Keywords.GetDisplayString(false);

            pso.MessageForAdding =
            "\nParink linijinius EO, keičiamus į „" + NewTIOrow.Kodas + "“ " +
            "arba leisk sukeist polilinijas / multilinijas: " + kwords;

            // The flag is captured by the handler below and read only after GetSelection returns;
            // each keyword typed overwrites it, so the last one entered before the selection ends
            // decides the value.
            bool SwapPolyMulti = false;
            pso.KeywordInput += delegate (object sender, SelectionTextInputEventArgs e)
            {
                // Only the exact string "Taip" turns swapping on; any other keyword input turns it
                // off.
                if (e.Input == "Taip")
                {
                    SwapPolyMulti = true;
                }
                else
                {
                    SwapPolyMulti = false;
                }
            };

            PromptSelectionResult selRes = ed.GetSelection(pso, filst);

            #endregion

            #region Keičiamo EO iteravimas

            if (selRes.Status == PromptStatus.OK)
            {

                //Milestone List:
                IdPointsAnnotations Milestone_idpts = new IdPointsAnnotations();

                // As in PointObjectReplace, the shared IdPointsAnnotations, the block table opened
                // for read and the writable current space are set up once and used by every entity
                // in the loop.
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read:
                    BlockTable acBlkTbl = acTrans
                        .GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    BlockTableRecord curSpace = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    foreach (SelectedObject so in selRes.Value)
                    {
                        TIOentity ChangeTIO = new TIOentity(so.ObjectId, acTrans, ref Milestone_idpts, null, true);
                        // The swap flag chosen during selection is passed unchanged to every
                        // selected entity, so one answer applies to the whole selection.
                        ChangeTIO.ChangeLineAreaObject(NewTIOrow, acBlkTbl, ref curSpace, SwapPolyMulti);
                    }

                    acTrans.Commit();
                }
            }

            #endregion

            #endregion

        }

        // 2018.06.12
        /// <summary>
        /// Pakeičia plotinius EO pagal naują meniu pasirinktą, įvedantį tipą.
        /// </summary>
        /// <param name="NewTIOrow">Pasirinktas taškas iš meniu duomenų bazės.</param>
        private void AreaObjectChange(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            #region Area Object change

            Document doc =
                Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            #region dwg objektai, kurie turėtų pasikeisti

            // Only HATCH entities can be selected, so area objects are changed through their
            // hatches.
            TypedValue[] flv = new TypedValue[1];

            flv.SetValue(new TypedValue((int)DxfCode.Start, "HATCH"), 0);

            SelectionFilter fil = new SelectionFilter(flv);

            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "\nParink plotinius EO, keičiamus į „" + NewTIOrow.Kodas + "“: ";

            PromptSelectionResult selRes = ed.GetSelection(pso, fil);

            #endregion

            #region Keičiamo EO iteravimas

            if (selRes.Status == PromptStatus.OK)
            {

                //Milestone List:
                IdPointsAnnotations Milestone_idpts = new IdPointsAnnotations();

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read:
                    BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    BlockTableRecord curSpace = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    foreach (SelectedObject so in selRes.Value)
                    {
                        TIOentity ChangeTIO = new TIOentity(so.ObjectId, acTrans, ref Milestone_idpts, null, true);

                        // The same ChangeLineAreaObject used for line objects is called, with
                        // swapping always off, since the swap choice applies only to polylines and
                        // multilines.
                        ChangeTIO.ChangeLineAreaObject(NewTIOrow, acBlkTbl, ref curSpace, false);
                    }

                    acTrans.Commit();
                }
            }

            #endregion

            #endregion

        }

        /// <summary>
        /// Sudaro interpoliacinį tekstą, ant ištraukto matavimo taško bloko.
        /// </summary>
        /// <param name="BasePoint">Pirmas pasirinktas EO - pagrindas.</param>
        /// <param name="InterpolatePoint">Antras pasirinktas EO - taškas, kurį interpoliuosime.</param>
        /// <param name="step">Interpoliacijos žingsnis.</param>
        /// <param name="acTrans">Transakcija</param>
        /// <param name="acCurDb">Atidaryta brėžinio duomenų bazė.</param>
        /// <param name="curSpace">Dabartinio dwg tarpo blokas.</param>
        public void Interpolate(BlockReference BasePoint, BlockReference InterpolatePoint, double step, Transaction acTrans, Database acCurDb, ref BlockTableRecord curSpace)
        {
            #region Coordinates

            // The height of each point comes from GetZ and not from Position.Z; the planar
            // distance uses X and Y only.
            double x1 = BasePoint.Position.X;
            double y1 = BasePoint.Position.Y;
            double z1 = BasePoint.GetZ(acTrans);

            double x2 = InterpolatePoint.Position.X;
            double y2 = InterpolatePoint.Position.Y;

            double z2 = InterpolatePoint.GetZ(acTrans);

            // zPerMeter is the height change per unit of horizontal distance; with points 40 apart
            // and heights 10 and 12 it is 0.05.
            double difZ = System.Math.Abs(z1 - z2); //Z per visą atstumą
            double planeDist = System.Math.Sqrt(System.Math.Pow(x1 - x2, 2) +
                                          System.Math.Pow(y1 - y2, 2));
            double zPerMeter = difZ / planeDist;

            // The horizontal direction angle is measured from the base point toward the
            // interpolated point on the XY plane.
            Vector3d vectorz = BasePoint.Position.GetVectorTo(InterpolatePoint.Position);

            double alfa = System.Math.Abs(vectorz.AngleOnPlane(new Plane()));
            double addx, addy;

            //Jei reikia - pertvarkom - kadangi nežinia, kuris taškas bus aukštesnis:
            #region Pertvarkom

            if (z1 > z2)
            {
                // When the base point is the higher one, the endpoints are swapped and the angle
                // is turned by half a turn, so the walk always starts at the lower point and heads
                // toward the higher one.
                alfa -= System.Math.PI;

                var x1c = x1;
                var y1c = y1;
                var z1c = z1;

                x1 = x2;
                y1 = y2;
                z1 = z2;

                x2 = x1c;
                y2 = y1c;
                z2 = z1c;
            }

            #endregion

            #endregion

            #region Interpoliacijos

            double Fixed = z1.Fix();

            // The first label is the first multiple of step above z1. Example: z1 = 12.30,
            // Fixed = 12, step = 0.5 gives 12.5; with step 0.2 it gives 12.4.
            double z = Fixed + (System.Math.Floor((z1 - Fixed) / step) + 1) * step;

            // The text style table must contain a style named "STANDARD"; the indexer lookup below
            // depends on it.
            TextStyleTable acT =
                acTrans.GetObject(acCurDb.TextStyleTableId,
                                    OpenMode.ForRead)
                                        as TextStyleTable;
            // Labels are placed for every step value above the lower height and strictly below the
            // higher one; because the first value is already above z1, equal heights produce no
            // labels.
            while (z < z2)
            {
                // Each label sits at (z - z1) / zPerMeter horizontal units from the lower point;
                // with z1 = 10, zPerMeter = 0.05 and z = 10.5 that is 10 units along the
                // direction.
                addx = x1 + System.Math.Cos(alfa) * (z - z1) / zPerMeter;
                addy = y1 + System.Math.Sin(alfa) * (z - z1) / zPerMeter;

                DBText acText = new DBText();
                // The label shows the height from AsString(2), and the text's own Z is set to that
                // height as well.
                acText.TextString = z.AsString(2);
                acText.TextStyleId = acT["STANDARD"];
                acText.WidthFactor = .80;
                // Assigning a layer by name requires a layer named "_interpoliacija" to exist
                // already in the drawing.
                acText.Layer = "_interpoliacija";
                acText.Linetype = "ByLayer";
                acText.LineWeight = LineWeight.ByLayer;
                acText.Color = Color.FromColorIndex(
                    ColorMethod.ByAci, 256);
                // Text height is half of LTSCALE, so LTSCALE 2 gives text 1 unit high.
                acText.Height = 0.5 * acCurDb.Ltscale;
                acText.Position = new Point3d(addx, addy, z);
                curSpace.AppendEntity(acText);
                acTrans.AddNewlyCreatedDBObject(acText, true);

                // The height advances by the same step as the first label, so with z1 = 12.3, z2 =
                // 13.4 and step 0.5 the labels read 12.5, 13.0 and 13.5 is never reached.
                z += step;
            }

            #endregion
        }

    }
}
