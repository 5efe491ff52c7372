/*
 * Edits a report record stored in the drawing, then writes its values into tables on the drawing's
 * layouts. The constructor reads a list of strings from the named object dictionary and wraps it
 * in an Ataskaita object, which becomes the DataContext. OK_Click writes that same list back
 * through the caller's transaction. The dialog uses that transaction for every read and write and
 * never commits it. Copy and paste handlers move groups of control values through the clipboard
 * under two private formats. Helper buttons fill fields from block attributes and positions, and
 * FillTables pushes the current values into tables chosen by table style name on every layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Runtime;

namespace SkaiTopas.MyClasses.Ataskaita
{
    /// <summary>
    /// Interaction logic for Dlg_Ataskaita.xaml
    /// </summary>
    public partial class Dlg_Ataskaita : Window
    {
        /// <summary>
        /// Raw list read from the named object dictionary under SKAITOP2_ATASKAITA. OK_Click writes
        /// this same list object back, so it is the store the dialog's values must reach before
        /// saving.
        /// </summary>
        List<string> m_ataskaitaDuomenys;
        /// <summary>
        /// Bound view of the record. It is the DataContext, so bound controls read their starting
        /// values from it and updateSource pushes edits back into it.
        /// </summary>
        Ataskaita m_Ataskaita;
        /// <summary>
        /// Drawing database whose named object dictionary, block table, layout dictionary and
        /// Ltscale are read by the handlers below.
        /// </summary>
        Database m_acCurDb;
        /// <summary>
        /// Transaction supplied by the caller. Every GetObject in this dialog goes through it, so
        /// the dialog must only be used while it is open. Committing or aborting it is left to the
        /// caller.
        /// </summary>
        Transaction m_acTrans;

        /// <summary>
        /// The record is loaded and wrapped before DataContext is assigned, so the bindings see the
        /// stored values when the window first shows.
        /// </summary>
        public Dlg_Ataskaita(Transaction acTrans, Database acCurDb)
        {
            InitializeComponent();

            // Pack URI into this assembly's Resources/logo.ico, with the assembly name taken from
            // MyCommands.MyAssemblyName. The image is stored under the window resource key Logo.
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            Resources["Logo"] = bitmapImage;

            m_acCurDb = acCurDb;
            m_acTrans = acTrans;

            // The dictionary key here must stay identical to the one used in OK_Click, or saved
            // values will not be found the next time the dialog opens.
            m_ataskaitaDuomenys = MyExtensions.ReadDataFromNOD(acCurDb, acTrans, "SKAITOP2_ATASKAITA");
            // The list is passed by reference. OK_Click later stores m_ataskaitaDuomenys after
            // calling m_Ataskaita.Savybes_DuomenuSarasas, so whatever that call leaves in this
            // field is what gets saved.
            m_Ataskaita = new Ataskaita(ref m_ataskaitaDuomenys);
            DataContext = m_Ataskaita;
        }

        /// <summary>
        /// Copies only the Uzsakovas group: ten values read straight from the controls rather than
        /// from m_Ataskaita. Edits not yet pushed by the bindings are therefore included, and no
        /// updateSource call is needed.
        /// </summary>
        private void UzsakovasKopijuoti_Click(object sender, RoutedEventArgs e)
        {
            UzsakovasDuomenys uzsakovasDuomenys = new UzsakovasDuomenys();
            uzsakovasDuomenys.Pavadinimas = tbUzsakovasPavadinimas.Text;
            uzsakovasDuomenys.VadovoPareigos = cbUzsakovasVadovoPareigos.Text;
            uzsakovasDuomenys.VadovoVardasPavarde = tbUzsakovasVadovoVardasPavarde.Text;
            uzsakovasDuomenys.Kodas = tbUzsakovasKodas.Text;
            uzsakovasDuomenys.Adresas = tbUzsakovasAdresas.Text;
            uzsakovasDuomenys.ElPastas = tbUzsakovasElPastas.Text;
            uzsakovasDuomenys.Telefonas = tbUzsakovasTelefonas.Text;
            uzsakovasDuomenys.SudarymoVieta = tbUzsakovasSudarymoVieta.Text;
            uzsakovasDuomenys.YraImone = (bool)chbUzsakovasYraImone.IsChecked;
            uzsakovasDuomenys.TikrasisUzsakovas = cbUzsakovasTikrasisUzsakovas.Text;

            // Clear drops any earlier clipboard content, including data stored under
            // AtaskaitaDataFormat. After this copy, only the Uzsakovas paste finds data.
            Clipboard.Clear();
            Clipboard.SetData(UzsakovasDataFormat, uzsakovasDuomenys);
        }

        /// <summary>
        /// Does nothing unless the clipboard holds the Uzsakovas format. Values are written to the
        /// controls, not to m_Ataskaita, so they reach the record only through the bindings; OK and
        /// FillTables force that with updateSource.
        /// </summary>
        private void UzsakovasIklijuoti_Click(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsData(UzsakovasDataFormat))
            {
                UzsakovasDuomenys uzsakovasDuomenys = (UzsakovasDuomenys)Clipboard.GetData(UzsakovasDataFormat);

                tbUzsakovasPavadinimas.Text = uzsakovasDuomenys.Pavadinimas;
                cbUzsakovasVadovoPareigos.Text = uzsakovasDuomenys.VadovoPareigos;
                tbUzsakovasVadovoVardasPavarde.Text = uzsakovasDuomenys.VadovoVardasPavarde;
                tbUzsakovasKodas.Text = uzsakovasDuomenys.Kodas;
                tbUzsakovasAdresas.Text = uzsakovasDuomenys.Adresas;
                tbUzsakovasElPastas.Text = uzsakovasDuomenys.ElPastas;
                tbUzsakovasTelefonas.Text = uzsakovasDuomenys.Telefonas;
                tbUzsakovasSudarymoVieta.Text = uzsakovasDuomenys.SudarymoVieta;
                chbUzsakovasYraImone.IsChecked = uzsakovasDuomenys.YraImone;
                cbUzsakovasTikrasisUzsakovas.Text = uzsakovasDuomenys.TikrasisUzsakovas;
            }
        }

        /// <summary>
        /// Copies all three groups: the same ten Uzsakovas values, the Uzsakymas values and the
        /// Ataskaita values. As in the Uzsakovas copy, everything is read from the controls, so
        /// current unsaved edits travel with it.
        /// </summary>
        private void ViskaKopijuoti_Click(object sender, RoutedEventArgs e)
        {
            AtaskaitaDuomenys ataskaitaDuomenys = new AtaskaitaDuomenys();
            ataskaitaDuomenys.Pavadinimas = tbUzsakovasPavadinimas.Text;
            ataskaitaDuomenys.VadovoPareigos = cbUzsakovasVadovoPareigos.Text;
            ataskaitaDuomenys.VadovoVardasPavarde = tbUzsakovasVadovoVardasPavarde.Text;
            ataskaitaDuomenys.Kodas = tbUzsakovasKodas.Text;
            ataskaitaDuomenys.Adresas = tbUzsakovasAdresas.Text;
            ataskaitaDuomenys.ElPastas = tbUzsakovasElPastas.Text;
            ataskaitaDuomenys.Telefonas = tbUzsakovasTelefonas.Text;
            ataskaitaDuomenys.SudarymoVieta = tbUzsakovasSudarymoVieta.Text;
            ataskaitaDuomenys.YraImone = (bool)chbUzsakovasYraImone.IsChecked;
            ataskaitaDuomenys.TikrasisUzsakovas = cbUzsakovasTikrasisUzsakovas.Text;

            // DatePicker.Text is the formatted date string rather than a DateTime, so dates travel
            // through the clipboard as display text.
            ataskaitaDuomenys.UzsakymasData = dpUzsakymasData.Text;
            ataskaitaDuomenys.UzsakymasObjektoPavadinimas = tbUzsakymasObjektoPavadinimas.Text;
            ataskaitaDuomenys.UzsakymasObjektoAdresas = tbUzsakymasObjektoAdresas.Text;
            ataskaitaDuomenys.UzsakymasPlanoTipas = cbUzsakymasPlanoTipas.Text;
            ataskaitaDuomenys.UzsakymasKitaInformacija = tbUzsakymasKitaInformacija.Text;
            ataskaitaDuomenys.UzsakymasHVKP95 = tbUzsakymasHVKP95.Text;
            ataskaitaDuomenys.UzsakymasVVKP95KietuPavirsiu = tbUzsakymasVVKP95KietuPavirsiu.Text;
            ataskaitaDuomenys.UzsakymasVVKP95KituPavirsiu = tbUzsakymasVVKP95KituPavirsiu.Text;
            ataskaitaDuomenys.UzsakymasObjektaiDidesniuTiklsumu = tbUzsakymasObjektaiDidesniuTiklsumu.Text;
            ataskaitaDuomenys.UzsakymasTeritorija = cbUzsakymasTeritorija.Text;
            ataskaitaDuomenys.UzsakymasVamzdziai = tbUzsakymasVamzdziai.Text;
            ataskaitaDuomenys.UzsakymasSlegis = cbUzsakymasSlegis.Text;
            ataskaitaDuomenys.UzsakymasProfiliai = cbUzsakymasProfiliai.Text;
            ataskaitaDuomenys.UzsakymasRangovas = cbUzsakymasRangovas.Text;
            ataskaitaDuomenys.UzsakymasTinklaiKitiReikalavimai = cbUzsakymasTinklaiKitiReikalavimai.Text;

            ataskaitaDuomenys.AtaskaitaData = dpAtaskaitaData.Text;
            ataskaitaDuomenys.AtaskaitaPavadinimas = tbAtaskaitaPavadinimas.Text;
            ataskaitaDuomenys.AtaskaitaPlanoPavadinimas = cbAtaskaitaPlanoPavadininmas.Text;
            ataskaitaDuomenys.AtaskaitaZymuo = tbAtaskaitaZymuo.Text;
            ataskaitaDuomenys.AtaskaitaTIIISNr = tbAtaskaitaTIIISNr.Text;
            ataskaitaDuomenys.AtaskaitaMatavimuDataLaikas = tbAtaskaitaMatavimuDataLaikas.Text;
            ataskaitaDuomenys.AtaskaitaPanaudotiPunktai = cbAtaskaitaPanaudotiPunktai.Text;
            ataskaitaDuomenys.AtaskaitaIrengtasGeodezinisPagrindas = tbAtaskaitaIrengtasGeodezinisPagrindas.Text;
            ataskaitaDuomenys.AtaskaitaGeodezinioPagrindoKoordinates = tbAtaskaitaGeodezinioPagrindoKoordinates.Text;
            ataskaitaDuomenys.AtaskaitaPasiektasHVKP95 = tbAtaskaitaPasiektasHVKP95.Text;
            ataskaitaDuomenys.AtaskaitaPasiektasVVKP95 = tbAtaskaitaPasiektasVVKP95.Text;
            ataskaitaDuomenys.AtaskaitaStatybosLeidimoNr = tbAtaskaitaStatybosLeidimoNr.Text;
            ataskaitaDuomenys.AtaskaitaKitaTopoParengimoInfo = tbAtaskaitaKitaTopoParengimoInfo.Text;

            // Clearing first means this copy replaces any Uzsakovas-only data on the clipboard, so
            // the Uzsakovas paste button finds nothing afterwards.
            Clipboard.Clear();
            Clipboard.SetData(AtaskaitaDataFormat, ataskaitaDuomenys);
        }

        /// <summary>
        /// Mirror of ViskaKopijuoti_Click: each property filled there is written back here to the
        /// same control. A field added to AtaskaitaDuomenys needs a line in both handlers, or it
        /// will copy without pasting, or the reverse.
        /// </summary>
        private void ViskaIklijuoti_Click(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsData(AtaskaitaDataFormat))
            {
                AtaskaitaDuomenys ataskaitaDuomenys = (AtaskaitaDuomenys)Clipboard.GetData(AtaskaitaDataFormat);

                tbUzsakovasPavadinimas.Text = ataskaitaDuomenys.Pavadinimas;
                cbUzsakovasVadovoPareigos.Text = ataskaitaDuomenys.VadovoPareigos;
                tbUzsakovasVadovoVardasPavarde.Text = ataskaitaDuomenys.VadovoVardasPavarde;
                tbUzsakovasKodas.Text = ataskaitaDuomenys.Kodas;
                tbUzsakovasAdresas.Text = ataskaitaDuomenys.Adresas;
                tbUzsakovasElPastas.Text = ataskaitaDuomenys.ElPastas;
                tbUzsakovasTelefonas.Text = ataskaitaDuomenys.Telefonas;
                tbUzsakovasSudarymoVieta.Text = ataskaitaDuomenys.SudarymoVieta;
                chbUzsakovasYraImone.IsChecked = ataskaitaDuomenys.YraImone;
                cbUzsakovasTikrasisUzsakovas.Text = ataskaitaDuomenys.TikrasisUzsakovas;

                // Setting DatePicker.Text makes the picker parse the string back into its selected
                // date using the current culture. A string the picker cannot parse does not become
                // a selected date.
                dpUzsakymasData.Text = ataskaitaDuomenys.UzsakymasData;
                tbUzsakymasObjektoPavadinimas.Text = ataskaitaDuomenys.UzsakymasObjektoPavadinimas;
                tbUzsakymasObjektoAdresas.Text = ataskaitaDuomenys.UzsakymasObjektoAdresas;
                cbUzsakymasPlanoTipas.Text = ataskaitaDuomenys.UzsakymasPlanoTipas;
                tbUzsakymasKitaInformacija.Text = ataskaitaDuomenys.UzsakymasKitaInformacija;
                tbUzsakymasHVKP95.Text = ataskaitaDuomenys.UzsakymasHVKP95;
                tbUzsakymasVVKP95KietuPavirsiu.Text = ataskaitaDuomenys.UzsakymasVVKP95KietuPavirsiu;
                tbUzsakymasVVKP95KituPavirsiu.Text = ataskaitaDuomenys.UzsakymasVVKP95KituPavirsiu;
                tbUzsakymasObjektaiDidesniuTiklsumu.Text = ataskaitaDuomenys.UzsakymasObjektaiDidesniuTiklsumu;
                cbUzsakymasTeritorija.Text = ataskaitaDuomenys.UzsakymasTeritorija;
                tbUzsakymasVamzdziai.Text = ataskaitaDuomenys.UzsakymasVamzdziai;
                cbUzsakymasSlegis.Text = ataskaitaDuomenys.UzsakymasSlegis;
                cbUzsakymasProfiliai.Text = ataskaitaDuomenys.UzsakymasProfiliai;
                cbUzsakymasRangovas.Text = ataskaitaDuomenys.UzsakymasRangovas;
                cbUzsakymasTinklaiKitiReikalavimai.Text = ataskaitaDuomenys.UzsakymasTinklaiKitiReikalavimai;

                dpAtaskaitaData.Text = ataskaitaDuomenys.AtaskaitaData;
                tbAtaskaitaPavadinimas.Text = ataskaitaDuomenys.AtaskaitaPavadinimas;
                cbAtaskaitaPlanoPavadininmas.Text = ataskaitaDuomenys.AtaskaitaPlanoPavadinimas;
                tbAtaskaitaZymuo.Text = ataskaitaDuomenys.AtaskaitaZymuo;
                tbAtaskaitaTIIISNr.Text = ataskaitaDuomenys.AtaskaitaTIIISNr;
                tbAtaskaitaMatavimuDataLaikas.Text = ataskaitaDuomenys.AtaskaitaMatavimuDataLaikas;
                cbAtaskaitaPanaudotiPunktai.Text = ataskaitaDuomenys.AtaskaitaPanaudotiPunktai;
                tbAtaskaitaIrengtasGeodezinisPagrindas.Text = ataskaitaDuomenys.AtaskaitaIrengtasGeodezinisPagrindas;
                tbAtaskaitaGeodezinioPagrindoKoordinates.Text = ataskaitaDuomenys.AtaskaitaGeodezinioPagrindoKoordinates;
                tbAtaskaitaPasiektasHVKP95.Text = ataskaitaDuomenys.AtaskaitaPasiektasHVKP95;
                tbAtaskaitaPasiektasVVKP95.Text = ataskaitaDuomenys.AtaskaitaPasiektasVVKP95;
                tbAtaskaitaStatybosLeidimoNr.Text = ataskaitaDuomenys.AtaskaitaStatybosLeidimoNr;
                tbAtaskaitaKitaTopoParengimoInfo.Text = ataskaitaDuomenys.AtaskaitaKitaTopoParengimoInfo;
            }
        }

        /// <summary>
        /// Clipboard payload for the Uzsakovas group. The Serializable attribute lets the clipboard
        /// hold the object in serialized form under a custom format name.
        /// </summary>
        [Serializable]
        public class UzsakovasDuomenys
        {
            public string Pavadinimas { get; set; }
            public string VadovoPareigos { get; set; }
            public string VadovoVardasPavarde { get; set; }
            public string Kodas { get; set; }
            public string Adresas { get; set; }
            public string ElPastas { get; set; }
            public string Telefonas { get; set; }
            public string SudarymoVieta { get; set; }
            public bool YraImone { get; set; }
            public string TikrasisUzsakovas { get; set; }
        }

        /// <summary>
        /// Clipboard payload for the whole dialog. Its first ten properties repeat
        /// UzsakovasDuomenys, so one paste fills every group. Date fields hold DatePicker.Text
        /// strings.
        /// </summary>
        [Serializable]
        public class AtaskaitaDuomenys
        {
            public string Pavadinimas { get; set; }
            public string VadovoPareigos { get; set; }
            public string VadovoVardasPavarde { get; set; }
            public string Kodas { get; set; }
            public string Adresas { get; set; }
            public string ElPastas { get; set; }
            public string Telefonas { get; set; }
            public string SudarymoVieta { get; set; }
            public bool YraImone { get; set; }
            public string TikrasisUzsakovas { get; set; }

            public string UzsakymasData { get; set; }
            public string UzsakymasObjektoPavadinimas { get; set; }
            public string UzsakymasObjektoAdresas { get; set; }
            public string UzsakymasPlanoTipas { get; set; }
            public string UzsakymasKitaInformacija { get; set; }
            public string UzsakymasHVKP95 { get; set; }
            public string UzsakymasVVKP95KietuPavirsiu { get; set; }
            public string UzsakymasVVKP95KituPavirsiu { get; set; }
            public string UzsakymasObjektaiDidesniuTiklsumu { get; set; }
            public string UzsakymasTeritorija { get; set; }
            public string UzsakymasVamzdziai { get; set; }
            public string UzsakymasSlegis { get; set; }
            public string UzsakymasProfiliai { get; set; }
            public string UzsakymasRangovas { get; set; }
            public string UzsakymasTinklaiKitiReikalavimai { get; set; }

            public string AtaskaitaData { get; set; }
            public string AtaskaitaPavadinimas { get; set; }
            public string AtaskaitaPlanoPavadinimas { get; set; }
            public string AtaskaitaZymuo { get; set; }
            public string AtaskaitaTIIISNr { get; set; }
            public string AtaskaitaMatavimuDataLaikas { get; set; }
            public string AtaskaitaPanaudotiPunktai { get; set; }
            public string AtaskaitaIrengtasGeodezinisPagrindas { get; set; }
            public string AtaskaitaGeodezinioPagrindoKoordinates { get; set; }
            public string AtaskaitaPasiektasHVKP95 { get; set; }
            public string AtaskaitaPasiektasVVKP95 { get; set; }
            public string AtaskaitaStatybosLeidimoNr { get; set; }
            public string AtaskaitaKitaTopoParengimoInfo { get; set; }
        }

        /// <summary>
        /// Custom clipboard format names. Each paste handler looks only for its own name, so a
        /// group copy never pastes through the other button.
        /// </summary>
        private const string UzsakovasDataFormat = "Skaitop2UzsakovasData";
        private const string AtaskaitaDataFormat = "Skaitop2AtaskaitaData";

        /// <summary>
        /// IsMatch succeeds when at least one digit appears anywhere in the tested text.
        /// </summary>
        private static readonly Regex regexPositiveIntegerNumber = new Regex("[0-9]"); //regex that matches allowed text

        /// <summary>
        /// Puts a sample text into the TextBox the context menu was opened on, found through the
        /// menu's PlacementTarget. The handler therefore only works from a context menu attached to
        /// a TextBox. The box's Name chooses the sample; any other box is left unchanged.
        /// </summary>
        private void IkeltiPavyzdi_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            ContextMenu ContextMenuX = (ContextMenu)menuItem.Parent;
            TextBox textBox = (TextBox)ContextMenuX.PlacementTarget;

            if (textBox.Name == "tbAtaskaitaIrengtasGeodezinisPagrindas")
            {
                textBox.Text = "pastovūs taškai Nr. 1, 2, 4 įtvirtinti metaliniais strypais, laikinas taškas Nr. 3 įtvirtintas mediniu kuokiuku su įkalta vinimi. Geodezinio pagrindo taškų Nr. 1 – 3 padėtis nustatyta GPNS metodu, matuota 3-jose LitPos RTKNet prisijungimo sesijose, vienoje sesijoje atliekant mažiausiai 3 matavimus, galutinės geodezinio pagrindo taškų padėties koordinatės apskaičiuotos taikant svorinio vidurkio formulę. Geodezinio pagrindo taško Nr. 4 padėtis nustatyta naudojant kabantį (ištęstą, uždarą) geodezinį ėjimą nuo geodezinio pagrindo taškų Nr. 1, 3. Geodezinio pagrindo taškų Nr. 1 – 3 altitudės patikslintos uždaru geometrinio niveliavimo ėjimu";
            }
            else if (textBox.Name == "tbAtaskaitaMatavimuDataLaikas")
            {
                // Today's date in the current culture's short format, followed by a fixed hours
                // range.
                textBox.Text = DateTime.Today.ToShortDateString() + ", 8:00–17:00";
            }
        }

        /// <summary>
        /// Saving runs in a fixed order: updateSource pushes every listed control into m_Ataskaita,
        /// then Savybes_DuomenuSarasas is called on it, and the list is written to the dictionary
        /// last. Reordering these steps would write the list before the edits reach it.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            updateSource();
            m_Ataskaita.Savybes_DuomenuSarasas();
            MyExtensions.WriteDataToNOD(m_acCurDb, m_acTrans, "SKAITOP2_ATASKAITA", m_ataskaitaDuomenys);

            this.Close();
        }

        /// <summary>
        /// Closes without writing to the dictionary. Values already pushed into m_Ataskaita by
        /// bindings are therefore not stored in the drawing.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Wired to PreviewTextInput, which runs before typed text is inserted; marking the event
        /// handled discards the text. For example, typing 7 matches and is inserted, while typing a
        /// comma contains no digit and is dropped.
        /// </summary>
        private void PreviewTextInputPositiveIntegerNumber(object sender, TextCompositionEventArgs e)
        {
            if (!regexPositiveIntegerNumber.IsMatch(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// Maps the selected plan type to a PlanoTipai row with Id = SelectedIndex + 1, so the
        /// combo's item order must match the table's Ids. For example, index 2 looks up Id 3,
        /// copies the Pavadinimas of its Ataskaitos row into tbAtaskaitaPavadinimas, and calls
        /// GeneruokGalimusPlanoPavadinimus(3). A cleared selection (-1), or an Id with no row,
        /// changes nothing.
        /// </summary>
        private void CbUzsakymasPlanoTipas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbo = sender as ComboBox;

            int i = cbo.SelectedIndex;//0–2
            if (i >= 0)
            {
                i += 1;//1–3
                SkaiTopasDataSet.PlanoTipai_Row pt = MyCommands.DataSet.PlanoTipai.FindById(i);
                if (pt != null)
                {
                    string ataskaitos_Pavadinimas = MyCommands.DataSet.Ataskaitos.FindById(pt.Ataskaitos_ID).Pavadinimas;
                    tbAtaskaitaPavadinimas.Text = ataskaitos_Pavadinimas;

                    // Receives the 1-based Id, not the combo index.
                    m_Ataskaita.GeneruokGalimusPlanoPavadinimus(i);
                }
            }
        }

        /// <summary>
        /// Fills the three tolerance boxes from the selected class letter. For example, choosing C
        /// sets 50, 25 and 50. Any string item other than A to D clears all three boxes, and a null
        /// or non-string selection leaves them as they were.
        /// </summary>
        private void TiklsumoKlases_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbo = sender as ComboBox;
            string klase = cbo.SelectedItem as string;

            if (klase != null)
            {
                switch (klase)
                {
                    case "A":
                        tbUzsakymasHVKP95.Text = "10";
                        tbUzsakymasVVKP95KietuPavirsiu.Text = "10";
                        tbUzsakymasVVKP95KituPavirsiu.Text = "20";
                        break;

                    case "B":
                        tbUzsakymasHVKP95.Text = "20";
                        tbUzsakymasVVKP95KietuPavirsiu.Text = "10";
                        tbUzsakymasVVKP95KituPavirsiu.Text = "20";
                        break;

                    case "C":
                        tbUzsakymasHVKP95.Text = "50";
                        tbUzsakymasVVKP95KietuPavirsiu.Text = "25";
                        tbUzsakymasVVKP95KituPavirsiu.Text = "50";
                        break;

                    case "D":
                        tbUzsakymasHVKP95.Text = "80";
                        tbUzsakymasVVKP95KietuPavirsiu.Text = "80";
                        tbUzsakymasVVKP95KituPavirsiu.Text = "100";
                        break;
                    default:
                        tbUzsakymasHVKP95.Text = "";
                        tbUzsakymasVVKP95KietuPavirsiu.Text = "";
                        tbUzsakymasVVKP95KituPavirsiu.Text = "";
                        break;
                }
            }
        }

        /// <summary>
        /// Makes each listed binding write its control's current value into m_Ataskaita now,
        /// instead of waiting for the binding's own update moment. Each listed control must carry a
        /// binding on the named property, and controls not listed here are not pushed. Date pickers
        /// push SelectedDate, while the clipboard handlers use their Text.
        /// </summary>
        private void updateSource()
        {
            BindingExpression be = tbAtaskaitaGeodezinioPagrindoKoordinates.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbAtaskaitaIrengtasGeodezinisPagrindas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbAtaskaitaKitaTopoParengimoInfo.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbAtaskaitaPasiektasHVKP95.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbAtaskaitaPasiektasVVKP95.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbAtaskaitaPavadinimas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbAtaskaitaStatybosLeidimoNr.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbAtaskaitaTIIISNr.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbAtaskaitaZymuo.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbAtaskaitaMatavimuDataLaikas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = cbAtaskaitaPanaudotiPunktai.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = cbAtaskaitaPlanoPavadininmas.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = dpAtaskaitaData.GetBindingExpression(DatePicker.SelectedDateProperty);
            be.UpdateSource();

            be = tbUzsakovasAdresas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakovasElPastas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakovasKodas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakovasPavadinimas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakovasSudarymoVieta.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakovasTelefonas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakovasVadovoVardasPavarde.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = cbUzsakovasVadovoPareigos.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = chbUzsakovasYraImone.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();

            be = cbUzsakovasTikrasisUzsakovas.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakymasHVKP95.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakymasKitaInformacija.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakymasObjektaiDidesniuTiklsumu.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakymasObjektoAdresas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakymasObjektoPavadinimas.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = cbUzsakymasRangovas.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakymasVamzdziai.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakymasVVKP95KietuPavirsiu.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = tbUzsakymasVVKP95KituPavirsiu.GetBindingExpression(TextBox.TextProperty);
            be.UpdateSource();

            be = cbUzsakymasPlanoTipas.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = cbUzsakymasProfiliai.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = cbUzsakymasSlegis.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = cbUzsakymasTeritorija.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = cbUzsakymasTinklaiKitiReikalavimai.GetBindingExpression(ComboBox.TextProperty);
            be.UpdateSource();

            be = dpUzsakymasData.GetBindingExpression(DatePicker.SelectedDateProperty);
            be.UpdateSource();
        }
                
        /// <summary>
        /// Collects geodetic point blocks from model space and writes their numbers and coordinates
        /// as one line of text into tbAtaskaitaGeodezinioPagrindoKoordinates. Only block references
        /// with origin name 1108, 1107, 1202 or 1203 that have both a Numeris and an Altitude
        /// attribute take part.
        /// </summary>
        private void IkeltGPkoordinates_Click(object sender, RoutedEventArgs e)
        {
            BlockTable acBlkTbl = m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord acBlkTblRec = m_acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

            // Points are kept in two lists so that numeric Numeris values sort as integers and all
            // others sort as strings.
            List<GeodezinioPagrindoTaskas_StringNumber> geodPgrTaskai_stringNumber = new List<GeodezinioPagrindoTaskas_StringNumber>();
            List<GeodezinioPagrindoTaskas_IntNumber> geodPgrTaskai_intNumber = new List<GeodezinioPagrindoTaskas_IntNumber>();

            string geodPgrTaskaiTekstas = "";

            foreach (ObjectId acObjID in acBlkTblRec)
            {
                // Checking DxfName on the ObjectId avoids opening entities that are not block
                // references.
                if (acObjID.ObjectClass.DxfName == "INSERT")
                {
                    BlockReference br = (BlockReference)m_acTrans.GetObject(acObjID, OpenMode.ForRead);
                    if (br.OriginName() == "1108" || br.OriginName() == "1107" || br.OriginName() == "1202" || br.OriginName() == "1203")
                    {
                        Dictionary<string, string> attribValues = br.GetAllAttribRefValues(m_acTrans);

                        string Numeris = "";
                        string Altitude = "";
                        if (attribValues.ContainsKey("Numeris"))
                        {
                            Numeris = attribValues["Numeris"];
                        }

                        if (attribValues.ContainsKey("Altitude"))
                        {
                            Altitude = attribValues["Altitude"];
                        }

                        // A block missing either attribute, or with an empty value in either, is
                        // skipped.
                        if (Numeris.Length > 0 && Altitude.Length > 0)
                        {
                            if (MyExtensions.IsNumeric(Numeris))
                            {
                                bool res;
                                int iNumeris = MyExtensions.ToMyInteger(Numeris, out res);

                                // The altitude is kept exactly as the attribute text, while the
                                // block's Y and X positions are formatted through
                                // MyExtensions.AsString.
                                GeodezinioPagrindoTaskas_IntNumber taskas = new GeodezinioPagrindoTaskas_IntNumber(iNumeris, MyExtensions.AsString(br.Position.Y, 2),
                                                                                                                  MyExtensions.AsString(br.Position.X, 2), Altitude);
                                geodPgrTaskai_intNumber.Add(taskas);
                            }
                            else
                            {
                                GeodezinioPagrindoTaskas_StringNumber taskas = new GeodezinioPagrindoTaskas_StringNumber(Numeris, MyExtensions.AsString(br.Position.Y, 2),
                                                                                                                         MyExtensions.AsString(br.Position.X, 2), Altitude);
                                geodPgrTaskai_stringNumber.Add(taskas);
                            }
                        }
                    }
                }
            }

            // Sorting by integer avoids string order. For example, numbers 10, 2 and 3 come out as
            // 2, 3, 10 rather than 10, 2, 3.
            geodPgrTaskai_intNumber.Sort(delegate (GeodezinioPagrindoTaskas_IntNumber x, GeodezinioPagrindoTaskas_IntNumber y)
            {
                return x.Numeris.CompareTo(y.Numeris);
            });

            // Non-numeric numbers are ordered with string.CompareTo, which compares using the
            // current culture.
            geodPgrTaskai_stringNumber.Sort(delegate (GeodezinioPagrindoTaskas_StringNumber x, GeodezinioPagrindoTaskas_StringNumber y)
            {
                return x.Numeris.CompareTo(y.Numeris);
            });

            // The merged list holds every numeric point first, in numeric order, followed by the
            // non-numeric ones. For example, Numeris values 10, A and 2 end up as 2, 10, A.
            List<GeodezinioPagrindoTaskas_StringNumber> geodPgrTaskai = new List<GeodezinioPagrindoTaskas_StringNumber>();

            foreach (GeodezinioPagrindoTaskas_IntNumber intNumber in geodPgrTaskai_intNumber)
            {
                geodPgrTaskai.Add(new GeodezinioPagrindoTaskas_StringNumber(intNumber.Numeris.ToString(), intNumber.X, intNumber.Y, intNumber.H));
            }

            geodPgrTaskai.AddRange(geodPgrTaskai_stringNumber);

            // With no qualifying point, the text box keeps its previous text. Otherwise entries
            // are joined with ", " as in "Nr. 2 X=.. Y=.. H=.., Nr. 10 X=..".
            int iCount = geodPgrTaskai.Count;
            if (iCount > 0)
            {
                for (int i = 0; i < iCount; i++)
                {
                    string geodPgrTaskaiTekstui = "Nr. " + geodPgrTaskai[i].Numeris + " X=" + geodPgrTaskai[i].X + " Y=" + geodPgrTaskai[i].Y + " H=" + geodPgrTaskai[i].H;
                    if (i == 0)
                    {
                        geodPgrTaskaiTekstas = geodPgrTaskaiTekstui;
                    }
                    else
                    {
                        geodPgrTaskaiTekstas += ", " + geodPgrTaskaiTekstui;
                    }
                }
                tbAtaskaitaGeodezinioPagrindoKoordinates.Text = geodPgrTaskaiTekstas;
            }

            // The two tables were opened through m_acTrans only for reading. The transaction
            // itself stays open for the caller.
            acBlkTblRec.Dispose();
            acBlkTbl.Dispose();
        }

        /// <summary>
        /// Builds a per-day time range text from the date and time attributes of measurement-point
        /// blocks the user picks in the drawing. StartUserInteraction passes control to the editor
        /// while the dialog waits. Leaving the using block returns control to the dialog, whether
        /// the selection ends normally or is cancelled.
        /// </summary>
        private void IkeltMatavimuDataLaika_Click(object sender, RoutedEventArgs e)
        {
            Editor editor = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            using (editor.StartUserInteraction(this))
            {
                TypedValue[] tvs = new TypedValue[1];
                // First prompt: a single block reference of any kind. It is used only to learn the
                // origin name of the point block.
                tvs.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                SelectionFilter filter = new SelectionFilter(tvs);

                PromptSelectionOptions opts = new PromptSelectionOptions();
                opts.MessageForAdding = "\nParink matavimo taško bloką jo pavadinimo identifikavimui: ";
                opts.SingleOnly = true;

                PromptSelectionResult selectionResult = editor.GetSelection(opts, filter);
                if (selectionResult.Status == PromptStatus.OK)
                {
                    BlockReference br = (BlockReference)m_acTrans.GetObject(selectionResult.Value[0].ObjectId, OpenMode.ForRead);
                    string originName = MyExtensions.OriginName(br);

                    TypedValue[] tvs1 = new TypedValue[4];
                    tvs1.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                    tvs1.SetValue(new TypedValue((int)DxfCode.Start, "Insert"), 1);
                    // The name filter accepts the origin name, or any name starting with a literal
                    // *U (the backtick escapes the asterisk). References to anonymous blocks are
                    // therefore offered too, and the loop narrows them down.
                    tvs1.SetValue(new TypedValue((int)DxfCode.BlockName, originName + ",`*U*"), 2);
                    tvs1.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                    SelectionFilter filter1 = new SelectionFilter(tvs1);

                    PromptSelectionOptions opts1 = new PromptSelectionOptions();
                    opts1.MessageForAdding = "\nParink matavimų taškų blokus datos ir laiko ataskaitai (įvesk \"ALL\" visiems): ";

                    PromptSelectionResult selectionResult1 = editor.GetSelection(opts1, filter1);
                    if (selectionResult1.Status == PromptStatus.OK)
                    {
                        List<DateTime> dates = new List<DateTime>();
                        List<string> dataIds = new List<string>() { "DATA", "DATE" };
                        List<string> laikasIds = new List<string>() { "LAIKAS", "TIME" };

                        foreach (SelectedObject selectedObject in selectionResult1.Value)
                        {
                            ObjectId insertId = selectedObject.ObjectId;
                            BlockReference insertRef = (BlockReference)m_acTrans.GetObject(insertId, OpenMode.ForRead);
                            // Anonymous references pass the filter whatever block they come from,
                            // so each one is checked against the picked origin name here.
                            if (MyExtensions.OriginName(insertRef) != originName) { continue; }
                            Dictionary<string, string> attribValues = insertRef.GetAllAttribRefValues(m_acTrans);

                            // Two attribute name pairs are tried by matching list indexes: DATA
                            // with LAIKAS, and DATE with TIME. A block holding both pairs adds two
                            // readings. A joined text that DateTime.TryParse cannot read in the
                            // current culture is dropped.
                            for (int j = 0; j < dataIds.Count; j++)
                            {
                                if (attribValues.ContainsKey(dataIds[j]) && attribValues.ContainsKey(laikasIds[j]))
                                {
                                    string matavimoDataLaikas = attribValues[dataIds[j]] + " " + attribValues[laikasIds[j]];
                                    DateTime test;
                                    bool success = DateTime.TryParse(matavimoDataLaikas, out test);
                                    if (success)
                                    {
                                        dates.Add(test);
                                    }
                                }
                            }
                        }

                        // Readings are grouped by day under a yyyy-MM-dd key. SortedDictionary
                        // orders these strings, and for this fixed-width format that order is also
                        // date order.
                        SortedDictionary<string, List<DateTime> > sortedDates = new SortedDictionary<string,List<DateTime>>();

                        foreach (var date in dates)
                        {
                            string key = date.ToString("yyyy-MM-dd");
                            if (sortedDates.ContainsKey(key))
                            {
                                sortedDates[key].Add(date);
                            }
                            else
                            {
                                sortedDates.Add(key, new List<DateTime>() { date });
                            }
                        }

                        string matavimoDataLaikaTekstas = "";
                        int i = 0;
                        foreach (var dateKey in sortedDates.Keys)
                        {
                            // Within a day, only the earliest and latest times are used. For
                            // example, readings at 12:30, 08:10 and 09:05 give "day, 08:10–12:30",
                            // and a day with one reading at 08:10 gives "day, 08:10–08:10".
                            var sortedTime = sortedDates[dateKey].OrderBy(x => x.TimeOfDay).ToList();
                            i += 1;
                            
                            string matavimoLaikas = sortedTime[0].ToString("HH:mm");
                            string matavimoLaikas1 = matavimoLaikas;
                            if (sortedTime.Count > 1)
                            {
                                matavimoLaikas1 = sortedTime[sortedTime.Count - 1].ToString("HH:mm");
                            }

                            // The first day starts the text; each later day is appended after ";
                            // ".
                            if (i == 1)
                            {
                                matavimoDataLaikaTekstas = dateKey + ", " + matavimoLaikas + "–" + matavimoLaikas1;
                            }
                            else
                            {
                                matavimoDataLaikaTekstas += "; " + dateKey + ", " + matavimoLaikas + "–" + matavimoLaikas1;
                            }
                        }
                        // If no reading parsed, the text box keeps its previous value.
                        if (matavimoDataLaikaTekstas.Length > 0)
                        {
                            tbAtaskaitaMatavimuDataLaikas.Text = matavimoDataLaikaTekstas;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes report values into tables on every layout, choosing what to write by each table's
        /// style name. updateSource runs first so that m_Ataskaita holds the dialog's current
        /// values. Details about the performer come from MyCommands.MyActivityDetails instead. n
        /// counts only the Titulinis, Uzsakymas, Aiskinamasis3 (14 or more rows) and PlanoLentele
        /// branches, and the count is shown at the end.
        /// </summary>
        private void FillTables_Click(object sender, RoutedEventArgs e)
        {
            updateSource();
            
            // The layout dictionary holds every layout, including Model, so the block record
            // behind each one is scanned.
            DBDictionary layoutDict = m_acTrans.GetObject(m_acCurDb.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
            int n = 0;

            // Branches on MyActivityDetails.YraImone. True puts "kodas: " before the Kodas value;
            // false puts "individualios veiklos pažymos Nr.: " before the same value. Both
            // versions then add address, email and phone.
            string uzsakovasKvalifikacija = "";
            if (MyCommands.MyActivityDetails.YraImone)
            {
                uzsakovasKvalifikacija = "kodas: " + MyCommands.MyActivityDetails.Kodas
                                       + ", adresas: " + MyCommands.MyActivityDetails.Adresas
                                       + ", el. paštas: " + MyCommands.MyActivityDetails.ElPastas
                                       + ", telefonas: " + MyCommands.MyActivityDetails.Telefonas;
            }
            else
            {
                uzsakovasKvalifikacija = "individualios veiklos pažymos Nr.: " + MyCommands.MyActivityDetails.Kodas
                                       + ", adresas: " + MyCommands.MyActivityDetails.Adresas
                                       + ", el. paštas: " + MyCommands.MyActivityDetails.ElPastas
                                       + ", telefonas: " + MyCommands.MyActivityDetails.Telefonas;
            }

            // Both texts stay "–" unless all three tolerance fields are non-empty. The table
            // version separates lines with \P, the MText paragraph break, while the _Aiskinamojo
            // version stays on one line using "; ".
            string klaidosLeistinosRiba = "–";
            string klaidosLeistinosRiba_Aiskinamojo = "–";

            if (m_Ataskaita.UzsakymasHVKP95.Length > 0 && m_Ataskaita.UzsakymasVVKP95KietuPavirsiu.Length > 0 && m_Ataskaita.UzsakymasVVKP95KituPavirsiu.Length > 0)
            {
                klaidosLeistinosRiba = "Horizontalios tvirtų kontūrų – " + m_Ataskaita.UzsakymasHVKP95 + " cm;\\P"
                                     + "Vertikalios kietų paviršių – " + m_Ataskaita.UzsakymasVVKP95KietuPavirsiu + " cm;\\P"
                                     + "Vertikalios kitų paviršių – " + m_Ataskaita.UzsakymasVVKP95KituPavirsiu + " cm.";

                klaidosLeistinosRiba_Aiskinamojo = "horizontalios tvirtų kontūrų – " + m_Ataskaita.UzsakymasHVKP95 + " cm; "
                                                 + "vertikalios kietų paviršių – " + m_Ataskaita.UzsakymasVVKP95KietuPavirsiu + " cm; "
                                                 + "vertikalios kitų paviršių – " + m_Ataskaita.UzsakymasVVKP95KituPavirsiu + " cm.";
            }

            // These "–" defaults remain when MyActivityDetails.Specialistai is empty.
            string specialistas = "–";
            string specialistoPazymejimas = "–";
            string specialistai = "–";



            // The first specialist supplies specialistas and specialistoPazymejimas. Every
            // specialist, the first included, is added to specialistai as "Pareigos VardasPavarde
            // – AtliktiDarbai", separated by ", ".
            int i = 0;
            foreach (var specialistas1 in MyCommands.MyActivityDetails.Specialistai)
            {
                i += 1;
                if (i == 1)
                {
                    specialistai = specialistas1.Pareigos + " " + specialistas1.VardasPavarde + " – " + specialistas1.AtliktiDarbai;
                    specialistas = specialistas1.VardasPavarde;
                    specialistoPazymejimas = specialistas1.KvalPazNr;
                }
                else
                {
                    specialistai += ", " + specialistas1.Pareigos + " " + specialistas1.VardasPavarde + " – " + specialistas1.AtliktiDarbai;
                }
            }

            foreach (DBDictionaryEntry entry in layoutDict)
            {
                Layout layout = m_acTrans.GetObject(entry.Value, OpenMode.ForRead) as Layout;
                // Tables are opened read-only and upgraded to write only when their style matches
                // a branch below.
                BlockTableRecord b = m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite) as BlockTableRecord;

                foreach (ObjectId id in b)
                {
                    // ACAD_TABLE is the DXF class name of table entities; other entities are
                    // skipped without being opened.
                    if (id.ObjectClass.DxfName == "ACAD_TABLE")
                    {
                        Table t = m_acTrans.GetObject(id, OpenMode.ForRead) as Table;
                        TableStyle ts = m_acTrans.GetObject(t.TableStyle, OpenMode.ForRead) as TableStyle;
                        // Each branch checks a minimum row count before writing, so cell indexes
                        // stay inside the table. A table with a matching style but fewer rows is
                        // left unchanged.
                        if (ts.Name == "SkaiTopas_Titulinis" && t.Rows.Count >= 11)
                        {
                            t.UpgradeOpen();
                            t.Cells[0, 0].TextString = MyCommands.MyActivityDetails.Pavadinimas;

                            t.Cells[1, 0].TextString = uzsakovasKvalifikacija;

                            t.Cells[3, 1].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
                            // \fTimes New Roman|b1; is an MText inline code that switches the
                            // cell's text to Times New Roman bold.
                            t.Cells[5, 0].TextString = "\\fTimes New Roman|b1;" + m_Ataskaita.AtaskaitaPavadinimas;
                            t.Cells[7, 1].TextString = m_Ataskaita.UzsakymasPlanoTipas;
                            t.Cells[8, 1].TextString = m_Ataskaita.AtaskaitaZymuo;
                            t.Cells[10, 2].TextString = m_Ataskaita.AtaskaitaTIIISNr;
                            n++;
                        }

                        if (ts.Name == "SkaiTopas_Uzsakymas" && t.Rows.Count >= 27)
                        {
                            t.UpgradeOpen();
             
                            // For a company customer, row 0 gets the company name and row 1 its
                            // code and contacts. Otherwise row 0 gets the person's name and row 1
                            // leaves out the code.
                            if (m_Ataskaita.UzsakovasYraImone)
                            {
                                t.Cells[0, 0].TextString = m_Ataskaita.UzsakovasPavadinimas;
                               
                                t.Cells[1, 0].TextString = "kodas: " + m_Ataskaita.UzsakovasKodas
                                                         + ", adresas: " + m_Ataskaita.UzsakovasAdresas
                                                         + ", el. paštas: " + m_Ataskaita.UzsakovasElPastas
                                                         + ", telefonas: " + m_Ataskaita.UzsakovasTelefonas; 
                            }
                            else
                            {
                                t.Cells[0, 0].TextString = m_Ataskaita.UzsakovasVadovoVardasPavarde;

                                t.Cells[1, 0].TextString = "adresas: " + m_Ataskaita.UzsakovasAdresas
                                                         + ", el. paštas: " + m_Ataskaita.UzsakovasElPastas
                                                         + ", telefonas: " + m_Ataskaita.UzsakovasTelefonas; 
                             }

                            // Only this cell's text height is set here; the other cells keep
                            // whatever height the table already has.
                            t.Cells[1, 0].TextHeight = 2;

                            if (MyCommands.MyActivityDetails.YraImone)
                            {
                                // For a company performer, the position from
                                // VadovoPareigosNaudininkas is appended after the name; otherwise
                                // only PavadinimasKilmininkas is used.
                                t.Cells[3, 0].TextString = MyCommands.MyActivityDetails.PavadinimasKilmininkas
                                                           + " " + MyCommands.MyActivityDetails.VadovoPareigosNaudininkas;
                            }
                            else
                            {
                                t.Cells[3, 0].TextString = MyCommands.MyActivityDetails.PavadinimasKilmininkas;
                            }

                            // UzsakymasData is a DateTime on m_Ataskaita, written in the current
                            // culture's short date format.
                            t.Cells[7, 0].TextString = m_Ataskaita.UzsakymasData.ToShortDateString();
                            t.Cells[8, 0].TextString = m_Ataskaita.UzsakovasSudarymoVieta;
                            t.Cells[11, 1].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
                            t.Cells[12, 1].TextString = m_Ataskaita.UzsakymasObjektoAdresas;
                            t.Cells[13, 1].TextString = m_Ataskaita.UzsakymasPlanoTipas;
                            t.Cells[14, 1].TextString = m_Ataskaita.UzsakymasKitaInformacija;

                            t.Cells[16, 1].TextString = klaidosLeistinosRiba;
                            t.Cells[17, 1].TextString = m_Ataskaita.UzsakymasObjektaiDidesniuTiklsumu;
                            t.Cells[18, 1].TextString = m_Ataskaita.UzsakymasTeritorija;
                            t.Cells[20, 1].TextString = m_Ataskaita.UzsakymasVamzdziai;
                            t.Cells[21, 1].TextString = m_Ataskaita.UzsakymasSlegis;
                            t.Cells[22, 1].TextString = m_Ataskaita.UzsakymasProfiliai;
                            t.Cells[23, 1].TextString = m_Ataskaita.UzsakymasRangovas;
                            t.Cells[24, 1].TextString = m_Ataskaita.UzsakymasTinklaiKitiReikalavimai;

                            // A run of spaces that leaves room between the position and the name
                            // on the company signature line.
                            string paraso = "                         ";

                            if (m_Ataskaita.UzsakovasYraImone)
                            {
                                t.Cells[26, 0].TextString = m_Ataskaita.UzsakovasPavadinimas
                                                            + " " + m_Ataskaita.UzsakovasVadovoPareigos + paraso
                                                            + m_Ataskaita.UzsakovasVadovoVardasPavarde;
                            }
                            else
                            {
                                t.Cells[26, 0].TextString = m_Ataskaita.UzsakovasVadovoVardasPavarde;
                            }
                            n++;
                        }

                        // UpgradeOpen runs for every table of this style, even one too short to
                        // fill. Rows 1–13 are filled only when the table has at least 14 rows, and
                        // rows 15–21 only when it has at least 22.
                        if (ts.Name == "SkaiTopas_Aiskinamasis3")
                        {
                            t.UpgradeOpen();
                            if (t.Rows.Count >= 14)
                            {
                                t.Cells[1, 1].TextString = m_Ataskaita.AtaskaitaMatavimuDataLaikas;

                                t.Cells[3, 1].TextString = MyCommands.MyActivityDetails.Pavadinimas + ", " + uzsakovasKvalifikacija;
                                t.Cells[5, 1].TextString = specialistai;
                                t.Cells[7, 1].TextString = m_Ataskaita.AtaskaitaPanaudotiPunktai;
                                t.Cells[9, 1].TextString = MyCommands.MyActivityDetails.GeodeziniaiInstrumentai;

                                string pasiektasHVKP95 = "–";
                                // The achieved accuracy text needs both values. If either is
                                // empty, the cell gets "–".
                                if (m_Ataskaita.AtaskaitaPasiektasHVKP95.Length > 0 && m_Ataskaita.AtaskaitaPasiektasVVKP95.Length > 0)
                                {
                                    pasiektasHVKP95 = "horizontalios padėties – " + m_Ataskaita.AtaskaitaPasiektasHVKP95
                                                    + ", vertikalios padėties – " + m_Ataskaita.AtaskaitaPasiektasVVKP95;
                                }
                                t.Cells[11, 1].TextString = pasiektasHVKP95;

                                t.Cells[13, 1].TextString = m_Ataskaita.UzsakovasTikrasisUzsakovas;
                                n++;
                            }

                            if (t.Rows.Count >= 22)
                            {
                                t.Cells[15, 1].TextString = klaidosLeistinosRiba_Aiskinamojo;
                                t.Cells[17, 1].TextString = m_Ataskaita.UzsakymasObjektaiDidesniuTiklsumu;
                                t.Cells[19, 1].TextString = m_Ataskaita.AtaskaitaStatybosLeidimoNr;
                                t.Cells[21, 1].TextString = m_Ataskaita.AtaskaitaKitaTopoParengimoInfo;
                            }
                        }

                        // These two styles get the same cells and content. They are not counted in
                        // n.
                        if (ts.Name == "SkaiTopas_AiskinamojoLentele" || ts.Name == "SkaiTopas_GeoPagrindoLentele")
                        {
                            if (t.Rows.Count >= 4)
                            {
                                // \P starts a new paragraph inside the cell's MText, so the three
                                // items print on separate lines.
                                string planoInformacija = " Objektas: " + m_Ataskaita.UzsakymasObjektoPavadinimas
                                                        + "\\P TIIIS prašymo Nr.: " + m_Ataskaita.AtaskaitaTIIISNr
                                                        + "\\P Plano tipas: " + m_Ataskaita.UzsakymasPlanoTipas;

                                t.UpgradeOpen();

                                t.Cells[0, 0].TextString = "\\fTimes New Roman|b1;" + MyCommands.MyActivityDetails.Pavadinimas;
                                t.Cells[1, 4].TextString = planoInformacija;
                                t.Cells[2, 0].TextString = specialistoPazymejimas;
                                t.Cells[2, 1].TextString = specialistas;
                                t.Cells[2, 3].TextString = m_Ataskaita.AtaskaitaData.ToShortDateString();
                            }
                        }

                        // Fills in the geodetic base description and the coordinate text, whether
                        // built by IkeltGPkoordinates_Click or typed by hand. Not counted in n.
                        if (ts.Name == "SkaiTopas_GeoPagrindas" && t.Rows.Count >= 4)
                        {
                            t.UpgradeOpen();

                            t.Cells[1, 1].TextString = m_Ataskaita.AtaskaitaIrengtasGeodezinisPagrindas;
                            t.Cells[3, 1].TextString = m_Ataskaita.AtaskaitaGeodezinioPagrindoKoordinates;
                        }

                        if (ts.Name == "SkaiTopas_PlanoPavadinimas" && t.Rows.Count >= 1)
                        {
                            t.UpgradeOpen();

                            // The scale is Ltscale times 1000, written with no decimals. For
                            // example, Ltscale 0.5 gives " M 1:500". Not counted in n.
                            t.Cells[0, 0].TextString = "\\fTimes New Roman|b1;" + m_Ataskaita.AtaskaitaPlanoPavadinimas
                                                     + " M 1:" + MyExtensions.AsString(m_acCurDb.Ltscale*1000, 0);
                        }

                        if (ts.Name == "SkaiTopas_PlanoLentele" && t.Rows.Count >= 8)
                        {
                            t.UpgradeOpen();

                            t.Cells[0, 2].TextString = m_Ataskaita.AtaskaitaTIIISNr;
                            t.Cells[1, 2].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
                            t.Cells[2, 2].TextString = m_Ataskaita.UzsakymasPlanoTipas;

                            t.Cells[3, 0].TextString = "\\fTimes New Roman|b1;" + MyCommands.MyActivityDetails.Pavadinimas
                                                     + ", " + MyCommands.MyActivityDetails.Kodas;

                            // Unlike the Aiskinamasis3 branch, these cells are written even when
                            // the accuracy values are empty, leaving only the label.
                            t.Cells[4, 4].TextString = "horizontalios padėties: " + m_Ataskaita.AtaskaitaPasiektasHVKP95;
                            t.Cells[4, 6].TextString = "vertikalios padėties: " + m_Ataskaita.AtaskaitaPasiektasVVKP95;

                            t.Cells[6, 0].TextString = specialistoPazymejimas;
                            t.Cells[6, 1].TextString = specialistas;
                            t.Cells[6, 3].TextString = m_Ataskaita.AtaskaitaData.ToShortDateString();
                           
                            // Row 7 shows the customer's name for a company, and the fixed text
                            // "Fizinis asmuo" otherwise.
                            if (m_Ataskaita.UzsakovasYraImone)
                            {
                                t.Cells[7, 1].TextString = m_Ataskaita.UzsakovasPavadinimas;
                            }
                            else
                            {
                                t.Cells[7, 1].TextString = "Fizinis asmuo";
                            }                            
                            
                            t.Cells[7, 5].TextString = m_Ataskaita.UzsakymasRangovas;

                            n++;
                        }
                    }
                }
            }
            // The message reports n, which counts only the branches that increment it, not every
            // matched style.
            System.Windows.MessageBox.Show("Maketai sėkmingai užpildyti (" + n + " vnt.)", "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Puts a fixed sample sentence into the TextBox the context menu was opened on, found
        /// through PlacementTarget.
        /// </summary>
        private void IkeltiKitaParengimoInfoTopo_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            ContextMenu ContextMenuX = (ContextMenu)menuItem.Parent;
            TextBox textBox = (TextBox)ContextMenuX.PlacementTarget;

            textBox.Text = "gautas gretimo žemės sklypo, unikalus Nr. 4400-0000-0000, savininko žodinis sutikimas įeiti į jam priklausantį žemės sklypą";
        }

        /// <summary>
        /// Same lookup as IkeltiKitaParengimoInfoTopo_Click, with a different fixed sentence.
        /// </summary>
        private void IkeltiKitaParengimoInfoTinklas_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            ContextMenu ContextMenuX = (ContextMenu)menuItem.Parent;
            TextBox textBox = (TextBox)ContextMenuX.PlacementTarget;

            textBox.Text = "visi su išmontuotu inžineriniu tinklu susiję įrenginiai yra išmontuoti";
        }

        /// <summary>
        /// Activated fires every time the window gains focus, so the saved position is reapplied
        /// each time. Window_Deactivated stores the position first, so a move made while the window
        /// was active is kept.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            this.Left = Properties.Settings.Default.DlgAtaskaita_Left;
            this.Top = Properties.Settings.Default.DlgAtaskaita_Top;
        }

        /// <summary>
        /// Stores the current position in the settings object that Window_Activated reads back.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Properties.Settings.Default.DlgAtaskaita_Left = this.Left;
            Properties.Settings.Default.DlgAtaskaita_Top = this.Top;
        }
    }
}
