/*
 * A WPF dialog for editing the property rows of one drawing object, with a DataGridRowData class
 * as the row model for its grid. The constructor wraps the object in a TIOentity, fills one grid
 * row per property definition in the given dataset row, and optionally shows a computed polyline
 * length. The length and slope buttons write computed values into grid rows, and the slope is
 * computed from two block references the user picks in the drawing. On OK every row is validated
 * against its definition before the values and visibility flags are written back through the
 * TIOentity and the block scale is saved to the database.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.ApplicationServices;

namespace SkaiTopas
{
    public partial class Dlg_TIOproperties : Window
    {
        /// <summary>
        /// Grid rows in the same order as TIO_row.Savybes; the length and slope indexes below point
        /// into this collection.
        /// </summary>
        private ObservableCollection<DataGridRowData> m_data;
        private Point3d m_EntPickPoint;
        private TIOentity m_TIOattrib;
        private SkaiTopasDataSet.TIO_Row m_TIOrow;
        /// <summary>
        /// Transaction supplied by the caller; the dialog reads objects through it and passes it
        /// on, but never commits or disposes it here.
        /// </summary>
        private Transaction m_acTrans;
        private Database m_Database;

        /// <summary>
        /// Polyline length measured in the constructor; it is both shown on the Ilgis button and
        /// used as the divisor of the slope.
        /// </summary>
        private double TIO_lenght;
        /// <summary>
        /// Positions in m_data of the rows whose definition ID is 306 and 312; they are only
        /// meaningful when isIlgis or isNuolydis is true.
        /// </summary>
        private int TIO_lenght_index;
        private int TIO_slope_index;
        private bool isIlgis;
        private bool isNuolydis;

        public Dlg_TIOproperties(ObjectId TIO_ID, SkaiTopasDataSet.TIO_Row TIO_row, Point3d EntityPickPoint, Transaction acTrans, ref IdPointsAnnotations IdPntAnn)
        {
            InitializeComponent();

            // The icon is loaded through a pack URI built from the assembly name and stored as the
            // "Logo" resource so the XAML can look it up.
            BitmapImage logo = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            Resources["Logo"] = logo;

            m_acTrans = acTrans;
            m_Database = TIO_ID.Database;
            m_EntPickPoint = EntityPickPoint;
            m_TIOattrib = new TIOentity(TIO_ID, acTrans, ref IdPntAnn, TIO_row, true);
            m_TIOrow = TIO_row;

            this.Title = m_TIOattrib.Title;
            // The slider starts at the block scale stored in the database; btnDialogOk_Click
            // writes the chosen value back.
            this.slider.Value = m_Database.GetIdBlockRefScale(acTrans);

            m_data = new ObservableCollection<DataGridRowData>();

            foreach (SkaiTopasDataSet.TIOS_Row item in TIO_row.Savybes)
            {
                DataGridRowData row_data = new DataGridRowData();
                row_data.Pavadinimas = item.Pavadinimas;
                row_data.Apibudinimas = item.Apibudinimas;
                // Read-only rows get a pale green background so they stand out from editable ones.
                if (item.TikSkaitymui)
                {
                    row_data.ReiksmesFonas = Colors.PaleGreen;
                }
                row_data.Reiksme = m_TIOattrib.XDATAValueCollection[item.Pavadinimas];
                row_data.ReiksmeTikSkaitymui = item.TikSkaitymui;

                row_data.ReiksmiuSarasas = new List<Classifier>();
                foreach (var item2 in item.Klasifikatoriai)
                {
                    Classifier c = new Classifier(item2.Reiksme, item2.Apibudinimas);
                    row_data.ReiksmiuSarasas.Add(c);
                }
                bool visibilityOK = true;
                // For object codes listed in IdPointNamesList that have no IdPoints2020 entries,
                // visibility falls back to the definition's Matoma default; in every other case it
                // comes from the object's own attribute visibility.
                if (MyCommands.DataSet.TIO.IdPointNamesList.Contains(m_TIOrow.Kodas) && m_TIOattrib.IdPoints2020.Count == 0)
                {
                    visibilityOK = false; // tik id_taškų 2020 bazės atveju
                }
                if (visibilityOK)
                {
                    row_data.Matomas = m_TIOattrib.AttributesVisibilityCollection[row_data.Pavadinimas]; // kad gautų nustatymus iš objekto, o ne iš dokumentų nuostatų
                }
                else
                {
                    row_data.Matomas = item.Matoma;
                }

                // m_data.Count is taken before this row is added, so it equals the index the row
                // is about to get.
                if (item.ID == 306)
                {
                    this.TIO_lenght_index = m_data.Count;
                    isIlgis = true;
                }
                if (item.ID == 312)
                {
                    this.TIO_slope_index = m_data.Count;
                    isNuolydis = true;
                }

                m_data.Add(row_data);
            }

            if (isIlgis)
            {
                Polyline TIOpolyine = null;
                // Only LWPOLYLINE and MLINE objects yield a length; an MLINE is converted with
                // ToPolyline first. For any other type the length controls are not made visible.
                if (TIO_ID.ObjectClass.DxfName == "LWPOLYLINE")
                {
                    TIOpolyine = (Polyline)m_acTrans.GetObject(TIO_ID, OpenMode.ForRead);
                }
                else if (TIO_ID.ObjectClass.DxfName == "MLINE")
                {
                    TIOpolyine = ((Mline)m_acTrans.GetObject(TIO_ID, OpenMode.ForRead)).ToPolyline();
                }
                if (TIOpolyine != null)
                {
                    this.TIO_lenght = TIOpolyine.Length;
                    this.Ilgis.Visibility = System.Windows.Visibility.Visible;
                    this.Ilgis.Content = "Ilgis = " + TIO_lenght.AsString(2);
                    // The slope buttons are made visible only when a length was measured, since
                    // the slope is divided by it.
                    if (isNuolydis)
                    {
                        this.Nuolydis.Visibility = System.Windows.Visibility.Visible;
                        this.Nuolydis_bv.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }

            // The grid binds to the ObservableCollection, so later changes to row properties or
            // rows show up without rebinding.
            dataGrid.DataContext = m_data;
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // If any row fails validation nothing is written and the dialog stays open with the
            // failing cells marked.
            if (CheckObjectData())
            {
                DialogResult = true;

                // The cast truncates the slider value, e.g. 2.7 becomes scale 2.
                int BlockRefScale = (int)this.slider.Value;
                foreach (DataGridRowData item in m_data)
                {
                    m_TIOattrib.XDATAValueCollection[item.Pavadinimas] = item.Reiksme;
                    m_TIOattrib.AttributesVisibilityCollection[item.Pavadinimas] = item.Matomas;
                }
                // Values and visibility are copied into the entity's collections first, because
                // UpdateCreateObjectData is called only after all rows are in place.
                m_TIOattrib.UpdateCreateObjectData(m_EntPickPoint, BlockRefScale, false);
                m_Database.SaveIdBlockRefScale(m_acTrans, BlockRefScale);
            }
        }

        /// <summary>
        /// Checks every row rather than stopping at the first error, so all invalid cells are
        /// marked in one pass. Each row is looked up by name in the object's definition, and its
        /// ReiksmeYraTeisinga result decides the outcome.
        /// </summary>
        private bool CheckObjectData()
        {
            bool bOK = true;

            foreach (DataGridRowData item in m_data)
            {
                var findRow = m_TIOrow.FindTIOSrowByPavadinimas(item.Pavadinimas);
                bool correct = findRow.ReiksmeYraTeisinga(item.Reiksme, out string errorInfo);
                if (!correct)
                {
                    // A failing cell gets this background and the error text; a cell that passes
                    // keeps whatever background it already had.
                    item.ReiksmesFonas = (Color)ColorConverter.ConvertFromString("#EBA28F");
                    item.KlaidosInfo = errorInfo;
                    bOK = false;
                }
            }

            return bOK;
        }

        private void Ilgis_Click(object sender, RoutedEventArgs e)
        {
            // Overwrites the length row with the measured length, formatted by AsString with
            // argument 2.
            this.m_data[TIO_lenght_index].Reiksme = TIO_lenght.AsString(2);
        }

        /// <summary>
        /// Computes a slope from the bottom altitudes of two picked blocks: (start altitude minus
        /// end altitude) times tukst, divided by TIO_lenght. The Nuolydis button uses tukst 100 and
        /// iks 1, Nuolydis_bv uses tukst 1 and iks 3. Example: altitudes 10.50 and 10.20 over a
        /// length of 60 give 0.30·100/60 = 0.5 or 0.30·1/60 = 0.005, then formatted with
        /// AsString(iks).
        /// </summary>
        private void Nuolydis_Click(object sender, RoutedEventArgs e)
        {
            int iks = 1; int tukst = 100;
            string cName = (sender as Button).Name;
            if (cName == "Nuolydis_bv") { iks = 3; tukst = 1; }

            double r = 0.0;
            Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // Kodas must have at least two characters; its first two select the allowed linetypes.
            string first2chr = m_TIOrow.Kodas.Substring(0, 2);
            // Filter: block references (INSERT) whose linetype is the code prefix followed by 22,
            // 23, 55, 56 or 42, or exactly 2241. For a code starting with "ab" that means ab22,
            // ab23, ab55, ab56, ab42 or 2241.
            TypedValue[] acTypValAr = new TypedValue[11]
            {
                new TypedValue((int) DxfCode.Operator, "<AND"),
                new TypedValue(0, "INSERT"),
                new TypedValue((int) DxfCode.Operator,"<OR"),
                new TypedValue((int)DxfCode.LinetypeName, first2chr + "22"),
                new TypedValue((int)DxfCode.LinetypeName, first2chr + "23"),
                new TypedValue((int)DxfCode.LinetypeName, first2chr + "55"),
                new TypedValue((int)DxfCode.LinetypeName, first2chr + "56"),
                new TypedValue((int)DxfCode.LinetypeName, first2chr + "42"),
                new TypedValue((int)DxfCode.LinetypeName, "2241"),
                new TypedValue((int)DxfCode.Operator, "OR>"),
                new TypedValue((int)DxfCode.Operator, "AND>")
            };
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            PromptSelectionOptions acPselOpt = new PromptSelectionOptions();
            acPselOpt.MessageForAdding = "\nParink vamzdžio pradžioje esantį jungties, akligalio arba aukščio tašką:";
            acPselOpt.AllowDuplicates = false;
            // One object per pick, so Value[0] below is the picked block.
            acPselOpt.SingleOnly = true;

            string komentaras = "";
            string Diam_isor_txt = "";
            string Diam_vid_txt = "";
            // The diameters come from the grid's current values, so unsaved edits in this dialog
            // already affect the altitude calculation.
            foreach (DataGridRowData item in m_data)
            {
                if (item.Pavadinimas == "Diam_isor") { Diam_isor_txt = item.Reiksme; }
                else if (item.Pavadinimas == "Diam_vid") { Diam_vid_txt = item.Reiksme; }
            }

            // Ši dialogo forma nėra visiškai modali! Kad veiktų bloko nurodymas, reikia kadangi atsirado jo palaikymas.
            using (var DLoc = ed.StartUserInteraction(this))
            {
                // Runs inside StartUserInteraction so the user can pick in the drawing while this
                // window is open.
                PromptSelectionResult acPselRes = ed.GetSelection(acPselOpt, acSelFtr);
                if (acPselRes.Status == PromptStatus.OK)
                {
                    BlockReference acBRef = (BlockReference)m_acTrans.GetObject(acPselRes.Value[0].ObjectId, OpenMode.ForRead);
                    Dictionary<string, string> attributes = acBRef.GetAllAttribRefValues(m_acTrans);
                    // Both attributes are needed because PipeBottomAltitude takes the altitude
                    // text and the Atskaita value together with both diameters.
                    if (attributes.ContainsKey("Altitude") && attributes.ContainsKey("Atskaita"))
                    {
                        string Altitude_txt = attributes["Altitude"];
                        string Atskaita = attributes["Atskaita"];
                        double altitude = MyFunctions.PipeBottomAltitude(Altitude_txt, Atskaita, Diam_isor_txt, Diam_vid_txt, out bool resultOK); // duomenys iš atributų
                        if (resultOK)
                        {
                            acPselOpt.MessageForAdding = "\nParink vamzdžio gale esantį jungties, akligalio arba aukščio tašką:";
                            PromptSelectionResult acPselRes1 = ed.GetSelection(acPselOpt, acSelFtr);
                            // If the second pick is cancelled, that is reported and the slope
                            // cell keeps its value.
                            if (acPselRes1.Status == PromptStatus.OK)
                            {
                                BlockReference acBRef1 = (BlockReference)m_acTrans.GetObject(acPselRes1.Value[0].ObjectId, OpenMode.ForRead);
                                Dictionary<string, string> attributes1 = acBRef1.GetAllAttribRefValues(m_acTrans);
                                if (attributes1.ContainsKey("Altitude") && attributes1.ContainsKey("Atskaita"))
                                {
                                    string Altitude_txt1 = attributes1["Altitude"];
                                    string Atskaita1 = attributes1["Atskaita"];
                                    double altitude1 = MyFunctions.PipeBottomAltitude(Altitude_txt1, Atskaita1, Diam_isor_txt, Diam_vid_txt, out bool resultOK1); // duomenys iš atributų
                                    if (resultOK1)
                                    {
                                        // Positive when the start point is higher than the end
                                        // point.
                                        double Nuolydis = (((altitude - altitude1) * tukst) / TIO_lenght);
                                        r = Nuolydis;
                                    }
                                    else
                                    {
                                        komentaras = "Vamzdžio gale nurodyta altitudė nėra skaičius arba atskaita nėra „va“ arba \u0098„vv“, arba vamzdžio išorinis arba vidinis diametras nėra skaičius!";
                                    }
                                }
                                else
                                {
                                    komentaras = "Vamzdžio gale nurodytas blokas neturi atributo „Altitude“ arba „Atskaita“!";
                                }
                            }
                            else
                            {
                                komentaras = "Nurodyto bloko linijos tipas neatitinka vamzdžio kodą!";
                            }
                        }
                        else
                        {
                            komentaras = "Vamzdžio pradžioje nurodyta altitudė nėra skaičius arba atskaita nėra „va“ arba \u0098„vv“, arba vamzdžio išorinis arba vidinis diametras nėra skaičius!";
                        }
                    }
                    else
                    {
                        komentaras = "Vamzdžio pradžioje nurodytas blokas neturi atributo „Altitude“ arba „Atskaita“!";
                    }
                }
                else
                {
                    komentaras = "Nurodyto bloko linijos tipas neatitinka vamzdžio kodą!";
                }
            }
            // An empty message means success; only a non-empty message reaches the error box.
            if (komentaras.Length == 0)
            {
                // Every failure branch above sets a non-empty message, so r is written only after
                // both picks and both altitude calculations succeeded.
                this.m_data[TIO_slope_index].Reiksme = r.AsString(iks);
            }
            else
            {
                MessageBox.Show(komentaras, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region DataGrid

        /// <summary>
        /// Enter is always marked handled, so it never reaches the grid; when it comes from a
        /// TextBox, focus moves to the next control instead.
        /// </summary>
        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox uiTb = e.Source as TextBox;
                if (uiTb != null)
                {
                    uiTb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Makes every row visible except the one named KODAS, whose flag is left as it was.
        /// </summary>
        private void ContextMenuVisiMatomi_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataGridRowData item in this.m_data)
            {
                if(item.Pavadinimas != "KODAS") { item.Matomas = true; }
            }
        }

        /// <summary>
        /// Unlike the option above, this also hides the KODAS row.
        /// </summary>
        private void ContextMenuVisiNematomi_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataGridRowData item in this.m_data) { item.Matomas = false; }
        }

        #endregion

        #region Window
        /// <summary>
        /// The position saved on deactivation is restored each time the window becomes active, so
        /// it reopens where it was last left.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            this.Left = SkaiTopas.Properties.Settings.Default.DlgTIOproperties_Left;
            this.Top = SkaiTopas.Properties.Settings.Default.DlgTIOproperties_Top;
        }
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Only the in-memory settings are updated here; nothing in this file calls Save on
            // them.
            SkaiTopas.Properties.Settings.Default.DlgTIOproperties_Left = this.Left;
            SkaiTopas.Properties.Settings.Default.DlgTIOproperties_Top = this.Top;
        }
        #endregion
    }

    /// <summary>
    /// Bindable row model for the property grid; each setter raises PropertyChanged only when the
    /// value actually changes, so assigning the same value triggers no UI update.
    /// </summary>
    public class DataGridRowData : INotifyPropertyChanged
    {
        #region public props

        private string pavadinimas;
        public string Pavadinimas
        {
            get => pavadinimas;

            set
            {
                if (pavadinimas != value)
                {
                    pavadinimas = value;
                    NotifyPropertyChanged("Pavadinimas");
                }
            }
        }

        private string apibudinimas;
        public string Apibudinimas
        {
            get => apibudinimas;

            set
            {
                if (apibudinimas != value)
                {
                    apibudinimas = value;
                    NotifyPropertyChanged("Apibudinimas");
                }
            }
        }

        private string reiksme;
        public string Reiksme
        {
            get => reiksme;

            set
            {
                if (reiksme != value)
                {
                    reiksme = value;
                    NotifyPropertyChanged("Reiksme");
                }
            }
        }

        private string klaidosinfo;
        public string KlaidosInfo
        {
            get => klaidosinfo;

            set
            {
                if (klaidosinfo != value)
                {
                    klaidosinfo = value;
                    NotifyPropertyChanged("KlaidosInfo");
                }
            }
        }

        private Color reiksmesfonas;
        public Color ReiksmesFonas
        {
            get => reiksmesfonas;

            set
            {
                if (reiksmesfonas != value)
                {
                    reiksmesfonas = value;
                    NotifyPropertyChanged("ReiksmesFonas");
                }
            }
        }

        /// <summary>
        /// Choices offered for the value, built from the definition's Klasifikatoriai. Adding to or
        /// removing from the list raises no notification; only assigning a new list does.
        /// </summary>
        private List<Classifier> reiksmiusarasas;
        public List<Classifier> ReiksmiuSarasas
        {
            get => reiksmiusarasas;

            set
            {
                if (reiksmiusarasas != value)
                {
                    reiksmiusarasas = value;
                    NotifyPropertyChanged("ReiksmiuSarasas");
                }
            }
        }

        private bool reiksmetikskaitymui;
        public bool ReiksmeTikSkaitymui
        {
            get => reiksmetikskaitymui;

            set
            {
                if (reiksmetikskaitymui != value)
                {
                    reiksmetikskaitymui = value;
                    NotifyPropertyChanged("ReiksmeTikSkaitymui");
                }
            }
        }

        private bool matomas;
        public bool Matomas
        {
            get => matomas;

            set
            {
                if (matomas != value)
                {
                    matomas = value;
                    NotifyPropertyChanged("Matomas");
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is null when nothing is subscribed, which is why it is checked before the
        /// call.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion
    }
}
