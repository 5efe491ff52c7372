/*
 * Shows a WPF dialog where the user edits the properties of one drawing object and saves them back
 * to it. The constructor builds one DataGridRowData per property definition in TIO_row.Savybes.
 * Each row takes its value and visibility from a TIOentity that wraps the object, and gets the
 * classifier choices for its combo box. OK validates every row against its definition, copies
 * values and visibility back into that TIOentity, rebuilds the object data and stores the slider
 * scale. The caller's transaction is kept and used again by the save and slope handlers, so it
 * must still be open while the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.Internal;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_TIOproperties.xaml
    /// </summary>
    public partial class Dlg_TIOproperties : Window
    {
        //Šio lango objektas susietas su datagridview kolekcija
        private ObservableCollection<DataGridRowData> m_data;
        /// <summary>
        /// Passed unchanged to UpdateCreateObjectData when the user presses OK.
        /// </summary>
        private Point3d m_EntPickPoint;

        /// <summary>
        /// Holds the value and visibility dictionaries keyed by property name. They fill the grid
        /// and receive the edited values on OK.
        /// </summary>
        private TIOentity m_TIOattrib;
        /// <summary>
        /// Gives the property definitions used for validation lookup, and the object code whose
        /// first two characters build the slope block filter.
        /// </summary>
        private SkaiTopasDataSet.TIO_Row m_TIOrow;
        /// <summary>
        /// Reused in later event handlers for GetObject and scale storage, not only in the
        /// constructor.
        /// </summary>
        private Transaction m_acTrans;
        //Tasko z vertes nuskaitymui:
        private Database m_Database;

        /// <summary>
        /// Set only when the entity is an LWPOLYLINE or an MLINE and a row with ID 306 exists,
        /// otherwise it stays 0. It is the divisor of the slope.
        /// </summary>
        private double TIO_lenght;
        /// <summary>
        /// Position in m_data of the row with definition ID 306, where the length button writes.
        /// </summary>
        private int TIO_lenght_index;

        /// <summary>
        /// Position in m_data of the row with definition ID 312, where the computed slope is
        /// written.
        /// </summary>
        private int TIO_slope_index;
        private bool isIlgis;
        private bool isNuolydis;

        //Konstruktorius, CalculateBlockInfo extensions
        public Dlg_TIOproperties(ObjectId TIO_ID, SkaiTopasDataSet.TIO_Row TIO_row, Point3d EntityPickPoint, Transaction acTrans, ref IdPointsAnnotations IdPntAnn)
        {
            InitializeComponent();
            // Loads the logo from this assembly's resources through a pack URI and exposes it as
            // the window resource named Logo.
            BitmapImage img = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            this.Resources["Logo"] = img;
            m_acTrans = acTrans;
            m_Database = TIO_ID.Database;
            m_EntPickPoint = EntityPickPoint;
            // Built before the loop because the loop reads XDATAValueCollection,
            // AttributesVisibilityCollection and IdPoints2020 from it.
            m_TIOattrib = new TIOentity(TIO_ID, acTrans, ref IdPntAnn, TIO_row, true); //tai būtinai ir privaloma, kad būtų vertės gautos
            m_TIOrow = TIO_row;

            this.Title = m_TIOattrib.Title;
            // The slider starts at the scale stored in the database. OK truncates it to int before
            // saving, so 2.7 becomes 2.
            slider.Value = Convert.ToDouble(m_Database.GetIdBlockRefScale(m_acTrans));
            //Sukuriam kolekcija, klases message sukurimo objektus
            m_data = new ObservableCollection<DataGridRowData>();
            //Sukuriam idejimui/issaugojimui i DataGrid klases objektus
            foreach (SkaiTopasDataSet.TIOS_Row TIOSrow in TIO_row.Savybes)
            {
                // Rows are added in the order of Savybes, so an index in m_data matches that
                // order.
                DataGridRowData DataGridRow = new DataGridRowData();

                DataGridRow.Pavadinimas = TIOSrow.Pavadinimas;
                DataGridRow.Apibudinimas = TIOSrow.Apibudinimas;

                // Read-only rows get a pale green background. A failed validation later replaces
                // it with the error colour.
                if (TIOSrow.TikSkaitymui)
                {
                    DataGridRow.ReiksmesFonas = Colors.PaleGreen;
                };

                DataGridRow.Reiksme = m_TIOattrib.XDATAValueCollection[TIOSrow.Pavadinimas];
                DataGridRow.ReiksmeTikSkaitymui = TIOSrow.TikSkaitymui;
                DataGridRow.ReiksmiuSarasas = new List<Classifier>();

                foreach (SkaiTopasDataSet.Klasifikatoriai_Row klasifrow in TIOSrow.Klasifikatoriai)
                {
                    Classifier cl = new Classifier(klasifrow.Reiksme, klasifrow.Apibudinimas);
                    DataGridRow.ReiksmiuSarasas.Add(cl);
                }

                // The condition does not depend on TIOSrow, so it gives the same answer for every
                // row. If the object code is in IdPointNamesList and the entity has no
                // IdPoints2020, visibility comes from the definition default Matoma instead of the
                // entity.
                bool IdPointsOnLayerBol = true;
                if (MyCommands.DataSet.TIO.IdPointNamesList.Contains(m_TIOrow.Kodas) && m_TIOattrib.IdPoints2020.Count == 0)
                    IdPointsOnLayerBol = false;

                if (IdPointsOnLayerBol)
                    DataGridRow.Matomas = m_TIOattrib.AttributesVisibilityCollection[DataGridRow.Pavadinimas];
                else
                    DataGridRow.Matomas = TIOSrow.Matoma;

                // The index is taken from m_data.Count before Add, so it equals this row's
                // position. If an ID appeared twice, the last row would win.
                if (TIOSrow.ID == 306)
                {
                    TIO_lenght_index = m_data.Count;
                    isIlgis = true;
                }
                if (TIOSrow.ID == 312)
                {
                    TIO_slope_index = m_data.Count;
                    isNuolydis = true;
                }

                //Ir įdedami į objektą datagridview idejimui
                m_data.Add(DataGridRow);
            }

            // MLINE entities are converted with ToPolyline so both types give a length. The slope
            // buttons appear only when a length was obtained.
            if (isIlgis)
            {
                Polyline pl = null;
                if (TIO_ID.ObjectClass.DxfName == "LWPOLYLINE")
                {
                    pl = m_acTrans.GetObject(TIO_ID, OpenMode.ForRead) as Polyline;
                }
                else if (TIO_ID.ObjectClass.DxfName == "MLINE")
                {
                    pl = ((Mline)m_acTrans.GetObject(TIO_ID, OpenMode.ForRead)).ToPolyline();
                }
                if (pl != null)
                {
                    TIO_lenght = pl.Length;
                    Ilgis.Visibility = Visibility.Visible;
                    // The label uses the same AsString(2) form that Ilgis_Click writes into the
                    // length row.
                    Ilgis.Content = @"Ilgis = " + TIO_lenght.AsString(2);

                    if (isNuolydis)
                    {
                        Nuolydis.Visibility = Visibility.Visible;
                        Nuolydis_bv.Visibility = Visibility.Visible;
                    }
                }
            }

            // The grid binds to the collection, so PropertyChanged on a row refreshes its cells
            // when a handler changes them.
            dataGrid.DataContext = m_data;
        }

        //Mygtukas OK
        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            //tikriname ar tinkamai suvesti parametrai
            if (CheckObjectData())
            {
                //Jei viskas gerai - issaugomi duomenys (membu kintamuosiu BlockAttributesCollections -
                //nauji atributu dictionary objektai)
                DialogResult = true;
                // Setting DialogResult closes the modal window, but the rest of this handler still
                // runs and does the save.
                int scale = (int)slider.Value;
                // Every row is copied back, including rows the user did not touch.
                foreach (DataGridRowData item in m_data)
                {
                    m_TIOattrib.XDATAValueCollection[item.Pavadinimas] = item.Reiksme;
                    m_TIOattrib.AttributesVisibilityCollection[item.Pavadinimas] = item.Matomas;
                }

                // Must run after the dictionaries are updated, because it rebuilds the object from
                // them.
                m_TIOattrib.UpdateCreateObjectData(m_EntPickPoint, scale, false);
                m_Database.SaveIdBlockRefScale(m_acTrans, scale);
            }
        }

        //Tikriname ar reiksmes tinkamos, pagal jau turimas klases info
        private bool CheckObjectData()
        {
            // Every row is checked instead of stopping at the first error, so all invalid rows are
            // coloured and get their message at once.
            bool isOk = true;
            foreach (DataGridRowData item in m_data)
            {
                SkaiTopasDataSet.TIOS_Row TIOSrow = m_TIOrow.FindTIOSrowByPavadinimas(item.Pavadinimas);
                string errorMsg = null;

                if (TIOSrow.ReiksmeYraTeisinga(item.Reiksme, out errorMsg) == false)
                {
                    // The error colour and message set here are shown by the grid through the
                    // row's PropertyChanged.
                    item.ReiksmesFonas = (Color)(ColorConverter.ConvertFromString("#EBA28F"));
                    item.KlaidosInfo = errorMsg;
                    isOk = false;
                }
            }
            return isOk;
        }

        private void Ilgis_Click(object sender, RoutedEventArgs e)
        {
            // Overwrites the length row with the measured length, even if the row is read-only.
            m_data[TIO_lenght_index].Reiksme = TIO_lenght.AsString(2);
        }

        private void Nuolydis_Click(object sender, RoutedEventArgs e)
        {
            // The two buttons share this handler. With the defaults, bottoms of 10.50 and 10.20
            // over a length of 60 give (0.30*100)/60 = 0.5, formatted with AsString(1).
            // Nuolydis_bv gives 0.30/60 = 0.005, formatted with AsString(3).
            int cm_d = 1; //kad ppm
            int tukst = 100; //kad tukst

            string button = (sender as Button).Name;

            if (button == "Nuolydis_bv")
            {
                cm_d = 3; //kad promilemis
                tukst = 1;
            };

            double nuolydis = 0;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Substring throws if the object code is shorter than two characters.
            string TIOKods = m_TIOrow.Kodas.Substring(0, 2);

            //Choices for valve
            TypedValue[] filList =
            {
                new TypedValue((int)DxfCode.Operator, "<AND"),
                    new TypedValue((int)DxfCode.Start, "INSERT"),
                        new TypedValue ((int)DxfCode.Operator, "<OR"),
                        new TypedValue((int)DxfCode.BlockName, TIOKods + "22"),
                        new TypedValue((int)DxfCode.BlockName, TIOKods + "23"),
                        new TypedValue((int)DxfCode.BlockName, TIOKods + "55"),
                        new TypedValue((int)DxfCode.BlockName, TIOKods + "56"),
                        new TypedValue((int)DxfCode.BlockName, TIOKods + "42"),
                        new TypedValue((int)DxfCode.BlockName, "2241"),
                        new TypedValue((int)DxfCode.Operator, "OR>"),
                new TypedValue((int)DxfCode.Operator, "AND>")
            };
            // Accepts only block references named with the code prefix plus 22, 23, 55, 56 or 42,
            // or named exactly 2241. For a prefix "VA" this means VA22, VA23 and so on.
            SelectionFilter selFil = new SelectionFilter(filList);

            PromptSelectionOptions sslOpts = new PromptSelectionOptions();
            sslOpts.MessageForAdding = "\nParink vamzdžio pradžioje esantį jungties, akligalio arba aukščio tašką:";
            sslOpts.AllowDuplicates = false;
            // SingleOnly ends the prompt after one pick, so psr.Value[0] is the only selected
            // object.
            sslOpts.SingleOnly = true;

            string ErrorString = "";

            string D_isor = "";
            string D_vid = "";

            // Diameters come from the current grid values, including unsaved edits. A missing row
            // leaves the diameter empty, which PipeBottomAltitude then rejects, as the error text
            // describes.
            foreach (DataGridRowData item in m_data)
            {
                if (item.Pavadinimas == "Diam_isor")
                    D_isor = item.Reiksme;
                else if (item.Pavadinimas == "Diam_vid")
                    D_vid = item.Reiksme;
            }

            // StartUserInteraction lets the user pick in the drawing while this window is shown.
            // Disposing it at the end of the using block returns control to the dialog.
            using (ed.StartUserInteraction(this))
            {
                PromptSelectionResult psr = ed.GetSelection(sslOpts, selFil);

                if (psr.Status == PromptStatus.OK)
                {
                    BlockReference blkRef = (BlockReference)m_acTrans.GetObject(psr.Value[0].ObjectId, OpenMode.ForRead);
                    Dictionary<string, string> dicAtribui = blkRef.GetAllAttribRefValues(m_acTrans);
                    // Both picked blocks must carry Altitude and Atskaita attributes, which
                    // PipeBottomAltitude turns into a pipe bottom elevation.
                    if (dicAtribui.ContainsKey("Altitude") && dicAtribui.ContainsKey("Atskaita"))
                    {
                        string altitude1 = dicAtribui["Altitude"];
                        string atskaita1 = dicAtribui["Atskaita"];
                        bool ok = false;
                        double bottom_altitude_1 = MyFunctions.PipeBottomAltitude(altitude1, atskaita1, D_isor, D_vid, out ok);
                        if (ok)
                        {
                            // The same options and filter are reused for the second pick, with
                            // only the prompt changed.
                            sslOpts.MessageForAdding = "\nParink vamzdžio gale esantį jungties, akligalio arba aukščio tašką:";
                            PromptSelectionResult psr2 = ed.GetSelection(sslOpts, selFil);

                            if (psr2.Status == PromptStatus.OK)
                            {
                                BlockReference blkRef2 = (BlockReference)m_acTrans.GetObject(psr2.Value[0].ObjectId, OpenMode.ForRead);
                                Dictionary<string, string> dicAtribui2 = blkRef2.GetAllAttribRefValues(m_acTrans);
                                if (dicAtribui2.ContainsKey("Altitude") && dicAtribui2.ContainsKey("Atskaita"))
                                {
                                    string altitude2 = dicAtribui2["Altitude"];
                                    string atskaita2 = dicAtribui2["Atskaita"];
                                    bool ok2 = false;
                                    double bottom_altitude_2 = MyFunctions.PipeBottomAltitude(altitude2, atskaita2, D_isor, D_vid, out ok2);
                                    if (ok2)
                                    {
                                        // Start minus end, so the slope is positive when the pipe
                                        // falls from the first picked point to the second.
                                        double elev_diff = (bottom_altitude_1 - bottom_altitude_2) * tukst;
                                        nuolydis = elev_diff / TIO_lenght;
                                    }
                                    else
                                        ErrorString = "Vamzdžio gale nurodyta altitudė nėra skaičius arba atskaita nėra „va“ arba \u0098„vv“, arba vamzdžio išorinis arba vidinis diametras nėra skaičius!";
                                }
                                else
                                    ErrorString = "Vamzdžio gale nurodytas blokas neturi atributo „Altitude“ arba „Atskaita“!";
                            }
                            else
                                ErrorString = "Nurodyto bloko linijos tipas neatitinka vamzdžio kodą!";
                        }
                        else
                            ErrorString = "Vamzdžio pradžioje nurodyta altitudė nėra skaičius arba atskaita nėra „va“ arba \u0098„vv“, arba vamzdžio išorinis arba vidinis diametras nėra skaičius!";
                    }
                    else
                        ErrorString = "Vamzdžio pradžioje nurodytas blokas neturi atributo „Altitude“ arba „Atskaita“!";
                }
                else
                    ErrorString = "Nurodyto bloko linijos tipas neatitinka vamzdžio kodą!";
            }

            // Any non-OK prompt status, including a cancel, also sets an error, so the slope row
            // is written only after two successful picks.
            if (ErrorString.Length == 0)
                m_data[TIO_slope_index].Reiksme = nuolydis.AsString(cm_d);
            else
                MessageBox.Show(ErrorString, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        //Stiliaus control event
        //Kad datagridview veiktu Enter klavisas esant reiksmes pvz ComboBox veliau irasoma reiksme
        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the next control when it comes from a TextBox. It is always
            // marked handled so the DataGrid does not process Enter itself.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                TextBox tx = e.Source as TextBox;
                if (tx != null)
                {
                    //move the focus ot the control which is next to this in the tabindex
                    tx.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
            }
        }
        //Mygtukai contextMenu - visiMatomi,
        //Butinai ir jie turi buti restyled
        private void ContextMenuVisiMatomi_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataGridRowData item in m_data)
            {
                // Show-all leaves the KODAS row as it is, while hide-all below also hides KODAS.
                if (item.Pavadinimas != "KODAS")
                {
                    item.Matomas = true;
                }
            }
        }

        //Mygtukai contextMenu - visiNematomi,
        private void ContextMenuVisiNematomi_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataGridRowData item in m_data)
            {
                item.Matomas = false;
            }
        }

        //Biški sudėtingesnis kodas kad užsifiksuotu elementų vietos ir dydžiai
        private void Window_Activated(object sender, EventArgs e)
        {
            // Activated fires each time the window regains focus, so the position is reapplied
            // from settings every time. Deactivated stores it.
            Left = Properties.Settings.Default.DlgTIOproperties_Left;
            Top = Properties.Settings.Default.DlgTIOproperties_Top;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Only the in-memory settings change here; no Save call is made in this code.
            Properties.Settings.Default.DlgTIOproperties_Left = Left;
            Properties.Settings.Default.DlgTIOproperties_Top = Top;
        }
    }
    #region classes
    /// <summary>
    /// Row model for the grid. Each setter raises PropertyChanged only when the new value differs,
    /// so assigning an equal value causes no refresh.
    /// </summary>
    public class DataGridRowData : INotifyPropertyChanged
    {
        private string pavadinimas;
        private string apibudinimas;
        private string reiksme;
        private string klaidosinfo;
        private Color reiksmesfonas;
        private List<Classifier> reiksmiusarasas;
        private bool reiksmetikskaitymui;
        private bool matomas;

        public string Pavadinimas
        {
            get { return pavadinimas; }
            set
            {
                if (pavadinimas != value)
                {
                    pavadinimas = value;
                    NotifyPropertyChanged("Pavadinimas");
                }
            }
        }
        public string Apibudinimas
        {
            get { return apibudinimas; }
            set
            {
                if (apibudinimas != value)
                {
                    apibudinimas = value;
                    NotifyPropertyChanged("Apibudinimas");
                }
            }
        }
        public string Reiksme
        {
            get { return reiksme; }
            set
            {
                if (reiksme != value)
                {
                    reiksme = value;
                    NotifyPropertyChanged("Reiksme");
                }
            }
        }
        public string KlaidosInfo
        {
            get { return klaidosinfo; }
            set
            {
                if (klaidosinfo != value)
                {
                    klaidosinfo = value;
                    NotifyPropertyChanged("KlaidosInfo");
                }
            }
        }
        public Color ReiksmesFonas
        {
            get { return reiksmesfonas; }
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
        /// The comparison is by reference, so adding to the existing list raises no notification.
        /// </summary>
        public List<Classifier> ReiksmiuSarasas
        {
            get { return reiksmiusarasas; }
            set
            {
                if (reiksmiusarasas != value)
                {
                    reiksmiusarasas = value;
                    NotifyPropertyChanged("ReiksmiuSarasas");
                }
            }
        }

        public bool ReiksmeTikSkaitymui
        {
            get { return reiksmetikskaitymui; }
            set
            {
                if (reiksmetikskaitymui != value)
                {
                    reiksmetikskaitymui = value;
                    NotifyPropertyChanged("ReiksmeTikSkaitymui");
                }
            }
        }
        public bool Matomas
        {
            get { return matomas; }
            set
            {
                if (matomas != value)
                {
                    matomas = value;
                    NotifyPropertyChanged("Matomas");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so code outside the setters can raise a change notification for any property
        /// name.
        /// </summary>
        public void NotifyPropertyChanged(String propName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propName)); }
        }
    }
    #endregion
}
