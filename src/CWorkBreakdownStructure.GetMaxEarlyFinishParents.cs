/*
 * Recalculates the early start and finish dates of the tasks in one work breakdown structure and
 * writes them back to the database. ValidateUpdateCriticalPath gates the work on the structure's
 * lock and the user's ModifyWBS right, and GetParentTasks and GetRescheduleTaskDetails load task
 * rows for the structure's id. ManageConstraintsEarlyDates, IsAllParentsProcessed and
 * GetMaxEarlyFinishParents work only in memory, on the first table of a DataSet passed by ref. In
 * that table a task can have several rows, one per PRE_TASK_ID link, and the PROCESS_CODE column
 * marks a task as processed. UpdateRescheduleTaskDetails and BulkUpdateEarlyDates upload an edited
 * table into a temporary table and run two stored statements. No method throws: each catches
 * exceptions, adds a message to moBaton.Messages, and reports failure through its return value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.WorkBreakdownStructure;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns Passed only when the request is non-null, the structure is not locked and
        /// CheckSecurity reports Authorized. A null request or a lock adds a message here; a
        /// security refusal returns Failed without adding one in this method.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateCriticalPath(RescheduleTaskDetails oRequest)
        {
            // Starts as Failed and is set to Passed only as the last step of the try block, so
            // every early return and the catch path report Failed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDB;

            DataSet oDs = new DataSet();
            DataSet oDsParms = null;

            List<string> oParms = null;

            string msSQL = string.Empty;

            // A missing lock row leaves -1, and an unparsable IS_LOCKED becomes 0 through
            // TryParse, so neither blocks the update; only a value of exactly 1 does.
            int iIsLocked = -1;

            string sLoggedInUserName = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.InvalidParameters, null));
                    return eReturnCode;
                }

                oDB = new CDBManager(ref moBaton);

                oParms = new List<string>();
                oParms.Add(oRequest.WBSId.ToString());

                // Only the first row of the first returned table is read, and only its IS_LOCKED
                // and LOCKED_BY values are used below.
                msSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WorkBreakdownStructure,
                                                                    DBManager.DataMod.RescheduleWorkbreakdownStructure.GetRescheduleWBSLockDetails,
                                                                    oParms), "IS_LOCKED,LOCKED_BY,LOCKED_ON");
                oDs = oDB.GetData(msSQL, false);

                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(Convert.ToString(oDs.Tables[0].Rows[0]["IS_LOCKED"]), out iIsLocked);
                    if (iIsLocked == 1)
                    {
                        // MakeParm takes oDsParms by ref and builds the filter LOGIN_NAME =
                        // LOCKED_BY. GetFieldValue then reads USER_NAME from USER_MSTR with that
                        // filter, so the lock message names the user's display name rather than
                        // the login.
                        oDsParms = null;
                        CSQLManager.MakeParm(ref oDsParms, "LOGIN_NAME", DBManager.DataTypes.SqlDbType_NVarChar, Convert.ToString(oDs.Tables[0].Rows[0]["LOCKED_BY"]), DBManager.DBOperators.Equal);
                        oDB.GetFieldValue("USER_MSTR", "USER_NAME", ref sLoggedInUserName, oDsParms);

                        oParms = new List<string>();
                        oParms.Add(sLoggedInUserName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.WBSUpdateFailedAsItsLocked, oParms));
                        return eReturnCode;
                    }
                }

                CSecurity oSecurity = new CSecurity(ref this.moBaton);
                // The lock check comes first, so a locked structure reports the lock even to a
                // user who would also fail this security check.
                if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.WorkBreakdownStructure, oRequest.WBSId, CEnumerator.WorkBreakdownStructure.Security.ModifyWBS, this.moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.Authorized)
                {
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception ex)
            {
                // The exception text becomes the only message parameter, and nothing is rethrown,
                // so callers must check the return code and moBaton.Messages.
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.Exception, oParms));
            }
            finally
            {
                // The finally block also runs on the early returns inside try, so the End
                // diagnosis always pairs with the Start one.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oParms = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Loads rows for the request's structure into oDsParentTasks. It uses the successor query
        /// when FetchSuccessorTasks is true and the parent query otherwise; the structure id is the
        /// only SQL parameter. A null request throws inside try, so the method returns Failed.
        /// </summary>
        public CEnumerator.ReturnCode GetParentTasks(RescheduleTaskDetails oRequest, ref DataSet oDsParentTasks, bool FetchSuccessorTasks = false)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDB;

            List<string> oParms = null;

            string msSQL = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDB = new CDBManager(ref moBaton);

                // An empty DataSet is assigned before anything that can throw, so on failure the
                // caller's ref holds an empty DataSet and not its previous value.
                oDsParentTasks = new DataSet();

                oParms = new List<string>();
                oParms.Add(oRequest.WBSId.ToString());

                if (FetchSuccessorTasks)
                {
                    msSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure,
                                               DBManager.DataMod.RescheduleWorkbreakdownStructure.GetSuccessorTaksInWBS,
                                               oParms);
                }
                else
                {
                    msSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure,
                                               DBManager.DataMod.RescheduleWorkbreakdownStructure.GetParentTasksInWBS,
                                               oParms);
                }

                // GetData's result replaces the empty DataSet. Passed means only that no exception
                // occurred, not that any rows came back.
                oDsParentTasks = oDB.GetData(msSQL, false);

                eReturnCode = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.Exception, oParms));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDB = null;
                oParms = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Loads the structure's reschedule task rows with the GetRescheduleTaskDetails query. A
        /// null request or a throwing query gives Failed and leaves an empty DataSet in the ref
        /// argument, and Passed does not imply that any rows were found.
        /// </summary>
        public CEnumerator.ReturnCode GetRescheduleTaskDetails(RescheduleTaskDetails oRequest, ref DataSet oDsRescheduleTasks)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDB;

            List<string> oParms = null;

            string msSQL = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDB = new CDBManager(ref moBaton);

                oDsRescheduleTasks = new DataSet();

                oParms = new List<string>();
                oParms.Add(oRequest.WBSId.ToString());

                msSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure,
                                           DBManager.DataMod.RescheduleWorkbreakdownStructure.GetRescheduleTaskDetails,
                                           oParms);
                oDsRescheduleTasks = oDB.GetData(msSQL, false);

                eReturnCode = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.Exception, oParms));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDB = null;
                oParms = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Writes an edited task table back in three steps on one CDBManager. It uploads
        /// oDtRescheduleTasks as #WBS_DETAILS1, runs the CreateTemporarySchdTaskTable statement,
        /// then runs the UpdateWorkBreakdownStructureDetails statement. The first step that fails
        /// stops the rest.
        /// </summary>
        public CEnumerator.ReturnCode UpdateRescheduleTaskDetails(RescheduleTaskDetails oRequest, DataTable oDtRescheduleTasks)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDB;

            List<string> oParms = null;

            string msSQL = string.Empty;

            string sTableName = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDB = new CDBManager(ref moBaton);

                oParms = new List<string>();
                oParms.Add(oRequest.WBSId.ToString());

                // This statement is only built here; it runs after the upload below has not
                // returned Failed.
                msSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure,
                                           DBManager.DataMod.RescheduleWorkbreakdownStructure.CreateTemporarySchdTaskTable,
                                           oParms);

                // In SQL Server a name beginning with # is a session-local temporary table; both
                // statements that follow go through the same oDB instance.
                sTableName = "#WBS_DETAILS1";

                // Only Failed stops the method here; any other code from the upload lets the two
                // statements run.
                eReturnCode = oDB.ExecuteSQL(oDtRescheduleTasks, sTableName, true);

                if (eReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }

                // Reset to Failed so that the two early returns below report failure even though
                // the upload succeeded.
                eReturnCode = CEnumerator.ReturnCode.Failed;

                if (oDB.ExecuteSQL(msSQL) != CEnumerator.ReturnCode.Passed)
                {
                    return eReturnCode;
                }

                oParms = new List<string>();
                oParms.Add(oRequest.WBSId.ToString());

                msSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure,
                                           DBManager.DataMod.RescheduleWorkbreakdownStructure.UpdateWorkBreakdownStructureDetails,
                                           oParms);

                // Runs after the statement above has passed, so the update always follows the
                // temporary-table statement.
                if (oDB.ExecuteSQL(msSQL) != CEnumerator.ReturnCode.Passed)
                {
                    return eReturnCode;
                }

                // Reached only when the upload and both statements have succeeded.
                eReturnCode = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.Exception, oParms));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDB = null;
                oParms = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Applies the task's schedule constraint to its early dates in oDsAllTasks. It moves
        /// whichever end the constraint names and gets the other end from GetScheduleDate and the
        /// budgeted duration. Nothing is written to the database; changed rows are stamped with
        /// sProcessCode, and IsAllParentsProcessed reads that stamp.
        /// </summary>
        public CEnumerator.ReturnCode ManageConstraintsEarlyDates(int iChildTaskid, ref DataSet oDsAllTasks, string sProcessCode, Wrench_DataContract.Utilities.CalendarWeekDetails calendarWeekDetails,
                                                                  DateTime? dtRescheduleStartDate = null)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            List<string> oParms = null;

            // A blank or unparsable cell also yields DateTime.MinValue through TryParse, and a
            // MinValue constraint date switches constraint handling off for that row.
            DateTime dtConstraintDate = DateTime.MinValue;
            DateTime dtEarlyStartDate = DateTime.MinValue;
            DateTime dtEarlyFinishDate = DateTime.MinValue;
            int iConstraintType = 0;
            decimal dcBudgetedDuration;

            dcBudgetedDuration = 0;
            // Declared outside the row loop and never set back to -1. Once one row of the task has
            // moved the dates, every later row in the same call also reaches the write-back step.
            int iUpdateFlag = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A task with several predecessor links matches several rows, and each one is
                // evaluated in turn with its own constraint and dates.
                var mDataRows = oDsAllTasks.Tables[0].Select(string.Concat("TASK_ID = ", iChildTaskid.ToString())).Distinct().ToList<DataRow>();

                foreach (DataRow dr in mDataRows)
                {
                    DateTime.TryParse(Convert.ToString(dr["EARLY_START_DATE"]), out dtEarlyStartDate);
                    DateTime.TryParse(Convert.ToString(dr["EARLY_FINISH_DATE"]), out dtEarlyFinishDate);
                    DateTime.TryParse(Convert.ToString(dr["CONSTRAINT_DATE"]), out dtConstraintDate);
                    decimal.TryParse(Convert.ToString(dr["BUDGETED_DURATION"]), out dcBudgetedDuration);

                    int iBudgetedDuration = (int)dcBudgetedDuration;

                    int.TryParse(Convert.ToString(dr["CONSTRAINT_TYPE"]), out iConstraintType);

                    // Only constraint types greater than 2 that also have a parsed constraint date
                    // are acted on. Any other combination leaves the row's dates as they are.
                    if (iConstraintType > 2 && dtConstraintDate != DateTime.MinValue)
                    {
                        // MustStartOn acts on any difference, StartNoEarlierThan only when the
                        // start is earlier, and StartNoLaterThan only when it is later. Example:
                        // early start on day 3 with a constraint on day 5 moves the start to day
                        // 5, and the finish becomes GetScheduleDate of day 5 with the budgeted
                        // duration.
                        if (iConstraintType == (int)CEnumerator.WorkBreakdownStructure.ScheduleConstraint.MustStartOn)
                        {
                            if (dtEarlyStartDate != dtConstraintDate)
                            {
                                dtEarlyStartDate = dtConstraintDate;
                                dtEarlyFinishDate = GetScheduleDate(calendarWeekDetails, dtEarlyStartDate, dcBudgetedDuration, false, false, false);
                                iUpdateFlag = 1;
                            }
                        }
                        else if (iConstraintType == (int)CEnumerator.WorkBreakdownStructure.ScheduleConstraint.StartNoEarlierThan)
                        {
                            if (dtEarlyStartDate < dtConstraintDate)
                            {
                                dtEarlyStartDate = dtConstraintDate;
                                dtEarlyFinishDate = GetScheduleDate(calendarWeekDetails, dtEarlyStartDate, dcBudgetedDuration, false, false, false);
                                iUpdateFlag = 1;
                            }
                        }
                        else if (iConstraintType == (int)CEnumerator.WorkBreakdownStructure.ScheduleConstraint.StartNoLaterThan)
                        {
                            if (dtEarlyStartDate > dtConstraintDate)
                            {
                                dtEarlyStartDate = dtConstraintDate;
                                dtEarlyFinishDate = GetScheduleDate(calendarWeekDetails, dtEarlyStartDate, dcBudgetedDuration, false, false, false);
                                iUpdateFlag = 1;
                            }
                        }
                        else if (iConstraintType == (int)CEnumerator.WorkBreakdownStructure.ScheduleConstraint.MustFinishOn)
                        {
                            // The finish-side types fix early finish at the constraint date. Early
                            // start is then derived by passing the negated duration, so a budgeted
                            // duration of 4 is passed as -4 from the new finish.
                            if (dtEarlyFinishDate != dtConstraintDate)
                            {
                                dtEarlyFinishDate = dtConstraintDate;
                                dtEarlyStartDate = GetScheduleDate(calendarWeekDetails, dtEarlyFinishDate, (decimal.Zero - dcBudgetedDuration), false, false, false);
                                iUpdateFlag = 1;
                            }
                        }
                        else if (iConstraintType == (int)CEnumerator.WorkBreakdownStructure.ScheduleConstraint.FinishNoEarlierThan)
                        {
                            if (dtEarlyFinishDate < dtConstraintDate)
                            {
                                dtEarlyFinishDate = dtConstraintDate;
                                dtEarlyStartDate = GetScheduleDate(calendarWeekDetails, dtEarlyFinishDate, (decimal.Zero - dcBudgetedDuration), false, false, false);
                                iUpdateFlag = 1;
                            }
                        }
                        else if (iConstraintType == (int)CEnumerator.WorkBreakdownStructure.ScheduleConstraint.FinishNoLaterThan)
                        {
                            if (dtEarlyFinishDate > dtConstraintDate)
                            {
                                dtEarlyFinishDate = dtConstraintDate;
                                dtEarlyStartDate = GetScheduleDate(calendarWeekDetails, dtEarlyFinishDate, (decimal.Zero - dcBudgetedDuration), false, false, false);
                                iUpdateFlag = 1;
                            }
                        }
                    }

                    if (iUpdateFlag == 1)
                    {
                        // With no reschedule date, any change is written. With one, the new dates
                        // are written only if the constrained early start falls strictly after it.
                        // Example: reschedule date day 10 and constrained start day 8 sends the
                        // rows to the else branch.
                        if (!dtRescheduleStartDate.HasValue || (dtRescheduleStartDate.HasValue && dtRescheduleStartDate.HasValue && dtEarlyStartDate > dtRescheduleStartDate.Value))
                        {
                            // Every row of the task receives the new dates and the process code,
                            // not just the row that was evaluated.
                            foreach (DataRow drTask in oDsAllTasks.Tables[0].Select(string.Concat("TASK_ID = '", iChildTaskid.ToString(), "'")))
                            {
                                drTask["EARLY_START_DATE"] = dtEarlyStartDate;
                                drTask["EARLY_FINISH_DATE"] = dtEarlyFinishDate;
                                drTask["PROCESS_CODE"] = sProcessCode;
                            }
                        }
                        else
                        {
                            // Here the early dates are left unchanged. Instead the task's
                            // constraint becomes MustFinishOn, dated on the reschedule start date,
                            // and the rows are stamped as processed.
                            foreach (DataRow drTask in oDsAllTasks.Tables[0].Select(string.Concat("TASK_ID = '", iChildTaskid.ToString(), "'")))
                            {
                                drTask["CONSTRAINT_TYPE"] = (int)CEnumerator.WorkBreakdownStructure.ScheduleConstraint.MustFinishOn;
                                drTask["CONSTRAINT_DATE"] = dtRescheduleStartDate;
                                drTask["PROCESS_CODE"] = sProcessCode;
                            }
                        }

                    }
                }

                // Passed is also returned when no row matched iChildTaskid.
                eReturnCode = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.Exception, oParms));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oParms = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Returns true when every positive PRE_TASK_ID on the child's rows names a task that
        /// exists in the table and has a process code. Rows with a zero, blank or unparsable
        /// PRE_TASK_ID are skipped, so a task with no predecessors returns true. Example: child 7
        /// with links to 3 and 4, where task 4 has PROCESS_CODE '', returns false.
        /// </summary>
        public bool IsAllParentsProcessed(int iChildTaskId, ref DataSet oDsAllTasks)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);

            // Starts true and only ever changes to false. An exception that occurs before any
            // false is set therefore still returns true, after a message is added.
            bool result = true;
            List<DataRow> oDataRows = null;
            List<string> oParms = null;
            int iParentTaskId = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                foreach (DataRow dr in oDsAllTasks.Tables[0].Select(string.Concat("TASK_ID = ", iChildTaskId.ToString())).ToList<DataRow>())
                {
                    int.TryParse(Convert.ToString(dr["PRE_TASK_ID"]), out iParentTaskId);

                    if (iParentTaskId > 0)
                    {
                        oDataRows = oDsAllTasks.Tables[0].Select(string.Concat("TASK_ID = ", iParentTaskId.ToString())).ToList<DataRow>();

                        // A predecessor id with no rows of its own counts as unprocessed, so the
                        // child is reported as not ready.
                        if (oDataRows == null || oDataRows.Count == 0)
                        {
                            result = false;
                            break;
                        }

                        // If any of the parent's rows has a null or empty PROCESS_CODE, the parent
                        // counts as unprocessed, even when its other rows carry a code.
                        oDataRows = oDsAllTasks.Tables[0].Select(string.Concat("TASK_ID = ", iParentTaskId.ToString(), " AND (PROCESS_CODE IS NULL OR PROCESS_CODE = '')")).ToList<DataRow>();

                        if (oDataRows != null && oDataRows.Count > 0)
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.Exception, oParms));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oParms = null;
            }

            return result;
        }

        /// <summary>
        /// Returns the latest date that any of the child's predecessor links imposes, starting from
        /// DateTime.MinValue. MinValue is also what comes back when no row has a predecessor
        /// present in the table. If an exception occurs, the maximum reached so far is returned
        /// after a message is added.
        /// </summary>
        public DateTime GetMaxEarlyFinishParents(int iChildTaskId, int iChildTaskDuration, Wrench_DataContract.Utilities.CalendarWeekDetails calendarWeekDetails, ref DataSet oDsAllTasks)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            List<string> oParms = null;
            DateTime datResult = DateTime.MinValue;
            DateTime datTemp = DateTime.MinValue;

            string sParentRelationshipType = string.Empty;
            string sParentRelationshipElag = string.Empty;
            string sRelationshipElag = string.Empty;
            DateTime dtParentRelationshipActualStartDate = DateTime.MinValue;
            DateTime dtParentRelationshipActualFinishDate = DateTime.MinValue;
            int iParentRelationshipLeadLag = 0;
            List<DataRow> oParentDataRows = null;
            int iParentTaskId = 0;
            DataRow dr1 = null;
            DateTime dtActualStartDate = DateTime.MinValue;
            DateTime dtActualFinishDate = DateTime.MinValue;
            int iRelationshipIsInactive = 0;
            bool isNegativeELag;
            int iParentTaskDuration = 0;
            int iParentTaskCalendarId = 0;
            DateTime dtChildActualStartDate = DateTime.MinValue;

            isNegativeELag = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                foreach (DataRow dr in oDsAllTasks.Tables[0].Select(string.Concat("TASK_ID = ", iChildTaskId.ToString())).ToList<DataRow>())
                {
                    sRelationshipElag = string.Empty;
                    iRelationshipIsInactive = 0;
                    iParentTaskDuration = 0;
                    iParentTaskCalendarId = 0;

                    dtChildActualStartDate = DateTime.MinValue;

                    int.TryParse(Convert.ToString(dr["PRE_TASK_ID"]), out iParentTaskId);
                    DateTime.TryParse(Convert.ToString(dr["ACT_START_DATE"]), out dtChildActualStartDate);

                    if (iParentTaskId > 0)
                    {
                        oParentDataRows = oDsAllTasks.Tables[0].Select(string.Concat("TASK_ID = ", iParentTaskId.ToString())).ToList<DataRow>();

                        if (oParentDataRows != null && oParentDataRows.Count > 0)
                        {
                            // Reset for each link so that one link's ELAG flag or computed date
                            // does not carry into the next. A datTemp left at MinValue can never
                            // raise datResult.
                            isNegativeELag = false;
                            datTemp = DateTime.MinValue;

                            dr1 = oParentDataRows[0];
                            // TYPE, LAG, ELAG and IS_INACTIVE are read from the child's row
                            // because they describe the link. Duration, calendar id and dates come
                            // from dr1, the parent's first row.
                            sParentRelationshipType = Convert.ToString(dr["TYPE"]);
                            // A lag such as "3d" becomes "3", then 3, and "-2d" becomes -2. Text
                            // that still fails to parse gives 0 through the TryParse below.
                            string sParentRelationshipLag = Convert.ToString(dr["LAG"]).Replace("d", "");

                            // The ELAG branch is chosen whenever ELAG is non-blank both before and
                            // after removing "d", whatever its sign. A lone "d" keeps the LAG
                            // branch.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["ELAG"])) && !string.IsNullOrWhiteSpace(Convert.ToString(dr["ELAG"]).Replace("d", "")))
                            {
                                sRelationshipElag = Convert.ToString(dr["ELAG"]).Replace("d", "");
                                isNegativeELag = true;
                            }

                            // An IS_INACTIVE value that is blank, or anything other than 1, treats
                            // the link as active.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(dr["IS_INACTIVE"])))
                            {
                                int.TryParse(Convert.ToString(dr["IS_INACTIVE"]), out iRelationshipIsInactive);
                            }

                            // A fractional duration such as "2.5" is truncated to whole days.
                            decimal dcParentTaskDuration;
                            decimal.TryParse(Convert.ToString(dr1["BUDGETED_DURATION"]), out dcParentTaskDuration);
                            iParentTaskDuration = (int)dcParentTaskDuration;
                            int.TryParse(sParentRelationshipLag, out iParentRelationshipLeadLag);

                            if (dr1["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(Convert.ToString(dr1["TASK_CALENDAR_ID"])))
                            {
                                int.TryParse(Convert.ToString(dr1["TASK_CALENDAR_ID"]), out iParentTaskCalendarId);
                            }

                            // Despite the variable names, these hold the parent's EARLY_START_DATE
                            // and EARLY_FINISH_DATE; no actual dates are read for the calculation.
                            DateTime.TryParse(Convert.ToString(dr1["EARLY_START_DATE"]), out dtParentRelationshipActualStartDate);
                            DateTime.TryParse(Convert.ToString(dr1["EARLY_FINISH_DATE"]), out dtParentRelationshipActualFinishDate);

                            // For an inactive link the parent's own dates are skipped. The method
                            // recurses with the parent's id and duration, so the child receives
                            // the latest date imposed on the parent by the parent's predecessors.
                            // The recursion ends at tasks with no positive PRE_TASK_ID present in
                            // the table.
                            if (iRelationshipIsInactive == 1)
                            {
                                datTemp = GetMaxEarlyFinishParents(iParentTaskId, iParentTaskDuration, calendarWeekDetails, ref oDsAllTasks);
                            }
                            else if (!isNegativeELag)
                            {
                                switch (sParentRelationshipType)
                                {
                                    case "FS"://Finish-Start
                                        // The fourth GetScheduleDate argument is true only for a
                                        // child with positive duration and a non-negative lag.
                                        // Duration 3 with lag 0 gives true; duration 0 with lag 2,
                                        // or any lag of -1, gives false.
                                        if (iChildTaskDuration > 0 && iParentRelationshipLeadLag >= 0)
                                        {
                                            datTemp = GetScheduleDate(calendarWeekDetails, dtParentRelationshipActualFinishDate, iParentRelationshipLeadLag, true, false, false);
                                        }
                                        else
                                        {
                                            datTemp = GetScheduleDate(calendarWeekDetails, dtParentRelationshipActualFinishDate, iParentRelationshipLeadLag, false, false, false);
                                        }
                                        break;
                                    case "SS"://Start-Start
                                        if (iChildTaskDuration > 0 && iParentRelationshipLeadLag >= 0)
                                        {
                                            datTemp = GetScheduleDate(calendarWeekDetails, dtParentRelationshipActualStartDate, iParentRelationshipLeadLag, true, false, false);
                                        }
                                        else
                                        {
                                            datTemp = GetScheduleDate(calendarWeekDetails, dtParentRelationshipActualStartDate, iParentRelationshipLeadLag, false, false, false);
                                        }
                                        break;
                                    case "FF"://Finish-Finish
                                        // The offset is the lag minus the child's duration. Lag 5
                                        // with duration 2 passes 3 with true; lag 2 with duration
                                        // 5 passes -3 with false; lag 0 always passes false.
                                        if (iParentRelationshipLeadLag > 0 && iChildTaskDuration > 0 && (iParentRelationshipLeadLag - iChildTaskDuration) >= 0)
                                        {
                                            datTemp = GetScheduleDate(calendarWeekDetails, dtParentRelationshipActualFinishDate, iParentRelationshipLeadLag - iChildTaskDuration, true, false, false);
                                        }
                                        else
                                        {
                                            datTemp = GetScheduleDate(calendarWeekDetails, dtParentRelationshipActualFinishDate, iParentRelationshipLeadLag - iChildTaskDuration, false, false, false);
                                        }
                                        break;
                                    case "SF"://Start-Finish
                                        // Start-Finish always passes false and offsets from the
                                        // parent's start; lag 1 with child duration 4 passes -3.
                                        datTemp = GetScheduleDate(calendarWeekDetails, dtParentRelationshipActualStartDate, iParentRelationshipLeadLag - iChildTaskDuration, false, false, false);
                                        break;
                                    // An unknown or blank TYPE leaves datTemp at MinValue, so that
                                    // link adds nothing to the result.
                                    default:
                                        break;
                                }


                            }
                            else
                            {
                                // The parsed ELAG overwrites the LAG value for this link; text
                                // that does not parse sets it to 0.
                                int.TryParse(sRelationshipElag, out iParentRelationshipLeadLag);

                                switch (sParentRelationshipType)
                                {
                                    case "FS"://Finish-Start
                                        // ELAG offsets are whole days added with AddMinutes(days ×
                                        // 1440), not through GetScheduleDate. ELAG "-2d" gives
                                        // -2880 minutes, two days before the parent finish, and
                                        // the result then goes through
                                        // GetClosestStartDateInCalendar.
                                        datTemp = dtParentRelationshipActualFinishDate.AddMinutes(iParentRelationshipLeadLag * 60 * 24);
                                        datTemp = GetClosestStartDateInCalendar(datTemp, calendarWeekDetails);
                                        break;
                                    case "SS"://Start-Start
                                        datTemp = dtParentRelationshipActualStartDate.AddMinutes(iParentRelationshipLeadLag * 60 * 24);
                                        datTemp = GetClosestStartDateInCalendar(datTemp, calendarWeekDetails);
                                        break;
                                    case "FF"://Finish-Finish
                                        if (iChildTaskDuration > 0)
                                        {
                                            // As in the LAG branch, the child's duration is
                                            // subtracted, so ELAG 1 with duration 3 places the
                                            // date two days before the parent finish.
                                            datTemp = dtParentRelationshipActualFinishDate.AddMinutes((iParentRelationshipLeadLag - iChildTaskDuration) * 60 * 24);
                                        }
                                        else
                                        {
                                            datTemp = dtParentRelationshipActualFinishDate.AddMinutes((iParentRelationshipLeadLag - iChildTaskDuration) * 60 * 24);
                                        }

                                        datTemp = GetClosestStartDateInCalendar(datTemp, calendarWeekDetails);
                                        break;
                                    case "SF"://Start-Finish
                                        if (iChildTaskDuration > 0)
                                        {
                                            datTemp = dtParentRelationshipActualStartDate.AddMinutes((iParentRelationshipLeadLag - iChildTaskDuration) * 60 * 24);
                                        }
                                        else
                                        {
                                            datTemp = dtParentRelationshipActualStartDate.AddMinutes((iParentRelationshipLeadLag - iChildTaskDuration) * 60 * 24);
                                        }

                                        datTemp = GetClosestStartDateInCalendar(datTemp, calendarWeekDetails);
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Keeps the running maximum across all links. With links giving day 10
                            // and day 12, day 12 is returned.
                            if (datTemp > datResult)
                            {
                                datResult = datTemp;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.Exception, oParms));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oParms = null;
            }

            return datResult;
        }

        /// <summary>
        /// Runs the same three steps as UpdateRescheduleTaskDetails, with the same temporary table
        /// name and the same two queries. It uploads the table, runs CreateTemporarySchdTaskTable,
        /// then runs UpdateWorkBreakdownStructureDetails, stopping at the first failure.
        /// </summary>
        public CEnumerator.ReturnCode BulkUpdateEarlyDates(RescheduleTaskDetails oRequest, DataTable oDtRescheduleTasks)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDB;

            List<string> oParms = null;

            string msSQL = string.Empty;

            string sTableName = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDB = new CDBManager(ref moBaton);

                oParms = new List<string>();
                oParms.Add(oRequest.WBSId.ToString());

                msSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure,
                                           DBManager.DataMod.RescheduleWorkbreakdownStructure.CreateTemporarySchdTaskTable,
                                           oParms);

                sTableName = "#WBS_DETAILS1";

                // Only Failed from the upload stops here; the statements that follow use this same
                // oDB instance.
                eReturnCode = oDB.ExecuteSQL(oDtRescheduleTasks, sTableName, true);

                if (eReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }

                // Reset so that a failure of either statement below is reported as Failed.
                eReturnCode = CEnumerator.ReturnCode.Failed;

                if (oDB.ExecuteSQL(msSQL) != CEnumerator.ReturnCode.Passed)
                {
                    return eReturnCode;
                }

                oParms = new List<string>();
                oParms.Add(oRequest.WBSId.ToString());

                msSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure,
                                           DBManager.DataMod.RescheduleWorkbreakdownStructure.UpdateWorkBreakdownStructureDetails,
                                           oParms);

                if (oDB.ExecuteSQL(msSQL) != CEnumerator.ReturnCode.Passed)
                {
                    return eReturnCode;
                }

                // Passed only after the upload and both statements have succeeded; an exception at
                // any step leaves Failed.
                eReturnCode = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, DBManager.ResultCode.Exception, oParms));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDB = null;
                oParms = null;
            }

            return eReturnCode;
        }
    }
}
