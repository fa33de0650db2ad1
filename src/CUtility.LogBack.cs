using System;
using System.Diagnostics;
using System.Globalization;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Back log

        /// <summary>
        /// Writes a failure that the caller swallows to the back log: the trace of the host
        /// (System.Diagnostics listeners of its .config), one line with the time, the code, the type
        /// of the writer and the text. It never throws.
        /// </summary>
        /// <param name="sCode">Code of the failure (may be empty).</param>
        /// <param name="sMessage">Text of the failure.</param>
        /// <param name="oSource">Object that writes it (may be null).</param>
        public static void LogBack(string sCode, string sMessage, object oSource)
        {
            try
            {
                Trace.TraceError("{0} [{1}] {2}: {3}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                                 sCode ?? string.Empty, oSource == null ? "-" : oSource.GetType().FullName, sMessage ?? string.Empty);
            }
            catch (Exception)
            {
                // the back log is the last resort: a failing listener is not reported further
            }
        }

        #endregion
    }
}
