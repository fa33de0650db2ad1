/*
 * Validates a request to remove related items from a task, in two independent passes that both
 * return Fail unless every check passes. ValidateDataRemoveRelatedItem checks only the shape of
 * the input DataSet. ValidateRemoveRelatedItem applies rules against stored data: the task's
 * status, its existing In/Out WBS links, the caller's UpdTaskWbs permission, and, for routing
 * items, the state of the linked workflow. Both report through moBaton.Messages, and the status,
 * permission and workflow rule failures also write a row to the input's PROCESS_DETAILS table. Any
 * exception is turned into message 1 carrying the exception text, and the method returns Fail.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        //=============================================
        Wrench_Shared.CEnumerator.ReturnCode ValidateDataRemoveRelatedItem(System.Data.DataSet oDsInput)
        {
            // The diagnostics object is paired with the EndOfMethod call in finally, so every
            // exit, including a thrown exception, closes the trace.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode;
            List<string> sValues = null;
            List<CMessage> oMessageCollection = null;
            string sValidate = string.Empty;
            string sMandatoryFields = string.Empty;
            string sDateFields = string.Empty;
            bool bValidFormat = false;
            bool bValidFormat1 = false;
            // Defaults to Fail, so only the explicit success branch below can change the outcome.
            oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Fail;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                if (oDsInput != null)
                {
                    oMessageCollection = new List<CMessage>();
                    // Shape checks collect into a local list first, so several problems can be
                    // gathered before any of them is published.
                    CTools oTools = new CTools(ref moBaton);
                    // Fewer than two tables only adds a message to the local collection, and
                    // validation still continues. The collected messages are passed on to
                    // moBaton.Messages after validation.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessageCollection.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 24, null, 1));
                    }
                    // The main table must hold PROCESS_ID and TASK_ID. The same two names are also
                    // passed as the last argument of the call below.
                    sValidate = "INPUT_MAIN";
                    sMandatoryFields = "PROCESS_ID,TASK_ID";
                    sDateFields = "PROCESS_ID,TASK_ID";
                    bValidFormat = oTools.ValidateInputDataTable(CEnumerator.Modules.PROCESSTASK, ref oMessageCollection, ref oDsInput, sValidate, sMandatoryFields, sDateFields);
                    // The removal list table must hold PROCESS_ID, OBJECT_ID and OBJECT_TYPE for
                    // every item. The overload used here is given no sixth argument.
                    sValidate = "INPUT_TASK_RELATED_ITEMS_REMOVE";
                    sMandatoryFields = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE";
                    bValidFormat1 = oTools.ValidateInputDataTable(CEnumerator.Modules.PROCESSTASK, ref oMessageCollection, ref oDsInput, sValidate, sMandatoryFields);
                    // Both table checks have already run by this point, so messages from both
                    // tables are collected even when the first one fails. Success requires both
                    // checks to pass. A missing second table only produced message 24 above and
                    // does not by itself block success here.
                    if (bValidFormat & bValidFormat1)
                    {
                        oReturnCode = CEnumerator.ReturnCode.Success;
                    }
                    // Every collected message is published as an Error, whether it came from the
                    // table-count check or from ValidateInputDataTable. An empty list adds
                    // nothing.
                    foreach (CMessage oValidationMessage in oMessageCollection)
                    {
                        moBaton.Messages.Add(oValidationMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    }
                }
                else
                {
                    // A null DataSet reports message 2 and leaves the result at Fail.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                }
            }
            catch (System.Exception exc)
            {
                // The exception text becomes the single parameter of message 1, so the caller sees
                // why validation aborted instead of an unhandled exception.
                sValues = new List<string>();
                sValues.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 1, sValues, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oDiagnostics = null;
                oMessageCollection = null;
                sValues = null;
            }
            return oReturnCode;
        }
        //=============================================
        Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveRelatedItem(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode;
            CDBManager oDbManager;
            CTools oTools;
            CSecurity oSecurity;
            Wrench_Shared.CEnumerator.Task.Status oStatus = CEnumerator.Task.Status.None;
            DataSet oDsTaskRelated = null;
            DataSet oDataSet;
            DataSet oParamDataSet = null;
            DataRow[] oRows = null;
            List<string> sValues = null;
            List<string> oParams = null;
            string sSql = string.Empty;
            CMessage oMessage = null;
            // Stays true unless a rule check blocks removal. Several checks clear it without
            // returning, so every problem in the request can be reported in one call.
            bool bRemove = true;
            int iTaskId = -1;
            int iProcessId = -1;
            int iRoutingStatus = -1;
            oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Fail;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                // The checks short-circuit in order, so Rows[0] is only read once INPUT_MAIN
                // exists and has a row. A TASK_ID that does not parse as an int is treated like
                // missing input.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return oReturnCode;
                }
                int iParsedProcessId;
                // PROCESS_ID is optional here. If it is absent or not an int, iProcessId stays -1,
                // and that value is what the PROCESS_DETAILS rows below receive.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID") && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iParsedProcessId))
                {
                    iProcessId = iParsedProcessId;
                }
                oDbManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // The task's status selects which of the three rule branches below runs.
                oStatus = GetStatus_Task(iTaskId);
                oParams = new List<string>();
                oParams.Add(iTaskId.ToString());
                // Loads the task's existing related-item links, queried by task id. Those rows are
                // what the LINK_TYPE/OBJECT_ID/OBJECT_TYPE filters below search. A task with no
                // links cannot have anything removed, so it fails with message 550.
                oDsTaskRelated = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROCESSTASK, 55, oParams));
                if (oDsTaskRelated == null || oDsTaskRelated.Tables.Count < 1 || oDsTaskRelated.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 550), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    bRemove = false;
                    return oReturnCode;
                }
                // For a completed task, any requested item that is linked Out blocks removal. The
                // loop keeps going, so each such item adds its own message 488 and PROCESS_DETAILS
                // row.
                if (oStatus == CEnumerator.Task.Status.Completed)
                {
                    oParams = new List<string>();
                    oParams.Add(iTaskId.ToString());
                    oDsTaskRelated = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROCESSTASK, 55, oParams));
                    if (oDsTaskRelated == null || oDsTaskRelated.Tables.Count < 1 || oDsTaskRelated.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 550), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        bRemove = false;
                        return oReturnCode;
                    }
                    // Reading INPUT_TASK_RELATED_ITEMS_REMOVE or PROCESS_DETAILS when that table
                    // is absent yields null and throws, which ends in the catch with message 1.
                    for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Count; i++)
                    {
                        // The filter is built from the raw input values. For example, OBJECT_ID 42
                        // and OBJECT_TYPE 3 give "LINK_TYPE = <Out> AND OBJECT_ID = 42 AND
                        // OBJECT_TYPE = 3". An empty value leaves an incomplete expression, Select
                        // throws, and the catch handles it.
                        if (oDsTaskRelated.Tables[0].Select("LINK_TYPE = " + (int)CEnumerator.WBS.ObjectLinkType.Out + " AND OBJECT_ID = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[i]["OBJECT_ID"].ToString() + " AND OBJECT_TYPE = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[i]["OBJECT_TYPE"].ToString()).Length > 0)
                        {
                            oMessage = CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 488);
                            moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, "", CEnumerator.Objects.Task, iTaskId, "TASK", CEnumerator.ReturnCode.Fail, (string)oMessage);
                            bRemove = false;
                        }
                    }
                }
                else if (oStatus == CEnumerator.Task.Status.InProgressWithErrors)
                {
                    // Unlike the completed branch, a task in progress with errors stops at the
                    // first requested item that is linked Out. It reports message 491 once and
                    // returns Fail.
                    for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Count; i++)
                    {
                        if (oDsTaskRelated.Tables[0].Select("LINK_TYPE = " + (int)CEnumerator.WBS.ObjectLinkType.Out + " AND OBJECT_ID = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[i]["OBJECT_ID"].ToString() + " AND OBJECT_TYPE = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[i]["OBJECT_TYPE"].ToString()).Length > 0)
                        {
                            oMessage = CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 491);
                            moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, "", CEnumerator.Objects.Task, iTaskId, "TASK", CEnumerator.ReturnCode.Fail, (string)oMessage);
                            return oReturnCode;
                        }
                    }
                }
                else
                {
                    // Every other status, None included, is allowed to remove items. Removing any
                    // linked item requires UpdTaskWbs on the task for the logged-in user.
                    oSecurity = new CSecurity(ref moBaton);
                    for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Count; i++)
                    {
                        oRows = oDsTaskRelated.Tables[0].Select("LINK_TYPE = " + (int)CEnumerator.WBS.ObjectLinkType.Out + " AND OBJECT_ID = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[i]["OBJECT_ID"].ToString() + " AND OBJECT_TYPE = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[i]["OBJECT_TYPE"].ToString());
                        if (oRows.Length > 0)
                        {
                            // An Out-linked item without the permission is reported with message
                            // 518. The loop still checks the remaining items.
                            if (oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, iTaskId, CEnumerator.Task.Security.UpdTaskWbs, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                            {
                                bRemove = false;
                                oMessage = CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 518);
                                moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, "", CEnumerator.Objects.Task, iTaskId, "Task", CEnumerator.ReturnCode.Fail, (string)oMessage);
                            }
                        }
                        else
                        {
                            // Only reached when the item is not linked Out. An In-linked item
                            // without the permission is reported with message 519. An item that
                            // matches neither link type passes without a permission check.
                            oRows = oDsTaskRelated.Tables[0].Select("LINK_TYPE = " + (int)CEnumerator.WBS.ObjectLinkType.In + " AND OBJECT_ID = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[i]["OBJECT_ID"].ToString() + " AND OBJECT_TYPE = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[i]["OBJECT_TYPE"].ToString());
                            if (oRows.Length > 0 && oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, iTaskId, CEnumerator.Task.Security.UpdTaskWbs, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                            {
                                bRemove = false;
                                oMessage = CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 519);
                                moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, "", CEnumerator.Objects.Task, iTaskId, "Task", CEnumerator.ReturnCode.Fail, (string)oMessage);
                            }
                        }
                    }
                }
                // The second pass runs after any status branch that did not return. It re-reads
                // only the requested items whose OBJECT_TYPE equals the ROUTING value's
                // GetHashCode result.
                oRows = oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Select("OBJECT_TYPE = " + CEnumerator.WBS.ObjectType.ROUTING.GetHashCode());
                int iLinkStatus = -1;
                for (int i = 0; i < oRows.Length; i++)
                {
                    oDataSet = new DataSet();
                    // Builds a filter on OBJECT_ID and TASK_ID that selects the WBS_OBJECTS row
                    // linking this routing to the task, from which LINK_TYPE is read.
                    CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Num, oRows[i]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.IsEqual);
                    CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.Num, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.IsEqual);
                    // A failed lookup only adds a message. The link-type test below still runs
                    // against whatever iLinkStatus currently holds, and the variable is declared
                    // outside the loop.
                    if (oDbManager.GetFieldValue<int>("WBS_OBJECTS", "LINK_TYPE", ref iLinkStatus, oDataSet) == CEnumerator.ReturnCode.Fail)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTAPI, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    }
                    // Only routings linked Out from the task have their workflow state checked.
                    if (iLinkStatus == Convert.ToInt32(CEnumerator.WBS.ObjectLinkType.Out))
                    {
                        //check the status of the workflow
                        oParams = new List<string>();
                        oParams.Add(oRows[i]["OBJECT_ID"].ToString());
                        // Runs workflow query 9 for the routing id, reduced to the four columns
                        // used below.
                        sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 9, oParams), "NEXT_ROUTING_ID,TRANS_STATUS,OBJECT_TYPE,OBJECT_ID");
                        oParamDataSet = oDbManager.GetData(sSql);
                        // A null result or a result with no table stops validation with Fail. A
                        // table with zero rows simply skips the workflow check for this routing.
                        if (oParamDataSet == null || oParamDataSet.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            return oReturnCode;
                        }
                        if (oParamDataSet.Tables[0].Rows.Count > 0)
                        {
                            // && binds tighter than ||. The branch is therefore taken when
                            // OBJECT_TYPE is DOC for any object, or when it is TSK and OBJECT_ID
                            // equals this task. Both string comparisons ignore case.
                            if (string.Compare(oParamDataSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), "DOC", true) == 0 || string.Compare(oParamDataSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), "TSK", true) == 0 && Convert.ToInt32(oParamDataSet.Tables[0].Rows[0]["OBJECT_ID"].ToString()) == iTaskId)
                            {
                                // Outside the Creation transient status, removal is blocked only
                                // if the next routing stage is already Completed.
                                if (int.Parse(oParamDataSet.Tables[0].Rows[0]["TRANS_STATUS"].ToString()) != Convert.ToInt32(CEnumerator.Document.TransientStatus.Creation))
                                {
                                    // The filter is rebuilt so that the stage lookup is keyed on
                                    // ROUTING_ID taken from NEXT_ROUTING_ID.
                                    oDataSet = null;
                                    CSQLManager.MakeParm(ref oDataSet, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Num, oParamDataSet.Tables[0].Rows[0]["NEXT_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.IsEqual);
                                    if (oDbManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "STATUS", ref iRoutingStatus, oDataSet) == CEnumerator.ReturnCode.Fail)
                                    {
                                        // When the stage status cannot be read, message 569 is
                                        // added but bRemove is left unchanged, so this alone does
                                        // not block removal.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 569), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    }
                                    else if (iRoutingStatus == Convert.ToInt32(CEnumerator.Workflow.StageStatus.Completed))
                                    {
                                        bRemove = false;
                                        oMessage = CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 83);
                                        moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, "", CEnumerator.Objects.Task, iTaskId, "TASK", CEnumerator.ReturnCode.Fail, (string)oMessage);
                                    }
                                }
                                else
                                {
                                    // In the Creation transient status, removal is always blocked
                                    // with the same message 83 as a completed stage.
                                    bRemove = false;
                                    oMessage = CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 83);
                                    moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, "", CEnumerator.Objects.Task, iTaskId, "TASK", CEnumerator.ReturnCode.Fail, (string)oMessage);
                                }
                            }
                        }

                    }
                }
                // Reached only if nothing returned early. Success requires that no check above
                // cleared bRemove.
                if (bRemove)
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (System.Exception exc)
            {
                // Any exception, including a bad Select filter or a missing table, becomes message
                // 1 with the exception text. The result stays Fail because the success assignment
                // is the last step in the try.
                sValues = new List<string>();
                sValues.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCESSTASK, 1, sValues, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every early return as well, so the EndOfMethod diagnosis always pairs
                // with the StartOfMethod call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oDiagnostics = null;
                oDbManager = null;
                oDataSet = null;
                oRows = null;
                oParamDataSet = null;
                oParams = null;
                sValues = null;
                oTools = null;
                oSecurity = null;
            }
            return oReturnCode;
        }
        //=============================================
    }
}
