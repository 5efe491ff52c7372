using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using static SkaiTopas.Tests.Drawings;

namespace SkaiTopas.Tests
{
    /// <summary>The data files shipped beside SkaiTopas.dll (001_SkaiTopas/data) load and do their work.</summary>
    public class DataFilesTests
    {
        [Fact]
        public void ShippedTopologyRulesFindAnIdPointOffItsPipe()
        {
            // STK2_TOPOLOGIJOS_PATIKRA: the work area 2810, a sewer pipe 3601 with its id point on it and one
            // beside it, two well cards 3609 apart, all inside the work area.
            Document doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Add(tr, db, Pline(true, 0, 0, 100, 0, 100, 100, 0, 100), "2810");
                Add(tr, db, Pline(false, 10, 10, 50, 10), "3601");
                Insert(tr, db, "3601", 30, 10);
                Insert(tr, db, "3601", 30, 20);
                Insert(tr, db, "3609", 10, 10);
                Insert(tr, db, "3609", 50, 10);
                tr.Commit();
            }

            // The file that CheckTopology2 reads; its results window is WPF.
            var group = new TopologiesGroup(MyCommands.MyAssemblyPath + @"\" + @"SkaiTopasTopologyRules.json");
            Assert.True(group.IsValid);
            group.CheckTopologies();

            Assert.Equal("Topologijų klaidos (1)", group.Header);
            Rule rule = group.Topologies.topologies[1].rules[2];
            Assert.Equal("„Tinklų identifikavimo taškai“ ir „Tinklų linijos“ → taškas privalo būti ant linijos (1)", rule.Description);
        }

        [Fact]
        public void ShippedExportRulesAndTemplatesHoldTheCodesBlocksAndLines()
        {
            // STK2_EDR_GM and STK2_EDR_ST (their save dialog is WPF): the rules by code and type, and the
            // templates that must hold a block for a point code and a layer and linetype for a line code.
            PluginFixture.Start();
            var rules = new GeoMapGKTRobjects();
            Assert.NotNull(rules.Find("3609", GeoMapGKTRobjectType.Blokas));
            Assert.NotNull(rules.Find("3601", GeoMapGKTRobjectType.Linija));
            Assert.NotNull(rules.Find("2810", GeoMapGKTRobjectType.Linija_plotas));
            Assert.Null(rules.Find("3601", GeoMapGKTRobjectType.Blokas));
            foreach (string template in new[] { "GKTR_2020.dwt", "SkaiTopas2_GKTR_3.01.2023_export_TIIIS.dwt" })
            {
                var db = new Database(false, true);
                db.ReadDwgFile(MyCommands.MyAssemblyPath + "\\" + template, FileShare.Read, true, null);
                db.CloseInput(true);
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    Assert.True(blocks.Has("3609"));
                    Assert.True(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead)).Has("3601"));
                    Assert.True(((LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead)).Has("3601"));
                    // STK2_EDR_GM writes the qualification number only into a Kval_nr that its template's block defines
                    var block = (BlockTableRecord)tr.GetObject(blocks["3609"], OpenMode.ForRead);
                    var kvalNr = block.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<AttributeDefinition>().Where(a => a.Tag == "Kval_nr");
                    Assert.Equal(template == "GKTR_2020.dwt" ? "True" : "", string.Join(" ", kvalNr.Select(a => a.Invisible)));
                }
            }
        }

        [Fact]
        public void LinetypeFileGivesACodeItsLinetypeWhereTheDrawingLacksIt()
        {
            // STK2_SLUOKSNIAI_KODAIS on a drawing without the code's linetype: SetLayer loads it from skaitopas2.lin
            Document doc = PluginFixture.NewDrawing("");
            Database db = doc.Database;
            ObjectId id;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Polyline pl = Pline(false, 0, 0, 10, 0);
                Add(tr, db, pl, "3601");
                id = pl.ObjectId;
                tr.Commit();
            }
            MyCommands.AppFunctions.AssignLayerAndLinetypeByCode();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Assert.Equal("3601", ((Entity)tr.GetObject(id, OpenMode.ForRead)).Linetype);
            }
        }
    }
}
