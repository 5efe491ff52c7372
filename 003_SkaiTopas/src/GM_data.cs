using System.Collections.Generic;
using System.Windows.Forms;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwApp = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwDoc = ZwSoft.ZwCAD.ApplicationServices.Document;

namespace SkaiTopas
{
	/// <summary>
	/// Both constructors leave strings empty and Data non-null, so callers can read them without
	/// null checks.
	/// </summary>
	public class GM_data
	{
		public GM_data()
		{ 
			Gkodas = "";
			ODtableName = "";
			Data = new Dictionary<string, string>();
		}
		public GM_data(string gkodas)
		{
			Gkodas = gkodas;
			ODtableName = "";
			Data = new Dictionary<string, string>();
		}
		/// <summary>
		/// Left empty for anything except the cases listed in the comment below.
		/// </summary>
		public string Gkodas { get; set; }    //nustatomas tik geodezijos linijoms - rankiniu budu, geodezijos koreliacijos metu, bloku apdorojimu metu
		public string ODtableName { get; set; }    //Objekto duomenu bazes pavadinimas
		public Dictionary<string, string> Data { get; set; }  //Objekto duomenu baze
	}
}
