using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Constants

        /// <summary>Number of the query that counts a document in a status in the Document bank.</summary>
        private const int COUNT_RELEASED_DOC = 9003;

        #endregion

        #region Properties

        /// <summary>Id of the log handler this document's work runs under (handed on to its database managers).</summary>
        public int iLogHandler { get; set; }

        /// <summary>The link reader on this document's session.</summary>
        private CDocHelper CDocHelper
        {
            get { return new CDocHelper(ref moBaton); }
        }

        #endregion

        /// <summary>
        /// Whether a document's released copy carries markups: bIsNotMaster is set when the document is
        /// released and its association status holds markups, so it no longer stands as the master to
        /// revise from. Returns Success when the document was read, else Failure.
        /// </summary>
        public CEnumerator.ReturnCode CheckReleasedDocHasMarkups(int iDocId, ref bool bIsNotMaster)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iDocId < 1)
                {
                    return CEnumerator.ReturnCode.Failure;
                }
                List<SQL> lstSQL = new List<SQL>
                {
                    new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, COUNT_RELEASED_DOC),
                        Parameter = new List<string> { iDocId.ToString(), ((int)CEnumerator.DocState.RELEASED).ToString() },
                        FilterCriteria = CreateCriteaForAsciationStatus(CEnumerator.Document.AssoicationStatus.Markup)
                    }
                };
                DataSet oDs = new CDBManager(ref moBaton).GetData(lstSQL);
                if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                {
                    return CEnumerator.ReturnCode.Failure;
                }
                bIsNotMaster = Convert.ToInt32(oDs.Tables[0].Rows[0]["DOC_COUNT"]) > 0;
                return CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
                return CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
        }
    }
}
