using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region GetMailDetails

        /// <summary>
        /// Fills the mail input (the schema of CMail's insert) with the notification of a workflow
        /// operation: one mail (PROCESS_ID 1) about the object of INPUT_MAIN (or of the run it names), its subject and text from
        /// the operation's default notification (GetDefaultMailMessage), its text the routing comments
        /// of INPUT_MAIN when they are given, sent to every LOGIN_NAME of INPUT_RESOURCES. With no
        /// resource to notify no mail row is added and the result is still Success.
        /// </summary>
        /// <param name="oDsInput">Input of the workflow operation (INPUT_MAIN, INPUT_RESOURCES).</param>
        /// <param name="eOperation">The workflow operation the mail tells of.</param>
        /// <param name="roDsMail">The mail input schema; receives the mail and its recipients.</param>
        /// <returns>Success when the mail input is filled, otherwise Failure.</returns>
        private CEnumerator.ReturnCode GetMailDetails(DataSet oDsInput, CEnumerator.Workflow.Operations eOperation, ref DataSet roDsMail)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> lstLoginNames = new List<string>();
            List<string> lstParams = null;
            DataRow oDrMain = null;
            DataRow oDrMail = null;
            string sSubject = string.Empty;
            string sMessage = string.Empty;
            string sStageName = string.Empty;
            int iObjectId = -1;
            int iObjectType = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count == 0
                    || roDsMail == null || !roDsMail.Tables.Contains("INPUT_MAIN") || !roDsMail.Tables.Contains("INPUT_MAIL_RECIPIENTS_INTERNAL"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2));
                    return eReturnCode;
                }

                oDrMain = oDsInput.Tables["INPUT_MAIN"].Rows[0];
                if (oDrMain.Table.Columns.Contains("OBJECT_ID"))
                {
                    int.TryParse(oDrMain["OBJECT_ID"].ToString(), out iObjectId);
                    int.TryParse(oDrMain["OBJECT_TYPE"].ToString(), out iObjectType);
                }
                else
                {
                    // An operation on a run (route, complete, ...) names its run: the object is the run's, as WFOperations reads it.
                    int iRunId = -1;
                    int.TryParse(oDrMain["RUN_ID"].ToString(), out iRunId);
                    DataTable oDtRun = GetWFRunDetails(iRunId);
                    int.TryParse(oDtRun.Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                    iObjectType = CSQLManager.GetObjectTypeId(oDtRun.Rows[0]["OBJECT_TYPE"].ToString());
                }
                if (oDrMain.Table.Columns.Contains("STAGE_NAME"))
                {
                    sStageName = oDrMain["STAGE_NAME"].ToString();
                }

                // The resources of the operation are the recipients, each once (case aside), under their logins as given (USER_MSTR keeps them so).
                if (oDsInput.Tables.Contains("INPUT_RESOURCES") && oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("LOGIN_NAME"))
                {
                    foreach (DataRow oDrResource in oDsInput.Tables["INPUT_RESOURCES"].Rows)
                    {
                        string sLoginName = oDrResource["LOGIN_NAME"].ToString().Trim();
                        if (sLoginName.Length > 0 && !lstLoginNames.Exists(s => string.Equals(s, sLoginName, StringComparison.OrdinalIgnoreCase)))
                        {
                            lstLoginNames.Add(sLoginName);
                        }
                    }
                }
                if (lstLoginNames.Count == 0)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                    return eReturnCode;
                }

                if (GetDefaultMailMessage(eOperation, sStageName, (CEnumerator.Objects)iObjectType, iObjectId, ref sSubject, ref sMessage) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }
                // Routing comments given with the operation are the text of the mail (the caller links them by this text).
                if (oDrMain.Table.Columns.Contains("ROUTING_COMMENTS") && oDrMain["ROUTING_COMMENTS"].ToString().Trim().Length > 0)
                {
                    sMessage = oDrMain["ROUTING_COMMENTS"].ToString();
                }

                oDrMail = roDsMail.Tables["INPUT_MAIN"].NewRow();
                oDrMail["PROCESS_ID"] = 1;
                oDrMail["SUBJECT"] = sSubject;
                oDrMail["MESSAGE"] = sMessage;
                oDrMail["OBJECT_ID"] = iObjectId;
                oDrMail["OBJECT_TYPE"] = iObjectType;
                oDrMail["PRIORITY"] = 0;
                oDrMail["OPERATION_ID"] = (int)CEnumerator.Operations.Route;
                oDrMail["EXT_MAIL_TYPE"] = 1;
                roDsMail.Tables["INPUT_MAIN"].Rows.Add(oDrMail);

                foreach (string sLoginName in lstLoginNames)
                {
                    oDrMail = roDsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                    oDrMail["PROCESS_ID"] = 1;
                    oDrMail["LOGIN_NAME"] = sLoginName;
                    oDrMail["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.To;
                    roDsMail.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDrMail);
                }
                roDsMail.AcceptChanges();

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                lstParams = new List<string>();
                lstParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CEnumerator.BizLogic.UnCategorizedError, lstParams, CEnumerator.MessageType.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
            }
            return eReturnCode;
        }

        #endregion
    }
}
