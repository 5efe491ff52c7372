/*
 * Three editor commands act on the active drawing; they share no state, and each opens its own
 * transaction. The first draws a lightweight polyline through the positions of same-name,
 * same-layer block references whose numeric number attribute falls between a picked start block
 * and a picked end block, in number order. The second reads the selected lightweight polylines as
 * Clipper integer paths, joins open paths that share endpoints, offsets each path, unions the
 * results and turns them into a solid hatch. The third places new copies of a picked block at
 * picked points, with an Altitude attribute interpolated by distance along the path from the start
 * block to the end block.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwSoft.ZwCAD.DatabaseServices;
using Exception = System.Exception;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using System.Linq;
using System.Windows.Forms;
using Font = System.Drawing.Font;
using ClipperLib;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Builds the vertex list in a SortedDictionary keyed by block number, so the polyline
        /// always runs in ascending number order, whichever end was picked first. For example, with
        /// start 5 and end 2, blocks numbered 3 and 4 qualify and the vertices run 2, 3, 4, 5, so
        /// the polyline begins at the end block.
        /// </summary>
        public void DrawPolylineByBlockRefPositions()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions entOpts = new PromptEntityOptions("\nParink polilinijos pradžios bloką: ")
            { };
            entOpts.SetRejectMessage("\nKlaida! Parink bloką! ");
            entOpts.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult entRes = ed.GetEntity(entOpts);
            if (entRes.Status == PromptStatus.OK)
            {
                using (Transaction docTrans = db.TransactionManager.StartTransaction())
                {
                    BlockReference blockRef;
                    // The start block sets every filter used later: its block name, its layer, its
                    // number attribute tag and its code value.
                    blockRef = (BlockReference)docTrans.GetObject(entRes.ObjectId, OpenMode.ForRead);
                    string blockLayer = blockRef.Layer;
                    string blockName = blockRef.OriginName();
                    Dictionary<string, string> attribRefs = blockRef.GetAllAttribRefValues(docTrans);
                    string numberAttrName = "";
                    string codeAttrName = "";
                    // The tag lookup keeps the first match, in the order NR, NR., NUMERIS. The
                    // code tag is CODE, or else KODAS. With no code tag, the code tag and the code
                    // value both stay empty strings.
                    if (attribRefs.ContainsKey("NR"))
                        numberAttrName = "NR";
                    else if (attribRefs.ContainsKey("NR."))
                        numberAttrName = "NR.";
                    else if (attribRefs.ContainsKey("NUMERIS"))
                        numberAttrName = "NUMERIS";
                    if (attribRefs.ContainsKey("CODE"))
                        codeAttrName = "CODE";
                    else if (attribRefs.ContainsKey("KODAS"))
                        codeAttrName = "KODAS";
                    if (numberAttrName.Length > 0)
                    {
                        string blockNo = attribRefs[numberAttrName];
                        string blockCode = "";
                        if (codeAttrName.Length > 0) blockCode = attribRefs[codeAttrName];
                        long startingBlockNo;
                        // The number must parse as a whole Int64; text such as "12a" or "3.5" ends
                        // the command with a message.
                        if (Int64.TryParse(blockNo, out startingBlockNo))
                        {
                            // The selection filter lets the user pick only references with the
                            // same block name on the same layer as the start block.
                            TypedValue[] tvs = new TypedValue[3]
                            {
                                new TypedValue((int)DxfCode.Start, "INSERT"),
                                new TypedValue((int)DxfCode.BlockName, blockName),
                                new TypedValue((int)DxfCode.LayerName, blockLayer)
                            };
                            // With SingleOnly the prompt ends after one pick, and only the first
                            // selected object is read on the next lines.
                            PromptSelectionOptions optSSG = new PromptSelectionOptions()
                            {
                                MessageForAdding = "\nParink polilinijos pabaigos bloką: ",
                                SingleOnly = true
                            };
                            SelectionFilter selFilter = new SelectionFilter(tvs);
                            PromptSelectionResult resSS = ed.GetSelection(optSSG, selFilter);
                            if (resSS.Status == PromptStatus.OK)
                            {
                                BlockReference nextBlockRef = (BlockReference)docTrans.GetObject(resSS.Value[0].ObjectId, OpenMode.ForRead);
                                attribRefs = nextBlockRef.GetAllAttribRefValues(docTrans);
                                string endBlockNr = "";
                                // The end block's number is read under the tag found on the start
                                // block. If the tag is missing, the empty string fails TryParse
                                // and the number error is shown.
                                if (attribRefs.ContainsKey(numberAttrName))
                                {
                                    endBlockNr = attribRefs[numberAttrName];
                                }
                                long endingBlockNo;
                                if (Int64.TryParse(endBlockNr, out endingBlockNo))
                                {
                                    // Equal numbers are rejected here, because adding the end
                                    // block under the same key on the next lines would throw from
                                    // SortedDictionary.Add.
                                    if (startingBlockNo != endingBlockNo)
                                    {
                                        SortedDictionary<long, Point2d> myVerts = new SortedDictionary<long, Point2d>();
                                        myVerts.Add(startingBlockNo, blockRef.Position.ToPoint2d());
                                        myVerts.Add(endingBlockNo, nextBlockRef.Position.ToPoint2d());
                                        BlockTableRecord curSpace = doc.Database.GetCurrentSpace(docTrans, OpenMode.ForRead);
                                        // Every entity in the current space is scanned, not just
                                        // the selection. Checking the DXF class name first means
                                        // only INSERT objects are opened.
                                        foreach (ObjectId next in curSpace)
                                        {
                                            string oc = next.ObjectClass.DxfName;
                                            if (oc == "INSERT")
                                            {
                                                BlockReference bRef = (BlockReference)docTrans.GetObject(next, OpenMode.ForRead);
                                                // Invisible references are skipped even when their
                                                // name and layer match.
                                                if (bRef.OriginName() == blockName && bRef.Layer == blockLayer && bRef.Visible)
                                                {
                                                    attribRefs = bRef.GetAllAttribRefValues(docTrans);
                                                    string anotherBlockNo = attribRefs.ContainsKey(numberAttrName) ? attribRefs[numberAttrName] : "";
                                                    string anotherBlockCode = "";
                                                    if (attribRefs.ContainsKey(codeAttrName))
                                                        anotherBlockCode = attribRefs[codeAttrName];
                                                    long nrai;
                                                    if (Int64.TryParse(anotherBlockNo, out nrai))
                                                    {
                                                        // A candidate must carry the same code text as the
                                                        // start block. Two empty codes count as equal, so
                                                        // blocks without a code attribute match each other.
                                                        if ((blockCode == anotherBlockCode))
                                                        {
                                                            // The test is strict in both directions, so the
                                                            // start and end blocks are never added a second
                                                            // time. It also works whether the numbering rises or
                                                            // falls from start to end.
                                                            if ((nrai > startingBlockNo && nrai < endingBlockNo)
                                                                || (nrai < startingBlockNo && nrai > endingBlockNo))
                                                            {
                                                                // When two blocks share a number, the first one met
                                                                // in current-space order is kept and later ones are
                                                                // ignored.
                                                                if (!myVerts.ContainsKey(nrai))
                                                                {
                                                                    myVerts.Add(nrai, bRef.Position.ToPoint2d());
                                                                }
                                                            }
                                                        }

                                                    }
                                                }
                                            }

                                        }
                                        Polyline pl = new Polyline();
                                        pl.SetDatabaseDefaults();
                                        int k = -1;
                                        // Vertex indices run 0, 1, 2 and so on in ascending key
                                        // order, and each segment is added with zero bulge and
                                        // zero width, so every segment is straight.
                                        foreach (KeyValuePair<long, Point2d> item in myVerts.OrderBy(key => key.Key))
                                        {
                                            k += 1;
                                            pl.AddVertexAt(k, item.Value, 0, 0, 0);
                                        }
                                        // The space was opened for read for the scan, so it must
                                        // be upgraded before the polyline can be appended.
                                        curSpace.UpgradeOpen();
                                        curSpace.AppendEntity(pl);
                                        docTrans.AddNewlyCreatedDBObject(pl, true);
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
                                ed.WriteMessage("\nKomanda nutraukta! Neparinktas polilinijos pabaigos blokas! ");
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
                    // The commit runs on every branch inside the transaction, including the error
                    // branches, where nothing has been changed.
                    docTrans.Commit();
                }
            }
            else
            {
                ed.WriteMessage("\nKomanda nutraukta! Neparinktas polilinijos pradžios blokas! ");
            }
        }

        /// <summary>
        /// Collects the user's options first: a distance, plus join and end styles chosen by
        /// keyword, then the arc and simplify tolerances. It then works in Clipper integer space
        /// scaled by 100000, and it offsets each path separately before a nonzero union merges
        /// overlapping buffers into one tree.
        /// </summary>
        public void InflatePolylines()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Only LWPOLYLINE entities can be selected, so the cast to Polyline further down holds
            // for every selected object.
            TypedValue[] tvs = new TypedValue[1]
            {
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE")
            };
            SelectionFilter selFilter = new SelectionFilter(tvs);
            PromptSelectionOptions optSSG = new PromptSelectionOptions()
            {
                MessageForAdding = "\nParink polilinijas: ",
                AllowDuplicates = false
            };

            PromptSelectionResult resSS = ed.GetSelection(optSSG, selFilter);
            // If the prompt status is OK, objects were returned
            if (resSS.Status == PromptStatus.OK)
            {
                // These defaults, rounded joins and rounded open ends, apply when the user types a
                // distance without choosing a keyword first.
                JoinType joinType = JoinType.jtRound;
                EndType endType = EndType.etOpenRound;

                PromptDoubleOptions pdOpts = new PromptDoubleOptions("\nĮvesk poslinkio atstumą: ");
                pdOpts.Keywords.Add("jungtis Lanku");
                pdOpts.Keywords.Add("jungtis Kampu");
                pdOpts.Keywords.Default = "jungtis Lanku";
                pdOpts.AllowArbitraryInput = true;
                PromptDoubleResult pdRes;
                // Each keyword only changes the style and prompts again. Any other status, whether
                // a number or a cancel, leaves the loop.
                while (true)
                {
                    pdRes = ed.GetDouble(pdOpts);
                    if (pdRes.Status != PromptStatus.Keyword) break;
                    else
                    {
                        if (pdRes.StringResult.EndsWith("Lanku"))
                        {
                            pdOpts.Keywords.Default = "jungtis Lanku";
                            joinType = JoinType.jtRound;
                            endType = EndType.etOpenRound;
                        }
                        else
                        {
                            // For square joins a second prompt chooses the end style: an answer
                            // starting with T gives square extended ends, any other answer gives
                            // butt ends. If that prompt is cancelled, endType keeps its previous
                            // value.
                            pdOpts.Keywords.Default = "jungtis Kampu";
                            joinType = JoinType.jtSquare;
                            PromptKeywordOptions optAsk = new PromptKeywordOptions("")
                            {
                                Message = "\nAr taikyti poslinkį polilinijų galuose? "
                            };
                            optAsk.Keywords.Add("Taip");
                            optAsk.Keywords.Add("Ne");
                            optAsk.Keywords.Default = "Taip";
                            PromptResult rslt = ed.GetKeywords(optAsk);
                            if (rslt.Status == PromptStatus.OK)
                            {
                                if (rslt.StringResult.StartsWith("T"))
                                {
                                    endType = EndType.etOpenSquare;
                                }
                                else
                                {
                                    endType = EndType.etOpenButt;
                                }
                            }
                        }
                    }
                }
                // Only an entered number continues. A cancel at the distance prompt ends the
                // command before any transaction is opened.
                if (pdRes.Status == PromptStatus.OK)
                {
                    double offsetValue = pdRes.Value;
                    double arcTolerance = .15;
                    // Clipper's ArcTolerance only affects rounded joins and ends, so the arc
                    // prompt is skipped for square joins.
                    if (joinType == JoinType.jtRound)
                    {
                        PromptDoubleOptions pdOpts2 = new PromptDoubleOptions("\nLankai keičiami į laužtes, įvesk maksimalų nesutapimo atstumą: ");
                        pdOpts2.UseDefaultValue = true;
                        pdOpts2.DefaultValue = arcTolerance;
                        PromptDoubleResult pdRes2 = ed.GetDouble(pdOpts2);
                        // Cancelling either tolerance prompt returns before the transaction
                        // starts, so the drawing is left unchanged.
                        if (pdRes2.Status != PromptStatus.OK) return;
                        arcTolerance = pdRes2.Value;
                    }
                    PromptDoubleOptions pdOpts3 = new PromptDoubleOptions("\nKontūras optimizuojamas, įvesk maksimalų nesutapimo atstumą: ");
                    pdOpts3.UseDefaultValue = true;
                    pdOpts3.DefaultValue = 0.05;
                    PromptDoubleResult pdRes3 = ed.GetDouble(pdOpts3);
                    if (pdRes3.Status != PromptStatus.OK) return;
                    double simplifyValue = pdRes3.Value;
                    // Open the Transaction Manager
                    using (Transaction docTrans = db.TransactionManager.StartTransaction())
                    {
                        Clipper cpr = new Clipper(0);
                        // The arc tolerance passed here is replaced for each path further down,
                        // once the user's value has been scaled.
                        ClipperOffset co = new ClipperOffset(2, 0.25);
                        List<List<IntPoint>> polyList = new List<List<IntPoint>>();
                        foreach (SelectedObject so in resSS.Value)
                        {
                            Polyline pl = (Polyline)docTrans.GetObject(so.ObjectId, OpenMode.ForRead);
                            // The factor 100000 must match the scaling of the offset distance and
                            // the arc tolerance further down, so that all values are in the same
                            // integer units.
                            List<IntPoint> path = pl.ToClippPath(100000);
                            polyList.Add(path);
                        }
                        // concatenate paths wherewer possible
                        for (int i = polyList.Count - 1; i >= 0; i--)
                        {
                            // A path counts as closed when its first and last integer points are
                            // equal. Only open paths take part in joining, with exact integer
                            // equality at the endpoints.
                            if (polyList[i][0] != polyList[i][polyList[i].Count - 1])
                            {
                                for (int j = i - 1; j >= 0; j--)
                                {
                                    if (polyList[j][0] != polyList[j][polyList[j].Count - 1])
                                    {
                                        bool addIt = false;
                                        // The four cases orient both paths so that the last point
                                        // of path i equals the first point of path j. For example,
                                        // with i = [A,B] and j = [C,A], i's start matches j's end,
                                        // so both are reversed to i = [B,A] and j = [A,C]. The
                                        // join then gives [B,A,C].
                                        if (polyList[i][0] == polyList[j][0])
                                        {
                                            polyList[i].Reverse();
                                            addIt = true;
                                        }
                                        else if (polyList[i][0] == polyList[j][polyList[j].Count - 1])
                                        {
                                            polyList[i].Reverse();
                                            polyList[j].Reverse();
                                            addIt = true;
                                        }
                                        else if (polyList[i][polyList[i].Count - 1] == polyList[j][polyList[j].Count - 1])
                                        {
                                            polyList[j].Reverse();
                                            addIt = true;
                                        }
                                        else if (polyList[i][polyList[i].Count - 1] == polyList[j][0])
                                        {
                                            addIt = true;
                                        }
                                        if (addIt)
                                        {
                                            // The shared endpoint would otherwise appear twice,
                                            // because it is both the last point of i and the first
                                            // point of j.
                                            polyList[i].RemoveAt(polyList[i].Count - 1);
                                            polyList[i].AddRange(polyList[j]);
                                            polyList.RemoveAt(j);
                                            // Path j sits before i in the list, so removing it
                                            // moves path i down one index. The inner loop then
                                            // starts again, trying to join every earlier path to the
                                            // grown path i.
                                            i -= 1;
                                            j = i;
                                        }

                                    }
                                }
                            }
                        }
                        foreach (List<IntPoint> path in polyList)
                        {
                            // Clear is called before each path, so that the execute call offsets
                            // only this one path and not the paths added earlier.
                            co.Clear();
                            co.AddPath(path, joinType, endType);
                            // Scaled in the same units as the path coordinates. For example, a
                            // distance of 0.5 becomes 50000 and an arc tolerance of 0.15 becomes
                            // 15000.
                            double dvalue = offsetValue * 100000;
                            co.ArcTolerance = arcTolerance * 100000;
                            PolyTree solution = new PolyTree();
                            co.Execute(ref solution, dvalue);
                            // Each offset result goes into the same Clipper instance as a closed
                            // subject, and all of them are merged by the union that follows.
                            cpr.AddPaths(solution.ToClippPaths(), PolyType.ptSubject, true);
                        }
                        PolyTree resTree = new PolyTree();
                        // The nonzero fill rule merges overlapping buffers into single outlines,
                        // and the PolyTree keeps the holes nested under their outer contours.
                        cpr.Execute(ClipType.ctUnion, resTree, PolyFillType.pftNonZero);
                        // When the union gives no polygons, no hatch is made, but the transaction
                        // is still committed.
                        if (resTree.Total > 0)
                        {
                            BlockTableRecord btr = doc.Database.GetCurrentSpace(docTrans, OpenMode.ForWrite);
                            // The simplify tolerance is passed to ToDBHatch unscaled, in drawing
                            // units, and the current space is opened for write for it.
                            Hatch h = resTree.ToDBHatch(docTrans, btr, simplifyValue);

                            h.SetDatabaseDefaults();
                            h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                            // A solid pattern with 50 as the transparency alpha value lets the
                            // geometry under it show through.
                            h.Transparency = new Transparency(50);
                        }
                        docTrans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// The altitude at each picked point is the start altitude minus the start-to-end
        /// difference times the share of the path length before that point. For example, start
        /// 10.00, end 12.00, path length 100 and a point 25 along gives 10 - (-2 × 0.25) = 10.50,
        /// written with two decimals.
        /// </summary>
        public void InterpolateByPath()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions entOpts = new PromptEntityOptions("\nParink aukščio tašką: ")
            { };
            entOpts.SetRejectMessage("\nKlaida! Parink bloką! ");
            entOpts.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult entRes = ed.GetEntity(entOpts);
            if (entRes.Status == PromptStatus.OK)
            {
                using (Transaction docTrans = db.TransactionManager.StartTransaction())
                {
                    BlockReference blRef;
                    blRef = (BlockReference)docTrans.GetObject(entRes.ObjectId, OpenMode.ForRead);
                    string blName = blRef.OriginName();
                    Dictionary<string, string> blAttribs = blRef.GetAllAttribRefValues(docTrans);
                    if (blAttribs.ContainsKey("Altitude"))
                    {
                        string alt = blAttribs["Altitude"];
                        if (alt.IsNumeric())
                        {
                            AttributeReference startAr = blRef.GetAttributeReference(docTrans, "Altitude", OpenMode.ForRead);

                            // The text height and the decimal count come from the start block's
                            // Altitude attribute, so the new labels look the same as the start
                            // label.
                            double txtHeight = startAr.Height;
                            int digitsAfterDecimal = MyFunctions.DigitsAfterDecimal(alt);
                            string atskaita = "";
                            bool atskaitaExists = false;
                            if (blAttribs.ContainsKey("Atskaita"))
                            {
                                atskaita = blAttribs["Atskaita"];
                                atskaitaExists = true;         
                            }
                            // The same options are reused with only the message changed, so the
                            // second pick must also be a block reference.
                            entOpts.Message = "\nParink aukščio tašką interpoliavimui: ";
                            entRes = ed.GetEntity(entOpts);
                            if (entRes.Status == PromptStatus.OK)
                            {
                                BlockReference nextBlRef;
                                nextBlRef = (BlockReference)docTrans.GetObject(entRes.ObjectId, OpenMode.ForRead);
                                Dictionary<string, string> blAttribsNext = nextBlRef.GetAllAttribRefValues(docTrans);
                                if (blAttribsNext.ContainsKey("Altitude"))
                                {
                                    string altNext = blAttribsNext["Altitude"];
                                    if (altNext.IsNumeric())
                                    {
                                        string atskaitaNext = "";
                                        bool atskaitaNextExists = false;
                                        if (blAttribsNext.ContainsKey("Atskaita"))
                                        {
                                            atskaitaNext = blAttribsNext["Atskaita"];
                                            atskaitaNextExists = true;
                                        }
                                        // The command is rejected only when both blocks carry an
                                        // Atskaita attribute and its values differ. When only the
                                        // start block has one, or the start block has none, it
                                        // goes on.
                                        if ((atskaitaExists && atskaitaNextExists && atskaita == atskaitaNext)
                                            || (atskaitaExists && !atskaitaNextExists)
                                            || !atskaitaExists)
                                        {
                                            double startAlt;
                                            bool success;
                                            // Both values already passed IsNumeric, so they are
                                            // parsed straight away.
                                            startAlt = alt.ToMyDouble(out success);
                                            double nextAlt = altNext.ToMyDouble(out success);
                                            Point3dCollection colPts = new Point3dCollection();
                                            PromptPointOptions ppoNext = new PromptPointOptions("\nRodyk EO " + blName + " įterpimo tašką (užbaik su ESC): ");
                                            PromptPointResult pprNext;
                                            // Points are collected in pick order until the prompt
                                            // returns any status other than OK, such as Esc. Only
                                            // their X and Y define the path.
                                            while (true)
                                            {
                                                pprNext = ed.GetPoint(ppoNext);
                                                if (pprNext.Status != PromptStatus.OK) break;
                                                colPts.Add(pprNext.Value);
                                            }
                                            // With no picked points, nothing is inserted.
                                            if (colPts.Count > 0)
                                            {
                                                BlockTable btable = (BlockTable)docTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                                                // The new references use the block definition found
                                                // under the start block's name.
                                                ObjectId trgBlockDef = btable[blName];
                                                BlockTableRecord trgBlockDefRecord = (BlockTableRecord)docTrans.GetObject(trgBlockDef, OpenMode.ForRead);
                                                BlockTableRecord btr = doc.Database.GetCurrentSpace(docTrans, OpenMode.ForWrite);
                                                double startEndDifference = startAlt - nextAlt;
                                                // The polyline is never added to the database. It
                                                // serves only to measure distances along start,
                                                // picked points and end, and it is disposed when the
                                                // block ends.
                                                using (Polyline pl = new Polyline())
                                                {
                                                int k = 0;
                                                pl.AddVertexAt(k, blRef.Position.ToPoint2d(), 0, 0, 0);
                                                foreach (Point3d item in colPts)
                                                {
                                                    k += 1;
                                                    pl.AddVertexAt(k, item.ToPoint2d(), 0, 0, 0);
                                                }
                                                // Appending at NumberOfVertices puts the end block's
                                                // position after every picked point.
                                                pl.AddVertexAt(pl.NumberOfVertices, nextBlRef.Position.ToPoint2d(), 0, 0, 0);
                                                foreach (Point3d item in colPts)
                                                {
                                                    // The point is moved to the polyline's elevation so
                                                    // that it lies on the curve. Each picked point is a
                                                    // vertex, so its distance from the start is defined.
                                                    double itemInPolylinePath = pl.GetDistAtPoint(new Point3d(item.X, item.Y, pl.Elevation));
                                                    // The fraction runs from 0 at the start block to 1
                                                    // at the end block.
                                                    double itemInPolylinePathFromStartDistance = (itemInPolylinePath / pl.Length);
                                                    double ItemAlt = startEndDifference * itemInPolylinePathFromStartDistance;
                                                    double ItemAltComplete = startAlt - ItemAlt;
                                                    // The interpolated altitude also becomes the Z of
                                                    // the insertion point, not just the attribute text.
                                                    Point3d pt = new Point3d(item.X, item.Y, ItemAltComplete);
                                                    string currItemAlt = ItemAltComplete.AsString(digitsAfterDecimal);
                                                    BlockReference curBlRef = new BlockReference(pt, trgBlockDef);
                                                    // The uniform scale is set from the drawing's
                                                    // LTSCALE value, not copied from the start block.
                                                    curBlRef.ScaleFactors = new Scale3d(db.Ltscale);
                                                    btr.AppendEntity(curBlRef);
                                                    // The reference is added to the space and to the
                                                    // transaction before its attributes are created from
                                                    // the definition and edited.
                                                    docTrans.AddNewlyCreatedDBObject(curBlRef, true);
                                                    curBlRef.NewBlockRefAppendAttribFromBlockDef(docTrans, trgBlockDefRecord);
                                                    AttributeReference currAr = curBlRef.GetAttributeReference(docTrans, "Altitude", OpenMode.ForWrite);
                                                    currAr.TextString = currItemAlt;
                                                    currAr.Height = txtHeight;
                                                    // Atskaita is copied only from the start block's
                                                    // value; the end block's value is used only in the
                                                    // check above.
                                                    if (atskaitaExists)
                                                    {
                                                        currAr = curBlRef.GetAttributeReference(docTrans, "Atskaita", OpenMode.ForWrite);
                                                        currAr.TextString = atskaita;
                                                        currAr.Height = txtHeight;
                                                    }
                                                    // The reference goes through an Entity variable
                                                    // because a ref parameter needs a variable of
                                                    // exactly its declared type.
                                                    Entity self = curBlRef;
                                                    blRef.CopyProperties(ref self, false);
                                                }
                                                }


                                            }
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\nNesutampa altitudės atskaitos! Komanda nutraukta! ");
                                        }

                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! ");
                                    }
                                }
                                else
                                {
                                    ed.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! ");
                                }
                            }
                        }
                        else
                        {
                            ed.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! ");
                        }
                    }
                    else
                    {
                        ed.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! ");
                    }
                    // The commit runs on every branch reached inside the transaction, including
                    // the ones that only print a message.
                    docTrans.Commit();
                }
            }
        }
    }
}
