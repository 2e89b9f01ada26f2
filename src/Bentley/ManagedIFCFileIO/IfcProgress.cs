using System;

namespace Bentley.ManagedIFCFileIO
{
    /// <summary>
    /// Reports each step of a write to the console, or nothing when made silent.
    /// </summary>
    public class IfcProgress
    {
        readonly bool m_silent;
        bool m_closed;

        public IfcProgress() : this(false)
        {
        }

        public IfcProgress(bool silent)
        {
            m_silent = silent;
        }

        public void ReportProgress(string key, double percent)
        {
            if (!m_silent && !m_closed)
                Console.WriteLine("{0} {1:0}%", IfcResource.GetString(key), percent);
        }

        /// <summary>Ends the report: later steps are not shown.</summary>
        public void Close()
        {
            m_closed = true;
        }
    }
}
