/*
 * Edits the card data of one selected block reference in a WPF window whose DataContext is a
 * KorteleData object, working inside a transaction and database supplied by the caller. The
 * constructor wraps the block in a TIOentity, builds the card data from it, and sets each button's
 * image and enabled state from whether a card layout is already linked. Handlers then let the user
 * pick drawing objects through the editor, write link GUIDs into them at once, copy and link card
 * layouts, and draw plan and section geometry into the linked layout. OK recalculates the card and
 * writes it back through TIOentity.Renew. No transaction is started or committed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.Runtime;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Application = Bricscad.ApplicationServices.Application;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_Kortele.xaml
    /// </summary>
    public partial class Dlg_Kortele : Window
    {
        /// <summary>
        /// Wraps the selected block for the whole life of the dialog. It holds the link GUID, the
        /// well cover id and HasWellCover flag, the direction-point slots and the XDATA collection
        /// that OK overwrites with the card data.
        /// </summary>
        private TIOentity m_TIOentity;
        /// <summary>
        /// The selected block itself, opened for read. Its Position is the anchor for the Pastaba1
        /// text, the marker circle drawn on OK, the viewport centre of a new layout, and every
        /// offset vector used when drawing the plan.
        /// </summary>
        private BlockReference m_BlkRef;
        /// <summary>
        /// Kept so that the TIOentity objects built for picked pipes in
        /// Btn_SusietKryptiesTaskus_Click get the same IdPointsAnnotations instance the dialog was
        /// opened with.
        /// </summary>
        private IdPointsAnnotations m_IdPA;
        /// <summary>
        /// The window's DataContext. Bindings and handlers read and write card values through this
        /// one object, and OK copies its Data into the entity's XDATA.
        /// </summary>
        private KorteleData m_kortData;
        /// <summary>
        /// ObjectId.Null means no card layout is linked yet. The constructor, Kort_nr_TextChanged
        /// and the create handler all branch on this value to pick button states and to decide
        /// whether a layout lookup by name is still needed.
        /// </summary>
        private ObjectId m_kortLayoutId;
        /// <summary>
        /// When empty, it is built as Nom_nr + "_" + Kort_nr. It is written back to the entity on
        /// OK and used by Btn_KorteleRodyk_Click to switch the active layout.
        /// </summary>
        private string m_kortLayoutName;
        /// <summary>
        /// The entity's link GUID. It is written into every direction point and well cover linked
        /// from this dialog, so each of them carries this card's GUID.
        /// </summary>
        private string m_CardGUID;
        /// <summary>
        /// The caller's transaction. Every GetObject, AppendEntity and AddNewlyCreatedDBObject in
        /// this class runs in it, so it has to stay open for as long as the dialog is shown.
        /// </summary>
        private Transaction m_acTrans;
        private Database m_acCurDb;
        private LayoutManager m_layoutManager;
        /// <summary>
        /// The Kodas of the TIO row. Btn_SusietDangti_Click takes its first two characters to
        /// choose a cover filter, so a code shorter than two characters makes Substring throw
        /// there.
        /// </summary>
        private string m_code;
        /// <summary>
        /// Images that handlers swap in and out are kept as readonly fields, so a button can be
        /// switched between its active and inactive picture by reassigning a Resources key. Images
        /// that never change go straight into Resources in the constructor.
        /// </summary>
        private readonly BitmapImage BtnImg_KorteleRodyk;
        private readonly BitmapImage BtnImg_KorteleRodykNeaktyvus;
        private readonly BitmapImage BtnImg_KorteleSukurt;
        private readonly BitmapImage BtnImg_KorteleSukurtNeaktyvus;
        private readonly BitmapImage BtnImg_KorteleYra;
        private readonly BitmapImage BtnImg_KorteleSukurtPjuvi;
        private readonly BitmapImage BtnImg_KorteleSukurtPjuviNeaktyvus;
        private readonly BitmapImage BtnImg_KorteleIkeltiObjektoDuomenis;
        private readonly BitmapImage BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus;
        /// <summary>
        /// Created in the constructor with a ref to m_kortData. Its yraDuomenysBrezinyje flag
        /// decides whether the object-data load button is enabled, OK calls its Save, and two
        /// buttons call its Open and IkeltPastabas.
        /// </summary>
        IrenginioObjektoDuomenys m_irenginioObjektoDuomenys;

        /// <summary>
        /// The AT_ID argument must name a BlockReference, because its Position is read without a
        /// null check. The idpa argument is passed by ref into the TIOentity and also kept in a
        /// field. The constructor has to run while acTrans is open, since it reads objects through
        /// it.
        /// </summary>
        public Dlg_Kortele(
          ObjectId AT_ID,
          SkaiTopasDataSet.TIO_Row TIO_row,
          Transaction acTrans,
          Database acCurDb,
          ref IdPointsAnnotations idpa
          )
        {
            // Must come before any named control such as Chb_pazymeti or Btn_KorteleRodyk is
            // touched, because WPF only creates and assigns those fields here.
            this.InitializeComponent();
            // Every image is a pack URI into this assembly's Resources folder, with the assembly
            // named through MyCommands.MyAssemblyName. The logo and the buttons that never change
            // state are stored straight into Resources under fixed keys, because no handler
            // reassigns those keys later.
            BitmapImage logo = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            Resources["Logo"] = logo;
            BitmapImage btnImgKorteleIkeltiIrenginioDuomenis = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_irenginio_duomenis.png"));
            Resources["BtnImg_KorteleIkeltiIrenginioDuomenis"] = btnImgKorteleIkeltiIrenginioDuomenis;
            BitmapImage btnImgKorteleIssaugotIrenginioDuomenis = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_issaugot_irenginio_duomenis.png"));
            Resources["BtnImg_KorteleIssaugotIrenginioDuomenis"] = btnImgKorteleIssaugotIrenginioDuomenis;
            // This and the following pairs are kept as fields instead of Resources entries,
            // because the constructor and the handlers switch a button between its active image
            // and its _neaktyvus image.
            this.BtnImg_KorteleIkeltiObjektoDuomenis = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis.png"));
            this.BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis_neaktyvus.png"));
            this.BtnImg_KorteleRodyk = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_rodyk.png"));
            this.BtnImg_KorteleRodykNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_rodyk_neaktyvus.png"));
            this.BtnImg_KorteleSukurt = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt.png"));
            this.BtnImg_KorteleSukurtNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_neaktyvus.png"));
            this.BtnImg_KorteleYra = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_yra.png"));
            this.BtnImg_KorteleSukurtPjuvi = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_pjuvi.png"));
            this.BtnImg_KorteleSukurtPjuviNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_pjuvi_neaktyvus.png"));
            BitmapImage btnImg_KorteleSkaiciuot = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_skaiciuot.png"));
            Resources["BtnImg_KorteleSkaiciuot"] = btnImg_KorteleSkaiciuot;
            BitmapImage btnImgKorteleSusietDangti = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_susiet_dangti.png"));
            Resources["BtnImg_KorteleSusietDangti"] = btnImgKorteleSusietDangti;
            BitmapImage btnImgKorteleSusietKryptis = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_susiet_kryptis.png"));
            Resources["BtnImg_KorteleSusietKryptis"] = btnImgKorteleSusietKryptis;
            BitmapImage btnImg_KorteleIkeltiObjektoDuomenisAtaskaita = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis_ataskaita.png"));
            Resources["BtnImg_KorteleIkeltiObjektoDuomenisAtaskaita"] = btnImg_KorteleIkeltiObjektoDuomenisAtaskaita;

            // The checkbox starts from the saved setting. OK_Click writes its state back to the
            // same setting.
            Chb_pazymeti.IsChecked = Properties.Settings.Default.PazymetiKortele;
            // The entity is built from the row and the shared annotations first. Its LinkGUID is
            // then initialised and copied to m_CardGUID, so the duplicate check below compares the
            // entity's current GUID.
            m_TIOentity = new TIOentity(AT_ID, acTrans, ref idpa, TIO_row);
            m_BlkRef = acTrans.GetObject(AT_ID, OpenMode.ForRead) as BlockReference;
            m_TIOentity.InitializeLinkGUID();
            m_CardGUID = m_TIOentity.LinkGUID;
            // HasSameCardLinkGuid reports another point that carries the same card GUID. On Yes,
            // InitializeLinkGUID(false) runs and m_CardGUID is read again. The cover link and all
            // twelve direction-point slots are cleared, so no link made under the old GUID stays
            // on this card. On No, everything stays as loaded.
            if (idpa.HasSameCardLinkGuid(m_CardGUID))
            {
                MessageBoxResult result = MessageBox.Show("Rastas kitas inžinerinio tinklo įrenginį aprašantis taškas galintis turėti vienodą sąsają su tuo pačiu dangčiu ir /arba jungties numerį aprašančiais taškais!" +
                    System.Environment.NewLine +
                    "Ar naikinsime šias sąsajas nurodytam taškui?",
                    "Perspėjimas",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    m_TIOentity.InitializeLinkGUID(false);
                    m_CardGUID = m_TIOentity.LinkGUID;
                    m_TIOentity.WellCoverObjectId = ObjectId.Null;
                    m_TIOentity.HasWellCover = false;
                    // Twelve slots, indices 0 to 11. Elsewhere slot index i belongs to card row i
                    // + 1, the same numbering as V1B to V12B and Diam_i1 to Diam_i12.
                    for (int i = 0; i < 12; i++)
                        m_TIOentity.KorteleDirPoints[i] = null;
                }
            }
            m_IdPA = idpa;
            m_code = TIO_row.Kodas;
            // KorteleData is built only after the optional link clearing above, so it starts from
            // the entity's final state for this session.
            m_kortData = new KorteleData(m_TIOentity);
            Point3d p = m_BlkRef.Position;
            // Pastaba1 always receives the block position and overwrites any value loaded from the
            // entity. The text labelled X carries p.Y and the text labelled Y carries p.X, each
            // formatted by AsString(2).
            m_kortData.Pastaba1 = "X=" + p.Y.AsString(2) + " / Y=" + p.X.AsString(2);
            // A non-null KorteleLayoutId means the entity already has a card layout. Id and name
            // are copied so they can change during the session and be written back on OK.
            m_kortLayoutId = m_TIOentity.KorteleLayoutId; 
            m_kortLayoutName = m_TIOentity.KorteleLayoutName;
            m_acTrans = acTrans;
            m_acCurDb = acCurDb;
            m_layoutManager = LayoutManager.Current;
            // From here on, all XAML bindings resolve against m_kortData.
            DataContext = m_kortData;
            // m_kortData is passed by ref, so this helper works on the same card object the window
            // binds to and writes its loaded values straight into it.
            m_irenginioObjektoDuomenys = new IrenginioObjektoDuomenys(ref m_kortData, m_acTrans, m_acCurDb);
            // The object-data load button is active only when the helper found such data in the
            // drawing. Otherwise its inactive image is shown and it is disabled.
            if (m_irenginioObjektoDuomenys.yraDuomenysBrezinyje)
            {
                Resources["BtnImg_KorteleIkeltiObjektoDuomenis"] = this.BtnImg_KorteleIkeltiObjektoDuomenis;
                this.Btn_IkelkObjektoDuomenis.IsEnabled = true;
            }
            else
            {
                Resources["BtnImg_KorteleIkeltiObjektoDuomenis"] = this.BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus;
                this.Btn_IkelkObjektoDuomenis.IsEnabled = false;
            }
            // With a linked layout, the show button is enabled and the create button gets the
            // "exists" image and is disabled. The section button then depends on YraPjuvis.
            // Without a layout, show and section are disabled, and create is enabled only when
            // Kort_nr is non-empty.
            if (m_kortLayoutId != ObjectId.Null)
            {
                Resources["BtnImg_KorteleRodyk"] = this.BtnImg_KorteleRodyk;
                this.Btn_KorteleRodyk.IsEnabled = true;
                
                Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleYra;
                this.Btn_KorteleSukurk.IsEnabled = false;

                // YraPjuvis looks for geometry already inside the section area of the layout. If
                // it finds some, the section button stays disabled, so the geometry is not drawn a
                // second time over the existing drawing.
                if (YraPjuvis(m_kortLayoutId))
                {
                    Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuviNeaktyvus;
                    Btn_KorteleSukurtPjuvi.IsEnabled = false;
                }
                else
                {
                    Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuvi;
                    Btn_KorteleSukurtPjuvi.IsEnabled = true;
                }
            }
            else
            {
                Resources["BtnImg_KorteleRodyk"] = this.BtnImg_KorteleRodykNeaktyvus;
                this.Btn_KorteleRodyk.IsEnabled = false;

                // Kort_nr must not be null here, because Length is read directly. An empty card
                // number disables creation, since the layout name is built from it.
                if (m_kortData.Kort_nr.Length == 0)
                {
                    Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurtNeaktyvus;
                    this.Btn_KorteleSukurk.IsEnabled = false;
                }
                else
                {
                    Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurt;
                    this.Btn_KorteleSukurk.IsEnabled = true;
                }
                Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuviNeaktyvus;
                Btn_KorteleSukurtPjuvi.IsEnabled = false;
            }
        }

        /// <summary>
        /// Closes without copying the card data back. Link GUIDs that the link handlers already
        /// wrote into picked entities through m_acTrans stay in that transaction.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// When IsValid fails, nothing is written and the window stays open for correction.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (m_kortData.IsValid())
            {
                // The recalculation runs before Data is copied, so the XDATA receives the derived
                // values. The checkbox state is passed as a nullable bool.
                m_kortData.ReCalculate(chkBoxSkNuoLubu.IsChecked);
                m_TIOentity.XDATAValueCollection = m_kortData.Data;
                // The layout id and name may come from the constructor, from the create handler,
                // or from linking in Kort_nr_TextChanged. Renew(true) then writes the entity with
                // these values.
                m_TIOentity.KorteleLayoutId = m_kortLayoutId;
                m_TIOentity.KorteleLayoutName = m_kortLayoutName;
                m_TIOentity.Renew(true);
                // The object-level data collected by the helper is saved in the same OK step as
                // the card.
                m_irenginioObjektoDuomenys.Save();
                // The cast needs IsChecked to be true or false; a null (three-state) value would
                // throw here.
                Properties.Settings.Default.PazymetiKortele = (bool)Chb_pazymeti.IsChecked;
                // When checked, a circle of radius 0.35 is drawn at the block position in the
                // current space, on the layer named by MyConstants.SutvarkytuKorteliuSluoksnis, so
                // the handled point can be seen in the drawing.
                if (Chb_pazymeti.IsChecked == true)
                {
                    BlockTableRecord acBlkTblRec = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite) as BlockTableRecord;
                    // The layer is set up before the circle is given that layer name.
                    m_acCurDb.SetLayer(m_acTrans, MyConstants.SutvarkytuKorteliuSluoksnis, 1, "continuous", 40, "", false, false);
                    // The using block disposes only the managed wrapper after
                    // AddNewlyCreatedDBObject has handed the circle to the transaction. The circle
                    // stays in the database.
                    using (Circle acCirc = new Circle())
                    {
                        acCirc.Center = m_BlkRef.Position;
                        acCirc.Radius = 0.35;
                        // SetDatabaseDefaults runs first, so the explicit layer, ByLayer linetype,
                        // colour index 256 (ByLayer) and ByLayer line weight set after it are the
                        // ones kept.
                        acCirc.SetDatabaseDefaults();
                        acCirc.Layer = MyConstants.SutvarkytuKorteliuSluoksnis;
                        acCirc.Linetype = "ByLayer"; acCirc.ColorIndex = 256;
                        acCirc.LineWeight = LineWeight.ByLayer;
                        acBlkTblRec.AppendEntity(acCirc);
                        m_acTrans.AddNewlyCreatedDBObject(acCirc, true);
                    }
                }
                this.Close();
            }
        }

        /// <summary>
        /// Switches the active layout by name. It relies on the button being enabled only once
        /// m_kortLayoutName names an existing layout.
        /// </summary>
        private void Btn_KorteleRodyk_Click(object sender, RoutedEventArgs e)
        {
            m_layoutManager.CurrentLayout = m_kortLayoutName;
        }

        /// <summary>
        /// Copies the template layout "kortele" under the card's name, re-centres one of its
        /// viewports on the block, then switches the buttons to the linked state. Nothing happens
        /// unless IsValid passes.
        /// </summary>
        private void Btn_KorteleSukurk_Click(object sender, RoutedEventArgs e)
        {
            if (m_kortData.IsValid())
            {
                // If the template layout is missing, a warning is shown, and the second test below
                // then skips all the work.
                ObjectId kortele = m_layoutManager.GetLayoutId("kortele");
                if (kortele == ObjectId.Null)
                {
                    MessageBox.Show
                        ("Brėžinyje nėra maketo \"kortele\"." + System.Environment.NewLine +
                        "Uždarykite dialogą ir įkelkite maketą iš šabono",
                        "Perspėjimas",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }
                if (kortele != ObjectId.Null)
                {
                    // A name is only built if none exists yet. For example, Nom_nr "12" and
                    // Kort_nr "5" give "12_5". A name already built in Kort_nr_TextChanged is
                    // reused unchanged.
                    if (m_kortLayoutName.Length == 0) { m_kortLayoutName = Nom_nr.Text + "_" + Kort_nr.Text; }
                    m_layoutManager.CopyLayout("kortele", m_kortLayoutName);
                    // The new layout's id is read back by name. IsValid guards only the viewport
                    // step; the button changes below run whenever the template exists.
                    m_kortLayoutId = m_layoutManager.GetLayoutId(m_kortLayoutName);
                    if (m_kortLayoutId.IsValid)
                    {
                        Layout layout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);
                        BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead);
                        foreach (ObjectId objId in btr)
                        {
                            // Viewports are found by DXF name. Only the first one whose
                            // CustomScale is not 1 is changed, because the loop breaks after it.
                            if (objId.ObjectClass.DxfName == "VIEWPORT")
                            {
                                Viewport vp = (Viewport)m_acTrans.GetObject(objId, OpenMode.ForRead);
                                if (vp.CustomScale != 1)
                                {
                                    // The viewport was opened for read, so it is upgraded before
                                    // its properties are written.
                                    vp.UpgradeOpen();
                                    Point2d blockPosition = new Point2d(m_BlkRef.Position.X, m_BlkRef.Position.Y);
                                    // The viewport is unlocked for the change and locked again
                                    // afterwards, so zooming inside it later does not move the
                                    // view set here.
                                    vp.Locked = false;
                                    vp.ViewCenter = blockPosition;
                                    // The scale is 1 divided by the drawing's LTSCALE. For
                                    // example, LTSCALE 0.5 gives CustomScale 2, and LTSCALE 2
                                    // gives 0.5.
                                    vp.CustomScale = 1 / m_acCurDb.Ltscale;
                                    vp.Locked = true;
                                    break;
                                }
                            }
                        }
                    }
                    // The buttons now show the linked state: create disabled with the "exists"
                    // image, show enabled, and section enabled with its active image.
                    Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleYra;
                    this.Btn_KorteleSukurk.IsEnabled = false;

                    Resources["BtnImg_KorteleRodyk"] = this.BtnImg_KorteleRodyk;
                    this.Btn_KorteleRodyk.IsEnabled = true;
                    
                    Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuvi;
                    Btn_KorteleSukurtPjuvi.IsEnabled = true;
                }
            }
        }

        private void Kort_nr_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The layout name is rebuilt on every change, but only while a nomenclature is
            // entered and no layout is linked. Once a layout is linked, no lookup is done.
            if (Nom_nr.Text.Length > 0)
            {
                if (m_kortLayoutId == ObjectId.Null)
                {
                    // The name is rebuilt on each keystroke. For example, with Nom_nr "A", typing
                    // "1" then "2" gives "A_1" and then "A_12".
                    m_kortLayoutName = Nom_nr.Text + "_" + Kort_nr.Text;
                    // An empty card number disables creation, but the name "A_" is still stored in
                    // m_kortLayoutName.
                    if (Kort_nr.Text.Length == 0)
                    {
                        Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurtNeaktyvus;
                        this.Btn_KorteleSukurk.IsEnabled = false;
                    }
                    else
                    {
                        // A null id means no layout has this name yet, so creation is offered. A
                        // found id stays in m_kortLayoutId unless the user answers No below.
                        m_kortLayoutId = m_layoutManager.GetLayoutId(m_kortLayoutName);
                        if (m_kortLayoutId == ObjectId.Null)
                        {
                            Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurt;
                            this.Btn_KorteleSukurk.IsEnabled = true;
                        }
                        else
                        {
                            // Yes keeps the found id and moves the buttons to the linked state, so
                            // OK writes this layout id and name to the entity.
                            MessageBoxResult result = MessageBox.Show("Kortelės maketas jau yra brėžinyje.\nAr susieti šį maketą su dabartine kortele",
                                "Klausimas",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question
                                );
                            if (result == MessageBoxResult.Yes)
                            {
                                Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleYra;
                                this.Btn_KorteleSukurk.IsEnabled = false;
                                Resources["BtnImg_KorteleRodyk"] = this.BtnImg_KorteleRodyk;
                                this.Btn_KorteleRodyk.IsEnabled = true;
                                Btn_KorteleSukurtPjuvi.IsEnabled = true;
                                
                                // A second question decides whether the linked layout's attribute
                                // values are copied into the card.
                                MessageBoxResult result1 = MessageBox.Show("Perkelti kortelės maketo duomenis į kortelę?", "Klausimas", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (result1 == MessageBoxResult.Yes)
                                {
                                    Layout layout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);
                                    BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead);
                                    // Iteracija per brėžinio objektus
                                    foreach (ObjectId objId in btr)
                                    {
                                        // Filtruojam blokus
                                        if (objId.ObjectClass.DxfName == "INSERT")
                                        {
                                            BlockReference objBlockRef = (BlockReference)m_acTrans.GetObject(objId, OpenMode.ForRead);
                                            // Surenkam visų bloko atributų duomenis
                                            Dictionary<string, string> attributes = objBlockRef.GetAllAttribRefValues(m_acTrans);
                                            // Every attribute tag of every block reference in the
                                            // layout is matched against the keys of
                                            // m_kortData.Data. A match is written by reflection to
                                            // the KorteleData property with the same name, so a
                                            // tag must equal a property name exactly. When two
                                            // blocks have the same tag, the later block wins.
                                            foreach (string ats in attributes.Keys)
                                            {
                                                if (m_kortData.Data.Keys.Contains(ats))
                                                {
                                                    // The value is set as a string, so a matched
                                                    // property has to be string-typed. GetProperty
                                                    // returns null for a Data key with no public
                                                    // property of that name, and SetValue would then
                                                    // throw.
                                                    PropertyInfo pi = m_kortData.m_KortType.GetProperty(ats);
                                                    pi.SetValue(m_kortData, attributes[ats], null);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // On No, the id is cleared so the next keystroke looks the name up
                                // again. Creation stays disabled because a layout already uses
                                // this exact name.
                                m_kortLayoutId = ObjectId.Null;
                                Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurtNeaktyvus;
                                this.Btn_KorteleSukurk.IsEnabled = false;
                            }
                        }
                    }
                }
            }

        }

        private void Btn_KortelePerskaiciuok_Click(object sender, RoutedEventArgs e)
        {
            // Recalculates the derived card values on screen only. Nothing is written to the
            // entity until OK.
            m_kortData.ReCalculate(chkBoxSkNuoLubu.IsChecked);
        }

        // Kol kas daug kontekstinio meniu CM, bet zemiau funkcijos padarytos atskiros, kad paskui butu galima vieniems savo vaziavimo scenarijams 
        // priskirti vienus, o kitiems -kitus CM puntus
        private void ContextMenuGetAltitudeFromBlockRefAttrRef_Click(object sender, RoutedEventArgs e)
        {
            // Each context-menu handler finds its target control through MenuItem.Parent and
            // PlacementTarget. The menu has to be attached directly to a control of the expected
            // type, or the cast gives null and the final assignment throws.
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            TextBox textBox = contextMenu.PlacementTarget as TextBox;

            // StartUserInteraction hands control to the drawing editor while the user picks, and
            // the dialog comes back when the using block ends.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptNestedEntityOptions options = new PromptNestedEntityOptions("\nParink bloko atributą: ");
            using (ed.StartUserInteraction(this))
            {
                // GetNestedEntity allows picking an attribute inside a block. The DXF name test
                // keeps only ATTRIB picks, and any other nested entity is ignored silently.
                PromptNestedEntityResult result = ed.GetNestedEntity(options);
                if (result.Status == PromptStatus.OK)
                {
                    if (result.ObjectId.ObjectClass.DxfName == "ATTRIB")
                    {
                        AttributeReference textZymuo = m_acTrans.GetObject(result.ObjectId, OpenMode.ForRead) as AttributeReference;
                        // The number of decimals is taken from the attribute's own text and passed
                        // as the width to NumberAsStringFormString, so the value keeps the
                        // precision it was written with.
                        int plotis = textZymuo.TextString.DigitsAfterDecimal();
                        string atstumas = MyExtensions.NumberAsStringFormString(textZymuo.TextString, plotis);
                        textBox.Text = atstumas;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the picked block's Z coordinate with two decimals. The true flag of
        /// AddAllowedClass is exactMatch, so only plain BlockReference objects are accepted, not
        /// derived classes.
        /// </summary>
        private void ContextMenuGetAltitudeFromBlockRefZ2_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            TextBox textBox = contextMenu.PlacementTarget as TextBox;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions options = new PromptEntityOptions("\nParink bloką: ");
            options.SetRejectMessage("\nParink tik bloką! ");
            options.AddAllowedClass(typeof(BlockReference), true);
            using (ed.StartUserInteraction(this))
            {
                PromptEntityResult result = ed.GetEntity(options);
                if (result.Status == PromptStatus.OK)
                {
                    BlockReference br = m_acTrans.GetObject(result.ObjectId, OpenMode.ForRead) as BlockReference;
                    string a = br.Position.Z.AsString(2);
                    textBox.Text = a;
                }
            }
        }

        /// <summary>
        /// Same as the Z2 handler, except that the Z coordinate is formatted with three decimals.
        /// </summary>
        private void ContextMenuGetAltitudeFromBlockRefZ3_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            TextBox textBox = contextMenu.PlacementTarget as TextBox;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions options = new PromptEntityOptions("\nParink bloką: ");
            options.SetRejectMessage("\nParink tik bloką! ");
            options.AddAllowedClass(typeof(BlockReference), true);
            using (ed.StartUserInteraction(this))
            {
                PromptEntityResult result = ed.GetEntity(options);
                if (result.Status == PromptStatus.OK)
                {
                    BlockReference br = m_acTrans.GetObject(result.ObjectId, OpenMode.ForRead) as BlockReference;
                    string a = br.Position.Z.AsString(3);
                    textBox.Text = a;
                }
            }
        }

        /// <summary>
        /// Reads the attribute tagged DATA from a picked block; exactMatch false also accepts
        /// classes derived from BlockReference. The combo box takes the text only if
        /// DateTime.TryParse accepts it under the current culture. The original text is written,
        /// not a reformatted date.
        /// </summary>
        private void ContextMenuGetDATAFromBlockRefAttrRef_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            ComboBox comboBox = contextMenu.PlacementTarget as ComboBox;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions options1 = new PromptEntityOptions("\nParink bloką: ");
            options1.SetRejectMessage("\nKlaida! Parink blokus.");
            options1.AddAllowedClass(typeof(BlockReference), false);
            using (ed.StartUserInteraction(this))
            {
                PromptEntityResult result = ed.GetEntity(options1);
                if (result.Status == PromptStatus.OK)
                {
                    BlockReference br = m_acTrans.GetObject(result.ObjectId, OpenMode.ForRead) as BlockReference;
                    AttributeReference ar = br.GetAttributeReference(m_acTrans, "DATA", OpenMode.ForRead);
                    if (ar != null)
                    {
                        string dataString = ar.TextString;
                        DateTime date;
                        if (DateTime.TryParse(dataString, out date))
                        {
                            comboBox.Text = dataString;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// AddAllowedClass with exactMatch false also admits classes derived from DBText, such as
        /// attribute definitions. The DXF name check narrows the pick to plain single-line TEXT.
        /// </summary>
        private void ContextMenuGetAltitudeFromText_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            TextBox textBox = contextMenu.PlacementTarget as TextBox;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions options = new PromptEntityOptions("\nParink tekstą: ");
            options.SetRejectMessage("\nParink tik vienos eilutės tekstus");
            options.AddAllowedClass(typeof(DBText), false);
            using (ed.StartUserInteraction(this))
            {
                PromptEntityResult result = ed.GetEntity(options);
                if (result.Status == PromptStatus.OK)
                {
                    if (result.ObjectId.ObjectClass.DxfName == "TEXT")
                    {
                        DBText textZymuo = m_acTrans.GetObject(result.ObjectId, OpenMode.ForRead) as DBText;
                        // As with the attribute version, the decimal count comes from the picked
                        // text itself.
                        int plotis = textZymuo.TextString.DigitsAfterDecimal();
                        string atstumas = MyExtensions.NumberAsStringFormString(textZymuo.TextString, plotis);
                        textBox.Text = atstumas;
                    }
                }
            }
        }

        /// <summary>
        /// The row number is the second space-separated word of the label. For example, a label "X
        /// 3" clears row 3. A label with fewer than two words throws, and isIntResult is ignored,
        /// so a non-numeric word passes ToMyInteger's result on to ClearCardRow.
        /// </summary>
        private void ContextMenuClearPipeData_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            Label label = contextMenu.PlacementTarget as Label;
            string labelContent = label.Content.ToString();
            string[] strings = labelContent.Split(' ');
            int nr = strings[1].ToMyInteger(out bool isIntResult);
            m_kortData.ClearCardRow(nr);
        }

        /// <summary>
        /// Uses the same label parsing as ClearPipeData, but the number is made zero-based to index
        /// KorteleDirPoints. For example, label word "3" selects slot 2.
        /// </summary>
        private void ContextMenuDeletePipeLink_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            Label label = contextMenu.PlacementTarget as Label;
            string labelContent = label.Content.ToString();
            string[] strings = labelContent.Split(' ');
            int nr = strings[1].ToMyInteger(out bool isIntResult) - 1;
            IdPointsAnnotations.DirPoint2020 dirPoint = m_TIOentity.KorteleDirPoints[nr];
            if (dirPoint != null)
            {
                // Both GUIDs on the direction-point entity are blanked, and then the slot is
                // emptied, so neither the point nor the card still refers to the other.
                Entity entity = m_acTrans.GetObject(dirPoint.ObjectId, OpenMode.ForRead) as Entity;
                entity.SaveLinkGuidGKTR2020(m_acTrans, "");
                entity.SaveDirPointPipeLinkGuidGKTR2020(m_acTrans, "");
                m_TIOentity.KorteleDirPoints[nr] = null;
                // Only the row's background value goes back to transparent. The pipe values shown
                // in that row are not changed here.
                switch (nr)
                {
                    case 0:
                        m_kortData.V1B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 1:
                        m_kortData.V2B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 2:
                        m_kortData.V3B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 3:
                        m_kortData.V4B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 4:
                        m_kortData.V5B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 5:
                        m_kortData.V6B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 6:
                        m_kortData.V7B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 7:
                        m_kortData.V8B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 8:
                        m_kortData.V9B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 9:
                        m_kortData.V10B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 10:
                        m_kortData.V11B = MyConstants.Kortele_TransparentBackground;
                        break;
                    case 11:
                        m_kortData.V12B = MyConstants.Kortele_TransparentBackground;
                        break;
                }
            }
        }

        private void ContextMenuVvVa_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            Label label = contextMenu.PlacementTarget as Label;
            string labelContent = label.Content.ToString();
            string[] strings = labelContent.Split(' ');
            int nr = strings[1].ToMyInteger(out bool isIntResult);
            // Converts the row's value with ReCalculateCardRowToVA in KorteleData. It uses the
            // same one-based label parsing as ClearPipeData.
            m_kortData.ReCalculateCardRowToVA(nr);
        }

        private void ContextMenuVaVv_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            Label label = contextMenu.PlacementTarget as Label;
            string labelContent = label.Content.ToString();
            string[] strings = labelContent.Split(' ');
            int nr = strings[1].ToMyInteger(out bool isIntResult);
            // The reverse of the previous handler, converting the row with ReCalculateCardRowToVV.
            m_kortData.ReCalculateCardRowToVV(nr);
        }

        private void ContextMenuDeleteWellCoverLink_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ContextMenu contextMenu = menuItem.Parent as ContextMenu;
            Label label = contextMenu.PlacementTarget as Label;
            string labelContent = label.Content.ToString();
            // Acts only when the label text is exactly "Dangčio:". Other labels that share this
            // menu are ignored.
            if (labelContent == "Dangčio:")
            {
                if (m_TIOentity.WellCoverObjectId != ObjectId.Null)
                {
                    // The cover entity is opened before its id is cleared, because that id is
                    // needed to open it. Its GUID is then blanked and the card's DanB value is set
                    // back to transparent.
                    Entity entity = m_acTrans.GetObject(m_TIOentity.WellCoverObjectId, OpenMode.ForRead) as Entity;
                    m_TIOentity.WellCoverObjectId = ObjectId.Null;
                    m_TIOentity.HasWellCover = false;
                    entity.SaveLinkGuidGKTR2020(m_acTrans, "");
                    m_kortData.DanB = MyConstants.Kortele_TransparentBackground;
                }
            }
        }

        /// <summary>
        /// Sukuria ir uzraso i aktyvi brezini reikalingus NODus, kurie naudojami issaugojus irenginio pagrindinius duomenis, nuskaityti
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_IssaugokIrenginioDuomenis_Click(object sender, RoutedEventArgs e)
        {
            // A new helper is made on each click over the same m_kortData, so Save uses the values
            // currently in the dialog.
            IrenginioPagrindiniaiDuomenys irenginioSavybes = new IrenginioPagrindiniaiDuomenys(ref m_kortData);
            irenginioSavybes.Save();
        }

        /// <summary>
        /// Skaito bei atnaujina issaugotus irenginio pagrindinius duomenis
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_IkelkIrenginioDuomenis_Click(object sender, RoutedEventArgs e)
        {
            // Open writes the stored values into m_kortData, which is the DataContext, so they
            // appear through the bindings.
            IrenginioPagrindiniaiDuomenys irenginioSavybes = new IrenginioPagrindiniaiDuomenys(ref m_kortData);
            irenginioSavybes.Open();
        }

        /// <summary>
        /// Repeatedly pairs a direction-point block with a pipe line and links the two to this
        /// card. The loop ends as soon as either prompt returns anything other than OK, for example
        /// when the user cancels. Each valid pair fills the slot chosen by the point's Imones_nr
        /// attribute.
        /// </summary>
        private void Btn_SusietKryptiesTaskus_Click(object sender, RoutedEventArgs e)
        {
            string message1 = "\nParink krypties tašką: [] ";
            string bname = "*55";
            // The wildcard "*55" accepts any INSERT whose block name ends in 55.
            TypedValue[] filterValues = new TypedValue[]
            {
            new TypedValue((int) DxfCode.Operator, "<AND"),
            new TypedValue((int) DxfCode.Start, "INSERT"),
            new TypedValue((int) DxfCode.BlockName, bname),
            new TypedValue((int)DxfCode.Operator, "AND>")
            };
            SelectionFilter pointFilter = new SelectionFilter(filterValues);
            PromptSelectionOptions pointOptions = new PromptSelectionOptions();
            // SingleOnly ends each selection after one pick, so Value[0] below is the only item
            // selected.
            pointOptions.AllowDuplicates = false;
            pointOptions.SingleOnly = true;
            // The nested operators mean (LWPOLYLINE or MLINE) and (linetype matching "3*" or layer
            // matching "3*").
            TypedValue[] filterValues1 = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Operator, "<AND"),
                new TypedValue((int) DxfCode.Operator, "<OR"),
                new TypedValue((int) DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int) DxfCode.Start, "MLINE"),
                new TypedValue((int)DxfCode.Operator, "OR>"),
                new TypedValue((int)DxfCode.Operator, "<OR"),
                new TypedValue((int) DxfCode.LinetypeName, "3*"),
                new TypedValue((int) DxfCode.LayerName, "3*"),
                new TypedValue((int)DxfCode.Operator, "OR>"),
                new TypedValue((int) DxfCode.Operator, "AND>")
            };
            SelectionFilter pipeFilter = new SelectionFilter(filterValues1);
            PromptSelectionOptions pipeOptions = new PromptSelectionOptions();
            pipeOptions.MessageForAdding = "\nParink krypties taško linijinį objektą: ";
            pipeOptions.AllowDuplicates = false;
            pipeOptions.SingleOnly = true;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (ed.StartUserInteraction(this))
            {
                PromptSelectionResult prPointSelRes;
                while (true)
                {
                    // The prompt is reset on each pass, so the slot numbers added at the end of
                    // the loop show up in the next prompt.
                    pointOptions.MessageForAdding = message1;
                    prPointSelRes = ed.GetSelection(pointOptions, pointFilter);
                    if (prPointSelRes.Status != PromptStatus.OK)
                        break;
                    PromptSelectionResult prPipeSelRes = ed.GetSelection(pipeOptions, pipeFilter);
                    if (prPipeSelRes.Status != PromptStatus.OK)
                        break;
                    // Krypties taskas
                    ObjectId kryptPointObjId = prPointSelRes.Value[0].ObjectId;
                    BlockReference kryptPointBr = m_acTrans.GetObject(kryptPointObjId, OpenMode.ForRead) as BlockReference;
                    Dictionary<string, string> kryptPointAttributes = kryptPointBr.GetAllAttribRefValues(m_acTrans);
                    int nvk = 0;
                    string alt = "";
                    string ats = "";
                    string medz = "";
                    string diam_isor = "";
                    string diam_vid = "";
                    string kiek = "";
                    // All three attributes must exist. Otherwise nvk stays 0, nothing is linked,
                    // and "0 " is still added to the prompt.
                    if (kryptPointAttributes.ContainsKey("Imones_nr") && kryptPointAttributes.ContainsKey("Altitude") && kryptPointAttributes.ContainsKey("Atskaita"))
                    {
                        // The ok flag is ignored. The parsed value is range-checked below, so an
                        // unparsable Imones_nr only links anything if ToMyInteger returns a number
                        // from 1 to 12.
                        nvk = kryptPointAttributes["Imones_nr"].ToMyInteger(out bool ok);
                        alt = kryptPointAttributes["Altitude"];
                        ats = kryptPointAttributes["Atskaita"];
                    }
                    // Įrenginio vamzdis
                    ObjectId pipeObjId = prPipeSelRes.Value[0].ObjectId;
                    // GetTIOrow gives null for a line that has no TIO row, and such a pipe is
                    // skipped.
                    SkaiTopasDataSet.TIO_Row pipeTR_Row = pipeObjId.GetTIOrow(m_acTrans);
                    // Only numbers 1 to 12 are linked, into slot nvk - 1. For example, Imones_nr
                    // "4" fills slot 3 and card row 4.
                    if (nvk > 0 && nvk <= 12 && pipeTR_Row != null)
                    {
                        TIOentity pipeTIOentity = new TIOentity(pipeObjId, m_acTrans, ref m_IdPA, pipeTR_Row, false);
                        // Material, diameters and quantity are copied only when all four XDATA
                        // keys exist. Otherwise SetPipeData receives empty strings for them.
                        if (pipeTIOentity.XDATAValueCollection.ContainsKey("Medziaga") && pipeTIOentity.XDATAValueCollection.ContainsKey("Diam_isor") && pipeTIOentity.XDATAValueCollection.ContainsKey("Diam_vid") && pipeTIOentity.XDATAValueCollection.ContainsKey("Kiekis"))
                        {
                            medz = pipeTIOentity.XDATAValueCollection["Medziaga"];
                            diam_isor = pipeTIOentity.XDATAValueCollection["Diam_isor"];
                            diam_vid = pipeTIOentity.XDATAValueCollection["Diam_vid"];
                            kiek = pipeTIOentity.XDATAValueCollection["Kiekis"];
                        }
                        // The pipe's own link GUID is initialised and stored in the slot and on
                        // the point. The point therefore carries both the card GUID and the pipe
                        // GUID.
                        pipeTIOentity.InitializeLinkGUID();
                        string newLinkGuid = pipeTIOentity.LinkGUID;
                        m_TIOentity.KorteleDirPoints[nvk - 1] =
                          new IdPointsAnnotations.DirPoint2020(kryptPointObjId, m_CardGUID, newLinkGuid, pipeObjId);
                        kryptPointBr.SaveDirPointPipeLinkGuidGKTR2020(m_acTrans, newLinkGuid);
                        kryptPointBr.SaveLinkGuidGKTR2020(m_acTrans, m_CardGUID);
                        m_kortData.SetPipeData
                          (
                          nvk,
                          alt,
                          ats,
                          medz,
                          diam_isor,
                          diam_vid,
                          kiek
                          );
                    }
                    // Each linked number is inserted at position 25, just inside the brackets of
                    // the prompt. Linking 3 and then 5 gives "[3 ]" and then "[5 3 ]", with the
                    // most recent number first.
                    message1 = message1.Insert(25, nvk.ToString() + " ");
                }
            }
        }

        private void Btn_SusietDangti_Click(object sender, RoutedEventArgs e)
        {
            // The first two characters of the code choose which cover block names may be picked.
            // For example, code "3501" gives "35", which allows blocks 3521, 3532, 3533 and 3551.
            // For any prefix not listed, wellCoverFilter stays null.
            string c12 = m_code.Substring(0, 2);
            SelectionFilter wellCoverFilter = null;
            TypedValue[] tvs = null;
            switch (c12)
            {
                case ("31"):
                case ("38"):
                    tvs = new TypedValue[]
                        {
            new TypedValue((int) DxfCode.Operator, "<AND"),
            new TypedValue((int) DxfCode.Start, "INSERT"),
            new TypedValue((int) DxfCode.BlockName, c12 + "51"),
            new TypedValue((int)DxfCode.Operator, "AND>")
                        };
                    wellCoverFilter = new SelectionFilter(tvs);
                    break;
                case ("32"):
                case ("33"):
                case ("34"):
                case ("39"):
                    tvs = new TypedValue[]
                            {
            new TypedValue((int) DxfCode.Operator, "<AND"),
            new TypedValue((int) DxfCode.Start, "INSERT"),
            new TypedValue((int) DxfCode.Operator, "<OR"),
            new TypedValue((int) DxfCode.BlockName, c12 + "21"),
            new TypedValue((int) DxfCode.BlockName, c12 + "51"),
            new TypedValue((int)DxfCode.Operator, "OR>"),
            new TypedValue((int)DxfCode.Operator, "AND>")
                            };
                    wellCoverFilter = new SelectionFilter(tvs);
                    break;
                case ("35"):
                    tvs = new TypedValue[]
                            {
            new TypedValue((int) DxfCode.Operator, "<AND"),
            new TypedValue((int) DxfCode.Start, "INSERT"),
            new TypedValue((int) DxfCode.Operator, "<OR"),
            new TypedValue((int) DxfCode.BlockName, c12 + "21"),
            new TypedValue((int) DxfCode.BlockName, c12 + "32"),
            new TypedValue((int) DxfCode.BlockName, c12 + "33"),
            new TypedValue((int) DxfCode.BlockName, c12 + "51"),
            new TypedValue((int)DxfCode.Operator, "OR>"),
            new TypedValue((int)DxfCode.Operator, "AND>")
                            };
                    wellCoverFilter = new SelectionFilter(tvs);
                    break;
                case ("36"):
                    tvs = new TypedValue[]
                            {
            new TypedValue((int) DxfCode.Operator, "<AND"),
            new TypedValue((int) DxfCode.Start, "INSERT"),
            new TypedValue((int) DxfCode.Operator, "<OR"),
            new TypedValue((int) DxfCode.BlockName, c12 + "21"),
            new TypedValue((int) DxfCode.BlockName, c12 + "30"),
            new TypedValue((int) DxfCode.BlockName, c12 + "51"),
            new TypedValue((int)DxfCode.Operator, "OR>"),
            new TypedValue((int)DxfCode.Operator, "AND>")
                            };
                    wellCoverFilter = new SelectionFilter(tvs);
                    break;
                case ("37"):
                    tvs = new TypedValue[]
                            {
            new TypedValue((int) DxfCode.Operator, "<AND"),
            new TypedValue((int) DxfCode.Start, "INSERT"),
            new TypedValue((int) DxfCode.Operator, "<OR"),
            new TypedValue((int) DxfCode.BlockName, c12 + "21"),
            new TypedValue((int) DxfCode.BlockName, c12 + "30"),
            new TypedValue((int) DxfCode.BlockName, c12 + "51"),
            new TypedValue((int) DxfCode.BlockName, c12 + "70"),
            new TypedValue((int) DxfCode.BlockName, c12 + "71"),
            new TypedValue((int)DxfCode.Operator, "OR>"),
            new TypedValue((int)DxfCode.Operator, "AND>")
                            };
                    wellCoverFilter = new SelectionFilter(tvs);
                    break;
            }
            PromptSelectionOptions options = new PromptSelectionOptions();
            options.MessageForAdding = "\nParink įrenginio dangtį: ";
            options.AllowDuplicates = false;
            options.SingleOnly = true;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (ed.StartUserInteraction(this))
            {
                // Only the first selected block is used, since SingleOnly limits the pick to one.
                PromptSelectionResult prPointSelRes = ed.GetSelection(options, wellCoverFilter);
                if (prPointSelRes.Status == PromptStatus.OK)
                {
                    ObjectId brObjId = prPointSelRes.Value[0].ObjectId;
                    BlockReference br = m_acTrans.GetObject(brObjId, OpenMode.ForRead) as BlockReference;
                    Dictionary<string, string> attributes = br.GetAllAttribRefValues(m_acTrans);
                    string altitude = "";
                    string kortele = "";
                    if (attributes.ContainsKey("Altitude")) { altitude = attributes["Altitude"]; }
                    if (attributes.ContainsKey("Kort_nr")) { kortele = attributes["Kort_nr"]; }
                    // A drawing Altitude only fills an empty card Altitude. If both are set and
                    // differ, a message is shown and the card keeps its own value.
                    if (altitude.Length > 0)
                    {
                        if (m_kortData.Altitude.Length > 0)
                        {
                            if (m_kortData.Altitude != altitude)
                            {
                                MessageBox.Show("Savybės „Altitude“ reikšmės nesutampa:"
                                  + "\n  " + "Kortelėje – " + m_kortData.Altitude
                                  + "\n  " + "Brėžinyje – " + altitude
                                  + "\nReikšmė į kortelę laikinai neįkelta!"
                                  + "\n"
                                  + "Jeigu kortelės dialoge spausite „Gerai“, brėžinyje esanti reikšmė " +
                                  "bus prilyginta kortelėje esančiai reikšmei, kitu atveju reikšmė į kortelę bus įkelta",
                                  "Pranešimas",
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Exclamation
                                  );
                            }
                        }
                        else
                        {
                            m_kortData.Altitude = altitude;
                        }
                    }
                    // The block's Kort_nr is copied only into an empty card number and never
                    // overwrites one.
                    if (kortele.Length > 0)
                    {
                        if (m_kortData.Kort_nr.Length == 0)
                        {
                            m_kortData.Kort_nr = kortele;
                        }
                    }
                    // The link is made whatever the Altitude outcome. The cover gets the card
                    // GUID, the entity gets the cover id and HasWellCover, and DanB gets the
                    // linked colour.
                    br.SaveLinkGuidGKTR2020(m_acTrans, m_CardGUID);
                    m_TIOentity.WellCoverObjectId = brObjId;
                    m_TIOentity.HasWellCover = true;
                    m_kortData.DanB = MyConstants.Kortele_PipeLinkedColor;
                }
            }
        }

        private void Regia_Click(object sender, RoutedEventArgs e)
        {
            Document ddd = Application.DocumentManager.MdiActiveDocument;
            Editor ed = ddd.Editor;
            // Takes the centre of the current view in WCS and truncates both coordinates to
            // integers.
            ViewTableRecord vtr = ed.GetCurrentView();
            Point3d centerPoint = vtr.ScreenCenterPointWCS();
            int Y = (int)centerPoint.Y;
            int X = (int)centerPoint.X;
            // The web address is opened only when Y is strictly between 5900000 and 6260000 and X
            // strictly between 200000 and 685000. The non-short-circuit & evaluates every test but
            // gives the same result as &&.
            if (Y > 5900000 & Y < 6260000 & X > 200000 & X < 685000)
            {
                string query = "https://www.regia.lt/map/regia2?x=" + X.ToString() + "&y=" + Y.ToString() + "&scale=2000&text=Inžinerinio tinklo įrenginys&sluo_ids=142,143,144,145";
                System.Diagnostics.Process.Start(query);
            }
            else
            {
                // The message text labelled X carries the Y value and the one labelled Y carries
                // X, the same pairing as Pastaba1 in the constructor.
                MessageBox.Show
                    (
                    "Brėžinys nepatenka į Lietuvos teritoriją" + System.Environment.NewLine
                    + "X = " + Y.ToString() + System.Environment.NewLine
                    + "Y = " + X.ToString(),
                    "Klaida!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                    );
            }
        }

        /// <summary>
        /// Returns true when any entity in the layout has its bounding-box minimum or maximum
        /// corner inside the rectangle X 4 to 89, Y 123 to 249, inclusive. An entity whose two
        /// corners both lie outside, for example min (0,100) and max (100,300), is not counted even
        /// though it covers the area.
        /// </summary>
        private bool YraPjuvis(ObjectId korteleLayoutId)
        {
            bool pjuvisYra = false;
            Layout layout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);
            BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForRead);

            double minX = 4;
            double minY = 123;
            double maxX = 89;
            double maxY = 249;

            foreach (ObjectId objId in btr)
            {
                Entity ent = m_acTrans.GetObject(objId, OpenMode.ForRead) as Entity;
                // Entities without bounds are skipped. The first entity with a corner inside the
                // rectangle ends the search.
                if (ent.Bounds.HasValue)
                {
                    if (ent.Bounds.HasValue)
                    {
                        Point3d minPoint = ent.Bounds.Value.MinPoint;
                        Point3d maxPoint = ent.Bounds.Value.MaxPoint;
                        if ((minPoint.X >= minX && minPoint.X <= maxX && minPoint.Y >= minY && minPoint.Y <= maxY)
                            || (maxPoint.X >= minX && maxPoint.X <= maxX && maxPoint.Y >= minY && maxPoint.Y <= maxY))
                        {
                            pjuvisYra = true;
                            break;
                        }
                    }
                }
            }
            return pjuvisYra;
        }

        /// <summary>
        /// Draws into the linked layout's block table record, which is opened for write. If
        /// Ireng_pav ends with "sklendė", a fixed drawing is made. Otherwise, if Matm_dug is
        /// numeric, a plan and a section are built from the card values. In both cases the button
        /// is disabled afterwards. If neither applies, nothing is drawn and the button stays
        /// enabled.
        /// </summary>
        private void Btn_KorteleSukurtPjuvi_Click(object sender, RoutedEventArgs e)
        {
            Layout layout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);
            BlockTableRecord btr = (BlockTableRecord)m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);

            bool paveiksleliyra = false;
            // polacentras (46.75, 155) is the plan centre and pousCentras (46.75, 237.5) is the
            // top of the section column. Both lie inside the rectangle YraPjuvis tests, so a drawn
            // section is found the next time the dialog opens.
            Point3d polacentras = new Point3d(46.75, 155.00, 0);
            Point2d pousCentras = new Point2d(polacentras.X, 237.5);

            // Ireng_pav must not be null. EndsWith here uses the current culture's comparison.
            if (m_kortData.Ireng_pav.EndsWith("sklendė"))
            {
                paveiksleliyra = true;

                Polyline polyline;

                // Each shape is a hard-coded polyline of offsets from pousCentras. Every entity
                // goes through the same order: AppendEntity, AddNewlyCreatedDBObject, and then
                // SetPropertiesToZero, so that call always receives a database-resident object.
                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-0.56, -0.2)), 0, 0, 0);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(-1.1, -0.2)), 0, 0, 0);
                polyline.AddVertexAt(2, pousCentras.Add(new Vector2d(-1.1, 0)), 0, 0, 0);
                polyline.AddVertexAt(3, pousCentras.Add(new Vector2d(1.1, 0)), 0, 0, 0);
                polyline.AddVertexAt(4, pousCentras.Add(new Vector2d(1.1, -0.2)), 0, 0, 0);
                polyline.AddVertexAt(5, pousCentras.Add(new Vector2d(-0.44, -0.2)), 0, 0, 0);
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-0.56, -0.2)), 0, 0, 0);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(-1.1, -0.2)), 0, 0, 0);
                polyline.AddVertexAt(2, pousCentras.Add(new Vector2d(-1.1, 0)), 0, 0, 0);
                polyline.AddVertexAt(3, pousCentras.Add(new Vector2d(-1.3, 0)), 0, 0, 0);
                polyline.AddVertexAt(4, pousCentras.Add(new Vector2d(-1.3, -0.4)), 0, 0, 0);
                polyline.AddVertexAt(5, pousCentras.Add(new Vector2d(-1.1, -0.4)), 0, 0, 0);
                polyline.AddVertexAt(6, pousCentras.Add(new Vector2d(-1.1, -4.35)), 0, 0, 0);
                polyline.AddVertexAt(7, pousCentras.Add(new Vector2d(-1.3, -4.35)), 0, 0, 0);
                polyline.AddVertexAt(8, pousCentras.Add(new Vector2d(-1.3, -4.55)), 0, 0, 0);
                polyline.AddVertexAt(9, pousCentras.Add(new Vector2d(1.3, -4.55)), 0, 0, 0);
                polyline.AddVertexAt(10, pousCentras.Add(new Vector2d(1.3, -4.35)), 0, 0, 0);
                polyline.AddVertexAt(11, pousCentras.Add(new Vector2d(1.1, -4.35)), 0, 0, 0);
                polyline.AddVertexAt(12, pousCentras.Add(new Vector2d(1.1, -0.4)), 0, 0, 0);
                polyline.AddVertexAt(13, pousCentras.Add(new Vector2d(1.3, -0.4)), 0, 0, 0);
                polyline.AddVertexAt(14, pousCentras.Add(new Vector2d(1.3, 0)), 0, 0, 0);
                polyline.AddVertexAt(15, pousCentras.Add(new Vector2d(1.1, 0)), 0, 0, 0);
                polyline.AddVertexAt(16, pousCentras.Add(new Vector2d(1.1, -0.2)), 0, 0, 0);
                polyline.AddVertexAt(17, pousCentras.Add(new Vector2d(0.9, -0.2)), 0, 0, 0);
                polyline.AddVertexAt(18, pousCentras.Add(new Vector2d(0.9, -4.35)), 0, 0, 0);
                polyline.AddVertexAt(19, pousCentras.Add(new Vector2d(-0.9, -4.35)), 0, 0, 0);
                polyline.AddVertexAt(20, pousCentras.Add(new Vector2d(-0.9, -0.4)), 0, 0, 0);
                polyline.AddVertexAt(21, pousCentras.Add(new Vector2d(-0.56, -0.4)), 0, 0, 0);
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-0.44, -0.4)), 0, 0, 0);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(-0.1, -0.4)), 0, 0, 0);
                polyline.AddVertexAt(2, pousCentras.Add(new Vector2d(-0.1, -0.2)), 0, 0, 0);
                polyline.AddVertexAt(3, pousCentras.Add(new Vector2d(-0.44, -0.2)), 0, 0, 0);
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-0.56, 0)), 0, 0, 0);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(-0.44, 0)), 0, 0, 0);
                polyline.AddVertexAt(2, pousCentras.Add(new Vector2d(-0.44, -1.4)), 0, 0, 0);
                polyline.AddVertexAt(3, pousCentras.Add(new Vector2d(-0.56, -1.4)), 0, 0, 0);
                polyline.Closed = true;
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-0.63, -3.06)), 0, 0, 0);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(0.63, -3.06)), 0, 0, 0);
                polyline.AddVertexAt(2, pousCentras.Add(new Vector2d(0.63, -23.06)), 0, 0, 0);
                polyline.AddVertexAt(3, pousCentras.Add(new Vector2d(-0.63, -23.06)), 0, 0, 0);
                polyline.Closed = true;
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-1, -39.46)), 0, 0, 0);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(-1, -37.86)), 0, 0, 0);
                polyline.AddVertexAt(2, pousCentras.Add(new Vector2d(-0.5, -37.86)), 0, 0, 0);
                polyline.AddVertexAt(3, pousCentras.Add(new Vector2d(-0.5, -18.06)), 0, 0, 0);
                polyline.AddVertexAt(4, pousCentras.Add(new Vector2d(0.5, -18.06)), 0, 0, 0);
                polyline.AddVertexAt(5, pousCentras.Add(new Vector2d(0.5, -37.86)), 0, 0, 0);
                polyline.AddVertexAt(6, pousCentras.Add(new Vector2d(1, -37.86)), 0, 0, 0);
                polyline.AddVertexAt(7, pousCentras.Add(new Vector2d(1, -39.46)), 0, 0, 0);
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-2, -39.46)), 0, 0, 0);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(-0.8, -39.46)), 0, 0, 0);
                polyline.AddVertexAt(2, pousCentras.Add(new Vector2d(-0.8, -38.06)), 0, 0, 0);
                polyline.AddVertexAt(3, pousCentras.Add(new Vector2d(0.8, -38.06)), 0, 0, 0);
                polyline.AddVertexAt(4, pousCentras.Add(new Vector2d(0.8, -39.46)), 0, 0, 0);
                polyline.AddVertexAt(5, pousCentras.Add(new Vector2d(2, -39.46)), 0, 0, 0);
                polyline.AddVertexAt(6, pousCentras.Add(new Vector2d(2, -41.06)), 0, 0, 0);
                polyline.AddVertexAt(7, pousCentras.Add(new Vector2d(-2, -41.06)), 0, 0, 0);
                polyline.Closed = true;
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                polyline = new Polyline();
                // The widths are per vertex (start, end). The segment from vertex 1 to vertex 2
                // tapers from 0.7 to 0.3 over one unit, and the first segment is a constant 0.2.
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(0, -38.06)), 0, 0.2, 0.2);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(0, -3.06)), 0, 0.7, 0.3);
                polyline.AddVertexAt(2, pousCentras.Add(new Vector2d(0, -2.06)), 0, 0.3, 0.3);
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(2, -40.26)), 0, 0.5, 0.5);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(8, -40.26)), 0, 0.5, 0.5);
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                // Justify is set before AlignmentPoint, because a DBText uses AlignmentPoint only
                // for non-default justifications. The label "1" sits 1.5 units beyond the end of
                // the line at offset x + 8.
                DBText dbText = new DBText();
                dbText.TextString = "1";
                dbText.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                dbText.Height = 2;
                dbText.Justify = AttachmentPoint.MiddleCenter;
                dbText.AlignmentPoint = pousCentras.Add(new Vector2d(9.5, -40.26)).ToPoint3d(0);
                dbText.WidthFactor = 0.8;
                btr.AppendEntity(dbText);
                m_acTrans.AddNewlyCreatedDBObject(dbText, true);
                dbText.SetPropertiesToZero();

                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-2, -40.26)), 0, 0.5, 0.5);
                polyline.AddVertexAt(1, pousCentras.Add(new Vector2d(-8, -40.26)), 0, 0.5, 0.5);
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                dbText = new DBText();
                dbText.TextString = "2";
                dbText.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                dbText.Height = 2;
                dbText.Justify = AttachmentPoint.MiddleCenter;
                dbText.AlignmentPoint = pousCentras.Add(new Vector2d(-9.5, -40.26)).ToPoint3d(0);
                dbText.WidthFactor = 0.8;
                btr.AppendEntity(dbText);
                m_acTrans.AddNewlyCreatedDBObject(dbText, true);
                dbText.SetPropertiesToZero();

                // All four vertices are inserted at index 0, so they are stored in the reverse of
                // the written order. As a closed rectangle, the outline is the same.
                polyline = new Polyline();
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-2.8, -41.26)), 0, 0, 0);
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(2.8, -41.26)), 0, 0, 0);
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(2.8, -46.86)), 0, 0, 0);
                polyline.AddVertexAt(0, pousCentras.Add(new Vector2d(-2.8, -46.86)), 0, 0, 0);
                polyline.Closed = true;
                btr.AppendEntity(polyline);
                m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.SetPropertiesToZero();

                // The hatch is added to the database before its pattern is set, and Associative is
                // set before AppendLoop, so the loop ids passed in create the association with the
                // boundary.
                Hatch acHatch = new Hatch();
                btr.AppendEntity(acHatch);
                m_acTrans.AddNewlyCreatedDBObject(acHatch, true);

                acHatch.SetHatchPattern(HatchPatternType.PreDefined, "ANSI32");
                acHatch.SetPropertiesToZero();
                acHatch.Associative = true;
                acHatch.HatchStyle = HatchStyle.Normal;
                acHatch.PatternScale = 0.2;
                acHatch.PatternAngle = 0.2618;

                ObjectIdCollection acObjIdColl = new ObjectIdCollection();
                // At this point polyline is the last rectangle drawn, so the hatch fills that 5.6
                // by 5.6 square at offsets x ±2.8 and y from -41.26 to -46.86.
                acObjIdColl.Add(polyline.ObjectId);
                acHatch.AppendLoop(HatchLoopTypes.External, acObjIdColl);
                acHatch.EvaluateHatch(true);

                Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuviNeaktyvus;
                Btn_KorteleSukurtPjuvi.IsEnabled = false;
            }
            // The general drawing runs only when Matm_dug is numeric and the fixed drawing above
            // was not made.
            if (m_kortData.Matm_dug.IsNumeric() && !paveiksleliyra)
            {
                DBObjectCollection doc = new DBObjectCollection();
                Dictionary<int, Polyline> pipePolys = new Dictionary<int, Polyline>();
                bool dangtisYra = false;
                bool yraMatmDangtis = false;
                bool yraParametruLentele = false;
                bool yraVerticaliAtrama = false;
                double offsetX = 0;
                int indeksas = 0;
                double vamzdziuMaxAukstis = 0;
                double rotationAngle = 0;
                double horLineLenght = 6;
                double horLineLinijosGalas = 7.5;
                Dictionary<int, VamzdzioInfo> vamzdziuInfoDuomenys = new Dictionary<int, VamzdzioInfo>();

                // Padengimo planelio dangčio ar uždangtinio vamzdžio skersmens skaičiavimas/sudarymas
                yraVerticaliAtrama = m_TIOentity.HasWellCover;
                // Card sizes are scaled by 0.02; for example, Matm_dug "1000" gives a plan circle
                // of diameter 20. Matm_dan and Matm_lub fall back to that value when they do not
                // parse, and their flags are then set to true. As a result, dangtisYra and
                // yraMatmDangtis are always true after these lines.
                double m_Matm_dug = m_kortData.Matm_dug.ToMyDouble(out bool skaicius_Matm_dug) * 0.02;
                double m_Matm_dan = m_kortData.Matm_dan.ToMyDouble(out dangtisYra) * 0.02;
                if (!dangtisYra)
                {
                    m_Matm_dan = m_Matm_dug;
                    dangtisYra = true;
                }
                double m_Matm_lub = m_kortData.Matm_lub.ToMyDouble(out yraMatmDangtis) * 0.02;
                if (!yraMatmDangtis)
                {
                    m_Matm_lub = m_Matm_dug;
                    yraMatmDangtis = true;
                }
                double aukstis = 0;
                // yraParametruLentele is true only when Altitude parses. It gates the depth lines,
                // the cover plate and the shaft outlines below.
                if (m_kortData.Altitude.IsNumeric())
                {
                    aukstis = m_kortData.Altitude.ToMyDouble(out yraParametruLentele);
                }
                // angleDelta is π/2. One sixth of it, π/12, is the tolerance used later to tell
                // horizontal pipes from the others.
                double angleDelta = Math.PI / 2;
                double angleDeltaPeriodinis = angleDelta / 6;
                Circle circle = new Circle();
                circle.Center = polacentras;
                circle.Diameter = m_Matm_dug;
                btr.AppendEntity(circle);
                m_acTrans.AddNewlyCreatedDBObject(circle, true);
                circle.SetPropertiesToZero();
                // The cover circle is placed at the plan centre plus 20 times the model vector
                // from the block to the cover. For example, a cover 0.3 east of the block gives a
                // circle 6 units right of polacentras. It is queued in doc so it turns with the
                // labels. WellCoverObjectId must name a block reference here, or the cast throws.
                if (yraVerticaliAtrama && dangtisYra)
                {
                    BlockReference wellcover = (BlockReference)m_acTrans.GetObject(m_TIOentity.WellCoverObjectId, OpenMode.ForRead);
                    Vector3d translateVector = m_BlkRef.Position.GetVectorTo(wellcover.Position);
                    translateVector = translateVector.MultiplyBy(20);
                    Point3d newPolaCenter = polacentras.Add(translateVector);
                    Circle dangtisVA = new Circle();
                    dangtisVA.Center = newPolaCenter;
                    dangtisVA.Diameter = m_Matm_dan;
                    btr.AppendEntity(dangtisVA);
                    m_acTrans.AddNewlyCreatedDBObject(dangtisVA, true);
                    dangtisVA.SetPropertiesToZero();
                    // The linetype is copied into the drawing before it is assigned by name, drawn
                    // at linetype scale 0.4.
                    MyExtensions.CopyReplaceLinetypeFromTemplateDatabase(m_acCurDb, m_acTrans, "DASHED2");
                    dangtisVA.Linetype = "DASHED2";
                    dangtisVA.LinetypeScale = 0.4;
                    doc.Add(dangtisVA);
                }

                // indeksas counts every slot, empty or not, so it always equals the one-based card
                // row. For example, the fourth slot is row 4 even when slots 1 to 3 are empty.
                foreach (IdPointsAnnotations.DirPoint2020 dp in m_TIOentity.KorteleDirPoints)
                {
                    indeksas += 1;
                    if (dp != null)
                    {
                        BlockReference br = (BlockReference)m_acTrans.GetObject(dp.ObjectId, OpenMode.ForRead);
                        string pipeCode = MyExtensions.GetTIOrow(dp.PipeObjectId, m_acTrans).Kodas;
                        // Each pipe's direction from the block sets its stub. The stub starts
                        // m_Matm_dug/2 - 1.5 from the plan centre and runs 6 units outwards, and
                        // the row label sits 7.5 from the start. For example, with diameter 20 the
                        // stub spans 8.5 to 14.5 and the label sits at 16.
                        Vector3d translateVector = m_BlkRef.Position.GetVectorTo(br.Position);
                        translateVector = translateVector.MultiplyBy(20);
                        Point3d newStart = polacentras.Add(translateVector.MultiplyBy((m_Matm_dug / 2 - 1.5) / translateVector.Length));
                        Vector3d lineTheta = translateVector.MultiplyBy(horLineLenght / translateVector.Length);
                        Vector3d horizontalLineTheta = translateVector.MultiplyBy(horLineLinijosGalas / translateVector.Length);
                        Point3d newEnd = newStart.Add(lineTheta);

                        Point3d newHorLineStart2D = newStart.Add(horizontalLineTheta);
                        Polyline polyline = new Polyline();
                        polyline.AddVertexAt(0, newStart.ToPoint2d(), 0, 0, 0);
                        polyline.AddVertexAt(1, newEnd.ToPoint2d(), 0, 0, 0);
                        string m_Diam_isor = "";
                        string m_Diam_vid = "";
                        string m_Diam_vid_i = "";
                        string m_Diam_vid_o = "";
                        switch (indeksas)
                        {
                            case 1:
                                m_Diam_isor = m_kortData.Diam_i1;
                                m_Diam_vid = m_kortData.Diam_v1;
                                m_Diam_vid_i = m_kortData.H_vv1;
                                m_Diam_vid_o = m_kortData.H_va1;
                                break;
                            case 2:
                                m_Diam_isor = m_kortData.Diam_i2;
                                m_Diam_vid = m_kortData.Diam_v2;
                                m_Diam_vid_i = m_kortData.H_vv2;
                                m_Diam_vid_o = m_kortData.H_va2;
                                // Only row 2 records its stub angle, and that angle later sets the
                                // rotation of the whole plan.
                                Vector2d polylineVector = newStart.ToPoint2d().GetVectorTo(newEnd.ToPoint2d());
                                rotationAngle = polylineVector.Angle;
                                break;
                            case 3:
                                m_Diam_isor = m_kortData.Diam_i3;
                                m_Diam_vid = m_kortData.Diam_v3;
                                m_Diam_vid_i = m_kortData.H_vv3;
                                m_Diam_vid_o = m_kortData.H_va3;
                                break;
                            case 4:
                                m_Diam_isor = m_kortData.Diam_i4;
                                m_Diam_vid = m_kortData.Diam_v4;
                                m_Diam_vid_i = m_kortData.H_vv4;
                                m_Diam_vid_o = m_kortData.H_va4;
                                break;
                            case 5:
                                m_Diam_isor = m_kortData.Diam_i5;
                                m_Diam_vid = m_kortData.Diam_v5;
                                m_Diam_vid_i = m_kortData.H_vv5;
                                m_Diam_vid_o = m_kortData.H_va5;
                                break;
                            case 6:
                                m_Diam_isor = m_kortData.Diam_i6;
                                m_Diam_vid = m_kortData.Diam_v6;
                                m_Diam_vid_i = m_kortData.H_vv6;
                                m_Diam_vid_o = m_kortData.H_va6;
                                break;
                            case 7:
                                m_Diam_isor = m_kortData.Diam_i7;
                                m_Diam_vid = m_kortData.Diam_v7;
                                m_Diam_vid_i = m_kortData.H_vv7;
                                m_Diam_vid_o = m_kortData.H_va7;
                                break;
                            case 8:
                                m_Diam_isor = m_kortData.Diam_i8;
                                m_Diam_vid = m_kortData.Diam_v8;
                                m_Diam_vid_i = m_kortData.H_vv8;
                                m_Diam_vid_o = m_kortData.H_va8;
                                break;
                            case 9:
                                m_Diam_isor = m_kortData.Diam_i9;
                                m_Diam_vid = m_kortData.Diam_v9;
                                m_Diam_vid_i = m_kortData.H_vv9;
                                m_Diam_vid_o = m_kortData.H_va9;
                                break;
                            case 10:
                                m_Diam_isor = m_kortData.Diam_i10;
                                m_Diam_vid = m_kortData.Diam_v10;
                                m_Diam_vid_i = m_kortData.H_vv10;
                                m_Diam_vid_o = m_kortData.H_va10;
                                break;
                            case 11:
                                m_Diam_isor = m_kortData.Diam_i11;
                                m_Diam_vid = m_kortData.Diam_v11;
                                m_Diam_vid_i = m_kortData.H_vv11;
                                m_Diam_vid_o = m_kortData.H_va11;
                                break;
                            case 12:
                                m_Diam_isor = m_kortData.Diam_i12;
                                m_Diam_vid = m_kortData.Diam_v12;
                                m_Diam_vid_i = m_kortData.H_vv12;
                                m_Diam_vid_o = m_kortData.H_va12;
                                break;
                        }
                        double vamzdioSkersmuo = 0;
                        string diamIsor; string diamVid; string intString;
                        // The outer size is used if numeric, otherwise the inner one, each
                        // multiplied by 0.01; for example, "200" gives 2. The value is stored as
                        // vamzdioRadiusas and is also the offset distance for outlined pipes.
                        MyFunctions.PipeDiameterQuantity(m_Diam_isor, out diamIsor, out intString); MyFunctions.PipeDiameterQuantity(m_Diam_vid, out diamVid, out intString);
                        if (diamIsor.IsNumeric())
                        {
                            vamzdioSkersmuo = diamIsor.ToMyDouble(out skaicius_Matm_dug) * 0.01;
                        }
                        else if (diamVid.IsNumeric())
                        {
                            vamzdioSkersmuo = diamVid.ToMyDouble(out skaicius_Matm_dug) * 0.01;
                        }
                        // Add would throw on a repeated key, but indeksas is unique for each slot.
                        vamzdziuInfoDuomenys.Add(indeksas, new VamzdzioInfo());
                        vamzdziuInfoDuomenys[indeksas].vamzdioRadiusas = vamzdioSkersmuo;

                        bool vamzdisSudarytas = false;
                        // Only codes 3601, 3604, 3701 and 3702 with a positive size get an
                        // outline. The stub is offset both ways by the size, and the two offsets
                        // are joined through a closing segment at the start. Other pipes stay the
                        // stub widened to 0.5. The section loop later tells the two shapes apart
                        // by vertex count, 4 versus 2.
                        if (pipeCode == "3601" || pipeCode == "3604" || pipeCode == "3701" || pipeCode == "3702")
                        {
                            if (vamzdioSkersmuo > 0)
                            {
                                DBObjectCollection polyLineUp = polyline.GetOffsetCurves(vamzdioSkersmuo);
                                DBObjectCollection polyLineDown = polyline.GetOffsetCurves(-vamzdioSkersmuo);
                                Entity[] streenge = new Entity[2];
                                Polyline uxUP = (Polyline)polyline.GetOffsetCurves(vamzdioSkersmuo)[0];
                                Polyline uxDOWN = (Polyline)polyline.GetOffsetCurves(-vamzdioSkersmuo)[0];
                                Polyline remaining = new Polyline();
                                remaining.AddVertexAt(0, uxUP.GetPoint2dAt(0), 0, 0, 0);
                                remaining.AddVertexAt(1, uxDOWN.GetPoint2dAt(0), 0, 0, 0);
                                streenge[0] = uxDOWN;
                                streenge[1] = remaining;
                                uxUP.JoinEntities(streenge);
                                btr.AppendEntity(uxUP);
                                m_acTrans.AddNewlyCreatedDBObject(uxUP, true);
                                uxUP.SetPropertiesToZero();
                                pipePolys.Add(indeksas, uxUP);
                                vamzdisSudarytas = true;
                            }
                        }

                        if (!vamzdisSudarytas)
                        {
                            polyline.SetStartWidthAt(0, 0.5);
                            polyline.SetEndWidthAt(0, 0.5);
                            polyline.SetStartWidthAt(1, 0.5);
                            polyline.SetEndWidthAt(1, 0.5);
                            btr.AppendEntity(polyline);
                            m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                            polyline.SetPropertiesToZero();
                            pipePolys.Add(indeksas, polyline);
                        }

                        // Row labels are queued in doc so the rotation below moves them with the
                        // plan and keeps them upright.
                        DBText dbText = new DBText();
                        dbText.TextString = indeksas.ToString();
                        dbText.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                        dbText.Height = 2;
                        dbText.Justify = AttachmentPoint.MiddleCenter;
                        dbText.AlignmentPoint = newHorLineStart2D;
                        dbText.WidthFactor = 0.8;
                        btr.AppendEntity(dbText);
                        m_acTrans.AddNewlyCreatedDBObject(dbText, true);
                        dbText.SetPropertiesToZero();
                        doc.Add(dbText);

                        if (yraParametruLentele) // aprašomi vamzdžių gyliai
                        {
                            string strGylis = "";
                            double gylis = 0;
                            Point2d pradinisGyliuTaskas = pousCentras.Add(new Vector2d(-56, 0));
                            if (m_Diam_vid_o.IsNumeric())
                            {
                                gylis = (aukstis - m_Diam_vid_o.ToMyDouble(out skaicius_Matm_dug)) * 20;
                                strGylis = "va";
                                vamzdziuInfoDuomenys[indeksas].yraVV= false;
                            }
                            else if (m_Diam_vid_i.IsNumeric())
                            {
                                gylis = (aukstis - m_Diam_vid_i.ToMyDouble(out skaicius_Matm_dug)) * 20;
                                strGylis = "vv";
                                vamzdziuInfoDuomenys[indeksas].yraVV = true;
                            }
                            // When neither value parses, or the depth is not positive, nothing is
                            // drawn and vamzdioY keeps its default of 0.
                            if (gylis > 0)
                            {
                                // The deepest line is tracked so the shaft band below can be
                                // stretched to reach it.
                                if (vamzdziuMaxAukstis < gylis) { vamzdziuMaxAukstis = gylis; }
                                Point2d p1 = pradinisGyliuTaskas.Add(new Vector2d(0, -gylis));
                                Point2d p2 = p1.Add(new Vector2d(97, 0));
                                Point2d p3 = pousCentras.Add(new Vector2d(-56, -gylis));
                                Line line = new Line((p1.ToPoint3d(0)), (p2.ToPoint3d(0)));
                                btr.AppendEntity(line);
                                m_acTrans.AddNewlyCreatedDBObject(line, true);
                                line.SetPropertiesToZero();
                                line.ColorIndex = 254;

                                DBText dbTextGylis = new DBText();
                                dbTextGylis.TextString = indeksas.ToString() + strGylis;
                                dbTextGylis.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                                dbTextGylis.Height = 1.5;
                                dbTextGylis.Position = p3.ToPoint3d(0);
                                dbTextGylis.WidthFactor = 0.8;
                                btr.AppendEntity(dbTextGylis);
                                m_acTrans.AddNewlyCreatedDBObject(dbTextGylis, true);
                                dbTextGylis.SetPropertiesToZero();
                                dbTextGylis.ColorIndex = 254;

                                // vamzdioY keeps the absolute Y of the depth line. The section
                                // loop places its markers there.
                                vamzdziuInfoDuomenys[indeksas].vamzdioY = p1.Y;
                            }
                        }
                    }
                }
                // The plan is turned so that row 2's stub ends up horizontal. An angle within
                // [π/2, 3π/2] becomes π - angle, and any other becomes -angle. For example, 2π/3
                // rotates by π/3 to point left, and π/4 rotates by -π/4 to point right. Without
                // row 2, the angle stays 0 and nothing turns.
                double uzrasuAngle = rotationAngle;
                if (uzrasuAngle >= angleDelta && uzrasuAngle <= angleDelta * 3)
                {
                    uzrasuAngle = Math.PI - uzrasuAngle;
                }
                else
                {
                    uzrasuAngle = -uzrasuAngle;
                }

                // Only the queued cover circle and labels, plus the pipe shapes below, are
                // rotated. The main circle is centred on the pivot and needs no rotation. Texts
                // are reset to Rotation 0 so they stay upright. offsetX records the cover's X
                // shift after rotation, and it stays 0 without a cover.
                foreach (DBObject dbObject in doc)
                {
                    if (dbObject.GetType() == typeof(Polyline))
                    {
                        Polyline docPolyline = (Polyline)dbObject;
                        docPolyline.TransformBy(Matrix3d.Rotation(uzrasuAngle, new Vector3d(0, 0, 1), polacentras));
                    }
                    else if (dbObject.GetType() == typeof(DBText))
                    {
                        DBText docText = (DBText)dbObject;
                        docText.TransformBy(Matrix3d.Rotation(uzrasuAngle, new Vector3d(0, 0, 1), polacentras));
                        docText.Rotation = 0;
                    }
                    else if (dbObject.GetType() == typeof(Circle))
                    {
                        Circle docCircle = (Circle)dbObject;
                        docCircle.TransformBy(Matrix3d.Rotation(uzrasuAngle, new Vector3d(0, 0, 1), polacentras));
                        offsetX = docCircle.Center.X - polacentras.X;
                    }
                }

                foreach (Polyline docPolyline in pipePolys.Values)
                {
                    docPolyline.TransformBy(Matrix3d.Rotation(uzrasuAngle, new Vector3d(0, 0, 1), polacentras));
                }

                // Runs only with numeric H_apacia, H_virsus and Altitude. The upper depth is
                // (Altitude - H_virsus) * 20 and the band height is (H_virsus - H_apacia) * 20.
                // For example, Altitude 100, H_virsus 99 and H_apacia 97 give 20 and 40.
                if (m_kortData.H_apacia.IsNumeric() && yraParametruLentele && m_kortData.H_virsus.IsNumeric())
                {
                    double gylisnuvirsausvamzdziurd = m_kortData.H_apacia.ToMyDouble(out skaicius_Matm_dug);
                    double gyliisoverdzioviriu = m_kortData.H_virsus.ToMyDouble(out skaicius_Matm_dug);
                    double gylisnuvirsausvamzdziurdM = (aukstis - gyliisoverdzioviriu) * 20;
                    double gyliisaudzioviriuM = (gyliisoverdzioviriu - gylisnuvirsausvamzdziurd) * 20;
                    Point2d newStartPoint = pousCentras.Add(new Vector2d(offsetX, 0));
                    double pagrindorPloctis = 0;
                    // With a cover, a plate 0.8 high and m_Matm_dan wide is drawn at the section
                    // top, shifted by offsetX. When Medz_dan is "ket", the plate is 2 wider on
                    // each side, and a stepped closed outline of the inner part is added.
                    if (yraVerticaliAtrama && dangtisYra)
                    {
                        pagrindorPloctis = 0.8;
                        Polyline plokstele = new Polyline();
                        double plokdlele = m_Matm_dan / 2;
                        if (m_kortData.Medz_dan == "ket")
                        {
                            double plokdleleym = plokdlele + 2;
                            plokstele.AddVertexAt(0, newStartPoint.Add(new Vector2d(-plokdleleym, 0)), 0, 0, 0);
                            plokstele.AddVertexAt(1, newStartPoint.Add(new Vector2d(plokdleleym, 0)), 0, 0, 0);
                            plokstele.AddVertexAt(2, newStartPoint.Add(new Vector2d(plokdleleym, -pagrindorPloctis)), 0, 0, 0);
                            plokstele.AddVertexAt(3, newStartPoint.Add(new Vector2d(-plokdleleym, -pagrindorPloctis)), 0, 0, 0);
                            double postoloplatis = 0.8;
                            Polyline postolorezas = new Polyline();
                            postolorezas.AddVertexAt(0, newStartPoint.Add(new Vector2d(-plokdlele, 0)), 0, 0, 0);
                            postolorezas.AddVertexAt(1, newStartPoint.Add(new Vector2d(plokdlele, 0)), 0, 0, 0);
                            postolorezas.AddVertexAt(2, newStartPoint.Add(new Vector2d(plokdlele, -pagrindorPloctis / 2)), 0, 0, 0);
                            postolorezas.AddVertexAt(3, newStartPoint.Add(new Vector2d(plokdlele - postoloplatis, -pagrindorPloctis / 2)), 0, 0, 0);
                            postolorezas.AddVertexAt(4, newStartPoint.Add(new Vector2d(plokdlele - postoloplatis, -pagrindorPloctis)), 0, 0, 0);
                            postolorezas.AddVertexAt(5, newStartPoint.Add(new Vector2d(-plokdlele + postoloplatis, -pagrindorPloctis)), 0, 0, 0);
                            postolorezas.AddVertexAt(6, newStartPoint.Add(new Vector2d(-plokdlele + postoloplatis, -pagrindorPloctis / 2)), 0, 0, 0);
                            postolorezas.AddVertexAt(7, newStartPoint.Add(new Vector2d(-plokdlele, -pagrindorPloctis / 2)), 0, 0, 0);
                            postolorezas.Closed = true;
                            btr.AppendEntity(postolorezas);
                            m_acTrans.AddNewlyCreatedDBObject(postolorezas, true);
                            postolorezas.SetPropertiesToZero();
                        }
                        else
                        {
                            plokstele.AddVertexAt(0, newStartPoint.Add(new Vector2d(-plokdlele, 0)), 0, 0, 0);
                            plokstele.AddVertexAt(1, newStartPoint.Add(new Vector2d(plokdlele, 0)), 0, 0, 0);
                            plokstele.AddVertexAt(2, newStartPoint.Add(new Vector2d(plokdlele, -pagrindorPloctis)), 0, 0, 0);
                            plokstele.AddVertexAt(3, newStartPoint.Add(new Vector2d(-plokdlele, -pagrindorPloctis)), 0, 0, 0);
                        }
                        plokstele.Closed = true;
                        btr.AppendEntity(plokstele);
                        m_acTrans.AddNewlyCreatedDBObject(plokstele, true);
                        plokstele.SetPropertiesToZero();
                    }

                    // The upper shaft rectangle is m_Matm_lub wide and runs from under the plate
                    // down to the upper depth, shifted by offsetX like the plate.
                    if (gylisnuvirsausvamzdziurdM > 0 & yraMatmDangtis)
                    {
                        Polyline poluksas = new Polyline();
                        poluksas.AddVertexAt(0, newStartPoint.Add(new Vector2d(-m_Matm_lub / 2, -pagrindorPloctis)), 0, 0, 0);
                        poluksas.AddVertexAt(1, newStartPoint.Add(new Vector2d(m_Matm_lub / 2, -pagrindorPloctis)), 0, 0, 0);
                        poluksas.AddVertexAt(2, newStartPoint.Add(new Vector2d(m_Matm_lub / 2, -gylisnuvirsausvamzdziurdM)), 0, 0, 0);
                        poluksas.AddVertexAt(3, newStartPoint.Add(new Vector2d(-m_Matm_lub / 2, -gylisnuvirsausvamzdziurdM)), 0, 0, 0);
                        poluksas.Closed = true;
                        btr.AppendEntity(poluksas);
                        m_acTrans.AddNewlyCreatedDBObject(poluksas, true);
                        poluksas.SetPropertiesToZero();
                    }

                    // The band's top edge is at the upper depth when Matm_dug exceeds 8.6,
                    // otherwise at 1 below the plate. With no upper depth, the top edge sits
                    // directly under the plate. The band is centred on pousCentras without
                    // offsetX.
                    if (gyliisaudzioviriuM > 0)
                    {
                        double ketvirtadalisskersmensio = m_Matm_dug / 2;
                        double linijosRashymopoZemiau;
                        if (gylisnuvirsausvamzdziurdM > 0)
                        {
                            if (m_Matm_dug > 8.6)
                            {
                                linijosRashymopoZemiau = -gylisnuvirsausvamzdziurdM;
                            }
                            else
                            {
                                linijosRashymopoZemiau = -pagrindorPloctis - 1;
                            }
                        }
                        else
                        {
                            linijosRashymopoZemiau = -pagrindorPloctis;
                        }
                        // If the deepest pipe line lies below the band, the band is stretched to
                        // reach it, with 1 more when Matm_dug exceeds 8.6, and a dashed line marks
                        // the original bottom. For example, upper 20, band 40 and deepest 70 give
                        // a band of 50 (or 51), with the dashed line at 60.
                        if (vamzdziuMaxAukstis > gyliisaudzioviriuM + gylisnuvirsausvamzdziurdM)
                        {
                            gyliisaudzioviriuM = vamzdziuMaxAukstis - gylisnuvirsausvamzdziurdM;
                            if (m_Matm_dug > 8.6) { gyliisaudzioviriuM += 1; }
                            double gyliuskirtumasLinija = (aukstis - gylisnuvirsausvamzdziurd) * 20;
                            Point2d p1 = pousCentras.Add(new Vector2d(-ketvirtadalisskersmensio, -gyliuskirtumasLinija));
                            Point2d p2 = pousCentras.Add(new Vector2d(ketvirtadalisskersmensio, -gyliuskirtumasLinija));
                            Polyline linijosUzrasymui = new Polyline();
                            linijosUzrasymui.AddVertexAt(0, p1, 0, 0, 0);
                            linijosUzrasymui.AddVertexAt(1, p2, 0, 0, 0);
                            btr.AppendEntity(linijosUzrasymui);
                            m_acTrans.AddNewlyCreatedDBObject(linijosUzrasymui, true);
                            linijosUzrasymui.SetPropertiesToZero();
                            MyExtensions.CopyReplaceLinetypeFromTemplateDatabase(m_acCurDb, m_acTrans, "DASHED2");
                            linijosUzrasymui.Linetype = "DASHED2";
                            linijosUzrasymui.LinetypeScale = 0.3;
                        }
                        double gyliuskirtumasuzrasymui = -(gyliisaudzioviriuM + gylisnuvirsausvamzdziurdM);
                        Polyline poliniskasJuostos = new Polyline();
                        poliniskasJuostos.AddVertexAt(0, pousCentras.Add(new Vector2d(-ketvirtadalisskersmensio, linijosRashymopoZemiau)), 0, 0, 0);
                        poliniskasJuostos.AddVertexAt(1, pousCentras.Add(new Vector2d(ketvirtadalisskersmensio, linijosRashymopoZemiau)), 0, 0, 0);
                        poliniskasJuostos.AddVertexAt(2, pousCentras.Add(new Vector2d(ketvirtadalisskersmensio, gyliuskirtumasuzrasymui)), 0, 0, 0);
                        poliniskasJuostos.AddVertexAt(3, pousCentras.Add(new Vector2d(-ketvirtadalisskersmensio, gyliuskirtumasuzrasymui)), 0, 0, 0);
                        poliniskasJuostos.Closed = true;
                        btr.AppendEntity(poliniskasJuostos);
                        m_acTrans.AddNewlyCreatedDBObject(poliniskasJuostos, true);
                        poliniskasJuostos.SetPropertiesToZero();
                    }
                }
                // Draws one section marker for each pipe shape in pipePolys, using its rotated
                // plan geometry and the depth and size recorded in vamzdziuInfoDuomenys.
                foreach (int key in pipePolys.Keys)
                {
                    Polyline usPoly = pipePolys[key];
                    double styginis = 0;
                    double pradziosKoordinatesPoziomas = 0;
                    double x = vamzdziuInfoDuomenys[key].vamzdioY;
                    double vamzdioSkerspindulys = vamzdziuInfoDuomenys[key].vamzdioRadiusas;
                    double vamzdioSkersmuo = 0;
                    Vector2d polyVector;
                    bool yraVamzdis = true;
                    double uzrasymoYpozicija = x;
                    bool vvVaYpatumas = vamzdziuInfoDuomenys[key].yraVV;
                    Point3d reperioKoordinates = Point3d.Origin;
                    // A 2-vertex stub gives its start X and angle. A 4-vertex outline gives the
                    // angle from vertex 1 to vertex 0, a centre X midway between vertices 1 and 2,
                    // and half their X distance as vamzdioSkersmuo.
                    if (usPoly.NumberOfVertices == 2)
                    {
                        pradziosKoordinatesPoziomas = usPoly.GetPoint2dAt(0).X;
                        polyVector = usPoly.GetPoint2dAt(0).GetVectorTo(usPoly.GetPoint2dAt(1));
                        styginis = polyVector.Angle;
                        yraVamzdis = false;
                    }
                    else if (usPoly.NumberOfVertices == 4)
                    {
                        Point2d p0 = usPoly.GetPoint2dAt(1);
                        Point2d p2 = usPoly.GetPoint2dAt(2);
                        polyVector = p0.GetVectorTo(usPoly.GetPoint2dAt(0));
                        styginis = polyVector.Angle;
                        pradziosKoordinatesPoziomas = p0.Add(p0.GetVectorTo(p2).MultiplyBy(0.5)).X;
                        yraVamzdis = true;
                        vamzdioSkersmuo = Math.Abs(p0.X - p2.X) / 2;
                    }

                    // An outline's label moves by its size: below the depth line for VV and above
                    // it for VA. A stub uses a fixed 0.5 instead.
                    if (yraVamzdis)
                    {
                        if (vvVaYpatumas)
                        {
                            uzrasymoYpozicija = x - vamzdioSkerspindulys;
                        }
                        else
                        {
                            uzrasymoYpozicija = x + vamzdioSkerspindulys;
                        }
                    }
                    else
                    {
                        vamzdioSkerspindulys = 0.5;
                    }

                    // A pipe more than π/12 from horizontal, with its angle within [π/12, 11π/12]
                    // or [13π/12, 23π/12], is shown as an ellipse at its depth. A near-horizontal
                    // pipe gets a horizontal tick instead.
                    if (styginis >= angleDeltaPeriodinis && styginis <= (Math.PI - angleDeltaPeriodinis) || styginis >= (angleDeltaPeriodinis + Math.PI) && styginis <= (Math.PI * 2 - angleDeltaPeriodinis))
                    {
                        Point3d center = new Point3d(pradziosKoordinatesPoziomas, uzrasymoYpozicija, 0);
                        reperioKoordinates = center; 
                        Vector3d majorAxis = Vector3d.ZAxis;
                        Vector3d biggerAxis = vamzdioSkerspindulys * Vector3d.YAxis;
                        double ratio = 1;
                        if (vamzdioSkersmuo > 0)
                        {
                            ratio = vamzdioSkersmuo / vamzdioSkerspindulys;
                        }

                        double startAngle = 0;
                        double endAngle = 0;
                        // Here majorAxis holds the normal (Z) and biggerAxis is the major axis, of
                        // length vamzdioSkerspindulys along Y. A start and end angle of 0 make a
                        // full ellipse, and the ratio is 1 for stubs.
                        Ellipse ellipse = new Ellipse(center, majorAxis, biggerAxis, ratio, startAngle, endAngle);
                        btr.AppendEntity(ellipse);
                        m_acTrans.AddNewlyCreatedDBObject(ellipse, true);
                        ellipse.SetPropertiesToZero();
                    }
                    else
                    {
                        double pradziosYpoklipiukas = 0;
                        double horizontaliosLinijosX = 0;
                        double pradziosYpoklipiukasuzrase = 0;
                        double uzrasymoYpozicijaPajudinimas = 0;
                        // The tick points toward the side where the pipe lies: 6 units left when
                        // its X is left of pousCentras, otherwise right. The label sits 7.5 out.
                        if (pousCentras.X > pradziosKoordinatesPoziomas)
                        {
                            pradziosYpoklipiukas = -horLineLenght;
                            pradziosYpoklipiukasuzrase = -horLineLinijosGalas;
                        }
                        else
                        {
                            pradziosYpoklipiukas = horLineLenght;
                            pradziosYpoklipiukasuzrase = horLineLinijosGalas;
                        }

                        if (yraVamzdis)
                        {
                            if (vvVaYpatumas)
                            {
                                horizontaliosLinijosX = -vamzdioSkerspindulys * 2;
                                uzrasymoYpozicijaPajudinimas = -vamzdioSkerspindulys;
                            }
                            else
                            {
                                horizontaliosLinijosX = vamzdioSkerspindulys * 2;
                                uzrasymoYpozicijaPajudinimas = vamzdioSkerspindulys;
                            }
                            Point2d p0 = new Point2d(pradziosKoordinatesPoziomas + pradziosYpoklipiukas, x + horizontaliosLinijosX);
                            Point2d p3 = new Point2d(pradziosKoordinatesPoziomas, x + horizontaliosLinijosX);
                            Point2d p1 = new Point2d(pradziosKoordinatesPoziomas, x);
                            Point2d p2 = new Point2d(pradziosKoordinatesPoziomas + pradziosYpoklipiukas, x);

                            Polyline polyline = new Polyline();
                            polyline.AddVertexAt(0, p0, 0, 0, 0);
                            polyline.AddVertexAt(1, p3, 0, 0, 0);
                            polyline.AddVertexAt(2, p1, 0, 0, 0);
                            polyline.AddVertexAt(3, p2, 0, 0, 0);
                            btr.AppendEntity(polyline);
                            m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                            polyline.SetPropertiesToZero();

                        }
                        else
                        {
                            // A stub gets a single 0.5-wide line at the depth, 6 units long.
                            Point2d p1 = new Point2d(pradziosKoordinatesPoziomas, x);
                            Point2d p2 = new Point2d(pradziosKoordinatesPoziomas + pradziosYpoklipiukas, x);
                            Polyline polyline = new Polyline();
                            polyline.AddVertexAt(0, p1, 0, 0.5, 0.5);
                            polyline.AddVertexAt(1, p2, 0, 0.5, 0.5);
                            btr.AppendEntity(polyline);
                            m_acTrans.AddNewlyCreatedDBObject(polyline, true);
                            polyline.SetPropertiesToZero();
                        }
                        reperioKoordinates = new Point3d(pradziosKoordinatesPoziomas + pradziosYpoklipiukasuzrase, x + uzrasymoYpozicijaPajudinimas, 0);
                        
                    }
                    // Each marker is numbered with its card row key, centred at the point chosen
                    // above.
                    DBText dbTextReperis = new DBText();
                    dbTextReperis.TextString = key.ToString();
                    dbTextReperis.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                    dbTextReperis.Height = 2;
                    dbTextReperis.Justify = AttachmentPoint.MiddleCenter;
                    dbTextReperis.AlignmentPoint = reperioKoordinates;
                    dbTextReperis.WidthFactor = 0.8;
                    btr.AppendEntity(dbTextReperis);
                    m_acTrans.AddNewlyCreatedDBObject(dbTextReperis, true);
                    dbTextReperis.SetPropertiesToZero();
                }
                Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuviNeaktyvus;
                Btn_KorteleSukurtPjuvi.IsEnabled = false;
            }
        }

        /// <summary>
        /// Loads the stored object data into m_kortData through the helper created in the
        /// constructor.
        /// </summary>
        private void Btn_IkelkObjektoDuomenis_Click(object sender, RoutedEventArgs e)
        {
            m_irenginioObjektoDuomenys.Open();
        }

        private void Btn_IkelkObjektoDuomenisIsVeiklosAtaskaitosDuomenu_Click(object sender, RoutedEventArgs e)
        {
            // Reads a list of strings from the NOD entry "SKAITOP2_ATASKAITA". The report values
            // are used only when it has more than 24 entries, because index 24 is read. With fewer
            // entries, only the specialists' names and numbers are filled in.
            List<string> atlikejai = m_acCurDb.ReadDataFromNOD(m_acTrans, "SKAITOP2_ATASKAITA");
            bool nuskaitytiDuomenis = false;
            if (atlikejai.Count > 24) { nuskaitytiDuomenis = true; }
            int nr = 0;
            // The first three specialists fill card rows 1 to 3, and each row's date gets entry
            // 24. Extra specialists are ignored, and with fewer than three, the remaining rows are
            // left as they were.
            foreach (ActivityDetails.ActivityDetails.Specialistas specialistas in MyCommands.MyActivityDetails.Specialistai)
            {
                nr += 1;
                switch (nr)
                {
                    case 1:
                        m_kortData.Kv_paz1 = specialistas.KvalPazNr;
                        m_kortData.VP1 = specialistas.VardasPavarde;
                        if (nuskaitytiDuomenis)
                        { m_kortData.Data1 = atlikejai[24]; }
                        break;
                    case 2:
                        m_kortData.Kv_paz2 = specialistas.KvalPazNr;
                        m_kortData.VP2 = specialistas.VardasPavarde;
                        if (nuskaitytiDuomenis) { m_kortData.Data2 = atlikejai[24]; }
                        break;
                    case 3:
                        m_kortData.Kv_paz3 = specialistas.KvalPazNr;
                        m_kortData.VP3 = specialistas.VardasPavarde;
                        if (nuskaitytiDuomenis) { m_kortData.Data3 = atlikejai[24]; }
                        break;
                }
            }
            if (nuskaitytiDuomenis)
            {
                // Entry 11 goes to Adresas. Entry 10 is split by SplitByChunkSize(30), and only
                // the first three pieces fill Objektas1 to Objektas3; any later piece is dropped.
                m_kortData.Adresas = atlikejai[11];
                List<string> eilutes = atlikejai[10].SplitByChunkSize(30);
                nr = -1;
                foreach (string eilute in eilutes)
                {
                    nr += 1;
                    switch (nr)
                    {
                        case 0:
                            m_kortData.Objektas1 = eilutes[nr];
                            break;
                        case 1:
                            m_kortData.Objektas2 = eilutes[nr];
                            break;
                        case 2:
                            m_kortData.Objektas3 = eilutes[nr];
                            break;
                    }
                }
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Deactivated stores the position just before focus leaves. Restoring it on the next
            // activation returns the window to where the user left it, for example after a pick in
            // the editor.
            Left = Properties.Settings.Default.DlgKortele_Left;
            Top = Properties.Settings.Default.DlgKortele_Top;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Properties.Settings.Default.DlgKortele_Left = Left;
            Properties.Settings.Default.DlgKortele_Top = Top;
        }

        /// <summary>
        /// Per-row data passed from the plan loop to the section loop. vamzdioY is the absolute Y
        /// of the depth line (0 if none was drawn), vamzdioRadiusas is the size from the diameter
        /// fields, and yraVV tells whether the depth came from the VV value.
        /// </summary>
        public class VamzdzioInfo
        {
            public double vamzdioY { get; set; }
            public double vamzdioRadiusas { get; set; }
            public bool yraVV { get; set; }
        }

        private void Btn_IkelkPastabas_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the object-data helper, which writes into the same m_kortData instance.
            m_irenginioObjektoDuomenys.IkeltPastabas();
        }
    }
}
