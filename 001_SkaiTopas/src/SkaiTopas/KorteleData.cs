// The data of a device card (įrenginio kortelė): the device's XDATA values as bindable card fields.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace SkaiTopas
{
    /// <summary>
    /// Works on a copy of the device's XDATA values (Data), so Cancel in the card dialog leaves the
    /// device untouched; OK hands Data back to the TIOentity. Every card field is a string
    /// property named exactly as its Data key and as the attribute tag of the card block
    /// (Kortele2020), because the dialog maps attribute tags to properties by name through
    /// m_KortType. A key the device does not have reads as "" and is added only when a non-empty
    /// value is set.
    /// </summary>
    public partial class KorteleData : INotifyPropertyChanged
    {
        /// <summary>
        /// Pipe rows on the card, numbered 1 to 12 as the direction points' Imones_nr.
        /// </summary>
        public const int VamzdziuSkaicius = 12;

        /// <summary>
        /// The card values by field name; the same keys as TIOentity.XDATAValueCollection.
        /// </summary>
        public Dictionary<string, string> Data { get; private set; }

        /// <summary>
        /// This type, for looking up a card field's property by its name.
        /// </summary>
        public Type m_KortType;

        /// <summary>
        /// Label backgrounds by row: 0 is the cover, 1–12 the pipes. Kept as object (a WPF Brush
        /// when set), so the class loads where WPF is missing.
        /// </summary>
        private readonly object[] m_fonai = new object[VamzdziuSkaicius + 1];
        private readonly bool[] m_susieta = new bool[VamzdziuSkaicius + 1];

        public KorteleData(TIOentity irenginys)
        {
            m_KortType = typeof(KorteleData);
            if (irenginys.XDATAValueCollection != null)
                Data = new Dictionary<string, string>(irenginys.XDATAValueCollection);
            else
                Data = new Dictionary<string, string>();

            // A linked cover and linked direction points show on their labels.
            m_susieta[0] = irenginys.HasWellCover;
            if (irenginys.KorteleDirPoints != null)
            {
                for (int i = 0; i < irenginys.KorteleDirPoints.Length && i < VamzdziuSkaicius; i++)
                {
                    m_susieta[i + 1] = irenginys.KorteleDirPoints[i] != null;
                }
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed must match the property name exactly, or bound controls do not refresh.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        private string Gauk(string raktas)
        {
            string reiksme;
            if (Data.TryGetValue(raktas, out reiksme) && reiksme != null)
                return reiksme;
            return "";
        }

        /// <summary>
        /// Stores and notifies only when the value changes. The key doubles as the property name.
        /// </summary>
        private void Nustatyk(string raktas, string reiksme)
        {
            if (reiksme == null) reiksme = "";
            if (!Data.ContainsKey(raktas))
            {
                if (reiksme.Length == 0) return;
                Data.Add(raktas, reiksme);
                NotifyPropertyChanged(raktas);
            }
            else if (Data[raktas] != reiksme)
            {
                Data[raktas] = reiksme;
                NotifyPropertyChanged(raktas);
            }
        }

        private object Fonas(int eilute)
        {
            if (m_fonai[eilute] != null)
                return m_fonai[eilute];
            if (m_susieta[eilute])
                return SusietoFonas();
            // No background: the label stays transparent.
            return null;
        }

        private void NustatykFona(int eilute, object fonas)
        {
            m_fonai[eilute] = fonas;
            NotifyPropertyChanged(eilute == 0 ? "DanB" : "V" + eilute.ToString() + "B");
        }

        private static object SusietoFonas()
        {
            return MyConstants.Kortele_PipeLinkedColor;
        }
        #endregion

        #region Vamzdžių eilutės

        /// <summary>
        /// Clears pipe row n (1–12): material, both diameters and both levels. The link to a
        /// direction point is not touched.
        /// </summary>
        public void ClearCardRow(int n)
        {
            if (n < 1 || n > VamzdziuSkaicius) return;
            string nr = n.ToString();
            Nustatyk("Medz" + nr, "");
            Nustatyk("Diam_i" + nr, "");
            Nustatyk("Diam_v" + nr, "");
            Nustatyk("H_vv" + nr, "");
            Nustatyk("H_va" + nr, "");
        }

        /// <summary>
        /// Fills pipe row n (1–12) from a linked direction point and its pipe, as
        /// DirPoint2020.SyncCard does: the point's altitude goes to VV when its Atskaita ends with
        /// "v" and to VA when it ends with "a"; the diameters are written as card text
        /// ("2x100" for two pipes). The row's label then shows the link.
        /// </summary>
        public void SetPipeData(int n, string altitude, string atskaita, string medziaga, string diamIsor, string diamVid, string kiekis)
        {
            if (n < 1 || n > VamzdziuSkaicius) return;
            string nr = n.ToString();
            if (altitude.Length > 0)
            {
                if (atskaita.EndsWith("v"))
                    Nustatyk("H_vv" + nr, altitude);
                else if (atskaita.EndsWith("a"))
                    Nustatyk("H_va" + nr, altitude);
            }
            Nustatyk("Medz" + nr, medziaga);
            Nustatyk("Diam_v" + nr, MyFunctions.CardDiameter(diamVid, kiekis));
            Nustatyk("Diam_i" + nr, MyFunctions.CardDiameter(diamIsor, kiekis));

            m_susieta[n] = true;
            NustatykFona(n, null);
        }

        /// <summary>
        /// Pipe diameter of row n in metres: the outer one when numeric, else the inner one, as in
        /// the card's section drawing. The card text may carry a count ("2x100" gives 0.1).
        /// </summary>
        private bool VamzdzioSkersmuo(int n, out double skersmuo)
        {
            skersmuo = 0;
            string nr = n.ToString();
            foreach (string raktas in new string[] { "Diam_i" + nr, "Diam_v" + nr })
            {
                string diametras, kiekis;
                MyFunctions.PipeDiameterQuantity(Gauk(raktas), out diametras, out kiekis);
                bool ok;
                double mm = diametras.ToMyDouble(out ok);
                if (ok && mm > 0)
                {
                    skersmuo = mm / 1000.0;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// VV is the pipe's top and VA its bottom, so VA = VV − diameter. Row n (1–12) changes only
        /// when VV and a diameter are numeric; the result keeps VV's decimals (2 or 3).
        /// Example: VV 98.40 and Diam_i 400 give VA 98.00.
        /// </summary>
        public void ReCalculateCardRowToVA(int n)
        {
            if (n < 1 || n > VamzdziuSkaicius) return;
            string vv = Gauk("H_vv" + n.ToString());
            bool ok;
            double h = vv.ToMyDouble(out ok);
            double d;
            if (ok && VamzdzioSkersmuo(n, out d))
            {
                Nustatyk("H_va" + n.ToString(), (h - d).AsString(MyFunctions.DigitsAfterDecimal(vv)));
            }
        }

        /// <summary>
        /// The reverse of ReCalculateCardRowToVA: VV = VA + diameter.
        /// </summary>
        public void ReCalculateCardRowToVV(int n)
        {
            if (n < 1 || n > VamzdziuSkaicius) return;
            string va = Gauk("H_va" + n.ToString());
            bool ok;
            double h = va.ToMyDouble(out ok);
            double d;
            if (ok && VamzdzioSkersmuo(n, out d))
            {
                Nustatyk("H_vv" + n.ToString(), (h + d).AsString(MyFunctions.DigitsAfterDecimal(va)));
            }
        }

        /// <summary>
        /// Recalculates every pipe row from the measured level. With SkaiciuotiNuoLubu checked the
        /// pipes were measured at their tops (VV) and VA is derived; otherwise they were measured
        /// at their bottoms (VA) and VV is derived. Rows without the measured level or without a
        /// diameter are left as they are. Null counts as not checked.
        /// </summary>
        public void ReCalculate(bool? SkaiciuotiNuoLubu)
        {
            for (int n = 1; n <= VamzdziuSkaicius; n++)
            {
                if (SkaiciuotiNuoLubu == true)
                    ReCalculateCardRowToVA(n);
                else
                    ReCalculateCardRowToVV(n);
            }
        }
        #endregion

        #region Tikrinimas

        /// <summary>
        /// Levels and dimensions must be numbers or empty. Lists the wrong fields and returns
        /// false, so the dialog stays open for correcting them.
        /// </summary>
        public bool IsValid()
        {
            List<string> skaitiniai = new List<string>() { "Altitude", "H_pavirs", "H_virsus", "H_apacia", "Matm_dan", "Matm_lub", "Matm_dug" };
            for (int n = 1; n <= VamzdziuSkaicius; n++)
            {
                skaitiniai.Add("H_vv" + n.ToString());
                skaitiniai.Add("H_va" + n.ToString());
            }

            List<string> klaidos = new List<string>();
            foreach (string raktas in skaitiniai)
            {
                string reiksme = Gauk(raktas);
                if (reiksme.Length > 0 && !reiksme.IsNumeric())
                {
                    klaidos.Add(raktas + " = \"" + reiksme + "\"");
                }
            }
            if (klaidos.Count > 0)
            {
                MessageBox.Show("Kortelėje yra neskaitinių reikšmių:" + Environment.NewLine + string.Join(Environment.NewLine, klaidos),
                    "Klaida", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }
        #endregion

        #region Kortelės antraštė
        public string Nom_nr { get { return Gauk("Nom_nr"); } set { Nustatyk("Nom_nr", value); } }
        public string Kort_nr { get { return Gauk("Kort_nr"); } set { Nustatyk("Kort_nr", value); } }
        public string Ireng_pav { get { return Gauk("Ireng_pav"); } set { Nustatyk("Ireng_pav", value); } }
        #endregion

        #region Aukščiai (absoliutiniai, m)
        public string Altitude { get { return Gauk("Altitude"); } set { Nustatyk("Altitude", value); } }
        public string H_pavirs { get { return Gauk("H_pavirs"); } set { Nustatyk("H_pavirs", value); } }
        public string H_virsus { get { return Gauk("H_virsus"); } set { Nustatyk("H_virsus", value); } }
        public string H_apacia { get { return Gauk("H_apacia"); } set { Nustatyk("H_apacia", value); } }
        #endregion

        #region Matmenys (mm) ir medžiagos
        public string Matm_dan { get { return Gauk("Matm_dan"); } set { Nustatyk("Matm_dan", value); } }
        public string Medz_dan { get { return Gauk("Medz_dan"); } set { Nustatyk("Medz_dan", value); } }
        public string Matm_lub { get { return Gauk("Matm_lub"); } set { Nustatyk("Matm_lub", value); } }
        public string Medz_lub { get { return Gauk("Medz_lub"); } set { Nustatyk("Medz_lub", value); } }
        public string Matm_dug { get { return Gauk("Matm_dug"); } set { Nustatyk("Matm_dug", value); } }
        public string Medz_dug { get { return Gauk("Medz_dug"); } set { Nustatyk("Medz_dug", value); } }
        public string Medz_zem { get { return Gauk("Medz_zem"); } set { Nustatyk("Medz_zem", value); } }
        public string Medziaga { get { return Gauk("Medziaga"); } set { Nustatyk("Medziaga", value); } }
        public string Lipynes { get { return Gauk("Lipynes"); } set { Nustatyk("Lipynes", value); } }
        public string Yra_vand { get { return Gauk("Yra_vand"); } set { Nustatyk("Yra_vand", value); } }
        public string Yra_duju { get { return Gauk("Yra_duju"); } set { Nustatyk("Yra_duju", value); } }
        #endregion

        #region Objektas ir pastabos
        public string Adresas { get { return Gauk("Adresas"); } set { Nustatyk("Adresas", value); } }
        public string Objektas1 { get { return Gauk("Objektas1"); } set { Nustatyk("Objektas1", value); } }
        public string Objektas2 { get { return Gauk("Objektas2"); } set { Nustatyk("Objektas2", value); } }
        public string Objektas3 { get { return Gauk("Objektas3"); } set { Nustatyk("Objektas3", value); } }
        public string Pastaba1 { get { return Gauk("Pastaba1"); } set { Nustatyk("Pastaba1", value); } }
        public string Pastaba2 { get { return Gauk("Pastaba2"); } set { Nustatyk("Pastaba2", value); } }
        public string Pastaba3 { get { return Gauk("Pastaba3"); } set { Nustatyk("Pastaba3", value); } }
        public string Pastaba4 { get { return Gauk("Pastaba4"); } set { Nustatyk("Pastaba4", value); } }
        public string Pastaba5 { get { return Gauk("Pastaba5"); } set { Nustatyk("Pastaba5", value); } }
        public string Pastaba6 { get { return Gauk("Pastaba6"); } set { Nustatyk("Pastaba6", value); } }
        public string Pastaba7 { get { return Gauk("Pastaba7"); } set { Nustatyk("Pastaba7", value); } }
        #endregion

        #region Specialistai
        public string VP1 { get { return Gauk("VP1"); } set { Nustatyk("VP1", value); } }
        public string Kv_paz1 { get { return Gauk("Kv_paz1"); } set { Nustatyk("Kv_paz1", value); } }
        public string Data1 { get { return Gauk("Data1"); } set { Nustatyk("Data1", value); } }
        public string VP2 { get { return Gauk("VP2"); } set { Nustatyk("VP2", value); } }
        public string Kv_paz2 { get { return Gauk("Kv_paz2"); } set { Nustatyk("Kv_paz2", value); } }
        public string Data2 { get { return Gauk("Data2"); } set { Nustatyk("Data2", value); } }
        public string VP3 { get { return Gauk("VP3"); } set { Nustatyk("VP3", value); } }
        public string Kv_paz3 { get { return Gauk("Kv_paz3"); } set { Nustatyk("Kv_paz3", value); } }
        public string Data3 { get { return Gauk("Data3"); } set { Nustatyk("Data3", value); } }
        #endregion

        #region Vamzdžiai 1–12: medžiaga, išorinis ir vidinis skersmuo (mm, "2x100" – du vamzdžiai), viršaus (VV) ir apačios (VA) aukščiai
        public string Medz1 { get { return Gauk("Medz1"); } set { Nustatyk("Medz1", value); } }
        public string Diam_i1 { get { return Gauk("Diam_i1"); } set { Nustatyk("Diam_i1", value); } }
        public string Diam_v1 { get { return Gauk("Diam_v1"); } set { Nustatyk("Diam_v1", value); } }
        public string H_vv1 { get { return Gauk("H_vv1"); } set { Nustatyk("H_vv1", value); } }
        public string H_va1 { get { return Gauk("H_va1"); } set { Nustatyk("H_va1", value); } }
        public string Medz2 { get { return Gauk("Medz2"); } set { Nustatyk("Medz2", value); } }
        public string Diam_i2 { get { return Gauk("Diam_i2"); } set { Nustatyk("Diam_i2", value); } }
        public string Diam_v2 { get { return Gauk("Diam_v2"); } set { Nustatyk("Diam_v2", value); } }
        public string H_vv2 { get { return Gauk("H_vv2"); } set { Nustatyk("H_vv2", value); } }
        public string H_va2 { get { return Gauk("H_va2"); } set { Nustatyk("H_va2", value); } }
        public string Medz3 { get { return Gauk("Medz3"); } set { Nustatyk("Medz3", value); } }
        public string Diam_i3 { get { return Gauk("Diam_i3"); } set { Nustatyk("Diam_i3", value); } }
        public string Diam_v3 { get { return Gauk("Diam_v3"); } set { Nustatyk("Diam_v3", value); } }
        public string H_vv3 { get { return Gauk("H_vv3"); } set { Nustatyk("H_vv3", value); } }
        public string H_va3 { get { return Gauk("H_va3"); } set { Nustatyk("H_va3", value); } }
        public string Medz4 { get { return Gauk("Medz4"); } set { Nustatyk("Medz4", value); } }
        public string Diam_i4 { get { return Gauk("Diam_i4"); } set { Nustatyk("Diam_i4", value); } }
        public string Diam_v4 { get { return Gauk("Diam_v4"); } set { Nustatyk("Diam_v4", value); } }
        public string H_vv4 { get { return Gauk("H_vv4"); } set { Nustatyk("H_vv4", value); } }
        public string H_va4 { get { return Gauk("H_va4"); } set { Nustatyk("H_va4", value); } }
        public string Medz5 { get { return Gauk("Medz5"); } set { Nustatyk("Medz5", value); } }
        public string Diam_i5 { get { return Gauk("Diam_i5"); } set { Nustatyk("Diam_i5", value); } }
        public string Diam_v5 { get { return Gauk("Diam_v5"); } set { Nustatyk("Diam_v5", value); } }
        public string H_vv5 { get { return Gauk("H_vv5"); } set { Nustatyk("H_vv5", value); } }
        public string H_va5 { get { return Gauk("H_va5"); } set { Nustatyk("H_va5", value); } }
        public string Medz6 { get { return Gauk("Medz6"); } set { Nustatyk("Medz6", value); } }
        public string Diam_i6 { get { return Gauk("Diam_i6"); } set { Nustatyk("Diam_i6", value); } }
        public string Diam_v6 { get { return Gauk("Diam_v6"); } set { Nustatyk("Diam_v6", value); } }
        public string H_vv6 { get { return Gauk("H_vv6"); } set { Nustatyk("H_vv6", value); } }
        public string H_va6 { get { return Gauk("H_va6"); } set { Nustatyk("H_va6", value); } }
        public string Medz7 { get { return Gauk("Medz7"); } set { Nustatyk("Medz7", value); } }
        public string Diam_i7 { get { return Gauk("Diam_i7"); } set { Nustatyk("Diam_i7", value); } }
        public string Diam_v7 { get { return Gauk("Diam_v7"); } set { Nustatyk("Diam_v7", value); } }
        public string H_vv7 { get { return Gauk("H_vv7"); } set { Nustatyk("H_vv7", value); } }
        public string H_va7 { get { return Gauk("H_va7"); } set { Nustatyk("H_va7", value); } }
        public string Medz8 { get { return Gauk("Medz8"); } set { Nustatyk("Medz8", value); } }
        public string Diam_i8 { get { return Gauk("Diam_i8"); } set { Nustatyk("Diam_i8", value); } }
        public string Diam_v8 { get { return Gauk("Diam_v8"); } set { Nustatyk("Diam_v8", value); } }
        public string H_vv8 { get { return Gauk("H_vv8"); } set { Nustatyk("H_vv8", value); } }
        public string H_va8 { get { return Gauk("H_va8"); } set { Nustatyk("H_va8", value); } }
        public string Medz9 { get { return Gauk("Medz9"); } set { Nustatyk("Medz9", value); } }
        public string Diam_i9 { get { return Gauk("Diam_i9"); } set { Nustatyk("Diam_i9", value); } }
        public string Diam_v9 { get { return Gauk("Diam_v9"); } set { Nustatyk("Diam_v9", value); } }
        public string H_vv9 { get { return Gauk("H_vv9"); } set { Nustatyk("H_vv9", value); } }
        public string H_va9 { get { return Gauk("H_va9"); } set { Nustatyk("H_va9", value); } }
        public string Medz10 { get { return Gauk("Medz10"); } set { Nustatyk("Medz10", value); } }
        public string Diam_i10 { get { return Gauk("Diam_i10"); } set { Nustatyk("Diam_i10", value); } }
        public string Diam_v10 { get { return Gauk("Diam_v10"); } set { Nustatyk("Diam_v10", value); } }
        public string H_vv10 { get { return Gauk("H_vv10"); } set { Nustatyk("H_vv10", value); } }
        public string H_va10 { get { return Gauk("H_va10"); } set { Nustatyk("H_va10", value); } }
        public string Medz11 { get { return Gauk("Medz11"); } set { Nustatyk("Medz11", value); } }
        public string Diam_i11 { get { return Gauk("Diam_i11"); } set { Nustatyk("Diam_i11", value); } }
        public string Diam_v11 { get { return Gauk("Diam_v11"); } set { Nustatyk("Diam_v11", value); } }
        public string H_vv11 { get { return Gauk("H_vv11"); } set { Nustatyk("H_vv11", value); } }
        public string H_va11 { get { return Gauk("H_va11"); } set { Nustatyk("H_va11", value); } }
        public string Medz12 { get { return Gauk("Medz12"); } set { Nustatyk("Medz12", value); } }
        public string Diam_i12 { get { return Gauk("Diam_i12"); } set { Nustatyk("Diam_i12", value); } }
        public string Diam_v12 { get { return Gauk("Diam_v12"); } set { Nustatyk("Diam_v12", value); } }
        public string H_vv12 { get { return Gauk("H_vv12"); } set { Nustatyk("H_vv12", value); } }
        public string H_va12 { get { return Gauk("H_va12"); } set { Nustatyk("H_va12", value); } }
        #endregion

        #region Fonai: dangčio (DanB) ir vamzdžių (V1B–V12B) etikečių fonas
        public object DanB { get { return Fonas(0); } set { NustatykFona(0, value); } }
        public object V1B { get { return Fonas(1); } set { NustatykFona(1, value); } }
        public object V2B { get { return Fonas(2); } set { NustatykFona(2, value); } }
        public object V3B { get { return Fonas(3); } set { NustatykFona(3, value); } }
        public object V4B { get { return Fonas(4); } set { NustatykFona(4, value); } }
        public object V5B { get { return Fonas(5); } set { NustatykFona(5, value); } }
        public object V6B { get { return Fonas(6); } set { NustatykFona(6, value); } }
        public object V7B { get { return Fonas(7); } set { NustatykFona(7, value); } }
        public object V8B { get { return Fonas(8); } set { NustatykFona(8, value); } }
        public object V9B { get { return Fonas(9); } set { NustatykFona(9, value); } }
        public object V10B { get { return Fonas(10); } set { NustatykFona(10, value); } }
        public object V11B { get { return Fonas(11); } set { NustatykFona(11, value); } }
        public object V12B { get { return Fonas(12); } set { NustatykFona(12, value); } }
        #endregion
    }
}
