/*
 * Two editor commands that add annotation to the active drawing. The first repeatedly asks the
 * user for lightweight polylines whose linetype is in a configured list and for a starting number.
 * For each chosen polyline it inserts a label block at a position taken from the polyline and
 * fills the block's attributes from the polyline's length and extended data, plus a running label.
 * The running number carries over between selection rounds. The second command places a fixed text
 * string at a picked point in the current space.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;

using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace SkaiTopas {
    public partial class MyDwgFunctions {
        public void SKADA_NuotekuTinklo_Duomenys() {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // The filter needs five fixed entries plus one per configured linetype: "<AND", the
            // entity type, "<OR", the linetypes, "OR>" and "AND>". For example, with 2 linetypes
            // the array has 7 slots, the linetypes fill indices 3 and 4, and the closing operators
            // go to indices 5 and 6.
            TypedValue[] vndTinkluLinijaFltr = new TypedValue[MyCommands.DataSet.TIO.VFLtinkluLinijos.Count + 5];
            vndTinkluLinijaFltr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
            vndTinkluLinijaFltr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 1);
            vndTinkluLinijaFltr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 2);

            // The counter starts at the index of "<OR", so the first linetype goes to index 3 and,
            // after the loop, the counter points at the last linetype.
            int o = 2;
            foreach (string linij in MyCommands.DataSet.TIO.VFLtinkluLinijos)
            {
                o++;
                vndTinkluLinijaFltr.SetValue(new TypedValue((int)DxfCode.LinetypeName, linij), o);
            }
            vndTinkluLinijaFltr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), o + 1);
            vndTinkluLinijaFltr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), o + 2);

            PromptSelectionOptions vTinklLiniPrompt = new PromptSelectionOptions
            {
                MessageForAdding = "\nParink vandentiekio arba nuotekų šalinimo tinklo liniją (įvesk _ALL visoms): "
            };

            SelectionFilter vFltr= new SelectionFilter(vndTinkluLinijaFltr);     // Nurodom filtrą

            // This number lives outside the loop, so it survives between selection rounds and
            // becomes the default for the next starting-number prompt.
            int tinklPoligonoNumeris = 1;

            // The command repeats until the user cancels either the selection prompt or the number
            // prompt. Each completed round is committed on its own.
            while (true) {
                PromptSelectionResult vTinklLiniNaudotojoParinkto = ed.GetSelection(vTinklLiniPrompt, vFltr);

                if (vTinklLiniNaudotojoParinkto.Status != PromptStatus.OK)
                    return;

                using (Transaction vTinklLiniTransakcija = db.TransactionManager.StartTransaction()) {
                    PromptIntegerOptions vTinklLiniPromptasN = new PromptIntegerOptions("\nĮrašyk žymėjimo plane pradžios numerį: ")
                    {
                        AllowZero = false,
                        AllowNegative = false,
                        DefaultValue = tinklPoligonoNumeris,
                        UseDefaultValue = true,
                        AllowNone = false
                    };
                    PromptIntegerResult vTinklLiniPromptoSpr = ed.GetInteger(vTinklLiniPromptasN);
                    // Returning here leaves the using block without Commit, so nothing from this
                    // round is kept. Earlier rounds are already committed.
                    if (vTinklLiniPromptoSpr.Status != PromptStatus.OK)
                        return;
                    // The value is taken as entered or defaulted.
                    tinklPoligonoNumeris = vTinklLiniPromptoSpr.Value;

                    BlockTable tinklLiniBl = (BlockTable)vTinklLiniTransakcija.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord tinklLiniEss = db.GetCurrentSpace(vTinklLiniTransakcija, OpenMode.ForWrite);

                    db.SetLayer(vTinklLiniTransakcija, "pazymejimai_VandNuotSalinTinkl", 7, "continuous", (int)LineWeight.ByLineWeightDefault, "Vandentiekio arba nuotekų šalinimo tinklo kadastro duomenys", true, false);

                    string vTinklLiniBlEtalPav = "NuotSalinTinkl_NuotLinAtkarpa";
                    List<string> vTinklLiniBlEtalRekvizitai = new List<string>() { "Medziaga", "Diam_isor", "Diam_vid" }; //{ } gali būti ir nenurodyti visi rekvizitai

                    foreach (SelectedObject vTinklLiniSelObj in vTinklLiniNaudotojoParinkto.Value)
                    {
                        ObjectId vTinklLinijosId = vTinklLiniSelObj.ObjectId;
                        // The cast is expected to succeed because the selection filter only admits
                        // LWPOLYLINE entities.
                        Polyline vTinklLiniIsKreives = (Polyline)vTinklLiniTransakcija.GetObject(vTinklLinijosId, OpenMode.ForRead);

                        string vTinklLinijosTipas = "";
                        // The label prefix depends on the first two characters of the linetype
                        // name. Any other linetype leaves the prefix empty, so the label is the
                        // number alone.
                        if (vTinklLiniIsKreives.Linetype.StartsWith("36")) {
                            vTinklLinijosTipas = "F-";
                        }
                        else if (vTinklLiniIsKreives.Linetype.StartsWith("37"))
                        {
                            vTinklLinijosTipas = "L-";
                        }
                        else if (vTinklLiniIsKreives.Linetype.StartsWith("35"))
                        {
                            vTinklLinijosTipas = "V-";
                        };

                        Dictionary<string, string> vTinklLiniXDatos = vTinklLiniIsKreives.GetXDataValuesGKTR2020(vTinklLiniBlEtalRekvizitai);

                        //{ } {Tikrinu ar bloko etalonas yra esamame brėžinyje, jeigu nerastas įterpiami iš šablono}
                        if (!tinklLiniBl.Has(vTinklLiniBlEtalPav))
                        {
                           db.CopyReplaceBlockFromTemplateDatabase(vTinklLiniTransakcija, vTinklLiniBlEtalPav, MyCommands.SKadaTemplateDatabase);

                        }

                        ObjectId objObjectId = tinklLiniBl[vTinklLiniBlEtalPav]; //{ }  Gaunam bloko id

                        BlockTableRecord ex_block = (BlockTableRecord)vTinklLiniTransakcija.GetObject(objObjectId, OpenMode.ForRead); //{ }  Išrenkam bloko objektą

                        Point3d ptIns = vTinklLiniIsKreives.GetIdBlockRefPosition();

                        BlockReference objLine = new BlockReference(ptIns, ex_block.ObjectId);
                        objLine.SetDatabaseDefaults();

                        // Uses a uniform block scale equal to the drawing's global linetype scale.
                        objLine.ScaleFactors = new Scale3d(db.Ltscale);

                        tinklLiniEss.AppendEntity(objLine);
                        vTinklLiniTransakcija.AddNewlyCreatedDBObject(objLine, true);

                        // Creates the attribute references from the block definition first, so the
                        // values filled below have references to go into.
                        objLine.NewBlockRefAppendAttribFromBlockDef(vTinklLiniTransakcija, ex_block);
                        Dictionary<string, string> vTinklLiniIzkarpTabelesAtt = new Dictionary<string, string>();
                        vTinklLiniIzkarpTabelesAtt.Add("Ilgis", vTinklLiniIsKreives.Length.AsString(2));

                        if (vTinklLiniXDatos.ContainsKey("Medziaga")) vTinklLiniIzkarpTabelesAtt.Add("Medziaga", vTinklLiniXDatos["Medziaga"]);

                        // The outer diameter is used when present and non-empty. Otherwise the
                        // inner diameter is used. If neither is usable, no "Skersmuo" value is
                        // supplied. "Medziaga" is copied even when it is empty.
                        if (vTinklLiniXDatos.ContainsKey("Diam_isor") && vTinklLiniXDatos["Diam_isor"].Length > 0) vTinklLiniIzkarpTabelesAtt.Add("Skersmuo", vTinklLiniXDatos["Diam_isor"]);
                        else if (vTinklLiniXDatos.ContainsKey("Diam_vid") && vTinklLiniXDatos["Diam_vid"].Length > 0) vTinklLiniIzkarpTabelesAtt.Add("Skersmuo", vTinklLiniXDatos["Diam_vid"]);

                        vTinklLiniIzkarpTabelesAtt.Add("Zymejimas", vTinklLinijosTipas + tinklPoligonoNumeris.ToString());
                        // The number increases once per polyline in selection order. For example,
                        // a start of 5 with three polylines gives labels 5, 6 and 7, and 8 becomes
                        // the next default.
                        tinklPoligonoNumeris++;

                        objLine.FillAttribRefValues2020(vTinklLiniTransakcija, vTinklLiniIzkarpTabelesAtt, null);
                    }
                    // A single commit covers the layer, any copied block and all the block
                    // references made in this round.
                    vTinklLiniTransakcija.Commit();
                }                
            }
        }


        /// <summary>
        /// Asks for one point and, unless the prompt is cancelled, adds a single-line text with a
        /// fixed wording and height 3 to the current space.
        /// </summary>
        public void CreateText_ElektroninioDokumentoNuorasas()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            PromptPointOptions vTekstoTaskoPk = new PromptPointOptions("\nRodyk teksto „Elektroninio dokumento nuorašas“ įterpimo vietą: ");
            PromptPointResult vTekstoTiesTasko = ed.GetPoint(vTekstoTaskoPk);

            if (vTekstoTiesTasko.Status == PromptStatus.OK)
            {
                using (Transaction teksto_raus_tr = db.TransactionManager.StartTransaction())
                {
                    db.CreateTextStyle_TimesNewRoman(teksto_raus_tr); // Užtikrinam kad yra šriftas

                    BlockTableRecord teks_bl_table = db.GetCurrentSpace(teksto_raus_tr, OpenMode.ForWrite);

                    DBText objText = new DBText();
                    // The defaults are applied first, so the explicit layer and ByLayer settings
                    // below replace them rather than being replaced by them.
                    objText.SetDatabaseDefaults();
                    objText.Layer = "0";
                    objText.Linetype = "ByLayer";
                    objText.LineWeight = LineWeight.ByLayer;
                    objText.ColorIndex = 256; // ByLayer
                    objText.Transparency = new Transparency(TransparencyMethod.ByLayer); //{Skaidrumas}
                    objText.LinetypeScale = 1;

                    objText.Position = vTekstoTiesTasko.Value;
                    objText.TextString = "Elektroninio dokumento nuorašas";
                    objText.Height = 3;

                    teks_bl_table.AppendEntity(objText);
                    teksto_raus_tr.AddNewlyCreatedDBObject(objText, true);

                    teksto_raus_tr.Commit();
                }
            }
        }
    }
}
