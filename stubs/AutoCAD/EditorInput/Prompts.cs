// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.EditorInput prompt options, keywords and results.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>How a prompt ended.</summary>
    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = 5028,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001,
    }

    /// <summary>One keyword of a prompt. Its capital letters are the short form the user may type.</summary>
    public sealed partial class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName, bool visible, bool enabled)
        {
            GlobalName = globalName;
            LocalName = localName;
            DisplayName = displayName;
            Visible = visible;
            Enabled = enabled;
        }

        public string GlobalName { get; set; }
        public string LocalName { get; set; }
        public string DisplayName { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }

        /// <summary>True if the typed text names this keyword: the whole name, its capital letters, or a
        /// beginning of the name that reaches at least to the end of the capital letters.</summary>
        internal bool Matches(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            foreach (string name in new[] { LocalName, GlobalName })
            {
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                if (string.Equals(name, input, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
                int start = -1, end = -1;
                for (int i = 0; i < name.Length; i++)
                {
                    if (char.IsUpper(name[i]))
                    {
                        if (start < 0)
                        {
                            start = i;
                        }
                        end = i + 1;
                    }
                    else if (start >= 0)
                    {
                        break;
                    }
                }
                if (start < 0)
                {
                    continue;
                }
                string capitals = name.Substring(start, end - start);
                if (string.Equals(capitals, input, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
                if (input.Length >= end && name.StartsWith(input, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>The keywords of a prompt, with the one Enter gives (Default).</summary>
    public sealed partial class KeywordCollection : IEnumerable<Keyword>
    {
        private readonly List<Keyword> m_keywords = new List<Keyword>();
        private string m_default = "";

        public int Count => m_keywords.Count;

        public void Add(string globalName)
        {
            Add(globalName, globalName, globalName, true, true);
        }

        public void Add(string globalName, string localName, string displayName)
        {
            Add(globalName, localName, displayName, true, true);
        }

        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled)
        {
            if (string.IsNullOrEmpty(globalName))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "A keyword needs a name.");
            }
            // The CAD passes keywords on as one space-separated list, so a name of several words is several
            // keywords, each answering for itself ("jungtis Lanku": L gives "Lanku"); the first shows the name.
            string[] words = globalName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 1 && (localName == null || localName == globalName))
            {
                for (int i = 0; i < words.Length; i++)
                {
                    m_keywords.Add(new Keyword(words[i], words[i], i == 0 ? displayName ?? globalName : words[i], visible && i == 0, enabled));
                }
                return;
            }
            m_keywords.Add(new Keyword(globalName, localName ?? globalName, displayName ?? localName ?? globalName, visible, enabled));
        }

        /// <summary>The global name of the keyword that Enter gives ("" for none).</summary>
        public string Default
        {
            get => m_default;
            set { m_default = value ?? ""; }
        }

        /// <summary>How the default keyword is shown.</summary>
        internal string DefaultDisplayName =>
            m_keywords.FirstOrDefault(k => k.GlobalName == m_default || k.LocalName == m_default)?.DisplayName ?? m_default;

        /// <summary>The keywords as the prompt shows them: "[A/B/C]", followed by " &lt;Default&gt;" unless
        /// showNoDefault, and ": ".</summary>
        public string GetDisplayString(bool showNoDefault)
        {
            var visible = m_keywords.Where(k => k.Visible && k.Enabled).Select(k => k.DisplayName).ToList();
            if (visible.Count == 0)
            {
                return "";
            }
            var sb = new StringBuilder();
            sb.Append('[').Append(string.Join("/", visible)).Append(']');
            if (!showNoDefault && m_default.Length > 0)
            {
                sb.Append(" <").Append(DefaultDisplayName).Append('>');
            }
            sb.Append(": ");
            return sb.ToString();
        }

        /// <summary>The keyword that the typed text names, or null. A leading "_" asks for the global name.</summary>
        internal Keyword Find(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }
            string text = input.StartsWith("_", StringComparison.Ordinal) ? input.Substring(1) : input;
            var enabled = m_keywords.Where(k => k.Enabled).ToList();
            Keyword exact = enabled.FirstOrDefault(k => string.Equals(k.GlobalName, text, StringComparison.CurrentCultureIgnoreCase)
                                                       || string.Equals(k.LocalName, text, StringComparison.CurrentCultureIgnoreCase));
            if (exact != null)
            {
                return exact;
            }
            Keyword byShortForm = enabled.FirstOrDefault(k => k.Matches(text));
            if (byShortForm != null)
            {
                return byShortForm;
            }
            // Else a beginning that names exactly one keyword.
            var starts = enabled.Where(k => k.LocalName.StartsWith(text, StringComparison.CurrentCultureIgnoreCase)).ToList();
            return starts.Count == 1 ? starts[0] : null;
        }

        public IEnumerator<Keyword> GetEnumerator() => m_keywords.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_keywords.GetEnumerator();
    }

    /// <summary>The options common to every prompt: the message and the keywords.</summary>
    public abstract partial class PromptOptions
    {
        protected PromptOptions(string message)
        {
            Message = message ?? "";
        }

        public string Message { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        /// <summary>When true the keywords are shown after the message.</summary>
        public bool AppendKeywordsToMessage { get; set; } = true;

        /// <summary>The default value to show as "&lt;value&gt;", or null.</summary>
        internal virtual string DefaultDisplay => null;

        /// <summary>The whole prompt text: the message, the keywords "[A/B]" and the default "&lt;x&gt;".</summary>
        internal string FormatPrompt()
        {
            string msg = Message ?? "";
            string keywords = AppendKeywordsToMessage ? Keywords.GetDisplayString(true) : "";
            string def = DefaultDisplay;
            if (def == null && Keywords.Default.Length > 0 && keywords.Length > 0)
            {
                def = Keywords.DefaultDisplayName;
            }
            if (keywords.Length == 0 && def == null)
            {
                return msg;
            }
            // The message's own ": " goes after what is appended.
            string body = msg.TrimEnd();
            if (body.EndsWith(":", StringComparison.Ordinal))
            {
                body = body.Substring(0, body.Length - 1).TrimEnd();
            }
            var sb = new StringBuilder(body);
            if (keywords.Length > 0)
            {
                sb.Append(body.Length > 0 && !body.EndsWith("\n", StringComparison.Ordinal) ? " " : "").Append(keywords.Substring(0, keywords.Length - 2));
            }
            if (def != null)
            {
                sb.Append(" <").Append(def).Append('>');
            }
            sb.Append(": ");
            return sb.ToString();
        }
    }

    public partial class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }

        /// <summary>When false a space ends the text, as Enter does.</summary>
        public bool AllowSpaces { get; }

        public string DefaultValue { get; set; } = "";

        public bool UseDefaultValue { get; }

        internal override string DefaultDisplay => UseDefaultValue ? DefaultValue : null;
    }

    public partial class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }

        /// <summary>When true Enter gives PromptStatus.None.</summary>
        public bool AllowNone { get; set; }

        /// <summary>When true text that names no keyword is returned as it is.</summary>
        public bool AllowArbitraryInput { get; set; }
    }

    /// <summary>The options of the number prompts.</summary>
    public abstract partial class PromptNumericalOptions : PromptOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }

        public bool AllowNone { get; set; }
        public bool AllowZero { get; set; } = true;
        public bool AllowNegative { get; set; } = true;
        public bool AllowArbitraryInput { get; set; }
        public bool UseDefaultValue { get; set; }
    }

    public partial class PromptIntegerOptions : PromptNumericalOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }

        public int DefaultValue { get; set; }
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;

        internal override string DefaultDisplay => UseDefaultValue ? DefaultValue.ToString(CultureInfo.InvariantCulture) : null;
    }

    public partial class PromptDoubleOptions : PromptNumericalOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }

        public double DefaultValue { get; set; }

        internal override string DefaultDisplay => UseDefaultValue ? Editor.FormatNumber(DefaultValue) : null;
    }

    public partial class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }

        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public partial class PromptEntityOptions : PromptOptions
    {
        private readonly List<KeyValuePair<Type, bool>> m_allowed = new List<KeyValuePair<Type, bool>>();

        public PromptEntityOptions(string message) : base(message) { }

        public bool AllowNone { get; set; }

        internal string RejectMessage { get; private set; } = "";

        /// <summary>The message shown when an entity of a class not allowed is picked.</summary>
        public void SetRejectMessage(string message)
        {
            RejectMessage = message ?? "";
        }

        /// <summary>Allows entities of this type (exactMatch) or of this type and those derived from it.</summary>
        public void AddAllowedClass(Type type, bool exactMatch)
        {
            if (RejectMessage.Length == 0)
            {
                // The CAD wants the message first.
                throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "SetRejectMessage must be called before AddAllowedClass.");
            }
            m_allowed.Add(new KeyValuePair<Type, bool>(type, exactMatch));
        }

        /// <summary>True if an object of this type may be picked (any when no class was added).</summary>
        internal bool IsAllowed(Type type)
        {
            if (m_allowed.Count == 0)
            {
                return true;
            }
            return m_allowed.Any(p => p.Value ? type == p.Key : p.Key.IsAssignableFrom(type));
        }
    }

    public partial class PromptNestedEntityOptions : PromptOptions
    {
        public PromptNestedEntityOptions(string message) : base(message) { }

        public bool AllowNone { get; }
        public Point3d NonInteractivePickPoint { get; }
        public bool UseNonInteractivePickPoint { get; }
    }

    /// <summary>The answer to a prompt: its status and, for a keyword or text, the text.</summary>
    public partial class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult ?? "";
        }

        public PromptStatus Status { get; internal set; }

        public string StringResult { get; internal set; }

        public override string ToString() => "(" + Status + "," + StringResult + ")";
    }

    public partial class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string stringResult, Point3d value) : base(status, stringResult)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    public partial class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string stringResult, double value) : base(status, stringResult)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public partial class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, string stringResult, int value) : base(status, stringResult)
        {
            Value = value;
        }

        public int Value { get; }
    }

    public partial class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string stringResult, ObjectId objectId, Point3d pickedPoint) : base(status, stringResult)
        {
            ObjectId = objectId;
            PickedPoint = pickedPoint;
        }

        public ObjectId ObjectId { get; }

        /// <summary>The point where the entity was picked (WCS).</summary>
        public Point3d PickedPoint { get; }
    }

    public partial class PromptNestedEntityResult : PromptEntityResult
    {
        internal PromptNestedEntityResult(PromptStatus status, string stringResult, ObjectId objectId, Point3d pickedPoint,
                                          Matrix3d transform)
            : base(status, stringResult, objectId, pickedPoint)
        {
            Transform = transform;
        }

        /// <summary>From the picked object's block to the world.</summary>
        public Matrix3d Transform { get; }
    }
}
