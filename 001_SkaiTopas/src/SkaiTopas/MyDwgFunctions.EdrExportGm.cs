/*
 * Copies coded objects from the active drawing's model space into a new drawing built from a
 * bundled .dwt template, then saves it, opens it and shows a summary. The user first picks the
 * output path and may enter a qualification number. Two nested transactions follow: one reads the
 * source database and one writes the template copy, while the working database points at that
 * copy. Each source object with a TIO row and a numeric code above 2000 is recreated according to
 * its DXF type, with layer, linetype, pattern or block chosen through GeoMapGKTRobjects lookups,
 * and each created entity's handle is mapped to a GM_data record.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Microsoft.Win32;
using Autodesk.AutoCAD.Colors;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using System.Windows.Interop;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Runs the whole export in one call. Nothing is written unless the save dialog returns
        /// true. The source drawing is only read, and all new objects go into a separate database
        /// that is saved to the chosen path and then opened as the active document.
        /// </summary>
        public void CreateEDRbyGMtemplate()
        {
            // The document manager is kept so that the saved file can be opened and made active at
            // the end, after the output database has been disposed.
            var acDocManager = Application.DocumentManager;
            var acDoc = Application.DocumentManager.MdiActiveDocument;
            var acEd = acDoc.Editor;
            var acDb = acDoc.Database;
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Path.GetDirectoryName(acDoc.Name);
            DateTime thisDay = DateTime.Now;
            // The default name joins the date and time parts through ToString with no zero
            // padding, so each part takes one or more digits: month 3 and day 15 give "315", and
            // hour 9, minute 5 and second 7 give "957".
            sfd.FileName = "EDR_gm" + thisDay.Year.ToString() + thisDay.Month.ToString() + thisDay.Day.ToString() + "-" + thisDay.Hour.ToString() + thisDay.Minute.ToString() + thisDay.Second.ToString();
            sfd.Filter = "Brėžinys|*.dwg";
            sfd.Title = "EDR pagal „GeoMap“ šabloną";
            // ShowDialog here returns a nullable bool, and only a true result continues.
            // sfd.FileName is reused later as both the save target and the file to open.
            if ((bool)sfd.ShowDialog())
            {
                // Starts from a default rules object and replaces it with the JSON file beside the
                // assembly when that file exists. A missing file leaves the defaults in place and
                // is not treated as an error.
                GeoMapDrawingRules rules = new GeoMapDrawingRules();
                string rulesFile = MyCommands.MyAssemblyPath + "\\GMdrawingRules.json";
                if (File.Exists(rulesFile))
                {
                    // The file is read fully into memory as UTF-8 before deserialising, and the
                    // using block closes the reader even if deserialisation throws.
                    using (StreamReader r = new StreamReader(rulesFile, Encoding.UTF8))
                    {
                        string json = r.ReadToEnd();
                        rules = JsonConvert.DeserializeObject<GeoMapDrawingRules>(json);
                    }
                }
                // The active document stays locked for the rest of the export, including the save,
                // open and message steps, because its database is read through a transaction
                // below.
                using (DocumentLock acLckDoc = acDoc.LockDocument())
                {
                    // Kval_nr is the attribute tag that receives the qualification text built
                    // below, whenever a copied block definition has that tag.
                    string tagName = "Kval_nr";
                    string tagValue = "";
                    // Accepts whole numbers from 1 to 9999 only. AllowNone lets a bare ENTER
                    // return PromptStatus.None, which leaves tagValue empty so the attribute is
                    // written blank.
                    PromptIntegerOptions promptIntegerOptions = new PromptIntegerOptions("\nGeodezininko kvalifikacijos pažymėjimo Nr. 1GKV-(spausk ENTER tuščiai reikšmei): ")
                    {
                        UpperLimit = 9999,
                        LowerLimit = 1,
                        AllowNone = true
                    };
                    PromptIntegerResult promptInteger = acEd.GetInteger(promptIntegerOptions);
                    // Any status other than OK, including ENTER or cancel, keeps the empty string
                    // and does not stop the export. For input 42 the tag becomes "1GKV-42".
                    if (promptInteger.Status == PromptStatus.OK)
                    {
                        tagValue = "1GKV-" + promptInteger.Value.ToString();
                    }
                    // This single annotations object is passed by reference to each TIOentity
                    // constructed in the loop, so one instance serves the whole export.
                    IdPointsAnnotations annotations = new IdPointsAnnotations();
                    // The source linetype scale is read before the working database is switched,
                    // so the output can be given twice that value. A source LTSCALE of 1.5 yields
                    // 3.0, in line with the doubled hatch scales further down.
                    double originalLtscale = acDb.Ltscale;
                    // The output database is created empty and without a document, then filled
                    // from the template. CloseInput(true) loads the whole template into memory and
                    // releases the file, so the file is not held open during the copy.
                    Database database = new Database(false, true);
                    string templateFile = MyCommands.MyAssemblyPath + "\\GKTR_2020.dwt";
                    // The template is opened with FileShare.Read so other readers can still open
                    // it; no password is supplied.
                    database.ReadDwgFile(templateFile, FileShare.Read, true, null);
                    database.CloseInput(true);
                    // From here until the finally block the template copy is the working database.
                    // Property values given by name to entities not yet appended, such as Layer on
                    // the new polylines and texts, therefore resolve against the output drawing's
                    // tables.
                    HostApplicationServices.WorkingDatabase = database;
                    database.Ltscale = originalLtscale * 2;
                    // linesWithCode counts objects that pass the code checks. The four type
                    // counters count only objects actually recreated, so their sum can be lower
                    // than linesWithCode.
                    int linesWithCode = 0;
                    int entitiesCount = 0;
                    int entitiesPointCount = 0;
                    int entitiesLineCount = 0;
                    int entitiesHatchCount = 0;
                    int entitiesTextCount = 0;
                    // groups supplies the Find lookups by name and object type used in every case
                    // below. The code checks each result for null before use and treats null as
                    // "no rule for this code".
                    GeoMapGKTRobjects groups = new GeoMapGKTRobjects();
                    // Maps the handle of each entity created in the output to its GM_data. Because
                    // Dictionary.Add is used, a handle may be recorded only once.
                    Dictionary<Handle, GM_data> handles = new Dictionary<Handle, GM_data>();
                    // The try wraps both transactions so the working database is restored even
                    // when copying fails. An exception then leaves both transactions uncommitted
                    // and skips the save below.
                    try
                    {
                    using (Transaction acTrans1 = acDb.TransactionManager.StartTransaction())
                    {
                        // The source model space is only read. Iterating it yields every entity
                        // id, so entitiesCount covers all model-space objects whether or not they
                        // carry data.
                        BlockTable acBlkTbl1 = (BlockTable)acTrans1.GetObject(acDb.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord acBlkTblRec1 = (BlockTableRecord)acTrans1.GetObject(acBlkTbl1[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                        // The output transaction is nested inside the source one and committed
                        // first. Objects from each database are opened only through that
                        // database's own transaction.
                        using (Transaction acTrans2 = database.TransactionManager.StartTransaction())
                        {
                            // Model space of the output is opened for write because every new
                            // entity is appended to it.
                            BlockTable acBlkTbl2 = (BlockTable)acTrans2.GetObject(database.BlockTableId, OpenMode.ForRead, false);
                            BlockTableRecord acBlkTblRec2 = (BlockTableRecord)acTrans2.GetObject(acBlkTbl2[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                            // One Times New Roman text style id is obtained once and applied to
                            // every copied text and attribute, replacing the source styles.
                            ObjectId TextStyleTimesNewRomaine = database.CreateTextStyle_TimesNewRoman(acTrans2);
                            foreach (ObjectId acObjId in acBlkTblRec1)
                            {
                                // GetTIOrow links the entity to its data-set row. Objects without
                                // a row are counted in entitiesCount but otherwise skipped.
                                SkaiTopasDataSet.TIO_Row dataRow = acObjId.GetTIOrow(acTrans1);
                                entitiesCount++;
                                if (dataRow == null)
                                {
                                    continue;
                                }
                                // Kodas is the object's code string, and it drives every later
                                // choice: layer, linetype, block name and lookup key.
                                string id = dataRow.Kodas;
                                string objectType = acObjId.ObjectClass.DxfName;
                                // Non-numeric codes are dropped before the integer conversion
                                // below.
                                if (!id.IsNumeric())
                                {
                                    continue;
                                }
                                // Only codes whose integer value is greater than 2000 are
                                // exported; a code of exactly 2000 fails this test.
                                if (id.ToMyInteger(out bool isNumeric) > 2000)
                                {
                                    // A TEXT entity is kept only when its row marks it as a text
                                    // element, so text that belongs to another element type does
                                    // not become a separate text object.
                                    if (objectType == "TEXT" & dataRow.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.Tekstas)
                                    {
                                        continue;
                                    }
                                    // Counted here, before the type checks, so objects later
                                    // skipped for a missing rule or an unsupported type are still
                                    // included.
                                    linesWithCode++;
                                    // One GM_data is used for all entities created from this
                                    // source object, so they all receive the same code and
                                    // attribute data.
                                    GM_data data = new GM_data();
                                    // Collects the ids of the entities created for the current
                                    // source object; after the switch, each one gets a handle
                                    // entry pointing at data.
                                    ObjectIdCollection acObjIdColl = new ObjectIdCollection();
                                    int codeOD = id.ToMyInteger(out bool ok);
                                    bool isINSERTobjectType = objectType == "INSERT";
                                    // Attribute data is attached only when the code maps to an OD
                                    // table name and the object is not a block reference whose
                                    // code is in the identification point names list. For such
                                    // point blocks, ODtableName and Data keep their initial
                                    // values.
                                    if (ok && MyCommands.TEDRdataSet.CodeODtableNameCollection.ContainsKey(codeOD) && !(MyCommands.DataSet.TIO.IdPointNamesList.Contains(id) & isINSERTobjectType))
                                    {
                                        // Codes listed as card names use the fixed table name
                                        // Tinkl_ireng instead of the table looked up by code.
                                        if (MyCommands.DataSet.TIO.CardNamesList.Contains(id))
                                        {
                                            data.ODtableName = "Tinkl_ireng";
                                        }
                                        else
                                        {
                                            data.ODtableName = MyCommands.TEDRdataSet.CodeODtableNameCollection[codeOD];
                                        }
                                        // TIOentity reads the source object together with its row.
                                        // Only its XDATAValueCollection is kept, as the exported
                                        // attribute values.
                                        TIOentity entity = new TIOentity(acObjId, acTrans1, ref annotations, dataRow, true);
                                        data.Data = entity.XDATAValueCollection;
                                    }
                                    switch (objectType)
                                    {
                                        case "INSERT":
                                            // The source reference is opened read-only. A new
                                            // reference to the template's block definition is
                                            // built later, rather than the source reference being
                                            // cloned.
                                            BlockReference blockReference = (BlockReference)acTrans1.GetObject(acObjId, OpenMode.ForRead);
                                            // extra code for id = "0000_2" to "0000"
                                            string blockName = id;
                                            // Code 0000_2 is exported with the template block 0000
                                            // and gets GCode 0000 here, although the rule lookup
                                            // further down may overwrite Gkodas.
                                            if (blockName == "0000_2")
                                            {
                                                blockName = "0000";
                                                data.Gkodas = blockName;
                                            }
                                            // _XY references are turned into simple entities: a
                                            // three-vertex leader polyline plus one text for each
                                            // visible attribute, all on layer 0001. Execution then
                                            // carries on to the template block check below instead
                                            // of leaving the case.
                                            if (blockName == "_XY")
                                            {
                                                entitiesPointCount++;
                                                data.Gkodas = "0001";
                                                // prepare new block reference attribute data 
                                                BlockRefParameters blkInsXY = new BlockRefParameters(blockReference, acTrans1);
                                                Point2d ptOrg = blockReference.Position.ToPoint2d();
                                                // These two points are defaults. They remain in use
                                                // unless the Matomumas property matches one of the
                                                // two states handled in the position switch.
                                                Point2d ptK = ptOrg.GetPolarPoint(0.78, 5);
                                                Point2d pt1 = ptK.GetPolarPoint(0, 11);
                                                DynamicBlockReferencePropertyCollection pc = blkInsXY.BlockRefDynPropColl;
                                                double distA = 0;
                                                double distB = 0;
                                                double distR = 0;
                                                double distG = 0;
                                                double distE = 0;
                                                double distC = 0;
                                                double distD = 0;
                                                string position = "";
                                                // Reads the dynamic properties by name into the
                                                // local values; each numeric one is cast directly to
                                                // double. Properties not named here are ignored,
                                                // missing ones keep 0, and a missing Matomumas
                                                // leaves position empty.
                                                foreach (DynamicBlockReferenceProperty prop in pc)
                                                {
                                                    switch (prop.PropertyName)
                                                    {
                                                        case "Matomumas":
                                                            position = prop.Value.ToString();
                                                            break;
                                                        case "Pasukimas":
                                                            distD = (double)prop.Value;
                                                            break;
                                                        case "KIA":
                                                            distA = (double)prop.Value;
                                                            break;
                                                        case "KIK":
                                                            distB = (double)prop.Value;
                                                            break;
                                                        case "KPI":
                                                            distC = (double)prop.Value;
                                                            break;
                                                        case "DIA":
                                                            distR = (double)prop.Value;
                                                            break;
                                                        case "DIK":
                                                            distG = (double)prop.Value;
                                                            break;
                                                        case "DPI":
                                                            distE = (double)prop.Value;
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                                // For the two matched visibility states the leader
                                                // is rebuilt from the dynamic properties. In each,
                                                // the first GetPolarPoint argument adds the
                                                // Pasukimas value to another property, and for
                                                // Dešinė the last segment uses the negated DPI
                                                // value. Any other state keeps the defaults.
                                                switch (position)
                                                {
                                                    case "Kairė":
                                                        ptK = ptOrg.GetPolarPoint(distB + distD, distA);
                                                        pt1 = ptK.GetPolarPoint(distD, distC);
                                                        break;
                                                    case "Dešinė":
                                                        ptK = ptOrg.GetPolarPoint(distG + distD, distR);
                                                        pt1 = ptK.GetPolarPoint(distD, -distE);
                                                        break;
                                                    default:
                                                        break;
                                                }
                                                // The leader is a plain polyline from the insertion
                                                // point through the knee to the end point, on the
                                                // layer held in data.Gkodas (0001 at this point).
                                                // Its linetype is assigned only after it has been
                                                // added to the output transaction.
                                                Polyline acPoly = new Polyline();
                                                acPoly.AddVertexAt(0, ptOrg, 0, 0, 0);
                                                acPoly.AddVertexAt(1, ptK, 0, 0, 0);
                                                acPoly.AddVertexAt(2, pt1, 0, 0, 0);
                                                acPoly.Layer = data.Gkodas;
                                                acPoly.ColorIndex = 256;
                                                acPoly.LineWeight = LineWeight.ByLayer;
                                                acPoly.LinetypeScale = 1.0;
                                                acBlkTblRec2.AppendEntity(acPoly);
                                                acTrans2.AddNewlyCreatedDBObject(acPoly, true);
                                                acPoly.Linetype = "ByLayer";
                                                acObjIdColl.Add(acPoly.ObjectId);
                                                // Each visible attribute of the source reference
                                                // becomes a standalone DBText built from its
                                                // recorded parameters; invisible attributes produce
                                                // nothing.
                                                foreach (string attribTag in blkInsXY.AttribRefParams.Keys)
                                                {
                                                    AttribRefParameters attribRefParams = blkInsXY.AttribRefParams[attribTag];
                                                    if (!attribRefParams.Invisible)
                                                    {
                                                        DBText dbText = attribRefParams.NewDBText();
                                                        dbText.TextStyleId = TextStyleTimesNewRomaine;
                                                        dbText.Layer = "0001";
                                                        dbText.LinetypeScale = 1.0;
                                                        dbText.LineWeight = LineWeight.ByLayer;
                                                        dbText.ColorIndex = 256;
                                                        acBlkTblRec2.AppendEntity(dbText);
                                                        acTrans2.AddNewlyCreatedDBObject(dbText, true);
                                                        dbText.Linetype = "ByLayer";
                                                        acObjIdColl.Add(dbText.ObjectId);
                                                    }
                                                }
                                            }
                                            // A block code with no definition in the template
                                            // breaks out of the switch rather than continuing the
                                            // loop. Entities already created for _XY therefore
                                            // still get handle entries below; in every other case
                                            // acObjIdColl is empty and nothing is recorded.
                                            if (!acBlkTbl2.Has(blockName))
                                            {
                                                break;
                                            }

                                            // The block must also be known to the rules as a
                                            // block. Its GCode and layer then override whatever
                                            // Gkodas was set above.
                                            GeoMapGKTRobject blockType = groups.Find(blockName, GeoMapGKTRobjectType.Blokas);
                                            if (blockType == null)
                                            {
                                                break;
                                            }

                                            data.Gkodas = blockType.GCode;
                                            entitiesPointCount++;
                                            // prepare new block reference attribute data from TIO
                                            BlockRefParameters blkIns = new BlockRefParameters(blockReference, acTrans1);
                                            // copy new block from source to new destination - 
                                            ObjectId idBlkRefDef = acBlkTbl2[blockName];
                                            // The template definition is opened read-only; the new
                                            // reference and its attributes are the only objects
                                            // written for it.
                                            BlockTableRecord newBlkRefDef = (BlockTableRecord)acTrans2.GetObject(idBlkRefDef, OpenMode.ForRead, false);
                                            // find here default attribube values and reposition imported from TIO
                                            HashSet<string> defAttTags = MyExtensions.GetAttributeTags(newBlkRefDef, acTrans2);
                                            // The new reference reuses the source position,
                                            // rotation, scale factors and line weight, but takes
                                            // its layer from the rule and its color ByLayer (256).
                                            BlockReference blkRef = new BlockReference(blockReference.Position, idBlkRefDef);
                                            blkRef.Rotation = blockReference.Rotation;
                                            blkRef.ScaleFactors = blockReference.ScaleFactors;
                                            blkRef.Layer = blockType.Layer;
                                            blkRef.ColorIndex = 256;
                                            blkRef.LineWeight = blockReference.LineWeight;
                                            acBlkTblRec2.AppendEntity(blkRef);
                                            acTrans2.AddNewlyCreatedDBObject(blkRef, true);
                                            blkRef.Linetype = "ByLayer";
                                            // Attribute references from the template definition
                                            // are created here. This must come before any
                                            // GetAttributeReference call below, because those
                                            // calls look the references up on blkRef.
                                            blkRef.NewBlockRefAppendAttribFromBlockDef(acTrans2, newBlkRefDef);
                                            // add so called ObjectIDs with data
                                            acObjIdColl.Add(blkRef.ObjectId);
                                            // Both flags start false and stay false for blocks
                                            // outside the slope list, so the Nuolydis and Ilgis
                                            // attributes below are hidden for those blocks as
                                            // well.
                                            bool showSlope = false;
                                            bool slopeLength = false;
                                            bool isSlopeBlock = MyCommands.DataSet.TIO.SlopeIdPointNamesList.Contains(blockName);
                                            if (isSlopeBlock)
                                            {
                                                bool hasSlope = defAttTags.Contains("Nuolydis");
                                                // Slope handling needs both a Nuolydis tag in the
                                                // template definition and a dynamic source block;
                                                // without either, both flags remain false.
                                                if (hasSlope && blkIns.IsDynamicBlock)
                                                {
                                                    DynamicBlockReferencePropertyCollection pc = blkIns.BlockRefDynPropColl;
                                                    // Only the first Matomumas property is examined. A
                                                    // value starting with "+ nuo" turns on both flags,
                                                    // one starting with "+ L=" turns on slopeLength
                                                    // only, and anything else leaves both off; for
                                                    // example "+ L=12" shows the length but hides the
                                                    // slope.
                                                    foreach (DynamicBlockReferenceProperty prop in pc)
                                                    {
                                                        if (prop.PropertyName == "Origin")
                                                        {
                                                            continue;
                                                        }
                                                        if (prop.PropertyName == "Matomumas")
                                                        {
                                                            if (prop.Value.ToString().StartsWith("+ nuo"))
                                                            {
                                                                showSlope = true;
                                                                slopeLength = true;
                                                                break;
                                                            }
                                                            if (!prop.Value.ToString().StartsWith("+ L="))
                                                            {
                                                                break;
                                                            }
                                                            slopeLength = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                // The slope drawing is taken from the lightweight
                                                // polylines inside the source block definition;
                                                // other kinds of entity in that definition are
                                                // ignored.
                                                if (showSlope)
                                                {
                                                    // new BTR must have slope polyline
                                                    BlockTableRecord blockTableRec = (BlockTableRecord)acTrans1.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead);
                                                    foreach (ObjectId acObjId2 in blockTableRec)
                                                    {
                                                        string objClassName = acObjId2.ObjectClass.DxfName;
                                                        if (objClassName == "LWPOLYLINE")
                                                        {
                                                            Polyline oldPline = (Polyline)acTrans1.GetObject(acObjId2, OpenMode.ForRead);
                                                            Polyline acPline = new Polyline();
                                                            for (int i = 0; i < oldPline.NumberOfVertices; i++)
                                                            {
                                                                // Vertices are copied with their bulges and widths
                                                                // in definition coordinates. TransformBy with the
                                                                // source reference's block transform then moves them
                                                                // into model-space position.
                                                                acPline.AddVertexAt(i, oldPline.GetPoint2dAt(i), oldPline.GetBulgeAt(i), oldPline.GetStartWidthAt(i), oldPline.GetEndWidthAt(i));
                                                            }
                                                            acPline.Layer = "0001";
                                                            // A fixed RGB color is used instead of ByLayer, and
                                                            // the elevation is set to zero before the transform
                                                            // is applied.
                                                            acPline.Color = Color.FromRgb(107, 63, 26);
                                                            acPline.LinetypeScale = 1.0;
                                                            acPline.Elevation = 0.0;
                                                            acPline.LineWeight = blockReference.LineWeight;
                                                            acPline.TransformBy(blkIns.BlockTransform);
                                                            acBlkTblRec2.AppendEntity(acPline);
                                                            acTrans2.AddNewlyCreatedDBObject(acPline, true);
                                                            // These slope polylines never enter acObjIdColl.
                                                            // Each one receives its own GM_data with code 0001,
                                                            // so it carries none of the source object's
                                                            // attribute data.
                                                            acPline.Linetype = "ByLayer";
                                                            // add handles
                                                            handles.Add(acPline.ObjectId.Handle, new GM_data("0001"));
                                                        }
                                                    }
                                                }
                                            }
                                            // Tags present in the template definition become
                                            // restyled template attributes. Tags missing from it
                                            // become texts only for blocks listed in
                                            // GeoMapBlocksToAddAttributesAsText, and are dropped
                                            // for all other blocks.
                                            foreach (string attribTag in blkIns.AttribRefParams.Keys)
                                            {
                                                if (defAttTags.Contains(attribTag))
                                                {
                                                    // find default attribute reference 
                                                    AttributeReference attribRef = blkRef.GetAttributeReference(acTrans2, attribTag, OpenMode.ForWrite);
                                                    // get new parameters from TIO
                                                    AttribRefParameters attribRefParams = blkIns.AttribRefParams[attribTag];
                                                    // The source attribute's recorded parameters are
                                                    // applied to the template attribute first and the
                                                    // style is replaced afterwards, so the source text
                                                    // style never carries over.
                                                    attribRefParams.SetAttributeReferenceParameters(attribRef);
                                                    attribRef.TextStyleId = TextStyleTimesNewRomaine;
                                                    // extra code
                                                    if (attribTag == "Nuolydis" &!showSlope)
                                                    {
                                                        // Both checks can only set Invisible to true:
                                                        // Nuolydis is hidden whenever showSlope is off, and
                                                        // Ilgis whenever slopeLength is off. Otherwise the
                                                        // visibility copied from the source remains.
                                                        attribRef.Invisible = !showSlope;
                                                    }
                                                    if (attribTag == "Ilgis" & !slopeLength)
                                                    {
                                                        attribRef.Invisible = !slopeLength;
                                                    }
                                                }
                                                else if(MyConstants.GeoMapBlocksToAddAttributesAsText.Contains(blockName))
                                                {
                                                    // Add manually
                                                    AttribRefParameters attribRefParams = blkIns.AttribRefParams[attribTag];
                                                    // Texts made here go on the block's rule layer,
                                                    // unlike the _XY texts, which always use layer 0001.
                                                    if (!attribRefParams.Invisible)
                                                    {
                                                        DBText dbText = attribRefParams.NewDBText();
                                                        dbText.TextStyleId = TextStyleTimesNewRomaine;
                                                        dbText.Layer = blockType.Layer;
                                                        dbText.LinetypeScale = 1.0;
                                                        dbText.LineWeight = LineWeight.ByLayer;
                                                        dbText.ColorIndex = 256;
                                                        acBlkTblRec2.AppendEntity(dbText);
                                                        acTrans2.AddNewlyCreatedDBObject(dbText, true);
                                                        dbText.Linetype = "ByLayer";
                                                        acObjIdColl.Add(dbText.ObjectId);
                                                    }
                                                }
                                            }
                                            // extra code for edr tagvalues
                                            if (!defAttTags.Contains(tagName))
                                            {
                                                // Without a Kval_nr tag in the definition the case
                                                // ends here. With one, the tag receives the prompt
                                                // result, which may be an empty string.
                                                break;
                                            }
                                            AttributeReference attributeReference = blkRef.GetAttributeReference(acTrans2, tagName, OpenMode.ForWrite);
                                            attributeReference.TextString = tagValue;
                                            break;
                                        case "LWPOLYLINE":
                                        case "MLINE":
                                            // Multilines are converted to a polyline first so that
                                            // both kinds follow the same copy path; lightweight
                                            // polylines are opened directly.
                                            Polyline acPline2;
                                            if (objectType == "MLINE")
                                            {
                                                Mline mline = (Mline)acTrans1.GetObject(acObjId, OpenMode.ForRead);
                                                acPline2 = mline.ToPolyline();
                                            }
                                            else
                                            {
                                                acPline2 = (Polyline)acTrans1.GetObject(acObjId, OpenMode.ForRead);
                                            }

                                            // Layer and linetype both start as the code. The
                                            // switch maps the 0000_ variants to layer 0000 with a
                                            // named linetype, and point-related codes to layer
                                            // 0001 with Continuous. For example, 0000_4 gives
                                            // layer 0000 with linetype RAJO_RIBA, while 3105 keeps
                                            // 3105 for both.
                                            string layer = id;
                                            string linetype = id;
                                            switch (layer)
                                            {
                                                case "0000_1":
                                                    layer = "0000";
                                                    linetype = "VALST_SIEN";
                                                    break;
                                                case "0000_3":
                                                    layer = "0000";
                                                    linetype = "APSKR_RIBA";
                                                    break;
                                                case "0000_4":
                                                    layer = "0000";
                                                    linetype = "RAJO_RIBA";
                                                    break;
                                                case "0000_5":
                                                    layer = "0000";
                                                    linetype = "MIES_RIBA";
                                                    break;
                                                case "0000_6":
                                                    layer = "0000";
                                                    linetype = "SEN_RIB";
                                                    break;
                                                case "0000_7":
                                                    layer = "0000";
                                                    linetype = "VALST_SAUG";
                                                    break;
                                                case "0000_8":
                                                    layer = "0000";
                                                    linetype = "Continuous";
                                                    break;
                                                case "0001":
                                                case "0002":
                                                case "_XY":
                                                    layer = "0001";
                                                    linetype = "Continuous";
                                                    break;
                                                default:
                                                    break;
                                            }
                                            GeoMapGKTRobject linetype2;
                                            // Code 2810 is looked up under the Linija_plotas type
                                            // and every other layer under Linija. A missing rule
                                            // skips the object before anything is created, so no
                                            // count or handle is recorded.
                                            if (layer == "2810")
                                            {
                                                linetype2 = groups.Find(layer, GeoMapGKTRobjectType.Linija_plotas);
                                            }
                                            else
                                            {
                                                linetype2 = groups.Find(layer, GeoMapGKTRobjectType.Linija);
                                            }
                                            if (linetype2 == null)
                                            {
                                                // line from rules file does not exist
                                                continue;
                                            }
                                            else
                                            {
                                                data.Gkodas = linetype2.GCode;
                                            }

                                            entitiesLineCount++;
                                            // A fresh polyline receives the source vertices with
                                            // bulges and widths, plus closure, linetype
                                            // generation, elevation and line weight. Only layer,
                                            // color and linetype differ from the source.
                                            Polyline polyline = new Polyline();
                                            for (int ii = 0; ii < acPline2.NumberOfVertices; ii++)
                                            {
                                                polyline.AddVertexAt(ii, acPline2.GetPoint2dAt(ii), acPline2.GetBulgeAt(ii), acPline2.GetStartWidthAt(ii), acPline2.GetEndWidthAt(ii));
                                            }
                                            polyline.Closed = acPline2.Closed;
                                            polyline.Layer = layer;
                                            polyline.ColorIndex = 256;
                                            polyline.LinetypeScale = acPline2.LinetypeScale;
                                            // if hatch line was found
                                            if (linetype.StartsWith("3") && linetype.EndsWith("54"))
                                            {
                                                polyline.LinetypeScale = acPline2.LinetypeScale * 0.5;
                                            }
                                            polyline.Plinegen = acPline2.Plinegen;
                                            polyline.Elevation = acPline2.Elevation;
                                            polyline.LineWeight = acPline2.LineWeight;
                                            acBlkTblRec2.AppendEntity(polyline);
                                            acTrans2.AddNewlyCreatedDBObject(polyline, true);
                                            // The linetype is assigned by name after the polyline
                                            // is in the output database, so the template must
                                            // define a linetype with this name; for unmapped
                                            // codes, that name is the code itself.
                                            polyline.Linetype = linetype;
                                            acObjIdColl.Add(polyline.ObjectId);
                                            break;
                                        case "HATCH":
                                            Hatch hatch = (Hatch)acTrans1.GetObject(acObjId, OpenMode.ForRead);
                                            // Hatches use the code itself as both lookup key and
                                            // layer, with no remapping. The rule's PropertyName
                                            // supplies the pattern name.
                                            GeoMapGKTRobject hatchProperties = groups.Find(id, GeoMapGKTRobjectType.Strichas);
                                            if (hatchProperties == null)
                                            {
                                                // hatch properties does not exists in json
                                                continue;
                                            }

                                            data.Gkodas = hatchProperties.GCode;
                                            string patternName = hatchProperties.PropertyName;
                                            entitiesHatchCount++;
                                            // The hatch is added to model space and to the
                                            // transaction before its pattern, loops and evaluation
                                            // are set, and the calls below keep that order.
                                            Hatch acHatch = new Hatch();
                                            // Add the new object to the block table record and the transaction
                                            acBlkTblRec2.AppendEntity(acHatch);
                                            acTrans2.AddNewlyCreatedDBObject(acHatch, true);
                                            // Set the properties of the hatch object
                                            acHatch.Layer = id;
                                            acHatch.Linetype = "Continuous";
                                            acHatch.ColorIndex = 256;
                                            // SOLID keeps the default scale. Every other pattern
                                            // takes twice the source scale and spacing, plus the
                                            // source double flag and angle, so a source scale of
                                            // 0.5 becomes 1.0. The named custom patterns use
                                            // transparency 51 except for codes 2408 and 2412,
                                            // which stay ByLayer as in the default case.
                                            switch (patternName)
                                            {
                                                case "SOLID":
                                                    acHatch.SetHatchPattern(HatchPatternType.PreDefined, patternName);
                                                    // Transparency(51) is an alpha value out of 255, so
                                                    // these fills are drawn at about 20 percent opacity.
                                                    acHatch.Transparency = new Transparency(51);
                                                    break;
                                                case "0.2x2":
                                                    acHatch.SetHatchPattern(HatchPatternType.PreDefined, patternName);
                                                    acHatch.PatternScale = 2 * hatch.PatternScale;
                                                    acHatch.PatternSpace = 2 * hatch.PatternSpace;
                                                    acHatch.PatternDouble = hatch.PatternDouble;
                                                    acHatch.PatternAngle = hatch.PatternAngle;
                                                    acHatch.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                                    break;
                                                case "BRICK":
                                                case "ZVYRUOTAS_PAVIRSIUS":
                                                case "DIRVONAS":
                                                case "CROSS":
                                                case "AR-BRSTD":
                                                case "KP_KITA":
                                                case "LINE":
                                                    acHatch.SetHatchPattern(HatchPatternType.CustomDefined, patternName);
                                                    acHatch.PatternScale = 2 * hatch.PatternScale;
                                                    acHatch.PatternSpace = 2 * hatch.PatternSpace;
                                                    acHatch.PatternDouble = hatch.PatternDouble;
                                                    acHatch.PatternAngle = hatch.PatternAngle;
                                                    if (id == "2408" || id == "2412")
                                                    {
                                                        acHatch.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                                    } else
                                                    {
                                                        acHatch.Transparency = new Transparency(51);
                                                    }
                                                    break;
                                                default:
                                                    acHatch.SetHatchPattern(HatchPatternType.CustomDefined, patternName);
                                                    acHatch.PatternScale = 2 * hatch.PatternScale;
                                                    acHatch.PatternSpace = 2 * hatch.PatternSpace;
                                                    acHatch.PatternDouble = hatch.PatternDouble;
                                                    acHatch.PatternAngle = hatch.PatternAngle;
                                                    acHatch.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                                    break;
                                            }
                                            acHatch.LineWeight = LineWeight.ByLayer;
                                            acHatch.LinetypeScale = 1.0f;
                                            acHatch.Elevation = 0d;
                                            // The origin and every boundary loop are copied in
                                            // their original order. Associative is then turned off
                                            // because the copied loops are not tied to boundary
                                            // objects, and EvaluateHatch builds the fill.
                                            acHatch.Origin = hatch.Origin;
                                            for (int ii = 0; ii < hatch.NumberOfLoops; ii++)
                                            {
                                                HatchLoop loop = hatch.GetLoopAt(ii);
                                                acHatch.InsertLoopAt(ii, loop);
                                            }
                                            acHatch.Associative = false;
                                            acHatch.EvaluateHatch(true);
                                            // Add to collection of ObjectId
                                            acObjIdColl.Add(acHatch.ObjectId);
                                            break;
                                        case "TEXT":
                                            DBText text = (DBText)acTrans1.GetObject(acObjId, OpenMode.ForRead);
                                            // Text codes 0000_1 and 0000_3 to 0000_8 go to layer
                                            // 0000, and _XY goes to 0001. Other codes use the
                                            // Tekstas rule's GCode but keep the code as the layer,
                                            // and codes with no rule fall back to 2801 for both
                                            // layer and code.
                                            string property = id;
                                            switch (property)
                                            {
                                                case "0000_1":
                                                case "0000_3":
                                                case "0000_4":
                                                case "0000_5":
                                                case "0000_6":
                                                case "0000_7":
                                                case "0000_8":
                                                    property = "0000";
                                                    data.Gkodas = property;
                                                    break;
                                                case "_XY":
                                                    property = "0001";
                                                    data.Gkodas = property;
                                                    break;
                                                default:
                                                    GeoMapGKTRobject type = groups.Find(property, GeoMapGKTRobjectType.Tekstas);
                                                    if (type == null)
                                                    {
                                                        property = "2801";
                                                        data.Gkodas = property;
                                                    } else
                                                    {
                                                        data.Gkodas = type.GCode;
                                                    }
                                                    break;
                                            }
                                            entitiesTextCount++;
                                            // copy elements one by one
                                            DBText acText = new DBText
                                            {
                                                Justify = text.Justify
                                            };
                                            // Left-baseline text is anchored by Position; every
                                            // other justification is anchored by AlignmentPoint,
                                            // which is the point that places such text.
                                            if (acText.Justify == AttachmentPoint.BaseLeft)
                                            {
                                                acText.Position = text.Position;
                                            }
                                            else
                                            {
                                                acText.AlignmentPoint = text.AlignmentPoint;
                                            }
                                            // Content, height, visibility, width factor, obliquing
                                            // and rotation come from the source; style, layer and
                                            // color are replaced.
                                            acText.TextString = text.TextString;
                                            acText.TextStyleId = TextStyleTimesNewRomaine;
                                            acText.Height = text.Height;
                                            acText.Visible = text.Visible;
                                            acText.WidthFactor = text.WidthFactor;
                                            acText.Layer = property;
                                            acText.LinetypeScale = text.LinetypeScale;
                                            acText.LineWeight = text.LineWeight;
                                            acText.ColorIndex = 256;
                                            acText.Oblique = text.Oblique;
                                            acText.Rotation = text.Rotation;
                                            acBlkTblRec2.AppendEntity(acText);
                                            acTrans2.AddNewlyCreatedDBObject(acText, true);
                                            acText.Linetype = "ByLayer";
                                            // Add to collection of ObjectId
                                            acObjIdColl.Add(acText.ObjectId);
                                            break;
                                        default:
                                            // Any other entity type is skipped with no type count
                                            // and no handle entry.
                                            continue;
                                    }
                                    // extra code
                                    foreach (ObjectId acObjId2 in acObjIdColl)
                                    {
                                        // Each entity created for this source object is recorded
                                        // with this object's data.
                                        handles.Add(acObjId2.Handle, data);
                                    }
                                }
                            }

                            // The inner output transaction is committed before the outer source
                            // transaction, as the nesting requires.
                            acTrans2.Commit();
                        }
                        acTrans1.Commit();
                    }
                    }
                    finally
                    {
                    // The working database is set back to the active drawing before the output
                    // database is saved and disposed, so the working database never points at a
                    // disposed database.
                    HostApplicationServices.WorkingDatabase = acDb;
                    }
                    // save output database to file 
                    database.SaveAs(sfd.FileName, DwgVersion.AC1027);
                    database.Dispose();
                    // open file in Autocad
                    Document gmDoc = acDocManager.Open(sfd.FileName, false);
                    bool attributes = false;
                    acDocManager.MdiActiveDocument = gmDoc;
                    // The transferred total is the sum of the four type counters. The final line
                    // about attribute tables depends on attributes, which stays false here, so the
                    // message ends with a new line and NE.
                    string resultMessage = "Iš viso modelio erdvėje rasta objektų: " + entitiesCount.ToString() + Environment.NewLine +
                        " Rasta GKTR 3.01:2023 atitinkančių objektų: " + linesWithCode.ToString() + Environment.NewLine +
                        " Perkelta objektų: " + (entitiesTextCount + entitiesLineCount + entitiesPointCount + entitiesHatchCount).ToString() + Environment.NewLine +
                        "  iš jų taškinių - " + entitiesPointCount.ToString() + Environment.NewLine +
                        "  linijinių - " + entitiesLineCount.ToString() + Environment.NewLine +
                        "  plotinių - " + entitiesHatchCount.ToString() + Environment.NewLine +
                        "  tekstinių - " + entitiesTextCount.ToString() + Environment.NewLine +
                        " Su atributinių duomenų lentelėmis – ";
                    if (attributes)
                    {
                        resultMessage += "TAIP";
                    }
                    else
                    {
                        resultMessage += Environment.NewLine + "NE";
                    }
                    System.Windows.Forms.MessageBox.Show(resultMessage);
                    // The zoom-extents command string is queued to the new document and runs after
                    // this method returns, without echoing to the command line.
                    gmDoc.SendStringToExecute("._zoom" + "\n" + "e" + "\n", true, false, false);
                }
            }
        }
    }
}
