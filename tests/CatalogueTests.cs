/*
 * Starts the plug-in and checks that its drawing commands and its data agree. It takes the code
 * from each STK2_ command whose name ends in four digits, expects exactly 443 of them, and
 * requires each code to have a catalogue row and a block and a linetype of that name in the
 * template database.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace SkaiTopas.Tests
{
    /// <summary>What Initialize() reads: every code that a STK2_&lt;code&gt; command draws is in the catalogue, and the template holds its block and linetype.</summary>
    public class CatalogueTests
    {
        [Fact]
        public void EveryCodeThatACommandDrawsIsInTheCatalogueAndTheTemplate()
        {
            PluginFixture.Start();
            // Substring(5) drops the five characters of "STK2_", so "STK2_3125" gives "3125"; the
            // regex leaves out STK2_ commands with any other suffix.
            string[] codes = typeof(MyCommands).GetMethods()
                .SelectMany(m => m.GetCustomAttributes(typeof(CommandMethodAttribute), false).Cast<CommandMethodAttribute>())
                .Select(a => a.GlobalName).Where(n => Regex.IsMatch(n, @"^STK2_\d{4}$")).Select(n => n.Substring(5)).ToArray();
            Assert.Equal(443, codes.Length);
            Assert.DoesNotContain(codes, c => MyCommands.DataSet.TIO.FindByKodas(c) == null);
            Database db = MyCommands.TemplateDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var linetypes = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                // Has matches by name, so the block and the linetype must each be named exactly as
                // the code.
                Assert.DoesNotContain(codes, c => !blocks.Has(c) || !linetypes.Has(c));
            }
        }
    }
}
