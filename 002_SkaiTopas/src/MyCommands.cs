/*
 * Implements three BricsCAD commands for coordinate-point blocks, each gated on
 * AppLicense.IsActive and driven by the shared static CoordExSettings (block name, layer,
 * attribute tags, scale, station multiplier and precision). STK2_COORDEXSETT shows a settings
 * dialog and then brings two attributes of every matching block reference in the drawing to the
 * configured visibility. STK2_COORDEXPOINT and STK2_COORDEXPOLY first run CoordEx_SetEnvironment
 * in a committed transaction, then prompt for a start ID, a point type and a code. They place
 * numbered block references either one at a time with a jig or along a chosen polyline, at its
 * vertices or at a fixed spacing. Labels are built as prefix + counter + postfix from
 * GetStartNumbering or, for axis points with station numbering, from the distance along the
 * polyline.
 */
using System;
using System.Collections.Generic;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;

namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// Static fields hold one value per loaded assembly, shared by every command call and every
        /// open document, so a value set by one command is seen by the next.
        /// </summary>
        public static string MyAssemblyPath;
        public static string MyAssemblyName;

        /// <summary>
        /// Checked at the start of each command here; when IsActive is false the command returns
        /// without prompting or touching the drawing.
        /// </summary>
        public static Dravirio_License AppLicense;
        public static SkaiTopasDataSet DataSet;
        public static TEDR_DataSet TEDRdataSet;
        public static MyDwgFunctions AppFunctions;

        public static Database TemplateDatabase;

        /// <summary>
        /// Read by all three commands for the block name, layer, attribute tags, insertion scale
        /// and station formatting, so it must be set before any of them runs.
        /// </summary>
        public static CoordExSettingsData CoordExSettings;

        public static ActivityDetails.ActivityDetails MyActivityDetails;

        public static bool NetworksLineWeightBold;
        public static Database SKadaTemplateDatabase;

        #region CoordEx

        /// <summary>
        /// Applies the visibility settings to blocks already in the drawing, not only to blocks
        /// placed later.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_COORDEXSETT", CommandFlags.Modal)]
        public void STK2_COORDEXSETT()
        {
            if (AppLicense.IsActive)
            {
                // The dialog is modal, so everything below runs only after it closes and reads
                // CoordExSettings as it stands then.
                Dlg_CoordExSett DialogBox = new Dlg_CoordExSett();
                Bricscad.ApplicationServices.Application.ShowModalWindow(Bricscad.ApplicationServices.Application.MainWindow.Handle, DialogBox, true);

                Bricscad.ApplicationServices.Document doc =
                    Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = doc.Database;
                Editor ed = doc.Editor;

                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // The <AND ... AND> pair makes a reference match only when both its block name
                    // and its layer equal the configured values; a block of the right name on
                    // another layer is left alone.
                    TypedValue[] filList = new TypedValue[4] {
                                    new TypedValue((int)DxfCode.Operator, "<AND"),
                                    new TypedValue((int)DxfCode.BlockName, CoordExSettings.BlockName),
                                    new TypedValue((int)DxfCode.LayerName, CoordExSettings.Layer),
                                    
                                    new TypedValue((int)DxfCode.Operator, "AND>"),
                                    };

                    SelectionFilter sf = new SelectionFilter(filList);

                    // SelectAll scans the whole drawing without asking the user to pick; if
                    // nothing matches, the status is not OK and the transaction commits with no
                    // changes.
                    PromptSelectionResult psr = doc.Editor.SelectAll(sf);

                    if (psr.Status == PromptStatus.OK)
                    {
                        SelectionSet acSset = psr.Value;

                        foreach (SelectedObject acSSObj in acSset)
                        {
                            // The cast is sound because the filter matches on block name, which
                            // only block references carry in this selection.
                            BlockReference acLine = (BlockReference)acTrans.GetObject(acSSObj.ObjectId, OpenMode.ForRead);

                            AttributeReference attref = acLine.GetAttributeReference(acTrans, CoordExSettings.CodeTag);
                            // Invisible equal to the wanted visible flag means the attribute is in
                            // the wrong state; e.g. CodeVisible true with Invisible true is
                            // flipped to Invisible false. Attributes already correct are not
                            // opened for write, and a null result for the tag is skipped.
                            if (attref != null && attref.Invisible == CoordExSettings.CodeVisible)
                            {
                                // The reference was opened ForRead through the block reference, so
                                // it has to be upgraded before its Invisible flag can be written.
                                attref.UpgradeOpen();
                                attref.Invisible = !CoordExSettings.CodeVisible;
                            }

                            attref = acLine.GetAttributeReference(acTrans, CoordExSettings.StationOnAxisTag);
                            if (attref != null && attref.Invisible == CoordExSettings.StationOnAxisVisible)
                            {
                                attref.UpgradeOpen();
                                attref.Invisible = !CoordExSettings.StationOnAxisVisible;
                            }

                        }
                    }

                    // Committing is what keeps the flipped flags; the commit runs even when
                    // nothing matched, which is harmless.
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Places coordinate blocks one at a time with a jig, numbering them upward until the user
        /// cancels a placement.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_COORDEXPOINT", CommandFlags.Modal)]
        public void STK2_COORDEXPOINT()
        {
            if (AppLicense.IsActive)
            {
                Bricscad.ApplicationServices.Document doc =
                    Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = doc.Database;
                Editor ed = doc.Editor;
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Runs in its own transaction and commits before any prompt, so a cancel at a
                    // later prompt does not roll back whatever it wrote.
                    CoordExExtensions.CoordEx_SetEnvironment(acCurDb, acTrans);

                    acTrans.Commit();
                }

                PromptStringOptions psoPointCode = new PromptStringOptions("\nEnter point starting number ( 1, A1, 1A, A, A1B): ");
                psoPointCode.DefaultValue = "1";
                PromptResult resultNumb = doc.Editor.GetString(psoPointCode);
                if (resultNumb.Status == PromptStatus.OK)
                {
                    // Point type codes are "1" for Boundary, "2" for Axis and "3" for Center; "3"
                    // is kept if the keyword prompt does not return OK.
                    string pointType = "3";

                    PromptKeywordOptions pko = new PromptKeywordOptions("\nSelect point type: ");
                    pko.AllowNone = false;
                    pko.Keywords.Add("Axis");
                    pko.Keywords.Add("Boundary");
                    pko.Keywords.Add("Center");
                    pko.Keywords.Default = "Center";
                    PromptResult pr = ed.GetKeywords(pko);
                    if (pr.Status == PromptStatus.OK)
                    {
                        // Only the first letter of the keyword is tested, which is enough because
                        // the three keywords start with different letters.
                        switch (pr.StringResult.Substring(0, 1))
                        {
                            case "A":
                                pointType = "2";
                                break;
                            case "B":
                                pointType = "1";
                                break;
                            case "C":
                                pointType = "3";
                                break;
                        }
                    }

                    // Stays empty when the code prompt is cancelled or skipped, so the blocks are
                    // still placed with an empty code.
                    string pointCode = "";
                    PromptStringOptions psoPointType = new PromptStringOptions("\nEnter point code: ");
                    PromptResult resultPointCode = doc.Editor.GetString(psoPointType);
                    if (resultPointCode.Status == PromptStatus.OK)
                    {
                        pointCode = resultPointCode.StringResult;
                    }

                    string sNumber = resultNumb.StringResult;
                    string prefix; string postfix;

                    // The returned int is the counter and the two strings wrap it; if it returned
                    // 1 with prefix "A" and postfix "B", the blocks would be labelled A1B, A2B,
                    // A3B and so on.
                    int iSatrt = CoordExExtensions.GetStartNumbering(sNumber, out prefix, out postfix);
                    bool exit = false;
                    do
                    {
                        // Each placement gets its own transaction, so every placed block is
                        // committed at once and a later cancel cannot undo earlier ones.
                        using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                        {
                            BlockTable bt = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                            // The block definition is looked up by name on every pass; the indexer
                            // needs CoordExSettings.BlockName to exist in the block table.
                            ObjectId btr_Type = bt[CoordExSettings.BlockName];
                            BlockTableRecord blok = (BlockTableRecord)acTrans.GetObject(btr_Type, OpenMode.ForRead);

                            // A fresh reference is created each pass at the origin with the
                            // configured uniform scale; the jig then moves it to the picked
                            // location.
                            BlockReference br = new BlockReference(new Point3d(), btr_Type);
                            br.ScaleFactors = new Scale3d(CoordExSettings.Scale);
                            br.SetDatabaseDefaults();

                            // A false return (cancel or no pick) ends the loop; the reference was
                            // never appended, so aborting leaves the drawing unchanged.
                            if (BlockMovingJig.Jig(br, "\nPick point location: "))
                            {
                                // The reference is appended to the current space and registered
                                // with the transaction before attributes are added, so the
                                // attribute references attach to a reference that is already in
                                // the database.
                                BlockTableRecord currentSpace = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                                currentSpace.AppendEntity(br);
                                acTrans.AddNewlyCreatedDBObject(br, true);

                                br.NewBlockRefAppendAttribFromBlockDef(acTrans, blok);

                                // Centre text is passed empty because single placed points carry
                                // no station value.
                                CoordExExtensions.CoordEx_SetBlockRefAttribRefsValues(br, acTrans, prefix + iSatrt.ToString() + postfix, pointCode, "", pointType);

                                // The counter moves only after a successful placement, so
                                // cancelling does not use up a number.
                                iSatrt++;
                                acTrans.Commit();
                            }
                            else
                            {
                                exit = true;
                                acTrans.Abort();
                            }
                        }
                    } while (!exit);
                }
            }
        }

        /// <summary>
        /// Places coordinate blocks along a picked polyline, either at every vertex or at a fixed
        /// spacing measured from its start.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_COORDEXPOLY", CommandFlags.Modal)]
        public void STK2_COORDEXPOLY()
        {
            if (AppLicense.IsActive)
            {
                Bricscad.ApplicationServices.Document doc =
                    Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = doc.Database;
                Editor ed = doc.Editor;

                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    CoordExExtensions.CoordEx_SetEnvironment(acCurDb, acTrans);

                    acTrans.Commit();
                }

                string coordSys = "Vertex";
                double vertAdd = 100;

                // Only lightweight Polyline objects are accepted; the two keywords switch between
                // vertex mode and spacing mode while the pick prompt is open.
                PromptEntityOptions peoPoly = new PromptEntityOptions("\nSelect polyline to coordinate: "); ;
                peoPoly.SetRejectMessage("\nSelect only POLYLINE object: ");
                peoPoly.AddAllowedClass(typeof(Polyline), false);
                peoPoly.Keywords.Add("Vertex");
                peoPoly.Keywords.Add("Measure");
                peoPoly.Keywords.Default = "Vertex";
                PromptEntityResult resultPoly;
                // Loops until the user picks an entity or cancels; each keyword changes the mode
                // and makes it the new default before asking again.
                do
                {
                    resultPoly = doc.Editor.GetEntity(peoPoly);
                    if (resultPoly.Status == PromptStatus.Keyword)
                    {
                        coordSys = resultPoly.StringResult;
                        if (coordSys == "Measure")
                        {
                            peoPoly.Keywords.Default = "Measure";
                            PromptDoubleOptions pdoMeasure = new PromptDoubleOptions("\nSegment length: ");
                            pdoMeasure.DefaultValue = 100;
                            pdoMeasure.UseDefaultValue = true;
                            pdoMeasure.AllowZero = false;
                            pdoMeasure.AllowNegative = false;
                            pdoMeasure.AllowNone = false;
                            // Zero, negative and empty input are refused; if this prompt is
                            // cancelled, vertAdd keeps its previous value, 100 at first.
                            PromptDoubleResult resMeasure = doc.Editor.GetDouble(pdoMeasure);
                            if (resMeasure.Status == PromptStatus.OK)
                            {
                                vertAdd = resMeasure.Value;
                            }
                        }
                        else
                        {
                            peoPoly.Keywords.Default = "Vertex";
                        }
                    }
                }
                while (resultPoly.Status == PromptStatus.Keyword);

                if (resultPoly.Status == PromptStatus.OK)
                {
                    string stationNumbering = "Stationnumbering";
                    int NumberOfDigits = 0;

                    double stationStart = 0;

                    PromptStringOptions psoPointType = new PromptStringOptions("\nEnter point starting ID (1, A1, 1A, A, A1B): ");
                    psoPointType.DefaultValue = "1";
                    PromptResult resultNumb = doc.Editor.GetString(psoPointType);
                    if (resultNumb.Status == PromptStatus.OK)
                    {
                        // Defaults to Boundary here, unlike the single-point command which
                        // defaults to Center.
                        string pointType = "1";
                        string pointCode = "";
                        string midText = "";

                        bool changeMidText = false;

                        PromptKeywordOptions pko = new PromptKeywordOptions("\nSelect point type: ");
                        pko.AllowNone = false;
                        pko.Keywords.Add("Axis");
                        pko.Keywords.Add("Boundary");
                        pko.Keywords.Add("Center");
                        pko.Keywords.Default = "Boundary";
                        PromptResult pr = ed.GetKeywords(pko);
                        if (pr.Status == PromptStatus.OK)
                        {
                            switch (pr.StringResult.Substring(0, 1))
                            {
                                case "A":
                                    pointType = "2";
                                    // Only axis points get station text and the station start
                                    // prompt; for other types stationStart stays 0 and midText
                                    // stays empty.
                                    changeMidText = true;
                                    break;
                                case "B":
                                    pointType = "1";
                                    break;
                                case "C":
                                    pointType = "3";
                                    break;
                            }
                        }
                        if (changeMidText)
                        {
                            PromptDoubleResult resultStationStart;
                            // Repeats until a number or a cancel comes back; Stationnumbering also
                            // asks for 0 to 6 decimal digits, while Normalnumbering only switches
                            // the label back to prefix + counter + postfix.
                            do
                            {
                                PromptDoubleOptions pdoScale = new PromptDoubleOptions("\nEnter point station beginning value: ");
                                pdoScale.DefaultValue = 0;
                                pdoScale.UseDefaultValue = true;
                                pdoScale.AllowNone = false;
                                pdoScale.AllowNegative = false;
                                pdoScale.Keywords.Add("Stationnumbering");
                                pdoScale.Keywords.Add("Normalnumbering");
                                pdoScale.Keywords.Default = "Stationnumbering";
                                resultStationStart = doc.Editor.GetDouble(pdoScale);

                                if (resultStationStart.Status == PromptStatus.Keyword)
                                {
                                    stationNumbering = resultStationStart.StringResult;
                                    if (stationNumbering == "Stationnumbering")
                                    {
                                        PromptIntegerOptions pioPointIdSeparate = new PromptIntegerOptions("\nEnter the number of digits after the decimal point: ");
                                        pioPointIdSeparate.AllowNone = false;
                                        pioPointIdSeparate.LowerLimit = 0;
                                        pioPointIdSeparate.UpperLimit = 6;
                                        pioPointIdSeparate.DefaultValue = 0;
                                        pioPointIdSeparate.UseDefaultValue = true;
                                        PromptIntegerResult resultNumberOfDigits = doc.Editor.GetInteger(pioPointIdSeparate);
                                        if (resultNumberOfDigits.Status == PromptStatus.OK)
                                        {
                                            NumberOfDigits = resultNumberOfDigits.Value;
                                        }
                                    }
                                }
                            }
                            while (resultStationStart.Status == PromptStatus.Keyword);
                            // A cancelled start prompt leaves stationStart at 0.
                            if (resultStationStart.Status == PromptStatus.OK)
                            {
                                stationStart = resultStationStart.Value;
                            }
                        }

                        PromptStringOptions pointCodePrompt = new PromptStringOptions("\nEnter point code: ");
                        PromptResult resultPointCode = doc.Editor.GetString(pointCodePrompt);
                        if (resultPointCode.Status == PromptStatus.OK)
                        {
                            pointCode = resultPointCode.StringResult;
                        }

                        string pointNumberPrefix;
                        string pointNumberPostfix;
                        string pointNumberStart = resultNumb.StringResult;

                        int pointNumber = CoordExExtensions.GetStartNumbering(pointNumberStart, out pointNumberPrefix, out pointNumberPostfix);

                        using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                        {
                            Polyline poly = (Polyline)acTrans.GetObject(resultPoly.ObjectId, OpenMode.ForRead);

                            BlockTable bt = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                            ObjectId btr_Type = bt[CoordExSettings.BlockName];
                            BlockTableRecord blok = (BlockTableRecord)acTrans.GetObject(btr_Type, OpenMode.ForRead);

                            BlockTableRecord currentSpace = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                                // Vertex mode reuses blocks already on the vertices; any other
                                // mode value is treated as spacing mode.
                                if (coordSys == "Vertex")
                                {
                                    // Keyed by vertex index, so a vertex that already has a block
                                    // is updated rather than given a duplicate.
                                    Dictionary<int, BlockReference> vertBrDic = CoordExExtensions.CoordEx_GetExistingBlkRefsOnPolylineVertex(poly, acTrans);

                                    for (int i = 0; i <= poly.NumberOfVertices - 1; i++)
                                    {
                                        Point3d vertPoint = poly.GetPoint3dAt(i);

                                        string resultCode = (pointNumberPrefix + pointNumber.ToString() + pointNumberPostfix);

                                        // The counter advances for every vertex, including those
                                        // whose block is only updated, so labels stay in step with
                                        // vertex order.
                                        pointNumber++;
                                        if (changeMidText)
                                        {
                                            // Station is distance along the polyline plus the
                                            // start value; a vertex 250 units along with
                                            // stationStart 1000 gives 1250. With station numbering
                                            // that value replaces the label, and the centre text
                                            // shows it times StationOnAxisMultiplier at
                                            // StationOnAxisPrecision.
                                            double centralValue = poly.GetDistAtPoint(vertPoint) + stationStart;
                                            if (stationNumbering == "Stationnumbering") resultCode = CoordExExtensions.GetStationNumber(centralValue, NumberOfDigits);
                                            centralValue *= CoordExSettings.StationOnAxisMultiplier;
                                            midText = centralValue.AsString(CoordExSettings.StationOnAxisPrecision);
                                        }
                                        if (vertBrDic.ContainsKey(i))
                                        {
                                            BlockReference br = vertBrDic[i];
                                            // Existing references come back opened for read, so
                                            // they are upgraded before their attributes are
                                            // rewritten.
                                            br.UpgradeOpen();
                                            CoordExExtensions.CoordEx_SetBlockRefAttribRefsValues(br, acTrans, resultCode, pointCode, midText, pointType);
                                        }
                                        else CoordExExtensions.CoordEx_InsertBlockReference(acCurDb, acTrans, currentSpace, blok, vertPoint, resultCode, pointCode, midText, pointType);
                                    }
                                }
                                else
                                {
                                // For axis points the first mark is shifted so stations land on
                                // multiples of the spacing; with stationStart 250 and spacing 100
                                // the loop steps 150, 50, -50, and the absolute value makes the
                                // first mark 50 units in, at station 300. A start of 200 stops at
                                // 0.
                                double tempAddV = stationStart;
                                if (changeMidText)
                                {
                                    while (tempAddV > 0) tempAddV -= vertAdd;
                                    tempAddV = Math.Abs(tempAddV);
                                }
                                // The loop test is strictly less than the length, so a mark
                                // falling exactly on the polyline end is not placed.
                                double vertEnd = poly.Length;

                                for (double i = tempAddV; i < vertEnd; i += vertAdd)
                                {
                                    // Distance is turned into a curve parameter and then a point,
                                    // which follows arcs as well as straight segments.
                                    double param = poly.GetParameterAtDistance(i);
                                    Point3d vertPoint = poly.GetPointAtParameter(param);

                                    string resultCode = (pointNumberPrefix + pointNumber.ToString() + pointNumberPostfix);

                                    pointNumber++;
                                    if (changeMidText)
                                    {
                                        // The point came from distance i, so this value is about i
                                        // + stationStart, the station that the shifted start keeps
                                        // on a multiple of the spacing.
                                        double centralValue = poly.GetDistAtPoint(vertPoint) + stationStart;

                                        if (stationNumbering == "Stationnumbering") resultCode = CoordExExtensions.GetStationNumber(centralValue, NumberOfDigits);
                                        centralValue *= CoordExSettings.StationOnAxisMultiplier;

                                        midText = centralValue.AsString(CoordExSettings.StationOnAxisPrecision);
                                    }
                                    // Spacing mode always inserts new references; it does not look
                                    // for blocks already on the polyline.
                                    CoordExExtensions.CoordEx_InsertBlockReference(acCurDb, acTrans, currentSpace, blok, vertPoint, resultCode, pointCode, midText, pointType);
                                }
                            }
                            

                            // All vertex updates and insertions are committed together, so they
                            // are kept or lost as one.
                            acTrans.Commit();

                        }
                    }
                }
            }
        }

        #endregion



    }
}
