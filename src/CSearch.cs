using System;
using System.Collections;
using Wrench_Shared;
using Wrench_Utilities;
namespace PelvaNix
{
    /// <summary>
    /// This class does the following:
    /// Searches and gives recent search results from Wrench
    /// </summary>
    public partial class CSearch
    {
        #region "Variables"
        public CBaton moBaton;
        #endregion

        #region "Constructor"
        public CSearch(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }
        #endregion

        #region "Public methods"

        /// <summary>
        /// This method will return every value from iData up to iLimit that contains all the bits of iData.
        /// Example: iData = 2 and iLimit = 7 will return 2, 3, 6 and 7.
        /// </summary>
        public static int[] GetPossibilities(int iData, int iLimit)
        {
            // Any value containing every bit of iData is at least iData, so the scan can start
            // there. With iData = 0, every value from 0 to iLimit matches. If iData exceeds
            // iLimit, the result is empty.
            int iOriginaData = iData;
            ArrayList oArrayPossibilities = new ArrayList();
            try
            {
                for (; iData <= iLimit; iData++)
                {
                    // Keeps only supersets of the original bits. For example, with iOriginaData =
                    // 2, the values 3 and 6 pass but 4 does not.
                    if ((iData & iOriginaData) == iOriginaData)
                    {
                        oArrayPossibilities.Add(iData);
                    }

                }
                // Copies the results into an int array in ascending order, because callers index
                // the array directly.
                int[] iPosibility = new int[oArrayPossibilities.Count];
                for (int iLoop = 0; iLoop < oArrayPossibilities.Count; iLoop++)
                {
                    iPosibility[iLoop] = Convert.ToInt32(oArrayPossibilities[iLoop]);
                }
                return iPosibility;
            }
            finally
            {
                oArrayPossibilities = null;
            }
        }

        /// <summary>
        /// This method will return the criteria for the sql query for the association status module.
        /// Every status value that contains the given status is joined with the OR operator.
        /// </summary>
        private string CreateCriteaForAsciationStatus(CEnumerator.Document.AssoicationStatus eAssociationStatus)
        {
            CDiagnostics oDiagnostics = null;
            string cCriteria = string.Empty;
            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START_DIAGNOSIS);
                // The status value must not exceed PHONE, so that the list has at least one entry.
                int[] iPossibility = GetPossibilities((int)eAssociationStatus, (int)CEnumerator.Document.AssoicationStatus.PHONE);
                //Append "(" at the beginning of the sql
                cCriteria = cCriteria + "(";
                // Example ASSOCIATION_STATUS = 16 or ASSOCIATION_STATUS= 32 etc
                for (int iLoop = 0; iLoop < iPossibility.Length; iLoop++)
                {
                    // For status 2 with PHONE at 7, this builds "(ASSOCIATION_STATUS = 2 OR
                    // ASSOCIATION_STATUS = 3 OR ASSOCIATION_STATUS = 6 OR ASSOCIATION_STATUS = 7)
                    // ".
                    cCriteria = cCriteria + "ASSOCIATION_STATUS = " + iPossibility[iLoop] + " OR ";
                }
                //remove the last OR from the last criteria
                cCriteria = cCriteria.Substring(0, cCriteria.Length - 4) + ") ";
            }
            finally
            {
                // This is placed in finally so that every START marker is paired with an END
                // marker, even when building the criteria throws.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END_DIAGNOSIS);
                oDiagnostics = null;
            }
            return cCriteria;
        }

        /// <summary>
        /// This method will return the criteria for the sql query for the No association status module.
        /// Every status value that contains the given status is excluded with the &lt;&gt; operator joined by AND.
        /// </summary>
        private string CreateCriteaForAsciationStatusForNo(CEnumerator.Document.AssoicationStatus eAssociationStatus)
        {
            CDiagnostics oDiagnostics = null;
            string cCriteria = string.Empty;
            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START_DIAGNOSIS);
                // This uses the same possibilities as the matching criteria, so this filter
                // excludes exactly the rows the other one selects.
                int[] iPossibility = GetPossibilities((int)eAssociationStatus, (int)CEnumerator.Document.AssoicationStatus.PHONE);
                //Append "(" at the beginning of the sql
                cCriteria = cCriteria + "(";
                // Example ASSOCIATION_STATUS <> 16 AND ASSOCIATION_STATUS <> 32 etc
                for (int iLoop = 0; iLoop < iPossibility.Length; iLoop++)
                {
                    // Each value is excluded separately and the exclusions are joined by AND, so a
                    // row must differ from every combination to pass.
                    cCriteria = cCriteria + "ASSOCIATION_STATUS <> " + iPossibility[iLoop] + " AND ";
                }
                //remove the last AND from the last criteria
                cCriteria = cCriteria.Substring(0, cCriteria.Length - 4) + ") ";
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END_DIAGNOSIS);
                oDiagnostics = null;
            }
            return cCriteria;
        }
        #endregion
    }
}
