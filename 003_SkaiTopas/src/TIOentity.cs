/*
 * Classifies one drawing entity (point block, polyline, multiline or text) against a TIO row and
 * rebuilds it in the 2020 form. The constructor opens the entity, finds its row and collects
 * property values from 2020 attributes, 2020 XData, 2014 XData and 2014 texts into
 * XDATAValueCollection and AttributesVisibilityCollection. UpdateCreateObjectData and Renew then
 * write that state back: linetype, color, elevation, XData and the identification point blocks
 * linked by a shared link GUID. The constructor, the rewriting methods and any nested cover
 * TIOentity all work inside the one transaction passed in, and they share the IdPointsAnnotations
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace SkaiTopas
{
	/// <summary>
	/// Holds one entity's classification state from the constructor until a rewriting method is
	/// called, and uses the caller's transaction for every read and write.
	/// </summary>
	public class TIOentity
	{
		/// <summary>
		/// Database of the wrapped entity, used for the block, linetype and Ltscale lookups.
		/// </summary>
		private Database m_acCurDb;
		/// <summary>
		/// Caller's transaction; every object opened here is read or changed through it.
		/// </summary>
		private Transaction m_acTrans;

		private ObjectId m_EntId;
		private string m_Code;
		/// <summary>
		/// Opened ForRead in the constructor; the write methods call UpgradeOpen before they change
		/// it.
		/// </summary>
		private Entity m_Ent;

		/// <summary>
		/// Null when no row was passed and none was found; then the constructor sets up no
		/// collections.
		/// </summary>
		private SkaiTopasDataSet.TIO_Row m_TIOrow;

		/// <summary>
		/// Shared registry of the drawing's identification points and annotations; new id blocks
		/// are registered in it, and points are removed from it while it is queried.
		/// </summary>
		private IdPointsAnnotations m_DwgIdPointsAnnotations;

		/// <summary>
		/// Id point blocks linked to a non-block entity; this stays null for block references.
		/// </summary>
		private List<IdPointsAnnotations.IdPoint2020> m_IdPoints2020;
		/// <summary>
		/// 2014-format texts found for a non-block entity; this stays null for block references, so
		/// every use checks m_EntIsBlockRef first.
		/// </summary>
		private List<IdPointsAnnotations.Annotation2014> m_Texts2014;
		/// <summary>
		/// Position, rotation and scale taken from the 2014 texts with the four listed styles, used
		/// to place new id blocks when no 2020 id points exist.
		/// </summary>
		private List<IdBlockRefGeometry> m_IdBlockRefsGeometryList;

		/// <summary>
		/// Attribute text found on 2020 attributes, keyed by property name; null means the
		/// attribute was not found, which sends the XData loop to other sources.
		/// </summary>
		private Dictionary<string, string> m_InitialAttribRefValues2020;
		/// <summary>
		/// Values read from 2014-named attributes or from a 2014 card, stored under the matching
		/// 2020 property name; null means nothing was found.
		/// </summary>
		private Dictionary<string, string> m_InitialAttribRefValues2020by2014;

		/// <summary>
		/// Per-property attribute visibility later passed to FillAttribRefValues2020.
		/// </summary>
		public Dictionary<string, bool> AttributesVisibilityCollection { get; set; }
		/// <summary>
		/// Property values that are written to XData and attributes; filled once in the constructor
		/// and adjusted by Renew.
		/// </summary>
		public Dictionary<string, string> XDATAValueCollection { get; set; }

		public string Title { get; }
		/// <summary>
		/// Set only when a layout named by the card number exists; Renew then renames that layout
		/// and refills its card block.
		/// </summary>
		public ObjectId KorteleLayoutId { get; set; }
		public string KorteleLayoutName { get; set; }

		private readonly bool m_EntIsBlockRef;
		private readonly bool m_IsKortele;
		private readonly bool m_isText;
		private readonly bool m_isPolyline;

		/// <summary>
		/// Empty when the entity has no saved link GUID; InitializeLinkGUID fills it.
		/// </summary>
		private string m_LinkGUID;

		public string Code
		{
			get
			{ return m_Code; }
		}

		public SkaiTopasDataSet.TIO_Row TIOrow
		{
			get
			{ return m_TIOrow; }
		}

		/// <summary>
		/// Direction points of a card entity, synced from XDATAValueCollection; entries may be null
		/// and are skipped.
		/// </summary>
		public IdPointsAnnotations.DirPoint2020[] KorteleDirPoints { get; set; }

		/// <summary>
		/// Cover block found through this card's link GUID; its Altitude is read in the constructor
		/// and written back in Renew.
		/// </summary>
		public ObjectId WellCoverObjectId { get; set; }
		public bool HasWellCover { get; set; }

		public string LinkGUID
		{
			get
			{ return m_LinkGUID; }
		}
		public List<IdPointsAnnotations.IdPoint2020> IdPoints2020
		{
			get { return m_IdPoints2020; }
		}

		#region "Constructor"
		/// <summary>
		/// Without a given TIOrow, the row is looked up from the entity. The entity type is taken
		/// from the DXF class name before the object is opened, and the readonly flags can only be
		/// set here.
		/// </summary>
		public TIOentity(
			ObjectId entId,
			Transaction acTrans,
			ref IdPointsAnnotations DwgIdPointsAnnotations,
			SkaiTopasDataSet.TIO_Row TIOrow = null,
			bool RemoveIdPointsFromDictionary = true)
		{
			m_LinkGUID = "";
			m_acTrans = acTrans;
			m_EntId = entId;
			m_EntIsBlockRef = (m_EntId.ObjectClass.DxfName == "INSERT");
			m_isText = (m_EntId.ObjectClass.DxfName == "TEXT");
			m_isPolyline = (m_EntId.ObjectClass.DxfName == "LWPOLYLINE");
			m_Ent = (Entity)m_acTrans.GetObject(m_EntId, OpenMode.ForRead);
			KorteleLayoutId = ObjectId.Null;
			KorteleLayoutName = "";
			HasWellCover = false;

			// A row passed by the caller takes priority over the lookup.
			if (TIOrow != null)
			{ m_TIOrow = TIOrow; }
			else
			{ m_TIOrow = MyExtensions.GetTIOrow(m_Ent, m_acTrans); }

			m_acCurDb = m_Ent.Database;

			// All further setup needs a row; without one, the collections stay null and Title
			// stays unset.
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

				// Read here so the card branch below can find the well cover by this GUID.
				m_LinkGUID = MyExtensions.GetLinkGuidGKTR2020(m_Ent, m_acTrans);

				// Must be set before FillAttributesCollections, which reads it for the 2014 card
				// fallback.
				m_IsKortele = m_TIOrow.IsKortele;

				// Names in SavybiuSarasas must be unique, since Add throws on a duplicate. Every
				// name is seeded with null so a later null check can tell "not found" from an
				// empty value.
				foreach (string attribName in m_TIOrow.SavybiuSarasas)
				{
					// inicializuojama: pagal nutylėjimą rodomi visi atributai, išskyrus KODAS
					if (attribName == "KODAS") // sitas atributas visada išjungiamas
					{
						AttributesVisibilityCollection.Add(attribName, false);
					}
					else
					{
						AttributesVisibilityCollection.Add(attribName, true);
					}

					m_InitialAttribRefValues2020.Add(attribName, null);
					m_InitialAttribRefValues2020by2014.Add(attribName, null);
				}

				// A block reference carries its own attributes; other entities borrow the
				// attributes of their first linked id point.
				if (m_EntIsBlockRef)
				{
					FillAttributesCollections((BlockReference)m_Ent);
				}
				else
				{
					// atrenkame objektą 2020 format taškus (jei yra), filtruojame tik su atitinkamu kodu
					m_IdPoints2020 = m_DwgIdPointsAnnotations.GetIdPoints2020(m_Code, m_Ent, m_acTrans, RemoveIdPointsFromDictionary);
					// With several id points, only the first one sets the visibility and the
					// initial values.
					if (m_IdPoints2020.Count > 0)
					{
						// jei radome, imame atributų kolekcijas iš pirmojo taško
						BlockReference Blk = (BlockReference)acTrans.GetObject(m_IdPoints2020[0].ObjectId, OpenMode.ForRead);
						FillAttributesCollections(Blk);
					}

					// atrenkame objektą 2014 format tekstus (jei yra), filtruojame tik su atitinkamu kodu
					m_Texts2014 = m_DwgIdPointsAnnotations.GetAnnotations2014(m_Code, m_Ent, m_acTrans);

					// When any 2014 text exists, everything is hidden first, and the loop below
					// shows only the properties that have a matching text style.
					if (m_Texts2014.Count > 0)
					{
						foreach (string attribName in m_TIOrow.SavybiuSarasas) // visada išjungiame 2014 atributus
						{
							AttributesVisibilityCollection[attribName] = false;
						}
					}
					foreach (IdPointsAnnotations.Annotation2014 ann in m_Texts2014)
					{
						// Only texts with these four styles give a position for a future id block;
						// it is moved onto the entity with GetIdBlockRefPosition.
						if (ann.TextStyleName == "MEDZIAGA" || ann.TextStyleName == "ITAMPA" ||
							ann.TextStyleName == "PAVADINIMAS" || ann.TextStyleName == "AUKSTIS")
						{
							DBText t20 = (DBText)m_acTrans.GetObject(ann.ObjectId, OpenMode.ForRead);
							IdBlockRefGeometry Geom = new IdBlockRefGeometry(t20);
							Point3d p = MyExtensions.GetIdBlockRefPosition(m_Ent, Geom.Position);
							Geom.Position = p;
							m_IdBlockRefsGeometryList.Add(Geom);
						}
						// The text style name is the 2014 property name; its mapped 2020 property
						// becomes visible.
						if (m_TIOrow.Savybes2014_2020.ContainsKey(ann.TextStyleName))
						{ AttributesVisibilityCollection[m_TIOrow.Savybes2014_2020[ann.TextStyleName]] = true; }
					}

				}

				// atrenkam iš objekto XDATA savybes
				if (m_TIOrow.Savybes != null)
				{
					// Declared outside the loop, so once one property falls back to 2014 data,
					// every later property in this pass also counts as converted.
					bool IsConvertedFrom2014 = false;
					foreach (SkaiTopasDataSet.TIOS_Row savybe in m_TIOrow.Savybes)
					{
						string propName = savybe.Pavadinimas;
						string propVal = "";

						// The priority is 2020 attribute value, then 2020 XData, then 2014 XData,
						// then a 2014-named attribute value. Each property name must also be in
						// SavybiuSarasas, or this indexer throws.
						if (m_InitialAttribRefValues2020[propName] != null)
						{ propVal = m_InitialAttribRefValues2020[propName]; }
						else
						{
							propVal = MyExtensions.GetXDataValueGKTR2020(m_Ent, propName);
							// The 2014 fallback is used only when the 2020 XData is empty and the
							// property has a 2014 name.
							if (propVal.Length == 0 && m_TIOrow.Savybes2020_2014.ContainsKey(propName))
							{
								// versijos 2014 teminiuose iš polilinijų atveju, duomenys gali būti 2014 formatu,
								// o ne 2020, tada konvertuojame pagal poreikį.

								IsConvertedFrom2014 = true;

								// bandome paimti 2020 savybę iš 2014
								string propName2014 = m_TIOrow.Savybes2020_2014[propName];
								propVal = MyExtensions.GetXDataValueGKTR2014(m_Ent, propName2014);

								if (propVal.Length == 0 && m_InitialAttribRefValues2020by2014[propName] != null)
								{
									// tikriname ar 2020 bloko atributas gali turėti formatuotą tokia pačia verte kaip 2014?
									propVal = m_InitialAttribRefValues2020by2014[propName];
								}

								if (propVal.Length > 0)
								{
									// konvertuojame skersmenis iš mm į m, nes formatuojame konvertaciją iš versijos 2014
									if (savybe.ID == 227)
									{
										// The value must be invariant-culture text; for example,
										// "250" becomes 0.25 before AsString(2). Text that does
										// not parse is kept as it is.
										if (Double.TryParse(propVal, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out Double SkerV))
										{
											SkerV = SkerV / 1000;
											propVal = SkerV.AsString(2);
										}
									}

									// perskaičiuojame slėgį (x1000), nes formatuojame konvertaciją iš versijos 2014
									if (savybe.ID == 308)
									{
										// Example: "0.6" parses to 0.6 and becomes 600 before
										// AsString(0).
										if (Double.TryParse(propVal, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out Double BarV))
										{
											BarV = BarV * 1000;
											propVal = BarV.AsString(0);
										}
									}
								}
							}
						}

						// For property 314 on a converted entity, a non-empty SUV_ZIM 2014 value
						// is appended. For example, "A" and "B" give "A; B", and a lone "B" stays
						// "B". Kita_info is then shown.
						if (IsConvertedFrom2014 && savybe.ID == 314)
						{
							// versijos 2014 teminiuose iš polilinijų atveju,
							// savybė 314 (kita informacija) formuojama papildomai patikrinus XDATA iš 2014
							bool Has2014 = false;
							string propVal2014 = MyExtensions.GetXDataValueGKTR2014(m_Ent, "SUV_ZIM");
							if (propVal2014.Length > 0)
							{
								Has2014 = true;
								if (propVal.Length == 0)
								{ propVal = propVal2014; }
								else
								{ propVal = propVal + "; " + propVal2014; }
							}

							if (Has2014)
							{
								AttributesVisibilityCollection["Kita_info"] = true;
							}
						}
						else
						{
							// papildomai tikriname ar trūksta XDATA parametrų, kuriuos galima apskaiciuoti

							if ((m_Code == "2121" || m_Code == "2122") && propVal.Length == 0 && savybe.ID == 201) // elevation
							{ propVal = MyExtensions.AsString(((Polyline)m_Ent).Elevation, 2); }
							else if (savybe.ID == 402) // nomenklatura LKS-94 masteliu smulkesniais nei 1:5000
							{
								// Recomputed each time from the block position, whatever value was
								// read; this branch casts the entity to BlockReference.
								propVal = MyExtensions.Nomenklatura(((BlockReference)m_Ent).Position, 0.5, true);
							}
							else if (savybe.ID == 403 && propVal.Length == 0) // tinklo pavadinimas
							{
								// An empty network name is filled from the KTInklai row whose code
								// equals this entity's code.
								SkaiTopasDataSet.KTinklai_Row KTinklasRow = MyCommands.DataSet.KTInklai.FindByKodas(m_Code);
								propVal = KTinklasRow.Pavadinimas;
							}
							else if (savybe.ID == 437 || savybe.ID == 438 || savybe.ID == 439)
							{
								// atnaujina datos formatą į YYYY-MM-DD
								if (propVal.Length > 0 && (DateTime.TryParse(propVal, out DateTime ParsedDate)))
								{
									// The text is parsed with the current culture and rewritten as
									// year-month-day with a two-digit month and day; for example,
									// 5 March 2020 becomes "2020-03-05".
									propVal = ParsedDate.Year + "-" + ParsedDate.Month.ToString("D2") + "-" + ParsedDate.Day.ToString("D2");
								}
							}
						}

						// Converted values go through the row's 2014 correction; other values are
						// stored as they are. Add throws if a property name repeats.
						if (IsConvertedFrom2014)
						{
							XDATAValueCollection.Add(propName, savybe.PatikslintaReiksmeJeiGKTR2014(propVal));
						}
						else
						{
							XDATAValueCollection.Add(propName, propVal);
						}

						// A read-only property with an empty value gets its fixed value.
						if (savybe.TikSkaitymui && propVal.Length == 0) // fiksuotos reikšmės savybė
						{
							XDATAValueCollection[propName] = savybe.FiksuotaReiksme;
						}
					}

					// For converted card entities, a diameter in slot N is moved when material N
					// is one of the five listed codes. For example, Medz3 "bet" with Diam_i3
					// "0.50" gives Diam_i3 "" and Diam_v3 "0.50".
					if (IsConvertedFrom2014 && m_IsKortele)
					{
						// versijos 2014 teminiuose iš polilinijų atveju gali būti, kad neparašytas Medžiaga tipas
						// bet sugeneruotas skersmuo į v arba i, nustatant i pagal medžiagą - tada perskirstome

						for (int i = 1; i <= 12; i++)
						{
							string propMedz = "Medz" + i.ToString();
							string propDskI = "Diam_i" + i.ToString();
							string propDskV = "Diam_v" + i.ToString();
							// Keys Medz1..12, Diam_i1..12 and Diam_v1..12 must all exist in the
							// collection, or the indexer throws.
							string propMedzVal = XDATAValueCollection[propMedz];
							string propDskIVal = XDATAValueCollection[propDskI];

							if (propDskIVal.Length > 0)
							{
								if (propMedzVal == "ker" || propMedzVal == "ket" || propMedzVal == "bet" || propMedzVal == "glžb" || propMedzVal == "pln")
								{
									XDATAValueCollection[propDskI] = "";
									XDATAValueCollection[propDskV] = propDskIVal;
								}
							}
						}
					}
					else if (IsConvertedFrom2014)
					{
						// analogiškas patikrinimas kaip kortelių objektams, tik kitonišku konvertavimu
						if (XDATAValueCollection.ContainsKey("Medziaga") &&
							XDATAValueCollection.ContainsKey("Diam_isor") && XDATAValueCollection.ContainsKey("Diam_vid"))
						{
							// This is the same move for non-card entities: Diam_isor goes to
							// Diam_vid, and the visible attribute moves with the value.
							string propMedzVal = XDATAValueCollection["Medziaga"];
							string propDiamIsorVal = XDATAValueCollection["Diam_isor"];

							if (propDiamIsorVal.Length > 0)
							{
								if (propMedzVal == "ker" || propMedzVal == "ket" || propMedzVal == "bet" || propMedzVal == "glžb" || propMedzVal == "pln")
								{
									XDATAValueCollection["Diam_isor"] = "";
									XDATAValueCollection["Diam_vid"] = propDiamIsorVal;

									if (AttributesVisibilityCollection["Diam_isor"] == true)
									{
										AttributesVisibilityCollection["Diam_isor"] = false;
										AttributesVisibilityCollection["Diam_vid"] = true;
									}
								}
							}
						}
					}

					// objektai, kurie neturi informacijos kitu formatu - atjungiame visas
					if (IsConvertedFrom2014 && m_Texts2014 != null && m_Texts2014.Count == 0)
					{
						// A converted entity with no 2014 texts shows no attributes at all.
						foreach (string attribName in m_TIOrow.SavybiuSarasas) // visada išjungiame 2014 atributus
						{
							AttributesVisibilityCollection[attribName] = false;
						}
					}
				}

				// Card setup: it syncs the direction points, takes Altitude from the linked well
				// cover, and finds the card's layout.
				if (m_IsKortele)
				{
					// Kortelės parametrų nustatymas

					KorteleDirPoints = m_DwgIdPointsAnnotations.GetDirPoints2020(m_Ent, m_acTrans);

					// Passing true marks this as the sync done during construction, unlike the
					// sync done in Renew.
					foreach (IdPointsAnnotations.DirPoint2020 DirPoint in KorteleDirPoints)
					{
						if (DirPoint != null)
						{
							DirPoint.SyncCard(XDATAValueCollection, m_acTrans, ref m_DwgIdPointsAnnotations, true);
						}
					}
					WellCoverObjectId = m_DwgIdPointsAnnotations.GetCardWellCover(m_LinkGUID);
					if (WellCoverObjectId != ObjectId.Null)
					{
						// kortelės altitude perimamas iš šulinio dangčio
						TIOentity WellCover = new TIOentity(WellCoverObjectId, m_acTrans, ref m_DwgIdPointsAnnotations);
						// A nested TIOentity is built for the cover so that its Altitude goes
						// through the same value resolution; the card's value is then replaced by
						// it.
						XDATAValueCollection["Altitude"] = WellCover.XDATAValueCollection["Altitude"];
						HasWellCover = true;
					}

					// The layout name is the card number, built as Nom_nr + "_" + Kort_nr.
					string KortNr = KortelesNr();

					LayoutManager currLayMgr = LayoutManager.Current;
					ObjectId LayOutId = currLayMgr.GetLayoutId(KortNr);

					// With no such layout, KorteleLayoutId stays Null, and Renew skips the layout
					// update.
					if (LayOutId.IsValid)
					{
						KorteleLayoutId = LayOutId;
						KorteleLayoutName = KortNr;
					}
				}
			}
		}
		#endregion
		#region "Utility functions"
		/// <summary>
		/// Reads visibility and values from a block's attributes. Tags with 2020 names go directly
		/// into the maps; 2014 tags are stored under their mapped 2020 name.
		/// </summary>
		private void FillAttributesCollections(BlockReference BlockRef)
		{
			List<string> InitiallyCollected = new List<string>();

			// Visibility is taken as the opposite of the attribute's Invisible flag.
			foreach (ObjectId AttId in BlockRef.AttributeCollection)
			{
				AttributeReference AttRef = (AttributeReference)m_acTrans.GetObject(AttId, OpenMode.ForRead);
				string Tag = AttRef.Tag;

				if (m_TIOrow.SavybiuSarasas.Contains(Tag))
				{
					InitiallyCollected.Add(Tag);
					AttributesVisibilityCollection[Tag] = !AttRef.Invisible;
					m_InitialAttribRefValues2020[Tag] = AttRef.TextString;
				}
				else
				{
					if (m_TIOrow.Savybes2014_2020.Keys.Contains(Tag))
					{
						string Prop2020 = (string)m_TIOrow.Savybes2014_2020[Tag];
						AttributesVisibilityCollection[Prop2020] = !AttRef.Invisible;
						m_InitialAttribRefValues2020by2014[Prop2020] = AttRef.TextString;
						InitiallyCollected.Add(Prop2020);
					}
				}
			}

			// When nothing matched, the defaults from the constructor stay unchanged.
			if (InitiallyCollected.Count > 0)
			{
				// Properties with no attribute fall back to the row's Matoma default.
				if (InitiallyCollected.Count != m_TIOrow.SavybiuSarasas.Count)
				{
					// surandame atributų, kurie nebuvo rasti ir išjungiame, jei tai savybiu sąrašo narys
					foreach (string propName in m_TIOrow.SavybiuSarasas)
					{
						if (!InitiallyCollected.Contains(propName))
						{
							AttributesVisibilityCollection[propName] = m_TIOrow.FindTIOSrowByPavadinimas(propName).Matoma;
						}
					}
				}
			}


			// A card whose Kort_nr was not found in 2020 attributes is read as a 2014 card;
			// Kort_nr must be in SavybiuSarasas for this lookup.
			if (m_IsKortele && m_InitialAttribRefValues2020["Kort_nr"] == null)
			{
				// kortelės yra saugomos 2014 formatu - nuskaitome jei nebuvo VALUE savybių
				List<string> Kt2014values = MyExtensions.ReadKortele2014(BlockRef, m_acTrans);
				// Values are taken only when exactly 119 come back. Each 2020 property's 2014
				// mapping holds an integer index into that list, parsed with Int32.Parse.
				if (Kt2014values != null && Kt2014values.Count == 119)
				{
					foreach (string Prop2020 in m_TIOrow.Savybes2020_2014.Keys)
					{
						int AttIndex = Int32.Parse(m_TIOrow.Savybes2020_2014[Prop2020]);
						m_InitialAttribRefValues2020by2014[Prop2020] = Kt2014values[AttIndex];
					}
				}

				foreach (string attribName in m_TIOrow.SavybiuSarasas)
				{
					AttributesVisibilityCollection[attribName] = false;
				}

				// After a 2014 card read, only the card number stays visible.
				AttributesVisibilityCollection["Kort_nr"] = true;
			}


		}

		/// <summary>
		/// Creates one id point block for this entity at the given geometry. It fills the
		/// attributes from the current collections and registers the block under m_Code with the
		/// link GUID.
		/// </summary>
		private void InsertIdBlockRef(BlockTable BT, BlockTableRecord CurSpace,
			IdBlockRefGeometry geom)
		{
			// A missing block definition is first copied from the template database, so the BT
			// indexer below finds it.
			if (!BT.Has(m_Code))
			{
				MyExtensions.CopyReplaceBlockFromTemplateDatabase(m_acCurDb, m_acTrans, m_Code);
			}

			ObjectId BlkId = BT[m_Code];
			BlockTableRecord Blk = (BlockTableRecord)m_acTrans.GetObject(BlkId, OpenMode.ForRead);

			// atnaujiname pagal šablono nustatymus visą bloką (atributų keitimas įvyks vėliau).
			Blk = MyExtensions.RenewByTemplate(Blk, m_TIOrow, m_acTrans, BT);

			BlockReference BlockRefNew =
				new BlockReference(geom.Position, Blk.ObjectId)
				{
					ScaleFactors = new Scale3d(geom.ScaleFactor),
					Layer = m_Ent.Layer
				};

			// Set other bloc propeties
			if (m_Ent.ColorIndex == 255)
			{ BlockRefNew.ColorIndex = 7; }
			else
			{ BlockRefNew.Color = m_Ent.Color; }

			// Layer, color and lineweight follow the entity; a color index of 255 is replaced by
			// 7.
			BlockRefNew.LineWeight = m_Ent.LineWeight;

			BlockRefNew.Rotation = geom.Rotation;
			// The block is added to the space and the transaction before linetype, link GUID and
			// attributes are set, so those calls work on a database-resident object.
			ObjectId BlockRefNewId = CurSpace.AppendEntity(BlockRefNew);
			m_acTrans.AddNewlyCreatedDBObject(BlockRefNew, true);
			BlockRefNew.Linetype = m_Code;

			MyExtensions.SaveLinkGuidGKTR2020(BlockRefNew, m_acTrans, m_LinkGUID);
			m_DwgIdPointsAnnotations.AddIdPoint2020(m_Code, BlockRefNewId, m_LinkGUID);

			// pridědamas bloko atributas be reikšmių.
			MyExtensions.NewBlockRefAppendAttribFromBlockDef(BlockRefNew, m_acTrans, Blk);
			// Attributes are appended empty from the definition first, then filled with values and
			// visibility.
			MyExtensions.FillAttribRefValues2020(BlockRefNew, m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
		}

		/// <summary>
		/// Needs both Nom_nr and Kort_nr in XDATAValueCollection; for example, "A1" and "15" give
		/// "A1_15".
		/// </summary>
		private string KortelesNr()
		{
			return XDATAValueCollection["Nom_nr"] + "_" + XDATAValueCollection["Kort_nr"];
		}

		/// <summary>
		/// With KeepExisting true, an existing GUID is kept; a new one is the 32-digit "N" format
		/// without hyphens and is saved to the entity's XData.
		/// </summary>
		public void InitializeLinkGUID(bool KeepExisting = true)
		{
			if (m_LinkGUID.Length == 0 || !KeepExisting)
			{
				// objektams, kurie turi nuorodą į savo formatą ar blokus ji išlieka nepakeistas!!!
				m_LinkGUID = Guid.NewGuid().ToString("N");
				MyExtensions.SaveLinkGuidGKTR2020(m_Ent, m_acTrans, m_LinkGUID);
			}
		}

		#endregion


		#region "Classification activities"
		/// <summary>
		/// Classifies the entity. It sets linetype and color, sets elevation from Altitude for six
		/// codes, attaches XData, then updates, recreates or creates the id point blocks, and
		/// finally erases the 2014 texts.
		/// </summary>
		public void UpdateCreateObjectData(
			Point3d entPickPoint,
			int blockRefScalePercent,
			bool ReCreateIdBlockRefs)
		{
			// The current space is opened for write because new id blocks may be appended to it.
			BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
			BlockTableRecord CurSpace = MyExtensions.GetCurrentSpace(m_acCurDb, m_acTrans, OpenMode.ForWrite);

			m_Ent.UpgradeOpen();

			// bendrieji objektų parametrai formuojant bet kurį objektą: ENTITY linetype ir spalva
			if (m_Ent.Linetype != m_TIOrow.Kodas)
			{
				// patikriname dabartinėje bazėje
				LinetypeTable LinTyt = (LinetypeTable)m_acTrans.GetObject(m_acCurDb.LinetypeTableId, OpenMode.ForRead);

				// pakrauname tipą jei nerastas dabartinėje bazėje
				if (!LinTyt.Has(m_Code))
				{
					// pakeičiame iš šablono bazės
					MyExtensions.CopyReplaceLinetypeFromTemplateDatabase(m_acCurDb, m_acTrans, m_Code);
				}
				m_Ent.Linetype = m_Code;
			}
			// Colors ByBlock (0) and ByLayer (256) are replaced by the row's color; explicit
			// colors are kept.
			if (m_Ent.ColorIndex == 256 || m_Ent.ColorIndex == 0)
			{
				m_Ent.ColorIndex = m_TIOrow.Spalva;
			}

			// keičiamos tik viršūnių z koordinatės pagal tai kaip nustatytas 'Altitude' atributas
			// Vamzdžio (2121) ir 2120 objektai, kuriems atributai nustatyti XDATA bilduojant DWG is CSV
			double b = 0D;
			bool xDataIsValid = false;
			// Elevation changes only for these codes; xDataIsValid stays false otherwise, and b is
			// then not used for id points.
			if (m_Code == "2121" || m_Code == "2122" || m_Code == "2131" || m_Code == "2132" || m_Code == "2133" || m_Code == "2134")
			{
				if (XDATAValueCollection.ContainsKey("Altitude"))
				{ b = XDATAValueCollection["Altitude"].ToMyDouble(out xDataIsValid); }

				if (xDataIsValid)
				{
					if (m_EntId.ObjectClass.DxfName == "INSERT")
					{
						BlockReference BlkRef = (BlockReference)m_Ent;
						if (BlkRef.Position.Z != b)
						{ BlkRef.Position = new Point3d(BlkRef.Position.X, BlkRef.Position.Y, b); }
					}
					else
					{
						Polyline Polyln = (Polyline)m_Ent;
						if (Polyln.Elevation != b)
						{ Polyln.Elevation = b; }
					}
				}

			}

			// XData is attached before the id blocks are built; InsertIdBlockRef fills their
			// attributes from the same collection.
			MyExtensions.AttachXDataGKTR2020(m_Ent, m_acTrans, XDATAValueCollection);

			// kuriant id taškus iš naujo, seni ištrinami
			if (!m_EntIsBlockRef && ReCreateIdBlockRefs)
			{
				// When recreation is asked for, the old id blocks are erased and the list is
				// cleared, so the code below takes the branch that creates new ones.
				foreach (IdPointsAnnotations.IdPoint2020 Idp in m_IdPoints2020)
				{
					DBObject IdpDel = m_acTrans.GetObject(Idp.ObjectId, OpenMode.ForWrite);
					IdpDel.Erase();
				}
				m_IdPoints2020.Clear();
			}

			// J\u012bs\u0173 objekto perkeitimas pagal GKTR2020
			if (m_EntIsBlockRef)
			{
				// A block reference is renewed from the template and refilled; it has no separate
				// id points.
				BlockReference BlkRef = MyExtensions.RenewByTemplate((BlockReference)m_Ent, m_TIOrow, m_acTrans, BT, CurSpace);
				MyExtensions.FillAttribRefValues2020(BlkRef, m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
			}
			else
			{
				// atliekam, kai kovertuojama iš ptp objektų į bloką
				if (m_IdPoints2020.Count > 0)
				{
					// Existing id blocks are renewed and made to match the entity's layer,
					// linetype, color and lineweight, and are raised to the altitude when it is
					// valid.
					foreach (IdPointsAnnotations.IdPoint2020 Idp in m_IdPoints2020)
					{
						BlockReference IdBlockRef = (BlockReference)m_acTrans.GetObject(Idp.ObjectId, OpenMode.ForRead);
						IdBlockRef = MyExtensions.RenewByTemplate(IdBlockRef, m_TIOrow, m_acTrans, BT, CurSpace);
						MyExtensions.FillAttribRefValues2020(IdBlockRef, m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
						// RenewByTemplate and FillAttribRefValues2020 may return the block
						// read-only, so it is upgraded before the property changes.
						if (!IdBlockRef.IsWriteEnabled) { IdBlockRef.UpgradeOpen(); }
						if (IdBlockRef.Layer != m_Ent.Layer) { IdBlockRef.Layer = m_Ent.Layer; }
						if (IdBlockRef.Linetype != m_Ent.Linetype) { IdBlockRef.Linetype = m_Ent.Linetype; }

						if (m_Ent.ColorIndex != 255)
						{
							if (IdBlockRef.Color != m_Ent.Color) { IdBlockRef.Color = m_Ent.Color; }
						}
						else
						{
							if (IdBlockRef.ColorIndex != 7) { IdBlockRef.ColorIndex = 7; }
						}

						if (IdBlockRef.LineWeight != m_Ent.LineWeight) { IdBlockRef.LineWeight = m_Ent.LineWeight; }

						if (xDataIsValid)
						{
							if (IdBlockRef.Position.Z != b)
							{ IdBlockRef.Position = new Point3d(IdBlockRef.Position.X, IdBlockRef.Position.Y, b); }
						}
					}
				}
				else
				{
					// 2021-01-12 pakeista antrašte - būsiančios konvertuoti objektams nebuvo linkGuid
					InitializeLinkGUID();

					// New id blocks come from the positions of the 2014 texts when there are any;
					// otherwise one block is placed at the picked point.
					if (m_IdBlockRefsGeometryList.Count > 0) // patikrinimas ar yra atributų bloko refencijų geometrija
					{
						// iš susirastų nuorodų atkuriame blokus pagal parametrus
						foreach (IdBlockRefGeometry Idp in m_IdBlockRefsGeometryList)
						{
							// With a valid altitude, the text-derived position gets the altitude
							// as Z before insertion.
							if (xDataIsValid) // patikriname ar įmanoma priskirti aukštį objektui
							{
								IdBlockRefGeometry newIdRefGeom = Idp;
								newIdRefGeom.Position = new Point3d(Idp.Position.X, Idp.Position.Y, b);
								InsertIdBlockRef(BT, CurSpace, newIdRefGeom);
							}
							else
							{ InsertIdBlockRef(BT, CurSpace, Idp); }
						}
					}
					else
					{
						// id taškas kuriamas pagal parinktą objekto tašką
						IdBlockRefGeometry newIdRefGeom = new IdBlockRefGeometry();
						// Example: Ltscale 2.0 and 75 percent give a scale of 1.5.
						newIdRefGeom.ScaleFactor = m_acCurDb.Ltscale * blockRefScalePercent / 100;
						// The rotation and the final position both come from the entity near the
						// picked point.
						newIdRefGeom.Rotation = MyExtensions.GetIdBlockRefRotation(m_Ent, entPickPoint, out Point3d newIdPosition);
						newIdRefGeom.Position = newIdPosition;
						InsertIdBlockRef(BT, CurSpace, newIdRefGeom);
					}
				}
			}

			#region "Annotations delete"
			// The 2014 texts are no longer needed once their data is in XData; block references
			// skip this, because m_Texts2014 is null for them.
			if (!m_EntIsBlockRef && m_Texts2014.Count > 0)
			{
				// trinami visi tekstai 2014 formatu
				foreach (IdPointsAnnotations.Annotation2014 ann in m_Texts2014)
				{
					DBObject TxtDel = m_acTrans.GetObject(ann.ObjectId, OpenMode.ForWrite);
					TxtDel.Erase();
				}
			}
			#endregion
		}

		/// <summary>
		/// Re-applies the classification to an entity that is already classified. It does the same
		/// kinds of updates as UpdateCreateObjectData, and also handles fixed values, card layouts
		/// and well covers. When pagalKortDlg is true, the direction points and the well cover are
		/// synced as well.
		/// </summary>
		public void Renew(bool pagalKortDlg = false)
		{
			BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
			BlockTableRecord CurSpace = MyExtensions.GetCurrentSpace(m_acCurDb, m_acTrans, OpenMode.ForWrite);

			m_Ent.UpgradeOpen();

			// Duplicate vertices are removed only from polylines with positive length.
			if (m_isPolyline)
			{
				Polyline PolylineEntity = (Polyline)m_Ent;
				if (PolylineEntity.Length > 0d)
				{ MyExtensions.WeedDuplicateVertices(PolylineEntity, m_acTrans); }
			}

			// bendrieji objektų parametrai formuojant bet kurį objektą: ENTITY linetype ir spalva
			if (m_Ent.Linetype != m_TIOrow.Kodas)
			{
				// patikriname dabartinėje bazėje
				LinetypeTable LinTyt = (LinetypeTable)m_acTrans.GetObject(m_acCurDb.LinetypeTableId, OpenMode.ForRead);

				// pakrauname tipą jei nerastas dabartinėje bazėje
				if (!LinTyt.Has(m_Code))
				{
					// pakeičiame iš šablono bazės
					MyExtensions.CopyReplaceLinetypeFromTemplateDatabase(m_acCurDb, m_acTrans, m_Code);
				}
				m_Ent.Linetype = m_Code;
			}
			if (m_Ent.ColorIndex == 256 || m_Ent.ColorIndex == 0)
			{
				m_Ent.ColorIndex = m_TIOrow.Spalva;
			}

			// keičiamos tik viršūnių z koordinatės pagal tai kaip nustatytas 'Altitude' atributas
			bool xDataIsValid = false;
			double b = 0D;

			// Z changes only when Altitude exists; for codes in ObjectsToChangeZbyAltitude it is
			// parsed, and block codes starting with "3" are set to Z 0 instead.
			if (XDATAValueCollection.ContainsKey("Altitude"))
			{
				if (MyConstants.ObjectsToChangeZbyAltitude.Contains(m_Code))
				{
					string tmpAltitudeString = XDATAValueCollection["Altitude"];
					// A value starting with "%%" and longer than three characters loses its first
					// three characters, both here and in the stored XData. A value of length 3 or
					// less is parsed unchanged.
					if (tmpAltitudeString.StartsWith("%%"))
					{
						if (tmpAltitudeString.Length > 3)
						{
							tmpAltitudeString = tmpAltitudeString.Substring(3);
							XDATAValueCollection["Altitude"] = tmpAltitudeString;
						}
					}

					// If the value does not parse, xDataIsValid stays false, and neither the
					// entity nor its id blocks get a new Z.
					b = tmpAltitudeString.ToMyDouble(out xDataIsValid);
					if (xDataIsValid)
					{
						if (m_EntIsBlockRef)
						{
							BlockReference BlkRef = (BlockReference)m_Ent;
							if (BlkRef.Position.Z != b)
							{ BlkRef.Position = new Point3d(BlkRef.Position.X, BlkRef.Position.Y, b); }
						}
						else
						{
							Polyline Polyln = (Polyline)m_Ent;
							if (Polyln.Elevation != b)
							{ Polyln.Elevation = b; }
						}
					}
				}
				else if (m_Code.StartsWith("3"))
				{
					BlockReference BlkRef = (BlockReference)m_Ent;
					if (BlkRef.Position.Z != 0D)
					{ BlkRef.Position = new Point3d(BlkRef.Position.X, BlkRef.Position.Y, 0d); }
				}
			}

			// atnaujiname į fiksuotas reikšmes tas savybes, kurios jose turi nustatytas reikšmes be nuskaitymo
			foreach (SkaiTopasDataSet.TIOS_Row savybe in m_TIOrow.Savybes)
			{
				// Read-only properties are forced back to their fixed value even when the XData
				// holds something else.
				string propName = savybe.Pavadinimas;
				if (savybe.TikSkaitymui && XDATAValueCollection[propName] != savybe.FiksuotaReiksme) // fiksuotos reikšmės savybė
				{ XDATAValueCollection[propName] = savybe.FiksuotaReiksme; }

				// Quantity defaults to "1", and a quantity of "1" is hidden; any other value keeps
				// its visibility.
				if (propName == "Kiekis") // tuščias kiekis - įrašom ir nematomas pagal nutylėjimą
				{
					if (XDATAValueCollection[propName].Length == 0)
					{
						XDATAValueCollection[propName] = "1";
						AttributesVisibilityCollection[propName] = false;
					}
					else
					{
						if (XDATAValueCollection[propName] == "1")
						{ AttributesVisibilityCollection[propName] = false; }
					}
				}
				else if (propName == "Busena" && XDATAValueCollection[propName].Length == 0) // tuščia būsena - įrašom 'v' pagal nutylėjimą
				{ XDATAValueCollection[propName] = "v"; }
			}

			// Card entities store their card number under "Kortele" before the XData is written.
			if (m_IsKortele)
			{
				XDATAValueCollection["Kortele"] = KortelesNr();
			}

			MyExtensions.AttachXDataGKTR2020(m_Ent, m_acTrans, XDATAValueCollection, true);

			// J/u012bs/u0173 objekto perkeitimas pagal GKTR2020
			if (m_EntIsBlockRef)
			{
				BlockReference BlkRef = MyExtensions.RenewByTemplate((BlockReference)m_Ent, m_TIOrow, m_acTrans, BT, CurSpace);

				// Cover blocks always have their card and nomenclature numbers cleared before the
				// attributes are filled.
				if (MyCommands.DataSet.TIO.CoverNamesList.Contains(m_Code))
				{
					#region "Koreguojama kad niekada nebūtų pakrautos skylių dangčiai su nenustatomomis savybėmis"
					if (XDATAValueCollection.ContainsKey("Kort_nr") && XDATAValueCollection["Kort_nr"].Length > 0)
					{
						XDATAValueCollection["Kort_nr"] = "";
					}
					if (XDATAValueCollection.ContainsKey("Nom_nr") && XDATAValueCollection["Nom_nr"].Length > 0)
					{
						XDATAValueCollection["Nom_nr"] = "";
					}

					#endregion
				}

				MyExtensions.FillAttribRefValues2020(BlkRef, m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);

				// A card gets a link GUID if it has none, keeping an existing one, so that
				// direction points and the cover can stay linked.
				if (m_IsKortele)
				{
					InitializeLinkGUID();

					#region "Valdymo taškų sinhronizavimas"
					if (pagalKortDlg)
					{
						foreach (IdPointsAnnotations.DirPoint2020 DirPoint in KorteleDirPoints)
						{
							if (DirPoint != null)
							{
								DirPoint.SyncCard(XDATAValueCollection, m_acTrans, ref m_DwgIdPointsAnnotations);
							}
						}

						// The card's Altitude is pushed to the cover here, the opposite of the
						// constructor. The cover is renewed only when something changed, and with
						// the default argument, so it does not sync further.
						if (WellCoverObjectId != ObjectId.Null)
						{
							// atnaujiname šulinio altitude pagal kortelės reikšmę, o ne atvirkščiai
							TIOentity WellCover = new TIOentity(WellCoverObjectId, m_acTrans, ref m_DwgIdPointsAnnotations);
							bool IsModified = false;

							if (WellCover.XDATAValueCollection["Altitude"] != XDATAValueCollection["Altitude"])
							{
								WellCover.XDATAValueCollection["Altitude"] = XDATAValueCollection["Altitude"];
								IsModified = true;
							}

							if (WellCover.XDATAValueCollection.ContainsKey("Kort_nr") && WellCover.XDATAValueCollection["Kort_nr"].Length > 0)
							{
								WellCover.XDATAValueCollection["Kort_nr"] = "";
								IsModified = true;
							}

							if (WellCover.XDATAValueCollection.ContainsKey("Nom_nr") && WellCover.XDATAValueCollection["Nom_nr"].Length > 0)
							{
								WellCover.XDATAValueCollection["Nom_nr"] = "";
								IsModified = true;
							}

							if (IsModified) { WellCover.Renew(); }
						}
					}
					#endregion

					#region "Kortelės layout manager"
					// The layout found in the constructor is renamed to the card number, which may
					// have changed since then.
					if (KorteleLayoutId != ObjectId.Null)
					{
						Layout currLayout = (Layout)m_acTrans.GetObject(KorteleLayoutId, OpenMode.ForWrite);
						currLayout.LayoutName = KorteleLayoutName;

						BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(currLayout.BlockTableRecordId, OpenMode.ForRead);
						// Every Kortele2020 block in that layout is refilled from a freshly
						// computed KorteleData built from this entity.
						foreach (ObjectId objId in btr)
						{
							if (objId.ObjectClass.DxfName == "INSERT")
							{
								BlockReference LayoutBlkRef = (BlockReference)m_acTrans.GetObject(objId, OpenMode.ForWrite);
								if (LayoutBlkRef.OriginName() == "Kortele2020")
								{
									KorteleData Kt = new KorteleData(this);
									Kt.ReCalculate(false);
									MyExtensions.FillAttribRefValues2020(LayoutBlkRef, m_acTrans, Kt.Data);
								}
							}
						}
					}
					#endregion
				}
			}
			else
			{
				// Text entities only get their style changed to Times New Roman; they have no id
				// blocks.
				if (m_isText)
				{
					DBText TxtEntity = (DBText)m_Ent;

					if (TxtEntity.TextStyleName != "Times New Roman")
					{
						TxtEntity.TextStyleId = MyExtensions.CreateTextStyle_TimesNewRoman(m_acCurDb, m_acTrans);
					}
				}
				else
				{
					if (m_IdPoints2020.Count > 0)
					{

						foreach (IdPointsAnnotations.IdPoint2020 Idp in m_IdPoints2020)
						{
							// Each id block is renewed, matched to the entity's properties, raised
							// to the altitude when it is valid, and then placed back onto the
							// entity.
							BlockReference IdBlockRef = (BlockReference)m_acTrans.GetObject(Idp.ObjectId, OpenMode.ForWrite);
							IdBlockRef = MyExtensions.RenewByTemplate(IdBlockRef, m_TIOrow, m_acTrans, BT, CurSpace);
							MyExtensions.FillAttribRefValues2020(IdBlockRef, m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);

							if (!IdBlockRef.IsWriteEnabled) { IdBlockRef.UpgradeOpen(); }
							if (IdBlockRef.Layer != m_Ent.Layer) { IdBlockRef.Layer = m_Ent.Layer; }
							if (IdBlockRef.Linetype != m_Ent.Linetype) { IdBlockRef.Linetype = m_Ent.Linetype; }

							if (m_Ent.ColorIndex != 255)
							{
								if (IdBlockRef.Color != m_Ent.Color) { IdBlockRef.Color = m_Ent.Color; }
							}
							else
							{
								if (IdBlockRef.ColorIndex != 7) { IdBlockRef.ColorIndex = 7; }
							}

							if (IdBlockRef.LineWeight != m_Ent.LineWeight) { IdBlockRef.LineWeight = m_Ent.LineWeight; }

							if (xDataIsValid)
							{
								if (IdBlockRef.Position.Z != b)
								{ IdBlockRef.Position = new Point3d(IdBlockRef.Position.X, IdBlockRef.Position.Y, b); }
							}

							// For these codes the block is first turned to the entity's direction;
							// the Matrix3d rotation uses the difference between the new and
							// current angles. For example, 90° wanted and 30° current gives a 60°
							// turn.
							if (MyConstants.NetworksWithDiferentLineWeihgt.Contains(m_Code))
							{
								#region "Centruojamas blokas į objektą"
								double rotationAngle = MyExtensions.GetIdBlockRefRotation(m_Ent, IdBlockRef.Position, out Point3d newIdPosition);
								rotationAngle = rotationAngle - IdBlockRef.Rotation;
								IdBlockRef.TransformBy(Matrix3d.Rotation(rotationAngle, IdBlockRef.Normal, IdBlockRef.Position));
								// The block is moved onto the entity only when the computed
								// position differs from the current one.
								if (IdBlockRef.Position != newIdPosition)
								{ MyExtensions.MoveIdPoint2020OnEntity(IdBlockRef, m_Ent); }
								#endregion
							}
							else
							{
								// identifikacinis taškas centruojamas į objektą tam pavyzdžiui, kad
								// linijinių objektų identifikaciniai taškai būtų tiksliai ant geometrinio
								// elemento. Centruojami prisiskiriant viršūnės kordinates, be
								// transformacinių matricų, nes tada atstatomos blokų atributų vietos jų indeksams
								// pagal transformacijos matricą
								MyExtensions.MoveIdPoint2020OnEntity(IdBlockRef, m_Ent);
							}
						}
					}
					else // atliekam, kai objektas yra be id taškų
					{
						// 2021-01-12 pakeista antrašte - būsiančios konvertuoti objektams nebuvo linkGuid
						InitializeLinkGUID();

						// With no id points, new ones come from the 2014 geometry or from the
						// entity's own position.
						if (m_IdBlockRefsGeometryList.Count > 0)
						{ // patikrinimas ar yra atributų bloko refencijų geometrija

							// iš susirastų nuorodų atkuriame blokus pagal parametrus
							foreach (IdBlockRefGeometry Idp in m_IdBlockRefsGeometryList)
							{
								if (xDataIsValid) // patikriname ar įmanoma priskirti aukštį objektui
								{
									IdBlockRefGeometry newIdRefGeom = Idp;
									newIdRefGeom.Position = new Point3d(Idp.Position.X, Idp.Position.Y, b);
									InsertIdBlockRef(BT, CurSpace, newIdRefGeom);
								}
								else
								{ InsertIdBlockRef(BT, CurSpace, Idp); }
							}
						}
						else
						{
							// bandoma formuoti atributų blokus, jei tai dar įmanoma todėl jiems tinkamas kodas
							int CodeAsInt = MyExtensions.ToMyInteger(m_Code, out bool xDataIsValid2);
							// Only codes that parse as integers above 2000 get a new id block; for
							// example, "2121" gets one and "1500" does not.
							if (xDataIsValid2 && CodeAsInt > 2000) // jei tai galioja objektui ir jo kodui
							{
								IdBlockRefGeometry newIdRefGeom = new IdBlockRefGeometry();
								{
									// This path uses plain Ltscale with no percent factor.
									newIdRefGeom.ScaleFactor = m_acCurDb.Ltscale;
									Point3d BlockRefPosition = MyExtensions.GetIdBlockRefPosition(m_Ent);
									newIdRefGeom.Rotation = MyExtensions.GetIdBlockRefRotation(m_Ent, BlockRefPosition, out Point3d newIdPosition);
									newIdRefGeom.Position = BlockRefPosition;
								};
								InsertIdBlockRef(BT, CurSpace, newIdRefGeom);
							}
						}
					}
				}
			}

			#region "Annotations delete"
			// Erases the 2014 texts, as UpdateCreateObjectData does.
			if (!m_EntIsBlockRef && m_Texts2014.Count > 0)
			{
				foreach (IdPointsAnnotations.Annotation2014 ann in m_Texts2014)
				{
					DBObject TxtDel = m_acTrans.GetObject(ann.ObjectId, OpenMode.ForWrite);
					TxtDel.Erase();
				}
			}
			#endregion
		}

		#endregion

		/// <summary>
		/// Replaces this point block with a block of the new row's code, keeping its placement and
		/// XData. The new block's definition must already be in BT, because the indexer is used
		/// with no template copy.
		/// </summary>
		public void ReplacePointObject(SkaiTopasDataSet.TIO_Row NewTIOrow, BlockTable BT, ref BlockTableRecord CurSpace)
		{
			BlockReference BlkRef = (BlockReference)m_Ent;
			// The transform and parameters of the old block are captured before the old block is
			// erased at the end.
			BlockRefParameters IdBRefParam = new BlockRefParameters(BlkRef, m_acTrans);

			string blockName = NewTIOrow.Kodas;
			ObjectId BlkId = BT[blockName];
			BlockTableRecord Blk = (BlockTableRecord)m_acTrans.GetObject(BlkId, OpenMode.ForRead);

			BlockReference BlockRefNew = new BlockReference(Point3d.Origin, BlkId);

			// bloko orientavimas ir dydis galimi tik tais atvejais jei blokas visada orientuoto ir mastelio taško, jei
			// ne šie parametrai paliekami tie, kurie jau nustatyti pradiniam blokui (nespecifininiuose objektuose)
			BlockScaling MasteliavTipas = Blk.BlockScaling;
			// A new definition that allows only uniform scale cannot take a non-uniform transform.
			// In that case the rotation and position are copied and the smaller of the X and Y
			// scales is used: X 2 and Y 1.5 give 1.5.
			if (MasteliavTipas == BlockScaling.Uniform &&
				!IdBRefParam.BlockTransform.IsUniformlyScaled()) // mastelių nevienodumas konvertuojant objektą
			{
				BlockRefNew.Rotation = BlkRef.Rotation;
				double scaleFactor = BlkRef.ScaleFactors.X;
				if (scaleFactor > BlkRef.ScaleFactors.Y)
				{ scaleFactor = BlkRef.ScaleFactors.Y; }
				BlockRefNew.ScaleFactors = new Scale3d(scaleFactor);
				BlockRefNew.Position = BlkRef.Position;
			}
			else
			{ BlockRefNew.TransformBy(IdBRefParam.BlockTransform); }

			// The new block must be in the database before properties, attributes and XData are
			// applied.
			ObjectId BlockRefId = CurSpace.AppendEntity(BlockRefNew);
			m_acTrans.AddNewlyCreatedDBObject(BlockRefNew, true);
			MyExtensions.SetPropertiesByGKTR2020(BlockRefNew, m_acTrans, NewTIOrow);

			#region "Bloko atributų kūrimas ir redagavimas"
			// pridedamas esamas bloko atributas be reikšmių - tik su tuo, kurie bus reikalingi.
			MyExtensions.NewBlockRefAppendAttribFromBlockDef(BlockRefNew, m_acTrans, Blk);
			#endregion

			// Parameters saved from the old block are mapped onto the new attributes using the new
			// row.
			MyExtensions.SetByParameters(BlockRefNew, m_acTrans, IdBRefParam, NewTIOrow);

			// pataisomos xData savybės bendrosios
			Dictionary<string, string> newXDATAValues = MyExtensions.GetXDataValuesGKTR2020(m_Ent, NewTIOrow.SavybiuSarasas);
			// XData is filtered to the new row's property list, and KODAS is updated to the new
			// code.
			if (newXDATAValues.ContainsKey("KODAS") && newXDATAValues["KODAS"] != NewTIOrow.Kodas)
			{ newXDATAValues["KODAS"] = NewTIOrow.Kodas; }
			MyExtensions.AttachXDataGKTR2020(BlockRefNew, m_acTrans, newXDATAValues);

			// The old block is erased last, after its XData has been copied.
			BlkRef.UpgradeOpen();
			BlkRef.Erase();
		}

		/// <summary>
		/// Changes a line or area entity to a new row's code, swapping between multiline and
		/// polyline when the target geometry calls for it. Its XData and id point blocks are
		/// carried over to the result.
		/// </summary>
		public void ChangeLineAreaObject(
			SkaiTopasDataSet.TIO_Row NewTIOrow,
			BlockTable BT,
			ref BlockTableRecord CurSpace,
			bool AllowMultiPolySwapping)
		{
			string itemKodas = NewTIOrow.Kodas;
			Entity newEntity = null;

			switch (m_EntId.ObjectClass.DxfName)
			{
				case "MLINE":
					// A multiline becomes a new multiline when the target allows both kinds but
					// swapping is off, and becomes a polyline when the target is a polyline or
					// swapping is on.
					if (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija && !AllowMultiPolySwapping)
					{
						newEntity = ((Mline)m_Ent).ToNewMline(m_acTrans, CurSpace, itemKodas);
					}
					else if (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Polilinija ||
						(NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija && AllowMultiPolySwapping))
					{
						newEntity = ((Mline)m_Ent).ToPolyline(m_acTrans, CurSpace);
					}
					break;
				case "LWPOLYLINE":

					// A polyline is converted only to a multiline, and only when swapping is
					// allowed; otherwise it stays, and only its code changes.
					if (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija && AllowMultiPolySwapping)
					{
						newEntity = ((Polyline)m_Ent).ToMultiline(m_acTrans, CurSpace, itemKodas);
					}
					break;
			}

			// XData is read from the old entity before it may be erased below.
			Dictionary<string, string> newXDATAValues = MyExtensions.GetXDataValuesGKTR2020(m_Ent, NewTIOrow.SavybiuSarasas);
			if (newXDATAValues.ContainsKey("KODAS") && newXDATAValues["KODAS"] != NewTIOrow.Kodas)
			{ newXDATAValues["KODAS"] = NewTIOrow.Kodas; }

			// A converted entity replaces the old one and gets the XData and row properties;
			// otherwise the old entity loses XData the new row does not list and keeps the rest.
			if (newEntity != null)
			{
				m_Ent.UpgradeOpen();
				m_Ent.Erase();
				MyExtensions.AttachXDataGKTR2020(newEntity, m_acTrans, newXDATAValues);
				MyExtensions.SetPropertiesByGKTR2020(newEntity, m_acTrans, NewTIOrow);
			}
			else
			{
				// nes keičiasi kelių žinainių tik kodas (5102->5103)
				MyExtensions.EraseUnnecessaryXDATA(m_Ent, NewTIOrow.SavybiuSarasas);
				MyExtensions.AttachXDataGKTR2020(m_Ent, m_acTrans, newXDATAValues);
				MyExtensions.SetPropertiesByGKTR2020(m_Ent, m_acTrans, NewTIOrow);
			}

			// Paverčiamas identifikacinis taškas, jei jo nebuvo, tai laikoma, kad
			// objektas neturi pažymėjimo ir savybių todėl jų nereikia įrašyti nei į
			// objektą nei pridėti bloką (identifikacini taška)
			#region "Identifikacinio taško paverantimo sukūrimas"
			if (NewTIOrow.Savybes.Count > 0 && IdPoints2020 != null && IdPoints2020.Count > 0)
			{
				// The new entity gets the old link GUID so the id blocks created below still link
				// to it.
				if (newEntity != null)
				{ MyExtensions.SaveLinkGuidGKTR2020(newEntity, m_acTrans, LinkGUID); }

				// New id blocks are made only when the new row has properties and the old entity
				// had id points.
				if (!BT.Has(itemKodas))
				{
					MyExtensions.CopyReplaceBlockFromTemplateDatabase(m_acCurDb, m_acTrans, itemKodas);
				}

				// pakeičiami visi kiti objektai į tą patį objektą.
				ObjectId BlkId = BT[itemKodas];
				BlockTableRecord Blk = (BlockTableRecord)m_acTrans.GetObject(BlkId, OpenMode.ForRead);

				// atnaujiname pagal šablono nustatymus visą bloką (atributų keitimas įvyks vėliau).
				Blk = MyExtensions.RenewByTemplate(Blk, NewTIOrow, m_acTrans, BT);

				// Each old id block is copied by its transform into a block of the new code,
				// registered under that code and filled from the old block's parameters.
				foreach (IdPointsAnnotations.IdPoint2020 idpEnt in IdPoints2020)
				{
					ObjectId BlockRefId = idpEnt.ObjectId;
					BlockReference BlkRef = (BlockReference)m_acTrans.GetObject(BlockRefId, OpenMode.ForRead);

					BlockRefParameters IdBRefParam = new BlockRefParameters(BlkRef, m_acTrans);

					BlockReference BlockRefNew = new BlockReference(Point3d.Origin, BlkId);

					BlockRefNew.TransformBy(IdBRefParam.BlockTransform);
					ObjectId BlockRefNewId = CurSpace.AppendEntity(BlockRefNew);
					m_acTrans.AddNewlyCreatedDBObject(BlockRefNew, true);

					MyExtensions.SetPropertiesByGKTR2020(BlockRefNew, m_acTrans, NewTIOrow);
					MyExtensions.SaveLinkGuidGKTR2020(BlockRefNew, m_acTrans, m_LinkGUID);
					// The block is registered under the new code.
					m_DwgIdPointsAnnotations.AddIdPoint2020(itemKodas, BlockRefNewId, m_LinkGUID);

					#region "Bloko atributų kūrimas ir redagavimas"
					// pridedamas esamas bloko atributas be reikšmių - tik su tuo, kurie bus reikalingi.
					MyExtensions.NewBlockRefAppendAttribFromBlockDef(BlockRefNew, m_acTrans, Blk);
					#endregion

					// senos ir naujos objektų savybių suderinimas
					MyExtensions.SetByParameters(BlockRefNew, m_acTrans, IdBRefParam);
				}
			}
			#endregion

			#region "Senų id pakaičių trinimas"
			// Old id blocks are erased whenever the list exists, even when the step above made no
			// replacements.
			if (IdPoints2020 != null)
			{
				foreach (IdPointsAnnotations.IdPoint2020 PtuBRefOb in IdPoints2020)
				{
					DBObject PtuTextErase = m_acTrans.GetObject(PtuBRefOb.ObjectId, OpenMode.ForWrite);
					PtuTextErase.Erase();
				}
			}
			#endregion
		}

		/// <summary>
		/// Adds one more id block on a linear entity at the picked point, reusing the X scale of
		/// the first existing id point; nothing happens when there is none.
		/// </summary>
		public void CopyLineObjectIdPoint2020(Point3d entPickPoint)
		{
			// šita funkcija leidžia sukurti id tašką linijiniam objektui pagal pirmojo id taško mastelį
			if (m_IdPoints2020.Count > 0)
			{
				BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
				BlockTableRecord CurSpace = MyExtensions.GetCurrentSpace(m_acCurDb, m_acTrans, OpenMode.ForWrite);
				// m_IdPoints2020 is set only for non-block entities, so this method needs a
				// non-block entity.
				IdPointsAnnotations.IdPoint2020 IdPt = m_IdPoints2020[0];
				BlockReference OldIdBlockRef = (BlockReference)m_acTrans.GetObject(IdPt.ObjectId, OpenMode.ForRead);

				IdBlockRefGeometry newIdRefGeom = new IdBlockRefGeometry();
				{
					newIdRefGeom.Rotation = MyExtensions.GetIdBlockRefRotation(m_Ent, entPickPoint, out Point3d newIdPosition);
					newIdRefGeom.Position = newIdPosition;
					newIdRefGeom.ScaleFactor = OldIdBlockRef.ScaleFactors.X;
				};
				InsertIdBlockRef(BT, CurSpace, newIdRefGeom);
			}
		}

		/// <summary>
		/// Splits a polyline at the given points into separate polylines. Each piece gets its own
		/// link GUID and, if the original had id points, one new id block at its middle.
		/// </summary>
		public void DivideLinearObject(Point3dCollection DividePoints)
		{
			BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
			BlockTableRecord CurSpace = MyExtensions.GetCurrentSpace(m_acCurDb, m_acTrans, OpenMode.ForWrite);

			m_Ent.UpgradeOpen();
			Polyline PolylineEntity = (Polyline)m_Ent;
			// The split pieces are not yet in the database; each one is appended to the current
			// space below.
			DBObjectCollection SplitObjects = PolylineEntity.GetSplitCurves(DividePoints);

			bool IsTiO = (m_TIOrow != null);

			// When no pieces come back, the original is kept unchanged.
			if (SplitObjects.Count > 0)
			{
				PolylineEntity.Erase();

				// 0.5 is the scale used when the original had no id points.
				double IdpScale = 0.5;

				bool HasID = (m_IdPoints2020 != null && m_IdPoints2020.Count > 0);
				if (HasID)
				{
					foreach (IdPointsAnnotations.IdPoint2020 Idpoint in m_IdPoints2020)
					{
						BlockReference OldIdBlockRef = (BlockReference)m_acTrans.GetObject(Idpoint.ObjectId, OpenMode.ForWrite);
						// After the loop, the scale is the X scale of the last old id block.
						if (IdpScale != OldIdBlockRef.ScaleFactors.X)
						{ IdpScale = OldIdBlockRef.ScaleFactors.X; }
						OldIdBlockRef.Erase();
					}
				}


				// sukuriami atskiri polilinijų objektai
				foreach (DBObject Obj in SplitObjects)
				{
					Polyline newpoly = (Polyline)Obj;

					// jei keičiamas objektas yra iš TIO vadinasi jis turi X data ir reikalingas objekto id
					ObjectId newpolyId = CurSpace.AppendEntity(newpoly);
					m_acTrans.AddNewlyCreatedDBObject(newpoly, true);

					// Pieces of an unclassified entity, or of a row with no properties, get no
					// link GUID and no id block.
					if (IsTiO && m_TIOrow.SavybiuSarasas.Count > 0)
					{
						// Each piece gets a new GUID; after the loop, m_LinkGUID holds the last
						// piece's GUID, which InsertIdBlockRef uses.
						m_LinkGUID = Guid.NewGuid().ToString("N");
						MyExtensions.SaveLinkGuidGKTR2020(newpoly, m_acTrans, m_LinkGUID);

						if (HasID)
						{
							// The id block goes at half the piece's length; for a piece 40 long,
							// at distance 20 from its start.
							Point3d idPosition = newpoly.GetPointAtParameter(newpoly.GetParameterAtDistance(newpoly.Length / 2));
							IdBlockRefGeometry newIdRefGeom = new IdBlockRefGeometry();
							{
								newIdRefGeom.Rotation = MyExtensions.GetIdBlockRefRotation(newpoly, idPosition, out Point3d newIdPosition);
								newIdRefGeom.Position = newIdPosition;
								newIdRefGeom.ScaleFactor = IdpScale;
							};
							InsertIdBlockRef(BT, CurSpace, newIdRefGeom);
						}
					}
				}
			}
		}
	}
}
