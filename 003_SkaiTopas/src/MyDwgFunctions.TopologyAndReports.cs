/*
 * Adds ZwCAD commands that rebuild survey point blocks by their code, toggle and save the bold
 * network line setting, tabulate lengths of thick network lines, show or hide coded hatches, run
 * topology checks from a JSON rules file, clear topology check layers, and summarise
 * measuring-point dates and times per day. Most commands follow the same path: read the active
 * document, prompt the user, then do all reads and writes in one transaction that is committed at
 * the end. Code-specific colours, weights and names come from the shared table
 * MyCommands.DataSet.TIO, found by its Kodas column. Layer and code lists come from MyConstants.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

[assembly: CommandClass(typeof(SkaiTopas.MyDwgFunctions))]

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Creates a new block reference for each selected PIKETAS insert. The new reference uses
        /// the block named after the source's KODAS attribute and sits on a layer built from that
        /// code's TIO row. The source's AUKSTIS attribute is copied into the new reference's
        /// Altitude attribute. The source references are only opened for read.
        /// </summary>
        [CommandMethod("PiketaiAuksciuTaskai")]
        public void PiketaiAuksciuTaskai()
        {
            Document Doc = Application.DocumentManager.MdiActiveDocument;
            Editor Ed = Doc.Editor;
            Database Db = Doc.Database;
            using (Transaction Tr = Db.TransactionManager.StartTransaction())
            {
                // Matches only inserts whose block name is exactly PIKETAS. Both conditions sit
                // inside the AND pair.
                TypedValue[] filterList = new TypedValue[4];
                filterList.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                filterList.SetValue(new TypedValue((int)DxfCode.Start, "Insert"), 1);
                filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "PIKETAS"), 2);
                filterList.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = "\nParink „PIKETUS“ (įvesk _ALL visiems): ";

                SelectionFilter filter = new SelectionFilter(filterList);
                PromptSelectionResult psr = Ed.GetSelection(pso, filter);
                if (psr.Status == PromptStatus.OK)
                {
                    int Counter = 0;
                    BlockTable bt = (BlockTable)Tr.GetObject(Db.BlockTableId, OpenMode.ForRead);
                    LinetypeTable lt = (LinetypeTable)Tr.GetObject(Db.LinetypeTableId, OpenMode.ForRead);
                    // New references go into the current space, whether model or paper, not always
                    // model space.
                    BlockTableRecord btr = Db.GetCurrentSpace(Tr);
                    foreach (SelectedObject so in psr.Value)
                    {
                        ObjectId id = so.ObjectId;
                        BlockReference br = (BlockReference)Tr.GetObject(id, OpenMode.ForRead);
                        BlockRefParameters blockRefParams = new BlockRefParameters(br, Tr);
                        // Falls back to 2131 when the KODAS attribute is missing or holds a value
                        // outside the listed cases. For example, KODAS "2673" is kept, while
                        // "9999" or an empty value gives 2131.
                        string Kodas = "2131";
                        if (blockRefParams.AttribRefParams.ContainsKey("KODAS"))
                        {
                            string KODAS = blockRefParams.AttribRefParams["KODAS"].TextString;
                            switch (KODAS)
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
                                    Kodas = KODAS;
                                    break;
                                default:
                                    break;
                            }
                        }
                        // If the block is missing, a copy from the template database is tried. The
                        // block table is then checked again, so a block that still isn't there
                        // makes this point be skipped without being counted.
                        if (!bt.Has(Kodas)) { Db.CopyReplaceBlockFromTemplateDatabase(Tr, Kodas); }
                        if (bt.Has(Kodas))
                        {
                            // Points whose code has no TIO row are skipped and not counted, even
                            // when the block exists.
                            SkaiTopasDataSet.TIO_Row ITOrow = MyCommands.DataSet.TIO.FindByKodas(Kodas);
                            if (ITOrow != null)
                            {
                                // The linetype is ensured before SetLayer, which receives the
                                // row's Kodas both as the first name argument and again as the
                                // third one.
                                if (!lt.Has(Kodas)) { Db.CopyReplaceLinetypeFromTemplateDatabase(Tr, Kodas); }
                                Db.SetLayer(Tr, ITOrow.Kodas, ITOrow.Spalva, ITOrow.Kodas, ITOrow.Storis, ITOrow.Pavadinimas);
                                ObjectId IdOfBlockDef = bt[Kodas];
                                BlockTableRecord btrDef = (BlockTableRecord)Tr.GetObject(IdOfBlockDef, OpenMode.ForRead);
                                // RenewByTemplate returns the record to use. The new reference is
                                // built on that returned ObjectId, not on the one read from bt
                                // above.
                                btrDef = btrDef.RenewByTemplate(ITOrow, Tr, bt);
                                // Created at the origin so that both branches below can place it,
                                // by explicit position or by transform.
                                BlockReference brNew = new BlockReference(Point3d.Origin, btrDef.ObjectId);
                                // A definition that demands uniform scaling can't take a
                                // non-uniform transform. In that case only rotation and position
                                // are copied, and the smaller of the X and Y scales is applied to
                                // all axes. For example, X 2.0 and Y 1.5 give a uniform 1.5; the Z
                                // scale is not looked at.
                                if (btrDef.BlockScaling == BlockScaling.Uniform
                                    && !blockRefParams.BlockTransform.IsUniformlyScaled())
                                {

                                    brNew.Rotation = br.Rotation;
                                    double Scale = br.ScaleFactors.X;
                                    if (Scale > br.ScaleFactors.Y) { Scale = br.ScaleFactors.Y; }
                                    brNew.ScaleFactors = new Scale3d(Scale);
                                    brNew.Position = br.Position;
                                }
                                else
                                {
                                    // Otherwise the source's whole block transform is applied:
                                    // position, rotation, scale and any mirroring.
                                    brNew.TransformBy(blockRefParams.BlockTransform);
                                }                                
                                // Appended and registered with the transaction first, so the
                                // property and attribute helpers below work on a database-resident
                                // reference.
                                ObjectId Id = btr.AppendEntity(brNew);
                                Tr.AddNewlyCreatedDBObject(brNew, true);
                                brNew.SetPropertiesByGKTR2020(Tr, ITOrow, true);
                                // Set after SetPropertiesByGKTR2020, so these two values win over
                                // anything that helper assigned.
                                brNew.LinetypeScale = 1.0;
                                brNew.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                // Attributes are created from the definition before the Altitude
                                // attribute is looked up for writing. The lookup needs them to
                                // exist.
                                brNew.NewBlockRefAppendAttribFromBlockDef(Tr, btrDef);
                                if (blockRefParams.AttribRefParams.ContainsKey("AUKSTIS"))
                                {
                                    AttribRefParameters attribRef = blockRefParams.AttribRefParams["AUKSTIS"];
                                    AttributeReference attRef = brNew.GetAttributeReference(Tr, "Altitude", OpenMode.ForWrite);
                                    attRef.TextString = attribRef.TextString;
                                    // The source's AUKSTIS position is also copied, so the height
                                    // text stays where it was instead of the definition's default
                                    // spot.
                                    attRef.Position = attribRef.Position;
                                }
                                Counter++;
                            }
                        }
                    }
                    // Reports only the references actually created. Skipped points are not
                    // included.
                    Ed.WriteMessage("\nSukurta aukščio taškų: " + Counter.ToString() + " vnt. ");
                }
                // Committed even when the selection was cancelled; nothing was changed in that
                // case.
                Tr.Commit();
            }
        }

        /// <summary>
        /// Asks whether new network lines should be drawn bold. The default keyword is the opposite
        /// of the saved setting, so pressing Enter flips it. For example, a saved true offers "Ne"
        /// as default, and Enter stores false.
        /// </summary>
        [CommandMethod("NetworksLineWeightBold")]
        public void SetNetworksLineWeight()
        {
            Document Doc = Application.DocumentManager.MdiActiveDocument;
            Editor Ed = Doc.Editor;

            PromptKeywordOptions kwo = new PromptKeywordOptions("\nAr pastorinti naujai braižomas inžinerinių tinklų linijas? ");
            kwo.Keywords.Add("Taip");
            kwo.Keywords.Add("Ne");
            if (Properties.Settings.Default.NetworksLineWeightBold)
            {
                kwo.Keywords.Default = "Ne";
            }
            else
            {
                kwo.Keywords.Default = "Taip";
            }
            PromptResult resultKeywords = Ed.GetKeywords(kwo);
            
            if (resultKeywords.Status == PromptStatus.OK)
            {                
                // The keywords limit the answer to Taip or Ne. The default branch leaves the flag
                // as it was.
                switch (resultKeywords.StringResult)
                {
                    case "Taip":
                        MyCommands.NetworksLineWeightBold = true;
                        break;
                    case "Ne":
                        MyCommands.NetworksLineWeightBold = false;
                        break;
                    default:
                        break;
                }
                // The shared flag is written back to the user settings and saved, so the choice is
                // kept for later loads.
                Properties.Settings.Default.NetworksLineWeightBold = MyCommands.NetworksLineWeightBold;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Builds a table of line lengths for selected entities that meet four tests. Each needs a
        /// TIO row, a code in NetworksWithDiferentLineWeihgt, a lineweight of at least 0.30 mm, and
        /// a DXF class of LWPOLYLINE or MLINE. Lengths are gathered per code and per property by
        /// IITLO_ataskaita.
        /// </summary>
        [CommandMethod("BoldNetworkLinesReport")]
        public void BoldNetworkLinesReport()
        {
            Document Doc = Application.DocumentManager.MdiActiveDocument;
            Editor Ed = Doc.Editor;
            Database Db = Doc.Database;

            // One idp instance is passed by ref to every TIOentity, so it is shared across the
            // whole selection.
            IdPointsAnnotations idp = new IdPointsAnnotations();
            IITLO_ataskaita ataskaita = new IITLO_ataskaita();

            using (Transaction Tr = Db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = Db.GetCurrentSpace(Tr);

                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = "\nParink EO (įvesk _ALL visiems): ";
                PromptSelectionResult psr = Ed.GetSelection(pso);
                if (psr.Status == PromptStatus.OK)
                {
                    #region Round
                    // Decimal places from 0 to 4. Pressing Enter gives 2, because AllowNone and
                    // UseDefaultValue are both set.
                    PromptIntegerOptions pio = new PromptIntegerOptions("\nNurodyk skaičiavimo tikslumą: ");
                    pio.AllowNone = true;
                    pio.LowerLimit = 0;
                    pio.UpperLimit = 4;
                    pio.DefaultValue = 2;
                    pio.UseDefaultValue = true;
                    PromptIntegerResult pir = Ed.GetInteger(pio);
                    if (pir.Status == PromptStatus.OK) 
                    {
                        int Round = pir.Value;

                        foreach (SelectedObject so in psr.Value)
                        {

                            ObjectId bsObjectId = so.ObjectId;
                            SkaiTopasDataSet.TIO_Row ITOrow = bsObjectId.GetTIOrow(Tr);
                            if (ITOrow != null)
                            {
                                string Kodas = ITOrow.Kodas;
                                if (MyConstants.NetworksWithDiferentLineWeihgt.Contains(Kodas))
                                {
                                    Entity ent = (Entity)Tr.GetObject(bsObjectId, OpenMode.ForRead);
                                    // LineWeight values are hundredths of a millimetre. ByLayer,
                                    // ByBlock and Default are negative, so entities that only
                                    // inherit a thick weight from their layer fail this test.
                                    if (ent.LineWeight >= LineWeight.LineWeight030)
                                    {
                                        if (bsObjectId.ObjectClass.DxfName == "LWPOLYLINE" || bsObjectId.ObjectClass.DxfName == "MLINE")
                                        {
                                            TIOentity tioApie = new TIOentity(bsObjectId, Tr, ref idp, ITOrow, true);
                                            ataskaita.Prideti(Tr, ent, tioApie, Round);
                                        }
                                    }
                                }
                            }
                        }
                        // The table is built only if at least one entity was collected. Because
                        // AllowNone is set, Enter at the point prompt skips the table.
                        if (ataskaita.Ataskaita.Count > 0)
                        {
                            PromptPointOptions PPo = new PromptPointOptions("\nRodyk lentelės vietą: ");
                            PPo.AllowNone = true;
                            PromptPointResult resultPoint = Ed.GetPoint(PPo);
                            if (resultPoint.Status == PromptStatus.OK)
                            {
                                // The new table is treated as one row by one column. Inserting one
                                // column gives columns 0 and 1, widths 20 and 40, and row 0 holds
                                // the report title.
                                Table table = new Table();

                                table.Layer = "0";
                                table.Linetype = "ByLayer";
                                // Colour index 256 means ByLayer.
                                table.ColorIndex = 256;
                                table.TableStyle = Db.ITO_SetTableStyle(Tr);
                                table.LineWeight = LineWeight.LineWeight013;
                                table.Position = resultPoint.Value;
                                table.InsertColumns(0, 1, 1);
                                table.Columns[0].Width = 20;
                                table.Columns[1].Width = 40;
                                table.Cells[0, 0].TextString = ataskaita.AtaskaitosPavadinimas;

                                // Each code gets a merged header row "code. name", a heading row,
                                // one row per property with its length, and a "Viso:" subtotal
                                // row. A code with two properties therefore adds 1 + 1 + 2 + 1 = 5
                                // rows.
                                foreach (int ella in ataskaita.Ataskaita.Keys)
                                {
                                    // Starts at the current row count, so rows are always appended
                                    // at the bottom. The index is incremented before each
                                    // InsertRows so it points at the row just added.
                                    int lentelesEilute = table.Rows.Count;
                                    table.InsertRows(lentelesEilute, 1, 1);
                                    CellRange cr1 = CellRange.Create(table, lentelesEilute, 0, lentelesEilute, 1);
                                    table.MergeCells(cr1);
                                    // Looks the code up again by its string form to print the TIO
                                    // row's Pavadinimas in the header.
                                    SkaiTopasDataSet.TIO_Row row = MyCommands.DataSet.TIO.FindByKodas(ella.ToString());
                                    table.Cells[lentelesEilute, 0].TextString = ella.ToString() + ". " + row.Pavadinimas;
                                    lentelesEilute++;
                                    table.InsertRows(lentelesEilute, 1, 1);
                                    table.Cells[lentelesEilute, 0].TextString = "Savybė";
                                    table.Cells[lentelesEilute, 1].TextString = "Ilgis, m";
                                    IITLO_ataskaita.ITOataskaita ITOataskaita = ataskaita.Ataskaita[ella];
                                    foreach (string savybe in ITOataskaita.Savybes.Keys)
                                    {
                                        lentelesEilute++;
                                        table.InsertRows(lentelesEilute, 1, 1);
                                        IITLO_ataskaita.ITOilgis ilgis = ITOataskaita.Savybes[savybe];
                                        table.Cells[lentelesEilute, 0].TextString = savybe;
                                        table.Cells[lentelesEilute, 1].TextString = ilgis.IlgisLinijose.AsString(Round);
                                    }
                                    lentelesEilute++;
                                    table.InsertRows(lentelesEilute, 1, 1);
                                    table.Cells[lentelesEilute, 0].TextString = "Viso:";
                                    table.Cells[lentelesEilute, 0].Alignment = CellAlignment.MiddleRight;
                                    table.Cells[lentelesEilute, 1].TextString = ITOataskaita.IlgisLinijoseViso.AsString(Round);
                                }
                                // The grand total row is added only when two or more code groups
                                // were reported.
                                if (ataskaita.Ataskaita.Count > 1)
                                {
                                    int lentelesEilute = table.Rows.Count;
                                    table.InsertRows(lentelesEilute, 1, 1);
                                    table.Cells[lentelesEilute, 0].TextString = "Iš viso:";
                                    table.Cells[lentelesEilute, 0].Alignment = CellAlignment.MiddleRight;
                                    table.Cells[lentelesEilute, 1].TextString = ataskaita.BendrasIlgisLinijose.AsString(Round);
                                }
                                // The table is placed in the current space, the same one chosen at
                                // the start.
                                btr.AppendEntity(table);
                                Tr.AddNewlyCreatedDBObject(table, true);
                            }
                        }
                    }
                    #endregion Round
                }


                Tr.Commit();
            }
        }

        /// <summary>
        /// Shows or hides every model space hatch that has a TIO row. Hatches without a row, and
        /// entities in other spaces, are left alone.
        /// </summary>
        [CommandMethod("ShowHideHatch")]
        public void ShowHideHatch()
        {
            Document Doc = Application.DocumentManager.MdiActiveDocument;
            Editor Ed = Doc.Editor;
            Database Db = Doc.Database;

            PromptKeywordOptions pko = new PromptKeywordOptions("\nPlotinius EO: ");
            pko.Keywords.Add("Rodyti");
            pko.Keywords.Add("Slėpti");
            PromptResult pr = Ed.GetKeywords(pko);
            if (pr.Status == PromptStatus.OK)
            {
                bool visible = true;
                if (pr.StringResult == "Slėpti") { visible = false; }
                using (Transaction Tr = Db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)Tr.GetObject(Db.BlockTableId, OpenMode.ForRead, false);
                    // Always model space, unlike the other commands here, which use the current
                    // space.
                    BlockTableRecord btr = (BlockTableRecord)Tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    foreach (ObjectId ent in btr)
                    {
                        SkaiTopasDataSet.TIO_Row row = ent.GetTIOrow(Tr);
                        if (row != null)
                        {
                            if (ent.ObjectClass.DxfName == "HATCH")
                            {
                                Hatch ht = (Hatch)Tr.GetObject(ent, OpenMode.ForRead);
                                // Only hatches whose visibility differs are upgraded to write, so
                                // hatches already in the wanted state are not modified.
                                if (ht.Visible != visible) 
                                {
                                    ht.UpgradeOpen();
                                    ht.Visible = visible;
                                }
                            }
                        }
                    }
                    Tr.Commit();
                }
            }
        }

        [CommandMethod("CheckTopology2")]
        public void CheckTopology2()
        {

            // Rules are read from SkaiTopasTopologyRules.json in the assembly folder. The group is
            // wrapped in a one-element array because the dialog takes an array.
            string tekstas = MyCommands.MyAssemblyPath + "\\SkaiTopasTopologyRules.json";
            TopologiesGroup[] topolgiesGroups = new TopologiesGroup[1] { new TopologiesGroup(tekstas) };
            // If the rules file does not give a valid group, no check runs and nothing is shown.
            if (topolgiesGroups[0].IsValid)
            {
                topolgiesGroups[0].CheckTopologies();

                Dlg_CheckTopology dialogas = new Dlg_CheckTopology(topolgiesGroups);
                // Modeless: the command returns while the dialog stays open and works with the
                // checked groups passed to it.
                Application.ShowModelessWindow(Application.MainWindow.Handle,dialogas, true);                
            }

        }

        /// <summary>
        /// Removes topology check output. All entities on the topology layers listed in
        /// MyConstants.TopolgiesLayers are erased, then the current layer is set to "0" and those
        /// layer records are erased. The current layer is switched first because the current layer
        /// can't be erased.
        /// </summary>
        public void EraseTopologyCheckObjects()
        {
            Document Doc = Application.DocumentManager.MdiActiveDocument;
            Database Db = Doc.Database;
            Editor Ed = Doc.Editor;

            int Count = MyConstants.TopolgiesLayers.Count;

            // Needs Count + 2 slots: "<OR", one layer name per topology layer, then "OR>". With 3
            // layers that is 5 entries at indices 0 to 4.
            TypedValue[] filterList = new TypedValue[Count + 2];
            filterList.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            for (int i = 1; i <= Count; i++)
            {
                // This indexing expects a dictionary key for each TopologyRules value from 0 to
                // Count-1. The later loop walks the actual keys instead.
                TopologyLayer topologyLayer = MyConstants.TopolgiesLayers[(TopologyRules)(byte)(i - 1)];
                string LayerName = topologyLayer.Name;
                filterList.SetValue(new TypedValue((int)DxfCode.LayerName, LayerName), i);
            }
            filterList.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), Count + 1);
            SelectionFilter Filter = new SelectionFilter(filterList);
            // Selects without prompting, using only the layer filter.
            PromptSelectionResult psr = Ed.SelectAll(Filter);
            using (Transaction Tr = Db.TransactionManager.StartTransaction())
            {
                // When nothing matches, the status is not OK, but the layer cleanup below still
                // runs.
                if (psr.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject so in psr.Value)
                    {
                        Entity ent = (Entity)Tr.GetObject(so.ObjectId, OpenMode.ForWrite);
                        ent.Erase();
                    }
                }
                LayerTable lt = (LayerTable)Tr.GetObject(Db.LayerTableId, OpenMode.ForWrite);
                Db.Clayer = lt["0"];
                foreach (TopologyRules rules in MyConstants.TopolgiesLayers.Keys)
                {
                    TopologyLayer topologyLayer = MyConstants.TopolgiesLayers[rules];
                    string LayerName = topologyLayer.Name;
                    // Layers that don't exist are skipped. The entities on them were erased above
                    // in the same transaction.
                    if (lt.Has(LayerName))
                    {
                        LayerTableRecord ltr = (LayerTableRecord)Tr.GetObject(lt[LayerName], OpenMode.ForWrite);
                        ltr.Erase();
                    }
                }
                Tr.Commit();
            }
        }

        /// <summary>
        /// Because of UsePickSet, an already selected block is taken by the first GetSelection
        /// instead of prompting. SingleOnly limits the pick to one object.
        /// </summary>
        [CommandMethod("MeasurePointDateTimeReport", CommandFlags.UsePickSet)]
        public void MeasurePointDateTimeReport()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acCurEd = acDoc.Editor;
            Database acCurDb = acDoc.Database;

            TypedValue[] filterlist = new TypedValue[1];
            filterlist.SetValue(new TypedValue((int)DxfCode.Start, "Insert"), 0);
            SelectionFilter filter = new SelectionFilter(filterlist);
            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.MessageForAdding = "\nParink matavimo taško bloką jo pavadinimo identifikavimui: ";
            opts.SingleOnly = true;
            PromptSelectionResult selDwgBlockName = acCurEd.GetSelection(opts, filter);
            if (selDwgBlockName.Status == PromptStatus.OK)
            {
                using (Transaction Tr = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockReference br = (BlockReference)Tr.GetObject(selDwgBlockName.Value[0].ObjectId, OpenMode.ForRead);
                    br.Highlight();
                    // The picked block's origin name sets which blocks count. The highlight marks
                    // the sample until the command ends.
                    string origname = br.OriginName();

                    TypedValue[] filterlist1 = new TypedValue[4];
                    filterlist1.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    filterlist1.SetValue(new TypedValue((int)DxfCode.Start, "Insert"), 1);
                    // Matches the named block or any block whose name starts with "*U"; the
                    // backquote makes the asterisk literal. Anonymous references belonging to
                    // other blocks are dropped at the OriginName check below.
                    filterlist1.SetValue(new TypedValue((int)DxfCode.BlockName, origname + ",`*U*"), 2);
                    filterlist1.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    SelectionFilter filter1 = new SelectionFilter(filterlist1);
                    PromptSelectionOptions pso1 = new PromptSelectionOptions();
                    pso1.MessageForAdding = "\nParink matavimų taškų blokus datos ir laiko ataskaitai (įvesk _ALL visiems): ";
                    PromptSelectionResult psr1 = acCurEd.GetSelection(pso1, filter1);
                    if (psr1.Status == PromptStatus.OK)
                    {
                        List<DateTime> alldateTimes = new List<DateTime>();
                        // Attribute pairs are tried by index: DATA with LAIKAS, then DATE with
                        // TIME. A block carrying both pairs adds two entries.
                        List<string> DataNames = new List<string>() { "DATA", "DATE" };
                        List<string> TimeNames = new List<string>() { "LAIKAS", "TIME" };

                        foreach (SelectedObject so in psr1.Value)
                        {
                            ObjectId objectId = so.ObjectId;
                            BlockReference brr = (BlockReference)Tr.GetObject(objectId, OpenMode.ForRead);
                            if (brr.OriginName() != origname) { continue; }
                            Dictionary<string, string> attribs = brr.GetAllAttribRefValues(Tr);

                            for (int i = 0; i < DataNames.Count; i++)
                            {
                                if (attribs.ContainsKey(DataNames[i]) && attribs.ContainsKey(TimeNames[i]))
                                {
                                    string dateTimeString = attribs[DataNames[i]] + " " + attribs[TimeNames[i]];
                                    // The joined "date time" text is parsed with the current
                                    // culture. Pairs that don't parse are skipped silently.
                                    bool isParsed = DateTime.TryParse(dateTimeString, out DateTime dateTime);
                                    if (isParsed)
                                    {
                                        alldateTimes.Add(dateTime);                                        
                                    }
                                }
                            }
                        }
                        // Keys use the yyyy-MM-dd form, so the sorted string order is also
                        // chronological order.
                        SortedDictionary<string, List<DateTime>> DateTimesDictionary = new SortedDictionary<string, List<DateTime>>();
                        foreach (DateTime dateTime in alldateTimes)
                        {
                            string DayKey = dateTime.ToString("yyyy-MM-dd");
                            if (DateTimesDictionary.ContainsKey(DayKey))
                            {
                                DateTimesDictionary[DayKey].Add(dateTime);
                            }
                            else
                            {
                                DateTimesDictionary.Add(DayKey, new List<DateTime>() { dateTime });
                            }
                        }
                        string stringOut = "";
                        int counter = 0;
                        foreach (string DayKey in DateTimesDictionary.Keys)
                        {
                            // Times within a day are sorted, and the first and last give the
                            // range. For example, 10:05, 08:15 and 12:40 give "08:15–12:40", while
                            // a single point gives "08:15–08:15". Days are joined with "; ".
                            List<DateTime> DayDTlist = DateTimesDictionary[DayKey].OrderBy(x => x.TimeOfDay).ToList(); 
                            counter++;
                            string firstTime = DayDTlist[0].ToString("HH:mm");
                            string lastTime = firstTime;
                            if (DayDTlist.Count > 1)
                            {
                                lastTime = DayDTlist[DayDTlist.Count - 1].ToString("HH:mm");
                            }
                            if (counter == 1)
                            {
                                stringOut = DayKey + ", " + firstTime + "–" + lastTime;
                            }
                            else
                            {
                                stringOut = stringOut + "; " + DayKey + ", " + firstTime + "–" + lastTime;
                            }
                        }
                        // An empty string means no attribute pair was found or none parsed.
                        if (stringOut.Length > 0)
                        {
                            // The result goes to the Windows clipboard and is also echoed to the
                            // command line.
                            Clipboard.SetText(stringOut);
                            acCurEd.WriteMessage("\nMatavimo taškų datos ir laiko ataskaita patalpinta iškarpinėje: ");
                            acCurEd.WriteMessage("\n" + stringOut);
                        }
                        else
                        {
                            acCurEd.WriteMessage("\nAtaskaita nesukurta! Neparinkti blokai, blokai neturi tinkamų atributų arba atributų reikšmės netinkamos! ");
                        }
                    }
                    // Unhighlighted outside the inner if, so the sample loses its highlight even
                    // when the second selection is cancelled.
                    br.Unhighlight();
                    Tr.Commit();
                }
            }
        }
    }
}
