using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;
using static SkaiTopas.Tests.Drawings;

namespace SkaiTopas.Tests
{
    /// <summary>Initialize() and Terminate(), as the CAD calls them when it loads and unloads the plug-in.</summary>
    public class StartupTests
    {
        [Fact]
        public void InitializeLeavesTheLicenceInForceAndCommandsStopAtIt()
        {
            // Under Mono the licence step can't run (its window is WPF): Initialize() fails, as the host reports it.
            Dravirio_License before = MyCommands.AppLicense;
            var doc = PluginFixture.NewDrawing();
            Assert.NotNull(Record.Exception(() => ((IExtensionApplication)new MyCommands()).Initialize()));
            Assert.Same(before, MyCommands.AppLicense);
            Assert.Throws<NullReferenceException>(() => new MyCommands().STK2_3125());
            Assert.Empty(All<Entity>(doc));
        }

        [Fact]
        public void TerminateSavesTheUserSettings()
        {
            PluginFixture.Start();
            Database template = MyCommands.TemplateDatabase;
            object saved = Settings["SavedHpBackgroundColor"];
            try
            {
                MyCommands.TemplateDatabase = new Database(true, true);
                Settings["SavedHpBackgroundColor"] = "1,2,3";
                ((IExtensionApplication)new MyCommands()).Terminate();
                Settings.Reload();
                Assert.Equal("1,2,3", Settings["SavedHpBackgroundColor"]);
            }
            finally
            {
                MyCommands.TemplateDatabase = template;
                Settings["SavedHpBackgroundColor"] = saved;
                Settings.Save();
            }
        }
    }
}
