/*
 * Writes workflow operation-log entries for one run. The method first checks the arguments
 * required by the given operation, then maps the operation to a numeric operation type and a
 * past-tense verb. It runs one of several named queries to fetch the routing rows the operation
 * touched, and for each row it resolves the object type, the revision details for documents and
 * tasks, and a readable description built from stage names and resource lists. One OPERATION_LOG
 * insert is built per row, and all of them run together in a single ExecuteSQL call at the end.
 * Failures are reported through moBaton.Messages, and the caller receives a return code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using System.Data;
using Wrench_Utilities;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region WORKFLOW_OPERATIONS
        /// <summary>
        /// Logs the operations happens in workflow 
        /// </summary>
        /// <param name="iRunId"></param>
        /// <param name="eOperation"></param>
        /// <param name="iFromRoutingId"></param>
        /// <param name="iFromRoutingSubId"></param>
        /// <param name="oDtResource">Remove and added resources should be passed</param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode LogOperation(int iRunId, Wrench_Shared.CEnumerator.Workflow.Operations eOperation, DataTable oDtResource, int iFromRoutingId = -1, int iFromRoutingSubId = -1, int iSourceStageId = -1)
        {
            // The diagnostics object is started in the try block and ended in finally, so the pair
            // is always closed, even on the early Success return.
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            // Starts as Failure and only changes through ExecuteSQL or the empty-result branch, so
            // any exception or a null dataset reports Failure.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            // Defaults to Parallel and is only recomputed in the last description branch, where
            // GetWorkflowType derives it from the row's team id.
            CEnumerator.Workflow.WorkflowType eWorkflowType = CEnumerator.Workflow.WorkflowType.Parallel;
            List<string> oSQLList = new List<string>();
            string sSQL = string.Empty;
            string sDesc = string.Empty;
            string sDescription = string.Empty;
            string sCurrentDate = string.Empty;
            string sObjectType = string.Empty;
            string sStageName = string.Empty;
            string sDocNo = string.Empty;
            List<string> oStrUserlist = null;
            List<string> oStrParam = null;
            DataSet oDs = null;
            DataTable oDt = null;
            DataSet oDsParameter = null;
            DataSet oDsStage = null;
            // Not reset per row; int.TryParse writes 0 when OBJECT_ID cannot be parsed.
            int iObjectId = -1;
            int iRevNo = 0;
            int iVersionNo = 0;
            int nObjectType = -1;
            // Stays -1 for any operation the switch below has no case for, and that value is
            // written to OPERATION_TYPE.
            int nObjectOperation = -1;
            int iWFType = -1;
            DataRow[] oRows = null;
            try
            {
                // Marks the start of this call for diagnostics; the matching End is in finally.
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region INPUT VALIDATION
                // These two operations are never logged. The early return still passes through
                // finally, so diagnostics are closed.
                if (eOperation == CEnumerator.Workflow.Operations.MarkAsDeleted || eOperation == CEnumerator.Workflow.Operations.Unmark)
                {
                    return CEnumerator.ReturnCode.Success;
                }
                // Send fetches its rows by run id alone, so only a positive run id is required.
                if (eOperation == CEnumerator.Workflow.Operations.Send && iRunId <= 0)
                {
                    // Every validation failure throws; the catch below turns it into a message on
                    // moBaton and a Failure result, so nothing is logged.
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowMsgs.INVALID_PARAMS)));
                }
                // Redirect needs both the run and the routing it came from, because its query is
                // keyed on both.
                if (eOperation == CEnumerator.Workflow.Operations.Redirect)
                {
                    if (iRunId <= 0 || iFromRoutingId <= 0)
                    {
                        throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowMsgs.INVALID_PARAMS)));
                    }
                }
                // These operations target a single routing entry, so run, routing and routing sub
                // id must all be positive.
                if (eOperation == CEnumerator.Workflow.Operations.Complete || eOperation == CEnumerator.Workflow.Operations.Hold ||
                    eOperation == CEnumerator.Workflow.Operations.Resume || eOperation == CEnumerator.Workflow.Operations.Acknowledge ||
                    eOperation == CEnumerator.Workflow.Operations.Close || eOperation == CEnumerator.Workflow.Operations.CloseAsRegretted)
                {
                    if (iRunId <= 0 || iFromRoutingId <= 0 || iRunId <= 0 || iFromRoutingSubId <= 0)
                    {
                        throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowMsgs.INVALID_PARAMS)));
                    }
                }
                // ReAssign accepts either a routing id or a source stage id. For example,
                // iFromRoutingId = -1 with iSourceStageId = 7 passes, and the stage name is later
                // looked up by stage instead of by routing.
                if (eOperation == CEnumerator.Workflow.Operations.ReAssign)
                {
                    if (iRunId <= 0 || (iFromRoutingId <= 0 && iSourceStageId <= 0))
                    {
                        throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowMsgs.INVALID_PARAMS)));
                    }
                }
                // Flush is keyed by run id only.
                if (eOperation == CEnumerator.Workflow.Operations.Flush && iRunId <= 0 )
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowMsgs.INVALID_PARAMS)));
                }
                #endregion

                #region GET_LOG_DESCRIPTION
                // Runs before the queries because the Redirect and default queries take
                // nObjectOperation as a parameter. ForceSend shares Send's code and verb, and
                // CloseAsRegretted shares Close's code but gets its own verb.
                switch (eOperation)
                {
                    case CEnumerator.Workflow.Operations.Send:
                        nObjectOperation = (int)CEnumerator.OperationType.Send;
                        sDesc = "Sent";
                        break;
                    case CEnumerator.Workflow.Operations.ForceSend:
                        nObjectOperation = (int)CEnumerator.OperationType.Send;
                        sDesc = "Sent";
                        break;
                    case CEnumerator.Workflow.Operations.Forward:
                        nObjectOperation = (int)CEnumerator.OperationType.Forward;
                        sDesc = "Forwarded";
                        break;
                    case CEnumerator.Workflow.Operations.BypassStep:
                        nObjectOperation = (int)CEnumerator.OperationType.Bypass;
                        sDesc = "bypassed";
                        break;
                    case CEnumerator.Workflow.Operations.Redirect:
                        nObjectOperation = (int)CEnumerator.OperationType.Redirect;
                        sDesc = "Redirected";
                        break;
                    case CEnumerator.Workflow.Operations.ReAssign:
                        nObjectOperation = (int)CEnumerator.OperationType.ReAssign;
                        sDesc = "Reassigned";
                        break;
                    case CEnumerator.Workflow.Operations.AutoSend:
                        nObjectOperation = (int)CEnumerator.OperationType.AutoSend;
                        sDesc = "AutoSent";
                        break;
                    case CEnumerator.Workflow.Operations.Flush:
                        nObjectOperation = (int)CEnumerator.OperationType.Flush;
                        sDesc = "Flushed";
                        break;
                    case CEnumerator.Workflow.Operations.Acknowledge:
                        // Acknowledge is recorded under the PendingAck operation type, not under a
                        // type of its own.
                        nObjectOperation = (int)CEnumerator.OperationType.PendingAck;
                        sDesc = "Acknowledged";
                        break;
                    case CEnumerator.Workflow.Operations.Hold:
                        nObjectOperation = (int)CEnumerator.OperationType.Hold;
                        sDesc = "Holded";
                        break;
                    case CEnumerator.Workflow.Operations.Resume:
                        nObjectOperation = (int)CEnumerator.OperationType.Resume;
                        sDesc = "Resumed";
                        break;
                    case CEnumerator.Workflow.Operations.Complete:
                        nObjectOperation = (int)CEnumerator.OperationType.Complete;
                        sDesc = "Completed";
                        break;
                    case CEnumerator.Workflow.Operations.Close:
                        nObjectOperation = (int)CEnumerator.OperationType.Close;
                        sDesc = "Closed";
                        break;
                    case CEnumerator.Workflow.Operations.CloseAsRegretted:
                        nObjectOperation = (int)CEnumerator.OperationType.Close;
                        sDesc = "Regreted";
                        break;
                }
                #endregion

                #region GET_PARAM
                // Send is not tied to one routing, so this query can return several routing rows,
                // and each one becomes its own log entry.
                if (eOperation == CEnumerator.Workflow.Operations.Send) //Fetch data by rundid alone
                {
                    oStrParam = new List<string>();
                    oStrParam.Add(iRunId.ToString());
                    oDBManager = new CDBManager(ref moBaton);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetOperationLogDesc, oStrParam);
                    // Narrows the select list to the columns the loop reads; ROUTING_SUB_ID is
                    // needed for the insert parameter further down.
                    sSQL = CSQLManager.FilterFields(sSQL, "OBJECT_TYPE, OBJECT_ID,WF_TEAM_ID,ROUTING_ID, ROUTING_SUB_ID");
                    oDs = oDBManager.GetData(sSQL);
                }
                else if (eOperation == CEnumerator.Workflow.Operations.ReAssign)
                {
                    oStrParam = new List<string>();
                    oStrParam.Add(iRunId.ToString());
                    oStrParam.Add(iSourceStageId.ToString());

                    oDBManager = new CDBManager(ref moBaton);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetOperationLogDescByStage, oStrParam);
                    // ROUTING_SUB_ID is left out here, which is why the insert skips that
                    // parameter for ReAssign.
                    sSQL = CSQLManager.FilterFields(sSQL, "OBJECT_TYPE, OBJECT_ID,WF_TEAM_ID,ROUTING_ID");
                    oDs = oDBManager.GetData(sSQL);
                }
                else if (eOperation == CEnumerator.Workflow.Operations.Flush) //Fetch data by rundid alone
                {
                    oStrParam = new List<string>();
                    oStrParam.Add(iRunId.ToString());
                    oDBManager = new CDBManager(ref moBaton);
                    // No column filter is applied, so the loop relies on this query already
                    // returning OBJECT_TYPE, OBJECT_ID, WF_TEAM_ID, ROUTING_ID and ROUTING_SUB_ID.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetOperationLogDescForFlush, oStrParam);
                    oDs = oDBManager.GetData(sSQL);
                }
                else if (eOperation == CEnumerator.Workflow.Operations.Redirect)
                {
                    oStrParam = new List<string>();
                    oStrParam.Add(iRunId.ToString());
                    oStrParam.Add(iFromRoutingId.ToString());
                    // The operation type is part of the Redirect lookup, so the switch above must
                    // already have set it.
                    oStrParam.Add(nObjectOperation.ToString());

                    oDBManager = new CDBManager(ref moBaton);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetOperationLogDescForRedirect, oStrParam);
                    sSQL = CSQLManager.FilterFields(sSQL, "OBJECT_TYPE, OBJECT_ID,WF_TEAM_ID, ROUTING_ID, ROUTING_SUB_ID");
                    oDs = oDBManager.GetData(sSQL);
                }
                else if (eOperation == CEnumerator.Workflow.Operations.Resume || eOperation == CEnumerator.Workflow.Operations.Hold ||
                    eOperation == CEnumerator.Workflow.Operations.Acknowledge || eOperation == CEnumerator.Workflow.Operations.Complete ||
                    eOperation == CEnumerator.Workflow.Operations.Close || eOperation == CEnumerator.Workflow.Operations.CloseAsRegretted)
                {
                    // Scoped to a single routing entry through run, routing and sub id, matching
                    // the stricter validation for these operations.
                    oStrParam = new List<string>();
                    oStrParam.Add(iRunId.ToString());
                    oStrParam.Add(iFromRoutingId.ToString());
                    oStrParam.Add(iFromRoutingSubId.ToString());

                    oDBManager = new CDBManager(ref moBaton);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetOperationLogDescForIndividualRouting, oStrParam);
                    sSQL = CSQLManager.FilterFields(sSQL, "OBJECT_TYPE, OBJECT_ID,WF_TEAM_ID,ROUTING_ID, ROUTING_SUB_ID");
                    oDs = oDBManager.GetData(sSQL);
                }
                else 
                {
                    //Other operations we can directly get data from routing Id 
                    //(revision no also we can get )
                    oStrParam = new List<string>();
                    // Reached by any operation not matched above, such as ForceSend, Forward,
                    // BypassStep and AutoSend; it uses the caller's routing ids together with the
                    // operation type.
                    oStrParam.Add(iRunId.ToString());
                    oStrParam.Add(iFromRoutingId.ToString());
                    oStrParam.Add(iFromRoutingSubId.ToString());
                    oStrParam.Add(nObjectOperation.ToString());
                    oDBManager = new CDBManager(ref moBaton);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetOperationLogDescByRouting, oStrParam);
                    sSQL = CSQLManager.FilterFields(sSQL, "OBJECT_TYPE, OBJECT_ID,WF_TEAM_ID, ROUTING_ID, ROUTING_SUB_ID");
                    oDs = oDBManager.GetData(sSQL);
                }
                #endregion
                // A null dataset skips all logging and leaves the result at Failure.
                if (oDs != null)
                {
                    // An empty result is reported as DevelopmentError in the else branch, not as
                    // Failure.
                    if (oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        // Taken once before the loop, so every entry written by one call carries
                        // the same LOG_TIME.
                        sCurrentDate = new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Second);
                        for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                        {
                            // Per-row values are cleared so that a row without document or task
                            // details logs empty or zero values instead of the previous row's.
                            sDescription = string.Empty;
                            iRevNo = 0;
                            iVersionNo = 0;
                            sDocNo = string.Empty;
                            // The OBJECT_TYPE text is converted through GetObjectTypeId and
                            // reparsed. Rows whose result is negative produce no log entry at all.
                            int.TryParse(CSQLManager.GetObjectTypeId(oDs.Tables[0].Rows[i]["OBJECT_TYPE"].ToString().Trim()).ToString(), out nObjectType);
                            if (nObjectType >= 0)
                            {
                                int.TryParse(oDs.Tables[0].Rows[i]["OBJECT_ID"].ToString(), out iObjectId);

                                #region PART_BINDING
                                // Only Document and Task read their properties. iRevNo, iVersionNo
                                // and sDocNo are reset for every row, so for other types they
                                // are 0, 0 and an empty string.
                                switch (nObjectType)
                                {
                                    // Documents supply the revision, the version and the document
                                    // number from the first properties row. The label keeps a
                                    // trailing space so that concatenations like "Document is
                                    // sent" read correctly.
                                    case (int)CEnumerator.WorkflowObjects.Document:
                                        sObjectType = "Document ";
                                        CDocument oDocument = new CDocument(ref moBaton);
                                        oDt = oDocument.GetProperties(iObjectId);
                                        if (oDt != null && oDt.Rows.Count > 0)
                                        {
                                            int.TryParse(oDt.Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                                            int.TryParse(oDt.Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                                            sDocNo = oDt.Rows[0]["DOC_NO"].ToString();
                                        }

                                        break;
                                    // Tasks supply a revision and use the task name as the number;
                                    // iVersionNo stays 0.
                                    case (int)CEnumerator.WorkflowObjects.Task:
                                        sObjectType = "Task ";
                                        CWorkBreakdownStructure oTask = new CWorkBreakdownStructure(ref moBaton);
                                        oDt = oTask.GetProperties_Task(iObjectId);
                                        if (oDt != null && oDt.Rows.Count > 0)
                                        {
                                            int.TryParse(oDt.Rows[0]["TASK_REVNO"].ToString(), out iRevNo);
                                            sDocNo = oDt.Rows[0]["TASK_NAME"].ToString();
                                        }
                                        break;
                                    // Change requests, change notes, MOMs, parts and BOMs only set
                                    // a label, so their entries log revision 0, version 0 and an
                                    // empty number.
                                    case (int)CEnumerator.WorkflowObjects.ChangeRequest:
                                        sObjectType = "CR ";
                                        break;
                                    case (int)CEnumerator.WorkflowObjects.ChangeNote:
                                        sObjectType = "CN ";
                                        break;
                                    case (int)CEnumerator.WorkflowObjects.MOM:
                                        sObjectType = "MOM ";
                                        break;
                                    case (int)CEnumerator.WorkflowObjects.Parts:
                                        sObjectType = "Part ";
                                        break;
                                    case (int)CEnumerator.WorkflowObjects.BOM:
                                        sObjectType = "BOM ";
                                        break;
                                }
                                #endregion

                                #region LOG_BINDING
                                // A fresh manager is created for every row, and the one from the
                                // last processed row is the one that executes the collected
                                // inserts.
                                oDBManager = new CDBManager(ref moBaton);
                                // The team id serves two purposes: GetWorkflowType uses it as the
                                // key for the workflow type, and the ReAssign stage-by-id lookup
                                // uses it as a parameter.
                                int.TryParse(oDs.Tables[0].Rows[i]["WF_TEAM_ID"].ToString(), out iWFType);
                                if (eOperation == CEnumerator.Workflow.Operations.ReAssign)
                                {
                                    oStrParam = new List<string>();
                                    // When a routing is known, the stage is resolved by run and
                                    // routing; otherwise it is resolved by team id and the source
                                    // stage.
                                    if (iFromRoutingId > 0)
                                    {
                                        oStrParam.Add(iRunId.ToString());
                                        oStrParam.Add(iFromRoutingId.ToString());
                                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetStageName, oStrParam);
                                    }
                                    else
                                    {
                                        oStrParam.Add(iWFType.ToString());
                                        oStrParam.Add(iSourceStageId.ToString());
                                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetStageNameByStageID, oStrParam);
                                    }
                                    sSQL = CSQLManager.FilterFields(sSQL, "STAGE_NAME");
                                    oDsStage = oDBManager.GetData(sSQL);
                                    if (oDsStage != null && oDsStage.Tables.Count > 0 && oDsStage.Tables[0].Rows.Count > 0)
                                    {
                                        // Without resource rows the description stays empty, but
                                        // the entry is still inserted.
                                        if (oDtResource != null && oDtResource.Rows.Count > 0)
                                        {
                                            oStrUserlist = new List<string>();
                                            // ADD_REMOVE 0 means added and 1 means removed. For
                                            // example, rows A(0) and B(1) with stage S give
                                            // "Resources A added to stage S. Resources B removed
                                            // from stage S."
                                            oRows = oDtResource.Select("ADD_REMOVE = 0");
                                            if (oRows.Length > 0)
                                            {
                                                for (int r = 0; r < oRows.Length; r++)
                                                {
                                                    oStrUserlist.Add(oRows[r]["USER_NAME"].ToString());
                                                }
                                                // The ReAssign text reads USER_NAME, while the other
                                                // branches read LOGIN_NAME, so the resource table
                                                // must carry the column that matches the operation.
                                                sDescription = "Resources " + String.Join(",", oStrUserlist.ToArray()) + " added to stage " + oDsStage.Tables[0].Rows[0]["STAGE_NAME"].ToString() + ". ";
                                            }
                                            oStrUserlist = new List<string>();
                                            oRows = oDtResource.Select("ADD_REMOVE = 1");
                                            if (oRows.Length > 0)
                                            {
                                                for (int r = 0; r < oRows.Length; r++)
                                                {
                                                    oStrUserlist.Add(oRows[r]["USER_NAME"].ToString());
                                                }
                                                // Appends with += so that the added and removed
                                                // sentences both appear when both kinds of rows
                                                // exist.
                                                sDescription += "Resources " + String.Join(",", oStrUserlist.ToArray()) + " removed from stage " + oDsStage.Tables[0].Rows[0]["STAGE_NAME"].ToString() + ".";
                                            }
                                        }
                                    }
                                }
                                else if (eOperation == CEnumerator.Workflow.Operations.Flush)
                                {
                                    // Built from the label and the number. For a document "D1"
                                    // this yields "Workflow of the Document  D1 Flushed", with a
                                    // double space because the label ends in a space.
                                    sDescription = "Workflow of the " + sObjectType + " " + sDocNo + " " + sDesc;
                                }
                                else if (eOperation == CEnumerator.Workflow.Operations.Resume || eOperation == CEnumerator.Workflow.Operations.Hold ||
                                    eOperation == CEnumerator.Workflow.Operations.Acknowledge || eOperation == CEnumerator.Workflow.Operations.Complete ||
                                    eOperation == CEnumerator.Workflow.Operations.Close || eOperation == CEnumerator.Workflow.Operations.CloseAsRegretted)
                                {
                                    // The stage is resolved from the caller's routing id, which
                                    // validation has already required to be positive.
                                    oStrParam = new List<string>();
                                    oStrParam.Add(iRunId.ToString());
                                    oStrParam.Add(iFromRoutingId.ToString());
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetStageName, oStrParam);
                                    sSQL = CSQLManager.FilterFields(sSQL, "STAGE_NAME");
                                    oDsStage = oDBManager.GetData(sSQL);
                                    if (oDsStage != null && oDsStage.Tables.Count > 0 && oDsStage.Tables[0].Rows.Count > 0)
                                    {
                                        // If the stage lookup returns nothing, the description
                                        // stays empty and the entry is still written.
                                        sDescription = sObjectType + " " + sDocNo + " " + "is " + sDesc + " by user " + moBaton.msLoginName +
                                            " in the stage " + oDsStage.Tables[0].Rows[0]["STAGE_NAME"].ToString();
                                    }
                                }
                                else
                                {
                                    // Decides between wording that lists users (Parallel) and
                                    // wording that names stages.
                                    eWorkflowType = GetWorkflowType(iWFType);

                                    oStrParam = new List<string>();
                                    oStrParam.Add(iRunId.ToString());
                                    // Send has no caller routing, so each row's own ROUTING_ID
                                    // selects its stage; the other operations use the caller's
                                    // routing.
                                    if (eOperation == CEnumerator.Workflow.Operations.Send)
                                    {
                                        oStrParam.Add(oDs.Tables[0].Rows[i]["ROUTING_ID"].ToString());
                                    }
                                    else
                                    {
                                        oStrParam.Add(iFromRoutingId.ToString());
                                    }
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetStageName, oStrParam);
                                    sSQL = CSQLManager.FilterFields(sSQL, "STAGE_NAME");
                                    oDsStage = oDBManager.GetData(sSQL);
                                    if (oDsStage != null && oDsStage.Tables.Count > 0 && oDsStage.Tables[0].Rows.Count > 0)
                                    {
                                        #region  LOG-DESCRIPTION_BINDING
                                        // Forward lists every resource row's LOGIN_NAME with no
                                        // filtering by resource type. For example, Parallel gives
                                        // "Document is forwarded to 'a,b'."
                                        if (eOperation == CEnumerator.Workflow.Operations.Forward)
                                        {
                                            sDescription = string.Empty;
                                            oStrUserlist = new List<string>();
                                            for (int r = 0; r < oDtResource.Rows.Count; r++)
                                            {
                                                oStrUserlist.Add(oDtResource.Rows[r]["LOGIN_NAME"].ToString());
                                            }
                                            if (eWorkflowType == CEnumerator.Workflow.WorkflowType.Parallel)
                                            {
                                                sDescription = sObjectType + "is forwarded to '" + String.Join(",", oStrUserlist.ToArray()) + "'.";
                                            }
                                            else
                                            {
                                                sDescription = sObjectType + "is forwarded from the stage '" + oDsStage.Tables[0].Rows[0]["STAGE_NAME"].ToString() +
                                               "' to '" + String.Join(",", oStrUserlist.ToArray()) + "'.";
                                            }
                                        }
                                        else if (eOperation == CEnumerator.Workflow.Operations.Send)
                                        {
                                            sDescription = string.Empty;
                                            // For Parallel sends, only user-type resources are
                                            // named.
                                            if (eWorkflowType == CEnumerator.Workflow.WorkflowType.Parallel && oDtResource != null && oDtResource.Rows.Count > 0)
                                            {
                                                oStrUserlist = new List<string>();
                                                oRows = oDtResource.Select("RESOURCE_TYPE=" + (int)CEnumerator.ResourceType.User);
                                                // Replaces the local resource table with the
                                                // filtered rows, or with an empty copy of the same
                                                // columns when none match. This replacement persists
                                                // for the later rows of the loop.
                                                oDtResource = oRows.Length > 0 ? oRows.CopyToDataTable() : oDtResource.Clone();
                                                for (int r = 0; r < oDtResource.Rows.Count; r++)
                                                {
                                                    oStrUserlist.Add(oDtResource.Rows[r]["LOGIN_NAME"].ToString());
                                                }
                                                if (oStrUserlist.Count > 0)
                                                    sDescription = sObjectType + "is sent to '" + String.Join(",", oStrUserlist.ToArray()) + "'.";
                                            }
                                            // Falls back to naming the stage when the workflow is
                                            // not Parallel or no user resources were found.
                                            if (sDescription.Length == 0)
                                            {
                                                sDescription = sObjectType + "is sent to the stage '" + oDsStage.Tables[0].Rows[0]["STAGE_NAME"].ToString() + "'.";
                                            }
                                        }
                                        else
                                        {
                                            // The source stage name is saved here because oDsStage
                                            // is reused for the target stage lookup.
                                            sStageName = oDsStage.Tables[0].Rows[0]["STAGE_NAME"].ToString();

                                            //Get the toward stagename
                                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WorkFlowCollection.GetTowardStageName, oStrParam);
                                            // Reuses the run and routing parameters to fetch the
                                            // target stage; its STAGE_NAME column is read below
                                            // without a field filter.
                                            oDsStage = oDBManager.GetData(sSQL);

                                            // If no target stage is found, the description stays
                                            // empty for this row.
                                            if (oDsStage != null && oDsStage.Tables.Count > 0 && oDsStage.Tables[0].Rows.Count > 0)
                                            {
                                                sDescription = string.Empty;

                                                //Check whether it is parallel and return the users list
                                                if (eWorkflowType == CEnumerator.Workflow.WorkflowType.Parallel && oDtResource != null && oDtResource.Rows.Count > 0)
                                                {
                                                    oStrUserlist = new List<string>();
                                                    oRows = oDtResource.Select("RESOURCE_TYPE=" + (int)CEnumerator.ResourceType.User);
                                                    oDtResource = oRows.Length > 0 ? oRows.CopyToDataTable() : oDtResource.Clone();
                                                    for (int r = 0; r < oDtResource.Rows.Count; r++)
                                                    {
                                                        oStrUserlist.Add(oDtResource.Rows[r]["LOGIN_NAME"].ToString());
                                                    }
                                                    // Example: "Task is Redirected to 'a,b'." The verb
                                                    // comes from sDesc, so BypassStep produces the
                                                    // lower-case "bypassed".
                                                    if (oStrUserlist.Count > 0)
                                                        sDescription = sObjectType + "is " + sDesc + " to '" + String.Join(",", oStrUserlist.ToArray()) + "'.";
                                                }
                                                if (sDescription.Length == 0)
                                                {
                                                    // Example: "Document is Redirected from the stage
                                                    // 'Review' to 'Approval'."
                                                    sDescription = sObjectType + "is " + sDesc + " from the stage '" + sStageName +
                                                    "' to '" + oDsStage.Tables[0].Rows[0]["STAGE_NAME"].ToString() + "'.";
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                #endregion

                                #region INSERT-LOG
                                // Cleared so that MakeParm starts a new parameter set for each
                                // row, instead of adding to the previous row's set.
                                oDsParameter = null;
                                CSQLManager.MakeParm(ref oDsParameter, "OPERATION_TYPE",
                                    CEnumerator.DBManager.DataTypes.Number, nObjectOperation.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                                CSQLManager.MakeParm(ref oDsParameter, "OBJECT_TYPE",
                                    CEnumerator.DBManager.DataTypes.Number, nObjectType.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                                CSQLManager.MakeParm(ref oDsParameter, "OBJECT_ID",
                                    CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                                // The routing id comes from the fetched row, not from the caller,
                                // so each entry points at the routing it describes.
                                CSQLManager.MakeParm(ref oDsParameter, "ROUTING_ID",
                             CEnumerator.DBManager.DataTypes.Number, oDs.Tables[0].Rows[i]["ROUTING_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);

                                // The ReAssign query does not select ROUTING_SUB_ID, so reading
                                // that column would fail; the parameter is skipped instead.
                                if (eOperation != CEnumerator.Workflow.Operations.ReAssign)
                                {
                                    CSQLManager.MakeParm(ref oDsParameter, "ROUTING_SUB_ID",
                                CEnumerator.DBManager.DataTypes.Number, oDs.Tables[0].Rows[i]["ROUTING_SUB_ID"].ToString(),
                                   CEnumerator.DBManager.DBOperators.Equal);
                                }

                                // Stays 0 for any object type other than Document and Task.
                                CSQLManager.MakeParm(ref oDsParameter, "REVISION_NO",
                                CEnumerator.DBManager.DataTypes.Number, iRevNo.ToString(),
                                   CEnumerator.DBManager.DBOperators.Equal);

                                CSQLManager.MakeParm(ref oDsParameter, "VERSION_NO",
                                 CEnumerator.DBManager.DataTypes.Number, iVersionNo.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                                CSQLManager.MakeParm(ref oDsParameter, "LOGIN_NAME",
                                CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(),
                                   CEnumerator.DBManager.DBOperators.Equal);
                                // The shared timestamp taken before the loop.
                                CSQLManager.MakeParm(ref oDsParameter, "LOG_TIME",
                                CEnumerator.DBManager.DataTypes.String, sCurrentDate,
                                  CEnumerator.DBManager.DBOperators.Equal);

                                CSQLManager.MakeParm(ref oDsParameter, "DESCRIPTION",
                                CEnumerator.DBManager.DataTypes.String, sDescription,
                                  CEnumerator.DBManager.DBOperators.Equal);

                                // The IP_ADDRESS column is filled from the workstation id held on
                                // moBaton.
                                CSQLManager.MakeParm(ref oDsParameter, "IP_ADDRESS",
                                CEnumerator.DBManager.DataTypes.String, moBaton.msWorkStationID,
                                  CEnumerator.DBManager.DBOperators.Equal);

                                CSQLManager.MakeParm(ref oDsParameter, "RUN_ID",
                            CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(),
                              CEnumerator.DBManager.DBOperators.Equal);

                                // Builds an insert for OPERATION_LOG from the collected
                                // parameters. It is only queued here; nothing runs until after the
                                // loop.
                                sSQL = CSQLManager.GetSQL("OPERATION_LOG", oDsParameter);
                                oSQLList.Add(sSQL);
                                #endregion
                            }
                        }
                        // All queued inserts run in a single call, and its code becomes the
                        // result.
                        eReturnCode = oDBManager.ExecuteSQL(oSQLList);
                    }
                    else
                    {
                        // The query succeeded but returned no rows, so nothing was logged and the
                        // caller receives DevelopmentError.
                        eReturnCode = CEnumerator.ReturnCode.DevelopmentError;
                    }
                }
            }
            catch (Exception oException)
            {
                // Any exception, including a validation failure or an error inside ExecuteSQL, is
                // recorded as a message and leaves the result at Failure.
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                // Closes the diagnostics started at entry on every path: early return, normal
                // completion or exception.
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oSQLList = null;
                oDBManager = null;
                oStrParam = null;
                oDs = null;
                oDsParameter = null;
                oDt = null;
                oDia = null;
                oDsStage = null;
                // Only clears the local reference to the caller's table; any filtered copy made
                // during Send or the other operations is released with it.
                oDtResource = null;
                oStrUserlist = null;
            }
            // Success, Failure, DevelopmentError or whatever ExecuteSQL reported.
            return eReturnCode;
        }
        #endregion WORKFLOW_OPERATIONS
    }
}
