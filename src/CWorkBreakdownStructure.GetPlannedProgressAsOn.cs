/*
 * Reads and changes progress and lock state for work breakdown structure tasks through SQL
 * templates fetched by key from CSQLManager and run by CDBManager. GetPlannedProgressAsOn reads a
 * task's settings first, then picks one of four sets of four progress queries and folds their
 * first rows into a one-row result. ManageProjectedProgressofChildTasks writes the
 * projected-progress flag through an update template. ValidateLockUnlockWBS calls
 * ValidateDataLockUnlockWBS, then a security check, then compares the requested lock state with
 * the stored one. Every method catches exceptions into moBaton.Messages, returns a ReturnCode and
 * logs an exit diagnosis in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract.WorkBreakdownStructure;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix
{
    /// <summary>
    /// CWorkBreakdownStructure class is designed to handle basic operations related to Work Breakdown Strcuture (WBS).
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// To get all Planned Progress for Selected Task
        /// </summary>
        /// <returns> Integer
        /// returns 1 if query was successfull
        /// returns -1 if error occured
        /// </returns>
        /// <remarks>
        /// Parameter1 int iTaskId - Task Id
        /// Parameter2 DateTime dAsOnDate - As on date for which Progress needs to be ouput 
        /// Parameter3 DataSet oDsProgress - DataSet which will be returned with the Progress values
        /// Returns DataSet with 1 table
        /// 
        /// Fields returned in Table 1 - TASK_ID, PLANNED_PROGRESS, FORECAST_PROGRESS, EARLY_PROGRESS, LATE_PROGRESS
        /// </remarks>
        public ReturnCode GetPlannedProgressAsOn(int iTaskId, DateTime dAsOnDate, ref DataSet oDsProgress)
        {
            // Starts as Failure so every early return and the catch path report failure; only a
            // complete read of the progress tables sets NoError.
            ReturnCode eReturnCode = ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            List<string> oVarList = null, asMessages = null;
            List<string> oSQLs;
            DataSet oLiDs;
            DataRow dr;
            // These defaults stand when the settings query returns no row: projected off, value
            // type -1, not a summary, planning mode 0. That combination leads to the plain
            // completion-progress queries below.
            int iProjectedProgress = 0;
            int iProgressValueType = -1, iIsSummary = 0, iPlanningMode = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchEntry);
                // Task ids below 1 are rejected with an invalid-input message before any database
                // work.
                if (iTaskId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.INVALID_INPUT_VALUES));
                    return eReturnCode;
                }

                // Get Progress Type
                oDBManager = new CDBManager(ref moBaton);
                oSQLs = new List<string>();
                oVarList = new List<string>();
                oVarList.Add(iTaskId.ToString());
                // Only the four settings columns are kept from the hub query, and the reads below
                // look them up by these names.
                oSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_WBS_HUB, oVarList), "PROGRESS_VALUE_TYPE,IS_SUMMARY,PLANNING_MODE,IS_PROJECTED_PROGRESS"));
                oLiDs = new DataSet();
                oLiDs = oDBManager.GetData(oSQLs, false);
                // A null result or no tables means the query failed; zero rows is not treated as
                // an error and simply leaves the defaults.
                if (oLiDs == null || oLiDs.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (int)CWrenchErrorCodes.WrenchErrorCode.DATABASE_ERROR));
                    return eReturnCode;
                }

                if (oLiDs.Tables[0].Rows.Count > 0)
                {
                    // int.TryParse sets its output to 0 when the text does not parse, so an
                    // unparsable value acts as 0 and not as the -1 default.
                    int.TryParse(oLiDs.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValueType);
                    int.TryParse(oLiDs.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                    int.TryParse(oLiDs.Tables[0].Rows[0]["PLANNING_MODE"].ToString(), out iPlanningMode);
                    int.TryParse(oLiDs.Tables[0].Rows[0]["IS_PROJECTED_PROGRESS"].ToString(), out iProjectedProgress);
                }

                // Summary tasks are refused only in planning mode 0; a summary task in any other
                // planning mode goes on to the progress queries.
                if (iIsSummary == 1 && iPlanningMode == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.NO_QUERY_FOR_SUMMARY_TASK));
                    return eReturnCode;
                }

                // Initialize Dataset
                oDsProgress = new DataSet();
                // oDsProgress was replaced on the previous line, so the caller's incoming DataSet
                // is dropped; returns before that point leave the caller's reference as it was.
                // The single table gets one column per progress kind, all of which accept DBNull.
                oDsProgress.Tables.Add();
                oDsProgress.Tables[0].Columns.Add("TASK_ID", typeof(int));
                oDsProgress.Tables[0].Columns.Add("PLANNED_PROGRESS", typeof(decimal));
                oDsProgress.Tables[0].Columns.Add("FORECAST_PROGRESS", typeof(decimal));
                oDsProgress.Tables[0].Columns.Add("EARLY_PROGRESS", typeof(decimal));
                oDsProgress.Tables[0].Columns.Add("LATE_PROGRESS", typeof(decimal));

                oSQLs = new List<string>();
                oVarList = new List<string>();
                // Both values are positional template arguments, task id first and the as-on date
                // second, and every one of the sixteen templates below receives this same list.
                oVarList.Add(iTaskId.ToString());
                // The invariant culture keeps "/" and ":" as the date and time separators, so the
                // text handed to the SQL does not depend on the thread culture.
                oVarList.Add(dAsOnDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                // Four branches choose four queries each. IS_PROJECTED_PROGRESS of 1 picks the
                // projected variants and any other value the plain ones; PROGRESS_VALUE_TYPE of 1
                // picks time progress and any other value, including the -1 default, picks
                // completion progress. For example, a projected flag of 1 with a value type of 2
                // gives the projected completion queries.
                if (iProjectedProgress == 1)
                {
                    if (iProgressValueType == 1)
                    {
                        // The order planned, forecast, early, late must stay the same in every
                        // branch, because the tables are read back by index 0 to 3 in this order.
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_PLANNED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS_CONSIDERING_PROJECTED_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_FORECASTED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS_CONSIDERING_PROJECTED_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_EARLY_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS_CONSIDERING_PROJECTED_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_LATE_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS_CONSIDERING_PROJECTED_PROGRESS, oVarList));
                    }
                    else
                    {
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_PLANNED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS_CONSIDERING_PROJECTED_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_FORECASTED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS_CONSIDERING_PROJECTED_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_EARLY_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS_CONSIDERING_PROJECTED_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_LATE_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS_CONSIDERING_PROJECTED_PROGRESS, oVarList));
                    }
                }
                else
                {
                    if (iProgressValueType == 1)
                    {
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_PLANNED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_FORECASTED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_EARLY_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_LATE_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS, oVarList));
                    }
                    else
                    {
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_PLANNED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_FORECASTED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_EARLY_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS, oVarList));
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_LATE_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS, oVarList));

                    }
                }

                // All four queries run in one GetData call, and the result is expected to hold one
                // table per query in the order they were added.
                oLiDs = new DataSet();
                oLiDs = oDBManager.GetData(oSQLs, false);

                // Fewer than four tables returns Failure with no message added by this method,
                // leaving oDsProgress holding its empty table.
                if (oLiDs != null && oLiDs.Tables.Count > 3)
                {

                    // One row is added whenever the four tables are present; a query that returns
                    // no row leaves its column as DBNull rather than zero.
                    dr = oDsProgress.Tables[0].NewRow();
                    dr["TASK_ID"] = iTaskId;
                    if (oLiDs.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row of each result is used, and the source columns are
                        // named PLANNED_PERCENT, FORECAST_PERCENT, EARLY_PERCENT and LATE_PERCENT,
                        // not the output names.
                        dr["PLANNED_PROGRESS"] = oLiDs.Tables[0].Rows[0]["PLANNED_PERCENT"];
                    }
                    if (oLiDs.Tables[1].Rows.Count > 0)
                    {

                        dr["FORECAST_PROGRESS"] = oLiDs.Tables[1].Rows[0]["FORECAST_PERCENT"];
                    }
                    if (oLiDs.Tables[2].Rows.Count > 0)
                    {

                        dr["EARLY_PROGRESS"] = oLiDs.Tables[2].Rows[0]["EARLY_PERCENT"];
                    }
                    if (oLiDs.Tables[3].Rows.Count > 0)
                    {

                        dr["LATE_PROGRESS"] = oLiDs.Tables[3].Rows[0]["LATE_PERCENT"];
                    }

                    oDsProgress.Tables[0].Rows.Add(dr);

                    eReturnCode = ReturnCode.NoError;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message argument, and the method returns
                // Failure because nothing after the NoError assignment can throw.
                asMessages = new List<string>();
                asMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.EXCEPTION, asMessages));
            }
            finally
            {
                // Runs on every path, including the early returns inside try, so the exit
                // diagnosis always follows the entry one logged at the start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchExit);
                oDiagnostics = null;
                oDBManager = null;
                oVarList = null;
                asMessages = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// To set task projected progress flag
        /// </summary>
        /// <returns>
        /// returns 1 if success
        /// returns -1 if failure
        /// </returns>
        /// <remarks>
        /// Parameter1 int iTaskId - Task Id
        /// Parameter2 int iIsProjectedProgress - Projected Progress Flag, If IS_PROJECTED_PROGRESS=1 PROJECTED PROGRESS , 0 – PLANNED PROGRESS
        /// </remarks>
        public ReturnCode ManageProjectedProgressofChildTasks(int iTaskId, int iIsProjectedProgress)
        {
            ReturnCode eReturnCode = ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> asMessages = null;
            CDBManager oDBManager = null;
            List<string> oVarList = null;
            string sSQL = string.Empty;
            DataSet oParamInfo = null;
            string sSetStatement = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchEntry);
                oDBManager = new CDBManager(ref moBaton);

                // Any non-negative flag passes this check, not only 0 and 1, so a value of 2
                // reaches the update unchanged.
                if (iTaskId <= 0 || iIsProjectedProgress < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.INVALID_INPUT_VALUES));
                    return ReturnCode.Failure;
                }

                oParamInfo = null;
                // oParamInfo is reset and built by MakeParm as one IS_PROJECTED_PROGRESS equals
                // parameter; GetSetStatement then builds the set clause from it using the client
                // time zone held in moBaton.
                CSQLManager.MakeParm(ref oParamInfo, "IS_PROJECTED_PROGRESS", CEnumerator.DBManager.DataTypes.INTEGER, iIsProjectedProgress.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParamInfo);
                oVarList = new List<string>();
                // The template takes the set clause first and the task id second, so this order
                // has to match the placeholders of UPDATE_PROJECTED_PROGRESS.
                oVarList.Add(sSetStatement);
                oVarList.Add(iTaskId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.UPDATE_PROJECTED_PROGRESS, oVarList);
                // Any result other than NoError is reported as a database error; NoError is the
                // only path to success.
                if (oDBManager.ExecuteSQL(sSQL) != ReturnCode.NoError)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (int)CWrenchErrorCodes.WrenchErrorCode.DATABASE_ERROR));
                    return eReturnCode;
                }
                eReturnCode = ReturnCode.NoError;
            }
            catch (Exception ex)
            {
                asMessages = new List<string>();
                asMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.EXCEPTION, asMessages));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchExit);
                oDiagnostics = null;
                asMessages = null;
                oVarList = null;
            }
            return eReturnCode;
        }


        /// <summary>
        /// Validates Wrench_DataContract.WorkBreakdownStructure.WBS DataContractObject for required fields
        /// </summary>
        /// <returns>
        /// </returns>
        /// <remarks>
        /// Parameter <b>oWBS</b> is of type <i>Wrench_DataContract.WorkBreakdownStructure.WBS</i>
        /// </remarks>
        private ReturnCode ValidateDataLockUnlockWBS(WBS oWBS)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            List<string> asMessages = null;
            try
            {
                CUtility oUtility = new CUtility(ref moBaton);
                // A null object is rejected with an invalid-input message, while a null wbsHeader
                // throws on the next access and is reported through the catch.
                if (oWBS == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.INVALID_INPUT_VALUES));
                    return eReturnCode;
                }

                // Changes the caller's header: a missing OPERATION_ID is set to UPDATE before
                // validation, so ValidateInputData checks the object as an update, and an existing
                // value is left as it is.
                if (!oWBS.wbsHeader.OPERATION_ID.HasValue)
                    oWBS.wbsHeader.OPERATION_ID = (int)CEnumerator.DBManager.Operations.UPDATE;

                // No message is added here when ValidateInputData returns Failure; only the return
                // code carries that result.
                if (oUtility.ValidateInputData(oWBS) == ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                eReturnCode = ReturnCode.NoError;
            }
            catch (Exception ex)
            {
                asMessages = new List<string>();
                asMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.EXCEPTION, asMessages));
                eReturnCode = ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchExit);
                oDiagnostics = null;
                asMessages = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Validates to lock unlock WBS
        /// </summary>
        /// <returns>
        /// </returns>
        /// <remarks>
        /// Parameter <b>oWBS</b> is of type <i>Wrench_DataContract.WorkBreakdownStructure.WBS</i>
        /// </remarks>
        private ReturnCode ValidateLockUnlockWBS(WBS oWBS, int iLockedBy = 0)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            List<string> asMessages = null;
            CDBManager oDBManager;
            int iWBSId = -1;
            List<string> oVarList;
            DataSet oSQLDS = null;
            DataSet oParamInfo = null;
            int iLockStatus = -1, iIsLocked = -1;
            string sLockedBy = string.Empty, sLockedByName = string.Empty, sLockedByLogin = string.Empty;
            try
            {
                CUtility oUtility = new CUtility(ref moBaton);
                if (oWBS == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.INVALID_INPUT_VALUES));
                    return eReturnCode;
                }

                // Field validation runs first and may fill in OPERATION_ID on the caller's header
                // before any lock checks.
                if (ValidateDataLockUnlockWBS(oWBS) == ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                // IS_LOCKED on the incoming header is the requested state: 0 asks to unlock and 1
                // asks to lock.
                iWBSId = (int)oWBS.wbsHeader.WBS_ID;
                iIsLocked = (int)oWBS.wbsHeader.IS_LOCKED;

                //Check lock unlock security
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The current login needs the lock/unlock right on this WBS; a denial returns
                // Failure without a message being added here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.WORK_BREAKDOWN_STRUCTURE, iWBSId, CEnumerator.WorkBreakdownStructure.Security.CRMI_WBS_LOCK_UNLOCK_BUTTON, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                {
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oVarList = new List<string>();
                oVarList.Add(iWBSId.ToString());
                oSQLDS = new DataSet();
                // Reads the stored lock state and holder, which are compared below with the
                // requested state in iIsLocked.
                oSQLDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CSQLManager.SQLKeys.GET_WBS, oVarList), "IS_LOCKED, LOCKED_BY, LOCKED_ON"), false);
                if (oSQLDS == null || oSQLDS.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (int)CWrenchErrorCodes.WrenchErrorCode.DATABASE_ERROR));
                    return eReturnCode;
                }
                // With no stored row iLockStatus stays -1, so neither refusal below can fire and
                // the request passes.
                if (oSQLDS.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oSQLDS.Tables[0].Rows[0]["IS_LOCKED"].ToString(), out iLockStatus);
                    sLockedBy = oSQLDS.Tables[0].Rows[0]["LOCKED_BY"].ToString();
                }
                // Runs only when iLockedBy is 1 and then passes that same 1 as the USER_ID, so the
                // login found is the one for user id 1; for any other argument sLockedByLogin
                // keeps its initial value.
                if (iLockedBy == 1)
                {
                    oParamInfo = null;
                    CSQLManager.MakeParm(ref oParamInfo, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, iLockedBy.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    oDBManager.GetFieldValue<string>("USER_MSTR", "LOGIN_NAME", ref sLockedByLogin, oParamInfo);
                }
                if (iIsLocked == 0)  // 0 - Unlock
                {
                    // Unlock is refused only when the WBS is locked and the caller is not ADMIN,
                    // not the stored holder, and the login found above is not the holder, all
                    // compared in upper case. For example, a caller with login user_a may unlock a
                    // lock held by USER_A.
                    if (iLockStatus == 1 && !(moBaton.msLoginName.ToUpper() == "ADMIN") && (moBaton.msLoginName.ToUpper() != sLockedBy.ToUpper()) && (sLockedByLogin.ToUpper() != sLockedBy.ToUpper()))
                    {
                        oParamInfo = null;
                        CSQLManager.MakeParm(ref oParamInfo, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLockedBy, CEnumerator.DBManager.DBOperators.EQUALS);
                        // The holder's display name is read from USER_MSTR by LOGIN_NAME and
                        // becomes the argument of the WBS_LOCKED_BY message.
                        oDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sLockedByName, oParamInfo);
                        asMessages = new List<string>();
                        asMessages.Add(sLockedByName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.WBS_LOCKED_BY, asMessages));
                        return eReturnCode;
                    }
                }
                else if (iIsLocked == 1)   // 1 - Lock
                {
                    // Locking an already locked WBS is refused whoever holds the lock, including
                    // the caller.
                    if (iLockStatus == 1)
                    {
                        oParamInfo = null;
                        CSQLManager.MakeParm(ref oParamInfo, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLockedBy, CEnumerator.DBManager.DBOperators.EQUALS);
                        oDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sLockedByName, oParamInfo);
                        asMessages = new List<string>();
                        asMessages.Add(sLockedByName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.WBS_LOCKED_BY, asMessages));
                        return eReturnCode;
                    }
                }

                // A requested state other than 0 or 1 skips both checks and is accepted.
                eReturnCode = ReturnCode.NoError;
            }
            catch (Exception ex)
            {
                // Exceptions raised anywhere above, including in the lookups, are turned into a
                // message and a Failure result.
                asMessages = new List<string>();
                asMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, (int)CWrenchErrorCodes.WrenchErrorCode.EXCEPTION, asMessages));
                eReturnCode = ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchExit);
                oDiagnostics = null;
                asMessages = null;
            }
            return eReturnCode;
        }
    }
}
