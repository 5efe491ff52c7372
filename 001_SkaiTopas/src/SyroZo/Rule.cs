/*
 * One configured topology rule. Its settings come from JSON (layer names, rule code, enabled
 * flag), while the ids and types of its managed and governing layer groups are filled in by
 * TopologiesGroup. CheckRule picks one check from the rule code and the two group types, runs it
 * on the managed ids, stores its result set as ErrorList, and derives ErrorCount and the tail of
 * Description from it. Description must already hold the layer-name prefix before CheckRule runs,
 * because every branch appends to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    public class Rule
    {
        /// <summary>
        /// Empty id collections and empty type strings keep CheckRule from meeting null when a
        /// rule's layer names match no group; the type switches then find no branch.
        /// </summary>
        public Rule()
        {
            ErrorCount = 0;
            ManagedOG_IDs = new ObjectIdCollection();
            GoverningOG_IDs = new ObjectIdCollection();
            ManagedOG_type = "";
            GoverningOG_type = "";
        }
        /// <summary>
        /// layers[0] names the managed group and layers[1] the governing group; the whole list is
        /// also searched for the "Darbo teritorija" name.
        /// </summary>
        public string[] layers { get; set; }
        public string rule { get; set; }
        /// <summary>
        /// Null is read as true by CheckRule, which also writes true back.
        /// </summary>
        public bool? enabled { get; set; }
        public string[] correctorArgs { get; set; }

        /// <summary>
        /// Set only by CheckRule, to the size of ErrorList.
        /// </summary>
        public int ErrorCount { get; private set; }
        public ObjectIdCollection ManagedOG_IDs { get; set; }
        public ObjectIdCollection GoverningOG_IDs { get; set; }
        public string ManagedOG_type { get; set; }
        public string GoverningOG_type { get; set; }
        public string Description { get; set; }

        //Hash set garantuoja tai, kad negalesi buti dvieju objektu pasikartojimu
        public HashSet<TopologyRuleError> ErrorList { get; private set; }

        /// <summary>
        /// tol comes from the owning Topology; WorkingArea_ClippPath and WorkingAreaIsMultiPart are
        /// built once per run by TopologiesGroup and passed to every rule.
        /// </summary>
        public void CheckRule(Transaction acTrans, BlockTableRecord CurSpace, List<List<List<ClipperLib.IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, double tol)
        {
            if (enabled is null) enabled = true;
            // A disabled rule keeps its earlier ErrorList, ErrorCount and Description; ErrorList
            // stays null if the rule has never run while enabled.
            if (enabled == true)
            {
                // A code or type pair that reaches no branch here finds no errors.
                switch (rule)
                {
                    case "pg":
                        // Each branch appends the rule's display name from
                        // MyConstants.TopolgiesLayers with its first eight characters dropped,
                        // then stores the check's result set.
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Hatches_must_be_geometrically_correct].Name.Substring(8);
                        // Checks that take only the managed ids ignore GoverningOG_IDs, so
                        // layers[1] is not needed for them.
                        ErrorList = ManagedOG_IDs.Topology_HathesMustBeGeometricallyCorrect(tol, acTrans, CurSpace);
                        break; //max.patikrinta

                    case "mbdw":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Point_cannot_be_on_polyline].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PointCannotBeOnPolyline(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break; //max.patikrinta

                    case "mbi":
                        // For "mbi" the managed type and then the governing type select the check;
                        // e.g. managed "point" with governing "line" runs the point-on-polyline
                        // check.
                        switch (ManagedOG_type)
                        {
                            case "point":
                                // The three tests on GoverningOG_type exclude each other, so at
                                // most one of them appends to Description.
                                if (GoverningOG_type == "point")
                                {
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Point_must_be_on_point].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_PointMustBeOnPoint(GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                if (GoverningOG_type == "line")
                                {
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Point_must_be_on_polyline].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_PointMustBeOnPolyline(GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                if (GoverningOG_type == "polygon")
                                {
                                    // A governing polygon group counts as the working area only
                                    // when the rule's own layer list contains "Darbo teritorija";
                                    // the check then gets the clipped working-area paths instead
                                    // of GoverningOG_IDs.
                                    if (layers.Contains("Darbo teritorija"))
                                    {
                                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Point_must_be_in_working_space].Name.Substring(8);
                                        ErrorList = ManagedOG_IDs.Topology_PointMustBeInWorkingSpace(tol, WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                    }
                                    else
                                    {
                                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Point_must_be_on_hatch].Name.Substring(8);
                                        ErrorList = ManagedOG_IDs.Topology_PointMustBeOnHatch(GoverningOG_IDs, tol, acTrans, CurSpace);
                                    }
                                }
                                break;
                            case "line":
                                if (GoverningOG_type == "line")
                                {
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polylines_must_overlap].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_PolyLinesMustOverlap(GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                // A line inside a polygon is always tested against the
                                // working-area paths, with no layer-name test, unlike the point
                                // case.
                                if (GoverningOG_type == "polygon")
                                {
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polyline_must_be_in_working_space].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_PolylineMustBeInWorkingSpace(tol, WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                }
                                break;
                            case "polygon":
                                if (GoverningOG_type == "polygon")
                                {
                                    // Polygons in polygons likewise use only the working-area
                                    // paths.
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Hatches_must_be_in_working_space].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_HatchesMustBeInWorkingSpace(tol, WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                }
                                break;
                        }
                        break; //max.patikrinta
                    case "mno":
                        // For "mno" and "mni" only ManagedOG_type chooses the check; the governing
                        // group is not used.
                        if (ManagedOG_type == "line")
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polylines_must_no_overlap].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_PolyLinesMustNoOverlap(tol, acTrans, CurSpace);
                        }
                        if (ManagedOG_type == "polygon")
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Hatches_must_no_overlap].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_HathesMustNoOverlap(tol, acTrans, CurSpace);
                        }
                        break; //max.patikrinta
                    case "mni":
                        if (ManagedOG_type == "line")
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polylines_must_no_intersect].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_PolylinesMustNoIntersect(tol, acTrans, CurSpace);
                        }
                        if (ManagedOG_type == "point")
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Point_must_be_single].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_PointMustBeSingle(tol, acTrans, CurSpace);
                        }
                        break; //max.patikrinta
                    case "bmbcbl":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Hatches_must_have_boundary_lines].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_HathesMustHaveBoundaryPolylines(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;
                    case "mbsp":
                        // Here the "Darbo teritorija" test selects between the working-area
                        // single-loop check, which also receives the clipped paths, and the plain
                        // hatch single-loop check.
                        if (layers.Contains("Darbo teritorija"))
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Hatches_are_holes].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_WorkinSpaceMustBeSingleLoop(WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                        }
                        else
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Hatches_must_be_single_loop].Name.Substring(8);

                            ErrorList = ManagedOG_IDs.Topology_HathesMustBeSingleLoop(acTrans, CurSpace);
                        }
                        break;
                    case "mnhp":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polylines_must_be_joined].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylinesMustBeJoined(tol, acTrans, CurSpace);
                        break; //max.patikrinta
                    case "mnhd":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polylines_cannot_have_free_ends].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylinesCannotHaveFreeEnds(tol, acTrans, CurSpace);
                        break; //max.patikrinta
                    case "mnsi":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polyline_cannot_self_intersect].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylineCannotSelfIntersect(tol, acTrans, CurSpace);
                        break;
                    case "mbcbl":  //patikrinta
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Working_area_not_filled].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_WorkingAreaNotFilled(GoverningOG_IDs, tol, WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                        break; //max.patikrinta
                    case "mbcbbol":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polylines_must_be_hatch_boundary].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylinesMustBeHatchBoundary(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;
                    case "mniotiw":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polyline_must_break_at_point].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylineMustBreakAtPoint(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;
                    case "mbsbsl":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.Polyline_must_split_same_layer_hatch].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylineMustSplitSameLayerHatch(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;
                }
                // A code or type pair with no branch leaves ErrorList as it was; on a first run it
                // is null, and the empty set then gives a count of zero.
                if (ErrorList == null)
                {
                    ErrorList = new HashSet<TopologyRuleError>();
                }
                // TopologyRuleError keeps reference equality, so the count is the number of error
                // objects the check returned.
                ErrorCount = ErrorList.Count;
                // With Description "„A“ ir „B“ → " before the call and three errors, it ends as
                // that prefix, the trimmed rule name, then " (3)"; the prefix must be rebuilt
                // before each call, as TopologiesGroup.CheckTopologies does.
                Description += " (" + ErrorCount + ")";
            }
        }
    }

}
