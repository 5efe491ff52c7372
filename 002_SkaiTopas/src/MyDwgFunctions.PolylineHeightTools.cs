/*
 * Four interactive commands edit the active drawing, each inside one transaction. The first joins
 * same-name, same-layer blocks into a polyline ordered by a numeric attribute. The second converts
 * selected lightweight polylines to ClipperLib integer paths, chains open paths that share end
 * points, offsets each chain, unions the results and draws them as one semi-transparent solid
 * hatch in the current space. The third inserts new altitude blocks at picked points, with values
 * interpolated by distance along the path through them. The fourth recomputes an altitude block's
 * Altitude and Atskaita values from the diameters stored on the pipe entity it touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;

using Bricscad.ApplicationServices;
using Bricscad.EditorInput;

using ClipperLib;

namespace SkaiTopas
{
    /// <summary>
    /// No fields are declared here, so nothing is shared between commands; each method fetches the
    /// active document, database and editor on its own.
    /// </summary>
    public class MyDwgFunctions
    {
        /// <summary>
        /// Builds a polyline from a start block, an end block and every visible block in the
        /// current space with the same block name, layer and code value whose number lies strictly
        /// between the two picked numbers. Example: start 5, end 9, other blocks 6, 7 and 12 give
        /// vertices 5, 6, 7, 9.
        /// </summary>
        public void DrawPolylineByBlockRefPositions()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions oEntOpt = new PromptEntityOptions("\nParink polilinijos pradžios bloką: ");
            oEntOpt.SetRejectMessage("\nKlaida! Parink bloką! ");
            oEntOpt.AddAllowedClass(typeof(BlockReference), false);

            PromptEntityResult oEntRes = ed.GetEntity(oEntOpt);
            if (oEntRes.Status != PromptStatus.OK) { ed.WriteMessage("\nKomanda nutraukta! Neparinktas polilinijos pradžios blokas! "); return; }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference myBlockReference_1 = (BlockReference)tr.GetObject(oEntRes.ObjectId, OpenMode.ForRead);
                string layerName = myBlockReference_1.Layer;
                // The name and layer read here are the keys used both for the end-block selection
                // filter and for the scan over the current space.
                string blockName = myBlockReference_1.OriginName();
                Dictionary<string, string> attribValues_1 = myBlockReference_1.GetAllAttribRefValues(tr);
                string numAttribName = "";
                string codeAttribName = "";
                // Number tags are tried in the order NR, NR., NUMERIS, and the first one found on
                // the start block is the tag read from every other block.
                if (attribValues_1.ContainsKey("NR")) { numAttribName = "NR"; }
                else if (attribValues_1.ContainsKey("NR.")) { numAttribName = "NR."; }
                else if (attribValues_1.ContainsKey("NUMERIS")) { numAttribName = "NUMERIS"; }
                // The code tag is optional; when neither tag exists the name stays empty and the
                // start code stays empty.
                if (attribValues_1.ContainsKey("CODE")) { codeAttribName = "CODE"; }
                else if (attribValues_1.ContainsKey("KODAS")) { codeAttribName = "KODAS"; }
                if (numAttribName.Length > 0)
                {
                    string numAttribValue_1 = attribValues_1[numAttribName];
                    string codeAttribValue_1 = "";
                    if (codeAttribName.Length > 0) { codeAttribValue_1 = attribValues_1[codeAttribName]; }
                    long boStart_No;
                    // The number must parse as a whole long; a value such as "12a" or "3.5" fails
                    // and the command ends with the message in the else branch below.
                    bool boStart_No_isNumber = long.TryParse(numAttribValue_1, out boStart_No);
                    if (boStart_No_isNumber)
                    {
                        // filtuojam pagal objekto tipą, bloko pavadinimą ir sluoksnį
                        TypedValue[] filterlist = new TypedValue[3];
                        // The filter limits the second pick to inserts of the same block name and
                        // layer as the start block, so the user cannot pick an unrelated block.
                        filterlist.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                        filterlist.SetValue(new TypedValue((int)DxfCode.BlockName, blockName), 1);
                        filterlist.SetValue(new TypedValue((int)DxfCode.LayerName, layerName), 2);

                        PromptSelectionOptions opts = new PromptSelectionOptions();
                        opts.MessageForAdding = "\nParink polilinijos pabaigos bloką: ";
                        // SingleOnly ends the selection after one pick, which is why only Value[0]
                        // is read.
                        opts.SingleOnly = true;

                        SelectionFilter filter = new SelectionFilter(filterlist);
                        PromptSelectionResult selRes = ed.GetSelection(opts, filter);
                        if (selRes.Status != PromptStatus.OK) { ed.WriteMessage("\nKomanda nutraukta! Neparinktas polilinijos pabaigos blokas! "); return; }
                        BlockReference myBlockReference_2 = (BlockReference)tr.GetObject(selRes.Value[0].ObjectId, OpenMode.ForRead);
                        // The dictionary variable is reused; the start block's number and code are
                        // already copied out, so overwriting it loses nothing.
                        attribValues_1 = myBlockReference_2.GetAllAttribRefValues(tr);
                        string numAttribValue_2 = "";
                        // An end block without the start block's number tag keeps an empty string,
                        // which fails the parse below.
                        if (attribValues_1.ContainsKey(numAttribName)) { numAttribValue_2 = attribValues_1[numAttribName]; }
                        long boEnd_No;
                        bool boEnd_No_isNumber = long.TryParse(numAttribValue_2, out boEnd_No);
                        if (boEnd_No_isNumber)
                        {
                            // Equal numbers are rejected here, which also keeps the second Add
                            // below from throwing on a duplicate key.
                            if (boStart_No != boEnd_No)
                            {
                                // surūšiuojam pagal numerį
                                SortedDictionary<long, Point2d> numPoints = new SortedDictionary<long, Point2d>();
                                // Keys are block numbers, so a number can map to only one
                                // position.
                                numPoints.Add(boStart_No, myBlockReference_1.Position.ToPoint2d());
                                numPoints.Add(boEnd_No, myBlockReference_2.Position.ToPoint2d());
                                // traversinam bloko įrašą ir renkam duomenis
                                ObjectId objID;
                                // The current space is opened for read and only upgraded to write
                                // once the polyline is ready.
                                BlockTableRecord currentSpace = db.GetCurrentSpace(tr, OpenMode.ForRead);
                                foreach (ObjectId id in currentSpace)
                                {
                                    objID = id;
                                    // The DXF class name is checked from the id before opening, so
                                    // non-insert objects are never opened.
                                    string className = objID.ObjectClass.DxfName;
                                    if (className != "INSERT") { continue; }
                                    BlockReference myBlockReference_N = (BlockReference)tr.GetObject(objID, OpenMode.ForRead);
                                    if (myBlockReference_N.OriginName() != blockName) { continue; }
                                    if (myBlockReference_N.Layer != layerName) { continue; }
                                    if (!myBlockReference_N.Visible) { continue; }
                                    attribValues_1 = myBlockReference_N.GetAllAttribRefValues(tr);
                                    // A block with the same name and layer that lacks the number tag
                                    // found on the start block gets an empty number.
                                    string numAttribValue_N = attribValues_1.ContainsKey(numAttribName) ? attribValues_1[numAttribName] : "";
                                    string codeAttribValue_N = "";
                                    // When the start block had no code tag, the empty tag name is
                                    // looked up, and both code values stay empty, so the code does
                                    // not filter anything out.
                                    if (attribValues_1.ContainsKey(codeAttribName))
                                    {
                                        codeAttribValue_N = attribValues_1[codeAttribName];
                                    }
                                    long boN_No;
                                    bool boN_No_isNumber = long.TryParse(numAttribValue_N, out boN_No);
                                    // Code values must match exactly as strings, and the number
                                    // must parse as a long.
                                    if (boN_No_isNumber && codeAttribValue_1 == codeAttribValue_N)
                                    {
                                        // Both orders are accepted: for start 9 and end 5, blocks
                                        // numbered 6, 7 and 8 qualify, while 5 and 9 themselves
                                        // are excluded because the bounds are strict.
                                        if ((boN_No > boStart_No && boN_No < boEnd_No) || (boN_No < boStart_No && boN_No > boEnd_No))
                                        {
                                            // When two blocks share a number, the one met first in
                                            // the current space's iteration order is kept.
                                            if (!numPoints.ContainsKey(boN_No))
                                            {
                                                numPoints.Add(boN_No, myBlockReference_N.Position.ToPoint2d());
                                            }
                                        }
                                    }
                                }
                                // Piešiam Polilinija
                                // ----------------
                                Polyline myPL = new Polyline();
                                myPL.SetDatabaseDefaults();
                                int i = -1;
                                // Vertices always follow ascending number, so picking 9 first and
                                // 5 second still gives a polyline that starts at block 5.
                                foreach (KeyValuePair<long, Point2d> point in numPoints.OrderBy(key => key.Key))
                                {
                                    i++;
                                    // Zero bulge and zero widths give straight segments through
                                    // the 2D insertion points.
                                    myPL.AddVertexAt(i, point.Value, 0.0, 0.0, 0.0);
                                }
                                // Įrašom į brėžinio pasirinktą erdvę
                                // ------------------
                                currentSpace.UpgradeOpen();
                                currentSpace.AppendEntity(myPL);
                                tr.AddNewlyCreatedDBObject(myPL, true);
                            }
                            else
                            {
                                ed.WriteMessage("\nKlaida! Polilinijos pradžios ir pabaigos bloko numeriai yra lygūs! ");
                            }
                        }
                        else
                        {
                            ed.WriteMessage("\nKlaida! Polilinijos pabaigos bloko numeris nėra skaičius! ");
                        }
                    }
                    else
                    {
                        ed.WriteMessage("\nKlaida! Polilinijos pradžios bloko numeris nėra skaičius! ");
                    }
                }
                else
                {
                    ed.WriteMessage("\nKlaida! Blokas neturi atributo „NUMERIS“ arba „NR“ arba „NR.“! ");
                }
                // The transaction is committed on every path; on the error paths nothing was
                // modified, so the commit only ends it.
                tr.Commit();
            }
        }
        /// <summary>
        /// Offsets selected polylines by a user distance and draws the union of all offsets as one
        /// hatch. Keywords at the distance prompt switch between round joins and square joins, and
        /// the square choice also asks whether ends are extended. Coordinates are scaled by 100000
        /// into integers for ClipperLib, and the offset distance and arc tolerance use the same
        /// factor.
        /// </summary>
        public void InflatePolylines()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            // Pasirenkam linijinius elementus
            TypedValue[] filterlist = new TypedValue[1];
            // Only LWPOLYLINE entities pass the filter, matching the Polyline cast below.
            filterlist.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);

            SelectionFilter filter = new SelectionFilter(filterlist);

            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.MessageForAdding = "\nParink polilinijas: ";
            opts.AllowDuplicates = false;
            PromptSelectionResult objSelection = ed.GetSelection(opts, filter);
            if (objSelection.Status != PromptStatus.OK) { return; }

            PromptDoubleOptions doubleOpts_1 = new PromptDoubleOptions("\nĮvesk poslinkio atstumą: ");
            doubleOpts_1.Keywords.Add("jungtis Lanku");
            doubleOpts_1.Keywords.Add("jungtis Kampu");
            doubleOpts_1.Keywords.Default = "jungtis Lanku";
            doubleOpts_1.AllowArbitraryInput = true;
            JoinType jType = JoinType.jtRound;
            EndType jEndType = EndType.etOpenRound;

            PromptDoubleResult doubleRes_1;
            // Each keyword reply updates the join settings and the default keyword, then asks
            // again; the loop ends on a number, a cancel or any other non-keyword status.
            while (true)
            {
                doubleRes_1 = ed.GetDouble(doubleOpts_1);
                if (doubleRes_1.Status != PromptStatus.Keyword) { break; }
                // Keywords are told apart by their capital letter, as in "jungtis
                // Lanku" and "jungtis Kampu".
                if (doubleRes_1.StringResult.Contains("L"))
                {
                    doubleOpts_1.Keywords.Default = "jungtis Lanku";
                    jType = JoinType.jtRound;
                    jEndType = EndType.etOpenRound;
                }
                else
                {
                    doubleOpts_1.Keywords.Default = "jungtis Kampu";
                    jType = JoinType.jtSquare;
                    // Clipper's etOpenSquare extends open ends by the offset distance, while
                    // etOpenButt stops the offset flat at the path ends.
                    PromptKeywordOptions keywordOpts = new PromptKeywordOptions("");
                    keywordOpts.Message = "\nAr taikyti poslinkį polilinijų galuose? ";
                    keywordOpts.Keywords.Add("Taip");
                    keywordOpts.Keywords.Add("Ne");
                    keywordOpts.Keywords.Default = "Taip";
                    PromptResult keywordRes = ed.GetKeywords(keywordOpts);
                    // If this prompt is cancelled, the end type keeps its previous value,
                    // etOpenRound at first.
                    if (keywordRes.Status == PromptStatus.OK)
                    {
                        if (keywordRes.StringResult.StartsWith("T")) { jEndType = EndType.etOpenSquare; }
                        else { jEndType = EndType.etOpenButt; }
                    }
                }
            }
            // Only a numeric reply continues; cancel or empty input ends the command before any
            // transaction starts.
            if (doubleRes_1.Status != PromptStatus.OK) { return; }
            double offs = doubleRes_1.Value;


            // Asked for only when round joins are in use, since Clipper's arc tolerance affects
            // only rounded parts.
            double ArcTolerance = 0.15; // [m]
            if (jType == JoinType.jtRound)
            {
                PromptDoubleOptions doubleOpts_2 = new PromptDoubleOptions("\nLankai keičiami į laužtes, įvesk maksimalų nesutapimo atstumą: ");
                doubleOpts_2.UseDefaultValue = true;
                doubleOpts_2.DefaultValue = ArcTolerance;
                PromptDoubleResult doubleRes_2 = ed.GetDouble(doubleOpts_2);
                if (doubleRes_2.Status != PromptStatus.OK) { return; }
                ArcTolerance = doubleRes_2.Value;
            }
            PromptDoubleOptions doubleOpts_3 = new PromptDoubleOptions("\nKontūras optimizuojamas, įvesk maksimalų nesutapimo atstumą: ");
            doubleOpts_3.UseDefaultValue = true;
            // This tolerance is passed only to ToDBHatch when the hatch is built.
            doubleOpts_3.DefaultValue = 0.05; // [m]
            PromptDoubleResult doubleRes_3 = ed.GetDouble(doubleOpts_3);
            if (doubleRes_3.Status != PromptStatus.OK) { return; }
            double rd_neighbourTol = doubleRes_3.Value;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Clipper cpr = new Clipper();
                // ClipperLib's constructor arguments are miter limit and arc tolerance; the arc
                // tolerance set here is overwritten for every path below.
                ClipperOffset co = new ClipperOffset(2.0, 0.25);

                List<List<IntPoint>> groupList = new List<List<IntPoint>>();
                foreach (SelectedObject so in objSelection.Value)
                {
                    Polyline pline = (Polyline)tr.GetObject(so.ObjectId, OpenMode.ForRead);
                    List<IntPoint> group = pline.ToClippPath(100000); // pakeičiam plinijos tipą į ClipperLib objektą
                    groupList.Add(group);
                }

                // polilinijos, kurių galai eina kas į kitą, sujungiamos į vieną:
                for (int x = groupList.Count - 1; x >= 0; x--) // iš apačios į viršų !!!
                {
                    // A path whose first and last points coincide is left alone and never joined.
                    if (groupList[x][0] == groupList[x][groupList[x].Count - 1]) { continue; }
                    for (int y = x - 1; y >= 0; y--)
                    {
                        if (groupList[y][0] == groupList[y][groupList[y].Count - 1]) { continue; }
                        bool sup = false;
                        // The four cases reorder x and y so that x ends where y begins. Example: x
                        // = A→B, y = C→B matches the third case, y is reversed to B→C, and the
                        // join gives A→B→C.
                        if (groupList[x][0] == groupList[y][0]) { groupList[x].Reverse(); sup = true; }
                        else if (groupList[x][0] == groupList[y][groupList[y].Count - 1]) { groupList[x].Reverse(); groupList[y].Reverse(); sup = true; }
                        else if (groupList[x][groupList[x].Count - 1] == groupList[y][groupList[y].Count - 1]) { groupList[y].Reverse(); sup = true; }
                        else if (groupList[x][groupList[x].Count - 1] == groupList[y][0]) { sup = true; }
                        if (sup)
                        {
                            // The shared point is dropped from x so it is not repeated when y is
                            // appended.
                            groupList[x].RemoveAt(groupList[x].Count - 1);
                            groupList[x].AddRange(groupList[y]);
                            // Path y is now contained in x. The candidates are compared again
                            // against the new ends of x, so chains of more than two paths can be
                            // joined in one pass.
                            groupList.RemoveAt(y);
                            // Removing y, which sits below x, shifts x down by one, so x is
                            // decremented. Setting y to x makes the inner loop's decrement restart
                            // the scan at x−1.
                            x--;
                            y = x;
                        }
                    }
                }
                // Each chained path is offset on its own, then added to the union as a closed
                // subject.
                foreach (List<IntPoint> group in groupList)
                {
                    co.Clear();
                    co.AddPath(group, jType, jEndType);

                    // Example: an offset of 0.5 becomes 50000 integer units at the 100000 scale
                    // used in ToClippPath.
                    double offset = 100000 * offs;
                    co.ArcTolerance = 100000 * ArcTolerance;
                    PolyTree pTree = new PolyTree();
                    co.Execute(ref pTree, offset);
                    cpr.AddPaths(pTree.ToClippPaths(), PolyType.ptSubject, true);
                }
                PolyTree sourcePTree = new PolyTree();
                // NonZero filling lets overlapping offsets from different paths merge into one
                // outline.
                cpr.Execute(ClipType.ctUnion, sourcePTree, PolyFillType.pftNonZero);

                // When the union yields no polygons, no hatch is created and the transaction still
                // commits.
                if (sourcePTree.Total > 0)
                {
                    // Juos atvaizduojam viename hatche aktyvioje erdvėje:
                    BlockTableRecord btrModelSpace = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                    Hatch dbHatch = sourcePTree.ToDBHatch(tr, btrModelSpace, rd_neighbourTol);
                    dbHatch.SetDatabaseDefaults();
                    dbHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                    // Transparency built from an alpha byte of 50 on the 0–255 scale, where 255 is
                    // opaque.
                    dbHatch.Transparency = new Transparency(50);
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Interpolates altitudes between two altitude blocks along a path the user picks point by
        /// point. The path runs from the first block through the picked points in pick order to the
        /// second block. Each new block gets alt1 − (alt1 − alt2) × distance / length. Example:
        /// alt1 10.00, alt2 8.00, length 40 and a point 10 along give 10 − 2 × 0.25 = 9.50, written
        /// with two decimals.
        /// </summary>
        public void InterpolateByPath()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions oEntOpt = new PromptEntityOptions("\nParink aukščio tašką: ");
            oEntOpt.SetRejectMessage("\nKlaida! Parink bloką! ");
            oEntOpt.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult oEntRes = ed.GetEntity(oEntOpt);
            if (oEntRes.Status != PromptStatus.OK) { return; }
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference myBlockReference1 = (BlockReference)tr.GetObject(oEntRes.ObjectId, OpenMode.ForRead);
                string blockName = myBlockReference1.OriginName();
                Dictionary<string, string> attribValues1 = myBlockReference1.GetAllAttribRefValues(tr);
                if (attribValues1.ContainsKey("Altitude"))
                {
                    string altitudeValue1 = attribValues1["Altitude"];
                    if (altitudeValue1.IsNumeric())
                    {
                        // The first block's Altitude text height is reused for every attribute
                        // written on the new blocks.
                        AttributeReference attribRef1 = myBlockReference1.GetAttributeReference(tr, "Altitude", OpenMode.ForRead);
                        double textSize = attribRef1.Height;
                        int decimalPlaces = MyFunctions.DigitsAfterDecimal(altitudeValue1); // to maintain same decimal places when writing interpolated altitude
                        string refValue1 = "";
                        bool refAttribFound1 = false;
                        if (attribValues1.ContainsKey("Atskaita"))
                        {
                            refValue1 = attribValues1["Atskaita"];
                            refAttribFound1 = true;
                        }
                        // The same options object is reused, so the second pick is also limited to
                        // block references.
                        oEntOpt.Message = "\nParink aukščio tašką interpoliavimui: ";
                        PromptEntityResult oEntRes2 = ed.GetEntity(oEntOpt);
                        // Returning inside the using block disposes the transaction without a
                        // commit, which is harmless since nothing is changed yet.
                        if (oEntRes2.Status != PromptStatus.OK) { return; }
                        BlockReference myBlockReference2 = (BlockReference)tr.GetObject(oEntRes2.ObjectId, OpenMode.ForRead);
                        Dictionary<string, string> attribValues2 = myBlockReference2.GetAllAttribRefValues(tr);
                        if (attribValues2.ContainsKey("Altitude"))
                        {
                            string altitudeValue2 = attribValues2["Altitude"];
                            if (altitudeValue2.IsNumeric())
                            {
                                string refValue2 = "";
                                bool refAttribFound2 = false;
                                if (attribValues2.ContainsKey("Atskaita"))
                                {
                                    refValue2 = attribValues2["Atskaita"];
                                    refAttribFound2 = true;
                                }
                                // Rejected only when both blocks carry Atskaita and the values
                                // differ; a missing value on either side is accepted.
                                if ((refAttribFound1 && refAttribFound2 && refValue1 == refValue2) || (refAttribFound1 && !refAttribFound2) || (!refAttribFound1))
                                {
                                    // The conversion flags are not checked here; both strings
                                    // already passed IsNumeric.
                                    double alt1 = MyExtensions.ToMyDouble(altitudeValue1, out bool convResult1);
                                    double alt2 = MyExtensions.ToMyDouble(altitudeValue2, out bool convResult2);

                                    Point3dCollection snapPoints = new Point3dCollection();
                                    PromptPointResult oPntRes2;
                                    PromptPointOptions oPntOpt2 = new PromptPointOptions("\nRodyk EO " + blockName + " įterpimo tašką (užbaik su ESC): ");
                                    // Points are gathered until any non-OK result, such as Esc,
                                    // and their order sets the path between the two blocks.
                                    while (true)
                                    {
                                        oPntRes2 = ed.GetPoint(oPntOpt2);
                                        if (oPntRes2.Status != PromptStatus.OK) { break; }
                                        snapPoints.Add(oPntRes2.Value);
                                    }
                                    // With no picked points nothing is inserted, and the
                                    // transaction still commits.
                                    if (snapPoints.Count > 0)
                                    {
                                        BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                                        // New inserts use the definition of the first block's
                                        // origin name, not the second block's.
                                        ObjectId idBtr = bt[blockName];
                                        BlockTableRecord symbolDef = (BlockTableRecord)tr.GetObject(idBtr, OpenMode.ForRead);

                                        BlockTableRecord currentSpace = db.GetCurrentSpace(tr, OpenMode.ForWrite);

                                        double dAlt = alt1 - alt2;
                                        // The polyline is never added to the database; it only
                                        // measures distances and is disposed at the end of the
                                        // using block.
                                        using (Polyline ogPL = new Polyline())
                                        {
                                        int i = 0;
                                        ogPL.AddVertexAt(i, myBlockReference1.Position.ToPoint2d(), 0.0, 0.0, 0.0);

                                        foreach (Point3d pt in snapPoints)
                                        {
                                            i++;
                                            ogPL.AddVertexAt(i, pt.ToPoint2d(), 0.0, 0.0, 0.0);
                                        }
                                        // Appending at NumberOfVertices places the second block's
                                        // position last.
                                        ogPL.AddVertexAt(ogPL.NumberOfVertices, myBlockReference2.Position.ToPoint2d(), 0.0, 0.0, 0.0);

                                        foreach (Point3d pt1 in snapPoints)
                                        {
                                            // Each picked point is a vertex of the polyline, so
                                            // its distance is measured along the whole path
                                            // through the earlier picks.
                                            double distFromRef = ogPL.GetDistAtPoint(new Point3d(pt1.X, pt1.Y, ogPL.Elevation));
                                            double distRatio = distFromRef / ogPL.Length;
                                            double dAlt2 = dAlt * distRatio;
                                            double ogAlt = alt1 - dAlt2;
                                            // The new insert's Z is set to the interpolated
                                            // altitude as well as the attribute text.
                                            Point3d pt1_ogZ = new Point3d(pt1.X, pt1.Y, ogAlt);
                                            string ogAltString = ogAlt.AsString(decimalPlaces);
                                            BlockReference ins = new BlockReference(pt1_ogZ, idBtr);
                                            ins.ScaleFactors = new Scale3d(db.Ltscale); // For consistensy with PointByOffsetDistAndAngle
                                            currentSpace.AppendEntity(ins);
                                            tr.AddNewlyCreatedDBObject(ins, true);

                                            // Attributes from the definition are added before the
                                            // lookups below, which read them by tag on the new
                                            // insert.
                                            ins.NewBlockRefAppendAttribFromBlockDef(tr, symbolDef);

                                            AttributeReference attribRef2 = ins.GetAttributeReference(tr, "Altitude", OpenMode.ForWrite);
                                            attribRef2.TextString = ogAltString; // writing string to avoid hidden negative zeroes
                                            attribRef2.Height = textSize;

                                            // Atskaita is written only when the first block had
                                            // it, using the first block's value.
                                            if (refAttribFound1)
                                            {
                                                attribRef2 = ins.GetAttributeReference(tr, "Atskaita", OpenMode.ForWrite);
                                                attribRef2.TextString = refValue1;
                                                attribRef2.Height = textSize;
                                            }

                                            Entity target = ins;
                                            // The first block's properties are copied onto each
                                            // new insert through CopyProperties.
                                            myBlockReference1.CopyProperties(ref target, false);
                                        }
                                        }
                                    }
                                }
                                else { ed.WriteMessage("\nNesutampa altitudės atskaitos! Komanda nutraukta! "); }
                            }
                            else { ed.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! "); }
                        }
                        else { ed.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! "); }
                    }
                    else { ed.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! "); }
                }
                else { ed.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! "); }
                // Committing here keeps every insert made in the loop; the early returns above end
                // without a commit.
                tr.Commit();
            }
        }
        /// <summary>
        /// Rewrites one altitude block whose Atskaita value is vv, va, avv or ava. The block's
        /// insertion point must lie on a user-picked polyline or multiline. Its data must hold
        /// Diam_isor and Diam_vid. ReversePipeAltitudeReading then returns the new altitude and may
        /// change the reference value through its ref parameter. Both attributes are written back
        /// only on success, with the original number of decimals.
        /// </summary>
        public void ReverseAltitudeReading()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions oEntOpt = new PromptEntityOptions("\nParink aukščio tašką: ");
            oEntOpt.SetRejectMessage("\nKlaida! Parink bloką! ");
            oEntOpt.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult oEntRes = ed.GetEntity(oEntOpt);
            if (oEntRes.Status != PromptStatus.OK) { return; }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference myBlockReference = (BlockReference)tr.GetObject(oEntRes.ObjectId, OpenMode.ForRead);
                string blockName = myBlockReference.OriginName();
                Dictionary<string, string> attribValues = myBlockReference.GetAllAttribRefValues(tr);
                if (attribValues.ContainsKey("Altitude"))
                {
                    string altitudeValue = attribValues["Altitude"];
                    if (altitudeValue.IsNumeric())
                    {
                        int decimalPlaces = MyFunctions.DigitsAfterDecimal(altitudeValue); // to maintain same decimal places when writing interpolated altitude
                        string refValue = "";
                        if (attribValues.ContainsKey("Atskaita"))
                        {
                            refValue = attribValues["Atskaita"];
                            // Only these four reference values are accepted; any other ends the
                            // command with a message.
                            if (refValue == "vv" || refValue == "va" || refValue == "avv" || refValue == "ava")
                            {
                                // The touch test below allows 0.001 drawing units for points and
                                // vectors.
                                Tolerance tol = new Tolerance(0.001, 0.001);
                                Point2d aukstPoint = myBlockReference.Position.ToPoint2d();

                                IdPointsAnnotations ipa = new IdPointsAnnotations();
                                PromptEntityOptions oEntOpt2 = new PromptEntityOptions("\nParink linijinį EO, išreiškiantį vamzdį: ");
                                oEntOpt2.SetRejectMessage("\nKlaida! Parink poliliniją arba multiliniją! ");
                                oEntOpt2.AddAllowedClass(typeof(Polyline), false);
                                oEntOpt2.AddAllowedClass(typeof(Mline), false);
                                PromptEntityResult oEntRes2 = ed.GetEntity(oEntOpt2);
                                // A cancelled pipe pick ends without a message; the transaction
                                // still commits with nothing changed.
                                if (oEntRes2.Status == PromptStatus.OK)
                                {
                                    ObjectId idPl = oEntRes2.ObjectId;
                                    Polyline pl;

                                    string className = idPl.ObjectClass.DxfName;
                                    // A multiline is turned into a new polyline only for the touch
                                    // test; TIOentity still receives the original id.
                                    if (className == "MLINE") { pl = idPl.GetAsNewPolyline(tr); }
                                    else { pl = (Polyline)tr.GetObject(idPl, OpenMode.ForRead); }

                                    bool isTouching = aukstPoint.IsOnPolyline(pl, tol); // Whether [Altitude] touches selected polyline designating pipe
                                    if (isTouching)
                                    {
                                        TIOentity ent = new TIOentity(idPl, tr, ref ipa, null, true);
                                        // A null TIOrow ends the command with the message in the
                                        // else branch below.
                                        if (ent.TIOrow != null)
                                        {
                                            if (ent.XDATAValueCollection.ContainsKey("Diam_isor") && ent.XDATAValueCollection.ContainsKey("Diam_vid"))
                                            {
                                                string diam_isor = ent.XDATAValueCollection["Diam_isor"];
                                                string diam_vid = ent.XDATAValueCollection["Diam_vid"];
                                                // refValue is passed by ref, so the value written to
                                                // Atskaita below is whatever the helper left in it.
                                                double altit = MyFunctions.ReversePipeAltitudeReading(altitudeValue, ref refValue, diam_isor, diam_vid, out bool success);
                                                if (success)
                                                {
                                                    // Išsirašom altitudę pasikeitusią iš pirmo
                                                    AttributeReference attribRef = myBlockReference.GetAttributeReference(tr, "Atskaita", OpenMode.ForWrite);
                                                    // Both attributes are opened for write on the picked
                                                    // block itself, so its values are replaced in place.
                                                    attribRef.TextString = refValue;
                                                    attribRef = myBlockReference.GetAttributeReference(tr, "Altitude", OpenMode.ForWrite);
                                                    // The decimal count from the original Altitude text
                                                    // is kept, so 12.30 is written back with two
                                                    // decimals.
                                                    attribRef.TextString = altit.AsString(decimalPlaces); // writing string to avoid hidden negative zeroes
                                                }
                                                else { ed.WriteMessage("\nVamzdžio išorinis ir / arba vidinis diametrai nėra skaičiai! Komanda nutraukta! "); }
                                            }
                                            else { ed.WriteMessage("\nLinijinis EO neturi savybių „Diam_vid“ ir „Diam_isor“! Komanda nutraukta! "); }
                                        }
                                        else { ed.WriteMessage("\nLaužtė, su kuria liečiasi aukščio taškas, nėra GKTR EO! Komanda nutraukta! "); }
                                    }
                                    else { ed.WriteMessage("\nParinktas linijinis EO nesiliečia su aukščio tašku! Komanda nutraukta! "); }
                                }
                            }
                            else { ed.WriteMessage("\nBloko atributo „Atskaita“ reikšmė turi būti „vv“ arba „va“ arba „avv“ arba „ava“! Komanda nutraukta! "); }
                        }
                        else { ed.WriteMessage("\nBlokas neturi atributo „Atskaita“! Komanda nutraukta! "); }
                    }
                    else { ed.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! "); }
                }
                else { ed.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! "); }
                // Committed on every path; only the success branch above changed anything.
                tr.Commit();
            }
        }
    }
}
