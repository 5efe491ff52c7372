/*
 * Lets the user pick one polyline and calls TIOentity.CopyLineObjectIdPoint2020 with the point
 * where it was picked. The call runs inside a transaction that is committed afterwards.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void CopyIDpoint()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            //
            PromptEntityOptions ent1 = new PromptEntityOptions("\nParink linijinį EO, kurio ID tašką kopijuosi: ");
            ent1.SetRejectMessage("\nKlaida! Parink poliliniją! ");
            // Passing false as exactMatch also accepts classes derived from Polyline; any other
            // pick shows the reject message and repeats the prompt.
            ent1.AddAllowedClass(typeof(Polyline), false);
            PromptEntityResult ent1res = ed.GetEntity(ent1);
            //
            if (ent1res.Status == PromptStatus.OK)
            {
                // The annotation collection is fresh and serves only this one entity.
                IdPointsAnnotations ent1IDpoints = new IdPointsAnnotations();
                using (Transaction myT = db.TransactionManager.StartTransaction())
                {
                    TIOentity linijinisEO = new TIOentity(ent1res.ObjectId, myT, ref ent1IDpoints, null, false);
                    linijinisEO.CopyLineObjectIdPoint2020(ent1res.PickedPoint);
                    myT.Commit();
                }
            }
        }
    }
}
