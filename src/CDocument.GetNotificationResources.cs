using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Constants

        /// <summary>Number of the query of a document's notification resources in the Document bank.</summary>
        private const int GET_NOTIFICATION_RESOURCES = 9001;

        #endregion

        /// <summary>
        /// The users to be told about a document's operations: the notification resources of its
        /// genealogy node, one row each with LOGIN_NAME, OPERATION_TYPE and the NOTIFY_ON_* flags.
        /// </summary>
        /// <param name="iDocId">The document.</param>
        /// <param name="iOperationType">Only this operation type; 0 for every one.</param>
        /// <param name="roDsResult">Receives the rows (table 0).</param>
        /// <param name="iUserId">Only this user; -1 for every one.</param>
        public CEnumerator.ReturnCode GetNotificationResources(int iDocId, int iOperationType, ref DataSet roDsResult, int iUserId)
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
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, GET_NOTIFICATION_RESOURCES),
                        Parameter = new List<string> { iDocId.ToString(), iOperationType.ToString(), iUserId.ToString() }
                    }
                };
                roDsResult = new CDBManager(ref moBaton).GetData(lstSQL);
                return roDsResult == null ? CEnumerator.ReturnCode.Failure : CEnumerator.ReturnCode.Success;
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
