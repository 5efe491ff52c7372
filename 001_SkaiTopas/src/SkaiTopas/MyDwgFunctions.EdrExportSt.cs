/*
 * Copies qualifying model-space entities of the active drawing into a new drawing built from a
 * template, then saves that drawing, opens it and reports counts. After a save dialog and two
 * command-line prompts, the template is read into a side database that becomes the working
 * database. Nested transactions then read the source model space and write the destination model
 * space. Each entity with a TIO row is kept or skipped by its code and copied by DXF type. The
 * working database is restored before the side database is saved, disposed and reopened as a
 * document.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

using static SkaiTopas.MyCommands;
using static SkaiTopas.MyExtensions;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Runs the whole export in one pass; nothing is written unless the user confirms the save
        /// dialog, and both prompts come after it, so cancelling the dialog asks nothing.
        /// </summary>
        public void CreateEDRbySTtemplate()
        {

            // The collection is kept because the saved file is later opened through it and made
            // the active document.
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // This is the WPF dialog, whose ShowDialog returns a nullable bool, so the test below
            // treats both cancel (false) and null as "do nothing".
            var saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();

            saveFileDialog1.InitialDirectory = System.IO.Path.GetDirectoryName(doc.Name);
            DateTime now = DateTime.Now;
            // The default name joins the date and time parts without zero padding, and the seconds
            // keep it from repeating on consecutive runs a minute apart.
            saveFileDialog1.FileName = "EDR_st" + now.Year.ToString() + now.Month.ToString() + now.Day.ToString() + "-" + now.Hour.ToString() + now.Minute.ToString() + now.Second.ToString();
            saveFileDialog1.Filter = "Brėžinys|*.dwg";
            saveFileDialog1.Title = "EDR pagal „SkaiTopas“ šabloną";
            var result = saveFileDialog1.ShowDialog();
            if (result == true)
            {
                // The lock covers the prompts, the reads of the source database, the save and the
                // opening of the new document, and is released only when this block ends.
                using (doc.LockDocument())
                {

                    string kvalnr_attr_tag = "Kval_nr";

                    string kvalnr = "";
                    // The range is 1 to 9999 and ENTER is allowed; for example, entering 123 gives
                    // "1GKV-123", while ENTER returns a status other than OK and leaves kvalnr
                    // empty, which later skips the attribute step.
                    var getintopt = new PromptIntegerOptions("\nGeodezininko kvalifikacijos pažymėjimo Nr. 1GKV-(spausk ENTER tuščiai reikšmei): ");
                    getintopt.UpperLimit = 9999;
                    getintopt.LowerLimit = 1;
                    getintopt.AllowNone = true;
                    var getintres = ed.GetInteger(getintopt);
                    if (getintres.Status == PromptStatus.OK)
                        kvalnr = "1GKV-" + getintres.Value.ToString();

                    bool export_eo = false;
                    // Only the keyword "Taip" turns the option on; the default "Ne", ESC and any
                    // other status all leave export_eo false, which keeps the "0001" and "_XY"
                    // codes out of the copy.
                    var kwds = new PromptKeywordOptions("")
                    {
                        Message = "Ar eksportuoti EO „0001“ → „0001“ ir „_XY“ → „2801“? "
                    };
                    kwds.Keywords.Add("Taip");
                    kwds.Keywords.Add("Ne");
                    kwds.Keywords.Default = "Ne";
                    var kwdsres = ed.GetKeywords(kwds);
                    if (kwdsres.Status == PromptStatus.OK)
                    {
                        if (kwdsres.StringResult == "Taip")
                            export_eo = true;
                    }

                    IdPointsAnnotations create_points_annotations = new IdPointsAnnotations();

                    // The source LTSCALE is read now because db is no longer the working database
                    // once the template is loaded.
                    double ltscale = db.Ltscale;
                    // The arguments mean no default drawing objects and no attached document, so
                    // everything comes from the template read next.
                    Database destDb = new Database(false, true);
                    string strTemplate = MyAssemblyPath + "\\SkaiTopas2_GKTR_3.01.2023_export_TIIIS.dwt";
                    // Read the DWG into a side database
                    destDb.ReadDwgFile(strTemplate, FileShare.Read, true, null);
                    // CloseInput(true) loads the whole template into memory so the database no
                    // longer depends on the template file while it is edited and later saved
                    // elsewhere.
                    destDb.CloseInput(true);

                    // New entities take their defaults from the working database, so it must point
                    // at destDb while objects are created below; it is set back to db before
                    // saving, also when an exception is thrown in between.
                    HostApplicationServices.WorkingDatabase = destDb;
                    // Copying the source LTSCALE keeps dashed linetypes at the same visual spacing
                    // as in the source drawing.
                    destDb.Ltscale = ltscale;

                    // msExplCount counts every model-space entity, GKTR301count those whose code
                    // passes the filter, and the four type counters only those actually written,
                    // so the report can show fewer transferred than found.
                    int GKTR301count = 0;
                    int msExplCount = 0;
                    int pointCount = 0;
                    int lineCount = 0;
                    int polygonCount = 0;
                    int textCount = 0;

                    try
                    {
                    // The source transaction only reads; the destination transaction nested inside
                    // it does all writing and is committed first.
                    using (Transaction SrcTrans = db.TransactionManager.StartTransaction())
                    {

                        BlockTable bt = (BlockTable)SrcTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord btr = (BlockTableRecord)SrcTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                        using (Transaction DstTrans = destDb.TransactionManager.StartTransaction())
                        {
                            BlockTable bt2 = (BlockTable)DstTrans.GetObject(destDb.BlockTableId, OpenMode.ForRead, false);
                            // Model space of the template is opened for write once, and every new
                            // entity is appended to it.
                            BlockTableRecord btr2 = (BlockTableRecord)DstTrans.GetObject(bt2[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                            // Every copied text and every written attribute uses this style id in
                            // place of the source style, since a source style id has no meaning in
                            // destDb.
                            ObjectId txtstyleId = destDb.CreateTextStyle_TimesNewRoman(DstTrans);

                            foreach (ObjectId objId in btr)
                            {
                                // Entities with no TIO row get only the first counter and are
                                // otherwise ignored.
                                SkaiTopasDataSet.TIO_Row tio_row = objId.GetTIOrow(SrcTrans);
                                msExplCount += 1;

                                if (tio_row != null)
                                {
                                    // The DXF class name picks the copy branch; any type other
                                    // than INSERT, LWPOLYLINE, MLINE, HATCH or TEXT passes the
                                    // filter but falls out of the switch uncopied.
                                    string geometry_type = objId.ObjectClass.DxfName;

                                    // The TIO code serves as the destination layer name and, for
                                    // blocks, as the name of the template block to insert.
                                    string layer = tio_row.Kodas;

                                    bool is_XY = layer == "_XY";
                                    bool is_0001 = layer == "0001";

                                    // Filter: a numeric code whose integer value is over 2000 is
                                    // kept, such as "2801"; a numeric code of 2000 or less is kept
                                    // only if it is "0001" and export_eo is on; a non-numeric code
                                    // is kept only if it is "_XY" and export_eo is on.
                                    if (layer.IsNumeric())
                                    {
                                        int atskaitos_coord = layer.ToMyInteger(out _);
                                        if (atskaitos_coord > 2000)
                                        {
                                            // Within the over-2000 range, a TEXT entity is kept
                                            // only when its TIO row marks it as a text element, so
                                            // stray text on a point code is dropped.
                                            if (geometry_type == "TEXT" && tio_row.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.Tekstas)
                                                continue;
                                            GKTR301count += 1;
                                        }
                                        else if (!(is_0001 && export_eo))
                                            continue;
                                        else
                                            GKTR301count += 1;
                                    }
                                    else if (!(is_XY && export_eo))
                                    {
                                        continue;
                                    }
                                    else
                                        GKTR301count += 1;

                                    switch (geometry_type)
                                    {
                                        // Blocks are rebuilt from the template definition of the
                                        // same name rather than copied, so the output uses the
                                        // template's geometry and attribute set.
                                        case "INSERT":
                                            BlockReference blockRef = (BlockReference)SrcTrans.GetObject(objId, OpenMode.ForRead);
                                            string blockName = layer;
                                            // A code with no matching template block is skipped
                                            // after it was already counted in GKTR301count, which
                                            // is one reason the found and transferred totals
                                            // differ.
                                            if (!bt2.Has(blockName))
                                                continue;
                                            pointCount += 1;
                                            var blockRefParams = new BlockRefParameters(blockRef, SrcTrans);
                                            var blockRefDefObjId = bt2[blockName];
                                            var existingBlockTableRecord = (BlockTableRecord)DstTrans.GetObject(blockRefDefObjId, OpenMode.ForRead);
                                            // The template's attribute tags decide which source
                                            // attribute values can be carried over; tags that
                                            // exist only in the source are dropped.
                                            var existingAttributes = existingBlockTableRecord.GetAttributeTags(DstTrans);
                                            var br = new BlockReference(blockRef.Position, blockRefDefObjId);
                                            br.Rotation = blockRef.Rotation;
                                            br.ScaleFactors = blockRef.ScaleFactors;
                                            // "_XY" entities go to layer "2801" on the
                                            // destination; all others keep their code as the layer
                                            // name. The same mapping repeats in every branch
                                            // below.
                                            if (is_XY)
                                                br.Layer = "2801";
                                            else
                                                br.Layer = layer;

                                            br.ColorIndex = blockRef.ColorIndex;
                                            br.LineWeight = blockRef.LineWeight;
                                            btr2.AppendEntity(br);
                                            DstTrans.AddNewlyCreatedDBObject(br, true);

                                            // Linetype is assigned only after the reference
                                            // belongs to destDb, so the name is looked up in the
                                            // template's linetype table.
                                            br.Linetype = blockRef.Linetype;

                                            // Attribute references are created from the template
                                            // definition before any values are written, since the
                                            // steps below fetch them by tag.
                                            br.NewBlockRefAppendAttribFromBlockDef(DstTrans, existingBlockTableRecord);
                                            bool is_slope = false;
                                            bool matomumas_is_ilgis = false;

                                            // Only block names in the slope list go through the
                                            // visibility and slope-geometry handling; for all
                                            // others is_slope and matomumas_is_ilgis stay false.
                                            bool slope_points_list_contains = MyCommands.DataSet.TIO.SlopeIdPointNamesList.Contains(blockName);

                                            if (slope_points_list_contains)
                                            {
                                                bool slope_attrib_tag_exists = existingAttributes.Contains("Nuolydis");
                                                // The "Matomumas" property is read only on dynamic
                                                // blocks whose template has a "Nuolydis" tag; the
                                                // loop stops at the first "Matomumas" it meets.
                                                if (slope_attrib_tag_exists && blockRefParams.IsDynamicBlock)
                                                {
                                                    var dynComObjIds = blockRefParams.BlockRefDynPropColl;
                                                    foreach (DynamicBlockReferenceProperty item in dynComObjIds)
                                                    {
                                                        if (item.PropertyName == "Origin")
                                                            continue;
                                                        else if (item.PropertyName == "Matomumas")
                                                        {
                                                            // A value starting "+ nuo" marks both slope and
                                                            // length as shown, "+ L=" marks length only, and any
                                                            // other value leaves both hidden.
                                                            if (item.Value.ToString().StartsWith("+ nuo"))
                                                            {
                                                                is_slope = true;
                                                                matomumas_is_ilgis = true;
                                                                break;
                                                            }
                                                            else if (item.Value.ToString().StartsWith("+ L="))
                                                            {
                                                                matomumas_is_ilgis = true;
                                                                break;
                                                            }
                                                            else
                                                                break;
                                                        }
                                                    }
                                                }

                                                // For a slope block, every lightweight polyline in
                                                // the source block definition is rebuilt in model
                                                // space, since the template definition's own content
                                                // is what the new reference shows.
                                                if (is_slope)
                                                {
                                                    BlockTableRecord blockRefDef = (BlockTableRecord)SrcTrans.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead);
                                                    foreach (ObjectId item_id in blockRefDef)
                                                    {
                                                        if (item_id.ObjectClass.DxfName == "LWPOLYLINE")
                                                        {
                                                            Polyline item_LWPolyline = (Polyline)SrcTrans.GetObject(item_id, OpenMode.ForRead);

                                                            Polyline pline = new Polyline();
                                                            for (int j = 0; j < item_LWPolyline.NumberOfVertices; j++)
                                                            {
                                                                // Vertices are copied one by one with bulge and
                                                                // widths, so arcs and tapered segments keep their
                                                                // shape.
                                                                pline.AddVertexAt(j, item_LWPolyline.GetPoint2dAt(j), item_LWPolyline.GetBulgeAt(j), item_LWPolyline.GetStartWidthAt(j), item_LWPolyline.GetEndWidthAt(j));
                                                            }

                                                            pline.Layer = "0001";
                                                            pline.ColorIndex = blockRef.ColorIndex;
                                                            pline.LinetypeScale = 1;
                                                            pline.Elevation = 0;
                                                            pline.LineWeight = blockRef.LineWeight;
                                                            // The block transform moves the definition-space
                                                            // copy to where the source reference draws it, with
                                                            // its position, rotation and scale.
                                                            pline.TransformBy(blockRefParams.BlockTransform);
                                                            btr2.AppendEntity(pline);
                                                            DstTrans.AddNewlyCreatedDBObject(pline, true);
                                                            // The "0001" linetype is set after appending, for
                                                            // the same lookup reason as the block reference
                                                            // above.
                                                            pline.Linetype = "0001";
                                                        }
                                                    }
                                                }
                                            }

                                            if (is_XY)
                                            {
                                                // For "_XY" blocks SetByParameters applies all
                                                // stored reference parameters at once instead of
                                                // matching attributes tag by tag.
                                                br.SetByParameters(DstTrans, blockRefParams);
                                            }
                                            else
                                            {
                                                // Each source attribute whose tag exists in the
                                                // template has its stored parameters applied and its
                                                // style replaced with the destination text style.
                                                foreach (string attrReferenceTag in blockRefParams.AttribRefParams.Keys)
                                                {
                                                    if (existingAttributes.Contains(attrReferenceTag))
                                                    {
                                                        var attref = br.GetAttributeReference(DstTrans, attrReferenceTag, OpenMode.ForWrite);
                                                        var setparams = blockRefParams.AttribRefParams[attrReferenceTag];
                                                        setparams.SetAttributeReferenceParameters(attref);
                                                        attref.TextStyleId = txtstyleId;
                                                        // "Nuolydis" is hidden unless a slope was detected,
                                                        // and "Ilgis" unless a length was; blocks outside
                                                        // the slope list therefore always get both hidden
                                                        // when they carry them.
                                                        if (attrReferenceTag == "Nuolydis" && !is_slope)
                                                            attref.Invisible = !is_slope;
                                                        if (attrReferenceTag == "Ilgis" && !matomumas_is_ilgis)
                                                            attref.Invisible = !matomumas_is_ilgis;
                                                    }
                                                }
                                            }

                                            // The number is written only when one was entered and
                                            // never on "_XY" or "0001" entities.
                                            if (kvalnr.Length > 0 && !is_XY && !is_0001)
                                            {
                                                // An existing "Kval_nr" attribute just gets the new
                                                // text; otherwise a hidden annotative attribute is
                                                // added to this reference alone.
                                                if (existingAttributes.Contains(kvalnr_attr_tag))
                                                {
                                                    var attref = br.GetAttributeReference(DstTrans, kvalnr_attr_tag, OpenMode.ForWrite);
                                                    attref.TextString = kvalnr;
                                                }
                                                else
                                                {
                                                    // The attribute is appended and registered with the
                                                    // transaction before its properties are set, so
                                                    // layer and linetype names resolve in destDb.
                                                    AttributeReference a = new AttributeReference(new Point3d(0.1, -0.3, 0.0), kvalnr, kvalnr_attr_tag, txtstyleId);
                                                    br.AttributeCollection.AppendAttribute(a);
                                                    DstTrans.AddNewlyCreatedDBObject(a, true);

                                                    a.Layer = "0";
                                                    a.ColorIndex = 0;
                                                    a.Linetype = "ByBlock";
                                                    a.LinetypeScale = 1.0;
                                                    a.LineWeight = LineWeight.ByBlock;
                                                    a.Annotative = AnnotativeStates.True;

                                                    a.Justify = AttachmentPoint.BaseLeft;
                                                    a.Height = 0.2;
                                                    a.Rotation = 0;
                                                    a.WidthFactor = 0.8;
                                                    a.Oblique = 0;
                                                    a.Invisible = true;
                                                    a.LockPositionInBlock = false;
                                                }
                                            }
                                            // Each case ends with continue, which moves on to the
                                            // next entity, so no case falls into the next one.
                                            continue;

                                        case "LWPOLYLINE":
                                        case "MLINE":

                                            string ltype = "ByLayer";
                                            Polyline polyline;
                                            // A multiline is first converted to a polyline for its
                                            // geometry, while its linetype is read from the
                                            // multiline itself.
                                            if (geometry_type == "MLINE")
                                            {
                                                Mline mline = (Mline)SrcTrans.GetObject(objId, OpenMode.ForRead);
                                                ltype = mline.Linetype;
                                                polyline = mline.ToPolyline();
                                            }
                                            else
                                            {
                                                polyline = (Polyline)SrcTrans.GetObject(objId, OpenMode.ForRead);
                                                ltype = polyline.Linetype;
                                            }
                                            lineCount += 1;
                                            // A fresh polyline is built from the vertices rather
                                            // than cloning the source entity, so nothing in it
                                            // points back at the source database.
                                            Polyline newPolyline = new Polyline();
                                            for (int i = 0; i < polyline.NumberOfVertices; i++)
                                            {
                                                newPolyline.AddVertexAt(i, polyline.GetPoint2dAt(i), polyline.GetBulgeAt(i), polyline.GetStartWidthAt(i), polyline.GetEndWidthAt(i));
                                            }

                                            // Closed, linetype scale, Plinegen, elevation and
                                            // lineweight are copied explicitly because the rebuilt
                                            // polyline starts from defaults.
                                            newPolyline.Closed = polyline.Closed;
                                            if (layer == "_XY")
                                                newPolyline.Layer = "2801";
                                            else
                                                newPolyline.Layer = layer;

                                            newPolyline.ColorIndex = polyline.ColorIndex;
                                            newPolyline.LinetypeScale = polyline.LinetypeScale;
                                            newPolyline.Plinegen = polyline.Plinegen;
                                            newPolyline.Elevation = polyline.Elevation;
                                            newPolyline.LineWeight = polyline.LineWeight;
                                            btr2.AppendEntity(newPolyline);
                                            DstTrans.AddNewlyCreatedDBObject(newPolyline, true);

                                            newPolyline.Linetype = ltype;

                                            continue;


                                        case "HATCH":

                                            // Hatches are rebuilt the same way: the new hatch is
                                            // appended first, then its pattern, display properties
                                            // and loops are copied from the source.
                                            Hatch hatch = (Hatch)SrcTrans.GetObject(objId, OpenMode.ForRead);
                                            polygonCount += 1;

                                            Hatch polyline_texh = new Hatch();
                                            btr2.AppendEntity(polyline_texh);
                                            DstTrans.AddNewlyCreatedDBObject(polyline_texh, true);
                                            polyline_texh.Layer = is_XY ? "2801" : layer;
                                            polyline_texh.Linetype = hatch.Linetype;
                                            polyline_texh.ColorIndex = hatch.ColorIndex;
                                            polyline_texh.SetHatchPattern(hatch.PatternType, hatch.PatternName);
                                            polyline_texh.PatternScale = hatch.PatternScale;
                                            polyline_texh.PatternSpace = hatch.PatternSpace;
                                            polyline_texh.PatternDouble = hatch.PatternDouble;
                                            polyline_texh.PatternAngle = hatch.PatternAngle;
                                            polyline_texh.Transparency = hatch.Transparency;
                                            polyline_texh.LineWeight = hatch.LineWeight;
                                            polyline_texh.LinetypeScale = hatch.LinetypeScale;
                                            polyline_texh.Elevation = hatch.Elevation;

                                            // Loops are inserted in source order, so the outer and
                                            // inner boundaries keep their indices.
                                            for (int i = 0; i < hatch.NumberOfLoops; i++)
                                            {
                                                HatchLoop loop1 = hatch.GetLoopAt(i);
                                                polyline_texh.InsertLoopAt(i, loop1);
                                            }

                                            polyline_texh.Origin = hatch.Origin;

                                            // The copied loops have no boundary entities in destDb
                                            // to stay linked to, so the hatch is made
                                            // non-associative before it is evaluated.
                                            polyline_texh.Associative = false;

                                            // EvaluateHatch builds the pattern fill from the loops
                                            // just inserted; it comes after Origin, so the fill
                                            // starts from the source origin.
                                            polyline_texh.EvaluateHatch(true);

                                            continue;


                                        case "TEXT":

                                            DBText pavadinimas_txt = (DBText)SrcTrans.GetObject(objId, OpenMode.ForRead);
                                            textCount += 1;

                                            DBText pavadinimas_txt_2 = new DBText();
                                            // Justification is set first because it decides which
                                            // point places the text: BaseLeft uses Position, every
                                            // other alignment uses AlignmentPoint.
                                            pavadinimas_txt_2.Justify = pavadinimas_txt.Justify;
                                            if (pavadinimas_txt_2.Justify == AttachmentPoint.BaseLeft)
                                                pavadinimas_txt_2.Position = pavadinimas_txt.Position;
                                            else
                                                pavadinimas_txt_2.AlignmentPoint = pavadinimas_txt.AlignmentPoint;
                                            pavadinimas_txt_2.TextString = pavadinimas_txt.TextString;
                                            pavadinimas_txt_2.TextStyleId = txtstyleId;
                                            pavadinimas_txt_2.Height = pavadinimas_txt.Height;
                                            pavadinimas_txt_2.Visible = pavadinimas_txt.Visible;
                                            pavadinimas_txt_2.WidthFactor = pavadinimas_txt.WidthFactor;
                                            if (layer == "_XY")
                                                pavadinimas_txt_2.Layer = "2801";
                                            else
                                                pavadinimas_txt_2.Layer = layer;
                                            pavadinimas_txt_2.LinetypeScale = pavadinimas_txt.LinetypeScale;
                                            pavadinimas_txt_2.LineWeight = pavadinimas_txt.LineWeight;
                                            pavadinimas_txt_2.ColorIndex = pavadinimas_txt.ColorIndex;
                                            pavadinimas_txt_2.Oblique = pavadinimas_txt.Oblique;
                                            pavadinimas_txt_2.Rotation = pavadinimas_txt.Rotation;
                                            btr2.AppendEntity(pavadinimas_txt_2);
                                            DstTrans.AddNewlyCreatedDBObject(pavadinimas_txt_2, true);

                                            pavadinimas_txt_2.Linetype = pavadinimas_txt.Linetype;

                                            continue;
                                    }
                                }
                            }

                            // Committing the destination transaction keeps all new entities; if an
                            // exception escapes earlier, neither transaction commits and the
                            // finally block still restores the working database.
                            DstTrans.Commit();
                        }

                        SrcTrans.Commit();
                    }
                    }
                    finally
                    {
                    // Switch back to the original database
                    HostApplicationServices.WorkingDatabase = db;
                    }
                    // Save the new DWG
                    destDb.SaveAs(saveFileDialog1.FileName, DwgVersion.AC1027);
                    destDb.Dispose();

                    // The saved file is opened editable and made active, so the report and the
                    // zoom below apply to the new drawing.
                    Document doc2 = docs.Open(saveFileDialog1.FileName, false);
                    docs.MdiActiveDocument = doc2;

                    // The transferred total is the sum of the four type counters; found is
                    // GKTR301count, and the first line is every model-space entity.
                    string message = "Iš viso modelio erdvėje rasta objektų: " + msExplCount.ToString() + Environment.NewLine +
                                    " Rasta GKTR 3.01:2023 atitinkančių objektų: " + GKTR301count.ToString() + Environment.NewLine +
                                    " Perkelta objektų: " + (textCount + lineCount + pointCount + polygonCount).ToString() + Environment.NewLine +
                                    "  iš jų taškinių - " + pointCount.ToString() + Environment.NewLine +
                                    "  linijinių - " + lineCount.ToString() + Environment.NewLine +
                                    "  plotinių - " + polygonCount.ToString() + Environment.NewLine +
                                    "  tekstinių - " + textCount.ToString();
                    MessageBox.Show(message);

                    // Zoom extents is queued to the new document and runs once the current command
                    // returns, showing all copied geometry.
                    doc2.SendStringToExecute("._zoom\ne" + "\n", true, false, false);
                }
            }
        }
    }
}
