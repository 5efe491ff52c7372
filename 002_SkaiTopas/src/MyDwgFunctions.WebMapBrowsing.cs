/*
 * Opens the area under the centre of the current view in an external web map: Google Earth,
 * Geoportal or Regia. Each of the three methods reads the view centre in WCS and truncates it to
 * whole units. Each then checks it against the same coordinate window and either starts the map
 * address with Process.Start or shows a warning with the swapped values.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using System;
using System.Diagnostics;
using System.Globalization;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void BrowseGoogleEarth()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Teigha.DatabaseServices.ViewTableRecord cView = ed.GetCurrentView();
            Teigha.Geometry.Point3d screenCenter = cView.ScreenCenterPointWCS(); //wcs coordinates
            // x takes the view's Y and y takes its X. The window requires 5900000 < x < 6260000
            // and 200000 < y < 685000, so a centre of (500000, 6100000) passes.
            int x = (int)screenCenter.Y;
            int y = (int)screenCenter.X;
            if (x > 5900000 & x < 6260000 & y > 200000 & y < 685000)
            {
                double[] lksCoordinates = { y, x };
                // The converter gets the drawing X first and the drawing Y second, and its result
                // is read as latitude at index 0 and longitude at index 1.
                double[] wgsCoordinates = MyExtensions.ConvertLKS94ToWGS84(lksCoordinates);
                // The invariant culture forces a dot as the decimal separator, which the
                // comma-separated address needs on systems whose locale uses a comma.
                string latitude = wgsCoordinates[0].ToString("F8", CultureInfo.InvariantCulture);
                string longitude = wgsCoordinates[1].ToString("F8", CultureInfo.InvariantCulture);
                string url = "https://earth.google.com/web/@" + latitude + "," + longitude + ",150a,700d,30y,0h,0t,0r";
                Process.Start(url);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine + "X = " + x + Environment.NewLine + "Y = " + y,
                        "Klaida!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
        public void BrowseGeoportal()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Teigha.DatabaseServices.ViewTableRecord cView = ed.GetCurrentView();
            Teigha.Geometry.Point3d screenCenter = cView.ScreenCenterPointWCS(); //wcs coordinates
            int x = (int)screenCenter.Y;
            int y = (int)screenCenter.X;
            if (x > 5900000 & x < 6260000 & y > 200000 & y < 685000)
            {
                // Geoportal receives the drawing X as its x parameter and the drawing Y as its y
                // parameter, so the swap made above is undone here.
                string os_url = "https://www.geoportal.lt/map/#s=3346&x=" + y + "&y=" + x + "&l=12&b=default";
                Process.Start(os_url);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine + "X = " + x + Environment.NewLine + "Y = " + y,
                        "Klaida!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
        public void BrowseRegia()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Teigha.DatabaseServices.ViewTableRecord cView = ed.GetCurrentView();
            Teigha.Geometry.Point3d screenCenter = cView.ScreenCenterPointWCS(); //wcs coordinates
            int x = (int)screenCenter.Y;
            int y = (int)screenCenter.X;
            if (x > 5900000 & x < 6260000 & y > 200000 & y < 685000)
            {
                // Regia gets the drawing's file name in its text parameter, together with the
                // swapped-back coordinates and a fixed scale of 2000.
                string brez = System.IO.Path.GetFileName(doc.Name);
                string re_url = "https://www.regia.lt/map/regia2?x=" + y + "&y=" + x + "&scale=2000&text=" + brez + "&sluo_ids=";
                Process.Start(re_url);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine + "X = " + x + Environment.NewLine + "Y = " + y,
                        "Klaida!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }

        }

    }
}
