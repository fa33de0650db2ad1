/*
 * Adds pending transmittal rows to TRANS_QUEUE for a task or a document whose workflow has an
 * active RECORD stage. ManageTransmitalQueue reads the object's team and routing details, skips
 * objects with nothing to transmit, checks for an existing queue row, then builds one or more
 * insert statements for the stage's next routing. Statements are collected in a list and run
 * together by a single ExecuteSQL call at the end. For a document, the method first calls itself
 * once per physical-file task, so task queue rows are written before the document's own row is
 * considered. Diagnostics and error messages go through the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Policy;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_MessageBank.CMsgManager;
using static Wrench_SQLBank.CSQLManager;
namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// Returns Success when rows were written or there was nothing to queue,
        /// SucceedWithExceptions when a matching queue row already exists, and Failure on bad
        /// input, missing records, an exception or a failed ExecuteSQL. iTaskId is used only when
        /// eObject is TASK and iDocId only when eObject is DOCUMENT. For any other eObject both
        /// statement lists stay null and the method returns Success without touching the database.
        /// </summary>
        public CEnumerator.ReturnCode ManageTransmitalQueue(int iTaskId, int iDocId, CEnumerator.Objects eObject)
        {
            // Diagnostics are recorded at entry and again in the finally block with the BL_SUB
            // trigger, so the second call runs on every exit, including the early returns inside
            // the try.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failure and is set to Success only by an early return or by a successful
            // ExecuteSQL. An exception or a failed execution therefore leaves Failure as the
            // result.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            // Result of each recursive task call in the document branch. It is reset on every loop
            // pass, so after the loop it holds the outcome of the last task processed.
            CEnumerator.ReturnCode eTransReturnCode = CEnumerator.ReturnCode.Failure;
            oDiag.WrenchDiagnosis();
            CTools oTool = null;
            CTransmittal oTransmittal = null;
            CDBManager oDb = null;
            int iWorkFlowTeamId = -1;
            string sSql = string.Empty;
            DataSet oDsMax = null;
            DataSet oDsDocInsert = null;
            DataSet oDsWorkFlow = null;
            DataSet oDsQueue = null;
            DataSet oDsTaskMax = null;
            List<string> oParms = null;
            List<string> lst = null;
            List<string> oSql = null;
            List<string> oRoutId = null;
            int iReTaskId = -1;
            int iTaskCounter = 0;
            List<int> lstIds = null;
            List<int> lst1 = null;
            List<string> oTaskSql = null;
            // Set when at least one physical-file task call returned plain Success.
            // SucceedWithExceptions, meaning the queue row already existed, does not set it.
            bool bQueueCreated = false;
            try
            {

                // One database manager serves every read in this method and the final execute.
                oDb = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);

                //# Task transmittal
                if (eObject == CEnumerator.Objects.TASK)
                {
                    //# Get task id
                    if (iTaskId < 1)
                    {
                        // Task ids below 1 are rejected before any query runs. WRENCH message 2 is
                        // added to the baton.
                        moBaton.Messages.Add(GetMessage(CEnumerator.Modules.WRENCH, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return (CEnumerator.ReturnCode.Failure);
                    }

                    //# Get team id for that doc
                    oDsMax = new DataSet();
                    oParms = new List<string>();
                    oParms.Add(Convert.ToString(iTaskId));
                    // FilterFields keeps only the four listed columns from the task-detail query.
                    // WF_TEAM_ID and IS_DOCUMENTTASK are the ones read below.
                    sSql = FilterFields(GetSQL(CEnumerator.Modules.TASK, (int)ManageTask.TaskDetailForBackUserModification, oParms), "TASK_NAME,WF_TEAM_ID,IS_DOCUMENTTASK,DOC_GENO_KEY");
                    oDsMax = oDb.GetData(sSql);
                    // No task row means the task cannot be routed. WRENCH message 95 is recorded
                    // and Failure is returned.
                    if (oDsMax == null || oDsMax.Tables.Count < 1 || oDsMax.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(GetMessage(CEnumerator.Modules.WRENCH, 95), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return (CEnumerator.ReturnCode.Failure);
                    }
                    // Compares against the numeric string form of YesOrNo.NO produced by the "d"
                    // format. Tasks not flagged as document tasks return Success and queue
                    // nothing.
                    if (oDsMax.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString().Equals(CEnumerator.YesOrNo.NO.ToString("d")))
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                        return (CEnumerator.ReturnCode.Success);
                    }
                    // If parsing fails, TryParse sets the out value to 0. A missing or non-numeric
                    // team id then falls into the below-1 check and returns Success.
                    int.TryParse(oDsMax.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iWorkFlowTeamId);
                    // Tasks with no team, or on the UNGUIDED_DMS team, are not transmitted. They
                    // return Success so that callers, including the document loop, treat them as
                    // done.
                    if (iWorkFlowTeamId < 1 || iWorkFlowTeamId == (int)CEnumerator.WorkflowTeam.UNGUIDED_DMS)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                        return (CEnumerator.ReturnCode.Success);
                    }
                    lstIds = new List<int>();
                    lstIds.Add(iTaskId);
                    CWorkflow oWork = new CWorkflow(ref moBaton);
                    oDsWorkFlow = new DataSet();
                    // Routing details are limited to the RECORD stage with ACTIVE status. A failed
                    // lookup is reported as Success, so nothing is queued for the task and the
                    // caller does not abort.
                    if (oWork.GetObjectWiseRoutingDetails(CEnumerator.Objects.TASK, lstIds, " STAGE_TYPE = " + (int)CEnumerator.StageType.RECORD + " AND STAGE_STATUS = " + (int)CEnumerator.StageStatus.ACTIVE + " ", ref oDsWorkFlow) == CEnumerator.ReturnCode.Failure)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                        return (CEnumerator.ReturnCode.Success);
                    }
                    // Without an active record stage there is nothing to transmit. Only row 0 of
                    // this result is used from here on.
                    if (oDsWorkFlow == null || oDsWorkFlow.Tables.Count == 0 || oDsWorkFlow.Tables[0].Rows.Count == 0)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                        return (CEnumerator.ReturnCode.Success);
                    }
                    oParms = new List<string>();
                    oDsQueue = new DataSet();
                    // These four parameters are match conditions for GetRowCount: same object id,
                    // TASK object type code, TRANSMITTAL queue type, and a NEXT_ROUTING_ID equal
                    // to the active stage's ROUTING_ID.
                    CSQLManager.MakeParm(ref oDsQueue, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(iTaskId), CEnumerator.DBManager.DBOperators.AND);
                    CSQLManager.MakeParm(ref oDsQueue, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.STRING, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.TASK, CEnumerator.Modules.WRENCH), CEnumerator.DBManager.DBOperators.AND);
                    CSQLManager.MakeParm(ref oDsQueue, "QUEUE_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.QueueType.TRANSMITTAL), CEnumerator.DBManager.DBOperators.AND);
                    CSQLManager.MakeParm(ref oDsQueue, "NEXT_ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                    // A nonzero count means this task already has a queue row for this routing.
                    // The method returns SucceedWithExceptions and adds no duplicate.
                    if (oDb.GetRowCount("TRANS_QUEUE", "OBJECT_ID", oDsQueue) != 0)
                    {
                        eReturnCode = CEnumerator.ReturnCode.SucceedWithExceptions;
                        return (CEnumerator.ReturnCode.SucceedWithExceptions);
                    }
                    else
                    {
                        // Collects every statement for the task path. The list is created only in
                        // this branch, which is how the execute step at the end tells task work
                        // from document work.
                        oTaskSql = new List<string>();

                        iTaskCounter = Convert.ToInt16(oDsWorkFlow.Tables[0].Rows[0]["STAGE_MAX_COUNTER"]);
                        // ROUTING_ID of the active record stage. It keys the output-stage,
                        // parallel and condition lookups below.
                        iReTaskId = Convert.ToInt32(oDsWorkFlow.Tables[0].Rows[0]["ROUTING_ID"]);
                        oRoutId = new List<string>();
                        oRoutId.Add(Convert.ToString(iReTaskId));
                        // Reads the output stage that follows the active routing. Row 0 supplies
                        // the next routing values in the default branch and NEXT_STAGE_USER_COUNT
                        // in the condition branch. If it returns no rows, nothing is queued and
                        // the method ends with Success.
                        sSql = GetSQL(CEnumerator.Modules.TASK, (int)ManageTask.GetTaskOuputStage, oRoutId);
                        oDsTaskMax = oDb.GetData(sSql);

                        if (oDsTaskMax != null && oDsTaskMax.Tables.Count > 0 && oDsTaskMax.Tables[0].Rows.Count > 0)
                        {
                            // Parallel handling applies only when IS_PARALLEL_TASK is 1 and
                            // STAGE_MAX_COUNTER exceeds 1. A parallel task whose counter is 1
                            // takes the single-row path below.
                            if (Convert.ToInt32(oDsWorkFlow.Tables[0].Rows[0]["IS_PARALLEL_TASK"]) == 1 && Convert.ToInt32(oDsWorkFlow.Tables[0].Rows[0]["STAGE_MAX_COUNTER"]) > 1)
                            {
                                oParms = new List<string>();
                                oParms.Add(Convert.ToString(iReTaskId));
                                sSql = GetSQL(CEnumerator.Modules.TASK, (int)ManageTask.GetParallelTaskOuputStage, oParms);
                                // Replaces the output-stage result with one row per parallel next
                                // stage. If this query returns nothing, no row is queued and
                                // oTaskSql stays empty.
                                oDsTaskMax = oDb.GetData(sSql);

                                if (oDsTaskMax != null && oDsTaskMax.Tables.Count > 0 && oDsTaskMax.Tables[0].Rows.Count > 0)
                                {
                                    // Builds one queue insert per parallel next stage. For
                                    // example, three returned rows give three inserts that share
                                    // ROUTING_ID, RUN_ID and REQUEST but differ in next routing,
                                    // sub id and user count.
                                    for (int i = 0; i < oDsTaskMax.Tables[0].Rows.Count; i++)
                                    {
                                        oDsQueue = new DataSet();
                                        // GetNextId is called inside the loop, so each inserted
                                        // row gets its own QUEUE_ID.
                                        MakeParm(ref oDsQueue, "QUEUE_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oTool.GetNextId(CEnumerator.Transmittal.Identifiers.QUEUE_ID)), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, Convert.ToString(moBaton.msLoginName), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(iTaskId), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.STRING, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.TASK, CEnumerator.Modules.WRENCH), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.TransmittalStatus.PENDING), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "QUEUE_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.QueueType.TRANSMITTAL), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["FROM_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);//start routing
                                        // CREATED_DATE comes from the tool's date helper with
                                        // TimeAccuracy.D.
                                        MakeParm(ref oDsQueue, "CREATED_DATE", CEnumerator.DBManager.DataTypes.DATE, oTool.GetDate(CEnumerator.TimeAccuracy.D, false), CEnumerator.DBManager.DBOperators.AND);
                                        // The source sub id is fixed at 0. Only the next-routing
                                        // columns carry sub ids taken from the lookup.
                                        MakeParm(ref oDsQueue, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "NEXT_ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsTaskMax.Tables[0].Rows[i]["NEXT_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "NEXT_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsTaskMax.Tables[0].Rows[i]["NEXT_ROUTING_SUB_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["GUIDED_UNGUIDED"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["RUN_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "NEXT_STAGE_USER_COUNT", CEnumerator.DBManager.DataTypes.INTEGER, oDsTaskMax.Tables[0].Rows[i]["NEXT_STAGE_USER_COUNT"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "REQUEST", CEnumerator.DBManager.DataTypes.STRING, oDsWorkFlow.Tables[0].Rows[0]["REQUEST"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        // Each parameter set becomes a TRANS_QUEUE statement
                                        // through GetSQL. It is only collected here and runs with
                                        // the rest at the end.
                                        oTaskSql.Add(GetSQL(CEnumerator.Transmittal.TransmitTable.TRANS_QUEUE.ToString(), oDsQueue));

                                    }
                                }
                            }
                            else
                            {
                                oParms = new List<string>();
                                oParms.Add(Convert.ToString(iReTaskId));
                                // Checks whether the active routing has a stage condition
                                // attached. Rows here send the task to the condition branch
                                // instead of the plain single-row insert.
                                sSql = GetSQL(CEnumerator.Modules.TASK, (int)ManageTask.CheckRoutingIdForCondition, oParms);
                                DataSet oCondIdDs = oDb.GetData(sSql);
                                if (oCondIdDs != null && oCondIdDs.Tables.Count > 0 && oCondIdDs.Tables[0].Rows.Count > 0)
                                {
                                    DataSet oCondRoutIdDs = new DataSet();
                                    // oParms still holds iReTaskId from above. After these two
                                    // additions it passes, in order, iReTaskId, the MAIN condition
                                    // type and iReTaskId again to MainRoutingIdForCondition.
                                    oParms.Add(Convert.ToString((int)CEnumerator.StageConditionType.MAIN));
                                    oParms.Add(Convert.ToString(iReTaskId));
                                    sSql = GetSQL(CEnumerator.Modules.TASK, (int)ManageTask.MainRoutingIdForCondition, oParms);
                                    oCondRoutIdDs = oDb.GetData(sSql);
                                    // When the main condition routing is found, a single row is
                                    // queued. If it is not found, the conditional task gets no
                                    // queue row and no task-version changes.
                                    if (oCondRoutIdDs != null && oCondRoutIdDs.Tables.Count > 0 && oCondRoutIdDs.Tables[0].Rows.Count > 0)
                                    {
                                        oDsQueue = new DataSet();
                                        MakeParm(ref oDsQueue, "QUEUE_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oTool.GetNextId(CEnumerator.Transmittal.Identifiers.QUEUE_ID)), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, Convert.ToString(moBaton.msLoginName), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(iTaskId), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.STRING, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.TASK, CEnumerator.Modules.WRENCH), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.TransmittalStatus.PENDING), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "QUEUE_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.QueueType.TRANSMITTAL), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["FROM_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);//start routing
                                        MakeParm(ref oDsQueue, "CREATED_DATE", CEnumerator.DBManager.DataTypes.DATE, oTool.GetDate(CEnumerator.TimeAccuracy.D, false), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.AND);
                                        // The next routing and sub id come from the main condition
                                        // routing rather than from the output-stage lookup. The
                                        // user count below still comes from output-stage row 0.
                                        MakeParm(ref oDsQueue, "NEXT_ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCondRoutIdDs.Tables[0].Rows[0]["ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "NEXT_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCondRoutIdDs.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["GUIDED_UNGUIDED"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["RUN_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "NEXT_STAGE_USER_COUNT", CEnumerator.DBManager.DataTypes.INTEGER, oDsTaskMax.Tables[0].Rows[0]["NEXT_STAGE_USER_COUNT"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        MakeParm(ref oDsQueue, "REQUEST", CEnumerator.DBManager.DataTypes.STRING, oDsWorkFlow.Tables[0].Rows[0]["REQUEST"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        oTaskSql.Add(GetSQL(CEnumerator.Transmittal.TransmitTable.TRANS_QUEUE.ToString(), oDsQueue));
                                    }
                                }
                                else
                                {
                                    // Default path for a non-parallel task without a condition: a
                                    // single row whose next routing, sub id and user count all
                                    // come from output-stage row 0.
                                    oDsQueue = new DataSet();
                                    MakeParm(ref oDsQueue, "QUEUE_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oTool.GetNextId(CEnumerator.Transmittal.Identifiers.QUEUE_ID)), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, Convert.ToString(moBaton.msLoginName), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(iTaskId), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.STRING, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.TASK, CEnumerator.Modules.WRENCH), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.TransmittalStatus.PENDING), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "QUEUE_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.QueueType.TRANSMITTAL), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["FROM_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);//start routing
                                    MakeParm(ref oDsQueue, "CREATED_DATE", CEnumerator.DBManager.DataTypes.DATE, oTool.GetDate(CEnumerator.TimeAccuracy.D, false), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "NEXT_ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsTaskMax.Tables[0].Rows[0]["NEXT_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "NEXT_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsTaskMax.Tables[0].Rows[0]["NEXT_ROUTING_SUB_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["GUIDED_UNGUIDED"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["RUN_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "NEXT_STAGE_USER_COUNT", CEnumerator.DBManager.DataTypes.INTEGER, oDsTaskMax.Tables[0].Rows[0]["NEXT_STAGE_USER_COUNT"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    MakeParm(ref oDsQueue, "REQUEST", CEnumerator.DBManager.DataTypes.STRING, oDsWorkFlow.Tables[0].Rows[0]["REQUEST"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    oTaskSql.Add(GetSQL(CEnumerator.Transmittal.TransmitTable.TRANS_QUEUE.ToString(), oDsQueue));

                                    DataSet oTASKTYPEDs = new DataSet();
                                    CSQLManager.MakeParm(ref oTASKTYPEDs, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(iTaskId), CEnumerator.DBManager.DBOperators.AND);
                                    // Reads the TASK_VERSION row for this task to decide whether
                                    // version and workflow statements must join the queue insert.
                                    sSql = GetSQL(CEnumerator.Wrench.TABLE_TWO.TASK_VERSION.ToString(), oTASKTYPEDs);

                                    DataSet oTVDs = oDb.GetData(sSql, true);
                                    bool bNeedUpdate = false;
                                    if (oTVDs != null && oTVDs.Tables.Count > 0 && oTVDs.Tables[0].Rows.Count > 0)
                                    {
                                        // Parses TASK_TYPE with the current culture's number
                                        // format. A DBNull or non-numeric value throws, which
                                        // lands in the catch and leaves Failure as the result.
                                        int iTaskType = (Convert.ToInt32(oTVDs.Tables[0].Rows[0]["TASK_TYPE"], CultureInfo.CurrentCulture.NumberFormat));
                                        // Update is needed when the next counter reaches the
                                        // maximum. For example, TV_COUNTER 1 and TV_MAX_COUNTERS 2
                                        // give 1 + 1 == 2, so true; counter 0 with max 2 gives
                                        // false and falls to the task-type check.
                                        if ((Convert.ToInt32(oTVDs.Tables[0].Rows[0]["TV_COUNTER"]) + 1) == Convert.ToInt32(oTVDs.Tables[0].Rows[0]["TV_MAX_COUNTERS"]))
                                        {
                                            bNeedUpdate = true;

                                        }
                                        else
                                        {
                                            // Below the maximum, only FULL tasks can still need
                                            // the update, and only when IsWorkFlowNeedToRunTwice
                                            // returns true.
                                            if (iTaskType == (int)CEnumerator.TaskType.FULL)
                                            {
                                                bNeedUpdate = CWorkflow.IsWorkFlowNeedToRunTwice();
                                            }
                                        }
                                    }
                                    if (bNeedUpdate)
                                    {
                                        DataSet oParam = null;
                                        // Runs the same TASK_VERSION query again and reads the
                                        // counters from that result for the statement that
                                        // follows.
                                        oDsTaskMax = oDb.GetData(sSql, true);
                                        if (oDsTaskMax != null && oDsTaskMax.Tables.Count > 0 && oDsTaskMax.Tables[0].Rows.Count > 0)
                                        {
                                            oParam = new DataSet();
                                            MakeParm(ref oParam, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(iTaskId), CEnumerator.DBManager.DBOperators.AND);
                                            MakeParm(ref oParam, "TV_COUNTER", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oDsTaskMax.Tables[0].Rows[0]["TV_COUNTER"]), CEnumerator.DBManager.DBOperators.AND);
                                            MakeParm(ref oParam, "TV_MAX_COUNTERS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oDsTaskMax.Tables[0].Rows[0]["TV_MAX_COUNTERS"]), CEnumerator.DBManager.DBOperators.AND);
                                            // Adds a TASK_VERSION statement built from TASK_ID,
                                            // TV_COUNTER and TV_MAX_COUNTERS, with GetSQL's third
                                            // argument set to true. It is skipped if the re-read
                                            // finds no row.
                                            oTaskSql.Add(GetSQL(CEnumerator.Wrench.TABLE_TWO.TASK_VERSION.ToString(), oParam, true));
                                        }
                                        oParam = new DataSet();
                                        MakeParm(ref oParam, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(iTaskId), CEnumerator.DBManager.DBOperators.AND);
                                        // STEP_NO is taken from the active stage's STAGE_SEQ_NO.
                                        // The TASK_WORKFLOW statement is added whenever
                                        // bNeedUpdate is set, even if the version row was not
                                        // found on the re-read.
                                        MakeParm(ref oParam, "STEP_NO", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oDsWorkFlow.Tables[0].Rows[0]["STAGE_SEQ_NO"]), CEnumerator.DBManager.DBOperators.AND);
                                        oTaskSql.Add(GetSQL(CEnumerator.Wrench.TABLE_TWO.TASK_WORKFLOW.ToString(), oParam, true));
                                    }
                                }

                            }
                        }
                    }
                }
                //# Doc Transmittal
                else if (eObject == CEnumerator.Objects.DOCUMENT)
                {
                    // Document ids below 1 are rejected with the same WRENCH message 2 as invalid
                    // task ids.
                    if (iDocId < 1)
                    {
                        moBaton.Messages.Add(GetMessage(CEnumerator.Modules.WRENCH, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return (CEnumerator.ReturnCode.Failure);
                    }
                    oDsMax = new DataSet();
                    lst = new List<string>();
                    lst.Add(Convert.ToString(iDocId));
                    lst.Add(Convert.ToString((int)CEnumerator.DocumentTask.PhysicalFileTask));
                    // Lists the document's physical-file tasks. Each row supplies TASK_ID and
                    // DOC_WF_TEAM_ID for the loop and the user check below.
                    oDsMax = oDb.GetData(GetSQL(CEnumerator.Modules.DOCUMENT, (int)ManageDocumentPackage.GetPhysicalFileTask, lst));
                    bool isTaskExists = false;

                    if (oDsMax != null && oDsMax.Tables.Count > 0 && oDsMax.Tables[0].Rows.Count > 0)
                    {
                        eTransReturnCode = CEnumerator.ReturnCode.Success;
                        for (int i = 0; i < oDsMax.Tables[0].Rows.Count; i++)
                        {
                            // Reset on every pass, so a row without a usable TASK_ID keeps Success
                            // and also sets bQueueCreated, even though no task call is made for
                            // it.
                            eTransReturnCode = CEnumerator.ReturnCode.Success;
                            int oTaskId = -1;
                            int.TryParse(oDsMax.Tables[0].Rows[i]["TASK_ID"].ToString(), out oTaskId);
                            if (oTaskId > 0)
                            {
                                // Recursive call on the task path with document id 0. Each task
                                // call builds and runs its own statements, so its queue rows are
                                // committed before the document row is considered.
                                eTransReturnCode = ManageTransmitalQueue(oTaskId, 0, CEnumerator.Objects.TASK);
                            }
                            if (eTransReturnCode == CEnumerator.ReturnCode.Failure)
                            {
                                // The first failing task stops the loop. Tasks already processed
                                // keep the queue rows they wrote.
                                break;
                            }
                            if (eTransReturnCode == CEnumerator.ReturnCode.Success)
                            {
                                bQueueCreated = true;
                            }
                        }
                        // Because the loop breaks on Failure, a Failure here means some task
                        // failed, and the document is not queued.
                        if (eTransReturnCode == CEnumerator.ReturnCode.Failure)
                        {
                            return (CEnumerator.ReturnCode.Failure);
                        }
                        else if (bQueueCreated)
                        {
                            int iCounter = 0;
                            // Looks for the first non-UNGUIDED_DMS task that already has a
                            // physical-file task user. The break after the first match keeps
                            // iCounter at 0 or 1.
                            for (int i = 0; i < oDsMax.Tables[0].Rows.Count; i++)
                            {
                                if (Convert.ToInt32(oDsMax.Tables[0].Rows[i]["DOC_WF_TEAM_ID"]) != (int)CEnumerator.WorkflowTeam.UNGUIDED_DMS)
                                {
                                    CDataMigration oDataMigration = new CDataMigration(ref moBaton);
                                    if (oDataMigration.IsPhysicalFileTaskUserExists(iDocId, Convert.ToInt32(oDsMax.Tables[0].Rows[i]["TASK_ID"])) == 1)
                                    { 
                                        iCounter += 1;
                                        break;
                                    }

                                }
                            }
                            // Task rows were queued but no physical-file user exists, so the
                            // document returns Success without adding its own row.
                            if (iCounter == 0)
                            {
                                return (CEnumerator.ReturnCode.Success);
                            }
                            else
                            {
                                isTaskExists = true; //if transmit to Queue succeeds and physical file task user also exists then do not insert again 
                            }
                        }
                    }
                    // If no task row was queued, because there were no physical-file tasks or
                    // every call returned SucceedWithExceptions, isTaskExists stays false and the
                    // document goes through its own queue logic below.
                    oDsDocInsert = new DataSet();
                    if (!isTaskExists)//this condition where Queue cration fails in case of transmitting physical file user to container when user exists in Queue
                    {             
                    
                    lst = new List<string>();
                    lst.Add(Convert.ToString(iDocId));
                    // Only DOC_WF_TEAM_ID is kept from the document details. It plays the same
                    // role as WF_TEAM_ID on the task path.
                    sSql = FilterFields(GetSQL(CEnumerator.Modules.DOCUMENT, (int)CommonDMS.GetDocumentDetails, lst), "DOC_WF_TEAM_ID");
                    oDsDocInsert = oDb.GetData(sSql);
                    // A missing document record is a Failure, reported with WRENCH message 98.
                    if (oDsDocInsert == null || oDsDocInsert.Tables.Count < 1 || oDsDocInsert.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(GetMessage(CEnumerator.Modules.WRENCH, 98), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return (CEnumerator.ReturnCode.Failure);
                    }
                    int.TryParse(oDsDocInsert.Tables[0].Rows[0]["DOC_WF_TEAM_ID"].ToString(), out iWorkFlowTeamId);
                    // As for tasks, a team id that is missing, non-numeric, below 1 or
                    // UNGUIDED_DMS returns Success with nothing queued.
                    if (iWorkFlowTeamId < 1 || iWorkFlowTeamId == (int)CEnumerator.WorkflowTeam.UNGUIDED_DMS)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                        return (CEnumerator.ReturnCode.Success);
                    }
                    lstIds = new List<int>();
                    lstIds.Add(iDocId);
                    CWorkflow oWork = new CWorkflow(ref moBaton);
                    oDsWorkFlow = new DataSet();
                    // Same active-RECORD-stage filter as the task path, applied to the document. A
                    // failed lookup is again reported as Success.
                    if (oWork.GetObjectWiseRoutingDetails(CEnumerator.Objects.DOCUMENT, lstIds, " STAGE_TYPE = " + (int)CEnumerator.StageType.RECORD + " AND STAGE_STATUS = " + (int)CEnumerator.StageStatus.ACTIVE + " ", ref oDsWorkFlow) == CEnumerator.ReturnCode.Failure)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                        return (CEnumerator.ReturnCode.Success);
                    }
                    if (oDsWorkFlow == null || oDsWorkFlow.Tables.Count == 0 || oDsWorkFlow.Tables[0].Rows.Count == 0)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                        return (CEnumerator.ReturnCode.Success);
                    }
                    oDsQueue = new DataSet();
                    // Duplicate check for the document: same id, DOCUMENT type code, TRANSMITTAL
                    // queue type, and NEXT_ROUTING_ID equal to the active stage's ROUTING_ID.
                    CSQLManager.MakeParm(ref oDsQueue, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(iDocId), CEnumerator.DBManager.DBOperators.AND);
                    CSQLManager.MakeParm(ref oDsQueue, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.STRING, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.DOCUMENT, CEnumerator.Modules.WRENCH), CEnumerator.DBManager.DBOperators.AND);
                    CSQLManager.MakeParm(ref oDsQueue, "QUEUE_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.QueueType.TRANSMITTAL), CEnumerator.DBManager.DBOperators.AND);
                    CSQLManager.MakeParm(ref oDsQueue, "NEXT_ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                    if (oDb.GetRowCount("TRANS_QUEUE", "OBJECT_ID", oDsQueue) != 0)
                    {
                        eReturnCode = CEnumerator.ReturnCode.SucceedWithExceptions;
                        return (CEnumerator.ReturnCode.SucceedWithExceptions);
                    }

                    // Creating oSql here, in the document branch only, is what directs the execute
                    // step to the document statements.
                    oSql = new List<string>();
                    oDsMax = new DataSet();
                        oRoutId = new List<string>();
                        oRoutId.Add(Convert.ToString(oDsWorkFlow.Tables[0].Rows[0]["ROUTING_ID"]));
                        // The document path reads the output stage through the WORKFLOW module's
                        // GetOutPutStageDetail, not the TASK module query used for tasks. Without
                        // a row, no statement is added and the method returns Success.
                        sSql = GetSQL(CEnumerator.Modules.WORKFLOW, (int)ManageWork.GetOutPutStageDetail, oRoutId);
                        oDsMax = oDb.GetData(sSql);
                    if (oDsMax != null && oDsMax.Tables.Count > 0 && oDsMax.Tables[0].Rows.Count > 0)
                    {
                        oDsQueue = new DataSet();
                        // The document row is filled the same way as a task row, with the document
                        // id and DOCUMENT type code. NEXT_ROUTING_ID, NEXT_ROUTING_SUB_ID and
                        // NEXT_STAGE_USER_COUNT come from the output-stage row.
                        MakeParm(ref oDsQueue, "QUEUE_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oTool.GetNextId(CEnumerator.Transmittal.Identifiers.QUEUE_ID)), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, Convert.ToString(moBaton.msLoginName), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(iDocId), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.STRING, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.DOCUMENT, CEnumerator.Modules.WRENCH), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.TransmittalStatus.PENDING), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "QUEUE_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)CEnumerator.QueueType.TRANSMITTAL), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["FROM_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);//start routing
                        MakeParm(ref oDsQueue, "CREATED_DATE", CEnumerator.DBManager.DataTypes.DATE, oTool.GetDate(CEnumerator.TimeAccuracy.D, false), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "NEXT_ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsMax.Tables[0].Rows[0]["NEXT_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "NEXT_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsMax.Tables[0].Rows[0]["NEXT_ROUTING_SUB_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["GUIDED_UNGUIDED"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWorkFlow.Tables[0].Rows[0]["RUN_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "NEXT_STAGE_USER_COUNT", CEnumerator.DBManager.DataTypes.INTEGER, oDsMax.Tables[0].Rows[0]["NEXT_STAGE_USER_COUNT"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                        MakeParm(ref oDsQueue, "REQUEST", CEnumerator.DBManager.DataTypes.STRING, oDsWorkFlow.Tables[0].Rows[0]["REQUEST"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                        // A single queue statement for the document goes into oSql to be run
                        // below.
                        oSql.Add(GetSQL(CEnumerator.Transmittal.TransmitTable.TRANS_QUEUE.ToString(), oDsQueue));
                    }
                    }
                }
                //#Execute Query
                if (oSql != null && oSql.Count > 0)
                {
                    // If ExecuteSQL does not return Success, eReturnCode stays Failure and no
                    // message is added here.
                    if (oDb.ExecuteSQL(oSql) == CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else if (oTaskSql != null && oTaskSql.Count > 0)
                {
                    // Every statement gathered for the task goes to ExecuteSQL in one call: the
                    // queue inserts and any TASK_VERSION and TASK_WORKFLOW statements.
                    if (oDb.ExecuteSQL(oTaskSql) == CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // Reached when no statement was built, for example when an output-stage or
                    // condition lookup returned nothing, or eObject was neither TASK nor DOCUMENT.
                    // This counts as Success.
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                lst = new List<string>();
                lst.Add(exc.Message);
                // The exception text is passed as the argument of RADAR message 1. eReturnCode
                // keeps its Failure default, so the method returns Failure.
                moBaton.Messages.Add(GetMessage(CEnumerator.Modules.RADAR, 1, lst), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);

            }
            //# finally dispose objects
            finally
            {
                // Closes the diagnosis opened at entry. It runs after every early return, so each
                // exit is logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BL_SUB);
                oDiag = null;
                // Setting these locals to null only drops references. The diagnosis call above is
                // the only step in this block with an effect.
                lst = null;
                oParms = null;
                sSql = null;
                oSql = null;
                oDsWorkFlow = null;
                oDsMax = null;
                oTool = null;
                oTransmittal = null;
                oDb = null;
                oDsDocInsert = null;
                lstIds = null;
            }

            #region ClearObj

            #endregion

            // Reached only when the try did not return early: after the execute step, or after an
            // exception was caught.
            return eReturnCode;


        }
    }
}
