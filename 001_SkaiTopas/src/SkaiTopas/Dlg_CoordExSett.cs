/*
 * Runs the WPF settings window for the Coordinate Extractor, bound to the shared
 * MyCommands.CoordExSettings instance. Its buttons map onto that object's methods. OK pushes every
 * control's value into it with updateSource and then calls Save; Save As pushes and then calls
 * SaveAs; Open loads a chosen file; Cancel only closes. After Open and Save As the title is
 * rebuilt from GetFileName, so it names whichever file is now current. Two preview handlers filter
 * typed characters through regular expressions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Publishing;
using Microsoft.Win32;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    /// <summary>
    /// Interaction logic for Dlg_CoordExSett.xaml
    /// </summary>
    public partial class Dlg_CoordExSett : Window
    {
        /// <summary>
        /// Neither pattern is anchored, so IsMatch succeeds when any character of the text is
        /// allowed; for single-character input this acts as a per-key filter. regexPrecision
        /// accepts the digits 0 to 6; regexPositiveDecimalNumber accepts digits, point and comma.
        /// </summary>
        private static readonly Regex regexPrecision = new Regex("[0-6]");
        private static readonly Regex regexPositiveDecimalNumber = new Regex("[0-9.,]");

        public Dlg_CoordExSett()
        {
            InitializeComponent();
            // Loads logo.ico from the assembly's Resources folder through a pack URI and stores it
            // under the resource key Logo, where XAML can reference it.
            BitmapImage logo = new BitmapImage(new Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + @";component/Resources/logo.ico"));
            this.Resources["Logo"] = logo;
            // Binding to the shared instance means Open's reload reaches the controls through
            // PropertyChanged and updateSource writes straight into the object that Save
            // serializes.
            this.DataContext = MyCommands.CoordExSettings;
            this.Title = "Coordinate Extractor settings (" + MyCommands.CoordExSettings.GetFileName() + ")";
        }

        /// <summary>
        /// Closes without updateSource or Save, so no file is written.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Runs before Save because Save serializes the object's current values and would miss
            // edits not yet pushed from the controls.
            updateSource();
            MyCommands.CoordExSettings.Save();
            this.Close();
        }

        /// <summary>
        /// Loads a chosen file without calling updateSource first, so edits not yet pushed are
        /// replaced by the loaded values. The title is rebuilt either way.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            MyCommands.CoordExSettings.Open();
            this.Title = "Coordinate Extractor settings (" + MyCommands.CoordExSettings.GetFileName() + ")";
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Pushes edits first for the same reason as OK; the title is refreshed even after
            // Cancel, which then shows the unchanged name.
            updateSource();
            MyCommands.CoordExSettings.SaveAs();
            this.Title = "Coordinate Extractor settings (" + MyCommands.CoordExSettings.GetFileName() + ")";
        }

        private void PreviewTextInputPrecision(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true swallows the character: typing 7 finds no match, Handled
            // becomes true and the box stays unchanged, while typing 3 passes through.
            e.Handled = !regexPrecision.IsMatch(e.Text);
        }

        private void PreviewTextInputPositiveDecimalNumber(object sender, TextCompositionEventArgs e)
        {
            // Same mechanism: 5, a point or a comma pass, while a minus sign or a letter is
            // swallowed.
            e.Handled = !regexPositiveDecimalNumber.IsMatch(e.Text);
        }

        /// <summary>
        /// Forces each bound control to write its value into the settings object, text boxes
        /// through TextProperty and check boxes through IsCheckedProperty. Every control named here
        /// must carry a binding on that property, since GetBindingExpression otherwise returns null
        /// and the following UpdateSource call throws.
        /// </summary>
        private void updateSource()
        {
            BindingExpression expr = tbLayer.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbBlockName.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbBlockName.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbIDTag.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbCodeTag.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbCodeVisible.GetBindingExpression(CheckBox.IsCheckedProperty);
            expr.UpdateSource();

            expr = tbStationOnAxisTag.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbStationOnAxisVisible.GetBindingExpression(CheckBox.IsCheckedProperty);
            expr.UpdateSource();

            expr = tbStationOnAxisMultiplier.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbStationOnAxisPrecision.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbScale.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableStyleName.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableTextHeight.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableColumnsOrderHeight.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableTitle.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableHeader.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableHeaderID.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableHeaderX.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableHeaderY.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableHeaderZ.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableHeaderS.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableHeaderC.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTableDecimalSymbol.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbGSI16swapXY.GetBindingExpression(CheckBox.IsCheckedProperty);
            expr.UpdateSource();

            expr = tbTextFileDelimiter.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTextFileColumnsOrder.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

            expr = tbTextFileDecimalSymbol.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();

        }
    }

}
