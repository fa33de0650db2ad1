/*
 * Forwards the current routing sub level of a workflow run to one or more users while keeping the
 * run at its present stage. The method validates the input, reserves a block of routing sub ids
 * and reads the run's current stage. It then queues an update that marks the source sub level as
 * forwarded, and queues one history insert per resource row, resolving the forwarding comment to a
 * message content id on the way. The queued statements, including the reference count updates, run
 * as one batch. Only if that batch succeeds does it register checklist trigger users and apply any
 * scheduled reassignment, with all errors reported through moBaton.Messages.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;


namespace PelvaNix
{
    public partial class CWorkflow
    {

        //Event Run Routing Forward

        /// <summary>
        /// This method forwards the routing sub level of the specified run id while the stage remains the same
        /// </summary>
        /// <param name="oDsInput">Dataset containing the specified run id, routing id and users to whom it has to be forwarded along with their can_forward status</param>
        /// <returns>ReturnCode indicating whether the operation has succeeded or failed</returns>        
        private CEnumerator.ReturnCode ProcessForward(System.Data.DataSet oDsInput)
        {
                
            // Entry diagnosis is recorded here, and the matching Leave call in the finally block
            // runs on every exit, including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis();
            
            CDBManager oDbManager;
            CTools oTools;

            // RetCode starts as Failure and is set to Success only once every post-batch step has
            // finished, so a failed batch or a failed checklist call returns Failure without
            // further handling.
            CEnumerator.ReturnCode RetCode = CEnumerator.ReturnCode.Failure;
            DataSet oDs = null;

            
            List<string> oMessages = null;

            List<string> oVariables = null;
            List<string> oQueries = null;
            DateTime oDate;
            int iRunId = 0;
            int iPlanId = 0;
            int iResourcesCount = 0;
            int iRoutingSubId = 0;
            int iToStageId = 0;
            int iFromRoutingSubId = 0;
            DataSet oDsOutput = null;
            DataSet oDsUser = null;
            CChecklist oCheckList = new CChecklist(ref moBaton);
            int iUserId = -1;
            DataSet oDsCheckListTriggerUsers = null;
            int iMessageContentId = -1;
            DataSet oDsMessageContent = null;
            string sErrorMesssage = string.Empty;
            List<Wrench_DataContract.ShortMessage.ShortMessage> oMessageList = new List<Wrench_DataContract.ShortMessage.ShortMessage>();
            CUtility uti = new CUtility(ref moBaton);

            try
            {

                // RUN_ID, ROUTING_ID and ROUTING_SUB_ID must all parse as integers. A missing
                // INPUT_MAIN table or an empty table makes the indexing throw instead, and the
                // catch block turns that into an exception message.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId)
                     || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iPlanId) || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iFromRoutingSubId))
                {
                    
                    ///No input has been specified
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WFBIZ, (int)CEnumerator.EventCodes.SP_No_Input), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure, null);
                    return CEnumerator.ReturnCode.Failure;
                }

                // GetNextRoutingSubId is given the resource count so that one sub id is reserved
                // per recipient. The loop below assigns ids by incrementing from the returned
                // value, so a start of 7 with three users gives 7, 8 and 9.
                oDbManager = new CDBManager(ref moBaton);

                ///Capture count of all on which routing is to be performed
                iResourcesCount = oDsInput.Tables["INPUT_RESOURCES"].Rows.Count;

                ///Get the next routing sub id to be used for operation
                iRoutingSubId = GetNextRoutingSubId(iRunId, iResourcesCount);
                                
                ///Query to get the current stage id of the run
                oDs = new DataSet();

                // These two parameters act as the filter on WF_RUN_STAGE_STATUS. The STAGE_ID read
                // here becomes SENT_TO_STAGE_ID on every new record, which is why the stage does
                // not change.
                CSQLManager.MakeParm(ref oDs, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDs, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iPlanId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                oDbManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "STAGE_ID", ref iToStageId, oDs);

                ///To store the queries to be executed in a batch
                oTools = new CTools(ref moBaton);
                oQueries = new List<string>();
                // oDs is cleared so that MakeParm builds a fresh parameter set, and the RUN_ID and
                // ROUTING_ID filters above are not carried into the SET clause built next.
                oDs = null;
                string sSetStatement = string.Empty;


                ///Update the from sub level to indicate forwarding               
                CSQLManager.MakeParm(ref oDs, "OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, ((Int32)CEnumerator.Workflow.Operations.ForwardingChange_for_Progressing).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // This uses the default GetDate overload, unlike the sent date below, which
                // explicitly passes bClientTimeZone: false.
                CSQLManager.MakeParm(ref oDs, "OPERATION_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDs, "IS_FORWARDED", CEnumerator.DBManager.DataTypes.Number, (1).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                
                // The SET clause is rendered with the client time zone, so the date parameter is
                // formatted with that zone in mind.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                oVariables = new List<string>();

                // The order matters because the variables fill the positional placeholders of
                // UpdateRunRoutingHistory: the SET clause first, then run, routing and the source
                // sub id.
                oVariables.Add(sSetStatement);
                oVariables.Add(iRunId.ToString());
                oVariables.Add(iPlanId.ToString());
                oVariables.Add(iFromRoutingSubId.ToString());


                // The statement is only queued here; it runs together with the inserts in the
                // single batch executed after the loop.
                oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, (int)CEnumerator.SQLBank.WorkFlow.UpdateRunRoutingHistory, oVariables));
                
                // A single timestamp is taken once, so every recipient's record gets the same
                // SENT_DATE, whereas LAST_EDITED_ON is recomputed for each row.
                string sWFOperatedDate = oTools.GetDate(bClientTimeZone: false);

                //Declaring a list to add the iuseridlist.
                List<int> iUserId_list = new List<int>();

                // The column is added to the caller's dataset so that each resource row can carry
                // the sub id it was assigned. Because the dataset is passed by reference, the
                // caller sees these values after the call.
                if (!oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains(("ROUTING_SUB_ID")))
                {
                    DataColumn oColumn = new DataColumn("ROUTING_SUB_ID", typeof(Int32));
                    oColumn.AllowDBNull = true;                    
                    oDsInput.Tables["INPUT_RESOURCES"].Columns.Add(oColumn);
                }

                // Each resource row produces one queued history insert and at most one user id for
                // the checklist step.
                for (int iRowCount = 0; iRowCount < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; iRowCount++)
                {
                    // A value of -1 means no comment applies, and then ROUTING_COMMENTS_ID is left
                    // out of the insert.
                    int iCommentsId = -1;
                    // Comment resolution happens only when ROUTING_COMMENTS has text, and this
                    // column must exist in INPUT_MAIN or the indexing throws.
                    if (!String.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString()))

                    {
                        // see if the comments are existing comments are passed for this forward
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID") && !String.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) && Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) > 0)
                        {
                            // A positive ROUTING_COMMENTS_ID supplied by the caller is reused
                            // directly, so no lookup or insert takes place.
                            iCommentsId = Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString());
                        }
                        else
                        {
                            // look up the message content
                            oDsMessageContent = new DataSet();
                            oVariables = new List<string>();
                            // The text length and the text itself go into the lookup query. Single
                            // quotes are doubled because the text is placed into the SQL string,
                            // so O'Neil becomes O''Neil.
                            oVariables.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString().Length.ToString());
                            oVariables.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString().Replace("'", "''"));
                            // An existing message content row that matches the text is reused
                            // instead of inserting a duplicate.
                            oDsMessageContent = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WF, (int)CEnumerator.SQLBank.WorkFlow.GetMessageContent, oVariables), false);

                            if (oDsMessageContent != null && oDsMessageContent.Tables.Count > 0 && oDsMessageContent.Tables[0].Rows.Count > 0)
                            {
                                // If MESSAGE_CONTENT_ID does not parse, TryParse leaves
                                // iCommentsId at 0 rather than -1.
                                Int32.TryParse(oDsMessageContent.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out iCommentsId);
                            }
                            else
                            {
                                // The new content id comes from the same id generator as the run
                                // routing identifiers.
                                iMessageContentId = GetNextId(CEnumerator.Workflow.Identifiers.WFRunRouting);
                                // insert a new message                                
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "MESSAGE_CONTENT_ID", CEnumerator.DBManager.DataTypes.Number, iMessageContentId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDs, "MESSAGE_CONTENT", CEnumerator.DBManager.DataTypes.CharVar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDs, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDs, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, ((Int32)CEnumerator.Objects.WFRun).ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                // This insert is executed immediately, not queued, so it is
                                // committed independently of the batch that runs after the loop.
                                // If it fails, the method returns at once with an SQL error.
                                if (oDbManager.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", oDs)) != CEnumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FRAMEWORK, CEnumerator.EventCodes.SQL, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure, null);
                                    return CEnumerator.ReturnCode.Failure;
                                }

                                // update the message_content_id on the run_routing
                                iCommentsId = iMessageContentId;

                                // call to index the comments
                                uti.ScheduledProcessRequest(iMessageContentId, CEnumerator.Objects.WFComment, (int)CEnumerator.Workflow.Operations.Create, (int)CEnumerator.Workflow.ScheduledProcesses.Index);
                            }

                            // The resolved id is written back into INPUT_MAIN, so later iterations
                            // of the loop take the reuse branch and do not look up or insert the
                            // same text again for each recipient. AcceptChanges then commits the
                            // edited row state.
                            if (iCommentsId > 0)
                            {
                                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(Int32));
                                }

                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"] = iCommentsId;
                                oDsInput.AcceptChanges();
                            }
                        }
                    }

                    ///Insert all the values as a new record
                    oDs = new DataSet();

                    ///Values common to all rows
                    CSQLManager.MakeParm(ref oDs, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // The run, routing, sub id, stage, sender and sent date parameters are the
                    // same for every recipient, except ROUTING_SUB_ID, which advances by one each
                    // iteration.
                    CSQLManager.MakeParm(ref oDs, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iPlanId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingSubId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "SENT_TO_STAGE_ID", CEnumerator.DBManager.DataTypes.Number, iToStageId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // GUIDED_UNGUIDED and STATUS are both inserted as 0, and the existing comment
                    // marks 0 as incomplete for STATUS.
                    CSQLManager.MakeParm(ref oDs, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Number, Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "SENT_BY", CEnumerator.DBManager.DataTypes.CharVar, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "SENT_DATE", CEnumerator.DBManager.DataTypes.DateTime, sWFOperatedDate, CEnumerator.DBManager.DBOperators.Equals);

                    ///Specific to user
                    CSQLManager.MakeParm(ref oDs, "SENT_TO", CEnumerator.DBManager.DataTypes.CharVar, oDsInput.Tables["INPUT_RESOURCES"].Rows[iRowCount]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    ///Status of the routing record to be set as 0 by default indicating the status as incomplete 
                    CSQLManager.MakeParm(ref oDs, "STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equals);

                    ///Progress and Rework Mode for the routing record of an user
                    CSQLManager.MakeParm(ref oDs, "PROGRESS_MODE", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_RESOURCES"].Rows[iRowCount]["CAN_FORWARD"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    ///Other details of the routing
                    if (iCommentsId != -1)
                    {
                        // This parameter is added only when a comment was resolved. Zero from a
                        // failed parse still passes the -1 check.
                        CSQLManager.MakeParm(ref oDs, "ROUTING_COMMENTS_ID", CEnumerator.DBManager.DataTypes.Number, iCommentsId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }

                    CSQLManager.MakeParm(ref oDs, "USR_ACCESS", CEnumerator.DBManager.DataTypes.Number, Convert.ToString(1), CEnumerator.DBManager.DBOperators.Equals);
                    // The request text comes from INPUT_MAIN, so every forwarded user receives the
                    // same task.
                    CSQLManager.MakeParm(ref oDs, "REQUEST", CEnumerator.DBManager.DataTypes.CharVar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_FOR_FORWARD_USER"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.CharVar, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    // The timestamp is taken per row, so LAST_EDITED_ON can differ slightly
                    // between recipients in one call.
                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(bClientTimeZone: false), CEnumerator.DBManager.DBOperators.Equals);
                    // ALERT_DATE and DUE_DATE are passed through as strings from INPUT_MAIN
                    // without parsing, and they are shared by all recipients.
                    CSQLManager.MakeParm(ref oDs, "ALERT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALERT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "DUE_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DUE_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    ///Default to Incomplete
                    CSQLManager.MakeParm(ref oDs, "ALERT_STATUS", CEnumerator.DBManager.DataTypes.Number, Convert.ToString(0), CEnumerator.DBManager.DBOperators.Equals);

                    //trace setting
                    CSQLManager.MakeParm(ref oDs, "FROM_ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iPlanId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // The source sub id is passed as the raw input string, which is the same value
                    // parsed into iFromRoutingSubId. It links each new record back to the sub
                    // level being forwarded.
                    CSQLManager.MakeParm(ref oDs, "FROM_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // Each new record is typed as a WFU resource sub route.
                    CSQLManager.MakeParm(ref oDs, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.Number, Convert.ToInt32((Int32)CEnumerator.Workflow.ResourceType.WFU).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // PROGRESS_AND_CLOSURE is copied unchanged from INPUT_MAIN for every
                    // recipient.
                    CSQLManager.MakeParm(ref oDs, "PROGRESS_AND_CLOSURE", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_AND_CLOSURE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                
                    // PLAN_DATE is included only when the row's value parses as a DateTime.
                    // Otherwise the column is left out of this insert.
                    if (DateTime.TryParse(oDsInput.Tables["INPUT_RESOURCES"].Rows[iRowCount]["PLAN_DATE"].ToString(),out oDate))
                    {
                        CSQLManager.MakeParm(ref oDs, "PLAN_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_RESOURCES"].Rows[iRowCount]["PLAN_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }

                    // The new records carry the Progress operation, while the source sub level was
                    // marked with ForwardingChange_for_Progressing.
                    CSQLManager.MakeParm(ref oDs, "WF_OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, ((Int32)CEnumerator.Workflow.Operations.Progress).ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    /// check if the purpose has been supplied for progressing record
                    /// if the purpose has not been supplied, the default value will be null
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORWARD_PURPOSE_ID"] != System.DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORWARD_PURPOSE_ID"].ToString().Length > 0)
                    {
                        // A purpose id is added only when it is neither DBNull nor an empty
                        // string.
                        CSQLManager.MakeParm(ref oDs, "FORWARD_PURPOSE_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORWARD_PURPOSE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }

                    // The insert is queued in the same batch as the source update, so all records
                    // are written together.
                    oQueries.Add(CSQLManager.GetSQL("WF_RUN_ROUTING_HISTORY", oDs));

                    // The assigned sub id is recorded on the caller's row before the counter moves
                    // to the next reserved id.
                    oDsInput.Tables["INPUT_RESOURCES"].Rows[iRowCount]["ROUTING_SUB_ID"] = iRoutingSubId;
                    iRoutingSubId++;

                    ///Get the user id for notifications
                    iUserId = -1;
                    // The login name is resolved to a USER_MSTR user id for the checklist step,
                    // and only positive ids are collected.
                    oDsUser = new DataSet();
                    
                    CSQLManager.MakeParm(ref oDsUser, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.CharVar, oDsInput.Tables["INPUT_RESOURCES"].Rows[iRowCount]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    oDbManager.GetFieldValue<Int32>("USER_MSTR", "USER_ID", ref iUserId, oDsUser);
                    if(iUserId > 0)
                    {
                        iUserId_list.Add(iUserId);
                    }
                }

                // Both reference count updates take only the run id, so a single variable list
                // serves both of them.
                oVariables = new List<string>();
                oVariables.Add(iRunId.ToString());

                ///Query to update ref count in WF RUN ROUTING
                oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, (int)CEnumerator.SQLBank.WorkFlow.UpdateWFRunRoutingRefCnt, oVariables));

                ///Query to update ref count in WF RUN ROUTING HISTORY
                oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, (int)CEnumerator.SQLBank.WorkFlow.UpdateWFRunRoutingHistoryRefCnt, oVariables));

                // The whole queued batch runs here: the source update, one insert per recipient
                // and the two reference count updates. Any result other than Success skips the
                // remaining steps and returns Failure.
                if (oDbManager.ExecuteSQL(oQueries) == CEnumerator.ReturnCode.Success)
                {
                    if(iUserId_list.Count > 0)
                    {
                        // These variables are the plan id, the plan graph object type and the
                        // acting login name, used to select the checklist triggers.
                        oVariables = new List<string>();
                        oVariables.Add(iPlanId.ToString());
                        oVariables.Add(((Int32)CEnumerator.Workflow.Objects.WFPlanGraph).ToString());
                        oVariables.Add(moBaton.msLoginName);

                        oDsCheckListTriggerUsers = new DataSet();
                        // The trigger list is fetched once, before the user loop, and is reused
                        // for every collected user.
                        oDsCheckListTriggerUsers = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CEnumerator.SQLBank.Utility.ObjectCheckListTriggerUsers, oVariables), false);

                        // Every collected user is paired with every trigger, so two users and
                        // three triggers give six ManageTriggerUser calls. A result of -1 returns
                        // Failure even though the batch is already committed.
                        for (int iLoopCounter = 0; iLoopCounter < iUserId_list.Count; iLoopCounter++)
                        {
                            if (oDsCheckListTriggerUsers != null && oDsCheckListTriggerUsers.Tables.Count > 0 && oDsCheckListTriggerUsers.Tables[0].Rows.Count > 0)
                            {
                                for (int iCheckListLoopCounter = 0; iCheckListLoopCounter < oDsCheckListTriggerUsers.Tables[0].Rows.Count; iCheckListLoopCounter++)
                                {
                                    if ((Int32)oCheckList.ManageTriggerUser(Convert.ToInt32(oDsCheckListTriggerUsers.Tables[0].Rows[iCheckListLoopCounter]["CHECKLIST_TRIGGER_ID"]), iPlanId, ((Int32)CEnumerator.Workflow.Objects.WFPlanGraph), iUserId_list[iLoopCounter]) == -1)
                                    {
                                        return RetCode;
                                    }
                                }
                            }
                        }                        
                    }

                    // The output dataset is filled by IsScheduledReassignAvailable and then handed
                    // to WFOperations.
                    oDsOutput = new DataSet();

                    if (IsScheduledReassignAvailable(iRunId,iPlanId,iFromRoutingSubId,iToStageId, ref oDsOutput,1))
                    {
                        // When a scheduled reassignment applies, it is carried out as a stage
                        // resource modification with the prepared dataset.
                        if (WFOperations(CEnumerator.Workflow.Operations.RUN_MODIFYSTAGERESOURCE, ref oDsOutput, oMessageList) == CEnumerator.ReturnCode.Failure)
                        {
                            ///Reverse the Error Message for Priority
                            sErrorMesssage = moBaton.Messages[(moBaton.Messages.Count) - 1];
                            // The last two messages are reordered so that the reassign error comes
                            // before its cause. For example, messages ending in X become
                            // ReassignError followed by X.
                            moBaton.Messages[(moBaton.Messages.Count) - 1] = CMsgManager.GetMessage(CEnumerator.Modules.WFBIZ, CEnumerator.EventCodes.SP_Change_Event_Status_SchedReassign_Error);
                            moBaton.Messages.Add(sErrorMesssage);

                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                    // Success is reached only after the batch, the checklist triggers and any
                    // scheduled reassignment have all completed.
                    RetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEXC)
            {
                // The exception text is wrapped in a WFBIZ exception message, and the method
                // reports Failure instead of throwing.
                oMessages = new List<string>();
                oMessages.Add(oEXC.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WFBIZ, CEnumerator.EventCodes.Exception, oMessages), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure, null);
                RetCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // The Leave diagnosis pairs with the entry call and runs after the try or catch,
                // whichever path was taken.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oMessages = null;
                oTools = null;
                oDs = null;
                oDbManager = null;
                oDiagnostics = null;
                oQueries = null;

                oDsUser = null;
                oDsCheckListTriggerUsers = null;
            }
            // This is reached after a failed batch or an exception, and after success; early
            // returns inside the try exit before it.
            return RetCode;
        }
    }
}
