/*
 * Runs drawing upkeep commands on the active ZwCAD document. They fit lightweight polylines,
 * convert old-style 2D polylines to lightweight ones, change the linetype scale and optionally
 * rescale linked blocks, texts and hatches, replace arc segments with straight ones, and renew
 * entities that have a data row. Each method follows the same path: it prompts in the editor, does
 * its edits inside one transaction, commits, and prints a count. Entities are linked to data
 * through the GetTIOrow extension; a null row means the entity is skipped or handled differently.
 * No state is kept between methods, so they can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using static SkaiTopas.MyExtensions;
using static SkaiTopasDataSet;


namespace SkaiTopas
{   
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Asks for lightweight polylines and passes each one to the ToFitPolyline extension,
        /// together with the current space opened for write. Every selected polyline is counted,
        /// whatever that call does to it.
        /// </summary>
        public void FitPolyline()
        {
            Document Dok = Application.DocumentManager.MdiActiveDocument;
            Database Db = Dok.Database;
            Editor Ed = Dok.Editor;
            // The DXF start filter lets only LWPOLYLINE entities into the selection, so the cast
            // to Polyline in the loop gets matching objects.
            TypedValue[] filList = new TypedValue[] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE") };
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionOptions options = new PromptSelectionOptions { MessageForAdding = "\nParink polilinijas gludinimui lankais (įvesk _ALL visoms): " };
            PromptSelectionResult selection = Ed.GetSelection(options, filter);
            int FitedPolylines = 0;
            // When the selection is cancelled or empty, nothing is opened and no count is printed.
            if (selection.Status == PromptStatus.OK)
            {
                using (Transaction Tx = Db.TransactionManager.StartTransaction())
                {
                    BlockTableRecord Currentspace = Db.GetCurrentSpace(Tx, OpenMode.ForWrite);
                    foreach (SelectedObject Obj in selection.Value)
                    {
                        Polyline PLObj = (Polyline)Tx.GetObject(Obj.ObjectId, OpenMode.ForWrite);
                        PLObj.ToFitPolyline(Tx, Currentspace);
                        FitedPolylines++;
                    }
                    Tx.Commit();
                }
                Ed.WriteMessage("\nPolilinijų, kurios nugludintos lankais: " + FitedPolylines.ToString() + " vnt.");
            }
        }
        /// <summary>
        /// Replaces old-style 2D polylines in the current space with lightweight polylines and
        /// erases the originals. Simple and fit-curve polylines are converted directly; other 2D
        /// types are rebuilt from their exploded segments.
        /// </summary>
        public void Polyline2dToPolyline()
        {
            Document Dok = Application.DocumentManager.MdiActiveDocument;
            Database Db = Dok.Database;
            Editor Ed = Dok.Editor;
            // The POLYLINE DXF name also covers 3D polylines and meshes, so the class check below
            // keeps only AcDb2dPolyline; other picked objects are left alone and not counted.
            TypedValue[] filList = new TypedValue[] { new TypedValue((int)DxfCode.Start, "POLYLINE") };
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionOptions options = new PromptSelectionOptions { MessageForAdding = "\nParink 2D polilinijas keitimui į polilinijas (įvesk _ALL visoms): " };
            PromptSelectionResult selection = Ed.GetSelection(options, filter);
            int ConvertedPolylines = 0;
            if (selection.Status == PromptStatus.OK)
            {
                using (Transaction Tx = Db.TransactionManager.StartTransaction())
                {
                    BlockTableRecord Currentspace = Db.GetCurrentSpace(Tx, OpenMode.ForWrite);
                    foreach (SelectedObject Obj in selection.Value)
                    {
                        ObjectId ObjectId = Obj.ObjectId;
                        if (ObjectId.ObjectClass.Name == "AcDb2dPolyline")
                        {
                            Polyline2d Pol2D = (Polyline2d)Tx.GetObject(ObjectId, OpenMode.ForWrite);
                            // Simple and fit-curve polylines can be converted as they are, so
                            // ConvertFrom is used only for these two types.
                            if (Pol2D.PolyType == Poly2dType.SimplePoly || Pol2D.PolyType == Poly2dType.FitCurvePoly)
                            {
                                Polyline PL = new Polyline();
                                // Passing false keeps the new polyline as a separate object with
                                // its own id, so it must be appended here and the old entity
                                // erased on its own.
                                PL.ConvertFrom(Pol2D, false);
                                Currentspace.AppendEntity(PL);
                                Tx.AddNewlyCreatedDBObject(PL, true);
                                // The original is erased only after its replacement is in the
                                // database, so the drawing never holds the geometry twice.
                                Pol2D.Erase();
                                ConvertedPolylines++;
                            }
                            else
                            {
                                // Other types, such as spline-fit polylines, are exploded into
                                // segments whose endpoints are chained into a vertex list. For
                                // example, segments A-B, B-C and C-D give the vertices A, B, C, D,
                                // because each shared start point is skipped.
                                DBObjectCollection PolylineExploded = new DBObjectCollection();
                                Pol2D.Explode(PolylineExploded);
                                Point2dCollection PolylineExploded2dPointCollection = new Point2dCollection();
                                foreach (Line LineExploded in PolylineExploded)
                                {
                                    Point2d LineStartPoint = LineExploded.StartPoint.ToPoint2d();
                                    Point2d LineEndPoint = LineExploded.EndPoint.ToPoint2d();
                                    // Each segment shares endpoints with its neighbours, so a point
                                    // equal to the previous vertex is skipped to avoid doubled
                                    // vertices.
                                    if (PolylineExploded2dPointCollection.Count == 0 || PolylineExploded2dPointCollection[PolylineExploded2dPointCollection.Count - 1] != LineStartPoint)
                                    {
                                        PolylineExploded2dPointCollection.Add(LineStartPoint);
                                    }
                                    if (PolylineExploded2dPointCollection[PolylineExploded2dPointCollection.Count - 1] != LineEndPoint)
                                    {
                                        PolylineExploded2dPointCollection.Add(LineEndPoint);
                                    }
                                }
                                // For a closed polyline the chain ends on its first point (A, B,
                                // C, A), so the last point is dropped and the Closed flag below
                                // draws the closing segment instead.
                                if (Pol2D.Closed && PolylineExploded2dPointCollection.Count > 1 && PolylineExploded2dPointCollection[PolylineExploded2dPointCollection.Count - 1] == PolylineExploded2dPointCollection[0])
                                {
                                    PolylineExploded2dPointCollection.RemoveAt(PolylineExploded2dPointCollection.Count - 1);
                                }
                                Polyline NewPolyline = new Polyline();
                                for (int i = 0; i < PolylineExploded2dPointCollection.Count; i++)
                                {
                                    // Each vertex gets a bulge of zero and start and end widths of
                                    // zero, so the rebuilt polyline has only straight segments of
                                    // zero width.
                                    NewPolyline.AddVertexAt(i, PolylineExploded2dPointCollection[i], 0, 0, 0);
                                }
                                // Layer, color, lineweight, elevation, linetype scale, closed
                                // state and linetype are copied to the rebuilt polyline; other
                                // properties of the original are not carried over.
                                NewPolyline.Layer = Pol2D.Layer;
                                NewPolyline.Color = Pol2D.Color;
                                NewPolyline.LineWeight = Pol2D.LineWeight;
                                NewPolyline.Elevation = Pol2D.Elevation;
                                NewPolyline.LinetypeScale = Pol2D.LinetypeScale;
                                NewPolyline.Closed = Pol2D.Closed;
                                Currentspace.AppendEntity(NewPolyline);
                                Tx.AddNewlyCreatedDBObject(NewPolyline, true);
                                NewPolyline.Linetype = Pol2D.Linetype;
                                Pol2D.Erase();
                                ConvertedPolylines++;
                            }
                        }
                    }
                    Tx.Commit();
                }
                Ed.WriteMessage("\n2D polilinijų, kurios pakeistos į polilinijas: " + ConvertedPolylines.ToString() + " vnt. ");
            }
        }
   
        /// <summary>
        /// Sets the drawing's linetype scale from a map scale and can then scale linked blocks,
        /// text heights and hatch patterns in model space by the ratio of the new value to the old
        /// one.
        /// </summary>
        public void SetDrawingScale()
        {
            Document Dok = Application.DocumentManager.MdiActiveDocument;
            Database Db = Dok.Database;
            Editor Ed = Dok.Editor;
            double DbCurrentValue = Db.Ltscale;
            // The default is the current linetype scale times 1000, so an Ltscale of 0.5 offers
            // 500. Pressing Enter accepts it and sets the same value again.
            PromptIntegerOptions options = new PromptIntegerOptions("\nĮvesk brėžinio mastelį (200, 500, 1000, 2000, 5000): ")
            {
                AllowNone = true,
                AllowNegative = false,
                UseDefaultValue = true,
                DefaultValue = (int)(Db.Ltscale * 1000)
            };
            PromptIntegerResult DWGscaleResult = Dok.Editor.GetInteger(options);
            if (DWGscaleResult.Status == PromptStatus.OK)
            {
                // Only the five listed scales change Ltscale, each divided by 1000. Any other
                // positive integer leaves it unchanged.
                switch (DWGscaleResult.Value)
                {
                    case 200:
                        Db.Ltscale = 0.2;
                        break;
                    case 500:
                        Db.Ltscale = 0.5;
                        break;
                    case var value when value == 1000:
                        Db.Ltscale = 1;
                        break;
                    case var value when value == 2000:
                        Db.Ltscale = 2;
                        break;
                    case var value when value == 5000:
                        Db.Ltscale = 5;
                        break;
                }
            }
            // The ratio compares the new value with the one read before the prompt. Going from 500
            // (0.5) to 2000 (2) gives 2 / 0.5 = 4.
            double Ltscale = Db.Ltscale / DbCurrentValue;
            // An unchanged scale, an unlisted number or a cancelled prompt all give a ratio of 1,
            // and the method ends without asking about rescaling.
            if (Ltscale == 1)
            {
                return;
            }
            PromptKeywordOptions Options = new PromptKeywordOptions("\nAr dauginsime blokų, tekstų ir brūkšniavimų mastelį iš " + Ltscale.ToString())
            {
                AllowNone = false
            };          
            Options.Keywords.Add("Taip");
            Options.Keywords.Add("Ne");
            PromptResult result = Ed.GetKeywords(Options);
            
            if (result.Status == PromptStatus.OK && result.StringResult == "Taip")
            {
                using(Transaction Tx = Db.TransactionManager.StartTransaction())
                {
                    BlockTable Bt = (BlockTable)Tx.GetObject(Db.BlockTableId, OpenMode.ForRead);
                    // Only model space is walked. It is opened for read, and each matching entity
                    // is upgraded to write only after its row check passes.
                    BlockTableRecord Btr = (BlockTableRecord)Tx.GetObject(Bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    foreach (ObjectId objectId in Btr)
                    {
                        string DXF = objectId.ObjectClass.DxfName;
                        switch(DXF)
                        {
                            case "INSERT":
                                BlockReference BR = (BlockReference)Tx.GetObject(objectId, OpenMode.ForRead);
                                // Blocks, texts and hatches without a data row are skipped, so
                                // only linked objects are resized.
                                TIO_Row row = BR.GetTIOrow(Tx);
                                if (row == null)
                                {
                                    break;
                                }
                                BR.UpgradeOpen();
                                // The scaling is centred on the insertion point, so the block
                                // grows or shrinks in place. With a ratio of 4, a symbol 1 unit
                                // wide becomes 4 units wide.
                                BR.TransformBy(Matrix3d.Scaling(Ltscale, BR.Position));
                                break;
                            case "TEXT":
                                DBText DBText = (DBText)Tx.GetObject(objectId, OpenMode.ForRead);
                                TIO_Row rowText = DBText.GetTIOrow(Tx);
                                if (rowText == null)
                                {
                                    break;
                                }
                                DBText.UpgradeOpen();
                                double textHight = DBText.Height;
                                // Only the text height changes; the insertion point stays where it
                                // is. For example, a height of 0.5 times 4 gives 2.
                                DBText.Height = textHight * Ltscale;
                                break;
                            case "HATCH":
                                Hatch Hatch = (Hatch)Tx.GetObject(objectId, OpenMode.ForRead);
                                TIO_Row rowHatch = Hatch.GetTIOrow(Tx);
                                if (rowHatch != null)
                                {
                                    Hatch.UpgradeOpen();
                                    HatchPatternType HP = Hatch.PatternType;
                                    string HPname = Hatch.PatternName;
                                    double HPscale = Hatch.PatternScale;
                                    Hatch.PatternScale = HPscale * Ltscale;
                                    // The pattern is applied again with its own type and name so
                                    // that the new PatternScale is used. EvaluateHatch then
                                    // rebuilds the hatch lines.
                                    Hatch.SetHatchPattern(HP, HPname);
                                    Hatch.EvaluateHatch(true);
                                } 
                                break;
                        }
                    }
                    Tx.Commit();
                }
            }
        }
        /// <summary>
        /// Replaces arc segments in selected lightweight polylines by calling RemoveBulges with a
        /// tolerance the user enters. Choosing the keyword limits the change to polylines that have
        /// a data row.
        /// </summary>
        public void PolylinesRemoveBulges()
        {
            Document Dok = Application.DocumentManager.MdiActiveDocument;
            Database Db = Dok.Database;
            Editor Ed = Dok.Editor;            
            using (Transaction Tx = Db.TransactionManager.StartTransaction())
            {
                BlockTableRecord msId = Db.GetCurrentSpace(Tx, OpenMode.ForWrite);
                TypedValue[] filList = new TypedValue[] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE") };
                SelectionFilter filter = new SelectionFilter(filList);
                PromptSelectionOptions options = new PromptSelectionOptions();
                // Typing the keyword during selection fires KeywordInput, which clears the flag.
                // Selection then goes on as before.
                options.Keywords.Add("Tik gktr eo");
                string kwds = options.Keywords.GetDisplayString(true);
                options.MessageForAdding = "\nParink polilinijas (įvesk _ALL visoms): " + kwds;
                options.AllowDuplicates = false;
                // True means every selected polyline with bulges is processed. False, once the
                // keyword is typed, means only polylines with a data row are processed.
                bool NeTikGKTRobjektai = true;
                options.KeywordInput += (sender, e) =>
                {
                    NeTikGKTRobjektai = false;
                };
                PromptSelectionResult selection = Ed.GetSelection(options, filter);
                int BulgeRemovedNr = 0;
                if (selection.Status == PromptStatus.OK)
                {
                    // The tolerance must be positive. Zero and negative values are refused, and
                    // Enter accepts 0.02.
                    PromptDoubleOptions MaxDistanceOptions = new PromptDoubleOptions("\nĮvesk maksimalų nesutapimo atstumą: ")
                    {
                        AllowNegative = false,
                        AllowNone = false,
                        AllowZero = false,
                        DefaultValue = 0.02,
                        UseDefaultValue = true
                    };
                    PromptDoubleResult MaxDistanceResult = Ed.GetDouble(MaxDistanceOptions);
                    // If the distance prompt is cancelled, nothing is changed.
                    if (MaxDistanceResult.Status != PromptStatus.OK)
                    {
                        return;
                    }
                    double maxDistance = MaxDistanceResult.Value;
                    SelectionSet set = selection.Value;
                    foreach (SelectedObject acSSObj in set)
                    {
                        Polyline PLObj = (Polyline)Tx.GetObject(acSSObj.ObjectId, OpenMode.ForWrite);
                        // With the flag set, any polyline with bulges is processed here. In
                        // keyword mode, or when a polyline has no bulges, the else branch needs
                        // both a data row and bulges, so a polyline with no bulges is never
                        // counted.
                        if (NeTikGKTRobjektai && PLObj.HasBulges)
                        {
                            PLObj.RemoveBulges(maxDistance);
                            BulgeRemovedNr++;
                        }
                        else
                        {
                            TIO_Row row = PLObj.GetTIOrow(Tx);
                            if (row != null && PLObj.HasBulges)
                            {
                                PLObj.RemoveBulges(maxDistance);
                                BulgeRemovedNr++;
                            }
                        }
                    }
                    
                    Ed.WriteMessage("\nPolilinijų, kurių lankai pakeisti į laužtes: " + BulgeRemovedNr.ToString() + " vnt. ");
                }
                // The commit also runs when the selection was cancelled; in that case no entity
                // has been opened for write.
                Tx.Commit();
            }
        }
        /// <summary>
        /// Renews entities in model space that have data rows. It first sets the LKS94 coordinate
        /// system, fixes two known block references and renames their definitions, then calls Renew
        /// on each accepted entity under a progress meter. Afterwards it can erase ID points
        /// returned by GetOrphanLineObjectIdPoints2020.
        /// </summary>
        public void RenewDrawing()
        {
            Document Dok = Application.DocumentManager.MdiActiveDocument;
            Database Db = Dok.Database;
            Editor Ed = Dok.Editor;
            // One annotations instance is passed by ref to every TIOentity built during the scan.
            IdPointsAnnotations IDannotations = new IdPointsAnnotations();
            using (Transaction Tx = Db.TransactionManager.StartTransaction())
            {
                Db.SetCoordinateSystemLKS94(Tx);
                BlockTable bt = (BlockTable)Tx.GetObject(Db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord msId = (BlockTableRecord)Tx.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                // Accepted entities are collected first and renewed only after the model-space
                // scan has finished.
                HashSet<TIOentity> EntitiesToRenewORcreate2021 = new HashSet<TIOentity>();
                // Starts at -1 so the first entity gets index 0. The error message reports the
                // index of the entity that failed.
                int BTR_id = -1;
                try
                {
                    foreach (ObjectId btrId in msId)
                    {                       
                        BTR_id++;
                        TIO_Row row = btrId.GetTIOrow(Tx);
                        if (row != null)
                        {
                            ObjectId EOmojoObjId = ObjectId.Null;
                            // When a row has a non-empty property list, its geometry type decides
                            // which DXF types are accepted. For example, a Plotas row is accepted
                            // only on a HATCH, and a Polilinija row only on an LWPOLYLINE.
                            if (row.SavybiuSarasas.Count > 0)
                            {
                                switch (row.Geometrinis_elementas)
                                {
                                    case GeometrinisElementas.Taskas:
                                        if (btrId.ObjectClass.DxfName == "INSERT")
                                        {
                                            EOmojoObjId = btrId;
                                        }
                                        break;
                                    case GeometrinisElementas.Polilinija:
                                        if (btrId.ObjectClass.DxfName == "LWPOLYLINE")
                                        {
                                            EOmojoObjId = btrId;
                                        }
                                        break;
                                    case GeometrinisElementas.PolilinijaMultilinija:
                                        if (btrId.ObjectClass.DxfName == "LWPOLYLINE" || btrId.ObjectClass.DxfName == "MLINE")
                                        {
                                            EOmojoObjId = btrId;
                                        }
                                        break;
                                    case GeometrinisElementas.Plotas:
                                        if (btrId.ObjectClass.DxfName == "HATCH")
                                        {
                                            EOmojoObjId = btrId;
                                        }
                                        break;
                                    case GeometrinisElementas.TaskasPolilinijaTekstas:
                                    case GeometrinisElementas.TaskasPolilinijaTekstasLentele:
                                        if (btrId.ObjectClass.DxfName == "LWPOLYLINE" || btrId.ObjectClass.DxfName == "TEXT")
                                        {
                                            EOmojoObjId = btrId;
                                        }
                                        break;
                                }
                            }
                            else if (row.Geometrinis_elementas == GeometrinisElementas.Tekstas || row.Geometrinis_elementas == GeometrinisElementas.PolilinijaTekstas || row.Kodas == "0002")
                            {
                                if (btrId.ObjectClass.DxfName == "LWPOLYLINE" || btrId.ObjectClass.DxfName == "TEXT")
                                {
                                    EOmojoObjId = btrId;
                                }
                            }
                            // ObjectId.Null marks an entity whose DXF type did not match its row,
                            // so it is not renewed.
                            if (EOmojoObjId != ObjectId.Null)
                            {
                                TIOentity TIOentityItem = new TIOentity(btrId, Tx, ref IDannotations, row, true);
                                EntitiesToRenewORcreate2021.Add(TIOentityItem);
                            }
                        }
                        else
                        if (btrId.ObjectClass.DxfName == "INSERT")
                        {
                            // References without a data row are checked by block name. References
                            // to 0001_9 get the 0001 linetype, and references to 0001_10 are moved
                            // to layer 0 with linetype ByLayer.
                            BlockReference BR = (BlockReference)Tx.GetObject(btrId, OpenMode.ForRead);
                            if (BR.Name == "0001_9")
                            {
                                BR.UpgradeOpen();
                                string lt0001line = "0001";
                                LinetypeTable lt = (LinetypeTable)Tx.GetObject(Db.LinetypeTableId, OpenMode.ForRead);
                                // If the 0001 linetype is missing, it is copied from the template
                                // database before being assigned, so setting the name does not
                                // point at an undefined linetype.
                                if (lt.Has(lt0001line) == false)
                                {
                                    Db.CopyReplaceLinetypeFromTemplateDatabase(Tx, lt0001line);
                                }
                                BR.Linetype = lt0001line;
                            }
                            else
                            if (BR.Name == "0001_10")
                            {
                                BR.UpgradeOpen();
                                BR.Layer = "0";
                                BR.Linetype = "ByLayer";
                            }
                        }
                    }
                }
                catch(System.Exception e)
                {
                    // An exception stops the scan but is only shown in a message box. Entities
                    // collected so far are still renamed, renewed and committed.
                    System.Windows.Forms.MessageBox.Show(e.Message + ", ciklo Nr.: " + BTR_id.ToString());
                }
                
                // The definitions are renamed only after the scan, because the scan finds the
                // references by their old names 0001_9 and 0001_10.
                if (bt.Has("0001_9"))
                {
                    BlockTableRecord btr = (BlockTableRecord)Tx.GetObject(bt["0001_9"], OpenMode.ForWrite);
                    btr.Name = "0001";
                }
                if (bt.Has("0001_10"))
                {
                    BlockTableRecord btr = (BlockTableRecord)Tx.GetObject(bt["0001_10"], OpenMode.ForWrite);
                    btr.Name = "Siaures_rodykle";
                }
                // The meter limit is the number of unique entities collected, and the meter
                // advances once for each Renew call.
                ProgressMeter pm = new ProgressMeter();
                pm.Start("Atnaujinamas EDR: ");
                pm.SetLimit(EntitiesToRenewORcreate2021.Count);
                foreach (TIOentity item in EntitiesToRenewORcreate2021)
                {
                    pm.MeterProgress();
                    // All renewals run inside the same transaction, so they are committed together
                    // on the next line.
                    item.Renew(false);
                }
                Tx.Commit();
                pm.Stop();
                pm.Dispose();
                Ed.WriteMessage("\nEDR sėkmingai atnaujintas. ");
            }
            // This second prompt runs after the first transaction is closed. It defaults to Ne, so
            // pressing Enter leaves the ID points in place.
            PromptKeywordOptions pko = new PromptKeywordOptions("");
            pko.Message = "\nAr pašalinti nesusietus su linijiniais EO ID taškus? ";
            pko.Keywords.Add("Taip");
            pko.Keywords.Add("Ne");
            pko.Keywords.Default = "Ne";
            PromptResult pr = Ed.GetKeywords(pko);
            if (pr.Status == PromptStatus.OK && pr.StringResult == "Taip")
            {
                // A fresh annotations instance is made after the commit, so the orphan search
                // works on the renewed drawing.
                IDannotations = new IdPointsAnnotations();
                ObjectIdCollection AugalijosNeSusijusiuPLtaskuId = IDannotations.GetOrphanLineObjectIdPoints2020();
                if (AugalijosNeSusijusiuPLtaskuId.Count > 0)
                {
                    using (Transaction Tx = Db.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId ObjId in AugalijosNeSusijusiuPLtaskuId)
                        {
                            Entity Ent = (Entity)Tx.GetObject(ObjId, OpenMode.ForWrite);
                            // Each returned ID is opened for write and erased inside one
                            // transaction.
                            Ent.Erase();
                        }
                        Tx.Commit();
                    }
                }
                // The count is printed even when it is zero.
                Ed.WriteMessage("\nPašalinta ID taškų: " + AugalijosNeSusijusiuPLtaskuId.Count.ToString() + " vnt. ");
            }
        }
        public void HatchBackgroundColor()
        {
        }
    }    
}
