/*
 * Places a 3D point object at every visible block reference in model space whose block name is
 * 2131, 2132, 2133 or 2134. Each point takes its X and Y from the block position and its Z from
 * the GetZ extension. Each point goes on the _ST_Taskai3D layer with by-layer colour, weight and
 * transparency. All points are added in one transaction, and the number created is reported at the
 * end.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void CreatePoints3d()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            //
            int qty = 0;
            using (Transaction myT = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)myT.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)myT.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                LayerTable lt = (LayerTable)myT.GetObject(db.LayerTableId, OpenMode.ForRead);
                string layer3d = "_ST_Taskai3D";
                // The target layer is set up before any point is assigned to it.
                db.SetLayer(myT, layer3d, 7, "Continuous", (int)LineWeight.ByLineWeightDefault, "", false, false);
                //
                foreach (ObjectId objId in btr)
                {
                    // Checking the DXF class name through the ObjectId avoids opening every model
                    // space entity; only block references are opened.
                    if (objId.ObjectClass.DxfName == "INSERT")
                    {
                        BlockReference br = (BlockReference)myT.GetObject(objId, OpenMode.ForRead);
                        string blkName = br.Name;
                        string layName = br.Layer;
                        LayerTableRecord ltr = (LayerTableRecord)myT.GetObject(lt[layName], OpenMode.ForRead);
                        // A reference is skipped if it is invisible itself or if its layer is off,
                        // hidden or frozen, so only displayed markers produce points.
                        if (br.Visible && (!ltr.IsOff && !ltr.IsHidden && !ltr.IsFrozen))
                        {
                            if (blkName == "2131" || blkName == "2132" || blkName == "2133" || blkName == "2134")
                            {
                                double z = br.GetZ(myT);
                                Point3d taskoV = new Point3d(br.Position.X, br.Position.Y, z);
                                DBPoint taskas3d = new DBPoint();
                                taskas3d.Layer = layer3d;
                                taskas3d.ColorIndex = 256; //ByLayer
                                taskas3d.LineWeight = LineWeight.ByLayer;
                                taskas3d.Position = taskoV;
                                // Colour and weight are set to by-layer, but the linetype is
                                // copied from the block reference.
                                taskas3d.Linetype = br.Linetype;
                                taskas3d.LinetypeScale = 1;
                                taskas3d.Thickness = 0;
                                taskas3d.Transparency = new Autodesk.AutoCAD.Colors.Transparency(Autodesk.AutoCAD.Colors.TransparencyMethod.ByLayer);
                                btr.AppendEntity(taskas3d);
                                myT.AddNewlyCreatedDBObject(taskas3d, true);
                                qty++;
                            }
                        }
                    }
                }
                myT.Commit();
            }
            ed.WriteMessage("\nAukščio taškų 2131 – 2134 padėtyse sukurta 3D taškų: " + qty + " vnt. ");
        }
    }
}
