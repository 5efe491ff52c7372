/*
 * Provides editing commands for the active drawing: rotating blocks and texts, copying attributes
 * between block references, creating 3D points at spot-height blocks, copying an ID point,
 * splitting a polyline object, shifting height values, labelling polyline segment lengths, and
 * opening the view centre in Google Earth. Each public method reads the active document, prompts
 * through the Editor, and makes all changes inside one transaction that it commits itself. The
 * methods share no state, so they can be called in any order. Most of the object-specific work is
 * handed to extension methods and to TIOentity, IdPointsAnnotations and MyFunctions.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Linq.Expressions;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using System.Net.Http;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Diagnostics;
using System.Globalization;
using System.Xml.Serialization;

namespace SkaiTopas
{
    public class MyDwgFunctions
    {
        /// <summary>
        /// Rotates the selected block references and single-line texts either by 180° or to match
        /// the direction of a picked polyline segment. Every selected object is counted, and the
        /// count is reported after the commit.
        /// </summary>
        public void Rotate180()
        {
            Document mdiActiveDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = mdiActiveDoc.Database;
            Editor ed = mdiActiveDoc.Editor;

            // The -4 "<OR"/"OR>" pair wraps the two DXF type codes, so the filter accepts INSERT
            // or TEXT entities.
            TypedValue[] SelectionFilter = new TypedValue[4];
            SelectionFilter.SetValue(new TypedValue(-4, "<OR"), 0);
            SelectionFilter.SetValue(new TypedValue(0, "INSERT"), 1);
            SelectionFilter.SetValue(new TypedValue(0, "TEXT"), 2);
            SelectionFilter.SetValue(new TypedValue(-4, "OR>"), 3);

            SelectionFilter filter = new SelectionFilter(SelectionFilter);
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "\nParink blokus arba tekstus, kuriuos pasuksi (įvesk _ALL visiems): ";
            PromptSelectionResult selResult = ed.GetSelection(pso, filter);
            int pasukimuSk = 0;
            bool patikslintas = false;

            if (selResult.Status == PromptStatus.OK)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    double pasukimoKampas = Math.PI;
                    double kampasPagalLinija = 0;

                    PromptKeywordOptions kwdOpt = new PromptKeywordOptions("\nPasukimo kampas: ");  //Prompt for rotation angle 
                    kwdOpt.Keywords.Add("180°");
                    kwdOpt.Keywords.Add("pagal Atkarpą");
                    kwdOpt.Keywords.Default = "180°";
                    // Arbitrary input is accepted, but only an answer starting with "A" picks the
                    // reference mode. Any other text, or Enter, keeps the 180° (π) rotation.
                    kwdOpt.AllowArbitraryInput = true;
                    PromptResult prRes = ed.GetKeywords(kwdOpt);
                    // A cancelled prompt changes nothing.
                    if (prRes.Status == PromptStatus.Cancel) return;
                    if ((prRes.Status == PromptStatus.OK))
                    {
                        if (prRes.StringResult.StartsWith("A"))
                        { //Prompt for object that determines rotation angle
                            PromptEntityOptions prEntOpt = new PromptEntityOptions("\nParink polilinijos atkarpą referenciniam kampui: ");
                            prEntOpt.SetRejectMessage("\nKlaida! Parink poliliniją! ");
                            prEntOpt.AddAllowedClass(typeof(Polyline), false);
                            PromptEntityResult prEntRes = ed.GetEntity(prEntOpt);
                            if (prEntRes.Status == PromptStatus.Cancel) return;
                            if (prEntRes.Status == PromptStatus.OK)
                            {
                                Polyline referencePolyline = (Polyline)trans.GetObject(prEntRes.ObjectId, OpenMode.ForRead);
                                // The target angle comes from the extension GetIdBlockRefRotation,
                                // evaluated at the point where the polyline was picked.
                                kampasPagalLinija = referencePolyline.GetIdBlockRefRotation(prEntRes.PickedPoint, out Point3d blockPosition);
                                // Set only when a reference polyline was actually picked. If that
                                // pick is cancelled, nothing is rotated.
                                patikslintas = true;
                            }
                        }
                    }

                    foreach (SelectedObject so in selResult.Value)
                    {
                        ObjectId id = so.ObjectId;
                        if (id.ObjectClass.DxfName == "INSERT")
                        {
                            BlockReference br = (BlockReference)trans.GetObject(id, OpenMode.ForWrite);
                            // In reference mode each block turns by the difference between the
                            // target and its own rotation, so it ends up aligned with the target.
                            // For example, with Rotation 0.5 and target 1.2, the block turns by
                            // 0.7 and ends at 1.2. pasukimoKampas is reassigned for every block,
                            // so no earlier value carries over.
                            if (patikslintas) { pasukimoKampas = kampasPagalLinija - br.Rotation; }
                            Matrix3d m = Matrix3d.Rotation(pasukimoKampas, br.Normal, br.Position);
                            br.TransformBy(m);
                        }
                        else
                        {
                            DBText text = (DBText)trans.GetObject(id, OpenMode.ForWrite);
                            Point3d rotationPoint = text.Position;
                            // Texts that are not left-justified are placed by AlignmentPoint, so
                            // they turn about that point instead of Position.
                            if (text.Justify != AttachmentPoint.BaseLeft) { rotationPoint = text.AlignmentPoint; }
                            if (patikslintas)
                            {
                                // In reference mode a text gets the target angle directly rather
                                // than being turned about a point. Only its rotation changes, and
                                // its insertion point stays where it was.
                                text.Rotation = kampasPagalLinija;
                            }
                            else
                            {
                                Matrix3d m = Matrix3d.Rotation(pasukimoKampas, text.Normal, rotationPoint);
                                text.TransformBy(m);
                            }
                        }
                        pasukimuSk++;
                    }
                    trans.Commit();
                }
                ed.WriteMessage("\nPasuktų blokų ir tekstų: " + pasukimuSk.ToString() + " vnt. ");
            }
        }

        /// <summary>
        /// Copies attribute values, and optionally their visibility, from one block reference to
        /// other selected block references. The source can be erased before the targets are chosen.
        /// </summary>
        public void CopyBlockAttributes()
        {
            Document mdiActiveDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = mdiActiveDoc.Database;
            Editor ed = mdiActiveDoc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink bloką. Ar kopijuosi atributų matomumą? ");
            peo.SetRejectMessage("\nKlaida! Parink bloką! ");
            peo.AddAllowedClass(typeof(BlockReference), false);
            peo.Keywords.Add("Taip");
            peo.Keywords.Add("Ne");
            peo.Keywords.Default = "Ne";
            bool kopijuotiMatomuma = false;
            PromptEntityResult sourcePer;
            // Choosing a keyword at the entity prompt only sets the visibility flag and makes that
            // answer the default, then asks again. The loop ends on any other status: a pick, a
            // cancel or an error.
            while (true)
            {
                sourcePer = ed.GetEntity(peo);
                if (sourcePer.Status == PromptStatus.Keyword)
                {
                    if (sourcePer.StringResult.StartsWith("Ne"))
                    {
                        kopijuotiMatomuma = false;
                        peo.Keywords.Default = "Ne";
                    }
                    else
                    {
                        peo.Keywords.Default = "Taip";
                        kopijuotiMatomuma = true;
                    }
                    continue;
                }
                break;
            }

            if (sourcePer.Status == PromptStatus.OK)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    ObjectId id = sourcePer.ObjectId;
                    BlockReference regenerBrf = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
                    regenerBrf.Highlight();
                    // A source without attributes skips every later prompt; the transaction is
                    // still committed, with no changes made.
                    if (regenerBrf.AttributeCollection.Count > 0)
                    {
                        //Kopijuojam atributus

                        BlockRefParameters brParameters = new BlockRefParameters(regenerBrf, trans);

                        PromptKeywordOptions ask = new PromptKeywordOptions("");
                        ask.Message = "\nAr ištrinti atributų kopijavimui parinktą bloką (spausk ENTER, jei ne)?  ";
                        ask.Keywords.Add("Taip");
                        ask.AllowNone = true;
                        PromptResult UpdateResult = ed.GetKeywords(ask);
                        // Only the "Taip" keyword returns OK. Enter gives None, so the source
                        // stays.
                        if (UpdateResult.Status == PromptStatus.OK)
                        {
                            regenerBrf.UpgradeOpen();
                            regenerBrf.Erase();
                        }

                        //Pasirenkam kam perkelti

                        TypedValue[] values = new TypedValue[1];
                        values.SetValue(new TypedValue(0, "INSERT"), 0);

                        SelectionFilter filter = new SelectionFilter(values);
                        PromptSelectionOptions pso = new PromptSelectionOptions();
                        pso.MessageForAdding = "\nParink blokus, kuriems perkelsi nukopijuotus atributus: ";
                        pso.SingleOnly = false;
                        PromptSelectionResult selResult = ed.GetSelection(pso, filter);

                        if (selResult.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject so in selResult.Value)
                            {
                                BlockReference brt = (BlockReference)trans.GetObject(so.ObjectId, OpenMode.ForWrite);
                                // Targets without attributes are skipped. The other targets get
                                // the source's parameters through SetByParameters, together with
                                // the visibility choice made at the first prompt.
                                if (brt.AttributeCollection.Count > 0)
                                {
                                    brt.SetByParameters(trans, brParameters, kopijuotiMatomuma, null);
                                }
                            }
                        }
                    }

                    // Highlighting is removed in the same transaction, after the targets have been
                    // updated.
                    regenerBrf.Unhighlight();
                    trans.Commit();
                }
            }            
        }

        /// <summary>
        /// Creates a DBPoint at each visible spot-height block named 2131, 2132, 2133 or 2134 in
        /// model space. The point takes the block's X and Y and the height returned by GetZ.
        /// </summary>
        public void CreatePoints3d()
        {
            Document mdiActiveDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = mdiActiveDoc.Database;
            Editor ed = mdiActiveDoc.Editor;
            int sukurtasSk = 0;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btrDwg = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);

                string LayerName = "_ST_Taskai3D";
                // The target layer is ensured through the SetLayer extension before any point is
                // placed on it.
                db.SetLayer(trans, LayerName, 7, "Continuous", -3, "", false, false);

                foreach (ObjectId id in btrDwg)
                {
                    if (id.ObjectClass.DxfName == "INSERT")
                    {
                        BlockReference br = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
                        string blkName = br.Name;
                        string layerName = br.Layer;
                        // The block's layer record is looked up so that blocks on layers that are
                        // off, hidden or frozen are skipped along with invisible blocks.
                        LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(lt[layerName], OpenMode.ForRead);
                        if (br.Visible == true && ltr.IsOff == false && ltr.IsHidden == false && ltr.IsFrozen == false)
                        {
                            if (blkName == "2131" || blkName == "2132" || blkName == "2133" || blkName == "2134")
                            {
                                double z = br.GetZ(trans);
                                Point3d PointPosition = new Point3d(br.Position.X, br.Position.Y, z);

                                DBPoint newDbPoint3d = new DBPoint();
                                newDbPoint3d.Layer = LayerName;
                                // Colour index 256 is ByLayer, which matches the ByLayer line
                                // weight and transparency set next.
                                newDbPoint3d.ColorIndex = 256;
                                newDbPoint3d.LineWeight = LineWeight.ByLayer;
                                newDbPoint3d.Position = PointPosition;
                                // The point's linetype is copied from the block rather than set to
                                // ByLayer.
                                newDbPoint3d.Linetype = br.Linetype;
                                newDbPoint3d.LinetypeScale = 1;
                                newDbPoint3d.Thickness = 0;
                                newDbPoint3d.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                btrDwg.AppendEntity(newDbPoint3d);
                                trans.AddNewlyCreatedDBObject(newDbPoint3d, true);
                                sukurtasSk++;
                            }
                        }
                    }
                }
                trans.Commit();
            }      
            ed.WriteMessage("\nAukščio taškų 2131 – 2134 padėtyse sukurta 3D taškų: " + sukurtasSk.ToString() + " vnt. ");
        }

        /// <summary>
        /// Copies the ID point of a picked polyline object. The work is done by
        /// TIOentity.CopyLineObjectIdPoint2020, using the point where the polyline was picked.
        /// </summary>
        public void CopyIDpoint()
        {
            Document mdiActiveDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = mdiActiveDoc.Database;
            Editor ed = mdiActiveDoc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink linijinį EO, kurio ID tašką kopijuosi: ");
            peo.SetRejectMessage("\nKlaida! Parink poliliniją! ");
            peo.AddAllowedClass(typeof(Polyline), false);
            PromptEntityResult selleper = ed.GetEntity(peo);            
            if (selleper.Status == PromptStatus.OK)
            {
                // A fresh annotation collection is handed by reference to the TIOentity
                // constructor for this single call.
                IdPointsAnnotations anotacijos = new IdPointsAnnotations();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    TIOentity linijinisEO = new TIOentity(selleper.ObjectId, trans, ref anotacijos, null, false);
                    linijinisEO.CopyLineObjectIdPoint2020(selleper.PickedPoint);
                    trans.Commit();
                }                
            }
        }

        /// <summary>
        /// Splits a picked polyline object either at one point chosen on it or at all of its
        /// vertices. The split itself is done by TIOentity.DivideLinearObject, and a message
        /// reports the outcome.
        /// </summary>
        public void DivideLinearObject()
        {
            Document mdiActiveDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = mdiActiveDoc.Database;
            Editor ed = mdiActiveDoc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink skaidomą linijinį EO: ");
            peo.SetRejectMessage("\nKlaida! Parink poliliniją! ");
            peo.AddAllowedClass(typeof(Polyline), false);
            PromptEntityResult polyPer = ed.GetEntity(peo);
            if (polyPer.Status == PromptStatus.OK)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {                    
                    string rezultatas = "\nLinijinis EO suskaidytas. ";
                    bool atsaukta = false;
                    ObjectId id = polyPer.ObjectId;
                    Polyline poly = (Polyline)trans.GetObject(id, OpenMode.ForRead);
                    int nvert = poly.NumberOfVertices;

                    PromptPointOptions ppo = new PromptPointOptions("\nSkaidymo taškas: ");
                    ppo.Keywords.Add("Viršūnėmis");
                    PromptPointResult PointPrompt = ed.GetPoint(ppo);

                    Point3dCollection splitPoints = new Point3dCollection();
                    // The vertex keyword passes every vertex, including both ends, and only when
                    // the polyline has at least three of them. If the keyword is chosen on a
                    // polyline with fewer vertices, control falls to the final else branch and is
                    // reported as cancelled.
                    if (PointPrompt.Status == PromptStatus.Keyword && nvert >= 3)
                    {
                        for (int i = 0; i < nvert; i++)
                        {
                            splitPoints.Add(poly.GetPoint3dAt(i));
                        }
                    }
                    else if (PointPrompt.Status == PromptStatus.OK)
                    {
                        // The picked point is projected onto the polyline. A projection within
                        // 0.05 of either end, in both tolerance terms, adds no split point. For
                        // example, a projection 0.03 from the start leaves splitPoints empty.
                        Point3d closestSplit = poly.GetClosestPointTo(PointPrompt.Value, false);
                        Tolerance tol = new Tolerance(0.05, 0.05);
                        if (!closestSplit.IsEqualTo(poly.EndPoint, tol) && !closestSplit.IsEqualTo(poly.StartPoint, tol))
                        {
                            splitPoints.Add(closestSplit);
                        }
                    }
                    else
                    {
                        rezultatas = "\nSkaidymas atšauktas. ";
                        atsaukta = true;
                    }

                    // Nothing is split when splitPoints is empty. If the command was not
                    // cancelled, the message then explains why no split happened.
                    if (splitPoints.Count > 0)
                    {
                        IdPointsAnnotations anotacijos = new IdPointsAnnotations();
                        TIOentity linijinisEO = new TIOentity(id, trans, ref anotacijos, null, false);
                        linijinisEO.DivideLinearObject(splitPoints);
                    }
                    else if (!atsaukta)
                    {
                        rezultatas = "\nEO nesuskaidytas! Yra tik 2 viršūnės arba viena iš dalių trumpesnė kaip 5 cm! ";
                    }
                    
                    // The transaction is committed on every path, even when nothing changed.
                    trans.Commit();
                    ed.WriteMessage(rezultatas);
                }
            }
        }

        /// <summary>
        /// Adds a user-entered increment to the height values of the selected polylines,
        /// multilines, blocks and hatches. The per-entity work and counting are done by
        /// MyFunctions.TIOentity_DH.
        /// </summary>
        public void DH()
        {
            Document mdiActiveDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = mdiActiveDoc.Database;
            Editor ed = mdiActiveDoc.Editor;

            TypedValue[] SelectionFilter = new TypedValue[6];
            SelectionFilter.SetValue(new TypedValue(-4, "<OR"), 0);
            SelectionFilter.SetValue(new TypedValue(0, "LWPOLYLINE"), 1);
            SelectionFilter.SetValue(new TypedValue(0, "MLINE"), 2);
            SelectionFilter.SetValue(new TypedValue(0, "INSERT"), 3);
            SelectionFilter.SetValue(new TypedValue(0, "HATCH"), 4);
            SelectionFilter.SetValue(new TypedValue(-4, "OR>"), 5);

            SelectionFilter filter = new SelectionFilter(SelectionFilter);
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "\nParink EO, kurių savybes „Altitude“ ir „H_*“ keisi (įvesk _ALL visiems): ";
            // Duplicates are not allowed, so an entity picked twice is not counted twice.
            pso.AllowDuplicates = false;
            int pakeistaSavybiu = 0;
            int nepakeistaSavybiu = 0;
            int nepakeistaSavybiu2 = 0;
            PromptSelectionResult selResult = ed.GetSelection(pso, filter);
            if (selResult.Status == PromptStatus.OK)
            {
                PromptDoubleOptions getPLDoubleOpts = new PromptDoubleOptions("\nĮvesk prieaugį: ");
                // Pressing Enter accepts 0.
                getPLDoubleOpts.DefaultValue = 0;
                getPLDoubleOpts.UseDefaultValue = true;
                PromptDoubleResult DblResults = ed.GetDouble(getPLDoubleOpts);
                if (DblResults.Status == PromptStatus.OK)
                {
                    double prieaugis = DblResults.Value;
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        IdPointsAnnotations anotacijos = new IdPointsAnnotations();
                        foreach (SelectedObject so in selResult.Value)
                        {
                            // One annotation collection is shared by all wrapped entities. The
                            // final constructor argument is true here, while the single-object
                            // commands pass false.
                            TIOentity linijinisEO = new TIOentity(so.ObjectId, trans, ref anotacijos, null, true);
                            // The three counters are passed by reference and gathered across all
                            // entities. According to the summary message, they count changed
                            // values, values left unchanged because they are not numeric, and
                            // values left unchanged because they are empty.
                            MyFunctions.TIOentity_DH(linijinisEO, prieaugis, ref pakeistaSavybiu, ref nepakeistaSavybiu, ref nepakeistaSavybiu2);
                        }
                        trans.Commit();
                    }
                }            
            }
            // The summary is written even when selection or input was cancelled, and then shows
            // zeros.
            ed.WriteMessage("\nPakeista savybių „Altitude“ ir „H_*“: " + pakeistaSavybiu.ToString() + " vnt. " +
                "\nNepakeista, nes reikšmė nėra skaitinė: " + nepakeistaSavybiu.ToString() + " vnt. " +
                "\nNepakeista, nes reikšmė yra tuščia: " + nepakeistaSavybiu2.ToString() + " vnt. ");
        }

        /// <summary>
        /// Writes the length of each line or arc segment of a picked polyline as a centred text
        /// beside the segment, on its own layer, in the current space.
        /// </summary>
        public void DrawDistAnnotationsAlongPoyline()
        {
            Document mdiActiveDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = mdiActiveDoc.Database;
            Editor ed = mdiActiveDoc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink poliliniją atkarpų ilgių užrašymui: ");
            peo.SetRejectMessage("\nKlaida! Parink poliliniją! ");
            peo.AddAllowedClass(typeof(Polyline), false);
            PromptEntityResult polyPer = ed.GetEntity(peo);
            if (polyPer.Status == PromptStatus.OK)
            {
                double tekstoPoslinkis = 0.5;
                double tekstoAukstis = 1;

                PromptDoubleOptions pd = new PromptDoubleOptions("\nTeksto aukštis: ");
                pd.DefaultValue = tekstoAukstis;
                pd.UseDefaultValue = true;
                // AllowNone lets Enter keep the default. The same options object is reused for the
                // offset prompt, with only its message and default changed.
                pd.AllowNone = true;
                PromptDoubleResult DblResults = ed.GetDouble(pd);
                if (DblResults.Status == PromptStatus.OK)
                {
                    tekstoAukstis = DblResults.Value;
                }

                pd.Message = "\nTeksto poslinkis polilinijos atžvilgiu: ";
                pd.DefaultValue = tekstoPoslinkis;
                DblResults = ed.GetDouble(pd);
                if (DblResults.Status == PromptStatus.OK)
                {
                    tekstoPoslinkis = DblResults.Value;
                }

                string LayerName = "_Atkarpu_ilgiai";
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The text style and layer are ensured first, so the new texts can refer to
                    // the layer.
                    db.CreateTextStyle_TimesNewRoman(trans);
                    db.SetLayer(trans, LayerName, 7, "continuous", -3, "", false, false);

                    BlockTableRecord btrDwg = db.GetCurrentSpace(trans, OpenMode.ForWrite);
                    ObjectId id = polyPer.ObjectId;
                    Polyline poly = (Polyline)trans.GetObject(id, OpenMode.ForRead);

                    // The drawing's linear precision (LUPREC) sets how many decimals each length
                    // label gets.
                    int dbLuprec = db.Luprec;

                    for (int i = 0; i < poly.NumberOfVertices; i++)
                    {
                        Curve3d segmentas = null;
                        SegmentType segType = poly.GetSegmentType(i);
                        // Only arc and line segments are labelled; any other segment type returned
                        // for a vertex produces no text.
                        if (segType == SegmentType.Arc)
                        {
                            segmentas = poly.GetArcSegmentAt(i);
                        }
                        else if (segType == SegmentType.Line)
                        {
                            segmentas = poly.GetLineSegmentAt(i);
                        }
                        if (segmentas != null)
                        {
                            Interval range = segmentas.GetInterval();
                            // The length is measured over the segment's whole parameter interval,
                            // and the label sits at its parametric midpoint.
                            double ilgis = segmentas.GetLength(range.LowerBound, range.UpperBound, 0);
                            // GetAnnotationRotation returns the text rotation, a flag for text
                            // that would read upside down, and the angle used below to find the
                            // perpendicular offset direction.
                            double kampas2 = segmentas.GetAnnotationRotation(out bool isTextUpsideDown, out double kampas1);
                            Point3d CheckPoint = segmentas.EvaluatePoint((range.LowerBound + range.UpperBound) / 2);
                            double tekstoPosliknisCentruatarkas = tekstoPoslinkis;
                            if (isTextUpsideDown)
                            {
                                // When the flag is set, the offset grows by one text height. For
                                // example, an offset of 0.5 with height 1 gives 1.5.
                                tekstoPosliknisCentruatarkas = tekstoPosliknisCentruatarkas + tekstoAukstis;
                            }
                            // The label is moved perpendicular to the segment, at angle kampas1 +
                            // π/2, by the computed offset.
                            Vector3d posl = MyExtensions.GetVector3dByAngleAndDistance_z0(CheckPoint, kampas1 + (Math.PI / 2), tekstoPosliknisCentruatarkas);
                            CheckPoint = CheckPoint.Add(posl);

                            DBText dbText = new DBText();
                            dbText.Layer = LayerName;
                            dbText.LineWeight = LineWeight.ByLayer;
                            dbText.ColorIndex = 256;
                            dbText.Transparency = new Transparency(TransparencyMethod.ByLayer);
                            dbText.LinetypeScale = 1;
                            dbText.Thickness = 0;
                            dbText.Rotation = kampas2;
                            dbText.Position = CheckPoint;
                            // With BaseCenter justification the text is placed by AlignmentPoint,
                            // so both points are set to the same location.
                            dbText.Justify = AttachmentPoint.BaseCenter;
                            dbText.AlignmentPoint = CheckPoint;
                            dbText.Height = tekstoAukstis;
                            dbText.TextString = ilgis.AsString(dbLuprec);
                            btrDwg.AppendEntity(dbText);
                            trans.AddNewlyCreatedDBObject(dbText, true);
                            dbText.Linetype = "ByLayer";
                        }
                    }

                    trans.Commit();
                    ed.WriteMessage("\nPolilinijos atkarpų ilgiai užrašyti sėkmingai. ");
                }
            }
        }

        /// <summary>
        /// Opens Google Earth in the browser at the centre of the current view, provided that
        /// centre lies inside a fixed LKS94 coordinate window.
        /// </summary>
        public void BrowseGoogleEarth()
        {
            Document mdiActiveDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = mdiActiveDoc.Editor;

            ViewTableRecord view = ed.GetCurrentView();
            Point3d vrp = view.ScreenCenterPointWCS();
            // The names follow the LKS94 convention, where X is northing: X takes the WCS Y and Y
            // takes the WCS X, both truncated to whole units.
            int X = (int)vrp.Y;
            int Y = (int)vrp.X;

            // The non-short-circuit & evaluates all four comparisons. The view passes only if
            // northing and easting both fall inside their ranges.
            if (X > 5900000 & X < 6260000 & Y > 200000 & Y < 685000)
            {
                // The converter is given easting first and northing second, and its two outputs
                // are placed into the URL in that order.
                double[] LKS94 = new double[] { Y, X };
                double[] WGS84 = MyExtensions.ConvertLKS94ToWGS84(LKS94);                
                // The invariant culture keeps a dot as the decimal separator whatever the system
                // locale is, so the URL stays valid.
                string Xstr = WGS84[0].ToString("F8", CultureInfo.InvariantCulture);
                string Ystr = WGS84[1].ToString("F8", CultureInfo.InvariantCulture);
                string url = ("https://earth.google.com/web/@" + Xstr + "," + Ystr + ",150a,700d,30y,0h,0t,0r");

                // Process.Start with a URL opens it in the default browser.
                System.Diagnostics.Process.Start(url);
            }
            else
            {
                // Outside the window, a warning shows the truncated coordinates that were checked.
                MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją!" + Environment.NewLine + "X = " + X.ToString() + Environment.NewLine + "Y = " + Y.ToString(),
                    "Klaida!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
