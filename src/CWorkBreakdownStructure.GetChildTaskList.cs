/*
 * Adds resource allocations to a work breakdown task, validates the input for task rule processing
 * and updates, and reads several sets of task data. AddTaskResource validates its input, then
 * looks up the task's revision, document flag and document key. It queues one access-user
 * statement and one duration row per returned group for each resource, and commits the whole batch
 * in a single ExecuteSQL call. The two validators collect messages in a local list and move them
 * into moBaton.Messages in their finally blocks. The Get helpers build numbered queries through
 * CSQLManager and throw NucleusException on a bad id or an empty result. Each method wraps its
 * work in CDiagnostics STARTED/FINISHED calls that share moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Add Task Resource Methods

        /// <summary>
        /// Method to add task resource
        /// </summary>
        /// <param name="oDsInput">DataSet which holds the data to be added</param>
        /// <returns>ReturnCode value depending upon processing state of this method</returns>
        private CEnumerator.ReturnCode AddTaskResource(DataSet oDsInput)
        {
            // STARTED is logged first thing in the try, and FINISHED is logged in the finally
            // block, so both are written even when the method returns early.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            // Stays Failed on every early return and on the catch path; it becomes SUCCEEDED only
            // after the batch commit succeeds.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet oDsDummy = null;
            DataSet oDsValueList = null;
            DataTable oDtGroups = null;
            List<string> strParams = null;
            List<string> strParamValues = null;
            decimal dReallocatedDuration = 0;
            // int.TryParse sets its out value to 0 when the text does not parse, so after a parse
            // this -1 is replaced by either the parsed id or 0.
            int iTaskId = -1;
            int iTaskRevision = -1;
            // Passed to Get_Task_Users_Duration for every resource row; it is 0 when DOC_GENO_KEY
            // is empty or not numeric.
            int iTaskDocGenObjKey = 0;
            int iIsDocumentTask = -1;
            bool bAddProcessInformation = false;
            string strCurrentTime = string.Empty;
            List<SQL> oEntReturn = null;
            string strQuery = string.Empty;
            
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTED);

                // The input must carry at least two tables; INPUT_MAIN row 0 is read later by
                // name, after both validators have passed.
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUT));
                    return eReturnCode;
                }
                // Both validators must return SUCCEEDED, in this order; on failure this method
                // adds no message of its own and returns Failed.
                if (ValidateDataAddTaskResource(oDsInput) != CEnumerator.ReturnCode.SUCCEEDED)
                {
                    return eReturnCode;
                }
                if (ValidateAddTaskResource(oDsInput) != CEnumerator.ReturnCode.SUCCEEDED)
                {
                    return eReturnCode;
                }

                // Get values
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);

                // Initialize
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Get task information
                strParamValues = new List<string>();
                // Task query 4 takes the task id as a bound parameter and is narrowed by
                // FilterFields to the three columns read below.
                strParamValues.Add(iTaskId.ToString());
                oEntReturn = new List<SQL>();
                strQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 4), "TASK_REVNO,IS_DOCUMENTTASK,DOC_GENO_KEY");
                oEntReturn.Add(new SQL { Query = strQuery, Parameter = strParamValues});
                // Passes false in the same argument position where the other readers in this class
                // pass bAllowDirtyReads.
                oDsDummy = oDBManager.GetData(oEntReturn, false);
                // A null result, no table or no row means the task id did not resolve, so nothing
                // is queued or committed.
                if (oDsDummy == null || oDsDummy.Tables.Count < 1 || oDsDummy.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.INVALIDTASK));
                    return eReturnCode;
                }

                // Load task information
                int.TryParse(oDsDummy.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iTaskRevision);
                // Compared against YesNo.YES further down to decide the flag passed to the
                // duration lookup.
                int.TryParse(oDsDummy.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString(), out iIsDocumentTask);
                int.TryParse(oDsDummy.Tables[0].Rows[0]["DOC_GENO_KEY"].ToString(), out iTaskDocGenObjKey);

                // Get current time
                strCurrentTime = oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.DBTimeStamp);

                // Get queries
                oEntReturn = new List<SQL>();

                // Add assigning personnel
                if(oDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_CREATE") && oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Count > 0)
                {
                    // Each access row adds one WBS_TASK_USERS statement to oEntReturn; nothing
                    // runs until the single ExecuteSQL call at the end.
                    for (int iIndex = 0; iIndex < oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Count; iIndex++)
                    {
                        // Reset before each row, so MakeParm starts this row's statement from a
                        // new parameter set and not from the one left by the previous row.
                        oDsValueList = null;
                        CSQLManager.MakeParm(ref oDsValueList, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDsValueList, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows[iIndex]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDsValueList, "TASK_REVNO", CEnumerator.DBManager.DataTypes.INTEGER, iTaskRevision.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // Every statement in the batch gets the same editor login and the same
                        // minute-accurate timestamp taken once above.
                        CSQLManager.MakeParm(ref oDsValueList, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDsValueList, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, strCurrentTime, CEnumerator.DBManager.DBOperators.EQUAL);
                        // The values are built into the statement by GetSQL, so the SQL entry
                        // carries only Query and no Parameter list.
                        strQuery = CSQLManager.GetSQL("WBS_TASK_USERS", oDsValueList);
                        oEntReturn.Add(new SQL { Query = strQuery });
                    }
                }
                
                // Check if document task?
                if (iIsDocumentTask == (int)CEnumerator.YesNo.YES)
                {
                    // When false, the duration lookup below is called with bAddProcessInformation
                    // false for every user.
                    bAddProcessInformation = true;
                }

                // Add task resources
                if (oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_CREATE") && oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Count > 0)
                {
                    // Initialize
                    CProjects oProjects = new CProjects(ref moBaton);

                    // Each resource row calls Get_Task_Users_Duration, which refills oDtGroups
                    // through its ref argument with the groups used for that user's split.
                    for (int iIndex = 0; iIndex < oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Count; iIndex++)
                    {
                        // Users for whom the duration lookup does not return SUCCESS are skipped
                        // (a lookup that throws leaves its message). Their access rows from the
                        // earlier loop are still committed.
                        if (oProjects.Get_Task_Users_Duration(iTaskId, oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows[iIndex]["LOGIN_NAME"].ToString(), ref oDtGroups, iTaskDocGenObjKey, bAddProcessInformation) == (int)CEnumerator.SuccessOrFail.SUCCESS)
                        {
                            // Check duration
                            dReallocatedDuration = 0;
                            if (oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows[iIndex]["DURATION"].ToString().Length > 0 && oDtGroups.Rows.Count > 0)
                            {
                                // The row's DURATION is split evenly across the groups returned
                                // for this user. For example, 12 over 3 groups gives 4 per group
                                // row. An empty DURATION, or no groups, leaves
                                // dReallocatedDuration at 0 for this user. A
                                // non-numeric DURATION makes decimal.Parse throw, and the catch
                                // block then reports it, so nothing is committed.
                                dReallocatedDuration = decimal.Parse(oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows[iIndex]["DURATION"].ToString()) / oDtGroups.Rows.Count;
                            }

                            // Add user allocation
                            for (int iSplitDuration = 0; iSplitDuration < oDtGroups.Rows.Count; iSplitDuration++)
                            {
                                // Writes one WBS_TASK_RESOURCE_DUR row per group, each with the
                                // same share. For example, 10 over 3 groups gives
                                // 3.3333333333333333333333333333 per row. If the lookup returns no
                                // groups, this user gets no duration rows.
                                oDsValueList = null;
                                CSQLManager.MakeParm(ref oDsValueList, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsValueList, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows[iIndex]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsValueList, "TASK_REVNO", CEnumerator.DBManager.DataTypes.INTEGER, iTaskRevision.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // Holds 0 when DURATION was empty, so each group row is still
                                // written, with a zero duration.
                                CSQLManager.MakeParm(ref oDsValueList, "DURATION", CEnumerator.DBManager.DataTypes.BIG_NUMBER, dReallocatedDuration.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // GROUP_CODE comes from the group row returned by the lookup for
                                // this user, not from the input.
                                CSQLManager.MakeParm(ref oDsValueList, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INTEGER, oDtGroups.Rows[iSplitDuration]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsValueList, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsValueList, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, strCurrentTime, CEnumerator.DBManager.DBOperators.EQUAL);
                                strQuery = CSQLManager.GetSQL("WBS_TASK_RESOURCE_DUR", oDsValueList);
                                oEntReturn.Add(new SQL { Query = strQuery });
                            }
                        }
                    }

                    // Queries 1117 and 1125 are appended once after all resource rows, bound to
                    // the task id, whenever the resources table has rows. They are added even if
                    // every user lookup failed.
                    strParamValues = new List<string>();
                    strParamValues.Add(iTaskId.ToString());
                    strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1117);
                    oEntReturn.Add(new SQL { Query = strQuery, Parameter = strParamValues });
                    strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1125);
                    oEntReturn.Add(new SQL { Query = strQuery, Parameter = strParamValues });
                }

                // Commit Changes
                if (oDBManager.ExecuteSQL(oEntReturn) != CEnumerator.ReturnCode.SUCCEEDED)
                {
                    // Returns Failed with a generic operation-failed message; the detailed failure
                    // is not added here.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ApplicationData, CMsgManager.ERRORCODES.OPERATIONFAILED));
                    return eReturnCode;
                }

                // we are done
                eReturnCode = CEnumerator.ReturnCode.SUCCEEDED;
            }
            catch (Exception ex)
            {
                // Any exception, including a non-numeric DURATION, is turned into WBS message 1
                // carrying ex.Message; the return value stays Failed.
                strParams = new List<string>();
                strParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, strParams));
            }
            finally
            {
                // Runs on every path, including the early returns, so FINISHED is always logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISHED);

                // Dispose objects
                oDiag = null;
                oDBManager = null;
                oTools = null;
                oDsDummy = null;
                oDtGroups = null;
                oDsValueList = null;
                strParams = null;
            }
            // Reached only when the catch block ran; it returns Failed because the SUCCEEDED
            // assignment was never reached.
            return eReturnCode;
        }

        #endregion

        #region Process Task Rule

        /// <summary>
        /// Validates only INPUT_MAIN, with PROCESS_ID and TASK_ID. The result depends solely on
        /// ValidateInputDataTable, and any messages are moved to the baton in the finally block.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataProcessTaskRule(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            List<string> strParams = null;
            // Collects validation messages locally; the finally block copies them into
            // moBaton.Messages on success, failure and exception paths alike.
            List<CMessage> lstMessages = null;
            string strTableName = string.Empty;
            string strMandatoryFields = string.Empty;
            string strFields = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTED);

                // A null DataSet adds MISSINGINPUT straight to the baton and leaves the result
                // Failed.
                if (oDsInput != null)
                {
                    lstMessages = new List<CMessage>();
                    // An empty table set adds MISSINGINPUTTABLE but does not stop processing; the
                    // outcome is still decided by the ValidateInputDataTable call.
                    if (oDsInput.Tables.Count < 1) // 1. One for tasks
                    {
                        lstMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUTTABLE));
                    }

                    // Get tools
                    CTools oTools = new CTools(ref moBaton);
                    strTableName = "INPUT_MAIN";
                    strMandatoryFields = "PROCESS_ID,TASK_ID";
                    strFields = "PROCESS_ID,TASK_ID";
                    // The message list and the DataSet are both passed by ref, so messages raised
                    // during validation land in lstMessages.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.WBS, ref lstMessages, ref oDsInput, strTableName, strMandatoryFields, strFields, null))
                    {
                        eReturnCode = CEnumerator.ReturnCode.SUCCEEDED;
                    }

                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUT));
                }
            }
            catch (Exception ex)
            {
                strParams = new List<string>();
                strParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, strParams));
            }
            finally
            {
                // Messages are moved to the baton here, so they survive even when an exception was
                // caught above.
                if (lstMessages != null && lstMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISHED);

                // Dispose objects
                oDiag = null;
                lstMessages = null;
                strParams = null;
            }
            return eReturnCode;
        }

        #endregion



        #region Update rule
        /// <summary>
        /// Validates three tables: INPUT_MAIN, INPUT_RULE_UPDATE and TASK_RULE_CUSTOM_PROPERTY.
        /// Each result is stored before they are combined, so every table is checked and reports
        /// its messages even after an earlier one fails.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateTaskRule(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            List<string> strParams = null;
            List<CMessage> lstMessages = null;
            string strTableName = string.Empty;
            string strMandatoryFields = string.Empty;
            string strFields = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTED);

                if (oDsInput != null)
                {
                    lstMessages = new List<CMessage>();
                    // Fewer than two tables adds MISSINGINPUTTABLE, but validation continues, and
                    // the three table checks still decide the result.
                    if (oDsInput.Tables.Count < 2) // 1. One for task details
                    {
                        lstMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUTTABLE));
                    }

                    // Get tools
                    CTools oTools = new CTools(ref moBaton);

                    // INPUT_MAIN
                    strTableName = "INPUT_MAIN";
                    strMandatoryFields = "PROCESS_ID,TASK_ID";
                    strFields = "PROCESS_ID,TASK_ID";

                    // Stored instead of returned, so the later tables are still validated and
                    // their messages collected.
                    bool bValidInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.WBS, ref lstMessages, ref oDsInput, strTableName, strMandatoryFields, strFields, null);

                    // INPUT_RULE_UPDATE
                    strTableName = "INPUT_RULE_UPDATE";
                    // INPUT_RULE_UPDATE lists every rule column as mandatory, while the field list
                    // passed alongside holds only PROCESS_ID and RULE_ID.
                    strMandatoryFields = "PROCESS_ID,RULE_ID,RULE_DESCRIPTION,COMPLETION_PERCENTAGE,FORECAST_FINISH_DATE,PLAN_FINISH_DATE,ACT_FINISH_DATE,SL_NO,RULE_TEXT,WF_TEAM_ID,STAGE_NAME,STATUS_CODE,APP_STAT_CODE,INTR_STAT_CODE,USER_REV_NO,RULE_TYPE,RULE_TEXT_INTERNAL,SCHEDULE_CODE,EARNED_VALUE,PARENT_RULE_ID,PLANNED_VALUE,FORECASTED_VALUE,CUST_PLANNED_VALUE,REMARKS,LATE_FINISH_DATE,EARLY_FINISH_DATE";
                    strFields = "PROCESS_ID,RULE_ID";

                    bool bValidInputRuleUpdate = oTools.ValidateInputDataTable(CEnumerator.Modules.WBS, ref lstMessages, ref oDsInput, strTableName, strMandatoryFields, strFields, null);


                    // Cleared so the value from the rule table does not carry over into the custom
                    // property check.
                    strFields = string.Empty;

                    // TASK_RULE_CUSTOM_PROPERTY
                    strTableName = "TASK_RULE_CUSTOM_PROPERTY";
                    strMandatoryFields = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID";

                    // The DataTableCollection string indexer returns null for a missing name. So a
                    // missing or empty property table gets an empty field list, and a table with
                    // rows gets the four key columns.
                    if(oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                         strFields = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                    }
                    else
                    {
                        strFields = string.Empty;
                    }

                    bool bValidInputTemplateProperty = oTools.ValidateInputDataTable(CEnumerator.Modules.WBS, ref lstMessages, ref oDsInput, strTableName, strMandatoryFields, strFields, null);

                    // Check
                    if (bValidInputMain && bValidInputRuleUpdate && bValidInputTemplateProperty)
                    {
                        eReturnCode = CEnumerator.ReturnCode.SUCCEEDED;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUT));
                }
            }
            catch (Exception ex)
            {
                strParams = new List<string>();
                strParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, strParams));
            }
            finally
            {
                if (lstMessages != null && lstMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISHED);

                // Dispose objects
                oDiag = null;
                lstMessages = null;
                strParams = null;
            }
            return eReturnCode;
        }
        #endregion
        #region Get task data

        /// <summary>
        /// Returns the task correspondence rows from WBS query 28. There is no catch block, so a
        /// bad id or an empty result throws NucleusException to the caller, after FINISHED is
        /// logged.
        /// </summary>
        private DataSet GetTaskCorrespondenceDetails(int iTaskId, bool bAllowDirtyReads = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDs = null;
            List<string> strParamValues = null;
            string strQuery = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTED);

                // Ids of zero or below throw before any database work, including the 0 that a
                // failed int.TryParse produces.
                if (iTaskId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUT));
                }

                CDBManager oDb = new CDBManager(ref moBaton);

                strParamValues = new List<string>();
                strParamValues.Add(iTaskId.ToString());
                // The task id goes in through GetSQL's parameter list, so GetData receives a
                // finished query string.
                strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 28, strParamValues);
                oDs = oDb.GetData(strQuery, bAllowDirtyReads);

                // Only a null result or a result with no tables throws; a table with zero rows is
                // returned as is.
                if (oDs == null || oDs.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ApplicationData, CMsgManager.ERRORCODES.OPERATIONFAILED));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISHED);

                // Clear
                oDiag = null;
                strParamValues = null;
            }
            return oDs;
        }

        /// <summary>
        /// Same pattern as the correspondence reader, using WBS query 29, with the same id check
        /// and empty-result exception.
        /// </summary>
        private DataSet GetTaskHierarchy(int iTaskId, bool bAllowDirtyReads = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string strQuery = string.Empty;
            DataSet oDs = null;
            List<string> strParamValues = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTED);

                if (iTaskId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUT));
                }

                CDBManager oDb = new CDBManager(ref moBaton);

                strParamValues = new List<string>();
                strParamValues.Add(iTaskId.ToString());
                strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 29, strParamValues);
                oDs = oDb.GetData(strQuery, bAllowDirtyReads);

                if (oDs == null || oDs.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ApplicationData, CMsgManager.ERRORCODES.OPERATIONFAILED));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISHED);

                // Clear
                oDiag = null;
                strParamValues = null;
            }
            return oDs;
        }

        /// <summary>
        /// The public reader of this group. It uses WBS query 96 and throws NucleusException for an
        /// id below 1 or a result with no tables.
        /// </summary>
        public DataSet GetChildTaskList(int iTaskId, bool bAllowDirtyReads = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string strQuery = string.Empty;
            DataSet oDs = null;
            List<string> strParamValues = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTED);

                if (iTaskId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUT));
                }

                CDBManager oDb = new CDBManager(ref moBaton);

                strParamValues = new List<string>();
                strParamValues.Add(iTaskId.ToString());
                strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 96, strParamValues);
                oDs = oDb.GetData(strQuery, bAllowDirtyReads);

                if (oDs == null || oDs.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ApplicationData, CMsgManager.ERRORCODES.OPERATIONFAILED));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISHED);

                // Clear
                oDiag = null;
                strParamValues = null;
            }
            return oDs;
        }

        /// <summary>
        /// Returns related items for a task. A negative iTaskRevNo, which is the default, skips the
        /// revision check. A non-negative one is checked against WBS_DETAILS. If that revision has
        /// no row, query 24 is used with the revision; otherwise query 23 is used with an ordering
        /// fragment.
        /// </summary>
        private DataSet GetRelatedItemDetails(int iTaskId, int iTaskRevNo = -1, bool bAllowDirtyReads = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb = null;
            CTools oTools = null;
            DataSet oDsValueList = null;
            DataSet oDs = null;
            List<string> strParamValues = null;
            List<string> strQueries = null;
            int iEnableHierarchySequence = -1;
            string strQuery = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTED);

                if (iTaskId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUT));
                }

                oDb = new CDBManager(ref moBaton);
                strQueries = new List<string>();
                strParamValues = new List<string>();
                // Starts true, so when no revision is given the code goes straight to the
                // ordering-based query 23.
                bool bExists = true;

                // Check specific revision
                if (iTaskRevNo >= 0)
                {
                    CSQLManager.MakeParm(ref oDsValueList, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsValueList, "TASK_REVNO", CEnumerator.DBManager.DataTypes.INTEGER, iTaskRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // For example, task 5 with revision 2 and no matching WBS_DETAILS row sets
                    // bExists false, so query 24 is built with 5 and 2.
                    if (oDb.GetRowCount("WBS_DETAILS", "TASK_ID", oDsValueList) == 0)
                    {
                        bExists = false;
                    }
                }

                oTools = new CTools(ref moBaton);

                // get related tasks
                if (bExists)
                {
                    // Check ordering
                    oDb.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iEnableHierarchySequence, null);
                    strParamValues = new List<string>();
                    // The text "WD." is the single parameter given to the ordering fragment query,
                    // whichever fragment is chosen.
                    strParamValues.Add("WD.");
                   // Any value not listed, including the initial -1 if GetFieldValue leaves it
                   // unchanged, falls to the default case and uses query 356, the same as
                   // AS_WBS_NO.
                   switch (iEnableHierarchySequence)
                    {
                        case (int)CEnumerator.Wrench.WBSLevelDisplayStyle.AS_WBS_NO:
                            strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 356, strParamValues); // WBS level
                            break;
                        case (int)CEnumerator.Wrench.WBSLevelDisplayStyle.AS_SEQUENCE_NO:
                            strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 357, strParamValues); // Sequence No
                            break;
                        default:
                            strQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 356, strParamValues); // WBS level
                            break;
                    }

                    strParamValues = new List<string>();
                    strParamValues.Add(iTaskId.ToString());
                    // The fragment is embedded as the second parameter of query 23, with each
                    // single quote replaced by the marker text first. The revision number is not
                    // passed to query 23.
                    strParamValues.Add(strQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                    // The third parameter is the DESCRIPTION column name for the current language,
                    // as returned by CTools.
                    strParamValues.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    strQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 23, strParamValues));
                }
                else
                {
                    // strParamValues is still the empty list created above, so query 24 receives
                    // the task id, the revision and the language-specific description column, in
                    // that order.
                    strParamValues.Add(iTaskId.ToString());
                    strParamValues.Add(iTaskRevNo.ToString());
                    strParamValues.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    strQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 24, strParamValues));
                }

                // The list holds exactly one query, either 23 or 24; GetData runs it with the
                // caller's dirty-read choice.
                oDs = oDb.GetData(strQueries, bAllowDirtyReads);

                if (oDs == null || oDs.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ApplicationData, CMsgManager.ERRORCODES.OPERATIONFAILED));
                }

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISHED);

                // Clear
                oDiag = null;
                oDb = null;
                strQueries = null;
                strParamValues = null;
                oDsValueList = null;
            }
            return oDs;
        }

        /// <summary>
        /// Gathers timeline data for a task by running three queries in one GetData call: 30, a
        /// filtered version of 4, and 31, in that order. It has no dirty-read argument and always
        /// passes false.
        /// </summary>
        private DataSet GetTimeLineDetails(int iTaskId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // This empty DataSet is replaced by GetData's result, so a null result still reaches
            // the check below and throws.
            DataSet oDs = new DataSet();
            List<string> strParamValues = null;
            List<string> strQueries = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTED);

                if (iTaskId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WBS, CMsgManager.ERRORCODES.MISSINGINPUT));
                }

                CDBManager oDb = new CDBManager(ref moBaton);
                
                strQueries = new List<string>();

                // Get workload and baseline details
                strParamValues = new List<string>();
                strParamValues.Add(iTaskId.ToString());
                strQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 30, strParamValues));

                // Get workload and baseline summary
                strParamValues = new List<string>();
                strParamValues.Add(iTaskId.ToString());
                // FilterFields narrows task query 4 to the date and contribution columns.
                // CONTRIBUTION_TO_PROJECT is selected twice, the second time under the alias
                // TOTAL_BUDGETED_DURATION.
                strQueries.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 4, strParamValues), "TASK_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACT_START_DATE, ACT_FINISH_DATE, CONTRIBUTION_TO_PROJECT, CONTRIBUTION_TO_PROJECT AS TOTAL_BUDGETED_DURATION"));

                // Get planning phase details
                strParamValues = new List<string>();
                strParamValues.Add(iTaskId.ToString());
                strQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 31, strParamValues));

                // Get data
                oDs = oDb.GetData(strQueries, false);

                // Only a null result or one with no tables throws; tables with no rows are
                // returned unchanged.
                if (oDs == null || oDs.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ApplicationData, CMsgManager.ERRORCODES.OPERATIONFAILED));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISHED);

                // Clear
                oDiag = null;
                strQueries = null;
                strParamValues = null;
            }
            return oDs;
        }
        #endregion
    }
}
