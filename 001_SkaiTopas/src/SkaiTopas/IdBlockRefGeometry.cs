/*
 * Derives a block reference placement from an annotation text. The position comes from the text's
 * Position for BaseLeft and from its alignment point otherwise. The rotation is taken unchanged,
 * and the scale is half the text height, so 2.5-high text gives 1.25.
 */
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
    public struct IdBlockRefGeometry
    {
        public IdBlockRefGeometry(DBText AnnText)
        {
            Position = AnnText.Position;
            if (AnnText.Justify != AttachmentPoint.BaseLeft)
            {
                Position = AnnText.AlignmentPoint;
            }
            Rotation = AnnText.Rotation;
            ScaleFactor = AnnText.Height * 0.5;
        }

        public Autodesk.AutoCAD.Geometry.Point3d Position { get; set; }
        public double Rotation { get; set; }
        public double ScaleFactor { get; set; }
    }
}
