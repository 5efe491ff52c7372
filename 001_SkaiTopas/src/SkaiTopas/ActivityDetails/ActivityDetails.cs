// The surveyor's own activity details (company or individual, specialists), kept in a JSON file.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace SkaiTopas.ActivityDetails
{
    public static partial class Constants
    {
        /// <summary>
        /// File name without extension; the constructor appends ".json" and places it in the
        /// assembly folder.
        /// </summary>
        public const string ActivityDetailsDefaultDataFileName = "ActivityDetailsDefaultData";
    }

    /// <summary>
    /// Details of the surveyor who prepares the report and the cards: the contractor lines of
    /// the report tables and the specialists who sign. Bound as Dlg_ActivityDetails' DataContext.
    /// Json.NET writes and reads every public property; the m_ path fields stay out of the file.
    /// </summary>
    public partial class ActivityDetails : INotifyPropertyChanged
    {
        /// <summary>
        /// One specialist. The report lists them all as "Pareigos VardasPavarde – AtliktiDarbai";
        /// the first one signs the plan, and the card takes the first three.
        /// </summary>
        public partial class Specialistas : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private void NotifyPropertyChanged(string propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }

            private string pareigos = "";
            public string Pareigos
            {
                get { return this.pareigos; }
                set
                {
                    if (this.pareigos != value)
                    {
                        this.pareigos = value;
                        this.NotifyPropertyChanged("Pareigos");
                    }
                }
            }
            private string vardaspavarde = "";
            public string VardasPavarde
            {
                get { return this.vardaspavarde; }
                set
                {
                    if (this.vardaspavarde != value)
                    {
                        this.vardaspavarde = value;
                        this.NotifyPropertyChanged("VardasPavarde");
                    }
                }
            }
            /// <summary>
            /// Qualification certificate number (kvalifikacijos pažymėjimo Nr.).
            /// </summary>
            private string kvalpaznr = "";
            public string KvalPazNr
            {
                get { return this.kvalpaznr; }
                set
                {
                    if (this.kvalpaznr != value)
                    {
                        this.kvalpaznr = value;
                        this.NotifyPropertyChanged("KvalPazNr");
                    }
                }
            }
            private string atliktidarbai = "";
            public string AtliktiDarbai
            {
                get { return this.atliktidarbai; }
                set
                {
                    if (this.atliktidarbai != value)
                    {
                        this.atliktidarbai = value;
                        this.NotifyPropertyChanged("AtliktiDarbai");
                    }
                }
            }
        }

        private string m_DefaultDataFile;
        private string m_CurrentDataFile;

        public ActivityDetails()
        {
            // <assembly folder>\ActivityDetailsDefaultData.json. m_CurrentDataFile stays null
            // until Open or SaveAs sets it.
            m_DefaultDataFile = MyCommands.MyAssemblyPath + @"\" + Constants.ActivityDetailsDefaultDataFileName + ".json";
        }

        /// <summary>
        /// Starts an empty list of specialists. Called before Open, so a missing file still leaves
        /// a usable (empty) list; the report then prints dashes in the signature cells. Not done in
        /// the constructor, because Json.NET would add the file's specialists to a list that
        /// already exists.
        /// </summary>
        public void InitializeDefaultSpecialistai()
        {
            Specialistai = new ObservableCollection<Specialistas>();
        }

        public void Open()
        {
            OpenFileDialog f = new OpenFileDialog();
            f.CheckFileExists = true;
            f.Multiselect = false;
            f.Filter = "Veiklos duomenų failas|*.json";
            f.Title = "Įkelti veiklos duomenis";
            if (File.Exists(m_CurrentDataFile))
                f.InitialDirectory = Path.GetDirectoryName(m_CurrentDataFile);

            if (f.ShowDialog() == true)
            {
                m_CurrentDataFile = f.FileName;
                Read(m_CurrentDataFile);
            }
        }

        public void Open(string DataFile)
        {
            // Falls back to the default file when the given one is missing. If that is missing
            // too, the current values stay and the default path becomes current, so the next
            // Save creates it.
            if (File.Exists(DataFile))
                m_CurrentDataFile = DataFile;
            else
                m_CurrentDataFile = m_DefaultDataFile;

            if (File.Exists(m_CurrentDataFile))
            {
                Read(m_CurrentDataFile);
            }
        }

        /// <summary>
        /// Reads the current file again, dropping edits not saved (the dialog's Cancel).
        /// </summary>
        public void Reload()
        {
            if (File.Exists(m_CurrentDataFile))
            {
                Read(m_CurrentDataFile);
            }
        }

        private void Read(string DataFile)
        {
            using (StreamReader r = new StreamReader(DataFile, Encoding.UTF8))
            {
                string json = r.ReadToEnd();
                // Deserialized into a temporary instance and copied, so this instance stays the
                // bound one. An empty file gives null and changes nothing.
                ActivityDetails file = JsonConvert.DeserializeObject<ActivityDetails>(json);
                if (file != null)
                {
                    CopyProperties(file);
                }
            }
        }

        public void SaveAs()
        {
            SaveFileDialog f = new SaveFileDialog();
            f.Filter = "Veiklos duomenų failas|*.json";
            f.Title = "Išsaugoti veiklos duomenis";

            if (f.ShowDialog() == true)
            {
                string output = JsonConvert.SerializeObject(this, Formatting.Indented);
                File.WriteAllText(f.FileName, output, Encoding.UTF8);
                m_CurrentDataFile = f.FileName;
                Properties.Settings.Default.ActivityDetails_CurrentDataFile = m_CurrentDataFile;
            }
        }

        public void Save()
        {
            // Overwrites the current file without asking.
            if (m_CurrentDataFile == null)
                m_CurrentDataFile = m_DefaultDataFile;
            string output = JsonConvert.SerializeObject(this, Formatting.Indented);
            File.WriteAllText(m_CurrentDataFile, output, Encoding.UTF8);
            Properties.Settings.Default.ActivityDetails_CurrentDataFile = m_CurrentDataFile;
        }

        public string GetFileName()
        {
            // Null before any file is current.
            return Path.GetFileName(m_CurrentDataFile);
        }

        /// <summary>
        /// Every persisted property must be listed here, or Open leaves it unchanged.
        /// </summary>
        private void CopyProperties(ActivityDetails source)
        {
            this.YraImone = source.YraImone;
            this.Pavadinimas = source.Pavadinimas;
            this.PavadinimasKilmininkas = source.PavadinimasKilmininkas;
            this.VadovoPareigosNaudininkas = source.VadovoPareigosNaudininkas;
            this.Kodas = source.Kodas;
            this.Adresas = source.Adresas;
            this.ElPastas = source.ElPastas;
            this.Telefonas = source.Telefonas;
            this.GeodeziniaiInstrumentai = source.GeodeziniaiInstrumentai;
            // The file's list replaces the current one; a file without the list gives an empty one.
            this.Specialistai = source.Specialistai ?? new ObservableCollection<Specialistas>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed must match the property name exactly, or bound controls do not refresh.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// True for a company; false for a person working under an individual activity
        /// certificate. Kodas is then the certificate number.
        /// </summary>
        private bool yraimone = true;
        public bool YraImone
        {
            get { return this.yraimone; }
            set
            {
                if (this.yraimone != value)
                {
                    this.yraimone = value;
                    this.NotifyPropertyChanged("YraImone");
                }
            }
        }
        private string pavadinimas = "";
        public string Pavadinimas
        {
            get { return this.pavadinimas; }
            set
            {
                if (this.pavadinimas != value)
                {
                    this.pavadinimas = value;
                    this.NotifyPropertyChanged("Pavadinimas");
                }
            }
        }
        /// <summary>
        /// The name in the genitive, as the order table writes it ("UAB „Matininkai“ ...").
        /// </summary>
        private string pavadinimaskilmininkas = "";
        public string PavadinimasKilmininkas
        {
            get { return this.pavadinimaskilmininkas; }
            set
            {
                if (this.pavadinimaskilmininkas != value)
                {
                    this.pavadinimaskilmininkas = value;
                    this.NotifyPropertyChanged("PavadinimasKilmininkas");
                }
            }
        }
        /// <summary>
        /// The manager's position in the dative ("direktoriui"), written after the genitive name.
        /// </summary>
        private string vadovopareigosnaudininkas = "";
        public string VadovoPareigosNaudininkas
        {
            get { return this.vadovopareigosnaudininkas; }
            set
            {
                if (this.vadovopareigosnaudininkas != value)
                {
                    this.vadovopareigosnaudininkas = value;
                    this.NotifyPropertyChanged("VadovoPareigosNaudininkas");
                }
            }
        }
        private string kodas = "";
        public string Kodas
        {
            get { return this.kodas; }
            set
            {
                if (this.kodas != value)
                {
                    this.kodas = value;
                    this.NotifyPropertyChanged("Kodas");
                }
            }
        }
        private string adresas = "";
        public string Adresas
        {
            get { return this.adresas; }
            set
            {
                if (this.adresas != value)
                {
                    this.adresas = value;
                    this.NotifyPropertyChanged("Adresas");
                }
            }
        }
        private string elpastas = "";
        public string ElPastas
        {
            get { return this.elpastas; }
            set
            {
                if (this.elpastas != value)
                {
                    this.elpastas = value;
                    this.NotifyPropertyChanged("ElPastas");
                }
            }
        }
        private string telefonas = "";
        public string Telefonas
        {
            get { return this.telefonas; }
            set
            {
                if (this.telefonas != value)
                {
                    this.telefonas = value;
                    this.NotifyPropertyChanged("Telefonas");
                }
            }
        }
        /// <summary>
        /// The instruments used, written as is into the explanatory table.
        /// </summary>
        private string geodeziniaiinstrumentai = "";
        public string GeodeziniaiInstrumentai
        {
            get { return this.geodeziniaiinstrumentai; }
            set
            {
                if (this.geodeziniaiinstrumentai != value)
                {
                    this.geodeziniaiinstrumentai = value;
                    this.NotifyPropertyChanged("GeodeziniaiInstrumentai");
                }
            }
        }
        /// <summary>
        /// Order matters: the first specialist signs the report tables.
        /// </summary>
        private ObservableCollection<Specialistas> specialistai;
        public ObservableCollection<Specialistas> Specialistai
        {
            get { return this.specialistai; }
            set
            {
                if (this.specialistai != value)
                {
                    this.specialistai = value;
                    this.NotifyPropertyChanged("Specialistai");
                }
            }
        }
    }
}
