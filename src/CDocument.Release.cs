/*
 * Releases a document and its dependent children as one unit of work. First come input checks,
 * workflow validation, a custom property check and follow-up handling. Then a database transaction
 * opens: it completes the tasks linked to each document row, runs the queued status,
 * correspondence and sender updates, sends internal correspondence, advances the workflow run, and
 * commits. External mail, PDF requests, operation logging and origin access run after the commit.
 * The finally block uses sqlExecuteCode, which marks an open transaction, to roll back on failure.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using FromBaton = Wrench_Shared.CBaton;
using FromDiagnosis = Wrench_Shared.CEnumerator;
using DBManager = Wrench_Shared.CEnumerator.DBManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Radar;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Releases the document in INPUT_MAIN row 0 (IDOC_ID, PROCESS_ID, REMARKS,
        /// SEND_CORRESPONDENCE, CORRESPONDENCE_ACCESS_KEY_TYPE, CORRESPONDENCE_ACCESS_KEY) together
        /// with its dependent children. Its checks run before the transaction starts, so
        /// an early return there leaves nothing to roll back. bSkipTransNeededForApproval is only
        /// passed on to ValidateRelease.
        /// </summary>
        public FromDiagnosis.ReturnCode Release(DataSet oDsInput, ref DataTable oDtErrors, bool bSkipTransNeededForApproval = false)
        {
            // Entry here is paired with the Exit call in the finally block, so every return path,
            // early or not, records both.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CWorkBreakdownStructure oWorkBreakdownStructure = null;
            CTools oTools = null;
            CWorkflow oWorkflow = null;

            // The result starts as Failure and is set to Success only as the last step of the try
            // block, so each early return and any caught exception report failure.
            FromDiagnosis.ReturnCode retFunc = FromDiagnosis.ReturnCode.Failure;

            DataSet dsManageTask = null;
            DataSet dsSQLPArms = null;
            DataSet dsWFParms = null;
            DataSet dsWFData = null;
            DataSet dsChildsToUpdateBasedOnLevelNo = null;
            DataSet dsCorr = null;
            DataSet dsParent = null;
            DataSet dsCorrespondenceFollowUp = null;
            DataSet dsQuery = null;
            DataTable dtChildsToUpdateBasedOnLevelNo = null;

            List<string> oParam = null;
            List<string> sCaptions = null;
            List<string> lstFilter = null;
            List<string> sXrefs = null;

            DataRow drTask = null;

            DataSet dsTemp = new DataSet();
            DataRow drPDF = null;

            string sSQL = string.Empty;

            // These start at -1, but int.TryParse writes 0 into its out argument when parsing
            // fails, so an unparsable column ends up as 0, not -1.
            int iProcessId = -1;
            int iRunId = -1;
            int iRoutingId = -1;
            int iRoutingSubId = -1;
            int iDocId = -1;
            int iLogDocId = -1;
            int iIntRevNo = -1;
            int iVerNo = -1;
            int iSendCorrespondence = -1;
            int iCorrespondenceAccessKeyType = -1;
            int iPDFRequired = -1;
            int iFileID = -1;

            // A default DateTime equals DateTime.MinValue, which later stands for "no follow-up
            // date"; DateTime.TryParse also writes MinValue on failure.
            DateTime dFollowupDueDate =new DateTime();
            int iCorrMode = -1;
            int iParentCorrId = -1;

            DataSet dsDocRevFileAll = null;
            string sCorrespondenceAccessKey = string.Empty;
            DataSet dsOut = null;
            // Filled from CONFIG_DOC.CLEAR_FOLLOW_UP_ON_REPLY; only the value 1 turns on closing
            // the parent correspondence's follow-up.
            byte clearFollowUp = 0;

            // Becomes Success only when DBBEGIN succeeds and is reset to Failure right before any
            // commit or rollback, so the finally block can tell whether a transaction is still
            // open.
            FromDiagnosis.ReturnCode sqlExecuteCode = FromDiagnosis.ReturnCode.Failure;
            try
            {
                oDiagnostic.WrenchDiagnosis(FromDiagnosis.DiagnosisTrigger.Entry);
                // Rejects a null dataset, a missing or empty INPUT_MAIN, and an IDOC_ID that is
                // not a positive integer; for example "abc" or "0" both fail, and no transaction
                // has been started yet.
                if (oDsInput == null || oDsInput.Tables.Count < 1
                    || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocId)
                    || iDocId < 1)
                {
                    moBaton.Messages.Add(
                          CMsgManager.GetMessage(FromDiagnosis.Modules.Document, 2, null, 1));
                    return retFunc;
                }

                // Any failure reported by ValidateRelease stops the release before any database
                // change or workflow lookup.
                if (ValidateRelease(oDsInput, ref oDtErrors, bSkipTransNeededForApproval) != FromDiagnosis.ReturnCode.Success)
                    return retFunc;

                // Each helper is built on the same moBaton by reference, so the messages they add
                // reach the caller through the shared baton.
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);
                // A missing or non-numeric PROCESS_ID leaves iProcessId at 0, and that value is
                // passed on to the workflow row below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                oWorkflow = new CWorkflow(ref moBaton);

                dsParent = new DataSet();
                // Matches WF_RUN rows for this document, its workflow object type code and STATUS
                // 0; only when at least one exists must the release also advance a workflow run.
                CSQLManager.MakeParm(ref dsParent, "OBJECT_ID", DBManager.DataTypes.Integer, iDocId.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsParent, "OBJECT_TYPE", DBManager.DataTypes.String, CSQLManager.GetObjectTypeCode(FromDiagnosis.Objects.Document, FromDiagnosis.Modules.Workflow),
                    DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsParent, "STATUS", DBManager.DataTypes.Integer, 0.ToString(), DBManager.DBOperators.Equal);
                if (oDBManager.GetRowCount("WF_RUN", "WF_TEAM_ID", dsParent) > 0)
                {
                    sCaptions = new List<string>();
                    // The order matters: document id, object type code and login name fill the
                    // parameters of workflow query 54, whose output is cut down to the three
                    // routing columns.
                    sCaptions.Add(iDocId.ToString());
                    sCaptions.Add(CSQLManager.GetObjectTypeCode(FromDiagnosis.Objects.Document, FromDiagnosis.Modules.Workflow));
                    sCaptions.Add(moBaton.msLoginName);
                    //find Run, Routing,Sub routing for the document on my tasks with status new
                    List<SQL> sqlPakcage = new List<SQL>();
                    sqlPakcage.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(FromDiagnosis.Modules.Workflow, 54), "RUN_ID, ROUTING_ID, ROUTING_SUB_ID"), Parameter = sCaptions });
                    dsWFData = oDBManager.GetData(sqlPakcage);

                    if (dsWFData != null && dsWFData.Tables.Count > 0 && dsWFData.Tables[0].Rows.Count > 0)
                    {
                        // Only the first returned row is used; any further matching rows are
                        // ignored.
                        int.TryParse(dsWFData.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                        int.TryParse(dsWFData.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                        int.TryParse(dsWFData.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);

                        //prepare input for workflow operations
                        dsWFParms = new DataSet();
                        // A failure here returns without adding a message in this method.
                        if (oWorkflow.GetInputSchema(FromDiagnosis.Workflow.Operations.ProcessRun, ref dsWFParms) == FromDiagnosis.ReturnCode.Failure)
                        {
                            return retFunc;
                        }
                        DataRow drSQLParms = dsWFParms.Tables["INPUT_MAIN"].NewRow();
                        drSQLParms["PROCESS_ID"] = iProcessId;
                        drSQLParms["RUN_ID"] = iRunId;
                        drSQLParms["ROUTING_ID"] = iRoutingId;
                        drSQLParms["ROUTING_SUB_ID"] = iRoutingSubId;
                        // An empty REMARKS value is replaced by Document message 452, so the
                        // routing comment is never blank.
                        drSQLParms["ROUTING_COMMENTS"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString().Length > 0 ? oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString() : (string)CMsgManager.GetMessage(FromDiagnosis.Modules.Document, 452);
                        dsWFParms.Tables["INPUT_MAIN"].Rows.Add(drSQLParms);

                        // The column is added only when the schema lacks it, then set to 1 on the
                        // single row just added.
                        if (!dsWFParms.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST"))
                        {
                            dsWFParms.Tables["INPUT_MAIN"].Columns.Add("AUTO_CLOSE_CHECKLIST", typeof(int));
                        }

                        dsWFParms.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"] = 1;

                        // Validation runs now, before the transaction, while the ProcessRun itself
                        // runs later inside it using the same dsWFParms.
                        FromDiagnosis.ReturnCode validateResult = oWorkflow.ValidateWFOperations(FromDiagnosis.Workflow.Operations.ProcessRun, ref dsWFParms);
                        // PROCESS_DETAILS is merged into the caller's error table whether
                        // validation passed or failed; because oDtErrors is passed by ref, a null
                        // table is created first so the caller receives it.
                        if (dsWFParms.Tables.Contains("PROCESS_DETAILS"))
                        {
                            if (oDtErrors == null)
                            {
                                oDtErrors = new DataTable();
                            }
                            oDtErrors.Merge(dsWFParms.Tables["PROCESS_DETAILS"]);
                        }

                        if (validateResult == FromDiagnosis.ReturnCode.Failure)
                        {
                            return retFunc;
                        }
                    }
                    else
                    {
                        // A workflow run exists, but the routing query returned no row for this
                        // document and login, so the release cannot continue.
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(FromDiagnosis.Modules.Document, 129));
                        return retFunc;
                    }

                }

                //get details of files that are checked-out
                sCaptions = new List<string>();
                sCaptions.Add(iDocId.ToString());

                // Document query 1 returns the file rows for this document; these rows drive the
                // task, status, PDF and logging loops later on.
                dsDocRevFileAll = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(FromDiagnosis.Modules.Document, 1, sCaptions), "INT_REV_NO,VERSION_NO,IDOC_ID,FILE_TYPE,FILE_ID"));

                // No file row at all means there is nothing to release, so the method fails with
                // Shared message 26.
                if (dsDocRevFileAll == null || dsDocRevFileAll.Tables.Count < 1 || dsDocRevFileAll.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(FromDiagnosis.Modules.Shared, 26));
                    return retFunc;
                }

                // Only the first file row's internal revision is used for the mandatory custom
                // property check.
                int.TryParse(dsDocRevFileAll.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                CCustomProperties objCProf = new CCustomProperties(ref moBaton);
                if (objCProf.CheckMandatoryCustomProperties(iDocId, iIntRevNo, FromDiagnosis.Objects.Document) != FromDiagnosis.ReturnCode.Success)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(FromDiagnosis.Modules.CustomProperty, 76));
                    return retFunc;
                }

                //add dependent child docs for checkedout check
                if (NeedConsiderDependedChilds(iDocId))
                {
                    // Fills dsCorr with the document's external references; a failure stops the
                    // release before the transaction.
                    if (GetExternalRefDetails(iDocId, ref dsCorr) != FromDiagnosis.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(FromDiagnosis.Modules.Document, 78));
                        return retFunc;
                    }
                    if (dsCorr != null && dsCorr.Tables.Count > 0 && dsCorr.Tables[0].Rows.Count > 0)
                    {
                        dtChildsToUpdateBasedOnLevelNo = new DataTable();
                        // The clone gives an empty table with the same columns, so only rows
                        // flagged IS_DEPENDENT = 1 are copied in; other references are dropped.
                        dtChildsToUpdateBasedOnLevelNo = dsCorr.Tables[0].Clone();
                        dsCorr.Tables[0].Select("IS_DEPENDENT = 1").CopyToDataTable(dtChildsToUpdateBasedOnLevelNo, LoadOption.OverwriteChanges);
                        if (dtChildsToUpdateBasedOnLevelNo != null && dtChildsToUpdateBasedOnLevelNo.Rows.Count > 0)
                        {
                            // Merging the dependent rows into the file table makes every later
                            // loop complete tasks for them, release them, request PDFs and log
                            // them exactly like the main document.
                            dsDocRevFileAll.Tables[0].Merge(dtChildsToUpdateBasedOnLevelNo);
                        }
                    }
                }
                sSQL = string.Empty;
                lstFilter = new List<string>();
                sXrefs = new List<string>();
                //only mail related correspondences needs to  be checked in
                sCaptions = new List<string>();
                sCaptions.Add(iDocId.ToString());
                dsCorr = new DataSet();
                // The same document query is reused, this time reading only COMMENTS and
                // FOLLOWUP_DUE_DATE.
                dsCorr = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(FromDiagnosis.Modules.Document, 1, sCaptions), "COMMENTS,FOLLOWUP_DUE_DATE"));
                if (dsCorr != null && dsCorr.Tables.Count > 0 && dsCorr.Tables[0].Rows.Count > 0)
                {
                    // A follow-up row is written when either value is present; if
                    // FOLLOWUP_DUE_DATE is null, dFollowupDueDate stays at MinValue and that value
                    // is sent as text.
                    if (dsCorr.Tables[0].Rows[0]["COMMENTS"] != DBNull.Value || dsCorr.Tables[0].Rows[0]["FOLLOWUP_DUE_DATE"] != DBNull.Value)
                    {
                        // sCorrespondenceAccessKey holds COMMENTS only for this follow-up row; it
                        // is overwritten with the input's access key before correspondence is
                        // sent.
                        sCorrespondenceAccessKey = dsCorr.Tables[0].Rows[0]["COMMENTS"].ToString();
                        DateTime.TryParse(dsCorr.Tables[0].Rows[0]["FOLLOWUP_DUE_DATE"].ToString(), out dFollowupDueDate);
                        dsCorrespondenceFollowUp = new DataSet();
                        dsCorrespondenceFollowUp = GetSchemaManageCorrespondenceFollowUp();
                        DataRow drCorrespondenceFollowUp = null;
                        drCorrespondenceFollowUp = dsCorrespondenceFollowUp.Tables["INPUT_MAIN"].NewRow();
                        drCorrespondenceFollowUp["PROCESS_ID"] = 1;
                        drCorrespondenceFollowUp["IDOC_ID"] = iDocId;
                        drCorrespondenceFollowUp["FOLLOWUP_STATUS"] = ((int)FromDiagnosis.FollowUpStatus.CheckedIn).ToString();
                        drCorrespondenceFollowUp["FOLLOWUP_DUE_DATE"] = dFollowupDueDate.ToString();
                        drCorrespondenceFollowUp["COMMENTS"] = sCorrespondenceAccessKey;
                        dsCorrespondenceFollowUp.Tables["INPUT_MAIN"].Rows.Add(drCorrespondenceFollowUp);
                        dsCorrespondenceFollowUp.Tables["INPUT_MAIN"].AcceptChanges();
                        // The follow-up is marked CheckedIn through ManageCorrespondenceFollowUp
                        // before the transaction is begun.
                        if (ManageCorrespondenceFollowUp(ref dsCorrespondenceFollowUp, true) == FromDiagnosis.ReturnCode.Failure)
                        {
                            return retFunc;
                        }
                    }
                }


                // Get config of Define Follow Up Due Date only for Communication Sent
                oDBManager.GetFieldValue("CONFIG_DOC", "CLEAR_FOLLOW_UP_ON_REPLY", ref clearFollowUp, null);
                if (clearFollowUp == 1)
                {
                    // Follow up date only for communication sent
                    dsCorr = new DataSet();
                    sCaptions = new List<string>();
                    sCaptions.Add(iDocId.ToString());
                    // Document query 275 supplies CORR_MODE, FOLLOWUP_DUE_DATE and PARENT_CORR_ID
                    // for this document.
                    dsCorr = oDBManager.GetData(CSQLManager.GetSQL(FromDiagnosis.Modules.Document, 275, sCaptions));

                    if (dsCorr != null && dsCorr.Tables.Count > 0 && dsCorr.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsCorr.Tables[0].Rows[0]["CORR_MODE"].ToString(), out iCorrMode);
                        DateTime.TryParse(dsCorr.Tables[0].Rows[0]["FOLLOWUP_DUE_DATE"].ToString(), out dFollowupDueDate);
                        int.TryParse(dsCorr.Tables[0].Rows[0]["PARENT_CORR_ID"].ToString(), out iParentCorrId);
                        // The parent's follow-up is closed only when CORR_MODE is 2 and a due date
                        // was parsed; for example, CORR_MODE 1, or a null date that leaves
                        // MinValue, queues nothing.
                        if (iCorrMode == 2 && dFollowupDueDate != DateTime.MinValue)
                        {
                            dsQuery = new DataSet();
                            CSQLManager.MakeParm(ref dsQuery, "FOLLOWUP_STATUS", DBManager.DataTypes.Integer, ((int)FromDiagnosis.FollowUpStatus.Closed).ToString(), DBManager.DBOperators.Equal);
                            // The SET clause marks the follow-up Closed and stamps its due date
                            // with the current full date.
                            CSQLManager.MakeParm(ref dsQuery, "FOLLOWUP_DUE_DATE", DBManager.DataTypes.DateTime, oTools.GetDate(FromDiagnosis.TimeAccuracy.FullDate, false), DBManager.DBOperators.Equal);
                            sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsQuery);

                            //Get the Xrefs
                            sXrefs = new List<string>();
                            sXrefs.Add(sSQL);
                            sXrefs.Add(iParentCorrId.ToString());
                            // Query 1040 targets the parent correspondence by id. It is only added
                            // to lstFilter here and runs first in the batch executed inside the
                            // transaction.
                            lstFilter.Add(CSQLManager.GetSQL(FromDiagnosis.Modules.Document, 1040, sXrefs));
                        }
                    }
                }

                //Begin Transaction
                sqlExecuteCode = oDBManager.DBTransaction(DBManager.DBTransactionCode.DBBEGIN);
                // If the transaction cannot begin, the flag stays Failure, so the finally block
                // does not roll back.
                if (sqlExecuteCode == FromDiagnosis.ReturnCode.Failure)
                {
                    return FromDiagnosis.ReturnCode.Failure;
                }
                // Each row is the main document or a merged dependent child. The status,
                // correspondence and MAIL_FROM statements are only queued in lstFilter here and
                // run together after the loop. Task completion through ManageTask runs
                // immediately, inside the transaction, so a later failure rolls it back too.
                for (int j = 0; j < dsDocRevFileAll.Tables[0].Rows.Count; j++)
                {
                    dsChildsToUpdateBasedOnLevelNo = null;
                    dsChildsToUpdateBasedOnLevelNo = new DataSet();

                    //Update Workflow Task as Completed
                    sCaptions = new List<string>();
                    sCaptions.Add(dsDocRevFileAll.Tables[0].Rows[j]["IDOC_ID"].ToString());
                    // Query 19 returns the tasks for the current row's document; a null result or
                    // one with no tables fails the release, while zero rows just skips task
                    // completion for that row.
                    dsChildsToUpdateBasedOnLevelNo = oDBManager.GetData(CSQLManager.GetSQL(FromDiagnosis.Modules.Document, 19, sCaptions));
                    if (dsChildsToUpdateBasedOnLevelNo == null || dsChildsToUpdateBasedOnLevelNo.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(
                          CMsgManager.GetMessage(FromDiagnosis.Modules.Shared, 26));
                        return retFunc;
                    }
                    for (int l = 0; l < dsChildsToUpdateBasedOnLevelNo.Tables[0].Rows.Count; l++)
                    {
                        // A fresh input schema is requested for each task, so each ManageTask call
                        // completes a single task.
                        if (oWorkBreakdownStructure.GetInputSchemaManageTask(FromDiagnosis.Task.Operations.Complete, ref dsManageTask) != FromDiagnosis.ReturnCode.Success)
                            return retFunc;

                        if (!dsManageTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        {
                            dsManageTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        }

                        drTask = dsManageTask.Tables["INPUT_MAIN"].NewRow();
                        // The same PROCESS_ID value ties the INPUT_MAIN row to its
                        // INPUT_TASK_RELATED_ITEMS_UPDATE row, for example 1 for the first task
                        // and 2 for the second.
                        drTask["PROCESS_ID"] = (l + 1);
                        drTask["TASK_ID"] = dsChildsToUpdateBasedOnLevelNo.Tables[0].Rows[l]["TASK_ID"];
                        // SKIP_EDIT_SECURITY is added to the schema when missing and set to 1 for
                        // every completed task.
                        drTask["SKIP_EDIT_SECURITY"] = 1;
                        dsManageTask.Tables["INPUT_MAIN"].Rows.Add(drTask);
                        dsManageTask.AcceptChanges();

                        drTask = dsManageTask.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].NewRow();
                        drTask["PROCESS_ID"] = (l + 1);
                        // The related item is reported at 100 percent progress for the current
                        // row's document, which may be a dependent child rather than the main
                        // document.
                        drTask["PERCENTAGE_PROGRESS"] = 100;
                        drTask["OBJECT_ID"] = dsDocRevFileAll.Tables[0].Rows[j]["IDOC_ID"];
                        drTask["OBJECT_TYPE"] = (int)FromDiagnosis.Objects.Document;
                        dsManageTask.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows.Add(drTask);
                        dsManageTask.AcceptChanges();

                        if (oWorkBreakdownStructure.ManageTask(ref dsManageTask, FromDiagnosis.Task.Operations.Complete) != FromDiagnosis.ReturnCode.Success)
                        {
                            return retFunc;
                        }

                        // Merge Checklist data to Main DataSet
                        if (dsManageTask.Tables.Contains("CHECKLIST_THREAD_DATA") && dsManageTask.Tables["CHECKLIST_THREAD_DATA"].Rows.Count > 0)
                        {
                            // Checklist data returned by ManageTask is collected in the caller's
                            // own input dataset, creating that table's schema the first time it is
                            // needed, so the caller can read it after the call.
                            if (!oDsInput.Tables.Contains("CHECKLIST_THREAD_DATA"))
                            {
                                CChecklist objCheckList = new CChecklist(ref moBaton);
                                objCheckList.GetSchemaChecklistThreadData(ref oDsInput);
                            }
                            oDsInput.Tables["CHECKLIST_THREAD_DATA"].Merge(dsManageTask.Tables["CHECKLIST_THREAD_DATA"]);
                        }
                    }
                    sSQL = string.Empty;
                    // Clearing the parameter dataset keeps parameters from the previous statement
                    // out of this SET clause.
                    dsSQLPArms = null;
                    // Status Released, 100 percent completion, and approver name and time are set
                    // together by query 1001 for this row's document.
                    CSQLManager.MakeParm(ref dsSQLPArms, "DOC_STATUS", DBManager.DataTypes.Integer, ((int)FromDiagnosis.DocumentStatus.Released).ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsSQLPArms, "PERCENTAGE_COMPLETED_DOC", DBManager.DataTypes.Integer, "100", DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsSQLPArms, "APPROVED_BY", DBManager.DataTypes.String, moBaton.msLoginName, DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsSQLPArms, "APPROVED_ON", DBManager.DataTypes.DateTime, oTools.GetDate(FromDiagnosis.TimeAccuracy.FullDate, true), DBManager.DBOperators.Equal);
                    oParam = new List<string>();
                    sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsSQLPArms);
                    oParam.Add(sSQL.ToString());
                    oParam.Add(dsDocRevFileAll.Tables[0].Rows[j]["IDOC_ID"].ToString());
                    // With a main document and two dependent children, the loop queues nine
                    // statements, three per row, plus the parent follow-up statement if one was
                    // added.
                    lstFilter.Add(CSQLManager.GetSQL(FromDiagnosis.Modules.Document, 1001, oParam));

                    //update the Correspondence status to complete
                    sSQL = string.Empty;
                    dsSQLPArms = null;
                    // Query 1026 marks this row's document's internal-source correspondence as
                    // Completed.
                    CSQLManager.MakeParm(ref dsSQLPArms, "CORR_STATUS", DBManager.DataTypes.Integer, ((int)FromDiagnosis.CorrespondenceStatus.Completed).ToString(), DBManager.DBOperators.Equal);
                    sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsSQLPArms);
                    oParam = new List<string>();
                    oParam.Add(sSQL.ToString());
                    oParam.Add(dsDocRevFileAll.Tables[0].Rows[j]["IDOC_ID"].ToString());
                    oParam.Add(((int)FromDiagnosis.CorrespondenceSource.Internal).ToString());
                    lstFilter.Add(CSQLManager.GetSQL(FromDiagnosis.Modules.Document, 1026, oParam));

                    //update MAIL_FROM with the login name
                    sSQL = string.Empty;
                    dsSQLPArms = null;
                    // Query 1032 writes the upper-cased login name as MAIL_FROM on internal-source
                    // correspondence for this row's document.
                    CSQLManager.MakeParm(ref dsSQLPArms, "MAIL_FROM", DBManager.DataTypes.String, moBaton.msLoginName.ToUpper(), DBManager.DBOperators.Equal);
                    sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsSQLPArms);
                    oParam = new List<string>();
                    oParam.Add(sSQL.ToString());
                    oParam.Add(dsDocRevFileAll.Tables[0].Rows[j]["IDOC_ID"].ToString());
                    oParam.Add(((int)FromDiagnosis.CorrespondenceSource.Internal).ToString());
                    lstFilter.Add(CSQLManager.GetSQL(FromDiagnosis.Modules.Document, 1032, oParam));

                }
                //Release Document
                //Update Document Status/Dependant Child Status to Released
                if (lstFilter.Count > 0)
                {
                    // All queued statements run in one call inside the open transaction; a failure
                    // here adds Shared message 26 and leaves the rollback to the finally block.
                    if (oDBManager.ExecuteSQL(lstFilter) != FromDiagnosis.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(
                               CMsgManager.GetMessage(FromDiagnosis.Modules.Shared, 26));
                        return retFunc;
                    }
                }

                #region Internal Correspondence
                // A missing or non-numeric SEND_CORRESPONDENCE parses to 0, which skips both
                // internal and external correspondence.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEND_CORRESPONDENCE"].ToString(), out iSendCorrespondence);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CORRESPONDENCE_ACCESS_KEY_TYPE"].ToString(), out iCorrespondenceAccessKeyType);
                sCorrespondenceAccessKey = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CORRESPONDENCE_ACCESS_KEY"].ToString();

                if(iSendCorrespondence > 0)
                {
                    // Internal mail is sent inside the transaction and fills dsOut, which the
                    // external mail step uses only after the commit.
                    if (SendCorrespondenceInternalMail(iDocId, sCorrespondenceAccessKey, iCorrespondenceAccessKeyType, ref dsOut) == FromDiagnosis.ReturnCode.Failure)
                    {
                        return retFunc;
                    }
                }

                #endregion
                // dsWFParms is non-null only when a workflow run was found and validated earlier;
                // otherwise no workflow step runs.
                if (dsWFParms != null && dsWFParms.Tables.Count > 0 && dsWFParms.Tables[0].Rows.Count > 0)
                {
                    for (int k = 0; k < dsWFParms.Tables[0].Rows.Count; k++)
                    {
                        // Every INPUT_MAIN row is flagged NEED_RELEASED_OBJECT = 1 just before the
                        // ProcessRun operation runs in the transaction.
                        dsWFParms.Tables["INPUT_MAIN"].Rows[k]["NEED_RELEASED_OBJECT"] = 1;
                    }
                    dsWFParms.AcceptChanges();
                    //call workflow operations
                    if (oWorkflow.WFOperations(FromDiagnosis.Workflow.Operations.ProcessRun, ref dsWFParms) == FromDiagnosis.ReturnCode.Failure)
                    {
                        return retFunc;
                    }
                }

                //End Transaction
                if (sqlExecuteCode == FromDiagnosis.ReturnCode.Success)
                {
                    // The flag is reset before committing, so the finally block neither commits
                    // again nor rolls back; any failure after this point leaves the committed
                    // changes in place.
                    sqlExecuteCode = FromDiagnosis.ReturnCode.Failure;
                    if (oDBManager.DBTransaction(DBManager.DBTransactionCode.DBEnd) != FromDiagnosis.ReturnCode.Success)
                    {
                        // A failed commit is logged and reported, and no rollback is attempted
                        // because the flag is already Failure.
                        oTools.TransactionErrorLogger("Method Name : Release Document" + "\t" + " Transaction Commit Failed");
                        return FromDiagnosis.ReturnCode.Failure;
                    }
                }

                #region External Correspondence
                if (iSendCorrespondence > 0 && dsOut != null && dsOut.Tables.Count > 0)
                {
                    // External mail runs after the commit and its return value is not checked, so
                    // the release result does not depend on it.
                    SendCorrespondenceExternalMail(dsOut);
                }
                #endregion

                #region PDF check
                //add to PDF
                for (int i3 = 0; i3 < dsDocRevFileAll.Tables[0].Rows.Count; i3++)
                {
                    if (moBaton != null && moBaton.Messages != null && moBaton.Messages.Count > 0)
                    {
                        // Once any message on the baton contains this text, PDF requests stop for
                        // all remaining rows.
                        if (moBaton.Messages.MessageDetails.Any(x => x.Message.Contains("PDF conversion facility not available.")))
                        {
                            break;
                        }
                    }
                    string sFileTyp = dsDocRevFileAll.Tables[0].Rows[i3]["FILE_TYPE"].ToString();

                    // Rows with an empty FILE_TYPE are skipped; otherwise the upper-cased type
                    // must be listed in PDF_CONVERTABLE_FILETYPES.
                    if (sFileTyp.Length > 0)
                    {
                        //check if the file type being saved is the PDF convertable file
                        dsQuery = new DataSet();
                        CSQLManager.MakeParm(ref dsQuery, "FILE_TYPE", DBManager.DataTypes.String, sFileTyp.ToString().ToUpper(), DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("PDF_CONVERTABLE_FILETYPES", "FILE_TYPE", dsQuery) >= 1)
                        {
                            //for a PDF convertable file concept submit the task for PDF creation
                            //fetch the file id
                            int.TryParse(dsDocRevFileAll.Tables[0].Rows[i3]["FILE_ID"].ToString(), out iFileID);
                            //check if the PDF has been already created
                            dsTemp = new DataSet();
                            drPDF = null;
                            // The release-operation PDF setting is read again for every
                            // convertible row; a request is built only when the call succeeds and
                            // reports 1.
                            if (this.NeedPDFConversion<FromDiagnosis.Document.Operations>(FromDiagnosis.Objects.Document, FromDiagnosis.Document.Operations.Release, ref iPDFRequired) == FromDiagnosis.ReturnCode.Success && iPDFRequired == 1)
                            {
                                dsTemp = this.GetSchemaCreatePDFRequest();
                                drPDF = dsTemp.Tables["INPUT_MAIN"].NewRow();
                                drPDF["PROCESS_ID"] = 1;
                                // The request carries the current row's FILE_ID but iDocId as
                                // OBJECT_ID, so requests for dependent child files also name the
                                // main document.
                                drPDF["FILE_ID"] = iFileID;
                                drPDF["FORCE_CREATE"] = 0;//auto(0); manual(1)
                                drPDF["OBJECT_TYPE"] = FromDiagnosis.Objects.Document;
                                drPDF["OBJECT_ID"] = iDocId;
                                drPDF["OBJECT_ASSO_TYPE"] = (int)FromDiagnosis.PDFObjectAssoTypes.Released;
                                dsTemp.Tables["INPUT_MAIN"].Rows.Add(drPDF);
                                //call pdf request method
                                CreatePDFRequest(dsTemp);
                            }
                        }
                    }
                }
                
                #endregion

                for (int i2 = 0; i2 < dsDocRevFileAll.Tables[0].Rows.Count; i2++)
                {
                    // Each row is logged under its own document id, revision and version; missing
                    // or non-numeric values are logged as 0.
                    int.TryParse(dsDocRevFileAll.Tables[0].Rows[i2]["IDOC_ID"].ToString(), out iLogDocId);
                    int.TryParse(dsDocRevFileAll.Tables[0].Rows[i2]["INT_REV_NO"].ToString(), out iIntRevNo);
                    int.TryParse(dsDocRevFileAll.Tables[0].Rows[i2]["VERSION_NO"].ToString(), out iVerNo);

                    LogOperation(FromDiagnosis.Document.Operations.Release, iLogDocId, -1, iIntRevNo, iVerNo, "Document released.");
                }

                dsQuery = new DataSet();
                CSQLManager.MakeParm(ref dsQuery, "IDOC_ID", DBManager.DataTypes.Integer, iDocId.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsQuery, "CORR_SOURCE", DBManager.DataTypes.String, ((int)FromDiagnosis.CorrespondenceSource.Internal).ToString(), DBManager.DBOperators.Equal);

                // Origin access is created only when the document has at least one internal-source
                // correspondence row; a failure here returns Failure after the commit, and nothing
                // is rolled back.
                if (oDBManager.GetRowCount("DOC_CORRESPONDENCE", "CORR_ID", dsQuery) > 0)
                    if (CreateDocUserOriginAccess(iDocId, 19) == FromDiagnosis.ReturnCode.Failure) { return retFunc; }
                // This is the only place the result becomes Success.
                retFunc = FromDiagnosis.ReturnCode.Success;
            }
            catch (Exception err)
            {
                // The exception text is added to the baton through Document message 1; the result
                // stays Failure, so an open transaction is rolled back in finally.
                List<string> otemps = new List<string>();
                otemps.Add(err.Message);
                moBaton.Messages.Add(
                                   CMsgManager.GetMessage(FromDiagnosis.Modules.Document, 1, otemps));
            }
            finally
            {
                // On success, a commit happens here only if the transaction is still marked open.
                if (retFunc == FromDiagnosis.ReturnCode.Success)
                {
                    if (sqlExecuteCode == FromDiagnosis.ReturnCode.Success)
                    {
                        sqlExecuteCode = FromDiagnosis.ReturnCode.Failure;
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.DBEnd) != FromDiagnosis.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Release Document" + "\t" + " Transaction Commit Failed");
                            retFunc = FromDiagnosis.ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    // On failure, including early returns and exceptions, an open transaction is
                    // rolled back; a failed rollback is logged and the result stays Failure.
                    if (sqlExecuteCode == FromDiagnosis.ReturnCode.Success)
                    {
                        sqlExecuteCode = FromDiagnosis.ReturnCode.Failure;
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.DBRollback) != FromDiagnosis.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Release Document" + "\t" + " Transaction Rollback Failed");
                            retFunc = FromDiagnosis.ReturnCode.Failure;
                        }
                    }
                }

                // References are cleared after the Exit diagnosis; the result already computed is
                // returned unchanged.
                oDiagnostic.WrenchDiagnosis(FromDiagnosis.DiagnosisTrigger.Exit);
                oDiagnostic = null;
                oTools = null;
                oDBManager = null;
                dsChildsToUpdateBasedOnLevelNo = null;
                dsManageTask = null;
                drTask = null;
                sCaptions = null;
                lstFilter = null;
                sXrefs = null;
                dsSQLPArms = null;
                dsWFParms = null;
                dsWFData = null;
                oWorkBreakdownStructure = null;
                dtChildsToUpdateBasedOnLevelNo = null;
                dsTemp = null;
                oWorkflow = null;
                dsQuery = null;
                dsDocRevFileAll = null;
                dsCorr = null;
                dsParent = null;
                dsCorrespondenceFollowUp = null;
                dsOut = null;
            }
            return retFunc;
        }
    }
}
