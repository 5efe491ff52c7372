/*
 * Converts between doubles and the text shown in a WPF binding. Convert replaces every comma with
 * a period, so "1,5" is shown as "1.5". ConvertBack parses the text with ToMyDouble and returns
 * the parsed number only when the success flag is set. It returns 1 when the value is null or
 * parsing fails.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms;

namespace SkaiTopas
{
    public class StringToDoubleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString().Replace(',', '.');
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                bool p;
                double rez = value.ToString().ToMyDouble(out p);
                if (p)
                {
                    return rez;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }
    }
}
