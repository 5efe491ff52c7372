// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.EditorInput.Editor, the command line of a document.
// The user's answers are read line by line from Editor.Input (default Console.In); every prompt and message
// is written to Editor.Output (default Console.Out), and each answer is echoed after its prompt.
//   point            x,y[,z]  (or @dx,dy[,dz] from the last point)
//   keyword          its name, its capital letters, or a beginning of it (a leading _ is ignored)
//   Enter            an empty line: the default keyword or value, else PromptStatus.None where the prompt allows
//                    none (AllowNone; keyword, number and point prompts ask again otherwise; GetString: OK with "";
//                    a selection prompt: Error, nothing selected)
//   cancel           *Cancel*, or the end of the input
//   entity           its handle (hex), or a point x,y: the nearest entity within Editor.PickTolerance
//   selection        one line of handles and points separated by spaces; W x1,y1 x2,y2 (window);
//                    C x1,y1 x2,y2 (crossing); ALL; or a keyword (raises KeywordInput, then asks again)
// An answer the prompt can't take is reported as the CAD reports it, and the prompt is asked again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed partial class Editor
    {
        private static readonly Queue<string> s_pendingLines = new Queue<string>();
        private ObjectId[] m_implied = new ObjectId[0];

        // The current view (model space).
        private bool m_viewSet;
        private Point2d m_viewCenter;
        private double m_viewHeight = 1.0;
        private double m_viewWidth = 1.0;
        private Point3d m_viewTarget;
        private Vector3d m_viewDirection = new Vector3d(0, 0, 1);
        private double m_viewTwist;

        internal Editor(Document document)
        {
            Document = document;
        }

        /// <summary>Where the answers to prompts are read from, one a line.</summary>
        public static TextReader Input { get; set; } = Console.In;

        /// <summary>Where prompts, answers and messages are written.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>How far (drawing units) from a picked point an entity may be and still be picked.</summary>
        public static double PickTolerance { get; } = 1.0;

        public Document Document { get; }

        /// <summary>Set by the host while a command flagged UsePickSet runs: GetSelection then takes the implied selection.</summary>
        internal bool UsePickSet { get; set; }

        /// <summary>The last point given (for @ input).</summary>
        internal Point3d LastPoint { get; set; }

        /// <summary>The user coordinate system: from UCS to WCS.</summary>
        public Matrix3d CurrentUserCoordinateSystem { get; } = Matrix3d.Identity;

        /// <summary>The viewport the user works in: the overall paper space viewport in a layout, else none.</summary>
        public ObjectId CurrentViewportObjectId => Document.Database.PaperSpaceVportId;

        // ---- the input ----

        /// <summary>Lines to be read before the input (text queued with SendStringToExecute).</summary>
        internal static void QueueLines(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            int count = lines.Length;
            // A trailing newline ends the last line; it is not an empty line of its own.
            if (count > 0 && lines[count - 1].Length == 0)
            {
                count--;
            }
            for (int i = 0; i < count; i++)
            {
                s_pendingLines.Enqueue(lines[i]);
            }
        }

        /// <summary>The next line typed (queued lines first), or null at the end of the input.</summary>
        internal static string ReadInputLine()
        {
            if (s_pendingLines.Count > 0)
            {
                return s_pendingLines.Dequeue();
            }
            return Input.ReadLine();
        }

        /// <summary>Shows a prompt, reads the answer and echoes it; null for a cancel.</summary>
        private static string Ask(string prompt)
        {
            Output.Write(prompt);
            string line = ReadInputLine();
            Output.WriteLine(line ?? "*Cancel*");
            Output.Flush();
            if (line == null || string.Equals(line.Trim(), "*Cancel*", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return line.Trim();
        }

        private static void Say(string message)
        {
            Output.Write(message);
            Output.Flush();
        }

        // ---- messages and display ----

        public void WriteMessage(string message, params object[] parameter)
        {
            string text = parameter == null || parameter.Length == 0 ? message : string.Format(CultureInfo.CurrentCulture, message, parameter);
            Say(text);
        }

        /// <summary>Regenerates the display; the stand-in has no display to redraw.</summary>
        public void Regen()
        {
        }

        /// <summary>The current view of the document.</summary>
        public ViewTableRecord GetCurrentView()
        {
            if (!m_viewSet)
            {
                ZoomToDrawing();
            }
            return new ViewTableRecord
            {
                CenterPoint = m_viewCenter,
                Height = m_viewHeight,
                Width = m_viewWidth,
                Target = m_viewTarget,
                ViewDirection = m_viewDirection,
                ViewTwist = m_viewTwist,
            };
        }

        public void SetCurrentView(ViewTableRecord value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            m_viewCenter = value.CenterPoint;
            m_viewHeight = value.Height;
            m_viewWidth = value.Width;
            m_viewTarget = value.Target;
            m_viewDirection = value.ViewDirection;
            m_viewTwist = value.ViewTwist;
            m_viewSet = true;
        }

        /// <summary>The first view of a drawing: its model space extents (a 4:3 screen), or 10 units around the origin.</summary>
        private void ZoomToDrawing()
        {
            Extents3d? ext = ModelSpaceExtents();
            // The 4:3 proportions here are fixed, unlike AutoCAD, where the width and height of
            // the current view follow the actual size of the drawing window.
            double width = 10, height = 10 * 3.0 / 4.0;
            Point2d center = new Point2d(0, 0);
            if (ext.HasValue)
            {
                Point3d min = ext.Value.MinPoint, max = ext.Value.MaxPoint;
                center = new Point2d((min.X + max.X) / 2, (min.Y + max.Y) / 2);
                double w = Math.Max(max.X - min.X, 1e-6), h = Math.Max(max.Y - min.Y, 1e-6);
                // Fit both sides in a 4:3 screen.
                width = Math.Max(w, h * 4.0 / 3.0);
                height = width * 3.0 / 4.0;
            }
            m_viewCenter = center;
            m_viewWidth = width;
            m_viewHeight = height;
            m_viewTarget = Point3d.Origin;
            m_viewDirection = new Vector3d(0, 0, 1);
            m_viewTwist = 0;
            m_viewSet = true;
        }

        /// <summary>Gives the command line to the user while a dialog waits: hides the dialog until disposed.</summary>
        public EditorUserInteraction StartUserInteraction(System.Windows.Window window)
        {
            return new EditorUserInteraction(window);
        }

        // ---- parsing ----

        internal static string FormatNumber(double value) => value.ToString("0.####", CultureInfo.InvariantCulture);

        private static bool TryParseDouble(string text, out double value) =>
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        /// <summary>Reads x,y[,z] (UCS), or @dx,dy[,dz] from the last point.</summary>
        private bool TryParsePoint(string text, out Point3d point)
        {
            point = Point3d.Origin;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            bool relative = text.StartsWith("@", StringComparison.Ordinal);
            string body = relative ? text.Substring(1) : text;
            string[] parts = body.Split(',');
            if (parts.Length < 2 || parts.Length > 3)
            {
                return false;
            }
            double x, y, z = 0;
            if (!TryParseDouble(parts[0].Trim(), out x) || !TryParseDouble(parts[1].Trim(), out y))
            {
                return false;
            }
            if (parts.Length == 3 && !TryParseDouble(parts[2].Trim(), out z))
            {
                return false;
            }
            point = relative ? new Point3d(LastPoint.X + x, LastPoint.Y + y, LastPoint.Z + z) : new Point3d(x, y, z);
            return true;
        }

        /// <summary>The keyword named exactly by the text (whole global or local name).</summary>
        private static Keyword ExactKeyword(KeywordCollection keywords, string text)
        {
            Keyword k = keywords.Find(text);
            if (k == null)
            {
                return null;
            }
            string t = text.StartsWith("_", StringComparison.Ordinal) ? text.Substring(1) : text;
            return string.Equals(k.GlobalName, t, StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(k.LocalName, t, StringComparison.CurrentCultureIgnoreCase) ? k : null;
        }

        // ---- prompts ----

        public PromptResult GetString(PromptStringOptions options)
        {
            string line = Ask(options.FormatPrompt());
            if (line == null)
            {
                return new PromptResult(PromptStatus.Cancel, "");
            }
            if (!options.AllowSpaces)
            {
                // A space ends the text, as Enter does.
                int space = line.IndexOf(' ');
                if (space >= 0)
                {
                    line = line.Substring(0, space);
                }
            }
            if (line.Length == 0 && options.UseDefaultValue)
            {
                line = options.DefaultValue ?? "";
            }
            return new PromptResult(PromptStatus.OK, line);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                string line = Ask(options.FormatPrompt());
                if (line == null)
                {
                    return new PromptResult(PromptStatus.Cancel, "");
                }
                if (line.Length == 0)
                {
                    if (options.Keywords.Default.Length > 0)
                    {
                        return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    }
                    if (options.AllowNone)
                    {
                        return new PromptResult(PromptStatus.None, "");
                    }
                    Say("\nInvalid option keyword.");
                    continue;
                }
                Keyword k = options.Keywords.Find(line);
                if (k != null)
                {
                    return new PromptResult(PromptStatus.OK, k.GlobalName);
                }
                if (options.AllowArbitraryInput)
                {
                    return new PromptResult(PromptStatus.OK, line);
                }
                Say("\nInvalid option keyword.");
            }
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            while (true)
            {
                string line = Ask(options.FormatPrompt());
                if (line == null)
                {
                    return new PromptIntegerResult(PromptStatus.Cancel, "", 0);
                }
                if (line.Length == 0)
                {
                    if (options.Keywords.Default.Length > 0)
                    {
                        return new PromptIntegerResult(PromptStatus.Keyword, options.Keywords.Default, 0);
                    }
                    if (options.UseDefaultValue)
                    {
                        return new PromptIntegerResult(PromptStatus.OK, "", options.DefaultValue);
                    }
                    if (options.AllowNone)
                    {
                        return new PromptIntegerResult(PromptStatus.None, "", 0);
                    }
                    Say("\nRequires an integer value.");
                    continue;
                }
                Keyword exact = ExactKeyword(options.Keywords, line);
                if (exact != null)
                {
                    return new PromptIntegerResult(PromptStatus.Keyword, exact.GlobalName, 0);
                }
                if (int.TryParse(line, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                {
                    string problem = CheckNumber(value, options);
                    if (problem == null && (value < options.LowerLimit || value > options.UpperLimit))
                    {
                        problem = "\nValue must be between " + options.LowerLimit + " and " + options.UpperLimit + ".";
                    }
                    if (problem == null)
                    {
                        return new PromptIntegerResult(PromptStatus.OK, "", value);
                    }
                    Say(problem);
                    continue;
                }
                Keyword k = options.Keywords.Find(line);
                if (k != null)
                {
                    return new PromptIntegerResult(PromptStatus.Keyword, k.GlobalName, 0);
                }
                if (options.AllowArbitraryInput)
                {
                    return new PromptIntegerResult(PromptStatus.Keyword, line, 0);
                }
                Say(options.Keywords.Count > 0 ? "\nRequires an integer value or option keyword." : "\nRequires an integer value.");
            }
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                string line = Ask(options.FormatPrompt());
                if (line == null)
                {
                    return new PromptDoubleResult(PromptStatus.Cancel, "", 0);
                }
                if (line.Length == 0)
                {
                    if (options.Keywords.Default.Length > 0)
                    {
                        return new PromptDoubleResult(PromptStatus.Keyword, options.Keywords.Default, 0);
                    }
                    if (options.UseDefaultValue)
                    {
                        return new PromptDoubleResult(PromptStatus.OK, "", options.DefaultValue);
                    }
                    if (options.AllowNone)
                    {
                        return new PromptDoubleResult(PromptStatus.None, "", 0);
                    }
                    Say("\nRequires a numeric value.");
                    continue;
                }
                Keyword exact = ExactKeyword(options.Keywords, line);
                if (exact != null)
                {
                    return new PromptDoubleResult(PromptStatus.Keyword, exact.GlobalName, 0);
                }
                if (TryParseDouble(line, out double value))
                {
                    string problem = CheckNumber(value, options);
                    if (problem == null)
                    {
                        return new PromptDoubleResult(PromptStatus.OK, "", value);
                    }
                    Say(problem);
                    continue;
                }
                Keyword k = options.Keywords.Find(line);
                if (k != null)
                {
                    return new PromptDoubleResult(PromptStatus.Keyword, k.GlobalName, 0);
                }
                if (options.AllowArbitraryInput)
                {
                    return new PromptDoubleResult(PromptStatus.Keyword, line, 0);
                }
                Say(options.Keywords.Count > 0 ? "\nRequires numeric value or option keyword." : "\nRequires numeric value.");
            }
        }

        /// <summary>The message for a number the options do not allow, or null.</summary>
        private static string CheckNumber(double value, PromptNumericalOptions options)
        {
            if (!options.AllowZero && value == 0)
            {
                return options.AllowNegative ? "\nValue must be nonzero." : "\nValue must be positive and nonzero.";
            }
            if (!options.AllowNegative && value < 0)
            {
                return options.AllowZero ? "\nValue must be positive." : "\nValue must be positive and nonzero.";
            }
            return null;
        }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                string line = Ask(options.FormatPrompt());
                if (line == null)
                {
                    return new PromptPointResult(PromptStatus.Cancel, "", Point3d.Origin);
                }
                if (line.Length == 0)
                {
                    if (options.Keywords.Default.Length > 0)
                    {
                        return new PromptPointResult(PromptStatus.Keyword, options.Keywords.Default, Point3d.Origin);
                    }
                    if (options.AllowNone)
                    {
                        return new PromptPointResult(PromptStatus.None, "", Point3d.Origin);
                    }
                    Say("\nPoint or option keyword required.");
                    continue;
                }
                Keyword exact = ExactKeyword(options.Keywords, line);
                if (exact != null)
                {
                    return new PromptPointResult(PromptStatus.Keyword, exact.GlobalName, Point3d.Origin);
                }
                if (TryParsePoint(line, out Point3d point))
                {
                    LastPoint = point;
                    return new PromptPointResult(PromptStatus.OK, "", point);
                }
                Keyword k = options.Keywords.Find(line);
                if (k != null)
                {
                    return new PromptPointResult(PromptStatus.Keyword, k.GlobalName, Point3d.Origin);
                }
                if (options.AllowArbitraryInput)
                {
                    return new PromptPointResult(PromptStatus.Keyword, line, Point3d.Origin);
                }
                Say(options.Keywords.Count > 0 ? "\nPoint or option keyword required." : "\nInvalid point.");
            }
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string line = Ask(options.FormatPrompt());
                if (line == null)
                {
                    return new PromptEntityResult(PromptStatus.Cancel, "", ObjectId.Null, Point3d.Origin);
                }
                if (line.Length == 0)
                {
                    if (options.Keywords.Default.Length > 0)
                    {
                        return new PromptEntityResult(PromptStatus.Keyword, options.Keywords.Default, ObjectId.Null, Point3d.Origin);
                    }
                    return new PromptEntityResult(PromptStatus.None, "", ObjectId.Null, Point3d.Origin);
                }
                Keyword exact = ExactKeyword(options.Keywords, line);
                if (exact != null)
                {
                    return new PromptEntityResult(PromptStatus.Keyword, exact.GlobalName, ObjectId.Null, Point3d.Origin);
                }
                ObjectId id;
                Point3d picked;
                if (TryParsePoint(line, out Point3d ucsPoint))
                {
                    LastPoint = ucsPoint;
                    // In this stub CurrentUserCoordinateSystem is always the identity, so this
                    // transform leaves the point unchanged; in AutoCAD it follows whatever UCS the
                    // user has set, and UCS input is mapped into world coordinates.
                    Point3d wcs = ucsPoint.TransformBy(CurrentUserCoordinateSystem);
                    id = PickAt(wcs, out picked);
                    if (id.IsNull)
                    {
                        if (options.AllowNone)
                        {
                            return new PromptEntityResult(PromptStatus.None, "", ObjectId.Null, Point3d.Origin);
                        }
                        Say("\nNothing selected.");
                        continue;
                    }
                }
                else
                {
                    // A keyword's short form wins over a handle that reads the same.
                    Keyword k = options.Keywords.Find(line);
                    if (k != null)
                    {
                        return new PromptEntityResult(PromptStatus.Keyword, k.GlobalName, ObjectId.Null, Point3d.Origin);
                    }
                    id = FindEntityByHandle(line, out picked);
                    if (id.IsNull)
                    {
                        Say("\n*Invalid selection*");
                        continue;
                    }
                }
                if (!options.IsAllowed(id.ObjectClass.Type))
                {
                    Say(options.RejectMessage);
                    continue;
                }
                return new PromptEntityResult(PromptStatus.OK, "", id, picked);
            }
        }

        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options)
        {
            while (true)
            {
                string line;
                if (options.UseNonInteractivePickPoint)
                {
                    Point3d p = options.NonInteractivePickPoint;
                    line = FormatNumber(p.X) + "," + FormatNumber(p.Y) + "," + FormatNumber(p.Z);
                }
                else
                {
                    line = Ask(options.FormatPrompt());
                }
                if (line == null)
                {
                    return new PromptNestedEntityResult(PromptStatus.Cancel, "", ObjectId.Null, Point3d.Origin, Matrix3d.Identity);
                }
                if (line.Length == 0)
                {
                    if (options.Keywords.Default.Length > 0)
                    {
                        return new PromptNestedEntityResult(PromptStatus.Keyword, options.Keywords.Default, ObjectId.Null, Point3d.Origin, Matrix3d.Identity);
                    }
                    return new PromptNestedEntityResult(PromptStatus.None, "", ObjectId.Null, Point3d.Origin, Matrix3d.Identity);
                }
                Keyword k = ExactKeyword(options.Keywords, line);
                if (k != null)
                {
                    return new PromptNestedEntityResult(PromptStatus.Keyword, k.GlobalName, ObjectId.Null, Point3d.Origin, Matrix3d.Identity);
                }
                PromptNestedEntityResult result;
                if (TryParsePoint(line, out Point3d ucsPoint))
                {
                    LastPoint = ucsPoint;
                    result = PickNestedAt(ucsPoint.TransformBy(CurrentUserCoordinateSystem));
                }
                else
                {
                    result = FindNestedByHandle(line);
                }
                if (result != null)
                {
                    return result;
                }
                if (options.UseNonInteractivePickPoint || options.AllowNone)
                {
                    return new PromptNestedEntityResult(PromptStatus.None, "", ObjectId.Null, Point3d.Origin, Matrix3d.Identity);
                }
                Say("\nNothing selected.");
            }
        }

        // ---- selections ----

        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);

        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            if (UsePickSet && m_implied.Length > 0)
            {
                // The command takes what was selected before it started.
                ObjectId[] taken = m_implied.Where(id => !id.IsNull && !id.IsErased && (filter == null || filter.Matches(id))).ToArray();
                m_implied = new ObjectId[0];
                if (taken.Length > 0)
                {
                    return new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(taken));
                }
            }
            while (true)
            {
                string line = Ask(options.MessageForAdding ?? "");
                if (line == null)
                {
                    return new PromptSelectionResult(PromptStatus.Cancel, null);
                }
                if (line.Length == 0)
                {
                    // Enter with nothing selected.
                    return new PromptSelectionResult(PromptStatus.Error, null);
                }
                Keyword keyword = options.Keywords.Find(line);
                if (keyword != null)
                {
                    options.RaiseKeywordInput(keyword.GlobalName);
                    continue;
                }
                List<SelectedObject> chosen = ParseSelection(line, out bool anyValid);
                int found = chosen.Count;
                if (!options.AllowDuplicates)
                {
                    var seen = new HashSet<ObjectId>();
                    chosen = chosen.Where(o => seen.Add(o.ObjectId)).ToList();
                }
                if (filter != null)
                {
                    chosen = chosen.Where(o => filter.Matches(o.ObjectId)).ToList();
                }
                if (anyValid)
                {
                    Say(chosen.Count == found ? "\n" + found + " found" : "\n" + found + " found, " + (found - chosen.Count) + " filtered out");
                }
                if (chosen.Count > 0)
                {
                    return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(chosen));
                }
                if (options.SingleOnly)
                {
                    return new PromptSelectionResult(PromptStatus.Error, null);
                }
            }
        }

        /// <summary>Reads one line of a selection: handles, points, W p1 p2, C p1 p2, ALL.</summary>
        private List<SelectedObject> ParseSelection(string line, out bool anyValid)
        {
            anyValid = false;
            var result = new List<SelectedObject>();
            string[] tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < tokens.Length; i++)
            {
                string token = tokens[i].TrimStart('_');
                string upper = token.ToUpperInvariant();
                if (upper == "ALL")
                {
                    anyValid = true;
                    result.AddRange(CurrentSpaceEntities().Select(id => new SelectedObject(id, SelectionMethod.NonGraphical, IntPtr.Zero)));
                    continue;
                }
                if ((upper == "W" || upper == "C") && i + 2 < tokens.Length
                    && TryParsePoint(tokens[i + 1], out Point3d p1) && TryParsePoint(tokens[i + 2], out Point3d p2))
                {
                    i += 2;
                    anyValid = true;
                    LastPoint = p2;
                    bool crossing = upper == "C";
                    Point3d a = p1.TransformBy(CurrentUserCoordinateSystem), b = p2.TransformBy(CurrentUserCoordinateSystem);
                    foreach (ObjectId id in CurrentSpaceEntities())
                    {
                        if (IsInWindow(id, a, b, crossing))
                        {
                            result.Add(new SelectedObject(id, crossing ? SelectionMethod.Crossing : SelectionMethod.Window, IntPtr.Zero));
                        }
                    }
                    continue;
                }
                if (TryParsePoint(token, out Point3d point))
                {
                    anyValid = true;
                    LastPoint = point;
                    ObjectId id = PickAt(point.TransformBy(CurrentUserCoordinateSystem), out Point3d _);
                    if (id.IsNull)
                    {
                        Say("\nNothing found at " + token + ".");
                    }
                    else
                    {
                        result.Add(new SelectedObject(id, SelectionMethod.PickPoint, IntPtr.Zero));
                    }
                    continue;
                }
                ObjectId byHandle = FindEntityByHandle(token, out Point3d _);
                if (byHandle.IsNull)
                {
                    Say("\n*Invalid selection*: " + tokens[i]);
                }
                else
                {
                    anyValid = true;
                    result.Add(new SelectedObject(byHandle, SelectionMethod.NonGraphical, IntPtr.Zero));
                }
            }
            return result;
        }

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            ObjectId[] ids = LayoutEntities().Where(id => filter == null || filter.Matches(id)).ToArray();
            return ids.Length == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(ids));
        }

        /// <summary>The objects selected before the command (the pickfirst set).</summary>
        public PromptSelectionResult SelectImplied()
        {
            ObjectId[] ids = m_implied.Where(id => !id.IsNull && !id.IsErased).ToArray();
            return ids.Length == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(ids));
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            m_implied = (ObjectId[])(selectedObjects ?? new ObjectId[0]).Clone();
        }
    }

    /// <summary>Returned by Editor.StartUserInteraction: the dialog is hidden until this is disposed.</summary>
    public sealed partial class EditorUserInteraction : IDisposable
    {
        private System.Windows.Window m_window;
        private readonly bool m_wasVisible;

        internal EditorUserInteraction(System.Windows.Window window)
        {
            m_window = window;
            if (window != null)
            {
                m_wasVisible = window.IsVisible;
                if (m_wasVisible)
                {
                    window.Hide();
                }
            }
        }

        /// <summary>Shows the dialog again.</summary>
        public void End()
        {
            if (m_window != null && m_wasVisible)
            {
                m_window.Show();
            }
            m_window = null;
        }

        public void Dispose()
        {
            End();
        }
    }
}
