using System;
using System.Collections.Generic;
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
	public class Classifier
	{
		public Classifier(string name, string nameexplanation)
		{
			ClassifierName = name;
			ClassifierNameExplanation = nameexplanation;
		}
		public string ClassifierName { get; set; }
		public string ClassifierNameExplanation { get; set; }
	}
	/// <summary>
	/// Value type: a copy changed in a collection does not change the original.
	/// </summary>
	public struct TopologyLayer
	{
		public TopologyLayer(string name, short colorindex)
		{
			Name = name;
			ColorIndex = colorindex;
		}
		public string Name { get; set; }
		public short ColorIndex { get; set; }
	}
	//Kai pries pasirenkant primityvo objekta dabartinis est CLayer pakeiciamas su CADSystemVariables - t.y. sluoksnio, brezimo linijos tipo, brezimo linijos tipo masteliu, linijos storiu, objekto spalva ir objekto permatomumo nustatimai
	public struct CADSystemVariables
	{
		public ObjectId CLayer { get; set; }
		public ObjectId Celtype { get; set; }
		public double Celtscale { get; set; }
		public LineWeight Celweight { get; set; }
		public Color Cecolor { get; set; }
		public Transparency Cetransparency { get; set; }
		public double Thickness { get; set; }
		public string Hpname { get; set; }
		public double Hpang { get; set; }
		public short Hpassoc { get; set; }
		public double Hpscale { get; set; }
		public short Hpseparate { get; set; }
		public string Hptransparency { get; set; }
		public string Hplayer { get; set; }
		public string Hpcolor { get; set; }
		public string Hpbackgroundcolor { get; set; }
	}
	public struct AttribRefParameters
	{
		/// <summary>
		/// Captures a snapshot of the attribute's text geometry so it can be reapplied after the
		/// reference is rebuilt or copied.
		/// </summary>
		public AttribRefParameters(AttributeReference AttribRef)
		{
			Position = ((DBText)AttribRef).Position;
			AlignmentPoint = ((DBText)AttribRef).AlignmentPoint;
			Rotation = ((DBText)AttribRef).Rotation;
			Height = ((DBText)AttribRef).Height;
			Justify = ((DBText)AttribRef).Justify;
			Invisible = AttribRef.Invisible;
			TextString = ((DBText)AttribRef).TextString;
			WidthFactor = ((DBText)AttribRef).WidthFactor;
		}
		/// <summary>
		/// Objekto pozicija 3D erdveje
		/// </summary>
		public Point3d Position { get; }
		/// <summary>
		/// Nukreipimo taskas
		/// </summary>
		public Point3d AlignmentPoint { get; }
		/// <summary>
		/// Objekto pasukimo kampas radianais.
		/// </summary>
		public double Rotation { get; }
		/// <summary>
		/// Objekto tipo virsunes geometrijos savybe. Aukstis
		/// </summary>
		public double Height { get; }
		/// <summary>
		/// Geometrijos taskas – objekto tipo virsunes savybe. Lygiuote
		/// </summary>
		public AttachmentPoint Justify { get; }
		/// <summary>
		/// Ar atributas nerodomas tais atvejais, kai musu atributo nustatymuos nustatyta laukti arba kai atributas lauktas, bet paskui zmogus jo netvirtmino ir atsaukes ideda bloka
		/// bet kuriuo atveju inserciant turi buti true
		/// CopyAttribRefsValueHeightVisibility
		/// </summary>
		public bool Invisible { get; }
		/// <summary>
		/// Teksto stringas. Nustatomas tik redagujojant atributa, inserciant - pagal atributu default pradines reiksmes formuojama kita koncepcija
		/// </summary>
		public string TextString { get; }
		/// <summary>
		/// Objekto plocio multiplikatorius. Default = 1
		/// </summary>
		public double WidthFactor { get; }
		/// <summary>
		/// The attribute must be open for write. Locked-position attributes keep their geometry;
		/// only visibility and text are always written.
		/// </summary>
		public void SetAttributeReferenceParameters(AttributeReference ar)
		{
			if (!ar.LockPositionInBlock)      //pozicija, input. plotis, textstring ir lygiuote galimybes atnaujinime ir modifikavime negali pasikeisit, todel cia jos ir nesetinamos, kiti - tik modifikavimuo atveju.
			{
				((DBText)ar).WidthFactor = WidthFactor;
				((DBText)ar).Height = Height;
				((DBText)ar).Rotation = Rotation;
				((DBText)ar).Position = Position;
				((DBText)ar).Justify = Justify;
				// AlignmentPoint is only meaningful for non-BaseLeft justification; for BaseLeft
				// the Position alone places the text.
				if (((DBText)ar).Justify != AttachmentPoint.BaseLeft)
				{
					((DBText)ar).AlignmentPoint = AlignmentPoint;
				}
			}
			ar.Invisible = Invisible;
			((DBText)ar).TextString = TextString;
		}
		/// <summary>
		/// Builds an unattached DBText; the caller must add it to a database. Only the point that
		/// governs the chosen justification is set.
		/// </summary>
		public DBText NewDBText()
		{
			DBText newAnnText = new DBText();
			newAnnText.Justify = Justify;
			if (newAnnText.Justify == AttachmentPoint.BaseLeft)
			{
				newAnnText.Position = Position;
			}
			else
			{
				newAnnText.AlignmentPoint = AlignmentPoint;
			}
			newAnnText.TextString = TextString;
			newAnnText.Height = Height;
			newAnnText.WidthFactor = WidthFactor;
			newAnnText.Rotation = Rotation;
			return newAnnText;
		}
	}
	public struct BlockRefParameters
	{
		/// <summary>
		/// Reads every attribute through acTrans, so the transaction must be open. A tag repeated
		/// in the block keeps only the last attribute's values.
		/// </summary>
		public BlockRefParameters(BlockReference BlockRef, Transaction acTrans)
		{
			BlockTransform = BlockRef.BlockTransform;
			AttribRefParams = new Dictionary<string, AttribRefParameters>();
			foreach (ObjectId _attribRef_id in BlockRef.AttributeCollection)
			{
				AttributeReference AttribRef = (AttributeReference)acTrans.GetObject(_attribRef_id, OpenMode.ForRead);
				AttribRefParameters attribRefparams = new AttribRefParameters(AttribRef);
				string tag = AttribRef.Tag;
				if (!AttribRefParams.ContainsKey(tag))
				{
					AttribRefParams.Add(tag, attribRefparams);
				}
				else
				{
					AttribRefParams[tag] = attribRefparams;
				}
			}
			BlockRefDynPropColl = BlockRef.DynamicBlockReferencePropertyCollection;   //nustatau dinaminio bloko parametrus nes jie nesikopijuoja su paprastu copy ir standartine comanda paste... Naudoju su naujuoju paste. 
			IsDynamicBlock = BlockRef.IsDynamicBlock;
		}
		public Matrix3d BlockTransform { get; }
		public Dictionary<string, AttribRefParameters> AttribRefParams { get; }
		public bool IsDynamicBlock { get; }
		public DynamicBlockReferencePropertyCollection BlockRefDynPropColl { get; }
		/// <summary>
		/// Kopijuoja atributu teksta, auksti ir matomuma i idetojo bloko atributus su tais paciais zymenimis
		/// </summary>
		/// <param name="PasteBlkRef"></param>
		/// <param name="acTrans"></param>
		public void CopyAttribRefsValueHeightVisibility(BlockReference PasteBlkRef, Transaction acTrans)
		{
			// Only tags present in both blocks are copied; every pasted attribute sharing a tag
			// gets the same source values.
			Dictionary<string, ObjectIdCollection> PasteAttribRefsdict = PasteBlkRef.GetAllAttribRefs(acTrans);
			foreach (string key in PasteAttribRefsdict.Keys)
			{
				if (AttribRefParams.ContainsKey(key))
				{
					AttribRefParameters attribRefparam = AttribRefParams[key];
					foreach (ObjectId _attrib_id in PasteAttribRefsdict[key])
					{
						AttributeReference attr = (AttributeReference)acTrans.GetObject(_attrib_id, OpenMode.ForWrite);
						((DBText)attr).TextString = attribRefparam.TextString;
						((DBText)attr).Height = attribRefparam.Height;
						attr.Invisible = attribRefparam.Invisible;
					}
				}
			}
		}
	}
	/// <summary>
	/// Convert turns decimal commas into points for display; ConvertBack falls back to 1 when the
	/// text is null or not a number, so bad input becomes 1 rather than an error. Convert throws on
	/// a null value.
	/// </summary>
	public class StringToDoubleConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.ToString().Replace(',', '.');
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value != null)
			{
				bool canConvert;
				double doubleValue = value.ToString().ToMyDouble(out canConvert);
				if (canConvert)
				{
					return doubleValue;
				}
				else
				{
					return 1;
				}
			}
			return 1;
		}
	}
	public class GeodezinioPagrindoTaskas_StringNumber
	{
		public GeodezinioPagrindoTaskas_StringNumber() { }
		public GeodezinioPagrindoTaskas_StringNumber(string numeris, string x, string y, string h)
		{
			Numeris = numeris;
			X = x;
			Y = y;
			H = h;
		}
		public string Numeris { get; set; }
		public string X { get; set; }
		public string Y { get; set; }
		public string H { get; set; }
	}
	public class GeodezinioPagrindoTaskas_IntNumber
	{
		public GeodezinioPagrindoTaskas_IntNumber() { }
		public GeodezinioPagrindoTaskas_IntNumber(int numeris, string x, string y, string h)
		{
			Numeris = numeris;
			X = x;
			Y = y;
			H = h;
		}
		public int Numeris { get; set; }
		public string X { get; set; }
		public string Y { get; set; }
		public string H { get; set; }
	}
}
