/*
 * Tests drive catalogue-code drawing through prepared command-line answers: each test builds a
 * fresh drawing with PluginFixture.NewDrawing, defines the blocks, layers and linetypes a code
 * needs, calls Draw_TIO_entity, and then reads the database or the queued command text back as a
 * compact string. The helpers Insert, Read, Att, Blocks and Vertices turn the current space into
 * these strings, so the assertions compare whole drawings in one line. MyCommands.DrawingMode and
 * the TIO table of MyCommands.DataSet are static and shared by all tests, so the constructor and
 * Dispose reset the mode and AddRow's extra rows stay for later tests. Change-mode tests switch
 * the mode, answer a selection by handles, and then draw a code over the picked objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Xunit;
using static SkaiTopas.Tests.Drawings;
using G = SkaiTopas.SkaiTopasDataSet.GeometrinisElementas;

namespace SkaiTopas.Tests
{
    /// <summary>
    /// Drawing by catalogue code: the STK2_&lt;code&gt; commands call MyDwgFunctions.Draw_TIO_entity(code) behind the
    /// licence check, one test per geometry branch; the drawing/change modes (STK2_BRAIZYMO_REZIMAS,
    /// STK2_KEITIMO_REZIMAS) and the LISP helpers of the queued STK2_HATCH / STK2_DTEXT. Blocks, layers and
    /// linetypes a code needs are built in the test drawing (the template's copy replaces them where it has one).
    /// </summary>
    public class DrawByCodeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts in drawing mode even if
        /// an earlier one left change mode on.
        /// </summary>
        public DrawByCodeTests() { MyCommands.DrawingMode = true; }

        /// <summary>
        /// xUnit calls Dispose after each test, so a test that ends in change mode does not leave
        /// the static flag set for the next one.
        /// </summary>
        public void Dispose() { MyCommands.DrawingMode = true; }

        /// <summary>
        /// Each call runs one whole command, consuming the answers queued by NewDrawing or Answer
        /// in order.
        /// </summary>
        private static void Draw(string code) => MyCommands.AppFunctions.Draw_TIO_entity(code);

        /// <summary>The first catalogue code of that geometry (rows the lead picks, see data-requests.md).</summary>
        private static SkaiTopasDataSet.TIO_Row Row(G geometry) =>
            MyCommands.DataSet.TIO.Rows.Cast<SkaiTopasDataSet.TIO_Row>().FirstOrDefault(r => r.Geometrinis_elementas == geometry) ?? AddRow(geometry);

        /// <summary>
        /// The shipped catalogue holds no text code and no area with boundary layers (nothing in the plug-in tells
        /// them), so those tests add a row of their own: an area bounded by the lines of two codes, or a text.
        /// </summary>
        private static SkaiTopasDataSet.TIO_Row AddRow(G geometry)
        {
            // The row is added to the shared static table, so later calls to Row or FindByKodas
            // find it instead of adding it again.
            var row = (SkaiTopasDataSet.TIO_Row)MyCommands.DataSet.TIO.NewRow();
            // 9101 serves as the area code and 9102 as the text code; any other geometry passed
            // here would also get 9102.
            row.Kodas = geometry == G.Plotas ? "9101" : "9102";
            row.Pavadinimas = geometry.ToString();
            row.Geometrinis_elementas = geometry;
            // Only the area row names boundary codes, two of them separated by '/', which the
            // hatch boundary test splits into layers.
            row.Bruksniuote_riboja = geometry == G.Plotas ? "9103/9104" : "";
            MyCommands.DataSet.TIO.Rows.Add(row);
            return row;
        }

        /// <summary>A block definition with attribute definitions, a layer and a linetype of that name.</summary>
        private static void Define(Document doc, string name, params string[] tags)
        {
            // The layer and linetype are made before the block, under the same name as the block.
            Tables(doc, new[] { name }, name);
            DefineBlock(doc, name, tags);
        }

        private static BlockReference Insert(Database db, string name, Point3d at, string value = "")
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The indexer of the block table takes the name, so the block must already have
                // been defined, e.g. by Define.
                var br = new BlockReference(at, ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[name]);
                db.GetCurrentSpace(tr, OpenMode.ForWrite).AppendEntity(br);
                tr.AddNewlyCreatedDBObject(br, true);
                // Attribute references are copied from the definition first; the loop below then
                // gives every one of them the same value, so a block with tags X and Y gets value
                // in both.
                br.NewBlockRefAppendAttribFromBlockDef(tr, (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead));
                // With the default value every attribute ends up as an empty string rather than
                // the definition's default.
                foreach (ObjectId id in br.AttributeCollection) ((AttributeReference)tr.GetObject(id, OpenMode.ForWrite)).TextString = value;
                tr.Commit();
                return br;
            }
        }

        /// <summary>Reads the model space's entities of a type (with their attributes) in a transaction.</summary>
        private static R Read<T, R>(Database db, Func<List<T>, Transaction, R> read) where T : Entity
        {
            // The transaction is never committed, so whatever the delegate reads is only looked
            // at, not saved.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // CurrentSpaceId is read, so entities are taken from whichever space is current,
                // which in these drawings is where Insert and the commands put them.
                var ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                // The list is materialised before the delegate runs, so the delegate may use both
                // the entities and the open transaction.
                return read(ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList(), tr);
            }
        }

        /// <summary>
        /// Returns null when the block has no attribute with that tag.
        /// </summary>
        private static string Att(BlockReference br, Transaction tr, string tag) => br.GetAttributeReference(tr, tag, OpenMode.ForRead)?.TextString;

        /// <summary>
        /// One block per entry, in current-space order: name, position, rotation rounded to 4
        /// places, X scale and layer, e.g. "3155 0,0 r0.7854 s2 3155 1"; with a tag, that
        /// attribute's text is appended.
        /// </summary>
        private static string Blocks(Database db, string tag = null) => Read<BlockReference, string>(db, (l, tr) => string.Join(" | ",
            l.Select(b => FormattableString.Invariant($"{b.Name} {b.Position.X},{b.Position.Y} r{Math.Round(b.Rotation, 4)} s{b.ScaleFactors.X} {b.Layer}") + (tag == null ? "" : " " + Att(b, tr, tag)))));

        /// <summary>
        /// The answer "abc" is no point, so the prompt repeats and the next answer 30,40 is taken;
        /// the empty answer stops the loop after two blocks.
        /// </summary>
        [Fact]
        public void PointCodeInsertsBlocksWithTheirAttributesUntilEnter()
        {
            // two points, a wrong answer re-asked, Enter ends
            var doc = PluginFixture.NewDrawing("10,20", "abc", "30,40", "");
            // The attribute tags come from the catalogue row's property list, so the definition
            // matches what the code expects to fill.
            SkaiTopasDataSet.TIO_Row row = MyCommands.DataSet.TIO.FindByKodas("3122");
            Define(doc, "3122", row.SavybiuSarasas.ToArray());
            Draw("3122");
            Assert.Equal("3122 10,20 r0 s1 3122 | 3122 30,40 r0 s1 3122", Blocks(doc.Database));
            // Each block's attribute tags are compared as a list, in order, with the catalogue's
            // property list.
            Assert.Equal(new[] { row.SavybiuSarasas, row.SavybiuSarasas }, Read<BlockReference, List<string>[]>(doc.Database,
                (l, tr) => l.Select(b => b.AttributeCollection.Cast<ObjectId>().Select(id => ((AttributeReference)tr.GetObject(id, OpenMode.ForRead)).Tag).ToList()).ToArray()));
        }

        /// <summary>
        /// Answering Taip or Enter writes the point's Z into Altitude with two decimals (5.5
        /// becomes "5.50"); Ne leaves Altitude empty.
        /// </summary>
        [Theory]
        [InlineData("Taip", "5.50")]
        [InlineData("Ne", "")]
        [InlineData("", "5.50")]
        public void Code2131AsksWhetherAltitudeTakesTheZ(string answer, string altitude)
        {
            // "*Cancel*" ends the point loop, so exactly two blocks are expected.
            var doc = PluginFixture.NewDrawing("Gal", answer, "1,2,5.5", "3,4,5.5", "*Cancel*");
            Define(doc, "2131", "Altitude");
            Draw("2131");
            Assert.Equal($"2131 1,2 r0 s1 2131 {altitude} | 2131 3,4 r0 s1 2131 {altitude}", Blocks(doc.Database, "Altitude"));
        }

        [Fact]
        public void X55CodeNumbersTheJointsAndTurnsThemToThePickedDirection()
        {
            // insertion, direction, number (Enter = 1); insertion, Enter = no turn, 0 refused, 7; Enter ends
            var doc = PluginFixture.NewDrawing("0,0", "10,10", "", "5,5", "", "0", "7", "");
            // Ltscale 2 shows up as the block scale s2 in the assertion.
            doc.Database.Ltscale = 2;
            Define(doc, "3155", "Imones_nr");
            Draw("3155");
            // The direction from 0,0 to 10,10 gives atan2(10, 10) = 0.7854 radians; the second
            // block gets no turn (r0), and since 0 is refused its number is 7.
            Assert.Equal("3155 0,0 r0.7854 s2 3155 1 | 3155 5,5 r0 s2 3155 7", Blocks(doc.Database, "Imones_nr"));
        }

        /// <summary>
        /// The first block turns toward the picked point, 45 degrees; the second takes the typed 90
        /// degrees, stored as 1.5708 radians.
        /// </summary>
        [Fact]
        public void Code2241IsPlacedAndTurnedByTheRotatingJig()
        {
            // position, direction point; position, a wrong angle re-asked, typed angle (degrees); cancel ends
            var doc = PluginFixture.NewDrawing("10,0", "20,10", "5,5", "abc", "90", "*Cancel*");
            Define(doc, "2241");
            Draw("2241");
            Assert.Equal("2241 10,0 r0.7854 s1 2241 | 2241 5,5 r1.5708 s1 2241", Blocks(doc.Database));
        }

        // The coordinate grid (2801, DrawCoordinateGrid) names WPF windows, so it can't run under Mono; its "Numeris"
        // text is the map sheet of the picked point at the drawing's scale.
        [Theory]
        [InlineData(0.5, false, "12/8-0215")]
        [InlineData(1, false, "12/8-058")]
        [InlineData(2, false, "12/8-14")]
        [InlineData(5, false, "12/8-4")]
        [InlineData(10, false, "12/8")]
        [InlineData(1, true, "128058")]
        public void CoordinateGridSheetNumberCountsCellsRowByRowFromTheTopLeft(double ltscale, bool integer, string sheet)
        {
            // The same point gives a longer sheet number at a smaller scale, e.g. "12/8" at 10 and
            // "12/8-0215" at 0.5; the integer flag drops the separators, turning "12/8-058" into
            // "128058".
            Assert.Equal(sheet, new Point3d(263700, 5942300, 0).Nomenklatura(ltscale, integer));
        }

        /// <summary>
        /// Each polyline becomes its vertices as x,y, with "b" and the bulge appended when it is
        /// not zero, then "closed" if closed, then its layer.
        /// </summary>
        private static string Vertices(Document doc) => string.Join(" | ", All<Polyline>(doc).Select(p =>
            string.Join(" ", Enumerable.Range(0, p.NumberOfVertices).Select(i => FormattableString.Invariant($"{p.GetPoint2dAt(i).X},{p.GetPoint2dAt(i).Y}") + (p.GetBulgeAt(i) != 0 ? "b" + p.GetBulgeAt(i) : "")))
            + (p.Closed ? " closed " : " ") + p.Layer));

        /// <summary>
        /// The second Draw reuses length 2 from the first chamber when Enter is given, which is
        /// what "keeps the last sizes" checks.
        /// </summary>
        [Fact]
        public void X52CodeDrawsAChamberOfTheChosenShapeAndKeepsTheLastSizes()
        {
            // circle: a negative diameter refused, 2, centre; chamfered: length Enter (= 2), width 1, centre
            var doc = PluginFixture.NewDrawing("Apskritimo", "-1", "2", "10,20", "N", "", "1", "0,0");
            Draw("3152");
            Draw("3152");
            // The circle of diameter 2 at 10,20 is two arc vertices, 10,21 and 10,19, each with
            // bulge 1; the chamfered chamber spans -0.5..0.5 in X and -1..1 in Y around 0,0.
            Assert.Equal("10,21b1 10,19b1 closed 3152 | -0.2,-1 -0.5,-0.7 -0.5,0.7 -0.2,1 0.2,1 0.5,0.7 0.5,-0.7 0.2,-1 closed 3152", Vertices(doc));
        }

        [Theory]
        [InlineData("Stačiakampė|2|1|3,4", "3,4 3,6 4,6 4,4 closed 3152", "")]
        [InlineData("Linijos", "", "_.pline\n")]
        [InlineData("Kita", "", "")]
        [InlineData("*Cancel*", "", "")]
        public void X52CodeRectangleIsPlacedByItsCornerAndLinesGoToPline(string answers, string polylines, string queued)
        {
            // The '|'-separated data row becomes the sequence of answers, so one case can hold a
            // shape keyword followed by its sizes and corner.
            var doc = PluginFixture.NewDrawing(answers.Split('|'));
            Draw("3152");
            // For the rectangle, answers 2 and 1 with corner 3,4 give a shape 1 wide in X and 2
            // high in Y starting at that corner; Linijos draws nothing itself but queues
            // "_.pline".
            Assert.Equal((polylines, queued), (Vertices(doc), PluginFixture.QueuedText(doc)));
        }

        [Fact]
        public void ContourCodeColoursHeightPointsByTheAltitudeThenStartsPline()
        {
            // a wrong keyword re-asked; points under the altitude turn 7, the others 1
            var doc = PluginFixture.NewDrawing("X", "B", "120");
            // Define both creates the block and the Altitude tag the contour command reads.
            Define(doc, "2131", "Altitude");
            Insert(doc.Database, "2131", new Point3d(0, 0, 0), "119.99");
            Insert(doc.Database, "2131", new Point3d(5, 0, 0), "120");
            Draw("2121");
            Assert.Equal("_.pline\n", PluginFixture.QueuedText(doc));
            // Altitude 119.99 is below the answered 120 and gets colour 7; exactly 120 is not
            // below and gets colour 1.
            Assert.Equal(new[] { 7, 1 }, All<BlockReference>(doc).Select(b => b.ColorIndex));
        }

        [Fact]
        public void ContourCodeSmoothsTheSelectedContoursIntoChords()
        {
            // only polylines whose own linetype is 2121/2122 are taken: the third (ByLayer on layer 2121) is not
            var doc = PluginFixture.NewDrawing("G", "ALL");
            Database db = doc.Database;
            // The linetypes 2121 and 2122 must exist before polylines can be given them.
            Define(doc, "2121");
            Define(doc, "2122");
            Polyline[] lines = new[] { "2121", "2122", "ByLayer" }.Select(lt =>
            {
                Polyline p = Pline(false, 0, 0, 10, 10, 20, 0, 30, 10);
                p.Linetype = lt;
                return p;
            }).ToArray();
            // The third polyline is put on layer 2121 only afterwards, so it shows that the layer
            // alone does not make a polyline a contour.
            Add(doc, lines);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ((Polyline)tr.GetObject(lines[2].ObjectId, OpenMode.ForWrite)).Layer = "2121";
                tr.Commit();
            }
            Draw("2121");
            // Smoothed contours end up with more than their 4 vertices and no bulges, i.e.
            // straight chords; the ByLayer polyline stays at 4.
            Assert.Equal(new[] { "2121 >4 0", "2122 >4 0", "ByLayer 4 0" }, All<Polyline>(doc).Select(p =>
                $"{p.Linetype} {(p.NumberOfVertices > 4 ? ">4" : "4")} {Enumerable.Range(0, p.NumberOfVertices).Count(i => p.GetBulgeAt(i) != 0)}").OrderBy(x => x));
        }

        [Fact]
        public void LineCodeSetsItsEnvironmentAndStartsPline()
        {
            var doc = PluginFixture.NewDrawing();
            Draw("3101");
            Assert.Equal("_.pline\n", PluginFixture.QueuedText(doc));
            // Drawing a line code makes layer 3101 current and sets the current colour to the
            // row's Spalva before queuing pline.
            Assert.Equal(("3101", (short)MyCommands.DataSet.TIO.FindByKodas("3101").Spalva), Read<Entity, (string, short)>(doc.Database,
                (l, tr) => (((LayerTableRecord)tr.GetObject(doc.Database.Clayer, OpenMode.ForRead)).Name, doc.Database.Cecolor.ColorIndex)));
        }

        [Fact]
        public void MultilineCodeStartsMlineOrSetsTheWidthOfAPickedMultiline()
        {
            // Multilinija; then Keisk: width 0 refused, 2, the multiline
            var doc = PluginFixture.NewDrawing("M");
            // With Ltscale 0.5 the asserted linetype scale is 4.0 for width 2.
            doc.Database.Ltscale = 0.5;
            var ml = new Mline();
            ml.AppendSegment(new Point3d(0, 0, 0));
            ml.AppendSegment(new Point3d(10, 0, 0));
            string handle = Add(doc, ml)[0];
            Draw("3154");
            Assert.Equal("_.ml\n", PluginFixture.QueuedText(doc));
            // K switches to changing a multiline; the width 0 is refused and re-asked, then 2 is
            // set on the multiline picked by its handle.
            PluginFixture.Answer("K", "0", "2", handle);
            Draw("3154");
            Assert.Equal((2.0, 4.0), All<Mline>(doc).Select(m => (m.Scale, m.LinetypeScale)).First());
        }

        [Fact]
        public void AreaCodeKeepsItsCodeForTheQueuedHatchCommandAndItsLisp()
        {
            var doc = PluginFixture.NewDrawing();
            doc.Database.Ltscale = 2;
            string code = Row(G.Plotas).Kodas;
            Draw(code);
            Assert.Equal("STK2_HATCH\n", PluginFixture.QueuedText(doc));
            // The hatch LISP returns the code, HPNAME is set to it, and HPSCALE follows Ltscale 2.
            Assert.Equal((code, code, 2.0), (new MyCommands().STLF2_GetHatchCode(null), Application.GetSystemVariable("HPNAME"), Convert.ToDouble(Application.GetSystemVariable("HPSCALE"))));
        }

        [Fact]
        public void TextCodeQueuesTheTextCommandWithItsStyleAndHeight()
        {
            var doc = PluginFixture.NewDrawing();
            // Ltscale 500 is the drawing scale the queued text height is checked against below.
            doc.Database.Ltscale = 500;
            Draw(Row(G.Tekstas).Kodas);
            Assert.Equal("STK2_DTEXT\n", PluginFixture.QueuedText(doc));
            // the style the LISP names is the drawing's current one
            string current = Read<Entity, string>(doc.Database, (l, tr) => ((TextStyleTableRecord)tr.GetObject(doc.Database.Textstyle, OpenMode.ForRead)).Name);
            // The height function is expected to give 1000.0 at Ltscale 500.
            Assert.Equal((current, 1000.0), (new MyCommands().STLF2_TextStyleName(null), new MyCommands().STLF2_TextHeight(null)));
        }

        [Fact]
        public void XYTableLabelsPointsWithTheirCoordinatesAtTheChosenScale()
        {
            // relative scale 0.50, point, a wrong keyword re-asked, 1.00, point, Enter ends
            var doc = PluginFixture.NewDrawing("0.50", "100.5,200.25", "2.00", "1.00", "300,400", "");
            // Luprec 2 makes the attribute texts two-decimal, e.g. 100.5 becomes "100.50".
            doc.Database.Luprec = 2;
            Define(doc, "_XY", "X", "Y");
            Draw("_XY");
            // As asserted, the X tag holds the point's Y (200.25) and the Y tag its X (100.50);
            // the first block's scale is the answered 0.50.
            Assert.Equal("_XY 100.5,200.25 r0 s0.5 _XY 200.25/100.50 | _XY 300,400 r0 s1 _XY 400.00/300.00", Read<BlockReference, string>(doc.Database, (l, tr) =>
                string.Join(" | ", l.Select(b => FormattableString.Invariant($"{b.Name} {b.Position.X},{b.Position.Y} r{b.Rotation} s{b.ScaleFactors.X} {b.Layer} {Att(b, tr, "X")}/{Att(b, tr, "Y")}")))));
        }

        /// <summary>
        /// The answer 10,20 is left unused: an unknown code must queue nothing, write nothing and
        /// place no block.
        /// </summary>
        [Fact]
        public void UnknownCodeDoesNothing()
        {
            var doc = PluginFixture.NewDrawing("10,20");
            Draw("9999");
            // An empty output string also shows that no message is written for the unknown code.
            Assert.Equal(("", "", ""), (PluginFixture.QueuedText(doc), PluginFixture.Output.ToString(), Blocks(doc.Database)));
        }

        [Fact]
        public void ChangeModeReplacesTheSelectedPointObjectsUntilDrawingModeIsBack()
        {
            var doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            Define(doc, "3155", "Imones_nr", "Altitude");
            Define(doc, "3122", MyCommands.DataSet.TIO.FindByKodas("3122").SavybiuSarasas.ToArray());
            // The Altitude values 12.50 and 7.00 are expected to survive when these blocks are
            // replaced by 3122 blocks.
            BlockReference a = Insert(db, "3155", new Point3d(1, 2, 0), "12.50"), b = Insert(db, "3155", new Point3d(3, 4, 0), "7.00");
            Polyline pl = Pline(false, 0, 0, 9, 9);
            string other = Add(doc, pl)[0];
            // From here on, Draw asks for a selection instead of new points until DrawingMode_Draw
            // restores drawing mode.
            MyCommands.AppFunctions.DrawingMode_Change();
            // the polyline is no point object: it is left out of the selection
            PluginFixture.Answer($"{a.Handle} {other} {b.Handle}");
            Draw("3122");
            // After drawing mode is back, the same code places a new block at 5,6, whose Altitude
            // stays empty.
            MyCommands.AppFunctions.DrawingMode_Draw();
            PluginFixture.Answer("5,6", "");
            Draw("3122");
            Assert.Equal("3122 1,2 r0 s1 3122 12.50 | 3122 3,4 r0 s1 3122 7.00 | 3122 5,6 r0 s1 3122 ", Blocks(db, "Altitude"));
        }

        [Theory]
        [InlineData("3101", "", "Polyline 0 3101 | Polyline 5 3101")]
        [InlineData("3154", "Ne", "Polyline 0 3154 | Mline 5 3154")]
        [InlineData("3154", "Taip", "Mline 0 3154 | Polyline 5 3154")]
        public void ChangeModeGivesTheSelectedLinesTheCodeAndSwapsLineKindsOnlyWhenAllowed(string code, string swap, string lines)
        {
            // a polyline at y 0 and a multiline at y 5; a line code makes both polylines, a multiline code swaps on "Taip"
            var doc = PluginFixture.NewDrawing();
            // The code's layer must exist so the changed objects can be put on it.
            Define(doc, code);
            Polyline pl = Pline(false, 0, 0, 9, 0);
            var ml = new Mline();
            ml.AppendSegment(new Point3d(0, 5, 0));
            ml.AppendSegment(new Point3d(9, 5, 0));
            string handles = string.Join(" ", Add(doc, pl, ml));
            MyCommands.AppFunctions.DrawingMode_Change();
            // Only a multiline code asks whether to swap line kinds, so the Taip/Ne answer is
            // queued before the handles only in those cases.
            PluginFixture.Answer(swap.Length > 0 ? new[] { swap, handles } : new[] { handles });
            Draw(code);
            // Entries are ordered by their first Y, 0 for the polyline and 5 for the multiline, so
            // the result does not depend on the order entities are stored.
            Assert.Equal(lines, string.Join(" | ", All<Entity>(doc).Select(e => FormattableString.Invariant(
                $"{e.GetType().Name} {(e is Mline m ? m.VertexAt(0).Y : ((Polyline)e).GetPoint2dAt(0).Y)} {e.Layer}")).OrderBy(x => x.Split(' ')[1])));
        }

        [Fact]
        public void ChangeModeMovesTheLinesIdPointToTheNewCode()
        {
            // a 3101 pipe with its id point (linked by GUID) becomes 3201: the id point is a 3201 block in the same place
            var doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            Define(doc, "3101", MyCommands.DataSet.TIO.FindByKodas("3101").SavybiuSarasas.ToArray());
            Define(doc, "3201");
            Polyline pl = Pline(false, 0, 0, 9, 0);
            // The pipe is given layer and linetype 3101 so that it reads as a 3101 line before the
            // change.
            pl.Layer = pl.Linetype = "3101";
            string handle = Add(doc, pl)[0];
            // The id point is a 3101 block at 4,0 on the pipe, tied to the pipe only through the
            // shared GUID written below.
            BlockReference id = Insert(db, "3101", new Point3d(4, 0, 0));
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ((Entity)tr.GetObject(pl.ObjectId, OpenMode.ForWrite)).SaveLinkGuidGKTR2020(tr, "g1");
                ((Entity)tr.GetObject(id.ObjectId, OpenMode.ForWrite)).SaveLinkGuidGKTR2020(tr, "g1");
                tr.Commit();
            }
            // In change mode, picking the pipe with code 3201 re-codes the line and, through the
            // GUID, its id point.
            MyCommands.AppFunctions.DrawingMode_Change();
            PluginFixture.Answer(handle);
            Draw("3201");
            Assert.Equal(("3201 4,0 r0 s1 3201", "3201"), (Blocks(db), All<Polyline>(doc)[0].Layer));
            // The new id point keeps the link GUID g1, so it stays tied to the re-coded pipe.
            Assert.Equal("g1", Read<BlockReference, string>(db, (l, tr) => l[0].GetLinkGuidGKTR2020(tr)));
        }

        [Fact]
        public void ChangeModeGivesTheSelectedHatchesTheAreaCodeAndItsPattern()
        {
            var doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            // Ltscale 2 is expected back as the hatch pattern scale.
            db.Ltscale = 2;
            string code = Row(G.Plotas).Kodas;
            Define(doc, code);
            // Two SOLID hatches are the area objects to be re-coded; their pattern must become the
            // code.
            var hatches = Enumerable.Range(0, 2).Select(i => { var h = new Hatch(); h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID"); return h; }).ToArray();
            Polyline pl = Pline(false, 0, 0, 9, 9);
            // the polyline is no area object: it is left out of the selection
            string handles = string.Join(" ", Add(doc, hatches[0], pl, hatches[1]));
            MyCommands.AppFunctions.DrawingMode_Change();
            PluginFixture.Answer(handles);
            Draw(code);
            Assert.Equal($"{code} {code} 2 | {code} {code} 2", string.Join(" | ", All<Hatch>(doc).Select(h => $"{h.Layer} {h.PatternName} {h.PatternScale}")));
            // The polyline in between stays on layer "0", untouched by the area code.
            Assert.Equal("0", All<Polyline>(doc)[0].Layer);
        }

        [Theory]
        [InlineData(LispDataType.Text, true, 2)]
        [InlineData(LispDataType.Int16, true, 2)]
        [InlineData(LispDataType.Double, true, 0)]
        [InlineData(LispDataType.Text, false, 0)]
        public void HatchBoundaryLispSelectsTheVisiblePolylinesOnTheBoundaryLayers(LispDataType type, bool known, int count)
        {
            var doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            // The row may already exist from another test, so it is added only when FindByKodas
            // finds none.
            SkaiTopasDataSet.TIO_Row row = MyCommands.DataSet.TIO.FindByKodas("9101") ?? AddRow(G.Plotas);
            string[] layers = row.Bruksniuote_riboja.Split('/');
            foreach (string layer in layers) Define(doc, layer);
            Polyline[] lines = Enumerable.Range(0, 4).Select(i => Pline(false, i, 0, i, 5)).ToArray();
            Add(doc, lines);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // With two boundary layers, polylines 0 and 2 go on the first and polyline 1 on
                // the second; polyline 3 stays on layer 0.
                for (int i = 0; i < 3; i++) ((Polyline)tr.GetObject(lines[i].ObjectId, OpenMode.ForWrite)).Layer = layers[i % layers.Length];
                ((Polyline)tr.GetObject(lines[2].ObjectId, OpenMode.ForWrite)).Visible = false;
                // Polyline 2 was hidden above, so of the three on boundary layers only 2 are
                // visible, which is the expected count.
                tr.Commit();
            }
            string code = known ? row.Kodas : "9999";
            // The code is passed as text or as a short; a double argument, or the unknown code
            // 9999, is expected to give no polylines.
            var args = new ResultBuffer(new TypedValue((int)type, type == LispDataType.Text ? (object)code : type == LispDataType.Int16 ? (object)short.Parse(code) : double.Parse(code)));
            // A null selection set counts as 0, so "nothing found" and "empty set" pass the same
            // assertion.
            Assert.Equal(count, new MyCommands().STLF2_GetHatchBoundarySelectionSet(args)?.Count ?? 0);
        }
    }
}
