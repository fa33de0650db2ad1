using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// The step trace of a business call (CProjects.GetProductLineFromPrefsMemory.cs): each step goes to the diagnostics trace, which a host
    /// setting turns on.
    /// </summary>
    public class CStackSandbox
    {
        #region Methods

        /// <summary>Traces one step with its level, under the name of the calling method.</summary>
        /// <param name="sEntry">Text of the step.</param>
        /// <param name="iLevel">Level (depth) of the step.</param>
        public void AddToSandbox(string sEntry, int iLevel)
        {
            CBaton oBaton = null;
            new CDiagnostics(ref oBaton).WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start, "LEVEL " + iLevel, sEntry ?? string.Empty);
        }

        #endregion
    }
}
