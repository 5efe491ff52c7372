/*
 * Defines three ZwCAD commands that place, renumber and restyle coordinate-point block references,
 * and each one does nothing unless AppLicense.IsActive is true. All three read the shared static
 * CoordExSettings for the block name, layer, attribute tags, visibility flags, scale and station
 * formatting. STK2_COORDEXSETT opens a settings dialog and then shows or hides two attributes on
 * every matching block. STK2_COORDEXPOINT lets the user drag new blocks into place one by one, and
 * STK2_COORDEXPOLY places or updates blocks at polyline vertices or at fixed distances along a
 * polyline. Both placing commands first commit CoordEx_SetEnvironment in its own transaction, and
 * then name their points from the infix, number and postfix that GetStartNumbering returns.
 */
using SkaiTopas.ActivityDetails;
using System;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

// This line is not mandatory, but improves loading performances
[assembly: CommandClass(typeof(SkaiTopas.MyCommands))]

namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        public static string MyAssemblyPath;
        public static string MyAssemblyName;
        /// <summary>
        /// Each command checks this first. If IsActive is false, the command returns without
        /// prompting or touching the drawing.
        /// </summary>
        public static Dravirio_License AppLicense;
        public static SkaiTopasDataSet DataSet;
        public static TEDR_DataSet TEDRdataSet;
        public static MyDwgFunctions AppFunctions;
        public static Database TemplateDatabase;
        /// <summary>
        /// Each command reads this without a null check, so it must be assigned before any command
        /// runs. It supplies the block name and layer, the attribute tags and their visibility
        /// flags, the insertion scale, and the station multiplier and precision.
        /// </summary>
        public static CoordExSettingsData CoordExSettings;

        public static ActivityDetails.ActivityDetails MyActivityDetails;


        public static bool NetworksLineWeightBold;
        public static Database SKadaTemplateDatabase;


        [CommandMethod("SkaiTopas", "STK2_COORDEXSETT", CommandFlags.Modal)]
        public void STK2_COORDEXSETT()
        {
            if (AppLicense.IsActive)
            {
                // The selection and attribute changes below run only after this modal dialog
                // closes, and they use whatever CoordExSettings holds at that point.
                Dlg_CoordExSett dlg = new();
                Application.ShowModalWindow(
                    Application.MainWindow.Handle,
                    dlg, true);
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The AND group requires both the block name and the layer to match, so a
                    // block of the right name on another layer is left alone.
                    TypedValue[] filterlist = new TypedValue[4];
                    filterlist[0] = new TypedValue((int)DxfCode.Operator, "<AND");
                    filterlist[1] = new TypedValue((int)DxfCode.BlockName, CoordExSettings.BlockName);
                    filterlist[2] = new TypedValue((int)DxfCode.LayerName, CoordExSettings.Layer);
                    filterlist[3] = new TypedValue((int)DxfCode.Operator, "AND>");
                    SelectionFilter filter = new SelectionFilter(filterlist);
                    // When nothing matches, the status is not OK, so the loop is skipped and the
                    // empty transaction is still committed.
                    PromptSelectionResult psr = doc.Editor.SelectAll(filter);
                    if (psr.Status == PromptStatus.OK)
                    {
                        SelectionSet ss = psr.Value;
                        foreach (SelectedObject item in ss)
                        {
                            // Blocks are opened for read. Only the attributes whose visibility
                            // actually has to change are later upgraded to write.
                            BlockReference bref = (BlockReference)trans.GetObject(item.ObjectId, OpenMode.ForRead);
                            AttributeReference aref = bref.GetAttributeReference(trans, CoordExSettings.CodeTag);
                            // Invisible equal to CodeVisible means the attribute is in the
                            // opposite state from the one wanted. For example, with CodeVisible
                            // true and Invisible true, the attribute is switched to visible.
                            // Attributes already in the wanted state, and blocks lacking the tag
                            // (null), are skipped.
                            if (aref != null && aref.Invisible == CoordExSettings.CodeVisible)
                            {
                                aref.UpgradeOpen();
                                aref.Invisible = !CoordExSettings.CodeVisible;
                            }
                            aref = bref.GetAttributeReference(trans, CoordExSettings.StationOnAxisTag);
                            if (aref != null && aref.Invisible == CoordExSettings.StationOnAxisVisible)
                            {
                                aref.UpgradeOpen();
                                aref.Invisible = !CoordExSettings.StationOnAxisVisible;
                            }
                        }
                    }
                    // The commit is what keeps the visibility changes; disposing the transaction
                    // without it would roll them back.
                    trans.Commit();
                }
            }
        }

        [CommandMethod("SkaiTopas", "STK2_COORDEXPOINT", CommandFlags.Modal)]
        public void STK2_COORDEXPOINT()
        {
            if (AppLicense.IsActive)
            {

                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The environment step runs in its own committed transaction, so its effects
                    // remain even if the user cancels one of the prompts that follow.
                    CoordExExtensions.CoordEx_SetEnvironment(db, trans);
                    trans.Commit();
                }

                PromptStringOptions pso = new(
                    "\nEnter point starting number ( 1, A1, 1A, A, A1B): ");
                pso.DefaultValue = "1";
                var pr = doc.Editor.GetString(pso);
                if (pr.Status == PromptStatus.OK)
                {
                    // The codes are Boundary = "1", Axis = "2" and Center = "3". The first letter
                    // of the chosen keyword picks the code, and "3" stays if the keyword prompt
                    // does not return OK.
                    string pType = "3";
                    string pointLetter = "";
                    PromptKeywordOptions pko =
                            new("\nSelect point type: ");
                    pko.AllowNone = false;
                    pko.Keywords.Add("Axis");
                    pko.Keywords.Add("Boundary");
                    pko.Keywords.Add("Center");
                    pko.Keywords.Default = "Center";
                    PromptResult pkr = ed.GetKeywords(pko);
                    if (pkr.Status == PromptStatus.OK)
                    {
                        switch (pkr.StringResult.Substring(0, 1))
                        {
                            case "A":
                                pType = "2";
                                break;

                            case "B":
                                pType = "1";
                                break;

                            case "C":
                                pType = "3";
                                break;
                        }
                    }
                    PromptStringOptions pso_letter = new(
                        "\nEnter point code: ");
                    PromptResult pr_letter = doc.Editor.GetString(pso_letter);
                    if (pr_letter.Status == PromptStatus.OK)
                    {
                        // If the code prompt is cancelled, pointLetter stays empty and placement
                        // still goes ahead.
                        pointLetter = pr_letter.StringResult;
                    }
                    string ptFullName = pr.StringResult;
                    // Only the numeric part advances, and names are rebuilt as infix + number +
                    // postfix. For example, a return of infix "A", number 7 and postfix "B" gives
                    // "A7B", then "A8B", and so on.
                    int number = CoordExExtensions.GetStartNumbering(ptFullName, out string infix, out string postfix);
                    bool stopped = false;
                    // Each placement uses its own transaction, so points already committed stay in
                    // the drawing when the user later cancels the jig.
                    do
                    {
                        using (Transaction trans = db.TransactionManager.StartTransaction())
                        {

                            BlockTable bt = (BlockTable)
                                trans.GetObject(
                                    db.BlockTableId,
                                    OpenMode.ForRead);
                            // The indexer throws if the drawing has no block definition with this
                            // name.
                            ObjectId btrId = bt[CoordExSettings.BlockName];
                            BlockTableRecord btr = (BlockTableRecord)
                                trans.GetObject(
                                    btrId,
                                    OpenMode.ForRead);
                            // The reference is created at the origin and scaled first. The jig
                            // then moves it to the picked location.
                            BlockReference bref = new(Point3d.Origin, btrId);
                            bref.ScaleFactors = new Scale3d(CoordExSettings.Scale);
                            bref.SetDatabaseDefaults();
                            // A false result from the jig (for example, a cancelled pick) ends the
                            // loop. The reference was never appended, so aborting leaves no trace.
                            if (BlockMovingJig.Jig(bref, "\nPick point location: "))
                            {
                                BlockTableRecord currentSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
                                // The reference must be appended and registered with the
                                // transaction before attributes are added from the definition,
                                // because the attribute references are added to a reference that
                                // is already in the database.
                                currentSpace.AppendEntity(bref);
                                trans.AddNewlyCreatedDBObject(bref, true);
                                bref.NewBlockRefAppendAttribFromBlockDef(trans, btr);
                                bref.CoordEx_SetBlockRefAttribRefsValues(
                                trans,
                                infix + number.ToString() + postfix,
                                pointLetter,
                                "",
                                pType);
                                // The number advances only after a successful placement, so a
                                // cancelled pick does not skip an ID.
                                number++;
                                trans.Commit();
                            }
                            else
                            {
                                stopped = true;
                                trans.Abort();
                            }
                        }
                    } while (!stopped);
                }
            }
        }



        [CommandMethod("SkaiTopas", "STK2_COORDEXPOLY", CommandFlags.Modal)]
        public void STK2_COORDEXPOLY()
        {
            if (AppLicense.IsActive)
            {

                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    CoordExExtensions.CoordEx_SetEnvironment(db, trans);
                    trans.Commit();
                }

                // These defaults hold unless the user picks the Measure keyword: vertex placement,
                // and a spacing of 100 drawing units.
                string mode = "Vertex";
                double segment_length = 100;
                PromptEntityOptions peo = new(
                    "\nSelect polyline to coordinate: ");
                peo.SetRejectMessage("\nSelect only POLYLINE object: ");
                peo.AddAllowedClass(typeof(Polyline), false);
                peo.Keywords.Add("Vertex");
                peo.Keywords.Add("Measure");
                peo.Keywords.Default = "Vertex";
                PromptEntityResult per;
                // Typing a keyword instead of picking switches the mode and prompts again, and the
                // default keyword follows the last choice. In Measure mode, a non-OK length prompt
                // keeps the previous segment_length.
                while (true)
                {
                    per = ed.GetEntity(peo);
                    if (per.Status != PromptStatus.Keyword) break;
                    mode = per.StringResult;
                    if (mode == "Measure")
                    {
                        peo.Keywords.Default = "Measure";
                        PromptDoubleOptions pdo = new PromptDoubleOptions("\nSegment length: ");
                        pdo.DefaultValue = 100;
                        pdo.UseDefaultValue = true;
                        pdo.AllowZero = false;
                        pdo.AllowNegative = false;
                        pdo.AllowNone = false;
                        PromptDoubleResult pdr = ed.GetDouble(pdo);
                        if (pdr.Status == PromptStatus.OK) segment_length = pdr.Value;
                    }
                    else
                    {
                        peo.Keywords.Default = "Vertex";
                    }
                }
                // Any result other than a successful pick, such as a cancel, ends the command
                // without changes.
                if (per.Status == PromptStatus.OK)
                {
                    string stationMethod = "Stationnumbering";
                    int stationPrecision = 0;
                    double stationLength = 0;
                    PromptStringOptions pso = new(
                        "\nEnter point starting ID (1, A1, 1A, A, A1B): ");
                    pso.DefaultValue = "1";
                    var pr = doc.Editor.GetString(pso);
                    if (pr.Status == PromptStatus.OK)
                    {
                        string pType = "1";
                        string station = "";
                        string pointLetter = "";
                        // Only the Axis type turns on station calculation. For Boundary and
                        // Center, station stays empty and IDs come from the running number.
                        bool polylineMeasure = false;
                        PromptKeywordOptions pko =
                                new("\nSelect point type: ");
                        pko.AllowNone = false;
                        pko.Keywords.Add("Axis");
                        pko.Keywords.Add("Boundary");
                        pko.Keywords.Add("Center");
                        pko.Keywords.Default = "Boundary";
                        PromptResult pkr = ed.GetKeywords(pko);
                        if (pkr.Status == PromptStatus.OK)
                        {
                            switch (pkr.StringResult.Substring(0, 1))
                            {
                                case "A":
                                    pType = "2";
                                    polylineMeasure = true;
                                    break;

                                case "B":
                                    pType = "1";
                                    break;

                                case "C":
                                    pType = "3";
                                    break;
                            }
                        }
                        if (polylineMeasure)
                        {
                            PromptDoubleResult pdrz;
                            // As in the pick loop, a keyword changes the numbering method and
                            // prompts again. Stationnumbering also asks for 0 to 6 decimal digits.
                            // The loop ends on any non-keyword result, and stationLength changes
                            // only on OK.
                            while (true)
                            {
                                PromptDoubleOptions pdoz = new PromptDoubleOptions("\nEnter point station beginning value: ");
                                pdoz.DefaultValue = 0;
                                pdoz.UseDefaultValue = true;
                                pdoz.AllowNone = false;
                                pdoz.AllowNegative = false;
                                pdoz.Keywords.Add("Stationnumbering");
                                pdoz.Keywords.Add("Normalnumbering");
                                pdoz.Keywords.Default = "Stationnumbering";
                                pdrz = ed.GetDouble(pdoz);
                                if (pdrz.Status != PromptStatus.Keyword) break;
                                stationMethod = pdrz.StringResult;
                                if (stationMethod == "Stationnumbering")
                                {
                                    PromptIntegerOptions pio = new PromptIntegerOptions("\nEnter the number of digits after the decimal point: ");
                                    pio.AllowNone = false;
                                    pio.LowerLimit = 0;
                                    pio.UpperLimit = 6;
                                    pio.DefaultValue = 0;
                                    pio.UseDefaultValue = true;
                                    PromptIntegerResult pir = ed.GetInteger(pio);
                                    if (pir.Status == PromptStatus.OK) stationPrecision = pir.Value;
                                }
                            }
                            if (pdrz.Status == PromptStatus.OK) stationLength = pdrz.Value;
                        }
                        PromptStringOptions pso_letter = new(
                            "\nEnter point code: ");
                        PromptResult pr_letter = doc.Editor.GetString(pso_letter);
                        if (pr_letter.Status == PromptStatus.OK)
                        {
                            pointLetter = pr_letter.StringResult;
                        }
                        string ptFullName = pr.StringResult;
                        int number = CoordExExtensions.GetStartNumbering(ptFullName, out string infix, out string postfix);
                        // All points are created or updated in this one transaction, which
                        // contains no prompts. It is committed once at the end.
                        using (Transaction trans = db.TransactionManager.StartTransaction())
                        {
                            Polyline polyline = (Polyline)
                            trans.GetObject(
                                per.ObjectId,
                                OpenMode.ForRead);
                            BlockTable bt = (BlockTable)
                                trans.GetObject(
                                    db.BlockTableId,
                                    OpenMode.ForRead);
                            ObjectId btrId = bt[CoordExSettings.BlockName];
                            BlockTableRecord btr = (BlockTableRecord)
                                trans.GetObject(
                                    btrId,
                                    OpenMode.ForRead);
                            // The current space is opened for write once and is shared by every
                            // insertion below.
                            BlockTableRecord currentSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);

                            if (mode == "Vertex")
                            {
                                // The map is keyed by vertex index and holds the blocks already
                                // sitting on vertices. Those blocks are updated in place, so
                                // rerunning the command does not stack duplicates.
                                var dict = polyline.CoordEx_GetExistingBlkRefsOnPolylineVertex(trans);
                                for (int i = 0; i < polyline.NumberOfVertices; i++)
                                {
                                    Point3d pt = polyline.GetPoint3dAt(i);
                                    // The running number advances for every vertex, including
                                    // reused blocks and those renamed by station numbering.
                                    string outPtFullName = infix + number.ToString() + postfix;
                                    number++;
                                    if (polylineMeasure)
                                    {
                                        // The station is the distance along the polyline plus the
                                        // start value. For example, a vertex 250 along the
                                        // polyline with a start of 1000 gives 1250. The name uses
                                        // this raw value, and the station attribute uses it after
                                        // StationOnAxisMultiplier is applied.
                                        double measure = polyline.GetDistAtPoint(pt) + stationLength;
                                        if (stationMethod == "Stationnumbering")
                                        {
                                            outPtFullName = CoordExExtensions.GetStationNumber(measure, stationPrecision);
                                        }
                                        measure *= CoordExSettings.StationOnAxisMultiplier;
                                        station = measure.AsString(CoordExSettings.StationOnAxisPrecision);
                                    }

                                    if (dict.ContainsKey(i))
                                    {
                                        // The reference comes from the map opened for read, so it
                                        // is upgraded before its attribute values are overwritten.
                                        BlockReference bref = dict[i];
                                        bref.UpgradeOpen();
                                        bref.CoordEx_SetBlockRefAttribRefsValues(
                                            trans,
                                            outPtFullName,
                                            pointLetter,
                                            station,
                                            pType);
                                    }
                                    else
                                    {
                                        CoordExExtensions.CoordEx_InsertBlockReference(db,
                                            trans,
                                            currentSpace,
                                            btr,
                                            pt,
                                            outPtFullName,
                                            pointLetter,
                                            station,
                                            pType);
                                    }
                                }
                            }
                            else
                            {
                                // This finds the distance from the polyline start to the first
                                // whole multiple of segment_length in station terms. With a start
                                // of 250 and a spacing of 100, shift goes 150, 50, -50, so the
                                // result is 50, and the first point lands at station 300. A start
                                // of 0 or 200 gives shift 0.
                                double shift = stationLength;
                                while (shift > 0)
                                {
                                    shift = shift - segment_length;
                                }
                                shift = Math.Abs(shift);
                                double curveLength = polyline.Length;
                                double step = shift;
                                // The comparison is strict, so no point is placed at exactly the
                                // full length. A 300-long polyline with shift 0 and spacing 100
                                // gets points at 0, 100 and 200.
                                while (step < curveLength)
                                {

                                    // The distance is converted to a curve parameter and then to a
                                    // point, which handles arc segments as well as straight ones.
                                    double newParam = polyline.GetParameterAtDistance(step);
                                    Point3d pt = polyline.GetPointAtParameter(newParam);

                                    string outPtFullName = infix + number.ToString() + postfix;
                                    number++;
                                    if (polylineMeasure)
                                    {
                                        // The distance is measured again from the placed point, so
                                        // it matches step, and the station is built the same way
                                        // as in vertex mode.
                                        double measure = polyline.GetDistAtPoint(pt) + stationLength;
                                        if (stationMethod == "Stationnumbering")
                                        {
                                            outPtFullName = CoordExExtensions.GetStationNumber(measure, stationPrecision);
                                        }
                                        measure *= CoordExSettings.StationOnAxisMultiplier;
                                        station = measure.AsString(CoordExSettings.StationOnAxisPrecision);
                                    }

                                    // Measure mode always inserts new blocks. Blocks left from
                                    // earlier runs are not looked up or reused.
                                    CoordExExtensions.CoordEx_InsertBlockReference(db,
                                        trans,
                                            currentSpace,
                                            btr,
                                            pt,
                                            outPtFullName,
                                            pointLetter,
                                            station,
                                            pType);

                                    step = step + segment_length;
                                }
                            }
                            // Without this commit, every block inserted or updated above would be
                            // rolled back when the transaction is disposed.
                            trans.Commit();
                        }
                    }
                }
            }
        }
    }
}
