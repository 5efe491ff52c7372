/*
 * Pairs a classifier name with its explanatory text; the constructor stores both as given, and
 * both stay settable afterwards, with no validation or defaults.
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
    public class Classifier
    {
        public Classifier(string name, string nameexplanation)
        {
            ClassifierName = name;
            ClassifierNameExplanation = nameexplanation;
        }
        public string ClassifierName { get; set; }
        public string ClassifierNameExplanation { get; set; }
    }
}
