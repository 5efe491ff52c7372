// Dialog for the surveyor's activity details: edits MyCommands.MyActivityDetails and saves its file.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SkaiTopas.ActivityDetails
{
    /// <summary>
    /// Interaction logic for Dlg_ActivityDetails.xaml
    /// </summary>
    public partial class Dlg_ActivityDetails : Window
    {
        public Dlg_ActivityDetails()
        {
            InitializeComponent();
            BitmapImage logo = new BitmapImage(new Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + @";component/Resources/logo.ico"));
            this.Resources["Logo"] = logo;
            // Shared instance: the report and the card read it directly.
            this.DataContext = MyCommands.MyActivityDetails;
            SetTitle();
        }

        private void SetTitle()
        {
            this.Title = "Veiklos duomenys (" + MyCommands.MyActivityDetails.GetFileName() + ")";
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Text boxes are Explicit, so their edits are dropped by not pushing them. The
            // specialists grid edits the list directly, so the saved file is read again.
            dgSpecialistai.CancelEdit(DataGridEditingUnit.Row);
            MyCommands.MyActivityDetails.Reload();
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            dgSpecialistai.CommitEdit(DataGridEditingUnit.Row, true);
            updateSource();
            MyCommands.MyActivityDetails.Save();
            this.Close();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            MyCommands.MyActivityDetails.Open();
            SetTitle();
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            dgSpecialistai.CommitEdit(DataGridEditingUnit.Row, true);
            updateSource();
            MyCommands.MyActivityDetails.SaveAs();
            SetTitle();
        }

        /// <summary>
        /// Pushes every Explicit binding into MyActivityDetails; each bound control needs its line.
        /// </summary>
        private void updateSource()
        {
            BindingExpression expr = chbYraImone.GetBindingExpression(ToggleButton.IsCheckedProperty);
            expr.UpdateSource();

            expr = tbPavadinimas.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbPavadinimasKilmininkas.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbVadovoPareigosNaudininkas.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbKodas.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbAdresas.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbElPastas.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTelefonas.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbGeodeziniaiInstrumentai.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();
        }
    }
}
