/*
 * Advances a workflow run from its current routing entry to the next stages after an Approved,
 * AssistRequired, Redirect or GeneratedForwarded operation. The method checks the first INPUT_MAIN
 * row and loads the run's team, object and current stage. It then queues SQL in iexSQLList that
 * closes the current stage and its resources and records the operation in routing history. For
 * force-routed stages the queued SQL also activates each selected stage with fresh routing and sub
 * ids, resource lists and transmittal queue rows. The batch goes to a single ExecuteSQL call near
 * the end; after that come file-origin sharing (only when nothing was force-routed), exit and
 * entry robos, scheduled delegation, the percentage update and the checklist trigger. oDsInput is
 * changed in place with new ROUTING_ID, ROUTING_SUB_ID and ROUTING_COMMENTS_ID values, and most
 * failures add a message to moBaton.Messages before returning SetToFailed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
  public partial class CWorkflow
  {
    //Private methods
    CEnumerator.ReturnCode ProcessRoute(DataSet oDsInput, CEnumerator.Workflow.Operations eOperation)
    {
      //Execution starts
      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
      CDBManager oDBManager;
      CTools oTools = new CTools(ref moBaton);
      // Starts as SetToFailed and becomes Success only after the routing, robo, delegation and
      // percentage steps have passed. The early exits that return it directly (revision read,
      // file-origin update) therefore report failure without a message of their own, and the catch
      // block sets it back to SetToFailed.
      CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.SetToFailed;
      // The queue type and transQueue are set only inside the stage loop, for a GateKeeping stage
      // or for a MultipleDoers stage that needs a final transmittal. Neither is reset between
      // stages, so once one stage sets them, every later stage in the same call also queues a
      // transmittal row.
      CEnumerator.Transmittal.QueueType eQType = CEnumerator.Transmittal.QueueType.DistributionWithoutSendCC;
      CEnumerator.Workflow.WorkflowType eWFType = CEnumerator.Workflow.WorkflowType.History;
      // Filled by IsTransmittalAvailableInStage. Only Active and UnderApproval change what
      // happens; other statuses let the routing continue.
      CEnumerator.Transmittal.ObjectStatus transStatus = CEnumerator.Transmittal.ObjectStatus.UnderApproval;
      DataSet dsTemp = null, dsLookup = null, dsRoutingDetails = null, dsRevDetails = null, dsStageResources = null, dsMessageContent = null;
      DataTable dtRunDetails = null, dtStage = null, dtRoutingHistory = null, dsStages = null, dtPath = null, dsOpComments = null, dtTeamStageProps = null;
      DataRow[] routingHist = null, rowsCurStage = null, rowsResources = null, rowsNextStages = null, rowsStageResources = null, rowsInputResources = null;
      List<string> iexSQLList = null, iexParmList = null;
      List<int> nodeIds = null;
      // iRoutingId and iRoutingSubId identify the routing entry being acted on and come from
      // INPUT_MAIN. iRoutingSubId can later be replaced by the redirect history lookup or by a
      // newly inserted initiator row. The replaced value is the one that FROM_ROUTING_SUB_ID of
      // the next stages and the transmittal queue row point back to.
      int iRunId = 0, objectId = 0, objectType = 0, terminalStageId = 0, iQueueNo = 0, iRoutingId = 0;
      int stageType = -1, usrAccess = 0, iTeamId = 0, queueId = 0, nextStageExt = 0, iRoutingSubId = 0, iNewRoutingId = 0;
      int approvalOfStage = -1, iFromRoutingId = -1, iNextRoutingSubId = 0, iFromRoutingSubId = -1, nextStageUserCount = 0, forMultiFunctions = -1;
      int iRevisionNo = -1, iUserRevNo = -1, iStageId = -1;
      // forceRoute and approvalOfParallelStages are only ever set to true inside the stage loop.
      // After any stage sets them they stay true for the remaining stages and for the steps after
      // the batch: file-origin sharing is skipped, and scheduled delegation and the percentage
      // update run. checkTransmittal starts true and is cleared unless the operation is Redirect
      // or the stage being left has type 4.
      bool approvalOfParallelStages = false, transQueue = false, forceRoute = false, approved = false, checkTransmittal = true;
      // Seeded with the current time, but each DateTime.TryParse below overwrites it. On a failed
      // parse it becomes DateTime.MinValue and PLAN_DATE is simply not added, so the seed value
      // itself is never written.
      DateTime planDate = Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv));
      string sResUser = string.Empty, routeComment = string.Empty, errMsg = string.Empty;
      List<Wrench_DataContract.ShortMessage.ShortMessage> lsShortMessages = new List<Wrench_DataContract.ShortMessage.ShortMessage>();
      int entryVersion = -1;
      // Becomes 1 when the document or task level configuration asks for Cc resources to be closed
      // on stage exit. Every resource-closing statement 1008 then receives the comma-joined
      // Resource and Cc types instead of Resource alone. No lookup runs when the object type is
      // neither 0 nor 1.
      int iforceCloseCcStageExit = -1;
      int iGenoKey = -1;
      DataSet dsdocconfigdata = null;
      int receiversCommentsId = -1;
      int messageContentId = -1;
      List<string> iexStrList = null;
      DataSet dsAppConfig = null;
      // Stage id read from the first row of the recipient query chosen by SHOW_FC_WF_ENTRY.
      // Batch-delegated users are re-added to this stage as manually added resources.
      int initialstageId = -1;
      int iRoutingSubIndex = -1;
      string sSentTo = string.Empty;
      DataSet dsResList = null;
      int showFcWfEntry = -1;
      // Distinct BATCH_DELEGATION_ID values of the current routing entry. The list stays empty
      // when no delegation rows come back, which skips the batch delegation loop.
      List<int> rows = new List<int>();
      DataRow[] drBatchDel = null;
      CUtility oUtility = new CUtility(ref moBaton);
      CDocument oDocument = new CDocument(ref moBaton);
      DataSet RevisionDetails = null;
      DataRow sPermissionsChange = null;
      List<int> ouOriginalIds = null;
      int iFileID = 0;
      DataSet dsOriginalUsers = null;
      int iOriginId = 0;
      int processId = 0;
      try
      {
        // Entry trace for the diagnostics helper. The matching Exit call sits in the finally
        // block, so it runs on every return path and after exceptions.
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
        //Functional Area Transactions Body
        if (oDsInput == null || oDsInput.Tables.Count == 0 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId) ||
            !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId) || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId) ||
            (eOperation != CEnumerator.Workflow.Operations.Approved && eOperation != CEnumerator.Workflow.Operations.AssistRequired && eOperation != CEnumerator.Workflow.Operations.Redirect && eOperation != CEnumerator.Workflow.Operations.GeneratedForwarded))
        {
          // Reached in four cases: the input is empty; RUN_ID, ROUTING_ID or ROUTING_SUB_ID in the
          // first INPUT_MAIN row is not an integer; or the operation is not one of the four
          // accepted ones. The TryParse calls in this check also fill iRunId, iRoutingId and
          // iRoutingSubId. A missing INPUT_MAIN table throws here instead, and the catch block
          // reports it.
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManagement, 2), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
          return CEnumerator.ReturnCode.SetToFailed;
        }

        // The resource loop further down writes the new routing id and sub id back onto each
        // INPUT_RESOURCES row, so both columns are added up front when the caller did not supply
        // them. oDsInput is later passed on to the robo activation calls with these values filled
        // in.
        if (oDsInput.Tables.Count > 0 && oDsInput.Tables["INPUT_RESOURCES"] != null)
        {
          if (!oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_ID"))
          {
            oDsInput.Tables["INPUT_RESOURCES"].Columns.Add("ROUTING_ID", typeof(int));
          }

          if (!oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_SUB_ID"))
          {
            oDsInput.Tables["INPUT_RESOURCES"].Columns.Add("ROUTING_SUB_ID", typeof(int));
          }
        }

        //DB manager to get the old run details for the run id given
        oDBManager = new CDBManager(ref moBaton);
        iexSQLList = new List<string>();
        iexParmList = new List<string>();
        iexParmList.Add(iRunId.ToString());
        // Workflow statement 1 is built from the run id and narrowed by FilterFields to the team,
        // object id and object type columns that the next block reads.
        iexSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1, iexParmList), "WF_TEAM_ID,OBJECT_ID,OBJECT_TYPE"));
        dsRoutingDetails = oDBManager.GetData(iexSQLList);

        //Get the actual workflow/History type
        if (dsRoutingDetails != null && dsRoutingDetails.Tables.Count > 0 && dsRoutingDetails.Tables[0].Rows.Count > 0)
        {
          // A failed parse leaves iTeamId and objectId at 0. objectType picks the configuration
          // source: 0 reads DOC_INFO and DP_LEVEL_DOC, and 1 reads WBS_DETAILS and DP_LEVEL_TASK.
          // The same split chooses DocMgmt statement 403 or 404 when file origins are shared.
          int.TryParse(dsRoutingDetails.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iTeamId);
          int.TryParse(dsRoutingDetails.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out objectId);
          objectType = CSQLManager.GetObjectTypeId(dsRoutingDetails.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
        }
        else
        {
          // With no routing row for the run there is nothing to route, so message 137 is returned
          // before any statement has been queued.
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 137), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
          return CEnumerator.ReturnCode.SetToFailed;
        }
        // The workflow type steers the stage loop. History runs skip the team-stage and path
        // checks and are always force-routed; other types take stage settings from the team
        // template.
        eWFType = GetWorkflowType(iTeamId);

        //Get the current stage details (type, approval of stage, use access)
        if (GetRunStageProperties(iRunId, iRoutingId, ref dtStage) != CEnumerator.ReturnCode.Success)
        {
          // dtStage describes the stage being left. Its first row supplies STAGE_ID, STAGE_TYPE
          // and IS_EXTERNAL, which feed path filtering, the external flag of the next stages,
          // FROM_STAGE_ID, the transmittal check and the exit robos.
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 136), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
          return CEnumerator.ReturnCode.SetToFailed;
        }

        //Get the Workflow run details (subject of flow), BO - PKG (Document), TKW (Task)
        dtRunDetails = GetWFRunDetails(iRunId);

        //Get the Revision details
        dsRevDetails = new DataSet();
        iRevisionNo = -1;
        iUserRevNo = -1;
        // A result of -1 aborts with SetToFailed and no message of its own. int.TryParse always
        // writes its out argument, so when a revision row exists a failed parse gives 0, not -1.
        // The >= 0 guards below therefore drop INT_USER_REV_NO or VERSION_NO only when no revision
        // row came back. INT_REV_NO is written even while still -1.
        if ((int)GetRevisionDetails(iRunId, ref dsRevDetails) != -1)
        {
          if (dsRevDetails.Tables[0].Rows.Count > 0)
          {
            int.TryParse(dsRevDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevisionNo);
            int.TryParse(dsRevDetails.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iUserRevNo);
            int.TryParse(dsRevDetails.Tables[0].Rows[0]["VERSION_NO"].ToString(), out entryVersion);
          }
        }
        else
        {
          return eReturnValue;
        }

        //Function to update the wf_run_stage_status
        dsTemp = new DataSet();
        // Approved and GeneratedForwarded close the current stage as Approved. The other two
        // accepted operations, AssistRequired and Redirect, close it as Returned.
        if (eOperation == CEnumerator.Workflow.Operations.Approved || eOperation == CEnumerator.Workflow.Operations.GeneratedForwarded)
        {
          CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Workflow.StageStatus.Approved).ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        else
        {
          CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Workflow.StageStatus.Returned).ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        CSQLManager.MakeParm(ref dsTemp, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        if (iUserRevNo >= 0)
        {
          CSQLManager.MakeParm(ref dsTemp, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Number, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        if (entryVersion >= 0)
        {
        CSQLManager.MakeParm(ref dsTemp, "VERSION_NO", CEnumerator.DBManager.DataTypes.Number, entryVersion.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        oTools = new CTools(ref moBaton);
        CSQLManager.MakeParm(ref dsTemp, "CLOSED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);
        // CONSIDER_ENTRY 0 on the closed stage row mirrors the 1 written when a new stage row is
        // inserted further down. IS_EXTERNAL is reset to 0 when the stage is closed.
        CSQLManager.MakeParm(ref dsTemp, "CONSIDER_ENTRY", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);
        CSQLManager.MakeParm(ref dsTemp, "IS_EXTERNAL", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);
        // Only a redirect records who redirected and when on the stage status row.
        if (eOperation == CEnumerator.Workflow.Operations.Redirect)
        {
          CSQLManager.MakeParm(ref dsTemp, "REDIRECTED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
          CSQLManager.MakeParm(ref dsTemp, "REDIRECTED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);
        }
        iexParmList = new List<string>();
        iexParmList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTemp));
        iexParmList.Add(iRunId.ToString());
        iexParmList.Add(iRoutingId.ToString());
        // Statement 1003 takes the SET clause, run id and routing id in that order. Like every
        // statement added to iexSQLList, it is only queued here and runs with the rest of the
        // batch near the end of the method.
        iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1003, iexParmList));

        // FORCE_CLOSE_CC_STAGE_EXIT takes two lookups. First the object's GENO_KEY is read, from
        // DOC_INFO for object type 0 or WBS_DETAILS for type 1; then that key filters the matching
        // level table. Both return codes are discarded, so neither lookup can stop the routing.
        if (objectType == 0)
        {
          dsdocconfigdata = new DataSet();
          CSQLManager.MakeParm(ref dsdocconfigdata, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, objectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
          _ = oDBManager.GetFieldValue("DOC_INFO", "GENO_KEY", ref iGenoKey, dsdocconfigdata);

          dsdocconfigdata = new DataSet();
          CSQLManager.MakeParm(ref dsdocconfigdata, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
          _ = oDBManager.GetFieldValue("DP_LEVEL_DOC", "FORCE_CLOSE_CC_STAGE_EXIT", ref iforceCloseCcStageExit, dsdocconfigdata);
        }
        else if (objectType == 1)
        {
          dsdocconfigdata = new DataSet();
          CSQLManager.MakeParm(ref dsdocconfigdata, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, objectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
          _ = oDBManager.GetFieldValue("WBS_DETAILS", "GENO_KEY", ref iGenoKey, dsdocconfigdata);

          dsdocconfigdata = new DataSet();
          CSQLManager.MakeParm(ref dsdocconfigdata, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
          _ = oDBManager.GetFieldValue("DP_LEVEL_TASK", "FORCE_CLOSE_CC_STAGE_EXIT", ref iforceCloseCcStageExit, dsdocconfigdata);
        }
        // These values close the current stage's resources. Every branch marks the entry
        // ForceClosed. Redirect and auto-send mark the closed resources Approved and add a comment
        // giving the reason; Approved and AssistRequired disband them without a comment.
        dsTemp = new DataSet();
        if (eOperation == CEnumerator.Workflow.Operations.Redirect)
        {
          CSQLManager.MakeParm(ref dsTemp, "OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Workflow.Operations.ForceClosed).ToString(), CEnumerator.DBManager.DBOperators.Equal);
          CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Workflow.ResourceStatus.Approved).ToString(), CEnumerator.DBManager.DBOperators.Equal);
          routeComment = "Senders comments :*_NCS_SINGLE_QUOTES_* + ROUTING_COMMENTS +" + " \n *_NCS_SINGLE_QUOTES_*\n\nResource has been 'Force Closed' due to redirect";
          CSQLManager.MakeParm(ref dsTemp, "ROUTING_COMMENTS", CEnumerator.DBManager.DataTypes.Text, routeComment, CEnumerator.DBManager.DBOperators.Equal);
        }
        else if (eOperation == CEnumerator.Workflow.Operations.GeneratedForwarded)
        {
          CSQLManager.MakeParm(ref dsTemp, "OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Workflow.Operations.ForceClosed).ToString(), CEnumerator.DBManager.DBOperators.Equal);
          CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Workflow.ResourceStatus.Approved).ToString(), CEnumerator.DBManager.DBOperators.Equal);
          routeComment = "Senders comments :*_NCS_SINGLE_QUOTES_* + ROUTING_COMMENTS +" + " \n *_NCS_SINGLE_QUOTES_*\n\nResource has been 'Force Closed' due to 'Auto Send'";
          CSQLManager.MakeParm(ref dsTemp, "ROUTING_COMMENTS", CEnumerator.DBManager.DataTypes.Text, routeComment, CEnumerator.DBManager.DBOperators.Equal);
        }
        else
        {
          CSQLManager.MakeParm(ref dsTemp, "OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Workflow.Operations.ForceClosed).ToString(), CEnumerator.DBManager.DBOperators.Equal);
          CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Workflow.ResourceStatus.Disbanded).ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        CSQLManager.MakeParm(ref dsTemp, "OPERATION_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);
        CSQLManager.MakeParm(ref dsTemp, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
        CSQLManager.MakeParm(ref dsTemp, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);
        CSQLManager.MakeParm(ref dsTemp, "PERCENT_USER_COMPLETED", CEnumerator.DBManager.DataTypes.Number, "100", CEnumerator.DBManager.DBOperators.Equal);
        iexParmList = new List<string>();
        iexParmList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTemp));
        iexParmList.Add(iRunId.ToString());
        iexParmList.Add(iRoutingId.ToString());
        // The last parameter of statement 1008 is the list of resource types to close. With the
        // flag at 1 it is the Resource and Cc values joined by a comma. Otherwise only Resource is
        // passed, and Cc entries are closed here only by the redirect branch below.
        if (iforceCloseCcStageExit == 1)
        {
          iexParmList.Add(((int)CEnumerator.Workflow.ResourceType.Resource).ToString() + "," + ((int)CEnumerator.Workflow.ResourceType.Cc).ToString());
        }
        else
        {
          iexParmList.Add(((int)CEnumerator.Workflow.ResourceType.Resource).ToString());
        }
        iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1008, iexParmList));
        if (eOperation == CEnumerator.Workflow.Operations.Redirect)// On Redirect operation, while closing the robo remark and comments to be updated
        {
          iexParmList = new List<string>();
          iexParmList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTemp));
          iexParmList.Add(iRunId.ToString());
          iexParmList.Add(iRoutingId.ToString());
          // On redirect, the same SET values also go to the Cc entries through 1008 and to the
          // Robo entries through statement 1014, so both carry the redirect reason text.
          iexParmList.Add(Convert.ToInt32(CEnumerator.Workflow.ResourceType.Cc).ToString());
          iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1008, iexParmList));
          iexParmList = new List<string>();
          iexParmList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTemp));
          iexParmList.Add(iRunId.ToString());
          iexParmList.Add(iRoutingId.ToString());
          iexParmList.Add(Convert.ToInt32(CEnumerator.Workflow.ResourceType.Robo).ToString());
          iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1014, iexParmList));
        }

        //Get the route sub type
        dtRoutingHistory = GetRoutingHistoryStageRes(iRunId, iRoutingId);

        receiversCommentsId = -1;
        // Handles the receivers' comments typed on the first INPUT_STAGES row; they become
        // RECEIVERS_COMMENTS_ID on the acting user's history entry. A positive ROUTING_COMMENTS_ID
        // is reused as is. Otherwise statement 175 searches, using the text's length and the text
        // itself, for stored content to reuse. Only when that finds nothing is a new
        // MESSAGE_CONTENT_MASTER row created. An empty comment leaves receiversCommentsId at -1,
        // and the column is not written.
        if (!string.IsNullOrEmpty(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS"].ToString()))
        {
          if(oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID")
            && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS_ID"].ToString())
            && int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS_ID"].ToString())>0)
          {
            receiversCommentsId = int.Parse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS_ID"].ToString());
          }
          else
          {
            //Get the message content id
            dsMessageContent = new DataSet();
            iexParmList = new List<string>();
            iexParmList.Add(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS"].ToString().Length.ToString());
            iexParmList.Add(oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS"].ToString());
            dsMessageContent = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 175, iexParmList));

            if (dsMessageContent != null && dsMessageContent.Tables.Count > 0 && dsMessageContent.Tables[0].Rows.Count > 0)
            {
              int.TryParse(dsMessageContent.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out receiversCommentsId);
            }
            else
            {
              messageContentId = GetNextId(CEnumerator.Workflow.Identifiers.MessageContentId);
              dsTemp = new DataSet();
              CSQLManager.MakeParm(ref dsTemp, "MESSAGE_CONTENT_ID", CEnumerator.DBManager.DataTypes.Number, messageContentId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "MESSAGE_CONTENT", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Objects.Workflow).ToString(), CEnumerator.DBManager.DBOperators.Equal);
              // Unlike the queued statements, this insert runs at once. The content row therefore
              // exists even if a later step fails and the batch never runs. If the insert itself
              // fails, message 26 is returned before the batch is executed.
              if (oDBManager.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", dsTemp)) != CEnumerator.ReturnCode.Success)
              {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileServer, 26), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
                return CEnumerator.ReturnCode.SetToFailed;
              }
              receiversCommentsId = messageContentId;
              // A scheduled process request is registered for newly stored content, with the
              // arguments shown. Reused comments do not trigger it.
              oUtility.ScheduledProcessRequest(messageContentId, CEnumerator.Objects.Workflow, 3, 0);
            }
            if (receiversCommentsId > 0)
            {
              if(!oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
              {
                  oDsInput.Tables["INPUT_STAGES"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
              }
              // Writing the id back means that, if the stage loop below reaches this same
              // INPUT_STAGES row, it reuses the id instead of searching again. AcceptChanges
              // commits the pending row edits in oDsInput so they no longer show as modified.
              oDsInput.Tables["INPUT_STAGES"].Rows[0]["ROUTING_COMMENTS_ID"] = receiversCommentsId;
              oDsInput.AcceptChanges();
            }
          }
        }

        //SQL reflecting operations history
        dsTemp = new DataSet();
        // Values for the acting user's history entry: the real operation id rather than
        // ForceClosed, Approved status, 100 percent completion and the closing time.
        CSQLManager.MakeParm(ref dsTemp, "OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.Equal);
        CSQLManager.MakeParm(ref dsTemp, "OPERATION_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);
        CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Workflow.ResourceStatus.Approved).ToString(), CEnumerator.DBManager.DBOperators.Equal);
        if (receiversCommentsId != -1)
        {
          CSQLManager.MakeParm(ref dsTemp, "RECEIVERS_COMMENTS_ID", CEnumerator.DBManager.DataTypes.Number, receiversCommentsId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        CSQLManager.MakeParm(ref dsTemp, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
        CSQLManager.MakeParm(ref dsTemp, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);
        CSQLManager.MakeParm(ref dsTemp, "PERCENT_USER_COMPLETED", CEnumerator.DBManager.DataTypes.Number, "100", CEnumerator.DBManager.DBOperators.Equal);
        if (eOperation == CEnumerator.Workflow.Operations.Approved || eOperation == CEnumerator.Workflow.Operations.AssistRequired)
        {
          // RESPONSE_ID is copied only for object type 0 on Approved or AssistRequired. The length
          // test comes first, so a DBNull value (whose ToString is empty) is skipped before the
          // int cast. A value of 0 or less is skipped as well.
          if (objectType == 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"].ToString().Length > 0 && (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"] > 0)
          {
            CSQLManager.MakeParm(ref dsTemp, "RESPONSE_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
          }
        }
        CSQLManager.MakeParm(ref dsTemp, "CLOSED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);
        iexParmList = new List<string>();
        iexParmList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTemp));
        iexParmList.Add(iRunId.ToString());
        iexParmList.Add(iRoutingId.ToString());
        if (eOperation == CEnumerator.Workflow.Operations.Redirect) // On Redirect, Final transmittal needs to be closed in the 'From Stage Sequence 1' that has been redirected. t_WF_Run_Routing_History is updated before reflection the 'Redirect Operation'. Hence for getting the routing to be closed, the same has been fetched before insertion of Redirect. (Routing Id/Sub id of stage)
        {
          // Takes the open (STATUS 0) sub-type 2 row sent to the acting login and uses its
          // ROUTING_SUB_ID. An apostrophe in the login is doubled so the Select expression stays
          // valid. If no row matches, the sub id from the input stays in use.
          routingHist = dtRoutingHistory.Select("STATUS=0 AND ROUTE_SUB_TYPE=2 AND SENT_TO='" + moBaton.msLoginName.Replace("'", "''") + "'");
          if (routingHist != null && routingHist.Length > 0)
          {
            int.TryParse(routingHist[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
          }
        }
        iexParmList.Add(iRoutingSubId.ToString());
        iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1004, iexParmList));
        iexParmList = new List<string>();
        iexParmList.Add(iRunId.ToString());
        iexParmList.Add(iRoutingId.ToString());
        iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 2029, iexParmList)); // Updates the same in wf_run_routing_history

        if (eOperation == CEnumerator.Workflow.Operations.Redirect || eOperation == CEnumerator.Workflow.Operations.GeneratedForwarded )
        {
          // This runs on redirect or auto-send when the acting user has no sub-type 2 row at all
          // in this routing (STATUS is not filtered here, unlike the redirect lookup above). A
          // closed Initiator history row is then inserted for that user. FROM_ROUTING_ID and
          // FROM_ROUTING_SUB_ID are copied from the routing's sub-type 2 row when those lookups
          // succeed, and left out otherwise.
          if (dtRoutingHistory.Select(" ROUTE_SUB_TYPE=2 AND SENT_TO='" + moBaton.msLoginName.Replace("'", "''") + "'").Length < 1)
          {
            // One sub id is requested because exactly one history row is inserted here.
            iNextRoutingSubId = GetNextRoutingSubId(iRunId, 1);

            dsTemp = new DataSet();
            CSQLManager.MakeParm(ref dsTemp, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, iNextRoutingSubId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "SENT_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "SENT_DATE", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "SENT_TO_STAGE_ID", CEnumerator.DBManager.DataTypes.Number, GetStageId(iRunId, iRoutingId).ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "SENT_TO", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Workflow.StageStatus.Approved).ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "PROGRESS_MODE", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);
            if (eOperation == CEnumerator.Workflow.Operations.Redirect)
            {
              // Redirect and auto-send each get their own fixed ROUTING_COMMENTS_ID and REQUEST
              // text. These ids are used as they are, not looked up.
              CSQLManager.MakeParm(ref dsTemp, "ROUTING_COMMENTS_ID", CEnumerator.DBManager.DataTypes.Number, "11", CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "REQUEST", CEnumerator.DBManager.DataTypes.Text, "ReDirect", CEnumerator.DBManager.DBOperators.Equal);
            }
            else if (eOperation == CEnumerator.Workflow.Operations.GeneratedForwarded)
            {
              CSQLManager.MakeParm(ref dsTemp, "ROUTING_COMMENTS_ID", CEnumerator.DBManager.DataTypes.Number, "12", CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "REQUEST", CEnumerator.DBManager.DataTypes.Text, "Auto send", CEnumerator.DBManager.DBOperators.Equal);
            }
            CSQLManager.MakeParm(ref dsTemp, "USR_ACCESS", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "ALERT_STATUS", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Workflow.ResourceType.Initiator).ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "CLOSED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);

            dsLookup = new DataSet();
            CSQLManager.MakeParm(ref dsLookup, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsLookup, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.Number, "2", CEnumerator.DBManager.DBOperators.Equal);
            if (oDBManager.GetFieldValue("WF_RUN_ROUTING_HISTORY", "FROM_ROUTING_ID", ref iFromRoutingId, dsLookup) == CEnumerator.ReturnCode.Success)
            {
              CSQLManager.MakeParm(ref dsTemp, "FROM_ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iFromRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            }
            if (oDBManager.GetFieldValue("WF_RUN_ROUTING_HISTORY", "FROM_ROUTING_SUB_ID", ref iFromRoutingSubId, dsLookup) == CEnumerator.ReturnCode.Success)
            {
              CSQLManager.MakeParm(ref dsTemp, "FROM_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, iFromRoutingSubId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            }
            iexSQLList.Add(CSQLManager.GetSQL("WF_RUN_ROUTING_HISTORY", dsTemp));

            iexParmList = new List<string>();
            iexParmList.Add(iRunId.ToString());
            // Statements 1032 and 1033 take only the run id. They are queued after each set of
            // history inserts: here, and again after the next stages' resource rows.
            iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1032, iexParmList));
            iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1033, iexParmList));

            // From here the inserted row counts as the current entry. The batch delegation query,
            // FROM_ROUTING_SUB_ID of the next stages, the transmittal queue row and the scheduled
            // reassignment check all use this sub id.
            iRoutingSubId = iNextRoutingSubId;
          }
        }

        //Function to identify all the stages to be activated
        if (oDsInput.Tables.Contains("INPUT_STAGES"))
        {
          // Only INPUT_STAGES rows whose PROCESS_ID equals the one in INPUT_MAIN are processed,
          // copied into a separate table. If none match, CopyToDataTable throws
          // InvalidOperationException, which the catch block reports.
          dsStages = oDsInput.Tables["INPUT_STAGES"].Select("PROCESS_ID="+ oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()).CopyToDataTable();
        }
        else
        {
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 140), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
          return CEnumerator.ReturnCode.SetToFailed;
        }

        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out processId);
        // The added ROUTING_ID column stays null for stages that are not force-routed. After the
        // batch, only rows with a routing id get their entry robos started.
        dsStages.Columns.Add("ROUTING_ID", Type.GetType("System.Int32"));

        oDBManager = new CDBManager(ref moBaton);
        // SHOW_FC_WF_ENTRY chooses how the current routing's recipients are read: 0 runs statement
        // 5 with run, routing and sub id, and 1 runs statement 165 with run and routing only. Any
        // other value leaves dsAppConfig null, so initialstageId and batch delegation handling are
        // skipped. A failed read of the setting aborts with no message.
        if (oDBManager.GetFieldValue("SYS_CONFIG", "SHOW_FC_WF_ENTRY", ref showFcWfEntry, null) != CEnumerator.ReturnCode.Success)
        {
          return CEnumerator.ReturnCode.SetToFailed;
        }
        if (showFcWfEntry == 0)
        {
          iexStrList = new List<string>
          {
            iRunId.ToString(),
            iRoutingId.ToString(),
            iRoutingSubId.ToString()
          };
          dsAppConfig = new DataSet();
          dsAppConfig = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 5, iexStrList), "SENT_TO_STAGE_ID,BATCH_DELEGATION_ID,SENT_TO"));
        }
        else if (showFcWfEntry == 1)
        {
          iexStrList = new List<string>
          {
            iRunId.ToString(),
            iRoutingId.ToString()
          };
          dsAppConfig = new DataSet();
          dsAppConfig = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 165, iexStrList), "SENT_TO_STAGE_ID,BATCH_DELEGATION_ID,SENT_TO"));
        }
        if (dsAppConfig != null && dsAppConfig.Tables.Count > 0 && dsAppConfig.Tables[0].Rows.Count > 0)
        {
          drBatchDel = dsAppConfig.Tables[0].Select("BATCH_DELEGATION_ID IS NOT NULL");// looping to handle multiple delegations

          if (drBatchDel != null && drBatchDel.Length > 0)
          {
            // Field<int> expects the column to hold integers. Distinct keeps each delegation batch
            // once even when several recipients share it; for example, ids 7, 7 and 9 give two
            // loop passes.
            rows = drBatchDel.Select(x => x.Field<int>("BATCH_DELEGATION_ID")).Distinct().ToList();
          }

          // The first returned row decides the stage, even when rows for several stages come back.
          int.TryParse(dsAppConfig.Tables[0].Rows[0]["SENT_TO_STAGE_ID"].ToString(), out initialstageId);
        }
        Wrench_DataContract.Checklist.ChecklistTransactionHeader globchktxh;
        // For each delegation batch, statement 2035 is queued with run, stage, routing and batch
        // id. Statement 5 is then queried again with the batch id as its third parameter to fetch
        // one recipient. When that row has a positive ROUTING_SUB_ID, its SENT_TO user is queued
        // as a manually added resource of initialstageId.
        if (rows != null && rows.Count > 0)
        {
          for (int ibi = 0; ibi < rows.Count; ibi++)
          {
            iexParmList = new List<string>
            {
              iRunId.ToString(),
              initialstageId.ToString(),
              iRoutingId.ToString(),
              rows[ibi].ToString()
            };
            iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 2035, iexParmList));
            iexStrList = new List<string>
            {
              iRunId.ToString(),
              iRoutingId.ToString(),
              rows[ibi].ToString()
            };
            dsAppConfig = new DataSet();
            dsAppConfig = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 5, iexStrList), "ROUTING_SUB_ID,SENT_TO"));
            if (dsAppConfig != null && dsAppConfig.Tables.Count > 0 && dsAppConfig.Tables[0].Rows.Count > 0)
            {
              int.TryParse(dsAppConfig.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubIndex);
              sSentTo = dsAppConfig.Tables[0].Rows[0]["SENT_TO"].ToString();
              if (iRoutingSubIndex > 0)
              {
                dsResList = new DataSet();
                CSQLManager.MakeParm(ref dsResList, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsResList, "STAGE_ID", CEnumerator.DBManager.DataTypes.Number, initialstageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsResList, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, sSentTo, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsResList, "MANUALLY_ADDED", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.Equal);
                iexSQLList.Add(CSQLManager.GetSQL("WF_RUN_STAGE_RES_LIST", dsResList));
              }
            }
          }
        }

        // The column must exist before the stage loop writes each new routing id back into the
        // caller's INPUT_STAGES rows.
        if (!oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_ID"))
        {
          oDsInput.Tables["INPUT_STAGES"].Columns.Add("ROUTING_ID", typeof(int));
        }

        for (int iStageIndex = 0; iStageIndex < dsStages.Rows.Count; iStageIndex++)
        {
          if (eWFType == CEnumerator.Workflow.WorkflowType.History)
          {
            forceRoute = true;
          }
          else
          {
            // Non-History workflows need the team template row for the target stage. A missing row
            // fails with message 140, the same one used when INPUT_STAGES is absent.
            if (GetTeamStageProperties(iTeamId, int.Parse(dsStages.Rows[iStageIndex]["STAGE_ID"].ToString()), ref dtTeamStageProps) != CEnumerator.ReturnCode.Success || dtTeamStageProps.Rows.Count == 0)
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 140), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
              return CEnumerator.ReturnCode.SetToFailed;
            }

            // PathFinder fills dtPath with the successor paths of the target stage and also
            // returns terminalStageId and iQueueNo by reference. A result of -1 fails with message
            // 138.
            if ((int)PathFinder(ref dtPath, iTeamId, int.Parse(dsStages.Rows[iStageIndex]["STAGE_ID"].ToString()), CEnumerator.Workflow.Predecessor_Successor.successor, ref terminalStageId, ref iQueueNo, iRunId, 0, null) == -1)
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileServer, 138), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
              return CEnumerator.ReturnCode.SetToFailed;
            }
            // Routing is forced when no open forward path (STATUS 0, PATH_DIRECTION 1) leads to a
            // stage other than the current one. Failing that, it is forced when the template's
            // APPROVAL_OF_PARALLEL_STAGES is not 1, or when the operation is Redirect or
            // GeneratedForwarded (&& binds tighter than ||). For example, an open parallel path
            // with flag 1 and Approved leaves forceRoute as it was.
            if (dtPath.Select("STATUS=0 AND PATH_DIRECTION=1" + " AND DESTINATION_STAGE_ID <>" + dtStage.Rows[0]["STAGE_ID"].ToString()).Length < 1)
            {
              forceRoute = true;
              approvalOfParallelStages = true;
            }
            else if (int.Parse(dtTeamStageProps.Rows[0]["APPROVAL_OF_PARALLEL_STAGES"].ToString()) != 1 || eOperation != CEnumerator.Workflow.Operations.Approved && eOperation != CEnumerator.Workflow.Operations.AssistRequired)
            {
              forceRoute = true;
              approvalOfParallelStages = true;
            }

            //bulk Forward updation only if stage is in parallel.
            if (approvalOfParallelStages)
            {
              // With the branch being force-routed, the other open parallel stages are shut. Every
              // open path row whose destination is not the current stage, whatever its
              // PATH_DIRECTION, has its stage row disbanded and its resources disbanded, keyed by
              // that row's ROUTING_ID.
              rowsNextStages = dtPath.Select("STATUS=0" + " AND DESTINATION_STAGE_ID <>" + dtStage.Rows[0]["STAGE_ID"].ToString());
              if (rowsNextStages != null && rowsNextStages.Length > 0)
              {
                dsOpComments = rowsNextStages.CopyToDataTable();
                dsTemp = new DataSet();
                dsRevDetails = new DataSet();
                iRevisionNo = -1;
                iUserRevNo = -1;
                entryVersion = -1;
                // All three revision values are reset to -1 before this read. A missing row
                // therefore drops the optional fields instead of reusing numbers from the earlier
                // read.
                if ((int)GetRevisionDetails(iRunId, ref dsRevDetails) != -1)
                {
                  if (dsRevDetails.Tables[0].Rows.Count > 0)
                  {
                    int.TryParse(dsRevDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevisionNo);
                    int.TryParse(dsRevDetails.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iUserRevNo);
                    int.TryParse(dsRevDetails.Tables[0].Rows[0]["VERSION_NO"].ToString(), out entryVersion);
                  }
                }
                else
                {
                  return eReturnValue;
                }
                CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToString((int)CEnumerator.Workflow.StageStatus.Disbanded), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "CLOSED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "CONSIDER_ENTRY", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (iUserRevNo >= 0)
                {
                  CSQLManager.MakeParm(ref dsTemp, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Number, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                if (entryVersion >= 0)
                {
                  CSQLManager.MakeParm(ref dsTemp, "VERSION_NO", CEnumerator.DBManager.DataTypes.Number, entryVersion.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                dsLookup = new DataSet();
                CSQLManager.MakeParm(ref dsLookup, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Workflow.ResourceStatus.Disbanded).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsLookup, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsLookup, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv, true), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsLookup, "PERCENT_USER_COMPLETED", CEnumerator.DBManager.DataTypes.Number, "100", CEnumerator.DBManager.DBOperators.Equal);
                for (int iOpIndex = 0; iOpIndex < dsOpComments.Rows.Count; iOpIndex++)
                {
                  iexParmList = new List<string>();
                  iexParmList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTemp));
                  iexParmList.Add(iRunId.ToString());
                  iexParmList.Add(dsOpComments.Rows[iOpIndex]["ROUTING_ID"].ToString());
                  iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1003, iexParmList));
                  iexParmList = new List<string>();
                  iexParmList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsLookup));
                  iexParmList.Add(iRunId.ToString());
                  iexParmList.Add(dsOpComments.Rows[iOpIndex]["ROUTING_ID"].ToString());
                  // The same resource-type rule as for the current stage: when the level flag is
                  // 1, Cc entries of the parallel branch are closed too.
                  if (iforceCloseCcStageExit == 1)
                  {
                    iexParmList.Add(((int)CEnumerator.Workflow.ResourceType.Resource).ToString() + "," + ((int)CEnumerator.Workflow.ResourceType.Cc).ToString());
                  }
                  else
                  {
                    iexParmList.Add(((int)CEnumerator.Workflow.ResourceType.Resource).ToString());
                  }
                  iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1008, iexParmList));
                }
              }
            }
          }

          if (forceRoute)
          {
            // For Initial workflows the new stage row takes its approval mode, stage type and user
            // access from the team template loaded in this iteration. For other types, approval
            // mode and stage type come from the INPUT_STAGES row and user access is 0.
            if (eWFType == CEnumerator.Workflow.WorkflowType.Initial)
            {
              if (CanNextStageBeExternal(iRunId, iRoutingId, int.Parse(dsStages.Rows[iStageIndex]["STAGE_ID"].ToString())))
              {
                nextStageExt = 1;
              }
              approvalOfStage = int.Parse(dtTeamStageProps.Rows[0]["APPROVAL_OF_STAGE"].ToString());
              stageType = int.Parse(dtTeamStageProps.Rows[0]["STAGE_TYPE"].ToString());
              usrAccess = int.Parse(dtTeamStageProps.Rows[0]["USR_ACCESS"].ToString());
            }
            else
            {
              // External flag for a non-Initial stage: a current stage of type 2 gives -1, a
              // current stage whose IS_EXTERNAL is already -1 gives 1, and otherwise
              // CanNextStageBeExternal decides. nextStageExt starts at 0 and is not reset per
              // stage, so a stage where no branch assigns it keeps the previous stage's value.
              if (int.Parse(dtStage.Rows[0]["STAGE_TYPE"].ToString()) == 2)
              {
                nextStageExt = -1;
              }
              else if (int.Parse(dtStage.Rows[0]["IS_EXTERNAL"].ToString()) == -1)//Forwared in determine action
              {
                nextStageExt = 1;
              }
              else if (CanNextStageBeExternal(iRunId, iRoutingId, int.Parse(dsStages.Rows[iStageIndex]["STAGE_ID"].ToString())))
              {
                nextStageExt = 1;
              }

              stageType = int.Parse(dsStages.Rows[iStageIndex]["STAGE_TYPE"].ToString());
              approvalOfStage = int.Parse(dsStages.Rows[iStageIndex]["APPROVAL_OF_STAGE"].ToString());
              usrAccess = 0;
            }

            // Statements 2006 and 2011 for this run and stage are queued ahead of the resource
            // inserts below, so they run before them in the batch. They are added only when the
            // caller sent an INPUT_RESOURCES table.
            if (oDsInput.Tables.Contains("INPUT_RESOURCES"))
            {
              iexParmList = new List<string>();
              iexParmList.Add(iRunId.ToString());
              iexParmList.Add(dsStages.Rows[iStageIndex]["STAGE_ID"].ToString());
              iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 2006, iexParmList));
              iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 2011, iexParmList));
            }
            // The stage's existing resource list decides MANUALLY_ADDED below and supplies the
            // LOCK_SEQUENCE that is carried over.
            GetWFRunStageResources(iRunId, Convert.ToInt32(dsStages.Rows[iStageIndex]["STAGE_ID"]), ref dsStageResources);

            //Stage resource lists
            rowsInputResources = oDsInput.Tables["INPUT_RESOURCES"].Select("STAGE_ID = " + dsStages.Rows[iStageIndex]["STAGE_ID"].ToString());
            if (rowsInputResources != null && rowsInputResources.Length > 0)
            {
              for (int iInResIndex = 0; iInResIndex < rowsInputResources.Length; iInResIndex++)
              {
                rowsStageResources = null;
                // Resource rows go to WF_RUN_STAGE_RES_LIST with their sequence, send-mail 0 and
                // the plan date if it parses. A login not yet listed as a Resource of this stage
                // gets MANUALLY_ADDED 1, and an existing non-blank LOCK_SEQUENCE is kept. If
                // dsStageResources is null, rowsStageResources stays null and neither flag is set.
                if (int.Parse(rowsInputResources[iInResIndex]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.Resource)
                {
                  dsTemp = new DataSet();
                  CSQLManager.MakeParm(ref dsTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  CSQLManager.MakeParm(ref dsTemp, "STAGE_ID", CEnumerator.DBManager.DataTypes.Number, rowsInputResources[iInResIndex]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  CSQLManager.MakeParm(ref dsTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, rowsInputResources[iInResIndex]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  CSQLManager.MakeParm(ref dsTemp, "SEQUENCE", CEnumerator.DBManager.DataTypes.Number, rowsInputResources[iInResIndex]["SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  if (DateTime.TryParse(rowsInputResources[iInResIndex]["PLAN_DATE"].ToString(), out planDate))
                  {
                    CSQLManager.MakeParm(ref dsTemp, "PLAN_DATE", CEnumerator.DBManager.DataTypes.Date, planDate.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  }
                  CSQLManager.MakeParm(ref dsTemp, "SEND_MAIL", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);
                  if (dsStageResources != null)
                  {
                    rowsStageResources = dsStageResources.Tables[0].Select("LOGIN_NAME='" + rowsInputResources[iInResIndex]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND RESOURCE_TYPE=" + (int)CEnumerator.Workflow.ResourceType.Resource);
                  }
                  if (rowsStageResources != null && rowsStageResources.Length == 0)
                  {
                    CSQLManager.MakeParm(ref dsTemp, "MANUALLY_ADDED", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.Equal);
                  }
                  if (rowsStageResources != null && rowsStageResources.Length > 0 && rowsStageResources[0]["LOCK_SEQUENCE"].ToString().Trim().Length > 0)
                  {
                    CSQLManager.MakeParm(ref dsTemp, "LOCK_SEQUENCE", CEnumerator.DBManager.DataTypes.Number, rowsStageResources[0]["LOCK_SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  }
                  iexSQLList.Add(CSQLManager.GetSQL("WF_RUN_STAGE_RES_LIST", dsTemp));
                }
                else if (int.Parse(rowsInputResources[iInResIndex]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.Cc)
                {
                  dsTemp = new DataSet();
                  CSQLManager.MakeParm(ref dsTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  CSQLManager.MakeParm(ref dsTemp, "STAGE_ID", CEnumerator.DBManager.DataTypes.Number, rowsInputResources[iInResIndex]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  CSQLManager.MakeParm(ref dsTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, rowsInputResources[iInResIndex]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  if (dsStageResources != null)
                  {
                    rowsStageResources = dsStageResources.Tables[0].Select("LOGIN_NAME='" + rowsInputResources[iInResIndex]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND RESOURCE_TYPE=" + (int)CEnumerator.Workflow.ResourceType.Cc);
                  }
                  if (rowsStageResources != null && rowsStageResources.Length == 0)
                  {
                    CSQLManager.MakeParm(ref dsTemp, "MANUALLY_ADDED", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.Equal);
                  }
                  iexSQLList.Add(CSQLManager.GetSQL("WF_RUN_STAGE_CC_RES_LIST", dsTemp));
                }
              }
            }

            //Get the routing Id
            iNewRoutingId = GetNextId(CEnumerator.Workflow.Identifiers.RoutingId);
            dsStages.Rows[iStageIndex]["ROUTING_ID"] = iNewRoutingId;
            if (oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_ID"))
            {
              oDsInput.Tables["INPUT_STAGES"].Select("PROCESS_ID=" + processId)[iStageIndex]["ROUTING_ID"] = iNewRoutingId;
            }
            //Stage Status
            dsRevDetails = new DataSet();
            iRevisionNo = -1;
            iUserRevNo = -1;
            entryVersion = -1;
            // Revision values are read again for every activated stage, so the new stage row
            // carries the numbers current at that point. An error from GetRevisionDetails stops
            // the routing with no message.
            if ((int)GetRevisionDetails(iRunId, ref dsRevDetails) != -1)
            {
              if (dsRevDetails.Tables[0].Rows.Count > 0)
              {
                int.TryParse(dsRevDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevisionNo);
                int.TryParse(dsRevDetails.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iUserRevNo);
                int.TryParse(dsRevDetails.Tables[0].Rows[0]["VERSION_NO"].ToString(), out entryVersion);
              }
            }
            else
            {
              return eReturnValue;
            }

            // The new stage row is Active, not held and CONSIDER_ENTRY 1, and uses the approval
            // mode, stage type and external flag chosen above. RESPONSE is copied only when the
            // input stage has a non-empty value.
            dsTemp = new DataSet();
            CSQLManager.MakeParm(ref dsTemp, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iNewRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "STAGE_ID", CEnumerator.DBManager.DataTypes.Number, dsStages.Rows[iStageIndex]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToString((int)CEnumerator.Workflow.StageStatus.Active), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "IS_HELD", CEnumerator.DBManager.DataTypes.Number, Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "ACTIVATED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "CONSIDER_ENTRY", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.Number, approvalOfStage.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Number, stageType.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "IS_EXTERNAL", CEnumerator.DBManager.DataTypes.Number, nextStageExt.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            CSQLManager.MakeParm(ref dsTemp, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            if (iUserRevNo >= 0)
            {
              CSQLManager.MakeParm(ref dsTemp, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Number, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            }
            if (entryVersion >= 0)
            {
              CSQLManager.MakeParm(ref dsTemp, "VERSION_NO", CEnumerator.DBManager.DataTypes.Number, entryVersion.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            }
            if (dsStages.Columns.Contains("RESPONSE") && dsStages.Rows[iStageIndex]["RESPONSE"] != DBNull.Value && dsStages.Rows[iStageIndex]["RESPONSE"].ToString().Length > 0)
            {
              CSQLManager.MakeParm(ref dsTemp, "RESPONSE", CEnumerator.DBManager.DataTypes.Number, dsStages.Rows[iStageIndex]["RESPONSE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
            }
            iexSQLList.Add(CSQLManager.GetSQL("WF_RUN_STAGE_STATUS", dsTemp));
            receiversCommentsId = -1;
            // The activated stage's comments come from its own INPUT_STAGES row, picked by the
            // same position rule as the routing id. They go through the same reuse, lookup or
            // insert steps as the closing comment, and the resulting id is attached to each
            // history row of this stage.
            DataRow drInputStage = oDsInput.Tables["INPUT_STAGES"].Select("PROCESS_ID=" + processId)[iStageIndex];
            if (!string.IsNullOrEmpty(drInputStage["ROUTING_COMMENTS"].ToString()))
            {
              if (oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID")
            && !string.IsNullOrEmpty(drInputStage["ROUTING_COMMENTS_ID"].ToString())
            && int.Parse(drInputStage["ROUTING_COMMENTS_ID"].ToString()) > 0)
              {
                receiversCommentsId = int.Parse(drInputStage["ROUTING_COMMENTS_ID"].ToString());
              }
              else
              {
                //Get the message content id
                dsMessageContent = new DataSet();
                iexParmList = new List<string>();
                iexParmList.Add(drInputStage["ROUTING_COMMENTS"].ToString().Length.ToString());
                iexParmList.Add(drInputStage["ROUTING_COMMENTS"].ToString());
                dsMessageContent = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 175, iexParmList));

                if (dsMessageContent != null && dsMessageContent.Tables.Count > 0 && dsMessageContent.Tables[0].Rows.Count > 0)
                {
                  int.TryParse(dsMessageContent.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out receiversCommentsId);
                }
                else
                {
                  messageContentId = GetNextId(CEnumerator.Workflow.Identifiers.MessageContentId);

                  dsTemp = new DataSet();
                  CSQLManager.MakeParm(ref dsTemp, "MESSAGE_CONTENT_ID", CEnumerator.DBManager.DataTypes.Number, messageContentId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  CSQLManager.MakeParm(ref dsTemp, "MESSAGE_CONTENT", CEnumerator.DBManager.DataTypes.Text, drInputStage["ROUTING_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  CSQLManager.MakeParm(ref dsTemp, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  CSQLManager.MakeParm(ref dsTemp, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Objects.Workflow).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  if (oDBManager.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", dsTemp)) != CEnumerator.ReturnCode.Success)
                  {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileServer, 26), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
                    return CEnumerator.ReturnCode.SetToFailed;
                  }
                  receiversCommentsId = messageContentId;
                  oUtility.ScheduledProcessRequest(messageContentId, CEnumerator.Objects.Workflow, 3, 0);
                }
                if (receiversCommentsId > 0)
                {
                  if (!oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                  {
                    oDsInput.Tables["INPUT_STAGES"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                  }
                  drInputStage["ROUTING_COMMENTS_ID"] = receiversCommentsId;
                  oDsInput.AcceptChanges();
                }
              }
            }

            //Get the routing Status
            rowsResources = oDsInput.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + dsStages.Rows[iStageIndex]["STAGE_ID"].ToString(), "RESOURCE_TYPE DESC");
            if (rowsResources != null)
            {
              // Sub ids are handed out consecutively from the returned start value, one per
              // resource. With a start of 40 and three rows, the entries get 40, 41 and 42, and
              // the same numbers are written back to the input rows.
              iNextRoutingSubId = GetNextRoutingSubId(iRunId, rowsResources.Length);

              for (int iResIndex = 0; iResIndex < rowsResources.Length; iResIndex++)
              {
                //Resource history
                dsTemp = new DataSet();
                CSQLManager.MakeParm(ref dsTemp, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iNewRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, Convert.ToString(iNextRoutingSubId + iResIndex), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Resource entries are marked guided (1) and all other types unguided (0). REQUEST
                // takes the stage's task text for resources and the Cc task text for everyone
                // else.
                CSQLManager.MakeParm(ref dsTemp, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Number, int.Parse(rowsResources[iResIndex]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.Resource ? "1" : "0", CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "SENT_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "SENT_DATE", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "SENT_TO_STAGE_ID", CEnumerator.DBManager.DataTypes.Number, dsStages.Rows[iStageIndex]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "SENT_TO", CEnumerator.DBManager.DataTypes.Text, rowsResources[iResIndex]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToString((int)CEnumerator.Workflow.ResourceStatus.Active), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "PROGRESS_MODE", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.Equal);
                if (receiversCommentsId != -1)
                {
                  CSQLManager.MakeParm(ref dsTemp, "ROUTING_COMMENTS_ID", CEnumerator.DBManager.DataTypes.Number, receiversCommentsId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref dsTemp, "USR_ACCESS", CEnumerator.DBManager.DataTypes.Number, usrAccess.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                sResUser = int.Parse(rowsResources[iResIndex]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.Resource ? dsStages.Rows[iStageIndex]["TASK_FOR_NEXT_STAGE"].ToString() : dsStages.Rows[iStageIndex]["TASK_FOR_NEXT_STAGE_CC_USER"].ToString();
                CSQLManager.MakeParm(ref dsTemp, "REQUEST", CEnumerator.DBManager.DataTypes.Text, sResUser, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "ALERT_STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToString((int)CEnumerator.Workflow.ResourceStatus.Active), CEnumerator.DBManager.DBOperators.Equal);
                // SEQUENCE is written only for sequential approval. When the stage has exactly one
                // Resource row, that resource gets 1 whatever the input says; for example, an
                // input sequence of 3 is stored as 1. With several Resources, and for Cc rows, the
                // input SEQUENCE is used.
                if (approvalOfStage == (int)CEnumerator.Workflow.ApprovalOfStage.Sequence)
                {
                  if (oDsInput.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + dsStages.Rows[iStageIndex]["STAGE_ID"].ToString() + " AND RESOURCE_TYPE=" + (int)CEnumerator.Workflow.ResourceType.Resource).Length == 1 && int.Parse(rowsResources[iResIndex]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.Resource)
                  {
                    CSQLManager.MakeParm(ref dsTemp, "SEQUENCE", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.Equal);
                  }
                  else
                  {
                    CSQLManager.MakeParm(ref dsTemp, "SEQUENCE", CEnumerator.DBManager.DataTypes.Number, rowsResources[iResIndex]["SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                  }
                }

                if ((int.Parse(rowsResources[iResIndex]["RESOURCE_TYPE"].ToString()) == (int)CEnumerator.Workflow.ResourceType.Resource) && DateTime.TryParse(rowsResources[iResIndex]["PLAN_DATE"].ToString(), out planDate))
                {
                  CSQLManager.MakeParm(ref dsTemp, "PLAN_DATE", CEnumerator.DBManager.DataTypes.Date, planDate.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                // Each new entry points back to the entry being left: the current routing id, the
                // possibly replaced iRoutingSubId and the current stage id.
                CSQLManager.MakeParm(ref dsTemp, "FROM_ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "FROM_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingSubId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "FROM_STAGE_ID", CEnumerator.DBManager.DataTypes.Number, int.Parse(dtStage.Rows[0]["STAGE_ID"].ToString()).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.Number, rowsResources[iResIndex]["RESOURCE_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "WF_OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsTemp, "EXTERNAL_OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, rowsResources[iResIndex]["EXTERNAL_OPERATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                iexSQLList.Add(CSQLManager.GetSQL("WF_RUN_ROUTING_HISTORY", dsTemp));

                // Select returns the table's own rows, so these writes land in INPUT_RESOURCES
                // itself, and the caller's dataset now carries the new routing id and sub id for
                // each resource.
                rowsResources[iResIndex]["ROUTING_ID"] = iNewRoutingId;
                rowsResources[iResIndex]["ROUTING_SUB_ID"] = iNextRoutingSubId + iResIndex;
              }
              iexParmList = new List<string>();
              iexParmList.Add(iRunId.ToString());
              iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1032, iexParmList));
              iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1033, iexParmList));

              // For stages not approved in sequence, statement 1020 is queued for this run and
              // stage. Its SET clause is built from a SEQUENCE parameter whose value is null.
              if (approvalOfStage != (int)CEnumerator.Workflow.ApprovalOfStage.Sequence)
              {
                dsTemp = new DataSet();
                CSQLManager.MakeParm(ref dsTemp, "SEQUENCE", CEnumerator.DBManager.DataTypes.Number, null, CEnumerator.DBManager.DBOperators.Equal);
                iexParmList = new List<string>();
                iexParmList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTemp));
                iexParmList.Add(iRunId.ToString());
                iexParmList.Add(dsStages.Rows[iStageIndex]["STAGE_ID"].ToString());
                iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1020, iexParmList));
              }
            }
            // A GateKeeping stage always requests a Distribution transmittal queue. A
            // MultipleDoers stage requests one only when the run's object needs a final
            // transmittal; for History workflows it also needs IS_FINAL_TRANSMITTAL 1 on the first
            // INPUT_STAGES row.
            if (stageType == (int)CEnumerator.Workflow.StageType.GateKeeping)
            {
              transQueue = true;
              eQType = CEnumerator.Transmittal.QueueType.Distribution;
            }
            else if (stageType == (int)CEnumerator.Workflow.StageType.MultipleDoers)
            {
              if (eWFType == CEnumerator.Workflow.WorkflowType.Initial || (eWFType == CEnumerator.Workflow.WorkflowType.History && int.TryParse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["IS_FINAL_TRANSMITTAL"].ToString(), out forMultiFunctions) && forMultiFunctions == 1))
              {
                CTransmittal multiDoerTransmittal = new CTransmittal(ref moBaton);
                if (multiDoerTransmittal.IsFinalTransmittalNeeded(int.Parse(dtRunDetails.Rows[0]["OBJECT_ID"].ToString()), (CEnumerator.Objects)CSQLManager.GetObjectTypeId(dtRunDetails.Rows[0]["OBJECT_TYPE"].ToString())))
                {
                  transQueue = true;
                  eQType = CEnumerator.Transmittal.QueueType.MultipleDoers;
                }
              }
            }

            if (transQueue)
            {
              CTransmittal transmittalQueue = new CTransmittal(ref moBaton);
              queueId = transmittalQueue.GetNextId(CEnumerator.Transmittal.Identifiers.QueueId);
              // NEXT_STAGE_USER_COUNT counts the Resource rows across the whole INPUT_RESOURCES
              // table, not just this stage's rows.
              nextStageUserCount = oDsInput.Tables["INPUT_RESOURCES"].Select("RESOURCE_TYPE=" + ((int)CEnumerator.Workflow.ResourceType.Resource)).Length;
              dsTemp = new DataSet();
              CSQLManager.MakeParm(ref dsTemp, "QUEUE_ID", CEnumerator.DBManager.DataTypes.Number, queueId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text, dtRunDetails.Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, dtRunDetails.Rows[0]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32(CEnumerator.Transmittal.ObjectStatus.Active).ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "QUEUE_TYPE", CEnumerator.DBManager.DataTypes.Number, Convert.ToString((int)eQType), CEnumerator.DBManager.DBOperators.Equal);
              // The queue row links the entry being left (iRoutingId, iRoutingSubId) to the first
              // entry of the new stage (iNewRoutingId, iNextRoutingSubId). GUIDED_UNGUIDED is 1
              // for Initial workflows and 0 otherwise.
              CSQLManager.MakeParm(ref dsTemp, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "CREATED_DATE", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.SecondInv), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingSubId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "NEXT_ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iNewRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "NEXT_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, iNextRoutingSubId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Number, eWFType == CEnumerator.Workflow.WorkflowType.Initial ? "1" : "0", CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref dsTemp, "NEXT_STAGE_USER_COUNT", CEnumerator.DBManager.DataTypes.Number, nextStageUserCount.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              iexSQLList.Add(CSQLManager.GetSQL("TRANS_QUEUE", dsTemp));
            }
          }
          // Statements 1021, 1023 and 1024 are queued with the new routing id once one has been
          // assigned. Because forceRoute stays true once set, every stage from the first forced
          // one onward has its own id here.
          if (iNewRoutingId > 0)
          {
            iexParmList = new List<string>();
            iexParmList.Add(iNewRoutingId.ToString());
            iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1021, iexParmList));
            iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1023, iexParmList));
            iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1024, iexParmList));
          }

        }

        // The transmittal check runs only for a redirect or when the stage being left has
        // STAGE_TYPE 4. In every other case checkTransmittal is cleared.
        if (eOperation != CEnumerator.Workflow.Operations.Redirect && int.Parse(dtStage.Rows[0]["STAGE_TYPE"].ToString())!= 4)
        {
          checkTransmittal = false;
        }

        //Sending transmittal
        if (checkTransmittal && IsTransmittalAvailableInStage(iRunId, iRoutingId, ref transStatus))
        {
          if (transStatus == CEnumerator.Transmittal.ObjectStatus.Active)
          {
            iexParmList = new List<string>();
            iexParmList.Add(int.Parse(dtRunDetails.Rows[0]["OBJECT_ID"].ToString()).ToString());
            iexParmList.Add(dtRunDetails.Rows[0]["OBJECT_TYPE"].ToString());
            iexParmList.Add(iRoutingId.ToString());
            iexSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Transmittal, 2001, iexParmList));
          }
          else if (transStatus == CEnumerator.Transmittal.ObjectStatus.UnderApproval)
          {
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 131), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
            return CEnumerator.ReturnCode.SetToFailed;
          }
        }
        // All queued statements go to ExecuteSQL in a single call. An early return anywhere above
        // leaves them unexecuted, apart from comment content already inserted directly. A failure
        // here reports message 26.
        if (iexSQLList.Count > 0 && oDBManager.ExecuteSQL(iexSQLList) != CEnumerator.ReturnCode.Success)
        {
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileServer, 26), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
          return CEnumerator.ReturnCode.SetToFailed;
        }

        // File-origin sharing runs only when no stage was force-routed and resources were
        // supplied. DocMgmt statement 403 (object type 0) or 404 (type 1) is given the object id,
        // the resource logins and the current user id, and it returns file and origin rows. Each
        // returned file is then passed to ManageFileOrigin.
        if (!forceRoute && oDsInput.Tables.Contains("INPUT_RESOURCES") && oDsInput.Tables["INPUT_RESOURCES"].Rows.Count > 0)
        {
          //****Below coding is to use 4.1 file security functionality, to put all the files in 'act' to have 'read' permission
          RevisionDetails = new DataSet();
          RevisionDetails = oDocument.GetSchemaManageFileOrigin();
          if (!RevisionDetails.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SECURITY"))
          {
            RevisionDetails.Tables["INPUT_MAIN"].Columns.Add("SKIP_SECURITY", typeof(int));
          }
          ouOriginalIds = new List<int>();
          dsOriginalUsers = new DataSet();
          iexParmList = new List<string>();
          iexParmList.Add(objectId.ToString());
          // Each resource login is wrapped in the marker text shown, and the results are joined
          // with commas into one parameter. The current user's id goes last.
          iexParmList.Add(string.Join(",", oDsInput.Tables["INPUT_RESOURCES"].AsEnumerable().Select(x => "N*_NCS_SINGLE_QUOTES_*" + x.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*").ToList()));
          iexParmList.Add(moBaton.iUserId.ToString());

          if (objectType == 0)
          {
            dsOriginalUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocMgmt, 403, iexParmList));
          }
          else if (objectType == 1)
          {
            dsOriginalUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocMgmt, 404, iexParmList));
          }

          if (dsOriginalUsers != null && dsOriginalUsers.Tables.Count > 0 && dsOriginalUsers.Tables[0].Rows.Count > 0)
          {
            // Distinct file ids group the returned origin rows, so ManageFileOrigin is called once
            // per file with all of that file's origins.
            ouOriginalIds = dsOriginalUsers.Tables[0].AsEnumerable().Select(x => x.Field<int>("FILE_ID")).Distinct().ToList();

            for (int i = 0; i < ouOriginalIds.Count; i++)
            {
              iFileID = ouOriginalIds[i];
              // Clear empties every table of the schema dataset, so each call carries only its own
              // INPUT_MAIN row (PROCESS_ID 1, FILE_ID, SKIP_SECURITY) and its own origin rows with
              // SHARE_TYPE 3.
              RevisionDetails.Clear();
              sPermissionsChange = RevisionDetails.Tables["INPUT_MAIN"].NewRow();
              sPermissionsChange["PROCESS_ID"] = 1;
              sPermissionsChange["FILE_ID"] = iFileID;
              sPermissionsChange["SKIP_SECURITY"] = "1";
              RevisionDetails.Tables["INPUT_MAIN"].Rows.Add(sPermissionsChange);

              foreach (DataRow drfileorigin in (dsOriginalUsers.Tables[0].AsEnumerable().Where(x => x.Field<int>("FILE_ID") == iFileID)).ToArray())
              {
                _ = int.TryParse(drfileorigin["ORIGIN_ID"].ToString(), out iOriginId);
                sPermissionsChange = RevisionDetails.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                sPermissionsChange["PROCESS_ID"] = 1;
                sPermissionsChange["ORIGIN_ID"] = iOriginId;
                sPermissionsChange["SHARE_TYPE"] = 3;
                RevisionDetails.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(sPermissionsChange);
              }
              // A -1 from ManageFileOrigin returns SetToFailed with no message. Files handled
              // before it are not revisited, and the batch has already been passed to ExecuteSQL.
              if ((int)oDocument.ManageFileOrigin(RevisionDetails) == -1)
              {
                return eReturnValue;
              }
            }
          }
        }

        //3. Start the stage set associated with the routing id
        if (RobosAvailable(iRunId, iTeamId, int.Parse(dtStage.Rows[0]["STAGE_ID"].ToString()), CEnumerator.Workflow.RobosActivateOn.Exit, ref nodeIds))
        {
          // Exit robos of the stage being left are started with the current routing id. A -1
          // result fails the routing unless the robo reported approved.
          for (int iNodeIndex = 0; iNodeIndex < nodeIds.Count; iNodeIndex++)
          {
            if ((int)ActivateRobos(nodeIds[iNodeIndex], iRunId, iRoutingId, ref approved, CEnumerator.Workflow.RobosActivateOn.Exit, oDsInput) == -1 && approved == false && approved == false)
            {
              return CEnumerator.ReturnCode.SetToFailed;
            }
          }
        }

        // Only stages that received a routing id in the loop, which means the force-routed ones,
        // get their entry robos started, each with its own new routing id.
        rowsCurStage = dsStages.Select("ROUTING_ID IS NOT NULL");

        for (int iStageIndex = 0; iStageIndex < rowsCurStage.Length; iStageIndex++)
        {
          if (RobosAvailable(iRunId, iTeamId, int.Parse(rowsCurStage[iStageIndex]["STAGE_ID"].ToString()), CEnumerator.Workflow.RobosActivateOn.Enter, ref nodeIds))
          {
            for (int iNodeIndex = 0; iNodeIndex < nodeIds.Count; iNodeIndex++)
            {
              if ((int)ActivateRobos(nodeIds[iNodeIndex], iRunId, int.Parse(rowsCurStage[iStageIndex]["ROUTING_ID"].ToString()), ref approved, CEnumerator.Workflow.RobosActivateOn.Enter, oDsInput) == -1 && approved == false && approved == false)
              {
                return CEnumerator.ReturnCode.SetToFailed;
              }
            }
          }
        }

        //  Scheduled work/assign delegation
        if (forceRoute)
        {
          dsTemp = new DataSet();
          // Scheduled reassignment is checked for every INPUT_STAGES row, not only those with the
          // current PROCESS_ID, against the entry being left. dsTemp is created once and passed by
          // ref to each check and delegation run.
          for (int iStageIndex = 0; iStageIndex < oDsInput.Tables["INPUT_STAGES"].Rows.Count; iStageIndex++)
          {
            _ = int.TryParse(oDsInput.Tables["INPUT_STAGES"].Rows[iStageIndex]["STAGE_ID"].ToString(), out iStageId);
            if (IsScheduledReassignAvailable(iRunId, iRoutingId, iRoutingSubId, iStageId, ref dsTemp, -1) && (int)WFOperations(CEnumerator.Workflow.Operations.RUN_DELEGATION, ref dsTemp, lsShortMessages) == -1)
            {
              // When a delegation fails, the last message is moved behind message 110. A list
              // ending [..., X] becomes [..., message 110, X], so the general text comes before
              // the specific error.
              errMsg = moBaton.Messages[moBaton.Messages.Count - 1];
              moBaton.Messages[moBaton.Messages.Count - 1] = (string)CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 110);
              moBaton.Messages.Add(errMsg);
              return CEnumerator.ReturnCode.SetToFailed;
            }
          }

          // updating workflow completion status %
          if ((int)UpdatePercentage(iRunId, iNewRoutingId, eOperation) == -1)
          {
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 63), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
            return CEnumerator.ReturnCode.SetToFailed;
          }
        }
        //If Success then error_code becomes 0
        eReturnValue = CEnumerator.ReturnCode.Success;
        CChecklist globalChecklistT = new CChecklist(ref moBaton);
        globchktxh = new ChecklistTransactionHeader();
        globchktxh.OBJECT_ID = objectId;
        globchktxh.OBJECT_TYPE = objectType;
        globalChecklistT.TriggerChecklist(globchktxh);
      }
      catch (Exception oex)
      {
        // The SQL list is reused as the argument list for Workflow message 1, which carries the
        // exception text; the method then returns SetToFailed instead of throwing.
        iexSQLList = new List<string>();
        iexSQLList.Add(oex.Message);
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 1, iexSQLList), Source: "", ModuleId: -1, MenuId: -1, iReverseExeSequence: 1, optMessageType: CEnumerator.MessageType.Any);
        eReturnValue = CEnumerator.ReturnCode.SetToFailed;
      }
      finally
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

        // These references are set to null after the exit trace; nothing is disposed here.
        oTools = null;
        iexSQLList = null;
        iexParmList = null;
        dsTemp = null;
        dsRevDetails = null;
        dtPath = null;
        nodeIds = null;
        oDBManager = null;
        oDiagnostics = null;
        dsLookup = null;
        dsOpComments = null;
        dtRunDetails = null;
        dsStages = null;
        rowsNextStages = null;
        rowsCurStage = null;
        dtStage = null;
        routingHist = null;
        dtTeamStageProps = null;
        dtRoutingHistory = null;
        rowsResources = null;
        dsRoutingDetails = null;
        lsShortMessages = null;
        oDocument = null;
        RevisionDetails = null;
        sPermissionsChange = null;
        ouOriginalIds = null;
        dsOriginalUsers = null;
      }
      // Returns Success only when every step in the try block completed; otherwise SetToFailed.
      return eReturnValue;
    }
  }
}
