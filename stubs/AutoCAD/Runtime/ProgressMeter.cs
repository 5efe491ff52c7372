// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Runtime.ProgressMeter, the progress bar of the
// status line; here it prints its caption and its percentage in steps of 10 to the editor's output (Editor.Output).
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public partial class ProgressMeter : IDisposable
    {
        private int m_limit = 100;
        private int m_position;
        private int m_lastTenth = -1;
        private bool m_running;

        private static System.IO.TextWriter Output => EditorInput.Editor.Output;

        public void SetLimit(int max)
        {
            m_limit = max;
        }

        public void Start(string displayString)
        {
            m_position = 0;
            m_lastTenth = -1;
            m_running = true;
            Output.Write("\n" + displayString);
        }

        /// <summary>Advances the meter by one step.</summary>
        public void MeterProgress()
        {
            if (!m_running)
            {
                return;
            }
            m_position++;
            int percent = m_limit <= 0 ? 100 : Math.Min(100, m_position * 100 / m_limit);
            if (percent / 10 != m_lastTenth)
            {
                m_lastTenth = percent / 10;
                Output.Write(" " + percent + "%");
            }
        }

        public void Stop()
        {
            m_running = false;
        }

        public void Dispose()
        {
            m_running = false;
        }
    }
}
