/*
 * Loads topology settings from a JSON file and runs a full check on the active drawing's model
 * space. CheckTopologies sorts model-space entities into the configured layer groups, builds the
 * working-area polygon from the first group with ring layers, binds each rule to its managed and
 * governing groups, then runs every topology inside one transaction and sets Header from the
 * total. Feature, Rule and Topologies objects are filled in place, so view models built afterwards
 * read their results.
 */
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using Newtonsoft.Json;

namespace SkaiTopas
{
    public class TopologiesGroup
    {
        private Topologies m_Topologies;
        /// <summary>
        /// Reads the JSON settings as UTF-8. A missing file leaves the group not valid, with no
        /// settings and no Header.
        /// </summary>
        public TopologiesGroup(string TopologiesSettingsFileName)
        {
            if (System.IO.File.Exists(TopologiesSettingsFileName))
            {
                System.IO.StreamReader reader = new StreamReader(TopologiesSettingsFileName,
                                                                 System.Text.Encoding.UTF8);
                string rules = reader.ReadToEnd();
                // Newtonsoft builds Topologies and its members through their default constructors
                // and public setters, so fields absent from the JSON keep those constructors'
                // defaults.
                m_Topologies = JsonConvert.DeserializeObject<Topologies>(rules);
                IsValid = true;
                Header = "Topologijų klaidos (" + m_Topologies.ErrorCount + ")";
            }
        }

        public bool IsValid { get; }
        public string Header { get; set; }
        public Topologies Topologies
        {
            get
            {
                return m_Topologies;
            }
        }

        /// <summary>
        /// Needs a valid group; when the settings file was missing, m_Topologies is null.
        /// </summary>
        public void CheckTopologies()
        {
            Document acDoc = AcApp.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                List<string> layers = new List<string>();

                foreach (ObjectId id in acBlkTblRec)  //pereome visus objektus esančius erdvėje "Model"
                {
                    // ObjectClass gives the DXF class name without opening the entity; kinds not
                    // listed, e.g. LINE or CIRCLE, get no type and are never opened.
                    string DxfName = id.ObjectClass.DxfName;
                    string FloorTopologyObjType = "";
                    switch (DxfName)
                    {
                        case "INSERT": //blokas
                            FloorTopologyObjType = "point";
                            break;
                        case "LWPOLYLINE":
                        case "MLINE":
                            FloorTopologyObjType = "line";
                            break;
                        case "HATCH":
                            FloorTopologyObjType = "polygon";
                            break;
                        case "TEXT":
                            FloorTopologyObjType = "text";
                            break;
                    }
                    if (FloorTopologyObjType.Length > 0)
                    {
                        Entity ent = acTrans.GetObject(id, OpenMode.ForRead) as Entity;
                        string layer = ent.Layer;
                        ObjectId oid = ent.ObjectId;
                        // One entity can land in several groups, once for each group whose source
                        // layers contain its layer and whose type matches.
                        foreach (Feature feature in m_Topologies.layers)
                        {
                            if (feature.sourceLayers.Contains(layer) && feature.type == FloorTopologyObjType)
                            {
                                feature.entitiesIDs.Add(oid);
                            }
                            if (feature.polygonRingLayers.Contains(layer) && FloorTopologyObjType == "line")
                            {
                                // Ring layers add only closed lightweight polylines; an MLINE on
                                // such a layer fails the cast and is left out.
                                Polyline pline = ent as Polyline;
                                if (pline != null && pline.Closed)
                                {
                                    feature.entitiesIDs.Add(oid);
                                }
                            }
                        }
                    }
                }
                //formuojame darbo teritorijos polygona
                foreach (Feature l in m_Topologies.layers)
                {
                    // Only the first group with ring layers forms the working area, as the break
                    // below stops after it; its id list holds both its source-layer entities and
                    // its closed rings.
                    if (l.polygonRingLayers.Length == 0) continue;
                    List<PolylinesPolygon> polygons = l.entitiesIDs.GetPolylinesPolygon(acTrans);
                    foreach (PolylinesPolygon poly in polygons)
                    {
                        // Each polygon from GetPolylinesPolygon becomes one entry of clip paths,
                        // so two separate polygons give Count 2 and a multi-part working area.
                        m_Topologies.WorkingArea_ClippPath.Add(poly.ToClippPaths(acTrans));
                    }
                    break;
                }
                if (m_Topologies.WorkingArea_ClippPath.Count > 1) //jei WorkingArea_ClippPath turi daugiau nei 1 poligoną
                {
                    m_Topologies.WorkingAreaIsMultiPart = true;
                }
                else
                {
                    m_Topologies.WorkingAreaIsMultiPart = false;
                }
                //surenkame topologijos klaidas
                foreach (Topology t in m_Topologies.topologies)
                {
                    foreach (Rule r in t.rules)
                    {
                        // Only indexes 0 and 1 are read: the first name binds the managed group
                        // and the second the governing one. A name matching no group leaves that
                        // side's ids and type as they were. Example: layers ["A","B"] gives
                        // Description "„A“ ir „B“ → ", to which CheckRule appends the rule name
                        // and count.
                        for (int i = 0, j = r.layers.Length; i < j; i++)
                        {
                            if (i == 0)
                            {
                                r.Description = "„" + r.layers[i] + "“";
                                for (int k = 0, l = m_Topologies.layers.Length - 1; k <= l; k++)
                                {
                                    if (m_Topologies.layers[k].name == r.layers[i])
                                    {
                                        // The rule shares the group's collection, not a copy, so
                                        // the ids gathered above are what the check sees.
                                        r.ManagedOG_IDs = m_Topologies.layers[k].entitiesIDs;
                                        r.ManagedOG_type = m_Topologies.layers[k].type;
                                        break;
                                    }
                                }
                            }
                            else if (i == 1)
                            {
                                r.Description += " ir „" + r.layers[i] + "“";
                                for (int k = 0, l = m_Topologies.layers.Length - 1; k <= l; k++)
                                {
                                    if (m_Topologies.layers[k].name == r.layers[i])
                                    {
                                        r.GoverningOG_IDs = m_Topologies.layers[k].entitiesIDs;
                                        r.GoverningOG_type = m_Topologies.layers[k].type;
                                        break;
                                    }
                                }
                            }
                        }
                        // When the rule has at least one layer name, rebuilding Description here,
                        // before CheckTopologies, keeps CheckRule's appended name and count from
                        // stacking up across runs.
                        r.Description += " → ";
                    }
                }

                m_Topologies.CheckTopologies(acTrans, acBlkTblRec);

                if (m_Topologies.ErrorCount > 0)
                {
                    Header = "Topologijų klaidos (" + m_Topologies.ErrorCount + ")";
                }
                else
                {
                    Header = "Topologijų klaidų nėra";
                }
                // Committing keeps any changes the checks made in acTrans; disposing an
                // uncommitted transaction would abort them.
                acTrans.Commit();
            }
        }
    }

}
