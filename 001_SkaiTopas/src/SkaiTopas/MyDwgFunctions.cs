/*
 * Runs interactive drawing tools in the active AutoCAD document: grid annotation (intersection
 * blocks, their coordinates, a frame, sheet numbers, a north arrow and two modal dialogs),
 * polyline and multiline drawing with a multiline width edit, contour drawing and fitting, and
 * conversion of selected point, line and area objects to a chosen TIO_Row code. Each method takes
 * the active document's database and editor, prompts the user, narrows selections with DXF filters
 * and makes its edits inside one transaction that is committed at the end. Built-in commands are
 * queued with SendStringToExecute, so they start only after the calling method returns. The three
 * conversion methods share one pattern: every selected object is wrapped in a TIOentity that
 * shares a single IdPointsAnnotations instance, then replaced or changed.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using SkaiTopas.MyClasses.Ataskaita;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {

        /// <summary>
        /// Koordinačių tinklo apiforminimo elementų braižymas.
        /// </summary>
        /// <param name="Code">Koordinačių tinklo ašių sankirtos bloko pavadinimas</param>

        private void DrawCoordinateGrid(string Code)
        {
            // Every value below comes from the document active when the method is called; the Code
            // argument is used as a block name by the intersection and coordinate branches.
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            var pko = new PromptKeywordOptions("");
            pko.Message = "\nApiforminimo elementai: ";
            pko.Keywords.Add("Sankirta");
            pko.Keywords.Add("sankirtos Koordinatės");
            pko.Keywords.Add("Rėmelis");
            pko.Keywords.Add("Numeris");
            pko.Keywords.Add("Šiaurės rodyklė");
            pko.Keywords.Add("nustatyti Veiklos duomenis");
            pko.Keywords.Add("tvarkyti Ataskaitą");
            // AllowArbitraryInput lets a typed letter come back as the result even when it matches
            // no keyword, and the switch then dispatches on that letter.
            pko.AllowNone = true;
            pko.AllowArbitraryInput = true;
            // Only an OK status reaches the switch, so pressing Enter (AllowNone) or Esc ends the
            // method without doing anything.
            var pkr = ed.GetKeywords(pko);
            if (pkr.Status == PromptStatus.OK)
            {

                // Dispatch uses only the first character of the result; a result whose first
                // character matches no case falls through and does nothing. "S" and "Š" are
                // separate cases.
                switch (pkr.StringResult.Substring(0, 1))
                {
                    case "S":
                        {
                            // Snap spacing scales with the drawing's linetype scale, for example
                            // Ltscale 5 gives 500, so the intersection blocks land on grid nodes;
                            // the next call after the jig puts snap back to 1 with false.
                            db.SetSnap(db.Ltscale * 100, true);
                            InsertMyBlocksJig(Code, false);
                            db.SetSnap(1, false);
                            break;
                        }
                    case "K":
                        {
                            // The filter keeps only block references (INSERT) whose block name
                            // equals Code, so only intersection blocks of this grid can be picked.
                            TypedValue[] acTypValAr = new TypedValue[4];
                            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 1);
                            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, Code), 2);
                            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr); // Assign criteria to the filter

                            PromptSelectionOptions pSelecOpts = new PromptSelectionOptions();
                            pSelecOpts.MessageForAdding = "\nParink koordinačių tinklo ašių sankirtą: ";
                            // SingleOnly ends the prompt after the first pick, which is why only
                            // Value[0] is read below.
                            pSelecOpts.SingleOnly = true;
                            PromptSelectionResult selRes = ed.GetSelection(pSelecOpts, acSelFtr);

                            // If the Prompt Status is OK, objects were selected 
                            if (selRes.Status == PromptStatus.OK)
                            {
                                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                                {
                                    BlockReference br = (BlockReference)acTrans.GetObject(selRes.Value[0].ObjectId, OpenMode.ForWrite);
                                    AttributeReference tekstasX = br.GetAttributeReference(acTrans, "X", OpenMode.ForWrite);
                                    // The attribute tagged "X" receives the block's Y position and
                                    // the attribute tagged "Y" receives its X position, both
                                    // formatted with AsString(0); a block without one of these
                                    // attributes just leaves that value unwritten.
                                    if (tekstasX != null) tekstasX.TextString = br.Position.Y.AsString(0);
                                    AttributeReference tekstasY = br.GetAttributeReference(acTrans, "Y", OpenMode.ForWrite);
                                    if (tekstasY != null) tekstasY.TextString = br.Position.X.AsString(0);
                                    acTrans.Commit();
                                }
                                // Regen redraws the block so the new attribute text shows at once.
                                ed.Regen();
                            }
                            break;
                        }
                    case "R":
                        {
                            // Snap is set to Ltscale × 500 for drawing the frame and is not reset
                            // here, because the queued PLINE command runs only after this method
                            // returns.
                            db.SetSnap(db.Ltscale * 500, true);
                            doc.SendStringToExecute("_.pline\n",
                                                        false, false, true);
                            break;
                        }
                    case "N":
                        {
                            var ppo = new PromptPointOptions("");
                            ppo.Message = "\nRodyk tašką: ";
                            ppo.AllowNone = true;
                            var ppr = ed.GetPoint(ppo);
                            // ppr.Value is read before the status check, but it is used only when
                            // the status is OK.
                            Point3d coords = ppr.Value;
                            if (ppr.Status == PromptStatus.Cancel || ppr.Status == PromptStatus.None) break;
                            if (ppr.Status == PromptStatus.OK)
                            {
                                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                                {
                                    Point3d pt = ppr.Value;
                                    BlockTableRecord space = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                                    DBText dbText = new DBText();
                                    dbText.SetDatabaseDefaults();
                                    dbText.Position = pt;
                                    // Text height follows the linetype scale: Ltscale 5 gives a
                                    // height of 10.
                                    dbText.Height = db.Ltscale * 2;
                                    // The text is whatever MyExtensions.Nomenklatura builds from
                                    // the picked point and the linetype scale.
                                    dbText.TextString = MyExtensions.Nomenklatura(pt, db.Ltscale, false);
                                    space.AppendEntity(dbText);
                                    acTrans.AddNewlyCreatedDBObject(dbText, true);
                                    acTrans.Commit();
                                }
                            }
                            break;
                        }
                    case "Š":
                        {
                            // The current layer, colour, linetype, linetype scale, lineweight,
                            // transparency and thickness are reset to layer 0 and ByLayer values
                            // before the north arrow is inserted, so the new block reference does
                            // not pick up whatever settings were active.
                            using (Transaction acTrans = db.TransactionManager.StartTransaction())
                            {
                                LayerTable acLyrTbl;
                                acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                                ObjectId layerObjectId = acLyrTbl["0"];
                                db.Clayer = layerObjectId;
                                // ACI 256 is the ByLayer colour.
                                db.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, 256);
                                db.SetLinetype(acTrans, "ByLayer", true);
                                db.Celtscale = 1;
                                db.Celweight = LineWeight.ByLayer;
                                db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
                                db.Thickness = 0;

                                // The block definition is copied from the template database inside
                                // this transaction, and the commit comes before the jig so the jig
                                // finds the definition in the drawing.
                                db.CopyReplaceBlockFromTemplateDatabase(acTrans, "Siaures_rodykle");

                                acTrans.Commit();
                            }

                            InsertMyBlocksMovingRotatingJig("Siaures_rodykle", 1);
                            break;
                        }
                    case "V":
                        {
                            var wind = new SkaiTopas.ActivityDetails.Dlg_ActivityDetails();
                            // The activity details dialog is modal, so execution waits here until
                            // it closes.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, wind, true);
                            break;
                        }
                    case "A":
                        {
                            // The transaction is passed into the report dialog and committed only
                            // after the modal window closes, so whatever the dialog changed
                            // through it is kept.
                            using (Transaction acTrans = db.TransactionManager.StartTransaction())
                            {
                                var Ataskaitos_langas = new SkaiTopas.MyClasses.Ataskaita.Dlg_Ataskaita(acTrans, db);
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, Ataskaitos_langas, true);
                                acTrans.Commit();
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Polilinijų ir multilinijų braižymas bei multilinijos pločio keitimas
        /// </summary>
        private void DrawMultilinePolyline()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            var pko = new PromptKeywordOptions("");
            pko.Message = "\nPasirink grafinio elemento tipą: ";
            pko.Keywords.Add("Polilinija");
            pko.Keywords.Add("Multilinija");
            pko.Keywords.Add("Keisk multilinijos plotį");
            // With Multilinija as the default, the default keyword is returned when the user just
            // presses Enter.
            pko.Keywords.Default = "Multilinija";
            pko.AllowNone = true;
            pko.AllowArbitraryInput = true;
            var pkr = ed.GetKeywords(pko);
            if (pkr.Status == PromptStatus.OK)
            {

                // As in the grid menu, only the first letter decides the branch, and an unknown
                // letter does nothing.
                switch (pkr.StringResult.Substring(0, 1))
                {
                    case "P":
                        {
                            // Both drawing branches only queue a built-in command; the command
                            // runs once this method has returned.
                            doc.SendStringToExecute("_.pline\n",
                                                        false, false, true);
                            break;
                        }
                    case "M":
                        {
                            doc.SendStringToExecute("_.ml\n",
                                                        false, false, true);
                            break;
                        }
                    case "K":
                        {
                            PromptDoubleOptions pdo = new PromptDoubleOptions("");
                            pdo.Message = "\nĮvesk multilinijos plotį, m: ";
                            // The current linetype scale is offered as the default width, and zero
                            // or negative widths are refused by the prompt.
                            pdo.DefaultValue = db.Ltscale;
                            pdo.UseDefaultValue = true;
                            pdo.AllowNegative = false;
                            pdo.AllowZero = false;
                            pdo.AllowNone = true;
                            PromptDoubleResult pdr = ed.GetDouble(pdo);
                            if (pdr.Status == PromptStatus.OK)
                            {
                                // The linetype scale is the width measured in linetype-scale
                                // units: a width of 10 with Ltscale 5 gives LinetypeScale 2 and
                                // Mline.Scale 10.
                                double scale = pdr.Value / db.Ltscale;
                                TypedValue[] val = new TypedValue[1];
                                // Only MLINE entities pass the filter, so the cast to Mline below
                                // holds.
                                val.SetValue(new TypedValue((int)DxfCode.Start, "MLINE"), 0);
                                SelectionFilter filterSel = new SelectionFilter(val);
                                PromptSelectionOptions pso = new PromptSelectionOptions();
                                pso.MessageForAdding = "\nParink multiliniją: ";
                                pso.SingleOnly = true;
                                PromptSelectionResult pselres = ed.GetSelection(pso, filterSel);
                                if (pselres.Status == PromptStatus.OK)
                                {
                                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                                    {
                                        Mline item = (Mline)acTrans.GetObject(pselres.Value[0].ObjectId, OpenMode.ForWrite);
                                        item.LinetypeScale = scale;
                                        // The multiline's Scale gets the entered width in drawing
                                        // units, not the ratio computed above.
                                        item.Scale = pdr.Value;
                                        acTrans.Commit();
                                    }
                                }
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Horizontalių braižymas ir horizontalių / izobatų (2121, 2122) gludinimas
        /// </summary>
        private void DrawContour()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            var pko = new PromptKeywordOptions("");
            pko.Message = "\nPasirink veiksmą: ";
            // Unlike the other menus, this prompt has no arbitrary input and no default, so only
            // these two keywords or an empty reply come back.
            pko.Keywords.Add("Brėžti");
            pko.Keywords.Add("Gludinti ir keisti laužtėmis");
            pko.AllowNone = true;
            var pkr = ed.GetKeywords(pko);
            if (pkr.Status == PromptStatus.OK)
            {

                switch (pkr.StringResult.Substring(0, 1))
                {
                    case "B":
                        {
                            // Group code -4 holds the OR operators and group code 2 is the block
                            // name, so the filter matches block references named 2131, 2132, 2133
                            // or 2134.
                            TypedValue[] val = new TypedValue[6];
                            val.SetValue(new TypedValue(-4, "<OR"), 0);
                            val.SetValue(new TypedValue(2, "2131"), 1);
                            val.SetValue(new TypedValue(2, "2132"), 2);
                            val.SetValue(new TypedValue(2, "2133"), 3);
                            val.SetValue(new TypedValue(2, "2134"), 4);
                            val.SetValue(new TypedValue(-4, "OR>"), 5);
                            SelectionFilter filterSel = new SelectionFilter(val);

                            // SelectAll gathers these blocks from the whole drawing without asking
                            // the user to pick.
                            PromptSelectionResult pselres = ed.SelectAll(filterSel);
                            if (pselres.Status == PromptStatus.OK)
                            {
                                PromptDoubleOptions pdo = new PromptDoubleOptions("");
                                pdo.Message = "\nĮvesk altitudę aukščio taškų nuspalvinimui (atstatyk spalvas su ESC): ";
                                pdo.AllowNone = true;
                                // The altitude prompt appears only when at least one matching
                                // block exists.
                                PromptDoubleResult pdr = ed.GetDouble(pdo);

                                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                                {

                                    if (pdr.Status == PromptStatus.OK)
                                    {
                                        double val1 = pdr.Value;
                                        foreach (SelectedObject tevas in pselres.Value)
                                        {
                                            BlockReference item = (BlockReference)acTrans.GetObject(tevas.ObjectId, OpenMode.ForWrite);
                                            // Each block's elevation is taken from the GetZ
                                            // extension.
                                            double itemZ = item.GetZ(acTrans);
                                            // Blocks below the entered altitude get ACI 7 and
                                            // those at or above it get ACI 1 (red): with altitude
                                            // 120, a block at 119.5 gets 7 and one at 120.0 gets
                                            // 1.
                                            if (itemZ < val1)
                                            {
                                                item.ColorIndex = 7;
                                            }
                                            else
                                            {
                                                item.ColorIndex = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any reply other than a number, such as Esc or Enter,
                                        // sets every matched block back to ACI 7.
                                        foreach (SelectedObject tevas in pselres.Value)
                                        {
                                            BlockReference item = (BlockReference)acTrans.GetObject(tevas.ObjectId, OpenMode.ForWrite);
                                            item.ColorIndex = 7;
                                        }
                                    }
                                    acTrans.Commit();
                                }
                            }
                            // PLINE is queued whether or not any height blocks were found or
                            // coloured.
                            doc.SendStringToExecute("_.pline\n",
                                                        false, false, true);
                            break;
                        }
                    case "G":
                        {
                            // Group code 0 is the entity type and group code 6 the linetype, so
                            // only lightweight polylines drawn with linetype 2121 or 2122 can be
                            // selected.
                            TypedValue[] acTypValAr = new TypedValue[7];
                            acTypValAr.SetValue(new TypedValue(-4, "<AND"), 0);
                            acTypValAr.SetValue(new TypedValue(0, "LWPOLYLINE"), 1);
                            acTypValAr.SetValue(new TypedValue(-4, "<OR"), 2);
                            acTypValAr.SetValue(new TypedValue(6, "2121"), 3);
                            acTypValAr.SetValue(new TypedValue(6, "2122"), 4);
                            acTypValAr.SetValue(new TypedValue(-4, "OR>"), 5);
                            acTypValAr.SetValue(new TypedValue(-4, "AND>"), 6);
                            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr); // Assign criteria to the filter

                            PromptSelectionOptions selOpt = new PromptSelectionOptions();
                            selOpt.MessageForAdding = "\nParink horizontales ir / arba izobatas (įvesk _ALL visoms): ";

                            PromptSelectionResult prSelRes = ed.GetSelection(selOpt, acSelFtr);

                            if (prSelRes.Status == PromptStatus.OK)
                            {
                                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                                {
                                    // The current space is opened for write once and passed to
                                    // each fitting call.
                                    BlockTableRecord layt = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                                    foreach (SelectedObject tevas in prSelRes.Value)
                                    {
                                        Polyline acObjToFit = (Polyline)acTrans.GetObject(tevas.ObjectId, OpenMode.ForWrite);
                                        // Each selected polyline is handed to
                                        // ToFitNoBulgesPolyline together with the current space,
                                        // inside the same transaction.
                                        acObjToFit.ToFitNoBulgesPolyline(acTrans, layt);
                                    }
                                    // One commit covers every selected polyline, so an exception
                                    // part way through leaves all of them unchanged.
                                    acTrans.Commit();
                                }
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Replaces each selected block reference with the point object described by NewTIOrow. A
        /// single IdPointsAnnotations is created before the loop and passed by reference to every
        /// TIOentity, with RemoveIdPointsFromDictionary set, so annotation state is shared across
        /// the whole selection. The block table (read) and the current space (write) are opened
        /// once and reused for each object, and everything is committed together, so nothing is
        /// written if the user cancels the selection.
        /// </summary>
        private void PointObjectReplace(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;
            Editor ed = acDoc.Editor;

            // Construct a filter list so that only
            // block references are selected
            TypedValue[] filList =
              new TypedValue[1] {
                    new TypedValue((int)DxfCode.Start, "INSERT")
              };

            // Assign the filter list to a selection filter object'
            SelectionFilter filter = new SelectionFilter(filList);

            //Selection objekt
            PromptSelectionOptions prso = new PromptSelectionOptions();
            // The prompt names the target code so the user can see what the picked objects will
            // become.
            prso.MessageForAdding = "\nParink taškinius EO, keičiamus į „" + NewTIOrow.Kodas + "“: ";

            // Apply the filter to the selection and store the results
            PromptSelectionResult acSSPrompt = ed.GetSelection(prso, filter);

            // If the prompt returned a selection set
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                // This instance is shared by reference across every entity in the loop, not
                // created per object.
                var IdAnn = new IdPointsAnnotations();

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var space = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    // Look through all items in the selection
                    foreach (SelectedObject acSSObj in acSSPrompt.Value)
                    {
                        // A null is passed in the fourth argument position of the TIOentity
                        // constructor.
                        var entity = new TIOentity(acSSObj.ObjectId, acTrans, ref IdAnn, null, RemoveIdPointsFromDictionary: true);
                        entity.ReplacePointObject(NewTIOrow, acBlkTbl, ref space);
                    }
                    // One commit covers all replacements; if the loop throws, the transaction is
                    // disposed without committing and none of them are kept.
                    acTrans.Commit();
                }
            }
        }
        /// <summary>
        /// Changes selected lightweight polylines and multilines to the line object described by
        /// NewTIOrow, using the same shared IdPointsAnnotations and single-transaction pattern as
        /// the point replacement. While picking, the user may also answer the Taip/Ne keyword
        /// inside the selection prompt; answering Taip lets ChangeLineAreaObject swap between
        /// polylines and multilines. The choice applies to every object in the selection, because
        /// it is read only after the prompt has finished.
        /// </summary>
        private void LineObjectChange(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;
            Editor ed = acDoc.Editor;

            // Construct a filter list so that only
            // polylines and multilines are selected
            TypedValue[] filList = new TypedValue[4]
            {
                new TypedValue((int) DxfCode.Operator, "<OR" ),
                new TypedValue((int) DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int) DxfCode.Start, "MLINE"),
                new TypedValue((int) DxfCode.Operator, "OR>" )
            };
          
            // Assign the filter list to a selection filter object'
            SelectionFilter filter = new SelectionFilter(filList);

            //Selection objekt
            PromptSelectionOptions prso = new PromptSelectionOptions();
            prso.Keywords.Add("Taip");
            prso.Keywords.Add("Ne");
            prso.Keywords.Default = "Ne";
            // The keyword display string is appended to the prompt text so the Taip/Ne choice
            // shows alongside the selection request.
            string kw = prso.Keywords.GetDisplayString(false);
            prso.MessageForAdding = "\nParink linijinius EO, keičiamus į „" + NewTIOrow.Kodas + "“ arba leisk sukeist polilinijas / multilinijas: " + kw;
            bool SwapPolyMulti = false;
            // The handler runs during GetSelection and may fire more than once, so the last
            // keyword entered wins; the captured flag starts false, matching the default "Ne".
            prso.KeywordInput += delegate (object sender, SelectionTextInputEventArgs e)
            {
                // Only input exactly equal to "Taip" turns swapping on; anything else turns it off
                // again.
                SwapPolyMulti = e.Input == "Taip";
            };

            // Apply the filter to the selection and store the results
            PromptSelectionResult acSSPrompt = ed.GetSelection(prso, filter);

            // If the prompt returned a selection set
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                var IdAnn = new IdPointsAnnotations();

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var space = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    // Look through all items in the selection
                    foreach (SelectedObject acSSObj in acSSPrompt.Value)
                    {
                        var entity = new TIOentity(acSSObj.ObjectId, acTrans, ref IdAnn, null, RemoveIdPointsFromDictionary: true);
                        // Every object in the selection receives the same swap flag.
                        entity.ChangeLineAreaObject(NewTIOrow, acBlkTbl, ref space, SwapPolyMulti);
                    }
                    acTrans.Commit();
                }
            }
        }
        /// <summary>
        /// Changes selected hatches to the area object described by NewTIOrow through the same
        /// TIOentity path as line objects. The swap flag is always false here, and all changes are
        /// committed in one transaction.
        /// </summary>
        private void AreaObjectChange(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;
            Editor ed = acDoc.Editor;

            // Construct a filter list so that only
            // hatches are selected
            TypedValue[] filList =
              new TypedValue[1] {
                    new TypedValue((int)DxfCode.Start, "HATCH")
              };

            // Assign the filter list to a selection filter object'
            SelectionFilter filter = new SelectionFilter(filList);

            //Selection objekt
            PromptSelectionOptions prso = new PromptSelectionOptions();
            prso.MessageForAdding = "\nParink plotinius EO, keičiamus į „" + NewTIOrow.Kodas + "“: ";

            // Apply the filter to the selection and store the results
            PromptSelectionResult acSSPrompt = ed.GetSelection(prso, filter);

            // If the prompt returned a selection set
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                var IdAnn = new IdPointsAnnotations();

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var space = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    // Look through all items in the selection
                    foreach (SelectedObject acSSObj in acSSPrompt.Value)
                    {
                        var entity = new TIOentity(acSSObj.ObjectId, acTrans, ref IdAnn, null, RemoveIdPointsFromDictionary: true);
                        // The swap argument is fixed at false, since there are no polylines or
                        // multilines here to swap.
                        entity.ChangeLineAreaObject(NewTIOrow, acBlkTbl, ref space, false);
                    }
                    acTrans.Commit();
                }
            }
        }
    }
}
