using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

// The plug-in keeps its state in statics and the editor reads one input: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SkaiTopas.Tests
{
    /// <summary>
    /// Does what MyCommands.Initialize() does after its licence step (the template drawings, the data sets,
    /// AppFunctions, the settings), then gives each test a new active drawing with the editor's answers
    /// scripted. Tests call what a command calls behind its licence check.
    /// </summary>
    public static class PluginFixture
    {
        private static readonly object s_gate = new object();
        private static bool s_started;

        public static string PluginFolder => Path.GetDirectoryName(typeof(MyCommands).Assembly.Location);

        public static void Start()
        {
            lock (s_gate)
            {
                if (s_started)
                {
                    return;
                }
                MyCommands.MyAssemblyPath = PluginFolder;
                MyCommands.MyAssemblyName = typeof(MyCommands).Assembly.GetName().Name;
                MyCommands.TemplateDatabase = ReadTemplate("SkaiTopas2_GKTR_3.01.2023.dwg");
                MyCommands.SKadaTemplateDatabase = ReadTemplate("SkaiTopas2_SKada.dwg");
                MyCommands.DataSet = new SkaiTopasDataSet();
                MyCommands.TEDRdataSet = new TEDR_DataSet();
                MyCommands.AppFunctions = new MyDwgFunctions();
                MyCommands.CoordExSettings = new CoordExSettingsData();
                MyCommands.CoordExSettings.Open((string)Drawings.Settings["CoordEx_CurrentSettingsFile"]);
                MyCommands.MyActivityDetails = new ActivityDetails.ActivityDetails();
                MyCommands.MyActivityDetails.InitializeDefaultSpecialistai();
                MyCommands.MyActivityDetails.Open((string)Drawings.Settings["ActivityDetails_CurrentDataFile"]);
                MyCommands.NetworksLineWeightBold = (bool)Drawings.Settings["NetworksLineWeightBold"];
                s_started = true;
            }
        }

        private static Database ReadTemplate(string name)
        {
            var db = new Database(false, true);
            db.ReadDwgFile(Path.Combine(PluginFolder, name), FileShare.Read, true, null);
            db.CloseInput(true);
            return db;
        }

        /// <summary>A new active drawing (empty, or read from a file); the editor answers with the given lines.</summary>
        public static Document NewDrawing(params string[] answers)
        {
            Start();
            Document doc = Application.DocumentManager.Add("");
            Answer(answers);
            return doc;
        }

        /// <summary>Scripts the editor's next answers, one a line; what it writes is kept in Output.</summary>
        public static void Answer(params string[] answers)
        {
            Editor.Input = new StringReader(string.Join("\n", answers) + "\n");
            Output = new StringWriter();
            Editor.Output = Output;
        }

        public static StringWriter Output { get; private set; } = new StringWriter();

        /// <summary>The command text that the plug-in queued with SendStringToExecute.</summary>
        public static string QueuedText(Document doc) => doc.TakeQueuedText();
    }
}
