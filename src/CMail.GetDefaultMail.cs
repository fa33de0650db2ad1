using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Mail;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMail
    {
        #region GetDefaultMail

        /// <summary>
        /// Fills the subject and message of a mail from the active default template of its operation
        /// and sub-operation (COMMON bank, GetDefaultMailByOperationId), then fills the placeholders
        /// from the header (CUtility.MailMessageInterpreter), when it names an object type. Returns
        /// Failure, with a message on the baton, when the header names no operation or no default
        /// template exists; the texts passed in are then left as they were.
        /// </summary>
        /// <param name="oMailHeader">Operation, sub-operation and object of the mail.</param>
        /// <param name="rsSubject">Receives the subject.</param>
        /// <param name="rsMessage">Receives the message.</param>
        /// <returns>Success when the texts were filled, otherwise Failure.</returns>
        public CEnumerator.ReturnCode GetDefaultMail(MailHeader oMailHeader, ref string rsSubject, ref string rsMessage)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            List<string> lstParams = null;
            DataSet oDsTemplate = null;
            string[] asTexts = new string[2];
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oMailHeader == null || oMailHeader.OPERATION_ID <= 0)
                {
                    moBaton.Messages.Add(new CMessage("The mail names no operation, so it has no default text."));
                    return eReturn;
                }

                // Operation, sub-operation and the active flag, as the other callers of this query pass them.
                lstParams = new List<string>();
                lstParams.Add(oMailHeader.OPERATION_ID.ToString());
                lstParams.Add(oMailHeader.SUB_OPERATION_ID.ToString());
                lstParams.Add("1");
                oDsTemplate = new CDBManager(ref moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonSQL.GetDefaultMailByOperationId, lstParams), "SUBJECT,MESSAGE"));
                if (oDsTemplate == null || oDsTemplate.Tables.Count == 0 || oDsTemplate.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(new CMessage("No default mail exists for operation " + oMailHeader.OPERATION_ID + " and sub-operation " + oMailHeader.SUB_OPERATION_ID + "."));
                    return eReturn;
                }
                asTexts[0] = oDsTemplate.Tables[0].Rows[0]["SUBJECT"].ToString();
                asTexts[1] = oDsTemplate.Tables[0].Rows[0]["MESSAGE"].ToString();

                // Placeholders are filled only for a named object type; if that fails the template text is kept.
                if (oMailHeader.OBJECT_TYPE.HasValue)
                {
                    List<string> liInterpreted = new List<string>(asTexts);
                    if (new CUtility(ref moBaton).MailMessageInterpreter(ref liInterpreted, oMailHeader, null, oMailHeader.ADDITIONAL_INFORMATION) == CEnumerator.ReturnCode.Success)
                    {
                        asTexts = liInterpreted.ToArray();
                    }
                }
                rsSubject = asTexts[0];
                rsMessage = asTexts[1];
                eReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(new CMessage(oException.Message));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
            return eReturn;
        }

        #endregion GetDefaultMail
    }
}
