/*
 * Validates approve and reject requests for a single time log before they are carried out. Each
 * entry point first checks the shape of the input DataSet through its ValidateData helper. It then
 * loads the log's owner, status, order and date by the TL_ID in the first INPUT_MAIN row, and
 * checks the logged-in user's security rights, the order's approval level and the approval
 * settings. All messages go into moBaton.Messages. Each method returns ReturnCode.Successfull only
 * when every check passes, and a caught exception becomes TIMESHEET message 1 carrying the
 * exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.EMail;
using static Wrench_Shared.CEnumerator.SQL;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// Keeps the baton passed in as moBaton; the methods below read the login name from it and
        /// add their messages to its Messages list.
        /// </summary>
        public CTimeSheet(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #region "Approve Timesheet"
        /// <summary>
        /// Checks only the shape of the input, not any stored data: the INPUT_MAIN table is handed
        /// to CTools.ValidateInputDataTable with two column lists. Any messages that call produces
        /// are copied to the baton in the finally block, so they reach the caller whether it
        /// succeeds, fails or throws.
        /// </summary>
        private ReturnCode ValidateDataApprove
            (DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);

            ReturnCode loRetCode = ReturnCode.GeneralFailure;
            string lsInputMain = string.Empty;
            string lsColToCheck = string.Empty;
            string lsCustomColumnNameList = string.Empty;
            List<CMessage> loMessages = null;
            List<string> loMessageParam = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entrance);

                // A null DataSet or one with no tables fails at once with TIMESHEET message 2,
                // before any column checks run.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, 2), "", -1, -1, "", 1);
                    return ReturnCode.GeneralFailure;
                }

                //Initializing ...
                CTools loTools = new CTools(ref moBaton);
                loMessages = new List<CMessage>();

                lsInputMain = "INPUT_MAIN";
                lsCustomColumnNameList = "PROCESS_ID,TL_ID,REMARKS";

                lsColToCheck = "PROCESS_ID,TL_ID";

                // The result stays GeneralFailure unless the tool reports the INPUT_MAIN table as
                // valid for the two lists below.
                if (loTools.ValidateInputDataTable(Modules.TIMESHEET
                    , ref loMessages
                    , ref oDsInput
                    , lsInputMain
                    , lsCustomColumnNameList
                    , lsColToCheck))
                {
                    loRetCode = ReturnCode.Successfull;
                }
            }
            catch (Exception errExc)
            {
                // The exception text becomes the single parameter of TIMESHEET message 1; the
                // finally block still runs before this return.
                loMessageParam = new List<string>();
                loMessageParam.Add(errExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, 1, loMessageParam), "", -1, -1, "", 1);
                return ReturnCode.GeneralFailure;
            }
            finally
            {
                // Runs on every exit path, including the early return above where loMessages is
                // still null, so the null check is needed.
                if (loMessages != null && loMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loMessages);
                }

                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);

                loDiagnostics = null;

                loMessages = null;
                loMessageParam = null;
            }

            return loRetCode;
        }
        /// <summary>
        /// Decides whether the current user may approve the time log named by TL_ID. The action
        /// starts as Types.Approve and can switch to Types.AutoApprove. In that case every check in
        /// the approve block is skipped and the result depends only on the checks made before it.
        /// </summary>
        private ReturnCode ValidateApprove(
            DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBMngr = null;
            CSecurity loSecurity = null;
            CTools loTools = new CTools(ref moBaton);

            ReturnCode loRetCode = ReturnCode.GeneralFailure;
            DataRow[] loRows = null;
            DataSet loDs = null;
            DataSet loDs1 = null;
            DataSet loDs2 = new DataSet();
            DataSet loDs3 = new DataSet();
            bool lbValidate = true;
            DateTime loTimelogDate;
            bool lbShowTaskEndDateColumn = false;
            bool lbAllowApprove = true;
            bool lbProjectLevelApprover = false;

            string lsSQL = string.Empty;
            string lsFilterCols = string.Empty;
            string lsMessage = string.Empty;
            string lsLoginName = string.Empty;
            List<string> loMessageParam = null;
            List<string> loSqlParam = null;
            int liStatus = -1;
            int liTlId = -1;
            int liNeedAutoApprove = 0;
            int liOrderId = -1;
            int liAutoApprovePIC = 0;
            int liAllowFutureTimelog = 0;
            int liApprovalLevel = 0;
            DataSet loDs_id = null;
            int liOverrideApprovalHeirarchy = 0;
            DataSet loDsApprover = null;

            // The action kind under validation; only the auto-approve lookup further down can
            // change it.
            int liId = (int)Types.Approve;

            try
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entrance);

                loDBMngr = new CDBManager(ref moBaton);


                #region "Getting here"
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, 2), "", -1, -1, "", 1);
                    return ReturnCode.GeneralFailure;
                }

                // Repeats the null and empty checks inside ValidateDataApprove; any structural
                // failure ends the method, and the messages are already on the baton.
                if (ValidateDataApprove(oDsInput) == ReturnCode.GeneralFailure)
                {
                    return ReturnCode.GeneralFailure;
                }

                #endregion


                loSecurity = new CSecurity(ref moBaton);

                // ManagerApproval rights make the caller a manager. Managers skip the own-rights
                // check, the approval-settings checks and the SENT_TO check below, and only
                // managers may use the override flag.
                if (loSecurity.CheckSecurity<CEnumerator.TimeSheet.Security>(CEnumerator.Objects.TIMESHEET, (int)CEnumerator.Objects.TIMESHEET, CEnumerator.TimeSheet.Security.ManagerApproval, moBaton.msLoginName, false)
                  == CEnumerator.SecurityAccess.Yes)
                {
                    lbShowTaskEndDateColumn = true;
                }
                else
                {
                    // Drops the newest entry in moBaton.Messages when the manager check is denied,
                    // so that lacking manager rights alone is not reported as an error.
                    moBaton.Messages.Remove(moBaton.Messages[(moBaton.Messages.Count - 1)]);
                }



                #region "liNeedAutoApprove Settiong"
                // NEED_AUTO_APPROVE is read from the first row only, and only when the column
                // exists and is non-empty. Text that does not parse leaves 0, which counts as "no
                // auto approve".
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("NEED_AUTO_APPROVE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEED_AUTO_APPROVE"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEED_AUTO_APPROVE"].ToString(), out liNeedAutoApprove);
                }
                #endregion

                #region "Check Manager Privilages"
                // The override flag is honoured only for managers. For anyone else it stays 0, so
                // the approver lookup below always runs for them.
                if (lbShowTaskEndDateColumn && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("OVERRIDE_APPROVAL_HEIRARCHY"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OVERRIDE_APPROVAL_HEIRARCHY"].ToString(), out liOverrideApprovalHeirarchy);
                }
                #endregion

                #region "Validate Time Log Input"
                // Only the first INPUT_MAIN row is used. int.TryParse writes 0 when TL_ID does not
                // parse, and that 0 is what goes into the query.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out liTlId);

                loSqlParam = new List<string>();

                loDs = new DataSet();
                loSqlParam.Add(liTlId.ToString());

                // Statement 1 of the TIMESHEET module, keyed by TL_ID, is cut down to the four
                // columns used below.
                lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.TIMESHEET, 1, loSqlParam), "LOGIN_NAME,STATUS,ORDER_ID,TL_DATE");
                loDs = loDBMngr.GetData(lsSQL);

                // No matching log row means the id is invalid; this fails immediately with the
                // general InvalidTimeLog message.
                if (loDs == null || loDs.Tables.Count < 1 || loDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENERAL, (int)GeneralMessages.InvalidTimeLog), "", -1, -1, "", 1);
                    return ReturnCode.GeneralFailure;
                }

                int.TryParse(loDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out liOrderId);
                lsLoginName = loDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString();

                #region "liAutoApprovePIC Setting"
                // Orders with a positive ORDER_ID are checked for their timesheet approval level.
                // Any level other than NoApproval or ApprovalByMem marks the log as PIC-approved
                // (liAutoApprovePIC = 1), which changes the status rules and the settings checks
                // further down.
                if (liOrderId > 0)
                {
                    loDs1 = new DataSet();
                    CSQLManager.MakeParm(ref loDs1, "ORDER_ID", DataTypes.Number, liOrderId.ToString(),
                        DBOperators.EqualTo);

                    loDBMngr.GetFieldValue("ORDER_SETTINGS", "TIMESHEET_APPROVAL_LEVEL", ref liApprovalLevel,
                        loDs1);

                    if (liApprovalLevel != (int)ApprovalLevel.NoApproval && liApprovalLevel != (int)ApprovalLevel.ApprovalByMem)
                    {
                        liAutoApprovePIC = 1;

                        // Without an override, statement 134 decides which of two lookups to run
                        // for this log and user. A lookup that returns a table with zero rows
                        // turns the action into AutoApprove. A null result or a result with no
                        // tables keeps it as Approve.
                        if (liOverrideApprovalHeirarchy == 0)
                        {
                            loSqlParam = new List<string>();
                            loSqlParam.Add(liTlId.ToString());
                            lsSQL = CSQLManager.GetSQL(Modules.TIMESHEET, 134, loSqlParam);
                            loDsApprover = new DataSet();
                            loDsApprover = loDBMngr.GetData(lsSQL);

                            loSqlParam = new List<string>();
                            loSqlParam.Add(liTlId.ToString());
                            loSqlParam.Add(moBaton.msLoginName);

                            // Statements 133 and 135 both take the TL_ID and the current login;
                            // statement 134 returning any row selects 133, otherwise 135 is used.
                            if (loDsApprover != null && loDsApprover.Tables.Count > 0 && loDsApprover.Tables[0].Rows.Count > 0)
                            {
                                lsSQL = CSQLManager.GetSQL(Modules.TIMESHEET, 133, loSqlParam);
                            }
                            else
                            {
                                lsSQL = CSQLManager.GetSQL(Modules.TIMESHEET, 135, loSqlParam);
                            }

                            loDs_id = new DataSet();
                            loDs_id = loDBMngr.GetData(lsSQL);

                            if (loDs_id != null && loDs_id.Tables.Count > 0 && loDs_id.Tables[0].Rows.Count == 0)
                            {
                                liId = (int)Types.AutoApprove;
                            }
                        }
                    }
                }
                #endregion

                #region "Approve Action Validation Start"
                // Everything in this block runs only for a plain Approve. Each failing check
                // either returns at once or sets lbValidate to false and keeps going, so several
                // messages can pile up in one call.
                if (liId == (int)Types.Approve)
                {
                    // The stored TL_DATE is formatted to year/month/day and parsed back, which
                    // removes the time of day. A log stamped late in the day therefore compares as
                    // its calendar date.
                    DateTime.TryParse(Convert.ToDateTime(loDs.Tables[0].Rows[0]["TL_DATE"].ToString()).ToString("yyyy/MM/dd"), out loTimelogDate);

                    #region "Allow Future Date"

                    // ALLOW_APPROVE_FUTURE_TIMELOG is read from CONFIG_TIMESHEET with no filter.
                    // When it is 0, a log dated strictly after the tool's current day value is
                    // rejected at once; a log dated on that day passes.
                    loDBMngr.GetFieldValue("CONFIG_TIMESHEET", "ALLOW_APPROVE_FUTURE_TIMELOG",
                        ref liAllowFutureTimelog, null);
                    #endregion

                    //Allow Future Date Validation
                    if (liAllowFutureTimelog == 0 && loTimelogDate > Convert.ToDateTime(loTools.GetDate(CEnumerator.TimeAccuracy.DAYS)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, (int)GeneralMessages.FutureTimelogNotAllowed), "", -1, -1, "", 1);
                        return ReturnCode.GeneralFailure;
                    }

                    // A non-manager with no auto-approve request must hold ApproveOwnRights.
                    // Without it the result fails, but this check adds no message of its own.
                    if (liNeedAutoApprove == 0 && !lbShowTaskEndDateColumn)
                    {
                        if (loSecurity.CheckSecurity<CEnumerator.TimeSheet.Security>(CEnumerator.Objects.TIMESHEET, (int)CEnumerator.Objects.TIMESHEET, CEnumerator.TimeSheet.Security.ApproveOwnRights,
                            moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Yes)
                        {
                            lbValidate = false;
                        }
                    }

                    #region liStatus Validation
                    // int.TryParse writes 0, not the -1 initial value, when STATUS does not parse,
                    // so -1 is only seen when the stored text is "-1".
                    int.TryParse(loDs.Tables[0].Rows[0]["STATUS"].ToString(), out liStatus);

                    // For PIC-approved orders, New, Approved and -1 are accepted, so an already
                    // approved log can pass again. Any other status fails with
                    // InvalidApprovalStatus. For all other orders only New is accepted.
                    if (liAutoApprovePIC == 1)
                    {

                        switch (liStatus)
                        {
                            case (int)UserRecordStatus.New:
                            case (int)UserRecordStatus.Approved:
                                break;
                            default:
                                if (liStatus != -1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, (int)GeneralMessages.InvalidApprovalStatus), "", -1, -1, "", 1);
                                    lbValidate = false;
                                }
                                break;
                        }
                    }
                    else
                    {
                        if (liStatus != (int)UserRecordStatus.New)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, (int)GeneralMessages.InvalidApprovalStatus), "", -1, -1, "", 1);
                            lbValidate = false;
                        }
                    }
                    #endregion
                    //Approval Settings Validation....
                    if (liOrderId > 0)
                    {
                        lsSQL = string.Empty;
                        loSqlParam = new List<string>();
                        loSqlParam.Add(lsLoginName);
                        loSqlParam.Add(liOrderId.ToString());

                        // Statement 5 is run with the log owner's login and the order id. If any
                        // returned row has ORDER_ID equal to this order, the user counts as a
                        // project-level approver and skips the per-user settings lookup.
                        lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.TIMESHEET, 5, loSqlParam), "APPROVER,ORDER_ID");
                        loDs3 = loDBMngr.GetData(lsSQL);

                        if(loDs3 != null && loDs3.Tables.Count > 0 && loDs3.Tables[0].Rows.Count > 0)
                        {
                            // The filter is numeric, built from the parsed order id; for order 42
                            // it reads "ORDER_ID = 42".
                            loRows = loDs3.Tables[0].Select("ORDER_ID = " + liOrderId);
                            if(loRows != null && loRows.Length > 0)
                            {
                                lbProjectLevelApprover = true;
                            }
                        }
                    }

                    // Settings checks apply only to non-managers with no auto-approve request.
                    // Managers and auto-approve callers go straight to the final result.
                    if (liNeedAutoApprove == 0 && !lbShowTaskEndDateColumn)
                    {
                        // For a plain order with no project-level approval, the caller needs a
                        // TSHT_APPROVAL_SETTINGS row whose APPROVER is the current login and whose
                        // USERS is the log owner. A count of zero marks the approval as not
                        // allowed.
                        if (liAutoApprovePIC != 1 && !lbProjectLevelApprover)
                        {
                            loDs1 = new DataSet();
                            CSQLManager.MakeParm(ref loDs1, "APPROVER", DataTypes.Text, moBaton.msLoginName.ToString(), DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref loDs1, "USERS", DataTypes.Text, loDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString(), DBOperators.EqualTo);

                            if (loDBMngr.GetRowCount("TSHT_APPROVAL_SETTINGS", "APPROVER", loDs1) <= 0)
                            {
                                lbAllowApprove = false;
                            }
                        }

                        //Validate Timelog while no include in Approval Settings....
                        if (liAutoApprovePIC == 1 || !lbAllowApprove)
                        {
                            lsSQL = "";
                            loDs2 = new DataSet();

                            loSqlParam = new List<string>();
                            loSqlParam.Add(liTlId.ToString());
                            loSqlParam.Add(liStatus.ToString());

                            lsSQL = CSQLManager.GetSQL(Modules.TIMESHEET, 33, loSqlParam);

                            loDs2 = loDBMngr.GetData(lsSQL);

                            if (loDs2 != null && loDs2.Tables.Count > 0 && loDs2.Tables[0].Rows.Count > 0)
                            {
                                loRows = null;
                                // Single quotes in the login are doubled so the value stays a
                                // valid DataTable.Select string literal; a null login is matched
                                // as an empty string.
                                loRows = loDs2.Tables[0].Select("SENT_TO = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'");
                                // Only non-PIC orders fail here, and only when statement 33
                                // returned rows. If it returned none, a missing settings row does
                                // not fail the approval on its own.
                                if (loRows.Length < 1 && liAutoApprovePIC != 1)
                                {
                                    lbValidate = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, (int)GeneralMessages.InvalidApprovalSetting), "", -1, -1, "", 1);
                                }
                            }
                        }
                    }
                }
                #endregion
                #endregion
                // Reached only when no early return fired; lbValidate carries every soft failure
                // collected above.
                if (lbValidate)
                {
                    loRetCode = ReturnCode.Successfull;
                }
            }
            catch (Exception errExc)
            {
                // Unlike the data check, this catch does not return. Control falls through to the
                // final return, which still yields GeneralFailure because the result was never
                // set.
                loMessageParam = new List<string>();
                loMessageParam.Add(errExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, 1, loMessageParam), "", -1, -1, "", 1);
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDBMngr = null;
                loSecurity = null;

                loSqlParam = null;
                loMessageParam = null;

                loDs = null;
                loDs1 = null;
                loDs2 = null;
                loDs3 = null;
            }

            return loRetCode;
        }
        #endregion

        #region "Reject Timesheet"
        /// <summary>
        /// Same shape check as ValidateDataApprove, applied to reject input: INPUT_MAIN is checked
        /// against the same two column lists. The tool's messages are copied to the baton in the
        /// finally block.
        /// </summary>
        private ReturnCode ValidateDataReject
            (DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);

            ReturnCode loRetCode = ReturnCode.GeneralFailure;
            string lsInputMain = string.Empty;
            string lsColToCheck = string.Empty;
            string lsCustomColumnNameList = string.Empty;
            List<CMessage> loMessages = null;
            List<string> loMessageParam = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entrance);

                // A null DataSet or one with no tables fails with TIMESHEET message 2 before any
                // column checks run.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, 2), "", -1, -1, "", 1);
                    return ReturnCode.GeneralFailure;
                }

                //Initializing ...
                CTools loTools = new CTools(ref moBaton);
                loMessages = new List<CMessage>();

                lsInputMain = "INPUT_MAIN";
                lsCustomColumnNameList = "PROCESS_ID,TL_ID,REMARKS";

                lsColToCheck = "PROCESS_ID,TL_ID";

                if (loTools.ValidateInputDataTable(Modules.TIMESHEET
                    , ref loMessages
                    , ref oDsInput
                    , lsInputMain
                    , lsCustomColumnNameList
                    , lsColToCheck))
                {
                    loRetCode = ReturnCode.Successfull;
                }
            }
            catch (Exception errExc)
            {
                loMessageParam = new List<string>();
                loMessageParam.Add(errExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, 1, loMessageParam), "", -1, -1, "", 1);
                return ReturnCode.GeneralFailure;
            }
            finally
            {
                if (loMessages != null && loMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loMessages);
                }

                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);

                loDiagnostics = null;

                loMessages = null;
                loMessageParam = null;
            }

            return loRetCode;
        }
        /// <summary>
        /// Decides whether the current user may reject the time log named by TL_ID. Managers only
        /// face a status check. Everyone else needs ApproveOwnRights, a log status that is not
        /// already rejected or invoiced, and the same approval-setting and SENT_TO checks used for
        /// approval. Unlike approval, there is no project-level approver shortcut.
        /// </summary>
        private ReturnCode ValidateReject(
            DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBMngr = null;

            ReturnCode loRetCode = ReturnCode.GeneralFailure;
            DataSet loDs = null;
            DataSet loDs1 = null;
            DataSet loDs2 = null;
            bool lbAllowReject = true;
            bool lbValidate = true;

            string lsSQL = string.Empty;
            string lsFilterCols = string.Empty;
            string lsMessage = string.Empty;
            List<string> loMessageParam = null;
            List<string> loSqlParam = null;
            int liStatus = -1;
            int liTlId = -1;
            int liOrderId = -1;
            int liApprovalLevel = 0;
            int liAutoApprovePIC = -1;
            bool lbManagerRights = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entrance);

                loDBMngr = new CDBManager(ref moBaton);

                #region "Getting here"
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, 2), "", -1, -1, "", 1);
                    return ReturnCode.GeneralFailure;
                }

                if (ValidateDataReject(oDsInput) == ReturnCode.GeneralFailure)
                {
                    return ReturnCode.GeneralFailure;
                }
                #endregion

                // ManagerApproval decides the whole path below. When it is denied, the newest
                // baton message is removed, as in ValidateApprove.
                if (new CSecurity(ref moBaton).CheckSecurity<CEnumerator.TimeSheet.Security>
                        (CEnumerator.Objects.TIMESHEET, (int)CEnumerator.Objects.TIMESHEET,
                        CEnumerator.TimeSheet.Security.ManagerApproval,
                        moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Yes)
                {
                    lbManagerRights = true;
                }
                else
                {
                    moBaton.Messages.Remove(moBaton.Messages[(moBaton.Messages.Count - 1)]);
                }

                // A non-manager without ApproveOwnRights fails, but the remaining checks still run
                // and may add their own messages.
                if (!lbManagerRights)
                {
                    if (new CSecurity(ref moBaton).CheckSecurity<CEnumerator.TimeSheet.Security>
                        (CEnumerator.Objects.TIMESHEET, (int)CEnumerator.Objects.TIMESHEET,
                        CEnumerator.TimeSheet.Security.ApproveOwnRights,
                        moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Yes)
                    {
                        lbValidate = false;
                    }
                }


                #region "Validate Time Log Input"
                // Only the first INPUT_MAIN row is read; a TL_ID that does not parse becomes 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out liTlId);

                loSqlParam = new List<string>();

                loDs = new DataSet();
                loSqlParam.Add(liTlId.ToString());

                // The same statement 1 lookup as for approval, without TL_DATE, because rejection
                // has no date rule.
                lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.TIMESHEET, 1, loSqlParam), "LOGIN_NAME,STATUS,ORDER_ID");
                loDs = loDBMngr.GetData(lsSQL);

                if (loDs == null || loDs.Tables.Count < 1 || loDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENERAL, (int)GeneralMessages.InvalidTimeLog), "", -1, -1, "", 1);
                    return ReturnCode.GeneralFailure;
                }

                int.TryParse(loDs.Tables[0].Rows[0]["STATUS"].ToString(), out liStatus);
                int.TryParse(loDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out liOrderId);

                if (!lbManagerRights)
                {
                    #region "liAutoApprovePIC Setting"
                    // Same approval-level rule as ValidateApprove: any level other than NoApproval
                    // or ApprovalByMem sets liAutoApprovePIC to 1. This value starts at -1 here,
                    // but it is only ever compared with 1.
                    if (liOrderId > 0)
                    {
                        loDs1 = new DataSet();
                        CSQLManager.MakeParm(ref loDs1, "ORDER_ID", DataTypes.Number, liOrderId.ToString(),
                            DBOperators.EqualTo);

                        loDBMngr.GetFieldValue("ORDER_SETTINGS", "TIMESHEET_APPROVAL_LEVEL", ref liApprovalLevel, loDs1);

                        if (liApprovalLevel != (int)ApprovalLevel.NoApproval && liApprovalLevel != (int)ApprovalLevel.ApprovalByMem)
                        {
                            liAutoApprovePIC = 1;
                        }
                    }
                    #endregion


                    #region "Reject Action Validation "
                    // Compares the raw STATUS text with the enum's decimal string, so only an
                    // exact text match counts. Rejected and ApprovalRejected are reported as
                    // already rejected, and Invoiced gets the invoice error.
                    if (loDs.Tables[0].Rows[0]["STATUS"].ToString().Equals(((int)UserRecordStatus.Rejected).ToString()) ||
                        loDs.Tables[0].Rows[0]["STATUS"].ToString().Equals(((int)UserRecordStatus.ApprovalRejected).ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, (int)GeneralMessages.TimesheetAlreadyRejected), "", -1, -1, "", 1);
                        lbValidate = false;
                    }
                    else if (loDs.Tables[0].Rows[0]["STATUS"].ToString().Equals(((int)UserRecordStatus.Invoiced).ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, (int)GeneralMessages.InvoiceValidationError), "", -1, -1, "", 1);
                        lbValidate = false;
                    }
                    else if (liStatus == -1 ||
                             liStatus == (int)UserRecordStatus.New ||
                             liStatus == (int)UserRecordStatus.Approved)
                    {
                        #region "Approval Settings Validation"
                        // Statuses New, Approved and -1 go through the settings checks. Any other
                        // status falls out of this chain with no failure.
                        if (liAutoApprovePIC != 1)
                        {
                            // A non-PIC order needs a TSHT_APPROVAL_SETTINGS row pairing the
                            // current login as APPROVER with the log owner in USERS; a count of
                            // zero marks rejection as not allowed.
                            loDs1 = new DataSet();
                            CSQLManager.MakeParm(ref loDs1, "APPROVER", DataTypes.Text, moBaton.msLoginName.ToString(), DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref loDs1, "USERS", DataTypes.Text, loDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString(), DBOperators.EqualTo);

                            if (loDBMngr.GetRowCount("TSHT_APPROVAL_SETTINGS", "APPROVER", loDs1) <= 0)
                            {
                                lbAllowReject = false;
                            }
                        }

                        // Statement 33 is run with TL_ID and status. Unlike the approve path, a
                        // PIC order also fails here when rows exist but none has SENT_TO equal to
                        // the current login.
                        if (liAutoApprovePIC == 1 || !lbAllowReject)
                        {
                            lsSQL = "";
                            loDs2 = new DataSet();

                            loSqlParam = new List<string>();
                            loSqlParam.Add(liTlId.ToString());
                            loSqlParam.Add(liStatus.ToString());

                            lsSQL = CSQLManager.GetSQL(Modules.TIMESHEET, 33, loSqlParam);
                            
                            loDs2 = loDBMngr.GetData(lsSQL);

                            if (loDs2 != null && loDs2.Tables.Count > 0 && loDs2.Tables[0].Rows.Count > 0
                                && loDs2.Tables[0].Select("SENT_TO = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'").Length < 1)
                            {
                                lbValidate = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, (int)GeneralMessages.InvalidApprovalSetting), "", -1, -1, "", 1);
                            }
                        }
                        #endregion
                    }
                    #endregion
                }
                else
                {
                    //Allow rejection of approved timelog...
                    if (liStatus != (int)UserRecordStatus.New && liStatus != (int)UserRecordStatus.Invoiced && liStatus != (int)UserRecordStatus.Approved && liStatus != -1)
                    {
                        // Managers may reject logs in New, Invoiced or Approved status, or with
                        // status -1. Any other status, for example one already rejected, fails
                        // with TIMESHEET message 41.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, 41), "", -1, -1, "", 1);
                        lbValidate = false;
                    }
                }
                #endregion

                if (lbValidate)
                {
                    loRetCode = ReturnCode.Successfull;
                }
            }
            catch (Exception errExc)
            {
                // As in ValidateApprove, the catch does not return; the result stays
                // GeneralFailure and the finally block records the diagnostic exit.
                loMessageParam = new List<string>();
                loMessageParam.Add(errExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TIMESHEET, 1, loMessageParam), "", -1, -1, "", 1);
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDBMngr = null;

                loSqlParam = null;
                loMessageParam = null;

                loDs = null;
                loDs1 = null;
                loDs2 = null;
            }

            return loRetCode;
        }
        #endregion
    }
}
