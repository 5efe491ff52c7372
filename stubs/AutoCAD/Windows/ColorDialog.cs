// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Windows.ColorDialog, the CAD's colour picker. The
// stand-in shows the Windows Forms colour dialog (true colours) and gives its choice as a CAD colour.
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.Windows
{
    public partial class ColorDialog
    {
        /// <summary>The colour shown first and, after OK, the colour chosen.</summary>
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.ColorDialog { FullOpen = true, AnyColor = true })
            {
                if (Color != null && Color.ColorMethod == ColorMethod.ByColor)
                {
                    dialog.Color = System.Drawing.Color.FromArgb(Color.Red, Color.Green, Color.Blue);
                }
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    Color = Color.FromColor(dialog.Color);
                }
                return result;
            }
        }
    }
}
