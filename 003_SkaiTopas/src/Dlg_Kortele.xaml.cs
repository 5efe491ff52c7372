/*
 * Drives a WPF dialog that edits the data card of one engineering-network device point, an
 * attribute block in the active ZwCAD drawing. It also links that point to a cover block, to
 * direction points for up to twelve pipes and to a paper-space card layout. The constructor wraps
 * the block in a TIOentity, builds a KorteleData object as the binding source, and sets each
 * button's image and enabled state from whether a card layout is already linked. The handlers
 * change the card, the entity's link slots and the layout, and OK copies the card values into the
 * entity and renews it. Every handler works through the transaction given to the constructor, so
 * the dialog has to be used while that transaction is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Diagnostics;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;

using ZwSoft.ZwCAD.ApplicationServices;

using System.Windows;

namespace SkaiTopas
{
   /// <summary>
   /// Interaction logic for Dlg_Kortele.xaml
   /// </summary>
   public partial class Dlg_Kortele : Window
   {
      //------------------------------------------------------------------------------------------------------------

      public class VamzdzioInfo
      {
         /// <summary>
         /// Y coordinate, in layout units, of the level line drawn for this pipe in the elevation;
         /// it stays 0 when the pipe got no positive depth.
         /// </summary>
         public double vamzdioY { get; set; }
         /// <summary>
         /// Half-width used for the pipe outline and its marker: the outer diameter size times
         /// 0.01, or the inner size when the outer is not numeric, e.g. "200" gives 2.0; 0 when
         /// neither is numeric.
         /// </summary>
         public double vamzdioRadiusas { get; set; }
         /// <summary>
         /// True when the pipe's level came from H_vv rather than H_va; it decides whether the
         /// marker centre sits below or above the level line.
         /// </summary>
         public bool yraVV { get; set; }
      }

      //------------------------------------------------------------------------------------------------------------

      readonly TIOentity m_TIOentity;
      /// <summary>
      /// Device block being edited, opened for read once; its Position is the base for the
      /// coordinate note, the OK marker circle, the new layout's viewport centre and every
      /// direction vector in the section drawing.
      /// </summary>
      readonly BlockReference m_BlkRef;
      /// <summary>
      /// Point annotations index received by reference; it is handed on to each pipe TIOentity
      /// created while linking direction points.
      /// </summary>
      IdPointsAnnotations m_IdPA;
      KorteleData m_kortData;
      /// <summary>
      /// Id of the card layout linked to this device, ObjectId.Null while none is linked; the
      /// button states and the renaming in the card number handler both branch on it.
      /// </summary>
      ObjectId m_kortLayoutId;
      /// <summary>
      /// Layout name to use or already used; while no layout is linked it follows the nomenclature
      /// and card numbers as "Nom_nr_Kort_nr".
      /// </summary>
      string m_kortLayoutName;
      /// <summary>
      /// Link GUID of this card, written onto the cover block and each direction block so they
      /// refer back to this device.
      /// </summary>
      string m_CardGUID;
      /// <summary>
      /// Caller's transaction, kept for every later read and write; this code never commits or
      /// disposes it.
      /// </summary>
      Transaction m_acTrans;
      Database m_acCurDb;
      LayoutManager m_layoutManager;
      /// <summary>
      /// Classification code from the device row; its first two characters decide which cover block
      /// names may be picked.
      /// </summary>
      readonly string m_code;
      /// <summary>
      /// Active and inactive image pairs, loaded once, that the handlers put into Resources under a
      /// fixed key when a button's enabled state changes, so the picture follows the state.
      /// </summary>
      BitmapImage BtnImg_KorteleRodyk;
      BitmapImage BtnImg_KorteleRodykNeaktyvus;
      BitmapImage BtnImg_KorteleSukurt;
      BitmapImage BtnImg_KorteleSukurtNeaktyvus;
      BitmapImage BtnImg_KorteleYra;
      BitmapImage BtnImg_KorteleSukurtPjuvi;
      BitmapImage BtnImg_KorteleSukurtPjuviNeaktyvus;
      BitmapImage BtnImg_KorteleIkeltiObjektoDuomenis;
      BitmapImage BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus;
      /// <summary>
      /// Object data helper created from the card in the constructor; OK saves it, and the object
      /// data and notes buttons load through it.
      /// </summary>
      readonly IrenginioObjektoDuomenys m_irenginioObjektoDuomenys;

      /// <summary>
      /// Takes the id of the device block, which is cast to BlockReference and so must be one, its
      /// table row, an open transaction and the database; idpa is stored and shared with the
      /// entities this dialog creates.
      /// </summary>
      public Dlg_Kortele(ObjectId AT_ID, SkaiTopasDataSet.TIO_Row TIO_row, Transaction acTrans, Database acCurDb, ref IdPointsAnnotations idpa)
      {
         // Controls declared in XAML exist only after this call, so it has to come before the
         // checkbox and button set-up below.
         InitializeComponent();

         {// Resources
            // Each image comes from the plug-in's own assembly through a pack URI; images that
            // never change go straight into Resources, while those with an inactive variant are
            // kept in fields for later swaps.
            var bitmap = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            Resources["Logo"] = bitmap;

            bitmap = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_irenginio_duomenis.png"));
            Resources["BtnImg_KorteleIkeltiIrenginioDuomenis"] = bitmap;

            bitmap = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_issaugot_irenginio_duomenis.png"));
            Resources["BtnImg_KorteleIssaugotIrenginioDuomenis"] = bitmap;

            BtnImg_KorteleIkeltiObjektoDuomenis = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis.png"));
            BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis_neaktyvus.png"));

            BtnImg_KorteleRodyk = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_rodyk.png"));
            BtnImg_KorteleRodykNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_rodyk_neaktyvus.png"));

            BtnImg_KorteleSukurt = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt.png"));
            BtnImg_KorteleSukurtNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_neaktyvus.png"));
            BtnImg_KorteleYra = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_yra.png"));

            BtnImg_KorteleSukurtPjuvi = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_pjuvi.png"));
            BtnImg_KorteleSukurtPjuviNeaktyvus = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_pjuvi_neaktyvus.png"));

            bitmap = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_skaiciuot.png"));
            Resources["BtnImg_KorteleSkaiciuot"] = bitmap;

            bitmap = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_susiet_dangti.png"));
            Resources["BtnImg_KorteleSusietDangti"] = bitmap;

            bitmap = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_susiet_kryptis.png"));
            Resources["BtnImg_KorteleSusietKryptis"] = bitmap;

            bitmap = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis_ataskaita.png"));
            Resources["BtnImg_KorteleIkeltiObjektoDuomenisAtaskaita"] = bitmap;
         };

         // The marking checkbox starts from the choice last saved by OK.
         Chb_pazymeti.IsChecked = Properties.Settings.Default.PazymetiKortele;

         // Wraps the device block and its row; the entity carries the link GUID, the cover link
         // and the direction point slots used throughout the dialog.
         m_TIOentity = new TIOentity(AT_ID, acTrans, ref idpa, TIO_row, true);

         m_BlkRef = (BlockReference)acTrans.GetObject(AT_ID, OpenMode.ForRead);

         // The GUID is read only after InitializeLinkGUID(true) has run; the same call with false
         // is used below when the user chooses to drop shared links.
         m_TIOentity.InitializeLinkGUID(true);
         m_CardGUID = m_TIOentity.LinkGUID;

         // Another point with the same GUID could share this point's cover and direction links. On
         // Yes the GUID is initialised again with false, the cover link is cleared and all twelve
         // direction slots are set to null; on No everything is kept.
         if (idpa.HasSameCardLinkGuid(m_CardGUID))
         {
            MessageBoxResult r = MessageBox.Show("Rastas kitas inžinerinio tinklo įrenginį aprašantis taškas galintis turėti vienodą sąsają su tuo pačiu dangčiu ir /arba jungties numerį aprašančiais taškais!" + Environment.NewLine + "Ar naikinsime šias sąsajas nurodytam taškui?", "Perspėjimas", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (r == MessageBoxResult.Yes)
            {
               m_TIOentity.InitializeLinkGUID(false);
               m_CardGUID = m_TIOentity.LinkGUID;
               m_TIOentity.WellCoverObjectId = ObjectId.Null;
               m_TIOentity.HasWellCover = false;
               for (int i = 0; i < 12; i++)
               {
                  m_TIOentity.KorteleDirPoints[i] = null;
               }
            }
         }
         
         m_IdPA = idpa;
         m_code = TIO_row.Kodas;
         // The card is built from the entity after the optional reset above.
         m_kortData = new KorteleData(m_TIOentity);
         Point3d baze = m_BlkRef.Position;
         // The note labels the drawing's Y as "X=" and its X as "Y=": a base point at X 500000.12,
         // Y 6100000.34 is written with 6100000.34 after "X=" and 500000.12 after "Y=", each
         // through AsString(2).
         m_kortData.Pastaba1 = "X=" + baze.Y.AsString(2) + " / Y=" + baze.X.AsString(2);
         m_kortLayoutId = m_TIOentity.KorteleLayoutId;
         m_kortLayoutName = m_TIOentity.KorteleLayoutName;
         m_acTrans = acTrans;
         m_acCurDb = acCurDb;
         // The layout manager is captured once and used for every later layout lookup, copy and
         // switch.
         m_layoutManager = LayoutManager.Current;
         DataContext = m_kortData;
         // The helper receives the card field by reference together with the transaction and
         // database.
         m_irenginioObjektoDuomenys = new IrenginioObjektoDuomenys(ref m_kortData, m_acTrans, m_acCurDb);

         // Loading object data is offered only when the helper reports such data in the drawing.
         if (m_irenginioObjektoDuomenys.yraDuomenysBrezinyje)
         {
            Resources["BtnImg_KorteleIkeltiObjektoDuomenis"] = BtnImg_KorteleIkeltiObjektoDuomenis;
            Btn_IkelkObjektoDuomenis.IsEnabled = true;
         }
         else
         {
            Resources["BtnImg_KorteleIkeltiObjektoDuomenis"] = BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus;
            Btn_IkelkObjektoDuomenis.IsEnabled = false;
         }

         // With a linked layout, Show is on, Create shows the exists image and is off, and Create
         // section is on only when the layout's section area is empty. Without one, Show and
         // Create section are off and Create is on only when a card number has been entered.
         if (m_kortLayoutId != ObjectId.Null)
         {
            Resources["BtnImg_KorteleRodyk"] = BtnImg_KorteleRodyk;
            Btn_KorteleRodyk.IsEnabled = true;

            Resources["BtnImg_KorteleSukurt"] = BtnImg_KorteleYra;
            Btn_KorteleSukurk.IsEnabled = false;

            // YraPjuvis returns true when something already lies in the section area, and then the
            // section button is turned off.
            if (YraPjuvis(m_kortLayoutId))
            {
               Resources["BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuviNeaktyvus;
               Btn_KorteleSukurtPjuvi.IsEnabled = false;
            }
            else
            {
               Resources["BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuvi;
               Btn_KorteleSukurtPjuvi.IsEnabled = true;
            }
         }
         else
         {
            Resources["BtnImg_KorteleRodyk"] = BtnImg_KorteleRodykNeaktyvus;
            Btn_KorteleRodyk.IsEnabled = false;

            if (m_kortData.Kort_nr.Length == 0)
            {
               Resources["BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurtNeaktyvus;
               Btn_KorteleSukurk.IsEnabled = false;
            }
            else
            {
               Resources["BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurt;
               Btn_KorteleSukurk.IsEnabled = true;
            }

            Resources["BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuviNeaktyvus;
            Btn_KorteleSukurtPjuvi.IsEnabled = false;
         }
      }

      /// <summary>
      /// Closes without copying the card into the entity; links and layouts already changed by
      /// other buttons remain in the transaction.
      /// </summary>
      private void Cancel_Click(object sender, RoutedEventArgs e) { Close(); }

      /// <summary>
      /// Nothing happens while the card is invalid, so the dialog stays open. On success the card
      /// is recalculated first, so the values copied into the entity already include that
      /// recalculation.
      /// </summary>
      private void OK_Click(object sender, RoutedEventArgs e)
      {
         if (m_kortData.IsValid())
         {
            m_kortData.ReCalculate(chkBoxSkNuoLubu.IsChecked);

            m_TIOentity.XDATAValueCollection = m_kortData.Data;
            // The layout id and name are set on the entity before Renew(true), which runs only
            // after every value has been assigned.
            m_TIOentity.KorteleLayoutId = m_kortLayoutId;
            m_TIOentity.KorteleLayoutName = m_kortLayoutName;
            m_TIOentity.Renew(true);
            // Object data is saved after the entity has been renewed.
            m_irenginioObjektoDuomenys.Save();

            // The checkbox choice is remembered for later dialogs; when ticked, a circle of radius
            // 0.35 is added at the device position in the current space as a visible mark.
            Properties.Settings.Default.PazymetiKortele = (bool)Chb_pazymeti.IsChecked;
            if (Chb_pazymeti.IsChecked == true)
            {
               var currentSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);
               // SetLayer is called before the circle is given that layer name, so the layer is
               // available when the circle is appended.
               m_acCurDb.SetLayer(m_acTrans, MyConstants.SutvarkytuKorteliuSluoksnis, 1, "continuous", 40);
               using (Circle cir = new Circle())
               {
                  cir.Center = m_BlkRef.Position;
                  cir.Radius = 0.35;
                  // SetDatabaseDefaults resets layer, linetype, colour and lineweight to database
                  // defaults, so it has to run before those four are set, or it would overwrite
                  // them; colour index 256 means ByLayer.
                  cir.SetDatabaseDefaults();
                  cir.Layer = MyConstants.SutvarkytuKorteliuSluoksnis;
                  cir.Linetype = "ByLayer";
                  cir.ColorIndex = 256;
                  cir.LineWeight = LineWeight.ByLayer;
                  // The circle is appended and registered with the transaction inside the using
                  // block; disposing the wrapper afterwards leaves the database object in place.
                  currentSpace.AppendEntity(cir);
                  m_acTrans.AddNewlyCreatedDBObject(cir, true);
               }
            }
            Close();
         }
      }

      /// <summary>
      /// Switches the current layout by name, so it depends on m_kortLayoutName matching the linked
      /// layout.
      /// </summary>
      private void Btn_KorteleRodyk_Click(object sender, RoutedEventArgs e) { m_layoutManager.CurrentLayout = m_kortLayoutName; }

      /// <summary>
      /// Only a valid card can get a layout. The template layout "kortele" must exist; when it is
      /// missing the user is warned and nothing else happens.
      /// </summary>
      private void Btn_KorteleSukurk_Click(object sender, RoutedEventArgs e)
      {
         if (m_kortData.IsValid())
         {
            ObjectId idmaketoKortele = m_layoutManager.GetLayoutId("kortele");
            if (idmaketoKortele == ObjectId.Null)
               MessageBox.Show("Brėžinyje nėra maketo \"kortele\"."+Environment.NewLine+"Uždarykite dialogą ir įkelkite maketą iš šabono", "Perspėjimas", MessageBoxButton.OK, MessageBoxImage.Warning);

            if (idmaketoKortele != ObjectId.Null)
            {
               // An empty name is built from the current text boxes, e.g. "12" and "7" give
               // "12_7".
               if (m_kortLayoutName.Length == 0)
                  m_kortLayoutName = Nom_nr.Text + "_" + Kort_nr.Text;
               m_layoutManager.CopyLayout("kortele", m_kortLayoutName);

               // The copy is looked up again by name, and the viewport set-up runs only when that
               // gives a valid id.
               m_kortLayoutId = m_layoutManager.GetLayoutId(m_kortLayoutName);
               if (m_kortLayoutId.IsValid)
               {
                  Layout lay = m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead) as Layout;
                  BlockTableRecord btr = m_acTrans.GetObject(lay.BlockTableRecordId, OpenMode.ForRead) as BlockTableRecord;

                  // The first viewport whose CustomScale is not exactly 1.0 is centred on the
                  // device's X and Y and scaled to 1/LTSCALE; the break leaves any further
                  // viewports as copied. With LTSCALE 500 the scale becomes 0.002.
                  foreach (ObjectId ent in btr)
                  {
                     if (ent.ObjectClass.DxfName == "VIEWPORT")
                     {
                        Viewport vp = m_acTrans.GetObject(ent, OpenMode.ForRead) as Viewport;
                        if (vp.CustomScale != 1.0)
                        {
                           // UpgradeOpen is needed because the viewport was opened for read; the
                           // lock is released around the change and set again afterwards.
                           vp.UpgradeOpen();
                           Point2d baze = new Point2d(m_BlkRef.Position.X, m_BlkRef.Position.Y);
                           vp.Locked = false;
                           vp.ViewCenter = baze;
                           vp.CustomScale = 1 / m_acCurDb.Ltscale;
                           vp.Locked = true;
                           break;
                        }
                     }
                  }
               }

               // After a copy the buttons take the linked-layout state: Create off with the exists
               // image, Show and Create section on.
               Resources["BtnImg_KorteleSukurt"] = BtnImg_KorteleYra;
               Btn_KorteleSukurk.IsEnabled = false;

               Resources["BtnImg_KorteleRodyk"] = BtnImg_KorteleRodyk;
               Btn_KorteleRodyk.IsEnabled = true;

               Resources["BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuvi;
               Btn_KorteleSukurtPjuvi.IsEnabled = true;
            }
         }
      }

      private void Kort_nr_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
      {
         // The layout name changes only while a nomenclature number is present and no layout is
         // linked. Without one, a changed card number leaves the old name.
         if (Nom_nr.Text.Length > 0)
         {
            if (m_kortLayoutId == ObjectId.Null)
            {
               // The name is rebuilt on every keystroke, e.g. Nom_nr "12" and card "7" give
               // "12_7"; an emptied card number gives "12_" and turns Create off.
               m_kortLayoutName = Nom_nr.Text + "_" + Kort_nr.Text;
               if (Kort_nr.Text.Length == 0)
               {
                  Resources["BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurtNeaktyvus;
                  Btn_KorteleSukurk.IsEnabled = false;
               }
               else
               {
                  // A layout with this name may already exist; its id is kept only if the user
                  // agrees to link it, and the No branch sets it back to null so later typing
                  // keeps renaming.
                  m_kortLayoutId = m_layoutManager.GetLayoutId(m_kortLayoutName);

                  if (m_kortLayoutId == ObjectId.Null)
                  {
                     Resources["BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurt;
                     Btn_KorteleSukurk.IsEnabled = true;
                  }
                  else
                  {
                     var klausimoRes = MessageBox.Show("Kortelės maketas jau yra brėžinyje.\nAr susieti šį maketą su dabartine kortele", "Klausimas", MessageBoxButton.YesNo, MessageBoxImage.Question);
                     if (klausimoRes == MessageBoxResult.Yes)
                     {
                        Resources["BtnImg_KorteleSukurt"] = BtnImg_KorteleYra;
                        Btn_KorteleSukurk.IsEnabled = false;
                        Resources["BtnImg_KorteleRodyk"] = BtnImg_KorteleRodyk;
                        Btn_KorteleRodyk.IsEnabled = true;
                        Btn_KorteleSukurtPjuvi.IsEnabled = true;
                        // On a second Yes, each attribute block in that layout is read, and every
                        // tag that is also a key of the card's Data is written through reflection
                        // into the card property of the same name.
                        var klausimoRes2 = MessageBox.Show("Perkelti kortelės maketo duomenis į kortelę?", "Klausimas", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (klausimoRes2 == MessageBoxResult.Yes) // čia bus perkelti kortelės maketo duomenys į kortelę
                        {
                           Layout lay = m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead) as Layout;
                           BlockTableRecord btr = m_acTrans.GetObject(lay.BlockTableRecordId, OpenMode.ForRead) as BlockTableRecord;
                           foreach (ObjectId ent in btr)
                           {
                              if (ent.ObjectClass.DxfName == "INSERT")
                              {
                                 BlockReference blr = m_acTrans.GetObject(ent, OpenMode.ForRead) as BlockReference;
                                 var dic_gaunu = blr.GetAllAttribRefValues(m_acTrans);
                                 foreach (string values in dic_gaunu.Keys)
                                 {
                                    if (m_kortData.Data.Keys.Contains(values))
                                    {
                                       var prop = m_kortData.m_KortType.GetProperty(values);
                                       prop.SetValue(m_kortData, dic_gaunu[values]);
                                    }
                                 }
                              }
                           }
                        }
                     }
                     else
                     {
                        m_kortLayoutId = ObjectId.Null;
                        Resources["BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurtNeaktyvus;
                        Btn_KorteleSukurk.IsEnabled = false;
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Recalculates the card with the value of chkBoxSkNuoLubu, without writing anything to the
      /// drawing.
      /// </summary>
      private void Btn_KortelePerskaiciuok_Click(object sender, RoutedEventArgs e) { m_kortData.ReCalculate(chkBoxSkNuoLubu.IsChecked); }

      /// <summary>
      /// Each context menu handler finds the control that opened its menu through the item's
      /// parent's PlacementTarget, so the menu must sit on a control of the type it casts to.
      /// StartUserInteraction hides the dialog while the user picks in the drawing.
      /// </summary>
      private void ContextMenuGetAltitudeFromBlockRefAttrRef_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.TextBox)menu.PlacementTarget;

         Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
         PromptNestedEntityOptions opt = new PromptNestedEntityOptions("\nParink bloko atributą: ");
         using (ed.StartUserInteraction(this))
         {
            // A nested pick lets the user choose an attribute inside a block directly; anything
            // that is not an ATTRIB is ignored.
            PromptNestedEntityResult rezultatas = ed.GetNestedEntity(opt);
            if (rezultatas.Status == PromptStatus.OK)
            {
               if (rezultatas.ObjectId.ObjectClass.DxfName == "ATTRIB")
               {
                  AttributeReference attRef = m_acTrans.GetObject(rezultatas.ObjectId, OpenMode.ForRead) as AttributeReference;

                  // The decimal count is taken from the attribute text itself, so a value written
                  // with two decimals is put back with two.
                  int decimalQuantity = MyFunctions.DigitsAfterDecimal(attRef.TextString);
                  string value = attRef.TextString.NumberAsStringFormString(decimalQuantity);
                  target.Text = value;
               }
            }
         }
      }

      /// <summary>
      /// Copies the picked block's insertion Z through AsString(2); the Z3 variant below differs
      /// only in using three decimals.
      /// </summary>
      private void ContextMenuGetAltitudeFromBlockRefZ2_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.TextBox)menu.PlacementTarget;

         Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
         PromptEntityOptions opt = new PromptEntityOptions("\nParink bloką: ");
         opt.SetRejectMessage("\nParink tik bloką! ");
         // Passing true accepts only exact BlockReference objects; the rejection message is shown
         // for anything else.
         opt.AddAllowedClass(typeof(BlockReference), true);
         using (ed.StartUserInteraction(this))
         {
            PromptEntityResult rezultatas = ed.GetEntity(opt);
            if (rezultatas.Status == PromptStatus.OK)
            {
               BlockReference brefRef = m_acTrans.GetObject(rezultatas.ObjectId, OpenMode.ForRead) as BlockReference;
               string value = brefRef.Position.Z.AsString(2);
               target.Text = value;
            }
         }
      }

      private void ContextMenuGetAltitudeFromBlockRefZ3_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.TextBox)menu.PlacementTarget;

         Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
         PromptEntityOptions opt = new PromptEntityOptions("\nParink bloką: ");
         opt.SetRejectMessage("\nParink tik bloką! ");
         opt.AddAllowedClass(typeof(BlockReference), true);
         using (ed.StartUserInteraction(this))
         {
            PromptEntityResult rezultatas = ed.GetEntity(opt);
            if (rezultatas.Status == PromptStatus.OK)
            {
               BlockReference brefRef = m_acTrans.GetObject(rezultatas.ObjectId, OpenMode.ForRead) as BlockReference;
               string value = brefRef.Position.Z.AsString(3);
               target.Text = value;
            }
         }
      }

      /// <summary>
      /// Fills a combo box from the DATA attribute of the picked block. The text is copied
      /// unchanged, but only when DateTime.TryParse accepts it under the current culture; otherwise
      /// the box keeps its value.
      /// </summary>
      private void ContextMenuGetDATAFromBlockRefAttrRef_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.ComboBox)menu.PlacementTarget;

         Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
         PromptEntityOptions opt = new PromptEntityOptions("\nParink bloką: ");
         opt.SetRejectMessage("\nKlaida! Parink blokus.");
         opt.AddAllowedClass(typeof(BlockReference), false);
         using (ed.StartUserInteraction(this))
         {
            PromptEntityResult rezultatas = ed.GetEntity(opt);
            if (rezultatas.Status == PromptStatus.OK)
            {
               BlockReference brefRef = m_acTrans.GetObject(rezultatas.ObjectId, OpenMode.ForRead) as BlockReference;
               AttributeReference attRef = brefRef.GetAttributeReference(m_acTrans, "DATA", OpenMode.ForRead);
               // When GetAttributeReference gives null, nothing is written.
               if (attRef != null)
               {
                  string value = attRef.TextString;
                  if (DateTime.TryParse(value, out DateTime automatinisData))
                  {
                     target.Text = value;
                  }
               }
            }
         }
      }

      /// <summary>
      /// The non-exact filter would also let DBText subclasses through, such as attribute
      /// definitions; the DxfName check on "TEXT" keeps only single-line texts.
      /// </summary>
      private void ContextMenuGetAltitudeFromText_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.TextBox)menu.PlacementTarget;

         Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
         PromptEntityOptions opt = new PromptEntityOptions("\nParink tekstą: ");
         opt.SetRejectMessage("\nParink tik vienos eilutės tekstus");
         opt.AddAllowedClass(typeof(DBText), false);
         using (ed.StartUserInteraction(this))
         {
            PromptEntityResult rezultatas = ed.GetEntity(opt);
            if (rezultatas.Status == PromptStatus.OK)
            {
               if (rezultatas.ObjectId.ObjectClass.DxfName == "TEXT")
               {
                  DBText tekstin = m_acTrans.GetObject(rezultatas.ObjectId, OpenMode.ForRead) as DBText;

                  // Same decimal rule as for attributes: the number is written back with as many
                  // decimals as the text had.
                  int decimalQuantity = MyFunctions.DigitsAfterDecimal(tekstin.TextString);
                  string value = tekstin.TextString.NumberAsStringFormString(decimalQuantity);
                  target.Text = value;
               }
            }
         }
      }

      /// <summary>
      /// The row number is the second space-separated word of the label that opened the menu, e.g.
      /// a label "Nr 3" gives 3, and it is passed to ClearCardRow as parsed.
      /// </summary>
      private void ContextMenuClearPipeData_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.Label)menu.PlacementTarget;

         string content = target.Content.ToString();
         string[] words = content.Split(' ');
         int rodykle = words[1].ToMyInteger(out _);

         m_kortData.ClearCardRow(rodykle);
      }

      private void ContextMenuDeletePipeLink_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.Label)menu.PlacementTarget;

         string content = target.Content.ToString();
         string[] words = content.Split(' ');
         // The label number counts from 1 and the slot array from 0, so label 3 addresses slot
         // index 2.
         int rodykle = words[1].ToMyInteger(out _) - 1;

         // Only a linked slot is undone: both GUIDs on the direction block are blanked, the slot
         // is cleared and the matching background is set back to transparent; an empty slot
         // changes nothing.
         var punktasDkryptim = m_TIOentity.KorteleDirPoints[rodykle];
         if (punktasDkryptim != null)
         {
            var ObjektasInsert = m_acTrans.GetObject(punktasDkryptim.ObjectId, OpenMode.ForRead) as Entity;
            ObjektasInsert.SaveLinkGuidGKTR2020(m_acTrans, "");
            ObjektasInsert.SaveDirPointPipeLinkGuidGKTR2020(m_acTrans, "");
            m_TIOentity.KorteleDirPoints[rodykle] = null;
            // Slot index 0 to 11 maps to V1B to V12B.
            switch (rodykle)
            {
               case 0: { m_kortData.V1B = MyConstants.Kortele_TransparentBackground; break; }
               case 1: { m_kortData.V2B = MyConstants.Kortele_TransparentBackground; break; }
               case 2: { m_kortData.V3B = MyConstants.Kortele_TransparentBackground; break; }
               case 3: { m_kortData.V4B = MyConstants.Kortele_TransparentBackground; break; }
               case 4: { m_kortData.V5B = MyConstants.Kortele_TransparentBackground; break; }
               case 5: { m_kortData.V6B = MyConstants.Kortele_TransparentBackground; break; }
               case 6: { m_kortData.V7B = MyConstants.Kortele_TransparentBackground; break; }
               case 7: { m_kortData.V8B = MyConstants.Kortele_TransparentBackground; break; }
               case 8: { m_kortData.V9B = MyConstants.Kortele_TransparentBackground; break; }
               case 9: { m_kortData.V10B = MyConstants.Kortele_TransparentBackground; break; }
               case 10: { m_kortData.V11B = MyConstants.Kortele_TransparentBackground; break; }
               case 11: { m_kortData.V12B = MyConstants.Kortele_TransparentBackground; break; }
            }
         }
      }

      /// <summary>
      /// Same label parsing as the clear handler; the row number goes to ReCalculateCardRowToVA
      /// unchanged.
      /// </summary>
      private void ContextMenuVvVa_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.Label)menu.PlacementTarget;

         string content = target.Content.ToString();
         string[] words = content.Split(' ');
         int rodykle = words[1].ToMyInteger(out _);

         m_kortData.ReCalculateCardRowToVA(rodykle);
      }

      /// <summary>
      /// Same label parsing; the row number goes to ReCalculateCardRowToVV unchanged.
      /// </summary>
      private void ContextMenuVaVv_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.Label)menu.PlacementTarget;

         string content = target.Content.ToString();
         string[] words = content.Split(' ');
         int rodykle = words[1].ToMyInteger(out _);

         m_kortData.ReCalculateCardRowToVV(rodykle);
      }

      /// <summary>
      /// Acts only when the label reads exactly "Dangčio:" and a cover is linked; the entity loses
      /// its cover link, the cover block's GUID is blanked and the cover background goes back to
      /// transparent.
      /// </summary>
      private void ContextMenuDeleteWellCoverLink_Click(object sender, RoutedEventArgs e)
      {
         var item = (System.Windows.Controls.MenuItem)sender;
         var menu = (System.Windows.Controls.ContextMenu)item.Parent;
         var target = (System.Windows.Controls.Label)menu.PlacementTarget;

         string content = target.Content.ToString();

         if (content == "Dangčio:" && m_TIOentity.WellCoverObjectId != ObjectId.Null)
         {
            // The cover block is opened before its id is cleared on the entity, since that id is
            // needed to open it.
            var ObjektasInsert = m_acTrans.GetObject(m_TIOentity.WellCoverObjectId, OpenMode.ForRead) as Entity;
            m_TIOentity.WellCoverObjectId = ObjectId.Null;
            m_TIOentity.HasWellCover = false;
            ObjektasInsert.SaveLinkGuidGKTR2020(m_acTrans, "");
            m_kortData.DanB = MyConstants.Kortele_TransparentBackground;
         }
      }

      /// <summary>
      /// Each click builds a new helper over the card field and saves the device's main data from
      /// it.
      /// </summary>
      private void Btn_IssaugokIrenginioDuomenis_Click(object sender, RoutedEventArgs e)
      {
         IrenginioPagrindiniaiDuomenys irenginioPagrindiniaiDuomenys = new IrenginioPagrindiniaiDuomenys(ref m_kortData);
         irenginioPagrindiniaiDuomenys.Save();
      }

      /// <summary>
      /// Each click builds a new helper over the card field and loads the device's main data into
      /// it.
      /// </summary>
      private void Btn_IkelkIrenginioDuomenis_Click(object sender, RoutedEventArgs e)
      {
         IrenginioPagrindiniaiDuomenys irenginioPagrindiniaiDuomenys = new IrenginioPagrindiniaiDuomenys(ref m_kortData);
         irenginioPagrindiniaiDuomenys.Open();
      }

      #region Copy pjuviai

      //------------------------------------------------------------------------------------------------------------
      private void Btn_SusietKryptiesTaskus_Click(object sender, RoutedEventArgs e)
      {
         // Prompt text; each linked slot number is inserted right after the "[", so the user sees
         // what has been linked, newest first.
         string kom = "\nParink krypties tašką: [] ";
         // Block name wildcard: only INSERTs whose block name ends in "55" can be picked as
         // direction points.
         string pastaba = "*55";
         TypedValue[] entitiesFilter = new TypedValue[4] {
            new TypedValue((int)DxfCode.Operator, "<AND"),
            new TypedValue((int)DxfCode.Start, "INSERT"),
            new TypedValue((int)DxfCode.BlockName, pastaba),
            new TypedValue((int)DxfCode.Operator, "AND>")
         };
         SelectionFilter filtras1 = new SelectionFilter(entitiesFilter);
         PromptSelectionOptions opt = new PromptSelectionOptions();
         opt.AllowDuplicates = false; opt.SingleOnly = true;

         // Second pick: a LWPOLYLINE or MLINE whose linetype name or layer name starts with "3".
         TypedValue[] entitiesFilter2 = new TypedValue[10] {
            new TypedValue((int)DxfCode.Operator, "<AND"),
            new TypedValue((int)DxfCode.Operator, "<OR"),
            new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
            new TypedValue((int)DxfCode.Start, "MLINE"),
            new TypedValue((int)DxfCode.Operator, "OR>"),
            new TypedValue((int)DxfCode.Operator, "<OR"),
            new TypedValue((int)DxfCode.LinetypeName, "3*"),
            new TypedValue((int)DxfCode.LayerName, "3*"),
            new TypedValue((int)DxfCode.Operator, "OR>"),
            new TypedValue((int)DxfCode.Operator, "AND>")
         };
         SelectionFilter filtras2 = new SelectionFilter(entitiesFilter2);
         PromptSelectionOptions opt2 = new PromptSelectionOptions();
         opt2.MessageForAdding = "\nParink krypties taško linijinį objektą: ";
         opt2.AllowDuplicates = false;
         opt2.SingleOnly = true;

         Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
         using (ed.StartUserInteraction(this))
         {
            // Repeats pairs of picks until either prompt ends with any status other than OK, such
            // as Esc; each pair is fully processed before the next prompt.
            while (true)
            {
               {
                  opt.MessageForAdding = kom;
                  PromptSelectionResult rezultatas = ed.GetSelection(opt, filtras1);
                  if (rezultatas.Status != PromptStatus.OK)
                  {
                     break;
                  }

                  PromptSelectionResult rezultatas2 = ed.GetSelection(opt2, filtras2);
                  if (rezultatas2.Status != PromptStatus.OK)
                  {
                     break;
                  }
                  ObjectId blockId = rezultatas.Value[0].ObjectId;
                  BlockReference obj = m_acTrans.GetObject(blockId, OpenMode.ForRead) as BlockReference;
                  var dic_gaunu = obj.GetAllAttribRefValues(m_acTrans);
                  int rodykle = 0;
                  string altitude = "";
                  string atskaita = "";

                  string medziaga = "";
                  string isor = "";
                  string vid = "";
                  string kiekis = "";

                  // All three attributes must exist; otherwise rodykle stays 0, nothing is linked,
                  // and the prompt still records a 0.
                  if (dic_gaunu.ContainsKey("Imones_nr") && dic_gaunu.ContainsKey("Altitude") && dic_gaunu.ContainsKey("Atskaita"))
                  {
                     rodykle = dic_gaunu["Imones_nr"].ToMyInteger(out _);
                     altitude = dic_gaunu["Altitude"];
                     atskaita = dic_gaunu["Atskaita"];
                  }

                  ObjectId pipeId = rezultatas2.Value[0].ObjectId;
                  SkaiTopasDataSet.TIO_Row pipeTIOrow = pipeId.GetTIOrow(m_acTrans);

                  // Slot numbers 1 to 12 are accepted and the pipe must have a TIO row; a number
                  // that is already linked has its slot replaced.
                  if (rodykle > 0 && rodykle <= 12 && pipeTIOrow != null)
                  {
                     TIOentity tobj = new TIOentity(pipeId, m_acTrans, ref m_IdPA, pipeTIOrow, false);

                     // Material, outer and inner diameter and quantity are copied only when all
                     // four keys exist; otherwise empty strings go to the card.
                     if (tobj.XDATAValueCollection.ContainsKey("Medziaga") && tobj.XDATAValueCollection.ContainsKey("Diam_isor") && tobj.XDATAValueCollection.ContainsKey("Diam_vid") && tobj.XDATAValueCollection.ContainsKey("Kiekis"))
                     {
                        medziaga = tobj.XDATAValueCollection["Medziaga"];
                        isor = tobj.XDATAValueCollection["Diam_isor"];
                        vid = tobj.XDATAValueCollection["Diam_vid"];
                        kiekis = tobj.XDATAValueCollection["Kiekis"];
                     }
                     // The pipe's own link GUID is initialised and stored in the slot, so the slot
                     // ties the card, the pipe and the direction block together.
                     tobj.InitializeLinkGUID(true);
                     string pipeLinkGuid = tobj.LinkGUID;
                     m_TIOentity.KorteleDirPoints[rodykle - 1] = new IdPointsAnnotations.DirPoint2020(blockId, m_CardGUID, pipeLinkGuid, pipeId);

                     // The direction block receives both GUIDs, which the delete-link handler
                     // blanks again.
                     obj.SaveDirPointPipeLinkGuidGKTR2020(m_acTrans, pipeLinkGuid);
                     obj.SaveLinkGuidGKTR2020(m_acTrans, m_CardGUID);
                     m_kortData.SetPipeData(rodykle, altitude, atskaita, medziaga, isor, vid, kiekis);
                  }
                  // After linking 3 and then 5 the prompt reads "...: [5 3 ] ".
                  kom = kom.Insert(25, rodykle.ToString() + " ");
               }
            }
         }
      }

      //------------------------------------------------------------------------------------------------------------
      private void Btn_SusietDangti_Click(object sender, RoutedEventArgs e)
      {
         // Only the first two characters of the device code matter; for example a code starting
         // with "36" allows blocks named 3621, 3630 and 3651.
         string code = m_code.Substring(0, 2);

         SelectionFilter selObjSewerFilter = null;
         TypedValue[] selObjSewerFilter_filter = null;

         // Prefixes 31 and 38 allow only the 51 block, 32, 33, 34 and 39 add the 21 block, and 35,
         // 36 and 37 add further names of their own; any other prefix leaves both filter variables
         // null.
         switch (code)
         {
            case "31":
            case "38":
               {
                  selObjSewerFilter_filter = new TypedValue[4] {
                     new TypedValue((int)DxfCode.Operator, "<AND"),
                     new TypedValue((int)DxfCode.Start, "INSERT"),
                     new TypedValue((int)DxfCode.BlockName, code+"51"),
                     new TypedValue((int)DxfCode.Operator, "AND>") };
                  selObjSewerFilter = new SelectionFilter(selObjSewerFilter_filter);
                  break;
               }
            case "32":
            case "33":
            case "34":
            case "39":
               {
                  selObjSewerFilter_filter = new TypedValue[7] {
                     new TypedValue((int)DxfCode.Operator, "<AND"),
                     new TypedValue((int)DxfCode.Start, "INSERT"),
                     new TypedValue((int)DxfCode.Operator, "<OR"),
                     new TypedValue((int)DxfCode.BlockName, code+"21"),
                     new TypedValue((int)DxfCode.BlockName, code+"51"),
                     new TypedValue((int)DxfCode.Operator, "OR>"),
                     new TypedValue((int)DxfCode.Operator, "AND>") };
                  selObjSewerFilter = new SelectionFilter(selObjSewerFilter_filter);
                  break;
               }
            case "35":
               {
                  selObjSewerFilter_filter = new TypedValue[9] {
                     new TypedValue((int)DxfCode.Operator, "<AND"),
                     new TypedValue((int)DxfCode.Start, "INSERT"),
                     new TypedValue((int)DxfCode.Operator, "<OR"),
                     new TypedValue((int)DxfCode.BlockName, code+"21"),
                     new TypedValue((int)DxfCode.BlockName, code+"32"),
                     new TypedValue((int)DxfCode.BlockName, code+"33"),
                     new TypedValue((int)DxfCode.BlockName, code+"51"),
                     new TypedValue((int)DxfCode.Operator, "OR>"),
                     new TypedValue((int)DxfCode.Operator, "AND>") };
                  selObjSewerFilter = new SelectionFilter(selObjSewerFilter_filter);
                  break;
               }
            case "36":
               {
                  selObjSewerFilter_filter = new TypedValue[8] {
                     new TypedValue((int)DxfCode.Operator, "<AND"),
                     new TypedValue((int)DxfCode.Start, "INSERT"),
                     new TypedValue((int)DxfCode.Operator, "<OR"),
                     new TypedValue((int)DxfCode.BlockName, code+"21"),
                     new TypedValue((int)DxfCode.BlockName, code+"30"),
                     new TypedValue((int)DxfCode.BlockName, code+"51"),
                     new TypedValue((int)DxfCode.Operator, "OR>"),
                     new TypedValue((int)DxfCode.Operator, "AND>") };
                  selObjSewerFilter = new SelectionFilter(selObjSewerFilter_filter);
                  break;
               }
            case "37":
               {
                  selObjSewerFilter_filter = new TypedValue[10] {
                     new TypedValue((int)DxfCode.Operator, "<AND"),
                     new TypedValue((int)DxfCode.Start, "INSERT"),
                     new TypedValue((int)DxfCode.Operator, "<OR"),
                     new TypedValue((int)DxfCode.BlockName, code+"21"),
                     new TypedValue((int)DxfCode.BlockName, code+"30"),
                     new TypedValue((int)DxfCode.BlockName, code+"51"),
                     new TypedValue((int)DxfCode.BlockName, code+"70"),
                     new TypedValue((int)DxfCode.BlockName, code+"71"),
                     new TypedValue((int)DxfCode.Operator, "OR>"),
                     new TypedValue((int)DxfCode.Operator, "AND>") };
                  selObjSewerFilter = new SelectionFilter(selObjSewerFilter_filter);
                  break;
               }
         }

         PromptSelectionOptions selCoverOpts = new PromptSelectionOptions();
         selCoverOpts.MessageForAdding = "\nParink įrenginio dangtį: ";
         selCoverOpts.AllowDuplicates = false;
         selCoverOpts.SingleOnly = true;

         Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
         using (ed.StartUserInteraction(this))
         {
            // One cover block is picked with the filter built above.
            PromptSelectionResult rezultatas2 = ed.GetSelection(selCoverOpts, selObjSewerFilter);
            if (rezultatas2.Status == PromptStatus.OK)
            {
               ObjectId covrblockId = rezultatas2.Value[0].ObjectId;
               BlockReference covrblock = m_acTrans.GetObject(covrblockId, OpenMode.ForRead) as BlockReference;
               var dictionar = covrblock.GetAllAttribRefValues(m_acTrans);

               // Missing Altitude or Kort_nr attributes are read as empty strings and then
               // skipped.
               string covrbaltv = ""; if (dictionar.ContainsKey("Altitude")) { covrbaltv = dictionar["Altitude"]; }

               string covr_nr = ""; if (dictionar.ContainsKey("Kort_nr")) { covr_nr = dictionar["Kort_nr"]; }

               // Altitude is copied only into an empty card field; when both exist and differ, the
               // user is warned and the card keeps its value.
               if (covrbaltv.Length > 0)
               {
                  if (m_kortData.Altitude.Length > 0)
                  {
                     if (m_kortData.Altitude != covrbaltv)
                     {
                        MessageBox.Show("Savybės „Altitude“ reikšmės nesutampa:\n  Kortelėje – " + m_kortData.Altitude + "\n  Brėžinyje – " + covrbaltv + "\nReikšmė į kortelę laikinai neįkelta!\nJeigu kortelės dialoge spausite „Gerai“, brėžinyje esanti reikšmė bus prilyginta kortelėje esančiai reikšmei, kitu atveju reikšmė į kortelę bus įkelta", "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Warning);
                     }
                  }
                  else
                  {
                     m_kortData.Altitude = covrbaltv;
                  }
               }

               // The cover's card number fills Kort_nr only when the card has none.
               if (covr_nr.Length > 0 && m_kortData.Kort_nr.Length == 0)
               {
                  m_kortData.Kort_nr = covr_nr;
               }

               // The cover is linked both ways: the block stores the card GUID and the entity
               // stores the cover id and flag; the cover background switches to the linked colour.
               covrblock.SaveLinkGuidGKTR2020(m_acTrans, m_CardGUID);
               m_TIOentity.WellCoverObjectId = covrblockId;
               m_TIOentity.HasWellCover = true;
               m_kortData.DanB = MyConstants.Kortele_PipeLinkedColor;
            }
         }
      }

      //------------------------------------------------------------------------------------------------------------
      private void Regia_Click(object sender, RoutedEventArgs e)
      {
         Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
         Editor ed = doc.Editor;
         // The centre of the current view in world coordinates decides the map position.
         ViewTableRecord view = ed.GetCurrentView();

         Point3d siduriovidurioKoord = view.ScreenCenterPointWCS();
         // The drawing's Y becomes x and its X becomes y, each truncated to an integer, e.g. a
         // centre at (500000.9, 6100000.7) gives x 6100000 and y 500000.
         int x = (int)siduriovidurioKoord.Y;
         int y = (int)siduriovidurioKoord.X;
         // The bounds keep requests to the range the warning below calls Lithuanian territory; &
         // evaluates all four comparisons, with the same result as &&.
         if (x > 5900000 & x < 6260000 & y > 200000 & y < 685000)
         {
            string url = "https://www.regia.lt/map/regia2?x=" + y + "&y=" + x + "&scale=2000&text=Inžinerinio tinklo įrenginys&sluo_ids=142,143,144,145";
            // The map address built from both values is passed to Process.Start; outside the
            // bounds only the warning with both values appears.
            Process.Start(url);
         }
         else
         {
            MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją" + Environment.NewLine + "X = " + x + Environment.NewLine + "Y = " + y, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Warning);
         }
      }

      //------------------------------------------------------------------------------------------------------------
      private bool YraPjuvis(ObjectId korteleLayoutId)
      {
         // Reports whether the card layout already holds anything in the section area. It reads
         // the layout at m_kortLayoutId, skips entities without bounds and stops at the first
         // entity whose minimum or maximum bounding corner lies inside the area.
         var map = false;

         Layout lay = m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead) as Layout;
         BlockTableRecord btr = m_acTrans.GetObject(lay.BlockTableRecordId, OpenMode.ForRead) as BlockTableRecord;
         // These four values act as minimum X, minimum Y, maximum X and maximum Y: the area runs
         // from X 4 to 89 and Y 123 to 249.
         double plotu_indikaciniai_vidurioX = 4;
         double plotu_indikaciniai_vidurioY = 123;
         double plotu_indikaciniai_plotis = 89;
         double plotu_indikaciniai_auksis = 249;
         foreach (ObjectId ent in btr)
         {
            Entity zintin = (Entity)m_acTrans.GetObject(ent, OpenMode.ForRead);
            if (zintin.Bounds.HasValue)
            {
               if (zintin.Bounds.HasValue)
               {
                  var zintpmin = zintin.Bounds.Value.MinPoint;
                  var zintpmax = zintin.Bounds.Value.MaxPoint;

                  if ((zintpmin.X >= plotu_indikaciniai_vidurioX && zintpmin.X <= plotu_indikaciniai_plotis && zintpmin.Y >= plotu_indikaciniai_vidurioY && zintpmin.Y <= plotu_indikaciniai_auksis) || (zintpmax.X >= plotu_indikaciniai_vidurioX && zintpmax.X <= plotu_indikaciniai_plotis && zintpmax.Y >= plotu_indikaciniai_vidurioY && zintpmax.Y <= plotu_indikaciniai_auksis))
                  {
                     map = true;
                     break;
                  }
               }
            }
         }

         return map;
      }

      //------------------------------------------------------------------------------------------------------------
      private void Btn_KorteleSukurtPjuvi_Click(object sender, RoutedEventArgs e)
      {
         // Draws into the linked card layout, so m_kortLayoutId has to be set; its block table
         // record is opened for write.
         Layout lay = m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead) as Layout;
         BlockTableRecord btr = m_acTrans.GetObject(lay.BlockTableRecordId, OpenMode.ForWrite) as BlockTableRecord;
         bool nekeistipjuvi = false;
         // Both anchors share X 46.75: vidurys is the centre of the plan view and vidurys2d the
         // top of the elevation, where the device Altitude sits.
         Point3d vidurys = new Point3d(46.75, 155, 0);
         Point2d vidurys2d = new Point2d(46.75, 237.5);

         // A device name ending in "sklendė" gets a fixed symbol instead of a computed section,
         // and nekeistipjuvi keeps the computed branch below from running.
         if (m_kortData.Ireng_pav.EndsWith("sklendė"))
         {
            nekeistipjuvi = true;
            // Each shape is built from offsets to vidurys2d, appended to the layout and registered
            // with the transaction before SetPropertiesToZero is applied.
            var bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-0.56, -0.2)), 0, 0, 0);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(-1.10, -0.2)), 0, 0, 0);
            bot1.AddVertexAt(2, vidurys2d.Add(new Vector2d(-1.10, 0.0)), 0, 0, 0);
            bot1.AddVertexAt(3, vidurys2d.Add(new Vector2d(1.10, 0.0)), 0, 0, 0);
            bot1.AddVertexAt(4, vidurys2d.Add(new Vector2d(1.10, -0.2)), 0, 0, 0);
            bot1.AddVertexAt(5, vidurys2d.Add(new Vector2d(-0.44, -0.2)), 0, 0, 0);
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-0.56, -0.2)), 0, 0, 0);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(-1.1, -0.2)), 0, 0, 0);
            bot1.AddVertexAt(2, vidurys2d.Add(new Vector2d(-1.1, 0)), 0, 0, 0);
            bot1.AddVertexAt(3, vidurys2d.Add(new Vector2d(-1.3, 0)), 0, 0, 0);
            bot1.AddVertexAt(4, vidurys2d.Add(new Vector2d(-1.3, -0.4)), 0, 0, 0);
            bot1.AddVertexAt(5, vidurys2d.Add(new Vector2d(-1.1, -0.4)), 0, 0, 0);
            bot1.AddVertexAt(6, vidurys2d.Add(new Vector2d(-1.1, -4.35)), 0, 0, 0);
            bot1.AddVertexAt(7, vidurys2d.Add(new Vector2d(-1.3, -4.35)), 0, 0, 0);
            bot1.AddVertexAt(8, vidurys2d.Add(new Vector2d(-1.3, -4.55)), 0, 0, 0);
            bot1.AddVertexAt(9, vidurys2d.Add(new Vector2d(1.3, -4.55)), 0, 0, 0);
            bot1.AddVertexAt(10, vidurys2d.Add(new Vector2d(1.3, -4.35)), 0, 0, 0);
            bot1.AddVertexAt(11, vidurys2d.Add(new Vector2d(1.1, -4.35)), 0, 0, 0);
            bot1.AddVertexAt(12, vidurys2d.Add(new Vector2d(1.1, -0.4)), 0, 0, 0);
            bot1.AddVertexAt(13, vidurys2d.Add(new Vector2d(1.3, -0.4)), 0, 0, 0);
            bot1.AddVertexAt(14, vidurys2d.Add(new Vector2d(1.3, 0)), 0, 0, 0);
            bot1.AddVertexAt(15, vidurys2d.Add(new Vector2d(1.1, 0)), 0, 0, 0);
            bot1.AddVertexAt(16, vidurys2d.Add(new Vector2d(1.1, -0.2)), 0, 0, 0);
            bot1.AddVertexAt(17, vidurys2d.Add(new Vector2d(0.9, -0.2)), 0, 0, 0);
            bot1.AddVertexAt(18, vidurys2d.Add(new Vector2d(0.9, -4.35)), 0, 0, 0);
            bot1.AddVertexAt(19, vidurys2d.Add(new Vector2d(-0.9, -4.35)), 0, 0, 0);
            bot1.AddVertexAt(20, vidurys2d.Add(new Vector2d(-0.9, -0.4)), 0, 0, 0);
            bot1.AddVertexAt(21, vidurys2d.Add(new Vector2d(-0.56, -0.4)), 0, 0, 0);
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-0.44, -0.4)), 0, 0, 0);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(-0.1, -0.4)), 0, 0, 0);
            bot1.AddVertexAt(2, vidurys2d.Add(new Vector2d(-0.1, -0.2)), 0, 0, 0);
            bot1.AddVertexAt(3, vidurys2d.Add(new Vector2d(-0.44, -0.2)), 0, 0, 0);
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-0.56, 0)), 0, 0, 0);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(-0.44, 0)), 0, 0, 0);
            bot1.AddVertexAt(2, vidurys2d.Add(new Vector2d(-0.44, -1.4)), 0, 0, 0);
            bot1.AddVertexAt(3, vidurys2d.Add(new Vector2d(-0.56, -1.4)), 0, 0, 0);
            bot1.Closed = true;
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-0.63, -3.06)), 0, 0, 0);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(0.63, -3.06)), 0, 0, 0);
            bot1.AddVertexAt(2, vidurys2d.Add(new Vector2d(0.63, -23.06)), 0, 0, 0);
            bot1.AddVertexAt(3, vidurys2d.Add(new Vector2d(-0.63, -23.06)), 0, 0, 0);
            bot1.Closed = true;
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-1.0, -39.46)), 0, 0, 0);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(-1.0, -37.86)), 0, 0, 0);
            bot1.AddVertexAt(2, vidurys2d.Add(new Vector2d(-0.5, -37.86)), 0, 0, 0);
            bot1.AddVertexAt(3, vidurys2d.Add(new Vector2d(-0.5, -18.06)), 0, 0, 0);
            bot1.AddVertexAt(4, vidurys2d.Add(new Vector2d(0.5, -18.06)), 0, 0, 0);
            bot1.AddVertexAt(5, vidurys2d.Add(new Vector2d(0.5, -37.86)), 0, 0, 0);
            bot1.AddVertexAt(6, vidurys2d.Add(new Vector2d(1.0, -37.86)), 0, 0, 0);
            bot1.AddVertexAt(7, vidurys2d.Add(new Vector2d(1.0, -39.46)), 0, 0, 0);
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-2.0, -39.46)), 0, 0, 0);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(-0.8, -39.46)), 0, 0, 0);
            bot1.AddVertexAt(2, vidurys2d.Add(new Vector2d(-0.8, -38.06)), 0, 0, 0);
            bot1.AddVertexAt(3, vidurys2d.Add(new Vector2d(0.8, -38.06)), 0, 0, 0);
            bot1.AddVertexAt(4, vidurys2d.Add(new Vector2d(0.8, -39.46)), 0, 0, 0);
            bot1.AddVertexAt(5, vidurys2d.Add(new Vector2d(2.0, -39.46)), 0, 0, 0);
            bot1.AddVertexAt(6, vidurys2d.Add(new Vector2d(2.0, -41.06)), 0, 0, 0);
            bot1.AddVertexAt(7, vidurys2d.Add(new Vector2d(-2.0, -41.06)), 0, 0, 0);
            bot1.Closed = true;
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(0, -38.06)), 0, 0.2, 0.2);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(0, -3.06)), 0, 0.7, 0.3);
            bot1.AddVertexAt(2, vidurys2d.Add(new Vector2d(0, -2.06)), 0, 0.3, 0.3);
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(2.0, -40.26)), 0, 0.5, 0.5);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(8.0, -40.26)), 0, 0.5, 0.5);
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            DBText dbt = new DBText();
            dbt.TextString = "1";
            dbt.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
            dbt.Height = 2.0;
            dbt.Justify = AttachmentPoint.MiddleCenter;
            dbt.AlignmentPoint = vidurys2d.Add(new Vector2d(9.5, -40.26)).ToPoint3d();
            dbt.WidthFactor = 0.8;
            btr.AppendEntity(dbt);
            m_acTrans.AddNewlyCreatedDBObject(dbt, true);
            dbt.SetPropertiesToZero();

            bot1 = new Polyline();
            bot1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-2.0, -40.26)), 0, 0.5, 0.5);
            bot1.AddVertexAt(1, vidurys2d.Add(new Vector2d(-8.0, -40.26)), 0, 0.5, 0.5);
            btr.AppendEntity(bot1);
            m_acTrans.AddNewlyCreatedDBObject(bot1, true);
            bot1.SetPropertiesToZero();

            dbt = new DBText();
            dbt.TextString = "2";
            dbt.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
            dbt.Height = 2.0;
            dbt.Justify = AttachmentPoint.MiddleCenter;
            dbt.AlignmentPoint = vidurys2d.Add(new Vector2d(-9.5, -40.26)).ToPoint3d();
            dbt.WidthFactor = 0.8;
            btr.AppendEntity(dbt);
            m_acTrans.AddNewlyCreatedDBObject(dbt, true);
            dbt.SetPropertiesToZero();

            // All four vertices are inserted at index 0, so they end up in reverse of the listed
            // order; the closed square, 5.6 wide, is the same either way.
            var txt1 = new Polyline();
            txt1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-2.8, -41.26)), 0, 0, 0);
            txt1.AddVertexAt(0, vidurys2d.Add(new Vector2d(2.8, -41.26)), 0, 0, 0);
            txt1.AddVertexAt(0, vidurys2d.Add(new Vector2d(2.8, -46.86)), 0, 0, 0);
            txt1.AddVertexAt(0, vidurys2d.Add(new Vector2d(-2.8, -46.86)), 0, 0, 0);
            txt1.Closed = true;
            btr.AppendEntity(txt1);
            m_acTrans.AddNewlyCreatedDBObject(txt1, true);
            txt1.SetPropertiesToZero();

            // The hatch is added to the database before its pattern, associativity and loop are
            // set, and the square was appended earlier, because an associative loop is built from
            // ids of boundary objects already in the database.
            var huba = new Hatch();
            btr.AppendEntity(huba);
            m_acTrans.AddNewlyCreatedDBObject(huba, true);
            huba.SetHatchPattern(HatchPatternType.PreDefined, "ANSI32");
            huba.SetPropertiesToZero();
            huba.Associative = true;
            huba.HatchStyle = HatchStyle.Normal;
            huba.PatternScale = 0.2;
            // The pattern angle is in radians; 0.2618 is about 15 degrees.
            huba.PatternAngle = 0.2618;
            ObjectIdCollection zidvir = new ObjectIdCollection();
            zidvir.Add(txt1.ObjectId);
            huba.AppendLoop(HatchLoopTypes.External, zidvir);
            huba.EvaluateHatch(true);

            Btn_KorteleSukurtPjuvi.IsEnabled = false;
            Resources["BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuviNeaktyvus;
         }

         // The computed section needs a numeric Matm_dug and runs only when the fixed symbol was
         // not drawn; when neither branch runs nothing is drawn and the button stays on.
         if (m_kortData.Matm_dug.IsNumeric() && nekeistipjuvi == false)
         {
            //------------------------------------------------------------------------------------------------------------
            var eiles = new DBObjectCollection();
            // Arrow polylines keyed by slot number; they are rotated like eiles and read again to
            // place the pipe markers in the elevation.
            var objektuDictionary = new Dictionary<int, Polyline>();
            // These flags take parse results below: the first allows the cover shapes, the second
            // the neck, and the third everything that depends on a numeric altitude.
            bool diskretizuotiCikl = false;
            bool diskretizuotiKet = false;
            bool diskretizuotiOv = false;
            bool yraDangtis = false;
            double baseX = 0;
            int pipeNr = 0;
            double maxVamzdzioY = 0;
            double pasvirimoKampas = 0;
            // Arrow length 6 and label distance 7.5, in layout units, both measured from the
            // arrow's start.
            double rodykles_y = 6;
            double rodykles_x = 7.5;

            //------------------------------------------------------------------------------------------------------------
            Dictionary<int, VamzdzioInfo> dictionaryAplinkLf = new Dictionary<int, VamzdzioInfo>(); //int: rodyklės nr.; double: a.l. brėžinyje; double: pusė vamzdžio skersmens; bool: ar VV
            //------------------------------------------------------------------------------------------------------------

            yraDangtis = m_TIOentity.HasWellCover;

            // Plan sizes are scaled by 0.02, e.g. Matm_dug 1000 gives a 20-unit circle. When
            // Matm_dan or Matm_lub cannot be read they fall back to that bottom diameter and their
            // flags are forced true, so cover and neck still depend only on their other
            // conditions.
            double diam = m_kortData.Matm_dug.ToMyDouble(out _) * 0.02;
            double diamIn = m_kortData.Matm_dan.ToMyDouble(out diskretizuotiCikl) * 0.02;
            if (!diskretizuotiCikl) { diamIn = diam; diskretizuotiCikl = true; }
            double diamOu = m_kortData.Matm_lub.ToMyDouble(out diskretizuotiKet) * 0.02;
            if (!diskretizuotiKet) { diamOu = diam; diskretizuotiKet = true; }

            double dteleba = 0;
            // Altitude is the reference level of the elevation; the third flag stays false unless
            // it is numeric, and then no pipe levels and no elevation body are drawn.
            if (m_kortData.Altitude.IsNumeric()){ dteleba = m_kortData.Altitude.ToMyDouble(out diskretizuotiOv); }           
            double radForAngle = Math.PI / 2;
            // angleStepRad is a twelfth of pi, 15 degrees, the tolerance around horizontal used to
            // choose between side and end views of a pipe.
            double angleStepRad = radForAngle / 6;

            {// Kanalizacijos šulinys
               // Plan outline of the device; it is not put in eiles, and being centred on the
               // rotation pivot it would not move anyway.
               Circle dangtis = new Circle();
               dangtis.Center = vidurys;
               dangtis.Diameter = diam;
               btr.AppendEntity(dangtis);
               m_acTrans.AddNewlyCreatedDBObject(dangtis, true);
               dangtis.SetPropertiesToZero();

               if (yraDangtis && diskretizuotiCikl)
               {
                  var baze = m_acTrans.GetObject(m_TIOentity.WellCoverObjectId, OpenMode.ForRead) as BlockReference;

                  // The cover's plan position is the world offset from device to cover times 20,
                  // e.g. an offset of 0.3 drawing units draws the dashed cover circle 6 units from
                  // the centre.
                  var vektorius = m_BlkRef.Position.GetVectorTo(baze.Position);

                  vektorius = vektorius.MultiplyBy(20);

                  var vidinio_loveliai_vidurio_taskas = vidurys.Add(vektorius);
                  var dangtisLf = new Circle();
                  dangtisLf.Center = vidinio_loveliai_vidurio_taskas;
                  dangtisLf.Diameter = diamIn;
                  btr.AppendEntity(dangtisLf);
                  m_acTrans.AddNewlyCreatedDBObject(dangtisLf, true);
                  dangtisLf.SetPropertiesToZero();

                  // DASHED2 is copied from the template before the circle uses it, since the
                  // linetype has to exist in the drawing.
                  m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, "DASHED2");
                  dangtisLf.Linetype = "DASHED2";
                  dangtisLf.LinetypeScale = 0.4;

                  // Put in eiles so it turns with the labels and then yields baseX.
                  eiles.Add(dangtisLf);
               }
               {
                  // pipeNr counts every slot, linked or not, so it always equals the 1-based slot
                  // number and matches the card's row fields.
                  foreach (var tioObj in m_TIOentity.KorteleDirPoints)
                  {
                     pipeNr++;
                     if (tioObj != null)
                     {
                        var TIOblock = m_acTrans.GetObject(tioObj.ObjectId, OpenMode.ForRead) as BlockReference;

                        // The pipe's classification code decides between an outlined pipe and a
                        // plain arrow.
                        SkaiTopasDataSet.TIO_Row pipeTIOrow = tioObj.PipeObjectId.GetTIOrow(m_acTrans);
                        string pipeCode = pipeTIOrow.Kodas;

                        var vektorius = m_BlkRef.Position.GetVectorTo(TIOblock.Position);
                        vektorius = vektorius.MultiplyBy(20);

                        // Only the direction of the scaled vector is used: the arrow starts diam/2
                        // - 1.5 from the centre, e.g. 8.5 for diam 20, runs 6 further out and gets
                        // its number 7.5 from its start.
                        Point3d vidinio_loveliai_vidurio_taskas = vidurys.Add(vektorius.MultiplyBy((diam / 2 - 1.5) / vektorius.Length));// prie/ant š/s atraminio žiedo
                        Vector3d rodykles_vektorius = vektorius.MultiplyBy(rodykles_y / vektorius.Length);
                        Vector3d rodykles_vektoriusMinimum = vektorius.MultiplyBy(rodykles_x / vektorius.Length);
                        Point3d rodykles_pagrinduTaskas = vidinio_loveliai_vidurio_taskas.Add(rodykles_vektorius);
                        Point3d rodykles_rodyklesuniuTaskas = vidinio_loveliai_vidurio_taskas.Add(rodykles_vektoriusMinimum);

                        Polyline Arrow = new Polyline();
                        Arrow.AddVertexAt(0, vidinio_loveliai_vidurio_taskas.ToPoint2d(), 0, 0, 0);
                        Arrow.AddVertexAt(1, rodykles_pagrinduTaskas.ToPoint2d(), 0, 0, 0);

                        string rKK_isor, rKK_vid, rKK_kiekis;

                        string diamshow_isor = ""; string diamshow_vid = ""; string baltv = ""; string baltv2 = "";
                        switch (pipeNr)
                        {
                           case 1: { diamshow_isor = m_kortData.Diam_i1; diamshow_vid = m_kortData.Diam_v1;  baltv = m_kortData.H_vv1; baltv2 = m_kortData.H_va1; break; };
                           // Slot 2's direction angle is stored as pasvirimoKampas; it later sets
                           // the rotation of the whole plan and stays 0 when slot 2 is empty.
                           case 2: { diamshow_isor = m_kortData.Diam_i2; diamshow_vid = m_kortData.Diam_v2; baltv = m_kortData.H_vv2; baltv2 = m_kortData.H_va2; var point1 = vidinio_loveliai_vidurio_taskas.ToPoint2d(); var point2 = rodykles_pagrinduTaskas.ToPoint2d(); var vek = point1.GetVectorTo(point2); pasvirimoKampas = vek.Angle; break; };
                           case 3: { diamshow_isor = m_kortData.Diam_i3; diamshow_vid = m_kortData.Diam_v3; baltv = m_kortData.H_vv3; baltv2 = m_kortData.H_va3; break; };
                           case 4: { diamshow_isor = m_kortData.Diam_i4; diamshow_vid = m_kortData.Diam_v4; baltv = m_kortData.H_vv4; baltv2 = m_kortData.H_va4; break; };
                           case 5: { diamshow_isor = m_kortData.Diam_i5; diamshow_vid = m_kortData.Diam_v5; baltv = m_kortData.H_vv5; baltv2 = m_kortData.H_va5; break; };
                           case 6: { diamshow_isor = m_kortData.Diam_i6; diamshow_vid = m_kortData.Diam_v6; baltv = m_kortData.H_vv6; baltv2 = m_kortData.H_va6; break; };
                           case 7: { diamshow_isor = m_kortData.Diam_i7; diamshow_vid = m_kortData.Diam_v7; baltv = m_kortData.H_vv7; baltv2 = m_kortData.H_va7; break; };
                           case 8: { diamshow_isor = m_kortData.Diam_i8; diamshow_vid = m_kortData.Diam_v8; baltv = m_kortData.H_vv8; baltv2 = m_kortData.H_va8; break; };
                           case 9: { diamshow_isor = m_kortData.Diam_i9; diamshow_vid = m_kortData.Diam_v9; baltv = m_kortData.H_vv9; baltv2 = m_kortData.H_va9; break; };
                           case 10: { diamshow_isor = m_kortData.Diam_i10; diamshow_vid = m_kortData.Diam_v10; baltv = m_kortData.H_vv10; baltv2 = m_kortData.H_va10; break; };
                           case 11: { diamshow_isor = m_kortData.Diam_i11; diamshow_vid = m_kortData.Diam_v11; baltv = m_kortData.H_vv11; baltv2 = m_kortData.H_va11; break; };
                           case 12: { diamshow_isor = m_kortData.Diam_i12; diamshow_vid = m_kortData.Diam_v12; baltv = m_kortData.H_vv12; baltv2 = m_kortData.H_va12; break; };
                        }
                        double xDiamOut = 0;
                        // The outer diameter text is split into size and quantity, and the size
                        // times 0.01 becomes the half-width, falling back to the inner size; e.g.
                        // "200" gives 2.0.
                        MyFunctions.PipeDiameterQuantity(diamshow_isor, out rKK_isor, out rKK_kiekis);
                        MyFunctions.PipeDiameterQuantity(diamshow_vid, out rKK_vid, out rKK_kiekis);

                        if (rKK_isor.IsNumeric()) { xDiamOut = rKK_isor.ToMyDouble(out _) * 0.01; }
                        else if (rKK_vid.IsNumeric()) { xDiamOut = rKK_vid.ToMyDouble(out _) * 0.01; }

                        // Each slot number occurs once per loop, so Add never meets a duplicate
                        // key.
                        dictionaryAplinkLf.Add(pipeNr, new VamzdzioInfo());
                        dictionaryAplinkLf[pipeNr].vamzdioRadiusas = xDiamOut;

                        // Codes 3601, 3604, 3701 and 3702 with a known width become an outline:
                        // the arrow is offset by plus and minus the half-width, and both offsets
                        // plus a cross line at the start are joined into one polyline. Every other
                        // pipe is a two-vertex arrow of width 0.5.
                        if ((pipeCode == "3601" || pipeCode == "3604" || pipeCode == "3701" || pipeCode == "3702") && xDiamOut > 0)
                        {
                           var myArrow1 = Arrow.GetOffsetCurves(xDiamOut); var myArrow2 = Arrow.GetOffsetCurves(-xDiamOut);
                           Entity[] myArrow = new Entity[2]; var arr1 = (Polyline)Arrow.GetOffsetCurves(xDiamOut)[0]; var arr2 = (Polyline)Arrow.GetOffsetCurves(-xDiamOut)[0]; var arr3 = new Polyline(); arr3.AddVertexAt(0, arr1.GetPoint2dAt(0), 0, 0, 0); arr3.AddVertexAt(1, arr2.GetPoint2dAt(0), 0, 0, 0); myArrow[0] = arr2; myArrow[1] = arr3; arr1.JoinEntities(myArrow); btr.AppendEntity(arr1); m_acTrans.AddNewlyCreatedDBObject(arr1, true); arr1.SetPropertiesToZero(); objektuDictionary.Add(pipeNr, arr1);
                        }
                        else
                        {
                           Arrow.SetStartWidthAt(0, 0.5); Arrow.SetEndWidthAt(0, 0.5);
                           Arrow.SetStartWidthAt(1, 0.5); Arrow.SetEndWidthAt(1, 0.5);
                           btr.AppendEntity(Arrow);
                           m_acTrans.AddNewlyCreatedDBObject(Arrow, true);
                           Arrow.SetPropertiesToZero();
                           objektuDictionary.Add(pipeNr, Arrow);
                        }

                        DBText ArrowName = new DBText();
                        ArrowName.TextString = pipeNr.ToString();
                        ArrowName.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                        ArrowName.Height = 2.0;
                        ArrowName.Justify = AttachmentPoint.MiddleCenter;
                        ArrowName.AlignmentPoint = rodykles_rodyklesuniuTaskas;
                        ArrowName.WidthFactor = 0.8;
                        btr.AppendEntity(ArrowName);
                        m_acTrans.AddNewlyCreatedDBObject(ArrowName, true);
                        ArrowName.SetPropertiesToZero();
                        // Only labels and the cover circle go into eiles; arrows are rotated
                        // separately through objektuDictionary.
                        eiles.Add(ArrowName);

                        // With a numeric altitude each pipe gets a level line: H_va is preferred
                        // and H_vv is used only when H_va is not numeric. Altitude 120.50 and H_va
                        // 118.90 give 32, so the line lies at Y 205.5 from X -9.25 to 87.75 and
                        // slot 1 is labelled "1va".
                        if (diskretizuotiOv)
                        {
                           string rments = ""; double maxY;
                           Point2d pradzia = vidurys2d.Add(new Vector2d(-56, 0));
                           if (baltv2.IsNumeric()) { maxY = (dteleba - baltv2.ToMyDouble(out _)) * 20; rments = "va"; dictionaryAplinkLf[pipeNr].yraVV = false; }
                           else if (baltv.IsNumeric()) { maxY = (dteleba - baltv.ToMyDouble(out _)) * 20; rments = "vv"; dictionaryAplinkLf[pipeNr].yraVV = true; }
                           else { maxY = 0; }

                           // A level at or above the altitude draws nothing and leaves vamzdioY at
                           // 0; maxVamzdzioY keeps the deepest level for the chamber extension
                           // below.
                           if (maxY > 0)
                           {
                              if (maxVamzdzioY < maxY) { maxVamzdzioY = maxY; }

                              Point2d maxYpoint2d = pradzia.Add(new Vector2d(0, -maxY)); Point2d maxYpoint2d2 = maxYpoint2d.Add(new Vector2d(97, 0));

                              Point2d aplinkKoord3 = vidurys2d.Add(new Vector2d(-56, -maxY));

                              // Colour 254 is assigned after SetPropertiesToZero, so that call
                              // cannot override it.
                              Line txtdbl = new Line(maxYpoint2d.ToPoint3d(), maxYpoint2d2.ToPoint3d()); btr.AppendEntity(txtdbl); m_acTrans.AddNewlyCreatedDBObject(txtdbl, true); txtdbl.SetPropertiesToZero(); txtdbl.ColorIndex = 254;

                              DBText dbText22 = new DBText();
                              dbText22.TextString = pipeNr + rments;
                              dbText22.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                              dbText22.Height = 1.5;
                              dbText22.Position = aplinkKoord3.ToPoint3d();
                              dbText22.WidthFactor = 0.8;
                              btr.AppendEntity(dbText22);
                              m_acTrans.AddNewlyCreatedDBObject(dbText22, true);
                              dbText22.SetPropertiesToZero();
                              dbText22.ColorIndex = 254;
                              dictionaryAplinkLf[pipeNr].vamzdioY = maxYpoint2d.Y;
                           }
                        }
                     }
                  }
               }

               // The rotation turns slot 2 onto the horizontal: angles from 90 to 270 degrees map
               // to pi minus the angle, others to the negative angle. Slot 2 at 30 degrees gives
               // -30 and ends along +X; at 150 degrees it gives 30 and ends along -X.
               double angle = pasvirimoKampas;
               if (angle >= radForAngle && angle <= radForAngle * 3)
               {
                  angle = Math.PI - angle;
               }
               else
               {
                  angle *= -1;
               }

               foreach (DBObject ent in eiles)
               {
                  // Exact type checks pick the handling: texts turn about vidurys and get Rotation
                  // 0 so they stay upright; the cover circle's rotated X offset from the centre
                  // becomes baseX, the cover's position in the elevation.
                  if (ent.GetType() == typeof(Polyline))
                  {
                     var PVtz = (Polyline)ent; PVtz.TransformBy(Matrix3d.Rotation(angle, new Vector3d(0, 0, 1), vidurys));
                  }
                  else if (ent.GetType() == typeof(DBText))
                  {
                     var DBTtz = (DBText)ent; DBTtz.TransformBy(Matrix3d.Rotation(angle, new Vector3d(0, 0, 1), vidurys)); DBTtz.Rotation = 0;
                  }
                  else if (ent.GetType() == typeof(Circle))
                  {
                     var Circtz = (Circle)ent; Circtz.TransformBy(Matrix3d.Rotation(angle, new Vector3d(0, 0, 1), vidurys)); baseX = Circtz.Center.X - vidurys.X;
                  }
               }

               foreach (Polyline pointsX in objektuDictionary.Values)
               {
                  // Arrows turn about the same point, so each arrow stays with its number.
                  pointsX.TransformBy(Matrix3d.Rotation(angle, new Vector3d(0, 0, 1), vidurys));
               }

               // The elevation body needs numeric H_apacia, H_virsus and altitude. Neck depth is
               // (Altitude - H_virsus) * 20 and chamber height (H_virsus - H_apacia) * 20, e.g.
               // 120, 119 and 117 give 20 and 40.
               if (m_kortData.H_apacia.IsNumeric() && diskretizuotiOv && m_kortData.H_virsus.IsNumeric())
               {
                  var d_h_apacia = m_kortData.H_apacia.ToMyDouble(out _);
                  var d_h_virsus = m_kortData.H_virsus.ToMyDouble(out _);
                  double diameterMax2 = (dteleba - d_h_virsus) * 20;
                  double diameterMax3 = (d_h_virsus - d_h_apacia) * 20;
                  var ClosedDownPoint = vidurys2d.Add(new Vector2d(baseX, 0));


                  double bkKlt = 0;
                  // With a linked cover of usable size, bkKlt 0.8 is the cover thickness below the
                  // top; otherwise it stays 0 and the neck starts at the top.
                  if (yraDangtis && diskretizuotiCikl)
                  {
                     bkKlt = 0.8;
                     Polyline dagCor = new Polyline();
                     var diam2 = diamIn / 2;
                     // Material "ket" adds a frame 2 units wider on each side and a stepped inner
                     // profile; any other material gets a plain rectangle as wide as the cover.
                     if (m_kortData.Medz_dan == "ket")
                     {
                        var diam3 = diam2 + 2;
                        dagCor.AddVertexAt(0, ClosedDownPoint.Add(new Vector2d(-diam3, 0)), 0, 0, 0); dagCor.AddVertexAt(1, ClosedDownPoint.Add(new Vector2d(diam3, 0)), 0, 0, 0); dagCor.AddVertexAt(2, ClosedDownPoint.Add(new Vector2d(diam3, -1 * bkKlt)), 0, 0, 0); dagCor.AddVertexAt(3, ClosedDownPoint.Add(new Vector2d(-diam3, -1 * bkKlt)), 0, 0, 0);
                        var dagCor2 = new Polyline(); dagCor2.AddVertexAt(0, ClosedDownPoint.Add(new Vector2d(-diam2, 0)), 0, 0, 0); dagCor2.AddVertexAt(1, ClosedDownPoint.Add(new Vector2d(diam2, 0)), 0, 0, 0); dagCor2.AddVertexAt(2, ClosedDownPoint.Add(new Vector2d(diam2, -0.5 * bkKlt)), 0, 0, 0); dagCor2.AddVertexAt(3, ClosedDownPoint.Add(new Vector2d(diam2 - 0.8, -0.5 * bkKlt)), 0, 0, 0); dagCor2.AddVertexAt(4, ClosedDownPoint.Add(new Vector2d(diam2 - 0.8, -1 * bkKlt)), 0, 0, 0); dagCor2.AddVertexAt(5, ClosedDownPoint.Add(new Vector2d(-diam2 + 0.8, -1 * bkKlt)), 0, 0, 0); dagCor2.AddVertexAt(6, ClosedDownPoint.Add(new Vector2d(-diam2 + 0.8, -0.5 * bkKlt)), 0, 0, 0); dagCor2.AddVertexAt(7, ClosedDownPoint.Add(new Vector2d(-diam2, -0.5 * bkKlt)), 0, 0, 0); dagCor2.Closed = true; btr.AppendEntity(dagCor2); m_acTrans.AddNewlyCreatedDBObject(dagCor2, true); dagCor2.SetPropertiesToZero();
                     }
                     else
                     {
                        dagCor.AddVertexAt(0, ClosedDownPoint.Add(new Vector2d(-diam2, 0)), 0, 0, 0); dagCor.AddVertexAt(1, ClosedDownPoint.Add(new Vector2d(diam2, 0)), 0, 0, 0); dagCor.AddVertexAt(2, ClosedDownPoint.Add(new Vector2d(diam2, -1 * bkKlt)), 0, 0, 0); dagCor.AddVertexAt(3, ClosedDownPoint.Add(new Vector2d(-diam2, -1 * bkKlt)), 0, 0, 0);
                     }
                     dagCor.Closed = true; btr.AppendEntity(dagCor); m_acTrans.AddNewlyCreatedDBObject(dagCor, true); dagCor.SetPropertiesToZero();
                  }
                  // The neck runs from under the cover down to the neck depth, as wide as Matm_lub
                  // or the bottom diameter.
                  if (diameterMax2 > 0 && diskretizuotiKet)
                  {
                     Polyline dal1 = new Polyline();
                     dal1.AddVertexAt(0, ClosedDownPoint.Add(new Vector2d(-1 * diamOu / 2, -1 * bkKlt)), 0, 0, 0);
                     dal1.AddVertexAt(1, ClosedDownPoint.Add(new Vector2d(diamOu / 2, -1 * bkKlt)), 0, 0, 0);
                     dal1.AddVertexAt(2, ClosedDownPoint.Add(new Vector2d(diamOu / 2, -1 * diameterMax2)), 0, 0, 0);
                     dal1.AddVertexAt(3, ClosedDownPoint.Add(new Vector2d(-1 * diamOu / 2, -1 * diameterMax2)), 0, 0, 0);
                     dal1.Closed = true;
                     btr.AppendEntity(dal1);
                     m_acTrans.AddNewlyCreatedDBObject(dal1, true);
                     dal1.SetPropertiesToZero();
                  }
                  if (diameterMax3 > 0)
                  {
                     double trys = diam / 2;
                     double diameterMax1;
                     if (diameterMax2 > 0)
                     {
                        // Chamber top: at the neck bottom when a neck exists and diam exceeds 8.6,
                        // one unit below the cover when a neck exists and diam is 8.6 or less, and
                        // right under the cover without a neck.
                        if (diam > 8.6) { diameterMax1 = -1 * diameterMax2; } else { diameterMax1 = -1 * bkKlt - 1; }
                     }
                     else { diameterMax1 = -1 * bkKlt; }
                     double diameterMax4;
                     // A pipe deeper than the chamber bottom stretches the chamber to that level,
                     // plus 1 when diam exceeds 8.6, and a dashed line marks the first bottom.
                     // With neck 20, chamber 40 and a pipe at 70, the height becomes 51, the
                     // bottom -71 and the dashed line -60.
                     if (maxVamzdzioY > diameterMax3 + diameterMax2)
                     {
                        diameterMax3 = maxVamzdzioY - diameterMax2;
                        if (diam > 8.6) { diameterMax3 = diameterMax3 + 1; }
                        var d_h_apacia2 = d_h_apacia; var diameterMax32 = (dteleba - d_h_apacia2) * 20;
                        Polyline botl = new Polyline();
                        botl.AddVertexAt(0, vidurys2d.Add(new Vector2d(-trys, -diameterMax32)), 0, 0, 0);
                        botl.AddVertexAt(1, vidurys2d.Add(new Vector2d(trys, -diameterMax32)), 0, 0, 0);
                        btr.AppendEntity(botl);
                        m_acTrans.AddNewlyCreatedDBObject(botl, true);
                        botl.SetPropertiesToZero();
                        m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, "DASHED2");
                        botl.Linetype = "DASHED2";
                        botl.LinetypeScale = 0.3;
                     }
                     diameterMax4 = -1 * (diameterMax2 + diameterMax3);
                     Polyline bot3 = new Polyline();
                     bot3.AddVertexAt(0, vidurys2d.Add(new Vector2d(-trys, diameterMax1)), 0, 0, 0);
                     bot3.AddVertexAt(1, vidurys2d.Add(new Vector2d(trys, diameterMax1)), 0, 0, 0);
                     bot3.AddVertexAt(2, vidurys2d.Add(new Vector2d(trys, diameterMax4)), 0, 0, 0);
                     bot3.AddVertexAt(3, vidurys2d.Add(new Vector2d(-trys, diameterMax4)), 0, 0, 0);
                     bot3.Closed = true;
                     btr.AppendEntity(bot3);
                     m_acTrans.AddNewlyCreatedDBObject(bot3, true);
                     bot3.SetPropertiesToZero();
                  }
               }


               // Each arrow gets a marker at its level line. A two-vertex arrow is placed at its
               // start X with radius 0.5; an outline at the midpoint of its second and third
               // vertices, with half their X distance as horizontal radius, its centre one radius
               // below the line for vv and above it for va.
               foreach (int sk in objektuDictionary.Keys)
               {
                  Polyline smth = objektuDictionary[sk];
                  double angle2 = 0.0;
                  double rodrx = 0.0;
                  double rodry = dictionaryAplinkLf[sk].vamzdioY;
                  double minRodriar = dictionaryAplinkLf[sk].vamzdioRadiusas;
                  double diss = 0.0; bool arpodvigiu = true; var rodry1 = rodry;
                  Point3d txt1 = Point3d.Origin;
                  if (smth.NumberOfVertices == 2)
                  {
                     rodrx = smth.GetPoint2dAt(0).X; Vector2d vektor1 = smth.GetPoint2dAt(0).GetVectorTo(smth.GetPoint2dAt(1)); angle2 = vektor1.Angle; arpodvigiu = false;
                  }
                  else if (smth.NumberOfVertices == 4)
                  {
                     var vid = smth.GetPoint2dAt(1); var dok = smth.GetPoint2dAt(2); var vektor1 = vid.GetVectorTo(smth.GetPoint2dAt(0)); angle2 = vektor1.Angle;
                     rodrx = vid.Add(vid.GetVectorTo(dok).MultiplyBy(.50)).X; arpodvigiu = true; diss = Math.Abs(vid.X - dok.X) / 2;
                  }
                  if (arpodvigiu == true)
                  {
                     if (dictionaryAplinkLf[sk].yraVV)
                     {
                        rodry1 = rodry - minRodriar;
                     }
                     else
                     {
                        rodry1 = rodry + minRodriar;
                     }
                  }
                  else { minRodriar = 0.5; }

                  // A pipe more than 15 degrees away from horizontal in the plan crosses the
                  // section and becomes a full ellipse (start and end angle 0) with vertical
                  // radius r and ratio diss / r, or ratio 1 when diss is 0.
                  if ((angle2 >= angleStepRad && angle2 <= Math.PI - angleStepRad) || (angle2 >= angleStepRad + Math.PI && angle2 <= Math.PI * 2 - angleStepRad))
                  {
                     Point3d bazinisTaskas = new Point3d(rodrx, rodry1, 0); txt1 = bazinisTaskas;
                     Vector3d normalVector = Vector3d.ZAxis;
                     Vector3d majorAxis = minRodriar * Vector3d.YAxis;
                     double ratio = 1;
                     if (diss > 0)
                     {
                        ratio = diss / minRodriar;
                     }
                     double startAngle = 0.0;
                     double endAngle = 0.0;
                     Ellipse ellipse = new Ellipse(bazinisTaskas, normalVector, majorAxis, ratio, startAngle, endAngle);
                     btr.AppendEntity(ellipse);
                     m_acTrans.AddNewlyCreatedDBObject(ellipse, true);
                     ellipse.SetPropertiesToZero();
                  }
                  else
                  {
                     // A pipe near horizontal is drawn lying in the section, towards the left when
                     // its X is left of the centre and otherwise to the right: outlines as a
                     // 6-long strip two radii high, plain arrows as a 0.5-wide line, with the
                     // number 7.5 out.
                     var toX = 0.0; var toY = 0.0; var txt12 = 0.0; var txt13 = 0.0;
                     if (vidurys.X > rodrx) { toX = -1 * rodykles_y; txt12 = -1 * rodykles_x; } else { toX = rodykles_y; txt12 = rodykles_x; }

                     if (arpodvigiu == true)
                     {
                        if (dictionaryAplinkLf[sk].yraVV) { toY = -1 * (minRodriar * 2); txt13 = -1 * (minRodriar); } else { toY = minRodriar * 2; txt13 = minRodriar; }

                        Point2d gaukittas = new Point2d(rodrx + toX, rodry + toY);
                        Point2d gaukittas2 = new Point2d(rodrx, rodry + toY);
                        Point2d gaukittas3 = new Point2d(rodrx, rodry);
                        Point2d gaukittas4 = new Point2d(rodrx + toX, rodry);
                        Polyline gaukittasn = new Polyline();
                        gaukittasn.AddVertexAt(0, gaukittas, 0, 0, 0);
                        gaukittasn.AddVertexAt(1, gaukittas2, 0, 0, 0);
                        gaukittasn.AddVertexAt(2, gaukittas3, 0, 0, 0);
                        gaukittasn.AddVertexAt(3, gaukittas4, 0, 0, 0);
                        btr.AppendEntity(gaukittasn);
                        m_acTrans.AddNewlyCreatedDBObject(gaukittasn, true);
                        gaukittasn.SetPropertiesToZero();
                     }
                     else
                     {
                        Point2d gaukittas = new Point2d(rodrx, rodry);
                        Point2d gaukittas2 = new Point2d(rodrx + toX, rodry);
                        Polyline gaukittasn = new Polyline();
                        gaukittasn.AddVertexAt(0, gaukittas, 0, 0.5, 0.5);
                        gaukittasn.AddVertexAt(1, gaukittas2, 0, 0.5, 0.5);
                        btr.AppendEntity(gaukittasn);
                        m_acTrans.AddNewlyCreatedDBObject(gaukittasn, true);
                        gaukittasn.SetPropertiesToZero();
                     }


                     txt1 = new Point3d(rodrx + txt12, rodry + txt13, 0);
                  }
                  // The slot number is written at the marker centre or beside the strip.
                  DBText dbText22 = new DBText();
                  dbText22.TextString = sk.ToString();
                  dbText22.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                  dbText22.Height = 2.0;
                  dbText22.Justify = AttachmentPoint.MiddleCenter;
                  dbText22.AlignmentPoint = txt1;
                  dbText22.WidthFactor = 0.8;
                  btr.AppendEntity(dbText22);
                  m_acTrans.AddNewlyCreatedDBObject(dbText22, true);
                  dbText22.SetPropertiesToZero();
               }
            }
            //------------------------------------------------------------------------------------------------------------
            Btn_KorteleSukurtPjuvi.IsEnabled = false;
            // The button is turned off only after a computed section has been drawn.
            Resources["BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuviNeaktyvus;
         }
      }

      //------------------------------------------------------------------------------------------------------------
      private void Btn_IkelkObjektoDuomenis_Click(object sender, RoutedEventArgs e) { m_irenginioObjektoDuomenys.Open(); }

      //------------------------------------------------------------------------------------------------------------
      private void Btn_IkelkObjektoDuomenisIsVeiklosAtaskaitosDuomenu_Click(object sender, RoutedEventArgs e)
      {
         // Reads the report list stored under SKAITOP2_ATASKAITA; it counts as present only with
         // more than 24 entries, so index 24 exists.
         List<string> dataFromNOD = m_acCurDb.ReadDataFromNOD(m_acTrans, "SKAITOP2_ATASKAITA");
         bool ataskaitaDataFromNODexists = false;
         if (dataFromNOD.Count > 24)
         {
            ataskaitaDataFromNODexists = true;
         }

         int counter = 0;
         // Only the first three specialists are used; each gets a qualification number and name,
         // and with report data all three get the same entry 24.
         foreach (var item in MyCommands.MyActivityDetails.Specialistai)
         {
            counter++;
            switch (counter)
            {
               case 1:
                  {
                     m_kortData.Kv_paz1 = item.KvalPazNr;
                     m_kortData.VP1 = item.VardasPavarde;
                     if (ataskaitaDataFromNODexists)
                     {
                        m_kortData.Data1 = dataFromNOD[24];
                     }
                     break;
                  }

               case 2:
                  {
                     m_kortData.Kv_paz2 = item.KvalPazNr;
                     m_kortData.VP2 = item.VardasPavarde;
                     if (ataskaitaDataFromNODexists)
                     {
                        m_kortData.Data2 = dataFromNOD[24];
                     }
                     break;
                  }

               case 3:
                  {
                     m_kortData.Kv_paz3 = item.KvalPazNr;
                     m_kortData.VP3 = item.VardasPavarde;
                     if (ataskaitaDataFromNODexists)
                     {
                        m_kortData.Data3 = dataFromNOD[24];
                     }
                     break;
                  }
            }
         }

         if (ataskaitaDataFromNODexists)
         {
            // Entry 11 goes to Adresas; entry 10 is split with 30 as the chunk size, and the first
            // three pieces fill Objektas1 to Objektas3 while any further piece is dropped.
            m_kortData.Adresas = dataFromNOD[11];
            string str = dataFromNOD[10];
            List<string> ret = str.SplitByChunkSize(30);
            counter = -1;
            foreach (var item in ret)
            {
               counter++;
               switch (counter)
               {
                  case 0:
                     {
                        m_kortData.Objektas1 = ret[counter];
                        break;
                     }

                  case 1:
                     {
                        m_kortData.Objektas2 = ret[counter];
                        break;
                     }

                  case 2:
                     {
                        m_kortData.Objektas3 = ret[counter];
                        break;
                     }
               }
            }
         }
      }
      #endregion pjuviai

      #region irenginio duomenys

      private void Window_Activated(object sender, EventArgs e)
      {
         // Each activation moves the window to the saved position and each deactivation stores the
         // current one, so the last position comes back when the window is activated again after a
         // pick.
         Left = Properties.Settings.Default.DlgKortele_Left;
         Top = Properties.Settings.Default.DlgKortele_Top;
      }

      private void Window_Deactivated(object sender, EventArgs e)
      {
         Properties.Settings.Default.DlgKortele_Left = Left;
         Properties.Settings.Default.DlgKortele_Top = Top;
      }

      private void Btn_IkelkPastabas_Click(object sender, RoutedEventArgs e)
      {
         // Notes are loaded through the object data helper created in the constructor.
         m_irenginioObjektoDuomenys.IkeltPastabas();
      }
      #endregion irenginio duomenys
   }
}
