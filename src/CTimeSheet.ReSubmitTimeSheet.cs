/*
 * Resubmits one or more already-submitted time logs inside a single database transaction.
 * ReSubmitTimeSheet first calls ValidateReSubmitTimeSheet, which runs the column checks in
 * ValidateDataReSubmitTimeSheet and then the permission, configuration and status checks. Each
 * RESUBMIT_DTL row is then cancelled, rewritten through UpdateTimesheet and queued into one submit
 * data set, and SubmitTimeSheet processes that set in a single call after the loop. Approver
 * notification mails are grouped per approver and sent on a background task that is started only
 * after the commit. All three methods here report problems as messages added to the shared
 * moBaton, and they return a ReturnCode instead of letting exceptions escape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Web;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.General;
using static Wrench_Shared.CEnumerator.TimeSheet;
/*
 * @ description    :   Bizlogic for supporting all Time Sheet Activities
 */
namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// Expects oDsInput to carry three tables: INPUT_MAIN, whose first row supplies PROCESS_ID;
        /// RESUBMIT_DTL, with one row per time log; and, optionally, TIME_SHEET_CUSTOM_PROPERTY
        /// rows whose OBJECT_ID equals a TL_ID. Returns Success or Failed, and on Failed the reason
        /// is in moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode ReSubmitTimeSheet(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            // lReturn starts as Failed, so every early return and the catch report failure unless
            // it is overwritten. ltReturn tracks the transaction: Success means a transaction is
            // open and not yet closed, and NoChange means none is open or it was already committed
            // or rolled back. The finally block relies on this.
            CEnumerator.ReturnCode lReturn = CEnumerator.ReturnCode.Failed;
            CEnumerator.ReturnCode ltReturn = CEnumerator.ReturnCode.NoChange;
            List<string> lsRequired = null;
            List<string> lsInput = null;
            int lTLID = -1;
            // lbAutocommit is never changed in this method, so a successful Begin leads to the
            // commit inside the try block rather than the one in finally.
            bool lbAutocommit = true;
            int lWorkflowID = 0;
            DataSet oDsInput1 = new DataSet();
            DataRow lrow;
            DataSet oDsReSubmit;
            DataRow oDr12;
            DataRow oDr14;
            DataRow[] drSubmit;
            List<int> liApprover = null;
            List<int> liTEMP = null;
            MailList oMailList = new MailList();
            MailRequest oMailData = new MailRequest();
            CMail oMail = new CMail(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oDsMailDetails = null;
            int liStartOrder = -1;
            bool isMailReq = false;
            string oValues = string.Empty;
            int timesheetSubmissionMode = 0;
            Task lMailTask = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                // This check runs before the transaction is begun, so an empty request returns
                // without any commit or rollback in finally.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)DataContractMessages.InputEmpty, null, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
                    return ReturnCode.Failed;
                }

                // Validation runs before Begin, so its queries and any rejection happen outside
                // the transaction. ltReturn is still NoChange at this point, so finally does
                // nothing on this path.
                if (ValidateReSubmitTimeSheet(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    lReturn = ReturnCode.Failed;
                    return lReturn;
                }
                oDBManager.GetFieldValue<int>("CONFIG_TIMESHEET", "SUBMISSION_MODE", ref timesheetSubmissionMode, null);
                // From here on, any return with lReturn still Failed makes finally roll back,
                // because ltReturn stays Success until a commit or rollback resets it.
                ltReturn = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                if (ltReturn == ReturnCode.Failed)
                    return ReturnCode.Failed;

                // oDsReSubmit holds the update rows for one time log at a time. oDsInput1 collects
                // every log for the single SubmitTimeSheet call made after the loop.
                oDsReSubmit = new DataSet();
                oDsReSubmit = GetSchemaUpdateTimesheet();

                oDsInput1 = new DataSet();
                oDsInput1 = GetSchemaSubmitTimeSheet();

                // If PROCESS_ID does not parse, TryParse sets lWorkflowID to 0, and that value is
                // stamped on every row built below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out lWorkflowID);

                for (int lstime = 0; lstime < oDsInput.Tables["RESUBMIT_DTL"].Rows.Count; lstime++)
                {
                    // Clearing on each iteration keeps rows from the previous log out of this
                    // log's UpdateTimesheet call.
                    oDsReSubmit.Clear();
                    int.TryParse(oDsInput.Tables["RESUBMIT_DTL"].Rows[lstime]["TL_ID"].ToString(), out lTLID);
                    int.TryParse(oDsInput.Tables["RESUBMIT_DTL"].Rows[lstime]["ORDER_ID"].ToString(), out liStartOrder);
                    // CancelTimesheet is called once, on the first pass, with every TL_ID in the
                    // request joined by commas. For example, logs 10, 11 and 12 give "10,11,12". A
                    // failure there returns Failed and finally rolls back.
                    if (lstime == 0)
                    {
                        // Field<int> requires the TL_ID column to be typed int; otherwise the cast
                        // throws and the catch reports it.
                        oValues = string.Join(",", oDsInput.Tables[CTimeSheetConstants.RESUBMIT_DTL].AsEnumerable().Select(X => X.Field<int>(CTimeSheetConstants.TL_ID)).ToList());
                        if (CancelTimesheet(oValues) == CEnumerator.ReturnCode.Failed)
                        {
                            return lReturn;
                        }
                    }
                    // Three SQL bank statements are built for this log. Each is given its TL_ID,
                    // and the first and third also get the LOV type joined by commas with the
                    // Draft and ReSubmission status codes. ExecuteSQL runs them as one batch, and
                    // any result other than Success rejects the whole request with
                    // EDITABLE_TIMESHEETS_ONLY, which finally then rolls back.
                    lsRequired = new List<string>();
                    lsInput = new List<string>();
                    lsInput.Add(lTLID.ToString());
                    lsInput.Add((int)CEnumerator.GENLOVType.TimeLogStatus + "," + (int)CEnumerator.GENLOVLOVs.TimeLogStatus.Draft + "," + (int)CEnumerator.GENLOVLOVs.TimeLogStatus.ReSubmission);
                    lsRequired.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimesheetSQLBank.ValidateTimesheetCancel, lsInput));
                    lsInput = new List<string>();
                    lsInput.Add(lTLID.ToString());
                    lsRequired.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimesheetSQLBank.CancelTimesheetDtl, lsInput));
                    lsInput = new List<string>();
                    lsInput.Add(lTLID.ToString());
                    lsInput.Add((int)CEnumerator.GENLOVType.TimeLogStatus + "," + (int)CEnumerator.GENLOVLOVs.TimeLogStatus.Draft + "," + (int)CEnumerator.GENLOVLOVs.TimeLogStatus.ReSubmission);
                    lsRequired.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimesheetSQLBank.CancelTimesheetHeader, lsInput));
                    if (oDBManager.ExecuteSQL(lsRequired) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.TimeSheetMessages.EDITABLE_TIMESHEETS_ONLY, null, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
                        return ReturnCode.Failed;
                    }
                    // The new INPUT_MAIN row copies the request row column by column, except
                    // PROCESS_ID, which comes from INPUT_MAIN. Every listed column must exist both
                    // in the request's RESUBMIT_DTL and in the update schema, or the indexer
                    // throws and the catch reports it.
                    lrow = oDsInput.Tables["RESUBMIT_DTL"].Rows[lstime];
                    DataRow lDRNewRow1 = oDsReSubmit.Tables["INPUT_MAIN"].NewRow();
                    lDRNewRow1["PROCESS_ID"] = lWorkflowID;
                    lDRNewRow1["TL_ID"] = lrow["TL_ID"];
                    lDRNewRow1["TL_DATE"] = lrow["TL_DATE"];
                    lDRNewRow1["ACTIVITY_ID"] = lrow["ACTIVITY_ID"];
                    lDRNewRow1["ORDER_ID"] = lrow["ORDER_ID"];
                    lDRNewRow1["DISCIPLINE_CODE"] = lrow["DISCIPLINE_CODE"];
                    lDRNewRow1["SUB_ACTIVITY_ID"] = lrow["SUB_ACTIVITY_ID"];
                    lDRNewRow1["REMARKS"] = lrow["REMARKS"];
                    lDRNewRow1["START_TIME"] = lrow["START_TIME"];
                    lDRNewRow1["END_TIME"] = lrow["END_TIME"];
                    lDRNewRow1["DURATION"] = lrow["DURATION"];
                    lDRNewRow1["TASK_ID"] = lrow["TASK_ID"];
                    lDRNewRow1["IDOC_ID"] = lrow["IDOC_ID"];
                    lDRNewRow1["COMPLETION_PERCENT"] = lrow["COMPLETION_PERCENT"];
                    lDRNewRow1["TIME_ZONE_ID"] = lrow["TIME_ZONE_ID"];
                    lDRNewRow1["BILLABLE"] = lrow["BILLABLE"];
                    lDRNewRow1["IS_OVERTIME"] = lrow["IS_OVERTIME"];
                    lDRNewRow1["IS_BOOKING"] = lrow["IS_BOOKING"];
                    lDRNewRow1["TASK_GENO_KEY"] = lrow["TASK_GENO_KEY"];
                    lDRNewRow1["SYSTEM_ID"] = lrow["SYSTEM_ID"];
                    lDRNewRow1["DOC_INT_REV_NO"] = lrow["DOC_INT_REV_NO"];
                    lDRNewRow1["SUB_ACTIVITY"] = lrow["SUB_ACTIVITY"];
                    lDRNewRow1["GROUP_ID"] = lrow["GROUP_ID"];
                    lDRNewRow1["GROUP_CODE"] = lrow["GROUP_CODE"];
                    lDRNewRow1["BOOKING_CODE_ID"] = lrow["BOOKING_CODE_ID"];
                    oDsReSubmit.Tables["INPUT_MAIN"].Rows.Add(lDRNewRow1);

                    // Custom properties are matched with filter text such as "OBJECT_ID=57" for
                    // log 57. If the TIME_SHEET_CUSTOM_PROPERTY table is missing or has no
                    // matching rows, no properties are added.
                    if (oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Select("OBJECT_ID=" + lTLID).Length != 0)
                    {
                        drSubmit = oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Select("OBJECT_ID=" + lTLID);
                        for (Int32 liCount = 0; liCount < drSubmit.Length; liCount++)
                        {
                            oDr12 = oDsReSubmit.Tables["TIME_SHEET_CUSTOM_PROPERTY"].NewRow();
                            oDr12["PROCESS_ID"] = lWorkflowID;
                            oDr12["OBJECT_ID"] = drSubmit[liCount]["OBJECT_ID"];
                            oDr12["OBJECT_TYPE"] = drSubmit[liCount]["OBJECT_TYPE"];
                            oDr12["CHAR_FIELD"] = drSubmit[liCount]["CHAR_FIELD"];
                            oDr12["CHAR_VALUE"] = drSubmit[liCount]["CHAR_VALUE"];
                            oDr12["LOV_ID"] = drSubmit[liCount]["LOV_ID"];
                            oDsReSubmit.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Rows.Add(oDr12);
                        }
                    }

                    // AcceptChanges marks the rows just built as Unchanged before they are handed
                    // to UpdateTimesheet.
                    oDsReSubmit.AcceptChanges();
                    // A failure here returns lReturn, which is still Failed, so finally rolls back
                    // every log already cancelled or updated in earlier iterations.
                    if (UpdateTimesheet(oDsReSubmit) == CEnumerator.ReturnCode.Failed)
                    {
                        return lReturn;
                    }

                    // Mail trigger for notifying the approver when any field of the time log has changed
                    lsRequired = new List<string>();
                    // The audit query receives the login name, this log's ORDER_ID and its TL_ID,
                    // and any returned row sets isMailReq. isMailReq is never reset inside the
                    // loop, so once one log sets it, it stays true for all later logs.
                    lsInput = new List<string>();
                    lsInput.Add(moBaton.msLoginName);
                    lsInput.Add(liStartOrder.ToString());
                    lsInput.Add(lTLID.ToString());
                    lsRequired.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimesheetSQLBank.AuditTimeSheetMailTrigger, lsInput));
                    DataSet oDsIsEdit = oDBManager.GetData(lsRequired, false);
                    if (oDsIsEdit != null && oDsIsEdit.Tables.Count > 0 && oDsIsEdit.Tables[0].Rows.Count > 0)
                    {
                        isMailReq = true;
                    }
                    // The two flag columns are added to the submit schema only once.
                    // IS_FROM_RESUBMIT is added without a type, so it gets the DataColumn default
                    // of string and holds "1".
                    if (!oDsInput1.Tables["INPUT_MAIN"].Columns.Contains("IS_MAIL_REQUIRED"))
                    {
                        oDsInput1.Tables["INPUT_MAIN"].Columns.Add("IS_MAIL_REQUIRED", typeof(bool));
                    }
                    if (!oDsInput1.Tables["INPUT_MAIN"].Columns.Contains("IS_FROM_RESUBMIT"))
                    {
                        oDsInput1.Tables["INPUT_MAIN"].Columns.Add("IS_FROM_RESUBMIT");
                    }
                    // Only the first pass creates the single INPUT_MAIN row. Later passes reuse it
                    // and only overwrite IS_MAIL_REQUIRED, so the value submitted is the one left
                    // after the last log.
                    if (oDsInput1.Tables["INPUT_MAIN"].Rows.Count == 0)
                    {
                        lrow = oDsInput1.Tables["INPUT_MAIN"].NewRow();
                        lrow["PROCESS_ID"] = lWorkflowID;
                        lrow["IS_MAIL_REQUIRED"] = isMailReq;
                        lrow["IS_FROM_RESUBMIT"] = "1";
                        oDsInput1.Tables["INPUT_MAIN"].Rows.Add(lrow);
                    }
                    oDsInput1.Tables["INPUT_MAIN"].Rows[0]["IS_MAIL_REQUIRED"] = isMailReq;
                    // Each log adds one SUBMIT_DTL row, so after the loop SubmitTimeSheet receives
                    // one row per RESUBMIT_DTL entry, in request order.
                    oDr14 = oDsInput1.Tables["SUBMIT_DTL"].NewRow();
                    oDr14["PROCESS_ID"] = lWorkflowID;
                    oDr14["TL_ID"] = lTLID;
                    oDsInput1.Tables["SUBMIT_DTL"].Rows.Add(oDr14);
                    oDsInput1.AcceptChanges();
                }
                // All logs are submitted together inside the same transaction, so a failure here
                // rolls back every cancel and update made in the loop.
                if (SubmitTimeSheet(oDsInput1) == CEnumerator.ReturnCode.Failed)
                {
                    return lReturn;
                }

                #region Mail Trigger
                lsRequired = new List<string>();
                lsInput = new List<string>();
                DataSet oDsMailTrigger = new DataSet();
                // Approver details are fetched for all requested logs at once, using the same
                // comma-joined TL_ID list as the cancel step.
                lsInput.Add(string.Join(",", oDsInput.Tables[CTimeSheetConstants.RESUBMIT_DTL].AsEnumerable().Select(X => X.Field<int>(CTimeSheetConstants.TL_ID)).ToList()));
                lsRequired.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimesheetSQLBank.GetTimesheetApproversDetails, lsInput));
                oDsMailTrigger = oDBManager.GetData(lsRequired, false);
                if (oDsMailTrigger != null && oDsMailTrigger.Tables.Count > 0 && oDsMailTrigger.Tables[0].Rows.Count > 0)
                {
                    liApprover = new List<int>();
                    // Approver ids are deduplicated, keeping the order of first appearance. For
                    // each approver, the distinct TL_IDs (read as long and narrowed to int) form
                    // one mail entry. Example: rows (approver 5, log 10), (5, 11) and (7, 10) give
                    // two entries, approver 5 with logs [10, 11] and approver 7 with [10].
                    liApprover = oDsMailTrigger.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<int>("APPROVER_USER_ID"))).Distinct().ToList();
                    // From here lTLID is reused as a running counter for each mail entry's
                    // PROCESS_ID, so the two entries in the example above get 1 and 2. The counter
                    // advances only when an entry is added.
                    lTLID = 1;
                    oMailData.mailList = new List<MailList>();
                    for (int lSnippingCount = 0; lSnippingCount < liApprover.Count; lSnippingCount++)
                    {
                        liTEMP = new List<int>();
                        liTEMP = oDsMailTrigger.Tables[0].AsEnumerable().Where(row => row.Field<int>("APPROVER_USER_ID") == liApprover[lSnippingCount]).Select(row => Convert.ToInt32(row.Field<long>("TL_ID"))).Distinct().ToList();
                        if (liTEMP.Count() > 0)
                        {
                            oMailList = new MailList();
                            oMailList.PROCESS_ID = lTLID;
                            oMailList.mailHeader = new MailHeader();
                            oMailList.mailHeader.OBJECT_ID = liTEMP;
                            oMailList.mailHeader.OPERATION_ID = 138;
                            oMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.TimeSheet.TimesheetSubOperations.PENDINGMAIL;
                            oMailList.mailHeader.EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExternalMailTypes.IntraMails;
                            oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.SendMode.SELFINIT;
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            // Each entry addresses exactly one approver, as a TO recipient.
                            oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = liApprover[lSnippingCount], MAIL_MODE = (int)CEnumerator.Mail.MailTypes.TO });
                            oMailData.mailList.Add(oMailList);
                            lTLID = lTLID + 1;
                        }

                    }
                }
                // Mail is framed only when at least one entry was built. When the approver query
                // returned no rows, nothing is framed or sent.
                if (oMailData != null && oMailData.mailList != null && oMailData.mailList.Count > 0)
                {
                    oDsMailDetails = new DataSet();
                    // FrameMailStructure fills oDsMailDetails by reference. If its first table is
                    // empty, no send task is created.
                    oMail.FrameMailStructure(oMailData, ref oDsMailDetails);
                    if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {
                        CUtility lUtility = new CUtility(ref moBaton);
                        // The background CMail is built on the baton returned by CopyBaton instead
                        // of on moBaton. oDsMailDetails is captured by the lambda for the later
                        // send.
                        CBaton lbaton = lUtility.CopyBaton(moBaton);
                        var oMailThread = new CMail(ref lbaton);
                        // The task is created here but started only after the commit below
                        // succeeds. It is not awaited.
                        lMailTask = new Task(() =>
                        {
                            oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.MailSendReceive, ref oDsMailDetails, true, true);
                        });
                    }
                }
                #endregion
                // After a successful Begin, the transaction is committed here. If Begin returned
                // NoChange, the work is treated as done without a commit. A commit failure is
                // logged and returns Failed; ltReturn is already NoChange, so finally neither
                // commits nor rolls back.
                if (ltReturn == ReturnCode.Success && lbAutocommit)
                {
                    ltReturn = ReturnCode.NoChange;
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : " + "ReSubmit TimeSheet" + "\t" + " Transaction Commit Failed");
                        return ReturnCode.Failed;
                    }

                    lReturn = ReturnCode.Success;
                }
                else if (ltReturn == ReturnCode.NoChange)
                {
                    lReturn = ReturnCode.Success;
                }
                // The mail task is started only after the commit path has finished, so no mail
                // goes out when an earlier step failed and returned. The task runs unawaited, and
                // the method returns without waiting for it.
                if (lMailTask != null)
                {
                    // The faulted-only continuation reads t.Exception, which marks the task's
                    // exception as observed; the error itself is discarded.
                    lMailTask.ContinueWith(t => { var lEx = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
                    lMailTask.Start();
                }

                lReturn = ReturnCode.Success;
                return lReturn;
            }
            #region catch & finally
            catch (System.Exception ex)
            {
                // Any exception, including those from the column copying or field casts, becomes a
                // CatchMessage that carries the exception text. When lReturn is still Failed,
                // finally rolls back an open transaction.
                lsInput = new List<string>();
                lsInput.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)DataContractMessages.CatchMessage, lsInput, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
                return lReturn;
            }
            finally
            {

                // finally closes any transaction that is still open. ltReturn is Success only
                // while the transaction begun above has not been committed or rolled back. On
                // success it commits, otherwise it rolls back, and each branch first sets ltReturn
                // to NoChange so the same transaction is never closed twice.
                if (lReturn == ReturnCode.Success)
                {
                    if (ltReturn == ReturnCode.Success)
                    {
                        ltReturn = ReturnCode.NoChange;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "ReSubmit TimeSheet" + "\t" + " Transaction Commit Failed");
                            lReturn = ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    if (ltReturn == ReturnCode.Success)
                    {
                        ltReturn = ReturnCode.NoChange;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "ReSubmit TimeSheet" + "\t" + " Transaction Rollback Failed");
                            lReturn = ReturnCode.Failed;
                        }
                    }
                }

                // The end-of-method diagnostic runs on every exit, including early returns made
                // before the transaction was begun.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oDBManager = null;
                lsRequired = null;
                lsInput = null;
                oDsInput1 = null;
                oDsReSubmit = null;
                oDr14 = null;
                lsRequired = null;
                #endregion
            }


        }

        /// <summary>
        /// Column-level check of the request. INPUT_MAIN must have PROCESS_ID as its mandatory
        /// field and key. RESUBMIT_DTL must have every listed mandatory field, with PROCESS_ID plus
        /// TL_ID as its key. Returns Success only when both tables pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataReSubmitTimeSheet(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lReturn = CEnumerator.ReturnCode.Failed;
            string lsTableName = string.Empty;
            string lspKeys = string.Empty;
            string lsMandatoryFields = string.Empty;

            List<CMessage> lstblMessage = null;
            List<string> lsInput = null;

            bool lb1 = false;
            bool lb2 = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)DataContractMessages.InputEmpty, null, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
                    return lReturn;
                }
                CTools oTools = new CTools(ref moBaton);
                lstblMessage = new List<CMessage>();
                lsTableName = "INPUT_MAIN";
                lsMandatoryFields = "PROCESS_ID";
                lspKeys = "PROCESS_ID";

                lb1 = oTools.ValidateInputDataTable(CEnumerator.Modules.TimeSheet, ref lstblMessage, ref oDsInput, lsTableName, lsMandatoryFields, lspKeys);
                lsTableName = "RESUBMIT_DTL";
                lsMandatoryFields = "PROCESS_ID,TL_ID,TL_DATE,ACTIVITY_ID,ORDER_ID,DISCIPLINE_CODE,SUB_ACTIVITY_ID,REMARKS,START_TIME,END_TIME,DURATION,TASK_ID,IDOC_ID,COMPLETION_PERCENT,TIME_ZONE_ID,BILLABLE,IS_BOOKING,IS_OVERTIME,TASK_GENO_KEY,SYSTEM_ID,DOC_INT_REV_NO,SUB_ACTIVITY,GROUP_ID,GROUP_CODE,BOOKING_CODE_ID";
                lspKeys = "PROCESS_ID,TL_ID";
                // Both tables are validated even when the first one fails, so one call collects
                // the messages for both into lstblMessage.
                lb2 = oTools.ValidateInputDataTable(CEnumerator.Modules.TimeSheet, ref lstblMessage, ref oDsInput, lsTableName, lsMandatoryFields, lspKeys);
                if (lb1)
                {
                    if (lb2)
                    {
                        lReturn = ReturnCode.Success;
                    }
                }

            }
            catch (System.Exception ex)
            {
                lsInput = new List<string>();
                lsInput.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)DataContractMessages.CatchMessage, lsInput, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
            }
            finally
            {
                // Collected validation messages reach moBaton here on both success and failure.
                // After the early return for empty input, lstblMessage is still null and nothing
                // is added.
                if (lstblMessage != null && lstblMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(lstblMessage);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                lstblMessage = null;
                lsInput = null;
            }
            return lReturn;
        }

        /// <summary>
        /// Request-level gate for resubmission, applied after the column checks. Callers without
        /// the VIEW_ADMIN_SERVICES right need a nonzero ALLOW_EDITING_SUBMITTED_TIMELOGS setting.
        /// In addition, no requested log may be returned by the ValidateSubmittedTimeSheets query.
        /// Returns Failed, with a message in moBaton, for the first rule broken.
        /// </summary>
        private CEnumerator.ReturnCode ValidateReSubmitTimeSheet(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode lReturn = CEnumerator.ReturnCode.Failed;
            DataSet par_oDsDBResult = null;

            string lsSQL = string.Empty;

            List<string> lsRequired = null;
            List<string> lsInput = null;
            int timesheetEditConfig = 0;

            bool isAdmin = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                oDBManager = new CDBManager(ref moBaton);
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)DataContractMessages.InputEmpty, null, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
                    return lReturn;
                }

                if (ValidateDataReSubmitTimeSheet(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    lReturn = CEnumerator.ReturnCode.Failed;
                    return lReturn;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Admin status comes from the security check. For a non-admin, the most recent
                // baton message is removed; the caller is not rejected here but goes on to the
                // configuration check below.
                if (oSecurity.CheckSecurity<CEnumerator.TimeSheet.Security>(CEnumerator.Objects.Timesheet, (int)CEnumerator.Objects.Timesheet, CEnumerator.TimeSheet.Security.VIEW_ADMIN_SERVICES, moBaton.msLoginName) == CEnumerator.SecurityAccess.Allowed)
                {
                    isAdmin = true;
                }
                else
                {
                    if (moBaton.Messages != null && moBaton.Messages.Count > 0)
                    {
                        moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                    }
                }

                if (!isAdmin)
                {
                    // If the setting is zero, or stays at its initial 0 because GetFieldValue does
                    // not assign it, non-admins are refused with SubmittedTimesheetEditDisabled.
                    oDBManager.GetFieldValue<int>("CONFIG_TIMESHEET", "ALLOW_EDITING_SUBMITTED_TIMELOGS", ref timesheetEditConfig, null);
                    if (timesheetEditConfig == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.TimeSheetMessages.SubmittedTimesheetEditDisabled, null, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
                        return lReturn;
                    }
                }
                lsRequired = new List<string>();
                par_oDsDBResult = new DataSet();
                lsInput = new List<string>();
                // The query inputs are the comma-joined TL_IDs, for example "10,11", and the LOV
                // type followed by the Draft and ReSubmission codes. This is the same status list
                // the cancel statements use.
                lsInput.Add(string.Join(",", oDsInput.Tables[CTimeSheetConstants.RESUBMIT_DTL].AsEnumerable().Select(X => X.Field<int>(CTimeSheetConstants.TL_ID)).ToList()));
                lsInput.Add(((int)CEnumerator.GENLOVType.TimeLogStatus) + "," + ((int)CEnumerator.GENLOVLOVs.TimeLogStatus.Draft) + "," + ((int)CEnumerator.GENLOVLOVs.TimeLogStatus.ReSubmission));
                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimesheetSQLBank.ValidateSubmittedTimeSheets, lsInput);
                par_oDsDBResult = oDBManager.GetData(lsSQL, false);
                // A null result, or one with no tables, is reported as NoRecordMessage. Any row in
                // the first table means at least one requested log is refused with
                // EDITABLE_TIMESHEETS_ONLY. Only an empty first table lets the request pass.
                if (par_oDsDBResult == null || par_oDsDBResult.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)DataContractMessages.NoRecordMessage, null, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
                    return lReturn;
                }
                if (par_oDsDBResult.Tables[0].Rows.Count > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheet.TimeSheetMessages.EDITABLE_TIMESHEETS_ONLY, null, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
                    return lReturn;
                }

                lReturn = ReturnCode.Success;
                return lReturn;
            }
            #region Catch & Finally
            catch (System.Exception ex)
            {
                lsInput = new List<string>();
                lsInput.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)DataContractMessages.CatchMessage, lsInput, (int)CMsgManager.MsgCategory.Input), "", -1, -1);
                return lReturn;
            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oDBManager = null;
                lsRequired = null;
                lsInput = null;
                par_oDsDBResult = null;
            }
            #endregion
        }
    }
}
