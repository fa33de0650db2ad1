/*
 * Reschedule support for a work breakdown structure (WBS), written as part of a partial class that
 * shares the moBaton context for messages, diagnostics and database access.
 * ValidateRescheduleUnCompletedTasks checks that the WBS is not locked and that the current login
 * may access it. CheckConstraintViolated checks one task row against its constraint type and date,
 * using a finish date derived from a calendar and a budgeted duration. UpdateRescheduleTasks and
 * UpdateTaskConstraint write a caller-supplied task table to a temporary table.
 * UpdateRescheduleTasks then runs level-by-level constraint updates against it. Each method traces
 * Enter and Exit and turns exceptions into a FAILEDTO message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WorkBreakdownStructure;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using DBParams = System.Data.DataSet;



namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns Successful only when the request is non-null, the WBS row does not have
        /// IS_LOCKED equal to 1, and the security check answers Allow. Any other outcome leaves
        /// CriticalError. A null request, a lock or an exception adds a message to moBaton.
        /// </summary>
        public ReturnCode ValidateRescheduleUnCompletedTasks(RescheduleTaskDetails oRequest)
        {
            // Starts pessimistic so every early return reports failure without setting the code
            // again.
            var retCode = ReturnCode.CriticalError;
            var oDiag = new CDiagnostics(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);
                if (oRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)BizLogicMessages.NULLREQUEST));
                    return retCode;
                }

                //Lock the Project/WBS check
                string sqlLock, strlockedBy = string.Empty; int locked = -1;
                // The same manager instance reads the lock columns and, if the WBS is locked,
                // looks up the locking user's name.
                CDBManager oDBMgrLck = new CDBManager(ref moBaton);
                List<string> oQryParamsLck = new List<string>() { oRequest.WBSId.ToString() };
                // The WBS detail statement is passed through FilterFields with the three lock
                // columns; only IS_LOCKED and LOCKED_BY are read below.
                sqlLock = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BizLogic, (int)SQLStatement.WBS_REQ_DTL, oQryParamsLck), "IS_LOCKED,LOCKED_BY,LOCKED_ON");
                var dsLock = oDBMgrLck.GetData(sqlLock);
                // When no WBS row comes back, the lock check is skipped and the method goes
                // straight on to the security check.
                if (dsLock != null && dsLock.Tables.Count > 0 && dsLock.Tables[0].Rows.Count > 0)
                {
                    // A blank or non-numeric IS_LOCKED makes TryParse write 0, so the WBS counts
                    // as unlocked.
                    Int32.TryParse(dsLock.Tables[0].Rows[0]["IS_LOCKED"].ToString(), out locked);
                    if (locked == 1)
                    {
                        DBParams oDBParams = null;
                        // LOCKED_BY is matched against USER_MSTR.LOGIN_NAME so the message can
                        // show USER_NAME; if the lookup finds nothing, strlockedBy keeps its empty
                        // value.
                        CSQLManager.MakeParm(ref oDBParams, "LOGIN_NAME", DBManager.DataTypes.VARCHAR, dsLock.Tables[0].Rows[0]["LOCKED_BY"].ToString(), DBManager.DBOperators.Default);
                        oDBMgrLck.GetFieldValue("USER_MSTR", "USER_NAME", ref strlockedBy, oDBParams);
                        List<string> oQryParams2 = new List<string>() { strlockedBy };
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)BizLogicMessages.WBS_LOCKED_BY_USER, oQryParams2));
                        return retCode;
                    }
                }

                CSecurity oSecurity = new CSecurity(ref this.moBaton);
                // Access is checked for the WBS id under the AccessWBS right, for the login held
                // in moBaton.
                var retValue = oSecurity.CheckSecurity(CEnumerator.Objects.WBS, oRequest.WBSId, CEnumerator.WorkBreakdownStructure.Security.AccessWBS, moBaton.msLoginName);

                // A denial returns CriticalError, and this method adds no message of its own.
                if (retValue != CEnumerator.SecurityAccess.Allow)
                    return retCode;
                
                retCode = ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter; retCode is still CriticalError
                // at this point.
                var oQryParams = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)BizLogicMessages.FAILEDTO, oQryParams));
            }
            finally
            {
                // Runs on every exit path, early returns included, so Enter and Exit traces stay
                // paired.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
            }
            return retCode;
        }
        /// <summary>
        /// Returns true when the task's constraint is judged violated by starting at newEarlyStart.
        /// It returns false when no row matches iChildTaskid. The flag is not reset between
        /// matching rows, so with several rows an earlier true survives unless a later branch sets
        /// false. On an exception it returns the flag as it stood and adds a message.
        /// </summary>
        public bool CheckConstraintViolated(int iChildTaskid, DateTime newEarlyStart, ref System.Data.DataSet oDsAllTasks, Wrench_DataContract.Utilities.CalendarWeekDetails calendarWeekDetails, DateTime? dtRescheduleStartDate = null)
        {
            var oDiag = new CDiagnostics(ref moBaton);
            List<string> oParams;
            bool bConstraintViolated = false;
            int iConstraintType = 0;
            decimal dBudgetedDuration = 0;
            DateTime dConstraintDate = DateTime.MinValue;
            DateTime dFinishDate = DateTime.MinValue;
            DateTime latefinish = DateTime.MinValue;
            // Every start comparison below uses this fixed value; only the finish date is derived.
            DateTime dStartDate = newEarlyStart;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);

                // The filter is built from an int, so it is always a plain numeric equality on
                // TASK_ID.
                foreach (DataRow parentTaskRow in oDsAllTasks.Tables[0].Select("TASK_ID = " + iChildTaskid.ToString()).Distinct().ToList())
                {
                        // An empty or unparsable CONSTRAINT_DATE leaves DateTime.MinValue, which
                        // keeps the row out of the dated-constraint branches below.
                        DateTime.TryParse(parentTaskRow["CONSTRAINT_DATE"].ToString(), out dConstraintDate);
                        // An unparsable duration becomes 0, so the finish date is derived from a
                        // zero duration.
                        Decimal.TryParse(parentTaskRow["BUDGETED_DURATION"].ToString(), out dBudgetedDuration);

                        // The finish date is what GetScheduleDate gives for the start, duration
                        // and calendar; only the finish-type constraints use it.
                        dFinishDate = GetScheduleDate(calendarWeekDetails, dStartDate, dBudgetedDuration);
                        Int32.TryParse(parentTaskRow["CONSTRAINT_TYPE"].ToString(), out iConstraintType);

                        // The two undated types report a violation whatever the dates are.
                        if (iConstraintType == (int)WBSTaskConstraint.StartAsFastAsPossible)
                        {
                            bConstraintViolated = true;
                        }
                        else if (iConstraintType == (int)WBSTaskConstraint.AsLateAsPossible)
                        {
                            bConstraintViolated = true;
                        }
                        else if (iConstraintType > (int)WBSTaskConstraint.AsLateAsPossible && dConstraintDate != DateTime.MinValue)
                        {
                            // Reached only for type values above AsLateAsPossible with a parsed
                            // constraint date. Each branch follows one pattern: when a reschedule
                            // start date is given, a constraint date on or after it means no
                            // violation; otherwise the type's own comparison decides.
                            if (iConstraintType == (int)WBSTaskConstraint.MustStartOn)
                            {
                                // A null reschedule date and DateTime.MinValue both mean none was
                                // given.
                                if (dtRescheduleStartDate != null && dtRescheduleStartDate != DateTime.MinValue)
                                {
                                    // Example: constraint on day 10 and reschedule from day 5
                                    // gives false; constraint on day 1 with start on day 5 gives
                                    // true.
                                    if (dConstraintDate >= dtRescheduleStartDate) //any constraint will start before start constraint date then that constraint need to be changed
                                    { bConstraintViolated = false; }
                                    else if (dStartDate != dConstraintDate)
                                    {
                                        bConstraintViolated = true; //previously to start date then, violation need to changed to start contraint date
                                    }
                                }
                                else if (dStartDate != dConstraintDate)
                                {
                                    // Without a reschedule date, MustStartOn needs an exact match,
                                    // time of day included.
                                    bConstraintViolated = true; //previously to start date then, violation need to changed to start contraint date
                                }
                            }
                            else if (iConstraintType == (int)WBSTaskConstraint.StartNoEarlierThan)
                            {
                                if (dtRescheduleStartDate != null && dtRescheduleStartDate != DateTime.MinValue)
                                {
                                    if (dConstraintDate >= dtRescheduleStartDate) //any constraint will start before start constraint date then that constraint need to be changed
                                    { bConstraintViolated = false; }
                                    else if (dStartDate < dConstraintDate)
                                    {
                                        bConstraintViolated = true; // violation need to changed to start contraint date
                                    }
                                    else if (dStartDate == dtRescheduleStartDate) //reschedule date is same as constraint date then it need to move ahead
                                    {
                                        bConstraintViolated = true;
                                    }
                                }
                                else if (dStartDate < dConstraintDate)
                                {
                                    bConstraintViolated = true; // violation need to changed to start contraint date
                                }
                            }
                            else if (iConstraintType == (int)WBSTaskConstraint.StartNoLaterThan)
                            {
                                // Mirror of StartNoEarlierThan, with a start after the constraint
                                // date as the violation.
                                if (dtRescheduleStartDate != null && dtRescheduleStartDate != DateTime.MinValue)
                                {
                                    if (dConstraintDate >= dtRescheduleStartDate) //any constraint will start before start constraint date then that constraint need to be changed
                                    { bConstraintViolated = false; }
                                    else if (dStartDate > dConstraintDate)
                                    {
                                        bConstraintViolated = true;
                                    }
                                    else if (dStartDate == dtRescheduleStartDate) //reschedule date is same as constraint date then it need to move ahead
                                    {
                                        bConstraintViolated = true;
                                    }
                                }
                                else if (dStartDate > dConstraintDate)
                                {
                                    bConstraintViolated = true;
                                }
                            }
                            else if (iConstraintType == (int)WBSTaskConstraint.FinishAsSoonAsPossible) //dFinishDate
                            {
                                if (dtRescheduleStartDate != null && dtRescheduleStartDate != DateTime.MinValue)
                                {
                                    // Works back from the constraint date by the budgeted
                                    // duration, giving the start that would finish on the
                                    // constraint date. That derived start, not the constraint
                                    // date, is compared with the reschedule date.
                                    latefinish = GetScheduleDate(calendarWeekDetails, dConstraintDate, 0 - dBudgetedDuration);
                                    // Example: if the derived start falls on day 12 and the
                                    // reschedule is from day 10, the constraint is left as not
                                    // violated.
                                    if (latefinish >= dtRescheduleStartDate) //any constraint will start before start constraint date then that constraint need to be changed
                                    { bConstraintViolated = false; }
                                    else if (dFinishDate != dConstraintDate)
                                    {
                                        bConstraintViolated = true;
                                    }
                                }
                                else if (dFinishDate != dConstraintDate)
                                {
                                    // Without a reschedule date, the derived finish must equal the
                                    // constraint date exactly.
                                    bConstraintViolated = true;
                                }
                            }
                            else if (iConstraintType == (int)WBSTaskConstraint.FinishNoEarlierThan) //dFinishDate
                            {
                                if (dtRescheduleStartDate != null && dtRescheduleStartDate != DateTime.MinValue)
                                {
                                    latefinish = GetScheduleDate(calendarWeekDetails, dConstraintDate, 0 - dBudgetedDuration);
                                    if (latefinish >= dtRescheduleStartDate) //any constraint will start before start constraint date then that constraint need to be changed
                                    { bConstraintViolated = false; }
                                    else if (dFinishDate < dConstraintDate)
                                    {
                                        bConstraintViolated = true;
                                    }
                                    else if (dStartDate == dtRescheduleStartDate) //reschedule date is same as constraint date then it need to move ahead
                                    {
                                        bConstraintViolated = true;
                                    }
                                }
                                else if (dFinishDate < dConstraintDate)
                                {
                                    bConstraintViolated = true;
                                }
                            }
                            else if (iConstraintType == (int)WBSTaskConstraint.FinishNoLaterThan)
                            {
                                // Mirror of FinishNoEarlierThan, with a finish after the
                                // constraint date as the violation.
                                if (dtRescheduleStartDate != null && dtRescheduleStartDate != DateTime.MinValue)
                                {
                                    latefinish = GetScheduleDate(calendarWeekDetails, dConstraintDate, 0 - dBudgetedDuration);
                                    if (latefinish >= dtRescheduleStartDate) //any constraint will start before start constraint date then that constraint need to be changed
                                    { bConstraintViolated = false; }
                                    else if (dFinishDate > dConstraintDate)
                                    {
                                        bConstraintViolated = true;
                                    }
                                    else if (dStartDate == dtRescheduleStartDate) //reschedule date is same as constraint date then it need to move ahead
                                    {
                                        bConstraintViolated = true;
                                    }
                                }
                                else if (dFinishDate > dConstraintDate)
                                {
                                    bConstraintViolated = true;
                                }
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                // The flag is returned as it stood when the exception was thrown.
                var oParams1 = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)BizLogicMessages.FAILEDTO, oParams1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oParams = null;
            }
            return bConstraintViolated;
        }
        /// <summary>
        /// Writes oDtTasks to #WBS_DETAILS6, runs the duration statement for the WBS, then reads
        /// TASK_LEVEL from the first row of the level query. It then runs the constraint update
        /// once for each level from that value minus one down to 0. A null oRequest throws inside
        /// the try and ends as a FAILEDTO message with CriticalError.
        /// </summary>
        public ReturnCode UpdateRescheduleTasks(RescheduleTaskDetails oRequest, System.Data.DataTable oDtTasks)
        {
            var retCode = ReturnCode.CriticalError;
            var oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> oParams = null;
            List<string> oParams2;
            string sql2 = string.Empty, sql = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);
                oDBMgr = new CDBManager(ref moBaton);

                oParams = new List<string>() { oRequest.WBSId.ToString() };
                // The statement is built here but executed only after the task table has been
                // written.
                sql = CSQLManager.GetSQL(Modules.BizLogic, (int)SQLStatement.WBS_TASKS_BY_PROJID_PLUS_DURATION, oParams);
                string cTable2 = "#WBS_DETAILS6";
                // Writes the rows of oDtTasks under the # table name on this manager; the
                // statements below run on the same oDBMgr.
                retCode = oDBMgr.ExecuteSQL(oDtTasks, cTable2, true);

                // Only CriticalError stops the method here; any other result from the write lets
                // it continue.
                if (retCode == ReturnCode.CriticalError)
                {
                    return retCode;
                }

                // Any result from the write other than CriticalError is dropped, so each later
                // early return reports failure.
                retCode = ReturnCode.CriticalError;

                // When this fails, retCode holds CriticalError, so the caller sees the failure.
                if (oDBMgr.ExecuteSQL(sql) != ReturnCode.Successful)
                {
                    return retCode;
                }

                oParams2 = new List<string>() { oRequest.WBSId.ToString() };
                sql2 = CSQLManager.GetSQL(Modules.BizLogic, (int)SQLStatement.WBS_TASK_LEVEL_DETAILS, oParams2);
                var data = oDBMgr.GetData(sql2);
                // A null result or no table ends with NRDATAFD. A table with zero rows skips the
                // level loop and ends as Successful.
                if(data == null || data.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORKBREAKDOWNSTRUCTURE, (int)WorkBreakdownStructureMessages.NRDATAFD),
                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.ChangeCommits);
                    return retCode;
                }
                var iChildTaskLevelMaxLevel = 0; 
                if (data.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(data.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iChildTaskLevelMaxLevel);
                    // Example: TASK_LEVEL 3 runs the update for levels 2, 1 and 0, three
                    // statements in all. A TASK_LEVEL of 0 or an unparsable value becomes -1, and
                    // the loop does not run.
                    iChildTaskLevelMaxLevel--;
                    for (; iChildTaskLevelMaxLevel > -1; iChildTaskLevelMaxLevel--)
                    {
                        // Statement parameters in order: the literal "1", the current level, the
                        // WBS id.
                        var oParams1 = new List<string> { "1", iChildTaskLevelMaxLevel.ToString(), oRequest.WBSId.ToString() };
                        sql = CSQLManager.GetSQL(Modules.BizLogic, (int)SQLStatement.WBS_UPD_TASK_CONSTRAINTS, oParams1);
                        // A failure at one level skips the remaining levels; levels already run
                        // are not undone in this method.
                        if (oDBMgr.ExecuteSQL(sql) != ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORKBREAKDOWNSTRUCTURE, (int)WorkBreakdownStructureMessages.NRDATAFD),
                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.ChangeCommits);
                            return retCode;
                        }
                    }
                }
                retCode = ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // oParams2 is reused to carry the exception text.
                oParams2 = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)BizLogicMessages.FAILEDTO, oParams2));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oDBMgr = null;
                oParams = null;
                oParams2 = null;
            }
            return retCode;
        }
        /// <summary>
        /// Writes oDtTasks to #WBS_DETAILS7 and reports Successful unless that write returns
        /// CriticalError. A null oRequest throws inside the try and is reported as FAILEDTO.
        /// </summary>
        public ReturnCode UpdateTaskConstraint(RescheduleTaskDetails oRequest, System.Data.DataTable oDtTasks)
        {
            var retCode = ReturnCode.CriticalError;
            var oDiag = new CDiagnostics(ref moBaton);
            List<string> oParams = null, oParams2 = null;
            string sql2 = string.Empty, sql = string.Empty;
            var oDs = new System.Data.DataSet();
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);
                CDBManager oDBMgr = new CDBManager(ref moBaton);

                oParams = new List<string>() { oRequest.WBSId.ToString() };
                sql = CSQLManager.GetSQL(Modules.BizLogic, (int)SQLStatement.WBS_TASKS_MIN_MAX, oParams);
                string cTable2 = "#WBS_DETAILS7";
                // The temporary table is written through a manager that is local to the try block.
                retCode = oDBMgr.ExecuteSQL(oDtTasks, cTable2, true);

                // Only CriticalError counts as failure; any other write result is replaced by
                // Successful just after.
                if (retCode == ReturnCode.CriticalError)
                {
                    return retCode;
                }
     
                retCode = ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter, and the method returns
                // CriticalError.
                oParams2 = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)BizLogicMessages.FAILEDTO, oParams2));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oParams = null;
                oParams2 = null;
            }
            return retCode;
        }


    }
}
