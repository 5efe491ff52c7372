/*
 * Converts the active drawing's model space into a new drawing built on a template, then saves
 * that drawing and opens it. After the user picks a target file, the method reads optional JSON
 * rules and an optional qualification number. It loads the template into a side database and makes
 * that the working database while it copies entities. Each source entity with a TIO row whose
 * numeric code is above 2000 is rebuilt by its DXF class (block reference, polyline or multiline,
 * hatch, text) on template layers, and the handles of the new objects are mapped to GM_data
 * records. Finally both transactions are committed, the working database is restored, the copy is
 * saved, opened and made active, and a count summary is shown.
 */
using Teigha.DatabaseServices;
using Teigha.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Newtonsoft.Json;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Runs the whole conversion in one call. Cancelling the save dialog ends it before
        /// anything is read, prompted or created; every later step happens inside the dialog's true
        /// branch.
        /// </summary>
        public void CreateEDRbyGMtemplate()
        {
            // The document manager is captured here because it is needed at the end to open the
            // saved result and make it the active document.
            DocumentCollection dm = Bricscad.ApplicationServices.Application.DocumentManager;
            Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Bricscad.EditorInput.Editor ed = doc.Editor;

            // MSdb is the source drawing; it is only read in this method, apart from being
            // restored as the working database at the end.
            Database MSdb = doc.Database;

            // This is the WPF dialog from Microsoft.Win32, whose ShowDialog returns a nullable
            // bool, so the result is compared with true and both false and null cancel.
            Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
            // The dialog starts in the folder of the current drawing, so by default the result
            // lands next to its source.
            saveFileDialog1.InitialDirectory = Path.GetDirectoryName(doc.Name);
            {
                // The default file name is built from the current time, with each component
                // appended by ToString with no padding or separators, so hour 9, minute 5 and
                // second 7 become "957" after the dash.
                DateTime dt = DateTime.Now;
                saveFileDialog1.FileName = "EDR_gm" + dt.Year.ToString() + dt.Month.ToString() + dt.Day.ToString() + "-" + dt.Hour.ToString() + dt.Minute.ToString() + dt.Second.ToString();
            }
            // Only .dwg is offered, which matches the SaveAs call further down that writes a DWG
            // in the current version.
            saveFileDialog1.Filter = "Brėžinys|*.dwg";
            saveFileDialog1.Title = "EDR pagal „GeoMap“ šabloną";

            // Everything below, including the prompt, template loading and conversion, runs only
            // after a file name has been confirmed.
            if (saveFileDialog1.ShowDialog() == true)
            {
                // A default rules object is created first so that a missing JSON file leaves a
                // usable instance in place instead of null.
                GeoMapDrawingRules gmDrawingRules = new GeoMapDrawingRules();
                // The rules file is expected next to the plug-in assembly, not next to the
                // drawing.
                string gmDrawingRulesFile = MyCommands.MyAssemblyPath + "\\GMdrawingRules.json";
                if (File.Exists(gmDrawingRulesFile))
                {
                    // The file is read whole as UTF-8 text and then deserialized with
                    // Newtonsoft.Json into the rules type.
                    using (StreamReader r = new StreamReader(gmDrawingRulesFile, System.Text.Encoding.UTF8))
                    {
                        string json = r.ReadToEnd();
                        gmDrawingRules = JsonConvert.DeserializeObject<GeoMapDrawingRules>(json);
                    }
                }

                // The document lock is held for the prompt, the whole conversion, the save and the
                // opening of the new document.
                using (DocumentLock dlck = doc.LockDocument())
                {
                    // Kval_nr is the attribute tag that, when present in a template block
                    // definition, receives the qualification number entered below.
                    string kvalNrKey = "Kval_nr";
                    string kvalNr = "";
                    // The user may type a number from 1 to 9999 or press Enter. AllowNone lets
                    // Enter return a status other than OK, which leaves kvalNr empty; a value of
                    // 57, for example, becomes "1GKV-57".
                    PromptIntegerOptions intOp = new PromptIntegerOptions("\nGeodezininko kvalifikacijos pažymėjimo Nr. 1GKV-(spausk ENTER tuščiai reikšmei): ");
                    intOp.UpperLimit = 9999;
                    intOp.LowerLimit = 1;
                    intOp.AllowNone = true;
                    PromptIntegerResult intRez = ed.GetInteger(intOp);
                    if (intRez.Status == PromptStatus.OK)
                        kvalNr = "1GKV-" + intRez.Value.ToString();


                    // A single annotations object is shared by reference across all entities; each
                    // TIOentity built in the loop receives it by ref.
                    IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();

                    // The source linetype scale is read before the working database is switched,
                    // and the template is given twice that value: a source LTSCALE of 0.5 becomes
                    // 1.0 in the result.
                    double bpLtScale = MSdb.Ltscale;
                    // The side database is created empty (false) and without a document (true), so
                    // it is filled only from the template file read next.
                    Database GKTRdb = new Database(false, true);
                    {
                        // The template file is also taken from the assembly folder; ReadDwgFile
                        // will throw if it is not there.
                        string dwt_file = MyCommands.MyAssemblyPath + "\\GKTR_2020.dwt";
                        GKTRdb.ReadDwgFile(dwt_file, FileShare.Read, true, null);
                        // CloseInput(true) loads the whole template into memory and releases the
                        // file, so the template itself is never written to; the result is only
                        // written through SaveAs under the chosen name.
                        GKTRdb.CloseInput(true);
                    }

                    // Layer and linetype names given to entities that are not yet in a database
                    // are resolved against the working database. Because of that, the template
                    // must be the working database while the new entities get their layer names.
                    // The finally block below restores the source drawing even if the conversion
                    // throws.
                    HostApplicationServices.WorkingDatabase = GKTRdb;

                    GKTRdb.Ltscale = bpLtScale * 2;

                    // totCounter counts every model-space entity. tioFoundBySE counts the entities
                    // that pass the code filter. The four remaining counters count the conversions
                    // that were actually made, split by kind, and their sum is reported as the
                    // number transferred.
                    int totCounter = 0;
                    int tioFoundBySE = 0;
                    int tioPointFoundByBlockName = 0;
                    int tioLineFoundByLayerName = 0;
                    int tioHatchFoundByLayerName = 0;
                    int tioTextFoundByClassName = 0;
                    // This is the catalog that the switch below searches by name and GeoMap object
                    // type (block, line, line-area, hatch, text) to decide whether an entity has a
                    // counterpart and which G-code it gets.
                    GeoMapGKTRobjects gmGKTRobjects = new GeoMapGKTRobjects();
                    // The dictionary maps handles of objects created in the template database, not
                    // of source objects, to the GM_data that describes them. Dictionary.Add throws
                    // on a duplicate key, so each new object must be added only once.
                    Dictionary<Handle, GM_data> GM_data_DictByHandle = new Dictionary<Handle, GM_data>();
                    try
                    {
                    // Two transactions are nested: the outer one reads the source drawing and the
                    // inner one writes to the template. The inner one commits first, just before
                    // the outer one.
                    using (Transaction msTrans = MSdb.TransactionManager.StartTransaction())
                    {
                        BlockTable msBlkTab = (BlockTable)msTrans.GetObject(MSdb.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord msModSpace = (BlockTableRecord)msTrans.GetObject(msBlkTab[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                        using (Transaction gtkrTrans = GKTRdb.TransactionManager.StartTransaction())
                        {
                            BlockTable gtkrBlkTab = (BlockTable)gtkrTrans.GetObject(GKTRdb.BlockTableId, OpenMode.ForRead);
                            // Template model space is opened for write because every converted
                            // entity is appended to it.
                            BlockTableRecord gtkrModSpace = (BlockTableRecord)gtkrTrans.GetObject(gtkrBlkTab[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                            //Textstyle 
                            ObjectId txtStyleId = GKTRdb.CreateTextStyle_TimesNewRoman(gtkrTrans);

                            // Iteration covers model space only; paper space layouts and block
                            // definitions are not visited.
                            foreach (ObjectId objectId in msModSpace)
                            {
                                // GetTIOrow links an entity to its row in the TIO table. Entities
                                // without a row are counted in totCounter but otherwise skipped.
                                SkaiTopasDataSet.TIO_Row tioRow = objectId.GetTIOrow(msTrans);

                                totCounter += 1;
                                if (tioRow != null)
                                {
                                    string tioCode = tioRow.Kodas;
                                    string dxfName = objectId.ObjectClass.DxfName;

                                    // Only numeric codes go on. The code is then parsed and must
                                    // be greater than 2000, so "2101" is converted while "1500" is
                                    // skipped entirely.
                                    if (tioCode.IsNumeric())
                                    {
                                        int tioCodeNum = tioCode.ToMyInteger(out bool tioCodeNumSuccess);
                                        if (tioCodeNum > 2000)
                                        {
                                            // TEXT entities pass only when their TIO row declares
                                            // a text geometric element. Every other DXF class
                                            // passes this test regardless of the row, even if the
                                            // switch below has no case for it.
                                            if (dxfName != "TEXT" || tioRow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Tekstas)
                                            {
                                                tioFoundBySE++;



                                                // One GM_data is created per source entity. Every
                                                // object made from that entity (leader, block, extra
                                                // texts) is later mapped to this same instance, so a
                                                // change to one mapping is seen by all of them.
                                                GM_data dataByLayer = new GM_data();

                                                // The ids of the objects created for this entity are
                                                // collected here and mapped to dataByLayer after the
                                                // switch. The slope rectangles are the one exception
                                                // and are mapped on their own with a separate
                                                // GM_data.
                                                ObjectIdCollection oIdNew = new ObjectIdCollection();


                                                // The code is parsed a second time so that the
                                                // success flag can guard the table lookup. The first
                                                // parse only fed the greater-than-2000 test.
                                                int tioCodeInt = tioCode.ToMyInteger(out bool IntSuccess);
                                                // INSERT is the DXF class name of a block reference.
                                                bool layerIsBlockRef = dxfName == "INSERT";
                                                //Overwrite data from TIO rows
                                                if (
                                                    IntSuccess
                                                    && MyCommands.TEDRdataSet.CodeODtableNameCollection.ContainsKey(tioCodeInt)
                                                    && !(MyCommands.DataSet.TIO.IdPointNamesList.Contains(tioCode) & layerIsBlockRef)
                                                    )
                                                {
                                                    // Codes in the card names list all use the fixed
                                                    // table "Tinkl_ireng". Any other code uses the table
                                                    // mapped to its integer value, which the ContainsKey
                                                    // test above guarantees exists.
                                                    if (MyCommands.DataSet.TIO.CardNamesList.Contains(tioCode))
                                                    {
                                                        dataByLayer.ODtableName = "Tinkl_ireng";
                                                    }
                                                    else
                                                    {
                                                        dataByLayer.ODtableName = MyCommands.TEDRdataSet.CodeODtableNameCollection[tioCodeInt];
                                                    }
                                                    // Attribute data is filled only when the condition
                                                    // holds: the code has a table and the entity is not
                                                    // an ID point code placed as a block reference. In
                                                    // all other cases dataByLayer keeps its defaults and
                                                    // only Gkodas is set by the switch.
                                                    TIOentity tioEntityData = new TIOentity(objectId, msTrans, ref idPointsAnnotations, tioRow, true);
                                                    dataByLayer.Data = tioEntityData.XDATAValueCollection;
                                                }




                                                // Each case creates zero or more entities in
                                                // template model space and adds their ids to oIdNew.
                                                // DXF classes with no case add nothing, although
                                                // they were already counted as found.
                                                switch (dxfName)
                                                {
                                                    case "INSERT":
                                                        //BlockReference object creation and setting of properties:
                                                        BlockReference msBlkRef, gtkrBlkRef;
                                                        // The block name used for the template lookup comes
                                                        // from the TIO code, not from the source block's
                                                        // definition name.
                                                        msBlkRef = (BlockReference)msTrans.GetObject(objectId, OpenMode.ForRead);
                                                        string msBlkName = tioCode;
                                                        // "0000_2" maps to the "0000" block, and the G-code
                                                        // is set here because the catalog lookup below may
                                                        // not find a "0000" block object.
                                                        if (msBlkName == "0000_2")
                                                        {
                                                            msBlkName = "0000";
                                                            dataByLayer.Gkodas = msBlkName;
                                                        }
                                                        // An "_XY" point gets no block copy of its own here.
                                                        // Instead it becomes a three-vertex leader polyline
                                                        // on layer 0001 plus loose texts for its visible
                                                        // attributes. It then also falls through to the
                                                        // template block check below.
                                                        if (msBlkName == "_XY")
                                                        {
                                                            tioPointFoundByBlockName++;
                                                            dataByLayer.Gkodas = "0001";
                                                            // BlockRefParameters reads the source reference's
                                                            // dynamic properties and attribute parameters, keyed
                                                            // by tag. Both are used below.
                                                            BlockRefParameters blkRefPars = new BlockRefParameters(msBlkRef, msTrans);

                                                            Point2d pSRP, pKP, pST;
                                                            // Default leader: from the insertion point, a
                                                            // segment with arguments 0.78 and 5, then from that
                                                            // point a segment with arguments 0 and 11. Dynamic
                                                            // properties replace these only when the visibility
                                                            // value is one of the two cases handled below.
                                                            pSRP = msBlkRef.Position.ToPoint2d();
                                                            pKP = pSRP.GetPolarPoint(0.78, 5);
                                                            pST = pKP.GetPolarPoint(0, 11);

                                                            var dynProps = blkRefPars.BlockRefDynPropColl;
                                                            double dynAtt1 = 0;
                                                            double dynAtt2 = 0;
                                                            double dynAtt3 = 0;
                                                            double dynAtt1X = 0;
                                                            double dynAtt2X = 0;
                                                            double dynAtt3X = 0;
                                                            double textRot = 0;
                                                            string textAlignPar = "";
                                                            // Each dynamic property named here is read into its
                                                            // variable; unknown names are ignored. The numeric
                                                            // ones are cast straight to double.
                                                            foreach (DynamicBlockReferenceProperty prop in dynProps)
                                                            {
                                                                switch (prop.PropertyName)
                                                                {
                                                                    case "Matomumas":
                                                                        textAlignPar = prop.Value.ToString();
                                                                        break;
                                                                    case "Pasukimas":
                                                                        textRot = (double)prop.Value;
                                                                        break;
                                                                    case "KIA":
                                                                        dynAtt1 = (double)prop.Value;
                                                                        break;
                                                                    case "KIK":
                                                                        dynAtt2 = (double)prop.Value;
                                                                        break;
                                                                    case "KPI":
                                                                        dynAtt3 = (double)prop.Value;
                                                                        break;
                                                                    case "DIA":
                                                                        dynAtt1X = (double)prop.Value;
                                                                        break;
                                                                    case "DIK":
                                                                        dynAtt2X = (double)prop.Value;
                                                                        break;
                                                                    case "DPI":
                                                                        dynAtt3X = (double)prop.Value;
                                                                        break;
                                                                }
                                                            }

                                                            // The visibility value chooses which set of three
                                                            // distances to use. In both cases the rotation is
                                                            // added to the first argument of the knee segment
                                                            // and passed alone as the first argument of the last
                                                            // segment. The right-hand case negates the last
                                                            // distance so that segment runs the opposite way.
                                                            // Any other value, including an empty one, keeps the
                                                            // defaults.
                                                            switch (textAlignPar)
                                                            {
                                                                case "Kairė":
                                                                    pKP = pSRP.GetPolarPoint(dynAtt2 + textRot, dynAtt1);
                                                                    pST = pKP.GetPolarPoint(textRot, dynAtt3);
                                                                    break;
                                                                case "Dešinė":
                                                                    pKP = pSRP.GetPolarPoint(dynAtt2X + textRot, dynAtt1X);
                                                                    pST = pKP.GetPolarPoint(textRot, -dynAtt3X);
                                                                    break;
                                                                default:
                                                                    break;
                                                            }

                                                            // The leader goes on the layer named by Gkodas,
                                                            // which is "0001" at this point, with colour and
                                                            // lineweight by layer and unit linetype scale.
                                                            Teigha.DatabaseServices.Polyline pl = new Teigha.DatabaseServices.Polyline();
                                                            pl.AddVertexAt(0, pSRP, 0, 0, 0);
                                                            pl.AddVertexAt(1, pKP, 0, 0, 0);
                                                            pl.AddVertexAt(2, pST, 0, 0, 0);
                                                            pl.Layer = dataByLayer.Gkodas;
                                                            pl.ColorIndex = (int)MyEnumerators.ColorIndex.ByLayer;
                                                            pl.LineWeight = LineWeight.ByLayer;
                                                            pl.LinetypeScale = 1.0;
                                                            gtkrModSpace.AppendEntity(pl);
                                                            gtkrTrans.AddNewlyCreatedDBObject(pl, true);
                                                            // The linetype is set only after the polyline is in
                                                            // the template database, so "ByLayer" is resolved in
                                                            // that database.
                                                            pl.Linetype = "ByLayer";
                                                            oIdNew.Add(pl.ObjectId);
                                                            // Every visible attribute of the "_XY" reference
                                                            // becomes a standalone DBText on layer 0001 in the
                                                            // template text style. Invisible attributes are
                                                            // dropped.
                                                            foreach (string pName in blkRefPars.AttribRefParams.Keys)
                                                            {
                                                                AttribRefParameters arPar = blkRefPars.AttribRefParams[pName];
                                                                if (!arPar.Invisible)
                                                                {
                                                                    DBText txt = arPar.NewDBText();
                                                                    txt.TextStyleId = txtStyleId;
                                                                    txt.Layer = "0001";
                                                                    txt.LinetypeScale = 1.0;
                                                                    txt.LineWeight = LineWeight.ByLayer;
                                                                    txt.ColorIndex = (int)MyEnumerators.ColorIndex.ByLayer;
                                                                    gtkrModSpace.AppendEntity(txt);
                                                                    gtkrTrans.AddNewlyCreatedDBObject(txt, true);
                                                                    txt.Linetype = "ByLayer";
                                                                    oIdNew.Add(txt.ObjectId);
                                                                }
                                                            }
                                                        }

                                                        // A full block copy is made only when the template
                                                        // defines a block with this name and the catalog
                                                        // also has a block object for it. Otherwise the
                                                        // reference produces nothing beyond any "_XY" leader
                                                        // made above.
                                                        if (gtkrBlkTab.Has(msBlkName))
                                                        {
                                                            GeoMapGKTRobject gmObj = gmGKTRobjects.Find(msBlkName, GeoMapGKTRobjectType.Blokas);
                                                            if (gmObj != null)
                                                            {
                                                                // The G-code and the target layer come from the
                                                                // catalog entry, not from the source layer.
                                                                dataByLayer.Gkodas = gmObj.GCode;
                                                                tioPointFoundByBlockName++;

                                                                BlockRefParameters blkRefPars = new BlockRefParameters(msBlkRef, msTrans);

                                                                //using block initialized at template db:
                                                                ObjectId gtkrBlkTabRecId = gtkrBlkTab[msBlkName];
                                                                BlockTableRecord gtkrBlkDefTabRec =
                                                                    (BlockTableRecord)gtkrTrans.GetObject(gtkrBlkTabRecId, OpenMode.ForRead);

                                                                // The tags of the template definition decide below
                                                                // which source attributes map onto real attribute
                                                                // references and whether the Kval_nr tag can be
                                                                // filled.
                                                                var gtkr_blkDefTabRecTags = gtkrBlkDefTabRec.GetAttributeTags(gtkrTrans);

                                                                // Position, rotation, scale factors and lineweight
                                                                // are taken from the source reference; colour is by
                                                                // layer and the layer comes from the catalog.
                                                                gtkrBlkRef =
                                                                    new BlockReference(msBlkRef.Position, gtkrBlkTabRecId);
                                                                gtkrBlkRef.Rotation = msBlkRef.Rotation;
                                                                gtkrBlkRef.ScaleFactors = msBlkRef.ScaleFactors;
                                                                gtkrBlkRef.Layer = gmObj.Layer;
                                                                gtkrBlkRef.ColorIndex = (int)MyEnumerators.ColorIndex.ByLayer;
                                                                gtkrBlkRef.LineWeight = msBlkRef.LineWeight;
                                                                gtkrModSpace.AppendEntity(gtkrBlkRef);
                                                                gtkrTrans.AddNewlyCreatedDBObject(gtkrBlkRef, true);
                                                                gtkrBlkRef.Linetype = "ByLayer";

                                                                // This call comes after the reference is in the
                                                                // database and before any tag lookup, because
                                                                // GetAttributeReference below can only find
                                                                // attribute references that have already been
                                                                // appended from the definition.
                                                                gtkrBlkRef.NewBlockRefAppendAttribFromBlockDef(gtkrTrans, gtkrBlkDefTabRec);

                                                                oIdNew.Add(gtkrBlkRef.ObjectId);

                                                                bool SlopeIsOn = false;
                                                                bool LineLenIsMarked = false;
                                                                // Slope and length handling applies only to block
                                                                // names in the slope ID point list; for all other
                                                                // blocks both flags stay false.
                                                                bool SlopeIsOnAndLineLenIsMarked = MyCommands.DataSet.TIO.SlopeIdPointNamesList.Contains(msBlkName);
                                                                if (SlopeIsOnAndLineLenIsMarked)
                                                                {
                                                                    var gtkr_blkDefTabRecObjID_names =
                                                                        gtkr_blkDefTabRecTags.Contains("Nuolydis");
                                                                    // The flags are read from the source dynamic block,
                                                                    // and only if the template definition has a
                                                                    // "Nuolydis" tag. The loop stops at the first
                                                                    // "Matomumas" property: a value starting "+ nuo"
                                                                    // sets both flags, a value starting "+ L=" sets only
                                                                    // the length flag, and any other value sets neither.
                                                                    // "Origin" is skipped.
                                                                    if (gtkr_blkDefTabRecObjID_names && blkRefPars.IsDynamicBlock)
                                                                    {
                                                                        var gtkrBlkDynProps = blkRefPars.BlockRefDynPropColl;
                                                                        foreach (DynamicBlockReferenceProperty prop in gtkrBlkDynProps)
                                                                        {
                                                                            if (prop.PropertyName == "Origin")
                                                                            { continue; }
                                                                            if (prop.PropertyName == "Matomumas")
                                                                            {
                                                                                if (prop.Value.ToString().StartsWith("+ nuo"))
                                                                                {
                                                                                    SlopeIsOn = true;
                                                                                    LineLenIsMarked = true;
                                                                                    break;
                                                                                }
                                                                                if (prop.Value.ToString().StartsWith("+ L="))
                                                                                {
                                                                                    LineLenIsMarked = true;
                                                                                    break;
                                                                                }
                                                                                else { break; }
                                                                            }
                                                                        }
                                                                    }

                                                                    // When the slope is shown, every LWPOLYLINE inside
                                                                    // the source block definition is copied into
                                                                    // template model space. Each copy keeps its
                                                                    // vertices, bulges and widths and is moved by the
                                                                    // block transform so it lands where the reference
                                                                    // shows it.
                                                                    if (SlopeIsOn)
                                                                    {
                                                                        //Rectangle to block BlockTableRecord in msModSpace
                                                                        BlockTableRecord msBlkTblRecord = (BlockTableRecord)msTrans.GetObject(msBlkRef.BlockTableRecord, OpenMode.ForRead);
                                                                        foreach (ObjectId entId in msBlkTblRecord)
                                                                        {
                                                                            if (entId.ObjectClass.DxfName == "LWPOLYLINE")
                                                                            {
                                                                                Teigha.DatabaseServices.Polyline msRectangle = (Teigha.DatabaseServices.Polyline)msTrans.GetObject(entId, OpenMode.ForRead);
                                                                                Teigha.DatabaseServices.Polyline newRectangle = new Teigha.DatabaseServices.Polyline();
                                                                                for (int j = 0; j < msRectangle.NumberOfVertices; j++)
                                                                                {
                                                                                    newRectangle.AddVertexAt(j, msRectangle.GetPoint2dAt(j), msRectangle.GetBulgeAt(j), msRectangle.GetStartWidthAt(j), msRectangle.GetEndWidthAt(j));
                                                                                }
                                                                                newRectangle.Layer = "0001";
                                                                                // The rectangle gets a fixed RGB colour instead of
                                                                                // ByLayer, on layer 0001 with elevation 0 and the
                                                                                // source reference's lineweight.
                                                                                newRectangle.Color = Teigha.Colors.Color.FromRgb(107, 63, 26);
                                                                                newRectangle.LinetypeScale = 1;
                                                                                newRectangle.Elevation = 0;
                                                                                newRectangle.LineWeight = msBlkRef.LineWeight;
                                                                                newRectangle.TransformBy(blkRefPars.BlockTransform);
                                                                                gtkrModSpace.AppendEntity(newRectangle);
                                                                                gtkrTrans.AddNewlyCreatedDBObject(newRectangle, true);
                                                                                newRectangle.Linetype = "ByLayer";

                                                                                // Rectangles are mapped here directly with their own
                                                                                // GM_data("0001") rather than through oIdNew, so
                                                                                // they do not share the block's dataByLayer.
                                                                                GM_data_DictByHandle.Add(newRectangle.ObjectId.Handle, new GM_data("0001"));
                                                                            }
                                                                        }
                                                                    }
                                                                }



                                                                //Intellectual attribute handling:
                                                                foreach (string pName in blkRefPars.AttribRefParams.Keys)
                                                                {
                                                                    // Source attributes whose tag exists in the template
                                                                    // definition are copied onto the matching attribute
                                                                    // reference. The others become loose text, but only
                                                                    // for blocks in the configured list, and only if
                                                                    // they are visible.
                                                                    if (gtkr_blkDefTabRecTags.Contains(pName))
                                                                    {
                                                                        AttributeReference gtkrBlkRefAttrRef = 
                                                                            gtkrBlkRef.GetAttributeReference(gtkrTrans, pName, OpenMode.ForWrite);
                                                                        AttribRefParameters arPar = blkRefPars.AttribRefParams[pName];
                                                                        arPar.SetAttributeReferenceParameters(gtkrBlkRefAttrRef);
                                                                        gtkrBlkRefAttrRef.TextStyleId = txtStyleId;
                                                                        // The template "Nuolydis" attribute is hidden when
                                                                        // the slope flag is off. When the flag is on, the
                                                                        // visibility copied from the source parameters is
                                                                        // kept.
                                                                        if (pName == "Nuolydis")
                                                                        {
                                                                            if (!SlopeIsOn)
                                                                            {
                                                                                gtkrBlkRefAttrRef.Invisible = !SlopeIsOn;
                                                                            }
                                                                        }
                                                                        // "Ilgis" follows the same rule using the length
                                                                        // flag, so a "+ L=" visibility shows the length but
                                                                        // hides the slope.
                                                                        if (pName == "Ilgis")
                                                                        {
                                                                            if (!LineLenIsMarked)
                                                                            {
                                                                                gtkrBlkRefAttrRef.Invisible = !LineLenIsMarked;
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (MyConstants.GeoMapBlocksToAddAttributesAsText.Contains(msBlkName))
                                                                        {
                                                                            AttribRefParameters arPar = blkRefPars.AttribRefParams[pName];
                                                                            if (!arPar.Invisible)
                                                                            {
                                                                                // The loose text goes on the catalog layer of the
                                                                                // block, not on layer 0001 as in the "_XY" case.
                                                                                DBText txt = arPar.NewDBText();
                                                                                txt.TextStyleId = txtStyleId;
                                                                                txt.Layer = gmObj.Layer;
                                                                                txt.LinetypeScale = 1.0;
                                                                                txt.LineWeight = LineWeight.ByLayer;
                                                                                txt.ColorIndex = (int)MyEnumerators.ColorIndex.ByLayer;
                                                                                gtkrModSpace.AppendEntity(txt);
                                                                                gtkrTrans.AddNewlyCreatedDBObject(txt, true);
                                                                                txt.Linetype = "ByLayer";
                                                                                oIdNew.Add(txt.ObjectId);
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                // The qualification number is written to any
                                                                // template block with a Kval_nr tag, overwriting
                                                                // whatever the attribute loop copied. If the user
                                                                // pressed Enter, it is set to an empty string.
                                                                if (gtkr_blkDefTabRecTags.Contains(kvalNrKey))
                                                                {
                                                                    AttributeReference gtkrBlkRefAttrRef = gtkrBlkRef.GetAttributeReference(gtkrTrans, kvalNrKey, OpenMode.ForWrite);
                                                                    gtkrBlkRefAttrRef.TextString = kvalNr;


                                                                }
                                                            }
                                                        }
                                                        break;
                                                    case "LWPOLYLINE":
                                                    case "MLINE":
                                                        // Both polylines and multilines end up as a new
                                                        // lightweight polyline. A multiline is first turned
                                                        // into a polyline by ToPolyline, and only its
                                                        // vertices and flags are used.
                                                        Teigha.DatabaseServices.Polyline msLine, gtkrLine;
                                                        if (dxfName == "MLINE")
                                                        {
                                                            Mline myMline = (Mline)msTrans.GetObject(objectId, OpenMode.ForRead);
                                                            msLine = myMline.ToPolyline();
                                                        }
                                                        else
                                                        {
                                                            msLine = (Teigha.DatabaseServices.Polyline)msTrans.GetObject(objectId, OpenMode.ForRead);
                                                        }
                                                        string msLineName;
                                                        string gtkrLineName = tioCode;
                                                        // The code decides both the target layer and the
                                                        // linetype. The "0000_n" codes all go to layer
                                                        // "0000", each with its own linetype. "0001", "0002"
                                                        // and "_XY" go to layer "0001" with Continuous. Any
                                                        // other code, such as "2101", uses its own code as
                                                        // both layer and linetype name.
                                                        switch (gtkrLineName)
                                                        {
                                                            case "0000_1":
                                                                gtkrLineName = "0000";
                                                                msLineName = "VALST_SIEN";
                                                                break;
                                                            case "0000_3":
                                                                gtkrLineName = "0000";
                                                                msLineName = "APSKR_RIBA";
                                                                break;
                                                            case "0000_4":
                                                                gtkrLineName = "0000";
                                                                msLineName = "RAJO_RIBA";
                                                                break;
                                                            case "0000_5":
                                                                gtkrLineName = "0000";
                                                                msLineName = "MIES_RIBA";
                                                                break;
                                                            case "0000_6":
                                                                gtkrLineName = "0000";
                                                                msLineName = "SEN_RIB";
                                                                break;
                                                            case "0000_7":
                                                                gtkrLineName = "0000";
                                                                msLineName = "VALST_SAUG";
                                                                break;
                                                            case "0000_8":
                                                                gtkrLineName = "0000";
                                                                msLineName = "Continuous";
                                                                break;
                                                            case "0001":
                                                            case "0002":
                                                            case "_XY":
                                                                gtkrLineName = "0001";
                                                                msLineName = "Continuous";
                                                                break;
                                                            default:
                                                                msLineName = gtkrLineName;
                                                                break;
                                                        }

                                                        GeoMapGKTRobject gmLinObj;
                                                        // Code "2810" is looked up as a line-area object;
                                                        // every other code as a plain line. With no catalog
                                                        // match, nothing is created.
                                                        if (gtkrLineName == "2810")
                                                        {
                                                            gmLinObj = gmGKTRobjects.Find(gtkrLineName, GeoMapGKTRobjectType.Linija_plotas);
                                                        }
                                                        else
                                                        {
                                                            gmLinObj = gmGKTRobjects.Find(gtkrLineName, GeoMapGKTRobjectType.Linija);
                                                        }

                                                        if (gmLinObj != null)
                                                        {
                                                            dataByLayer.Gkodas = gmLinObj.GCode;
                                                            tioLineFoundByLayerName++;
                                                            gtkrLine = new Teigha.DatabaseServices.Polyline();
                                                            // Vertices are copied one by one with bulges and
                                                            // start and end widths, so arcs and widths survive;
                                                            // closure, linetype generation, elevation and
                                                            // lineweight are copied after.
                                                            for (int j = 0; j < msLine.NumberOfVertices; j++)
                                                            {
                                                                gtkrLine.AddVertexAt(j, msLine.GetPoint2dAt(j), msLine.GetBulgeAt(j), msLine.GetStartWidthAt(j), msLine.GetEndWidthAt(j));
                                                            }
                                                            gtkrLine.Closed = msLine.Closed;
                                                            gtkrLine.Layer = gtkrLineName;
                                                            gtkrLine.ColorIndex = (int)MyEnumerators.ColorIndex.ByLayer;
                                                            gtkrLine.LinetypeScale = msLine.LinetypeScale;
                                                            // Codes starting with "3" and ending with "54" get
                                                            // half the source linetype scale. For "3054", a
                                                            // source scale of 2.0 becomes 1.0; all other codes
                                                            // keep the source scale.
                                                            if (msLineName.StartsWith("3") && msLineName.EndsWith("54"))
                                                            {
                                                                gtkrLine.LinetypeScale = msLine.LinetypeScale * 0.5;
                                                            }
                                                            gtkrLine.Plinegen = msLine.Plinegen;
                                                            gtkrLine.Elevation = msLine.Elevation;
                                                            gtkrLine.LineWeight = msLine.LineWeight;
                                                            gtkrModSpace.AppendEntity(gtkrLine);
                                                            gtkrTrans.AddNewlyCreatedDBObject(gtkrLine, true);
                                                            // The linetype is assigned by name after the line is
                                                            // in the template database, so that name must exist
                                                            // in the template's linetype table.
                                                            gtkrLine.Linetype = msLineName;

                                                            oIdNew.Add(gtkrLine.ObjectId);
                                                        }
                                                        break;
                                                    case "HATCH":
                                                        Hatch msHatch = (Hatch)msTrans.GetObject(objectId, OpenMode.ForRead);
                                                        // The hatch is found in the catalog by its code as a
                                                        // hatch object; its PropertyName gives the pattern
                                                        // name. The new hatch is placed on a layer named
                                                        // after the raw code.
                                                        GeoMapGKTRobject gmHatchObj = gmGKTRobjects.Find(tioCode, GeoMapGKTRobjectType.Strichas);

                                                        if (gmHatchObj != null)
                                                        {
                                                            dataByLayer.Gkodas = gmHatchObj.GCode;
                                                            string gmHatchPattName = gmHatchObj.PropertyName;
                                                            tioHatchFoundByLayerName++;
                                                            Hatch gtkrHatch = new Hatch();
                                                            // The hatch is appended before its pattern, loops
                                                            // and transparency are set, so all of them are
                                                            // applied to an object already in the template
                                                            // database.
                                                            gtkrModSpace.AppendEntity(gtkrHatch);
                                                            gtkrTrans.AddNewlyCreatedDBObject(gtkrHatch, true);
                                                            gtkrHatch.Layer = tioCode;
                                                            gtkrHatch.Linetype = "Continuous";
                                                            gtkrHatch.ColorIndex = (int)MyEnumerators.ColorIndex.ByLayer;

                                                            switch (gmHatchPattName)
                                                            {
                                                                // SOLID uses the predefined pattern and a
                                                                // transparency of 255 / 5, which is integer 51. The
                                                                // listed custom patterns double the source pattern
                                                                // scale and spacing, keep the angle, and use 51 as
                                                                // well, except codes "2408" and "2412", which use
                                                                // the layer's transparency. Any other pattern is
                                                                // scaled the same way with the layer's transparency.
                                                                case "SOLID":
                                                                    gtkrHatch.SetHatchPattern(HatchPatternType.PreDefined, gmHatchPattName);
                                                                    gtkrHatch.Transparency = new Teigha.Colors.Transparency(255 / 5);
                                                                    break;
                                                                case "BRICK":
                                                                case "ZVYRUOTAS_PAVIRSIUS":
                                                                case "DIRVONAS":
                                                                case "CROSS":
                                                                case "AR-BRSTD":
                                                                case "KP_KITA":
                                                                case "LINE":
                                                                    gtkrHatch.SetHatchPattern(HatchPatternType.CustomDefined, gmHatchPattName);
                                                                    gtkrHatch.PatternScale = msHatch.PatternScale * 2;
                                                                    gtkrHatch.PatternSpace = msHatch.PatternSpace * 2;
                                                                    gtkrHatch.PatternAngle = msHatch.PatternAngle;
                                                                    if (tioCode == "2408" || tioCode == "2412")
                                                                    {
                                                                        gtkrHatch.Transparency = new Teigha.Colors.Transparency(Teigha.Colors.TransparencyMethod.ByLayer);
                                                                    }
                                                                    else
                                                                    {
                                                                        gtkrHatch.Transparency = new Teigha.Colors.Transparency(255 / 5);
                                                                    }
                                                                    break;
                                                                default:
                                                                    gtkrHatch.SetHatchPattern(HatchPatternType.CustomDefined, gmHatchPattName);
                                                                    gtkrHatch.PatternScale = msHatch.PatternScale * 2;
                                                                    gtkrHatch.PatternSpace = msHatch.PatternSpace * 2;
                                                                    gtkrHatch.PatternAngle = msHatch.PatternAngle;
                                                                    gtkrHatch.Transparency = new Teigha.Colors.Transparency(Teigha.Colors.TransparencyMethod.ByLayer);
                                                                    break;
                                                            }


                                                            gtkrHatch.LineWeight = LineWeight.ByLayer;
                                                            gtkrHatch.LinetypeScale = 1;
                                                            gtkrHatch.Elevation = 0;

                                                            // The origin is copied so that the pattern lines up
                                                            // with the source hatch.
                                                            gtkrHatch.Origin = msHatch.Origin;

                                                            // Boundary loops are copied by index from the source
                                                            // hatch. Association is switched off because the
                                                            // source boundary objects do not exist in the
                                                            // template database, and EvaluateHatch then builds
                                                            // the fill from the copied loops.
                                                            for (int j = 0; j < msHatch.NumberOfLoops; j++)
                                                            {
                                                                HatchLoop hlp = msHatch.GetLoopAt(j);
                                                                gtkrHatch.InsertLoopAt(j, hlp);
                                                            }

                                                            gtkrHatch.Associative = false;
                                                            gtkrHatch.EvaluateHatch(true);

                                                            oIdNew.Add(gtkrHatch.ObjectId);
                                                        }
                                                        break;
                                                    case "TEXT":
                                                        //Text object creation and setting of properties:
                                                        DBText msText = (DBText)msTrans.GetObject(objectId, OpenMode.ForRead);

                                                        string gtkrTextName;

                                                        string msTextName = tioCode;
                                                        // The "0000_n" codes put text on layer "0000" and
                                                        // "_XY" on "0001". Any other code is looked up as a
                                                        // text object: a match keeps the code as layer and
                                                        // takes the G-code from the catalog, while no match
                                                        // sends the text to layer "2801".
                                                        switch (msTextName)
                                                        {
                                                            case "0000_1":
                                                                gtkrTextName = "0000";
                                                                dataByLayer.Gkodas = gtkrTextName;
                                                                break;
                                                            case "0000_3":
                                                                gtkrTextName = "0000";
                                                                dataByLayer.Gkodas = gtkrTextName;
                                                                break;
                                                            case "0000_4":
                                                                gtkrTextName = "0000";
                                                                dataByLayer.Gkodas = gtkrTextName;
                                                                break;
                                                            case "0000_5":
                                                                gtkrTextName = "0000";
                                                                dataByLayer.Gkodas = gtkrTextName;
                                                                break;
                                                            case "0000_6":
                                                                gtkrTextName = "0000";
                                                                dataByLayer.Gkodas = gtkrTextName;
                                                                break;
                                                            case "0000_7":
                                                                gtkrTextName = "0000";
                                                                dataByLayer.Gkodas = gtkrTextName;
                                                                break;
                                                            case "0000_8":
                                                                gtkrTextName = "0000";
                                                                dataByLayer.Gkodas = gtkrTextName;
                                                                break;
                                                            case "_XY":
                                                                gtkrTextName = "0001";
                                                                dataByLayer.Gkodas = gtkrTextName;
                                                                break;
                                                            default:
                                                                GeoMapGKTRobject gmTxtObj = gmGKTRobjects.Find(msTextName, GeoMapGKTRobjectType.Tekstas);
                                                                if (gmTxtObj == null)
                                                                {
                                                                    gtkrTextName = "2801"; // KITA_TEKSTAS
                                                                    dataByLayer.Gkodas = gtkrTextName;
                                                                }
                                                                else
                                                                {
                                                                    gtkrTextName = msTextName;
                                                                    dataByLayer.Gkodas = gmTxtObj.GCode;
                                                                }
                                                                break;
                                                        }

                                                        // Unlike the other cases, every text that reaches
                                                        // this case is converted and counted, since a
                                                        // missing catalog entry falls back to layer "2801"
                                                        // instead of skipping it.
                                                        tioTextFoundByClassName++;

                                                        DBText gtkrText = new DBText();
                                                        // Justification is set before any point.
                                                        // Left-baseline text is placed by Position, and
                                                        // every other justification by AlignmentPoint, from
                                                        // which the position is derived.
                                                        gtkrText.Justify = msText.Justify;
                                                        if (gtkrText.Justify == AttachmentPoint.BaseLeft)
                                                        {
                                                            gtkrText.Position = msText.Position;
                                                        }
                                                        else
                                                        {
                                                            gtkrText.AlignmentPoint = msText.AlignmentPoint;
                                                        }
                                                        // Content, height, width factor, obliquing,
                                                        // rotation, visibility and lineweight come from the
                                                        // source, while the text style is replaced by the
                                                        // template style created above.
                                                        gtkrText.TextString = msText.TextString;
                                                        gtkrText.TextStyleId = txtStyleId;
                                                        gtkrText.Height = msText.Height;
                                                        gtkrText.Visible = msText.Visible;
                                                        gtkrText.WidthFactor = msText.WidthFactor;
                                                        gtkrText.Layer = gtkrTextName;
                                                        gtkrText.LinetypeScale = msText.LinetypeScale;
                                                        gtkrText.LineWeight = msText.LineWeight;
                                                        gtkrText.ColorIndex = (int)MyEnumerators.ColorIndex.ByLayer;
                                                        gtkrText.Oblique = msText.Oblique;
                                                        gtkrText.Rotation = msText.Rotation;
                                                        gtkrModSpace.AppendEntity(gtkrText);
                                                        gtkrTrans.AddNewlyCreatedDBObject(gtkrText, true);
                                                        gtkrText.Linetype = "ByLayer";
                                                        oIdNew.Add(gtkrText.ObjectId);
                                                        break;
                                                }



                                                // Every object created for this source entity is
                                                // mapped to the same dataByLayer. Entities that
                                                // produced nothing add no entries.
                                                foreach (ObjectId item in oIdNew)
                                                {
                                                    GM_data_DictByHandle.Add(item.Handle, dataByLayer);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The template transaction commits first, while the source transaction
                            // is still open.
                            gtkrTrans.Commit();
                        }
                        msTrans.Commit();
                    }
                    }
                    finally
                    {
                    // The working database is restored whether the loop finishes or throws, so the
                    // source drawing never stays replaced by the template. If the loop throws, the
                    // exception passes out after this and nothing is saved.
                    HostApplicationServices.WorkingDatabase = MSdb;
                    }

                    // The template database is saved under the chosen name in the current DWG
                    // version and then disposed. The file is then opened again as a normal
                    // document.
                    GKTRdb.SaveAs(saveFileDialog1.FileName, DwgVersion.Current);
                    GKTRdb.Dispose();

                    ///Open new document and make it active
                    Document myNewDoc = dm.Open(saveFileDialog1.FileName, false);
                    // The flag selects the suffix added to the last line of the summary message.
                    bool tioDataIsMerged = false;

                    ///Redefine Document Manager
                    dm.MdiActiveDocument = myNewDoc;

                    // The summary gives the total model-space entity count, the number that passed
                    // the code filter, and the number transferred, which is the sum of the four
                    // kind counters, followed by each counter on its own line.
                    string message =
                        "Iš viso modelio erdvėje rasta objektų: " + totCounter + Environment.NewLine
                        + " Rasta GKTR 3.01:2023 atitinkančių objektų: " + tioFoundBySE + Environment.NewLine
                        + " Perkelta objektų: " + (tioTextFoundByClassName + tioLineFoundByLayerName + tioPointFoundByBlockName + tioHatchFoundByLayerName) + Environment.NewLine
                        + "  iš jų taškinių - " + tioPointFoundByBlockName + Environment.NewLine
                        + "  linijinių - " + tioLineFoundByLayerName + Environment.NewLine
                        + "  plotinių - " + tioHatchFoundByLayerName + Environment.NewLine
                        + "  tekstinių - " + tioTextFoundByClassName + Environment.NewLine
                    + " Su atributinių duomenų lentelėmis – ";
                    // A true flag appends "TAIP" on the same line; false appends "NE" on a new
                    // line.
                    if (tioDataIsMerged == true)
                    {
                        message = message + "TAIP";
                    }
                    else
                    {
                        message = message + Environment.NewLine + "NE";
                    }

                    System.Windows.Forms.MessageBox.Show(message);
                    // Zoom extents is queued on the new document. The leading "." and "_" request
                    // the built-in command under its English name, and "e" chooses extents, so the
                    // view fits everything that was converted.
                    myNewDoc.SendStringToExecute("._zoom\ne\n", true, false, false);
                }
            }
        }
    }
}
