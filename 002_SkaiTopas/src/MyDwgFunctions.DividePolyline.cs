/*
 * Splits a picked polyline either at one picked point or at all of its vertices. The points are
 * gathered into a Point3dCollection and passed to TIOentity.DivideLinearObject. The TIOentity is
 * built only once the collection is known to be non-empty, and all of this happens in one
 * transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void DivideLinearObject()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            //
            PromptEntityOptions peo1 = new PromptEntityOptions("\nParink skaidomą linijinį EO: ");
            peo1.SetRejectMessage("\nKlaida! Parink poliliniją! ");
            peo1.AddAllowedClass(typeof(Polyline), false);
            PromptEntityResult per1 = ed.GetEntity(peo1);
            //
            if (per1.Status == PromptStatus.OK)
            {
                using (Transaction myT = db.TransactionManager.StartTransaction())
                {
                    string edMsg = "\nLinijinis EO suskaidytas. ";
                    ObjectId linearEntityId = per1.ObjectId;
                    Polyline linearEntity = (Polyline)myT.GetObject(linearEntityId, OpenMode.ForRead);
                    // Vertex mode needs at least 3 vertices, so that at least one vertex lies
                    // between the two ends.
                    int vfrom = linearEntity.NumberOfVertices;
                    //
                    PromptPointOptions ppo1 = new PromptPointOptions("\nSkaidymo taškas: ");
                    ppo1.Keywords.Add("Viršūnėmis");
                    PromptPointResult ppr1 = ed.GetPoint(ppo1);
                    //
                    Point3dCollection divPoints = new Point3dCollection();
                    // In vertex mode every vertex, including the first and the last, is added as a
                    // division point.
                    if (ppr1.Status == PromptStatus.Keyword && vfrom >= 3)
                    {
                        for (int i = 0; i < vfrom; i++)
                        { divPoints.Add(linearEntity.GetPoint3dAt(i)); }
                    }
                    else if (ppr1.Status == PromptStatus.OK)
                    {
                        //pirmiausia paieskom artimiausio...
                        Tolerance tol1 = new Tolerance(0.05, 0.05);
                        // Passing false keeps the projection on the polyline itself and not on its
                        // extension. A point within 0.05 of either end is dropped. For example, on
                        // a polyline from (0,0) to (10,0), a pick at (0.03,2) projects to
                        // (0.03,0), which is too close to the start, so the collection stays
                        // empty.
                        Point3d artS = linearEntity.GetClosestPointTo(ppr1.Value, false);
                        if (!artS.IsEqualTo(linearEntity.EndPoint, tol1) && !artS.IsEqualTo(linearEntity.StartPoint, tol1))
                        { divPoints.Add(artS); }
                    }
                    else { edMsg = "\nSkaidymas atšauktas. "; }
                    //
                    if (divPoints.Count > 0)
                    {
                        IdPointsAnnotations linearEntityIDpoints = new IdPointsAnnotations();
                        TIOentity linijinisEO = new TIOentity(linearEntityId, myT, ref linearEntityIDpoints, null, false);
                        linijinisEO.DivideLinearObject(divPoints);
                    }
                    else { edMsg = "\nEO nesuskaidytas! Yra tik 2 viršūnės arba viena iš dalių trumpesnė kaip 5 cm! "; }
                    //
                    myT.Commit();
                    // Any path that leaves the collection empty, including cancelling the prompt
                    // or choosing vertex mode on a two-vertex polyline, ends with the not-divided
                    // message.
                    ed.WriteMessage(edMsg);
                }
            }
        }
    }
}
