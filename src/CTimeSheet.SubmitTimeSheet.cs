/*
 * Submits a batch of timesheet rows inside one database transaction, then queues notification mail
 * to the users tied to those rows. SubmitTimeSheet validates the input and reads the configured
 * approval mode. For each SUBMIT_DTL row it writes a new status. It either approves the row
 * directly and updates the linked task's actual duration, or marks it submitted or in formal
 * sign-off and logs the operation. After a successful commit, and only when the input flag allows
 * it, it queries business roles for the submitted rows, groups them into mail lists and starts
 * sending on a background task. The finally block closes any transaction still open, committing or
 * rolling back according to the result code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Radar = Wrench_Shared;

namespace PelvaNix
{
    public partial class CTimeSheet : CObject
    {
        /// <summary>
        /// Returns OK when every row was updated and no step failed, and GeneralError otherwise;
        /// failures add a functional message to moBaton.Messages. Reads tables INPUT_MAIN and
        /// SUBMIT_DTL; SUBMIT_DTL needs TL_ID and STATUS columns, and REMARKS is read in the
        /// non-approval modes.
        /// </summary>
        public ReturnCode SubmitTimeSheet(DataSet oDsInput)
        {

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            bool bValid = true;
            CMail oCMail = null;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            // Starts as GeneralError, so an early return or an exception leaves the method failing
            // unless a later step sets OK.
            ReturnCode oRC = ReturnCode.GeneralError;
            // Holds the result of Begin; the code treats OK as an open transaction and resets this
            // to Transaction after a commit or rollback, so the finally block does not close it a
            // second time.
            ReturnCode oTransactionRC = ReturnCode.Transaction;
            DataSet rdsTemp = null;
            DataSet oDsMailDetails = null;
            int iTlId = 0;
            string sStatus = string.Empty;
            List<string> lsParms = null;
            List<string> lsErrorDetails = null;
            List<string> liSql = null;
            // Stays -1 until read from CONFIG_TIMESHEET; the values 2 and 3 select direct approval
            // at every decision point in the loop.
            int iApprovalMode = -1;
            int iInputStatus = -1;
            // Only set in the non-approval branch; in modes 2 and 3 it stays -1, and that -1 is
            // what the business-roles query receives.
            int nTimeSheetStatus = -1;
            int iOperationId = 0;
            DataSet dsOrderIds = null;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            List<int> liOrderIds = null;
            DataRow[] drOrderId = null;
            // Counter for mail list PROCESS_ID values; it is incremented once before the first
            // list, so numbering starts at 1.
            int iProcessId = 0;
            DataSet dsTransactionHistory = new DataSet();
            List<long> liTlId = null;
            List<string> lsDisplCode = null;
            DataSet dsJobAssignment = null;
            DataSet dsInput = null;
            int iTaskId = -1;
            decimal dActualDuration = 0;
            CWorkBreakdownStructure obWbs = new CWorkBreakdownStructure(ref moBaton);
            DataRow oDr = null;
            // Defaults to true, so mail is sent unless INPUT_MAIN carries IS_MAIL_REQUIRED with
            // false in its first row.
            bool bSkipEditSecurity = true;


            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // A null set, or one with no tables, fails at once with a functional message; the
                // finally block still runs and logs the diagnostic exit.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TimeSheet, (int)Messages.TIMESHEET_EP_SIGNOFF_INPUT_EMPTY), "", -1, -1, "", 1, null, MessageType.Functional, null, ReturnCode.GeneralError);
                    return ReturnCode.GeneralError;
                }
                // Validation failure returns before any transaction is started, so the finally
                // block has nothing to roll back.
                if (ValidateSubmitTimeSheet(oDsInput) == ReturnCode.GeneralError)
                {
                    oRC = ReturnCode.GeneralError;
                    return oRC;
                }

                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_MAIL_REQUIRED"))
                {
                    // Only the first INPUT_MAIN row is read; the cast needs a boolean value, and
                    // DBNull or any other type throws InvalidCastException, which lands in the
                    // catch.
                    bSkipEditSecurity = (bool)oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_MAIL_REQUIRED"];
                }


                oDBManager.GetFieldValue("CONFIG_TIMESHEET", "SUBMIT_APPROVE_MODE", ref iApprovalMode);

                // All per-row updates below share this transaction, so a failure in one row lets
                // finally roll back the earlier rows of the same batch.
                oTransactionRC = oDBManager.DBTransaction(DBManager.DBTransactionCode.Begin);

                if (oTransactionRC == ReturnCode.GeneralError)
                {

                    // Returning here leaves oRC as GeneralError and oTransactionRC not OK, so the
                    // finally block neither commits nor rolls back.
                    return ReturnCode.GeneralError;
                }


                for (int iSubmitCount = 0; iSubmitCount < oDsInput.Tables["SUBMIT_DTL"].Rows.Count; iSubmitCount++)
                {
                    // TryParse stores 0 on failure, so a blank TL_ID becomes 0. A non-numeric
                    // STATUS also becomes 0, which takes the plain Submitted branch rather than
                    // the resubmission one.
                    int.TryParse(oDsInput.Tables["SUBMIT_DTL"].Rows[iSubmitCount]["TL_ID"].ToString(), out iTlId);
                    int.TryParse(oDsInput.Tables["SUBMIT_DTL"].Rows[iSubmitCount]["STATUS"].ToString(), out iInputStatus);

                    sStatus = string.Empty;
                    // A fresh parameter set for each row keeps the previous row's columns out of
                    // this row's SET clause.
                    rdsTemp = new DataSet();



                    // In modes 2 and 3 the input STATUS is ignored. The row goes straight to
                    // Approved, with the login name as approver and the current time, to the
                    // minute, as both the submitted and the approved time.
                    if (iApprovalMode == 2 || iApprovalMode == 3)
                    {
                        sStatus = string.Empty;

                        CSQLManager.MakeParm(ref rdsTemp, "STATUS", DBManager.DataTypes.Integer, ((int)TimeSheet.Status.Approved).ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref rdsTemp, "SUBMITTED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Minute, true), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref rdsTemp, "APPROVED_BY", DBManager.DataTypes.Text, moBaton.msLoginName, DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref rdsTemp, "APPROVED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Minute, true), DBManager.DBOperators.Equal);
                    }
                    else
                    {
                        // Input status 1 or 4 moves the row to formal sign-off without touching
                        // SUBMITTED_ON; any other value, including -1, marks it submitted now.
                        if (iInputStatus == 1 || iInputStatus == 4)
                        {
                            CSQLManager.MakeParm(ref rdsTemp, "STATUS", DBManager.DataTypes.Integer, ((int)TimeSheet.Status.FormalSignOff).ToString(), DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref rdsTemp, "STATUS", DBManager.DataTypes.Integer, ((int)TimeSheet.Status.Submitted).ToString(), DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref rdsTemp, "SUBMITTED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Minute, true), DBManager.DBOperators.Equal);
                        }
                        // -1 marks a resubmission. The value is the SQL expression
                        // ISNULL(RESUBMISSION, 0) + 1 on the existing column rather than a
                        // literal, e.g. NULL becomes 1 and 2 becomes 3.
                        if (iInputStatus == -1)
                        {
                            CSQLManager.MakeParm(ref rdsTemp, "RESUBMISSION", DBManager.DataTypes.Integer, "ISNULL(RESUBMISSION, 0) + 1", DBManager.DBOperators.Equal);
                        }
                    }

                    liSql = new List<string>();
                    // Turns the collected parameters into a SET fragment using the client time
                    // zone; the fragment and the TL id fill the two placeholders of the status
                    // update SQL.
                    sStatus = CSQLManager.GetSetStatement(moBaton.clientTimeZone, rdsTemp);

                    lsParms = new List<string>();
                    lsParms.Add(sStatus);
                    lsParms.Add(iTlId.ToString());
                    liSql.Add(CSQLManager.GetSQL(Modules.TimeSheet, (int)CSQLBank.TimeSheetSQL.EP_TIMESHEET_UPDATE_STATUS, lsParms));

                    // Approval modes add a second statement for the same TL id, and both
                    // statements run together in one ExecuteSQL call.
                    if (iApprovalMode == 2 || iApprovalMode == 3)
                    {
                        lsParms = new List<string>();
                        lsParms.Add(iTlId.ToString());
                        liSql.Add(CSQLManager.GetSQL(Modules.TimeSheet, (int)CSQLBank.TimeSheetSQL.EP_TIMESHEET_UPDATE_TIME_SHEET_STATUS, lsParms));

                    }

                    if (liSql.Count > 0)
                    {
                        // A failed update adds a submission-failed message, marks the batch
                        // invalid and stops before later rows; finally then rolls back the open
                        // transaction.
                        if (oDBManager.ExecuteSQL(liSql) != ReturnCode.OK)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TimeSheetServices, (int)Messages.EP_TIMESHEET_SUBMISSION_FAILED), "", -1, -1, "", 1, null, MessageType.Functional, null, ReturnCode.GeneralError);
                            bValid = false;
                            break;
                        }
                        if (iApprovalMode == 2 || iApprovalMode == 3)
                        {
                            lsParms = new List<string>();
                            dsOrderIds = new DataSet();
                            lsParms.Add(iTlId.ToString());

                            // Only the first returned row is used: its TASK_ID picks the task to
                            // edit, and its DURATION is written as that task's ACTUAL_DURATION.
                            dsOrderIds = oDBManager.GetData(CSQLManager.GetSQL(Modules.TimeSheet, (int)CSQLBank.TimeSheetSQL.EP_TIMESHEET_GET_ORDER_ID, lsParms), false);

                            if (dsOrderIds != null && dsOrderIds.Tables.Count > 0 && dsOrderIds.Tables[0].Rows.Count > 0)
                            {

                                dsInput = new DataSet();
                                obWbs.GetInputSchemaManageTask(Task.Operations.Edit, ref dsInput);
                                // Columns.Add throws DuplicateNameException on an existing name,
                                // so the schema from GetInputSchemaManageTask must not already
                                // contain SKIP_EDIT_SECURITY.
                                dsInput.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                int.TryParse(dsOrderIds.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                                decimal.TryParse(dsOrderIds.Tables[0].Rows[0]["DURATION"].ToString(), out dActualDuration);
                                // A missing or non-positive TASK_ID adds no rows, and the
                                // row-count check below then skips ManageTask for this TL id.
                                // Otherwise both the main row and the detail row carry PROCESS_ID
                                // 1.
                                if (iTaskId > 0)
                                {
                                    oDr = dsInput.Tables["INPUT_MAIN"].NewRow();
                                    oDr["PROCESS_ID"] = 1;
                                    oDr["TASK_ID"] = iTaskId;
                                    oDr["SKIP_EDIT_SECURITY"] = 1;
                                    dsInput.Tables["INPUT_MAIN"].Rows.Add(oDr);
                                    oDr = dsInput.Tables["INPUT_TASK_DETAILS"].NewRow();
                                    oDr["PROCESS_ID"] = 1;
                                    oDr["ACTUAL_DURATION"] = dActualDuration;
                                    dsInput.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDr);
                                }

                                if (dsInput != null && dsInput.Tables.Count > 0 && dsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                                {
                                    // A failed task edit marks the batch invalid but does not
                                    // break, so later rows are still processed before the
                                    // rollback.
                                    if (obWbs.ManageTask(ref dsInput, Task.Operations.Edit) != ReturnCode.OK)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, (int)Messages.EP_ORDER_INPUT_EMPTY), "", -1, -1, "", 1, null, MessageType.Functional, null, ReturnCode.GeneralError);
                                        bValid = false;
                                    }
                                }
                            }
                        }

                        // Only the non-approval modes log the operation, using the row's REMARKS;
                        // a failed log marks the batch invalid and stops the loop.
                        if (iApprovalMode != 2 && iApprovalMode != 3)
                        {

                            if (iInputStatus == 1 || iInputStatus == 4)
                            {
                                if (LogOperation(TimeSheet.Status.FormalSignOff, iTlId, oDsInput.Tables["SUBMIT_DTL"].Rows[iSubmitCount]["REMARKS"].ToString()) != ReturnCode.OK)
                                {
                                    bValid = false;
                                    break;
                                }
                                // Overwritten on every row, so with mixed input statuses the mail
                                // query receives only the status of the last row processed.
                                nTimeSheetStatus = (int)TimeSheet.Status.FormalSignOff;
                            }
                            else
                            {
                                if (LogOperation(TimeSheet.Status.Submitted, iTlId, oDsInput.Tables["SUBMIT_DTL"].Rows[iSubmitCount]["REMARKS"].ToString()) != ReturnCode.OK)
                                {
                                    bValid = false;
                                    break;
                                }
                                nTimeSheetStatus = (int)TimeSheet.Status.Submitted;
                            }
                        }
                    }
                }




                // Commits here, before any mail work, when every row succeeded. Resetting
                // oTransactionRC first keeps finally from acting again; a failed commit is logged
                // and returns GeneralError, and finally then skips both commit and rollback.
                if (oTransactionRC == ReturnCode.OK && bValid == true)
                {
                    oTransactionRC = ReturnCode.Transaction;

                    if (oDBManager.DBTransaction(DBManager.DBTransactionCode.Commit) != ReturnCode.OK)
                    {
                        oTools.TransactionErrorLogger("Method Name : submit TimeSheet" + "\t" + " Transaction Commit Failed");
                        return ReturnCode.GeneralError;
                    }
                    oRC = ReturnCode.OK;
                }
                else if (bValid == false)
                {
                    oRC = ReturnCode.GeneralError;
                }

                else if (oTransactionRC == ReturnCode.Transaction)
                {
                    oRC = ReturnCode.OK;
                }

                // Mail is only attempted after a valid batch; the result is set to OK whether or
                // not any mail list is built or sent.
                if (bValid)
                {
                    if (bSkipEditSecurity)
                    {
                        oCMail = new CMail(ref moBaton);
                        // A value of 1 for IS_DISCIPLINE_BASED_APPROVER splits each group further
                        // by DISCIPLINE_CODE, giving one mail list per order and discipline.
                        oDBManager.GetFieldValue("CONFIG_TIMESHEET", "IS_DISCIPLINE_BASED_APPROVER", ref iOperationId);
                        lsParms = new List<string>();
                        // Field<int> needs SUBMIT_DTL.TL_ID to be typed Int32, or it throws. The
                        // ids are joined into text such as 10,11,12 for the query's first
                        // placeholder.
                        lsParms.Add(string.Join(",", oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Select(c => c.Field<int>("TL_ID")).ToList()));
                        lsParms.Add(nTimeSheetStatus.ToString());
                        lsParms.Add(iOperationId.ToString());

                        liSql = new List<string>();

                        liSql.Add(CSQLManager.GetSQL(Modules.TimeSheet, (int)CSQLBank.TimeSheetSQL.EP_TIMESHEET_BUSINESS_ROLES, lsParms));



                        dsTransactionHistory = new DataSet();
                        dsTransactionHistory = oDBManager.GetData(liSql, false);

                        if (dsTransactionHistory != null && dsTransactionHistory.Tables.Count > 0 && dsTransactionHistory.Tables[0].Rows.Count > 0)
                        {
                            liOrderIds = new List<int>();
                            // Distinct order ids that are neither null nor zero; rows without an
                            // order are handled after this loop.
                            liOrderIds = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => c.Field<int?>("ORDER_ID") != null && c.Field<int?>("ORDER_ID") != 0).Select(c => c.Field<int>("ORDER_ID")).Distinct().ToList();
                            iProcessId++;
                            oMailRequest = new MailRequest();
                            oMailRequest.mailList = new List<MailList>();
                            oDsMailDetails = new DataSet();

                            // Example: for rows (order 7, discipline A, TL 10), (order 7,
                            // discipline B, TL 11) and (no order, TL 12), discipline mode builds
                            // list 1 for TL 10, list 2 for TL 11 and list 3 for TL 12. Without it,
                            // list 1 holds TL 10 and 11 and list 2 holds TL 12.
                            for (int i = 0; i < liOrderIds.Count; i++)
                            {
                                // DataTable.Select with a filter such as ORDER_ID = 7; the match
                                // only confirms that the order has rows before grouping.
                                drOrderId = dsTransactionHistory.Tables[0].Select("ORDER_ID = " + liOrderIds[i]);

                                if (drOrderId != null && drOrderId.Length > 0)
                                {
                                    if (iOperationId == 1)
                                    {
                                        lsDisplCode = new List<string>();
                                        lsDisplCode = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => c.Field<int?>("ORDER_ID") == liOrderIds[i]).Select(c => c.Field<string>("DISCIPLINE_CODE")).Distinct().ToList();

                                        for (int j = 0; j < lsDisplCode.Count; j++)
                                        {
                                            liTlId = new List<long>();

                                            // Only positive order ids produce a mail list in this
                                            // branch.
                                            if (liOrderIds[i] > 0)
                                            {
                                                // TL ids are read as long here, so the
                                                // business-roles result must return TL_ID as Int64;
                                                // they are cast back to int for OBJECT_ID.
                                                liTlId = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => c.Field<String>("DISCIPLINE_CODE") == lsDisplCode[j] && c.Field<int?>("ORDER_ID") == liOrderIds[i]).Select(c => c.Field<long>("TL_ID")).Distinct().ToList();


                                                if (liTlId.Count > 0)
                                                {
                                                    oMailList = new MailList();
                                                    oMailList.PROCESS_ID = iProcessId;
                                                    // Every list uses the same header values; only
                                                    // OBJECT_ID, the TL ids of the group, differs
                                                    // between lists.
                                                    oMailList.mailHeader = new MailHeader()
                                                    {
                                                        OBJECT_ID = liTlId.Select(o => (int)o).ToList(),
                                                        OPERATION_ID = (int)Radar.CEnumerator.Modules.TimeSheet,
                                                        SUB_OPERATION_ID = (int)Radar.CEnumerator.TimeSheet.Operations.FormalSignOff,
                                                        EXT_MAIL_TYPE = (int)Radar.CEnumerator.MailExternalType.MAIL_IN_FORMAL_SIGNOFF,
                                                        CONTENT_TYPE = (int)CEnumerator.MailContentType.SINGLE_ENTITY
                                                    };
                                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                                    // Recipients come from every result row whose TL id
                                                    // is in this group, each row giving a process id,
                                                    // user name and role code.
                                                    List<MailInternalUser> oMailInternalUserList = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => liTlId.Contains(c.Field<long>("TL_ID"))).Select(c => new MailInternalUser()
                                                    {
                                                        PROCESS_ID = c.Field<int>("PROCESS_ID"),
                                                        USER_NAME = c.Field<string>("USER_NAME"),
                                                        ROLE_CODE = c.Field<string>("ROLE_CODE")
                                                    }).Distinct().ToList();
                                                    oMailList.mailInternalUsers.AddRange(oMailInternalUserList);
                                                    oMailRequest.mailList.Add(oMailList);
                                                    // The counter moves on after each list, so
                                                    // PROCESS_ID values stay unique within the request.
                                                    iProcessId++;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without discipline splitting, one list covers every TL
                                        // id of the order.
                                        liTlId = new List<long>();
                                        if (liOrderIds[i] > 0)
                                        {
                                            liTlId = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => c.Field<int?>("ORDER_ID") == liOrderIds[i]).Select(c => c.Field<long>("TL_ID")).Distinct().ToList();

                                            if (liTlId.Count > 0)
                                            {
                                                oMailList = new MailList();
                                                oMailList.PROCESS_ID = iProcessId;
                                                oMailList.mailHeader = new MailHeader()
                                                {
                                                    OBJECT_ID = liTlId.Select(o => (int)o).ToList(),
                                                    OPERATION_ID = (int)Radar.CEnumerator.Modules.TimeSheet,
                                                    SUB_OPERATION_ID = (int)Radar.CEnumerator.TimeSheet.Operations.FormalSignOff,
                                                    EXT_MAIL_TYPE = (int)Radar.CEnumerator.MailExternalType.MAIL_IN_FORMAL_SIGNOFF,
                                                    CONTENT_TYPE = (int)CEnumerator.MailContentType.SINGLE_ENTITY
                                                };
                                                oMailList.mailInternalUsers = new List<MailInternalUser>();
                                                List<MailInternalUser> oMailInternalUserList = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => liTlId.Contains(c.Field<long>("TL_ID"))).Select(c => new MailInternalUser()
                                                {
                                                    PROCESS_ID = c.Field<int>("PROCESS_ID"),
                                                    USER_NAME = c.Field<string>("USER_NAME"),
                                                    ROLE_CODE = c.Field<string>("ROLE_CODE")
                                                }).Distinct().ToList();
                                                oMailList.mailInternalUsers.AddRange(oMailInternalUserList);
                                                oMailRequest.mailList.Add(oMailList);
                                                iProcessId++;
                                            }
                                        }
                                    }
                                }
                            }
                            liTlId = new List<long>();
                            // Rows with ORDER_ID 0 or null form their own group, built after all
                            // order groups, and so receive the highest PROCESS_ID values.
                            liTlId = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => c.Field<int?>("ORDER_ID") == 0 || c.Field<int?>("ORDER_ID") == null).Select(c => c.Field<long>("TL_ID")).Distinct().ToList();
                            if (liTlId.Count > 0)
                            {
                                if (iOperationId == 1)
                                {
                                    lsDisplCode = new List<string>();
                                    lsDisplCode = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => c.Field<int?>("ORDER_ID") == 0 || c.Field<int?>("ORDER_ID") == null).Select(c => c.Field<string>("DISCIPLINE_CODE")).Distinct().ToList();

                                    for (int j = 0; j < lsDisplCode.Count; j++)
                                    {
                                        liTlId = new List<long>();

                                        // The discipline filter here also filters on ORDER_ID.
                                        // Only rows with this DISCIPLINE_CODE and no order are
                                        // included.
                                        liTlId = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => c.Field<String>("DISCIPLINE_CODE") == lsDisplCode[j] && (c.Field<int?>("ORDER_ID") == 0 || c.Field<int?>("ORDER_ID") == null)).Select(c => c.Field<long>("TL_ID")).Distinct().ToList();


                                        if (liTlId.Count > 0)
                                        {
                                            oMailList = new MailList();
                                            oMailList.PROCESS_ID = iProcessId;
                                            oMailList.mailHeader = new MailHeader()
                                            {
                                                OBJECT_ID = liTlId.Select(o => (int)o).ToList(),
                                                OPERATION_ID = (int)Radar.CEnumerator.Modules.TimeSheet,
                                                SUB_OPERATION_ID = (int)Radar.CEnumerator.TimeSheet.Operations.FormalSignOff,
                                                EXT_MAIL_TYPE = (int)Radar.CEnumerator.MailExternalType.MAIL_IN_FORMAL_SIGNOFF,
                                                CONTENT_TYPE = (int)CEnumerator.MailContentType.SINGLE_ENTITY
                                            };
                                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                                            List<MailInternalUser> oMailInternalUserList = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => liTlId.Contains(c.Field<long>("TL_ID"))).Select(c => new MailInternalUser()
                                            {
                                                PROCESS_ID = c.Field<int>("PROCESS_ID"),
                                                USER_NAME = c.Field<string>("USER_NAME"),
                                                ROLE_CODE = c.Field<string>("ROLE_CODE")
                                            }).Distinct().ToList();
                                            oMailList.mailInternalUsers.AddRange(oMailInternalUserList);
                                            oMailRequest.mailList.Add(oMailList);
                                            iProcessId++;
                                        }
                                    }

                                }
                                else
                                {
                                    // Without discipline splitting, every no-order TL id goes into
                                    // a single list.
                                    oMailList = new MailList();
                                    oMailList.PROCESS_ID = iProcessId;
                                    oMailList.mailHeader = new MailHeader()
                                    {
                                        OBJECT_ID = liTlId.Select(o => (int)o).ToList(),
                                        OPERATION_ID = (int)Radar.CEnumerator.Modules.TimeSheet,
                                        SUB_OPERATION_ID = (int)Radar.CEnumerator.TimeSheet.Operations.FormalSignOff,
                                        EXT_MAIL_TYPE = (int)Radar.CEnumerator.MailExternalType.MAIL_IN_FORMAL_SIGNOFF,
                                        CONTENT_TYPE = (int)CEnumerator.MailContentType.SINGLE_ENTITY
                                    };
                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    List<MailInternalUser> oMailInternalUserList = dsTransactionHistory.Tables[0].AsEnumerable().Where(c => liTlId.Contains(c.Field<long>("TL_ID"))).Select(c => new MailInternalUser()
                                    {
                                        PROCESS_ID = c.Field<int>("PROCESS_ID"),
                                        USER_NAME = c.Field<string>("USER_NAME"),
                                        ROLE_CODE = c.Field<string>("ROLE_CODE")
                                    }).Distinct().ToList();
                                    oMailList.mailInternalUsers.AddRange(oMailInternalUserList);
                                    oMailRequest.mailList.Add(oMailList);
                                    iProcessId++;
                                }
                            }


                            // FrameMailStructure fills oDsMailDetails from the request; sending is
                            // started only when it yields at least one row.
                            oCMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                            if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                CUtility obCUtility = new CUtility(ref moBaton);
                                // The background send uses a CMail built on a baton copied by
                                // CopyBaton rather than on moBaton.
                                CBaton oBaton = obCUtility.CopyBaton(moBaton);
                                CMail oMailThread = new CMail(ref oBaton);

                                // The task is not awaited, so this method returns before mail is
                                // sent, and exceptions thrown during the send never reach the
                                // catch below.
                                System.Threading.Tasks.Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true));
                            }
                        }

                    }
                    
                    oRC = ReturnCode.OK;
                }
            }
            catch (Exception exp)
            {
                // An exception adds a functional message with its text; oRC keeps its last value,
                // so finally rolls back whenever that value is not OK and a transaction is open.
                lsErrorDetails = new List<string>();
                lsErrorDetails.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TimeSheet, (int)Messages.EP_ERROR_STRING, lsErrorDetails), "", -1, -1, "", 1, null, MessageType.Functional, null, ReturnCode.GeneralError);
            }
            finally
            {
                // Closes any transaction still open: it commits when the result is OK and rolls
                // back otherwise. A failure of either step is logged and turns the result into
                // GeneralError.
                if (oRC == ReturnCode.OK)
                {
                    if (oTransactionRC == ReturnCode.OK)
                    {
                        oTransactionRC = ReturnCode.Transaction;
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.Commit) != ReturnCode.OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : Submit TimeSheet" + "\t" + " Transaction Commit Failed");
                            oRC = ReturnCode.GeneralError;
                        }
                    }
                }
                else if (oTransactionRC == ReturnCode.OK)
                {
                    oTransactionRC = ReturnCode.Transaction;

                    if (oDBManager.DBTransaction(DBManager.DBTransactionCode.Rollback) != ReturnCode.OK)
                    {
                        oTools.TransactionErrorLogger("Method Name : Submit TimeSheet" + "\t" + " Transaction Rollback Failed");
                        oRC = ReturnCode.GeneralError;
                    }
                }
                // Runs on every path, including the early returns, so each entry diagnostic is
                // paired with an exit.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                lsParms = null;
                lsErrorDetails = null;
                rdsTemp = null;
                oCMail = null;
                liSql = null;
                dsTransactionHistory = null;
                dsOrderIds = null;
                dsInput = null;
                obWbs = null;
                oDr = null;
            }
            return oRC;
        }


    }
}
