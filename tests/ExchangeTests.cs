using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using static SkaiTopas.Tests.Drawings;

namespace SkaiTopas.Tests
{
    /// <summary>
    /// Exchange files: the SKada records (SKADA_3x09_DUOM, SKADA_VAMZDYNO_DUOM, SKADA_VAMZDYNO_GYLIS) written into
    /// the drawing from the SKada template, and what STK2_EDR_3X09 builds its drawing with (the command itself
    /// asks for the file in a WPF dialog, so it can't run under Mono; STK2_EDR_GM / STK2_EDR_ST likewise).
    /// </summary>
    public class ExchangeTests
    {
        /// <summary>The references of a block as "layer x,y Tag=value ..." (tags sorted).</summary>
        private static List<string> References(Document doc, string block)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                return ((BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>()
                    .Where(br => br.Name == block)
                    .Select(br => br.Layer + " " + br.Position.X.ToString("0.##") + "," + br.Position.Y.ToString("0.##") + " " +
                        string.Join(" ", br.GetAllAttribRefValues(tr).OrderBy(a => a.Key, System.StringComparer.Ordinal).Select(a => a.Key + "=" + a.Value)))
                    .ToList();
            }
        }

        // ---- SKADA_3x09_DUOM ----

        /// <summary>Needs the SKada template's block NuotSalinTinkl_Sulinys (attribute definitions named as the
        /// KadastroDuomenys3x09 properties) and x09 rows marked Kortele in the catalogue.</summary>
        [Fact]
        public void Skada3x09_WritesARecordOnEachCardPoint()
        {
            var doc = PluginFixture.NewDrawing("ALL");
            Insert(doc, "3109", 10, 20, "Nom_nr=12", "Kort_nr=3", "Ireng_pav=Lietaus nuotakyno šulinys", "Medziaga=Gelz",
                "Matm_dug=1000", "Altitude=100.50", "H_apacia=98.20", "H_va3=97.90", "H_vv2=abc");
            Insert(doc, "3609", 30.5, 40.25, "Ireng_pav=Kamera", "Matm_dug=600x400");
            // not a card: the selection filter leaves it out
            Insert(doc, "2131", 50, 50, "Altitude=1");

            MyCommands.AppFunctions.SKADA_3x09_Duomenys();

            Assert.Equal(new[]
            {
                "pazymejimai_NuotSalinTinkl 10,20 Gylis=2.60 Ilgis= Kiekis=1 KoordinateX=20.00 KoordinateY=10.00 Medziaga=Gelz " +
                    "Pavadinimas=Šulinys Plotis= Skersmuo=1000 Zymejimas=12_3",
                "pazymejimai_NuotSalinTinkl 30.5,40.25 Gylis= Ilgis=600 Kiekis=1 KoordinateX=40.25 KoordinateY=30.50 Medziaga= " +
                    "Pavadinimas=Kamera Plotis=400 Skersmuo= Zymejimas=",
            }, References(doc, "NuotSalinTinkl_Sulinys"));
        }

        /// <summary>The card's record: depth from the lowest numeric bottom or pipe height (up to pipe 12), the
        /// bottom size as one diameter or "length x width".</summary>
        [Theory]
        [InlineData("Altitude=101.00|H_apacia=99.00|H_va1=99.10|H_vv12=98.50|Matm_dug=apvalus", "2.50|||")]
        [InlineData("Altitude=101.00|H_apacia=99.00|H_va13=90|Matm_dug=800x", "2.00|800||")]
        [InlineData("Altitude=101.00|H_apacia=?|Matm_dug=1200", "|||1200")]
        public void CardRecord_DepthAndSize(string attributes, string gylisIlgisPlotisSkersmuo)
        {
            var doc = PluginFixture.NewDrawing();
            var id = Insert(doc, "3109", 0, 0, attributes.Split('|'));
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var card = new KadastroDuomenys3x09((BlockReference)tr.GetObject(id, OpenMode.ForRead), tr).ToDataDictionary();
                Assert.Equal(gylisIlgisPlotisSkersmuo, string.Join("|", card["Gylis"], card["Ilgis"], card["Plotis"], card["Skersmuo"]));
            }
        }

        // ---- SKADA_VAMZDYNO_DUOM ----

        /// <summary>Needs the SKada template's block NuotSalinTinkl_NuotLinAtkarpa (Ilgis, Medziaga, Skersmuo,
        /// Zymejimas) and the network line codes marked VFLtinkluLinija in the catalogue (3501, 3601, 3701 here).</summary>
        [Fact]
        public void SkadaPipeData_LabelsEachNetworkLineInBatchesNumberedOn()
        {
            var doc = PluginFixture.NewDrawing();
            Pipe(doc, "3601", new double[] { 0, 0, 10, 0 }, "Medziaga=PVC", "Diam_isor=160", "Diam_vid=150");
            Pipe(doc, "3701", new double[] { 0, 10, 0, 30 }, "Diam_isor=", "Diam_vid=300");
            var water = Pipe(doc, "3501", new double[] { 20, 0, 20, 4, 23, 4 }, "Medziaga=PE");
            // not a network line: the selection filter leaves it out
            Pipe(doc, "Continuous", new double[] { 2, 2, 8, 2 });
            // first batch: two lines numbered from 5 (0 is refused and asked again); second: the next number by
            // default; then Enter selects nothing and ends the command
            PluginFixture.Answer("W -1,-1 11,31", "0", "5", H(water), "", "");

            MyCommands.AppFunctions.SKADA_NuotekuTinklo_Duomenys();

            Assert.Equal(new[]
            {
                "pazymejimai_VandNuotSalinTinkl 5,0 Ilgis=10.00 Medziaga=PVC Skersmuo=160 Zymejimas=F-5",
                "pazymejimai_VandNuotSalinTinkl 0,20 Ilgis=20.00 Medziaga= Skersmuo=300 Zymejimas=L-6",
                "pazymejimai_VandNuotSalinTinkl 20,3.5 Ilgis=7.00 Medziaga=PE Skersmuo= Zymejimas=V-7",
            }, References(doc, "NuotSalinTinkl_NuotLinAtkarpa"));
        }

        [Fact]
        public void SkadaPipeData_EndsWithoutLabelsWhenTheNumberPromptIsCancelled()
        {
            var doc = PluginFixture.NewDrawing();
            var water = Pipe(doc, "3501", new double[] { 20, 0, 20, 4, 23, 4 }, "Medziaga=PE");
            PluginFixture.Answer(H(water), "*Cancel*");

            MyCommands.AppFunctions.SKADA_NuotekuTinklo_Duomenys();

            Assert.Empty(References(doc, "NuotSalinTinkl_NuotLinAtkarpa"));
        }

        // ---- SKADA_VAMZDYNO_GYLIS ----

        [Fact]
        public void PipeDepth_LabelsTheMeanDepthMidwayAlongThePipe()
        {
            var doc = PluginFixture.NewDrawing();
            var pipeStart = Insert(doc, "2131", 0, 0, "Altitude=99.80");
            var groundStart = Insert(doc, "2131", 0, 1, "Altitude=101.50");
            var pipeEnd = Insert(doc, "2131", 10, 4, "Altitude=99.60");
            var groundEnd = Insert(doc, "2131", 10, 5, "Altitude=100.90");
            var line = Pipe(doc, "Continuous", new double[] { 0, 0, 10, 4 });
            // the line is refused (blocks only) and asked again
            PluginFixture.Answer(H(line), H(pipeStart), H(groundStart), H(pipeEnd), H(groundEnd));

            MyCommands.AppFunctions.SKADA_VamzdynoGylis();

            DBText text = Assert.Single(All<DBText>(doc));
            Assert.Equal(("gylis = 1.50", "_SKADA_VAMZDYNU_GYLIAI", new Point3d(5, 2, 0)), (text.TextString, text.Layer, text.Position));
            Assert.Contains("Parink tik bloką!", PluginFixture.Output.ToString());
        }

        /// <summary>A pick without a numeric Altitude ends the command with nothing drawn.</summary>
        [Theory]
        [InlineData("Altitude=99.60", "Altitude=1,5x")]
        [InlineData("Altitude=99.60", "Aukstis=100.90")]
        [InlineData("Altitude=", "Altitude=100.90")]
        public void PipeDepth_EndsWithoutALabelOnAPointWithNoHeight(string pipeEnd, string groundEnd)
        {
            var doc = PluginFixture.NewDrawing();
            var a = Insert(doc, "2131", 0, 0, "Altitude=99.80");
            var b = Insert(doc, "2131", 0, 1, "Altitude=101.50");
            var c = Insert(doc, "A", 10, 4, pipeEnd);
            var d = Insert(doc, "B", 10, 5, groundEnd);
            PluginFixture.Answer(H(a), H(b), H(c), H(d));

            MyCommands.AppFunctions.SKADA_VamzdynoGylis();

            Assert.Empty(All<DBText>(doc));
        }

        // ---- STK2_EDR_3X09 ----

        /// <summary>What Create3x09File does in the drawing it opens, for two 3109 points and one 3609 point.</summary>
        [Fact]
        public void Edr3x09_BuildsOneCardBlockPerNameAndTheLKS94System()
        {
            var doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                MyExtensions.SetCoordinateSystemLKS94(db, tr);
                MyExtensions.SetCoordinateSystemLKS94(db, tr);
                var ids = new[] { "3109", "3109", "3609" }.Select(name => MyExtensions.CreateCardBlockDef(db, tr, name)).ToList();
                Assert.Equal(ids[0], ids[1]);
                Assert.NotEqual(ids[0], ids[2]);
                var circle = (Circle)tr.GetObject(((BlockTableRecord)tr.GetObject(ids[2], OpenMode.ForRead)).Cast<ObjectId>().Single(), OpenMode.ForRead);
                Assert.Equal((0.5, "0", "ByBlock"), (circle.Radius, circle.Layer, circle.Linetype));
                var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                var prj = (Xrecord)tr.GetObject(nod.GetAt("ESRI_PRJ"), OpenMode.ForRead);
                string wkt = (string)prj.Data.AsArray().Single().Value;
                Assert.StartsWith("PROJCS[\"LKS_1994_Lithuania_TM\"", wkt);
                Assert.Contains("PARAMETER[\"Central_Meridian\",24.0],PARAMETER[\"Scale_Factor\",0.9998]", wkt);
            }
        }
    }
}
