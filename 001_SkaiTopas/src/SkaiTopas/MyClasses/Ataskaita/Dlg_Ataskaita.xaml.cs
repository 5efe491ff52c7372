/*
 * Runs a WPF dialog inside AutoCAD that edits report data kept in the drawing's named object
 * dictionary under the key SKAITOP2_ATASKAITA, and copies that data into tables on the drawing's
 * layouts. The constructor reads the stored string list and wraps it in an Ataskaita object, which
 * is the binding source for the controls. OK pushes every binding into that object, calls
 * Savybes_DuomenuSarasas and writes the list back. Helper buttons and menus fill fields from
 * clipboard copies, fixed sample texts, block attributes in model space or blocks the user picks.
 * Every database read and write goes through the transaction handed to the constructor, so that
 * transaction must stay open while the dialog is in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using System.Text.RegularExpressions;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

namespace SkaiTopas.MyClasses.Ataskaita
{
    /// <summary>
    /// Interaction logic for Dlg_Ataskaita.xaml
    /// </summary>
    public partial class Dlg_Ataskaita : Window
    {
        #region Constructors

        /// <summary>
        /// Takes an open transaction and its database from the caller. The block scans, table
        /// filling and the final write all use this same transaction, and this class never commits
        /// or disposes it.
        /// </summary>
        public Dlg_Ataskaita(Transaction acTrans, Database acCurDb)
        {
            // This call is required by the designer.
            InitializeComponent();

            // It allows to set an icon for WPF window.
            Uri iconUri = new Uri("pack://application:,,,/" + 
                MyCommands.MyAssemblyName + ";component/Resources/logo.ico");
            // The pack URI names this assembly through MyCommands.MyAssemblyName, so the icon
            // resolves from the add-in's own resources. The image is stored in the window's
            // resource dictionary under the key Logo.
            BitmapImage logoImage = new BitmapImage(iconUri);
            this.Resources["Logo"] = logoImage;

            m_acCurDb = acCurDb;
            m_acTrans = acTrans;

            // Loads the saved list of strings for this drawing. The field itself is passed by ref
            // to Ataskaita, and OK writes this same field back under the same key.
            m_ataskaitaDuomenys = MyExtensions.ReadDataFromNOD(acCurDb, acTrans, "SKAITOP2_ATASKAITA");
            m_Ataskaita = new Ataskaita(ref m_ataskaitaDuomenys);
            // Every XAML binding resolves against this Ataskaita instance. That is why
            // updateSource must run before any code reads its properties.
            DataContext = m_Ataskaita;
        }
        #endregion

        #region CopyPasteButton_Click

        /// <summary>
        /// Matches any text that contains at least one digit. PreviewTextInputPositiveIntegerNumber
        /// cancels each typed chunk that does not match.
        /// </summary>
        readonly private static Regex regexPositiveIntegerNumber = new Regex("[0-9]"); //regex that matches allowed text

        /// <summary>
        /// Custom clipboard format names. Each copy clears the clipboard first, so a paste finds
        /// data only when the last copy used the same format.
        /// </summary>
        private const string UzsakovasDataFormat = "Skaitop2UzsakovasData";
        private const string AtaskaitaDataFormat = "Skaitop2AtaskaitaData";

        /// <summary>
        /// Serializable is required because Clipboard.SetData with a custom format serializes the
        /// object. The ten properties match the ten customer controls, including the company
        /// checkbox.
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
        /// Holds every field of the dialog for the full copy and paste. The first ten properties
        /// repeat UzsakovasDuomenys, and the two date properties hold the DatePicker display text,
        /// not a DateTime.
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
        /// Reads the controls' current text, not the bound Ataskaita properties, so text that has
        /// not yet been pushed to the source is copied too.
        /// </summary>
        private void UzsakovasKopijuoti_Click(object sender, RoutedEventArgs e)
        {
            UzsakovasDuomenys uzsakovasDuomenys = new UzsakovasDuomenys()
            {                
                Pavadinimas = tbUzsakovasPavadinimas.Text,
                VadovoPareigos = cbUzsakovasVadovoPareigos.Text,
                VadovoVardasPavarde = tbUzsakovasVadovoVardasPavarde.Text,
                Kodas = tbUzsakovasKodas.Text,
                Adresas = tbUzsakovasAdresas.Text,
                ElPastas = tbUzsakovasElPastas.Text,
                Telefonas = tbUzsakovasTelefonas.Text,
                SudarymoVieta = tbUzsakovasSudarymoVieta.Text,
                YraImone = chbUzsakovasYraImone.IsChecked.Value,
                TikrasisUzsakovas = cbUzsakovasTikrasisUzsakovas.Text,
            };
           
            // Clearing first leaves this object as the only data on the clipboard.
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetData(UzsakovasDataFormat, uzsakovasDuomenys);
        }

        /// <summary>
        /// Does nothing when the clipboard lacks the customer format, for example right after a
        /// full copy. Otherwise it writes into the controls, and the values reach Ataskaita through
        /// the bindings, at the latest when updateSource runs.
        /// </summary>
        private void UzsakovasIklijuoti_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Clipboard.ContainsData(UzsakovasDataFormat))
            {
                // The cast assumes the data was written by UzsakovasKopijuoti using this same
                // class.
                UzsakovasDuomenys data = (UzsakovasDuomenys) System.Windows.Clipboard.GetData(UzsakovasDataFormat);
                tbUzsakovasPavadinimas.Text = data.Pavadinimas;
                cbUzsakovasVadovoPareigos.Text = data.VadovoPareigos;
                tbUzsakovasVadovoVardasPavarde.Text = data.VadovoVardasPavarde;
                tbUzsakovasKodas.Text = data.Kodas;
                tbUzsakovasAdresas.Text = data.Adresas;
                tbUzsakovasElPastas.Text = data.ElPastas;
                tbUzsakovasTelefonas.Text = data.Telefonas;
                tbUzsakovasSudarymoVieta.Text = data.SudarymoVieta;
                chbUzsakovasYraImone.IsChecked = data.YraImone;
                cbUzsakovasTikrasisUzsakovas.Text = data.TikrasisUzsakovas;                
            }
        }

        /// <summary>
        /// Copies the customer, order and report sections together. Dates are taken from
        /// DatePicker.Text, so they travel as display strings in the current culture's format.
        /// </summary>
        private void ViskaKopijuoti_Click(object sender, RoutedEventArgs e)
        {
            AtaskaitaDuomenys ataskaitaDuomenys = new AtaskaitaDuomenys
            {                
                Pavadinimas = tbUzsakovasPavadinimas.Text,
                VadovoPareigos = cbUzsakovasVadovoPareigos.Text,
                VadovoVardasPavarde = tbUzsakovasVadovoVardasPavarde.Text,
                Kodas = tbUzsakovasKodas.Text,
                Adresas = tbUzsakovasAdresas.Text,
                ElPastas = tbUzsakovasElPastas.Text,
                Telefonas = tbUzsakovasTelefonas.Text,
                SudarymoVieta = tbUzsakovasSudarymoVieta.Text,
                YraImone = chbUzsakovasYraImone.IsChecked.Value,
                TikrasisUzsakovas = cbUzsakovasTikrasisUzsakovas.Text,
                UzsakymasData = dpUzsakymasData.Text,
                UzsakymasObjektoPavadinimas = tbUzsakymasObjektoPavadinimas.Text,
                UzsakymasObjektoAdresas = tbUzsakymasObjektoAdresas.Text,
                UzsakymasPlanoTipas = cbUzsakymasPlanoTipas.Text,
                UzsakymasKitaInformacija = tbUzsakymasKitaInformacija.Text,
                UzsakymasHVKP95 = tbUzsakymasHVKP95.Text,
                UzsakymasVVKP95KietuPavirsiu = tbUzsakymasVVKP95KietuPavirsiu.Text,
                UzsakymasVVKP95KituPavirsiu = tbUzsakymasVVKP95KituPavirsiu.Text,
                UzsakymasObjektaiDidesniuTiklsumu = tbUzsakymasObjektaiDidesniuTiklsumu.Text,
                UzsakymasTeritorija = cbUzsakymasTeritorija.Text,
                UzsakymasVamzdziai = tbUzsakymasVamzdziai.Text,
                UzsakymasSlegis = cbUzsakymasSlegis.Text,
                UzsakymasProfiliai = cbUzsakymasProfiliai.Text,
                UzsakymasRangovas = cbUzsakymasRangovas.Text,
                UzsakymasTinklaiKitiReikalavimai = cbUzsakymasTinklaiKitiReikalavimai.Text,
                AtaskaitaData = dpAtaskaitaData.Text,
                AtaskaitaPavadinimas = tbAtaskaitaPavadinimas.Text,
                AtaskaitaPlanoPavadinimas = cbAtaskaitaPlanoPavadininmas.Text,
                AtaskaitaZymuo = tbAtaskaitaZymuo.Text,
                AtaskaitaTIIISNr = tbAtaskaitaTIIISNr.Text,
                AtaskaitaMatavimuDataLaikas = tbAtaskaitaMatavimuDataLaikas.Text,
                AtaskaitaPanaudotiPunktai = cbAtaskaitaPanaudotiPunktai.Text,
                AtaskaitaIrengtasGeodezinisPagrindas = tbAtaskaitaIrengtasGeodezinisPagrindas.Text,
                AtaskaitaGeodezinioPagrindoKoordinates = tbAtaskaitaGeodezinioPagrindoKoordinates.Text,
                AtaskaitaPasiektasHVKP95 = tbAtaskaitaPasiektasHVKP95.Text,
                AtaskaitaPasiektasVVKP95 = tbAtaskaitaPasiektasVVKP95.Text,
                AtaskaitaStatybosLeidimoNr = tbAtaskaitaStatybosLeidimoNr.Text,
                AtaskaitaKitaTopoParengimoInfo = tbAtaskaitaKitaTopoParengimoInfo.Text
            };


            // Uses the same clear-then-set order as the customer copy, so a later customer paste
            // finds nothing until that section is copied again.
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetData(AtaskaitaDataFormat, ataskaitaDuomenys);
        }

        /// <summary>
        /// Mirrors ViskaKopijuoti field by field. Any field added to AtaskaitaDuomenys must be
        /// added to both methods, or it is left out of the copy or the paste.
        /// </summary>
        private void ViskaIklijuoti_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Clipboard.ContainsData(AtaskaitaDataFormat))
            {
                AtaskaitaDuomenys data = (AtaskaitaDuomenys)System.Windows.Clipboard.GetData(AtaskaitaDataFormat);
                tbUzsakovasPavadinimas.Text = data.Pavadinimas;
                cbUzsakovasVadovoPareigos.Text = data.VadovoPareigos;
                tbUzsakovasVadovoVardasPavarde.Text = data.VadovoVardasPavarde;
                tbUzsakovasKodas.Text = data.Kodas;
                tbUzsakovasAdresas.Text = data.Adresas;
                tbUzsakovasElPastas.Text = data.ElPastas;
                tbUzsakovasTelefonas.Text = data.Telefonas;
                tbUzsakovasSudarymoVieta.Text = data.SudarymoVieta;
                chbUzsakovasYraImone.IsChecked = data.YraImone;
                cbUzsakovasTikrasisUzsakovas.Text = data.TikrasisUzsakovas;
                // Setting DatePicker.Text makes the control parse the string back into its
                // selected date.
                dpUzsakymasData.Text = data.UzsakymasData;
                tbUzsakymasObjektoPavadinimas.Text = data.UzsakymasObjektoPavadinimas;
                tbUzsakymasObjektoAdresas.Text = data.UzsakymasObjektoAdresas;
                cbUzsakymasPlanoTipas.Text = data.UzsakymasPlanoTipas;
                tbUzsakymasKitaInformacija.Text = data.UzsakymasKitaInformacija;
                tbUzsakymasHVKP95.Text = data.UzsakymasHVKP95;
                tbUzsakymasVVKP95KietuPavirsiu.Text = data.UzsakymasVVKP95KietuPavirsiu;
                tbUzsakymasVVKP95KituPavirsiu.Text = data.UzsakymasVVKP95KituPavirsiu;
                tbUzsakymasObjektaiDidesniuTiklsumu.Text = data.UzsakymasObjektaiDidesniuTiklsumu;
                cbUzsakymasTeritorija.Text = data.UzsakymasTeritorija;
                tbUzsakymasVamzdziai.Text = data.UzsakymasVamzdziai;
                cbUzsakymasSlegis.Text = data.UzsakymasSlegis;
                cbUzsakymasProfiliai.Text = data.UzsakymasProfiliai;
                cbUzsakymasRangovas.Text =data.UzsakymasRangovas;
                cbUzsakymasTinklaiKitiReikalavimai.Text = data.UzsakymasTinklaiKitiReikalavimai;
                dpAtaskaitaData.Text = data.AtaskaitaData;
                tbAtaskaitaPavadinimas.Text = data.AtaskaitaPavadinimas;
                cbAtaskaitaPlanoPavadininmas.Text = data.AtaskaitaPlanoPavadinimas;
                tbAtaskaitaZymuo.Text = data.AtaskaitaZymuo;
                tbAtaskaitaTIIISNr.Text = data.AtaskaitaTIIISNr;
                tbAtaskaitaMatavimuDataLaikas.Text = data.AtaskaitaMatavimuDataLaikas;
                cbAtaskaitaPanaudotiPunktai.Text = data.AtaskaitaPanaudotiPunktai;
                tbAtaskaitaIrengtasGeodezinisPagrindas.Text = data.AtaskaitaIrengtasGeodezinisPagrindas;
                tbAtaskaitaGeodezinioPagrindoKoordinates.Text = data.AtaskaitaGeodezinioPagrindoKoordinates;
                tbAtaskaitaPasiektasHVKP95.Text = data.AtaskaitaPasiektasHVKP95 ;
                tbAtaskaitaPasiektasVVKP95.Text = data.AtaskaitaPasiektasVVKP95;
                tbAtaskaitaStatybosLeidimoNr.Text = data.AtaskaitaStatybosLeidimoNr;
                tbAtaskaitaKitaTopoParengimoInfo.Text = data.AtaskaitaKitaTopoParengimoInfo;
            }
        }

        /// <summary>
        /// Shared context-menu handler. The clicked item's parent menu reports, through
        /// PlacementTarget, the text box the menu was opened on, and that box's Name picks the
        /// sample text. Boxes with any other name are left unchanged.
        /// </summary>
        private void IkeltiPavyzdi_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            ContextMenu cm = (ContextMenu)mi.Parent;
            System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)cm.PlacementTarget;
            if (tb.Name == "tbAtaskaitaIrengtasGeodezinisPagrindas")
            {
                // Replaces the whole text of the box, discarding anything the user had typed.
                tb.Text = "pastovūs taškai Nr. 1, 2, 4 įtvirtinti metaliniais strypais, laikinas taškas Nr. 3 įtvirtintas mediniu kuokiuku su įkalta vinimi. Geodezinio pagrindo taškų Nr. 1 – 3 padėtis nustatyta GPNS metodu, matuota 3-jose LitPos RTKNet prisijungimo sesijose, vienoje sesijoje atliekant mažiausiai 3 matavimus, galutinės geodezinio pagrindo taškų padėties koordinatės apskaičiuotos taikant svorinio vidurkio formulę. Geodezinio pagrindo taško Nr. 4 padėtis nustatyta naudojant kabantį (ištęstą, uždarą) geodezinį ėjimą nuo geodezinio pagrindo taškų Nr. 1, 3. Geodezinio pagrindo taškų Nr. 1 – 3 altitudės patikslintos uždaru geometrinio niveliavimo ėjimu";
                return;
            }
            if (tb.Name == "tbAtaskaitaMatavimuDataLaikas")
            {
                // Writes today's date in the current culture's short format, followed by a fixed
                // hour range. This is a date-and-range shape similar to the one
                // IkeltMatavimuDataLaika builds from block attributes.
                tb.Text = DateTime.Today.ToShortDateString() + ", 8:00–17:00";
                return;
            }
        }
        #endregion

        #region OK_Cancel_Click

        /// <summary>
        /// Order matters. Bindings are pushed first so Ataskaita holds the visible values, then
        /// Savybes_DuomenuSarasas is called, and only then is m_ataskaitaDuomenys written to the
        /// dictionary.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            updateSource();
            m_Ataskaita.Savybes_DuomenuSarasas();
            MyExtensions.WriteDataToNOD(m_acCurDb, m_acTrans, "SKAITOP2_ATASKAITA", m_ataskaitaDuomenys);
            this.Close();
        }

        /// <summary>
        /// Closes without writing the list to the drawing. Table cells already filled through
        /// FillTables stay changed in the open transaction.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {            
            this.Close();
        }
        #endregion

        #region Validacija

        /// <summary>
        /// Cancels the input event whenever the typed text contains no digit, so that text never
        /// reaches the box. Pasting and deleting do not raise PreviewTextInput, so they pass
        /// through this check unaffected.
        /// </summary>
        private void PreviewTextInputPositiveIntegerNumber(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !regexPositiveIntegerNumber.IsMatch(e.Text);
        }
        #endregion

        #region UzsakymasPlanoTipasSelectionChanged

        /// <summary>
        /// Turns the list position into a row ID by adding one, so index 0 looks up PlanoTipai row
        /// 1. This assumes the combo items follow the table's ID order with no gaps. Index -1,
        /// meaning nothing is selected, is skipped.
        /// </summary>
        private void CbUzsakymasPlanoTipas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox comboBoxSender = sender as System.Windows.Controls.ComboBox;

            int index = comboBoxSender.SelectedIndex;
            if (index >= 0)
            {
                index = index + 1; //SelectedIndex grazinamas nuo nulio, o ID nuo vieneto
                SkaiTopasDataSet.PlanoTipai_Row planoTipaiRow = MyCommands.DataSet.PlanoTipai.FindById(index);

                if (planoTipaiRow != null)
                {
                    // The plan-type row points to its report row through Ataskaitos_ID. That
                    // report's name replaces the text in the report title box before the possible
                    // plan names are regenerated.
                    SkaiTopasDataSet.Ataskaitos_Row ataskaitosRow = MyCommands.DataSet.Ataskaitos.FindById(planoTipaiRow.Ataskaitos_ID);
                    string ataskaitosPavadinimas = ataskaitosRow.Pavadinimas;
                    tbAtaskaitaPavadinimas.Text = ataskaitosPavadinimas;

                    //Sugeneruoja galimu plano pavadinimu sarasa
                    this.m_Ataskaita.GeneruokGalimusPlanoPavadinimus(index);
                }
            }
        }
        #endregion


        #region Pasirenkamas Tiklsumo Klase

        /// <summary>
        /// Fills the three required-accuracy boxes from the chosen letter class, and FillTables
        /// later prints these numbers with a cm suffix. For example, class C gives 50, 25 and 50. A
        /// selected string other than A to D clears all three boxes, while a null selection or a
        /// non-string item changes nothing.
        /// </summary>
        private void TiklsumoKlases_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox comboBoxSender = sender as System.Windows.Controls.ComboBox;
            string tiklsumoKlase = comboBoxSender.SelectedItem as string;
            if (tiklsumoKlase != null)
            {
                switch (tiklsumoKlase)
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
        #endregion

        #region Update Source

        /// <summary>
        /// Since duomenu updatinimas suveikia tik press Enter arba kai textBox noneactive.
        /// Si metodas buna kviecimas prie OK button, kad update visk, kas bindinta prie values.        
        /// </summary>
        private void updateSource()
        {
            // Every control listed below must have a binding on the named property, because
            // GetBindingExpression returns null for an unbound property. A newly bound control
            // must also be added here, or edits still pending in it can be missed when OK or
            // FillTables reads Ataskaita.
            BindingExpression bexpr;
            
            bexpr = tbAtaskaitaGeodezinioPagrindoKoordinates.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbAtaskaitaIrengtasGeodezinisPagrindas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbAtaskaitaKitaTopoParengimoInfo.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbAtaskaitaPasiektasHVKP95.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbAtaskaitaPasiektasVVKP95.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbAtaskaitaPavadinimas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbAtaskaitaStatybosLeidimoNr.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbAtaskaitaTIIISNr.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbAtaskaitaZymuo.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbAtaskaitaMatavimuDataLaikas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = cbAtaskaitaPanaudotiPunktai.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = cbAtaskaitaPlanoPavadininmas.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();


            // For DatePickers, SelectedDate is pushed rather than Text, so the parsed date is what
            // reaches Ataskaita.
            bexpr = dpAtaskaitaData.GetBindingExpression(DatePicker.SelectedDateProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakovasAdresas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakovasElPastas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakovasKodas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakovasPavadinimas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakovasSudarymoVieta.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakovasTelefonas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakovasVadovoVardasPavarde.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = cbUzsakovasVadovoPareigos.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();

            // The checkbox binding sits on IsChecked, which is declared on its base class
            // ToggleButton.
            bexpr = chbUzsakovasYraImone.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            bexpr.UpdateSource();

            bexpr = cbUzsakovasTikrasisUzsakovas.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();


            bexpr = tbUzsakymasHVKP95.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakymasKitaInformacija.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakymasObjektaiDidesniuTiklsumu.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakymasObjektoAdresas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakymasObjektoPavadinimas.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = cbUzsakymasRangovas.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakymasVamzdziai.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakymasVVKP95KietuPavirsiu.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = tbUzsakymasVVKP95KituPavirsiu.GetBindingExpression(TextBox.TextProperty);
            bexpr.UpdateSource();


            bexpr = cbUzsakymasPlanoTipas.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = cbUzsakymasProfiliai.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = cbUzsakymasSlegis.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = cbUzsakymasTeritorija.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = cbUzsakymasTinklaiKitiReikalavimai.GetBindingExpression(ComboBox.TextProperty);
            bexpr.UpdateSource();

            bexpr = dpUzsakymasData.GetBindingExpression(DatePicker.SelectedDateProperty);
            bexpr.UpdateSource();
        }
        #endregion

        #region Ikelt geodezinio pagrindo koordinates

        /// <summary>
        /// Builds a one-line list of control points from model space. A block reference qualifies
        /// when its OriginName is one of four fixed names and it has non-empty Numeris and Altitude
        /// attributes. Each qualifying block becomes one entry, with its insertion point formatted
        /// to two decimals.
        /// </summary>
        private void IkeltGPkoordinates_Click(object sender, RoutedEventArgs e)
        {
            // Objects are opened only for reading, because the method changes nothing in the
            // drawing, only the text box.
            BlockTable bt = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
            BlockTableRecord space = (BlockTableRecord)m_acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);


            List<GeodezinioPagrindoTaskas_StringNumber> gpTaskuListasString = new List<GeodezinioPagrindoTaskas_StringNumber>();
            List<GeodezinioPagrindoTaskas_IntNumber> gpTaskuListasInt = new List<GeodezinioPagrindoTaskas_IntNumber>();

            string gpTDuomenuIsvedimas = "";

            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in space)
            {
                // Checking the DXF class name before opening the object means only block
                // references are opened at all.
                if (id.ObjectClass.DxfName == "INSERT")
                {
                    Autodesk.AutoCAD.DatabaseServices.BlockReference br = (BlockReference)m_acTrans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                    if (MyExtensions.OriginName(br) == "1108" || MyExtensions.OriginName(br) == "1107" ||
                        MyExtensions.OriginName(br) == "1202" || MyExtensions.OriginName(br) == "1203")
                    {
                        //Geodezinio pagrindo taskas
                        Dictionary<string, string> atributuReiksmes = MyExtensions.GetAllAttribRefValues(br, m_acTrans);
                        string taskoNr = "";
                        string taskoAltit = "";
                        if (atributuReiksmes.ContainsKey("Numeris")) { taskoNr = atributuReiksmes["Numeris"]; }
                        if (atributuReiksmes.ContainsKey("Altitude")) { taskoAltit = atributuReiksmes["Altitude"]; }
                        // Blocks that lack either attribute, or have either one empty, are left
                        // out without any message.
                        if (taskoNr.Length > 0 && taskoAltit.Length > 0)
                        {
                            // Point numbers that MyExtensions.IsNumeric accepts go to a separate
                            // list so they can be sorted as integers.
                            if (MyExtensions.IsNumeric(taskoNr))
                            {
                                bool intFormatCorrect;
                                // The drawing's Y coordinate is passed before its X coordinate,
                                // and the same order is used for the string-numbered points.
                                GeodezinioPagrindoTaskas_IntNumber gpt =
                                    new GeodezinioPagrindoTaskas_IntNumber(MyExtensions.ToMyInteger(taskoNr, out intFormatCorrect),
                                    MyExtensions.AsString(br.Position.Y, 2), MyExtensions.AsString(br.Position.X, 2), taskoAltit);
                                gpTaskuListasInt.Add(gpt);
                            }
                            else
                            {
                                GeodezinioPagrindoTaskas_StringNumber gpt = new GeodezinioPagrindoTaskas_StringNumber(taskoNr,
                                 MyExtensions.AsString(br.Position.Y, 2), MyExtensions.AsString(br.Position.X, 2), taskoAltit);
                                gpTaskuListasString.Add(gpt);
                            }
                        }
                    }
                }
            }

            // Integer numbers sort numerically and the rest by string comparison, and the numeric
            // group is placed first. For example, points 10, A1 and 2 come out as 2, 10, A1,
            // whereas sorting 10 and 2 as strings would put 10 first.
            gpTaskuListasInt.Sort((p, q) => p.Numeris.CompareTo(q.Numeris));
            gpTaskuListasString.Sort((p, q) => p.Numeris.CompareTo(q.Numeris));

            List<GeodezinioPagrindoTaskas_StringNumber> gpTaskuListas = new List<GeodezinioPagrindoTaskas_StringNumber>();

            foreach (GeodezinioPagrindoTaskas_IntNumber gpt in gpTaskuListasInt)
            {
                // Converting back to the string-numbered type lets both groups share one list.
                // Coordinates and height pass through unchanged.
                gpTaskuListas.Add(new GeodezinioPagrindoTaskas_StringNumber(gpt.Numeris.ToString(), gpt.X, gpt.Y, gpt.H));
            }

            gpTaskuListas.AddRange(gpTaskuListasString);

            int gpTaskuSkaicius = gpTaskuListas.Count();
            // With no qualifying blocks the box keeps its previous text instead of being emptied.
            if (gpTaskuSkaicius > 0)
            {

                for (int i = 0; i < gpTaskuSkaicius; i++)
                {
                    // Each entry reads as Nr., X, Y and H. Entries are joined with a comma and a
                    // space, with no separator before the first.
                    string duomenys = "Nr. " + gpTaskuListas[i].Numeris + " X=" + gpTaskuListas[i].X +
                    " Y=" + gpTaskuListas[i].Y + " H=" + gpTaskuListas[i].H;
                    if (i == 0)
                    {
                        gpTDuomenuIsvedimas = duomenys;
                    }
                    else
                    {
                        gpTDuomenuIsvedimas = gpTDuomenuIsvedimas + ", " + duomenys;
                    }
                }
                tbAtaskaitaGeodezinioPagrindoKoordinates.Text = gpTDuomenuIsvedimas;
            }

            space.Dispose();
            bt.Dispose();
        }
        #endregion


        #region Ikelti matavimu data ir laika

        /// <summary>
        /// Lets the user pick one sample block, then any set of blocks with the same name. Their
        /// date and time attributes become one time range per day in the measurement date-time box.
        /// </summary>
        private void IkeltMatavimuDataLaika_Click(object sender, RoutedEventArgs e)
        {         
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // StartUserInteraction hides the dialog while AutoCAD prompts and brings it back when
            // the using block ends, including when the user cancels.
            using (editor.StartUserInteraction(this))
            {    
                // The first prompt accepts only block references and ends after one pick, so
                // Value[0] is the only object selected.
                TypedValue[] tv = new TypedValue[1] { new TypedValue((int) DxfCode.Start, "INSERT") };
                SelectionFilter selnBlocks = new SelectionFilter(tv);

                PromptSelectionOptions selIns = new PromptSelectionOptions();
                selIns.MessageForAdding = "\nParink matavimo taško bloką jo pavadinimo identifikavimui: ";
                selIns.SingleOnly = true;

                PromptSelectionResult prSelRes = editor.GetSelection(selIns, selnBlocks);
                if (prSelRes.Status == PromptStatus.OK)
                {
                    BlockReference br = (BlockReference)m_acTrans.GetObject(prSelRes.Value[0].ObjectId, OpenMode.ForRead);
                    string blokoPavadinimas = MyExtensions.OriginName(br);

                    // Dynamic block references can carry an anonymous *U name, so the filter also
                    // admits those; the backquote keeps the first asterisk literal. The OriginName
                    // check in the loop then drops any anonymous blocks that belong to other
                    // definitions.
                    TypedValue[] targetBlocksArray = new TypedValue[]
                    {
                        new TypedValue((int) DxfCode.Operator, "<AND"),
                        new TypedValue((int) DxfCode.Start, "Insert"),
                        new TypedValue((int) DxfCode.BlockName, blokoPavadinimas + ",`*U*"),
                        new TypedValue((int) DxfCode.Operator,"AND>")
                    };

                    SelectionFilter targetBlocksSF = new SelectionFilter(targetBlocksArray);

                    PromptSelectionOptions selIns2 = new PromptSelectionOptions();
                    selIns2.MessageForAdding = "\nParink matavimų taškų blokus datos ir laiko ataskaitai (įvesk \"ALL\" visiems): ";

                    // Entering ALL at this prompt selects every object in the drawing that passes
                    // the filter.
                    PromptSelectionResult prSelRes2 = editor.GetSelection(selIns2, targetBlocksSF);

                    if (prSelRes2.Status == PromptStatus.OK)
                    {
                        List<DateTime> dateAndTimeList = new List<DateTime>();
                        // Tags are tried in pairs by index: DATA with LAIKAS, and DATE with TIME.
                        // A block carrying both pairs adds two timestamps, and a pair with one tag
                        // missing is skipped.
                        List<string> dataAttribTags = new List<string>() { "DATA", "DATE" };
                        List<string> laikasAttribTags = new List<string>() { "LAIKAS", "TIME" };
                        foreach (SelectedObject so in prSelRes2.Value)
                        {
                            ObjectId objId = so.ObjectId;
                            BlockReference blockToRead = (BlockReference)m_acTrans.GetObject(objId, OpenMode.ForRead);
                            if (MyExtensions.OriginName(blockToRead) != blokoPavadinimas) { continue; }
                            Dictionary<string, string> atributuReiksmes = MyExtensions.GetAllAttribRefValues(blockToRead, m_acTrans);

                            for (int i = 0; i < dataAttribTags.Count; i++)
                            {
                                if (atributuReiksmes.ContainsKey(dataAttribTags[i]) &&
                                    atributuReiksmes.ContainsKey(laikasAttribTags[i]))
                                {

                                    string dataIrLaikoString = atributuReiksmes[dataAttribTags[i]] + " " + atributuReiksmes[laikasAttribTags[i]];

                                    DateTime dataIrLaikas;
                                    // DateTime.TryParse uses the current culture, and attribute
                                    // values it cannot read are dropped without a message.
                                    bool convertedToDateAndTime = DateTime.TryParse(dataIrLaikoString, out dataIrLaikas);
                                    if (convertedToDateAndTime) { dateAndTimeList.Add(dataIrLaikas); }
                                }
                            }
                        }

                        // Keys in yyyy-MM-dd form sort in calendar order because they are
                        // zero-padded, so days come out oldest first.
                        SortedDictionary<string, List<DateTime>> dataLaikoPaskirstymasPagalData = new SortedDictionary<string, List<DateTime>>();

                        foreach (DateTime dataLaikas in dateAndTimeList)
                        {
                            string dataStr = dataLaikas.ToString("yyyy-MM-dd");
                            if (dataLaikoPaskirstymasPagalData.ContainsKey(dataStr))
                            {
                                dataLaikoPaskirstymasPagalData[dataStr].Add(dataLaikas);
                            }
                            else
                            {
                                dataLaikoPaskirstymasPagalData.Add(dataStr, new List<DateTime>() { dataLaikas });
                            }
                        }

                        string matavimuDataLaikas = "";

                        int duomenuSet = 0;

                        foreach (string data in dataLaikoPaskirstymasPagalData.Keys)
                        {
                            // Within one day the timestamps are ordered by time of day, and the
                            // first and last give the range. For example, 09:15, 08:40 and 16:05
                            // give 08:40–16:05, while a single timestamp gives the same time on
                            // both sides.
                            List<DateTime> dataIrLaikoSarasas = (from x in dataLaikoPaskirstymasPagalData[data]
                                                                 orderby x.TimeOfDay
                                                                 select x).ToList();

                            duomenuSet++;
                            string pradziosLaikas = dataIrLaikoSarasas[0].ToString("HH:mm");
                            string pabaigosLaikas = pradziosLaikas;
                            if (dataIrLaikoSarasas.Count > 1)
                            {
                                pabaigosLaikas = dataIrLaikoSarasas[dataIrLaikoSarasas.Count - 1].ToString("HH:mm");
                            }

                            // Days are joined with a semicolon and a space, so two days read as
                            // "day, start–end; day, start–end".
                            if (duomenuSet == 1)
                            {
                                matavimuDataLaikas = data + ", " + pradziosLaikas + "–" + pabaigosLaikas;
                            }
                            else
                            {
                                matavimuDataLaikas = matavimuDataLaikas + "; " + data + ", " + pradziosLaikas + "–" + pabaigosLaikas;
                            }
                        }

                        // And the value of tbAtaskaitaMatavimuDataLaikas to matavimuDataLaikas
                        if (matavimuDataLaikas.Length > 0)
                        {
                            // Reached only when at least one day produced a range; otherwise the
                            // box keeps its earlier text.
                            tbAtaskaitaMatavimuDataLaikas.Text = matavimuDataLaikas;
                        }
                    }
                }
            }                       
        }
        #endregion

        #region FillTables

        /// <summary>
        /// Writes report values into every table whose table style has one of several fixed names,
        /// on every layout, then reports how many tables were counted. Bindings are pushed first
        /// because every value comes from Ataskaita or MyCommands.MyActivityDetails, never from the
        /// controls directly.
        /// </summary>
        private void FillTables_Click(object sender, RoutedEventArgs e)
        {
            updateSource();

            // The layout dictionary includes the model layout as well as the paper layouts, so
            // matching tables in model space are filled too.
            DBDictionary layouts = (DBDictionary)m_acTrans.GetObject(m_acCurDb.LayoutDictionaryId, OpenMode.ForRead);

            // Only the title table, the order table, the explanatory table (when it has at least
            // 14 rows) and the plan table increase this count. Tables with the other styles are
            // filled without being counted.
            int lenteliuSkaitius = 0;

            string isskaieIsviedimas;
            // The contractor line starts with a different label for the code depending on whether
            // the contractor is a company. Address, e-mail and phone follow in the same form in
            // both cases.
            if (MyCommands.MyActivityDetails.YraImone)
            {
                isskaieIsviedimas = "kodas: " + MyCommands.MyActivityDetails.Kodas +
                ", adresas: " + MyCommands.MyActivityDetails.Adresas +
                ", el. paštas: " + MyCommands.MyActivityDetails.ElPastas +
                ", telefonas: " + MyCommands.MyActivityDetails.Telefonas;
            }
            else
            {
                isskaieIsviedimas = "individualios veiklos pažymos Nr.: " + MyCommands.MyActivityDetails.Kodas +
                ", adresas: " + MyCommands.MyActivityDetails.Adresas +
                ", el. paštas: " + MyCommands.MyActivityDetails.ElPastas +
                ", telefonas: " + MyCommands.MyActivityDetails.Telefonas;
            }

            // Both accuracy texts default to an en dash unless all three required-accuracy values
            // are non-empty. The cm version breaks lines with the MText paragraph code \P for the
            // order table, while the other version stays on one line for the explanatory table.
            string planoTiklsumosIsvedimasCm = "–";
            string planoTiklsumosIsvedimas = "–";
            if (m_Ataskaita.UzsakymasHVKP95.Length > 0 && m_Ataskaita.UzsakymasVVKP95KietuPavirsiu.Length > 0 && m_Ataskaita.UzsakymasVVKP95KituPavirsiu.Length > 0)
            {
                planoTiklsumosIsvedimasCm = "Horizontalios tvirtų kontūrų – " + m_Ataskaita.UzsakymasHVKP95 + " cm;\\P" +
                "Vertikalios kietų paviršių – " + m_Ataskaita.UzsakymasVVKP95KietuPavirsiu + " cm;\\P" +
                "Vertikalios kitų paviršių – " + m_Ataskaita.UzsakymasVVKP95KituPavirsiu + " cm.";

                planoTiklsumosIsvedimas = "horizontalios tvirtų kontūrų – " + m_Ataskaita.UzsakymasHVKP95 + " cm; " +
                "vertikalios kietų paviršių – " + m_Ataskaita.UzsakymasVVKP95KietuPavirsiu + " cm; " +
                "vertikalios kitų paviršių – " + m_Ataskaita.UzsakymasVVKP95KituPavirsiu + " cm.";
            }

            // These default to an en dash, so the cells show a dash when no specialists are
            // listed.
            string sudarytojoVardasPavardeAtaskaitoje = "–";
            string fizinioAsmensKvalifikacijosAtestatoNr = "–";
            string atliktiDarbaiIsvedimas = "–";

            int atliktiDarbaiCounter = 0;
            // The first specialist also supplies the name and KvalPazNr used in the
            // explanatory-table and plan tables. Every specialist, in list order, is appended to
            // the work list, separated by commas.
            foreach (ActivityDetails.ActivityDetails.Specialistas specialistas in MyCommands.MyActivityDetails.Specialistai)
            {                
                atliktiDarbaiCounter++;
                if (atliktiDarbaiCounter == 1)
                {
                    atliktiDarbaiIsvedimas = specialistas.Pareigos + " " + specialistas.VardasPavarde + " – " + specialistas.AtliktiDarbai;
                    sudarytojoVardasPavardeAtaskaitoje = specialistas.VardasPavarde;
                    fizinioAsmensKvalifikacijosAtestatoNr = specialistas.KvalPazNr;
                }
                else
                {
                    atliktiDarbaiIsvedimas = atliktiDarbaiIsvedimas + ", " + specialistas.Pareigos + " " + specialistas.VardasPavarde + " – " + specialistas.AtliktiDarbai;
                }
            }

            foreach (DBDictionaryEntry entry in layouts)
            {
                Layout layout = (Layout)m_acTrans.GetObject(entry.Value, OpenMode.ForRead);
                // Each layout's block is opened for write so tables inside it can be upgraded. The
                // tables themselves are opened for read and upgraded only when their style
                // matches.
                BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);
                
                foreach (ObjectId objId in btr)
                {
                    // ACAD_TABLE is the DXF class name of table entities, so no other entity is
                    // opened.
                    if (objId.ObjectClass.DxfName == "ACAD_TABLE")
                    {
                        Table tbl = (Table)m_acTrans.GetObject(objId, OpenMode.ForRead);
                        //Jeigu sutampa table style name
                        TableStyle tblStyle = (TableStyle)m_acTrans.GetObject(tbl.TableStyle, OpenMode.ForRead);

                        //Jei tai titulinio lentele
                        if (tblStyle.Name == "SkaiTopas_Titulinis" && tbl.Rows.Count >= 11)
                        {
                            // The style name and minimum row count protect the cell indices below.
                            // The highest row written here is 10, which is why 11 rows are
                            // required.
                            tbl.UpgradeOpen();
                            tbl.Cells[0, 0].TextString = MyCommands.MyActivityDetails.Pavadinimas;
                            tbl.Cells[1, 0].TextString = isskaieIsviedimas;
                            tbl.Cells[3, 1].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
                            // The prefix \fTimes New Roman|b1; is an MText inline code that sets
                            // that font in bold for the rest of the cell text.
                            tbl.Cells[5, 0].TextString = "\\fTimes New Roman|b1;" + m_Ataskaita.AtaskaitaPavadinimas;
                            tbl.Cells[7, 1].TextString = m_Ataskaita.UzsakymasPlanoTipas;
                            tbl.Cells[8, 1].TextString = m_Ataskaita.AtaskaitaZymuo;
                            tbl.Cells[10, 2].TextString = m_Ataskaita.AtaskaitaTIIISNr;
                            lenteliuSkaitius++;
                        }

                        //Jei tai uzsakymo lentele
                        if (tblStyle.Name == "SkaiTopas_Uzsakymas" && tbl.Rows.Count >= 27)
                        {
                            // The highest row written here is 26, which is why the check requires
                            // 27 rows.
                            tbl.UpgradeOpen();
                            // For a company customer the header shows its name and code. For a
                            // private customer it shows the person's name and omits the code.
                            if (m_Ataskaita.UzsakovasYraImone)
                            {                                
                                tbl.Cells[0, 0].TextString = m_Ataskaita.UzsakovasPavadinimas;
                                tbl.Cells[1, 0].TextString = "kodas: " + m_Ataskaita.UzsakovasKodas + ", adresas: " +
                                m_Ataskaita.UzsakovasAdresas + ", el. paštas: " + m_Ataskaita.UzsakovasElPastas +
                                ", telefonas: " + m_Ataskaita.UzsakovasTelefonas;
                            }
                            else
                            {
                                tbl.Cells[0, 0].TextString = m_Ataskaita.UzsakovasVadovoVardasPavarde;
                                tbl.Cells[1, 0].TextString = "adresas: " + m_Ataskaita.UzsakovasAdresas +
                                ", el. paštas: " + m_Ataskaita.UzsakovasElPastas +
                                ", telefonas: " + m_Ataskaita.UzsakovasTelefonas;
                            }
                            tbl.Cells[1, 0].TextHeight = 2; // kad nereiketu sprukdyti tokio maloko teksto

                            if (MyCommands.MyActivityDetails.YraImone)
                            {
                                tbl.Cells[3, 0].TextString = MyCommands.MyActivityDetails.PavadinimasKilmininkas + " " +
                                    MyCommands.MyActivityDetails.VadovoPareigosNaudininkas;
                            }
                            else
                            {
                                tbl.Cells[3, 0].TextString = MyCommands.MyActivityDetails.PavadinimasKilmininkas;
                            }
                            // ToShortDateString uses the current culture's short date pattern, so
                            // the printed date follows the machine's regional settings.
                            tbl.Cells[7, 0].TextString = m_Ataskaita.UzsakymasData.ToShortDateString();
                            tbl.Cells[8, 0].TextString = m_Ataskaita.UzsakovasSudarymoVieta;
                            tbl.Cells[11, 1].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
                            tbl.Cells[12, 1].TextString = m_Ataskaita.UzsakymasObjektoAdresas;
                            tbl.Cells[13, 1].TextString = m_Ataskaita.UzsakymasPlanoTipas;
                            tbl.Cells[14, 1].TextString = m_Ataskaita.UzsakymasKitaInformacija;
                            tbl.Cells[16, 1].TextString = planoTiklsumosIsvedimasCm;
                            tbl.Cells[17, 1].TextString = m_Ataskaita.UzsakymasObjektaiDidesniuTiklsumu;
                            tbl.Cells[18, 1].TextString = m_Ataskaita.UzsakymasTeritorija;
                            tbl.Cells[20, 1].TextString = m_Ataskaita.UzsakymasVamzdziai;
                            tbl.Cells[21, 1].TextString = m_Ataskaita.UzsakymasSlegis;
                            tbl.Cells[22, 1].TextString = m_Ataskaita.UzsakymasProfiliai;
                            tbl.Cells[23, 1].TextString = m_Ataskaita.UzsakymasRangovas;
                            tbl.Cells[24, 1].TextString = m_Ataskaita.UzsakymasTinklaiKitiReikalavimai;
                            // For a company, this run of spaces separates the manager's position
                            // from the manager's name in the signature cell. For a private
                            // customer only the name is written.
                            string isplestiniaiPar = "                         ";
                            if (m_Ataskaita.UzsakovasYraImone)
                            {
                                tbl.Cells[26, 0].TextString = m_Ataskaita.UzsakovasPavadinimas + 
                                    " " + m_Ataskaita.UzsakovasVadovoPareigos + isplestiniaiPar + m_Ataskaita.UzsakovasVadovoVardasPavarde;
                                
                            }
                            else
                            {
                                tbl.Cells[26, 0].TextString = m_Ataskaita.UzsakovasVadovoVardasPavarde;
                            }
                            lenteliuSkaitius++;
                        }

                        //Jei ataskaitos lentele
                        if (tblStyle.Name == "SkaiTopas_Aiskinamasis3")
                        {
                            // UpgradeOpen runs before the row checks, so a table with fewer than
                            // 14 rows is opened for write but left unchanged. Odd rows 1 to 13 are
                            // filled when the table has at least 14 rows, and rows 15 to 21 are
                            // added when it has at least 22. Only the first block adds to the
                            // count.
                            tbl.UpgradeOpen();
                            if (tbl.Rows.Count >= 14)
                            {
                                tbl.Cells[1, 1].TextString = m_Ataskaita.AtaskaitaMatavimuDataLaikas;
                                tbl.Cells[3, 1].TextString = MyCommands.MyActivityDetails.Pavadinimas + ", " + isskaieIsviedimas;
                                tbl.Cells[5, 1].TextString = atliktiDarbaiIsvedimas;
                                tbl.Cells[7, 1].TextString = m_Ataskaita.AtaskaitaPanaudotiPunktai;
                                tbl.Cells[9, 1].TextString = MyCommands.MyActivityDetails.GeodeziniaiInstrumentai;
                                string pasiektasTiklsumasAtaskaitoje = "–";
                                // Achieved accuracy is printed only when both values are present;
                                // otherwise the cell gets an en dash.
                                if (m_Ataskaita.AtaskaitaPasiektasHVKP95.Length > 0 && m_Ataskaita.AtaskaitaPasiektasVVKP95.Length > 0)
                                {
                                    pasiektasTiklsumasAtaskaitoje = "horizontalios padėties – " + m_Ataskaita.AtaskaitaPasiektasHVKP95 +
                                        ", vertikalios padėties – " + m_Ataskaita.AtaskaitaPasiektasVVKP95;
                                }
                                tbl.Cells[11, 1].TextString = pasiektasTiklsumasAtaskaitoje;
                                tbl.Cells[13, 1].TextString = m_Ataskaita.UzsakovasTikrasisUzsakovas;
                                lenteliuSkaitius++;
                            }
                            if (tbl.Rows.Count >= 22)
                            {
                                tbl.Cells[15, 1].TextString = planoTiklsumosIsvedimas;
                                tbl.Cells[17, 1].TextString = m_Ataskaita.UzsakymasObjektaiDidesniuTiklsumu;
                                tbl.Cells[19, 1].TextString = m_Ataskaita.AtaskaitaStatybosLeidimoNr;
                                tbl.Cells[21, 1].TextString = m_Ataskaita.AtaskaitaKitaTopoParengimoInfo;
                            }
                        }

                        //Jei ataskaitos lentele
                        if (tblStyle.Name == "SkaiTopas_AiskinamojoLentele" ||
                            tblStyle.Name == "SkaiTopas_GeoPagrindoLentele")
                        {
                            // Both styles share one cell layout: the contractor name, a three-line
                            // object summary joined with \P at cell 1,4, and KvalPazNr, name and
                            // report date in row 2. These tables are not counted.
                            if (tbl.Rows.Count >= 4)
                            {
                                string lenteleTitulinisPrierasas = " Objektas: " + m_Ataskaita.UzsakymasObjektoPavadinimas +
                                            "\\P TIIIS prašymo Nr.: " + m_Ataskaita.AtaskaitaTIIISNr +
                                            "\\P Plano tipas: " + m_Ataskaita.UzsakymasPlanoTipas;
                                tbl.UpgradeOpen();
                                tbl.Cells[0, 0].TextString = "\\fTimes New Roman|b1;" + MyCommands.MyActivityDetails.Pavadinimas;
                                tbl.Cells[1, 4].TextString = lenteleTitulinisPrierasas;
                                tbl.Cells[2, 0].TextString = fizinioAsmensKvalifikacijosAtestatoNr;
                                tbl.Cells[2, 1].TextString = sudarytojoVardasPavardeAtaskaitoje;
                                tbl.Cells[2, 3].TextString = m_Ataskaita.AtaskaitaData.ToShortDateString();
                            }
                        }

                        // Fills cells 1,1 and 3,1 with the geodetic-base free text and the
                        // coordinate line that IkeltGPkoordinates can build. This table is not
                        // counted.
                        if (tblStyle.Name == "SkaiTopas_GeoPagrindas")
                        {
                            if (tbl.Rows.Count >= 4)
                            {
                                tbl.UpgradeOpen();
                                tbl.Cells[1, 1].TextString = m_Ataskaita.AtaskaitaIrengtasGeodezinisPagrindas;
                                tbl.Cells[3, 1].TextString = m_Ataskaita.AtaskaitaGeodezinioPagrindoKoordinates;
                            }
                        }                        

                        // The scale denominator is LTSCALE times 1000, printed with no decimals.
                        // For example, LTSCALE 0.5 gives "M 1:500". This table is not counted.
                        if (tblStyle.Name == "SkaiTopas_PlanoPavadinimas")
                        {
                            if (tbl.Rows.Count >= 1)
                            {
                                tbl.UpgradeOpen();
                                tbl.Cells[0, 0].TextString = "\\fTimes New Roman|b1;" + m_Ataskaita.AtaskaitaPlanoPavadinimas +
                                    " M 1:" + MyExtensions.AsString(m_acCurDb.Ltscale * 1000, 0);
                            }
                        }

                        //Jei plano lentele
                        if (tblStyle.Name == "SkaiTopas_PlanoLentele")
                        {
                            // The highest row written is 7, so at least 8 rows are required. The
                            // customer cell shows the company name or a fixed private-person text.
                            if (tbl.Rows.Count >= 8)
                            {
                                tbl.UpgradeOpen();
                                tbl.Cells[0, 2].TextString = m_Ataskaita.AtaskaitaTIIISNr;
                                tbl.Cells[1, 2].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
                                tbl.Cells[2, 2].TextString = m_Ataskaita.UzsakymasPlanoTipas;
                                tbl.Cells[3, 0].TextString = "\\fTimes New Roman|b1;" + MyCommands.MyActivityDetails.Pavadinimas +
                                    ", " + MyCommands.MyActivityDetails.Kodas;
                                tbl.Cells[4, 4].TextString = "horizontalios padėties: " + m_Ataskaita.AtaskaitaPasiektasHVKP95;
                                tbl.Cells[4, 6].TextString = "vertikalios padėties: " + m_Ataskaita.AtaskaitaPasiektasVVKP95;
                                tbl.Cells[6, 0].TextString = fizinioAsmensKvalifikacijosAtestatoNr;
                                tbl.Cells[6, 1].TextString = sudarytojoVardasPavardeAtaskaitoje;
                                tbl.Cells[6, 3].TextString = m_Ataskaita.AtaskaitaData.ToShortDateString();
                                if (m_Ataskaita.UzsakovasYraImone)
                                {
                                    tbl.Cells[7, 1].TextString = m_Ataskaita.UzsakovasPavadinimas;
                                }
                                else
                                {
                                    tbl.Cells[7, 1].TextString = "Fizinis asmuo";
                                }
                                tbl.Cells[7, 5].TextString = m_Ataskaita.UzsakymasRangovas;
                                lenteliuSkaitius++;
                            }
                        }
                    }
                }
            }

            // The message is shown even when no table matched, in which case the count is 0. The
            // dialog stays open afterwards.
            System.Windows.MessageBox.Show("Maketai sėkmingai užpildyti (" + lenteliuSkaitius.ToString() + " vnt.)", "Pranešimas",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        #region Ikelt kita parengimo topografinei nuotraukai info

        /// <summary>
        /// Finds the target box through the context menu's PlacementTarget, like IkeltiPavyzdi.
        /// Unlike it, this handler inserts one fixed text whatever box the menu was opened on,
        /// replacing that box's content.
        /// </summary>
        private void IkeltiKitaParengimoInfoTopo_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            ContextMenu cm = (ContextMenu)mi.Parent;
            System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)cm.PlacementTarget;
            tb.Text = "gautas gretimo žemės sklypo, unikalus Nr. 4400-0000-0000, savininko žodinis sutikimas įeiti į jam priklausantį žemės sklypą";
        }

        /// <summary>
        /// Same pattern as IkeltiKitaParengimoInfoTopo, with a different fixed text.
        /// </summary>
        private void IkeltiKitaParengimoInfoTinklas_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            ContextMenu cm = (ContextMenu)mi.Parent;
            System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)cm.PlacementTarget;
            tb.Text = "visi su išmontuotu inžineriniu tinklu susiję įrenginiai yra išmontuoti";
        }
        #endregion

        #region MyClasses

        /// <summary>
        /// The list read from and written to the named object dictionary, shared by ref with
        /// m_Ataskaita, which is the binding source for every control.
        /// </summary>
        private List<string> m_ataskaitaDuomenys;        
        private Ataskaita m_Ataskaita;

        /// <summary>
        /// Set once in the constructor. Used by OK, the block scans and FillTables for every object
        /// they open.
        /// </summary>
        private Database m_acCurDb;
        private Transaction m_acTrans;

        #endregion

        /// <summary>
        /// Moves the window to the saved position on every activation. Returning to the dialog
        /// after working in AutoCAD therefore puts it back where it was when last deactivated.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            this.Left = Properties.Settings.Default.DlgAtaskaita_Left;
            this.Top = Properties.Settings.Default.DlgAtaskaita_Top;
        }

        /// <summary>
        /// Records the position in the settings object on each deactivation; Window_Activated reads
        /// these values back.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Properties.Settings.Default.DlgAtaskaita_Left = this.Left;
            Properties.Settings.Default.DlgAtaskaita_Top = this.Top;
        }
    }
}
