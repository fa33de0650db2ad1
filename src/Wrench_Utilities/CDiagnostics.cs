using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// Traces the entry and exit of methods. It writes only when the host's setting
    /// DiagnosticsTrace is "true": to the file of the setting DiagnosticsTraceFile, else to the
    /// framework's Trace listeners.
    /// </summary>
    public class CDiagnostics
    {
        #region Nested types

        /// <summary>Dimension of a message.</summary>
        public enum MessageDimension
        {
            ApplicationMessage = 1
        }

        /// <summary>Triggers of calls between layers (descending = entering, ascending = leaving).</summary>
        public enum DiagnosisTrigger
        {
            Entry = 0,
            DescendingCall = Entry,
            Exit = 1,
            AscendingCall = Exit
        }

        #endregion

        #region Private Members

        private static readonly object moLock = new object();
        private static bool? mbTrace;
        private CBaton moBaton;

        #endregion

        #region Constructor

        /// <summary>Diagnostics of the baton's call.</summary>
        public CDiagnostics(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Methods

        /// <summary>Reads the trace setting again.</summary>
        public void ManageDiagnostics()
        {
            mbTrace = string.Equals(ConfigurationManager.AppSettings["DiagnosticsTrace"], "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Traces the entry (Start) or exit (End) of the calling method.</summary>
        public void WrenchDiagnosis(CEnumerator.DiagnosisTrigger trigger = CEnumerator.DiagnosisTrigger.Start, string sInfo = "", string sDetail = "",
                                    bool bForce = false, string sExtra = "")
        {
            if (!(mbTrace ?? Load()))
            {
                return;
            }
            StackFrame oFrame = new StackFrame(2);
            string sMethod = oFrame.GetMethod() == null ? string.Empty : oFrame.GetMethod().DeclaringType?.Name + "." + oFrame.GetMethod().Name;
            string sLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + (trigger == CEnumerator.DiagnosisTrigger.End ? "END" : "START") + "\t" +
                           sMethod + "\t" + moBaton?.msLoginName + (sInfo.Length > 0 ? "\t" + sInfo : string.Empty) +
                           (sDetail.Length > 0 ? "\t" + sDetail : string.Empty) + (sExtra.Length > 0 ? "\t" + sExtra : string.Empty);
            string sFile = ConfigurationManager.AppSettings["DiagnosticsTraceFile"];
            lock (moLock)
            {
                if (string.IsNullOrEmpty(sFile))
                {
                    Trace.WriteLine(sLine);
                }
                else
                {
                    File.AppendAllText(sFile, sLine + Environment.NewLine);
                }
            }
        }

        /// <summary>Traces with a flag.</summary>
        public void WrenchDiagnosis(CEnumerator.DiagnosisTrigger eTrigger, bool bForce)
        {
            WrenchDiagnosis(eTrigger, string.Empty, string.Empty, bForce, string.Empty);
        }

        /// <summary>Traces the entry (true) or exit (false).</summary>
        public void WrenchDiagnosis(bool bStart)
        {
            WrenchDiagnosis(bStart ? CEnumerator.DiagnosisTrigger.Start : CEnumerator.DiagnosisTrigger.End);
        }

        /// <summary>Traces a trigger given by its value.</summary>
        public void WrenchDiagnosis(int iTrigger)
        {
            WrenchDiagnosis((CEnumerator.DiagnosisTrigger)iTrigger);
        }

        /// <summary>Traces a call between layers.</summary>
        public void WrenchDiagnosis(DiagnosisTrigger eTrigger)
        {
            WrenchDiagnosis((CEnumerator.DiagnosisTrigger)eTrigger);
        }

        /// <summary>Traces the entry or exit (the same as WrenchDiagnosis).</summary>
        public void JallevelDiagnosis(CEnumerator.DiagnosisTrigger eTrigger)
        {
            WrenchDiagnosis(eTrigger);
        }

        #endregion

        #region Private Methods

        private bool Load()
        {
            ManageDiagnostics();
            return mbTrace.Value;
        }

        #endregion
    }
}
