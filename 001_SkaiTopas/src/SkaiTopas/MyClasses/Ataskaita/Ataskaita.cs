// The report (ataskaita) model behind Dlg_Ataskaita: the drawing's stored list as bindable properties.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace SkaiTopas.MyClasses.Ataskaita
{
    /// <summary>
    /// Wraps the list stored in the drawing under "SKAITOP2_ATASKAITA". Each property has a fixed
    /// position in that list (see the Idx_ constants). The card dialog reads the list by position
    /// too: 10 is the object text, 11 the object address and 24 the report date, so the order
    /// must not change. New fields go at the end.
    /// </summary>
    public partial class Ataskaita : INotifyPropertyChanged
    {
        #region List positions

        /// <summary>
        /// Each constant is one slot in the stored list: the constructor reads it and
        /// Savybes_DuomenuSarasas writes it. Two properties must never share a number, because the
        /// later assignment in Savybes_DuomenuSarasas would overwrite the earlier one, and both
        /// properties would then read the same text back.
        /// </summary>
        private const int Idx_UzsakovasPavadinimas = 0;
        private const int Idx_UzsakovasVadovoPareigos = 1;
        private const int Idx_UzsakovasVadovoVardasPavarde = 2;
        private const int Idx_UzsakovasKodas = 3;
        private const int Idx_UzsakovasAdresas = 4;
        private const int Idx_UzsakovasElPastas = 5;
        private const int Idx_UzsakovasTelefonas = 6;
        private const int Idx_UzsakovasSudarymoVieta = 7;
        /// <summary>
        /// The customer-is-a-company flag is kept as text. bool.ToString writes it as "True" or
        /// "False", and SkaitykBool reads it back; any other text in this slot reads as false.
        /// </summary>
        private const int Idx_UzsakovasYraImone = 8;
        /// <summary>
        /// Slots 9 and 24 hold dates as text in DataFormatas. They are the only slots read through
        /// SkaitykData.
        /// </summary>
        private const int Idx_UzsakymasData = 9;
        private const int Idx_UzsakymasObjektoPavadinimas = 10;
        private const int Idx_UzsakymasObjektoAdresas = 11;
        private const int Idx_UzsakymasPlanoTipas = 12;
        private const int Idx_UzsakymasKitaInformacija = 13;
        private const int Idx_UzsakymasHVKP95 = 14;
        private const int Idx_UzsakymasVVKP95KietuPavirsiu = 15;
        private const int Idx_UzsakymasVVKP95KituPavirsiu = 16;
        private const int Idx_UzsakymasObjektaiDidesniuTiklsumu = 17;
        private const int Idx_UzsakymasTeritorija = 18;
        private const int Idx_UzsakymasVamzdziai = 19;
        private const int Idx_UzsakymasSlegis = 20;
        private const int Idx_UzsakymasProfiliai = 21;
        private const int Idx_UzsakymasRangovas = 22;
        private const int Idx_UzsakymasTinklaiKitiReikalavimai = 23;
        private const int Idx_AtaskaitaData = 24;
        private const int Idx_AtaskaitaPavadinimas = 25;
        private const int Idx_AtaskaitaPlanoPavadinimas = 26;
        private const int Idx_AtaskaitaZymuo = 27;
        private const int Idx_AtaskaitaTIIISNr = 28;
        private const int Idx_AtaskaitaMatavimuDataLaikas = 29;
        private const int Idx_AtaskaitaPanaudotiPunktai = 30;
        private const int Idx_AtaskaitaIrengtasGeodezinisPagrindas = 31;
        private const int Idx_AtaskaitaGeodezinioPagrindoKoordinates = 32;
        private const int Idx_AtaskaitaPasiektasHVKP95 = 33;
        private const int Idx_AtaskaitaPasiektasVVKP95 = 34;
        private const int Idx_AtaskaitaStatybosLeidimoNr = 35;
        private const int Idx_AtaskaitaKitaTopoParengimoInfo = 36;
        /// <summary>
        /// The true-customer slot is 37, after the report slots, although its property belongs with
        /// the customer fields. Renumbering it would make the constructor read another field's
        /// stored text into it, and that field's text into this one.
        /// </summary>
        private const int Idx_UzsakovasTikrasisUzsakovas = 37;
        /// <summary>
        /// Idx_Count is one more than the highest slot and sizes the array in
        /// Savybes_DuomenuSarasas. Adding a slot 38 also needs Idx_Count raised to 39; otherwise
        /// writing reiksmes[38] throws IndexOutOfRangeException.
        /// </summary>
        private const int Idx_Count = 38;

        /// <summary>
        /// Dates are stored culture-independent, so a drawing opened on another machine reads
        /// them back. The card shows the stored text as is (e.g. "2023-05-17").
        /// </summary>
        private const string DataFormatas = "yyyy-MM-dd";

        #endregion

        #region Constructors

        /// <summary>
        /// The list is kept, not copied: Savybes_DuomenuSarasas rewrites this same list, and the
        /// dialog then saves it to the drawing. Missing positions (an empty or older list) take
        /// the defaults: empty text, false and today's date.
        /// </summary>
        public Ataskaita(ref List<string> duomenuSarasas)
        {
            // The parameter is ref, so a null list is replaced in the caller's own variable too.
            // The caller then holds the very list that Savybes_DuomenuSarasas later fills.
            if (duomenuSarasas == null)
            {
                duomenuSarasas = new List<string>();
            }
            // This must be set before the reads below, because Skaityk and its helpers index into
            // this field.
            m_duomenuSarasas = duomenuSarasas;

            // Every string field is filled through Skaityk, so no field is null after
            // construction, even for an empty list. Later code can read Length on them without
            // checking.
            uzsakovasPavadinimas = Skaityk(Idx_UzsakovasPavadinimas);
            uzsakovasVadovoPareigos = Skaityk(Idx_UzsakovasVadovoPareigos);
            uzsakovasVadovoVardasPavarde = Skaityk(Idx_UzsakovasVadovoVardasPavarde);
            uzsakovasKodas = Skaityk(Idx_UzsakovasKodas);
            uzsakovasAdresas = Skaityk(Idx_UzsakovasAdresas);
            uzsakovasElPastas = Skaityk(Idx_UzsakovasElPastas);
            uzsakovasTelefonas = Skaityk(Idx_UzsakovasTelefonas);
            uzsakovasSudarymoVieta = Skaityk(Idx_UzsakovasSudarymoVieta);
            // For example, "True" or "true" gives true, while "", "False" or any other text gives
            // false.
            uzsakovasYraImone = SkaitykBool(Idx_UzsakovasYraImone);
            uzsakovasTikrasisUzsakovas = Skaityk(Idx_UzsakovasTikrasisUzsakovas);

            // Both dates go through SkaitykData, which falls back to today. Opening and then
            // saving a list that has no dates therefore stores today's date in slots 9 and 24.
            uzsakymasData = SkaitykData(Idx_UzsakymasData);
            uzsakymasObjektoPavadinimas = Skaityk(Idx_UzsakymasObjektoPavadinimas);
            uzsakymasObjektoAdresas = Skaityk(Idx_UzsakymasObjektoAdresas);
            uzsakymasPlanoTipas = Skaityk(Idx_UzsakymasPlanoTipas);
            uzsakymasKitaInformacija = Skaityk(Idx_UzsakymasKitaInformacija);
            uzsakymasHVKP95 = Skaityk(Idx_UzsakymasHVKP95);
            uzsakymasVVKP95KietuPavirsiu = Skaityk(Idx_UzsakymasVVKP95KietuPavirsiu);
            uzsakymasVVKP95KituPavirsiu = Skaityk(Idx_UzsakymasVVKP95KituPavirsiu);
            uzsakymasObjektaiDidesniuTiklsumu = Skaityk(Idx_UzsakymasObjektaiDidesniuTiklsumu);
            uzsakymasTeritorija = Skaityk(Idx_UzsakymasTeritorija);
            uzsakymasVamzdziai = Skaityk(Idx_UzsakymasVamzdziai);
            uzsakymasSlegis = Skaityk(Idx_UzsakymasSlegis);
            uzsakymasProfiliai = Skaityk(Idx_UzsakymasProfiliai);
            uzsakymasRangovas = Skaityk(Idx_UzsakymasRangovas);
            uzsakymasTinklaiKitiReikalavimai = Skaityk(Idx_UzsakymasTinklaiKitiReikalavimai);

            ataskaitaData = SkaitykData(Idx_AtaskaitaData);
            ataskaitaPavadinimas = Skaityk(Idx_AtaskaitaPavadinimas);
            ataskaitaPlanoPavadinimas = Skaityk(Idx_AtaskaitaPlanoPavadinimas);
            ataskaitaZymuo = Skaityk(Idx_AtaskaitaZymuo);
            ataskaitaTIIISNr = Skaityk(Idx_AtaskaitaTIIISNr);
            ataskaitaMatavimuDataLaikas = Skaityk(Idx_AtaskaitaMatavimuDataLaikas);
            ataskaitaPanaudotiPunktai = Skaityk(Idx_AtaskaitaPanaudotiPunktai);
            ataskaitaIrengtasGeodezinisPagrindas = Skaityk(Idx_AtaskaitaIrengtasGeodezinisPagrindas);
            ataskaitaGeodezinioPagrindoKoordinates = Skaityk(Idx_AtaskaitaGeodezinioPagrindoKoordinates);
            ataskaitaPasiektasHVKP95 = Skaityk(Idx_AtaskaitaPasiektasHVKP95);
            ataskaitaPasiektasVVKP95 = Skaityk(Idx_AtaskaitaPasiektasVVKP95);
            ataskaitaStatybosLeidimoNr = Skaityk(Idx_AtaskaitaStatybosLeidimoNr);
            ataskaitaKitaTopoParengimoInfo = Skaityk(Idx_AtaskaitaKitaTopoParengimoInfo);

            // The collection starts empty; only GeneruokGalimusPlanoPavadinimus fills it.
            GalimiPlanoPavadinimai = new ObservableCollection<string>();
        }
        #endregion

        #region Duomenu sarasas

        /// <summary>
        /// Readonly keeps this as the caller's list for the object's whole life.
        /// Savybes_DuomenuSarasas refills it in place and never assigns a new list.
        /// </summary>
        private readonly List<string> m_duomenuSarasas;

        private string Skaityk(int index)
        {
            // A short list or a null entry reads as "". For example, with 30 entries, slot 37
            // returns "" instead of throwing.
            if (index < m_duomenuSarasas.Count && m_duomenuSarasas[index] != null)
            {
                return m_duomenuSarasas[index];
            }
            return "";
        }

        private bool SkaitykBool(int index)
        {
            bool reiksme;
            // TryParse leaves reiksme false when it fails, and the && also gives false then, so
            // only a successfully parsed true returns true.
            return bool.TryParse(Skaityk(index), out reiksme) && reiksme;
        }

        private DateTime SkaitykData(int index)
        {
            string tekstas = Skaityk(index);
            DateTime data;
            // The exact invariant format is tried first, because that is how
            // Savybes_DuomenuSarasas writes dates. "2023-05-17" parses here to midnight of that
            // day.
            if (DateTime.TryParseExact(tekstas, DataFormatas, CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
            {
                return data;
            }
            // Older drawings may hold the date in the culture's own format.
            if (DateTime.TryParse(tekstas, out data))
            {
                // This fallback parses with the current culture. .Date drops any time part, so a
                // text holding 14:30 becomes midnight, the same as the exact format would give.
                // The next save rewrites the value in DataFormatas.
                return data.Date;
            }
            // Empty or unreadable text falls back to today, so the property never holds the
            // default DateTime.MinValue.
            return DateTime.Today;
        }

        /// <summary>
        /// Rewrites the whole list from the properties, every position in order. The dialog calls
        /// it after updateSource and then writes the list to the drawing.
        /// </summary>
        public void Savybes_DuomenuSarasas()
        {
            // The array starts as Idx_Count nulls. A slot not assigned below stays null, and the
            // loop at the end stores it as "".
            string[] reiksmes = new string[Idx_Count];

            reiksmes[Idx_UzsakovasPavadinimas] = UzsakovasPavadinimas;
            reiksmes[Idx_UzsakovasVadovoPareigos] = UzsakovasVadovoPareigos;
            reiksmes[Idx_UzsakovasVadovoVardasPavarde] = UzsakovasVadovoVardasPavarde;
            reiksmes[Idx_UzsakovasKodas] = UzsakovasKodas;
            reiksmes[Idx_UzsakovasAdresas] = UzsakovasAdresas;
            reiksmes[Idx_UzsakovasElPastas] = UzsakovasElPastas;
            reiksmes[Idx_UzsakovasTelefonas] = UzsakovasTelefonas;
            reiksmes[Idx_UzsakovasSudarymoVieta] = UzsakovasSudarymoVieta;
            // The flag is stored as "True" or "False", which is the text SkaitykBool parses back.
            reiksmes[Idx_UzsakovasYraImone] = UzsakovasYraImone.ToString();
            reiksmes[Idx_UzsakovasTikrasisUzsakovas] = UzsakovasTikrasisUzsakovas;

            // The date is written with the same format and culture that SkaitykData tries first.
            // It therefore reads back exactly on a machine with any culture.
            reiksmes[Idx_UzsakymasData] = UzsakymasData.ToString(DataFormatas, CultureInfo.InvariantCulture);
            reiksmes[Idx_UzsakymasObjektoPavadinimas] = UzsakymasObjektoPavadinimas;
            reiksmes[Idx_UzsakymasObjektoAdresas] = UzsakymasObjektoAdresas;
            reiksmes[Idx_UzsakymasPlanoTipas] = UzsakymasPlanoTipas;
            reiksmes[Idx_UzsakymasKitaInformacija] = UzsakymasKitaInformacija;
            reiksmes[Idx_UzsakymasHVKP95] = UzsakymasHVKP95;
            reiksmes[Idx_UzsakymasVVKP95KietuPavirsiu] = UzsakymasVVKP95KietuPavirsiu;
            reiksmes[Idx_UzsakymasVVKP95KituPavirsiu] = UzsakymasVVKP95KituPavirsiu;
            reiksmes[Idx_UzsakymasObjektaiDidesniuTiklsumu] = UzsakymasObjektaiDidesniuTiklsumu;
            reiksmes[Idx_UzsakymasTeritorija] = UzsakymasTeritorija;
            reiksmes[Idx_UzsakymasVamzdziai] = UzsakymasVamzdziai;
            reiksmes[Idx_UzsakymasSlegis] = UzsakymasSlegis;
            reiksmes[Idx_UzsakymasProfiliai] = UzsakymasProfiliai;
            reiksmes[Idx_UzsakymasRangovas] = UzsakymasRangovas;
            reiksmes[Idx_UzsakymasTinklaiKitiReikalavimai] = UzsakymasTinklaiKitiReikalavimai;

            reiksmes[Idx_AtaskaitaData] = AtaskaitaData.ToString(DataFormatas, CultureInfo.InvariantCulture);
            reiksmes[Idx_AtaskaitaPavadinimas] = AtaskaitaPavadinimas;
            reiksmes[Idx_AtaskaitaPlanoPavadinimas] = AtaskaitaPlanoPavadinimas;
            reiksmes[Idx_AtaskaitaZymuo] = AtaskaitaZymuo;
            reiksmes[Idx_AtaskaitaTIIISNr] = AtaskaitaTIIISNr;
            reiksmes[Idx_AtaskaitaMatavimuDataLaikas] = AtaskaitaMatavimuDataLaikas;
            reiksmes[Idx_AtaskaitaPanaudotiPunktai] = AtaskaitaPanaudotiPunktai;
            reiksmes[Idx_AtaskaitaIrengtasGeodezinisPagrindas] = AtaskaitaIrengtasGeodezinisPagrindas;
            reiksmes[Idx_AtaskaitaGeodezinioPagrindoKoordinates] = AtaskaitaGeodezinioPagrindoKoordinates;
            reiksmes[Idx_AtaskaitaPasiektasHVKP95] = AtaskaitaPasiektasHVKP95;
            reiksmes[Idx_AtaskaitaPasiektasVVKP95] = AtaskaitaPasiektasVVKP95;
            reiksmes[Idx_AtaskaitaStatybosLeidimoNr] = AtaskaitaStatybosLeidimoNr;
            reiksmes[Idx_AtaskaitaKitaTopoParengimoInfo] = AtaskaitaKitaTopoParengimoInfo;

            // Clearing and refilling, rather than replacing, keeps the caller's list object. Any
            // entries past Idx_Count that the list held before are dropped, so the saved list
            // always has exactly 38 entries.
            m_duomenuSarasas.Clear();
            foreach (string reiksme in reiksmes)
            {
                // Null texts are stored as empty, so the list never holds nulls.
                m_duomenuSarasas.Add(reiksme ?? "");
            }
        }
        #endregion

        #region Galimi plano pavadinimai

        /// <summary>
        /// Plan names offered for the plan type picked in the dialog.
        /// </summary>
        public ObservableCollection<string> GalimiPlanoPavadinimai { get; private set; }

        /// <summary>
        /// planoTipoId is a PlanoTipai Id (the combo index + 1). The offered names are the title of
        /// the report linked to that plan type, followed by the name already typed, when it
        /// differs. An unknown id leaves only the typed name.
        /// </summary>
        public void GeneruokGalimusPlanoPavadinimus(int planoTipoId)
        {
            // The list is cleared first, so choosing another plan type replaces the offered names
            // instead of adding to them.
            GalimiPlanoPavadinimai.Clear();

            // The lookup goes from the plan type row to its Ataskaitos_ID and then to that report
            // row. A missing row at either step means no title is offered.
            SkaiTopasDataSet.PlanoTipai_Row planoTipaiRow = MyCommands.DataSet.PlanoTipai.FindById(planoTipoId);
            if (planoTipaiRow != null)
            {
                SkaiTopasDataSet.Ataskaitos_Row ataskaitosRow = MyCommands.DataSet.Ataskaitos.FindById(planoTipaiRow.Ataskaitos_ID);
                // An empty report title is skipped, so this branch never adds a blank entry.
                if (ataskaitosRow != null && ataskaitosRow.Pavadinimas.Length > 0)
                {
                    GalimiPlanoPavadinimai.Add(ataskaitosRow.Pavadinimas);
                }
            }
            // Contains stops a typed name equal to the report title from appearing twice.
            // AtaskaitaPlanoPavadinimas is never null here, because Skaityk and Nustatyk store ""
            // for missing text.
            if (AtaskaitaPlanoPavadinimas.Length > 0 && !GalimiPlanoPavadinimai.Contains(AtaskaitaPlanoPavadinimas))
            {
                GalimiPlanoPavadinimai.Add(AtaskaitaPlanoPavadinimas);
            }
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// The setters raise this through NotifyPropertyChanged, passing the property's own name,
        /// and only when a value actually changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Stores and notifies only when the value changes. Null text is kept as empty, because
        /// FillTables_Click reads Length on several of these.
        /// </summary>
        private void Nustatyk(ref string laukas, string reiksme, string pavadinimas)
        {
            if (reiksme == null) reiksme = "";
            // Strings compare by value, so setting the same text again raises no notification.
            // Because null was first turned into "", a null value and an empty field count as
            // equal.
            if (laukas != reiksme)
            {
                laukas = reiksme;
                NotifyPropertyChanged(pavadinimas);
            }
        }
        #endregion

        #region Uzsakovas

        private string uzsakovasPavadinimas;
        public string UzsakovasPavadinimas
        {
            get { return uzsakovasPavadinimas; }
            set { Nustatyk(ref uzsakovasPavadinimas, value, "UzsakovasPavadinimas"); }
        }
        private string uzsakovasVadovoPareigos;
        public string UzsakovasVadovoPareigos
        {
            get { return uzsakovasVadovoPareigos; }
            set { Nustatyk(ref uzsakovasVadovoPareigos, value, "UzsakovasVadovoPareigos"); }
        }
        private string uzsakovasVadovoVardasPavarde;
        public string UzsakovasVadovoVardasPavarde
        {
            get { return uzsakovasVadovoVardasPavarde; }
            set { Nustatyk(ref uzsakovasVadovoVardasPavarde, value, "UzsakovasVadovoVardasPavarde"); }
        }
        private string uzsakovasKodas;
        public string UzsakovasKodas
        {
            get { return uzsakovasKodas; }
            set { Nustatyk(ref uzsakovasKodas, value, "UzsakovasKodas"); }
        }
        private string uzsakovasAdresas;
        public string UzsakovasAdresas
        {
            get { return uzsakovasAdresas; }
            set { Nustatyk(ref uzsakovasAdresas, value, "UzsakovasAdresas"); }
        }
        private string uzsakovasElPastas;
        public string UzsakovasElPastas
        {
            get { return uzsakovasElPastas; }
            set { Nustatyk(ref uzsakovasElPastas, value, "UzsakovasElPastas"); }
        }
        private string uzsakovasTelefonas;
        public string UzsakovasTelefonas
        {
            get { return uzsakovasTelefonas; }
            set { Nustatyk(ref uzsakovasTelefonas, value, "UzsakovasTelefonas"); }
        }
        private string uzsakovasSudarymoVieta;
        public string UzsakovasSudarymoVieta
        {
            get { return uzsakovasSudarymoVieta; }
            set { Nustatyk(ref uzsakovasSudarymoVieta, value, "UzsakovasSudarymoVieta"); }
        }
        private bool uzsakovasYraImone;
        public bool UzsakovasYraImone
        {
            get { return uzsakovasYraImone; }
            set
            {
                // This setter compares the field directly, because Nustatyk handles only strings;
                // it keeps the same rule of notifying only on change.
                if (uzsakovasYraImone != value)
                {
                    uzsakovasYraImone = value;
                    NotifyPropertyChanged("UzsakovasYraImone");
                }
            }
        }
        private string uzsakovasTikrasisUzsakovas;
        /// <summary>
        /// This setter follows the same rule as the other strings. Savybes_DuomenuSarasas writes
        /// its value to slot 37, the last one.
        /// </summary>
        public string UzsakovasTikrasisUzsakovas
        {
            get { return uzsakovasTikrasisUzsakovas; }
            set { Nustatyk(ref uzsakovasTikrasisUzsakovas, value, "UzsakovasTikrasisUzsakovas"); }
        }
        #endregion

        #region Uzsakymas

        private DateTime uzsakymasData;
        public DateTime UzsakymasData
        {
            get { return uzsakymasData; }
            set
            {
                // DateTime comparison includes the time part, so the same day with a different
                // time counts as a change. Savybes_DuomenuSarasas stores only the date part.
                if (uzsakymasData != value)
                {
                    uzsakymasData = value;
                    NotifyPropertyChanged("UzsakymasData");
                }
            }
        }
        private string uzsakymasObjektoPavadinimas;
        public string UzsakymasObjektoPavadinimas
        {
            get { return uzsakymasObjektoPavadinimas; }
            set { Nustatyk(ref uzsakymasObjektoPavadinimas, value, "UzsakymasObjektoPavadinimas"); }
        }
        private string uzsakymasObjektoAdresas;
        public string UzsakymasObjektoAdresas
        {
            get { return uzsakymasObjektoAdresas; }
            set { Nustatyk(ref uzsakymasObjektoAdresas, value, "UzsakymasObjektoAdresas"); }
        }
        private string uzsakymasPlanoTipas;
        public string UzsakymasPlanoTipas
        {
            get { return uzsakymasPlanoTipas; }
            set { Nustatyk(ref uzsakymasPlanoTipas, value, "UzsakymasPlanoTipas"); }
        }
        private string uzsakymasKitaInformacija;
        public string UzsakymasKitaInformacija
        {
            get { return uzsakymasKitaInformacija; }
            set { Nustatyk(ref uzsakymasKitaInformacija, value, "UzsakymasKitaInformacija"); }
        }
        private string uzsakymasHVKP95;
        public string UzsakymasHVKP95
        {
            get { return uzsakymasHVKP95; }
            set { Nustatyk(ref uzsakymasHVKP95, value, "UzsakymasHVKP95"); }
        }
        private string uzsakymasVVKP95KietuPavirsiu;
        public string UzsakymasVVKP95KietuPavirsiu
        {
            get { return uzsakymasVVKP95KietuPavirsiu; }
            set { Nustatyk(ref uzsakymasVVKP95KietuPavirsiu, value, "UzsakymasVVKP95KietuPavirsiu"); }
        }
        private string uzsakymasVVKP95KituPavirsiu;
        public string UzsakymasVVKP95KituPavirsiu
        {
            get { return uzsakymasVVKP95KituPavirsiu; }
            set { Nustatyk(ref uzsakymasVVKP95KituPavirsiu, value, "UzsakymasVVKP95KituPavirsiu"); }
        }
        private string uzsakymasObjektaiDidesniuTiklsumu;
        public string UzsakymasObjektaiDidesniuTiklsumu
        {
            get { return uzsakymasObjektaiDidesniuTiklsumu; }
            set { Nustatyk(ref uzsakymasObjektaiDidesniuTiklsumu, value, "UzsakymasObjektaiDidesniuTiklsumu"); }
        }
        private string uzsakymasTeritorija;
        public string UzsakymasTeritorija
        {
            get { return uzsakymasTeritorija; }
            set { Nustatyk(ref uzsakymasTeritorija, value, "UzsakymasTeritorija"); }
        }
        private string uzsakymasVamzdziai;
        public string UzsakymasVamzdziai
        {
            get { return uzsakymasVamzdziai; }
            set { Nustatyk(ref uzsakymasVamzdziai, value, "UzsakymasVamzdziai"); }
        }
        private string uzsakymasSlegis;
        public string UzsakymasSlegis
        {
            get { return uzsakymasSlegis; }
            set { Nustatyk(ref uzsakymasSlegis, value, "UzsakymasSlegis"); }
        }
        private string uzsakymasProfiliai;
        public string UzsakymasProfiliai
        {
            get { return uzsakymasProfiliai; }
            set { Nustatyk(ref uzsakymasProfiliai, value, "UzsakymasProfiliai"); }
        }
        private string uzsakymasRangovas;
        public string UzsakymasRangovas
        {
            get { return uzsakymasRangovas; }
            set { Nustatyk(ref uzsakymasRangovas, value, "UzsakymasRangovas"); }
        }
        private string uzsakymasTinklaiKitiReikalavimai;
        public string UzsakymasTinklaiKitiReikalavimai
        {
            get { return uzsakymasTinklaiKitiReikalavimai; }
            set { Nustatyk(ref uzsakymasTinklaiKitiReikalavimai, value, "UzsakymasTinklaiKitiReikalavimai"); }
        }
        #endregion

        #region Ataskaita

        private DateTime ataskaitaData;
        public DateTime AtaskaitaData
        {
            get { return ataskaitaData; }
            set
            {
                if (ataskaitaData != value)
                {
                    ataskaitaData = value;
                    NotifyPropertyChanged("AtaskaitaData");
                }
            }
        }
        private string ataskaitaPavadinimas;
        public string AtaskaitaPavadinimas
        {
            get { return ataskaitaPavadinimas; }
            set { Nustatyk(ref ataskaitaPavadinimas, value, "AtaskaitaPavadinimas"); }
        }
        /// <summary>
        /// GeneruokGalimusPlanoPavadinimus reads this value and adds it to the offered names when
        /// it is not empty.
        /// </summary>
        private string ataskaitaPlanoPavadinimas;
        public string AtaskaitaPlanoPavadinimas
        {
            get { return ataskaitaPlanoPavadinimas; }
            set { Nustatyk(ref ataskaitaPlanoPavadinimas, value, "AtaskaitaPlanoPavadinimas"); }
        }
        private string ataskaitaZymuo;
        public string AtaskaitaZymuo
        {
            get { return ataskaitaZymuo; }
            set { Nustatyk(ref ataskaitaZymuo, value, "AtaskaitaZymuo"); }
        }
        private string ataskaitaTIIISNr;
        public string AtaskaitaTIIISNr
        {
            get { return ataskaitaTIIISNr; }
            set { Nustatyk(ref ataskaitaTIIISNr, value, "AtaskaitaTIIISNr"); }
        }
        private string ataskaitaMatavimuDataLaikas;
        public string AtaskaitaMatavimuDataLaikas
        {
            get { return ataskaitaMatavimuDataLaikas; }
            set { Nustatyk(ref ataskaitaMatavimuDataLaikas, value, "AtaskaitaMatavimuDataLaikas"); }
        }
        private string ataskaitaPanaudotiPunktai;
        public string AtaskaitaPanaudotiPunktai
        {
            get { return ataskaitaPanaudotiPunktai; }
            set { Nustatyk(ref ataskaitaPanaudotiPunktai, value, "AtaskaitaPanaudotiPunktai"); }
        }
        private string ataskaitaIrengtasGeodezinisPagrindas;
        public string AtaskaitaIrengtasGeodezinisPagrindas
        {
            get { return ataskaitaIrengtasGeodezinisPagrindas; }
            set { Nustatyk(ref ataskaitaIrengtasGeodezinisPagrindas, value, "AtaskaitaIrengtasGeodezinisPagrindas"); }
        }
        private string ataskaitaGeodezinioPagrindoKoordinates;
        public string AtaskaitaGeodezinioPagrindoKoordinates
        {
            get { return ataskaitaGeodezinioPagrindoKoordinates; }
            set { Nustatyk(ref ataskaitaGeodezinioPagrindoKoordinates, value, "AtaskaitaGeodezinioPagrindoKoordinates"); }
        }
        private string ataskaitaPasiektasHVKP95;
        public string AtaskaitaPasiektasHVKP95
        {
            get { return ataskaitaPasiektasHVKP95; }
            set { Nustatyk(ref ataskaitaPasiektasHVKP95, value, "AtaskaitaPasiektasHVKP95"); }
        }
        private string ataskaitaPasiektasVVKP95;
        public string AtaskaitaPasiektasVVKP95
        {
            get { return ataskaitaPasiektasVVKP95; }
            set { Nustatyk(ref ataskaitaPasiektasVVKP95, value, "AtaskaitaPasiektasVVKP95"); }
        }
        private string ataskaitaStatybosLeidimoNr;
        public string AtaskaitaStatybosLeidimoNr
        {
            get { return ataskaitaStatybosLeidimoNr; }
            set { Nustatyk(ref ataskaitaStatybosLeidimoNr, value, "AtaskaitaStatybosLeidimoNr"); }
        }
        private string ataskaitaKitaTopoParengimoInfo;
        public string AtaskaitaKitaTopoParengimoInfo
        {
            get { return ataskaitaKitaTopoParengimoInfo; }
            set { Nustatyk(ref ataskaitaKitaTopoParengimoInfo, value, "AtaskaitaKitaTopoParengimoInfo"); }
        }
        #endregion
    }
}
