/*
 * Builds an in-memory index of the model space of the active drawing so that other code can match
 * identity points, direction points, 2014 text annotations, well covers and card blocks to their
 * line entities by code and link GUID. The constructor scans every entity once inside a
 * transaction and sorts it into dictionaries keyed by code or GUID, and it records link GUIDs that
 * occur more than once. The Get methods then pull matches out of those dictionaries and usually
 * remove what they return, so each point or annotation is handed out at most once per instance.
 * Results therefore depend on the order in which callers ask. DirPoint2020.SyncCard copies height,
 * material and diameter values between a card's value collection and the entities linked to a
 * direction point, in either direction.
 */
using Teigha.Geometry;
using Teigha.DatabaseServices;
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Collections.Generic;
using MyCommands;
using Bricscad.ApplicationServices;
using static SkaiTopas.SkaiTopasDataSet;


namespace SkaiTopas
{
    /// <summary>
    /// Holds a single snapshot of the drawing, taken when the instance is constructed. Entities
    /// added to the drawing later are only seen if they are registered through AddIdPoint2020.
    /// </summary>
    public class IdPointsAnnotations
    {
        #region  === structure definitions ===

        #region Identity Point from year 2020 (GKTR confirm)

        /// <summary>
        /// Identity point record: the block reference's ObjectId and the 2020 link GUID read from
        /// it. Equality and hashing use ObjectId only, so List.Contains and List.Remove find a
        /// point by its entity and ignore its GUID.
        /// </summary>
        public class IdPoint2020 : IEquatable<IdPoint2020>
        {
            public IdPoint2020(ObjectId objectid, string linkguid)
            {
                ObjectId = objectid;
                LinkGUID = linkguid;
            }

            public ObjectId ObjectId { get; set; }
            public string LinkGUID { get; set; }

            public override bool Equals(object obj)
            {
                if (obj == null) { return false; }
                IdPoint2020 objAsPart = obj as IdPoint2020;
                // The comparison goes through the overloaded == operator, whose reference checks
                // return false here when the cast produced null, so Equals(object) gives false for
                // null or for any other type.
                if (objAsPart == default(IdPoint2020)) return false;
                else return Equals(objAsPart);
            }

            /// <summary>
            /// Hashes the same field that Equals compares, so records that are equal always produce
            /// the same hash.
            /// </summary>
            public override int GetHashCode() { return ObjectId.GetHashCode(); }

            public bool Equals(IdPoint2020 other)
            {
                if (other == default(IdPoint2020)) return false;
                return (this.ObjectId.Equals(other.ObjectId));
            }

            /// <summary>
            /// Checks references first, so two nulls compare equal, and one null on either side
            /// compares unequal without calling Equals.
            /// </summary>
            public static bool operator ==(IdPoint2020 obj1, IdPoint2020 obj2)
            {
                if (ReferenceEquals(obj1, obj2)) { return true; }
                if (ReferenceEquals(obj1, null)) { return false; } //(first object is "null", so not equal) 
                if (ReferenceEquals(obj2, null)) { return false; } //(second object is "null", so not equal) 
                return (obj1.Equals(obj2));
            }

            public static bool operator !=(IdPoint2020 obj1, IdPoint2020 obj2) { return !(obj1 == obj2); }
        }

        #endregion

        #region Annotation from year 2014 (ASSET field)

        /// <summary>
        /// 2014 text annotation record with the same ObjectId-only equality as IdPoint2020.
        /// LinkGUID and TextStyleName are carried along but never compared.
        /// </summary>
        public class Annotation2014 : IEquatable<Annotation2014>
        {
            public Annotation2014(ObjectId objectid, string linkguid, string textstylename)
            {
                ObjectId = objectid;
                LinkGUID = linkguid;
                TextStyleName = textstylename;
            }

            public ObjectId ObjectId { get; set; }
            public string LinkGUID { get; set; }
            public string TextStyleName { get; set; }

            public override bool Equals(object obj)
            {
                if (obj == null) { return false; }
                Annotation2014 objAsPart = obj as Annotation2014;
                if (objAsPart == default(Annotation2014)) return false;
                else return Equals(objAsPart);
            }

            public override int GetHashCode() { return ObjectId.GetHashCode(); }

            public bool Equals(Annotation2014 other)
            {
                if (other == default(Annotation2014)) return false;
                return (this.ObjectId.Equals(other.ObjectId));
            }

            public static bool operator ==(Annotation2014 obj1, Annotation2014 obj2)
            {
                if (ReferenceEquals(obj1, obj2)) { return true; }
                if (ReferenceEquals(obj1, null)) { return false; } //(first object is "null", so not equal)
                if (ReferenceEquals(obj2, null)) { return false; } //(second object is "null", so not equal) 
                return (obj1.Equals(obj2));
            }

            public static bool operator !=(Annotation2014 obj1, Annotation2014 obj2) { return !(obj1 == obj2); }
        }
        #endregion

        #region Direction Point from year 2020 (GKTR confirm)

        /// <summary>
        /// Direction point record. The constructor stores the block's own link GUID as CardGUID and
        /// the pipe link GUID as PipeGUID. PipeObjectId is resolved later by GetDirPoints2020
        /// through NetworkPolylines. Equality again uses ObjectId only.
        /// </summary>
        public class DirPoint2020 : IEquatable<DirPoint2020>
        {
            public DirPoint2020(ObjectId objectid, string cardguid, string pipeguid)
            {
                ObjectId = objectid;
                CardGUID = cardguid;
                PipeGUID = pipeguid;
                // ObjectId.Null marks "pipe not resolved yet". SyncCard skips the whole pipe
                // section while it stays Null.
                PipeObjectId = ObjectId.Null;
            }

            public DirPoint2020(ObjectId objectid, string cardguid, string pipeguid, ObjectId pipeobjectid)
            {
                ObjectId = objectid;
                CardGUID = cardguid;
                PipeGUID = pipeguid;
                PipeObjectId = pipeobjectid;
            }

            public ObjectId ObjectId { get; set; }
            public string CardGUID { get; set; }
            public string PipeGUID { get; set; }
            public ObjectId PipeObjectId { get; set; }
            public override bool Equals(object obj)
            {
                if (obj == null) { return false; }
                DirPoint2020 objAsPart = obj as DirPoint2020;
                if (objAsPart == default(DirPoint2020)) return false;
                else return Equals(objAsPart);
            }

            public override int GetHashCode() { return ObjectId.GetHashCode(); }

            public bool Equals(DirPoint2020 other)
            {
                if (other == default(DirPoint2020)) return false;
                return (this.ObjectId.Equals(other.ObjectId));
            }

            public static bool operator ==(DirPoint2020 obj1, DirPoint2020 obj2)
            {
                if (ReferenceEquals(obj1, obj2)) { return true; }
                if (ReferenceEquals(obj1, null)) { return false; } //(first object is "null", so not equal) 
                if (ReferenceEquals(obj2, null)) { return false; } //(second object is "null", so not equal) 
                return (obj1.Equals(obj2));
            }

            public static bool operator !=(DirPoint2020 obj1, DirPoint2020 obj2) { return !(obj1 == obj2); }

            /// <summary>
            /// Copies values between CardXDATAValueCollection and the XDATA of this point's entity
            /// and of its pipe. When DirectionToCard is true, the values flow into the collection.
            /// When it is false, they flow out to the entities, which are then renewed. Collection
            /// keys are suffixed with the entity's Imones_nr value, so several points can share one
            /// collection.
            /// </summary>
            public void SyncCard(
                Dictionary<string, string> CardXDATAValueCollection,
                Transaction acTrans,
                ref IdPointsAnnotations m_DwgIdPointsAnnotations,
                bool DirectionToCard = true
                )
            {
                // The entity is opened from this point's own ObjectId. Its Imones_nr value is the
                // suffix used for every collection key below.
                TIOentity TIO_Card = new TIOentity(ObjectId, acTrans, ref m_DwgIdPointsAnnotations, null, true);

                string ImonesNr = TIO_Card.XDATAValueCollection["Imones_nr"];

                string Height;
                if (DirectionToCard)
                {
                    Height = TIO_Card.XDATAValueCollection["Altitude"];

                    string Atskaita = TIO_Card.XDATAValueCollection["Atskaita"];

                    // An empty Altitude writes nothing. Otherwise the Atskaita suffix picks the
                    // key. For example, Imones_nr "2" with Atskaita "avv" ends in "v" and writes
                    // H_vv2. An Atskaita ending in any other letter writes nothing.
                    if (Height.Length > 0)
                    {
                        if (Atskaita.EndsWith("v")) CardXDATAValueCollection["H_vv" + ImonesNr] = Height;
                        else if (Atskaita.EndsWith("a")) CardXDATAValueCollection["H_va" + ImonesNr] = Height;
                    }
                }
                else
                {
                    // Both fields are cleared first. If the collection holds no height under
                    // either key, Altitude stays empty and Atskaita falls back to the default
                    // "vv".
                    TIO_Card.XDATAValueCollection["Altitude"] = "";
                    TIO_Card.XDATAValueCollection["Atskaita"] = "";

                    string HeightVv = CardXDATAValueCollection["H_vv" + ImonesNr];
                    string HeightVa = CardXDATAValueCollection["H_va" + ImonesNr];

                    string Atskaita = "vv";
                    string ConfirmCode = "";
                    // The pipe's TIO row code decides the Atskaita variant below. If there is no
                    // pipe or no row, ConfirmCode stays empty and only the plain "vv" or "va" can
                    // be chosen.
                    if (PipeObjectId != ObjectId.Null)
                    {
                        TIO_Row confirmRow = MyExtensions.GetTIOrow(PipeObjectId, acTrans);
                        if (confirmRow != null)
                        {
                            ConfirmCode = confirmRow.Kodas;
                        }
                    }

                    // H_vv takes priority over H_va. The value for H_va is used only when H_vv is
                    // empty.
                    if (HeightVv.Length > 0)
                    {
                        TIO_Card.XDATAValueCollection["Altitude"] = HeightVv;

                        // For example, with ConfirmCode ending in "54", a height found under H_vv
                        // gives "avv". One of the four listed codes gives "kbv" whichever height
                        // key was used.
                        if (ConfirmCode.EndsWith("54")) Atskaita = "avv";
                        else if (ConfirmCode == "3101" || ConfirmCode == "3102" || ConfirmCode == "3108" || ConfirmCode == "3801") Atskaita = "kbv";
                        else Atskaita = "vv";
                    }
                    else if (HeightVa.Length > 0)
                    {
                        TIO_Card.XDATAValueCollection["Altitude"] = HeightVa;

                        if (ConfirmCode.EndsWith("54")) Atskaita = "ava";
                        else if (ConfirmCode == "3101" || ConfirmCode == "3102" || ConfirmCode == "3108" || ConfirmCode == "3801") Atskaita = "kbv";
                        else Atskaita = "va";
                    }
                    TIO_Card.XDATAValueCollection["Atskaita"] = Atskaita;

                    // Renew(false) is called only in the card-to-entity direction, after all XDATA
                    // edits on the card-side entity.
                    TIO_Card.Renew(false);
                }

                // Confirm object parameters
                if (PipeObjectId != ObjectId.Null)
                {
                    TIOentity TIO_Confirm = new TIOentity(PipeObjectId, acTrans, ref m_DwgIdPointsAnnotations, null, false);

                    string Medz;
                    // Diam_vid and Diam_isor are optional and default to empty, while Kiekis is
                    // read without a ContainsKey check.
                    string DivVIds = "";
                    if (TIO_Confirm.XDATAValueCollection.ContainsKey("Diam_vid"))
                        DivVIds = TIO_Confirm.XDATAValueCollection["Diam_vid"];
                    string DivISor = "";
                    if (TIO_Confirm.XDATAValueCollection.ContainsKey("Diam_isor"))
                        DivISor = TIO_Confirm.XDATAValueCollection["Diam_isor"];
                    string Quantity = TIO_Confirm.XDATAValueCollection["Kiekis"];

                    if (DirectionToCard)
                    {
                        Medz = TIO_Confirm.XDATAValueCollection["Medziaga"];
                        CardXDATAValueCollection["Medz" + ImonesNr] = Medz;
                        // Each diameter is combined with the pipe quantity by
                        // MyFunctions.CardDiameter before it is stored under the suffixed key.
                        CardXDATAValueCollection["Diam_v" + ImonesNr] = MyFunctions.CardDiameter(DivVIds, Quantity);
                        CardXDATAValueCollection["Diam_i" + ImonesNr] = MyFunctions.CardDiameter(DivISor, Quantity);
                    }
                    else
                    {
                        TIO_Confirm.XDATAValueCollection["Medziaga"] = CardXDATAValueCollection["Medz" + ImonesNr];

                        // Diam_v is split back into the inner diameter and a quantity, and Diam_i
                        // is split into the outer diameter and its own quantity. Both diameters
                        // are always overwritten.
                        MyFunctions.PipeDiameterQuantity(CardXDATAValueCollection["Diam_v" + ImonesNr], out DivVIds, out Quantity);
                        TIO_Confirm.XDATAValueCollection["Diam_vid"] = DivVIds;
                        string DivIS = "";
                        MyFunctions.PipeDiameterQuantity(CardXDATAValueCollection["Diam_i" + ImonesNr], out DivISor, out DivIS);
                        TIO_Confirm.XDATAValueCollection["Diam_isor"] = DivISor;
                        // The quantity taken from Diam_v wins. The one taken from Diam_i is the
                        // fallback. If both are empty, the existing Kiekis is left unchanged.
                        if (Quantity.Length > 0) TIO_Confirm.XDATAValueCollection["Kiekis"] = Quantity; 
                        else if (DivIS.Length > 0) TIO_Confirm.XDATAValueCollection["Kiekis"] = DivIS;

                        TIO_Confirm.Renew(false);
                    }
                }
            }
        }

        #endregion

        #endregion 

        #region Constructor and private members

        /// <summary>
        /// Must run while a document is active, because it reads MdiActiveDocument. Every
        /// collection is created before the scan, so each one exists even when model space is
        /// empty.
        /// </summary>
        public IdPointsAnnotations()
        {
            CardLinkGUIDs = new HashSet<string>();
            SameCardLinkGUIDs = new HashSet<string>();

            SameLinkGUIDs = new HashSet<string>();
            LinkGUIDs = new HashSet<string>();
            GKTR2020IdPoints = new Dictionary<string, List<IdPoint2020>>();
            GKTR2014Annotations = new Dictionary<string, List<Annotation2014>>();
            GKTR2020DirPoints = new Dictionary<string, List<DirPoint2020>>();
            NetworkPolylines = new Dictionary<string, ObjectId>();
            WellCovers = new Dictionary<string, ObjectId>();
            LineObjects = new Dictionary<string, ObjectIdCollection>();   

            Document acDoc = Application.DocumentManager.MdiActiveDocument;

            Database acCurDb = acDoc.Database;

            // Start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);

                BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                string Code;
                string LGuid;
                string CardGuid;
                // Dispatch is by DXF class name, so an entity is only classified as a block, a
                // single-line text, a lightweight polyline, a multiline or a hatch. Every other
                // type is ignored.
                foreach (ObjectId objId in acBlkTblRec)
                {
                    string objectClassName = objId.ObjectClass.DxfName;
                    switch (objectClassName)
                    {
                        case "INSERT":
                            BlockReference blr = (BlockReference)acTrans.GetObject(objId, OpenMode.ForRead);
                            Code = blr.OriginName();
                            // The name lists are checked in a fixed order: identity point,
                            // direction point, cover, card. A name found in an earlier list is
                            // never tested against the later ones.
                            LGuid = blr.GetLinkGuidGKTR2020(acTrans);      

                            if (MyCommands.DataSet.TIO.IdPointNamesList.Contains(Code))
                            {
                                IdPoint2020 IdP = new IdPoint2020(objId, LGuid);

                                if (!GKTR2020IdPoints.ContainsKey(Code)) GKTR2020IdPoints.Add(Code, new List<IdPoint2020>());
                                GKTR2020IdPoints[Code].Add(IdP);
                            }
                            else if (MyCommands.DataSet.TIO.DirPointNamesList.Contains(Code))
                            {
                                // The pipe GUID is read from the block, while the block's own GUID
                                // (LGuid) becomes CardGUID in the record.
                                CardGuid = blr.GetDirPointPipeLinkGuidGKTR2020(acTrans);
                                DirPoint2020 DirP = new DirPoint2020(objId, LGuid, CardGuid);

                                if (!GKTR2020DirPoints.ContainsKey(Code)) GKTR2020DirPoints.Add(Code, new List<DirPoint2020>());
                                GKTR2020DirPoints[Code].Add(DirP);
                            }
                            else if (MyCommands.DataSet.TIO.CoverNamesList.Contains(Code)) 
                            {
                                // Covers are indexed by GUID. The first cover per non-empty GUID
                                // is kept, and later ones with the same GUID are ignored.
                                if (LGuid.Length > 0 && !WellCovers.ContainsKey(LGuid)) WellCovers.Add(LGuid, objId);
                            }
                            else if (MyCommands.DataSet.TIO.CardNamesList.Contains(Code))
                            {
                                // The first card with a GUID goes into CardLinkGUIDs, and every
                                // later card with the same GUID lands in SameCardLinkGUIDs. An
                                // empty GUID is treated like any other value here.
                                if(!CardLinkGUIDs.Contains(LGuid)) CardLinkGUIDs.Add(LGuid);
                                else SameCardLinkGUIDs.Add(LGuid);
                            }
                            break;
                        case "TEXT":
                            DBText acText = (DBText)acTrans.GetObject(objId, OpenMode.ForRead);
                            // Texts are grouped by their Linetype property, and GetAnnotations2014
                            // looks them up with the same key.
                            Code = acText.Linetype;
                            LGuid = acText.GetLinkGuidGKTR2014(acTrans);

                            Annotation2014 ann = new Annotation2014(objId, LGuid, acText.TextStyleName);
                            if (!GKTR2014Annotations.ContainsKey(Code)) GKTR2014Annotations.Add(Code, new List<Annotation2014>());
                            GKTR2014Annotations[Code].Add(ann); 
                            break;
                        case "LWPOLYLINE":
                        case "MLINE":
                        case "HATCH":
                            // Entities without a TIO row are skipped entirely, so they are missing
                            // from LineObjects and from the GUID sets.
                            TIO_Row r = objId.GetTIOrow(acTrans); // Only for TIO objects
                            if (r != null)
                            {
                                Entity plL = (Entity)acTrans.GetObject(objId, OpenMode.ForRead);

                                LGuid = plL.GetLinkGuidGKTR2020(acTrans);

                                Code = r.Kodas;
                                if (!LineObjects.ContainsKey(Code)) LineObjects.Add(Code, new ObjectIdCollection());
                                LineObjects[Code].Add(objId);

                                // Register Network Polylines for same pipe recognition
                                if (LGuid.Length > 0) 
                                {
                                    // Only codes starting with "3" are registered as network
                                    // polylines, first one per GUID. GetDirPoints2020 uses this
                                    // map to resolve PipeGUID to an entity.
                                    if (Code.StartsWith("3") && !NetworkPolylines.ContainsKey(LGuid)) NetworkPolylines.Add(LGuid, objId);

                                    // A GUID seen on a second line entity moves into
                                    // SameLinkGUIDs. GetIdPoints2020 treats such a GUID as
                                    // unusable once.
                                    if (!LinkGUIDs.Contains(LGuid)) LinkGUIDs.Add(LGuid); 
                                    else SameLinkGUIDs.Add(LGuid); 
                                }
                            }
                            break;
                    }
                }
                // Nothing is modified during the scan; committing just ends the read-only
                // transaction.
                acTrans.Commit();
            }
        }

        #endregion

        #region  === Public Methods ===

        /// <summary>
        /// Returns the annotations filed under code whose 2014 link GUID equals the entity's. The
        /// result is empty if the code is unknown or the entity has no GUID. Matches are removed
        /// from the index, so a second call for the same entity returns nothing.
        /// </summary>
        public List<Annotation2014> GetAnnotations2014(string code, Entity ent, Transaction acTrans)
        {
            List<Annotation2014> result = new List<Annotation2014>();
            if (GKTR2014Annotations.ContainsKey(code))
            {
                List<Annotation2014> Anns = GKTR2014Annotations[code];
                List<Annotation2014> toBeRemoved = new List<Annotation2014>();

                string LGuid = ent.GetLinkGuidGKTR2014(acTrans);
                if (LGuid.Length > 0)
                {
                    for (int i = 0; i < Anns.Count; i++)
                    {
                        if (Anns[i].LinkGUID == LGuid)
                        {
                            result.Add(Anns[i]);
                            toBeRemoved.Add(Anns[i]);
                        }
                    }

                    // Removal happens after the loop so the list is not changed while it is being
                    // indexed.
                    foreach (Annotation2014 a in toBeRemoved) Anns.Remove(a);
                }
            }
            return result;
        }

        /// <summary>
        /// Collects the identity points of one code for a line entity in two passes: first by equal
        /// link GUID, then by block position lying on the entity. Points found by position get the
        /// entity's GUID written into their block. Matched points are removed from the index unless
        /// RemoveFromInternalDictionary is false.
        /// </summary>
        public List<IdPoint2020> GetIdPoints2020(string code, Entity ent, Transaction acTrans, bool RemoveFromInternalDictionary = true)
        {
            List<IdPoint2020> myidpoints = new List<IdPoint2020>();

            string LGuid = ent.GetLinkGuidGKTR2020(acTrans);
            // The first entity that asks with a GUID listed in SameLinkGUIDs has its GUID
            // discarded and later receives a new one. The GUID is removed from the set, so a later
            // entity with that GUID keeps it and matches normally.
            if (SameLinkGUIDs.Contains(LGuid))
            {
                SameLinkGUIDs.Remove(LGuid);
                LGuid = "";
            }

            if (GKTR2020IdPoints.ContainsKey(code))
            {
                List<IdPoint2020> idps = GKTR2020IdPoints[code];
                List<IdPoint2020> toBeRemoved = new List<IdPoint2020>();

                // An empty GUID skips the GUID pass, and a fresh GUID is written to the entity.
                // This happens only when the code exists in the index.
                if (LGuid.Length > 0) // CARD LinkGUID check if available (for new entities without link GUID none will be found)
                {
                    for (int i = 0; i < idps.Count; i++)
                    {
                        if (idps[i].LinkGUID == LGuid)
                        {
                            myidpoints.Add(idps[i]);
                            if (RemoveFromInternalDictionary) toBeRemoved.Add(idps[i]);
                        }
                    }
                }
                else // new LinkGuid for object will be created
                {
                    // The "N" format gives 32 hex digits without hyphens.
                    LGuid = Guid.NewGuid().ToString("N");
                    ent.SaveLinkGuidGKTR2020(acTrans, LGuid);
                }

                // FOR THE REST ID POINTS FIND POINTS ON LINE
                for (int i = 0; i < idps.Count; i++)
                {
                    // Every remaining point of the code is tested, including points already
                    // matched by GUID and points carrying another entity's GUID. Each is assumed
                    // to be a block reference.
                    BlockReference blref = (BlockReference)acTrans.GetObject(idps[i].ObjectId, OpenMode.ForRead);
                    Point3d blpos = blref.Position;
                    bool ptOnPolyLine = false;
                    ObjectId objectId = ent.ObjectId;
                    // Polylines and multilines use TopologyTolerance, and hatches use
                    // IDpointTolerance. Any other entity type leaves ptOnPolyLine false, so only
                    // GUID matches are returned.
                    switch (objectId.ObjectClass.DxfName)
                    {
                        case "LWPOLYLINE":
                            ptOnPolyLine = blpos.IsOnPolyline((Polyline)ent, MyConstants.TopologyTolerance);
                            break;
                        case "MLINE":
                            ptOnPolyLine = blpos.IsOnMultiLine((Mline)ent, MyConstants.TopologyTolerance);
                            break;
                        case "HATCH":
                            ptOnPolyLine = blpos.IsOnHatch((Hatch)ent, MyConstants.IDpointTolerance);
                            break;
                    }
                    
                    // Contains compares ObjectIds, so a point already found by GUID is not added
                    // twice.
                    if (ptOnPolyLine && !myidpoints.Contains(idps[i])) 
                    {
                        myidpoints.Add(idps[i]);
                        // Only the block's stored GUID is changed. The LinkGUID field of the
                        // in-memory record keeps its old value.
                        blref.SaveLinkGuidGKTR2020(acTrans, LGuid);
                        if (RemoveFromInternalDictionary) toBeRemoved.Add(idps[i]);
                    }
                }

                // Remove found identity points from the list
                foreach (IdPoint2020 ip in toBeRemoved) idps.Remove(ip);
            }
            return myidpoints;
        }
        /// <summary>
        /// Appends without a duplicate check, so a point registered twice can later be returned
        /// twice.
        /// </summary>
        public void AddIdPoint2020(string code, ObjectId objectid, string linkguid)
        {
            if (!GKTR2020IdPoints.ContainsKey(code)) GKTR2020IdPoints.Add(code, new List<IdPoint2020>());
            GKTR2020IdPoints[code].Add(new IdPoint2020(objectid, linkguid));
        }

        /// <summary>
        /// Returns a 12-slot array indexed by the point number read from each block minus one, so
        /// point 3 lands in slot 2. Slots with no point stay null.
        /// </summary>
        public DirPoint2020[] GetDirPoints2020(string code, Entity ent, Transaction acTrans) // used for certain TIO code only
        {
            DirPoint2020[] myDirPoints = new DirPoint2020[12];

            if (GKTR2020DirPoints.ContainsKey(code))
            {
                List<DirPoint2020> dirps = GKTR2020DirPoints[code];
                List<DirPoint2020> toBeRemoved = new List<DirPoint2020>();

                string LGuid = ent.GetLinkGuidGKTR2020(acTrans);
                if (LGuid.Length > 0)
                {
                    for (int i = 0; i < dirps.Count; i++)
                    {
                        if (dirps[i].CardGUID == LGuid)
                        {
                            BlockReference blref = (BlockReference)acTrans.GetObject(dirps[i].ObjectId, OpenMode.ForRead);
                            int PtNr = blref.GetDirPointNumber(acTrans);
                            // Points whose number is outside 1 to 12, or whose PipeGUID matches no
                            // network polyline, are not returned but are still removed from the
                            // index.
                            if (PtNr >= 1 && PtNr <= 12)
                            {
                                string PipeGUID = dirps[i].PipeGUID;
                                // PipeObjectId is set on the stored record here, and SyncCard
                                // relies on it.
                                if (NetworkPolylines.ContainsKey(PipeGUID))
                                {
                                    dirps[i].PipeObjectId = NetworkPolylines[PipeGUID];
                                    myDirPoints[PtNr - 1] = dirps[i];
                                }
                            }
                            toBeRemoved.Add(dirps[i]);
                        }
                    }

                    foreach (DirPoint2020 dp in toBeRemoved) dirps.Remove(dp);
                }
            }

            return myDirPoints;
        }
        /// <summary>
        /// Searches the codes "3155", "3255" up to "3955" (i = 1 gives "3155") with the same
        /// matching rules as the overload above. A point of a later code overwrites an earlier one
        /// that has the same number.
        /// </summary>
        public DirPoint2020[] GetDirPoints2020(Entity ent, Transaction acTrans) // used for finding rest of points not identified by sample code
        {
            DirPoint2020[] myDirPoints = new DirPoint2020[12];

            string code = "";
            for (int i = 1; i <= 9; i++)
            {
                code = "3" + i.ToString() + "55";
                if (GKTR2020DirPoints.ContainsKey(code))
                {
                    List<DirPoint2020> dirps = GKTR2020DirPoints[code];
                    List<DirPoint2020> toBeRemoved = new List<DirPoint2020>();

                    // The entity GUID is read again for each code. An empty GUID leaves every slot
                    // null.
                    string LGuid = ent.GetLinkGuidGKTR2020(acTrans);
                    if (LGuid.Length > 0)
                    {
                        for (int j = 0; j < dirps.Count; j++)
                        {
                            if (dirps[j].CardGUID == LGuid)
                            {
                                BlockReference blref = (BlockReference)acTrans.GetObject(dirps[j].ObjectId, OpenMode.ForRead);
                                int PtNr = blref.GetDirPointNumber(acTrans);
                                if (PtNr >= 1 && PtNr <= 12)
                                {
                                    string PipeGUID = dirps[j].PipeGUID;
                                    if (NetworkPolylines.ContainsKey(PipeGUID))
                                    {
                                        dirps[j].PipeObjectId = NetworkPolylines[PipeGUID];
                                        myDirPoints[PtNr - 1] = dirps[j];
                                    }
                                }
                                toBeRemoved.Add(dirps[j]);
                            }
                        }

                        foreach (DirPoint2020 dp in toBeRemoved) dirps.Remove(dp);
                    }
                }
            }

            return myDirPoints;
        }
        /// <summary>
        /// Returns ObjectId.Null when no cover was registered for the GUID.
        /// </summary>
        public ObjectId GetCardWellCover(string cardGUID)
        {
            if (WellCovers.ContainsKey(cardGUID)) return WellCovers[cardGUID];
            else return ObjectId.Null;
        }
        #region SameCardLinkGUIDs (2.4.16) CARD LinkGUID must point to one Card

        /// <summary>
        /// True only for a GUID that was found on two or more card blocks during the scan.
        /// </summary>
        public bool HasSameCardLinkGuid(string LinkGUID)
        {
            return SameCardLinkGUIDs.Contains(LinkGUID);
        }

        #endregion

        /// <summary>
        /// Lists identity points of line-object codes whose GUID is empty or does not occur on any
        /// line entity. It reads the current lists, so points already taken out by GetIdPoints2020
        /// are not reported.
        /// </summary>
        public ObjectIdCollection GetOrphanLineObjectIdPoints2020()
        {
            ObjectIdCollection toReturnObjsIds = new ObjectIdCollection();
            foreach (string code in MyCommands.DataSet.TIO.LineObjectIdPointNamesList)
            {
                if (GKTR2020IdPoints.ContainsKey(code))
                {
                    foreach (IdPoint2020 oip in GKTR2020IdPoints[code])
                    {
                        // LinkGUIDs is filled only by the constructor, so GUIDs written later by
                        // GetIdPoints2020 are not in it.
                        if(oip.LinkGUID.Length <= 0 || !LinkGUIDs.Contains(oip.LinkGUID)) toReturnObjsIds.Add(oip.ObjectId);
                    }
                }
            }
            return toReturnObjsIds;
        }

        #endregion

        #region  === Public Properties ===
        /// <summary>
        /// Identity points by block code. Public and settable; the Get methods shrink these lists
        /// as they match.
        /// </summary>
        public Dictionary<string, List<IdPoint2020>> GKTR2020IdPoints { get; set; }
        public Dictionary<string, ObjectIdCollection> LineObjects { get; set; }


        /// <summary>
        /// Texts by Linetype, direction points by block code, covers and network polylines by link
        /// GUID.
        /// </summary>
        private Dictionary<string, List<Annotation2014>> GKTR2014Annotations { get; set; }
        private Dictionary<string, List<DirPoint2020>> GKTR2020DirPoints { get; set; }
        private Dictionary<string, ObjectId> WellCovers { get; set; }
        private Dictionary<string, ObjectId> NetworkPolylines { get; set; }

        /// <summary>
        /// GUIDs of line entities with a TIO row, and the subset seen more than once.
        /// </summary>
        private HashSet<string> SameLinkGUIDs { get; set; }
        private HashSet<string> LinkGUIDs { get; set; }
        /// <summary>
        /// Card block GUIDs, and the subset seen on more than one card.
        /// </summary>
        private HashSet<string> CardLinkGUIDs { get; set; }
        private HashSet<string> SameCardLinkGUIDs { get; set; }

        #endregion
    }
}
