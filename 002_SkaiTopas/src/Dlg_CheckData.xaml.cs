/*
 * Shows data-check results in a list. Double-clicking a row selects that row's drawing objects in
 * the active BricsCAD document and zooms the view to them. The constructor binds the caller's
 * ObservableCollection to lvCheckDataResults and groups and sorts it by MessageType; if the
 * collection is empty, it adds a single placeholder row instead. Each CheckDataResult raises
 * PropertyChanged when a property really changes, so recolouring a row from the handler updates
 * the list without rebinding. The window's Left and Top are read from Properties.Settings when the
 * window is activated and written back when it is deactivated.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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
    /// Interaction logic for Dlg_CheckData.xaml
    /// </summary>
    public partial class Dlg_CheckData : Window
    {
        /// <summary>
        /// Padding in drawing units for the zoom frame. It is subtracted from the minimum corner
        /// and added to the maximum corner, so the frame grows by 3 on every side in X and Y and Z
        /// is left as it is.
        /// </summary>
        Vector3d zoomExtentsIncreaseDistance = new Vector3d(3, 3, 0);

        public Dlg_CheckData(ObservableCollection<CheckDataResult> CheckDataResults)
        {
            InitializeComponent();

            // UriSource has to be set between BeginInit and EndInit. The pack URI points at
            // Resources/logo.ico inside the assembly named by MyCommands.MyAssemblyName, and the
            // image is stored under the window resource key Logo.
            BitmapImage LogoImage = new BitmapImage();
            LogoImage.BeginInit();
            LogoImage.UriSource = new Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico");
            LogoImage.EndInit();
            this.Resources["Logo"] = LogoImage;

            // The list is bound to the caller's own collection, so any row added to it later,
            // including the placeholder below, appears without resetting ItemsSource.
            lvCheckDataResults.ItemsSource = CheckDataResults;

            // An empty collection gets no grouping. Instead, one light-green row using the first
            // entry of MyConstants.DataCheckTypes is added to it, which also changes the caller's
            // collection.
            if (CheckDataResults.Count > 0)
            {
                // Grouping and sorting are applied to the shared default view, not to the
                // collection. Sorting ascending on the same MessageType string as the grouping
                // puts the groups in ascending MessageType order.
                CollectionView view =
                  (CollectionView)CollectionViewSource.GetDefaultView(lvCheckDataResults.ItemsSource);
                PropertyGroupDescription groupDescription =
                  new PropertyGroupDescription("MessageType");
                view.GroupDescriptions.Add(groupDescription);
                view.SortDescriptions.Add(new SortDescription("MessageType", ListSortDirection.Ascending));
            }
            else
            {
                // Sukurti eilutę, kad būtų parodyta, jog nėra klaidų
                CheckDataResults.Add(new CheckDataResult() { Message = "Klaidų ir kitos informacijos nėra", MessageType = MyConstants.DataCheckTypes[0], MessageBackgroundColor = Brushes.LightGreen });
            }
        }

        /// <summary>
        /// Recolours the selected row light blue. If the row carries object ids, it makes them the
        /// editor's implied selection and zooms to the union of their extents.
        /// </summary>
        private void LvCheckDataResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListView dataGrid = (ListView)sender;

            // The cast assumes every list item is a CheckDataResult. Returns when the double-click
            // happens with nothing selected.
            CheckDataResult checkDataResults = (CheckDataResult)dataGrid.SelectedValue;

            if (checkDataResults == null)
                return;

            // Pažymėti suklaidintą eilutę
            checkDataResults.MessageBackgroundColor = new SolidColorBrush(Colors.LightBlue);

            // Rows without objects, such as the placeholder row, are only recoloured.
            if (checkDataResults.Objects.Count > 0)
            {
                // Pažymėti objektus kuriuose klaida plane

                Document doc = BricscadApp.DocumentManager.MdiActiveDocument;
                Teigha.DatabaseServices.Database db = doc.Database;
                Editor ed = doc.Editor;

                // The document lock is held through selecting, reading and zooming, and the using
                // block releases it even when an exception is caught inside.
                using (doc.LockDocument())
                {
                    try
                    {

                        // Copies the ObjectIdCollection into an array because SetImpliedSelection
                        // takes ObjectId[]. Starting j at -1 and pre-incrementing it makes the
                        // first id land at index 0.
                        ObjectId[] objectIds = new ObjectId[checkDataResults.Objects.Count];
                        int j = -1;
                        foreach (ObjectId objectId in checkDataResults.Objects)
                        {
                            ++j;
                            objectIds[j] = objectId;
                        }
                        ed.SetImpliedSelection(objectIds);

                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            // Builds the XY bounding box of all selected entities. For example,
                            // extents (0,0)-(10,5) and (-2,3)-(4,8) give min (-2,0) and max
                            // (10,8).
                            Point3d minPoint=Point3d.Origin;
                            Point3d maxPoint=Point3d.Origin;

                            for (int ic = 0; ic < objectIds.Length; ic++)
                            {
                                // If an id is not an Entity, or the entity has no geometric
                                // extents, an exception is thrown. The catch below then reports
                                // it, and the transaction is disposed without a commit.
                                Entity ent = (Entity)tr.GetObject(objectIds[ic], OpenMode.ForRead);
                                Extents3d ext = ent.GeometricExtents;

                                Point3d newMinPoint = ext.MinPoint;
                                Point3d newMaxPoint = ext.MaxPoint;

                                // The first entity seeds both corners with its own extents. Later
                                // entities only widen X or Y, writing Z as 0 when they do.
                                if (ic == 0)
                                {
                                    minPoint = newMinPoint;
                                    maxPoint = newMaxPoint ;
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
                            // Continuing the example, padding by 3 turns (-2,0)-(10,8) into the
                            // zoom frame (-5,-3)-(13,11).
                            minPoint = minPoint.Subtract(zoomExtentsIncreaseDistance);

                            Extents3d extents3DFrame = new Extents3d(minPoint, maxPoint);
                            MyExtensions.Zoom(ed, extents3DFrame);

                            // The transaction only read objects, so committing just closes it.
                            tr.Commit();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure is shown in a message box with the exception's message. An
                        // implied selection that was already set stays in place.
                        MessageBox.Show("Klaida: " + ex.Message, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every activation, so the window is moved back to the stored position each time
        /// it regains focus.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // Užrašytoje pozicijoje
            this.Left = Properties.Settings.Default.DlgCheckData_Left;
            this.Top = Properties.Settings.Default.DlgCheckData_Top;
        }

        /// <summary>
        /// Stores the current position in the in-memory settings whenever the window loses focus.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Įrašoma į nustatymus
            Properties.Settings.Default.DlgCheckData_Left = this.Left;
            Properties.Settings.Default.DlgCheckData_Top = this.Top;
        }
    }

    /// <summary>
    /// Row model for the check dialog. Message, MessageType and the row background raise
    /// PropertyChanged so bound list rows update.
    /// </summary>
    public class CheckDataResult : INotifyPropertyChanged
    {
        private string message;
        private string messagetype;
        private Brush messageBackgroundColor;

        /// <summary>
        /// Objects starts as an empty collection, so the dialog's Count check works on a new
        /// instance. The public setter still allows it to be replaced.
        /// </summary>
        public CheckDataResult()
        {
            this.messageBackgroundColor = null;
            this.Objects = new ObjectIdCollection();
        }

        public string Message {
            get { return message; }
            set {
                if (message != value) {
                    message = value;
                    NotifyPropertyChanged("Message");
                }
            }
        }
        public string MessageType
        {
            get { return messagetype; }
            set { 
                if(messagetype != value){
                    messagetype = value;
                    NotifyPropertyChanged("MessageType");
                }
            }
        }

        /// <summary>
        /// Brushes are compared by reference, so assigning a newly created SolidColorBrush always
        /// counts as a change and raises the event.
        /// </summary>
        public Brush MessageBackgroundColor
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

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached. Otherwise the call
        /// does nothing.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
