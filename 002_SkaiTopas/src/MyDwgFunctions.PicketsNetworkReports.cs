/*
 * These are BricsCAD commands that work on the active drawing. One replaces PIKETAS inserts with
 * coded elevation-point blocks. Others toggle and save a setting for bold network lines, and
 * tabulate the lengths of thick network polylines and multilines. Others show or hide described
 * hatches, run and clear topology checks, and copy the date and time span of measurement-point
 * blocks to the clipboard. Commands that change the drawing work inside one transaction on the
 * active database and commit it at the end. They share static state through MyCommands (the TIO
 * data set, the bold-lines flag and the assembly path) and the lookup tables in MyConstants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TD = Teigha.DatabaseServices;
using Tg = Teigha.Geometry;
using Teigha.Colors;
using System.Windows.Forms;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// For each selected PIKETAS insert, adds a new block reference whose block name is taken
        /// from the KODAS attribute and copies the old insert's placement and AUKSTIS value onto
        /// it; the PIKETAS reference itself is only read and stays in the drawing.
        /// </summary>
        public void PiketaiAuksciuTaskai()
        {
            Bricscad.ApplicationServices.Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            Bricscad.EditorInput.Editor BricsCad_Ed = doc.Editor;
            TD.Database BricsCad_db = doc.Database;
          
            using (TD.Transaction ThisDrawingTransaction = BricsCad_db.TransactionManager.StartTransaction())
            {
                // The AND group keeps only block inserts of the block named PIKETAS, so the
                // selection prompt ignores everything else, including _ALL picks of other objects.
                TD.TypedValue[] TvSelect = new TD.TypedValue[4];
                TvSelect.SetValue(new TD.TypedValue((int)TD.DxfCode.Operator, "<AND"), 0);
                TvSelect.SetValue(new TD.TypedValue((int)TD.DxfCode.Start, "Insert"), 1);
                TvSelect.SetValue(new TD.TypedValue((int)TD.DxfCode.BlockName, "PIKETAS"), 2);
                TvSelect.SetValue(new TD.TypedValue((int)TD.DxfCode.Operator, "AND>"), 3);

                // prompt entities selection
                Bricscad.EditorInput.PromptSelectionOptions PromptOption = new Bricscad.EditorInput.PromptSelectionOptions();
                PromptOption.MessageForAdding = "\nParink „PIKETUS“ (įvesk _ALL visiems): ";
                Bricscad.EditorInput.SelectionFilter SelectFilter = new Bricscad.EditorInput.SelectionFilter(TvSelect);
                Bricscad.EditorInput.PromptSelectionResult Prompt_result = BricsCad_Ed.GetSelection(PromptOption, SelectFilter);

                // On cancel or an empty pick nothing is created, but the transaction below is
                // still committed, which leaves the drawing unchanged.
                if (Prompt_result.Status == Bricscad.EditorInput.PromptStatus.OK)
                {
                    // Counts only the references actually created; picks skipped because the block
                    // or TIO row is missing are not counted.
                    int i = 0;

                    TD.BlockTable blkTbl = ThisDrawingTransaction.GetObject(BricsCad_db.BlockTableId, TD.OpenMode.ForRead, false) as TD.BlockTable;
                    TD.LinetypeTable LtTbl = ThisDrawingTransaction.GetObject(BricsCad_db.LinetypeTableId, TD.OpenMode.ForRead) as TD.LinetypeTable; //linijų lentelė jei pakeis linijų tipą

                    // New references go to the current space (model space or the active layout),
                    // opened for write once before the loop.
                    TD.BlockTableRecord newBtr = BricsCad_db.GetCurrentSpace(ThisDrawingTransaction, TD.OpenMode.ForWrite) as TD.BlockTableRecord;

                    foreach (Bricscad.EditorInput.SelectedObject SelectObj in Prompt_result.Value)
                    {
                        TD.ObjectId ID = SelectObj.ObjectId;
                        TD.BlockReference Object = ThisDrawingTransaction.GetObject(ID, TD.OpenMode.ForRead) as TD.BlockReference;

                        BlockRefParameters brp = new BlockRefParameters(Object, ThisDrawingTransaction); //nuskaitomas esamo elemento bfp

                        // Fallback block code; for example KODAS "2675" gives block "2675", while
                        // a missing KODAS or a value such as "9999" outside the case list gives
                        // "2131".
                        string Kodice = "2131";

                        if (brp.AttribRefParams.ContainsKey("KODAS"))
                        {
                            string kk = brp.AttribRefParams["KODAS"].TextString;
                            switch (kk)
                            {
                                case "2131":
                                case "2132":
                                case "2133":
                                case "2134":

                                case "2671":
                                case "2672":
                                case "2673":
                                case "2674":
                                case "2675":
                                case "2676":

                                    Kodice = kk;
                                    break;
                            }
                        }

                        // A missing definition is copied from the template first, and the second
                        // Has check then skips the pick silently if the definition is still
                        // absent.
                        if (!blkTbl.Has(Kodice)) BricsCad_db.CopyReplaceBlockFromTemplateDatabase(ThisDrawingTransaction, Kodice);

                        if (blkTbl.Has(Kodice))
                        {
                            // Without a TIO row for the code the pick is skipped too, since the
                            // layer, template renewal and entity properties below all read from
                            // that row.
                            SkaiTopasDataSet.TIO_Row PlDataRow = MyCommands.DataSet.TIO.FindByKodas(Kodice);
                            if (PlDataRow != null)
                            {
                                // The linetype and the layer named after the code are ensured
                                // before the reference is created and styled.
                                if (!LtTbl.Has(Kodice)) BricsCad_db.CopyReplaceLinetypeFromTemplateDatabase(ThisDrawingTransaction, Kodice); //Iš standarto pasiimu linetype ir, jei trūksta, jį
                                BricsCad_db.SetLayer(ThisDrawingTransaction, PlDataRow.Kodas, PlDataRow.Spalva, PlDataRow.Kodas, PlDataRow.Storis, PlDataRow.Pavadinimas, false, false);

                                // The new reference is bound to this ID, read before
                                // RenewByTemplate; BlockScaling and the attribute definitions are
                                // taken from the record that RenewByTemplate returns.
                                TD.ObjectId ReferencedBlockDefId = blkTbl[Kodice];
                                TD.BlockTableRecord ReferencedBlockDef = ThisDrawingTransaction.GetObject(ReferencedBlockDefId, TD.OpenMode.ForRead) as TD.BlockTableRecord;

                                ReferencedBlockDef = ReferencedBlockDef.RenewByTemplate(PlDataRow, ThisDrawingTransaction, blkTbl);

                                // Created at the origin with an identity transform, so in the else
                                // branch the single TransformBy with the PIKETAS transform sets
                                // position, rotation and scale at once.
                                TD.BlockReference NewBlockReference = new TD.BlockReference(Tg.Point3d.Origin, ReferencedBlockDefId);

                                TD.BlockScaling blockScaling = ReferencedBlockDef.BlockScaling;
                                // A uniform-scaling block cannot take a non-uniformly scaled
                                // matrix, so rotation and position are copied and the smaller of
                                // the X and Y scales is used on every axis; for example scales
                                // X=2, Y=1.5 give 1.5, and X=-1, Y=1 give -1.
                                if ((blockScaling == TD.BlockScaling.Uniform) && !brp.BlockTransform.IsUniformlyScaled()) //jeigu blokas uniform ir transformavimo matrica yra netolygiai mastelibuojama 
                                {
                                    NewBlockReference.Rotation = Object.Rotation;
                                    double Factorx = Object.ScaleFactors.X;
                                    if (Factorx > Object.ScaleFactors.Y) Factorx = Object.ScaleFactors.Y;
                                    NewBlockReference.ScaleFactors = new Tg.Scale3d(Factorx);  // BlockScaling.Uniform kai blokas nustatytas tolygiai mastelibuoti, todėl transformavimo matrica būtinai bus kai kurioje ašyje turėti neigiamą mastelio faktorių. Tuomet NewBlockReference.BlockTransform yra tokia pati kaip ir Object.BlockTransform.

                                    NewBlockReference.Position = Object.Position;
                                }
                                else NewBlockReference.TransformBy(brp.BlockTransform);

                                // The reference is appended to the space and registered with the
                                // transaction before the helper calls below style it and attach
                                // attributes to it.
                                TD.ObjectId NBRid = newBtr.AppendEntity(NewBlockReference);
                                ThisDrawingTransaction.AddNewlyCreatedDBObject(NewBlockReference, true);
                                
                                NewBlockReference.SetPropertiesByGKTR2020(ThisDrawingTransaction, PlDataRow, true); //čia įrašos spalvą ir tipą reikalingą 

                                // Set after SetPropertiesByGKTR2020, so these two values override
                                // whatever that call assigned for linetype scale and transparency.
                                NewBlockReference.LinetypeScale = 1;
                                NewBlockReference.Transparency = new Transparency(TransparencyMethod.ByLayer); //turi veikti per Layer

                                // attach the AttributeDefinition objects from the dynamic block to
                                // it's block reference so the block undefines correctly.
                                NewBlockReference.NewBlockRefAppendAttribFromBlockDef(ThisDrawingTransaction, ReferencedBlockDef);

                                // The AUKSTIS text and its absolute position go to the "Altitude"
                                // attribute, so the height label stays where it was on the PIKETAS
                                // insert.
                                if (brp.AttribRefParams.ContainsKey("AUKSTIS"))
                                {
                                    AttribRefParameters arp = brp.AttribRefParams["AUKSTIS"];
                                    TD.AttributeReference attrRef = NewBlockReference.GetAttributeReference(ThisDrawingTransaction, "Altitude", TD.OpenMode.ForWrite);
                                    attrRef.TextString = arp.TextString;
                                    attrRef.Position = arp.Position;
                                }

                                i = i + 1;
                            }
                        }
                    }

                    // Reports how many elevation points were created in this run.
                    BricsCad_Ed.WriteMessage("\nSukurta aukščio taškų: " + i + " vnt. ");
                }
                // Committed whether or not anything was selected; with no picks there are no
                // changes to save.
                ThisDrawingTransaction.Commit();
            }
        }

        /// <summary>
        /// Asks whether network lines should be drawn bold and stores the answer both in MyCommands
        /// and in the saved user settings.
        /// </summary>
        public void SetNetworksLineWeight()
        {
            Bricscad.ApplicationServices.Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Bricscad.EditorInput.Editor ed = doc.Editor;

            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\nAr pastorinti naujai braižomas inžinerinių tinklų linijas? ");
            pKeyOpts.Keywords.Add("Taip");
            pKeyOpts.Keywords.Add("Ne");

            // The default keyword is the opposite of the saved value, so pressing Enter flips the
            // setting: saved bold gives default "Ne", and Enter turns bold off.
            if (SkaiTopas.Properties.Settings.Default.NetworksLineWeightBold) pKeyOpts.Keywords.Default = "Ne";
            else pKeyOpts.Keywords.Default = "Taip";

            PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);

            // On cancel both the runtime flag and the saved setting stay as they were.
            if (pKeyRes.Status == Bricscad.EditorInput.PromptStatus.OK)
            {
                switch (pKeyRes.StringResult)
                {
                    case "Taip": MyCommands.NetworksLineWeightBold = true; break;
                    case "Ne": MyCommands.NetworksLineWeightBold = false; break;
                }
                // Saved on every OK answer, so the choice persists into later sessions.
                SkaiTopas.Properties.Settings.Default.NetworksLineWeightBold = MyCommands.NetworksLineWeightBold;
                SkaiTopas.Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Collects the thick network lines in a selection, totals their lengths per code and
        /// property, and inserts the totals as a table at a picked point.
        /// </summary>
        public void BoldNetworkLinesReport()
        {
            Bricscad.ApplicationServices.Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Bricscad.EditorInput.Editor ed = doc.Editor;
            TD.Database db = doc.Database;

            // One annotation collector is passed by ref to every TIOentity built in the loop, so
            // all of them share it.
            IdPointsAnnotations idPtsAnns = new IdPointsAnnotations();
            IITLO_ataskaita aIITLO_Ataskaita = new IITLO_ataskaita();

            using (TD.Transaction tr1 = db.TransactionManager.StartTransaction())
            {
                TD.BlockTableRecord btr = db.GetCurrentSpace(tr1, TD.OpenMode.ForWrite) as TD.BlockTableRecord;

                Bricscad.EditorInput.PromptSelectionOptions PromptOption = new Bricscad.EditorInput.PromptSelectionOptions();
                PromptOption.MessageForAdding = "\nParink EO (įvesk _ALL visiems): ";
                Bricscad.EditorInput.PromptSelectionResult Prompt_result = ed.GetSelection(PromptOption);

                if (Prompt_result.Status == Bricscad.EditorInput.PromptStatus.OK)
                {

                    // Precision is limited to 0–4 decimals; Enter accepts 2, and the value is used
                    // for every length in the table.
                    Bricscad.EditorInput.PromptIntegerOptions intOpt = new PromptIntegerOptions("\nNurodyk skaičiavimo tikslumą: ");
                    intOpt.AllowNone = true;
                    intOpt.LowerLimit = 0;
                    intOpt.UpperLimit = 4;
                    intOpt.DefaultValue = 2;
                    intOpt.UseDefaultValue = true;

                    Bricscad.EditorInput.PromptIntegerResult intRes = ed.GetInteger(intOpt);

                    if (intRes.Status == PromptStatus.OK)
                    {
                        int apvalinimas = intRes.Value;

                        foreach (Bricscad.EditorInput.SelectedObject SelectObj in Prompt_result.Value)
                        {
                            TD.ObjectId objID = SelectObj.ObjectId;
                            // Objects without a TIO description are skipped, whatever their type.
                            SkaiTopasDataSet.TIO_Row rw = objID.GetTIOrow(tr1);

                            if (rw != null) //jeigu radau aprašymą
                            {
                                string kodas = rw.Kodas;

                                if (MyConstants.NetworksWithDiferentLineWeihgt.Contains(kodas))
                                {
                                    TD.Entity ent = (TD.Entity)tr1.GetObject(objID, TD.OpenMode.ForRead);

                                    // LineWeight values are hundredths of a millimetre, and
                                    // ByLayer, ByBlock and Default are negative, so an entity
                                    // counts only when it carries its own weight of 0.30 mm or
                                    // more; a line that is thick only through its layer is left
                                    // out.
                                    if (ent.LineWeight >= TD.LineWeight.LineWeight030)
                                    {
                                        // Only lightweight polylines and multilines are measured;
                                        // other entity types with a network code are ignored.
                                        if (objID.ObjectClass.DxfName == "LWPOLYLINE" ||
                                            objID.ObjectClass.DxfName == "MLINE")
                                        {
                                            TIOentity aTIO_Entity = new TIOentity(objID, tr1, ref idPtsAnns, rw, show: true);

                                            aIITLO_Ataskaita.Prideti(tr1, ent, aTIO_Entity, apvalinimas);
                                        }
                                    }
                                }
                            }

                        }

                        // With nothing collected, no point is asked for and no table is made.
                        if (aIITLO_Ataskaita.Ataskaita.Count > 0)
                        {
                            PromptPointOptions insertPoint = new PromptPointOptions("\nRodyk lentelės vietą: ");

                            insertPoint.AllowNone = true;

                            PromptPointResult ppr = ed.GetPoint(insertPoint);

                            if (ppr.Status == PromptStatus.OK)
                            {
                                // A new table has a single cell: after one more column is
                                // inserted, columns 0 (20 wide) and 1 (40 wide) exist, and row 0
                                // holds the report title.
                                TD.Table acTbl = new TD.Table();

                                acTbl.Layer = "0";
                                acTbl.Linetype = "ByLayer";
                                acTbl.ColorIndex = 256;
                                acTbl.TableStyle = db.ITO_SetTableStyle(tr1);
                                acTbl.LineWeight = TD.LineWeight.LineWeight013;

                                acTbl.Position = ppr.Value;

                                acTbl.InsertColumns(0, 1.0, 1);
                                acTbl.Columns[0].Width = 20;
                                acTbl.Columns[1].Width = 40;

                                acTbl.Cells[0, 0].TextString = aIITLO_Ataskaita.AtaskaitosPavadinimas;
                                // Each code adds a merged row "code. name", a header row, one row
                                // per property and a "Viso:" total row; for example a code with
                                // two properties adds five rows.
                                foreach (int idKodas in aIITLO_Ataskaita.Ataskaita.Keys)
                                {
                                    // Rows are always appended at the current end, so the order of
                                    // the report keys decides the order in the table.
                                    int newRowIndex = acTbl.Rows.Count;
                                    acTbl.InsertRows(newRowIndex, 1, 1);
                                    TD.CellRange rangeIdKodas = TD.CellRange.Create(acTbl, newRowIndex, 0, newRowIndex, 1);
                                    acTbl.MergeCells(rangeIdKodas);
                                    // The integer key is turned back into a string to look up the
                                    // TIO row that supplies the code's name.
                                    SkaiTopasDataSet.TIO_Row rw = MyCommands.DataSet.TIO.FindByKodas(idKodas.ToString());
                                    acTbl.Cells[newRowIndex, 0].TextString = idKodas.ToString() + ". " + rw.Pavadinimas;

                                    newRowIndex++;
                                    acTbl.InsertRows(newRowIndex, 1, 1);
                                    acTbl.Cells[newRowIndex, 0].TextString = "Savybė";
                                    acTbl.Cells[newRowIndex, 1].TextString = "Ilgis, m";

                                    IITLO_ataskaita.ITOataskaita ito = aIITLO_Ataskaita.Ataskaita[idKodas];

                                    foreach (string Savybe in ito.Savybes.Keys)
                                    {
                                        newRowIndex++;
                                        acTbl.InsertRows(newRowIndex, 1, 1);

                                        IITLO_ataskaita.ITOilgis IlgiaiSuma = ito.Savybes[Savybe];

                                        acTbl.Cells[newRowIndex, 0].TextString = Savybe;
                                        // Each property's length is formatted with the precision
                                        // chosen at the prompt.
                                        acTbl.Cells[newRowIndex, 1].TextString = IlgiaiSuma.IlgisLinijose.AsString(apvalinimas);
                                    }

                                    newRowIndex++;
                                    acTbl.InsertRows(newRowIndex, 1, 1);
                                    acTbl.Cells[newRowIndex, 0].TextString = "Viso:";
                                    acTbl.Cells[newRowIndex, 0].Alignment = TD.CellAlignment.MiddleRight;
                                    acTbl.Cells[newRowIndex, 1].TextString = ito.IlgisLinijoseViso.AsString(apvalinimas);
                                }

                                // The grand total row appears only when the report covers more
                                // than one code, since for a single code it would repeat that
                                // code's "Viso:" row.
                                if (aIITLO_Ataskaita.Ataskaita.Count > 1)
                                {
                                    int newRowIndex = acTbl.Rows.Count;
                                    acTbl.InsertRows(newRowIndex, 1, 1);
                                    acTbl.Cells[newRowIndex, 0].TextString = "Iš viso:";
                                    acTbl.Cells[newRowIndex, 0].Alignment = TD.CellAlignment.MiddleRight;
                                    acTbl.Cells[newRowIndex, 1].TextString = aIITLO_Ataskaita.BendrasIlgisLinijose.AsString(apvalinimas);
                                }

                                // Only reached when a point was given; cancelling the point prompt
                                // leaves no table, though the transaction still commits.
                                btr.AppendEntity(acTbl);
                                tr1.AddNewlyCreatedDBObject(acTbl, true);
                            }
                        }
                    }
                }
                tr1.Commit();
            }
        }

        /// <summary>
        /// Sets the visibility of every described hatch in model space to the chosen state; objects
        /// in paper-space layouts are not visited.
        /// </summary>
        public void ShowHideHatch()
        {
            Bricscad.ApplicationServices.Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Bricscad.EditorInput.Editor ed = doc.Editor;
            TD.Database db = doc.Database;

            Bricscad.EditorInput.PromptKeywordOptions pKeyOpts = new Bricscad.EditorInput.PromptKeywordOptions("\nPlotinius EO: ");
            pKeyOpts.Keywords.Add("Rodyti");
            pKeyOpts.Keywords.Add("Slėpti");

            // There is no default keyword, so Enter does not pick either option and nothing is
            // changed.
            Bricscad.EditorInput.PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);

            if (pKeyRes.Status == Bricscad.EditorInput.PromptStatus.OK)
            {

                using (TD.Transaction tr1 = db.TransactionManager.StartTransaction())
                {
                    bool showHatch = true;

                    if (pKeyRes.StringResult == "Slėpti")
                        showHatch = false;

                    // ObjectId.GetObject uses the top transaction, which here is tr1, so these
                    // objects are committed or discarded together with the hatch changes.
                    TD.BlockTable bt = db.BlockTableId.GetObject(TD.OpenMode.ForRead) as TD.BlockTable; // Get the block table
                    TD.BlockTableRecord btr = bt[TD.BlockTableRecord.ModelSpace].GetObject(TD.OpenMode.ForWrite) as TD.BlockTableRecord; // Open the block table record Model space for write


                    foreach (TD.ObjectId objId in btr)
                    {

                        SkaiTopasDataSet.TIO_Row rw = objId.GetTIOrow(tr1);

                        if (rw != null) //jeigu radau aprašymą
                        {
                            // Only hatches that have a TIO description are changed; other hatches
                            // keep their visibility.
                            if (objId.ObjectClass.DxfName == "HATCH")
                            {
                                TD.Hatch eHatch = (TD.Hatch)tr1.GetObject(objId, TD.OpenMode.ForRead);

                                // Hatches already in the wanted state are left opened for read
                                // only, so only the ones that change are opened for write.
                                if (eHatch.Visible != showHatch)
                                {
                                    eHatch.UpgradeOpen();
                                    eHatch.Visible = showHatch;
                                }
                            }

                        }
                    }

                    tr1.Commit();
                }

            }
        }

        #region Topologijos

        /// <summary>
        /// Loads topology rules from the JSON file beside the assembly, runs the checks and shows
        /// the results in a modeless dialog.
        /// </summary>
        public void CheckTopology2()
        {
            string jsonPath = MyCommands.MyAssemblyPath + "\\SkaiTopasTopologyRules.json";

            // Wrapped in a one-element array because the dialog takes a group of rule packs.
            TopologiesGroup[] topologyRulePack = { new TopologiesGroup(jsonPath) };

            // When the rule file is not valid, no check runs and no message is shown.
            if (topologyRulePack[0].IsValid)
            {
                topologyRulePack[0].CheckTopologies();

                Dlg_CheckTopology showDialog = new Dlg_CheckTopology(topologyRulePack);

                // Modeless, so the user can keep working in the drawing while the results window
                // stays open.
                Bricscad.ApplicationServices.Application.ShowModelessWindow(Bricscad.ApplicationServices.Application.MainWindow.Handle, (System.Windows.Window)showDialog, true);
            }
        }

        /// <summary>
        /// Removes the output of a topology check: every entity on a topology layer, and then the
        /// layers themselves.
        /// </summary>
        public void EraseTopologyCheckObjects()
        {
            Bricscad.ApplicationServices.Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            TD.Database db = doc.Database;
            Bricscad.EditorInput.Editor ed = doc.Editor;

            int lc = MyConstants.TopolgiesLayers.Count;

            // The filter is an OR around one layer-name condition per topology layer; for example
            // three layers give five entries: "<OR", the three names and "OR>".
            TD.TypedValue[] TvSelect = new TD.TypedValue[lc + 2];
            TvSelect.SetValue(new TD.TypedValue((int)TD.DxfCode.Operator, "<OR"), 0);

            for (int i = 1; i <= lc; i++)
            {
                // Keys are looked up by casting 0 to count-1 to TopologyRules, so the enum values
                // used as keys must run without gaps from 0, or the lookup throws.
                TopologyLayer tl = MyConstants.TopolgiesLayers[(TopologyRules)(byte)(i - 1)];
                string layerName = tl.Name;

                TvSelect.SetValue(new TD.TypedValue((int)TD.DxfCode.LayerName, layerName), i);
            }

            TvSelect.SetValue(new TD.TypedValue((int)TD.DxfCode.Operator, "OR>"), lc + 1);

            Bricscad.EditorInput.SelectionFilter selectFilter = new Bricscad.EditorInput.SelectionFilter(TvSelect);
            // SelectAll asks for no input and picks matching entities in the whole drawing.
            Bricscad.EditorInput.PromptSelectionResult PromptRes = ed.SelectAll(selectFilter);

            using (TD.Transaction tr = db.TransactionManager.StartTransaction())
            {
                // With no matches the entity loop is skipped, but the layers below are still
                // removed.
                if (PromptRes.Status == Bricscad.EditorInput.PromptStatus.OK)
                    foreach (Bricscad.EditorInput.SelectedObject selectObj in PromptRes.Value)
                    {
                        TD.Entity ent = (TD.Entity)tr.GetObject(selectObj.ObjectId, TD.OpenMode.ForWrite);
                        ent.Erase();
                    }

                TD.LayerTable lt = tr.GetObject(db.LayerTableId, TD.OpenMode.ForWrite) as TD.LayerTable;

                // Layer "0" becomes current first, because the current layer cannot be erased.
                db.Clayer = lt["0"];

                foreach (TopologyRules tr_rule in MyConstants.TopolgiesLayers.Keys)
                {
                    TopologyLayer tl = MyConstants.TopolgiesLayers[tr_rule];
                    string layerName = tl.Name;

                    // Only layers that exist are erased, so running this twice is harmless.
                    if (lt.Has(layerName))
                    {
                        TD.LayerTableRecord lyr = (TD.LayerTableRecord)tr.GetObject(lt[layerName], TD.OpenMode.ForWrite);

                        lyr.Erase();
                    }
                }

                tr.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Collects the date and time attributes of chosen measurement-point blocks and copies each
        /// day's earliest-to-latest time span to the clipboard.
        /// </summary>
        public void MeasurePointDateTimeReport()
        {
            Bricscad.ApplicationServices.Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Bricscad.EditorInput.Editor ed = doc.Editor;
            TD.Database db = doc.Database;


            TD.TypedValue[] TvSelect = new TD.TypedValue[1];
            TvSelect.SetValue(new TD.TypedValue((int)TD.DxfCode.Start, "Insert"), 0);

            SelectionFilter selectFilter = new SelectionFilter(TvSelect);

            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "\nParink matavimo taško bloką jo pavadinimo identifikavimui: ";
            // Single pick only; it identifies the block type for the second selection.
            pso.SingleOnly = true;

            // Perform the prompt and get the prompt result
            PromptSelectionResult psr = ed.GetSelection(pso, selectFilter);

            if (psr.Status == PromptStatus.OK)
            {
                using (TD.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // With SingleOnly the selection holds exactly one object.
                    TD.BlockReference obj = tr.GetObject(psr.Value[0].ObjectId, TD.OpenMode.ForRead) as TD.BlockReference;

                    // The sample stays highlighted while the second selection is made and is
                    // unhighlighted after it, even if that selection is cancelled.
                    obj.Highlight();

                    string blkOriginName = obj.OriginName();

                    TD.TypedValue[] TvSelect2 = new TD.TypedValue[4];
                    TvSelect2.SetValue(new TD.TypedValue((int)TD.DxfCode.Operator, "<AND"), 0);
                    TvSelect2.SetValue(new TD.TypedValue((int)TD.DxfCode.Start, "Insert"), 1);
                    // The backquote escapes the asterisk, so "`*U*" matches anonymous block names
                    // that start with *U alongside the sample's name; such inserts are narrowed
                    // down by name in the loop below.
                    TvSelect2.SetValue(new TD.TypedValue((int)TD.DxfCode.BlockName, blkOriginName + ",`*U*"), 2);
                    TvSelect2.SetValue(new TD.TypedValue((int)TD.DxfCode.Operator, "AND>"), 3);
                    SelectionFilter selectFilter2 = new SelectionFilter(TvSelect2);

                    PromptSelectionOptions pso2 = new PromptSelectionOptions();
                    pso2.MessageForAdding = "\nParink matavimų taškų blokus datos ir laiko ataskaitai (įvesk _ALL visiems): ";


                    // Perform the prompt and get the prompt result
                    PromptSelectionResult psr2 = ed.GetSelection(pso2, selectFilter2);

                    if (psr2.Status == PromptStatus.OK)
                    {
                        List<DateTime> dTtms = new List<DateTime>();
                        List<string> Datas = new List<string>() { "DATA", "DATE" };
                        List<string> Laikai = new List<string>() { "LAIKAS", "TIME" };

                        foreach (Bricscad.EditorInput.SelectedObject btr in psr2.Value)
                        {
                            TD.ObjectId ObjId = btr.ObjectId;
                            TD.BlockReference objA = tr.GetObject(ObjId, TD.OpenMode.ForRead) as TD.BlockReference;
                            // Anonymous inserts whose origin name differs from the sample's are
                            // dropped here.
                            if (!string.Equals(objA.OriginName(), blkOriginName, StringComparison.OrdinalIgnoreCase)) continue;
                            var Attr = objA.GetAllAttribRefValues(tr);

                            // Index i pairs DATA with LAIKAS and DATE with TIME; a block that has
                            // both pairs adds two values, and a pair whose joined text does not
                            // parse with the current culture is skipped.
                            for (int i = 0; i < Datas.Count; i++)
                            {
                                if (Attr.ContainsKey(Datas[i]) && Attr.ContainsKey(Laikai[i]))
                                {
                                    string DataStr = Attr[Datas[i]] + " " + Attr[Laikai[i]];
                                    if (
                                    DateTime.TryParse(DataStr, out DateTime dTtm))
                                    {
                                        dTtms.Add(dTtm);
                                    }
                                }
                            }
                        }

                        // Keys are "yyyy-MM-dd" strings, so the sorted dictionary lists days in
                        // ascending order.
                        SortedDictionary<string, List<DateTime>> DataLaikai = new SortedDictionary<string, List<DateTime>>();

                        foreach (DateTime dTtm in dTtms)
                        {
                            string DataStr = dTtm.ToString("yyyy-MM-dd");
                            if (DataLaikai.ContainsKey(DataStr))
                            {
                                DataLaikai[DataStr].Add(dTtm);
                            }
                            else DataLaikai.Add(DataStr, new List<DateTime>() { dTtm });
                        }

                        string text = "";
                        int j = 0;
                        foreach (string data in DataLaikai.Keys)
                        {
                            // Within a day the values are sorted by time of day, so the first and
                            // last entries give the span; for example 09:10, 07:55 and 11:30 give
                            // "07:55–11:30", and a single value gives "09:10–09:10".
                            List<DateTime> sortedDataLaikai = DataLaikai[data].OrderBy(x => x.TimeOfDay).ToList();
                            ++j;
                            string laikasFrom = sortedDataLaikai[0].ToString("HH:mm");

                            string laikasTo = laikasFrom;


                            if (sortedDataLaikai.Count > 1)
                                laikasTo = sortedDataLaikai[sortedDataLaikai.Count - 1].ToString("HH:mm");

                            // The first day starts the text and later days are appended after ";
                            // ", giving "day, from–to; day, from–to".
                            if (j == 1)
                                text = data + ", " + laikasFrom + "–" + laikasTo;
                            else text += "; " + data + ", " + laikasFrom + "–" + laikasTo;
                        }

                        // An empty text means no usable date and time pair was found, so the
                        // clipboard is left untouched.
                        if (text.Length > 0)
                        {
                            Clipboard.SetText(text);
                            ed.WriteMessage("\nMatavimo taškų datos ir laiko ataskaita patalpinta iškarpinėje: ");
                            ed.WriteMessage("\n" + text);
                        }
                        else ed.WriteMessage("\nAtaskaita nesukurta! Neparinkti blokai, blokai neturi tinkamų atributų arba atributų reikšmės netinkamos! ");
                    }
                    // Reached after the second selection whatever its result, so the sample is
                    // unhighlighted before the commit.
                    obj.Unhighlight();

                    tr.Commit();
                }

            }
        }
    }
}
