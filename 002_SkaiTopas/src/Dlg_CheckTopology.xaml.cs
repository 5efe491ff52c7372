/*
 * Shows topology rule errors in a tree and lets the user locate them in the active BricsCAD
 * drawing. The constructor wraps the given TopologiesGroup array in a TopologiesMainViewModel and
 * sets it as the DataContext, so the tree is filled through binding. Releasing the left mouse
 * button on a rule-error item selects and zooms to its ErrorMarker objects; releasing the right
 * button selects and zooms to its BadObjects. Both handlers recolour the item, lock the document,
 * replace the implied selection, union the entities' extents in a transaction, pad the result and
 * call MyExtensions.Zoom. The window position is stored in and restored from Properties.Settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


using Teigha.Runtime;
using Teigha.Geometry;
using Teigha.DatabaseServices;
using Teigha.Colors;

using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Bricscad.Runtime;
using Bricscad.PlottingServices;
using BricscadApp = Bricscad.ApplicationServices.Application;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_CheckTopology.xaml
    /// </summary>
    public partial class Dlg_CheckTopology : Window
    {
        /// <summary>
        /// Holds the array passed to the constructor. The view model set as DataContext is built
        /// from it.
        /// </summary>
        private TopologiesGroup[] m_topologiesGroups;
        /// <summary>
        /// Zoom padding in drawing units, taken off the minimum corner and added to the maximum
        /// corner. This widens the frame by 3 on each side in X and Y.
        /// </summary>
        Vector3d zoomExtentsIncreaseDistance = new Vector3d(3, 3, 0);

        public Dlg_CheckTopology(TopologiesGroup[] topologiesGroups)
        {
            InitializeComponent();

            // The logo is loaded from this assembly's Resources/logo.ico through a pack URI and
            // stored under the window resource key Logo. UriSource has to be set between BeginInit
            // and EndInit.
            BitmapImage LogoImage = new BitmapImage();
            LogoImage.BeginInit();
            LogoImage.UriSource = new Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico");
            LogoImage.EndInit();
            this.Resources["Logo"] = LogoImage;

            m_topologiesGroups = topologiesGroups;

            // The view model is built once here, so what the tree shows depends on the array as it
            // is when the dialog is created.
            TopologiesMainViewModel vm = new TopologiesMainViewModel(m_topologiesGroups);

            this.DataContext = vm;
        }

        /// <summary>
        /// Closes the dialog without changing the drawing.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Atnaujinti_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Left-button handler. It recolours the clicked rule-error item, then makes the rule's
        /// ErrorMarker ids the editor's implied selection and zooms to their combined extents plus
        /// padding.
        /// </summary>
        private void TreeViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem dataGrid = (TreeViewItem)sender;

            // Any header that is not a TopologyRuleErrorViewModel yields null, and the handler
            // then does nothing.
            TopologyRuleErrorViewModel ruleError = dataGrid.Header as TopologyRuleErrorViewModel;

            if (ruleError != null)
            {
                // Pažymėti suklaidintą eilutę
                ruleError.BackgroundColor = new SolidColorBrush(Colors.LightBlue);

                // The underlying rule error supplies both id collections, ErrorMarker and
                // BadObjects, that the two mouse handlers use.
                TopologyRuleError rule = ruleError.RuleError;

                // With no error markers, the item is only recoloured.
                if (rule.ErrorMarker.Count > 0)
                {
                    // Pažymėti objektus kuriuose klaida plane
                    Document doc = BricscadApp.DocumentManager.MdiActiveDocument;
                    Teigha.DatabaseServices.Database db = doc.Database;
                    Editor ed = doc.Editor;

                    // The document lock covers selecting, reading and zooming, and the using block
                    // releases it even after a caught exception.
                    using (doc.LockDocument())
                    {
                        try
                        {
                            // Empties the implied selection before assigning the new set.
                            ed.SetImpliedSelection(new ObjectId[0]);

                            // Copies the ids into an array for SetImpliedSelection. The j counter
                            // starts at -1 so the first id goes to index 0.
                            ObjectId[] objectIds = new ObjectId[rule.ErrorMarker.Count];
                            int j = -1;
                            foreach (ObjectId objectId in rule.ErrorMarker)
                            {
                                ++j;
                                objectIds[j] = objectId;
                            }
                            ed.SetImpliedSelection(objectIds);

                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                // Unions the XY extents of the entities. For example, (1,1)-(4,2)
                                // and (3,-1)-(6,5) give min (1,-1) and max (6,5).
                                Point3d minPoint = Point3d.Origin;
                                Point3d maxPoint = Point3d.Origin;

                                for (int ic = 0; ic < objectIds.Length; ic++)
                                {
                                    // If an id is not an Entity, or the entity has no extents, an
                                    // exception is thrown. It is reported below, and the
                                    // transaction ends without a commit.
                                    Entity ent = (Entity)tr.GetObject(objectIds[ic], OpenMode.ForRead);
                                    Extents3d ext = ent.GeometricExtents;

                                    Point3d newMinPoint = ext.MinPoint;
                                    Point3d newMaxPoint = ext.MaxPoint;

                                    // The first entity seeds both corners with its full extents.
                                    // Later entities only push X or Y outward and set Z to 0 when
                                    // they do.
                                    if (ic == 0)
                                    {
                                        minPoint = newMinPoint;
                                        maxPoint = newMaxPoint;
                                    }

                                    if (minPoint.X > newMinPoint.X)
                                        minPoint = new Point3d(newMinPoint.X, minPoint.Y, 0);

                                    if (minPoint.Y > newMinPoint.Y)
                                        minPoint = new Point3d(minPoint.X, newMinPoint.Y, 0);

                                    if (maxPoint.X < newMaxPoint.X)
                                        maxPoint = new Point3d(newMaxPoint.X, maxPoint.Y, 0);

                                    if (maxPoint.Y < newMaxPoint.Y)
                                        maxPoint = new Point3d(maxPoint.X, newMaxPoint.Y, 0);
                                }

                                // Padidiname kad matytusi plane daugiau duomenų
                                maxPoint = maxPoint.Add(zoomExtentsIncreaseDistance);
                                // Continuing the example, padding by 3 turns (1,-1)-(6,5) into the
                                // frame (-2,-4)-(9,8).
                                minPoint = minPoint.Subtract(zoomExtentsIncreaseDistance);

                                Extents3d extents3DFrame = new Extents3d(minPoint, maxPoint);
                                // Zooms the editor to the padded frame inside the lock and
                                // transaction.
                                MyExtensions.Zoom(ed, extents3DFrame);

                                tr.Commit();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Errors are shown with their message. A selection already set before
                            // the failure remains.
                            MessageBox.Show("Klaida: " + ex.Message, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Right-button handler. It runs the same recolour, select and zoom steps as the
        /// left-button handler, but on the rule's BadObjects.
        /// </summary>
        private void TreeViewItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem dataGrid = (TreeViewItem)sender;

            TopologyRuleErrorViewModel ruleError = dataGrid.Header as TopologyRuleErrorViewModel;

            if (ruleError != null)
            {
                // Pažymėti suklaidintą eilutę
                ruleError.BackgroundColor = new SolidColorBrush(Colors.LightBlue);

                TopologyRuleError rule = ruleError.RuleError;

                // Whether anything is selected still depends on ErrorMarker being non-empty, even
                // though the ids used below come from BadObjects.
                if (rule.ErrorMarker.Count > 0)
                {
                    // Pažymėti objektus kuriuose klaida plane
                    Document doc = BricscadApp.DocumentManager.MdiActiveDocument;
                    Teigha.DatabaseServices.Database db = doc.Database;
                    Editor ed = doc.Editor;

                    using (doc.LockDocument())
                    {
                        try
                        {
                            ed.SetImpliedSelection(new ObjectId[0]);

                            // The array is sized from BadObjects. If BadObjects is empty, the loop
                            // below never runs and the frame is the origin padded to
                            // (-3,-3)-(3,3).
                            ObjectId[] objectIds = new ObjectId[rule.BadObjects.Count];
                            int j = -1;
                            foreach (ObjectId objectId in rule.BadObjects)
                            {
                                ++j;
                                objectIds[j] = objectId;
                            }
                            ed.SetImpliedSelection(objectIds);

                            ed.SetImpliedSelection(objectIds);

                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                Point3d minPoint = Point3d.Origin;
                                Point3d maxPoint = Point3d.Origin;

                                // Builds the same XY union as the left-button handler, seeded by
                                // the first bad object's extents.
                                for (int ic = 0; ic < objectIds.Length; ic++)
                                {
                                    // Non-entity ids, or entities without extents, throw an
                                    // exception that the catch below reports.
                                    Entity ent = (Entity)tr.GetObject(objectIds[ic], OpenMode.ForRead);
                                    Extents3d ext = ent.GeometricExtents;

                                    Point3d newMinPoint = ext.MinPoint;
                                    Point3d newMaxPoint = ext.MaxPoint;

                                    if (ic == 0)
                                    {
                                        minPoint = newMinPoint;
                                        maxPoint = newMaxPoint;
                                    }

                                    if (minPoint.X > newMinPoint.X)
                                        minPoint = new Point3d(newMinPoint.X, minPoint.Y, 0);

                                    if (minPoint.Y > newMinPoint.Y)
                                        minPoint = new Point3d(minPoint.X, newMinPoint.Y, 0);

                                    if (maxPoint.X < newMaxPoint.X)
                                        maxPoint = new Point3d(newMaxPoint.X, maxPoint.Y, 0);

                                    if (maxPoint.Y < newMaxPoint.Y)
                                        maxPoint = new Point3d(maxPoint.X, newMaxPoint.Y, 0);
                                }

                                // Padidiname kad matytusi plane daugiau duomenų
                                maxPoint = maxPoint.Add(zoomExtentsIncreaseDistance);
                                minPoint = minPoint.Subtract(zoomExtentsIncreaseDistance);

                                Extents3d extents3DFrame = new Extents3d(minPoint, maxPoint);
                                // Zooms to the padded union of the bad objects' extents.
                                MyExtensions.Zoom(ed, extents3DFrame);

                                tr.Commit();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Failures are reported in a message box, and the selection set
                            // earlier is kept.
                            MessageBox.Show("Klaida: " + ex.Message, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the window back to the stored position every time it is activated.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // Užrašytoje pozicijoje
            this.Left = Properties.Settings.Default.DlgTopology_Left;
            this.Top = Properties.Settings.Default.DlgTopology_Top;
        }

        /// <summary>
        /// Saves the current position to the in-memory settings when the window loses focus.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Įrašoma į nustatymus
            Properties.Settings.Default.DlgTopology_Left = this.Left;
            Properties.Settings.Default.DlgTopology_Top = this.Top;
        }
    }
}
