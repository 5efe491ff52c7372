/*
 * Reads the active drawing's model space once and indexes the block references, texts, polylines,
 * multilines and hatches that carry link GUIDs, grouped by code and by GUID. Later lookups use
 * these indexes to pair a line, area or card with its identification points, direction points,
 * text annotations, cover block and pipe polyline. The Get methods match mostly by the stored link
 * GUID (identification points also by position) and usually remove what they return, so a point is
 * handed out only once and repeated queries see only what earlier ones left. DirPoint2020.SyncCard
 * copies altitude, material and diameter values between a card's XDATA dictionary and a direction
 * point with its pipe, in either direction. The nested classes compare by ObjectId only.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Geometry;

namespace SkaiTopas
{
    /// <summary>
    /// Klasė savybėms, antraštėms ir identifikaciniams taškams iš brėžinio
    /// </summary>
    public class IdPointsAnnotations
    {
        //pagalbiniai objektai dirbti tik su 2020 taškais ir antraštėm
        //2020 koordinačių taškai
        public Dictionary<string, List<IdPoint2020>> GKTR2020IdPoints { get; set; }
        //2020 kryptiniai taškai
        private Dictionary<string, List<DirPoint2020>> GKTR2020DirPoints { get; set; }
        //visi ne kryptiniai tinklo taškų linijos/plotų ObjectId. Raktas OBJECTID_STRING.
        public Dictionary<string, ObjectIdCollection> LineObjects { get; set; }
        //antraštės esančios gedimų taškuose pagal Id. Raktas taško LinkGUID.
        private Dictionary<string, ObjectId> WellCovers { get; set; }
        //žymėjimų polilinijos pagal LinkGUID 
        private Dictionary<string, ObjectId> NetworkPolylines { get; set; } 
        //2014 antraštės
        private Dictionary<string, List<Annotation2014>> GKTR2014Annotations { get; set; }
		//Visi 2020 identifikaciniai taškai, kurie yra linijose
		private HashSet<string> SameLinkGUIDs { get; set; }
        //Visi 2020 identifikaciniai taškai, kurie yra ant linijų
        private HashSet<string> LinkGUIDs { get; set; }
        //Visi 2020 identifikaciniai taškai, kurie yra ant plotų
        private HashSet<string> CardLinkGUIDs { get; set; }
        //identifikaciniai taškai, kurie yra ant plotų ir kurie kartojasi
        private HashSet<string> SameCardLinkGUIDs { get; set; }

        /// <summary>
        /// Builds every index in a single pass over model space, so the object reflects the drawing
        /// only as it was at construction. Each entity is dispatched on its DXF class name, and
        /// only the handled kinds are opened. Any other kind is skipped.
        /// </summary>
        public IdPointsAnnotations()
        {
            // All collections are created before the scan because the loop adds into them straight
            // away.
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
            //paimtos visos antraštės ir 2020 taškai is brėžinio
            Document act_Doc = Application.DocumentManager.MdiActiveDocument;
            // The scan is done inside one transaction, which is committed at the end.
            Database acCurDb = act_Doc.Database;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                //Open the Block table for read
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Open the Block table record Model space for read
                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                string dxfname;
                string code;
                string linkguid;
                // The DXF name is read from the ObjectId's class, so entities of unhandled kinds
                // are never opened.
                foreach (ObjectId ent in acBlkTblRec)
                {
                    dxfname = ent.ObjectClass.DxfName;
                    switch (dxfname)
                    {
                        case "INSERT":
                            BlockReference acEnt = acTrans.GetObject(ent, OpenMode.ForRead) as BlockReference;
                            // The block's origin name is checked against the name lists in a fixed
                            // order: identification points, then direction points, then covers,
                            // then cards. A name found in several lists only reaches the first
                            // matching branch.
                            code = acEnt.OriginName();
                            linkguid = acEnt.GetLinkGuidGKTR2020(acTrans);
                            // Identification points are kept even when their link GUID is empty,
                            // because GetIdPoints2020 can still match them later by position.
                            if (MyCommands.DataSet.TIO.IdPointNamesList.Contains(code))
                            {
                                //identifikacinis taškas 
                                IdPoint2020 idpoint = new IdPoint2020(ent, linkguid);
                                if (!GKTR2020IdPoints.ContainsKey(code))
                                {
                                    GKTR2020IdPoints.Add(code, new List<IdPoint2020>());
                                }
                                GKTR2020IdPoints[code].Add(idpoint);
                            }
                            else if (MyCommands.DataSet.TIO.DirPointNamesList.Contains(code))
                            {
                                //kryptinis taškas
                                string pipelinkguid = acEnt.GetDirPointPipeLinkGuidGKTR2020(acTrans);
                                // A direction point stores its own link GUID as the card GUID plus
                                // the GUID of the pipe it refers to. The pipe's ObjectId is filled
                                // in later by GetDirPoints2020.
                                DirPoint2020 dirpoint = new DirPoint2020(ent, linkguid, pipelinkguid);
                                if (!GKTR2020DirPoints.ContainsKey(code))
                                {
                                    GKTR2020DirPoints.Add(code, new List<DirPoint2020>());
                                }
                                GKTR2020DirPoints[code].Add(dirpoint);
                            }
                            else if (MyCommands.DataSet.TIO.CoverNamesList.Contains(code))
                            {
                                //gedimo antraštė
                                if (linkguid.Length > 0 && !WellCovers.ContainsKey(linkguid))
                                {
                                    WellCovers.Add(linkguid, ent);
                                }
                            }
                            else if (MyCommands.DataSet.TIO.CardNamesList.Contains(code)) //bloko identifikacinis žymėjimas
                            {
                                // The first card with a given GUID goes into CardLinkGUIDs; any
                                // further card with that GUID marks it in SameCardLinkGUIDs. For
                                // example, three cards with GUID g leave g in both sets once.
                                if (!CardLinkGUIDs.Contains(linkguid))
                                {
                                    CardLinkGUIDs.Add(linkguid);
                                }
                                else
                                {
                                    SameCardLinkGUIDs.Add(linkguid);
                                }
                            }
                            break;
                        // Texts are grouped by their linetype name rather than by a TIO code.
                        // GetAnnotations2014 must therefore be called with that linetype string as
                        // its code.
                        case "TEXT":
                            DBText acEntTxt = acTrans.GetObject(ent, OpenMode.ForRead) as DBText;
                            code = acEntTxt.Linetype;
                            linkguid = acEntTxt.GetLinkGuidGKTR2014(acTrans);
                            Annotation2014 annotation = new Annotation2014(ent, linkguid, acEntTxt.TextStyleName);
                            if (!GKTR2014Annotations.ContainsKey(code))
                            {
                                GKTR2014Annotations.Add(code, new List<Annotation2014>());
                            }
                            GKTR2014Annotations[code].Add(annotation);
                            break;
						case "LWPOLYLINE":
						case "MLINE":
						case "HATCH":
							//paimami tik TIO linijų ir plotų grupės kodai ir jų kodų sąrašai
							SkaiTopasDataSet.TIO_Row tiorow = ent.GetTIOrow(acTrans);
							// Only lines, multilines and hatches that resolve to a TIO row are
							// recorded. All others are ignored.
							if (tiorow != null)
							{
								Entity acEntLine = acTrans.GetObject(ent, OpenMode.ForRead) as Entity;
								linkguid = acEntLine.GetLinkGuidGKTR2020(acTrans);
								code = tiorow.Kodas;
								// Every recorded entity is added to LineObjects under its TIO
								// code, whether or not it has a GUID. The GUID only decides the
								// extra bookkeeping below.
								if (!LineObjects.ContainsKey(code))
								{
									LineObjects.Add(code, new ObjectIdCollection());
								}
								if (linkguid.Length > 0)
								{
									// Entities whose code starts with "3" and that have a GUID
									// also become the pipe lookup for direction points. This
									// applies to hatches and multilines as well as polylines. When
									// the GUID repeats, the first one wins.
									if (code.StartsWith("3"))
									{
										if (!NetworkPolylines.ContainsKey(linkguid))
										{
											NetworkPolylines.Add(linkguid, ent);
										}
									}
									//pridedamas linijos/plotų sąrašas
									LineObjects[code].Add(ent);
									//Tikriname, ar šis identifikacinis taškas jau yra kažkuriame 2020 taške. Jei taip, tai reiškia, kad vamzdis kertasi sau, kas yra blogai. Reikia naikinti.
									if (!LinkGUIDs.Contains(linkguid))
									{
										LinkGUIDs.Add(linkguid);
									}
									else
									{
										// The first line or area with a GUID puts it in LinkGUIDs;
										// a second one with the same GUID marks it in
										// SameLinkGUIDs. GetIdPoints2020 treats a marked GUID as
										// unusable for matching.
										SameLinkGUIDs.Add(linkguid);
									}
								}
								else
								{
									//pridedamas linijos/plotų sąrašas
									LineObjects[code].Add(ent);
								}
							}
							break;
                    }
                }
                // The scan itself changes nothing in the drawing.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Gaunamas 2014 antraščių sąrašas pagal kodą
        /// </summary>
        /// <param name="code"></param>
        /// <param name="ent"></param>
        /// <param name="acTrans"></param>
        /// <returns></returns>
        public List<Annotation2014> GetAnnotations2014(string code, Entity ent, Transaction acTrans)
        {
            // Returns the annotations filed under code whose LinkGUID equals the entity's 2014
            // link GUID and removes them from the index. An unknown code or an empty entity GUID
            // gives an empty list and removes nothing.
            List<Annotation2014> list = new List<Annotation2014>();
            if (GKTR2014Annotations.ContainsKey(code))
            {
                List<Annotation2014> annotationList2014 = GKTR2014Annotations[code];
                // Matches are gathered into a separate list and removed after the loop, because
                // removing while indexing forward would skip the element after each removal.
                List<Annotation2014> delList = new List<Annotation2014>();
                string linkguid = ent.GetLinkGuidGKTR2014(acTrans);
                if (linkguid.Length > 0)
                {
                    for (int i = 0; i < annotationList2014.Count; i++)
                    {
                        if (annotationList2014[i].LinkGUID == linkguid)
                        {
                            list.Add(annotationList2014[i]);
                            delList.Add(annotationList2014[i]);
                        }
                    }
                    foreach (Annotation2014 annotation in delList)
                    {
                        annotationList2014.Remove(annotation);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Gaunamas 2020 identifikacinių taškų sąrašas pagal kodą
        /// </summary>
        /// <param name="code"></param>
        /// <param name="ent"></param>
        /// <param name="acTrans"></param>
        /// <returns></returns>
        public List<IdPoint2020> GetIdPoints2020(string code, Entity ent, Transaction acTrans, bool RemoveFromInternalDictionary = true)
        {
            // Finds identification points in two stages: first by an equal link GUID, then by
            // testing whether each point's block position lies on the entity. Points found only by
            // position get the entity's GUID written to them, so the next run finds them in the
            // first stage. Matches are removed from the index unless RemoveFromInternalDictionary
            // is false.
            List<IdPoint2020> list = new List<IdPoint2020>();
            //gaunam objekto LinkGUID ir tikrinam, 
            string linkguid = ent.GetLinkGuidGKTR2020(acTrans);
			//jei linijoje yra toks GUID -ai reiškia, linija kertasi sau ir ją reikia naikinti
			//tokiu būdu bus pašalintas ir identifikacinis taškas
			if (SameLinkGUIDs.Contains(linkguid))
			{
				// A GUID shared by several lines is consumed by the first call that sees it, and
				// that entity is treated as having no GUID. It then gets a fresh GUID below and is
				// matched by position only. A later entity still carrying the old GUID finds the
				// mark gone and matches by GUID again.
				SameLinkGUIDs.Remove(linkguid);
				linkguid = "";
			}
            //ciklo metu nuo idpoints nuimami identifikaciniai taškai, kurie paimti, kad nekartotis,
            if (GKTR2020IdPoints.ContainsKey(code))
            {
                // The list is the live one held in the dictionary, so removals at the end affect
                // every later call.
                List<IdPoint2020> idpoints = GKTR2020IdPoints[code];
                List<IdPoint2020> delItemList = new List<IdPoint2020>();
                //pirma ieskomas idpoints su tuo paciu linkguid kaip ir objektas
                if (linkguid.Length > 0)
                {
                    // GUID matches are taken without any position check.
                    for (int i = 0; i < idpoints.Count; i++)
                    {
                        if (idpoints[i].LinkGUID == linkguid)
                        {
                            list.Add(idpoints[i]);
                            if (RemoveFromInternalDictionary)
                            {
                                delItemList.Add(idpoints[i]);
                            }
                        }
                    }
                }
                else
                {
                    //sukuriamas linkguid naujam identifikaciniam taškui
                    linkguid = Guid.NewGuid().ToString("N");
                    // The new GUID is stored on the line or area only when the code has points in
                    // the index. With an unknown code, nothing is written. Format "N" gives 32 hex
                    // digits without hyphens.
                    ent.SaveLinkGuidGKTR2020(acTrans, linkguid);
                }
                //paskui ieškomi likusieji idpoints, kurie yra ant linijos ir kurių nesurado pagal linkguid
                for (int i = 0; i < idpoints.Count; i++)
                {
                    // The position test covers every point under the code, including the ones
                    // already matched by GUID; list.Contains skips those, because equality is by
                    // ObjectId. For an entity kind other than the three cases, contains stays
                    // false, so only GUID matches are returned.
                    BlockReference acEnt = acTrans.GetObject(idpoints[i].ObjectId, OpenMode.ForRead) as BlockReference;
                    Point3d idPointPosition = acEnt.Position;
                    bool contains = false;
                    ObjectId objid = ent.ObjectId;
                    switch (objid.ObjectClass.DxfName)
                    {
                        case "LWPOLYLINE":
                            contains = idPointPosition.IsOnPolyline(ent as Polyline, MyConstants.TopologyTolerance);
                            break;
                        case "MLINE":
                            contains = idPointPosition.IsOnMultiLine(ent as Mline, MyConstants.TopologyTolerance);
                            break;
                        case "HATCH":
                            // Hatches use the separate IDpointTolerance, while lines and
                            // multilines use TopologyTolerance.
                            contains = idPointPosition.IsOnHatch(ent as Hatch, MyConstants.IDpointTolerance);
                            break;
                    }
                    if (contains && !list.Contains(idpoints[i]))
                    {
                        list.Add(idpoints[i]);
                        //prisegamas linkguid prie identifikacinio taško, kad kitąkart būtų geriau surandama
                        acEnt.SaveLinkGuidGKTR2020(acTrans, linkguid);
                        // With RemoveFromInternalDictionary false, points stay available to later
                        // calls, but the position matches still get the GUID written.
                        if (RemoveFromInternalDictionary)
                        {
                            delItemList.Add(idpoints[i]);
                        }
                    }
                }
                //iš bendro sąrašo pašalinami jau gauti taškai
                foreach (IdPoint2020 delItem in delItemList)
                {
                    // Removal relies on ObjectId equality, so it takes out the exact entries
                    // matched above.
                    idpoints.Remove(delItem);
                }
            }
            return list;
        }

        /// <summary>
        /// Pridamas identifikacinis taškas prie bendro sąrašo
        /// </summary>
        /// <param name="code"></param>
        /// <param name="objectid"></param>
        /// <param name="linkguid"></param>
        public void AddIdPoint2020(string code, ObjectId objectid, string linkguid)
        {
            // Registers a point created after construction, so later GetIdPoints2020 and
            // GetOrphanLineObjectIdPoints2020 calls can see it. There is no duplicate check.
            if (!GKTR2020IdPoints.ContainsKey(code))
            {
                GKTR2020IdPoints.Add(code, new List<IdPoint2020>());
            }
            GKTR2020IdPoints[code].Add(new IdPoint2020(objectid, linkguid));
        }

		/// <summary>
		/// Gaunami 2020 kyptiniai taškai
		/// </summary>
		/// <param name="code"></param>
		/// <param name="ent"></param>
		/// <param name="acTrans"></param>
		/// <returns></returns>
		public DirPoint2020[] GetDirPoints2020(string code, Entity ent, Transaction acTrans)
        {
            // Returns 12 slots indexed by the point's direction number minus one. For example,
            // number 3 lands at index 2. Slots without a point stay null, and a later point with
            // the same number overwrites an earlier one.
            DirPoint2020[] dirpoint2020array = new DirPoint2020[12];
            if (GKTR2020DirPoints.ContainsKey(code))
            {
                List<DirPoint2020> dirpointslist = GKTR2020DirPoints[code];
                List<DirPoint2020> delItemList = new List<DirPoint2020>();
                //pirma ieskomas idpoints su tuo paciu linkguid kaip ir objektas
                string linkguid = ent.GetLinkGuidGKTR2020(acTrans);
                // An entity without a GUID matches nothing, and no points are removed.
                if (linkguid.Length > 0)
                {
                    for (int i = 0; i < dirpointslist.Count; i++)
                    {
                        if (dirpointslist[i].CardGUID == linkguid)
                        {
                            BlockReference acEnt = acTrans.GetObject(dirpointslist[i].ObjectId, OpenMode.ForRead) as BlockReference;
                            int rotation = acEnt.GetDirPointNumber(acTrans);
                            // A number outside 1 to 12, or a pipe GUID missing from
                            // NetworkPolylines, keeps the point out of the array.
                            if (rotation >= 1 && rotation <= 12)
                            {
                                string pipeLinkGuid = dirpointslist[i].PipeGUID;
                                //bendru guid žemėlapyje, kurie susiejami su šiuo GUID, nėra
                                if (NetworkPolylines.ContainsKey(pipeLinkGuid))
                                {
                                    dirpointslist[i].PipeObjectId = NetworkPolylines[pipeLinkGuid];
                                    dirpoint2020array[rotation-1] = dirpointslist[i];
                                }
                            }
                            // Every point whose card GUID matched is removed, even when it was not
                            // placed in the array. A second call for the same card therefore
                            // returns nothing for it.
                            delItemList.Add(dirpointslist[i]);
                        }
                    }
                }
                //iš bendro sąrašo pašalinami jau gauti taškai
                foreach (DirPoint2020 delItem in delItemList)
                {
                    dirpointslist.Remove(delItem);
                }
            }
            return dirpoint2020array;
        }

        /// <summary>
        /// Gaunami 2020 kyptiniai taškai
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="acTrans"></param>
        /// <returns></returns>
        public DirPoint2020[] GetDirPoints2020(Entity ent, Transaction acTrans)
        {
            // Same matching as the code-specific overload, but run over the nine codes built in
            // the loop. For example, i = 1 gives "3155" and i = 9 gives "3955". All codes fill one
            // shared array, so a later code overwrites a slot filled by an earlier one.
            DirPoint2020[] dirpoint2020array = new DirPoint2020[12];
            //VDP esantys ant plotų, paimami visi
            string code = "";
            for (int i = 1; i <= 9; i++)
            {
                code = "3" + i.ToString() + "55";
                if (GKTR2020DirPoints.ContainsKey(code))
                {
                    List<DirPoint2020> dirpointslist = GKTR2020DirPoints[code];
                    List<DirPoint2020> delItemList = new List<DirPoint2020>();
                    //pirma ieskomas idpoints su tuo paciu linkguid kaip ir objektas
                    string linkguid = ent.GetLinkGuidGKTR2020(acTrans);
                    // The entity's GUID is read again for each code present. An empty GUID skips
                    // matching and removal for that code.
                    if (linkguid.Length > 0)
                    {
                        for (int j = 0; j < dirpointslist.Count; j++)
                        {
                            if (dirpointslist[j].CardGUID == linkguid)
                            {
                                BlockReference acEnt = acTrans.GetObject(dirpointslist[j].ObjectId, OpenMode.ForRead) as BlockReference;
                                int rotation = acEnt.GetDirPointNumber(acTrans);
                                if (rotation >= 1 && rotation <= 12)
                                {
                                    string pipeLinkGuid = dirpointslist[j].PipeGUID;
                                    //bendru guid žemėlapyje, kurie susiejami su šiuo GUID, nėra
                                    if (NetworkPolylines.ContainsKey(pipeLinkGuid))
                                    {
                                        dirpointslist[j].PipeObjectId = NetworkPolylines[pipeLinkGuid];
                                        // The array index is the direction number minus one, as in
                                        // the other overload.
                                        dirpoint2020array[rotation - 1] = dirpointslist[j];
                                    }
                                }
                                // Matched points are removed whether or not they were placed, so
                                // later calls for the same card do not see them again.
                                delItemList.Add(dirpointslist[j]);
                            }
                        }
                    }
                    //iš bendro sąrašo pašalinami jau gauti taškai
                    foreach (DirPoint2020 delItem in delItemList)
                    {
                        dirpointslist.Remove(delItem);
                    }
                }
            }
            return dirpoint2020array;
        }
        /// <summary>
        /// Gauna antraštę, kuri esanti gedimo taške ir susieta pagal guid
        /// </summary>
        /// <param name="cardGUID">Antraštės GUID, kad surastų, ant kurio gedimo taško yra</param>
        /// <returns></returns>
        public ObjectId GetCardWellCover(string cardGUID)
        {
            // Returns ObjectId.Null when no cover with this GUID was found during the scan.
            if (WellCovers.ContainsKey(cardGUID))
            {
                return WellCovers[cardGUID];
            }
            return ObjectId.Null;
        }

        /// <summary>
        /// True only when two or more card blocks carried this GUID during the scan.
        /// </summary>
        public bool HasSameCardLinkGuid(string LinkGUID)
        {
            return SameCardLinkGUIDs.Contains(LinkGUID);
        }

        /// <summary>
        /// Collects identification points under the line-point codes whose GUID is empty or was not
        /// seen on any line or area during the scan. The result reads the current index, so points
        /// already removed by GetIdPoints2020 are not reported, and points added by AddIdPoint2020
        /// are. LinkGUIDs itself is filled only by the constructor.
        /// </summary>
        public ObjectIdCollection GetOrphanLineObjectIdPoints2020()
        {
            ObjectIdCollection col = new ObjectIdCollection();
            foreach (string code in MyCommands.DataSet.TIO.LineObjectIdPointNamesList)
            {
                if (GKTR2020IdPoints.ContainsKey(code))
                {
                    foreach (IdPoint2020 pt in GKTR2020IdPoints[code])
                    {
                        if (pt.LinkGUID.Length <= 0 || !LinkGUIDs.Contains(pt.LinkGUID))
                        {
                            col.Add(pt.ObjectId);
                        }
                    }
                }
            }
            return col;
        }

        /// <summary>
        /// Pairs an identification block with its link GUID. Equality and hash use only the
        /// ObjectId, so List.Contains and Remove ignore the GUID.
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

            public override bool Equals(Object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                IdPoint2020 objAsIdPoint = obj as IdPoint2020;
                // Comparing with default goes through the overloaded operator, which returns false
                // for any non-null value and true for null, so it acts as the null check.
                if (objAsIdPoint == default(IdPoint2020))
                    return false;
                else
                    return Equals(objAsIdPoint);
            }
            public override int GetHashCode()
            {
                return ObjectId.GetHashCode();
            }
            public bool Equals(IdPoint2020 other)
            {
                if (other == default(IdPoint2020))
                    return false;
                return (this.ObjectId.Equals(other.ObjectId));
            }

            public static bool operator ==(IdPoint2020 obj1, IdPoint2020 obj2)
            {
                // The casts to object compare references, so these checks do not call this
                // operator again. The same holds for the two null checks below.
                if ((object)obj1 == (object)obj2)
                {
                    return true;
                }
                if ((object)obj1 == null)
                {
                    return false;
                }
                if ((object)obj2 == null)
                {
                    return false;
                }
                return obj1.Equals(obj2);
            }
            public static bool operator !=(IdPoint2020 obj1, IdPoint2020 obj2)
            {
                return !(obj1 == obj2);
            }
        }

        /// <summary>
        /// Holds a text annotation with its 2014 link GUID and text style name. Equality uses only
        /// the ObjectId, and the style name plays no part in any lookup here.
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

            public override bool Equals(Object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                Annotation2014 objAsNew = obj as Annotation2014;
                if (objAsNew == default(Annotation2014))
                    return false;
                else
                    return Equals(objAsNew);
            }
            public override int GetHashCode()
            {
                return ObjectId.GetHashCode();
            }
            public bool Equals(Annotation2014 other)
            {
                if (other == default(Annotation2014))
                    return false;
                return (this.ObjectId.Equals(other.ObjectId));
            }

            public static bool operator ==(Annotation2014 obj1, Annotation2014 obj2)
            {
                if ((object)obj1 == (object)obj2)
                {
                    return true;
                }
                if ((object)obj1 == null)
                {
                    return false;
                }
                if ((object)obj2 == null)
                {
                    return false;
                }
                return obj1.Equals(obj2);
            }
            public static bool operator !=(Annotation2014 obj1, Annotation2014 obj2)
            {
                return !(obj1 == obj2);
            }
        }

        /// <summary>
        /// Holds a direction block with its own GUID as CardGUID and the GUID of the pipe it points
        /// to. PipeObjectId starts as Null and is set by GetDirPoints2020 when the pipe GUID is
        /// known.
        /// </summary>
        public class DirPoint2020 : IEquatable<DirPoint2020>
        {
            public DirPoint2020(ObjectId objectid, string cardguid, string pipeguid)
            {
                ObjectId = objectid;
                CardGUID = cardguid;
                PipeGUID = pipeguid;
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

            public override bool Equals(Object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                DirPoint2020 idPointobjAsDirPoint = obj as DirPoint2020;
                if (idPointobjAsDirPoint == default(DirPoint2020))
                    return false;
                else
                    return Equals(idPointobjAsDirPoint);
            }
            public override int GetHashCode()
            {
                return ObjectId.GetHashCode();
            }
            public bool Equals(DirPoint2020 other)
            {
                if (other == default(DirPoint2020))
                    return false;
                return (this.ObjectId.Equals(other.ObjectId));
            }

            public static bool operator ==(DirPoint2020 obj1, DirPoint2020 obj2)
            {
                if ((object)obj1 == (object)obj2)
                {
                    return true;
                }
                if ((object)obj1 == null)
                {
                    return false;
                }
                if ((object)obj2 == null)
                {
                    return false;
                }
                return obj1.Equals(obj2);
            }
            public static bool operator !=(DirPoint2020 obj1, DirPoint2020 obj2)
            {
                return !(obj1 == obj2);
            }

            /// <summary>
            /// Copies values between the card's XDATA dictionary and this point and its pipe.
            /// DirectionToCard true writes the point's altitude and the pipe's material and
            /// diameters into the card. False writes them from the card back to the point and pipe.
            /// Card keys end with the point's "Imones_nr" value, so each direction point has its
            /// own set of card fields.
            /// </summary>
            public void SyncCard(Dictionary<string, string> CardXDATAValueCollection, Transaction acTrans, ref IdPointsAnnotations m_DwgIdPointsAnnotations, bool DirectionToCard = true)
            {
                TIOentity vdpEnt = new TIOentity(ObjectId, acTrans, ref m_DwgIdPointsAnnotations, null, true);
                string cardNrIm = vdpEnt.XDATAValueCollection["Imones_nr"];
                if (DirectionToCard)
                {
                    string vdpAltitude = vdpEnt.XDATAValueCollection["Altitude"];
                    string vdpReference = vdpEnt.XDATAValueCollection["Atskaita"];
                    if (vdpAltitude.Length > 0)
                    {
                        // The reference's last letter picks the card field. For example, nr "3"
                        // with reference "kbv" and altitude "12.5" sets card "H_vv3" to "12.5". A
                        // reference ending in neither letter writes nothing.
                        if (vdpReference.EndsWith("v"))
                        {
                            //pasiimamas aukštis atitinkamam rotaciniam taškui iš ploto
                            CardXDATAValueCollection["H_vv" + cardNrIm] = vdpAltitude;
                        }
                        else if (vdpReference.EndsWith("a"))
                        {
                            CardXDATAValueCollection["H_va" + cardNrIm] = vdpAltitude;
                        }
                    }
                }
                else
                {
                    // Both fields are cleared first, so when both card heights are empty the
                    // altitude stays empty. The reference still ends up as the default "vv".
                    vdpEnt.XDATAValueCollection["Altitude"] = "";
                    vdpEnt.XDATAValueCollection["Atskaita"] = "";
                    string h_vv = CardXDATAValueCollection["H_vv" + cardNrIm];
                    string h_va = CardXDATAValueCollection["H_va" + cardNrIm];
                    string reference = "vv";
                    string vdpKodas = "";
                    if (PipeObjectId != ObjectId.Null)
                    {
                        SkaiTopasDataSet.TIO_Row tiorow = PipeObjectId.GetTIOrow(acTrans);
                        if (tiorow != null)
                        {
                            vdpKodas = tiorow.Kodas;
                        }
                    }
                    // H_vv takes precedence over H_va; the H_va height is used only when H_vv is
                    // empty.
                    if (h_vv.Length > 0)
                    {
                        vdpEnt.XDATAValueCollection["Altitude"] = h_vv;
                        // The pipe code picks the reference: codes ending in "54" get "avv" (or
                        // "ava" below). The four listed codes get "kbv" for either height, and all
                        // others get "vv" or "va". Without a resolved pipe the code is empty, so
                        // the plain suffix applies.
                        if (vdpKodas.EndsWith("54"))
                        {
                            reference = "avv";
                        }
                        else if (vdpKodas == "3101" || vdpKodas == "3102" || vdpKodas == "3108" || vdpKodas == "3801")
                        {
                            reference = "kbv";
                        }
                        else
                        {
                            reference = "vv";
                        }
                    }
                    else if (h_va.Length > 0)
                    {
                        vdpEnt.XDATAValueCollection["Altitude"] = h_va;
                        if (vdpKodas.EndsWith("54"))
                        {
                            reference = "ava";
                        }
                        else if (vdpKodas == "3101" || vdpKodas == "3102" || vdpKodas == "3108" || vdpKodas == "3801")
                        {
                            reference = "kbv";
                        }
                        else
                        {
                            reference = "va";
                        }
                    }
                    vdpEnt.XDATAValueCollection["Atskaita"] = reference;
                    // Only the card-to-point direction writes the point back; the other direction
                    // just reads it.
                    vdpEnt.Renew(false);
                }
                if (PipeObjectId != ObjectId.Null)
                {
                    // The pipe is handled only when GetDirPoints2020 resolved PipeObjectId;
                    // otherwise no material or diameter fields are touched. Both diameters are
                    // optional and default to empty.
                    TIOentity vamzdisEnt = new TIOentity(PipeObjectId, acTrans, ref m_DwgIdPointsAnnotations, null, false);
                    string diamid = "";
                    string diamiss = "";
                    if (vamzdisEnt.XDATAValueCollection.ContainsKey("Diam_vid")) { diamid = vamzdisEnt.XDATAValueCollection["Diam_vid"]; }
                    if (vamzdisEnt.XDATAValueCollection.ContainsKey("Diam_isor")) { diamiss = vamzdisEnt.XDATAValueCollection["Diam_isor"]; }
                    string kiekis = vamzdisEnt.XDATAValueCollection["Kiekis"];
                    if (DirectionToCard)
                    {
                        string vamzdisMaterial = vamzdisEnt.XDATAValueCollection["Medziaga"];
                        CardXDATAValueCollection["Medz" + cardNrIm] = vamzdisMaterial;
                        // Each card diameter combines a pipe diameter with the pipe quantity
                        // through MyFunctions.CardDiameter.
                        CardXDATAValueCollection["Diam_v" + cardNrIm] = MyFunctions.CardDiameter(diamid, kiekis);
                        CardXDATAValueCollection["Diam_i" + cardNrIm] = MyFunctions.CardDiameter(diamiss, kiekis);
                    }
                    else
                    {
                        vamzdisEnt.XDATAValueCollection["Medziaga"] = CardXDATAValueCollection["Medz" + cardNrIm];
                        // Each card diameter is split back into a diameter and a quantity. The
                        // quantity from the inner diameter wins, and the outer one is used only
                        // when the inner gives none. When both are empty, Kiekis keeps its value.
                        MyFunctions.PipeDiameterQuantity(CardXDATAValueCollection["Diam_v" + cardNrIm], out diamid, out kiekis);
                        vamzdisEnt.XDATAValueCollection["Diam_vid"] = diamid;
                        string kiekiss;
                        MyFunctions.PipeDiameterQuantity(CardXDATAValueCollection["Diam_i" + cardNrIm], out diamiss, out kiekiss);
                        vamzdisEnt.XDATAValueCollection["Diam_isor"] = diamiss;
                        if (kiekis.Length > 0)
                        {
                            vamzdisEnt.XDATAValueCollection["Kiekis"] = kiekis;
                        }
                        else if (kiekiss.Length > 0)
                        {
                            vamzdisEnt.XDATAValueCollection["Kiekis"] = kiekiss;
                        }
                        vamzdisEnt.Renew(false);
                    }
                }
            }
        }
    }
}
