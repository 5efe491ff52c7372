/*
 * Copies the active drawing's model-space objects that have a TIO row into a new drawing built
 * from a DWT template, then opens that drawing and reports what was moved. The user picks the
 * output file, optionally enters a qualification number, and chooses whether the "0001" and "_XY"
 * codes are exported too. The copy keeps a given object if its code is numeric above 2000, or if
 * it is one of those two codes and the user said yes. The source is read in one transaction and
 * the template is written in a nested one. While copying, the template is the working database,
 * and it is set back to the drawing before the result is saved.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void CreateEDRbySTtemplate()
        {
            // The collection is kept so the saved result can be opened and made the active
            // document at the end.
            DocumentCollection docManager = Application.DocumentManager;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // This is the WPF-style dialog from Microsoft.Win32, so ShowDialog returns a nullable
            // bool. A cancel or close gives false or null, and the command then ends before the
            // document is locked or anything is read.
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.InitialDirectory = Path.GetDirectoryName(doc.Name);
            DateTime now = DateTime.Now;
            // The default name is built from unpadded date and time parts. For example, 9:05:07
            // gives "-957", so two different moments can produce the same name.
            saveDialog.FileName = "EDR_st" + now.Year.ToString() + now.Month.ToString() + now.Day.ToString() + "-" + now.Hour.ToString() + now.Minute.ToString() + now.Second.ToString();
            saveDialog.Filter = "Brėžinys|*.dwg";
            saveDialog.Title = "EDR pagal „SkaiTopas“ šabloną";

            bool? dialogResult = saveDialog.ShowDialog();
            if (dialogResult != true)
                return;

            // Every prompt and every database change below runs under the document lock, and the
            // lock is held until the report and zoom are queued.
            using (doc.LockDocument())
            {
                // The tag name is used in two places: to find an existing attribute in a template
                // block, and to name the attribute that is added when a block has no such tag.
                string qualificationTag = "Kval_nr";
                string qualification = "";
                PromptIntegerOptions intOptions = new PromptIntegerOptions("\nGeodezininko kvalifikacijos pažymėjimo Nr. 1GKV-(spausk ENTER tuščiai reikšmei): ");
                intOptions.UpperLimit = 9999;
                intOptions.LowerLimit = 1;
                // With AllowNone, pressing Enter ends the prompt without a value. Only an OK
                // status fills qualification, so Enter or cancel leaves it empty, and
                // qualification tags are then skipped entirely. An input of 57 gives "1GKV-57".
                intOptions.AllowNone = true;
                PromptIntegerResult intResult = ed.GetInteger(intOptions);
                if (intResult.Status == PromptStatus.OK)
                {
                    qualification = "1GKV-" + intResult.Value.ToString();
                }

                bool exportSpecial = false;
                PromptKeywordOptions keywordOptions = new PromptKeywordOptions("");
                keywordOptions.Message = "Ar eksportuoti EO „0001“ → „0001“ ir „_XY“ → „2801“? ";
                keywordOptions.Keywords.Add("Taip");
                keywordOptions.Keywords.Add("Ne");
                keywordOptions.Keywords.Default = "Ne";
                // Only the exact keyword "Taip" turns on the special export. Any other outcome,
                // including cancel or the default, leaves exportSpecial false, so "0001" and "_XY"
                // objects are filtered out below.
                PromptResult keywordResult = ed.GetKeywords(keywordOptions);
                if (keywordResult.Status == PromptStatus.OK && keywordResult.StringResult == "Taip")
                {
                    exportSpecial = true;
                }

                // annotations is never read again in this method.
                IdPointsAnnotations annotations = new IdPointsAnnotations();
                // The source drawing's global linetype scale is copied to the template, so the
                // copied linetypes display at the same scale.
                double ltScale = db.Ltscale;

                // The template is read into a side database that has no document. It is saved
                // later under the chosen name and then reopened as a normal document.
                Database templateDb = new Database(false, true);
                string templatePath = MyCommands.MyAssemblyPath + "\\SkaiTopas2_GKTR_3.01.2023_export_TIIIS.dwt";
                templateDb.ReadDwgFile(templatePath, FileShare.Read, true, null);
                templateDb.CloseInput(true);
                // The template becomes the working database so new entities pick up its layers,
                // linetypes and styles. It is set back to db before SaveAs, also when an exception
                // is thrown in between.
                HostApplicationServices.WorkingDatabase = templateDb;
                templateDb.Ltscale = ltScale;

                // matchedCount counts objects that pass the code filter. The four per-kind
                // counters count objects actually created, so matchedCount can be larger when a
                // block is missing from the template or the entity type is unsupported.
                int matchedCount = 0;
                int totalCount = 0;
                int pointCount = 0;
                int lineCount = 0;
                int areaCount = 0;
                int textCount = 0;

                try
                {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    // The template transaction is nested inside the source transaction and commits
                    // first. The source transaction only reads, and its commit simply ends it.
                    using (Transaction templateTr = templateDb.TransactionManager.StartTransaction())
                    {
                        BlockTable templateBlockTable = (BlockTable)templateTr.GetObject(templateDb.BlockTableId, OpenMode.ForRead, false);
                        BlockTableRecord templateModelSpace = (BlockTableRecord)templateTr.GetObject(templateBlockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        // Every created text and attribute is switched to this style, whatever
                        // style the source used.
                        ObjectId textStyleId = MyExtensions.CreateTextStyle_TimesNewRoman(templateDb, templateTr);

                        foreach (ObjectId entId in modelSpace)
                        {
                            // totalCount includes every model-space entity, even those without a
                            // TIO row, so it is the "found in model space" figure in the report.
                            SkaiTopasDataSet.TIO_Row tioRow = MyExtensions.GetTIOrow(entId, tr);
                            totalCount++;
                            if (tioRow == null)
                                continue;

                            string dxfName = entId.ObjectClass.DxfName;
                            string code = tioRow.Kodas;
                            bool isXY = code == "_XY";
                            bool is0001 = code == "0001";

                            // Filter rules, traced by example. Code "2105" is numeric and above
                            // 2000, so it is kept, except a TEXT entity whose row is not marked as
                            // text. Code "1500" is dropped. Code "0001" and code "_XY" are kept
                            // only when exportSpecial is true. Any other non-numeric code is
                            // dropped.
                            if (MyExtensions.IsNumeric(code))
                            {
                                bool parsed;
                                int codeNumber = MyExtensions.ToMyInteger(code, out parsed);
                                if (codeNumber > 2000)
                                {
                                    if (dxfName == "TEXT" && tioRow.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.Tekstas)
                                        continue;
                                    matchedCount++;
                                }
                                else
                                {
                                    // The non-short-circuit & gives the same result as && here,
                                    // because both operands are plain bools.
                                    if (!(is0001 & exportSpecial))
                                        continue;
                                    matchedCount++;
                                }
                            }
                            else
                            {
                                if (!(isXY & exportSpecial))
                                    continue;
                                matchedCount++;
                            }

                            // The DXF class name picks how the entity is rebuilt. Each branch
                            // creates a fresh entity in the template rather than cloning, so only
                            // the properties assigned here carry over.
                            switch (dxfName)
                            {
                                case "INSERT":
                                    {
                                        BlockReference sourceRef = (BlockReference)tr.GetObject(entId, OpenMode.ForRead);
                                        // A point object's code doubles as the block name. If the
                                        // template has no block of that name, the object is
                                        // skipped after already being counted as matched.
                                        string blockName = code;
                                        if (!templateBlockTable.Has(blockName))
                                            continue;
                                        pointCount++;

                                        // refParams captures the source reference's attribute
                                        // values, dynamic properties and transform. Later steps
                                        // read from this snapshot rather than from sourceRef.
                                        BlockRefParameters refParams = new BlockRefParameters(sourceRef, tr);
                                        ObjectId blockDefId = templateBlockTable[blockName];
                                        BlockTableRecord blockDef = (BlockTableRecord)templateTr.GetObject(blockDefId, OpenMode.ForRead);
                                        HashSet<string> attributeTags = MyExtensions.GetAttributeTags(blockDef, templateTr);

                                        BlockReference newRef = new BlockReference(sourceRef.Position, blockDefId);
                                        newRef.Rotation = sourceRef.Rotation;
                                        newRef.ScaleFactors = sourceRef.ScaleFactors;
                                        // "_XY" points go to layer "2801". Every other code,
                                        // "0001" included, goes to the layer named after its code,
                                        // which must exist in the template.
                                        if (isXY)
                                            newRef.Layer = "2801";
                                        else
                                            newRef.Layer = code;
                                        newRef.ColorIndex = sourceRef.ColorIndex;
                                        newRef.LineWeight = sourceRef.LineWeight;
                                        templateModelSpace.AppendEntity(newRef);
                                        templateTr.AddNewlyCreatedDBObject(newRef, true);
                                        // The linetype is assigned only after the reference
                                        // belongs to the template database, so the name is
                                        // resolved against that database.
                                        newRef.Linetype = sourceRef.Linetype;
                                        // Attributes are created from the template block
                                        // definition first. The loop further down then overwrites
                                        // their values with the source ones.
                                        MyExtensions.NewBlockRefAppendAttribFromBlockDef(newRef, templateTr, blockDef);

                                        bool showSlope = false;
                                        bool showLength = false;
                                        // Only blocks named in the slope list read the "Matomumas"
                                        // visibility state. For all other blocks, showSlope and
                                        // showLength stay false, so any "Nuolydis" and "Ilgis"
                                        // attributes they carry are hidden below.
                                        if (MyCommands.DataSet.TIO.SlopeIdPointNamesList.Contains(blockName))
                                        {
                                            if (attributeTags.Contains("Nuolydis") && refParams.IsDynamicBlock)
                                            {
                                                DynamicBlockReferencePropertyCollection dynProps = refParams.BlockRefDynPropColl;
                                                foreach (DynamicBlockReferenceProperty dynProp in dynProps)
                                                {
                                                    if (dynProp.PropertyName == "Matomumas")
                                                    {
                                                        string visibility = dynProp.Value.ToString();
                                                        // A visibility state starting with "+ nuo" shows
                                                        // both slope and length. One starting with "+ L="
                                                        // shows only the length. Any other state shows
                                                        // neither. The loop stops at the first "Matomumas"
                                                        // property it finds.
                                                        if (visibility.StartsWith("+ nuo"))
                                                        {
                                                            showSlope = true;
                                                            showLength = true;
                                                        }
                                                        else if (visibility.StartsWith("+ L="))
                                                        {
                                                            showLength = true;
                                                        }
                                                        break;
                                                    }
                                                }
                                            }

                                            if (showSlope)
                                            {
                                                // The slope polylines are drawn from the source
                                                // block's own definition, not the template's. Only
                                                // top-level LWPOLYLINE entities in that definition
                                                // are copied.
                                                BlockTableRecord sourceDef = (BlockTableRecord)tr.GetObject(sourceRef.BlockTableRecord, OpenMode.ForRead);
                                                foreach (ObjectId defEntId in sourceDef)
                                                {
                                                    if (defEntId.ObjectClass.DxfName != "LWPOLYLINE")
                                                        continue;
                                                    Polyline defPline = (Polyline)tr.GetObject(defEntId, OpenMode.ForRead);
                                                    Polyline slopePline = new Polyline();
                                                    // Each vertex's point, bulge and widths are copied
                                                    // one by one, so the new polyline matches the source
                                                    // geometry in block coordinates.
                                                    for (int i = 0; i < defPline.NumberOfVertices; i++)
                                                    {
                                                        slopePline.AddVertexAt(i, defPline.GetPoint2dAt(i), defPline.GetBulgeAt(i), defPline.GetStartWidthAt(i), defPline.GetEndWidthAt(i));
                                                    }
                                                    slopePline.Layer = "0001";
                                                    slopePline.ColorIndex = sourceRef.ColorIndex;
                                                    slopePline.LinetypeScale = 1d;
                                                    slopePline.Elevation = 0d;
                                                    slopePline.LineWeight = sourceRef.LineWeight;
                                                    // BlockTransform moves the block-space copy to where
                                                    // the reference sits in the drawing, applying its
                                                    // insertion point, rotation and scale, so the result
                                                    // lands at the point's world location.
                                                    slopePline.TransformBy(refParams.BlockTransform);
                                                    templateModelSpace.AppendEntity(slopePline);
                                                    templateTr.AddNewlyCreatedDBObject(slopePline, true);
                                                    slopePline.Linetype = "0001";
                                                }
                                            }
                                        }

                                        // "_XY" points are set entirely through SetByParameters.
                                        // Other points copy only the attributes whose tags also
                                        // exist in the template block, so any source tags the
                                        // template lacks are dropped.
                                        if (isXY)
                                        {
                                            MyExtensions.SetByParameters(newRef, templateTr, refParams, null);
                                        }
                                        else
                                        {
                                            foreach (string tag in refParams.AttribRefParams.Keys)
                                            {
                                                if (!attributeTags.Contains(tag))
                                                    continue;
                                                AttributeReference attRef = MyExtensions.GetAttributeReference(newRef, templateTr, tag, OpenMode.ForWrite);
                                                AttribRefParameters attParams = refParams.AttribRefParams[tag];
                                                attParams.SetAttributeReferenceParameters(attRef);
                                                attRef.TextStyleId = textStyleId;
                                                if (tag == "Nuolydis" && !showSlope)
                                                    attRef.Invisible = true;
                                                if (tag == "Ilgis" && !showLength)
                                                    attRef.Invisible = true;
                                            }
                                        }

                                        // Qualification is written only for ordinary codes. The
                                        // continue statements here move to the next model-space
                                        // entity, and pointCount has already been increased.
                                        if (qualification.Length <= 0 || isXY || is0001)
                                            continue;

                                        // If the template block already defines the qualification
                                        // tag, its value is filled in. Otherwise a new attribute
                                        // is attached below.
                                        if (attributeTags.Contains(qualificationTag))
                                        {
                                            AttributeReference qualificationRef = MyExtensions.GetAttributeReference(newRef, templateTr, qualificationTag, OpenMode.ForWrite);
                                            qualificationRef.TextString = qualification;
                                            continue;
                                        }

                                        // The added attribute is hidden, annotative, drawn in the
                                        // shared text style, and follows the block's color,
                                        // linetype and lineweight through ByBlock settings.
                                        AttributeReference newAttRef = new AttributeReference(new Point3d(0.1, -0.3, 0d), qualification, qualificationTag, textStyleId);
                                        newRef.AttributeCollection.AppendAttribute(newAttRef);
                                        templateTr.AddNewlyCreatedDBObject(newAttRef, true);
                                        newAttRef.Layer = "0";
                                        newAttRef.ColorIndex = 0;
                                        newAttRef.Linetype = "ByBlock";
                                        newAttRef.LinetypeScale = 1d;
                                        newAttRef.LineWeight = LineWeight.ByBlock;
                                        newAttRef.Annotative = AnnotativeStates.True;
                                        newAttRef.Justify = AttachmentPoint.BaseLeft;
                                        newAttRef.Height = 0.2;
                                        newAttRef.Rotation = 0d;
                                        newAttRef.WidthFactor = 0.8;
                                        newAttRef.Oblique = 0d;
                                        newAttRef.Invisible = true;
                                        newAttRef.LockPositionInBlock = false;
                                        break;
                                    }
                                case "LWPOLYLINE":
                                case "MLINE":
                                    {
                                        string linetype = "ByLayer";
                                        Polyline sourcePline;
                                        // An MLINE is turned into a polyline first, and its own
                                        // linetype is kept. Both kinds are then counted as linear
                                        // objects and rebuilt the same way.
                                        if (dxfName == "MLINE")
                                        {
                                            Mline mline = (Mline)tr.GetObject(entId, OpenMode.ForRead);
                                            linetype = mline.Linetype;
                                            sourcePline = MyExtensions.ToPolyline(mline);
                                        }
                                        else
                                        {
                                            sourcePline = (Polyline)tr.GetObject(entId, OpenMode.ForRead);
                                            linetype = sourcePline.Linetype;
                                        }
                                        lineCount++;

                                        Polyline newPline = new Polyline();
                                        for (int i = 0; i < sourcePline.NumberOfVertices; i++)
                                        {
                                            newPline.AddVertexAt(i, sourcePline.GetPoint2dAt(i), sourcePline.GetBulgeAt(i), sourcePline.GetStartWidthAt(i), sourcePline.GetEndWidthAt(i));
                                        }
                                        // Closed, Plinegen, elevation and widths are copied so
                                        // that closed boundaries and linetype generation look the
                                        // same as in the source.
                                        newPline.Closed = sourcePline.Closed;
                                        if (code == "_XY")
                                            newPline.Layer = "2801";
                                        else
                                            newPline.Layer = code;
                                        newPline.ColorIndex = sourcePline.ColorIndex;
                                        newPline.LinetypeScale = sourcePline.LinetypeScale;
                                        newPline.Plinegen = sourcePline.Plinegen;
                                        newPline.Elevation = sourcePline.Elevation;
                                        newPline.LineWeight = sourcePline.LineWeight;
                                        templateModelSpace.AppendEntity(newPline);
                                        templateTr.AddNewlyCreatedDBObject(newPline, true);
                                        newPline.Linetype = linetype;
                                        break;
                                    }
                                case "HATCH":
                                    {
                                        Hatch sourceHatch = (Hatch)tr.GetObject(entId, OpenMode.ForRead);
                                        areaCount++;
                                        // The hatch is appended before the pattern and loops are
                                        // set, so those calls act on an entity that already
                                        // belongs to the template database.
                                        Hatch newHatch = new Hatch();
                                        templateModelSpace.AppendEntity(newHatch);
                                        templateTr.AddNewlyCreatedDBObject(newHatch, true);
                                        newHatch.Layer = isXY ? "2801" : code;
                                        newHatch.Linetype = sourceHatch.Linetype;
                                        newHatch.ColorIndex = sourceHatch.ColorIndex;
                                        // The pattern type is taken from the source hatch, so the
                                        // name is looked up in the matching pattern list.
                                        newHatch.SetHatchPattern(sourceHatch.PatternType, sourceHatch.PatternName);
                                        newHatch.PatternScale = sourceHatch.PatternScale;
                                        newHatch.PatternSpace = sourceHatch.PatternSpace;
                                        newHatch.PatternAngle = sourceHatch.PatternAngle;
                                        newHatch.Transparency = sourceHatch.Transparency;
                                        newHatch.LineWeight = sourceHatch.LineWeight;
                                        newHatch.LinetypeScale = sourceHatch.LinetypeScale;
                                        newHatch.Elevation = sourceHatch.Elevation;
                                        // The boundary loops are copied as geometry in their
                                        // original order. The new hatch is set as non-associative
                                        // because none of its boundary objects are copied.
                                        for (int i = 0; i < sourceHatch.NumberOfLoops; i++)
                                        {
                                            HatchLoop loop = sourceHatch.GetLoopAt(i);
                                            newHatch.InsertLoopAt(i, loop);
                                        }
                                        newHatch.Origin = sourceHatch.Origin;
                                        newHatch.Associative = false;
                                        // EvaluateHatch builds the pattern lines from the loops,
                                        // pattern and origin set above. It has to run after all of
                                        // them are in place.
                                        newHatch.EvaluateHatch(true);
                                        break;
                                    }
                                case "TEXT":
                                    {
                                        DBText sourceText = (DBText)tr.GetObject(entId, OpenMode.ForRead);
                                        textCount++;
                                        DBText newText = new DBText();
                                        // Justify is set first. For BaseLeft, Position places the
                                        // text. For other justifications, AlignmentPoint is the
                                        // anchor instead, because the position is then derived
                                        // from it.
                                        newText.Justify = sourceText.Justify;
                                        if (newText.Justify == AttachmentPoint.BaseLeft)
                                            newText.Position = sourceText.Position;
                                        else
                                            newText.AlignmentPoint = sourceText.AlignmentPoint;
                                        newText.TextString = sourceText.TextString;
                                        newText.TextStyleId = textStyleId;
                                        newText.Height = sourceText.Height;
                                        newText.Visible = sourceText.Visible;
                                        newText.WidthFactor = sourceText.WidthFactor;
                                        if (code == "_XY")
                                            newText.Layer = "2801";
                                        else
                                            newText.Layer = code;
                                        newText.LinetypeScale = sourceText.LinetypeScale;
                                        newText.LineWeight = sourceText.LineWeight;
                                        newText.ColorIndex = sourceText.ColorIndex;
                                        newText.Oblique = sourceText.Oblique;
                                        newText.Rotation = sourceText.Rotation;
                                        templateModelSpace.AppendEntity(newText);
                                        templateTr.AddNewlyCreatedDBObject(newText, true);
                                        newText.Linetype = sourceText.Linetype;
                                        break;
                                    }
                                // Any other entity type is skipped, even though matchedCount has
                                // already counted it.
                                default:
                                    continue;
                            }
                        }
                        templateTr.Commit();
                    }
                    tr.Commit();
                }
                }
                finally
                {
                    // The finally block restores the working database even if a copy step throws.
                    // If a step does throw, the save, open and report below do not run.
                    HostApplicationServices.WorkingDatabase = db;
                }
                // The template database is saved under the chosen name in the AC1032 format. It is
                // then disposed and the file is reopened as a regular document, which becomes the
                // active one.
                templateDb.SaveAs(saveDialog.FileName, DwgVersion.AC1032);
                templateDb.Dispose();
                Document newDoc = docManager.Open(saveDialog.FileName, false);
                docManager.MdiActiveDocument = newDoc;

                // "Moved" is the sum of the four per-kind counters and can be lower than the
                // matched count, for the reasons noted where the counters are declared.
                string report = "Iš viso modelio erdvėje rasta objektų: " + totalCount.ToString() + Environment.NewLine
                    + " Rasta GKTR 3.01:2023 atitinkančių objektų: " + matchedCount.ToString() + Environment.NewLine
                    + " Perkelta objektų: " + (textCount + lineCount + pointCount + areaCount).ToString() + Environment.NewLine
                    + "  iš jų taškinių - " + pointCount.ToString() + Environment.NewLine
                    + "  linijinių - " + lineCount.ToString() + Environment.NewLine
                    + "  plotinių - " + areaCount.ToString() + Environment.NewLine
                    + "  tekstinių - " + textCount.ToString();
                System.Windows.Forms.MessageBox.Show(report);
                // The zoom-extents command is queued on the new document, so it runs after this
                // command returns, showing all the copied objects.
                newDoc.SendStringToExecute("._zoom\ne\n", true, false, false);
            }
        }
    }
}
