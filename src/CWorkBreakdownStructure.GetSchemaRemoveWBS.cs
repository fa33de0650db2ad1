/*
 * Builds and checks the input for removing items from a work breakdown structure, and records
 * predecessor links for a task. GetSchemaRemoveWBS gives callers an empty INPUT_MAIN table to
 * fill, and ValidateDataRemoveWBS checks that table's mandatory fields. ValidateRemoveTask loads a
 * task and its child tasks. It then checks the login's rights on the WBS and on each task, and
 * refuses when the WBS is approved or locked. TaskLinking queues an insert for each predecessor
 * not yet stored and runs them as one batch. Each method logs ENTER and EXIT, reports problems
 * through moBaton.Messages, and returns ERROR unless every check passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Radar;

namespace PelvaNix
{
    /// <summary>
    /// Class CWorkBreakdownStructure
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns a DataSet that holds one INPUT_MAIN table with integer PROCESS_ID and WBS_ID
        /// columns, for callers to fill and pass back for validation.
        /// </summary>
        public DataSet GetSchemaRemoveWBS()
        {
            // The diagnostics object is created before the try so the finally block can log EXIT.
            // There is no catch here, so an exception from building the columns reaches the caller
            // after EXIT is logged.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDs = new DataSet();
            DataTable oDt = null;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                CTools oCTools = new CTools(ref moBaton);
                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";

                oCTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, true);
                oCTools.AddInputDataColumn(ref oDt, "WBS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);

                oDs.Tables.Add(oDt);
                // PROCESS_ID is the primary key, so a caller adding two rows with the same
                // PROCESS_ID gets a ConstraintException from the DataTable.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oCDiagnostics = null;
                // Clearing the local reference leaves the table in place, because oDs still holds
                // it in its Tables collection.
                oDt = null;
            }

            return oDs;
        }

        /// <summary>
        /// The result starts as ERROR and becomes SUCCESS only when ValidateInputDataTable returns
        /// true. An exception, or any failed field, leaves it at ERROR.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveWBS(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            List<CMessage> oCMsgs = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            string sMandatoryFields = string.Empty;
            string sValidateFields = string.Empty;
            string sTableName = string.Empty;
            List<string> oSParam = null;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                // A null DataSet, or one with no tables, fails at once with MSG_EMPTY_PARAMETERS.
                // Returning from inside the try still runs the finally block, so EXIT is logged.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.MSG_EMPTY_PARAMETERS),
                                                 "", -1, -1, string.Empty, (byte)CEnumerator.MessageSeverity.ERROR);
                    return eReturnCode;
                }

                CTools oCTools = new CTools(ref moBaton);
                oCMsgs = new List<CMessage>();
                sTableName = "INPUT_MAIN";
                // Both columns are passed as mandatory and as fields to validate on INPUT_MAIN.
                sMandatoryFields = "PROCESS_ID,WBS_ID";
                sValidateFields = "PROCESS_ID,WBS_ID";

                if (oCTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref oCMsgs, ref oDsInput, sTableName, sMandatoryFields, sValidateFields))
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception oEx)
            {
                oSParam = new List<string>();
                oSParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.MSG_ERR_DURING, oSParam));
            }
            finally
            {
                // Messages from the table check are gathered locally and appended here. This
                // happens after any MSG_ERR_DURING added in the catch, so that message comes first
                // in moBaton.Messages.
                if (oCMsgs != null && oCMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(oCMsgs);
                }
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oCDiagnostics = null;
                oCMsgs = null;
                oSParam = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// To validate Remove Task
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateRemoveTask(DataSet oDsInput)
        {
            // The checks run in a fixed order: input shape, field validation, REMOVE_TASK_FROM_WBS
            // on the WBS, the operation check on the task, then EDIT_TASK and the operation check
            // on every task row, and finally WBS status and lock. The first failure returns ERROR.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            DataSet oDs = null;
            DataSet oDsDTLs = null;
            string sSQL = string.Empty;
            //WBS_ID
            int nWBSID = 0;
            // This is passed as the process name in every FillProcessDetails entry written below.
            string sProcess = "Delete";
            string sLocksBy = string.Empty;
            string sModifiedByName = string.Empty;
            List<string> oSParam = null;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                // Input with no rows in INPUT_MAIN is refused here, before any database access.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.MSG_EMPTY_PARAMETERS),
                                                 "", -1, -1, string.Empty, (byte)CEnumerator.MessageSeverity.ERROR);
                    return eReturnCode;
                }
                else
                {
                    // A failed field check returns ERROR without adding a message at this level.
                    if (ValidateDataRemoveTask(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        return eReturnCode;
                    }
                }

                int nPreTaskId = -1;
                int nCheckInRequired = 0;
                
                // If TASK_ID does not parse, int.TryParse sets nPreTaskId to 0, not -1. In the
                // same way, an unparsable CHECK_IN_REQUIRED becomes 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nPreTaskId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_IN_REQUIRED"].ToString(), out nCheckInRequired);

                CDBManager oCDBManager = new CDBManager(ref moBaton);

                oSParam = new List<string>();

                //Based on Task Id
                oSParam.Add(nPreTaskId.ToString());
                // This fetches the task named by nPreTaskId together with its child tasks. Each
                // row carries TASK_ID, WBS_ID and TASK_NAME.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectSQLTypes.TASK_AND_CHILD_TASKS, oSParam);
                oDs = oCDBManager.GetData(sSQL);                

                // When the query returns no rows, every security and lock check is skipped and the
                // method reaches SUCCESS.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    CTools oCtools = new CTools(ref moBaton);
                    CSecurity oCSecurity = new CSecurity(ref moBaton);

                    //Get Task Main Detail
                    DataRow[] odrTaskMain = oDs.Tables[0].Select("TASK_ID = " + nPreTaskId);

                    //WBS_ID
                    int.TryParse(oDs.Tables[0].Rows[0]["WBS_ID"].ToString(), out nWBSID); //WBS_ID

                    // The WBS id comes from the first returned row. On denial, the last message in
                    // moBaton.Messages is copied into PROCESS_DETAILS against the parent task,
                    // whose name comes from the Select on TASK_ID.
                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.WBS, nWBSID, CEnumerator.WorkBreakdownStructure.Security.REMOVE_TASK_FROM_WBS, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                    {
                        oCtools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nPreTaskId, sProcess, CEnumerator.Objects.TASK, nPreTaskId, odrTaskMain[0]["TASK_NAME"].ToString(),
                                                 CEnumerator.ReturnCode.ERROR, moBaton.Messages[moBaton.Messages.Count - 1],
                                                 -1, CEnumerator.ErrorType.ERRORS);
                        return eReturnCode;
                    }

                    #region WBS Access Validation

                    // A second gate on the parent task itself, recorded in PROCESS_DETAILS in the
                    // same way as the security denial above.
                    if (CanUserDoThisOperation(nPreTaskId, moBaton.msLoginName) == false)
                    {
                        oCtools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nPreTaskId, sProcess, CEnumerator.Objects.TASK, nPreTaskId, odrTaskMain[0]["TASK_NAME"].ToString(),
                                                 CEnumerator.ReturnCode.ERROR, moBaton.Messages[moBaton.Messages.Count - 1],
                                                 -1, CEnumerator.ErrorType.ERRORS);
                        return eReturnCode;
                    }

                    //Check Child Task for Edit task Rights
                    for (int nTask = 0; nTask < oDs.Tables[0].Rows.Count; nTask++)
                    {
                        // Every returned row must grant EDIT_TASK and pass CanUserDoThisOperation.
                        // Failures are always recorded under nPreTaskId and its name, not under
                        // the child that failed, and the first failure ends the method.
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.TASK, int.Parse(oDs.Tables[0].Rows[nTask]["TASK_ID"].ToString()), CEnumerator.Task.Security.EDIT_TASK, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                        {
                            oCtools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nPreTaskId, sProcess, CEnumerator.Objects.TASK, nPreTaskId, odrTaskMain[0]["TASK_NAME"].ToString(),
                                                 CEnumerator.ReturnCode.ERROR, moBaton.Messages[moBaton.Messages.Count - 1],
                                                 -1, CEnumerator.ErrorType.ERRORS);
                            return eReturnCode;
                        }

                        if (CanUserDoThisOperation(int.Parse(oDs.Tables[0].Rows[nTask]["TASK_ID"].ToString()), moBaton.msLoginName) == false)
                        {
                            oCtools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nPreTaskId, sProcess, CEnumerator.Objects.TASK, nPreTaskId, odrTaskMain[0]["TASK_NAME"].ToString(),
                                                 CEnumerator.ReturnCode.ERROR, moBaton.Messages[moBaton.Messages.Count - 1],
                                                 -1, CEnumerator.ErrorType.ERRORS);
                            return eReturnCode;
                        }
                    }
                    #endregion

                    //To get Is_Locked
                    oDsDTLs = new DataSet();
                    // oSParam is rebuilt here so the WBS query gets only the WBS id, not the task
                    // id added earlier.
                    oSParam = new List<string>();
                    oSParam.Add(nWBSID.ToString());
                    // Only STATUS, IS_LOCKED and LOCKED_BY are kept from the work breakdown query,
                    // because they are all the checks below read.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectSQLTypes.LOAD_WORK_BREAKDOWN, oSParam),
                                                            "STATUS,IS_LOCKED,LOCKED_BY");
                    oDsDTLs = oCDBManager.GetData(sSQL);

                    // A null result, or one with no tables, is reported as an SQL error. A table
                    // with no rows is handled separately and reported as WBS_IS_IMPROPER.
                    if (oDsDTLs==null || oDsDTLs.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMessages.SQL_ERROR));
                        return eReturnCode;
                    }

                    if (oDsDTLs.Tables[0].Rows.Count > 0)
                    {
                        // A status that does not parse becomes 0, and a lock flag that does not
                        // parse also becomes 0.
                        int.TryParse(oDsDTLs.Tables[0].Rows[0]["STATUS"].ToString(), out int nWbsStatus);
                        //Checked in Required and Task is checked out by uses
                        sLocksBy = oDsDTLs.Tables[0].Rows[0]["LOCKED_BY"].ToString();
                        int.TryParse(oDsDTLs.Tables[0].Rows[0]["IS_LOCKED"].ToString(), out int nLock);

                        //Validate Task Status and Locked
                        if (nWbsStatus == (int)CEnumerator.WorkBreakdownStructure.Status.APPROVED)
                        {
                            // An approved WBS is refused first, whatever its lock state.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.WBS_IS_APPROVED),
                                                 "", -1, -1, string.Empty, (byte)CEnumerator.MessageSeverity.ERROR);
                            return eReturnCode;
                        }

                        // When the WBS is locked and check-in is required, the caller may go on
                        // only if the upper-cased LOCKED_BY equals msLoginName exactly. For
                        // example, LOCKED_BY "abc" passes for login "ABC" but not for "abc". When
                        // check-in is not required, a lock refuses every caller, including the
                        // lock holder.
                        if (nLock == (int)CEnumerator.WorkBreakdownStructure.LockStatus.LOCKED)
                        {
                            if (nCheckInRequired == (int)CEnumerator.WorkBreakdownStructure.CheckInRequired.YES)
                            {
                                if (sLocksBy.ToUpper() != moBaton.msLoginName)
                                {
                                    // oDsDTLs is cleared so MakeParm starts a new parameter set
                                    // instead of adding to the query result. The lock holder's
                                    // USER_NAME from USER_MSTR is then shown in the message.
                                    oDsDTLs = null;
                                    CSQLManager.MakeParm(ref oDsDTLs, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VARCHAR, sLocksBy.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                    oCDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sModifiedByName, oDsDTLs);

                                    oSParam = new List<string>();
                                    oSParam.Add(sModifiedByName);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.TASK_ALREADY_LOCKED, oSParam));
                                    return eReturnCode;
                                }
                            }
                            else
                            {
                                // Same lookup of the lock holder's display name as above, here
                                // used for WBS_ALREADY_LOCKED.
                                oDsDTLs = null;
                                CSQLManager.MakeParm(ref oDsDTLs, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VARCHAR, sLocksBy.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                oCDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sModifiedByName, oDsDTLs);

                                oSParam = new List<string>();
                                oSParam.Add(sModifiedByName);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.WBS_ALREADY_LOCKED, oSParam));
                                return eReturnCode;
                            }
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.WBS_IS_IMPROPER),
                                             "", -1, -1, string.Empty, (byte)CEnumerator.MessageSeverity.ERROR);
                        return eReturnCode;
                    }
                }
                // This is reached when the task query returned no rows, or when every check
                // passed: the WBS is not approved and is unlocked, or it is locked by the caller
                // while check-in is required.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oEx)
            {
                // An exception, including a failed int.Parse on a TASK_ID, is turned into
                // MSG_ERR_DURING with the exception text, and the result stays ERROR.
                oSParam = new List<string>();
                oSParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.MSG_ERR_DURING, oSParam));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oCDiagnostics = null;
                oDs = null;
                oDsDTLs = null;
                oSParam = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Method created for task linking
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode TaskLinking(DataSet oDsInput)
        {
            // Needs INPUT_MAIN with TASK_ID and INPUT_TASK_LINKED_WBS_CREATE rows holding
            // PRE_TASK_ID, TYPE and optional LAG and ELAG. Each new link is stamped with the
            // task's TASK_REVNO, the login and the current date.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager;
            CTools oCTools;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            DataSet oDsValidations = null;
            DataSet oUnitParams = null;
            DataSet oDsUnitParams = null;
            string sSQL = string.Empty;
            string sWhr = string.Empty;
            List<string> oSParam = null;
            List<string> oSqlList = null;
            int nPreTaskID = -1;
            int nTaskRevNo = -1;
            int nWbsId = -1;
            List<SQL> oILSQLs = null;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                // Requires at least two tables, each with at least one row. The first row of
                // INPUT_MAIN is the only one read.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.MSG_EMPTY_PARAMETERS),
                                                 "", -1, -1, string.Empty, (byte)CEnumerator.MessageSeverity.ERROR);
                    return eReturnCode;
                }

                //ValidateData
                if (ValidateTaskLinking(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return eReturnCode;
                }

                // A TASK_ID that does not parse becomes 0. The task lookup below then finds no row
                // and the method stops with TASK_NOT_UNDER_WBS.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nPreTaskID);
                oCDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);
                oSqlList = new List<string>();
                oILSQLs = new List<SQL>();
                oSParam = new List<string>();

                oSParam.Add(nPreTaskID.ToString());

                SQL oWTaskMain = new SQL();
                // TASK_DETAILS is narrowed to WBS_ID and TASK_REVNO and run through the SQL-object
                // form of GetData, with the task id as its parameter.
                oWTaskMain.Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectSQLTypes.TASK_DETAILS), "WBS_ID,TASK_REVNO");
                oWTaskMain.Parameter = oSParam;

                oILSQLs.Add(oWTaskMain);

                oDsValidations = oCDBManager.GetData(oILSQLs);

                if (oDsValidations == null || oDsValidations.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMessages.SQL_ERROR));
                    return eReturnCode;
                }

                oSqlList = new List<string>();

                // No row means the task has no details under a WBS, so no links are written.
                if (oDsValidations.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.TASK_NOT_UNDER_WBS),
                                            "", -1, -1, string.Empty, (byte)CEnumerator.MessageSeverity.ERROR);
                    return eReturnCode;
                }
                // If TASK_REVNO does not parse it stays -1, and that value is written into each
                // queued insert.
                int.TryParse(oDsValidations.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out nTaskRevNo);
                int.TryParse(oDsValidations.Tables[0].Rows[0]["WBS_ID"].ToString(), out nWbsId);


                // Each input row is checked against stored TASK_LINKED_WBS_DTL rows with the same
                // TASK_ID and PRE_TASK_ID. Only rows with no match are queued. Nothing is written
                // until the loop ends, so two input rows with the same PRE_TASK_ID both pass the
                // check.
                for (int nRow = 0; nRow < oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Count; nRow++)
                {
                    // The filter set is rebuilt for each row so it holds only the current task and
                    // predecessor pair.
                    oUnitParams = new DataSet();
                    CSQLManager.MakeParm(ref oUnitParams, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, nPreTaskID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oUnitParams, "PRE_TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows[nRow]["PRE_TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                    if (oCDBManager.GetRowCount("TASK_LINKED_WBS_DTL", "TASK_ID", oUnitParams) < 1)
                    {
                        //Adding Task
                        oDsUnitParams = null;
                        CSQLManager.MakeParm(ref oDsUnitParams, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, nPreTaskID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsUnitParams, "PRE_TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows[nRow]["PRE_TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsUnitParams, "TYPE", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows[nRow]["TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        // LAG is included only when the cell is not DBNull. Otherwise the column
                        // is left out of the insert. LAG and ELAG are both sent as VARCHAR.
                        if (oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows[nRow]["LAG"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsUnitParams, "LAG", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows[nRow]["LAG"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }
                        CSQLManager.MakeParm(ref oDsUnitParams, "TASK_REVNO", CEnumerator.DBManager.DataTypes.INTEGER, nTaskRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsUnitParams, "CREATED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsUnitParams, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oCTools.GetDate(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        
                        if (oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows[nRow]["ELAG"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsUnitParams, "ELAG", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows[nRow]["ELAG"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        // Queues the insert statement for TASK_LINKED_WBS_DTL built from the
                        // parameters above.
                        oSqlList.Add(CSQLManager.GetSQL("TASK_LINKED_WBS_DTL", oDsUnitParams));
                    }
                }
             
                // All queued inserts go through a single ExecuteSQL call. When nothing was queued,
                // the method returns SUCCESS without writing.
                if (oSqlList.Count > 0 && oCDBManager.ExecuteSQL(oSqlList) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMessages.SQL_ERROR));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oEx)
            {
                // A fresh list is used for the exception text, so the catch does not depend on
                // whether oSParam was already set.
                List<string> oSParams = new List<string>();
                oSParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.MSG_ERR_DURING, oSParams));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oCDiagnostics = null;
                oCDBManager = null;
                oCTools = null;
                oDsValidations = null;
                oDsUnitParams = null;
                oSParam = null;
                oSqlList = null;
                oUnitParams = null;
                oILSQLs = null;
            }

            return eReturnCode;
        }
        /// <summary>
        /// Checks the two tables used when attaching related items. Both tables are always
        /// validated, with no short-circuit, so messages for both are gathered. SUCCESS needs both
        /// to pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAttachRelatedItem(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            string sMandatoryFields = string.Empty;
            string sValidateFields = string.Empty;
            string sTableName = string.Empty;
            List<CMessage> oCWMsgs = null;
            bool MainRow = false;
            bool DtlRow = false;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                if (oDsInput != null)
                {
                    CTools oCTools = new CTools(ref moBaton);
                    oCWMsgs = new List<CMessage>();
                    // Fewer than two tables adds MSG_INVALID_INPUT but does not stop the checks
                    // below.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oCWMsgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.MSG_INVALID_INPUT));
                    }
                    
                    sTableName = "INPUT_MAIN";
                    sMandatoryFields = "PROCESS_ID,TASK_ID";
                    sValidateFields = "PROCESS_ID,TASK_ID";
                    MainRow = oCTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref oCWMsgs, ref oDsInput, sTableName, sMandatoryFields, sValidateFields);

                    sValidateFields = string.Empty;
                    
                    sTableName = "INPUT_TASK_RELATED_ITEMS_CREATE";
                    // WEIGHTAGE is mandatory but is not in the validate list. The validate list is
                    // set only when the related-items table exists and has rows, and stays empty
                    // otherwise.
                    sMandatoryFields = "PROCESS_ID,LINK_TYPE,OBJECT_ID,OBJECT_TYPE,WEIGHTAGE";
                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_CREATE")
                        && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count > 0)
                    {
                        sValidateFields = "PROCESS_ID,LINK_TYPE,OBJECT_ID,OBJECT_TYPE";
                    }

                    DtlRow = oCTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref oCWMsgs, ref oDsInput, sTableName, sMandatoryFields, sValidateFields);

                    if (MainRow && DtlRow)
                    {
                        eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    // Unlike the other methods, this null-input message is added without the
                    // explicit ERROR severity arguments.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.MSG_EMPTY_PARAMETERS));
                    return eReturnCode;
                }
            }
            catch (Exception oEx)
            {
                List<string> oSParam = new List<string>();
                oSParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectMessages.MSG_ERR_DURING, oSParam));
            }
            finally
            {
                // Gathered messages from both table checks are appended to moBaton.Messages even
                // when an exception was caught.
                if (oCWMsgs != null && oCWMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(oCWMsgs);
                }
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oCDiagnostics = null;
                oCWMsgs = null;
            }

            return eReturnCode;
        }
    }
}
