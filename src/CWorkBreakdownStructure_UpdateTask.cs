/*
 * Applies one update request to an existing task. The request is a DataSet of named tables. The
 * method checks the request, writes the supplied task columns, and then runs follow-on work:
 * completion, re-parenting, document and custom-property syncing, WF_TEAM_ID changes, resources,
 * related items, rules, files, links and audit logging. Writes happen in up to three database
 * transactions, each tracked through eRetSubCode, and some sub-operations run between or after
 * them outside any transaction opened here. A finally block commits or rolls back whatever is
 * still open, depending on eRetCode. Core-update failures abort the call, while later failures are
 * gathered in flags and sAllErrors and turned into an OK, OKWarning or Exception result at the
 * end.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Takes the request by ref and edits it. BUDGETED_COST may be derived and written into
        /// INPUT_TASK_DETAILS and copied to INPUT_MAIN. Related-file rows may get REF_OBJECT_ID and
        /// REF_OBJECT_TYPE from newly created rules, so the caller sees these edits after the call.
        /// The method calls itself once, with a reduced request, when EDIT_ACTUAL must be saved
        /// before completion. It returns Exception when the core update is rejected or fails,
        /// OKWarning when the core update stood but a later step failed, and OK when no tracked
        /// step reported failure.
        /// </summary>
        private CEnumerator.ReturnCode UpdateTask(ref DataSet oDsInput)
        {
            // Every helper here is built on the same moBaton by ref. Messages that callees add
            // land in moBaton.Messages next to the ones this method adds. Callers read the reasons
            // for a failure there, because the return code alone carries only OK, OKWarning or
            // Exception.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);
            CWorkflow oWF = new CWorkflow(ref moBaton);
            CDocument oDoc = new CDocument(ref moBaton);
            CNumberGenerator oNumGen = new CNumberGenerator(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            // Stays null until the end of the successful path, where it is built on a copied baton
            // for the background checklist run.
            CChecklist oChecklist = null;
            CCustomProperties oCP;

            DataSet oDs = null;
            DataSet oDsFilter = null;
            DataSet oDsCP = null;
            DataSet oUpdateCP = null;

            // Starts as Exception, so every early return of eRetCode before a success point
            // reports failure without setting it first. It first becomes OK only after the first
            // commit, or when there is no detail row to write.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Exception;
            // Tracks whether a transaction opened here is still pending. Void means none is open;
            // after a Begin it holds Begin's result, and OK means one is open and must still be
            // committed or rolled back. Each commit or rollback resets it to Void first, so the
            // finally block touches the database only when a path left early with a transaction
            // still open.
            CEnumerator.ReturnCode eRetSubCode = CEnumerator.ReturnCode.Void;
            // Read before any write, so the completion, manual actual-start and forecast checks
            // compare against the status the task had when the request arrived, not one changed by
            // this call.
            CEnumerator.Task.Status eTaskStatusBeforeUpdate;

            DataSet oDsOld = null;
            DataSet oDsData = null;
            DataSet oDsUpdateTask = null;
            DataSet oDsCompleteTask = null;
            DataSet oDsUpdateDoc = null;
            DataSet oDsWFInput = null;
            DataSet oDsDocs = null;
            DataSet oDsPaste = null;
            DataSet oDsUpd = null;
            DataSet oDsTemplProp = null;
            DataSet oDsUpdatedBy = null;
            DataTable dtReviseTask = null;

            DataRow dr = null;
            DataRow oRow = null;

            // Flags that start false mark actions still to be decided: assign a WF_TEAM_ID, rerun
            // status, cascade projected progress, clear the stored WF_TEAM_ID. Flags that start
            // true mean that step has not failed. A step that is never attempted therefore counts
            // as a success when the result is computed at the end.
            bool blnAssignWFFlag = false;
            bool blnRemoveWFFlag = true;
            bool blnWFAssignedFlag = true;
            bool blnRemoveResourceFlag = true;
            bool blnUpdateResourceFlag = true;
            bool blnAddResourceFlag = true;
            bool blnUpdateRelatedItemFlag = true;
            bool blnAttachRelatedItemFlag = true;
            bool blnRemoveTaskRuleFlag = true;
            bool blnCreateTaskRuleFlag = true;
            bool blnUpdateTaskRuleFlag = true;
            bool blnAttachCorrespondenceFlag = true;
            bool blnDetachCorrespondenceFlag = true;
            bool blnUpdateCorrespondenceFlag = true;
            bool blnRemoveTaskLinkingFlag = true;
            bool blnTaskLinkingFlag = true;
            bool blnProcessStatusFlag = false;
            bool blnProjectedProgressFlag = false;
            bool blnAuditFlag = true;
            bool blnRemoveRelatedItemFlag = true;
            bool blnAttachRelatedFileFlag = true;
            bool blnAttachRelatedFileSuccessFlag = true;
            bool blnRemoveRelatedFileFlag = true;
            bool blnUpdateRelatedFileFlag = true;
            bool blnSchRelatedChangesFlag = false;

            int iTaskId = -1;
            string sNewDocumentNumber;
            string sNewClientDocumentNumber;
            string sNewVendorDocumentNumber;

            DateTime dtMax;

            DateTime dtPrevForecastDate;
            DateTime dtNewForecastDate;

            DateTime dtPrevForecastFinishDate;
            DateTime dtNewForecastFinishDate;

            string sSql = string.Empty;
            string sCnt = string.Empty;
            // Starts at int.MinValue, but the TryParse of PROCESS_ID below always overwrites it,
            // with 0 when the value is empty or not numeric.
            int iProcessId = int.MinValue;
            int iRunID = -1;
            // Revision number read from TASK_REVNO before the first write. Custom-property
            // removal, custom-property saving and every LogOperation call use it, so they are all
            // tied to the revision the task had on entry.
            int iOldRevNbr = -1;
            // Filled from the stored GENO_KEY and compared with the incoming GENO_KEY to decide
            // whether custom properties must be removed. A null stored value parses to 0, not -1.
            int iOldGenoKey = -1;
            int iCustomPropertyId = -1;
            int iRuleSetCount = -1;
            int iOrderId = -1;
            int iSyncInheritedCustomProperty = -1;
            int iObjectId = -1;
            int iTRWBS = -1;
            int iParentWBS = 0;
            int iOldIntStatusCode = 0;
            // REV_REQ from the request and from the stored row. -1 means not supplied. Only two
            // moves are acted on: stored 0 to requested 1, and requested 0 while the task is
            // UnderRevision.
            int iReviseReq = -1;
            int iLastKnownReviseReq = -1;
            decimal iBudgetedCost = 0;
            decimal iManHourRate = 0;
            decimal iBudgetedDuration = 0;
            decimal iActualDuration = 0;
            // -1 marks that neither duration was supplied. Any computed value is clamped at 0, so
            // OUTSTANDING_DURATION is written exactly when this holds 0 or more.
            decimal iOutstandingDuration = -1;
            int iIsSummary = -1;
            int iTaskWfTeamId = -1;
            int iWfTeamId = -1;
            // Holds CONTRIBUTION_TOWARDS once parsed. -1 means it was not supplied, which lets a
            // supplied PERCENT_COMPLETED through; 1 forces PERCENT_COMPLETED to 0.
            int iUpdateStatus = -1;
            int iProjectedProgress = 0;
            // Nonzero when INPUT_MAIN carries a SKIP_ACT_FINISH_DATE flag. An incoming
            // ACT_FINISH_DATE then no longer triggers CompleteTask.
            int iSkipActFinishdate = 0;

            // Both flags collect triggers from across the method and are acted on once near the
            // end, each by its own ScheduledProcessRequest call. The triggers include quantity,
            // rule and related-item changes, supplied dates, custom properties, and document-key
            // or status-code changes.
            bool blnRecalculateProjectSchedule = false;
            bool blnRepairCriticalPath = false;

            // Holds the incoming DOC_GENO_KEY and is parsed again for each linked document, while
            // iLastKnownDocGenoKey holds the stored key. A change counts only when the new key is
            // positive.
            int iDocGenoKey = -1;
            int iLastKnownDocGenoKey = -1;
            // Stored EDIT_ACTUAL, compared with the requested value to decide whether EDIT_ACTUAL
            // is saved through a nested call before completion.
            int iReviseActualFlag = -1;
            int iOldBOQItemId = -1;
            int iNewBOQItemId = -1;

            string sUpdatedBy = string.Empty;
            // Error texts from sub-operations that fail after the core update. They are not
            // returned directly but folded into one WBS message when the result is decided.
            List<string> sAllErrors = null;
            List<string> lstParams = null;
            List<string> lstMsgParams = null;
            // Batch of SQL texts passed to a single ExecuteSQL call for the field update and the
            // external-link changes. After that batch has run, it is emptied and reused for the
            // linked-document query used in custom-property syncing.
            List<string> lstCheckListJiraRequest = null;
            List<string> lstForecastRequest = null;
            List<string> lstActionsProcessed = null;
            List<string> sActions = null;
            List<Wrench_DataContract.Utilities.SQL> oSQLs = null;

            CUtility CU = new CUtility(ref moBaton);

            try
            {
                // Starts a diagnosis with BTAsyncDotNetDiagnostics. The finally block issues
                // ETAsyncDotNetDiagnostics, so the pair closes on every exit, including early
                // returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BTAsyncDotNetDiagnostics);

                sAllErrors = new List<string>();
                // Rejects the request unless it has at least two tables, an INPUT_MAIN table with
                // a row, and a numeric TASK_ID in that row. The conditions short-circuit left to
                // right, so the TASK_ID lookup never runs against an absent table. No transaction
                // is open yet, so returning the initial Exception needs no rollback.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                    return eRetCode;
                }

                lstCheckListJiraRequest = new List<string>();

                oDsFilter = null;
                // Counts WBS_DETAILS rows with this TASK_ID. Zero stops the request with message
                // 683 before anything else is read or written.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsFilter, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                if (oDB.GetRowCount("WBS_DETAILS", "TASK_ID", oDsFilter) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 683));
                    return eRetCode;
                }

                eTaskStatusBeforeUpdate = GetStatus_Task(iTaskId);

                // The parsed PROCESS_ID is reused in requests built later: the nested revise, the
                // completion, the linked-document property saves and the WF file deletion. The
                // paste, document-update and property-removal requests use a fixed 1 instead.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                //Get Task Old data
                oDsOld = GetTaskOldData(iTaskId);
                // The stored task serves as the baseline for comparisons throughout. When no
                // stored row comes back, the keys below keep their initial values. Every
                // int.TryParse here writes 0 when the stored value is null or not numeric.
                if (oDsOld != null && oDsOld.Tables.Count > 0 && oDsOld.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsOld.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iOldGenoKey);
                    int.TryParse(oDsOld.Tables[0].Rows[0]["EDIT_ACTUAL"].ToString(), out iReviseActualFlag);
                    //Previous Document GenoKey is applicable only for Document Tasks
                    int.TryParse(oDsOld.Tables[0].Rows[0]["DOC_GENO_KEY"].ToString(), out iLastKnownDocGenoKey);
                    int.TryParse(oDsOld.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                    int.TryParse(oDsOld.Tables[0].Rows[0]["BOQ_ITEM_ID"].ToString(), out iOldBOQItemId);
                    if (oDsInput != null && oDsInput.Tables.Contains("INPUT_TASK_DETAILS") && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count > 0)
                    {
                        // A DBNull or empty DOC_GENO_KEY parses to 0 and so never counts as a
                        // change in the check that follows.
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"].ToString(), out iDocGenoKey);

                        // Check If DocGenoKey was changed and the old DocGenoKey was for Document tasks
                        if (iDocGenoKey > 0 && iDocGenoKey != iLastKnownDocGenoKey)
                        {
                            // A positive DOC_GENO_KEY that differs from the stored one requests a
                            // critical-path repair at the end. The checks that follow are skipped
                            // once this flag is set.
                            blnRepairCriticalPath = true;
                        }
                        // APP_STATUS_CODE, INT_STATUS_CODE and BUDGETED_QUANTITY are compared as
                        // text with the stored row. For example, a stored quantity of "10" and an
                        // incoming "12" set the flag. An empty incoming value is treated as not
                        // supplied and never sets it. Because the comparison is textual, "10" and
                        // "10.0" also count as different.
                        if (!blnRepairCriticalPath && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"].ToString().Length > 0 && !(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"].ToString()).Equals(oDsOld.Tables[0].Rows[0]["APP_STATUS_CODE"].ToString()))
                        {
                            blnRepairCriticalPath = true;
                        }
                        if (!blnRepairCriticalPath && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"].ToString().Length > 0 && !(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"].ToString()).Equals(oDsOld.Tables[0].Rows[0]["INT_STATUS_CODE"].ToString()))
                        {
                            blnRepairCriticalPath = true;
                        }
                        if (!blnRepairCriticalPath && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString().Length > 0 && !(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString()).Equals(oDsOld.Tables[0].Rows[0]["BUDGETED_QUANTITY"].ToString()))
                        {
                            blnRepairCriticalPath = true;
                        }
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_ITEM_ID"].ToString(), out iNewBOQItemId);
                    }
                    // Stored WBS_ID of the task. It is passed as WBS_ID when the task is sent to
                    // PasteTask, and as the first parameter of the status SQL near the end.
                    int.TryParse(oDsOld.Tables[0].Rows[0]["WBS_ID"].ToString(), out iTRWBS);
                }

                // Further request checks live in ValidateUpdateTask. Any result other than OK
                // stops here with Exception, and this method adds no message of its own. No
                // transaction is open, so there is nothing to undo.
                if (ValidateUpdateTask(ref oDsInput) != CEnumerator.ReturnCode.OK)
                {
                    return eRetCode;
                }

                oDsFilter = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsFilter, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                // Only an Exception from this lookup stops the request, with message 515. Any
                // other result continues with whatever iOldRevNbr holds.
                if (oDB.GetFieldValue<int>("WBS_DETAILS", "TASK_REVNO", ref iOldRevNbr, oDsFilter) == CEnumerator.ReturnCode.Exception)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 515));
                    return eRetCode;
                }

                //If Budgeted Duration is entered and Budgeted Cost is not entered, then auto-calculate Budgeted Cost from the Man Hour Cost
                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count > 0)
                {
                    // DBNull.ToString() is empty, so these Length checks treat a DBNull column and
                    // an empty string alike. When BUDGETED_COST is empty but BUDGETED_DURATION is
                    // given, the cost is derived as duration times the MAN_HOUR_RATE returned by
                    // WBS query 135. For example, a duration of 8 at a rate of 50 gives 400.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_COST"].ToString().Length == 0 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"].ToString().Length > 0)
                    {
                        decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"].ToString(), out iBudgetedDuration);
                        lstParams = new List<string>();
                        lstParams.Add(iTaskId.ToString());
                        sSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 135);
                        oSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                        oSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = sSql, Parameter = lstParams });
                        oDsUpd = oDB.GetData(oSQLs);
                        if (oDsUpd != null && oDsUpd.Tables.Count > 0 && oDsUpd.Tables[0].Rows.Count > 0)
                        {
                            // If the query returns no row, or the rate is not numeric, the rate
                            // stays 0 and the derived cost is 0 rather than empty.
                            decimal.TryParse(oDsUpd.Tables[0].Rows[0]["MAN_HOUR_RATE"].ToString(), out iManHourRate);
                        }
                        iBudgetedCost = iBudgetedDuration * iManHourRate;
                        // Writing the cost back into the request row, as text, makes BUDGETED_COST
                        // non-null, so the SET clause built later includes it.
                        oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_COST"] = iBudgetedCost.ToString();
                    }

                    //Populate BUDGETED_COST at Task so that it can accessed from ABORT TASK
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BUDGETED_COST"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("BUDGETED_COST");
                    // INPUT_MAIN gains a BUDGETED_COST column when it has none and receives the
                    // detail row's cost as text, whether derived or supplied. A DBNull cost
                    // becomes an empty string here.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_COST"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_COST"].ToString();

                    // Outstanding duration is recomputed whenever either duration is supplied. The
                    // missing one is taken from the stored task through WBS query 4, narrowed by
                    // FilterFields to ACTUAL_DURATION and BUDGETED_DURATION. Supplying only
                    // ACTUAL_DURATION therefore still yields a value based on the stored budget.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"].ToString().Length > 0 || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_DURATION"].ToString().Length > 0)
                    {
                        decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"].ToString(), out iBudgetedDuration);
                        decimal.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_DURATION"].ToString(), out iActualDuration);

                        lstParams = new List<string>();
                        lstParams.Add(iTaskId.ToString());
                        sSql = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 4), "ACTUAL_DURATION,BUDGETED_DURATION");
                        oSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                        oSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = sSql, Parameter = lstParams });
                        oDsUpd = oDB.GetData(oSQLs);
                        if (oDsUpd != null && oDsUpd.Tables.Count > 0 && oDsUpd.Tables[0].Rows.Count > 0)
                        {
                            // A supplied value always wins. The stored value only fills a duration
                            // left empty in the request.
                            if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"].ToString().Length == 0)
                            {
                                decimal.TryParse(oDsUpd.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out iBudgetedDuration);
                            }
                            if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_DURATION"].ToString().Length == 0)
                            {
                                decimal.TryParse(oDsUpd.Tables[0].Rows[0]["ACTUAL_DURATION"].ToString(), out iActualDuration);
                            }
                        }

                        //Outstanding Duration is no longer an editable field.
                        //Moreover, the current approach would take care of other scenarios like,
                        //child with outstanding duration assigned is moved to a summary task
                        iOutstandingDuration = oTools.ManageTimeDuration(iBudgetedDuration, iActualDuration, CEnumerator.MathOperator.Subtract);
                        // A negative result from ManageTimeDuration is stored as 0. A value of 0
                        // is still written, because only the -1 sentinel suppresses
                        // OUTSTANDING_DURATION.
                        if (iOutstandingDuration < 0)
                        {
                            iOutstandingDuration = 0;
                        }
                    }

                    // Opens the first transaction. The nested UpdateTask, CompleteTask, the field
                    // update, PasteTask, document syncing and custom properties are all called
                    // while it is open. Every early return of eRetCode from here on leaves
                    // eRetSubCode at OK, and the finally block then rolls the transaction back; an
                    // exception caught here is rolled back the same way.
                    eRetSubCode = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                    if (eRetSubCode == CEnumerator.ReturnCode.Exception)
                    {
                        // If Begin fails, nothing is open. eRetSubCode then holds Exception rather
                        // than OK, so the finally block does no rollback.
                        return CEnumerator.ReturnCode.Exception;
                    }

                    // SKIP_ACT_FINISH_DATE is optional. When it is present and nonzero, an
                    // incoming ACT_FINISH_DATE is still written as a column but does not trigger
                    // CompleteTask below.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_ACT_FINISH_DATE"))
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_ACT_FINISH_DATE"].ToString(), out iSkipActFinishdate);
                    }
                    //Complete Task
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"].ToString().Length > 0 && iSkipActFinishdate == 0 && eTaskStatusBeforeUpdate != CEnumerator.Task.Status.Completed)
                    {
                        //If iReviseActualFlag is different, Revise Task Actual Dates
                        if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EDIT_ACTUAL"] != DBNull.Value && !(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EDIT_ACTUAL"]).Equals(iReviseActualFlag))
                        {
                            // Completion runs only when ACT_FINISH_DATE is non-empty, skipping is
                            // off, and the task was not Completed on entry. If EDIT_ACTUAL is
                            // supplied and differs from the stored flag, it is saved first through
                            // a nested UpdateTask. Equals on the boxed column value is
                            // type-sensitive, so the value counts as unchanged only when the
                            // column holds an int equal to the stored flag.
                            oDsUpdateTask = new DataSet();
                            oDsUpdateTask = GetSchemaUpdateTask();
                            dr = oDsUpdateTask.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = iProcessId;
                            dr["TASK_ID"] = iTaskId;
                            oDsUpdateTask.Tables["INPUT_MAIN"].Rows.Add(dr);
                            oDsUpdateTask.AcceptChanges();

                            dr = null;
                            // The nested request's detail row sets only PROCESS_ID and
                            // EDIT_ACTUAL, and the other columns stay DBNull. The nested call
                            // therefore writes EDIT_ACTUAL plus the columns written on every
                            // update. Its empty ACT_FINISH_DATE keeps it from reaching this
                            // completion branch again.
                            dr = oDsUpdateTask.Tables["INPUT_TASK_DETAILS"].NewRow();
                            dr["PROCESS_ID"] = iProcessId;
                            dr["EDIT_ACTUAL"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EDIT_ACTUAL"];
                            oDsUpdateTask.Tables["INPUT_TASK_DETAILS"].Rows.Add(dr);
                            oDsUpdateTask.AcceptChanges();

                            // A non-OK result from the nested call stops the outer request.
                            // eRetCode is still Exception, so the outer finally block rolls back
                            // the first transaction.
                            if (UpdateTask(ref oDsUpdateTask) != CEnumerator.ReturnCode.OK)
                            {
                                return eRetCode;
                            }
                        }

                        // Builds a CompleteTask request for this task carrying the actual start
                        // and finish from the request. If GetSchemaCompleteTask returns null or no
                        // tables, completion is skipped without an error.
                        oDsCompleteTask = new DataSet();
                        dr = null;
                        oDsCompleteTask = GetSchemaCompleteTask();
                        if (oDsCompleteTask != null && oDsCompleteTask.Tables.Count > 0)
                        {
                            // The schema may lack the actual-date columns, so they are added when
                            // absent before the row is filled.
                            if (!oDsCompleteTask.Tables["INPUT_MAIN"].Columns.Contains("ACT_FINISH_DATE"))
                                oDsCompleteTask.Tables["INPUT_MAIN"].Columns.Add("ACT_FINISH_DATE");
                            if (!oDsCompleteTask.Tables["INPUT_MAIN"].Columns.Contains("ACT_START_DATE"))
                                oDsCompleteTask.Tables["INPUT_MAIN"].Columns.Add("ACT_START_DATE");

                            dr = oDsCompleteTask.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = iProcessId;
                            dr["TASK_ID"] = iTaskId;
                            dr["NEED_RELEASED_OBJECT"] = 1;
                            dr["ACT_START_DATE"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"];
                            dr["ACT_FINISH_DATE"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"];
                            oDsCompleteTask.Tables["INPUT_MAIN"].Rows.Add(dr);
                            oDsCompleteTask.AcceptChanges();
                            // Any result other than OK from CompleteTask aborts the whole update,
                            // and the finally block rolls back the first transaction.
                            if (CompleteTask(oDsCompleteTask) != CEnumerator.ReturnCode.OK)
                            {
                                return eRetCode;
                            }
                        }
                    }

                    //Update Task
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TASK_NAME"] != DBNull.Value)
                    {
                        // From here the SET parameters are collected in oDs one column at a time.
                        // A column is included only when the request value is not DBNull. An empty
                        // string is therefore written as supplied, while DBNull leaves the stored
                        // value untouched.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "TASK_NAME", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TASK_NAME"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString());
                        // GENO_KEY is also kept in iCustomPropertyId for the custom-property check
                        // after document syncing. It stays -1 when the request leaves GENO_KEY as
                        // DBNull.
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString(), out iCustomPropertyId);
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TASK_CODE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "TASK_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TASK_CODE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REMARKS"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REMARKS"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PRIORITY"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "PRIORITY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PRIORITY"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_MILESTONE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "IS_MILESTONE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_MILESTONE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_CUST_SCH"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "IS_CUST_SCH", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_CUST_SCH"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TO_PROJECT"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CONTRIBUTION_TO_PROJECT", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TO_PROJECT"].ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_DURATION"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_DURATION"].ToString());
                    }
                    // Written only when it was computed above. The -1 sentinel leaves
                    // OUTSTANDING_DURATION alone when neither duration came in.
                    if (iOutstandingDuration >= 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "OUTSTANDING_DURATION", CEnumerator.DBManager.DataTypes.Decimal, iOutstandingDuration.ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CHECKLIST_ID"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CHECKLIST_ID"].ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SYSTEM_ID"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SYSTEM_ID"].ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AREACODE_ID"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "AREACODE_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AREACODE_ID"].ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WEIGHTAGE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WEIGHTAGE"].ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CUST_WEIGHTAGE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CUST_WEIGHTAGE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CUST_WEIGHTAGE"].ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_COST"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "BUDGETED_COST", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_COST"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
                    {
                        // A supplied forecast finish, like a plan finish further down, sets
                        // blnProcessStatusFlag, so WBS query 1066 runs near the end.
                        blnProcessStatusFlag = true;
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_START_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "INTR_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_START_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_FINISH_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "INTR_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_FINISH_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_START"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CONSTRAINT_START", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_START"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_FINISH"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CONSTRAINT_FINISH", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_FINISH"].ToString());
                    }
                    // CONSTRAINT_CREATED_BY is set on every update: to the login name when either
                    // constraint date is non-empty, otherwise to null. An update that carries
                    // neither date, including the nested EDIT_ACTUAL-only call, therefore passes
                    // null for it.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_START"].ToString().Length > 0 || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_FINISH"].ToString().Length > 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CONSTRAINT_CREATED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal_To);
                    }
                    else
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CONSTRAINT_CREATED_BY", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equal_To);
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_START_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_START_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value)
                    {
                        blnProcessStatusFlag = true;
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_FINISH_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_DOCUMENTTASK"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "IS_DOCUMENTTASK", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_DOCUMENTTASK"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "DOC_GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SHEET_NO"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "SHEET_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SHEET_NO"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_ORGIN_CODE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "DOC_ORGIN_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_ORGIN_CODE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ORGIN_NAME_CODE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ORGIN_NAME_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ORGIN_NAME_CODE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APR_REQ_CODE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APR_REQ_CODE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_CREATED_ON"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "DOC_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_CREATED_ON"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PART_GENO_KEY"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "PART_GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PART_GENO_KEY"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCH_OPTION"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "AUTO_SCH_OPTION", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCH_OPTION"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["NO_OF_DAYS"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "NO_OF_DAYS", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["NO_OF_DAYS"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCHEDULED_BY"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "AUTO_SCHEDULED_BY", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCHEDULED_BY"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TOWARDS"] != DBNull.Value)
                    {
                        // CONTRIBUTION_TOWARDS is written as given. A value of 1 also forces
                        // PERCENT_COMPLETED to 0 and, through iUpdateStatus, makes the next block
                        // ignore any PERCENT_COMPLETED in the request. For example,
                        // CONTRIBUTION_TOWARDS 1 with PERCENT_COMPLETED 40 stores 0.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CONTRIBUTION_TOWARDS", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TOWARDS"].ToString());
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TOWARDS"].ToString(), out iUpdateStatus);
                        if (iUpdateStatus == 1)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.Int, "0");
                        }
                    }
                    // A supplied PERCENT_COMPLETED also settles the actual start. A supplied
                    // ACT_START_DATE is used when it parses and replaced with today's date when it
                    // does not. So an empty string sent with 30 percent records today as the
                    // start.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"] != DBNull.Value && iUpdateStatus != 1)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"].ToString());
                        //Its Manual % Completed
                        if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"] != DBNull.Value)
                        {
                            if (!DateTime.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"].ToString(), out dtMax))
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACT_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Date, true, CEnumerator.Utilities.CustomDateFormat.MMDDYYYY));
                            }
                            else
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACT_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"].ToString());
                            }
                        }
                        else
                        {
                            // Without a supplied start, today's date is written only when the
                            // stored ACT_START_DATE does not parse (for example, it is empty) and
                            // the task was not NotStarted on entry. A NotStarted task therefore
                            // takes the percentage without gaining an actual start here.
                            if (!DateTime.TryParse(oDsOld.Tables["TASK_DETAILS"].Rows[0]["ACT_START_DATE"].ToString(), out dtMax) && eTaskStatusBeforeUpdate != CEnumerator.Task.Status.NotStarted)
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACT_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Date, true, CEnumerator.Utilities.CustomDateFormat.MMDDYYYY));
                            }
                        }
                        // ACT_START_DATE_MANUAL is stamped with the current date and time only
                        // when the stored value is empty and the task was not NotStarted on entry.
                        // Later manual updates keep the first stamp.
                        if ((oDsOld.Tables[0].Rows[0]["ACT_START_DATE_MANUAL"] == DBNull.Value || oDsOld.Tables[0].Rows[0]["ACT_START_DATE_MANUAL"].ToString().Length <= 0) && eTaskStatusBeforeUpdate != CEnumerator.Task.Status.NotStarted)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACT_START_DATE_MANUAL", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTime, true, CEnumerator.Utilities.CustomDateFormat.MMDDYYYY));
                        }
                    }
                    else
                    {
                        if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"] != DBNull.Value)
                        {
                            // Without an accepted manual percentage, ACT_START_DATE is written
                            // only when supplied, with no parsing and no default.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACT_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"].ToString());
                        }
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"] != DBNull.Value)
                    {
                        // ACT_FINISH_DATE is written only when it parses as a date. An unparsable
                        // value is left out of the SET clause.
                        if (DateTime.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"].ToString(), out dtMax))
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"].ToString());
                        }
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WORK_PERCENT"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "WORK_PERCENT", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WORK_PERCENT"].ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "REV_REQ", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ"].ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "APP_STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"].ToString());
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_REF"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CLIENT_REF", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_REF"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "RECIVE_BACK_ON", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "BUDGETED_QUANTITY", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["UOM"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "UOM", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["UOM"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONVERSION_FACTOR"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CONVERSION_FACTOR", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONVERSION_FACTOR"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AS_BUILT_QUANTITY"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "AS_BUILT_QUANTITY", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AS_BUILT_QUANTITY"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PROGRESS_VALUE_TYPE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "PROGRESS_VALUE_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ALPHA_VALUE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_VALUE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_VALUE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_INTERVAL"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "BETA_INTERVAL", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BETA_INTERVAL"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ_INTERNAL"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "REV_REQ_INTERNAL", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ_INTERNAL"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CAPTURE_WEIGHTAGE_AS"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CAPTURE_WEIGHTAGE_AS", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CAPTURE_WEIGHTAGE_AS"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_DURATION"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_DURATION"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_DURATION"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_COST"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "FORECAST_COST", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_COST"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "FORECAST_QUANTITY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_COST"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACTUAL_COST", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_COST"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_QUANTITY"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACTUAL_QUANTITY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTUAL_QUANTITY"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WBS_CODE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "WBS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WBS_CODE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLANNING_MODE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "PLANNING_MODE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLANNING_MODE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "IGNORE_CHILD_SUMMARY_WEIGHTAGE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOOK_RESOURCE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "BOOK_RESOURCE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOOK_RESOURCE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EDIT_ACTUAL"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "EDIT_ACTUAL", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EDIT_ACTUAL"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LOADING_TYPE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LOADING_TYPE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WEEK"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "WEEK", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WEEK"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["MONTH_END"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "MONTH_END", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["MONTH_END"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DISTRIBUTION_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_START_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "EARLY_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_START_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_FINISH_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "EARLY_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_FINISH_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_PERCENT"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "EARLY_PERCENT", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["EARLY_PERCENT"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_START_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "LATE_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_START_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_FINISH_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "LATE_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_FINISH_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_PERCENT"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "LATE_PERCENT", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["LATE_PERCENT"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCHEDULE_ENABLED"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "AUTO_SCHEDULE_ENABLED", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CALENDAR_ID"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CALENDAR_ID"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_TYPE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CONSTRAINT_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_TYPE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_DATE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "CONSTRAINT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONSTRAINT_DATE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PREDECESSORS"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "PREDECESSORS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PREDECESSORS"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["MSP_TASK_ID"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "MSP_TASK_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["MSP_TASK_ID"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_INACTIVE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "IS_INACTIVE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_INACTIVE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TOTAL_FLOAT"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "TOTAL_FLOAT", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TOTAL_FLOAT"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SLNO"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "SLNO", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SLNO"].ToString());
                    }
                    // IS_PROJECTED_PROGRESS applies only to tasks whose stored IS_SUMMARY is 1.
                    // For other tasks the value is ignored, and blnProjectedProgressFlag stays
                    // false, so ManageProjectedProgressofChildTasks is not called.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_PROJECTED_PROGRESS"] != DBNull.Value && iIsSummary == 1)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "IS_PROJECTED_PROGRESS", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_PROJECTED_PROGRESS"].ToString());
                        blnProjectedProgressFlag = true;
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_DISTRIBUTE_FROM"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "FORECAST_DISTRIBUTE_FROM", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_DISTRIBUTE_FROM"].ToString());
                    }
                    // BOQ_ITEM_ID is compared as text with int.MinValue ("-2147483648"). Any other
                    // non-null value is written as given. That exact value makes the next branch
                    // write null for BOQ_ITEM_ID instead.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_ITEM_ID"] != DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_ITEM_ID"].ToString() != int.MinValue.ToString())
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_ITEM_ID"].ToString());
                    }
                    else if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_ITEM_ID"] != DBNull.Value && Convert.ToInt32(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BOQ_ITEM_ID"]) == Int32.MinValue)//If BOQ Item ID has been Deleted.
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Int, null);
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTIVITY_ID"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACTIVITY_ID"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SUB_ACTIVITY_ID"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SUB_ACTIVITY_ID"].ToString());
                    }
                    // LAST_EDITED_BY and LAST_EDITED_ON are written on every update, the latter
                    // with the current date and time from GetDate. The SET clause is therefore
                    // never empty, even when no other column was supplied.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTime, true, CEnumerator.Utilities.CustomDateFormat.MMDDYYYY));

                    // GetSetStatement turns the collected parameters into SET text for the client
                    // time zone. It must run before oDs is replaced for the external-link insert
                    // below, because that replacement discards these parameters.
                    sCnt = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                    lstParams = new List<string>();
                    lstParams.Add(sCnt);
                    lstParams.Add(iTaskId.ToString());
                    // WBS query 1003 takes the SET text and the task id. The same template is
                    // reused later to change STATUS and to clear WF_TEAM_ID. Here the text is only
                    // queued; it runs together with the link changes in one ExecuteSQL call.
                    lstCheckListJiraRequest.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1003, lstParams));

                    // Only the first row of INPUT_TASK_EXTERNAL_LINK_REMOVE is used. An empty
                    // TASK_ID in that row means nothing is queued for removal.
                    if (oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_REMOVE"] != null && oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_REMOVE"].Rows.Count > 0 && oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_REMOVE"].Rows[0]["TASK_ID"].ToString().Length > 0)
                    {
                        int iExtLinkTaskId;
                        // A non-numeric TASK_ID stops the request with CommonUtilities message 26,
                        // and the finally block rolls back the first transaction.
                        if (!int.TryParse(oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_REMOVE"].Rows[0]["TASK_ID"].ToString(), out iExtLinkTaskId))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonUtilities, 26));
                            return eRetCode;
                        }
                        lstParams = new List<string>();
                        lstParams.Add(iExtLinkTaskId.ToString());
                        lstCheckListJiraRequest.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 2066, lstParams));
                    }

                    // Only the first row of INPUT_TASK_EXTERNAL_LINK_ADD is used. Each of its
                    // columns is added only when non-empty, and TASK_ID always comes from the task
                    // being updated.
                    if (oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"] != null && oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Rows.Count > 0)
                    {
                        oDs = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);

                        if (oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Rows[0]["EXT_LINK_ID"].ToString().Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "EXT_LINK_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Rows[0]["EXT_LINK_ID"].ToString());
                        }

                        if (oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Rows[0]["EXT_LINK_TYPE"].ToString().Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "EXT_LINK_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Rows[0]["EXT_LINK_TYPE"].ToString());
                        }

                        if (oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Rows[0]["REF_OBJECT_ID"].ToString().Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "REF_OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Rows[0]["REF_OBJECT_ID"].ToString());
                        }

                        if (oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Rows[0]["REF_OBJECT_TYPE"].ToString().Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "REF_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Rows[0]["REF_OBJECT_TYPE"].ToString());
                        }
                        // The WBS_TASK_EXTERNAL_LINKS statement is generated from the parameters
                        // gathered in the new oDs and queued behind the field update.
                        lstCheckListJiraRequest.Add(Wrench_SQLBank.CSQLManager.GetSQL("WBS_TASK_EXTERNAL_LINKS", oDs));
                    }

                    // The field update and any external-link removal and insert run in this single
                    // ExecuteSQL call. A failure adds CommonUtilities message 26, and the first
                    // transaction is rolled back.
                    if (oDB.ExecuteSQL(lstCheckListJiraRequest) != CEnumerator.ReturnCode.OK)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonUtilities, 26));
                        return eRetCode;
                    }

                    // InheritPropertiesFromLinkedTaskORDocuments runs only when
                    // GetInheritPropertiesFromInput returns true for this request's detail table.
                    if (oDoc.GetInheritPropertiesFromInput(CEnumerator.Objects.Task, iTaskId, oDsInput.Tables["INPUT_TASK_DETAILS"]))
                    {
                        // It answers Failure on each refusal and Success once done (CDocument.InheritPropertiesFromLinkedTaskORDocuments; CDocument.UpdateDocument compares FAIL).
                        if ((oDoc.InheritPropertiesFromLinkedTaskORDocuments(CEnumerator.Objects.Task, iTaskId) == CEnumerator.ReturnCode.Failure))
                        {
                            eRetCode = CEnumerator.ReturnCode.Exception;
                            return eRetCode;
                        }
                    }

                    // Runs only when IS_PROJECTED_PROGRESS was accepted for a summary task above.
                    // The parsed value, 0 when not numeric, is passed to
                    // ManageProjectedProgressofChildTasks.
                    if (blnProjectedProgressFlag)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["IS_PROJECTED_PROGRESS"].ToString(), out iProjectedProgress);
                        // It answers Failure on each refusal and NoError once done (CWorkBreakdownStructure.GetPlannedProgressAsOn; PasteTask compares FailedUndone).
                        if (ManageProjectedProgressofChildTasks(iTaskId, iProjectedProgress) == CEnumerator.ReturnCode.Failure)
                        {
                            return eRetCode;
                        }
                    }

                    // AUTO_SCHEDULE_ENABLED goes through Convert.ToInt32, so a non-numeric value
                    // throws. The catch block then reports it, and the finally block rolls back
                    // the first transaction.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCHEDULE_ENABLED"] != DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString().Length > 0)
                    {
                        // It answers Failure on each refusal and Success once done (CWorkBreakdownStructure.ReforecastTaskRule).
                        if (ManageAutoScheduleMode(iTaskId, Convert.ToInt32(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString())) == CEnumerator.ReturnCode.Failure)
                        {
                            return eRetCode;
                        }
                    }
                    // Forecast change requests are queued only for tasks not Completed on entry,
                    // and only when both the stored and the incoming date are present.
                    if (eTaskStatusBeforeUpdate != CEnumerator.Task.Status.Completed)
                    {
                        if (oDsOld.Tables["TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDsOld.Tables["TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString(), out dtPrevForecastDate);
                            DateTime.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"].ToString(), out dtNewForecastDate);
                            // Dates are compared by their short date text, so time of day is
                            // ignored. A stored 10:00 and an incoming 15:00 on the same day queue
                            // nothing, while moving to the next day queues WBS query 1163.
                            if (dtNewForecastDate.ToShortDateString() != dtPrevForecastDate.ToShortDateString())
                            {
                                lstParams = new List<string>();
                                lstParams.Add(iTaskId.ToString());
                                lstForecastRequest = new List<string>();
                                lstForecastRequest.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1163, lstParams));
                            }
                        }

                        if (oDsOld.Tables["TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length > 0 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDsOld.Tables["TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dtPrevForecastFinishDate);
                            DateTime.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dtNewForecastFinishDate);
                            if (dtNewForecastFinishDate.ToShortDateString() != dtPrevForecastFinishDate.ToShortDateString())
                            {
                                if (lstForecastRequest == null)
                                {
                                    lstForecastRequest = new List<string>();
                                }
                                lstParams = new List<string>();
                                lstParams.Add(iTaskId.ToString());
                                // A changed forecast finish adds WBS query 1164. The list is
                                // created here if the start-date check did not already create it.
                                lstForecastRequest.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1164, lstParams));
                            }
                        }

                        // Start and finish requests run together in one ExecuteSQL call. A failure
                        // adds CommonUtilities message 26 and leads to a rollback in the finally
                        // block.
                        if (lstForecastRequest != null && lstForecastRequest.Count > 0)
                        {
                            if (oDB.ExecuteSQL(lstForecastRequest) != CEnumerator.ReturnCode.OK)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonUtilities, 26));
                                return eRetCode;
                            }
                        }
                    }
                    // A supplied TASK_NAME or WBS_CODE is followed by ManageTaskLevel with the
                    // Paste operation. Any non-OK result aborts.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TASK_NAME"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WBS_CODE"] != DBNull.Value)
                    {
                        if (ManageTaskLevel(iTaskId, CEnumerator.Task.Operations.Paste) != CEnumerator.ReturnCode.OK)
                        {
                            return eRetCode;
                        }
                    }

                    // A supplied PARENT_ID is sent to PasteTask with CUT_COPY 0 and OPTIONS 0,
                    // together with the stored WBS_ID. A non-numeric PARENT_ID is passed as 0.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PARENT_ID"] != DBNull.Value)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PARENT_ID"].ToString(), out iParentWBS);

                        oDsPaste = GetSchemaPasteTask();
                        dr = oDsPaste.Tables["INPUT_MAIN"].NewRow();
                        dr["PROCESS_ID"] = 1;
                        dr["TASK_ID"] = iTaskId;
                        dr["CUT_COPY"] = 0;
                        dr["WBS_ID"] = iTRWBS;
                        dr["PARENT_ID"] = iParentWBS;
                        oDsPaste.Tables["INPUT_MAIN"].Rows.Add(dr);
                        dr = oDsPaste.Tables["INPUT_PASTE_OPTIONS"].NewRow();
                        dr["PROCESS_ID"] = 1;
                        dr["OPTIONS"] = 0;
                        oDsPaste.Tables["INPUT_PASTE_OPTIONS"].Rows.Add(dr);
                        // It answers FailedUndone on each refusal and Successful once done (CWorkBreakdownStructure.PasteTask).
                        if (PasteTask(oDsPaste, true) == CEnumerator.ReturnCode.Failure)
                        {
                            return eRetCode;
                        }
                    }

                    // When DOC_NO is supplied and differs from a non-empty stored value, the old
                    // number goes to MarkDeletedNumbers under the DN format. CLIENT_DOC_NO and
                    // VENDOR_DOC_NO are handled the same way below. The new numbers go to
                    // UpdateNumberGenerationStatus only after the first commit.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"] != DBNull.Value)
                    {
                        sNewDocumentNumber = string.Empty;
                        sNewDocumentNumber = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"].ToString();
                        if (oDsOld != null && oDsOld.Tables.Count > 0 && oDsOld.Tables["TASK_DETAILS"].Rows.Count > 0 && oDsOld.Tables["TASK_DETAILS"].Rows[0]["DOC_NO"] != DBNull.Value && oDsOld.Tables["TASK_DETAILS"].Rows[0]["DOC_NO"].ToString().Length > 0)
                        {
                            string sOldDocumentNumber = oDsOld.Tables["TASK_DETAILS"].Rows[0]["DOC_NO"].ToString();
                            // string.Compare is case-sensitive, so replacing "DOC-001" with
                            // "doc-001" counts as a change. An identical value, or an empty stored
                            // number, passes nothing on. The result of MarkDeletedNumbers is not
                            // checked.
                            if (string.Compare(sOldDocumentNumber, sNewDocumentNumber) != 0)
                            {
                                oNumGen.MarkDeletedNumbers(sOldDocumentNumber, (int)CEnumerator.GenerateFormat.DN);
                            }
                        }
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value)
                    {
                        sNewClientDocumentNumber = string.Empty;
                        sNewClientDocumentNumber = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"].ToString();
                        if (oDsOld != null && oDsOld.Tables.Count > 0 && oDsOld.Tables["TASK_DETAILS"].Rows.Count > 0 && oDsOld.Tables["TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value && oDsOld.Tables["TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"].ToString().Length > 0)
                        {
                            string sOldClientDocumentNumber = oDsOld.Tables["TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"].ToString();
                            if (string.Compare(sOldClientDocumentNumber, sNewClientDocumentNumber) != 0)
                            {
                                oNumGen.MarkDeletedNumbers(sOldClientDocumentNumber, (int)CEnumerator.GenerateFormat.DN);
                            }
                        }
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value)
                    {
                        sNewVendorDocumentNumber = string.Empty;
                        sNewVendorDocumentNumber = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"].ToString();
                        if (oDsOld != null && oDsOld.Tables.Count > 0 && oDsOld.Tables["TASK_DETAILS"].Rows.Count > 0 && oDsOld.Tables["TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value && oDsOld.Tables["TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"].ToString().Length > 0)
                        {
                            string sVendorDocumentNumber = oDsOld.Tables["TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"].ToString();
                            if (string.Compare(sVendorDocumentNumber, sNewVendorDocumentNumber) != 0)
                            {
                                oNumGen.MarkDeletedNumbers(sVendorDocumentNumber, (int)CEnumerator.GenerateFormat.DN);
                            }
                        }
                    }

                    // A supplied quantity or contribution setting reruns
                    // CalculatePercentageProgress for the task and requests RunEVM at the end.
                    // Only a Failure result aborts.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["BUDGETED_QUANTITY"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_QUANTITY"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CONTRIBUTION_TOWARDS"] != DBNull.Value)
                    {
                        // It answers FAILURE on each refusal and SUCCESS once done (CWorkBreakdownStructure.CalculatePercentageProgress; CreateTaskRule compares FAILURE).
                        if (CalculatePercentageProgress(iTaskId, false, string.Empty) == CEnumerator.ReturnCode.Failure)
                        {
                            return eRetCode;
                        }
                        blnRecalculateProjectSchedule = true;
                    }

                    // A non-empty APP_STATUS_CODE queries CEnumerator.Modules.WF query 74 with the
                    // task id and the task's WF object type code. REV_REQ transitions are handled
                    // only when its CNT value is 0. When no row comes back, the count stays -1 and
                    // the block is skipped.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"].ToString().Length > 0)
                    {
                        oDsData = new DataSet();
                        lstParams = new List<string>();
                        lstParams.Add(iTaskId.ToString());
                        lstParams.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.WF));
                        sSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WF, 74);
                        oSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                        oSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = sSql, Parameter = lstParams });
                        oDsData = oDB.GetData(oSQLs);
                        if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsData.Tables[0].Rows[0]["CNT"].ToString(), out iRuleSetCount);
                        }
                        if (iRuleSetCount == 0)
                        {
                            if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ"] != DBNull.Value)
                            {
                                int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ"].ToString(), out iReviseReq);
                            }
                            if (oDsOld.Tables[0].Rows[0]["REV_REQ"] != DBNull.Value)
                            {
                                int.TryParse(oDsOld.Tables[0].Rows[0]["REV_REQ"].ToString(), out iLastKnownReviseReq);
                            }

                            int.TryParse(oDsOld.Tables[0].Rows[0]["TASK_STATUS"].ToString(), out iOldIntStatusCode);
                            // Stored REV_REQ 0 with requested 1 calls ReviseTask, whose result is
                            // not checked. Requested 0 while the stored TASK_STATUS is
                            // UnderRevision sets the status back to WIP. Any other pair, for
                            // example both values 1, changes nothing. A non-numeric requested
                            // REV_REQ parses to 0.
                            if (iLastKnownReviseReq == 0 && iReviseReq == 1)
                            {
                                ReviseTask(iTaskId, ref dtReviseTask);
                            }
                            else if (iReviseReq == 0 && iOldIntStatusCode == (int)CEnumerator.Task.Status.UnderRevision)
                            {
                                // STATUS is written through the same WBS query 1003 template as
                                // the field update, in the first transaction. The change is then
                                // logged against the entry revision, and the LogOperation result
                                // is not checked.
                                iOldIntStatusCode = (int)CEnumerator.Task.Status.WIP;
                                sUpdatedBy = string.Empty;
                                oDsUpdatedBy = new DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsUpdatedBy, "STATUS", CEnumerator.DBManager.DataTypes.String, iOldIntStatusCode.ToString());
                                sUpdatedBy = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsUpdatedBy);

                                List<string> lstParamsForJira = new List<string>();
                                lstParamsForJira.Add(sUpdatedBy);
                                lstParamsForJira.Add(iTaskId.ToString());
                                List<string> lstJiraRequest = new List<string>();
                                lstJiraRequest.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1003, lstParamsForJira));
                                if (oDB.ExecuteSQL(lstJiraRequest) != CEnumerator.ReturnCode.OK)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonUtilities, 26));
                                    return eRetCode;
                                }
                                LogOperation(CEnumerator.LogOperations.TaskStatusUpdated, CEnumerator.Objects.Task, iTaskId, iOldRevNbr, "Status changed to work in progress by updating approval status code.");
                            }
                        }
                    }

                    // Any supplied document-facing field, TASK_NAME included, sends an update to
                    // each document returned by WBS query 66, narrowed to OBJECT_ID. TASK_NAME
                    // itself is not copied into the document row. A rename alone therefore still
                    // sends each document a row carrying only its id, PROCESS_ID and the two skip
                    // flags.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SHEET_NO"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APR_REQ_CODE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["TASK_NAME"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_REF"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ_INTERNAL"] != DBNull.Value)
                    {
                        oDsDocs = new DataSet();
                        lstParams = new List<string>();
                        lstParams.Add(iTaskId.ToString());
                        sSql = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 66), "OBJECT_ID");
                        oSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                        oSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = sSql, Parameter = lstParams });
                        oDsDocs = oDB.GetData(oSQLs);
                        if (oDsDocs != null && oDsDocs.Tables.Count > 0 && oDsDocs.Tables[0].Rows.Count > 0)
                        {
                            for (int k = 0; k < oDsDocs.Tables[0].Rows.Count; k++)
                            {
                                // Each document gets a fresh schema, so no values carry over from
                                // the previous document's row. SKIP_EDIT_SECURITY and
                                // SKIP_CUSTOM_PROPERTY are added when the schema lacks them, and
                                // both are set to 1 on every row.
                                oDsUpdateDoc = oDoc.GetSchemaUpdateDocument();

                                if (!oDsUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                    oDsUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                if (!oDsUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                                    oDsUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));

                                dr = oDsUpdateDoc.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = 1;
                                dr["IDOC_ID"] = oDsDocs.Tables[0].Rows[k]["OBJECT_ID"];
                                int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"].ToString(), out iDocGenoKey);
                                // GENO_KEY is set on the document row only when the request
                                // carries a positive DOC_GENO_KEY.
                                if (iDocGenoKey > 0)
                                {
                                    dr["GENO_KEY"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_GENO_KEY"].ToString();
                                }
                                else
                                {
                                    oDsFilter = new DataSet();
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsFilter, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, oDsDocs.Tables[0].Rows[k]["OBJECT_ID"].ToString());
                                    oDB.GetFieldValue<int>("DOC_INFO", "GENO_KEY", ref iDocGenoKey, oDsFilter);
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"] != DBNull.Value)
                                {
                                    dr["DOC_NO"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SHEET_NO"] != DBNull.Value)
                                {
                                    dr["SHEET_NO"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["SHEET_NO"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value)
                                {
                                    dr["CLIENT_DOC_NO"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value)
                                {
                                    dr["VENDOR_DOC_NO"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APR_REQ_CODE"] != DBNull.Value)
                                {
                                    dr["APR_REQ_CODE"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APR_REQ_CODE"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ"] != DBNull.Value)
                                {
                                    dr["REV_REQ"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"] != DBNull.Value)
                                {
                                    // Column names differ between task and document.
                                    // APP_STATUS_CODE maps to APP_STAT_CODE and INT_STATUS_CODE
                                    // maps to INT_APPR_STATUS_CODE; the other copied fields keep
                                    // their names.
                                    dr["APP_STAT_CODE"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["APP_STATUS_CODE"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_REF"] != DBNull.Value)
                                {
                                    dr["CLIENT_REF"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_REF"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value)
                                {
                                    dr["RECIVE_BACK_ON"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["RECIVE_BACK_ON"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"] != DBNull.Value)
                                {
                                    dr["INT_APPR_STATUS_CODE"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INT_STATUS_CODE"].ToString();
                                }
                                if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ_INTERNAL"] != DBNull.Value)
                                {
                                    dr["REV_REQ_INTERNAL"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["REV_REQ_INTERNAL"].ToString();
                                }

                                dr["SKIP_EDIT_SECURITY"] = 1;
                                dr["SKIP_CUSTOM_PROPERTY"] = 1;

                                oDsUpdateDoc.Tables["INPUT_MAIN"].Rows.Add(dr);
                                oDsUpdateDoc.AcceptChanges();

                                // Any document update that does not return OK aborts the task
                                // update. eRetCode is still Exception, so the finally block rolls
                                // back the first transaction.
                                if (oDoc.UpdateDocument(oDsUpdateDoc) != CEnumerator.ReturnCode.OK)
                                {
                                    return eRetCode;
                                }
                            }
                        }
                    }

                    // A supplied GENO_KEY that differs from the stored one removes the task's
                    // custom properties for the entry revision. For example, stored 5 and
                    // requested 7 removes them, requested 5 keeps them, and no GENO_KEY (-1) skips
                    // the check. A null stored key parsed to 0, so any supplied key other than 0
                    // then triggers removal.
                    if (iCustomPropertyId != -1 && iCustomPropertyId != iOldGenoKey)
                    {
                        oCP = new CCustomProperties(ref moBaton);
                        // The removal request uses the CCustomProperties schema and targets this
                        // task at the entry revision with PROCESS_ID 1. Any non-OK result returns
                        // Exception and leads to a rollback.
                        oDsCP = oCP.GetSchemaRemoveCustomProperties();
                        dr = null;
                        dr = oDsCP.Tables["INPUT_MAIN"].NewRow();
                        dr["PROCESS_ID"] = 1;
                        dr["OBJECT_ID"] = iTaskId;
                        dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.Task;
                        dr["OBJECT_REV_NO"] = iOldRevNbr;
                        oDsCP.Tables["INPUT_MAIN"].Rows.Add(dr);

                        oDsCP.Tables["INPUT_MAIN"].AcceptChanges();
                        if (oCP.RemoveCustomProperties(ref oDsCP) != CEnumerator.ReturnCode.OK)
                        {
                            eRetCode = CEnumerator.ReturnCode.Exception;
                            return eRetCode;
                        }
                    }

                    // Task custom properties are saved only when some row has OBJECT_TYPE 1, which
                    // also requests a critical-path repair. Field<int> requires OBJECT_TYPE and
                    // OBJECT_ID to hold int values.
                    if (oDsInput.Tables.Contains("TASK_CUSTOM_PROPERTY") && oDsInput.Tables["TASK_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                        if (oDsInput.Tables["TASK_CUSTOM_PROPERTY"].AsEnumerable().Any(row => 1 == row.Field<int>("OBJECT_TYPE")))
                        {
                            blnRepairCriticalPath = true;
                            oCP = new CCustomProperties(ref moBaton);
                            oDsCP = new System.Data.DataSet();
                            oUpdateCP = new System.Data.DataSet();

                            // A fresh save schema replaces whatever oDsCP held from the removal
                            // step.
                            oDsCP = oCP.GetSchemaSaveCustomProperties();

                            if (oDsCP == null && oDsCP.Tables.Count < 2)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperty, 51));
                                return eRetCode;
                            }

                            // Get all the Task Custom Properties and build a temporary table
                            oUpdateCP.Merge(oDsInput.Tables["TASK_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") == (int)CEnumerator.Objects.Task && row.Field<int>("OBJECT_ID") == iTaskId).CopyToDataTable());

                            // Get the Custom Properties to be Processed for this PROCESS
                            dr = null;
                            // INPUT_MAIN for the save targets this task at the entry revision. Its
                            // PROCESS_ID is copied as-is from the request's INPUT_MAIN rather than
                            // from the parsed iProcessId.
                            dr = oDsCP.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            dr["OBJECT_ID"] = iTaskId;
                            dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.Task;
                            dr["OBJECT_REV_NO"] = iOldRevNbr;
                            oDsCP.Tables["INPUT_MAIN"].Rows.Add(dr);

                            // oUpdateCP.Tables[0] holds only this task's property rows.
                            // CopyToDataTable above throws when none match, so at least one row
                            // must carry this task's OBJECT_ID. The projection keeps PROCESS_ID,
                            // CHAR_FIELD, CHAR_VALUE and LOV_ID, duplicates included, as
                            // INPUT_PROPERTIES.
                            oDsCP.Tables["INPUT_PROPERTIES"].Merge(new DataView(oUpdateCP.Tables[0]).ToTable(false, "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID"));
                            oDsCP.AcceptChanges();

                            // It answers Failure on each refusal and Success once done (CCustomProperties).
                            if (oCP.SaveCustomProperties(ref oDsCP) == CEnumerator.ReturnCode.Failure)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperty, 51));
                                return eRetCode;
                            }

                            // ORDER_ID comes from the stored task. That order's
                            // SYNCH_INHERITED_CUSTOM_PROPERTY decides whether the same values are
                            // also saved on documents. Failing to read it aborts with
                            // CEnumerator.Modules.OM message 280.
                            int.TryParse(oDsOld.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                            oDsFilter = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsFilter, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, iOrderId.ToString());
                            if (oDB.GetFieldValue<int>("ORDER_MASTER", "SYNCH_INHERITED_CUSTOM_PROPERTY", ref iSyncInheritedCustomProperty, oDsFilter) != CEnumerator.ReturnCode.OK)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OM, 280));
                                return eRetCode;
                            }

                            if (iSyncInheritedCustomProperty == 1)
                            {
                                // The batch list has already been executed, so it is emptied and
                                // reused to hold WBS query 377, whose rows supply the document ids
                                // to update.
                                lstCheckListJiraRequest = new List<string>();
                                lstParams = new List<string>();
                                lstParams.Add(iTaskId.ToString());
                                lstCheckListJiraRequest.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 377, lstParams));
                                oDsUpd = new DataSet();
                                oDsUpd = oDB.GetData(lstCheckListJiraRequest);
                                if (oDsUpd != null && oDsUpd.Tables.Count > 0 && oDsUpd.Tables[0].Rows.Count > 0)
                                {
                                    for (int k = 0; k < oDsUpd.Tables[0].Rows.Count; k++)
                                    {
                                        // Each returned document gets its own save request of type
                                        // Document, built from the same task property rows and the
                                        // parsed PROCESS_ID. No OBJECT_REV_NO is set for
                                        // documents.
                                        int.TryParse(oDsUpd.Tables[0].Rows[k]["OBJECT_ID"].ToString(), out iObjectId);
                                        oCP = new CCustomProperties(ref moBaton);
                                        oDsCP = new DataSet();
                                        oDsCP = oCP.GetSchemaSaveCustomProperties();

                                        dr = null;
                                        dr = oDsCP.Tables["INPUT_MAIN"].NewRow();
                                        dr["PROCESS_ID"] = iProcessId;
                                        dr["OBJECT_ID"] = iObjectId;
                                        dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.Document;
                                        oDsCP.Tables["INPUT_MAIN"].Rows.Add(dr);
                                        oDsCP.Tables["INPUT_PROPERTIES"].Merge(new DataView(oUpdateCP.Tables[0]).ToTable(false, "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID"));
                                        oDsCP.AcceptChanges();

                                        if (oDsCP.Tables["INPUT_PROPERTIES"] != null && oDsCP.Tables["INPUT_PROPERTIES"].Rows.Count > 0)
                                        {
                                            for (int j = 0; j < oDsCP.Tables["INPUT_PROPERTIES"].Rows.Count; j++)
                                            {
                                                // Every "_001" in a field name is replaced with
                                                // "_000". For example, "DESIGN_001" becomes
                                                // "DESIGN_000", and a name containing two
                                                // occurrences has both replaced.
                                                oDsCP.Tables["INPUT_PROPERTIES"].Rows[j]["CHAR_FIELD"] = oDsCP.Tables["INPUT_PROPERTIES"].Rows[j]["CHAR_FIELD"].ToString().Replace("_001", "_000");
                                            }
                                        }
                                        oDsCP.AcceptChanges();
                                        // A Failure on any document aborts the update with
                                        // CustomProperty message 51. eRetCode is still Exception,
                                        // so the finally block rolls back the first transaction.
                                        if (oCP.SaveCustomProperties(ref oDsCP) == CEnumerator.ReturnCode.Failure)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperty, 51));
                                            return eRetCode;
                                        }
                                    }
                                }
                            }

                        }
                    }

                    // Commits the first transaction when one was opened. A failed commit is logged
                    // and returns Exception directly. From here on the core update is committed,
                    // and later failures change only the result and messages, not the committed
                    // columns.
                    if (eRetSubCode == CEnumerator.ReturnCode.OK)
                    {
                        eRetSubCode = CEnumerator.ReturnCode.Void;
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : Update Task" + "\t" + " Transaction Commit Failed");
                            return CEnumerator.ReturnCode.Exception;
                        }

                        eRetCode = CEnumerator.ReturnCode.OK;
                    }
                    else if (eRetSubCode == CEnumerator.ReturnCode.Void)
                    {
                        eRetCode = CEnumerator.ReturnCode.OK;
                    }

                    // New document numbers are trimmed and passed to UpdateNumberGenerationStatus
                    // with this task id, after the commit. Their results are not checked.
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"] != DBNull.Value)
                    {
                        oNumGen.UpdateNumberGenerationStatus(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["DOC_NO"].ToString().Trim(), (int)CEnumerator.GenerateFormat.DN, iTaskId, false);
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value)
                    {
                        oNumGen.UpdateNumberGenerationStatus(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["CLIENT_DOC_NO"].ToString().Trim(), (int)CEnumerator.GenerateFormat.DN, iTaskId, false);
                    }
                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value)
                    {
                        oNumGen.UpdateNumberGenerationStatus(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["VENDOR_DOC_NO"].ToString().Trim(), (int)CEnumerator.GenerateFormat.DN, iTaskId, false);
                    }

                    if (eRetCode == CEnumerator.ReturnCode.OK)
                    {

                        oDs = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                        // Reads the stored WF_TEAM_ID. An Exception here returns OKWarning with
                        // message 559, and the committed field update stays in place.
                        if (oDB.GetFieldValue<int>("WBS_DETAILS", "WF_TEAM_ID", ref iTaskWfTeamId, oDs) == CEnumerator.ReturnCode.Exception)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 559));
                            return CEnumerator.ReturnCode.OKWarning;
                        }

                        // Decides the WF_TEAM_ID change. Stored 12 with requested 15 clears the
                        // stored value and then assigns 15. Requested 12 changes nothing, and an
                        // empty string only clears. Stored 0 with requested 15 only assigns. A
                        // DBNull or other non-numeric request value changes nothing.
                        if (iTaskWfTeamId > 0)
                        {
                            if (int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WF_TEAM_ID"].ToString(), out iWfTeamId) && iWfTeamId > 0)
                            {
                                if (iTaskWfTeamId != iWfTeamId)
                                {
                                    blnAssignWFFlag = true;
                                    blnSchRelatedChangesFlag = true;
                                }
                            }
                            else if ((oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WF_TEAM_ID"]).Equals(string.Empty))
                            {
                                blnSchRelatedChangesFlag = true;
                            }
                        }
                        else if (int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WF_TEAM_ID"].ToString(), out iWfTeamId) && iWfTeamId > 0)
                        {
                            blnAssignWFFlag = true;
                        }

                        // Clearing runs in a second transaction. WF_TEAM_ID is set to null and
                        // STATUS_UPDATE_METHOD to 0 through WBS query 1003, then DeleteAFilesInWF
                        // runs for the task's RUN_ID. Each failure is recorded rather than
                        // aborting, and together they decide between commit and rollback below.
                        if (blnSchRelatedChangesFlag)
                        {
                            eRetSubCode = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                            if (eRetSubCode == CEnumerator.ReturnCode.Exception)
                            {
                                return CEnumerator.ReturnCode.Exception;
                            }
                            oDs = new DataSet();

                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Int, null);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "STATUS_UPDATE_METHOD", CEnumerator.DBManager.DataTypes.Int, "0");
                            sCnt = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                            lstParams = new List<string>();
                            lstParams.Add(sCnt);
                            lstParams.Add(iTaskId.ToString());
                            sSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1003, lstParams);
                            // A failed clear is recorded with message 586. It forces a rollback
                            // and blocks the later AssignWF, but the RUN_ID step below still runs.
                            if (oDB.ExecuteSQL(sSql) != CEnumerator.ReturnCode.OK)
                            {
                                sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 586).ToString());
                                blnRemoveWFFlag = false;
                            }

                            oDs = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, iTaskId.ToString());
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String, Wrench_SQLBank.CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.WF));
                            // If reading RUN_ID returns Exception, a NucleusException is thrown.
                            // eRetCode is OK at that point, so the catch block makes it OKWarning,
                            // and the finally block rolls back this second transaction while the
                            // committed field update stays.
                            if (oDB.GetFieldValue<int>("WF_RUN", "RUN_ID", ref iRunID, oDs) == CEnumerator.ReturnCode.Exception)
                            {
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WF, 3));
                            }

                            // With no RUN_ID above 0 there is nothing to pass to DeleteAFilesInWF,
                            // and only the column update decides the commit.
                            if (iRunID > 0)
                            {
                                if (oWF.GetInputSchema(CEnumerator.Workflow.Operations.DeleteAFilesInWF, ref oDsWFInput) != CEnumerator.ReturnCode.OK)
                                {
                                    sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 587).ToString());
                                    blnRemoveWFFlag = false;
                                }

                                // DeleteAFilesInWF is called only when a schema dataset came back.
                                // Its row carries the parsed PROCESS_ID and the RUN_ID.
                                if (oDsWFInput != null && oDsWFInput.Tables.Count > 0)
                                {
                                    oRow = oDsWFInput.Tables["INPUT_MAIN"].NewRow();
                                    oRow["PROCESS_ID"] = iProcessId;
                                    oRow["RUN_ID"] = iRunID;
                                    oDsWFInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
                                    oDsWFInput.AcceptChanges();

                                    if (oWF.WFOperations(CEnumerator.Workflow.Operations.DeleteAFilesInWF, ref oDsWFInput) != CEnumerator.ReturnCode.OK)
                                    {
                                        sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 587).ToString());
                                        blnRemoveWFFlag = false;
                                    }
                                }
                            }

                            // All clearing steps succeeded, so the second transaction is committed
                            // and eRetCode stays OK. A failed commit returns Exception at once.
                            if (blnRemoveWFFlag)
                            {
                                if (eRetSubCode == CEnumerator.ReturnCode.OK)
                                {
                                    eRetSubCode = CEnumerator.ReturnCode.Void;
                                    if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.OK)
                                    {
                                        oTools.TransactionErrorLogger("Method Name : Update Task" + "\t" + " Transaction Commit Failed");
                                        return CEnumerator.ReturnCode.Exception;
                                    }

                                    eRetCode = CEnumerator.ReturnCode.OK;
                                }
                                else if (eRetSubCode == CEnumerator.ReturnCode.Void)
                                {
                                    eRetCode = CEnumerator.ReturnCode.OK;
                                }
                            }
                            else
                            {
                                // A clearing step failed, so the second transaction is rolled
                                // back. eRetCode stays OK unless the rollback itself fails, and
                                // the recorded error later turns the result into OKWarning.
                                if (eRetSubCode == CEnumerator.ReturnCode.OK)
                                {
                                    eRetSubCode = CEnumerator.ReturnCode.Void;
                                    if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.OK)
                                    {
                                        oTools.TransactionErrorLogger("Method Name : Update Task" + "\t" + " Transaction Rollback Failed");
                                        eRetCode = CEnumerator.ReturnCode.Exception;
                                    }
                                }
                            }
                        }

                        // Assignment requires that any clearing succeeded; when no clearing ran,
                        // blnRemoveWFFlag is still true. The request is copied so that adding
                        // WF_TEAM_ID to INPUT_MAIN does not alter the caller's dataset. The
                        // requested WF_TEAM_ID is placed in the copy's INPUT_MAIN for AssignWF.
                        if ((blnRemoveWFFlag && blnAssignWFFlag))
                        {
                            oDsTemplProp = oDsInput.Copy();
                            oDsTemplProp.Tables["INPUT_MAIN"].Columns.Add("WF_TEAM_ID");
                            oDsTemplProp.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["WF_TEAM_ID"].ToString();
                            // A failed assignment is recorded with message 588. No transaction is
                            // opened around AssignWF here.
                            if (AssignWF(oDsTemplProp) != CEnumerator.ReturnCode.OK)
                            {
                                sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 588).ToString());
                                blnWFAssignedFlag = false;
                            }
                        }
                    }
                }
                else
                {
                    // With no detail row there is no field update and no first transaction. The
                    // request still goes on to the resource, item, rule, file and link operations
                    // below.
                    eRetCode = CEnumerator.ReturnCode.OK;
                }

                // Sub-operations run only after a successful core update. Each failure is recorded
                // in a flag, and most also add text to sAllErrors, while the remaining operations
                // still run.
                if (eRetCode == CEnumerator.ReturnCode.OK)
                {
                    // Resource and access-resource removals share one RemoveTaskResource call. It
                    // runs outside any transaction opened here, so the rule rollback further down
                    // does not include it.
                    if (((oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_REMOVE") && oDsInput.Tables["INPUT_TASK_RESOURCES_REMOVE"].Rows.Count > 0)) || ((oDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_REMOVE") && oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"].Rows.Count > 0)))
                    {
                        if (RemoveTaskResource(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 589).ToString());
                            blnRemoveResourceFlag = false;
                        }
                    }

                    if (oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_UPDATE") && oDsInput.Tables["INPUT_TASK_RESOURCES_UPDATE"].Rows.Count > 0)
                    {
                        // A failed resource update clears its flag but adds no text to sAllErrors,
                        // so the final warning can list fewer errors than there were failures.
                        if (UpdateTaskResource(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            blnUpdateResourceFlag = false;
                        }
                    }

                    if (((oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_CREATE") && oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Count > 0)) || ((oDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_CREATE") && oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Count > 0)))
                    {
                        if (AddTaskResource(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 590).ToString());
                            blnAddResourceFlag = false;
                        }
                    }

                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_REMOVE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Count > 0)
                    {
                        if (RemoveRelatedItem(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 591).ToString());
                            blnRemoveRelatedItemFlag = false;
                        }
                    }

                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_UPDATE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows.Count > 0)
                    {
                        if (UpdateRelatedItem(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 592).ToString());
                            blnUpdateRelatedItemFlag = false;
                        }
                    }

                    // The critical-path repair flag is set before AttachRelatedItem runs, so it
                    // stays set even when the attach fails.
                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_CREATE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count > 0)
                    {
                        blnRepairCriticalPath = true;
                        if (AttachRelatedItem(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 593).ToString());
                            blnAttachRelatedItemFlag = false;
                        }
                    }

                    // One ManageCorrespondence call covers attach, detach and update. When it
                    // fails, every kind that had rows is marked failed, since the single result
                    // cannot tell them apart. A failed update adds no error text.
                    if (oDsInput.Tables.Contains("ATTACH_CORRESPONDENCE") && oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count > 0 || oDsInput.Tables.Contains("DETACH_CORRESPONDENCE") && oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows.Count > 0 || oDsInput.Tables.Contains("UPDATE_CORRESPONDENCE") && oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows.Count > 0)
                    {
                        if (ManageCorrespondence(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            if (oDsInput.Tables.Contains("ATTACH_CORRESPONDENCE") && oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count > 0)
                            {
                                sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 597).ToString());
                                blnAttachCorrespondenceFlag = false;
                            }
                            if (oDsInput.Tables.Contains("DETACH_CORRESPONDENCE") && oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows.Count > 0)
                            {
                                sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 598).ToString());
                                blnDetachCorrespondenceFlag = false;
                            }
                            if (oDsInput.Tables.Contains("UPDATE_CORRESPONDENCE") && oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows.Count > 0)
                            {
                                blnUpdateCorrespondenceFlag = false;
                            }
                        }
                    }

                    // Opens the third transaction for rule removal, rule update, rule creation and
                    // the related-file operations. It is rolled back as a whole when any rule step
                    // fails.
                    eRetSubCode = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                    if (eRetSubCode == CEnumerator.ReturnCode.Exception)
                    {
                        return CEnumerator.ReturnCode.Exception;
                    }

                    // Each successful rule change sets blnProcessStatusFlag, so WBS query 1066
                    // runs after this transaction closes.
                    if ((oDsInput.Tables.Contains("INPUT_RULE_SET_REMOVE") && oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count > 0) || (oDsInput.Tables.Contains("INPUT_RULE_REMOVE") && oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count > 0))
                    {
                        if (RemoveTaskRule(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 599).ToString());
                            blnRemoveTaskRuleFlag = false;
                        }
                        else
                        {
                            blnProcessStatusFlag = true;
                        }
                    }

                    if (oDsInput.Tables.Contains("INPUT_RULE_UPDATE") && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0)
                    {
                        blnRepairCriticalPath = true;
                        if (UpdateTaskRule(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 600).ToString());
                            blnUpdateTaskRuleFlag = false;
                        }
                        else
                        {
                            blnProcessStatusFlag = true;
                        }
                    }


                    // CreateTaskRuleSet runs whenever its table exists, even with no rows. A
                    // failure counts as a rule-creation failure and rolls back the third
                    // transaction, but adds no error text.
                    if (oDsInput.Tables.Contains("INPUT_RULE_SET_CREATE"))
                    {
                        if (CreateTaskRuleSet(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            blnCreateTaskRuleFlag = false;
                        }
                        else
                        {
                            blnProcessStatusFlag = true;
                        }
                    }

                    // CreateTaskRule also runs whenever its table exists; only a table with rows
                    // requests a critical-path repair.
                    if (oDsInput.Tables.Contains("INPUT_RULE_CREATE"))
                    {
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                        {
                            blnRepairCriticalPath = true;
                        }
                        // It answers FAILURE on each refusal, NO_DATA with no rows and SUCCEDED once done (CWorkBreakdownStructure.CreateTaskRule; CWorkBreakdownStructure.RefreshTaskRule compares Failed).
                        if (CreateTaskRule(oDsInput) == CEnumerator.ReturnCode.Failure)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 601).ToString());
                            blnCreateTaskRuleFlag = false;
                            // means the dependency is to the data template file whicih is yet to be set.
                            if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_FILE_CREATE") && oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows.Count > 0)
                            {
                                for (int k = 0; k < oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count; k++)
                                {
                                    // On failure, related-file rows are matched against each rule
                                    // row by SUB_PROCESS_ID. A single match for any rule stops
                                    // every related file in the request from being attached, not
                                    // just the matching ones.
                                    DataRow[] drRowAffected = oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Select("SUB_PROCESS_ID = " + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[k]["SUB_PROCESS_ID"].ToString());
                                    if (drRowAffected != null && drRowAffected.Length > 0)
                                    {
                                        blnAttachRelatedFileFlag = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            blnProcessStatusFlag = true;
                            if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_FILE_CREATE") && oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows.Count > 0)
                            {
                                for (int k = 0; k < oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count; k++)
                                {
                                    DataRow[] drRowAffected = oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Select("SUB_PROCESS_ID = " + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[k]["SUB_PROCESS_ID"].ToString());
                                    if (drRowAffected != null && drRowAffected.Length > 0)
                                    {
                                        for (int j = 0; j < drRowAffected.Length; j++)
                                        {
                                            // On success, related-file rows that share a rule
                                            // row's SUB_PROCESS_ID receive that row's RULE_ID as
                                            // it stands after CreateTaskRule. For example, a rule
                                            // row with SUB_PROCESS_ID 3 and RULE_ID 41 gives every
                                            // file row with SUB_PROCESS_ID 3 a REF_OBJECT_ID of 41
                                            // and a REF_OBJECT_TYPE of TaskRule. This must happen
                                            // before AttachRelatedFile, and it edits the caller's
                                            // request.
                                            drRowAffected[j]["REF_OBJECT_ID"] = oDsInput.Tables["INPUT_RULE_CREATE"].Rows[k]["RULE_ID"];
                                            drRowAffected[j]["REF_OBJECT_TYPE"] = (int)CEnumerator.Objects.TaskRule;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_FILE_REMOVE") && oDsInput.Tables["INPUT_TASK_RELATED_FILE_REMOVE"].Rows.Count > 0)
                    {
                        if (RemoveRelatedFile(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 594).ToString());
                            blnRemoveRelatedFileFlag = false;
                        }
                    }
                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_FILE_UPDATE") && oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows.Count > 0)
                    {
                        if (UpdateRelatedFile(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 595).ToString());
                            blnUpdateRelatedFileFlag = false;
                        }
                    }
                    // AttachRelatedFile is skipped entirely when rule creation failed for a
                    // matching SUB_PROCESS_ID. Only a failure of AttachRelatedFile itself clears
                    // blnAttachRelatedFileSuccessFlag.
                    if ((oDsInput.Tables.Contains("INPUT_TASK_RELATED_FILE_CREATE") && oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows.Count > 0) && blnAttachRelatedFileFlag)
                    {
                        if (AttachRelatedFile(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 596).ToString());
                            blnAttachRelatedFileSuccessFlag = false;
                        }
                    }

                    // Any failed rule step rolls back the third transaction, and eRetCode stays OK
                    // so that the failed flags decide the result below. Otherwise the transaction
                    // is committed, and a failed commit returns Exception.
                    if (eRetSubCode == CEnumerator.ReturnCode.OK)
                    {
                        eRetSubCode = CEnumerator.ReturnCode.Void;
                        if (!blnCreateTaskRuleFlag || !blnUpdateTaskRuleFlag || !blnRemoveTaskRuleFlag)
                        {
                            if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.OK)
                            {
                                oTools.TransactionErrorLogger("Method Name : Update Task" + "\t" + " Transaction Rollback Failed");
                                eRetCode = CEnumerator.ReturnCode.Exception;
                            }
                            else
                            {
                                eRetCode = CEnumerator.ReturnCode.OK;
                            }
                        }
                        else
                        {
                            if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.OK)
                            {
                                oTools.TransactionErrorLogger("Method Name : Update Task" + "\t" + " Transaction Commit Failed");
                                return CEnumerator.ReturnCode.Exception;
                            }
                            eRetCode = CEnumerator.ReturnCode.OK;
                        }
                    }

                    // Link removal and creation run after the third transaction has closed,
                    // outside any transaction opened here.
                    if (oDsInput.Tables.Contains("INPUT_TASK_LINKED_WBS_REMOVE") && oDsInput.Tables["INPUT_TASK_LINKED_WBS_REMOVE"].Rows.Count > 0)
                    {
                        if (RemoveTaskLinking(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 602).ToString());
                            blnRemoveTaskLinkingFlag = false;
                        }
                    }

                    if (oDsInput.Tables.Contains("INPUT_TASK_LINKED_WBS_CREATE") && oDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Count > 0)
                    {
                        if (TaskLinking(oDsInput) != CEnumerator.ReturnCode.OK)
                        {
                            sAllErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 603).ToString());
                            blnTaskLinkingFlag = false;
                        }
                    }

                    if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count > 0)
                    {
                        // ProcessTaskLinkingConstraints runs only for an actual start or finish
                        // that is newly set: supplied in the request and empty in the stored row.
                        // Its results are not checked.
                        if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"].ToString().Length > 0 && oDsOld.Tables["TASK_DETAILS"].Rows[0]["ACT_START_DATE"].ToString().Length == 0)
                        {
                            ProcessTaskLinkingConstraints(iTaskId, CEnumerator.Task.Start_Complete.Start);
                        }
                        if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"].ToString().Length > 0 && oDsOld.Tables["TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"].ToString().Length == 0)
                        {
                            ProcessTaskLinkingConstraints(iTaskId, CEnumerator.Task.Start_Complete.Complete);
                        }
                    }

                    // When blnProcessStatusFlag is set, WBS query 1066 runs with the stored WBS_ID
                    // and with WBS query 243 for this task as its second parameter. The result is
                    // not checked.
                    if (blnProcessStatusFlag)
                    {
                        lstParams = new List<string>();
                        List<string> lstSubParams = new List<string>();
                        lstSubParams.Add(iTaskId.ToString());
                        lstParams.Add(iTRWBS.ToString());
                        lstParams.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 243, lstSubParams));
                        oDB.ExecuteSQL(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1066, lstParams));
                    }

                    //Log about the actions taken and operations processed to the Task Logs.
                    lstActionsProcessed = new List<string>();
                    // Success keys passed to ManageLog. sWbsHeaderSuccess is always first, and
                    // each other key is added only when its step did not fail. Related-item
                    // removal is logged separately below.
                    lstActionsProcessed.Add("sWbsHeaderSuccess");
                    if (blnRemoveResourceFlag)
                    {
                        lstActionsProcessed.Add("sRemoveResourcesSuccess");
                    }
                    if (blnUpdateResourceFlag)
                    {
                        lstActionsProcessed.Add("sUpdateResourcesSuccess");
                    }
                    if (blnAddResourceFlag)
                    {
                        lstActionsProcessed.Add("sAddResourcesSuccess");
                    }
                    if (blnUpdateRelatedItemFlag)
                    {
                        lstActionsProcessed.Add("sUpdatingRelatedItemsSuccess");
                    }
                    if (blnAttachRelatedItemFlag)
                    {
                        lstActionsProcessed.Add("sAttachingRelatedItemsSuccess");
                    }
                    if (blnRemoveTaskRuleFlag)
                    {
                        lstActionsProcessed.Add("sRemoveTaskRuleSuccess");
                    }
                    if (blnCreateTaskRuleFlag)
                    {
                        lstActionsProcessed.Add("sCreateTaskRuleSuccess");
                    }
                    if (blnUpdateTaskRuleFlag)
                    {
                        lstActionsProcessed.Add("sUpdateTaskRuleSuccess");
                    }
                    if (blnAttachCorrespondenceFlag)
                    {
                        lstActionsProcessed.Add("sAttachCorrespondenceSuccess");
                    }
                    if (blnDetachCorrespondenceFlag)
                    {
                        lstActionsProcessed.Add("sDetachCorrespondenceSuccess");
                    }
                    if (blnUpdateCorrespondenceFlag)
                    {
                        lstActionsProcessed.Add("sUpdateCorrespondenceSuccess");
                    }
                    if (blnRemoveRelatedFileFlag)
                    {
                        lstActionsProcessed.Add("sRemovingRelatedFileSuccess");
                    }
                    if (blnUpdateRelatedFileFlag)
                    {
                        lstActionsProcessed.Add("sUpdatingRelatedFileSuccess");
                    }
                    if (blnAttachRelatedFileSuccessFlag)
                    {
                        lstActionsProcessed.Add("sAttachingRelatedFileSuccess");
                    }
                    ManageLog(oDsInput, oDsOld, lstActionsProcessed);
                    sActions = moBaton.AuditChange;
                    // The entries in moBaton.AuditChange after ManageLog are joined with spaces,
                    // and one trailing semicolon is removed. For example, "Name changed;" and
                    // "Code changed;" become "Name changed; Code changed". Nothing is logged when
                    // the text is empty.
                    sCnt = string.Join(" ", sActions);
                    if (sCnt.EndsWith(";"))
                    {
                        sCnt = sCnt.Remove(sCnt.Length - 1, 1);
                    }
                    if (sCnt.Length > 0)
                    {
                        // It answers Error on a failure and Success once done (CWorkBreakdownStructure.LogOperation).
                        if (LogOperation(CEnumerator.LogOperations.TaskStatusUpdated, CEnumerator.Objects.Task, iTaskId, iOldRevNbr, sCnt) == CEnumerator.ReturnCode.Failure)
                        {
                            // A Failure from LogOperation clears blnAuditFlag, which lowers the
                            // result to OKWarning; the committed changes stay.
                            blnAuditFlag = false;
                        }
                    }
                    // Clearing AuditChange keeps the related-item removal log from repeating the
                    // entries already written.
                    moBaton.AuditChange.Clear();
                    // Related-item removal gets its own ManageLog pass, with only
                    // sRemovingRelatedItemsSuccess as the key. The flag is true even when nothing
                    // was removed.
                    if (blnRemoveRelatedItemFlag)
                    {
                        lstActionsProcessed = new List<string>();
                        sCnt = string.Empty;
                        lstActionsProcessed.Add("sRemovingRelatedItemsSuccess");
                        ManageLog(oDsInput, oDsOld, lstActionsProcessed);

                        sActions = moBaton.AuditChange;
                        sCnt = string.Join(" ", sActions);
                        if (sCnt.EndsWith(";"))
                        {
                            sCnt = sCnt.Remove(sCnt.Length - 1, 1);
                        }

                        if (sCnt.Length > 0)
                        {
                            // LOG_OPERATION_TYPE on the first removal row picks the log kind. A
                            // value equal to TaskOutputLinksChanged is logged as that. Anything
                            // else, including -1 when the column or rows are absent, is logged as
                            // TaskInputLinksChanged.
                            int OperationType = -1;
                            if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_REMOVE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Columns.Contains("LOG_OPERATION_TYPE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Count > 0)
                                int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[0]["LOG_OPERATION_TYPE"].ToString(), out OperationType);
                            if (OperationType == (int)CEnumerator.LogOperations.TaskOutputLinksChanged)
                            {
                                if (LogOperation(CEnumerator.LogOperations.TaskOutputLinksChanged, CEnumerator.Objects.Task, iTaskId, iOldRevNbr, sCnt) == CEnumerator.ReturnCode.Failure)
                                {
                                    blnAuditFlag = false;
                                }
                            }
                            else
                            {
                                if (LogOperation(CEnumerator.LogOperations.TaskInputLinksChanged, CEnumerator.Objects.Task, iTaskId, iOldRevNbr, sCnt) == CEnumerator.ReturnCode.Failure)
                                {
                                    blnAuditFlag = false;
                                }
                            }
                        }
                    }
                    // Cleared again so that no entries from this call remain in the shared
                    // moBaton.AuditChange.
                    moBaton.AuditChange.Clear();
                    // Related-item and rule changes, and any supplied date or percentage, add to
                    // the earlier RunEVM triggers.
                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_CREATE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count > 0)
                    {
                        blnRecalculateProjectSchedule = true;
                    }
                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_REMOVE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Count > 0)
                    {
                        blnRecalculateProjectSchedule = true;
                    }
                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_UPDATE") && oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows.Count > 0)
                    {
                        blnRecalculateProjectSchedule = true;
                    }
                    if (oDsInput.Tables.Contains("INPUT_RULE_CREATE") && oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                    {
                        blnRecalculateProjectSchedule = true;
                    }
                    if (oDsInput.Tables.Contains("INPUT_RULE_UPDATE") && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0)
                    {
                        blnRecalculateProjectSchedule = true;
                    }
                    if (oDsInput.Tables.Contains("INPUT_RULE_SET_REMOVE") && oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count > 0)
                    {
                        blnRecalculateProjectSchedule = true;
                    }
                    if (oDsInput.Tables.Contains("INPUT_RULE_REMOVE") && oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count > 0)
                    {
                        blnRecalculateProjectSchedule = true;
                    }
                    if (oDsInput.Tables.Contains("INPUT_TASK_DETAILS") && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count > 0)
                    {
                        if (oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_START_DATE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["INTR_FINISH_DATE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_START_DATE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_START_DATE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["ACT_FINISH_DATE"] != DBNull.Value || oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["PERCENT_COMPLETED"] != DBNull.Value)
                        {
                            blnRecalculateProjectSchedule = true;
                        }
                    }

                    // Each flag leads to one ScheduledProcessRequest call for this task: RunEVM
                    // for recalculation and RepairCriticalPath for repair. Their results are not
                    // checked.
                    if (blnRecalculateProjectSchedule)
                    {
                        CU.ScheduledProcessRequest(iTaskId, CEnumerator.Objects.Task, (int)CEnumerator.ScheduleRequestType.RunEVM, 0);
                    }
                    if (blnRepairCriticalPath)
                    {
                        CU.ScheduledProcessRequest(iTaskId, CEnumerator.Objects.Task, (int)CEnumerator.ScheduleRequestType.RepairCriticalPath, 0);
                    }

                    CUtility Utilities = new CUtility(ref moBaton);
                    // The checklist gets the baton returned by CopyBaton rather than moBaton
                    // itself.
                    CBaton CheckListBaton = Utilities.CopyBaton(moBaton);
                    oChecklist = new CChecklist(ref CheckListBaton);
                    // Started with Task.Factory.StartNew and not awaited, so this method returns
                    // without waiting, and an exception inside the work does not reach the catch
                    // block here. The lambda captures the variables iTaskId and oChecklist, not
                    // their values.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        oChecklist.ProcessCheckList(iTaskId, (int)CEnumerator.Objects.WBS_TASK, true);
                    });


                    // This is the all-failed case: every listed step failed, the audit write
                    // included, so the combined error text ends in Exception. Detach and update
                    // correspondence, rule creation and file attachment are not in this list. Rule
                    // creation and file attachment are handled by the next two branches.
                    if (!blnRemoveWFFlag && !blnWFAssignedFlag && !blnRemoveResourceFlag && !blnUpdateResourceFlag && !blnAddResourceFlag && !blnRemoveRelatedItemFlag && !blnUpdateRelatedItemFlag && !blnAttachRelatedItemFlag && !blnAttachCorrespondenceFlag && !blnRemoveTaskRuleFlag && !blnUpdateTaskRuleFlag && !blnRemoveTaskLinkingFlag && !blnTaskLinkingFlag && !blnAuditFlag && !blnRemoveRelatedFileFlag && !blnUpdateRelatedFileFlag)
                    {
                        lstMsgParams = new List<string>();
                        lstMsgParams.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 508).ToString() + String.Join("\r\n", sAllErrors));
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 124, lstMsgParams));
                        eRetCode = CEnumerator.ReturnCode.Exception;
                    }
                    else if (!blnCreateTaskRuleFlag)
                    {
                        // A rule-creation failure from CreateTaskRule or CreateTaskRuleSet
                        // outranks the other partial failures. It ends in Exception with message
                        // 659, though the core update stays committed.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 659));
                        eRetCode = CEnumerator.ReturnCode.Exception;
                    }
                    else if (!blnAttachRelatedFileSuccessFlag)
                    {
                        // A failed related-file attachment ends in Exception with message 660. An
                        // attachment skipped because of a rule failure was already caught by the
                        // branch above.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 660));
                        eRetCode = CEnumerator.ReturnCode.Exception;
                    }
                    else if (blnRemoveWFFlag && blnWFAssignedFlag && blnRemoveResourceFlag && blnUpdateResourceFlag && blnAddResourceFlag && blnRemoveRelatedItemFlag && blnUpdateRelatedItemFlag && blnAttachRelatedItemFlag && blnAttachCorrespondenceFlag && blnDetachCorrespondenceFlag && blnUpdateCorrespondenceFlag && blnRemoveTaskRuleFlag && blnCreateTaskRuleFlag && blnUpdateTaskRuleFlag && blnRemoveTaskLinkingFlag && blnTaskLinkingFlag && blnAuditFlag && blnRemoveRelatedFileFlag && blnUpdateRelatedFileFlag && blnAttachRelatedFileSuccessFlag)
                    {
                        // The result is a plain OK only when all twenty step flags are true.
                        eRetCode = CEnumerator.ReturnCode.OK;
                    }
                    else
                    {
                        // For a partial failure, a single error is passed to message 124 as it is.
                        // Several errors are prefixed with message 508 and joined by a comma and a
                        // line break. When the failures added no text, as with a failed resource
                        // update, no message is added, yet the result is still OKWarning.
                        lstMsgParams = new List<string>();
                        if (sAllErrors != null && sAllErrors.Count > 0)
                        {
                            if (sAllErrors.Count == 1)
                            {
                                lstMsgParams.Add(sAllErrors[0]);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 124, lstMsgParams));
                            }
                            else
                            {
                                lstMsgParams.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 508).ToString() + String.Join(", \r\n", sAllErrors));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 124, lstMsgParams));
                            }
                        }
                        eRetCode = CEnumerator.ReturnCode.OKWarning;
                    }
                }
                else
                {
                    // A core update that did not end in OK skips every sub-operation and only adds
                    // message 509.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 509));
                }
            }
            catch (Exception ex)
            {
                // An exception is reported through WBS message 1 with its text. If eRetCode was
                // already OK, the result becomes OKWarning; otherwise it stays as it was, and the
                // finally block rolls back any open transaction.
                lstMsgParams = new List<string>();
                lstMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lstMsgParams));
                if (eRetCode == CEnumerator.ReturnCode.OK)
                {
                    eRetCode = CEnumerator.ReturnCode.OKWarning;
                }
            }
            finally
            {
                // Closes any transaction still open after an early return or an exception: commit
                // when eRetCode is OK, otherwise roll back. A return inside the try block has
                // already fixed its value before this runs. A failed commit or rollback here
                // therefore changes the result only on paths that reach the return at the end.
                if (eRetCode == CEnumerator.ReturnCode.OK)
                {
                    if (eRetSubCode == CEnumerator.ReturnCode.OK)
                    {
                        eRetSubCode = CEnumerator.ReturnCode.Void;
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : Update Task" + "\t" + " Transaction Commit Failed");
                            eRetCode = CEnumerator.ReturnCode.Exception;
                        }
                    }
                }
                else
                {
                    // Rollback also covers OKWarning. After the first commit, only the transaction
                    // from the WF_TEAM_ID clearing or from the rule step can still be open at this
                    // point.
                    if (eRetSubCode == CEnumerator.ReturnCode.OK)
                    {
                        eRetSubCode = CEnumerator.ReturnCode.Void;
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : Update Task" + "\t" + " Transaction Rollback Failed");
                            eRetCode = CEnumerator.ReturnCode.Exception;
                        }
                    }
                }
                // Ends the diagnosis begun at the top; it runs on every exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ETAsyncDotNetDiagnostics);
                // References to this call's helpers and datasets are cleared here. oChecklist is
                // not among them, which matters because the background lambda reads that captured
                // variable after this method may have returned.
                sAllErrors = null;
                oDsTemplProp = null;
                oCP = null;
                oDsCP = null;
                oDoc = null;
                dr = null;
                oUpdateCP = null;
                oDiagnostics = null;
                oDB = null;
                oDs = null;
                oDsWFInput = null;
                oTools = null;
                oWF = null;
                lstCheckListJiraRequest = null;
                lstParams = null;
                lstMsgParams = null;
                oNumGen = null;
                oDsFilter = null;
                oDsCompleteTask = null;
                oDsData = null;
                oDsUpdatedBy = null;
                oDsDocs = null;
                lstActionsProcessed = null;
                oSQLs = null;
                sSql = null;
            }
            // Reached after a normal fall-through or after the catch block; it returns eRetCode as
            // the finally block may have changed it.
            return eRetCode;
        }
    }
}
