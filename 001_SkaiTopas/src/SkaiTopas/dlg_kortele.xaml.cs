/*
 * Shows and edits the record card of one engineering-network device placed in an AutoCAD drawing,
 * working in a transaction that the caller opened and passed in. The constructor wraps the device
 * block in a TIOentity, builds a KorteleData from it as the DataContext, and sets each button's
 * image and enabled state from whether a card layout is already linked. Button and context-menu
 * handlers hand control to the AutoCAD editor to pick direction points, a well cover, blocks or
 * texts, then write the picked values into the card data and link GUIDs onto the device and the
 * picked entities. Other handlers copy a template layout into a card layout and draw a plan and
 * section of the device on it. OK writes the card data, layout id and name back to the device
 * before closing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using SkaiTopas;
using static SkaiTopas.KorteleData;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_Kortele.xaml
    /// </summary>
    public partial class Dlg_Kortele : Window
    {
        /// <summary>
        /// Shared by every handler: the card GUID, the cover link (WellCoverObjectId, HasWellCover)
        /// and the direction-point slots 0 to 11 in KorteleDirPoints are read and changed on this
        /// object. OK_Click writes the edited card back through it.
        /// </summary>
        TIOentity m_TIOentity;              // brėžinyje esantis įrenginys
        /// <summary>
        /// Opened for read in the caller's transaction. Its Position is the reference point for the
        /// coordinate note, the card viewport centre, the OK marker circle and every direction
        /// vector in the section drawing.
        /// </summary>
        BlockReference m_BlkRef;            // Įrenginio BlockReference
        /// <summary>
        /// Same object the caller passed by ref. Btn_SusietKryptiesTaskus_Click passes it on to
        /// each TIOentity it builds for a picked pipe.
        /// </summary>
        IdPointsAnnotations m_IdPA;
        /// <summary>
        /// Bound as DataContext, so setting its properties from code (cover, pipe rows, imported
        /// attributes, report data) is what refreshes the dialog fields. It is also passed by ref
        /// into the helper objects that load and save device and object data.
        /// </summary>
        KorteleData m_kortData;             // Kortelės duomenys
        /// <summary>
        /// ObjectId.Null means no card layout is linked. Kort_nr_TextChanged renames or looks up a
        /// layout only while it is Null, and the section and show buttons depend on it being set.
        /// </summary>
        ObjectId m_kortLayoutId;            // Kortelės maketo id
        /// <summary>
        /// Built as Nom_nr text + "_" + Kort_nr text, e.g. "12" and "7" give "12_7". It is also the
        /// name passed to CopyLayout and to CurrentLayout.
        /// </summary>
        string m_kortLayoutName;            // Kortelės maketo būsimas pavadinimas
        /// <summary>
        /// Saved onto the linked cover block and onto each linked direction point, so those
        /// entities can be matched back to this device's card.
        /// </summary>
        string m_CardGUID;                  // Dialoge valdomos kortelės LinkGUID
        /// <summary>
        /// Owned by the caller. Every GetObject call, new entity and layout read in this dialog
        /// goes through it, so objects opened here stay valid only while it is open.
        /// </summary>
        Transaction m_acTrans;              // Iškvietėjo transakcija
        Database m_acCurDb;                 // Aktyvus brėžinys
        /// <summary>
        /// Captured once from LayoutManager.Current in the constructor. It is used to show, copy
        /// and look up card layouts by name.
        /// </summary>
        LayoutManager m_layoutManager;      // brėžinio makerų menedžeris
        /// <summary>
        /// Device code from the TIO row. Btn_SusietDangti_Click takes its first two characters to
        /// choose which cover block names may be picked.
        /// </summary>
        string m_code;                      // įrenginio kodas

        // Mygtukų paveikslėliai
        BitmapImage BtnImg_KorteleRodyk;
        /// <summary>
        /// Each swappable button has an active and an inactive image. Handlers switch a button's
        /// look by replacing the resource entry under that button's key, usually together with
        /// setting IsEnabled.
        /// </summary>
        BitmapImage BtnImg_KorteleRodykNeaktyvus;
        BitmapImage BtnImg_KorteleSukurt;
        BitmapImage BtnImg_KorteleSukurtNeaktyvus;
        /// <summary>
        /// Put on the create button in place of its active image once a card layout exists, while
        /// the button itself is disabled.
        /// </summary>
        BitmapImage BtnImg_KorteleYra;
        BitmapImage BtnImg_KorteleSukurtPjuvi;
        BitmapImage BtnImg_KorteleSukurtPjuviNeaktyvus;
        /// <summary>
        /// Active and inactive images for the object-data load button. The constructor chooses
        /// between them once, from yraDuomenysBrezinyje.
        /// </summary>
        BitmapImage BtnImg_KorteleIkeltiObjektoDuomenis;
        BitmapImage BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus;

        /// <summary>
        /// Created once in the constructor from the card data, transaction and database. Its
        /// yraDuomenysBrezinyje flag decides whether the object-data button starts enabled, and
        /// OK_Click calls its Save after the entity is renewed.
        /// </summary>
        IrenginioObjektoDuomenys m_irenginioObjektoDuomenys;

        /// <summary>
        /// AT_ID must refer to a BlockReference, because it is cast directly. idpa is taken by ref
        /// and stored, so later pipe links work on the caller's annotation set.
        /// </summary>
        public Dlg_Kortele(ObjectId AT_ID, SkaiTopasDataSet.TIO_Row TIO_row, Transaction acTrans, Database acCurDb, ref IdPointsAnnotations idpa)
        {
            InitializeComponent();

            // Pack URIs point into this assembly's resources through MyCommands.MyAssemblyName.
            // Images for buttons that never change state go straight into Resources, while
            // swappable ones are kept in fields and assigned further down.
            BitmapImage logo = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            this.Resources["Logo"] = logo;

            BitmapImage iio = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_irenginio_duomenis.png"));
            this.Resources["BtnImg_KorteleIkeltiIrenginioDuomenis"] = iio;

            BitmapImage iso = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_issaugot_irenginio_duomenis.png"));
            this.Resources["BtnImg_KorteleIssaugotIrenginioDuomenis"] = iso;

            BtnImg_KorteleIkeltiObjektoDuomenis = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis.png"));
            BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis_neaktyvus.png"));

            BtnImg_KorteleRodyk = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_rodyk.png"));
            BtnImg_KorteleRodykNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_rodyk_neaktyvus.png"));

            BtnImg_KorteleSukurt = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt.png"));
            BtnImg_KorteleSukurtNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_neaktyvus.png"));
            BtnImg_KorteleYra = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_yra.png"));

            BtnImg_KorteleSukurtPjuvi = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_pjuvi.png"));
            BtnImg_KorteleSukurtPjuviNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_pjuvi_neaktyvus.png"));

            BitmapImage skaiciuot = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_skaiciuot.png"));
            this.Resources["BtnImg_KorteleSkaiciuot"] = skaiciuot;

            BitmapImage susiet_dangti = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_susiet_dangti.png"));
            this.Resources["BtnImg_KorteleSusietDangti"] = susiet_dangti;

            BitmapImage susiet_kryptis = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_susiet_kryptis.png"));
            this.Resources["BtnImg_KorteleSusietKryptis"] = susiet_kryptis;

            BitmapImage iisa = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis_ataskaita.png"));
            this.Resources["BtnImg_KorteleIkeltiObjektoDuomenisAtaskaita"] = iisa;

            // Restores the "mark" checkbox from user settings; OK_Click stores the value back.
            Chb_pazymeti.IsChecked = Properties.Settings.Default.PazymetiKortele;

            // The entity must exist before InitializeLinkGUID is called, and the GUID must be
            // initialised before it is read into m_CardGUID, because the duplicate check below
            // searches idpa for that value.
            m_TIOentity = new TIOentity(AT_ID, acTrans, ref idpa, TIO_row, true);      // atrenkam Database objektą iš duomenų bazės
            m_BlkRef = (BlockReference)acTrans.GetObject(AT_ID, OpenMode.ForRead);      // atrenkamas brėžinyje esantis įrenginys
            m_TIOentity.InitializeLinkGUID(true);                                       // inicijuojamas įrenginio LinkGUID (nes jis naudojamas ieškant sąsajų su kortele)
            m_CardGUID = m_TIOentity.LinkGUID;                                          // Dialoge valdomos kortelės GUID lygus įrenginio privačiai savybei LinkGUID
            if (idpa.HasSameCardLinkGuid(m_CardGUID))                                   // patikrinama ar atvėrus įrenginį nesusikurdavo sąsaja į tokį pat įrenginio LinkGUID turintį idpa IdPoint
            {
                // Answering Yes detaches this device from the shared GUID: it gets a new LinkGUID
                // (InitializeLinkGUID(false)), and its cover link and all twelve direction links
                // are dropped. Answering No keeps the shared GUID unchanged.
                MessageBoxResult r = MessageBox.Show("Rastas kitas inžinerinio tinklo įrenginį aprašantis taškas galintis turėti vienodą sąsają su tuo pačiu dangčiu ir /arba jungties numerį aprašančiais taškais!" + Environment.NewLine + "Ar naikinsime šias sąsajas nurodytam taškui?", "Perspėjimas", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (r == MessageBoxResult.Yes)
                {
                    m_TIOentity.InitializeLinkGUID(false);                              // iniciuojamas naujas linkGUID jeigu nesutampa vartotojui nežinant jau kažkur naudojamam GUID su kuriuo įrenginys yra susijęs
                    m_CardGUID = m_TIOentity.LinkGUID;
                    m_TIOentity.WellCoverObjectId = ObjectId.Null;                      // Nes dangčio sąsaja baigėr priklausyti būtent šiam įrenginiui
                    m_TIOentity.HasWellCover = false;
                    // Clears slots 0 to 11, the same twelve slots that the pipe-link handlers
                    // index with a pipe number minus one.
                    for (int i=0; i<12; i++)
                    {
                        m_TIOentity.KorteleDirPoints[i] = null;                         // iš įrenginio pašalinam nuorodas į krypties taškus
                                                                                        // krypties taškuose nuorodos į įrenginį lieka kaip ir anksčiau bet jos nebus lygios TIOentity.LinkGUID ir automatiškai aktyvuojant įrenginį atsistatys į naują LinkGUID poreikį
                    }
                }
            }
            // Stored after the possible GUID reset, so later handlers see the same idpa that was
            // checked.
            m_IdPA = idpa;
            m_code = TIO_row.Kodas;
            

            // Built from the entity after any link reset above. Pastaba1 is overwritten right
            // after, so whatever note that field held is replaced with coordinates each time the
            // dialog opens.
            m_kortData = new KorteleData(m_TIOentity);                                  // Įkeliami duomenys į dialogą

            Point3d p = m_BlkRef.Position;
            // The axes are swapped in the note: the drawing Y value follows "X=" and the drawing X
            // value follows "Y=", each passed through AsString(2). Regia_Click reports coordinates
            // with the same swap.
            m_kortData.Pastaba1 = "X=" + p.Y.AsString(2) + " / Y=" + p.X.AsString(2);

            // Layout id and name come from the entity. They are written back only in OK_Click, so
            // a layout created or linked here is stored on the device only when the user confirms.
            m_kortLayoutId = m_TIOentity.KorteleLayoutId;
            m_kortLayoutName = m_TIOentity.KorteleLayoutName;
            m_acTrans = acTrans;
            m_acCurDb = acCurDb;
            m_layoutManager = LayoutManager.Current;

            // From this point, changes to m_kortData properties show up in the bound controls.
            DataContext = m_kortData;

            // Gets the card data by ref together with the caller's transaction and database, so
            // its Open, Save and IkeltPastabas calls act on this same card object.
            m_irenginioObjektoDuomenys = new IrenginioObjektoDuomenys(ref m_kortData, m_acTrans, m_acCurDb);

            // Without object data in the drawing, the load button is disabled and shows its
            // inactive image for the dialog's whole lifetime, since no later handler re-enables
            // it.
            if(m_irenginioObjektoDuomenys.yraDuomenysBrezinyje)
            {
                this.Resources["BtnImg_KorteleIkeltiObjektoDuomenis"] = this.BtnImg_KorteleIkeltiObjektoDuomenis;
                Btn_IkelkObjektoDuomenis.IsEnabled = true;
            }
            else
            {
                this.Resources["BtnImg_KorteleIkeltiObjektoDuomenis"] = this.BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus;
                Btn_IkelkObjektoDuomenis.IsEnabled = false;
            }
         
            // With a linked layout, show is enabled, create shows the "exists" image and is
            // disabled, and section is enabled only when YraPjuvis finds nothing already drawn in
            // the section area.
            if (m_kortLayoutId != ObjectId.Null)                                // esant anksčiau sukurtam kortelės layout
            {
                this.Resources["BtnImg_KorteleRodyk"] = this.BtnImg_KorteleRodyk;
                this.Btn_KorteleRodyk.IsEnabled = true;

                this.Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleYra;
                this.Btn_KorteleSukurk.IsEnabled = false;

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
            else  // kortelės layout anksčiau nebuvo sukurtas
            {
                // Without a layout, show and section stay disabled. Create is enabled only when
                // the card number is not empty, because the layout name is built from it.
                this.Resources["BtnImg_KorteleRodyk"] = this.BtnImg_KorteleRodykNeaktyvus;   
                Btn_KorteleRodyk.IsEnabled = false;

                if(m_kortData.Kort_nr.Length == 0)
                {
                    this.Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurtNeaktyvus;
                    Btn_KorteleSukurk.IsEnabled = false;
                }
                else
                {
                    this.Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurt;
                    Btn_KorteleSukurk.IsEnabled = true;
                }
                Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuviNeaktyvus;
                Btn_KorteleSukurtPjuvi.IsEnabled = false;
            }
        }

        
        /// <summary>
        /// Closes without writing card data back to the entity. Work that pick and create handlers
        /// already did through the transaction (GUIDs saved on picked entities, copied layouts,
        /// section geometry) is not reverted here.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// When IsValid fails nothing is written and the dialog stays open.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (m_kortData.IsValid())
            {
                // The card is recalculated first, with the ceiling checkbox state (possibly null)
                // passed through, so the values copied into XDATA are the recalculated ones.
                m_kortData.ReCalculate(chkBoxSkNuoLubu.IsChecked);

                // Data, layout id and layout name are all set on the entity before Renew(true) is
                // called.
                m_TIOentity.XDATAValueCollection = m_kortData.Data;

                m_TIOentity.KorteleLayoutId = m_kortLayoutId;
                m_TIOentity.KorteleLayoutName = m_kortLayoutName;

                m_TIOentity.Renew(true);
                // Object data is saved after the device entity is renewed.
                m_irenginioObjektoDuomenys.Save();
                // The cast from bool? assumes IsChecked is never null, i.e. a two-state checkbox.
                Properties.Settings.Default.PazymetiKortele = (bool)Chb_pazymeti.IsChecked;
                if ((bool)Chb_pazymeti.IsChecked)
                {
                    // When "mark" is checked, a circle of radius 0.35 centred on the device is
                    // added to the current space, on the layer named by
                    // MyConstants.SutvarkytuKorteliuSluoksnis. SetLayer runs before the circle is
                    // assigned to that layer.
                    BlockTableRecord currentSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);
                    m_acCurDb.SetLayer(m_acTrans, MyConstants.SutvarkytuKorteliuSluoksnis, 1, "continuous", 40, "", false, false);
                    // Disposing after AddNewlyCreatedDBObject only closes the managed wrapper; the
                    // circle remains in the database as part of the caller's transaction.
                    using (Circle c = new Circle())
                    {
                        c.Center = m_BlkRef.Position;
                        c.Radius = 0.35;
                        c.SetDatabaseDefaults();
                        c.Layer = MyConstants.SutvarkytuKorteliuSluoksnis;
                        c.Linetype = "ByLayer";
                        // Colour index 256 is ByLayer, matching the ByLayer linetype and
                        // lineweight set around it, so the mark takes its look from the layer.
                        c.ColorIndex = 256; // ByLayer
                        c.LineWeight = LineWeight.ByLayer;
                        currentSpace.AppendEntity(c);
                        m_acTrans.AddNewlyCreatedDBObject(c, true);
                    }
                }
                Close();
            }
        }

        /// <summary>
        /// Activates the layout by name. The button is enabled only after a layout has been created
        /// or linked, and the name may have been changed since by Kort_nr_TextChanged only while no
        /// layout id was set.
        /// </summary>
        private void Btn_KorteleRodyk_Click(object sender, RoutedEventArgs e)
        {
            m_layoutManager.CurrentLayout = m_kortLayoutName;
        }

        /// <summary>
        /// Copies the template layout named "kortele" into a new card layout, centres its main
        /// viewport on the device, and switches the buttons to the "layout exists" state.
        /// </summary>
        private void Btn_KorteleSukurk_Click(object sender, RoutedEventArgs e)
        {
            if (m_kortData.IsValid())
            {
                ObjectId kortelesTemplate = m_layoutManager.GetLayoutId("kortele");
                if (kortelesTemplate == ObjectId.Null)
                {
                    // Only a warning is shown; the check on the next block then skips all
                    // creation, so nothing changes when the template is missing.
                    MessageBox.Show("Brėžinyje nėra maketo \"kortele\"." + Environment.NewLine + "Uždarykite dialogą ir įkelkite maketą iš šabono", "Perspėjimas", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                if (kortelesTemplate != ObjectId.Null)
                {
                    // Keeps a name already taken from the entity or built by Kort_nr_TextChanged,
                    // and builds one from the current text boxes only when empty.
                    if (m_kortLayoutName.Length == 0)
                    {
                        m_kortLayoutName = Nom_nr.Text + "_" + Kort_nr.Text;
                    }
                    m_layoutManager.CopyLayout("kortele", m_kortLayoutName);
                    // The id is looked up again by name after copying, because CopyLayout is not
                    // used to return it.
                    m_kortLayoutId = m_layoutManager.GetLayoutId(m_kortLayoutName);
                    if (m_kortLayoutId.IsValid)
                    {
                        Layout kortelesLayout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);
                        BlockTableRecord kortelesBtr = (BlockTableRecord)m_acTrans.GetObject(kortelesLayout.BlockTableRecordId, OpenMode.ForRead);
                        // Only the first viewport whose CustomScale is not 1.0 is changed, then
                        // the loop stops; viewports at scale 1.0 are skipped. It is unlocked,
                        // centred on the device's XY position, given scale 1 / LTSCALE (LTSCALE
                        // 500 gives 0.002), and locked again.
                        foreach (ObjectId Id in kortelesBtr)
                        {
                            if (Id.ObjectClass.DxfName == "VIEWPORT")
                            {

                                Viewport viewport = (Viewport)m_acTrans.GetObject(Id, OpenMode.ForRead);
                                if (viewport.CustomScale != 1.0)
                                {
                                    // The viewport is opened for read while scanning and upgraded
                                    // only once it is chosen for change.
                                    viewport.UpgradeOpen();

                                    Point2d newViewCenter = new Point2d(m_BlkRef.Position.X, m_BlkRef.Position.Y);

                                    viewport.Locked = false;
                                    viewport.ViewCenter = newViewCenter;
                                    viewport.CustomScale = 1 / m_acCurDb.Ltscale;
                                    viewport.Locked = true;
                                    break;
                                }
                            }
                        }
                    }
                    // The buttons are switched even when the new layout id is not valid, since
                    // this block sits outside the IsValid check.
                    this.Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleYra;
                    Btn_KorteleSukurk.IsEnabled = false;
                    this.Resources["BtnImg_KorteleRodyk"] = this.BtnImg_KorteleRodyk;
                    Btn_KorteleRodyk.IsEnabled = true;
                    this.Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuvi;
                    Btn_KorteleSukurtPjuvi.IsEnabled = true;
                }

            }
        }

        /// <summary>
        /// Runs on every change of the card-number text. It acts only while Nom_nr has text and no
        /// layout is linked, so once a layout is found and accepted, further edits no longer rename
        /// it.
        /// </summary>
        private void Kort_nr_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Nom_nr.Text.Length > 0)
            {
                if (m_kortLayoutId == ObjectId.Null)
                {
                    // The name follows the text box on each keystroke, e.g. typing "1" then "2"
                    // after Nom_nr "12" gives "12_1" and then "12_12".
                    m_kortLayoutName = Nom_nr.Text + "_" + Kort_nr.Text;
                    if (Kort_nr.Text.Length == 0)
                    {
                        this.Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurtNeaktyvus;
                        Btn_KorteleSukurk.IsEnabled = false;
                    }
                    else
                    {
                        // Each non-empty value is checked against existing layouts. A match makes
                        // the id non-Null, which stops later keystrokes from changing the name
                        // unless the user declines the link.
                        m_kortLayoutId = m_layoutManager.GetLayoutId(m_kortLayoutName);
                        if (m_kortLayoutId != ObjectId.Null)
                        {
                            MessageBoxResult r = MessageBox.Show("Kortelės maketas jau yra brėžinyje.\nAr susieti šį maketą su dabartine kortele", "Klausimas", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            // Accepting the link enables show and section and marks create as
                            // existing, then offers to copy the layout's attribute values into the
                            // card.
                            if (r == MessageBoxResult.Yes)   // jei jau brėžiny yra tokio pavadinimo kortelės maketas
                            {
                                this.Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleYra;
                                Btn_KorteleSukurk.IsEnabled = false;

                                this.Resources["BtnImg_KorteleRodyk"] = this.BtnImg_KorteleRodyk;
                                Btn_KorteleRodyk.IsEnabled = true;
                                Btn_KorteleSukurtPjuvi.IsEnabled = true;

                                MessageBoxResult n = MessageBox.Show("Perkelti kortelės maketo duomenis į kortelę?", "Klausimas", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (n == MessageBoxResult.Yes)  // perkeliame duomenis
                                {
                                    Layout kortelesLayout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);
                                    BlockTableRecord kortelesBtr = (BlockTableRecord)m_acTrans.GetObject(kortelesLayout.BlockTableRecordId, OpenMode.ForRead);
                                    // Every block reference in the layout is scanned. Each
                                    // attribute whose tag equals a key of m_kortData.Data is
                                    // copied into the card property of the same name by
                                    // reflection, so tags, data keys and public property names
                                    // must match exactly. When tags repeat, the last block scanned
                                    // wins.
                                    foreach (ObjectId Id in kortelesBtr)
                                    {
                                        if (Id.ObjectClass.DxfName == "INSERT")
                                        {
                                            BlockReference br = (BlockReference)m_acTrans.GetObject(Id, OpenMode.ForRead);
                                            Dictionary<string, string> atributai = br.GetAllAttribRefValues(m_acTrans);
                                            foreach (string atributas in atributai.Keys)
                                            {
                                                if (m_kortData.Data.Keys.Contains(atributas))
                                                {
                                                    var dataProperty = m_kortData.m_KortType.GetProperty(atributas);
                                                    dataProperty.SetValue(m_kortData, atributai[atributas], null);
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            else      // jei jau brėžiny yra tokio pavadinimo maketas, tačiau vartotojui tai nepatinka
                            {
                                // Declining leaves the id Null, so the next keystroke builds a new
                                // name and checks again. Create stays disabled for this value,
                                // because a layout with this name already exists.
                                m_kortLayoutId = ObjectId.Null; // panaikiname bet kokią sąsają su maketu
                                this.Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurtNeaktyvus;
                                Btn_KorteleSukurk.IsEnabled = false;
                            }
                        }
                        else
                        {
                            // No layout with this name exists, so create is enabled for the
                            // current number.
                            this.Resources["BtnImg_KorteleSukurt"] = this.BtnImg_KorteleSukurt;
                            Btn_KorteleSukurk.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recalculates the card in place with the current ceiling checkbox state; nothing is
        /// written to the entity until OK.
        /// </summary>
        private void Btn_KortelePerskaiciuok_Click(object sender, RoutedEventArgs e)
        {
            m_kortData.ReCalculate(chkBoxSkNuoLubu.IsChecked);
        }

        private void ContextMenuGetAltitudeFromBlockRefAttrRef_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a MenuItem placed directly in a ContextMenu whose PlacementTarget
            // is a TextBox, otherwise the casts throw. The same chain is used by each context-menu
            // handler below, with the target's type varying.
            MenuItem mi = (MenuItem)sender;                                     // patenkam į MenuItem objektą
            ContextMenu cm = (ContextMenu)mi.Parent;                            // Patenkam į „Tėvinį“ ContextMenu kuriame MenuItem objektas yra
            TextBox textboxInstance = (TextBox)cm.PlacementTarget;   // patenkam į TextBox objektą, kuriam buvo pateiktas šis Contextmenu

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // A nested pick is used so an attribute inside a block reference can be selected;
            // anything other than an ATTRIB is ignored without a message.
            PromptNestedEntityOptions pneo = new PromptNestedEntityOptions("\nParink bloko atributą: ");
            // StartUserInteraction lets the user work in the drawing while this dialog waits, and
            // the using block ends that interaction when the pick is over.
            using (ed.StartUserInteraction(this))
            {
                PromptNestedEntityResult pner = ed.GetNestedEntity(pneo);
                if (pner.Status == PromptStatus.OK)
                {
                    if (pner.ObjectId.ObjectClass.DxfName == "ATTRIB")
                    {
                        AttributeReference ar = (AttributeReference)m_acTrans.GetObject(pner.ObjectId, OpenMode.ForRead);
                        // The attribute text is reformatted by NumberAsStringFormString with as
                        // many decimals as DigitsAfterDecimal counts in it, so the precision of
                        // the source text is kept.
                        int tikslumasPoKablelio = MyFunctions.DigitsAfterDecimal(ar.TextString);
                        string kablelisNuoTasko = ar.TextString.NumberAsStringFormString(tikslumasPoKablelio);
                        textboxInstance.Text = kablelisNuoTasko;
                    }
                }
            }
        }
        /// <summary>
        /// Puts the Z of a picked block's insertion point into the text box with two decimals; the
        /// twin handler below differs only in using three.
        /// </summary>
        private void ContextMenuGetAltitudeFromBlockRefZ2_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;                                     // patenkam į MenuItem objektą
            ContextMenu cm = (ContextMenu)mi.Parent;                            // Patenkam į „Tėvinį“ ContextMenu kuriame MenuItem objektas yra
            TextBox textboxInstance = (TextBox)cm.PlacementTarget;   // patenkam į TextBox objektą, kuriam buvo pateiktas šis Contextmenu

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink bloką: ");
            peo.SetRejectMessage("\nParink tik bloką! ");
            // With true, only BlockReference itself is allowed and derived classes are rejected,
            // which the reject message reports.
            peo.AddAllowedClass(typeof(BlockReference), true);
      
            using (ed.StartUserInteraction(this))
            {
                PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    // Position.Z is the insertion point height, not an attribute value, so blocks
                    // inserted at Z 0 give "0" formatted as AsString(2) produces it.
                    BlockReference br = (BlockReference)m_acTrans.GetObject(per.ObjectId, OpenMode.ForRead);
                    string borderDubuo = br.Position.Z.AsString(2);
                    textboxInstance.Text = borderDubuo;
                }
            }
        }
        /// <summary>
        /// Same as the two-decimal handler, but formats Z with AsString(3).
        /// </summary>
        private void ContextMenuGetAltitudeFromBlockRefZ3_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;                                     // patenkam į MenuItem objektą
            ContextMenu cm = (ContextMenu)mi.Parent;                            // Patenkam į „Tėvinį“ ContextMenu kuriame MenuItem objektas yra
            TextBox textboxInstance = (TextBox)cm.PlacementTarget;   // patenkam į TextBox objektą, kuriam buvo pateiktas šis Contextmenu

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink bloką: ");
            peo.SetRejectMessage("\nParink tik bloką! ");
            peo.AddAllowedClass(typeof(BlockReference), true);

            using (ed.StartUserInteraction(this))
            {
                PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    BlockReference br = (BlockReference)m_acTrans.GetObject(per.ObjectId, OpenMode.ForRead);
                    string borderDubuo = br.Position.Z.AsString(3);
                    textboxInstance.Text = borderDubuo;
                }
            }
        }

        /// <summary>
        /// Fills a ComboBox from the attribute tagged "DATA" of a picked block. The text is copied
        /// only when the attribute exists and DateTime.TryParse accepts it under the current
        /// culture; the parsed value is discarded and the original text is kept.
        /// </summary>
        private void ContextMenuGetDATAFromBlockRefAttrRef_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;                                     // patenkam į MenuItem objektą
            ContextMenu cm = (ContextMenu)mi.Parent;                            // Patenkam į „Tėvinį“ ContextMenu kuriame MenuItem objektas yra
            ComboBox cbInstance = (ComboBox)cm.PlacementTarget;   // patenkam į ComboBox objektą, kuriam buvo pateiktas šis Contextmenu

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink bloką: ");
            peo.SetRejectMessage("\nKlaida! Parink blokus.");
            // With false, classes derived from BlockReference are accepted too.
            peo.AddAllowedClass(typeof(BlockReference), false);
            using (ed.StartUserInteraction(this))
            {
                PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    BlockReference br = (BlockReference)m_acTrans.GetObject(per.ObjectId, OpenMode.ForRead);
                    AttributeReference ar = br.GetAttributeReference(m_acTrans, "DATA", OpenMode.ForRead);
                    if(ar != null)
                    {
                        string text = ar.TextString;
                        if (DateTime.TryParse(text, out _))
                        {
                            cbInstance.Text = text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a number from a picked single-line text into the text box, reformatted with the
        /// same precision-keeping helpers as the attribute handler.
        /// </summary>
        private void ContextMenuGetAltitudeFromText_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;                                     // patenkam į MenuItem objektą
            ContextMenu cm = (ContextMenu)mi.Parent;                            // Patenkam į „Tėvinį“ ContextMenu kuriame MenuItem objektas yra
            TextBox textboxInstance = (TextBox)cm.PlacementTarget;              // patenkam į TextBox objektą, kuriam buvo pateiktas šis Contextmenu

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink tekstą: ");
            peo.SetRejectMessage("\nParink tik vienos eilutės tekstus");
            peo.AddAllowedClass(typeof(DBText), false);
            using (ed.StartUserInteraction(this))
            {
                PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    // The class filter already admits only DBText and derived classes; this check
                    // further keeps plain TEXT and drops derived types.
                    if (per.ObjectId.ObjectClass.DxfName == "TEXT")
                    {
                        DBText dbtext = (DBText)m_acTrans.GetObject(per.ObjectId, OpenMode.ForRead);
                        int tikslumasPoKablelio = MyFunctions.DigitsAfterDecimal(dbtext.TextString);
                        string kablelisNuoTasko = dbtext.TextString.NumberAsStringFormString(tikslumasPoKablelio);
                        textboxInstance.Text = kablelisNuoTasko;
                    }
                }
            }
        }
        /// <summary>
        /// The label text is split on single spaces and its second word parsed as the row number,
        /// e.g. content "V 3" gives 3, which is passed unchanged to ClearCardRow. The label must
        /// have at least two words; the parse status is discarded.
        /// </summary>
        private void ContextMenuClearPipeData_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            ContextMenu cm = (ContextMenu)mi.Parent;            
            Label labelInstance = (Label)cm.PlacementTarget;

            string con = labelInstance.Content.ToString();
            var delimiterChars = new[] { ' ' };
            var values = con.Split(delimiterChars);
            int index = values[1].ToMyInteger(out _);

            m_kortData.ClearCardRow(index);
        }
        /// <summary>
        /// Unlinks the pipe of one card row. The label's second word is a one-based row number, and
        /// subtracting one gives the slot, e.g. row 1 uses slot 0 and resets V1B.
        /// </summary>
        private void ContextMenuDeletePipeLink_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            ContextMenu cm = (ContextMenu)mi.Parent;
            Label labelInstance = (Label)cm.PlacementTarget;

            string con = labelInstance.Content.ToString();
            var delimiterChars = new[] { ' ' };
            var values = con.Split(delimiterChars);
            int index = values[1].ToMyInteger(out _) - 1;

            // An empty slot means nothing is linked, and the handler does nothing.
            IdPointsAnnotations.DirPoint2020 krypcies = m_TIOentity.KorteleDirPoints[index];
            if (krypcies != null)
            {
                Entity ent = (Entity)m_acTrans.GetObject(krypcies.ObjectId, OpenMode.ForRead);
                // Both stored GUIDs on the direction point entity are blanked, so it no longer
                // points to this card or to its pipe. Then the slot is cleared and the row
                // background is set back to transparent.
                ent.SaveLinkGuidGKTR2020(m_acTrans, "");
                ent.SaveDirPointPipeLinkGuidGKTR2020(m_acTrans, "");
                m_TIOentity.KorteleDirPoints[index] = null;
                // Slots 0 to 11 map to background properties V1B to V12B.
                switch (index)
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

        /// <summary>
        /// Row number taken from the label as in ContextMenuClearPipeData_Click and passed without
        /// adjustment to ReCalculateCardRowToVA.
        /// </summary>
        private void ContextMenuVvVa_Click(object sender, RoutedEventArgs e) // Perskaičiuoja VV ir VA vamzdžių aukščiau nuo VV (naudojama kolektoriuose)
        {
            MenuItem mi = (MenuItem)sender;
            ContextMenu cm = (ContextMenu)mi.Parent;
            Label labelInstance = (Label)cm.PlacementTarget;

            string con = labelInstance.Content.ToString();
            var delimiterChars = new[] { ' ' };
            var values = con.Split(delimiterChars);
            int index = values[1].ToMyInteger(out _);

            m_kortData.ReCalculateCardRowToVA(index);
        }
        /// <summary>
        /// Same label parsing, passing the row number to ReCalculateCardRowToVV.
        /// </summary>
        private void ContextMenuVaVv_Click(object sender, RoutedEventArgs e) // Perskaičiuoja VV ir VA vamzdžių aukščiau nuo VV (naudojama kolektoriuose)
        {
            MenuItem mi = (MenuItem)sender;
            ContextMenu cm = (ContextMenu)mi.Parent;
            Label labelInstance = (Label)cm.PlacementTarget;

            string con = labelInstance.Content.ToString();
            var delimiterChars = new[] { ' ' };
            var values = con.Split(delimiterChars);
            int index = values[1].ToMyInteger(out _);

            m_kortData.ReCalculateCardRowToVV(index);
        }
        /// <summary>
        /// Acts only when the label text is exactly "Dangčio:" and a cover is linked. The cover
        /// entity is opened before the id is nulled because its link GUID still has to be blanked;
        /// then the cover background is reset to transparent.
        /// </summary>
        private void ContextMenuDeleteWellCoverLink_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            ContextMenu cm = (ContextMenu)mi.Parent;
            Label labelInstance = (Label)cm.PlacementTarget;

            string input = labelInstance.Content.ToString();
            if (input == "Dangčio:" && m_TIOentity.WellCoverObjectId != ObjectId.Null)
            {
                Entity ent = (Entity)m_acTrans.GetObject(m_TIOentity.WellCoverObjectId, OpenMode.ForRead);
                m_TIOentity.WellCoverObjectId = ObjectId.Null;
                m_TIOentity.HasWellCover = false;
                ent.SaveLinkGuidGKTR2020(m_acTrans, "");
                m_kortData.DanB = MyConstants.Kortele_TransparentBackground;
            }
        }

        /// <summary>
        /// Both device-data buttons build a fresh helper around the shared card object by ref; Save
        /// stores the card's main device data and Open loads it back into the same object.
        /// </summary>
        private void Btn_IssaugokIrenginioDuomenis_Click(object sender, RoutedEventArgs e)
        {
            IrenginioPagrindiniaiDuomenys iduom = new IrenginioPagrindiniaiDuomenys(ref m_kortData);
            iduom.Save();
        }

        private void Btn_IkelkIrenginioDuomenis_Click(object sender, RoutedEventArgs e)
        {   
            IrenginioPagrindiniaiDuomenys iduom = new IrenginioPagrindiniaiDuomenys(ref m_kortData);
            iduom.Open();
        }

        /// <summary>
        /// Links direction points to pipes in a loop. Each round asks for one direction point block
        /// and then one pipe object; any result other than OK at either prompt ends the loop. A
        /// valid pair fills the slot given by the point's number and the matching card row.
        /// </summary>
        private void Btn_SusietKryptiesTaskus_Click(object sender, RoutedEventArgs e)
        {
            string message1 = "\nParink krypties tašką: [] ";
            // In a DXF selection filter "*55" is a wildcard that matches any block name ending in
            // "55".
            string label = "*55";
            TypedValue[] filter1 = new TypedValue[4]
            {
                new TypedValue((int)DxfCode.Operator, "<AND"),
                new TypedValue((int)DxfCode.Start, "INSERT"),      // Atrenkam tik blokų įterpimus
                new TypedValue((int)DxfCode.BlockName, label),     // su tokiu bloko vardu
                new TypedValue((int)DxfCode.Operator, "AND>"),
            };
            SelectionFilter selectionFilter = new SelectionFilter(filter1);

            PromptSelectionOptions selectionOptions = new PromptSelectionOptions();
            // SingleOnly makes each prompt finish after one pick, so each round takes exactly one
            // point and one pipe.
            selectionOptions.AllowDuplicates = false;
            selectionOptions.SingleOnly = true;
            
            // Accepts only lightweight polylines or multilines, and of those only ones whose
            // linetype or layer name starts with "3".
            TypedValue[] filter2 = new TypedValue[10]
            {
                new TypedValue((int)DxfCode.Operator, "<AND"),
                new TypedValue((int)DxfCode.Operator, "<OR"),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.Start, "MLINE"),
                new TypedValue((int)DxfCode.Operator, "OR>"),
                new TypedValue((int)DxfCode.Operator, "<OR"),
                new TypedValue((int)DxfCode.LinetypeName, "3*"),
                new TypedValue((int)DxfCode.LayerName, "3*"),
                new TypedValue((int)DxfCode.Operator, "OR>"),
                new TypedValue((int)DxfCode.Operator, "AND>"),

            };
            SelectionFilter selectionFilter2 = new SelectionFilter(filter2);

            PromptSelectionOptions selectionOptions2 = new PromptSelectionOptions();
            selectionOptions2.MessageForAdding = "\nParink krypties taško linijinį objektą: ";
            selectionOptions2.AllowDuplicates = false;
            selectionOptions2.SingleOnly = true;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (ed.StartUserInteraction(this))
            {

                while (true)
                {
                    selectionOptions.MessageForAdding = message1;
                    PromptSelectionResult psr1 = ed.GetSelection(selectionOptions, selectionFilter);
                    if (psr1.Status != PromptStatus.OK)
                    {
                        break;
                    }
                    PromptSelectionResult psr2 = ed.GetSelection(selectionOptions2, selectionFilter2);
                    if (psr2.Status != PromptStatus.OK)
                    {
                        break;
                    }

                    // With SingleOnly and an OK status, the selection holds exactly one object, so
                    // index 0 is the picked one.
                    ObjectId id1 = psr1.Value[0].ObjectId;
                    BlockReference br1 = (BlockReference)m_acTrans.GetObject(id1, OpenMode.ForRead);
                    Dictionary<string, string> atributaiKryptiesTasko = br1.GetAllAttribRefValues(m_acTrans);

                    int numeris = 0;
                    string altitude_myValue = "";
                    string atskaita_myValue = "";
                    string medziaga_myValue = "";
                    string diamIsor_myValue = "";
                    string diamVid_myValue = "";
                    string kiekis_myValue = "";

                    // A point lacking any of the three attributes leaves numeris at 0, so no link
                    // is made in that round, but the prompt is still updated.
                    if (atributaiKryptiesTasko.ContainsKey("Imones_nr") && atributaiKryptiesTasko.ContainsKey("Altitude") && atributaiKryptiesTasko.ContainsKey("Atskaita"))
                    {
                        numeris = atributaiKryptiesTasko["Imones_nr"].ToMyInteger(out _); // Dėl visa ko kraupinamės... bet jau buvom pasitikrinę KorteleDirBtrJigPrompt.cs
                        altitude_myValue = atributaiKryptiesTasko["Altitude"];
                        atskaita_myValue = atributaiKryptiesTasko["Atskaita"];
                    }

                    ObjectId id2 = psr2.Value[0].ObjectId;
                    SkaiTopasDataSet.TIO_Row TIO_row = id2.GetTIOrow(m_acTrans);

                    // Only point numbers 1 to 12 are linked, and only when the picked object has a
                    // TIO row. Otherwise the pair is ignored without a message and the loop asks
                    // again.
                    if (numeris > 0 && numeris <= 12 && TIO_row != null)
                    {
                        TIOentity ioent2 = new TIOentity(id2, m_acTrans, ref m_IdPA, TIO_row, false);
                        // Pipe material, diameters and quantity are copied only when all four
                        // XDATA keys exist; otherwise they stay empty strings in the row.
                        if (ioent2.XDATAValueCollection.ContainsKey("Medziaga") && ioent2.XDATAValueCollection.ContainsKey("Diam_isor") && ioent2.XDATAValueCollection.ContainsKey("Diam_vid") && ioent2.XDATAValueCollection.ContainsKey("Kiekis"))
                        {
                            medziaga_myValue = ioent2.XDATAValueCollection["Medziaga"];
                            diamIsor_myValue = ioent2.XDATAValueCollection["Diam_isor"];
                            diamVid_myValue = ioent2.XDATAValueCollection["Diam_vid"];
                            kiekis_myValue = ioent2.XDATAValueCollection["Kiekis"];
                        }
                        // The pipe's GUID is initialised before it is read, so a pipe that had
                        // none still gets one to store on the direction point.
                        ioent2.InitializeLinkGUID(true);
                        string pipeLinkGuid = ioent2.LinkGUID;

                        // Point number N fills slot N-1, e.g. 4 fills slot 3. Any earlier link in
                        // that slot is replaced here; the earlier point entity keeps whatever
                        // GUIDs it had saved.
                        m_TIOentity.KorteleDirPoints[numeris - 1] = new IdPointsAnnotations.DirPoint2020(id1, m_CardGUID, pipeLinkGuid, id2);
                        // The point records both the pipe GUID and this card's GUID, which is what
                        // the delete handler blanks again.
                        br1.SaveDirPointPipeLinkGuidGKTR2020(m_acTrans, pipeLinkGuid);
                        br1.SaveLinkGuidGKTR2020(m_acTrans, m_CardGUID);
                     
                        // SetPipeData takes the one-based point number, unlike the zero-based slot
                        // above.
                        m_kortData.SetPipeData(numeris, altitude_myValue, atskaita_myValue, medziaga_myValue, diamIsor_myValue, diamVid_myValue, kiekis_myValue);
                    }
                    // Index 25 is just before "]" in the prompt, so each round prepends the
                    // number: after points 3 and then 5 the prompt shows "[5 3 ]". Rounds that
                    // linked nothing add "0".
                    message1 = message1.Insert(25, numeris.ToString() + " ");
                }
            }
        }

        /// <summary>
        /// Links a well cover to the device. The first two characters of the device code choose
        /// which block names may be picked, the cover's altitude and card number may fill empty
        /// card fields, and the cover receives this card's GUID. m_code must have at least two
        /// characters.
        /// </summary>
        private void Btn_SusietDangti_Click(object sender, RoutedEventArgs e)
        {
            string irenginio_pagr_kodas = m_code.Substring(0, 2);
            SelectionFilter sf1 = null;
            TypedValue[] tv1 = null;

            // Cover names are the code prefix plus a suffix, e.g. code "3101" allows only "3151",
            // and "3501" allows "3521", "3532", "3533" or "3551". For prefixes not listed, no
            // filter is built.
            switch (irenginio_pagr_kodas)
            {
                case "31":  // 31 ŠULINYS
                case "38":  // 38 LIETAUS KANALIZACIJOS ŠULINYS
                    tv1 = new TypedValue[4]
                    {
                        new TypedValue((int)DxfCode.Operator, "<AND"),
                        new TypedValue((int)DxfCode.Start, "INSERT"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "51"),
                        new TypedValue((int)DxfCode.Operator, "AND>")
                    };
                    sf1 = new SelectionFilter(tv1);
                    break;
                case "32":  // 32 KANALIZACINIS BUITINIS ĮBĖRIMAS TIESIAI MAGISTRALĖJE
                case "33":  // 33 VANDENTIEKIO BUITINIS ĮBĖRIMAS
                case "34":  // 34 KITAS BUITINIS ĮBĖRIMAS
                case "39":  // 39 LIETAUS KANALIZACIJOS ĮBĖRIMAS
                    tv1 = new TypedValue[7]
                    {
                        new TypedValue((int)DxfCode.Operator, "<AND"),
                        new TypedValue((int)DxfCode.Start, "INSERT"),
                        new TypedValue((int)DxfCode.Operator, "<OR"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "21"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "51"),
                        new TypedValue((int)DxfCode.Operator, "OR>"),
                        new TypedValue((int)DxfCode.Operator, "AND>")
                    };
                    sf1 = new SelectionFilter(tv1);
                    break;
                case "35":  // 35 KANALIZACIJOS HORIZONTALUS ĮBĖRIMAS (PASTATE)
                    tv1 = new TypedValue[9]
                    {
                        new TypedValue((int)DxfCode.Operator, "<AND"),
                        new TypedValue((int)DxfCode.Start, "INSERT"),
                        new TypedValue((int)DxfCode.Operator, "<OR"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "21"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "32"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "33"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "51"),
                        new TypedValue((int)DxfCode.Operator, "OR>"),
                        new TypedValue((int)DxfCode.Operator, "AND>")
                    };
                    sf1 = new SelectionFilter(tv1);
                    break;
                case "36":  // 36	VANDENTIEKIO HORIZONTALUS ĮBĖRIMAS (PASTATE)
                    tv1 = new TypedValue[8]
                    {
                        new TypedValue((int)DxfCode.Operator, "<AND"),
                        new TypedValue((int)DxfCode.Start, "INSERT"),
                        new TypedValue((int)DxfCode.Operator, "<OR"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "21"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "30"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "51"),
                        new TypedValue((int)DxfCode.Operator, "OR>"),
                        new TypedValue((int)DxfCode.Operator, "AND>")
                    };
                    sf1 = new SelectionFilter(tv1);
                    break;
                case "37":  // 37	KITAS HORIZONTALUS ĮBĖRIMAS (PASTATE)
                    tv1 = new TypedValue[10]
                    {
                        new TypedValue((int)DxfCode.Operator, "<AND"),
                        new TypedValue((int)DxfCode.Start, "INSERT"),
                        new TypedValue((int)DxfCode.Operator, "<OR"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "21"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "30"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "51"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "70"),
                        new TypedValue((int)DxfCode.BlockName, irenginio_pagr_kodas + "71"),
                        new TypedValue((int)DxfCode.Operator, "OR>"),
                        new TypedValue((int)DxfCode.Operator, "AND>")
                    };
                    sf1 = new SelectionFilter(tv1);
                    break;
            }
            PromptSelectionOptions so1 = new PromptSelectionOptions();
            so1.MessageForAdding = "\nParink įrenginio dangtį: ";
            so1.AllowDuplicates = false;
            so1.SingleOnly = true;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (ed.StartUserInteraction(this))
            {
                PromptSelectionResult psr1 = ed.GetSelection(so1, sf1);
                if (psr1.Status == PromptStatus.OK)
                {
                    // SingleOnly with an OK result gives one selected object at index 0.
                    ObjectId id = psr1.Value[0].ObjectId;
                    BlockReference br = (BlockReference)m_acTrans.GetObject(id, OpenMode.ForRead);
                    Dictionary<string, string> atributaiDangciui = br.GetAllAttribRefValues(m_acTrans);
                    string atributaiDangciui_Altitude = "";
                    string atributaiDangciui_Kortele_nr = "";
                    if (atributaiDangciui.ContainsKey("Altitude"))
                    {
                        atributaiDangciui_Altitude = atributaiDangciui["Altitude"];
                    }
                    if (atributaiDangciui.ContainsKey("Kort_nr"))
                    {
                        atributaiDangciui_Kortele_nr = atributaiDangciui["Kort_nr"];
                    }
                    // A cover altitude fills the card only when the card's altitude is empty. When
                    // both exist and differ, the card value is kept and the user is told;
                    // identical values pass silently.
                    if (atributaiDangciui_Altitude.Length > 0)
                    {
                        if (m_kortData.Altitude.Length > 0)
                        {
                            if (m_kortData.Altitude != atributaiDangciui_Altitude)
                            {
                                MessageBox.Show("Savybės „Altitude“ reikšmės nesutampa:" + "\n" + "  Kortelėje – " + m_kortData.Altitude + "\n" + "  Brėžinyje – " + atributaiDangciui_Altitude + "\n" + "Reikšmė į kortelę laikinai neįkelta!" + "\n" + "Jeigu kortelės dialoge spausite „Gerai“, brėžinyje esanti reikšmė bus prilyginta kortelėje esančiai reikšmei, kitu atveju reikšmė į kortelę bus įkelta", "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            m_kortData.Altitude = atributaiDangciui_Altitude;
                        }
                            
                    }
                    // The cover's card number is copied only into an empty card number, never over
                    // an existing one.
                    if (atributaiDangciui_Kortele_nr.Length > 0 && m_kortData.Kort_nr.Length == 0)
                        {
                            m_kortData.Kort_nr = atributaiDangciui_Kortele_nr;
                        }
                    // The cover is linked even when its altitude conflicted with the card, and its
                    // background turns to the linked colour.
                    br.SaveLinkGuidGKTR2020(m_acTrans, m_CardGUID);
                    m_TIOentity.WellCoverObjectId = id;
                    m_TIOentity.HasWellCover = true;
                    m_kortData.DanB = MyConstants.Kortele_PipeLinkedColor;
                }
            }
        }

        /// <summary>
        /// Takes the WCS centre of the current view, truncates X and Y to integers, and opens a web
        /// map at those coordinates with Process.Start, but only when Y lies between 5,900,000 and
        /// 6,260,000 and X between 200,000 and 685,000. Outside that box the message shows the
        /// values with X and Y swapped, as in Pastaba1.
        /// </summary>
        private void Regia_Click(object sender, RoutedEventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor acEd = doc.Editor;
            ViewTableRecord vtr = acEd.GetCurrentView();

            
            Point3d uzdarymoCentras = vtr.ScreenCenterPointWCS();
            int yUzdarymo = (int)uzdarymoCentras.Y;
            int xUzdarymo = (int)uzdarymoCentras.X;

            if (yUzdarymo > 5900000 & yUzdarymo < 6260000 & xUzdarymo > 200000 & xUzdarymo < 685000)
            {
                string regia = "https://www.regia.lt/map/regia2?x=" + 
                                xUzdarymo.ToString() + "&y=" + yUzdarymo.ToString() + "&scale=2000" +
                                "&text=Inžinerinio tinklo įrenginys" +
                                "&sluo_ids=142,143,144,145";
                Process.Start(regia);
            }
            else
            {
                MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją" + Environment.NewLine + "X = " + yUzdarymo.ToString() + Environment.NewLine + "Y = " + xUzdarymo.ToString(), "Klaida!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

        }

        /// <summary>
        /// Reports whether something is already drawn in the section area of the card layout. It
        /// returns true as soon as any entity's bounding-box minimum or maximum corner lies in x 4
        /// to 89, y 123 to 249, the rectangle holding both origins used when drawing (46.75, 155)
        /// and (46.75, 237.5); entities without bounds are skipped.
        /// </summary>
        private bool YraPjuvis(ObjectId korteleLayoutId)
        {
            bool pjuvis = false;
            Layout kortelesLayout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);
            BlockTableRecord kortelesBtr = (BlockTableRecord)m_acTrans.GetObject(kortelesLayout.BlockTableRecordId, OpenMode.ForRead);
            double maza_x = 4;
            double did_x = 89;
            double maza_y = 123;
            double did_y = 249;
            foreach (ObjectId objId in kortelesBtr)
            {
                Entity objPjuv = (Entity)m_acTrans.GetObject(objId, OpenMode.ForRead);
                if (objPjuv.Bounds.HasValue)
                {
                    if (objPjuv.Bounds.HasValue)
                    {
                        Point3d MinPoint = objPjuv.Bounds.Value.MinPoint;  // Apibrėžimo srities apatinis kairysis kampas
                        Point3d MaxPoint = objPjuv.Bounds.Value.MaxPoint;  // Apibrėžimo srities viršutinis dešinysis kampas
                        // Single & and | evaluate every operand, but with plain bool comparisons
                        // the result is the same as && and ||.
                        if ((MinPoint.X >= maza_x & MinPoint.X <= did_x & MinPoint.Y >= maza_y & MinPoint.Y <= did_y) |
                            (MaxPoint.X >= maza_x & MaxPoint.X <= did_x & MaxPoint.Y >= maza_y & MaxPoint.Y <= did_y))
                        {
                            pjuvis = true;
                            break;
                        }
                    }
                }
            }
            return pjuvis;
        }

        /// <summary>
        /// Draws on the card layout either a fixed valve symbol, when the device name ends with
        /// "sklendė", or a plan and section of the well built from the card's dimensions, levels
        /// and linked pipes. After either drawing the section button is disabled, so a second click
        /// cannot draw it twice. m_kortLayoutId must be a valid layout.
        /// </summary>
        private void Btn_KorteleSukurtPjuvi_Click(object sender, RoutedEventArgs e)
        {
            Layout kortelesLayout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);
            BlockTableRecord kortelesBtr = (BlockTableRecord)m_acTrans.GetObject(kortelesLayout.BlockTableRecordId, OpenMode.ForWrite);
            // Set when the valve symbol is drawn, so the well section below is skipped even if
            // Matm_dug is numeric.
            bool neDeguonis = false;
            // origin is the centre of the plan view. origin2d is the top of the section, the
            // ground level from which depths are measured downwards. Both share X 46.75, which
            // lets plan X positions be reused directly in the section.
            Point3d origin = new Point3d(46.75, 155, 0);
            Point2d origin2d = new Point2d(46.75, 237.5);

            if (m_kortData.Ireng_pav.EndsWith("sklendė"))
            {
                neDeguonis = true;
                // The valve symbol is built from fixed offsets around origin2d. Each polyline is
                // appended and registered before SetPropertiesToZero is applied to it.
                Polyline polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-0.56, -0.2)), 0, 0, 0);
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(-1.1, -0.2)), 0, 0, 0);
                polyH.AddVertexAt(2, origin2d.Add(new Vector2d(-1.1, 0)), 0, 0, 0);
                polyH.AddVertexAt(3, origin2d.Add(new Vector2d(1.1, 0)), 0, 0, 0);
                polyH.AddVertexAt(4, origin2d.Add(new Vector2d(1.1, -0.2)), 0, 0, 0);
                polyH.AddVertexAt(5, origin2d.Add(new Vector2d(-0.44, -0.2)), 0, 0, 0);
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-0.56, -0.2)), 0, 0, 0); ;
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(-1.1, -0.2)), 0, 0, 0);
                polyH.AddVertexAt(2, origin2d.Add(new Vector2d(-1.1,    0)), 0, 0, 0);
                polyH.AddVertexAt(3, origin2d.Add(new Vector2d(-1.3,    0)), 0, 0, 0);
                polyH.AddVertexAt(4, origin2d.Add(new Vector2d(-1.3, -0.4)), 0, 0, 0);
                polyH.AddVertexAt(5, origin2d.Add(new Vector2d(-1.1, -0.4)), 0, 0, 0);
                polyH.AddVertexAt(6, origin2d.Add(new Vector2d(-1.1, -4.35)), 0, 0, 0);
                polyH.AddVertexAt(7, origin2d.Add(new Vector2d(-1.3, -4.35)), 0, 0, 0);
                polyH.AddVertexAt(8, origin2d.Add(new Vector2d(-1.3, -4.55)), 0, 0, 0);
                polyH.AddVertexAt(9, origin2d.Add(new Vector2d(1.3, -4.55)), 0, 0, 0);
                polyH.AddVertexAt(10, origin2d.Add(new Vector2d(1.3, -4.35)), 0, 0, 0);
                polyH.AddVertexAt(11, origin2d.Add(new Vector2d(1.1, -4.35)), 0, 0, 0);
                polyH.AddVertexAt(12, origin2d.Add(new Vector2d(1.1, -0.4)), 0, 0, 0);
                polyH.AddVertexAt(13, origin2d.Add(new Vector2d(1.3, -0.4)), 0, 0, 0);
                polyH.AddVertexAt(14, origin2d.Add(new Vector2d(1.3, 0)), 0, 0, 0);
                polyH.AddVertexAt(15, origin2d.Add(new Vector2d(1.1, 0)), 0, 0, 0);
                polyH.AddVertexAt(16, origin2d.Add(new Vector2d(1.1, -0.2)), 0, 0, 0);
                polyH.AddVertexAt(17, origin2d.Add(new Vector2d(0.9, -0.2)), 0, 0, 0);
                polyH.AddVertexAt(18, origin2d.Add(new Vector2d(0.9, -4.35)), 0, 0, 0);
                polyH.AddVertexAt(19, origin2d.Add(new Vector2d(-0.9, -4.35)), 0, 0, 0);
                polyH.AddVertexAt(20, origin2d.Add(new Vector2d(-0.9, -0.4)), 0, 0, 0);
                polyH.AddVertexAt(21, origin2d.Add(new Vector2d(-0.56, -0.4)), 0, 0, 0);
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-0.44, -0.4)), 0, 0, 0);
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(-0.1, -0.4)), 0, 0, 0);
                polyH.AddVertexAt(2, origin2d.Add(new Vector2d(-0.1, -0.2)), 0, 0, 0);
                polyH.AddVertexAt(3, origin2d.Add(new Vector2d(-0.44, -0.2)), 0, 0, 0);
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-0.56, 0)), 0, 0, 0);
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(-0.44, 0)), 0, 0, 0);
                polyH.AddVertexAt(2, origin2d.Add(new Vector2d(-0.44, -1.4)), 0, 0, 0);
                polyH.AddVertexAt(3, origin2d.Add(new Vector2d(-0.56, -1.4)), 0, 0, 0);
                polyH.Closed = true;
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-0.63, -3.06)), 0, 0, 0);
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(0.63, -3.06)), 0, 0, 0);
                polyH.AddVertexAt(2, origin2d.Add(new Vector2d(0.63, -23.06)), 0, 0, 0);
                polyH.AddVertexAt(3, origin2d.Add(new Vector2d(-0.63, -23.06)), 0, 0, 0);
                polyH.Closed = true;
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-1.0, -39.46)), 0, 0, 0);
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(-1.0, -37.86)), 0, 0, 0);
                polyH.AddVertexAt(2, origin2d.Add(new Vector2d(-0.5, -37.86)), 0, 0, 0);
                polyH.AddVertexAt(3, origin2d.Add(new Vector2d(-0.5, -18.06)), 0, 0, 0);
                polyH.AddVertexAt(4, origin2d.Add(new Vector2d(0.5, -18.06)), 0, 0, 0);
                polyH.AddVertexAt(5, origin2d.Add(new Vector2d(0.5, -37.86)), 0, 0, 0);
                polyH.AddVertexAt(6, origin2d.Add(new Vector2d(1.0, -37.86)), 0, 0, 0);
                polyH.AddVertexAt(7, origin2d.Add(new Vector2d(1.0, -39.46)), 0, 0, 0);
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-2.0, -39.46)), 0, 0, 0);
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(-0.8, -39.46)), 0, 0, 0);
                polyH.AddVertexAt(2, origin2d.Add(new Vector2d(-0.8, -38.06)), 0, 0, 0);
                polyH.AddVertexAt(3, origin2d.Add(new Vector2d(0.8, -38.06)), 0, 0, 0);
                polyH.AddVertexAt(4, origin2d.Add(new Vector2d(0.8, -39.46)), 0, 0, 0);
                polyH.AddVertexAt(5, origin2d.Add(new Vector2d(2.0, -39.46)), 0, 0, 0);
                polyH.AddVertexAt(6, origin2d.Add(new Vector2d(2.0, -41.06)), 0, 0, 0);
                polyH.AddVertexAt(7, origin2d.Add(new Vector2d(-2.0, -41.06)), 0, 0, 0);
                polyH.Closed = true;
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                // A three-vertex polyline with varying start and end widths, which draws a tapered
                // stem instead of a thin line.
                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(0, -38.06)), 0, 0.2, 0.2);
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(0, -3.06)), 0, 0.7, 0.3);
                polyH.AddVertexAt(2, origin2d.Add(new Vector2d(0, -2.06)), 0, 0.3, 0.3);
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(2.0, -40.26)), 0, 0.5, 0.5);
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(8.0, -40.26)), 0, 0.5, 0.5);
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                // Labels "1" and "2" are centred on the ends of the two width 0.5 stubs on either
                // side of the symbol base.
                DBText dbtext = new DBText();
                dbtext.TextString = "1";
                dbtext.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans); // DBText valtyje teksto figūrų faile savybės
                dbtext.Height = 2;
                dbtext.Justify = AttachmentPoint.MiddleCenter;
                dbtext.AlignmentPoint = origin2d.Add(new Vector2d(9.5, -40.26)).ToPoint3d(0);
                dbtext.WidthFactor = 0.8;
                kortelesBtr.AppendEntity(dbtext);
                m_acTrans.AddNewlyCreatedDBObject(dbtext, true);
                dbtext.SetPropertiesToZero();

                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-2, -40.26)), 0, 0.5, 0.5);
                polyH.AddVertexAt(1, origin2d.Add(new Vector2d(-8, -40.26)), 0, 0.5, 0.5);
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                dbtext = new DBText();
                dbtext.TextString = "2";
                dbtext.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans); // DBText valtyje teksto figūrų faile savybės
                dbtext.Height = 2;
                dbtext.Justify = AttachmentPoint.MiddleCenter;
                dbtext.AlignmentPoint = origin2d.Add(new Vector2d(-9.5, -40.26)).ToPoint3d(0);
                dbtext.WidthFactor = 0.8;
                kortelesBtr.AppendEntity(dbtext);
                m_acTrans.AddNewlyCreatedDBObject(dbtext, true);
                dbtext.SetPropertiesToZero();

                // Each vertex is inserted at index 0, so the final vertex order is the reverse of
                // the listing; the closed rectangle is the same either way.
                polyH = new Polyline();
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-2.8, -41.26)), 0, 0, 0);
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(2.8, -41.26)), 0, 0, 0);
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(2.8, -46.86)), 0, 0, 0);
                polyH.AddVertexAt(0, origin2d.Add(new Vector2d(-2.8, -46.86)), 0, 0, 0);
                polyH.Closed = true;
                kortelesBtr.AppendEntity(polyH);
                m_acTrans.AddNewlyCreatedDBObject(polyH, true);
                polyH.SetPropertiesToZero();

                // The hatch is added to the block and transaction before its pattern,
                // associativity and loop are set, so the associative loop can refer to the
                // rectangle already in the database.
                Hatch hatch = new Hatch();
                kortelesBtr.AppendEntity(hatch);
                m_acTrans.AddNewlyCreatedDBObject(hatch, true);
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "ANSI32");
                hatch.SetPropertiesToZero();
                hatch.Associative = true;
                hatch.HatchStyle = HatchStyle.Normal;
                hatch.PatternScale = 0.2;
                hatch.PatternAngle = 0.2618;
                ObjectIdCollection oidc = new ObjectIdCollection();
                oidc.Add(polyH.ObjectId);
                hatch.AppendLoop(HatchLoopTypes.External, oidc);
                hatch.EvaluateHatch(true);

                this.Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuviNeaktyvus;
                Btn_KorteleSukurtPjuvi.IsEnabled = false;
            }


            // The well section needs a numeric bottom diameter, and it is not drawn after the
            // valve symbol.
            if (m_kortData.Matm_dug.IsNumeric() && !neDeguonis)
            {
                DBObjectCollection dbCol = new DBObjectCollection();

                // Maps a pipe number (1 to 12) to the polyline drawn for it in plan. The last loop
                // reuses it to place labels and section marks.
                Dictionary <int, Polyline> mcs = new Dictionary<int, Polyline>();
                
                bool ddan = false;
                bool dlub = false;
                bool dapa = false;
                bool danga = false;

                double dangcioPoslinkis = 0;
                int i = 0;
                double yMax = 0;
                double aukscioKampas = 0;
                double h_pav = 0;
                double theta_pipe = 6; //  vamzdžio priklaijavimo tarpas
                double theta_title = 7.5; //  užrašo priklaijavimo ties vamzdžiu tarpas

                // Per-pipe values gathered in the plan loop and used in the label loop. Every key
                // in mcs has an entry here, because an entry is added before each plan polyline is
                // stored.
                Dictionary<int, VamzdzioInfo> vamzdziai = new Dictionary<int, VamzdzioInfo>();
                
                danga = m_TIOentity.HasWellCover;
                bool ok;
                // Dimensions are scaled by 0.02, e.g. Matm_dug "1000" gives a circle diameter of
                // 20. ok is not checked because the condition above already requires Matm_dug to
                // be numeric.
                double mDug = m_kortData.Matm_dug.ToMyDouble(out ok) * 0.02;
                double mDan = m_kortData.Matm_dan.ToMyDouble(out ddan) * 0.02;
                // A cover or ceiling dimension that does not parse falls back to the bottom
                // diameter, so ddan and dlub are true from here on.
                if(!ddan)
                {
                    mDan = mDug;
                    ddan= true;
                }
                double mLub = m_kortData.Matm_lub.ToMyDouble(out dlub) * 0.02;
                if(!dlub)
                {
                    mLub = mDug;
                    dlub = true;
                }

                // plokštumoje aukštis (jeigu skaitinis)
                double pl_aukstis = 0.0;
                // When the altitude is not numeric, dapa stays false, and the section levels and
                // shaft drawing are skipped.
                if (m_kortData.Altitude.IsNumeric())
                {
                    pl_aukstis = m_kortData.Altitude.ToMyDouble(out dapa);
                }

                double pi_dalis = Math.PI / 2;
                // pi/2 divided by 6 is pi/12, a 15 degree limit used to tell steep pipes from
                // nearly horizontal ones in the label loop.
                double ribaTarpV3možyje = pi_dalis / 6;

                // The well circle itself is not added to dbCol, so the rotation below leaves it in
                // place.
                Circle apskritimas = new Circle();

                apskritimas.Center = origin;
                apskritimas.Diameter = mDug;
                kortelesBtr.AppendEntity(apskritimas);
                m_acTrans.AddNewlyCreatedDBObject(apskritimas, true);
                apskritimas.SetPropertiesToZero();
                // When a cover is linked, a dashed circle of the cover diameter is placed at
                // origin plus 20 times the device-to-cover offset. It is added to dbCol so it
                // turns with the plan.
                if (danga && ddan)
                {
                    BlockReference dangtis = (BlockReference)m_acTrans.GetObject(m_TIOentity.WellCoverObjectId, OpenMode.ForRead);

                    Vector3d nuof = m_BlkRef.Position.GetVectorTo(dangtis.Position);
                    nuof = nuof.MultiplyBy(20);
                    Point3d nuorodosKryptis = origin.Add(nuof);
                    
                    Circle ddSkr = new Circle();

                    ddSkr.Center = nuorodosKryptis;
                    ddSkr.Diameter = mDan;
                    kortelesBtr.AppendEntity(ddSkr);
                    m_acTrans.AddNewlyCreatedDBObject(ddSkr, true);
                    ddSkr.SetPropertiesToZero();
                    m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, "DASHED2");
                    ddSkr.Linetype = "DASHED2";
                    ddSkr.LinetypeScale = 0.4;
                    dbCol.Add(ddSkr);
                }


                // i counts every slot, empty ones included, so it equals the pipe number 1 to 12
                // and lines up with the card row fields.
                foreach (IdPointsAnnotations.DirPoint2020 krypciuTaskai in m_TIOentity.KorteleDirPoints)
                {
                    i++;
                    if (krypciuTaskai != null)
                    {
                        BlockReference krypciuObjektas = (BlockReference)m_acTrans.GetObject(krypciuTaskai.ObjectId, OpenMode.ForRead);

                        // Every linked pipe must still have a TIO row, because Kodas is read from
                        // it directly.
                        SkaiTopasDataSet.TIO_Row vamzdzioRow = krypciuTaskai.PipeObjectId.GetTIOrow(m_acTrans);
                        string kodas = vamzdzioRow.Kodas;

                        // The device-to-point vector, times 20, fixes only the direction. The pipe
                        // starts 1.5 inside the well circle and runs 6 further, with its label 7.5
                        // out, e.g. mDug 20 puts the start 8.5 from the centre, the end at 14.5
                        // and the label at 16.
                        Vector3d nuof = m_BlkRef.Position.GetVectorTo(krypciuObjektas.Position);
                        nuof = nuof.MultiplyBy(20);
                        Point3d pradzia = origin.Add(nuof.MultiplyBy((mDug/2-1.5) / nuof.Length));
                        Vector3d trumpa = nuof.MultiplyBy(theta_pipe / nuof.Length);
                        Vector3d trumpa2 = nuof.MultiplyBy(theta_title / nuof.Length);
                        Point3d pabaiga = pradzia.Add(trumpa);
                        Point3d pabaiga2 = pradzia.Add(trumpa2);
                        Polyline pradinisPolilinijosTaskas = new Polyline();
                        pradinisPolilinijosTaskas.AddVertexAt(0, pradzia.ToPoint2d(), 0, 0, 0);
                        pradinisPolilinijosTaskas.AddVertexAt(1, pabaiga.ToPoint2d(), 0, 0, 0);
                        string diam_i = "";
                        string diam_v = "";
                        string vv = "";
                        string va = "";

                        // Takes row i's diameters and pipe levels. Only row 2 also records its
                        // plan angle, which later decides the rotation of the whole plan.
                        switch (i)
                        {
                            case 1:
                                diam_i = m_kortData.Diam_i1;
                                diam_v = m_kortData.Diam_v1;
                                vv = m_kortData.H_vv1;
                                va = m_kortData.H_va1;
                                break;
                            case 2:
                                diam_i = m_kortData.Diam_i2;
                                diam_v = m_kortData.Diam_v2;
                                vv = m_kortData.H_vv2;
                                va = m_kortData.H_va2;
                                aukscioKampas = pradzia.ToPoint2d().GetVectorTo(pabaiga.ToPoint2d()).Angle;
                                break;
                            case 3:
                                diam_i = m_kortData.Diam_i3;
                                diam_v = m_kortData.Diam_v3;
                                vv = m_kortData.H_vv3;
                                va = m_kortData.H_va3;
                                break;
                            case 4:
                                diam_i = m_kortData.Diam_i4;
                                diam_v = m_kortData.Diam_v4;
                                vv = m_kortData.H_vv4;
                                va = m_kortData.H_va4;
                                break;
                            case 5:
                                diam_i = m_kortData.Diam_i5;
                                diam_v = m_kortData.Diam_v5;
                                vv = m_kortData.H_vv5;
                                va = m_kortData.H_va5;
                                break;
                            case 6:
                                diam_i = m_kortData.Diam_i6;
                                diam_v = m_kortData.Diam_v6;
                                vv = m_kortData.H_vv6;
                                va = m_kortData.H_va6;
                                break;
                            case 7:
                                diam_i = m_kortData.Diam_i7;
                                diam_v = m_kortData.Diam_v7;
                                vv = m_kortData.H_vv7;
                                va = m_kortData.H_va7;
                                break;
                            case 8:
                                diam_i = m_kortData.Diam_i8;
                                diam_v = m_kortData.Diam_v8;
                                vv = m_kortData.H_vv8;
                                va = m_kortData.H_va8;
                                break;
                            case 9:
                                diam_i = m_kortData.Diam_i9;
                                diam_v = m_kortData.Diam_v9;
                                vv = m_kortData.H_vv9;
                                va = m_kortData.H_va9;
                                break;
                            case 10:
                                diam_i = m_kortData.Diam_i10;
                                diam_v = m_kortData.Diam_v10;
                                vv = m_kortData.H_vv10;
                                va = m_kortData.H_va10;
                                break;
                            case 11:
                                diam_i = m_kortData.Diam_i11;
                                diam_v = m_kortData.Diam_v11;
                                vv = m_kortData.H_vv11;
                                va = m_kortData.H_va11;
                                break;
                            case 12:
                                diam_i = m_kortData.Diam_i12;
                                diam_v = m_kortData.Diam_v12;
                                vv = m_kortData.H_vv12;
                                va = m_kortData.H_va12;
                                break;
                        }
                        double vamzdioRadiusas = 0;

                        // The outer diameter is preferred over the inner one, and each is scaled
                        // by 0.01, half the 0.02 diameter scale, giving a radius, e.g. "200" gives
                        // 2.0. When neither is numeric the radius stays 0.
                        MyFunctions.PipeDiameterQuantity(diam_i, out string til1, out _); 
                        MyFunctions.PipeDiameterQuantity(diam_v, out string til2, out _);
                        if (til1.IsNumeric())
                        {
                            vamzdioRadiusas = til1.ToMyDouble(out ok) * 0.01;
                            
                        }
                        else if (til2.IsNumeric())
                        {
                            vamzdioRadiusas = til2.ToMyDouble(out ok) * 0.01;
                        }
                        vamzdziai.Add(i, new VamzdzioInfo());
                        vamzdziai[i].vamzdioRadiusas = vamzdioRadiusas;

                        bool kontūrinisVamzdis = false;
                        // For these codes, a pipe with a known radius is drawn as an outline: two
                        // offset copies of the centre line at plus and minus the radius, joined by
                        // a segment across their starts into one polyline.
                        if (kodas == "3601" || kodas == "3604" || kodas == "3701" || kodas == "3702") // Jeigu kodas kanalizacinio vamzdžio ar jos magistralės tiesinis nuosėdų nuvalytuvas
                        {
                            if (vamzdioRadiusas > 0)
                            {
                                DBObjectCollection doc1 = pradinisPolilinijosTaskas.GetOffsetCurves(vamzdioRadiusas);
                                DBObjectCollection doc2 = pradinisPolilinijosTaskas.GetOffsetCurves(-vamzdioRadiusas);
                                Entity[] eArray = new Entity[2];
                                Polyline poly1 = (Polyline)pradinisPolilinijosTaskas.GetOffsetCurves(vamzdioRadiusas)[0];
                                Polyline poly2 = (Polyline)pradinisPolilinijosTaskas.GetOffsetCurves(-vamzdioRadiusas)[0];
                                Polyline poly3 = new Polyline();
                                poly3.AddVertexAt(0, poly1.GetPoint2dAt(0), 0, 0, 0);
                                poly3.AddVertexAt(1, poly2.GetPoint2dAt(0), 0, 0, 0);
                                eArray[0] = poly2;
                                eArray[1] = poly3;
                                poly1.JoinEntities(eArray);
                                kortelesBtr.AppendEntity(poly1);
                                m_acTrans.AddNewlyCreatedDBObject(poly1, true);
                                poly1.SetPropertiesToZero();
                                mcs.Add(i, poly1);
                                kontūrinisVamzdis = true;
                            }
                        }
                        // Other pipes, and listed codes with radius 0, are drawn as a single width
                        // 0.5 line, which has two vertices; the label loop tells the two kinds
                        // apart by vertex count.
                        if (!kontūrinisVamzdis)
                        {
                            pradinisPolilinijosTaskas.SetStartWidthAt(0, 0.5);
                            pradinisPolilinijosTaskas.SetEndWidthAt(0, 0.5);
                            pradinisPolilinijosTaskas.SetStartWidthAt(1, 0.5);
                            pradinisPolilinijosTaskas.SetEndWidthAt(1, 0.5);

                            kortelesBtr.AppendEntity(pradinisPolilinijosTaskas);
                            m_acTrans.AddNewlyCreatedDBObject(pradinisPolilinijosTaskas, true);
                            pradinisPolilinijosTaskas.SetPropertiesToZero();
                            mcs.Add(i, pradinisPolilinijosTaskas);
                        }


                        // The plan label with the pipe number sits at the point 7.5 out along the
                        // pipe; it goes into dbCol so it is rotated with the cover circle.
                        DBText dbtext = new DBText();
                        dbtext.TextString = i.ToString();
                        dbtext.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans); // DBText valtyje teksto figūrų faile savybės
                        dbtext.Height = 2;
                        dbtext.Justify = AttachmentPoint.MiddleCenter;
                        dbtext.AlignmentPoint = pabaiga2;
                        dbtext.WidthFactor = 0.8;

                        kortelesBtr.AppendEntity(dbtext);
                        m_acTrans.AddNewlyCreatedDBObject(dbtext, true);
                        dbtext.SetPropertiesToZero();

                        dbCol.Add(dbtext);


                        // On the section, each pipe gets a horizontal level line at its depth
                        // below the device altitude, scaled by 20. A numeric va is preferred over
                        // vv, and yraVV records which one was used.
                        if (dapa)
                        {
                            string didzioType = "";
                            double VArVV = 0;
                            Point2d VArVV_origin = origin2d.Add(new Vector2d(-56, 0));
                            if (va.IsNumeric())
                            {
                                VArVV = (pl_aukstis - va.ToMyDouble(out _)) * 20;
                                didzioType = "va";
                                vamzdziai[i].yraVV = false;
                            }
                            else if (vv.IsNumeric())
                            {
                                VArVV = (pl_aukstis - vv.ToMyDouble(out _)) * 20;
                                didzioType = "vv";
                                vamzdziai[i].yraVV = true;
                            }
                            // Only levels below the altitude are drawn, e.g. altitude 120.50 and
                            // va 118.50 give 40, a grey line from x -9.25 to 87.75 at y 197.5
                            // labelled "3va" for pipe 3. yMax keeps the deepest value.
                            if (VArVV > 0)
                            {
                                if (yMax < VArVV)
                                {
                                    yMax = VArVV;
                                }
                                Point2d plokstumesVietosh = VArVV_origin.Add(new Vector2d(0, -VArVV));

                                Point2d didzioPabaiga = plokstumesVietosh.Add(new Vector2d(97, 0));
                                Point2d dbttextoVieta = origin2d.Add(new Vector2d(-56, 0 - VArVV));
                               

                                Line pjuvis = new Line(plokstumesVietosh.ToPoint3d(0), didzioPabaiga.ToPoint3d(0));
                                kortelesBtr.AppendEntity(pjuvis);
                                m_acTrans.AddNewlyCreatedDBObject(pjuvis, true);
                                pjuvis.SetPropertiesToZero();
                                pjuvis.ColorIndex = 254;
                                
                                DBText dbtext2 = new DBText();
                                dbtext2.TextString = i.ToString() + didzioType;
                                dbtext2.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans); // DBText valtyje teksto figūrų faile savybės
                                dbtext2.Height = 1.5;
                                dbtext2.Position = dbttextoVieta.ToPoint3d(0);
                                dbtext2.WidthFactor = 0.8;
                                kortelesBtr.AppendEntity(dbtext2);
                                m_acTrans.AddNewlyCreatedDBObject(dbtext2, true);
                                dbtext2.SetPropertiesToZero();
                                dbtext2.ColorIndex = 254;
                                
                                // Set only when a level line is drawn; otherwise the pipe's
                                // section Y stays 0.
                                vamzdziai[i].vamzdioY = plokstumesVietosh.Y;
                            }
                        }
                    }
                }

                // The plan is turned so that pipe 2 lies horizontal. Angles from pi/2 to 3pi/2
                // turn by pi minus the angle, so it points left, and others by minus the angle, so
                // it points right. E.g. 2.0 rad turns by 1.14 and ends at pi, 0.3 rad turns by
                // -0.3. Without pipe 2 the angle stays 0 and nothing turns.
                h_pav = aukscioKampas;
                if(h_pav >= pi_dalis && h_pav <= pi_dalis*3)
                {
                    h_pav = Math.PI - h_pav;
                }
                else
                {
                    h_pav = -h_pav;
                }

                // dbCol holds the plan labels and, when a cover is linked, the cover circle. All
                // turn about origin by the same angle.
                foreach (DBObject dbo in dbCol)
                {
                    
                    if (dbo.GetType() == typeof(Polyline))
                    {
                        Polyline poly = (Polyline)dbo;
                        ((Entity)poly).TransformBy(Matrix3d.Rotation(h_pav, new Vector3d(0.0, 0.0, 1.0), origin));
                    }
                    else if (dbo.GetType() == typeof(DBText))
                    {
                        DBText text = (DBText)dbo;
                        
                        ((Entity)text).TransformBy(Matrix3d.Rotation(h_pav, new Vector3d(0.0, 0.0, 1.0), origin));
                        // Only the position of a label is turned; its rotation is reset to 0 so
                        // the numbers stay upright.
                        text.Rotation = 0;
                    }
                    else if(dbo.GetType() == typeof(Circle))
                    {
                        Circle circle = (Circle)dbo;
                        ((Entity)circle).TransformBy(Matrix3d.Rotation(h_pav, new Vector3d(0.0, 0.0, 1.0), origin));
                        // The cover circle is the only circle added to dbCol, so this records the
                        // cover's horizontal offset from the well centre after rotation, used to
                        // place the cover on the section.
                        dangcioPoslinkis = circle.Center.X - origin.X;
                    }
                }

                // The plan pipes are turned separately from dbCol, so their vertex X values in the
                // label loop are already rotated.
                foreach (Polyline pipe in mcs.Values)
                {
                    pipe.TransformBy(Matrix3d.Rotation(h_pav, new Vector3d(0.0, 0.0, 1.0), origin));
                }
                // The cover, shaft and chamber are drawn only when both levels and the altitude
                // are numeric. E.g. altitude 120.00, H_virsus 118.50 and H_apacia 117.00 give a
                // shaft depth of 30 and a chamber height of 30.
                if (m_kortData.H_apacia.IsNumeric() && dapa && m_kortData.H_virsus.IsNumeric())
                {
                    double izoAuks = m_kortData.H_apacia.ToMyDouble(out _);
                    double vamzdziaiPrieIzolacijos = m_kortData.H_virsus.ToMyDouble(out _);
                    double mDugMetrais= (pl_aukstis - vamzdziaiPrieIzolacijos) * 20;
                    double mIzoMetrais = (vamzdziaiPrieIzolacijos- izoAuks) * 20;
                    Point2d dangPav = origin2d.Add( new Vector2d(dangcioPoslinkis, 0));
                    double izoAukstis = 0;
                    // The cover is 0.8 thick in the section, centred at the cover's rotated
                    // offset. Without a linked cover, the shaft and chamber start at ground level.
                    if (m_TIOentity.HasWellCover && ddan)
                    {
                        izoAukstis = 0.8;
                        Polyline poly1 = new Polyline();
                        double w = mDan / 2;
                        // For "ket" covers a frame 2 wider on each side is drawn, plus a stepped
                        // inner outline inset by 0.8 below half the thickness; other materials get
                        // a plain rectangle.
                        if(m_kortData.Medz_dan == "ket")
                        {
                            double q = w + 2;
                            poly1.AddVertexAt(0, dangPav.Add(new Vector2d(-q, 0)), 0, 0, 0);
                            poly1.AddVertexAt(1, dangPav.Add(new Vector2d(q, 0)), 0, 0, 0);
                            poly1.AddVertexAt(2, dangPav.Add(new Vector2d(q, -izoAukstis)), 0, 0, 0);
                            poly1.AddVertexAt(3, dangPav.Add(new Vector2d(-q, -izoAukstis)), 0, 0, 0);

                            double z = 0.8;
                            Polyline poly2 = new Polyline();
                            poly2.AddVertexAt(0, dangPav.Add(new Vector2d(-w, 0)), 0, 0, 0);
                            poly2.AddVertexAt(1, dangPav.Add(new Vector2d(w, 0)), 0, 0, 0);
                            poly2.AddVertexAt(2, dangPav.Add(new Vector2d(w, -izoAukstis/2)), 0, 0, 0);
                            poly2.AddVertexAt(3, dangPav.Add(new Vector2d(w-z, -izoAukstis/2)), 0, 0, 0);
                            poly2.AddVertexAt(4, dangPav.Add(new Vector2d(w-z, -izoAukstis)), 0, 0, 0);
                            poly2.AddVertexAt(5, dangPav.Add(new Vector2d(-w+z, -izoAukstis)), 0, 0, 0);
                            poly2.AddVertexAt(6, dangPav.Add(new Vector2d(-w + z, -izoAukstis / 2)), 0, 0, 0);
                            poly2.AddVertexAt(7, dangPav.Add(new Vector2d(-w, -izoAukstis / 2)), 0, 0, 0);
                            poly2.Closed = true;
                            kortelesBtr.AppendEntity(poly2);
                            m_acTrans.AddNewlyCreatedDBObject(poly2, true);
                            poly2.SetPropertiesToZero();

                        }
                        else
                        {
                            poly1.AddVertexAt(0, dangPav.Add(new Vector2d(-w, 0)), 0, 0, 0);
                            poly1.AddVertexAt(1, dangPav.Add(new Vector2d(w, 0)), 0, 0, 0);
                            poly1.AddVertexAt(2, dangPav.Add(new Vector2d(w, -izoAukstis)), 0, 0, 0);
                            poly1.AddVertexAt(3, dangPav.Add(new Vector2d(-w, -izoAukstis)), 0, 0, 0);
                        }
                       
                        poly1.Closed = true;
                        kortelesBtr.AppendEntity(poly1);
                        m_acTrans.AddNewlyCreatedDBObject(poly1, true);
                        poly1.SetPropertiesToZero();
                    }
                    // The shaft is a rectangle of ceiling diameter width, from under the cover
                    // down to the shaft depth, centred on the cover.
                    if (mDugMetrais > 0 &  dlub)
                    {
                        Polyline poly0 = new Polyline();
                        poly0.AddVertexAt(0, dangPav.Add(new Vector2d(-mLub / 2, -izoAukstis)), 0, 0, 0);
                        poly0.AddVertexAt(1, dangPav.Add(new Vector2d(mLub / 2, -izoAukstis)), 0, 0, 0);
                        poly0.AddVertexAt(2, dangPav.Add(new Vector2d(mLub / 2,   -mDugMetrais)), 0, 0, 0);
                        poly0.AddVertexAt(3, dangPav.Add(new Vector2d(-mLub / 2,   -mDugMetrais)), 0, 0, 0);
                        poly0.Closed = true;
                        kortelesBtr.AppendEntity(poly0);
                        m_acTrans.AddNewlyCreatedDBObject(poly0, true);
                        poly0.SetPropertiesToZero();
                    }
                    // The chamber's top starts at the shaft bottom when there is a shaft and mDug
                    // exceeds 8.6, 1 below the cover when there is a shaft and mDug is 8.6 or
                    // less, and right under the cover when there is no shaft.
                    if (mIzoMetrais > 0)
                    {
                        double w = mDug / 2;
                        double ertVieta;
                        if (mDugMetrais > 0)
                        {
                            if (mDug > 8.6)
                            {
                                ertVieta = -mDugMetrais;
                            }
                            else
                            {
                                ertVieta = -izoAukstis - 1;
                            }
                        }
                        else
                        {
                            ertVieta = -izoAukstis;
                        }
                        if (yMax > mIzoMetrais + mDugMetrais)
                        {
                            mIzoMetrais = yMax - mDugMetrais;
                            if(mDug > 8.6)
                            {
                                mIzoMetrais = mIzoMetrais + 1;
                            }
                            double v1VietaMetrais = (pl_aukstis - izoAuks) * 20;
                            Polyline poly0 = new Polyline();
                            poly0.AddVertexAt(0, origin2d.Add(new Vector2d(-w, -v1VietaMetrais)), 0, 0, 0);
                            poly0.AddVertexAt(1, origin2d.Add(new Vector2d(w, -v1VietaMetrais)), 0, 0, 0);
                            kortelesBtr.AppendEntity(poly0);
                            m_acTrans.AddNewlyCreatedDBObject(poly0, true);
                            poly0.SetPropertiesToZero();
                            m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, "DASHED2");
                            poly0.Linetype = "DASHED2";
                            poly0.LinetypeScale = 0.3;

                        }
                        // Bottom of the chamber measured down from origin2d, e.g. 30 + 30 gives
                        // -60, i.e. y 177.5.
                        double h = -(mDugMetrais + mIzoMetrais);

                        Polyline poly1 = new Polyline();
                        poly1.AddVertexAt(0, origin2d.Add(new Vector2d(-w, ertVieta)), 0, 0, 0);
                        poly1.AddVertexAt(1, origin2d.Add(new Vector2d(w, ertVieta)), 0, 0, 0);
                        poly1.AddVertexAt(2, origin2d.Add(new Vector2d(w, h)), 0, 0, 0);
                        poly1.AddVertexAt(3, origin2d.Add(new Vector2d(-w, h)), 0, 0, 0);
                        poly1.Closed = true;
                        kortelesBtr.AppendEntity(poly1);
                        m_acTrans.AddNewlyCreatedDBObject(poly1, true);
                        poly1.SetPropertiesToZero();

                    }

                }
                // For each plan pipe, a cross-section mark and its number are placed on the
                // section at the pipe's rotated plan X and its section level. Pipes without a
                // drawn level line keep Y 0.
                foreach (int ind in mcs.Keys)
                {
                    Polyline aPol = mcs[ind];
                    double kampas = 0;
                    double aPol_x = 0;
                    double vamzdioY = vamzdziai[ind].vamzdioY;
                    double vamzdioRadiusas = vamzdziai[ind].vamzdioRadiusas;
                    double vamzdioDisteCentruUzrasoPam = 0;
                    bool yraVVkolektoriuose = vamzdziai[ind].yraVV;
                    bool kampVirsVAvamz = true;
                    double uzrVarPavirsTasPoshT = vamzdioY;

                    

                    Point3d idealuUzrasoTaskas = Point3d.Origin;
                    // A plain line pipe: X is its start vertex and its angle is the line's
                    // direction. It is marked as a small circle or stub on the level line.
                    if (aPol.NumberOfVertices == 2) // jei vamzdis prijungiamas prie pačios magistralės
                    {
                        aPol_x = aPol.GetPoint2dAt(0).X;
                        Vector2d ppaVecDir = aPol.GetPoint2dAt(0).GetVectorTo(aPol.GetPoint2dAt(1));
                        kampas = ppaVecDir.Angle;
                        kampVirsVAvamz = false;
                    }
                    else if (aPol.NumberOfVertices == 4) // jei vamzdis prijungiamas prie svetimo vamzdžio
                    {
                        // An outline pipe: vertex 1 to vertex 2 is read as the segment across the
                        // pipe's inner end, and vertex 0 as the outer end. X is that segment's
                        // midpoint, and half its X extent sets the ellipse width.
                        Point2d p3 = aPol.GetPoint2dAt(1);
                        Point2d p4 = aPol.GetPoint2dAt(2);
                        Vector2d plo1azKryp = p3.GetVectorTo(aPol.GetPoint2dAt(0));
                        kampas = plo1azKryp.Angle;
                        aPol_x = p3.Add(p3.GetVectorTo(p4).MultiplyBy(0.5)).X;
                        kampVirsVAvamz = true;
                        vamzdioDisteCentruUzrasoPam = Math.Abs(p3.X - p4.X) / 2;
                    }

                    // For outline pipes, the mark sits one radius below the level line when the
                    // level came from vv, and one radius above when it came from va.
                    if(kampVirsVAvamz)
                    {
                        if (yraVVkolektoriuose == true)
                        {
                            uzrVarPavirsTasPoshT = vamzdioY - vamzdioRadiusas;
                        }
                        else if (yraVVkolektoriuose == false)
                        {
                            uzrVarPavirsTasPoshT = vamzdioY + vamzdioRadiusas;
                        }
                    }
                    else
                    {
                        // Plain line pipes always get a mark of radius 0.5.
                        vamzdioRadiusas = 0.5; // *2 = 1.0 taigi bus 1 mm sienelės storio
                    }


                    // Pipes steeper than 15 degrees off horizontal in either half-turn get an
                    // ellipse mark; flatter ones get a horizontal stub pointing away from the
                    // centre.
                    if (kampas >= ribaTarpV3možyje && kampas <= Math.PI - ribaTarpV3možyje || kampas >= ribaTarpV3možyje + Math.PI && kampas <= 2 * Math.PI - ribaTarpV3možyje)
                    {
                        Point3d ellipsesCentras = new Point3d(aPol_x, uzrVarPavirsTasPoshT, 0);
                        idealuUzrasoTaskas = ellipsesCentras;
                        Vector3d ellipsesNormale = Vector3d.ZAxis;
                        Vector3d ellipsesDidJasAsis = vamzdioRadiusas * Vector3d.YAxis;
                        double ellipsesMazDidJasRatio = 1.0;
                        if(vamzdioDisteCentruUzrasoPam > 0)
                        {
                            // The ellipse keeps its Y axis at the radius and is narrowed across by
                            // the pipe's projected half-width, which works out to |sin| of its
                            // angle, e.g. an outline at 30 degrees gives ratio 0.5 and one at 90
                            // degrees a circle.
                            ellipsesMazDidJasRatio = vamzdioDisteCentruUzrasoPam / vamzdioRadiusas;
                        }
                        double ellipsesStartAngle = 0.0;
                        double ellipsesEndAngle = 0.0;


                        Ellipse ellips = new Ellipse(ellipsesCentras, ellipsesNormale, ellipsesDidJasAsis, ellipsesMazDidJasRatio, ellipsesStartAngle, ellipsesEndAngle);
                        kortelesBtr.AppendEntity(ellips);
                        m_acTrans.AddNewlyCreatedDBObject(ellips, true);
                        ellips.SetPropertiesToZero();

                    }
                    else
                    {
                        // The stub runs 6 and the label 7.5 towards the side the pipe points to,
                        // left when the pipe's X is left of the centre.
                        double x = 0;
                        double x2 = 0;
                        double y = 0;
                        double y2 = 0;
                        if(origin2d.X > aPol_x)
                        {
                            x = -theta_pipe;
                            x2 = -theta_title;
                        }
                        else
                        {
                            x = theta_pipe;
                            x2 = theta_title;
                        }
                        // Outline pipes get a four-vertex hook from the level line out and up by
                        // the diameter for va, or down for vv; the label sits half that height off
                        // the line.
                        if (kampVirsVAvamz)
                        {
                            if(yraVVkolektoriuose == true)
                            {
                                y = -vamzdioRadiusas * 2;
                                y2 = -vamzdioRadiusas;
                            }
                            else if (yraVVkolektoriuose == false)
                            {
                                y = vamzdioRadiusas * 2;
                                y2 = vamzdioRadiusas;
                            }

                            Point2d virsutinisPolilinijosTaskas = new Point2d(aPol_x + x, vamzdioY + y);
                            Point2d virsutinisPolis2 = new Point2d(aPol_x, vamzdioY + y);
                            Point2d apatinisPolilinijosTaskas = new Point2d(aPol_x, vamzdioY);
                            Point2d horizonPolyPoint2 = new Point2d(aPol_x + x, vamzdioY);
                            Polyline polyLineHorizon = new Polyline();
                            polyLineHorizon.AddVertexAt(0, virsutinisPolilinijosTaskas, 0, 0, 0);
                            polyLineHorizon.AddVertexAt(1, virsutinisPolis2, 0, 0, 0);
                            polyLineHorizon.AddVertexAt(2, apatinisPolilinijosTaskas, 0, 0, 0);
                            polyLineHorizon.AddVertexAt(3, horizonPolyPoint2, 0, 0, 0);
                            kortelesBtr.AppendEntity(polyLineHorizon);
                            m_acTrans.AddNewlyCreatedDBObject(polyLineHorizon, true);
                            polyLineHorizon.SetPropertiesToZero();
                        }
                        else
                        {
                            // Plain line pipes get a single width 0.5 stub along the level line,
                            // with the label level with it.
                            y = 0;
                            Point2d horizont = new Point2d(aPol_x, vamzdioY);
                            Point2d horizont2 = new Point2d(aPol_x + x, vamzdioY);

                            Polyline polyLineHorizon = new Polyline();
                            polyLineHorizon.AddVertexAt(0, horizont, 0, 0.5, 0.5);
                            polyLineHorizon.AddVertexAt(1, horizont2, 0, 0.5, 0.5);
                            kortelesBtr.AppendEntity(polyLineHorizon);
                            m_acTrans.AddNewlyCreatedDBObject(polyLineHorizon, true);
                            polyLineHorizon.SetPropertiesToZero();
                        }


                        idealuUzrasoTaskas = new Point3d(aPol_x + x2, vamzdioY + y2, 0);
                    }

                    // Each number is centred on the computed point, the ellipse centre or the end
                    // of the stub.
                    DBText dbtext = new DBText();
                    dbtext.TextString = ind.ToString();
                    dbtext.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans); // DBText valtyje teksto figūrų faile savybės
                    dbtext.Height = 2;
                    dbtext.Justify = AttachmentPoint.MiddleCenter;
                    dbtext.AlignmentPoint = idealuUzrasoTaskas; // vieta kurioje pavaizduotas skaičius
                    dbtext.WidthFactor = 0.8;
                    kortelesBtr.AppendEntity(dbtext);
                    m_acTrans.AddNewlyCreatedDBObject(dbtext, true);
                    dbtext.SetPropertiesToZero();
                }
                this.Resources["BtnImg_KorteleSukurtPjuvi"] = this.BtnImg_KorteleSukurtPjuviNeaktyvus;
                Btn_KorteleSukurtPjuvi.IsEnabled = false;

            }

        }

        /// <summary>
        /// Loads object data into the card through the helper built in the constructor; the button
        /// is enabled only when that helper found data in the drawing.
        /// </summary>
        private void Btn_IkelkObjektoDuomenis_Click(object sender, RoutedEventArgs e)
        {
            m_irenginioObjektoDuomenys.Open();
        }

        /// <summary>
        /// Fills the card from the report data stored in the drawing under "SKAITOP2_ATASKAITA". Up
        /// to three specialists from MyCommands.MyActivityDetails give qualification number and
        /// name; later ones are ignored.
        /// </summary>
        private void Btn_IkelkObjektoDuomenisIsVeiklosAtaskaitosDuomenu_Click(object sender, RoutedEventArgs e)
        {
          
            // Rašomas kortelės 301 puslapis   
            List<string> xdataValues = m_acCurDb.ReadDataFromNOD(m_acTrans, "SKAITOP2_ATASKAITA");
            bool ataskaitaNera = false;
            // Set only when the list has more than 24 entries, so indexes 10, 11 and 24 read below
            // are in range.
            if (xdataValues.Count > 24)
            {
                ataskaitaNera = true;

            }

            int i = 0;
            foreach (ActivityDetails.ActivityDetails.Specialistas specialistas in MyCommands.MyActivityDetails.Specialistai)
            {
                i++;
                switch (i)
                {
                    case 1:
                        m_kortData.Kv_paz1 = specialistas.KvalPazNr;
                        m_kortData.VP1 = specialistas.VardasPavarde;
                        if (ataskaitaNera)
                        {
                            // Every specialist row gets the same date, entry 24.
                            m_kortData.Data1 = xdataValues[24];
                        }
                        break;
                    case 2:
                        m_kortData.Kv_paz2 = specialistas.KvalPazNr;
                        m_kortData.VP2 = specialistas.VardasPavarde;
                        if (ataskaitaNera)
                        {
                            m_kortData.Data2 = xdataValues[24];
                        }
                        break;
                    case 3:
                        m_kortData.Kv_paz3 = specialistas.KvalPazNr;
                        m_kortData.VP3 = specialistas.VardasPavarde;
                        if (ataskaitaNera)
                        {
                            m_kortData.Data3 = xdataValues[24];
                        }
                        break;
                }
            }

            if(ataskaitaNera)
            {
                m_kortData.Adresas = xdataValues[11];
                
                // Entry 10 is split into pieces of 30 characters, and the first three fill
                // Objektas1 to Objektas3. A shorter text fills fewer fields and leaves the rest
                // unchanged.
                List<string> objectai = xdataValues[10].SplitByChunkSize(30);
                i = -1;
                foreach(string objektas in objectai)
                {
                    i++;
                    switch(i)
                    {
                        case 0:
                            m_kortData.Objektas1 = objectai[i];
                            break;
                        case 1:
                            m_kortData.Objektas2 = objectai[i];
                            break;
                        case 2:
                            m_kortData.Objektas3 = objectai[i];
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs each time the window becomes active, including after every editor pick, so the
        /// saved position is reapplied then too.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            Left = Properties.Settings.Default.DlgKortele_Left;
            Top = Properties.Settings.Default.DlgKortele_Top;
        }

        /// <summary>
        /// The position is stored whenever the window loses activation, e.g. when a pick hands
        /// control to the editor, so the next activation brings it back to the same place.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Properties.Settings.Default.DlgKortele_Left = Left;
            Properties.Settings.Default.DlgKortele_Top = Top;                
        }

        /// <summary>
        /// Pastes notes through the same object-data helper used by the load and OK handlers.
        /// </summary>
        private void Btn_IkelkPastabas_Click(object sender, RoutedEventArgs e)
        {
            m_irenginioObjektoDuomenys.IkeltPastabas();
        }

        /// <summary>
        /// Per-pipe values gathered while drawing the plan: the section level Y, the radius, and
        /// whether the level came from vv. The label loop reads them back by pipe number.
        /// </summary>
        public class VamzdzioInfo
        {
            public double vamzdioY { get; set; }
            public double vamzdioRadiusas { get; set; }
            public Boolean yraVV { get; set; } // Žymi ar vamzdis yra VV
            public VamzdzioInfo()
            {

            }
        }
    }
}
