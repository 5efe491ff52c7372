using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using static SkaiTopas.Tests.Drawings;

namespace SkaiTopas.Tests
{
    /// <summary>Geometry editing: fitting, flattening and converting polylines, splitting, buffering, joining and splitting hatches.</summary>
    public class GeometryEditingTests
    {
        private static MyDwgFunctions F => MyCommands.AppFunctions;

        private static string Said => PluginFixture.Output.ToString();

        /// <summary>A polyline from "x,y[,bulge] x,y ..." vertices.</summary>
        private static Polyline Pl(string vertices, bool closed = false)
        {
            var pl = new Polyline();
            foreach (string v in vertices.Split(' '))
            {
                // Invariant culture keeps "." as the decimal sign whatever the locale. A double
                // space between vertices gives an empty item that fails to parse.
                double[] d = v.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                // The bulge is optional and defaults to 0; widths are 0.
                pl.AddVertexAt(pl.NumberOfVertices, new Point2d(d[0], d[1]), d.Length > 2 ? d[2] : 0, 0, 0);
            }
            pl.Closed = closed;
            return pl;
        }

        /// <summary>A hatch of square loops "x0,y0,size": external loops, holes with "-" before, plain loops with "+".</summary>
        private static Hatch Squares(params string[] squares)
        {
            var h = new Hatch();
            h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            foreach (string s in squares)
            {
                double[] d = s.TrimStart('-', '+').Split(',').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
                // "-" marks a hole (Outermost), "+" a plain loop (Default), no sign an external
                // loop. The sign is trimmed before parsing.
                var type = s[0] == '-' ? HatchLoopTypes.Outermost : s[0] == '+' ? HatchLoopTypes.Default : HatchLoopTypes.External;
                var loop = new HatchLoop(type | HatchLoopTypes.Polyline);
                // The fifth corner repeats the first so the loop closes on its start.
                foreach (var p in new[] { (0, 0), (1, 0), (1, 1), (0, 1), (0, 0) })
                {
                    loop.Polyline.Add(new BulgeVertex(new Point2d(d[0] + p.Item1 * d[2], d[1] + p.Item2 * d[2]), 0));
                }
                h.AppendLoop(loop);
            }
            return h;
        }

        /// <summary>The entity on the layer of a catalogue code (3125 is in the catalogue).</summary>
        private static T Coded<T>(Document doc, T entity, string code = "3125") where T : Entity
        {
            Tables(doc, new string[0], code);
            entity.Layer = code;
            return entity;
        }

        /// <summary>
        /// Runs a test on a catalogue of its own: code 9001, an object with the property Medz that has ID points, and
        /// a drawing holding its layer, linetype and block (with the Medz attribute).
        /// </summary>
        private static void WithCatalogue(Action<Document> test)
        {
            Document doc = PluginFixture.NewDrawing();
            // The shared catalogue is put back in finally, so later tests see it even when this
            // one fails.
            SkaiTopasDataSet catalogue = MyCommands.DataSet;
            // SavybiuID 404 ties object 9001 to the Medz property set with ID 404.
            MyCommands.DataSet = CatalogueOf("<SkaiTopasDataSet><TIOS><ID>404</ID><Pavadinimas>Medz</Pavadinimas></TIOS><TIO><Kodas>9001</Kodas>" +
                "<Geometrinis_elementas>Plotas</Geometrinis_elementas><SavybiuID>404</SavybiuID><IdTaskas>true</IdTaskas></TIO></SkaiTopasDataSet>");
            try
            {
                Tables(doc, new[] { "9001" });
                DefineBlock(doc, "9001", "Medz");
                test(doc);
            }
            finally
            {
                MyCommands.DataSet = catalogue;
            }
        }

        /// <summary>Links an entity to its ID point by a GUID and gives it the value of Medz.</summary>
        private static void Link(Document doc, Entity entity, BlockReference idPoint, string guid)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                tr.GetObject(entity.ObjectId, OpenMode.ForWrite);
                entity.AttachXDataGKTR2020(tr, new Dictionary<string, string> { { "Medz", "Pl" } });
                entity.SaveLinkGuidGKTR2020(tr, guid);
                // The same GUID on both ends links the entity to its ID point.
                idPoint.SaveLinkGuidGKTR2020(tr, guid);
                tr.Commit();
            }
        }

        private static string Guid(Document doc, Entity entity)
        {
            // Only reads; the transaction ends without commit.
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                return entity.GetLinkGuidGKTR2020(tr);
            }
        }

        private static IEnumerable<Point2d> Vertices(Polyline pl) => Enumerable.Range(0, pl.NumberOfVertices).Select(pl.GetPoint2dAt);

        /// <summary>
        /// Pairs each vertex with the next, so a closed polyline's closing segment has no middle
        /// here.
        /// </summary>
        private static IEnumerable<Point2d> Middles(Polyline pl) =>
            Vertices(pl).Zip(Vertices(pl).Skip(1), (a, b) => new Point2d((a.X + b.X) / 2, (a.Y + b.Y) / 2));

        // ---- STK2_GLUDINT_LANKAIS ----

        [Fact]
        public void FitPolylineReplacesPolylinesByArcsThroughTheirVertices()
        {
            Document doc = PluginFixture.NewDrawing();
            Polyline open = Pl("0,0 10,5 20,0 30,5"), closed = Pl("0,20 10,20 10,30 0,30", true);
            string[] h = Add(doc, open, closed, new Line(new Point3d(0, -10, 0), new Point3d(10, -10, 0)));
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                ((Polyline)tr.GetObject(open.ObjectId, OpenMode.ForWrite)).SaveLinkGuidGKTR2020(tr, "abc");
                tr.Commit();
            }
            PluginFixture.Answer(string.Join(" ", h));
            F.FitPolyline();
            List<Polyline> pls = All<Polyline>(doc);
            Assert.Equal(2, pls.Count);
            Assert.True(open.IsErased && closed.IsErased);
            Assert.All(pls, p => Assert.True(p.HasBulges));
            // This and the GUID check rely on the replacements coming back in the order of their
            // originals. The line is left alone, so there are only 2.
            Assert.Equal(new[] { false, true }, pls.Select(p => p.Closed));
            // The arcs must pass through every old vertex.
            Assert.All(Vertices(open).Concat(Vertices(closed)), v => Assert.Contains(pls.SelectMany(Vertices), w => w.GetDistanceTo(v) < 1e-9));
            Assert.Equal("abc", Guid(doc, pls[0]));
            Assert.Contains("nugludintos lankais: 2 vnt.", Said);
        }

        // ---- STK2_LANKAI_LAUZTEM ----

        [Fact]
        public void PolylinesRemoveBulgesReplacesArcsByChordsWithinTheDeviation()
        {
            Document doc = PluginFixture.NewDrawing();
            // A half circle of radius 5 about (5,0), and a polyline of lines only.
            Polyline arc = Pl("0,0,1 10,0"), arc2 = Pl("0,10,-0.5 10,10 20,10"), straight = Pl("0,20 10,20");
            string[] h = Add(doc, arc, arc2, straight);
            PluginFixture.Answer(string.Join(" ", h), "-1", "0.01");
            F.PolylinesRemoveBulges();
            Assert.False(arc.HasBulges || arc2.HasBulges);
            // A 0.01 deviation on radius 5 lets each chord span at most about 0.126 rad, so the
            // half circle needs about 25 chords. More than 10 is a loose bound.
            Assert.True(arc.NumberOfVertices > 10);
            // The chords' middles lie within 0.01 of the arcs (radius 5 about 5,0 and 6.25 about 5,6.25).
            Assert.All(Middles(arc), m => Assert.InRange(5 - m.GetDistanceTo(new Point2d(5, 0)), 0, 0.0101));
            // A bulge of -0.5 on the 10 long chord gives a sagitta of 2.5 and a radius of (25 +
            // 6.25) / 5 = 6.25. Only middles with x under 10 belong to the arc; the segment from
            // (10,10) to (20,10) is straight.
            Assert.All(Middles(arc2).Where(m => m.X < 10), m => Assert.InRange(6.25 - m.GetDistanceTo(new Point2d(5, 6.25)), 0, 0.0101));
            // The straight polyline keeps its two vertices and is not counted in the message.
            Assert.Equal(2, straight.NumberOfVertices);
            Assert.Contains("lankai pakeisti į laužtes: 2 vnt.", Said);
        }

        [Fact]
        public void PolylinesRemoveBulgesWithTheKeywordTakesOnlyCatalogueObjects()
        {
            Document doc = PluginFixture.NewDrawing();
            Polyline coded = Coded(doc, Pl("0,0,1 10,0")), plain = Pl("0,10,1 10,10");
            string[] h = Add(doc, coded, plain);
            PluginFixture.Answer("T", string.Join(" ", h), "");
            F.PolylinesRemoveBulges();
            // Only the polyline on a catalogue layer loses its bulges.
            Assert.False(coded.HasBulges);
            Assert.True(plain.HasBulges);
            Assert.Contains(": 1 vnt.", Said);
        }

        // ---- STK2_POLI2D_POLI ----

        [Fact]
        public void Polyline2dToPolylineConvertsSimpleFittedAndSplinePolylines()
        {
            Document doc = PluginFixture.NewDrawing();
            Polyline2d simple = Pl("0,0 10,0 10,10").ConvertTo(false), fitted = Pl("0,20 10,25 20,20").ConvertTo(false);
            Polyline2d spline = Pl("0,40 10,50 20,40 30,50").ConvertTo(false);
            fitted.CurveFit();
            spline.PolyType = Poly2dType.CubicSplinePoly;
            var poly3d = new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection { new Point3d(0, 60, 1), new Point3d(9, 60, 2) }, false);
            string[] h = Add(doc, simple, fitted, spline, poly3d);
            PluginFixture.Answer(string.Join(" ", h));
            F.Polyline2dToPolyline();
            Assert.Empty(All<Polyline2d>(doc));
            // The 3D polyline is not converted.
            Assert.Single(All<Polyline3d>(doc));
            List<Polyline> pls = All<Polyline>(doc);
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10) }, Vertices(pls[0]));
            Assert.True(pls[1].HasBulges);
            // The spline is flattened to straight segments but keeps its end points.
            Assert.False(pls[2].HasBulges);
            Assert.True(pls[2].NumberOfVertices > 8);
            Assert.Equal(new Point2d(0, 40), pls[2].GetPoint2dAt(0));
            Assert.Equal(new Point2d(30, 50), pls[2].GetPoint2dAt(pls[2].NumberOfVertices - 1));
            Assert.Contains("pakeistos į polilinijas: 3 vnt.", Said);
        }

        // ---- STK2_POLI_POLI3D ----

        [Fact]
        public void PolylineTo3DpolylineTakesHeightsFromPointsAndInterpolatesBetween()
        {
            Document doc = PluginFixture.NewDrawing();
            Polyline open = Pl("0,0 10,0 30,0"), square = Pl("50,0 60,0 60,10 50,10", true), loose = Pl("0,20 10,20");
            string[] h = Add(doc, open, square, loose);
            Add(doc, new DBPoint(new Point3d(0, 0, 10)), new DBPoint(new Point3d(30.01, 0, 12)), new DBPoint(new Point3d(60, 0, 5)),
                new DBPoint(new Point3d(50, 10, 7)), new DBPoint(new Point3d(0, 20, 1)));
            PluginFixture.Answer(string.Join(" ", h));
            F.PolylineTo3Dpolyline();
            List<Polyline3d> p3 = All<Polyline3d>(doc);
            // The loose polyline has a point at one end only, so it yields no 3D polyline, yet the
            // message still counts it as picked.
            Assert.Equal(2, p3.Count);
            Assert.All(p3, p => Assert.Equal("_ST_Poli3D", p.Layer));
            Point3d[] first = Corners(p3[0]), second = Corners(p3[1]);
            // The end vertices take 10 and 12; the point at 30.01 still counts for the vertex at
            // 30. The vertex at 10 gets 10 + 2 * 10 / 30 = 10.67.
            Assert.Equal(new[] { 10, 10.67, 12 }, first.Select(p => Math.Round(p.Z, 2)));
            // Along the closed square the heights are 5 at (60,0) and 7 at (50,10). The corners
            // (60,10) and (50,0) each lie 10 of the 20 units between them, so both get 6. The
            // expected corners start at (60,0), not at the first vertex (50,0).
            Assert.Equal(new[] { new Point3d(60, 0, 5), new Point3d(60, 10, 6), new Point3d(50, 10, 7), new Point3d(50, 0, 6) }, second);
            Assert.True(p3[1].Closed);
            Assert.Contains("Parinkta polilinijų – 3 vnt. Sukurta 3D polilinijų – 2 vnt.", Said);
        }

        [Fact]
        public void PolylineTo3DpolylineWithoutPointsSaysSo()
        {
            Document doc = PluginFixture.NewDrawing();
            PluginFixture.Answer(Add(doc, Pl("0,0 10,0"))[0]);
            F.PolylineTo3Dpolyline();
            Assert.Empty(All<Polyline3d>(doc));
            Assert.Contains("nėra TAŠKŲ", Said);
        }

        /// <summary>
        /// A closed 3D polyline's end parameter comes back to the first vertex, so it takes one
        /// index fewer than an open one.
        /// </summary>
        private static Point3d[] Corners(Polyline3d p) =>
            Enumerable.Range(0, (int)Math.Round(p.EndParam) + (p.Closed ? 0 : 1)).Select(i => p.GetPointAtParameter(i)).ToArray();

        // ---- STK2_SKAIDYT_LINIJA ----

        [Theory]
        [InlineData("5,1", "0,0 5,0|5,0 10,0 20,0", "suskaidytas")]
        [InlineData("V", "0,0 10,0|10,0 20,0", "suskaidytas")]
        [InlineData("0.03,0", "0,0 10,0 20,0", "nesuskaidytas")]
        public void DivideLinearObjectSplitsAtThePickedPointOrAtEveryVertex(string answer, string pieces, string message)
        {
            Document doc = PluginFixture.NewDrawing();
            // The line is picked first to draw the error message; only the polyline is split.
            string[] h = Add(doc, new Line(new Point3d(0, -5, 0), new Point3d(20, -5, 0)), Coded(doc, Pl("0,0 10,0 20,0")));
            PluginFixture.Answer(h[0], h[1], answer);
            F.DivideLinearObject();
            Assert.Contains("Klaida! Parink poliliniją!", Said);
            // The coordinates are written in the current culture, which holds only because every
            // one is a whole number.
            Assert.Equal(pieces, string.Join("|", All<Polyline>(doc).Select(p => string.Join(" ", Vertices(p).Select(v => v.X + "," + v.Y)))));
            // Replace lets the message match with or without "Linijinis".
            Assert.Contains("EO " + message, Said.Replace("Linijinis EO", "EO"));
        }

        [Fact]
        public void DivideLinearObjectSplitsAPolylineOffTheCatalogueToo()
        {
            Document doc = PluginFixture.NewDrawing();
            string h = Add(doc, Pl("0,0 10,0 20,0"))[0];
            PluginFixture.Answer(h, "V");
            F.DivideLinearObject();
            Assert.Equal("0,0 10,0|10,0 20,0", string.Join("|", All<Polyline>(doc).Select(p => string.Join(" ", Vertices(p).Select(v => v.X + "," + v.Y)))));
        }

        // ---- STK2_LAUZTE_BLOKAIS ----

        /// <summary>A reference of block B (or the block named first) at (x,y) with attributes "TAG=value".</summary>
        private static BlockReference Ref(Document doc, double x, double y, params string[] attributes)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // An answer without "=" names the block; otherwise B is used. A value holding "="
                // would be cut at it.
                string name = attributes.Length > 0 && !attributes[0].Contains("=") ? attributes[0] : "B";
                attributes = attributes.Where(a => a.Contains("=")).ToArray();
                var blocks = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForWrite);
                // The definition is made once per name, with no attribute definitions; attributes
                // go straight onto each reference.
                if (!blocks.Has(name))
                {
                    var def = new BlockTableRecord { Name = name };
                    blocks.Add(def);
                    tr.AddNewlyCreatedDBObject(def, true);
                }
                var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                var br = new BlockReference(new Point3d(x, y, 0), blocks[name]);
                space.AppendEntity(br);
                tr.AddNewlyCreatedDBObject(br, true);
                foreach (string[] a in attributes.Select(t => t.Split('=')))
                {
                    var ar = new AttributeReference(br.Position, a[1], a[0], doc.Database.Textstyle);
                    br.AttributeCollection.AppendAttribute(ar);
                    tr.AddNewlyCreatedDBObject(ar, true);
                }
                tr.Commit();
                return br;
            }
        }

        [Fact]
        public void DrawPolylineByBlockRefPositionsJoinsTheNumbersBetweenTheTwoPicked()
        {
            Document doc = PluginFixture.NewDrawing();
            string line = Add(doc, new Line(new Point3d(0, -5, 0), new Point3d(9, -5, 0)))[0];
            Ref(doc, 1, 1, "NR=3", "KODAS=B");
            Ref(doc, 0, 0, "NR=1", "KODAS=A");
            Ref(doc, 10, 0, "NR=2", "KODAS=A");
            Ref(doc, 10, 10, "NR=3", "KODAS=A");
            Ref(doc, 5, 5, "NR=5", "KODAS=A");
            Ref(doc, 5, -5, "KODAS=A"); // no number: passed over
            Ref(doc, 20, 20, "NR=2", "KODAS=A").Visible = false;
            BlockReference start = Ref(doc, 0, 10, "NR=4", "KODAS=A");
            PluginFixture.Answer(line, start.Handle.ToString(), "0,0");
            F.DrawPolylineByBlockRefPositions();
            Assert.Contains("Klaida! Parink bloką!", Said);
            Polyline pl = All<Polyline>(doc).Single();
            // Vertices run in ascending number, from 1 at the picked point to 4 at the start
            // block. The expected shape leaves out the KODAS=B reference, the hidden NR=2 and
            // NR=5, which lies beyond 4.
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10) }, Vertices(pl));
        }

        [Theory]
        [InlineData("NR=4", "NR=4", "numeriai yra lygūs")]
        [InlineData("NR=4", "NR=x", "pabaigos bloko numeris nėra skaičius")]
        [InlineData("NR=4", "KODAS=4", "pabaigos bloko numeris nėra skaičius")]
        [InlineData("NR=x", "NR=1", "pradžios bloko numeris nėra skaičius")]
        [InlineData("KODAS=4", "NR=1", "neturi atributo")]
        public void DrawPolylineByBlockRefPositionsNeedsTwoDifferentNumbers(string first, string last, string message)
        {
            Document doc = PluginFixture.NewDrawing();
            BlockReference a = Ref(doc, 0, 0, first), b = Ref(doc, 10, 0, last);
            PluginFixture.Answer(a.Handle.ToString(), b.Handle.ToString());
            F.DrawPolylineByBlockRefPositions();
            Assert.Empty(All<Polyline>(doc));
            Assert.Contains(message, Said);
        }

        // ---- STK2_SUKURT_TERITORIJA ----

        [Fact]
        public void InflatePolylinesBuffersAndUnitesThemIntoOneSolidHatch()
        {
            Document doc = PluginFixture.NewDrawing();
            string[] h = Add(doc, Pl("0,0 10,0"), Pl("10,0 20,0"), Pl("0,10 10,10"), Pl("40,0 50,0 50,10 40,10", true),
                new Line(new Point3d(0, 30, 0), new Point3d(9, 30, 0)));
            // Square joins asked for, then round ones again.
            PluginFixture.Answer(string.Join(" ", h), "K", "N", "L", "1", "0.001", "0.0001");
            F.InflatePolylines();
            Hatch hatch = All<Hatch>(doc).Single();
            Assert.Equal("SOLID", hatch.PatternName);
            // The two polylines meeting at (10,0) form one loop. The square's band adds an outer
            // loop and a hole. The line is not buffered.
            Assert.Equal(4, hatch.NumberOfLoops);
            // Two capsules of radius 1 (lengths 20 and 10) and a band 2 wide round the square (12x12 with round corners, less 8x8).
            double area = 2 * 30 + 2 * Math.PI + 144 - 4 + Math.PI - 64;
            // Arcs drawn by chords lose a little area and never add any, so the range lies just
            // under the exact value.
            Assert.InRange(hatch.Area, area - 0.05, area);
            // The source polylines stay in the drawing.
            Assert.Equal(4, All<Polyline>(doc).Count);
        }

        [Theory]
        [InlineData("0,0 10,0", "10,0 10,10")]
        [InlineData("10,0 0,0", "10,0 10,10")]
        [InlineData("10,0 0,0", "10,10 10,0")]
        [InlineData("0,0 10,0", "10,10 10,0")]
        public void InflatePolylinesJoinsLinesMeetingEndToEnd(string first, string second)
        {
            Document doc = PluginFixture.NewDrawing();
            string[] h = Add(doc, Pl(first), Pl(second));
            // Square joins and flat ends: apart, the corner outside the bend would stay empty (area 39).
            PluginFixture.Answer(string.Join(" ", h), "K", "N", "1", "");
            F.InflatePolylines();
            // With a square corner the L covers 39 plus the 1 by 1 corner outside the bend, 40 in
            // all. The four cases reverse either polyline, so the ends must match whichever way
            // each runs.
            Assert.InRange(All<Hatch>(doc).Single().Area, 39.5, 40);
        }

        // ---- STK2_PLOTU_SUJUNGIMAS, STjoinHatch ----

        [Fact]
        public void JoinHatchUnitesTouchingHatchesIntoTheFirst()
        {
            Document doc = PluginFixture.NewDrawing();
            string[] h = Add(doc, Squares("0,0,10"), Squares("10,0,10"), Squares("10,10,10"), Pl("0,-5 9,-5"));
            // The polyline answer draws the error message; then h[0] is the hatch kept, then the
            // selection.
            PluginFixture.Answer(h[3], h[0], string.Join(" ", h.Take(3)));
            F.JoinHatch();
            Assert.Contains("Klaida! Parink brūkšniavimą!", Said);
            Hatch kept = All<Hatch>(doc).Single();
            Assert.Equal(h[0], kept.Handle.ToString());
            Assert.Equal(1, kept.NumberOfLoops);
            // Three 10 squares sharing edges merge into one loop of 300. The count of 2 leaves out
            // the kept hatch, though it is in the selection too.
            Assert.Equal(300, kept.Area, 6);
            Assert.Contains("Prijungta brūkšniavimų – 2 vnt., ištrinta ID taškų – 0 vnt.", Said);
        }

        [Theory]
        [InlineData("", 2, 100, "daugianaris brūkšniavimas neleidžiamas")]
        [InlineData("T", 1, 200, "Prijungta brūkšniavimų – 1 vnt.")]
        [InlineData("same", 2, 100, "yra tas pats objektas")]
        public void JoinHatchJoinsApartHatchesOnlyWhenAllowed(string answer, int hatches, double area, string message)
        {
            Document doc = PluginFixture.NewDrawing();
            string[] h = Add(doc, Squares("0,0,10"), Squares("50,0,10"));
            // "same" gives the kept hatch as the one to join. Otherwise the answer comes first,
            // then the kept hatch, then both. Without "T" hatches apart are not joined.
            PluginFixture.Answer(answer == "same" ? new[] { h[0], h[0] } : new[] { answer, h[0], h[0] + " " + h[1] });
            F.JoinHatch();
            Assert.Equal(hatches, All<Hatch>(doc).Count);
            Assert.Equal(area, All<Hatch>(doc)[0].Area, 6);
            Assert.Contains(message, Said);
        }

        // ---- STK2_PLOTO_SKAIDYMAS, STsplitHatch ----

        [Fact]
        public void SplitHatchCutsItAlongThePolyline()
        {
            Document doc = PluginFixture.NewDrawing();
            string[] h = Add(doc, Squares("0,0,20"), Pl("10,-5 10,25"), new Line(new Point3d(30, 0, 0), new Point3d(30, 20, 0)));
            // The line is refused as a cutter before the polyline is taken.
            PluginFixture.Answer(h[0], h[2], h[1]);
            F.SplitHatch();
            Assert.Contains("Klaida! Parink poliliniją!", Said);
            List<Hatch> parts = All<Hatch>(doc);
            Assert.Equal(2, parts.Count);
            // Cutting the 20 square at x = 10 leaves two 10 by 20 parts of 200 each, with origins
            // at their middles, x = 5 and 15.
            Assert.All(parts, p => Assert.Equal(200, p.Area, 1));
            Assert.All(parts, p => Assert.Equal("SOLID", p.PatternName));
            Assert.Equal(new[] { 5.0, 15.0 }, parts.Select(p => Math.Round(p.Origin.X, 2)).OrderBy(x => x));
            Assert.Contains("Brūkšniavimas suskaidytas į 2 vnt.", Said);
        }

        [Theory]
        [InlineData("Taip", 2, "suskaidytas į vienanarius (2 vnt.)")]
        [InlineData("Ne", 1, "Komanda nutraukta.")]
        public void SplitHatchParts(string answer, int hatches, string message)
        {
            Document doc = PluginFixture.NewDrawing();
            string h = Add(doc, Squares("0,0,10", "20,0,10"))[0];
            PluginFixture.Answer(h, answer);
            F.SplitHatch();
            Assert.Equal(hatches, All<Hatch>(doc).Count);
            // Integer division gives 100 for two parts and 200 for one.
            Assert.All(All<Hatch>(doc), p => Assert.Equal(200 / hatches, p.Area, 6));
            Assert.Contains(message, Said);
        }

        [Fact]
        public void JoinedAndSplitHatchesKeepTheirHoles()
        {
            Document doc = PluginFixture.NewDrawing();
            string[] h = Add(doc, new[] { "0,0", "10,0", "20,0", "20,10", "20,20", "10,20", "0,20", "0,10" }.Select(c => Squares(c + ",10")).ToArray());
            string cut = Add(doc, Pl("25,-5 25,35"))[0];
            PluginFixture.Answer(h[0], string.Join(" ", h));
            F.JoinHatch();
            Hatch ring = All<Hatch>(doc).Single();
            Assert.Equal(2, ring.NumberOfLoops);
            Assert.Equal(800, ring.Area, 6);
            // h[0] still names the hatch, since joining keeps the first.
            PluginFixture.Answer(h[0], cut);
            F.SplitHatch();
            List<Hatch> parts = All<Hatch>(doc);
            Assert.Equal(new[] { 1, 2 }, parts.Select(p => p.NumberOfLoops).OrderBy(n => n));
            // Eight 10 squares round a 10 hole make a ring of 900 - 100 = 800. The cut at x = 25
            // takes off a 5 by 30 strip of 150. The hole lies left of the cut, so the 650 part
            // keeps both loops.
            Assert.Equal(new[] { 150, 650.0 }, parts.Select(p => Math.Round(p.Area)).OrderBy(a => a));
        }

        [Theory]
        [InlineData("0,0,30 -10,10,10 40,0,10 60,0,10 -62,2,2", "800 100 96")]
        [InlineData("+0,0,30 +10,10,10 +40,0,10 +42,2,2", "800 96")]
        public void SplitHatchKeepsEachHoleWithItsOuterLoop(string loops, string areas)
        {
            Document doc = PluginFixture.NewDrawing();
            string h = Add(doc, Squares(loops.Split(' ')))[0];
            PluginFixture.Answer(h, "T");
            F.SplitHatch();
            // In the first case 900 - 100 = 800, the lone square gives 100, and 100 - 4 = 96, so
            // each hole goes with the loop round it. Plain loops nested in another are taken as
            // its holes the same way, which gives two hatches, not four. Areas come in loop order.
            Assert.Equal(areas, string.Join(" ", All<Hatch>(doc).Select(p => Math.Round(p.Area, 6))));
        }

        [Theory]
        [InlineData("0,0,20")]
        [InlineData("0,0,20 -5,5,10")] // with a hole
        public void SplitHatchByAPolylineMissingItLeavesIt(string loops)
        {
            Document doc = PluginFixture.NewDrawing();
            string[] h = Add(doc, Squares(loops.Split(' ')), Pl("30,-5 30,25"));
            PluginFixture.Answer(h);
            F.SplitHatch();
            // The cutter at x = 30 misses the square from 0 to 20, so the same hatch remains.
            Assert.Equal(h[0], All<Hatch>(doc).Single().Handle.ToString());
            Assert.Contains("nesuskaidytas, nes polilinija neskiria", Said);
        }

        // ---- the catalogue objects' data and ID points ----

        [Fact]
        public void DivideLinearObjectGivesEachPieceANewIdPointInItsMiddle()
        {
            WithCatalogue(doc =>
            {
                Polyline line = Coded(doc, Pl("0,0 10,0 20,0"), "9001");
                string h = Add(doc, line)[0];
                BlockReference id = Ref(doc, 2, 0, "9001", "Medz=Pl");
                // The new ID points must take this scale.
                id.ScaleFactors = new Scale3d(2);
                Link(doc, line, id, "g1");
                PluginFixture.Answer(h, "V");
                F.DivideLinearObject();
                List<Polyline> pieces = All<Polyline>(doc);
                List<BlockReference> ids = All<BlockReference>(doc);
                Assert.True(id.IsErased);
                // The old ID point goes, and each piece gets one at its middle, (5,0) and (15,0).
                Assert.Equal(new[] { new Point3d(5, 0, 0), new Point3d(15, 0, 0) }, ids.Select(b => b.Position));
                Assert.All(ids, b => Assert.Equal(2, b.ScaleFactors.X));
                Assert.Equal(pieces.Select(p => Guid(doc, p)), ids.Select(b => Guid(doc, b)));
                // Each piece gets a new GUID, neither empty nor the old "g1".
                Assert.Equal(2, pieces.Select(p => Guid(doc, p)).Where(g => g.Length > 0 && g != "g1").Distinct().Count());
            });
        }

        [Fact]
        public void SplitHatchGivesEachPartTheDataAndALabelOfItsOwn()
        {
            WithCatalogue(doc =>
            {
                Hatch area = Coded(doc, Squares("0,0,20"), "9001");
                string[] h = Add(doc, area, Pl("10,-5 10,25"));
                BlockReference id = Ref(doc, 10, 10, "9001", "Medz=Pl");
                Link(doc, area, id, "g1");
                PluginFixture.Answer(h);
                F.SplitHatch();
                List<Hatch> parts = All<Hatch>(doc);
                List<BlockReference> labels = All<BlockReference>(doc);
                Assert.True(id.IsErased);
                Assert.All(parts, p => Assert.Equal("Pl", p.GetXDataValueGKTR2020("Medz")));
                // Each part's label sits at the part's origin and shares its GUID.
                Assert.Equal(parts.Select(p => p.Origin), labels.Select(b => new Point2d(b.Position.X, b.Position.Y)));
                Assert.Equal(parts.Select(p => Guid(doc, p)), labels.Select(b => Guid(doc, b)));
                Assert.Equal(2, labels.Select(b => Guid(doc, b)).Distinct().Count());
            });
        }

        [Fact]
        public void JoinHatchErasesTheIdPointsOfTheJoinedHatchesOnly()
        {
            WithCatalogue(doc =>
            {
                Hatch kept = Coded(doc, Squares("0,0,10"), "9001"), joined = Coded(doc, Squares("10,0,10"), "9001");
                string[] h = Add(doc, kept, joined);
                BlockReference keptId = Ref(doc, 5, 5, "9001", "Medz=Pl"), joinedId = Ref(doc, 15, 5, "9001", "Medz=Pl");
                Link(doc, kept, keptId, "g1");
                Link(doc, joined, joinedId, "g2");
                PluginFixture.Answer(h[0], h[1]);
                F.JoinHatch();
                // Only the joined hatch's ID point goes; the kept hatch keeps its own.
                Assert.True(joinedId.IsErased && joined.IsErased);
                Assert.False(keptId.IsErased);
                Assert.Contains("ištrinta ID taškų – 1 vnt.", Said);
            });
        }
    }
}
