/*
 * Handles three jobs for work breakdown structure nodes: it sets or clears a node's lock, it
 * copies one parent's distribution settings onto each of its child tasks, and it checks whether a
 * task can take a plan distribution. Every method reports failure by adding messages to the shared
 * moBaton.Messages collection and returning a ReturnCode, and only an explicit success path
 * changes the FailWithError default. The copy works in steps: the caller builds input from the
 * GetSchemaUpdateDistributionPropertyToChild layout, ValidateDataUpdateDistributionPropertyToChild
 * checks it, and UpdateDistributionPropertyToChild fills a fresh GetSchemaUpdateTask DataSet for
 * each child and passes it to UpdateTask. A child that fails is logged in the PROCESS_DETAILS
 * table and the loop goes on with the next child.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using WorkBreakdownStructure = Wrench_DataContract.WorkBreakdownStructure;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        #region Public Methods

        #region API Methods

        /// <summary>
        /// Builds one UPDATE from the header's IS_LOCKED value and runs it for the header's WBS_ID.
        /// It returns Successful only after the statement runs, or when no parameter rows were
        /// built. A null node, a failed ValidateLockUnlockWBS or a failed execution returns
        /// FailWithError.
        /// </summary>
        public ReturnCode LockUnlockWBS(WorkBreakdownStructure.WBS oWBS, int iLockedBy = 0)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Stays FailWithError on every early return and in the catch, and only the end of the
            // try sets it to Successful.
            ReturnCode oReturnCode = ReturnCode.FailWithError;
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDbManager;
            int iTaskId = -1;
            List<string> oTSSIds = null;
            List<string> oList;
            DataSet oDsAccessSetting = null;
            string sSetClause = string.Empty;
            string sLockedBy = string.Empty;
            DataSet oDsData = new DataSet();

            try
            {
                new CUtility(ref moBaton);
                if (oWBS == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, MsgIds.NoInputData));
                    return oReturnCode;
                }

                // No message is added here when validation fails, so any explanation has to come
                // from ValidateLockUnlockWBS itself.
                if (ValidateLockUnlockWBS(oWBS, iLockedBy) == ReturnCode.FailWithError)
                {
                    return oReturnCode;
                }

                oDbManager = new CDBManager(ref moBaton);

                //if lock from CMS
                if (iLockedBy == Convert.ToInt32(CEnumerator.AppSourceId.CMS))
                {
                    // The parameter DataSet is reset and passed by reference, so MakeParm builds a
                    // filter of USER_ID equal to iLockedBy. LOGIN_NAME from USER_MSTR is then read
                    // into sLockedBy. For any other source id sLockedBy stays empty, and the
                    // current login is used further down.
                    oDsData = null;
                    CSQLManager.MakeParm(ref oDsData, "USER_ID", DBManager.DataTypes.String, iLockedBy.ToString(), DBManager.DBOperators.Equal);
                    oDbManager.GetFieldValue("USER_MSTR", "LOGIN_NAME", ref sLockedBy, oDsData);
                }

                // The header's WBS_ID is the key of the row the UPDATE changes.
                iTaskId = (int)oWBS.wbsHeader.WBS_ID;

                int iIsLocked = (int)oWBS.wbsHeader.IS_LOCKED;


                oDsAccessSetting = new DataSet();

                // IS_LOCKED is written exactly as supplied, both when locking and when unlocking.
                CSQLManager.MakeParm(ref oDsAccessSetting, "IS_LOCKED", DBManager.DataTypes.Int, ((int)oWBS.wbsHeader.IS_LOCKED).ToString(), DBManager.DBOperators.Equal);

                // Only the value 1 counts as a lock. Any other value, for example 0, takes the
                // else branch and blanks both LOCKED_BY and LOCKED_ON.
                if (iIsLocked == 1)
                {
                    // A name found for the CMS source wins over the name of the signed-in user.
                    if (sLockedBy.Trim().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsAccessSetting, "LOCKED_BY", DBManager.DataTypes.String, sLockedBy, DBManager.DBOperators.Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDsAccessSetting, "LOCKED_BY", DBManager.DataTypes.String, moBaton.msLoginName, DBManager.DBOperators.Equal);
                    }
                    // The lock time is taken with millisecond accuracy from CTools.GetDate.
                    CSQLManager.MakeParm(ref oDsAccessSetting, "LOCKED_ON", DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond), DBManager.DBOperators.Equal);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDsAccessSetting, "LOCKED_BY", DBManager.DataTypes.String, string.Empty, DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsAccessSetting, "LOCKED_ON", DBManager.DataTypes.Date, string.Empty, DBManager.DBOperators.Equal);
                }

                //load SQL
                oTSSIds = new List<string>();
                if (oDsAccessSetting != null && oDsAccessSetting.Tables.Count > 0 && oDsAccessSetting.Tables[0].Rows.Count > 0)
                {
                    // The SET clause is built from the parameter rows using the client time zone.
                    // The statement gets its arguments in this order: the SET clause first, then
                    // the task id.
                    sSetClause = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsAccessSetting);
                    oList = new List<string>();
                    oList.Add(sSetClause);
                    oList.Add(iTaskId.ToString());
                    oTSSIds.Add(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, WBSStmtIds.UpdateIsLocked, oList));

                    // The parameter set is emptied once its SET clause has been captured in the
                    // statement text.
                    oDsAccessSetting = new DataSet();

                    // The last access is recorded before the UPDATE runs, and its return value is
                    // not checked. So the access is logged even when the lock update then fails.
                    UpdateWBSLastAccess(CEnumerator.Objects.WorkBreakdownStructure, iTaskId);

                    if (oDbManager.ExecuteSQL(oTSSIds) != ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, WBSMsgIds.UpdateFail));
                        return oReturnCode;
                    }
                    
                }

                oReturnCode = ReturnCode.Successful;

            }
            catch (Exception ex)
            {
                // The statement list is reused to carry the exception text as the message
                // argument.
                oTSSIds = new List<string>();
                oTSSIds.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, MsgIds.UnknownError, oTSSIds));
                oReturnCode = ReturnCode.FailWithError;
            }
            finally
            {
                // Because it sits in finally, the exit trace runs on every path, including the
                // early returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oTSSIds = null;
            }

            return oReturnCode;
        }
        #endregion

        #region Business Logic Methods

        /// <summary>
        /// Returns an empty DataSet holding one InputMain table with ten columns. The caller fills
        /// it and passes it to UpdateDistributionPropertyToChild, which reads only its first row.
        /// </summary>
        public DataSet GetSchemaUpdateDistributionPropertyToChild()
        {
            //debug
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            //initialize
            DataSet oDs = new DataSet();
            DataTable oDt = null;

            try
            {
                //debug entry
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);

                #region Primary data

                oDt = new DataTable();

                oDt.TableName = AllDataConstants.InputMain;
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DBManager.DataTypes.Int, true, true);
                // TASK_ID names the parent node whose child nodes receive the settings held in the
                // other columns.
                oTools.AddInputDataColumn(ref oDt, "TASK_ID", DBManager.DataTypes.Int, false, false);
                oTools.AddInputDataColumn(ref oDt, "ALPHA_VALUE", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "BETA_VALUE", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "BETA_DISTRIBUTION_TYPE", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "BETA_INTERVAL", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "LOADING_TYPE", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "WEEK", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "MONTH_END", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "DISTRIBUTION_DATE", DBManager.DataTypes.String, true, false);

                //add table into dataset
                oDs.Tables.Add(oDt);
                // PROCESS_ID alone is the primary key here, so adding a second row with the same
                // PROCESS_ID raises a ConstraintException.
                oDs.Tables[AllDataConstants.InputMain].PrimaryKey = new DataColumn[] { oDs.Tables[AllDataConstants.InputMain].Columns["PROCESS_ID"] };
                #endregion
            }
            finally
            {
                //debug exit
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDt = null;
            }

            return oDs;
        }

        /// <summary>
        /// Returns Successful only when ValidateInputDataTable accepts InputMain. A table count
        /// below MinInputTablesCount adds an error but does not decide the result by itself. A null
        /// DataSet adds NoInputData directly. All collected errors are copied to the baton in
        /// finally, even after an exception.
        /// </summary>
        private ReturnCode ValidateDataUpdateDistributionPropertyToChild(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oReturnStatus = ReturnCode.FailWithError;
            List<CMessage> oListError = null;
            List<string> oList = null;

            string sTableName = string.Empty;
            string sColumnNames = string.Empty;
            string sPrimaryKey = string.Empty;

            try
            {
                //debug entry
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oDsInput != null)
                {
                    oListError = new List<CMessage>();

                    //DataSet should contain table(s)
                    if (oDsInput.Tables.Count < AllDataConstants.MinInputTablesCount)
                    {
                        oListError.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, MsgIds.InputTableInsufficient));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    sTableName = AllDataConstants.InputMain;
                    // The list names the ten columns that
                    // GetSchemaUpdateDistributionPropertyToChild creates.
                    sColumnNames = "PROCESS_ID,TASK_ID,ALPHA_VALUE,BETA_VALUE,BETA_DISTRIBUTION_TYPE,BETA_INTERVAL,LOADING_TYPE,WEEK,MONTH_END, DISTRIBUTION_DATE";
                    // Validation checks the pair PROCESS_ID and TASK_ID as the key, while the
                    // schema's own key is PROCESS_ID alone.
                    sPrimaryKey = "PROCESS_ID,TASK_ID";

                    if (oTools.ValidateInputDataTable(Modules.WorkBreakdownStructure, ref oListError, ref oDsInput, sTableName, sColumnNames, sPrimaryKey))
                    {
                        oReturnStatus = ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, MsgIds.NoInputData));
                }
            }
            catch (Exception ex)
            {
                oList = new List<string>();
                oList.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, MsgIds.UnknownError, oList));
            }
            finally
            {
                //add to baton's collection
                if (oListError != null && oListError.Count > 0)
                {
                    moBaton.Messages.AddRange(oListError);
                }

                //debug exit
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oListError = null;
                oDiag = null;
                oList = null;
            }

            return oReturnStatus;
        }

        /// <summary>
        /// Copies the distribution fields in the first InputMain row onto every child of that row's
        /// TASK_ID. For each child, UpdateTask receives a DataSet holding just that child. A
        /// failure adds a PROCESS_DETAILS row and the loop continues. The result is Successful when
        /// no failures were logged, SuccessWithNotification when some were, and FailWithError on
        /// bad input or an exception.
        /// </summary>
        public ReturnCode UpdateDistributionPropertyToChild(DataSet oDsInput)
        {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oReturnStatus = ReturnCode.FailWithError;
            List<string> oList = null;
            int iTaskId = -1;
            List<string> oParamList = null;
            string sSQL = string.Empty;
            DataSet oDsTask = null;
            int iProcessId = -1;
            DataSet oDsMain = null;
            DataRow dr = null;
            DataTable oDTProcessDetailsInputTable = null;
            CTools oTools = new CTools(ref moBaton);

            string sTaskName = string.Empty;
            int iLineId = -1;
            string sRemarks = string.Empty;
            string sTaskType = string.Empty;

            try
            {
                //debug entry
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // The table count is checked before PROCESS_DETAILS is added, so a process-details
                // table cannot make up for missing input tables.
                if (oDsInput == null || oDsInput.Tables.Count < AllDataConstants.MinInputTablesCount)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, MsgIds.NoInputData));
                    return oReturnStatus;
                }

                // The table is added to the caller's own DataSet, so the caller can read each
                // child's failure row after the call returns.
                if (!oDsInput.Tables.Contains(CEnumerator.PROCESS_DETAILS))
                {
                    oDTProcessDetailsInputTable = new DataTable();
                    oDTProcessDetailsInputTable = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDTProcessDetailsInputTable);
                }

                //validate data

                if (ValidateDataUpdateDistributionPropertyToChild(oDsInput) != ReturnCode.Successful)
                {
                    return oReturnStatus;
                }

                // This label is written as the type on every failure row in PROCESS_DETAILS.
                sTaskType = "Beta Distribution";

                // Only row 0 is read. If TASK_ID does not parse, TryParse sets iTaskId to 0 and
                // the child query runs for 0.
                Int32.TryParse(oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["TASK_ID"].ToString(), out iTaskId);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                oParamList = new List<string>();
                oParamList.Add(iTaskId.ToString());

                // The rows returned must have TASK_ID and TASK_NAME columns, because the loop
                // reads both from each child row.
                sSQL = CSQLManager.GetSQL(Modules.WorkBreakdownStructure, WBSStmtIds.GetChildNodeDetailsNameByWBSId, oParamList);

                oDsTask = oDBManager.GetData(sSQL, false);


                // With no children the loop is skipped, and the empty PROCESS_DETAILS table then
                // gives Successful.
                if (oDsTask != null && oDsTask.Tables.Count > 0 && oDsTask.Tables[0].Rows.Count > 0)
                {                    
                    //schema
                    oDsMain = GetSchemaUpdateTask();

                    // The task-update schema is built once and reused. Every row in it has this
                    // PROCESS_ID, taken from the first input row.
                    Int32.TryParse(oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                    for (int i = 0; i < oDsTask.Tables[0].Rows.Count; i++)
                    {
                        //clear
                        oDsMain.Tables[AllDataConstants.InputMain].Rows.Clear();
                        // Both tables are emptied on each pass, so UpdateTask sees only the
                        // current child's rows.
                        oDsMain.Tables[AllDataConstants.InputTaskDetails].Rows.Clear();

                        // Set on every pass, including after a failure has cleared the message
                        // collection.
                        moBaton.Messages.ProcessId = iProcessId;

                        // From here iTaskId holds the child's id, not the parent's.
                        Int32.TryParse(oDsTask.Tables[0].Rows[i]["TASK_ID"].ToString(), out iTaskId);

                        sTaskName = oDsTask.Tables[0].Rows[i]["TASK_NAME"].ToString();

                        // The unchanged input is validated again for each child, so every pass
                        // gets the same result. When validation fails, the child is skipped and no
                        // PROCESS_DETAILS row is written.
                        if (ValidateDataUpdateDistributionPropertyToChild(oDsInput) == ReturnCode.Successful)
                        {
                            dr = oDsMain.Tables[AllDataConstants.InputMain].NewRow();

                            dr["PROCESS_ID"] = iProcessId;
                            // TASK_ID is stored as text in the task-update row.
                            dr["TASK_ID"] = iTaskId.ToString();
                            oDsMain.Tables[AllDataConstants.InputMain].Rows.Add(dr);

                            dr = oDsMain.Tables[AllDataConstants.InputTaskDetails].NewRow();
                            // The details row is linked to the main row only by PROCESS_ID, since
                            // the child id lives in the main row.
                            dr["PROCESS_ID"] = iProcessId;

                            // Each field is copied as a string from the parent's input row. A
                            // DBNull field is left unassigned in the new details row.
                            if (oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
                            {
                                dr["ALPHA_VALUE"] = oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["ALPHA_VALUE"].ToString();
                            }

                            if (oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["BETA_VALUE"] != DBNull.Value)
                            {
                                dr["BETA_VALUE"] = oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["BETA_VALUE"].ToString();
                            }

                            if (oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
                            {
                                dr["BETA_DISTRIBUTION_TYPE"] = oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString();
                            }
                            if (oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["BETA_INTERVAL"] != DBNull.Value)
                            {
                                dr["BETA_INTERVAL"] = oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["BETA_INTERVAL"].ToString();
                            }

                            if (oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["LOADING_TYPE"] != DBNull.Value)
                            {
                                dr["LOADING_TYPE"] = oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["LOADING_TYPE"].ToString();
                            }

                            if (oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["WEEK"] != DBNull.Value)
                            {
                                dr["WEEK"] = oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["WEEK"].ToString();
                            }

                            if (oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["MONTH_END"] != DBNull.Value)
                            {
                                dr["MONTH_END"] = oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["MONTH_END"].ToString();
                            }

                            if (oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
                            {
                                dr["DISTRIBUTION_DATE"] = oDsInput.Tables[AllDataConstants.InputMain].Rows[0]["DISTRIBUTION_DATE"].ToString();
                            }
                            
                            oDsMain.Tables[AllDataConstants.InputTaskDetails].Rows.Add(dr);
                            
                            // When UpdateTask fails, its messages are turned into remarks and
                            // logged against this child. The messages are then cleared, so one
                            // child's errors do not carry over to the next.
                            if (UpdateTask(ref oDsMain) != ReturnCode.Successful)
                            {

                                //build and add into process details table
                                sRemarks = string.Empty;
                                // Builds sRemarks for this process id from the messages currently
                                // on the baton, before they are cleared.
                                oTools.ManageMessage(iProcessId, ref sRemarks);

                                // Records the child's id and name as a BusinessError with
                                // FailWithError. iLineId is never changed and stays -1.
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.PROCESS_DETAILS], iProcessId, sTaskType, CEnumerator.Objects.WorkBreakdownStructure
                                    , iTaskId, sTaskName, CEnumerator.ReturnCode.FailWithError, sRemarks, iLineId, CEnumerator.ErrorType.BusinessError);

                                //since we want to continue update for children irrespective of error, we empty messages from baton's collection
                                moBaton.Messages.Clear();

                                //Task remained unmapped
                                continue;
                            }
                        }

                    }
                }

                // Any logged failure downgrades the result to SuccessWithNotification; for
                // example, two children with one failure gives that status. An exception skips
                // this step and leaves FailWithError.
                if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    if (oDsInput.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                        oReturnStatus = ReturnCode.SuccessWithNotification;
                    else
                        oReturnStatus = ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument of the UnknownError message.
                oList = new List<string>();
                oList.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, MsgIds.UnknownError, oList));
            }

            finally
            {
                //debug exit
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oList = null;
                oDsTask = null;
                oDsMain = null;
                dr = null;
                oDTProcessDetailsInputTable = null;
                oTools = null;
            }


            return oReturnStatus;
        }

        /// <summary>
        /// Succeeds only when iTaskId is positive, the task exists, both plan dates are filled, and
        /// no plan distribution rows exist yet for it. Each failing case adds its own message and
        /// returns FailWithError.
        /// </summary>
        public ReturnCode ValidatePlanDistribution(int iTaskId)
        {
            ReturnCode oReturnCode = ReturnCode.FailWithError;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsData = null;
            List<string> oList = null;
            List<string> oParamList;
            List<string> oSQL;

            CDBManager oDBManager;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                #region validate mandatory param

                oDBManager = new CDBManager(ref moBaton);

                // Zero or a negative id is refused before any query runs.
                if (iTaskId <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, MsgIds.NoInputData));
                    return oReturnCode;
                }
                #endregion

                oDsData = new DataSet();

                //get param
                oParamList = new List<string>();
                oSQL = new List<string>();

                oParamList.Add(iTaskId.ToString());

                // Both statements go in one GetData call. Tables[0] is expected to hold the task's
                // plan dates, limited by FilterFields to the two date columns, and Tables[1] its
                // existing plan distribution.
                oSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, WBSStmtIds.GetWBSInfoById, oParamList), "PLAN_START_DATE,PLAN_FINISH_DATE"));
                oSQL.Add(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, WBSStmtIds.GetPlanDistributionByTaskID, oParamList));

                oDsData = oDBManager.GetData(oSQL, false);

                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    // DBNull converts to an empty string, so a null date is refused the same way
                    // as a blank one.
                    if (oDsData.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length == 0 || oDsData.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, WBSMsgIds.PlanDatesIsNull));
                        return oReturnCode;
                    }

                    // This reads Tables[1] whenever Tables[0] has a row. Any existing distribution
                    // row blocks the task with DistributionPropertyExist.
                    if (oDsData.Tables[1].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, WBSMsgIds.DistributionPropertyExist));
                        return oReturnCode;
                    }

                }
                else
                {
                    // No result tables or no task row both give NotFound.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, WBSMsgIds.NotFound));
                    return oReturnCode;
                }

                oReturnCode = ReturnCode.Successful;

            }
            catch (Exception ex)
            {
                oList = new List<string>();
                oList.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.WorkBreakdownStructure, MsgIds.UnknownError, oList));
            }
            finally
            {
                // The exit trace runs after every early return as well as at the end.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDBManager = null;
                oDsData = null;
                oList = null;
                oParamList = null;
                oDiag = null;
            }

            return oReturnCode;
        }
        #endregion
        #endregion

    }
}
