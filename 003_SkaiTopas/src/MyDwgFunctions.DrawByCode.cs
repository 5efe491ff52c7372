/*
 * Draws height labels interpolated between selected height-point blocks, turns an object code from
 * the TIO table into the matching drawing or editing routine, opens a property dialog for a picked
 * object, and reassigns layers and linetypes across model space. The top-level commands each take
 * the active document, open their own transaction and commit it, while Interpolate and the second
 * CreateEditObjectData overload work inside the caller's transaction. State shared between calls
 * is the static MyCommands.DrawingMode flag, which chooses between drawing new geometry and
 * changing existing objects, the lookup tables in MyCommands.DataSet, and the HatchCode member.
 * The two DrawingMode methods and the interpolation wrappers are the small entry points that set
 * that flag or fix the step.
 */
using System;
using System.IO.Compression;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using AcWnd = System.Windows;
using ZwGeo = ZwSoft.ZwCAD.Geometry;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Places a text label at each multiple of step strictly between the heights of two point
        /// blocks, on the straight 3D line joining them. The labels are appended to curSpace inside
        /// acTrans, so the caller must have curSpace open for write and must commit the
        /// transaction. curSpace is never reassigned here.
        /// </summary>
        public void Interpolate(BlockReference BasePoint, BlockReference InterpolatePoint, double step, Transaction acTrans, Database acCurDb, ref BlockTableRecord curSpace)
        {
            double BPx = BasePoint.Position.X;
            double BPy = BasePoint.Position.Y;
            double BPz = BasePoint.GetZ(acTrans);
            double IPx = InterpolatePoint.Position.X;
            double IPy = InterpolatePoint.Position.Y;
            double IPz = InterpolatePoint.GetZ(acTrans);
            // This is the slope, rise per unit of horizontal distance, so dividing a height
            // difference by it gives the horizontal run. Equal heights give 0 and no label is
            // drawn, because the loop only runs for z above BPz and below IPz. The same XY with
            // different heights gives infinity, which stacks every label at the lower point's XY.
            double vec_length = Math.Abs(BPz - IPz) / Math.Sqrt(Math.Pow(BPx - IPx, 2) + Math.Pow(BPy - IPy, 2));
            ZwGeo.Vector3d vec_nul_BP_IP = BasePoint.Position.GetVectorTo(InterpolatePoint.Position);
            // This is the direction from BasePoint to InterpolatePoint in plan, measured from the
            // X axis of the default XY plane.
            double vec_nul_BP_IP_ang = Math.Abs(vec_nul_BP_IP.AngleOnPlane(new ZwGeo.Plane()));
            double x;
            double y;
            double z;
            // Swapping makes BP the lower point so that z can count upward from BPz to IPz.
            if (BPz > IPz)
            {
                // Subtracting π reverses the plan direction. After the swap the labels still move
                // from the new lower point toward the higher one, since cos(a − π) = −cos a and
                // sin(a − π) = −sin a.
                vec_nul_BP_IP_ang = vec_nul_BP_IP_ang - Math.PI;
                double BPx1 = BPx;
                double BPy1 = BPy;
                double BPz1 = BPz;
                BPx = IPx;
                BPy = IPy;
                BPz = IPz;
                IPx = BPx1;
                IPy = BPy1;
                IPz = BPz1;
            }

            // The first label is a multiple of step above the lower point. From the height rounded
            // down to a multiple of step this adds two steps when one step would not rise above
            // BPz. For example, BPz 10.30 with step 0.25 rounds down to 10.25, and 10.50 > 10.30,
            // so the first label is 10.50.
            z = Math.Floor(BPz / step) * step;
            if (z + step <= BPz)
            {
                z = z + step * 2;
            }
            else
            {
                z = z + step;
            }

            TextStyleTable acTextStyleTbl;
            acTextStyleTbl = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
            // For example, BP at (0,0) with Z 10.30, IP at (10,0) with Z 11.30 and step 0.25 give
            // slope 0.1 and angle 0. The labels are 10.50 at x 2.0, 10.75 at 4.5, 11.00 at 7.0 and
            // 11.25 at 9.5. The loop stops at 11.50, which is not below 11.30.
            while (z < IPz)
            {
                // The horizontal distance from the lower point is (z − BPz) / slope, split into X
                // and Y by the plan angle.
                x = BPx + Math.Cos(vec_nul_BP_IP_ang) * (z - BPz) / vec_length;
                y = BPy + Math.Sin(vec_nul_BP_IP_ang) * (z - BPz) / vec_length;
                DBText acText = new DBText();
                // The label shows the interpolated height formatted by MyExtensions.AsString with
                // 2 as its second argument.
                acText.TextString = MyExtensions.AsString(z, 2);
                // The STANDARD style is looked up by name, so the drawing must contain a text
                // style with that name.
                acText.TextStyleId = acTextStyleTbl["STANDARD"];
                acText.WidthFactor = 0.8;
                acText.Layer = "_interpoliacija";
                acText.Linetype = "ByLayer";
                acText.LineWeight = LineWeight.ByLayer;
                // Colour index 256 is ByLayer, so the colour comes from the _interpoliacija layer,
                // just as the linetype and lineweight do.
                acText.Color = ZwSoft.ZwCAD.Colors.Color.FromColorIndex(ZwSoft.ZwCAD.Colors.ColorMethod.ByAci, 256);
                // Text height scales with the drawing's LTSCALE, so labels keep the same size
                // relative to linetypes drawn at that scale.
                acText.Height = acCurDb.Ltscale * 0.5;
                // The Z of the position is the interpolated height, so each label sits on the 3D
                // line between the two points.
                acText.Position = new ZwGeo.Point3d(x, y, z);
                curSpace.AppendEntity(acText);
                acTrans.AddNewlyCreatedDBObject(acText, true);
                z = z + step;
            }
        }

        /// <summary>
        /// Interactive interpolation command with step Laiptas. The user picks one base height
        /// point, then any number of other height points, and labels are drawn from the base to
        /// each of them. Everything runs in one transaction, which is committed even when a prompt
        /// is cancelled.
        /// </summary>
        private void TI(double Laiptas)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                PromptSelectionOptions acPSO = new PromptSelectionOptions
                {
                    MessageForAdding = "\nParink aukščio tašką: ",
                    SingleOnly = true,
                };
                // The filter is an OR group: index 0 opens it, indexes 1 to 30 hold the accepted
                // block names, and index 31 closes it. That makes 32 entries, so adding a name
                // means enlarging the array and moving the closing operator.
                TypedValue[] acTypValAr = new TypedValue[32];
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
                SelectionFilter acSelFltr = new SelectionFilter(acTypValAr);
                // SingleOnly ends the prompt after one pick, and only acSSet[0] is used.
                PromptSelectionResult acSSPrompt = acEd.GetSelection(acPSO, acSelFltr);
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    // The layer is set up only after the base point is chosen, so cancelling the
                    // first prompt leaves the layer table unchanged.
                    acCurDb.SetLayer(acTrans, "_interpoliacija", 2, "continuous", -3, "Laikinas sluoksnis interpoliavimo tarp aukščio taškų rezultatams saugoti", false, false);
                    SelectionSet acSSet = acSSPrompt.Value;
                    BlockReference acBlkRef = acTrans.GetObject(acSSet[0].ObjectId, OpenMode.ForRead) as BlockReference;

                    PromptSelectionOptions acPSO2 = new PromptSelectionOptions
                    {
                        MessageForAdding = "\nParink aukščio taškus interpoliavimui (kas " + Laiptas.ToString() + " m): ",
                        SingleOnly = false,
                    };
                    // The same block-name filter is reused, so only the same height-point blocks
                    // can be chosen as targets.
                    PromptSelectionResult acSSPrompt2 = acEd.GetSelection(acPSO2, acSelFltr);
                    if (acSSPrompt2.Status == PromptStatus.OK)
                    {
                        BlockTableRecord curSpace = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                        SelectionSet acSSet2 = acSSPrompt2.Value;
                        // Each target is paired with the single base block. If the base itself is
                        // among the targets, the heights are equal and no label is drawn for that
                        // pair.
                        foreach (SelectedObject acSSObj in acSSet2)
                        {
                            BlockReference acBlkRef2 = acTrans.GetObject(acSSObj.ObjectId, OpenMode.ForRead) as BlockReference;
                            Interpolate(acBlkRef, acBlkRef2, Laiptas, acTrans, acCurDb, ref curSpace);
                        }
                    }
                }
                // Committing here keeps the layer and labels created during the command. If both
                // prompts are cancelled, nothing has changed.
                acTrans.Commit();
            }
        }
        /// <summary>
        /// Lets the user pick a block, hatch, polyline or multiline and opens the property dialog
        /// for the object that carries the TIO code. The check and mapping rules match the overload
        /// below, but this version finds the row itself and commits its own transaction after the
        /// dialog closes. Any changes the dialog makes through acTrans are kept only because the
        /// commit comes after the modal window returns.
        /// </summary>
        public void CreateEditObjectData()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                string strError = "";
                ObjectId SelObjID = ObjectId.Null;
                SkaiTopasDataSet.TIO_Row orow = null;

                PromptEntityOptions peo = new PromptEntityOptions("\nParink EO, kurio savybes keisi: ");
                peo.AllowNone = true;
                peo.SetRejectMessage("\nKlaida! Parink blokus, brūkšniavimus, polilinijas arba multilinijas!");
                // With exactMatch false, subclasses of these four types are also accepted by the
                // prompt.
                peo.AddAllowedClass(typeof(BlockReference), false);
                peo.AddAllowedClass(typeof(Hatch), false);
                peo.AddAllowedClass(typeof(Polyline), false);
                peo.AddAllowedClass(typeof(Mline), false);
                PromptEntityResult per = acEd.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    bool isKortele = false;
                    IdPointsAnnotations anot = new IdPointsAnnotations();
                    if (per.ObjectId != ObjectId.Null)
                    {
                        ObjectId ojid = per.ObjectId;
                        orow = ojid.GetTIOrow(acTrans);
                        if (orow != null)
                        {
                            if (orow.SavybiuSarasas.Count > 0)
                            {
                                // The geometry type of the code decides which entity classes are
                                // valid. For line and area codes, a picked block reference is
                                // treated as an ID point and replaced by its linked entity through
                                // GetEntityIdByIdBlockRefId. Only point codes use the block
                                // itself.
                                switch (orow.Geometrinis_elementas)
                                {
                                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                                        if (ojid.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            SelObjID = ojid;
                                            isKortele = orow.IsKortele;
                                        }
                                        else
                                        {
                                            strError = "Pagal EO kodą turi būti parinktas blokas";
                                        }
                                        break;
                                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                                        if (ojid.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            SelObjID = ojid.GetEntityIdByIdBlockRefId(acTrans);
                                        }
                                        else if (ojid.ObjectClass.Name == "AcDbPolyline")
                                        {
                                            SelObjID = ojid;
                                        }
                                        else
                                        {
                                            strError = "Pagal EO kodą turi būti parinkta polilinija";
                                        }
                                        break;
                                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                                        if (ojid.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            SelObjID = ojid.GetEntityIdByIdBlockRefId(acTrans);
                                        }
                                        else if (ojid.ObjectClass.Name == "AcDbPolyline" || ojid.ObjectClass.Name == "AcDbMline")
                                        {
                                            SelObjID = ojid;
                                        }
                                        else
                                        {
                                            strError = "Pagal EO kodą turi būti parinkta polilinija arba multilinija";
                                        }
                                        break;
                                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                                        if (ojid.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            SelObjID = ojid.GetEntityIdByIdBlockRefId(acTrans);
                                        }
                                        else if (ojid.ObjectClass.Name == "AcDbHatch")
                                        {
                                            SelObjID = ojid;
                                        }
                                        else
                                        {
                                            strError = "Pagal EO kodą turi būti parinktas brūkšniavimas";
                                        }
                                        break;
                                    // Other geometry types leave SelObjID null with no error text,
                                    // so the check below reports that no linked object was found.
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                strError = "EO neturi numatytų savybių";
                            }
                        }
                        else
                        {
                            strError = "Parinktas EO neatitinka EDR turinio";
                        }
                    }
                    // This catches both the default case and an ID point whose lookup returned
                    // ObjectId.Null. Setting the message only when strError is still empty keeps a
                    // more specific error that was set earlier.
                    if (SelObjID.IsNull & (strError.Length == 0))
                    {
                        strError = "Parinktas ID taškas neturi su juo susietų EO";
                    }
                    if (strError.Length > 0)
                    {
                        acEd.WriteMessage("\n" + strError + "! ");
                    }
                    else
                    {
                        ObjectId[] obida = new ObjectId[1] { SelObjID };
                        // The chosen entity is placed in the implied (pickfirst) selection while
                        // the dialog is open. The empty array set afterward clears it again once
                        // the modal window closes.
                        acEd.SetImpliedSelection(obida);
                        // Point codes whose row is marked IsKortele get the Dlg_Kortele dialog.
                        // All other valid picks get Dlg_TIOproperties, which also receives the
                        // picked point.
                        if (isKortele)
                        {
                            Dlg_Kortele FKortele = new Dlg_Kortele(SelObjID, orow, acTrans, acCurDb, ref anot);
                            Application.ShowModalWindow(Application.MainWindow.Handle, FKortele, true);
                        }
                        else
                        {
                            Dlg_TIOproperties FTIOproperties = new Dlg_TIOproperties(SelObjID, orow, per.PickedPoint, acTrans, ref anot);
                            Application.ShowModalWindow(Application.MainWindow.Handle, FTIOproperties, true);
                        }
                        obida = new ObjectId[0];
                        acEd.SetImpliedSelection(obida);
                    }
                }
                acTrans.Commit();
            }
        }
        /// <summary>
        /// Same validation and dialog as the interactive version, but the caller supplies the
        /// object, the picked point, the TIO row and the transaction. Nothing is committed here, so
        /// the caller must commit acTrans for the dialog's changes to stay.
        /// </summary>
        public void CreateEditObjectData(ObjectId SelObjID, ZwGeo.Point3d PickedPoint, Transaction acTrans, SkaiTopasDataSet.TIO_Row orow)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;
            string strError = "";
            ObjectId SelObjID2 = ObjectId.Null;
            IdPointsAnnotations anot = new IdPointsAnnotations();
            bool isKortele = false;

            if (SelObjID != ObjectId.Null)
            {
                // orow is read without a null check whenever SelObjID is not null, so callers must
                // pass the row that matches the object.
                if (orow.SavybiuSarasas.Count > 0)
                {
                    // The implied selection is cleared before the dialog opens. Unlike the
                    // interactive version, the object is not placed in it here.
                    ObjectId[] obida = new ObjectId[0];
                    acEd.SetImpliedSelection(obida);
                    switch (orow.Geometrinis_elementas)
                    {
                        case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                            {
                                SelObjID2 = SelObjID;
                                isKortele = orow.IsKortele;
                            }
                            else
                            {
                                strError = "Pagal EO kodą turi būti parinktas blokas";
                            }
                            break;
                        case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                            {
                                SelObjID2 = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                            }
                            else if (SelObjID.ObjectClass.Name == "AcDbPolyline")
                            {
                                SelObjID2 = SelObjID;
                            }
                            else
                            {
                                strError = "Pagal EO kodą turi būti parinkta polilinija";
                            }
                            break;
                        case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                            {
                                SelObjID2 = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                            }
                            else if (SelObjID.ObjectClass.Name == "AcDbPolyline" || SelObjID.ObjectClass.Name == "AcDbMline")
                            {
                                SelObjID2 = SelObjID;
                            }
                            else
                            {
                                strError = "Pagal EO kodą turi būti parinkta polilinija arba multilinija";
                            }
                            break;
                        case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                            {
                                SelObjID2 = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                            }
                            else if (SelObjID.ObjectClass.Name == "AcDbHatch")
                            {
                                SelObjID2 = SelObjID;
                            }
                            else
                            {
                                strError = "Pagal EO kodą turi būti parinktas brūkšniavimas";
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    strError = "EO neturi numatytų savybių";
                }
            }
            // A null SelObjID skips every check and ends here with the no-linked-object message.
            if (SelObjID2.IsNull & (strError.Length == 0))
            {
                strError = "Parinktas ID taškas neturi su juo susietų EO";
            }
            if (strError.Length > 0)
            {
                acEd.WriteMessage("\n" + strError + "! ");
            }
            else
            {
                if (isKortele)
                {
                    Dlg_Kortele FKortele = new Dlg_Kortele(SelObjID2, orow, acTrans, acCurDb, ref anot);
                    Application.ShowModalWindow(Application.MainWindow.Handle, FKortele, true);
                }
                else
                {
                    Dlg_TIOproperties FTIOproperties = new Dlg_TIOproperties(SelObjID2, orow, PickedPoint, acTrans, ref anot);
                    Application.ShowModalWindow(Application.MainWindow.Handle, FTIOproperties, true);
                }
            }
        }

        /// <summary>
        /// Looks up the TIO row for Code and starts the matching action. In drawing mode this draws
        /// a new object of that type. Otherwise it changes the existing object with the row. An
        /// unknown code does nothing.
        /// </summary>
        public void Draw_TIO_entity(string Code)
        {
            SkaiTopasDataSet.TIO_Row row = MyCommands.DataSet.TIO.FindByKodas(Code);
            if (row != null)
            {
                Document acDoc = Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = acDoc.Database;
                Editor acEd = acDoc.Editor;
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // The environment for the code is committed in its own transaction before
                    // dispatch. Routines called below, and commands queued with
                    // SendStringToExecute that run only after this method returns, then find it
                    // already in the database.
                    acCurDb.SetEnvironment(acTrans, row);
                    acTrans.Commit();
                }
                switch (row.Geometrinis_elementas)
                {
                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                        if (MyCommands.DrawingMode)
                        {
                            // The nine codes ending in 55 take a dedicated insertion routine. Each
                            // branch in this case ends with its own break because C# does not
                            // allow falling into the next case.
                            if (Code == "3155"| Code == "3255" | Code == "3355" | Code == "3455" | Code == "3555" | Code == "3655" | Code == "3755" | Code == "3855" | Code == "3955")
                            {
                                Insert3x55Blocks(Code);
                                break;
                            }
                            else if (Code == "2241")
                            {
                                InsertMyBlocksMovingRotatingJig(Code);
                                break;
                            }
                            else if (Code == "2131")
                            {
                                // The answer defaults to true. It becomes false only when the
                                // keyword prompt returns OK with a result other than "Taip", so a
                                // cancelled prompt still fills the attribute.
                                bool KorAltitude = true;
                                PromptKeywordOptions KorAltitudeOpt = new PromptKeywordOptions("\nAr užpildyti atributą „Altitude“ koordinatės Z reikšmėmis? ");
                                KorAltitudeOpt.AllowNone = true;
                                KorAltitudeOpt.Keywords.Add("Taip");
                                KorAltitudeOpt.Keywords.Add("Ne");
                                KorAltitudeOpt.Keywords.Default = "Taip";
                                PromptResult KorAltitudeOptRes = acEd.GetKeywords(KorAltitudeOpt);
                                if (KorAltitudeOptRes.Status == PromptStatus.OK)
                                {
                                    if (KorAltitudeOptRes.StringResult == "Taip")
                                    {
                                        KorAltitude = true;
                                    }
                                    else
                                    {
                                        KorAltitude = false;
                                    }
                                }
                                InsertMyBlocksJig(Code, KorAltitude);
                                break;
                            }
                            else
                            {
                                InsertMyBlocksJig(Code, false);
                                break;
                            }
                        }
                        else
                        {
                            // Outside drawing mode, point codes replace the existing point object
                            // using the row, and nothing new is inserted.
                            PointObjectReplace(row);
                            break;
                        }
                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:
                        DrawCoordinateGrid(Code);
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas:
                        if (MyCommands.DrawingMode)
                        {
                            // The codes ending in 52 are drawn by DrawChamber. Codes 2121 and 2122
                            // use DrawContour, and all other line codes fall back to the plain
                            // PLINE command.
                            if  (Code == "3152" | Code == "3252" | Code == "3352" | Code == "3452" | Code == "3552" | Code == "3652" | Code == "3752" | Code == "3852" | Code == "3952")
                            {
                                DrawChamber();
                                break;
                            }
                            else if (Code == "2121" | Code == "2122")
                            {
                                DrawContour();
                            }
                            else
                            {
                                acDoc.SendStringToExecute("_.pline\n", false, false, true);
                            }
                        }
                        else
                        {
                            LineObjectChange(row);
                        }
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                        if (MyCommands.DrawingMode)
                        {
                            DrawMultilinePolyline();
                        }
                        else
                        {
                            LineObjectChange(row);
                        }
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                        if (MyCommands.DrawingMode)
                        {
                            // HatchCode is set before STK2_HATCH is queued. The queued command
                            // string carries no code, so the code reaches it only through this
                            // member.
                            HatchCode = Code;
                            acDoc.SendStringToExecute("STK2_HATCH\n", false, false, true);
                        }
                        else
                        {
                            AreaObjectChange(row);
                        }
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.Tekstas:
                        // Text codes always queue STK2_DTEXT, whatever the DrawingMode setting.
                        acDoc.SendStringToExecute("STK2_DTEXT\n", false, false, true);
                        break;
                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:
                        InsertXYBlocks(Code);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Moves every model-space entity that has a TIO code onto a layer named after the code and
        /// gives it the linetype of the same name. Unused layers are purged afterward and the
        /// number of entities changed is reported.
        /// </summary>
        public void AssignLayerAndLinetypeByCode()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;

            PromptKeywordOptions KorAltitudeOpt = new PromptKeywordOptions("\nAr atstatyti sluoksnių savybes numatytomis reikšmėmis? ");
            KorAltitudeOpt.Keywords.Add("Taip");
            KorAltitudeOpt.Keywords.Add("Ne");
            KorAltitudeOpt.Keywords.Default = "Ne";
            // With AllowNone false, Enter without a keyword is not accepted as an empty answer.
            // Only an OK result of "Taip" turns on the layer reset.
            KorAltitudeOpt.AllowNone = false;
            int i = 0;
            bool isResetLayers = false;
            PromptResult PRes = acEd.GetKeywords(KorAltitudeOpt);
            if (PRes.Status == PromptStatus.OK)
            {
                if (PRes.StringResult == "Taip")
                {
                    isResetLayers = true;
                }
            }

            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                // Only model space is walked, so entities in paper-space layouts or inside block
                // definitions are left unchanged.
                foreach (ObjectId ObjID in acBlkTblRec)
                {
                    SkaiTopasDataSet.TIO_Row row = ObjID.GetTIOrow(acTrans);
                    if (row != null)
                    {
                        Entity objent = acTrans.GetObject(ObjID, OpenMode.ForWrite) as Entity;
                        // SetLayer is called once per entity, so a code shared by many entities is
                        // applied to its layer repeatedly. isResetLayers is passed as the last
                        // argument.
                        acCurDb.SetLayer(acTrans, row.Kodas, row.Spalva, row.Kodas, row.Storis, row.Pavadinimas, false, isResetLayers);
                        objent.Layer = row.Kodas;
                        objent.Linetype = row.Kodas;
                        i ++;
                    }
                }
                // The purge runs after all entities have moved, so layers they have just left can
                // be removed in the same transaction.
                acCurDb.PurgeUnUsedLayers(acTrans);
                acTrans.Commit();
            }
            acEd.WriteMessage("\nEO, kuriems sluoksniai ir linijos tipai nustatyti pagal jų kodus: " + i.ToString() + " vnt. ");
        }
        /// <summary>
        /// Like the method above, but the layer comes from the code's group in the TIOG table,
        /// while the linetype still comes from the code. Entities whose group is not found are
        /// skipped and not counted.
        /// </summary>
        public void AssignLayerByGroupAndLinetypeByCode()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;
            int i = 0;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId ObjID in acBlkTblRec)
                {
                    SkaiTopasDataSet.TIO_Row row = ObjID.GetTIOrow(acTrans);
                    if (row != null)
                    {
                        SkaiTopasDataSet.TIOG_Row row2 = MyCommands.DataSet.TIOG.FindByID(row.GrupesID);
                        if (row2 != null)
                        {
                            Entity objent = acTrans.GetObject(ObjID, OpenMode.ForWrite) as Entity;
                            // The group layer gets the group's name, colour and description with a
                            // continuous linetype. Its weight comes from the row of whichever
                            // entity is being processed.
                            acCurDb.SetLayer(acTrans, row2.Pavadinimas, row2.Spalva, "continuous", row.Storis, row2.Apibudinimas, false, false);
                            objent.Layer = row2.Pavadinimas;
                            objent.Linetype = row.Kodas;
                            i++;
                        }
                    }
                }
                acCurDb.PurgeUnUsedLayers(acTrans);
                acTrans.Commit();
            }
            acEd.WriteMessage("\nEO, kuriems sluoksniai nustatyti pagal jų grupes, o linijos tipai pagal jų kodus: " + i.ToString() + " vnt. ");
        }

        public void LayoutFromTemplate()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;
            // Runs the LAYOUT command and answers its option prompt with "t". The command is
            // queued, so it runs after this method returns.
            acDoc.SendStringToExecute("_.layout\nt\n", false, false, true);
        }
        /// <summary>
        /// Setting the shared flag to true makes Draw_TIO_entity draw new objects.
        /// </summary>
        public void DrawingMode_Draw()
        {
            MyCommands.DrawingMode = true;
        }
        /// <summary>
        /// Setting the flag to false makes Draw_TIO_entity change existing objects instead.
        /// </summary>
        public void DrawingMode_Change()
        {
            MyCommands.DrawingMode = false;
        }
        /// <summary>
        /// The fixed steps of 0.5 and 0.25 are shown in metres in the target prompt.
        /// </summary>
        public void Interpolate05() {
            TI(0.5);
        }
        public void Interpolate025() {
            TI(0.25);
        }
    }
}
