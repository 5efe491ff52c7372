/*
 * Holds settings shared across the program: template file names, dictionary and xdata application
 * names, number parse styles, validation regular expressions, WPF brushes, geometric tolerances,
 * lists of object and network codes, and a layer name and colour number for each topology rule.
 * Members are const, static readonly, or plain static; the plain static ones can be reassigned at
 * run time, and every reader then sees the new value. The read-only lists are wrapped in
 * ReadOnlyCollection, so calling Add or Remove through IList throws NotSupportedException.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Media;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace SkaiTopas
{
    public class MyConstants
    {

        #region Brics CAD IO

        public const string GKTR_sablono_failo_pavadinimas = "SkaiTopas2_GKTR_3.01.2023";
        /// <summary>
        /// This name begins with the GKTR template name above, so a StartsWith or Contains test on
        /// that name also matches this one; only an exact comparison tells them apart.
        /// </summary>
        public const string GKTR_TIIIS_sablono_failo_pavadinimas = "SkaiTopas2_GKTR_3.01.2023_export_TIIIS";
        public const string SKADA_sablono_failo_pavadinimas = "SkaiTopas2_SKada";
        public const string GKTR2020GuidDictName = "SKAITOP2_GUID";
        public const string GKTR2020DirPointPipeGuid = "SKAITOP2_DIRPOINTPIPEGUID";
        public const string PolylineIsFitNoBulgesDicName = "SKAITOP2_POLYFITNOBULGES";

        public const string GKTR2014GuidDictName = "SKAITOP_GUID";
        public const string GKTR2020IdBlockRefScaleDictName = "SKAITOP2_IDBLKREFSCALE";

        /// <summary>
        /// "SKAITOP_" is not a prefix of names built on "SKAITOP2_", because the character after
        /// SKAITOP differs, so a StartsWith test on one prefix never matches the other's names.
        /// </summary>
        public const string GKTR2014XdataAppNamePrefix = "SKAITOP_";
        public const string GKTR2020XdataAppNamePrefix = "SKAITOP2_";
        public const string GKTR2014KorteleDictName = "1_STK_kortele1";
        public const string GKTR2020ReportDictName = "SKAITOP2_ATASKAITA";
        public const string IrenginioObjektoDuomenysDictName = "SKAITOP2_IRENGINIO_OD";
        /// <summary>
        /// Used as a multiplier, 100000 keeps five decimal places: 1.23456 × 100000 = 123456.
        /// </summary>
        public const int DefaulDoubleToLongMultiplier = 100000;

        /// <summary>
        /// Static rather than const, so this and the next layer name can be changed at run time.
        /// </summary>
        public static string ORT10LTSluoksnis = "_ORT10LT";
        public static string SutvarkytuKorteliuSluoksnis = "_Sutvarkytos_kortelės";

        public const string TextStyleName = "Times New Roman";

        /// <summary>
        /// Apžvelgus daug pavyzdžių, priimu, kad realiajame skaičiuje tarp sveikos ir trupmeninės dalies privalo būti skyriklis kablelis arba taškas. 
        /// Skyriklis turi būti naudojamas tik vieną kartą. 
        /// Dešimtainį skaičių pradčioje privalo būti skaitmuo, o pabaigoje skaitmuo arba nėra simbolių.
        /// </summary>
        public const NumberStyles RealiojoSkaiciausStilius = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
        /// <summary>
        /// None allows digits only: "42" parses, while "-5", " 5" and "1,000" fail.
        /// </summary>
        public const NumberStyles SveikojoSkaiciausStilius = NumberStyles.None;
        public const string KorteleLayoutTemplateName = "kortele";
        public const string KorteleBlockName = "Kortele2020";
        /// <summary>
        /// Accepts an empty string or "1GKV-" followed by one to four digits: "1GKV-12" matches,
        /// "1GKV-12345" does not.
        /// </summary>
        public const string RegexPattern_KvPazNr = "^$|^1GKV-\\d{1,4}$";
        /// <summary>
        /// Accepts an empty string, a number of at least two digits without a leading zero, or two
        /// such numbers joined by "x": "150" and "200x100" match, "5" and "05" do not.
        /// </summary>
        public const string RegexPattern_MatmuoKorteleje = "^$|^[1-9]{1}\\d+$|^[1-9]{1}\\d+x[1-9]{1}\\d+$";
        /// <summary>
        /// Like the pattern above, but a single digit is allowed and the part before "x" has one or
        /// two digits: "5" and "2x110" match, "110x2" does not.
        /// </summary>
        public const string RegexPattern_SKersmuoKorteleje = "^$|^[1-9]{1}\\d*$|^[1-9]{1}\\d{0,1}x[1-9]{1}\\d*$";
        /// <summary>
        /// Only the start is anchored, so trailing text is allowed: "1234-56-78xyz" matches.
        /// </summary>
        public const string RegexPattern_TrumpojiData = "^\\d{4}-\\d{2}-\\d{2}";

        public const double LIT20G_VKP = 0.008;



        #endregion

        /// <summary>
        /// These brushes are single shared instances, so changing a brush's Color affects every
        /// place that uses it; as unfrozen WPF objects they belong to the thread that first touched
        /// this class.
        /// </summary>
        public static SolidColorBrush Kortele_DistanceColor = new SolidColorBrush(System.Windows.Media.Colors.Khaki);
        public static SolidColorBrush Kortele_ErrorColor = new SolidColorBrush(System.Windows.Media.Colors.LightPink);
        public static SolidColorBrush Kortele_TransparentBackground = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        public static SolidColorBrush Kortele_PipeLinkedColor = new SolidColorBrush(System.Windows.Media.Colors.Aqua);
        /// <summary>
        /// Both the point and the vector tolerance are 0.001, so points closer than 0.001 units
        /// count as equal.
        /// </summary>
        public static Tolerance TopologyTolerance = new Tolerance(0.001, 0.001);
        public static double IDpointTolerance = 0.001;
        /// <summary>
        /// LineWeight040 is a line weight of 0.40 mm.
        /// </summary>
        public const Teigha.DatabaseServices.LineWeight NetworkBoldLineWeight = LineWeight.LineWeight040;

        /// <summary>
        /// Minimum length value of 0.02 drawing units; static and writable like the tolerance
        /// above.
        /// </summary>
        public static double MinLineObjectLenght = 0.02;

        /// <summary>
        /// Each label carries its own number, so the label at list index 0 reads "1. ...", and the
        /// index is one less than the printed number.
        /// </summary>
        public static readonly IList<string> DataCheckTypes = new ReadOnlyCollection<string>
            (
                new List<string>()
                    {   "1. Neatitikimai šablonui",
                        "2. EO brėžinio savybių klaidos",
                        "3. Blokų atributų klaidos",
                        "4. EO savybių reikšmių klaidos",
                        "5. Identifikavimo taškų klaidos",
                    }
            );
        /// <summary>
        /// Codes are stored as strings, so lookups must pass the same text; Contains is a
        /// case-sensitive ordinal match, where "3101" matches but "3101 " does not.
        /// </summary>
        public static readonly IList<string> NetworksWithDiferentLineWeihgt = new ReadOnlyCollection<string>
            (
                new List<string>()
                    {
                        "3101",
                        "3102",
                        "3103",
                        "3108",
                        "3154",
                        "3201",
                        "3202",
                        "3203",
                        "3204",
                        "3254",
                        "3301",
                        "3302",
                        "3354",
                        "3401",
                        "3402",
                        "3454",
                        "3501",
                        "3502",
                        "3506",
                        "3554",
                        "3601",
                        "3602",
                        "3603",
                        "3604",
                        "3605",
                        "3606",
                        "3654",
                        "3701",
                        "3702",
                        "3703",
                        "3754",
                        "3801",
                        "3802",
                        "3854",
                        "3901",
                        "3902",
                        "3903",
                        "3904",
                        "3954",
                    }
            );

        /// <summary>
        /// These three numbers are passed to TopologyLayer together with the layer names below.
        /// </summary>
        public const int TP_spalva = 190;
        public const int TP_P_spalva = 30;
        public const int TP_WS_spalva = 132;

        /// <summary>
        /// The field is readonly, but the Dictionary itself can still gain or change entries at run
        /// time. The indexer throws KeyNotFoundException for a rule without an entry, and
        /// TryGetValue avoids that. Rule 10 uses TP_P_spalva, rules 16 to 19 use TP_WS_spalva, and
        /// the rest use TP_spalva; every layer name begins with "_SEDR - ".
        /// </summary>
        public static readonly Dictionary<TopologyRules, TopologyLayer> TopolgiesLayers =
                    new Dictionary<TopologyRules, TopologyLayer>() {
                       { TopologyRules.TP_1_TasSutaMu2Linija, new TopologyLayer("_SEDR - taškas privalo būti ant linijos", TP_spalva) },
                       { TopologyRules.TP_2_Linija_LinijosNepersidengia, new TopologyLayer("_SEDR - linijos negali persidengti", TP_spalva) },
                       { TopologyRules.TP_3_Linija_LinijosNesusikerta, new TopologyLayer("_SEDR - linijos negali susikirsti", TP_spalva) },
                       { TopologyRules.TP_4_Linija_LinijosNeISpalvyti, new TopologyLayer("_SEDR - linija negali turėti laisvų galų", TP_spalva) },
                       { TopologyRules.TP_5_Plotas_ButiApribotasRibomis, new TopologyLayer("_SEDR - plotas privalo būti apribotas riba", TP_spalva) },
                       { TopologyRules.TP_6_Plotas_ButiVienasnaris, new TopologyLayer("_SEDR - plotas privalo būti vienanaris", TP_spalva) },
                       { TopologyRules.TP_7_Plotas_NeKirstiSavesPer2Linija, new TopologyLayer("_SEDR - plotas negali kirsti savęs", TP_spalva) },
                       { TopologyRules.TP_8_Plotas_Nepersidengia, new TopologyLayer("_SEDR - plotai negali persidengti", TP_spalva) },
                       { TopologyRules.TP_9_EO_TasSutaMu2Tasu, new TopologyLayer("_SEDR - objektai turi sietis", TP_spalva) },
                       { TopologyRules.TP_10_Plotas_IsSpalvinta, new TopologyLayer("_SEDR - darbo teritorija neužpildyta plotu", TP_P_spalva) },
                       { TopologyRules.TP_11_Linija_NeKirstiSavesPer2Linijas, new TopologyLayer("_SEDR - linija negali kirsti savęs", TP_spalva) },
                       { TopologyRules.TP_12_Linija_SriegiaistasIdentiskasDushesTakus, new TopologyLayer("_SEDR - linija turi riboti plotą", TP_spalva) },
                       { TopologyRules.TP_13_Taskas_ButiVenasIdentiskasTakas, new TopologyLayer("_SEDR - taškas turi būti vienas", TP_spalva) },
                       { TopologyRules.TP_14_Vamzdis_ButiLinija4PymokoSniegiaistasNumeris, new TopologyLayer("_SEDR - apsauginiame vamzdyje turi būti objektas", TP_spalva) },
                       { TopologyRules.TP_15_Taskas_ButiAntKitoTasko, new TopologyLayer("_SEDR - taškas privalo būti ant kito taško", TP_spalva)},
                       { TopologyRules.TP_16_Taskas_ButiDarbuTeritorijoje, new TopologyLayer("_SEDR - taškas privalo būti darbo teritorijoje", TP_WS_spalva) },
                       { TopologyRules.TP_17_Linija_ButiDarbuTeritorijoje, new TopologyLayer("_SEDR - linija privalo būti darbo teritorijoje", TP_WS_spalva) },
                       { TopologyRules.TP_18_Plotas_ButiDarbuTeritorijoje, new TopologyLayer("_SEDR - plotas privalo būti darbo teritorijoje", TP_WS_spalva) },
                       { TopologyRules.TP_19_Plotas_DarboTeritorijaButiVienanare, new TopologyLayer("_SEDR - darbo teritorija privalo būti vienanarė", TP_WS_spalva) },
                       { TopologyRules.TP_20_Linija_LinijosIsdalintos, new TopologyLayer("_SEDR - linijos turi būti sujungtos", TP_spalva) },
                       { TopologyRules.TP_21_Linija_LinijaPalikusiTaskiSuSavimi, new TopologyLayer("_SEDR - linija turi būti suskaidyta ties tašku", TP_spalva) },
                       { TopologyRules.TP_22_Taskas_ButiPlote, new TopologyLayer("_SEDR - taškas turi būti plote", TP_spalva) },
                       { TopologyRules.TP_23_Linija_DalinaKodoPloti, new TopologyLayer("_SEDR - linija turi dalinti to paties kodo plotą", TP_spalva) },
                       { TopologyRules.TP_24_Taskas_NeIsdestytasLinijoje, new TopologyLayer("_SEDR - taškas negali būti ant linijos", TP_spalva) },
                        };

        /// <summary>
        /// Some codes have leading zeros, as in "0000" and "0001", which only a string keeps; the
        /// number 1 would never match "0001".
        /// </summary>
        public static readonly IList<string> GeoMapBlocksToAddAttributesAsText = new ReadOnlyCollection<string>
            (
                new List<string>()
                    {   "0000",
                        "0001",
                        "1100",
                        "1105",
                        "1107",
                        "1108",
                        "1112",
                        "1202",
                        "1203",
                    }
            );

        /// <summary>
        /// Matched as exact strings, in the same way as the code lists above.
        /// </summary>
        public static readonly IList<string> ObjectsToChangeZbyAltitude = new ReadOnlyCollection<string>
            (
                new List<string>()
                    {
                        "2121",
                        "2122",
                        "2131",
                        "2132",
                        "2133",
                        "2134",
                        "2530",
                        "2671",
                        "2672",
                        "2673",
                        "2674",
                        "2675",
                        "2676",
                    }
            );
    }
}
