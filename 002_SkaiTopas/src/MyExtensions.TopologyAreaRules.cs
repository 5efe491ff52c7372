/*
 * Runs topology checks on drawing entities (hatches, polylines, points and the working-area
 * border) and reports every breach as a TopologyRuleError. Each check reads entities through the
 * caller's transaction and turns their geometry into integer Clipper paths scaled by 100000. It
 * then tests the rule with Clipper boolean or offset operations, or with segment-intersection
 * helpers. For each breach it draws a marker into CurSpace via DrawTopologyErrorMarker and pairs
 * the marker ids with the offending object ids. The working-area checks take precomputed border
 * paths and a multi-part flag. When the area is multi-part, only the single-loop rule reports, and
 * the others return an empty set.
 */
using System.Collections.Generic;

using Teigha.DatabaseServices;
using Teigha.Geometry;

using ClipperLib;


namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Flags hatches with more than one external loop. Loops are walked in order and loop 0
        /// becomes the reference path. Before the first non-external loop, a later external loop is
        /// flagged only when IsInClipperPolygon says it is not inside loop 0. After that, every
        /// external loop is flagged. Example: loops [ext, ext-inside, hole, ext] flag only index 3.
        /// Each flagged loop yields its own error carrying that loop's marker and the hatch id, so
        /// one hatch can appear in several errors.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustBeSingleLoop(this ObjectIdCollection M_HatchObjects, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ResultErrorTypeColl = new HashSet<TopologyRuleError>();
            if (M_HatchObjects.Count > 0)
            {
                foreach (ObjectId id in M_HatchObjects)
                {
                    Hatch ent = (Hatch)acTrans.GetObject(id, OpenMode.ForRead);
                    // Indexes of loops to report; it stays empty for a single-loop hatch, so such
                    // hatches produce no error.
                    List<int> ExternalLoopIndexes = new List<int>();
                    // Set at the first loop that IsExternal rejects and never reset, so it splits
                    // the external loops into those before and after the first hole.
                    bool ExternalLoopFound = false;
                    if (ent.NumberOfLoops > 1)//jeigu yra daugiau nei vienas kontūras
                    {
                        List<IntPoint> ExternalLoop_ClippPolygon = new List<IntPoint>();
                        for (int i = 0, loopTo = ent.NumberOfLoops - 1; i <= loopTo; i++)//suformuojame išorinių kontūrų polygon'ų sąrašą
                        {
                            HatchLoop hlp = ent.GetLoopAt(i);
                            if (IsExternal(hlp))
                            {
                                if (i == 0) //kontūras tikrai bus išorinis.. pirmas jo taškas imamas kaip pradinis išorinio kontūro clipper'io polygon'as
                                {
                                    // If loop 0 is not external, this assignment is skipped and
                                    // the reference path stays the empty list created above.
                                    ExternalLoop_ClippPolygon = ToClippPath(hlp, 100000L);
                                }
                                else //jeigu ne pirmas, jis bus arba išorinis, arba skylė, todėl užpildžius pradinį išorinį kontūrą, vėliau einantis išorinis
                                     //bus neabejotinai skylė, tai vėlesni išoriniai bus įtraukiami į visų skylių sąrašą
                                     //o skylės poligonas tikrinamas toliau, ar yra išorinis pirmajam (arba vėliau bet kuriam)
                                {
                                    if (!ExternalLoopFound)//jeigu išorinis kontūras vis kartojasi (jie kartojasi iki pirmos pasitaikiusios skylės).. taip visada turi būt
                                    {

                                        // The same 100000 scale as every other path here, so
                                        // integer coordinates from different loops and hatches are
                                        // comparable.
                                        List<IntPoint> ExternalLoopPolygon = ToClippPath(hlp, 100000L);
                                        //dažniausiai tai tikrai kitas išorinis kontūras
                                        //bet gali būt dar išorinis kontūras, kuris taiptgi yra skylės viduje
                                        //jei yra kitas išorinis kontūras, jis, kokiu nors tašku turi ateiti už pirmo išorinio kontūro ribų
                                        if (!IsInClipperPolygon(ExternalLoopPolygon, ExternalLoop_ClippPolygon)) { ExternalLoopIndexes.Add(i); }
                                    }
                                    else //antras išorinis kontūras jau bus laikomas skyle.. nes pirma būtų nustatyta 'ExternalLoopFound'
                                    {
                                        ExternalLoopIndexes.Add(i);
                                    }
                                }
                            }
                            else //jeigu rado skylę
                            {
                                if (!ExternalLoopFound) { ExternalLoopFound = true; }
                            }
                        }
                    }
                    if (ExternalLoopIndexes.Count > 0)//jei yra ratai ar skylės
                    {
                        foreach (int extIndex in ExternalLoopIndexes)
                        {
                            HatchLoop ccLoop = ent.GetLoopAt(extIndex);
                            // The marker is drawn from this one loop rather than the whole hatch,
                            // so the user sees exactly which ring is extra.
                            ObjectIdCollection MarkerIDs = DrawTopologyErrorMarker(ccLoop, TopologyRules.HatchesMustBeSingleLoop, acTrans, CurSpace);
                            TopologyRuleError tpeError = new TopologyRuleError();
                            foreach (ObjectId erObjId in MarkerIDs) { tpeError.ErrorMarker.Add(erObjId); }
                            tpeError.BadObjects.Add(id);
                            ResultErrorTypeColl.Add(tpeError);
                        }
                    }
                }
            }
            return ResultErrorTypeColl;
        }


        /// <summary>
        /// Checks every unordered pair of hatches once (i &lt; ii), so n hatches need n(n-1)/2
        /// Clipper intersections; for example, 4 hatches give 6. A pair is reported only when the
        /// intersection is non-empty and DrawTopologyErrorMarker returns at least one marker. The
        /// error lists both hatch ids.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustNoOverlap(this ObjectIdCollection M_HatchObjects,
                                                                                     double Tolerance,
                                                                                     Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ResultErrorTypeColl = new HashSet<TopologyRuleError>();
            int docCount = M_HatchObjects.Count;
            // With fewer than two hatches there is no pair to test and the empty set is returned.
            if (docCount > 1)
            {
                Clipper clpr = new Clipper();
                // The outer index stops one short of the end because the last hatch has no later
                // partner.
                for (int i = 0, loopTo = docCount - 2; i <= loopTo; i++)
                {
                    ObjectId id = M_HatchObjects[i]; //ObjectId of Hatch in cycle
                    Hatch ent = (Hatch)acTrans.GetObject(id, OpenMode.ForRead);
                    // The first hatch's paths are converted once per outer step and reused for
                    // every partner.
                    List<List<IntPoint>> ClippPath_Ent = ToClippPaths(ent, 100000L);
                    for (int ii = i + 1, loopTo1 = docCount - 1; ii <= loopTo1; ii++)
                    {
                        // Clipper keeps the paths added earlier, so it is cleared and the subject
                        // re-added before each pair; otherwise older partners would leak into this
                        // intersection.
                        clpr.Clear();

                        clpr.AddPaths(ClippPath_Ent, PolyType.ptSubject, true);

                        ObjectId id1 = M_HatchObjects[ii];
                        // `ent` is reused for the partner hatch; this is harmless because hatch
                        // i's geometry is already held in ClippPath_Ent.
                        ent = (Hatch)acTrans.GetObject(id1, OpenMode.ForRead);
                        clpr.AddPaths(ToClippPaths(ent, 100000L), PolyType.ptClip, true);
                        PolyTree solution1 = new PolyTree();
                        // The non-zero fill rule applies to both subject and clip, and the result
                        // keeps only the area covered by both hatches.
                        clpr.Execute(ClipType.ctIntersection, solution1, PolyFillType.pftNonZero);
                        if (solution1.Total > 0)
                        {
                            ObjectIdCollection MarkerIDs = DrawTopologyErrorMarker(solution1, TopologyRules.HatchesMustNoOverlap, Tolerance, acTrans, CurSpace);

                            // The marker drawer receives Tolerance and may return no markers for
                            // the intersection; an error is recorded only when markers were drawn.
                            if (MarkerIDs.Count > 0)
                            {
                                TopologyRuleError tpeError = new TopologyRuleError();
                                foreach (ObjectId erObjId in MarkerIDs) { tpeError.ErrorMarker.Add(erObjId); }
                                tpeError.BadObjects.Add(id);
                                tpeError.BadObjects.Add(id1);
                                ResultErrorTypeColl.Add(tpeError);
                            }
                        }
                    }
                }
            }
            return ResultErrorTypeColl;
        }
        /// <summary>
        /// For each hatch, it collects the hatch's boundary segments and reports two kinds of
        /// points. The first are intersection points between those segments, found by
        /// LinesIntersectionPoints within Tolerance. The second are coincident points from
        /// GetCoincidePoints. Each point becomes a separate error with a marker at that point and
        /// the hatch id, so one hatch can produce errors from both passes.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustBeGeometricallyCorrect(this ObjectIdCollection M_HatchObjects,
                                                                                              double Tolerance,
                                                                                              Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ResultErrorTypeColl = new HashSet<TopologyRuleError>();

            if (M_HatchObjects.Count > 0)
            {
                List<TopologyLineSegment2d> HatchOuterLines = new List<TopologyLineSegment2d>();
                foreach (ObjectId id in M_HatchObjects)
                {
                    // The segment list is shared across hatches and must be emptied first, or
                    // segments of earlier hatches would be tested against this one.
                    HatchOuterLines.Clear();
                    Hatch ent = (Hatch)acTrans.GetObject(id, OpenMode.ForRead);
                    AddLineSegmentsToColl(ent, ref HatchOuterLines, false);
                    HashSet<TopologyLineSegmentsIntersection> lineStartIntersectPointColl = LinesIntersectionPoints(HatchOuterLines, Tolerance, false);

                    foreach (TopologyLineSegmentsIntersection tpLSI in lineStartIntersectPointColl)
                    {
                        ObjectIdCollection MarkerIDs = DrawTopologyErrorMarker(tpLSI.IntersectionPoint, TopologyRules.HatchesMustBeGeometricallyCorrect, acTrans, CurSpace);
                        TopologyRuleError tpeError = new TopologyRuleError();
                        foreach (ObjectId erObjId in MarkerIDs) { tpeError.ErrorMarker.Add(erObjId); }
                        tpeError.BadObjects.Add(id);
                        ResultErrorTypeColl.Add(tpeError);
                    }
                    Point2dCollection coinsidePoints = GetCoincidePoints(HatchOuterLines, Tolerance);

                    foreach (Point2d p2dCoincide in coinsidePoints)
                    {
                        ObjectIdCollection MarkerIDs = DrawTopologyErrorMarker(p2dCoincide, TopologyRules.HatchesMustBeGeometricallyCorrect, acTrans, CurSpace);
                        TopologyRuleError tpeError = new TopologyRuleError();
                        foreach (ObjectId erObjId in MarkerIDs) { tpeError.ErrorMarker.Add(erObjId); }
                        tpeError.BadObjects.Add(id);
                        ResultErrorTypeColl.Add(tpeError);
                    }
                }
                HatchOuterLines = null;
            }
            return ResultErrorTypeColl;
        }

        /// <summary>
        /// Reports the part of the working area not covered by any hatch. The first border part is
        /// the Clipper subject and every hatch is added as clip. The difference is what remains
        /// uncovered, and at most one error is produced. That error lists every working-area
        /// polyline as a bad object.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_WorkingAreaNotFilled(this ObjectIdCollection M_WorkingAreaPolylines, ObjectIdCollection G_HatchObjects,
                                                                                       double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart,
                                                                                       Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ResultErrorTypeColl = new HashSet<TopologyRuleError>();

            // A multi-part area is reported by the single-loop rule instead, so this check is
            // skipped.
            if (WorkingAreaIsMultiPart) { return ResultErrorTypeColl; } //jeigu daugiau nei viena dalis, klaida nepatikrinama

            if (WorkingArea_ClippPath.Count > 0)
            {
                Clipper clpr = new Clipper();
                // Only the first border part is used; the early return above is what limits the
                // input to one part.
                clpr.AddPaths(WorkingArea_ClippPath[0], PolyType.ptSubject, true);

                if (G_HatchObjects.Count > 0) //jei yra šraffai
                {
                    foreach (ObjectId id in G_HatchObjects)
                    {
                        Hatch ent = (Hatch)acTrans.GetObject(id, OpenMode.ForRead);
                        // All hatches go in as clip together, so under the non-zero rule
                        // overlapping hatches act as one covered region.
                        clpr.AddPaths(ToClippPaths(ent, 100000L), PolyType.ptClip, true);
                    }
                }
                PolyTree solution = new PolyTree();
                // With no hatches, the clip is empty and the whole working area comes back as
                // uncovered.
                clpr.Execute(ClipType.ctDifference, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                ObjectIdCollection MarkerIDs = DrawTopologyErrorMarker(solution, TopologyRules.WorkingAreaMustBeFilled, Tolerance, acTrans, CurSpace);
                // An error is added only if DrawTopologyErrorMarker, given Tolerance, actually
                // produced markers.
                if (MarkerIDs.Count > 0)
                {
                    TopologyRuleError tpeError = new TopologyRuleError();
                    foreach (ObjectId erObjId in MarkerIDs) { tpeError.ErrorMarker.Add(erObjId); }

                    foreach (ObjectId borderObjId in M_WorkingAreaPolylines)
                    {
                        tpeError.BadObjects.Add(borderObjId);
                    }

                    ResultErrorTypeColl.Add(tpeError);
                }
                clpr = null;
            }

            return ResultErrorTypeColl;
        }


        /// <summary>
        /// The only working-area check that reports when the area is multi-part. It then adds one
        /// error with markers drawn over all border parts and lists every working-area polyline as
        /// bad. A single-part area yields an empty set.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_WorkinSpaceMustBeSingleLoop(this ObjectIdCollection WorkingAreaPolylines,
                                                                                           List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart,
                                                                                           Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> ResultErrorTypeColl = new HashSet<TopologyRuleError>();
            if (WorkingAreaIsMultiPart) //jeigu daugiau nei vienas kontūras
            {
                ObjectIdCollection MarkerIDs = DrawTopologyErrorMarker(WorkingArea_ClippPath, TopologyRules.WorkingAreaMustBeSingleLoop, acTrans, CurSpace);
                TopologyRuleError tpeError = new TopologyRuleError();
                foreach (ObjectId erObjId in MarkerIDs) { tpeError.ErrorMarker.Add(erObjId); }

                foreach (ObjectId borderObjId in WorkingAreaPolylines)
                {
                    tpeError.BadObjects.Add(borderObjId);
                }

                ResultErrorTypeColl.Add(tpeError);
            }
            return ResultErrorTypeColl;
        }

        /// <summary>
        /// For each border part and each hatch, it subtracts the border from the hatch. Whatever
        /// remains lies outside the working area. The hatch is reported when that remainder is
        /// non-empty and markers were drawn, giving one error per hatch per border part.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HatchesMustBeInWorkingSpace(this ObjectIdCollection M_HatchObjects,
                                                                                           double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart,
                                                                                           Transaction acTrans, BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> ResultErrorTypeColl = new HashSet<TopologyRuleError>();

            if (WorkingAreaIsMultiPart) { return ResultErrorTypeColl; } //jeigu daugiau nei viena dalis, klaida nepatikrinama


            if (M_HatchObjects.Count > 0)
            {
                Clipper clpr = new Clipper();

                foreach (List<List<IntPoint>> border in WorkingArea_ClippPath)
                {
                    foreach (ObjectId id1 in M_HatchObjects)
                    {
                        Hatch ent1 = (Hatch)acTrans.GetObject(id1, OpenMode.ForRead);
                        // The hatch is converted again for every border part, because the loops
                        // nest border-outside, hatch-inside.
                        List<List<IntPoint>> Ent1ClippPath = ToClippPaths(ent1, 100000L);
                        // Clear is needed because the same Clipper instance serves every hatch;
                        // the border clip has to be re-added each time.
                        clpr.Clear();
                        clpr.AddPaths(border, PolyType.ptClip, true);

                        clpr.AddPaths(Ent1ClippPath, PolyType.ptSubject, true);
                        PolyTree solution = new PolyTree();
                        // Hatch as subject and border as clip means the result is hatch area
                        // outside the border, not border area outside the hatch.
                        clpr.Execute(ClipType.ctDifference, solution, PolyFillType.pftNonZero);
                        if (solution.Total > 0)
                        {
                            ObjectIdCollection MarkerIDs = DrawTopologyErrorMarker(solution, TopologyRules.HatchesMustBeInWorkingSpace, Tolerance, acTrans, CurSpace);
                            if (MarkerIDs.Count > 0)
                            {
                                TopologyRuleError tpeError = new TopologyRuleError();
                                foreach (ObjectId erObjId in MarkerIDs) { tpeError.ErrorMarker.Add(erObjId); }
                                tpeError.BadObjects.Add(id1);
                                ResultErrorTypeColl.Add(tpeError);
                            }
                        }
                    }
                }
            }
            return ResultErrorTypeColl;
        }


        /// <summary>
        /// Finds polylines (and multilines) that leave the working area by more than Tolerance.
        /// Each border part is first grown outward by Tolerance, so lines within that distance of
        /// the edge still count as inside. Each line then goes in as an open subject against the
        /// grown border, and any piece left by the difference is reported. Unlike the hatch checks,
        /// the error is added whenever the difference is non-empty, even if no markers come back.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylineMustBeInWorkingSpace(this ObjectIdCollection M_PolylineObjects,
                                                                                           double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart,
                                                                                           Transaction acTrans, BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> ResultErrorTypeColl = new HashSet<TopologyRuleError>();

            if (WorkingAreaIsMultiPart) { return ResultErrorTypeColl; } //jeigu daugiau nei viena dalis, klaida nepatikrinama

            if (M_PolylineObjects.Count > 0)
            {
                Clipper clpr = new Clipper();

                // Round joins are used; the 2.0 miter limit does not apply to them, and 0.25 is
                // the arc tolerance in scaled units for the rounded corners.
                ClipperOffset co = new ClipperOffset(2.0, 0.25);
                foreach (List<List<IntPoint>> border in WorkingArea_ClippPath)
                {
                    co.Clear();
                    co.AddPaths(border, JoinType.jtRound, EndType.etClosedPolygon);

                    PolyTree Borders_ClippPath = new PolyTree();
                    // The delta is scaled like the paths; for example, Tolerance 0.01 gives an
                    // outward offset of 1000 integer units.
                    co.Execute(ref Borders_ClippPath, Tolerance * 100000d);

                    foreach (ObjectId id in M_PolylineObjects)
                    {
                        Polyline ent;
                        // A multiline cannot be cast to Polyline, so it is read through
                        // GetAsNewPolyline; every other id is cast directly.
                        if (id.ObjectClass.DxfName == "MLINE")
                        {
                            ent = GetAsNewPolyline(id, acTrans);
                        }
                        else
                        {
                            ent = (Polyline)acTrans.GetObject(id, OpenMode.ForRead);
                        }

                        List<List<IntPoint>> Ent_ClippPath = new List<List<IntPoint>>();
                        // The whole polyline becomes one path, so multi-segment lines are clipped
                        // as a single open chain.
                        Ent_ClippPath.Add(ToClippPath(ent, 100000L));

                        clpr.Clear();
                        // The offset tree is flattened to closed paths and re-added for each
                        // polyline, because Clear removed it.
                        clpr.AddPaths(Clipper.ClosedPathsFromPolyTree(Borders_ClippPath), PolyType.ptClip, true);

                        // Passing false makes the polyline an open path. The difference then
                        // returns the line pieces outside the grown border, held as open nodes in
                        // the PolyTree and counted by Total.
                        clpr.AddPaths(Ent_ClippPath, PolyType.ptSubject, false);
                        PolyTree solution = new PolyTree();
                        clpr.Execute(ClipType.ctDifference, solution, PolyFillType.pftNonZero);
                        if (solution.Total > 0)
                        {
                            ObjectIdCollection MarkerIDs = DrawTopologyErrorMarker(solution, TopologyRules.PolylineMustBeInWorkingSpace, Tolerance, acTrans, CurSpace);
                            TopologyRuleError tpeError = new TopologyRuleError();
                            foreach (ObjectId erObjId in MarkerIDs) { tpeError.ErrorMarker.Add(erObjId); }
                            tpeError.BadObjects.Add(id);
                            ResultErrorTypeColl.Add(tpeError);
                        }
                    }
                }
            }
            return ResultErrorTypeColl;
        }



        /// <summary>
        /// Reports point objects lying outside the working area grown by Tolerance. Each point is
        /// wrapped as a TopologyPoint2d to get its 2D position. Each border part is offset outward
        /// with round joins, and every point is tested with IsInClipperPolyTree. A point outside
        /// yields one error with a marker at its position.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeInWorkingSpace(this ObjectIdCollection M_PointObjects,
                                                                                        double Tolerance, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart,
                                                                                        Transaction acTrans, BlockTableRecord CurSpace)
        {

            HashSet<TopologyRuleError> ResultErrorTypeColl = new HashSet<TopologyRuleError>();

            if (WorkingAreaIsMultiPart) { return ResultErrorTypeColl; } //jeigu daugiau nei viena dalis, klaida nepatikrinama

            if (M_PointObjects.Count > 0)
            {
                HashSet<TopologyPoint2d> tpPointcoll = new HashSet<TopologyPoint2d>();

                foreach (ObjectId id in M_PointObjects)
                {
                    tpPointcoll.Add(new TopologyPoint2d(id, acTrans));
                }

                foreach (List<List<IntPoint>> border in WorkingArea_ClippPath)
                {
                    // A new offsetter is built per border part, so no Clear is needed, unlike the
                    // polyline check.
                    ClipperOffset co = new ClipperOffset(2.0, 0.25);
                    co.AddPaths(border, JoinType.jtRound, EndType.etClosedPolygon);
                    PolyTree Borders_ClippPath = new PolyTree();
                    // As in the polyline check, Tolerance is multiplied by 100000 so the offset
                    // matches the scaled border coordinates.
                    co.Execute(ref Borders_ClippPath, Tolerance * 100000d);

                    foreach (TopologyPoint2d tpPointcoll_member in tpPointcoll)
                    {
                        Point2d point2d = tpPointcoll_member.Position;
                        // The point is tested against the grown tree, so a point up to Tolerance
                        // outside the true border is accepted.
                        bool IsInBorder = IsInClipperPolyTree(point2d, Borders_ClippPath);
                        if (!IsInBorder)
                        {
                            ObjectIdCollection MarkerIDs = DrawTopologyErrorMarker(point2d, TopologyRules.PointMustBeInWorkingSpace, acTrans, CurSpace);
                            TopologyRuleError tpeError = new TopologyRuleError();
                            foreach (ObjectId erObjId in MarkerIDs) { tpeError.ErrorMarker.Add(erObjId); }
                            tpeError.BadObjects.Add(tpPointcoll_member.ObjectId);
                            ResultErrorTypeColl.Add(tpeError);
                        }
                    }
                }
            }
            return ResultErrorTypeColl;
        }
    }
}
