/*
 * Revises work breakdown structures and single tasks, and swaps a task's position with another
 * task, by running numbered SQL templates from CSQLManager through a CDBManager that shares the
 * moBaton context. ReviseWBS and ReviseTask follow the same sequence: validate with
 * ValidateReviseTask, start a transaction, run ProcessReviseTask, then commit. In both, the
 * finally block rolls back whenever a transaction was started but the result stayed RC_Failed.
 * ChangeTaskPosition reads serial numbers for the moved task and one other task, builds a batch of
 * three update statements, runs it, and merges the refreshed task rows into the caller's table.
 * Each method records problems as messages on moBaton.Messages, catches exceptions raised in its
 * try block, and returns an RC code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Revise the WBS and all tasks under it
        /// </summary>
        public CEnumerator.ReturnCode ReviseWBS(int iWBSId, string sReasonForRevision, ref DataTable oDtErrors)
        {
            // Every helper receives moBaton by reference, so they share its messages, login name
            // and client time zone. The result starts at RC_Failed, so every early return below
            // reports failure without setting it again.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.RC_Failed;
            // eDBRetVal shows whether a transaction is open. It becomes RC_Success only when Start
            // succeeds, and it is set back to RC_Failed just before commit or rollback. The
            // finally block tests it to decide whether to roll back.
            CEnumerator.ReturnCode eDBRetVal = CEnumerator.ReturnCode.RC_Failed;

            DataSet oDsInput = null;
            DataSet oDsValues = null;
            List<string> oLstParameter = null;
            List<string> oLstQuery = null;
            List<string> oLstArgs = null;

            string sSetStatement = string.Empty;
            int iTaskId = -1, iWbsRevNo = -1;
            // bIsValid becomes true as soon as any task fails ValidateReviseTask. A true value
            // ends the method before the transaction starts.
            bool bIsValid = false;

            try
            {
                // Start diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Validate input parameters
                if (iWBSId < 1)
                {
                    // A WBS id of 0 or below gets message 2 and stops here, before any security or
                    // database call.
                    moBaton.Messages.Add(CMsgManager.GetMessage
                        (CEnumerator.Modules.BIZ_WBS, 2, null, 1));
                    return eRetVal;
                }
                // Check Security for Current Work Object ID
                if (oCSecurity.CheckSecurity<CEnumerator.WorkBreakdownStructure.Security>
                    (CEnumerator.Objects.WBS, iWBSId, CEnumerator.WorkBreakdownStructure.Security.WBSLevelReport, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                {
                    // The current login must have WBSLevelReport access on this WBS. Any result
                    // other than Allowed returns RC_Failed, and this method adds no message of its
                    // own.
                    return eRetVal;
                }

                oLstParameter = new List<string>();
                oLstArgs = new List<string>();

                // Validate whether the workobject is a WBS  OR validate if errors raised in the WBS 
                oLstArgs.Add(iWBSId.ToString());
                // Both SELECT templates go into one GetData call: template 74, filtered to
                // TASK_ID, supplies the tasks revised below, and template 75, filtered to
                // WBS_REVNO, supplies the current revision. The result tables come back in list
                // order, which the names TASKS and WBS assigned below depend on.
                oLstParameter.Add(CSQLManager.FilterFields
                    (CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 74, oLstArgs), "TASK_ID"));

                // A new argument list is needed so that template 75 receives only the WBS id and
                // not the argument already added for template 74.
                oLstArgs = new List<string>();
                oLstArgs.Add(iWBSId.ToString());
                oLstParameter.Add(CSQLManager.FilterFields
                    (CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 75, oLstArgs), "WBS_REVNO"));

                oDsInput = oDBManager.GetData(oLstParameter, false);

                // Both result tables are required, because the code below indexes table 1
                // directly.
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                        (CEnumerator.Modules.DB_QUERY_EXEC, 26, null, 1));
                    return eRetVal;
                }

                // Add Table Name For Datatable
                oDsInput.Tables[0].TableName = "TASKS";
                oDsInput.Tables[1].TableName = "WBS";

                if (oDsInput.Tables["WBS"].Rows.Count > 0)
                {
                    // Worked example: a WBS_REVNO of "3" parses to 3 and is later written back as
                    // 4. A null or non-numeric value makes TryParse yield 0, so the WBS is written
                    // as revision 1.
                    int.TryParse(oDsInput.Tables["WBS"].Rows[0]["WBS_REVNO"].ToString(), out iWbsRevNo);
                }
                else
                {
                    // An empty WBS table adds message 558 and ends the method before any task is
                    // validated.
                    moBaton.Messages.Add(CMsgManager.GetMessage
                        (CEnumerator.Modules.BIZ_WBS, 558, null, 1));
                    return eRetVal;
                }

                // The caller's table is replaced by a new process-details table. That table
                // collects the errors from both the validation pass and the processing pass.
                oDtErrors = new DataTable();
                oDtErrors = oTool.CreateTableProcessDetails();

                // Validate each task before continuing
                for (int iRowCount = 0; iRowCount < oDsInput.Tables["TASKS"].Rows.Count; iRowCount++)
                {
                    // The loop checks every task and does not stop at the first failure, so
                    // oDtErrors reports all failing tasks in one call. It passes true in the
                    // positions where ReviseTask passes bIsWbsRevised and bNeedToReviseChild. A
                    // TASK_ID that does not parse becomes 0 and is still validated.
                    int.TryParse(oDsInput.Tables["TASKS"].Rows[iRowCount]["TASK_ID"].ToString(), out iTaskId);
                    if (ValidateReviseTask(iTaskId, ref oDtErrors, true, true, false, false, false, CEnumerator.Task.RevisePurpose.NONE) != CEnumerator.ReturnCode.RC_Success)
                    {
                        bIsValid = true;
                    }
                }
                // All validation finishes before the transaction starts, so a failing task leaves
                // the database untouched and needs no rollback.
                if (bIsValid) return eRetVal;

                // Start a transaction
                eDBRetVal = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                // If Start fails, eDBRetVal stays RC_Failed, so the finally block does not attempt
                // a rollback.
                if (CEnumerator.ReturnCode.RC_Failed == eDBRetVal)
                    return eRetVal;

                for (int iRowCount = 0; iRowCount < oDsInput.Tables["TASKS"].Rows.Count; iRowCount++)
                {
                    // The second pass processes tasks in the same order and passes 1 as the last
                    // argument, where ReviseTask passes 0. The first failure returns RC_Failed,
                    // and the finally block then rolls back the work of the tasks already
                    // processed.
                    int.TryParse(oDsInput.Tables["TASKS"].Rows[iRowCount]["TASK_ID"].ToString(), out iTaskId);
                    //  Process each task
                    if (ProcessReviseTask(iTaskId, ref oDtErrors, true, true, false, false, 1) != CEnumerator.ReturnCode.RC_Success)
                    {
                        return eRetVal;
                    }
                }

                // Revise WBS Level
                oLstParameter = new List<string>();
                oLstArgs = new List<string>();

                // Template 3010 takes four arguments in this order: login name, current timestamp
                // at microsecond accuracy, WBS id and revision reason.
                oLstArgs.Add(moBaton.msLoginName);
                oLstArgs.Add(oTool.GetDate(CEnumerator.TimeAccuracy.Microsecond, false, CEnumerator.Utilities.CustomDateFormat.DBDateTime));
                oLstArgs.Add(iWBSId.ToString());
                // The reason is placed into SQL text, so single quotes are doubled: "it's late"
                // becomes "it''s late". A null reason stays null.
                oLstArgs.Add(sReasonForRevision == null ? null : sReasonForRevision.Replace("'", "''"));

                // oLstParameter now collects the statements for one ExecuteSQL batch: template
                // 3010 first, then template 1001.
                oLstParameter.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 3010, oLstArgs));

                // Prepare a statement for status , last edited by , last edited on , revision no                
                // v7.7     5/27/16     WBS Based Template          Added parameters 'no_of_days', 'auto_scheduled_by', 'auto_sch_option' into oDsValues
                oDsValues = new DataSet();

                // Each MakeParm call adds a SET entry to oDsValues. The entries set STATUS to 0,
                // stamp the editor and the edit time, and raise WBS_REVNO by one over the value
                // read earlier.
                CSQLManager.MakeParm(ref oDsValues, "STATUS", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.DB_Set);
                CSQLManager.MakeParm(ref oDsValues, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.DB_Set);
                CSQLManager.MakeParm(ref oDsValues, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Time, oTool.GetDate(CEnumerator.TimeAccuracy.Microsecond, true, CEnumerator.Utilities.CustomDateFormat.DBDateTime), CEnumerator.DBManager.DBOperators.DB_Set);
                CSQLManager.MakeParm(ref oDsValues, "WBS_REVNO", CEnumerator.DBManager.DataTypes.Number, (iWbsRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.DB_Set);

                // NO_OF_DAYS is set with a null value, AUTO_SCHEDULED_BY with the current login,
                // and AUTO_SCH_OPTION with 0.
                CSQLManager.MakeParm(ref oDsValues, "NO_OF_DAYS", CEnumerator.DBManager.DataTypes.Number, null, CEnumerator.DBManager.DBOperators.DB_Set);
                CSQLManager.MakeParm(ref oDsValues, "AUTO_SCHEDULED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.DB_Set);
                CSQLManager.MakeParm(ref oDsValues, "AUTO_SCH_OPTION", CEnumerator.DBManager.DataTypes.Number, 0.ToString(), CEnumerator.DBManager.DBOperators.DB_Set);

                // GetSetStatement turns all the entries into one SET clause. It receives the
                // client time zone from moBaton together with the values, which include the
                // Time-typed LAST_EDITED_ON entry.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsValues);

                oLstArgs = new List<string>();
                oLstArgs.Add(sSetStatement);
                oLstArgs.Add(iWBSId.ToString());
                // Template 1001 receives the SET clause and the WBS id as its two arguments.
                oLstParameter.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 1001, oLstArgs));

                // Execute sql
                UpdateWBSLastAccess(CEnumerator.Objects.WBS, iWBSId);

                // UpdateWBSLastAccess runs first, then both statements run in one ExecuteSQL call.
                // If the batch fails, message 26 is added and the method returns, and the finally
                // block rolls back the open transaction.
                if (oDBManager.ExecuteSQL(oLstParameter) != CEnumerator.ReturnCode.RC_Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                         (CEnumerator.Modules.DB_QUERY_EXEC, 26, null, 1));
                    return eRetVal;
                }
                // Log the sucessfull operation
                LogOperation(CEnumerator.LogOperations.WBSRevised, CEnumerator.Objects.WBS, iWBSId, iWbsRevNo, "WBS revised.");

                // The log entry just above records the revision number read at the start, for
                // example 3 when the WBS moves to 4. Success is recorded before the commit, so a
                // commit failure must return RC_Failed explicitly below.
                eRetVal = CEnumerator.ReturnCode.RC_Success;

                // Commit the transaction
                if (CEnumerator.ReturnCode.RC_Success == eDBRetVal)
                {
                    // Clearing eDBRetVal before the commit stops the finally block from rolling
                    // back after a commit attempt, whether the commit succeeds or fails.
                    eDBRetVal = CEnumerator.ReturnCode.RC_Failed;
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.RC_Success)
                    {
                        oTool.TransactionErrorLogger("Method Name : ReviseWBS" + "\t"
                            + " Transaction Commit Failed", null);
                        // A failed commit is written through TransactionErrorLogger, and RC_Failed
                        // is returned even though eRetVal already holds RC_Success.
                        return CEnumerator.ReturnCode.RC_Failed;
                    }
                }
            }
            catch (Exception otException)
            {
                // The exception text becomes the parameter of message 1, and control reaches the
                // finally block and the shared return of eRetVal.
                oLstParameter = new List<string>();
                oLstParameter.Add(otException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage
                    (CEnumerator.Modules.BIZ_WBS, 1, oLstParameter, 1));
            }
            finally
            {
                // A rollback happens only while a started transaction has not yet reached its
                // commit and the result is still failure. This covers processing failures, batch
                // failures and exceptions raised after Start.
                if ((CEnumerator.ReturnCode.RC_Failed == eRetVal) && (CEnumerator.ReturnCode.RC_Success == eDBRetVal))
                {
                    eDBRetVal = CEnumerator.ReturnCode.RC_Failed;
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.RC_Success)
                    {
                        oTool.TransactionErrorLogger("Method Name : ReviseWBS" + "\t"
                            + " Transaction Rollback Failed", null);
                        eRetVal = CEnumerator.ReturnCode.RC_Failed;
                    }
                }
                // End Diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // The Exit diagnosis must run before oDiagnostics is cleared. The other references
                // are released afterwards.
                oDiagnostics = null;
                oDBManager = null;
                oTool = null;
                oDsInput = null;
                oDsValues = null;
                oLstQuery = null;
                oLstArgs = null;
                oLstParameter = null;
                oCSecurity = null;
            }
            return eRetVal;
        }      

        /// <summary>
        /// Change the task position
        /// </summary>
        public CEnumerator.ReturnCode ChangeTaskPosition(DataSet oDsInput, ref DataTable roDtResult)
        {
            // oDBManager is created only after the input checks pass, so rejected input never
            // touches the database.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.RC_Failed;
            DataSet oDsCurrTaskDetails = null;
            DataSet oDsTaskDetails = null;
            DataSet oDsDetails = null;
            List<string> oLstQuery = null;
            List<string> oLstArgs = null;
            List<string> oLstParameter = null;
            bool bMoveUp = false;
            // These defaults remain whenever a lookup below returns no row. In that case iTaskId
            // stays -1 and the serial numbers stay 0, and those values are passed on into the
            // later queries.
            int iCurrentTaskId = -1, iCurrTaskSlno = 0, iCurrTaskParentId = 0, iCurrTaskWBSId = -1;
            int iTaskId = -1, iTaskSlno = 0, iMaxSlno = 0, iCurrMaxSlno = 0;
            int iLowestTaskSlno = 0;

            try
            {
                // Start diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Validate inputs
                if (oDsInput == null
                    || oDsInput.Tables.Count < 1
                    || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iCurrentTaskId))
                {
                    // INPUT_MAIN must exist and have a first row whose TASK_ID parses as an
                    // integer; otherwise message 2 is added and RC_Failed is returned. MOVEUP_DOWN
                    // is not checked here.
                    moBaton.Messages.Add(CMsgManager.GetMessage
                        (CEnumerator.Modules.BIZ_WBS, 2, null, 1));
                    return eRetVal;
                }

                // Create an object of the DBManager class
                oDBManager = new CDBManager(ref moBaton);

                // Validate the inputs
                if (ValidateDataChangeTaskPosition(oDsInput) != CEnumerator.ReturnCode.RC_Success)
                {
                    // Both validators receive the whole input DataSet. A failure from either
                    // returns RC_Failed, and this method adds no message of its own.
                    return eRetVal;
                }

                // Bug #46129   Validate tasks under the WBS if required.
                if (ValidateChangeTaskPosition(oDsInput) != CEnumerator.ReturnCode.RC_Success)
                {
                    return eRetVal;
                }

                oLstArgs = new List<string>();
                oLstArgs.Add(iCurrentTaskId.ToString());

                // Template 4, filtered to SLNO, PARENT_ID and WBS_ID, gives the moved task's
                // serial number, parent and WBS. These three values key every lookup below.
                oDsCurrTaskDetails = oDBManager.GetData(CSQLManager.FilterFields
                    (CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 4, oLstArgs), "SLNO,PARENT_ID,WBS_ID"), false);

                // If the moved task has no row, message 515 is added and nothing is changed.
                if (oDsCurrTaskDetails == null || oDsCurrTaskDetails.Tables.Count < 1 || oDsCurrTaskDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                       (CEnumerator.Modules.BIZ_WBS, 515, null, 1));
                    return eRetVal;
                }

                // TryParse leaves 0 for any of these columns that is null or non-numeric.
                int.TryParse(oDsCurrTaskDetails.Tables[0].Rows[0]["SLNO"].ToString(), out iCurrTaskSlno);
                int.TryParse(oDsCurrTaskDetails.Tables[0].Rows[0]["PARENT_ID"].ToString(), out iCurrTaskParentId);
                int.TryParse(oDsCurrTaskDetails.Tables[0].Rows[0]["WBS_ID"].ToString(), out iCurrTaskWBSId);

                // Down - Move Down the Task
                if (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MOVEUP_DOWN"].ToString()) == (int)CEnumerator.OrderDirection.OrderDown)
                {
                    // MOVEUP_DOWN is read with int.Parse, so a missing or non-numeric value throws
                    // and ends in the catch block. A value equal to OrderDown takes this branch,
                    // and any other number takes the move-up branch.
                    oLstArgs = new List<string>();
                    oLstArgs.Add(iCurrentTaskId.ToString());

                    oDsDetails = new DataSet();

                    // Template 89, given a task id, returns MAX_SLNO. Here it is read for the
                    // moved task into iMaxSlno.
                    oDsDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS,
                    89, oLstArgs), false);

                    if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsDetails.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out iMaxSlno);
                    }

                    oLstArgs = new List<string>();
                    oLstArgs.Add(iCurrTaskParentId.ToString());
                    oLstArgs.Add(iCurrTaskSlno.ToString());
                    oLstArgs.Add(iCurrTaskWBSId.ToString());
                    // Template 87 uses the moved task's parent, serial number and WBS to return
                    // the SLNO and TASK_ID of the task it trades places with. Only the first row
                    // is used.
                    oDsDetails = oDBManager.GetData(CSQLManager.FilterFields
                        (CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 87, oLstArgs), "SLNO,TASK_ID"), false);

                    if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsDetails.Tables[0].Rows[0]["SLNO"].ToString(), out iTaskSlno);
                        int.TryParse(oDsDetails.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                    }

                    oLstArgs = new List<string>();
                    oLstArgs.Add(iTaskId.ToString());

                    oDsDetails = new DataSet();
                    // Template 89 runs again for that other task, and its result goes into
                    // iCurrMaxSlno. If template 87 found no row, the id passed here is -1.
                    oDsDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS,
                        89, oLstArgs), false);

                    if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsDetails.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out iCurrMaxSlno);
                    }

                    // Templates 1060, 1058 and 1059 are built in this order and run later as one
                    // batch. Worked example: moved task SLNO 5 with MAX_SLNO 8, other task SLNO 9
                    // with MAX_SLNO 12. Template 1060 gets (wbs, 9, 12), 1058 gets offset 12-8=4
                    // with (wbs, 5, 8), and 1059 gets (9, 5, wbs, -12, -9).
                    oLstQuery = new List<string>();

                    oLstArgs = new List<string>();
                    oLstArgs.Add(iCurrTaskWBSId.ToString());
                    oLstArgs.Add(iTaskSlno.ToString());
                    oLstArgs.Add(iCurrMaxSlno.ToString());
                    oLstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 1060, oLstArgs));

                    oLstArgs = new List<string>();
                    oLstArgs.Add((iCurrMaxSlno - iMaxSlno).ToString());
                    oLstArgs.Add(iCurrTaskWBSId.ToString());
                    oLstArgs.Add(iCurrTaskSlno.ToString());
                    oLstArgs.Add(iMaxSlno.ToString());

                    oLstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 1058, oLstArgs));

                    oLstArgs = new List<string>();
                    oLstArgs.Add(iTaskSlno.ToString());
                    oLstArgs.Add(iCurrTaskSlno.ToString());
                    oLstArgs.Add(iCurrTaskWBSId.ToString());
                    oLstArgs.Add((iCurrMaxSlno * -1).ToString());
                    oLstArgs.Add((iTaskSlno * -1).ToString());
                    oLstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 1059, oLstArgs));
                }
                else
                {
                    // Moveup - Move Up the Task
                    bMoveUp = true;
                    // Template 84, with the same parent, serial number and WBS arguments, supplies
                    // the other task's SLNO (iLowestTaskSlno) and TASK_ID.
                    oLstArgs = new List<string>();
                    oLstArgs.Add(iCurrTaskParentId.ToString());
                    oLstArgs.Add(iCurrTaskSlno.ToString());
                    oLstArgs.Add(iCurrTaskWBSId.ToString());

                    oDsDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS,
                        84, oLstArgs), false);

                    if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsDetails.Tables[0].Rows[0]["SLNO"].ToString(), out iLowestTaskSlno);
                        int.TryParse(oDsDetails.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                    }

                    oLstArgs = new List<string>();
                    oLstArgs.Add(iTaskId.ToString());

                    oDsDetails = new DataSet();

                    oDsDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS,
                        89, oLstArgs), false);

                    if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsDetails.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out iCurrMaxSlno);
                    }

                    oLstArgs = new List<string>();
                    oLstArgs.Add(iCurrentTaskId.ToString());

                    oDsDetails = new DataSet();

                    // In this branch the variable roles are reversed from the down branch:
                    // iMaxSlno holds the moved task's MAX_SLNO and iCurrMaxSlno holds the other
                    // task's.
                    oDsDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS,
                        89, oLstArgs), false);

                    if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsDetails.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out iMaxSlno);
                    }

                    // Worked example: other task SLNO 2 with MAX_SLNO 4, moved task SLNO 5 with
                    // MAX_SLNO 8. Template 1060 gets (wbs, 5, 8), 1058 gets offset 8-4=4 with
                    // (wbs, 2, 4), and 1059 gets (5, 2, wbs, -8, -5). In both branches, the task
                    // whose SLNO and MAX_SLNO go to 1060 is the same task whose negated values go
                    // to 1059.
                    oLstQuery = new List<string>();

                    oLstArgs = new List<string>();
                    oLstArgs.Add(iCurrTaskWBSId.ToString());
                    oLstArgs.Add(iCurrTaskSlno.ToString());
                    oLstArgs.Add(iMaxSlno.ToString());

                    oLstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 1060, oLstArgs));

                    oLstArgs = new List<string>();
                    oLstArgs.Add((iMaxSlno - iCurrMaxSlno).ToString());
                    oLstArgs.Add(iCurrTaskWBSId.ToString());
                    oLstArgs.Add(iLowestTaskSlno.ToString());
                    oLstArgs.Add(iCurrMaxSlno.ToString());
                    oLstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 1058, oLstArgs));

                    oLstArgs = new List<string>();
                    oLstArgs.Add(iCurrTaskSlno.ToString());
                    oLstArgs.Add(iLowestTaskSlno.ToString());
                    oLstArgs.Add(iCurrTaskWBSId.ToString());
                    oLstArgs.Add((iMaxSlno * -1).ToString());
                    oLstArgs.Add((iCurrTaskSlno * -1).ToString());
                    oLstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 1059, oLstArgs));
                }
                
                // The three statements run in one ExecuteSQL call. If it fails, message 26 is
                // added and RC_Failed is returned before any refreshed rows are read.
                if (oLstQuery.Count > 0)
                {
                    // Execute sql
                    CEnumerator.ReturnCode eResult = oDBManager.ExecuteSQL(oLstQuery);
                    if (eResult != CEnumerator.ReturnCode.RC_Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage
                             (CEnumerator.Modules.DB_QUERY_EXEC, 26, null, 1));
                        return eRetVal;
                    }

                    oLstArgs = new List<string>();
                    oLstArgs.Add(iCurrentTaskId.ToString());

                    // Template 91 returns the moved task's refreshed row, which is merged into
                    // roDtResult. The caller must pass a non-null table, because Merge on a null
                    // reference throws and the catch block turns that into message 1.
                    oDsTaskDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS,
                        91, oLstArgs), false);

                    if (oDsTaskDetails != null && oDsTaskDetails.Tables.Count > 0)
                    {
                        roDtResult.Merge(oDsTaskDetails.Tables[0]);

                        // Ensure primary key is set on the table.
                        if (roDtResult.PrimaryKey != null)
                        {
                            // TASK_ID is made the primary key after the first merge. The next
                            // merge then updates a row with a matching TASK_ID instead of adding a
                            // second copy.
                            roDtResult.PrimaryKey = new DataColumn[] { roDtResult.Columns["TASK_ID"] };
                        }
                    }

                    oDsTaskDetails = new DataSet();

                    // Both branches of this if read template 91 for iTaskId, the other task,
                    // whichever direction was chosen.
                    if (!bMoveUp)
                    {
                        oLstArgs = new List<string>();
                        oLstArgs.Add(iTaskId.ToString());

                        oDsTaskDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS,
                            91, oLstArgs), false);
                    }
                    else
                    {
                        oLstArgs = new List<string>();
                        oLstArgs.Add(iTaskId.ToString());

                        oDsTaskDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS,
                                91, oLstArgs), false);
                    }

                    // Fetch the new wbs status for the wbs containg the task which is moved up or down.
                    if (oDsTaskDetails != null && oDsTaskDetails.Tables.Count > 0)
                    {
                        // The other task's refreshed row is merged into the same result table the
                        // caller receives.
                        roDtResult.Merge(oDsTaskDetails.Tables[0]);
                    }
                }

                // Success is recorded once the batch has run and the rows are merged.
                // UpdateWBSLastAccess then records access against the moved task.
                eRetVal = CEnumerator.ReturnCode.RC_Success;

                if (eRetVal != CEnumerator.ReturnCode.RC_Failed)
                {
                    UpdateWBSLastAccess(CEnumerator.Objects.Task, iCurrentTaskId);
                }

            }
            catch (Exception otException)
            {
                // The exception text becomes the parameter of message 1, and the method returns
                // RC_Failed.
                oLstParameter = new List<string>();
                oLstParameter.Add(otException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage
                    (CEnumerator.Modules.BIZ_WBS, 1, oLstParameter, 1));
            }
            finally
            {
                // End Diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // The Exit diagnosis runs before the references are released, because oDiagnostics
                // is cleared next.
                oDiagnostics = null;
                oDBManager = null;
                oDsCurrTaskDetails = null;
                oDsDetails = null;
                oLstArgs = null;
                oLstQuery = null;
                oLstParameter = null;
                oDsTaskDetails = null;

            }
            return eRetVal;
        }

        /// <summary>
        /// Revise task by given task id
        /// </summary>
        // v7.7     5/29/16     WBS Based Template          Added 'bRetainStatus' parameter to the function declaration - in order to retain its orignal state.
        public CEnumerator.ReturnCode ReviseTask(int iTaskId, ref DataTable oDtErrors, bool bIsWbsRevised = false,
            bool bNeedToReviseChild = true, bool bIsLeavingExternalStage = false,
            bool bRetainStatus = false, bool bTaskReviseOnDocRevise = false,CEnumerator.Task.RevisePurpose eRevisePurpose = CEnumerator.Task.RevisePurpose.NONE)
        {
            // Revises one task in its own transaction. The optional flags are forwarded to
            // validation and processing, so a caller can change the behaviour without adding an
            // overload.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.RC_Failed;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            CEnumerator.ReturnCode eDBRetVal = CEnumerator.ReturnCode.RC_Failed;
            List<string> oLstParameter = null;
            try
            {
                // Start diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Validate inputs
                if (iTaskId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                        (CEnumerator.Modules.BIZ_WBS, 2, null, 1));
                    return eRetVal;
                }

                // The caller's table is replaced by a new process-details table that collects
                // validation and processing errors for this task.
                oDtErrors = new DataTable();
                oDtErrors = oTool.CreateTableProcessDetails();

                // Validate each task before continuing
                if (ValidateReviseTask(iTaskId, ref oDtErrors, bIsWbsRevised, bNeedToReviseChild, bIsLeavingExternalStage, bRetainStatus, bTaskReviseOnDocRevise, eRevisePurpose) != CEnumerator.ReturnCode.RC_Success)
                {
                    // Validation receives all eight arguments. bTaskReviseOnDocRevise and
                    // eRevisePurpose reach only this call, not ProcessReviseTask below. A failure
                    // returns before any transaction exists.
                    return eRetVal;
                }

                // Start a transaction
                eDBRetVal = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                // If Start fails, eDBRetVal stays RC_Failed, so no rollback is attempted.
                if (CEnumerator.ReturnCode.RC_Failed == eDBRetVal)
                    return eRetVal;

                //  Process each task
                // v7.7     5/29/16     WBS Based Template          Added 'bRetainStatus' parameter.
                if (ProcessReviseTask(iTaskId, ref oDtErrors, bIsWbsRevised, bNeedToReviseChild, bIsLeavingExternalStage, bRetainStatus, 0) != CEnumerator.ReturnCode.RC_Success)
                {
                    // The last argument is 0, where ReviseWBS passes 1. A failure here returns
                    // RC_Failed, and the finally block rolls back.
                    return eRetVal;
                }

                // UpdateWBSLastAccess runs before success is recorded, so an exception from it
                // leaves eRetVal failed and causes a rollback.
                UpdateWBSLastAccess(CEnumerator.Objects.Task, iTaskId);
                eRetVal = CEnumerator.ReturnCode.RC_Success;

                // Commit the transaction
                if (CEnumerator.ReturnCode.RC_Success == eDBRetVal)
                {
                    // Clearing eDBRetVal before the commit keeps the finally block from rolling
                    // back after this commit attempt.
                    eDBRetVal = CEnumerator.ReturnCode.RC_Failed;
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.RC_Success)
                    {
                        oTool.TransactionErrorLogger("Method Name : ManageReviseTask" + "\t"
                            + " Transaction Commit Failed", null);
                        // A failed commit is written through TransactionErrorLogger, and RC_Failed
                        // is returned.
                        return CEnumerator.ReturnCode.RC_Failed;
                    }
                }
            }
            catch (Exception otException)
            {
                // The exception text becomes the parameter of message 1, and the finally block
                // rolls back if the transaction had started.
                oLstParameter = new List<string>();
                oLstParameter.Add(otException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage
                    (CEnumerator.Modules.BIZ_WBS, 1, oLstParameter, 1));
            }
            finally
            {
                // A rollback happens only when the transaction started and the result is still
                // failure. A rollback failure is logged through TransactionErrorLogger.
                if ((CEnumerator.ReturnCode.RC_Failed == eRetVal) && (CEnumerator.ReturnCode.RC_Success == eDBRetVal))
                {
                    eDBRetVal = CEnumerator.ReturnCode.RC_Failed;
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.RC_Success)
                    {
                        oTool.TransactionErrorLogger("Method Name : ManageRevisetask" + "\t"
                            + " Transaction Rollback Failed", null);
                        eRetVal = CEnumerator.ReturnCode.RC_Failed;
                    }
                }
                // End Diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // The references are released after the Exit diagnosis.
                oDiagnostics = null;
                oDBManager = null;
                oLstParameter = null;
                oTool = null;
            }
            return eRetVal;
        }
    }
}
