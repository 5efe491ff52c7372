/*
 * Backs the report dialog. Its state is a list of strings read from the drawing's named object
 * dictionary under the key SKAITOP2_ATASKAITA, wrapped in an Ataskaita object that is the
 * DataContext for the bound controls. Copy and paste buttons move either the customer fields or
 * every field between dialogs through the clipboard, as XML under two custom formats. Helper
 * buttons pull values from the drawing: survey point coordinates from model-space blocks, and
 * measurement date and time ranges from blocks the user picks. OK and FillTables_Click first call
 * updateSource so the bound object matches the screen; OK then saves the list, and
 * FillTables_Click writes the values into tables on the layouts, found by table style name.
 */
using SkaiTopas.ActivityDetails;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;
using ZwSoft.ZwCAD.DatabaseServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using Dbt = ZwSoft.ZwCAD.DatabaseServices;
using Er = ZwSoft.ZwCAD.Runtime.ErrorStatus;
using Exc = ZwSoft.ZwCAD.Runtime.Exception;
using Ged = ZwSoft.ZwCAD.Geometry;
using Ri = ZwSoft.ZwCAD.Internal;
using Rtm = ZwSoft.ZwCAD.Runtime;
using Zw = ZwSoft.ZwCAD;

namespace SkaiTopas.MyClasses.Ataskaita
{
  /// <summary>
  /// Logika, kuri atsako už ataskaitos parengimą
  /// </summary>

  public partial class Dlg_Ataskaita : Window
  {
    /// <summary>
    /// Registered clipboard format name for the customer fields only. UzsakovasKopijuoti_Click
    /// writes under this exact string and UzsakovasIklijuoti_Click reads under it, so both must
    /// keep using the same name.
    /// </summary>
    const string UzsakovasDataFormat = "Skaitop2UzsakovasData";
    /// <summary>
    /// A separate format for the full record, so a customer-only copy never satisfies the full
    /// paste check, and a full copy never satisfies the customer paste check.
    /// </summary>
    const string AtaskaitaDataFormat = "Skaitop2AtaskaitaData";

    /// <summary>
    /// The persisted list read from the dictionary. The same list variable is passed by ref to
    /// Ataskaita and is what OK_Click writes back.
    /// </summary>
    List<string> m_ataskaitaDuomenys;
    Ataskaita m_Ataskaita;

    /// <summary>
    /// Every GetObject call in the dialog goes through m_acTrans, so the dialog works only while
    /// the caller keeps that transaction open.
    /// </summary>
    Database m_acCurDb;
    Transaction m_acTrans;

    public Dlg_Ataskaita(Transaction acTrans, Database acCurDb)
    {
      InitializeComponent();
      // Loads the logo from the add-in's own assembly resources, using a pack URI built from
      // MyCommands.MyAssemblyName, and publishes it as the "Logo" resource for the XAML to look
      // up.
      BitmapImage logo = new BitmapImage(new Uri($"pack://application:,,,/{MyCommands.MyAssemblyName};component/Resources/logo.ico"));
      Resources["Logo"] = logo;
      
      m_acCurDb = acCurDb;
      m_acTrans = acTrans;
      // Reads the saved report data before Ataskaita is built, so the bound controls show the
      // stored values when the window opens.
      m_ataskaitaDuomenys = MyExtensions.ReadDataFromNOD(acCurDb, acTrans, "SKAITOP2_ATASKAITA");
      m_Ataskaita = new Ataskaita(ref m_ataskaitaDuomenys);

      // Bindings in the window resolve against m_Ataskaita, which is the object that updateSource
      // pushes control values into.
      DataContext = m_Ataskaita;
    }

    /// <summary>
    /// XML-serializable snapshot of the customer controls. XmlSerializer uses the property names as
    /// element names and skips unknown elements, so renaming a property makes that value come back
    /// null when XML from the old shape is pasted.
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
    /// The full record: the same ten customer fields, then the order (Uzsakymas) fields and the
    /// report (Ataskaita) fields, all as text, including the text of the two date pickers.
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
    /// GlobalLock returns a pointer to the start of the clipboard's global memory block, or zero
    /// when the block cannot be locked.
    /// </summary>
    [DllImport("kernel32.dll")]
    private static extern IntPtr GlobalLock(IntPtr hMem);

    [DllImport("kernel32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool GlobalUnlock(IntPtr hMem);

    /// <summary>
    /// GlobalSize reports the allocated size of the block, which can be larger than the number of
    /// bytes actually written into it.
    /// </summary>
    [DllImport("kernel32.dll")]
    private static extern UIntPtr GlobalSize(IntPtr hMem);

    /// <summary>
    /// Frees the medium returned by IDataObject.GetData; GetClipboardXml calls it once, in its
    /// outer finally.
    /// </summary>
    [DllImport("ole32.dll")]
    private static extern void ReleaseStgMedium(ref ComTypes.STGMEDIUM pmedium);

    /// <summary>
    /// Serializes the data to XML in memory and puts the stream on the clipboard under the given
    /// format. WPF stores stream contents as raw bytes in a global memory block, and that block is
    /// what GetClipboardXml reads back.
    /// </summary>
    private static void SetClipboardXml<T>(string format, T data)
    {
      MemoryStream ms = new MemoryStream();
      new XmlSerializer(typeof(T)).Serialize(ms, data);
      // Rewinds the stream so the clipboard copies the XML from its first byte, not from the end
      // position that Serialize leaves.
      ms.Position = 0;
      Clipboard.SetData(format, ms);
    }

    /// <summary>
    /// Reads back what SetClipboardXml stored and deserializes it to T. It returns null when the
    /// clipboard offers no COM data object or the memory cannot be locked, and throws if the XML
    /// does not match T.
    /// </summary>
    private static T GetClipboardXml<T>(string format) where T : class
    {
      ComTypes.IDataObject dataObject = Clipboard.GetDataObject() as ComTypes.IDataObject;
      if (dataObject == null)
        return null;

      // The format id comes from registering the same name that SetClipboardXml used.
      // DVASPECT_CONTENT with lindex -1 asks for the whole content, and TYMED_HGLOBAL makes
      // unionmember a global memory handle.
      ComTypes.FORMATETC formatEtc = new ComTypes.FORMATETC
      {
        cfFormat = (short)DataFormats.GetDataFormat(format).Id,
        dwAspect = ComTypes.DVASPECT.DVASPECT_CONTENT,
        lindex = -1,
        tymed = ComTypes.TYMED.TYMED_HGLOBAL
      };
      // GetData throws when the format is absent, which is why both callers check
      // Clipboard.ContainsData first.
      dataObject.GetData(ref formatEtc, out ComTypes.STGMEDIUM medium);
      try
      {
        IntPtr ptr = GlobalLock(medium.unionmember);
        if (ptr == IntPtr.Zero)
          return null;
        try
        {
          // Copies the whole block. The checked cast throws OverflowException instead of wrapping
          // if the block is larger than int.MaxValue bytes.
          byte[] bytes = new byte[checked((int)GlobalSize(medium.unionmember).ToUInt64())];
          Marshal.Copy(ptr, bytes, 0, bytes.Length);
          // Trims trailing zero bytes, because the block can be padded past the XML text. For
          // example, a 512-byte block holding 500 bytes of XML and 12 zeros gives a 500-byte
          // stream to the reader.
          int length = bytes.Length;
          while (length > 0 && bytes[length - 1] == 0) length--;
          using (XmlReader reader = XmlReader.Create(new MemoryStream(bytes, 0, length)))
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
        finally
        {
          // Unlocks before the outer finally releases the medium. This keeps the
          // unlock-then-release order even when deserialization throws.
          GlobalUnlock(medium.unionmember);
        }
      }
      finally
      {
        // Runs on every path after GetData, including the early null return when the lock fails.
        ReleaseStgMedium(ref medium);
      }
    }

    /// <summary>
    /// Takes values straight from the controls rather than from m_Ataskaita, so edits not yet
    /// pushed by updateSource are included. Combo boxes contribute their Text, which can be typed
    /// freely.
    /// </summary>
    private void UzsakovasKopijuoti_Click(object sender, RoutedEventArgs e)
    {
      UzsakovasDuomenys uz = new UzsakovasDuomenys();

      uz.Pavadinimas = tbUzsakovasPavadinimas.Text;
      uz.VadovoPareigos = cbUzsakovasVadovoPareigos.Text;
      uz.VadovoVardasPavarde = tbUzsakovasVadovoVardasPavarde.Text;
      uz.Kodas = tbUzsakovasKodas.Text;
      uz.Adresas = tbUzsakovasAdresas.Text;
      uz.ElPastas = tbUzsakovasElPastas.Text;
      uz.Telefonas = tbUzsakovasTelefonas.Text;
      uz.SudarymoVieta = tbUzsakovasSudarymoVieta.Text;
      uz.YraImone = chbUzsakovasYraImone.IsChecked.Value;
      uz.TikrasisUzsakovas = cbUzsakovasTikrasisUzsakovas.Text;

      // Empties the clipboard, then places the XML as the only format this handler adds.
      Clipboard.Clear();
      SetClipboardXml(UzsakovasDataFormat, uz);
    }

    /// <summary>
    /// Does nothing unless the clipboard holds the customer format, and also leaves the controls
    /// untouched when GetClipboardXml returns null. Only the controls change; m_Ataskaita gets the
    /// pasted values when updateSource runs or the bindings update.
    /// </summary>
    private void UzsakovasIklijuoti_Click(object sender, RoutedEventArgs e)
    {
      if (Clipboard.ContainsData(UzsakovasDataFormat))
      {
        UzsakovasDuomenys uz = GetClipboardXml<UzsakovasDuomenys>(UzsakovasDataFormat);
        if (uz == null)
          return;
        tbUzsakovasPavadinimas.Text = uz.Pavadinimas;
        cbUzsakovasVadovoPareigos.Text = uz.VadovoPareigos;
        tbUzsakovasVadovoVardasPavarde.Text = uz.VadovoVardasPavarde;
        tbUzsakovasKodas.Text = uz.Kodas;
        tbUzsakovasAdresas.Text = uz.Adresas;
        tbUzsakovasElPastas.Text = uz.ElPastas;
        tbUzsakovasTelefonas.Text = uz.Telefonas;
        tbUzsakovasSudarymoVieta.Text = uz.SudarymoVieta;
        chbUzsakovasYraImone.IsChecked = uz.YraImone;
        cbUzsakovasTikrasisUzsakovas.Text = uz.TikrasisUzsakovas;
      }
    }

    /// <summary>
    /// Same pattern as UzsakovasKopijuoti_Click, but it covers every field in the dialog and writes
    /// under AtaskaitaDataFormat.
    /// </summary>
    private void ViskaKopijuoti_Click(object sender, RoutedEventArgs e)
    {
      AtaskaitaDuomenys uz = new AtaskaitaDuomenys();

      uz.Pavadinimas = tbUzsakovasPavadinimas.Text;
      uz.VadovoPareigos = cbUzsakovasVadovoPareigos.Text;
      uz.VadovoVardasPavarde = tbUzsakovasVadovoVardasPavarde.Text;
      uz.Kodas = tbUzsakovasKodas.Text;
      uz.Adresas = tbUzsakovasAdresas.Text;
      uz.ElPastas = tbUzsakovasElPastas.Text;
      uz.Telefonas = tbUzsakovasTelefonas.Text;
      uz.SudarymoVieta = tbUzsakovasSudarymoVieta.Text;
      uz.YraImone = chbUzsakovasYraImone.IsChecked.Value;
      uz.TikrasisUzsakovas = cbUzsakovasTikrasisUzsakovas.Text;
      // Takes the date picker's displayed Text, not SelectedDate. On paste, that text is assigned
      // back to the picker's Text, which the picker parses.
      uz.UzsakymasData = dpUzsakymasData.Text;
      uz.UzsakymasObjektoPavadinimas = tbUzsakymasObjektoPavadinimas.Text ;
      uz.UzsakymasObjektoAdresas = tbUzsakymasObjektoAdresas.Text;
      uz.UzsakymasPlanoTipas = cbUzsakymasPlanoTipas.Text;
      uz.UzsakymasKitaInformacija = tbUzsakymasKitaInformacija.Text;
      uz.UzsakymasHVKP95 = tbUzsakymasHVKP95.Text;
      uz.UzsakymasVVKP95KietuPavirsiu = tbUzsakymasVVKP95KietuPavirsiu.Text;
      uz.UzsakymasVVKP95KituPavirsiu = tbUzsakymasVVKP95KituPavirsiu.Text;
      uz.UzsakymasObjektaiDidesniuTiklsumu = tbUzsakymasObjektaiDidesniuTiklsumu.Text;
      uz.UzsakymasTeritorija = cbUzsakymasTeritorija.Text;
      uz.UzsakymasVamzdziai = tbUzsakymasVamzdziai.Text;
      uz.UzsakymasSlegis = cbUzsakymasSlegis.Text;
      uz.UzsakymasProfiliai = cbUzsakymasProfiliai.Text;
      uz.UzsakymasRangovas = cbUzsakymasRangovas.Text;
      uz.UzsakymasTinklaiKitiReikalavimai = cbUzsakymasTinklaiKitiReikalavimai.Text;
      uz.AtaskaitaData = dpAtaskaitaData.Text;
      uz.AtaskaitaPavadinimas = tbAtaskaitaPavadinimas.Text ;
      uz.AtaskaitaPlanoPavadinimas = cbAtaskaitaPlanoPavadininmas.Text;
      uz.AtaskaitaZymuo = tbAtaskaitaZymuo.Text;
      uz.AtaskaitaTIIISNr = tbAtaskaitaTIIISNr.Text;
      uz.AtaskaitaMatavimuDataLaikas = tbAtaskaitaMatavimuDataLaikas.Text;
      uz.AtaskaitaPanaudotiPunktai = cbAtaskaitaPanaudotiPunktai.Text;
      uz.AtaskaitaIrengtasGeodezinisPagrindas = tbAtaskaitaIrengtasGeodezinisPagrindas.Text;
      uz.AtaskaitaGeodezinioPagrindoKoordinates = tbAtaskaitaGeodezinioPagrindoKoordinates.Text;
      uz.AtaskaitaPasiektasHVKP95 = tbAtaskaitaPasiektasHVKP95.Text;
      uz.AtaskaitaPasiektasVVKP95 = tbAtaskaitaPasiektasVVKP95.Text;
      uz.AtaskaitaStatybosLeidimoNr = tbAtaskaitaStatybosLeidimoNr.Text;
      uz.AtaskaitaKitaTopoParengimoInfo = tbAtaskaitaKitaTopoParengimoInfo.Text;

      Clipboard.Clear();
      SetClipboardXml(AtaskaitaDataFormat, uz);
    }

    /// <summary>
    /// Mirror of ViskaKopijuoti_Click. It fills every control from the full record and returns
    /// early when the format is missing or deserialization yields null.
    /// </summary>
    private void ViskaIklijuoti_Click(object sender, RoutedEventArgs e)
    {
      if (Clipboard.ContainsData(AtaskaitaDataFormat))
      {
        AtaskaitaDuomenys uz = GetClipboardXml<AtaskaitaDuomenys>(AtaskaitaDataFormat);
        if (uz == null)
          return;

        tbUzsakovasPavadinimas.Text = uz.Pavadinimas;
        cbUzsakovasVadovoPareigos.Text = uz.VadovoPareigos;
        tbUzsakovasVadovoVardasPavarde.Text = uz.VadovoVardasPavarde;
        tbUzsakovasKodas.Text = uz.Kodas;
        tbUzsakovasAdresas.Text = uz.Adresas;
        tbUzsakovasElPastas.Text = uz.ElPastas;
        tbUzsakovasTelefonas.Text = uz.Telefonas;
        tbUzsakovasSudarymoVieta.Text = uz.SudarymoVieta;
        chbUzsakovasYraImone.IsChecked = uz.YraImone;
        cbUzsakovasTikrasisUzsakovas.Text = uz.TikrasisUzsakovas;
        dpUzsakymasData.Text = uz.UzsakymasData;
        tbUzsakymasObjektoPavadinimas.Text = uz.UzsakymasObjektoPavadinimas;
        tbUzsakymasObjektoAdresas.Text = uz.UzsakymasObjektoAdresas;
        cbUzsakymasPlanoTipas.Text = uz.UzsakymasPlanoTipas;
        tbUzsakymasKitaInformacija.Text = uz.UzsakymasKitaInformacija;
        tbUzsakymasHVKP95.Text = uz.UzsakymasHVKP95;
        tbUzsakymasVVKP95KietuPavirsiu.Text = uz.UzsakymasVVKP95KietuPavirsiu;
        tbUzsakymasVVKP95KituPavirsiu.Text = uz.UzsakymasVVKP95KituPavirsiu;
        tbUzsakymasObjektaiDidesniuTiklsumu.Text = uz.UzsakymasObjektaiDidesniuTiklsumu;
        cbUzsakymasTeritorija.Text = uz.UzsakymasTeritorija;
        tbUzsakymasVamzdziai.Text = uz.UzsakymasVamzdziai;
        cbUzsakymasSlegis.Text = uz.UzsakymasSlegis;
        cbUzsakymasProfiliai.Text = uz.UzsakymasProfiliai;
        cbUzsakymasRangovas.Text = uz.UzsakymasRangovas;
        cbUzsakymasTinklaiKitiReikalavimai.Text = uz.UzsakymasTinklaiKitiReikalavimai;
        dpAtaskaitaData.Text = uz.AtaskaitaData;
        tbAtaskaitaPavadinimas.Text = uz.AtaskaitaPavadinimas;
        cbAtaskaitaPlanoPavadininmas.Text = uz.AtaskaitaPlanoPavadinimas;
        tbAtaskaitaZymuo.Text = uz.AtaskaitaZymuo;
        tbAtaskaitaTIIISNr.Text = uz.AtaskaitaTIIISNr;
        tbAtaskaitaMatavimuDataLaikas.Text = uz.AtaskaitaMatavimuDataLaikas;
        cbAtaskaitaPanaudotiPunktai.Text = uz.AtaskaitaPanaudotiPunktai;
        tbAtaskaitaIrengtasGeodezinisPagrindas.Text = uz.AtaskaitaIrengtasGeodezinisPagrindas;
        tbAtaskaitaGeodezinioPagrindoKoordinates.Text = uz.AtaskaitaGeodezinioPagrindoKoordinates;
        tbAtaskaitaPasiektasHVKP95.Text = uz.AtaskaitaPasiektasHVKP95;
        tbAtaskaitaPasiektasVVKP95.Text = uz.AtaskaitaPasiektasVVKP95;
        tbAtaskaitaStatybosLeidimoNr.Text = uz.AtaskaitaStatybosLeidimoNr;
        tbAtaskaitaKitaTopoParengimoInfo.Text = uz.AtaskaitaKitaTopoParengimoInfo;
      }
    }

    private void IkeltiPavyzdi_Click(object sender, RoutedEventArgs e)
    {
      // Shared by context-menu items on several text boxes. The target box is found through the
      // menu's PlacementTarget, so the item must sit directly in a ContextMenu opened on a
      // TextBox, or these casts throw.
      MenuItem menu = (MenuItem)sender;
      ContextMenu cm = (ContextMenu)menu.Parent;
      TextBox tb = (TextBox)cm.PlacementTarget;
      // Chooses the sample text by the box's name. A box with any other name is left unchanged.
      if (tb.Name == "tbAtaskaitaIrengtasGeodezinisPagrindas")
        tb.Text = "pastovūs taškai Nr. 1, 2, 4 įtvirtinti metaliniais strypais, laikinas taškas Nr. 3 " +
          "įtvirtintas mediniu kuokiuku su įkalta vinimi. Geodezinio pagrindo taškų Nr. 1 – 3 padėtis " +
          "nustatyta GPNS metodu, matuota 3-jose LitPos RTKNet prisijungimo sesijose, vienoje sesijoje " +
          "atliekant mažiausiai 3 matavimus, galutinės geodezinio pagrindo taškų padėties koordinatės " +
          "apskaičiuotos taikant svorinio vidurkio formulę. Geodezinio pagrindo taško Nr. 4 padėtis " +
          "nustatyta naudojant kabantį (ištęstą, uždarą) geodezinį ėjimą nuo geodezinio pagrindo taškų " +
          "Nr. 1, 3. Geodezinio pagrindo taškų Nr. 1 – 3 altitudės patikslintos uždaru geometrinio " +
          "niveliavimo ėjimu";
      // Fills in today's date in the current culture's short format, followed by a fixed
      // working-hours range.
      if (tb.Name == "tbAtaskaitaMatavimuDataLaikas")
        tb.Text = DateTime.Today.ToShortDateString() + ", 8:00–17:00";
    }

    /// <summary>
    /// Order matters. updateSource pushes screen values into m_Ataskaita, Savybes_DuomenuSarasas is
    /// called on it, and only then is m_ataskaitaDuomenys written back under the same key the
    /// constructor read.
    /// </summary>
    private void OK_Click(object sender, RoutedEventArgs e)
    {
      updateSource();

      m_Ataskaita.Savybes_DuomenuSarasas();
      MyExtensions.WriteDataToNOD(m_acCurDb, m_acTrans, "SKAITOP2_ATASKAITA", m_ataskaitaDuomenys);

      Close();
    }

    /// <summary>
    /// Closes without calling updateSource or writing to the dictionary, so nothing entered in this
    /// session is saved.
    /// </summary>
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private static readonly Regex regexPositiveIntegerNumber =
      new Regex("[0-9]");

    private void PreviewTextInputPositiveIntegerNumber(object sender, TextCompositionEventArgs e)
    {
      // Marking the event handled blocks the input. IsMatch succeeds when the typed text contains
      // a digit, so a keystroke of "7" passes and "a" is rejected.
      e.Handled = !regexPositiveIntegerNumber.IsMatch(e.Text);
    }

    private void CbUzsakymasPlanoTipas_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // SelectedIndex is -1 when nothing is selected, and that case returns early.
      int currentIndex = (sender as ComboBox).SelectedIndex;

      if (currentIndex < 0)
        return;

      // Plan type ids are one greater than the list index. For example, selecting the first item
      // (index 0) looks up id 1, and that same 1-based id is passed to
      // GeneruokGalimusPlanoPavadinimus below.
      currentIndex++;

      SkaiTopasDataSet.PlanoTipai_Row list = MyCommands.DataSet.PlanoTipai.FindById(currentIndex);
      if (list == null)
        return;

      // Sets the report title from the report row linked to the plan type, then has Ataskaita
      // rebuild the plan name choices for the same id.
      string val = MyCommands.DataSet.Ataskaitos.FindById(list.Ataskaitos_ID).Pavadinimas;
      tbAtaskaitaPavadinimas.Text = val;
      m_Ataskaita.GeneruokGalimusPlanoPavadinimus(currentIndex);
    }

    private void TiklsumoKlases_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // A null or non-string selected item makes the as-cast yield null, and then none of the
      // three boxes change.
      string currentItem = (sender as ComboBox).SelectedItem as string;

      if (currentItem != null)
      {
        // Presets the three requested accuracy boxes from the selected class. For example, "B"
        // gives 20, 10 and 20. Any other string clears all three boxes.
        switch (currentItem)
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
    /// Pushes each listed control's current value into its binding source on m_Ataskaita. OK_Click
    /// and FillTables_Click call it first so they read what is on screen. A bound control not in
    /// this list updates only through its binding's own trigger.
    /// </summary>
    private void updateSource()
    {
      tbAtaskaitaGeodezinioPagrindoKoordinates.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbAtaskaitaIrengtasGeodezinisPagrindas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbAtaskaitaKitaTopoParengimoInfo.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbAtaskaitaPasiektasHVKP95.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbAtaskaitaPasiektasVVKP95.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbAtaskaitaPavadinimas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbAtaskaitaStatybosLeidimoNr.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbAtaskaitaTIIISNr.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbAtaskaitaZymuo.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbAtaskaitaMatavimuDataLaikas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      cbAtaskaitaPanaudotiPunktai.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      cbAtaskaitaPlanoPavadininmas.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      // Date pickers push SelectedDate, so m_Ataskaita receives a date value rather than the
      // picker's text.
      dpAtaskaitaData.GetBindingExpression(DatePicker.SelectedDateProperty).UpdateSource();
      tbUzsakovasAdresas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakovasElPastas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakovasKodas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakovasPavadinimas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakovasSudarymoVieta.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakovasTelefonas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakovasVadovoVardasPavarde.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      cbUzsakovasVadovoPareigos.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      chbUzsakovasYraImone.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
      cbUzsakovasTikrasisUzsakovas.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      tbUzsakymasHVKP95.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakymasKitaInformacija.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakymasObjektaiDidesniuTiklsumu.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakymasObjektoAdresas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakymasObjektoPavadinimas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      cbUzsakymasRangovas.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      tbUzsakymasVamzdziai.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakymasVVKP95KietuPavirsiu.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      tbUzsakymasVVKP95KituPavirsiu.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      cbUzsakymasPlanoTipas.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      cbUzsakymasProfiliai.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      cbUzsakymasSlegis.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      cbUzsakymasTeritorija.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      cbUzsakymasTinklaiKitiReikalavimai.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
      dpUzsakymasData.GetBindingExpression(DatePicker.SelectedDateProperty).UpdateSource();
    }

    /// <summary>
    /// Collects survey point blocks from model space and writes them into the coordinates box as a
    /// single line of text.
    /// </summary>
    private void IkeltGPkoordinates_Click(object sender, RoutedEventArgs e)
    {
      var blkTblAll = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
      var blkTblRec = (BlockTableRecord)m_acTrans.GetObject(blkTblAll[BlockTableRecord.ModelSpace], OpenMode.ForRead);

      List<GeodezinioPagrindoTaskas_StringNumber> chtt = new List<GeodezinioPagrindoTaskas_StringNumber>();
      List<GeodezinioPagrindoTaskas_IntNumber> chtt_ = new List<GeodezinioPagrindoTaskas_IntNumber>();

      foreach (ObjectId objId in blkTblRec)
      {
        // Checks the DXF class name before opening, so only block references are opened from the
        // transaction.
        if (objId.ObjectClass.DxfName == "INSERT")
        {
          BlockReference blkRef = (BlockReference)m_acTrans.GetObject(objId, OpenMode.ForRead);
          string originName = MyExtensions.OriginName(blkRef);

          // Matches the block's origin name from MyExtensions.OriginName against four fixed block
          // names.
          if (originName == "1108" || originName == "1107" ||
              originName == "1202" || originName == "1203")
          {
            var allAtt = MyExtensions.GetAllAttribRefValues(blkRef, m_acTrans);

            string hsTFrom = string.Empty;
            string heightTFrom = string.Empty;

            if (allAtt.ContainsKey("Numeris")) hsTFrom = allAtt["Numeris"];
            if (allAtt.ContainsKey("Altitude")) heightTFrom = allAtt["Altitude"];

            // A block is used only when both the Numeris and Altitude attributes exist and are
            // non-empty.
            if (hsTFrom.Length > 0 && heightTFrom.Length > 0)
            {
              // Numeric point numbers go to the integer list so they sort by value; all other
              // numbers go to the string list.
              if (MyExtensions.IsNumeric(hsTFrom))
              {
                bool isSuccess;
                // Coordinates are formatted to two decimals, with Position.Y passed before
                // Position.X. The ToMyInteger success flag is not consulted.
                GeodezinioPagrindoTaskas_IntNumber chStn = new GeodezinioPagrindoTaskas_IntNumber(
                  MyExtensions.ToMyInteger(hsTFrom, out isSuccess), 
                  MyExtensions.AsString(blkRef.Position.Y, 2), 
                  MyExtensions.AsString(blkRef.Position.X, 2), 
                  heightTFrom);
                chtt_.Add(chStn);
              }
              else
              {
                GeodezinioPagrindoTaskas_StringNumber chStn = new GeodezinioPagrindoTaskas_StringNumber(
                  hsTFrom, 
                  MyExtensions.AsString(blkRef.Position.Y, 2), 
                  MyExtensions.AsString(blkRef.Position.X, 2), 
                  heightTFrom);
                chtt.Add(chStn);
              }
            }
          }
        }
      }

      // Integer numbers sort ascending and are listed first, then text numbers sorted by string
      // comparison. For example, the numbers 10, 2 and A1 come out as 2, 10, A1.
      chtt_.Sort((a, b) => a.Numeris.CompareTo(b.Numeris));
      chtt.Sort((a, b) => a.Numeris.CompareTo(b.Numeris));

      List<GeodezinioPagrindoTaskas_StringNumber> chtt__ = new List<GeodezinioPagrindoTaskas_StringNumber>();

      foreach (var item in chtt_)
      {
        chtt__.Add(new GeodezinioPagrindoTaskas_StringNumber(item.Numeris.ToString(), item.X, item.Y, item.H));
      }

      chtt__.AddRange(chtt);

      // Entries are joined as "Nr. n X=… Y=… H=…", separated by ", ". With no matching blocks, the
      // box keeps its previous text.
      int counter = chtt__.Count;
      string info = "";

      if (counter > 0)
      {
        for (int i = 0; i < counter; i++)
        {
          string variable = string.Format("Nr. {0} X={1} Y={2} H={3}", chtt__[i].Numeris, chtt__[i].X, chtt__[i].Y, chtt__[i].H);
          if (i == 0) info = variable; else info += ", " + variable;
        }

        tbAtaskaitaGeodezinioPagrindoKoordinates.Text = info;
      }

      blkTblRec.Dispose();
      blkTblAll.Dispose();
    }

    private void IkeltMatavimuDataLaika_Click(object sender, RoutedEventArgs e)
    {
      // Uses the active document's editor, so the picks happen in whichever drawing is active.
      Editor ed = Zw.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

      // StartUserInteraction lets the editor take picks while this window is open. Disposing the
      // result at the end of the using returns control to the window.
      using (ed.StartUserInteraction(this))
      {
        // Pirmas zingsnis - parenkame bloka identifikavimui.
        TypedValue[] acTypValAr0 = new TypedValue[1];
        // DXF group 0 with "INSERT" limits the first pick to block references, and SingleOnly ends
        // the prompt after one object.
        acTypValAr0.SetValue(new TypedValue(0, "INSERT"), 0);
        SelectionFilter sf0 = new SelectionFilter(acTypValAr0);

        PromptSelectionOptions opts0 = new PromptSelectionOptions();
        opts0.MessageForAdding = "\n" + "Parink matavimo taško bloką jo pavadinimo identifikavimui: ";
        opts0.SingleOnly = true;

        PromptSelectionResult rez0 = ed.GetSelection(opts0, sf0);

        if (rez0.Status == PromptStatus.OK)
        {
          var blockReferenceObj = (BlockReference)m_acTrans.GetObject(rez0.Value[0].ObjectId, OpenMode.ForRead);
          // The picked block's origin name becomes the key for the second selection.
          string humanObjSysNm = MyExtensions.OriginName(blockReferenceObj);

          TypedValue[] acTypValAr = new TypedValue[4];
          acTypValAr.SetValue(new TypedValue((int)Dbt.DxfCode.Operator, "<AND"), 0);
          acTypValAr.SetValue(new TypedValue((int)Dbt.DxfCode.Start, "Insert"), 1);
          // The comma-separated wildcard accepts the name itself or anonymous names starting with
          // *U; the backquote makes the first asterisk literal. References to dynamic blocks carry
          // anonymous names, and the OriginName check below drops anonymous references of other
          // blocks.
          acTypValAr.SetValue(new TypedValue((int)Dbt.DxfCode.BlockName, humanObjSysNm + ",`*U*"), 2);
          acTypValAr.SetValue(new TypedValue((int)Dbt.DxfCode.Operator, "AND>"), 3);
          SelectionFilter sf = new SelectionFilter(acTypValAr);

          PromptSelectionOptions opts1 = new PromptSelectionOptions();
          opts1.MessageForAdding = "\n" + "Parink matavimų taškų blokus datos ir laiko ataskaitai (įvesk \"ALL\" visiems): ";

          PromptSelectionResult rez = ed.GetSelection(opts1, sf);

          if (rez.Status == PromptStatus.OK)
          {
            List<DateTime> chck = new List<DateTime>();
            // Attribute pairs are tried by index: DATA with LAIKAS, and DATE with TIME. A block
            // holding both pairs contributes two readings. A joined date and time that
            // DateTime.TryParse rejects under the current culture is skipped.
            List<string> keyData = new List<string>() { "DATA", "DATE" };
            List<string> keyTime = new List<string>() { "LAIKAS", "TIME" };
            foreach (SelectedObject selObj in rez.Value)
            {
              ObjectId objBlkRefId = selObj.ObjectId;
              var blkRef = (BlockReference)m_acTrans.GetObject(objBlkRefId, OpenMode.ForRead);
              if (MyExtensions.OriginName(blkRef) != humanObjSysNm) { continue; }
              var attrDict = MyExtensions.GetAllAttribRefValues(blkRef, m_acTrans);
              for (int i = 0; i < keyData.Count; i++)
              {
                if (attrDict.ContainsKey(keyData[i]) && attrDict.ContainsKey(keyTime[i]))
                {
                  string date_obj = attrDict[keyData[i]] + " " + attrDict[keyTime[i]];
                  bool isSuccess = DateTime.TryParse(date_obj, out DateTime returnDate);
                  if (isSuccess) chck.Add(returnDate);
                }
              }
            }
            // Groups readings per day. The yyyy-MM-dd keys sort as text in calendar order, so the
            // SortedDictionary lists days chronologically.
            SortedDictionary<string, List<DateTime>> dict =
              new SortedDictionary<string, List<DateTime>>();

            foreach (DateTime item in chck)
            {
              string key = item.ToString("yyyy-MM-dd");

              if (dict.ContainsKey(key))
              {
                dict[key].Add(item);
              }
              else
              {
                dict.Add(key, new List<DateTime>() { item });
              }
            }
            string info = "";
            int counter = 0;

            // For each day, writes the earliest and latest time. Readings at 08:15 and 16:40 give
            // "day, 08:15–16:40"; a single reading gives the same time on both sides. Days are
            // joined with "; ".
            foreach (string item in dict.Keys)
            {
              List<DateTime> resultList = dict[item].OrderBy(x => x.TimeOfDay).ToList();
              counter++;
              string minTime = resultList[0].ToString("HH:mm");
              string maxTime = minTime;
              if (resultList.Count > 1)
              {
                maxTime = resultList[resultList.Count - 1].ToString("HH:mm");
              }
              if (counter == 1)
                info = item + ", " + minTime + "–" + maxTime;
              else
                info += "; " + item + ", " + minTime + "–" + maxTime;
            }
            // When no valid reading was found, the box keeps its previous text.
            if (info.Length > 0)
              tbAtaskaitaMatavimuDataLaikas.Text = info;
          }
        }
      }
    }

    /// <summary>
    /// Walks the block records of every layout, including model space through the Model layout.
    /// Tables are recognized by table style name, and each style has a minimum row count checked
    /// before its cells are written.
    /// </summary>
    private void FillTables_Click(object sender, RoutedEventArgs e)
    {
      updateSource();

      DBDictionary LayoutDict = (DBDictionary)m_acTrans.GetObject(m_acCurDb.LayoutDictionaryId, OpenMode.ForRead);
      int currCounter = 0;
      string contactDetail = "";

      // Builds the contact line for the surveying company itself from MyActivityDetails. A company
      // gets its code; an individual gets the individual activity certificate number.
      if (MyCommands.MyActivityDetails.YraImone)
        contactDetail = $"kodas: {MyCommands.MyActivityDetails.Kodas}, " +
          $"adresas: {MyCommands.MyActivityDetails.Adresas}, " +
          $"el. paštas: {MyCommands.MyActivityDetails.ElPastas}, " +
          $"telefonas: {MyCommands.MyActivityDetails.Telefonas}";
      else
        contactDetail = $"individualios veiklos pažymos Nr.: {MyCommands.MyActivityDetails.Kodas}, " +
          $"adresas: {MyCommands.MyActivityDetails.Adresas}, " +
          $"el. paštas: {MyCommands.MyActivityDetails.ElPastas}, " +
          $"telefonas: {MyCommands.MyActivityDetails.Telefonas}";

      string hvkp95UzsakymasUI = "–";
      string hvkp95UzsakymasCSV = "–";

      // The requested-accuracy text is built only when all three values are non-empty; otherwise
      // it stays "–". The UI version separates lines with \P, the MText paragraph break used in
      // table cells, while the CSV version is one line.
      if (m_Ataskaita.UzsakymasHVKP95.Length > 0 && 
          m_Ataskaita.UzsakymasVVKP95KietuPavirsiu.Length > 0 && 
          m_Ataskaita.UzsakymasVVKP95KituPavirsiu.Length > 0)
      {
        hvkp95UzsakymasUI =
          "Horizontalios tvirtų kontūrų – " + m_Ataskaita.UzsakymasHVKP95 + 
          " cm;" + "\\P" +
          "Vertikalios kietų paviršių – " + m_Ataskaita.UzsakymasVVKP95KietuPavirsiu + 
          " cm;" + "\\P" +
          "Vertikalios kitų paviršių – " + m_Ataskaita.UzsakymasVVKP95KituPavirsiu + 
          " cm.";

        hvkp95UzsakymasCSV =
          "horizontalios tvirtų kontūrų – " + 
          m_Ataskaita.UzsakymasHVKP95 + " cm; " +
          "vertikalios kietų paviršių – " + 
          m_Ataskaita.UzsakymasVVKP95KietuPavirsiu + 
          " cm; " +
          "vertikalios kitų paviršių – " + 
          m_Ataskaita.UzsakymasVVKP95KituPavirsiu + 
          " cm.";
      }

      string matuotojasVardasPavarde = "–";
      string kvalPazymosNr = "–";
      string angazavimasAktas = "–";
      int counterTwo = 0;

      // The first specialist supplies the surveyor name and qualification number. Every
      // specialist, the first included, adds "position name – work" to angazavimasAktas, joined by
      // ", ". With no specialists, all three values stay "–".
      foreach (ActivityDetails.ActivityDetails.Specialistas item in MyCommands.MyActivityDetails.Specialistai)
      {
        counterTwo++;
        if (counterTwo == 1)
        {
          angazavimasAktas = item.Pareigos + " " + item.VardasPavarde + " – "
          + item.AtliktiDarbai;
          matuotojasVardasPavarde = item.VardasPavarde;
          kvalPazymosNr = item.KvalPazNr;
        }
        else
        {
          angazavimasAktas += ", " + item.Pareigos + " " + item.VardasPavarde + " – " +
            item.AtliktiDarbai;
        }
      }

      foreach (DBDictionaryEntry item in LayoutDict)
      {
        Layout layout = (Layout)m_acTrans.GetObject(item.Value, OpenMode.ForRead);
        // Each layout record is opened for write. Tables are opened for read and upgraded only
        // when a style matches.
        BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);
        foreach (ObjectId BtrId in btr)
        {
          if (BtrId.ObjectClass.DxfName == "ACAD_TABLE")
          {
            var aTable = (Table)m_acTrans.GetObject(BtrId, OpenMode.ForRead);
            TableStyle ts = (TableStyle)m_acTrans.GetObject(aTable.TableStyle, OpenMode.ForRead);


            // The title table needs at least 11 rows because cell row 10 is written.
            if (ts.Name == "SkaiTopas_Titulinis" && aTable.Rows.Count >= 11)
            {
              aTable.UpgradeOpen();
              aTable.Cells[0, 0].TextString = MyCommands.MyActivityDetails.Pavadinimas;
              aTable.Cells[1, 0].TextString = contactDetail;
              aTable.Cells[3, 1].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
              // The MText font code \f…|b1; switches the cell text to bold Times New Roman.
              aTable.Cells[5, 0].TextString = "\\fTimes New Roman|b1;" + m_Ataskaita.AtaskaitaPavadinimas;
              aTable.Cells[7, 1].TextString = m_Ataskaita.UzsakymasPlanoTipas;
              aTable.Cells[8, 1].TextString = m_Ataskaita.AtaskaitaZymuo;
              aTable.Cells[10, 2].TextString = m_Ataskaita.AtaskaitaTIIISNr;
              currCounter++;
            }

            if (ts.Name == "SkaiTopas_Uzsakymas" && aTable.Rows.Count >= 27)
            {
              aTable.UpgradeOpen();

              // The customer's own YraImone flag decides the layout. A company gets its name and
              // code; a private person gets the manager name field and no code.
              if (m_Ataskaita.UzsakovasYraImone)
              {
                aTable.Cells[0, 0].TextString = m_Ataskaita.UzsakovasPavadinimas;
                aTable.Cells[1, 0].TextString = $"kodas: {m_Ataskaita.UzsakovasKodas}, " +
                  $"adresas: {m_Ataskaita.UzsakovasAdresas}, " +
                  $"el. paštas: {m_Ataskaita.UzsakovasElPastas}, " +
                  $"telefonas: {m_Ataskaita.UzsakovasTelefonas}";
              }
              else
              {
                aTable.Cells[0, 0].TextString = m_Ataskaita.UzsakovasVadovoVardasPavarde;
                aTable.Cells[1, 0].TextString = $"adresas: {m_Ataskaita.UzsakovasAdresas}, " +
                  $"el. paštas: {m_Ataskaita.UzsakovasElPastas}, " +
                  $"telefonas: {m_Ataskaita.UzsakovasTelefonas}";
              }

              // Fixes the text height of the contact cell at 2.0 drawing units, independent of the
              // table style.
              aTable.Cells[1, 0].TextHeight = 2.0;

              if (MyCommands.MyActivityDetails.YraImone)
              {
                aTable.Cells[3, 0].TextString = MyCommands.MyActivityDetails.PavadinimasKilmininkas + " " +
                  MyCommands.MyActivityDetails.VadovoPareigosNaudininkas;
              }
              else
              {
                aTable.Cells[3, 0].TextString = MyCommands.MyActivityDetails.PavadinimasKilmininkas;
              }

              // Dates are written with ToShortDateString, so their format follows the current
              // culture.
              aTable.Cells[7, 0].TextString = m_Ataskaita.UzsakymasData.ToShortDateString();
              aTable.Cells[8, 0].TextString = m_Ataskaita.UzsakovasSudarymoVieta;
              aTable.Cells[11, 1].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
              aTable.Cells[12, 1].TextString = m_Ataskaita.UzsakymasObjektoAdresas;
              aTable.Cells[13, 1].TextString = m_Ataskaita.UzsakymasPlanoTipas;
              aTable.Cells[14, 1].TextString = m_Ataskaita.UzsakymasKitaInformacija;
              aTable.Cells[16, 1].TextString = hvkp95UzsakymasUI;
              aTable.Cells[17, 1].TextString = m_Ataskaita.UzsakymasObjektaiDidesniuTiklsumu;
              aTable.Cells[18, 1].TextString = m_Ataskaita.UzsakymasTeritorija;
              aTable.Cells[20, 1].TextString = m_Ataskaita.UzsakymasVamzdziai;
              aTable.Cells[21, 1].TextString = m_Ataskaita.UzsakymasSlegis;
              aTable.Cells[22, 1].TextString = m_Ataskaita.UzsakymasProfiliai;
              aTable.Cells[23, 1].TextString = m_Ataskaita.UzsakymasRangovas;
              aTable.Cells[24, 1].TextString = m_Ataskaita.UzsakymasTinklaiKitiReikalavimai;

              // A fixed run of 25 spaces separates the manager's position from the name on the
              // signature line.
              string Vorai = "                         ";

              if (m_Ataskaita.UzsakovasYraImone)
              {
                aTable.Cells[26, 0].TextString = m_Ataskaita.UzsakovasPavadinimas + " " +
                  m_Ataskaita.UzsakovasVadovoPareigos + Vorai + m_Ataskaita.UzsakovasVadovoVardasPavarde;
              }
              else
              {
                aTable.Cells[26, 0].TextString = m_Ataskaita.UzsakovasVadovoVardasPavarde;
              }

              currCounter++;
            }


            if (ts.Name == "SkaiTopas_Aiskinamasis3")
            {
              // Upgrades the table before checking rows, so a table with this style is opened for
              // write even when it is too short. Rows up to 13 need at least 14 rows, and rows
              // 15–21 need at least 22.
              aTable.UpgradeOpen();
              if (aTable.Rows.Count >= 14)
              {
                aTable.Cells[1, 1].TextString = m_Ataskaita.AtaskaitaMatavimuDataLaikas;
                aTable.Cells[3, 1].TextString = MyCommands.MyActivityDetails.Pavadinimas + ", " + contactDetail;
                aTable.Cells[5, 1].TextString = angazavimasAktas;
                aTable.Cells[7, 1].TextString = m_Ataskaita.AtaskaitaPanaudotiPunktai;
                aTable.Cells[9, 1].TextString = MyCommands.MyActivityDetails.GeodeziniaiInstrumentai;
                string hvkp95Pasiektas = "–";


                // Achieved accuracy is written only when both values are non-empty; otherwise the
                // cell gets "–".
                if (m_Ataskaita.AtaskaitaPasiektasHVKP95.Length > 0 && 
                    m_Ataskaita.AtaskaitaPasiektasVVKP95.Length > 0)
                {
                  hvkp95Pasiektas = "horizontalios padėties – " + m_Ataskaita.AtaskaitaPasiektasHVKP95 +
                    ", vertikalios padėties – " + m_Ataskaita.AtaskaitaPasiektasVVKP95;
                }

                aTable.Cells[11, 1].TextString = hvkp95Pasiektas;
                aTable.Cells[13, 1].TextString = m_Ataskaita.UzsakovasTikrasisUzsakovas;
                currCounter++;
              }

              if (aTable.Rows.Count >= 22)
              {
                aTable.Cells[15, 1].TextString = hvkp95UzsakymasCSV;
                aTable.Cells[17, 1].TextString = m_Ataskaita.UzsakymasObjektaiDidesniuTiklsumu;
                aTable.Cells[19, 1].TextString = m_Ataskaita.AtaskaitaStatybosLeidimoNr;
                aTable.Cells[21, 1].TextString = m_Ataskaita.AtaskaitaKitaTopoParengimoInfo;
              }
            }


            // Both styles share the same header layout and get the same cells.
            if (ts.Name == "SkaiTopas_AiskinamojoLentele" || ts.Name == "SkaiTopas_GeoPagrindoLentele")
            {
              if (aTable.Rows.Count >= 4)
              {
                string objInfo = " Objektas: " + m_Ataskaita.UzsakymasObjektoPavadinimas +
                  "\\P" + " TIIIS prašymo Nr.: " + m_Ataskaita.AtaskaitaTIIISNr +
                  "\\P" + " Plano tipas: " + m_Ataskaita.UzsakymasPlanoTipas;

                aTable.UpgradeOpen();
                aTable.Cells[0, 0].TextString = "\\fTimes New Roman|b1;" + MyCommands.MyActivityDetails.Pavadinimas;
                aTable.Cells[1, 4].TextString = objInfo;
                aTable.Cells[2, 0].TextString = kvalPazymosNr;
                aTable.Cells[2, 1].TextString = matuotojasVardasPavarde;
                aTable.Cells[2, 3].TextString = m_Ataskaita.AtaskaitaData.ToShortDateString();
              }
            }


            if (ts.Name == "SkaiTopas_GeoPagrindas")
            {
              if (aTable.Rows.Count >= 4)
              {
                aTable.UpgradeOpen();
                aTable.Cells[1, 1].TextString = m_Ataskaita.AtaskaitaIrengtasGeodezinisPagrindas;
                aTable.Cells[3, 1].TextString = m_Ataskaita.AtaskaitaGeodezinioPagrindoKoordinates;
              }
            }


            if (ts.Name == "SkaiTopas_PlanoPavadinimas")
            {
              if (aTable.Rows.Count >= 1)
              {
                aTable.UpgradeOpen();
                // The scale comes from Ltscale × 1000 with no decimals. For example, an Ltscale of
                // 0.5 gives "M 1:500".
                aTable.Cells[0, 0].TextString = "\\fTimes New Roman|b1;" + m_Ataskaita.AtaskaitaPlanoPavadinimas + 
                  " M 1:" + MyExtensions.AsString(m_acCurDb.Ltscale * 1000d, 0);
              }
            }


            if (ts.Name == "SkaiTopas_PlanoLentele")
            {
              if (aTable.Rows.Count >= 8)
              {
                aTable.UpgradeOpen();
                aTable.Cells[0, 2].TextString = m_Ataskaita.AtaskaitaTIIISNr;
                aTable.Cells[1, 2].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
                aTable.Cells[2, 2].TextString = m_Ataskaita.UzsakymasPlanoTipas;
                aTable.Cells[3, 0].TextString = "\\fTimes New Roman|b1;" + MyCommands.MyActivityDetails.Pavadinimas +
                  ", " + MyCommands.MyActivityDetails.Kodas;
                aTable.Cells[4, 4].TextString = "horizontalios padėties: " + m_Ataskaita.AtaskaitaPasiektasHVKP95;
                aTable.Cells[4, 6].TextString = "vertikalios padėties: " + m_Ataskaita.AtaskaitaPasiektasVVKP95;
                aTable.Cells[6, 0].TextString = kvalPazymosNr;
                aTable.Cells[6, 1].TextString = matuotojasVardasPavarde;
                aTable.Cells[6, 3].TextString = m_Ataskaita.AtaskaitaData.ToShortDateString();
                // A private customer's name is not written here; the cell gets a fixed label
                // instead.
                if (m_Ataskaita.UzsakovasYraImone)
                  aTable.Cells[7, 1].TextString = m_Ataskaita.UzsakovasPavadinimas;
                else
                  aTable.Cells[7, 1].TextString = "Fizinis asmuo";
                aTable.Cells[7, 5].TextString = m_Ataskaita.UzsakymasRangovas;
                currCounter++;
              }
            }
          }
        }
      }

      // currCounter counts filled title, order, Aiskinamasis3 (only with at least 14 rows) and
      // PlanoLentele tables. The other styles are filled but not counted.
      MessageBox.Show("Maketai sėkmingai užpildyti (" + currCounter.ToString() + " vnt.)",
        "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Asterisk);
    }

    private void IkeltiKitaParengimoInfoTopo_Click(object sender, RoutedEventArgs e)
    {
      // Same PlacementTarget lookup as IkeltiPavyzdi_Click, but it writes one fixed sample
      // sentence whatever the box's name.
      MenuItem menu = (MenuItem)sender;
      ContextMenu cm = (ContextMenu)menu.Parent;
      TextBox tb = (TextBox)cm.PlacementTarget;
      tb.Text = "gautas gretimo žemės sklypo, unikalus Nr. 4400-0000-0000, savininko žodinis sutikimas įeiti į jam priklausantį žemės sklypą";
    }

    private void IkeltiKitaParengimoInfoTinklas_Click(object sender, RoutedEventArgs e)
    {
      // Same lookup as IkeltiKitaParengimoInfoTopo_Click, writing a different fixed sentence.
      MenuItem menu = (MenuItem)sender; 
      ContextMenu cm = (ContextMenu)menu.Parent;
      TextBox tb = (TextBox)cm.PlacementTarget;
      tb.Text = "visi su išmontuotu inžineriniu tinklu susiję įrenginiai yra išmontuoti";
    }

    private void Window_Activated(object sender, EventArgs e)
    {
      // Restores the saved position on every activation. Together with Window_Deactivated, this
      // keeps the window where it was last left.
      Left = Properties.Settings.Default.DlgAtaskaita_Left;
      Top = Properties.Settings.Default.DlgAtaskaita_Top;
    }

    private void Window_Deactivated(object sender, EventArgs e)
    {
      // Stores the current position in the settings object each time the window loses focus.
      Properties.Settings.Default.DlgAtaskaita_Left = Left;
      Properties.Settings.Default.DlgAtaskaita_Top = Top;
    }
  }
}
