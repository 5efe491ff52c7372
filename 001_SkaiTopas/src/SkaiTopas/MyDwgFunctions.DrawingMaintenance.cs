/*
 * Provides drawing-maintenance commands. Each one takes the active document's database and editor,
 * prompts the user, and then changes entities inside a transaction that is committed at the end.
 * The polyline commands reshape picked lightweight polylines (fitting arcs or removing bulges) or
 * replace old-style 2D polylines with lightweight ones. The scale command turns a chosen scale
 * into LTSCALE and multiplies block, text and hatch sizes by the old-to-new ratio. Several
 * commands change only entities for which GetTIOrow returns a row, and RenewDrawing gathers such
 * entities into TIOentity objects that share one IdPointsAnnotations before renewing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        #region "gludinimas lankais uždarų ar atvirų polilinijų"
        /// <summary>
        /// Fits arcs to every lightweight polyline the user picks and reports how many were
        /// handled; the arc fitting itself happens in ToFitPolyline, which receives the open
        /// transaction and the current space. If the selection is cancelled, nothing is opened and
        /// no message is written.
        /// </summary>
        public void FitPolyline()
        {
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Document doc = docs.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // pasirenkame polilinijas
            TypedValue[] val = new TypedValue[1];
            // The DxfCode.Start filter with "LWPOLYLINE" limits the pick to lightweight polylines,
            // which is what lets the cast to Polyline inside the loop succeed without a type
            // check.
            val.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
            SelectionFilter filter = new SelectionFilter(val);
            PromptSelectionOptions options = new PromptSelectionOptions
            { MessageForAdding = "\nParink polilinijas gludinimui lankais (įvesk _ALL visoms): "};
            PromptSelectionResult selRes = ed.GetSelection(options, filter);
            int nCount = 0;
            if (selRes.Status == PromptStatus.OK)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The current space is opened for write once, before the loop, and the same
                    // object is handed to every ToFitPolyline call.
                    BlockTableRecord curSpace = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                    foreach (SelectedObject selObj in selRes.Value)
                    {
                        Polyline pline = (Polyline)tr.GetObject(selObj.ObjectId, OpenMode.ForWrite);
                        pline.ToFitPolyline(tr, curSpace);
                        // The count goes up for every selected polyline, whether or not
                        // ToFitPolyline actually changed its shape.
                        nCount = nCount + 1;
                    }
                    // Without this commit the transaction is disposed unfinished and every change
                    // made by ToFitPolyline is rolled back.
                    tr.Commit();
                }
                ed.WriteMessage("\nPolilinijų, kurios nugludintos lankais: " + nCount.ToString() + " vnt.");
            }
        }
        #endregion

       #region "2D polilinijų pakeitimas į paprastas polilinijas"
        /// <summary>
        /// Replaces each picked old-style 2D polyline with a lightweight polyline in the current
        /// space, erases the original and counts the replacements. Simple and fit-curve types are
        /// converted by ConvertFrom. Cubic and quadratic spline types are rebuilt from the end
        /// points of the pieces they explode into. Any other PolyType is left as it is and not
        /// counted.
        /// </summary>
        public void Polyline2dToPolyline()
        {
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Document doc = docs.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // pasirenkame Polyline2d 
            TypedValue[] val = new TypedValue[1];
            // The "POLYLINE" DXF name matches 2D polylines, 3D polylines and polyface meshes
            // alike, which is why each id's class name is checked below before the cast to
            // Polyline2d.
            val.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 0);
            SelectionFilter filter = new SelectionFilter(val);
            PromptSelectionOptions options = new PromptSelectionOptions
            { MessageForAdding = "\nParink 2D polilinijas keitimui į polilinijas (įvesk _ALL visoms): "};
            PromptSelectionResult selRes = ed.GetSelection(options, filter);
            int nCount = 0;
            if (selRes.Status == PromptStatus.OK)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTableRecord curSpace = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                    foreach (SelectedObject selObj in selRes.Value)
                    {
                        // jeigu polilinija
                        ObjectId selId = selObj.ObjectId;
                        // Comparing the runtime class name skips 3D polylines and meshes that also
                        // pass the "POLYLINE" filter, so they are neither opened for write nor
                        // counted.
                        if (selId.ObjectClass.Name == "AcDb2dPolyline")
                        {
                            Polyline2d polyline2d = (Polyline2d)tr.GetObject(selId, OpenMode.ForWrite);
                            if (polyline2d.PolyType == Poly2dType.SimplePoly ||
                                polyline2d.PolyType == Poly2dType.FitCurvePoly)
                            {
                                // sudarome naują polilniją
                                Polyline newPline = new Polyline();
                                // konvertuojame 2D poliliniją į poliliniją
                                newPline.ConvertFrom(polyline2d, false);
                                // ConvertFrom with false builds the lightweight polyline without
                                // taking over the old ObjectId, so the new entity must be appended
                                // to the space and registered with the transaction here, and the
                                // old one erased separately.
                                curSpace.AppendEntity(newPline);
                                tr.AddNewlyCreatedDBObject(newPline, true);
                                // panaikiname seną 
                                polyline2d.Erase();
                                nCount = nCount + 1;
                            }
                            else if (polyline2d.PolyType == Poly2dType.CubicSplinePoly ||
                                        polyline2d.PolyType == Poly2dType.QuadSplinePoly)
                            {
                                // sudarome naują polilniją
                                // išskaidome poliliniją į segmentus
                                DBObjectCollection coll = new DBObjectCollection();
                                // Explode leaves the source polyline in place and only fills coll
                                // with new objects that are not in the database; they are read for
                                // their end points and never added to the drawing.
                                polyline2d.Explode(coll);
                                Point2dCollection collP2d = new Point2dCollection();
                                // pridedame visus galinių taškų koordinates be pasikartojimų į polilinijų taškų 
                                foreach (Line curve in coll)
                                {
                                    Point2d p1 = curve.StartPoint.ToPoint2d();
                                    // The exploded pieces are cast to Line, so a piece of any
                                    // other type throws and the whole transaction is abandoned. A
                                    // point equal to the previous vertex is skipped, so pieces
                                    // sharing an end give one vertex, and for a closed spline the
                                    // closing segment comes back from the Closed flag rather than
                                    // from a repeated start point.
                                    Point2d p2 = curve.EndPoint.ToPoint2d();
                                    // Example: pieces (0,0)-(1,0) and (1,0)-(2,1) give the
                                    // vertices (0,0), (1,0) and (2,1), because the second piece's
                                    // start equals the last stored point.
                                    if (collP2d.Count == 0 || collP2d[collP2d.Count - 1] != p1) collP2d.Add(p1);
                                    if (collP2d[collP2d.Count - 1] != p2) collP2d.Add(p2);
                                }
                                // The Count > 1 guard stops a single stored point from being
                                // compared with itself and removed, which would leave the new
                                // polyline with no vertices.
                                if (polyline2d.Closed && collP2d.Count > 1 && collP2d[collP2d.Count - 1] == collP2d[0])
                                {
                                    collP2d.RemoveAt(collP2d.Count - 1);
                                }
                                Polyline newPline = new Polyline();
                                for (int i = 0; i < collP2d.Count; i++)
                                {
                                    // Each vertex is appended at index i with bulge 0 and zero
                                    // start and end widths, so every segment of the new polyline
                                    // is straight and has no width.
                                    newPline.AddVertexAt(i, collP2d[i], 0, 0, 0);
                                }
                                // This polyline is built from scratch rather than by ConvertFrom,
                                // so layer, colour, lineweight, elevation, linetype scale and the
                                // closed flag are copied by hand; other properties keep their
                                // defaults.
                                newPline.Layer = polyline2d.Layer;
                                newPline.Color = polyline2d.Color;
                                newPline.LineWeight = polyline2d.LineWeight;
                                newPline.Elevation = polyline2d.Elevation;
                                newPline.LinetypeScale = polyline2d.LinetypeScale;
                                newPline.Closed = polyline2d.Closed;
                                curSpace.AppendEntity(newPline);
                                tr.AddNewlyCreatedDBObject(newPline, true);
                                // suteikiame linijos stilių
                                newPline.Linetype = polyline2d.Linetype;
                                // panaikiname seną polilinija
                                polyline2d.Erase();
                                // Only spline-type polylines that were rebuilt and erased reach
                                // this count, in the same way as the converted ones in the branch
                                // above.
                                nCount = nCount + 1;
                            }
                        }
                    }
                    tr.Commit();
                }
                ed.WriteMessage("\n2D polilinijų, kurios pakeistos į polilinijas: " + nCount.ToString() + " vnt. ");
            }
        }
        #endregion

       #region "padauginti grafines lenteles pagal mastelį"
        /// <summary>
        /// Asks for a drawing scale denominator and maps it to LTSCALE as the value divided by
        /// 1000. If the linetype scale actually changed, it offers to multiply the size of linked
        /// blocks, texts and hatches in model space by the ratio new/old. Only the listed
        /// denominators change LTSCALE.
        /// </summary>
        public void SetDrawingScale()
        {
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Document doc = docs.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            double oldLtscale;
            // The old value is kept so that the ratio can be computed after the switch may have
            // overwritten db.Ltscale.
            oldLtscale = db.Ltscale;

            PromptIntegerOptions pio = new PromptIntegerOptions("\nĮvesk brėžinio mastelį (200, 500, 1000, 2000, 5000): ");
            pio.AllowNone = true;
            pio.AllowNegative = false;
            pio.UseDefaultValue = true;
            // The default offers the scale that matches the current LTSCALE; for example, 0.5
            // gives 500, which the user can accept with Enter.
            pio.DefaultValue = (int)(db.Ltscale * 1000);
            PromptIntegerResult pir = doc.Editor.GetInteger(pio);

            if (pir.Status == PromptStatus.OK)
            {
                // There is no default case, so a value such as 300 keeps the old LTSCALE and leads
                // to a ratio of 1 below.
                switch (pir.Value)
                {
                    case 200:
                        db.Ltscale = 0.2;
                        break;
                    case 500:
                        db.Ltscale = 0.5;
                        break;
                    case 1000:
                        db.Ltscale = 1;
                        break;
                    case 2000:
                        db.Ltscale = 2;
                        break;
                    case 5000:
                        db.Ltscale = 5;
                        break;
                }
            }

            // Example: an old LTSCALE of 0.5 and an entered 2000 give k = 2 / 0.5 = 4, so text
            // heights and block scales become four times larger; going back from 2000 to 500 gives
            // 0.25.
            double k = db.Ltscale / oldLtscale;

            // A cancelled prompt or an unlisted scale leaves LTSCALE unchanged, so k is exactly 1
            // and the command ends without asking. A changed LTSCALE stays changed even if the
            // next question is declined.
            if (k == 1) return;

            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\nAr dauginsime blokų, tekstų ir brūkšniavimų mastelį iš "
                + k.ToString());
            pKeyOpts.AllowNone = false;
            pKeyOpts.Keywords.Add("Taip");
            pKeyOpts.Keywords.Add("Ne");

            PromptResult pStrRes = ed.GetKeywords(pKeyOpts);

            // Any answer other than Taip, including cancel, leaves the entity sizes as they are.
            if (pStrRes.Status == PromptStatus.OK && pStrRes.StringResult == "Taip")
            {
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    // Only model space is walked; entities in layouts or inside block definitions
                    // are not scaled.
                    foreach (ObjectId id in blockTableRecord)
                    {
                        // kiekvienas bloko objektas transformuojamas pagal nustatytą mastelį
                        string dxfName = id.ObjectClass.DxfName;
                        switch (dxfName)
                        {
                            case "INSERT":
                                BlockReference blckRef = (BlockReference)transaction.GetObject(id, OpenMode.ForRead);
                                SkaiTopasDataSet.TIO_Row rowTIO = blckRef.GetTIOrow(transaction);
                                // Here continue moves on to the next entity in the foreach, not
                                // just out of the switch. Entities without a TIO row stay open for
                                // read only.
                                if (rowTIO == null) continue;
                                blckRef.UpgradeOpen();
                                // Scaling about the insertion point keeps the block reference
                                // where it is while multiplying its size by k.
                                blckRef.TransformBy(Matrix3d.Scaling(k, blckRef.Position));
                                break;
                            case "TEXT":
                                DBText txt = (DBText)transaction.GetObject(id, OpenMode.ForRead);
                                rowTIO = txt.GetTIOrow(transaction);
                                if (rowTIO == null) continue;
                                txt.UpgradeOpen();
                                double height = txt.Height;
                                // Only the height is multiplied; the text's position and width
                                // factor are left untouched.
                                txt.Height = height * k;
                                break;
                            case "HATCH":
                                Hatch hatch = (Hatch)transaction.GetObject(id, OpenMode.ForRead);
                                rowTIO = hatch.GetTIOrow(transaction);
                                if (rowTIO == null) continue;
                                hatch.UpgradeOpen();
                                HatchPatternType patternType = hatch.PatternType;
                                string patternName = hatch.PatternName;
                                double patternScale = hatch.PatternScale;
                                // The pattern is set again with the same type and name so that the
                                // new scale is applied to the pattern lines, and EvaluateHatch
                                // then recomputes the hatch.
                                hatch.PatternScale = (patternScale * k);
                                hatch.SetHatchPattern(patternType, patternName);
                                hatch.EvaluateHatch(true);
                                break;
                        }
                    }
                    transaction.Commit();
                }
            }
        }
        #endregion

      #region "sulenktų (su lankais) polilinijų pakeitimas tiesiomis, kurių segmentų ilgiai mažučiai"
        /// <summary>
        /// Replaces the arc segments of picked lightweight polylines with straight segments through
        /// RemoveBulges, using the maximum deviation distance the user enters. By default every
        /// picked polyline with bulges is changed; if the keyword is entered during selection, only
        /// polylines that have a TIO row are changed. The transaction is opened before the prompts
        /// and is committed even when the selection is cancelled.
        /// </summary>
        public void PolylinesRemoveBulges()
        {
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Document doc = docs.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord curSpace = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                // pasirenkame polilinijas
                TypedValue[] val = new TypedValue[1];
                val.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
                SelectionFilter filter = new SelectionFilter(val);
                PromptSelectionOptions options = new PromptSelectionOptions();
                // The keyword appears in the selection prompt; typing it raises KeywordInput,
                // whose handler only clears the flag below.
                options.Keywords.Add("Tik gktr eo");
                string kw;
                kw = options.Keywords.GetDisplayString(true);
                options.MessageForAdding = "\nParink polilinijas (įvesk _ALL visoms): " + kw;
                options.AllowDuplicates = false;
                // While true, every bulged polyline qualifies; once the handler clears it, only
                // polylines with a TIO row do. The delegate captures this local, so a change made
                // during GetSelection is seen by the loop below.
                bool NeTikGKTRobjektai = true;
                options.KeywordInput += delegate (object sender, SelectionTextInputEventArgs e)
                {
                    NeTikGKTRobjektai = false; // dirbama tik su GKTR objektais
                    return;
                };
                PromptSelectionResult selRes = ed.GetSelection(options, filter);
                int nCount = 0;
                if (selRes.Status == PromptStatus.OK)
                {
                    PromptDoubleOptions pdo = new PromptDoubleOptions("\nĮvesk maksimalų nesutapimo atstumą: ");
                    pdo.AllowNegative = false;
                    pdo.AllowNone = false;
                    pdo.AllowZero = false;
                    // Pressing Enter gives 0.02, and the prompt refuses zero and negative values,
                    // so RemoveBulges always receives a positive tolerance.
                    pdo.DefaultValue = 0.02;
                    pdo.UseDefaultValue = true;
                    PromptDoubleResult pdoRes = ed.GetDouble(pdo);
                    // If the prompt is cancelled, nothing is changed.
                    if (pdoRes.Status != PromptStatus.OK)
                    {
                        return;
                    }
                    // Holds the maximum deviation distance entered above; it is passed unchanged
                    // to every RemoveBulges call.
                    double area = pdoRes.Value;
                    SelectionSet ss = selRes.Value;
                    foreach (SelectedObject selObj in ss)
                    {
                        Polyline pline = (Polyline)tr.GetObject(selObj.ObjectId, OpenMode.ForWrite);
                        // With the flag set, a polyline without bulges falls into the else branch
                        // but is still not changed, because that branch tests HasBulges again.
                        // With the flag cleared, every polyline goes through the TIO row check
                        // first.
                        if (NeTikGKTRobjektai && pline.HasBulges)
                        {
                            // pakeičiama į laužtinę
                            pline.RemoveBulges(area);
                            nCount = nCount + 1;
                        }
                        else
                        {
                            SkaiTopasDataSet.TIO_Row row = pline.GetTIOrow(tr);
                            if (row != null)
                            {
                                // pakeičiama į laužtinę
                                if (pline.HasBulges)
                                {
                                    pline.RemoveBulges(area);
                                    nCount = nCount + 1;
                                }
                            }
                        }
                    }
                    // The count includes only polylines that actually had bulges and were passed
                    // to RemoveBulges.
                    ed.WriteMessage("\nPolilinijų, kurių lankai pakeisti į laužtes: " + nCount.ToString() + " vnt. ");
                }
                // Reached after a cancelled selection as well; a cancelled tolerance prompt
                // returns earlier, and the transaction is then disposed without this commit.
                tr.Commit();
            }
        }
        #endregion

      #region "EDR atnaujinimas"
        /// <summary>
        /// Renews linked drawing data in model space. A first pass sets the LKS-94 coordinate
        /// system, wraps each entity whose TIO row fits its entity type in a TIOentity, and fixes
        /// references to the 0001_9 and 0001_10 blocks. Those block definitions are then renamed
        /// and each collected TIOentity is renewed, all in one committed transaction. Afterwards
        /// the user may erase the ID points returned by GetOrphanLineObjectIdPoints2020.
        /// </summary>
        public void RenewDrawing()
        {
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Document doc = docs.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // pirmiausia sukuriame kintamąjį tipo IdPointsAnnotations klasės
            IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                db.SetCoordinateSystemLKS94(transaction); // Dirbame su LKS-94 sistema

                BlockTable blockTable = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                // Vardan sutvarkymo blokas 0001_9 turi būti pervadintas į "0001"
                System.Collections.Generic.HashSet<TIOentity> hashSet = new System.Collections.Generic.HashSet<TIOentity>();

                // Starts at -1 so that the first entity is numbered 0; the catch block shows it to
                // tell at which entity the loop stopped.
                int iter = -1;
                try
                {
                    foreach (ObjectId id in blockTableRecord)
                    {
                        // 2. Jeigu ne projekto objektas, neįtraukiamas į HashSet klasę objektą
                        iter = iter + 1;
                        SkaiTopasDataSet.TIO_Row row = id.GetTIOrow(transaction);
                        if (row != null)
                        {
                            // Sąrašo modeliai skiriami pagal EO GKTR elementą. 
                            ObjectId singleId = ObjectId.Null;
                            // For rows with a non-empty SavybiuSarasas, an entity is collected
                            // only if its DXF type fits Geometrinis_elementas: Taskas needs
                            // INSERT, Polilinija needs LWPOLYLINE, PolilinijaMultilinija needs
                            // LWPOLYLINE or MLINE, Plotas needs HATCH, and both
                            // TaskasPolilinijaTekstas kinds need LWPOLYLINE or TEXT. A mismatch
                            // leaves singleId null.
                            if (row.SavybiuSarasas.Count > 0)
                            {
                                switch (row.Geometrinis_elementas)
                                {
                                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                                        if (id.ObjectClass.DxfName != "INSERT") break;
                                        singleId = id; break;
                                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                                        if (id.ObjectClass.DxfName != "LWPOLYLINE") break;
                                        singleId = id; break;
                                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                                        if (id.ObjectClass.DxfName != "LWPOLYLINE" &&
                                                id.ObjectClass.DxfName != "MLINE") break;
                                        singleId = id; break;
                                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                                        if (id.ObjectClass.DxfName != "HATCH") break;
                                        singleId = id; break;
                                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:
                                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:
                                        if (id.ObjectClass.DxfName != "LWPOLYLINE" &&
                                                id.ObjectClass.DxfName != "TEXT") break;
                                        singleId = id; break;
                                }
                            }
                            else if (row.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Tekstas ||
                                        row.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas ||
                                        row.Kodas == "0002")
                            {
                                if (id.ObjectClass.DxfName == "LWPOLYLINE" ||
                                        id.ObjectClass.DxfName == "TEXT")
                                    singleId = id;
                            }
                            // jeigu vienas objektas
                            if (singleId != ObjectId.Null)
                            {
                                // 3. HashSet kolekcija papildoma nauju TIOentity klasės objektu.
                                TIOentity tIOentity = new TIOentity(id, transaction, ref idPointsAnnotations, row, true);
                                // Every TIOentity gets the same transaction and the shared
                                // IdPointsAnnotations; nothing is renewed here, since renewal runs
                                // over the whole set after the loop.
                                hashSet.Add(tIOentity);
                            }
                        }
                        else if (id.ObjectClass.DxfName == "INSERT")
                        {
                            BlockReference blckRef = (BlockReference)transaction.GetObject(id, OpenMode.ForRead);
                            if (blckRef.Name == "0001_9")
                            {
                                blckRef.UpgradeOpen();
                                string lineTypeName7 = "0001";
                                LinetypeTable acLineTypTbl;
                                acLineTypTbl = (LinetypeTable)transaction.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                                // A linetype must exist in the linetype table before it can be
                                // assigned, so if it is missing it is copied in from the template
                                // database first.
                                if (!acLineTypTbl.Has(lineTypeName7))
                                {
                                    // suranda šabloninio brėžinio tipą įkelia...
                                    db.CopyReplaceLinetypeFromTemplateDatabase(transaction, lineTypeName7);
                                }
                                blckRef.Linetype = lineTypeName7;
                            }
                            else if (blckRef.Name == "0001_10")
                            {
                                blckRef.UpgradeOpen();
                                blckRef.Layer = "0";
                                blckRef.Linetype = "ByLayer";
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // An exception ends only the first pass; the renaming and renewal below still
                    // run with whatever entities were collected before it.
                    MessageBox.Show(e.Message + ", ciklo Nr.: " + iter.ToString());
                }
                // pervadinam
                if (blockTable.Has("0001_9"))
                {
                    // Renaming comes after the loop because the checks above compare blckRef.Name,
                    // which gives the definition's name; renaming earlier would stop later
                    // references from matching 0001_9 or 0001_10.
                    BlockTableRecord blockTableRecordEdit = (BlockTableRecord)transaction.GetObject(blockTable["0001_9"], OpenMode.ForWrite);
                    blockTableRecordEdit.Name = "0001";
                }
                if (blockTable.Has("0001_10"))
                {
                    BlockTableRecord blockTableRecordEdit = (BlockTableRecord)transaction.GetObject(blockTable["0001_10"], OpenMode.ForWrite);
                    blockTableRecordEdit.Name = "Siaures_rodykle";
                }

                // 6. kiekvienas TIOentity objektas atnaujinamas
                ProgressMeter progressMeter = new ProgressMeter();
                progressMeter.Start("Atnaujinamas EDR: ");
                // The limit equals the number of collected entities, so the meter advances once
                // for each Renew call.
                progressMeter.SetLimit(hashSet.Count);
                foreach (TIOentity ti in hashSet)
                {
                    progressMeter.MeterProgress();
                    ti.Renew(false);
                }
                // The first-pass edits, renames and renewals are committed together; if a Renew
                // call throws, the transaction is disposed without commit and none of them are
                // kept.
                transaction.Commit();
                progressMeter.Stop();
                progressMeter.Dispose();
                ed.WriteMessage("\nEDR sėkmingai atnaujintas. ");
            }
            // This question is asked only after the first transaction is committed, so the orphan
            // search sees the renewed drawing; Ne is the default answer.
            PromptKeywordOptions pko = new PromptKeywordOptions("");
            pko.Message = "\nAr pašalinti nesusietus su linijiniais EO ID taškus? ";
            pko.Keywords.Add("Taip");
            pko.Keywords.Add("Ne");
            pko.Keywords.Default = "Ne";
            PromptResult pStrRes = ed.GetKeywords(pko);
            if (pStrRes.Status == PromptStatus.OK && pStrRes.StringResult == "Taip")
            {
                // VĖl sukuriame kintamąjį idPointsAnnotations, nes buvo keisti objekto sluoksniai.
                idPointsAnnotations = new IdPointsAnnotations();
                ObjectIdCollection collIds = idPointsAnnotations.GetOrphanLineObjectIdPoints2020();
                if (collIds.Count > 0)
                {
                    // Erasing uses its own transaction. When the list is empty, no transaction is
                    // opened, but the count of 0 is still reported.
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId id in collIds)
                        {
                            Entity ent = (Entity)transaction.GetObject(id, OpenMode.ForWrite);
                            ent.Erase();
                        }
                        transaction.Commit();
                    }
                }
                ed.WriteMessage("\nPašalinta ID taškų: " + collIds.Count.ToString() + " vnt. ");
            }
        }
        #endregion

        /// <summary>
        /// Sets HPBACKGROUNDCOLOR, gives every TIO-linked hatch in model space a background colour,
        /// and then moves those hatches to the bottom of the draw order. The user chooses Nauja for
        /// the colour dialog, Jokios, or the colour string saved from an earlier run, which is
        /// offered as the default keyword when it is present.
        /// </summary>
        public void HatchBackgroundColor()
        {
            Document docActive = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database CurrentDatabase = docActive.Database;
            Editor ed = docActive.Editor;

            // The Nauja branch writes either an ACI index such as "5" or an R,G,B triple such as
            // "255,128,0" here; a zero-length value means no third keyword is offered.
            string rcColor = Properties.Settings.Default.SavedHpBackgroundColor;

            PromptKeywordOptions userInputOpts = new PromptKeywordOptions("\nPlotinių EO fono spalva: ");
            userInputOpts.Keywords.Add("Nauja");
            userInputOpts.Keywords.Add("Jokios");
            if (rcColor.Length > 0)
            {
                userInputOpts.Keywords.Add(rcColor);
                userInputOpts.Keywords.Default = rcColor;
            }

            PromptResult colorRes = ed.GetKeywords(userInputOpts);


            if (colorRes.Status == PromptStatus.OK)
            {
                using (Transaction acTrans = CurrentDatabase.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(CurrentDatabase.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],OpenMode.ForWrite);
                    // The model-space draw order table is opened for write up front because the
                    // changed hatches are moved to the bottom at the end.
                    DrawOrderTable acDrwOrdTbl = (DrawOrderTable)acTrans.GetObject(acBlkTblRec.DrawOrderTableId, OpenMode.ForWrite);                    

                    ObjectIdCollection objIdsTobottom = new ObjectIdCollection();

                    // Results are matched by their first letter; a colour string written by the
                    // Nauja branch starts with a digit, so it falls through to the last branch.
                    if (colorRes.StringResult.StartsWith("N"))
                    {
                        Autodesk.AutoCAD.Colors.Color bcColor;

                        Autodesk.AutoCAD.Windows.ColorDialog acColorDlg = new Autodesk.AutoCAD.Windows.ColorDialog();

                        if (acColorDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            bcColor = acColorDlg.Color;

                            string bgColorStr = "";
                            // ACI, ByBlock and ByLayer colours are stored by their colour index,
                            // and other colours as comma-separated red, green and blue values.
                            if (bcColor.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByAci | bcColor.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByBlock |bcColor.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByLayer)
                            {
                                bgColorStr = bcColor.ColorIndex.ToString();
                            }
                            else
                            {
                                bgColorStr = bcColor.Red.ToString() + "," + bcColor.Green.ToString() + "," + bcColor.Blue.ToString();
                            }

                            // The system variable and the saved setting change only when the
                            // dialog returns OK; cancelling the dialog leaves both them and all
                            // hatches unchanged.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPBACKGROUNDCOLOR", bgColorStr);
                            Properties.Settings.Default.SavedHpBackgroundColor = bgColorStr;

                            foreach (ObjectId acObjId in acBlkTblRec)
                                {
                                    if (acObjId.ObjectClass.DxfName == "HATCH")
                                    {
                                        Hatch hat = (Hatch)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                        var tioRow = hat.GetTIOrow(acTrans);
                                        if (tioRow != null)
                                        {
                                            hat.UpgradeOpen();
                                            hat.BackgroundColor = bcColor;
                                            objIdsTobottom.Add(acObjId);
                                        }

                                    }
                                } 
                        }
                    }
                    else if(colorRes.StringResult.StartsWith("J"))
                    {
                        // With Jokios, the system variable is set to "." and each linked hatch
                        // gets a colour whose method is None.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPBACKGROUNDCOLOR", ".");
                        foreach (ObjectId acObjId in acBlkTblRec)
                        {
                            if (acObjId.ObjectClass.DxfName == "HATCH")
                            {
                                Hatch hat = (Hatch)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                var tioRow = hat.GetTIOrow(acTrans);
                                if (tioRow != null)
                                {
                                    hat.UpgradeOpen();
                                    hat.BackgroundColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, 257);
                                    objIdsTobottom.Add(acObjId);
                                }
                            }
                        }
                    }
                    else if (colorRes.StringResult == rcColor)
                    {
                        // The saved string is parsed back into a Color. A plain number is read as
                        // an ACI index, and a comma list is accepted only with exactly three
                        // numeric parts; for example, "255,128,0" gives RGB 255, 128, 0. If
                        // neither form matches, the system variable is still set but no hatch is
                        // changed.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("HPBACKGROUNDCOLOR", rcColor);

                        Autodesk.AutoCAD.Colors.Color previousColorFill = null;

                        if (rcColor.IsNumeric())
                        {
                            previousColorFill = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, short.Parse(rcColor));
                        }
                        else if (rcColor.Contains(","))
                        {
                            string[] rgb = rcColor.Split(',');
                            if (rgb.Length == 3 && rgb[0].IsNumeric() && rgb[1].IsNumeric() && rgb[2].IsNumeric())
                            {
                                short colR = short.Parse(rgb[0]);
                                short colG = short.Parse(rgb[1]);
                                short colB = short.Parse(rgb[2]);
                                // Each part goes through short.Parse and is then cast to byte; the
                                // values written by the Nauja branch are between 0 and 255.
                                previousColorFill = Autodesk.AutoCAD.Colors.Color.FromRgb((byte)colR, (byte)colG, (byte)colB);
                            }
                        }

                        if (previousColorFill != null)
                        {
                            foreach (ObjectId acObjId in acBlkTblRec)
                            {
                                if (acObjId.ObjectClass.DxfName == "HATCH")
                                {
                                    Hatch hat = (Hatch)acTrans.GetObject(acObjId, OpenMode.ForRead);
                                    var tioRow = hat.GetTIOrow(acTrans);
                                    if (tioRow != null)
                                    {
                                        hat.UpgradeOpen();
                                        hat.BackgroundColor = previousColorFill;
                                        objIdsTobottom.Add(acObjId);
                                    }
                                }
                            }
                        }
                    }
                    // Only the hatches changed above are moved to the bottom, so their background
                    // fill lies beneath the other model-space entities; if none changed, the draw
                    // order is left alone.
                    if (objIdsTobottom.Count > 0) { acDrwOrdTbl.MoveToBottom(objIdsTobottom); }

                    // Commits the colour and draw-order changes; when nothing was changed, the
                    // commit has nothing to store.
                    acTrans.Commit();
                }
            }

        }
    }
}
