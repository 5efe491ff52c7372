/*
 * Wraps one drawing entity, such as a block reference, text or polyline, inside an open Teigha
 * transaction. It gathers the entity's property values and their visibility into
 * XDATAValueCollection and AttributesVisibilityCollection, drawing on block attributes, 2020 and
 * 2014 XData and older annotation texts. The constructor does all of this reading.
 * UpdateCreateObjectData and Renew later write the collections back and sync linetype, color and
 * elevation; they also renew or create the linked Id block references. ReplacePointObject,
 * ChangeLineAreaObject, CopyLineObjectIdPoint2020 and DivideLinearObject swap, convert, copy or
 * split the entity. Every method works through the transaction and the shared IdPointsAnnotations
 * index given to the constructor, and the entity's Id blocks stay tied to it through m_LinkGUID.
 */
using SkaiTopasDataSet;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SkaiTopas
{
	/// <summary>
	/// One instance stands for one entity. The constructor must finish before any other method
	/// runs, because it fills the collections and lists that every public method reads.
	/// </summary>
	public class TIOentity
	{
		#region Privatus kintamieji
		Database m_acCurDb;
		Transaction m_acTrans;
		ObjectId m_EntId;
		Entity m_Ent;
		TIO_Row m_TIOrow;
		/// <summary>
		/// Set only when a TIO row is found, so it stays null otherwise. It names the block
		/// definition and the linetype that InsertIdBlockRef and the sync methods use.
		/// </summary>
		string m_Code;
		/// <summary>
		/// Starts as an empty string. It is read from the entity, or created by InitializeLinkGUID.
		/// InsertIdBlockRef stamps whatever it holds at call time onto each new Id block.
		/// </summary>
		string m_LinkGUID;

		/// <summary>
		/// Chosen from the DXF class name "INSERT". Its value decides whether attributes are read
		/// from the entity itself or from its first linked Id block.
		/// </summary>
		readonly bool m_EntIsBlockRef;
		/// <summary>
		/// Assigned only when a TIO row exists, so an entity without a row is never treated as a
		/// Kortele.
		/// </summary>
		readonly bool m_IsKortele;

		//pagalbiniai
		readonly bool m_isText;
		readonly bool m_isPolyline;

		/// <summary>
		/// Shared index of Id points and annotations for the whole drawing. It is also passed by
		/// ref to DirPoint.SyncCard and to nested TIOentity instances, so they all work on the same
		/// index.
		/// </summary>
		IdPointsAnnotations m_DwgIdPointsAnnotations;
		/// <summary>
		/// Stays null for block references and for entities without a row. It is filled only for
		/// other entities, from the shared index.
		/// </summary>
		List<IdPointsAnnotations.IdPoint2020> m_IdPoints2020;
		/// <summary>
		/// Like m_IdPoints2020, this stays null for block references. The later checks on
		/// !m_EntIsBlockRef exist so that this list is read only when it was filled.
		/// </summary>
		List<IdPointsAnnotations.Annotation2014> m_Texts2014;
		/// <summary>
		/// Filled only from 2014 annotation texts with the four listed style names. When an entity
		/// has no Id blocks, these positions are where new Id blocks get placed.
		/// </summary>
		List<IdBlockRefGeometry> m_IdBlockRefsGeometryList;
		/// <summary>
		/// One key per name in SavybiuSarasas. A null value means no attribute was found for that
		/// name, which is different from an attribute whose text is empty.
		/// </summary>
		Dictionary<string, string> m_InitialAttribRefValues2020;
		/// <summary>
		/// Holds values reached through the 2014-to-2020 name map, from old-style attributes or
		/// from a 2014 card. It is only consulted after both XData lookups come back empty.
		/// </summary>
		Dictionary<string, string> m_InitialAttribRefValues2020by2014;
		#endregion

		#region Viešosios savybės
		/// <summary>
		/// Keyed by 2020 property name. The constructor seeds it with KODAS hidden and everything
		/// else visible, and later steps override those defaults.
		/// </summary>
		public Dictionary<string, bool> AttributesVisibilityCollection { get; set; }
		/// <summary>
		/// Keyed by 2020 property name. It stays null when no TIO row was found.
		/// </summary>
		public Dictionary<string, string> XDATAValueCollection { get; set; }
		public string Title { get; }
		public ObjectId KorteleLayoutId { get; set; }
		public string KorteleLayoutName { get; set; }
		public string Code { get { return m_Code; } }
		public TIO_Row TIOrow { get { return m_TIOrow; } }

		//Kortelės
		public IdPointsAnnotations.DirPoint2020[] KorteleDirPoints { get; set; }
		public ObjectId WellCoverObjectId { get; set; }
		public bool HasWellCover { get; set; }

		public string LinkGUID { get { return m_LinkGUID; } }
		public List<IdPointsAnnotations.IdPoint2020> IdPoints2020 { get { return m_IdPoints2020; } }
		#endregion

		#region Konstruktoriai
		/// <summary>
		/// Main constructor
		/// </summary>
		public TIOentity(ObjectId entId, Transaction acTrans, ref IdPointsAnnotations DwgIdPointsAnnotations,
			TIO_Row TIOrow = null, bool RemoveIdPointsFromDictionary = true)
		{
			// Set before the row check, so InitializeLinkGUID can test Length even on an entity
			// that has no row.
			m_LinkGUID = "";
			m_acTrans = acTrans;
			m_EntId = entId;
			m_EntIsBlockRef = m_EntId.ObjectClass.DxfName == "INSERT";
			m_isText = m_EntId.ObjectClass.DxfName == "TEXT";
			m_isPolyline = m_EntId.ObjectClass.DxfName == "LWPOLYLINE";

			// Opened for read only. Any method that writes must first call UpgradeOpen.
			m_Ent = (Entity)m_acTrans.GetObject(m_EntId, OpenMode.ForRead);
			KorteleLayoutId = ObjectId.Null;
			KorteleLayoutName = "";
			HasWellCover = false;
			// A row passed in by the caller takes precedence over looking the row up from the
			// entity.
			if(TIOrow != null)
			{
				m_TIOrow = TIOrow;
			}
			else
			{
				m_TIOrow = m_Ent.GetTIOrow(m_acTrans);
			}

			m_acCurDb = m_Ent.Database;

			// Without a row, the collections, Title and m_Code all stay unset, so no public method
			// has data to work with.
			if(m_TIOrow != null)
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

				// Dictionary.Add throws if SavybiuSarasas holds a name twice. Each name starts
				// visible, except KODAS, and its initial attribute values start as null.
				foreach(string attName in m_TIOrow.SavybiuSarasas)
				{
					if(attName == "KODAS")
					{
						AttributesVisibilityCollection.Add(attName, false);
					}
					else
					{
						AttributesVisibilityCollection.Add(attName, true);
					}
					m_InitialAttribRefValues2020.Add(attName, null);
					m_InitialAttribRefValues2020by2014.Add(attName, null);
				}

				#region Id bloko reikšmių išėmimas
				// A block reference reads its own attributes. Any other entity reads the
				// attributes of the Id blocks linked to it.
				if(m_EntIsBlockRef)
				{
					FillAttributesCollections((BlockReference)m_Ent);
				}
				else
				{
					//surenkam IdPoint'us ir Annotations2014 objektus, susietus su archyviniu entitetu
					m_IdPoints2020 = m_DwgIdPointsAnnotations.GetIdPoints2020(m_Code, m_Ent,
						m_acTrans, RemoveIdPointsFromDictionary);
					// Only the first linked Id block seeds the collections. Any further Id blocks
					// are renewed later but never read here.
					if(m_IdPoints2020.Count > 0)
					{
						BlockReference BlockRef = (BlockReference)acTrans.GetObject(m_IdPoints2020[0].ObjectId, OpenMode.ForRead);
						FillAttributesCollections(BlockRef);
					}

					//nuskaityti Annotations2014
					m_Texts2014 = m_DwgIdPointsAnnotations.GetAnnotations2014(m_Code, m_Ent, m_acTrans);
					// When old annotation texts exist, every property is hidden first. The loop
					// below then makes visible only the properties that have a text whose style
					// name maps through Savybes2014_2020.
					if(m_Texts2014.Count > 0)
					{
						foreach(string attName in m_TIOrow.SavybiuSarasas)
						{
							AttributesVisibilityCollection[attName] = false;
						}
					}

					foreach(IdPointsAnnotations.Annotation2014 annotation in m_Texts2014)
					{
						// Texts with these four style names also record a geometry. Its position
						// is moved by GetIdBlockRefPosition, so that a new Id block can be
						// inserted there later.
						if(annotation.TextStyleName == "MEDZIAGA" || 
							annotation.TextStyleName == "ITAMPA" ||
							annotation.TextStyleName == "PAVADINIMAS" ||
							annotation.TextStyleName == "AUKSTIS")
						{
							//reikia perkelti į 2020
							DBText annotationDbText = (DBText)acTrans.GetObject(annotation.ObjectId, OpenMode.ForRead);
							IdBlockRefGeometry idBlockRefGeo = new IdBlockRefGeometry(annotationDbText);
							Point3d idBlockRefPosition = m_Ent.GetIdBlockRefPosition(idBlockRefGeo.Position);

							idBlockRefGeo.Position = idBlockRefPosition;
							m_IdBlockRefsGeometryList.Add(idBlockRefGeo);
						}

						if(m_TIOrow.Savybes2014_2020.ContainsKey(annotation.TextStyleName))
						{
							AttributesVisibilityCollection[m_TIOrow.Savybes2014_2020[annotation.TextStyleName]] = true;
						}
					}
				}
				#endregion
				#region XData reikšmių išėmimas
				// For each property, the value comes from the first non-empty source in this
				// order: the 2020 attribute, then 2020 XData, then 2014 XData through the name
				// map, then the 2014-mapped attribute. Once ReadCompatibility2014 becomes true it
				// stays true, both for the rest of the rows and after the loop.
				if(m_TIOrow.Savybes != null)
				{
					bool ReadCompatibility2014 = false;
					foreach(TIOS_Row tios in m_TIOrow.Savybes)
					{
						//savėje galimas did/raid
						string pavadinimas = tios.Pavadinimas;
						string value = "";
						
						// This indexer throws if a row's Pavadinimas is not one of the
						// SavybiuSarasas keys. A non-null value here, even an empty one, skips the
						// XData lookups.
						if(m_InitialAttribRefValues2020[pavadinimas] != null)
						{
							value = m_InitialAttribRefValues2020[pavadinimas];
						}
						else
						{
							//pirma nuskaitom
							value = m_Ent.GetXDataValueGKTR2020(pavadinimas);

							if(value.Length == 0 && m_TIOrow.Savybes2020_2014.ContainsKey(pavadinimas))
							{
								ReadCompatibility2014 = true;
								string value2014Name = m_TIOrow.Savybes2020_2014[pavadinimas];
								value = m_Ent.GetXDataValueGKTR2014(value2014Name);
								if(value.Length == 0)
								{
									if(m_InitialAttribRefValues2020by2014[pavadinimas] != null)
									{
										value = m_InitialAttribRefValues2020by2014[pavadinimas];
									}
								}

								if(value.Length > 0)
								{
									double dbl;
									// Unit changes apply only to values found on the 2014 path.
									// For row 227, the text 1500 parses to 1500 and becomes 1.5
									// before AsString(2) formats it. Text that fails to parse is
									// kept unchanged.
									if(tios.ID == 227) //R_IS_skers
									{
										if(double.TryParse(value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
											CultureInfo.InvariantCulture, out dbl))
										{
											dbl /= 1000;
											value = dbl.AsString(2);
										}
									}
									// For row 308, the text 2.5 becomes 2500 before it is
									// formatted with zero decimals.
									if(tios.ID == 308) //Ilg_m
									{
										if(double.TryParse(value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
											CultureInfo.InvariantCulture, out dbl))
										{
											dbl *= 1000;
											value = dbl.AsString(0);
										}
									}
								}
							}
						}
						
						// Because the flag is sticky, row 314 gets SUV_ZIM appended whenever any
						// earlier row fell back to 2014, even if its own value came from somewhere
						// else. For example, a and b combine into a; b. This branch replaces the
						// treatments in the else block below, for this row only.
						if(ReadCompatibility2014 && tios.ID == 314) //Kita_info
						{
							//pridėti SUV_ZIM
							//nesvarbu, ar kitas info nematomas, ar pats kitas info nulinis, pridedam reikšmę
							bool appendKitaInfo = false;
							string value2014Name = "SUV_ZIM";
							string value2 = m_Ent.GetXDataValueGKTR2014(value2014Name);
							if(value2.Length > 0)
							{
								appendKitaInfo = true;
								if(value.Length == 0)
								{
									value = value2;
								}
								else
								{
									value += "; " + value2;
								}
							}

							if(appendKitaInfo)
							{
								AttributesVisibilityCollection["Kita_info"] = true;
							}
						}
						else
						{
							#region Traktuotės
							// For these two codes an empty row 201 is filled from the polyline's
							// elevation. This cast requires the entity to be a Polyline.
							if(m_Code == "2121" || m_Code == "2122") //aikštelės
							{
								if(value.Length == 0 && tios.ID == 201) //apskaičiuojam aikštelės aukštį
								{
									value = ((Polyline)m_Ent).Elevation.AsString(2);
								}
							}

							// Row 402 is always recomputed from the block position, whatever value
							// was read. The cast requires the entity to be a block reference.
							if(tios.ID == 402) //Nomenkl
							{
								value = ((BlockReference)m_Ent).Position.Nomenklatura(0.5, true);
							}
							else if(tios.ID == 403 && value.Length == 0) //Pavad automatinis
							{
								// Only an empty row 403 gets filled, using the name of the
								// KTInklai row that has the same code.
								KTinklai_Row krow = MyCommands.DataSet.KTInklai.FindByKodas(m_Code);
								value = krow.Pavadinimas;
							}
							else if((tios.ID == 437 || tios.ID == 438 || tios.ID == 439) //LastModif
								&& value.Length > 0)
							{
								DateTime dt;
								// TryParse uses the current culture. A date that parses is
								// rewritten as year-month-day, with month and day padded to two
								// digits. Text that does not parse is kept unchanged.
								if(DateTime.TryParse(value, out dt))
								{
									value = dt.Year + "-" + dt.Month.ToString("D2") + "-" + dt.Day.ToString("D2");
								}
							}
							#endregion
						}
						#region Refinement
						// Since the flag is sticky, every row after the first fallback goes
						// through PatikslintaReiksmeJeiGKTR2014, whether or not that row's own
						// value came from 2014. Add throws if two rows share a Pavadinimas.
						if(ReadCompatibility2014)
						{
							XDATAValueCollection.Add(pavadinimas, tios.PatikslintaReiksmeJeiGKTR2014(value));
						}
						else
						{
							XDATAValueCollection.Add(pavadinimas, value);
						}

						// This test uses the unrefined local value. An empty read-only value is
						// replaced by the row's fixed value.
						if(tios.TikSkaitymui && value.Length == 0)
						{
							XDATAValueCollection[pavadinimas] = tios.FiksuotaReiksme;
						}
						#endregion
					}

					// These steps run only when at least one value came from the 2014 path.
					if(ReadCompatibility2014)
					{
						#region Kortelės medžiagų tiesinėse linijose konvertacija
						if(m_IsKortele)
						{
							// The indexers require the keys Medz1 to Medz12 and Diam_i1 to
							// Diam_i12 to be present. For example, with Medz3 set to bet and
							// Diam_i3 set to 200, Diam_i3 becomes empty and Diam_v3 becomes 200.
							for(int i = 1; i <= 12; i++)
							{
								string medz_key = "Medz" + i.ToString();
								string diamIsore_key = "Diam_i" + i.ToString();
								string diamVide_key = "Diam_v" + i.ToString();

								string medz = XDATAValueCollection[medz_key];
								string diamIsore = XDATAValueCollection[diamIsore_key];

								if(diamIsore.Length > 0)
								{
									if(medz == "ker" || medz == "ket" || medz == "bet" || medz == "glžb" || medz == "pln")
									{
										XDATAValueCollection[diamIsore_key] = "";
										XDATAValueCollection[diamVide_key] = diamIsore;
									}
								}
							}
						}
						else
						{
							// The same move for an entity that is not a Kortele. It happens only
							// when all three keys exist, and visibility is swapped only if
							// Diam_isor was visible.
							if(XDATAValueCollection.ContainsKey("Medziaga")
							&& XDATAValueCollection.ContainsKey("Diam_isor")
							&& XDATAValueCollection.ContainsKey("Diam_vid"))
							{
								string medz = XDATAValueCollection["Medziaga"];
								string diamIsore = XDATAValueCollection["Diam_isor"];

								if(diamIsore.Length > 0)
								{
									if(medz == "ker" || medz == "ket" || medz == "bet" || medz == "glžb" || medz == "pln")
									{
										XDATAValueCollection["Diam_isor"] = "";
										XDATAValueCollection["Diam_vid"] = diamIsore;
										if(AttributesVisibilityCollection["Diam_isor"])
										{
											AttributesVisibilityCollection["Diam_isor"] = false;
											AttributesVisibilityCollection["Diam_vid"] = true;
										}
									}
								}
							}
						}
						#endregion
						// For an entity without annotation texts, this hides every property. That
						// includes any visibility read earlier from Id block attributes.
						if(m_Texts2014 != null &&
							m_Texts2014.Count == 0)
						{
							//nebeliko funkcinių tekstų, nulinam visus atributus
							foreach(string attName in m_TIOrow.SavybiuSarasas)
							{
								AttributesVisibilityCollection[attName] = false;
							}
						}
					}
				}


				#endregion
				#region Kortelė - DirPoints ir WellCover
				if(m_IsKortele)
				{
					// Each non-null DirPoint is synced with the values that were just read, with
					// the last argument true. The constructor passes true here and Renew passes
					// false.
					KorteleDirPoints = m_DwgIdPointsAnnotations.GetDirPoints2020(m_Ent, m_acTrans);
					foreach(var DirPoint in KorteleDirPoints)
					{
						if(DirPoint != null)
						{
							DirPoint.SyncCard(XDATAValueCollection, m_acTrans,
								ref m_DwgIdPointsAnnotations, true);
						}
					}

					// The well cover is found through m_LinkGUID. A nested TIOentity reads it, and
					// its Altitude key must exist, or the indexer throws.
					WellCoverObjectId = m_DwgIdPointsAnnotations.GetCardWellCover(m_LinkGUID);
					if(WellCoverObjectId != ObjectId.Null)
					{
						TIOentity TIOwell = new TIOentity(WellCoverObjectId, m_acTrans, ref m_DwgIdPointsAnnotations);
						//paimam reikšmę apskaičiuotą šulinio k.a., įrašom į kortelę
						XDATAValueCollection["Altitude"] = TIOwell.XDATAValueCollection["Altitude"];
						HasWellCover = true;
					}

					// The layout name is Nom_nr joined to Kort_nr with an underscore; for example
					// 12 and 5 give 12_5. When no such layout exists, the layout id stays Null and
					// the name stays empty.
					string KorteleNomNr = KortelesNr();
					LayoutManager layoutManager = LayoutManager.Current;
					ObjectId layoutId = layoutManager.GetLayoutId(KorteleNomNr);
					if(layoutId.IsValid)
					{
						KorteleLayoutId = layoutId;
						KorteleLayoutName = KorteleNomNr;
					}
				}
				#endregion
			}
		}
		/// <summary>
		/// Matches each attribute tag either to a 2020 name or, through Savybes2014_2020, to a 2014
		/// name, and records visibility and text under the 2020 name. AttSearch collects the names
		/// that were found. If no name is found at all, the constructor defaults are left in place.
		/// </summary>
		private void FillAttributesCollections(BlockReference BlockRef)
		{
			List<string> AttSearch = new List<string>();
			foreach(ObjectId attId in BlockRef.AttributeCollection)
			{
				AttributeReference att = (AttributeReference)m_acTrans.GetObject(attId, OpenMode.ForRead);
				string attName = att.Tag;
				if(m_TIOrow.SavybiuSarasas.Contains(attName))
				{
					AttSearch.Add(attName);
					AttributesVisibilityCollection[attName] = att.Invisible ? false : true;
					m_InitialAttribRefValues2020[attName] = att.TextString;
				}
				else if(m_TIOrow.Savybes2014_2020.Keys.Contains(attName))
				{
					string value2020Name = m_TIOrow.Savybes2014_2020[attName];
					AttributesVisibilityCollection[value2020Name] = att.Invisible ? false : true;
					m_InitialAttribRefValues2020by2014[value2020Name] = att.TextString;
					AttSearch.Add(value2020Name);
				}
			}

			// When some properties matched but not all, the missing ones take the row's preferred
			// Matoma. For example, with five names of which three matched, the other two fall back
			// to Matoma.
			if(AttSearch.Count > 0 && AttSearch.Count != m_TIOrow.SavybiuSarasas.Count)
			{
				//kam nors nerado
				foreach(string attName in m_TIOrow.SavybiuSarasas)
				{
					if(!AttSearch.Contains(attName))
					{
						//pams pagal preferuojamą matomumą
						AttributesVisibilityCollection[attName] = m_TIOrow.FindTIOSrowByPavadinimas(attName).Matoma;
					}
				}
			}

			// A Kortele with no 2020 Kort_nr attribute is read as a 2014 card. Its values are used
			// only when exactly 119 of them come back.
			if(m_IsKortele)
			{
				//bandysim nuskaityti kaip 2014-koomu kortele
				if(m_InitialAttribRefValues2020["Kort_nr"] == null)
				{
					List<string> Full2014values = BlockRef.ReadKortele2014(m_acTrans);
					if(Full2014values != null && Full2014values.Count == 119) //je skaito taip, kad nesuskaito nulinės reikšmės
					{
						foreach(string value362name in m_TIOrow.Savybes2020_2014.Keys)
						{
							// For a Kortele, the values in Savybes2020_2014 must be integers,
							// because int.Parse throws otherwise. A mapping value of 3 takes
							// element 3 of the list.
							int Nr2014 = int.Parse(m_TIOrow.Savybes2020_2014[value362name]);
							m_InitialAttribRefValues2020by2014[value362name] = Full2014values[Nr2014];
						}
					}

					//uždelsiam rodyti kortelės atributus iki reinicijalizacijos
					foreach(string attName in m_TIOrow.SavybiuSarasas)
					{
						// Every property is hidden except Kort_nr, so only the card number shows
						// until the values are written again.
						AttributesVisibilityCollection[attName] = false;
					}
					AttributesVisibilityCollection["Kort_nr"] = true;
				}
			}
		}
		#endregion

		#region Privatūs metodai
		/// <summary>
		/// Loads the block definition named by the code from the template if it is missing, then
		/// renews it. The new reference takes its position, scale and rotation from geom, and its
		/// layer and line weight from the entity. m_LinkGUID must already be set, because it is
		/// stamped onto the block and registered in the shared index under m_Code.
		/// </summary>
		private void InsertIdBlockRef(BlockTable BT, BlockTableRecord CurSpace, IdBlockRefGeometry geom)
		{
			if(!BT.Has(m_Code))
			{
				m_acCurDb.CopyReplaceBlockFromTemplateDatabase(m_acTrans, m_Code);
			}

			ObjectId newBlockDefId = BT[m_Code];
			BlockTableRecord BtrCode = (BlockTableRecord)m_acTrans.GetObject(newBlockDefId, OpenMode.ForRead);
			BtrCode = BtrCode.RenewByTemplate(m_TIOrow, m_acTrans, BT);
			BlockReference target = new BlockReference(geom.Position, BtrCode.ObjectId);
			target.ScaleFactors = new Scale3d(geom.ScaleFactor);

			target.Layer = m_Ent.Layer;
			// An entity with color index 255 gets an Id block with index 7. Any other color is
			// copied as it is.
			if(m_Ent.ColorIndex == 255)
			{
				target.ColorIndex = 7;
			}
			else
			{
				target.Color = m_Ent.Color;
			}
			target.LineWeight = m_Ent.LineWeight;
			target.Rotation = geom.Rotation;

			ObjectId BlkId = CurSpace.AppendEntity(target);
			m_acTrans.AddNewlyCreatedDBObject(target, true);
			// The linetype is set only after the reference has been added to the database and the
			// transaction.
			target.Linetype = m_Code;
			target.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
			m_DwgIdPointsAnnotations.AddIdPoint2020(m_Code, BlkId, m_LinkGUID);
			// The attribute references must be appended before FillAttribRefValues2020 can write
			// the collected values and visibility into them.
			target.NewBlockRefAppendAttribFromBlockDef(m_acTrans, BtrCode);

			target.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
		}

		string KortelesNr()
		{
			// The indexers require both Nom_nr and Kort_nr to be present in the collection.
			return XDATAValueCollection["Nom_nr"] + "_" + XDATAValueCollection["Kort_nr"];
		}
		#endregion

		#region Viešieji metodai
		/// <summary>
		/// A new GUID in N format, which is 32 hex digits with no hyphens, replaces the link when
		/// it is empty, or always when KeepExisting is false. Only the entity is re-stamped; Id
		/// blocks that already carry the old GUID are left untouched.
		/// </summary>
		public void InitializeLinkGUID(bool KeepExisting = true)
		{
			if(m_LinkGUID.Length == 0 || !KeepExisting)
			{
				m_LinkGUID = Guid.NewGuid().ToString("N");
				m_Ent.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
			}
		}
		#region Redraw, create new or renew
		/// <summary>
		/// Paims esamus dialoginius duomenis ir paraižys objektą. 
		/// Net jeigu žybsnys, brėžys bet kokius savybių
		/// </summary>
		public void UpdateCreateObjectData(Point3d entPickPoint, int blockRefScalePercent, bool ReCreateIdBlockRefs)
		{
			BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
			BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);
			// The constructor opened the entity for read, so it must be opened for write before
			// the property changes below.
			m_Ent.UpgradeOpen();
			//išsisinchronizuoja su XData būsena
			//linetype
			if(m_Ent.Linetype != m_Code)
			{
				// The linetype named by the code is copied from the template database when the
				// drawing does not have it yet.
				LinetypeTable lt = (LinetypeTable)m_acTrans.GetObject(m_acCurDb.LinetypeTableId, OpenMode.ForRead);
				if(!lt.Has(m_Code))
				{
					m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, m_Code);
				}
				m_Ent.Linetype = m_Code;
			}
			//spalva
			if(m_Ent.ColorIndex == 256 || m_Ent.ColorIndex == 0)
			{
				m_Ent.ColorIndex = (int)m_TIOrow.Spalva;
			}

			double elevation = 0.0;
			bool elevationOk = false;
			// Only these six codes sync Z with Altitude. If the value fails to parse, elevationOk
			// stays false and no Z is changed, neither on the entity nor on its Id blocks.
			if(m_Code == "2121" || m_Code == "2122"
				|| m_Code == "2131" || m_Code == "2132" || m_Code == "2133" || m_Code == "2134")
			{
				if(XDATAValueCollection.ContainsKey("Altitude"))
				{
					elevation = XDATAValueCollection["Altitude"].ToMyDouble(out elevationOk);
				}

				if(elevationOk)
				{
					if(m_EntId.ObjectClass.DxfName == "INSERT")
					{
						BlockReference newinsert = (BlockReference)m_Ent;
						if(newinsert.Position.Z != elevation)
						{
							newinsert.Position = new Point3d(newinsert.Position.X,
								newinsert.Position.Y, elevation);
						}
					}
					else
					{
						Polyline polyline = (Polyline)m_Ent;
						if(polyline.Elevation != elevation)
						{
							polyline.Elevation = elevation;
						}
					}
				}
			}

			// Writes the collection with the last argument false; Renew passes true.
			m_Ent.AttachXDataGKTR2020(m_acTrans, XDATAValueCollection, false);

			// Erasing the Id blocks and clearing the list sends a line entity into the final
			// branch, which creates new ones.
			if(!m_EntIsBlockRef & ReCreateIdBlockRefs)
			{
				foreach(IdPointsAnnotations.IdPoint2020 idPoint in m_IdPoints2020)
				{
					DBObject obj = m_acTrans.GetObject(idPoint.ObjectId, OpenMode.ForWrite);
					obj.Erase();
				}
				m_IdPoints2020.Clear();
			}

			// Three cases follow. A block reference renews itself. An entity with Id blocks renews
			// each of them. Any other entity gets new Id blocks.
			if(m_EntIsBlockRef)
			{
				//<=2713
				//jei redraw mygtuku traukiam seno tipo objektą su anotacijomis, Id bloku neturės ir gali būti tik viena anotacija
				BlockReference target = ((BlockReference)m_Ent).RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);
				target.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
			}
			else if(m_IdPoints2020.Count > 0)
			{
				foreach(IdPointsAnnotations.IdPoint2020 idPoint in m_IdPoints2020)
				{
					BlockReference target = (BlockReference)m_acTrans.GetObject(idPoint.ObjectId, OpenMode.ForRead);
					target = target.RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);
					target.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
					// The renewed reference may still be open for read, so it is upgraded before
					// its properties are changed.
					if(!target.IsWriteEnabled)
					{
						target.UpgradeOpen();
					}

					if(target.Layer != m_Ent.Layer)
					{
						target.Layer = m_Ent.Layer;
					}
					if(target.Linetype != m_Ent.Linetype)
					{
						target.Linetype = m_Ent.Linetype;
					}
					if(m_Ent.ColorIndex != 255)
					{
						if(target.Color != m_Ent.Color)
						{
							target.Color = m_Ent.Color;
						}
					}
					else if(target.ColorIndex != 7)
					{
						target.ColorIndex = 7;
					}

					if(target.LineWeight != m_Ent.LineWeight)
					{
						target.LineWeight = m_Ent.LineWeight;
					}

					if(elevationOk)
					{
						if(target.Position.Z != elevation)
						{
							target.Position = new Point3d(target.Position.X,
								target.Position.Y, elevation);
						}
					}
				}
			}
			else
			{//sukuriam naują idpoint
				// Makes sure a link GUID exists before InsertIdBlockRef stamps it onto the new
				// blocks.
				InitializeLinkGUID();

				//<=2716
				if(m_IdBlockRefsGeometryList.Count > 0)
				{
					//sukūrėm iš seno tipo, tai ir kuriam tą objektą subloką, kuris buvo ir kitais atvejais pasirodęs
					foreach(IdBlockRefGeometry geom in m_IdBlockRefsGeometryList)
					{
						if(elevationOk)
						{
							// Only the Z of the stored position is replaced by the synced
							// elevation.
							IdBlockRefGeometry geom2 = geom;
							geom2.Position = new Point3d(geom.Position.X, geom.Position.Y, elevation);
							InsertIdBlockRef(BT, CurSpace, geom2);
						}
						else
						{
							InsertIdBlockRef(BT, CurSpace, geom);
						}
					}
				}
				else
				{
					IdBlockRefGeometry geom = new IdBlockRefGeometry();
					geom.Rotation = m_Ent.GetIdBlockRefRotation(entPickPoint, out Point3d projPoint);
					geom.Position = projPoint;
					// For example, a drawing with Ltscale 2 and a scale percent of 50 gives a
					// scale factor of 1.0.
					geom.ScaleFactor =
						m_acCurDb.Ltscale * blockRefScalePercent / 100;
					InsertIdBlockRef(BT, CurSpace, geom);
				}
			}

			// The old annotation texts are erased only after their data has been migrated into the
			// collections and the Id blocks.
			if(!m_EntIsBlockRef && m_Texts2014.Count > 0)
			{
				foreach(IdPointsAnnotations.Annotation2014 anno in m_Texts2014)
				{
					DBObject obj = m_acTrans.GetObject(anno.ObjectId, OpenMode.ForWrite);
					obj.Erase();
				}
			}
		}
		public void Renew(bool pagalKortDlg = false)
		{
			BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
			BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);
			m_Ent.UpgradeOpen();
			// Duplicate vertices are removed only from a polyline whose length is greater than
			// zero.
			if(m_isPolyline)
			{
				Polyline pline = (Polyline)m_Ent;
				if(pline.Length > 0)
				{
					//galbūt ne visa tipologija įkelta su šalinimo veiksmais
					pline.WeedDuplicateVertices(m_acTrans);
				}
			}

			//išsisinchronizuoja su XData būsena
			//linetype
			if(m_Ent.Linetype != m_Code)
			{
				LinetypeTable lt = (LinetypeTable)m_acTrans.GetObject(m_acCurDb.LinetypeTableId, OpenMode.ForRead);
				if(!lt.Has(m_Code))
				{
					m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, m_Code);
				}
				m_Ent.Linetype = m_Code;
			}
			//spalva
			if(m_Ent.ColorIndex == 256 || m_Ent.ColorIndex == 0)
			{
				m_Ent.ColorIndex = (int)m_TIOrow.Spalva;
			}

			bool altitudeOk = false;
			double altitude = 0.0;
			if(XDATAValueCollection.ContainsKey("Altitude"))
			{
				if(MyConstants.ObjectsToChangeZbyAltitude.Contains(m_Code))
				{
					string alt_string = XDATAValueCollection["Altitude"];
					// Drops the first three characters of a value that starts with %% and is
					// longer than three characters. For example, %%c12.5 becomes 12.5, and that
					// cleaned value is stored back into the collection.
					if(alt_string.StartsWith("%%") && alt_string.Length > 3)
					{
						alt_string = alt_string.Substring(3);
						XDATAValueCollection["Altitude"] = alt_string;
					}

					altitude = alt_string.ToMyDouble(out altitudeOk);
					if(altitudeOk)
					{
						if(m_EntIsBlockRef)
						{
							BlockReference test = (BlockReference)m_Ent;
							if(test.Position.Z != altitude)
							{
								test.Position = new Point3d(test.Position.X, test.Position.Y, altitude);
							}
						}
						else
						{
							Polyline pl = (Polyline)m_Ent;
							if(pl.Elevation != altitude)
							{
								pl.Elevation = altitude;
							}
						}
					}
				}
				else if(m_Code.StartsWith("3"))//izometriniai aukštį visada reikia nunulinti
				{
					BlockReference test = (BlockReference)m_Ent;
					if(test.Position.Z != 0.0)
					{
						test.Position = new Point3d(test.Position.X, test.Position.Y, 0.0);
					}
				}
			}

			//fiksuotos reikšmės
			foreach(TIOS_Row tios in m_TIOrow.Savybes)
			{
				#region Traktuotės naujame skaityme BEI senam
				//savėje galimas did/raid
				string pavadinimas = tios.Pavadinimas;

				//<=2716
				if(tios.TikSkaitymui && XDATAValueCollection[pavadinimas] != tios.FiksuotaReiksme)
				{
					XDATAValueCollection[pavadinimas] = tios.FiksuotaReiksme;
				}

				if(pavadinimas == "Kiekis")
				{
					if(XDATAValueCollection[pavadinimas].Length == 0)
					{
						XDATAValueCollection[pavadinimas] = "1";
						AttributesVisibilityCollection[pavadinimas] = false;
					}
					else if(XDATAValueCollection[pavadinimas] == "1")
					{
						AttributesVisibilityCollection[pavadinimas] = false;
					}
				}
				else if(pavadinimas == "Busena" && XDATAValueCollection[pavadinimas].Length == 0)
				{
					XDATAValueCollection[pavadinimas] = "v";
				}
				#endregion
			}
			if(m_IsKortele)
			{
				// A Kortele stores its combined number, such as 12_5, under the key Kortele before
				// the XData is written.
				XDATAValueCollection["Kortele"] = KortelesNr();
			}

			// The XData is written here, before the cover blanking below. So on cover codes only
			// the attribute text of Kort_nr and Nom_nr becomes empty; the XData keeps their
			// previous values.
			m_Ent.AttachXDataGKTR2020(m_acTrans, XDATAValueCollection, true);
			if(m_EntIsBlockRef)
			{
				BlockReference target = ((BlockReference)m_Ent).RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);

				//visas šulinio atributas keisim į tarpus
				if(MyCommands.DataSet.TIO.CoverNamesList.Contains(m_Code))
				{
					if(XDATAValueCollection.ContainsKey("Kort_nr") && XDATAValueCollection["Kort_nr"].Length > 0)
					{
						XDATAValueCollection["Kort_nr"] = "";
					}
					if(XDATAValueCollection.ContainsKey("Nom_nr") && XDATAValueCollection["Nom_nr"].Length > 0)
					{
						XDATAValueCollection["Nom_nr"] = "";
					}
				}

				target.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);

				if(m_IsKortele)
				{
					InitializeLinkGUID();
					// Only a call from the card dialog pushes values out to the DirPoints and to
					// the well cover.
					if(pagalKortDlg)
					{
						foreach(IdPointsAnnotations.DirPoint2020 dirPoint in KorteleDirPoints)
						{
							if(dirPoint != null)
							{
								dirPoint.SyncCard(XDATAValueCollection, m_acTrans,
									ref m_DwgIdPointsAnnotations, false);
							}
						}
						// This copies Altitude from the card onto the cover, the reverse of the
						// constructor, and clears the cover's numbers. The cover is renewed only
						// when one of these changes actually happened.
						if(WellCoverObjectId != ObjectId.Null)
						{
							TIOentity TIOWC = new TIOentity(WellCoverObjectId, m_acTrans, ref m_DwgIdPointsAnnotations);
							bool RenewWC = false;
							if(TIOWC.XDATAValueCollection["Altitude"] != XDATAValueCollection["Altitude"])
							{
								TIOWC.XDATAValueCollection["Altitude"] = XDATAValueCollection["Altitude"];
								RenewWC = true;
							}
							if(TIOWC.XDATAValueCollection.ContainsKey("Kort_nr") && TIOWC.XDATAValueCollection["Kort_nr"].Length > 0)
							{
								TIOWC.XDATAValueCollection["Kort_nr"] = "";
								RenewWC = true;
							}
							if(TIOWC.XDATAValueCollection.ContainsKey("Nom_nr") && TIOWC.XDATAValueCollection["Nom_nr"].Length > 0)
							{
								TIOWC.XDATAValueCollection["Nom_nr"] = "";
								RenewWC = true;
							}
							if(RenewWC)
							{
								TIOWC.Renew();
							}
						}
					}

					// Renames the layout to KorteleLayoutName, which the caller may have changed.
					// Every Kortele2020 reference on that layout is then refilled from a freshly
					// recalculated KorteleData.
					if(KorteleLayoutId != ObjectId.Null)
					{
						//iš savo atributų suformuojam naują layout vardą
						Layout CardLayout = (Layout)m_acTrans.GetObject(KorteleLayoutId, OpenMode.ForWrite);
						CardLayout.LayoutName = KorteleLayoutName;

						BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(CardLayout.BlockTableRecordId, OpenMode.ForRead);
						foreach(ObjectId id in btr)
						{
							if(id.ObjectClass.DxfName == "INSERT")
							{
								BlockReference blkRef = (BlockReference)m_acTrans.GetObject(id, OpenMode.ForWrite);
								if(blkRef.OriginName() == "Kortele2020")
								{
									KorteleData kd = new KorteleData(this);
									kd.ReCalculate(false);
									blkRef.FillAttribRefValues2020(m_acTrans, kd.Data, null);
								}
							}
						}

					}
				}
			}
			else if(m_isText)
			{
				DBText text = (DBText)m_Ent;
				// Text entities get the Times New Roman style, which is created if needed.
				if(text.TextStyleName != "Times New Roman")
				{
					text.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
				}
			}
			else if(m_IdPoints2020.Count > 0)
			{
				foreach(IdPointsAnnotations.IdPoint2020 idPoint in m_IdPoints2020)
				{
					BlockReference target = (BlockReference)m_acTrans.GetObject(idPoint.ObjectId, OpenMode.ForWrite);
					target = target.RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);
					target.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
					if(!target.IsWriteEnabled)
					{
						target.UpgradeOpen();
					}

					if(target.Layer != m_Ent.Layer)
					{
						target.Layer = m_Ent.Layer;
					}
					if(target.Linetype != m_Ent.Linetype)
					{
						target.Linetype = m_Ent.Linetype;
					}
					if(m_Ent.ColorIndex != 255)
					{
						if(target.Color != m_Ent.Color)
						{
							target.Color = m_Ent.Color;
						}
					}
					else if(target.ColorIndex != 7)
					{
						target.ColorIndex = 7;
					}

					if(target.LineWeight != m_Ent.LineWeight)
					{
						target.LineWeight = m_Ent.LineWeight;
					}

					if(altitudeOk)
					{
						if(target.Position.Z != altitude)
						{
							target.Position = new Point3d(target.Position.X, target.Position.Y, altitude);
						}
					}

					// For these codes the Id block is turned by the difference between the
					// rotation it should have and the rotation it has. For example, 1.2 rad
					// against 0.7 rad gives a turn of 0.5 rad about its position. It is then moved
					// back onto the entity only if its position is not the projected point.
					if(MyConstants.NetworksWithDiferentLineWeihgt.Contains(m_Code))
					{
						//idpointą reikia sukioti, nes keitėsi dydis
						Point3d new_pos;
						double new_rotation = m_Ent.GetIdBlockRefRotation(target.Position, out new_pos);
						new_rotation -= target.Rotation;
						target.TransformBy(Matrix3d.Rotation(new_rotation, target.Normal, target.Position));

						if(target.Position != new_pos)
						{
							//where is block reference, is not where it should be by the side of line entity
							target.MoveIdPoint2020OnEntity(m_Ent);
						}
					}
					else
					{
						target.MoveIdPoint2020OnEntity(m_Ent);
					}
				}
			}
			else
			{//paverskim jį į info bloką
				InitializeLinkGUID();

				if(m_IdBlockRefsGeometryList.Count > 0)
				{
					//sukūrėm iš seno tipo, tai ir kuriam tą objektą subloką, kuris buvo ir kitais atvejais pasirodęs
					foreach(IdBlockRefGeometry geom in m_IdBlockRefsGeometryList)
					{
						if(altitudeOk)
						{
							IdBlockRefGeometry geom2 = geom;
							geom2.Position = new Point3d(geom.Position.X, geom.Position.Y, altitude);
							InsertIdBlockRef(BT, CurSpace, geom2);
						}
						else
						{
							InsertIdBlockRef(BT, CurSpace, geom);
						}
					}
				}
				else
				{
					// Without stored geometry, a single Id block is created only for numeric codes
					// above 2000. For example, 2121 gets one, while 1500 or a code that is not a
					// number gets none.
					int iCode = m_Code.ToMyInteger(out bool codeOk);
					if(codeOk && iCode > 2000)
					{
						//jei jis tipologijoj kažkada netiko į geometrinį, bet nebe toks
						IdBlockRefGeometry geom = new IdBlockRefGeometry();
						geom.ScaleFactor = m_acCurDb.Ltscale;
						Point3d ent_position = m_Ent.GetIdBlockRefPosition();
						geom.Rotation = m_Ent.GetIdBlockRefRotation(ent_position, out Point3d projPoint);
						geom.Position = ent_position;
						InsertIdBlockRef(BT, CurSpace, geom);
					}
				}
			}

			//nors redrawnus į naują tipą keičiam, ols ir jie gali naudoti kelias anotacijas, o jos dabar nereikalingos
			if(!m_EntIsBlockRef && m_Texts2014.Count > 0)
			{
				foreach(IdPointsAnnotations.Annotation2014 anno in m_Texts2014)
				{
					DBObject obj = m_acTrans.GetObject(anno.ObjectId, OpenMode.ForWrite);
					obj.Erase();
				}
			}
		}

		public void ReplacePointObject(TIO_Row NewTIOrow, BlockTable BT, ref BlockTableRecord CurSpace)
		{
			// The block definition for the new code must already be in BT, because the indexer
			// does not load it from the template.
			BlockReference br = (BlockReference)m_Ent;
			BlockRefParameters BRparam = new BlockRefParameters(br, m_acTrans);
			string newkey = NewTIOrow.Kodas;
			ObjectId newBlockDefId = BT[newkey];
			BlockTableRecord newBLR = (BlockTableRecord)m_acTrans.GetObject(newBlockDefId, OpenMode.ForRead);

			BlockReference target = new BlockReference(Point3d.Origin, newBlockDefId);
			BlockScaling blkScaling = newBLR.BlockScaling;
			// When the new definition needs uniform scaling but the old transform is not uniform,
			// it uses the old rotation and position and the smaller of the X and Y scales. For
			// example, scales of 2 and 3 give a uniform scale of 2.
			if(blkScaling == BlockScaling.Uniform && !BRparam.BlockTransform.IsUniformlyScaled())
			{
				target.Rotation = br.Rotation;
				double minValue = br.ScaleFactors.X;
				if(minValue > br.ScaleFactors.Y)
				{
					minValue = br.ScaleFactors.Y;
				}
				target.ScaleFactors = new Scale3d(minValue);
				target.Position = br.Position;
			}
			else
			{
				target.TransformBy(BRparam.BlockTransform);
			}

			ObjectId BlkId = CurSpace.AppendEntity(target);
			m_acTrans.AddNewlyCreatedDBObject(target, true);
			target.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
			target.NewBlockRefAppendAttribFromBlockDef(m_acTrans, newBLR);
			target.SetByParameters(m_acTrans, BRparam, NewTIOrow);//iš senos br į naują

			// The XData is read from the old reference before it is erased at the end. Only names
			// in the new row's SavybiuSarasas are kept, and KODAS is set to the new code.
			Dictionary<string, string> XDataValues = m_Ent.GetXDataValuesGKTR2020(NewTIOrow.SavybiuSarasas);
			if(XDataValues.ContainsKey("KODAS") && XDataValues["KODAS"] != NewTIOrow.Kodas)
			{
				XDataValues["KODAS"] = NewTIOrow.Kodas;
			}
			target.AttachXDataGKTR2020(m_acTrans, XDataValues,
				rewriteResizableProperties: false);
			br.UpgradeOpen();
			br.Erase();
		}

		public void ChangeLineAreaObject(TIO_Row NewTIOrow, BlockTable BT, ref BlockTableRecord CurSpace,
			bool AllowMultiPolySwapping)
		{
			//nauja
			string newName = NewTIOrow.Kodas;

			Entity new_ent = null;
			// An MLINE becomes a new multiline when the target is PolilinijaMultilinija and
			// swapping is off, and becomes a polyline when swapping is allowed or the target is
			// Polilinija. An LWPOLYLINE becomes a multiline only when swapping is allowed. Every
			// other case keeps the entity and changes it in place.
			switch(m_EntId.ObjectClass.DxfName)
			{
				case "MLINE":
					if(NewTIOrow.Geometrinis_elementas == GeometrinisElementas.PolilinijaMultilinija && !AllowMultiPolySwapping)
					{
						new_ent = ((Mline)m_Ent).ToNewMline(m_acTrans, CurSpace, newName);
					}
					else if(NewTIOrow.Geometrinis_elementas == GeometrinisElementas.Polilinija ||
						(NewTIOrow.Geometrinis_elementas == GeometrinisElementas.PolilinijaMultilinija &&
						AllowMultiPolySwapping))//paverčiame į polilinją
					{
						new_ent = ((Mline)m_Ent).ToPolyline(m_acTrans, CurSpace);
					}
					break;
				case "LWPOLYLINE":
					{
						if(NewTIOrow.Geometrinis_elementas == GeometrinisElementas.PolilinijaMultilinija && AllowMultiPolySwapping)
						{
							new_ent = ((Polyline)m_Ent).ToMultiline(m_acTrans, CurSpace, newName);
						}
					}
					break;
				default:
					break;
			}

			// The values are read from the old entity before any erase happens.
			Dictionary<string, string> XDataValuesOld = m_Ent.GetXDataValuesGKTR2020(NewTIOrow.SavybiuSarasas);
			if(XDataValuesOld.ContainsKey("KODAS") && XDataValuesOld["KODAS"] != NewTIOrow.Kodas)
			{
				XDataValuesOld["KODAS"] = NewTIOrow.Kodas;
			}
			if(new_ent != null)
			{
				m_Ent.UpgradeOpen();
				m_Ent.Erase();
				new_ent.AttachXDataGKTR2020(m_acTrans, XDataValuesOld,
					rewriteResizableProperties: false);
				new_ent.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
			}
			else
			{
				// In the in-place case, XData not listed for the new row is removed before the new
				// values are attached.
				m_Ent.EraseUnnecessaryXDATA(NewTIOrow.SavybiuSarasas);

				m_Ent.AttachXDataGKTR2020(m_acTrans, XDataValuesOld,
					rewriteResizableProperties: false);

				m_Ent.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
			}

			// New Id blocks copy each old block's transform and link; they are registered under
			// the new code. All old Id blocks are erased afterwards in either case.
			if(NewTIOrow.Savybes.Count > 0 && m_IdPoints2020 != null && m_IdPoints2020.Count > 0)
			{
				if(new_ent != null)
				{
					// The new entity receives the same GUID, so the new Id blocks created below
					// stay linked to it.
					new_ent.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
				}

				if(!BT.Has(newName))
				{
					m_acCurDb.CopyReplaceBlockFromTemplateDatabase(m_acTrans, newName);
				}
				ObjectId newBlockDefId = BT[newName];
				BlockTableRecord BtrNewName = (BlockTableRecord)m_acTrans.GetObject(newBlockDefId, OpenMode.ForRead);
				BtrNewName = BtrNewName.RenewByTemplate(NewTIOrow, m_acTrans, BT);

				foreach(IdPointsAnnotations.IdPoint2020 idPoint in m_IdPoints2020)
				{
					ObjectId idpointId = idPoint.ObjectId;

					BlockReference br = (BlockReference)m_acTrans.GetObject(idpointId, OpenMode.ForRead);
					BlockRefParameters BRparam = new BlockRefParameters(br, m_acTrans);
					BlockReference target = new BlockReference(Point3d.Origin, newBlockDefId);

					// Each new Id block copies the full transform of the old block it replaces.
					target.TransformBy(BRparam.BlockTransform);

					ObjectId NewIdPointId;
					NewIdPointId = CurSpace.AppendEntity(target);
					m_acTrans.AddNewlyCreatedDBObject(target, true);
					target.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
					target.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);

					m_DwgIdPointsAnnotations.AddIdPoint2020(newName, NewIdPointId, m_LinkGUID);

					target.NewBlockRefAppendAttribFromBlockDef(m_acTrans, BtrNewName);
					target.SetByParameters(m_acTrans, BRparam);
				}
			}

			if(m_IdPoints2020 != null)
			{
				foreach(IdPointsAnnotations.IdPoint2020 idPoint in m_IdPoints2020)
				{
					DBObject idPoint_DB = m_acTrans.GetObject(idPoint.ObjectId, OpenMode.ForWrite);
					idPoint_DB.Erase();
				}
			}
		}

		public void CopyLineObjectIdPoint2020(Point3d entPickPoint)
		{
			// Does nothing when the entity has no Id blocks. The copy uses the X scale of the
			// first block and the current m_LinkGUID.
			if(m_IdPoints2020.Count > 0)
			{
				BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
				BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);

				IdPointsAnnotations.IdPoint2020 idPoint = m_IdPoints2020[0];
				BlockReference BlkRef = (BlockReference)m_acTrans.GetObject(idPoint.ObjectId, OpenMode.ForRead);
				IdBlockRefGeometry geom = new IdBlockRefGeometry();
				geom.Rotation = m_Ent.GetIdBlockRefRotation(entPickPoint, out Point3d projPoint);
				geom.Position = projPoint;
				geom.ScaleFactor = BlkRef.ScaleFactors.X;
				InsertIdBlockRef(BT, CurSpace, geom);
			}
		}

		public void DivideLinearObject(Point3dCollection DividePoints)
		{
			BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
			BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);
			m_Ent.UpgradeOpen();
			// Requires a polyline. If GetSplitCurves returns no pieces, nothing is erased or
			// changed.
			Polyline LineObject = (Polyline)m_Ent;
			DBObjectCollection splitLines = LineObject.GetSplitCurves(DividePoints);
			bool LineIsMyType = m_TIOrow != null;

			if(splitLines.Count > 0)//objektas nebus suardytas, jei padalinti nepavyks
			{
				LineObject.Erase();

                // Default scale, used only when the line had no Id blocks. When the blocks differ,
                // the X scale of the last one checked wins.
                double IdBlkScale = 0.5;
				bool idpoint2020present = m_IdPoints2020 != null && m_IdPoints2020.Count > 0;

				#region Delete IdPoints2020
                if(idpoint2020present)
                {
                    foreach(IdPointsAnnotations.IdPoint2020 idPoint in m_IdPoints2020)
                    {
                        BlockReference idBlk = (BlockReference)m_acTrans.GetObject(idPoint.ObjectId, OpenMode.ForWrite);
                        if(IdBlkScale != idBlk.ScaleFactors.X)
                        {
                            //neturėtų keistis, bet saugiau
                            IdBlkScale = idBlk.ScaleFactors.X;
                        }
                        idBlk.Erase();
                    }
                }
				#endregion

				foreach(DBObject obj in splitLines)
				{
					Polyline newLine = (Polyline)obj;
					CurSpace.AppendEntity(newLine);
					m_acTrans.AddNewlyCreatedDBObject(newLine, true);
					// Each piece gets its own new GUID, and only when the row lists properties.
					// m_LinkGUID is overwritten for each piece, so InsertIdBlockRef stamps that
					// piece's GUID; after the loop it holds the last piece's GUID.
					if(LineIsMyType && m_TIOrow.SavybiuSarasas.Count > 0)
					{
						m_LinkGUID = Guid.NewGuid().ToString("N");
						newLine.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
						#region Create new IdPoint2020
						if(idpoint2020present)
						{
							//<=2719 stamp IdBlock at each line
							Point3d lineMiddlePoint = newLine.GetPointAtParameter(newLine.GetParameterAtDistance(newLine.Length / 2));
							IdBlockRefGeometry geom = new IdBlockRefGeometry();
							geom.Rotation = newLine.GetIdBlockRefRotation(lineMiddlePoint, out Point3d projPoint);
							geom.Position = projPoint;
							geom.ScaleFactor = IdBlkScale;
							InsertIdBlockRef(BT, CurSpace, geom);
						}
						#endregion
					}
				}
			}
		}
		#endregion
		#endregion
	}
}
