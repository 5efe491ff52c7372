/*
 * Holds application-wide values: layer and template names, dictionary and XData application-name
 * keys, number styles, regex patterns for card fields, tolerances, lists of object codes that get
 * special handling, the map from topology rules to error layers, and WPF brushes created on first
 * use. Every member is static or const, so callers read them through the class name. The topology
 * map uses the TP_ color constants declared at the end; being compile-time constants, they are
 * already set when the static initializer runs, whatever their position in the file.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    /// <summary>
    /// Const and static readonly members cannot be reassigned, but the plain static fields (layer
    /// names, tolerances) can be changed at runtime by any code, and every later reader sees the
    /// new value.
    /// </summary>
    public class MyConstants
    {
        #region Public Fields

        /// <summary>
        /// Plain static rather than const, so it can be reassigned while the program runs.
        /// </summary>
        public static string ORT10LTSluoksnis = "_ORT10LT";

        public static string SutvarkytuKorteliuSluoksnis = "_Sutvarkytos_kortelės";

        /// <summary>
        ///     Šablono failai
        /// </summary>
        public const string GKTR_sablono_failo_pavadinimas =
        "SkaiTopas2_GKTR_3.01.2023";

        /// <summary>
        /// Same base name as the GKTR template, with an export suffix added for the TIIIS variant.
        /// </summary>
        public const string GKTR_TIIIS_sablono_failo_pavadinimas =
            "SkaiTopas2_GKTR_3.01.2023_export_TIIIS";

        public const string SKADA_sablono_failo_pavadinimas =
            "SkaiTopas2_SKada";

        /// <summary>
        ///     XDATA anotacijų dictionary names
        /// </summary>
        public const string GKTR2020GuidDictName = "SKAITOP2_GUID";

        /// <summary>
        /// Keys of the 2020 format share the SKAITOP2_ prefix, while GKTR2014GuidDictName uses
        /// SKAITOP_; the same split appears in the two XData application-name prefixes below.
        /// </summary>
        public const string GKTR2020DirPointPipeGuid = "SKAITOP2_DIRPOINTPIPEGUID";

        public const string PolylineIsFitNoBulgesDicName = "SKAITOP2_POLYFITNOBULGES";

        public const string GKTR2014GuidDictName = "SKAITOP_GUID";

        public const string GKTR2020IdBlockRefScaleDictName =
            "SKAITOP2_IDBLKREFSCALE";

        /// <summary>
        ///     Programos XDATA pradžios
        /// </summary>
        public const string GKTR2014XdataAppNamePrefix = "SKAITOP_";

        /// <summary>
        /// The 2020 prefix begins with the 2014 prefix, so a test that a name starts with SKAITOP_
        /// also matches every SKAITOP2_ name; check for the longer prefix first when the two must
        /// be told apart.
        /// </summary>
        public const string GKTR2020XdataAppNamePrefix = "SKAITOP2_";

        /// <summary>
        ///     2014m.
        /// </summary>
        public const string GKTR2014KorteleDictName =
            "1_STK_kortele1";

        /// <summary>
        ///     2020m.
        /// </summary>
        public const string GKTR2020ReportDictName = "SKAITOP2_ATASKAITA";

        public const string IrenginioObjektoDuomenysDictName =
            "SKAITOP2_IRENGINIO_OD";

        /// <summary>
        /// Scaling by 100000 keeps five decimal places when a double is turned into an integer:
        /// 12.345678 * 100000 = 1234567.8, which becomes 1234567 or 1234568 depending on whether
        /// the caller truncates or rounds.
        /// </summary>
        public const int DefaulDoubleToLongMultiplier = 100000;

        /// <summary>
        ///     Numatytas teksto stilius
        /// </summary>
        public const string TextStyleName = "Times New Roman";

        // System.Globalization
        public const NumberStyles RealiojoSkaiciausStilius = NumberStyles.AllowLeadingSign |
                                                             NumberStyles.AllowDecimalPoint;

        // System.Globalization
        public const NumberStyles SveikojoSkaiciausStilius = NumberStyles.None;

        /// <summary>
        ///     Kortelės maketo pavadinimas
        /// </summary>
        public const string KorteleLayoutTemplateName = "kortele";

        /// <summary>
        ///     Kortelės bloko duomenys
        /// </summary>
        public const string KorteleBlockName = "Kortele2020";

        /// <summary>
        ///     Teksto regex sablonai
        /// </summary>
        public const string RegexPattern_KvPazNr = "^$|^1GKV-\\d{1,4}$";

        /// <summary>
        /// Accepts an empty string, an integer of at least two digits with no leading zero, or two
        /// such integers joined by a lowercase x: "50" and "100x200" match, while "5", "05" and
        /// "100X200" do not, because \d+ needs a second digit.
        /// </summary>
        public const string RegexPattern_MatmuoKorteleje =
            "^$|^[1-9]{1}\\d+$|^[1-9]{1}\\d+x[1-9]{1}\\d+$";

        /// <summary>
        /// Unlike the size pattern, this one allows a single digit: "5" and "120" match. In the x
        /// form the first part has one or two digits, so "12x300" matches and "123x4" does not.
        /// </summary>
        public const string RegexPattern_SKersmuoKorteleje =
            "^$|^[1-9]{1}\\d*$|^[1-9]{1}\\d{0,1}x[1-9]{1}\\d*$";

        /// <summary>
        /// Only the digit layout is checked, so any digits pass as month or day, and with no
        /// closing $ any text may follow the first ten characters.
        /// </summary>
        public const string RegexPattern_TrumpojiData = "^\\d{4}-\\d{2}-\\d{2}";

        #endregion Public Fields

        #region Public Constructors

        /// <summary>
        /// Empty constructor; instances carry no state because every member belongs to the type.
        /// </summary>
        public MyConstants()
        {
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Both the vector and the point equality tolerances are 0.001, so two points count as
        /// equal when their distance is within that value.
        /// </summary>
        public static Tolerance TopologyTolerance =
            new Tolerance(0.001, 0.001);

        /// <summary>
        /// Plain static fields, so assigning a new value here changes it for every later reader in
        /// the process.
        /// </summary>
        public static double IDpointTolerance = 0.001;

        public static double MinLineObjectLenght = 0.02;

        /// <summary>
        /// The ReadOnlyCollection wrapper makes Add and Remove throw NotSupportedException, and no
        /// other reference to the inner list exists, so the five labels are fixed. The numbers are
        /// part of the text: index 0 holds "1. Neatitikimai šablonui".
        /// </summary>
        public static readonly IList<string> DataCheckTypes =
            new ReadOnlyCollection<string>(new List<string>
            {
                "1. Neatitikimai šablonui",
                "2. EO brėžinio savybių klaidos",
                "3. Blokų atributų klaidos",
                "4. EO savybių reikšmių klaidos",
                "5. Identifikavimo taškų klaidos"
            })
            ;

        /// <summary>
        /// Holds 39 four-digit codes as strings, so a lookup must pass the exact text; an int or a
        /// padded value will not match. Contains on this list is a linear scan.
        /// </summary>
        public static readonly IList<string> NetworksWithDiferentLineWeihgt =
            new ReadOnlyCollection<string>(new List<string>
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
                    "3954"
                })
            ;

        /// <summary>
        /// Maps 24 topology rules to the layer name and color used for their errors. Nineteen use
        /// TP_spalva, AreaOfWorkIsNotCoveredByPolygon alone uses TP_P_spalva, and the four
        /// work-area rules use TP_WS_spalva. The collection initializer calls Add, so a duplicate
        /// key would throw during type initialization and make every later use of MyConstants fail
        /// with TypeInitializationException. Looking up a rule that has no entry throws
        /// KeyNotFoundException. The field is readonly, but the dictionary itself can still be
        /// changed.
        /// </summary>
        public static readonly Dictionary<TopologyRules, TopologyLayer>
            TopolgiesLayers =
                new Dictionary<TopologyRules, TopologyLayer>
                {
                    {
                        TopologyRules.
                            PointMustLaieOnALine,
                        new
                            TopologyLayer(
                                "_SEDR - taškas privalo būti ant linijos",
                                TP_spalva)
                    },
                    {
                        TopologyRules.LinesMustntOverlay,
                        new TopologyLayer(
                            "_SEDR - linijos negali persidengti",
                            TP_spalva)
                    },
                    {
                        TopologyRules.LinesMustntIntersect,
                        new TopologyLayer(
                            "_SEDR - linijos negali susikirsti",
                            TP_spalva)
                    },
                    {
                        TopologyRules.UnconnectedLineNodes,
                        new TopologyLayer(
                            "_SEDR - linija negali turėti laisvų galų",
                            TP_spalva)
                    },
                    {
                        TopologyRules.PolygonMustBeLimitedByLine,
                        new
                            TopologyLayer(
                                "_SEDR - plotas privalo būti apribotas riba",
                                TP_spalva)
                    },
                    {
                        TopologyRules.MultiPolygon,
                        new
                            TopologyLayer(
                                "_SEDR - plotas privalo būti vienanaris",
                                TP_spalva)
                    },
                    {
                        TopologyRules.PolygonMustntIntersectItself,
                        new
                            TopologyLayer(
                                "_SEDR - plotas negali kirsti savęs",
                                TP_spalva)
                    },
                    {
                        TopologyRules.PolygonMustntOverlay,
                        new
                            TopologyLayer(
                                "_SEDR - plotai negali persidengti",
                                TP_spalva)
                    },
                    {
                        TopologyRules.AllObjectsAreConnected,
                        new TopologyLayer(
                            "_SEDR - objektai turi sietis",
                            TP_spalva)
                    },
                    {
                        TopologyRules.
                            AreaOfWorkIsNotCoveredByPolygon,
                        new
                            TopologyLayer(
                                "_SEDR - darbo teritorija neužpildyta plotu",
                                TP_P_spalva)
                    },
                    {
                        TopologyRules.LineMustntIntersectItself,
                        new TopologyLayer(
                            "_SEDR - linija negali kirsti savęs",
                            TP_spalva)
                    },
                    {
                        TopologyRules.LineMustBorderArea,
                        new TopologyLayer(
                            "_SEDR - linija turi riboti plotą",
                            TP_spalva)
                    },
                    {
                        TopologyRules.PointMustBeSingle,
                        new TopologyLayer(
                            "_SEDR - taškas turi būti vienas",
                            TP_spalva)
                    },
                    {
                        TopologyRules.
                            PointMustLaieOnCasing,
                        new
                            TopologyLayer(
                                "_SEDR - apsauginiame vamzdyje turi būti objektas",
                                TP_spalva)
                    },
                    {
                        TopologyRules.
                            PointMustLaieOnAnotherPoint,
                        new
                            TopologyLayer(
                                "_SEDR - taškas privalo būti ant kito taško",
                                TP_spalva)
                    },
                    {
                        TopologyRules.PointMustLaieInsideArea,
                        new TopologyLayer(
                            "_SEDR - taškas privalo būti darbo teritorijoje",
                            TP_WS_spalva)
                    },
                    {
                        TopologyRules.LineMustLaieInsideArea,
                        new TopologyLayer(
                            "_SEDR - linija privalo būti darbo teritorijoje",
                            TP_WS_spalva)
                    },
                    {
                        TopologyRules.PolygonMustLaieInsideArea,
                        new
                            TopologyLayer(
                                "_SEDR - plotas privalo būti darbo teritorijoje",
                                TP_WS_spalva)
                    },
                    {
                        TopologyRules.AreaOfWorkMustBeSingle,
                        new
                            TopologyLayer(
                                "_SEDR - darbo teritorija privalo būti vienanarė",
                                TP_WS_spalva)
                    },
                    {
                        TopologyRules.LinesMustbeConnected,
                        new TopologyLayer(
                            "_SEDR - linijos turi būti sujungtos",
                            TP_spalva)
                    },
                    {
                        TopologyRules.LineMustBeSplitByPoint,
                        new TopologyLayer(
                            "_SEDR - linija turi būti suskaidyta ties tašku",
                            TP_spalva)
                    },
                    {
                        TopologyRules.
                            PointMustLaieInsidePolygon,
                        new
                            TopologyLayer(
                                "_SEDR - taškas turi būti plote",
                                TP_spalva)
                    },
                    {
                        TopologyRules.LineMustntIntersectPolygon,
                        new TopologyLayer(
                            "_SEDR - linija turi dalinti to paties kodo plotą",
                            TP_spalva)
                    },
                    {
                        TopologyRules.LineMustntLaieOnAnotherLine,
                        new TopologyLayer(
                            "_SEDR - taškas negali būti ant linijos",
                            TP_spalva)
                    },
                };

        /// <summary>
        /// Nine codes, read-only in the same way as DataCheckTypes; entries are compared as exact
        /// strings.
        /// </summary>
        public static readonly IList<string> GeoMapBlocksToAddAttributesAsText =
            new ReadOnlyCollection<string>(new List<string>
                {
                    "0000",
                    "0001",
                    "1100",
                    "1105",
                    "1107",
                    "1108",
                    "1112",
                    "1202",
                    "1203"
                })
            ;
        #endregion Public Properties

        #region UI Colors

        /// <summary>
        /// These brushes are not frozen, so they belong to the thread that first reads them, and
        /// using them from another thread throws InvalidOperationException.
        /// Setting Color on one changes every control that shares it.
        /// </summary>
        public static SolidColorBrush Kortele_DistanceColor =>
            (SolidColorBrush)(s_DistanceColor ?? (s_DistanceColor = new SolidColorBrush(Colors.Khaki)));

        /// <summary>
        /// The first read stores a new LightPink brush in the object-typed field, and every later
        /// read returns that same instance, cast back to SolidColorBrush.
        /// </summary>
        public static SolidColorBrush Kortele_ErrorColor =>
            (SolidColorBrush)(s_ErrorColor ?? (s_ErrorColor = new SolidColorBrush(Colors.LightPink)));

        /// <summary>
        /// Same lazy pattern with a transparent color, so it can clear a highlight without removing
        /// the Background value.
        /// </summary>
        public static SolidColorBrush Kortele_TransparentBackground =>
            (SolidColorBrush)(s_TransparentBackground ?? (s_TransparentBackground = new SolidColorBrush(Colors.Transparent)));

        /// <summary>
        /// Same lazy pattern; the Aqua instance is shared by every control that reads it.
        /// </summary>
        public static SolidColorBrush Kortele_PipeLinkedColor =>
            (SolidColorBrush)(s_PipeLinkedColor ?? (s_PipeLinkedColor = new SolidColorBrush(Colors.Aqua)));

        // Kept as object, made on first use: a static field of a WPF type keeps the whole class from
        // loading where WPF is missing (Mono), and every command reads MyConstants.
        private static object s_DistanceColor, s_ErrorColor, s_TransparentBackground, s_PipeLinkedColor;

        #endregion UI Colors

        #region GEO

        /// <summary>
        /// Thirteen object codes held as exact strings in a read-only list, like the other code
        /// lists.
        /// </summary>
        public static readonly IList<string> ObjectsToChangeZbyAltitude =
            new ReadOnlyCollection<string>(new List<string>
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
                })
            ;

        #endregion GEO

        #region Public Constants

        /// <summary>
        /// Const values are copied into each calling assembly at compile time, so changing this or
        /// any other const here requires rebuilding those callers.
        /// </summary>
        public const double LIT20G_VKP = 0.008;

        /// <summary>
        /// LineWeight040 is AutoCAD's 0.40 mm line weight.
        /// </summary>
        public const LineWeight NetworkBoldLineWeight =
            LineWeight.LineWeight040;

        /// <summary>
        /// TP_spalva is used by 19 of the topology rules, and TP_P_spalva only by the rule for a
        /// work area not covered by a polygon.
        /// </summary>
        public const int TP_spalva = 190;
        public const int TP_P_spalva = 30;

        /// <summary>
        /// Used by the four rules that check points, lines, polygons and the work area itself
        /// against the work territory.
        /// </summary>
        public const int TP_WS_spalva = 132;

        #endregion Public Constants
    }
}
