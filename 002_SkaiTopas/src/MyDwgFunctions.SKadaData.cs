/*
 * Provides five drawing commands for the active BricsCAD document. One intersects hatches and
 * exports the results to CSV. One places annotation blocks at selected point blocks. One labels
 * the mean depth of a pipe from four picked height blocks. One numbers and annotates pipeline
 * polylines. One inserts a fixed text line. Each command gets the document, editor and database
 * from MdiActiveDocument, prompts the user, does its work in one transaction on the current space
 * and commits it. The only shared inputs are the static lists and the template database reached
 * through MyCommands.
 */
using System;
using System.ComponentModel;

using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using ClipperLib;
using Teigha.Colors;
using System.Collections.Generic;
using System.IO;
using Bricscad.PlottingServices;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using Teigha.Runtime;
using ProgressCard;
using System.Diagnostics.Eventing.Reader;
using InformationStore;
using System.Security.AccessControl;
using Teigha.Internal;
using Newtonsoft.Json.Linq;
using System.Data.Odbc;
using Teigha.GraphicsSystem;
using Teigha.MacInternal;
using System.Collections;
using Teigha.Rendering;
using Bricscad.ApplicationServices.Range;
using CommandSet;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Search;
using MimeKit;
using Application = Bricscad.ApplicationServices.Application;

namespace SkaiTopas
{
    public class MyDwgFunctions
    {
        /// <summary>
        /// Intersects one picked hatch with every hatch in the current space that sits on the layer
        /// of a second picked hatch. Each non-empty overlap is drawn as a new solid hatch on the
        /// output layer. Each overlap can also add one CSV row, holding the overlapped hatch's
        /// xdata strings followed by the overlap area.
        /// </summary>
        public void GetAreaIntersectionsData()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            PromptEntityOptions prO = new PromptEntityOptions("\nParink teritoriją (brūkšniavimą): ");
            prO.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            // Passing false for exact match lets classes derived from Hatch be picked too.
            prO.AddAllowedClass(typeof(Hatch), false);
            var per = ed.GetEntity(prO);

            if (per.Status == PromptStatus.OK)
            {
                // The second hatch supplies only the layer filter and the CSV column names. If it
                // lies in the current space, it is itself among the hatches intersected later.
                PromptEntityOptions prO2 = new PromptEntityOptions("\nParink vieną iš sankirtos teritorijų (brūkšniavimų) filtravimui pagal sluoksnį: ");
                prO2.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
                prO2.AddAllowedClass(typeof(Hatch), false);
                var per2 = ed.GetEntity(prO2);

                if (per2.Status == PromptStatus.OK)
                {
                    using (Transaction myT = db.TransactionManager.StartTransaction())
                    {
                        // All results go on this layer. Everything already on it in the current
                        // space is erased first, so running the command again replaces earlier
                        // results instead of stacking them.
                        var myStLayer = "_Teritoriju_sankirtos";

                        Hatch ht = (Hatch)myT.GetObject(per.ObjectId, OpenMode.ForRead);
                        Hatch ht2 = (Hatch)myT.GetObject(per2.ObjectId, OpenMode.ForRead);
                        var MyHt2Layer = ht2.Layer;

                        // One Clipper instance is reused for every candidate hatch; it is cleared
                        // before each pair is added.
                        Clipper cl = new Clipper();
                        // Clipper works on integer (long) coordinates. The same factor is passed
                        // to both ToClippPaths and ToHatchLoops, so the conversion into Clipper
                        // and back out uses one value.
                        long scale = 1000000000;
                        // The first hatch is converted once and reused as the subject path for
                        // every candidate.
                        var pgs0 = ht.ToClippPaths(scale);

                        // The current space is opened for write because result hatches are
                        // appended to it and old results are erased from it.
                        BlockTableRecord modelSpace = db.GetCurrentSpace(myT, OpenMode.ForWrite);

                        IEnumerator modSpEn = modelSpace.GetEnumerator();

                        while (modSpEn.MoveNext())
                        {
                            // Entities are opened for read and upgraded only when they are on the
                            // output layer, so other entities are never write-opened.
                            Entity ent = (Entity)myT.GetObject((ObjectId)modSpEn.Current, OpenMode.ForRead);
                            if (ent.Layer == myStLayer)
                            {
                                ent.UpgradeOpen();
                                // The erase happens before the save dialog. The transaction is
                                // committed even when the dialog is cancelled, so old results
                                // disappear in that case too.
                                ent.Erase();
                            }
                        }

                        // UTF8 Encoding without BOM
                        var encodingWithoutBOM = new UTF8Encoding(false);

                        // The default file name ends with today's date in the current culture's
                        // short date format.
                        string nF = "Teritoriju_sankirtos_duomenys_" + DateTime.Today.ToShortDateString();
                        var SDF = new SaveFileDialog();
                        SDF.Filter = "CSV file|*.csv";
                        SDF.Title = "Save CSV file";
                        SDF.FileName = nF;
                        SDF.RestoreDirectory = true;
                        // The dialog starts in the folder of the drawing file.
                        SDF.InitialDirectory = Path.GetDirectoryName(doc.Name);

                        var dResult = SDF.ShowDialog();
                        if (dResult == DialogResult.OK)
                        {
                            // read all xdata apps for an object
                            List<string> myXdataAppsList = new List<string>();
                            // The CSV columns come only from the second hatch's registered
                            // application names, deduplicated and kept in first-seen order. Apps
                            // found only on other hatches get no column.
                            ResultBuffer rb = ht2.XData;
                            if (rb != null)
                            {
                                var rbEn = rb.GetEnumerator();
                                while (rbEn.MoveNext())
                                {
                                    var tV = rbEn.Current;
                                    if (tV.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                                    {
                                        var appN = tV.Value.ToString();
                                        if (!myXdataAppsList.Contains(appN))
                                        {
                                            myXdataAppsList.Add(appN);
                                        }
                                    }
                                }
                            }
                            // append all xdata apps to export csv to column names
                            var StandardColNames = "";
                            // Builds the header with a trailing comma after each app name. For
                            // example, apps APP1 and APP2 give "APP1,APP2," and then the area
                            // column name and a newline. With no apps, the header is the area
                            // column alone.
                            for (int iC = 0; iC < myXdataAppsList.Count; iC++)
                            {
                                if (iC == 0)
                                {
                                    StandardColNames = myXdataAppsList[iC] + ",";
                                }
                                else
                                {
                                    StandardColNames = StandardColNames + myXdataAppsList[iC] + ",";
                                }
                            }
                            StandardColNames = StandardColNames + "SKAITOP2_SANKIRTOS_PLOTAS_m²" + Environment.NewLine;

                            // The current space is walked a second time, after the erase, to find
                            // the candidate hatches.
                            var modSpEn2 = modelSpace.GetEnumerator();

                            while (modSpEn2.MoveNext())
                            {
                                var idSc = (ObjectId)modSpEn2.Current;
                                // The DXF class name is read from the ObjectId without opening the
                                // object, so non-hatch entities are skipped cheaply.
                                if (idSc.ObjectClass.DxfName == "HATCH")
                                {
                                    Hatch ht3 = (Hatch)myT.GetObject(idSc, OpenMode.ForRead);
                                    // The layer match is an exact string comparison with the
                                    // second hatch's layer.
                                    if (ht3.Layer == MyHt2Layer)
                                    {
                                        // sankirtos
                                        cl.Clear();
                                        // The first hatch is the subject and the candidate is the
                                        // clip. Both are closed paths, and the intersection uses
                                        // the non-zero fill rule.
                                        cl.AddPaths(pgs0, PolyType.ptSubject, true);
                                        cl.AddPaths(ht3.ToClippPaths(scale), PolyType.ptClip, true);

                                        // try to find out if it is area
                                        PolyTree solution = new PolyTree();
                                        cl.Execute(ClipType.ctIntersection, solution, PolyFillType.pftNonZero);
                                        // Total counts every node in the PolyTree. Zero means the
                                        // two areas do not overlap, and then nothing is drawn or
                                        // written for this candidate.
                                        if (solution.Total > 0)
                                        {
                                            bool tH6;
                                            var hatchLoops = solution.ToHatchLoops(out tH6, scale);
                                            Hatch newHt = new Hatch();
                                            // The new hatch is appended to the space and
                                            // registered with the transaction before its loops are
                                            // added.
                                            modelSpace.AppendEntity(newHt);
                                            myT.AddNewlyCreatedDBObject(newHt, true);
                                            foreach (var hatchLoop in hatchLoops)
                                            {
                                                newHt.AppendLoop(hatchLoop);
                                            }

                                            var myHalfStLayer = "Laikinas teritorijų sankirtų sluoksnis";
                                            // Setting a Layer name that does not exist in the
                                            // layer table fails, so the output layer is created or
                                            // updated here before it is assigned. This runs once
                                            // per overlap.
                                            db.SetLayer(myT, myStLayer, 1, "continuous", LineWeight.ByLineWeightDefault, myHalfStLayer, false, false);
                                            newHt.Layer = myStLayer;
                                            // solid hatch pattern
                                            newHt.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");

                                            // color by layer and transparency level 50
                                            newHt.Transparency = new Transparency(50);
                                            newHt.LineWeight = LineWeight.ByLayer;
                                            newHt.ColorIndex = 256;
                                            newHt.Linetype = "Continuous";

                                            // set the hatch to non-associative                         
                                            newHt.Associative = false;
                                            newHt.HatchStyle = HatchStyle.Normal;

                                            // Builds the hatch geometry from the appended loops.
                                            // The Area written to the CSV row later is read from
                                            // this hatch.
                                            newHt.EvaluateHatch(true);

                                            // read all xdata values of the intersected hatch by app name
                                            rb = ht3.XData;
                                            if (rb != null)
                                            {
                                                // key is app name, value is app xdata
                                                var myDictProps = new Dictionary<string, string> { };
                                                var myDictKey = "";
                                                var rbEn = rb.GetEnumerator();
                                                while (rbEn.MoveNext())
                                                {
                                                    var tV = rbEn.Current;
                                                    switch (tV.TypeCode)
                                                    {
                                                        // A string value is kept only after an app name has
                                                        // been seen. When one app has several strings, only
                                                        // the last one survives. A value holding a comma or
                                                        // quote is written in quotes, with inner quotes
                                                        // doubled.
                                                        case (short)DxfCode.ExtendedDataAsciiString:
                                                            if (myDictProps.ContainsKey(myDictKey))
                                                            {
                                                                var sVal = tV.Value.ToString();
                                                                if (sVal.Contains(",") || sVal.Contains("\"") || sVal.Contains("\n") || sVal.Contains("\r"))
                                                                {
                                                                    sVal = "\"" + sVal.Replace("\"", "\"\"") + "\"";
                                                                }
                                                                myDictProps[myDictKey] = sVal;
                                                            }
                                                            break;
                                                        case (short)DxfCode.ExtendedDataRegAppName:
                                                            myDictKey = tV.Value.ToString();
                                                            if (!myDictProps.ContainsKey(myDictKey))
                                                            {
                                                                myDictProps.Add(myDictKey, "");
                                                            }
                                                            break;
                                                    }
                                                }
                                                // The dictionary is non-empty only when at least one
                                                // app name was seen, so a row needs at least one
                                                // registered app on the candidate.
                                                if (myDictProps.Count > 0)
                                                {
                                                    var tStr = "";
                                                    // Cells follow the header's column order, and an app
                                                    // the candidate lacks gives an empty cell. For
                                                    // example, with header APP1,APP2 and only APP2="x"
                                                    // on the candidate, the row starts ",x," and then
                                                    // the area.
                                                    for (int iC = 0; iC < myXdataAppsList.Count; iC++)
                                                    {
                                                        var ckSt = myXdataAppsList[iC];
                                                        string ckStV = "";
                                                        if (myDictProps.ContainsKey(ckSt))
                                                        {
                                                            ckStV = myDictProps[ckSt];
                                                        }
                                                        if (iC == 0)
                                                        {
                                                            tStr = ckStV + ",";
                                                        }
                                                        else
                                                        {
                                                            tStr = tStr + ckStV + ",";
                                                        }
                                                    }
                                                    // AREA OF HATCH ON NEWLY CREATED LAYER 
                                                    tStr = tStr + newHt.Area.AsString(3) + Environment.NewLine;
                                                    StandardColNames += tStr;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // WriteAllText replaces any existing file at the chosen path.
                            File.WriteAllText(SDF.FileName, StandardColNames, encodingWithoutBOM);
                        }

                        // Keeps the erased old results and the new overlap hatches. The new
                        // hatches exist only when the dialog was confirmed.
                        myT.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// Lets the user select block references whose names are in CardNamesList. At each one it
        /// places a NuotSalinTinkl_Sulinys block and fills the block's attributes from the data
        /// read out of the selected block.
        /// </summary>
        public void SKADA_3x09_Duomenys()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            var myLayer = MyCommands.DataSet.TIO.CardNamesList;

            // The filter needs one slot per name plus five fixed entries: <AND, INSERT, <OR, OR>
            // and AND>. For example, three names give 8 entries: the names sit at indices 3 to 5,
            // OR> at 6 and AND> at 7.
            TypedValue[] tv = new TypedValue[myLayer.Count + 5];
            tv.SetValue(new TypedValue((int)(DxfCode.Operator), "<AND"), 0);
            tv.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 1);

            tv.SetValue(new TypedValue((int)(DxfCode.Operator), "<OR"), 2);
            int iC = 2;
            foreach (var item in myLayer)
            {
                iC++;
                // Each entry tests the block name, and the OR group matches any name in the list.
                tv.SetValue(new TypedValue((int)DxfCode.BlockName, item), iC);
            }
            tv.SetValue(new TypedValue((int)(DxfCode.Operator), "OR>"), iC + 1);

            tv.SetValue(new TypedValue((int)(DxfCode.Operator), "AND>"), iC + 2);

            PromptSelectionOptions prso = new PromptSelectionOptions();
            prso.MessageForAdding = "\nParink EO „Šulinį / kamerą aprašantis taškas“ (įvesk _ALL visiems): ";

            SelectionFilter selFilter = new SelectionFilter(tv);

            // Only the entity type and block name are filtered; the layer is not.
            PromptSelectionResult pSelResult = ed.GetSelection(prso, selFilter);
            // if something selected in model space then ok
            if (pSelResult.Status == PromptStatus.OK)
            {
                using (Transaction myT = db.TransactionManager.StartTransaction())
                {
                    // The block table is read to test for the block definition and look it up.
                    BlockTable myBlocktable = (BlockTable)myT.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord modelSpace = db.GetCurrentSpace(myT, OpenMode.ForWrite);

                    // Makes sure the annotation layer exists; it is called here in plain static
                    // form rather than as an extension.
                    MyExtensions.SetLayer(db, myT, "pazymejimai_NuotSalinTinkl", 7, "continuous", LineWeight.ByLineWeightDefault, "Nuotekų šalinimo tinklo kadastro duomenys", true, false);

                    var sV = "NuotSalinTinkl_Sulinys";

                    foreach (SelectedObject item in pSelResult.Value)
                    {
                        ObjectId idSel = item.ObjectId;
                        BlockReference br = (BlockReference)myT.GetObject(idSel, OpenMode.ForRead);

                        // Reads the data from the selected block within this transaction;
                        // ToDataDictionary later supplies the attribute values.
                        var obD = new KadastroDuomenys3x09(br, myT);

                        // The block definition is copied from the template database only when the
                        // drawing lacks it. After the first copy, the Has test passes for the
                        // remaining selections.
                        if (!myBlocktable.Has(sV))
                        {
                            db.CopyReplaceBlockFromTemplateDatabase(myT, sV, MyCommands.SKadaTemplateDatabase);
                        }
                        ObjectId blckRefId = myBlocktable[sV];
                        BlockTableRecord ssbl = (BlockTableRecord)myT.GetObject(blckRefId, OpenMode.ForRead);


                        // Create the block reference and add it to the block table record.
                        BlockReference curDbBr = new BlockReference(br.Position, ssbl.ObjectId);
                        curDbBr.SetDatabaseDefaults();
                        curDbBr.ScaleFactors = new Scale3d(db.Ltscale);
                        modelSpace.AppendEntity(curDbBr);
                        myT.AddNewlyCreatedDBObject(curDbBr, true);

                        // insert atributes to block
                        curDbBr.NewBlockRefAppendAttribFromBlockDef(myT, ssbl);
                        curDbBr.FillAttribRefValues2020(myT, obD.ToDataDictionary());
                    }

                    myT.Commit();
                }
            }
        }
        /// <summary>
        /// Asks for four point blocks with a numeric "Altitude" attribute and writes the mean of
        /// the two differences between paired picks as a text label. The label is placed midway
        /// between the first and third picks. The command stops quietly at the first cancelled
        /// pick, missing attribute or non-numeric value.
        /// </summary>
        public void SKADA_VamzdynoGylis()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // The transaction is opened before the prompts and committed on every path. An early
            // stop commits it with nothing added.
            using (Transaction myT = db.TransactionManager.StartTransaction())
            {
                var attrName = "Altitude";
                var pEntOp = new PromptEntityOptions("\nParink vamzdžio pradžios aukščio tašką: ");
                pEntOp.SetRejectMessage("\nParink tik bloką! ");
                // Passing true for exact match limits picks to BlockReference itself, excluding
                // derived classes.
                pEntOp.AddAllowedClass(typeof(BlockReference), true);

                var per = ed.GetEntity(pEntOp);

                if (per.Status == PromptStatus.OK)
                {
                    var br1 = (BlockReference)myT.GetObject(per.ObjectId, OpenMode.ForRead);
                    // The attribute is looked up by the tag in attrName. Null means the block has
                    // no such attribute, and the command ends.
                    var atrR = br1.GetAttributeReference(myT, attrName, OpenMode.ForRead);
                    if (atrR != null)
                    {
                        var attV = atrR.TextString;
                        if (attV.IsNumeric())
                        {
                            bool iH;
                            // IsNumeric is checked first, so the value is always converted from
                            // text that passed that test.
                            var gA = attV.ToMyDouble(out iH);

                            // The same options object is reused; only the message changes, and the
                            // allowed class and reject message carry over.
                            pEntOp.Message = "\nParink vamzdžio pradžios žemės paviršiaus aukščio tašką: ";
                            per = ed.GetEntity(pEntOp);

                            if (per.Status == PromptStatus.OK)
                            {
                                var br2 = (BlockReference)myT.GetObject(per.ObjectId, OpenMode.ForRead);
                                var atrR2 = br2.GetAttributeReference(myT, attrName, OpenMode.ForRead);
                                if (atrR2 != null)
                                {
                                    var attV1 = atrR2.TextString;
                                    if (attV1.IsNumeric())
                                    {
                                        var zA = attV1.ToMyDouble(out iH);

                                        pEntOp.Message = "\nParink vamzdžio galo aukščio tašką: ";
                                        per = ed.GetEntity(pEntOp);

                                        if (per.Status == PromptStatus.OK)
                                        {
                                            var br3 = (BlockReference)myT.GetObject(per.ObjectId, OpenMode.ForRead);
                                            var atrR3 = br3.GetAttributeReference(myT, attrName, OpenMode.ForRead);
                                            if (atrR3 != null)
                                            {
                                                var attV3 = atrR3.TextString;
                                                if (attV3.IsNumeric())
                                                {
                                                    var gA1 = attV3.ToMyDouble(out iH);

                                                    pEntOp.Message = "\nParink vamzdžio galo žemės paviršiaus aukščio tašką: ";
                                                    per = ed.GetEntity(pEntOp);

                                                    if (per.Status == PromptStatus.OK)
                                                    {
                                                        var br4 = (BlockReference)myT.GetObject(per.ObjectId, OpenMode.ForRead);
                                                        var atrR4 = br4.GetAttributeReference(myT, attrName, OpenMode.ForRead);
                                                        if (atrR4 != null)
                                                        {
                                                            var attV4 = atrR4.TextString;
                                                            if (attV4.IsNumeric())
                                                            {
                                                                var zA1 = attV4.ToMyDouble(out iH);

                                                                // Averages the second pick minus the first and the
                                                                // fourth minus the third. For example, 98.50,
                                                                // 100.00, 97.80 and 99.60 give (1.50 + 1.80) / 2 =
                                                                // 1.65.
                                                                var vGm = ((zA - gA) + (zA1 - gA1)) / 2;

                                                                BlockTable myBlocktable = (BlockTable)myT.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                                                                BlockTableRecord modelSpace = db.GetCurrentSpace(myT, OpenMode.ForWrite); 
                                                                db.SetLayer(myT, "_SKADA_VAMZDYNU_GYLIAI", 7, "continuous", LineWeight.ByLineWeightDefault, "Vamzdynų gyliai", true, false);
                                                                DBText myDbText1 = new DBText();
                                                                myDbText1.SetDatabaseDefaults();
                                                                myDbText1.ColorIndex = 256;
                                                                myDbText1.Linetype = "ByLayer";
                                                                myDbText1.LineWeight = LineWeight.ByLayer;
                                                                // The text height equals LTSCALE, the same factor
                                                                // used to scale the inserted blocks in the other
                                                                // commands.
                                                                myDbText1.Height = db.Ltscale;
                                                                myDbText1.TextString = "gylis = " + vGm.AsString(2);
                                                                // The midpoint is br1 plus half the vector to br3.
                                                                // For example, (0,0,0) and (10,4,0) give (5,2,0);
                                                                // the second and fourth picks do not affect
                                                                // placement.
                                                                myDbText1.Position = br1.Position.Add((br1.Position.GetVectorTo(br3.Position)).DivideBy(2));
                                                                modelSpace.AppendEntity(myDbText1);
                                                                myT.AddNewlyCreatedDBObject(myDbText1, true);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                myT.Commit();
            }
        }
        /// <summary>
        /// Repeats the selection of lightweight polylines whose linetype is in VFLtinkluLinijos.
        /// Each selected polyline gets an annotation block with its length, a running label number
        /// and the material and diameter taken from xdata. The numbering continues across rounds
        /// until a selection is cancelled.
        /// </summary>
        public void SKADA_NuotekuTinklo_Duomenys()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            var myLayer = MyCommands.DataSet.TIO.VFLtinkluLinijos;

            // Same filter layout as the block selection above, but it matches LWPOLYLINE entities
            // and tests linetype names instead of block names.
            TypedValue[] tv = new TypedValue[myLayer.Count + 5];
            tv.SetValue(new TypedValue((int)(DxfCode.Operator), "<AND"), 0);
            tv.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 1);

            tv.SetValue(new TypedValue((int)(DxfCode.Operator), "<OR"), 2);
            int iC = 2;
            foreach (var item in myLayer)
            {
                iC++;
                tv.SetValue(new TypedValue((int)DxfCode.LinetypeName, item), iC);
            }
            tv.SetValue(new TypedValue((int)(DxfCode.Operator), "OR>"), iC + 1);

            tv.SetValue(new TypedValue((int)(DxfCode.Operator), "AND>"), iC + 2);

            PromptSelectionOptions prso = new PromptSelectionOptions();
            prso.MessageForAdding = "\nParink vandentiekio arba nuotekų šalinimo tinklo liniją (įvesk _ALL visoms): ";

            SelectionFilter selFilter = new SelectionFilter(tv);

            // iFrom lives outside the loop, so each round's number prompt defaults to the number
            // after the last one used. For example, starting at 5 and selecting three polylines
            // numbers them 5, 6 and 7, and the next default is 8.
            int iFrom = 1;
            PromptSelectionResult pSelResult = ed.GetSelection(prso, selFilter);
            // if something selected in model space then ok
            while (pSelResult.Status == PromptStatus.OK)
            {
                // Each round has its own transaction. Leaving the using block by break discards
                // only the current round, and rounds already committed stay in the drawing.
                using (Transaction myT = db.TransactionManager.StartTransaction())
                {
                    PromptIntegerOptions pIl = new PromptIntegerOptions("\nĮrašyk žymėjimo plane pradžios numerį: ");
                    pIl.AllowZero = false;
                    pIl.AllowNegative = false;
                    pIl.DefaultValue = iFrom;
                    pIl.UseDefaultValue = true;
                    pIl.AllowNone = false;

                    var rez = ed.GetInteger(pIl);
                    // The number prompt disallows zero, negatives and empty input. The default is
                    // the next free number. A cancelled prompt ends the command without changes.
                    if (rez.Status != PromptStatus.OK)
                    {
                        break;
                    }
                    iFrom = rez.Value;

                    BlockTable myBlocktable = (BlockTable)myT.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord modelSpace = db.GetCurrentSpace(myT, OpenMode.ForWrite);

                    MyExtensions.SetLayer(db, myT, "pazymejimai_VandNuotSalinTinkl", 7, "continuous", LineWeight.ByLineWeightDefault, "Vandentiekio arba nuotekų šalinimo tinklo kadastro duomenys", true, false);

                    var sN = "NuotSalinTinkl_NuotLinAtkarpa";

                    // These are the xdata fields requested from each polyline. The material and
                    // diameter attributes are taken from them.
                    var myStrList = new List<string> { "Medziaga", "Diam_isor", "Diam_vid" };

                    foreach (SelectedObject item in pSelResult.Value)
                    {
                        ObjectId idSel = item.ObjectId;
                        Polyline pl = (Polyline)myT.GetObject(idSel, OpenMode.ForRead);

                        var pre = "";
                        // The label prefix is chosen by the first two characters of the linetype
                        // name; other linetypes get no prefix. For example, a linetype starting
                        // with "37" and iFrom 12 gives "L-12".
                        if (pl.Linetype.StartsWith("36"))
                        {
                            pre = "F-"; // Spalvotieji metalai ; Fe-Spalvotasis metalas ; Vamzdis
                        }
                        else if (pl.Linetype.StartsWith("37"))
                        {
                            pre = "L-"; // Plastikas ; L-Plastikas ; Vamzdis
                        }
                        else if (pl.Linetype.StartsWith("35"))
                        {
                            pre = "V-"; // Geležies lydiniai ; V-Geležies lydinys ; Vamzdis
                        }
                        var myArgs = new Dictionary<string, string> { };
                        // The returned dictionary replaces the empty one created on the line
                        // above.
                        myArgs = pl.GetXDataValuesGKTR2020(myStrList);

                        // The block definition is copied from the template database only when it
                        // is missing, as in the block command above.
                        if (!myBlocktable.Has(sN))
                        {
                            db.CopyReplaceBlockFromTemplateDatabase(myT, sN, MyCommands.SKadaTemplateDatabase);
                        }
                        ObjectId blckRefId = myBlocktable[sN];
                        BlockTableRecord ssbl = (BlockTableRecord)myT.GetObject(blckRefId, OpenMode.ForRead);

                        var blpos = pl.GetIdBlockRefPosition();

                        // Create the block reference and add it to the block table record.
                        BlockReference curDbBr = new BlockReference(blpos, ssbl.ObjectId);
                        curDbBr.SetDatabaseDefaults();
                        curDbBr.ScaleFactors = new Scale3d(db.Ltscale);
                        modelSpace.AppendEntity(curDbBr);
                        myT.AddNewlyCreatedDBObject(curDbBr, true);

                        // insert atributes to block
                        curDbBr.NewBlockRefAppendAttribFromBlockDef(myT, ssbl);

                        // Length is formatted by AsString(2), and the label joins the prefix with
                        // the current number.
                        var pMy = new Dictionary<string, string>
                        {
                             {"Ilgis", pl.Length.AsString(2) },
                             {"Zymejimas",  pre+iFrom.ToString() }
                        };
                        // Material is copied whenever the key is present, even if its value is
                        // empty.
                        if (myArgs.ContainsKey("Medziaga"))
                        {
                            pMy.Add("Medziaga", myArgs["Medziaga"]);
                        }
                        // The outer diameter is used when it is non-empty, otherwise the inner
                        // diameter when that is non-empty. If neither has a value, the Skersmuo
                        // attribute is left unset.
                        if (myArgs.ContainsKey("Diam_isor") && myArgs["Diam_isor"].Length > 0)
                        {
                            pMy.Add("Skersmuo", myArgs["Diam_isor"]);
                        }
                        else if (myArgs.ContainsKey("Diam_vid") && myArgs["Diam_vid"].Length > 0)
                        {
                            pMy.Add("Skersmuo", myArgs["Diam_vid"]);
                        }

                        curDbBr.FillAttribRefValues2020(myT, pMy);


                        // Numbers advance once per polyline, in the order the selection set
                        // returns them.
                        iFrom++;
                    }
                    myT.Commit();
                }
                // keep on going unless press Esc
                pSelResult = ed.GetSelection(prso, selFilter);
            }
        }
        /// <summary>
        /// Inserts one fixed line of text at a picked point on layer 0, with ByLayer properties and
        /// a height of 3 drawing units. Before that it calls CreateTextStyle_TimesNewRoman in the
        /// same transaction.
        /// </summary>
        public void CreateText_ElektroninioDokumentoNuorasas()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            PromptPointOptions ppo = new PromptPointOptions("\nRodyk teksto „Elektroninio dokumento nuorašas“ įterpimo vietą: ");
            PromptPointResult ppr = ed.GetPoint(ppo);

            if (ppr.Status == PromptStatus.OK)
            {
                using (Transaction myT = db.TransactionManager.StartTransaction())
                {
                    db.CreateTextStyle_TimesNewRoman(myT);
                    BlockTableRecord modelSpace = db.GetCurrentSpace(myT, OpenMode.ForWrite);

                    DBText myDbText = new DBText();
                    myDbText.SetDatabaseDefaults();
                    myDbText.Layer = "0";
                    myDbText.Linetype = "ByLayer";
                    myDbText.LineWeight = LineWeight.ByLayer;
                    myDbText.ColorIndex = 256;
                    myDbText.Transparency = new Transparency(TransparencyMethod.ByLayer);
                    myDbText.LinetypeScale = 1;
                    myDbText.Position = ppr.Value;
                    myDbText.TextString = "Elektroninio dokumento nuorašas";
                    // The height is a fixed 3 units, unlike the LTSCALE-based height used for the
                    // depth label.
                    myDbText.Height = 3;
                    modelSpace.AppendEntity(myDbText);
                    myT.AddNewlyCreatedDBObject(myDbText, true);

                    myT.Commit();
                }
            }
        }
    }
}
