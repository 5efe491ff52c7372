/*
 * Drives the plug-in's checking and reporting code against small drawings built in each test, then
 * asserts on what it leaves behind: markers on rule layers, tables, selections and lists stored in
 * the drawing. Value checks run against a catalogue built from inline XML. Topology checks write a
 * temporary JSON rules file, load it into TopologiesGroup and run CheckTopologies over the
 * NetworkDrawing layout. Commands whose windows are WPF are tested through the methods those
 * windows call. Prompts are answered from the answers handed to PluginFixture.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using static SkaiTopas.Tests.Drawings;

namespace SkaiTopas.Tests
{
    /// <summary>The data check, the topology check and the reports.</summary>
    public class ChecksTests
    {
        // ---- drawing helpers ----

        private static string[] Layers(Database db, Transaction tr)
        {
            // Reads every layer record's name, so tests can see which layers remain after erasing.
            var lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
            return lt.Cast<ObjectId>().Select(id => ((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name).ToArray();
        }

        /// <summary>
        /// Counts entities of any kind on one layer, which is how topology markers are counted.
        /// </summary>
        private static int CountOn(Document doc, string layer) => All<Entity>(doc).Count(e => e.Layer == layer);

        /// <summary>
        /// Builds an unattached solid hatch with one external polyline loop from flat x,y pairs;
        /// callers either add it to a layer or use it alone for area math.
        /// </summary>
        private static Hatch Area(params double[] xy)
        {
            var loop = new HatchLoop(HatchLoopTypes.Polyline | HatchLoopTypes.External);
            // A closed loop repeats its first vertex at the end, as the CAD gives it.
            for (int i = 0; i <= xy.Length; i += 2)
            {
                // With four vertices xy holds 8 values, so i runs 0, 2, 4, 6, 8. At 8, i % 8 wraps
                // back to index 0, which gives the loop five vertices.
                loop.Polyline.Add(new BulgeVertex(new Point2d(xy[i % xy.Length], xy[i % xy.Length + 1]), 0));
            }
            var h = new Hatch();
            h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            h.AppendLoop(loop);
            return h;
        }

        /// <summary>
        /// Looks up the layer that a rule's error markers go on, so tests count markers by rule
        /// instead of by a written-out layer name.
        /// </summary>
        private static string Marker(TopologyRules rule) => MyConstants.TopolgiesLayers[rule].Name;

        // ---- STK2_PATIKRA (its results window is WPF): the value checks it makes on each object ----

        /// <summary>A catalogue of its own: two properties and the rules between values.</summary>
        private static SkaiTopasDataSet Catalogue() =>
            CatalogueOf("<SkaiTopasDataSet><TIOS><ID>1</ID><Pavadinimas>Medz</Pavadinimas></TIOS>" +
                "<TIOS><ID>2</ID><Pavadinimas>Altitude</Pavadinimas><Tipas>RealusisSkaicius</Tipas></TIOS>" +
                "<Klasifikatoriai><Savybes_ID>1</Savybes_ID><Reiksme>Pl</Reiksme></Klasifikatoriai>" +
                "<Klasifikatoriai><Savybes_ID>1</Savybes_ID><Reiksme>Gelz</Reiksme></Klasifikatoriai>" +
                "<DuomenuTikrinimas><Kodas>3125</Kodas><Savybe>Busena</Savybe><Salyga>^v$</Salyga><TikrinamaSavybe>Medz</TikrinamaSavybe>" +
                "<Sablonas>.+</Sablonas><Pranesimas>nenurodyta medžiaga</Pranesimas></DuomenuTikrinimas>" +
                "<DuomenuTikrinimas><TikrinamaSavybe>Diam</TikrinamaSavybe><Sablonas>^[0-9]*$</Sablonas><Pranesimas>skersmuo ne skaičius</Pranesimas></DuomenuTikrinimas>" +
                "</SkaiTopasDataSet>");

        /// <summary>
        /// Property 1 takes its classifier values Pl and Gelz, and an empty value also passes.
        /// Property 2 is a real number that needs a decimal separator and at most three decimals.
        /// The comma in 12,35 passes, and 12.3456 fails only on its digit count.
        /// </summary>
        [Theory]
        [InlineData(1, "Gelz", null)]
        [InlineData(1, "", null)]
        [InlineData(1, "Xx", "savybės „Medz“ reikšmės „Xx“ nėra klasifikatoriuje")]
        [InlineData(2, "12,35", null)]
        [InlineData(2, "12", "savybės „Altitude“ reikšmėje nėra dešimtainės dalies skyriklio")]
        [InlineData(2, "12.3456", "savybės „Altitude“ reikšmėje yra daugiau kaip 3 dešimtainės dalies skaitmenys")]
        [InlineData(2, "1e3", "savybės „Altitude“ reikšmė nėra realusis skaičius")]
        public void PropertyValueIsCheckedByItsClassifierOrType(int property, string value, string error)
        {
            // A pass leaves message null, and the tuple compare checks that as well as the
            // returned flag.
            bool valid = Catalogue().TIOS.FindByID(property).ReiksmeYraTeisinga(value, out string message);
            Assert.Equal((error == null, error), (valid, message));
        }

        /// <summary>
        /// The 3125 rule applies only when Busena matches ^v$, and then asks Medz to match .+. The
        /// second rule names no code and asks Diam to be digits. With Busena=nt only the Diam rule
        /// fails, and when both fail their texts are joined by "; ". For 3122 the first rule does
        /// not apply and, with Diam absent, no error is reported.
        /// </summary>
        [Theory]
        [InlineData("3125", "Busena=v;Medz=Pl;Diam=100", null)]
        [InlineData("3125", "Busena=v;Diam=100", "nenurodyta medžiaga")]
        [InlineData("3125", "Busena=nt;Diam=x", "skersmuo ne skaičius")]
        [InlineData("3125", "Busena=v;Diam=x", "nenurodyta medžiaga; skersmuo ne skaičius")]
        [InlineData("3122", "Busena=v", null)]
        public void RulesBetweenValuesApplyToTheirCodeWhenTheirConditionHolds(string code, string values, string error)
        {
            // Splits "A=1;B=2" on ';' and then on '=' to build the value dictionary the check
            // reads.
            var data = values.Split(';').Select(v => v.Split('=')).ToDictionary(v => v[0], v => v[1]);
            bool valid = Catalogue().DuomenuTikrinimas.IsValidData(code, data, out string message);
            Assert.Equal((error == null, error), (valid, message));
        }

        // ---- STK2_TOPOLOGIJOS_PATIKRA: the rules file read by TopologiesGroup, the checks, the markers ----

        private const string Features = "\"layers\":[{\"name\":\"Vamzdziai\",\"sourceLayers\":[\"3125\"],\"type\":\"line\"}," +
            "{\"name\":\"Sulinys\",\"sourceLayers\":[\"3122\"],\"type\":\"point\"},{\"name\":\"IdTaskai\",\"sourceLayers\":[\"3155\"],\"type\":\"point\"}," +
            "{\"name\":\"Kiti\",\"sourceLayers\":[\"3156\"],\"type\":\"point\"},{\"name\":\"Plotai\",\"sourceLayers\":[\"2810\"],\"type\":\"polygon\"}," +
            "{\"name\":\"Ribos\",\"sourceLayers\":[\"2810R\"],\"type\":\"line\"},{\"name\":\"Darbo teritorija\",\"type\":\"polygon\",\"polygonRingLayers\":[\"Riba\"]}]";

        /// <summary>
        /// Wraps the given rules in one topology named T with tolerance 0.01, next to the Features
        /// layer list. It writes this to a temp file named with a fresh GUID, so no two runs share
        /// a file. IsValid is asserted first, so a malformed rules string fails here. The file can
        /// be deleted before CheckTopologies because the constructor has already read it.
        /// </summary>
        private static TopologiesGroup RunRules(string rules)
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "skaitopas-tests-topology-" + System.Guid.NewGuid().ToString("N") + ".json");
            System.IO.File.WriteAllText(file, "{" + Features + ",\"topologies\":[{\"name\":\"T\",\"tolerance\":0.01,\"rules\":[" + rules + "]}]}");
            var group = new TopologiesGroup(file);
            Assert.True(group.IsValid);
            System.IO.File.Delete(file);
            group.CheckTopologies();
            return group;
        }

        /// <summary>
        /// Lines 3125: L1 (0,0)-(10,0) and L2 (10,0)-(10,10) joined, L3 (5,-5)-(5,5) crossing L1, L4 a bow tie
        /// crossing itself at (25,5). Points 3122: two at (5,0) on L1, one at (3,4) off every line; 3155 at (5,0).
        /// Areas 2810: two overlapping squares, a third apart, and a bow tie; points 3156 in the third and outside.
        /// Lines 2810R: round the third square, and two overlapping along the first's bottom edge from x -2 to 8.
        /// The work area: a ring round (5,0).
        /// </summary>
        private static Document NetworkDrawing()
        {
            Document doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Add(tr, db, Pline(false, 0, 0, 10, 0), "3125");
                Add(tr, db, Pline(false, 10, 0, 10, 10), "3125");
                Add(tr, db, Pline(false, 5, -5, 5, 5), "3125");
                // The vertex order (20,0), (30,10), (30,0), (20,10) makes the two diagonals cross,
                // which is what the self-intersection rule finds.
                Add(tr, db, Pline(false, 20, 0, 30, 10, 30, 0, 20, 10), "3125");
                Insert(tr, db, "3122", 5, 0);
                Insert(tr, db, "3122", 5, 0);
                Insert(tr, db, "3122", 3, 4);
                Insert(tr, db, "3155", 5, 0);
                Add(tr, db, Area(0, 20, 10, 20, 10, 30, 0, 30), "2810");
                Add(tr, db, Area(5, 25, 15, 25, 15, 35, 5, 35), "2810");
                Add(tr, db, Area(40, 20, 50, 20, 50, 30, 40, 30), "2810");
                // The same vertex order gives the hatch crossing edges, which makes it the one
                // area the geometry rule reports.
                Add(tr, db, Area(60, 20, 70, 30, 70, 20, 60, 30), "2810");
                Insert(tr, db, "3156", 45, 25);
                Insert(tr, db, "3156", 100, 100);
                Add(tr, db, Pline(true, 40, 20, 50, 20, 50, 30, 40, 30), "2810R");
                Add(tr, db, Pline(false, -2, 20, 5, 20), "2810R");
                Add(tr, db, Pline(false, 2, 20, 8, 20), "2810R");
                // The ring spans x 4 to 6 and y -1 to 1. Only the points at (5,0) and the middle
                // parts of L1 and L3 fall inside it.
                Add(tr, db, Pline(true, 4, -1, 6, -1, 6, 1, 4, 1), "Riba");
                tr.Commit();
            }
            return doc;
        }

        [Fact]
        public void TopologyCheckMarksEachErrorOnItsRuleLayerAfterErasingTheOldMarkers()
        {
            Document doc = NetworkDrawing();
            string onLine = Marker(TopologyRules.Point_must_be_on_polyline);
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // A leftover marker on the point-on-line layer. If it were not erased first, the
                // count below would be 2.
                Add(tr, doc.Database, new Circle(new Point3d(50, 50, 0), Vector3d.ZAxis, 1), onLine);
                tr.Commit();
            }

            MyCommands.AppFunctions.EraseTopologyCheckObjects();
            // A rule naming no feature finds nothing; a disabled rule is skipped.
            TopologiesGroup group = RunRules("{\"layers\":[\"Sulinys\",\"Vamzdziai\"],\"rule\":\"mbi\"}," +
                "{\"layers\":[\"Sulinys\"],\"rule\":\"mni\"},{\"layers\":[\"Kita\"],\"rule\":\"mnhd\"}," +
                "{\"layers\":[\"Vamzdziai\"],\"rule\":\"mnhd\",\"enabled\":false}");

            // Two errors in all: the point at (3,4) lies on no line, and the two points at (5,0)
            // coincide. The rule on the unknown feature Kita and the disabled rule each report 0.
            Assert.Equal("Topologijų klaidos (2)", group.Header);
            Rule[] rules = group.Topologies.topologies[0].rules;
            // A description is the rule's feature names, an arrow, the rule text and the error
            // count in brackets.
            Assert.Equal("„Sulinys“ ir „Vamzdziai“ → taškas privalo būti ant linijos (1)", rules[0].Description);
            Assert.Equal(new[] { 1, 1, 0, 0 }, rules.Select(r => r.ErrorCount));
            Assert.Equal(1, CountOn(doc, onLine));
            Assert.Equal(1, CountOn(doc, Marker(TopologyRules.Point_must_be_single)));
        }

        [Fact]
        public void TopologyCheckPassesOverAnMlineOnARingLayerAndARuleThatReachesNoCheck()
        {
            Document doc = NetworkDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // A multiline on Riba, the layer the work area ring is read from; the check has to
                // pass over it.
                var ml = new Mline();
                ml.AppendSegment(new Point3d(0, 0, 0));
                ml.AppendSegment(new Point3d(9, 9, 0));
                Add(tr, doc.Database, ml, "Riba");
                tr.Commit();
            }
            // "mni" has no check for areas; the rule after it still runs.
            TopologiesGroup group = RunRules("{\"layers\":[\"Plotai\"],\"rule\":\"mni\"},{\"layers\":[\"Sulinys\",\"Darbo teritorija\"],\"rule\":\"mbi\"}");
            // The 0 comes from the rule that has no check for areas. The 1 is the 3122 point at
            // (3,4), the only one outside the ring.
            Assert.Equal(new[] { 0, 1 }, group.Topologies.topologies[0].rules.Select(r => r.ErrorCount));
        }

        /// <summary>
        /// The rules file named here is never written, so the group must report itself not valid.
        /// </summary>
        [Fact]
        public void MissingRulesFileLeavesTheCheckUndone()
        {
            // CheckTopology2 checks nothing and opens no window when the group is not valid.
            Assert.False(new TopologiesGroup(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "skaitopas-tests-no-rules.json")).IsValid);
        }

        /// <summary>
        /// Counts from NetworkDrawing: both 3122 points at (5,0) lie on L1, and only (3,4) is off
        /// the 3155 point. L1 and L2 share (10,0), which leaves six free ends among the four lines.
        /// L4 crosses itself once and L3 crosses L1 once. The first two squares overlap, and one
        /// area is a bow tie. Only the 3156 point at (100,100) is on no area, and all four areas
        /// are outside the ring.
        /// </summary>
        [Theory]
        [InlineData("\"layers\":[\"Sulinys\",\"Vamzdziai\"],\"rule\":\"mbdw\"", TopologyRules.Point_cannot_be_on_polyline, 2)]
        [InlineData("\"layers\":[\"Sulinys\",\"IdTaskai\"],\"rule\":\"mbi\"", TopologyRules.Point_must_be_on_point, 1)]
        [InlineData("\"layers\":[\"Vamzdziai\"],\"rule\":\"mnhd\"", TopologyRules.Polylines_cannot_have_free_ends, 6)]
        [InlineData("\"layers\":[\"Vamzdziai\"],\"rule\":\"mnsi\"", TopologyRules.Polyline_cannot_self_intersect, 1)]
        [InlineData("\"layers\":[\"Vamzdziai\"],\"rule\":\"mni\"", TopologyRules.Polylines_must_no_intersect, 1)]
        [InlineData("\"layers\":[\"Plotai\"],\"rule\":\"mno\"", TopologyRules.Hatches_must_no_overlap, 1)]
        [InlineData("\"layers\":[\"Plotai\"],\"rule\":\"pg\"", TopologyRules.Hatches_must_be_geometrically_correct, 1)]
        [InlineData("\"layers\":[\"Sulinys\",\"Darbo teritorija\"],\"rule\":\"mbi\"", TopologyRules.Point_must_be_in_working_space, 1)]
        [InlineData("\"layers\":[\"Vamzdziai\",\"Sulinys\"],\"rule\":\"mniotiw\"", TopologyRules.Polyline_must_break_at_point, 4)]
        [InlineData("\"layers\":[\"Kiti\",\"Plotai\"],\"rule\":\"mbi\"", TopologyRules.Point_must_be_on_hatch, 1)]
        [InlineData("\"layers\":[\"Vamzdziai\",\"Darbo teritorija\"],\"rule\":\"mbi\"", TopologyRules.Polyline_must_be_in_working_space, 4, 6)]
        [InlineData("\"layers\":[\"Plotai\",\"Darbo teritorija\"],\"rule\":\"mbi\"", TopologyRules.Hatches_must_be_in_working_space, 4)]
        [InlineData("\"layers\":[\"Vamzdziai\"],\"rule\":\"mnhp\"", TopologyRules.Polylines_must_be_joined, 1)]
        [InlineData("\"layers\":[\"Darbo teritorija\",\"Plotai\"],\"rule\":\"mbcbl\"", TopologyRules.Working_area_not_filled, 1)]
        [InlineData("\"layers\":[\"Ribos\"],\"rule\":\"mno\"", TopologyRules.Polylines_must_no_overlap, 1)]
        [InlineData("\"layers\":[\"Plotai\",\"Ribos\"],\"rule\":\"bmbcbl\"", TopologyRules.Hatches_must_have_boundary_lines, 12)]
        [InlineData("\"layers\":[\"Ribos\",\"Plotai\"],\"rule\":\"mbcbbol\"", TopologyRules.Polylines_must_be_hatch_boundary, 1)]
        public void TopologyRuleFindsItsErrors(string rule, TopologyRules marker, int errors, int markers = -1)
        {
            Document doc = NetworkDrawing();
            // Each case runs a single rule. The two Ribos lines along y 20, from -2 to 5 and from
            // 2 to 8, share x 2 to 5, which is the single overlap.
            TopologiesGroup group = RunRules("{" + rule + "}");
            // Work-area line rule: L2 and L4 lie wholly outside the ring and get one marker each.
            // L1 and L3 cross it and leave two pieces each, so 4 errors give 6 markers.
            Assert.Equal(errors, group.Topologies.ErrorCount);
            // A line crossing the work area has a marker on each piece outside it.
            Assert.Equal(markers < 0 ? errors : markers, CountOn(doc, Marker(marker)));
        }

        // ---- STK2_ITLEO_ATASKAITA: the lengths of the bold network lines, by code and property ----

        private static ObjectId Line(Transaction tr, Database db, string code, LineWeight weight, params double[] xy)
        {
            Polyline pl = Pline(false, xy);
            // The lineweight decides whether the bold report counts a line; in the test below the
            // ByLayer line is left out.
            pl.LineWeight = weight;
            return Add(tr, db, pl, code, code);
        }

        /// <summary>Needs catalogue rows 3101 and 3201 (bold network lines).</summary>
        [Fact]
        public void BoldNetworkLinesReportTablesTheBoldLinesByCode()
        {
            // All objects; precision 5 is out of range and asked again; the table's place.
            Document doc = PluginFixture.NewDrawing("ALL", "5", "3", "100,100");
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Counted for 3101: 5 from (0,0)-(3,4), 1.234, and the multiline's 4, a total of
                // 10.234. 3201 gives 2. The ByLayer 3101 line of 7 and the 3125 line of 9 are in
                // no total, so the grand sum is 12.234.
                Line(tr, db, "3101", LineWeight.LineWeight040, 0, 0, 3, 4);
                Line(tr, db, "3101", LineWeight.LineWeight030, 0, 10, 1.234, 10);
                Line(tr, db, "3201", LineWeight.LineWeight040, 0, 20, 2, 20);
                Line(tr, db, "3101", LineWeight.ByLayer, 0, 30, 7, 30);
                Line(tr, db, "3125", LineWeight.LineWeight040, 0, 40, 9, 40);
                var ml = new Mline { LineWeight = LineWeight.LineWeight050 };
                ml.AppendSegment(new Point3d(0, 50, 0));
                ml.AppendSegment(new Point3d(4, 50, 0));
                Add(tr, db, ml, "3101");
                tr.Commit();
            }

            MyCommands.AppFunctions.BoldNetworkLinesReport();

            Table t = All<Table>(doc).Single();
            // Ten rows: the title, then for each code a heading row, its rows and a "Viso:" total,
            // then the "Iš viso:" row. Totals show three decimals because 3 was the accepted
            // precision.
            Assert.Equal(10, t.Rows.Count);
            Assert.Equal("Išmatuotų inžinerinių tinklų linijinių objektų ataskaita", t.Cells[0, 0].TextString);
            Assert.Equal("3101. " + MyCommands.DataSet.TIO.FindByKodas("3101").Pavadinimas, t.Cells[1, 0].TextString);
            Assert.Equal(new[] { "Viso:", "10.234" }, new[] { t.Cells[4, 0].TextString, t.Cells[4, 1].TextString });
            Assert.Equal(new[] { "Viso:", "2.000" }, new[] { t.Cells[8, 0].TextString, t.Cells[8, 1].TextString });
            Assert.Equal(new[] { "Iš viso:", "12.234" }, new[] { t.Cells[9, 0].TextString, t.Cells[9, 1].TextString });
        }

        /// <summary>
        /// Expected keys as the cases show. A count of 2 becomes "2×", while a count of 1 is left
        /// out. With Itampa present the key shows it and not the diameters. An empty Diam_vid gives
        /// "110/20 D", and a non-number Kiekis gives an empty key.
        /// </summary>
        [Theory]
        [InlineData("Kiekis=2;Medziaga=PE;Diam_vid=100;Diam_isor=110", "2×PE 100/110")]
        [InlineData("Kiekis=1;Medziaga=Cu;Itampa=10kV;Diam_vid=100;Diam_isor=110", "Cu 10kV")]
        [InlineData("Diam_vid=;Diam_isor=110;Izol_stor=20;Slegis_kat=D", "110/20 D")]
        [InlineData("Diam_vid=100;Kiekis=x", "")]
        public void ReportGroupsLengthsByTheProperties(string values, string property)
        {
            Document doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            var report = new IITLO_ataskaita();
            var annotations = new IdPointsAnnotations();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                SkaiTopasDataSet.TIO_Row row = MyCommands.DataSet.TIO.FindByKodas("3125");
                foreach (double[] xy in new[] { new double[] { 0, 0, 3, 4 }, new double[] { 0, 10, 1.004, 10 } })
                {
                    ObjectId id = Line(tr, db, "3125", LineWeight.LineWeight040, xy);
                    // After TIOentity reads the new line, its values are replaced by the case's
                    // values plus an Ilgis of 2.004, so the grouping depends only on the
                    // InlineData.
                    var tio = new TIOentity(id, tr, ref annotations, row, true);
                    tio.XDATAValueCollection = values.Split(';').Select(v => v.Split('=')).ToDictionary(v => v[0], v => v[1]);
                    tio.XDATAValueCollection["Ilgis"] = "2.004";
                    // With precision 2, lines measuring 5 and 1.004 give a line length of 6.0, and
                    // the two Ilgis values of 2.004 give 4.0.
                    report.Prideti(tr, (Entity)tr.GetObject(id, OpenMode.ForRead), tio, 2);
                }
            }
            // Both lines produce the same key, so code 3125 has exactly one property group.
            IITLO_ataskaita.ITOataskaita code = report.Ataskaita[3125];
            Assert.Equal(new[] { property }, code.Savybes.Keys);
            Assert.Equal(6.0, code.Savybes[property].IlgisLinijose, 9);
            Assert.Equal(4.0, code.IlgisAtributuoseViso, 9);
            Assert.Equal(6.0, report.BendrasIlgisLinijose, 9);
        }

        // ---- STK2_PARINK_POZ_EO: the underground objects left out of a full-content plan ----

        /// <summary>Needs catalogue rows 3101 and 3201 flagged NeTopoPilnasTurinys.</summary>
        [Fact]
        public void UndergroundObjectsAndThePointsOnTheirLinesAreSelected()
        {
            Document doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            ObjectId[] picked;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // What the command must select: the two lines of flagged codes, and one point
                // lying on each of them.
                picked = new[]
                {
                    Line(tr, db, "3101", LineWeight.ByLayer, 0, 0, 10, 0),
                    Line(tr, db, "3201", LineWeight.ByLayer, 0, 5, 10, 5),
                    Insert(tr, db, "3156", 4, 0),
                    Insert(tr, db, "3222", 6, 5),
                };
                // Not selected: a 3125 line, a 3156 point at (4,1) beside the 3101 line, and the
                // 3156 point added below.
                Line(tr, db, "3125", LineWeight.ByLayer, 0, 9, 10, 9);
                Insert(tr, db, "3156", 4, 1);
                // A water network point on a gas line is not one of its points.
                Insert(tr, db, "3156", 2, 5);
                tr.Commit();
            }

            MyCommands.AppFunctions.ParinkPozeminiusObjektus();

            // The command leaves its result as the implied selection. Both sides are sorted by
            // handle, so selection order plays no part.
            ObjectId[] selected = doc.Editor.SelectImplied().Value.GetObjectIds();
            Assert.Equal(picked.OrderBy(id => id.Handle.Value), selected.OrderBy(id => id.Handle.Value));
        }

        // ---- STK2_TERITORIJOS_SANKIRTOS_DUOMENYS: the intersections of one area with the areas of a layer ----

        [Fact]
        public void AreaIntersectionsAskForTwoHatchesThenTheCsvFile()
        {
            Document doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            ObjectId a, b, line;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The 2810 square and the Zonos square overlap; the plain line sits apart so it
                // can be picked first and refused.
                a = Add(tr, db, Area(0, 0, 10, 0, 10, 10, 0, 10), "2810");
                b = Add(tr, db, Area(5, 5, 15, 5, 15, 15, 5, 15), "Zonos");
                line = Add(tr, db, Pline(false, 0, 50, 10, 50), "3125");
                tr.Commit();
            }
            // A line picked where a hatch is asked for is refused and asked again.
            PluginFixture.Answer(line.Handle.ToString(), a.Handle.ToString(), b.Handle.ToString());

            // The CSV file is asked for in a WinForms save dialog, which can't open here (no display):
            // the command stops there and its transaction is undone.
            Assert.IsType<System.TypeInitializationException>(Record.Exception(() => MyCommands.AppFunctions.GetAreaIntersectionsData()));
            // The refusal text in the captured output shows the line pick was rejected before the
            // two hatches were taken.
            Assert.Contains("Klaida! Parink brūkšniavimą!", PluginFixture.Output.ToString());
        }

        /// <summary>The intersection that the command draws and measures (same calls and scale as the command).</summary>
        [Theory]
        [InlineData(0, 0, 5, 25)]
        [InlineData(580000.123, 6060000.456, 5, 25)]
        [InlineData(580000.123, 6060000.456, 12, 0)]
        public void AreaIntersectionIsMeasuredInDrawingUnits(double x, double y, double shift, double area)
        {
            Hatch a = Area(x, y, x + 10, y, x + 10, y + 10, x, y + 10);
            Hatch b = Area(x + shift, y + shift, x + shift + 10, y + shift, x + shift + 10, y + shift + 10, x + shift, y + shift + 10);
            // Clipper works on integer coordinates, so points are multiplied by 10^9. At x 580000
            // and y 6060000 that is about 6.06×10^15, still well inside the range of a long.
            long scale = 1000000000;
            var clipper = new ClipperLib.Clipper();
            clipper.AddPaths(a.ToClippPaths(scale), ClipperLib.PolyType.ptSubject, true);
            clipper.AddPaths(b.ToClippPaths(scale), ClipperLib.PolyType.ptClip, true);
            var solution = new ClipperLib.PolyTree();
            // Two 10×10 squares shifted by 5 overlap on a 5×5 square, area 25. Shifted by 12 they
            // do not meet, and the solution is empty.
            clipper.Execute(ClipperLib.ClipType.ctIntersection, solution, ClipperLib.PolyFillType.pftNonZero);
            Assert.Equal(area > 0, solution.Total > 0);
            if (area > 0)
            {
                var zone = new Hatch();
                // The solution's rings are scaled back into hatch loops, and EvaluateHatch
                // computes the fill so that Area can be read.
                foreach (HatchLoop loop in solution.ToHatchLoops(out bool _, scale)) zone.AppendLoop(loop);
                zone.EvaluateHatch(true);
                // Compared as three-decimal strings, so rounding noise from the scaling below
                // 0.0005 does not fail the test.
                Assert.Equal(area.AsString(3), zone.Area.AsString(3));
            }
        }

        // ---- the report (Dlg_Ataskaita is WPF): its data kept in the drawing, by list position ----

        private const string ReportKey = "SKAITOP2_ATASKAITA";

        [Fact]
        public void ReportDataIsReadFromTheDrawingAndWrittenBackInFull()
        {
            Database db = PluginFixture.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // An older, shorter list; position 8 is the company flag, 9 the order date.
                db.WriteDataToNOD(tr, ReportKey, new System.Collections.Generic.List<string> { "UAB Matas", "direktorius", "", "", "", "", "", "", "True", "2023-05-17" });
                tr.Commit();
            }
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The constructor reads the stored positions through the list passed by ref. The
                // shorter list still loads: the report date falls back to today and the mark to an
                // empty string.
                var list = db.ReadDataFromNOD(tr, ReportKey);
                var report = new MyClasses.Ataskaita.Ataskaita(ref list);
                Assert.Equal(("UAB Matas", true, new System.DateTime(2023, 5, 17), System.DateTime.Today, ""),
                    (report.UzsakovasPavadinimas, report.UzsakovasYraImone, report.UzsakymasData, report.AtaskaitaData, report.AtaskaitaZymuo));
                report.UzsakymasObjektoPavadinimas = "Gyvenamasis namas";
                // A null address is stored as an empty string, as position 11 shows on reading
                // back.
                report.UzsakymasObjektoAdresas = null;
                report.AtaskaitaData = new System.DateTime(2024, 1, 2);
                // What OK does: the list is rebuilt, then written to the drawing.
                report.Savybes_DuomenuSarasas();
                db.WriteDataToNOD(tr, ReportKey, list);
                tr.Commit();
            }
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var back = db.ReadDataFromNOD(tr, ReportKey);
                // The object card reads 10 (object), 11 (address) and 24 (report date).
                Assert.Equal((38, "UAB Matas", "True", "Gyvenamasis namas", "", "2024-01-02"), (back.Count, back[0], back[8], back[10], back[11], back[24]));
            }
        }

        [Theory]
        [InlineData(1, "", false)]
        [InlineData(1, "Kitas planas", true)]
        [InlineData(99, "Kitas planas", true)]
        public void OfferedPlanNamesAreThePlanTypesReportTitleAndTheTypedName(int planType, string typed, bool typedOffered)
        {
            PluginFixture.Start();
            var list = new System.Collections.Generic.List<string>();
            var report = new MyClasses.Ataskaita.Ataskaita(ref list) { AtaskaitaPlanoPavadinimas = typed };
            // The offer holds the report title from the plan type's Ataskaitos row when that type
            // exists, then the typed name when it is not empty. For an id with no plan type row,
            // only the typed name is expected.
            report.GeneruokGalimusPlanoPavadinimus(planType);
            var type = MyCommands.DataSet.PlanoTipai.FindById(planType);
            var expected = new System.Collections.Generic.List<string>();
            if (type != null) expected.Add(MyCommands.DataSet.Ataskaitos.FindById(type.Ataskaitos_ID).Pavadinimas);
            if (typedOffered) expected.Add(typed);
            Assert.Equal(expected, report.GalimiPlanoPavadinimai);
        }

        // ---- STK2_TRINT_PATIKROS_OBJ ----

        [Fact]
        public void EraseTopologyCheckObjectsErasesTheMarkersAndTheirLayers()
        {
            Document doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            // The two marker layers used below. Markers go on them in model space and, further
            // down, in paper space.
            string free = Marker(TopologyRules.Polylines_cannot_have_free_ends), single = Marker(TopologyRules.Point_must_be_single);
            ObjectId a, b, paper, kept;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                a = Add(tr, db, new Circle(new Point3d(1, 1, 0), Vector3d.ZAxis, 0.5), free);
                b = Add(tr, db, new Circle(new Point3d(5, 1, 0), Vector3d.ZAxis, 0.5), single);
                // A marker in a layout is erased too.
                var ps = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.PaperSpace], OpenMode.ForWrite);
                var c = new Circle(new Point3d(2, 2, 0), Vector3d.ZAxis, 0.5) { Layer = single };
                paper = ps.AppendEntity(c);
                tr.AddNewlyCreatedDBObject(c, true);
                // An ordinary 3125 line; it and its layer must survive the erase.
                kept = Add(tr, db, Pline(false, 0, 0, 10, 0), "3125");
                // The current layer is a marker layer: it is made "0" before the layers go.
                db.Clayer = ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead))[free];
                tr.Commit();
            }

            MyCommands.AppFunctions.EraseTopologyCheckObjects();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Assert.True(a.IsErased && b.IsErased && paper.IsErased);
                Assert.False(kept.IsErased);
                string[] layers = Layers(db, tr);
                // Both marker layers are removed after their markers go, while the 3125 layer
                // stays.
                Assert.DoesNotContain(free, layers);
                Assert.DoesNotContain(single, layers);
                Assert.Contains("3125", layers);
            }
        }
    }
}
