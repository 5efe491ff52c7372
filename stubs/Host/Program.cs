// The host program: does the CAD's part for the plug-in. It loads the plug-in's assembly, starts its
// extension application, registers its commands and LISP functions, opens the drawing as the active
// document, and runs the lines typed on stdin: a command name runs the command (the lines after it answer
// its prompts), "(NAME args)" calls a LISP function, "DBLCLICK x,y" double-clicks at a point. At the end of
// the input it saves the drawing and terminates the extension application.
//   Host.exe <plug-in.dll> [drawing file] [-o output drawing file]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Host
{
    internal static class Program
    {
        /// <summary>A registered command or LISP function.</summary>
        private sealed class Registered
        {
            public MethodInfo Method;
            public CommandFlags Flags;
        }

        private static readonly Dictionary<string, Registered> s_commands = new Dictionary<string, Registered>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Registered> s_lispFunctions = new Dictionary<string, Registered>(StringComparer.OrdinalIgnoreCase);
        // One instance of a command class per document, as the CAD makes them.
        private static readonly Dictionary<Document, Dictionary<Type, object>> s_instances = new Dictionary<Document, Dictionary<Type, object>>();

        private static TextWriter Out => Editor.Output;

        // The CAD's thread is a UI thread: dialogs need STA.
        [STAThread]
        private static int Main(string[] args)
        {
            string pluginPath = null, drawingPath = null, outputPath = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-o" && i + 1 < args.Length)
                {
                    outputPath = args[++i];
                }
                else if (pluginPath == null)
                {
                    pluginPath = args[i];
                }
                else if (drawingPath == null)
                {
                    drawingPath = args[i];
                }
                else
                {
                    Console.Error.WriteLine("Host: unexpected argument " + args[i]);
                    return 2;
                }
            }
            if (pluginPath == null)
            {
                Console.Error.WriteLine("Usage: Host.exe <plug-in.dll> [drawing file] [-o output drawing file]");
                return 2;
            }
            try
            {
                Console.OutputEncoding = new UTF8Encoding(false);
                Console.InputEncoding = new UTF8Encoding(false);
            }
            catch (System.Exception)
            {
                // Not every console lets its encoding be set.
            }
            Editor.Input = Console.In;
            Editor.Output = Console.Out;

            // The drawing is open before the plug-in loads, as in the CAD.
            Document document;
            try
            {
                document = drawingPath != null && File.Exists(drawingPath)
                    ? CadApplication.DocumentManager.Open(drawingPath, false)
                    : CadApplication.DocumentManager.Add("");
            }
            catch (System.Exception ex)
            {
                Console.Error.WriteLine("Host: cannot open the drawing " + drawingPath + ": " + ex);
                return 1;
            }
            string savePath = outputPath ?? drawingPath;

            Assembly plugin;
            try
            {
                plugin = LoadPlugin(pluginPath);
            }
            catch (System.Exception ex)
            {
                Console.Error.WriteLine("Host: cannot load " + pluginPath + ": " + ex);
                return 1;
            }
            List<Type> types = LoadableTypes(plugin);
            List<IExtensionApplication> applications = StartApplications(types);
            RegisterMethods(types);
            if (s_unreadable > 1)
            {
                Console.Error.WriteLine("Host: " + s_unreadable + " types or methods of the plug-in could not be read.");
            }

            RunInput();

            if (savePath != null)
            {
                try
                {
                    document.Database.SaveAs(savePath, DwgVersion.Current);
                    Out.WriteLine("Drawing saved: " + document.Database.Filename);
                }
                catch (System.Exception ex)
                {
                    Out.WriteLine("Cannot save the drawing to " + savePath + ": " + ex);
                }
            }
            foreach (IExtensionApplication application in applications)
            {
                try
                {
                    application.Terminate();
                }
                catch (System.Exception ex)
                {
                    Out.WriteLine("Error while unloading " + application.GetType().FullName + ":\n" + ex);
                }
            }
            Out.Flush();
            return 0;
        }

        /// <summary>Loads the plug-in by path; its references come from its folder, or are those already loaded.</summary>
        private static Assembly LoadPlugin(string path)
        {
            string full = Path.GetFullPath(path);
            string folder = Path.GetDirectoryName(full);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                var name = new AssemblyName(e.Name);
                Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name);
                if (loaded != null)
                {
                    return loaded;
                }
                string candidate = Path.Combine(folder, name.Name + ".dll");
                return File.Exists(candidate) ? Assembly.LoadFrom(candidate) : null;
            };
            return Assembly.LoadFrom(full);
        }

        /// <summary>The plug-in's types that load (under Mono those built on WPF don't).</summary>
        private static List<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes().ToList();
            }
            catch (ReflectionTypeLoadException ex)
            {
                int missing = ex.Types.Count(t => t == null);
                string first = ex.LoaderExceptions.FirstOrDefault(e => e != null)?.Message;
                Console.Error.WriteLine("Host: " + missing + " types of the plug-in cannot be loaded (" + first + ")");
                return ex.Types.Where(t => t != null).ToList();
            }
        }

        /// <summary>Creates and initializes each extension application; a failure is reported as the CAD reports a load error.</summary>
        private static List<IExtensionApplication> StartApplications(List<Type> types)
        {
            var result = new List<IExtensionApplication>();
            foreach (Type type in types)
            {
                bool isApplication;
                try
                {
                    // Only metadata is read here: under Mono, IsClass or IsAssignableFrom would set the type up, and a
                    // type that fails (one built on WPF) then spoils every type with a field of it.
                    isApplication = (type.Attributes & TypeAttributes.Abstract) == 0
                                    && Array.IndexOf(type.GetInterfaces(), typeof(IExtensionApplication)) >= 0;
                }
                catch (System.Exception ex)
                {
                    NoteUnreadable(type.FullName, ex);
                    continue;
                }
                if (!isApplication)
                {
                    continue;
                }
                try
                {
                    var application = (IExtensionApplication)Activator.CreateInstance(type, true);
                    result.Add(application);
                    application.Initialize();
                }
                catch (System.Exception ex)
                {
                    Out.WriteLine("Error while loading " + type.FullName + ":\n" + Unwrap(ex));
                }
            }
            return result;
        }

        /// <summary>Registers every [CommandMethod] and [LispFunction] method by its global name.</summary>
        private static void RegisterMethods(List<Type> types)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            foreach (Type type in types)
            {
                MethodInfo[] methods;
                try
                {
                    methods = type.GetMethods(all);
                }
                catch (System.Exception ex)
                {
                    NoteUnreadable(type.FullName, ex);
                    continue;
                }
                foreach (MethodInfo method in methods)
                {
                    object[] commands, functions;
                    try
                    {
                        commands = method.GetCustomAttributes(typeof(CommandMethodAttribute), false);
                        functions = method.GetCustomAttributes(typeof(LispFunctionAttribute), false);
                    }
                    catch (System.Exception ex)
                    {
                        NoteUnreadable(type.FullName + "." + method.Name, ex);
                        continue;
                    }
                    foreach (CommandMethodAttribute a in commands)
                    {
                        Register(s_commands, a.GlobalName, method, a.Flags, "command");
                    }
                    foreach (LispFunctionAttribute a in functions)
                    {
                        Register(s_lispFunctions, a.GlobalName, method, CommandFlags.Modal, "LISP function");
                    }
                }
            }
        }

        private static int s_unreadable;

        /// <summary>Notes a type or method the host could not read (under Mono, those built on WPF); the first is shown.</summary>
        private static void NoteUnreadable(string what, System.Exception ex)
        {
            if (s_unreadable++ == 0)
            {
                Console.Error.WriteLine("Host: cannot read " + what + " (" + ex.Message + "); further such cases are counted only.");
            }
        }

        private static void Register(Dictionary<string, Registered> table, string name, MethodInfo method, CommandFlags flags, string what)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            if (table.ContainsKey(name))
            {
                Console.Error.WriteLine("Host: " + what + " " + name + " is defined twice; " + method.DeclaringType.FullName + "." + method.Name + " is ignored.");
                return;
            }
            table[name] = new Registered { Method = method, Flags = flags };
        }

        /// <summary>Reads and runs lines until the end of the input.</summary>
        private static void RunInput()
        {
            while (true)
            {
                Out.Write("\nCommand: ");
                string line = Editor.ReadInputLine();
                if (line == null)
                {
                    Out.WriteLine();
                    return;
                }
                Out.WriteLine(line);
                Out.Flush();
                string text = line.Trim();
                if (text.Length > 0)
                {
                    RunLine(text);
                }
                // Text queued with SendStringToExecute runs next, before the next line typed.
                foreach (Document doc in CadApplication.DocumentManager.ToList())
                {
                    Editor.QueueLines(doc.TakeQueuedText());
                }
            }
        }

        private static void RunLine(string text)
        {
            if (text.StartsWith("(", StringComparison.Ordinal))
            {
                RunLisp(text);
                return;
            }
            // Only the plug-in's own commands are known here, so a built-in command of the CAD
            // such as LINE gives Unknown command. Underscore, period and apostrophe prefixes are
            // all simply stripped.
            string name = text.TrimStart('_', '.', '\'').ToUpperInvariant();
            if (s_commands.TryGetValue(name, out Registered command))
            {
                RunCommand(name, command);
            }
            else if (name.StartsWith("DBLCLICK", StringComparison.Ordinal))
            {
                DoubleClick(text.Substring(text.IndexOf("DBLCLICK", StringComparison.OrdinalIgnoreCase) + "DBLCLICK".Length).Trim());
            }
            else
            {
                Out.Write("Unknown command: " + name);
            }
        }

        /// <summary>The instance of a command class for the active document (none for a static method).</summary>
        private static object InstanceFor(MethodInfo method, Document document)
        {
            if (method.IsStatic)
            {
                return null;
            }
            if (!s_instances.TryGetValue(document, out Dictionary<Type, object> instances))
            {
                instances = new Dictionary<Type, object>();
                s_instances[document] = instances;
            }
            Type type = method.DeclaringType;
            if (!instances.TryGetValue(type, out object instance))
            {
                instance = Activator.CreateInstance(type, true);
                instances[type] = instance;
            }
            return instance;
        }

        private static void RunCommand(string name, Registered command)
        {
            Document document = CadApplication.DocumentManager.MdiActiveDocument;
            Editor editor = document.Editor;
            // Of the command flags only UsePickSet and Session are acted on; Transparent and
            // Redraw, which the CAD reads, are ignored here.
            editor.UsePickSet = (command.Flags & CommandFlags.UsePickSet) != 0;
            // A command that is not a session command runs with its document locked.
            DocumentLock documentLock = (command.Flags & CommandFlags.Session) != 0 ? null : document.LockDocument();
            try
            {
                object target = InstanceFor(command.Method, document);
                command.Method.Invoke(target, null);
            }
            catch (System.Exception ex)
            {
                Out.Write("\nUnhandled exception in command " + name + ":\n" + Unwrap(ex));
            }
            finally
            {
                documentLock?.Dispose();
                editor.UsePickSet = false;
            }
        }

        /// <summary>"(NAME arg ...)": calls a LISP function with its arguments in a ResultBuffer and prints the result.</summary>
        private static void RunLisp(string text)
        {
            // Nested lists are not parsed as AutoLISP parses them. Every leading and trailing
            // parenthesis is trimmed, and an inner one stays part of its token, so (F (1 2)) gives
            // the tokens F, (1 and 2. No ListBegin or ListEnd value is ever passed.
            List<string> tokens = LispTokens(text.Trim().TrimStart('(').TrimEnd(')'));
            if (tokens.Count == 0)
            {
                Out.Write("nil");
                return;
            }
            string name = tokens[0];
            // Only the plug-in's LISP functions are known; AutoLISP's own, such as setq, give the
            // no-function error here.
            if (!s_lispFunctions.TryGetValue(name, out Registered function))
            {
                Out.Write("; error: no function definition: " + name.ToUpperInvariant());
                return;
            }
            var values = new List<TypedValue>();
            foreach (string token in tokens.Skip(1))
            {
                values.Add(LispValue(token));
            }
            Document document = CadApplication.DocumentManager.MdiActiveDocument;
            try
            {
                object target = InstanceFor(function.Method, document);
                object[] arguments = function.Method.GetParameters().Length == 0
                    ? null
                    : new object[] { values.Count == 0 ? null : new ResultBuffer(values.ToArray()) };
                object result = function.Method.Invoke(target, arguments);
                Out.Write(FormatLisp(result));
            }
            catch (System.Exception ex)
            {
                Out.Write("; error: " + Unwrap(ex));
            }
        }

        private static List<string> LispTokens(string text)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    i++;
                    continue;
                }
                var sb = new StringBuilder();
                if (text[i] == '"')
                {
                    sb.Append('"');
                    i++;
                    while (i < text.Length && text[i] != '"')
                    {
                        // A backslash takes the next character as it stands, so \n gives the
                        // letter n where AutoLISP reads a newline.
                        if (text[i] == '\\' && i + 1 < text.Length)
                        {
                            i++;
                        }
                        sb.Append(text[i++]);
                    }
                    i++;
                    sb.Append('"');
                }
                else
                {
                    while (i < text.Length && !char.IsWhiteSpace(text[i]))
                    {
                        sb.Append(text[i++]);
                    }
                }
                tokens.Add(sb.ToString());
            }
            return tokens;
        }

        /// <summary>
        /// Arguments are not evaluated as AutoLISP evaluates them: a symbol reaches the function as
        /// text holding its name, where AutoLISP would pass its value (nil when unbound).
        /// </summary>
        private static TypedValue LispValue(string token)
        {
            if (token.Length >= 2 && token.StartsWith("\"", StringComparison.Ordinal) && token.EndsWith("\"", StringComparison.Ordinal))
            {
                return new TypedValue((int)LispDataType.Text, token.Substring(1, token.Length - 2));
            }
            if (string.Equals(token, "nil", StringComparison.OrdinalIgnoreCase))
            {
                return new TypedValue((int)LispDataType.Nil);
            }
            if (string.Equals(token, "T", StringComparison.OrdinalIgnoreCase))
            {
                return new TypedValue((int)LispDataType.T_atom);
            }
            if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out int integer))
            {
                return integer >= short.MinValue && integer <= short.MaxValue
                    ? new TypedValue((int)LispDataType.Int16, (short)integer)
                    : new TypedValue((int)LispDataType.Int32, integer);
            }
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out double real))
            {
                return new TypedValue((int)LispDataType.Double, real);
            }
            // A symbol: passed as its name.
            return new TypedValue((int)LispDataType.Text, token);
        }

        private static string FormatLisp(object value)
        {
            switch (value)
            {
                case null:
                    return "nil";
                case bool b:
                    return b ? "T" : "nil";
                case string s:
                    return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                case double d:
                    // Reals print with at least one and at most ten decimals, so 2 prints as 2.0
                    // and 1/3 as 0.3333333333; AutoLISP prints six significant digits by default.
                    return d.ToString("0.0#########", CultureInfo.InvariantCulture);
                case SelectionSet ss:
                    // The count of selected objects is printed here, while the CAD's number in
                    // this form identifies the set.
                    return "<Selection set: " + ss.Count + ">";
                case ObjectId id:
                    // The entity's handle is printed here, whereas the CAD prints its entity name,
                    // which is not the handle.
                    return "<Entity name: " + id.Handle + ">";
                case Point3d p:
                    return "(" + FormatLisp(p.X) + " " + FormatLisp(p.Y) + " " + FormatLisp(p.Z) + ")";
                case ResultBuffer rb:
                    return "(" + string.Join(" ", rb.AsArray().Select(tv => FormatLisp(tv.Value))) + ")";
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        /// <summary>"DBLCLICK x,y": the entity at the point becomes the implied selection, then the double-click is raised.</summary>
        private static void DoubleClick(string pointText)
        {
            string[] parts = pointText.Split(',');
            if (parts.Length < 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
            {
                Out.Write("DBLCLICK needs a point x,y.");
                return;
            }
            double z = 0;
            if (parts.Length > 2)
            {
                double.TryParse(parts[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out z);
            }
            var point = new Point3d(x, y, z);
            Editor editor = CadApplication.DocumentManager.MdiActiveDocument.Editor;
            ObjectId picked = editor.PickAt(point, out Point3d _);
            editor.SetImpliedSelection(picked.IsNull ? new ObjectId[0] : new[] { picked });
            try
            {
                CadApplication.RaiseBeginDoubleClick(point);
            }
            catch (System.Exception ex)
            {
                Out.Write("\nUnhandled exception in double-click:\n" + Unwrap(ex));
            }
        }

        private static System.Exception Unwrap(System.Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex;
        }
    }
}
