/*
 * Runs topology rule checks on drawing objects and shows their results as a tree. Rule.CheckRule
 * picks a check from the rule code and the managed and governing object types. It calls the
 * matching Topology_ extension method on the managed ObjectIdCollection inside the caller's
 * transaction, then stores the returned error set, its count and a description ending in that
 * count. The view-model classes turn groups, topologies, rules and errors into nested tree nodes,
 * keeping only topologies and rules that report errors, so CheckRule must run before they are
 * built. The structs carry end points, block positions, segments, intersections and layer
 * groupings for the checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Bricscad.Windows;
using Teigha.Geometry;
using Teigha.DatabaseServices;
using ClipperLib;
using Teigha.Runtime;

namespace SkaiTopas

{
    /// <summary>
    /// One configured check: the upper properties describe it, and CheckRule fills ErrorCount,
    /// ErrorList and Description.
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// Starts with empty object groups and types so a rule with no objects assigned can still
        /// be dispatched. Description stays null, and the first += in CheckRule yields just the
        /// appended text because string concatenation treats null as empty.
        /// </summary>
        public Rule()
        {
            ErrorCount = 0;
            ManagedOG_IDs = new ObjectIdCollection();
            GoverningOG_IDs = new ObjectIdCollection();
            ManagedOG_type = "";
            GoverningOG_type = "";
        }
        //JSON Props
        public string[] layers { get; set; }
        /// <summary>
        /// Short code that CheckRule switches on; a code matching no case leaves the rule with no
        /// errors.
        /// </summary>
        public string rule { get; set; }
        /// <summary>
        /// Nullable so a missing value can be told apart; CheckRule turns null into true and writes
        /// it back, so only an explicit false disables the rule.
        /// </summary>
        public bool? enabled { get; set; }
        public string[] correctorArgs { get; set; }

        //Rule check Parameters/props
        public int ErrorCount { get; private set; }

        /// <summary>
        /// The objects under test; every check is called as an extension method on this collection.
        /// </summary>
        public ObjectIdCollection ManagedOG_IDs { get; set; } //ObjectsGroup
        /// <summary>
        /// Reference objects the managed ones are tested against; passed only to checks that take a
        /// second group.
        /// </summary>
        public ObjectIdCollection GoverningOG_IDs { get; set; } //ObjectsGroup
        /// <summary>
        /// Compared by exact, case-sensitive string equality in CheckRule, so a value such as
        /// "Point" matches no branch.
        /// </summary>
        public string ManagedOG_type { get; set; } //valid values - "point", "line", "polygon"
        public string GoverningOG_type { get; set; } //valid values - "point", "line", "polygon"

        public string Description { get; set; }

        /// <summary>
        /// Null until CheckRule runs with the rule enabled, and never null after that run; it stays
        /// null for disabled rules, so readers must test enabled first, as TopologyViewModel does.
        /// </summary>
        public HashSet<TopologyRuleError> ErrorList { get; private set; }

        //Methods
        public void CheckRule(Transaction acTrans, BlockTableRecord CurSpace,
            List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, double tol)
        {
            //Check and, if necesary, set default parameter value
            if (enabled == null) { enabled = true; }

            // false skips everything, leaving ErrorCount 0, ErrorList unset and Description
            // unchanged.
            if(enabled == true)
            {
                // Each branch appends a name from MyConstants.TopolgiesLayers with its first eight
                // characters dropped, then stores the check's result. Substring(8) throws if a
                // name is shorter than eight characters, and each cast throws if a check returns a
                // set of another type.
                switch (rule)
                {
                    case "pg":
                        Description += MyConstants.TopolgiesLayers[TopologyRules.HathesMustBeGeometricallyCorrect].Name.Substring(8);
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_HathesMustBeGeometricallyCorrect(tol, acTrans, CurSpace);
                        break;

                    case "mbdw":
                        Description += MyConstants.TopolgiesLayers[TopologyRules.PointMustBeOnPolyline].Name.Substring(8);
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PointCannotBeOnPolyline(GoverningOG_IDs, tol, acTrans, CurSpace);

                        break;

                    case "mbi":
                        // Within each managed type the governing type is tested with separate ifs;
                        // the compared strings differ, so at most one check runs.
                        switch (ManagedOG_type)
                        {
                            case "point":
                                //test whether managed objects are inside governing objects
                                if (GoverningOG_type == "point")
                                {
                                    Description += MyConstants.TopolgiesLayers[TopologyRules.PointMustBePoint].Name.Substring(8);
                                    ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PointMustBeOnPoint(GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                if (GoverningOG_type == "line")
                                {
                                    Description += MyConstants.TopolgiesLayers[TopologyRules.PointMustBeOnLine].Name.Substring(8);
                                    ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PointMustBeOnPolyline(GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                if (GoverningOG_type == "polygon")
                                {
                                    // layers must not be null here, as LINQ Contains on a null
                                    // array throws. A rule whose layers include this exact name
                                    // checks points against the working-area clip paths instead of
                                    // against governing hatches.
                                    if(layers.Contains("Darbo teritorija"))
                                    {
                                        Description += MyConstants.TopolgiesLayers[TopologyRules.PointMustBeInWorkingSpace].Name.Substring(8);
                                        // Working-area checks receive the clip paths and the
                                        // multipart flag unchanged; Rule never reads them itself.
                                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PointMustBeInWorkingSpace(tol,
                                            WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                    }
                                    else
                                    {
                                         Description += MyConstants.TopolgiesLayers[TopologyRules.PointMustBeOnHatch].Name.Substring(8);
                                         ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PointMustBeOnHatch(GoverningOG_IDs, tol, acTrans, CurSpace);
                                    }
                                }
                                break;

                            //managed objects are polylines
                            case "line":
                                //test whether managed objects are inside governing objects
                                if (GoverningOG_type == "line")
                                {
                                    Description += MyConstants.TopolgiesLayers[TopologyRules.PolyLinesMustOverlap].Name.Substring(8);
                                    ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolyLinesMustOverlap(GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                // Lines under a polygon governing type are tested against the
                                // working area, not against GoverningOG_IDs, which this call does
                                // not receive.
                                if (GoverningOG_type == "polygon")
                                {
                                    Description += MyConstants.TopolgiesLayers[TopologyRules.PolylineMustBeInWorkingSpace].Name.Substring(8);
                                    ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolylineMustBeInWorkingSpace(tol,
                                            WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                }
                                break;

                            //managed objects are hatches
                            case "polygon":
                                //test whether managed objects are inside governing objects
                                if (GoverningOG_type == "polygon")
                                {
                                    Description += MyConstants.TopolgiesLayers[TopologyRules.HatchesMustBeInWorkingSpace].Name.Substring(8);
                                    ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_HatchesMustBeInWorkingSpace(tol,
                                            WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                }
                                break;

                            default:
                                break;
                        }

                        break;

                    //polygons must not overlap
                    case "mno":

                        // Lines and polygons use different no-overlap checks; a point group under
                        // "mno" runs nothing.
                        if (ManagedOG_type == "line")
                        {
                            Description += MyConstants.TopolgiesLayers[TopologyRules.PolyLinesMustNoOverlap].Name.Substring(8);
                            ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolyLinesMustNoOverlap(tol, acTrans, CurSpace);
                        }
                        if (ManagedOG_type == "polygon")
                        {
                            Description += MyConstants.TopolgiesLayers[TopologyRules.HathesMustNoOverlap].Name.Substring(8);
                            ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_HathesMustNoOverlap(tol, acTrans, CurSpace);
                        }
                        break;

                    //polylines can't self-intersect or intersect other polylines
                    case "mni":
                        // The same code selects different checks by managed type: lines run the
                        // intersection check, points the single-point check.
                        if (ManagedOG_type == "line")
                        {
                            Description += MyConstants.TopolgiesLayers[TopologyRules.PolylinesMustNoIntersect].Name.Substring(8);
                            ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolylinesMustNoIntersect(tol, acTrans, CurSpace);
                        }
                        if(ManagedOG_type == "point")
                        {
                            Description += MyConstants.TopolgiesLayers[TopologyRules.PointMustBeSingle].Name.Substring(8);
                            ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PointMustBeSingle(tol, acTrans, CurSpace);
                        }

                        break;

                    case "bmbcbl": //boundary must be covered by polyline
                        Description += MyConstants.TopolgiesLayers[TopologyRules.HathesMustHaveBoundaryPolylines].Name.Substring(8);
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_HathesMustHaveBoundaryPolylines(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;

                    case "mbsp": //must be single polyline /shapefile/
                        // Same layer-name switch as under "mbi": the working-area variant gets the
                        // clip paths, the hatch variant only the managed IDs and transaction.
                        if(layers.Contains("Darbo teritorija"))
                        {
                            Description += MyConstants.TopolgiesLayers[TopologyRules.WorkinSpaceMustBeSingleLoop].Name.Substring(8);
                            ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_WorkinSpaceMustBeSingleLoop(WorkingArea_ClippPath,
                                WorkingAreaIsMultiPart, acTrans, CurSpace);
                        }
                        else
                        {
                            Description += MyConstants.TopolgiesLayers[TopologyRules.HathesMustBeSingleLoop].Name.Substring(8);
                            ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_HathesMustBeSingleLoop(acTrans, CurSpace);
                        }

                        break;

                    case "mnhp":
                        Description += MyConstants.TopolgiesLayers[TopologyRules.PolylinesMustBeJoined].Name.Substring(8);
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolylinesMustBeJoined(tol, acTrans, CurSpace);
                        break;

                    case "mnhd":
                        Description += MyConstants.TopolgiesLayers[TopologyRules.PolylinesCannotHaveFreeEnds].Name.Substring(8);
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolylinesCannotHaveFreeEnds(tol, acTrans, CurSpace);
                        break;

                    case "mnsi":
                        Description += MyConstants.TopolgiesLayers[TopologyRules.PolylineCannotSelfIntersect].Name.Substring(8);
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolylineCannotSelfIntersect(tol, acTrans, CurSpace);
                        break;

                    case "mbcbl": //working area not covered by land
                        Description += MyConstants.TopolgiesLayers[TopologyRules.WorkingAreaNotFilled].Name.Substring(8);
                        // This check takes both the governing group and the working area.
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_WorkingAreaNotFilled(GoverningOG_IDs, tol,
                            WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                        break;

                    case "mbcbbol": //polylines must be boundary of land polygons
                        Description += MyConstants.TopolgiesLayers[TopologyRules.PolylinesMustBeHatchBoundary].Name.Substring(8);
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolylinesMustBeHatchBoundary(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;

                    case "mniotiw":
                        Description += MyConstants.TopolgiesLayers[TopologyRules.PolylineMustBreakAtPoint].Name.Substring(8);
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolylineMustBreakAtPoint(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;

                    case "mbsbsl":
                        Description += MyConstants.TopolgiesLayers[TopologyRules.PolylineMustSplitSameLayerHatch].Name.Substring(8);
                        ErrorList = (HashSet<TopologyRuleError>)ManagedOG_IDs.Topology_PolylineMustSplitSameLayerHatch(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;

                    default:
                        break;
                }

                // ErrorList stays null when rule is unknown or the type pair hits no branch, for
                // example "mbi" with point managed and unknown governing types. Such a rule finds
                // no errors.
                if (ErrorList == null)
                {
                    ErrorList = new HashSet<TopologyRuleError>();
                }
                // ErrorCount is set only here and equals the size of the set at this moment.
                ErrorCount = ErrorList.Count;
                // Example: an appended name "X" and 4 errors make Description end in "X (4)".
                Description += " (" + ErrorCount + ")";
            }
        }

    }

    /// <summary>
    /// One reported problem: the objects at fault and the marker objects tied to it.
    /// </summary>
    public class TopologyRuleError
    {
        /// <summary>
        /// Both collections start empty and are get-only, so callers fill them with Add rather than
        /// replacing them.
        /// </summary>
        public TopologyRuleError()
        {
            BadObjects = new ObjectIdCollection();
            ErrorMarker = new ObjectIdCollection();
        }

        public ObjectIdCollection BadObjects { get; } //dažniausiai polilinijos
        public ObjectIdCollection ErrorMarker { get; } //dažniausiai blkRef

    }

    //View Model stuff
    public class TopologiesMainViewModel
    {
        /// <summary>
        /// Built once in the constructor; ReadOnlyCollection stops callers adding or removing
        /// groups, though each group node itself stays mutable.
        /// </summary>
        private readonly ReadOnlyCollection<TopologiesGroupViewModel> _topologiesGroups;

        /// <summary>
        /// Wraps each group in a node, keeping the input order; a null array throws from Select.
        /// </summary>
        public TopologiesMainViewModel(TopologiesGroup[] topologiesGroups)
        {
                _topologiesGroups = new ReadOnlyCollection<TopologiesGroupViewModel>
                    (topologiesGroups.Select(tg =>
                        new TopologiesGroupViewModel(tg)).ToList());
        }

        public ReadOnlyCollection<TopologiesGroupViewModel> TopologiesGroups
        {
            get { return _topologiesGroups; }
        }
    }

    /// <summary>
    /// Root tree node for one group; it passes a null parent to the base class.
    /// </summary>
    public class TopologiesGroupViewModel : TreeViewItemViewModel
    {
        readonly TopologiesGroup _topologiesGroup;

        public TopologiesGroupViewModel(TopologiesGroup topologiesGroup)
            : base(null, false)
        {
            _topologiesGroup = topologiesGroup;

            //instantiate topologies
            foreach (var tp in _topologiesGroup.Topologies.topologies)
            {
                // Topologies without errors get no child node, so a clean topology does not appear
                // under its group.
                if (tp.ErrorCount > 0)
                {
                    this.Children.Add(new TopologyViewModel(tp, this));
                }

            }

            // Green marks a group whose topologies found no errors; the colour is fixed at
            // construction and does not follow later checks.
            if (_topologiesGroup.Topologies.ErrorCount == 0)
            {
                BackgroundColor = System.Windows.Media.Brushes.LightGreen;
            }
            else
            {
                BackgroundColor = System.Windows.Media.Brushes.Transparent;
            }

        }

        public String Header //TopologiesGroup name
        {
            get
            {
                return _topologiesGroup.Header;
            }
        }
    }

    public class TopologyViewModel : TreeViewItemViewModel
    {
        readonly Topology _topology;


        /// <summary>
        /// Adds a node for each rule that is enabled and has errors; requiring enabled also
        /// guarantees that CheckRule has set ErrorList, which TopologyRuleViewModel enumerates.
        /// </summary>
        public TopologyViewModel(Topology topology, TopologiesGroupViewModel parentTopologiesGroup)
            : base(parentTopologiesGroup, false)
        {
            _topology = topology;

            //instantiate rules
            foreach (var r in topology.rules)
            {
                // A null enabled counts as off here, though CheckRule has already replaced null
                // with true on every rule it ran.
                if (r.enabled == true && r.ErrorCount > 0)
                {
                    this.Children.Add(new TopologyRuleViewModel(r, this));
                }
            }

        }

        public String Name //Topology name
        {
            get
            {
                // Example: name "Roads" with 3 errors shows "Roads(3)", without the space that
                // Rule.Description puts before its count.
                return _topology.name + "(" + _topology.ErrorCount + ")";
            }
        }
    }

    public class TopologyRuleViewModel : TreeViewItemViewModel
    {

        readonly Rule _rule;

        /// <summary>
        /// Creates one child per error, numbered from 1 in the set's enumeration order, which is
        /// HashSet order and not any order of the objects in the drawing.
        /// </summary>
        public TopologyRuleViewModel(Rule rule, TopologyViewModel parentTopology)
            : base(parentTopology, false)
        {
            _rule = rule;
            int i = 0;
            foreach(TopologyRuleError tre in _rule.ErrorList)
            {
                i++;
                var tem = new TopologyRuleErrorViewModel(tre, this);
                // The label is a fixed text followed by the running number, so the third error
                // gets that text plus "3".
                tem.ErrorDescription = "Galima klaida Nr. "+ i ;
                this.Children.Add(tem);
            }


        }

        public String Description //Rule description
        {
            get
            {
                return _rule.Description;
            }
        }
    }

    public class TopologyRuleErrorViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Keeps the error so the node can reach its bad objects and markers; ToolTipMessage comes
        /// from TreeViewItemViewModel and gets a fixed instruction text.
        /// </summary>
        public TopologyRuleErrorViewModel(TopologyRuleError ruleError, TopologyRuleViewModel parentTopologyRule)
            : base(parentTopologyRule, false)
        {
            RuleError = ruleError;
            ToolTipMessage = "Spustelk kairįjį pelės klavišą žymekliui arba dešinįjį objektams priartinti.";
        }

        /// <summary>
        /// Set by TopologyRuleViewModel after construction; null until then.
        /// </summary>
        public String ErrorDescription //Rule error description
        {
            get;
            set;
        }

        public TopologyRuleError RuleError { get; }
    
    }
    //View Model stuff ends

    public struct StartEndPoints
    {
        private Point2d _startPoint;
        private Point2d _endPoint;
        private ObjectId _plineObjectId;

        /// <summary>
        /// Copies the polyline's end points in 2D and its id, so later comparisons need not reopen
        /// the polyline.
        /// </summary>
        public StartEndPoints(Polyline pline)
        {
            _startPoint = pline.StartPoint.ToPoint2d();
            _endPoint = pline.EndPoint.ToPoint2d();
            _plineObjectId = pline.ObjectId;

        }

        public Point2d StartPoint { get => _startPoint; set => _startPoint = value; }
        public Point2d EndPoint { get => _endPoint; set => _endPoint = value; }
        public ObjectId PlineObjectId { get => _plineObjectId; set => _plineObjectId = value; }

        /// <summary>
        /// Tests four pairings of this polyline's ends with sep's ends, in the order start-start,
        /// start-end, end-start, end-end, using &lt;= tol, so a gap of exactly tol counts. On the
        /// first match jp gets this struct's own end point and NotJoined ends true; with no match
        /// NotJoined ends false and jp keeps its old value. Example: start (0,0), sep end
        /// (0,0.005), tol 0.01 hits the second test, giving jp (0,0) and NotJoined true.
        /// </summary>
        public void NotJoinedPoint(StartEndPoints sep, double tol, ref Point2d jp, ref bool NotJoined)
        {
            // Set first so each early return leaves it true; only falling through all four tests
            // reaches the false at the end.
            NotJoined = true;

            if (StartPoint.GetDistanceTo(sep.StartPoint) <= tol)
            {
                jp = StartPoint;
                return;
            }
            if (StartPoint.GetDistanceTo(sep.EndPoint) <= tol)
            {
                jp = StartPoint;
                return;
            }
            if (EndPoint.GetDistanceTo(sep.StartPoint) <= tol)
            {
                jp = EndPoint;
                return;
            }
            if (EndPoint.GetDistanceTo(sep.EndPoint) <= tol)
            {
                jp = EndPoint;
                return;
            }
            NotJoined = false;
        }
    }

    public struct TopologyPoint2d
    {
        private Point2d _position;
        private ObjectId _objectId;

        /// <summary>
        /// Must be called inside a live transaction; the cast throws if the id is not a block
        /// reference. Only the position and id are kept, so the struct stays usable after the
        /// transaction ends.
        /// </summary>
        public TopologyPoint2d(ObjectId BlkRefId, Transaction acTrans)
        {
            BlockReference br = (BlockReference)acTrans.GetObject(BlkRefId, OpenMode.ForRead);
            _position = br.Position.ToPoint2d();
            _objectId = BlkRefId;
        }

        public Point2d Position => _position;
        public ObjectId ObjectId => _objectId;

    }

    public struct TopologyLineSegmentsIntersection //For polylines self-intersections too
    {
        /// <summary>
        /// Stores both ids and the point exactly as given; no check ties them to each other.
        /// </summary>
        public TopologyLineSegmentsIntersection(ObjectId m_PolylineId, ObjectId g_PolylineId, Point2d intersectionPoint)
        //for self-intersection Id's are the same
        {
            M_PolylineObjectId = m_PolylineId;
            G_PolylineObjectId = g_PolylineId;
            _intersectionPoint = intersectionPoint;
        }

        private Point2d _intersectionPoint;
        public Point2d IntersectionPoint => _intersectionPoint;
        public ObjectId M_PolylineObjectId { get; }
        public ObjectId G_PolylineObjectId { get; }
    }

    public struct TopologyPoint3d
    {
        private Point3d _position;
        private ObjectId _objectId;

        /// <summary>
        /// Same as TopologyPoint2d but keeps the full 3D position, including Z.
        /// </summary>
        public TopologyPoint3d(ObjectId BlkRefId, Transaction acTrans)
        {
            BlockReference br = (BlockReference)acTrans.GetObject(BlkRefId, OpenMode.ForRead);
            _position = br.Position;
            _objectId = BlkRefId;
        }

        public Point3d Position => _position;
        public ObjectId ObjectId => _objectId;

    }

    public struct TopologyLineSegment2d
    {
        /// <summary>
        /// The flags record whether another segment continues from each end. Layer always starts
        /// null because the constructor does not take it, and is set later through its setter.
        /// </summary>
        public TopologyLineSegment2d(LineSegment2d LineSegment, bool StartPointHasNextSegment, bool EndPointHasNextSegment, ObjectId PolylineObjectID)
        {
            _lineSegment2d = LineSegment;
            _startPointHasNextLineSegment = StartPointHasNextSegment;
            _endPointHasNextLineSegment = EndPointHasNextSegment;
            _objectId = PolylineObjectID;
            _layer = null;
        }
        private LineSegment2d _lineSegment2d;
        private ObjectId _objectId;
        private bool _startPointHasNextLineSegment;
        private bool _endPointHasNextLineSegment;
        private string _layer;

        public LineSegment2d LineSegment2d { get => _lineSegment2d; set => _lineSegment2d = value; }
        public ObjectId ObjectId { get => _objectId; set => _objectId = value; }
        public bool StartPointHasNextLineSegment { get => _startPointHasNextLineSegment; set => _startPointHasNextLineSegment = value; }
        public bool EndPointHasNextLineSegment { get => _endPointHasNextLineSegment; set => _endPointHasNextLineSegment = value; }
        public string Layer { get => _layer; set => _layer = value; }
    }

    /// <summary>
    /// Groups objects on one main layer with objects on its associated layers. Because the struct
    /// holds references, copies share the same id collections and list, so adds through a copy show
    /// up in the original. default(AssocObjectGroup) has null collections, so build it with the
    /// constructor before adding.
    /// </summary>
    public struct AssocObjectGroup
    {
        private string _objectLayer;
        private List<String> _associatedObjectLayers;
        private ObjectIdCollection _associatedObject_IDs;
        private ObjectIdCollection _object_IDs;

        public AssocObjectGroup(string ObjectLayer, List<String> AssocObjectLayers)
        {
            _objectLayer = ObjectLayer;
            _associatedObjectLayers = AssocObjectLayers;
            _associatedObject_IDs = new ObjectIdCollection();
            _object_IDs = new ObjectIdCollection();
        }

        //P/F/objektu sluoksnio pagrindinis
        public bool IsObjectLayer(string Layer)
        {
            // Null and empty layer names are treated alike: a null _objectLayer matches "" and a
            // null Layer matches an empty _objectLayer. The comparison is ordinal and
            // case-sensitive.
            return (_objectLayer ?? "") == (Layer ?? "");
        }

        //P/F/objektu sluoksnio papildomas
        public bool AssocObjectLayersContains(string Layer)
        {
            // Uses List.Contains with default string equality, so case matters and a null Layer
            // matches only a null entry.
            return _associatedObjectLayers.Contains(Layer);
        }

        //P/F/objektu id
        public void AddObject_ObjectId(ObjectId id)
        {
            _object_IDs.Add(id);
        }

        //P/F/objektu sluoksnio papildomo obj. id
        public void AddAssocObject_ObjectId(ObjectId id)
        {
            _associatedObject_IDs.Add(id);
        }

        public string ObjectLayer => _objectLayer;
        public List<String> AssocObjectLayers => _associatedObjectLayers;
        public ObjectIdCollection Object_IDs => _object_IDs;
        public ObjectIdCollection AssocObject_IDs => _associatedObject_IDs;
    }
}
