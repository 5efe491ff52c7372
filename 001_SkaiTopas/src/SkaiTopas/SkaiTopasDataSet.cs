// The plug-in's object catalogue: a typed DataSet (TIO objects, their groups, properties and classifiers, card networks, plan types, reports and data-check rules) loaded from SkaiTopasDataSet.xml.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SkaiTopas
{
    /// <summary>
    /// Objektų katalogas. The tables are built in code; the rows are read from the data file
    /// SkaiTopasDataSet.xml that ships beside SkaiTopas.dll (DataSet.ReadXml, schema ignored).
    /// The file's root element is &lt;SkaiTopasDataSet&gt;, each row is an element named after its
    /// table, and each column is a child element named after the column, e.g.
    /// &lt;TIO&gt;&lt;Kodas&gt;3125&lt;/Kodas&gt;&lt;Pavadinimas&gt;...&lt;/Pavadinimas&gt;...&lt;/TIO&gt;.
    /// A column left out of a row takes the column's default value.
    /// The catalogue is read-only once loaded.
    /// </summary>
    public partial class SkaiTopasDataSet : DataSet
    {
        /// <summary>Name of the data file read from the plug-in's own folder.</summary>
        public const string DataFileName = "SkaiTopasDataSet.xml";

        /// <summary>How an object is drawn; stored in TIO.Geometrinis_elementas by name.</summary>
        public enum GeometrinisElementas
        {
            Taskas,
            Polilinija,
            PolilinijaMultilinija,
            Plotas,
            Tekstas,
            PolilinijaTekstas,
            TaskasPolilinijaTekstas,
            TaskasPolilinijaTekstasLentele
        }

        /// <summary>
        /// The kind of value a property takes; stored in TIOS.Tipas by name and checked by
        /// MyFunctions.ValueIsValid. Tekstas is free text and is not checked.
        /// </summary>
        public enum SavybesTipas
        {
            Tekstas,
            RealusisSkaicius,
            SveikasisSkaicius,
            KvalPazNr,
            TrumpojiData,
            MatmuoKorteleje,
            SkersmuoKorteleje
        }

        public TIO_DataTable TIO { get; }
        public TIOG_DataTable TIOG { get; }
        public TIOS_DataTable TIOS { get; }
        public Klasifikatoriai_DataTable Klasifikatoriai { get; }
        public KTinklai_DataTable KTInklai { get; }
        public PlanoTipai_DataTable PlanoTipai { get; }
        public Ataskaitos_DataTable Ataskaitos { get; }
        public DuomenuTikrinimas_DataTable DuomenuTikrinimas { get; }

        /// <summary>
        /// Builds the tables and loads the rows from SkaiTopasDataSet.xml in the folder of
        /// SkaiTopas.dll. A missing or broken file throws, so Initialize() reports it.
        /// </summary>
        public SkaiTopasDataSet()
            : this(Path.Combine(Path.GetDirectoryName(typeof(SkaiTopasDataSet).Assembly.Location), DataFileName))
        {
        }

        /// <summary>Builds the tables and loads the rows from the given data file.</summary>
        public SkaiTopasDataSet(string DataFile)
        {
            DataSetName = "SkaiTopasDataSet";

            TIO = new TIO_DataTable();
            TIOG = new TIOG_DataTable();
            TIOS = new TIOS_DataTable();
            Klasifikatoriai = new Klasifikatoriai_DataTable();
            KTInklai = new KTinklai_DataTable();
            PlanoTipai = new PlanoTipai_DataTable();
            Ataskaitos = new Ataskaitos_DataTable();
            DuomenuTikrinimas = new DuomenuTikrinimas_DataTable();

            Tables.Add(TIO);
            Tables.Add(TIOG);
            Tables.Add(TIOS);
            Tables.Add(Klasifikatoriai);
            Tables.Add(KTInklai);
            Tables.Add(PlanoTipai);
            Tables.Add(Ataskaitos);
            Tables.Add(DuomenuTikrinimas);

            // Each classifier value belongs to one property (TIOS.ID).
            Relations.Add(new DataRelation("TIOS_Klasifikatoriai", TIOS.IDColumn, Klasifikatoriai.Savybes_IDColumn));

            if (!File.Exists(DataFile))
            {
                throw new FileNotFoundException("Nerastas objektų katalogo failas „" + DataFile + "“", DataFile);
            }

            ReadXml(DataFile, XmlReadMode.IgnoreSchema);
            AcceptChanges();

            TIO.FillCodeLists();
        }

        #region TIO
        /// <summary>Catalogue objects (topografinės informacijos objektai), keyed by Kodas.</summary>
        public partial class TIO_DataTable : DataTable
        {
            public DataColumn KodasColumn { get; }
            public DataColumn PavadinimasColumn { get; }
            public DataColumn GrupesIDColumn { get; }
            public DataColumn Geometrinis_elementasColumn { get; }
            public DataColumn SpalvaColumn { get; }
            public DataColumn StorisColumn { get; }
            public DataColumn Bruksniuotes_spalvaColumn { get; }
            public DataColumn Bruksniuote_ribojaColumn { get; }
            /// <summary>TIOS IDs of the object's properties, in order, separated by ';'.</summary>
            public DataColumn SavybiuIDColumn { get; }
            /// <summary>
            /// 2020 property names paired with their 2014 names, "Pav2020=Pav2014;...". For cards
            /// the 2014 name is the index in the 2014 card's value list.
            /// </summary>
            public DataColumn Savybes2014Column { get; }
            public DataColumn KorteleColumn { get; }
            public DataColumn IdTaskasColumn { get; }
            public DataColumn LinijinioObjektoIdTaskasColumn { get; }
            public DataColumn NuolydzioIdTaskasColumn { get; }
            public DataColumn KryptiesTaskasColumn { get; }
            public DataColumn DangtisColumn { get; }
            public DataColumn VFLtinkluLinijaColumn { get; }
            public DataColumn NeTopoPilnasTurinysColumn { get; }
            public DataColumn NeTopoBazinisTurinysColumn { get; }

            /// <summary>Codes of the identification point blocks (IdTaskas).</summary>
            public HashSet<string> IdPointNamesList { get; } = new HashSet<string>();
            /// <summary>Codes of the id points that tie line objects (LinijinioObjektoIdTaskas).</summary>
            public HashSet<string> LineObjectIdPointNamesList { get; } = new HashSet<string>();
            /// <summary>Codes of the id points that can show a slope (NuolydzioIdTaskas).</summary>
            public HashSet<string> SlopeIdPointNamesList { get; } = new HashSet<string>();
            /// <summary>Codes of the pipe direction points (KryptiesTaskas).</summary>
            public HashSet<string> DirPointNamesList { get; } = new HashSet<string>();
            /// <summary>Codes of the well covers (Dangtis).</summary>
            public HashSet<string> CoverNamesList { get; } = new HashSet<string>();
            /// <summary>Codes of the objects that carry a card (Kortele).</summary>
            public HashSet<string> CardNamesList { get; } = new HashSet<string>();
            /// <summary>Linetype codes of water, sewage and rain network lines (VFLtinkluLinija).</summary>
            public HashSet<string> VFLtinkluLinijos { get; } = new HashSet<string>();
            /// <summary>Codes not allowed in a full-content topographic plan (NeTopoPilnasTurinys).</summary>
            public HashSet<string> CodesNotBelongingTopoPilnasTurinys { get; } = new HashSet<string>();
            /// <summary>Codes not allowed in a basic-content topographic plan (NeTopoBazinisTurinys).</summary>
            public HashSet<string> CodesNotBelongingTopoBazinisTurinys { get; } = new HashSet<string>();

            public TIO_DataTable() : base("TIO")
            {
                KodasColumn = AddColumn(Columns, "Kodas", typeof(string), "");
                PavadinimasColumn = AddColumn(Columns, "Pavadinimas", typeof(string), "");
                GrupesIDColumn = AddColumn(Columns, "GrupesID", typeof(int), 0);
                Geometrinis_elementasColumn = AddColumn(Columns, "Geometrinis_elementas", typeof(string), nameof(GeometrinisElementas.Taskas));
                SpalvaColumn = AddColumn(Columns, "Spalva", typeof(short), (short)7);
                StorisColumn = AddColumn(Columns, "Storis", typeof(int), -1);
                Bruksniuotes_spalvaColumn = AddColumn(Columns, "Bruksniuotes_spalva", typeof(short), (short)-1);
                Bruksniuote_ribojaColumn = AddColumn(Columns, "Bruksniuote_riboja", typeof(string), "");
                SavybiuIDColumn = AddColumn(Columns, "SavybiuID", typeof(string), "");
                Savybes2014Column = AddColumn(Columns, "Savybes2014", typeof(string), "");
                KorteleColumn = AddColumn(Columns, "Kortele", typeof(bool), false);
                IdTaskasColumn = AddColumn(Columns, "IdTaskas", typeof(bool), false);
                LinijinioObjektoIdTaskasColumn = AddColumn(Columns, "LinijinioObjektoIdTaskas", typeof(bool), false);
                NuolydzioIdTaskasColumn = AddColumn(Columns, "NuolydzioIdTaskas", typeof(bool), false);
                KryptiesTaskasColumn = AddColumn(Columns, "KryptiesTaskas", typeof(bool), false);
                DangtisColumn = AddColumn(Columns, "Dangtis", typeof(bool), false);
                VFLtinkluLinijaColumn = AddColumn(Columns, "VFLtinkluLinija", typeof(bool), false);
                NeTopoPilnasTurinysColumn = AddColumn(Columns, "NeTopoPilnasTurinys", typeof(bool), false);
                NeTopoBazinisTurinysColumn = AddColumn(Columns, "NeTopoBazinisTurinys", typeof(bool), false);
                PrimaryKey = new[] { KodasColumn };
            }


            /// <summary>The object with this code, or null.</summary>
            public TIO_Row FindByKodas(string Kodas)
            {
                if (Kodas == null) return null;
                return (TIO_Row)Rows.Find(Kodas);
            }

            /// <summary>
            /// Fills the code lists from the rows' flags, and reads every row's property list once
            /// so a property ID missing from TIOS is reported at load time.
            /// </summary>
            internal void FillCodeLists()
            {
                IdPointNamesList.Clear();
                LineObjectIdPointNamesList.Clear();
                SlopeIdPointNamesList.Clear();
                DirPointNamesList.Clear();
                CoverNamesList.Clear();
                CardNamesList.Clear();
                VFLtinkluLinijos.Clear();
                CodesNotBelongingTopoPilnasTurinys.Clear();
                CodesNotBelongingTopoBazinisTurinys.Clear();

                foreach (TIO_Row row in Rows)
                {
                    string kodas = row.Kodas;
                    if ((bool)row[IdTaskasColumn]) IdPointNamesList.Add(kodas);
                    if ((bool)row[LinijinioObjektoIdTaskasColumn]) LineObjectIdPointNamesList.Add(kodas);
                    if ((bool)row[NuolydzioIdTaskasColumn]) SlopeIdPointNamesList.Add(kodas);
                    if ((bool)row[KryptiesTaskasColumn]) DirPointNamesList.Add(kodas);
                    if ((bool)row[DangtisColumn]) CoverNamesList.Add(kodas);
                    if (row.IsKortele) CardNamesList.Add(kodas);
                    if ((bool)row[VFLtinkluLinijaColumn]) VFLtinkluLinijos.Add(kodas);
                    if ((bool)row[NeTopoPilnasTurinysColumn]) CodesNotBelongingTopoPilnasTurinys.Add(kodas);
                    if ((bool)row[NeTopoBazinisTurinysColumn]) CodesNotBelongingTopoBazinisTurinys.Add(kodas);

                    _ = row.Savybes;
                    _ = row.Savybes2020_2014;
                    _ = row.Geometrinis_elementas;
                }
            }

            protected override DataTable CreateInstance() => new TIO_DataTable();
            protected override Type GetRowType() => typeof(TIO_Row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new TIO_Row(builder);
        }

        public partial class TIO_Row : DataRow
        {
            private readonly TIO_DataTable m_Table;

            // The property lists are built from the text columns on first use and rebuilt only
            // when that text changes.
            private string m_SavybiuIDsource;
            private List<TIOS_Row> m_Savybes;
            private List<string> m_SavybiuSarasas;
            private string m_Savybes2014source;
            private Dictionary<string, string> m_Savybes2020_2014;
            private Dictionary<string, string> m_Savybes2014_2020;

            internal TIO_Row(DataRowBuilder rb) : base(rb)
            {
                m_Table = (TIO_DataTable)Table;
            }

            public string Kodas
            {
                get { return (string)this[m_Table.KodasColumn]; }
                set { this[m_Table.KodasColumn] = value; }
            }

            public string Pavadinimas
            {
                get { return (string)this[m_Table.PavadinimasColumn]; }
                set { this[m_Table.PavadinimasColumn] = value; }
            }

            /// <summary>TIOG.ID of the object's group.</summary>
            public int GrupesID
            {
                get { return (int)this[m_Table.GrupesIDColumn]; }
                set { this[m_Table.GrupesIDColumn] = value; }
            }

            public GeometrinisElementas Geometrinis_elementas
            {
                get
                {
                    string name = (string)this[m_Table.Geometrinis_elementasColumn];
                    if (!Enum.TryParse(name, out GeometrinisElementas value) || !Enum.IsDefined(typeof(GeometrinisElementas), value))
                    {
                        throw new InvalidDataException("TIO „" + Kodas + "“: netinkamas Geometrinis_elementas „" + name + "“");
                    }
                    return value;
                }
                set { this[m_Table.Geometrinis_elementasColumn] = value.ToString(); }
            }

            /// <summary>ACI colour of the layer.</summary>
            public short Spalva
            {
                get { return (short)this[m_Table.SpalvaColumn]; }
                set { this[m_Table.SpalvaColumn] = value; }
            }

            /// <summary>Line weight in hundredths of a millimetre (a LineWeight value).</summary>
            public int Storis
            {
                get { return (int)this[m_Table.StorisColumn]; }
                set { this[m_Table.StorisColumn] = value; }
            }

            /// <summary>ACI colour of hatches, texts and inner lines; -1 takes Spalva.</summary>
            public short Bruksniuotes_spalva
            {
                get { return (short)this[m_Table.Bruksniuotes_spalvaColumn]; }
                set { this[m_Table.Bruksniuotes_spalvaColumn] = value; }
            }

            /// <summary>Layers that bound the object's hatch, separated by '/'.</summary>
            public string Bruksniuote_riboja
            {
                get { return (string)this[m_Table.Bruksniuote_ribojaColumn]; }
                set { this[m_Table.Bruksniuote_ribojaColumn] = value; }
            }

            /// <summary>The object carries a card (kortelė).</summary>
            public bool IsKortele
            {
                get { return (bool)this[m_Table.KorteleColumn]; }
                set { this[m_Table.KorteleColumn] = value; }
            }

            /// <summary>The object has a height value, i.e. an "Altitude" property.</summary>
            public bool HasAltitude => SavybiuSarasas.Contains("Altitude");

            /// <summary>The object's properties (TIOS rows), in the order of SavybiuID.</summary>
            public List<TIOS_Row> Savybes
            {
                get
                {
                    BuildSavybes();
                    return m_Savybes;
                }
            }

            /// <summary>Names of the object's properties (block attribute tags and XData fields), in order.</summary>
            public List<string> SavybiuSarasas
            {
                get
                {
                    BuildSavybes();
                    return m_SavybiuSarasas;
                }
            }

            /// <summary>2020 property name to its 2014 name (for cards: the 2014 card list index).</summary>
            public Dictionary<string, string> Savybes2020_2014
            {
                get
                {
                    BuildSavybes2014();
                    return m_Savybes2020_2014;
                }
            }

            /// <summary>2014 name (text style) to the 2020 property name.</summary>
            public Dictionary<string, string> Savybes2014_2020
            {
                get
                {
                    BuildSavybes2014();
                    return m_Savybes2014_2020;
                }
            }

            /// <summary>The object's property with this name, or null.</summary>
            public TIOS_Row FindTIOSrowByPavadinimas(string Pavadinimas)
            {
                foreach (TIOS_Row row in Savybes)
                {
                    if (row.Pavadinimas == Pavadinimas) return row;
                }
                return null;
            }

            private void BuildSavybes()
            {
                string source = (string)this[m_Table.SavybiuIDColumn];
                if (m_Savybes != null && source == m_SavybiuIDsource) return;

                var savybes = new List<TIOS_Row>();
                var sarasas = new List<string>();
                TIOS_DataTable tios = ((SkaiTopasDataSet)m_Table.DataSet).TIOS;

                foreach (string part in source.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!int.TryParse(part.Trim(), out int id))
                    {
                        throw new InvalidDataException("TIO „" + Kodas + "“: netinkamas savybės ID „" + part + "“");
                    }
                    TIOS_Row savybe = tios.FindByID(id);
                    if (savybe == null)
                    {
                        throw new InvalidDataException("TIO „" + Kodas + "“: TIOS lentelėje nėra savybės ID " + id);
                    }
                    savybes.Add(savybe);
                    sarasas.Add(savybe.Pavadinimas);
                }

                m_Savybes = savybes;
                m_SavybiuSarasas = sarasas;
                m_SavybiuIDsource = source;
            }

            private void BuildSavybes2014()
            {
                string source = (string)this[m_Table.Savybes2014Column];
                if (m_Savybes2020_2014 != null && source == m_Savybes2014source) return;

                var to2014 = new Dictionary<string, string>();
                var to2020 = new Dictionary<string, string>();

                foreach (string pair in source.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    if (eq <= 0 || eq == pair.Length - 1)
                    {
                        throw new InvalidDataException("TIO „" + Kodas + "“: netinkama Savybes2014 pora „" + pair + "“");
                    }
                    string name2020 = pair.Substring(0, eq).Trim();
                    string name2014 = pair.Substring(eq + 1).Trim();
                    to2014[name2020] = name2014;
                    to2020[name2014] = name2020;
                }

                m_Savybes2020_2014 = to2014;
                m_Savybes2014_2020 = to2020;
                m_Savybes2014source = source;
            }
        }
        #endregion

        #region TIOG
        /// <summary>Object groups; a group names the layer its objects are put on.</summary>
        public partial class TIOG_DataTable : DataTable
        {
            public DataColumn IDColumn { get; }
            public DataColumn PavadinimasColumn { get; }
            public DataColumn SpalvaColumn { get; }
            public DataColumn ApibudinimasColumn { get; }

            public TIOG_DataTable() : base("TIOG")
            {
                IDColumn = AddColumn(Columns, "ID", typeof(int), 0);
                PavadinimasColumn = AddColumn(Columns, "Pavadinimas", typeof(string), "");
                SpalvaColumn = AddColumn(Columns, "Spalva", typeof(short), (short)7);
                ApibudinimasColumn = AddColumn(Columns, "Apibudinimas", typeof(string), "");
                PrimaryKey = new[] { IDColumn };
            }


            public TIOG_Row FindByID(int ID) => (TIOG_Row)Rows.Find(ID);

            protected override DataTable CreateInstance() => new TIOG_DataTable();
            protected override Type GetRowType() => typeof(TIOG_Row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new TIOG_Row(builder);
        }

        public partial class TIOG_Row : DataRow
        {
            private readonly TIOG_DataTable m_Table;

            internal TIOG_Row(DataRowBuilder rb) : base(rb)
            {
                m_Table = (TIOG_DataTable)Table;
            }

            public int ID
            {
                get { return (int)this[m_Table.IDColumn]; }
                set { this[m_Table.IDColumn] = value; }
            }

            public string Pavadinimas
            {
                get { return (string)this[m_Table.PavadinimasColumn]; }
                set { this[m_Table.PavadinimasColumn] = value; }
            }

            public short Spalva
            {
                get { return (short)this[m_Table.SpalvaColumn]; }
                set { this[m_Table.SpalvaColumn] = value; }
            }

            public string Apibudinimas
            {
                get { return (string)this[m_Table.ApibudinimasColumn]; }
                set { this[m_Table.ApibudinimasColumn] = value; }
            }
        }
        #endregion

        #region TIOS
        /// <summary>
        /// Object properties (savybės). Names are not unique over the table (the same name may be
        /// defined twice with other values lists); within one object they are.
        /// </summary>
        public partial class TIOS_DataTable : DataTable
        {
            public DataColumn IDColumn { get; }
            public DataColumn PavadinimasColumn { get; }
            public DataColumn ApibudinimasColumn { get; }
            public DataColumn TipasColumn { get; }
            public DataColumn MatomaColumn { get; }
            public DataColumn TikSkaitymuiColumn { get; }
            public DataColumn FiksuotaReiksmeColumn { get; }

            public TIOS_DataTable() : base("TIOS")
            {
                IDColumn = AddColumn(Columns, "ID", typeof(int), 0);
                PavadinimasColumn = AddColumn(Columns, "Pavadinimas", typeof(string), "");
                ApibudinimasColumn = AddColumn(Columns, "Apibudinimas", typeof(string), "");
                TipasColumn = AddColumn(Columns, "Tipas", typeof(string), nameof(SavybesTipas.Tekstas));
                MatomaColumn = AddColumn(Columns, "Matoma", typeof(bool), true);
                TikSkaitymuiColumn = AddColumn(Columns, "TikSkaitymui", typeof(bool), false);
                FiksuotaReiksmeColumn = AddColumn(Columns, "FiksuotaReiksme", typeof(string), "");
                PrimaryKey = new[] { IDColumn };
            }


            public TIOS_Row FindByID(int ID) => (TIOS_Row)Rows.Find(ID);

            /// <summary>Whether any property has this name.</summary>
            public bool Has(string Pavadinimas)
            {
                foreach (TIOS_Row row in Rows)
                {
                    if (row.Pavadinimas == Pavadinimas) return true;
                }
                return false;
            }

            protected override DataTable CreateInstance() => new TIOS_DataTable();
            protected override Type GetRowType() => typeof(TIOS_Row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new TIOS_Row(builder);
        }

        public partial class TIOS_Row : DataRow
        {
            private readonly TIOS_DataTable m_Table;

            internal TIOS_Row(DataRowBuilder rb) : base(rb)
            {
                m_Table = (TIOS_DataTable)Table;
            }

            public int ID
            {
                get { return (int)this[m_Table.IDColumn]; }
                set { this[m_Table.IDColumn] = value; }
            }

            /// <summary>The property name: the attribute tag and the XData field name.</summary>
            public string Pavadinimas
            {
                get { return (string)this[m_Table.PavadinimasColumn]; }
                set { this[m_Table.PavadinimasColumn] = value; }
            }

            public string Apibudinimas
            {
                get { return (string)this[m_Table.ApibudinimasColumn]; }
                set { this[m_Table.ApibudinimasColumn] = value; }
            }

            public SavybesTipas Tipas
            {
                get
                {
                    string name = (string)this[m_Table.TipasColumn];
                    if (!Enum.TryParse(name, out SavybesTipas value) || !Enum.IsDefined(typeof(SavybesTipas), value))
                    {
                        throw new InvalidDataException("TIOS " + ID + ": netinkamas Tipas „" + name + "“");
                    }
                    return value;
                }
                set { this[m_Table.TipasColumn] = value.ToString(); }
            }

            /// <summary>Whether the attribute is shown by default.</summary>
            public bool Matoma
            {
                get { return (bool)this[m_Table.MatomaColumn]; }
                set { this[m_Table.MatomaColumn] = value; }
            }

            /// <summary>The user may not change the value; it is always FiksuotaReiksme.</summary>
            public bool TikSkaitymui
            {
                get { return (bool)this[m_Table.TikSkaitymuiColumn]; }
                set { this[m_Table.TikSkaitymuiColumn] = value; }
            }

            public string FiksuotaReiksme
            {
                get { return (string)this[m_Table.FiksuotaReiksmeColumn]; }
                set { this[m_Table.FiksuotaReiksmeColumn] = value; }
            }

            /// <summary>The values the property may take (empty when any value of its Tipas goes).</summary>
            public Klasifikatoriai_Row[] Klasifikatoriai
            {
                get { return (Klasifikatoriai_Row[])GetChildRows(Table.ChildRelations["TIOS_Klasifikatoriai"]); }
            }

            /// <summary>
            /// Checks a value against the property: an empty value always passes; with a values
            /// list the value must be one of it; otherwise it must fit Tipas.
            /// </summary>
            public bool ReiksmeYraTeisinga(string Reiksme, out string ErrorMessage)
            {
                ErrorMessage = null;
                if (string.IsNullOrEmpty(Reiksme))
                {
                    return true;
                }

                Klasifikatoriai_Row[] klasifikatoriai = Klasifikatoriai;
                if (klasifikatoriai.Length > 0)
                {
                    if (klasifikatoriai.Any(k => k.Reiksme == Reiksme))
                    {
                        return true;
                    }
                    ErrorMessage = "savybės „" + Pavadinimas + "“ reikšmės „" + Reiksme + "“ nėra klasifikatoriuje";
                    return false;
                }

                return MyFunctions.ValueIsValid(Pavadinimas, Reiksme, Tipas, out ErrorMessage);
            }

            /// <summary>
            /// Turns a value read from GKTR 2014 data into this property's 2020 value: a value
            /// listed in a classifier row's Reiksme2014 becomes that row's Reiksme; any other value
            /// is returned unchanged.
            /// </summary>
            public string PatikslintaReiksmeJeiGKTR2014(string Reiksme)
            {
                if (string.IsNullOrEmpty(Reiksme))
                {
                    return Reiksme;
                }

                foreach (Klasifikatoriai_Row klasifikatorius in Klasifikatoriai)
                {
                    if (klasifikatorius.Reiksmes2014.Contains(Reiksme))
                    {
                        return klasifikatorius.Reiksme;
                    }
                }
                return Reiksme;
            }
        }
        #endregion

        #region Klasifikatoriai
        /// <summary>The allowed values of properties (child rows of TIOS by Savybes_ID).</summary>
        public partial class Klasifikatoriai_DataTable : DataTable
        {
            public DataColumn Savybes_IDColumn { get; }
            public DataColumn ReiksmeColumn { get; }
            public DataColumn ApibudinimasColumn { get; }
            /// <summary>The GKTR 2014 values that mean this value, separated by ';'.</summary>
            public DataColumn Reiksme2014Column { get; }

            public Klasifikatoriai_DataTable() : base("Klasifikatoriai")
            {
                Savybes_IDColumn = AddColumn(Columns, "Savybes_ID", typeof(int), 0);
                ReiksmeColumn = AddColumn(Columns, "Reiksme", typeof(string), "");
                ApibudinimasColumn = AddColumn(Columns, "Apibudinimas", typeof(string), "");
                Reiksme2014Column = AddColumn(Columns, "Reiksme2014", typeof(string), "");
            }


            protected override DataTable CreateInstance() => new Klasifikatoriai_DataTable();
            protected override Type GetRowType() => typeof(Klasifikatoriai_Row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new Klasifikatoriai_Row(builder);
        }

        public partial class Klasifikatoriai_Row : DataRow
        {
            private readonly Klasifikatoriai_DataTable m_Table;

            internal Klasifikatoriai_Row(DataRowBuilder rb) : base(rb)
            {
                m_Table = (Klasifikatoriai_DataTable)Table;
            }

            public string Reiksme
            {
                get { return (string)this[m_Table.ReiksmeColumn]; }
                set { this[m_Table.ReiksmeColumn] = value; }
            }

            public string Apibudinimas
            {
                get { return (string)this[m_Table.ApibudinimasColumn]; }
                set { this[m_Table.ApibudinimasColumn] = value; }
            }

            /// <summary>The GKTR 2014 values (from Reiksme2014) that this value replaces.</summary>
            public string[] Reiksmes2014
            {
                get
                {
                    string[] parts = ((string)this[m_Table.Reiksme2014Column]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
                    return parts;
                }
            }
        }
        #endregion

        #region KTInklai
        /// <summary>The network (tinklas) each card object code belongs to.</summary>
        public partial class KTinklai_DataTable : DataTable
        {
            public DataColumn KodasColumn { get; }
            public DataColumn PavadinimasColumn { get; }

            public KTinklai_DataTable() : base("KTInklai")
            {
                KodasColumn = AddColumn(Columns, "Kodas", typeof(string), "");
                PavadinimasColumn = AddColumn(Columns, "Pavadinimas", typeof(string), "");
                PrimaryKey = new[] { KodasColumn };
            }


            public KTinklai_Row FindByKodas(string Kodas)
            {
                if (Kodas == null) return null;
                return (KTinklai_Row)Rows.Find(Kodas);
            }

            protected override DataTable CreateInstance() => new KTinklai_DataTable();
            protected override Type GetRowType() => typeof(KTinklai_Row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new KTinklai_Row(builder);
        }

        public partial class KTinklai_Row : DataRow
        {
            private readonly KTinklai_DataTable m_Table;

            internal KTinklai_Row(DataRowBuilder rb) : base(rb)
            {
                m_Table = (KTinklai_DataTable)Table;
            }

            public string Kodas
            {
                get { return (string)this[m_Table.KodasColumn]; }
                set { this[m_Table.KodasColumn] = value; }
            }

            public string Pavadinimas
            {
                get { return (string)this[m_Table.PavadinimasColumn]; }
                set { this[m_Table.PavadinimasColumn] = value; }
            }
        }
        #endregion

        #region PlanoTipai
        /// <summary>Plan types; each names the report (Ataskaitos) written for it. Ids start at 1.</summary>
        public partial class PlanoTipai_DataTable : DataTable
        {
            public DataColumn IdColumn { get; }
            public DataColumn Ataskaitos_IDColumn { get; }

            public PlanoTipai_DataTable() : base("PlanoTipai")
            {
                IdColumn = AddColumn(Columns, "Id", typeof(int), 0);
                Ataskaitos_IDColumn = AddColumn(Columns, "Ataskaitos_ID", typeof(int), 0);
                PrimaryKey = new[] { IdColumn };
            }


            public PlanoTipai_Row FindById(int Id) => (PlanoTipai_Row)Rows.Find(Id);

            protected override DataTable CreateInstance() => new PlanoTipai_DataTable();
            protected override Type GetRowType() => typeof(PlanoTipai_Row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new PlanoTipai_Row(builder);
        }

        public partial class PlanoTipai_Row : DataRow
        {
            private readonly PlanoTipai_DataTable m_Table;

            internal PlanoTipai_Row(DataRowBuilder rb) : base(rb)
            {
                m_Table = (PlanoTipai_DataTable)Table;
            }

            public int Id
            {
                get { return (int)this[m_Table.IdColumn]; }
                set { this[m_Table.IdColumn] = value; }
            }

            public int Ataskaitos_ID
            {
                get { return (int)this[m_Table.Ataskaitos_IDColumn]; }
                set { this[m_Table.Ataskaitos_IDColumn] = value; }
            }
        }
        #endregion

        #region Ataskaitos
        /// <summary>Report titles.</summary>
        public partial class Ataskaitos_DataTable : DataTable
        {
            public DataColumn IdColumn { get; }
            public DataColumn PavadinimasColumn { get; }

            public Ataskaitos_DataTable() : base("Ataskaitos")
            {
                IdColumn = AddColumn(Columns, "Id", typeof(int), 0);
                PavadinimasColumn = AddColumn(Columns, "Pavadinimas", typeof(string), "");
                PrimaryKey = new[] { IdColumn };
            }


            public Ataskaitos_Row FindById(int Id) => (Ataskaitos_Row)Rows.Find(Id);

            protected override DataTable CreateInstance() => new Ataskaitos_DataTable();
            protected override Type GetRowType() => typeof(Ataskaitos_Row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new Ataskaitos_Row(builder);
        }

        public partial class Ataskaitos_Row : DataRow
        {
            private readonly Ataskaitos_DataTable m_Table;

            internal Ataskaitos_Row(DataRowBuilder rb) : base(rb)
            {
                m_Table = (Ataskaitos_DataTable)Table;
            }

            public int Id
            {
                get { return (int)this[m_Table.IdColumn]; }
                set { this[m_Table.IdColumn] = value; }
            }

            public string Pavadinimas
            {
                get { return (string)this[m_Table.PavadinimasColumn]; }
                set { this[m_Table.PavadinimasColumn] = value; }
            }
        }
        #endregion

        #region DuomenuTikrinimas
        /// <summary>
        /// Rules between an object's property values. A rule applies to the objects with code
        /// Kodas (empty: every object) when the value of Savybe matches the regular expression
        /// Salyga (empty Savybe: always); then the value of TikrinamaSavybe must match Sablonas,
        /// or Pranesimas is reported. A property the object lacks counts as "".
        /// Example: Kodas 3125, Savybe "Busena", Salyga "^v$", TikrinamaSavybe "Medz",
        /// Sablonas ".+", Pranesimas "nenurodyta esamo vamzdžio medžiaga".
        /// </summary>
        public partial class DuomenuTikrinimas_DataTable : DataTable
        {
            public DataColumn KodasColumn { get; }
            public DataColumn SavybeColumn { get; }
            public DataColumn SalygaColumn { get; }
            public DataColumn TikrinamaSavybeColumn { get; }
            public DataColumn SablonasColumn { get; }
            public DataColumn PranesimasColumn { get; }

            public DuomenuTikrinimas_DataTable() : base("DuomenuTikrinimas")
            {
                KodasColumn = AddColumn(Columns, "Kodas", typeof(string), "");
                SavybeColumn = AddColumn(Columns, "Savybe", typeof(string), "");
                SalygaColumn = AddColumn(Columns, "Salyga", typeof(string), "");
                TikrinamaSavybeColumn = AddColumn(Columns, "TikrinamaSavybe", typeof(string), "");
                SablonasColumn = AddColumn(Columns, "Sablonas", typeof(string), "");
                PranesimasColumn = AddColumn(Columns, "Pranesimas", typeof(string), "");
            }

            /// <summary>
            /// Checks an object's values against the rules for its code. The messages of the
            /// broken rules are joined with "; " in message (null when all hold).
            /// </summary>
            public bool IsValidData(string Kodas, Dictionary<string, string> Values, out string message)
            {
                var messages = new List<string>();

                foreach (DataRow rule in Rows)
                {
                    string ruleKodas = (string)rule[KodasColumn];
                    if (ruleKodas.Length > 0 && ruleKodas != Kodas) continue;

                    string savybe = (string)rule[SavybeColumn];
                    if (savybe.Length > 0 && !Regex.IsMatch(ValueOf(Values, savybe), (string)rule[SalygaColumn]))
                    {
                        continue;
                    }

                    string tikrinama = ValueOf(Values, (string)rule[TikrinamaSavybeColumn]);
                    if (!Regex.IsMatch(tikrinama, (string)rule[SablonasColumn]))
                    {
                        messages.Add((string)rule[PranesimasColumn]);
                    }
                }

                message = messages.Count > 0 ? string.Join("; ", messages) : null;
                return messages.Count == 0;
            }

            private static string ValueOf(Dictionary<string, string> Values, string Name)
            {
                if (Values != null && Values.TryGetValue(Name, out string value) && value != null) return value;
                return "";
            }

            protected override DataTable CreateInstance() => new DuomenuTikrinimas_DataTable();
        }
        #endregion

        /// <summary>Adds a non-null column with a default value (used when the data file leaves it out).</summary>
        private static DataColumn AddColumn(DataColumnCollection Columns, string Name, Type DataType, object DefaultValue)
        {
            DataColumn column = Columns.Add(Name, DataType);
            column.DefaultValue = DefaultValue;
            column.AllowDBNull = false;
            return column;
        }
    }
}
