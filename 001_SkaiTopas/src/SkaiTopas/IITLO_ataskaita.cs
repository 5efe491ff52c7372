/*
 * Builds a length report for measured linear utility objects from their attribute values. Each
 * call to Prideti takes one entity with its TIOentity data and derives an integer code and a
 * property label from the attribute fields. It measures the drawn length of polylines and
 * multilines and reads the recorded length from the Ilgis field. Both lengths are added to a
 * per-code, per-label row and to grand totals. ITOataskaita holds the rows for one code, and
 * ITOilgis holds the two running lengths for one row.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace SkaiTopas
{
    //gamina ataskaita iš atributų reikšmių
     public class IITLO_ataskaita
    {
        public string AtaskaitosPavadinimas { get; }
        /// <summary>
        /// Keyed by the integer code, so the report lists codes in ascending numeric order.
        /// </summary>
        public SortedDictionary<int, ITOataskaita> Ataskaita { get; set; }
        public double BendrasIlgisLinijose { get; set; }
        public double BendrasIlgisAtributuose { get; set; }
        public IITLO_ataskaita()
        {
            Ataskaita = new SortedDictionary<int, ITOataskaita>();
            BendrasIlgisLinijose = 0;
            BendrasIlgisAtributuose = 0;
            AtaskaitosPavadinimas = "Išmatuotų inžinerinių tinklų linijinių objektų ataskaita";
        }
        public void Prideti(Transaction acTrans, Entity Ent, TIOentity TIOent, int tiklsumas)
        {
            bool p = false;
            // Entities whose codes convert to the same integer share one report section.
            int i = TIOent.Code.ToMyInteger(out p);
            double ilgisAtribute = 0;
            double ilgisLinijose = 0;

            if (!Ataskaita.ContainsKey(i))
            {
                Ataskaita.Add(i, new ITOataskaita());
            }

            // The label is assembled piece by piece from optional fields. For example Kiekis "2",
            // Medziaga "PE", Diam_vid "100", Diam_isor "110", Izol_stor "10" and Slegis_kat "P"
            // give "2×PE 100/110/10 P". An entity with none of these fields gets the empty label.
            string savybe = "";

            if (TIOent.XDATAValueCollection.ContainsKey("Kiekis") &&
                TIOent.XDATAValueCollection["Kiekis"].Length > 0 &&
                TIOent.XDATAValueCollection["Kiekis"].IsNumeric())
            {
                int kiek = TIOent.XDATAValueCollection["Kiekis"].ToMyInteger(out p);
                // A quantity of 1 or less adds no prefix, so only multiple runs are marked with
                // "×".
                if (kiek > 1)
                {
                    savybe = TIOent.XDATAValueCollection["Kiekis"] + "×";
                }
            }
            if (TIOent.XDATAValueCollection.ContainsKey("Medziaga") &&
                TIOent.XDATAValueCollection["Medziaga"].Length > 0)
            {
                savybe = savybe + TIOent.XDATAValueCollection["Medziaga"] + " ";
            }
            // Voltage takes precedence: when Itampa has a value the diameter fields are not read
            // at all.
            if (TIOent.XDATAValueCollection.ContainsKey("Itampa") &&
                TIOent.XDATAValueCollection["Itampa"].Length > 0)
            {
                savybe = savybe + TIOent.XDATAValueCollection["Itampa"];
            }
            else if (TIOent.XDATAValueCollection.ContainsKey("Diam_isor") &&
                TIOent.XDATAValueCollection.ContainsKey("Diam_vid"))
            {
                // This branch needs both diameter keys present even if only one has a value; the
                // inner diameter comes first, and the "/" separator appears only when both are
                // filled.
                bool irraseta = false;
                if (TIOent.XDATAValueCollection["Diam_vid"].Length > 0)
                {
                    savybe = savybe + TIOent.XDATAValueCollection["Diam_vid"];
                    irraseta = true;
                }
                if (TIOent.XDATAValueCollection["Diam_isor"].Length > 0)
                {
                    if (irraseta)
                    {
                        savybe = savybe + "/" + TIOent.XDATAValueCollection["Diam_isor"];
                    }
                    else
                    {
                        savybe = savybe + TIOent.XDATAValueCollection["Diam_isor"];
                    }
                }
            }
            if (TIOent.XDATAValueCollection.ContainsKey("Izol_stor") &&
                TIOent.XDATAValueCollection["Izol_stor"].Length > 0)
            {
                savybe = savybe + "/" + TIOent.XDATAValueCollection["Izol_stor"];
            }
            if (TIOent.XDATAValueCollection.ContainsKey("Slegis_kat") &&
                TIOent.XDATAValueCollection["Slegis_kat"].Length > 0)
            {
                savybe = savybe + " " + TIOent.XDATAValueCollection["Slegis_kat"];
            }
            if (TIOent.XDATAValueCollection.ContainsKey("Ilgis") &&
                TIOent.XDATAValueCollection["Ilgis"].Length > 0)
            {
                string ilginys = TIOent.XDATAValueCollection["Ilgis"];
                // A non-numeric recorded length contributes 0. The value is rounded to tiklsumas
                // decimals before summing, so all totals are sums of rounded values.
                if (ilginys.IsNumeric())
                {
                    ilgisAtribute = System.Math.Round(ilginys.ToMyDouble(out p), tiklsumas);
                }
            }

            ObjectId tempObjId = Ent.ObjectId;
            Polyline LinPoly = null;
            // Only LWPOLYLINE and MLINE entities are measured, a multiline being converted with
            // ToPolyline first; any other entity type adds 0 drawn length but still adds its
            // attribute length.
            if (tempObjId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                LinPoly = (Polyline)acTrans.GetObject(tempObjId, OpenMode.ForRead);
            }
            else if (tempObjId.ObjectClass.DxfName == "MLINE")
            {
                LinPoly = ((Mline)acTrans.GetObject(tempObjId, OpenMode.ForRead)).ToPolyline();
            }
            if (LinPoly != null)
            {
                ilgisLinijose = Math.Round(LinPoly.Length, tiklsumas);
            }
            // The section totals and the grand totals receive the same rounded values, so the
            // grand totals equal the sum of all section totals.
            this.Ataskaita[i].Prideti(savybe, ilgisLinijose, ilgisAtribute);
            this.BendrasIlgisLinijose += ilgisLinijose;
            this.BendrasIlgisAtributuose += ilgisAtribute;
        }

        public class ITOilgis
        {
            public double IlgisLinijose { get; set; }
            public double IlgisAtributuose { get; set; }
            public ITOilgis()
            {
                IlgisLinijose = 0;
                IlgisAtributuose = 0;
            }

        }
        public class ITOataskaita
        {
            /// <summary>
            /// Keyed by the label text, so entities with identical property strings accumulate into
            /// one row.
            /// </summary>
            public SortedDictionary<string, ITOilgis> Savybes { get; set; }

            public double IlgisLinijoseViso { get; set; }

            public double IlgisAtributuoseViso { get; set; }

            public ITOataskaita()
            {
               Savybes = new SortedDictionary<string, ITOilgis>();
               IlgisLinijoseViso = 0;
               IlgisAtributuoseViso = 0;
            }
            /// <summary>
            /// Creates the row on first use, then adds both lengths to the row and to this
            /// section's totals.
            /// </summary>
            public void Prideti(string savybe, double ilgisLinijoje, double ilgisAtribute)
            {
                if (!Savybes.ContainsKey(savybe))
                {
                    Savybes.Add(savybe, new ITOilgis());
                }
                Savybes[savybe].IlgisLinijose = Savybes[savybe].IlgisLinijose + ilgisLinijoje;
                Savybes[savybe].IlgisAtributuose = Savybes[savybe].IlgisAtributuose + ilgisAtribute;
                this.IlgisLinijoseViso += ilgisLinijoje;
                this.IlgisAtributuoseViso += ilgisAtribute;
            }
        }
    }
}
