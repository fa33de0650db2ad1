/*
 * Starts workflows for the tasks returned by a task-scheduling query for one input task, then
 * queues each task for scheduled processing. The caller's DataSet must carry an INPUT_MAIN row
 * with a positive TASK_ID and a PROCESS_DETAILS table, which collects one Warning entry per task
 * that could not be started. For each non-summary task in NotStarted status, the method does one
 * of two things. If the task has a team template, it verifies any pending run, gathers stage
 * resources and submits a RUN_ASSIGN through CWorkflow. Otherwise it falls back to
 * StartRelatedItemWorkFlow. Problems on one task are recorded and the loop continues, while an
 * exception ends the loop and is turned into an error message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns Error when input validation or the task-details query fails, and otherwise the
        /// last status a row assigned. Per-row problems are written to oDsInput's PROCESS_DETAILS
        /// table rather than stopping the loop.
        /// </summary>
        private CEnumerator.ReturnCode StartExistingWorkflow(ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CWorkflow oWFBizLogic;
            CTools oTools = new CTools(ref moBaton);
            // Stays Error unless some row sets it. A successful RUN_ASSIGN sets it to Success, and
            // each per-row problem sets it to Warning.
            CEnumerator.ReturnCode nReturnStatus = CEnumerator.ReturnCode.Error;
            CEnumerator.ReturnCode nGetWorkflowTempleteByKeyReturnSatus = CEnumerator.ReturnCode.Error;

            // Drives the commit or rollback choice in the finally block. The DB call is made only
            // while this equals Success.
            CEnumerator.ReturnCode nTransStatus = CEnumerator.ReturnCode.NoRecords;
            List<string> arrParms = null;
            List<string> arrParmValues = null;
            List<string> arrParameters = null;
            DataSet oDsTaskDetails = null;
            DataSet oDsCurrDir = null;
            DataSet oDsResultSet = null;
            DataSet oDsInputWFResources = null;
            DataSet oDsInputWFVerify = null;
            DataSet oDsInputWFFirstStageRes = null;
            DataSet dsLookup;
            DataRow[] oDrTeams = null;
            DataRow oDrNewRow = null;
            // The -1 values mark "not read yet". Note that int.TryParse writes 0 into its out
            // argument when parsing fails, so after a failed parse these hold 0, not -1.
            int nTaskID = -1;
            int nWFTemplateID = -1;
            int nWBSID = -1;
            int nOrderID = -1;
            int nSystemID = -1;
            int nAreaCodeID = -1;
            int nTaskStatus = -1;
            bool bMailSend = false;
            int nIsSummary = -1;
            int nUserID = 0;
            int nStageID = -1;
            int nInputTaskID = -1;
            int nEnforceSequentialAssignmentReview = -1;
            string sRoutingComment = string.Empty;
            string sTaskName = string.Empty;
            string sUserName = string.Empty;
            string sCCUser = string.Empty;
            string sHistComments = string.Empty;
            string sErrParam2 = string.Empty;
            // When true, the verify and RUN_ASSIGN input rows get their SKIP_*_SECURITY column set
            // to 1. Otherwise that column is left null.
            var MultipleManual = false;
            CUtility oUtility = new CUtility(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Short-circuit order matters: each test guards the next one's indexing. Example:
                // TASK_ID "abc" or "0" fails the TryParse or the < 1 check, and the method returns
                // Error before any database work.
                if (oDsInput is null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nInputTaskID) || nInputTaskID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return CEnumerator.ReturnCode.Error;
                }

                oWFBizLogic = new CWorkflow(ref moBaton);
                // The structural checks above run first, so ValidateStartExistingWorkflow can
                // assume INPUT_MAIN has a row with a valid TASK_ID.
                if (ValidateStartExistingWorkflow(oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    return CEnumerator.ReturnCode.Error;
                }

                arrParms = new List<string>();
                arrParmValues = new List<string>();
                arrParmValues.Add(nInputTaskID.ToString());
                // GetSQL builds the statement for the given module and SQL code, filling in the
                // parameter values. The resulting single-statement list is passed to GetData.
                arrParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Task.SQLCodes.GetTaskDetailsForTaskScheduling, arrParmValues));
                oDsTaskDetails = new DataSet();
                oDsTaskDetails = oDBManager.GetData(arrParms, false);
                // A null result or a DataSet with no tables stops the whole method with Error. A
                // table with zero rows passes this check and simply makes the loop below run zero
                // times.
                if (oDsTaskDetails is null || oDsTaskDetails.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Community, (int)CEnumerator.Community.ErrorCodes.CommunityPartnershipErrors, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return CEnumerator.ReturnCode.Error;
                }
                // Select() with no filter returns every row of the first table, so every task the
                // query returned is visited.
                oDrTeams = oDsTaskDetails.Tables[0].Select();
                for (int nCounter = 0; nCounter <= oDrTeams.Length - 1; nCounter++)
                {
                    // If IS_SUMMARY is not a valid integer, TryParse yields 0, so such a row is
                    // treated as non-summary and processed. Summary rows skip the workflow logic
                    // but are still queued for scheduling at the end of the loop body.
                    int.TryParse(oDrTeams[nCounter]["IS_SUMMARY"].ToString(), out nIsSummary);
                    if (nIsSummary == 0)
                    {
                        // Reset for every row, so a mail-log entry is written only for the row
                        // whose own RUN_ASSIGN succeeded.
                        bMailSend = false;
                        int.TryParse(oDrTeams[nCounter]["TASK_ID"].ToString(), out nTaskID);
                        int.TryParse(oDrTeams[nCounter]["WF_TEAM_ID"].ToString(), out nWFTemplateID);
                        int.TryParse(oDrTeams[nCounter]["WBS_ID"].ToString(), out nWBSID);
                        int.TryParse(oDrTeams[nCounter]["ORDER_ID"].ToString(), out nOrderID);
                        int.TryParse(oDrTeams[nCounter]["SYSTEM_ID"].ToString(), out nSystemID);
                        int.TryParse(oDrTeams[nCounter]["AREACODE_ID"].ToString(), out nAreaCodeID);
                        int.TryParse(oDrTeams[nCounter]["STATUS"].ToString(), out nTaskStatus);
                        sTaskName = oDrTeams[nCounter]["TASK_NAME"].ToString();
                        // Only tasks whose STATUS equals NotStarted get a workflow start. Any
                        // other status goes straight to the scheduling request.
                        if (nTaskStatus == (int)CEnumerator.Workflow.RunStatus.NotStarted)
                        {
                            // A positive WF_TEAM_ID selects the template path. A zero, negative or
                            // unparseable value (which TryParse turns into 0) takes the
                            // related-item path further down.
                            if (nWFTemplateID > 0)
                            {
                                dsLookup = new DataSet();
                                CSQLManager.MakeParm(ref dsLookup, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, nTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref dsLookup, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.Task), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref dsLookup, "STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.Workflow.RunStatus.NotStarted).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                int nrunid = -1;
                                // Looks for a WF_RUN row for this task that is still NotStarted.
                                // The verify step below runs only when that lookup succeeds and
                                // yields a positive RUN_ID.
                                if (oDBManager.GetFieldValue<int>("WF_RUN", "RUN_ID", ref nrunid, dsLookup) == CEnumerator.ReturnCode.Success && nrunid > 0)
                                {
                                    if (oWFBizLogic.GetInputSchema(CEnumerator.Workflow.Operations.VerifyGenaralWFDetails, ref oDsInputWFVerify) == CEnumerator.ReturnCode.Success && oDsInputWFVerify != null && oDsInputWFVerify.Tables.Count > 0)
                                    {
                                        // The verify input schema may not define
                                        // SKIP_FLUSH_SECURITY, so the column is added on demand
                                        // before a row tries to write it.
                                        if (!oDsInputWFVerify.Tables["INPUT_MAIN"].Columns.Contains("SKIP_FLUSH_SECURITY"))
                                            oDsInputWFVerify.Tables["INPUT_MAIN"].Columns.Add("SKIP_FLUSH_SECURITY", typeof(int));
                                        oDrNewRow = oDsInputWFVerify.Tables["INPUT_MAIN"].NewRow();
                                        oDrNewRow["PROCESS_ID"] = 1;
                                        oDrNewRow["RUN_ID"] = nrunid;
                                        if (MultipleManual)
                                            oDrNewRow["SKIP_FLUSH_SECURITY"] = 1;
                                        oDsInputWFVerify.Tables["INPUT_MAIN"].Rows.Add(oDrNewRow);
                                        // AcceptChanges marks the new row as Unchanged before
                                        // WFOperations reads the DataSet.
                                        oDsInputWFVerify.AcceptChanges();
                                        if (oWFBizLogic.WFOperations(CEnumerator.Workflow.Operations.VerifyGenaralWFDetails, ref oDsInputWFVerify, null) != CEnumerator.ReturnCode.Success)
                                        {
                                            nReturnStatus = CEnumerator.ReturnCode.Warning; // 'if above method fails send warning
                                            // Records a Warning row in PROCESS_DETAILS for this
                                            // task, using the most recent message in
                                            // moBaton.Messages as the reason. Processing then
                                            // continues with resource gathering.
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                        }
                                    }
                                }

                                // Fills oDsInputWFResources with the template's stage resources
                                // for this task. A null result or a result with no tables leads to
                                // the message-103 warning in the outer else.
                                oWFBizLogic.GetWFResources(nTaskID, 1, nWFTemplateID, ref oDsInputWFResources);
                                if (oDsInputWFResources != null && oDsInputWFResources.Tables.Count > 0)
                                {
                                    arrParms = new List<string>();
                                    arrParmValues = new List<string>();
                                    arrParmValues.Add(nTaskID.ToString());
                                    arrParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Task.SQLCodes.CheckResourceDestination, arrParmValues));
                                    oDsResultSet = oDBManager.GetData(arrParms, false);
                                    // ADD_AS_FIRST_STAGE_RES must parse as exactly 1 to enter this
                                    // block. For example, a value of 0, an empty value or a
                                    // missing row skips the step that adds the current login as a
                                    // first-stage resource.
                                    if (oDsResultSet != null && oDsResultSet.Tables.Count > 0 && oDsResultSet.Tables[0].Rows.Count > 0 && int.TryParse(oDsResultSet.Tables[0].Rows[0]["ADD_AS_FIRST_STAGE_RES"].ToString(), out nEnforceSequentialAssignmentReview) && nEnforceSequentialAssignmentReview == 1)
                                    {

                                        // If Append on top Exists

                                        dsLookup = new DataSet();
                                        // The login name is looked up in USER_MSTR so the added
                                        // resource row carries a display name alongside
                                        // LOGIN_NAME.
                                        CSQLManager.MakeParm(ref dsLookup, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                        oDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sUserName, dsLookup);
                                        arrParms = new List<string>();
                                        arrParmValues = new List<string>();
                                        arrParmValues.Add(nWFTemplateID.ToString());
                                        // GetFirstStage is read for the template, and only its
                                        // first row is used for STAGE_ID, name, sequence and mail
                                        // settings.
                                        arrParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.SQLCodes.GetFirstStage, arrParmValues));
                                        oDsResultSet = new DataSet();
                                        oDsResultSet = oDBManager.GetData(arrParms, false);
                                        if (oDsResultSet != null && oDsResultSet.Tables.Count > 0 && oDsResultSet.Tables[0].Rows.Count > 0)
                                        {
                                            if (oDsInputWFResources.Tables[0].Rows.Count > 0)
                                            {
                                                // The filter doubles single quotes so a login such
                                                // as O'Neil becomes 'O''Neil' inside the DataTable
                                                // expression. The current user is added only if no
                                                // row already pairs that login with the first
                                                // stage's STAGE_ID.
                                                if (oDsInputWFResources.Tables[0].Select("LOGIN_NAME = '" + moBaton.msLoginName.Replace("'", "''") + "' AND STAGE_ID = " + oDsResultSet.Tables[0].Rows[0]["STAGE_ID"]).Length == 0)
                                                {
                                                    oDrNewRow = oDsInputWFResources.Tables[0].NewRow();
                                                    oDrNewRow["WF_TEAM_ID"] = nWFTemplateID;
                                                    oDrNewRow["STAGE_ID"] = oDsResultSet.Tables[0].Rows[0]["STAGE_ID"];
                                                    oDrNewRow["STAGE_NAME"] = oDsResultSet.Tables[0].Rows[0]["STAGE_NAME"];
                                                    oDrNewRow["LOGIN_NAME"] = moBaton.msLoginName;
                                                    oDrNewRow["USER_NAME"] = sUserName;
                                                    oDrNewRow["SEQUENCE"] = oDsResultSet.Tables[0].Rows[0]["SEQUENCE"];
                                                    oDrNewRow["SEND_MAIL"] = oDsResultSet.Tables[0].Rows[0]["SEND_MAIL"];
                                                    oDrNewRow["LOCK_SEQUENCE"] = oDsResultSet.Tables[0].Rows[0]["LOCK_SEQUENCE"];
                                                    oDrNewRow["RESOURCE_TYPE"] = oDsResultSet.Tables[0].Rows[0]["RESOURCE_TYPE"];
                                                    oDsInputWFResources.Tables[0].Rows.Add(oDrNewRow);
                                                }
                                            }
                                            else
                                            {
                                                // When the template has no resources at all, there
                                                // is nothing to deduplicate against, so the current
                                                // login becomes the only first-stage resource.
                                                oDrNewRow = oDsInputWFResources.Tables[0].NewRow();
                                                oDrNewRow["WF_TEAM_ID"] = nWFTemplateID;
                                                oDrNewRow["STAGE_ID"] = oDsResultSet.Tables[0].Rows[0]["STAGE_ID"];
                                                oDrNewRow["STAGE_NAME"] = oDsResultSet.Tables[0].Rows[0]["STAGE_NAME"];
                                                oDrNewRow["LOGIN_NAME"] = moBaton.msLoginName;
                                                oDrNewRow["USER_NAME"] = sUserName;
                                                oDrNewRow["SEQUENCE"] = oDsResultSet.Tables[0].Rows[0]["SEQUENCE"];
                                                oDrNewRow["SEND_MAIL"] = oDsResultSet.Tables[0].Rows[0]["SEND_MAIL"];
                                                oDrNewRow["LOCK_SEQUENCE"] = oDsResultSet.Tables[0].Rows[0]["LOCK_SEQUENCE"];
                                                oDrNewRow["RESOURCE_TYPE"] = oDsResultSet.Tables[0].Rows[0]["RESOURCE_TYPE"];
                                                oDsInputWFResources.Tables[0].Rows.Add(oDrNewRow);
                                            }
                                        }
                                    }

                                    // With an empty resource table there is nobody to assign. That
                                    // case is reported with message 103 as a Warning instead of
                                    // calling RUN_ASSIGN.
                                    if (oDsInputWFResources.Tables[0].Rows.Count > 0)
                                    {
                                        // Crude Way

                                        if (oWFBizLogic.GetInputSchema(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref oDsInputWFFirstStageRes) == CEnumerator.ReturnCode.Success && oDsInputWFFirstStageRes != null && oDsInputWFFirstStageRes.Tables.Count > 0)
                                        {
                                            nUserID = 0;
                                            // Template id 1 is handled separately. The approver
                                            // comes from SYS_CONFIG.WF_APPROVED_ALL_MANUAL_STAGE,
                                            // falling back to 0 when the read fails, and both
                                            // comments are fixed text instead of being collected
                                            // from the Start stage.
                                            if (nWFTemplateID == 1)
                                            {
                                                if (oDBManager.GetFieldValue<int>("SYS_CONFIG", "WF_APPROVED_ALL_MANUAL_STAGE", ref nUserID, null) != CEnumerator.ReturnCode.Success)
                                                    nUserID = 0;
                                                sHistComments = "Workflow started.";
                                                sRoutingComment = "Workflow started.";
                                            }
                                            else
                                            {
                                                // Looks up the STAGE_ID of the template's stage
                                                // whose STAGE_TYPE is Start. That id feeds
                                                // CollectInfoForWFStarting.
                                                var oDsUserRole = new DataSet();
                                                CSQLManager.MakeParm(ref oDsUserRole, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Int, nWFTemplateID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                                CSQLManager.MakeParm(ref oDsUserRole, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Int, Convert.ToString((int)CEnumerator.Workflow.StageType.Start), CEnumerator.DBManager.DBOperators.Equals);
                                                // If the Start stage lookup fails, the task is
                                                // recorded as Warning, queued for scheduling, and
                                                // the loop moves on to the next row in oDrTeams.
                                                if (oDBManager.GetFieldValue<int>("WF_TEAM_STAGE_DET", "STAGE_ID", ref nStageID, oDsUserRole) != CEnumerator.ReturnCode.Success)
                                                {
                                                    nReturnStatus = CEnumerator.ReturnCode.Warning; // 'if above method fails send warning
                                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                                    // The continue below skips the scheduling request at
                                                    // the bottom of the loop body, so the request is
                                                    // issued here instead.
                                                    oUtility.ScheduledProcessRequest(int.Parse(oDrTeams[nCounter]["TASK_ID"].ToString()), CEnumerator.Objects.Task, 1, 0);
                                                    continue;
                                                }
                                                // Fills the history and routing comments for the
                                                // Workflow_Started event. Either one that comes back
                                                // empty is replaced with the default text so the
                                                // RUN_ASSIGN row never carries an empty comment.
                                                oWFBizLogic.CollectInfoForWFStarting(nWFTemplateID, nStageID, 0, (int)CEnumerator.Workflow.WorkFlowEventTypes.Workflow_Started, nTaskID, ref sHistComments, ref sRoutingComment);
                                                if (sHistComments.Length == 0)
                                                    sHistComments = "Workflow started.";
                                                if (sRoutingComment.Length == 0)
                                                    sRoutingComment = "Workflow started.";
                                            }
                                            // As with SKIP_FLUSH_SECURITY, the column is added
                                            // only if the RUN_ASSIGN schema lacks it.
                                            if (!oDsInputWFFirstStageRes.Tables["INPUT_MAIN"].Columns.Contains("SKIP_START_WORKFLOW_SECURITY"))
                                                oDsInputWFFirstStageRes.Tables["INPUT_MAIN"].Columns.Add("SKIP_START_WORKFLOW_SECURITY", typeof(int));
                                            oDrNewRow = oDsInputWFFirstStageRes.Tables["INPUT_MAIN"].NewRow();
                                            // PROCESS_ID 1 links this INPUT_MAIN row to the
                                            // INPUT_MAIL row and to the resource rows, which all
                                            // carry the same PROCESS_ID.
                                            oDrNewRow["PROCESS_ID"] = 1;
                                            oDrNewRow["WF_ID"] = nWFTemplateID;
                                            oDrNewRow["OBJECT_ID"] = nTaskID;
                                            oDrNewRow["OBJECT_TYPE"] = CEnumerator.Objects.Task;
                                            oDrNewRow["TASK_FOR_NEXT_STAGE"] = sHistComments;
                                            // The CC-user field receives the same history comment
                                            // as TASK_FOR_NEXT_STAGE.
                                            oDrNewRow["TASK_FOR_NEXT_STAGE_CC_USER"] = sHistComments;
                                            oDrNewRow["APPROVAL_OF_STAGE"] = nUserID;
                                            oDrNewRow["ROUTING_COMMENTS"] = sRoutingComment;
                                            if (MultipleManual)
                                            {
                                                oDrNewRow["SKIP_START_WORKFLOW_SECURITY"] = 1;
                                            }
                                            oDsInputWFFirstStageRes.Tables["INPUT_MAIN"].Rows.Add(oDrNewRow);
                                            oDsInputWFFirstStageRes.AcceptChanges();
                                            oDrNewRow = null;
                                            // The mail row reuses the history comment as its
                                            // subject and the routing comment as its body.
                                            oDrNewRow = oDsInputWFFirstStageRes.Tables["INPUT_MAIL"].NewRow();
                                            oDrNewRow["PROCESS_ID"] = 1;
                                            oDrNewRow["MAIL_SUBJECT"] = sHistComments;
                                            oDrNewRow["MAIL_CONTENT"] = sRoutingComment;
                                            oDsInputWFFirstStageRes.Tables["INPUT_MAIL"].Rows.Add(oDrNewRow);
                                            oDsInputWFFirstStageRes.AcceptChanges();
                                            if (!oDsInputWFResources.Tables[0].Columns.Contains("PROCESS_ID"))
                                                oDsInputWFResources.Tables[0].Columns.Add("PROCESS_ID", typeof(int), "1");
                                            // Merge copies the resource rows into INPUT_RESOURCES,
                                            // matching columns by name. The combined DataSet is
                                            // then passed to WFProcess.
                                            oDsInputWFFirstStageRes.Tables["INPUT_RESOURCES"].Merge(oDsInputWFResources.Tables[0]);
                                            oDsInputWFFirstStageRes.AcceptChanges();
                                            // nReturnStatus is overwritten here. A successful
                                            // assignment therefore sets it to Success even if an
                                            // earlier row had set Warning.
                                            nReturnStatus = oWFBizLogic.WFProcess(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref oDsInputWFFirstStageRes);
                                            if (nReturnStatus != CEnumerator.ReturnCode.Success)
                                            {
                                                nReturnStatus = CEnumerator.ReturnCode.Warning; // 'if above method fails send warning
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                            }
                                            else
                                            {
                                                bMailSend = true;
                                                // The MAIL_IDS column is created on the caller's
                                                // INPUT_MAIN if needed. Its value is copied only
                                                // when the RUN_ASSIGN result exposes the column, and
                                                // it always lands on the caller's first row.
                                                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                                                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_IDS", typeof(string));
                                                if (oDsInputWFFirstStageRes.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"] = oDsInputWFFirstStageRes.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"];
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the RUN_ASSIGN input schema could not
                                            // be obtained. The task is reported as a Warning using
                                            // whatever message was last added.
                                            nReturnStatus = CEnumerator.ReturnCode.Warning; // 'if above method fails send warning
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                        }
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 103, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                                        nReturnStatus = CEnumerator.ReturnCode.Warning; // 'if above method fails send warning
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                    }
                                }
                                else
                                {
                                    // Same message 103 as above, this time because GetWFResources
                                    // returned no resource tables for the template.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 103, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                                    nReturnStatus = CEnumerator.ReturnCode.Warning; // 'if above method fails send warning
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                }
                            }
                            else
                            {
                                arrParms = new List<string>();
                                arrParmValues = new List<string>();
                                arrParmValues.Add(nInputTaskID.ToString());
                                // The directory lookup and the related-item start both use
                                // nInputTaskID from the caller's input, not the current row's
                                // nTaskID.
                                arrParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Task.SQLCodes.GetMyDirParentID, arrParmValues));
                                oDsCurrDir = new DataSet();
                                oDsCurrDir = oDBManager.GetData(arrParms, false);
                                if (oDsCurrDir != null && oDsCurrDir.Tables.Count > 0 && oDsCurrDir.Tables[0].Rows.Count > 0)
                                {
                                    bool @new = false;
                                    // The result decides the outcome. Error makes the method
                                    // status Error, and NoRecords adds nothing. Any other result
                                    // reports WFNone when @new is false or WFNoneNext when it is
                                    // true, each recorded as a Warning.
                                    nGetWorkflowTempleteByKeyReturnSatus = StartRelatedItemWorkFlow(nInputTaskID, ref @new);
                                    if (nGetWorkflowTempleteByKeyReturnSatus == CEnumerator.ReturnCode.Error)
                                    {
                                        nReturnStatus = CEnumerator.ReturnCode.Error;
                                    }
                                    else if (nGetWorkflowTempleteByKeyReturnSatus != CEnumerator.ReturnCode.NoRecords)
                                    {
                                        if (!@new)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Task.ErrorCodes.WFNone, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                                            nReturnStatus = CEnumerator.ReturnCode.Warning; // 'if above method fails send warning
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Task.ErrorCodes.WFNoneNext, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                                            nReturnStatus = CEnumerator.ReturnCode.Warning; // 'if above method fails send warning
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                        }
                                    }
                                }
                                else
                                {
                                    // When the directory query returns no rows, the task is
                                    // reported as having no workflow (WFNone) and recorded as a
                                    // Warning.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Task.ErrorCodes.WFNone, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                                    nReturnStatus = CEnumerator.ReturnCode.Warning; // 'if above method fails send warning
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                }
                            }
                        }

                        if (bMailSend)
                        {
                            sCCUser = "workflow started";
                            // TASK_REVNO is read with int.Parse. A non-numeric value throws, which
                            // the catch block turns into an error message, and no later rows are
                            // processed.
                            if (LogOperation(CEnumerator.LogOperations.WorkflowPartyActivation, CEnumerator.Objects.Task, nTaskID, int.Parse(oDrTeams[nCounter]["TASK_REVNO"].ToString()), sCCUser, -1) != CEnumerator.ReturnCode.Success)
                            {
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nTaskID, sErrParam2, CEnumerator.Objects.Task, nTaskID, sTaskName, CEnumerator.ReturnCode.Warning, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                            }
                        }
                    }

                    // Every row, including summary rows and rows not in NotStarted status, is
                    // queued here. Rows that hit the continue above were already queued there.
                    oUtility.ScheduledProcessRequest(int.Parse(oDrTeams[nCounter]["TASK_ID"].ToString()), CEnumerator.Objects.Task, 1, 0);
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of Task message 1. nReturnStatus is
                // left at whatever value it held when the exception occurred.
                arrParmValues = new List<string>();
                arrParmValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 1, arrParmValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                // Success and Warning both lead to a commit, so per-task warnings do not undo
                // work. Any other status leads to a rollback. nTransStatus is reset before the
                // call so the transaction is finished only once.
                if (nReturnStatus == CEnumerator.ReturnCode.Success || nReturnStatus == CEnumerator.ReturnCode.Warning)
                {
                    if (nTransStatus == CEnumerator.ReturnCode.Success)
                    {
                        nTransStatus = CEnumerator.ReturnCode.NoRecords;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.Success)
                        {
                            // A failed commit is logged and downgrades the returned status to
                            // Error. The rollback branch below follows the same rule.
                            oTools.TransactionErrorLogger("Method Name : TaskScheduleAndStartWorkflow" + "\t" + " Transaction Commit Failed", null);
                            nReturnStatus = CEnumerator.ReturnCode.Error;
                        }
                    }
                }
                else if (nTransStatus == CEnumerator.ReturnCode.Success)
                {
                    nTransStatus = CEnumerator.ReturnCode.NoRecords;
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : TaskScheduleAndStartWorkflow" + "\t" + " Transaction Rollback Failed", null);
                        nReturnStatus = CEnumerator.ReturnCode.Error;
                    }
                }

                // Closes the diagnostic span opened with the Start trigger at the top of the try
                // block. It runs on every path, including the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDsResultSet = null;
                oDBManager = null;
                oWFBizLogic = null;
                oTools = null;
                oDrNewRow = null;
                oDrTeams = null;
                oDsTaskDetails = null;
                oDsInputWFResources = null;
                oDsInputWFFirstStageRes = null;
                arrParameters = null;
                arrParmValues = null;
                arrParms = null;
                dsLookup = null;
                oDsCurrDir = null;
                oDsResultSet = null;
            }

            // Only the early returns inside the try skip this line. In every other case the value
            // reflects the loop's last status assignment, possibly changed to Error by a failed
            // commit or rollback.
            return nReturnStatus;
        }
    }
}
