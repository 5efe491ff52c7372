/*
 * Draws a lightweight polyline through block references whose number attribute runs from a picked
 * start block to a picked end block. The start block fixes the block name, the layer, the number
 * tag (NR, NR. or NUMERIS) and an optional code tag (CODE or KODAS) with its value. The end block
 * must be a single reference with the same name on the same layer. Every visible matching
 * reference in the current space whose number lies strictly between the two ends is collected in a
 * dictionary keyed by number. The polyline's vertices follow that number order, and one
 * transaction covers every read and the final append.
 */
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void DrawPolylineByBlockRefPositions()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = acDoc.Database;
            Autodesk.AutoCAD.EditorInput.Editor acEd = acDoc.Editor;

            Autodesk.AutoCAD.EditorInput.PromptEntityOptions objOptions = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nParink polilinijos pradžios bloką: ");
            objOptions.SetRejectMessage("\nKlaida! Parink bloką! ");
            objOptions.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference), false);

            Autodesk.AutoCAD.EditorInput.PromptEntityResult objResult = acEd.GetEntity(objOptions);

            // Patikrinti jeigu pasirinkta kas nors tinkamo
            if (objResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Index 0 holds the start block and index 1 holds the end block.
                    Autodesk.AutoCAD.DatabaseServices.BlockReference[] AcBr = new Autodesk.AutoCAD.DatabaseServices.BlockReference[2];
                    AcBr[0] = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(objResult.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    // The start block's layer and name decide which references count as
                    // candidates.
                    string Layer = AcBr[0].Layer;
                    string OriginName = AcBr[0].OriginName();
                    Dictionary<string, string> d = AcBr[0].GetAllAttribRefValues(acTrans);

                    // Rasime šablono numerio atributo tagą
                    string TagNumeris = "";
                    string TagKodas = "";
                    // Tags are tried in the order NR, NR., NUMERIS, and the first one present is
                    // used for every block. Code tags are tried the same way, CODE before KODAS.
                    if (d.ContainsKey("NR")) TagNumeris = "NR";
                    else if (d.ContainsKey("NR.")) TagNumeris = "NR.";
                    else if (d.ContainsKey("NUMERIS")) TagNumeris = "NUMERIS";
                    if (d.ContainsKey("CODE")) TagKodas = "CODE";
                    else if (d.ContainsKey("KODAS")) TagKodas = "KODAS";

                    // Jeigu bloko apibrėžime yra atributai numeriui ir kodui
                    if (TagNumeris.Length > 0)
                    {
                        // nuskaityti pradžios bloko numerį ir kodą
                        string NrStr = d[TagNumeris];
                        string KodStr = "";
                        // When no code tag was found, KodStr stays empty, and each candidate's
                        // code is then also read as empty.
                        if (TagKodas.Length > 0) KodStr = d[TagKodas];

                        long NrInt1 = 0;
                        // The number has to parse as a whole long, so text such as 12.5 or 12a
                        // stops the command with the message further down.
                        bool isNumeric = long.TryParse(NrStr, out NrInt1);
                        if (isNumeric)
                        {
                            // Filtras atrenkantis tinkamus blokus-pabaigos objektus
                            Autodesk.AutoCAD.DatabaseServices.TypedValue[] acTypValBr = new Autodesk.AutoCAD.DatabaseServices.TypedValue[3];
                            acTypValBr.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "INSERT"), 0);
                            // Selection is limited to INSERT entities with the start block's name
                            // and layer, so a block that differs in either cannot be picked as the
                            // end.
                            acTypValBr.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.BlockName, OriginName), 1);
                            acTypValBr.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, Layer), 2);

                            Autodesk.AutoCAD.EditorInput.PromptSelectionOptions acSslOptOfRef2 = new Autodesk.AutoCAD.EditorInput.PromptSelectionOptions();
                            acSslOptOfRef2.MessageForAdding = "\nParink polilinijos pabaigos bloką: ";
                            // SingleOnly ends selection after one pick, so Value[0] below is the
                            // only selected object.
                            acSslOptOfRef2.SingleOnly = true; // Vienas pabaigos blokas

                            Autodesk.AutoCAD.EditorInput.SelectionFilter acSelFtrBr = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValBr);
                            Autodesk.AutoCAD.EditorInput.PromptSelectionResult acSslPrompOfRef2 = acEd.GetSelection(acSslOptOfRef2, acSelFtrBr);

                            // Jeigu parinktas polilinijos pabaigos blokas
                            if (acSslPrompOfRef2.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                AcBr[1] = (Autodesk.AutoCAD.DatabaseServices.BlockReference)
                                    acTrans.GetObject(acSslPrompOfRef2.Value[0].ObjectId,
                                    Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                                d = AcBr[1].GetAllAttribRefValues(acTrans);
                                string NrStr2 = "";
                                // The end block is read with the start block's number tag. If it
                                // lacks that tag, the empty string fails to parse and the command
                                // stops.
                                if (d.ContainsKey(TagNumeris)) NrStr2 = d[TagNumeris];
                                long NrInt2 = 0;
                                isNumeric = long.TryParse(NrStr2, out NrInt2);
                                if (isNumeric)
                                {
                                    // Equal numbers would leave no range between them and would
                                    // also collide as dictionary keys.
                                    if (NrInt1 != NrInt2)
                                    {
                                        // Prasukti į priekį
                                        SortedDictionary<long, Autodesk.AutoCAD.Geometry.Point2d> PolyDict = new SortedDictionary<long, Autodesk.AutoCAD.Geometry.Point2d>();
                                        // Both end blocks go into the dictionary first. The strict
                                        // range test below excludes their numbers, so their
                                        // entries are never replaced.
                                        PolyDict.Add(NrInt1, AcBr[0].Position.ToPoint2d());
                                        PolyDict.Add(NrInt2, AcBr[1].Position.ToPoint2d());

                                        // Rasti visus blokus, kurie turi tokį patį pavadinimą, layerį ir numerio atributą; visus pridėti į sarašą PolyDict
                                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec2 = acCurDb.GetCurrentSpace(acTrans, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                        // Every object in the current space is scanned, and only
                                        // INSERT objects are opened.
                                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId acObjIdl in acBlkTblRec2)
                                        {
                                            string DXFNameOfObj = acObjIdl.ObjectClass.DxfName;
                                            if (DXFNameOfObj == "INSERT")
                                            {
                                                Autodesk.AutoCAD.DatabaseServices.BlockReference Br = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(acObjIdl, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                                // Hidden references, and references with another
                                                // name or layer, are skipped even when their number
                                                // is in range.
                                                if (Br.OriginName() == OriginName && Br.Layer == Layer && Br.Visible)
                                                {
                                                    d = Br.GetAllAttribRefValues(acTrans);
                                                    string NrStr3 = "";
                                                    if (d.ContainsKey(TagNumeris)) NrStr3 = d[TagNumeris];
                                                    string KodStr3 = "";
                                                    if (d.ContainsKey(TagKodas)) KodStr3 = d[TagKodas];
                                                    long NrInt3 = 0;
                                                    isNumeric = long.TryParse(NrStr3, out NrInt3);
                                                    // A candidate needs a number that parses and the
                                                    // same code text as the start block. When two
                                                    // references share a number, the first one met in
                                                    // the scan supplies the vertex.
                                                    if (isNumeric && KodStr == KodStr3)
                                                    {
                                                        // The range works in either direction. For ends 7
                                                        // and 3, numbers 4, 5 and 6 are taken, while 3 and 7
                                                        // themselves are not.
                                                        if ((NrInt3 > NrInt1 && NrInt3 < NrInt2) || (NrInt3 < NrInt1 && NrInt3 > NrInt2))
                                                        {
                                                            // add to list only unique numbers
                                                            if (!PolyDict.ContainsKey(NrInt3)) PolyDict.Add(NrInt3, Br.Position.ToPoint2d());
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Sukuriame polilinija
                                        Autodesk.AutoCAD.DatabaseServices.Polyline acPoly = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                                        acPoly.SetDatabaseDefaults();
                                        int iii = -1;
                                        // Vertices follow ascending number, so the polyline always
                                        // starts at the lower-numbered end. For start 7 and end 3,
                                        // the first vertex is the end block's position.
                                        var OrderedPolyDict = PolyDict.OrderBy(key => key.Key);
                                        foreach (KeyValuePair<long, Autodesk.AutoCAD.Geometry.Point2d> kvp in OrderedPolyDict)
                                        {
                                            iii++;
                                            // Only the XY of each position is used, and bulge and
                                            // widths are zero, so every segment is straight.
                                            acPoly.AddVertexAt(iii, kvp.Value, 0, 0, 0);
                                        }
                                        // Current space was opened for read during the scan and is
                                        // upgraded just before the append.
                                        acBlkTblRec2.UpgradeOpen();
                                        acBlkTblRec2.AppendEntity(acPoly);
                                        acTrans.AddNewlyCreatedDBObject(acPoly, true);
                                    }
                                    else
                                    {
                                        acEd.WriteMessage("\nKlaida! Polilinijos pradžios ir pabaigos bloko numeriai yra lygūs! ");
                                    }
                                }
                                else
                                {
                                    acEd.WriteMessage("\nKlaida! Polilinijos pabaigos bloko numeris nėra skaičius! ");
                                }
                            }
                            else
                            {
                                acEd.WriteMessage("\nKomanda nutraukta! Neparinktas polilinijos pabaigos blokas! ");
                            }
                        }
                        else
                        {
                            acEd.WriteMessage("\nKlaida! Polilinijos pradžios bloko numeris nėra skaičius! ");
                        }
                    }
                    else
                    {
                        acEd.WriteMessage("\nKlaida! Blokas neturi atributo „NUMERIS“ arba „NR“ arba „NR.“! ");
                    }
                    // The commit also runs after the error messages, when nothing was added.
                    acTrans.Commit();
                }
            }
            else
            {
                acEd.WriteMessage("\nKomanda nutraukta! Neparinktas polilinijos pradžios blokas! ");
            }
        }
    }
}
