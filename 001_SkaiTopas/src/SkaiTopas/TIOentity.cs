/*
 * Wraps one drawing entity that belongs to a registry row and keeps its attribute values, their
 * visibility and its linked ID point block references in step with that row. The constructor opens
 * the entity and finds its row. It then merges values from block attributes, 2020 XData, 2014
 * XData and 2014 texts into XDATAValueCollection and AttributesVisibilityCollection, adjusting
 * units and materials when 2014 data is used. UpdateCreateObjectData and Renew write those two
 * dictionaries back as linetype, color, elevation, XData and attributes, either on the entity
 * itself or on its ID points, and handle the well cover and card layout of card entities.
 * ReplacePointObject, ChangeLineAreaObject, CopyLineObjectIdPoint2020 and DivideLinearObject swap,
 * copy or split the entity and its ID points. Every method works through the transaction given to
 * the constructor, so that transaction must outlive the object, and new ID points are registered
 * in the shared IdPointsAnnotations instance.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;

namespace SkaiTopas
{
    /// <summary>
    /// One instance per entity and transaction; most state is filled only when a registry row is
    /// found, and the public methods then read and change that state.
    /// </summary>
    public class TIOentity
    {
        private Database m_acCurDb;
        private Transaction m_acTrans;
        /// <summary>
        /// ObjectId of the wrapped entity; its DXF class name picks the block, text and polyline
        /// branches here and in the methods below.
        /// </summary>
        private ObjectId m_EntId;

        /// <summary>
        /// Opened for read in the constructor; every method that changes it calls UpgradeOpen
        /// first.
        /// </summary>
        private Entity m_Ent;
        /// <summary>
        /// Registry row, either passed in or looked up from the entity; when it is null, every
        /// collection below stays unset.
        /// </summary>
        private SkaiTopasDataSet.TIO_Row m_TIOrow;

        /// <summary>
        /// Copy of the row's Kodas, used as the block name, the linetype name and the key for ID
        /// points in the shared index.
        /// </summary>
        private string m_Code;

        /// <summary>
        /// GUID that ties the entity to its ID point blocks and its card well cover; it is empty
        /// until read from the entity or created by InitializeLinkGUID, and DivideLinearObject
        /// reassigns it for each piece.
        /// </summary>
        private string m_LinkGUID;

        /// <summary>
        /// Set once in the constructor from the DXF class name and the row; Renew picks its branch
        /// from these flags.
        /// </summary>
        private readonly bool m_EntIsBlockRef;
        /// <summary>
        /// True for card rows; it turns on the numbered material and diameter moves, direction
        /// point sync, well cover lookup and layout handling.
        /// </summary>
        private readonly bool m_IsKortele;

        private readonly bool m_isText;
        private readonly bool m_isPolyline;

        /// <summary>
        /// Shared index of ID points and annotations for the drawing, passed by ref so that ID
        /// points added here, or by nested TIOentity instances, are seen by the caller.
        /// </summary>
        private IdPointsAnnotations m_DwgIdPointsAnnotations;

        /// <summary>
        /// ID point blocks found for a non-block entity; this stays null for block references, so
        /// readers test m_EntIsBlockRef or null first.
        /// </summary>
        private List<IdPointsAnnotations.IdPoint2020> m_IdPoints2020;
        /// <summary>
        /// 2014 texts linked to a non-block entity, null for block references;
        /// UpdateCreateObjectData and Renew erase them at the end.
        /// </summary>
        private List<IdPointsAnnotations.Annotation2014> m_Texts2014;

        /// <summary>
        /// Position, rotation and scale taken from 2014 texts of four styles; used to place new ID
        /// points when the entity has none.
        /// </summary>
        private List<IdBlockRefGeometry> m_IdBlockRefsGeometryList;

        // reikalingas żemutinių kolektorių titulinių indeksų bylai sąrašas
        public Dictionary<string, bool> AttributesVisibilityCollection { get; set; }

        // svarbus atributų sąrašas
        public Dictionary<string, string> XDATAValueCollection { get; set; }

        /// <summary>
        /// Kodas and Pavadinimas joined by a dot, e.g. Kodas '2121' gives a title starting '2121.';
        /// null when no row is found.
        /// </summary>
        public string Title { get; }

        // šie skirti kortelių popieriaus resursų įrašams
        public ObjectId KorteleLayoutId { get; set; }

        public string KorteleLayoutName { get; set; }

        /// <summary>
        /// Attribute text read from a block, keyed by every name in SavybiuSarasas; null means no
        /// such attribute was found, which lets the constructor fall back to XData.
        /// </summary>
        private Dictionary<string, string> m_InitialAttribRefValues2020;

        /// <summary>
        /// Same keys as the map above, but filled from attributes tagged with a 2014 name or from a
        /// 2014 card list; used only after both XData sources come back empty.
        /// </summary>
        private Dictionary<string, string> m_InitialAttribRefValues2020by2014;

        public string Code
        {
            get
            {
                return m_Code;
            }
        }

        public SkaiTopasDataSet.TIO_Row TIOrow
        {
            get
            {
                return m_TIOrow;
            }
        }

        /// <summary>
        /// Direction points of a card entity; entries may be null and are skipped when syncing.
        /// </summary>
        public IdPointsAnnotations.DirPoint2020[] KorteleDirPoints { get; set; }

        // kiekvienas vamzdis gali turėti kolodės dangtį. Pastarasis taip pat turėdamas gali turėti kortelę 
        public ObjectId WellCoverObjectId { get; set; }

        public bool HasWellCover { get; set; }

        public string LinkGUID
        {
            get
            {
                return m_LinkGUID;
            }
        }

        /// <summary>
        /// Returns the live list, so callers see the clearing done by UpdateCreateObjectData.
        /// </summary>
        public List<IdPointsAnnotations.IdPoint2020> IdPoints2020
        {
            get
            {
                return m_IdPoints2020;
            }
        }

        /// <summary>
        /// Precondition: acTrans is open and entId refers to an Entity. Without a row, only the
        /// flags, the entity and the layout defaults are set. With a row, the steps run in this
        /// order: default visibility, reading attributes or ID points, 2014 texts, merging values
        /// per property, 2014 material moves, then the card extras. RemoveIdPointsFromDictionary is
        /// passed unchanged to GetIdPoints2020.
        /// </summary>
        public TIOentity(ObjectId entId, Transaction acTrans, ref IdPointsAnnotations DwgIdPointsAnnotations, SkaiTopasDataSet.TIO_Row TIOrow = null, bool RemoveIdPointsFromDictionary = true)
        {
            // Starts empty so that LinkGUID and InitializeLinkGUID work even when no row is found.
            m_LinkGUID = "";

            m_acTrans = acTrans;
            m_EntId = entId;
            // INSERT is a block reference, TEXT is single-line text and LWPOLYLINE is a
            // lightweight polyline; any other class, such as MLINE, sets none of the three flags.
            m_EntIsBlockRef = m_EntId.ObjectClass.DxfName == "INSERT";
            m_isText = (m_EntId.ObjectClass.DxfName == "TEXT");
            m_isPolyline = (m_EntId.ObjectClass.DxfName == "LWPOLYLINE");

            m_Ent = (Entity)m_acTrans.GetObject(m_EntId, OpenMode.ForRead);

            KorteleLayoutId = ObjectId.Null;
            KorteleLayoutName = "";
            HasWellCover = false;

            // A caller that already knows the row skips the lookup from the entity.
            if (TIOrow != null)
            {
                m_TIOrow = TIOrow;
            }
            else
            {
                // A null result skips everything inside the row check below.
                m_TIOrow = m_Ent.GetTIOrow(m_acTrans);
            }

            m_acCurDb = m_Ent.Database;

            if (m_TIOrow != null)
            {
                m_Code = m_TIOrow.Kodas;
                Title = m_Code + "." + m_TIOrow.Pavadinimas;
                m_DwgIdPointsAnnotations = DwgIdPointsAnnotations;
                AttributesVisibilityCollection = new Dictionary<string, bool>();
                XDATAValueCollection = new Dictionary<string, string>();
                m_IdBlockRefsGeometryList = new List<IdBlockRefGeometry>();

                m_InitialAttribRefValues2020 = new Dictionary<string, string>();
                m_InitialAttribRefValues2020by2014 = new Dictionary<string, string>();

                m_LinkGUID = m_Ent.GetLinkGuidGKTR2020(m_acTrans);

                m_IsKortele = m_TIOrow.IsKortele;

                // pradžioje savybiu matomybės prilyginamos pagal skaitymo DWG duomenų bazę matomybės
                foreach (string Sav in m_TIOrow.SavybiuSarasas)
                {
                    // KODAS starts hidden and every other property visible; later steps overwrite
                    // these defaults with what the drawing holds.
                    if (Sav == "KODAS")
                    {
                        AttributesVisibilityCollection.Add(Sav, false);
                    }
                    else
                    {
                        AttributesVisibilityCollection.Add(Sav, true);
                    }

                    // Both maps get a null slot for every listed name, so later indexer reads
                    // never lack a key; null marks a value not yet found.
                    m_InitialAttribRefValues2020.Add(Sav, null);
                    m_InitialAttribRefValues2020by2014.Add(Sav, null);
                }


                // A block reference carries its own attributes; other entities take them from
                // their first linked ID point block.
                if (m_EntIsBlockRef)
                {
                    FillAttributesCollections((BlockReference)m_Ent);
                }
                else
                {
                    m_IdPoints2020 = m_DwgIdPointsAnnotations.GetIdPoints2020(m_Code, m_Ent, m_acTrans, RemoveIdPointsFromDictionary);

                    if (m_IdPoints2020.Count > 0)
                    {
                        // Only the first ID point seeds the initial values and visibility; further
                        // ID points are not read here.
                        var BlockRef = (BlockReference)acTrans.GetObject(m_IdPoints2020[0].ObjectId, OpenMode.ForRead);

                        FillAttributesCollections(BlockRef);
                    }

                    m_Texts2014 = m_DwgIdPointsAnnotations.GetAnnotations2014(m_Code, m_Ent, m_acTrans);

                    // Any linked 2014 text first hides every property, so only properties backed
                    // by a mapped 2014 text style are shown again below.
                    if (m_Texts2014.Count > 0)
                    {
                        foreach (string Sav in m_TIOrow.SavybiuSarasas)
                        {
                            AttributesVisibilityCollection[Sav] = false;
                        }
                    }

                    foreach (var text in m_Texts2014)
                    {
                        // Texts in these four styles only supply placement geometry for future ID
                        // points; a text can also match the style mapping below.
                        if (text.TextStyleName == "MEDZIAGA" || text.TextStyleName == "ITAMPA" || text.TextStyleName == "PAVADINIMAS" || text.TextStyleName == "AUKSTIS")
                        {
                            // nebepritaikysime DWG objektų jau analitinėje kodu aprašytoje daugelio tekstų programoje
                            // vietoje to pasinaudosime suformuota klase IdBlockRefGeometry

                            DBText tx = (DBText)m_acTrans.GetObject(text.ObjectId, OpenMode.ForRead);

                            var GeomIdPoint = new IdBlockRefGeometry(tx);

                            // pasitikriname parametrus pagal bendro registravimo pradinio objektą
                            var APointNew = m_Ent.GetIdBlockRefPosition(GeomIdPoint.Position);

                            // The text's own position is replaced by the position that the
                            // entity's GetIdBlockRefPosition derives from it.
                            GeomIdPoint.Position = APointNew;

                            m_IdBlockRefsGeometryList.Add(GeomIdPoint);
                        }

                        // antrasis atvejis kuriam žiūrima 2014 bendro registravimo tekstai, kurie reikalingi atributų komplektavimui 2020 duomenų aprašyme
                        if (m_TIOrow.Savybes2014_2020.ContainsKey(text.TextStyleName))
                        {
                            // A style name that is a 2014 property name shows the mapped 2020
                            // property.
                            AttributesVisibilityCollection[m_TIOrow.Savybes2014_2020[text.TextStyleName]] = true;
                        }
                    }
                }

                // antrajame kūrimo taške užpildomi atributu/savybių pavadinimai kūrimui, jeigu objektas turi savybes/atributus 
                if (m_TIOrow.Savybes != null)
                {
                    // Set to true by the first property that falls back to 2014 data and never
                    // reset inside the loop. It therefore affects every later property too: the ID
                    // 314 branch, the value adjustment when adding, and the material moves after
                    // the loop.
                    bool SetAttribInvisible = false;

                    foreach (var savyb in m_TIOrow.Savybes)
                    {
                        string Pavadinimas = savyb.Pavadinimas;
                        string Value = "";

                        // Values are tried in this order: attribute text from the block, then 2020
                        // XData, then 2014 XData for mapped names, then the text of an attribute
                        // with a 2014 tag. The indexer needs every Savybes name to also be in
                        // SavybiuSarasas.
                        if (m_InitialAttribRefValues2020[Pavadinimas] != null)
                        {
                            Value = m_InitialAttribRefValues2020[Pavadinimas];
                        }
                        else
                        {
                            Value = m_Ent.GetXDataValueGKTR2020(Pavadinimas);

                            // Only the 2014 path sets the flag; an empty 2020 value for an
                            // unmapped name stays empty.
                            if (Value.Length == 0 && m_TIOrow.Savybes2020_2014.ContainsKey(Pavadinimas))
                            {
                                SetAttribInvisible = true;

                                string Pavadinimas2014 = m_TIOrow.Savybes2020_2014[Pavadinimas];

                                Value = m_Ent.GetXDataValueGKTR2014(Pavadinimas2014);

                                if (Value.Length == 0 && m_InitialAttribRefValues2020by2014[Pavadinimas] != null)
                                {
                                    Value = m_InitialAttribRefValues2020by2014[Pavadinimas];
                                }

                                if (Value.Length > 0)
                                {
                                    double Diam;

                                    // aptinkant skersmenų matmenyje, kuris 2014 skaitomas mm, o 2020 metais - m, atstatoma į 2 skaitmenis po kablelio
                                    if (savyb.ID == 227)
                                    {
                                        // Example: a 2014 value '250' parses to 250, becomes 0.25
                                        // and is written as text with two decimals. Parsing uses
                                        // the invariant culture with only a sign and a dot
                                        // allowed, so '1,5' fails and the text is kept as it is.
                                        if (Double.TryParse(Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out Diam))
                                        {
                                            Diam /= 1000;
                                            Value = Diam.AsString(2);
                                        }
                                    }

                                    double Length;

                                    if (savyb.ID == 308)
                                    {
                                        if (Double.TryParse(Value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out Length))
                                        {
                                            // Example: '0.35' becomes 350 and is written as text
                                            // with no decimals; text that does not parse is kept
                                            // unchanged.
                                            Length *= 1000;
                                            Value = Length.AsString(0);
                                        }
                                    }
                                }
                            }
                        }

                        // For ID 314 after any 2014 fallback, the 2014 SUV_ZIM value is added: an
                        // empty Value takes it, otherwise 'A' and 'B' become 'A; B'. A non-empty
                        // SUV_ZIM also shows Kita_info. For ID 314 this branch replaces the
                        // code-specific rules below.
                        if(SetAttribInvisible && savyb.ID == 314)
                        {
                            bool CableInfo = false;

                            string CableValue = m_Ent.GetXDataValueGKTR2014("SUV_ZIM");

                            if(CableValue.Length > 0)
                            {
                                CableInfo = true;

                                if (Value.Length == 0)
                                {
                                    Value = CableValue;
                                }
                                else
                                {
                                    Value += "; " + CableValue;
                                }
                            }

                            if (CableInfo)
                            {
                                AttributesVisibilityCollection["Kita_info"] = true;
                            }
                        }
                        else
                        {

                        // specifiniai dalykaiKoordinatė z reikalingą į tarpinį apsivalymo polietilero sujungime taškai

                            if(m_Code == "2121" || m_Code == "2122")
                            {
                                if (Value.Length == 0 && savyb.ID == 201)
                                {
                                    // Fills an empty ID 201 value from the polyline elevation with
                                    // two decimals; the cast requires entities with these two
                                    // codes to be polylines.
                                    Value = ((Polyline)m_Ent).Elevation.AsString(2);
                                }
                            }

                            // specifiniai dalykai pagal numatytas taisykles
                            if (savyb.ID == 402)
                            {
                                // ID 402 is always recomputed from the block position, overwriting
                                // whatever was read; the cast requires a block reference.
                                Value = MyExtensions.Nomenklatura(((BlockReference)m_Ent).Position, 0.5, true);
                            }
                            else if (savyb.ID == 403 && Value.Length == 0)
                            {
                                // An empty ID 403 takes the Pavadinimas of the KTInklai row found
                                // by the same code, so such a row must exist.
                                SkaiTopasDataSet.KTinklai_Row KorTinklas_row = MyCommands.DataSet.KTInklai.FindByKodas(this.m_Code);
                                Value = KorTinklas_row.Pavadinimas;
                            }
                            else if ((savyb.ID == 437 || savyb.ID == 438 || savyb.ID == 439))
                            {
                                DateTime date;
                                // Dates for IDs 437 to 439 are rewritten as year-month-day, with
                                // month and day padded to two digits (month 3 becomes '03');
                                // TryParse uses the current culture, and text that does not parse
                                // is kept.
                                if (Value.Length > 0 && DateTime.TryParse(Value, out date))
                                {
                                    Value = date.Year.ToString() + "-" + date.Month.ToString("D2") + "-" + date.Day.ToString("D2");
                                }
                            }
                        }

                        if(SetAttribInvisible)
                        {
                            // After any 2014 fallback, the value passes through the property's own
                            // adjustment before it is stored; Add throws if Savybes repeats a
                            // name.
                            XDATAValueCollection.Add(Pavadinimas, savyb.PatikslintaReiksmeJeiGKTR2014(Value));
                        }
                        else
                        {
                            XDATAValueCollection.Add(Pavadinimas, Value);
                        }

                        // Read-only properties that are still empty take the row's fixed value.
                        if(savyb.TikSkaitymui && Value.Length == 0)
                        {
                            XDATAValueCollection[Pavadinimas] = savyb.FiksuotaReiksme;
                        }
                    }

                    // tada atstatoma tikrosios matomybės reikšmės
                    if(SetAttribInvisible)
                    {
                        // reikia specifinio gydymo turintieji klojimo arba šulinio objektai 
                        if(this.m_IsKortele)
                        {
                            // Card rows hold twelve numbered sets. In each set with a non-empty
                            // outer diameter and one of the five listed materials, the value moves
                            // to the inner diameter key. Example: Medz3 'bet' and Diam_i3 '0.40'
                            // end as Diam_i3 '' and Diam_v3 '0.40'. Every MedzN and Diam_iN key
                            // must exist.
                            for (int No = 1; No <= 12; No++)
                            {
                                string Medz = "Medz" + No.ToString();
                                string DiamIsor = "Diam_i" + No.ToString();
                                string DiamV = "Diam_v" + No.ToString();

                                string ValMedz = XDATAValueCollection[Medz];

                                string ValDiamIsor = XDATAValueCollection[DiamIsor];

                                if (ValDiamIsor.Length > 0)
                                {
                                    if (ValMedz == "ker" || ValMedz == "ket" || ValMedz == "bet" || ValMedz == "glžb" || ValMedz == "pln")
                                    {
                                        XDATAValueCollection[DiamIsor] = "";
                                        XDATAValueCollection[DiamV] = ValDiamIsor;
                                    }
                                }
                            }
                        }
                        else if(XDATAValueCollection.ContainsKey("Medziaga") && XDATAValueCollection.ContainsKey("Diam_isor") && XDATAValueCollection.ContainsKey("Diam_vid"))
                        {
                            // Non-card rows that have all three keys get the same move; visibility
                            // moves only when the outer diameter was shown, so a hidden value
                            // stays hidden.
                            string ValMedziaga = XDATAValueCollection["Medziaga"];
                            string ValDiamIsor = XDATAValueCollection["Diam_isor"];

                            if (ValDiamIsor.Length > 0)
                            {
                                if (ValMedziaga == "ker" || ValMedziaga == "ket" || ValMedziaga == "bet" || ValMedziaga == "glžb" || ValMedziaga == "pln")
                                {
                                    XDATAValueCollection["Diam_isor"] = "";
                                    XDATAValueCollection["Diam_vid"] = ValDiamIsor;

                                    if(AttributesVisibilityCollection["Diam_isor"])
                                    {
                                        AttributesVisibilityCollection["Diam_isor"] = false;
                                        AttributesVisibilityCollection["Diam_vid"] = true;
                                    }
                                }
                            }
                        }

                        // With no 2014 texts, every property is hidden; for block references
                        // m_Texts2014 is null, so this step is skipped.
                        if (m_Texts2014 != null && m_Texts2014.Count == 0)
                        {
                            foreach (string AttribName in m_TIOrow.SavybiuSarasas)
                            {
                                AttributesVisibilityCollection[AttribName] = false;
                            }
                        }
                    }
                }

                // reikia specifinio gydymo turintieji klojimo arba šulinio objektai 
                if (m_IsKortele)
                {
                    // The card steps run after XDATAValueCollection is complete, because SyncCard,
                    // the well cover and the layout name all read it.
                    KorteleDirPoints = m_DwgIdPointsAnnotations.GetDirPoints2020(m_Ent, m_acTrans);

                    foreach (var DirPoint in KorteleDirPoints)
                    {
                        if (DirPoint != null)
                        {
                            DirPoint.SyncCard(XDATAValueCollection, m_acTrans, ref m_DwgIdPointsAnnotations, true);
                        }
                    }

                    // The result is compared with ObjectId.Null to tell whether a cover is linked
                    // through m_LinkGUID.
                    WellCoverObjectId = m_DwgIdPointsAnnotations.GetCardWellCover(m_LinkGUID);

                    if (WellCoverObjectId != ObjectId.Null)
                    {
                        // imituojamas šulinio dangčio objektas
                        TIOentity TIOWellCover = new TIOentity(WellCoverObjectId, m_acTrans, ref m_DwgIdPointsAnnotations);

                        // A nested TIOentity reads the cover with the same transaction and shared
                        // index; only its Altitude is copied, replacing this entity's value, so
                        // the cover must have an Altitude key.
                        XDATAValueCollection["Altitude"] = TIOWellCover.XDATAValueCollection["Altitude"];

                        HasWellCover = true;
                    }

                    // The layout name is Nom_nr and Kort_nr joined by an underscore; a layout is
                    // recorded only when one with that name exists.
                    string KLName = KortelesNr();

                    var layoutMngr = LayoutManager.Current;

                    ObjectId oLayout = layoutMngr.GetLayoutId(KLName);

                    if (oLayout.IsValid)
                    {
                        KorteleLayoutId = oLayout;
                        KorteleLayoutName = KLName;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a block reference's attributes into the visibility map and the two initial value
        /// maps. Tags in SavybiuSarasas are stored under their own name; tags that are 2014 names
        /// are stored under the mapped 2020 name. Visibility is the attribute's Invisible flag
        /// negated.
        /// </summary>
        private void FillAttributesCollections(BlockReference BlockRef)
        {
            // pradžioje sukuriami atributai, kurie įgalina naujus kūrimo atributus
            List<string> FoundInDwgEssentialAttributesList = new List<string>();

            foreach (ObjectId AttrId in BlockRef.AttributeCollection)
            {
                var attr = (AttributeReference)m_acTrans.GetObject(AttrId, OpenMode.ForRead);

                string tag = attr.Tag;

                // visų pirma pagal nutylėjimą perduodami atributai, kurie yra numatyti pagal registro pagrindinės lentelės eilutę
                if (m_TIOrow.SavybiuSarasas.Contains(tag))
                {
                    FoundInDwgEssentialAttributesList.Add(tag);
                    AttributesVisibilityCollection[tag] = !attr.Invisible;

                    m_InitialAttribRefValues2020[tag] = attr.TextString;
                }
                else if (m_TIOrow.Savybes2014_2020.Keys.Contains(tag))
                {
                    string shit = m_TIOrow.Savybes2014_2020[tag];

                    AttributesVisibilityCollection[shit] = !attr.Invisible;

                    m_InitialAttribRefValues2020by2014[shit] = attr.TextString;

                    FoundInDwgEssentialAttributesList.Add(shit);
                }
            }

            // When some but not all listed properties were found, the others take the row's
            // default Matoma. When none were found, the constructor defaults stay. Example: 10
            // listed and 7 found means the other 3 use Matoma.
            if (FoundInDwgEssentialAttributesList.Count > 0 && FoundInDwgEssentialAttributesList.Count != m_TIOrow.SavybiuSarasas.Count)
            {
                foreach (string item in m_TIOrow.SavybiuSarasas)
                {
                    if (!FoundInDwgEssentialAttributesList.Contains(item))
                    {
                        AttributesVisibilityCollection[item] = m_TIOrow.FindTIOSrowByPavadinimas(item).Matoma;
                    }
                }
            }

            // paskutiniu atveju tikrinami tie atributai, kurie 2014 metais iš viso nebuvo numatyti
            if (m_IsKortele)
            {
                // A card block with no Kort_nr attribute value is read as a 2014 card list. In
                // this branch the values of the 2020-to-2014 map are list indexes rather than
                // names.
                if (m_InitialAttribRefValues2020["Kort_nr"] == null)
                {
                    var ListasString = BlockRef.ReadKortele2014(m_acTrans);

                    // Only a list of exactly 119 entries is used; Int32.Parse throws if a mapped
                    // index is not a number.
                    if (ListasString != null && ListasString.Count == 119)
                    {
                        foreach (string shit in m_TIOrow.Savybes2020_2014.Keys)
                        {
                            int Index = Int32.Parse(m_TIOrow.Savybes2020_2014[shit]);

                            m_InitialAttribRefValues2020by2014[shit] = ListasString[Index];
                        }
                    }

                    // Whether or not the list was read, every property is hidden and only Kort_nr
                    // is shown.
                    foreach (string item in m_TIOrow.SavybiuSarasas)
                    {
                        AttributesVisibilityCollection[item] = false;

                    }

                    AttributesVisibilityCollection["Kort_nr"] = true;
                }
            }
        }

        // šią blokų įkišimo programą dar sunaudosime po Renew su nedideliais pakeitimais kortelės pagal blokus kūrimo programoje
        private void InsertIdBlockRef(BlockTable BT, BlockTableRecord CurSpace, IdBlockRefGeometry geom)
        {
            // Creates one ID point block reference for this entity's code at geom and links it.
            // The block definition is copied from the template when the drawing lacks it, and it
            // is renewed by the row. The reference takes layer, color and lineweight from the
            // entity, is appended to CurSpace, gets the link GUID, is registered in the shared
            // index, and gets attributes filled from both dictionaries. It is not added to
            // m_IdPoints2020.
            if (!BT.Has(m_Code))
            {
                m_acCurDb.CopyReplaceBlockFromTemplateDatabase(m_acTrans, m_Code);
            }

            ObjectId btrId = BT[m_Code];

            BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(btrId, OpenMode.ForRead);

            // btr is reassigned from RenewByTemplate, and its ObjectId, not btrId, is used for the
            // new reference.
            btr = btr.RenewByTemplate(m_TIOrow, m_acTrans, BT);

            var newPointFlds = new BlockReference(geom.Position, btr.ObjectId);

            newPointFlds.ScaleFactors = new Scale3d(geom.ScaleFactor);

            newPointFlds.Layer = m_Ent.Layer;

            // An entity with color index 255 gives index 7 to the ID point; any other color is
            // copied.
            if (m_Ent.ColorIndex == 255)
            {
                newPointFlds.ColorIndex = 7;
            }
            else
            {
                newPointFlds.Color = m_Ent.Color;
            }

            newPointFlds.LineWeight = m_Ent.LineWeight;

            newPointFlds.Rotation = geom.Rotation;

            // The reference is added to the space and to the transaction before its linetype, link
            // GUID and attributes are set.
            ObjectId id = CurSpace.AppendEntity(newPointFlds);
            m_acTrans.AddNewlyCreatedDBObject(newPointFlds, true);

            newPointFlds.Linetype = m_Code;

            // 2020-01-20
            // dar prie pakeitimų id taškas bus kuriamas pagal naują standartą su blokų atitikmenimis

            newPointFlds.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
            // Registered in the shared index under m_Code with the current m_LinkGUID.
            m_DwgIdPointsAnnotations.AddIdPoint2020(m_Code, id, m_LinkGUID);

            newPointFlds.NewBlockRefAppendAttribFromBlockDef(m_acTrans, btr);

            // Values and visibility are written only after the attributes have been appended from
            // the definition.
            newPointFlds.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
        }

        private string KortelesNr()
        {
            // Requires both the Nom_nr and Kort_nr keys; e.g. 'A12' and '5' give 'A12_5'.
            return XDATAValueCollection["Nom_nr"] + "_" + XDATAValueCollection["Kort_nr"];
        }

        // sprendimas inicializuoti LinkGUID. Tai atliekama inicializuojant TIO entitetą iš linijinio entiteto, kurį perkuriant iškviečiama "UpdateCreateObjecData" 
        public void InitializeLinkGUID(bool KeepExisting = true)
        {
            // With KeepExisting true an existing GUID is kept; false always replaces it. The 'N'
            // format gives 32 hex digits without hyphens, and the GUID is saved on the entity at
            // once.
            if (m_LinkGUID.Length == 0 || !KeepExisting)
            {
                m_LinkGUID = System.Guid.NewGuid().ToString("N");
                m_Ent.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
            }
        }

        /// <summary>
        /// Iš linijinio objekto kuria visą objektą pagal duomenis, naudojamas dažniausiai iš dialogo, kur naudotojas gali pakeisti linijinio objekto savybes
        /// Visas programos logikos lankstumas surišamas su duomenimis apie objektą, ir pada sugeneruoti modelyje objektą iš turimų duomenų.
        /// Pastarieji turėtų atitikti kūrimo reikalavimus.
        /// </summary>
        /// <param name="entPickPoint"></param>
        /// <param name="blockRefScalePercent"></param>
        /// <param name="ReCreateIdBlockRefs"></param>
        public void UpdateCreateObjectData(Point3d entPickPoint, int blockRefScalePercent, bool ReCreateIdBlockRefs)
        {
            // Writes the dictionaries back after the caller has edited them. The order is:
            // linetype, color, elevation for six codes, XData, optional removal of ID points, then
            // the block reference itself or its ID points, and finally erasing the 2014 texts.
            // entPickPoint and blockRefScalePercent are used only when a new ID point is placed
            // without 2014 geometry.
            BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);

            BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);

            m_Ent.UpgradeOpen();

            // When the drawing has no linetype named after the code, it is copied from the
            // template.
            if (m_Ent.Linetype != m_Code)
            {
                LinetypeTable acLineTypeTbl = (LinetypeTable)m_acTrans.GetObject(m_acCurDb.LinetypeTableId, OpenMode.ForRead);

                if (!acLineTypeTbl.Has(m_Code))
                {
                    m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, m_Code);
                }

                m_Ent.Linetype = m_Code;
            }

            // Indexes 256 and 0 are ByLayer and ByBlock; both are replaced by the row's color,
            // while an explicit color is kept.
            if (m_Ent.ColorIndex == 256 || m_Ent.ColorIndex == 0)
            {
                m_Ent.ColorIndex = (int)m_TIOrow.Spalva;
            }

            double Z = 0;
            bool ElevationOK = false;

            // Only these six codes follow Altitude; for any other code ElevationOK stays false,
            // and Z is left alone both here and on the ID points.
            if (m_Code == "2121" || m_Code == "2122" || m_Code == "2131" || m_Code == "2132" || m_Code == "2133" || m_Code == "2134")
            {
                if (XDATAValueCollection.ContainsKey("Altitude"))
                {
                    // ToMyDouble reports through ElevationOK whether the text was a number; if it
                    // was not, Z is not applied.
                    Z = XDATAValueCollection["Altitude"].ToMyDouble(out ElevationOK);
                }

                // jeigu vamzdžiai ir visa kita nuleidžiama iki žemės paviršiaus 
                if (ElevationOK)
                {
                    if (m_EntId.ObjectClass.DxfName == "INSERT")
                    {
                        var bkr = (BlockReference)m_Ent;

                        if (bkr.Position.Z != Z) // MeanElevation - tai yra visumoje polilinijos elevation 
                        {
                            bkr.Position = new Point3d(bkr.Position.X, bkr.Position.Y, Z);
                        }
                    }
                    else
                    {
                        // Non-INSERT entities with these codes are cast to Polyline.
                        var pln = (Polyline)m_Ent;

                        if (pln.Elevation != Z) // MeanElevation - tai yra visumoje polilinijos elevation 
                        {
                            pln.Elevation = Z;
                        }
                    }

                }
            }

            m_Ent.AttachXDataGKTR2020(m_acTrans, XDATAValueCollection, false);

            // Recreating erases every current ID point and empties the list, which sends the code
            // below into the branch that builds new ones.
            if (!m_EntIsBlockRef & ReCreateIdBlockRefs)
            {
                // pašaliname visus dabartinius bendro registravimo taškus
                foreach (var IDpoint in m_IdPoints2020)
                {
                    DBObject dbObj = (DBObject)m_acTrans.GetObject(IDpoint.ObjectId, OpenMode.ForWrite);
                    dbObj.Erase();
                }

                m_IdPoints2020.Clear();
            }

            if (m_EntIsBlockRef)
            {
                BlockReference BlckRfOld = (BlockReference)m_Ent;

                // The reference returned by RenewByTemplate, not BlckRfOld, receives the attribute
                // values.
                BlockReference BlckRf = BlckRfOld.RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);

                BlckRf.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
            }
            else
            {
                if (m_IdPoints2020.Count > 0)
                {
                    foreach (var IDpoint in m_IdPoints2020)
                    {
                        var IdPointBlkRf = (BlockReference)m_acTrans.GetObject(IDpoint.ObjectId, OpenMode.ForRead);

                        // Each ID point is renewed by the row and refilled. Its layer, linetype,
                        // color, lineweight and Z are then matched to the entity, and each
                        // property is written only when it differs.
                        BlockReference BlckRfOld = IdPointBlkRf.RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);

                        BlckRfOld.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);

                        // The property changes below need write access, and the renewed reference
                        // may still be open for read.
                        if (!BlckRfOld.IsWriteEnabled)
                        {
                            BlckRfOld.UpgradeOpen();
                        }

                        if (BlckRfOld.Layer != m_Ent.Layer)
                        {
                            BlckRfOld.Layer = m_Ent.Layer;
                        }

                        if (BlckRfOld.Linetype != m_Ent.Linetype)
                        {
                            BlckRfOld.Linetype = m_Ent.Linetype;
                        }

                        // Same color rule as in InsertIdBlockRef: index 255 on the entity means
                        // index 7 on the ID point.
                        if (m_Ent.ColorIndex != 255)
                        {
                            if (BlckRfOld.Color != m_Ent.Color)
                            {
                                BlckRfOld.Color = m_Ent.Color;
                            }
                        }
                        else
                        {
                            if (BlckRfOld.ColorIndex != 7)
                            {
                                // 2019-05-28
                                // nepavyko pakeisti BlockRef nuspalvos. Kita tema yra - pats primityvas su spalva tam tikrais atvejais paliekamas fiksuotas pagal pagrindinį
                                BlckRfOld.ColorIndex = 7;
                            }
                        }

                        if (BlckRfOld.LineWeight != m_Ent.LineWeight)
                        {
                            BlckRfOld.LineWeight = m_Ent.LineWeight;
                        }

                        // 2020.01.21 sprendimas dėl vertikalaus pozicionavimo
                        if (ElevationOK)
                        {
                            // Z follows Altitude only when it parsed and the code is one of the
                            // six above.
                            if (BlckRfOld.Position.Z != Z)
                            {
                                BlckRfOld.Position = new Point3d(BlckRfOld.Position.X, BlckRfOld.Position.Y, Z);
                            }
                        }
                    }
                }
                else
                {
                    // With no ID points, a link GUID is created first if there is none, so new ID
                    // points can be linked.
                    InitializeLinkGUID();

                    // naudojamasi iš Næ2014 bare_skaitymo.lsp sukurto atributo kiekis

                    if (m_IdBlockRefsGeometryList.Count > 0)
                    {
                        foreach (var geom in m_IdBlockRefsGeometryList)
                        {
                            // ne visa poliliniją bandykime nuleisti nes forma kita, bet id taškai atskirai aukščiu gražiai stovi

                            if (ElevationOK)
                            {
                                // IdBlockRefGeometry is created with default(...) and filled field
                                // by field, so it is a value type. The foreach variable cannot be
                                // changed, so a copy carries the new Z.
                                var geomElevated = geom;

                                geomElevated.Position = new Point3d(geom.Position.X, geom.Position.Y, Z);

                                InsertIdBlockRef(BT, CurSpace, geomElevated);
                            }
                            else
                            {
                                InsertIdBlockRef(BT, CurSpace, geom);
                            }
                        }
                    }
                    else
                    {
                        // Without 2014 geometry, one ID point goes at the point and rotation that
                        // GetIdBlockRefRotation derives from the pick point. Its scale is Ltscale
                        // times the percent over 100: Ltscale 2 and 50 percent give 1.0.
                        IdBlockRefGeometry geom = default(IdBlockRefGeometry);

                        geom.Rotation = m_Ent.GetIdBlockRefRotation(entPickPoint, out Point3d pt);
                        geom.Position = pt;
                        geom.ScaleFactor = (double)((double)m_acCurDb.Ltscale * (double)blockRefScalePercent / 100.0);

                        InsertIdBlockRef(BT, CurSpace, geom);
                    }
                }
            }

            // m_Texts2014 is null for block references; the m_EntIsBlockRef test comes first, so
            // it is never read then. By this point the texts' values are already in the XData
            // written above.
            if (!m_EntIsBlockRef && m_Texts2014.Count > 0)
            {
                foreach (var ttx in m_Texts2014)
                {
                    DBObject dbObj = (DBObject)m_acTrans.GetObject(ttx.ObjectId, OpenMode.ForWrite);
                    dbObj.Erase();
                }
            }
        }

        public void Renew(bool pagalKortDlg = false)
        {
            // Matches the entity to its row and rewrites everything from the dictionaries:
            // polyline vertices, linetype, color, Z from Altitude, fixed and default values,
            // XData, then one branch per kind (block reference with card extras, text style, or
            // other entities with ID points). With pagalKortDlg true, a card also pushes values to
            // its direction points and its well cover.
            BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);

            BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);

            m_Ent.UpgradeOpen();

            if (m_isPolyline)
            {
                var pline = (Polyline)m_Ent;

                // paprastas atvejis, kai nėra taškelių ir nebūtina tikrinti kintamojo: pline.IsWriteEnabled & pline.IsUniformWidth()
                if (pline.Length > 0)
                {
                    pline.WeedDuplicateVertices(m_acTrans);
                }
            }

            // patikrinimas, ar objektas atitinka numatytą numerį. Neturint linetype jis sukuriamas
            if (m_Ent.Linetype != m_Code)
            {
                LinetypeTable acLineTypeTbl = (LinetypeTable)m_acTrans.GetObject(m_acCurDb.LinetypeTableId, OpenMode.ForRead);

                if (!acLineTypeTbl.Has(m_Code))
                {
                    m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, m_Code);
                }

                m_Ent.Linetype = m_Code;
            }

            if (m_Ent.ColorIndex == 256 || m_Ent.ColorIndex == 0)
            {
                m_Ent.ColorIndex = (int)m_TIOrow.Spalva;
            }

            bool ElevationOK = false;
            double Z = 0;

            // Z changes only when Altitude exists. Codes in ObjectsToChangeZbyAltitude take its
            // numeric value, other codes starting with '3' are moved to Z 0, and all remaining
            // codes keep their Z.
            if (XDATAValueCollection.ContainsKey("Altitude"))
            {
                if (MyConstants.ObjectsToChangeZbyAltitude.Contains(m_Code))
                {
                    string Altitude = XDATAValueCollection["Altitude"];

                    // A value that starts with two percent signs and is longer than three
                    // characters loses its first three characters, and the shorter text is stored
                    // back; e.g. '%%c150.20' becomes '150.20'.
                    if (Altitude.StartsWith("%%") && Altitude.Length > 3)
                    {
                        Altitude = Altitude.Substring(3);

                        XDATAValueCollection["Altitude"] = Altitude;
                    }

                    Z = Altitude.ToMyDouble(out ElevationOK);

                    if (ElevationOK)
                    {
                        if (m_EntIsBlockRef)
                        {
                            var bkr = (BlockReference)m_Ent;
                            if (bkr.Position.Z != Z)
                            {
                                bkr.Position = new Point3d(bkr.Position.X, bkr.Position.Y, Z);
                            }
                        }
                        else
                        {
                            // Non-block entities reaching this line are cast to Polyline.
                            var pln = (Polyline)m_Ent;
                            if (pln.Elevation != Z)
                            {
                                pln.Elevation = Z;
                            }
                        }

                    }
                }
                else if (m_Code.StartsWith("3"))
                {
                    // Requires the entity to be a block reference; Z is reset to 0 whatever the
                    // Altitude value is.
                    var bkr = (BlockReference)m_Ent;
                    if (bkr.Position.Z != 0)
                    {
                        bkr.Position = new Point3d(bkr.Position.X, bkr.Position.Y, 0);
                    }
                }
            }

            foreach (var Savyb in m_TIOrow.Savybes)
            {
                string Pavadinimas = Savyb.Pavadinimas;

                // Read-only properties are forced back to the row's fixed value even if they were
                // edited; the indexer needs every Savybes name to be a key.
                if (Savyb.TikSkaitymui)
                {
                    // irašant reikalingus poliliniją uždarančius atributus galima sinchronizuoti su registru visada tikrai reikšmei. Daroma kiekvienam kūrimui organizuojant tekstą iš naujo
                    if (XDATAValueCollection[Pavadinimas] != Savyb.FiksuotaReiksme)
                    {
                        XDATAValueCollection[Pavadinimas] = Savyb.FiksuotaReiksme;
                    }
                }

                // Kiekis: an empty value becomes '1'; the value '1', whether given or defaulted,
                // is hidden; any other count keeps its visibility.
                if (Pavadinimas == "Kiekis")
                {
                    if (XDATAValueCollection[Pavadinimas].Length == 0)
                    {
                        XDATAValueCollection[Pavadinimas] = "1";
                        AttributesVisibilityCollection[Pavadinimas] = false;
                    }
                    else if (XDATAValueCollection[Pavadinimas] == "1")
                    {
                        AttributesVisibilityCollection[Pavadinimas] = false;
                    }
                }
                else if (Pavadinimas == "Busena" && XDATAValueCollection[Pavadinimas].Length == 0)
                {
                    // An empty Busena defaults to 'v'.
                    XDATAValueCollection[Pavadinimas] = "v";
                }
            }

            if (m_IsKortele)
            {
                // The Kortele value is rebuilt from Nom_nr and Kort_nr on every Renew.
                XDATAValueCollection["Kortele"] = KortelesNr();
            }

            // XData is written before the attributes, so later dictionary edits, such as clearing
            // a cover's card numbers, reach the attributes but not this XData.
            m_Ent.AttachXDataGKTR2020(m_acTrans, XDATAValueCollection, true);


            if (m_EntIsBlockRef)
            {
                // 2020-08-19 gydymas tų linijinių objektų atveju, kurie pridėti 3xxx, kaip gruodintuvas, horizontali drėnažo skylutė

                BlockReference BlckRfOld = (BlockReference)m_Ent;

                // The attributes are filled on the reference that RenewByTemplate returns.
                BlockReference BlckRf = BlckRfOld.RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);

                // 2020-10-09 rastas atvejis kada senos KŠN senkamosios įskaitė jau netinkamas suskliautas KŠN savybes
                if (MyCommands.DataSet.TIO.CoverNamesList.Contains(m_Code))
                {
                    if (XDATAValueCollection.ContainsKey("Kort_nr"))
                    {
                        if (XDATAValueCollection["Kort_nr"].Length > 0)
                        {
                            XDATAValueCollection["Kort_nr"] = "";
                        }
                    }

                    if (XDATAValueCollection.ContainsKey("Nom_nr"))
                    {
                        if (XDATAValueCollection["Nom_nr"].Length > 0)
                        {
                            XDATAValueCollection["Nom_nr"] = "";
                        }
                    }
                }

                BlckRf.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);

                if (m_IsKortele)
                {
                    // GetCardWellCover finds the cover through this GUID, so a card always gets
                    // one.
                    InitializeLinkGUID();

                    // gydymas kortelės atveju, kurio atveju vamzdis keičiamas kortelės formai
                    if (pagalKortDlg)
                    {
                        // 2020-02-26
                        // taškų sinchronizavimas pagal kortelę 2014-2020 dalies nebenaudojamas kūrimui, tačiau bent turėtų šis sinchronizavimas vykti penkių laukų, kura pakeičiama apsivaliusio SKK veikimui reikalingos aukštio ir nomenklatūros suderinimui
                        foreach (var DirPoint in KorteleDirPoints)
                        {
                            if (DirPoint != null)
                            {
                                DirPoint.SyncCard(XDATAValueCollection, m_acTrans, ref m_DwgIdPointsAnnotations, false);
                            }
                        }

                        // 2020-11-02 šiuo metu pakeitus altitude daugeliu atveju neatsinaujina šulinio dangčio aukštis. Šiuo norima kaskadiškai atsinajinti tiek senojo stiliaus skylutę, tiek naujo
                        if (WellCoverObjectId != ObjectId.Null)
                        {
                            // imituojamas šulinio dangčio objektas
                            TIOentity TIOWellCover = new TIOentity(WellCoverObjectId, m_acTrans, ref m_DwgIdPointsAnnotations);

                            // The cover takes this card's Altitude and has its card numbers
                            // blanked; Renew(false) runs on it only if something differed, and
                            // false skips the card dialog steps for the cover. The cover must have
                            // an Altitude key.
                            bool Mismatch = false;

                            if (TIOWellCover.XDATAValueCollection["Altitude"] != XDATAValueCollection["Altitude"])
                            {
                                TIOWellCover.XDATAValueCollection["Altitude"] = XDATAValueCollection["Altitude"];

                                Mismatch = true;
                            }

                            if(TIOWellCover.XDATAValueCollection.ContainsKey("Kort_nr"))
                            {
                                if(TIOWellCover.XDATAValueCollection["Kort_nr"].Length > 0)
                                {
                                    TIOWellCover.XDATAValueCollection["Kort_nr"] = "";

                                    Mismatch = true;
                                }
                            }

                            if (TIOWellCover.XDATAValueCollection.ContainsKey("Nom_nr"))
                            {
                                if (TIOWellCover.XDATAValueCollection["Nom_nr"].Length > 0)
                                {
                                    TIOWellCover.XDATAValueCollection["Nom_nr"] = "";

                                    Mismatch = true;
                                }
                            }

                            if (Mismatch)
                            {
                                // jokio rekursinėmis funkcijomis - tiesiog kviečiamas blokas pergeneravimas pagal naujas savybes
                                TIOWellCover.Renew(false);
                            }
                        }
                    }

                    if (KorteleLayoutId != ObjectId.Null)
                    {
                        // The layout found at load time is renamed to KorteleLayoutName, which
                        // callers may have changed since the constructor set it.
                        Layout lay = (Layout)m_acTrans.GetObject(KorteleLayoutId, OpenMode.ForWrite);

                        lay.LayoutName = KorteleLayoutName;

                        // normaliai 2020-04-03 panaikintas palaidinimas per 
                        // GetXDataValueGKTR2014("Kortele") - GetXDataValueGKTR2020("Kortele")

                        BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(lay.BlockTableRecordId, OpenMode.ForRead);


                        foreach (ObjectId blkrefid in btr)
                        {
                            if (blkrefid.ObjectClass.DxfName == "INSERT")
                            {
                                var blkr = (BlockReference)(DBObject)m_acTrans.GetObject(blkrefid, OpenMode.ForWrite);

                                // jeigu rastum interneto informacijos, kokius būtent atributus tvarkyti pakartotiniame kildinime
                                // esamu atvejų patikriname, ar šitas kortelės atributas nebus priskirtas kitai kortelei.
                                string BlockReferenceNameCheck = blkr.OriginName();

                                // Only references whose origin name is Kortele2020 are refilled;
                                // for each one a new KorteleData is built from this entity and
                                // recalculated, and visibility is passed as null.
                                if (BlockReferenceNameCheck == "Kortele2020")
                                {
                                    KorteleData DbKord = new KorteleData(this);

                                    DbKord.ReCalculate(false);

                                    blkr.FillAttribRefValues2020(m_acTrans, DbKord.Data, null);
                                }
                            }
                        }
                    }
                }
            }
            else if (m_isText)
            {
                DBText DBtx = (DBText)m_Ent;

                // Text entities only get the Times New Roman style, created if needed; their XData
                // was already written above.
                if (DBtx.TextStyleName != "Times New Roman")
                {
                    // Būdamas DBText duomenis gauni, tačiau duomenų įkvėpti negali
                    DBtx.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                }
            }
            else
            {
                // Entities that are neither blocks nor texts: each ID point is renewed, refilled
                // and matched to the entity as in UpdateCreateObjectData, then placed on the
                // entity.
                if (m_IdPoints2020.Count > 0)
                {
                    foreach (var IDpoint in m_IdPoints2020)
                    {
                        var TIOIdPoint = (BlockReference)m_acTrans.GetObject(IDpoint.ObjectId, OpenMode.ForWrite);

                        TIOIdPoint = TIOIdPoint.RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);

                        TIOIdPoint.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);

                        if (!TIOIdPoint.IsWriteEnabled)
                        {
                            TIOIdPoint.UpgradeOpen();
                        }

                        if (TIOIdPoint.Layer != m_Ent.Layer)
                        {
                            TIOIdPoint.Layer = m_Ent.Layer;
                        }

                        if (TIOIdPoint.Linetype != m_Ent.Linetype)
                        {
                            TIOIdPoint.Linetype = m_Ent.Linetype;
                        }

                        if (m_Ent.ColorIndex != 255)
                        {
                            if (TIOIdPoint.Color != m_Ent.Color)
                            {
                                TIOIdPoint.Color = m_Ent.Color;
                            }
                        }
                        else
                        {
                            if (TIOIdPoint.ColorIndex != 7)
                            {
                                // 2019-05-28
                                // nepavyko pakeisti BlockRef nuspalvos. Kita tema yra - pats primityvas su spalva tam tikrais atvejais paliekamas fiksuotas pagal pagrindinį
                                TIOIdPoint.ColorIndex = 7;
                            }
                        }

                        if (TIOIdPoint.LineWeight != m_Ent.LineWeight)
                        {
                            TIOIdPoint.LineWeight = m_Ent.LineWeight;
                        }

                        // 2020.01.21 sprendimas dėl vertikalaus pozicionavimo
                        if (ElevationOK)
                        {
                            if (TIOIdPoint.Position.Z != Z)
                            {
                                TIOIdPoint.Position = new Point3d(TIOIdPoint.Position.X, TIOIdPoint.Position.Y, Z);
                            }
                        }

                        //2021-07-22
                        // jei yra Tranzito objektai, kurie naujoje legendoje paimti pagal PL, MK, DJ, tiesiog yra sinchronizuojami pozicijų Z su pagrindu. Taip atsiranda kilpa į vietą ir Tranzito estetika artima
                        // orginaliam modeliui

                        if (MyConstants.NetworksWithDiferentLineWeihgt.Contains(m_Code))
                        {
                            // 2022-07-03
                            // kilpa į vietą, kuria ir sulyginso būna gana sudėtinga. Posūkio kampą reikėtų lyginti tik tada kai pozicija bendro registravimo taško reikėjo sulyginti

                            double DeltaRotation = m_Ent.GetIdBlockRefRotation(TIOIdPoint.Position, out Point3d APointNew);

                            // The turn is the rotation the entity gives at the ID point's position
                            // minus the current rotation, about the point's own position and
                            // normal; e.g. 0.5 wanted and 0.2 current turns it by 0.3 radians. For
                            // these codes the point is moved onto the entity only if its position
                            // differs from the point found; other codes are always moved.
                            DeltaRotation -= TIOIdPoint.Rotation;

                            TIOIdPoint.TransformBy(Matrix3d.Rotation(DeltaRotation, TIOIdPoint.Normal, TIOIdPoint.Position));

                            if (TIOIdPoint.Position != APointNew)
                            {
                                TIOIdPoint.MoveIdPoint2020OnEntity(m_Ent);
                            }
                        }
                        else
                        {
                            TIOIdPoint.MoveIdPoint2020OnEntity(m_Ent);
                        }
                    }
                }
                else
                {
                    // With no ID points, a link GUID is created if there is none, then ID points
                    // are inserted from 2014 geometry when there is any.
                    InitializeLinkGUID();

                    if (m_IdBlockRefsGeometryList.Count > 0)
                    {
                        foreach (var geom in m_IdBlockRefsGeometryList)
                        {
                            if (ElevationOK)
                            {
                                var geomElevated = geom;

                                geomElevated.Position = new Point3d(geom.Position.X, geom.Position.Y, Z);

                                InsertIdBlockRef(BT, CurSpace, geomElevated);
                            }
                            else
                            {
                                InsertIdBlockRef(BT, CurSpace, geom);
                            }
                        }
                    }
                    else
                    {
                        // Without 2014 geometry, a default ID point is added only when the code is
                        // an integer above 2000: '2121' gets one, while '1500' or a non-numeric
                        // code gets none. It uses Ltscale as its scale and the position and
                        // rotation derived from the entity.
                        int CodeAsInt = m_Code.ToMyInteger(out bool CodeIsInt);

                        if (CodeIsInt && CodeAsInt > 2000)
                        {
                            IdBlockRefGeometry geom = default(IdBlockRefGeometry);

                            geom.ScaleFactor = m_acCurDb.Ltscale;
                            var APoint = m_Ent.GetIdBlockRefPosition();
                            geom.Rotation = m_Ent.GetIdBlockRefRotation(APoint, out Point3d APointNew);
                            geom.Position = APoint;

                            InsertIdBlockRef(BT, CurSpace, geom);
                        }
                    }
                }
            }

            // Same cleanup as at the end of UpdateCreateObjectData.
            if (!m_EntIsBlockRef && m_Texts2014.Count > 0)
            {
                foreach (var ttx in m_Texts2014)
                {
                    DBObject dbObj = (DBObject)m_acTrans.GetObject(ttx.ObjectId, OpenMode.ForWrite);
                    dbObj.Erase();
                }
            }
        }

        /// <summary>
        /// Skaliaveikos kildinimo (renew) metodui įtakos neturintis entitetas transformuoja bendro registravimo tašką į naują naujo modelio prototipą
        /// </summary>
        /// <param name="NewTIOrow"></param>
        /// <param name="BT"></param>
        /// <param name="CurSpace"></param>
        public void ReplacePointObject(SkaiTopasDataSet.TIO_Row NewTIOrow, BlockTable BT, ref BlockTableRecord CurSpace)
        {
            // atraskime iš kur jo parametrai
            var ent = (BlockReference)m_Ent;

            // Replaces the block reference with a new reference to NewTIOrow's block at the same
            // place, and hands over parameters and XData. The entity must be a block reference,
            // and the new block must already be in BT, because the indexer below throws otherwise.
            BlockRefParameters ParamsOld = new BlockRefParameters(ent, m_acTrans);

            // gausime objektą pagal atnaujintą sąžinę
            string InsertName = NewTIOrow.Kodas;

            ObjectId btrId = BT[InsertName];

            BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(btrId, OpenMode.ForRead);

            BlockReference btrObj = new BlockReference(Point3d.Origin, btrId);

            // Kai naujasis blokas leidžia tik vienodą skalavimą, o senasis buvo skaluotas nevienodai, naujam blokui imamas mažesnysis iš X ir Y mastelių,
            // pasukimas ir pozicija paliekami senojo bloko.

            var CurSpaceBlockScaling = btr.BlockScaling;

            // Example: old scales X 2 and Y 1.5 going into a uniform-only block give 1.5 on every
            // axis.
            if (CurSpaceBlockScaling == BlockScaling.Uniform && !MyExtensions.IsUniformlyScaled(ParamsOld.BlockTransform))
            {
                btrObj.Rotation = ent.Rotation;

                var SXnew = ent.ScaleFactors.X;

                if(SXnew > ent.ScaleFactors.Y)
                {
                    SXnew = ent.ScaleFactors.Y;
                }

                btrObj.ScaleFactors = new Scale3d(SXnew);

                btrObj.Position = ent.Position;
            }
            else
            {
                // A reference built at the origin has no rotation and unit scale, so applying the
                // old transform reproduces the old placement.
                btrObj.TransformBy(ParamsOld.BlockTransform);
            }

            ObjectId id = CurSpace.AppendEntity(btrObj);
            m_acTrans.AddNewlyCreatedDBObject(btrObj, true);

            btrObj.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);

            btrObj.NewBlockRefAppendAttribFromBlockDef(m_acTrans, btr);

            btrObj.SetByParameters(m_acTrans, ParamsOld, NewTIOrow);

            // dar prie pakeitimų id taškas bus kuriamas pagal naują standartą su blokų atitikmenimis. Naujinant objektą paimti iš databazės visi atributai - ne tik tie kurie gauti dialogo formoje, o į naują taško variantą ir išsaugomi.
            // Modelyje atliekamas panaudotų bendro registravimo taškų naikinimas turbūt turėtų įvykti pakeitimo objektui kviesančioje programoje

            var attribCollection2020 = m_Ent.GetXDataValuesGKTR2020(NewTIOrow.SavybiuSarasas);

            // KODAS in the copied XData is rewritten to the new code, so the stored value matches
            // the new row.
            if (attribCollection2020.ContainsKey("KODAS"))
            {
                if (attribCollection2020["KODAS"] != NewTIOrow.Kodas)
                {
                    attribCollection2020["KODAS"] = NewTIOrow.Kodas;
                }
            }

            btrObj.AttachXDataGKTR2020(m_acTrans, attribCollection2020, false);

            // The old reference is erased last, after its XData has been read.
            m_Ent.UpgradeOpen();

            m_Ent.Erase();
        }

        /// <summary>
        /// Daugeliu atveju toido kaip ir <see cref="ReplacePointObject"/>
        /// </summary>
        /// <param name="NewTIOrow"></param>
        /// <param name="BT"></param>
        /// <param name="CurSpace"></param>
        /// <param name="AllowMultiPolySwapping"></param>
        public void ChangeLineAreaObject(SkaiTopasDataSet.TIO_Row NewTIOrow, BlockTable BT, ref BlockTableRecord CurSpace, bool AllowMultiPolySwapping)
        {
            // atraskime iš kur jo parametrai
            string InsertName = NewTIOrow.Kodas;

            // Converts between multiline and polyline when NewTIOrow's geometry type calls for it;
            // otherwise the entity is changed in place. Then XData and ID points move to the new
            // row. MLINE with PolilinijaMultilinija and no swapping becomes a new multiline. MLINE
            // with Polilinija, or with PolilinijaMultilinija and swapping, becomes a polyline.
            // LWPOLYLINE with PolilinijaMultilinija and swapping becomes a multiline. Every other
            // case leaves EnToChange null.
            Entity EnToChange = null;

            switch (m_EntId.ObjectClass.DxfName)
            {
                case "MLINE":
                    Mline dwgMline = (Mline)m_Ent;

                    // 2019-09-05 Fiksuojama tiesioginė multilinija horizontalinio srauto atkarpose neperskirstant į loops
                    // se patį daro hole transformation iš dialogo punkto, taied kyla klausimas - dialogo keitimas į poliliniją - ar loops clearance?
                    // jis vistiek jungia hole transformation hatch į tą vietą kur buvo multilinija, o po to gali ir perjungti per loop clearance po eksperimentų pastebėtą

                    if (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija & !AllowMultiPolySwapping)
                    {
                        EnToChange = dwgMline.ToNewMline(m_acTrans, CurSpace, InsertName);
                        break;
                    }
                    else if (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Polilinija || (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija && AllowMultiPolySwapping))
                    {
                        EnToChange = dwgMline.ToPolyline(m_acTrans, CurSpace);
                        break;
                    }

                    break;
                case "LWPOLYLINE":

                    if (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija && AllowMultiPolySwapping)
                    {
                        Polyline dwgPoly = (Polyline)m_Ent;
                        EnToChange = dwgPoly.ToMultiline(m_acTrans, CurSpace, InsertName);
                    }
                    break;
            }

            // XData is read before anything is erased, limited to the new row's property names.
            var attribCollection2020 = m_Ent.GetXDataValuesGKTR2020(NewTIOrow.SavybiuSarasas);

            // sinchronizavimas tarp objekto vidinio ID ir tos pačios reikšmės atributo
            if (attribCollection2020.ContainsKey("KODAS"))
            {
                if (attribCollection2020["KODAS"] != NewTIOrow.Kodas)
                {
                    attribCollection2020["KODAS"] = NewTIOrow.Kodas;
                }
            }

            // A converted entity gets the XData and the properties, and the source is erased;
            // otherwise the source drops XData not listed for the new row and is updated in place.
            if (EnToChange != null)
            {
                // paskutinis svarbus dalykas yra dabartinių atributų reikšmių perdavimas pradinei linijai, kurios pradinis GUID nebereikalingas
                m_Ent.UpgradeOpen();
                m_Ent.Erase();

                EnToChange.AttachXDataGKTR2020(m_acTrans, attribCollection2020, false);
                EnToChange.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
            }
            else
            {
                m_Ent.EraseUnnecessaryXDATA(NewTIOrow.SavybiuSarasas);
                m_Ent.AttachXDataGKTR2020(m_acTrans, attribCollection2020, false);
                m_Ent.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
            }

            // pašaliname visus dabartinius bendro registravimo taškus
            if (NewTIOrow.Savybes.Count > 0 && m_IdPoints2020 != null && m_IdPoints2020.Count > 0)
            {
                // New ID points are made only when the new row has properties and old ID points
                // exist. Each one copies its old point's transform and shares m_LinkGUID, which a
                // converted entity also receives.
                if (EnToChange != null)
                {
                    EnToChange.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
                }

                if (!BT.Has(InsertName))
                {
                    m_acCurDb.CopyReplaceBlockFromTemplateDatabase(m_acTrans, InsertName);
                }

                ObjectId btrId = BT[InsertName];

                BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(btrId, OpenMode.ForRead);

                btr = btr.RenewByTemplate(NewTIOrow, m_acTrans, BT);

                foreach (var PointOld in m_IdPoints2020)
                {
                    ObjectId oldId = PointOld.ObjectId;

                    var OldBlkR = (BlockReference)m_acTrans.GetObject(oldId, OpenMode.ForRead);

                    BlockRefParameters Params = new BlockRefParameters(OldBlkR, m_acTrans);

                    // Built at the origin so that applying the old transform reproduces the old
                    // placement.
                    BlockReference BlkRef = new BlockReference(Point3d.Origin, btrId);

                    BlkRef.TransformBy(Params.BlockTransform);

                    ObjectId id = CurSpace.AppendEntity(BlkRef);
                    m_acTrans.AddNewlyCreatedDBObject(BlkRef, true);

                    BlkRef.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);

                    BlkRef.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
                    m_DwgIdPointsAnnotations.AddIdPoint2020(InsertName, id, m_LinkGUID);

                    BlkRef.NewBlockRefAppendAttribFromBlockDef(m_acTrans, btr);

                    BlkRef.SetByParameters(m_acTrans, Params, null);
                }
            }

            // Old ID points are erased in every case, so a new row with no properties ends with
            // none.
            if (m_IdPoints2020 != null)
            {
                foreach (var IDpoint in m_IdPoints2020)
                {
                    DBObject dbObj = (DBObject)m_acTrans.GetObject(IDpoint.ObjectId, OpenMode.ForWrite);
                    dbObj.Erase();
                }
            }
        }

        public void CopyLineObjectIdPoint2020(Point3d entPickPoint)
        {
            // Adds one more ID point only when at least one already exists. It takes the first ID
            // point's X scale, is placed through GetIdBlockRefRotation at the pick point, and gets
            // the current link GUID in InsertIdBlockRef.
            if (m_IdPoints2020.Count > 0)
            {
                // 2020-09-16 pradinių parametrų užrašymui modeliui reikalinga rasti pirminius objekto parametrus

                BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);

                BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);

                var IDpt = m_IdPoints2020[0];

                var origIDPnt = (BlockReference)m_acTrans.GetObject(IDpt.ObjectId, OpenMode.ForRead);

                IdBlockRefGeometry geom = default(IdBlockRefGeometry);

                geom.Rotation = m_Ent.GetIdBlockRefRotation(entPickPoint, out Point3d pt);

                // 2020-02-19 Linija iš šono yra pažymimas kaip vienu DXF pažyminčiu objektu

                geom.Position = pt;

                geom.ScaleFactor = origIDPnt.ScaleFactors.X;

                InsertIdBlockRef(BT, CurSpace, geom);
            }
        }

        public void DivideLinearObject(Point3dCollection DividePoints)
        {
            // Splits the polyline at DividePoints. When at least one piece is produced, the
            // original and all its ID points are erased. Each piece gets a new link GUID when the
            // row has properties, plus a new ID point at half its length if the original had any.
            // The entity must be a Polyline; when no pieces come back, nothing changes.
            BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);

            BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);

            m_Ent.UpgradeOpen();

            var pline = (Polyline)m_Ent;

            var SplittedPolylines = pline.GetSplitCurves(DividePoints);

            bool CreateIdPoint = m_TIOrow != null;

            if (SplittedPolylines.Count > 0)
            {
                pline.Erase();

                // 2020-02-27
                // šioji reikšmė reikalinga divide komandos metu. tačiau divide prastinojo skaitymo metu nėra reikalinga
                double Scale = 0.5;

                // Scale ends as the X scale of the last old ID point, so every new ID point uses
                // that value; 0.5 stays only when there were no ID points.
                bool IdPointNeed = m_IdPoints2020 != null && m_IdPoints2020.Count > 0;

                if (IdPointNeed)
                {
                    foreach (var idpoint in m_IdPoints2020)
                    {
                        BlockReference idblk = (BlockReference)m_acTrans.GetObject(idpoint.ObjectId, OpenMode.ForWrite);

                        if (Scale != idblk.ScaleFactors.X)
                        {
                            Scale = idblk.ScaleFactors.X;
                        }

                        idblk.Erase();
                    }
                }

                foreach (DBObject cln in SplittedPolylines)
                {
                    Polyline split = (Polyline)cln;

                    CurSpace.AppendEntity(split);
                    m_acTrans.AddNewlyCreatedDBObject(split, true);

                    // 2020-01-21 čia laidoma sistema įtikinamai, kad kūrimo operacija objektų susižymėti su columns generated ID

                    if (CreateIdPoint && m_TIOrow.SavybiuSarasas.Count > 0)
                    {
                        // 2020-03-10 pastaba - k. creatennew suskaidžius linija prie intersace praktiškai tie patys linkGUID paliekami - ir tai reikalaujama pertvarkyti - bus
                        // kuriamu nauja ID, kuriuo susižymės nauji

                        m_LinkGUID = System.Guid.NewGuid().ToString("N");

                        // m_LinkGUID is overwritten for every piece, so after the loop it holds
                        // the last piece's GUID.
                        split.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);

                        if (IdPointNeed)
                        {
                            // The midpoint is found by length: a 40-unit piece gets its ID point
                            // at distance 20, and the final position and rotation come from
                            // GetIdBlockRefRotation.
                            var pnt = split.GetPointAtParameter(split.GetParameterAtDistance(split.Length / 2));

                            IdBlockRefGeometry geom = default(IdBlockRefGeometry);

                            geom.Rotation = split.GetIdBlockRefRotation(pnt, out Point3d pt);

                            geom.Position = pt;

                            geom.ScaleFactor = Scale;

                            InsertIdBlockRef(BT, CurSpace, geom);
                        }
                    }
                }
            }
        }
    }
}
