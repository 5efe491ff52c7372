/*
 * Survey data types for points, total-station readings and code lists. Fixed points carry a number
 * and coordinates and can be compared or averaged. A station is set up from two fixed points
 * looked up in a dictionary and gets its bearing from them. It then refines an orientation value
 * each time a reading toward the reference point is added. Measurements convert their angle
 * readings on construction, and Kodas splits a code-list grid row into its parts.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>
    /// The two GeodezinioPagrindoTaskas classes differ only in the type of the point number;
    /// coordinates stay strings, so nothing is parsed or formatted here.
    /// </summary>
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
    /// <summary>
    /// Coordinates can change only through Vidurkis, while the number is freely settable.
    /// </summary>
    public struct FiksuotasTaskas
    {
        string nr;
        double xk;
        double yk;
        double zk;
        public FiksuotasTaskas(string Numeris, double X, double Y, double Z)
        {
            nr = Numeris;
            xk = X;
            yk = Y;
            zk = Z;
        }
        /// <summary>
        /// Returns the largest absolute difference over X, Y and Z; (10, 5, 2) against (10.02,
        /// 4.97, 2.01) gives 0.03, the Y difference.
        /// </summary>
        public double MaxKoordSkirtumas(FiksuotasTaskas FT)
        {
            double result = 0.0;
            result = Math.Abs(xk - FT.X);
            double tarpt = Math.Abs(yk - FT.Y);
            if (tarpt > result)
            {
                result = tarpt;
            }
            tarpt = Math.Abs(zk - FT.Z);
            if (tarpt > result)
            {
                result = tarpt;
            }
            return result;
        }
        /// <summary>
        /// Replaces this point's coordinates with the midpoint of both points. As a struct it
        /// changes only the variable it is called on, so a copy read from a dictionary must be
        /// written back to keep the result.
        /// </summary>
        public void Vidurkis(FiksuotasTaskas FT)
        {
            xk = (xk + FT.X) / 2;
            yk = (yk + FT.Y) / 2;
            zk = (zk + FT.Z) / 2;
        }
        public string Numeris
        {
            get
            {
                return nr;
            }

            set
            {
                nr = value;
            }
        }
        public double X
        {
            get
            {
                return xk;
            }
        }
        public double Y
        {
            get
            {
                return yk;
            }
        }
        public double Z
        {
            get
            {
                return zk;
            }
        }
    }
    public struct TacheometroMatavimas
    {
        public double HT { get; set; }
        public double SD { get; set; }
        public double HA { get; set; }
        public double VA { get; set; }
        /// <summary>
        /// The angle readings pass through KeistMinutesSekundes_Desimtainiu on construction, the
        /// same conversion AZ applies to its bounds, so stored HA values compare directly with
        /// those bounds. HT and SD are stored unchanged.
        /// </summary>
        public TacheometroMatavimas
            (double ht_reiksme, double sd_reiksme, double ha_reiksme_MinSek, double va_reiksme_MinSek)
        {
            HT = ht_reiksme;
            SD = sd_reiksme;
            HA = MyFunctions.KeistMinutesSekundes_Desimtainiu(ha_reiksme_MinSek);
            VA = MyFunctions.KeistMinutesSekundes_Desimtainiu(va_reiksme_MinSek);
        }
        private Point3d GautTaska3D(TacheometroStotis Stotis)
        {
            Point3d taskasxyz = Point3d.Origin;
            if (Stotis.StotisNustatyta)
            {

            }
            return taskasxyz;
        }
        /// <summary>
        /// With vah true the horizontal distance uses the sine of VA, otherwise the cosine, and the
        /// absolute value keeps it non-negative; SD 100 and VA 90 with vah true give 100.
        /// </summary>
        private double HD(bool vah)
        {
            if (vah)
            {
                return Math.Abs(this.SD * Math.Sin(this.VA * Math.PI / 180));
            }
            else
            {
                return Math.Abs(this.SD * Math.Cos(this.VA * Math.PI / 180));
            }
        }
        /// <summary>
        /// Uses the opposite trigonometric function to HD, adds instrument height HI, subtracts
        /// target height HT and rounds to three decimals; a zero slope distance gives 0 whatever
        /// the heights. For example SD 10, VA 90, vah false, HI 1.5 and HT 1.2 give 1.5 − 1.2 + 10
        /// = 10.3.
        /// </summary>
        private double DZ(double HI, bool vah)
        {
            if (SD == 0)
            {
                return 0;
            }
            else
            {
                double dz = 0;
                if (vah)
                {
                    dz = SD * Math.Cos(this.VA * Math.PI / 180);
                }
                else
                {
                    dz = SD * Math.Sin(this.VA * Math.PI / 180);
                }
                return Math.Round(HI - HT + dz, 3);
            }
        }
    }
    public struct TacheometroStotis
    {
        FiksuotasTaskas stotis;
        FiksuotasTaskas kryptis;
        public FiksuotasTaskas Stotis { get { return stotis; } }
        public FiksuotasTaskas Kryptis { get { return kryptis; } }
        public double DirekcinisKampas { get; }
        public double InstrumentoAukstis { get; }
        public List<TacheometroMatavimas> KryptiesMatavimai { get; }
        public bool StotisNustatyta { get; }
        public double Azimutas { get; set; }
        /// <summary>
        /// The station counts as set only when both point numbers are found in FiksuotiTaskai;
        /// otherwise both points stay default and the bearing and orientation stay 0. With no
        /// readings yet, Azimutas starts equal to the bearing.
        /// </summary>
        public TacheometroStotis(
            string StotiesNr, string KryptiesNr, double HI,
            Dictionary<string, FiksuotasTaskas> FiksuotiTaskai)
        {
            stotis = new FiksuotasTaskas();
            kryptis = new FiksuotasTaskas();
            DirekcinisKampas = 0;
            InstrumentoAukstis = HI;
            KryptiesMatavimai = new List<TacheometroMatavimas>();
            StotisNustatyta = false;
            Azimutas = 0;
            if (FiksuotiTaskai.ContainsKey(StotiesNr) && FiksuotiTaskai.ContainsKey(KryptiesNr))
            {
                stotis = FiksuotiTaskai[StotiesNr];
                kryptis = FiksuotiTaskai[KryptiesNr];
                StotisNustatyta = true;
                DirekcinisKampas = MyFunctions.DK(Stotis, Kryptis);
                Azimutas = AZ();
            }
        }
        /// <summary>
        /// Subtracts the mean of the horizontal readings from the bearing, so a bearing of 45 with
        /// one converted reading of 10 gives 35. With no readings it returns the bearing unchanged.
        /// </summary>
        private double AZ()
        {
            double na = DirekcinisKampas;
            double nm = 0;
            if (KryptiesMatavimai.Count > 0)
            {
                foreach (TacheometroMatavimas tm in KryptiesMatavimai)
                {
                    // Readings in (359.5800, 359.5959], bounds in minutes-seconds form, count as
                    // slightly negative, so readings near 0 average sensibly. For example,
                    // 359.59 (359 degrees 59 minutes) counts as minus 1 minute.
                    if (tm.HA <= MyFunctions.KeistMinutesSekundes_Desimtainiu(359.5959)
                        && tm.HA > MyFunctions.KeistMinutesSekundes_Desimtainiu(359.5800))
                    {
                        nm = nm + (tm.HA - 360);
                    }
                    else
                    {
                        nm = nm + tm.HA;
                    }
                }
                nm = nm / KryptiesMatavimai.Count;
            }
            return na - nm;
        }
        /// <summary>
        /// Recomputes the orientation from all readings after every addition. The list is a
        /// reference shared by every copy of this struct while Azimutas is not, so calling this on
        /// a copy adds the reading to all copies but updates Azimutas only on that copy.
        /// </summary>
        public void PridetiKryptiesMatavima(TacheometroMatavimas KryptiesMatavimas)
        {
            KryptiesMatavimai.Add(KryptiesMatavimas);
            this.Azimutas = AZ();
        }
    }
    public struct Kodas
    {
        string kod;
        string kodapr;
        string tskEO;
        /// <summary>
        /// Splits the first cell's text on "/", so "A/B/C" gives value A, description B and point
        /// object C; missing parts become empty strings and parts after the third are ignored.
        /// </summary>
        public Kodas(DataGridViewRow KoduSarasoEilute)
        {
            string[] apras = KoduSarasoEilute.Cells[0].Value.ToString().Split('/');
            kod = apras[0];
            tskEO = "";
            kodapr = "";
            if (apras.Length > 1)
            {
                kodapr = apras[1];
            }
            if (apras.Length > 2)
            {
                tskEO = apras[2];
            }
        }
        public string KodoAprasymas
        {
            get
            {
                return kodapr;
            }
        }
        public string TaskinisEO
        {
            get
            {
                return tskEO;
            }
        }
        public string KodoReiksme
        {
            get
            {
                return kod;
            }
        }
    }
}
