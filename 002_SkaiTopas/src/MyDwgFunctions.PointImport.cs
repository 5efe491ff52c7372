/*
 * Opens the Dlg_PointImport form as a modal dialog through the host application.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void PointImport()
        {
            Dlg_PointImport myDlg1 = new Dlg_PointImport();
            Application.ShowModalDialog(myDlg1);
        }
    }
}
