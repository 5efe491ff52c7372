/*
 * Reads the attribute values of a card block reference and flattens them into fixed text fields
 * describing one structure: designation, name, material, dimensions, depth, quantity and
 * coordinates. All of the work happens in the constructor inside the caller's transaction, after
 * which the instance is read-only. It can then be output as an MText field list or as a
 * name-to-value dictionary built by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms;

namespace SkaiTopas
{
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
        /// Fields that no branch below assigns stay null; ToDataDictionary turns those into empty
        /// strings.
        /// </summary>
        public KadastroDuomenys3x09(BlockReference kortBlkRef, Transaction acTrans)
        {
            Dictionary<string, string> kortblkduomenys = kortBlkRef.GetAllAttribRefValues(acTrans);
            if (kortblkduomenys.ContainsKey("Nom_nr") && kortblkduomenys.ContainsKey("Kort_nr"))
            {
                // Joins the two numbers with an underscore, so Nom_nr "12" and Kort_nr "3" give
                // "12_3"; if either attribute is missing the designation is empty.
                Zymejimas = kortblkduomenys["Nom_nr"] + "_" + kortblkduomenys["Kort_nr"];
            }
            else { Zymejimas = ""; }
            if (kortblkduomenys.ContainsKey("Ireng_pav"))
            {
                Pavadinimas = kortblkduomenys["Ireng_pav"];
                // The 18-character prefix "Lietaus nuotakyno " is cut off and the remainder
                // capitalised, so "Lietaus nuotakyno abc" becomes "Abc".
                if (Pavadinimas.StartsWith("Lietaus nuotakyno "))
                {
                    Pavadinimas = Pavadinimas.Substring(18);
                    Pavadinimas = char.ToUpper(Pavadinimas[0]) + Pavadinimas.Substring(1);
                }
            }
            else { Pavadinimas = ""; }
            if (kortblkduomenys.ContainsKey("Medziaga"))
            {
                Medziaga = kortblkduomenys["Medziaga"];
            }
            else { Medziaga = ""; }
            if (kortblkduomenys.ContainsKey("Matm_dug"))
            {
                string skMatm_dug = kortblkduomenys["Matm_dug"];
                // A numeric Matm_dug is taken as a diameter. A value containing "x" is split into
                // length and width, so "600x400" gives Ilgis "600" and Plotis "400" and leaves
                // Skersmuo null. Parts after the second are ignored.
                if (skMatm_dug.IsNumeric())
                {
                    Skersmuo = skMatm_dug.NumberAsStringFormString(0);
                }
                else if (skMatm_dug.Contains("x"))
                {
                    string[] ilgisplotis = (skMatm_dug.Split('x'));
                    if (ilgisplotis.Length == 1)
                    {
                        this.Ilgis = ilgisplotis[0];
                        this.Plotis = "";
                    }
                    else
                    {
                        this.Ilgis = ilgisplotis[0];
                        this.Plotis = ilgisplotis[1];
                    }
                }
                else
                {
                    // Any other text gives empty length and width and leaves the diameter null.
                    Ilgis = "";
                    Plotis = "";
                }
            }
            else
            {
                Skersmuo = "";
                Ilgis = "";
                Plotis = "";
            }
            // Quantity is fixed at "1" for every card.
            Kiekis = "1";
            Point3d blkXY = kortBlkRef.Position;
            // KoordinateX takes the insertion point's Y and KoordinateY its X, each passed through
            // AsString(2).
            KoordinateX = blkXY.Y.AsString(2);
            KoordinateY = blkXY.X.AsString(2);
            // Depth is computed only when both Altitude and H_apacia are numeric; otherwise it is
            // empty.
            if (kortblkduomenys.ContainsKey("Altitude") && kortblkduomenys["Altitude"].IsNumeric() &&
                kortblkduomenys.ContainsKey("H_apacia") && kortblkduomenys["H_apacia"].IsNumeric())
            {
                double gylis = 0.0;
                bool rez1;
                double Z = kortblkduomenys["Altitude"].ToMyDouble(out rez1);
                double minAukstis = kortblkduomenys["H_apacia"].ToMyDouble(out rez1);
                // Searches H_va1..H_va12 and H_vv1..H_vv12 for the lowest numeric height, starting
                // from H_apacia. For example Altitude 100.50, H_apacia 98.20 and H_vv3 97.90 give
                // a depth of 100.50 − 97.90 = 2.60.
                for (int i = 1; i <= 12; i++)
                {
                    string reftagHv = "H_va" + i.ToString();
                    string reftagHo = "H_vv" + i.ToString();
                    if (kortblkduomenys.ContainsKey(reftagHv) && kortblkduomenys[reftagHv].IsNumeric())
                    {
                        double reiksmePakeitimui = kortblkduomenys[reftagHv].ToMyDouble(out rez1);
                        if (reiksmePakeitimui < minAukstis)
                        {
                            minAukstis = reiksmePakeitimui;
                        }
                    }
                    if (kortblkduomenys.ContainsKey(reftagHo) && kortblkduomenys[reftagHo].IsNumeric())
                    {
                        double reiksmePakeitimui = kortblkduomenys[reftagHo].ToMyDouble(out rez1);
                        if (reiksmePakeitimui < minAukstis)
                        {
                            minAukstis = reiksmePakeitimui;
                        }
                    }
                }
                gylis = Z - minAukstis;
                Gylis = gylis.AsString(2);
            }
            else { Gylis = ""; }
        }
        public string ToDataList()
        {
            // \P is the MText paragraph break, so each field lands on its own line when the string
            // is used as MText contents.
            return "Žymėjimas: " + Zymejimas + @"\P"
            + "Pavadinimas: " + Pavadinimas + @"\P"
            + "Medžiaga: " + Medziaga + @"\P"
            + "Ilgis: " + Ilgis + @"\P"
            + "Plotis: " + Plotis + @"\P"
            + "Gylis: " + Gylis + @"\P"
            + "Skersmuo: " + Skersmuo + @"\P"
            + "Kiekis: " + Kiekis + @"\P"
            + "KoordinateX: " + KoordinateX + @"\P"
            + "KoordinateY: " + KoordinateY;

        }
        /// <summary>
        /// Keys are the public property names, such as "Zymejimas"; entry order follows
        /// Type.GetProperties, which .NET does not promise to match declaration order.
        /// </summary>
        public Dictionary<string, string> ToDataDictionary()
        {
            Dictionary<string, string> valmap = new Dictionary<string, string>();
            Type objectType = this.GetType();
            System.Reflection.PropertyInfo[] myPropertyInfo = objectType.GetProperties();
            foreach (System.Reflection.PropertyInfo pi in myPropertyInfo)
            {
                object o = pi.GetValue(this);
                string value = "";
                if (o != null)
                {
                    value = o.ToString();
                }
                    valmap.Add(pi.Name, value);
            }
            return valmap;
        }
    }
}
