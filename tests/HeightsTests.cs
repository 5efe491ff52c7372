/*
 * Tests for the plugin's height and annotation commands, each run on a new drawing. A test builds
 * blocks, lines or polylines with the shared Drawings helpers, queues its prompt answers with
 * PluginFixture.Answer in the order the command asks for them, runs one MyCommands.AppFunctions
 * command, and checks the texts, points, blocks or attribute values it leaves and the command-line
 * output. The local helpers turn drawing state into short strings, so one assertion can check a
 * whole result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using static SkaiTopas.Tests.Drawings;

namespace SkaiTopas.Tests
{
    /// <summary>Heights and annotations: interpolation, 3D points, altitude changes, segment lengths, reports.</summary>
    public class HeightsTests
    {
        // ---- drawing helpers ----

        private static Polyline Pline(params double[] xyb)
        {
            // Reads the numbers as triples of x, y and bulge, so vertex i/3 gets the i-th triple
            // with zero widths; Pline(0,0,0, 10,0,1) makes a straight vertex at (0,0) and a vertex
            // at (10,0) whose bulge 1 draws a half circle to the next vertex.
            var pl = new Polyline();
            for (int i = 0; i < xyb.Length; i += 3)
            {
                pl.AddVertexAt(i / 3, new Point2d(xyb[i], xyb[i + 1]), xyb[i + 2], 0, 0);
            }
            return pl;
        }

        /// <summary>
        /// Opens the block reference read-only in its own transaction and returns its attribute
        /// values by tag; nothing is written, so the transaction is left uncommitted.
        /// </summary>
        private static Dictionary<string, string> Attributes(Document doc, ObjectId id)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                return ((BlockReference)tr.GetObject(id, OpenMode.ForRead)).GetAllAttribRefValues(tr);
            }
        }

        /// <summary>The texts as "text@x,y" (the alignment point of a justified text).</summary>
        private static string Texts(Document doc) =>
            string.Join(" ", All<DBText>(doc).Select(t => t.TextString + "@" + At(t.Justify == AttachmentPoint.BaseLeft ? t.Position : t.AlignmentPoint)));

        /// <summary>
        /// Prints up to two decimals and drops trailing zeros: 7.5 gives "7.5", 0 gives "0", and
        /// -3.9393 gives "-3.94", so expected positions stay short.
        /// </summary>
        private static string At(Point3d p) => p.X.ToString("0.##") + "," + p.Y.ToString("0.##");

        // ---- STK2_INTERPOLIUOT05 / STK2_INTERPOLIUOT025 (TI) ----

        [Fact]
        public void Interpolate05_LabelsEveryHalfMetreFromTheFirstPointToEachOther()
        {
            var doc = PluginFixture.NewDrawing();
            var top = Insert(doc, "2131", 0, 0, "Altitude=12.00");
            var low = Insert(doc, "2132", 10, 0, "Altitude=10.00");
            var side = Insert(doc, "2131", 0, 4, "Altitude=11.00");
            var other = Insert(doc, "X", 5, 5, "Altitude=1.00");
            // the block X is not a height point and is filtered out
            PluginFixture.Answer(H(top), H(low) + " " + H(side) + " " + H(other));

            // The first answer is the starting height point; the second answer lists the points to
            // interpolate towards.
            MyCommands.AppFunctions.Interpolate05();

            // Levels are spaced linearly along each pair: from 12 at (0,0) to 10 at (10,0), 11.5,
            // 11.0 and 10.5 fall at a quarter, half and three quarters, at x 2.5, 5 and 7.5;
            // towards 11 at (0,4), only 11.5 lies between them, halfway at y 2.
            Assert.Equal("10.50@7.5,0 11.00@5,0 11.50@2.5,0 11.50@0,2", Texts(doc));
            Assert.All(All<DBText>(doc), t => Assert.Equal("_interpoliacija", t.Layer));
        }

        [Theory]
        [InlineData("10.60", "11.20", "10.75 11.00")] // the first level lies above the lower point
        [InlineData("11.00", "10.00", "10.25 10.50 10.75")] // the higher point first; its level gets no label
        public void Interpolate025_LabelsLevelsStrictlyBetweenThePoints(string h1, string h2, string labels)
        {
            var doc = PluginFixture.NewDrawing();
            var a = Insert(doc, "2133", 0, 0, "Altitude=" + h1);
            var b = Insert(doc, "2134", 0, 6, "Altitude=" + h2);
            PluginFixture.Answer(H(a), H(b));

            MyCommands.AppFunctions.Interpolate025();

            // Only the label texts are compared, in the order the drawing lists them, so this
            // checks which levels are chosen, not where they go.
            Assert.Equal(labels, string.Join(" ", All<DBText>(doc).Select(t => t.TextString)));
        }

        // ---- STK2_TASKAI3D ----

        [Fact]
        public void CreatePoints3d_PutsA3dPointAtEachVisibleHeightBlock()
        {
            var doc = PluginFixture.NewDrawing();
            Insert(doc, "2131", 1, 2, "Altitude=15.20");
            Insert(doc, "2134", 3, 4, "Altitude=7.5");
            Insert(doc, "3122", 5, 6, "Altitude=9.00"); // not a height point
            Insert(doc, "2132", 7, 8, "Altitude=x");   // not numeric: the insertion Z
            var hidden = Insert(doc, "2133", 9, 9, "Altitude=1.00"); // on a layer that is off
            // Creates a layer that is switched off and moves the fifth block onto it, so the
            // command must leave out blocks that are not visible.
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var off = new LayerTableRecord { Name = "OFF", IsOff = true };
                ((LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForWrite)).Add(off);
                tr.AddNewlyCreatedDBObject(off, true);
                ((Entity)tr.GetObject(hidden, OpenMode.ForWrite)).Layer = "OFF";
                tr.Commit();
            }

            MyCommands.AppFunctions.CreatePoints3d();

            var points = All<DBPoint>(doc);
            // The non-numeric altitude falls back to the insertion Z, which is 0 for a block
            // inserted at (7,8); the 3122 block and the block on the hidden layer give no point.
            Assert.Equal(new[] { new Point3d(1, 2, 15.2), new Point3d(3, 4, 7.5), new Point3d(7, 8, 0) }, points.Select(p => p.Position));
            Assert.All(points, p => Assert.Equal("_ST_Taskai3D", p.Layer));
            // The reported count of 3 must match the points made.
            Assert.Contains("sukurta 3D taškų: 3 vnt.", PluginFixture.Output.ToString());
        }

        // ---- STK2_EL_DOK_NUORASAS ----

        [Fact]
        public void ElektroninioDokumentoNuorasas_WritesTheTextAtThePoint()
        {
            // The first run is answered by the two values given to NewDrawing, and only 5,6
            // becomes a position, so "abc" does not place a text; the second run uses the -1,2.5
            // queued after it.
            var doc = PluginFixture.NewDrawing("abc", "5,6");
            MyCommands.AppFunctions.CreateText_ElektroninioDokumentoNuorasas();
            PluginFixture.Answer("-1,2.5");
            MyCommands.AppFunctions.CreateText_ElektroninioDokumentoNuorasas();

            Assert.Equal("Elektroninio dokumento nuorašas@5,6 Elektroninio dokumento nuorašas@-1,2.5", Texts(doc));
            // Both texts must have height 3 and the Times New Roman style, whichever run placed
            // them.
            Assert.All(All<DBText>(doc), t => Assert.Equal((3.0, "Times New Roman"), (t.Height, t.TextStyleName)));
        }

        // ---- STK2_ATKARPU_ILGIAI ----

        [Fact]
        public void DrawDistAnnotations_LabelsEachSegmentWithItsLength()
        {
            var doc = PluginFixture.NewDrawing();
            // The drawing's linear unit precision is set to 2, and the labels below are expected
            // with exactly two decimals.
            doc.Database.Luprec = 2;
            // A plain line is given first at the polyline prompt, so the command must reject it
            // and ask again.
            string line = Add(doc, new Line(new Point3d(0, -5, 0), new Point3d(1, -5, 0)))[0];
            // (0,0)-(10,0) a line; (10,0)-(10,10) a half circle bulging to the right (its label inside); (10,10)-(0,10) a line going left
            string pl = Add(doc, Pline(0, 0, 0, 10, 0, 1, 10, 10, 0, 0, 10, 0))[0];
            // the line is rejected and the polyline picked; the text height 2, the offset by default
            PluginFixture.Answer(line, pl, "2", "");

            // The command name is spelled as declared.
            MyCommands.AppFunctions.DrawDistAnnotationsAlongPoyline();

            // Label trace: the first segment's midpoint (5,0) moved 0.5 to its left gives (5,0.5).
            // The half circle has radius 5 and length 5π, about 15.71, and its label sits at the
            // arc's middle (15,5) moved 0.5 inward to (14.5,5). The leftward segment is labelled
            // at (5,10) moved 0.5 plus the text height 2 downward, giving (5,7.5).
            Assert.Contains("Klaida! Parink poliliniją!", PluginFixture.Output.ToString());
            // the leftward segment reads left to right, pushed one text height further out
            Assert.Equal("10.00@5,0.5 15.71@14.5,5 10.00@5,7.5", Texts(doc));
            // Every label goes on the same layer with the requested height of 2.
            Assert.All(All<DBText>(doc), t => Assert.Equal(("_Atkarpu_ilgiai", 2.0), (t.Layer, t.Height)));
        }

        [Theory]
        [InlineData(10, 0, 0, "5,0.5")]
        [InlineData(0, 10, 90, "-0.5,5")]
        [InlineData(0, -10, 270, "0.5,-5")]
        [InlineData(-10, 0, 0, "-5,-1.5")]      // turned to read left to right: one text height further out
        [InlineData(-10, -10, 45, "-3.94,-6.06")]
        public void DrawDistAnnotations_TurnsAndShiftsTheLabelByTheSegmentDirection(double x, double y, double degrees, string at)
        {
            var doc = PluginFixture.NewDrawing();
            // A two-vertex polyline from the origin to (x,y), so the label rests on the midpoint
            // (x/2, y/2).
            string pl = Add(doc, Pline(0, 0, 0, x, y, 0))[0];
            // Two empty answers take the defaults for text height and offset.
            PluginFixture.Answer(pl, "", ""); // the text height 1 and the offset 0.5 by default

            MyCommands.AppFunctions.DrawDistAnnotationsAlongPoyline();

            DBText t = All<DBText>(doc).Single();
            // The label is normally offset 0.5 to the left of the drawn direction, for example
            // (0,-1.5) from (-5,0)... rather: (0,10) gives (-0.5,5) at 90° and (0,-10) gives
            // (0.5,-5) at 270°. Leftward segments are turned to read left to right and pushed 1.5
            // (offset plus height): (-10,-10) is drawn at 225°, shown at 45°, and its label lies
            // at (-5,-5) plus 1.5 × (0.7071,-0.7071), about (-3.94,-6.06). Rotation is turned to
            // degrees and rounded to six places to absorb floating error.
            Assert.Equal((degrees, at), (Math.Round(t.Rotation * 180 / Math.PI, 6), At(t.AlignmentPoint)));
        }

        // ---- STK2_AUKSCIU_TASKAI_INTERPOLIUOJANT ----

        [Theory]
        [InlineData("30,40")]
        [InlineData("30,40,3")] // a pick snapped to an elevated object is measured on the path
        public void InterpolateByPath_InsertsHeightPointsAtThePicksByDistanceAlongThePath(string secondPick)
        {
            var doc = PluginFixture.NewDrawing();
            // Both end points use the same reference value "vv", which the command requires (see
            // the test that stops on a bad height point).
            var a = Insert(doc, "2131", 0, 0, "Altitude=10.00", "Atskaita=vv");
            var b = Insert(doc, "2131", 0, 40, "Altitude=12.00", "Atskaita=vv");
            string line = Add(doc, new Line(new Point3d(0, 5, 0), new Point3d(1, 5, 0)))[0];
            // the line is rejected as the second point; the picks end with the end of the input
            PluginFixture.Answer(H(a), line, H(b), "30,0", secondPick);

            // The picks end when the queued answers run out.
            MyCommands.AppFunctions.InterpolateByPath();

            Assert.Contains("Klaida! Parink bloką!", PluginFixture.Output.ToString());
            // the path a - picks - b is 30 + 40 + 30 long: the picks lie at 30 % and 70 % of it
            var made = All<BlockReference>(doc).Where(r => r.ObjectId != a && r.ObjectId != b).ToList();
            // With heights 10 and 12, the picks get 10 + 0.3 × 2 = 10.6 and 10 + 0.7 × 2 = 11.4,
            // and each new block's insertion Z equals its altitude. The same result with a pick at
            // Z 3 shows only the plan position counts.
            Assert.Equal(new[] { new Point3d(30, 0, 10.6), new Point3d(30, 40, 11.4) }, made.Select(r => r.Position));
            // The altitude is written with two decimals, and the end points' reference value is
            // copied to each new block.
            Assert.Equal(new[] { "10.60 vv", "11.40 vv" }, made.Select(r => Attributes(doc, r.ObjectId)).Select(d => d["Altitude"] + " " + d["Atskaita"]));
        }

        [Theory]
        [InlineData("Atskaita=vv", "Altitude=12.00", "neturi atributo „Altitude“")]
        [InlineData("Altitude=a", "Altitude=12.00", "„Altitude“ reikšmė nėra skaičius")]
        [InlineData("Altitude=10.00", "Altitude=", "„Altitude“ reikšmė nėra skaičius")]
        [InlineData("Altitude=10.00|Atskaita=vv", "Altitude=12.00|Atskaita=va", "Nesutampa altitudės atskaitos")]
        public void InterpolateByPath_StopsOnABadHeightPoint(string first, string second, string message)
        {
            var doc = PluginFixture.NewDrawing();
            // The block names are arbitrary; only the attributes, split on '|', decide which check
            // fails: a missing Altitude, a non-numeric or empty one, or differing reference
            // values.
            var a = Insert(doc, "A", 0, 0, first.Split('|'));
            var b = Insert(doc, "B", 50, 0, second.Split('|'));
            PluginFixture.Answer(H(a), H(b), "20,0");

            MyCommands.AppFunctions.InterpolateByPath();

            Assert.Contains(message, PluginFixture.Output.ToString());
            // After any of these failures only the two end blocks remain, so no point is inserted
            // before the check.
            Assert.Equal(2, All<BlockReference>(doc).Count);
        }

        // ---- STK2_PERSKAICIUOT_VV_VA ----

        /// <summary>A pipe (a polyline of the linetype) from (0,0) to (20,0) with the diameters in its XData.</summary>
        private static ObjectId Pipe(Document doc, string linetype, string outside, string inside) =>
            Drawings.Pipe(doc, linetype, new double[] { 0, 0, 20, 0 }, "Diam_isor=" + outside, "Diam_vid=" + inside);

        [Fact]
        public void ReverseAltitudeReading_TurnsTheBottomReadingIntoTheTopOne()
        {
            var doc = PluginFixture.NewDrawing();
            // Outside diameter 160 and inside 140, a wall of 10, so the pipe diameter used is 150
            // mm, or 0.15 in altitude units.
            var pipe = Pipe(doc, "3601", "160", "140");
            var p1 = Insert(doc, "3151", 5, 0, "Altitude=10.00", "Atskaita=va");
            var p2 = Insert(doc, "3151", 15, 0, "Altitude=10.155", "Atskaita=avv");
            string line = Add(doc, new Line(new Point3d(0, 5, 0), new Point3d(1, 5, 0)))[0];
            // the line is rejected as the pipe
            PluginFixture.Answer(H(p1), line, H(pipe));
            // Each run picks the height point and then the pipe; only the first run has a rejected
            // line in between.
            MyCommands.AppFunctions.ReverseAltitudeReading();
            PluginFixture.Answer(H(p2), H(pipe));
            MyCommands.AppFunctions.ReverseAltitudeReading();

            // the diameter is the outside one less the wall: 160 - (160 - 140) / 2 = 150 mm
            Assert.Equal(("10.15", "vv"), (Attributes(doc, p1)["Altitude"], Attributes(doc, p1)["Atskaita"]));
            // p1 reads "va" and gets +0.15, 10.00 becoming 10.15 and "vv"; p2 reads "avv" and gets
            // -0.15, 10.155 becoming 10.005 and "ava"; in both the decimals of the input are kept.
            Assert.Equal(("10.005", "ava"), (Attributes(doc, p2)["Altitude"], Attributes(doc, p2)["Atskaita"]));
        }

        [Theory]
        [InlineData("Altitude=10.00|Atskaita=x", 5, "3601", "160", "„Atskaita“ reikšmė turi būti")]
        [InlineData("Altitude=10.00", 5, "3601", "160", "neturi atributo „Atskaita“")]
        [InlineData("Altitude=10.00|Atskaita=va", 25, "3601", "160", "nesiliečia su aukščio tašku")]
        [InlineData("Altitude=10.00|Atskaita=va", 5, "Continuous", "160", "nėra GKTR EO")]
        [InlineData("Altitude=10.00|Atskaita=va", 5, "3601", "", "diametrai nėra skaičiai")]
        public void ReverseAltitudeReading_LeavesTheBlockOnABadInput(string attributes, double x, string linetype, string diameter, string message)
        {
            var doc = PluginFixture.NewDrawing();
            // Both diameters get the same value, so the empty case leaves no diameter to use.
            var pipe = Pipe(doc, linetype, diameter, diameter);
            // The point at x 25 lies beyond the pipe's end at x 20, so it does not touch the pipe.
            var p = Insert(doc, "3151", x, 0, attributes.Split('|'));
            PluginFixture.Answer(H(p), H(pipe));

            MyCommands.AppFunctions.ReverseAltitudeReading();

            Assert.Contains(message, PluginFixture.Output.ToString());
            // Whatever check fails, the altitude keeps its original text.
            Assert.Equal("10.00", Attributes(doc, p)["Altitude"]);
        }

        [Theory]
        [InlineData("10.00", "ava", "", "200", "10.20 avv")]  // the inside diameter only
        [InlineData("10.000", "vv", "315", "x", "9.685 va")]  // the outside diameter only
        public void ReverseAltitudeReading_TakesTheOneDiameterGiven(string altitude, string reading, string outside, string inside, string expected)
        {
            var doc = PluginFixture.NewDrawing();
            var pipe = Pipe(doc, "3601", outside, inside);
            var p = Insert(doc, "3151", 5, 0, "Altitude=" + altitude, "Atskaita=" + reading);
            PluginFixture.Answer(H(p), H(pipe));

            MyCommands.AppFunctions.ReverseAltitudeReading();

            // Inside diameter 200 alone: 10.00 + 0.20 = 10.20, with "ava" turned into "avv".
            // Outside diameter 315 alone with an unreadable inside one: 10.000 - 0.315 = 9.685,
            // with "vv" turned into "va".
            Assert.Equal(expected, Attributes(doc, p)["Altitude"] + " " + Attributes(doc, p)["Atskaita"]);
        }

        // ---- STK2_ALTITUDZIU_PRIEAUGIS ----

        /// <summary>A block of the code with an attribute for each of its catalogue properties, the altitude given.</summary>
        private static ObjectId Coded(Document doc, string code, double x, string altitude) =>
            Insert(doc, code, x, 0, MyCommands.DataSet.TIO.FindByKodas(code).SavybiuSarasas.Select(s => s + "=" + (s == "Altitude" ? altitude : "")).ToArray());

        [Fact]
        public void DH_AddsTheIncrementToEveryNumericAltitude()
        {
            var doc = PluginFixture.NewDrawing();
            // Coded gives each block every property attribute listed in the catalogue for code
            // 2131, so only Altitude carries a value.
            var a = Coded(doc, "2131", 0, "12.3");
            var b = Coded(doc, "2131", 5, "12.345");
            var c = Coded(doc, "2131", 10, "abc");
            var d = Coded(doc, "2131", 15, "");
            // a wrong increment is asked again
            PluginFixture.Answer("ALL", "x", "0.5");

            // "ALL" selects every block; the increment "x" is refused with a prompt to try again
            // before 0.5 is taken.
            MyCommands.AppFunctions.DH();

            // 12.3 + 0.5 is written as 12.80, at least two decimals, while 12.345 + 0.5 keeps
            // three, 12.845; non-numeric and empty values are left as they were.
            Assert.Equal(new[] { "12.80", "12.845", "abc", "" }, new[] { a, b, c, d }.Select(id => Attributes(doc, id)["Altitude"]));
            // a height point's insertion Z follows its altitude
            Assert.Equal(new[] { 12.8, 12.845 }, All<BlockReference>(doc).Take(2).Select(r => r.Position.Z));
            // The summary reports 2 changed, 1 skipped as non-numeric and 1 skipped as empty.
            string output = PluginFixture.Output.ToString();
            Assert.Contains("Requires numeric value", output);
            Assert.Contains("„H_*“: 2 vnt. \nNepakeista, nes reikšmė nėra skaitinė: 1 vnt. \nNepakeista, nes reikšmė yra tuščia: 1 vnt.", output);
        }

        // ---- STK2_PIKETAI_AUKSCIU_TASKAI ----

        [Fact]
        public void PiketaiAuksciuTaskai_MakesAHeightPointOfEachPicket()
        {
            var doc = PluginFixture.NewDrawing();
            Insert(doc, "PIKETAS", 0, 0, "KODAS=2132", "AUKSTIS=12.34");
            // The fourth argument's code is not in the catalogue, so the fallback code applies.
            Insert(doc, "PIKETAS", 5, 0, "KODAS=x", "AUKSTIS=11.00"); // an unknown code: 2131
            Insert(doc, "X", 9, 0, "KODAS=2132", "AUKSTIS=1.00");      // not a picket: filtered out
            // The selection also takes the "X" block, which must not match because it is not named
            // PIKETAS.
            PluginFixture.Answer("ALL");

            MyCommands.AppFunctions.PiketaiAuksciuTaskai();

            // The three inserted blocks are skipped and the rest are the new height points; each
            // takes the picket's code as block name and layer, its AUKSTIS as Altitude, and the
            // picket's position.
            var made = All<BlockReference>(doc).Skip(3).ToList();
            Assert.Equal(new[] { "2132 2132 12.34 0,0", "2131 2131 11.00 5,0" },
                made.Select(r => r.Name + " " + r.Layer + " " + Attributes(doc, r.ObjectId)["Altitude"] + " " + At(r.Position)));
            // The count of 2 excludes the filtered "X" block.
            Assert.Contains("Sukurta aukščio taškų: 2 vnt.", PluginFixture.Output.ToString());
        }

        // ---- STK2_MATAVIMO_TASKU_DATA_LAIKAS ----

        [Fact]
        public void MeasurePointDateTimeReport_GivesEachDaysFirstAndLastTime()
        {
            var doc = PluginFixture.NewDrawing();
            // The sample block gives the block name to match; other blocks of that name count, and
            // MT2 does not.
            var sample = Insert(doc, "MT", 0, 0, "DATA=2024-05-03", "LAIKAS=09:05");
            Insert(doc, "MT", 1, 0, "DATA=2024-05-03", "LAIKAS=08:15");
            // This block uses the DATE and TIME tags in place of DATA and LAIKAS, and it is still
            // read.
            Insert(doc, "MT", 2, 0, "DATE=2024-05-02", "TIME=11:40");
            Insert(doc, "MT", 3, 0, "DATA=2024-05-03", "LAIKAS=x");     // not a time: skipped
            Insert(doc, "MT2", 4, 0, "DATA=2024-05-01", "LAIKAS=10:00"); // another block: filtered out
            PluginFixture.Answer(H(sample), "ALL");

            try
            {
                MyCommands.AppFunctions.MeasurePointDateTimeReport();
            }
            catch (TypeInitializationException e) when (e.StackTrace.Contains("Clipboard.SetText"))
            {
                // Under Mono with no X display the report can't be put on the clipboard: it was made, but can't be read.
                return;
            }
            // Days are listed in ascending order, each with its earliest and latest time; a day
            // with one time shows it as both ends.
            Assert.Contains("\n2024-05-02, 11:40–11:40; 2024-05-03, 08:15–09:05", PluginFixture.Output.ToString());
        }

        [Fact]
        public void MeasurePointDateTimeReport_MakesNoReportWithoutAValidDateAndTime()
        {
            var doc = PluginFixture.NewDrawing();
            // The first block's date is not a valid calendar date and the second has no time, so
            // no block gives a usable pair.
            var sample = Insert(doc, "MT", 0, 0, "DATA=2024-13-45", "LAIKAS=09:05");
            Insert(doc, "MT", 1, 0, "DATA=2024-05-03");
            PluginFixture.Answer(H(sample), "ALL");

            // With no report to put on the clipboard, this run needs no guard for the missing X
            // display.
            MyCommands.AppFunctions.MeasurePointDateTimeReport();

            Assert.Contains("Ataskaita nesukurta!", PluginFixture.Output.ToString());
        }
    }
}
