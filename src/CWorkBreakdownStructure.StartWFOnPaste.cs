/*
 * Decides whether tasks may be pasted under a parent WBS task, restarts the source task's workflow
 * on a pasted copy, checks for a transmittal on a task, decides whether a task may take a child
 * task, and builds the input schema for removing task rules. Every method shares the moBaton
 * instance state: it is passed to each database, workflow and tool helper, and failure texts are
 * added to its Messages list. All five methods bracket their work with diagnostic Start and End
 * calls, and the End call sits in a finally block. ValidateParentTaskProperties and StartWFOnPaste
 * catch exceptions and report them as message 1 with the exception text. The other three methods
 * have no catch, so their exceptions reach the caller.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.ShortMessage;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Modules;
using static Wrench_Shared.CEnumerator.ReturnCode;
using static Wrench_Shared.CEnumerator.Workflow;

#endregion

namespace PelvaNix
{
    /// <summary>
    /// Provides methods to operate on WBS hierarchy.
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        #region Private Methods

        /// <summary>
        /// Validates the properties of parent task
        /// </summary>
        /// <param name="oDsInput">Dataset containing input forms data</param>
        /// <returns>
        /// Returns SUCCESS/FAILED if validation succeeded/failed.
        /// Returns FAILED if validation encountered any error.
        /// </returns>
        private CEnumerator.ReturnCode ValidateParentTaskProperties(ref DataSet oDsInput)
        {
            // The diagnostics Start call is made inside the try and the End call in the finally,
            // so every exit path records the end, early returns included.
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr;
            // eReturnCode starts as FAILED. Early returns and the catch path therefore report
            // failure without setting it, and only the final check can turn it into SUCCESS.
            CEnumerator.ReturnCode eReturnCode = FAILED;
            List<string> oLsSQLParam = null;
            List<string> oLsErr = null;
            DataSet oDsData = null;
            DataSet oDsDBParam = null;
            // None of the rule checks returns early. Each failing rule adds its own message and
            // clears this flag, so the caller receives every reason at once and not just the
            // first.
            bool bCanPaste = true;
            int iValue = 0;
            int iIsSummary = 0;
            int iIsDocumentTask = 0;
            int iWFTeamId = 0;
            int iTaskId = 0;

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A null dataset, a dataset with no tables, or an empty primary table is rejected
                // with message 2 before any database work.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[CParameter.DST_PRIMARY].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 2), type: CEnumerator.MessageType.Failure);
                    return eReturnCode;
                }
                // TryParse leaves iTaskId at 0 for a missing, empty or non-numeric PARENT_ID. The
                // next check therefore treats "abc", "" and "0" alike and rejects them with
                // message 2.
                int.TryParse(oDsInput.Tables[CParameter.DST_PRIMARY].Rows[0]["PARENT_ID"].ToString(), out iTaskId);
                if (iTaskId == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 2), type: CEnumerator.MessageType.Failure);
                    return eReturnCode;
                }
                // This one-item list carries the parent id both as the argument of query 4 and as
                // the argument of messages 49, 159 and 160, so those messages receive the id.
                oLsSQLParam = new List<string>();
                oLsSQLParam.Add(iTaskId.ToString());
                oDsData = new DataSet();
                oDBMgr = new CDBManager(ref moBaton);
                // FilterFields narrows the columns of query 4 to the listed fields. Only
                // IS_SUMMARY, IS_DOCUMENTTASK, the four document numbers, SYSTEM_ID, PART_GENO_KEY
                // and WF_TEAM_ID are read below.
                oDsData = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(WbsManagement, 4, oLsSQLParam),
                                                                     "GENO_KEY,FORECAST_START_DATE,FORECAST_FINISH_DATE,ACT_START_DATE,INTR_START_DATE," +
                                                                     "INTR_FINISH_DATE,PLAN_START_DATE,PLAN_FINISH_DATE,CONTRIBUTION_TO_PROJECT,SHEET_NO,DOC_NO," +
                                                                     "CLIENT_DOC_NO,VENDOR_DOC_NO,SYSTEM_ID,AREACODE_ID,IS_DOCUMENTTASK,PART_GENO_KEY," +
                                                                     "WF_TEAM_ID,IS_SUMMARY"), false);
                // No row means the parent task was not found. The method reports message 49 with
                // the id and stops before any rule check.
                if (oDsData == null || oDsData.Tables.Count < 1 || oDsData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 49, oLsSQLParam), type: CEnumerator.MessageType.Failure);
                    return eReturnCode;
                }

                // An empty IS_SUMMARY skips this rule, so the paste is allowed. A value of "0"
                // blocks with message 334, and so does a non-numeric value, because TryParse turns
                // it into 0. For example, "1" passes, "" passes and "0" blocks.
                if (oDsData.Tables[0].Rows[0]["IS_SUMMARY"].ToString().Length > 0)
                {
                    int.TryParse(oDsData.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                    if (iIsSummary == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 334), type: CEnumerator.MessageType.Failure);
                        bCanPaste = false;
                    }
                }
                // Only a value of exactly 1 blocks the paste. An empty value, 0 or any other
                // number lets it through.
                if (oDsData.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString().Length > 0)
                {
                    int.TryParse(oDsData.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString(), out iIsDocumentTask);
                    if (iIsDocumentTask == 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 58), type: CEnumerator.MessageType.Failure);
                        bCanPaste = false;
                    }
                }
                // Any non-empty DOC_NO, SHEET_NO, CLIENT_DOC_NO or VENDOR_DOC_NO blocks the paste,
                // and each of the four has its own message.
                if (oDsData.Tables[0].Rows[0]["DOC_NO"].ToString().Length > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 204), type: CEnumerator.MessageType.Failure);
                    bCanPaste = false;
                }
                if (oDsData.Tables[0].Rows[0]["SHEET_NO"].ToString().Length > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 205), type: CEnumerator.MessageType.Failure);
                    bCanPaste = false;
                }
                if (oDsData.Tables[0].Rows[0]["CLIENT_DOC_NO"].ToString().Length > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 206), type: CEnumerator.MessageType.Failure);
                    bCanPaste = false;
                }
                if (oDsData.Tables[0].Rows[0]["VENDOR_DOC_NO"].ToString().Length > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 209), type: CEnumerator.MessageType.Failure);
                    bCanPaste = false;
                }

                // System ID
                if (oDsData.Tables[0].Rows[0]["SYSTEM_ID"].ToString().Length > 0 && oDsInput.Tables[CParameter.DST_PRIMARY].Rows[0]["SYSTEM_ID"].ToString().Length > 0 &&
                    !oDsData.Tables[0].Rows[0]["SYSTEM_ID"].ToString().Equals(oDsInput.Tables[CParameter.DST_PRIMARY].Rows[0]["SYSTEM_ID"].ToString()))
                {
                    // A mismatch counts only when both the parent and the input have a SYSTEM_ID.
                    // An empty value on either side passes. The values are compared as strings, so
                    // "5" and "05" count as different.
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 159, oLsSQLParam), type: CEnumerator.MessageType.Failure);
                    bCanPaste = false;
                }

                // Part GENO KEY
                if (oDsData.Tables[0].Rows[0]["PART_GENO_KEY"].ToString().Length > 0 && oDsInput.Tables[CParameter.DST_PRIMARY].Rows[0]["PART_GENO_KEY"].ToString().Length > 0 &&
                    !oDsData.Tables[0].Rows[0]["PART_GENO_KEY"].ToString().Equals(oDsInput.Tables[CParameter.DST_PRIMARY].Rows[0]["PART_GENO_KEY"].ToString()))
                {
                    // PART_GENO_KEY follows the same rule as SYSTEM_ID. Both sides must be
                    // non-empty and differ as strings before message 160 is raised.
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 160, oLsSQLParam), type: CEnumerator.MessageType.Failure);
                    bCanPaste = false;
                }

                // Validate workflow
                if (oDsData.Tables[0].Rows[0]["WF_TEAM_ID"].ToString().Length > 0)
                {
                    // Only a positive WF_TEAM_ID blocks the paste. An empty, zero, negative or
                    // non-numeric value lets it through.
                    int.TryParse(oDsData.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iWFTeamId);
                    if (iWFTeamId > 0) // Task has workflow
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 57), type: CEnumerator.MessageType.Failure);
                        bCanPaste = false;
                    }
                }

                // Validate remote references
                oDsDBParam = null;
                // oDsDBParam is cleared before each group of MakeParm calls, so a condition from
                // one row count does not carry over into the next. Calls made on the same set, as
                // in the UnknownLink check below, put both conditions into one parameter set.
                CSQLManager.MakeParm(ref oDsDBParam, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Any rule set tied to the parent task blocks the paste with message 177.
                if (oDBMgr.GetRowCount(CParameter.TBL_WBS_TASK_RULE_SET, "RULE_SET_ID", oDsDBParam) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 177), type: CEnumerator.MessageType.Failure);
                    bCanPaste = false;
                }
                oDsDBParam = null;
                CSQLManager.MakeParm(ref oDsDBParam, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDsDBParam, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.RepObject.UnknownLink).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Any object linked to the task with the UnknownLink link type blocks the paste
                // with message 59.
                if (oDBMgr.GetRowCount(CParameter.TBL_WBS_OBJECTS, "OBJECT_ID", oDsDBParam) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 59), type: CEnumerator.MessageType.Failure);
                    bCanPaste = false;
                }

                // Reaching this point means no exception occurred. The result becomes SUCCESS only
                // when no rule cleared bCanPaste.
                if (bCanPaste)
                    eReturnCode = SUCCESS;
            }
            catch (Exception exc)
            {
                // The exception text becomes the argument of message 1, and eReturnCode is still
                // FAILED at this point.
                oLsErr = new List<string>();
                oLsErr.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 1, oLsErr), type: CEnumerator.MessageType.Failure);
            }
            finally
            {
                // The finally block runs on the early returns as well. It ends the diagnostics and
                // drops the local references.
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDia = null;
                oDBMgr = null;
                oLsSQLParam = null;
                oLsErr = null;
                oDsData = null;
                oDsDBParam = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Starts workflow on paste
        /// </summary>
        /// <param name="iTaskId">Value of TASK ID</param>
        /// <param name="iNewTaskId">Value of NEW TASK ID</param>
        /// <returns>There are two valid values:
        /// <para>1: Success</para>
        /// <para>-1: Failure</para></returns>
        private CEnumerator.ReturnCode StartWFOnPaste(int iTaskId, int iNewTaskId)
        {
            // Restarts, on the copied task iNewTaskId, the workflow that is running on the source
            // task iTaskId. It copies the stages, reviewers and CC users of that run into the
            // assign input of CWorkflow.
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr;
            CWorkflow oWorkFlow;
            CEnumerator.ReturnCode eReturnCode = FAILED;
            DataSet oDsData = null;
            DataSet oDsInput = null;
            DataRow oDr;
            DataRow[] oDrAry;
            List<string> oLsSQL = null;
            List<string> oLsSQLParam = null;
            List<string> oLsErr = null;
            int iRun = -1;
            int iWFTeamId = -1;
            int iStgApp = 0;
            // If no stage with STATUS=0 is found, iStg stays at -1 and iStgApp at 0. The resource
            // selects for an established workflow then filter on STAGE_ID=-1.
            int iStg = -1;
            List<ShortMessage> oLsShortMsg = new List<ShortMessage>();
            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBMgr = new CDBManager(ref moBaton);
                oLsSQL = new List<string>();
                // Query 41 looks up the workflow on the source task using the task object-type
                // code and the id. RUN_ID and WF_TEAM_ID are read from its first row only.
                oLsSQL.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, Workflow));
                oLsSQL.Add(iTaskId.ToString());

                oDsData = oDBMgr.GetData(CSQLManager.GetSQL(Workflow, 41, oLsSQL), false);
                // When the source task has no workflow row, nothing is assigned and oDsInput stays
                // null. The check after the try then turns FAILED into SUCCESS, so a paste without
                // a workflow is not an error.
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    // Clone the workflow as "In-Progress"
                    int.TryParse(oDsData.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRun);
                    int.TryParse(oDsData.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iWFTeamId);
                    oLsSQL = new List<string>();
                    oLsSQLParam = new List<string>();
                    oLsSQLParam.Add(iRun.ToString());
                    // Three filtered queries on the run are sent in one GetData call. The code
                    // reads the results as Tables[0] for the stages, Tables[1] for the reviewers
                    // and Tables[2] for the CC users, in the order they are added.
                    oLsSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Workflow, 48, oLsSQLParam), "STAGE_ID, APPROVAL_OF_STAGE, STAGE_TYPE, STATUS"));
                    oLsSQLParam = new List<string>();
                    oLsSQLParam.Add(iRun.ToString());
                    oLsSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Workflow, 38, oLsSQLParam), "STAGE_ID,LOGIN_NAME,SEQUENCE,PLAN_DATE,LOCK_SEQUENCE"));
                    oLsSQLParam = new List<string>();
                    oLsSQLParam.Add(iRun.ToString());
                    oLsSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Workflow, 39, oLsSQLParam), "STAGE_ID,LOGIN_NAME"));
                    oDsData = oDBMgr.GetData(oLsSQL, false);
                    // At least one stage row is needed. Without one, oDsInput stays null and the
                    // method again ends in SUCCESS without starting a workflow.
                    if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                    {
                        oWorkFlow = new CWorkflow(ref moBaton);
                        // GetInputSchema fills oDsInput with the RUN_ASSIGN input tables. Any
                        // result other than SUCCESS is returned at once, and the finally block
                        // still runs.
                        eReturnCode = oWorkFlow.GetInputSchema(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref oDsInput);
                        if (eReturnCode != SUCCESS)
                        {
                            return eReturnCode;
                        }
                        // The assign schema may lack ROUTING_COMMENTS_ID. The column is added so
                        // that the assignment of the routing comment id further down does not
                        // throw.
                        if (!oDsInput.Tables[CParameter.DST_PRIMARY].Columns.Contains("ROUTING_COMMENTS_ID"))
                        {
                            oDsInput.Tables[CParameter.DST_PRIMARY].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                        }
                        // A single primary row is built with PROCESS_ID 1. Every resource row
                        // below also uses PROCESS_ID 1, which ties the resources to this
                        // assignment.
                        oDr = oDsInput.Tables[CParameter.DST_PRIMARY].NewRow();
                        oDr["PROCESS_ID"] = 1;
                        oDr["WF_ID"] = iWFTeamId;
                        oDr["OBJECT_ID"] = iNewTaskId;
                        oDr["OBJECT_TYPE"] = (int)CEnumerator.Objects.Task;
                        // For team 1, the first stage with STATUS=0 is the one copied. Its
                        // approval flag is taken, and only its reviewers and CC users are copied,
                        // renumbered as stage 1. For example, with stage 3 at STATUS 1 and stage 4
                        // at STATUS 0, iStg becomes 4 and the people of stage 4 are copied. Every
                        // other team gets approval 0 and all stages copied with their own
                        // STAGE_ID.
                        if (iWFTeamId == 1) // Established WF
                        {
                            // When several stages have STATUS=0, only the first row returned by
                            // Select is used.
                            oDrAry = oDsData.Tables[0].Select("STATUS=0");
                            if (oDrAry.Length != 0)
                            {
                                int.TryParse(oDrAry[0]["APPROVAL_OF_STAGE"].ToString(), out iStgApp);
                                int.TryParse(oDrAry[0]["STAGE_ID"].ToString(), out iStg);
                            }
                            oDr["APPROVAL_OF_STAGE"] = iStgApp;
                        }
                        else
                        {
                            oDr["APPROVAL_OF_STAGE"] = 0;
                        }
                        // These three routing texts and the WorkflowStarted category are fixed,
                        // whatever the source run's own comments were.
                        oDr["TASK_FOR_NEXT_STAGE"] = "For your action.";
                        oDr["TASK_FOR_NEXT_STAGE_CC_USER"] = "For your information.";
                        oDr["ROUTING_COMMENTS"] = "Workflow started.";
                        oDr["ROUTING_COMMENTS_ID"] = (int)CEnumerator.ContentCategory.WorkflowStarted;
                        oDsInput.Tables[CParameter.DST_PRIMARY].Rows.Add(oDr);
                        if (iWFTeamId == 1) // Established WF
                        {
                            // The filter string is built from the integer stage id, for example
                            // "STAGE_ID=4".
                            oDrAry = oDsData.Tables[1].Select("STAGE_ID=" + iStg.ToString());
                            if (oDrAry.Length != 0)
                            {
                                for (int i = 0; i < oDrAry.Length; i++)
                                {
                                    oDr = oDsInput.Tables[CParameter.DST_RESOURCES].NewRow();
                                    oDr["PROCESS_ID"] = 1;
                                    // STAGE_ID is forced to 1 because the new run starts with only
                                    // the one copied stage.
                                    oDr["STAGE_ID"] = 1;
                                    oDr["LOGIN_NAME"] = oDrAry[i]["LOGIN_NAME"];
                                    oDr["RESOURCE_TYPE"] = CEnumerator.Workflow.ResourceType.IndividuallyAssignedResource;
                                    oDr["SEQUENCE"] = oDrAry[i]["SEQUENCE"];
                                    oDr["PLAN_DATE"] = oDrAry[i]["PLAN_DATE"];
                                    oDr["LOCK_SEQUENCE"] = oDrAry[i]["LOCK_SEQUENCE"];
                                    oDsInput.Tables[CParameter.DST_RESOURCES].Rows.Add(oDr);
                                }
                            }
                            // CC users of the same selected stage are added as CC resources.
                            // Unlike reviewers, they carry no sequence, plan date or lock
                            // sequence.
                            oDrAry = oDsData.Tables[2].Select("STAGE_ID=" + iStg.ToString());
                            if (oDrAry.Length != 0)
                            {
                                for (int i = 0; i < oDrAry.Length; i++)
                                {
                                    oDr = oDsInput.Tables[CParameter.DST_RESOURCES].NewRow();
                                    oDr["PROCESS_ID"] = 1;
                                    oDr["STAGE_ID"] = 1;
                                    oDr["LOGIN_NAME"] = oDrAry[i]["LOGIN_NAME"];
                                    oDr["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.ResourceType.CC;
                                    oDsInput.Tables[CParameter.DST_RESOURCES].Rows.Add(oDr);
                                }
                            }
                        }
                        else
                        {
                            // For any team other than 1, every reviewer row of the source run is
                            // copied with its original stage, sequence, plan date and lock
                            // sequence.
                            if ((oDsData.Tables[1] != null) && (oDsData.Tables[1].Rows.Count > 0))
                            {
                                for (int i = 0; i < oDsData.Tables[1].Rows.Count; i++)
                                {
                                    oDr = oDsInput.Tables[CParameter.DST_RESOURCES].NewRow();
                                    oDr["PROCESS_ID"] = 1;
                                    oDr["STAGE_ID"] = oDsData.Tables[1].Rows[i]["STAGE_ID"];
                                    oDr["LOGIN_NAME"] = oDsData.Tables[1].Rows[i]["LOGIN_NAME"];
                                    oDr["RESOURCE_TYPE"] = CEnumerator.Workflow.ResourceType.IndividuallyAssignedResource;
                                    oDr["SEQUENCE"] = oDsData.Tables[1].Rows[i]["SEQUENCE"];
                                    oDr["PLAN_DATE"] = oDsData.Tables[1].Rows[i]["PLAN_DATE"];
                                    oDr["LOCK_SEQUENCE"] = oDsData.Tables[1].Rows[i]["LOCK_SEQUENCE"];
                                    oDsInput.Tables[CParameter.DST_RESOURCES].Rows.Add(oDr);
                                }
                            }
                            // Every CC user of every stage is copied with its original STAGE_ID.
                            if ((oDsData.Tables[2] != null) && (oDsData.Tables[2].Rows.Count > 0))
                            {
                                for (int i = 0; i < oDsData.Tables[2].Rows.Count; i++)
                                {
                                    oDr = oDsInput.Tables[CParameter.DST_RESOURCES].NewRow();
                                    oDr["PROCESS_ID"] = 1;
                                    oDr["STAGE_ID"] = oDsData.Tables[2].Rows[i]["STAGE_ID"];
                                    oDr["LOGIN_NAME"] = oDsData.Tables[2].Rows[i]["LOGIN_NAME"];
                                    oDr["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.ResourceType.CC;
                                    oDsInput.Tables[CParameter.DST_RESOURCES].Rows.Add(oDr);
                                }
                            }
                        }
                        eReturnCode = CEnumerator.ReturnCode.FAILED;
                        // WFOperations runs the assignment on the new task. Its return code
                        // replaces the FAILED value set just above, and oLsShortMsg collects any
                        // short messages it produces.
                        eReturnCode = oWorkFlow.WFOperations(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref oDsInput, oLsShortMsg);
                    }
                }
                if (oLsShortMsg != null && oLsShortMsg.Count > 0)
                {
                    new CShortMessage(ref moBaton);
                }
                // A warning of WFOperations comes after the run is committed (mail, percentage).
                if (oDsInput == null || eReturnCode == RETURN_WARNING)
                    eReturnCode = SUCCESS;
            }
            catch (Exception exc)
            {
                // The exception text becomes the argument of message 1, and the method returns the
                // last value of eReturnCode.
                oLsErr = new List<string>();
                oLsErr.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(WbsManagement, 1, oLsErr), type: CEnumerator.MessageType.Failure);
            }
            finally
            {
                // The finally block runs on the early return after GetInputSchema as well as on
                // normal and exception exits.
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDia = null;
                oDsData = null;
                oDr = null;
                oDrAry = null;
                oLsSQL = null;
                oLsSQLParam = null;
                oLsErr = null;
                oDBMgr = null;
                oWorkFlow = null;
                oLsShortMsg = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Validates if document transmittal task exists
        /// </summary>
        /// <param name="iTaskId">Value of TASK_ID</param>
        /// <returns>There are two valid values:
        /// <para>True: Yes, transmittal task exists</para>
        /// <para>False: No, transmittal task does not exist</para>
        /// </returns>
        private bool IsTransmittalExists(int iTaskId)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            DataSet oDsData;
            bool bVal = false;
            List<string> oLsSQL = null;

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CDBManager oDBMgr = new CDBManager(ref moBaton);
                oLsSQL = new List<string>();
                oLsSQL.Add(iTaskId.ToString());
                // Query 97 counts transmittal records for the task and returns the count in a CNT
                // column.
                oDsData = oDBMgr.GetData(CSQLManager.GetSQL(WbsManagement, 97, oLsSQL), false);

                // An empty result gives false, and only a count above zero gives true. int.Parse
                // is used, so a non-numeric CNT throws, and with no catch the exception reaches
                // the caller after the finally block.
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0 && int.Parse(oDsData.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                {
                    bVal = true;
                }
            }
            finally
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDia = null;
                oLsSQL = null;
            }
            return bVal;
        }

        /// <summary>
        /// Can add a child task under input WBS task
        /// </summary>
        /// <param name="iTaskId">Value of TASK ID</param>
        /// <returns>There are two valid values:
        /// <para>True: Yes, child task can be added</para>
        /// <para>False: No, child task cannot be added</para>
        /// </returns>
        private bool CanAddChildTask(int iTaskId)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr;
            CWorkflow oWorkflow;
            DataSet oDsData, oDsDBParam;
            bool bVal = false;
            List<string> oLsSQLParam = null;

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBMgr = new CDBManager(ref moBaton);
                oLsSQLParam = new List<string>();
                oLsSQLParam.Add(iTaskId.ToString());

                // This is the same task query 4 used for paste validation, narrowed to the two
                // flags this method reads.
                oDsData = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(WbsManagement, 4, oLsSQLParam), "IS_DOCUMENTTASK, IS_SUMMARY"), false);

                // When the task is not found, the method returns false.
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    // A document task never takes a child. int.Parse throws on an empty flag,
                    // unlike paste validation, which skips empty flags.
                    if (int.Parse(oDsData.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString()) == 1)
                    {
                        return bVal;
                    }
                    // A summary task skips the remaining checks and is allowed. A non-summary task
                    // is allowed only if it has no workflow, no UnknownLink objects and no task
                    // rules. For example, a leaf task with one task rule returns false.
                    if (int.Parse(oDsData.Tables[0].Rows[0]["IS_SUMMARY"].ToString()) == 0)
                    {
                        oWorkflow = new CWorkflow(ref moBaton);
                        // A positive result from GetObjectWF means a workflow is attached to the
                        // task, which rules out adding a child.
                        if (oWorkflow.GetObjectWF(CEnumerator.Objects.Task, iTaskId, true) > 0)
                        {
                            return bVal;
                        }
                        oDsDBParam = null;
                        CSQLManager.MakeParm(ref oDsDBParam, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsDBParam, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.RepObject.UnknownLink).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // Objects linked with the UnknownLink type block a child, as they block a
                        // paste in ValidateParentTaskProperties.
                        if (oDBMgr.GetRowCount(CParameter.TBL_WBS_OBJECTS, "OBJECT_ID", oDsDBParam) > 0)
                        {
                            return bVal;
                        }
                        oDsDBParam = null;
                        CSQLManager.MakeParm(ref oDsDBParam, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // This check counts rows in the task rules table, whereas paste validation
                        // counts rule sets.
                        if (oDBMgr.GetRowCount(CParameter.TBL_WBS_TASK_RULES, "TASK_ID", oDsDBParam) > 0)
                        {
                            return bVal;
                        }
                    }
                    // This line is reached for a summary task, or for a non-summary task that
                    // passed every check.
                    bVal = true;
                }
            }
            finally
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDia = null;
                oDBMgr = null;
                oLsSQLParam = null;
            }
            return bVal;
        }

        /// <summary>
        /// Gets the DataSet schema of rule removal as per the Task Rule API
        /// </summary>
        /// <returns>System.Data.DataSet</returns>
        private DataSet GetSchemaRemoveTaskRule()
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            // The method returns an empty three-table dataset with no rows. The primary table
            // holds PROCESS_ID and TASK_ID, one table lists RULE_SET_ID values to remove, and
            // another lists RULE_ID values to remove. In every table PROCESS_ID is what links
            // detail rows to the primary row.
            DataSet oDs = new DataSet();
            DataTable oDt = null;
            CTools oTool = null;

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oTool = new CTools(ref moBaton);
                oDt = new DataTable();
                oDt.TableName = CParameter.DST_PRIMARY;
                oTool.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, true, true);
                oTool.AddInputDataColumn(ref oDt, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oDs.Tables.Add(oDt);
                oDt = new DataTable();
                oDt.TableName = CParameter.DST_RULESET_REMOVE;
                oTool.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oTool.AddInputDataColumn(ref oDt, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oDs.Tables.Add(oDt);
                oDt = new DataTable();
                oDt.TableName = CParameter.DST_RULEDTL_REMOVE;
                oTool.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oTool.AddInputDataColumn(ref oDt, "RULE_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oDs.Tables.Add(oDt);
                // PROCESS_ID is the primary key of the primary table, so adding a second primary
                // row with the same PROCESS_ID throws a ConstraintException.
                oDs.Tables[CParameter.DST_PRIMARY].PrimaryKey = new DataColumn[]{oDs.Tables[CParameter.DST_PRIMARY].Columns["PROCESS_ID"]};
            }
            finally
            {
                // There is no catch block, so an error from CTools reaches the caller after the
                // diagnostics end.
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDia = null;
                oDt = null;
            }
            return oDs;
        }

        #endregion
    }
}
