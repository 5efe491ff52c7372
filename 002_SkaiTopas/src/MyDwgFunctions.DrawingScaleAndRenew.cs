/*
 * Provides interactive commands for the active BricsCAD document: setting the drawing scale,
 * straightening polyline arcs, renewing linked drawing data, setting hatch background fill,
 * rotating blocks and texts, and copying block attributes. Each command takes the
 * MdiActiveDocument, asks for input through its Editor and changes the Database inside a
 * transaction that is committed at the end. Most commands change only entities for which the
 * GetTIOrow extension returns a non-null SkaiTopasDataSet.TIO_Row and leave other entities alone.
 * The commands share no fields. The only state kept between calls is the hatch background color
 * string saved in Properties.Settings.
 */
using System;
using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Bricscad.EditorInput;
using Teigha.Colors;
using Bricscad.Windows;
using Teigha.Geometry;
using AcadApp = Bricscad.ApplicationServices.Application;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Maps an entered scale denominator to Ltscale, then offers to resize linked blocks, texts
        /// and hatches by the ratio of the new Ltscale to the old one. For example, going from 500
        /// to 2000 changes Ltscale from 0.5 to 2 and gives a factor of 4.
        /// </summary>
        public void SetDrawingScale()
        {
            Document docActive = AcadApp.DocumentManager.MdiActiveDocument;
            Database CurrentDatabase = docActive.Database;
            Editor ed = docActive.Editor;

            // The old Ltscale is read before the prompt because the later ratio needs both the old
            // and the new value.
            double scale0 = CurrentDatabase.Ltscale;
            PromptIntegerOptions intOpts = new PromptIntegerOptions("\nĮvesk brėžinio mastelį (200, 500, 1000, 2000, 5000): ");
            intOpts.AllowNone = true;
            intOpts.AllowNegative = false;
            intOpts.UseDefaultValue = true;
            // The default shows the current scale as a denominator. Ltscale 0.5 gives 500, and the
            // int cast drops any fraction.
            intOpts.DefaultValue = (int)(CurrentDatabase.Ltscale * 1000);

            PromptIntegerResult drwScaleRes = docActive.Editor.GetInteger(intOpts);

            if (drwScaleRes.Status == PromptStatus.OK)
            {
                // Only the five listed values change Ltscale. Any other number, such as 300, falls
                // to the default branch and leaves Ltscale unchanged, so the ratio below is 1.
                switch (drwScaleRes.Value)
                {
                    case 200:
                        CurrentDatabase.Ltscale = 0.2;
                        break;

                    case 500:
                        CurrentDatabase.Ltscale = 0.5;
                        break;

                    case 1000:
                        CurrentDatabase.Ltscale = 1;
                        break;

                    case 2000:
                        CurrentDatabase.Ltscale = 2;
                        break;

                    case 5000:
                        CurrentDatabase.Ltscale = 5;
                        break;

                    default:
                        break;
                }
            }

            // The factor is new divided by old. For example, 2 / 5 = 0.4 when going from 5000 to
            // 2000, so linked objects shrink.
            double mtScale = CurrentDatabase.Ltscale / scale0;

            // The method returns here when the prompt was cancelled, the number was not in the
            // list, or the same scale was entered again.
            if (mtScale == 1)
            {
                return;
            }
            // The prompt shows the raw double ratio, so 0.4 may print with extra digits from
            // floating-point arithmetic.
            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\nAr dauginsime blokų, tekstų ir brūkšniavimų mastelį iš " + mtScale.ToString());
            pKeyOpts.AllowNone = false;

            pKeyOpts.Keywords.Add("Taip");
            pKeyOpts.Keywords.Add("Ne");

            PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);

            // Only "Taip" rescales objects. On "Ne" or a cancel, Ltscale stays changed while
            // existing objects keep their size.
            if (pKeyRes.Status == PromptStatus.OK && pKeyRes.StringResult == "Taip")
            {
                using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(CurrentDatabase.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    // Only model space is scanned. Each object is opened for read and upgraded to
                    // write only when it has a TIO row.
                    foreach (ObjectId acObjId in acBlkTblRec)
                    {
                        string dxfName = acObjId.ObjectClass.DxfName;
                        SkaiTopasDataSet.TIO_Row tioRow;
                        switch (dxfName)
                        {
                            case "INSERT":
                                BlockReference acBlkRef = (BlockReference)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                tioRow = acBlkRef.GetTIOrow(acTrans);

                                if (tioRow != null)
                                {
                                    acBlkRef.UpgradeOpen();
                                    // Scaling about the block's own Position keeps the insertion
                                    // point in place and multiplies its scale factors and geometry
                                    // by mtScale.
                                    acBlkRef.TransformBy(Matrix3d.Scaling(mtScale, acBlkRef.Position));
                                }
                                break;

                            case "TEXT":
                                DBText acDBText = (DBText)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                tioRow = acDBText.GetTIOrow(acTrans);

                                if (tioRow != null)
                                {
                                    acDBText.UpgradeOpen();
                                    double height = acDBText.Height;
                                    // Only the text height is multiplied. Position and alignment
                                    // stay where they were.
                                    acDBText.Height = height * mtScale;
                                }
                                break;

                            case "HATCH":
                                Hatch acHatch = (Hatch)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                tioRow = acHatch.GetTIOrow(acTrans);

                                if (tioRow != null)
                                {
                                    acHatch.UpgradeOpen();

                                    HatchPatternType hatchPatternType = acHatch.PatternType;
                                    string hatchPattern = acHatch.PatternName;
                                    double hatchPatternScale = acHatch.PatternScale;
                                    // Setting PatternScale alone does not redraw the pattern
                                    // lines. Re-applying the same pattern type and name and then
                                    // evaluating the hatch regenerates the lines at the new scale.
                                    acHatch.PatternScale = hatchPatternScale * mtScale;
                                    acHatch.SetHatchPattern(hatchPatternType, hatchPattern);
                                    acHatch.EvaluateHatch(true);
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    // The commit runs only after the whole loop. An exception in the loop leaves
                    // the using block without a commit, so all changes are rolled back.
                    acTrans.Commit();
                }
            }

        }

        /// <summary>
        /// Converts the arc segments of selected lightweight polylines into straight segments
        /// within a user-given tolerance and reports how many polylines changed. A keyword entered
        /// during selection limits the work to polylines that have a TIO row.
        /// </summary>
        public void PolylinesRemoveBulges()
        {
            Document docActive = AcadApp.DocumentManager.MdiActiveDocument;
            Database CurrentDatabase = docActive.Database;
            Editor ed = docActive.Editor;
            using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
            {
                BlockTableRecord acBlkTblRec = CurrentDatabase.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                TypedValue[] SFvals = new TypedValue[1];
                // DxfCode.Start "LWPOLYLINE" admits only lightweight polylines, which is why the
                // later cast to Polyline holds for every selected object.
                SFvals.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
                SelectionFilter selFilter = new SelectionFilter(SFvals);
                PromptSelectionOptions selOpts = new PromptSelectionOptions();

                // Typing this keyword at the selection prompt fires KeywordInput and does not end
                // the selection.
                selOpts.Keywords.Add("Tik gktr eo");
                string kwrds = selOpts.Keywords.GetDisplayString(true);
                selOpts.MessageForAdding = "\nParink polilinijas (įvesk _ALL visoms): " + kwrds;
                selOpts.AllowDuplicates = false;
                // The flag starts true, so every selected polyline with arcs is processed. Once
                // the keyword is typed, the handler sets it to false for the rest of this call.
                bool NeTikGKTRobjektai = true;
                // The anonymous handler captures the local flag by closure, so the assignment is
                // seen by the loop below.
                selOpts.KeywordInput += delegate (object sender, SelectionTextInputEventArgs e)
                {
                    NeTikGKTRobjektai = false;
                };

                PromptSelectionResult selRes = ed.GetSelection(selOpts, selFilter);

                // The counter counts polylines that had arcs removed, not vertices.
                int taskuSk = 0;

                if (selRes.Status == PromptStatus.OK)
                {
                    PromptDoubleOptions pDblOpts = new PromptDoubleOptions("\nĮvesk maksimalų nesutapimo atstumą: ");

                    pDblOpts.AllowNegative = false;
                    pDblOpts.AllowNone = false;
                    pDblOpts.AllowZero = false;
                    pDblOpts.DefaultValue = 0.02;
                    pDblOpts.UseDefaultValue = true;

                    PromptDoubleResult pDblRes = ed.GetDouble(pDblOpts);
                    // A cancelled prompt changes nothing. Zero and negative values are not allowed,
                    // and 0.02 is used when the user presses Enter.
                    if (pDblRes.Status != PromptStatus.OK)
                    {
                        return;
                    }
                    // The tolerance goes unchanged to the RemoveBulges extension for every
                    // polyline in the set.
                    double fuzz = pDblRes.Value;

                    SelectionSet acSSet = selRes.Value;
                    foreach (SelectedObject sObj in acSSet)
                    {
                        // Every selected polyline is opened for write, even those left unchanged.
                        Polyline acPoly = (Polyline)acTrans.GetObject(sObj.ObjectId, OpenMode.ForWrite);

                        // In the default mode, a polyline with arcs takes this branch. A polyline
                        // without arcs falls to the else branch, where HasBulges is false again,
                        // so nothing is done. In keyword mode, only a polyline with arcs and a TIO
                        // row changes.
                        if (NeTikGKTRobjektai && acPoly.HasBulges)
                        {
                            acPoly.RemoveBulges(fuzz);
                            taskuSk++;
                        }
                        else 
                        {
                            SkaiTopasDataSet.TIO_Row tioRow;
                            tioRow = acPoly.GetTIOrow(acTrans);

                            if (tioRow != null && acPoly.HasBulges)
                            {
                                acPoly.RemoveBulges(fuzz);
                                taskuSk++;
                            }
                        }
                    }
                    ed.WriteMessage("\nPolilinijų, kurių lankai pakeisti į laužtes: " + taskuSk.ToString() + " vnt. ");
                }
                // The commit runs even when the selection was cancelled, in which case nothing was
                // modified.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Sets the LKS94 coordinate system, then walks model space. It collects a TIOentity for
        /// each linked entity whose DXF class fits its row's geometry kind and repairs two named
        /// block kinds. It then calls Renew on every collected entity. Afterwards it can erase
        /// orphaned ID points in a second transaction.
        /// </summary>
        public void RenewDrawing()
        {
            Document docActive = AcadApp.DocumentManager.MdiActiveDocument;
            Database CurrentDatabase = docActive.Database;
            Editor docEd = docActive.Editor;

            // This instance is passed by ref to every TIOentity constructor. It is replaced with a
            // fresh one before the orphan search below.
            var ptObjIds = new IdPointsAnnotations();

            using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
            {
                CurrentDatabase.SetCoordinateSystemLKS94(acTrans);

                BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(CurrentDatabase.BlockTableId, OpenMode.ForRead);
                BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                // A HashSet drops entries that TIOentity's Equals and GetHashCode treat as equal,
                // so such an entity is renewed only once.
                var tioRowsHset = new System.Collections.Generic.HashSet<TIOentity>();

                // The counter starts at -1 so that the first entity is numbered 0. The catch block
                // reports the index of the entity that threw.
                int entityCntr = -1;
                try
                {
                    foreach (ObjectId acObjId in acBlkTblRec)
                    {
                        entityCntr++;
                        var tioRow = acObjId.GetTIOrow(acTrans);
                        if (tioRow != null)
                        {
                            var minEnt = ObjectId.Null;
                            // For rows with a non-empty property list, the row's geometry kind
                            // decides which DXF classes are accepted. For example, a Plotas row
                            // accepts only its HATCH, so a polyline linked to the same row is not
                            // collected.
                            if (tioRow.SavybiuSarasas.Count > 0)
                            {
                                switch (tioRow.Geometrinis_elementas)
                                {
                                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                                        // Taskas rows accept only block references.
                                        if (acObjId.ObjectClass.DxfName == "INSERT") { minEnt = acObjId; }
                                        break;

                                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                                        if (acObjId.ObjectClass.DxfName == "LWPOLYLINE") { minEnt = acObjId; }
                                        break;

                                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                                        if (acObjId.ObjectClass.DxfName == "LWPOLYLINE" || acObjId.ObjectClass.DxfName == "MLINE") { minEnt = acObjId; }
                                        break;

                                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                                        if (acObjId.ObjectClass.DxfName == "HATCH") { minEnt = acObjId; }
                                        break;

                                    // Both text-and-table geometry kinds share one rule, which
                                    // accepts LWPOLYLINE or TEXT.
                                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:
                                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:
                                        if (acObjId.ObjectClass.DxfName == "LWPOLYLINE" || acObjId.ObjectClass.DxfName == "TEXT") { minEnt = acObjId; }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // Rows without properties are collected only for text or
                                // polyline-text geometry, or for code "0002", and then only from
                                // LWPOLYLINE or TEXT entities.
                                if (tioRow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Tekstas ||
                                    tioRow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas ||
                                    tioRow.Kodas == "0002")
                                {
                                    if (acObjId.ObjectClass.DxfName == "LWPOLYLINE" || acObjId.ObjectClass.DxfName == "TEXT")
                                    {
                                        minEnt = acObjId;
                                    }
                                }
                            }
                            // minEnt serves only as a match flag here. It is either ObjectId.Null
                            // or acObjId itself.
                            if (minEnt != ObjectId.Null)
                            {
                                var eo = new TIOentity(acObjId, acTrans, ref ptObjIds, tioRow, true);
                                tioRowsHset.Add(eo);
                            }
                        }
                        else
                        {
                            // Among entities without a TIO row, only references to blocks named
                            // "0001_9" and "0001_10" are changed.
                            if (acObjId.ObjectClass.DxfName == "INSERT")
                            {
                                BlockReference acBlkRef = (BlockReference)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                if (acBlkRef.Name == "0001_9")
                                {
                                    acBlkRef.UpgradeOpen();
                                    string linetypeName = "0001";

                                    LinetypeTable acLinTbl = (LinetypeTable)acTrans.GetObject(CurrentDatabase.LinetypeTableId, OpenMode.ForRead);
                                    // A missing linetype is first copied from the template
                                    // database, so that assigning it by name below finds an
                                    // existing record.
                                    if (!acLinTbl.Has(linetypeName))
                                    {
                                        CurrentDatabase.CopyReplaceLinetypeFromTemplateDatabase(acTrans, linetypeName);
                                    }
                                    acBlkRef.Linetype = linetypeName;
                                }
                                else if (acBlkRef.Name == "0001_10")
                                {
                                    acBlkRef.UpgradeOpen();
                                    // References to "0001_10" are moved to layer "0" and set to
                                    // follow the layer's linetype.
                                    acBlkRef.Layer = "0";
                                    acBlkRef.Linetype = "ByLayer";
                                }
                            }
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    // The exception is shown but not rethrown. The loop stops at that entity, and
                    // the renaming, renewing and commit below still run for what was collected so
                    // far.
                    System.Windows.Forms.MessageBox.Show(ex.Message + ", ciklo Nr.: " + entityCntr.ToString());
                }
                // The block definitions are renamed only after the loop, so the name checks inside
                // the loop still see the old names "0001_9" and "0001_10".
                if (acBlkTbl.Has("0001_9"))
                {
                    BlockTableRecord blkDef = (BlockTableRecord)acTrans.GetObject(acBlkTbl["0001_9"], OpenMode.ForWrite);
                    blkDef.Name = "0001";
                }
                if (acBlkTbl.Has("0001_10"))
                {
                    BlockTableRecord blkDef = (BlockTableRecord)acTrans.GetObject(acBlkTbl["0001_10"], OpenMode.ForWrite);
                    blkDef.Name = "Siaures_rodykle";
                }

                var meter = new Teigha.Runtime.ProgressMeter();
                meter.Start("Atnaujinamas EDR: ");
                // The meter limit equals the number of distinct collected entities, so each one
                // advances the meter by one step.
                meter.SetLimit(tioRowsHset.Count);
                foreach (TIOentity tioRowsEntity in tioRowsHset)
                {
                    meter.MeterProgress();
                    // Renew is called with false for each collected entity inside the same open
                    // transaction.
                    tioRowsEntity.Renew(false);
                }
                // The renewed data and the renamed blocks become permanent only here, before the
                // meter is closed.
                acTrans.Commit();
                meter.Stop();
                meter.Dispose();
                docEd.WriteMessage("\nEDR sėkmingai atnaujintas. ");
            }

            // This question is asked after the first transaction has been committed, so declining
            // it keeps all the renewal changes.
            PromptKeywordOptions kwOpts2 = new PromptKeywordOptions("");

            kwOpts2.Message = "\nAr pašalinti nesusietus su linijiniais EO ID taškus? ";
            kwOpts2.Keywords.Add("Taip");
            kwOpts2.Keywords.Add("Ne");
            kwOpts2.Keywords.Default = "Ne";

            PromptResult pKeyRes = docEd.GetKeywords(kwOpts2);

            // Only "Taip" runs the cleanup; the default "Ne" and a cancelled prompt skip it.
            if (pKeyRes.Status == PromptStatus.OK && pKeyRes.StringResult == "Taip")
            {
                // A new IdPointsAnnotations is created, and its GetOrphanLineObjectIdPoints2020
                // supplies the IDs of the entities to erase.
                ptObjIds = new IdPointsAnnotations();
                ObjectIdCollection orphIds = ptObjIds.GetOrphanLineObjectIdPoints2020();
                if (orphIds.Count > 0)
                {
                    // A second transaction is opened only when there is at least one ID to erase.
                    using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId orphId in orphIds)
                        {
                            Entity acEntity = (Entity)acTrans.GetObject(orphId, OpenMode.ForWrite);
                            acEntity.Erase();
                        }
                        acTrans.Commit();
                    }
                }

                // The count is reported even when it is 0.
                docEd.WriteMessage("\nPašalinta ID taškų: " + orphIds.Count.ToString() + " vnt. ");                
            }

        }
        
        /// <summary>
        /// Sets the HPBACKGROUNDCOLOR system variable and applies the same background color to
        /// every linked hatch in model space, then sends those hatches to the bottom of the draw
        /// order. The choices are a new color from a dialog, no color, or the last saved color.
        /// </summary>
        public void HatchBackgroundColor()
        {
            Document docActive = AcadApp.DocumentManager.MdiActiveDocument;
            Database CurrentDatabase = docActive.Database;
            Editor ed = docActive.Editor;

            // The saved string is either an ACI index such as "3" or an "R,G,B" triple such as
            // "255,128,0", as written by the "Nauja" branch.
            string rcColor = Properties.Settings.Default.SavedHpBackgroundColor;

            PromptKeywordOptions userInputOpts = new PromptKeywordOptions("\nPlotinių EO fono spalva: ");
            userInputOpts.Keywords.Add("Nauja");
            userInputOpts.Keywords.Add("Jokios");
            // The saved color is offered as a keyword and default only when the string is
            // non-empty. Otherwise the user must choose between "Nauja" and "Jokios".
            if (rcColor.Length > 0)
            {
                userInputOpts.Keywords.Add(rcColor);
                userInputOpts.Keywords.Default = rcColor;
            }

            PromptResult colorRes = ed.GetKeywords(userInputOpts);


            if (colorRes.Status == PromptStatus.OK)
            {
                using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(CurrentDatabase.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],OpenMode.ForWrite);
                    // The draw order table of model space is opened for write up front, so that
                    // the changed hatches can be moved once at the end.
                    DrawOrderTable acDrwOrdTbl = (DrawOrderTable)acTrans.GetObject(acBlkTblRec.DrawOrderTableId, OpenMode.ForWrite);                    

                    ObjectIdCollection objIdsTobottom = new ObjectIdCollection();

                    // Branches are chosen by the first letter. A saved color string is made of
                    // digits and commas, so it never matches "N" or "J" and reaches only the last
                    // branch.
                    if (colorRes.StringResult.StartsWith("N"))
                    {
                        Color bcColor;

                        ColorDialog acColorDlg = new ColorDialog();

                        // When the dialog is cancelled, the system variable, the setting and every
                        // hatch stay unchanged, and the commit writes nothing.
                        if (acColorDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            bcColor = acColorDlg.Color;

                            string bgColorStr = "";
                            // Index-based colors are stored as their ColorIndex. Any other color
                            // is stored as RGB, so ACI 1 gives "1" and a true color 255,128,0
                            // gives "255,128,0".
                            if (bcColor.ColorMethod == ColorMethod.ByAci | bcColor.ColorMethod == ColorMethod.ByBlock |bcColor.ColorMethod == ColorMethod.ByLayer)
                            {
                                bgColorStr = bcColor.ColorIndex.ToString();
                            }
                            else
                            {
                                bgColorStr = bcColor.Red.ToString() + "," + bcColor.Green.ToString() + "," + bcColor.Blue.ToString();
                            }

                            AcadApp.SetSystemVariable("HPBACKGROUNDCOLOR", bgColorStr);
                            // The string is stored in the user settings so that the next call can
                            // offer it as the default keyword.
                            Properties.Settings.Default.SavedHpBackgroundColor = bgColorStr;

                            foreach (ObjectId acObjId in acBlkTblRec)
                                {
                                    if (acObjId.ObjectClass.DxfName == "HATCH")
                                    {
                                        Hatch hat = (Hatch)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                        var tioRow = hat.GetTIOrow(acTrans);
                                        if (tioRow != null)
                                        {
                                            hat.UpgradeOpen();
                                            // Every linked hatch gets the same Color object, and
                                            // its ID is queued for the draw-order move.
                                            hat.BackgroundColor = bcColor;
                                            objIdsTobottom.Add(acObjId);
                                        }

                                    }
                                } 
                        }
                    }
                    else if(colorRes.StringResult.StartsWith("J"))
                    {
                        AcadApp.SetSystemVariable("HPBACKGROUNDCOLOR", ".");
                        foreach (ObjectId acObjId in acBlkTblRec)
                        {
                            if (acObjId.ObjectClass.DxfName == "HATCH")
                            {
                                Hatch hat = (Hatch)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                var tioRow = hat.GetTIOrow(acTrans);
                                if (tioRow != null)
                                {
                                    hat.UpgradeOpen();
                                    // A color of method None with index 257 removes the background
                                    // fill from each linked hatch.
                                    hat.BackgroundColor = Color.FromColorIndex(ColorMethod.None, 257);
                                    objIdsTobottom.Add(acObjId);
                                }
                            }
                        }
                    }
                    else if (colorRes.StringResult == rcColor)
                    {
                        // The system variable is set from the saved string before the string is
                        // parsed. If parsing then fails, the variable is still changed but no
                        // hatch is touched.
                        AcadApp.SetSystemVariable("HPBACKGROUNDCOLOR", rcColor);

                        Color previousColorFill = null;

                        // A plain number is read as an ACI index. A comma form with exactly three
                        // numeric parts is read as RGB, and each part is cast to byte.
                        if (rcColor.IsNumeric())
                        {
                            previousColorFill = Color.FromColorIndex(ColorMethod.ByAci, short.Parse(rcColor));
                        }
                        else if (rcColor.Contains(","))
                        {
                            string[] rgb = rcColor.Split(',');
                            if (rgb.Length == 3 && rgb[0].IsNumeric() && rgb[1].IsNumeric() && rgb[2].IsNumeric())
                            {
                                short colR = short.Parse(rgb[0]);
                                short colG = short.Parse(rgb[1]);
                                short colB = short.Parse(rgb[2]);
                                previousColorFill = Color.FromRgb((byte)colR, (byte)colG, (byte)colB);
                            }
                        }

                        // previousColorFill stays null when the saved string fits neither form.
                        // The hatch loop is then skipped and the draw order stays unchanged.
                        if (previousColorFill != null)
                        {
                            foreach (ObjectId acObjId in acBlkTblRec)
                            {
                                if (acObjId.ObjectClass.DxfName == "HATCH")
                                {
                                    Hatch hat = (Hatch)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                    var tioRow = hat.GetTIOrow(acTrans);
                                    if (tioRow != null)
                                    {
                                        hat.UpgradeOpen();
                                        hat.BackgroundColor = previousColorFill;
                                        objIdsTobottom.Add(acObjId);
                                    }
                                }
                            }
                        }
                    }
                    // Only the hatches changed in this call move to the bottom, so their fills are
                    // drawn behind other entities. An empty collection skips the call.
                    if (objIdsTobottom.Count > 0) { acDrwOrdTbl.MoveToBottom(objIdsTobottom); }

                    acTrans.Commit();
                }
            }

        }

        /// <summary>
        /// Rotates selected blocks and single-line texts either by 180 degrees or to match the
        /// angle of a picked polyline segment, then reports how many objects were processed.
        /// </summary>
        public void Rotate180()
        {
            Document docActive = AcadApp.DocumentManager.MdiActiveDocument;
            Database CurrentDatabase = docActive.Database;
            Editor ed = docActive.Editor;

            TypedValue[] SFvals = new TypedValue[4];
            // The "<OR" and "OR>" operator pair lets the selection accept either INSERT or TEXT
            // objects.
            SFvals.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            SFvals.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 1);
            SFvals.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 2);
            SFvals.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 3);

            SelectionFilter selFilter = new SelectionFilter(SFvals);
            PromptSelectionOptions selOpts = new PromptSelectionOptions();

            selOpts.MessageForAdding = "\nParink blokus arba tekstus, kuriuos pasuksi (įvesk _ALL visiems): ";

            PromptSelectionResult selRes = ed.GetSelection(selOpts, selFilter);

            int objSk = 0;

            bool atkIsParinkta = false;

            if (selRes.Status == PromptStatus.OK)
            {
                using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
                {
                    // Math.PI radians is the 180-degree default, used whenever no reference
                    // segment was picked.
                    double radians = Math.PI;
                    double refAngle = 0;
                    //Set the default values for keywords
                    PromptKeywordOptions kwOpts = new PromptKeywordOptions("");
                    kwOpts.Message = "\nPasukimo kampas: ";
                    kwOpts.Keywords.Add("180°");
                    kwOpts.Keywords.Add("pagal Atkarpą");
                    kwOpts.Keywords.Default = "180°";
                    // Arbitrary input is accepted, and it counts as the 180-degree choice unless
                    // it starts with "A".
                    kwOpts.AllowArbitraryInput = true;

                    // Prompt user for keyword
                    PromptResult kwRes = docActive.Editor.GetKeywords(kwOpts);
                    // A cancelled prompt changes nothing.
                    if (kwRes.Status == PromptStatus.Cancel) return;

                    // Reference mode needs an OK result whose string starts with "A". Any other
                    // answer keeps radians at π.
                    if (kwRes.Status == PromptStatus.OK && kwRes.StringResult.StartsWith("A"))
                    {
                        // User selection options
                        PromptEntityOptions pEOpts = new PromptEntityOptions("\nParink polilinijos atkarpą referenciniam kampui: ");
                        pEOpts.SetRejectMessage("\nKlaida! Parink poliliniją! ");
                        pEOpts.AddAllowedClass(typeof(Polyline), false);
                        // Ask user to select the reference polyline
                        PromptEntityResult pEres = ed.GetEntity(pEOpts);
                        // A cancel at this prompt returns from inside the using block, so the
                        // transaction is disposed without a commit and nothing rotates.
                        if (pEres.Status == PromptStatus.Cancel) return;
                        if (pEres.Status == PromptStatus.OK)
                        {
                            Polyline pl = (Polyline)acTrans.GetObject(pEres.ObjectId, OpenMode.ForRead);
                            Point3d refPoint;
                            // refAngle is the angle that GetIdBlockRefRotation derives from the
                            // polyline at the picked point. atkIsParinkta is set only after a
                            // successful pick.
                            refAngle = pl.GetIdBlockRefRotation(pEres.PickedPoint, out refPoint);
                            atkIsParinkta = true;
                        }                        
                    }

                    SelectionSet acSSet = selRes.Value;
                    foreach (SelectedObject sObj in acSSet)
                    {
                        ObjectId pass = sObj.ObjectId;
                        if (pass.ObjectClass.DxfName == "INSERT")
                        {
                            BlockReference blk = (BlockReference)acTrans.GetObject(sObj.ObjectId, OpenMode.ForWrite);
                            if (atkIsParinkta)
                            {
                                // Rotating by the difference brings the block to refAngle. For a
                                // block in the XY plane with Rotation 0.5 and refAngle 2.0, the
                                // turn is 1.5 and the result is 2.0.
                                radians = refAngle - blk.Rotation;
                            }
                            // The rotation pivots on the block's insertion point about its own
                            // normal.
                            blk.TransformBy(Matrix3d.Rotation(radians, blk.Normal, blk.Position));
                        }
                        else
                        {
                            DBText txt = (DBText)acTrans.GetObject(sObj.ObjectId, OpenMode.ForWrite);
                            Point3d base0 = txt.Position;
                            // Left-baseline text pivots on Position. Any other justification
                            // pivots on AlignmentPoint, so the text stays anchored at its
                            // justification point.
                            if (txt.Justify != AttachmentPoint.BaseLeft)
                            {
                                base0 = txt.AlignmentPoint;
                            }
                            if (atkIsParinkta)
                            {
                                // In reference mode, the text gets refAngle as an absolute
                                // rotation instead of being turned relative to its current angle.
                                txt.Rotation = refAngle;
                            }
                            else
                            {
                                txt.TransformBy(Matrix3d.Rotation(radians, txt.Normal, base0));
                            }


                        }
                        // Every object in the selection set is counted, because each one is either
                        // rotated or has its rotation set.
                        objSk++;
                    }
                    acTrans.Commit();
                }
                ed.WriteMessage("\nPasuktų blokų ir tekstų: " + objSk.ToString() + " vnt. ");
            }
        }

        /// <summary>
        /// Lets the user pick a source block and optionally choose whether attribute visibility is
        /// copied. The source block's attribute parameters are then applied to each selected target
        /// block that has attributes, and the source can be erased first.
        /// </summary>
        public void CopyBlockAttributes()
        {
            Document docActive = AcadApp.DocumentManager.MdiActiveDocument;
            Database CurrentDatabase = docActive.Database;
            Editor ed = docActive.Editor;
            // Ask the user to select an entity
            PromptEntityOptions peo = new PromptEntityOptions("\nParink bloką. Ar kopijuosi atributų matomumą? ");

            peo.SetRejectMessage("\nKlaida! Parink bloką! ");
            peo.AddAllowedClass(typeof(BlockReference), false);

            peo.Keywords.Add("Taip");
            peo.Keywords.Add("Ne");
            peo.Keywords.Default = "Ne";

            // The flag starts false, matching the initial default keyword "Ne".
            bool visiblitityCopy = false;

            PromptEntityResult per;
            // Each keyword answer updates the flag and the default shown at the next prompt, and
            // the prompt repeats. Only a pick, a cancel or another non-keyword status ends the
            // loop.
            do
            {
                per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.Keyword)
                {
                    if (per.StringResult.StartsWith("Ne"))
                    {
                        visiblitityCopy = false;
                        peo.Keywords.Default = "Ne";
                    }
                    else
                    {
                        peo.Keywords.Default = "Taip";
                        visiblitityCopy = true;
                    }
                }
            }
            while (per.Status == PromptStatus.Keyword);

            if (per.Status == PromptStatus.OK)
            {
                using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
                {
                    ObjectId pass = per.ObjectId;
                    BlockReference blk = (BlockReference)acTrans.GetObject(pass, OpenMode.ForRead);

                    // The source stays highlighted while the later prompts run and is
                    // unhighlighted before the commit.
                    blk.Highlight();

                    // A source block without attributes ends the command after the highlight is
                    // toggled, and no target prompt appears.
                    if (blk.AttributeCollection.Count > 0)
                    {
                        // The parameters are built from the source block before it can be erased
                        // below.
                        BlockRefParameters blRefPars = new BlockRefParameters(blk, acTrans);

                        PromptKeywordOptions ansDelBlock = new PromptKeywordOptions("");
                        ansDelBlock.Message = "\nAr ištrinti atributų kopijavimui parinktą bloką (spausk ENTER, jei ne)?  ";
                        ansDelBlock.Keywords.Add("Taip");
                        // With AllowNone, pressing Enter returns a non-OK status, so the source
                        // block is kept. Only "Taip" leads to the erase.
                        ansDelBlock.AllowNone = true;
                        PromptResult pr = ed.GetKeywords(ansDelBlock);
                        if (pr.Status == PromptStatus.OK)
                        {
                            blk.UpgradeOpen();
                            blk.Erase();
                        }

                        TypedValue[] SFvals = new TypedValue[1];
                        SFvals.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                        SelectionFilter selFilter = new SelectionFilter(SFvals);
                        PromptSelectionOptions selOpts = new PromptSelectionOptions();
                        selOpts.MessageForAdding = "\nParink blokus, kuriems perkelsi nukopijuotus atributus: ";
                        // SingleOnly is false, so the user can add any number of targets before
                        // ending the selection.
                        selOpts.SingleOnly = false;

                        PromptSelectionResult selRes = ed.GetSelection(selOpts, selFilter); ;

                        if (selRes.Status == PromptStatus.OK)
                        {
                            SelectionSet acSSet = selRes.Value;
                            foreach (SelectedObject sObj in acSSet)
                            {
                                BlockReference blockRef = (BlockReference)acTrans.GetObject(sObj.ObjectId, OpenMode.ForWrite);
                                // Target blocks without attributes are opened for write but left
                                // unchanged.
                                if (blockRef.AttributeCollection.Count > 0)
                                {
                                    // visiblitityCopy passes the keyword choice from the pick loop
                                    // on to SetByParameters.
                                    blockRef.SetByParameters(acTrans, blRefPars, visiblitityCopy);                                    
                                }
                                
                            }
                        }
                    }
                    blk.Unhighlight();

                    // Committing is cheaper than aborting
                    acTrans.Commit();
                }
            }
        }
    } //end of class 
} // end of name space
