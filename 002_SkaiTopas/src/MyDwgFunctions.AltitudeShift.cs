/*
 * Raises or lowers the altitude-type values of chosen drawing objects by one increment that the
 * user types. The selection is limited to lightweight polylines, multilines, block references and
 * hatches. Each selected object is read into a TIOentity and passed with the increment to
 * MyFunctions.TIOentity_DH, which adds to three counters passed by reference. All edits share one
 * transaction that commits once after the loop, and the command ends with a count of changed,
 * non-numeric and empty values.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void DH()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            //
            TypedValue[] tvs = new TypedValue[6] {
                new TypedValue((int)DxfCode.Operator, "<OR"),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.Start, "MLINE"),
                new TypedValue((int)DxfCode.Start, "INSERT"),
                new TypedValue((int)DxfCode.Start, "HATCH"),
                new TypedValue((int)DxfCode.Operator, "OR>")
            };
            // The four DXF start names sit inside an <OR ... OR> group, so an object that matches
            // any one of them is accepted.
            SelectionFilter filter001 = new SelectionFilter(tvs);
            //selection options 
            PromptSelectionOptions pso1 = new PromptSelectionOptions();
            pso1.MessageForAdding = "\nParink EO, kurių savybes „Altitude“ ir „H_*“ keisi (įvesk _ALL visiems): ";
            pso1.AllowDuplicates = false;
            int popr = 0; int blog1 = 0; int blog2 = 0;
            //selection ----------------------------------------------------
            PromptSelectionResult selSetRes = ed.GetSelection(pso1, filter001);
            if (selSetRes.Status == PromptStatus.OK)
            {
                PromptDoubleOptions pdo1 = new PromptDoubleOptions("\nĮvesk prieaugį: ");
                // Because the default is in use, pressing Enter returns OK with an increment of
                // 0.0 rather than cancelling.
                pdo1.DefaultValue = 0.0; pdo1.UseDefaultValue = true;
                PromptDoubleResult pdr1 = ed.GetDouble(pdo1);
                if (pdr1.Status == PromptStatus.OK)
                {
                    double prieaugis = pdr1.Value;
                    using (Transaction myT = db.TransactionManager.StartTransaction())
                    {
                        //object annotations
                        IdPointsAnnotations myIdPointsAnnot = new IdPointsAnnotations();
                        //
                        foreach (SelectedObject so1 in selSetRes.Value)
                        {
                            // One IdPointsAnnotations instance is shared by reference across every
                            // object in the loop, not made once per object.
                            TIOentity nuskaitytasEO = new TIOentity(so1.ObjectId, myT, ref myIdPointsAnnot, null, true);
                            MyFunctions.TIOentity_DH(nuskaitytasEO, prieaugis, ref popr, ref blog1, ref blog2);
                        }
                        //
                        myT.Commit();
                    }
                }
            }
            // This line runs whether or not the prompts succeeded, so a cancelled selection or
            // increment reports all three counts as 0.
            ed.WriteMessage("\nPakeista savybių „Altitude“ ir „H_*“: " + popr + " vnt. \nNepakeista, nes reikšmė nėra skaitinė: " + blog1 + " vnt. \nNepakeista, nes reikšmė yra tuščia: " + blog2 + " vnt. ");
        }
    }
}
