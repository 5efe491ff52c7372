/*
 * Places block references and draws closed polyline outlines in the active BricsCAD drawing
 * through interactive prompts. The looping inserters keep asking for points or jig placements
 * until the user cancels or declines. Each placed block is committed in its own transaction, so
 * blocks already placed stay in the drawing when a later prompt is cancelled. InsertXYBlock is the
 * shared worker that fills coordinate attributes and a dynamic property, and it needs a
 * transaction its caller has already started. DrawChamber reads two instance fields as prompt
 * defaults and writes new sizes back to them, so sizes typed in one call are offered again in the
 * next call on the same instance.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
using System;

namespace SkaiTopas
{
    /// <summary>
    /// Apart from InsertXYBlock, which gets its database from the caller, each method looks up the
    /// active document when it runs, so one instance can serve whichever drawing is current.
    /// </summary>
    public class MyDwgFunctions
    {
        /// <summary>
        /// Last length or diameter entered in DrawChamber, offered as the default of its next size
        /// prompt; it starts at 1.5 drawing units and stays positive because the prompt rejects
        /// zero and negative values.
        /// </summary>
        double ChamberLengthDiameter = 1.5;
        /// <summary>
        /// Last width entered for the rectangular and chamfered shapes, with the same starting
        /// value and the same positivity rule as the length.
        /// </summary>
        double ChamberWidth = 1.5;

        public MyDwgFunctions()
        {
        }

        #region Properties

        public string HatchCode { get; set; }

        #endregion



        #region Functions

        /// <summary>
        /// Inserting block with attributes "X" and "Y" (coordinates)
        /// and dynamic property "KPI" set to the width of the
        /// attribute text.
        /// </summary>
        /// <param name="BlockName">Block name</param>
        /// <param name="InsPoint">Insert point</param>
        /// <param name="AddScale">Block scaling</param>
        /// <param name="acTrans">Transaction</param>
        /// <param name="acCurDb">Database</param>
        void InsertXYBlock(string BlockName, Point3d InsPoint, double AddScale, Transaction acTrans, Database acCurDb)
        {
            // The current space is opened for write before the block name is checked, so the
            // caller's transaction holds it even when the block is absent and nothing is inserted.
            BlockTable blkTable = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
            BlockTableRecord blkRecord = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
            // Luprec is the drawing's linear-unit precision and becomes the digit count of the
            // fixed-point format below; for example, Luprec 3 gives "F3", and 12.34567 prints as
            // "12.346".
            string LuPrecString = acCurDb.Luprec.ToString();
            // An unknown block name makes the method return without inserting anything and without
            // any message.
            if (blkTable.Has(BlockName))
            {
                ObjectId BlockId;
                BlockId = blkTable[BlockName];
                BlockTableRecord KulPav;
                KulPav = (BlockTableRecord)acTrans.GetObject(BlockId, OpenMode.ForRead);
                BlockReference BlkRef = new BlockReference(InsPoint, BlockId);
                // The scale is the drawing's Ltscale times the relative factor from the caller;
                // for example, Ltscale 500 and factor 0.75 give a uniform scale of 375.
                BlkRef.ScaleFactors = new Scale3d(acCurDb.Ltscale * AddScale);
                BlkRef.SetDatabaseDefaults();
                // The reference must be in the space and registered with the transaction before
                // attributes are appended to it and before its dynamic properties are read.
                blkRecord.AppendEntity(BlkRef);
                acTrans.AddNewlyCreatedDBObject(BlkRef, true);
                // Fallback value for KPI, used when no attribute reports bounds.
                double x = 15.0;
                // Walks the block definition's entities; only attribute definitions become
                // attribute references, and the other geometry stays in the definition.
                foreach (ObjectId AttID in KulPav)
                {
                    if (AttID.ObjectClass.Name == "AcDbAttributeDefinition")
                    {
                        AttributeDefinition AttDef;
                        AttDef = (AttributeDefinition)acTrans.GetObject(AttID, OpenMode.ForRead);
                        AttributeReference AttRef = new AttributeReference();
                        // BlockTransform places the copied attribute using the reference's
                        // position and scale, so its height and bounds are in drawing units.
                        AttRef.SetAttributeFromBlock(AttDef, BlkRef.BlockTransform);
                        // The tag "X" gets the point's Y value and the tag "Y" gets its X value;
                        // both use invariant culture, so the decimal separator is always a dot.
                        if (AttRef.Tag == "X")
                        {
                            AttRef.TextString = InsPoint.Y.ToString("F" + LuPrecString, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (AttRef.Tag == "Y")
                        {
                            AttRef.TextString = InsPoint.X.ToString("F" + LuPrecString, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        BlkRef.AttributeCollection.AppendAttribute(AttRef);
                        acTrans.AddNewlyCreatedDBObject(AttRef, true);
                        // Bounds are read after the attribute is added to the database. x is
                        // overwritten by every attribute that has bounds, so KPI ends up taken
                        // from the last such attribute in definition order; for example, a text 20
                        // units wide and 2.5 high gives 20 + 1.25 = 21.25.
                        if (AttRef.Bounds != null)
                        {
                            x = AttRef.Bounds.Value.MaxPoint.X - AttRef.Bounds.Value.MinPoint.X + AttRef.Height * 0.5;
                        }
                    }
                }
                // Dynamic properties are set after all attributes exist; a block without a "KPI"
                // parameter keeps its defaults, and x goes unused.
                DynamicBlockReferencePropertyCollection DynCol = BlkRef.DynamicBlockReferencePropertyCollection;
                foreach (DynamicBlockReferenceProperty DynPro in DynCol)
                {
                    if (DynPro.PropertyName == "KPI")
                    {
                        DynPro.Value = x;
                    }
                }
            }
        }

        /// <summary>
        /// Inserting many blocks at picked points
        /// with optional relative scaling.
        /// </summary>
        /// <param name="BlockName">Block name</param>
        void InsertXYBlocks(string BlockName)
        {
            // The relative scale starts at 1 and carries over between points until another keyword
            // is picked.
            double AddScale = 1.0;
            Document Doc1 = Application.DocumentManager.MdiActiveDocument;
            Database CurDb = Doc1.Database;
            Editor ed = Doc1.Editor;
            PromptPointResult PrPoRes;
            PromptPointOptions PrPoOpt = new PromptPointOptions("");
            PrPoOpt.Message = "\nRodyk tašką arba parink santykinį mastelį (užbaik su ESC): ";
            // The three keywords are both the choices offered to the user and the exact strings
            // parsed into the scale factor below.
            PrPoOpt.Keywords.Add("0.50");
            PrPoOpt.Keywords.Add("0.75");
            PrPoOpt.Keywords.Add("1.00");
            PrPoOpt.Keywords.Default = "1.00";
            // Runs until a cancel, an empty reply or any other unhandled status; each picked point
            // is inserted and committed on its own.
            while (true)
            {
                PrPoRes = ed.GetPoint(PrPoOpt);
                Point3d InsPoint = PrPoRes.Value;
                if (PrPoRes.Status == PromptStatus.Cancel || PrPoRes.Status == PromptStatus.None)
                {
                    break;
                }
                if (PrPoRes.Status == PromptStatus.Keyword)
                {
                    // Keyword text such as "0.75" parses to 0.75 under invariant culture, whatever
                    // the system's decimal separator; making it the default shows the current
                    // factor in the next prompt.
                    AddScale = Double.Parse(PrPoRes.StringResult, System.Globalization.CultureInfo.InvariantCulture);
                    PrPoOpt.Keywords.Default = PrPoRes.StringResult;
                }
                else if (PrPoRes.Status == PromptStatus.OK)
                {
                    Point3d InsertPoint = PrPoRes.Value;
                    // One transaction per point keeps earlier insertions in the drawing even when
                    // the loop later ends by cancel.
                    using (Transaction acTrans = CurDb.TransactionManager.StartTransaction())
                    {
                        InsertXYBlock(BlockName, InsertPoint, AddScale, acTrans, CurDb);
                        acTrans.Commit();
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Inserting many blocks with optional Z altitude.
        /// </summary>
        /// <param name="BlockName">Block name</param>
        /// <param name="altitudeZ">Altitude Z</param>
        void InsertMyBlocksJig(string BlockName, bool altitudeZ = false)
        {
            
            Document Doc1 = Application.DocumentManager.MdiActiveDocument;
            Database CurDb = Doc1.Database;

            // Loop flag that turns true when the jig is declined or the block is missing, which
            // ends the do-while; a successful placement leaves it false, so another copy is
            // started.
            bool jigged = false;
            do
            {
                // Each pass opens a new transaction and builds a fresh reference at the origin,
                // scaled by Ltscale.
                using (Transaction acTrans = CurDb.TransactionManager.StartTransaction())
                {
                    BlockTable blkTable;
                    blkTable = (BlockTable)acTrans.GetObject(CurDb.BlockTableId, OpenMode.ForRead);
                    if (blkTable.Has(BlockName))
                    {
                        ObjectId BlockId;
                        BlockId = blkTable[BlockName];
                        BlockTableRecord KulPav;
                        KulPav = (BlockTableRecord)acTrans.GetObject(BlockId, OpenMode.ForRead);
                        BlockReference BlkRef = new BlockReference(new Point3d(), BlockId);
                        BlkRef.ScaleFactors = new Scale3d(CurDb.Ltscale);
                        BlkRef.SetDatabaseDefaults();
                        // The reference is appended to the current space only after
                        // BlockMovingJig.Jig returns true, so it is not part of the drawing while
                        // it is being placed.
                        if (BlockMovingJig.Jig(BlkRef, "\nĮterpimo taškas: "))
                        {
                            BlockTableRecord currentSpace = CurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            currentSpace.AppendEntity(BlkRef);
                            acTrans.AddNewlyCreatedDBObject(BlkRef, true);
                            // Attributes are copied after the reference is in the database, so the
                            // extension method works on a reference that already belongs to a
                            // space.
                            BlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, KulPav);
                            // With altitudeZ set, the "Altitude" attribute, when the block has
                            // one, receives the final Z of the insertion point formatted through
                            // AsString(2); a block without that tag is inserted unchanged.
                            if (altitudeZ)
                            {
                                AttributeReference fieldReference = BlkRef.GetAttributeReference(acTrans, "Altitude", OpenMode.ForWrite);
                                if (fieldReference != null)
                                {
                                    fieldReference.TextString = BlkRef.Position.Z.AsString(2);
                                }
                            }
                            acTrans.Commit();
                        }
                        else
                        {
                            // A declined jig ends the loop, and Abort discards the transaction's
                            // changes for this pass.
                            jigged = true;
                            acTrans.Abort();
                        }
                    }
                    else
                    {
                        // A missing block name ends the loop after one pass; the transaction is
                        // disposed without a commit.
                        jigged = true;
                    }
                }
            } while (!jigged);
        }

        /// <summary>
        /// Inserting many blocks with rotation.
        /// </summary>
        /// <param name="BlockName">Block name</param>
        void InsertMyBlocksMovingRotatingJig(string BlockName)
        {
            // Same loop as InsertMyBlocksJig, but placement goes through BlockMovingRotating.Jig
            // and no attribute value is filled in afterwards.
            Document Doc1 = Application.DocumentManager.MdiActiveDocument;
            Database CurDb = Doc1.Database;

            bool jigged = false;
            do
            {
                using (Transaction acTrans = CurDb.TransactionManager.StartTransaction())
                {
                    BlockTable blkTable;
                    blkTable = (BlockTable)acTrans.GetObject(CurDb.BlockTableId, OpenMode.ForRead);
                    if (blkTable.Has(BlockName))
                    {
                        ObjectId BlockId;
                        BlockId = blkTable[BlockName];
                        BlockTableRecord KulPav;
                        KulPav = (BlockTableRecord)acTrans.GetObject(BlockId, OpenMode.ForRead);
                        BlockReference BlkRef = new BlockReference(new Point3d(), BlockId);
                        // The uniform scale follows the drawing's Ltscale, which is the only
                        // difference from the overload that takes an explicit scale.
                        BlkRef.ScaleFactors = new Scale3d(CurDb.Ltscale);
                        BlkRef.SetDatabaseDefaults();
                        if (BlockMovingRotating.Jig(BlkRef))
                        {
                            BlockTableRecord currentSpace = CurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            currentSpace.AppendEntity(BlkRef);
                            acTrans.AddNewlyCreatedDBObject(BlkRef, true);
                            BlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, KulPav);
                            acTrans.Commit();
                        }
                        else
                        {
                            // Declining the jig stops the loop and discards the unplaced
                            // reference's transaction.
                            jigged = true;
                            acTrans.Abort();
                        }
                    }
                    else
                    {
                        jigged = true;
                    }
                }
            } while (!jigged);
        }

        /// <summary>
        /// Inserting many blocks with rotation and scale.
        /// </summary>
        /// <param name="BlockName">Block name</param>
        /// <param name="scale">Scale</param>
        void InsertMyBlocksMovingRotatingJig(string BlockName, double scale)
        {
            // Identical to the Ltscale overload except that the scale factor comes from the
            // caller.
            Document Doc1 = Application.DocumentManager.MdiActiveDocument;
            Database CurDb = Doc1.Database;

            bool jigged = false;
            do
            {
                using (Transaction acTrans = CurDb.TransactionManager.StartTransaction())
                {
                    BlockTable blkTable;
                    blkTable = (BlockTable)acTrans.GetObject(CurDb.BlockTableId, OpenMode.ForRead);
                    if (blkTable.Has(BlockName))
                    {
                        ObjectId BlockId;
                        BlockId = blkTable[BlockName];
                        BlockTableRecord KulPav;
                        KulPav = (BlockTableRecord)acTrans.GetObject(BlockId, OpenMode.ForRead);
                        BlockReference BlkRef = new BlockReference(new Point3d(), BlockId);
                        // scale is used as given, not multiplied by Ltscale, so passing 1 inserts
                        // the block at its definition size whatever the drawing scale.
                        BlkRef.ScaleFactors = new Scale3d(scale);
                        BlkRef.SetDatabaseDefaults();
                        if (BlockMovingRotating.Jig(BlkRef))
                        {
                            BlockTableRecord currentSpace = CurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            currentSpace.AppendEntity(BlkRef);
                            acTrans.AddNewlyCreatedDBObject(BlkRef, true);
                            BlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, KulPav);
                            acTrans.Commit();
                        }
                        else
                        {
                            jigged = true;
                            acTrans.Abort();
                        }
                    }
                    else
                    {
                        jigged = true;
                    }
                }
            } while (!jigged);
        }

        /// <summary>
        /// Inserting new block at clicked point
        /// 
        /// User can also choose new block rotation
        /// option by clicking new point which indicates
        /// direction.
        /// </summary>
        /// <param name="BlockName">Block name</param>
        void Insert3x55Blocks(string BlockName)
        {
            Document Doc1 = Application.DocumentManager.MdiActiveDocument;
            Database CurDb = Doc1.Database;
            Editor ed = Doc1.Editor;
            // Nr tracks the last number used; it is incremented before each number prompt, so the
            // default proposes the next number in sequence.
            int Nr = 0;
            PromptPointOptions PrPoOpt = new PromptPointOptions("");

            while (true)
            {
                PrPoOpt.Message = "\nJungties numerio įterpimo taškas: ";
                // AllowNone lets Enter end the command at the first prompt; because the same
                // options object is reused, Enter is also accepted at the direction prompt.
                PrPoOpt.AllowNone = true;
                PromptPointResult PrPoRes = ed.GetPoint(PrPoOpt);
                // Anything but a picked point, including Enter, ends the loop.
                if (PrPoRes.Status != PromptStatus.OK)
                {
                    break;
                }
                PrPoOpt.Message = "\nPasukimo kampas (ENTER = 0): ";
                PromptPointResult PrPoRes2 = ed.GetPoint(PrPoOpt);
                // Without a second point, the direction point equals the insertion point, which
                // gives a zero vector below and leaves the rotation at 0.
                Point3d InsertPoint2 = PrPoRes.Value;
                if (PrPoRes2.Status == PromptStatus.OK)
                {
                    InsertPoint2 = PrPoRes2.Value;
                }
                Nr++;
                PromptIntegerOptions PrIntOpt = new PromptIntegerOptions("\nJungties numeris: ");
                PrIntOpt.AllowNegative = false;
                PrIntOpt.AllowZero = false;
                // For example, after numbers 1 and 2 the default is 3; typing 10 instead makes the
                // next default 11, because Nr takes the entered value below.
                PrIntOpt.DefaultValue = Nr;
                PrIntOpt.LowerLimit = 1;
                PrIntOpt.UseDefaultValue = true;
                PromptIntegerResult PrIntRes = ed.GetInteger(PrIntOpt);
                // Cancelling the number prompt ends the loop before anything is inserted for this
                // point.
                if (PrIntRes.Status != PromptStatus.OK)
                {
                    break;
                }
                using (Transaction acTrans = CurDb.TransactionManager.StartTransaction())
                {
                    Nr = PrIntRes.Value;
                    BlockTableRecord blkRecord1 = CurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                    BlockTable blkTable = (BlockTable)acTrans.GetObject(CurDb.BlockTableId, OpenMode.ForRead);
                    Point3d InsertPoint1 = PrPoRes.Value;
                    if (blkTable.Has(BlockName))
                    {
                        ObjectId BlockId;
                        BlockId = blkTable[BlockName];
                        BlockTableRecord KulPav;
                        KulPav = (BlockTableRecord)acTrans.GetObject(BlockId, OpenMode.ForRead);
                        BlockReference BlkRef = new BlockReference(InsertPoint1, BlockId);
                        BlkRef.SetDatabaseDefaults();
                        // The vector from the insertion point to the direction point sets the
                        // block rotation; AngleOnPlane on a default Plane measures it in the XY
                        // plane from the X axis, so a point straight above gives π/2.
                        Vector3d VectToSet = InsertPoint1.GetVectorTo(InsertPoint2);
                        if (VectToSet.Length > 0.0)
                        {
                            BlkRef.Rotation = VectToSet.AngleOnPlane(new Plane());
                        }
                        // Ltscale is applied as a multiplier on whatever scale factors the
                        // reference already has.
                        BlkRef.ScaleFactors = BlkRef.ScaleFactors.MultiplyBy(CurDb.Ltscale);
                        blkRecord1.AppendEntity(BlkRef);
                        acTrans.AddNewlyCreatedDBObject(BlkRef, true);
                        foreach (ObjectId AttID in KulPav)
                        {
                            if (AttID.ObjectClass.Name == "AcDbAttributeDefinition")
                            {
                                AttributeDefinition AttDef;
                                AttDef = (AttributeDefinition)acTrans.GetObject(AttID, OpenMode.ForRead);
                                AttributeReference AttRef = new AttributeReference();
                                AttRef.SetAttributeFromBlock(AttDef, BlkRef.BlockTransform);
                                // Only the "Imones_nr" attribute gets the number and a corrected
                                // angle; the other attributes keep what the definition gives them.
                                if (AttRef.Tag == "Imones_nr")
                                {
                                    AttRef.TextString = Nr.ToString();
                                    // The angle already includes the block rotation through
                                    // BlockTransform. Angles in (π/2, π) get π added and angles in
                                    // [π, 3π/2) get π subtracted, so 2.5 rad becomes about 5.64
                                    // rad and 3.5 rad becomes about 0.36 rad; exactly π/2, and
                                    // 3π/2 or more, stay unchanged.
                                    double ang = AttRef.Rotation;
                                    if (ang > Math.PI / 2)
                                    {
                                        if (ang < Math.PI * 1)
                                        {
                                            // After π is added, the angle lies above 3π/2, so the
                                            // next test cannot undo it in the same pass.
                                            ang += Math.PI * 1;
                                        }
                                        if ((ang >= Math.PI * 1) && (ang < Math.PI * 3 / 2))
                                        {
                                            ang -= Math.PI * 1;
                                        }
                                    }
                                    AttRef.Rotation = ang;

                                }
                                BlkRef.AttributeCollection.AppendAttribute(AttRef);
                                acTrans.AddNewlyCreatedDBObject(AttRef, true);
                            }
                        }
                    }
                    // Commit runs even when the block name is missing, in which case nothing new
                    // is saved.
                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Asks for a shape keyword, then sizes and a point, and adds at most one closed polyline
        /// to the current space.
        /// </summary>
        void DrawChamber()
        {
            // IdxType selects the outline: 0 draws nothing here, 1 a circle, 2 a rectangle and 3 a
            // rectangle with cut corners.
            int IdxType = 0;
            Document Doc1 = Application.DocumentManager.MdiActiveDocument;
            Database CurDb = Doc1.Database;
            Editor ed = Doc1.Editor;
            PromptKeywordOptions PrKeyOpt = new PromptKeywordOptions("\nPasirink formą: ");
            PrKeyOpt.Keywords.Add("Linijos");
            PrKeyOpt.Keywords.Add("Apskritimo");
            PrKeyOpt.Keywords.Add("Stačiakampė");
            PrKeyOpt.Keywords.Add("Nusklembtais", "Nusklembtais", "stačiakampė Nusklembtais kampais");
            PrKeyOpt.AllowNone = true;
            // AllowArbitraryInput lets typed text that matches no keyword come back with OK; its
            // first character still goes through the switch, and any letter not listed leaves
            // IdxType at 0.
            PrKeyOpt.AllowArbitraryInput = true;

            PromptResult PrKeyRes = ed.GetKeywords(PrKeyOpt);
            if (PrKeyRes.Status == PromptStatus.Cancel || PrKeyRes.Status == PromptStatus.None)
            {
                return;
            }
            if (PrKeyRes.Status == PromptStatus.OK)
            {
                // A matched keyword comes back as its full name, so its first letter picks the
                // shape.
                switch (PrKeyRes.StringResult.Substring(0, 1))
                {
                    case "L":
                        // The line choice queues the built-in polyline command, which runs after
                        // this method returns; IdxType stays 0, so the method ends below.
                        Doc1.SendStringToExecute("_.pline\n", false, false, true);
                        break;
                    case "A":
                        IdxType = 1;
                        break;
                    case "S":
                        IdxType = 2;
                        break;
                    case "N":
                        IdxType = 3;
                        break;
                    default:
                        break;
                }
            }
            if (IdxType <= 0)
            {
                return;
            }

            // All size and point prompts run inside one transaction, which is committed at the end
            // whether or not a polyline was added.
            using (Transaction acTrans = CurDb.TransactionManager.StartTransaction())
            {
                PromptDoubleOptions PrDoOpt = new PromptDoubleOptions("");
                // Zero and negative sizes are rejected by the prompt, and Enter accepts the
                // default, which is the last value entered.
                PrDoOpt.AllowNegative = false;
                PrDoOpt.AllowZero = false;
                PrDoOpt.AllowNone = false;
                PrDoOpt.UseDefaultValue = true;
                PromptDoubleResult PrDoRes;
                PromptPointOptions PrPoOpt = new PromptPointOptions("\nRodyk šulinio / kameros centrą: ");
                PrPoOpt.AllowNone = false;
                BlockTableRecord blkRecord = CurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                // The polyline is appended only when every prompt in the chosen case succeeds; a
                // cancelled prompt leaves the drawing unchanged.
                Polyline myObject = new Polyline();

                switch (IdxType)
                {
                    case 1:
                        PrDoOpt.DefaultValue = ChamberLengthDiameter;
                        PrDoOpt.Message = "\nĮvesk šulinio / kameros diametrą: ";
                        PrDoRes = ed.GetDouble(PrDoOpt);
                        if (PrDoRes.Status == PromptStatus.OK)
                        {
                            // The size is stored before the center is asked for, so it becomes the
                            // next default even if the point prompt is cancelled.
                            ChamberLengthDiameter = PrDoRes.Value;
                            PromptPointResult PrPoRes = ed.GetPoint(PrPoOpt);
                            if (PrPoRes.Status == PromptStatus.OK)
                            {
                                double X1 = PrPoRes.Value.X;
                                double Y1 = PrPoRes.Value.Y;
                                // Two vertices on a vertical line through the center, each with
                                // bulge 1 (a half circle), close into a full circle of the entered
                                // diameter. For example, center (10, 20) and diameter 1.5 give
                                // vertices at (10, 19.25) and (10, 20.75); inserting both at index
                                // 0 puts the second one first.
                                myObject.AddVertexAt(
                                    0, new Point2d(X1,
                                    Y1 - (ChamberLengthDiameter / 2)), 1, 0, 0);
                                myObject.AddVertexAt(
                                    0, new Point2d(X1,
                                    Y1 + (ChamberLengthDiameter / 2)), 1, 0, 0);
                                myObject.Closed = true;
                                // Plinegen makes the linetype pattern run continuously around the
                                // whole outline instead of restarting at each vertex.
                                myObject.Plinegen = true;
                                myObject.SetDatabaseDefaults();
                                blkRecord.AppendEntity(myObject);
                                acTrans.AddNewlyCreatedDBObject(myObject, true);
                            }
                        }
                        break;
                    case 3:
                        PrDoOpt.DefaultValue = ChamberLengthDiameter;
                        PrDoOpt.Message = "\nĮvesk šulinio / kameros ilgį: ";
                        PrDoRes = ed.GetDouble(PrDoOpt);
                        if (PrDoRes.Status == PromptStatus.OK)
                        {
                            ChamberLengthDiameter = PrDoRes.Value;
                            PrDoOpt.DefaultValue = ChamberWidth;
                            PrDoOpt.Message = "\nĮvesk šulinio / kameros plotį: ";
                            PrDoRes = ed.GetDouble(PrDoOpt);
                            if (PrDoRes.Status == PromptStatus.OK)
                            {
                                ChamberWidth = PrDoRes.Value;
                                PromptPointResult PrPoRes = ed.GetPoint(PrPoOpt);
                                if (PrPoRes.Status == PromptStatus.OK)
                                {
                                    double X1 = PrPoRes.Value.X;
                                    double Y1 = PrPoRes.Value.Y;
                                    // Each corner is cut by 30 % of the width along both axes; for
                                    // example, width 1.5 gives a cut of 0.45, so with length 2 the
                                    // left edge runs from Y1 − 0.55 to Y1 + 0.55.
                                    double Temp1 = (ChamberWidth / 10) * 3;
                                    // The eight vertices start on the bottom edge near the left
                                    // corner and go up the left side, across the top and down the
                                    // right side; Closed adds the last bottom segment.
                                    myObject.AddVertexAt(
                                        0, new Point2d(X1 - (ChamberWidth / 2) + Temp1,
                                        Y1 - (ChamberLengthDiameter / 2)), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        1, new Point2d(X1 - (ChamberWidth / 2),
                                        Y1 - (ChamberLengthDiameter / 2) + Temp1), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        2, new Point2d(X1 - (ChamberWidth / 2),
                                        Y1 + (ChamberLengthDiameter / 2) - Temp1), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        3, new Point2d(X1 - (ChamberWidth / 2) + Temp1,
                                        Y1 + (ChamberLengthDiameter / 2)), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        4, new Point2d(X1 + (ChamberWidth / 2) - Temp1,
                                        Y1 + (ChamberLengthDiameter / 2)), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        5, new Point2d(X1 + (ChamberWidth / 2),
                                        Y1 + (ChamberLengthDiameter / 2) - Temp1), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        6, new Point2d(X1 + (ChamberWidth / 2),
                                        Y1 - (ChamberLengthDiameter / 2) + Temp1), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        7, new Point2d(X1 + (ChamberWidth / 2) - Temp1,
                                        Y1 - (ChamberLengthDiameter / 2)), 0, 0, 0);
                                    myObject.Closed = true;
                                    myObject.SetDatabaseDefaults();
                                    blkRecord.AppendEntity(myObject);
                                    acTrans.AddNewlyCreatedDBObject(myObject, true);
                                }
                            }
                        }
                        break;
                    case 2:
                        // Plain rectangle: the length runs along Y and the width along X, both
                        // measured from the picked corner.
                        PrDoOpt.DefaultValue = ChamberLengthDiameter;
                        PrDoOpt.Message = "\nĮvesk šulinio / kameros ilgį: ";
                        PrDoRes = ed.GetDouble(PrDoOpt);
                        if (PrDoRes.Status == PromptStatus.OK)
                        {
                            ChamberLengthDiameter = PrDoRes.Value;
                            PrDoOpt.DefaultValue = ChamberWidth;
                            PrDoOpt.Message = "\nĮvesk šulinio / kameros plotį: ";
                            PrDoRes = ed.GetDouble(PrDoOpt);
                            if (PrDoRes.Status == PromptStatus.OK)
                            {
                                ChamberWidth = PrDoRes.Value;
                                // Only this case asks for the lower-left corner instead of the
                                // center, so the reused point prompt gets a new message.
                                PrPoOpt.Message = "\nRodyk šulinio / kameros apatinį kairįjį kampą: ";
                                PromptPointResult PrPoRes = ed.GetPoint(PrPoOpt);
                                if (PrPoRes.Status == PromptStatus.OK)
                                {
                                    double X1 = PrPoRes.Value.X;
                                    double Y1 = PrPoRes.Value.Y;
                                    // For example, corner (0, 0), length 2 and width 1.5 give the
                                    // vertices (0, 0), (0, 2), (1.5, 2) and (1.5, 0).
                                    myObject.AddVertexAt(
                                        0, new Point2d(X1,
                                        Y1), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        1, new Point2d(X1,
                                        Y1 + ChamberLengthDiameter), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        2, new Point2d(X1 + ChamberWidth,
                                        Y1 + ChamberLengthDiameter), 0, 0, 0);
                                    myObject.AddVertexAt(
                                        3, new Point2d(X1 + ChamberWidth,
                                        Y1), 0, 0, 0);
                                    myObject.Closed = true;
                                    myObject.SetDatabaseDefaults();
                                    blkRecord.AppendEntity(myObject);
                                    acTrans.AddNewlyCreatedDBObject(myObject, true);
                                }
                            }
                        }
                        break;
                }
                // Committing with no appended polyline leaves the drawing as it was, apart from
                // the stored size defaults.
                acTrans.Commit();
            }
        }

    #endregion
}


// end of file

}
