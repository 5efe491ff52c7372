/*
 * Holds the Coordinate Extractor settings as change-notifying properties and moves them between
 * memory and UTF-8 JSON files. The constructor only fixes the default file path beside the
 * assembly. A current file path is set by Open(string), a confirmed Open() or a confirmed SaveAs,
 * and Save then writes to that path, so one of those has to run first. Loading deserializes a
 * fresh CoordExSettingsData and copies its values into this instance through CopyProperties. The
 * object therefore keeps its identity, and anything bound to it gets PropertyChanged for each
 * value that actually differs.
 */
using System.IO;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.ComponentModel;

namespace SkaiTopas
{
    /// <summary>
    /// Shared names: the default settings file name without its .json extension, which the
    /// constructor below appends, and a text style name.
    /// </summary>
    public class CoordExConstants
    {
        public const string CoordExDefaultSettingsFileName = "CoordExDefaultSettings";
        public const string CoordExTextStyleName = "CoordEx_TimesNewRoman";
    }

    public class CoordExSettingsData : INotifyPropertyChanged
    {

        /// <summary>
        /// Fallback file path, built once in the constructor as assembly folder + backslash +
        /// CoordExDefaultSettings + .json.
        /// </summary>
        private string m_DefaultSettingsFile;
        /// <summary>
        /// Path used by Save, GetFileName and the import dialog's starting folder; it stays null
        /// until Open(string), a confirmed Open() or a confirmed SaveAs sets it.
        /// </summary>
        private string m_CurrentSettingsFile;

        /// <summary>
        /// Sets only the default path; every setting starts at its field initializer below.
        /// Json.NET also runs this constructor when it builds the temporary instance during
        /// loading, so keys missing from a JSON file keep these defaults and CopyProperties then
        /// writes those defaults over the current values.
        /// </summary>
        public CoordExSettingsData()
        {
            m_DefaultSettingsFile = MyCommands.MyAssemblyPath + @"\" + CoordExConstants.CoordExDefaultSettingsFileName + ".json";
        }

        public void Open()
        {
            OpenFileDialog f = new OpenFileDialog();
            f.CheckFileExists = true;
            f.Multiselect = false;
            f.Filter = "Coordinate Extractor settings file|*.json";
            f.Title = "Import Coordinate Extractor settings";
            // File.Exists returns false for a null path, so before any file has been chosen the
            // dialog opens in its own default folder.
            if (File.Exists(m_CurrentSettingsFile))
                f.InitialDirectory = Path.GetDirectoryName(m_CurrentSettingsFile);

            if (f.ShowDialog() == true) //jei dialogas baigtas paspaudus OK
            {
                m_CurrentSettingsFile = f.FileName;
                using (StreamReader r = new StreamReader(m_CurrentSettingsFile, Encoding.UTF8))
                {
                    string json = r.ReadToEnd();
                    // Json.NET fills a new instance rather than this one; copying the values
                    // across afterwards keeps every existing binding and DataContext pointing at
                    // the same object.
                    CoordExSettingsData file = JsonConvert.DeserializeObject<CoordExSettingsData>(json);
                    CopyProperties(file);
                }
            }
            
        }

        /// <summary>
        /// Uses the given file when it exists, else the default path, and loads it if present.
        /// Example: a stored path to a deleted file falls back to the assembly folder's
        /// CoordExDefaultSettings.json; if that is missing too, nothing is loaded, current values
        /// stay, and the default path remains current so a later Save creates the file there.
        /// </summary>
        public void Open(string SettingsFile)
        {
            if (File.Exists(SettingsFile))
                m_CurrentSettingsFile = SettingsFile;
            else
                m_CurrentSettingsFile = m_DefaultSettingsFile;

            if (File.Exists(m_CurrentSettingsFile))
            {
                using (StreamReader r = new StreamReader(m_CurrentSettingsFile, Encoding.UTF8))
                {
                    string json = r.ReadToEnd();
                    CoordExSettingsData file = JsonConvert.DeserializeObject<CoordExSettingsData>(json);
                    CopyProperties(file);
                }
            }


        }

        /// <summary>
        /// Writes this instance as JSON to the chosen file and makes it current; on Cancel nothing
        /// changes. The path fields are only updated after the write returns, so if writing throws,
        /// the previous current file stays in place.
        /// </summary>
        public void SaveAs()
        {
            SaveFileDialog f = new SaveFileDialog();
            f.Filter = "Coordinate Extractor settings file|*.json";
            f.Title = "Export Coordinate Extractor settings";

            if (f.ShowDialog() == true)
            {
                // Json.NET writes the public properties, which are the 26 settings; the private
                // path fields are not written, so a settings file carries no path of its own.
                string output = JsonConvert.SerializeObject(this);
                File.WriteAllText(f.FileName, output, Encoding.UTF8);
                m_CurrentSettingsFile = f.FileName;
                // Mirrors the new current path into the application settings property
                // CoordEx_CurrentSettingsFile.
                Properties.Settings.Default.CoordEx_CurrentSettingsFile = m_CurrentSettingsFile;
            }
        }

        /// <summary>
        /// Overwrites the current file with the present values and mirrors its path into the
        /// application settings as SaveAs does. It needs a current path: with m_CurrentSettingsFile
        /// still null, File.WriteAllText throws.
        /// </summary>
        public void Save()
        {
            string output = JsonConvert.SerializeObject(this);
            File.WriteAllText(m_CurrentSettingsFile, output, Encoding.UTF8);
            Properties.Settings.Default.CoordEx_CurrentSettingsFile = m_CurrentSettingsFile;
        }

        /// <summary>
        /// Returns just the name with extension, e.g. a path ending in \CoordExDefaultSettings.json
        /// gives CoordExDefaultSettings.json; with no current file it returns null.
        /// </summary>
        public string GetFileName()
        {
            return Path.GetFileName(m_CurrentSettingsFile);
        }

        /// <summary>
        /// Assigns all 26 settings one by one through their setters, so each changed value raises
        /// PropertyChanged and unchanged ones stay silent. A setting added to the class must also
        /// be added here, or its value is read from JSON into the temporary instance but never
        /// reaches this one.
        /// </summary>
        private void CopyProperties(CoordExSettingsData source)
        {
            this.Layer = source.Layer;
            this.BlockName = source.BlockName;
            this.IDTag = source.IDTag;
            this.CodeTag = source.CodeTag;
            this.CodeVisible = source.CodeVisible;
            this.StationOnAxisTag = source.StationOnAxisTag;
            this.StationOnAxisVisible = source.StationOnAxisVisible;
            this.StationOnAxisMultiplier = source.StationOnAxisMultiplier;
            this.StationOnAxisPrecision = source.StationOnAxisPrecision;
            this.Scale = source.Scale;
            this.TableStyleName = source.TableStyleName;
            this.TableTextHeight = source.TableTextHeight;
            this.TableColumnsOrderHeight = source.TableColumnsOrderHeight;
            this.TableTitle = source.TableTitle;
            this.TableHeader = source.TableHeader;
            this.TableHeaderID = source.TableHeaderID;
            this.TableHeaderX = source.TableHeaderX;
            this.TableHeaderY = source.TableHeaderY;
            this.TableHeaderZ = source.TableHeaderZ;
            this.TableHeaderS = source.TableHeaderS;
            this.TableHeaderC = source.TableHeaderC;
            this.TableDecimalSymbol = source.TableDecimalSymbol;
            this.GSI16swapXY = source.GSI16swapXY;
            this.TextFileDelimiter = source.TextFileDelimiter;
            this.TextFileColumnsOrder = source.TextFileColumnsOrder;
            this.TextFileDecimalSymbol = source.TextFileDecimalSymbol;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising when nothing has subscribed. The name passed must match the
        /// property name exactly, because WPF bindings look up changes by that string.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Each property below follows one pattern: a private field holding its default, and a
        /// setter that stores and notifies only when the new value differs. Assigning the same
        /// value, as CopyProperties does for unchanged settings, raises no event.
        /// </summary>
        private string layer = "Koordinate";
        public string Layer
        {
            get { return this.layer; }
            set
            {
                if (this.layer != value)
                {
                    this.layer = value;
                    this.NotifyPropertyChanged("Layer");
                }
            }
        }
        private string blockname = "koordinate";
        public string BlockName
        {
            get { return this.blockname; }
            set
            {
                if (this.blockname != value)
                {
                    this.blockname = value;
                    this.NotifyPropertyChanged("BlockName");
                }
            }
        }
        private string idtag = "Koordinate";
        public string IDTag
        {
            get { return this.idtag; }
            set
            {
                if (this.idtag != value)
                {
                    this.idtag = value;
                    this.NotifyPropertyChanged("IDTag");
                }
            }
        }
        private string codetag = "KODAS";
        public string CodeTag
        {
            get { return this.codetag; }
            set
            {
                if (this.codetag != value)
                {
                    this.codetag = value;
                    this.NotifyPropertyChanged("CodeTag");
                }
            }
        }
        private bool codevisible = true;
        public bool CodeVisible
        {
            get { return this.codevisible; }
            set
            {
                if (this.codevisible != value)
                {
                    this.codevisible = value;
                    this.NotifyPropertyChanged("CodeVisible");
                }
            }
        }
        private string stationonaxistag = "KM";
        public string StationOnAxisTag
        {
            get { return this.stationonaxistag; }
            set
            {
                if (this.stationonaxistag != value)
                {
                    this.stationonaxistag = value;
                    this.NotifyPropertyChanged("StationOnAxisTag");
                }
            }
        }
        private bool stationonaxisvisible = true;
        public bool StationOnAxisVisible
        {
            get { return this.stationonaxisvisible; }
            set
            {
                if (this.stationonaxisvisible != value)
                {
                    this.stationonaxisvisible = value;
                    this.NotifyPropertyChanged("StationOnAxisVisible");
                }
            }
        }
        /// <summary>
        /// The setter compares doubles with exact !=, so any bit-level difference, including one
        /// from parsing text, counts as a change and notifies. Defaults pair this 0.001 with a
        /// precision of 3 below.
        /// </summary>
        private double stationonaxismultiplier = 0.001;
        public double StationOnAxisMultiplier
        {
            get { return this.stationonaxismultiplier; }
            set
            {
                if (this.stationonaxismultiplier != value)
                {
                    this.stationonaxismultiplier = value;
                    this.NotifyPropertyChanged("StationOnAxisMultiplier");
                }
            }
        }
        private int stationonaxisprecision = 3;
        public int StationOnAxisPrecision
        {
            get { return this.stationonaxisprecision; }
            set
            {
                if (this.stationonaxisprecision != value)
                {
                    this.stationonaxisprecision = value;
                    this.NotifyPropertyChanged("StationOnAxisPrecision");
                }
            }
        }
        private double scale = 0.5;
        public double Scale
        {
            get { return this.scale; }
            set
            {
                if (this.scale != value)
                {
                    this.scale = value;
                    this.NotifyPropertyChanged("Scale");
                }
            }
        }

        private string tablestylename = "CoordExTable";

        public string TableStyleName
        {
            get { return this.tablestylename; }
            set
            {
                if (this.tablestylename != value)
                {
                    this.tablestylename = value;
                    this.NotifyPropertyChanged("TableStyleName");
                }
            }
        }
        private double tabletextheight = 2;
        public double TableTextHeight
        {
            get { return this.tabletextheight; }
            set
            {
                if (this.tabletextheight != value)
                {
                    this.tabletextheight = value;
                    this.NotifyPropertyChanged("TableTextHeight");
                }
            }
        }
        /// <summary>
        /// Default lists six slash-separated entries, each a column key and a number joined by an
        /// underscore, such as ID_8 or Y_18. It is kept as one plain string; the setter does no
        /// validation.
        /// </summary>
        private string tablecolumsorderheight = "ID_8/S_8/Y_18/X_18/Z_11/C_9";
        public string TableColumnsOrderHeight
        {
            get { return this.tablecolumsorderheight; }
            set
            {
                if (this.tablecolumsorderheight != value)
                {
                    this.tablecolumsorderheight = value;
                    this.NotifyPropertyChanged("TableColumnsOrderHeight");
                }
            }
        }
        private string tabletitle = "LKS 94 koordinačių žiniaraštis";
        public string TableTitle
        {
            get { return this.tabletitle; }
            set
            {
                if (this.tabletitle != value)
                {
                    this.tabletitle = value;
                    this.NotifyPropertyChanged("TableTitle");
                }
            }
        }      
        private string tableheader = "Kelio ašis";
        public string TableHeader
        {
            get { return this.tableheader; }
            set
            {
                if (this.tableheader != value)
                {
                    this.tableheader = value;
                    this.NotifyPropertyChanged("TableHeader");
                }
            }
        }
        private string tableheaderid = "Taško Nr.";
        public string TableHeaderID
        {
            get { return this.tableheaderid; }
            set
            {
                if (this.tableheaderid != value)
                {
                    this.tableheaderid = value;
                    this.NotifyPropertyChanged("TableHeaderID");
                }
            }
        }
        /// <summary>
        /// Header text defaults do not follow the property letters: TableHeaderX starts as Y and
        /// TableHeaderY as X.
        /// </summary>
        private string tableheaderx = "Y";
        public string TableHeaderX
        {
            get { return this.tableheaderx; }
            set
            {
                if (this.tableheaderx != value)
                {
                    this.tableheaderx = value;
                    this.NotifyPropertyChanged("TableHeaderX");
                }
            }
        }
        private string tableheadery = "X";
        public string TableHeaderY
        {
            get { return this.tableheadery; }
            set
            {
                if (this.tableheadery != value)
                {
                    this.tableheadery = value;
                    this.NotifyPropertyChanged("TableHeaderY");
                }
            }
        }
        private string tableheaderz = "H";
        public string TableHeaderZ
        {
            get { return this.tableheaderz; }
            set
            {
                if (this.tableheaderz != value)
                {
                    this.tableheaderz = value;
                    this.NotifyPropertyChanged("TableHeaderZ");
                }
            }
        }
        private string tableheaders = "Atskaitos taško km";
        public string TableHeaderS
        {
            get { return this.tableheaders; }
            set
            {
                if (this.tableheaders != value)
                {
                    this.tableheaders = value;
                    this.NotifyPropertyChanged("TableHeaderS");
                }
            }
        }
        private string tableheaderc = "Kodas";
        public string TableHeaderC
        {
            get { return this.tableheaderc; }
            set
            {
                if (this.tableheaderc != value)
                {
                    this.tableheaderc = value;
                    this.NotifyPropertyChanged("TableHeaderC");
                }
            }
        }      
        /// <summary>
        /// Table output defaults to a comma as decimal symbol, while TextFileDecimalSymbol defaults
        /// to a point; the two are stored separately and can differ.
        /// </summary>
        private string tabledecimalsymbol = ",";
        public string TableDecimalSymbol
        {
            get { return this.tabledecimalsymbol; }
            set
            {
                if (this.tabledecimalsymbol != value)
                {
                    this.tabledecimalsymbol = value;
                    this.NotifyPropertyChanged("TableDecimalSymbol");
                }
            }
        }
        private bool gsi16swapxy = false;
        public bool GSI16swapXY
        {
            get { return this.gsi16swapxy; }
            set
            {
                if (this.gsi16swapxy != value)
                {
                    this.gsi16swapxy = value;
                    this.NotifyPropertyChanged("GSI16swapXY");
                }
            }
        }
        /// <summary>
        /// Default delimiter is a comma; the text file's own decimal symbol defaults to a point, so
        /// the two text-file defaults are different characters.
        /// </summary>
        private string textfiledelimiter = ",";
        public string TextFileDelimiter
        {
            get { return this.textfiledelimiter; }
            set
            {
                if (this.textfiledelimiter != value)
                {
                    this.textfiledelimiter = value;
                    this.NotifyPropertyChanged("TextFileDelimiter");
                }
            }
        }
        /// <summary>
        /// Default lists five keys, ID/Y/X/Z/C, separated by slashes; unlike
        /// TableColumnsOrderHeight it has no numbers after the keys and no station key S.
        /// </summary>
        private string textfilecolumnsorder = "ID/Y/X/Z/C";
        public string TextFileColumnsOrder
        {
            get { return this.textfilecolumnsorder; }
            set
            {
                if (this.textfilecolumnsorder != value)
                {
                    this.textfilecolumnsorder = value;
                    this.NotifyPropertyChanged("TextFileColumnsOrder");
                }
            }
        }
        private string textfiledecimalsymbol = ".";
        public string TextFileDecimalSymbol
        {
            get { return this.textfiledecimalsymbol; }
            set
            {
                if (this.textfiledecimalsymbol != value)
                {
                    this.textfiledecimalsymbol = value;
                    this.NotifyPropertyChanged("TextFileDecimalSymbol");
                }
            }
        }


    }
}
