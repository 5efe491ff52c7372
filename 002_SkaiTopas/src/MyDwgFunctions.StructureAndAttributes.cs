/*
 * Adds drawing content through the BricsCAD and Teigha database API, in one command that builds a
 * legend, one that edits an attribute, one that opens an editing dialog and one that exports. The
 * legend command writes columns into model space listing layers, linetypes, multiline styles, text
 * styles and non-layout blocks, each row with a sample line, multiline or block reference where
 * one applies. The attribute command sets a picked nested attribute's rotation to zero. The dialog
 * command hands a selection of block references, together with the open transaction, to a modal
 * dialog. The export command collects insertion points of references to nine named blocks, saves
 * an empty new drawing, opens it and places references with those names at the same points.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows;
using System.Collections.Generic;


using Bricscad.ApplicationServices;
using Bricscad.Colors;
using Bricscad.EditorInput;

using Teigha.Colors;
using Teigha.Geometry;
using Teigha.DatabaseServices;
using Teigha.Runtime;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        // https://www.theswamp.org/index.php?topic=35730.msg422245#msg422245
        public void DrawingStructure()
        {
            // Works on whichever drawing is active when the method is called.
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            // All headings and rows are created in this single transaction, which is committed
            // even when the point prompt is cancelled; in that case nothing has been added.
            using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = Tx.GetObject(acCurDb.BlockTableId,OpenMode.ForRead) as BlockTable;
                // Model space is opened for write because every legend entity is appended there.
                BlockTableRecord ms = Tx.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],OpenMode.ForWrite) as BlockTableRecord;

                Point3d paste = Point3d.Origin;

                PromptPointOptions opt = new PromptPointOptions("\nRodyk tašką: ");
                PromptPointResult res = ed.GetPoint(opt);
                // Any status other than OK, such as a cancel, skips the whole legend.
                if (res.Status == PromptStatus.OK)
                {
                    paste = res.Value;
                    // pasteInitial is the moving write position, while paste stays fixed as the
                    // anchor from which each column starts at x offsets 0, 80, 160, 240 and 320.
                    Point3d pasteInitial = new Point3d(paste.X,paste.Y,paste.Z);
                    // Each row moves 5 units down, and each column's rows are indented 5 units
                    // right of its heading. Picking (0,0,0) puts "Layers:" at (0,0), the first
                    // layer name at (5,-5) and the second at (5,-10).
                    Vector3d verticalMove = new Vector3d(0.0,-5.0,0.0);
                    Vector3d horisontalMove = new Vector3d(5.0,0.0,0.0);

                    // LAYERS
                    // Get the layer table from the drawing.
                    LayerTable acLyrTbl = (LayerTable)Tx.GetObject(
                                              acCurDb.LayerTableId,
                                              OpenMode.ForRead);
                    // Add text

                    DBText acText = new DBText();

                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    // Colour index 256 means ByLayer, so the text takes its colour from the layer
                    // it sits on.
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Layers:";
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);


                    acText.Linetype = "ByLayer";

                    // Shifts right once per column so that the rows are indented under the
                    // heading.
                    pasteInitial = pasteInitial.Add(horisontalMove);


                    // Visits every record in the layer table in table order, so each layer gets
                    // one row.
                    foreach (ObjectId acObjId in acLyrTbl)
                    {
                        LayerTableRecord acLyrTblRec = (LayerTableRecord)Tx.GetObject(acObjId,OpenMode.ForRead);

                        // The step comes before the text is placed, so the first row sits one step
                        // below the heading rather than on it.
                        pasteInitial = pasteInitial.Add(verticalMove);

                        // Add text

                        acText = new DBText();

                        // Each layer name is drawn on the layer it names, so with ByLayer colour
                        // and lineweight the row shows that layer's own colour and lineweight.
                        acText.LayerId = acObjId;
                        acText.LineWeight = LineWeight.ByLayer; //-1;
                        acText.ColorIndex = 256;

                        acText.Position = pasteInitial;
                        acText.TextString = acLyrTblRec.Name;
                        acText.Height = 2.0;

                        ms.AppendEntity(acText);
                        Tx.AddNewlyCreatedDBObject(acText, true);


                        acText.Linetype = "ByLayer";


                    }


                    // LINETYPES
                    pasteInitial = paste.Add(new Vector3d(80.0,0.0,0.0));
                    // Get the linetype table from the drawing.
                    LinetypeTable acLinTbl = (LinetypeTable)Tx.GetObject(
                                                   acCurDb.LinetypeTableId,
                                                   OpenMode.ForRead);
                    // Add text

                    acText = new DBText();

                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Linetypes:";
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);


                    acText.Linetype = "ByLayer";

                    // Same indentation as the layer column, but measured from the x offset of 80
                    // set for this column.
                    pasteInitial = pasteInitial.Add(horisontalMove);

                    // Step through and list each line type.
                    foreach (ObjectId acObjId in acLinTbl)
                    {
                        LinetypeTableRecord acLinTblRec;
                        // Every linetype record gets a row, with no filtering by name.
                        acLinTblRec = (LinetypeTableRecord)Tx.GetObject(
                                          acObjId,
                                          OpenMode.ForRead);

                        pasteInitial = pasteInitial.Add(verticalMove);

                        // Add text
                        acText = new DBText();
                       
                        acText.Layer = "0";
                        acText.LineWeight = LineWeight.ByLayer; //-1;
                        acText.ColorIndex = 256;

                        acText.Position = pasteInitial;
                        acText.TextString = acLinTblRec.Name;
                        acText.Height = 2.0;

                        ms.AppendEntity(acText);
                        Tx.AddNewlyCreatedDBObject(acText, true);


                        acText.Linetype = "ByLayer";


                        // Add line
                        Line acLine = new Line(
                            pasteInitial.Add(new Vector3d(30, 1.0, 0.0)),
                            pasteInitial.Add(new Vector3d(60, 1.0, 0.0)));
                      
                        // The sample line runs from 30 to 60 units right of the row and 1 unit up,
                        // so it sits beside the name at roughly mid text height. A row at (85,-5)
                        // gives a line from (115,-4) to (145,-4).
                        acLine.Layer = "0";
                        acLine.ColorIndex = 256;
                        acLine.LineWeight = LineWeight.ByLayer;

                        ms.AppendEntity(acLine);
                        Tx.AddNewlyCreatedDBObject(acLine, true);
                        // The linetype is assigned by the record's id, so the sample line is drawn
                        // in the linetype named on the same row.
                        acLine.LinetypeId = acObjId;
                       
                    }


                    // MLINE STYLES
                    pasteInitial = paste.Add(new Vector3d(160.0, 0.0, 0.0));
                    // Get the multiline style dictionary from the drawing.
                    DBDictionary mLineStyleList = (DBDictionary)Tx.GetObject((acCurDb.NamedObjectsDictionaryId), OpenMode.ForRead);
                    // Multiline styles are not held in a symbol table but in the named objects
                    // dictionary under the key ACAD_MLINESTYLE; the code relies on that entry
                    // being present.
                    DBDictionary sub = (DBDictionary)Tx.GetObject(mLineStyleList.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);
                    // Add text

                    acText = new DBText();

                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Multiline styles:"; 
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);

                    acText.Linetype = "ByLayer";

                    pasteInitial = pasteInitial.Add(horisontalMove);

                    // Step through and list each multiline style.
                    foreach (DBDictionaryEntry item in sub)
                    {
                        // The dictionary key is the style name, and item.Value below holds the
                        // style's ObjectId.
                        string mLineStyle = item.m_key;

                        pasteInitial = pasteInitial.Add(verticalMove);

                        // Add text
                        acText = new DBText();

                        acText.Layer = "0";
                        acText.LineWeight = LineWeight.ByLayer; //-1;
                        acText.ColorIndex = 256;

                        acText.Position = pasteInitial;
                        acText.TextString = mLineStyle; 
                        acText.Height = 2.0;

                        ms.AppendEntity(acText);
                        Tx.AddNewlyCreatedDBObject(acText, true);

                        acText.Linetype = "ByLayer";


                        // Add MLine
                        Mline acMLine = new Mline();
                        // The style comes from the dictionary entry, so each sample multiline
                        // shows the style named on its row.
                        acMLine.Style = (ObjectId)item.Value;
                        acMLine.Scale = 1.0;
                        // A Z normal keeps the multiline in the XY plane, and the two appended
                        // vertices form one straight segment at the same offsets as the linetype
                        // samples.
                        acMLine.Normal = new Vector3d(0, 0, 1);
                        acMLine.AppendSegment(pasteInitial.Add(new Vector3d(30, 1.0, 0.0)));
                        acMLine.AppendSegment(pasteInitial.Add(new Vector3d(60, 1.0, 0.0)));

                        acMLine.Layer = "0";
                        acMLine.ColorIndex = 256;
                        acMLine.LineWeight = LineWeight.ByLayer;

                        ms.AppendEntity(acMLine);
                        Tx.AddNewlyCreatedDBObject(acMLine, true);

                        acMLine.Linetype = "ByLayer";


                    }


                    // TEXT STYLES
                    pasteInitial = paste.Add(new Vector3d(240.0, 0.0, 0.0));
                    // Get the text style table from the drawing.
                    TextStyleTable acTxtStylTbl = (TextStyleTable)Tx.GetObject(
                                                   acCurDb.TextStyleTableId,
                                                   OpenMode.ForRead);
                    // Add text

                    acText = new DBText();

                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Text styles:";
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);


                    acText.Linetype = "ByLayer";

                    pasteInitial = pasteInitial.Add(horisontalMove);

                    // Step through and list each text style table record.
                    foreach (ObjectId acObjId in acTxtStylTbl)
                    {
                        TextStyleTableRecord acTxtStylTblRec = (TextStyleTableRecord)Tx.GetObject(acObjId, OpenMode.ForRead);

                        // Records with an empty name get no row and do not move the write
                        // position, so the list stays without gaps.
                        if (acTxtStylTblRec.Name.Length > 0)
                        {
                            pasteInitial = pasteInitial.Add(verticalMove);

                            // Add text
                            acText = new DBText();

                            acText.Layer = "0";
                            acText.LineWeight = LineWeight.ByLayer; //-1;
                            acText.ColorIndex = 256;

                            acText.Position = pasteInitial;
                            acText.TextString = acTxtStylTblRec.Name;
                            // The name is written in the text style it names, so each row previews
                            // that style's font.
                            acText.TextStyleId = acObjId;
                            acText.Height = 2.0;

                            ms.AppendEntity(acText);
                            Tx.AddNewlyCreatedDBObject(acText, true);


                            acText.Linetype = "Bylayer";


                        }
                    }


                    // BLOCKS
                    pasteInitial = paste.Add(new Vector3d(320.0, 0.0, 0.0));
                    // Add text

                    acText = new DBText();

                    acText.Layer = "0";
                    acText.LineWeight = LineWeight.ByLayer; //-1;
                    acText.ColorIndex = 256;

                    acText.Position = pasteInitial;
                    acText.TextString = "Blocks:"; 
                    acText.Height = 3.0;

                    ms.AppendEntity(acText);
                    Tx.AddNewlyCreatedDBObject(acText, true);


                    acText.Linetype = "ByLayer";

                    // Indents the rows under the Blocks heading, starting from the x offset of
                    // 320.
                    pasteInitial = pasteInitial.Add(horisontalMove);

                    // Step through the Block table record


                    foreach (ObjectId acObjId in acBlkTbl)
                    {
                        BlockTableRecord acBlkTblRec = (BlockTableRecord)Tx.GetObject(acObjId, OpenMode.ForRead);

                        // Model space and paper space layouts are skipped; every other block
                        // definition gets a name row and a sample reference.
                        if (!acBlkTblRec.IsLayout)
                        {

                            pasteInitial = pasteInitial.Add(verticalMove);

                            // Add text
                            acText = new DBText();

                            acText.Layer = "0";
                            acText.LineWeight = LineWeight.ByLayer; //-1;
                            acText.ColorIndex = 256;

                            acText.Position = pasteInitial;
                            acText.TextString = acBlkTblRec.Name; 
                            acText.Height = 2.0;

                            ms.AppendEntity(acText);
                            Tx.AddNewlyCreatedDBObject(acText, true);


                            acText.Linetype = "Bylayer";


                            // INSERT BLOCK REFERENCE
                            BlockReference acBlkRef = new BlockReference(pasteInitial.Add(new Vector3d(30.0, 1.0, 0.0)), acObjId);
                            // The reference is inserted 30 units right and 1 up from its row, at
                            // unit scale, so it appears at the block's defined size.
                            acBlkRef.ScaleFactors = new Scale3d(1.0, 1.0, 1.0);

                            acBlkRef.Layer = "0";
                            acBlkRef.ColorIndex = 256;
                            acBlkRef.LineWeight = LineWeight.ByLayer;

                            ms.AppendEntity(acBlkRef);
                            Tx.AddNewlyCreatedDBObject(acBlkRef, true);
                            // The reference is already in model space and registered with the
                            // transaction before the attribute call below, which receives the
                            // transaction and the block definition.
                            acBlkRef.Linetype = "ByLayer";



                            // IF THERE IS ATTRIBUTE - ADD THE ATTRIBUTE
#pragma warning disable CS0618
                            acBlkRef.NewBlockRefAppendAttribFromBlockDef(Tx, acBlkTblRec);
#pragma warning restore CS0618

                        }
                    }
                }

                // Commits all legend entities at once; the user's prompt status never causes an
                // abort.
                Tx.Commit();
            }

        }


        // 22.05.04
        public void AttribRefRotation0()
        {
            // https://help.autodesk.com/view/OARX/2021/ENU/?guid=GUID-C0C209CC-9FDE-4FA2-940A-6794A161DAE9
            // ** Docs are outdated **
            // They ask for Attribute, not the AttributeReference!!!!!!!!!!!
            // Use CTRL+Z to get previous rotation

            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
            {
                PromptNestedEntityOptions opt = new PromptNestedEntityOptions("\nParink bloko atributą, kurio posukimo kampą nustatysi į 0°: ");
                // A nested pick lets the user choose an entity inside a block reference, so the
                // returned id can be an attribute reference rather than the insert holding it.
                PromptNestedEntityResult res = ed.GetNestedEntity(opt);

                if (res.Status == PromptStatus.OK)
                {
                    Entity nestedEnt = Tx.GetObject(res.ObjectId, OpenMode.ForRead) as Entity;

                    // The DXF class name of an attribute reference is "ATTRIB", so only a picked
                    // attribute reference is changed; any other entity leaves the drawing
                    // untouched.
                    string dxfName = res.ObjectId.ObjectClass.DxfName;
                    // https://forums.autodesk.com/t5/net/what-is-the-dxfname-for-a-text/m-p/7140219
                    if (dxfName == "ATTRIB")
                    {
                        AttributeReference objAttribRef = Tx.GetObject(res.ObjectId, OpenMode.ForWrite) as AttributeReference; //Attribute doesn't work
                        // Rotation is in radians, and 0 lines the attribute text up with the X
                        // axis of its coordinate system.
                        objAttribRef.Rotation = 0.0;
                    }
                }


                // Committed whether or not an attribute was picked, as nothing is changed
                // otherwise.
                Tx.Commit();
            }

        }


        /// <summary>
        /// Lets the user select block references and passes them, with a transaction that stays
        /// open, to a modal dialog; the changes made through that transaction are committed only
        /// after the dialog closes.
        /// </summary>
        public void BlockAttribRefEditor()
        {
            // https://knowledge.autodesk.com/support/autocad/learn-explore/caas/CloudHelp/cloudhelp/2017/ENU/AutoCAD-DotNet/files/GUID-C8F97234-785A-4B93-9B81-F71E1F218101-htm.html

            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;

            Database acCurDb = acDoc.Database;

            using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
            {
                // https://help.autodesk.com/view/OARX/2019/ENU/?guid=GUID-6906D324-FEBF-4ED9-90E9-DDD11D7C6AF2
                // Create filter string
                TypedValue[] acTypValAr = new TypedValue[1];
                // DXF group 0 is the entity type, so "INSERT" limits the selection to block
                // references.
                acTypValAr.SetValue(new TypedValue(0, "INSERT"), 0);


                PromptSelectionOptions selection = new PromptSelectionOptions();
                selection.MessageForAdding = "\nParink blokus (įvesk _ALL visiems): ";
                SelectionFilter flt = new SelectionFilter(acTypValAr);

                // The filter also applies when the user types _ALL, so only block references are
                // ever returned.
                PromptSelectionResult res = ed.GetSelection(selection,flt);

                if (res.Status == PromptStatus.OK)
                {
                    // https://help.autodesk.com/view/OARX/2019/ENU/?guid=GUID-98C83928-F834-4B6E-BB8F-91EFC15EC2FC
                    MyClasses.BlockAttribRefEditor.Dlg_BlockAttribRefEditor dlg = new MyClasses.BlockAttribRefEditor.Dlg_BlockAttribRefEditor(res.Value, Tx);

                    // ShowModalWindow blocks until the dialog closes, so Tx stays open for the
                    // whole editing session, with the main window as owner.
                    Bricscad.ApplicationServices.Application.ShowModalWindow(Bricscad.ApplicationServices.Application.MainWindow.Handle, dlg, true);

                }

                // Committed on any prompt status, so whatever the dialog changed through Tx is
                // kept.
                Tx.Commit();
            }

        }


        // 2024.04.15. Somthing that was in Acad2Lt
        public void Create3x09File()
        {
            // The document manager is kept because a new drawing is opened and made active later.
            DocumentCollection acDocMgr = Bricscad.ApplicationServices.Application.DocumentManager;
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            // Create filter string
            TypedValue[] acTypValAr = new TypedValue[12];
            // The filter reads as entity type INSERT AND a block name equal to any one of the nine
            // names between the "<OR" and "OR>" markers.
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3109"), 2);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3209"), 3);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3309"), 4);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3409"), 5);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3509"), 6);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3609"), 7);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3709"), 8);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3809"), 9);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3909"), 10);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 11);

            PromptSelectionOptions opt = new PromptSelectionOptions();
            opt.MessageForAdding = "\nParink EO „Šulinį / kamerą aprašantis taškas“ (įvesk _ALL visiems): ";
            SelectionFilter flt = new SelectionFilter(acTypValAr);

            // Only references to the nine listed block names can be selected, including when _ALL
            // is typed.
            PromptSelectionResult res = ed.GetSelection(opt, flt);

            if (res.Status == PromptStatus.OK)
            {

                // Groups insertion points by block name, each key holding its references'
                // positions in selection order.
                Dictionary<string, Point3dCollection> dicBlkToPoint = new Dictionary<string, Point3dCollection>();

                // This transaction only reads positions; it is committed before the new drawing is
                // created.
                using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
                {

                    foreach (SelectedObject so in res.Value)
                    {

                        BlockReference acBlkRef = Tx.GetObject(so.ObjectId, OpenMode.ForRead) as BlockReference;

                        // 2 variables for the dictionary
                        string acBlkName = acBlkRef.Name;

                        // Check if the block name already exists in the dictionary
                        if (!dicBlkToPoint.ContainsKey(acBlkName))
                        {
                            // If it is not, then create a new key with empty value
                            dicBlkToPoint.Add(acBlkName, new Point3dCollection());
                        }
                        // Two selected 3109 references and one 3509 give {"3109": [p1, p2],
                        // "3509": [p3]}.
                        dicBlkToPoint[acBlkName].Add(acBlkRef.Position);
                    }

                    Tx.Commit();
                }






                // http://help.autodesk.com/view/ACD/2013/ENU/?guid=GUID-56161481-D3B1-4ED2-A883-870EB879F65C
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                //# https://stackoverflow.com/questions/26527861/how-to-get-dir-of-opened-file
                dlg.InitialDirectory = Path.GetDirectoryName(acDoc.Name); // Use current value for initial dir //

                DateTime currentDate = DateTime.Now;

                // Default file name offered in the save dialog, which lists only .dwg files.
                dlg.FileName = "3x09_tiiis_rezervavimui";
                dlg.Filter = "Brėžinys|*.dwg";
                dlg.Title = "Šulinių numerių rezervavimo EDR";

                // Show save file dialog box
                Nullable<bool> result = dlg.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    // Save the file 
                    // https://help.autodesk.com/view/OARX/2019/ENU/?guid=GUID-A72E3390-7A62-457C-A7CF-D028CEE401B7

                    using (Database acSrcDb = new Database(true, true))
                    {
                        // Save acDocSrc
                        acSrcDb.SaveAs(dlg.FileName, Teigha.DatabaseServices.DwgVersion.Current);
                    }

                    // The empty drawing saved to the chosen path just above is reopened as a
                    // document, with false opening it for writing rather than read-only, so it can
                    // be locked and edited.
                    acDoc = acDocMgr.Open(dlg.FileName, false);
                    acDocMgr.MdiActiveDocument = acDoc; // Not important

                    acCurDb = acDoc.Database; // Change the DB, as CreateCardBlockDef uses HostApplicationServices.WorkingDatabase
                    HostApplicationServices.WorkingDatabase = acCurDb;

                    // Counts the references created, which equals the total number of positions
                    // collected.
                    int acIntQty = 0;

                    // The document lock is needed because this command edits a document other than
                    // the one it was started from.
                    using (DocumentLock documentLock = acDoc.LockDocument())
                    using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
                    {

                        // Get the block table from the drawing
                        BlockTable acBlkTbl = Tx.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                        // Open the Block table record Model space for write
                        BlockTableRecord acBlkTblRec = Tx.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                            OpenMode.ForWrite) as BlockTableRecord;
                        // The coordinate system setup is applied once, before any block is placed.
                        MyExtensions.SetCoordinateSystemLKS94(acCurDb, Tx);

                        foreach (string dicKey in dicBlkToPoint.Keys)
                        {
                            foreach (Point3d acPnt3d in dicBlkToPoint[dicKey])
                            {
                                // 21.10.25 - the same code in DwgFunctions
                                acIntQty++;
                                // Called once per point with the block name as key; the returned
                                // id is the definition the new reference is built from.
                                ObjectId acObjIdPoly = MyExtensions.CreateCardBlockDef(acCurDb, Tx, dicKey);
                                // Place the block reference onto the layer
                                BlockReference acBlkRef = new BlockReference(acPnt3d, acObjIdPoly);
                                // The layer named after the block is prepared first, since setting
                                // Layer by name requires that layer to exist in this drawing.
                                MyExtensions.SetLayer(acCurDb, Tx, dicKey);
                                acBlkRef.Layer = dicKey;

                                // Positions are copied unchanged, so the new references sit at the
                                // same coordinates as the selected ones in the source drawing.
                                acBlkTblRec.AppendEntity(acBlkRef);
                                Tx.AddNewlyCreatedDBObject(acBlkRef, true);
                            }
                        }

                        Tx.Commit();
                    }

                    // Reports how many references were placed in the new drawing.
                    string acStrMsg = $"Rasta EO „Šulinį / kamerą aprašantis taškas“: {acIntQty} vnt. ";
                    System.Windows.Forms.MessageBox.Show(acStrMsg);

                    // The zoom-extents string is queued in the newly opened document and runs
                    // after this method returns; the leading "._" calls the built-in command by
                    // its English name.
                    acDoc.SendStringToExecute("._zoom\ne\n", true, false, false);

                }
            }
        }

    }
}
