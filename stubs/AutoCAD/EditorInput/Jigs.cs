// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.EditorInput jigs (an entity or a drawing that
// follows the cursor). The stand-in has no cursor: Editor.Drag asks the jig's sampler once, the sampler's
// Acquire* call reads the answer like any prompt, and the jig then updates its entity (or draws) for it.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>What a jig's sampler made of the input.</summary>
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

    [Flags]
    public enum UserInputControls
    {
        GovernedByOrthoMode = 1,
        NullResponseAccepted = 2,
        DoNotEchoCancelForCtrlC = 4,
        DoNotUpdateLastPoint = 8,
        NoDwgLimitsChecking = 16,
        NoZeroResponseAccepted = 32,
        NoNegativeResponseAccepted = 64,
        Accept3dCoordinates = 128,
        AcceptMouseUpAsPoint = 256,
        AnyBlankTerminatesInput = 512,
        InitialBlankTerminatesInput = 1024,
        AcceptOtherInputString = 2048,
        GovernedByUCSDetect = 4096,
        NoZDirectionOrtho = 8192,
        UseBasePointElevation = 16384,
    }

    /// <summary>The options of a jig's prompt.</summary>
    public abstract partial class JigPromptOptions : PromptOptions
    {
        protected JigPromptOptions(string message) : base(message) { }

        public UserInputControls UserInputControls { get; set; }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }
    }

    public partial class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions() : base("") { }

        public JigPromptPointOptions(string message) : base(message) { }
    }

    public partial class JigPromptAngleOptions : JigPromptOptions
    {
        public JigPromptAngleOptions(string message) : base(message) { }
    }

    /// <summary>What a jig's sampler asks the user.</summary>
    public partial class JigPrompts
    {
        private readonly Editor m_editor;

        internal JigPrompts(Editor editor)
        {
            m_editor = editor;
        }

        /// <summary>The status of the last answer (Drag returns it).</summary>
        internal PromptResult LastResult { get; private set; } = new PromptResult(PromptStatus.Cancel, "");

        /// <summary>A point (x,y[,z]), a keyword, Enter (None) or a cancel.</summary>
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var po = new PromptPointOptions(options.Message)
            {
                AllowNone = true,
                BasePoint = options.BasePoint,
                UseBasePoint = options.UseBasePoint,
                AppendKeywordsToMessage = options.AppendKeywordsToMessage,
                AllowArbitraryInput = (options.UserInputControls & UserInputControls.AcceptOtherInputString) != 0,
            };
            CopyKeywords(options, po);
            PromptPointResult result = m_editor.GetPoint(po);
            LastResult = result;
            return result;
        }

        /// <summary>An angle in radians: typed in degrees, or a point whose direction from the base point is taken.</summary>
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            PromptDoubleResult result = AcquireNumber(options, true);
            LastResult = result;
            return result;
        }

        private PromptDoubleResult AcquireNumber(JigPromptOptions options, bool angle)
        {
            var po = new PromptPointOptions(options.Message) { AllowNone = true, AllowArbitraryInput = true, AppendKeywordsToMessage = options.AppendKeywordsToMessage };
            CopyKeywords(options, po);
            while (true)
            {
                PromptPointResult answer = m_editor.GetPoint(po);
                if (answer.Status == PromptStatus.OK)
                {
                    Vector3d d = answer.Value - options.BasePoint;
                    double value = angle ? Math.Atan2(d.Y, d.X) : d.Length;
                    return new PromptDoubleResult(PromptStatus.OK, "", value);
                }
                if (answer.Status != PromptStatus.Keyword || options.Keywords.Find(answer.StringResult) != null)
                {
                    return new PromptDoubleResult(answer.Status, answer.StringResult, 0);
                }
                // Text that is no keyword: a number.
                if (double.TryParse(answer.StringResult, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double number))
                {
                    bool noZero = (options.UserInputControls & UserInputControls.NoZeroResponseAccepted) != 0;
                    bool noNegative = (options.UserInputControls & UserInputControls.NoNegativeResponseAccepted) != 0;
                    if ((noZero && number == 0) || (noNegative && number < 0))
                    {
                        Editor.Output.Write("\nValue must be positive and nonzero.");
                        continue;
                    }
                    return new PromptDoubleResult(PromptStatus.OK, "", angle ? number * Math.PI / 180.0 : number);
                }
                if ((options.UserInputControls & UserInputControls.AcceptOtherInputString) != 0)
                {
                    return new PromptDoubleResult(PromptStatus.Keyword, answer.StringResult, 0);
                }
                Editor.Output.Write(angle ? "\nRequires valid numeric angle or second point." : "\nRequires numeric distance or second point.");
            }
        }

        private static void CopyKeywords(PromptOptions from, PromptOptions to)
        {
            foreach (Keyword k in from.Keywords)
            {
                to.Keywords.Add(k.GlobalName, k.LocalName, k.DisplayName, k.Visible, k.Enabled);
            }
            if (from.Keywords.Default.Length > 0)
            {
                to.Keywords.Default = from.Keywords.Default;
            }
        }
    }

    /// <summary>The base of the jigs: the sampler reads the input.</summary>
    public abstract partial class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        internal SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);

        /// <summary>Shows the new state for an accepted sample.</summary>
        internal abstract void Apply();
    }

    /// <summary>A jig that moves or reshapes one entity: Update() makes the entity follow the input.</summary>
    public abstract partial class EntityJig : Jig
    {
        protected EntityJig(Entity entity)
        {
            Entity = entity;
        }

        protected Entity Entity { get; }

        protected abstract bool Update();

        internal override void Apply()
        {
            Update();
        }
    }

    /// <summary>A jig that draws what it likes for each input (WorldDraw).</summary>
    public abstract partial class DrawJig : Jig
    {
        protected abstract bool WorldDraw(GraphicsInterface.WorldDraw draw);

        internal override void Apply()
        {
            var draw = new GraphicsInterface.WorldDraw();
            WorldDraw(draw);
        }
    }

    public sealed partial class Editor
    {
        /// <summary>Runs a jig: its sampler reads one answer; an accepted sample updates the jig. The result
        /// is the answer's status (OK for a point, Keyword, None for Enter, Cancel).</summary>
        public PromptResult Drag(Jig jig)
        {
            if (jig == null)
            {
                throw new ArgumentNullException(nameof(jig));
            }
            var prompts = new JigPrompts(this);
            SamplerStatus status = jig.RunSampler(prompts);
            PromptResult answer = prompts.LastResult;
            if (status == SamplerStatus.OK)
            {
                jig.Apply();
            }
            if (status == SamplerStatus.Cancel && answer.Status == PromptStatus.OK)
            {
                return new PromptResult(PromptStatus.Cancel, "");
            }
            return new PromptResult(answer.Status, answer.StringResult);
        }
    }
}
