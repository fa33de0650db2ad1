/*
 * Runs one workflow operation over every process row of the caller's dataset and merges each
 * process's results back into it. For each row of INPUT_MAIN it takes that process's own slice of
 * the input through CTools. For SAVE or EDIT on a team whose workflow type is Radar, it first
 * reconciles the stage resources in two MODIFY_STAGE_RESOURCE passes: one validated through
 * ValidateWFOperations, one run through WFOperations. It then calls WFOperations for the requested
 * operation, may auto-route after START, collects mail ids and stamps status columns on the row.
 * When more than one row was processed and the operation is in a fixed list, the collected mail
 * ids go through CMail as a batch, and the returned ids are written into INPUT_MAIN and
 * INPUT_MAIL_DTL. The shared moBaton carries the user, the message list and the database context
 * through every helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.Data;
using Wrench_Radar;
using Wrench_FileManager;
using Wrench_DataContract.Workflow;
using Wrench_DataContract.Mail;
using Wrench_DataContract.ShortMessage;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region Public methods

        /// <summary>
        /// The method used to handle the various workflow operations
        /// </summary>
        /// <param name="eOperation">Process type</param>
        /// <param name="oDsSchema">Dataset having the requested data</param>
        /// <returns>Returns the status of the operation</returns>
        public CEnumerator.ReturnCode WFProcess(CEnumerator.Workflow.Operations eOperation, ref DataSet oDsSchema, bool bManageMessage = true)
        {
            string sProcessType = string.Empty;
            string sMessage = string.Empty;
            CMail lobjCMail;
            CTools lobjCTools = null;
            CDiagnostics lobjDiagnostics = new CDiagnostics(ref moBaton);
            // Each process's WFOperations call overwrites this, so with several rows the caller
            // gets the value from the last process handled. With zero rows, or when an exception
            // is thrown before the first call, Failure is returned.
            CEnumerator.ReturnCode returnVal = CEnumerator.ReturnCode.Failure;
            List<string> arrMail = new List<string>();
            DataSet oWFProcessInput = null;
            DataSet dsInput = null;
            int iMainTblRows = 0;
            string sNucleusMessage = string.Empty, sNucleusErrorCode = string.Empty;
            int iRunId = -1;
            long iProcessId = 0;
            int iRoutingId = -1;
            int iStageId = -1;
            bool bRadar = false;
            List<ShortMessage> oShortMessage = new List<ShortMessage>();
            DataSet dsData = null;
            DataRow dtRow = null;
            DataSet dsData1 = null;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> lstString = null;
            DataRow[] dataRow = null;
            DataRow[] drWorkflowResources = null;
            CEnumerator.ReturnCode CancelHoldResources = default(CEnumerator.ReturnCode);
            DataTable dtProcessDetails = new DataTable();
            // Filled from the BatchMailOutput list that CMail.ManageBatchMail returns once the
            // loop has finished. It is read only in the post-processing that writes batch and mail
            // ids back into the caller's tables.
            List<BatchMailOutput> batchMailOutput = new List<BatchMailOutput>();
            // Collects one InternalMailId entry per process whose WFOperations output carried
            // MAIL_IDS. It is sent only after every process row has been handled.
            BatchMailRequest batchMailRequests = new BatchMailRequest();
            DataSet dsData2 = null;
            CDBManager oDBManager1 = null;
            int iWFTeamId = -1;
            DataSet dsData3 = null;
            DataRow[] drMail = null;
            // Rebuilt for each rank group in the bulk-mail section, so every BatchMailHeader gets
            // its own list instead of sharing one.
            List<int> mailIds = new List<int>();
            #region Modified on 05-Mar-2025
            #region Purpose : To auto Reassign the Workflow USer from External To Current Logged User
            DataSet dsRunData = null;
            string currentUserName = string.Empty;
            #endregion
            #endregion
            try
            {
                // The Start trigger is paired with the End trigger in the finally block, so the
                // diagnostic span closes even when an exception ends the method early.
                lobjDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                lobjCTools = new CTools(ref moBaton);
                // The row count is taken once, before the loop. Rows that the later merges might
                // add to INPUT_MAIN are therefore never iterated. If INPUT_MAIN is absent, the
                // exception lands in the catch block and Failure is returned.
                iMainTblRows = oDsSchema.Tables["INPUT_MAIN"].Rows.Count;
                // add process detail table to dataset
                if (!oDsSchema.Tables.Contains("PROCESS_DETAILS"))
                {
                    // PROCESS_DETAILS must exist in the caller's dataset, because the end of every
                    // loop iteration merges the slice's PROCESS_DETAILS into it.
                    dtProcessDetails = lobjCTools.CreateTableProcessDetails();
                    oDsSchema.Tables.Add(dtProcessDetails);
                }

                #region Modified on 05-Mar-2025
                #region Purpose : To auto Reassign the Workflow USer from External To Current Logged User
                currentUserName = string.Empty;
                dsRunData = new DataSet();

                // Looks up the logged-in user by moBaton.iUserId through Security query 32.
                // ORIGIN_NAME feeds the routing comments written in the Radar resource passes.
                // When no row comes back, the name stays empty and the comment shows empty
                // parentheses.
                dsRunData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Security, 32, new List<string> { Convert.ToString(moBaton.iUserId) }), false);

                if (dsRunData != null && dsRunData.Tables.Count > 0 && dsRunData.Tables[0].Rows.Count > 0)
                {
                    currentUserName = dsRunData.Tables[0].Rows[0]["ORIGIN_NAME"].ToString();
                }
                #endregion
                #endregion

                // internalMailIds starts empty. Its count after the loop decides whether any batch
                // mail is sent at all.
                batchMailRequests.ObjectType = 12;
                batchMailRequests.internalMailIds = new List<InternalMailId>();
                for (int i = 0; i < iMainTblRows; i++)
                {
                    // Each iteration handles one process on its own. bRadar and
                    // CancelHoldResources are reset here so the previous process's Radar flag or
                    // resource failure does not carry over.
                    dsInput = new DataSet();
                    bRadar = false;
                    CancelHoldResources = default(CEnumerator.ReturnCode);
                    // If PROCESS_ID does not parse, TryParse leaves iProcessId at 0, and that 0 is
                    // what gets passed to GetSingleProcessInputData.
                    long.TryParse(oDsSchema.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out iProcessId);
                    // dsInput holds only this process's rows. All later work reads and writes this
                    // slice, and it is merged back into oDsSchema at the end of the iteration.
                    dsInput = lobjCTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsSchema, true);

                    #region Radar changes
                    #region Modified on 01-Mar-2023
                    // Resource reconciliation applies only to SAVE and EDIT. Other operations go
                    // straight to WFOperations.
                    if (eOperation == CEnumerator.Workflow.Operations.SAVE || eOperation == CEnumerator.Workflow.Operations.EDIT)
                    {
                        #region MyRegion
                        if (dsInput.Tables["INPUT_MAIN"].Columns.Contains("RUN_ID"))
                        {
                            // A RUN_ID that does not parse becomes 0 through TryParse, and the
                            // WF_RUN lookup then runs with 0.
                            int.TryParse(dsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId);
                            DataSet wfTeam = new DataSet();
                            CSQLManager.MakeParm(ref wfTeam, "RUN_ID", CEnumerator.DBManager.DataTypes.Int32, iRunId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CDBManager oCdbManager = new CDBManager(ref moBaton);
                            // The team id is read from WF_RUN for this run. The workflow type is
                            // checked only when the lookup returns Success, so a missing run
                            // leaves bRadar false.
                            if (oCdbManager.GetFieldValue("WF_RUN", "WF_TEAM_ID", ref iWFTeamId, wfTeam) == CEnumerator.ReturnCode.Success)
                            {
                                // bRadar is set here and cleared at the start of each batch row,
                                // so only Radar processes take the resource path.
                                if (GetWorkflowType(iWFTeamId) == CEnumerator.Workflow.WorkflowType.Radar)
                                {
                                    bRadar = true;
                                }
                            }
                        }
                        //Radar Changes - To remove the resources added while creating the process
                        for (int iStages = 0; iStages < dsInput.Tables["INPUT_STAGES"].Rows.Count; iStages++)
                        {
                            // The loop visits every stage of the process, but when bRadar is false
                            // none of its body runs.
                            if (bRadar)
                            {
                                int.TryParse(dsInput.Tables["INPUT_STAGES"].Rows[iStages]["STAGE_ID"].ToString(), out iStageId);
                                DataSet resourcesToBeHeld = new DataSet();
                                // The first pass builds a fresh MODIFY_STAGE_RESOURCE request
                                // dataset for this stage. The schema from
                                // GetSchemaModifyStageResources may lack ROUTING_COMMENTS_ID, so
                                // that column is added when needed.
                                resourcesToBeHeld = GetSchemaModifyStageResources();
                                if (!resourcesToBeHeld.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    resourcesToBeHeld.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                }
                                dtRow = resourcesToBeHeld.Tables["INPUT_MAIN"].NewRow();
                                // Every row in this request carries PROCESS_ID 1, in INPUT_MAIN
                                // and INPUT_RESOURCES alike, rather than the real process id.
                                dtRow["PROCESS_ID"] = 1;
                                dtRow["RUN_ID"] = iRunId;
                                dtRow["STAGE_ID"] = iStageId;
                                // For example, with sUserName "u1" and ORIGIN_NAME "Org", the
                                // comment reads "User has been reassigned by < u1(Org) >".
                                dtRow["ROUTING_COMMENTS"] = "User has been reassigned by < " + moBaton.sUserName + "(" + currentUserName + ") >";
                                resourcesToBeHeld.Tables["INPUT_MAIN"].Rows.Add(dtRow);
                                //Get the Existing Resources and assign to current process dataset
                                lstString = new List<string>();
                                lstString.Add(iRunId.ToString());
                                lstString.Add(iStageId.ToString());
                                dsData1 = new DataSet();
                                // Workflow query 2 with run and stage returns the stage's existing
                                // resource rows. The request's RESOURCE_TYPE 2 rows for this stage
                                // are compared against them.
                                dsData1 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 2, lstString), false);
                                if (dsData1 != null && dsData1.Tables.Count > 0 && dsData1.Tables[0].Rows.Count > 0)
                                {
                                    dataRow = dsInput.Tables["INPUT_RESOURCES"].Select("RESOURCE_TYPE = 2 AND STAGE_ID = " + iStageId.ToString());
                                    if (dataRow != null && dataRow.Length > 0)
                                    {
                                        for (int iResource = 0; iResource < dataRow.Length; iResource++)
                                        {
                                            // A login from the request counts as new only when the
                                            // stage has no row with the same login name. The name
                                            // is put between quotes in the filter, with any quote
                                            // character in it doubled.
                                            if (dsData1.Tables[0].Select("LOGIN_NAME = '" + dataRow[iResource]["LOGIN_NAME"].ToString().Replace("'", "''") + "'").Length == 0)
                                            {
                                                // Request logins missing from the stage are added
                                                // with ADD_UPDATE_DELETE_REOPEN 0. The second pass
                                                // below uses 2 instead.
                                                dtRow = resourcesToBeHeld.Tables["INPUT_RESOURCES"].NewRow();
                                                dtRow["PROCESS_ID"] = 1;
                                                dtRow["LOGIN_NAME"] = dataRow[iResource]["LOGIN_NAME"].ToString();
                                                dtRow["RESOURCE_TYPE"] = 2;
                                                dtRow["ADD_UPDATE_DELETE_REOPEN"] = 0;
                                                resourcesToBeHeld.Tables["INPUT_RESOURCES"].Rows.Add(dtRow);
                                            }
                                        }
                                    }
                                }
                                lstString = new List<string>();
                                lstString.Add(iRunId.ToString());
                                lstString.Add(iStageId.ToString());
                                dsData1 = new DataSet();
                                // Workflow query 13 with the same run and stage gives the existing
                                // rows compared against the request's RESOURCE_TYPE 1 resources.
                                dsData1 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 13, lstString), false);
                                if (dsData1 != null && dsData1.Tables[0].Rows.Count > 0 && dsInput.Tables[0].Rows.Count > 0)
                                {
                                    drWorkflowResources = dsInput.Tables["INPUT_RESOURCES"].Select("RESOURCE_TYPE = 1 AND STAGE_ID = " + iStageId.ToString());
                                    if (drWorkflowResources != null && drWorkflowResources.Length > 0)
                                    {
                                        for (int iResource = 0; iResource < drWorkflowResources.Length; iResource++)
                                        {
                                            // This check runs against the caller's whole
                                            // INPUT_RESOURCES table, matching on login name only,
                                            // not against this process's slice or stage.
                                            if (oDsSchema.Tables["INPUT_RESOURCES"].Select("LOGIN_NAME = '" + drWorkflowResources[iResource]["LOGIN_NAME"].ToString().Replace("'", "''") + "'").Length == 0)
                                            {
                                                dtRow = resourcesToBeHeld.Tables["INPUT_RESOURCES"].NewRow();
                                                dtRow["PROCESS_ID"] = 1;
                                                dtRow["LOGIN_NAME"] = drWorkflowResources[iResource]["LOGIN_NAME"].ToString();
                                                dtRow["RESOURCE_TYPE"] = 1;
                                                dtRow["ADD_UPDATE_DELETE_REOPEN"] = 0;
                                                resourcesToBeHeld.Tables["INPUT_RESOURCES"].Rows.Add(dtRow);
                                            }
                                        }
                                    }
                                }
                                if (resourcesToBeHeld.Tables["INPUT_RESOURCES"].Rows.Count > 0)
                                {
                                    // The first pass goes through ValidateWFOperations and runs
                                    // only when at least one resource row was built. On Failure
                                    // the stage loop stops, the remaining stages are left
                                    // untouched, and the main operation for this process is
                                    // skipped.
                                    CancelHoldResources = ValidateWFOperations(CEnumerator.Workflow.Operations.MODIFY_STAGE_RESOURCE, ref resourcesToBeHeld);
                                    if (CancelHoldResources == CEnumerator.ReturnCode.Failure)
                                    {
                                        break;
                                    }
                                }
                                #region added for Add resources
                                // The second pass re-reads the same stage id and starts again from
                                // an empty request dataset, so nothing from the first pass is
                                // carried into it.
                                int.TryParse(dsInput.Tables["INPUT_STAGES"].Rows[iStages]["STAGE_ID"].ToString(), out iStageId);
                                resourcesToBeHeld = new DataSet();
                                resourcesToBeHeld = GetSchemaModifyStageResources();
                                if (!resourcesToBeHeld.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    resourcesToBeHeld.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                }
                                dtRow = resourcesToBeHeld.Tables["INPUT_MAIN"].NewRow();
                                dtRow["PROCESS_ID"] = 1;
                                dtRow["RUN_ID"] = iRunId;
                                dtRow["STAGE_ID"] = iStageId;
                                dtRow["ROUTING_COMMENTS"] = "User has been reassigned by < " + moBaton.sUserName + "(" + currentUserName + ") >";
                                resourcesToBeHeld.Tables["INPUT_MAIN"].Rows.Add(dtRow);
                                //Get the Existing Resources and assign to current process dataset
                                lstString = new List<string>();
                                lstString.Add(iRunId.ToString());
                                lstString.Add(iStageId.ToString());
                                dsData1 = new DataSet();
                                dsData1 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 2, lstString), false);
                                if (dsData1 != null && dsData1.Tables.Count > 0 && dsData1.Tables[0].Rows.Count > 0)
                                {
                                    for (int iResource = 0; iResource < dsData1.Tables[0].Rows.Count; iResource++)
                                    {
                                        // Each existing stage login without a RESOURCE_TYPE 2 row
                                        // of the same name in the caller's INPUT_RESOURCES gets a
                                        // row with code 2. For example, if the stage holds logins
                                        // A and B and the caller lists only A, B is added.
                                        if (oDsSchema.Tables["INPUT_RESOURCES"].Select("RESOURCE_TYPE = 2" + " AND LOGIN_NAME = '" + dsData1.Tables[0].Rows[iResource]["LOGIN_NAME"].ToString().Replace("'", "''") + "'").Length == 0)
                                        {
                                            dtRow = resourcesToBeHeld.Tables["INPUT_RESOURCES"].NewRow();
                                            dtRow["PROCESS_ID"] = 1;
                                            dtRow["LOGIN_NAME"] = dsData1.Tables[0].Rows[iResource]["LOGIN_NAME"].ToString();
                                            dtRow["RESOURCE_TYPE"] = 2;
                                            dtRow["ADD_UPDATE_DELETE_REOPEN"] = 2;
                                            resourcesToBeHeld.Tables["INPUT_RESOURCES"].Rows.Add(dtRow);
                                        }
                                    }
                                }
                                //Get the Existing Resources and assign to current process dataset
                                lstString = new List<string>();
                                lstString.Add(iRunId.ToString());
                                lstString.Add(iStageId.ToString());
                                dsData1 = new DataSet();
                                dsData1 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 13, lstString), false);
                                if (dsData1 != null && dsData1.Tables.Count > 0 && dsData1.Tables[0].Rows.Count > 0)
                                {
                                    for (int iResource = 0; iResource < dsData1.Tables[0].Rows.Count; iResource++)
                                    {
                                        // The same comparison is made for RESOURCE_TYPE 1, using
                                        // the rows returned by query 13.
                                        if (oDsSchema.Tables["INPUT_RESOURCES"].Select("RESOURCE_TYPE = 1 AND LOGIN_NAME = '" + dsData1.Tables[0].Rows[iResource]["LOGIN_NAME"].ToString().Replace("'", "''") + "'").Length == 0)
                                        {
                                            dtRow = resourcesToBeHeld.Tables["INPUT_RESOURCES"].NewRow();
                                            dtRow["PROCESS_ID"] = 1;
                                            dtRow["LOGIN_NAME"] = dsData1.Tables[0].Rows[iResource]["LOGIN_NAME"].ToString();
                                            dtRow["RESOURCE_TYPE"] = 1;
                                            dtRow["ADD_UPDATE_DELETE_REOPEN"] = 2;
                                            resourcesToBeHeld.Tables["INPUT_RESOURCES"].Rows.Add(dtRow);
                                        }
                                    }
                                }
                                if (resourcesToBeHeld.Tables["INPUT_RESOURCES"].Rows.Count > 0)
                                {
                                    // This pass runs through WFOperations and shares
                                    // oShortMessage, so its short messages join those of the main
                                    // operations. A Failure again stops the stage loop and blocks
                                    // this process's main operation.
                                    CancelHoldResources = WFOperations(CEnumerator.Workflow.Operations.MODIFY_STAGE_RESOURCE, ref resourcesToBeHeld, oShortMessage);
                                    if (CancelHoldResources == CEnumerator.ReturnCode.Failure)
                                    {
                                        break;
                                    }
                                }
                                #endregion
                            }
                        }
                        #endregion
                        //Radar Changes - END
                    }
                    #endregion
                    #endregion
                    // CancelHoldResources is reset at the start of each batch row. Once a resource
                    // step fails, this operation is skipped for that process only.
                    if (CancelHoldResources != CEnumerator.ReturnCode.Failure)
                    {
                        // The requested operation runs on the slice. WFOperations may add result
                        // columns such as MAIL_IDS, RUN_ID or ROUTING_ID, which the following
                        // steps read.
                        returnVal = WFOperations(eOperation, ref dsInput, oShortMessage);
                        if (dsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                        {
                            string alteredMailIds = dsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"].ToString();
                            if (!string.IsNullOrEmpty(alteredMailIds))
                            {
                                // Splits the comma list and drops empty pieces, so "5,7," gives
                                // [5, 7]. A piece that is not a number makes Convert.ToInt32
                                // throw. The outer catch then ends the whole batch, leaving the
                                // remaining rows unprocessed.
                                List<int> deactivateAltMail = alteredMailIds.Split(',').ToList().Where(x => !string.IsNullOrEmpty(x)).Select(x => Convert.ToInt32(x)).ToList();
                                // Convert.ToInt32 on the long process id throws OverflowException
                                // for ids above the int range, which also ends in the outer catch.
                                batchMailRequests.internalMailIds.Add(new InternalMailId { PROCESS_ID = Convert.ToInt32(iProcessId), mailIds = deactivateAltMail });
                            }
                        }
                        #region Workflow Auto Routing for Investigator
                        // To do the Auto Routing if Workflow return type is Success and
                        // The operation for the Workflow is to Start a Process either by a Controller or an Investigator.
                        if (returnVal == CEnumerator.ReturnCode.Success && eOperation == CEnumerator.Workflow.Operations.START)
                        {
                            if (dsInput.Tables["INPUT_MAIN"].Columns.Contains("RUN_ID"))
                            {
                                int.TryParse(dsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId);
                            }
                            if (dsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_ID"))
                            {
                                int.TryParse(dsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                            }
                            // 'RoutingId' will not have any value when the operation called is begin tasks(from workflow) or start process while submitting with is 'Approve'
                            if (iRoutingId > 0 && iRunId > 0)
                            {
                                // Auto-routing runs only when both ids are positive. A Failure
                                // from it is turned into ContinueExecution with message 118, so
                                // the started process is not reported as failed.
                                returnVal = AutoRouteOnWorkflowStart(dsInput);
                                if (returnVal == CEnumerator.ReturnCode.Failure)
                                {
                                    returnVal = CEnumerator.ReturnCode.ContinueExecution;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 118, null, 1), string.Empty, -1, -1, string.Empty, 1);
                                }

                            }

                        }
                        #endregion
                    }

                    // Cleared before each process, so one process never reports the nucleus
                    // message or code left by the previous one.
                    sNucleusMessage = string.Empty;
                    sNucleusErrorCode = string.Empty;
                    // manage shortmessage
                    if (bManageMessage)
                    {
                        try
                        {
                            // Any exception from ManageMessage is caught and ignored, so the batch
                            // goes on. The message and code then keep whatever value they held
                            // when the exception was thrown, which is empty unless ManageMessage
                            // had already set them.
                            lobjCTools.ManageMessage(iProcessId, ref sNucleusMessage, ref sNucleusErrorCode);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (!dsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                        dsInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));
                    // The status column is typed string, so the integer value of the ReturnCode is
                    // stored as its text.
                    dsInput.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)returnVal;
                    if (!dsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                        dsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                    dsInput.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sNucleusMessage;
                    if (!dsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_CODE_"))
                        dsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_CODE_", typeof(string));
                    dsInput.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_CODE_"] = sNucleusErrorCode;
                    // DataTable.Merge updates rows matched by primary key and appends the others.
                    // Whether the slice's status columns land on the original row therefore
                    // depends on INPUT_MAIN having a key set.
                    oDsSchema.Tables["INPUT_MAIN"].Merge(dsInput.Tables["INPUT_MAIN"]);
                    oDsSchema.Tables["PROCESS_DETAILS"].Merge(dsInput.Tables["PROCESS_DETAILS"]);
                }

                // Batch mail is handled only when the request held more than one process row. A
                // single-row request never reaches this block.
                if (iMainTblRows > 1)
                {
                    // Only these operations send batch mail. Any other operation leaves the ids
                    // collected in batchMailRequests unused.
                    if (eOperation == CEnumerator.Workflow.Operations.SAVE || eOperation == CEnumerator.Workflow.Operations.START ||
                        eOperation == CEnumerator.Workflow.Operations.EDIT || eOperation == CEnumerator.Workflow.Operations.CANCEL ||
                        eOperation == CEnumerator.Workflow.Operations.DELETE || eOperation == CEnumerator.Workflow.Operations.RESET ||
                        eOperation == CEnumerator.Workflow.Operations.RAD_HOLD_CANCEL_RESOURCES || eOperation == CEnumerator.Workflow.Operations.CHANGE_OWNER
                        || eOperation == CEnumerator.Workflow.Operations.CHANGE_TASK_ASSIGNEE)
                    {
                        lobjCMail = new CMail(ref moBaton);
                        // Nothing is sent when no process reported MAIL_IDS.
                        if ((batchMailRequests != null) && (batchMailRequests.internalMailIds != null) && (batchMailRequests.internalMailIds.Count > 0))
                        {
                            // Bulk headers are built only when the caller supplied INPUT_MAIL_BULK
                            // rows and INPUT_MAIN has a MAIL_IDS column. Without them, the request
                            // is sent with only the per-process id lists.
                            if (oDsSchema.Tables.Contains("INPUT_MAIL_BULK") && oDsSchema.Tables["INPUT_MAIL_BULK"].Rows.Count > 0 && oDsSchema.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                            {
                                batchMailRequests.batchMailHeaders = new List<BatchMailHeader>();

                                #region process workflow mail as bulk mail
                                // Joins every numeric id from every row's MAIL_IDS and skips
                                // pieces that do not parse. For example, rows "5,7" and "x,9" give
                                // "5,7,9". Unlike the earlier split, a bad piece here is skipped
                                // rather than thrown.
                                string sMailIds = string.Join(separator: ",",
                    values: oDsSchema.Tables["INPUT_MAIN"].AsEnumerable()
                                    .Where(row => !string.IsNullOrEmpty(row.Field<string>("MAIL_IDS")))
                                    .SelectMany(row => row.Field<string>("MAIL_IDS").Split(','))
                                    .Select(x => { int iMailId; return int.TryParse(x, out iMailId) ? (int?)iMailId : null; })
                                    .Where(x => x.HasValue)
                                    .Select(x => x.Value.ToString())
                                    .ToList()
            );

                                oDBManager1 = new CDBManager(ref moBaton);
                                lstString = new List<string>();
                                lstString.Add(sMailIds);
                                dsData2 = new DataSet();
                                // Mail query 45 takes that id list. Its rows are grouped by
                                // WF_TEAM_ID, DESTINATION_STAGE_ID and RNK, and filtered on
                                // SUB_OPERATION_ID, in the steps below.
                                dsData2 = oDBManager1.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Mail, 45, lstString), false);
                                if (dsData2 != null && dsData2.Tables.Count > 0 && dsData2.Tables[0].Rows.Count > 0)
                                {
                                    dsData3 = new DataSet();
                                    // The team is taken from the first INPUT_MAIN row's run, and
                                    // that single team is used for every bulk stage below.
                                    CSQLManager.MakeParm(ref dsData3, "RUN_ID", CEnumerator.DBManager.DataTypes.Int32, oDsSchema.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    oDBManager1.GetFieldValue("WF_RUN", "WF_TEAM_ID", ref iWFTeamId, dsData3);
                                    for (int iStage = 0; iStage < oDsSchema.Tables["INPUT_MAIL_BULK"].Rows.Count; iStage++)
                                    {
                                        int.TryParse(oDsSchema.Tables["INPUT_MAIL_BULK"].Rows[iStage]["STAGE_ID"].ToString(), out iStageId);
                                        // Each distinct RNK value among the mail rows for this
                                        // team and destination stage becomes one candidate header.
                                        // Field<int> and Field<long> need those exact column
                                        // types.
                                        List<int> iRank = (from row in dsData2.Tables[0].AsEnumerable()
                                                           where row.Field<int>("WF_TEAM_ID") == iWFTeamId && row.Field<int>("DESTINATION_STAGE_ID") == iStageId
                                                           select Convert.ToInt32(row.Field<long>("RNK"))).Distinct().ToList();
                                        for (int j = 0; j < iRank.Count; j++)
                                        {
                                            mailIds = new List<int>();
                                            drMail = dsData2.Tables[0].Select("RNK = " + iRank[j]);
                                            if (drMail != null && drMail.Length > 0)
                                            {
                                                for (int iMail = 0; iMail < drMail.Length; iMail++)
                                                {
                                                    // Only mail rows whose SUB_OPERATION_ID is in this
                                                    // fixed set are put into the header's id list.
                                                    if (Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 102 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 103 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 106 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 107 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 32 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 104 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 105 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 120 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 121 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 24 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 114 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 115 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 116 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 117 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 118 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 119 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 35 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 36 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 37 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 38 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 39 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 40 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 41 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 42 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 43 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 44 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 45 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 46 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 47 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 48 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 49 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 50 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 57 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 60 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 63 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 58 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 61 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 65 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 67 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 64 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 67 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 70 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 71 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 59 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 62 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 66
                                                        || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 69 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 124 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 127 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 125 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 128 || Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 126 ||
                                                        Convert.ToInt32(drMail[iMail]["SUB_OPERATION_ID"]) == 129)
                                                    {
                                                        mailIds.Add(Convert.ToInt32(drMail[iMail]["MAIL_ID"]));
                                                    }
                                                }
                                            }
                                            // A rank with no matching mails adds no header. The
                                            // subject and message come from this stage's
                                            // INPUT_MAIL_BULK row.
                                            if (mailIds.Count > 0)
                                            {
                                                batchMailRequests.batchMailHeaders.Add(new BatchMailHeader
                                                {
                                                    mailIds = mailIds,
                                                    subject = oDsSchema.Tables["INPUT_MAIL_BULK"].Rows[iStage]["MAIL_SUBJECT"].ToString(),
                                                    message = oDsSchema.Tables["INPUT_MAIL_BULK"].Rows[iStage]["MAIL_CONTENT"].ToString()
                                                });
                                            }
                                        }

                                    }
                                }
                                #endregion
                            }

                            // The request is sent even when the bulk branch above did not run, in
                            // which case it carries no headers built here.
                            batchMailOutput = lobjCMail.ManageBatchMail(batchMailRequests).ToList();

                            #region Post processing - Mail
                            //Post processing
                            if (batchMailOutput != null && batchMailOutput.Count > 0)
                            {
                                // Bulk batch mail
                                if (oDsSchema.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                                {
                                    // BATCH_MAIL_IDS is added to INPUT_MAIN so each process row
                                    // can carry the batch ids that came back for its mails.
                                    if (!oDsSchema.Tables["INPUT_MAIN"].Columns.Contains("BATCH_MAIL_IDS"))
                                    {
                                        oDsSchema.Tables["INPUT_MAIN"].Columns.Add("BATCH_MAIL_IDS", typeof(string));
                                    }
                                    for (int i = 0; i < oDsSchema.Tables["INPUT_MAIN"].Rows.Count; i++)
                                    {
                                        long.TryParse(oDsSchema.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out iProcessId);
                                        // Matches the output to the row by process id.
                                        // SingleOrDefault throws if two outputs share an id, and a
                                        // row with no output is left unchanged.
                                        BatchMailOutput batchMailOut = batchMailOutput.Where(x => Convert.ToInt32(x.PROCESS_ID) == Convert.ToInt32(iProcessId)).SingleOrDefault();
                                        if (batchMailOut != null)
                                        {
                                            string sProcessMailIds = string.Join(",", batchMailOut.internalBatchMail.Select(x => x.mailId));
                                            // BATCH_MAIL_IDS is written only when the output's
                                            // mail ids, joined with commas, equal the row's
                                            // MAIL_IDS text exactly. "5,7" matches "5,7", but
                                            // "7,5" or "5,7," does not.
                                            if (!string.IsNullOrEmpty(sProcessMailIds) && sProcessMailIds.Equals(oDsSchema.Tables["INPUT_MAIN"].Rows[i]["MAIL_IDS"].ToString()))
                                            {
                                                // A missing batch id joins as an empty piece, and
                                                // TrimEnd removes only trailing commas. For example,
                                                // batch ids [20, null] give "20," and then "20", but
                                                // [null, 20] gives ",20".
                                                string batchMailIds = string.Join(",", batchMailOut.internalBatchMail.Select(x => x.batchMailId));
                                                batchMailIds = batchMailIds.TrimEnd(',');
                                                oDsSchema.Tables["INPUT_MAIN"].Rows[i]["BATCH_MAIL_IDS"] = batchMailIds;
                                            }
                                            // MAIL_IDS is narrowed to the mails that got no batch
                                            // id. If mail 5 got batch 20 and mail 7 got none,
                                            // MAIL_IDS becomes "7". If every mail was batched, the
                                            // last branch clears the field.
                                            string mailIDS = string.Join(",", batchMailOut.internalBatchMail.Where(x => !x.batchMailId.HasValue).Select(x => x.mailId));

                                            if (!string.IsNullOrEmpty(mailIDS))
                                            {
                                                mailIDS = mailIDS.TrimEnd(',');
                                                oDsSchema.Tables["INPUT_MAIN"].Rows[i]["MAIL_IDS"] = mailIDS;
                                            }
                                            else
                                            {
                                                oDsSchema.Tables["INPUT_MAIN"].Rows[i]["MAIL_IDS"] = null;
                                            }
                                        }
                                    }

                                    if (!oDsSchema.Tables.Contains("INPUT_MAIL_DTL"))
                                    {
                                        // A table created here has no columns, so the three
                                        // columns below are added one by one when missing.
                                        oDsSchema.Tables.Add("INPUT_MAIL_DTL");
                                    }
                                    if (!oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Contains("BATCH_MAIL_ID"))
                                    {
                                        oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Add("BATCH_MAIL_ID", typeof(int));
                                    }
                                    if (!oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Contains("MAIL_ID"))
                                    {
                                        oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Add("MAIL_ID", typeof(int));
                                    }
                                    if (!oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Contains("PROCESS_ID"))
                                    {
                                        oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Add("PROCESS_ID", typeof(int));
                                    }

                                    for (int i = 0; i < batchMailOutput.Count(); i++)
                                    {
                                        if (batchMailOutput[i].internalBatchMail != null && batchMailOutput[i].internalBatchMail.Count() > 0)
                                        {
                                            for (int j = 0; j < batchMailOutput[i].internalBatchMail.Count; j++)
                                            {
                                                // One detail row is written per returned mail. A
                                                // null batch id prints as empty text, so
                                                // BATCH_MAIL_ID is left as DBNull for mails that
                                                // were not batched.
                                                DataRow InputmailBatch = oDsSchema.Tables["INPUT_MAIL_DTL"].NewRow();
                                                InputmailBatch["PROCESS_ID"] = batchMailOutput[i].PROCESS_ID;
                                                if (!string.IsNullOrEmpty(batchMailOutput[i].internalBatchMail[j].mailId.ToString()))
                                                {
                                                    InputmailBatch["MAIL_ID"] = batchMailOutput[i].internalBatchMail[j].mailId;
                                                }
                                                if (!string.IsNullOrEmpty(batchMailOutput[i].internalBatchMail[j].batchMailId.ToString()))
                                                {
                                                    InputmailBatch["BATCH_MAIL_ID"] = batchMailOutput[i].internalBatchMail[j].batchMailId;
                                                }
                                                oDsSchema.Tables["INPUT_MAIL_DTL"].Rows.Add(InputmailBatch);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no output from ManageBatchMail, INPUT_MAIL_DTL still gets
                                // the same three columns, so callers can read it in either case.
                                if (!oDsSchema.Tables.Contains("INPUT_MAIL_DTL"))
                                {
                                    oDsSchema.Tables.Add("INPUT_MAIL_DTL");
                                }
                                if (!oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Contains("BATCH_MAIL_ID"))
                                {
                                    oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Add("BATCH_MAIL_ID", typeof(int));
                                }
                                if (!oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Contains("MAIL_ID"))
                                {
                                    oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Add("MAIL_ID", typeof(int));
                                }
                                if (!oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Contains("PROCESS_ID"))
                                {
                                    oDsSchema.Tables["INPUT_MAIL_DTL"].Columns.Add("PROCESS_ID", typeof(int));
                                }

                                if ((batchMailRequests != null) && (batchMailRequests.internalMailIds != null) && (batchMailRequests.internalMailIds.Count > 0))
                                {
                                    for (int iBatchMailReq = 0; iBatchMailReq < batchMailRequests.internalMailIds.Count; iBatchMailReq++)
                                    {
                                        for (int j = 0; j < batchMailRequests.internalMailIds[iBatchMailReq].mailIds.Count; j++)
                                        {
                                            // Each requested mail id is recorded against its
                                            // process with no BATCH_MAIL_ID.
                                            DataRow InputmailBatch = oDsSchema.Tables["INPUT_MAIL_DTL"].NewRow();
                                            InputmailBatch["PROCESS_ID"] = batchMailRequests.internalMailIds[iBatchMailReq].PROCESS_ID;
                                            if (!string.IsNullOrEmpty(batchMailRequests.internalMailIds[iBatchMailReq].mailIds[j].ToString()))
                                            {
                                                InputmailBatch["MAIL_ID"] = batchMailRequests.internalMailIds[iBatchMailReq].mailIds[j];
                                            }
                                            oDsSchema.Tables["INPUT_MAIL_DTL"].Rows.Add(InputmailBatch);
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }

                #region Wrench Short Message
                // Short messages from every WFOperations call in this request, including both
                // resource passes, gather in oShortMessage. A CShortMessage is constructed only
                // when at least one was gathered.
                if (oShortMessage != null && oShortMessage.Count > 0)
                {
                    CShortMessage objCShortMessage = new CShortMessage(ref moBaton);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Only the exception text reaches moBaton.Messages. The return value stays
                // whatever was last assigned, and rows already merged into oDsSchema remain there.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // Closes the diagnostic span opened at the start, on both the success and the
                // exception path.
                lobjDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // garbage collection
                lobjCTools = new CTools(ref moBaton);
                // Only local references are cleared here. oDsSchema is passed by ref and keeps
                // every merged result for the caller.
                lobjDiagnostics = null;
                lobjCTools = null;
                dsInput = null;
                lobjCMail = null;
                oShortMessage = null;
                oDBManager = null;
                oWFProcessInput = null;
            }

            // The result is that of the last process handled, not a combined status. Per-process
            // outcomes are in the _PROCESS_STATUS_ column of INPUT_MAIN.
            return returnVal;

        }
        #endregion
    }
}
