/*
 * Shows the results of a data check in a grouped list and lets the user jump to the drawing
 * objects behind each result. The window binds the caller's collection of CheckDataResult items to
 * a ListView and groups and sorts it by MessageType. When the collection is empty, it adds one
 * placeholder result instead. Double-clicking a row marks it light blue, selects that row's
 * objects in the active AutoCAD document and zooms to their combined extents plus a 3-unit margin.
 * The window's position is restored from application settings each time it is activated and
 * written back each time it is deactivated.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Media.Imaging;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_CheckData.xaml
    /// </summary>
    public partial class Dlg_CheckData : Window
    {
        /// <summary>
        /// Margin added to the maximum corner and subtracted from the minimum corner of the zoom
        /// box, so the selected objects do not touch the view edges.
        /// </summary>
        private Vector3d zoomExtentsIncreaseDistance = new Vector3d(3.0, 3.0, 0.0);
        public Dlg_CheckData(ObservableCollection<CheckDataResult> CheckDataResults)
        {
            InitializeComponent();

            // Loads the icon from this assembly's resources through a pack URI and exposes it to
            // the XAML as the "Logo" resource.
            BitmapImage Logo = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            Resources["Logo"] = Logo;

            lvCheckDataResults.ItemsSource = CheckDataResults;
            // Grouping and sorting are set up only for a non-empty collection, so the placeholder
            // added in the else branch is shown ungrouped.
            if (CheckDataResults.Count > 0)
            {
                CollectionView myView = (CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(lvCheckDataResults.ItemsSource);
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("MessageType");
                myView.GroupDescriptions.Add(groupDescription);
                myView.SortDescriptions.Add(new SortDescription("MessageType", ListSortDirection.Ascending));
            }
            else
            {
                // This adds to the caller's own collection, which the list is already bound to, so
                // the placeholder appears in the list and stays in the caller's collection.
                CheckDataResults.Add(new CheckDataResult
                {
                    Message = "Klaidų ir kitos informacijos nėra",
                    MessageType = MyConstants.DataCheckTypes[0],
                    MessageBackgroundColor = Brushes.LightGreen,
                });
            }
        }

        private void LvCheckDataResults_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ListView SenderLv = (ListView)sender;
            // SelectedValue is null when the double-click lands where no row is selected, and the
            // handler then does nothing.
            CheckDataResult CheckDataResult = (CheckDataResult)SenderLv.SelectedValue;
            if (CheckDataResult == null)
            {
                return;
            }
            // A new brush instance always differs from the stored one, so the setter raises the
            // change notification and the row is redrawn as visited.
            CheckDataResult.MessageBackgroundColor = new SolidColorBrush(Colors.LightBlue);
            if (CheckDataResult.Objects.Count > 0)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;
                // The document lock is held for the whole selection and zoom, and is released even
                // if the catch block reports an error.
                using (doc.LockDocument())
                {
                    try
                    {
                        // The editor's implied selection takes an array, so the ObjectIdCollection
                        // is copied over in order.
                        ObjectId[] ms_arr = new ObjectId[CheckDataResult.Objects.Count];
                        Int32 i = -1;
                        foreach (ObjectId ms in CheckDataResult.Objects)
                        {
                            i++;
                            ms_arr[i] = ms;
                        }
                        ed.SetImpliedSelection(ms_arr);

                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            Point3d minP = Point3d.Origin;
                            Point3d maxP = Point3d.Origin;
                            // Builds the smallest box that covers the geometric extents of every
                            // object. For example, extents (0,0)-(10,5) and (4,-2)-(12,3) give
                            // (0,-2)-(12,5), and after the 3-unit margin the zoom box is
                            // (-3,-5)-(15,8). The first entity seeds both corners, and each later
                            // one can only widen them.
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
                                    // Only X and Y are compared. Any corner that gets widened has
                                    // its Z set to 0.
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

                            // Nothing is modified here. The transaction only opens the entities
                            // for reading, and Commit ends it.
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

        private void Window_Activated(object sender, EventArgs e)
        {
            // Moves the window back to the stored position on every activation, so a position
            // recorded when the window was deactivated is reapplied next time.
            Left = Properties.Settings.Default.DlgCheckData_Left;
            Top = Properties.Settings.Default.DlgCheckData_Top;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Properties.Settings.Default.DlgCheckData_Left = Left;
            Properties.Settings.Default.DlgCheckData_Top = Top;
        }
    }

    /// <summary>
    /// One row of the check results. The three text and brush properties raise PropertyChanged so
    /// the bound list updates, while Objects carries the ids to select and zoom to.
    /// </summary>
    public class CheckDataResult : INotifyPropertyChanged
    {
        public CheckDataResult()
        {
            MessageBackgroundColor = null;
            // Starts with an empty collection so the double-click handler's Count test works for
            // results that have no objects.
            Objects = new ObjectIdCollection();
        }

        private string message;
        private string messagetype;
        private Brush messageBackgroundColor;

        public string Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                    NotifyPropertyChanged("Message");
                }
            }
        }

        public string MessageType
        {
            get { return messagetype; }
            set
            {
                if (messagetype != value)
                {
                    messagetype = value;
                    NotifyPropertyChanged("MessageType");
                }
            }
        }

        public Brush MessageBackgroundColor
        {
            get { return messageBackgroundColor; }
            set
            {
                // Brush does not overload equality, so this is a reference comparison: assigning
                // the same instance raises nothing, and any new instance always notifies.
                if (messageBackgroundColor != value)
                {
                    messageBackgroundColor = value;
                    NotifyPropertyChanged("MessageBackgroundColor");
                }
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification. Replacing the collection does not
        /// update the view.
        /// </summary>
        public ObjectIdCollection Objects { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
