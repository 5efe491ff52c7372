/*
 * Two editor commands that add annotations to the active drawing's current space, each inside its
 * own transaction. The first builds a selection filter from a configured set of linetype names and
 * repeatedly asks for polylines. For each round it asks for a starting number, then places one
 * attribute block per polyline at a position taken from that polyline. Each block is labelled with
 * the polyline's length, XData values and a running number. The second asks for a point and places
 * a single fixed text line there.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public void SKADA_NuotekuTinklo_Duomenys()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            HashSet<string> kadastrinesNuotLin = MyCommands.DataSet.TIO.VFLtinkluLinijos;
            // The filter needs five fixed entries (AND open, start type, OR open, OR close, AND
            // close) plus one linetype entry per name; with 3 names the array has 8 slots.
            TypedValue[] typedValue = new TypedValue[kadastrinesNuotLin.Count + 5];
            typedValue.SetValue(new TypedValue(-4, "<AND"), 0);
            typedValue.SetValue(new TypedValue((Int32)DxfCode.Start, "LWPOLYLINE"), 1);
            typedValue.SetValue(new TypedValue(-4, "<OR"), 2);
            // Starting at 2 means the first linetype name lands at index 3, right after "<OR";
            // with 3 names they fill 3..5, "OR>" goes to 6 and "AND>" to 7.
            int i = 2;
            foreach (string sl in kadastrinesNuotLin)
            {
                i = i + 1;
                // Group code 6 is the DXF linetype name, so only polylines drawn with one of the
                // listed linetypes pass the filter.
                typedValue.SetValue(new TypedValue(6, sl), i);
            }
            typedValue.SetValue(new TypedValue(-4, "OR>"), i + 1);
            typedValue.SetValue(new TypedValue(-4, "AND>"), i + 2);

            PromptSelectionOptions pselOpt = new PromptSelectionOptions();
            pselOpt.MessageForAdding = "\nParink vandentiekio arba nuotekų šalinimo tinklo liniją (įvesk _ALL visoms): ";
            SelectionFilter selectionFilter = new SelectionFilter(typedValue);
            // The counter lives outside the loop, so each new round offers the number after the
            // last one used as its default.
            int liniNr = 1;
            PromptSelectionResult selRes = ed.GetSelection(pselOpt, selectionFilter);
            // Rounds repeat until a selection prompt ends without OK, for example when it is
            // cancelled.
            while (selRes.Status == PromptStatus.OK)
            {
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    PromptIntegerOptions pintoption = new PromptIntegerOptions("\nĮrašyk žymėjimo plane pradžios numerį: ");
                    pintoption.AllowZero = false;
                    pintoption.AllowNegative = false;
                    pintoption.DefaultValue = liniNr;
                    pintoption.UseDefaultValue = true;
                    pintoption.AllowNone = false;
                    PromptIntegerResult pintres = ed.GetInteger(pintoption);
                    // Leaving here ends the whole command; this round's transaction is disposed
                    // without Commit, so nothing from this round is kept.
                    if (pintres.Status != PromptStatus.OK) return;
                    liniNr = pintres.Value;
                    BlockTable blocktable = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord currentblocktablerecord = MyExtensions.GetCurrentSpace(db, transaction, OpenMode.ForWrite);
                    MyExtensions.SetLayer(db, transaction, "pazymejimai_VandNuotSalinTinkl", 7, "continuous", (Int16)LineWeight.ByLineWeightDefault, "Vandentiekio arba nuotekų šalinimo tinklo kadastro duomenys", true, false);
                    string blrKadastroDuomenys = "NuotSalinTinkl_NuotLinAtkarpa";
                    List<string> xnames = new List<string>() { "Medziaga", "Diam_isor", "Diam_vid" };
                    foreach (SelectedObject selOb in selRes.Value)
                    {
                        ObjectId linijosId = selOb.ObjectId;
                        Polyline plin = (Polyline)transaction.GetObject(linijosId, OpenMode.ForRead);
                        string klTip = "";
                        // The prefix depends only on how the linetype name starts; any other
                        // linetype gives an empty prefix and a bare number as the label.
                        if (plin.Linetype.StartsWith("36")) klTip = "F-";
                        else if (plin.Linetype.StartsWith("37")) klTip = "L-";
                        else if (plin.Linetype.StartsWith("35")) klTip = "V-";

                        Dictionary<string, string> xDVals = MyExtensions.GetXDataValuesGKTR2020(plin, xnames);
                        // The block definition is copied from the template database when the
                        // drawing does not yet contain it.
                        if (blocktable.Has(blrKadastroDuomenys) == false)
                        {
                            MyExtensions.CopyReplaceBlockFromTemplateDatabase(db, transaction, blrKadastroDuomenys, MyCommands.SKadaTemplateDatabase);
                        }
                        ObjectId blrId = blocktable[blrKadastroDuomenys];
                        BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(blrId, OpenMode.ForRead);
                        Point3d blrInsPt = MyExtensions.GetIdBlockRefPosition(plin);
                        BlockReference blockRef = new BlockReference(blrInsPt, blockTableRecord.ObjectId);
                        blockRef.SetDatabaseDefaults();
                        // The block is scaled uniformly by the drawing's LTSCALE value.
                        blockRef.ScaleFactors = new Scale3d(db.Ltscale);
                        currentblocktablerecord.AppendEntity(blockRef);
                        transaction.AddNewlyCreatedDBObject(blockRef, true);
                        // Attribute references are created from the definition here, so
                        // FillAttribRefValues2020 below has attributes to write into.
                        MyExtensions.NewBlockRefAppendAttribFromBlockDef(blockRef, transaction, blockTableRecord);
                        Dictionary<string, string> attribVals = new Dictionary<string, string>();
                        // Length is formatted by AsString with 2 as its second argument.
                        attribVals.Add("Ilgis", MyExtensions.AsString(plin.Length, 2));
                        if (xDVals.ContainsKey("Medziaga")) attribVals.Add("Medziaga", xDVals["Medziaga"]);
                        // The outer diameter wins when it is present and non-empty; otherwise the
                        // inner one is used; if both are missing or empty, no diameter value is
                        // set.
                        if (xDVals.ContainsKey("Diam_isor") && xDVals["Diam_isor"].Length > 0) attribVals.Add("Skersmuo", xDVals["Diam_isor"]);
                        else if (xDVals.ContainsKey("Diam_vid") && xDVals["Diam_vid"].Length > 0) attribVals.Add("Skersmuo", xDVals["Diam_vid"]);
                        // With start number 5 and an "F-" linetype, the first label is "F-5" and
                        // the next polyline in the round gets "F-6".
                        attribVals.Add("Zymejimas", klTip + liniNr.ToString());
                        liniNr = liniNr + 1;
                        MyExtensions.FillAttribRefValues2020(blockRef, transaction, attribVals);
                    }
                    // One commit covers every block placed in this selection round.
                    transaction.Commit();
                }
                selRes = ed.GetSelection(pselOpt, selectionFilter);
            }
        }

        public void CreateText_ElektroninioDokumentoNuorasas()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            PromptPointOptions promptPointOptions = new PromptPointOptions("\nRodyk teksto „Elektroninio dokumento nuorašas“ įterpimo vietą: ");
            PromptPointResult pointRes = ed.GetPoint(promptPointOptions);
            // A cancelled point prompt leaves the drawing unchanged.
            if (pointRes.Status == PromptStatus.OK)
            {
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    // Called inside the same transaction, before the text object is created.
                    MyExtensions.CreateTextStyle_TimesNewRoman(db, transaction);
                    BlockTableRecord currentblocktablerecord = MyExtensions.GetCurrentSpace(db, transaction, OpenMode.ForWrite);
                    DBText teksts = new DBText();
                    teksts.SetDatabaseDefaults();
                    teksts.Layer = "0";
                    teksts.Linetype = "ByLayer";
                    teksts.LineWeight = LineWeight.ByLayer;
                    // Colour index 256 means ByLayer, matching the other ByLayer properties set
                    // here.
                    teksts.ColorIndex = 256;
                    teksts.Transparency = new Transparency(TransparencyMethod.ByLayer);
                    teksts.LinetypeScale = 1;
                    teksts.Position = pointRes.Value;
                    teksts.TextString = "Elektroninio dokumento nuorašas";
                    // The height is a fixed 3.0 drawing units and does not depend on LTSCALE,
                    // unlike the blocks in the method above.
                    teksts.Height = 3.0;
                    currentblocktablerecord.AppendEntity(teksts);
                    transaction.AddNewlyCreatedDBObject(teksts, true);
                    transaction.Commit();
                }
            }
        }
    }
}
