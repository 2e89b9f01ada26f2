using System;

namespace Bentley.ManagedIFCFileIO
{
    /// <summary>
    /// The current logger, which writes warnings and errors to standard error or, when made silent,
    /// nowhere. It lasts until DestroyIfcLoggerClass drops it.
    /// </summary>
    public class IfcLogger
    {
        static IfcLogger s_logger;
        readonly bool m_silent;

        IfcLogger(bool silent)
        {
            m_silent = silent;
        }

        public static IfcLogger GetLoggerObj()
        {
            return GetLoggerObj(false);
        }

        /// <summary>The current logger; when there is none, a new one, silent if asked.</summary>
        public static IfcLogger GetLoggerObj(bool silent)
        {
            if (s_logger == null)
                s_logger = new IfcLogger(silent);
            return s_logger;
        }

        public static void Warning(string message, string detail)
        {
            s_logger?.Log(message, detail);
        }

        public static void Error(string message, string detail)
        {
            s_logger?.Log(message, detail);
        }

        public static void DestroyIfcLoggerClass()
        {
            s_logger = null;
        }

        void Log(string message, string detail)
        {
            if (!m_silent)
                Console.Error.WriteLine(message + detail);
        }
    }
}
