// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.ApplicationServices.Core.Application, the CAD
// session (documents, system variables, windows, application events), and its twin
// Autodesk.AutoCAD.ApplicationServices.Application, which forwards to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        private static readonly DocumentCollection s_documents = new DocumentCollection();
        private static readonly Windows.Window s_mainWindow = new Windows.Window("AutoCAD stand-in", IntPtr.Zero);

        // The session's system variables, by upper-case name, with the CAD's defaults. Their types are
        // kept: a value set is converted to the type of the default.
        private static readonly Dictionary<string, object> s_variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "ACADVER", "24.3s (LMS Tech)" },
            { "DBLCLKEDIT", (short)1 },
            { "HPNAME", "ANSI31" },
            { "HPANG", 0.0 },
            { "HPASSOC", (short)1 },
            { "HPSCALE", 1.0 },
            { "HPSEPARATE", (short)0 },
            { "HPTRANSPARENCY", "use current" },
            { "HPLAYER", "use current" },
            { "HPCOLOR", "use current" },
            { "HPBACKGROUNDCOLOR", "." },
            { "SNAPBASE", new Point2d(0, 0) },
            { "SNAPMODE", (short)0 },
            { "SNAPSTYL", (short)0 },
            { "SNAPTYPE", (short)0 },
            { "SNAPUNIT", new Point2d(10, 10) },
        };

        // Read-only variables.
        private static readonly HashSet<string> s_readOnly = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ACADVER", "DBMOD" };

        public static DocumentCollection DocumentManager => s_documents;

        /// <summary>The CAD's main window (the stand-in has no window: its handle is zero).</summary>
        public static Windows.Window MainWindow => s_mainWindow;

        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        public static event BeginDoubleClickEventHandler BeginDoubleClick;

        /// <summary>The value of a system variable, or null for a name the CAD doesn't know.</summary>
        public static object GetSystemVariable(string name)
        {
            if (string.Equals(name, "DBMOD", StringComparison.OrdinalIgnoreCase))
            {
                Document doc = s_documents.MdiActiveDocument;
                return (short)(doc != null && doc.IsModified ? 1 : 0);
            }
            // Only the variables listed above and DBMOD are known in this stub, and any other name
            // gives null; AutoCAD knows many more system variables than these.
            return s_variables.TryGetValue(name ?? "", out object value) ? value : null;
        }

        /// <summary>Sets a system variable (converted to its type) and raises SystemVariableChanged.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            if (name == null || !s_variables.TryGetValue(name, out object old))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Unknown system variable \"" + name + "\".");
            }
            if (s_readOnly.Contains(name))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "System variable " + name.ToUpperInvariant() + " is read-only.");
            }
            object converted;
            if (value != null && value.GetType() == old.GetType())
            {
                converted = value;
            }
            else if (old is IConvertible && value is IConvertible)
            {
                try
                {
                    converted = Convert.ChangeType(value, old.GetType(), CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                    throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Bad value for " + name.ToUpperInvariant() + ": " + value);
                }
            }
            else
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Bad value for " + name.ToUpperInvariant() + ": " + value);
            }
            string key = name.ToUpperInvariant();
            s_variables[key] = converted;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(key, !Equals(old, converted)));
        }

        /// <summary>The CAD raises this when the user double-clicks in the drawing (the host does it for DBLCLICK x,y).</summary>
        internal static void RaiseBeginDoubleClick(Point3d location)
        {
            BeginDoubleClick?.Invoke(null, new BeginDoubleClickEventArgs(location));
        }

        /// <summary>
        /// This stub ignores owner and persistSizeAndPosition: the window gets no owner, and its
        /// size and position are neither saved nor restored, unlike AutoCAD, which uses both
        /// arguments.
        /// </summary>
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window window, bool persistSizeAndPosition)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }
            return window.ShowDialog();
        }

        /// <summary>
        /// As with the modal window, owner and persistSizeAndPosition are ignored here, so the
        /// modeless window is shown unowned and its size and position are not kept between
        /// showings, unlike AutoCAD.
        /// </summary>
        public static void ShowModelessWindow(IntPtr owner, System.Windows.Window window, bool persistSizeAndPosition)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }
            window.Show();
        }

        /// <summary>Shows a Windows Forms dialog as a dialog of the CAD.</summary>
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form formToShow) => ShowModalDialog(null, formToShow, true);

        /// <summary>
        /// persistSizeAndPosition is ignored in this stub, so the form's size and position are not
        /// remembered, unlike AutoCAD, which stores them when the argument is true.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.IWin32Window owner, System.Windows.Forms.Form formToShow,
                                                                        bool persistSizeAndPosition)
        {
            if (formToShow == null)
            {
                throw new ArgumentNullException(nameof(formToShow));
            }
            return owner == null ? formToShow.ShowDialog() : formToShow.ShowDialog(owner);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The CAD session; the same as Core.Application.</summary>
    public static partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static Windows.Window MainWindow => Core.Application.MainWindow;

        public static event SystemVariableChangedEventHandler SystemVariableChanged
        {
            add { Core.Application.SystemVariableChanged += value; }
            remove { Core.Application.SystemVariableChanged -= value; }
        }

        public static event BeginDoubleClickEventHandler BeginDoubleClick
        {
            add { Core.Application.BeginDoubleClick += value; }
            remove { Core.Application.BeginDoubleClick -= value; }
        }

        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);

        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);

        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window window, bool persistSizeAndPosition) =>
            Core.Application.ShowModalWindow(owner, window, persistSizeAndPosition);

        public static void ShowModelessWindow(IntPtr owner, System.Windows.Window window, bool persistSizeAndPosition) =>
            Core.Application.ShowModelessWindow(owner, window, persistSizeAndPosition);

        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form formToShow) =>
            Core.Application.ShowModalDialog(formToShow);
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    /// <summary>Which system variable was set.</summary>
    public partial class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed)
        {
            Name = name;
            Changed = changed;
        }

        public string Name { get; }

        /// <summary>False when the value set was the value it had.</summary>
        public bool Changed { get; }
    }

    public delegate void BeginDoubleClickEventHandler(object sender, BeginDoubleClickEventArgs e);

    /// <summary>Where the user double-clicked (WCS).</summary>
    public partial class BeginDoubleClickEventArgs : EventArgs
    {
        public BeginDoubleClickEventArgs(Point3d location)
        {
            Location = location;
        }

        public Point3d Location { get; }
    }
}
