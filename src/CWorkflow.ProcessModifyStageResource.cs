/*
 * Applies a caller's batch of resource changes to one workflow run stage. Each INPUT_RESOURCES row
 * becomes queued SQL statements, grouped by its ADD_UPDATE_DELETE_REOPEN code, and the whole queue
 * is sent to the database in one ExecuteSQL call. Before queuing, it reads the stage's routing
 * state: a ROUTING_ID found for the stage with STATUS 0 marks it closed (iIsClose), which decides
 * whether routing history rows are inserted or reset. A counter seeded by GetNextRoutingSubId
 * numbers the new routing history rows, and an audit table and a list of checklist reassignments
 * fill up along the way. Only after the batch succeeds does it move held status, call
 * CChecklist.ManageReassign, refresh next-stage user counts, write delegation history and log the
 * operation.
 */
#region "USING"

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Schema;
using System.Xml.Serialization;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Delegation;
using Wrench_Shared;
using Wrench_Utilities;
using NV = Wrench_Utilities.NVLookupTable;
using Enumerator = Wrench_Shared.CEnumerator;
using SQL = Wrench_Shared.CEnumerator.Workflow.SQL;

using Wrench_SQLBank;
using Wrench_MessageBank;

using Wrench_Radar;
using Wrench_FileManager;
using System.Runtime.Remoting.Messaging;

#endregion

namespace PelvaNix
{
    public partial class CWorkflow
    //  2. Modify stage resources 
    {
        #region ProcessModifyStageResource

        /// <summary>
        /// Reads REASSIGN_TYPE from the INPUT_MAIN table, ROUTING_COMMENTS and an optional
        /// ROUTING_COMMENTS_ID from the first row of the DataSet's first table, and one resource
        /// change per INPUT_RESOURCES row. Returns Success only when the main batch and every later
        /// step that sets the result succeed; any exception becomes Failure with a message on
        /// moBaton.Messages. The input DataSet is changed in place: NEXT_ROUTING_SUB_ID and
        /// ROUTING_COMMENTS_ID columns may be added and filled.
        /// </summary>
        private Enumerator.ReturnCode ProcessModifyStageResource(int iRunId, int iStageId, DataSet oDsData)
        {
            // Starts as Failure, so the early return for a closed stage with no run resource rows,
            // and any exit before ExecuteSQL, report failure without further assignment.
            Enumerator.ReturnCode oReturn = Enumerator.ReturnCode.Failure;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oUtil = null;
            CUtility oUtility = new CUtility(ref moBaton);
            // There are two managers: oDBM, built just below, serves only the current-user lookup,
            // while oDbm is created after the closure parameters are built and runs every other
            // query and both write batches.
            CDBManager oDbm = null;
            CDBManager oDBM = new CDBManager(ref moBaton);
            CDelegation objDel = new CDelegation(ref moBaton);
            List<string> list = null;
            List<string> oSQL = null;
            List<string> oErrList = null;
            // Collects checklist reassignment entries. Adding a primary resource records
            // OPERATION_ID 2 with OLD_USER_ID. Primary rows in the update and removal groups, and
            // the hold transfer, record OPERATION_ID 0 with NEW_USER_ID. Entries are added only
            // when iRoutingId is positive and are handed to ManageReassign after the batch
            // succeeds.
            List<ReassignChecklistUser> routingUserList = new List<ReassignChecklistUser>();
            DataSet oDs = null;
            DataSet oTmpDs = null;
            DataSet oDsInputExist = null;
            DataSet opDS = null;
            DataSet oDsRun = null;
            DataSet oDsUserName = null;
            DataSet oDsWFResources = null;
            DataSet oDsRouteStatus = null;
            // Audit table holding user name, ADD_REMOVE flag and resource type, one row per
            // processed input row. Its columns are added before the first row, and the table goes
            // to the final LogOperation call.
            DataTable oDsInputStage = new DataTable();
            DataTable dtInputStage = null;
            DataTable dtResource = null;
            DataTable dtTable = null;
            DataTable drTable = null;
            DataTable dtVew = null;
            DataRow[] drNew = null, drDel = null, drRemove = null, drTmp = null, drExisting = null, arrRows = null;
            DataRow drWFStage = null;
            // Written only by DateTime.TryParse; when HELD_DATE does not parse, it holds
            // DateTime.MinValue, and that value then becomes sHeldDate.
            DateTime held;
            // iIsClose becomes 1 only when the stage lookup yields a positive ROUTING_ID.
            int iIsClose = 0;
            int iRoutingId = -1;
            // iNextRoutingSubId is the next routing sub id to hand out. It is advanced after each
            // new WF_RUN_ROUTING_HISTORY row, so new rows within one call get distinct numbers.
            int iNextRoutingSubId = -1;
            // Highest SEQUENCE among existing run resources, bumped for each removal-group row
            // that brings no SEQUENCE of its own.
            int actualSequenceNo = 0;
            int subRoutingId = 0;
            int nextRoutingSubId = -1;
            int nextStageUserCount = -1;
            int iRouteSubType = -1;
            int sequenceNo = -1;
            int isHeld = -1;
            int comments_id = -1;
            int nCommentsId = -1;
            int iUserNameId = -1;
            int iGUided = -1;
            int iUserId = -1;
            int commentsPropagationFlag = 0;
            int progNCloseFlag = 0;
            string sSQL = string.Empty;
            string sUpdateSQL = string.Empty;
            string sComments = string.Empty;
            string sLogDatetime = string.Empty;
            string sMsg = string.Empty;
            string sNewUser = string.Empty;
            string sHeldBy = string.Empty;
            string sHeldUser = string.Empty;
            string sHeldDate = string.Empty;
            string sUser = string.Empty;
            string USER_ORIGIN = string.Empty;
            string sRequest = string.Empty;

            try
            {
                // Paired with the ProcessExit call in finally, so the exit trace is written on
                // every path, including the early returns inside try.
                oDiag.WrenchDiagnosis(Enumerator.DiagnosisTrigger.ProcessEntry);

                // No data to process
                if (oDsData == null || oDsData.Tables.Count == 0 || oDsData.Tables[0].Rows.Count <= 0 || iRunId <= 0 || iStageId <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(Enumerator.Modules.WORKFLOW, (int)MsgKey.Invalid, null));

                oUtil = new CTools(ref moBaton);

                DataSet oDSGuided = null;
                list = new List<string>();
                list.Add(moBaton.iUserId.ToString());
                // Looks up the calling user (moBaton.iUserId) for ORIGIN_NAME, which is embedded
                // in the "Resource has been reassigned by" text. With no row, USER_ORIGIN stays
                // empty and that text ends in "()".
                oDSGuided = oDBM.GetData(CSQLManager.GetSQL(Enumerator.Modules.USER_MAN, (int)USQL.GetUserInfo, list), false);

                if (oDSGuided != null && oDSGuided.Tables.Count > 0 && oDSGuided.Tables[0].Rows.Count > 0)
                {
                    USER_ORIGIN = oDSGuided.Tables[0].Rows[0]["ORIGIN_NAME"].ToString();
                }

                // The INPUT_MAIN table must exist even though the column is optional. If the
                // column is absent, iGUided stays -1; if its value is not an integer, TryParse
                // sets 0. In both cases guided-only steps (REASSIGN_TYPE on history rows,
                // delegation history) are skipped.
                if (oDsData.Tables["INPUT_MAIN"].Columns.Contains("REASSIGN_TYPE"))
                {
                    int.TryParse(oDsData.Tables["INPUT_MAIN"].Rows[0]["REASSIGN_TYPE"].ToString(), out iGUided);// 1 - GUIDED; 2-REOPEN
                }

                // Check Stage closure
                DataSet oDsStageClosure = null;
                // Filters WF_RUN_STAGE_STATUS by run, stage and STATUS 0. The ROUTING_ID found
                // there is reused for history, checklist, hold and delegation statements.
                CSQLManager.MakeParm(ref oDsStageClosure, "RUN_ID", Enumerator.DBManager.DataTypes.Number, iRunId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsStageClosure, "STAGE_ID", Enumerator.DBManager.DataTypes.Number, iStageId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsStageClosure, "STATUS", Enumerator.DBManager.DataTypes.Number, "0", Enumerator.DBManager.DBOperators.Equal);
                oDbm = new CDBManager(ref moBaton);
                oDbm.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "ROUTING_ID", ref iRoutingId, oDsStageClosure);

                // With iIsClose set: added and updated rows that carry a sub id get reopen
                // statements, every update-group row reaches the routing history step, and
                // removal-group rows insert or reset routing history. A removal row in a closed
                // stage with no run resource rows ends the call with InvalidInputData.
                if (iRoutingId > 0)
                    iIsClose = 1;

                // To Get Next Routing ID
                oSQL = new List<string>();
                list = new List<string>();
                list.Add(iRunId.ToString());
                list.Add(iStageId.ToString());
                // This routing info query is the first read statement, so its result lands in
                // Tables[0] and becomes dtResource. Only the listed columns are kept, and those
                // are what later get copied into WF_RUN_STAGE_RES_LIST.
                sSQL = CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetWorkFlowRoutingInfo, list);
                sSQL = CSQLManager.FilterFields(sSQL, "RUN_ID ,STAGE_ID, LOGIN_NAME ,SEQUENCE , SEND_MAIL, PLAN_DATE, LOCK_SEQUENCE, REASSIGN_DETAILS, ROUTING_SUB_ID,WF_OPERATION_ID,REASSIGN_TYPE");
                oSQL.Add(sSQL);
                // Defaults the hold timestamp to now; it is replaced by HELD_DATE when the active
                // user turns out to be held.
                sHeldDate = oUtil.GetDate(Enumerator.TimeAccuracy.Second);

                // To get Existing resource
                oDsInputExist = new DataSet();

                oDsInputStage.Columns.Add("USER_NAME", typeof(string));
                oDsInputStage.Columns.Add("ADD_REMOVE", typeof(int));
                oDsInputStage.Columns.Add("RESOURCE_TYPE", typeof(int));

                // Added up front so removal rows can record the sub id of their new routing
                // history row, and the operation log can prefer it over the original
                // ROUTING_SUB_ID.
                if (!oDsData.Tables["INPUT_RESOURCES"].Columns.Contains("NEXT_ROUTING_SUB_ID"))
                {
                    oDsData.Tables["INPUT_RESOURCES"].Columns.Add("NEXT_ROUTING_SUB_ID", typeof(int));
                }
                // Counts rows with action Add, 0 or Reopen and passes that count to
                // GetNextRoutingSubId. The returned value is the first id used, and each new
                // history row takes the current value and then increments it. For example, a
                // return of 40 gives new rows 40, 41 and 42.
                drNew = oDsData.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + (int)Enumerator.Workflow.ResourceActions.Add + " OR ADD_UPDATE_DELETE_REOPEN = 0" + " OR ADD_UPDATE_DELETE_REOPEN = " + (int)Enumerator.Workflow.ResourceActions.Reopen);

                if (drNew.Length != 0)
                {
                    iNextRoutingSubId = GetNextRoutingSubId(iRunId, drNew.Length);

                    list = new List<string>();
                    list.Add(iRunId.ToString());
                    list.Add(iStageId.ToString());
                    list.Add("0");
                    // Queues the run resource list (third argument 0) as the second read
                    // statement. When no row qualified above, it is not queued, the read returns
                    // one table, and dtInputStage stays empty.
                    sSQL = CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetRunResourceList, list);
                    oSQL.Add(sSQL);
                }
                // One GetData call runs both queries and returns one table per statement in queue
                // order. oSQL is then dropped and rebuilt for the write batch.
                oDsInputExist = oDbm.GetData(oSQL, false);
                oSQL = null;

                dtInputStage = new DataTable();
                dtResource = new DataTable();
                // Both tables default to empty DataTables, so later Rows.Count tests read zero
                // rather than failing on null. The run resource list is taken only when the
                // routing info query returned rows.
                if (oDsInputExist != null && oDsInputExist.Tables.Count > 0 && oDsInputExist.Tables[0].Rows.Count > 0)
                {
                    dtResource = oDsInputExist.Tables[0];
                    if (oDsInputExist.Tables.Count > 1 && oDsInputExist.Tables[1].Rows.Count > 0)
                    {
                        dtInputStage = oDsInputExist.Tables[1];
                        // MAX over a column with no values yields DBNull, whose text fails
                        // TryParse and sets actualSequenceNo to 0. That value stops removal rows
                        // without SEQUENCE from being numbered.
                        int.TryParse(dtInputStage.Compute("MAX(SEQUENCE)", "").ToString(), out actualSequenceNo);
                    }
                }
                // End GET EXISTING DATA FROM DIFF TABLES USING DATASET

                // TO A NEW USER IN A RUN STAGE
                drNew = oDsData.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + (int)Enumerator.Workflow.ResourceActions.Add + " OR ADD_UPDATE_DELETE_REOPEN = " + (int)Enumerator.Workflow.ResourceActions.Update);
                oSQL = new List<string>();
                if (drNew.Length != 0)
                {
                    // Every Add or Update row yields one audit row with ADD_REMOVE 1. Then, by
                    // RESOURCE_TYPE, it queues statements for primary, CC or routed resources,
                    // plus reopen statements when the stage is closed.
                    for (int i = 0; i < drNew.Length; i++)
                    {
                        DataRow oRow = oDsInputStage.NewRow();
                        // Audit checks for User Name
                        if (drNew[i]["ADD_UPDATE_DELETE_REOPEN"].ToString() == ((int)Enumerator.Workflow.ResourceActions.Add).ToString())
                        {
                            oTmpDs = new DataSet();
                            list = new List<string>();
                            list.Add(iRunId.ToString());
                            list.Add(drNew[i]["ROUTING_SUB_ID"].ToString());
                            oTmpDs = oDbm.GetData(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetRunChecklist, list), false);
                            if (oTmpDs != null && oTmpDs.Tables.Count > 0 && oTmpDs.Tables[0].Rows.Count > 0)
                            {
                                oRow["USER_NAME"] = oTmpDs.Tables[0].Rows[0]["USER_NAME"].ToString();
                            }
                        }
                        else if (drNew[i]["ADD_UPDATE_DELETE_REOPEN"].ToString() == ((int)Enumerator.Workflow.ResourceActions.Update).ToString())
                        {
                            oDs = null;
                            CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", Enumerator.DBManager.DataTypes.String, drNew[i]["LOGIN_NAME"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                            oDbm.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sUser, oDs);
                            oRow["USER_NAME"] = sUser;
                        }
                        // Audit checks for User Name ends
                        //Fill Audit
                        oRow["ADD_REMOVE"] = 1;
                        oRow["RESOURCE_TYPE"] = drNew[i]["RESOURCE_TYPE"];
                        oDsInputStage.Rows.Add(oRow);

                        list = new List<string>();
                        // RESOURCE_TYPE is compared as text against the enum's integer, so a value
                        // written differently, such as padded text, matches no type branch and the
                        // row keeps only its audit row.
                        if (drNew[i]["RESOURCE_TYPE"].ToString() == Convert.ToInt32(Enumerator.Workflow.ResourceType.PrimaryResource).ToString())
                        {
                            // InsertResource gets the run, the stage, the routing id (still -1
                            // when the stage lookup found none), the row's sub id (0 when blank or
                            // non-numeric) and the login.
                            list.Add(iRunId.ToString());
                            list.Add(iStageId.ToString());
                            list.Add(iRoutingId.ToString());
                            int.TryParse(drNew[i]["ROUTING_SUB_ID"].ToString(), out subRoutingId);
                            list.Add(subRoutingId.ToString());
                            list.Add(drNew[i]["LOGIN_NAME"].ToString());
                            oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.InsertResource, list));

                            DataSet oDSRes = new DataSet();
                            list = new List<string>();
                            list.Add(drNew[i]["LOGIN_NAME"].ToString());
                            // The added user's USERNAME_ID becomes the OLD_USER_ID of an
                            // OPERATION_ID 2 checklist entry.
                            sSQL = CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetUserNameId, list);
                            oDSRes = oDbm.GetData(sSQL, false);
                            if (oDSRes != null && oDSRes.Tables.Count > 0 && oDSRes.Tables[0].Rows.Count > 0)
                            {
                                iUserNameId = -1;
                                int.TryParse(oDSRes.Tables[0].Rows[0]["USERNAME_ID"].ToString(), out iUserNameId);
                                if (iRoutingId > 0)
                                    routingUserList.Add(new ReassignChecklistUser() { OPERATION_ID = 2, ROUTING_ID = iRoutingId, OLD_USER_ID = iUserNameId });
                            }

                            //Audit fill 
                            if (sHeldBy.Length == 0)
                            {
                                list = new List<string>();
                                list.Add(iRunId.ToString());
                                list.Add(iStageId.ToString());
                                sSQL = CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetActiveUser, list);
                                opDS = new DataSet();
                                opDS = oDbm.GetData(sSQL, false);
                                if (opDS != null && opDS.Tables.Count > 0 && opDS.Tables[0].Rows.Count > 0)
                                {
                                    // An IS_HELD value that is empty or non-numeric parses as 0
                                    // and counts as not held.
                                    int.TryParse(opDS.Tables[0].Rows[0]["IS_HELD"].ToString(), out isHeld);
                                    if (isHeld == 1)
                                    {
                                        sHeldBy = opDS.Tables[0].Rows[0]["HELD_BY"].ToString();
                                        DateTime.TryParse(opDS.Tables[0].Rows[0]["HELD_DATE"].ToString(), out held);
                                        sHeldDate = held.ToString();
                                    }
                                }
                                // Reads the holder's existing HELD_DETAILS from the unrouted
                                // primary history row sent to them. Null becomes empty so it can
                                // prefix the new details text after the batch.
                                if (sHeldBy.Length > 0)
                                {
                                    oDs = null;
                                    CSQLManager.MakeParm(ref oDs, "RUN_ID", Enumerator.DBManager.DataTypes.Number, iRunId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDs, "ROUTING_ID", Enumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDs, "STATUS", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Workflow.ResourceStatus.Unrouted).ToString(), Enumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDs, "ROUTE_SUB_TYPE", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Workflow.ResourceType.PrimaryResource).ToString(), Enumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDs, "SENT_TO", Enumerator.DBManager.DataTypes.String, sHeldBy, Enumerator.DBManager.DBOperators.Equal);
                                    oDbm.GetFieldValue<string>("WF_RUN_ROUTING_HISTORY", "HELD_DETAILS", ref sHeldUser, oDs);
                                    if (sHeldUser == null)
                                        sHeldUser = string.Empty;
                                }
                            }// End Audit fill 
                        }
                        else if (drNew[i]["RESOURCE_TYPE"].ToString() == Convert.ToInt32(Enumerator.Workflow.ResourceType.CCResource).ToString())
                        {
                            list.Add(iRunId.ToString());
                            list.Add(iStageId.ToString());
                            list.Add(drNew[i]["LOGIN_NAME"].ToString());
                            oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.InsertResourceCC, list));
                        }
                        else if (drNew[i]["RESOURCE_TYPE"].ToString() == Convert.ToInt32(Enumerator.Workflow.ResourceType.RoutedResource).ToString() && drNew[i]["ROUTING_SUB_ID"].ToString().Length > 0)
                        {
                            comments_id = -1;
                            string sDecision = "Resource has been reassigned by " + moBaton.sUserName + "(" + USER_ORIGIN + ").";
                            oTmpDs = new DataSet();
                            list = new List<string> { };
                            // GetMessageContentId looks up existing message content by length and
                            // text, so identical reassignment texts share one MESSAGE_CONTENT_ID
                            // instead of creating a new row each time.
                            list.Add(sDecision.Length.ToString());
                            list.Add(sDecision);
                            oTmpDs = oDbm.GetData(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetMessageContentId, list), false);
                            if (oTmpDs != null && oTmpDs.Tables.Count > 0 && oTmpDs.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oTmpDs.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out comments_id);
                            }
                            else
                            {
                                // A new content id from GetNextId is inserted at once, outside the
                                // queued batch, and a RouteRun process request is scheduled for
                                // it. If that insert fails, the method returns Failure and nothing
                                // queued so far is executed.
                                nCommentsId = GetNextId(Enumerator.Workflow.Identifiers.MSG_CONTENT_MSTR, 1);
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "MESSAGE_CONTENT_ID", Enumerator.DBManager.DataTypes.Number, nCommentsId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDs, "MESSAGE_CONTENT", Enumerator.DBManager.DataTypes.String, sDecision, Enumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDs, "OBJECT_ID", Enumerator.DBManager.DataTypes.Number, iRunId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDs, "OBJECT_TYPE", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Objects.Run).ToString(), Enumerator.DBManager.DBOperators.Equal);
                                if (oDbm.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", oDs)) != Enumerator.ReturnCode.Success)
                                {

                                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.COMMON, (int)MsgKey.InsertFailed, null));
                                    return Enumerator.ReturnCode.Failure;
                                }
                                else
                                {
                                    comments_id = nCommentsId;
                                    oUtility.ScheduledProcessRequest(nCommentsId, Enumerator.Objects.Run, (int)Enumerator.WrenchRadarProcess.RouteRun);

                                }
                            }

                            oDs = null;
                            // Builds the SET clause (Pending, comment id, editor, edit time) for
                            // the client time zone. ModifyResource applies it to the routed
                            // resource row for this run and sub id.
                            CSQLManager.MakeParm(ref oDs, "STATUS", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Workflow.ResourceStatus.Pending).ToString(), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "ROUTING_COMMENTS_ID", Enumerator.DBManager.DataTypes.Number, comments_id.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", Enumerator.DBManager.DataTypes.String, moBaton.msLoginName, Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", Enumerator.DBManager.DataTypes.Date, oUtil.GetDate(Enumerator.TimeAccuracy.Second, true), Enumerator.DBManager.DBOperators.Equal);
                            sUpdateSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                            list = new List<string>();
                            list.Add(sUpdateSQL);
                            list.Add(iRunId.ToString());
                            list.Add(drNew[i]["ROUTING_SUB_ID"].ToString());
                            list.Add(((int)Enumerator.Workflow.ResourceType.RoutedResource).ToString());

                            oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.ModifyResource, list));
                        }
                        // In a closed stage, each row with a sub id is reopened. The same
                        // reassignment text is resolved to a content id, then ReopenResource marks
                        // the resource Pending as an Edit operation with a REASSIGNED_ON time.
                        if (iIsClose == 1 && drNew[i]["ROUTING_SUB_ID"].ToString().Length > 0)
                        {
                            comments_id = -1;
                            string sDecision = "Resource has been reassigned by " + moBaton.sUserName + "(" + USER_ORIGIN + ").";
                            oTmpDs = new DataSet();
                            list = new List<string> { };
                            list.Add(sDecision.Length.ToString());
                            list.Add(sDecision);
                            oTmpDs = oDbm.GetData(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetMessageContentId, list), false);
                            if (oTmpDs != null && oTmpDs.Tables.Count > 0 && oTmpDs.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oTmpDs.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out comments_id);
                            }
                            else
                            {
                                nCommentsId = GetNextId(Enumerator.Workflow.Identifiers.MSG_CONTENT_MSTR, 1);
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "MESSAGE_CONTENT_ID", Enumerator.DBManager.DataTypes.Number, nCommentsId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDs, "MESSAGE_CONTENT", Enumerator.DBManager.DataTypes.String, sDecision, Enumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDs, "OBJECT_ID", Enumerator.DBManager.DataTypes.Number, iRunId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDs, "OBJECT_TYPE", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Objects.Run).ToString(), Enumerator.DBManager.DBOperators.Equal);
                                if (oDbm.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", oDs)) != Enumerator.ReturnCode.Success)
                                {

                                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.COMMON, (int)MsgKey.InsertFailed, null));
                                    return Enumerator.ReturnCode.Failure;
                                }
                                else
                                {
                                    comments_id = nCommentsId;
                                    oUtility.ScheduledProcessRequest(nCommentsId, Enumerator.Objects.Run, (int)Enumerator.WrenchRadarProcess.RouteRun);

                                }
                            }

                            oDs = null;
                            CSQLManager.MakeParm(ref oDs, "STATUS", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Workflow.ResourceStatus.Pending).ToString(), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", Enumerator.DBManager.DataTypes.String, moBaton.msLoginName, Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", Enumerator.DBManager.DataTypes.Date, oUtil.GetDate(Enumerator.TimeAccuracy.Second, true), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "REASSIGNED_ON", Enumerator.DBManager.DataTypes.Date, oUtil.GetDate(Enumerator.TimeAccuracy.Second, true), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "WF_OPERATION_ID", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Workflow.Operations.Edit).ToString(), Enumerator.DBManager.DBOperators.Equal);

                            // Each row needs a BATCH_DELEGATION_ID column. An empty value keeps
                            // the field out of the SET clause rather than writing a blank.
                            if (drNew[i]["BATCH_DELEGATION_ID"].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref oDs, "BATCH_DELEGATION_ID", Enumerator.DBManager.DataTypes.Number, drNew[i]["BATCH_DELEGATION_ID"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                            }

                            sUpdateSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                            list = new List<string>();
                            list.Add(sUpdateSQL);
                            list.Add(iRunId.ToString());
                            list.Add(iStageId.ToString());
                            list.Add(drNew[i]["ROUTING_SUB_ID"].ToString());

                            // The resource type argument falls back to PrimaryResource when the
                            // row carries none.
                            if (oDsData.Tables["INPUT_RESOURCES"].Columns.Contains("RESOURCE_TYPE") && drNew[i]["RESOURCE_TYPE"].ToString().Length > 0)
                            {
                                list.Add(drNew[i]["RESOURCE_TYPE"].ToString());
                            }
                            else
                            {
                                list.Add(Convert.ToInt32(Enumerator.Workflow.ResourceType.PrimaryResource).ToString());
                            }

                            oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.ReopenResource, list));

                            list = new List<string>();
                            list.Add(iRunId.ToString());
                            // Clears hold and read flags for the run right after each reopen; the
                            // same statement is queued again near the end of the batch.
                            oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.UnHoldUnReadResource, list));
                        }
                    }
                }
                // END: INSERT NEW USER IN A RUN STAGE
                sLogDatetime = oUtil.GetDate(Enumerator.TimeAccuracy.Second, false);

                // Audit Starts
                GetWFRunStageResources(iRunId, iStageId, ref oDsWFResources);
                // Audit Ends

                // UPDATE DUE DATE / COMMENTS OF AN EXISTING USER IN A RUN STAGE
                drDel = oDsData.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = 1".ToString());
                if (drDel.Length != 0)
                {
                    oDsRun = new DataSet();
                    // Merging copies the selected rows into a new table, so the distinct sub id
                    // list and the per-group Selects work apart from the input table. For example,
                    // rows with sub ids 5, 5 and 7 give two groups, 5 and 7.
                    oDsRun.Merge(drDel);
                    drTable = new DataTable();
                    drTable = new DataView(oDsRun.Tables[0]).ToTable(true, "ROUTING_SUB_ID");

                    if (drTable != null && drTable.Rows.Count > 0)
                    {
                        for (int i = 0; i < drTable.Rows.Count; i++)
                        {
                            drDel = oDsRun.Tables[0].Select("ROUTING_SUB_ID = " + drTable.Rows[i]["ROUTING_SUB_ID"].ToString());
                            for (int j = 0; j < drDel.Length; j++)
                            {
                                // Audit row with ADD_REMOVE 0 and the name taken from USER_MSTR by
                                // login.
                                DataRow oRow = oDsInputStage.NewRow();

                                //Fill Audit
                                oDs = null;
                                CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", Enumerator.DBManager.DataTypes.String, drDel[j]["LOGIN_NAME"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                                oDbm.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sUser, oDs);
                                oRow["USER_NAME"] = sUser;
                                oRow["ADD_REMOVE"] = 0;
                                oRow["RESOURCE_TYPE"] = drDel[j]["RESOURCE_TYPE"];
                                oDsInputStage.Rows.Add(oRow);

                                // Stage resource list work needs the existing routing info rows;
                                // with none, only the routing history step below can apply.
                                if (dtResource.Rows.Count > 0)
                                {
                                    if (drDel[j]["RESOURCE_TYPE"].ToString() == ((int)Enumerator.Workflow.ResourceType.PrimaryResource).ToString())
                                    {
                                        // The existing row for the same sub id is the template.
                                        // Its login is replaced, and ROUTING_SUB_ID,
                                        // WF_OPERATION_ID and REASSIGN_TYPE are dropped so they
                                        // are not turned into parameters. Each remaining column
                                        // becomes a parameter.
                                        drExisting = dtResource.Select("ROUTING_SUB_ID=" + drDel[j]["ROUTING_SUB_ID"].ToString());
                                        // arrRows is reset so an earlier row's result cannot set
                                        // MANUALLY_ADDED; with no resource snapshot, no flag is
                                        // written.
                                        arrRows = null;
                                        if (drExisting != null && drExisting.Length != 0)
                                        {
                                            oDs = null;
                                            dtTable = drExisting.CopyToDataTable<DataRow>();
                                            dtTable.Rows[0]["LOGIN_NAME"] = drDel[j]["LOGIN_NAME"].ToString();
                                            dtTable.Columns.Remove("ROUTING_SUB_ID");
                                            if (dtTable.Columns.Contains("WF_OPERATION_ID"))
                                                dtTable.Columns.Remove("WF_OPERATION_ID");
                                            if(dtTable.Columns.Contains("REASSIGN_TYPE"))
                                                dtTable.Columns.Remove("REASSIGN_TYPE");
                                            
                                            CSQLManager.MakeParm(ref oDs, dtTable.Rows[0]);
                                            if (oDsWFResources != null)
                                                arrRows = oDsWFResources.Tables[0].Select("LOGIN_NAME='" + drDel[j]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND RESOURCE_TYPE=" + (int)Enumerator.Workflow.ResourceType.PrimaryResource);
                                            if (arrRows != null && arrRows.Length == 0)
                                            {
                                                CSQLManager.MakeParm(ref oDs, "MANUALLY_ADDED", Enumerator.DBManager.DataTypes.Number, "1", Enumerator.DBManager.DBOperators.Equal);
                                            }
                                            oSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_RES_LIST", oDs));
                                        }

                                        //Fill Audit
                                        if (sNewUser.Length == 0)
                                        {
                                            sNewUser = drDel[j]["LOGIN_NAME"].ToString();
                                        }                                       
                                        oDsUserName = new DataSet();
                                        list = new List<string>();
                                        list.Add(drDel[j]["LOGIN_NAME"].ToString());
                                        sSQL = CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetUserNameId, list);
                                        oDsUserName = oDbm.GetData(sSQL, false);
                                        if (oDsUserName != null && oDsUserName.Tables.Count > 0 && oDsUserName.Tables[0].Rows.Count > 0)
                                        {
                                            iUserNameId = -1;
                                            int.TryParse(oDsUserName.Tables[0].Rows[0]["USERNAME_ID"].ToString(), out iUserNameId);
                                            if (iRoutingId > 0)
                                                routingUserList.Add(new ReassignChecklistUser() { OPERATION_ID = 0, ROUTING_ID = iRoutingId, NEW_USER_ID = iUserNameId });
                                        }
                                        //End Audit Fill
                                    }
                                    else if (drDel[j]["RESOURCE_TYPE"].ToString() == ((int)Enumerator.Workflow.ResourceType.CCResource).ToString())
                                    {
                                        oDs = null;
                                        CSQLManager.MakeParm(ref oDs, "RUN_ID", Enumerator.DBManager.DataTypes.Number, iRunId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref oDs, "STAGE_ID", Enumerator.DBManager.DataTypes.Number, iStageId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", Enumerator.DBManager.DataTypes.String, drDel[j]["LOGIN_NAME"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                                        if (oDsWFResources != null)
                                            arrRows = oDsWFResources.Tables[0].Select("LOGIN_NAME='" + drDel[j]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND RESOURCE_TYPE=" + (int)Enumerator.Workflow.ResourceType.CCResource);
                                        if (arrRows != null && arrRows.Length == 0)
                                        {
                                            CSQLManager.MakeParm(ref oDs, "MANUALLY_ADDED", Enumerator.DBManager.DataTypes.Number, "1", Enumerator.DBManager.DBOperators.Equal);
                                        }
                                        oSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_CC_RES_LIST", oDs));
                                    }
                                }
                                // In an open stage, only routed resources go on to routing
                                // history; primary and CC rows stop after their resource list
                                // statement.
                                if (iIsClose != 1)
                                {
                                    if (drDel[j]["RESOURCE_TYPE"].ToString() != ((int)Enumerator.Workflow.ResourceType.RoutedResource).ToString())
                                        continue;
                                }

                                if (dtInputStage != null && dtInputStage.Rows.Count > 0)
                                {
                                    // Works on a copy of the run resources, so edits to the
                                    // template row do not alter dtInputStage. The group's sub id,
                                    // not the row's own, picks the template.
                                    drTmp = dtInputStage.Copy().Select("ROUTING_SUB_ID = " + drTable.Rows[i]["ROUTING_SUB_ID"].ToString());
                                    if (drTmp.Length != 0)
                                    {
                                        int.TryParse(drDel[j]["RESOURCE_TYPE"].ToString(), out iRouteSubType);
                                        oDs = new DataSet();
                                        CSQLManager.MakeParm(ref oDs, "RUN_ID", Enumerator.DBManager.DataTypes.Number, iRunId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref oDs, "ROUTING_ID", Enumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref oDs, "ROUTE_SUB_TYPE", Enumerator.DBManager.DataTypes.Number, iRouteSubType.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref oDs, "STATUS", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Workflow.ResourceStatus.Pending).ToString(), Enumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref oDs, "SENT_TO", Enumerator.DBManager.DataTypes.String, drDel[j]["LOGIN_NAME"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                                        // Counts pending history rows of this type already sent to
                                        // this login for the routing. None means a new history row
                                        // is inserted; otherwise the existing one is reset.
                                        if (oDbm.GetRowCount("WF_RUN_ROUTING_HISTORY", "SENT_TO", oDs) < 1)
                                        {
                                            // Example: a template sent to X, reassigned to Y with
                                            // iNextRoutingSubId 41, yields a new row with sub id
                                            // 41, REASSIGNED_USER X, SENT_TO Y and status
                                            // Unrouted. Its details read "Reassigned from X to Y
                                            // on <now> by <login>", plus " for <comments>" when
                                            // ROUTING_COMMENTS is not empty.
                                            drTmp[0]["ROUTING_SUB_ID"] = iNextRoutingSubId;
                                            drTmp[0]["REASSIGNED_USER"] = drTmp[0]["SENT_TO"].ToString();
                                            drTmp[0]["ROUTE_STATUS"] = (int)Enumerator.Workflow.ResourceStatus.Unrouted;
                                            drTmp[0]["LAST_EDITED_ON"] = sLogDatetime;
                                            drTmp[0]["LAST_EDITED_BY"] = moBaton.msLoginName;
                                            drTmp[0]["SENT_DATE"] = sLogDatetime;
                                            sComments = String.Empty;
                                            sComments = "Reassigned from " + drTmp[0]["SENT_TO"].ToString() + " to " + drDel[j]["LOGIN_NAME"].ToString() + " on " + oUtil.GetDate(Enumerator.TimeAccuracy.Second, true) + " by " + moBaton.msLoginName;
                                            sComments += oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS"].ToString().Length > 0 ? " for " + oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS"].ToString() : "";
                                            if (sComments.Length > 0)
                                                drTmp[0]["REASSIGN_DETAILS"] = sComments;
                                            // SENT_TO is changed only in the copied table, so the
                                            // template still names the previous user while the
                                            // inserted row goes to the new one.
                                            dtVew = drTmp.CopyToDataTable();
                                            dtVew.Rows[0]["SENT_TO"] = drDel[j]["LOGIN_NAME"].ToString();
                                            oDs = null;
                                            CSQLManager.MakeParm(ref oDs, dtVew.Rows[0]);
                                            oSQL.Add(CSQLManager.GetSQL("WF_RUN_ROUTING_HISTORY", oDs));
                                            drTmp[0]["ROUTING_SUB_ID"] = drTable.Rows[i]["ROUTING_SUB_ID"].ToString();
                                            // The counter moves on so the next new history row in
                                            // this call gets the next number.
                                            iNextRoutingSubId++;
                                        }
                                        else
                                        {
                                            // For an existing pending row, ReplaceRoutingHistory
                                            // sets it back to Unrouted with the shared SENT_DATE,
                                            // matched by run, routing, stage, login and sub type.
                                            oDs = new DataSet();
                                            CSQLManager.MakeParm(ref oDs, "STATUS", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Workflow.ResourceStatus.Unrouted).ToString(), Enumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref oDs, "SENT_DATE", Enumerator.DBManager.DataTypes.Date, sLogDatetime.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                            sUpdateSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                                            list = new List<string>();
                                            list.Add(sUpdateSQL);
                                            list.Add(iRunId.ToString());
                                            list.Add(iRoutingId.ToString());
                                            list.Add(iStageId.ToString());
                                            list.Add(drDel[j]["LOGIN_NAME"].ToString());
                                            list.Add(iRouteSubType.ToString());
                                            oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.ReplaceRoutingHistory, list));
                                        }
                                    }
                                }
                            } // END: FOR
                        }
                    }
                }
                // END: UPDATE DUE DATE / COMMENTS OF AN EXISTING USER IN A RUN STAGE

                drRemove = oDsData.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = 0");
                if (drRemove.Length != 0)
                {
                    drTmp = null;
                    for (int i = 0; i < drRemove.Length; i++)
                    {
                        //Audit fill
                        sequenceNo = -1;
                        commentsPropagationFlag = 0;
                        progNCloseFlag = 0;
                        comments_id = -1;
                        sRequest = string.Empty;
                        // For a row with a sub id, GetRoutingPropagationStatus supplies progress
                        // flags, the existing comment id and the REQUEST text. Further down it
                        // also supplies plan, alert and due dates for routed resources.
                        if (drRemove[i]["ROUTING_SUB_ID"].ToString().Length > 0)
                        {
                            list = new List<string>();
                            list.Add(iRunId.ToString());
                            list.Add(iRoutingId.ToString());
                            list.Add(drRemove[i]["ROUTING_SUB_ID"].ToString());
                            sSQL = CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetRoutingPropagationStatus, list);
                            oDsRouteStatus = oDbm.GetData(sSQL, false);
                            if (oDsRouteStatus != null && oDsRouteStatus.Tables.Count > 0 && oDsRouteStatus.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDsRouteStatus.Tables[0].Rows[0]["PROGRESS_AND_CLOSURE"].ToString(), out progNCloseFlag);
                                int.TryParse(oDsRouteStatus.Tables[0].Rows[0]["PROGRESS_MODE"].ToString(), out commentsPropagationFlag);
                                int.TryParse(oDsRouteStatus.Tables[0].Rows[0]["ROUTING_COMMENTS_ID"].ToString(), out comments_id);
                                sRequest = oDsRouteStatus.Tables[0].Rows[0]["REQUEST"].ToString();
                            }
                        }

                        // An explicit SEQUENCE wins; otherwise rows are numbered after the
                        // existing maximum. For example, a maximum of 3 and two rows without
                        // SEQUENCE give 4 and 5. With no existing maximum, sequenceNo stays -1 and
                        // SEQUENCE is omitted or passed as null.
                        if (drRemove[i]["SEQUENCE"].ToString().Length > 0)
                        {
                            int.TryParse(drRemove[i]["SEQUENCE"].ToString(), out sequenceNo);
                        }
                        else if (actualSequenceNo > 0)
                        {
                            actualSequenceNo++;
                            sequenceNo = actualSequenceNo;
                        }

                        //Fill Audit
                        DataRow oRow = oDsInputStage.NewRow();
                        oDs = null;
                        CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", Enumerator.DBManager.DataTypes.String, drRemove[i]["LOGIN_NAME"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                        oDbm.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sUser, oDs);
                        oRow["USER_NAME"] = sUser;
                        oRow["ADD_REMOVE"] = 0;
                        oRow["RESOURCE_TYPE"] = drRemove[i]["RESOURCE_TYPE"];
                        oDsInputStage.Rows.Add(oRow);

                        oDs = null;
                        arrRows = null;
                        CSQLManager.MakeParm(ref oDs, "RUN_ID", Enumerator.DBManager.DataTypes.Number, iRunId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "STAGE_ID", Enumerator.DBManager.DataTypes.Number, iStageId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", Enumerator.DBManager.DataTypes.String, drRemove[i]["LOGIN_NAME"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                        // RESOURCE_TYPE must be integer text here, since Convert.ToInt32 throws on
                        // anything else and the whole call fails.
                        if (Convert.ToInt32(drRemove[i]["RESOURCE_TYPE"].ToString()) == Convert.ToInt32(Enumerator.Workflow.ResourceType.PrimaryResource))
                        {
                            // Primary rows carry their optional SEQUENCE and PLAN_DATE into
                            // WF_RUN_STAGE_RES_LIST.
                            if (sequenceNo > 0)
                            {
                                CSQLManager.MakeParm(ref oDs, "SEQUENCE", Enumerator.DBManager.DataTypes.Number, sequenceNo.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            }
                            if (drRemove[i]["PLAN_DATE"].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref oDs, "PLAN_DATE", Enumerator.DBManager.DataTypes.Date, drRemove[i]["PLAN_DATE"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                            }

                            //Fill Manually added by
                            if (oDsWFResources != null)
                                arrRows = oDsWFResources.Tables[0].Select("LOGIN_NAME='" + drRemove[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND RESOURCE_TYPE=" + (int)Enumerator.Workflow.ResourceType.PrimaryResource);
                            if (arrRows != null && arrRows.Length == 0)
                            {
                                CSQLManager.MakeParm(ref oDs, "MANUALLY_ADDED", Enumerator.DBManager.DataTypes.Number, "1", Enumerator.DBManager.DBOperators.Equal);
                            }
                            oSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_RES_LIST", oDs));
                            //Audit Fill
                            if (sNewUser.Length == 0)
                            {
                                sNewUser = drRemove[i]["LOGIN_NAME"].ToString();
                            }
                            oDsUserName = new DataSet();
                            list = new List<string>();
                            list.Add(drRemove[i]["LOGIN_NAME"].ToString());
                            sSQL = CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetUserNameId, list);
                            oDsUserName = oDbm.GetData(sSQL, false);
                            if (oDsUserName != null && oDsUserName.Tables.Count > 0 && oDsUserName.Tables[0].Rows.Count > 0)
                            {
                                iUserNameId = -1;
                                int.TryParse(oDsUserName.Tables[0].Rows[0]["USERNAME_ID"].ToString(), out iUserNameId);
                                if (iRoutingId > 0)
                                    routingUserList.Add(new ReassignChecklistUser() { OPERATION_ID = 0, ROUTING_ID = iRoutingId, NEW_USER_ID = iUserNameId });
                            }
                        }
                        else if (Convert.ToInt32(drRemove[i]["RESOURCE_TYPE"].ToString()) == Convert.ToInt32(Enumerator.Workflow.ResourceType.CCResource))
                        {
                            if (oDsWFResources != null)
                                arrRows = oDsWFResources.Tables[0].Select("LOGIN_NAME='" + drRemove[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND RESOURCE_TYPE=" + (int)Enumerator.Workflow.ResourceType.CCResource);
                            if (arrRows != null && arrRows.Length == 0)
                            {
                                CSQLManager.MakeParm(ref oDs, "MANUALLY_ADDED", Enumerator.DBManager.DataTypes.Number, "1", Enumerator.DBManager.DBOperators.Equal);
                            }

                            oSQL.Add(CSQLManager.GetSQL("WF_RUN_STAGE_CC_RES_LIST", oDs));
                        }
                        if (iIsClose == 1)
                        {
                            // A closed stage needs an existing run resource row to copy. Without
                            // one, the call stops with InvalidInputData before the queued batch
                            // runs.
                            if (dtInputStage == null || dtInputStage.Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.WORKFLOW, (int)MsgKey.InvalidInputData, null));
                                return oReturn;
                            }

                            int.TryParse(drRemove[i]["RESOURCE_TYPE"].ToString(), out iRouteSubType);
                            oDs = new DataSet();
                            //Progress Status Change
                            CSQLManager.MakeParm(ref oDs, "RUN_ID", Enumerator.DBManager.DataTypes.Number, iRunId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "ROUTING_ID", Enumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "ROUTE_SUB_TYPE", Enumerator.DBManager.DataTypes.Number, iRouteSubType.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "STATUS", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Workflow.ResourceStatus.Pending).ToString(), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "SENT_TO", Enumerator.DBManager.DataTypes.String, drRemove[i]["LOGIN_NAME"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                            // As in the update group, the absence of a pending history row for
                            // this login and type leads to an insert, and an existing one to a
                            // reset.
                            if (oDbm.GetRowCount("WF_RUN_ROUTING_HISTORY", "SENT_TO", oDs) < 1)
                            {
                                // The comment id comes from a positive ROUTING_COMMENTS_ID in the
                                // input, else from message content matching the text, else from a
                                // new content row. Once found, it is written back into the input
                                // row so later removal rows take the first branch and reuse it.
                                if (!string.IsNullOrEmpty(oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS"].ToString()))
                                {
                                    if (oDsData.Tables[0].Columns.Contains("ROUTING_COMMENTS_ID")
                                        && !string.IsNullOrEmpty(oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS_ID"].ToString())
                                        && int.Parse(oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) > 0)
                                    {
                                        comments_id = int.Parse(oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS_ID"].ToString());
                                    }
                                    else
                                    {
                                        oTmpDs = new DataSet();
                                        list = new List<string>();
                                        list.Add(oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS"].ToString().Length.ToString());
                                        list.Add(oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS"].ToString());
                                        oTmpDs = oDbm.GetData(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetMessageContentId, list), false);
                                        if (oTmpDs != null && oTmpDs.Tables.Count > 0 && oTmpDs.Tables[0].Rows.Count > 0)
                                        {
                                            int.TryParse(oTmpDs.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out comments_id);
                                        }
                                        else
                                        {
                                            nCommentsId = GetNextId(Enumerator.Workflow.Identifiers.MSG_CONTENT_MSTR, 1);
                                            oDs = new DataSet();
                                            CSQLManager.MakeParm(ref oDs, "MESSAGE_CONTENT_ID", Enumerator.DBManager.DataTypes.Number, nCommentsId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref oDs, "MESSAGE_CONTENT", Enumerator.DBManager.DataTypes.String, oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref oDs, "OBJECT_ID", Enumerator.DBManager.DataTypes.Number, iRunId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref oDs, "OBJECT_TYPE", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Objects.Run).ToString(), Enumerator.DBManager.DBOperators.Equal);
                                            if (oDbm.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", oDs)) != Enumerator.ReturnCode.Success)
                                            {

                                                moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.COMMON, (int)MsgKey.InsertFailed, null));
                                                return Enumerator.ReturnCode.Failure;
                                            }
                                            else
                                            {
                                                comments_id = nCommentsId;
                                                oUtility.ScheduledProcessRequest(nCommentsId, Enumerator.Objects.Run, (int)Enumerator.WrenchRadarProcess.RouteRun);
                                            }
                                        }
                                        //Added to be added to main table
                                        if (comments_id > 0)
                                        {

                                            if (!oDsData.Tables[0].Columns.Contains("ROUTING_COMMENTS_ID"))
                                            {
                                                oDsData.Tables[0].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                            }
                                            oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS_ID"] = comments_id;
                                            oDsData.AcceptChanges();
                                        }
                                    }
                                }

                                // The columns are added to dtInputStage itself, so every copy
                                // taken for later rows already has them.
                                if (!dtInputStage.Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    dtInputStage.Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                }

                                if (!dtInputStage.Columns.Contains("BATCH_DELEGATION_ID"))
                                {
                                    dtInputStage.Columns.Add("BATCH_DELEGATION_ID", typeof(int));
                                }
                                // copy of the source datatable
                                DataTable dt_clone = dtInputStage.Copy();

                                // The first primary history row of the copy serves as the
                                // template. A closed stage therefore also needs a PrimaryResource
                                // row among the run resources; otherwise indexing [0] throws and
                                // the call fails.
                                drWFStage = dt_clone.Select("ROUTE_SUB_TYPE = " + (int)Enumerator.Workflow.ResourceType.PrimaryResource)[0];
                                // The template becomes a fresh unrouted entry for this login: new
                                // sub id, shared send and edit time, hold and read state cleared,
                                // and check-out duration zeroed. GUIDED_UNGUIDED is "1" only for
                                // primary resources.
                                drWFStage["ROUTING_SUB_ID"] = iNextRoutingSubId;
                                drWFStage["SENT_TO"] = drRemove[i]["LOGIN_NAME"].ToString();
                                drWFStage["SENT_DATE"] = sLogDatetime;
                                drWFStage["ROUTE_SUB_TYPE"] = drRemove[i]["RESOURCE_TYPE"].ToString();
                                drWFStage["GUIDED_UNGUIDED"] = drRemove[i]["RESOURCE_TYPE"].ToString() == ((int)Enumerator.Workflow.ResourceType.PrimaryResource).ToString() ? "1" : "0";
                                drWFStage["ROUTE_STATUS"] = (int)Enumerator.Workflow.ResourceStatus.Unrouted;
                                drWFStage["HELD_ON"] = DBNull.Value;
                                drWFStage["HOLD_DURATION"] = DBNull.Value;
                                drWFStage["IS_READ"] = 0;
                                drWFStage["HELD_DETAILS"] = DBNull.Value;
                                drWFStage["CHECK_OUT_DURATION"] = "0.00";
                                drWFStage["LAST_EDITED_ON"] = sLogDatetime;
                                drWFStage["LAST_EDITED_BY"] = moBaton.msLoginName;
                                // A comment id is set for CC rows, or when routing comments were
                                // given, unless it is still -1; otherwise the template's value
                                // stays.
                                if (Convert.ToInt32(drRemove[i]["RESOURCE_TYPE"].ToString()) == Convert.ToInt32(Enumerator.Workflow.ResourceType.CCResource)
                                    || oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS"].ToString().Length > 0)
                                {
                                    if (comments_id != -1)
                                    {
                                        drWFStage["ROUTING_COMMENTS_ID"] = comments_id;
                                    }
                                }
                                // A PLAN_DATE from the input wins; routed rows without one take
                                // the plan date of their current routing.
                                if (drRemove[i]["PLAN_DATE"].ToString().Length > 0)
                                {
                                    drWFStage["PLAN_DATE"] = drRemove[i]["PLAN_DATE"].ToString();
                                }
                                else if (Convert.ToInt32(drRemove[i]["RESOURCE_TYPE"].ToString()) == Convert.ToInt32(Enumerator.Workflow.ResourceType.RoutedResource))
                                {
                                    if (oDsRouteStatus != null && oDsRouteStatus.Tables.Count > 0 && oDsRouteStatus.Tables[0].Rows.Count > 0
                                        && oDsRouteStatus.Tables[0].Rows[0]["PLAN_DATE"].ToString().Length > 0)
                                    {
                                        drWFStage["PLAN_DATE"] = oDsRouteStatus.Tables[0].Rows[0]["PLAN_DATE"];
                                    }
                                }

                                if (drRemove[i]["BATCH_DELEGATION_ID"].ToString().Length > 0)
                                {
                                    drWFStage["BATCH_DELEGATION_ID"] = drRemove[i]["BATCH_DELEGATION_ID"].ToString();
                                }

                                // A missing sequence is written as DBNull so the template's
                                // SEQUENCE is not carried over.
                                if (sequenceNo > 0)
                                {
                                    drWFStage["SEQUENCE"] = sequenceNo;
                                }
                                else
                                {
                                    drWFStage["SEQUENCE"] = DBNull.Value;
                                }
                                // REASSIGN_TYPE is set only for guided reassignment; in other
                                // cases the template value stays.
                                if (iGUided == (int)Enumerator.Workflow.RoutingOrigin.Guided)
                                {
                                    drWFStage["REASSIGN_TYPE"] = iGUided;
                                }
                                // Routed rows take their progress mode, progress-and-closure flag
                                // and request text from their current routing, along with its
                                // alert and due dates when present.
                                if (Convert.ToInt32(drRemove[i]["RESOURCE_TYPE"].ToString()) == Convert.ToInt32(Enumerator.Workflow.ResourceType.RoutedResource))
                                {
                                    drWFStage["PROGRESS_MODE"] = commentsPropagationFlag;
                                    drWFStage["PROGRESS_AND_CLOSURE"] = progNCloseFlag;
                                    drWFStage["REQUEST"] = sRequest;
                                    //Propagate alert date or due date to new user if updated else copy the existing
                                    if (oDsRouteStatus != null && oDsRouteStatus.Tables.Count > 0 && oDsRouteStatus.Tables[0].Rows.Count > 0
                                        && oDsRouteStatus.Tables[0].Rows[0]["ALERT_DATE"].ToString().Length > 0)
                                    {
                                        drWFStage["ALERT_DATE"] = oDsRouteStatus.Tables[0].Rows[0]["ALERT_DATE"];
                                    }
                                    if (oDsRouteStatus != null && oDsRouteStatus.Tables.Count > 0 && oDsRouteStatus.Tables[0].Rows.Count > 0
                                        && oDsRouteStatus.Tables[0].Rows[0]["DUE_DATE"].ToString().Length > 0)
                                    {
                                        drWFStage["DUE_DATE"] = oDsRouteStatus.Tables[0].Rows[0]["DUE_DATE"];
                                    }
                                }
                                oDs = null;
                                // Every column of the template row becomes a parameter for the
                                // WF_RUN_ROUTING_HISTORY statement. The sub id used is stored on
                                // the input row for the operation log before the counter moves on.
                                CSQLManager.MakeParm(ref oDs, drWFStage);
                                oSQL.Add(CSQLManager.GetSQL("WF_RUN_ROUTING_HISTORY", oDs));
                                drRemove[i]["NEXT_ROUTING_SUB_ID"] = iNextRoutingSubId;
                                iNextRoutingSubId++;
                            }
                            else
                            {
                                // For an existing pending row, it is reset to Unrouted with the
                                // shared SENT_DATE, and SEQUENCE is set to the new number or
                                // passed as null.
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "STATUS", Enumerator.DBManager.DataTypes.Number, ((int)Enumerator.Workflow.ResourceStatus.Unrouted).ToString(), Enumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDs, "SENT_DATE", Enumerator.DBManager.DataTypes.Date, sLogDatetime.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                if (sequenceNo > 0)
                                {
                                    CSQLManager.MakeParm(ref oDs, "SEQUENCE", Enumerator.DBManager.DataTypes.Number, sequenceNo.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref oDs, "SEQUENCE", Enumerator.DBManager.DataTypes.Number, null, Enumerator.DBManager.DBOperators.Equal);
                                }
                                sUpdateSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                                list = new List<string>();
                                list.Add(sUpdateSQL);
                                list.Add(iRunId.ToString());
                                list.Add(iRoutingId.ToString());
                                list.Add(iStageId.ToString());
                                list.Add(drRemove[i]["LOGIN_NAME"].ToString());
                                list.Add(iRouteSubType.ToString());
                                oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.ReplaceRoutingHistory, list));
                            }
                        }
                    }
                }

                // Reopen rows get an audit row, and their routing comments are rewritten with the
                // reopen reason. For example, existing "ok" and new comments "redo" become "[ok]
                // Reopen details : redo", while empty existing comments give " Reopen details :
                // redo".
                DataRow[] drReopen = oDsData.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + (int)Enumerator.Workflow.ResourceActions.Reopen);
                for (int i = 0; i < drReopen.Length; i++)
                {
                    DataRow oRow = oDsInputStage.NewRow();

                    //Fill Audit
                    oTmpDs = new DataSet();
                    list = new List<string>();
                    list.Add(iRunId.ToString());
                    list.Add(drReopen[i]["ROUTING_SUB_ID"].ToString());
                    oTmpDs = oDbm.GetData(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetRunChecklist, list), false);
                    if (oTmpDs != null && oTmpDs.Tables.Count > 0 && oTmpDs.Tables[0].Rows.Count > 0)
                    {
                        oRow["USER_NAME"] = oTmpDs.Tables[0].Rows[0]["USER_NAME"].ToString();
                    }

                    oRow["ADD_REMOVE"] = 0;
                    oRow["RESOURCE_TYPE"] = drReopen[i]["RESOURCE_TYPE"];
                    oDsInputStage.Rows.Add(oRow);

                    oDs = null;
                    list = new List<string>();
                    list.Add(iRunId.ToString());
                    list.Add(drReopen[i]["ROUTING_SUB_ID"].ToString());
                    // Reads the current ROUTING_COMMENTS from the first row that GetRunRoutingData
                    // returns; that row must exist for the run and sub id.
                    sMsg = oDbm.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetRunRoutingData, list), "ROUTING_COMMENTS"), false).Tables[0].Rows[0]["ROUTING_COMMENTS"].ToString();
                    if (sMsg.Length > 0)
                    {
                        sMsg = "[" + sMsg + "]";
                    }
                    oDs = null;
                    // ReopenResourceRun applies Status 0 and the combined comments to the run's
                    // routing row for that sub id.
                    CSQLManager.MakeParm(ref oDs, "Status", Enumerator.DBManager.DataTypes.Number, "0", Enumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDs, "ROUTING_COMMENTS", Enumerator.DBManager.DataTypes.String, sMsg + " Reopen details : " + oDsData.Tables[0].Rows[0]["ROUTING_COMMENTS"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                    sUpdateSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                    list = new List<string>();
                    list.Add(sUpdateSQL);
                    list.Add(iRunId.ToString());
                    list.Add(drReopen[i]["ROUTING_SUB_ID"].ToString());
                    oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.ReopenResourceRun, list));
                }
                // With a known routing id, checklist stage resources, response history and routing
                // history for it are removed within the same batch, after the resource statements.
                if (iRoutingId > 0)
                {
                    list = new List<string>();
                    list.Add(iRoutingId.ToString());
                    oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.RemoveChecklistStageResources, list));
                    oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.RemoveChecklistRespHistory, list));
                    oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.RemoveChecklistRoutHistory, list));
                }
                // Clearing hold and read flags and ActiveUserPropagation are queued last. The
                // whole list then runs in one ExecuteSQL call, and its return decides whether any
                // follow-up runs.
                list = new List<string>();
                list.Add(iRunId.ToString());
                oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.UnHoldUnReadResource, list));
                oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.ActiveUserPropagation, list));
                oReturn = oDbm.ExecuteSQL(oSQL);
                if (oReturn == Enumerator.ReturnCode.Success)
                {
                    // UPDATE HELDBY ,HELDDATE AND HELD DETAILS TO NEW USER
                    if (sNewUser.Length > 0 && sHeldBy.Length > 0)
                    {
                        oDs = null;
                        sUpdateSQL = string.Empty;
                        oSQL = new List<string>();
                        CSQLManager.MakeParm(ref oDs, "HELD_BY", Enumerator.DBManager.DataTypes.String, sNewUser, Enumerator.DBManager.DBOperators.Equal);
                        sUpdateSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                        list = new List<string>();
                        list.Add(sUpdateSQL);
                        list.Add(iRunId.ToString());
                        list.Add(iRoutingId.ToString());
                        oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.UpdateHeldStatus, list));

                        oDsUserName = new DataSet();
                        list = new List<string>();
                        list.Add(sNewUser);
                        sSQL = CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.GetUserNameId, list);
                        oDsUserName = oDbm.GetData(sSQL, false);
                        if (oDsUserName != null && oDsUserName.Tables.Count > 0 && oDsUserName.Tables[0].Rows.Count > 0)
                        {
                            iUserNameId = -1;
                            int.TryParse(oDsUserName.Tables[0].Rows[0]["USERNAME_ID"].ToString(), out iUserNameId);
                            if (iRoutingId > 0)
                                routingUserList.Add(new ReassignChecklistUser() { OPERATION_ID = 0, ROUTING_ID = iRoutingId, NEW_USER_ID = iUserNameId });
                        }

                        oDs = null;
                        sUpdateSQL = string.Empty;
                        // The new HELD_DETAILS appends to the old ones: old "D", holder H and new
                        // user N give "D(H reassigned with N)". HELD_ON keeps the original held
                        // time, or now. It targets the new user's Accepted routed-resource history
                        // row for this run and routing.
                        CSQLManager.MakeParm(ref oDs, "HELD_DETAILS", Enumerator.DBManager.DataTypes.String, sHeldUser+"("+sHeldBy+" reassigned with "+sNewUser+")", Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "HELD_ON", Enumerator.DBManager.DataTypes.Date, sHeldDate, Enumerator.DBManager.DBOperators.Equal);
                        sUpdateSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                        list = new List<string>();
                        list.Add(sUpdateSQL);
                        list.Add(iRunId.ToString());
                        list.Add(iRoutingId.ToString());
                        list.Add(sNewUser);
                        list.Add(((int)Enumerator.Workflow.ResourceStatus.Accepted).ToString());
                        list.Add(((int)Enumerator.Workflow.ResourceType.RoutedResource).ToString());
                        oSQL.Add(CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)SQL.UpdateHeldRoutingHistory, list));
                        // This second batch's result replaces oReturn.
                        oReturn = oDbm.ExecuteSQL(oSQL);
                    }
                }

                if (oReturn == Enumerator.ReturnCode.Success)
                {
                    // Checklist reassignments are applied only once the resource changes have been
                    // stored.
                    if (routingUserList.Count > 0)
                        new CChecklist(ref moBaton).ManageReassign(routingUserList);

                    list = new List<string>();
                    list.Add(iRunId.ToString());
                    list.Add(iStageId.ToString());
                    oTmpDs = new DataSet();
                    // GetWorkFlowNextMaxOrder yields the next stage's ROUTING_SUB_ID and
                    // USER_COUNT. The count is raised by one (4 becomes 5), and both are saved
                    // through UpdateWFRunStagesUserCounts, whose result replaces oReturn. A
                    // non-numeric ROUTING_SUB_ID parses to 0 and skips the update.
                    oTmpDs = oDbm.GetData(CSQLManager.GetSQL(Enumerator.Modules.ROUTING, (int)SQL.GetWorkFlowNextMaxOrder, list), false);
                    if (oTmpDs != null && oTmpDs.Tables.Count > 0 && oTmpDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oTmpDs.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out nextRoutingSubId);
                        int.TryParse(oTmpDs.Tables[0].Rows[0]["USER_COUNT"].ToString(), out nextStageUserCount);
                        nextStageUserCount = nextStageUserCount + 1;
                        if (nextRoutingSubId > 0 && nextStageUserCount > 0)
                        {
                            oDs = null;
                            CSQLManager.MakeParm(ref oDs, "NEXT_ROUTING_SUB_ID", Enumerator.DBManager.DataTypes.Number, nextRoutingSubId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDs, "NEXT_STAGE_USER_COUNT", Enumerator.DBManager.DataTypes.Number, nextStageUserCount.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            sUpdateSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                            list = new List<string>();
                            list.Add(sUpdateSQL);
                            list.Add(iRunId.ToString());
                            list.Add(iStageId.ToString());
                            oReturn = oDbm.ExecuteSQL(CSQLManager.GetSQL(Enumerator.Modules.ROUTING, (int)SQL.UpdateWFRunStagesUserCounts, list));
                        }
                    }

                    //Delegation Audit FIll
                    if (oReturn == Enumerator.ReturnCode.Success
                        && drRemove != null && drRemove.Length > 0
                        && iGUided == (int)Enumerator.Workflow.RoutingOrigin.Guided)
                    {
                        for (int numResource = 0; numResource < drRemove.Length; numResource++)
                        {
                            // Every removal row needs a DELEGATION_ID column here, since a DBNull
                            // value skips the row but a column that does not exist throws.
                            if (drRemove[numResource]["DELEGATION_ID"] != DBNull.Value)
                            {
                                DataSet ds = new DataSet();
                                CSQLManager.MakeParm(ref ds, "LOGIN_NAME", Enumerator.DBManager.DataTypes.String, drRemove[numResource]["LOGIN_NAME"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                                oDbm.GetFieldValue<int>("USER_MSTR", "USER_ID", ref iUserId, ds);

                                DelegationHistory delHistory = new DelegationHistory()
                                {
                                    DELEGATED_USER_ID = iUserId,
                                    DELEGATION_ID = Convert.ToInt32(drRemove[numResource]["DELEGATION_ID"]),
                                    OBJECT_ID = iRoutingId,
                                    OBJECT_TYPE = (int)Enumerator.Objects.Run
                                };
                                objDel.ManageDelegationHistory(delHistory);
                            }
                        }
                    }

                    //Audit Fill for Workflow Operation
                    DataRow dr = null;
                    // Builds one log row per input resource row. PROCESS_ID counts from 1, and
                    // ROUTING_SUB_ID prefers the new sub id set during history insertion, then the
                    // original, then -1.
                    DataSet dsSchema = GetSchemaLogOperation();
                    if (oDsData != null && oDsData.Tables != null && oDsData.Tables["INPUT_RESOURCES"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsData.Tables["INPUT_RESOURCES"].Rows.Count; i++)
                        {
                            dr = dsSchema.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = i + 1;
                            dr["LOG_TIME"] = DateTime.Parse(sLogDatetime);
                            dr["USER_ID"] = moBaton.iUserId;
                            dr["RUN_ID"] = iRunId;
                            dr["ROUTING_ID"] = iRoutingId;
                            if (oDsData.Tables["INPUT_RESOURCES"].Columns.Contains("NEXT_ROUTING_SUB_ID")
                                && !string.IsNullOrEmpty(oDsData.Tables["INPUT_RESOURCES"].Rows[i]["NEXT_ROUTING_SUB_ID"].ToString()))
                            {
                                dr["ROUTING_SUB_ID"] = oDsData.Tables["INPUT_RESOURCES"].Rows[i]["NEXT_ROUTING_SUB_ID"].ToString();
                            }
                            else if (oDsData.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_SUB_ID")
                                && !string.IsNullOrEmpty(oDsData.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_SUB_ID"].ToString()))
                            {
                                dr["ROUTING_SUB_ID"] = oDsData.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_SUB_ID"].ToString();
                            }
                            else
                            {
                                dr["ROUTING_SUB_ID"] = -1;
                            }
                            if (oDsData.Tables["INPUT_RESOURCES"].Columns.Contains("ADD_UPDATE_DELETE_REOPEN")
                                && !string.IsNullOrEmpty(oDsData.Tables["INPUT_RESOURCES"].Rows[i]["ADD_UPDATE_DELETE_REOPEN"].ToString()))
                            {
                                dr["ADD_UPDATE_DELETE_REOPEN"] = oDsData.Tables["INPUT_RESOURCES"].Rows[i]["ADD_UPDATE_DELETE_REOPEN"].ToString();
                            }
                            dsSchema.Tables["INPUT_MAIN"].Rows.Add(dr);
                            dsSchema.AcceptChanges();
                        }
                    }
                    // The log result counts only while oReturn is still Success, so an earlier
                    // failure is not masked by a successful log.
                    Enumerator.ReturnCode oLogReturn = LogOperation(dsSchema, Enumerator.Workflow.Operations.Edit);
                    if (oReturn == Enumerator.ReturnCode.Success)
                        oReturn = oLogReturn;

                    // Logs the audit table of user names through the overload that takes run,
                    // stage and oDsInputStage; its result does not change oReturn.
                    LogOperation(iRunId, Enumerator.Workflow.Operations.Edit, oDsInputStage, 0, 0, iStageId);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception ends here, including the validation throw and failed conversions.
                // The exception text is passed into the Failure message and Failure is returned;
                // this block does not undo statements already executed.
                oErrList = new List<string>();
                oErrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.WORKFLOW, (int)MsgKey.Failure, oErrList));
                oReturn = Enumerator.ReturnCode.Failure;
            }
            finally
            {
                // Runs on every exit path, after the return value is already fixed.
                oDiag.WrenchDiagnosis(Enumerator.DiagnosisTrigger.ProcessExit);

                // Clearing locals only ends this method's references; the caller's input DataSet
                // keeps the columns and values added during the call.
                oErrList = null;
                oDsData = null;
                oDbm = null;
                oDiag = null;
                drNew = null;
                drRemove = null;
                drTmp = null;
                drWFStage = null;
                drDel = null;
                oDsInputExist = null;
                oDs = null;
                oDsRun = null;
                drTable = null;
                dtInputStage = null;
                dtResource = null;
                oSQL = null;
                list = null;
                oTmpDs = null;
                oUtil = null;
                opDS = null;
                oDsInputStage = null;
            }
            return oReturn;
        }
        #endregion
    }
}
