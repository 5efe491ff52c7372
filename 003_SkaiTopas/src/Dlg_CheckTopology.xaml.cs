/*
 * Shows topology check errors in a WPF tree and lets the user inspect them in the drawing. The
 * constructor wraps the given TopologiesGroup array in a TopologiesMainViewModel that becomes the
 * DataContext, so the tree's items come from that view model. A left-button click on an error node
 * selects that error's ErrorMarker objects and zooms to them, while a right-button click selects
 * its BadObjects and zooms to those. Both handlers first colour the node light blue and then
 * compute the same padded bounding-box zoom. The window position is kept in application settings,
 * read on activation and written on deactivation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_CheckTopology.xaml
    /// </summary>
    public partial class Dlg_CheckTopology : Window
    {
        /// <summary>
        /// Holds the groups passed to the constructor; the view model is built from this same
        /// array.
        /// </summary>
        private TopologiesGroup[] m_topologiesGroups;
        /// <summary>
        /// Padding added on every side of the zoom box, in drawing units: 3 in X and Y and 0 in Z.
        /// </summary>
        private Vector3d zoomExtentsIncreaseDistance = new Vector3d(3, 3, 0);
        public Dlg_CheckTopology(TopologiesGroup[] topologiesGroups)
        {
            InitializeComponent();
            // Loads the icon from the plugin assembly's resources through a pack URI built from
            // the assembly name, and exposes it to the XAML as the Logo resource.
            BitmapImage bi = new BitmapImage(new Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            Resources["Logo"] = bi;
            m_topologiesGroups = topologiesGroups;
            // The tree binds to this view model; the code-behind reaches individual errors only
            // through each TreeViewItem's Header.
            TopologiesMainViewModel viewModel = new TopologiesMainViewModel(m_topologiesGroups);
            this.DataContext = viewModel;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog and returns no result to the caller.
            this.Close();
        }

        private void Atnaujinti_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Paspaudziant ant nurodyto klaidos objekto, pažymi jį naudojant: Zoom extents
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            // Only nodes whose Header is a TopologyRuleErrorViewModel react; for any other header
            // the cast gives null and the click is ignored.
            TopologyRuleErrorViewModel itemViewModel = item.Header as TopologyRuleErrorViewModel;
            
            if (itemViewModel != null)
            {
                // Recolours the node before anything else, so it is marked as visited even when
                // the error has no markers or the zoom fails.
                itemViewModel.BackgroundColor = System.Windows.Media.Brushes.LightBlue;
                TopologyRuleError error = itemViewModel.RuleError;
                // Only errors that have marker objects lead to a selection and a zoom.
                if (error.ErrorMarker.Count > 0)
                {
                    Document doc = Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;
                    Editor ed = doc.Editor;
                    // The active document is locked because the window acts on the drawing from
                    // outside a command.
                    using (doc.LockDocument())
                    {
                        try
                        {
                            // Clears the current selection first so the objects of a previously
                            // clicked error are no longer selected.
                            ed.SetImpliedSelection(new ObjectId[] { });

                            // Copies the marker IDs into an array for SetImpliedSelection and the
                            // extents loop.
                            ObjectId[] ids = new ObjectId[error.ErrorMarker.Count];
                            int i = -1;
                            foreach (ObjectId id in error.ErrorMarker)
                            {
                                i++;
                                ids[i] = id;
                            }
                            ed.SetImpliedSelection(ids);

                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                Point3d minumumPoints = Point3d.Origin;
                                Point3d maximumPoints = Point3d.Origin;
                                // Grows a 2D bounding box over the marker entities: the first
                                // seeds it and each later one widens X and Y separately. For
                                // example, one marker spanning (1,2)-(1,2) gives that box, and the
                                // padding turns it into (-2,-1)-(4,5).
                                for (int InOutNr = 0; InOutNr < ids.Length; InOutNr++)
                                {
                                    Entity entity = (Entity)tr.GetObject(ids[InOutNr], OpenMode.ForRead);
                                    Extents3d ext = entity.GeometricExtents;
                                    Point3d min = ext.MinPoint;
                                    Point3d max = ext.MaxPoint;
                                    if (InOutNr == 0)
                                    {
                                        minumumPoints = min;
                                        maximumPoints = max;
                                    }
                                    if (minumumPoints.X > min.X)
                                    {
                                        minumumPoints = new Point3d(min.X, minumumPoints.Y, 0);

                                    }
                                    if (minumumPoints.Y > min.Y)
                                    {
                                        minumumPoints = new Point3d(minumumPoints.X, min.Y, 0);
                                    }
                                    if (maximumPoints.X < max.X)
                                    {
                                        maximumPoints = new Point3d(max.X, maximumPoints.Y, 0);
                                    }
                                    if (maximumPoints.Y < max.Y)
                                    {
                                        maximumPoints = new Point3d(maximumPoints.X, max.Y, 0);
                                    }
                                }
                                // Pads the box by zoomExtentsIncreaseDistance so the markers are
                                // not drawn at the very edge of the view.
                                maximumPoints = maximumPoints.Add(zoomExtentsIncreaseDistance);
                                minumumPoints = minumumPoints.Subtract(zoomExtentsIncreaseDistance);
                                Extents3d newExtents = new Extents3d(minumumPoints, maximumPoints);
                                // Zooms the current view to the padded box; the transaction only
                                // reads, and Commit closes it.
                                ed.Zoom(newExtents);
                                tr.Commit();
                            }
                        }
                        catch (System.Exception exc)
                        {
                            // Any failure, such as an ID whose object is not an Entity, is shown
                            // in an error box instead of reaching the CAD host.
                            MessageBox.Show("Klaida: " + exc.Message, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paspaudziant dešiniuoju klavišu ant nurodyto klaidos objekto, pažymi klaidingus objektus ir juos priartina
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            TopologyRuleErrorViewModel itemViewModel = item.Header as TopologyRuleErrorViewModel;

            if (itemViewModel != null)
            {
                // Recolours the node in the same way as a left click, before any drawing work is
                // done.
                itemViewModel.BackgroundColor = System.Windows.Media.Brushes.LightBlue;
                TopologyRuleError error = itemViewModel.RuleError;
                if (error.ErrorMarker.Count > 0)
                {
                    Document doc = Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;
                    Editor ed = doc.Editor;
                    using (doc.LockDocument())
                    {
                        try
                        {
                            // Clears the current selection before the error's objects are
                            // selected.
                            ed.SetImpliedSelection(new ObjectId[] { });

                            // The right-click path selects and zooms to the error's BadObjects
                            // rather than its marker objects.
                            ObjectId[] ids = new ObjectId[error.BadObjects.Count];
                            int i = -1;
                            foreach (ObjectId id in error.BadObjects)
                            {
                                i++;
                                ids[i] = id;
                            }
                            ed.SetImpliedSelection(ids);
                            ed.SetImpliedSelection(ids);

                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                Point3d minumumPoints = Point3d.Origin;
                                Point3d maximumPoints = Point3d.Origin;
                                // Builds the same padded X/Y bounding box as the left-click
                                // handler, this time over the bad objects.
                                for (int InOutNr = 0; InOutNr < ids.Length; InOutNr++)
                                {
                                    Entity entity = (Entity)tr.GetObject(ids[InOutNr], OpenMode.ForRead);
                                    Extents3d ext = entity.GeometricExtents;
                                    Point3d min = ext.MinPoint;
                                    Point3d max = ext.MaxPoint;
                                    if (InOutNr == 0)
                                    {
                                        minumumPoints = min;
                                        maximumPoints = max;
                                    }
                                    if (minumumPoints.X > min.X)
                                    {
                                        minumumPoints = new Point3d(min.X, minumumPoints.Y, 0);

                                    }
                                    if (minumumPoints.Y > min.Y)
                                    {
                                        minumumPoints = new Point3d(minumumPoints.X, min.Y, 0);
                                    }
                                    if (maximumPoints.X < max.X)
                                    {
                                        maximumPoints = new Point3d(max.X, maximumPoints.Y, 0);
                                    }
                                    if (maximumPoints.Y < max.Y)
                                    {
                                        maximumPoints = new Point3d(maximumPoints.X, max.Y, 0);
                                    }
                                }
                                maximumPoints = maximumPoints.Add(zoomExtentsIncreaseDistance);
                                minumumPoints = minumumPoints.Subtract(zoomExtentsIncreaseDistance);
                                Extents3d newExtents = new Extents3d(minumumPoints, maximumPoints);
                                ed.Zoom(newExtents);
                                tr.Commit();
                            }
                        }
                        catch (System.Exception exc)
                        {
                            MessageBox.Show("Klaida: " + exc.Message, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Restores the saved position every time the window is activated.
            Left = SkaiTopas.Properties.Settings.Default.DlgTopology_Left;
            Top = SkaiTopas.Properties.Settings.Default.DlgTopology_Top;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Stores the current position in the settings whenever the window loses activation,
            // ready for the next activation.
            SkaiTopas.Properties.Settings.Default.DlgTopology_Left = Left;
            SkaiTopas.Properties.Settings.Default.DlgTopology_Top = Top;
        }

    }
}
