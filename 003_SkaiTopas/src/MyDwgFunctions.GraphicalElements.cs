/*
 * Keyword-driven drawing commands for the active ZwCAD document. Each method takes the active
 * document, database and editor and asks the user for a keyword, point, number or selection. It
 * then either edits entities inside a transaction or queues a native command such as PLINE or ML
 * with SendStringToExecute, and that command runs only after the method returns. The database's
 * Ltscale serves as the scale factor for snap spacing, text height and multiline width. The three
 * replacer methods follow one pattern: filter a selection by entity type, create one
 * IdPointsAnnotations per call, pass it by reference to a TIOentity for every selected object, and
 * commit all changes in a single transaction.
 */
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Colors;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        #region: [GRAPHICAL ELEMENTS]
        //_____________________________________________[PIRMA KOLONA: SIE ELEMENTAI]
        #region: [NIVELIRAVIMO TINKLAS]
        private void DrawCoordinateGrid(string Code)
        {
            // Every method here starts from the MDI active document, so it acts on whichever
            // drawing has focus when the command runs.
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions pko =
            new ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions("");
            pko.Message = "\nApiforminimo elementai: ";
            pko.Keywords.Add("Sankirta");
            pko.Keywords.Add("sankirtos Koordinatės");
            pko.Keywords.Add("Rėmelis");
            pko.Keywords.Add("Numeris");
            pko.Keywords.Add("Šiaurės rodyklė");
            pko.Keywords.Add("nustatyti Veiklos duomenis");
            pko.Keywords.Add("tvarkyti Ataskaitą");

            // AllowNone and AllowArbitraryInput widen what the prompt accepts, but only a Keyword
            // status reaches the switch below; any other status ends the method with no change.
            pko.AllowNone = true;
            pko.AllowArbitraryInput = true;

            ZwSoft.ZwCAD.EditorInput.PromptResult pkr = ed.GetKeywords(pko);

            if (pkr.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.Keyword)
            {
                // Only the first character of the returned string picks the branch, so each case
                // label must equal the first character of the string the prompt returns for its
                // keyword; anything else falls to default and nothing happens.
                string SubKeyS = pkr.StringResult.Substring(0, 1);

                switch (SubKeyS)
                {
                    case "S":
                        // The snap spacing is scaled by Ltscale for the insertion jig, so Ltscale
                        // 0.5 gives a 50-unit snap. After the jig returns, the spacing is set to 1
                        // and snap is turned off, so these three calls must keep this order.
                        db.SetSnap(db.Ltscale * 100, true);
                        this.InsertMyBlocksJig(Code);
                        db.SetSnap(1, false);
                        break;

                    case "K":
                        // The filter limits the pick to block references whose block name equals
                        // Code, the same string the S branch hands to the jig.
                        ZwSoft.ZwCAD.DatabaseServices.TypedValue[] filterlist_topasnumeris = new ZwSoft.ZwCAD.DatabaseServices.TypedValue[4];
                        filterlist_topasnumeris.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Start, "INSERT"), 0);
                        filterlist_topasnumeris.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "<AND"), 1);
                        filterlist_topasnumeris.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.BlockName, Code), 2);
                        filterlist_topasnumeris.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "AND>"), 3);
                        
                        ZwSoft.ZwCAD.EditorInput.SelectionFilter Filter_topasnumeris = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(filterlist_topasnumeris);
                        ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions Options_topasnumeris = new ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions();
                        Options_topasnumeris.MessageForAdding = "\nParink koordinačių tinklo ašių sankirtą: ";
                        // SingleOnly ends selection after one pick, so Value[0] below is the only
                        // selected object.
                        Options_topasnumeris.SingleOnly = true;

                        ZwSoft.ZwCAD.EditorInput.PromptSelectionResult Presult_topasnumeris = ed.GetSelection(Options_topasnumeris, Filter_topasnumeris);
                        if (Presult_topasnumeris.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                        {
                            using (ZwSoft.ZwCAD.DatabaseServices.Transaction trtopasnumeris = db.TransactionManager.StartTransaction())
                            {
                                // The block is opened for write because its attribute texts are
                                // rewritten; the INSERT filter makes the cast to BlockReference
                                // hold.
                                ZwSoft.ZwCAD.DatabaseServices.BlockReference b_topasnumeris = (ZwSoft.ZwCAD.DatabaseServices.BlockReference)trtopasnumeris.GetObject(Presult_topasnumeris.Value[0].ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

                                // The X attribute receives the insertion point's Y value and the Y
                                // attribute receives its X value. A block at (500, 6100) therefore
                                // gets X = 6100 and Y = 500. A null attribute result is skipped.
                                ZwSoft.ZwCAD.DatabaseServices.AttributeReference att_Radimo_centras_x = b_topasnumeris.GetAttributeReference(trtopasnumeris, "X", ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);
                                if (att_Radimo_centras_x != null)
                                {
                                    att_Radimo_centras_x.TextString = b_topasnumeris.Position.Y.AsString();
                                }

                                ZwSoft.ZwCAD.DatabaseServices.AttributeReference att_Radimo_centras_y = b_topasnumeris.GetAttributeReference(trtopasnumeris, "Y", ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);
                                if (att_Radimo_centras_y != null)
                                {
                                    att_Radimo_centras_y.TextString = b_topasnumeris.Position.X.AsString();
                                }

                                trtopasnumeris.Commit();
                            }
                            // Regenerating after the commit makes the rewritten attribute texts
                            // show on screen.
                            ed.Regen();
                        }
                        break;

                    case "R":
                        // The snap spacing here is Ltscale times 500, for example 500 units at
                        // Ltscale 1, and nothing in this branch turns snap back off.
                        db.SetSnap(db.Ltscale * 500, true);
                        // The queued PLINE runs after this method returns, so the snap set just
                        // above is active while the user draws.
                        doc.SendStringToExecute("_.pline" + "\n", false, false, true);
                        break;

                    case "N":
                        ZwSoft.ZwCAD.EditorInput.PromptPointOptions ppop = new ZwSoft.ZwCAD.EditorInput.PromptPointOptions("");
                        ppop.Message = "\nRodyk tašką: ";
                        ppop.AllowNone = true;
                        // AllowNone lets Enter end the prompt; both Cancel and None leave the
                        // switch without creating any text.
                        ZwSoft.ZwCAD.EditorInput.PromptPointResult ppres = ed.GetPoint(ppop);

                        ZwSoft.ZwCAD.Geometry.Point3d Central_P = ppres.Value;
                        if (ppres.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.Cancel || ppres.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.None)
                        {
                            break;
                        }
                        if (ppres.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                        {
                            using (ZwSoft.ZwCAD.DatabaseServices.Transaction tr1 = db.TransactionManager.StartTransaction())
                            {
                                ZwSoft.ZwCAD.Geometry.Point3d p = ppres.Value;

                                ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord ms = db.GetCurrentSpace(tr1, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

                                ZwSoft.ZwCAD.DatabaseServices.DBText t = new ZwSoft.ZwCAD.DatabaseServices.DBText();
                                t.SetDatabaseDefaults();
                                t.Position = p;
                                // The text height follows the drawing scale: Ltscale 0.5 gives
                                // height 1.
                                t.Height = db.Ltscale * 2;
                                // The label string is computed by Nomenklatura from the picked
                                // point and Ltscale.
                                t.TextString = p.Nomenklatura(db.Ltscale);
                                // The new text must be appended to the current space and
                                // registered with the transaction before the commit, or it would
                                // not become part of the drawing.
                                ms.AppendEntity(t);
                                tr1.AddNewlyCreatedDBObject(t, true);
                                tr1.Commit();
                            }
                        }
                        break;

                    case "Š":
                        using (ZwSoft.ZwCAD.DatabaseServices.Transaction NewLayerLinetypeTransaction = db.TransactionManager.StartTransaction())
                        {
                            ZwSoft.ZwCAD.DatabaseServices.LayerTable layt0 = (ZwSoft.ZwCAD.DatabaseServices.LayerTable)
                             NewLayerLinetypeTransaction.GetObject(db.LayerTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                            // Layer 0 exists in every drawing, so looking it up by name always
                            // finds it.
                            ZwSoft.ZwCAD.DatabaseServices.ObjectId Layer0Id = layt0["0"];
                            db.Clayer = Layer0Id;

                            // ACI index 256 means ByLayer. With the settings below, new entities
                            // take color, linetype, lineweight and transparency from layer 0, with
                            // linetype scale 1 and zero thickness.
                            db.Cecolor = ZwSoft.ZwCAD.Colors.Color.FromColorIndex(ZwSoft.ZwCAD.Colors.ColorMethod.ByAci, 256);
                            db.SetLinetype(NewLayerLinetypeTransaction, "ByLayer", true);
                            db.Celtscale = 1;
                            db.Celweight = ZwSoft.ZwCAD.DatabaseServices.LineWeight.ByLayer;
                            db.Cetransparency = new ZwSoft.ZwCAD.Colors.Transparency(ZwSoft.ZwCAD.Colors.TransparencyMethod.ByLayer);
                            db.Thickness = 0;

                            //Pakeičia egzistuojantį bloką Siaurės rodyklės pagal template.
                            db.CopyReplaceBlockFromTemplateDatabase(NewLayerLinetypeTransaction, "Siaures_rodykle");

                            // Committing before the jig makes the current-entity settings and the
                            // replaced Siaures_rodykle definition apply to the insertion that
                            // follows.
                            NewLayerLinetypeTransaction.Commit();
                        }

                        this.InsertMyBlocksMovingRotatingJig("Siaures_rodykle", 1);
                        break;

                    case "V":
                        ActivityDetails.Dlg_ActivityDetails ADV = new ActivityDetails.Dlg_ActivityDetails();
                        // The dialog is modal, so execution stays here until it closes.
                        ZwSoft.ZwCAD.ApplicationServices.Application.ShowModalWindow(ZwSoft.ZwCAD.ApplicationServices.Application.MainWindow.Handle, ADV, true);
                        break;

                    case "A":

                        // The transaction is opened before the dialog and passed to it together
                        // with the database, so whatever the dialog reads or writes through it is
                        // covered by this one commit.
                        using (ZwSoft.ZwCAD.DatabaseServices.Transaction Ataskaita_Transaction = db.TransactionManager.StartTransaction())
                        {
                            MyClasses.Ataskaita.Dlg_Ataskaita AtaskaitaDialogas = new MyClasses.Ataskaita.Dlg_Ataskaita(Ataskaita_Transaction, db);

                            ZwSoft.ZwCAD.ApplicationServices.Application.ShowModalWindow(ZwSoft.ZwCAD.ApplicationServices.Application.MainWindow.Handle, AtaskaitaDialogas, true);

                            // The commit runs after the modal dialog closes, with no check of how
                            // the dialog was closed.
                            Ataskaita_Transaction.Commit();
                        }
                        break;

                    default:
                        break;
                }
            }
        }
        #endregion
        #region: [MULTILINIJOS BRĖŽIMAS]
        /// <summary>
        /// Offers three choices: queue the native PLINE or ML command, or set the width of one
        /// picked multiline. The two command branches return at once and leave drawing to the
        /// queued command.
        /// </summary>
        private void DrawMultilinePolyline()
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions pko =
            new ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions("");
            pko.Message = "\nPasirink grafinio elemento tipą: ";
            pko.Keywords.Add("Polilinija");
            pko.Keywords.Add("Multilinija");
            pko.Keywords.Add("Keisk multilinijos plotį");
            pko.Keywords.Default = "Multilinija";

            pko.AllowNone = true;
            pko.AllowArbitraryInput = true;

            ZwSoft.ZwCAD.EditorInput.PromptResult pkr = ed.GetKeywords(pko);

            if (pkr.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.Keyword)
            {
                string SubKeyS = pkr.StringResult.Substring(0, 1);

                switch (SubKeyS)
                {
                    case "P":
                        doc.SendStringToExecute("_.pline" + "\n", false, false, true);
                        break;

                    case "M":
                        doc.SendStringToExecute("_.ml" + "\n", false, false, true);
                        break;

                    case "K":
                        ZwSoft.ZwCAD.EditorInput.PromptDoubleOptions dpopt = new ZwSoft.ZwCAD.EditorInput.PromptDoubleOptions("");
                        dpopt.Message = "\nĮvesk multilinijos plotį, m: ";
                        // The proposed width is Ltscale, and the prompt refuses zero or negative
                        // entries, so the division below always receives a positive value.
                        dpopt.DefaultValue = db.Ltscale;
                        dpopt.UseDefaultValue = true;

                        dpopt.AllowNegative = false;
                        dpopt.AllowZero = false;
                        dpopt.AllowNone = true;
                        ZwSoft.ZwCAD.EditorInput.PromptDoubleResult lres = ed.GetDouble(dpopt);
                        if (lres.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                        {
                            // The linetype scale is the width relative to Ltscale, while Scale
                            // takes the width itself: width 2 at Ltscale 0.5 gives LinetypeScale 4
                            // and Scale 2.
                            double lineScale = lres.Value / db.Ltscale;

                            ZwSoft.ZwCAD.DatabaseServices.TypedValue[] filterlist_mlines = new ZwSoft.ZwCAD.DatabaseServices.TypedValue[1];
                            filterlist_mlines.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Start, "MLINE"), 0);

                            ZwSoft.ZwCAD.EditorInput.SelectionFilter Filter_mlines = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(filterlist_mlines);
                            ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions Options_mlines = new ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions();
                            Options_mlines.MessageForAdding = "\nParink multiliniją: ";
                            // Only one MLINE is taken, and the type filter makes the cast to Mline
                            // below hold.
                            Options_mlines.SingleOnly = true;

                            ZwSoft.ZwCAD.EditorInput.PromptSelectionResult Presult_mlines = ed.GetSelection(Options_mlines, Filter_mlines);
                            if (Presult_mlines.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                            {
                                using (ZwSoft.ZwCAD.DatabaseServices.Transaction trmlines = db.TransactionManager.StartTransaction())
                                {
                                    ZwSoft.ZwCAD.DatabaseServices.Mline ml = (ZwSoft.ZwCAD.DatabaseServices.Mline)trmlines.GetObject(Presult_mlines.Value[0].ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);
                                    ml.LinetypeScale = lineScale;
                                    ml.Scale = lres.Value;

                                    trmlines.Commit();
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }
        #endregion
        #region: [KONTŪRŲ KEITIMAS]
        // Vaizduoja Kontūrus ir gludina.
        private void DrawContour()
        {
            // The B branch colors the blocks named 2131 to 2134 against an entered altitude and
            // then queues PLINE; the G branch converts picked LWPOLYLINEs of linetype 2121 or 2122
            // with ToFitNoBulgesPolyline.
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions pko =
           new ZwSoft.ZwCAD.EditorInput.PromptKeywordOptions("");
            pko.Message = "\nPasirink veiksmą: ";
            pko.Keywords.Add("Brėžti");
            pko.Keywords.Add("Gludinti ir keisti laužtėmis");

            pko.AllowNone = true;

            ZwSoft.ZwCAD.EditorInput.PromptResult pkr = ed.GetKeywords(pko);

            if (pkr.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.Keyword)
            {
                string SubKeyS = pkr.StringResult.Substring(0, 1);

                switch (SubKeyS)
                {
                    case "B":
                        // The OR group matches the four listed block names; only the BlockName
                        // code is tested, with no entity-type entry.
                        ZwSoft.ZwCAD.DatabaseServices.TypedValue[] filterlist_heights = new ZwSoft.ZwCAD.DatabaseServices.TypedValue[6];
                        filterlist_heights.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "<OR"), 0);

                        filterlist_heights.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.BlockName, "2131"), 1);
                        filterlist_heights.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.BlockName, "2132"), 2);
                        filterlist_heights.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.BlockName, "2133"), 3);
                        filterlist_heights.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.BlockName, "2134"), 4);

                        filterlist_heights.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "OR>"), 5);

                        ZwSoft.ZwCAD.EditorInput.SelectionFilter Filter_hights = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(filterlist_heights);

                        // SelectAll collects every match in the drawing without asking the user.
                        // If none match, the coloring is skipped but PLINE is still queued below.
                        ZwSoft.ZwCAD.EditorInput.PromptSelectionResult PSres2 = ed.SelectAll(Filter_hights);
                        if (PSres2.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                        {
                            ZwSoft.ZwCAD.EditorInput.PromptDoubleOptions dpopt = new ZwSoft.ZwCAD.EditorInput.PromptDoubleOptions("");
                            dpopt.Message = "\nĮvesk altitudę aukščio taškų nuspalvinimui (atstatyk spalvas su ESC): ";
                            // AllowNone lets Enter return without a value. Any non-OK status,
                            // whether Enter or Esc, takes the else branch that sets every matched
                            // block to ACI 7.
                            dpopt.AllowNone = true;
                            ZwSoft.ZwCAD.EditorInput.PromptDoubleResult k = ed.GetDouble(dpopt);

                            using (ZwSoft.ZwCAD.DatabaseServices.Transaction trColor = db.TransactionManager.StartTransaction())
                            {
                                if (k.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                                {
                                    double DlgAlt = k.Value;
                                    foreach (ZwSoft.ZwCAD.EditorInput.SelectedObject blRef in PSres2.Value)
                                    {
                                        ZwSoft.ZwCAD.DatabaseServices.BlockReference br = (ZwSoft.ZwCAD.DatabaseServices.BlockReference)trColor.GetObject(blRef.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);
                                        // Each block's elevation from GetZ is compared with the
                                        // entered altitude. With 100 entered, 99.5 gives ACI 7,
                                        // while 100 or more gives ACI 1, so equality counts as at
                                        // or above.
                                        double zet = br.GetZ(trColor);
                                        if (zet < DlgAlt)
                                        {
                                            br.ColorIndex = 7;
                                        }
                                        else
                                        {
                                            br.ColorIndex = 1;
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (ZwSoft.ZwCAD.EditorInput.SelectedObject blRef in PSres2.Value)
                                    {
                                        ZwSoft.ZwCAD.DatabaseServices.BlockReference br = (ZwSoft.ZwCAD.DatabaseServices.BlockReference)trColor.GetObject(blRef.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);
                                        br.ColorIndex = 7;
                                    }
                                }
                                // The commit runs in both branches, so a reset to ACI 7 is saved
                                // just as a coloring is.
                                trColor.Commit();
                            }
                        }
                        // PLINE is queued after the coloring transaction has been committed, so
                        // the user draws with the new colors already in place.
                        doc.SendStringToExecute("_.pline" + "\n", false, false, true);
                        break;

                    case "G":
                        // The filter requires LWPOLYLINE AND a linetype named 2121 or 2122;
                        // nesting the OR group inside the AND group keeps both conditions.
                        ZwSoft.ZwCAD.DatabaseServices.TypedValue[] filterlist_horls = new ZwSoft.ZwCAD.DatabaseServices.TypedValue[7];
                        filterlist_horls.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "<AND"), 0);
                        filterlist_horls.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"), 1);

                        filterlist_horls.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "<OR"), 2);

                        filterlist_horls.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.LinetypeName, "2121"), 3);
                        filterlist_horls.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.LinetypeName, "2122"), 4);

                        filterlist_horls.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "OR>"), 5);

                        filterlist_horls.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "AND>"), 6);

                        ZwSoft.ZwCAD.EditorInput.SelectionFilter Filter_horls = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(filterlist_horls);

                        ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions Options_horls = new ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions();
                        // Multiple picks are allowed here, unlike the single-pick prompts above.
                        Options_horls.MessageForAdding = "\nParink horizontales ir / arba izobatas (įvesk _ALL visoms): ";

                        ZwSoft.ZwCAD.EditorInput.PromptSelectionResult Presult_horls = ed.GetSelection(Options_horls, Filter_horls);
                        if (Presult_horls.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                        {
                            using (ZwSoft.ZwCAD.DatabaseServices.Transaction trGLUD = db.TransactionManager.StartTransaction())
                            {
                                // The current space is opened once for write and passed, with the
                                // transaction, to ToFitNoBulgesPolyline for every polyline.
                                ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord ms = db.GetCurrentSpace(trGLUD, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);
                                foreach (ZwSoft.ZwCAD.EditorInput.SelectedObject blRef in Presult_horls.Value)
                                {
                                    // The cast to Polyline holds because the filter admits only
                                    // LWPOLYLINE.
                                    ZwSoft.ZwCAD.DatabaseServices.Polyline pl = (ZwSoft.ZwCAD.DatabaseServices.Polyline)trGLUD.GetObject(blRef.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);
                                    pl.ToFitNoBulgesPolyline(trGLUD, ms);
                                }
                                // One commit covers all selected polylines. An exception before it
                                // leaves the transaction uncommitted, and disposing it discards
                                // every change.
                                trGLUD.Commit();
                            }

                        }
                        break;

                    default:
                        break;
                }
            }
        }
        #endregion
        #region: [CIKLŲ IR IVC GYLIŲ IR KT. REPLACE]
        #region: [PointObject Replacer]
        /// <summary>
        /// Grubiai - ciklo, skylės, IV skylės, IVC skylės pakeitimas į nurodytą
        /// </summary>
        private void PointObjectReplace(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            // The selection accepts any block reference regardless of name, and the prompt shows
            // NewTIOrow.Kodas as the target code.
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            // [ZCAD USER PICKS THEM FROM THE SCREEN]
            ZwSoft.ZwCAD.DatabaseServices.TypedValue[] filterlist_PointObject = new ZwSoft.ZwCAD.DatabaseServices.TypedValue[1];
            filterlist_PointObject.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Start, "INSERT"), 0);

            ZwSoft.ZwCAD.EditorInput.SelectionFilter Filter_PointObject = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(filterlist_PointObject);
            ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions Options_PointObject = new ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions();
            Options_PointObject.MessageForAdding = "\nParink taškinius EO, keičiamus į „" + NewTIOrow.Kodas + "“: ";

            ZwSoft.ZwCAD.EditorInput.PromptSelectionResult Presult_PointObject = ed.GetSelection(Options_PointObject, Filter_PointObject);
            if (Presult_PointObject.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
            {
                // One IdPointsAnnotations instance is created per call and passed by reference to
                // each TIOentity, so whatever state it carries is shared across all objects in the
                // selection.
                IdPointsAnnotations iD = new IdPointsAnnotations();
                using (ZwSoft.ZwCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The block table is opened for read only; it and the writable current space
                    // are handed to each replacement.
                    ZwSoft.ZwCAD.DatabaseServices.BlockTable bt = (ZwSoft.ZwCAD.DatabaseServices.BlockTable)tr.GetObject(db.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                    ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord ms = db.GetCurrentSpace(tr, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

                    foreach (ZwSoft.ZwCAD.EditorInput.SelectedObject objId in Presult_PointObject.Value)
                    {
                        // Each selected ObjectId is wrapped in a TIOentity read through the same
                        // transaction, then replaced to match NewTIOrow, with ms passed by
                        // reference.
                        TIOentity tioH = new TIOentity(objId.ObjectId, tr, ref iD);

                        tioH.ReplacePointObject(NewTIOrow, bt, ref ms);
                    }
                    // All replacements commit together, so if any one throws, none are saved.
                    tr.Commit();
                }
            }
        }
        #endregion
        #region: [LinePoly/MlinePoly/Area Replacer: LWPolylines, Mlines, Hatches]
        /// <summary>
        /// Changes picked polylines and multilines to NewTIOrow, optionally swapping the two kinds
        /// according to a keyword typed during selection.
        /// </summary>
        private void LineObjectChange(SkaiTopasDataSet.TIO_Row NewTIOrow) // linijinių EO pakeitimas į nurodytą
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            // [ZCAD USER PICKS THEM FROM THE SCREEN]
            ZwSoft.ZwCAD.DatabaseServices.TypedValue[] filterlist_LAobjects = new ZwSoft.ZwCAD.DatabaseServices.TypedValue[4];
            // The OR group admits two entity types, lightweight polylines and multilines, and
            // nothing else.
            filterlist_LAobjects.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "<OR"), 0);
            filterlist_LAobjects.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"), 1);
            filterlist_LAobjects.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Start, "MLINE"), 2);
            filterlist_LAobjects.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Operator, "OR>"), 3);

            ZwSoft.ZwCAD.EditorInput.SelectionFilter Filter_LAobjects = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(filterlist_LAobjects);
            ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions Options_LAobjects = new ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions();

            Options_LAobjects.Keywords.Add("Taip");
            Options_LAobjects.Keywords.Add("Ne");
            Options_LAobjects.Keywords.Default = "Ne";
            // The display string of the Taip/Ne keywords is appended to the prompt so the user
            // sees the choice.
            string AllKeywordsDisplayString_LSobjects = Options_LAobjects.Keywords.GetDisplayString(false);
            Options_LAobjects.MessageForAdding = "\nParink linijinius EO, keičiamus į „" + NewTIOrow.Kodas + "“ " +
                                                  "arba leisk sukeist polilinijas / multilinijas: " + AllKeywordsDisplayString_LSobjects;
            // The flag is captured by the handler below. It stays false unless Taip is typed, and
            // the last keyword typed during the selection wins.
            bool SwapPolyMulti = false;
            // KeywordInput fires while GetSelection is still running, before it returns, so the
            // flag is already set when the loop below reads it.
            Options_LAobjects.KeywordInput += new ZwSoft.ZwCAD.EditorInput.SelectionTextInputEventHandler((sender, e) =>
            {
                if (e.Input == "Taip")
                {
                    SwapPolyMulti = true;
                }
                else
                {
                    SwapPolyMulti = false;
                }
            });

            ZwSoft.ZwCAD.EditorInput.PromptSelectionResult PresultLA = ed.GetSelection(Options_LAobjects, Filter_LAobjects);

            if (PresultLA.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
            {
                // As in PointObjectReplace, one IdPointsAnnotations is created for this call and
                // passed by reference to every TIOentity.
                IdPointsAnnotations iD = new IdPointsAnnotations();
                using (ZwSoft.ZwCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ZwSoft.ZwCAD.DatabaseServices.BlockTable bt = (ZwSoft.ZwCAD.DatabaseServices.BlockTable)tr.GetObject(db.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                    ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord ms = db.GetCurrentSpace(tr, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

                    foreach (ZwSoft.ZwCAD.EditorInput.SelectedObject objId in PresultLA.Value)
                    {
                        TIOentity tioH = new TIOentity(objId.ObjectId, tr, ref iD);
                        // Every object in the selection receives the same SwapPolyMulti value.
                        tioH.ChangeLineAreaObject(NewTIOrow, bt, ref ms, SwapPolyMulti);
                    }
                    tr.Commit();
                }
            }
        }
        #endregion
        #region: [AreaObject Replacer]
        /// <summary>
        /// Works like LineObjectChange but is limited to HATCH entities, with the swap flag fixed
        /// to false.
        /// </summary>
        private void AreaObjectChange(SkaiTopasDataSet.TIO_Row NewTIOrow) // plotinių, pertvarkomų į nurodytas, pakeitimas
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            ZwSoft.ZwCAD.DatabaseServices.TypedValue[] filterlist1 = new ZwSoft.ZwCAD.DatabaseServices.TypedValue[1];
            filterlist1.SetValue(new ZwSoft.ZwCAD.DatabaseServices.TypedValue((int)ZwSoft.ZwCAD.DatabaseServices.DxfCode.Start, "HATCH"), 0);
            ZwSoft.ZwCAD.EditorInput.SelectionFilter Filter1 = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(filterlist1);
            ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions Options1 = new ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions();
            Options1.MessageForAdding = "\nParink plotinius EO, keičiamus į „" + NewTIOrow.Kodas + "“: ";

            ZwSoft.ZwCAD.EditorInput.PromptSelectionResult Presult1 = ed.GetSelection(Options1, Filter1);
            if (Presult1.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
            {
                // It is created fresh for each call and shared by reference across the whole
                // selection.
                IdPointsAnnotations iD = new IdPointsAnnotations();
                using (ZwSoft.ZwCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ZwSoft.ZwCAD.DatabaseServices.BlockTable bt = (ZwSoft.ZwCAD.DatabaseServices.BlockTable)tr.GetObject(db.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                    ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord ms = db.GetCurrentSpace(tr, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

                    foreach (ZwSoft.ZwCAD.EditorInput.SelectedObject objId in Presult1.Value)
                    {
                        TIOentity tioH = new TIOentity(objId.ObjectId, tr, ref iD);

                        tioH.ChangeLineAreaObject(NewTIOrow, bt, ref ms, false);
                    }
                    // A single commit applies the changes for the whole selection at once.
                    tr.Commit();
                }
            }
    }
        #endregion
        #endregion
        #endregion
    }
}
