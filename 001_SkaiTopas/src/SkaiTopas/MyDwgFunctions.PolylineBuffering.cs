/*
 * Buffers the selected lightweight polylines by a distance and draws the outline of the result in
 * the current space as a single solid hatch. Input comes in a fixed order: selection, then offset
 * distance (with join-style keywords), then arc tolerance for round joins, then a contour
 * tolerance. Cancelling any of these prompts ends the command before the drawing is touched. The
 * polylines are turned into integer Clipper paths, and open paths that share an endpoint are
 * chained into longer ones. Each path is then offset on its own, and all offset polygons are
 * unioned before the hatch is built from the resulting tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// All drawing changes happen under one document lock and one transaction, and both are
        /// entered only after every prompt has been answered.
        /// </summary>
        public void InflatePolylines()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = acDoc.Database;
            Autodesk.AutoCAD.EditorInput.Editor acEd = acDoc.Editor;

            // Polilinijų pažymėjimo objektų filtras
            Autodesk.AutoCAD.DatabaseServices.TypedValue[] acTypVal = new Autodesk.AutoCAD.DatabaseServices.TypedValue[1];
            // The filter keeps only LWPOLYLINE entities, so every selected object can be cast to
            // Polyline further down.
            acTypVal.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue(
            (int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"), 0);

            Autodesk.AutoCAD.EditorInput.SelectionFilter acSelFtr = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypVal);
            Autodesk.AutoCAD.EditorInput.PromptSelectionOptions pEnttSelOpts = new Autodesk.AutoCAD.EditorInput.PromptSelectionOptions();

            pEnttSelOpts.MessageForAdding = "\nParink polilinijas: ";
            // Picking the same polyline twice adds it only once.
            pEnttSelOpts.AllowDuplicates = false;
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult pEnttSelRes = acEd.GetSelection(pEnttSelOpts, acSelFtr);

            if (pEnttSelRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                // Distance
                Autodesk.AutoCAD.EditorInput.PromptDoubleOptions pDisOpts =
                new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("\nĮvesk poslinkio atstumą: ");
                pDisOpts.Keywords.Add("jungtis Lanku");
                pDisOpts.Keywords.Add("jungtis Kampu");
                pDisOpts.Keywords.Default = "jungtis Lanku";
                // With arbitrary input allowed, typed text that is not a number also returns a
                // Keyword status and so lands in the keyword branch below.
                pDisOpts.AllowArbitraryInput = true;

                // Default value for JoinType and EndType
                ClipperLib.JoinType jType = ClipperLib.JoinType.jtRound;
                // These defaults apply when a distance is typed right away: round joins with round
                // ends.
                ClipperLib.EndType eType = ClipperLib.EndType.etOpenRound;

                // Prompt to enter the distance
                Autodesk.AutoCAD.EditorInput.PromptDoubleResult pDisRes;
                // The loop asks for the distance again after each keyword, so the join style can
                // be changed any number of times. The first result that is not a keyword ends the
                // loop, and only an OK result goes on.
                while (true)
                {
                    pDisRes = acDoc.Editor.GetDouble(pDisOpts);
                    if (pDisRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword)
                    {
                        // Any keyword result not ending with Lanku takes the square branch. A round
                        // join always gets round end caps.
                        if (pDisRes.StringResult.EndsWith("Lanku"))
                        {
                            // The last chosen join keyword becomes the default shown by the
                            // distance prompt.
                            pDisOpts.Keywords.Default = "jungtis Lanku";
                            jType = ClipperLib.JoinType.jtRound;
                            eType = ClipperLib.EndType.etOpenRound;
                        }
                        else
                        {
                            pDisOpts.Keywords.Default = "jungtis Kampu";
                            jType = ClipperLib.JoinType.jtSquare;

                            Autodesk.AutoCAD.EditorInput.PromptKeywordOptions pKeyOpts =
                            new Autodesk.AutoCAD.EditorInput.PromptKeywordOptions("");

                            // This question is asked only for square joins: Taip gives square end
                            // caps and Ne gives butt ends.
                            pKeyOpts.Message = "\nAr taikyti poslinkį polilinijų galuose? ";
                            pKeyOpts.Keywords.Add("Taip");
                            pKeyOpts.Keywords.Add("Ne");
                            pKeyOpts.Keywords.Default = "Taip";
                            Autodesk.AutoCAD.EditorInput.PromptResult pKeyRes = acDoc.Editor.GetKeywords(pKeyOpts);

                            // If this question is cancelled, eType keeps its previous value, which
                            // is round ends unless an earlier choice changed it.
                            if (pKeyRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                // Only the first letter is tested, so any result that starts with
                                // T counts as Taip.
                                if (pKeyRes.StringResult.StartsWith("T"))
                                {
                                    eType = ClipperLib.EndType.etOpenSquare;
                                }
                                else
                                {
                                    eType = ClipperLib.EndType.etOpenButt;
                                }
                            }
                        }
                    }
                    else break;
                }
                if (pDisRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    double BufferDistance = (double)pDisRes.Value;

                    // MiterLimit stays at 2, since no prompt changes it.
                    double MiterLimit = 2; //default
                    // ArcTolerance is held in drawing units here and is scaled to path units only
                    // when it is applied to the offset object.
                    double ArcTolerance = 0.15; //default

                    // Jeigu jungtys lankais - Arc Tolerance
                    if (jType == ClipperLib.JoinType.jtRound)
                    {
                        // Atstumas nuo lanko iki tiesiosios kurią kerta gali būti pakeistas Clipper'io savybe ArcTolerance
                        // Ši savybė atsakinga už laužtės taškų tankumą.
                        // ArcTolerance (default 0.25), This property applies only to offsetting in jtRound and etOpenRound mode.
                        // Since flattened paths can never perfectly represent arcs, ArcTolerance specifies the maximum acceptable deviation
                        // between the theoretically correct offset location of the arc and the approximated location of a flattened edge .
                        Autodesk.AutoCAD.EditorInput.PromptDoubleOptions pTolerOpts =
                        new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("\nLankai keičiami į laužtes, įvesk maksimalų nesutapimo atstumą: ");
                        pTolerOpts.UseDefaultValue = true;
                        pTolerOpts.DefaultValue = ArcTolerance;
                        // Cancelling this prompt returns before anything in the drawing changes,
                        // and it is asked only for round joins.
                        Autodesk.AutoCAD.EditorInput.PromptDoubleResult pTolerRes = acEd.GetDouble(pTolerOpts);
                        if (pTolerRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                        {
                            ArcTolerance = pTolerRes.Value;
                        }
                        else return;
                    }

                    // equalization tolerance for path vertices
                    Autodesk.AutoCAD.EditorInput.PromptDoubleOptions pDist2Opts =
                    new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("\nKontūras optimizuojamas, įvesk maksimalų nesutapimo atstumą: ");
                    pDist2Opts.UseDefaultValue = true;
                    pDist2Opts.DefaultValue = 0.05;
                    // This tolerance is not used by Clipper; it is handed to ToDBHatch when the
                    // hatch boundary is built.
                    Autodesk.AutoCAD.EditorInput.PromptDoubleResult pDist2Res = acEd.GetDouble(pDist2Opts);

                    // Trumpinimas taškų esančių arti vienas kito
                    if (pDist2Res.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        double DistTolerance = pDist2Res.Value;
                        // STK2_SUKURT_TERITORIJA is a Session command, so the drawing is locked
                        // before it is changed.
                        using (acDoc.LockDocument())
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                        {
                            // Sukuriame clipperio objektą Union union metodui
                            ClipperLib.Clipper acClpr1 = new ClipperLib.Clipper();

                            // Sukuriam clipperio objektą pasislinkimui ClipperOffset
                            ClipperLib.ClipperOffset acClpOfst = new ClipperLib.ClipperOffset(MiterLimit, 0.25);

                            // Surašom polilinijų taškus į blokus-kontūrus jie bus apdoroti pasislinkimui ir Union
                            List<List<ClipperLib.IntPoint>> paths = new List<List<ClipperLib.IntPoint>>();
                            // Each polyline becomes an integer path at a scale of 100000. The 1E5
                            // factors applied later to the distance and the arc tolerance keep
                            // those values in the same units as the path coordinates.
                            foreach (Autodesk.AutoCAD.EditorInput.SelectedObject acSSObj in pEnttSelRes.Value)
                            {
                                Autodesk.AutoCAD.DatabaseServices.Polyline pPoly = (Autodesk.AutoCAD.DatabaseServices.Polyline)acTrans.GetObject(acSSObj.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                List<ClipperLib.IntPoint> pth = pPoly.ToClippPath(100000L);
                                paths.Add(pth);
                            }

                            //Suvienodinam linijų galus (pabaigą pritaikom pradžiai)
                            for (int i = paths.Count - 1; i >= 0; i--)
                            {
                                // A path counts as open when its first and last points differ, and
                                // only open paths are merged. Each merge joins path i with an
                                // earlier open path that shares one of its endpoints.
                                if (paths[i][0] != paths[i][paths[i].Count - 1])
                                {
                                    for (int j = i - 1; j >= 0; j--)
                                    {
                                        if (paths[j][0] != paths[j][paths[j].Count - 1])
                                        {
                                            // eilutės nėra uždarytos
                                            bool doTask = false;
                                            // The four cases reverse the paths as needed so that
                                            // path i ends where path j begins. For example, i =
                                            // [q,r] and j = [p,q] match in the 0-1 case, which
                                            // gives i = [r,q] and j = [q,p].
                                            if (paths[i][0] == paths[j][0]) //0 - 0
                                            {
                                                paths[i].Reverse();
                                                doTask = true;
                                            }
                                            else if (paths[i][0] == paths[j][paths[j].Count - 1]) //0 - 1
                                            {
                                                paths[i].Reverse();
                                                paths[j].Reverse();
                                                doTask = true;
                                            }
                                            else if (paths[i][paths[i].Count - 1] == paths[j][paths[j].Count - 1]) //1 - 1
                                            {
                                                paths[j].Reverse();
                                                doTask = true;
                                            }
                                            else if (paths[i][paths[i].Count - 1] == paths[j][0]) //1 - 0
                                            {
                                                doTask = true;
                                            }
                                            if (doTask)
                                            {
                                                // The last point of path i equals the first point of
                                                // path j, so it is dropped before the append to
                                                // avoid a repeated vertex. The example above ends as
                                                // [r,q,p].
                                                paths[i].RemoveAt(paths[i].Count - 1);
                                                paths[i].AddRange(paths[j]);
                                                // Removing index j, which is below i, shifts the
                                                // merged path down one place. The i-- keeps pointing
                                                // at it, and j = i starts the inner loop again, so the
                                                // earlier paths are checked against its new end.
                                                paths.RemoveAt(j);
                                                i--;
                                                j = i;
                                            }
                                        }
                                    }
                                }
                            }

                            foreach (List<ClipperLib.IntPoint> pth in paths)
                            {
                                // Each path is offset alone, so the offset object is cleared
                                // first, and only the union further down combines the results.
                                acClpOfst.Clear();
                                // eType only ever holds an open end type, so every path is offset
                                // as an open line, including paths whose ends meet.
                                acClpOfst.AddPath(pth, jType, eType);

                                // scale the polygons up 1E5, offset and then back down by same amount
                                double OffsetDist = 1E5 * BufferDistance;
                                // The tolerance is set again for each path and overrides the 0.25
                                // given to the constructor. With the default 0.15 it becomes 15000
                                // path units.
                                acClpOfst.ArcTolerance = 1E5 * ArcTolerance;
                                ClipperLib.PolyTree solution = new ClipperLib.PolyTree();
                                acClpOfst.Execute(ref solution, OffsetDist);
                                // The polygons of each offset result are added as closed subjects,
                                // so that the union works on filled areas.
                                acClpr1.AddPaths(solution.ToClippPaths(), ClipperLib.PolyType.ptSubject, true);
                            }

                            // a polytree is useful if the solution requires polygon 'parents' and
                            // polygon 'children' to be identified

                            ClipperLib.PolyTree acPlyTree = new ClipperLib.PolyTree();
                            // Non-zero filling merges overlapping buffers of different polylines
                            // into single outlines, and any holes Clipper finds stay as child
                            // nodes in the tree.
                            acClpr1.Execute(ClipperLib.ClipType.ctUnion, acPlyTree, ClipperLib.PolyFillType.pftNonZero);

                            // When the union yields no polygon, no hatch is made, but the
                            // transaction still commits.
                            if (acPlyTree.Total > 0)
                            {
                                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = acCurDb.GetCurrentSpace(acTrans, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                                // ToDBHatch builds the hatch in current space from the whole tree
                                // and uses DistTolerance while doing so.
                                Autodesk.AutoCAD.DatabaseServices.Hatch acHatch = acPlyTree.ToDBHatch(acTrans, acBlkTblRec, DistTolerance);

                                // Database defaults are applied after the hatch is built, and then
                                // the pattern is set to a solid fill with a fixed transparency.
                                acHatch.SetDatabaseDefaults();
                                acHatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, "SOLID");
                                acHatch.Transparency = new Autodesk.AutoCAD.Colors.Transparency((byte)50);
                            }
                            acTrans.Commit();
                        }
                    }
                }
            }
        }
    }
}
