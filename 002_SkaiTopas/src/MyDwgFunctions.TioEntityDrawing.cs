/*
 * Interactive BricsCAD commands for one partial class. They pick entities through prompts, look up
 * each object's row in the TIO table by its code, and edit the active document's database inside a
 * transaction. Draw_TIO_entity dispatches on the row's geometric kind and on the shared
 * MyCommands.DrawingMode flag, which DrawingMode_Draw and DrawingMode_Change set: when true it
 * draws new objects, when false it changes existing ones. Both CreateEditObjectData overloads
 * check that the picked entity's class fits the row's kind before opening a modal dialog. Other
 * commands reassign layers and linetypes over model space, interpolate between height-point blocks
 * at a fixed step, and convert or fit polylines.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using System;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Asks for one base block, then a set of target blocks, both under the same block-name
        /// filter. It calls Interpolate once per target, each time paired with the base, using the
        /// step Laiptas, and all output goes to the current space. The single transaction is
        /// committed on every path. A cancelled first prompt has written nothing by then, while a
        /// cancelled second prompt still keeps the results layer set up below.
        /// </summary>
        private void TI(double Laiptas)
        {
            Document acActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Database acDB = acActiveDocument.Database;
            Editor acEd = acActiveDocument.Editor;

            using (Transaction acTrans = acDB.TransactionManager.StartTransaction())
            {
                PromptSelectionOptions prPSOptions1 = new PromptSelectionOptions();
                prPSOptions1.MessageForAdding = "\nParink aukščio tašką: ";
                prPSOptions1.SingleOnly = true;

                // The array length must equal the filled slots: one opening operator, 30 names and
                // one closing operator make 32. To add a name, grow the array and move the closing
                // "OR>" to the new last index, since SetValue beyond the bounds throws
                // IndexOutOfRangeException.
                TypedValue[] acTypValAr = new TypedValue[32];
                // The "<OR" ... "OR>" bracket makes the filter accept an entity whose block name
                // matches any one of the listed names, not all of them at once.
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "1107"), 1);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "1108"), 2);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "2131"), 3);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "2132"), 4);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "2133"), 5);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "2134"), 6);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "2675"), 7);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "2676"), 8);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3151"), 9);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3221"), 10);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3251"), 11);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3321"), 12);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3351"), 13);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3421"), 14);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3451"), 15);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3521"), 16);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3533"), 17);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3551"), 18);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3621"), 19);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3630"), 20);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3651"), 21);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3721"), 22);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3730"), 23);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3751"), 24);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3770"), 25);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3771"), 26);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3851"), 27);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3921"), 28);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3951"), 29);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.BlockName, "3994"), 30);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 31);
                // The same filter object is reused for the second prompt, so base and targets come
                // from the same set of block names.
                SelectionFilter acSelFtrAr = new SelectionFilter(acTypValAr);

                // SingleOnly ends the prompt after one pick, so on OK the set holds exactly one
                // item and index 0 below is that base block.
                PromptSelectionResult psres = acEd.GetSelection(prPSOptions1, acSelFtrAr);
                if (psres.Status == PromptStatus.OK)
                {
                    // This runs only after the base block is picked, so Esc at the first prompt
                    // leaves the layer table untouched.
                    MyExtensions.SetLayer(acDB, acTrans, "_interpoliacija", 2, "continuous", (int)LineWeight.ByLineWeightDefault, "Laikinas sluoksnis interpoliavimo tarp aukščio taškų rezultatams saugoti", false, false);

                    SelectionSet acSSet = psres.Value;
                    // The direct cast to BlockReference depends on the filter letting through only
                    // entities that carry one of the listed block names.
                    BlockReference selpr = (BlockReference)acTrans.GetObject(acSSet[0].ObjectId, OpenMode.ForRead);

                    PromptSelectionOptions prPSOptions2 = new PromptSelectionOptions();
                    // The step shows up in the prompt as typed, e.g. "kas 0.5 m" when called from
                    // Interpolate05.
                    prPSOptions2.MessageForAdding = "\nParink aukščio taškus interpoliavimui (kas " + Laiptas.ToString() + " m): ";
                    prPSOptions2.SingleOnly = false;

                    PromptSelectionResult psres2 = acEd.GetSelection(prPSOptions2, acSelFtrAr);
                    if (psres2.Status == PromptStatus.OK)
                    {
                        // The current space is opened for write once and passed by ref into every
                        // Interpolate call, so each pair writes into the same record.
                        BlockTableRecord acBlkTblRec = MyExtensions.GetCurrentSpace(acDB, acTrans, OpenMode.ForWrite);

                        SelectionSet acSSet2 = psres2.Value;

                        // The base block is not removed from this set. If the user selects it
                        // again, it is paired with itself like any other target.
                        foreach (SelectedObject acSSObj in acSSet2)
                        {
                            BlockReference selpr2 = (BlockReference)acTrans.GetObject(acSSObj.ObjectId, OpenMode.ForRead);

                            Interpolate(selpr, selpr2, Laiptas, acTrans, acDB, ref acBlkTblRec);
                        }
                    }
                }
                acTrans.Commit();
            }
        }

        /// <summary>
        /// The interactive overload. It picks one entity, finds its TIO row, resolves which entity
        /// actually carries the data, and opens either the card dialog or the properties dialog. It
        /// owns its transaction and commits it after the dialog closes, or after an error message,
        /// so anything the dialogs change through acTrans is kept.
        /// </summary>
        public void CreateEditObjectData()
        {
            Document acActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Database acDB = acActiveDocument.Database;
            Editor acEd = acActiveDocument.Editor;

            using (Transaction acTrans = acDB.TransactionManager.StartTransaction())
            {
                PromptEntityOptions prPromptEntityOptions = new PromptEntityOptions("\nParink EO, kurio savybes keisi: ");
                // With AllowNone set, pressing Enter returns status None rather than OK. The whole
                // block is then skipped, and only the empty commit runs.
                prPromptEntityOptions.AllowNone = true;
                prPromptEntityOptions.SetRejectMessage("\nKlaida! Parink blokus, brūkšniavimus, polilinijas arba multilinijas!");
                // The false argument turns off exact matching, so classes derived from the allowed
                // types are accepted too.
                prPromptEntityOptions.AddAllowedClass(typeof(BlockReference), false);
                prPromptEntityOptions.AddAllowedClass(typeof(Hatch), false);
                prPromptEntityOptions.AddAllowedClass(typeof(Polyline), false);
                prPromptEntityOptions.AddAllowedClass(typeof(Mline), false);

                // emsg doubles as the error flag. An empty string means every check passed, and
                // each failing check sets the one message that gets shown.
                String emsg = "";
                SkaiTopasDataSet.TIO_Row orow = null;
                ObjectId pickedEntityId = ObjectId.Null;

                PromptEntityResult acPSRes = acEd.GetEntity(prPromptEntityOptions);
                if (acPSRes.Status == PromptStatus.OK)
                {
                    Boolean IsKortele = false;
                    IdPointsAnnotations foundIds = new IdPointsAnnotations();

                    if (acPSRes.ObjectId != ObjectId.Null)
                    {
                        ObjectId acSelObj = acPSRes.ObjectId;

                        // A null row means the entity's code has no match in the TIO table. That
                        // is reported as not matching the table content.
                        orow = acSelObj.GetTIOrow(acTrans);
                        if (orow != null)
                        {
                            // A row with an empty property list has nothing to edit, so the kind
                            // check is skipped and that case is reported instead.
                            if (orow.SavybiuSarasas.Count > 0)
                            {
                                // For the point kind, only the block itself is accepted. For line,
                                // multiline and area kinds, a picked block reference is treated as
                                // an ID block and resolved to its linked entity, while a directly
                                // picked polyline, multiline or hatch is used as it is. Kinds not
                                // listed here set neither the id nor a message.
                                switch ((SkaiTopasDataSet.GeometrinisElementas)(orow.Geometrinis_elementas))
                                {
                                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                                        // ObjectClass.Name is compared as an exact string, so only
                                        // these runtime class names count. The AddAllowedClass
                                        // filter above is looser.
                                        if (acSelObj.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            pickedEntityId = acSelObj;
                                            // IsKortele is read only in the point case. Every
                                            // other kind keeps false and therefore always gets the
                                            // properties dialog.
                                            IsKortele = orow.IsKortele;
                                        }
                                        else
                                            emsg = "Pagal EO kodą turi būti parinktas blokas";
                                        break;
                                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                                        if (acSelObj.ObjectClass.Name == "AcDbBlockReference")
                                            pickedEntityId = acSelObj.GetEntityIdByIdBlockRefId(acTrans);
                                        else if (acSelObj.ObjectClass.Name == "AcDbPolyline")
                                            pickedEntityId = acSelObj;
                                        else
                                            emsg = "Pagal EO kodą turi būti parinkta polilinija";
                                        break;
                                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                                        if (acSelObj.ObjectClass.Name == "AcDbBlockReference")
                                            pickedEntityId = acSelObj.GetEntityIdByIdBlockRefId(acTrans);
                                        else if (acSelObj.ObjectClass.Name == "AcDbPolyline" ||
                                            acSelObj.ObjectClass.Name == "AcDbMline")
                                            pickedEntityId = acSelObj;
                                        else
                                            emsg = "Pagal EO kodą turi būti parinkta polilinija arba multilinija";
                                        break;
                                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                                        if (acSelObj.ObjectClass.Name == "AcDbBlockReference")
                                            pickedEntityId = acSelObj.GetEntityIdByIdBlockRefId(acTrans);
                                        else if (acSelObj.ObjectClass.Name == "AcDbHatch")
                                            pickedEntityId = acSelObj;
                                        else
                                            emsg = "Pagal EO kodą turi būti parinktas brūkšniavimas";
                                        break;
                                }
                            }
                            else
                                emsg = "EO neturi numatytų savybių";
                        }
                        else
                            emsg = "Parinktas EO neatitinka EDR turinio";
                    }
                    // This catches paths that set neither an id nor a message: a kind missing from
                    // the switch, or an ID-block lookup that yielded ObjectId.Null.
                    if (pickedEntityId.IsNull & emsg.Length == 0)
                        emsg = "Parinktas ID taškas neturi su juo susietų EO";

                    if (emsg.Length > 0)
                    {
                        acEd.WriteMessage("\n" + emsg + "! ");
                    }
                    else
                    {
                        // The target is put into the implied selection while the modal dialog is
                        // open. ShowModalWindow blocks until the dialog closes, and only then does
                        // the call further down clear the selection again.
                        ObjectId[] objIdAr = new ObjectId[1];
                        objIdAr[0] = pickedEntityId;
                        acEd.SetImpliedSelection(objIdAr);

                        if (IsKortele)
                        {
                            Dlg_Kortele dlg = new Dlg_Kortele(pickedEntityId, orow, acTrans, acDB, ref foundIds);
                            Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
                        }
                        else
                        {
                            // The picked point from the entity prompt is handed only to the
                            // properties dialog; the card dialog gets the database instead.
                            Dlg_TIOproperties dlg = new Dlg_TIOproperties(pickedEntityId, orow, acPSRes.PickedPoint, acTrans, ref foundIds);
                            Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
                        }

                        acEd.SetImpliedSelection(new ObjectId[0]);
                    }
                }
                acTrans.Commit();
            }
        }

        /// <summary>
        /// The non-interactive overload. The caller supplies the id, point, transaction and row,
        /// and this method never commits, so the caller owns the transaction. Whenever SelObjID is
        /// not null, orow must not be null, because its property list is read at once. Unlike the
        /// interactive overload, it clears the implied selection and does not highlight the target.
        /// </summary>
        public void CreateEditObjectData(ObjectId SelObjID, Point3d PickedPoint, Transaction acTrans, SkaiTopasDataSet.TIO_Row orow)
        {
            Document acActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Database acDB = acActiveDocument.Database;
            Editor acEd = acActiveDocument.Editor;

            String emsg = "";
            ObjectId SelectedObjectId = ObjectId.Null;
            IdPointsAnnotations foundIds = new IdPointsAnnotations();
            Boolean IsKortele = false;
            // A null id skips all checks and reaches the "no linked objects" message below.
            if (SelObjID != ObjectId.Null)
            {
                if (orow.SavybiuSarasas.Count > 0)
                {
                    // Clears any pickfirst selection left from before, so the dialog does not
                    // start with stale entities selected.
                    acEd.SetImpliedSelection(new ObjectId[0]);

                    // The same class-to-kind rules as the interactive overload apply; keep the two
                    // switches in step when a kind is added.
                    switch ((SkaiTopasDataSet.GeometrinisElementas)(orow.Geometrinis_elementas))
                    {
                        case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                            {
                                SelectedObjectId = SelObjID;
                                IsKortele = orow.IsKortele;
                            }
                            else
                                emsg = "Pagal EO kodą turi būti parinktas blokas";
                            break;
                        case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                SelectedObjectId = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                            else if (SelObjID.ObjectClass.Name == "AcDbPolyline")
                                SelectedObjectId = SelObjID;
                            else
                                emsg = "Pagal EO kodą turi būti parinkta polilinija";
                            break;
                        case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                SelectedObjectId = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                            else if (SelObjID.ObjectClass.Name == "AcDbPolyline" ||
                                SelObjID.ObjectClass.Name == "AcDbMline")
                                SelectedObjectId = SelObjID;
                            else
                                emsg = "Pagal EO kodą turi būti parinkta polilinija arba multilinija";
                            break;
                        case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                SelectedObjectId = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                            else if (SelObjID.ObjectClass.Name == "AcDbHatch")
                                SelectedObjectId = SelObjID;
                            else
                                emsg = "Pagal EO kodą turi būti parinktas brūkšniavimas";
                            break;
                    }
                }
                else
                    emsg = "EO neturi numatytų savybių";
            }
            // As in the interactive overload, this covers an unlisted kind or an ID block whose
            // lookup yielded ObjectId.Null.
            if (SelectedObjectId.IsNull & emsg.Length == 0)
                emsg = "Parinktas ID taškas neturi su juo susietų EO";

            if (emsg.Length > 0)
            {
                acEd.WriteMessage("\n" + emsg + "! ");
            }
            else
            {
                if (IsKortele)
                {
                    Dlg_Kortele dlg = new Dlg_Kortele(SelectedObjectId, orow, acTrans, acDB, ref foundIds);
                    Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
                }
                else
                {
                    Dlg_TIOproperties dlg = new Dlg_TIOproperties(SelectedObjectId, orow, PickedPoint, acTrans, ref foundIds);
                    Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
                }
            }
        }



        /// <summary>
        /// Starts drawing or changing an object for the given code. An unknown code does nothing
        /// and shows no message. The environment for the row is set in its own short transaction,
        /// committed before dispatch, so the settings are already in the database when the drawing
        /// routines or any queued command run.
        /// </summary>
        public void Draw_TIO_entity(String Code)
        {
            SkaiTopasDataSet.TIO_Row orow = MyCommands.DataSet.TIO.FindByKodas(Code);
            if (orow != null)
            {
                Document acActiveDocument = Application.DocumentManager.MdiActiveDocument;
                Database acDB = acActiveDocument.Database;
                Editor acEd = acActiveDocument.Editor;

                using (Transaction acTrans = acDB.TransactionManager.StartTransaction())
                {
                    acDB.SetEnvironment(acTrans, orow);

                    acTrans.Commit();
                }

                // Within each kind, DrawingMode true leads to routines that create new objects,
                // and false hands the row to the change routines. Text, coordinate-grid and table
                // kinds ignore the flag.
                switch ((SkaiTopasDataSet.GeometrinisElementas)(orow.Geometrinis_elementas))
                {
                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                        if (MyCommands.DrawingMode)
                        {
                            // Nine codes that share the pattern x155 to x955 go to
                            // Insert3x55Blocks. The non-short-circuit | evaluates every
                            // comparison, which is only string equality here.
                            if (Code == "3155" | Code == "3255" | Code == "3355" | Code == "3455" | Code == "3555" | Code == "3655" | Code == "3755" | Code == "3855" | Code == "3955")
                                Insert3x55Blocks(Code);
                            else if (Code == "2241")
                                InsertMyBlocksMovingRotatingJig(Code);
                            else if (Code == "2131")
                            {
                                // The default stays true: only an explicit "Ne" turns it off,
                                // while Enter and Esc both keep true.
                                Boolean IsAltitude = true;

                                PromptKeywordOptions pkoptions = new PromptKeywordOptions("\nAr užpildyti atributą „Altitude“ koordinatės Z reikšmėmis? ");
                                pkoptions.AllowNone = true;
                                pkoptions.Keywords.Add("Taip");
                                pkoptions.Keywords.Add("Ne");
                                pkoptions.Keywords.Default = "Taip";
                                PromptResult pkresult = acEd.GetKeywords(pkoptions);
                                if (pkresult.Status == PromptStatus.OK)
                                {
                                    if (pkresult.StringResult == "Taip")
                                        IsAltitude = true;
                                    else
                                        IsAltitude = false;
                                }

                                // Code 2131 is the only point code that can pass true. Every other
                                // code below passes false.
                                InsertMyBlocksJig(Code, IsAltitude);
                            }
                            else
                                InsertMyBlocksJig(Code, false);
                        }
                        else
                            PointObjectReplace(orow);
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:
                        // This kind is handled the same way in both modes.
                        DrawCoordinateGrid(Code);
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas:
                        if (MyCommands.DrawingMode)
                        {
                            // Nine codes with the pattern x152 to x952 go to DrawChamber, 2121 and
                            // 2122 go to DrawContour, and every other line code falls through to
                            // the built-in polyline command.
                            if (Code == "3152" | Code == "3252" | Code == "3352" | Code == "3452" | Code == "3552" | Code == "3652" | Code == "3752" | Code == "3852" | Code == "3952")
                                DrawChamber();
                            else if (Code == "2121" | Code == "2122")
                                DrawContour();
                            else
                                acActiveDocument.SendStringToExecute("_.pline\n", false, false, true);
                        }
                        else
                            LineObjectChange(orow);
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                        if (MyCommands.DrawingMode)
                        {
                            DrawMultilinePolyline();
                        }
                        else
                            LineObjectChange(orow);
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                        if (MyCommands.DrawingMode)
                        {
                            // The code is passed through the shared HatchCode field because the
                            // queued command string carries no arguments. The field has to be set
                            // before queuing.
                            HatchCode = Code;
                            acActiveDocument.SendStringToExecute("STK2_HATCH\n", false, false, true);
                        }
                        else
                            AreaObjectChange(orow);
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.Tekstas:
                        // Text objects always go to the queued text command, whatever the drawing
                        // mode is.
                        acActiveDocument.SendStringToExecute("STK2_DTEXT\n", false, false, true);
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:
                        InsertXYBlocks(Code);
                        break;
                }
            }
        }

        /// <summary>
        /// Asks whether layer properties should be reset to defaults. Then, for every model-space
        /// entity that has a TIO row, it sets up a layer named after the code, moves the entity
        /// onto it with the linetype of the same name, and counts it. It purges unused layers after
        /// the loop and reports the count. Paper space and block definitions are not visited.
        /// </summary>
        public void AssignLayerAndLinetypeByCode()
        {
            Document acActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Database acDB = acActiveDocument.Database;
            Editor acEd = acActiveDocument.Editor;

            PromptKeywordOptions pkoptions = new PromptKeywordOptions("\nAr atstatyti sluoksnių savybes numatytomis reikšmėmis? ");
            pkoptions.Keywords.Add("Taip");
            pkoptions.Keywords.Add("Ne");
            pkoptions.Keywords.Default = "Ne";
            // DefLayProp becomes true only on an explicit "Taip". Any other result, including Esc,
            // keeps false, and the reassignment still runs.
            pkoptions.AllowNone = false;
            int i = 0;
            bool DefLayProp = false;

            PromptResult pkresult = acEd.GetKeywords(pkoptions);
            if (pkresult.Status == PromptStatus.OK)
            {
                if (pkresult.StringResult == "Taip")
                    DefLayProp = true;
            }

            using (Transaction acTrans = acDB.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(acDB.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                // Enumerating the record yields the id of each model-space entity. An entity is
                // opened for write only when a row is found for it.
                foreach (ObjectId acObjId in acBlkTblRec)
                {
                    SkaiTopasDataSet.TIO_Row orow = acObjId.GetTIOrow(acTrans);
                    if (orow != null)
                    {
                        Entity acEnt = acTrans.GetObject(acObjId, OpenMode.ForWrite) as Entity;
                        
                        // SetLayer runs once per matching entity, not once per code, so a code
                        // shared by 100 entities causes 100 calls.
                        acDB.SetLayer(acTrans, orow.Kodas, orow.Spalva, orow.Kodas, orow.Storis, orow.Pavadinimas, false, DefLayProp);
                        acEnt.Layer = orow.Kodas;
                        // The linetype name equals the code. The same name is passed as the
                        // layer's linetype to SetLayer just above.
                        acEnt.Linetype = orow.Kodas;
                        i += 1;
                    }
                }
                // This runs once after every entity has moved, so it sees the final layer
                // assignments.
                acDB.PurgeUnUsedLayers(acTrans);
                acTrans.Commit();
            }
            acEd.WriteMessage("\nEO, kuriems sluoksniai ir linijos tipai nustatyti pagal jų kodus: " + i.ToString() + " vnt. ");
        }

        /// <summary>
        /// Like the code-based variant, except the layer comes from the object's group row (found
        /// through GrupesID) and gets the group's name, colour and description with a continuous
        /// linetype. The entity's own linetype is still its code. Entities without a group row are
        /// skipped and not counted, and the last two SetLayer flags are always false, with no
        /// prompt.
        /// </summary>
        public void AssignLayerByGroupAndLinetypeByCode()
        {
            Document acActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Database acDB = acActiveDocument.Database;
            Editor acEd = acActiveDocument.Editor;
            int i = 0;

            using (Transaction acTrans = acDB.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(acDB.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (ObjectId acObjId in acBlkTblRec)
                {
                    SkaiTopasDataSet.TIO_Row orow = acObjId.GetTIOrow(acTrans);
                    if (orow != null)
                    {
                        SkaiTopasDataSet.TIOG_Row Grow = MyCommands.DataSet.TIOG.FindByID(orow.GrupesID);
                        if (Grow != null)
                        {
                            Entity acEnt = acTrans.GetObject(acObjId, OpenMode.ForWrite) as Entity;

                            // Line weight comes from the object row, not the group, so each entity
                            // of a group can set the group layer's weight again.
                            acDB.SetLayer(acTrans, Grow.Pavadinimas, Grow.Spalva, "continuous", orow.Storis, Grow.Apibudinimas, false, false);
                            acEnt.Layer = Grow.Pavadinimas;
                            acEnt.Linetype = orow.Kodas;
                            i += 1;
                        }
                    }
                }
                acDB.PurgeUnUsedLayers(acTrans);
                acTrans.Commit();
            }
            acEd.WriteMessage("\nEO, kuriems sluoksniai nustatyti pagal jų grupes, o linijos tipai pagal jų kodus: " + i.ToString() + " vnt. ");
        }

        /// <summary>
        /// Atidaromas naujas lapas (Layout) iš šablono
        /// </summary>
        public void LayoutFromTemplate()
        {
            Document acActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Database acDB = acActiveDocument.Database;
            Editor acEd = acActiveDocument.Editor;

            // This only queues LAYOUT with the "t" option. The rest of the choice happens at the
            // command's own prompts after this method returns.
            acActiveDocument.SendStringToExecute("_.layout\nt\n", false, false, true);
        }

        /// <summary>
        /// The static flag is read by Draw_TIO_entity to pick between drawing new objects and
        /// changing existing ones.
        /// </summary>
        public void DrawingMode_Draw()
        {
            MyCommands.DrawingMode = true;
        }

        public void DrawingMode_Change()
        {
            MyCommands.DrawingMode = false;
        }

        /// <summary>
        /// A step of 0.5 m, passed to TI.
        /// </summary>
        public void Interpolate05()
        {
            TI(0.5);
        }

        /// <summary>
        /// A step of 0.25 m, passed to TI.
        /// </summary>
        public void Interpolate025()
        {
            TI(0.25);
        }

        /// <summary>
        /// Polilinijos gludinimas lankais
        /// </summary>
        public void FitPolyline()
        {
            Document acActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Database acDB = acActiveDocument.Database;
            Editor acEd = acActiveDocument.Editor;

            // DxfCode.Start is the entity type name, so only lightweight polylines pass, which the
            // cast to Polyline below depends on.
            TypedValue[] acTypValAr = new TypedValue[1];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
            SelectionFilter acSelFtrAr = new SelectionFilter(acTypValAr);
            PromptSelectionOptions acPSOpts = new PromptSelectionOptions();

            acPSOpts.MessageForAdding = "\nParink polilinijas gludinimui lankais (įvesk _ALL visoms): ";

            PromptSelectionResult acPSRes = acEd.GetSelection(acPSOpts, acSelFtrAr);
            int i = 0;
            if (acPSRes.Status == PromptStatus.OK)
            {
                using (Transaction acTrans = acDB.TransactionManager.StartTransaction())
                {
                    // Opened for write and handed to ToFitPolyline, so that routine may add
                    // entities to the current space.
                    BlockTableRecord acBlkTblRec = acDB.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    foreach (SelectedObject sel in acPSRes.Value)
                    {
                        Polyline acPly = (Polyline)(acTrans.GetObject(sel.ObjectId, OpenMode.ForWrite));

                        acPly.ToFitPolyline(acTrans, acBlkTblRec);

                        // This counts processed polylines, not changed vertices. The message below
                        // is printed only when the selection succeeded.
                        i += 1;
                    }
                    acTrans.Commit();
                }
                acEd.WriteMessage("\nPolilinijų, kurios nugludintos lankais: " + i.ToString() + " vnt.");
            }
        }

        /// <summary>
        /// 2D polilinijų keitimas į polilinijas
        /// </summary>
        public void Polyline2dToPolyline()
        {
            Document acActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Database acDB = acActiveDocument.Database;
            Editor acEd = acActiveDocument.Editor;

            TypedValue[] acTypValAr = new TypedValue[1];
            // The "POLYLINE" type name also covers 3D polylines and polyface or mesh entities. The
            // class-name check inside the loop keeps only 2D polylines, and the rest are skipped
            // without being counted.
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 0);
            SelectionFilter acSelFtrAr = new SelectionFilter(acTypValAr);
            PromptSelectionOptions acPSOpts = new PromptSelectionOptions();

            acPSOpts.MessageForAdding = "\nParink 2D polilinijas keitimui į polilinijas (įvesk _ALL visoms): ";

            PromptSelectionResult acPSRes = acEd.GetSelection(acPSOpts, acSelFtrAr);
            int i = 0;
            if (acPSRes.Status == PromptStatus.OK)
            {
                using (Transaction acTrans = acDB.TransactionManager.StartTransaction())
                {
                    BlockTableRecord acBlkTblRec = acDB.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    foreach (SelectedObject SSObjectID in acPSRes.Value)
                    {
                        ObjectId SSobjID = SSObjectID.ObjectId;
                        if (SSobjID.ObjectClass.Name == "AcDb2dPolyline")
                        {
                            Polyline2d polyg = (Polyline2d)(acTrans.GetObject(SSobjID, OpenMode.ForWrite));
                            // Simple and fit-curve polylines convert directly. Spline-fit kinds
                            // take the explode path below, which rebuilds them from their straight
                            // segments.
                            if (polyg.PolyType == Poly2dType.FitCurvePoly | polyg.PolyType == Poly2dType.SimplePoly)
                            {
                                Polyline acPolyline = new Polyline();
                                // With transferId false, the new polyline gets its own id, so it
                                // is appended as a new entity and the original is erased
                                // separately.
                                acPolyline.ConvertFrom(polyg, false);

                                acBlkTblRec.AppendEntity(acPolyline);
                                acTrans.AddNewlyCreatedDBObject(acPolyline, true);

                                // The original is erased only after its replacement has been
                                // appended. Both happen in the same transaction, so leaving it
                                // uncommitted drops both.
                                polyg.Erase();
                                i += 1;
                            }
                            else
                            {
                                // issiskirstym polilinijos taskus i bendra sarasa iskaitant bendrinancius taskus
                                DBObjectCollection acDbObjColl = new DBObjectCollection();
                                // Explode fills the collection without changing polyg. The
                                // returned segments are not in the database and are used here only
                                // to read points.
                                polyg.Explode(acDbObjColl);
                                Point2dCollection pt2Coll = new Point2dCollection();
                                // Explode yields only Line segments here; each shared endpoint is
                                // added once, so the vertices keep the order the segments come in.
                                // Example: the segments A-B and B-C give the vertices A, B, C. When
                                // a closed shape returns to its start, that last point is dropped,
                                // and Closed below supplies the closing segment.
                                foreach (Line ln in acDbObjColl)
                                {
                                    Point2d stPoint2d = ln.StartPoint.ToPoint2d();
                                    Point2d endPoint2d = ln.EndPoint.ToPoint2d();

                                    if (pt2Coll.Count == 0 || pt2Coll[pt2Coll.Count - 1] != stPoint2d)
                                        pt2Coll.Add(stPoint2d);
                                    if (pt2Coll[pt2Coll.Count - 1] != endPoint2d)
                                        pt2Coll.Add(endPoint2d);
                                }
                                if (polyg.Closed && pt2Coll.Count > 1 && pt2Coll[pt2Coll.Count - 1] == pt2Coll[0])
                                    pt2Coll.RemoveAt(pt2Coll.Count - 1);
                                Polyline acPolyline = new Polyline();
                                // uzrasomi taskai i polilinija
                                for (int pti = 0; pti < pt2Coll.Count; pti++)
                                {
                                    // Bulge 0 and widths 0 make every rebuilt segment straight,
                                    // and any width of the source is not carried over. Each vertex
                                    // is appended at the end, in the collected order.
                                    acPolyline.AddVertexAt(pti, pt2Coll[pti], 0, 0, 0);
                                }

                                // Display properties are copied so the replacement looks the same
                                // as the original. Linetype is set only after the entity is
                                // appended.
                                acPolyline.Layer = polyg.Layer;
                                acPolyline.Color = polyg.Color;
                                acPolyline.LineWeight = polyg.LineWeight;
                                acPolyline.Elevation = polyg.Elevation;
                                acPolyline.LinetypeScale = polyg.LinetypeScale;
                                acPolyline.Closed = polyg.Closed;

                                acBlkTblRec.AppendEntity(acPolyline);
                                acTrans.AddNewlyCreatedDBObject(acPolyline, true);
                                acPolyline.Linetype = polyg.Linetype;

                                polyg.Erase();
                                i += 1;
                            }
                        }
                    }
                    acTrans.Commit();
                }
                acEd.WriteMessage("\n2D polilinijų, kurios pakeistos į polilinijas: " + i.ToString() + " vnt. ");
            }
        }

    }
}
