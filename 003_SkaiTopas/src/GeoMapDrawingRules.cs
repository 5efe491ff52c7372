/*
 * Holds a single settable map, AttributesZeroIifEmpty, from a string key to a set of strings. The
 * constructor leaves it null, so callers must assign the map before reading through it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ZCAD = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZCADDbX = ZwSoft.ZwCAD.DatabaseServices;
using ZCADIcons = ZwSoft.ZwCAD.Internal;
using ZCADRun = ZwSoft.ZwCAD.Runtime;
using ZCADGeo = ZwSoft.ZwCAD.Geometry;

using Mat2D = ZwSoft.ZwCAD.Geometry.Matrix2d;

using DocStat = SkaiTopas.MyConstants.GraphicalErrorsDocumentationStatus;
using COLOR = System.Drawing.Color;
using SkaiTopas;
using System.Windows.Controls;

using ClipperLib;
using System.Drawing.Imaging;
using ZCADDB = ZwSoft.ZwCAD.DatabaseServices;


namespace SkaiTopas
{
    public class GeoMapDrawingRules
    {
        public Dictionary<string, HashSet<string>> AttributesZeroIifEmpty
        {
            get;
            set;
        }

        public GeoMapDrawingRules()
        {
            
        }
    }

}
