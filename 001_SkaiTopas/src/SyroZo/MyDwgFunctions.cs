/*
 * Inserts named blocks and draws chamber outlines in the active AutoCAD drawing from interactive
 * prompts. Each insertion method finds a block definition by name in the block table and creates a
 * reference to it. It places the reference at a prompted point or through a jig, appends it to the
 * current space, and adds attribute references from the definition. Every placed reference gets
 * its own committed transaction, so earlier inserts stay when a later prompt is cancelled. Each
 * insertion loop runs until a prompt or jig ends without a result, and the jig loops also stop
 * when the block name is absent. DrawChamber keeps the last entered sizes in instance fields and
 * offers them as defaults on later calls.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using System;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using System.Globalization;


namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        public string HatchCode { get; set; }
        /// <summary>
        /// Last accepted chamber length (or circle diameter) and width. They live on the instance,
        /// so each DrawChamber call on the same object starts from the previous values. They are
        /// overwritten as soon as a size prompt succeeds, even if the later centre or corner prompt
        /// is cancelled.
        /// </summary>
        double ChamberLengthDiameter = 1.5;
        double ChamberWidth = 1.5;

        public MyDwgFunctions()
        {
        }

        /// <summary>
        /// Inserts one reference of BlockName at InsPoint, scaled by the drawing's LTSCALE times
        /// AddScale. For example, LTSCALE 500 and AddScale 0.5 give 250. It fills the attributes
        /// tagged "X" and "Y" with coordinates and sets the dynamic property "KPI" from the size of
        /// the attribute text. Nothing is created when the block is absent. The caller owns the
        /// transaction and must commit it.
        /// </summary>
        private void InsertXYBlock(string BlockName, Point3d InsPoint, double AddScale, Transaction acTrans, Database acCurDb)
        {
            BlockTable acBlkTbl;
            acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
            BlockTableRecord acBlkTblRec = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
            // LUPREC gives the number of decimals used for the coordinate text: LUPREC 3 builds
            // format "F3", so 12.3456 becomes "12.346" with a dot separator because the invariant
            // culture is used.
            string NumDec = acCurDb.Luprec.ToString();
            

            if (acBlkTbl.Has(BlockName))
            {
                ObjectId blockDefId = acBlkTbl[BlockName]; // Get block definition
                BlockTableRecord blockDef = (BlockTableRecord)acTrans.GetObject(blockDefId, OpenMode.ForRead);
                BlockReference acBlkRef = new BlockReference(InsPoint, blockDefId);
                acBlkRef.ScaleFactors = new Scale3d(acCurDb.Ltscale * AddScale);
                acBlkRef.SetDatabaseDefaults();
                acBlkTblRec.AppendEntity(acBlkRef);
                acTrans.AddNewlyCreatedDBObject(acBlkRef, true);
                // Fallback value for KPI when no attribute reports bounds.
                double ShapeLength = 15;
                foreach (ObjectId id in blockDef)
                {
                    if (id.ObjectClass.Name == "AcDbAttributeDefinition")
                    {
                        AttributeDefinition acAtt = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
                        AttributeReference acAttRef = new AttributeReference();
                        acAttRef.SetAttributeFromBlock(acAtt, acBlkRef.BlockTransform);
                        // The coordinates are written crosswise: tag "X" receives the point's Y
                        // value and tag "Y" receives its X value.
                        if (acAttRef.Tag == "X")
                        {
                            acAttRef.TextString = InsPoint.Y.ToString("F"+ NumDec, CultureInfo.InvariantCulture);
                        }
                        else if (acAttRef.Tag == "Y")
                        {
                            acAttRef.TextString = InsPoint.X.ToString("F" + NumDec, CultureInfo.InvariantCulture);
                        }

                        acBlkRef.AttributeCollection.AppendAttribute(acAttRef);
                        acTrans.AddNewlyCreatedDBObject(acAttRef, true);
                        // Width of the attribute's extents plus half its text height. For example,
                        // extents from 100 to 112 with height 2 give 12 + 1 = 13. When several
                        // attributes have bounds, the last one processed sets the value.
                        if (acAttRef.Bounds != null) ShapeLength = acAttRef.Bounds.Value.MaxPoint.X - acAttRef.Bounds.Value.MinPoint.X + (acAttRef.Height * 0.5);
                    }
                }
                DynamicBlockReferencePropertyCollection pc = acBlkRef.DynamicBlockReferencePropertyCollection;
                foreach (DynamicBlockReferenceProperty prop in pc)
                {
                    // Only a dynamic property named exactly "KPI" is changed. A block without it
                    // keeps its own dynamic values.
                    if (prop.PropertyName == "KPI")
                    {
                        prop.Value = ShapeLength;
                    }
                }
            }
        }
        /// <summary>
        /// Repeatedly asks for a point and inserts an XY block there, each in its own committed
        /// transaction. A keyword answer changes the relative scale for the following points
        /// instead of inserting.
        /// </summary>
        private void InsertXYBlocks(string BlockName)
        {
            // Relative scale multiplied with LTSCALE in InsertXYBlock; it stays at 1 until a
            // keyword is picked.
            double ScaleFactor = 1;
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            PromptPointResult pPtRes;
            PromptPointOptions pPtOpts = new PromptPointOptions("");
            pPtOpts.Message = "\nRodyk tašką arba parink santykinį mastelį (užbaik su ESC): ";
            // The fixed keywords are valid invariant-culture numbers, which is what lets the
            // keyword branch parse them directly.
            pPtOpts.Keywords.Add("0.50");
            pPtOpts.Keywords.Add("0.75");
            pPtOpts.Keywords.Add("1.00");
            pPtOpts.Keywords.Default = "1.00";
            // Prompt for the start point
            while (true)
            {
                pPtRes = ed.GetPoint(pPtOpts);
                Point3d acPt3d = pPtRes.Value;
                // Esc or an empty answer ends the command; any other status that is not handled
                // below leaves the loop through the final else.
                if (pPtRes.Status == PromptStatus.Cancel || pPtRes.Status == PromptStatus.None) return;
                else if (pPtRes.Status == PromptStatus.Keyword)
                {
                    ScaleFactor = double.Parse(pPtRes.StringResult, CultureInfo.InvariantCulture);
                    // Making the chosen keyword the default keeps the last scale shown as the
                    // suggested answer on the next prompt.
                    pPtOpts.Keywords.Default = pPtRes.StringResult;
                }
                else if(pPtRes.Status == PromptStatus.OK)
                {
                    Point3d pt = pPtRes.Value;
                    // A separate transaction per point means each inserted block is saved
                    // immediately, regardless of how the loop later ends.
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        InsertXYBlock(BlockName, pt, ScaleFactor, acTrans, acCurDb);
                        // Save the new objects to the database
                        acTrans.Commit();
                    }
                }
                else break;
            }
        }
        /// <summary>
        /// Places references of BlockName one after another through BlockMovingJig until the jig
        /// returns false or the block is not in the table. When altitudeZ is true, the final Z of
        /// each placed reference is written to its "Altitude" attribute with two decimals, if that
        /// attribute exists.
        /// </summary>
        private void InsertMyBlocksJig(string BlockName, bool altitudeZ=false)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            // Set on a failed jig or a missing block; it is the only exit from the do-while loop.
            bool cancelJigging = false;
            do
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                    if (acBlkTbl.Has(BlockName))
                    {
                        ObjectId blockDefId = acBlkTbl[BlockName]; // Get block definition
                        BlockTableRecord blockDef = (BlockTableRecord)acTrans.GetObject(blockDefId, OpenMode.ForRead);
                        // The reference is built in memory at the origin with LTSCALE as scale; it
                        // reaches the database only if the jig succeeds.
                        BlockReference acBlkRef = new BlockReference(new Point3d(), blockDefId);
                        acBlkRef.ScaleFactors = new Scale3d(acCurDb.Ltscale);
                        acBlkRef.SetDatabaseDefaults();
                        if (BlockMovingJig.Jig(acBlkRef, "\nĮterpimo taškas: "))
                        {
                            BlockTableRecord btr = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            btr.AppendEntity(acBlkRef);
                            acTrans.AddNewlyCreatedDBObject(acBlkRef, true);
                            // Attributes are filled only after the reference is owned by the
                            // current space and registered with the transaction.
                            acBlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, blockDef);
                            if (altitudeZ)
                            {
                                AttributeReference atrZ = acBlkRef.GetAttributeReference(acTrans, "Altitude", OpenMode.ForWrite);
                                if (atrZ != null) atrZ.TextString = acBlkRef.Position.Z.AsString(2);
                            }
                            acTrans.Commit();
                        }
                        else
                        {
                            // Aborting discards this iteration; earlier iterations were already
                            // committed in their own transactions.
                            cancelJigging = true;
                            acTrans.Abort();
                        }
                    }
                    else cancelJigging = true;
                }
            } while (cancelJigging == false);
        }
        /// <summary>
        /// Same loop as InsertMyBlocksJig, but placement goes through BlockMovingRotating and the
        /// scale is the drawing's LTSCALE. There is no altitude attribute handling.
        /// </summary>
        private void InsertMyBlocksMovingRotatingJig(string BlockName)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            bool cancelJigging = false;
            do
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                    if (acBlkTbl.Has(BlockName))
                    {
                        ObjectId blockDefId = acBlkTbl[BlockName]; // Get block definition
                        BlockTableRecord blockDef = (BlockTableRecord)acTrans.GetObject(blockDefId, OpenMode.ForRead);
                        BlockReference acBlkRef = new BlockReference(new Point3d(), blockDefId);
                        acBlkRef.ScaleFactors = new Scale3d(acCurDb.Ltscale);
                        acBlkRef.SetDatabaseDefaults();
                        if (BlockMovingRotating.Jig(acBlkRef))
                        {
                            BlockTableRecord btr = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            btr.AppendEntity(acBlkRef);
                            acTrans.AddNewlyCreatedDBObject(acBlkRef, true);
                            acBlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, blockDef);
                            acTrans.Commit();
                        }
                        else
                        {
                            cancelJigging = true;
                            acTrans.Abort();
                        }
                    }
                    else cancelJigging = true;
                }
            } while (cancelJigging == false);
        }
        /// <summary>
        /// Overload that uses the given scale as is, without multiplying by LTSCALE. For example,
        /// scale 2 gives factors (2, 2, 2) whatever LTSCALE is.
        /// </summary>
        private void InsertMyBlocksMovingRotatingJig(string BlockName, double scale)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            bool cancelJigging = false;
            do
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                    if (acBlkTbl.Has(BlockName))
                    {
                        ObjectId blockDefId = acBlkTbl[BlockName]; // Get block definition
                        BlockTableRecord blockDef = (BlockTableRecord)acTrans.GetObject(blockDefId, OpenMode.ForRead);
                        BlockReference acBlkRef = new BlockReference(new Point3d(), blockDefId);
                        acBlkRef.ScaleFactors = new Scale3d(scale);
                        acBlkRef.SetDatabaseDefaults();
                        if (BlockMovingRotating.Jig(acBlkRef))
                        {
                            BlockTableRecord btr = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            btr.AppendEntity(acBlkRef);
                            acTrans.AddNewlyCreatedDBObject(acBlkRef, true);
                            acBlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, blockDef);
                            acTrans.Commit();
                        }
                        else
                        {
                            cancelJigging = true;
                            acTrans.Abort();
                        }
                    }
                    else cancelJigging = true;
                }
            } while (cancelJigging == false);
        }
        /// <summary>
        /// For each round, asks for an insertion point, an optional direction point, and a number.
        /// It then inserts one reference whose "Imones_nr" attribute shows that number and commits
        /// it. Failure of the first or third prompt stops the loop.
        /// </summary>
        private void Insert3x55Blocks(string BlockName)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            // Running number: incremented before each number prompt to become the default, then
            // replaced by the accepted answer. Entering 7 makes the next default 8.
            int jNr = 0;
            
            PromptPointResult pPtRes;
            PromptPointOptions pPtOpts = new PromptPointOptions("");
            // Prompt for the start point
            while (true)
            {
                pPtOpts.Message = "\nJungties numerio įterpimo taškas: ";
                // With AllowNone, pressing Enter at the insertion point returns None, which the
                // status check below treats as the end of the command.
                pPtOpts.AllowNone = true;
                pPtRes = ed.GetPoint(pPtOpts);
                if (pPtRes.Status != PromptStatus.OK) break;
                pPtOpts.Message = "\nPasukimo kampas (ENTER = 0): ";
                PromptPointResult pPtRes2 = ed.GetPoint(pPtOpts);
                Point3d angleOfRot = pPtRes.Value;
                // When the direction prompt is skipped, the direction point equals the insertion
                // point, the vector below has length zero, and the default rotation is kept.
                if (pPtRes2.Status == PromptStatus.OK) angleOfRot = pPtRes2.Value;
                jNr++;
                PromptIntegerOptions pIntOpts = new PromptIntegerOptions("\nJungties numeris: ");
                pIntOpts.AllowNegative = false;
                pIntOpts.AllowZero = false;
                pIntOpts.DefaultValue = jNr;
                pIntOpts.LowerLimit = 1;
                pIntOpts.UseDefaultValue = true;
                PromptIntegerResult pIntRes2 = ed.GetInteger(pIntOpts);
                if (pIntRes2.Status != PromptStatus.OK) break;
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    jNr = pIntRes2.Value;
                    BlockTableRecord acBlkTblRec = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                    Point3d pt = pPtRes.Value;
                    if (acBlkTbl.Has(BlockName))
                    {
                        ObjectId blockDefId = acBlkTbl[BlockName]; // Get block definition
                        BlockTableRecord blockDef = (BlockTableRecord)acTrans.GetObject(blockDefId, OpenMode.ForRead);
                        BlockReference acBlkRef = new BlockReference(pt, blockDefId);
                        acBlkRef.SetDatabaseDefaults();
                        // The angle of the vector from the insertion point to the direction point
                        // in the world XY plane becomes the block rotation; pointing straight up
                        // gives π/2.
                        Vector3d vectorsBetween = pt.GetVectorTo(angleOfRot);
                        if (vectorsBetween.Length > 0)
                            acBlkRef.Rotation = vectorsBetween.AngleOnPlane(new Plane());
                        // Multiplying keeps the scale set by SetDatabaseDefaults and applies
                        // LTSCALE on top of it.
                        acBlkRef.ScaleFactors = acBlkRef.ScaleFactors.MultiplyBy(acCurDb.Ltscale);
                        acBlkTblRec.AppendEntity(acBlkRef);
                        acTrans.AddNewlyCreatedDBObject(acBlkRef, true);
                        foreach (ObjectId id in blockDef)
                        {
                            if (id.ObjectClass.Name == "AcDbAttributeDefinition")
                            {
                                AttributeDefinition acAtt = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
                                AttributeReference acAttRef = new AttributeReference();
                                acAttRef.SetAttributeFromBlock(acAtt, acBlkRef.BlockTransform);
                                if (acAttRef.Tag == "Imones_nr")
                                {
                                    acAttRef.TextString = jNr.ToString();
                                    double newRotation = acAttRef.Rotation;
                                    // Rotations in (π/2, π) get π added and land in (3π/2, 2π);
                                    // those in [π, 3π/2) lose π and land in [0, π/2). For example,
                                    // 2.0 becomes about 5.14 and 3.5 becomes about 0.36. The label
                                    // therefore never ends up in the upside-down range. The second
                                    // test cannot fire after the first has added π, because the
                                    // value is then above 3π/2.
                                    if (newRotation > Math.PI / 2)
                                    {
                                        if (newRotation < Math.PI) newRotation += Math.PI;
                                        if (newRotation >= Math.PI && newRotation < Math.PI * 3.0 / 2.0) newRotation -= Math.PI;
                                    }
                                    acAttRef.Rotation = newRotation;
                                }

                                acBlkRef.AttributeCollection.AppendAttribute(acAttRef);
                                acTrans.AddNewlyCreatedDBObject(acAttRef, true);
                            }
                        }
                    }
                    // Committed even when the block is missing; in that case the transaction holds
                    // no changes.
                    acTrans.Commit();
                }
            }
        }
        /// <summary>
        /// Asks for a shape keyword, then for sizes and a reference point, and adds one closed
        /// polyline for a circle, a rectangle or a rectangle with chamfered corners. "Linijos" only
        /// queues the PLINE command. Sizes default to the values kept in the fields.
        /// </summary>
        private void DrawChamber()
        {
            int Shape = 0;
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            PromptKeywordOptions pKeyOpt = new PromptKeywordOptions("\nPasirink formą: ");
            pKeyOpt.Keywords.Add("Linijos");
            pKeyOpt.Keywords.Add("Apskritimo");
            pKeyOpt.Keywords.Add("Stačiakampė");
            pKeyOpt.Keywords.Add("Nusklembtais", "Nusklembtais", "stačiakampė Nusklembtais kampais");
            pKeyOpt.AllowNone = true;
            // Arbitrary input is accepted, so text that is not a keyword also returns OK. It is
            // then sorted only by its first character below.
            pKeyOpt.AllowArbitraryInput = true;
            PromptResult pKeyRes = ed.GetKeywords(pKeyOpt);
            if (pKeyRes.Status == PromptStatus.Cancel || pKeyRes.Status == PromptStatus.None) return;
            else if (pKeyRes.Status == PromptStatus.OK)
            {
                // Only the first character is compared, case-sensitively. Input beginning with any
                // other letter leaves Shape at 0, and nothing is drawn.
                switch (pKeyRes.StringResult.Substring(0, 1))
                {
                    case "L":
                        // The command string is queued to run after this code returns, so the user
                        // draws the polyline with the built-in command.
                        acDoc.SendStringToExecute("_.pline\n", false, false, true);
                        break;
                    case "A":
                        Shape = 1;
                        break;
                    case "S":
                        Shape = 2;
                        break;
                    case "N":
                        Shape = 3;
                        break;
                    default:
                        break;
                }
            }
            
            if (Shape > 0)
            {
                // The transaction stays open across all prompts and is committed at the end even
                // if a prompt was cancelled and nothing was appended.
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    PromptDoubleOptions pDblOpt = new PromptDoubleOptions("");
                    pDblOpt.AllowNegative = false;
                    pDblOpt.AllowZero = false;
                    pDblOpt.AllowNone = false;
                    pDblOpt.UseDefaultValue = true;
                    PromptDoubleResult pDblRes;
                    PromptPointOptions pPtOpt = new PromptPointOptions("\nRodyk šulinio / kameros centrą: ");
                    pPtOpt.AllowNone = false;
                    double x;
                    double y;
                    PromptPointResult pPtRes;
                    BlockTableRecord acBlkTblRec = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                    Polyline acPoly = new Polyline();
                    switch (Shape)
                    {
                        case 1: //Circle
                            pDblOpt.DefaultValue = ChamberLengthDiameter;
                            pDblOpt.Message = "\nĮvesk šulinio / kameros diametrą: ";
                            pDblRes = ed.GetDouble(pDblOpt);
                            if (pDblRes.Status == PromptStatus.OK)
                            {
                                ChamberLengthDiameter = pDblRes.Value;
                                pPtRes = ed.GetPoint(pPtOpt);
                                if (pPtRes.Status == PromptStatus.OK)
                                {
                                    x = pPtRes.Value.X;
                                    y = pPtRes.Value.Y;
                                    // Two vertices at centre ± half the diameter on the Y axis,
                                    // each with bulge 1 (a half circle), close into a full circle.
                                    // For example, diameter 1.5 at (10, 20) gives (10, 19.25) and
                                    // (10, 20.75). Inserting both at index 0 reverses their order,
                                    // which the equal bulges make irrelevant.
                                    acPoly.AddVertexAt(0, new Point2d((x), (y - ChamberLengthDiameter / 2.0)), 1, 0.0, 0.0);
                                    acPoly.AddVertexAt(0, new Point2d((x), (y + ChamberLengthDiameter / 2.0)), 1, 0.0, 0.0);
                                    acPoly.Closed = true;
                                    // Plinegen lets the linetype pattern run continuously around
                                    // the vertices.
                                    acPoly.Plinegen = true;
                                    acPoly.SetDatabaseDefaults();
                                    acBlkTblRec.AppendEntity(acPoly);
                                    acTrans.AddNewlyCreatedDBObject(acPoly, true);
                                }
                            }
                            break;
                        case 3: //Rectangle with chamfered corners
                            pDblOpt.DefaultValue = ChamberLengthDiameter;
                            pDblOpt.Message = "\nĮvesk šulinio / kameros ilgį: ";
                            pDblRes = ed.GetDouble(pDblOpt);
                            if (pDblRes.Status == PromptStatus.OK)
                            {
                                ChamberLengthDiameter = pDblRes.Value;
                                pDblOpt.DefaultValue = ChamberWidth;
                                pDblOpt.Message = "\nĮvesk šulinio / kameros plotį: ";
                                pDblRes = ed.GetDouble(pDblOpt);
                                if (pDblRes.Status == PromptStatus.OK)
                                {
                                    ChamberWidth = pDblRes.Value;
                                    pPtRes = ed.GetPoint(pPtOpt);
                                    if (pPtRes.Status == PromptStatus.OK)
                                    {
                                        x = pPtRes.Value.X;
                                        y = pPtRes.Value.Y;
                                        // Chamfer size is 30 % of the width, measured along both X
                                        // and Y. With width 1.5 it is 0.45. Length runs along Y
                                        // and width along X, centred on the picked point. The
                                        // chamfers stay apart only while the length is at least
                                        // 0.6 times the width.
                                        double mask = ChamberWidth / 10.0 * 3.0;
                                        // The eight vertices go counter-clockwise from the bottom
                                        // edge. With width 1.5 and length 2 at (0, 0), the first
                                        // two are (-0.3, -1) and (-0.75, -0.55).
                                        acPoly.AddVertexAt(0, new Point2d((x - ChamberWidth / 2.0 + mask), (y - ChamberLengthDiameter / 2.0)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(1, new Point2d((x - ChamberWidth / 2.0), (y - ChamberLengthDiameter / 2.0 + mask)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(2, new Point2d((x - ChamberWidth / 2.0), (y + ChamberLengthDiameter / 2.0 - mask)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(3, new Point2d((x - ChamberWidth / 2.0 + mask), (y + ChamberLengthDiameter / 2.0)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(4, new Point2d((x + ChamberWidth / 2.0 - mask), (y + ChamberLengthDiameter / 2.0)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(5, new Point2d((x + ChamberWidth / 2.0), (y + ChamberLengthDiameter / 2.0 - mask)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(6, new Point2d((x + ChamberWidth / 2.0), (y - ChamberLengthDiameter / 2.0 + mask)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(7, new Point2d((x + ChamberWidth / 2.0 - mask), (y - ChamberLengthDiameter / 2.0)), 0.0, 0.0, 0.0);
                                        acPoly.Closed = true;
                                        acPoly.SetDatabaseDefaults();
                                        acBlkTblRec.AppendEntity(acPoly);
                                        acTrans.AddNewlyCreatedDBObject(acPoly, true);
                                    }
                                }
                            }
                            break;
                        case 2:
                            pDblOpt.DefaultValue = ChamberLengthDiameter;
                            pDblOpt.Message = "\nĮvesk šulinio / kameros ilgį: ";
                            pDblRes = ed.GetDouble(pDblOpt);
                            if (pDblRes.Status == PromptStatus.OK)
                            {
                                ChamberLengthDiameter = pDblRes.Value;
                                pDblOpt.DefaultValue = ChamberWidth;
                                pDblOpt.Message = "\nĮvesk šulinio / kameros plotį: ";
                                pDblRes = ed.GetDouble(pDblOpt);
                                if (pDblRes.Status == PromptStatus.OK)
                                {
                                    ChamberWidth = pDblRes.Value;
                                    // Only this shape is placed by its lower-left corner rather
                                    // than its centre, so the prompt text changes here.
                                    pPtOpt.Message = "\nRodyk šulinio / kameros apatinį kairįjį kampą: ";
                                    pPtRes = ed.GetPoint(pPtOpt);
                                    if (pPtRes.Status == PromptStatus.OK)
                                    {
                                        x = pPtRes.Value.X;
                                        y = pPtRes.Value.Y;
                                        // Corners run up the left side first: width is added along
                                        // X and length along Y. Width 1.5 and length 2 from (0, 0)
                                        // reach (1.5, 2).
                                        acPoly.AddVertexAt(0, new Point2d((x), (y)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(1, new Point2d((x), (y + ChamberLengthDiameter)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(2, new Point2d((x + ChamberWidth), (y + ChamberLengthDiameter)), 0.0, 0.0, 0.0);
                                        acPoly.AddVertexAt(3, new Point2d((x + ChamberWidth), (y)), 0.0, 0.0, 0.0);
                                        acPoly.Closed = true;
                                        acPoly.SetDatabaseDefaults();
                                        acBlkTblRec.AppendEntity(acPoly);
                                        acTrans.AddNewlyCreatedDBObject(acPoly, true);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    // Commits whatever polyline was appended; when a prompt was cancelled, the
                    // unused polyline is never added.
                    acTrans.Commit();
                }
            }
        }
    }
}
