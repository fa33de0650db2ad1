/*
 * Carries out one workflow operation, chosen by the Operations value, on the run described by the
 * caller's DataSet. WFOperations validates the input, opens a transaction, locks the process
 * unless assigning, dispatches to the matching Process routine, refreshes progress and task or
 * document state, then commits or rolls back. After a commit it may run parent scheduling in a
 * second transaction, writes log rows, queues notification mails, stores their ids in
 * INPUT_MAIN.MAIL_IDS and grants document origin access. Failures in mail, run-level logging or
 * parent scheduling go to moBaton.Messages and downgrade the result to RETURN_WARNING.
 */
namespace PelvaNix
{
    #region Namespaces...
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;
    using Wrench_Shared;
    using Wrench_Utilities;
    using Wrench_DataContract;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    #endregion ...

    public partial class CWorkflow
    {
        #region Public Methods...

        /// <summary>
        /// Routing the Stages/Sub-processes
        /// </summary>
        /// <param name="eOperations">WF operation for operations like Assign, Route, start, resume</param>
        /// <param name="oDsInput">Input data of the operation (INPUT_MAIN, INPUT_RESOURCES, INPUT_STAGES, INPUT_MAIL)</param>
        /// <param name="oShortMessages">Short messages</param>
        /// <returns>-1 incase of error, Pass incase of success</returns>
        public CEnumerator.ReturnCode WFOperations(CEnumerator.Workflow.Operations eOperations, ref DataSet oDsInput,
            List<Wrench_DataContract.ShortMessage.ShortMessage> oShortMessages = null)
        {
            //To maintain diagnostics variables....
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Supplies the one timestamp shared by all log rows of this call, records commit and
            // rollback failures, and cuts the mail schema into one data set per mail.
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager;
            CMail oMail = new CMail(ref moBaton);
            // Used only after a committed RUN_COMPLETE, to complete the linked tasks when the
            // run's object type is 0.
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
            // Calls UpdateNextLCS after route, hold and manual routing, and
            // CreateDocUserOriginAccess for the routings touched at the end of a successful call.
            CDocument oDocument = new CDocument(ref moBaton);
            // Stays null unless a successful assignment on object type 0 or 1 starts checklist
            // processing on a background task.
            CChecklist oChecklist = null;
            //To maintain error messages
            List<string> oErrParams = null;
            //To Maintain output messages
            List<string> sarrMessage = null;
            List<string> sarrParams = null;
            List<string> oSubMessage = null;
            // Starts as RETURN_FAIL so that any return taken before an operation runs reports
            // failure; the Process routine and each later step overwrite it.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
            // Result of the mail steps for the current branch; it only ever leads to a warning,
            // never to a rollback, because the mails are built after the commit.
            CEnumerator.ReturnCode iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
            // Result of the run-level LogOperation call; only its failure is acted on, and then
            // only as a warning.
            CEnumerator.ReturnCode iLogRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
            // Collects warnings from run-level logging and from mail; it stays RETURN_SUCCESS
            // unless one of those fails, and it is folded into the result only at the very end,
            // after the finally block.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.RETURN_SUCCESS;
            // RETURN_SUCCESS means a transaction started here is still open. Each commit or
            // rollback inside the try sets it to RETURN_NONE first, so the finally block rolls
            // back only a transaction that no path has closed.
            CEnumerator.ReturnCode iTransCode = CEnumerator.ReturnCode.RETURN_NONE;
            // Set to Sent after the first commit and to Pending after its rollback; Sent lets the
            // logging and mail steps run, Pending lets the auto-route mails be inserted.
            CEnumerator.Workflow.OutboxStatus iOutBoxStatus = CEnumerator.Workflow.OutboxStatus.Pending;
            // Set by LockProcess through its ref parameter; true stops the operation before
            // anything is changed.
            bool bISProcessLocked = false;
            DataSet oDsParams;
            DataSet oDsInputSchema;
            DataTable oDt;
            // Copy of INPUT_RESOURCES for assign, route, forward and manual routing, handed to the
            // run-level LogOperation call; for the other operations it stays the empty table
            // created at the start of the try.
            DataTable oDtInputParams = new DataTable();
            DataSet oClsTask = null;
            DataSet oDsSingleProcessMail;

            // The ids start at -1, but int.TryParse writes 0 when parsing fails, so a blank or
            // non-numeric id in the input ends up as 0 rather than -1.
            int iWFRunId = -1;
            // Routing in STATUS 0 of the run, read after the operation; used as the fallback
            // routing for the log rows and as the first routing granted origin access.
            int iRoutingId = -1;
            // Routing id supplied by the caller; when positive it is preferred over the looked-up
            // routing in the run-level log call. The stage-resource mail branch reuses it for its
            // active-routing lookup.
            int iInputRoutingId = -1;
            // Caller's sub-routing id, passed unchanged to the run-level log call; it stays -1 for
            // operations that read none.
            int iRoutingSubId = -1;
            // Set only by RUN_MODIFYSTAGERESOURCE; it picks the stage for that routine, for its
            // log call and for its active-routing lookup.
            int iStageId = -1;
            int iObjectId = -1;
            // Object type of the run. Assignment first takes the raw input number, later steps
            // re-read it through GetObjectTypeId from the stored run; the values 0 and 1 select
            // the status, percentage and access branches, and -1 means not yet known.
            int iObjectType = -1;
            int iSingleStageId = -1;
            int iTotalMails = 0;
            int iProcessId = 0;
            // Workflow team id, read from WF_ID on assignment and from the run's WF_TEAM_ID on
            // flush; used for the bypass flag, the in-progress status update and the flushed
            // workflow's name.
            int iWFId = 0;
            int iTaskRevNo = -1;
            int iTempTaskId = -1;
            // BYPASS_FIRST_STAGE_ON_START of the assigned team; the value 1 suppresses the
            // assignment mails.
            int iWFTeamUpdateOnStart = -1;
            // PERCENTAGE_PROGRESS of the run after the operation; a positive value is one way to
            // qualify for parent scheduling. It stays 0 for operations outside the progress block,
            // such as RUN_FLUSH or RUN_FORWARD.
            decimal dblPercentage = 0;
            // Reused to hold the workflow team name for the flush log message.
            string sMessage = string.Empty;
            bool bIsMailRequired = false;
            // True when the modified stage still has a routing in STATUS 0; stage resource mails
            // are built only then.
            bool bHasActiveRouting = false;
            // Comma-separated MAIL_ID values gathered by every mail branch; it is never reset, so
            // manual routing, which runs two mail passes, yields the ids of both.
            string sMailIds = string.Empty;
            // Taken once, so every log row written by this call carries the same LOG_TIME.
            string sCurrentTime = string.Empty;
            string sSQL = string.Empty;


            // Ids of routing comments whose text matches a mail's MESSAGE; only the first entry is
            // used for each mail.
            List<int> oListRoutingCommentsId = new List<int>();

            // The same instance starts, commits and rolls back both transactions and runs the
            // reads in between; it is replaced only in the stage-resource mail branch, after the
            // operation's transaction has ended.
            oDBManager = new CDBManager(ref moBaton);
            // Set only for manual routing; together with a Pending outbox it makes the mails
            // gathered by ProcessAutoRoute get inserted.
            bool bIsAutoApprove = false;
            // Filled by ProcessAutoRoute through its ref parameter.
            DataSet oDsListOfMails = new DataSet();
            CUtility oUtility = new CUtility(ref moBaton);
            // Set when parent scheduling, or its commit or rollback, does not succeed; it turns
            // the result into RETURN_WARNING, which also skips the origin-access step.
            bool bISMailFlag = false;
            string sActMessage = string.Empty;
            // Accumulates failure notes, each ending in "; ", for example "Failed to update task
            // status; Failed to clear linked task workflow team; ". The finally block adds the
            // whole text as one message whenever it is not empty.
            string sUpdateTaskPercentageMail = string.Empty;

            try
            {
                // Starts diagnostics; the matching End call sits in the finally block so it runs
                // on every exit.
                oDiagnostics.WrenchDiagnosis();

                oDtInputParams = new DataTable();

                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    // Thrown before any transaction exists; the catch below turns it into a PRJ
                    // message carrying the exception text and RETURN_FAIL.
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PRJ, 2, null, 1)));
                }
                // A failed input check returns the initial RETURN_FAIL with no transaction started
                // and no lock taken.
                if (ValidateInputData(eOperations, ref oDsInput) == CEnumerator.ReturnCode.RETURN_FAIL)
                {
                    return iRetVal;
                }

                // Guarantees the MAIL_IDS column exists so the mail ids can be written back to the
                // caller's row at the end, even when the caller did not supply that column.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_IDS", typeof(string));
                }

                //Begin the Transaction..............
                iTransCode = (CEnumerator.ReturnCode)oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                // DBTransaction returns an int that is cast to ReturnCode; a failed start returns
                // before the process is locked.
                if (iTransCode == CEnumerator.ReturnCode.RETURN_FAIL)
                {
                    return CEnumerator.ReturnCode.RETURN_FAIL;
                }

                //Lock the process for all operations other than assign
                if (eOperations != CEnumerator.Workflow.Operations.RUN_ASSIGN)
                {
                    // LockProcess reports through bISProcessLocked whether the process is already
                    // locked; assignment skips this check entirely.
                    LockProcess(oDsInput, ref bISProcessLocked);
                }
                if (bISProcessLocked == true)
                {
                    // Clearing iTransCode means the finally block issues no rollback for the
                    // transaction started above.
                    iTransCode = CEnumerator.ReturnCode.RETURN_NONE;
                    return CEnumerator.ReturnCode.RETURN_FAIL;
                }

                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("AUTO_CLOSE_CHECKLIST", typeof(int));
                }
                // Forced to 1 on the first input row, whatever the caller sent, before validation
                // and the Process routines run.
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"] = 1;

                new DataSet();

                // Second accuracy; the string is parsed back with DateTime.Parse for each log row.
                sCurrentTime = oTools.GetDate(CEnumerator.TimeAccuracy.Second);

                // Only a validated operation is dispatched; otherwise the else branch at the end
                // of this block sets RETURN_FAIL and rolls the transaction back.
                if (ValidateWFOperations(eOperations, ref oDsInput) == CEnumerator.ReturnCode.RETURN_SUCCESS)
                {
                    // Each case runs one Process routine and copies RUN_ID, ROUTING_ID and
                    // ROUTING_SUB_ID from the first INPUT_MAIN row into locals for logging, mail
                    // and access. Some cases read them only after a successful routine, some
                    // whatever it returned, and RUN_BREAK and RUN_START before it runs.
                    switch (eOperations)
                    {
                        case CEnumerator.Workflow.Operations.RUN_ASSIGN:

                            // set the OBJECT_ID and OBJECT_TYPE "IN" criteria  and RUNID if it is already running
                            iRetVal = ProcessAssign(oDsInput);

                            // Assignment post-processing needs a successful ProcessAssign, because
                            // the run id is found through the object it was assigned to.
                            if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                oDsParams = null;
                                // Filter OBJECT_ID equal to the input id and OBJECT_TYPE equal to
                                // the stored code from GetObjectTypeCode; int.Parse throws on a
                                // non-numeric OBJECT_TYPE, which the catch turns into RETURN_FAIL
                                // with the transaction rolled back in the finally block.
                                CSQLManager.MakeParm(ref oDsParams, "OBJECT_ID", CEnumerator.DBManager.DataTypes.STRING,
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsParams, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER,
                                CSQLManager.GetObjectTypeCode((CEnumerator.Objects)int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString()), CEnumerator.Modules.PRJ), CEnumerator.DBManager.DBOperators.EQUAL);

                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                                // At this point iObjectType is the raw enum number from the input,
                                // not the stored code that later steps convert.
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_ID"].ToString(), out iWFId);

                                oDtInputParams = oDsInput.Tables["INPUT_RESOURCES"].Copy();

                                // Finds the run created for this object; the open-routing lookup
                                // below filters on the id it returns.
                                oDBManager.GetFieldValue<int>("WF_RUN", "RUN_ID", ref iWFRunId, oDsParams);
                                oDsParams = new DataSet();
                                CSQLManager.MakeParm(ref oDsParams, "RUN_ID", CEnumerator.DBManager.DataTypes.STRING, iWFRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsParams, "STATUS", CEnumerator.DBManager.DataTypes.STRING, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // STATUS 0 selects the currently open routing of the run.
                                oDBManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "ROUTING_ID", ref iRoutingId, oDsParams);

                                oDsParams = new DataSet();
                                CSQLManager.MakeParm(ref oDsParams, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING, iWFId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // If the team flag cannot be read, the method returns RETURN_FAIL
                                // while iTransCode still marks the transaction open, so the
                                // finally block rolls it back.
                                if (oDBManager.GetFieldValue<int>("WF_TEAM_MST", "BYPASS_FIRST_STAGE_ON_START", ref iWFTeamUpdateOnStart, oDsParams) != CEnumerator.ReturnCode.RETURN_SUCCESS)
                                {
                                    iRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                    return iRetVal;
                                }
                            }
                            break;

                        case CEnumerator.Workflow.Operations.RUN_ROUTE:
                            //Routing to mid stages of main stages of sub stages
                            iRetVal = ProcessRoute(oDsInput, CEnumerator.Workflow.Operations.RUN_ROUTE);

                            if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                // Ids are read only after a successful route; on failure they keep
                                // their initial values and the transaction is rolled back anyway.
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                                oDtInputParams = oDsInput.Tables["INPUT_RESOURCES"].Copy();
                                oDsParams = new DataSet();
                                CSQLManager.MakeParm(ref oDsParams, "RUN_ID", CEnumerator.DBManager.DataTypes.STRING, iWFRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsParams, "STATUS", CEnumerator.DBManager.DataTypes.STRING, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                oDBManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "ROUTING_ID", ref iRoutingId, oDsParams);
                            }
                            break;

                        case CEnumerator.Workflow.Operations.RUN_HOLD:
                            // Hold, like resume, copies no resources, so the run-level log call
                            // receives the empty table.
                            iRetVal = ProcessHold(oDsInput);

                            if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                                oDsParams = new DataSet();
                                CSQLManager.MakeParm(ref oDsParams, "RUN_ID", CEnumerator.DBManager.DataTypes.STRING, iWFRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsParams, "STATUS", CEnumerator.DBManager.DataTypes.STRING, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                oDBManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "ROUTING_ID", ref iRoutingId, oDsParams);
                            }
                            break;

                        case CEnumerator.Workflow.Operations.RUN_RESUME:
                            iRetVal = ProcessResume(oDsInput);

                            if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                                oDsParams = new DataSet();
                                CSQLManager.MakeParm(ref oDsParams, "RUN_ID", CEnumerator.DBManager.DataTypes.STRING, iWFRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsParams, "STATUS", CEnumerator.DBManager.DataTypes.STRING, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                oDBManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "ROUTING_ID", ref iRoutingId, oDsParams);
                                oDt = new DataTable();
                                // Resume also reads the run's object, converting the stored
                                // OBJECT_TYPE code to an id with GetObjectTypeId.
                                oDt = GetWFRunDetails(iWFRunId);
                                if (oDt != null && oDt.Rows.Count > 0)
                                {
                                    int.TryParse(oDt.Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                                    iObjectType = CSQLManager.GetObjectTypeId(oDt.Rows[0]["OBJECT_TYPE"].ToString());
                                }
                            }
                            break;

                        case CEnumerator.Workflow.Operations.RUN_FORWARD:
                            // Forward reads the ids, the resources and the open routing whatever
                            // ProcessForward returned.
                            iRetVal = ProcessForward(oDsInput);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                            oDtInputParams = oDsInput.Tables["INPUT_RESOURCES"].Copy();
                            oDsParams = new DataSet();
                            CSQLManager.MakeParm(ref oDsParams, "RUN_ID", CEnumerator.DBManager.DataTypes.STRING, iWFRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDsParams, "STATUS", CEnumerator.DBManager.DataTypes.STRING, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            oDBManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "ROUTING_ID", ref iRoutingId, oDsParams);
                            break;

                        case CEnumerator.Workflow.Operations.RUN_CLOSE:
                            // Close looks up no open routing, so iRoutingId stays -1 and is the
                            // fallback routing in the log rows when the input ROUTING_ID is not
                            // positive.
                            iRetVal = ProcessCloseRoute(oDsInput);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                            break;

                        case CEnumerator.Workflow.Operations.RUN_COMPLETE:
                            // Complete is handled like close: ids read regardless of the result,
                            // no open-routing lookup.
                            iRetVal = ProcessComplete(oDsInput);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                            break;

                        // RUN_BREAK is carried out by ProcessHold and RUN_START by ProcessResume,
                        // as RUN_HOLD and RUN_RESUME are.
                        case CEnumerator.Workflow.Operations.RUN_BREAK:
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                            // The ids were taken before ProcessHold runs; no open routing is
                            // looked up for this operation, so iRoutingId stays -1.
                            iRetVal = ProcessHold(oDsInput);
                            break;

                        case CEnumerator.Workflow.Operations.RUN_START:
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                            iRetVal = ProcessResume(oDsInput);
                            break;

                        case CEnumerator.Workflow.Operations.RUN_ACK:
                            // Acknowledge reads its ids after the routine, whatever it returned.
                            iRetVal = ProcessAcknowledge(oDsInput);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);

                            break;

                        case CEnumerator.Workflow.Operations.RUN_REGRET:
                            iRetVal = ProcessRegret(oDsInput);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                            break;

                        case CEnumerator.Workflow.Operations.RUN_MODIFYSTAGERESOURCE:
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            // RUN_ID and STAGE_ID are read first because
                            // ProcessModifyStageResource takes them as arguments; the stage id is
                            // kept for the log call and the mail branch.
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString(), out iStageId);
                            iRetVal = ProcessModifyStageResource(iWFRunId, iStageId, oDsInput);
                            oDsParams = new DataSet();
                            CSQLManager.MakeParm(ref oDsParams, "RUN_ID", CEnumerator.DBManager.DataTypes.STRING, iWFRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDsParams, "STATUS", CEnumerator.DBManager.DataTypes.STRING, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            oDBManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "ROUTING_ID", ref iRoutingId, oDsParams);
                            break;

                        case CEnumerator.Workflow.Operations.RUN_FLUSH:
                            // The run's object and team are read before ProcessFlushWF runs; these
                            // values drive the status reset, the task log and the percentage reset
                            // after it.
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            oDt = new DataTable();
                            oDt = GetWFRunDetails(iWFRunId);
                            if (oDt != null && oDt.Rows.Count > 0)
                            {
                                int.TryParse(oDt.Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                                iObjectType = CSQLManager.GetObjectTypeId(oDt.Rows[0]["OBJECT_TYPE"].ToString());
                                int.TryParse(oDt.Rows[0]["WF_TEAM_ID"].ToString(), out iWFId);
                            }
                            iRetVal = ProcessFlushWF(iWFRunId);
                            break;

                        case CEnumerator.Workflow.Operations.RUN_UPDATE_ROUTING_DETAILS:
                            // This operation ends right after its commit or rollback: no progress
                            // update, log rows or mails follow for it.
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            iRetVal = ProcessUpdateRoutingDetails(oDsInput);
                            break;

                        case CEnumerator.Workflow.Operations.RUN_ACTIVATE_DE_ACTIVATE_STAGE:
                        // Both values share one routine, which is passed the operation value
                        // itself.
                        case CEnumerator.Workflow.Operations.RUN_DE_ACTIVATE_STAGE:
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            iRetVal = ProcessActivateDeActivateStage(oDsInput, eOperations);
                            break;

                        case CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY:


                            bIsAutoApprove = true;
                            // ProcessAutoRoute fills oDsListOfMails; RUN_ID and ROUTING_ID are
                            // read whatever it returned, the sub-routing id and resources only on
                            // success.
                            iRetVal = ProcessAutoRoute(oDsInput, ref oDsListOfMails);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iWFRunId);
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iInputRoutingId);
                            if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                                oDtInputParams = oDsInput.Tables["INPUT_RESOURCES"].Copy();
                            }
                            break;
                        case CEnumerator.Workflow.Operations.RUN_DELEGATION:
                            // Delegation reads no ids, so iWFRunId and the routing ids stay -1 and
                            // the run-level log call after the commit receives those values.
                            iRetVal = ProcessDelegation(oDsInput);
                            break;

                    }

                    // update percentage after the WF operation
                    if (eOperations == CEnumerator.Workflow.Operations.RUN_ASSIGN
                        || eOperations == CEnumerator.Workflow.Operations.RUN_ROUTE
                        || eOperations == CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY
                        || eOperations == CEnumerator.Workflow.Operations.RUN_HOLD
                        || eOperations == CEnumerator.Workflow.Operations.RUN_ACTIVATE_DE_ACTIVATE_STAGE
                        || eOperations == CEnumerator.Workflow.Operations.RUN_COMPLETE
                        || eOperations == CEnumerator.Workflow.Operations.RUN_RESUME)
                    {
                        // Runs only for the listed operations after a successful routine;
                        // RUN_DE_ACTIVATE_STAGE, RUN_FORWARD and RUN_FLUSH, among others, skip it
                        // and leave dblPercentage at 0.
                        if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            oDt = new DataTable();
                            // If the run has no details row, none of the percentage steps run and
                            // the result stays as the routine returned it.
                            oDt = GetWFRunDetails(iWFRunId);
                            if (oDt != null && oDt.Rows.Count > 0)
                            {
                                int.TryParse(oDt.Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                                iObjectType = CSQLManager.GetObjectTypeId(oDt.Rows[0]["OBJECT_TYPE"].ToString());
                                decimal.TryParse(oDt.Rows[0]["PERCENTAGE_PROGRESS"].ToString(), out dblPercentage);
                                if (iObjectType == 1)
                                {
                                    // Object type 1 schedules a calculation request for the object
                                    // itself as a task, with arguments 2 and 1.
                                    oUtility.ScheduledProcessRequest(iObjectId, CEnumerator.Objects.TASK, 2, 1);
                                }
                                else if (iObjectType == 0)
                                {
                                    oClsTask = new DataSet();
                                    oSubMessage = new List<string>();

                                    //get the task id(s) of the project that are corresponding to the document
                                    oSubMessage.Add(iObjectId.ToString());
                                    oSubMessage.Add(0.ToString());
                                    // Query BIZ 147 receives the object id and 0 as its two
                                    // parameters; its TASK_ID rows are the tasks scheduled below.
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 147, oSubMessage);
                                    oClsTask = oDBManager.GetData(sSQL, false);

                                    // The loop runs only when the query returned a first row with
                                    // a non-empty TASK_ID.
                                    if (oClsTask != null && oClsTask.Tables.Count > 0 && oClsTask.Tables[0].Rows.Count > 0 && !oClsTask.Tables[0].Rows[0]["TASK_ID"].ToString().Equals(string.Empty))
                                    {
                                        for (int taskCount = 0; taskCount < oClsTask.Tables[0].Rows.Count; taskCount++)
                                        {
                                            // A TASK_ID that does not parse gives 0, which is then
                                            // used as the task id for both calls below.
                                            int.TryParse(oClsTask.Tables[0].Rows[taskCount]["TASK_ID"].ToString(), out iTempTaskId);

                                            //schedule calculation of the task
                                            oUtility.ScheduledProcessRequest(iTempTaskId, CEnumerator.Objects.TASK, 2, 1);
                                            //schedule calculation of the task to update it's related projects
                                            sarrMessage = new List<string>();
                                            sarrMessage.Add(iTempTaskId.ToString());
                                            sarrParams = new List<string>();
                                            // Query BIZ 1219 is built for each task and run on its
                                            // own.
                                            sarrParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 1219, sarrMessage));
                                            // A failure here only adds a note; it does not change
                                            // iRetVal, so the operation is still committed.
                                            if (oDBManager.ExecuteSQL(sarrParams) != CEnumerator.ReturnCode.RETURN_SUCCESS)
                                            {
                                                sUpdateTaskPercentageMail = sUpdateTaskPercentageMail + "Failed to update related task" + "; ";
                                            }
                                        }
                                    }
                                }

                                // UpdateObjectPercentage overwrites iRetVal; a failure here makes
                                // the transaction roll back below, undoing the operation itself.
                                iRetVal = UpdateObjectPercentage(iWFRunId);
                                if (iRetVal == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    sUpdateTaskPercentageMail = sUpdateTaskPercentageMail + "Failed to update percentage" + "; ";
                                }
                            }
                        }
                    }

                    if (eOperations == CEnumerator.Workflow.Operations.RUN_ASSIGN
                        && iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                    {
                        // After a successful assignment an object of type 1 is marked in progress
                        // with the team id; a failure sets RETURN_FAIL and rolls everything back.
                        if (iObjectType == 1)
                        {
                            iRetVal = UpdateTaskStatus(iObjectId, CEnumerator.Task.Status.INPROGRESS, iWFId);
                            if (iRetVal == CEnumerator.ReturnCode.RETURN_FAIL)
                            {
                                sUpdateTaskPercentageMail = sUpdateTaskPercentageMail + "Failed to update task status" + "; ";
                            }
                        }
                        // The linked-task team is cleared for type 0 or 1 only while everything
                        // before still succeeded.
                        if ((iObjectType == 1 || iObjectType == 0)
                            && iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            iRetVal = ClearLinkedTaskWFTeam(iObjectId, iObjectType);
                            if (iRetVal == CEnumerator.ReturnCode.RETURN_FAIL)
                            {
                                sUpdateTaskPercentageMail = sUpdateTaskPercentageMail + "Failed to clear linked task workflow team" + "; ";
                            }
                        }
                    }
                    else if (eOperations == CEnumerator.Workflow.Operations.RUN_FLUSH
                        && iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                    {
                        if (iObjectType == 1)
                        {
                            // A flushed type 1 object goes back to pending with team 0; a failure
                            // is noted and returned, but the flush log below is still called
                            // before the rollback.
                            iRetVal = UpdateTaskStatus(iObjectId, CEnumerator.Task.Status.PENDING, 0);
                            if (iRetVal == CEnumerator.ReturnCode.RETURN_FAIL)
                            {
                                sUpdateTaskPercentageMail = sUpdateTaskPercentageMail + "Failed to update task status" + "; ";
                            }

                            oDsParams = null;
                            oDsParams = new DataSet();
                            CSQLManager.MakeParm(ref oDsParams, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING, iWFId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            // Reads the team name for the log text; if no name is read, sMessage
                            // stays empty.
                            oDBManager.GetFieldValue<string>("WF_TEAM_MST", "WF_TEAM_NAME", ref sMessage, oDsParams);

                            oDsParams = null;
                            oDsParams = new DataSet();
                            CSQLManager.MakeParm(ref oDsParams, "TASK_ID", CEnumerator.DBManager.DataTypes.STRING, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            // TASK_REVNO of the task is passed to the WBS log entry.
                            oDBManager.GetFieldValue<int>("WBS_DETAILS", "TASK_REVNO", ref iTaskRevNo, oDsParams);
                            // With team name Review the text becomes " Workflow 'Review' flushed.
                            // ".
                            sActMessage = " Workflow " + "'" + sMessage + "'" + " flushed. ";

                            CWorkBreakdownStructure oWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);
                            oWorkBreakdownStructure.LogOperation(CEnumerator.LogOperations.COMPLETE_WF, CEnumerator.Objects.TASK, iObjectId, iTaskRevNo, sActMessage);
                        }
                        else if (iObjectType == 0)
                        {
                            // For type 0 the document percentage is reset to 0, and that call's
                            // result becomes the operation's result.
                            iRetVal = UpdateDocPercentage(iObjectId, 0);
                        }
                    }

                    if (eOperations == CEnumerator.Workflow.Operations.RUN_ROUTE
                        || eOperations == CEnumerator.Workflow.Operations.RUN_HOLD
                        || eOperations == CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY)
                    {
                        if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // UpdateNextLCS runs before the commit; its return value does not
                            // affect iRetVal.
                            oDocument.UpdateNextLCS(iWFRunId);
                        }
                    }

                    // Commit when every step so far succeeded, otherwise roll back; either way
                    // iTransCode becomes RETURN_NONE, so the finally block does not act on this
                    // transaction again.
                    if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                    {
                        //Commit the Transaction..............
                        if (iTransCode == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            iTransCode = CEnumerator.ReturnCode.RETURN_NONE;
                            if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                oTools.TransactionErrorLogger("Method Name : WFOperations"
                                    + "\t" + " Transaction Commit Failed", null);
                                // A failed commit returns RETURN_FAIL at once, skipping logging
                                // and mail; no rollback follows because iTransCode was already
                                // cleared.
                                return CEnumerator.ReturnCode.RETURN_FAIL;
                            }
                        }
                        // Sent lets the logging and mail steps below run.
                        iOutBoxStatus = CEnumerator.Workflow.OutboxStatus.Sent;
                    }
                    else
                    {
                        //Rollback the Transaction..............
                        if (iTransCode == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            iTransCode = CEnumerator.ReturnCode.RETURN_NONE;
                            if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                oTools.TransactionErrorLogger("Method Name : WFOperations"
                                    + "\t" + " Transaction Rollback Failed", null);
                                return CEnumerator.ReturnCode.RETURN_FAIL;
                            }
                        }
                        // Pending keeps the logging and mail steps from running.
                        iOutBoxStatus = CEnumerator.Workflow.OutboxStatus.Pending;
                    }

                    if (eOperations == CEnumerator.Workflow.Operations.RUN_ASSIGN
                        && iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                    {
                        //Check Checklist is available for task/document
                        if (iObjectType == 1 || iObjectType == 0)
                        {
                            oUtility = new CUtility(ref moBaton);
                            // The checklist object gets the baton returned by CopyBaton instead of
                            // moBaton, since its work runs on a thread-pool task while this method
                            // keeps using moBaton.
                            CBaton oBatonCloneForCheckListRead = oUtility.CopyBaton(moBaton);
                            oChecklist = new CChecklist(ref oBatonCloneForCheckListRead);
                            // The task is started after the commit and is not awaited; its result
                            // and any exception do not reach this method's return value.
                            Task.Factory.StartNew(() =>
                            {
                                oChecklist.ProcessCheckList(iObjectId, iObjectType, true);
                            });
                        }
                    }

                    if (eOperations == CEnumerator.Workflow.Operations.RUN_COMPLETE
                        && iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                    {
                        oDt = new DataTable();
                        oDt = GetWFRunDetails(iWFRunId);
                        if (oDt != null && oDt.Rows.Count > 0)
                        {
                            int.TryParse(oDt.Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                            iObjectType = CSQLManager.GetObjectTypeId(oDt.Rows[0]["OBJECT_TYPE"].ToString());
                            // After a committed completion, an object of type 0 has its linked
                            // tasks completed; this runs after the commit, so its failure changes
                            // the returned code and adds a note but does not decide whether the
                            // workflow change was committed.
                            if (iObjectType == 0)
                            {
                                // id document with optional workflow completed then complete linked tasks
                                iRetVal = oWBS.CompleteLinkedTasks(iObjectId);
                                if (iRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                                {
                                    sUpdateTaskPercentageMail = sUpdateTaskPercentageMail + "Failed to complete linked task; ";
                                }
                            }
                        }

                    }

                    // Mails gathered by ProcessAutoRoute are inserted only when the manual routing
                    // did not succeed (outbox Pending) and the list has at least one row.
                    if (iOutBoxStatus == CEnumerator.Workflow.OutboxStatus.Pending && bIsAutoApprove == true
                        && eOperations == CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY && oDsListOfMails != null
                        && oDsListOfMails.Tables.Count > 0 && oDsListOfMails.Tables[0].Rows.Count > 0)
                    {
                        oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsListOfMails, true);
                    }

                    if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                    {
                        // Example: object 120 with progress 0 and type 0 on RUN_ROUTE is skipped;
                        // with progress 25 it qualifies; any successful RUN_COMPLETE qualifies. A
                        // flush qualifies only for type 1 with a positive id, since its progress
                        // stays 0.
                        if ((iObjectId > 0 && dblPercentage > 0) || (iObjectId > 0 && iObjectType == 1)
                            || eOperations == CEnumerator.Workflow.Operations.RUN_COMPLETE)
                        {
                            if (eOperations == CEnumerator.Workflow.Operations.RUN_ASSIGN
                                || eOperations == CEnumerator.Workflow.Operations.RUN_ROUTE
                                || eOperations == CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY
                                || eOperations == CEnumerator.Workflow.Operations.RUN_HOLD
                                || eOperations == CEnumerator.Workflow.Operations.RUN_COMPLETE
                                || eOperations == CEnumerator.Workflow.Operations.RUN_FLUSH)
                            {
                                iTransCode = CEnumerator.ReturnCode.RETURN_NONE;
                                // A second transaction, separate from the already committed
                                // operation, wraps the parent scheduling.
                                iTransCode = (CEnumerator.ReturnCode)oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);

                                // RETURN_NONE is accepted too; the scheduling then runs with no
                                // commit or rollback here, since both check for RETURN_SUCCESS.
                                if (iTransCode == CEnumerator.ReturnCode.RETURN_SUCCESS
                                    || iTransCode == CEnumerator.ReturnCode.RETURN_NONE)
                                {
                                    // Schedules recalculation for the run's object with arguments
                                    // 1 and 0, casting the object type id to Objects.
                                    CEnumerator.ReturnCode iParentRetVal = oUtility.ScheduledProcessRequest(iObjectId, (CEnumerator.Objects)iObjectType, 1, 0);
                                    if (iParentRetVal == CEnumerator.ReturnCode.RETURN_FAIL)
                                    {
                                        sUpdateTaskPercentageMail = sUpdateTaskPercentageMail + "Failed to update task related percentage" + "; ";
                                        bISMailFlag = true;
                                    }

                                    // Any result other than RETURN_SUCCESS rolls back and raises
                                    // bISMailFlag; only RETURN_FAIL also adds a note.
                                    if (iParentRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                                    {
                                        //Commit the Transaction..............
                                        if (iTransCode == CEnumerator.ReturnCode.RETURN_SUCCESS)
                                        {
                                            iTransCode = CEnumerator.ReturnCode.RETURN_NONE;
                                            if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.RETURN_SUCCESS)
                                            {
                                                oTools.TransactionErrorLogger("Method Name : WFOperations" + "(Parent Task updation)"
                                                    + "\t" + " Transaction Commit Failed", null);
                                                // A failed commit only raises the flag; the workflow
                                                // operation itself is already committed.
                                                bISMailFlag = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //Rollback the Transaction..............
                                        if (iTransCode == CEnumerator.ReturnCode.RETURN_SUCCESS)
                                        {
                                            iTransCode = CEnumerator.ReturnCode.RETURN_NONE;
                                            if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.RETURN_SUCCESS)
                                            {
                                                oTools.TransactionErrorLogger("Method Name : WFOperations" + "(Parent Task updation)"
                                                    + "\t" + " Transaction Rollback Failed", null);
                                            }
                                        }
                                        bISMailFlag = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Validation failed: the result is RETURN_FAIL and the transaction is rolled
                    // back; the return below then ends the call.
                    iRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                    if (iTransCode == CEnumerator.ReturnCode.RETURN_SUCCESS)
                    {
                        iTransCode = CEnumerator.ReturnCode.RETURN_NONE;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : WFOperations"
                                + "\t" + " Transaction Rollback Failed", null);
                            return CEnumerator.ReturnCode.RETURN_FAIL;
                        }
                    }
                }

                // Returns whatever the routine gave, without logging, mail or the final warning
                // folding.
                if (eOperations == CEnumerator.Workflow.Operations.RUN_UPDATE_ROUTING_DETAILS)
                {
                    return iRetVal;
                }

                // Only RETURN_FAIL stops here; another non-success code goes on, though with a
                // Pending outbox no logging or mail runs.
                if (iRetVal == CEnumerator.ReturnCode.RETURN_FAIL)
                {
                    return iRetVal;
                }

                // Log rows and mails are written only after the operation has been committed.
                if (iOutBoxStatus == CEnumerator.Workflow.OutboxStatus.Sent)
                {
                    // Stage resource changes write no operation log and go straight to their mail
                    // branch.
                    if (eOperations != CEnumerator.Workflow.Operations.RUN_MODIFYSTAGERESOURCE)
                    {
                        DataRow oRow = null;
                        // GetSchemaLogOperation supplies the empty INPUT_MAIN layout that the rows
                        // below fill, one row per logged routing.
                        DataSet oDsLogInputSchema = GetSchemaLogOperation();
                        new DataSet();
                        if (eOperations == CEnumerator.Workflow.Operations.RUN_ASSIGN)
                        {
                            //log the routing comments given in the first stage routing...
                            DataRow[] drRoutingcomments;
                            // Assignment logs only the resources that carry a ROUTING_SUB_ID,
                            // ordered by RESOURCE_TYPE descending, and only when the resources
                            // table has all three id columns.
                            if (oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_SUB_ID")
                                && oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_ID")
                                && oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("RUN_ID"))
                            {
                                drRoutingcomments = oDsInput.Tables["INPUT_RESOURCES"].Select("ROUTING_SUB_ID IS NOT NULL", "RESOURCE_TYPE DESC");
                                if (drRoutingcomments != null && drRoutingcomments.Length > 0)
                                {
                                    for (int k = 0; k < drRoutingcomments.Length; k++)
                                    {
                                        oRow = oDsLogInputSchema.Tables["INPUT_MAIN"].NewRow();
                                        // PROCESS_ID numbers the log rows from 1.
                                        oRow["PROCESS_ID"] = k + 1;
                                        // Non-positive ids are left unset on the row; int.Parse
                                        // throws on a non-numeric value, which ends in the catch
                                        // with RETURN_FAIL.
                                        if (!string.IsNullOrEmpty(drRoutingcomments[k]["RUN_ID"].ToString()) && int.Parse(drRoutingcomments[k]["RUN_ID"].ToString()) > 0)
                                        {
                                            oRow["RUN_ID"] = drRoutingcomments[k]["RUN_ID"].ToString();
                                        }

                                        if (!string.IsNullOrEmpty(drRoutingcomments[k]["ROUTING_ID"].ToString()) && int.Parse(drRoutingcomments[k]["ROUTING_ID"].ToString()) > 0)
                                        {
                                            oRow["ROUTING_ID"] = drRoutingcomments[k]["ROUTING_ID"].ToString();
                                        }

                                        if (!string.IsNullOrEmpty(drRoutingcomments[k]["ROUTING_SUB_ID"].ToString()) && int.Parse(drRoutingcomments[k]["ROUTING_SUB_ID"].ToString()) > 0)
                                        {
                                            oRow["ROUTING_SUB_ID"] = drRoutingcomments[k]["ROUTING_SUB_ID"].ToString();
                                        }

                                        oRow["USER_ID"] = moBaton.iUserId;
                                        oRow["LOG_TIME"] = DateTime.Parse(sCurrentTime);
                                        oDsLogInputSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);
                                        oDsLogInputSchema.AcceptChanges();
                                    }
                                }
                            }


                            // This result overwrites iRetVal after the commit: a failed log leaves
                            // the change committed but makes the method return RETURN_FAIL and
                            // skips the origin-access step, while the mails below are still built.
                            iRetVal = LogOperation(oDsLogInputSchema, eOperations);
                        }

                        else if (eOperations == CEnumerator.Workflow.Operations.RUN_ROUTE
                             || eOperations == CEnumerator.Workflow.Operations.RUN_HOLD
                             || eOperations == CEnumerator.Workflow.Operations.RUN_RESUME)
                        {
                            // One log row is written for each resource row (a hold's and a resume's
                            // input has none). A missing or non-positive ROUTING_ID falls back to the
                            // open routing, and a missing sub id is stored as -1.
                            if (oDsInput != null && oDsInput.Tables.Contains("INPUT_RESOURCES")
                                && oDsInput.Tables["INPUT_RESOURCES"].Rows.Count > 0)
                            {
                                // PROCESS_ID counts the resource rows from 1.
                                for (int i = 0; i < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; i++)
                                {
                                    oRow = oDsLogInputSchema.Tables["INPUT_MAIN"].NewRow();
                                    oRow["PROCESS_ID"] = i + 1;
                                    oRow["LOG_TIME"] = DateTime.Parse(sCurrentTime);
                                    oRow["RUN_ID"] = iWFRunId;
                                    oRow["USER_ID"] = moBaton.iUserId;
                                    if (oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_ID")
                                        && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_ID"].ToString())
                                        && int.Parse(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_ID"].ToString()) > 0)
                                    {
                                        oRow["ROUTING_ID"] = oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_ID"].ToString();
                                    }
                                    else
                                    {
                                        oRow["ROUTING_ID"] = iRoutingId;
                                    }

                                    if (oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_SUB_ID")
                                        && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_SUB_ID"].ToString()))
                                    {
                                        oRow["ROUTING_SUB_ID"] = oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_SUB_ID"].ToString();
                                    }
                                    else
                                    {
                                        oRow["ROUTING_SUB_ID"] = -1;
                                    }

                                    oDsLogInputSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);
                                    oDsLogInputSchema.AcceptChanges();
                                }
                            }

                            iRetVal = LogOperation(oDsLogInputSchema, eOperations);
                        }

                        else if (eOperations == CEnumerator.Workflow.Operations.RUN_FORWARD)
                        {
                            // Forward writes one log row per resource like the route branch, with
                            // the same routing and sub-routing fallbacks.
                            if (oDsInput != null && oDsInput.Tables != null
                                && oDsInput.Tables["INPUT_RESOURCES"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; i++)
                                {
                                    oRow = oDsLogInputSchema.Tables["INPUT_MAIN"].NewRow();
                                    oRow["PROCESS_ID"] = i + 1;
                                    oRow["LOG_TIME"] = DateTime.Parse(sCurrentTime);
                                    oRow["RUN_ID"] = iWFRunId;
                                    oRow["USER_ID"] = moBaton.iUserId;
                                    if (oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_ID")
                                        && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_ID"].ToString())
                                        && int.Parse(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_ID"].ToString()) > 0)
                                    {
                                        oRow["ROUTING_ID"] = oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_ID"].ToString();
                                    }
                                    else
                                    {
                                        oRow["ROUTING_ID"] = iRoutingId;
                                    }

                                    if (oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_SUB_ID")
                                        && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_SUB_ID"].ToString()))
                                    {
                                        oRow["ROUTING_SUB_ID"] = oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["ROUTING_SUB_ID"].ToString();
                                    }
                                    else
                                    {
                                        oRow["ROUTING_SUB_ID"] = -1;
                                    }

                                    oDsLogInputSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);
                                    oDsLogInputSchema.AcceptChanges();
                                }
                            }

                            iRetVal = LogOperation(oDsLogInputSchema, eOperations);
                        }
                        else if (eOperations == CEnumerator.Workflow.Operations.RUN_COMPLETE
                              || eOperations == CEnumerator.Workflow.Operations.RUN_CLOSE
                              || eOperations == CEnumerator.Workflow.Operations.RUN_BREAK
                              || eOperations == CEnumerator.Workflow.Operations.RUN_START
                              || eOperations == CEnumerator.Workflow.Operations.RUN_ACK
                              || eOperations == CEnumerator.Workflow.Operations.RUN_REGRET
                              || eOperations == CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY)
                        {
                            // These operations log one row per INPUT_MAIN row instead of one per
                            // resource.
                            if (oDsInput != null && oDsInput.Tables != null
                                && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["INPUT_MAIN"].Rows.Count; i++)
                                {
                                    oRow = oDsLogInputSchema.Tables["INPUT_MAIN"].NewRow();
                                    oRow["PROCESS_ID"] = i + 1;
                                    oRow["LOG_TIME"] = DateTime.Parse(sCurrentTime);
                                    // RUN_ID is copied as text when present, without the positive
                                    // check used for ROUTING_ID; otherwise the run id read earlier
                                    // is used.
                                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("RUN_ID")
                                        && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[i]["RUN_ID"].ToString()))
                                    {
                                        oRow["RUN_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[i]["RUN_ID"].ToString();
                                    }
                                    else
                                    {
                                        oRow["RUN_ID"] = iWFRunId;
                                    }

                                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_ID")
                                        && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[i]["ROUTING_ID"].ToString())
                                        && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[i]["ROUTING_ID"].ToString()) > 0)
                                    {
                                        oRow["ROUTING_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[i]["ROUTING_ID"].ToString();
                                    }
                                    else
                                    {
                                        oRow["ROUTING_ID"] = iRoutingId;
                                    }

                                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_SUB_ID")
                                        && !string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[i]["ROUTING_SUB_ID"].ToString()))
                                    {
                                        oRow["ROUTING_SUB_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[i]["ROUTING_SUB_ID"].ToString();
                                    }
                                    else
                                    {
                                        oRow["ROUTING_SUB_ID"] = -1;
                                    }

                                    oRow["USER_ID"] = moBaton.iUserId;
                                    oDsLogInputSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);
                                    oDsLogInputSchema.AcceptChanges();
                                }
                            }

                            // As in the other branches, this result replaces iRetVal.
                            iRetVal = LogOperation(oDsLogInputSchema, eOperations);
                        }



                        // Run-level log call for every committed operation except stage resource
                        // changes. Example: a route with blank input ROUTING_ID parses to 0, so
                        // with open routing 57 the call receives 57; an input ROUTING_ID of 60
                        // would be passed instead.
                        iLogRetVal = LogOperation(iWFRunId, eOperations, oDtInputParams, iInputRoutingId > 0 ? iInputRoutingId : iRoutingId, iRoutingSubId, iStageId);

                        if (iLogRetVal == CEnumerator.ReturnCode.RETURN_FAIL)
                        {
                            // A failure here only adds message VAU 248 and marks a warning; the
                            // operation stays committed.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 248, oErrParams, 1),
                                                "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                                CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }

                    }

                    //Mail
                    if (eOperations == CEnumerator.Workflow.Operations.RUN_ASSIGN)
                    {
                        // The assignment mails are skipped when the assigned team's
                        // BYPASS_FIRST_STAGE_ON_START is 1.
                        if (iWFTeamUpdateOnStart != 1)
                        {
                            // set the data schema for mail operation
                            oDsInputSchema = new DataSet();
                            iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                            int iObjLocal = -1;
                            // The raw input OBJECT_TYPE is compared with the MEETING enum value;
                            // for a meeting GetMailDetails is not called, so only the rows
                            // GetInputSchema produced are walked below.
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjLocal);

                            if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS && iObjLocal != (int)CEnumerator.Objects.MEETING)
                            {
                                iMailRetVal = GetMailDetails(oDsInput, CEnumerator.Workflow.Operations.RUN_ASSIGN, ref oDsInputSchema);
                            }
                            if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                // there will only one record / mail 
                                iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;

                                if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                                {
                                    // The column is added to the whole schema before the loop
                                    // extracts each mail's data.
                                    oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                                }
                                oListRoutingCommentsId = new List<int>();
                                //for each mail to be sent
                                for (int iMail = 0; iMail < iTotalMails; iMail++)
                                {
                                    oDsSingleProcessMail = new DataSet();

                                    // set the data to be send for this mail alone
                                    int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                    oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);

                                    // match data with routing comments table input table  to set the comments id in mail table

                                    if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_MAIN")
                                         && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                    {
                                        // Finds INPUT_MAIN rows whose ROUTING_COMMENTS equals this
                                        // mail's MESSAGE exactly and whose ROUTING_COMMENTS_ID is
                                        // positive; a null id converts to 0 and is left out.
                                        // Example: rows (5, "ok") and (0, "ok") with message "ok"
                                        // give [5].
                                        oListRoutingCommentsId = oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                            && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                        if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                        {
                                            // The first matching id links this mail to its routing
                                            // comment through MESSAGE_CONTENT_ID.
                                            oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                            oDsSingleProcessMail.AcceptChanges();
                                        }
                                    }

                                    // call the mail utility function for this mail
                                    if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                    {
                                        // A failed insert marks the branch as failed, but the loop
                                        // goes on with the remaining mails.
                                        iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                    }

                                    // mail operation successful
                                    // form the csv of successfully sent mail id
                                    if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                    {
                                        // Ids 41 and then 42 build "41,42"; an id is taken
                                        // whenever MAIL_ID holds a value after the insert call.
                                        if (sMailIds.Length > 0)
                                        {
                                            sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                        }
                                        else
                                        {
                                            sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                        }
                                    }
                                }

                            }
                            if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                // Mail failures add message VAU 249 and a warning; the committed
                                // operation is kept.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, oErrParams, 1),
                                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                                    CEnumerator.ReturnCode.RETURN_FAIL, null);
                                iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                            }
                        }
                    }
                    else if (eOperations == CEnumerator.Workflow.Operations.RUN_FORWARD)
                    {
                        if (oDsInput.Tables.Contains("INPUT_MAIL") && oDsInput.Tables["INPUT_MAIL"].Rows.Count > 0)
                        {
                            string mailBoxSubject = oDsInput.Tables["INPUT_MAIL"].Rows[0]["MAIL_SUBJECT"].ToString();
                            string mailBoxMessage = oDsInput.Tables["INPUT_MAIL"].Rows[0]["MAIL_CONTENT"].ToString();

                        }

                        // set the data schema for mail operation
                        oDsInputSchema = new DataSet();
                        // Each mail branch uses a fresh CMail for its schema and inserts.
                        oMail = new CMail(ref moBaton);
                        iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // GetMailDetails builds one schema row per forwarding mail; the mails
                            // are inserted only when both calls succeeded.
                            iMailRetVal = GetMailDetails(oDsInput, eOperations, ref oDsInputSchema);
                        }
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // there will only one record / mail 
                            iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;

                            //forwarding mails
                            if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                            {
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                            }
                            //for each mail to be sent
                            for (int iMail = 0; iMail < iTotalMails; iMail++)
                            {
                                oDsSingleProcessMail = new DataSet();

                                // set the data to be send for this mail alone
                                int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);
                                // Forwarding mails match comments against INPUT_MAIN, as
                                // assignment does.
                                if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_MAIN")
                                         && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oListRoutingCommentsId = oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                        && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                    if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                    {
                                        oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                        oDsSingleProcessMail.AcceptChanges();
                                    }
                                }
                                // call the mail utility function for this mail
                                if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                }
                                //mail operation successful
                                // form the csv of successfully sent mail id
                                if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                {
                                    if (sMailIds.Length > 0)
                                    {
                                        sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                    else
                                    {
                                        sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                }
                            }
                        }
                        if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, oErrParams, 1),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                    CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }
                    }
                    else if (eOperations == CEnumerator.Workflow.Operations.RUN_CLOSE)
                    {
                        // set the data schema for mail operation
                        oDsInputSchema = new DataSet();
                        oMail = new CMail(ref moBaton);
                        iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // Closing mails come from GetMailDetails for RUN_CLOSE and also match
                            // comments against INPUT_MAIN.
                            iMailRetVal = GetMailDetails(oDsInput, eOperations, ref oDsInputSchema);
                        }
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // there will only one record / mail 
                            iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;

                            if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                            {
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                            }
                            //for each mail to be sent
                            for (int iMail = 0; iMail < iTotalMails; iMail++)
                            {
                                oDsSingleProcessMail = new DataSet();

                                // set the data to be send for this mail alone
                                int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);
                                if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_MAIN")
                                         && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oListRoutingCommentsId = oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                        && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                    if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                    {
                                        oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                        oDsSingleProcessMail.AcceptChanges();
                                    }
                                }
                                // call the mail utility function for this mail
                                if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                }
                                // mail operation successful
                                // form the csv of successfully sent mail id
                                if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                {
                                    if (sMailIds.Length > 0)
                                    {
                                        sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                    else
                                    {
                                        sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                }
                            }
                        }
                        // Unlike the other branches, this one warns only on RETURN_FAIL, not on
                        // any non-success code.
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_FAIL)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, null, 1),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                    CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }
                    }
                    else if (eOperations == CEnumerator.Workflow.Operations.RUN_ROUTE
                        || eOperations == CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY)
                    {
                        if (oDsInput.Tables.Contains("INPUT_MAIL") && oDsInput.Tables["INPUT_MAIL"].Rows.Count > 0)
                        {
                            string mailBoxSubject = oDsInput.Tables["INPUT_MAIL"].Rows[0]["MAIL_SUBJECT"].ToString();
                            string mailBoxMessage = oDsInput.Tables["INPUT_MAIL"].Rows[0]["MAIL_CONTENT"].ToString();

                        }
                        if (oDsInput.Tables.Contains("INPUT_STAGES") && oDsInput.Tables["INPUT_STAGES"].Rows.Count == 1)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString(), out iSingleStageId);
                        }

                        // set the data schema for mail operation
                        oDsInputSchema = new DataSet();
                        oMail = new CMail(ref moBaton);
                        iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            if (eOperations == CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY)
                            {
                                // Manual routing builds its first set of mails with the RUN_ROUTE
                                // details; a second pass with its own operation follows after this
                                // chain.
                                iMailRetVal = GetMailDetails(oDsInput, CEnumerator.Workflow.Operations.RUN_ROUTE, ref oDsInputSchema);
                            }
                            else
                            {
                                int iObjectTypeLocal = -1;
                                oDt = new DataTable();
                                // A route reads the run's object type so that GetMailDetails is
                                // skipped for a meeting.
                                oDt = GetWFRunDetails(iWFRunId);
                                if (oDt != null && oDt.Rows.Count > 0)
                                {
                                    iObjectTypeLocal = CSQLManager.GetObjectTypeId(oDt.Rows[0]["OBJECT_TYPE"].ToString());
                                }
                                if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS && iObjectTypeLocal != (int)CEnumerator.Objects.MEETING)
                                {
                                    iMailRetVal = GetMailDetails(oDsInput, eOperations, ref oDsInputSchema);
                                }
                            }
                        }
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;
                            if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                            {
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                            }
                            oListRoutingCommentsId = new List<int>();
                            //for each mail to be sent
                            for (int iMail = 0; iMail < iTotalMails; iMail++)
                            {
                                oDsSingleProcessMail = new DataSet();

                                // set the data to be send for this mail alone
                                int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);
                                if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_STAGES")
                                         && oDsInput.Tables["INPUT_STAGES"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    // Route mails match comments against INPUT_STAGES rather than
                                    // INPUT_MAIN.
                                    oListRoutingCommentsId = oDsInput.Tables["INPUT_STAGES"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                        && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                    if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                    {
                                        oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                        oDsSingleProcessMail.AcceptChanges();
                                    }
                                }

                                // call the mail utility function for this mail
                                if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                }
                                // mail operation successful
                                // form the csv of successfully sent mail id
                                if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                {
                                    if (sMailIds.Length > 0)
                                    {
                                        sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                    else
                                    {
                                        sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                }
                            }
                        }
                        if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, null, 1),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                    CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }

                    }
                    else if (eOperations == CEnumerator.Workflow.Operations.RUN_MODIFYSTAGERESOURCE)
                    {
                        // mail is skipped only when it is explicitly not required
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_REQUIRED")
                            && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_REQUIRED"] != DBNull.Value
                            && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_REQUIRED"].ToString() == "0")
                        {
                            bIsMailRequired = false;
                        }
                        else
                        {
                            // A missing MAIL_REQUIRED column, DBNull or any value other than "0"
                            // counts as mail required.
                            bIsMailRequired = true;
                        }

                        // get the active routing of the modified stage
                        oDsParams = null;
                        CSQLManager.MakeParm(ref oDsParams, "RUN_ID", CEnumerator.DBManager.DataTypes.STRING, iWFRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDsParams, "STAGE_ID", CEnumerator.DBManager.DataTypes.STRING, iStageId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDsParams, "STATUS", CEnumerator.DBManager.DataTypes.STRING, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // A new CDBManager is used for this lookup, after the operation's
                        // transaction has ended.
                        oDBManager = new CDBManager(ref moBaton);
                        // Looks up the STATUS 0 routing for this run and stage into
                        // iInputRoutingId; if nothing is written, it keeps its initial -1 because
                        // this operation never set it.
                        oDBManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "ROUTING_ID", ref iInputRoutingId, oDsParams);
                        if (iInputRoutingId > 0)
                        {
                            bHasActiveRouting = true;
                        }

                        // Both conditions must hold for any stage resource mail to be built.
                        if (bIsMailRequired && bHasActiveRouting)
                        {
                            // set the data schema for mail operation
                            oDsInputSchema = new DataSet();
                            oMail = new CMail(ref moBaton);
                            iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                            int iObjectTypeLocal = -1;
                            oDt = new DataTable();
                            // The run's object type is read so that GetMailDetails is skipped for
                            // a meeting, as in the route branch.
                            oDt = GetWFRunDetails(iWFRunId);
                            if (oDt != null && oDt.Rows.Count > 0)
                            {
                                iObjectTypeLocal = CSQLManager.GetObjectTypeId(oDt.Rows[0]["OBJECT_TYPE"].ToString());
                            }
                            if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS && iObjectTypeLocal != (int)CEnumerator.Objects.MEETING)
                            {
                                iMailRetVal = GetMailDetails(oDsInput, eOperations, ref oDsInputSchema);
                            }
                            if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;
                                if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                                {
                                    oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                                }
                                oListRoutingCommentsId = new List<int>();
                                //for each mail to be sent
                                for (int iMail = 0; iMail < iTotalMails; iMail++)
                                {
                                    oDsSingleProcessMail = new DataSet();

                                    // set the data to be send for this mail alone
                                    int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                    oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);
                                    if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                             && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                             && oDsInput.Tables.Contains("INPUT_MAIN")
                                             && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0
                                             && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                    {
                                        oListRoutingCommentsId = oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                            && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                        if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                        {
                                            oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                            oDsSingleProcessMail.AcceptChanges();
                                        }
                                    }

                                    // call the mail utility function for this mail
                                    if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                    {
                                        iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                    }
                                    // form the csv of successfully sent mail id
                                    if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                    {
                                        if (sMailIds.Length > 0)
                                        {
                                            sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                        }
                                        else
                                        {
                                            sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                        }
                                    }
                                }
                            }
                            if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, oErrParams, 1),
                                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                                    CEnumerator.ReturnCode.RETURN_FAIL, null);
                                iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                            }
                        }
                    }
                    else if (eOperations == CEnumerator.Workflow.Operations.RUN_HOLD)
                    {
                        if (oDsInput.Tables.Contains("INPUT_MAIL") && oDsInput.Tables["INPUT_MAIL"].Rows.Count > 0)
                        {
                            string mailBoxSubject = oDsInput.Tables["INPUT_MAIL"].Rows[0]["MAIL_SUBJECT"].ToString();
                            string mailBoxMessage = oDsInput.Tables["INPUT_MAIL"].Rows[0]["MAIL_CONTENT"].ToString();

                        }

                        // set the data schema for mail operation
                        oDsInputSchema = new DataSet();
                        oMail = new CMail(ref moBaton);
                        iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // Hold mails use the RUN_HOLD details and, like route mails, match
                            // comments against INPUT_STAGES.
                            iMailRetVal = GetMailDetails(oDsInput, eOperations, ref oDsInputSchema);
                        }
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;
                            if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                            {
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                            }
                            oListRoutingCommentsId = new List<int>();
                            //for each mail to be sent
                            for (int iMail = 0; iMail < iTotalMails; iMail++)
                            {
                                oDsSingleProcessMail = new DataSet();

                                // set the data to be send for this mail alone
                                int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);
                                if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_STAGES")
                                         && oDsInput.Tables["INPUT_STAGES"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oListRoutingCommentsId = oDsInput.Tables["INPUT_STAGES"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                        && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                    if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                    {
                                        oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                        oDsSingleProcessMail.AcceptChanges();
                                    }
                                }

                                // call the mail utility function for this mail
                                if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                }
                                // form the csv of successfully sent mail id
                                if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                {
                                    if (sMailIds.Length > 0)
                                    {
                                        sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                    else
                                    {
                                        sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                }
                            }
                        }
                        if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, null, 1),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                    CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }
                    }
                    else if (eOperations == CEnumerator.Workflow.Operations.RUN_COMPLETE)
                    {
                        // set the data schema for mail operation
                        oDsInputSchema = new DataSet();
                        oMail = new CMail(ref moBaton);
                        iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // Completion mails use the RUN_COMPLETE details and match comments
                            // against INPUT_MAIN.
                            iMailRetVal = GetMailDetails(oDsInput, eOperations, ref oDsInputSchema);
                        }
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // there will only one record / mail 
                            iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;
                            if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                            {
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                            }
                            oListRoutingCommentsId = new List<int>();
                            //for each mail to be sent
                            for (int iMail = 0; iMail < iTotalMails; iMail++)
                            {
                                oDsSingleProcessMail = new DataSet();

                                // set the data to be send for this mail alone
                                int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);

                                if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_MAIN")
                                         && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oListRoutingCommentsId = oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                        && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                    if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                    {
                                        oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                        oDsSingleProcessMail.AcceptChanges();
                                    }
                                }
                                // call the mail utility function for this mail
                                if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                }
                                // mail operation successful
                                // form the csv of successfully sent mail id
                                if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                {
                                    if (sMailIds.Length > 0)
                                    {
                                        sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                    else
                                    {
                                        sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                }
                            }
                        }
                        if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, oErrParams, 1),
                                                "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                                CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }


                    }
                    else if (eOperations == CEnumerator.Workflow.Operations.RUN_RESUME)
                    {
                        // set the data schema for mail operation
                        oDsInputSchema = new DataSet();
                        oMail = new CMail(ref moBaton);
                        iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // Resume mails use the RUN_RESUME details and match comments against
                            // INPUT_STAGES, like hold.
                            iMailRetVal = GetMailDetails(oDsInput, eOperations, ref oDsInputSchema);
                        }
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;
                            if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                            {
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                            }
                            oListRoutingCommentsId = new List<int>();
                            //for each mail to be sent
                            for (int iMail = 0; iMail < iTotalMails; iMail++)
                            {
                                oDsSingleProcessMail = new DataSet();

                                // set the data to be send for this mail alone
                                int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);
                                if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_STAGES")
                                         && oDsInput.Tables["INPUT_STAGES"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oListRoutingCommentsId = oDsInput.Tables["INPUT_STAGES"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                        && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                    if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                    {
                                        oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                        oDsSingleProcessMail.AcceptChanges();
                                    }
                                }

                                // call the mail utility function for this mail
                                if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                }
                                // form the csv of successfully sent mail id
                                if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                {
                                    if (sMailIds.Length > 0)
                                    {
                                        sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                    else
                                    {
                                        sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                }
                            }
                        }
                        if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, oErrParams, 1),
                                                "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                                CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }
                    }

                    // Second mail pass for manual routing, built with RUN_ROUTING_MANUALLY; its
                    // mail ids are appended to those of the first pass.
                    if (eOperations == CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY)
                    {
                        oDsInputSchema = new DataSet();
                        oMail = new CMail(ref moBaton);
                        iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            iMailRetVal = GetMailDetails(oDsInput, CEnumerator.Workflow.Operations.RUN_ROUTING_MANUALLY, ref oDsInputSchema);
                        }
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // there will only one record / mail 
                            iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;
                            if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                            {
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                            }
                            oListRoutingCommentsId = new List<int>();
                            //for each mail to be sent
                            for (int iMail = 0; iMail < iTotalMails; iMail++)
                            {
                                oDsSingleProcessMail = new DataSet();

                                // set the data to be send for this mail alone
                                int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);
                                if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_MAIN")
                                         && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oListRoutingCommentsId = oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                        && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                    if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                    {
                                        oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                        oDsSingleProcessMail.AcceptChanges();
                                    }
                                }

                                // call the mail utility function for this mail
                                if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                }
                                // mail operation successful
                                // form the csv of successfully sent mail id
                                if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                {
                                    if (sMailIds.Length > 0)
                                    {
                                        sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                    else
                                    {
                                        sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                }
                            }
                        }
                        if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, oErrParams, 1),
                                                "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                                CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }
                    }

                    if (eOperations == CEnumerator.Workflow.Operations.RUN_ACK)
                    {
                        oDsInputSchema = new DataSet();
                        oMail = new CMail(ref moBaton);
                        iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // Acknowledge mails use the RUN_ACK details and match comments against
                            // INPUT_MAIN.
                            iMailRetVal = GetMailDetails(oDsInput, CEnumerator.Workflow.Operations.RUN_ACK, ref oDsInputSchema);
                        }
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;
                            if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                            {
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                            }
                            oListRoutingCommentsId = new List<int>();
                            //for each mail to be sent
                            for (int iMail = 0; iMail < iTotalMails; iMail++)
                            {
                                oDsSingleProcessMail = new DataSet();

                                // set the data to be send for this mail alone
                                int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);
                                if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_MAIN")
                                         && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oListRoutingCommentsId = oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                        && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                    if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                    {
                                        oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                        oDsSingleProcessMail.AcceptChanges();
                                    }
                                }

                                // call the mail utility function for this mail
                                if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                }
                                // form the csv of successfully sent mail id
                                if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                {
                                    if (sMailIds.Length > 0)
                                    {
                                        sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                    else
                                    {
                                        sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                }
                            }
                        }
                        if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, oErrParams, 1),
                                                "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                                CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }
                    }
                    else if (eOperations == CEnumerator.Workflow.Operations.RUN_ACTIVATE_DE_ACTIVATE_STAGE
                        || eOperations == CEnumerator.Workflow.Operations.RUN_DE_ACTIVATE_STAGE)
                    {
                        if (oDsInput.Tables.Contains("INPUT_MAIL") && oDsInput.Tables["INPUT_MAIL"].Rows.Count > 0)
                        {
                            string mailBoxSubject = oDsInput.Tables["INPUT_MAIL"].Rows[0]["MAIL_SUBJECT"].ToString();
                            string mailBoxMessage = oDsInput.Tables["INPUT_MAIL"].Rows[0]["MAIL_CONTENT"].ToString();

                        }
                        if (oDsInput.Tables.Contains("INPUT_STAGES") && oDsInput.Tables["INPUT_STAGES"].Rows.Count == 1)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_STAGES"].Rows[0]["STAGE_ID"].ToString(), out iSingleStageId);
                        }

                        // set the data schema for mail operation
                        oDsInputSchema = new DataSet();
                        oMail = new CMail(ref moBaton);
                        iMailRetVal = oMail.GetInputSchema(CEnumerator.Mail.Operations.Insert, ref oDsInputSchema);
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // Activation and deactivation share one branch; GetMailDetails
                            // receives the actual operation value.
                            iMailRetVal = GetMailDetails(oDsInput, eOperations, ref oDsInputSchema);
                            if (oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_ID"))
                            {
                                // ROUTING_ID is dropped from the schema before the per-mail split,
                                // so the data sets handed to MailOperations carry no routing id;
                                // this happens even when GetMailDetails failed.
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Remove("ROUTING_ID");
                            }
                        }
                        if (iMailRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            // there will only one record / mail 
                            iTotalMails = oDsInputSchema.Tables["INPUT_MAIN"].Rows.Count;
                            if (!oDsInputSchema.Tables["INPUT_MAIN"].Columns.Contains("MESSAGE_CONTENT_ID"))
                            {
                                oDsInputSchema.Tables["INPUT_MAIN"].Columns.Add("MESSAGE_CONTENT_ID", typeof(int));
                            }
                            oListRoutingCommentsId = new List<int>();
                            //for each mail to be sent
                            for (int iMail = 0; iMail < iTotalMails; iMail++)
                            {
                                oDsSingleProcessMail = new DataSet();

                                // set the data to be send for this mail alone
                                int.TryParse(oDsInputSchema.Tables["INPUT_MAIN"].Rows[iMail]["PROCESS_ID"].ToString(), out iProcessId);

                                oDsSingleProcessMail = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInputSchema, true);
                                if (!string.IsNullOrEmpty(oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString())
                                         && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length > 0
                                         && oDsInput.Tables.Contains("INPUT_STAGES")
                                         && oDsInput.Tables["INPUT_STAGES"].Rows.Count > 0
                                         && oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    // Stage mails match comments against INPUT_STAGES.
                                    oListRoutingCommentsId = oDsInput.Tables["INPUT_STAGES"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID")) > 0)
                                        && (x.Field<string>("ROUTING_COMMENTS") == oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString()))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_COMMENTS_ID"))).ToList();
                                    if (oListRoutingCommentsId != null && oListRoutingCommentsId.Count > 0)
                                    {
                                        oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_CONTENT_ID"] = oListRoutingCommentsId[0];
                                        oDsSingleProcessMail.AcceptChanges();
                                    }
                                }

                                // call the mail utility function for this mail
                                if (oMail.MailOperations(CEnumerator.Mail.Operations.Insert, ref oDsSingleProcessMail, true) == CEnumerator.ReturnCode.RETURN_FAIL)
                                {
                                    iMailRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                }
                                // mail operation successful
                                // form the csv of successfully sent mail id
                                if (oDsSingleProcessMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") && oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                                {
                                    if (sMailIds.Length > 0)
                                    {
                                        sMailIds = sMailIds + "," + oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                    else
                                    {
                                        sMailIds = oDsSingleProcessMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                                    }
                                }
                            }
                        }
                        if (iMailRetVal != CEnumerator.ReturnCode.RETURN_SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VAU, 249, null, 1),
                                                "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                                CEnumerator.ReturnCode.RETURN_FAIL, null);
                            iReturn = CEnumerator.ReturnCode.RETURN_WARNING;
                        }
                    }
                }

                // A parent-scheduling problem sets the result to RETURN_WARNING whatever it held;
                // since the access step below needs RETURN_SUCCESS, no origin access is granted
                // then.
                if (bISMailFlag)
                {
                    iRetVal = CEnumerator.ReturnCode.RETURN_WARNING;
                }



                if (!string.IsNullOrEmpty(sMailIds))
                {
                    // Writes the collected ids into the caller's first INPUT_MAIN row, which
                    // reaches the caller through the ref parameter.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"] = sMailIds;
                }

                if (iRetVal == CEnumerator.ReturnCode.RETURN_SUCCESS)
                {
                    // Origin access is granted only after a fully successful assign, route, stage
                    // resource change, forward, hold or resume.
                    if (eOperations == CEnumerator.Workflow.Operations.RUN_ASSIGN
                        || eOperations == CEnumerator.Workflow.Operations.RUN_ROUTE
                        || eOperations == CEnumerator.Workflow.Operations.RUN_MODIFYSTAGERESOURCE
                        || eOperations == CEnumerator.Workflow.Operations.RUN_FORWARD
                        || eOperations == CEnumerator.Workflow.Operations.RUN_HOLD
                        || eOperations == CEnumerator.Workflow.Operations.RUN_RESUME)
                    {
                        // get the object details of the run if they are not known yet
                        if ((iObjectId <= 0 || iObjectType < 0))
                        {

                            // The object id or type is still unknown, for example after a forward
                            // or a stage resource change, so it is read from the run.
                            oDt = new DataTable();
                            oDt = GetWFRunDetails(iWFRunId);
                            if (oDt != null && oDt.Rows.Count > 0)
                            {
                                int.TryParse(oDt.Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                                iObjectType = CSQLManager.GetObjectTypeId(oDt.Rows[0]["OBJECT_TYPE"].ToString());
                            }
                        }
                        // Only object types 0 and 1 get origin access.
                        if (iObjectType == 0 || iObjectType == 1)
                        {
                            // Access is first granted for the open routing read after the
                            // operation; a failure sets RETURN_FAIL, but the remaining routings
                            // are still processed.
                            if (oDocument.CreateDocUserOriginAccess(iRoutingId, 12) == CEnumerator.ReturnCode.RETURN_FAIL)
                            {
                                iRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                            }

                            // Further routings come from INPUT_STAGES when it has more than one
                            // row and a ROUTING_ID column, otherwise from INPUT_RESOURCES.
                            if (oDsInput.Tables.Contains("INPUT_STAGES")
                                    && oDsInput.Tables["INPUT_STAGES"].Rows.Count > 1
                                    && oDsInput.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_ID"))
                            {
                                List<int> oListRoutingId = new List<int>();
                                // Keeps distinct positive routing ids other than the open one; a
                                // null id converts to 0 and the && stops before Field<int> reads
                                // it. Example: 57, 58, 58 and null with open routing 57 give [58].
                                oListRoutingId = oDsInput.Tables["INPUT_STAGES"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_ID")) > 0) && (x.Field<int>("ROUTING_ID") != iRoutingId))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_ID"))).Distinct().ToList();
                                for (int i = 0; i < oListRoutingId.Count; i++)
                                {
                                    if (oDocument.CreateDocUserOriginAccess(oListRoutingId[i], 12) == CEnumerator.ReturnCode.RETURN_FAIL)
                                    {
                                        iRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                    }
                                }
                            }
                            else if (oDsInput.Tables.Contains("INPUT_RESOURCES")
                            && oDsInput.Tables["INPUT_RESOURCES"].Rows.Count > 0
                            && oDsInput.Tables["INPUT_RESOURCES"].Columns.Contains("ROUTING_ID"))
                            {
                                List<int> oListRoutingId = new List<int>();
                                // Same filter over the resource rows, with the same skip of the
                                // open routing and of null or non-positive ids.
                                oListRoutingId = oDsInput.Tables["INPUT_RESOURCES"].AsEnumerable().Where(x => ((Convert.ToInt32(x.Field<int?>("ROUTING_ID")) > 0) && (x.Field<int>("ROUTING_ID") != iRoutingId))).Select(x => Convert.ToInt32(x.Field<int?>("ROUTING_ID"))).Distinct().ToList();
                                for (int i = 0; i < oListRoutingId.Count; i++)
                                {
                                    if (oDocument.CreateDocUserOriginAccess(oListRoutingId[i], 12) == CEnumerator.ReturnCode.RETURN_FAIL)
                                    {
                                        iRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            catch (Exception oEx)
            {
                // Any exception, including the input check at the top, becomes PRJ message 1 with
                // the exception text and RETURN_FAIL.
                oErrParams = new List<string>();
                oErrParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRJ, 1, oErrParams, 1),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null,
                                    CEnumerator.ReturnCode.RETURN_FAIL, null);
                iRetVal = CEnumerator.ReturnCode.RETURN_FAIL;
            }
            finally
            {

                //if after the try another add messages have been done, add them to the baton
                if (sUpdateTaskPercentageMail != null && sUpdateTaskPercentageMail.Length > 0)
                {
                    // Notes from the percentage, status, linked-task and parent-scheduling steps
                    // are added on every exit, success or not.
                    moBaton.Messages.Add(sUpdateTaskPercentageMail);
                }
                // A transaction still marked open, for example after an exception or the early
                // return on a missing team flag, is rolled back here; a failed rollback is only
                // logged.
                if (iTransCode == CEnumerator.ReturnCode.RETURN_SUCCESS)
                {
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.RETURN_SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : WFOperations"
                            + "\t" + " Transaction Rollback Failed", null);
                    }
                }

                // Closes the diagnostics started at the top of the try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oErrParams = null;
                oMail = null;
                oDBManager = null;
                oDsParams = null;
                oDiagnostics = null;
                oDsSingleProcessMail = null;
                oDsInputSchema = null;
                oDtInputParams = null;
                oWBS = null;
                oDocument = null;
                oDt = null;
                oClsTask = null;
                sarrMessage = null;
                sarrParams = null;
            }

            // Logging and mail warnings reach the result only here: RETURN_FAIL stays, anything
            // else becomes RETURN_WARNING. Returns taken inside the try skip this step.
            if (iReturn == CEnumerator.ReturnCode.RETURN_WARNING)
            {
                iRetVal = (iRetVal == CEnumerator.ReturnCode.RETURN_FAIL) ? iRetVal : CEnumerator.ReturnCode.RETURN_WARNING;
            }

            return iRetVal;
        }
        #endregion ...
    }//End of Class CWorkFlow
}//End of namespace PelvaNix.....
