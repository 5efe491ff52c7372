/*
 * Provides AutoCAD commands that work on the active drawing. They label interpolated heights
 * between height-point blocks, open a property dialog for a picked object according to its TIO
 * row, and start drawing or changing an object by its code. They also reassign layers and
 * linetypes of model-space entities, start a layout from a template and switch a drawing mode. TI
 * drives Interpolate for each picked pair. Draw_TIO_entity reads the static MyCommands.DrawingMode
 * flag that DrawingMode_Draw and DrawingMode_Change set. Codes are resolved through the
 * MyCommands.DataSet TIO and TIOG tables. Every method opens and commits its own transaction
 * except the CreateEditObjectData overload, which works inside its caller's.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

///////////////////////////////////////////////////////////////////////////

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Interpolate aprašo klasės MyDwgFunctions metodą, kuris rinkinyje įterpia atraminiuose taškuose interpoliacijos reikšmes,
        /// pradedant nuo aukštesniojo bazinio taško, einant žingsniu step link žemesniojo bazinio taško
        /// </summary>
        /// <param name="BasePoint">Aukštesnysis ir žemesnysis taškai</param>
        /// <param name="InterpolatePoint">Terpinamieji taškai</param>
        /// <param name="step">Atstumas tarp terpinamų taškų reikšmių</param>
        /// <param name="acTrans">Eskamojo brėžinio transakcijų vadybininkas</param>
        /// <param name="acCurDb">Eskamasis brėžinys</param>
        /// <param name="curSpace">Eskamoji erdvė</param>
        public void Interpolate(BlockReference BasePoint, BlockReference InterpolatePoint, double step, Transaction acTrans, Database acCurDb, ref BlockTableRecord curSpace)
        {
            // The two endpoints are read as plain X, Y and a height from GetZ; the order is
            // swapped below when needed, so the computation always runs from the lower point
            // toward the higher one.
            double x1 = BasePoint.Position.X;
            double y1 = BasePoint.Position.Y;
            double h1 = BasePoint.GetZ(acTrans);
            double x2 = InterpolatePoint.Position.X;
            double y2 = InterpolatePoint.Position.Y;
            double h2 = InterpolatePoint.GetZ(acTrans);
            // Slope is height change per unit of horizontal distance. Example: heights 10.3 and
            // 12.3 that are 10 units apart in plan give 2 / 10 = 0.2, so each 0.1 of height lies
            // 0.5 units further along the line.
            double slope = Math.Abs(h1 - h2) / Math.Sqrt(Math.Pow((x1 - x2), 2) + Math.Pow((y1 - y2), 2));
            // The plan direction is taken from BasePoint toward InterpolatePoint and measured in
            // the XY plane as an angle from the X axis.
            Vector3d angle = BasePoint.Position.GetVectorTo(InterpolatePoint.Position);
            double a = Math.Abs(angle.AngleOnPlane(new Plane(Point3d.Origin, Vector3d.ZAxis)));

            // When BasePoint is the higher point, the endpoints are exchanged so that (x1, y1, h1)
            // is the lower one. Subtracting PI reverses the direction so it still points from the
            // new start toward the other point, because cos(a - PI) = -cos(a) and sin(a - PI) =
            // -sin(a).
            if (h1 > h2)
            {
                a -= Math.PI;
                double xt = x1;
                double yt = y1;
                double ht = h1;
                x1 = x2;
                y1 = y2;
                h1 = h2;
                x2 = xt;
                y2 = yt;
                h2 = ht;
            }

            double h1fixed = h1.Fix();

            // The first label level is the first multiple of step above h1. Example with step
            // 0.25: h1 = 10.3 gives 10.5, h1 = 10.2 gives 10.25 and h1 = 10.6 gives 10.75.
            double h = h1fixed + step * (Math.Floor((h1 - h1fixed) / step) + 1);

            // The text style table is read once before the loop and each label looks up the
            // STANDARD style in it by name.
            TextStyleTable st = (TextStyleTable)acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead);

            // The strict comparison means no label is written at h2 itself, and equal heights
            // produce no labels at all because the first level already lies above h1. Example with
            // step 0.5, lower point (0, 0, 10.3) and upper point (10, 0, 12.3): labels 10.5, 11.0,
            // 11.5 and 12.0 are placed at x = 1, 3.5, 6 and 8.5.
            while (h < h2)
            {
                // The horizontal distance from the lower point is the height gain divided by the
                // slope, laid out along the direction a. With the example above, h = 11.0 gives
                // (11.0 - 10.3) / 0.2 = 3.5.
                double x3 = x1 + (Math.Cos(a) * ((h - h1) / slope));
                double y3 = y1 + (Math.Sin(a) * ((h - h1) / slope));

                DBText Interpolacija = new DBText();
                // The label shows the level formatted by AsString with argument 2.
                Interpolacija.TextString = h.AsString(2);
                Interpolacija.TextStyleId = st["STANDARD"];
                Interpolacija.WidthFactor = 0.8;
                // The layer must already exist in the drawing; TI creates it through SetLayer
                // before any call reaches this method.
                Interpolacija.Layer = "_interpoliacija";
                Interpolacija.Linetype = "ByLayer";
                Interpolacija.LineWeight = LineWeight.ByLayer;
                // Colour index 256 means ByLayer, so the label takes the colour of the
                // _interpoliacija layer.
                Interpolacija.Color = Color.FromColorIndex(ColorMethod.ByAci, 256);
                // Text height follows the drawing's LTSCALE, half of its value, so labels scale
                // with the linetype scale.
                Interpolacija.Height = (acCurDb.Ltscale * 0.5);
                // The label's Z is the interpolated level, so the text sits at its height in 3D
                // and not on the XY plane.
                Interpolacija.Position = new Point3d(x3, y3, h);

                // Each label is appended to the space passed in and registered with the caller's
                // transaction; nothing is committed here, so the caller's Commit makes the labels
                // permanent.
                curSpace.AppendEntity(Interpolacija);
                acTrans.AddNewlyCreatedDBObject(Interpolacija, true);

                // Levels advance by a fixed step from the first multiple of step above h1, so
                // every label after the first is a multiple of step.
                h += step;
            }
        }

        /// <summary>
        /// TI aprašo klasės MyDwgFunctions privatų metodą, kuris skirtas pranešti vartotojui apie procedūros eigą dokumente 
        /// bei įterpiant atskirus tekstus vartotojo nustatytoje vietoje. Metodui reikalingos laiptelio pasirinkimas.
        /// </summary>
        /// <param name="Laiptas">Per koks atstumas terpti reikšmes tarp atraminių taškų</param>
        private void TI(double Laiptas)
        {
            // Works on whichever document is active when the command runs.
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            // One transaction covers both selections, the layer creation and all inserted labels,
            // and Commit at the end makes them permanent together.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // ********* 1 etapas - aukštesnio taško fiksavimas *********** //

                #region Ecavimo objekto parinkimas

                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = "\nParink aukščio tašką: ";
                // SingleOnly ends the prompt after one pick, so only one reference point is taken.
                pso.SingleOnly = true;

                // The DXF OR operator pair wraps the block-name codes, so a block reference
                // matches when its block name equals any one of the listed names. The same filter
                // is reused for the second selection.
                TypedValue[] filterlist = new[]
                {
                    // Pradžia
                    new TypedValue((int)DxfCode.Operator, "<OR"),

                    new TypedValue((int) DxfCode.BlockName, "1107"),
                    new TypedValue((int) DxfCode.BlockName, "1108"),
                    new TypedValue((int) DxfCode.BlockName, "2131"),
                    new TypedValue((int) DxfCode.BlockName, "2132"),
                    new TypedValue((int) DxfCode.BlockName, "2133"),
                    new TypedValue((int) DxfCode.BlockName, "2134"),
                    new TypedValue((int) DxfCode.BlockName, "2675"),
                    new TypedValue((int) DxfCode.BlockName, "2676"),

                    new TypedValue((int) DxfCode.BlockName, "3151"),
                    new TypedValue((int) DxfCode.BlockName, "3221"),
                    new TypedValue((int) DxfCode.BlockName, "3251"),
                    new TypedValue((int) DxfCode.BlockName, "3321"),
                    new TypedValue((int) DxfCode.BlockName, "3351"),
                    new TypedValue((int) DxfCode.BlockName, "3421"),
                    new TypedValue((int) DxfCode.BlockName, "3451"),
                    new TypedValue((int) DxfCode.BlockName, "3521"),
                    new TypedValue((int) DxfCode.BlockName, "3533"),
                    new TypedValue((int) DxfCode.BlockName, "3551"),
                    new TypedValue((int) DxfCode.BlockName, "3621"),
                    new TypedValue((int) DxfCode.BlockName, "3630"),
                    new TypedValue((int) DxfCode.BlockName, "3651"),
                    new TypedValue((int) DxfCode.BlockName, "3721"),
                    new TypedValue((int) DxfCode.BlockName, "3730"),
                    new TypedValue((int) DxfCode.BlockName, "3751"),
                    new TypedValue((int) DxfCode.BlockName, "3770"),
                    new TypedValue((int) DxfCode.BlockName, "3771"),
                    new TypedValue((int) DxfCode.BlockName, "3851"),
                    new TypedValue((int) DxfCode.BlockName, "3921"),
                    new TypedValue((int) DxfCode.BlockName, "3951"),
                    new TypedValue((int) DxfCode.BlockName, "3994"),

                    // Pabaiga
                    new TypedValue((int) DxfCode.Operator, "OR>")
                };
                SelectionFilter filter = new SelectionFilter(filterlist);

                // The selection returns only objects that pass the block-name filter. Cancelling
                // or empty input gives a status other than OK and skips all further work.
                PromptSelectionResult psr = ed.GetSelection(pso, filter);

                #endregion

                if (psr.Status == PromptStatus.OK)
                {
                    #region Fiksuojamo bloko parinkimas ir kai kurie grafiniai elementai

                    // The target layer is created or set up here, before any label is inserted,
                    // because Interpolate assigns labels to it by name.
                    acCurDb.SetLayer(acTrans, "_interpoliacija", 2, "continuous", -3, "Laikinas sluoksnis interpoliavimo tarp aukščio taškų rezultatams saugoti", false, false);

                    SelectionSet SS = psr.Value;
                    // Only the first selected object is used as the point that every other picked
                    // point is paired with.
                    ObjectId TopPoint = SS[0].ObjectId;
                    BlockReference TopPointObj = (BlockReference)acTrans.GetObject(TopPoint, OpenMode.ForRead);

                    #endregion

                    #region Atraminių blokų parinkimas

                    // The prompt text includes the step chosen by the calling command, so the user
                    // sees which interval the labels will use.
                    PromptSelectionOptions pso2 = new PromptSelectionOptions();
                    pso2.MessageForAdding = "\nParink aukščio taškus interpoliavimui (kas " + Laiptas + " m): ";
                    pso2.SingleOnly = false;

                    // This prompt allows many objects, and each object becomes the second endpoint
                    // of one interpolation run.
                    PromptSelectionResult psr2 = ed.GetSelection(pso2, filter);

                    #endregion 

                    // If this second prompt is cancelled, no labels are made, but the layer set up
                    // above is still committed.
                    if (psr2.Status == PromptStatus.OK)
                    {
                        #region Brėžinio erdvės nustatymas

                        // The current space is opened for write once and shared by all Interpolate
                        // calls, so labels go into whichever space is active.
                        BlockTableRecord curSpace = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                        #endregion

                        #region Tekstų terpimas

                        SelectionSet SS2 = psr2.Value;
                        // Each selected point is interpolated against the same top point, so n
                        // picked points produce n independent runs of labels.
                        foreach (SelectedObject so in SS2)
                        {
                            ObjectId BottomPoint = so.ObjectId;
                            BlockReference BottomPointObj = (BlockReference)acTrans.GetObject(BottomPoint, OpenMode.ForRead);

                            // The reference point is passed as BasePoint; Interpolate itself
                            // decides from the heights which end is lower.
                            Interpolate(TopPointObj, BottomPointObj, Laiptas, acTrans, acCurDb, ref curSpace);
                        }

                        #endregion
                    }
                }

                // Commit runs whatever the prompt results were, so it also closes the transaction
                // on cancelled runs.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// CreateEditObjectData aprašo klasės MyDwgFunctions metodą, kuris suranda parinktą objektą iš brėžinio ir ištraukia susietus su  parinktu objektu 
        /// atributus. Gautus atributus užkelia į dialogų langą vartotojui modifikuoti iš brėžinio parinktam objektui. Pakeitimus (jei yra) įrašo atgal į brėžinio objektą.
        /// </summary>
        public void CreateEditObjectData()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // Lets the user pick one entity whose properties are to be edited; the prompt,
                // reject message and allowed classes are set up before GetEntity.
                PromptEntityOptions peo = new PromptEntityOptions("\nParink EO, kurio savybes keisi: ");
                // AllowNone lets the user press Enter without picking; that returns a status other
                // than OK and only the commit at the end runs.
                peo.AllowNone = true;
                // The reject message is set before the AddAllowedClass calls because AutoCAD
                // requires this order.
                peo.SetRejectMessage("\nKlaida! Parink blokus, brūkšniavimus, polilinijas arba multilinijas!");

                // With exactMatch false, objects of classes derived from these four types are also
                // accepted by the pick.
                peo.AddAllowedClass(typeof(BlockReference), false);
                peo.AddAllowedClass(typeof(Hatch), false);
                peo.AddAllowedClass(typeof(Polyline), false);
                peo.AddAllowedClass(typeof(Mline), false);

                string Klaida = "";
                ObjectId rID = ObjectId.Null;
                bool IsKortele = false;

                // The entity prompt is the only user input; everything below depends on its status
                // being OK.
                PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    SkaiTopasDataSet.TIO_Row orow = null;
                    IdPointsAnnotations IPA = new IdPointsAnnotations();

                    if (per.ObjectId != ObjectId.Null)
                    {
                        ObjectId SelObjID = per.ObjectId;

                        // The TIO row is found from the picked object through GetTIOrow. A null
                        // row means the object could not be matched and produces the error message
                        // below.
                        orow = SelObjID.GetTIOrow(acTrans);

                        if (orow != null)
                        {
                            // Objects whose row has an empty property list are rejected, because
                            // there would be nothing to show in a dialog.
                            if (orow.SavybiuSarasas.Count > 0)
                            {
                                // The geometry type recorded in the TIO row decides which entity
                                // class the pick must be and which object the dialog edits. Point
                                // types must be the block itself; line and area types may be
                                // picked directly or through a block, which
                                // GetEntityIdByIdBlockRefId resolves to another entity.
                                switch (orow.Geometrinis_elementas)
                                {
                                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                                        // Only the point branch reads IsKortele, so the card
                                        // dialog can open only for block references of point
                                        // objects.
                                        if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            rID = SelObjID;
                                            IsKortele = orow.IsKortele;
                                        }
                                        else
                                        {
                                            Klaida = "Pagal EO kodą turi būti parinktas blokas";
                                        }
                                        break;
                                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                                        if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            // When a block reference is picked for a polyline
                                            // object, the id returned by GetEntityIdByIdBlockRefId
                                            // is edited instead of the block.
                                            rID = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                                        }
                                        else if (SelObjID.ObjectClass.Name == "AcDbPolyline")
                                        {
                                            rID = SelObjID;
                                        }
                                        else
                                        {
                                            Klaida = "Pagal EO kodą turi būti parinkta polilinija";

                                        }
                                        break;
                                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                                        if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            rID = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                                        }
                                        else if (SelObjID.ObjectClass.Name == "AcDbPolyline" ||
                                                 SelObjID.ObjectClass.Name == "AcDbMline")
                                        {
                                            rID = SelObjID;
                                        }
                                        else
                                        {
                                            Klaida = "Pagal EO kodą turi būti parinkta polilinija arba multilinija";

                                        }
                                        break;
                                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                                        if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                        {
                                            rID = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                                        }
                                        else if (SelObjID.ObjectClass.Name == "AcDbHatch")
                                        {
                                            rID = SelObjID;
                                        }
                                        else
                                        {
                                            Klaida = "Pagal EO kodą turi būti parinktas brūkšniavimas";
                                        }
                                        break;
                                    // Other geometry types leave rID null with no message, so they
                                    // end up reported by the check below as a point with no linked
                                    // object.
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                Klaida = "EO neturi numatytų savybių";
                            }
                        }
                        else
                        {
                            Klaida = "Parinktas EO neatitinka EDR turinio";
                        }
                    }

                    // This catches a null rID that no branch explained, for example when a block
                    // lookup returned ObjectId.Null or the geometry type fell to default.
                    if (rID.IsNull & Klaida.Length == 0)
                    {
                        Klaida = "Parinktas ID taškas neturi su juo susietų EO";
                    }

                    // Klaida doubles as the error flag: any non-empty text stops the dialog from
                    // opening and is printed instead.
                    if (Klaida.Length > 0)
                    {
                        ed.WriteMessage("\n" + Klaida + "! ");
                    }
                    else
                    {
                        // Atskiras būdas redaguoti taškinio objekto savybes
                        ObjectId[] EditObjID = new ObjectId[1];
                        EditObjID[0] = rID;
                        // The object being edited is made the implied selection while the dialog
                        // is open, and the selection is cleared again after the dialog closes.
                        ed.SetImpliedSelection(EditObjID);

                        // IsKortele picks between the two dialogs. Both receive the open
                        // transaction and IPA by reference, so changes they make through the
                        // transaction are kept by the commit below.
                        if (IsKortele)
                        {
                            Dlg_Kortele dlgk = new Dlg_Kortele(rID, orow, acTrans, acCurDb, ref IPA);
                            // The dialog is modal and parented to the AutoCAD main window, so
                            // execution waits here until the user closes it.
                            Application.ShowModalWindow(Application.MainWindow.Handle, dlgk, true);
                        }
                        else
                        {
                            Dlg_TIOproperties dlgp = new Dlg_TIOproperties(rID, orow, per.PickedPoint, acTrans, ref IPA);
                            Application.ShowModalWindow(Application.MainWindow.Handle, dlgp, true);
                        }

                        // Procedūrų paskutinis veiksmas - išvalomas objektų pasirinkinys
                        ed.SetImpliedSelection(new ObjectId[0]);
                    }
                }
                // Commit comes after the modal dialog has closed, so it also makes permanent any
                // changes the dialog made through acTrans.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// CreateEditObjectData aprašo klasės MyDwgFunctions kitą metodą, kuris ištraukia susietus su parinktu objektu atributus. 
        /// Gautus atributus užkelia į dialogų langą vartotojui modifikuoti iš brėžinio parinktam objektui. 
        /// Pakeitimus (jei yra) įrašo atgal į brėžinio objektą. Metodui reikalingi BCAD nustatytojo ID, parinkimo taškas, eskamoji transakcija 
        /// bei trumpas TIO įrašas apie nustatytąjį ID.
        /// </summary>
        public void CreateEditObjectData(ObjectId SelObjID, Point3d PickedPoint, Transaction acTrans, SkaiTopasDataSet.TIO_Row orow)
        {
            // Takes the object, pick point, transaction and TIO row from the caller. It does not
            // start or commit a transaction, so the caller's commit decides whether dialog changes
            // are kept.
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            string Klaida = "";
            ObjectId rID = ObjectId.Null;
            IdPointsAnnotations IPA = new IdPointsAnnotations();
            bool IsKortele = false;

            // A null SelObjID skips the class checks and is reported as a point with no linked
            // object.
            if (SelObjID != ObjectId.Null)
            {
                if (orow.SavybiuSarasas.Count > 0)
                {
                    // Any existing implied selection is cleared before the class checks; this
                    // overload does not select the edited object.
                    ed.SetImpliedSelection(new ObjectId[0]);
                    // Uses the same geometry-type-to-class rules as the prompting overload, so a
                    // block reference is accepted as itself only for point objects.
                    switch (orow.Geometrinis_elementas)
                    {
                        case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                            {
                                rID = SelObjID;
                                IsKortele = orow.IsKortele;
                            }
                            else
                            {
                                Klaida = "Pagal EO kodą turi būti parinktas blokas";
                            }
                            break;
                        case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                            {
                                rID = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                            }
                            else if (SelObjID.ObjectClass.Name == "AcDbPolyline")
                            {
                                rID = SelObjID;
                            }
                            else
                            {
                                Klaida = "Pagal EO kodą turi būti parinkta polilinija";
                            }
                            break;
                        case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                            {
                                rID = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                            }
                            else if (SelObjID.ObjectClass.Name == "AcDbPolyline" ||
                                     SelObjID.ObjectClass.Name == "AcDbMline")
                            {
                                rID = SelObjID;
                            }
                            else
                            {
                                Klaida = "Pagal EO kodą turi būti parinkta polilinija arba multilinija";

                            }
                            break;
                        case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                            if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                            {
                                rID = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                            }
                            else if (SelObjID.ObjectClass.Name == "AcDbHatch")
                            {
                                rID = SelObjID;
                            }
                            else
                            {
                                Klaida = "Pagal EO kodą turi būti parinktas brūkšniavimas";
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    Klaida = "EO neturi numatytų savybių";
                }
            }

            // Covers a null rID left by the default branch or by a failed block lookup when no
            // other error text was set.
            if (rID.IsNull & Klaida.Length == 0)
            {
                Klaida = "Parinktas ID taškas neturi su juo susietų EO";
            }

            if (Klaida.Length > 0)
            {
                ed.WriteMessage("\n" + Klaida + "! ");
            }
            else
            {
                // Atskiras būdas redaguoti taškinio objekto savybes
                if (IsKortele)
                {
                    // The card dialog is used only for point blocks whose row has IsKortele set;
                    // every other case gets the general property dialog with the pick point.
                    Dlg_Kortele dlgk = new Dlg_Kortele(rID, orow, acTrans, acCurDb, ref IPA);
                    Application.ShowModalWindow(Application.MainWindow.Handle, dlgk, true);
                }
                else
                {
                    Dlg_TIOproperties dlgp = new Dlg_TIOproperties(rID, orow, PickedPoint, acTrans, ref IPA);
                    Application.ShowModalWindow(Application.MainWindow.Handle, dlgp, true);
                }
            }
        }

        /// <summary>
        /// Draw_TIO_entity aprašo klasės MyDwgFunctions metodą, kuris, priklausomai nuo nustatytojo ir nuo logikai reikšmės MyCommands.DrawingMode, 
        /// iš duomenų lentelės ištraukia numatytąjį bloką ir į erdvę įterpia šio bloko atvaizdą ir jo atributus. Metodas tikisi trumpojo sintaksės nustatymo 
        /// kaip įvesties parametro.
        /// </summary>
        /// <param name="Code">Trumpas nustatytojo sintaksės įrašas</param>
        public void Draw_TIO_entity(string Code)
        {
            // An unknown code returns a null row, and the method then does nothing and gives no
            // message.
            SkaiTopasDataSet.TIO_Row orow = MyCommands.DataSet.TIO.FindByKodas(Code);
            if (orow != null)
            {
                Document acDoc = Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = acDoc.Database;
                Editor ed = acDoc.Editor;

                // The environment from the TIO row is set and committed in its own short
                // transaction, before any of the drawing routines below run.
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    acCurDb.SetEnvironment(acTrans, orow);

                    acTrans.Commit();
                }

                // The geometry type of the row selects the routine, and for most types
                // MyCommands.DrawingMode chooses between drawing a new object (true) and changing
                // existing ones (false).
                switch (orow.Geometrinis_elementas)
                {
                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                        if (MyCommands.DrawingMode == true)
                        {
                            // These nine codes have their own insertion routine; all other point
                            // codes go to one of the jig routines below.
                            if (Code == "3155" || Code == "3255" || Code == "3355" || Code == "3455" || Code == "3555" || Code == "3655" || Code == "3755" || Code == "3855" || Code == "3955")
                            {
                                Insert3x55Blocks(Code);
                            }
                            else if (Code == "2241")
                            {
                                InsertMyBlocksMovingRotatingJig(Code);
                            }
                            else if (Code == "2131")
                            {
                                #region Klausimas apie vertikalę
                                // Only code 2131 asks whether the Altitude attribute should be
                                // filled from Z values.
                                PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\nAr užpildyti atributą „Altitude“ koordinatės Z reikšmėmis? ");
                                pKeyOpts.AllowNone = true;
                                pKeyOpts.Keywords.Add("Taip");
                                pKeyOpts.Keywords.Add("Ne");
                                pKeyOpts.Keywords.Default = "Taip";

                                PromptResult pKeyResults = ed.GetKeywords(pKeyOpts);

                                // PrintXYZ starts true, so cancel or any status other than OK
                                // keeps it true; only an explicit keyword other than Taip turns it
                                // off.
                                bool PrintXYZ = true;

                                if (pKeyResults.Status == PromptStatus.OK)
                                {
                                    if (pKeyResults.StringResult == "Taip")
                                    {
                                        PrintXYZ = true;
                                    }
                                    else
                                    {
                                        PrintXYZ = false;
                                    }
                                }
                                #endregion

                                InsertMyBlocksJig(Code, PrintXYZ);
                            }
                            else
                            {
                                // Every other point code is inserted through the jig without
                                // filling values from Z.
                                InsertMyBlocksJig(Code, false);
                            }
                        }
                        else
                        {
                            // In change mode a point object is handled by PointObjectReplace with
                            // the row, and no code-specific routine is used.
                            PointObjectReplace(orow);
                        }

                        break;

                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:


                        // This type always goes to DrawCoordinateGrid, whatever DrawingMode is set
                        // to.
                        DrawCoordinateGrid(Code);
                        break;

                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas:


                        // Plain polylines and polylines with text share this branch; codes without
                        // a special routine fall back to the PLINE command.
                        if (MyCommands.DrawingMode == true)
                        {
                            if (Code == "3152" || Code == "3252" || Code == "3352" || Code == "3452" || Code == "3552" || Code == "3652" || Code == "3752" || Code == "3852" || Code == "3952")
                            {
                                DrawChamber();
                            }
                            else if (Code == "2121" || Code == "2122")
                            {
                                DrawContour();
                            }
                            else
                            {
                                // SendStringToExecute queues the command to run after the current
                                // one returns, so this method ends before the polyline is drawn.
                                acDoc.SendStringToExecute("_.pline" + "\n", false, false, true);
                            }
                        }
                        else
                        {
                            LineObjectChange(orow);
                        }
                        break;

                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:


                        if (MyCommands.DrawingMode == true)
                        {
                            DrawMultilinePolyline();
                        }
                        else
                        {
                            LineObjectChange(orow);
                        }
                        break;

                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:


                        if (MyCommands.DrawingMode == true)
                        {
                            // HatchCode is stored on this instance before STK2_HATCH is queued,
                            // because the queued command runs later and gets no argument from
                            // here.
                            this.HatchCode = Code;
                            acDoc.SendStringToExecute("STK2_HATCH" + "\n", false, false, true);
                        }
                        else
                        {
                            AreaObjectChange(orow);
                        }
                        break;

                    case SkaiTopasDataSet.GeometrinisElementas.Tekstas:

                        // Text objects always start the STK2_DTEXT command, whatever DrawingMode
                        // is set to.
                        acDoc.SendStringToExecute("STK2_DTEXT" + "\n", false, false, true);

                        break;

                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:

                        // This type always inserts blocks through InsertXYBlocks with the code,
                        // whatever DrawingMode is set to.
                        InsertXYBlocks(Code);

                        break;
                }
            }
        }

        /// <summary>
        /// AssignLayerAndLinetypeByCode aprašo klasės MyDwgFunctions metodą, kuris nuskaiuoja visus brėžinio EO, veikdamas bazės objektus
        /// </summary>
        public void AssignLayerAndLinetypeByCode()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            #region user input options

            // Apsirašoma paieška
            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\nAr atstatyti sluoksnių savybes numatytomis reikšmėmis? ");
            pKeyOpts.Keywords.Add("Taip");
            pKeyOpts.Keywords.Add("Ne");
            pKeyOpts.Keywords.Default = "Ne";
            // With AllowNone false an answer is required; only an explicit Taip turns on the
            // reset, and cancelling leaves it off.
            pKeyOpts.AllowNone = false;

            int Count = 0;
            bool ResetAll = false;

            PromptResult pKeyResults = ed.GetKeywords(pKeyOpts);
            if (pKeyResults.Status == PromptStatus.OK && pKeyResults.StringResult == "Taip")
                ResetAll = true;

            #endregion

            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // Crete a reference to the model space block table record
                BlockTable acBlkTbl = acCurDb.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                // Only model space is scanned, so entities in paper-space layouts or inside block
                // definitions are not changed.
                BlockTableRecord acBlkTblRec = acBlkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead)
                                               as BlockTableRecord;

                // Every entity in model space is checked; the ones with no TIO row are skipped and
                // are not opened for write.
                foreach (ObjectId ObjID in acBlkTblRec)
                {
                    SkaiTopasDataSet.TIO_Row orow = ObjID.GetTIOrow(acTrans);
                    if (orow != null)
                    {
                        // Gauti šiuo metu objektą brėžinyje
                        Entity acEnt = acTrans.GetObject(ObjID, OpenMode.ForWrite) as Entity;

                        // The layer is named after the code and uses the code as its linetype
                        // name. ResetAll is passed on, so the Taip answer is what decides whether
                        // the layer's properties are reset to their defaults.
                        acCurDb.SetLayer(acTrans, orow.Kodas, orow.Spalva, orow.Kodas, orow.Storis, orow.Pavadinimas, false, ResetAll);
                        acEnt.Layer = orow.Kodas;
                        // The entity's own linetype is set to the code name as well, in addition
                        // to the layer's.
                        acEnt.Linetype = orow.Kodas;
                        
                        // Count is the number of entities updated, not the number of layers, and
                        // it is reported after the commit.
                        Count += 1;
                    }
                }

                // Purging after reassignment lets layers that lost all their entities in this pass
                // be removed in the same transaction.
                acCurDb.PurgeUnUsedLayers(acTrans);
                acTrans.Commit();
            }

            ed.WriteMessage("\nEO, kuriems sluoksniai ir linijos tipai nustatyti pagal jų kodus: " + Count + " vnt. ");
        }

        /// <summary>
        /// AssignLayerByGroupAndLinetypeByCode aprašo klasės MyDwgFunctions metodą, kuris nuskaiuoja visus brėžinio EO, veikdamas bazės objektus
        /// </summary>
        public void AssignLayerByGroupAndLinetypeByCode()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            int Count = 0;

            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // Crete a reference to the model space block table record
                BlockTable acBlkTbl = acCurDb.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acBlkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead)
                                               as BlockTableRecord;

                foreach (ObjectId ObjID in acBlkTblRec)
                {
                    SkaiTopasDataSet.TIO_Row orow = ObjID.GetTIOrow(acTrans);
                    if (orow != null)
                    {
                        // The entity's group is looked up by the row's GrupesID; entities whose
                        // group is not found are skipped and not counted.
                        SkaiTopasDataSet.TIOG_Row gtrow = MyCommands.DataSet.TIOG.FindByID(orow.GrupesID);

                        if (gtrow != null)
                        {
                            // Gauti šiuo metu objektą brėžinyje
                            Entity acEnt = acTrans.GetObject(ObjID, OpenMode.ForWrite) as Entity;

                            // The layer is named after the group and uses the continuous linetype,
                            // while the lineweight still comes from the object's own row. The
                            // false last argument means existing layer properties are not reset.
                            acCurDb.SetLayer(acTrans, gtrow.Pavadinimas, gtrow.Spalva, "continuous", orow.Storis, gtrow.Apibudinimas, false, false);
                            acEnt.Layer = gtrow.Pavadinimas;
                            // The linetype stays per object code, so objects on one group layer
                            // can still have different linetypes.
                            acEnt.Linetype = orow.Kodas;
                            
                            Count += 1;
                        }
                    }
                }

                // Layers left empty after objects moved to group layers are purged before the
                // commit.
                acCurDb.PurgeUnUsedLayers(acTrans);
                acTrans.Commit();
            }

            ed.WriteMessage("\nEO, kuriems sluoksniai nustatyti pagal jų grupes, o linijos tipai pagal jų kodus: " + Count + " vnt. ");
        }

        /// <summary>
        /// LayoutFromTemplate aprašo klasės MyDwgFunctions metodą, kuris generuoja naują brėžinio ekrano (Layout) išdėstymą iš šablono 
        /// </summary>
        public void LayoutFromTemplate()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            // The LAYOUT command is queued and its option prompt is answered with t, which is the
            // Template option. The following prompts, such as choosing the template file, are left
            // to the user.
            acDoc.SendStringToExecute("_.layout" + "\n" +
                                      "t" + "\n", false, false, true);
        }

        /// <summary>
        /// DrawingMode_Draw aprašo klasės MyDwgFunctions metodą, kuris nustato reikšmę logikos parametrui MyCommands.DrawingMode reikšme true.
        /// </summary>
        public void DrawingMode_Draw()
        {
            // The flag is static on MyCommands, so the mode applies to every later Draw_TIO_entity
            // call until it is changed again.
            MyCommands.DrawingMode = true;
        }

        /// <summary>
        /// DrawingMode_Change aprašo klasės MyDwgFunctions metodą, kuris nustato reikšmę logikos parametrui MyCommands.DrawingMode reikšme false.
        /// </summary>
        public void DrawingMode_Change()
        {
            // With the flag false, Draw_TIO_entity routes point, line and area codes to the
            // routines that change existing objects.
            MyCommands.DrawingMode = false;
        }

        /// <summary>
        /// Interpolate05 aprašo klasės MyDwgFunctions metodą, kuris skirtas pranešti vartotojui apie procedūros eigą dokumente 
        /// bei įterpiant atskirus tekstus vartotojo nustatytoje vietoje. Interpoliuojamas laiptelis yra 0,5 m.
        /// </summary>
        public void Interpolate05()
        {
            // Runs the two-step interpolation prompt with labels every 0.5 of height.
            TI(0.5);
        }

        /// <summary>
        /// Interpolate025 aprašo klasės MyDwgFunctions metodą, kuris skirtas pranešti vartotojui apie procedūros eigą dokumente 
        /// bei įterpiant atskirus tekstus vartotojo nustatytoje vietoje. Interpoliuojamas laiptelis yra 0,25 m.
        /// </summary>
        public void Interpolate025()
        {
            // Runs the same interpolation with labels every 0.25 of height; the first label is
            // rounded up to a multiple of this step.
            TI(0.25);
        }
    }
}
