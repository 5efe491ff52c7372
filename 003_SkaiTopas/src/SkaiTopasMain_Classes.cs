/*
 * Covers survey and report data for the drawing: fixed points, tacheometer readings and stations
 * oriented from two known points, code-list rows, block placement derived from a text entity, a
 * length report for utility lines grouped by code and by property text, and a cadastral record
 * read from block attributes. Several types are mutable structs, so any method that changes fields
 * affects only the variable it is called on, not copies kept elsewhere. The report and cadastral
 * types read entities and attributes through a caller-supplied open Transaction and never commit
 * anything themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Windows;
using ZwApp = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwDoc = ZwSoft.ZwCAD.ApplicationServices.Document;

namespace SkaiTopas
{
	public struct FiksuotasTaskas
	{
		private string nr;
		private double xk;
		private double yk;
		private double zk;
		public FiksuotasTaskas(string Numeris, double X, double Y, double Z)
		{ nr = Numeris; xk = X; yk = Y; zk = Z; }
		/// <summary>
		/// Returns the largest absolute difference among the three coordinates. Example: (0,0,0)
		/// against (1,-3,2) gives 3.
		/// </summary>
		public double MaxKoordSkirtumas(FiksuotasTaskas FT)
		{
			double rez = 0; rez = Math.Abs(this.xk - FT.X);
			double dum = Math.Abs(this.yk - FT.Y);
			if (dum > rez) { rez = dum; }
			dum = Math.Abs(this.zk - FT.Z);
			if (dum > rez) { rez = dum; }
			return rez;
		}
		/// <summary>
		/// Moves this point to the midpoint between itself and FT. Because the type is a struct,
		/// only this variable changes and the number stays the same.
		/// </summary>
		public void Vidurkis(FiksuotasTaskas FT)
		{
			xk = (xk + FT.X) / 2;
			yk = (yk + FT.Y) / 2;
			zk = (zk + FT.Z) / 2;
		}
		public string Numeris { get { return nr; } set { nr = value; } }
		public double X { get { return xk; } }
		public double Y { get { return yk; } }
		public double Z { get { return zk; } }
	}
	public struct TacheometroMatavimas
	{
		public double HT { get; set; }
		public double SD { get; set; }
		public double HA { get; set; }
		public double VA { get; set; }
		/// <summary>
		/// Both angles are passed through MyFunctions.KeistMinutesSekundes_Desimtainiu when stored;
		/// HT and SD are kept as given.
		/// </summary>
		public TacheometroMatavimas(double ht_reiksme, double sd_reiksme, double ha_reiksme_MinSek, double va_reiksme_MinSek)
		{
			HT = ht_reiksme;
			SD = sd_reiksme;
			HA = MyFunctions.KeistMinutesSekundes_Desimtainiu(ha_reiksme_MinSek);
			VA = MyFunctions.KeistMinutesSekundes_Desimtainiu(va_reiksme_MinSek);
		}
		private Point3d GautTaska3D(TacheometroStotis Stotis)
		{
			Point3d rez = Point3d.Origin;
			bool sk = Stotis.StotisNustatyta;
			return rez;
		}
		/// <summary>
		/// With vah true, VA is used as the angle whose sine gives the horizontal part of SD;
		/// otherwise cosine is used. Example: SD 10, VA 90, vah true gives 10.
		/// </summary>
		private double HD(bool vah)
		{
			if (vah) { return (Math.Abs(SD * Math.Sin(VA * Math.PI / 180))); }
			else { return (Math.Abs(SD * Math.Cos(VA * Math.PI / 180))); }
		}
		/// <summary>
		/// Height difference as HI − HT plus the vertical part of SD, rounded to 3 decimals. A zero
		/// distance short-circuits to 0, ignoring heights.
		/// </summary>
		private double DZ(double HI, bool vah)
		{
			if (SD == 0) { return 0; }
			double dum = 0; if (vah) { dum = SD * Math.Cos(VA * Math.PI / 180); }
			else { dum = SD * Math.Sin(VA * Math.PI / 180); }
			return Math.Round((HI - HT + dum), 3);
		}
	}
	public struct TacheometroStotis
	{
		private readonly FiksuotasTaskas stotis;
		private readonly FiksuotasTaskas kryptis;
		public FiksuotasTaskas Stotis { get { return stotis; } }                  //prietaiso stoties taskas
		public FiksuotasTaskas Kryptis { get { return kryptis; } }                //taskas, i kuri orientuotas instrumentas
		public double DirekcinisKampas { get; }             //kryptis, pagal kuria sulyginoe instrumenta matavimus
		public double InstrumentoAukstis { get; }
		public List<TacheometroMatavimas> KryptiesMatavimai { get; }
		public bool StotisNustatyta { get; }
		public double Azimutas { get; set; }
		/// <summary>
		/// Both point numbers must be present in FiksuotiTaskai; if either is missing, the station
		/// stays unset with zero angles and default points. Uses the non-short-circuit &amp;
		/// operator, so both lookups always run.
		/// </summary>
		public TacheometroStotis(string StotiesNr, string KryptiesNr, double HI, Dictionary<string, FiksuotasTaskas> FiksuotiTaskai)
		{
			stotis = new FiksuotasTaskas();
			kryptis = new FiksuotasTaskas();
			DirekcinisKampas = 0;
			InstrumentoAukstis = HI;
			KryptiesMatavimai = new List<TacheometroMatavimas>();
			StotisNustatyta = false;
			Azimutas = 0;
			if (FiksuotiTaskai.ContainsKey(StotiesNr) & FiksuotiTaskai.ContainsKey(KryptiesNr))
			{
				stotis = FiksuotiTaskai[StotiesNr];
				kryptis = FiksuotiTaskai[KryptiesNr];
				StotisNustatyta = true;
				DirekcinisKampas = MyFunctions.DK(this.Stotis, this.Kryptis);
				// Called while the measurement list is still empty, so here Azimutas equals
				// DirekcinisKampas.
				Azimutas = AZ();
			}
			return;
		}
		/// <summary>
		/// Subtracts the mean of the stored back-sight HA readings from DirekcinisKampas. With no
		/// readings the mean is 0, so the result equals DirekcinisKampas.
		/// </summary>
		private double AZ()
		{
			double Dk = DirekcinisKampas;
			double VidurkininiaiMatavimai = 0;
			if (KryptiesMatavimai.Count > 0)
			{
				foreach (TacheometroMatavimas item in KryptiesMatavimai)
				{
					// A reading inside the window bounded by the converted values of 359.58 and
					// 359.5959 is counted as HA − 360, so a reading just below a full circle
					// averages with one just above 0 instead of pulling the mean toward 180.
					if (item.HA <= MyFunctions.KeistMinutesSekundes_Desimtainiu(359.5959) & item.HA > MyFunctions.KeistMinutesSekundes_Desimtainiu(359.58)) { VidurkininiaiMatavimai = VidurkininiaiMatavimai + item.HA - 360; }
					else { VidurkininiaiMatavimai = VidurkininiaiMatavimai + item.HA; }
				}
				VidurkininiaiMatavimai = VidurkininiaiMatavimai / KryptiesMatavimai.Count;
			}
			return Dk - VidurkininiaiMatavimai;
		}
		/// <summary>
		/// Adds the reading to the shared list and recomputes Azimutas straight away. On a copy of
		/// the struct, the list is shared but the new Azimutas is set only on that copy.
		/// </summary>
		public void PridetiKryptiesMatavima(TacheometroMatavimas KryptiesMatavimas)
		{
			KryptiesMatavimai.Add(KryptiesMatavimas);
			Azimutas = AZ();
		}
	}
	public struct Kodas
	{
		private string kod;
		private string kodapr;
		private string tskEO;
		/// <summary>
		/// Splits the first cell's text on '/': part 0 is the code, part 1 the description, part 2
		/// the point value. Example: "101/desc/P" fills all three. "101" leaves the other two
		/// empty, and parts after the third are ignored.
		/// </summary>
		public Kodas(System.Windows.Forms.DataGridViewRow KoduSarasoEilute)
		{
			string[] DalysKoduSarase = KoduSarasoEilute.Cells[0].Value.ToString().Split('/');
			kod = DalysKoduSarase[0];
			tskEO = "";
			kodapr = "";
			if (DalysKoduSarase.Length > 1) { kodapr = DalysKoduSarase[1]; }
			if (DalysKoduSarase.Length > 2) { tskEO = DalysKoduSarase[2]; }
		}
		public string KodoAprasymas { get { return kodapr; } }
		public string TaskinisEO { get { return tskEO; } }
		public string KodoReiksme { get { return kod; } }
	}
	public struct IdBlockRefGeometry
	{
		/// <summary>
		/// For base-left text the insertion point is Position; for any other justification the
		/// anchor is AlignmentPoint, so that is taken instead. Rotation is copied and the scale is
		/// half the text height, e.g. height 2.5 gives ScaleFactor 1.25.
		/// </summary>
		public IdBlockRefGeometry(DBText AnnText)
		{
			Position = AnnText.Position;
			if (AnnText.Justify != AttachmentPoint.BaseLeft)
			{
				Position = AnnText.AlignmentPoint;
			}
			Rotation = AnnText.Rotation;
			ScaleFactor = AnnText.Height * 0.5;
			return;
		}
		/// <summary>
		/// Atributuotojo bloko pozicija
		/// </summary>
		public Point3d Position { get; set; }
		/// <summary>
		/// Atributuotojo bloko pasukimas
		/// </summary>
		public double Rotation { get; set; }
		/// <summary>
		/// Atributuotojo bloko skale
		/// </summary>
		public double ScaleFactor { get; set; }
	}
	public class IITLO_ataskaita
	{
		public string AtaskaitosPavadinimas { get; }
		/// <summary>
		/// Keyed by the integer code, so the report comes out sorted by code number.
		/// </summary>
		public SortedDictionary<int, ITOataskaita> Ataskaita { get; set; }
		public double BendrasIlgisLinijose { get; set; }
		public double BendrasIlgisAtributuose { get; set; }
		public IITLO_ataskaita()
		{
			Ataskaita = new SortedDictionary<int, ITOataskaita>();
			BendrasIlgisLinijose = 0; BendrasIlgisAtributuose = 0;
			AtaskaitosPavadinimas = "Išmatuotų inžinerinių tinklų linijinių objektų ataskaita";
		}
		/// <summary>
		/// Adds one line entity to the report under its code and a property label built from its
		/// XDATA values, adding both the drawn length and the length stored in the Ilgis attribute
		/// to the code bucket and to the two grand totals. Lengths are rounded to tiklsumas
		/// decimals before they are summed.
		/// </summary>
		public void Prideti(Transaction acTrans, Entity Ent, TIOentity TIOent, int tiklsumas)
		{
			// The parse success flag is not checked, so whatever ToMyInteger returns for an
			// unreadable code becomes the key.
			int kodas_int = TIOent.Code.ToMyInteger(out bool ok);
			double ilgis_linijoje = 0, ilgis_ax = 0;
			if (!Ataskaita.ContainsKey(kodas_int))
			{
				Ataskaita.Add(kodas_int, new ITOataskaita());
			}

			// Label order: "N×" only when Kiekis is above 1, then Medziaga plus a space, then
			// Itampa or else the diameters, then "/Izol_stor" and " Slegis_kat". Example: Kiekis
			// 2, Medziaga PE, Diam_vid 100, Diam_isor 110, Slegis_kat PN10 gives "2×PE 100/110
			// PN10".
			string savybe = "";
			if (TIOent.XDATAValueCollection.ContainsKey("Kiekis") && TIOent.XDATAValueCollection["Kiekis"].Length > 0 && TIOent.XDATAValueCollection["Kiekis"].IsNumeric())
			{
				int kiekis = TIOent.XDATAValueCollection["Kiekis"].ToMyInteger(out ok);
				if (kiekis > 1)
				{
					savybe = TIOent.XDATAValueCollection["Kiekis"] + "×";
				}
			}
			if (TIOent.XDATAValueCollection.ContainsKey("Medziaga") && TIOent.XDATAValueCollection["Medziaga"].Length > 0)
			{
				savybe = savybe + TIOent.XDATAValueCollection["Medziaga"] + " ";
			}
			if (TIOent.XDATAValueCollection.ContainsKey("Itampa") && TIOent.XDATAValueCollection["Itampa"].Length > 0)
			{
				savybe = savybe + TIOent.XDATAValueCollection["Itampa"];
			}
			else if (TIOent.XDATAValueCollection.ContainsKey("Diam_isor") && TIOent.XDATAValueCollection.ContainsKey("Diam_vid"))
			{
				bool diamPrad = false;
				if (TIOent.XDATAValueCollection["Diam_vid"].Length > 0)
				{
					savybe = savybe + TIOent.XDATAValueCollection["Diam_vid"];
					diamPrad = true;
				}
				if (TIOent.XDATAValueCollection["Diam_isor"].Length > 0)
				{
					if (diamPrad)
					{
						savybe = savybe + "/" + TIOent.XDATAValueCollection["Diam_isor"];
					}
					else
					{
						savybe = savybe + TIOent.XDATAValueCollection["Diam_isor"];
					}
				}
			}
			if (TIOent.XDATAValueCollection.ContainsKey("Izol_stor") && TIOent.XDATAValueCollection["Izol_stor"].Length > 0)
			{
				savybe = savybe + "/" + TIOent.XDATAValueCollection["Izol_stor"];
			}
			if (TIOent.XDATAValueCollection.ContainsKey("Slegis_kat") && TIOent.XDATAValueCollection["Slegis_kat"].Length > 0)
			{
				savybe = savybe + " " + TIOent.XDATAValueCollection["Slegis_kat"];
			}

			if (TIOent.XDATAValueCollection.ContainsKey("Ilgis") && TIOent.XDATAValueCollection["Ilgis"].Length > 0)
			{
				string ats_ilgis = TIOent.XDATAValueCollection["Ilgis"];
				if (ats_ilgis.IsNumeric())
				{
					ilgis_ax = Math.Round(ats_ilgis.ToMyDouble(out ok), tiklsumas);
				}
			}

			// The drawn length comes only from LWPOLYLINE entities or from MLINE entities
			// converted with ToPolyline; any other entity type adds 0 drawn length but still adds
			// its attribute length.
			ObjectId id = Ent.ObjectId;
			Polyline poly = null;
			if (id.ObjectClass.DxfName == "LWPOLYLINE") { poly = (Polyline)acTrans.GetObject(id, OpenMode.ForRead); }
			else if (id.ObjectClass.DxfName == "MLINE") { poly = ((Mline)acTrans.GetObject(id, OpenMode.ForRead)).ToPolyline(); }
			if (poly != null)
			{
				ilgis_linijoje = Math.Round(poly.Length, tiklsumas);
			}

			Ataskaita[kodas_int].Prideti(savybe, ilgis_linijoje, ilgis_ax);
			BendrasIlgisLinijose = BendrasIlgisLinijose + ilgis_linijoje;
			BendrasIlgisAtributuose = BendrasIlgisAtributuose + ilgis_ax;
		}
		public class ITOilgis
		{
			public double IlgisLinijose { get; set; }
			public double IlgisAtributuose { get; set; }
			public ITOilgis() { IlgisLinijose = 0; IlgisAtributuose = 0; }
		}
		public class ITOataskaita
		{
			public SortedDictionary<string, ITOilgis> Savybes { get; set; }
			public double IlgisLinijoseViso { get; set; }
			public double IlgisAtributuoseViso { get; set; }
			public ITOataskaita()
			{
				Savybes = new SortedDictionary<string, ITOilgis>();
				IlgisLinijoseViso = 0; IlgisAtributuoseViso = 0;
			}
			/// <summary>
			/// Creates the property bucket on first use and adds both lengths to the bucket and to
			/// this code's running totals.
			/// </summary>
			public void Prideti(string savybe, double ilgisLinijoje, double ilgisAtribute)
			{
				if (!Savybes.ContainsKey(savybe))
				{
					Savybes.Add(savybe, new ITOilgis());
				}
				Savybes[savybe].IlgisLinijose = Savybes[savybe].IlgisLinijose + ilgisLinijoje;
				Savybes[savybe].IlgisAtributuose = Savybes[savybe].IlgisAtributuose + ilgisAtribute;
				IlgisLinijoseViso = IlgisLinijoseViso + ilgisLinijoje;
				IlgisAtributuoseViso = IlgisAtributuoseViso + ilgisAtribute;
			}
		}
	}
	public class KadastroDuomenys3x09
	{
		public string Zymejimas { get; }
		public string Pavadinimas { get; }
		public string Medziaga { get; }
		public string Ilgis { get; }
		public string Plotis { get; }
		public string Gylis { get; }
		public string Skersmuo { get; }
		public string Kiekis { get; }
		public string KoordinateX { get; }
		public string KoordinateY { get; }
		/// <summary>
		/// Reads all attribute values of the block once, then fills each property. Missing
		/// attributes give empty text.
		/// </summary>
		public KadastroDuomenys3x09(BlockReference kortBlkRef, Transaction acTrans)
		{
			Dictionary<string, string> attrRefDict = kortBlkRef.GetAllAttribRefValues(acTrans);

			//Zymejimas
			if (attrRefDict.ContainsKey("Nom_nr") && attrRefDict.ContainsKey("Kort_nr"))
			{ Zymejimas = attrRefDict["Nom_nr"] + "_" + attrRefDict["Kort_nr"]; }
			else
			{ Zymejimas = ""; }

			//Pavadinimas
			if (attrRefDict.ContainsKey("Ireng_pav"))
			{
				Pavadinimas = attrRefDict["Ireng_pav"];
				// Drops the 18-character prefix and capitalises the new first letter.
				if (Pavadinimas.StartsWith("Lietaus nuotakyno "))
				{
					Pavadinimas = Pavadinimas.Substring(18);
					Pavadinimas = char.ToUpper(Pavadinimas[0]) + Pavadinimas.Substring(1);
				}
			}
			else
			{ Pavadinimas = ""; }

			//Medziaga
			if (attrRefDict.ContainsKey("Medziaga"))
			{ Medziaga = attrRefDict["Medziaga"]; }
			else
			{ Medziaga = ""; }
			//Matm_dug (Ilgis, Plotis, Skersmuo)
			if (attrRefDict.ContainsKey("Matm_dug"))
			{
				// A purely numeric value becomes Skersmuo. A value containing 'x' splits into
				// Ilgis and Plotis, e.g. "800x600" gives 800 and 600. In each branch the
				// properties it does not set stay null, and ToDataList and ToDataDictionary show
				// those as empty.
				string matmnuoDugnas = attrRefDict["Matm_dug"];
				if (matmnuoDugnas.IsNumeric())
				{
					Skersmuo = matmnuoDugnas.NumberAsStringFormString(0);
				}
				else if (matmnuoDugnas.Contains("x"))
				{
					string[] ilgis_ir_plotis = matmnuoDugnas.Split('x');
					if (ilgis_ir_plotis.Length == 1)
					{ Ilgis = ilgis_ir_plotis[0]; Plotis = ""; }
					else
					{ Ilgis = ilgis_ir_plotis[0]; Plotis = ilgis_ir_plotis[1]; }
				}
				else
				{ Ilgis = ""; Plotis = ""; }
			}
			else
			{ Skersmuo = ""; Ilgis = ""; Plotis = ""; }

			//Kiekis
			Kiekis = "1";

			// KoordinateX takes the drawing Y and KoordinateY the drawing X, both with 2 decimals.
			Point3d position = kortBlkRef.Position;
			//Koordinates vezameistrui atveju;
			KoordinateX = position.Y.AsString(2);
			KoordinateY = position.X.AsString(2);

			//Gylis
			if (attrRefDict.ContainsKey("Altitude") && attrRefDict["Altitude"].IsNumeric()
				&& attrRefDict.ContainsKey("H_apacia") && attrRefDict["H_apacia"].IsNumeric())
			{
				// Depth is Altitude minus the lowest of H_apacia and any numeric H_va1…H_va12 and
				// H_vv1…H_vv12. Example: Altitude 120.50, H_apacia 118.20, H_va3 117.90 gives
				// 2.60. It is computed only when both Altitude and H_apacia are numeric.
				double gylis = 0.0;
				double Altitude = attrRefDict["Altitude"].ToMyDouble(out bool ok1);
				double minHapacia = attrRefDict["H_apacia"].ToMyDouble(out bool ok2);

				//panorinkau minimalia apacia
				for (int i = 1; i <= 12; i++)
				{
					string h_va = "H_va" + i.ToString();
					string h_vv = "H_vv" + i.ToString();
					if (attrRefDict.ContainsKey(h_va) && attrRefDict[h_va].IsNumeric())
					{
						double minHapaciaCand_va = attrRefDict[h_va].ToMyDouble(out bool ok);
						if (minHapaciaCand_va < minHapacia) { minHapacia = minHapaciaCand_va; }
					}
					if (attrRefDict.ContainsKey(h_vv) && attrRefDict[h_vv].IsNumeric())
					{
						double minHapaciaCand_vv = attrRefDict[h_vv].ToMyDouble(out bool ok);
						if (minHapaciaCand_vv < minHapacia) { minHapacia = minHapaciaCand_vv; }
					}
				}
				gylis = Altitude - minHapacia;
				Gylis = gylis.AsString(2);
			}
			else { Gylis = ""; }
		}
		/// <summary>
		/// Joins the labelled values with the \P paragraph code used in multiline text, so each
		/// field lands on its own line.
		/// </summary>
		public string ToDataList()
		{
			return "Žymėjimas: " + Zymejimas + @"\PPavadinimas: " + Pavadinimas + @"\PMedžiaga: " + Medziaga
				+ @"\PIlgis: " + Ilgis + @"\PPlotis: " + Plotis + @"\PGylis: " + Gylis + @"\PSkersmuo: " + Skersmuo
				+ @"\PKiekis: " + Kiekis + @"\PKoordinateX: " + KoordinateX + @"\PKoordinateY: " + KoordinateY;
		}
		/// <summary>
		/// Builds the dictionary by reflection over all public properties: each key is the property
		/// name and a null value becomes "". Any public property added to this class therefore
		/// becomes a new key.
		/// </summary>
		public Dictionary<string, string> ToDataDictionary()
		{
			Dictionary<string, string> dataDict = new Dictionary<string, string>();
			Type type = this.GetType();
			System.Reflection.PropertyInfo[] properties = type.GetProperties();
			foreach (var property in properties)
			{
				object value = property.GetValue(this);
				string valueString = "";
				if (value != null) { valueString = value.ToString(); }
				dataDict.Add(property.Name, valueString);
			}
			return dataDict;
		}
	}
}
