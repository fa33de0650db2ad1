/*
 * Turns a workflow mail request into rows of a mail input DataSet that the caller passes in by
 * reference. NotifyWorkflow checks the header, builds a process id from PROCESS_ID, and fills the
 * schema by CONTENT_TYPE, but only for sub-operations that IsNotifiedSubOperation accepts. Type 1
 * gets a main row plus internal and external TO, CC and BCC recipient rows; type 2 gets a single
 * main row and no recipients. Subject and body come from GetDefaultMail. Internal user ids become
 * login names through one database query per mail mode. Failures go to the shared moBaton as
 * messages, and the method returns Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq; 
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web;
using System.Timers;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_FileManager;
using Microsoft.Identity.Client;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CMail
    {
        #region Notify Workflow
        /// <summary>
        /// Notify Workflow
        /// </summary>
        /// <param name="oMailList"></param>
        /// <param name="oDsMailSchema"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode NotifyWorkflow(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Entry is logged here and Exit in the finally block, so each call writes one matching
            // pair of diagnosis records.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CMail oMail = null;
            List<string> oErrorlist = new List<string>();
            List<string> oObjects = new List<string>();
            // The result stays Failed unless the last statement of the try block is reached. Any
            // early return or exception therefore reports Failed.
            CEnumerator.ReturnCode result = CEnumerator.ReturnCode.Failed;
            int iOperationId = 0;
            int lProcessID = 1;
            string strSubject = string.Empty;
            string strMessage = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);


                oDBManager = new CDBManager(ref moBaton);
                CUtility oUtil = new CUtility(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                oMail = new CMail(ref moBaton);

                DataSet dsObjectList = new DataSet();
                List<int> lstInternalIds = new List<int>();
                List<string> lstExternalIds = new List<string>();


                // A request needs a header, at least one OBJECT_ID and a SUB_OPERATION_ID of 1 or
                // more. OPERATION_ID is not checked here and is copied as given.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0
                    || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    //Add message in List
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, (int)CEnumerator.MailMessages.InvalidMailID, null));

                    // Returning from inside the try block still runs the finally block, so the
                    // Exit diagnosis is written on this path too.
                    return CEnumerator.ReturnCode.Failed;
                }

                iOperationId = oMailList.mailHeader.OPERATION_ID;
                lProcessID = oMailList.PROCESS_ID.Value;
                // Appends the digits "10" to the process id by string concatenation, so a
                // PROCESS_ID of 7 becomes 710. The result is written to every row built below. If
                // the concatenated text overflows int, the PROCESS_ID is kept as given.
                lProcessID = int.TryParse(lProcessID + "10", out int iTaggedId) ? iTaggedId : lProcessID;

                //Add Logic for Dynamic Subject and Message
                CEnumerator.Workflow.MailSubOperations eMailWorkflowSuboperastion = (CEnumerator.Workflow.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;
                // If the sub-operation is not accepted, nothing is added to the dataset and the
                // call still ends Successful. A CONTENT_TYPE other than 1 or 2 has the same
                // result.
                if (IsNotifiedSubOperation(eMailWorkflowSuboperastion))
                {
                    if (oMailList.mailHeader.CONTENT_TYPE == 1)
                    {
                        // The schema tables are loaded before GetDefaultMail runs. If that call
                        // fails, the caller's dataset keeps the empty tables and no rows.
                        oMail.GetInputSchema(CEnumerator.Mail.Operations.SendMailRequest, ref oDsMailSchema);
                        // GetDefaultMail fills strSubject and strMessage through the ref
                        // parameters; its Failed result is passed straight through.
                        if (GetDefaultMail(oMailList.mailHeader, ref strSubject, ref strMessage) == CEnumerator.ReturnCode.Failed)
                        {
                            return CEnumerator.ReturnCode.Failed;
                        }

                        // Both subject and message must be non-empty. If either is empty, no main
                        // or recipient rows are added, yet the call still returns Successful.
                        if (!string.IsNullOrEmpty(strSubject) && !string.IsNullOrEmpty(strMessage))
                        {
                            DataRow dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = lProcessID;
                            dr["SUBJECT"] = strSubject;
                            dr["MESSAGE"] = strMessage;
                            dr["OPERATION_ID"] = iOperationId;
                            dr["SUB_OPERATION_ID"] = (int)eMailWorkflowSuboperastion;
                            dr["PRIORITY"] = 0;
                            // Validation needs at least one id, but only the first one is stored.
                            // Any further ids in the list are ignored.
                            dr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            // A null OBJECT_TYPE is stored as -1, so the column never gets a null
                            // from this path.
                            dr["OBJECT_TYPE"] = oMailList.mailHeader.OBJECT_TYPE == null ? -1 : oMailList.mailHeader.OBJECT_TYPE;
                            dr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                            // Internal users are split by MAIL_MODE into TO, CC and BCC. A user
                            // whose mode matches none of the three gets no row.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                lstInternalIds = new List<int>();

                                //To-Recipient
                                lstInternalIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.MailMode.TO).Select(x => x.USER_ID).Distinct().ToList();
                                // Distinct removes repeated user ids only within one mode. A user
                                // listed under both TO and CC gets a row in each.
                                if (lstInternalIds.Count > 0)
                                {
                                    dsObjectList = new DataSet();
                                    oObjects = new List<string>();

                                    // All ids for the mode are joined into one comma-separated
                                    // parameter, so users 4 and 9 become "4,9". One GetMailIds
                                    // query then resolves the whole group.
                                    oObjects.Add(string.Join(",", lstInternalIds.ToList()));
                                    dsObjectList = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogic.GetMailIds, oObjects), false);
                                    // A null result or a result with no tables adds no recipients
                                    // for this mode and raises no error.
                                    if (dsObjectList != null && dsObjectList.Tables.Count > 0)
                                    {
                                        for (int iCntr = 0; iCntr < dsObjectList.Tables[0].Rows.Count; iCntr++)
                                        {
                                            // Each returned row adds one recipient row keyed by
                                            // LOGIN_NAME, with the same process id as the main
                                            // row. The number of rows follows the query result,
                                            // not the number of ids sent.
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = lProcessID;
                                            dr["LOGIN_NAME"] = dsObjectList.Tables[0].Rows[iCntr]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = (int)CEnumerator.MailMode.TO;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }

                                }

                                //CC-Recipient
                                lstInternalIds = new List<int>();
                                // This repeats the TO lookup for CC recipients: new id list, one
                                // query, one row per returned login name.
                                lstInternalIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.MailMode.CC).Select(x => x.USER_ID).Distinct().ToList();
                                if (lstInternalIds.Count > 0)
                                {
                                    dsObjectList = new DataSet();
                                    oObjects = new List<string>();
                                    oObjects.Add(string.Join(",", lstInternalIds.ToList()));
                                    dsObjectList = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogic.GetMailIds, oObjects), false);
                                    if (dsObjectList != null && dsObjectList.Tables.Count > 0)
                                    {
                                        for (int iCntr = 0; iCntr < dsObjectList.Tables[0].Rows.Count; iCntr++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = lProcessID;
                                            dr["LOGIN_NAME"] = dsObjectList.Tables[0].Rows[iCntr]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = (int)CEnumerator.MailMode.CC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }

                                //BCC-Recipient
                                lstInternalIds = new List<int>();
                                // This repeats the same lookup for BCC recipients.
                                lstInternalIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.MailMode.BCC).Select(x => x.USER_ID).Distinct().ToList();
                                if (lstInternalIds.Count > 0)
                                {
                                    dsObjectList = new DataSet();
                                    oObjects = new List<string>();
                                    oObjects.Add(string.Join(",", lstInternalIds.ToList()));
                                    dsObjectList = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogic.GetMailIds, oObjects), false);
                                    if (dsObjectList != null && dsObjectList.Tables.Count > 0)
                                    {
                                        for (int iCntr = 0; iCntr < dsObjectList.Tables[0].Rows.Count; iCntr++)
                                        {
                                            dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            dr["PROCESS_ID"] = lProcessID;
                                            dr["LOGIN_NAME"] = dsObjectList.Tables[0].Rows[iCntr]["LOGIN_NAME"].ToString();
                                            dr["MAIL_MODE"] = (int)CEnumerator.MailMode.BCC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(dr);
                                        }
                                    }
                                }
                            }

                            // External recipients are written as the given addresses, with no
                            // database lookup. Distinct uses default string equality, so two
                            // addresses that differ only in letter case both get rows.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                lstExternalIds = new List<string>();

                                lstExternalIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.MailMode.TO).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int iCntr = 0; iCntr < lstExternalIds.Count; iCntr++)
                                {
                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = lProcessID;
                                    dr["EXTERNAL_MAIL_ID"] = lstExternalIds[iCntr];
                                    dr["MAIL_MODE"] = (int)CEnumerator.MailMode.TO;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                }

                                lstExternalIds = new List<string>();
                                // CC external addresses are deduplicated and written the same way
                                // as TO.
                                lstExternalIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.MailMode.CC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int iCntr = 0; iCntr < lstExternalIds.Count; iCntr++)
                                {
                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = lProcessID;
                                    dr["EXTERNAL_MAIL_ID"] = lstExternalIds[iCntr];
                                    dr["MAIL_MODE"] = (int)CEnumerator.MailMode.CC;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                }

                                lstExternalIds = new List<string>();
                                // BCC external addresses follow the same pattern.
                                lstExternalIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.MailMode.BCC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int iCntr = 0; iCntr < lstExternalIds.Count; iCntr++)
                                {
                                    dr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    dr["PROCESS_ID"] = lProcessID;
                                    dr["EXTERNAL_MAIL_ID"] = lstExternalIds[iCntr];
                                    dr["MAIL_MODE"] = (int)CEnumerator.MailMode.BCC;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(dr);
                                }
                            }
                        }
                    }
                    else if (oMailList.mailHeader.CONTENT_TYPE == 2)
                    {
                        // For type 2 the schema is loaded only after GetDefaultMail succeeds, so a
                        // failure here leaves the caller's dataset untouched.
                        if (GetDefaultMail(oMailList.mailHeader, ref strSubject, ref strMessage) == CEnumerator.ReturnCode.Failed)
                        {
                            return CEnumerator.ReturnCode.Failed;
                        }

                        // Each occurrence of the placeholder token in the body is replaced with
                        // the fixed text "For your Action."
                        if (!string.IsNullOrWhiteSpace(strMessage) && strMessage.Contains("@#$NCS$#@"))
                        {
                            strMessage = strMessage.Replace("@#$NCS$#@", "For your Action.");
                        }

                        // Only the subject is required on this path. An empty message still
                        // produces a main row, unlike type 1.
                        if (!string.IsNullOrEmpty(strSubject))
                        {
                            // This path loads the SendEcsMailRequest schema on this instance,
                            // while type 1 loads SendMailRequest through oMail.
                            GetInputSchema(CEnumerator.Mail.Operations.SendEcsMailRequest, ref oDsMailSchema);
                            DataRow dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            // The post-increment stores the current value, for example 710, in the
                            // row and then raises the variable to 711.
                            dr["PROCESS_ID"] = lProcessID++;
                            dr["SUBJECT"] = strSubject;
                            dr["MESSAGE"] = strMessage;
                            dr["BATCH_MAIL_ID"] = 0; ;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);
                        }
                    }
                }

                //Return Value
                result = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oExc)
            {
                // The exception text becomes the parameter of an ExceptionOccurred message, and
                // result stays Failed. Rows already added to the caller's dataset before the
                // exception stay there.
                oErrorlist = new List<string>();
                oErrorlist.Add(oExc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, (int)CEnumerator.MailMessages.ExceptionOccurred, oErrorlist));
            }
            finally
            {
                // This runs on every exit path, including both early returns after a
                // GetDefaultMail failure and the validation return.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oErrorlist = null;
                oMail = null;
                oObjects = null;
            }

            return result;
        }

        /// <summary>
        /// Whether the workflow mail sub operation sends a notification
        /// </summary>
        /// <param name="eSubOperation"></param>
        /// <returns></returns>
        private static bool IsNotifiedSubOperation(CEnumerator.Workflow.MailSubOperations eSubOperation)
        {
            // The enum is compared by its integer value against fixed ids and two inclusive
            // ranges.
            int iSubOperationId = (int)eSubOperation;

            // For example, 19, 32, 35, 121 and 124 are accepted. 33, 122, 123 and 130 are
            // rejected.
            return iSubOperationId == 19 || iSubOperationId == 20 || iSubOperationId == 24 || iSubOperationId == 32
                || (iSubOperationId >= 35 && iSubOperationId <= 121)
                || (iSubOperationId >= 124 && iSubOperationId <= 129);
        }
        #endregion

    }
}
