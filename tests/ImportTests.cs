/*
 * Tests for the point, shapefile and orthophoto imports that skip the file dialogs. Point rows are
 * given as string arrays to the public parser, and the private placing method is called through
 * reflection. Shapefiles are written to fresh temp folders with NetTopologySuite and passed to
 * SHP_Import as paths. Orthophoto tiles are placeholder files found by InsertORT10LT from queued
 * picks. Each result is read back from model space by Entities, one descriptive string per entity,
 * so one assertion compares a whole drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;
using static SkaiTopas.Tests.Drawings;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace SkaiTopas.Tests
{
    /// <summary>
    /// Importing points (STK2_TASKU_IMPORTAS), shapefiles (STK2_SHP_IMPORTAS) and orthophoto tiles (STK2_ORT10LT).
    /// The file picks go through WinForms dialogs, so each test runs the job's logic after the pick on files it
    /// writes itself.
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// A default factory builds the NetTopologySuite geometries written to the shapefiles.
        /// </summary>
        private static readonly GeometryFactory Gf = new GeometryFactory();

        private static string NewFolder(string name)
        {
            // The folder name is fixed for each test, and any folder left by an earlier run is
            // deleted, so each test starts from an empty folder.
            string dir = Path.Combine(Path.GetTempPath(), "skaitopas-tests-" + name);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Point block 3122 (a Taskas row of the catalogue) with the attributes the imports fill.</summary>
        private static void AddPointBlock(Document doc) => DefineBlock(doc, "3122", "Altitude", "Numeris");

        /// <summary>"Class layer x,y ..." of each entity in model space; a block adds the given attributes ("(h)": hidden).</summary>
        private static string[] Entities(Database db, params string[] tags)
        {
            // The strings follow model-space order: a 3122 block at (100,200) with Altitude 12.345
            // gives "BlockReference 3122 100,200 12.345". Tags the block lacks add nothing, and
            // hidden attributes are marked "(h)".
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                return ms.Cast<ObjectId>().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).Select(e =>
                {
                    string s = e.GetType().Name + " " + e.Layer;
                    if (e is BlockReference br)
                        s += " " + br.Position.X + "," + br.Position.Y + string.Concat(tags.Select(t => br.GetAttributeReference(tr, t, OpenMode.ForRead))
                            .Where(a => a != null).Select(a => " " + a.TextString + (a.Invisible ? "(h)" : "")));
                    if (e is DBPoint p) s += " " + p.Position.X + "," + p.Position.Y;
                    if (e is Polyline pl) s += " " + string.Join(" ", Enumerable.Range(0, pl.NumberOfVertices).Select(i => pl.GetPoint2dAt(i).X + "," + pl.GetPoint2dAt(i).Y));
                    // A hatch adds its pattern name, its loop types as integers joined by "+", and
                    // its area.
                    if (e is Hatch h) s += " " + h.PatternName + " " + string.Join("+", Enumerable.Range(0, h.NumberOfLoops).Select(i => (int)h.GetLoopAt(i).LoopType)) + " " + h.Area;
                    // A raster image adds the origin of its orientation and its width in drawing
                    // units.
                    if (e is RasterImage ri) s += " " + ri.Orientation.Origin.X + "," + ri.Orientation.Origin.Y + " " + ri.Width;
                    return s;
                }).ToArray();
            }
        }

        [Fact]
        public void PointImportPlacesEachPointOfTheFileAsTheBlockOfItsCode()
        {
            var doc = PluginFixture.NewDrawing();
            AddPointBlock(doc);
            // The rows use ';' with decimal commas and Y before X; they include a blank line, a
            // row with no code (which takes the default 3122) and a row with code 9999.
            string[] lines = { "Nr;Y;X;Z;Kodas", "1;200,00;100,00;12,345;3122", "", "2;210,50;101,25;13,1;", "3;220;102;14;9999" };
            var points = Dlg_PointImport.NuskaitykTaskus(lines, ";", "ID/Y/X/Z/C", ",", "3122", out int skipped);
            // The second slot receives the method's by-reference count, because Invoke writes
            // by-reference arguments back into the array.
            var args = new object[] { points, 0 };
            int imported = (int)typeof(Dlg_PointImport).GetMethod("ImportuokTaskus", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

            // Two blocks are placed, the by-reference count is 1 and one line is skipped.
            Assert.Equal((2, 1, 1), (imported, (int)args[1], skipped));
            // Y 200 and X 100 place the block at 100,200. Altitude 13,1 is written as 13.10 and
            // 12,345 keeps its three decimals. The 9999 row adds nothing to model space.
            Assert.Equal(new[] { "BlockReference 3122 100,200 12.345", "BlockReference 3122 101.25,210.5 13.10" }, Entities(doc.Database, "Altitude"));
        }

        [Theory]
        [InlineData("5,200.00,100.00,12.3,2131", ",", "ID/Y/X/Z/C", ".", "5 100 200 12.3 2131")]
        [InlineData("5\t100\t200", "Tab", "ID/X/Y", ".", "5 100 200  K")]
        [InlineData("  7   1,5  2,5 x  ", "Tarpas", "ID/X/Y/-/Z", ",", "7 1.5 2.5  K")]
        [InlineData("\"8\";\"3,5\";\"4\"", ";", "id/x/y", ",", "8 3.5 4  K")]
        public void PointFileLinesAreReadByTheColumnOrder(string line, string delimiter, string order, string decimalSymbol, string expected)
        {
            // Each expected string is number, X, Y, Z and code: "Tab" and "Tarpas" name the tab
            // and space delimiters, runs of spaces count as one, quotes are removed, the order is
            // read case-insensitively, a "-" column is ignored, a missing Z stays empty, and a
            // missing code takes "K".
            var p = Dlg_PointImport.NuskaitykTaskus(new[] { line }, delimiter, order, decimalSymbol, "K", out int skipped).Single();
            Assert.Equal(expected, p.Numeris + " " + p.X + " " + p.Y + " " + p.Z + " " + p.Kodas);
        }

        [Fact]
        public void PointFileColumnOrderWithoutXAndYIsRefused()
        {
            // The order names X but not Y, which the parser refuses before reading any row.
            Assert.Throws<ArgumentException>(() => Dlg_PointImport.NuskaitykTaskus(new[] { "1 2 3" }, " ", "ID/X/Z", ".", "", out int skipped));
        }

        [Fact]
        public void ShpImportDrawsLinesAreasAndPointsAlsoFromAZip()
        {
            string dir = NewFolder("shp");
            // The multi-line gives two polylines and the single line one, all on a layer named
            // after the file.
            Shapefile.WriteAllFeatures(new[]
            {
                Feature(Gf.CreateMultiLineString(new[] { Line(0, 0, 10, 0), Line(20, 0, 20, 10, 30, 10) }), ("NAME", "a")),
                Feature(Line(5, 5, 6, 6), ("NAME", "b")),
            }, Path.Combine(dir, "roads.shp"));
            var shell = Gf.CreateLinearRing(Coords(0, 0, 0, 100, 100, 100, 100, 0, 0, 0));
            var hole = Gf.CreateLinearRing(Coords(40, 40, 60, 40, 60, 60, 40, 60, 40, 40));
            // A 100 by 100 square with a 20 by 20 hole, so the hatch expects 10000 - 400 = 9600.
            Shapefile.WriteAllFeatures(new[] { Feature(Gf.CreatePolygon(shell, new[] { hole }), ("NAME", "p")) }, Path.Combine(dir, "areas.shp"));
            string zipped = NewFolder("shp-zip");
            Directory.CreateDirectory(Path.Combine(zipped, "data"));
            Shapefile.WriteAllFeatures(new[]
            {
                Feature(Gf.CreatePoint(new Coordinate(300, 400)), ("KODAS", "3122"), ("TIIIS_NR", "1"), ("Altitude", "98.76")),
                Feature(Gf.CreatePoint(new Coordinate(310, 410)), ("KODAS", "9999"), ("TIIIS_NR", "2"), ("Altitude", "0")),
            }, Path.Combine(zipped, "data", "wells.shp")); // in a folder of the zip
            string zip = Path.Combine(dir, "wells.zip");
            // The shapefile sits in a subfolder of the zip, so the import must search below the
            // zip's top level.
            ZipFile.CreateFromDirectory(zipped, zip);
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "not a shapefile");
            Directory.CreateDirectory(Path.Combine(dir, "wells"));
            // A folder already carries the zip's base name, so the import must neither extract
            // into it nor delete it.
            File.WriteAllText(Path.Combine(dir, "wells", "mine.txt"), "the user's own folder named like the zip");

            var doc = PluginFixture.NewDrawing();
            AddPointBlock(doc);
            // The text file is passed along with the shapefiles and must produce no entity.
            MyCommands.AppFunctions.SHP_Import(new[] { Path.Combine(dir, "roads.shp"), Path.Combine(dir, "areas.shp"), zip, Path.Combine(dir, "notes.txt") });

            // The 3122 point becomes a block with its Altitude, while the unknown 9999 point stays
            // a plain point on the file's layer.
            Assert.Equal(new[]
            {
                "Polyline roads 0,0 10,0", "Polyline roads 20,0 20,10 30,10", "Polyline roads 5,5 6,6",
                "Hatch areas SOLID 3+18 9600", // an outer loop and a hole
                "BlockReference 3122 300,400 98.76", "DBPoint wells 310,410",
            }, Entities(doc.Database, "Altitude"));
            // the folder the zip was extracted to is deleted; the user's folder of its name is kept
            Assert.Equal(new[] { Path.Combine(dir, "wells") }, Directory.GetDirectories(dir));
            Assert.True(File.Exists(Path.Combine(dir, "wells", "mine.txt")));
        }

        [Fact]
        public void ShpImportGivesCatalogueObjectsTheirBlockWithTheAttributesKept()
        {
            var doc = PluginFixture.NewDrawing();
            // a line code with properties, and a code of a point with a card (Kort_nr taken from Stac_nr when empty;
            // its Altitude, not in the file, stays empty)
            string line = MyCommands.DataSet.TIO.Rows.Cast<SkaiTopasDataSet.TIO_Row>().First(r => r.SavybiuSarasas.Contains("Busena") &&
                (r.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Polilinija || r.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas)).Kodas;
            string card = MyCommands.DataSet.TIO.CardNamesList.First();
            string dir = NewFolder("shp-tio");
            Shapefile.WriteAllFeatures(new[]
            {
                Feature(Line(0, 0, 40, 0, 40, 30), ("KODAS", line), ("TIIIS_NR", "1"), ("Busena", "v"), ("Altitude", "0"), ("Foo", "x")),
                Feature(Line(0, 10, 0, 20), ("KODAS", line), ("TIIIS_NR", "2"), ("Busena", "b"), ("Altitude", "1"), ("Foo", "x")),
            }, Path.Combine(dir, "pipes.shp"));
            Shapefile.WriteAllFeatures(new[]
            {
                Feature(Gf.CreatePoint(new Coordinate(5, 6)), ("KODAS", card), ("TIIIS_NR", "3"), ("Kort_nr", ""), ("Stac_nr", "S7")),
                Feature(Gf.CreatePoint(new Coordinate(7, 8)), ("KODAS", card), ("TIIIS_NR", "4"), ("Kort_nr", "K2"), ("Stac_nr", "S8")),
            }, Path.Combine(dir, "wells.shp"));
            Shapefile.WriteAllFeatures(new[] { Feature(Gf.CreatePolygon(Coords(0, 0, 0, 10, 10, 10, 10, 0, 0, 0)), ("KODAS", line), ("TIIIS_NR", "5"), ("Busena", "v")) },
                Path.Combine(dir, "zones.shp"));
            // The blocks are defined only after the files are written and before the import, and
            // the import fills their attributes.
            DefineBlock(doc, line, "Busena", "Altitude", "Foo");
            DefineBlock(doc, card, "Kort_nr");
            MyCommands.AppFunctions.SHP_Import(new[] { "pipes", "wells", "zones" }.Select(n => Path.Combine(dir, n + ".shp")).ToArray());

            // Each line gets a block at the middle of its length: the 70-long path 0,0-40,0-40,30
            // has its middle at 35,0, and the second line at 0,15. The empty Kort_nr takes S7 from
            // Stac_nr, while K2 is kept. The square zone gives a hatch whose layer and pattern are
            // both the code, with area 100, and a block at its centre 5,5.
            Assert.Equal(new[]
            {
                "Polyline " + line + " 0,0 40,0 40,30", "BlockReference " + line + " 35,0 v(h) 0",
                "Polyline " + line + " 0,10 0,20", "BlockReference " + line + " 0,15 b 1",
                "BlockReference " + card + " 5,6  S7", "BlockReference " + card + " 7,8  K2",
                "Hatch " + line + " " + line + " 3 100", "BlockReference " + line + " 5,5 v",
            }, Entities(doc.Database, "Busena", "Altitude", "Foo", "Kort_nr").Select(e => e.TrimEnd(' ')));
        }

        private static IFeature Feature(NetTopologySuite.Geometries.Geometry g, params (string, object)[] attributes)
        {
            // Attributes are added in the given order; each name may appear once.
            var table = new AttributesTable();
            foreach (var (name, value) in attributes) table.Add(name, value);
            return new NetTopologySuite.Features.Feature(g, table);
        }

        /// <summary>
        /// Pairs the numbers into coordinates; an odd trailing number is dropped.
        /// </summary>
        private static Coordinate[] Coords(params double[] xy) =>
            Enumerable.Range(0, xy.Length / 2).Select(i => new Coordinate(xy[2 * i], xy[2 * i + 1])).ToArray();

        private static LineString Line(params double[] xy) => Gf.CreateLineString(Coords(xy));

        [Fact]
        public void Ort10ltPlacesTheTileOfEachPickedPlaceFromTheDrawingsFolderOrTheSetFolder()
        {
            string dwgDir = NewFolder("ort-dwg"), ortDir = NewFolder("ort-set");
            // The two tiles are named differently and placed in different folders, so each must be
            // found in its own place.
            File.WriteAllText(Path.Combine(dwgDir, "43_37.tif"), "image");
            File.WriteAllText(Path.Combine(ortDir, "4437.sid"), "image");
            string dwg = Path.Combine(dwgDir, "plan.dwg");
            // The drawing is saved and reopened from disk so that it has a folder the command can
            // search.
            PluginFixture.NewDrawing().Database.SaveAs(dwg, DwgVersion.Current);
            Document doc = Application.DocumentManager.Open(dwg);
            // the same place twice (one image definition), then a tile found only in the set folder
            WithSetting("ORT10LT_Path", ortDir, () =>
            {
                // 417000 and 419999 fall in the same 5000-wide tile starting at 415000, and 420500
                // falls in the next one, which exists only in the set folder.
                foreach (string pick in new[] { "417000,6087000", "419999,6085001", "420500,6089999" })
                {
                    PluginFixture.Answer(pick);
                    MyCommands.AppFunctions.InsertORT10LT();
                }
            });

            Assert.Equal(new[]
            {
                "RasterImage _ORT10LT 415000,6085000 5000", "RasterImage _ORT10LT 415000,6085000 5000", "RasterImage _ORT10LT 420000,6085000 5000",
            }, Entities(doc.Database));
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The image dictionary must hold one definition per tile, keyed by the file name
                // and its folder name, so the repeated tile reuses its definition.
                var images = (DBDictionary)tr.GetObject(RasterImageDef.GetImageDictionary(doc.Database), OpenMode.ForRead);
                Assert.Equal(new[] { "43_37.tif (skaitopas-tests-ort-dwg)", "4437.sid (skaitopas-tests-ort-set)" }, images.Cast<DBDictionaryEntry>().Select(e => e.Key).OrderBy(k => k));
            }
        }

        [Theory]
        [InlineData("430000,6265000")]
        [InlineData("199000,6085000")]
        public void Ort10ltOutsideLithuaniaPlacesNoTile(string pick)
        {
            string ortDir = NewFolder("ort-out");
            File.WriteAllText(Path.Combine(ortDir, "46_73.tif"), "image");
            // The pick is queued through NewDrawing, and the command asks for it once.
            var doc = PluginFixture.NewDrawing(pick);
            // its message box (the message it ends with) can't open under Mono
            Exception shown = null;
            // The run is recorded as an exception rather than failing the test, because the
            // closing message box needs Windows Forms.
            WithSetting("ORT10LT_Path", ortDir, () => shown = Record.Exception(() => MyCommands.AppFunctions.InsertORT10LT()));
            Assert.Contains("System.Windows.Forms", shown?.ToString() ?? "no message");
            // No tile is placed for either pick, although a tile file is present in the set
            // folder.
            Assert.Empty(Entities(doc.Database));
        }
    }
}
