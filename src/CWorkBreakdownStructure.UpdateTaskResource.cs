/*
 * Validates and applies batched changes to task resources and tasks held in DataSet tables, and
 * reports every problem through the shared moBaton message list. UpdateTaskResource checks
 * INPUT_MAIN for a task ID, runs ValidateDataUpdateTaskResource for the shape of the tables and
 * ValidateUpdateTaskResource for the task's stored WBS_ID, and then runs one SQL 1039 statement
 * per INPUT_TASK_RESOURCES_UPDATE row in a single call. The remaining methods give the same two
 * kinds of check for task updates and for resource removal. One kind checks named input tables
 * through CTools.ValidateInputDataTable, and the other checks that the task resolves to a positive
 * WBS_ID in the database. Each method returns Failure unless it reaches its success step, and each
 * wraps its work in BlockEntered and BlockExited diagnosis calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// This class intends to perform business processes relating to Task for the Application Work Breakdown Structure page
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        #region member variables
        #endregion

        #region Validation Methods
        /// <summary>
        /// Checks the shape of a task-update batch by passing INPUT_MAIN, INPUT_TASK_DETAILS and
        /// TASK_CUSTOM_PROPERTY in turn to CTools.ValidateInputDataTable, which appends any
        /// problems to the local message list. A null DataSet gets message 2 and Failure.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataUpdateTask(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> oOutputCollection = null;
            List<CMessage> oMessages = null;
            string sStructureName = string.Empty;
            string sRequiredColumns = string.Empty;
            string sKeyColumns = string.Empty;
            bool bColumnsExistMain, bColumnsExistTaskDetails, bColumnsExistTaskCustomProperty = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockEntered);

                if (oDsInput != null)
                {
                    // Problems are gathered in oMessages rather than added to moBaton one by one,
                    // so every table is checked in one pass. The finally block appends them to
                    // moBaton.Messages, even when an exception stops the checks part way.
                    oMessages = new List<CMessage>();

                    // Fewer than two tables adds message 24 but does not stop the method. The
                    // table checks below still run, so the caller gets every structural problem at
                    // once.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 24));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    #region Input Main Table Validation
                    sStructureName = "INPUT_MAIN";
                    // INPUT_MAIN must carry these three columns, and PROCESS_ID and TASK_ID are
                    // also passed as its key columns.
                    sRequiredColumns = "PROCESS_ID,TASK_ID,CHECK_IN_REQUIRED";
                    sKeyColumns = "PROCESS_ID,TASK_ID";
                    bColumnsExistMain = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, ref oMessages, ref oDsInput, sStructureName, sRequiredColumns, sKeyColumns);
                    #endregion

                    #region Input Table Task Structure Validation
                    sStructureName = "INPUT_TASK_DETAILS";
                    // The column list is built from several pieces. Each piece except the last
                    // ends with a comma, so the joined string stays one comma-separated list.
                    sRequiredColumns = "PROCESS_ID,TASK_NAME,GENO_KEY,TASK_CODE, TASK_REVNO, REMARKS, WF_TEAM_ID , CONTRIBUTION_TO_PROJECT,ACTUAL_DURATION, CHECKLIST_ID, SYSTEM_ID, AREACODE_ID, PRIORITY, IS_MILESTONE, IS_CUST_SCH,";
                    sRequiredColumns = sRequiredColumns + "CUST_WEIGHTAGE, BUDGETED_COST, FORECAST_START_DATE,FORECAST_FINISH_DATE , INTR_START_DATE, INTR_FINISH_DATE, PLAN_START_DATE, PLAN_FINISH_DATE,";
                    sRequiredColumns = sRequiredColumns + "CONSTRAINT_START, CONSTRAINT_FINISH, PLAN_START_DATE, PLAN_FINISH_DATE, ACT_START_DATE, IS_DOCUMENTTASK, DOC_GENO_KEY, DOC_NO,SHEET_NO, CLIENT_DOC_NO,";
                    sRequiredColumns = sRequiredColumns + "VENDOR_DOC_NO, DOC_CREATED_ON,DOC_ORGIN_CODE, ORGIN_NAME_CODE,APR_REQ_CODE, PART_GENO_KEY, AUTO_SCH_OPTION, NO_OF_DAYS, AUTO_SCHEDULED_BY, PERCENT_COMPLETED, ACT_FINISH_DATE,";
                    sRequiredColumns = sRequiredColumns + "WORK_PERCENT,REV_REQ,APP_STATUS_CODE,CLIENT_REF,RECIVE_BACK_ON,WEIGHTAGE,BUDGETED_QUANTITY,UOM,CONTRIBUTION_TOWARDS,CONVERSION_FACTOR,AS_BUILT_QUANTITY,PROGRESS_VALUE_TYPE,ALPHA_VALUE,BETA_VALUE,BETA_DISTRIBUTION_TYPE,BETA_INTERVAL,INT_STATUS_CODE,REV_REQ_INTERNAL,";
                    sRequiredColumns = sRequiredColumns + "CAPTURE_WEIGHTAGE_AS,BUDGETED_DURATION,FORECAST_DURATION,FORECAST_COST,FORECAST_QUANTITY,ACTUAL_COST,ACTUAL_QUANTITY,";
                    sRequiredColumns = sRequiredColumns + "WBS_CODE,PLANNING_MODE,IGNORE_CHILD_SUMMARY_WEIGHTAGE,PARENT_ID,BOOK_RESOURCE,EDIT_ACTUAL,LOADING_TYPE, WEEK,MONTH_END,DISTRIBUTION_DATE,";
                    sRequiredColumns = sRequiredColumns + "EARLY_START_DATE,EARLY_FINISH_DATE,EARLY_PERCENT,LATE_START_DATE,LATE_FINISH_DATE,LATE_PERCENT,IS_PROJECTED_PROGRESS,";
                    sRequiredColumns = sRequiredColumns + "AUTO_SCHEDULE_ENABLED,CALENDAR_ID,CONSTRAINT_TYPE,CONSTRAINT_DATE,PREDECESSORS,MSP_TASK_ID,IS_INACTIVE,TOTAL_FLOAT,SLNO,FORECAST_DISTRIBUTE_FROM,ACTIVITY_ID,SUB_ACTIVITY_ID";
                    // No key columns are passed for the details table, unlike the other two
                    // checks.
                    bColumnsExistTaskDetails = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, ref oMessages, ref oDsInput, sStructureName, sRequiredColumns);
                    #endregion

                    #region Input Table Task Custom Property Validation
                    sStructureName = "TASK_CUSTOM_PROPERTY";
                    sRequiredColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE";
                    // Key columns are passed only when TASK_CUSTOM_PROPERTY exists and has rows.
                    // For a missing or empty table an empty key list is passed, so only the
                    // required columns are given to the check.
                    if (oDsInput.Tables[sStructureName] != null && oDsInput.Tables[sStructureName].Rows.Count > 0)
                    {
                        sKeyColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                    }
                    else
                    {
                        sKeyColumns = string.Empty;
                    }
                   
                    bColumnsExistTaskCustomProperty = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, ref oMessages, ref oDsInput, sStructureName, sRequiredColumns, sKeyColumns);
                    #endregion

                    // All three flags must be true. A failed check leaves eReturnCode at Failure,
                    // while its messages still reach moBaton through the finally block.
                    if (bColumnsExistMain && bColumnsExistTaskDetails && bColumnsExistTaskCustomProperty)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null DataSet is reported straight to moBaton because oMessages has not
                    // been created on this path. The finally block still logs BlockExited before
                    // Failure is returned.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 2));
                    return eReturnCode;
                }
            }
            catch (Exception oException)
            {
                // The exception text becomes the parameter of message 1. The method returns
                // Failure because eReturnCode is set to Success only after all checks have passed.
                oOutputCollection = new List<string>();
                oOutputCollection.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 1, oOutputCollection));
            }
            finally
            {
                // This runs on every exit path, including the early return and the catch, so
                // messages gathered before a failure still reach moBaton.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockExited);
                oDiagnostics = null;
                oMessages = null;
                oOutputCollection = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Checks the shape of a resource-update batch. INPUT_MAIN needs PROCESS_ID and TASK_ID,
        /// and INPUT_TASK_RESOURCES_UPDATE needs PROCESS_ID, LOGIN_NAME and DURATION, with the same
        /// three passed as its key columns. UpdateTaskResource calls it before any database read.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataUpdateTaskResource(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> oOutputCollection = null;
            List<CMessage> oMessages = null;
            string sStructureName = string.Empty;
            string sRequiredColumns = string.Empty;
            string sKeyColumns = string.Empty;
            bool bColumnsExistMain, bColumnsExistTaskUpdate = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockEntered);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 24));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    #region Input Main Table Validation
                    sStructureName = "INPUT_MAIN";
                    sRequiredColumns = "PROCESS_ID,TASK_ID";
                    sKeyColumns = "PROCESS_ID,TASK_ID";
                    bColumnsExistMain = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, ref oMessages, ref oDsInput, sStructureName, sRequiredColumns, sKeyColumns);
                    #endregion

                    #region Input Table Task Resource Update Validation
                    // Unlike the removal checks, this table is passed to the check whether or not
                    // it is present or has rows.
                    sStructureName = "INPUT_TASK_RESOURCES_UPDATE";
                    sRequiredColumns = "PROCESS_ID,LOGIN_NAME,DURATION";
                    sKeyColumns = "PROCESS_ID,LOGIN_NAME,DURATION";
                    bColumnsExistTaskUpdate = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, ref oMessages, ref oDsInput, sStructureName, sRequiredColumns, sKeyColumns);
                    #endregion


                  
                    // Both tables must pass for Success. Messages from either check reach moBaton
                    // in the finally block regardless of the result.
                    if (bColumnsExistMain && bColumnsExistTaskUpdate)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 2));
                    return eReturnCode;
                }
            }
            catch (Exception oException)
            {
                oOutputCollection = new List<string>();
                oOutputCollection.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 1, oOutputCollection));
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockExited);
                oDiagnostics = null;
                oMessages = null;
                oOutputCollection = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Confirms in the database that the task named by the first TASK_ID in INPUT_MAIN resolves
        /// to a positive WBS_ID. It reads the value through SQL 5, filtered to WBS_ID and
        /// TASK_STATUS. UpdateTaskResource runs it after the structural check.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateTaskResource(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet oDs = null;
            List<string> oOutputCollection = null;
            List<string> oParameter = null;
            string sSQL = string.Empty;
            Boolean bIsValid = true;

            int nLloggedInUserProcessId = -1;
            int nTaskId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockEntered);
                // The INPUT_MAIN guard is repeated so this method also holds when called on its
                // own. TASK_ID must parse as an integer, so a value such as "12a" gives message 2
                // and Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nTaskId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 2));
                    return eReturnCode;
                }

                CDBManager oDBMn = new CDBManager(ref moBaton);

                //Task Status
                oParameter = new List<string>();
                oParameter.Add(nTaskId.ToString());
                // SQL 5 receives the task ID as its only parameter, and FilterFields narrows its
                // result to the two named columns.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 5, oParameter), "WBS_ID,TASK_STATUS");
                oDs = oDBMn.GetData(sSQL, false);
                // A null result or one with no tables means the read itself failed. That case
                // reports message 26 of the TASK module instead of a validation message.
                if (oDs == null || oDs.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 26));
                    return eReturnCode;
                }

                // With no rows the WBS ID stays at -1. An unparsable value leaves it at 0, because
                // int.TryParse sets its output to 0 when it fails.
                if (oDs.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDs.Tables[0].Rows[0]["WBS_ID"].ToString(), out nLloggedInUserProcessId);
                }
                // Zero, negative and missing WBS IDs all give message 88 and Failure. For example,
                // a task whose WBS_ID is 7 passes, while a task with no row fails with -1.
                if (nLloggedInUserProcessId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 88));
                    bIsValid = false;
                }

                if (bIsValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                oOutputCollection = new List<string>();
                oOutputCollection.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 1, oOutputCollection));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockExited);
                oDiagnostics = null;
                oDs = null;
                oParameter = null;
                oOutputCollection = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Applies new durations to task resources. The input must pass the INPUT_MAIN guard,
        /// ValidateDataUpdateTaskResource and ValidateUpdateTaskResource in that order, and any
        /// failure returns Failure with messages already added by that step. It then builds one SQL
        /// 1039 statement per resource row and runs them together.
        /// </summary>
        private CEnumerator.ReturnCode UpdateTaskResource(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMn;
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet oValues = null;
            List<string> oOutputCollection = null;
            List<string> oParameter = null;
            List<string> oSql = null;
            string sCharField = string.Empty;
            double nDuration = -1;
            int nTaskId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockEntered);
                // The guard is repeated here to obtain nTaskId, which the SQL built below needs
                // and which the validators do not return.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nTaskId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 2));
                    return eReturnCode;
                }

                // The structural check runs first, so the database check below is reached only by
                // a batch whose tables passed it.
                if (ValidateDataUpdateTaskResource(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }
                if (ValidateUpdateTaskResource(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }

                oDBMn = new CDBManager(ref moBaton);
                oSql = new List<string>();

                // When the resource table is absent or empty, oSql stays empty. The method then
                // returns Success without touching the database, because the execute step is
                // skipped when the list has no statements.
                if (oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_UPDATE") && oDsInput.Tables["INPUT_TASK_RESOURCES_UPDATE"].Rows.Count > 0)
                {
                    for (int nLoopCount = 0; nLoopCount < oDsInput.Tables["INPUT_TASK_RESOURCES_UPDATE"].Rows.Count; nLoopCount++)
                    {
                        // DURATION is parsed as a double. A single unparsable value, such as
                        // "two", aborts the whole batch with message 2 before any statement has
                        // run, because statements are only collected inside this loop.
                        if (!double.TryParse(oDsInput.Tables["INPUT_TASK_RESOURCES_UPDATE"].Rows[nLoopCount]["DURATION"].ToString(), out nDuration))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 2));
                            return eReturnCode;
                        }
                        // A new DataSet for each row keeps each SET clause to that row's DURATION
                        // only. For a DURATION of 2.5, the value passed is nDuration.ToString(),
                        // which gives 2.5 again.
                        oValues = new DataSet();
                        CSQLManager.MakeParm(ref oValues, "DURATION", CEnumerator.DBManager.DataTypes.Number, nDuration.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        // GetSetStatement turns the parameter DataSet into a SET clause, using the
                        // client time zone held by moBaton.
                        sCharField = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oValues);

                        // SQL 1039 takes its arguments in this order: SET clause, task ID, then
                        // the row's LOGIN_NAME.
                        oParameter = new List<string>();
                        oParameter.Add(sCharField);
                        oParameter.Add(nTaskId.ToString());
                        oParameter.Add(oDsInput.Tables["INPUT_TASK_RESOURCES_UPDATE"].Rows[nLoopCount]["LOGIN_NAME"].ToString());
                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 1039, oParameter));
                    }
                }

                // All collected statements go to ExecuteSQL in one call. For example, three
                // resource rows give three statements in that single call. A result other than
                // Success gives message 26 of the TASK module and Failure.
                if (oSql.Count > 0 && oDBMn.ExecuteSQL(oSql) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 26));
                    return eReturnCode;
                }

                // Success is reached only after the statements have run, or when there were none
                // to run.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                oOutputCollection = new List<string>();
                oOutputCollection.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 1, oOutputCollection));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockExited);
                oDiagnostics = null;
                oDBMn = null;
                oValues = null;
                oSql = null;
                oParameter = null;
                oOutputCollection = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Checks the shape of a resource-removal batch. INPUT_MAIN is always checked.
        /// INPUT_TASK_ACCESS_RESOURCES_REMOVE and INPUT_TASK_RESOURCES_REMOVE are checked only when
        /// present with rows, and at least one of them must have rows.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveTaskResource(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> oOutputCollection = null;
            List<CMessage> oMessages = null;
            string sStructureName = string.Empty;
            string sRequiredColumns = string.Empty;
            string sKeyColumns = string.Empty;
            bool bColumnsExistMain, bColumnsExistTaskResource, bColumnsExistTaskAccessResource = false;
            // This becomes true when either removal table has rows, which separates an empty
            // request from a badly shaped one.
            bool bTaskResourceExists = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockEntered);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 24));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    #region Input Main Table Validation
                    sStructureName = "INPUT_MAIN";
                    sRequiredColumns = "PROCESS_ID,TASK_ID";
                    sKeyColumns = "PROCESS_ID,TASK_ID";
                    bColumnsExistMain = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, ref oMessages, ref oDsInput, sStructureName, sRequiredColumns, sKeyColumns);
                    #endregion
                    #region Input Table Task Access Resource Remove Validation
                    // A missing or empty table counts as passing, so a batch may carry either
                    // removal table alone.
                    if (oDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_REMOVE") && oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"].Rows.Count > 0)
                    {
                        bTaskResourceExists = true;
                        sStructureName = "INPUT_TASK_ACCESS_RESOURCES_REMOVE";
                        sRequiredColumns = "PROCESS_ID,LOGIN_NAME";
                        sKeyColumns = "PROCESS_ID,LOGIN_NAME";
                        bColumnsExistTaskAccessResource = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, ref oMessages, ref oDsInput, sStructureName, sRequiredColumns, sKeyColumns);
                    }
                    else
                    {
                        bColumnsExistTaskAccessResource = true;
                    }
                    #endregion
                    #region Input Table Task Resource Remove Validation
                    if (oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_REMOVE") && oDsInput.Tables["INPUT_TASK_RESOURCES_REMOVE"].Rows.Count > 0)
                    {
                        bTaskResourceExists = true;
                        sStructureName = "INPUT_TASK_RESOURCES_REMOVE";
                        sRequiredColumns = "PROCESS_ID,LOGIN_NAME";
                        sKeyColumns = "PROCESS_ID,LOGIN_NAME";
                        bColumnsExistTaskResource = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, ref oMessages, ref oDsInput, sStructureName, sRequiredColumns, sKeyColumns);
                    }
                    else
                    {
                        bColumnsExistTaskResource = true;
                    }
                    #endregion
                    // When neither removal table holds rows, message 24 goes straight to moBaton
                    // and the method returns Failure. Any messages already gathered are appended
                    // after it by the finally block.
                    if (!bTaskResourceExists)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 24));
                        return eReturnCode;
                    }

                    // For example, an access table with rows that passes, and no resource table,
                    // gives three true flags and so Success.
                    if (bColumnsExistMain && bColumnsExistTaskAccessResource && bColumnsExistTaskResource)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 2));
                    return eReturnCode;
                }
            }
            catch (Exception oException)
            {
                oOutputCollection = new List<string>();
                oOutputCollection.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 1, oOutputCollection));
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockExited);
                oDiagnostics = null;
                oMessages = null;
                oOutputCollection = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Confirms that the task in INPUT_MAIN resolves to a positive WBS_ID, like
        /// ValidateUpdateTaskResource. Here SQL 5 is sent with its parameter list beside the query
        /// rather than built into the query text.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveTaskResource(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet oDs = null;
            List<string> oOutputCollection = null;
            List<string> oParameter = null;
            Boolean bIsValid = true;

            int nLloggedInUserProcessId = -1;
            int nTaskId = -1;
            int nOrderId = -1;

            List<SQL> oSQLCollection = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockEntered);
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nTaskId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 2));
                    return eReturnCode;
                }

                CDBManager oDBMn = new CDBManager(ref moBaton);

                //Task Status
                oParameter = new List<string>();
                oSQLCollection = new List<SQL>();
                oParameter.Add(nTaskId.ToString());
                // The query and its parameter list travel together as one SQL object, so GetData
                // receives the task ID apart from the query text.
                oSQLCollection.Add(
                       new SQL
                       {
                           Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 5), "WBS_ID,ORDER_ID,TASK_STATUS"),
                           Parameter = oParameter

                       }
                );
                oDs = oDBMn.GetData(oSQLCollection, false);
                if (oDs == null || oDs.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 26));
                    return eReturnCode;
                }

                // Only the WBS ID decides the result. With no row it stays -1, and with an
                // unparsable value int.TryParse leaves 0; either case gives message 88.
                if (oDs.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDs.Tables[0].Rows[0]["WBS_ID"].ToString(), out nLloggedInUserProcessId);
                    int.TryParse(oDs.Tables[0].Rows[0]["TASK_STATUS"].ToString(), out nOrderId);
                }
                if (nLloggedInUserProcessId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 88));
                    bIsValid = false;
                }

                if (bIsValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                oOutputCollection = new List<string>();
                oOutputCollection.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZPRESENTATIONONLYTASK, 1, oOutputCollection));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BlockExited);
                oDiagnostics = null;
                oDs = null;
                oParameter = null;
                oOutputCollection = null;
                oSQLCollection = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
