// Subscription dialog of Dravirio_License: shows the request code and passes a typed code to Subscribe.
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_License.xaml. The dialog only shows the request code made by
    /// Dravirio_License and hands the code the user types to Dravirio_License.Subscribe, which
    /// alone decides whether the subscription is extended.
    /// </summary>
    public partial class Dlg_License : Window
    {
        public Dlg_License(string SubscriptionRequestCode, string Message3PartApp, string AppName)
        {
            InitializeComponent();
            BitmapImage logo = new BitmapImage(new Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + @";component/Resources/logo.ico"));
            this.Resources["Logo"] = logo;

            tbInfo.Text = "Norėdami pratęsti programos \"" + AppName + "\" prenumeratą, nusiųskite užklausos kodą platintojui. " +
                          "Gautą prenumeratos kodą įklijuokite žemiau ir spauskite „Pratęsti“.";
            tbRequestCode.Text = SubscriptionRequestCode;
            tbMessage3PartApp.Text = Message3PartApp;
        }

        private void CopyRequestCode_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(tbRequestCode.Text);
        }

        private void Subscribe_Click(object sender, RoutedEventArgs e)
        {
            string code = tbSubscribeCode.Text.Trim();
            if (code.Length == 0)
            {
                return;
            }
            try
            {
                // Subscribe checks the code and reports the result itself.
                MyCommands.AppLicense.Subscribe(code);
                this.Close();
            }
            catch (Exception)
            {
                // A code that does not decrypt or has too few parts throws inside Subscribe.
                MessageBox.Show("Neteisingas prenumeratos kodas.", "Klaida", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void Uzdaryti_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
