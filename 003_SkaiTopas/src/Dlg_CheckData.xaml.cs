/*
 * Shows a list of data check results in a WPF window and lets the user jump to the drawing objects
 * behind each result. The constructor binds the caller's collection, grouping and sorting it by
 * MessageType, or adds one placeholder row when the collection is empty. Double-clicking a row
 * colours it light blue, makes its Objects the editor selection and zooms to their combined X/Y
 * bounding box, padded by zoomExtentsIncreaseDistance. The window position is read from
 * application settings when the window is activated and written back when it is deactivated.
 * CheckDataResult is the row type; it raises change notifications so edits such as the background
 * colour reach the bound list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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
    /// Interaction logic for Dlg_CheckData.xaml
    /// </summary>
    public partial class Dlg_CheckData : Window
    {
        /// <summary>
        /// Padding added on every side of the zoom box, in drawing units: 3 in X and Y and 0 in Z,
        /// so one entity spanning (5,5)-(5,5) is zoomed to (2,2)-(8,8).
        /// </summary>
        private Vector3d zoomExtentsIncreaseDistance = new Vector3d(3, 3, 0);

        public Dlg_CheckData(ObservableCollection<CheckDataResult> CheckDataResults)
        {
            InitializeComponent();
            // Loads the icon from the plugin assembly's resources through a pack URI built from
            // the assembly name, and exposes it to the XAML as the Logo resource.
            BitmapImage bi = new BitmapImage(new Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            Resources["Logo"] = bi;

            // The list binds to the caller's own collection instance, so the placeholder row added
            // below also appears in the caller's collection.
            lvCheckDataResults.ItemsSource = CheckDataResults;

            if (CheckDataResults.Count > 0)
            {
                // Grouping and sorting are set on the default view and not on the collection, so
                // the order of CheckDataResults itself is unchanged; with no results the view is
                // left ungrouped.
                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lvCheckDataResults.ItemsSource);
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("MessageType");
                view.GroupDescriptions.Add(groupDescription);
                view.SortDescriptions.Add(new SortDescription("MessageType", ListSortDirection.Ascending));
            }
            else
            {
                // With no results, one green row of the first data check type tells the user there
                // is nothing to report; its Objects is empty, so double-clicking it only recolours
                // it.
                CheckDataResults.Add(new CheckDataResult()
                {
                    Message = "Klaidų ir kitos informacijos nėra",
                    MessageType = MyConstants.DataCheckTypes[0],
                    MessageBackgroundColor = System.Windows.Media.Brushes.LightGreen
                });
            }

        }

        /// <summary>
        /// Paspaudus, atlieka blokų zoom į tikrinimo klaidos vietą
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvCheckDataResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListView item = (ListView)sender;
            // SelectedValue is the clicked row's CheckDataResult, or null when nothing is
            // selected, in which case the handler does nothing.
            CheckDataResult checkDataResult = (CheckDataResult)item.SelectedValue;
            if (checkDataResult == null)
                return;
            // Marks the row as visited; the setter raises PropertyChanged so a bound row can
            // repaint.
            checkDataResult.MessageBackgroundColor = System.Windows.Media.Brushes.LightBlue;
            if (checkDataResult.Objects.Count > 0)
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
                        // Copies the ObjectIdCollection into an array, which both
                        // SetImpliedSelection and the extents loop use.
                        ObjectId[] ids = new ObjectId[checkDataResult.Objects.Count];
                        int i = -1;
                        foreach (ObjectId id in checkDataResult.Objects)
                        {
                            i++;
                            ids[i] = id;
                        }
                        // Makes the result's objects the editor's current selection before the
                        // view is zoomed.
                        ed.SetImpliedSelection(ids);

                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            Point3d minumumPoints = Point3d.Origin;
                            Point3d maximumPoints = Point3d.Origin;
                            // Grows a 2D bounding box over all entities: the first entity seeds it
                            // and each later one widens X and Y separately. For example, extents
                            // (0,0)-(10,5) and (-2,3)-(4,8) give (-2,0)-(10,8), which the padding
                            // turns into (-5,-3)-(13,11).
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
                                // Any corner that gets updated is rebuilt with Z set to 0.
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
                            // Zooms the current view to the padded box; the transaction only
                            // reads, and Commit closes it.
                            ed.Zoom(newExtents);
                            tr.Commit();
                        }
                    }
                    catch (System.Exception exc)
                    {
                        // Any failure, such as an ID whose object is not an Entity, is shown in an
                        // error box instead of reaching the CAD host.
                        MessageBox.Show("Klaida: " + exc.Message, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Restores the saved position every time the window is activated, not only when it is
            // first shown.
            Left = SkaiTopas.Properties.Settings.Default.DlgCheckData_Left;
            Top = SkaiTopas.Properties.Settings.Default.DlgCheckData_Top;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Stores the current position in the settings each time the window loses activation,
            // ready for the next activation.
            SkaiTopas.Properties.Settings.Default.DlgCheckData_Left = Left;
            SkaiTopas.Properties.Settings.Default.DlgCheckData_Top = Top;
        }

    }
    /// <summary>
    /// Row model for one check result: a message, the type used for grouping and sorting, a row
    /// brush and the drawing objects the message refers to.
    /// </summary>
    public class CheckDataResult : INotifyPropertyChanged
    {
        private string message;
        public string Message
        {
            get { return message; }
            set
            {
                // The setter raises PropertyChanged only when the value changes, so assigning the
                // same value causes no refresh.
                if (message != value)
                {
                    message = value;
                    NotifyPropertyChanged("Message");
                }
            }
        }

        private string messagetype;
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

        private System.Windows.Media.Brush messageBackgroundColor;

        public System.Windows.Media.Brush MessageBackgroundColor
        {
            get { return messageBackgroundColor; }
            set
            {
                if (messageBackgroundColor != value)
                {
                    messageBackgroundColor = value;
                    NotifyPropertyChanged("MessageBackgroundColor");
                }
            }
        }

        public ObjectIdCollection Objects { get; set; }

        public CheckDataResult()
        {
            messageBackgroundColor = null;
            // Starts with an empty collection so the dialog's Count check works on rows that list
            // no objects.
            Objects = new ObjectIdCollection();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when anyone is subscribed; the name has to
        /// match the property name for a binding to update.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

    }
}
