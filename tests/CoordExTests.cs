/*
 * Tests the coordinate extractor's numbered point markers. It covers splitting a start label into
 * prefix, number and suffix, placing markers with the jig until the pick ends, and renumbering
 * markers already on polyline vertices. It also covers hiding codes on markers of the marker
 * layer, formatting station numbers, and saving and reading settings. Tests that draw first call
 * CoordEx_SetEnvironment before looking up the block named S.BlockName. They read results back
 * through Markers, which keeps only references on S.Layer. S comes from MyCommands, so the test
 * that changes it puts it back in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using SkaiTopas;
using Xunit;
using static SkaiTopas.Tests.Drawings;

namespace SkaiTopas.Tests
{
    /// <summary>
    /// The coordinate extractor: STK2_COORDEXPOINT, STK2_COORDEXPOLY, STK2_COORDEXSETT. Their bodies sit in
    /// MyCommands behind the licence check, so each test takes the command's steps through the plug-in's own
    /// methods (CoordExExtensions, BlockMovingJig, CoordExSettingsData).
    /// </summary>
    public class CoordExTests
    {
        /// <summary>
        /// Read from MyCommands.CoordExSettings at each use; block name, layer and attribute tags
        /// all come from here.
        /// </summary>
        private static CoordExSettingsData S => MyCommands.CoordExSettings;

        /// <summary>
        /// The number is taken from the last run of digits: "B12n" gives B, 12 and n, and "Bn1"
        /// gives Bn, 1 and no suffix. "A" has no digits, so it starts at 1 with A as the prefix.
        /// </summary>
        [Theory]
        [InlineData("B12n", 12, "B", "n")]
        [InlineData("Bn1", 1, "Bn", "")]
        [InlineData("12a", 12, "", "a")]
        [InlineData("A", 1, "A", "")]
        public void StartNumberingSplitsAtTheLastRunOfDigits(string text, int number, string prefix, string suffix)
        {
            int result = text.GetStartNumbering(out string pre, out string post);
            Assert.Equal((number, prefix, suffix), (result, pre, post));
        }

        [Fact]
        public void CoordExPointPlacesNumberedPointsUntilThePickIsCancelled()
        {
            // three picks (the first at the jig's origin, which it takes as no move), a wrong answer asked again, then Enter
            var doc = PluginFixture.NewDrawing("0,0", "10,20", "abc", "30,5", "");
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.CoordEx_SetEnvironment(tr);
                tr.Commit();
            }
            // Numbering starts from "B12n", so the three placed markers are B12n, B13n and B14n.
            int number = "B12n".GetStartNumbering(out string pre, out string post);
            while (true)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ObjectId blockId = ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[S.BlockName];
                    // The reference starts at the origin, and the jig moves it to the picked
                    // point.
                    var br = new BlockReference(default(Point3d), blockId);
                    br.SetDatabaseDefaults();
                    // Ending the prompt with Enter makes the jig return false, which ends the
                    // loop. "abc" is not a point, so it never places a marker.
                    if (!BlockMovingJig.Jig(br, "\nPick point location: "))
                    {
                        break;
                    }
                    // The reference goes into the space and the transaction first. Attributes from
                    // the definition are then attached and filled with the id, code K1, an empty
                    // value and type 3.
                    db.GetCurrentSpace(tr, OpenMode.ForWrite).AppendEntity(br);
                    tr.AddNewlyCreatedDBObject(br, true);
                    br.NewBlockRefAppendAttribFromBlockDef(tr, (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead));
                    br.CoordEx_SetBlockRefAttribRefsValues(tr, pre + number++ + post, "K1", "", "3");
                    tr.Commit();
                }
            }
            // Each entry is id, position, code and type, in drawing order.
            Assert.Equal(new[] { "B12n 0,0 K1 3", "B13n 10,20 K1 3", "B14n 30,5 K1 3" }, Markers(db));
        }

        [Fact]
        public void CoordExPolyRenumbersTheMarkerOnAVertexAndAddsTheOthers()
        {
            var doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.CoordEx_SetEnvironment(tr);
                // Vertex 0 is (0,0), vertex 1 is (100,0) and vertex 2 is (100,50).
                Polyline pl = Pline(false, 0, 0, 100, 0, 100, 50);
                BlockTableRecord space = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                space.AppendEntity(pl);
                tr.AddNewlyCreatedDBObject(pl, true);
                var btr = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[S.BlockName], OpenMode.ForRead);
                // "old" sits on vertex 1. "mid" at (50,0) is on the first segment but not on a
                // vertex, so it must be left alone.
                db.CoordEx_InsertBlockReference(tr, space, btr, new Point3d(100, 0, 0), "old", "", "", "1");
                db.CoordEx_InsertBlockReference(tr, space, btr, new Point3d(50, 0, 0), "mid", "", "", "1");

                // the command's Vertex branch: a vertex that has a marker gets it renumbered
                Dictionary<int, BlockReference> existing = pl.CoordEx_GetExistingBlkRefsOnPolylineVertex(tr);
                // Only vertex 1 carries a marker, so it is the only key.
                Assert.Equal(new[] { 1 }, existing.Keys);
                for (int i = 0; i < pl.NumberOfVertices; i++)
                {
                    string id = "P" + (i + 1);
                    if (existing.ContainsKey(i))
                    {
                        // Opened for write before its attributes are changed to the new id.
                        existing[i].UpgradeOpen();
                        existing[i].CoordEx_SetBlockRefAttribRefsValues(tr, id, "R", "", "1");
                    }
                    else
                    {
                        db.CoordEx_InsertBlockReference(tr, space, btr, pl.GetPoint3dAt(i), id, "R", "", "1");
                    }
                }
                tr.Commit();
            }
            // In drawing order: "old" renumbered as P2, then "mid" unchanged, then the new P1 and
            // P3. "mid" shows two spaces because its code is empty.
            Assert.Equal(new[] { "P2 100,0 R 1", "mid 50,0  1", "P1 0,0 R 1", "P3 100,50 R 1" }, Markers(db));
        }

        [Fact]
        public void CoordExSettAppliesCodeVisibilityToMarkersOnTheLayerOnly()
        {
            var doc = PluginFixture.NewDrawing();
            Database db = doc.Database;
            ObjectId other;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.CoordEx_SetEnvironment(tr);
                BlockTableRecord space = db.GetCurrentSpace(tr, OpenMode.ForWrite);
                var btr = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[S.BlockName], OpenMode.ForRead);
                db.CoordEx_InsertBlockReference(tr, space, btr, new Point3d(0, 0, 0), "1", "K", "", "1");
                db.CoordEx_InsertBlockReference(tr, space, btr, new Point3d(9, 0, 0), "2", "K", "", "1");
                db.CoordEx_InsertBlockReference(tr, space, btr, new Point3d(5, 5, 0), "3", "K", "", "1");
                // The last entity in the space is the third marker. It is moved to layer 0, so the
                // filter, which also requires the marker layer, leaves it out.
                other = db.GetCurrentSpace(tr, OpenMode.ForRead).Cast<ObjectId>().Last();
                ((Entity)tr.GetObject(other, OpenMode.ForWrite)).Layer = "0";
                tr.Commit();
            }
            S.CodeVisible = false;
            try
            {
                // the command after its dialog: markers with the block's name on the marker layer
                var filter = new SelectionFilter(new[]
                {
                    new TypedValue((int)DxfCode.Operator, "<AND"), new TypedValue((int)DxfCode.BlockName, S.BlockName),
                    new TypedValue((int)DxfCode.LayerName, S.Layer), new TypedValue((int)DxfCode.Operator, "AND>"),
                });
                PromptSelectionResult res = doc.Editor.SelectAll(filter);
                Assert.Equal(2, res.Value.Count);
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (SelectedObject so in res.Value)
                    {
                        var br = (BlockReference)tr.GetObject(so.ObjectId, OpenMode.ForRead);
                        AttributeReference ar = br.GetAttributeReference(tr, S.CodeTag, OpenMode.ForRead);
                        // Invisible == CodeVisible picks out code attributes in the wrong state.
                        // With CodeVisible false, each still-visible code on a selected marker is
                        // hidden.
                        if (ar != null && ar.Invisible == S.CodeVisible)
                        {
                            ar.UpgradeOpen();
                            ar.Invisible = !S.CodeVisible;
                        }
                    }
                    tr.Commit();
                }
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    bool[] hidden = db.GetCurrentSpace(tr, OpenMode.ForRead).Cast<ObjectId>().Where(id => id.ObjectClass.DxfName == "INSERT")
                        .Select(id => ((BlockReference)tr.GetObject(id, OpenMode.ForRead)).GetAttributeReference(tr, S.CodeTag, OpenMode.ForRead).Invisible).ToArray();
                    // The two markers on the marker layer now hide their code; the one on layer 0
                    // still shows its code.
                    Assert.Equal(new[] { true, true, false }, hidden);
                }
            }
            finally
            {
                // Put back because other tests read the same settings.
                S.CodeVisible = true;
            }
        }

        [Theory]
        [InlineData(1234.567, 2, "12+34,57")]
        [InlineData(100.0, 0, "1+00")]
        [InlineData(5.04, 1, "0+5,0")]
        public void StationNumberPutsAPlusBeforeTheLastTwoDigits(double station, int decimals, string expected)
        {
            // The plus goes before the last two digits of the whole part, and the decimals follow
            // a comma. For example, 1234.567 with 2 decimals is 12+34,57, 100 is 1+00, and 5.04
            // with one decimal is 0+5,0.
            Assert.Equal(expected, station.GetStationNumber(decimals));
        }

        [Fact]
        public void SettingsSavedAreReadBackInFull()
        {
            string file = Path.Combine(Path.GetTempPath(), "skaitopas-tests-coordex.json");
            // Open loads this empty JSON object, so saved starts from the values Open gives.
            File.WriteAllText(file, "{}");
            var saved = new CoordExSettingsData();
            saved.Open(file);
            foreach (var p in typeof(CoordExSettingsData).GetProperties())
            {
                // Each property gets a value other than the one it held: strings become "v" plus
                // the name, bools are flipped, and any other type gets 7 converted to it.
                p.SetValue(saved, p.PropertyType == typeof(string) ? "v" + p.Name : p.PropertyType == typeof(bool) ? !(bool)p.GetValue(saved) : System.Convert.ChangeType(7, p.PropertyType));
            }
            // Save runs through WithSetting with CoordEx_CurrentSettingsFile given as null. The
            // read-back below shows the values went to the file opened above.
            WithSetting("CoordEx_CurrentSettingsFile", null, () => saved.Save());
            var read = new CoordExSettingsData();
            read.Open(file);
            // Comparing the serialized forms checks every serialized property in one assertion.
            Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(saved), Newtonsoft.Json.JsonConvert.SerializeObject(read));
        }

        /// <summary>"ID x,y CODE TYPE" of each marker in model space, in drawing order.</summary>
        private static string[] Markers(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Keeps only block references on S.Layer, so a marker moved to another layer is
                // not listed.
                return db.GetCurrentSpace(tr, OpenMode.ForRead).Cast<ObjectId>().Where(id => id.ObjectClass.DxfName == "INSERT")
                    .Select(id => (BlockReference)tr.GetObject(id, OpenMode.ForRead)).Where(br => br.Layer == S.Layer)
                    .Select(br => br.GetAttributeReference(tr, S.IDTag, OpenMode.ForRead).TextString + " " + br.Position.X + "," + br.Position.Y + " "
                        + br.GetAttributeReference(tr, S.CodeTag, OpenMode.ForRead).TextString + " " + br.GetAttributeReference(tr, "TYPE", OpenMode.ForRead).TextString)
                    .ToArray();
            }
        }
    }
}
