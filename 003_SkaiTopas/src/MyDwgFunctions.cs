/*
 * Provides interactive drawing commands for ZWCAD. They place named blocks from the drawing's
 * block table into the current space, either at picked points, through moving/rotating jigs, or
 * with a typed sequence number, and they draw chamber outlines as closed polylines. Each block
 * command looks up the block by name, builds a BlockReference scaled from the database Ltscale,
 * appends it to the current space inside a transaction, and then fills its attribute references.
 * Most commands loop, starting one transaction per placed item, until the user cancels or the
 * block is missing. The two chamber size fields persist between DrawChamber calls on the same
 * instance and act as prompt defaults.
 */
using System;
using System.Globalization;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace SkaiTopas
{
    public partial class MyDwgFunctions
    {
        /// <summary>
        /// Last length (rectangular shapes) or diameter (round shape) entered in DrawChamber;
        /// offered as the default next time and overwritten by each accepted entry.
        /// </summary>
        double ChamberLengthDiameter = 1.5;
        /// <summary>
        /// Last width entered in DrawChamber for the rectangular and chamfered shapes; it is kept
        /// between calls like ChamberLengthDiameter.
        /// </summary>
        double ChamberWidth = 1.5;

        public MyDwgFunctions()
        {
        }

        public string HatchCode { get; set; }

        /// <summary>
        /// Inserts one reference of BlockName at InsPoint inside the caller's transaction, writes
        /// the point's coordinates into its X/Y attributes, and sizes its "KPI" dynamic property to
        /// the attribute text width. If the block is not defined, nothing is added. The caller must
        /// commit the transaction.
        /// </summary>
        void InsertXYBlock(
          string BlockName, Point3d InsPoint, double AddScale,
          Transaction acTrans, Database acCurDb)
        {
            BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
            // The current space is opened for write here, before the block check, because the new
            // reference is appended to it.
            BlockTableRecord acCurSpaceBlkTblRec = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
            // Luprec is the linear unit precision, so the attribute text uses as many decimals as
            // the drawing's unit settings, e.g. Luprec 3 gives format "F3".
            string fmt = acCurDb.Luprec.ToString();

            if (acBlkTbl.Has(BlockName))
            {
                ObjectId blkId = acBlkTbl[BlockName];
                BlockTableRecord acBlk = (BlockTableRecord)acTrans.GetObject(blkId, OpenMode.ForRead);

                BlockReference acBlkRef =
                  new BlockReference(InsPoint, blkId);
                // Final scale is Ltscale times the caller's relative factor, e.g. Ltscale 2 and
                // AddScale 0.75 give a uniform scale of 1.5.
                acBlkRef.ScaleFactors = new Scale3d(acCurDb.Ltscale * AddScale);
                acBlkRef.SetDatabaseDefaults();

                // The reference is added to the database before any attributes are appended to its
                // AttributeCollection.
                acCurSpaceBlkTblRec.AppendEntity(acBlkRef);
                acTrans.AddNewlyCreatedDBObject(acBlkRef, true);
                // Fallback KPI value, used when the block has no attribute definitions or none of
                // them report bounds.
                double ScalKPI = 15d;
                foreach (ObjectId EntObjId in acBlk)
                {
                    // Only attribute definitions in the block definition produce attribute
                    // references; other entities are skipped.
                    if (EntObjId.ObjectClass.Name == "AcDbAttributeDefinition")
                    {
                        AttributeDefinition ad = (AttributeDefinition)acTrans.GetObject(EntObjId, OpenMode.ForRead);
                        AttributeReference ar = new AttributeReference();
                        // Copies the definition's properties and transforms its position by the
                        // reference's BlockTransform, so the text follows the insertion point,
                        // scale and rotation.
                        ar.SetAttributeFromBlock(ad, acBlkRef.BlockTransform);
                        // Tag "X" receives InsPoint.Y and tag "Y" receives InsPoint.X, formatted
                        // with the invariant culture so the decimal separator is always a dot. For
                        // example Y = 6054321.12345 with Luprec 2 becomes "6054321.12".
                        if (ar.Tag == "X")
                        {
                            ar.TextString = InsPoint.Y.ToString("F" + fmt, CultureInfo.InvariantCulture);
                        }
                        else if (ar.Tag == "Y")
                        {
                            ar.TextString = InsPoint.X.ToString("F" + fmt, CultureInfo.InvariantCulture);
                        }
                        acBlkRef.AttributeCollection.AppendAttribute(ar);

                        acTrans.AddNewlyCreatedDBObject(ar, true);
                        // Bounds are read after the text is set and the attribute is in the
                        // database, so they reflect the final string. Each attribute with bounds
                        // overwrites ScalKPI, so the last such attribute decides the value.
                        if (ar.Bounds != null)
                        {
                            // Width of the text plus half its height, e.g. text 10.0 wide and 2.0
                            // high gives a KPI of 11.0.
                            ScalKPI = (ar.Bounds.Value.MaxPoint.X - ar.Bounds.Value.MinPoint.X) + ar.Height * 0.5;
                        }
                    }
                }
                // Every dynamic property named "KPI" gets ScalKPI; if the block has no such
                // property the reference keeps its defaults.
                DynamicBlockReferencePropertyCollection prop = acBlkRef.DynamicBlockReferencePropertyCollection;
                foreach (DynamicBlockReferenceProperty item in prop)
                {
                    if (item.PropertyName == "KPI")
                    {
                        item.Value = ScalKPI;
                    }
                }
            }
        }

        /// <summary>
        /// Repeatedly prompts for points and inserts BlockName at each one through InsertXYBlock,
        /// letting the user switch the relative scale with keywords between picks. The chosen
        /// factor stays in effect for the following points.
        /// </summary>
        void InsertXYBlocks(string BlockName)
        {
            // Relative factor passed to InsertXYBlock; starts at 1 until a keyword is chosen.
            double ScaleFactor = 1;
            //Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor accurEd = acDoc.Editor;
            PromptPointResult prPointRes;
            PromptPointOptions prPntOpt = new PromptPointOptions("");
            prPntOpt.Message = "\nRodyk tašką arba parink santykinį mastelį (užbaik su ESC): ";
            prPntOpt.Keywords.Add("0.50");
            prPntOpt.Keywords.Add("0.75");
            prPntOpt.Keywords.Add("1.00");
            // The default keyword is replaced below after every keyword pick, so the prompt always
            // offers the factor currently in use.
            prPntOpt.Keywords.Default = "1.00";
            while (true)
            {
                prPointRes = accurEd.GetPoint(prPntOpt);
                Point3d ptP = prPointRes.Value;
                // Cancel or error leave the command at once; points already placed stay, since
                // each was committed separately.
                if (prPointRes.Status == PromptStatus.Cancel || prPointRes.Status == PromptStatus.Error) return;
                if (prPointRes.Status == PromptStatus.Keyword)
                {
                    // The keyword text is the number itself, parsed with the invariant culture so
                    // "0.75" reads as 0.75 whatever the system locale.
                    ScaleFactor = double.Parse(prPointRes.StringResult, CultureInfo.InvariantCulture);
                    prPntOpt.Keywords.Default = prPointRes.StringResult;
                }
                else if (prPointRes.Status == PromptStatus.OK)
                {
                    Point3d InsPt = prPointRes.Value;
                    // One transaction per point, so each insertion is committed independently of
                    // later picks.
                    using (Transaction acTran = acCurDb.TransactionManager.StartTransaction())
                    {
                        InsertXYBlock(BlockName, InsPt,
                          ScaleFactor, acTran, acCurDb);
                        acTran.Commit(); //Close the transaction
                    }
                }
                else break;
            }
        }

        /// <summary>
        /// Places BlockName repeatedly with a moving jig, one transaction per placement, at Ltscale
        /// scale. When altitudeZ is set, the "Altitude" attribute is filled from the final Z of the
        /// insertion point. The loop ends when the block is missing or the jig returns false.
        /// </summary>
        void InsertMyBlocksJig(string BlockName, bool altitudeZ = false)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCarDb = acDoc.Database;
            bool cancelled = false;
            do
            {
                using (Transaction acTrans = acCarDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acCarDb.BlockTableId, OpenMode.ForRead);
                    // A missing block ends the loop after this pass without prompting; the
                    // transaction is disposed without commit.
                    if (!acBlkTbl.Has(BlockName)) cancelled = true;
                    if (acBlkTbl.Has(BlockName))
                    {
                        ObjectId blkId = acBlkTbl[BlockName];
                        BlockTableRecord acBlk = (BlockTableRecord)acTrans.GetObject(blkId, OpenMode.ForRead);
                        // The reference starts at the origin; the jig supplies the actual position
                        // before it is added to the drawing.
                        BlockReference acBlkRef = new BlockReference(new Point3d(), blkId)
                        {
                            ScaleFactors = new Scale3d(acCarDb.Ltscale)
                        };
                        acBlkRef.SetDatabaseDefaults();

                        if (BlockMovingJig.Jig(acBlkRef, "\nĮterpimo taškas: "))
                        {
                            // The current space is opened and the entity added only after the jig
                            // is accepted, so a cancelled jig leaves nothing in the database.
                            BlockTableRecord acCurSpaceBlkTblRec = acCarDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            acCurSpaceBlkTblRec.AppendEntity(acBlkRef);
                            acTrans.AddNewlyCreatedDBObject(acBlkRef, true);
                            // Attributes are appended after the reference is database-resident, as
                            // in InsertXYBlock.
                            acBlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, acBlk);
                            if (altitudeZ)
                            {
                                // A null result means the block has no "Altitude" attribute, in
                                // which case the text is left untouched.
                                AttributeReference attRefAltitudeZ = acBlkRef.GetAttributeReference(acTrans,
                                        "Altitude", OpenMode.ForWrite);

                                if (attRefAltitudeZ != null)
                                {
                                    attRefAltitudeZ.TextString = acBlkRef.Position.Z.AsString(2);
                                }
                            }
                            acTrans.Commit();
                        }
                        else
                        {
                            cancelled = true;
                            // The explicit abort discards the reference that was created for the
                            // jig; cancelled also stops the loop.
                            acTrans.Abort();
                        }
                    }
                }
            } while (!cancelled);
        }

        /// <summary>
        /// Same loop as InsertMyBlocksJig but uses the moving and rotating jig and does not fill
        /// any altitude attribute. The scale is Ltscale.
        /// </summary>
        void InsertMyBlocksMovingRotatingJig(string BlockName)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCarDb = acDoc.Database;
            bool cancelled = false;
            do
            {
                using (Transaction acTrans = acCarDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acCarDb.BlockTableId, OpenMode.ForRead);
                    if (!acBlkTbl.Has(BlockName)) cancelled = true;
                    if (acBlkTbl.Has(BlockName))
                    {
                        ObjectId blkId = acBlkTbl[BlockName];
                        BlockTableRecord acBlk = (BlockTableRecord)acTrans.GetObject(blkId, OpenMode.ForRead);
                        BlockReference acBlkRef = new BlockReference(new Point3d(), blkId)
                        {
                            ScaleFactors = new Scale3d(acCarDb.Ltscale)
                        };
                        acBlkRef.SetDatabaseDefaults();

                        // The jig sets both position and rotation; a false result aborts this
                        // transaction and ends the loop.
                        if (BlockMovingRotating.Jig(acBlkRef))
                        {
                            BlockTableRecord acCurSpaceBlkTblRec = acCarDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            acCurSpaceBlkTblRec.AppendEntity(acBlkRef);
                            acTrans.AddNewlyCreatedDBObject(acBlkRef, true);
                            acBlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, acBlk);
                            acTrans.Commit();
                        }
                        else
                        {
                            cancelled = true;
                            acTrans.Abort();
                        }
                    }
                }
            } while (!cancelled);
        }

        /// <summary>
        /// Overload of the rotating placement loop that applies the caller's absolute scale instead
        /// of Ltscale.
        /// </summary>
        void InsertMyBlocksMovingRotatingJig(string BlockName, double scale)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCarDb = acDoc.Database;
            bool cancelled = false;
            do
            {
                using (Transaction acTrans = acCarDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acCarDb.BlockTableId, OpenMode.ForRead);
                    if (!acBlkTbl.Has(BlockName)) cancelled = true;
                    if (acBlkTbl.Has(BlockName))
                    {
                        ObjectId blkId = acBlkTbl[BlockName];
                        BlockTableRecord acBlk = (BlockTableRecord)acTrans.GetObject(blkId, OpenMode.ForRead);
                        // The given scale is used as is, with no Ltscale factor.
                        BlockReference acBlkRef = new BlockReference(new Point3d(), blkId)
                        {
                            ScaleFactors = new Scale3d(scale)
                        };
                        acBlkRef.SetDatabaseDefaults();

                        if (BlockMovingRotating.Jig(acBlkRef))
                        {
                            BlockTableRecord acCurSpaceBlkTblRec = acCarDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            acCurSpaceBlkTblRec.AppendEntity(acBlkRef);
                            acTrans.AddNewlyCreatedDBObject(acBlkRef, true);
                            acBlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, acBlk);
                            acTrans.Commit();
                        }
                        else
                        {
                            cancelled = true;
                            acTrans.Abort();
                        }
                    }
                }
            } while (!cancelled);
        }

        /// <summary>
        /// Inserts numbered copies of BlockName. Each copy takes an insertion point, an optional
        /// second point that sets its rotation, and a positive number that defaults to one above
        /// the last used. The number goes into the "Imones_nr" attribute, whose rotation is
        /// adjusted for readability. Any non-OK answer to the first point or the number prompt ends
        /// the command.
        /// </summary>
        void Insert3x55Blocks(string BlockName)
        {
            //Get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCarDb = acDoc.Database;
            Editor acCarEd = acDoc.Editor;
            // Running number; it is raised before each number prompt to form the default and then
            // replaced by the value the user accepts.
            int AutoNr = 0;

            PromptPointOptions prPntOpt = new PromptPointOptions("");
            while (true)
            {
                // The message is reset on every pass because the same options object is reused for
                // the rotation prompt below.
                prPntOpt.Message = "\nJungties numerio įterpimo taškas: ";
                prPntOpt.AllowNone = true;
                PromptPointResult prPointResult;
                prPointResult = acCarEd.GetPoint(prPntOpt);
                if (prPointResult.Status != PromptStatus.OK)
                {
                    break;
                }
                else
                {
                    // The second prompt has no base point; pressing Enter (allowed through
                    // AllowNone) or any non-OK result leaves the direction point equal to the
                    // insertion point.
                    prPntOpt.Message = "\nPasukimo kampas (ENTER = 0): ";
                    PromptPointResult prPointResult2;
                    prPointResult2 = acCarEd.GetPoint(prPntOpt);
                    // Fallback direction point: equal to the insertion point, which later yields a
                    // zero vector and no rotation.
                    Point3d prLastPoint = prPointResult.Value;
                    if (prPointResult2.Status == PromptStatus.OK)
                    {
                        prLastPoint = prPointResult2.Value;
                    }

                    // Example: after the user enters 10, AutoNr is 10, so the next default offered
                    // is 11.
                    AutoNr += 1;
                    PromptIntegerOptions prInteger = new PromptIntegerOptions ("\nJungties numeris: ")
                    {
                        AllowNegative = false,
                        AllowZero = false,
                        DefaultValue = AutoNr,
                        LowerLimit = 1,
                        UseDefaultValue = true
                    };
                    PromptIntegerResult prIntegerResult = acCarEd.GetInteger(prInteger);
                    if (prIntegerResult.Status != PromptStatus.OK)
                    {
                        break;
                    }
                    else
                    {
                        using (Transaction acTrans = acCarDb.TransactionManager.StartTransaction())
                        {
                            // The accepted value becomes the new base, so a manually typed number
                            // restarts the sequence from there.
                            AutoNr = prIntegerResult.Value;
                            BlockTableRecord acCurSpaceBlkTblRec = acCarDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                            BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acCarDb.BlockTableId, OpenMode.ForRead);
                            Point3d prStPoint = prPointResult.Value;
                            // If the block is missing, nothing is inserted but the transaction
                            // still commits and the number is still consumed.
                            if (acBlkTbl.Has(BlockName))
                            {
                                ObjectId blkId = acBlkTbl[BlockName];
                                BlockTableRecord acBlk = (BlockTableRecord)acTrans.GetObject(blkId, OpenMode.ForRead);
                                BlockReference acBlkRef = new BlockReference(prStPoint, blkId);
                                acBlkRef.SetDatabaseDefaults();
                                Vector3d vector = prStPoint.GetVectorTo(prLastPoint);
                                // A zero-length vector has no defined angle, so rotation is set
                                // only when the two points differ.
                                if (vector.Length > 0)
                                {
                                    // Angle measured in the world XY plane, e.g. from (0,0) to
                                    // (0,5) gives π/2 and from (0,0) to (-5,0) gives π.
                                    acBlkRef.Rotation = vector.AngleOnPlane(new ZwSoft.ZwCAD.Geometry.Plane(new Point3d(), new Vector3d(0, 0, 1)));
                                }
                                // The default scale from SetDatabaseDefaults is multiplied by
                                // Ltscale, unlike InsertXYBlock, which assigns the scale directly.
                                acBlkRef.ScaleFactors = acBlkRef.ScaleFactors.MultiplyBy(acCarDb.Ltscale);
                                acCurSpaceBlkTblRec.AppendEntity(acBlkRef);
                                acTrans.AddNewlyCreatedDBObject(acBlkRef, true);

                                foreach (ObjectId EntObjId in acBlk)
                                {
                                    if (EntObjId.ObjectClass.Name == "AcDbAttributeDefinition")
                                    {
                                        AttributeDefinition ad = (AttributeDefinition)acTrans.GetObject(EntObjId, OpenMode.ForRead);
                                        AttributeReference ar = new AttributeReference();
                                        ar.SetAttributeFromBlock(ad, acBlkRef.BlockTransform);
                                        // Only the "Imones_nr" attribute gets the number and the
                                        // rotation change; other attributes keep the transformed
                                        // values from their definitions.
                                        if (ar.Tag == "Imones_nr")
                                        {
                                            ar.TextString = AutoNr.ToString();
                                            double rotArAvot = ar.Rotation;
                                            // The attribute angle is flipped by π when it lies
                                            // between π/2 and 3π/2. Example: 2.0 becomes 5.14 and
                                            // 3.5 becomes 0.36, while 1.0 or 5.0 stay as they are.
                                            // A value raised into (3π/2, 2π) by the first branch
                                            // no longer matches the second branch.
                                            if (rotArAvot > Math.PI / 2)
                                            {
                                                if (rotArAvot < Math.PI)
                                                {
                                                    rotArAvot += Math.PI;
                                                }
                                                if (rotArAvot >= Math.PI && rotArAvot < 3d * Math.PI / 2d)
                                                {
                                                    rotArAvot -= Math.PI;
                                                }
                                            }
                                            ar.Rotation = rotArAvot;
                                        }
                                        acBlkRef.AttributeCollection.AppendAttribute(ar);
                                        acTrans.AddNewlyCreatedDBObject(ar, true);
                                    }
                                }
                            }
                            // Committing inside the loop keeps each numbered block even if a later
                            // prompt is cancelled.
                            acTrans.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a chamber shape by keyword, then either hands off to the PLINE command or
        /// prompts for size and position and draws a closed polyline: a circle, a rectangle, or a
        /// rectangle with chamfered corners. The entered sizes are written back to the fields as
        /// the next defaults.
        /// </summary>
        void DrawChamber()
        {
            // Shape selector: 0 means draw nothing here, 1 round, 2 rectangle, 3 chamfered
            // rectangle.
            int chT = 0;
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCarDb = acDoc.Database;
            Editor acCarEd = acDoc.Editor;
            PromptKeywordOptions opts = new PromptKeywordOptions("\nPasirink formą: ");
            opts.Keywords.Add("Linijos");
            opts.Keywords.Add("Apskritimo");
            opts.Keywords.Add("Stačiakampė");
            opts.Keywords.Add("Nusklembtais", "Nusklembtais", "stačiakampė Nusklembtais kampais");
            opts.AllowNone = true;
            // With arbitrary input allowed, text that is not a keyword still returns OK, but only
            // the first character is examined below, so input starting with an unlisted character
            // leaves chT at 0.
            opts.AllowArbitraryInput = true;

            PromptResult res1 = acCarEd.GetKeywords(opts);
            // Pressing Enter (AllowNone) returns a None status, which falls through with chT at 0
            // and does nothing.
            if (res1.Status == PromptStatus.Cancel || res1.Status ==  PromptStatus.Error) return;

            if (res1.Status == PromptStatus.OK)
            {
                // Dispatches on the first character of the result, so the first letters of the
                // four keywords select the shapes.
                switch (res1.StringResult[0].ToString())
                {
                    case "L":
                        // Queues the PLINE command to run after this command returns; nothing is
                        // drawn by this method in that case.
                        acDoc.SendStringToExecute("_.pline\n", false, false, true);
                        break;
                    case "A":
                        chT = 1;
                        break;
                    case "S":
                        chT = 2;
                        break;
                    case "N":
                        chT = 3;
                        break;
                    default:
                        break;
                }
            }

            if (chT > 0)
            {
                using (Transaction acTrans = acCarDb.TransactionManager.StartTransaction())
                {
                    // Dimensions must be positive: zero, negatives and empty input are rejected by
                    // the prompt itself.
                    PromptDoubleOptions optDouble = new PromptDoubleOptions("")
                    {
                        AllowNegative = false,
                        AllowZero = false,
                        AllowNone = false,
                        UseDefaultValue = true
                    };
                    PromptPointOptions prPntOpt = new PromptPointOptions("\nRodyk šulinio / kameros centrą: ");
                    prPntOpt.AllowNone = false;

                    BlockTableRecord acCurSpaceBlkTblRec = acCarDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                    Polyline plylCham = new Polyline();
                    double Latx,Laty;

                    switch (chT)
                    {
                        case 1:
                            {//Disko skersmuo
                                // The stored value is offered as the default, so pressing Enter
                                // reuses the last size.
                                optDouble.DefaultValue = ChamberLengthDiameter;
                                optDouble.Message = "\nĮvesk šulinio / kameros diametrą: ";
                                PromptDoubleResult optDRes2 = acCarEd.GetDouble(optDouble);
                                if (optDRes2.Status == PromptStatus.OK)
                                {
                                    // The field is updated as soon as the size is accepted, so it
                                    // is remembered even if the center pick is then cancelled.
                                    ChamberLengthDiameter = optDRes2.Value;
                                    PromptPointResult ppRes = acCarEd.GetPoint(prPntOpt);
                                    if (ppRes.Status == PromptStatus.OK)
                                    {
                                        Latx = ppRes.Value.X;
                                        Laty = ppRes.Value.Y;
                                        // Two vertices a diameter apart with bulge 1 on both make
                                        // two half-circle arcs, which close into a full circle.
                                        // Both are inserted at index 0, so the top point ends up
                                        // first. Example: center (10,10) and diameter 1.5 give
                                        // (10,10.75) and (10,9.25).
                                        plylCham.AddVertexAt(0, new Point2d(Latx, Laty - ChamberLengthDiameter / 2d), 1d, 0d, 0d);
                                        plylCham.AddVertexAt(0, new Point2d(Latx, Laty + ChamberLengthDiameter / 2d), 1d, 0d, 0d);
                                        plylCham.Closed = true;
                                        // Plinegen affects only how a linetype pattern is drawn
                                        // along the polyline; the geometry is unchanged.
                                        plylCham.Plinegen=true;
                                        plylCham.SetDatabaseDefaults();
                                        acCurSpaceBlkTblRec.AppendEntity(plylCham);
                                        acTrans.AddNewlyCreatedDBObject(plylCham, true);
                                    }
                                }
                            }break;
                        case 3:
                            {//Stačiakampis nusklembtais kampais
                                optDouble.DefaultValue = ChamberLengthDiameter;
                                optDouble.Message = "\nĮvesk šulinio / kameros ilgį: ";
                                PromptDoubleResult optDRes2 = acCarEd.GetDouble(optDouble);
                                if (optDRes2.Status == PromptStatus.OK)
                                {
                                    ChamberLengthDiameter = optDRes2.Value;
                                    optDouble.DefaultValue = ChamberWidth;
                                    optDouble.Message = "\nĮvesk šulinio / kameros plotį: ";
                                    optDRes2 = acCarEd.GetDouble(optDouble);
                                    if (optDRes2.Status == PromptStatus.OK)
                                    {
                                        ChamberWidth = optDRes2.Value;
                                        PromptPointResult ppRes = acCarEd.GetPoint(prPntOpt);
                                        if (ppRes.Status == PromptStatus.OK)
                                        {
                                            Latx = ppRes.Value.X;
                                            Laty = ppRes.Value.Y;
                                            // The chamfer leg is 30% of the width and is applied
                                            // along both X and Y at all four corners, giving eight
                                            // vertices that run up the left side, across the top,
                                            // down the right side and along the bottom. Example:
                                            // width 1.5, length 2.0 and center (0,0) give chhalf
                                            // 0.45 and first vertices (-0.30,-1.00) and
                                            // (-0.75,-0.55).
                                            double chhalf = ChamberWidth / 10d * 3d;
                                            // left down
                                            plylCham.AddVertexAt(0, new Point2d(Latx - ChamberWidth / 2d + chhalf
                                                , Laty - ChamberLengthDiameter / 2d), 0d, 0d, 0d);
                                            plylCham.AddVertexAt(1, new Point2d(Latx - ChamberWidth / 2d,
                                                Laty - ChamberLengthDiameter / 2d + chhalf), 0d, 0d, 0d);
                                            // left up
                                            plylCham.AddVertexAt(2, new Point2d(Latx - ChamberWidth / 2d,
                                                Laty + ChamberLengthDiameter / 2d - chhalf), 0d, 0d, 0d);
                                            plylCham.AddVertexAt(3, new Point2d(Latx - ChamberWidth / 2d + chhalf,
                                                Laty + ChamberLengthDiameter / 2d), 0d, 0d, 0d);
                                            // right up
                                            plylCham.AddVertexAt(4, new Point2d(Latx + ChamberWidth / 2d - chhalf,
                                                Laty + ChamberLengthDiameter / 2d), 0d, 0d, 0d);
                                            plylCham.AddVertexAt(5, new Point2d(Latx + ChamberWidth / 2d,
                                                Laty + ChamberLengthDiameter / 2d - chhalf), 0d, 0d, 0d);
                                            // right down
                                            plylCham.AddVertexAt(6, new Point2d(Latx + ChamberWidth / 2d,
                                                Laty - ChamberLengthDiameter / 2d + chhalf), 0d, 0d, 0d);
                                            plylCham.AddVertexAt(7, new Point2d(Latx + ChamberWidth / 2d - chhalf,
                                                Laty - ChamberLengthDiameter / 2d), 0d, 0d, 0d);
                                            // Closing adds the final edge from the last bottom
                                            // vertex back to the first one.
                                            plylCham.Closed = true;
                                            plylCham.SetDatabaseDefaults();
                                            acCurSpaceBlkTblRec.AppendEntity(plylCham);
                                            acTrans.AddNewlyCreatedDBObject(plylCham, true);
                                        }
                                    }
                                }
                            }break;
                        case 2:
                            {//Stačiakampis
                                optDouble.DefaultValue = ChamberLengthDiameter;
                                optDouble.Message = "\nĮvesk šulinio / kameros ilgį: ";
                                PromptDoubleResult optDRes2 = acCarEd.GetDouble(optDouble);
                                if (optDRes2.Status == PromptStatus.OK)
                                {
                                    ChamberLengthDiameter = optDRes2.Value;
                                    optDouble.DefaultValue = ChamberWidth;
                                    optDouble.Message = "\nĮvesk šulinio / kameros plotį: ";
                                    optDRes2 = acCarEd.GetDouble(optDouble);
                                    if (optDRes2.Status == PromptStatus.OK)
                                    {
                                        ChamberWidth = optDRes2.Value;

                                        // For the plain rectangle the picked point is the
                                        // lower-left corner, not the center as in the other
                                        // shapes.
                                        prPntOpt.Message = "\nRodyk šulinio / kameros apatinį kairįjį kampą: ";
                                        PromptPointResult ppRes = acCarEd.GetPoint(prPntOpt);
                                        if (ppRes.Status == PromptStatus.OK)
                                        {
                                            // Width runs along X and length along Y. Example:
                                            // corner (5,5), width 2 and length 3 give the opposite
                                            // corner (7,8).
                                            Latx = ppRes.Value.X;
                                            Laty = ppRes.Value.Y;
                                            plylCham.AddVertexAt(0, new Point2d(Latx
                                                , Laty), 0d, 0d, 0d);
                                            plylCham.AddVertexAt(1, new Point2d(Latx,
                                                Laty + ChamberLengthDiameter), 0d, 0d, 0d);
                                            plylCham.AddVertexAt(2, new Point2d(Latx+ ChamberWidth,
                                                Laty + ChamberLengthDiameter), 0d, 0d, 0d);
                                            plylCham.AddVertexAt(3, new Point2d(Latx + ChamberWidth,
                                                Laty), 0d, 0d, 0d);
                                            plylCham.Closed = true;
                                            plylCham.SetDatabaseDefaults();
                                            acCurSpaceBlkTblRec.AppendEntity(plylCham);
                                            acTrans.AddNewlyCreatedDBObject(plylCham, true);
                                        }
                                    }
                                }
                            }break;
                    }
                    // The transaction commits even when a prompt was cancelled and no polyline was
                    // added; the unused Polyline object is then never added to the database.
                    acTrans.Commit();
                }
            }
        }
    }
}
