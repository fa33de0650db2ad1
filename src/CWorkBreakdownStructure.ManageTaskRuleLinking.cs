/*
 * Keeps task rules in line with their rule sets and task stages: it reruns rule processing for
 * each task found for a rule set, merges rule rows from the database into a caller's rule-creation
 * dataset, and relinks rule parents when a task's progress is based on stages.
 * ManageTaskRuleLinking calls ValidateManageTaskRuleLinking before it reads or writes anything.
 * That method checks for null, then calls ValidateDataManageTaskRuleLinking, then requires Edit
 * access. State is shared through moBaton, which carries the message list, the client time zone
 * and the login name. Each method opens and closes a diagnostics trace and reports failure by
 * adding a message to moBaton and returning FAIL, so exceptions never leave these methods from
 * inside their try blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Web.Services;

using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Newtonsoft.Json;
using System.Threading.Tasks;
using WorkBreakdownStructure = Wrench_DataContract.WorkBreakdownStructure;

namespace PelvaNix
{
    /// <summary>
    ///  CWorkBreakdownStructure is the biz logic class containing methods and functions related to 
    ///  Work Breakdown Structure and its functionalities.
    ///  </summary>
    public partial class CWorkBreakdownStructure
    {
        #region "Functions"

        #region "Process Task Rule"

        /// <summary>
        /// This method is used to Process Task Rule based on input parameters.
        /// </summary>
        /// <param name="iWBSId">Rule set Id</param>
        public CEnumerator.ReturnCode ProcessTaskRules(int iWBSId)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            CDBManager oDB;
            // Starts as FAIL, so the invalid-id return and the catch both report failure; it
            // becomes SUCCESS only at the end when no task failed.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FAIL;
            List<string> loOut = null;
            List<string> loInputs = null;
            DataSet oDsSet = null;
            // Reused for every row; a TASK_ID that does not parse leaves 0 here, and that 0 is
            // still passed to ProcessTaskRule.
            int iTaskId = -1;
            // Collects the per-task results: one failing task makes the whole call FAIL, but the
            // loop still processes the remaining tasks.
            bool bReturn = true;

            try
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialize);

                oDB = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // Input validation with rule
                if (iWBSId < 1)
                {
                    // Ids of zero or below are rejected with message 2 of the work breakdown
                    // structure module before any query runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 2), "", -1, -1, "", 1);
                    return iReturn;
                }

                loInputs = new List<string>();
                loInputs.Add(iWBSId.ToString());
                // Query 45 takes the rule set id as its only input and is trimmed to the TASK_ID
                // column, which is the only column read below.
                oDsSet = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 45, loInputs), "TASK_ID"));
                // When no rows come back the loop is skipped and bReturn stays true, so a rule set
                // with no tasks returns SUCCESS.
                if (oDsSet != null && oDsSet.Tables.Count > 0 && oDsSet.Tables[0].Rows.Count > 0)
                {
                    for (int iCount = 0; iCount < oDsSet.Tables[0].Rows.Count; iCount++)
                    {
                        Int32.TryParse(oDsSet.Tables[0].Rows[iCount]["TASK_ID"].ToString(), out iTaskId);
                        if (ProcessTaskRule(iTaskId, false, true, false) == CEnumerator.ReturnCode.FAIL)
                        {
                            bReturn = false;
                        }
                    }
                }
                if (bReturn == true)
                {
                    iReturn = CEnumerator.ReturnCode.SUCCESS;
                }
             return iReturn;
            }
            catch (Exception ex)
            {
                loOut = new List<string>();
                loOut.Add(ex.Message);
                // The exception text is passed as the parameter of message 1, and the method
                // returns FAIL.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 1, loOut), "", -1, -1, "", 1);
                return iReturn;
            }
            finally
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finalize);

                // finally CleanPerformance consumed time & Stack 
                oDia = null;
                oDB = null;
                loOut = null;
                loInputs = null;
                oDsSet = null;
            }
        }
        #endregion

        #region "Create Rule Set"

        /// <summary>
        /// This method is used to Create task rule set based on input parameters.
        /// </summary>
        /// <param name="oDsInput">Input dataset</param>        
        public CEnumerator.ReturnCode CreateTaskRuleSet(DataSet oDsInput )
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            // Starts as SUCCESS: a missing or empty INPUT_RULE_SET_CREATE table, or a rule set
            // with no rules, means nothing is added and the call still succeeds; only an exception
            // gives FAIL.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.SUCCESS;
            List<string> loOut = null;
            List<string> loParams = null;
            CDBManager oDB;
            int iRuleId = -1;
            DataSet oDsRules = null;
            DataRow oDrNewRule = null;

            try
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialize);

                oDB = new CDBManager(ref moBaton);
                if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables.Contains("INPUT_RULE_SET_CREATE") && oDsInput.Tables["INPUT_RULE_SET_CREATE"].Rows.Count > 0)
                {
                    // Only the first row of INPUT_RULE_SET_CREATE is read, and any further rows
                    // are ignored; a value that does not parse gives 0, which is passed to the
                    // query as is.
                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_SET_CREATE"].Rows[0]["RULE_SET_ID"].ToString(), out iRuleId);
                    loParams = new List<string>();
                    loParams.Add(iRuleId.ToString());
                    oDsRules = new DataSet();
                    // Query 100 of the task rule module returns the rules of the set; the empty
                    // DataSet created on the line above is replaced by this result.
                    oDsRules = oDB.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_TASKRULE, 100, loParams));
                    if (oDsRules != null && oDsRules.Tables.Count > 0 && oDsRules.Tables[0].Rows.Count > 0)
                    {
                        for (int iCount = 0; iCount < oDsRules.Tables[0].Rows.Count; iCount++)
                        {
                            // The filter RULE_ID=n tests whether the caller already supplied that
                            // rule, and only missing rules are appended. Example: if the input
                            // holds rules 5 and 7 and the query returns 5, 7 and 9, only 9 is
                            // added. INPUT_RULE_CREATE must exist once rules are returned;
                            // otherwise this lookup throws and the catch returns FAIL.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Select("RULE_ID=" + Convert.ToInt32(oDsRules.Tables[0].Rows[iCount]["RULE_ID"])).Length < 1)
                            {
                                oDrNewRule = oDsInput.Tables["INPUT_RULE_CREATE"].NewRow();
                                // The set's PROCESS_ID is copied into each added rule; an empty or
                                // non-numeric value makes Convert.ToInt32 throw, which ends in
                                // FAIL.
                                oDrNewRule["PROCESS_ID"] = Convert.ToInt32(oDsInput.Tables["INPUT_RULE_SET_CREATE"].Rows[0]["PROCESS_ID"].ToString());
                                oDrNewRule["RULE_ID"] = Convert.ToInt32(oDsRules.Tables[0].Rows[iCount]["RULE_ID"]);
                                oDrNewRule["RULE_DESCRIPTION"] = oDsRules.Tables[0].Rows[iCount]["RULE_DESCRIPTION"].ToString();
                                // Added rows always get RULE_TYPE 0, whatever type the source rule
                                // has.
                                oDrNewRule["RULE_TYPE"] = 0;
                                oDrNewRule["SL_NO"] = oDsRules.Tables[0].Rows[iCount]["SL_NO"].ToString();
                                // The source column COMPLETION_PERCENTAGE_RULE feeds the input
                                // column COMPLETION_PERCENTAGE.
                                oDrNewRule["COMPLETION_PERCENTAGE"] = oDsRules.Tables[0].Rows[iCount]["COMPLETION_PERCENTAGE_RULE"].ToString();
                                // The date values are copied as objects, so a DBNull in the source
                                // stays DBNull instead of being turned into text.
                                oDrNewRule["FORECAST_FINISH_DATE"] = oDsRules.Tables[0].Rows[iCount]["FORECAST_FINISH_DATE"];
                                oDrNewRule["PLAN_FINISH_DATE"] = oDsRules.Tables[0].Rows[iCount]["PLAN_FINISH_DATE"];
                                oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Add(oDrNewRule);
                                // AcceptChanges commits the whole dataset after each add, so the
                                // new rows, and any pending changes the caller made, show as
                                // Unchanged rather than Added afterwards.
                                oDsInput.AcceptChanges();
                            }
                        }
                    }
                }                
                return iReturn;
            }
            catch (Exception ex)
            {
                loOut = new List<string>();
                loOut.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 1, loOut), "", -1, -1, "", 1);
                iReturn = CEnumerator.ReturnCode.FAIL;
                return iReturn;
            }
            finally
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finalize);

                // finally CleanPerformance consumed time & Stack 
                oDia = null;
                oDB = null;
                loOut = null;
                loParams = null;
                oDsRules = null;
                oDrNewRule = null;
            }
        }
        #endregion 

        #region "Validate Manage Task Rule Linking"

        /// <summary>
        /// This method is used to Validate Data Manage Task Rule Linking functionality
        /// </summary>
        /// <param name="oTask">Tasks is a object of Tasks DC</param>
        private CEnumerator.ReturnCode ValidateDataManageTaskRuleLinking(WorkBreakdownStructure.Tasks oTask)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FAIL;
            List<string> loOut = null;
            CUtility oCU = null;

            try
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialize);

                // Check if input class is not null
                oCU = new CUtility(ref moBaton);

                if (oTask == null)
                {
                    // A null task is reported with message 2 before ValidateInputData is called.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 2), "", -1, -1, "", 1);
                    return iReturn;
                }

                // Check if input properties are valid
                if (oCU.ValidateInputData(oTask) == CEnumerator.ReturnCode.FAIL)
                {
                    return iReturn;
                }

                iReturn = CEnumerator.ReturnCode.SUCCESS;
                return iReturn;
            }
            catch (Exception ex)
            {
                loOut = new List<string>();
                loOut.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 1, loOut), "", -1, -1, "", 1);
                iReturn = CEnumerator.ReturnCode.FAIL;
                return iReturn;
            }
            finally
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finalize);

                // finally CleanPerformance consumed time & Stack 
                oDia = null;
                loOut = null;
                oCU = null;
            }
        }

        /// <summary>
        /// This method is used to Validate Manage TaskRule Linking functionality
        /// </summary>
        /// <param name="oTask">Tasks is a object of Tasks DC</param>
        public CEnumerator.ReturnCode ValidateManageTaskRuleLinking(WorkBreakdownStructure.Tasks oTask)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FAIL;
            List<string> loOut = null;
            int iTaskId = -1;
            // Built before the try, so an exception from this constructor is not handled by this
            // method's catch.
            CSecurity oCSecurity = new CSecurity(ref moBaton);

            try
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialize);

                // Check if input properties are valid
                if (oTask == null)
                {
                    // The null check is repeated here, so a null task is reported once at this
                    // level and never reaches ValidateDataManageTaskRuleLinking from this path.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 2), "", -1, -1, "", 1);
                    return iReturn;
                }

                // Check if input properties are valid
                if (ValidateDataManageTaskRuleLinking(oTask) == CEnumerator.ReturnCode.FAIL)
                {
                    return iReturn;
                }

                // TASK_ID is nullable; if it has no value, .Value throws and the catch reports
                // message 1 and returns FAIL.
                iTaskId = oTask.taskDetail.TASK_ID.Value;

                // Check for 'Edit' security
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.TASK, iTaskId, CEnumerator.Task.Security.EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOW)
                {
                    return iReturn;
                }

                iReturn = CEnumerator.ReturnCode.SUCCESS;
                return iReturn;
            }
            catch (Exception ex)
            {
                loOut = new List<string>();
                loOut.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 1, loOut), "", -1, -1, "", 1);
                iReturn = CEnumerator.ReturnCode.FAIL;
                return iReturn;
            }
            finally
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finalize);

                // finally CleanPerformance consumed time & Stack 
                oDia = null;
                loOut = null;
            }
        }
        #endregion 

        #region "Manage TaskRule Linking"
        /// <summary>
        /// This method is used to Manage TaskRule Linking functionality
        /// </summary>
        /// <param name="oTask">Tasks is a object of Tasks DC</param>
        public CEnumerator.ReturnCode ManageTaskRuleLinking(WorkBreakdownStructure.Tasks oTask)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            // Stays FAIL unless the stage-based branch completes, so a task whose progress type is
            // not BASED_ON_STAGES returns FAIL without any message.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FAIL;
            CTools moCTools = new CTools(ref moBaton);
            CDBManager oDB;
            List<string> loOut = null;
            List<string> loInputs = new List<string>();
            string lsLog = string.Empty;
            // Stays -1 when the PROGRESS_VALUE_TYPE column is empty, and in that case TASK_REVNO
            // is not read either.
            int iProgressValueType = -1;
            int iTaskId = -1;
            DataSet oDs = null;
            int iTaskRevNo = -1;
            int iRuleId = -1;
            DataSet oDsSubRules = null;
            DataSet oDsRule = null;
            try
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialize);

                // Check if input properties are valid
                CUtility oCU = new CUtility(ref moBaton);

                if (oTask == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 2), "", -1, -1, "", 1);
                    return iReturn;
                }

                // This runs the null check, input validation and Edit security check; nothing is
                // read or written unless all of them pass.
                if (ValidateManageTaskRuleLinking(oTask) == CEnumerator.ReturnCode.FAIL)
                {
                    return iReturn;
                }

                iTaskId = oTask.taskDetail.TASK_ID.Value;

                oDB = new CDBManager(ref moBaton);
                loInputs.Add(iTaskId.ToString());
                // Query 4 is trimmed to the two columns used below: the progress type and the task
                // revision number.
                oDs = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 4, loInputs), "PROGRESS_VALUE_TYPE,TASK_REVNO"));

                if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                {
                    // A task with no row is reported with message 26 of the common module.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_COMMON, 26), "", -1, -1, "", 1);
                    return iReturn;
                }
                // TASK_REVNO is read only when a progress type is present; the log calls below run
                // only for a stage-based type, so they always get the parsed revision rather than
                // -1.
                if (oDs.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString().Length > 0)
                {
                    Int32.TryParse(oDs.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValueType);
                    Int32.TryParse(oDs.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iTaskRevNo);
                }
                // Only stage-based tasks are changed. Inside this branch DAILY_MUSTER and
                // PACK_REPRO each rebuild parent links; any other operation id skips both and
                // returns SUCCESS with nothing changed.
                if (iProgressValueType == (int)CEnumerator.Wrench_TaskRule_Completion_Percentage.BASED_ON_STAGES)
                {
                    if (oTask.taskDetail.OPERATION_ID == (int)CEnumerator.WrenchSLTCreationStages.DAILY_MUSTER)
                    {
                        loInputs = new List<string>();
                        loInputs.Add(iTaskId.ToString());
                        oDs = new DataSet();
                        // Query 392 lists the task's rules, and each row supplies a RULE_ID and an
                        // ACT_FINISH_DATE used in the loop.
                        oDs = oDB.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 392, loInputs));

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            // Update statements are collected here and run together by one
                            // ExecuteSQL call after the loop, so none of them runs if building any
                            // statement throws.
                            List<string> loSQL = new List<string>();
                            for (int iCount = 0; iCount < oDs.Tables[0].Rows.Count; iCount++)
                            {
                                // Reset for each row so that a parent found for an earlier row is
                                // not reused when query 338 returns nothing for this one.
                                iRuleId = -1;
                                oDsSubRules = new DataSet();
                                loInputs = new List<string>();
                                loInputs.Add(iTaskId.ToString());
                                // The finish date is formatted with the invariant culture in a
                                // fixed pattern, so the SQL text does not depend on server
                                // culture; an empty or invalid date throws here and the catch
                                // returns FAIL before any update runs.
                                loInputs.Add(Convert.ToDateTime(oDs.Tables[0].Rows[iCount]["ACT_FINISH_DATE"].ToString()).ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                                // Query 338 takes the task id and this rule's finish date; the
                                // RULE_ID of its first row becomes the parent rule.
                                oDsSubRules = oDB.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 338, loInputs));
                                if (oDsSubRules != null && oDsSubRules.Tables.Count > 0 && oDsSubRules.Tables[0].Rows.Count > 0)
                                {
                                    Int32.TryParse(oDsSubRules.Tables[0].Rows[0]["RULE_ID"].ToString(), out iRuleId);
                                }
                                // Rows without a positive parent id produce no update statement.
                                if (iRuleId > 0)
                                {
                                    oDsRule = new DataSet();
                                    // A one-column parameter set holds the new PARENT_RULE_ID;
                                    // GetSetStatement renders it with the client time zone, and
                                    // statement 1023 takes that SET text, the task id and the rule
                                    // id, in that order.
                                    CSQLManager.MakeParm(ref oDsRule, "PARENT_RULE_ID", CEnumerator.DBManager.DataTypes.Long, iRuleId.ToString());
                                    loInputs = new List<string>();
                                    loInputs.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsRule));
                                    loInputs.Add(iTaskId.ToString());
                                    loInputs.Add(oDs.Tables[0].Rows[iCount]["RULE_ID"].ToString());
                                    loSQL.Add((CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 1023, loInputs)));
                                }
                            }
                            // An empty statement list skips ExecuteSQL through short-circuit
                            // evaluation, and the code goes on to log and recalculate progress.
                            if (loSQL.Count > 0 && oDB.ExecuteSQL(loSQL) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_COMMON, 26), "", -1, -1, "", 1);
                                return iReturn;
                            }
                            lsLog = (string)CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 642);
                            // Logged only after the updates succeed, using the task revision read
                            // from query 4.
                            LogOperation(CEnumerator.LogOperations.TASK_RULE_PROGRESS_ASSIGNED, CEnumerator.Objects.TASK, iTaskId, iTaskRevNo, lsLog, -1, 0);
                            // Progress is recalculated with false here, while the PACK_REPRO
                            // branch passes true; a failure returns FAIL, but the updates already
                            // executed stay in place.
                            if (CalculatePercentageProgress(iTaskId, false) == CEnumerator.ReturnCode.FAIL)
                            {
                                return iReturn;
                            }
                        }
                        else
                        {
                            // A task with no rules from query 392 is reported with message 640 and
                            // nothing is written.
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 640), "", -1, -1, "", 1);
                            return iReturn;
                        }
                    }
                    else if (oTask.taskDetail.OPERATION_ID == (int)CEnumerator.WrenchSLTCreationStages.PACK_REPRO)
                    {
                        loInputs = new List<string>();
                        loInputs.Add(iTaskId.ToString());
                        oDs = new DataSet();
                        // Query 393 lists the rules for the PACK_REPRO stage; only their RULE_ID
                        // column is used.
                        oDs = oDB.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 393, loInputs));

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            List<string> loSQL = new List<string>();
                            for (int iCount = 0; iCount < oDs.Tables[0].Rows.Count; iCount++)
                            {
                                oDsRule = new DataSet();
                                // Unlike DAILY_MUSTER, no parent is looked up: every listed rule
                                // gets the same SET statement with an empty PARENT_RULE_ID value.
                                CSQLManager.MakeParm(ref oDsRule, "PARENT_RULE_ID", CEnumerator.DBManager.DataTypes.Long, string.Empty);
                                loInputs = new List<string>();
                                loInputs.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsRule));
                                loInputs.Add(iTaskId.ToString());
                                loInputs.Add(oDs.Tables[0].Rows[iCount]["RULE_ID"].ToString());
                                loSQL.Add((CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 1023, loInputs)));
                            }
                            // As in the other branch, the statements run as one batch, and a
                            // failure is reported with message 26 of the common module.
                            if (loSQL.Count > 0 && oDB.ExecuteSQL(loSQL) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_COMMON, 26), "", -1, -1, "", 1);
                                return iReturn;
                            }
                            lsLog = (string)CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 643);
                            LogOperation(CEnumerator.LogOperations.TASK_RULE_PROGRESS_ASSIGNED, CEnumerator.Objects.TASK, iTaskId, iTaskRevNo, lsLog, -1, 0);
                            if (CalculatePercentageProgress(iTaskId, true) == CEnumerator.ReturnCode.FAIL)
                            {
                                return iReturn;
                            }
                        }
                        else
                        {
                            // A task with no rules from query 393 is reported with message 641.
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 641), "", -1, -1, "", 1);
                            return iReturn;
                        }
                    }
                    // Reached when either stage branch finishes, or when the operation id matched
                    // neither stage.
                    iReturn = CEnumerator.ReturnCode.SUCCESS;
                }
                return iReturn;
            }
            catch (Exception ex)
            {
                loOut = new List<string>();
                loOut.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WRENCH_WORK_BREAKDOWN_STRUCTURE, 1, loOut), "", -1, -1, "", 1);
                // Any exception in the checks, queries or updates ends here with message 1, which
                // carries the exception text.
                iReturn = CEnumerator.ReturnCode.FAIL;
                return iReturn;
            }
            finally
            {
                // To track performance
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finalize);

                // finally CleanPerformance consumed time & Stack 
                oDia = null;
                loOut = null;
            }
        }
        #endregion
        #endregion "Functions"
    }
}
