/*
 * Shows topology check results as a tree through a view model and lets the user locate the drawing
 * objects behind each rule error. The constructor stores the groups and sets a
 * TopologiesMainViewModel built from them as the DataContext. Releasing the left mouse button on a
 * rule-error node selects and zooms to that error's ErrorMarker objects. Releasing the right
 * button selects and zooms to its BadObjects. Both handlers mark the node light blue, lock the
 * active document, replace the current selection and zoom to the combined extents widened by 3
 * units. The window position is saved to and restored from application settings the same way as in
 * the data check dialog.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Media.Imaging;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_CheckTopology.xaml
    /// </summary>
    public partial class Dlg_CheckTopology : Window
    {
        /// <summary>
        /// Margin added to the maximum corner and subtracted from the minimum corner of the zoom
        /// box.
        /// </summary>
        private Vector3d zoomExtentsIncreaseDistance = new Vector3d(3.0, 3.0, 0.0);
        /// <summary>
        /// Kept after construction alongside the view model built from the same array.
        /// </summary>
        private TopologiesGroup[] m_topologiesGroups;
        public Dlg_CheckTopology(TopologiesGroup[] topologiesGroups)
        {
            InitializeComponent();

            BitmapImage Logo = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            Resources["Logo"] = Logo;

            m_topologiesGroups = topologiesGroups;
            TopologiesMainViewModel TopologiesViewModel = new TopologiesMainViewModel(m_topologiesGroups);
            DataContext = TopologiesViewModel;
        }

        /// <summary>
        /// Closing the window ends the dialog. No result value is set here.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Atnaujinti_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TreeViewItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var SenderControl = (TreeViewItem)sender;
            // Tree nodes whose header is not a rule-error view model, such as group nodes, produce
            // null here and are ignored.
            var topologyRuleErrorViewModel = SenderControl.Header as TopologyRuleErrorViewModel;
            if (!(topologyRuleErrorViewModel is null))
            {
                // Marks the node as visited. Whether the color is shown depends on the view model
                // notifying its binding.
                topologyRuleErrorViewModel.BackgroundColor = Brushes.LightBlue;
                TopologyRuleError ruleError = topologyRuleErrorViewModel.RuleError;
                // Errors without marker objects are only recolored, with no selection or zoom.
                if (ruleError.ErrorMarker.Count > 0)
                {
                    Document doc = Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;
                    Editor ed = doc.Editor;
                    using (doc.LockDocument())
                    {
                        try
                        {
                            // Clears any existing pickfirst selection before the marker ids are
                            // set, so only this error's markers end up selected.
                            ed.SetImpliedSelection(new ObjectId[0]);
                            // Copies the ObjectIdCollection into the array form that
                            // SetImpliedSelection and the extents loop use.
                            ObjectId[] ms_arr = new ObjectId[ruleError.ErrorMarker.Count];
                            Int32 i = -1;
                            foreach (ObjectId ms in ruleError.ErrorMarker)
                            {
                                i++;
                                ms_arr[i] = ms;
                            }
                            ed.SetImpliedSelection(ms_arr);
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                Point3d minP = Point3d.Origin;
                                Point3d maxP = Point3d.Origin;
                                // Accumulates the X/Y bounding box of all marker entities. The
                                // first entity seeds both corners, and each later one only widens
                                // them. Markers with extents (2,2)-(4,4) and (6,1)-(7,3) give
                                // (2,1)-(7,4), which becomes (-1,-2)-(10,7) after the margin.
                                for (Int32 k = 0; k < ms_arr.Length; k++)
                                {
                                    Entity ent = (Entity)tr.GetObject(ms_arr[k], OpenMode.ForRead);
                                    Extents3d extends = ent.GeometricExtents;
                                    Point3d minPoint = extends.MinPoint;
                                    Point3d maxPoint = extends.MaxPoint;
                                    if (k == 0)
                                    {
                                        minP = minPoint;
                                        maxP = maxPoint;
                                    }
                                    if (minP.X > minPoint.X)
                                    {
                                        minP = new Point3d(minPoint.X, minP.Y, 0.0);
                                    }
                                    if (minP.Y > minPoint.Y)
                                    {
                                        minP = new Point3d(minP.X, minPoint.Y, 0.0);
                                    }
                                    if (maxP.X < maxPoint.X)
                                    {
                                        maxP = new Point3d(maxPoint.X, maxP.Y, 0.0);
                                    }
                                    if (maxP.Y < maxPoint.Y)
                                    {
                                        maxP = new Point3d(maxP.X, maxPoint.Y, 0.0);
                                    }
                                }
                                maxP = maxP.Add(zoomExtentsIncreaseDistance);
                                minP = minP.Subtract(zoomExtentsIncreaseDistance);
                                Extents3d newExtends = new Extents3d(minP, maxP);
                                ed.Zoom(newExtends);
                                // The transaction only reads entities, and Commit closes it.
                                tr.Commit();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            System.Windows.MessageBox.Show("Klaida: " + ex.Message, "Klaida!",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        private void TreeViewItem_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var SenderControl = (TreeViewItem)sender;
            var topologyRuleErrorViewModel = SenderControl.Header as TopologyRuleErrorViewModel;
            if (!(topologyRuleErrorViewModel is null))
            {
                topologyRuleErrorViewModel.BackgroundColor = Brushes.LightBlue;
                TopologyRuleError ruleError = topologyRuleErrorViewModel.RuleError;
                // The right-button path proceeds only when the error has marker objects, but the
                // selection and zoom that follow are built from BadObjects.
                if (ruleError.ErrorMarker.Count > 0)
                {
                    Document doc = Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;
                    Editor ed = doc.Editor;
                    using (doc.LockDocument())
                    {
                        try
                        {
                            ed.SetImpliedSelection(new ObjectId[0]);
                            // With an empty BadObjects collection the array is empty, the extents
                            // loop is skipped, both corners stay at the origin, and the zoom box
                            // becomes (-3,-3,0)-(3,3,0).
                            ObjectId[] ms_arr = new ObjectId[ruleError.BadObjects.Count];
                            Int32 i = -1;
                            foreach (ObjectId ms in ruleError.BadObjects)
                            {
                                i++;
                                ms_arr[i] = ms;
                            }
                            ed.SetImpliedSelection(ms_arr);
                            ed.SetImpliedSelection(ms_arr);
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                Point3d minP = Point3d.Origin;
                                Point3d maxP = Point3d.Origin;
                                // Same bounding-box accumulation as the left-button handler, here
                                // over the BadObjects entities.
                                for (Int32 k = 0; k < ms_arr.Length; k++)
                                {
                                    Entity ent = (Entity)tr.GetObject(ms_arr[k], OpenMode.ForRead);
                                    Extents3d extends = ent.GeometricExtents;
                                    Point3d minPoint = extends.MinPoint;
                                    Point3d maxPoint = extends.MaxPoint;
                                    if (k == 0)
                                    {
                                        minP = minPoint;
                                        maxP = maxPoint;
                                    }
                                    if (minP.X > minPoint.X)
                                    {
                                        minP = new Point3d(minPoint.X, minP.Y, 0.0);
                                    }
                                    if (minP.Y > minPoint.Y)
                                    {
                                        minP = new Point3d(minP.X, minPoint.Y, 0.0);
                                    }
                                    if (maxP.X < maxPoint.X)
                                    {
                                        maxP = new Point3d(maxPoint.X, maxP.Y, 0.0);
                                    }
                                    if (maxP.Y < maxPoint.Y)
                                    {
                                        maxP = new Point3d(maxP.X, maxPoint.Y, 0.0);
                                    }
                                }
                                maxP = maxP.Add(zoomExtentsIncreaseDistance);
                                minP = minP.Subtract(zoomExtentsIncreaseDistance);
                                Extents3d newExtends = new Extents3d(minP, maxP);
                                ed.Zoom(newExtends);
                                tr.Commit();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            System.Windows.MessageBox.Show("Klaida: " + ex.Message, "Klaida!",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Restores the stored position on every activation, separately from the data check
            // dialog's settings.
            Left = Properties.Settings.Default.DlgTopology_Left;
            Top = Properties.Settings.Default.DlgTopology_Top;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Records the current position in the in-memory settings each time the window loses
            // activation, so the next activation restores it.
            Properties.Settings.Default.DlgTopology_Left = Left;
            Properties.Settings.Default.DlgTopology_Top = Top;
        }
    }
}
