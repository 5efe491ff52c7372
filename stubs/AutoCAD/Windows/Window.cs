// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Windows.Window, a window of the CAD.
using System;

namespace Autodesk.AutoCAD.Windows
{
    public partial class Window
    {
        internal Window(string text, IntPtr handle)
        {
            Text = text;
            Handle = handle;
        }

        /// <summary>The window's handle (the owner of the plug-in's dialogs).</summary>
        public IntPtr Handle { get; }

        public string Text { get; set; }
    }
}
