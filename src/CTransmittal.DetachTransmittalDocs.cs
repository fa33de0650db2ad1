/*
 * Detaches documents from a transmittal, and builds and checks the input for a release step.
 * DetachTransmittalDocs checks the input set and reads the transmittal's category, status and
 * reference number. It widens the document list with every document that shares a queue, then
 * queues per-document updates into one statement list that runs in a single ExecuteSQL call. Only
 * after that call succeeds does it log the operation and attach trail rows. For a transmittal with
 * a positive status it then re-routes or checks in each collected queue's workflow.
 * GetSchemaRelease builds an empty release INPUT_MAIN table and ValidateDataRelease checks an
 * input set against the release fields, all reporting through the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// Expects INPUT_MAIN and INPUT_TRANS_DOC_DETAILS tables in oDsInput, and may add an
        /// AFFECTIVITY table to that same set on success. It returns Success only when the batched
        /// statements ran and every later workflow step for the collected queues passed. Any early
        /// exit, any caught exception, or a list with no statements leaves the initial
        /// GeneralFailure.
        /// </summary>
        public CEnumerator.ReturnCode DetachTransmittalDocs(DataSet oDsInput)
        {
            // Brackets the whole call with BIZ_Start and BIZ_End diagnosis triggers; the end
            // trigger fires in finally on every path.
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CDocument oDocument = null;
            // Never reassigned until the very end, so every early return hands back
            // GeneralFailure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
            // Set to Success only after the batched ExecuteSQL succeeds; it gates both the
            // workflow phase and the final result.
            CEnumerator.ReturnCode eStepReturn = CEnumerator.ReturnCode.GeneralFailure;
            DataSet oDsStep = null;
            DataSet oDs = null;
            DataSet oDsDocInfo = null;
            DataSet oDsDocNFolderInfo = null;
            DataSet oDsStages = null;
            DataSet oInputSchema = null;
            DataTable oDtTransDocDetails = null;
            DataTable oDtTrailLog = null;
            DataRow[] oDrTrailLog = null;
            DataRow oRow = null;
            CWorkflow oWorkFlow = null;
            List<String> lstErrors = null;
            List<String> lstParameters = null;
            List<String> lstValidateFields = null;
            List<String> lstManValue = null;
            string sSelectedResources = string.Empty;
            string sTransRefNo = string.Empty;
            string sDocNo = string.Empty;
            // Distinct queue ids met while scanning documents; the Contains check below keeps one
            // entry per queue, so each queue's workflow is handled once.
            List<int> lstWFCreated = null;//Workflow
            int iTransId = -1;
            int iTransStatus = 0;
            int iTransCategory = 0;
            int iIdocId = 0;
            int iQueueId = 0;
            int iProcessId = 0;
            int iIntNo = 0;
            int iDNTId = 0;
            int iDocId = -1;
            int iTransId2 = -1;
            List<Wrench_DataContract.ShortMessage.ShortMessage> lstSMRecipients = new List<Wrench_DataContract.ShortMessage.ShortMessage>();
            List<Wrench_DataContract.Utilities.SQL> sqlSetup = null;
            List<Wrench_DataContract.Utilities.SQL> lstSQL = null;
            // Fresh id for each log statement on a released transmittal, drawn from GetNextId per
            // document.
            int iTransLogId = -1;
            // TRANS_ID returned by query 90 for the current document, compared with iTransId to
            // decide whether statements 1066 and 1067 are queued.
            int iTransModify = -1;
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_Start);
                // Only INPUT_MAIN is checked by name here; the detail table is later read by name
                // and must be present as one of the at least two tables.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
                    return eReturnCode;
                }
                // A GeneralFailure from ValidateDetachTransmittalDocs ends the call without adding
                // a message here.
                if (ValidateDetachTransmittalDocs(oDsInput) == CEnumerator.ReturnCode.GeneralFailure)
                {
                    return eReturnCode;
                }
                lstWFCreated = new List<int>();//Workflow
                // int.TryParse writes 0 on a non-numeric value, so a bad TRANS_ID becomes 0 rather
                // than staying -1.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out iTransId);
                lstParameters = new List<string>() { iTransId.ToString() };
                sqlSetup = new List<Wrench_DataContract.Utilities.SQL>();
                // FilterFields limits query 4 to the three columns read just below, with the
                // transmittal id as its only parameter.
                sqlSetup.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 4), "TRANS_CATEGORY,TRANS_STATUS,TRANS_REF_NO"), Parameter = lstParameters });
                oDBManager = new CDBManager(ref moBaton);
                oDsDocInfo = new DataSet();
                oDsDocInfo = oDBManager.GetData(sqlSetup, false);
                // A missing transmittal row reports message 90 and stops before anything is
                // written.
                if (oDsDocInfo == null || oDsDocInfo.Tables.Count < 1 || oDsDocInfo.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
                    return eReturnCode;
                }
                // Status and category parse to 0 when not numeric; status 0 later selects the
                // check-in path for queues, while a positive status selects the workflow path.
                int.TryParse(oDsDocInfo.Tables[0].Rows[0]["TRANS_STATUS"].ToString(), out iTransStatus);
                int.TryParse(oDsDocInfo.Tables[0].Rows[0]["TRANS_CATEGORY"].ToString(), out iTransCategory);
                sTransRefNo = oDsDocInfo.Tables[0].Rows[0]["TRANS_REF_NO"].ToString();
                // The process id from INPUT_MAIN is stamped onto every queue row merged in below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                oDtTransDocDetails = new DataTable();
                // Clone copies structure only, so this table starts empty with the input table's
                // columns and collects rows fetched from queues.
                oDtTransDocDetails = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Clone();
                #region Transmittal Doc List
                // First pass, run only for structured or manual transmittals: find each listed
                // document's queue and fetch every IDOC_ID in that queue, so documents sharing a
                // queue are detached together.
                for (int iTemp = 0; iTemp < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; iTemp++)
                {
                    iIdocId = 0;
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iTemp]["IDOC_ID"].ToString(), out iIdocId);
                    if (iTransCategory == (int)CEnumerator.Transmittal.Categories.Structured || iTransCategory == (int)CEnumerator.Transmittal.Categories.Manual)
                    {
                        // Reset here so that a document with no positive queue id does not
                        // re-merge the previous document's queue rows at the check below.
                        oDsStep = null;
                        oDs = new DataSet();
                        // The two equality parameters select the TRANS_DOC_DET row for this
                        // document within this transmittal.
                        CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUM, iIdocId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDs, "TRANS_ID", CEnumerator.DBManager.DataTypes.NUM, iTransId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                        // GetFieldValue writes QUEUE_ID into iQueueId by ref; a GeneralFailure
                        // stops the call with message 90.
                        if (oDBManager.GetFieldValue<int>("TRANS_DOC_DET", "QUEUE_ID", ref iQueueId, oDs) == CEnumerator.ReturnCode.GeneralFailure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
                            return eReturnCode;
                        }
                        // Only positive queue ids are collected and expanded; zero or negative
                        // leaves oDsStep null so nothing is merged.
                        if (iQueueId > 0)
                        {
                            //Start of data recreation
                            if (!lstWFCreated.Contains(iQueueId))
                            {
                                lstWFCreated.Add(iQueueId);//Workflow
                            }

                            lstParameters = new List<string>() { iQueueId.ToString() };
                            sqlSetup = new List<Wrench_DataContract.Utilities.SQL>();
                            // Query 28 narrowed to IDOC_ID lists the queue's documents; an empty
                            // result is treated as an error and stops the call.
                            sqlSetup.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 28), "IDOC_ID"), Parameter = lstParameters });
                            oDsStep = null;
                            oDsStep = new DataSet();
                            oDsStep = oDBManager.GetData(sqlSetup, false);
                            if (oDsStep == null || oDsStep.Tables.Count < 1 || oDsStep.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
                                return eReturnCode;
                            }
                            //End of data recreation
                        }
                    }
                    if (oDsStep != null && oDsStep.Tables.Count > 0 && oDsStep.Tables[0].Rows.Count > 0)
                    {
                        // The third argument is a column expression, so PROCESS_ID becomes a
                        // computed column whose value is that number on every row, e.g. process id
                        // 7 gives the expression "7" and each fetched row reads 7.
                        oDsStep.Tables[0].Columns.Add("PROCESS_ID", typeof(Int32), iProcessId.ToString());
                        oDsStep.AcceptChanges();
                        // Merge appends the queue rows; two documents in the same queue can bring
                        // the same IDOC_ID rows in twice at this point.
                        oDtTransDocDetails.Merge(oDsStep.Tables[0]);
                    }
                }
                // Keying on IDOC_ID before merging makes incoming rows with an IDOC_ID already
                // present update that row instead of adding a copy, so each document is processed
                // once. If the input already holds duplicate IDOC_IDs, setting the key throws and
                // the catch reports message 1.
                oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Columns["IDOC_ID"] };
                oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Merge(oDtTransDocDetails);
                lstValidateFields = new List<string>();
                lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                oTools = new CTools(ref moBaton);
                oDtTrailLog = null;
                // Used only to clear workspace details for documents whose current transmittal is
                // this one.
                oDocument = new CDocument(ref moBaton);
                //Start of Processing One by one document is detachedd from Transmittal
                for (int iLoop = 0; iLoop < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; iLoop++)
                {
                    // Second pass over the widened list: reads are done per document, and writes
                    // are only queued into lstSQL, except the workspace clear, which runs right
                    // away.
                    sqlSetup = new List<Wrench_DataContract.Utilities.SQL>();
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iLoop]["IDOC_ID"].ToString(), out iDocId);
                    lstParameters = new List<string>() { iDocId.ToString() };
                    // Both queries share one GetData call; the code reads Tables[0] as the
                    // document row and Tables[1] as query 75's TRANS_ID result for the same
                    // document id.
                    sqlSetup.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1), "INT_REV_NO,DOC_NO,VERSION_NO"), Parameter = lstParameters });
                    sqlSetup.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 75), Parameter = lstParameters });
                    oDsDocNFolderInfo = new DataSet();
                    oDsDocNFolderInfo = oDBManager.GetData(sqlSetup, false);
                    // A missing document row adds message 92 but does not stop the loop; that
                    // document just gets no statements and no trail row.
                    if (oDsDocNFolderInfo == null || oDsDocNFolderInfo.Tables.Count < 1 || oDsDocNFolderInfo.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 92, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
                    }
                    else
                    {
                        if (oDsDocNFolderInfo.Tables[1].Rows.Count > 0)
                        {
                            int.TryParse(oDsDocNFolderInfo.Tables[1].Rows[0]["TRANS_ID"].ToString(), out iTransId2);
                            // The workspace clear runs only when query 75 names this transmittal,
                            // e.g. 12 against 12. It is a separate call rather than a queued
                            // statement, and its failure stops the detach before the batch runs.
                            if (iTransId2 == iTransId)
                            {
                                if (oDocument.ClearCustomerWorkSpceInformation(iDocId, CEnumerator.Document.Operations.TransmitalRemove) == CEnumerator.ReturnCode.GeneralFailure)
                                {
                                    return eReturnCode;
                                }
                            }
                        }
                        int.TryParse(oDsDocNFolderInfo.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntNo);
                        int.TryParse(oDsDocNFolderInfo.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iDNTId);
                        sDocNo = oDsDocNFolderInfo.Tables[0].Rows[0]["DOC_NO"].ToString();
                        // For a released transmittal each document also gets a log statement 3002
                        // with a new log id, the user id, the current time to the minute, the
                        // document id and the transmittal id.
                        if (iTransStatus == (int)CEnumerator.Transmittal.Status.Released)
                        {
                            iTransLogId = -1;
                            iTransLogId = GetNextId(CEnumerator.Transmittal.Identifiers.TransLogId, (int)CEnumerator.Numbers.One);
                            lstParameters = new List<string>() { iTransLogId.ToString(), moBaton.iUserId.ToString(), oTools.GetDate(CEnumerator.TimeAccuracy.Minute), iDocId.ToString(), iTransId.ToString() };
                            lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 3002), Parameter = lstParameters });
                        }
                        sqlSetup = new List<Wrench_DataContract.Utilities.SQL>();
                        lstParameters = new List<string>() { iDocId.ToString() };
                        // Query 90 looks up the TRANS_ID linked to this document; only its first
                        // row is read.
                        sqlSetup.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 90), Parameter = lstParameters });
                        iTransModify = -1;
                        oDs = new DataSet();
                        oDs = oDBManager.GetData(sqlSetup, false);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            // When no row comes back, iTransModify stays -1 for this
                            // document.
                            int.TryParse(oDs.Tables[0].Rows[0]["TRANS_ID"].ToString(), out iTransModify);
                        }
                        // Statements 2004, 1027, 1028 and 1029 are queued for every document that
                        // was found, whatever the category or status.
                        lstParameters = new List<string>() { iDocId.ToString(), iTransId.ToString() };
                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 2004), Parameter = lstParameters });
                        lstManValue = new List<string>() { iDocId.ToString() };
                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1027), Parameter = lstManValue });
                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1028), Parameter = lstManValue });
                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1029), Parameter = lstManValue });
                        // Statements 1066 and 1067 are added only when query 90 returned this
                        // transmittal's id; a missing row leaves -1, which matches no parsed
                        // transmittal id other than -1.
                        if (iTransId == iTransModify)
                        {
                            lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1066), Parameter = lstManValue });
                        }
                        if (iTransId == iTransModify)
                        {
                            lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1067), Parameter = lstManValue });
                        }
                        // Only structured transmittals with a positive status get this DOC_STATUS
                        // change. GetSetStatement turns the DOC_STATUS = 0 parameter set, with the
                        // client time zone, into text that goes into template 1001 through GetSQL
                        // itself, so this entry carries no Parameter list.
                        if (iTransStatus > 0 && iTransCategory == (int)CEnumerator.Transmittal.Categories.Structured)
                        {
                            oDs = new DataSet();
                            CSQLManager.MakeParm(ref oDs, "DOC_STATUS", CEnumerator.DBManager.DataTypes.NUM, "0", CEnumerator.DBManager.DBOperators.EQUALTO);
                            sSelectedResources = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                            lstParameters = new List<string>() { sSelectedResources, iDocId.ToString() };
                            lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1001, lstParameters) });
                        }
                        // oDtTrailLog starts null and is passed by ref, so the helper can build it
                        // up with one RemoveFromTrans entry per found document.
                        oTools.FillAffectivityDetails(ref oDtTrailLog, iProcessId, iDocId, CEnumerator.Objects.DOCUMENT, CEnumerator.Document.Operations.RemoveFromTrans, "Document Removed from transmittal");
                    }
                }
                #endregion Transmittal Doc List
                // When the transmittal status is 0, each collected queue gets a CheckIn status
                // statement 1004 in the same batch instead of going through the workflow phase.
                if (lstWFCreated != null && lstWFCreated.Count > 0 && iTransStatus == 0)
                {
                    for (int iLoop = 0; iLoop < lstWFCreated.Count; iLoop++)
                    {
                        oDs = new DataSet();
                        sSelectedResources = string.Empty;
                        CSQLManager.MakeParm(ref oDs, "STATUS", CEnumerator.DBManager.DataTypes.NUM, ((int)CEnumerator.Queues.CheckIn).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        sSelectedResources = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                        lstParameters = new List<string>() { sSelectedResources, lstWFCreated[iLoop].ToString() };
                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 1004, lstParameters) });
                    }
                }

                // With no statements queued nothing runs, eStepReturn stays GeneralFailure, and
                // the call fails without a message from this method.
                if (lstSQL.Count > 0)
                    if (oDBManager.ExecuteSQL(lstSQL) == CEnumerator.ReturnCode.Success)
                    {
                        // When the caller supplies a CAN_WRITE_LOG column, the log entry and trail
                        // table are written only if some row has the value 1; without the column
                        // they are always written. Either way the step counts as a success.
                        if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Columns.Contains("CAN_WRITE_LOG"))
                        {
                            oDrTrailLog = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Select("CAN_WRITE_LOG = 1");
                            if (oDrTrailLog != null && oDrTrailLog.Length > 0)
                            {
                                LogOperation(CEnumerator.LogOperations.RemoveDocFromTrans, iTransId, "Documents detached from transmittal.");
                                // The trail rows go back to the caller as a table named
                                // AFFECTIVITY inside the same input set.
                                oDtTrailLog.TableName = "AFFECTIVITY";
                                oDsInput.Tables.Add(oDtTrailLog);
                                eStepReturn = CEnumerator.ReturnCode.Success;
                            }
                            else
                            {
                                eStepReturn = CEnumerator.ReturnCode.Success;
                            }
                        }
                        else
                        {
                            LogOperation(CEnumerator.LogOperations.RemoveDocFromTrans, iTransId, "Documents detached from transmittal.");
                            oDtTrailLog.TableName = "AFFECTIVITY";
                            oDsInput.Tables.Add(oDtTrailLog);
                            eStepReturn = CEnumerator.ReturnCode.Success;
                        }
                    }
                //Workflow
                if (lstWFCreated != null && lstWFCreated.Count > 0 && iTransStatus > 0 && eStepReturn == CEnumerator.ReturnCode.Success)
                {
                    // Workflow phase: runs only for a positive status after the batch succeeded,
                    // and handles each collected queue in turn. A failure returns at once, with
                    // the batch already executed.
                    oWorkFlow = new CWorkflow(ref moBaton);
                    for (int iLoop = 0; iLoop < lstWFCreated.Count; iLoop++)
                    {
                        lstValidateFields = new List<String>();
                        sqlSetup = new List<Wrench_DataContract.Utilities.SQL>();
                        //First stage
                        lstParameters = new List<string>() { lstWFCreated[iLoop].ToString() };
                        // Queries 45 and 46 both take the queue id; the code reads the first
                        // result as the target stage with its resources and the second as the
                        // current routing row.
                        sqlSetup.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 45), Parameter = lstParameters });
                        //Second Stage
                        lstParameters = new List<string>() { lstWFCreated[iLoop].ToString() };
                        sqlSetup.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 46), Parameter = lstParameters });
                        oDsStages = new DataSet();
                        oDsStages = oDBManager.GetData(sqlSetup, false);
                        // Both results need at least one row. An empty first result reports
                        // message 205, and any other shortfall reports message 89; both stop the
                        // call.
                        if (oDsStages != null && oDsStages.Tables.Count > 1 && oDsStages.Tables[0].Rows.Count > 0 && oDsStages.Tables[1].Rows.Count > 0)
                        {
                            // Stage ids differing after trimming means the queue is re-routed to
                            // the first result's stage.
                            if (oDsStages.Tables[0].Rows[0]["STAGE_ID"].ToString().Trim() != oDsStages.Tables[1].Rows[0]["STAGE_ID"].ToString().Trim())
                            {
                                // When the routing row's object is of the files object type in the
                                // queue module, that object's status is set to InuseDoc through
                                // QUEUE statement 1003, run at once outside the batch.
                                if (oDsStages.Tables[1].Rows[0]["OBJECT_TYPE"].ToString() == CSQLManager.GetObjectTypeCode(CEnumerator.Objects.FILES, CEnumerator.Modules.QUEUE))
                                {
                                    lstValidateFields = new List<string>();
                                    oDs = new DataSet();
                                    CSQLManager.MakeParm(ref oDs, "STATUS", CEnumerator.DBManager.DataTypes.NUM, ((int)CEnumerator.Queues.InuseDoc).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    sSelectedResources = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                                    lstParameters = new List<string>() { sSelectedResources, oDsStages.Tables[1].Rows[0]["OBJECT_ID"].ToString() };
                                    lstValidateFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.QUEUE, 1003, lstParameters));
                                    if (lstValidateFields.Count > 0)
                                    {
                                        if (oDBManager.ExecuteSQL(lstValidateFields) != CEnumerator.ReturnCode.Success)
                                        {
                                            return eReturnCode;
                                        }
                                    }
                                }
                                oInputSchema = new DataSet();
                                // GetInputSchema supplies the empty RUN_ROUTE tables that are
                                // filled below; a failure stops the call.
                                if (oWorkFlow.GetInputSchema(CEnumerator.Workflow.Operations.RUN_ROUTE, ref oInputSchema) != CEnumerator.ReturnCode.Success)
                                {
                                    return eReturnCode;
                                }
                                // One INPUT_MAIN row with process id 1 carries the run and routing
                                // ids from the current routing row, with a routing sub id of 0.
                                oRow = oInputSchema.Tables["INPUT_MAIN"].NewRow();
                                oRow["PROCESS_ID"] = 1;
                                oRow["RUN_ID"] = oDsStages.Tables[1].Rows[0]["RUN_ID"];
                                oRow["ROUTING_ID"] = oDsStages.Tables[1].Rows[0]["ROUTING_ID"];
                                oRow["ROUTING_SUB_ID"] = 0;
                                oInputSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);
                                // The column is added only when the schema lacks it, since the
                                // stage row below assigns ROUTING_COMMENTS_ID.
                                if (!oInputSchema.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                {
                                    oInputSchema.Tables["INPUT_STAGES"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                }
                                // One stage row targets the first result's first STAGE_ID and
                                // carries the fixed redirect comment.
                                oRow = oInputSchema.Tables["INPUT_STAGES"].NewRow();
                                oRow["PROCESS_ID"] = 1;
                                oRow["STAGE_ID"] = oDsStages.Tables[0].Rows[0]["STAGE_ID"];
                                oRow["ROUTING_COMMENTS"] = "Redirected from transmittal.";
                                oRow["ROUTING_COMMENTS_ID"] = 1;
                                oInputSchema.Tables["INPUT_STAGES"].Rows.Add(oRow);

                                // One resource row is added per row of the first result, each of
                                // Normal type with its login, so the stage's users are assigned in
                                // the new route.
                                for (int iCount = 0; iCount < oDsStages.Tables[0].Rows.Count; iCount++)
                                {
                                    oRow = oInputSchema.Tables["INPUT_RESOURCES"].NewRow();
                                    oRow["PROCESS_ID"] = 1;
                                    oRow["STAGE_ID"] = oDsStages.Tables[0].Rows[iCount]["STAGE_ID"];
                                    oRow["LOGIN_NAME"] = oDsStages.Tables[0].Rows[iCount]["LOGIN_NAME"].ToString();
                                    oRow["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.ResourceType.Normal;
                                    oInputSchema.Tables["INPUT_RESOURCES"].Rows.Add(oRow);
                                }

                                // The recipient list is passed along to WFOperations; success
                                // moves on to the next queue, and failure stops the call.
                                if (oWorkFlow.WFOperations(CEnumerator.Workflow.Operations.RUN_ROUTE, ref oInputSchema, lstSMRecipients) == CEnumerator.ReturnCode.Success)
                                {
                                    continue;
                                }
                                else
                                {

                                    return eReturnCode;
                                }

                            }
                            //Finished from stage,Changed to stage of Users new Workspace
                            else if (oDsStages.Tables[0].Rows[0]["STAGE_ID"].ToString().Trim() == oDsStages.Tables[1].Rows[0]["STAGE_ID"].ToString().Trim() &&
                            Convert.ToInt32((oDsStages.Tables[0].Rows[0]["ROUTING_ID"]).ToString()) == Convert.ToInt32((oDsStages.Tables[1].Rows[0]["FROM_ROUTING_ID"]).ToString()))
                            {
                                // Reached when the stage ids match and the first result's
                                // ROUTING_ID equals the routing row's FROM_ROUTING_ID; then the
                                // queue is only set to CheckIn, at once. Convert.ToInt32 throws on
                                // a non-numeric id, which the catch reports. Matching stages with
                                // different routing ids change nothing for that queue.
                                lstValidateFields = new List<string>();
                                oDs = new DataSet();
                                sSelectedResources = string.Empty;
                                CSQLManager.MakeParm(ref oDs, "STATUS", CEnumerator.DBManager.DataTypes.NUM, ((int)CEnumerator.Queues.CheckIn).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                sSelectedResources = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                                lstParameters = new List<string>() { sSelectedResources, lstWFCreated[iLoop].ToString() };
                                lstValidateFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 1004, lstParameters));
                                if (oDBManager.ExecuteSQL(lstValidateFields) == CEnumerator.ReturnCode.GeneralFailure)
                                {
                                    return eReturnCode;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        else if (oDsStages != null && oDsStages.Tables.Count > 0 && oDsStages.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATION, 205, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
                            return eReturnCode;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATION, 89, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
                            return eReturnCode;
                        }
                    }
                }
                // The result becomes Success only here, after every queue in the workflow phase
                // passed or was skipped.
                if (eStepReturn == CEnumerator.ReturnCode.Success)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }

            catch (Exception oException)
            {
                // The exception text becomes the parameter of message 1, and the method returns
                // GeneralFailure.
                lstErrors = new List<string>();
                lstErrors.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, lstErrors), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
            }
            finally
            {
                // Ends diagnostics and drops references on every path; the return value was fixed
                // before this block runs.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_End);
                oDiagnosis = null;
                oDBManager = null;
                oTools = null;

                oDs = null;
                oDsDocInfo = null;
                oDsStep = null;
                oDtTrailLog = null;
                oDtTransDocDetails = null;
                oDsDocNFolderInfo = null;
                oDrTrailLog = null;
                lstErrors = null;
                lstParameters = null;
                lstValidateFields = null;
                lstWFCreated = null;//Workflow
                lstManValue = null;
                oWorkFlow = null;
                oDsStages = null;
                oInputSchema = null;
                oRow = null;
                lstSMRecipients = null;
                lstSQL = null;
                sqlSetup = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Builds the release input schema: an INPUT_MAIN table with five columns, where
        /// ROUTE_REQUIRED and RELEASE_AGAIN are given "0" as their last argument. There is no
        /// catch, so an exception reaches the caller after the finally block runs.
        /// </summary>
        public DataSet GetSchemaRelease()
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null; ;
            DataTable dtInputMain = null;
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_Start);
                CTools oTools = new CTools(ref moBaton);
                oDsSchema = new DataSet();
                dtInputMain = new DataTable();
                dtInputMain.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUM, true, true);
                oTools.AddInputDataColumn(ref dtInputMain, "TRANS_ID", CEnumerator.DBManager.DataTypes.NUM, false, false);
                oTools.AddInputDataColumn(ref dtInputMain, "RELEASED_ON", CEnumerator.DBManager.DataTypes.DATETIME, true, false);
                oTools.AddInputDataColumn(ref dtInputMain, "ROUTE_REQUIRED", CEnumerator.DBManager.DataTypes.NUM, true, false, "0");
                oTools.AddInputDataColumn(ref dtInputMain, "RELEASE_AGAIN", CEnumerator.DBManager.DataTypes.NUM, true, false, "0");
                oDsSchema.Tables.Add(dtInputMain);
                // Keying on PROCESS_ID allows one INPUT_MAIN row per process id in the returned
                // set.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_End);
                oDiagnosis = null;
                dtInputMain = null;
            }
            return oDsSchema;
        }

        /// <summary>
        /// Returns Success only when ValidateInputDataTable accepts INPUT_MAIN. Every message it
        /// collects is appended to moBaton in finally, whether the check passed, failed or threw.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRelease(DataSet oDsInput)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
            string sTableName = string.Empty;
            string sPKFields = string.Empty;
            string sMandatoryFields = string.Empty;
            List<CMessage> lstMessages = null;
            List<String> lstErrors = null;
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_Start);
                if (oDsInput != null)
                {
                    lstMessages = new List<CMessage>();
                    // A set with no tables reports database message 36; the finally block still
                    // runs.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 36, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
                        return eReturnCode;
                    }
                    CTools oTool = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    // All five release columns are mandatory, and uniqueness is checked on
                    // PROCESS_ID with TRANS_ID, while the schema itself keys on PROCESS_ID alone.
                    sMandatoryFields = "PROCESS_ID,TRANS_ID,RELEASED_ON,ROUTE_REQUIRED,RELEASE_AGAIN";
                    sPKFields = "PROCESS_ID,TRANS_ID";
                    // lstMessages is passed by ref so the helper can add a message for each
                    // problem it finds.
                    if (oTool.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref lstMessages, ref oDsInput, sTableName, sMandatoryFields, sPKFields))
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null input set reports message 2 and returns GeneralFailure.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
                }
            }
            catch (Exception oException)
            {
                lstErrors = new List<string>();
                lstErrors.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, lstErrors), "", -1, -1, "", 1, null, CEnumerator.MessageType.MessageBox, null, CEnumerator.ReturnCode.GeneralFailure, null);
            }
            finally
            {
                // Runs even after the early return for an empty set, so collected messages are
                // never lost.
                if (lstMessages != null && lstMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMessages);
                }
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_End);
                oDiagnosis = null;
                lstMessages = null;
                lstErrors = null;
            }
            return eReturnCode;
        }
    }
}
