/*
 * Runs the scheduled background work for one batch, and lets callers invoke a configured custom
 * API. ManageScheduledProcess takes the first id in moBaton.ScheduledBatchIds and loads that
 * batch's rows. It handles each row by its OPERATION_ID, either through CWorkBreakdownStructure
 * calls or by moving mail message text into files through CMail. It then writes a history row with
 * the resulting status. InvokeCustomAPI first calls GetRegistrationCodeDetails to turn an
 * encrypted registration code into a configuration row. Only after that succeeds does it hand the
 * request to CWEIManager.ManageWEI. Every method shares moBaton: all three report errors through
 * moBaton.Messages, and the scheduler also reads its batch ids and client time zone from it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SQLBank = Wrench_SQLBank;
using Shared = Wrench_Shared;
using MessageBank = Wrench_MessageBank;
using WrenchEnumerator = Wrench_Shared.CEnumerator;
using Utilities = Wrench_Utilities;
using Datacontract = Wrench_DataContract;
using Wrench_Radar;
using System.Web.UI.WebControls;
using System.Security.Cryptography;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns Success once every row of the batch has passed both of its bookkeeping writes.
        /// Returns NoRecords when there is no batch id or the batch has no rows. Returns Failure on
        /// any early abort or exception. Only index 0 of ScheduledBatchIds is read, and this method
        /// never removes it from the list.
        /// </summary>
        public WrenchEnumerator.ReturnCode ManageScheduledProcess(bool isFromThread = false)
        {
            Utilities.CTools oCTools;
            // Diagnostics is created outside the try so the finally block can always log the exit,
            // even when setup inside the try throws.
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            Utilities.CDBManager oCDBManager;
            // Starts as Failure, so each early return and the catch path report Failure without
            // assigning it.
            WrenchEnumerator.ReturnCode oReturnCode = WrenchEnumerator.ReturnCode.Failure;
            // Declared outside the row loop and not reset per row. A row whose operation branch
            // leaves it unset is therefore logged with the previous row's status, or with Failure
            // on the first row.
            WrenchEnumerator.ReturnCode enumProcessStatus = WrenchEnumerator.ReturnCode.Failure;
            DataSet dsScheduledProcess = new DataSet();
            List<string> oSubMessages = null;
            List<string> oStringParameters = null;
            string pstrSQL = string.Empty;
            string sAUTH_STRING = string.Empty;
            DataSet oProcessParameters = new DataSet();
            string sDateTime = string.Empty;
            List<string> oListRemoveString = null;
            CWorkBreakdownStructure myCWorkBreakdownStructure;
            // Both lists live for the whole batch. Op 2 rows use oListWorkTaskId and op 1 rows use
            // oListContactId. An object id already in its list is logged as NoRecords instead of
            // getting the default call.
            List<int> oListWorkTaskId = new List<int>();
            List<int> oListContactId = new List<int>();
            int iParentProcessId = 0;
            CMail oCMail = null;
            int iMailId = -1;
            int iBatchMailID = -1;
            int iMessageFileId = -1;
            string sMessageValue = string.Empty;
            string sConvertedMessage = string.Empty;
            DataSet dsMessage = null;
            DataSet dsMessageParm = null;
            List<string> sbListMailSQL = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.Entry);
                oCMail = new CMail(ref moBaton);

                // An empty id list means no database work at all and a NoRecords result.
                if (moBaton.ScheduledBatchIds.Count > 0)
                {
                    oCDBManager = new Utilities.CDBManager(ref moBaton);
                    oCTools = new Utilities.CTools(ref moBaton);
                    int iScheduledBatchId = moBaton.ScheduledBatchIds[0];
                    oStringParameters = new List<string>();
                    oStringParameters.Add(iScheduledBatchId.ToString());
                    // GetSQL turns a module and a query number plus positional string parameters
                    // into SQL text; the same pattern is used for every numbered query below.
                    pstrSQL = SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.SCHEDULER, 370, oStringParameters);

                    dsScheduledProcess = oCDBManager.GetData(pstrSQL);
                    // A null result, a missing table or zero rows all fall through to NoRecords.
                    if (dsScheduledProcess != null && dsScheduledProcess.Tables.Count > 0 && dsScheduledProcess.Tables[0].Rows.Count > 0)
                    {
                        myCWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);

                        oStringParameters = new List<string>();
                        oStringParameters.Add(iScheduledBatchId.ToString());
                        pstrSQL = SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.SCHEDULER, 1041, oStringParameters);
                        // Runs once per batch, before any row is handled. If it fails, the method
                        // adds SCHEDULER message 26 and returns Failure without touching any row.
                        if (oCDBManager.ExecuteSQL(pstrSQL) != WrenchEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.SCHEDULER, 26));
                            return oReturnCode;
                        }

                        // Taken once before the loop, so every history row of this batch carries
                        // the same PROCESS_DATE.
                        sDateTime = oCTools.GetDate(WrenchEnumerator.TimeAccuracy.DateWithSeconds);

                        for (int k = 0; k < dsScheduledProcess.Tables[0].Rows.Count; k++)
                        {
                            // TryParse leaves 0 for a blank or non-numeric parent, which matches
                            // no parent-specific branch. OPERATION_ID below uses int.Parse, so a
                            // bad value throws, the catch ends the batch, and history already
                            // written for earlier rows remains.
                            int.TryParse(dsScheduledProcess.Tables[0].Rows[k]["PARENT_PROCESS_ID"].ToString(), out iParentProcessId);

                            if (int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OPERATION_ID"].ToString()) == 1)
                            {
                                // For parent 4 the update runs with its last flag false and the id
                                // is recorded. The list check that follows then finds this same id
                                // and sets the status to NoRecords.
                                if (iParentProcessId == 4)
                                {
                                    enumProcessStatus = myCWorkBreakdownStructure.UpdateRelatedTaskDetails(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()), 
                                                            WrenchEnumerator.Objects.Work, false, false, false);
                                    oListContactId.Add(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()));
                                }

                                // Trace: object 7 appears first with parent 0. It is not listed
                                // yet, so UpdateRelatedTaskDetails runs with its last flag true
                                // and 7 is added. A later row for object 7 skips the call and is
                                // logged NoRecords.
                                if (oListContactId.Contains(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString())))
                                    enumProcessStatus = WrenchEnumerator.ReturnCode.NoRecords;
                                else
                                {
                                    enumProcessStatus = myCWorkBreakdownStructure.UpdateRelatedTaskDetails(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()),
                                                                WrenchEnumerator.Objects.Work, false, false, true);
                                    oListContactId.Add(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()));
                                }
                            }
                            else if (int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OPERATION_ID"].ToString()) == 2)
                            {
                                // Parents 1, 2 and 3 each call ProcessTaskRule with a different
                                // flag combination and record the id; the list check below then
                                // applies to that id.
                                if (iParentProcessId == 1)
                                {
                                    enumProcessStatus = myCWorkBreakdownStructure.ProcessTaskRule(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()), true, true, false);
                                    oListWorkTaskId.Add(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()));
                                }
                                else if (iParentProcessId == 2)
                                {
                                    enumProcessStatus = myCWorkBreakdownStructure.ProcessTaskRule(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()), false, true, true);
                                    oListWorkTaskId.Add(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()));
                                }
                                else if (iParentProcessId == 3)
                                {
                                    enumProcessStatus = myCWorkBreakdownStructure.ProcessTaskRule(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()), false, false, false);
                                    oListWorkTaskId.Add(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()));
                                }

                                // Same de-duplication as operation 1: the default flags (false,
                                // true, false) are used only for ids not yet in oListWorkTaskId.
                                if (oListWorkTaskId.Contains(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString())))
                                    enumProcessStatus = WrenchEnumerator.ReturnCode.NoRecords;
                                else
                                {
                                    enumProcessStatus = myCWorkBreakdownStructure.ProcessTaskRule(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()), false, true, false);
                                    oListWorkTaskId.Add(int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString()));
                                }
                            }
                            else if (int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OPERATION_ID"].ToString()) == 3)
                            {
                                // Operation 3 treats OBJECT_ID as a mail id. These per-row values
                                // are reset here because the variables are shared across loop
                                // iterations.
                                bool isReminderForApproval = false;
                                bool bIsInsert = true;
                                iMessageFileId = -1;
                                DataSet dsApprovalDetails = new DataSet();
                                int.TryParse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString(), out iMailId);
                                dsMessageParm = new DataSet();
                                sMessageValue = string.Empty;
                                bool isContentInMailMaster = false;

                                SQLBank.CSQLManager.MakeParm(ref dsMessageParm, "MESSAGE_CONTENT_ID", WrenchEnumerator.DBManager.DataTypes.Int, iMailId.ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                                // If MESSAGE_CONTENT_MASTER_DEFAULT already has a row for this id,
                                // nothing is done and the row is logged as Success.
                                if (oCDBManager.GetRowCount("MESSAGE_CONTENT_MASTER_DEFAULT", "MESSAGE_CONTENT_ID", dsMessageParm) > 0)
                                    bIsInsert = false;

                                if (bIsInsert)
                                {
                                    oStringParameters = new List<string>();
                                    oStringParameters.Add(iMailId.ToString());
                                    dsApprovalDetails = oCDBManager.GetData(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 75, oStringParameters));
                                    if (dsApprovalDetails != null && dsApprovalDetails.Tables.Count > 0 && dsApprovalDetails.Tables[0].Rows.Count > 0)
                                    {
                                        // A MESSAGE_FILE_ID of 1 or more means the text already
                                        // lives in a file. Only when it is below 1 is the inline
                                        // MESSAGE column taken.
                                        int.TryParse(dsApprovalDetails.Tables[0].Rows[0]["MESSAGE_FILE_ID"].ToString(), out iMessageFileId);
                                        if (iMessageFileId < 1)
                                            sMessageValue = dsApprovalDetails.Tables[0].Rows[0]["MESSAGE"].ToString();
                                        int.TryParse(dsApprovalDetails.Tables[0].Rows[0]["BATCH_MAIL_ID"].ToString(), out iBatchMailID);
                                        // A positive batch mail id sends the lookup to query 76
                                        // keyed by the batch. That lookup overrides the file id
                                        // and text, and later updates target the batch. TryParse
                                        // resets iBatchMailID to 0 on bad input.
                                        if (iBatchMailID > 0)
                                        {
                                            //mail has batch, so getting message from batch
                                            isReminderForApproval = true;
                                            oStringParameters = new List<string>();
                                            oStringParameters.Add(iBatchMailID.ToString());
                                            dsApprovalDetails = oCDBManager.GetData(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 76, oStringParameters));
                                            if (dsApprovalDetails != null && dsApprovalDetails.Tables.Count > 0 && dsApprovalDetails.Tables[0].Rows.Count > 0)
                                            {
                                                int.TryParse(dsApprovalDetails.Tables[0].Rows[0]["MESSAGE_FILE_ID"].ToString(), out iMessageFileId);
                                                if (iMessageFileId < 1)
                                                    sMessageValue = dsApprovalDetails.Tables[0].Rows[0]["MESSAGE"].ToString();
                                            }
                                        }
                                    }

                                    // Query 77 is the fallback when no inline text was found. A
                                    // null dataset aborts the whole batch with PUBLICATIONS
                                    // message 154. An empty result just leaves the text empty.
                                    // Text found by the earlier lookups sets
                                    // isContentInMailMaster.
                                    if (string.IsNullOrEmpty(sMessageValue) || sMessageValue.Length == 0)
                                    {
                                        //mail doesn't have batch(It is requesting mail) and message file id
                                        oStringParameters = new List<string>();
                                        oStringParameters.Add(iMailId.ToString());
                                        dsApprovalDetails = oCDBManager.GetData(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 77, oStringParameters));
                                        if (dsApprovalDetails != null && dsApprovalDetails.Tables.Count > 0 && dsApprovalDetails.Tables[0].Rows.Count > 0)
                                        {
                                            int.TryParse(dsApprovalDetails.Tables[0].Rows[0]["MESSAGE_FILE_ID"].ToString(), out iMessageFileId);
                                            if (iMessageFileId < 1)
                                                sMessageValue = dsApprovalDetails.Tables[0].Rows[0]["MESSAGE"].ToString();
                                        }
                                        else if (dsApprovalDetails == null)
                                        {
                                            moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.PUBLICATIONS, 154));
                                            return oReturnCode;
                                        }
                                    }
                                    else
                                        isContentInMailMaster = true;

                                    // A file is written only when there is no file id yet, the
                                    // text is non-empty, and the text either came from the first
                                    // lookups or is longer than 100 characters. Example: 80
                                    // characters found only via query 77 fails both tests, so the
                                    // status is not changed.
                                    if (iMessageFileId < 1 && !string.IsNullOrEmpty(sMessageValue) && (isContentInMailMaster || sMessageValue.Length > 100))
                                    {
                                        // WriteMailMessage fills iMessageFileId by ref. If it does
                                        // not return Success, the method returns Failure and the
                                        // remaining rows are not handled.
                                        if (oCMail.WriteMailMessage(sMessageValue, iMailId, ref iMessageFileId, 3) != WrenchEnumerator.ReturnCode.Success)
                                            return oReturnCode;

                                        // Updates are queued only when a positive file id came
                                        // back; otherwise the row keeps whatever status it had.
                                        if (iMessageFileId > 0)
                                        {
                                            sbListMailSQL = new List<string>();
                                            dsMessage = new DataSet();
                                            if (isContentInMailMaster)
                                            {
                                                //Update MESSAGE_FILE_ID in MAIL_MESSAGE and MAIL_BATCH_MAIL tables
                                                oCMail.GetMessageContentFromHtml(ref sConvertedMessage, sMessageValue, true);
                                                // The SET clause always carries MESSAGE_FILE_ID and
                                                // carries MESSAGE only when the HTML conversion
                                                // produced text. GetSetStatement also receives the
                                                // client time zone.
                                                dsMessageParm = new DataSet();
                                                SQLBank.CSQLManager.MakeParm(ref dsMessageParm, "MESSAGE_FILE_ID", WrenchEnumerator.DBManager.DataTypes.Int, iMessageFileId.ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                                                if (!string.IsNullOrEmpty(sConvertedMessage))
                                                    SQLBank.CSQLManager.MakeParm(ref dsMessageParm, "MESSAGE", WrenchEnumerator.DBManager.DataTypes.Char, sConvertedMessage, WrenchEnumerator.DBManager.DBOperators.EqualTo);
                                                oStringParameters = new List<string>();
                                                oStringParameters.Add(SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsMessageParm));
                                                // Reminder mails update through query 1003 keyed by
                                                // the batch mail id; other mails use query 1019
                                                // keyed by the mail id.
                                                if (isReminderForApproval)
                                                {
                                                    oStringParameters.Add(iBatchMailID.ToString());
                                                    sbListMailSQL.Add(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 1003, oStringParameters));
                                                }
                                                else
                                                {
                                                    oStringParameters.Add(iMailId.ToString());
                                                    sbListMailSQL.Add(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 1019, oStringParameters));
                                                }
                                            }

                                            // Text over 100 characters has MESSAGE_CONTENT set to
                                            // null through MAIL query 1034 keyed by the mail id,
                                            // since the file now holds it.
                                            if (sMessageValue.Length > 100)
                                            {
                                                //Update empty string to reduce the dataabse size
                                                dsMessageParm = new DataSet();
                                                SQLBank.CSQLManager.MakeParm(ref dsMessageParm, "MESSAGE_FILE_ID", WrenchEnumerator.DBManager.DataTypes.Int, iMessageFileId.ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                                                SQLBank.CSQLManager.MakeParm(ref dsMessageParm, "MESSAGE_CONTENT", WrenchEnumerator.DBManager.DataTypes.Char, null, WrenchEnumerator.DBManager.DBOperators.EqualTo);
                                                oStringParameters = new List<string>();
                                                oStringParameters.Add(SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsMessageParm));
                                                oStringParameters.Add(iMailId.ToString());
                                                sbListMailSQL.Add(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.MAIL, 1034, oStringParameters));
                                            }
                                            
                                            // For batch-backed mails, query 1020 is also queued
                                            // with the new file id and the batch mail id.
                                            if (isReminderForApproval)
                                            {
                                                oStringParameters = new List<string>();
                                                oStringParameters.Add(iMessageFileId.ToString());
                                                oStringParameters.Add(iBatchMailID.ToString());
                                                sbListMailSQL.Add(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 1020, oStringParameters));
                                            }

                                            // All queued statements go through one ExecuteSQL
                                            // call. Success is set only when the list is non-empty
                                            // and that call succeeds. A failure here does not
                                            // abort the batch; the row is logged with its prior
                                            // status.
                                            if (sbListMailSQL.Count > 0 && (oCDBManager.ExecuteSQL(sbListMailSQL) == WrenchEnumerator.ReturnCode.Success))
                                                    enumProcessStatus = WrenchEnumerator.ReturnCode.Success;
                                        }
                                    }
                                }
                                else
                                    enumProcessStatus = WrenchEnumerator.ReturnCode.Success;
                            }
                            else if (int.Parse(dsScheduledProcess.Tables[0].Rows[k]["OPERATION_ID"].ToString()) == 4)
                            {
                                // Operation 4 treats OBJECT_ID as a batch mail id and always reads
                                // through query 76. Unlike operation 3 it has no existence check
                                // and no 100-character rule.
                                iMessageFileId = -1;
                                bool bIsSplit = false;
                                sMessageValue = string.Empty;
                                int.TryParse(dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString(), out iBatchMailID);
                                dsMessageParm = new DataSet();
                                SQLBank.CSQLManager.MakeParm(ref dsMessageParm, "MAIL_ID", WrenchEnumerator.DBManager.DataTypes.Int, iBatchMailID.ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);

                                oStringParameters = new List<string>();
                                oStringParameters.Add(iBatchMailID.ToString());
                                dsMessage = oCDBManager.GetData(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 76, oStringParameters));
                                // A null dataset aborts the batch with PUBLICATIONS 154. Zero rows
                                // leaves the text empty, so the else branch below logs Success.
                                if (dsMessage != null && dsMessage.Tables.Count > 0 && dsMessage.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(dsMessage.Tables[0].Rows[0]["MESSAGE_FILE_ID"].ToString(), out iMessageFileId);
                                    if (iMessageFileId < 1)
                                        sMessageValue = dsMessage.Tables[0].Rows[0]["MESSAGE"].ToString();
                                }
                                else if (dsMessage == null)
                                {
                                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.PUBLICATIONS, 154));
                                    return oReturnCode;
                                }

                                if (iMessageFileId < 1 && !string.IsNullOrEmpty(sMessageValue))
                                {
                                    // A write failure returns Failure for the whole batch.
                                    if (oCMail.WriteMailMessage(sMessageValue, iBatchMailID, ref iMessageFileId, 4) != WrenchEnumerator.ReturnCode.Success)
                                        return oReturnCode;

                                    if (iMessageFileId > 0)
                                    {
                                        //Check whether mail is attached with Leads
                                        oStringParameters = new List<string>();
                                        oStringParameters.Add(iBatchMailID.ToString());
                                        // Query 78 reads an EXT count; a positive value marks the
                                        // mail as split. Convert.ToInt32 throws on a blank or
                                        // non-numeric EXT, which ends the batch through the catch.
                                        dsMessage = oCDBManager.GetData(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 78, oStringParameters));
                                        if (dsMessage != null && dsMessage.Tables.Count > 0 && dsMessage.Tables[0].Rows.Count > 0)
                                        {
                                            if (Convert.ToInt32(dsMessage.Tables[0].Rows[0]["EXT"].ToString()) > 0)
                                                bIsSplit = true;
                                        }

                                        //Update MESSAGE_FILE_ID in MAIL_MESSAGE and MAIL_BATCH_MAIL tables
                                        oCMail.GetMessageContentFromHtml(ref sConvertedMessage, sMessageValue, true);
                                        sbListMailSQL = new List<string>();
                                        dsMessageParm = new DataSet();
                                        SQLBank.CSQLManager.MakeParm(ref dsMessageParm, "MESSAGE_FILE_ID", WrenchEnumerator.DBManager.DataTypes.Int, iMessageFileId.ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                                        if (!string.IsNullOrEmpty(sConvertedMessage))
                                            SQLBank.CSQLManager.MakeParm(ref dsMessageParm, "MESSAGE", WrenchEnumerator.DBManager.DataTypes.Char, sConvertedMessage, WrenchEnumerator.DBManager.DBOperators.EqualTo);
                                        oStringParameters = new List<string>();
                                        oStringParameters.Add(SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsMessageParm));
                                        oStringParameters.Add(iBatchMailID.ToString());
                                        // Query 1003 is always queued for this batch mail. Query
                                        // 1020 is added only for split mails.
                                        sbListMailSQL.Add(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 1003, oStringParameters));

                                        if (bIsSplit)
                                        {
                                            oStringParameters = new List<string>();
                                            oStringParameters.Add(iMessageFileId.ToString());
                                            oStringParameters.Add(iBatchMailID.ToString());
                                            sbListMailSQL.Add(SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.WORKFLOW, 1020, oStringParameters));
                                        }

                                        // Success only when the queued statements all run through
                                        // one successful ExecuteSQL; otherwise the previous status
                                        // is kept.
                                        if ((oCDBManager.ExecuteSQL(sbListMailSQL) == WrenchEnumerator.ReturnCode.Success))
                                            enumProcessStatus = WrenchEnumerator.ReturnCode.Success;
                                    }
                                }
                                else
                                    enumProcessStatus = WrenchEnumerator.ReturnCode.Success;
                            }

                            // Runs after every row whatever its operation, keyed by the row's
                            // BACKGROUND_PROCESS_ID. A failure adds SCHEDULER message 26 and
                            // returns Failure.
                            oStringParameters = new List<string>();
                            oStringParameters.Add(dsScheduledProcess.Tables[0].Rows[k]["BACKGROUND_PROCESS_ID"].ToString());
                            pstrSQL = SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.SCHEDULER, 2094, oStringParameters);

                            if (oCDBManager.ExecuteSQL(pstrSQL) != WrenchEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.SCHEDULER, 26));
                                return oReturnCode;
                            }

                            // Reset to null so MakeParm starts a fresh parameter set for this row
                            // instead of appending to the last one.
                            oProcessParameters = null;
                            SQLBank.CSQLManager.MakeParm(ref oProcessParameters, "BACKGROUND_PROCESS_ID", WrenchEnumerator.DBManager.DataTypes.Int, dsScheduledProcess.Tables[0].Rows[k]["BACKGROUND_PROCESS_ID"].ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                            SQLBank.CSQLManager.MakeParm(ref oProcessParameters, "OBJECT_ID", WrenchEnumerator.DBManager.DataTypes.Int, dsScheduledProcess.Tables[0].Rows[k]["OBJECT_ID"].ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                            SQLBank.CSQLManager.MakeParm(ref oProcessParameters, "OBJECT_TYPE", WrenchEnumerator.DBManager.DataTypes.Int, dsScheduledProcess.Tables[0].Rows[k]["OBJECT_TYPE"].ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                            SQLBank.CSQLManager.MakeParm(ref oProcessParameters, "OPERATION_ID", WrenchEnumerator.DBManager.DataTypes.Int, dsScheduledProcess.Tables[0].Rows[k]["OPERATION_ID"].ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                            SQLBank.CSQLManager.MakeParm(ref oProcessParameters, "PARENT_PROCESS_ID", WrenchEnumerator.DBManager.DataTypes.Int, dsScheduledProcess.Tables[0].Rows[k]["PARENT_PROCESS_ID"].ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                            SQLBank.CSQLManager.MakeParm(ref oProcessParameters, "PROCESS_DATE", WrenchEnumerator.DBManager.DataTypes.TimeStamp, sDateTime, WrenchEnumerator.DBManager.DBOperators.EqualTo);
                            // The status is stored as the enum's integer value, so renumbering
                            // ReturnCode changes what history rows mean.
                            SQLBank.CSQLManager.MakeParm(ref oProcessParameters, "STATUS", WrenchEnumerator.DBManager.DataTypes.Int, ((int)enumProcessStatus).ToString(), WrenchEnumerator.DBManager.DBOperators.EqualTo);
                            // This GetSQL overload builds the statement from a table name and the
                            // parameter set, rather than from a numbered query.
                            pstrSQL = SQLBank.CSQLManager.GetSQL("SCHEDULED_PROCESS_HISTORY", oProcessParameters);

                            if (oCDBManager.ExecuteSQL(pstrSQL) != WrenchEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.SCHEDULER, 26));
                                return oReturnCode;
                            }
                        }
                        // Reached only when every row passed both writes; any earlier return
                        // leaves Failure.
                        oReturnCode = WrenchEnumerator.ReturnCode.Success;
                    }
                    else
                        oReturnCode = WrenchEnumerator.ReturnCode.NoRecords;
                }
                else
                    oReturnCode = WrenchEnumerator.ReturnCode.NoRecords;
            }
            catch (Exception ex)
            {
                oSubMessages = new List<string>();
                oSubMessages.Add(ex.Message);
                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.API, 1, oSubMessages));
            }
            finally
            {
                // Runs on every exit, including each early return, so the exit diagnosis is always
                // logged.
                oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oCDBManager = null;
                oSubMessages = null;
                oStringParameters = null;

                // With isFromThread, a new CUtility sharing moBaton runs one more pass with the
                // default false, so there is exactly one extra pass, not a chain. ExitHandler then
                // runs. The extra pass's result is discarded; the caller gets the first pass's
                // code.
                if (isFromThread)
                {
                    oCTools = new Utilities.CTools(ref moBaton);
                    oListRemoveString = new List<string>();
                    CUtility oCUtility_ManageScheduledProcess = new CUtility(ref moBaton);
                    oCUtility_ManageScheduledProcess.ManageScheduledProcess();
                    oCTools.ExitHandler(null, ref oListRemoveString, true);
                }
            }

            return oReturnCode;
        }
        
        /// <summary>
        /// Turns a registration code into a configured service call. TOKEN, MODE and non-empty
        /// parameter lists come from the request; class, method, module and config id come from the
        /// registration row. Returns ManageWEI's OUTPUT_DATA_RESPONSE, or an empty response on any
        /// failure, with ProcessStatus telling the cases apart.
        /// </summary>
        public Datacontract.Utilities.DataResponse InvokeCustomAPI(Datacontract.Utilities.CustomAPI oCustomAPI)
        {
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            List<string> oSubMessages = null;
            Utilities.CWEIManager oCWEIManager = null;
            // This freshly built response is what every failure path returns.
            Datacontract.Utilities.DataResponse oDataResponse = new Datacontract.Utilities.DataResponse();
            DataSet oDataSet = null;
            Datacontract.Utilities.ManageWEI oManageWEI = new Datacontract.Utilities.ManageWEI();

            try
            {
                oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.Entry);
                oCWEIManager = new Utilities.CWEIManager(ref moBaton);
                oDataSet = null;
                // A Failure lookup returns at once without setting ProcessStatus; the lookup has
                // already added its own message.
                if (GetRegistrationCodeDetails(oCustomAPI.REGISTRATION_CODE, ref oDataSet) == WrenchEnumerator.ReturnCode.Failure)
                    return oDataResponse;

                // A lookup that returns without rows is reported as Missing rather than Failure.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    oManageWEI.TOKEN = oCustomAPI.TOKEN;
                    oManageWEI.MODE = oCustomAPI.MODE;
                    // The parameter lists are copied only when non-empty, so ManageWEI keeps its
                    // own values for absent or empty lists.
                    if (oCustomAPI.PARAM_NAME != null && oCustomAPI.PARAM_NAME.Count > 0)
                        oManageWEI.PARAM_NAME = oCustomAPI.PARAM_NAME;
                    if (oCustomAPI.PARAM_VALUE != null && oCustomAPI.PARAM_VALUE.Count > 0)
                        oManageWEI.PARAM_VALUE = oCustomAPI.PARAM_VALUE;
                    oManageWEI.CLASS_NAME = oDataSet.Tables[0].Rows[0]["WEI_SRV_CLASS_NAME"].ToString();
                    oManageWEI.METHOD_NAME = oDataSet.Tables[0].Rows[0]["WEI_SRV_METHOD_NAME"].ToString();
                    // Convert.ToInt32 throws on a blank module or config id, which leads to the
                    // catch and the empty response.
                    oManageWEI.MODULE_ID = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["WEI_SRV_MODULE_ID"].ToString());
                    oManageWEI.WEI_CONFIG_ID = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["WEI_CONFIG_ID"].ToString());
                    // Any code other than Failure, NoRecords included, is treated as success and
                    // returns the output response.
                    if (oCWEIManager.ManageWEI(oManageWEI) != WrenchEnumerator.ReturnCode.Failure)
                    {
                        oDataResponse = oManageWEI.OUTPUT_DATA_RESPONSE;
                        moBaton.Messages.ProcessStatus = (int)Shared.CEnumerator.ProcessStatus.Success;
                    }
                    else
                        moBaton.Messages.ProcessStatus = (int)Shared.CEnumerator.ProcessStatus.Failure;
                }
                else
                {
                    moBaton.Messages.ProcessStatus = (int)Shared.CEnumerator.ProcessStatus.Missing;
                    return oDataResponse;
                }
            }
            catch (Exception ex)
            {
                oSubMessages = new List<string>();
                oSubMessages.Add(ex.Message);
                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.API, 1, oSubMessages));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oSubMessages = null;
                oCWEIManager = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Decrypts the key, splits it on ':', and parses the last segment as the registration id.
        /// Query 376 then loads that id's row. Example: decrypted "x:y:42" gives id 42. "x:abc"
        /// parses to nothing, leaving -1, so message 1419 and Failure result. The ref dataset is
        /// assigned only on Success.
        /// </summary>
        private WrenchEnumerator.ReturnCode GetRegistrationCodeDetails(string sRegistrationKey, ref DataSet oDsDecrpt)
        {
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            WrenchEnumerator.ReturnCode oReturnCode = WrenchEnumerator.ReturnCode.Failure;
            List<string> oSubMessages = null;
            Utilities.CCryptography oCCryptography = new Utilities.CCryptography(ref moBaton);
            string sDecrpt = string.Empty;
            List<string> oListKeys = new List<string>();
            int iRegistrationId = -1;
            Utilities.CDBManager oCDBManager = null;
            List<string> oParam = null;
            string sSQL = string.Empty;
            DataSet oDataSetDecrypt = null;
            Utilities.CWEIManager oCWEIManager = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.Entry);
                oCDBManager = new Utilities.CDBManager(ref moBaton);
                oCWEIManager = new Utilities.CWEIManager(ref moBaton);
                // Split always yields at least one element, so for any decrypted string the count
                // test passes and the last segment is used. An exception from decryption ends in
                // the catch with Failure.
                oListKeys = oCCryptography.DecryptString(sRegistrationKey).Split(':').ToList();
                if (oListKeys != null && oListKeys.Count > 0)
                    int.TryParse(oListKeys[oListKeys.Count - 1], out iRegistrationId);
                // Zero or negative ids, including the -1 left when no segment parses, get
                // SCHEDULER message 1419 and Failure.
                if (iRegistrationId > 0)
                {
                    //Check Whether user is activated or not
                    oParam = new List<string>();
                    oDataSetDecrypt = new DataSet();
                    oParam.Add(iRegistrationId.ToString());
                    sSQL = SQLBank.CSQLManager.GetSQL(Shared.CEnumerator.Modules.SCHEDULER, 376, oParam);
                    oDataSetDecrypt = oCDBManager.GetData(sSQL);

                    // A null dataset or an empty first table both report SCHEDULER message 1419
                    // and return Failure without touching oDsDecrpt.
                    if (oDataSetDecrypt == null || (oDataSetDecrypt != null && oDataSetDecrypt.Tables.Count > 0 && oDataSetDecrypt.Tables[0].Rows.Count == 0))
                    {
                        moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.SCHEDULER, 1419));
                        return oReturnCode;
                    }
                    // The caller's reference is replaced only here, so on every other path the
                    // caller's dataset is left as passed in.
                    oDsDecrpt = oDataSetDecrypt;
                    oReturnCode = WrenchEnumerator.ReturnCode.Success;
                }
                else
                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.SCHEDULER, 1419));
            }
            catch (Exception ex)
            {
                oSubMessages = new List<string>();
                oSubMessages.Add(ex.Message);
                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.API, 1, oSubMessages));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oSubMessages = null;
                oCDBManager = null;
                oParam = null;
                // Clearing the local only drops this method's reference; the dataset already
                // handed to the caller through oDsDecrpt is unaffected.
                oDataSetDecrypt = null;
            }
            return oReturnCode;
        }
    }
}
