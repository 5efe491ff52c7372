/*
 * Runs configurable topology checks over the model space of the active drawing. TopologiesGroup
 * deserialises a JSON settings file into a Topologies object holding feature layers and
 * topologies, each made of rules. Its CheckTopologies then works inside one transaction: it sorts
 * model-space entities into features by DXF class and layer, and builds a working area as Clipper
 * paths from the first feature that names polygon ring layers. It then binds each rule to the
 * entity sets and types of its first two named features, and has Topologies run every topology.
 * Each rule stores its own error set and count, the counts are summed upward into
 * Topologies.ErrorCount, and the group's Header is rewritten from that total.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using ClipperLib;
using ZCADRun = ZwSoft.ZwCAD.Runtime;
using ZCAD = ZwSoft.ZwCAD.ApplicationServices.Application;
using Newtonsoft.Json;
using System.IO;
using System.Windows.Media.Media3D;

namespace SkaiTopas
{
    /// <summary>
    /// Wraps one settings file: its parsed Topologies object and the header text shown for it.
    /// CheckTopologies reads the parsed object directly, so it relies on a successful load.
    /// </summary>
    public class TopologiesGroup
    {
        private Topologies m_Topologies;

        public bool IsValid
        {
            get;
        }

        public string Header
        {
            get;
            set;
        }

        public Topologies Topologies
        {
            get
            {
                return m_Topologies;
            }
        }

        /// <summary>
        /// IsValid is true only when the file exists. If it is missing, m_Topologies stays null and
        /// Header shows zero errors.
        /// </summary>
        public TopologiesGroup(string TopologiesSettingsFileName)
        {
            if (File.Exists(TopologiesSettingsFileName))
            {
                // The file is read as UTF-8 and deserialised with Newtonsoft.Json. The JSON keys
                // map onto the public settable properties of Topologies, Feature, Topology and
                // Rule.
                StreamReader str = new StreamReader(TopologiesSettingsFileName, Encoding.UTF8);
                string content = str.ReadToEnd();
#pragma warning disable
                m_Topologies = JsonConvert.DeserializeObject<Topologies>(content);
#pragma warning restore
                IsValid = true;
            }
            // Right after loading, ErrorCount is still zero from the Topologies constructor, so
            // the header shows (0) whether or not the file was found.
            Header = "Topologijų klaidos (" + (m_Topologies != null ? m_Topologies.ErrorCount : 0) + ")";
        }

        /// <summary>
        /// Does the whole check in one transaction that is committed at the end, so entity sets,
        /// working area, rule bindings and errors all come from a single pass. Feature entity
        /// collections are filled by appending, so they are expected to start empty.
        /// </summary>
        public void CheckTopologies()
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZCAD.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tm = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tm.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Model space is opened for write because it is passed on to every rule check as
                // CurSpace.
                BlockTableRecord ms = (BlockTableRecord)tm.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                foreach (ObjectId oID in ms)
                {
                    // Reading the DXF class name from the id means entities no rule can use are
                    // never opened. Only block references, lightweight polylines, multilines,
                    // hatches and single-line text are kept. They map to the type words point,
                    // line, polygon and text used in the settings.
                    string oClassDxfName = oID.ObjectClass.DxfName;
                    string ObjectType = "";
                    switch (oClassDxfName)      // Nes pagal type tinka tik tokie sutapimai
                    {
                        case "INSERT":
                            ObjectType = "point";
                            break;
                        case "LWPOLYLINE":
                        case "MLINE":
                            ObjectType = "line";
                            break;
                        case "HATCH":
                            ObjectType = "polygon";
                            break;
                        case "TEXT":
                            ObjectType = "text";
                            break;

                    }

                    if (ObjectType.Length > 0)      // Yra tinkamas objekto tipas
                    {
                        // Only kept entities are opened, and only for reading.
                        Entity ent = (Entity)tm.GetObject(oID, OpenMode.ForRead);
                        var entLayer = ent.Layer;       // Jau gaunamas "Layer"
                        ObjectId entOID = ent.ObjectId;         // Lygus "oID"
                        
                        // Each entity is tested against every feature, so one entity can land in
                        // several features' collections.
                        foreach (Feature layer in m_Topologies.layers)
                        {
                            // Both the layer name and the type word must match exactly for the
                            // entity to join this feature.
                            if (layer.sourceLayers.Contains(entLayer) && layer.type == ObjectType)
                            {
                                layer.entitiesIDs.Add(entOID);
                            }

                            // Only closed outlines of a ring layer count as polygon boundaries.
                            // Only Polyline entities on such a layer are considered; an MLINE
                            // there is skipped.
                            if (layer.polygonRingLayers.Contains(entLayer) && (ObjectType == "line") && ent is Polyline) // Jei linija to sluoksnio kurio poligonas, patikrinamas jo CLOSED savybe (uzdaru aprobezuoju poligonu kontūrai)
                            {
                                Polyline pline = (Polyline)ent;
                                if (pline.Closed)
                                {
                                    layer.entitiesIDs.Add(entOID);
                                }
                            }
                        }
                    }
				}

                // Sukuriamas working area - pagal pirma sluoksni, turinti poligonu konturus
                foreach (var layer in m_Topologies.layers)
                {
                    // Only the first feature that lists any polygon ring layers defines the
                    // working area, because the loop breaks after it. That feature's collected
                    // closed polylines are grouped into polygons, and each polygon becomes one
                    // list of Clipper paths in WorkingArea_ClippPath.
                    if (layer.polygonRingLayers.Length > 0)
                    {
                        var Clusters = MyExtensions.GetPolylinesPolygon(layer.entitiesIDs, tm);
                        foreach (PolylinesPolygon pg in Clusters)
                        {
                            m_Topologies.WorkingArea_ClippPath.Add(MyExtensions.ToClippPaths(pg, tm));
                        }
                        break;
                    }
                }

                // When no feature lists ring layers, the list stays empty and the area counts as
                // single-part.
                if (m_Topologies.WorkingArea_ClippPath.Count > 1)        // Jei workin area yra daugiau nei viena dali
                {
                    m_Topologies.WorkingAreaIsMultiPart = true;
                }
                else
                {
                    m_Topologies.WorkingAreaIsMultiPart = false;
                }

                // Naudojama description joje segti sluoksnio name
                foreach (var topology in m_Topologies.topologies)
                {
                    foreach (var rule in topology.rules)
                    {
                        // Surandami sluoksniu tipai ir ObjectIDs - Managed Objects / Governing Objects
                        int len = rule.layers.Length;
                        // Only the first two names of a rule are used: index 0 is the managed
                        // feature and index 1 the governing one. Any further names are ignored
                        // here.
                        for (int i = 0; i < len; i++)
                        {
                            if (i == 0)         // Managed Objects
                            {

                                // Description
                                rule.Description = "„" + rule.layers[i] + "“";

                                // Sluoksniu tipai ir ObjectIDs
                                for (int j = 0, jn = m_Topologies.layers.Length - 1; j <= jn; j++)
                                {
                                    // The feature is looked up by exact name, and the first match
                                    // wins. The rule receives a reference to the feature's own
                                    // ObjectIdCollection, not a copy. If no feature has that name,
                                    // the rule keeps the empty collection and empty type set by
                                    // its constructor.
                                    if (m_Topologies.layers[j].name == rule.layers[i])
                                    {
                                        rule.ManagedOG_IDs = m_Topologies.layers[j].entitiesIDs;
                                        rule.ManagedOG_type = m_Topologies.layers[j].type;
                                        break;      // Objektas atrastas
                                    }

                                }

                            }
                            else if (i == 1)        // Governing Objects
                            {

                                // Description
                                rule.Description = rule.Description + " ir „" + rule.layers[i] + "“";

                                // Sluoksniu tipai ir ObjectIDs
                                for (int j = 0, jn = m_Topologies.layers.Length - 1; j <= jn; j++)
                                {
                                    // Same lookup, applied to the governing feature.
                                    if (m_Topologies.layers[j].name == rule.layers[i])
                                    {
                                        rule.GoverningOG_IDs = m_Topologies.layers[j].entitiesIDs;
                                        rule.GoverningOG_type = m_Topologies.layers[j].type;
                                        break;      // Objektas atrastas
                                    }

                                }

                            }
                        }
                        // Example: layers ["A","B"] produce „A“ ir „B“ → . CheckRule later appends
                        // the check's label and the error count in parentheses.
                        rule.Description = rule.Description + " → ";
                    }
                }
                

                // This must come after the binding above, because each rule reads ManagedOG_IDs,
                // GoverningOG_IDs and their type words.
                m_Topologies.CheckTopologies(tm, ms);         // Atliekama topologijos patikra

                // The header switches to a no-errors text only when the summed count is zero.
                if (m_Topologies.ErrorCount > 0)
                {
                    Header = "Topologijų klaidos (" + m_Topologies.ErrorCount + ")";
                }
                else
                {
                    Header = "Topologijų klaidų nėra";
                }

                // Committing keeps anything the rule checks wrote to model space. An uncommitted
                // transaction is rolled back when it is disposed.
                tm.Commit();
            }

        }

    }

    

    /// <summary>
    /// Root object of the settings file. The features and topologies come from JSON, while the
    /// working-area fields and ErrorCount are filled at check time.
    /// </summary>
    public class Topologies
    {
        public Topologies()
        {
            WorkingArea_ClippPath = new List<List<List<IntPoint>>>();
            WorkingAreaIsMultiPart = false;
            ErrorCount = 0;
        }

        public Feature[] layers { get; set; }
        public Topology[] topologies { get; set; }

        public int ErrorCount
        {
            get;
            private set;
        }

        public List<List<List<IntPoint>>> WorkingArea_ClippPath
        {
            get;
            set;
        }

        public bool WorkingAreaIsMultiPart
        {
            get;
            set;
        }

        /// <summary>
        /// Runs every topology in array order with a progress meter that advances once per
        /// topology. Each topology's count is added to ErrorCount, which is not reset first.
        /// </summary>
        public void CheckTopologies(Transaction acTrans, BlockTableRecord CurSpace)
        {
            ProgressMeter pr = new ProgressMeter();
            pr.SetLimit(topologies.Length);
            pr.Start("Atliekama topologijos patikra:");
            foreach (var topology in topologies)
            {
                pr.MeterProgress();
                // All topologies share the same working-area paths and multipart flag.
                topology.CheckTopology(acTrans, CurSpace, WorkingArea_ClippPath, WorkingAreaIsMultiPart);

                ErrorCount = ErrorCount + topology.ErrorCount;

            }
            pr.Stop();
            pr.Dispose();
        }
    }

    /// <summary>
    /// One named feature layer. It records the drawing layers it draws from, its type word, the
    /// ring layers whose closed polylines also belong to it, and the entity ids collected during a
    /// check.
    /// </summary>
    public class Feature
    {
        public Feature()
        {
            // Kadangi i sarasa kuriamas objektas ir nesugeneruoja klaidos tuscias configo failas (klaida kad nerastas kelias)
            entitiesIDs = new ObjectIdCollection();
            // With these empty defaults, a feature whose JSON omits an array still answers
            // Contains and Length instead of holding null.
            sourceLayers = new string[] { };
            polygonRingLayers = new string[] { };
            objectTypes = new string[] { };
        }

        public string name { get; set; }
        public string[] sourceLayers { get; set; }
        public string type { get; set; }
        public string[] polygonRingLayers { get; set; }
        public string[] objectTypes { get; set; }
        public ObjectIdCollection entitiesIDs { get; set; }     // Sio objekto konstruktoriuje sukuriamas dinaminis jo sarasas

    }

    /// <summary>
    /// A named group of rules that are all checked with one shared tolerance.
    /// </summary>
    public class Topology
    {

        public Topology()
        {
            ErrorCount = 0;
        }

        public string name { get; set; }
        public double tolerance { get; set; }
        public Rule[] rules { get; set; }

        public int ErrorCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Checks each rule with this topology's tolerance and adds the rule's count to ErrorCount.
        /// An exception stops the remaining rules of this topology and is shown in a message box
        /// with the description and code of the rule last started. It is not rethrown, so the other
        /// topologies still run, and counts already added stay.
        /// </summary>
        public void CheckTopology(Transaction acTrans, BlockTableRecord CurSpace, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart)
        {
            string dbg = "";        // Debuginimui
            try
            {
                foreach (var rule in rules)
                {
                    dbg = rule.Description + ", " + rule.rule;        // Debuginimui

                    // Klaidos cia generuojamos
                    rule.CheckRule(acTrans, CurSpace, WorkingArea_ClippPath, WorkingAreaIsMultiPart, tolerance);
                    ErrorCount = ErrorCount + rule.ErrorCount;

                }

            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ", " + dbg);
            }
        }

    }

    /// <summary>
    /// One rule from the settings: a short code in rule, the feature names it applies to, and an
    /// optional enabled flag. TopologiesGroup fills the bound ids, types and Description before
    /// CheckRule runs, and CheckRule fills ErrorList and ErrorCount.
    /// </summary>
    public class Rule
    {

        public Rule()
        {
            ErrorCount = 0;
            ManagedOG_IDs = new ObjectIdCollection();
            GoverningOG_IDs = new ObjectIdCollection();
            ManagedOG_type = "";
            GoverningOG_type = "";
        }

        public string[] layers { get; set; }
        public string rule { get; set; }
        public bool? enabled { get; set; }
        public string[] correctorArgs { get; set; }

        public int ErrorCount
        {
            get;
            private set;
        }

        // ObjectIDs
        public ObjectIdCollection ManagedOG_IDs       // Managed Objects
        {
            get; set;
        }
        public ObjectIdCollection GoverningOG_IDs       // Governing Objects
        {
            get; set;
        }

        // Sluoksniu tipai
        public string ManagedOG_type       // Managed Objects
        {
            get; set;
        }
        public string GoverningOG_type       // Governing Objects
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }

        // Klaidu sarasas
        public HashSet<TopologyRuleError> ErrorList
        {
            get;
            private set;
        }

        /// <summary>
        /// Picks a check from the rule code and, for some codes, from the bound managed and
        /// governing type words. It calls the matching extension method on ManagedOG_IDs and
        /// appends that check's label to Description. The label is the Name of the matching
        /// MyConstants.TopolgiesLayers entry with its first eight characters removed.
        /// </summary>
        public void CheckRule(Transaction acTrans, BlockTableRecord CurSpace, List<List<List<IntPoint>>> WorkingArea_ClippPath, bool WorkingAreaIsMultiPart, double tol)
        {

            // Taisykles suveikia kai "enabled": true, arba kuomenejimo nera, arba jis tuscias
            if (enabled == null)
			{
                // Writing the default back means later readers, such as the tree view's enabled ==
                // true filter, see true rather than null.
                enabled = true;
			}

            if (enabled == true)
            {
                // An unknown code, or a code whose type combination is not handled, runs no check.
                // For example, mni on a polygon feature matches neither branch, and ErrorList then
                // keeps its earlier value.
                switch (rule)
                {

                    // Poligonai turi buti geometriskai taisyklingi
                    case "pg":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.HatchGeometricallyCorrect].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_HathesMustBeGeometricallyCorrect(tol, acTrans, CurSpace);
                        break;

                    // Taskas negali buti ant polilinijos
                    case "mbdw":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.PointMustBeDisjointFromLine].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PointCannotBeOnPolyline(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;

                    // Point must be Single
                    case "mni":
                        if (ManagedOG_type == "point")
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.PointMustBeSingle].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_PointMustBeSingle(tol, acTrans, CurSpace);
                        }
                        else if (ManagedOG_type == "line")
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.MustNotIntersect].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_PolylinesMustNoIntersect(tol, acTrans, CurSpace);
                        }
                        break;

                    // Poligonai turi tureti ribines polilinijas
                    case "bmbcbl":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.HatchMustHaveBoundaryLines].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_HathesMustHaveBoundaryPolylines(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;

                    case "mno":
                        if (ManagedOG_type == "line")
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.LinesMustNotOverlap].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_PolyLinesMustNoOverlap(tol, acTrans, CurSpace);
                        }
                        else if (ManagedOG_type == "polygon")
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.HatchMustNotOverlap].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_HathesMustNoOverlap(tol, acTrans, CurSpace);
                        }
                        break;

                    // Point must intersect with Point
                    case "mbi":
                        switch (ManagedOG_type)
                        {
                            case "point":
                                if (GoverningOG_type == "point")
                                {
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.MustIntersect].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_PointMustBeOnPoint(GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                if (GoverningOG_type == "line")
                                {
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.PointIsNotOnLine].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_PointMustBeOnPolyline(GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                if (GoverningOG_type == "polygon")
                                {
                                    // When the rule's names include the layer name Darbo
                                    // teritorija, points are tested against the working-area paths
                                    // built earlier. Otherwise they are tested against the
                                    // governing hatches.
                                    if (layers.Contains("Darbo teritorija"))
                                    {
                                        // Taikoma: taskai turi buti darbo teritorijos uzdarame poligone
                                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.MustBeInWorkArea].Name.Substring(8);
                                        ErrorList = ManagedOG_IDs.Topology_PointMustBeInWorkingSpace(tol, WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                    }
                                    else
                                    {
                                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.MustBeOnHatchBoundary].Name.Substring(8);
                                        ErrorList = ManagedOG_IDs.Topology_PointMustBeOnHatch(GoverningOG_IDs, tol, acTrans, CurSpace);
                                    }
                                }

                                break;

                            case "line":
                                if (GoverningOG_type == "line")
                                {
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.LineMustIntersect].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_PolyLinesMustOverlap(GoverningOG_IDs, tol, acTrans, CurSpace);
                                }
                                if (GoverningOG_type == "polygon")
                                {
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.MustBeWithinWorkinArea].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_PolylineMustBeInWorkingSpace(tol, WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                }
                                break;

                            case "polygon":          // Poligonas
                                if (GoverningOG_type == "polygon")
                                {
                                    Description = Description + MyConstants.TopolgiesLayers[TopologyRules.HatchMustBeWithinWorkingSpace].Name.Substring(8);
                                    ErrorList = ManagedOG_IDs.Topology_HatchesMustBeInWorkingSpace(tol, WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                                }
                                break;
                        }
                        break;

                    // Sluoksnis turi būti uzdarose nepertraukiamose linijose
                    case "mbsp":
                        // With Darbo teritorija among the names, the working-area paths are
                        // checked as one loop. Otherwise each managed hatch is checked on its own.
                        if (layers.Contains("Darbo teritorija"))       // Workin space
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.MustBeOnSinglePart].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_WorkinSpaceMustBeSingleLoop(WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                        }
                        else                                           // Kiti plotai
                        {
                            Description = Description + MyConstants.TopolgiesLayers[TopologyRules.MustBeOnSingleRing].Name.Substring(8);
                            ErrorList = ManagedOG_IDs.Topology_HathesMustBeSingleLoop(acTrans, CurSpace);
                        }

                        break;

                    // Polilinijos turi buti sujungtos
                    case "mnhp":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.OverlapPoints].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylinesMustBeJoined(tol, acTrans, CurSpace);
                        break;

                    // Polilinijos negali tureti laisvu galu
                    case "mnhd":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.MustntHaveDangles].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylinesCannotHaveFreeEnds(tol, acTrans, CurSpace);
                        break;

                    // Polilinija negali kirsti saves
                    case "mnsi":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.MustNotOverlapAndHatch].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylineCannotSelfIntersect(tol, acTrans, CurSpace);
                        break;

                    // Darbo teritorija turi buti uzpildyta
                    case "mbcbl":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.HatchesMustShareLines].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_WorkingAreaNotFilled(GoverningOG_IDs, tol, WorkingArea_ClippPath, WorkingAreaIsMultiPart, acTrans, CurSpace);
                        break;

                    // Turi sutapti su poligonu
                    case "mbcbbol":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.TilesMustOverlap].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylinesMustBeHatchBoundary(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;

					case "mniotiw":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.IntersectOrTouchesInArea].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylineMustBreakAtPoint(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;

                    // Polilinija, nepalieciancia savo sluoksnio plotu, turi ji padalinti i dvi dalis
                    case "mbsbsl":
                        Description = Description + MyConstants.TopolgiesLayers[TopologyRules.LineMustOverlapOnStartAndEnd].Name.Substring(8);
                        ErrorList = ManagedOG_IDs.Topology_PolylineMustSplitSameLayerHatch(GoverningOG_IDs, tol, acTrans, CurSpace);
                        break;
                }
                // Ensures a non-null set after an enabled rule has run, so ErrorCount and the tree
                // view can use it. A disabled rule skips this block and keeps ErrorList null and
                // ErrorCount 0.
                if (ErrorList == null)
                {
                    ErrorList = new HashSet<TopologyRuleError>();
                }
                ErrorCount = ErrorList.Count;
                // Example: a description „A“ ir „B“ → followed by a label, with 3 errors, ends as
                // „A“ ir „B“ → label (3).
                Description = Description + " (" + ErrorCount + ")";
            }
        }

    }

    /// <summary>
    /// One reported problem: the ids of the entities involved and the ids of its marker objects.
    /// Both collections exist from construction; only their contents change.
    /// </summary>
    public class TopologyRuleError
    {
        public TopologyRuleError()
        {
            BadObjects = new ObjectIdCollection();       // OBjektai kurie ne tai kad sutapo, bet sukele topologines klaidas (prisilietimas kai turi norma buti sutapimas)
            ErrorMarker = new ObjectIdCollection();
        }

        public ObjectIdCollection BadObjects
        {
            get;
        }

        public ObjectIdCollection ErrorMarker
        {
            get;
        }
    }

}
