/*
 * Asks for two height blocks that carry an Altitude attribute, then for any number of points, and
 * places a copy of the first block at each point. Each copy gets a height interpolated along the
 * path that runs from the first block, through the points, to the second block. Both blocks are
 * read in one transaction, which also receives the new references, and the points are processed
 * only after point input ends. A temporary polyline through the first block, the points and the
 * second block gives each point's distance along the path. That distance's share of the total
 * length sets how far the point's height moves from the first altitude toward the second. Each
 * copy gets its Altitude text, the first block's Atskaita if it had one, and the first block's
 * text height.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Works on the active document only, and every prompt goes through its editor. Cancelling
        /// the first entity prompt ends the command before any transaction starts.
        /// </summary>
        public void InterpolateByPath()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = acDoc.Database;
            Autodesk.AutoCAD.EditorInput.Editor acEd = acDoc.Editor;

            Autodesk.AutoCAD.EditorInput.PromptEntityOptions objOptions = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nParink aukščio tašką: ");
            objOptions.SetRejectMessage("\nKlaida! Parink bloką! ");
            objOptions.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference), false);

            Autodesk.AutoCAD.EditorInput.PromptEntityResult objResult = acEd.GetEntity(objOptions);
            // Patikrinti jeigu pasirinkta kas nors tinkamo
            if (objResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                // Paimame pasirinkto bloko savybes
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.BlockReference acBr = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(objResult.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    // This name is shown in the point prompt and is also used to find the block
                    // definition that the new references are made from.
                    string OriginName = acBr.OriginName();
                    
                    // Attributes are looked up by tag in this dictionary, and only the Altitude
                    // and Atskaita tags are read from it.
                    Dictionary<string, string> d = acBr.GetAllAttribRefValues(acTrans);
                    if (d.ContainsKey("Altitude"))
                    {
                        string AltitudeStr = d["Altitude"];
                        if (AltitudeStr.IsNumeric())
                        {
                            Autodesk.AutoCAD.DatabaseServices.AttributeReference AltitudeRef =
                                acBr.GetAttributeReference(acTrans, "Altitude", Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            // The first block's Altitude text height is reused for both attributes
                            // of every new block.
                            double AltitudeTextHeight = AltitudeRef.Height;
                            // Every interpolated value is later formatted with the digit count
                            // that is taken here from the first altitude text.
                            int DigitsAfterDecimal = MyFunctions.DigitsAfterDecimal(AltitudeStr);

                            string AtskaitaStr = "";
                            // Atskaita is optional, and this flag tells an absent attribute apart
                            // from one whose text is empty.
                            bool ArExistsAtskaita = false;
                            if (d.ContainsKey("Atskaita"))
                            {
                                AtskaitaStr = d["Atskaita"];
                                ArExistsAtskaita = true;
                            }

                            // Tęsiame. PIRMAS VERTINAMAS

                            objOptions.Message = "\nParink aukščio tašką interpoliavimui: ";

                            // The same options object is reused, so the second pick is also
                            // limited to block references and keeps the same reject message.
                            objResult = acEd.GetEntity(objOptions);

                            // Patikrinti jeigu pasirinkta kas nors tinkamo
                            if (objResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                Autodesk.AutoCAD.DatabaseServices.BlockReference acBr2 =
                                    (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(objResult.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                Dictionary<string, string> d2 = acBr2.GetAllAttribRefValues(acTrans);

                                if (d2.ContainsKey("Altitude"))
                                {
                                    string AltitudeStr2 = d2["Altitude"];
                                    if (AltitudeStr2.IsNumeric())
                                    {
                                        // The check below accepts the pair unless both blocks
                                        // carry Atskaita with different texts. When the first
                                        // block has none, the second block's value is not compared
                                        // at all.
                                        string AtskaitaStr2 = "";
                                        bool ArExistsAtskaita2 = false;
                                        if (d2.ContainsKey("Atskaita"))
                                        {
                                            AtskaitaStr2 = d2["Atskaita"];
                                            ArExistsAtskaita2 = true;
                                        }
                                        // jeigu abiejų blokų atskaitos lygios
                                        if ((ArExistsAtskaita && ArExistsAtskaita2 && AtskaitaStr == AtskaitaStr2) ||
                                            (ArExistsAtskaita && !ArExistsAtskaita2) || (!ArExistsAtskaita))
                                        {
                                            bool success;
                                            // HZero is the height at the start of the path
                                            // (distance 0), and H01 is the height at its end.
                                            double HZero = AltitudeStr.ToMyDouble(out success);
                                            double H01 = AltitudeStr2.ToMyDouble(out success);

                                            Autodesk.AutoCAD.Geometry.Point3dCollection acPt3dCln = new Autodesk.AutoCAD.Geometry.Point3dCollection();
                                            // Picked points are kept in pick order, and that order
                                            // also becomes the vertex order of the measuring path.
                                            Autodesk.AutoCAD.EditorInput.PromptPointOptions pPtOptss = new Autodesk.AutoCAD.EditorInput.PromptPointOptions("\nRodyk EO "
                                                + OriginName + " įterpimo tašką (užbaik su ESC): ");

                                            // prompt for the intermediate points
                                            while (true)
                                            {
                                                // Any status other than OK, such as Esc, stops
                                                // collecting points, and the points picked so far
                                                // are kept.
                                                Autodesk.AutoCAD.EditorInput.PromptPointResult pPtRes2 = acEd.GetPoint(pPtOptss);
                                                if (pPtRes2.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                {
                                                    break;
                                                }
                                                acPt3dCln.Add(pPtRes2.Value);
                                            }

                                            // If no points were picked, nothing is created and the
                                            // transaction still commits with no changes.
                                            if (acPt3dCln.Count > 0)
                                            {
                                                Autodesk.AutoCAD.DatabaseServices.BlockTable acBlkTbl = (Autodesk.AutoCAD.DatabaseServices.BlockTable)acTrans.GetObject(acCurDb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                                // The definition is found by the first block's name,
                                                // so every new reference inserts that same
                                                // definition.
                                                Autodesk.AutoCAD.DatabaseServices.ObjectId acBlkId = acBlkTbl[OriginName];
                                                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkDef = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)acTrans.GetObject(acBlkId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                                // Current space is opened for write because each new
                                                // reference is appended to it.
                                                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = acCurDb.GetCurrentSpace(acTrans, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);

                                                // This value is positive when the height falls from
                                                // the first block to the second. It is scaled by
                                                // each point's share of the path and then subtracted
                                                // from HZero.
                                                double hDiff = HZero - H01;

                                                // The polyline only serves for measuring: it is
                                                // never appended to the database and is disposed
                                                // when this block ends.
                                                using (Autodesk.AutoCAD.DatabaseServices.Polyline acPoly = new Autodesk.AutoCAD.DatabaseServices.Polyline())
                                                {
                                                int vi = 0;
                                                // Vertex 0 is the first block's insertion point
                                                // projected to XY, so all distances are measured
                                                // from it.
                                                acPoly.AddVertexAt(vi, acBr.Position.ToPoint2d(),0,0,0);
                                                foreach (Autodesk.AutoCAD.Geometry.Point3d acPt3d in acPt3dCln)
                                                {
                                                    vi++;
                                                    acPoly.AddVertexAt(vi, acPt3d.ToPoint2d(), 0, 0, 0);
                                                }
                                                // Appending at NumberOfVertices puts the second
                                                // block last, so the full length runs from the first
                                                // block through every point to the second block.
                                                acPoly.AddVertexAt(acPoly.NumberOfVertices, acBr2.Position.ToPoint2d(), 0, 0, 0);

                                                foreach (Autodesk.AutoCAD.Geometry.Point3d acPt3d in acPt3dCln)
                                                {
                                                    // The point is given the polyline's elevation so
                                                    // that it lies on the 2D polyline, and the call then
                                                    // returns the path length from vertex 0 up to that
                                                    // vertex.
                                                    double DistAtPoint = acPoly.GetDistAtPoint(new Autodesk.AutoCAD.Geometry.Point3d(acPt3d.X, acPt3d.Y, acPoly.Elevation));
                                                    // Example: with a path length of 20 and a point at
                                                    // distance 5, SomePart is 0.25. With HZero 10 and
                                                    // H01 4, hDiff is 6, so hDiffPart is 1.5 and newElev
                                                    // is 8.5.
                                                    double SomePart = (DistAtPoint / acPoly.Length);
                                                    double hDiffPart =  hDiff * SomePart;
                                                    double newElev = HZero - hDiffPart; //new_elev
                                                    // The new block keeps the picked XY position but
                                                    // takes the interpolated height as its Z.
                                                    Autodesk.AutoCAD.Geometry.Point3d acPt3dNew = new Autodesk.AutoCAD.Geometry.Point3d(acPt3d.X, acPt3d.Y, newElev);

                                                    // Skaičiuojame Atributo reikšmę
                                                    string newElevStr1 = newElev.AsString(DigitsAfterDecimal);

                                                    Autodesk.AutoCAD.DatabaseServices.BlockReference acBtRfc =
                                                    new Autodesk.AutoCAD.DatabaseServices.BlockReference(acPt3dNew, acBlkId);
                                                    // The scale on all axes comes from the drawing's
                                                    // linetype scale, not from the first block's scale.
                                                    acBtRfc.ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(acCurDb.Ltscale);
                                                    acBlkTblRec.AppendEntity(acBtRfc);
                                                    // The reference has to be in the database and the
                                                    // transaction before attribute references are
                                                    // attached to it on the next step.
                                                    acTrans.AddNewlyCreatedDBObject(acBtRfc, true);

                                                    // The Altitude and Atskaita lookups below depend on
                                                    // the attributes that are attached here from the
                                                    // definition.
                                                    acBtRfc.NewBlockRefAppendAttribFromBlockDef(acTrans, acBlkDef);

                                                    // Set Altitude text
                                                    Autodesk.AutoCAD.DatabaseServices.AttributeReference acAtrRfr = acBtRfc.GetAttributeReference(acTrans, "Altitude", Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                                                    acAtrRfr.TextString = newElevStr1;
                                                    acAtrRfr.Height = AltitudeTextHeight;

                                                    // Atskaita is copied from the first block only, and
                                                    // the second block's value is never written.
                                                    if (ArExistsAtskaita)
                                                    {
                                                        // Set Atskaita text
                                                        acAtrRfr = acBtRfc.GetAttributeReference(acTrans, "Atskaita", Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                                                        acAtrRfr.TextString = AtskaitaStr;
                                                        acAtrRfr.Height = AltitudeTextHeight;
                                                    }

                                                    Autodesk.AutoCAD.DatabaseServices.Entity acEnt = acBtRfc;
                                                    // The new reference is passed as an Entity by ref,
                                                    // and the first block is the source of the copied
                                                    // properties.
                                                    acBr.CopyProperties(ref acEnt, false);
                                                }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            acEd.WriteMessage("\nNesutampa altitudės atskaitos! Komanda nutraukta! ");
                                        }
                                    }
                                    else
                                    {
                                        acEd.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! ");
                                    }
                                }
                                else
                                {
                                    acEd.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! ");
                                }
                            }
                        }
                        else
                        {
                            acEd.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! ");
                        }
                    }
                    else
                    {
                        acEd.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! ");
                    }

                    // The commit also runs after the error messages and after a cancelled second
                    // pick, when nothing has been changed.
                    acTrans.Commit();
                }
            }
        }
    }
}
