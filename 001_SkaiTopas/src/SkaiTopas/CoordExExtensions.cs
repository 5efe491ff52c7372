/*
 * Extension methods that prepare an AutoCAD drawing for coordinate point extraction and then
 * place, find and tabulate the points. The setup path runs CoordEx_SetEnvironment, then
 * CoordEx_SetBlockDef, then CoordEx_SetTextStyle, so the text style exists before the block's
 * attribute definitions use it; CoordEx_SetTableStyle reuses the same text style. Inserted
 * references get their attribute values from CoordEx_SetBlockRefAttribRefsValues, and lookups find
 * references by the block name and layer read from MyCommands.CoordExSettings, which also supplies
 * tags, heights, scale, decimal symbol and header texts. Tables are meant to get their header rows
 * from CoordEx_SetTableHeaderColumns before CoordEx_FillTable writes data from row 3 down. Every
 * database method works inside a transaction the caller opens and commits.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using _acApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    /// <summary>
    /// One extracted point as the table filler reads it: the position holds the coordinates, and
    /// the other four values are text copied into cells as they are, except that Station has '.'
    /// replaced by the table's decimal symbol.
    /// </summary>
    public class CoordExPoint_StringNumber
    {
        public CoordExPoint_StringNumber(string number, Point3d position, string code, string type, string station)
        {
            Number = number;
            Position = position;
            Code = code;
            Type = type;
            Station = station;
        }

        public string Number { get; set; }
        public Point3d Position { get; set; }
        public string Code { get; set; }
        public string Type { get; set; }
        public string Station { get; set; }
    }

    public static class CoordExExtensions
    {
        /// <summary>
        /// Returns the id of the text style named CoordEx_TimesNewRoman and creates it first if it
        /// is missing, so repeated calls reuse one record. An existing style is returned unchanged,
        /// even if its font or width differs from the values set here.
        /// </summary>
        public static ObjectId CoordEx_SetTextStyle(this Database db, Transaction acTrans)
        {
            TextStyleTable acTSt = (TextStyleTable)acTrans.GetObject(db.TextStyleTableId, OpenMode.ForRead);
            if (!acTSt.Has(@"CoordEx_TimesNewRoman"))
            {
                TextStyleTableRecord trec = new TextStyleTableRecord();
                trec.Name = @"CoordEx_TimesNewRoman";
                // A text size of 0 leaves height unfixed, so each attribute or cell can use its
                // own height.
                trec.TextSize = 0.0;
                trec.XScale = 0.8;
                string fontfile = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + @"\times.ttf";
                // The font path is set only when times.ttf is found in the system Fonts folder;
                // otherwise the new style keeps the record's default font.
                if (File.Exists(fontfile)) trec.FileName = fontfile;
                // The table was opened ForRead and is upgraded only when a record is actually
                // added.
                acTSt.UpgradeOpen();
                acTSt.Add(trec);
                acTrans.AddNewlyCreatedDBObject(trec, true);
            }
            ObjectId id = acTSt[@"CoordEx_TimesNewRoman"];
            return id;
        }

        /// <summary>
        /// Creates the point block definition only when no block with the configured name exists.
        /// An existing definition is left untouched, so a later change to the tag settings does not
        /// reach blocks that are already defined.
        /// </summary>
        public static void CoordEx_SetBlockDef(this Database db, Transaction acTrans)
        {
            BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            ObjectId TStyleId = db.CoordEx_SetTextStyle(acTrans);
            if (!acBlkTbl.Has(MyCommands.CoordExSettings.BlockName))
            {
                BlockTableRecord btr = new BlockTableRecord();
                btr.Name = MyCommands.CoordExSettings.BlockName;
                acBlkTbl.UpgradeOpen();
                ObjectId btrId = acBlkTbl.Add(btr);
                acTrans.AddNewlyCreatedDBObject(btr, true);

                // The marker is a 0.5 radius circle at the block origin, so the insertion point of
                // each reference is the point itself.
                Circle c = new Circle();
                c.Radius = 0.5;
                c.Normal = new Vector3d(0.0, 0.0, 1.0);
                c.Center = new Point3d(0.0, 0.0, 0.0);
                btr.AppendEntity(c);
                // Layer "0" with ACI colour 0 (ByBlock) and ByBlock linetype and lineweight let
                // each reference take its look from the layer and properties it is inserted with.
                c.Layer="0";
                c.ColorIndex = 0;
                c.Linetype = "ByBlock";
                c.LinetypeScale = 1;
                c.LineWeight = LineWeight.ByBlock;

                // First attribute: the point number, up and to the right of the circle, height 2.0
                // and visible. Left-justified text needs only its position point.
                AttributeDefinition adep = new AttributeDefinition(new Point3d(0.7, 0.7, 0.0), "", MyCommands.CoordExSettings.IDTag, "", TStyleId);
                btr.AppendEntity(adep);
                adep.Layer = "0";
                adep.ColorIndex = 0;
                adep.Linetype = "ByBlock";
                adep.LinetypeScale = 1;
                adep.LineWeight = LineWeight.ByBlock;
                adep.Annotative = AnnotativeStates.True;
                adep.Justify = AttachmentPoint.BaseLeft;
                adep.Height = 2.0;
                adep.Rotation = 0;
                adep.WidthFactor = 0.8;
                adep.Oblique = 0;
                // Preset attributes take their default value on insertion without prompting; the
                // values are written afterwards by CoordEx_SetBlockRefAttribRefsValues.
                adep.Preset = true;
                adep.Invisible = false;
                adep.Constant = false;
                adep.Verifiable = false;
                adep.LockPositionInBlock = false;

                // The circle and the first attribute were appended first and are only now
                // registered with the transaction; both steps are needed for them to be saved.
                acTrans.AddNewlyCreatedDBObject(c, true);
                acTrans.AddNewlyCreatedDBObject(adep, true);

                // Second attribute: the code, below right of the circle at height 1.5. It is
                // hidden by default, and visibility is later switched per reference from the
                // CodeVisible setting.
                adep = new AttributeDefinition(new Point3d(0.7, -1.5, 0.0), "", MyCommands.CoordExSettings.CodeTag, "", TStyleId);
                btr.AppendEntity(adep);
                adep.Layer = "0";
                adep.ColorIndex = 0;
                adep.Linetype = "ByBlock";
                adep.LinetypeScale = 1;
                adep.LineWeight = LineWeight.ByBlock;
                adep.Annotative = AnnotativeStates.True;
                adep.Justify = AttachmentPoint.BaseLeft;
                adep.Height = 1.5;
                adep.Rotation = 0;
                adep.WidthFactor = 0.8;
                adep.Oblique = 0;
                adep.Preset = true;
                adep.Invisible = true;
                adep.Constant = false;
                adep.Verifiable = false;
                adep.LockPositionInBlock = false;
                acTrans.AddNewlyCreatedDBObject(adep, true);

                // Third attribute: the station, right-justified so its text ends 0.7 left of the
                // centre. Right justification anchors on AlignmentPoint, which is therefore set to
                // the same point.
                adep = new AttributeDefinition(new Point3d(-0.7, 0.0, 0.0), "", MyCommands.CoordExSettings.StationOnAxisTag, "", TStyleId);
                btr.AppendEntity(adep);
                adep.Layer = "0";
                adep.ColorIndex = 0;
                adep.Linetype = "ByBlock";
                adep.LinetypeScale = 1;
                adep.LineWeight = LineWeight.ByBlock;
                adep.Annotative = AnnotativeStates.True;
                adep.Justify = AttachmentPoint.BaseRight;
                adep.AlignmentPoint = new Point3d(-0.7, 0.0, 0.0);
                adep.Height = 1.5;
                adep.Rotation = 0;
                adep.WidthFactor = 0.8;
                adep.Oblique = 0;
                adep.Preset = true;
                adep.Invisible = true;
                adep.Constant = false;
                adep.Verifiable = false;
                adep.LockPositionInBlock = false;
                acTrans.AddNewlyCreatedDBObject(adep, true);

                // Fourth attribute, tagged with the literal "TYPE" rather than a setting, smallest
                // at height 1.0 and hidden, right-justified below left. The attribute filler and
                // the header code use the same literal.
                adep = new AttributeDefinition(new Point3d(-0.7, -2.0, 0.0), "", "TYPE", "", TStyleId);
                btr.AppendEntity(adep);
                adep.Layer = "0";
                adep.ColorIndex = 0;
                adep.Linetype = "ByBlock";
                adep.LinetypeScale = 1;
                adep.LineWeight = LineWeight.ByBlock;
                adep.Annotative = AnnotativeStates.True;
                adep.Justify = AttachmentPoint.BaseRight;
                adep.AlignmentPoint = new Point3d(-0.7, -2.0, 0.0);
                adep.Height = 1.0;
                adep.Rotation = 0;
                adep.WidthFactor = 0.8;
                adep.Oblique = 0;
                adep.Preset = true;
                adep.Invisible = true;
                adep.Constant = false;
                adep.Verifiable = false;
                adep.LockPositionInBlock = false;
                acTrans.AddNewlyCreatedDBObject(adep, true);
            }
        }

        /// <summary>
        /// Returns the id of the configured table style, creating it when the style dictionary
        /// lacks that name. Cell margins are a third of the configured text height; with a height
        /// of 3.0 each margin is 1.0. An existing style is returned as is, so later changes to the
        /// text height setting do not reach it.
        /// </summary>
        public static ObjectId CoordEx_SetTableStyle(this Database db, Transaction acTrans)
        {
            ObjectId ID = ObjectId.Null;
            // Opened ForWrite because SetAt may add a new entry.
            DBDictionary TSD = (DBDictionary)acTrans.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite);
            double hgtTXT = MyCommands.CoordExSettings.TableTextHeight;
            double MinMargin = hgtTXT / 3.0;
            ObjectId tstyleId = db.CoordEx_SetTextStyle(acTrans);
            if (!TSD.Contains(MyCommands.CoordExSettings.TableStyleName))
            {
                TableStyle TS = new TableStyle();
                // Data, header and title rows get the same margins, string data type, centred
                // alignment, text style and height, so every row of the table looks alike.
                TS.SetMargin(CellMargins.Bottom, MinMargin, "_DATA");
                TS.SetMargin(CellMargins.Left, MinMargin, "_DATA");
                TS.SetMargin(CellMargins.Right, MinMargin, "_DATA");
                TS.SetMargin(CellMargins.Top, MinMargin, "_DATA");
                TS.SetDataType(DataType.CharString, UnitType.Distance, RowType.DataRow);
                TS.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                TS.SetTextStyle(tstyleId, (int)RowType.DataRow);
                TS.SetTextHeight(hgtTXT, (int)RowType.DataRow);

                TS.SetMargin(CellMargins.Bottom, MinMargin, "_HEADER");
                TS.SetMargin(CellMargins.Left, MinMargin, "_HEADER");
                TS.SetMargin(CellMargins.Right, MinMargin, "_HEADER");
                TS.SetMargin(CellMargins.Top, MinMargin, "_HEADER");
                TS.SetDataType(DataType.CharString, UnitType.Distance, RowType.HeaderRow);
                TS.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
                TS.SetTextStyle(tstyleId, (int)RowType.HeaderRow);
                TS.SetTextHeight(hgtTXT, (int)RowType.HeaderRow);

                TS.SetMargin(CellMargins.Bottom, MinMargin, "_TITLE");
                TS.SetMargin(CellMargins.Left, MinMargin, "_TITLE");
                TS.SetMargin(CellMargins.Right, MinMargin, "_TITLE");
                TS.SetMargin(CellMargins.Top, MinMargin, "_TITLE");
                TS.SetDataType(DataType.CharString, UnitType.Distance, RowType.TitleRow);
                TS.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.TitleRow);
                TS.SetTextStyle(tstyleId, (int)RowType.TitleRow);
                TS.SetTextHeight(hgtTXT, (int)RowType.TitleRow);

                // SetAt adds the style under the configured name and returns its id;
                // AddNewlyCreatedDBObject then registers it with the transaction.
                ID = TSD.SetAt(MyCommands.CoordExSettings.TableStyleName, TS);
                acTrans.AddNewlyCreatedDBObject(TS, true);
            }
            else
            {
                ID = TSD.GetAt(MyCommands.CoordExSettings.TableStyleName);
            }
            TSD.Dispose();
            return ID;
        }

        /// <summary>
        /// Makes sure the block definition (and through it the text style) exists, then sets snap,
        /// the points layer and the current drawing properties that new entities inherit. Current
        /// colour is ACI 256, which means ByLayer, and elevation 0 keeps new points from taking a
        /// leftover current elevation.
        /// </summary>
        public static void CoordEx_SetEnvironment(this Database db, Transaction acTrans)
        {
            db.CoordEx_SetBlockDef(acTrans);
            db.SetSnap(1.0, false);
            db.SetLayer(acTrans, MyCommands.CoordExSettings.Layer, 7, @"continuous", -3, "Coordinate Extractor points layer", true, false);
            db.SetLinetype(acTrans, @"ByLayer", true);
            db.Celweight = LineWeight.ByLayer;
            db.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, 256);
            db.Celtscale = 1.0;
            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
            db.Elevation = 0.0;
        }

        /// <summary>
        /// Inserts one point reference at Position with a uniform scale from settings. The
        /// reference is appended to the space and registered before its attribute references are
        /// built from the definition, and the four values are written last, matched by tag.
        /// </summary>
        public static void CoordEx_InsertBlockReference(this Database db, Transaction acTrans, BlockTableRecord CurSpace, BlockTableRecord BlockDef, Point3d Position, string ID, string CODE, string STATION, string TYPE)
        {
            Point3d BlkRefPos = Position;
            BlockReference BlkRef = new BlockReference(BlkRefPos, BlockDef.ObjectId);
            BlkRef.ScaleFactors = new Scale3d(MyCommands.CoordExSettings.Scale);
            // SetDatabaseDefaults applies the database's current layer, colour, linetype and
            // similar properties, which CoordEx_SetEnvironment set beforehand.
            BlkRef.SetDatabaseDefaults();
            CurSpace.AppendEntity(BlkRef);
            acTrans.AddNewlyCreatedDBObject(BlkRef, true);
            BlkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, BlockDef);
            BlkRef.CoordEx_SetBlockRefAttribRefsValues(acTrans, ID, CODE, STATION, TYPE);
        }

        /// <summary>
        /// Writes the four values into a reference's attributes by tag. Each attribute is opened
        /// ForRead and upgraded to write only when its text or visibility must change, so unchanged
        /// references are not modified. Attributes with other tags are skipped.
        /// </summary>
        public static void CoordEx_SetBlockRefAttribRefsValues(this BlockReference b, Transaction acTrans, string ID, string CODE, string STATION, string TYPE)
        {
            ObjectIdCollection AttCol = b.AttributeCollection;
            foreach (ObjectId AttId in AttCol)
            {
                AttributeReference ar = (AttributeReference)acTrans.GetObject(AttId, OpenMode.ForRead);
                string att = ar.Tag;
                if (att == MyCommands.CoordExSettings.IDTag && ar.TextString != ID)
                {
                    ar.UpgradeOpen();
                    ar.TextString = ID;
                }
                else if (att == MyCommands.CoordExSettings.CodeTag && (ar.TextString != CODE || ar.Invisible == MyCommands.CoordExSettings.CodeVisible))
                {
                    ar.UpgradeOpen();
                    ar.TextString = CODE;
                    ar.Invisible = !MyCommands.CoordExSettings.CodeVisible;
                }
                else if (att == MyCommands.CoordExSettings.StationOnAxisTag && (ar.TextString != STATION || ar.Invisible == MyCommands.CoordExSettings.StationOnAxisVisible))
                {
                    ar.UpgradeOpen();
                    ar.TextString = STATION;
                    ar.Invisible = !MyCommands.CoordExSettings.StationOnAxisVisible;
                }
                else if (att == "TYPE" && ar.TextString != TYPE)
                {
                    ar.UpgradeOpen();
                    ar.TextString = TYPE;
                }
            }
        }

        /// <summary>
        /// Collects ids of references in the given space whose block name and layer both equal the
        /// configured values. Comparisons are ordinal and case-sensitive, and an empty space gives
        /// an empty collection.
        /// </summary>
        public static ObjectIdCollection CoordEx_GetBlkRefIDs(this BlockTableRecord CurSpace, Transaction acTrans)
        {
            ObjectIdCollection ResultIDs = new ObjectIdCollection();
            string BlkName = MyCommands.CoordExSettings.BlockName;
            string Lyrname = MyCommands.CoordExSettings.Layer;
            foreach (ObjectId id in CurSpace)
            {
                // Checking the DXF class name first avoids opening any object that is not a block
                // reference.
                if (id.ObjectClass.DxfName == "INSERT")
                {
                    BlockReference br = (BlockReference)acTrans.GetObject(id, OpenMode.ForRead);
                    if (br.Name == BlkName && br.Layer == Lyrname)
                    {
                        ResultIDs.Add(id);
                    }
                }
            }
            return ResultIDs;
        }

        /// <summary>
        /// Maps polyline vertex indices to point references of the configured block and layer that
        /// sit on those vertices within 0.0001 drawing units, searching the space that owns the
        /// polyline.
        /// </summary>
        public static Dictionary<int, BlockReference> CoordEx_GetExistingBlkRefsOnPolylineVertex(this Polyline p, Transaction acTrans)
        {
            Dictionary<int, BlockReference> dict = new Dictionary<int, BlockReference>();
            BlockTableRecord CurSpace = (BlockTableRecord)acTrans.GetObject(p.OwnerId, OpenMode.ForRead);
            string BlkName = MyCommands.CoordExSettings.BlockName;
            string Lyrname = MyCommands.CoordExSettings.Layer;
            double pres = 0.0001;
            foreach (ObjectId id in CurSpace)
            {
                if (id.ObjectClass.DxfName == "INSERT")
                {
                    BlockReference br = (BlockReference)acTrans.GetObject(id, OpenMode.ForRead);
                    if (br.Name == BlkName && br.Layer == Lyrname)
                    {
                        // With extend false the closest point is taken on the polyline itself, so
                        // references near the line's extension are not matched.
                        Point3d Closest = p.GetClosestPointTo(br.Position, false);
                        if (Closest.DistanceTo(br.Position) < pres)
                        {
                            // On a lightweight polyline the parameter at vertex k is k, so a point
                            // on vertex 3 gives about 3.0. Truncating it gives the index, and the
                            // second distance test rejects points that lie on a segment between
                            // vertices.
                            double vertexNr = p.GetParameterAtPoint(Closest);
                            int vertexNrint = (int)vertexNr;
                            Point3d vertex = p.GetPoint3dAt(vertexNrint);
                            if (vertex.DistanceTo(Closest) < pres)
                            {
                                // Dictionary.Add throws ArgumentException when a second reference
                                // maps to a vertex index already present.
                                dict.Add(vertexNrint, br);
                            }
                        }
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Lays out the three header rows. Row 0 is merged across the full width, row 1 is merged
        /// once per column group and gets the table header text, and row 2 gets one label per
        /// column from its type code. DataColumnsWidth is indexed like DataColumnsType and must be
        /// at least as long.
        /// </summary>
        public static void CoordEx_SetTableHeaderColumns(this Table tbl, string[] DataColumnsType, int[] DataColumnsWidth)
        {
            int ColumnsPerGroup = DataColumnsType.Length;
            int TotalColumns = tbl.Columns.Count;
            CellRange rng = CellRange.Create(tbl, 0, 0, 0, TotalColumns - 1);
            tbl.MergeCells(rng);
            int firstcolNR = ColumnsPerGroup;
            // Groups are made only while a full group fits. With 7 columns and 3 types, groups
            // start at 0 and 3, and column 6 gets neither a width nor labels.
            for (int i = 0; ColumnsPerGroup + i <= TotalColumns; i = i + ColumnsPerGroup)
            {
                rng = CellRange.Create(tbl, 1, i, 1, i + ColumnsPerGroup - 1);
                tbl.MergeCells(rng);
                tbl.Cells[1, i].TextString = MyCommands.CoordExSettings.TableHeader;
                for (int t = 0; t <= ColumnsPerGroup - 1; t++)
                {
                    int colNR = t + i;
                    tbl.Columns[colNR].Width = DataColumnsWidth[t];
                    switch (DataColumnsType[t])
                    {
                        case "ID":
                            tbl.Cells[2, colNR].TextString = MyCommands.CoordExSettings.TableHeaderID;
                            break;
                        case "X":
                            tbl.Cells[2, colNR].TextString = MyCommands.CoordExSettings.TableHeaderX;
                            break;
                        case "Y":
                            tbl.Cells[2, colNR].TextString = MyCommands.CoordExSettings.TableHeaderY;
                            break;
                        case "Z":
                            tbl.Cells[2, colNR].TextString = MyCommands.CoordExSettings.TableHeaderZ;
                            break;
                        case "S":
                            tbl.Cells[2, colNR].TextString = MyCommands.CoordExSettings.TableHeaderS;
                            break;
                        case "C":
                            tbl.Cells[2, colNR].TextString = MyCommands.CoordExSettings.TableHeaderC;
                            break;
                        case "T":
                            tbl.Cells[2, colNR].TextString = "TYPE";
                            break;
                        // Unknown type codes leave the row 2 cell empty but still get their column
                        // width.
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes points in reading order down a column group, then on to the next group to the
        /// right. Points that do not fit after the last full group are dropped without notice.
        /// </summary>
        public static void CoordEx_FillTable(this Table tbl, List<CoordExPoint_StringNumber> CoordExPointColl, string[] DataColumnsType, int DigitsAfterDecimal)
        {
            // Rows 0 to 2 hold the headers, so data starts at row 3. A table of 10 rows gives 7
            // points per group (rows 3 to 9) before the next group starts.
            int ColumnsPerGroup = DataColumnsType.Length;
            string dec = MyCommands.CoordExSettings.TableDecimalSymbol;
            int MaxNrInColGroup = tbl.Rows.Count - 3;
            int Col = 0;
            int Row = 3;
            int LastRow = tbl.Rows.Count - 1;
            foreach (CoordExPoint_StringNumber item in CoordExPointColl)
            {
                string IDText = item.Number;
                // Coordinates are formatted by AsString and then get '.' replaced by the first
                // character of the configured decimal symbol. Station text is converted the same
                // way; code and type are written as they are.
                string XCrd = item.Position.X.AsString(DigitsAfterDecimal).Replace('.', dec[0]);
                string YCrd = item.Position.Y.AsString(DigitsAfterDecimal).Replace('.', dec[0]);
                string ZCrd = item.Position.Z.AsString(DigitsAfterDecimal).Replace('.', dec[0]);
                string StaOnAx = item.Station.Replace('.', dec[0]); 
                // Once Col has moved past the last full group, this test fails for every remaining
                // point, so those points are skipped.
                if (Col + ColumnsPerGroup <= tbl.Columns.Count)
                {
                    for (int c = 0; c < ColumnsPerGroup; c++)
                    {
                        switch (DataColumnsType[c])
                        {
                            case "ID":
                                tbl.Cells[Row, Col + c].TextString = IDText;
                                break;
                            case "X":
                                tbl.Cells[Row, Col + c].TextString = XCrd;
                                break;
                            case "Y":
                                tbl.Cells[Row, Col + c].TextString = YCrd;
                                break;
                            case "Z":
                                tbl.Cells[Row, Col + c].TextString = ZCrd;
                                break;
                            case "S":
                                tbl.Cells[Row, Col + c].TextString = StaOnAx;
                                break;
                            case "C":
                                tbl.Cells[Row, Col + c].TextString = item.Code;
                                break;
                            case "T":
                                tbl.Cells[Row, Col + c].TextString = item.Type;
                                break;
                            default:
                                break;
                        }
                    }
                    // After the last row the next point starts again at row 3 in the group to the
                    // right.
                    if (Row < LastRow)
                    {
                        Row++;
                    }
                    else
                    {
                        Col = Col + ColumnsPerGroup;
                        Row = 3;
                    }
                }
            }
        }

        /// <summary>
        /// Nuskaito koknumeris yra atrankoje ir kokiu numerio kodu, pvz. "Bn1" 
        /// </summary>
        /// <param name="txt">string pavadinimas, pvz. =="Bn1"</param>
        /// <param name="prefix">"B" pagal pavyzd?i</param>
        /// <param name="sufix">"n" pagal pavyzd?i</param>
        /// <returns></returns>
        public static int GetStartNumbering(this string txt, out string prefix, out string sufix)
        {
            int startnr;
            int lasttxt = txt.Length - 1;
            int isletteris = 64; //aski isletteris
            string ltcnt;
            bool radotiskaiciu = false;
            int N1 = 0;
            int N2 = 0;

            N1 = lasttxt;
            // Scans from the end for the first digit; N1 ends on the last digit of the run.
            for (N1 = lasttxt; N1 > -1; N1--)
            {
                ltcnt = txt.Substring(N1, 1);
                if (int.TryParse(ltcnt, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out isletteris))
                {
                    radotiskaiciu = true;
                    if (N1 > 0)
                    {
                        N2 = N1 - 1;
                        // Walks left from N1 until a non-digit, then steps back one so N2 is the
                        // first digit of the run. If the run reaches the start of the text, the
                        // loop leaves N2 at -1 and it is set to 0, so "123" gives 123 with an
                        // empty prefix.
                        for (N2 = N1 - 1; N2 > -1; N2--)
                        {
                            ltcnt = txt.Substring(N2, 1);
                            if (!int.TryParse(ltcnt, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out isletteris))
                            {
                                N2++;
                                break;
                            }
                        }
                        if (N2 < 0) N2 = 0;
                        break;
                    }
                    else
                    {
                        // A digit at index 0 is a one-character run, so "5ab" gives 5, prefix ""
                        // and sufix "ab".
                        N2 = N1;
                    }
                    break;
                }
            }
            if (radotiskaiciu)
            {
                startnr = int.Parse(txt.Substring(N2, N1 - N2 + 1));
                prefix = txt.Substring(0, N2);
                if (N1 < lasttxt)
                {
                    sufix = txt.Substring(N1 + 1, lasttxt - N1);
                }
                else
                {
                    sufix = "";
                }
                return startnr;
            }
            else
            {
                startnr = 1;
                prefix = txt;
                sufix = "";
                return startnr;
            }
        }

        /// <summary>
        /// Formats a distance as a station. The text from AsString is split at '.', the integer
        /// part goes through the int overload, and any fraction is appended after the configured
        /// decimal symbol. If AsString gives "1234.56", the result is "12+34" followed by that
        /// symbol and "56".
        /// </summary>
        public static string GetStationNumber(this double d, int DigitsAfterDecimal)
        {
            string result = "";
            string str1 = d.AsString(DigitsAfterDecimal);
            string[] str1arr = str1.Split('.');
            int int1 = str1arr[0].ToMyInteger(out bool success);
            result = int1.GetStationNumber();
            if (str1arr.Length > 1)
            {
                result = result + MyCommands.CoordExSettings.TableDecimalSymbol + str1arr[1];
            }
            return result;
        }

        /// <summary>
        /// Puts a "+" before the last two digits: 1234 gives "12+34" and 100 gives "1+00". Values
        /// of one or two characters get a "0+" prefix, so 5 gives "0+5" and 42 gives "0+42".
        /// </summary>
        public static string GetStationNumber(this int i)
        {
            string result = i.ToString();
            int l = result.Length;
            if (l <= 2)
            { 
                result = "0+" + result;
            }
            else
            {
                string postfix = result.Substring(l - 2, 2);
                string prefix = result.Substring(0, l - 2) + "+";
                result = prefix + postfix;
            }
            return result;
        }

        /// <summary>
        /// Pads on the left with zeros to 16 characters; PadLeft leaves longer strings unchanged.
        /// </summary>
        public static string ToGSI16format(this string txt) => txt.PadLeft(16, '0');
        /// <summary>
        /// Rounds to the given digits, scales by 1000 and formats with no decimals before padding.
        /// For 12.3456 with 3 digits: 12.346, then 12346, then "0000000000012346".
        /// </summary>
        public static string ToGSI16format(this double d, int DigitsAfterDecimal) => (Math.Round(d, DigitsAfterDecimal) * 1000).AsString(0).PadLeft(16, '0');
    }
}
