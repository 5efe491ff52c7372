/*
 * Provides drawing commands that work on the active ZwCAD document. One command draws a legend in
 * model space that lists layers, linetypes, multiline styles, text styles and non-layout block
 * definitions, with a sample next to each name. Two commands let the user edit block attribute
 * references. The last command gathers the insertion points of chosen point blocks by block name
 * and places them into a newly saved drawing. Every method opens at least one transaction and
 * commits it unconditionally, so a cancelled prompt commits an empty transaction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void DrawingStructure()
        {
            // Everything is drawn from one picked point. Five columns start 0, 80, 160, 240 and
            // 320 units to its right, each with a header of height 3 and rows of height 2. For a
            // pick at (100,200), the Layers header sits at (100,200), the first layer name at
            // (105,195) and the second at (105,190).
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            Editor editor = document.Editor;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Model space is opened for write because every header, name, sample line,
                // multiline and block reference is appended to it.
                BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                Point3d mainTextPosition = Point3d.Origin;
                PromptPointOptions promptPointOptions = new PromptPointOptions("\nRodyk tašką: ");
                PromptPointResult result = editor.GetPoint(promptPointOptions);
                // On cancel nothing is drawn, but the commit below still runs.
                if (result.Status == PromptStatus.OK)
                {
                    mainTextPosition = result.Value;
                    // ObjectPosition acts as a moving cursor. It is reset to an offset from the
                    // picked point at the start of each column, so a long column never shifts the
                    // headers that follow it.
                    Point3d ObjectPosition = new Point3d(mainTextPosition.X, mainTextPosition.Y, mainTextPosition.Z);
                    // vrtShift moves the cursor one row down by 5 units, and hzShift indents the
                    // entries 5 units to the right of their header.
                    Vector3d vrtShift = new Vector3d(0.0, -5, 0.0);
                    Vector3d hzShift = new Vector3d(5.0, 0.0, 0.0);
                    // Layers
                    LayerTable layerTable = transaction.GetObject(database.LayerTableId, OpenMode.ForRead) as LayerTable;
                    DBText dbText1 = new DBText();
                    dbText1.Layer = "0";
                    dbText1.LineWeight = LineWeight.ByLayer;
                    // Colour index 256 means ByLayer, so each entity takes its colour from its
                    // layer.
                    dbText1.ColorIndex = 256;
                    dbText1.Position = ObjectPosition;
                    dbText1.TextString = "Layers:";
                    dbText1.Height = 3.0;
                    blockTableRecord.AppendEntity(dbText1);
                    // The entity is registered with the transaction right after it is appended to
                    // model space, and only then is its linetype set.
                    transaction.AddNewlyCreatedDBObject(dbText1, true);
                    dbText1.Linetype = "ByLayer";
                    ObjectPosition = ObjectPosition.Add(hzShift);
                    foreach (ObjectId objectId in layerTable)
                    {
                        LayerTableRecord layerTableRecord = transaction.GetObject(objectId, OpenMode.ForRead, false) as LayerTableRecord;
                        ObjectPosition = ObjectPosition.Add(vrtShift);
                        dbText1 = new DBText();
                        // Each layer name is placed on the layer it names through LayerId, so the
                        // text shows that layer's colour and linetype.
                        dbText1.LayerId = objectId;
                        dbText1.LineWeight = LineWeight.ByLayer;
                        dbText1.ColorIndex = 256;
                        dbText1.Position = ObjectPosition;
                        dbText1.TextString = layerTableRecord.Name;
                        dbText1.Height = 2.0;
                        blockTableRecord.AppendEntity(dbText1);
                        transaction.AddNewlyCreatedDBObject(dbText1, true);
                        dbText1.Linetype = "ByLayer";
                    }
                    // The Linetypes column starts 80 units to the right of the picked point,
                    // whatever number of layers was listed.
                    ObjectPosition = mainTextPosition.Add(new Vector3d(80, 0, 0));
                    // Linetypes
                    LinetypeTable linetypeTable = transaction.GetObject(database.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                    dbText1 = new DBText();
                    dbText1.Layer = "0";
                    dbText1.LineWeight = LineWeight.ByLayer;
                    dbText1.ColorIndex = 256;
                    dbText1.Position = ObjectPosition;
                    dbText1.TextString = "Linetypes:";
                    dbText1.Height = 3.0;
                    blockTableRecord.AppendEntity(dbText1);
                    transaction.AddNewlyCreatedDBObject(dbText1, true);
                    dbText1.Linetype = "ByLayer";
                    ObjectPosition = ObjectPosition.Add(hzShift);
                    foreach (ObjectId objectId in linetypeTable)
                    {
                        LinetypeTableRecord linetypeTableRecord = transaction.GetObject(objectId, OpenMode.ForRead, false) as LinetypeTableRecord;
                        ObjectPosition = ObjectPosition.Add(vrtShift);
                        dbText1 = new DBText();
                        dbText1.Layer = "0";
                        dbText1.LineWeight = LineWeight.ByLayer;
                        dbText1.ColorIndex = 256;
                        dbText1.Position = ObjectPosition;
                        dbText1.TextString = linetypeTableRecord.Name;
                        dbText1.Height = 2.0;
                        blockTableRecord.AppendEntity(dbText1);
                        transaction.AddNewlyCreatedDBObject(dbText1, true);
                        dbText1.Linetype = "ByLayer";
                        // The sample line runs from 30 to 60 units right of the name, 1 unit above
                        // the text position. Its linetype is set to the record being listed, so
                        // each row shows its own linetype.
                        Line line1 = new Line(ObjectPosition.Add(new Vector3d(30, 1.0, 0.0)), ObjectPosition.Add(new Vector3d(60, 1.0, 0.0)));
                        line1.Layer = "0";
                        line1.ColorIndex = 256;
                        line1.LineWeight = LineWeight.ByLayer;
                        blockTableRecord.AppendEntity(line1);
                        transaction.AddNewlyCreatedDBObject(line1, true);
                        line1.LinetypeId = objectId;
                    }
                    // Mulitilines
                    ObjectPosition = mainTextPosition.Add(new Vector3d(160, 0, 0));
                    dbText1 = new DBText();
                    dbText1.Layer = "0";
                    dbText1.LineWeight = LineWeight.ByLayer;
                    dbText1.ColorIndex = 256;
                    dbText1.Position = ObjectPosition;
                    dbText1.TextString = "Multiline styles:";
                    dbText1.Height = 3.0;
                    blockTableRecord.AppendEntity(dbText1);
                    transaction.AddNewlyCreatedDBObject(dbText1, true);
                    dbText1.Linetype = "ByLayer";
                    ObjectPosition = ObjectPosition.Add(hzShift);
                    // Multiline styles do not have a symbol table. They are read from the named
                    // objects dictionary under the ACAD_MLINESTYLE key.
                    DBDictionary multilineStyleTable = transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                    DBDictionary multilineStylesCollection = transaction.GetObject(multilineStyleTable.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead) as DBDictionary;
                    foreach (DBDictionaryEntry multilinestyle in multilineStylesCollection)
                    {
                        // The entry key is used as the displayed name, and the entry Value is cast
                        // to the style ObjectId below.
                        string multilinestyleName = multilinestyle.m_key;
                        ObjectPosition = ObjectPosition.Add(vrtShift);
                        dbText1 = new DBText();
                        dbText1.Layer = "0";
                        dbText1.LineWeight = LineWeight.ByLayer;
                        dbText1.ColorIndex = 256;
                        dbText1.Position = ObjectPosition;
                        dbText1.TextString = multilinestyleName;
                        dbText1.Height = 2.0;
                        blockTableRecord.AppendEntity(dbText1);
                        transaction.AddNewlyCreatedDBObject(dbText1, true);
                        dbText1.Linetype = "ByLayer";
                        // A two-vertex multiline at scale 1 with a +Z normal is drawn in the
                        // selected style, over the same 30 to 60 unit span used by the linetype
                        // samples.
                        Mline mline = new Mline();
                        mline.Style = (ObjectId)multilinestyle.Value;
                        mline.Scale = 1.0;
                        mline.Normal = new Vector3d(0.0, 0.0, 1.0);
                        mline.AppendSegment(ObjectPosition.Add(new Vector3d(30, 1.0, 0.0)));
                        mline.AppendSegment(ObjectPosition.Add(new Vector3d(60, 1.0, 0.0)));
                        mline.Layer = "0";
                        mline.ColorIndex = 256;
                        mline.LineWeight = LineWeight.ByLayer;
                        blockTableRecord.AppendEntity(mline);
                        transaction.AddNewlyCreatedDBObject(mline, true);
                        mline.Linetype = "ByLayer";
                    }
                    // Text styles
                    ObjectPosition = mainTextPosition.Add(new Vector3d(240, 0, 0));
                    TextStyleTable textStyleTable = transaction.GetObject(database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    dbText1 = new DBText();
                    dbText1.Layer = "0";
                    dbText1.LineWeight = LineWeight.ByLayer;
                    dbText1.ColorIndex = 256;
                    dbText1.Position = ObjectPosition;
                    dbText1.TextString = "Text styles:";
                    dbText1.Height = 3.0;
                    blockTableRecord.AppendEntity(dbText1);
                    transaction.AddNewlyCreatedDBObject(dbText1, true);
                    dbText1.Linetype = "ByLayer";
                    ObjectPosition = ObjectPosition.Add(hzShift);
                    foreach (ObjectId objectId in textStyleTable)
                    {
                        TextStyleTableRecord textStyleTableRecord = transaction.GetObject(objectId, OpenMode.ForRead) as TextStyleTableRecord;
                        // Records with an empty name are skipped without moving the cursor, so
                        // they leave no blank row.
                        if (textStyleTableRecord.Name.Length > 0)
                        {
                            ObjectPosition = ObjectPosition.Add(vrtShift);
                            dbText1 = new DBText();
                            dbText1.Layer = "0";
                            dbText1.LineWeight = LineWeight.ByLayer;
                            dbText1.ColorIndex = 256;
                            dbText1.Position = ObjectPosition;
                            dbText1.TextString = textStyleTableRecord.Name;
                            // Each name is drawn in its own text style, so the row previews that
                            // style's font.
                            dbText1.TextStyleId = objectId;
                            dbText1.Height = 2.0;
                            blockTableRecord.AppendEntity(dbText1);
                            transaction.AddNewlyCreatedDBObject(dbText1, true);
                            dbText1.Linetype = "Bylayer";
                        }
                    }
                    // Block definitions
                    ObjectPosition = mainTextPosition.Add(new Vector3d(320, 0, 0));
                    dbText1 = new DBText();
                    dbText1.Layer = "0";
                    dbText1.LineWeight = LineWeight.ByLayer;
                    dbText1.ColorIndex = 256;
                    dbText1.Position = ObjectPosition;
                    dbText1.TextString = "Blocks:";
                    dbText1.Height = 3.0;
                    blockTableRecord.AppendEntity(dbText1);
                    transaction.AddNewlyCreatedDBObject(dbText1, true);
                    dbText1.Linetype = "ByLayer";
                    ObjectPosition = ObjectPosition.Add(hzShift);
                    // The model and paper space records are excluded by IsLayout, and every other
                    // block table record gets a row.
                    foreach (ObjectId objectId in blockTable)
                    {
                        BlockTableRecord blockTableRecord1 = transaction.GetObject(objectId, OpenMode.ForRead) as BlockTableRecord;
                        if (!blockTableRecord1.IsLayout)
                        {
                            ObjectPosition = ObjectPosition.Add(vrtShift);
                            dbText1 = new DBText();
                            dbText1.Layer = "0";
                            dbText1.LineWeight = LineWeight.ByLayer;
                            dbText1.ColorIndex = 256;
                            dbText1.Position = ObjectPosition;
                            dbText1.TextString = blockTableRecord1.Name;
                            dbText1.Height = 2.0;
                            blockTableRecord.AppendEntity(dbText1);
                            transaction.AddNewlyCreatedDBObject(dbText1, true);
                            dbText1.Linetype = "Bylayer";
                            // A reference to the listed block is inserted 30 units right and 1
                            // unit up at unit scale. Blocks taller than the 5-unit row spacing
                            // overlap neighbouring rows.
                            BlockReference blockReference = new BlockReference(ObjectPosition.Add(new Vector3d(30.0, 1.0, 0.0)), objectId);
                            blockReference.ScaleFactors = new Scale3d(1.0, 1.0, 1.0);
                            blockReference.Layer = "0";
                            blockReference.ColorIndex = 256;
                            blockReference.LineWeight = LineWeight.ByLayer;
                            blockTableRecord.AppendEntity(blockReference);
                            transaction.AddNewlyCreatedDBObject(blockReference, true);
                            blockReference.Linetype = "ByLayer";
                            // The helper is called only after the reference has been added to
                            // model space and to the transaction. It receives the new reference,
                            // the database and the definition being listed.
                            MyExtensions.NewBlockRefAppendAttribFromBlockDef(blockReference, database, blockTableRecord1);
                        }
                    }
                }
                // The commit is outside the prompt check, so it runs whether or not a point was
                // picked.
                transaction.Commit();
            }
        }
        public void AttribRefRotation0()
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            Editor editor = document.Editor;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                // Nested picking lets the user select an attribute inside a block reference
                // directly, without exploding the block.
                PromptNestedEntityOptions promptNestedEntityOptions = new PromptNestedEntityOptions("\nParink bloko atributą, kurio posukimo kampą nustatysi į 0°: ");
                PromptNestedEntityResult promptNestedEntityResult = editor.GetNestedEntity(promptNestedEntityOptions);
                if (promptNestedEntityResult.Status == PromptStatus.OK)
                {
                    Entity entity = transaction.GetObject(promptNestedEntityResult.ObjectId, OpenMode.ForRead) as Entity;
                    // The DXF class name is checked so that picks of other nested entities, such
                    // as lines inside the block, leave the drawing unchanged.
                    string sClassname = entity.ObjectId.ObjectClass.DxfName;
                    if (sClassname == "ATTRIB")
                    {
                        // The object was opened for read only to test its class. It is opened
                        // again for write only once it is known to be an attribute reference.
                        AttributeReference attRef = transaction.GetObject(promptNestedEntityResult.ObjectId, OpenMode.ForWrite) as AttributeReference;
                        // Rotation is in radians, so 0.0 makes the attribute horizontal in its own
                        // coordinate system.
                        attRef.Rotation = 0.0;
                    }
                }
                transaction.Commit();
            }
        }
        public void BlockAttribRefEditor()
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            Editor editor = document.Editor;
            Database database = document.Database;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                // The filter limits selection to block references (INSERT entities), and typing
                // _ALL selects all of them.
                TypedValue[] filterList = new TypedValue[1];
                filterList.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                PromptSelectionOptions promptSelectionOptions = new PromptSelectionOptions();
                promptSelectionOptions.MessageForAdding = "\nParink blokus (įvesk _ALL visiems): ";
                SelectionFilter selectionFilter = new SelectionFilter(filterList);
                PromptSelectionResult promptSelectionResult = editor.GetSelection(promptSelectionOptions, selectionFilter);
                if (promptSelectionResult.Status == PromptStatus.OK)
                {  
                    // The dialog receives the selection set and the still-open transaction.
                    // Because the window is modal, the commit below runs only after the dialog
                    // closes, and it keeps whatever the dialog changed through that transaction.
                    MyClasses.BlockAttribRefEditor.Dlg_BlockAttribRefEditor dlg_BlockAttribRefEditor = new MyClasses.BlockAttribRefEditor.Dlg_BlockAttribRefEditor(promptSelectionResult.Value, transaction);
                    Application.ShowModalWindow(Application.MainWindow.Handle, dlg_BlockAttribRefEditor, true);
                }
                transaction.Commit();
            }
        }
        // Works on: ZwCAD
        public void Create3x09File()
        {
            // Reads the positions of the chosen point blocks in the current drawing and closes
            // that transaction. It then creates and saves an empty DWG, opens it as the active
            // document, and inserts one reference per collected point onto a layer named after its
            // block. The work is ordered this way so that the source data is fully read before the
            // active document changes.
            DocumentCollection documents = Application.DocumentManager;
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database source_database = document.Database;
            Editor editor = document.Editor;
            // The array holds 12 entries: the INSERT type, the opening <OR, nine block names from
            // 3109 to 3909 and the closing OR>. A reference matches when it is an INSERT and its
            // name equals any one of the nine names.
            TypedValue[] filterList = new TypedValue[12];
            filterList.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
            filterList.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 1);
            filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "3109"), 2);
            filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "3209"), 3);
            filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "3309"), 4);
            filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "3409"), 5);
            filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "3509"), 6);
            filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "3609"), 7);
            filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "3709"), 8);
            filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "3809"), 9);
            filterList.SetValue(new TypedValue((int)DxfCode.BlockName, "3909"), 10);
            filterList.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 11);
            PromptSelectionOptions selOpts = new PromptSelectionOptions();
            selOpts.MessageForAdding = "\nParink EO „Šulinį / kamerą aprašantis taškas“ (įvesk _ALL visiems): ";
            SelectionFilter selFilter = new SelectionFilter(filterList);
            PromptSelectionResult selResult = editor.GetSelection(selOpts, selFilter);
            if (selResult.Status == PromptStatus.OK)
            {
                // Points are grouped by block name, and the first reference with a given name
                // creates that name's list. For example, picking two 3109 blocks and one 3509
                // block gives {"3109":[p1,p2], "3509":[p3]}.
                Dictionary<string, Point3dCollection> sblocks = new Dictionary<string, Point3dCollection>();
                // This transaction only reads, and it is committed before the new drawing is
                // created or opened.
                using (Transaction transaction = source_database.TransactionManager.StartTransaction())
                {
                    foreach (SelectedObject selectedObject in selResult.Value)
                    {
                        BlockReference blockRef = transaction.GetObject(selectedObject.ObjectId, OpenMode.ForRead) as BlockReference;
                        string blkName = blockRef.Name;
                        if (!sblocks.ContainsKey(blkName))
                        {
                            sblocks.Add(blkName, new Point3dCollection());
                        }
                        sblocks[blkName].Add(blockRef.Position);
                    }
                    transaction.Commit();
                }
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                // The save dialog starts in the folder of the current drawing's path.
                saveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(document.Name);
                DateTime dateTime = System.DateTime.Now;
                saveFileDialog.FileName = "3x09_tiiis_rezervavimui";
                saveFileDialog.Filter = "Brėžinys|*.dwg";
                saveFileDialog.Title = "Šulinių numerių rezervavimo EDR";
                // ShowDialog returns a nullable bool, so comparing it to true treats both cancel
                // and null as no save.
                if (saveFileDialog.ShowDialog() == true)
                {
                    // A new database with default contents is saved in AC1027 DWG format and
                    // disposed immediately. The file on disk is what gets opened next.
                    using (Database database = new Database(true, true))
                    {
                        database.SaveAs(saveFileDialog.FileName, DwgVersion.AC1027);
                    }
                    // The file is opened for editing rather than read-only and is made the active
                    // document. It is also set as the working database so that helpers relying on
                    // the working database act on the new file.
                    document = documents.Open(saveFileDialog.FileName, false);
                    documents.MdiActiveDocument = document;
                    Database database1 = document.Database;
                    HostApplicationServices.WorkingDatabase = database1;
                    int coordinateCounter = 0;
                    // The new document is locked before editing because it is not the document
                    // that was active when the command started.
                    using (DocumentLock documentLock = document.LockDocument())
                    using (Transaction transaction = database1.TransactionManager.StartTransaction())
                    {
                        BlockTable blockTable = transaction.GetObject(database1.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                        BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        // The coordinate system is set up in the new drawing before any references
                        // are added.
                        MyExtensions.SetCoordinateSystemLKS94(database1, transaction);
                        foreach (string key in sblocks.Keys)
                        {
                            foreach (Point3d point3D in sblocks[key])
                            {
                                // The counter is incremented once per inserted point across all
                                // names, so it equals the total number of selected references.
                                coordinateCounter++;
                                // The definition helper is called once for every point, not once
                                // per name, and always with the block name as its key.
                                ObjectId btrId = MyExtensions.CreateCardBlockDef(database1, transaction, key);
                                BlockReference blockReference = new BlockReference(point3D, btrId);
                                // A layer named after the block is set up for each point, and the
                                // reference is then placed on that layer.
                                MyExtensions.SetLayer(database1, transaction, key, 7, "ByLayer", -3, "", false, false);
                                blockReference.Layer = key;
                                blockTableRecord.AppendEntity(blockReference);
                                transaction.AddNewlyCreatedDBObject(blockReference, true);
                            }
                        }
                        transaction.Commit();
                    }
                    // The count is reported only after the second transaction has committed.
                    string msgCoordinateCounter = "Rasta EO „Šulinį / kamerą aprašantis taškas“: " + coordinateCounter.ToString() + " vnt. ";
                    System.Windows.Forms.MessageBox.Show(msgCoordinateCounter);
                    // The zoom-extents command is queued on the new document and runs after this
                    // method returns. The leading period and underscore call the built-in English
                    // command name.
                    document.SendStringToExecute("._zoom\ne\n", true, false, false);
                }
            }
        }
    } 
}
