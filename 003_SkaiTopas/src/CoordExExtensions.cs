/*
 * Builds and maintains the drawing objects used to mark extracted coordinate points: a text style,
 * a block definition with a circle and four attribute definitions, a table style, and the current
 * entity settings. CoordEx_SetEnvironment prepares the database through CoordEx_SetBlockDef, which
 * in turn ensures the text style, and CoordEx_SetTableStyle relies on that same text style.
 * Inserting a point places a scaled block reference, copies its attributes from the definition and
 * then writes the ID, code, station and type values. Later lookups find these references by block
 * name and layer, either across a whole space or on polyline vertices. The table helpers lay out a
 * merged title row, two header rows and data rows in repeating column blocks, and the string
 * helpers split point numbers, format stations and pad values to 16 characters.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;
using System.Collections.Generic;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Windows;

namespace SkaiTopas
{
    public static class CoordExExtensions
    {
        /// <summary>
        /// Returns the id of the text style named CoordEx_TimesNewRoman, creating it on first call;
        /// an existing style of that name is returned untouched, so later changes to the values
        /// below do not reach drawings that already contain it.
        /// </summary>
        public static ObjectId CoordEx_SetTextStyle(this Database db, Transaction acTrans)
        {
            TextStyleTable acTextStyleTable;
            acTextStyleTable = (TextStyleTable)(acTrans.GetObject(db.TextStyleTableId, OpenMode.ForRead));
            if (acTextStyleTable.Has("CoordEx_TimesNewRoman") == false)
            {
                // TextSize 0 leaves the height variable, so each attribute and table cell sets its
                // own height, and XScale 0.8 narrows the glyphs.
                TextStyleTableRecord acTextStyleTableRecord = new TextStyleTableRecord
                {
                    Name = "CoordEx_TimesNewRoman",
                    TextSize = 0.0,
                    XScale = 0.8
                };
                // Use "times.ttf" if available
                var timesPath = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + @"\times.ttf";
                // When the font file is absent, FileName is left unset and the new record keeps
                // its default font.
                if (File.Exists(timesPath))
                {
                    acTextStyleTableRecord.FileName = timesPath;
                }
                // The table was opened for read, so it must be upgraded to write before Add; the
                // new record is then registered so it is committed or rolled back with the
                // transaction.
                acTextStyleTable.UpgradeOpen();
                acTextStyleTable.Add(acTextStyleTableRecord);
                acTrans.AddNewlyCreatedDBObject(acTextStyleTableRecord, true);
            }
            // The indexer looks the name up again, which yields the id in both the newly created
            // and the already existing case.
            return acTextStyleTable["CoordEx_TimesNewRoman"];
        }

        /// <summary>
        /// Creates the point block definition named by the settings only when it is absent; a block
        /// already in the drawing is kept as is, even if its contents differ from what is built
        /// here.
        /// </summary>
        public static void CoordEx_SetBlockDef(this Database db, Transaction acTrans)
        {
            BlockTable acBlkTbl; BlockTableRecord acBlkTblRec; ObjectId idBlkTblRec;
            acBlkTbl = (BlockTable)(acTrans.GetObject(db.BlockTableId, OpenMode.ForRead));
            // The text style is ensured first because every attribute definition below takes its
            // id.
            ObjectId TxtStyleID = db.CoordEx_SetTextStyle(acTrans);
            // Check if the block name is in the block table already
            if (acBlkTbl.Has(MyCommands.CoordExSettings.BlockName) == false)
            {
                // If it doesn't exist in the block table, then create a new block
                acBlkTblRec = new BlockTableRecord { Name = MyCommands.CoordExSettings.BlockName };
                // Add the new block to the block table
                acBlkTbl.UpgradeOpen();
                idBlkTblRec = acBlkTbl.Add(acBlkTblRec);
                acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

                // Add an entity to a block definition
                Circle ptCircle = new Circle
                {
                    Radius = 0.5, // div 2
                    Normal = new Vector3d(0, 0, 1),
                    Center = new Point3d(0, 0, 0)
                };
                // Layer 0 with ByBlock color, linetype and lineweight makes the circle draw with
                // the properties of each reference that shows it; radius 0.5 gives a unit diameter
                // that the reference scale then enlarges.
                acBlkTblRec.AppendEntity(ptCircle);
                ptCircle.Layer = "0";
                ptCircle.ColorIndex = 0; // ByBlock
                ptCircle.Linetype = "ByBlock";
                ptCircle.LinetypeScale = 1;
                ptCircle.LineWeight = LineWeight.ByBlock;

                // Four attribute definitions follow: ID up and to the right, code below it,
                // station to the left and type below the station. Only ID starts visible; code and
                // station visibility is reset per reference by
                // CoordEx_SetBlockRefAttribRefsValues.
                AttributeDefinition acAttDef;

                // CoordEx point ID attribute
                acAttDef = new AttributeDefinition(new Point3d(0.7, 0.7, 0), "", MyCommands.CoordExSettings.IDTag, "", TxtStyleID);
                // Position (0.7, 0.7) lies just outside the 0.5 radius, up and right of the
                // insertion point, and height 2 makes the ID the largest text.
                acBlkTblRec.AppendEntity(acAttDef);
                acAttDef.Layer = "0";
                acAttDef.ColorIndex = 0; // ByBlock
                acAttDef.Linetype = "ByBlock";
                acAttDef.LinetypeScale = 1;
                acAttDef.LineWeight = LineWeight.ByBlock;
                acAttDef.Annotative = AnnotativeStates.True;
                acAttDef.Justify = AttachmentPoint.BaseLeft;
                acAttDef.Height = 2.0;
                acAttDef.Rotation = 0; // angle in radians
                acAttDef.WidthFactor = 0.8;
                acAttDef.Oblique = 0; // angle in radians
                acAttDef.Preset = true; // like inner block
                acAttDef.Invisible = false;
                acAttDef.Constant = false;
                acAttDef.Verifiable = false;
                acAttDef.LockPositionInBlock = false;
                // The circle is registered here together with the first attribute; both were
                // already appended to the block record above.
                acTrans.AddNewlyCreatedDBObject(ptCircle, true);
                acTrans.AddNewlyCreatedDBObject(acAttDef, true);

                // AttributeDefinition Code attribute
                acAttDef = new AttributeDefinition(new Point3d(0.7, -1.5, 0), "", MyCommands.CoordExSettings.CodeTag, "", TxtStyleID);
                // Placed at (0.7, -1.5), below the ID, in smaller 1.5-high text and hidden by
                // default.
                acBlkTblRec.AppendEntity(acAttDef);
                acAttDef.Layer = "0";
                acAttDef.ColorIndex = 0; // ByBlock
                acAttDef.Linetype = "ByBlock";
                acAttDef.LinetypeScale = 1;
                acAttDef.LineWeight = LineWeight.ByBlock;
                acAttDef.Annotative = AnnotativeStates.True;
                acAttDef.Justify = AttachmentPoint.BaseLeft;
                acAttDef.Height = 1.5;
                acAttDef.Rotation = 0; // angle in radians
                acAttDef.WidthFactor = 0.8;
                acAttDef.Oblique = 0; // angle in radians
                acAttDef.Preset = true; // like inner block
                acAttDef.Invisible = true; // hidden block
                acAttDef.Constant = false;
                acAttDef.Verifiable = false;
                acAttDef.LockPositionInBlock = false;
                acTrans.AddNewlyCreatedDBObject(acAttDef, true);

                // AttributeDefinition StationOnAxis attribute
                acAttDef = new AttributeDefinition(new Point3d(-0.7, 0, 0), "", MyCommands.CoordExSettings.StationOnAxisTag, "", TxtStyleID);
                // The station sits left of the circle and extends leftward from its anchor.
                acBlkTblRec.AppendEntity(acAttDef);
                acAttDef.Layer = "0";
                acAttDef.ColorIndex = 0; // ByBlock
                acAttDef.Linetype = "ByBlock";
                acAttDef.LinetypeScale = 1;
                acAttDef.LineWeight = LineWeight.ByBlock;
                acAttDef.Annotative = AnnotativeStates.True;
                // With a justification other than BaseLeft the text is anchored at AlignmentPoint,
                // so it is set to the same point as the position; BaseRight makes the text end at
                // x = -0.7.
                acAttDef.Justify = AttachmentPoint.BaseRight;
                acAttDef.AlignmentPoint = new Point3d(-0.7, 0, 0);
                acAttDef.Height = 1.5;
                acAttDef.Rotation = 0; // angle in radians
                acAttDef.WidthFactor = 0.8;
                acAttDef.Oblique = 0; // angle in radians
                acAttDef.Preset = true; // like inner block
                acAttDef.Invisible = true; // hidden block
                acAttDef.Constant = false;
                acAttDef.Verifiable = false;
                acAttDef.LockPositionInBlock = false;
                acTrans.AddNewlyCreatedDBObject(acAttDef, true);
                // AttributeDefinition TYPE attribute
                acAttDef = new AttributeDefinition(new Point3d(-0.7, -2, 0), "", "TYPE", "", TxtStyleID);
                // The type tag is the literal TYPE rather than a settings value, and the attribute
                // update and table header code match that same literal.
                acBlkTblRec.AppendEntity(acAttDef);
                acAttDef.Layer = "0";
                acAttDef.ColorIndex = 0; // ByBlock
                acAttDef.Linetype = "ByBlock";
                acAttDef.LinetypeScale = 1;
                acAttDef.LineWeight = LineWeight.ByBlock;
                acAttDef.Annotative = AnnotativeStates.True;
                acAttDef.Justify = AttachmentPoint.BaseRight;
                acAttDef.AlignmentPoint = new Point3d(-0.7, -2, 0);
                acAttDef.Height = 1.0;
                acAttDef.Rotation = 0; // angle in radians
                acAttDef.WidthFactor = 0.8;
                acAttDef.Oblique = 0; // angle in radians
                acAttDef.Preset = true; // like inner block
                acAttDef.Invisible = true; // hidden block
                acAttDef.Constant = false;
                acAttDef.Verifiable = false;
                acAttDef.LockPositionInBlock = false;
                acTrans.AddNewlyCreatedDBObject(acAttDef, true);

            }

        }
        /// <summary>
        /// Returns the id of the table style named by the settings, creating it if missing.
        /// Formatting is applied only at creation, so an existing style keeps its old text height
        /// and margins even after TableTextHeight changes.
        /// </summary>
        public static ObjectId CoordEx_SetTableStyle(this Database db, Transaction acTrans)
        {
            ObjectId TblStyleID = ObjectId.Null;
            // Opened for write up front because SetAt may add the new style to it.
            DBDictionary acTblStyleDict = (DBDictionary)acTrans.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite);
            double txtHeightConst = MyCommands.CoordExSettings.TableTextHeight;
            // Margins are a third of the text height on each side, e.g. a height of 3 gives
            // margins of 1.
            var cellMargin = txtHeightConst / 3;
            ObjectId TxtStyleID = db.CoordEx_SetTextStyle(acTrans);

            if (acTblStyleDict.Contains(MyCommands.CoordExSettings.TableStyleName) == false)
            {
                // Create the table style.
                TableStyle acTblStyle = new TableStyle();

                // Apply formatting properties for all cells in data row.
                acTblStyle.SetMargin(CellMargins.Left, cellMargin, "_DATA");
                acTblStyle.SetMargin(CellMargins.Right, cellMargin, "_DATA");
                acTblStyle.SetMargin(CellMargins.Top, cellMargin, "_DATA");
                acTblStyle.SetMargin(CellMargins.Bottom, cellMargin, "_DATA");
                // Data, header and title rows get the same margins, string data type, centred
                // alignment, text style and height; only the cell style name or row type differs
                // between the three groups.
                acTblStyle.SetDataType(DataType.String, UnitType.Distance, RowType.DataRow);
                acTblStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                acTblStyle.SetTextStyle(TxtStyleID, (int)RowType.DataRow);
                acTblStyle.SetTextHeight(txtHeightConst, (int)RowType.DataRow);

                // Apply formatting properties for all cells in header row.
                acTblStyle.SetMargin(CellMargins.Left, cellMargin, "_HEADER");
                acTblStyle.SetMargin(CellMargins.Right, cellMargin, "_HEADER");
                acTblStyle.SetMargin(CellMargins.Top, cellMargin, "_HEADER");
                acTblStyle.SetMargin(CellMargins.Bottom, cellMargin, "_HEADER");
                acTblStyle.SetDataType(DataType.String, UnitType.Distance, RowType.HeaderRow);
                acTblStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
                acTblStyle.SetTextStyle(TxtStyleID, (int)RowType.HeaderRow);
                acTblStyle.SetTextHeight(txtHeightConst, (int)RowType.HeaderRow);

                // Apply formatting properties for all cells in title row.
                acTblStyle.SetMargin(CellMargins.Left, cellMargin, "_TITLE");
                acTblStyle.SetMargin(CellMargins.Right, cellMargin, "_TITLE");
                acTblStyle.SetMargin(CellMargins.Top, cellMargin, "_TITLE");
                acTblStyle.SetMargin(CellMargins.Bottom, cellMargin, "_TITLE");
                acTblStyle.SetDataType(DataType.String, UnitType.Distance, RowType.TitleRow);
                acTblStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.TitleRow);
                acTblStyle.SetTextStyle(TxtStyleID, (int)RowType.TitleRow);
                acTblStyle.SetTextHeight(txtHeightConst, (int)RowType.TitleRow);

                // Add the new table style.
                TblStyleID = acTblStyleDict.SetAt(MyCommands.CoordExSettings.TableStyleName, acTblStyle);
                // SetAt stores the style under its name and returns its id; the style is then
                // registered with the transaction.
                acTrans.AddNewlyCreatedDBObject(acTblStyle, true);
            }
            else // set existing
            {
                // GetAt returns the id of the style already stored under that name.
                TblStyleID = acTblStyleDict.GetAt(MyCommands.CoordExSettings.TableStyleName);
            }


            acTblStyleDict.Dispose();
            return TblStyleID;
        }
        /// <summary>
        /// Prepares the drawing before points are placed: block definition and text style,
        /// snapping, the point layer and linetype, and the current entity properties.
        /// </summary>
        public static void CoordEx_SetEnvironment(this Database db, Transaction acTrans)
        {
            // Block definitions AND TextStyles
            db.CoordEx_SetBlockDef(acTrans);

            db.SetSnap(1, false);

            db.SetLayer(acTrans, MyCommands.CoordExSettings.Layer, 7, "continuous", -3, "Coordinate Extractor points layer", true, false); // Continuous

            db.SetLinetype(acTrans, "ByLayer", true);

            db.Celweight = LineWeight.ByLayer;
            // Color index 256 is ByLayer in the ACI scheme, matching the ByLayer lineweight,
            // linetype and transparency so new entities follow their layer.
            db.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, 256);
            db.Celtscale = 1.0;
            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);

            db.Elevation = 0;
        }

        /// <summary>
        /// Places one point marker in CurSpace at Position, then fills its attributes. BlockDef
        /// should be the definition built by CoordEx_SetBlockDef, since the value step matches its
        /// tags.
        /// </summary>
        public static void CoordEx_InsertBlockReference(this Database db, Transaction acTrans, BlockTableRecord CurSpace, BlockTableRecord BlockDef, Point3d Position,
                                             string ID, string CODE, string STATION, string TYPE)
        {
            // Create reference within Model space and set its properties
            BlockReference acBlkRef = new BlockReference(Position, BlockDef.ObjectId);
            // A single value gives the same factor on x, y and z; e.g. a scale of 2 draws the
            // 0.5-radius circle with radius 1.
            acBlkRef.ScaleFactors = new Scale3d(MyCommands.CoordExSettings.Scale);
            // SetDatabaseDefaults takes the database's current properties, such as those set by
            // CoordEx_SetEnvironment.
            acBlkRef.SetDatabaseDefaults();
            // The reference is appended to the space and registered before any attributes are
            // added, so the attribute step works on an object already in the database.
            CurSpace.AppendEntity(acBlkRef);
            acTrans.AddNewlyCreatedDBObject(acBlkRef, true);

            // Copy AttributesDef from BlockDef to the new BlockRef as attributes
            acBlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, BlockDef);

            // Update values of the inserted block
            acBlkRef.CoordEx_SetBlockRefAttribRefsValues(acTrans, ID, CODE, STATION, TYPE);
        }
        // Update values of BlockRef having AttributeReferences from BlockDef definition
        public static void CoordEx_SetBlockRefAttribRefsValues(this BlockReference b, Transaction acTrans, string ID, string CODE, string STATION, string TYPE)
        {
            // for each attribute in block (all instanced ones)
            foreach (ObjectId attId in b.AttributeCollection)
            {
                // Each attribute is opened for read and upgraded only when its text or visibility
                // has to change, so unchanged attributes are not modified.
                AttributeReference att = (AttributeReference)acTrans.GetObject(attId, OpenMode.ForRead);
                string tag = att.Tag;
                // check if attribute matches any of attribute definitions
                if (tag == MyCommands.CoordExSettings.IDTag && att.TextString != ID)
                {
                    // update existing values
                    att.UpgradeOpen();
                    att.TextString = ID;
                    // continue skips the remaining tag checks once an attribute has been updated.
                    continue;
                }
                // Invisible equal to CodeVisible means the visibility is the opposite of the
                // setting; e.g. with CodeVisible true, a code attribute that is still hidden is
                // rewritten and shown.
                if (tag == MyCommands.CoordExSettings.CodeTag)
                {
                    // update existing values
                    if (att.TextString != CODE || att.Invisible == MyCommands.CoordExSettings.CodeVisible)
                    {
                        att.UpgradeOpen();
                        att.TextString = CODE;
                        att.Invisible = !MyCommands.CoordExSettings.CodeVisible;
                        continue;
                    }
                }
                // The station follows the same rule, driven by StationOnAxisVisible.
                if (tag == MyCommands.CoordExSettings.StationOnAxisTag)
                {
                    // update existing values
                    if (att.TextString != STATION || att.Invisible == MyCommands.CoordExSettings.StationOnAxisVisible)
                    {
                        att.UpgradeOpen();
                        att.TextString = STATION;
                        att.Invisible = !MyCommands.CoordExSettings.StationOnAxisVisible;
                        continue;
                    }
                }
                // Type only has its text kept in sync; its visibility stays as it was defined.
                if (tag == "TYPE" && att.TextString != TYPE)
                {
                    // update existing values
                    att.UpgradeOpen();
                    att.TextString = TYPE;
                }
            }
        }

        /// <summary>
        /// Collects the ids of every entity in CurSpace that references the point block on the
        /// point layer; both names are compared with exact, case-sensitive string equality.
        /// </summary>
        public static ObjectIdCollection CoordEx_GetBlkRefIDs(this BlockTableRecord CurSpace, Transaction acTrans)
        {
            ObjectIdCollection result = new ObjectIdCollection();
            string blockName = MyCommands.CoordExSettings.BlockName;
            string layerName = MyCommands.CoordExSettings.Layer;
            foreach (ObjectId objId in CurSpace)
            {
                // The DXF class name is read from the id before opening, so only block references
                // are opened.
                if (objId.ObjectClass.DxfName == "INSERT")
                {
                    BlockReference blkRef = (BlockReference)acTrans.GetObject(objId, OpenMode.ForRead);
                    if (blkRef.Name == blockName && blkRef.Layer == layerName)
                    {
                        result.Add(objId);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps polyline vertex indices to point references that sit on those vertices, searching
        /// the space that owns the polyline.
        /// </summary>
        public static Dictionary<int, BlockReference> CoordEx_GetExistingBlkRefsOnPolylineVertex(this Polyline p, Transaction acTrans)
        {
            Dictionary<int, BlockReference> result = new Dictionary<int, BlockReference>();
            BlockTableRecord CurSpace = (BlockTableRecord)acTrans.GetObject(p.OwnerId, OpenMode.ForRead);
            string blockName = MyCommands.CoordExSettings.BlockName;
            string layerName = MyCommands.CoordExSettings.Layer;
            double tol = 0.0001;
            foreach (ObjectId objId in CurSpace)
            {
                if (objId.ObjectClass.DxfName == "INSERT")
                {
                    BlockReference blkRef = (BlockReference)acTrans.GetObject(objId, OpenMode.ForRead);
                    if (blkRef.Name == blockName && blkRef.Layer == layerName)
                    {
                        // A reference counts as on the polyline when its position is within tol
                        // (0.0001) of the nearest point on the unextended polyline.
                        Point3d closestPointOnLine = p.GetClosestPointTo(blkRef.Position, false);
                        double distanceToReferencePoint = closestPointOnLine.DistanceTo(blkRef.Position);
                        if (distanceToReferencePoint < tol)
                        {
                            // Truncating the parameter gives the start vertex of the segment the
                            // point lies on; it is kept only if that vertex is itself within tol,
                            // e.g. parameter 3.0 gives vertex 3 and passes, while 3.5 is
                            // mid-segment and is dropped.
                            double param = p.GetParameterAtPoint(closestPointOnLine);
                            int vertexIndex = (int)param;
                            Point3d vertex = p.GetPoint3dAt(vertexIndex);
                            // Each vertex index is a dictionary key, so a second matching
                            // reference on the same vertex makes Add throw ArgumentException.
                            if (vertex.DistanceTo(closestPointOnLine) < tol)
                                result.Add(vertexIndex, blkRef);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the title merge, block headers and column headers into rows 0 to 2. Columns are
        /// handled as repeating blocks of DataColumnsType.Length, each filled from DataColumnsType
        /// and DataColumnsWidth at the same index, so DataColumnsWidth needs at least as many
        /// entries.
        /// </summary>
        public static void CoordEx_SetTableHeaderColumns(this Table tbl, string[] DataColumnsType, int[] DataColumnsWidth)
        {
            int itemCount = DataColumnsType.Length;
            int colCount = tbl.Columns.Count;
            // Merge the 1st row to add title
            CellRange range_1st = CellRange.Create(tbl, 0, 0, 0, colCount - 1);
            // Row 0 becomes one merged cell across all columns for the title; no title text is
            // written here.
            tbl.MergeCells(range_1st);
            // Only whole blocks are laid out: with 3 types and 7 columns, blocks start at 0 and 3
            // and column 6 gets no headers. The loop advances by the type count, so the type array
            // must not be empty.
            for (int offsetCol = 0; itemCount + offsetCol <= colCount; offsetCol += itemCount)
            {
                // Merge the 2nd row to add header
                CellRange range_2nd = CellRange.Create(tbl, 1, offsetCol, 1, offsetCol + itemCount - 1);
                // Row 1 of each block is merged into one cell that holds TableHeader.
                tbl.MergeCells(range_2nd);
                // Add values and set column width
                tbl.Cells[1, offsetCol].TextString = MyCommands.CoordExSettings.TableHeader;
                for (int colIndex = 0; colIndex <= itemCount - 1; colIndex++)
                {
                    // iCol is the table column while colIndex selects the width and type, so every
                    // block repeats the same widths and headers.
                    int iCol = colIndex + (offsetCol);
                    // Set column width
                    tbl.Columns[iCol].Width = DataColumnsWidth[colIndex];
                    // Set header values
                    switch (DataColumnsType[colIndex])
                    {
                        case "ID":
                            tbl.Cells[2, iCol].TextString = MyCommands.CoordExSettings.TableHeaderID;
                            break;
                        case "X":
                            tbl.Cells[2, iCol].TextString = MyCommands.CoordExSettings.TableHeaderX;
                            break;
                        case "Y":
                            tbl.Cells[2, iCol].TextString = MyCommands.CoordExSettings.TableHeaderY;
                            break;
                        case "Z":
                            tbl.Cells[2, iCol].TextString = MyCommands.CoordExSettings.TableHeaderZ;
                            break;
                        case "S":
                            tbl.Cells[2, iCol].TextString = MyCommands.CoordExSettings.TableHeaderS;
                            break;
                        case "C":
                            tbl.Cells[2, iCol].TextString = MyCommands.CoordExSettings.TableHeaderC;
                            break;
                        case "T":
                            tbl.Cells[2, iCol].TextString = "TYPE";
                            break;
                        // Unknown type codes leave the header cell as it was.
                        default:
                            break;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Writes one point per row from row 3, under the headers from
        /// CoordEx_SetTableHeaderColumns, filling a column block top to bottom before moving to the
        /// next block.
        /// </summary>
        public static void CoordEx_FillTable(this Table tbl, System.Collections.Generic.List<CoordExPoint_StringNumber> CoordExPointColl, string[] DataColumnsType, int DigitsAfterDecimal)
        {
            int itemsCount = DataColumnsType.Length;
            // Only the first character of TableDecimalSymbol is used, so it must be non-empty.
            string txtDecimal = MyCommands.CoordExSettings.TableDecimalSymbol;
            int c_offset = 0;
            int r_offset = 3; // 1 title + 2 headers
            int r_max = tbl.Rows.Count - 1;
            foreach (CoordExPoint_StringNumber pt in CoordExPointColl)
            {
                string Nr, sX, sY, sZ, sSTATION, sCODE, sTYPE;
                Nr = pt.Number;
                // Coordinates are formatted with the requested decimals and each '.' in the result
                // becomes the decimal symbol; the station string gets the same replacement.
                sX = pt.Position.X.AsString(DigitsAfterDecimal).Replace('.', txtDecimal[0]);
                sY = pt.Position.Y.AsString(DigitsAfterDecimal).Replace('.', txtDecimal[0]);
                sZ = pt.Position.Z.AsString(DigitsAfterDecimal).Replace('.', txtDecimal[0]);
                sSTATION = pt.Station.Replace('.', txtDecimal[0]);
                sCODE = pt.Code;
                sTYPE = pt.Type;
                // Once no full block of columns remains, the remaining points are skipped silently.
                if (c_offset + itemsCount <= tbl.Columns.Count)
                {
                    for (int i = 0; i < itemsCount; i++)   // Collumns
                    {
                        switch (DataColumnsType[i])
                        {
                            case "ID":
                                tbl.Cells[r_offset, c_offset + i].TextString = Nr;
                                break;
                            case "X":
                                tbl.Cells[r_offset, c_offset + i].TextString = sX;
                                break;
                            case "Y":
                                tbl.Cells[r_offset, c_offset + i].TextString = sY;
                                break;
                            case "Z":
                                tbl.Cells[r_offset, c_offset + i].TextString = sZ;
                                break;
                            case "S":
                                tbl.Cells[r_offset, c_offset + i].TextString = sSTATION;
                                break;
                            case "C":
                                tbl.Cells[r_offset, c_offset + i].TextString = sCODE;
                                break;
                            case "T":
                                tbl.Cells[r_offset, c_offset + i].TextString = sTYPE;
                                break;
                            default:
                                break;
                        }
                    }
                    // r_max is the last row index, e.g. with 10 rows, rows 3 to 9 hold 7 points
                    // per block, and after the point on row 9 the next point goes to row 3 of the
                    // next block.
                    if (r_offset < r_max)
                    {
                        ++r_offset;
                    }
                    else
                    {
                        c_offset += itemsCount;
                        r_offset = 3;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Splits txt around its last run of digits and returns that run as a number, with the text
        /// before it in prefix and the text after it in sufix, e.g. P12a gives 12, P and a.
        /// </summary>
        public static int GetStartNumbering(this string txt, out string prefix, out string sufix)
        {
            int output;

            int txt_lenght = txt.Length - 1;
            bool found_nr = false;
            int iPrefix = 0;
            int iSufix = 0;


            // Scans from the end for the last digit; with NumberStyles.None a single character
            // parses only if it is 0 to 9.
            for (iSufix = txt_lenght; iSufix > -1; iSufix--)
            {
                if (int.TryParse(txt.Substring(iSufix, 1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int adder) == true)
                {
                    found_nr = true;
                    if (iSufix > 0)
                    {
                        // Walks left from that digit to the first non-digit, then steps iPrefix
                        // one place right, onto the first digit of the run.
                        for (iPrefix = iSufix - 1; iPrefix > -1; iPrefix--)
                        {
                            if (int.TryParse(txt.Substring(iPrefix, 1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int adder2) == false)
                            {
                                iPrefix += 1;
                                break;
                            }
                        }
                        // When the run reaches the start of txt the loop ends at -1 without a
                        // break, so it is reset to 0; e.g. 123 gives iPrefix 0 and iSufix 2.
                        if (iPrefix < 0)
                        {
                            iPrefix = 0;
                        }
                    }
                    else
                    {
                        // The last digit is at index 0, so the run is that single character.
                        iPrefix = iSufix;
                    }
                    break;
                }
            }
            if (found_nr == true)
            {
                // The run spans iPrefix to iSufix inclusive; int.Parse throws OverflowException
                // when the digits exceed the int range.
                output = int.Parse(txt.Substring(iPrefix, iSufix - iPrefix + 1));
                // PREFIX
                prefix = txt.Substring(0, iPrefix);
                // SUFIX
                if (iSufix < txt_lenght)
                {
                    // The suffix runs from just after the run to the last character, e.g. P12a has
                    // iSufix 2 and a suffix of length 1.
                    sufix = txt.Substring(iSufix + 1, txt_lenght - iSufix);
                }
                else
                {
                    sufix = "";
                }
            }
            else
            {
                // Without any digit, numbering starts at 1 and the whole text is the prefix; an
                // empty string also ends here with an empty prefix.
                output = 1;
                prefix = txt;
                sufix = "";
            }
            return output;
        }

        /// <summary>
        /// Splits the AsString text at '.', turns the integer part into station form and appends
        /// the decimal symbol and fractional digits; e.g. if AsString gives 1234.567, the result is
        /// 12+34, the symbol, then 567.
        /// </summary>
        public static string GetStationNumber(this double d, int DigitsAfterDecimal)
        {
            string output = "";
            string str = d.AsString(DigitsAfterDecimal);
            string[] str_separated = str.Split('.');
            int integerPart = str_separated[0].ToMyInteger(out bool ok);
            output = integerPart.GetStationNumber();
            // With no '.' in the text, only the integer station is returned.
            if (str_separated.Length > 1)
            {
                output = $"{output}{MyCommands.CoordExSettings.TableDecimalSymbol}{str_separated[1]}";
            }

            return output;
        }
        /// <summary>
        /// Inserts a plus sign before the last two digits: 1234 gives 12+34 and 100 gives 1+00,
        /// while two digits or fewer get a 0+ prefix without padding, so 7 gives 0+7.
        /// </summary>
        public static string GetStationNumber(this int i)
        {
            string str = i.ToString();
            int str_length = str.Length;
            if (str_length <= 2)
            {
                str = "0" + $"+" + str;
            }
            else
            {
                string Left = str.Substring(str_length - 2, 2);
                string Right = str.Substring(0, str_length - 2) + $"+";
                str = Right + Left;
            }
            return str;
        }

        /// <summary>
        /// Left-pads with zeros to 16 characters; text already 16 or longer comes back unchanged.
        /// </summary>
        public static string ToGSI16format(this string txt)
        {
            return txt.PadLeft(16, '0');
        }

        public static string ToGSI16format(this double d, int DigitsAfterDecimal)
        {
            // Rounds to the given decimals (midpoints to even by Math.Round's default), scales by
            // 1000, formats with no decimals and pads; e.g. 12.3456 with 3 digits rounds to
            // 12.346, scales to about 12346, and pads to 0000000000012346 if AsString(0) gives
            // 12346.
            return (Math.Round(d, DigitsAfterDecimal) * 1000).AsString(0).ToGSI16format();
        }

    }
}
