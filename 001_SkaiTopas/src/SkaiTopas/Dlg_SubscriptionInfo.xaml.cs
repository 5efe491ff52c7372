// Modeless notice of Dravirio_License that the subscription ends in a few days.
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_SubscriptionInfo.xaml. Shows only the days left and the command
    /// that opens the subscription dialog.
    /// </summary>
    public partial class Dlg_SubscriptionInfo : Window
    {
        public Dlg_SubscriptionInfo(int SubscriptionDaysLeft, string AppName, string CommandName)
        {
            InitializeComponent();
            BitmapImage logo = new BitmapImage(new Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + @";component/Resources/logo.ico"));
            this.Resources["Logo"] = logo;

            this.Title = "\"" + AppName + "\" prenumerata";
            // Zero or less means the subscription has already ended.
            if (SubscriptionDaysLeft > 0)
            {
                tbInfo.Text = "Programos \"" + AppName + "\" prenumerata baigsis po " + SubscriptionDaysLeft.ToString() + " d." +
                              Environment.NewLine + "Prenumeratą galite pratęsti komanda " + CommandName + ".";
            }
            else
            {
                tbInfo.Text = "Programos \"" + AppName + "\" prenumerata baigėsi." +
                              Environment.NewLine + "Prenumeratą galite pratęsti komanda " + CommandName + ".";
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
