/*
 * Applies an edit to one stored document inside a database transaction. UpdateDocument validates
 * the input DataSet and may revise the document when a new revision value arrives. It then writes
 * only the supplied columns, rebuilds the correspondence fields and recipients, saves custom
 * properties and logs the audit text. Later steps carry the edit outward to the linked task and
 * its other documents, transmittals, client-response progress, revision history, number
 * generation, the drive copy and correspondence links. A soft failure clears a flag and lets the
 * run continue, while a hard failure returns at once. The finally block commits only when the
 * result is PASS and every flag still holds; otherwise it rolls back, and a checklist task starts
 * only after a successful commit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region ================= PUBLIC METHODS =================================================

        /// <summary>
        /// Updates the document named by INPUT_MAIN.IDOC_ID, reading only the first row of each
        /// input table. INPUT_MAIN and INPUT_DOC_CORRESPONDENCE are indexed directly, so both must
        /// be present; the other tables are optional. The caller's DataSet is changed in place:
        /// PROCESS_DETAILS is added when missing, DBNull columns are filled from stored values, and
        /// affectivity rows are attached on commit. bUpdateDocPropertyOnly stops the run after the
        /// field writes and the audit. CanModifyOldRevision targets the revision given in
        /// INT_REV_NO and forces that same early stop. Errors are reported through moBaton.Messages
        /// and the returned code.
        /// </summary>
        public CEnumerator.ReturnCode UpdateDocument(DataSet oDsInput, bool bUpdateDocPropertyOnly = false, bool CanModifyOldRevision = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.PASS;
            CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
            // Set only when this call opened the transaction itself, that is, when Begin returned
            // PASS. The finally block commits or rolls back only in that case. It clears the flag
            // before acting, so the decision is taken exactly once even though several return
            // paths lead there.
            bool bIsThisProcessRunningInTransaction = false;
            CEnumerator.ReturnCode eBeginTransResult = CEnumerator.ReturnCode.FAIL;
            CUtility oCUtility = null;
            var oChecklist = new CChecklist(ref moBaton);
            CChecklist oChecklistThread = null;
            Task oChecklistTask = null;
            // Batch of statements for the main document update. It is filled across the update and
            // correspondence regions and run by a single ExecuteSQL call. After that the variable
            // is reused as a fresh scratch list for smaller batches: task sync, transmittal,
            // percentage and history writes.
            List<string> liSQL = null;
            List<string> liParams = null;
            List<string> liErrMsg = null;
            int iDocID = -1;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oCustomProperties;
            DataSet oDsDocDetails = null;
            DataSet oDs = null;
            DataSet dsSaveCustomProperties, dsCustomProperties, oDsReplace;
            DataRow[] foundRows;
            DataRow oDataRow;
            string sSQLQuery = String.Empty;
            int iInternalRevNo = -1;
            int iUserRevNo = -1;
            int iVersionNo = -1;
            int DocFileID = -1;
            DataSet dsParams = null;
            List<string> liAuditChange = null;
            string sAuditChanges = string.Empty;
            string sOldRevisionNote = string.Empty;
            string sCurrentRevNoValue = string.Empty;
            CTools oDTools = new CTools(ref moBaton);
            string sUpdatedOn = string.Empty;
            string sFiltColValueParams = string.Empty;
            int iMailDirection = -1;
            int iORDER_ID = -1;
            int forOrderId = -1;
            int iProcessId = -1;
            string sAppl = string.Empty;
            string sTargetFullName = string.Empty;
            DateTime CurrentDateTime, ToBeObsoletedOn;
            DataSet oDsObsolete = null;
            DataRow dr = null;
            string sNewRevNoValue = string.Empty;
            string sOldRevNoValue = string.Empty;
            DataSet dsReviseData = null;
            int iRevNoIndex = -1;
            int iRevSeriesId = -1;
            bool bCheckTask = false;
            bool bManageWrenchDrive = false;
            int iWrenchDriveExists = -1;
            DataSet dsWindowsAffectivityFlag = null;
            DataRow drWindowsAffectivityFlag = null;
            DataSet dsDocTask = null;
            int DocGenoKey = -1;
            int TaskGenoKey = -1;
            DataSet oDsTask = null;
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
            DataSet oDsUpdateDocument = null;
            CWorkflow oWorkflow = new CWorkflow(ref moBaton);
            DataSet dsDocApprCount = null;
            // Soft-failure flags. Each starts true and is cleared when its step fails without
            // returning, so the remaining steps still run and their problems are also recorded in
            // PROCESS_DETAILS. The finally block commits only if every one of these flags is still
            // true and the result is PASS; any false flag leads to a rollback of the whole edit.
            bool bUpdateDocmentTitle = true;
            bool bObsoleteDoc = true;
            bool bReviseDoc = true;
            bool bUpdateTransmittal = true;
            bool bUpdateLinkedDocs = true;
            bool bUpdateTask = true;
            // Set only after the percentage-completed writes succeed. It adds a scheduled process
            // request for the document itself in the tasks affectivity region, next to the
            // requests made for every linked task.
            bool flagPerComp = false;
            bool bCanReviseCheckedOutDoc = false;
            bool bSkipCustomProperty = false;
            int is_documentTask = -1;
            int iCrsCount = -1;
            int taskID = -1;
            int iTaskDocGenoKey = -1;
            int iUserRevSeriesId = -1;
            int iUpdateChildNo = -1;
            // Transmittal status and id start at 0 rather than -1 and are overwritten by each
            // transmittal lookup. A TRANS_ID of 0 or less means there is no transmittal to update,
            // and the write is skipped.
            int iTransStatus = 0;
            int iTransId = 0;
            string old_doc_no = string.Empty;
            string old_task_client_doc_no = string.Empty;
            string old_task_vendor_doc_no = string.Empty;
            string old_sheet_no = string.Empty;
            string old_apr_req_code = string.Empty;
            string old_int_status = string.Empty;
            string old_app_status = string.Empty;
            string old_client_ref = string.Empty;
            string old_recive_back_datetime = string.Empty;
            string old_rev_req = string.Empty;
            int old_rev_req_internal = 0;
            // Per-task scratch flags for the linked-task region. bUpdateTaskDetails marks any
            // change to a task column. The bEdit flags record which number columns changed, so
            // that exactly those values are pushed to the other documents attached to the same
            // task.
            bool sameDocumentTask = false;
            bool bUpdateTaskDetails = false;
            bool bUpdateDocForTask = false;
            bool bEditDocNum = false;
            bool bEditClientDocNum = false;
            bool bEditVendorDocNum = false;
            bool bEditSheetNo = false;
            // Cleared only when INPUT_MAIN carries CAN_REVISE_FROM_CR equal to "0". It gates the
            // client-response percentage update, and nothing else in this method reads it.
            bool bCheckValidations = true;
            // True when every task link row found for this document points at this document alone.
            // Internal status and the internal revision flag reach the task only in that case.
            bool bSingleDocTask = false;
            DataTable dtAffectivityDetails = null;
            bool bAppStatusChanged = false;
            int percentageCompleted = 0;
            int iDocStatus = 0;
            int iDP_LEVEL_DOC = -1;
            int iDP_LEVEL_DOC_GENO_CORRESPONDENCE = -1;
            int iReleaseServerId = -1;
            int iIsConfidential = -1;
            DataSet dsCurrent = null;
            DataSet dsInternalRev = null;
            DataSet oDsTasksOfDocument = null;
            DataSet dsDocument = null;
            DataTable dtProcessDetails = null;
            DataSet dsTransDetails = null;
            DataSet dsFileRcvProp = null;
            string sExternalRevNo = string.Empty;
            string old_task_name = string.Empty;
            string emailName = string.Empty;
            string emailCompany = string.Empty;
            bool bUpdateDocStatus = true;
            bool bUpdateTasksAffectivity = true;
            bool IsUserRevDetailsChanged = false;
            string sRecipientsTo = string.Empty;
            string sRecipientsCC = string.Empty;
            string sRecipientsBCC = string.Empty;
            int iRecipientsType = -1;
            int iOldDocStatus = -1;
            List<string> liRecipientSQL = null;
            List<string> liExtRecipientSQL = null;
            DataSet dsCorrParams = null;
            DataSet dsMailID = null;
            int iLogRevNo = -1;
            int iLogVersionNo = -1;
            string DocNoFormat = string.Empty;
            bool isAppprStatChanged = false;
            string Client_Comment_Status = string.Empty;
            DataSet dsCorrLink = null;
            int parent_CorrID_inputs = -1;
            int parent_Corr_ID = -1;
            int group_corr_ID = -1;
            DataSet dsDocCorr = null;
            DataSet dsConfig = null;
            string sVaultPath = string.Empty;
            string sWrenchDrivePath = string.Empty;
            string sOriginalFileName = string.Empty;
            string sCurrentVaultPath = string.Empty;
            var dsFileDetails = new DataTable();
            int iVaultType = 0;
            int iFileServerId = -1;
            int iWSId = -1;
            // decimal.MinusOne marks that no correspondence row was found. Recipient handling is
            // skipped while CORR_ID still holds -1. The distribution file statements and the
            // address-book query use whatever value it holds at that point.
            decimal CORR_ID = decimal.MinusOne;
            List<Wrench_DataContract.Utilities.SQL> liSQLs = null;
            bool bTaskHasWorkflow = false;
            // Serial number for recipient rows. It is shared by internal and external recipients
            // and starts at 1, so rows are numbered in input order across both tables. An external
            // recipient skipped as a duplicate does not use up a number.
            int iSlNo = 1;
            DataSet dsRecipientUsers = null;
            DataRow[] oDrRow = null;
            int iClearAllRecipients = -1;
            string sExternalRecepient = string.Empty;
            DataSet dsGroupUsers = null;
            int iGroupId = -1;
            int iGroupType = -1;
            DataSet dsDistributionGroups = null;
            string sSymbl = string.Empty;
            int Auto_Link_Prop_Exists = -1;
            int iSynchInheritedProp = -1;
            DataSet dsOrderTasks = null;
            // Copies of input tables kept for the checklist pass after commit. They must be copies
            // because a DataTable can belong to only one DataSet, and both are later added to new
            // DataSets when the column names are collected.
            var dtCustomPropertyInput = new DataTable();
            var dsChecklistInputMain = new DataTable();
            // Used only to queue scheduled process requests in the tasks affectivity region. The
            // other CUtility work in this method uses oCUtility.
            CUtility oProcessScheduler = new CUtility(ref moBaton);
            int iCanUpdateAscWithoutRelease = -1;
            int iProcessID = 1;
            DataSet dsProcess = null;
            int iCorrSource = -1;
            DataSet dsDocLink = null;

            try
            {
                // Starts the diagnostics trace. The matching Completion call sits in the finally
                // block, so it is reached on every return path, including the early validation
                // exit and exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Run);

                // INPUT_MAIN must exist and hold at least one row, and the set must hold at least
                // two tables; only the first INPUT_MAIN row is ever read. The throw lands in this
                // method's own catch, so a caller gets FAIL and a message instead of an exception.
                // No transaction is open yet at this point.
                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 2, null, 1));
                }

                // Later failure reports are written into PROCESS_DETAILS through
                // FillProcessDetails. When the caller sent no such table, a blank one from the
                // shared schema helper is attached to oDsInput, so the caller can read the reports
                // afterwards from its own DataSet.
                if (!(oDsInput.Tables.Contains("PROCESS_DETAILS")))
                {
                    dtProcessDetails = new DataTable();
                    dtProcessDetails = oDTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(dtProcessDetails);
                }

                bAppStatusChanged = false;
                percentageCompleted = 0;
                iDocStatus = 0;

                ////////// VALIDATIONS ////////// 

                if (ValidateUpdateDocument(ref oDsInput, ref oDsDocDetails, CanModifyOldRevision) == CEnumerator.ReturnCode.FAIL)
                {
                    // ValidateUpdateDocument, called just above with the input by reference, is
                    // expected to load oDsDocDetails with the stored state of the document. Every
                    // later comparison reads that state: old revision value, user revision,
                    // numbers, statuses and file id. When validation fails the method returns
                    // before any transaction begins, so the finally block has nothing to roll
                    // back.
                    eRetVal = CEnumerator.ReturnCode.FAIL;
                    return eRetVal;
                }

                // CAN_REVISE_FROM_CR is optional. Only the exact text "0" clears
                // bCheckValidations; an absent column, DBNull or "1" all keep the client-response
                // percentage step active.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_REVISE_FROM_CR") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_REVISE_FROM_CR"].ToString().Equals("0"))
                {
                    bCheckValidations = false;
                }

                // CAN_REVISE_CHECKEDOUT_DOC equal to "1" is remembered here and copied into the
                // Revise input further down, both as a new column and as the value 1 on the Revise
                // row.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_REVISE_CHECKEDOUT_DOC") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_REVISE_CHECKEDOUT_DOC"].ToString().Equals("1"))
                {
                    bCanReviseCheckedOutDoc = true;
                }

                // IS_CONFIDENTIAL from the correspondence row is carried into the document update.
                // iIsConfidential keeps -1 when there is no correspondence row or the cell is
                // DBNull, and the later >= 0 test then leaves the column out. A non-numeric value
                // makes int.TryParse yield 0, which is written.
                if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_CONFIDENTIAL"] != DBNull.Value)
                {
                    int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_CONFIDENTIAL"].ToString(), out iIsConfidential);
                }

                // int.TryParse writes 0 when it fails, so an empty or DBNull USER_REV_SERIES_ID
                // leaves iUserRevSeriesId at 0. The > 0 tests below read that 0 as "no series
                // selected".
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iUserRevSeriesId);

                // iUpdateChildNo stays -1 only when USER_REV_NO_INDEX is empty. That -1 selects
                // the second, manual-override branch of the user revision logic, while any text
                // here, even non-numeric text that parses to 0, counts as an index.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iUpdateChildNo);
                }

                // When a user revision series and index are given without a display value, the
                // value is looked up and written back into the input row, so the branches below
                // and the stored USER_REV_NO_VALUE both see it. Example: series 5 and index 2 read
                // EXTERNAL_REV_NO from the REV_SERIES_DTL_MSTR row with REV_SERIES_ID 5 and
                // INTERNAL_REV_NO 2. If that holds "B", the input then carries "B". An empty
                // result leaves the value empty.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length == 0 && iUserRevSeriesId > 0 && iUpdateChildNo >= 0)
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, iUpdateChildNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Numeric, iUserRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetFieldValue<string>("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", ref sExternalRevNo, oDs) == CEnumerator.ReturnCode.PASS && sExternalRevNo.Length > 0)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"] = sExternalRevNo.ToString();
                    }
                }

                // IDOC_ID names the document in almost every statement that follows. A non-numeric
                // value gives 0, which validation is expected to have ruled out.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocID);

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                // Snapshot of INPUT_MAIN used for the checklist pass after commit. It is taken
                // after any looked-up user revision value has been written in, but before the
                // stored defaults are copied into the input row. The checklist pass therefore sees
                // the columns the caller actually sent.
                dsChecklistInputMain = oDsInput.Tables["INPUT_MAIN"].Copy();

                oChecklist.RemoveAllExistingPropertyColumnNames(dsChecklistInputMain, (int)CEnumerator.Objects.DOCUMENT, iDocID, iInternalRevNo);

                ////////// BEGIN TRANSACTION ////////// 

                eBeginTransResult = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);

                // A failed Begin returns at once. bIsThisProcessRunningInTransaction is still
                // false, so the finally block neither commits nor rolls back.
                if (eBeginTransResult == CEnumerator.ReturnCode.FAIL) { return CEnumerator.ReturnCode.FAIL; }

                // Any Begin result other than PASS leaves this flag false. This call then never
                // commits or rolls back itself, even though it runs all of its statements.
                bIsThisProcessRunningInTransaction = (eBeginTransResult == CEnumerator.ReturnCode.PASS);

                #region ------ REVISE ON REVISION CHANGE --------
                // Revision handling runs only when the current revision is being edited. A
                // differing REV_NO_VALUE makes Revise run before any field is written, so the
                // field updates below happen after the revision. REV_NO_INDEX falls back to the
                // stored index when the caller leaves it DBNull.
                if (CanModifyOldRevision == false)
                {
                    sNewRevNoValue = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"].ToString();
                    sOldRevNoValue = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"].ToString();
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"] != DBNull.Value)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(), out iRevNoIndex);
                    }
                    else
                    {
                        int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(), out iRevNoIndex);
                    }

                    // REV_SERIES_ID is taken from the input without fallback. When it is empty,
                    // TryParse gives 0 and Revise receives series 0.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesId);

                    // The comparison is plain string inequality, so a change in case or added
                    // spaces counts as a new revision value. A DBNull REV_NO_VALUE never triggers
                    // a revision, even though sNewRevNoValue then reads as an empty string.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"] != DBNull.Value && sNewRevNoValue != sOldRevNoValue)
                    {
                        dsReviseData = new DataSet();
                        dsReviseData = GetSchemaRevise();

                        if (dsReviseData == null || dsReviseData.Tables.Count < 1)
                        {
                            oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                            // A missing Revise schema is a soft failure. The reason goes to
                            // PROCESS_DETAILS, bReviseDoc is cleared, the field updates still run,
                            // and the finally block rolls all of it back at the end.
                            bReviseDoc = false;
                        }
                        else
                        {
                            // The drive integration flag is read here and read again in the drive
                            // region. A failed read is a hard failure: it returns FAIL and the
                            // open transaction is rolled back.
                            if (oDBManager.GetFieldValue<int>("CONFIG_INTEGRATION", "INTEGRATE_WRENCH_DRIVE", ref iWrenchDriveExists, null) == CEnumerator.ReturnCode.FAIL)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                                eRetVal = CEnumerator.ReturnCode.FAIL;
                                return eRetVal;
                            }

                            if (iWrenchDriveExists == 1)
                            {
                                // These are reset so that, with integration enabled but VAULT_TYPE
                                // not 1, iVaultType stays 0 and every vault-specific step around
                                // Revise is skipped.
                                iVaultType = 0;
                                iFileServerId = -1;
                                sCurrentVaultPath = string.Empty;
                                sOriginalFileName = string.Empty;
                                sVaultPath = string.Empty;

                                // FILE_ID comes from the stored details, so it names the file
                                // attached before revising. Missing file properties are a hard
                                // failure.
                                int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out DocFileID);

                                dsFileDetails = GetFileProperties(DocFileID);
                                if (dsFileDetails == null || dsFileDetails.Rows.Count <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_FileManager, 215, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                                    eRetVal = CEnumerator.ReturnCode.FAIL;
                                    return eRetVal;
                                }

                                int.TryParse(dsFileDetails.Rows[0]["VAULT_TYPE"].ToString(), out iVaultType);
                                int.TryParse(dsFileDetails.Rows[0]["SERVER_ID"].ToString(), out iFileServerId);

                                // For VAULT_TYPE 1, two paths are needed. sCurrentVaultPath is the
                                // vault folder of the server this call runs on
                                // (moBaton.iServerId). sVaultPath is where the file is held. When
                                // the file's SERVER_ID is this server, sVaultPath comes from the
                                // file record. Otherwise it comes from the per-server row of query
                                // 46, which must report RECEIVED.
                                if (iVaultType == 1)
                                {
                                    oDs = new DataSet();
                                    CSQLManager.MakeParm(ref oDs, "SERVER_ID", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                    if (oDBManager.GetFieldValue<string>("SERVER_MST", "SERVER_VAULT_PATH", ref sCurrentVaultPath, oDs) == CEnumerator.ReturnCode.FAIL)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 258, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                                        eRetVal = CEnumerator.ReturnCode.FAIL;
                                        return eRetVal;
                                    }

                                    sOriginalFileName = dsFileDetails.Rows[0]["ORIGINAL_F_NAME"].ToString();

                                    if (iFileServerId != moBaton.iServerId)
                                    {
                                        liParams = new List<string>();
                                        liParams.Add(DocFileID.ToString());
                                        liParams.Add(moBaton.iServerId.ToString());

                                        dsCurrent = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 46, liParams), false);

                                        // With no row from query 46, sVaultPath stays empty and
                                        // the flow continues. A row whose STATUS is anything but
                                        // RECEIVED is a hard failure with message 159.
                                        if (dsCurrent != null && dsCurrent.Tables.Count > 0 && dsCurrent.Tables[0].Rows.Count > 0)
                                        {
                                            int.TryParse(dsCurrent.Tables[0].Rows[0]["STATUS"].ToString(), out iReleaseServerId);
                                            if (iReleaseServerId == (int)CEnumerator.File_Status.RECEIVED)
                                            {
                                                sVaultPath = dsCurrent.Tables[0].Rows[0]["VAULT_PATH"].ToString();
                                            }
                                            else
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 159, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                                                eRetVal = CEnumerator.ReturnCode.FAIL;
                                                return eRetVal;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        sVaultPath = dsFileDetails.Rows[0]["VAULT_PATH"].ToString();
                                    }

                                    // The target name joins the server vault folder, the file id
                                    // and the original file name with a backslash and an
                                    // underscore. Example: folder V:\store, file id 42 and
                                    // original name a.pdf give V:\store\42_a.pdf.
                                    sCurrentVaultPath = sCurrentVaultPath + "\\" + DocFileID + "_" + sOriginalFileName;

                                    // Point the current file to the server vault before revising
                                    oDs = new DataSet();
                                    // VAULT_TYPE is passed as a String parameter holding the
                                    // enum's numeric value. Statement 1007 takes the SET text
                                    // first and the file id second. The same shape is used after
                                    // Revise for the new file record and again further down for
                                    // SCAN_DOC_TYPE.
                                    CSQLManager.MakeParm(ref oDs, "VAULT_PATH", CEnumerator.DBManager.DataTypes.String, sCurrentVaultPath, CEnumerator.DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oDs, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.String, ((int)CEnumerator.File_Vault_Type.FILESYSTEM).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oDs, "SERVER_ID", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                    sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                                    liParams = new List<string>();
                                    liParams.Add(sFiltColValueParams);
                                    liParams.Add(DocFileID.ToString());

                                    // A failed write of the file record before Revise is hard and
                                    // returns FAIL.
                                    if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1007, liParams)) != CEnumerator.ReturnCode.PASS)
                                    {
                                        eRetVal = CEnumerator.ReturnCode.FAIL;
                                        return eRetVal;
                                    }
                                }
                            }

                            // The Revise schema has no CAN_REVISE_CHECKEDOUT_DOC column by
                            // default, and assigning a DataRow cell by an unknown column name
                            // throws. The column is therefore added before the row is built.
                            if (bCanReviseCheckedOutDoc && !dsReviseData.Tables["INPUT_MAIN"].Columns.Contains("CAN_REVISE_CHECKEDOUT_DOC"))
                            {
                                dsReviseData.Tables["INPUT_MAIN"].Columns.Add("CAN_REVISE_CHECKEDOUT_DOC");
                            }

                            // A single Revise row with PROCESS_ID 1 carries the document, the
                            // chosen revision index and series, an automatic comment naming the
                            // login, the checked-out permission when requested and, for VAULT_TYPE
                            // 1, the file's current path in WRENCH_DRIVE_PATH.
                            dr = dsReviseData.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = 1;
                            dr["IDOC_ID"] = iDocID;
                            dr["REV_NO_INDEX"] = iRevNoIndex;
                            dr["REV_SERIES_ID"] = iRevSeriesId;
                            dr["REVISION_COMMENTS"] = "overridden by " + moBaton.msLoginName;
                            if (bCanReviseCheckedOutDoc)
                            {
                                dr["CAN_REVISE_CHECKEDOUT_DOC"] = 1;
                            }
                            if (iVaultType == 1)
                            {
                                dr["WRENCH_DRIVE_PATH"] = sVaultPath;
                            }
                            dsReviseData.Tables["INPUT_MAIN"].Rows.Add(dr);

                            // SKIP_EDIT_SECURITY "1" on the caller's row is forwarded to Revise,
                            // adding the column first when the schema lacks it. Rows[0] is the row
                            // just added, since the schema table starts empty.
                            if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString() == "1")
                            {
                                if (!dsReviseData.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                {
                                    dsReviseData.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY");
                                }
                                dsReviseData.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"] = "1";
                            }

                            // Revise is called with its own input and three false flags. Its
                            // failure is hard: the last baton message, prefixed by "Fail to
                            // revise.", goes to PROCESS_DETAILS, bReviseDoc is cleared and the
                            // method returns FAIL.
                            if (Revise(dsReviseData, false, false, false) != CEnumerator.ReturnCode.PASS)
                            {
                                oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, "Fail to revise." + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                                bReviseDoc = false;
                                eRetVal = CEnumerator.ReturnCode.FAIL;
                                return eRetVal;
                            }

                            // Each successful operation appends a row to dtAffectivityDetails. The
                            // finally block hands the collected rows back in oDsInput only after a
                            // commit.
                            oDTools.FillAffectivityDetails(ref dtAffectivityDetails, iProcessId, iDocID, CEnumerator.Objects.DOCUMENT, CEnumerator.Document.Operations.Revise, "document revise");

                            // After Revise the document's FILE_ID is read again from DOC_INFO.
                            // That file record is given sVaultPath with vault type EDMS through
                            // statement 1007. CopyFile is then called with sVaultPath and the
                            // server vault path built before Revise. A return of -1 passes its
                            // messages to the baton and fails hard.
                            if (iVaultType == 1)
                            {
                                int iNewFileId = -1;
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                oDBManager.GetFieldValue<int>("DOC_INFO", "FILE_ID", ref iNewFileId, oDs);

                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "VAULT_PATH", CEnumerator.DBManager.DataTypes.String, sVaultPath, CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDs, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.String, ((int)CEnumerator.File_Vault_Type.EDMS).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDs, "SERVER_ID", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                                liParams = new List<string>();
                                liParams.Add(sFiltColValueParams);
                                liParams.Add(iNewFileId.ToString());

                                if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1007, liParams)) != CEnumerator.ReturnCode.PASS)
                                {
                                    eRetVal = CEnumerator.ReturnCode.FAIL;
                                    return eRetVal;
                                }

                                CFileManager oFileManager = new CFileManager(ref moBaton);
                                liErrMsg = new List<string>();
                                if (oFileManager.CopyFile(sVaultPath, sCurrentVaultPath, ref liErrMsg) == -1)
                                {
                                    moBaton.Messages.AddRange(liErrMsg);
                                    eRetVal = CEnumerator.ReturnCode.FAIL;
                                    return eRetVal;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region -------- UPDATE DOCUMENT ---------
                // One timestamp, to the second, is shared by USER_REV_CREATED_ON, LAST_EDITED_ON,
                // DOC_REVISED_ON and the end-of-life check. LCS_CODE_EDITED_ON and
                // APP_STAT_CODE_EDITED_ON call GetDate on their own.
                sUpdatedOn = oDTools.GetDate(CEnumerator.TimeAccuracy.Second, true, CEnumerator.Utilities.CustomDateFormat.yyyyMMddHHmmss);

                // Each MakeParm call adds one column/value pair to oDs. A column is added only
                // when the input cell is not DBNull, so DBNull means "keep the stored value" while
                // an empty string is written as given. oDs becomes the SET list of statement 1001,
                // or 1017 for an old revision, further down.
                oDs = new DataSet();
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] != DBNull.Value)
                {
                    // DOC_NO is trimmed before writing. Supplying any DOC_NO also writes
                    // IS_DUMMY_DOC_NO 0.
                    CSQLManager.MakeParm(ref oDs, "DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "IS_DUMMY_DOC_NO", CEnumerator.DBManager.DataTypes.Numeric, "0", CEnumerator.DBManager.DBOperators.Equals);
                }
                // DOC_DESCRIPTION falls back to the correspondence MAIL_SUBJECT when the
                // description is DBNull and a correspondence row carries a subject. The same
                // condition later queues statement 1033.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "DOC_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                else if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "DOC_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "SHEET_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // SHEET_SIZE is numeric. An empty string is written as null rather than passed on
                // as empty text, while DBNull leaves the stored size untouched.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"] != DBNull.Value)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDs, "SHEET_SIZE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDs, "SHEET_SIZE", CEnumerator.DBManager.DataTypes.Numeric, null, CEnumerator.DBManager.DBOperators.Equals);
                    }
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "NO_OF_SHEETS", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "DOC_STATUS", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "REV_REQ", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "CLIENT_REF", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "RECIVE_BACK_ON", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "LCS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // LCS_CODE_EDITED_ON is stamped whenever LCS_CODE is non-empty, whether or not it
                // differs from the stored code. APP_STAT_CODE_EDITED_ON is stamped whenever
                // APP_STAT_CODE is present. Both use a fresh GetDate call with false as its second
                // argument instead of sUpdatedOn.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDs, "LCS_CODE_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oDTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.yyyyMMddHHmmss), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oDTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.yyyyMMddHHmmss), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "INT_APPR_STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RCPT_DATE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "EXPECTED_RCPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RCPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "REV_REQ_INTERNAL", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "EXT_AGENCY_TRN_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "EXT_AGENCY_TRN_RCPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_RCPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_LAST_MODIFIED_ON"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "FILE_LAST_MODIFIED_ON", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_LAST_MODIFIED_ON"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PERCENTAGE_COMPLETED_DOC"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "PERCENTAGE_COMPLETED_DOC", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PERCENTAGE_COMPLETED_DOC"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }

                // User revision details
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString().Equals("1"))
                {
                    // First branch: a value with USER_REV_NO_STATUS "1". Only a value that differs
                    // from the stored one is written, as a manual override. OVERRIDEN_BY and
                    // USER_REV_CREATED_ON are stamped, status is 1, and series 0 with index -1
                    // detach it from any series. Remarks use the caller's USER_REV_COMMENTS when
                    // non-empty, else "Overriden by " followed by the login.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() != oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString())
                    {
                        CSQLManager.MakeParm(ref oDs, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sUpdatedOn, CEnumerator.DBManager.DBOperators.Equals);
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, "Overriden by " + moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                        }
                        CSQLManager.MakeParm(ref oDs, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Numeric, "0", CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Numeric, "-1", CEnumerator.DBManager.DBOperators.Equals);
                        IsUserRevDetailsChanged = true;
                    }
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 && iUpdateChildNo == -1)
                {
                    // Second branch: a value with no index (iUpdateChildNo -1) gets the same
                    // detached override as the first branch, with status 1, series 0 and index -1.
                    // Again it is written only when it differs from the stored value.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() != oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString())
                    {
                        CSQLManager.MakeParm(ref oDs, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sUpdatedOn, CEnumerator.DBManager.DBOperators.Equals);
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, "Overriden by " + moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                        }
                        CSQLManager.MakeParm(ref oDs, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Numeric, "0", CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Numeric, "-1", CEnumerator.DBManager.DBOperators.Equals);
                        IsUserRevDetailsChanged = true;
                    }
                }
                else if (iUpdateChildNo >= 0 && iUserRevSeriesId > 0)
                {
                    // Third branch: a series above 0 and an index of 0 or more select a series
                    // revision. It is written when either the value or the series differs, with
                    // status 2, the input's series and index, and no OVERRIDEN_BY. Example: series
                    // 5, index 2 and value "B" against a stored "A" write status 2, series 5 and
                    // index 2.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() != oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() || oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString() != oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString())
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, "Overriden by " + moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                        }
                        CSQLManager.MakeParm(ref oDs, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sUpdatedOn, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Numeric, "2", CEnumerator.DBManager.DBOperators.Equals);
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        IsUserRevDetailsChanged = true;
                    }
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() != oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString())
                {
                    // Fourth branch: a changed value reaching here has index text but no series
                    // above 0. It is written with status 0 and whatever series and index the input
                    // carries, each only when not DBNull. The remarks rule matches the other
                    // branches.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, "Overriden by " + moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    }
                    CSQLManager.MakeParm(ref oDs, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sUpdatedOn, CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Numeric, "0", CEnumerator.DBManager.DBOperators.Equals);
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    IsUserRevDetailsChanged = true;
                }

                // From here the plain columns resume. Each is copied only when not DBNull, with
                // the data type fixing how GetSetStatement formats it.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "TRANS_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PUBLISHED"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "IS_PUBLISHED", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PUBLISHED"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "AUTOCAD_SPACE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "END_OF_LIFE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "DOC_WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_LCS_CODE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "NEXT_LCS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_LCS_REV_SER_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "NEXT_LCS_REV_SER_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_LCS_REV_SER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_USER_REV_NO_VALUE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "NEXT_USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_USER_REV_NO_INDEX"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "NEXT_USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_USER_REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_REV_OVERRIDDEN"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "NEXT_REV_OVERRIDDEN", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_REV_OVERRIDDEN"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHOW_IN_MYDOC"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "SHOW_IN_MYDOC", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHOW_IN_MYDOC"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DEPENDENT"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "IS_DEPENDENT", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DEPENDENT"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_MODE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "FETCH_MODE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_OPTION"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "FETCH_OPTION", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // _FILE_ID_ is optional. When present and not DBNull it rewrites FILE_ID, and the
                // same column later names the file for the SCAN_DOC_TYPE update.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_FILE_ID_") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["_FILE_ID_"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "FILE_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["_FILE_ID_"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("DOC_ORIGIN_TYPE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "DOC_ORIGIN_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("DOC_ORIGIN") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "DOC_ORIGIN", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "AREACODE_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RECEIVE_BACK_DATE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RECEIVE_BACK_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (iIsConfidential >= 0)
                {
                    CSQLManager.MakeParm(ref oDs, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.Numeric, iIsConfidential.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString().Length > 0)
                {
                    // INT_REV_NO names the revision targeted when CanModifyOldRevision is set.
                    // Without it, the current internal revision is read from DOC_INFO. The value
                    // feeds statement 1017 and the OBJECT_REV_NO of custom properties for an old
                    // revision.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString(), out iInternalRevNo);
                }
                else
                {
                    dsParams = new DataSet();
                    CSQLManager.MakeParm(ref dsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    oDBManager.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref iInternalRevNo, dsParams);
                }

                // Fallback override: no branch above wrote user revision columns, the series and
                // index cells are not DBNull, no series above 0 was parsed and the index text is
                // empty. A detached override is then written with status 1, series 0 and index -1.
                // Unlike the branches above, this one does not compare against the stored value.
                if (!IsUserRevDetailsChanged && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"] != DBNull.Value && iUpdateChildNo < 0 && iUserRevSeriesId <= 0)
                {
                    CSQLManager.MakeParm(ref oDs, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "USER_REV_CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, sUpdatedOn, CEnumerator.DBManager.DBOperators.Equals);
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDs, "USER_REV_REMARKS", CEnumerator.DBManager.DataTypes.String, "Overriden by " + moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    }
                    CSQLManager.MakeParm(ref oDs, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Numeric, "0", CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Numeric, "-1", CEnumerator.DBManager.DBOperators.Equals);
                }

                // The main update is queued only when at least one pair was collected. For an old
                // revision, the SET list goes to statement 1017 with the internal revision as a
                // third parameter, and the run is forced into properties-only mode. Otherwise
                // statement 1001 targets the document by id.
                liSQL = new List<string>();
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                    liParams = new List<string>();
                    liParams.Add(sFiltColValueParams);
                    liParams.Add(iDocID.ToString());
                    if (CanModifyOldRevision)
                    {
                        liParams.Add(iInternalRevNo.ToString());
                        liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1017, liParams));
                        bUpdateDocPropertyOnly = true;
                    }
                    else
                    {
                        liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1001, liParams));
                    }
                }
                #endregion

                #region CORRESPONDENCE OPTIONS
                // Correspondence columns collect in dsCorrParams, which becomes the SET list of
                // statement 1004 further down. Only the first INPUT_DOC_CORRESPONDENCE row is
                // read, and without a row the set stays empty unless recipient lists are added
                // later.
                dsCorrParams = new DataSet();
                if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                {
                    DataRow drCorr = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0];

                    // iMailDirection comes from the input row, else from the stored
                    // correspondence. It stays -1 when neither has a value, and that -1 selects
                    // the else branch of the direction split below.
                    if (drCorr["MAIL_DIRECTION"] != DBNull.Value && drCorr["MAIL_DIRECTION"].ToString().Length > 0)
                    {
                        int.TryParse(drCorr["MAIL_DIRECTION"].ToString(), out iMailDirection);
                    }
                    else if (oDsDocDetails != null && oDsDocDetails.Tables.Count > 0 && oDsDocDetails.Tables.Contains("INPUT_DOC_CORRESPONDENCE") && oDsDocDetails.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsDocDetails.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"] != DBNull.Value && oDsDocDetails.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"].ToString().Length > 0)
                    {
                        int.TryParse(oDsDocDetails.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"].ToString(), out iMailDirection);
                    }

                    if (drCorr["MAIL_FROM"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "MAIL_FROM", CEnumerator.DBManager.DataTypes.String, drCorr["MAIL_FROM"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    // MAIL_TO, MAIL_CC and MAIL_BCC are written only when recipient rows are
                    // supplied. Editing other correspondence fields without a recipient list
                    // leaves the stored address columns unchanged.
                    if (oDsInput.Tables.Contains("CORRESPONDENCE_RECIPIENTS") && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count > 0)
                    {
                        if (drCorr["MAIL_TO"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "MAIL_TO", CEnumerator.DBManager.DataTypes.String, drCorr["MAIL_TO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (drCorr["MAIL_CC"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "MAIL_CC", CEnumerator.DBManager.DataTypes.String, drCorr["MAIL_CC"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (drCorr["MAIL_BCC"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "MAIL_BCC", CEnumerator.DBManager.DataTypes.String, drCorr["MAIL_BCC"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                    }
                    if (drCorr["MAIL_RECEIPT_DATE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "MAIL_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, drCorr["MAIL_RECEIPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["MAIL_SUBJECT"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "MAIL_SUBJECT", CEnumerator.DBManager.DataTypes.String, drCorr["MAIL_SUBJECT"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["MAIL_BODY"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "MAIL_BODY", CEnumerator.DBManager.DataTypes.String, drCorr["MAIL_BODY"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["MAIL_DIRECTION"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "MAIL_DIRECTION", CEnumerator.DBManager.DataTypes.Numeric, drCorr["MAIL_DIRECTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["REPLY_REQUIRED"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "REPLY_REQUIRED", CEnumerator.DBManager.DataTypes.Numeric, drCorr["REPLY_REQUIRED"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["HAS_ATTACHMENT"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "HAS_ATTACHMENT", CEnumerator.DBManager.DataTypes.Numeric, drCorr["HAS_ATTACHMENT"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["REPLY_STATUS"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "REPLY_STATUS", CEnumerator.DBManager.DataTypes.Numeric, drCorr["REPLY_STATUS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["GROUP_CAPTION"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "GROUP_CAPTION", CEnumerator.DBManager.DataTypes.String, drCorr["GROUP_CAPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["REPLAY_RECEIPT_DATE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "REPLAY_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, drCorr["REPLAY_RECEIPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["LETTER_DATE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "LETTER_DATE", CEnumerator.DBManager.DataTypes.DateTime, drCorr["LETTER_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["CORR_MODE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "CORR_MODE", CEnumerator.DBManager.DataTypes.Numeric, drCorr["CORR_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["CORR_SOURCE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "CORR_SOURCE", CEnumerator.DBManager.DataTypes.Numeric, drCorr["CORR_SOURCE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["IS_READ"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "IS_READ", CEnumerator.DBManager.DataTypes.Numeric, drCorr["IS_READ"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["UNIQUE_MAIL_ID"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "UNIQUE_MAIL_ID", CEnumerator.DBManager.DataTypes.String, drCorr["UNIQUE_MAIL_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["FETCH_MAIL_INFO_ID"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "FETCH_MAIL_INFO_ID", CEnumerator.DBManager.DataTypes.String, drCorr["FETCH_MAIL_INFO_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["TRACK_MAIL"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "TRACK_MAIL", CEnumerator.DBManager.DataTypes.Numeric, drCorr["TRACK_MAIL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["IS_CONFIDENTIAL"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.Numeric, drCorr["IS_CONFIDENTIAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["FETCH_MODE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "FETCH_MODE", CEnumerator.DBManager.DataTypes.Numeric, drCorr["FETCH_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["AGEING_DAYS_PRIORITY"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "AGEING_DAYS_PRIORITY", CEnumerator.DBManager.DataTypes.Numeric, drCorr["AGEING_DAYS_PRIORITY"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    // FOLLOWUP_DUE_DATE and COMMENTS also skip empty strings. Most other columns
                    // in this block write an empty non-DBNull value as given.
                    if (drCorr["FOLLOWUP_DUE_DATE"] != DBNull.Value && drCorr["FOLLOWUP_DUE_DATE"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "FOLLOWUP_DUE_DATE", CEnumerator.DBManager.DataTypes.DateTime, drCorr["FOLLOWUP_DUE_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["COMMENTS"] != DBNull.Value && drCorr["COMMENTS"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "COMMENTS", CEnumerator.DBManager.DataTypes.String, drCorr["COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["SHORT_MESSAGE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "SHORT_MESSAGE", CEnumerator.DBManager.DataTypes.String, drCorr["SHORT_MESSAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["ORIGINAL_FILE_ID"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "ORIGINAL_FILE_ID", CEnumerator.DBManager.DataTypes.Numeric, drCorr["ORIGINAL_FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (drCorr["USE_DISTRIBUTION_OPTION"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "USE_DISTRIBUTION_OPTION", CEnumerator.DBManager.DataTypes.Numeric, drCorr["USE_DISTRIBUTION_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }

                    // MAIL_DIRECTION 1 keeps EXPECTED_REPLY_RECEIPT_DATE, REPLAY_EXPECTED_FROM,
                    // REPLY_RECEIVED_BY and CORR_ISSUE_DATE, and nulls CORR_RECEIPT_DATE,
                    // TO_BE_REPLIED_BY and EXPECTED_REPLY_DATE. Any other direction, including -1,
                    // does the reverse. A change of direction therefore clears the other group in
                    // the same statement.
                    if (iMailDirection == 1)
                    {
                        if (drCorr["EXPECTED_REPLY_RECEIPT_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "EXPECTED_REPLY_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, drCorr["EXPECTED_REPLY_RECEIPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (drCorr["REPLAY_EXPECTED_FROM"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "REPLAY_EXPECTED_FROM", CEnumerator.DBManager.DataTypes.String, drCorr["REPLAY_EXPECTED_FROM"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (drCorr["REPLY_RECEIVED_BY"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "REPLY_RECEIVED_BY", CEnumerator.DBManager.DataTypes.String, drCorr["REPLY_RECEIVED_BY"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (drCorr["CORR_ISSUE_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "CORR_ISSUE_DATE", CEnumerator.DBManager.DataTypes.DateTime, drCorr["CORR_ISSUE_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        CSQLManager.MakeParm(ref dsCorrParams, "CORR_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCorrParams, "TO_BE_REPLIED_BY", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCorrParams, "EXPECTED_REPLY_DATE", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equals);
                    }
                    else
                    {
                        if (drCorr["CORR_RECEIPT_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "CORR_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, drCorr["CORR_RECEIPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (drCorr["TO_BE_REPLIED_BY"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "TO_BE_REPLIED_BY", CEnumerator.DBManager.DataTypes.String, drCorr["TO_BE_REPLIED_BY"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (drCorr["EXPECTED_REPLY_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsCorrParams, "EXPECTED_REPLY_DATE", CEnumerator.DBManager.DataTypes.DateTime, drCorr["EXPECTED_REPLY_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        CSQLManager.MakeParm(ref dsCorrParams, "EXPECTED_REPLY_RECEIPT_DATE", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCorrParams, "REPLAY_EXPECTED_FROM", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCorrParams, "REPLY_RECEIVED_BY", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCorrParams, "CORR_ISSUE_DATE", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equals);
                    }
                }

                // CORR_ID of the document's correspondence row. If it stays -1, the recipient
                // rebuild below is skipped, though the distribution file statements still use the
                // value.
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                oDBManager.GetFieldValue<decimal>("DOC_CORRESPONDENCE", "CORR_ID", ref CORR_ID, oDs);

                liRecipientSQL = new List<string>();
                liExtRecipientSQL = new List<string>();

                if (CORR_ID != decimal.MinusOne)
                {
                    // An empty or non-numeric CLEAR_ALL_CORRESPONDENCE_RECIPIENTS parses to 0.
                    // Only an explicit 1 clears the recipients when no new rows are sent.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLEAR_ALL_CORRESPONDENCE_RECIPIENTS"].ToString(), out iClearAllRecipients);

                    if (iClearAllRecipients == 1 || (oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"] != null && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count > 0))
                    {
                        // Remove old recipients
                        liParams = new List<string>();
                        // Either an explicit clear or a new list replaces the old recipients.
                        // Statements 2044 and 2045 receive the CORR_ID, and the three display
                        // lists are nulled through statement 1004. This nulling is queued into
                        // liSQL before the later 1004 that carries new values, so when new lists
                        // exist the later write wins.
                        liParams.Add(CORR_ID.ToString());
                        liRecipientSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 2044, liParams));
                        liRecipientSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 2045, liParams));

                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "RECIPIENTS_TO", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs, "RECIPIENTS_CC", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs, "RECIPIENTS_BCC", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equals);
                        sFiltColValueParams = string.Empty;
                        sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                        liParams = new List<string>();
                        liParams.Add(sFiltColValueParams);
                        liParams.Add(iDocID.ToString());
                        liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1004, liParams));
                    }

                    if (oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"] != null && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count > 0)
                    {
                        // Users
                        dsRecipientUsers = new DataSet();
                        // Distinct login names of internal recipients (RECIPIENTS_MODE 1) are each
                        // wrapped between the same marker strings with an N prefix. They are
                        // joined with commas so that one query, Wrench_FileManager 298, returns
                        // all the user rows. Field<int> on RECIPIENTS_MODE throws on DBNull, and
                        // the catch turns that into FAIL.
                        List<string> liLoginNames = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].AsEnumerable()
                            .Where(row => row.Field<int>("RECIPIENTS_MODE") == 1)
                            .Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("RECIPIENTS") + "*_NCS_SINGLE_QUOTES_*")
                            .Distinct()
                            .ToList();

                        if (liLoginNames != null && liLoginNames.Count > 0)
                        {
                            liParams = new List<string>();
                            liParams.Add(string.Join(",", liLoginNames));
                            dsRecipientUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_FileManager, 298, liParams), false);
                        }

                        // User groups
                        List<int?> liUserGroups = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].AsEnumerable()
                            .Where(row => row.Field<int>("RECIPIENTS_MODE") == 1 && row.Field<int?>("GROUP_ID").HasValue && row.Field<int?>("GROUP_ID") > 0 && row.Field<int>("GROUP_TYPE") == 2)
                            .Select(row => row.Field<int?>("GROUP_ID"))
                            .Distinct()
                            .ToList();

                        if (liUserGroups != null && liUserGroups.Count > 0)
                        {
                            liParams = new List<string>();
                            liParams.Add(string.Join<int?>(",", liUserGroups));
                            dsGroupUsers = new DataSet();
                            dsGroupUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_FileManager, 323, liParams), false);
                        }

                        // Distribution groups
                        List<int?> liDistributionGroups = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].AsEnumerable()
                            .Where(row => row.Field<int>("RECIPIENTS_MODE") == 1 && row.Field<int?>("GROUP_ID").HasValue && row.Field<int?>("GROUP_ID") > 0 && row.Field<int>("GROUP_TYPE") == 3)
                            .Select(row => row.Field<int?>("GROUP_ID"))
                            .Distinct()
                            .ToList();

                        if (liDistributionGroups != null && liDistributionGroups.Count > 0)
                        {
                            liParams = new List<string>();
                            liParams.Add(string.Join<int?>(",", liDistributionGroups));
                            dsDistributionGroups = new DataSet();
                            dsDistributionGroups = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_FileManager, 325, liParams), false);
                        }
                    }

                    // Each recipient row may produce an insert and a display name for the To, Cc
                    // or Bcc text, chosen by RECIPIENTS_TYPE 0, 1 or 2. Other type values still
                    // insert a row but add no text. The null test in the loop condition makes the
                    // loop run zero times when the table is absent.
                    for (int i = 0; oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"] != null && i < oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count; i++)
                    {
                        DataRow drRecipient = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[i];
                        oDrRow = null;
                        int.TryParse(drRecipient["RECIPIENTS_TYPE"].ToString(), out iRecipientsType);

                        if (Convert.ToInt32(drRecipient["RECIPIENTS_MODE"]) == 1)
                        {
                            dsParams = new DataSet();
                            CSQLManager.MakeParm(ref dsParams, "CORR_ID", CEnumerator.DBManager.DataTypes.Numeric, CORR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // Internal recipient rows go to CORRESPONDENCE_RECIPIENTS with the
                            // running SL_NO. GROUP_ID and GROUP_TYPE are passed as their text,
                            // which is empty for DBNull.
                            CSQLManager.MakeParm(ref dsParams, "RECIPIENTS_TYPE", CEnumerator.DBManager.DataTypes.Numeric, drRecipient["RECIPIENTS_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref dsParams, "RECIPIENTS", CEnumerator.DBManager.DataTypes.String, drRecipient["RECIPIENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            if (drRecipient["READ_STATUS"] != DBNull.Value || drRecipient["READ_STATUS"].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "READ_STATUS", CEnumerator.DBManager.DataTypes.Numeric, drRecipient["READ_STATUS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref dsParams, "READ_STATUS", CEnumerator.DBManager.DataTypes.Numeric, "0", CEnumerator.DBManager.DBOperators.Equals);
                            }
                            CSQLManager.MakeParm(ref dsParams, "SL_NO", CEnumerator.DBManager.DataTypes.Numeric, iSlNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref dsParams, "GROUP_ID", CEnumerator.DBManager.DataTypes.Numeric, drRecipient["GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref dsParams, "GROUP_TYPE", CEnumerator.DBManager.DataTypes.Numeric, drRecipient["GROUP_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            liRecipientSQL.Add(CSQLManager.GetSQL("CORRESPONDENCE_RECIPIENTS", dsParams));
                            iSlNo++;

                            // sSymbl marks group entries in the display text: "+" for GROUP_TYPE 2
                            // and "++" for GROUP_TYPE 3, while plain users get no prefix. oDrRow
                            // holds the matching lookup row, found by GROUP_ID for groups and by
                            // LOGIN_NAME for users. Single quotes are doubled so that the Select
                            // filter stays valid.
                            sSymbl = string.Empty;
                            int.TryParse(drRecipient["GROUP_TYPE"].ToString(), out iGroupType);
                            int.TryParse(drRecipient["GROUP_ID"].ToString(), out iGroupId);

                            if (iGroupId > 0 && iGroupType == 2)
                            {
                                sSymbl = "+";
                                if (dsGroupUsers != null && dsGroupUsers.Tables.Count > 0)
                                {
                                    oDrRow = dsGroupUsers.Tables[0].Select("GROUP_ID = " + iGroupId.ToString());
                                }
                            }
                            else if (iGroupId > 0 && iGroupType == 3)
                            {
                                sSymbl = "++";
                                if (dsDistributionGroups != null && dsDistributionGroups.Tables.Count > 0)
                                {
                                    oDrRow = dsDistributionGroups.Tables[0].Select("GROUP_ID = " + iGroupId.ToString());
                                }
                            }
                            else if (dsRecipientUsers != null && dsRecipientUsers.Tables.Count > 0)
                            {
                                oDrRow = dsRecipientUsers.Tables[0].Select("LOGIN_NAME = '" + drRecipient["RECIPIENTS"].ToString().Replace("'", "''") + "'");
                            }

                            // A group name is added to a list only once, compared
                            // case-insensitively including its prefix, while user names are
                            // appended every time. A recipient with no lookup match adds nothing.
                            // Example: two To rows for group Design of type 2 and one for user U1
                            // give "+Design,U1".
                            if (iRecipientsType == 0)
                            {
                                if (iGroupId > 0)
                                {
                                    if (oDrRow != null && oDrRow.Length != 0)
                                    {
                                        if (!sRecipientsTo.Split(',').ToList().Exists(x => x.ToUpper() == (sSymbl + oDrRow[0]["GROUP_NAME"].ToString()).ToUpper()))
                                        {
                                            sRecipientsTo = sRecipientsTo.Length == 0 ? sSymbl + oDrRow[0]["GROUP_NAME"].ToString() : sRecipientsTo + "," + sSymbl + oDrRow[0]["GROUP_NAME"].ToString();
                                        }
                                    }
                                }
                                else if (oDrRow != null && oDrRow.Length != 0)
                                {
                                    sRecipientsTo = sRecipientsTo.Length == 0 ? oDrRow[0]["USER_NAME"].ToString() : sRecipientsTo + "," + oDrRow[0]["USER_NAME"].ToString();
                                }
                            }
                            else if (iRecipientsType == 1)
                            {
                                if (iGroupId > 0)
                                {
                                    if (oDrRow != null && oDrRow.Length != 0)
                                    {
                                        if (!sRecipientsCC.Split(',').ToList().Exists(x => x.ToUpper() == (sSymbl + oDrRow[0]["GROUP_NAME"].ToString()).ToUpper()))
                                        {
                                            sRecipientsCC = sRecipientsCC.Length == 0 ? sSymbl + oDrRow[0]["GROUP_NAME"].ToString() : sRecipientsCC + "," + sSymbl + oDrRow[0]["GROUP_NAME"].ToString();
                                        }
                                    }
                                }
                                else if (oDrRow != null && oDrRow.Length != 0)
                                {
                                    sRecipientsCC = sRecipientsCC.Length == 0 ? oDrRow[0]["USER_NAME"].ToString() : sRecipientsCC + "," + oDrRow[0]["USER_NAME"].ToString();
                                }
                            }
                            else if (iRecipientsType == 2)
                            {
                                if (iGroupId > 0)
                                {
                                    if (oDrRow != null && oDrRow.Length != 0)
                                    {
                                        if (!sRecipientsBCC.Split(',').ToList().Exists(x => x.ToUpper() == (sSymbl + oDrRow[0]["GROUP_NAME"].ToString()).ToUpper()))
                                        {
                                            sRecipientsBCC = sRecipientsBCC.Length == 0 ? sSymbl + oDrRow[0]["GROUP_NAME"].ToString() : sRecipientsBCC + "," + sSymbl + oDrRow[0]["GROUP_NAME"].ToString();
                                        }
                                    }
                                }
                                else if (oDrRow != null && oDrRow.Length != 0)
                                {
                                    sRecipientsBCC = sRecipientsBCC.Length == 0 ? oDrRow[0]["USER_NAME"].ToString() : sRecipientsBCC + "," + oDrRow[0]["USER_NAME"].ToString();
                                }
                            }
                        }
                        else if (Convert.ToInt32(drRecipient["RECIPIENTS_MODE"]) == 2)
                        {
                            // External recipients (RECIPIENTS_MODE 2) are kept exactly as typed.
                            // One that already appears in the same list, compared
                            // case-insensitively, is skipped entirely, so no row is inserted and
                            // no serial number is used.
                            sExternalRecepient = drRecipient["RECIPIENTS"].ToString();

                            // Skip external recipients already listed
                            if ((iRecipientsType == 0 && sRecipientsTo.Length > 0 && sRecipientsTo.Split(',').ToList().Exists(x => x.ToUpper() == sExternalRecepient.ToUpper()))
                                || (iRecipientsType == 1 && sRecipientsCC.Length > 0 && sRecipientsCC.Split(',').ToList().Exists(x => x.ToUpper() == sExternalRecepient.ToUpper()))
                                || (iRecipientsType == 2 && sRecipientsBCC.Length > 0 && sRecipientsBCC.Split(',').ToList().Exists(x => x.ToUpper() == sExternalRecepient.ToUpper())))
                            {
                                continue;
                            }

                            dsParams = new DataSet();
                            // External rows go to CORRESPONDENCE_EXT_RECIPIENTS through
                            // liExtRecipientSQL. They are queued after the internal ones and share
                            // the same SL_NO sequence.
                            CSQLManager.MakeParm(ref dsParams, "CORR_ID", CEnumerator.DBManager.DataTypes.Numeric, CORR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref dsParams, "RECIPIENTS_TYPE", CEnumerator.DBManager.DataTypes.Numeric, drRecipient["RECIPIENTS_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref dsParams, "RECIPIENTS", CEnumerator.DBManager.DataTypes.String, sExternalRecepient, CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref dsParams, "SL_NO", CEnumerator.DBManager.DataTypes.Numeric, iSlNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            liExtRecipientSQL.Add(CSQLManager.GetSQL("CORRESPONDENCE_EXT_RECIPIENTS", dsParams));
                            iSlNo++;

                            if (iRecipientsType == 0)
                            {
                                sRecipientsTo = sRecipientsTo.Length == 0 ? sExternalRecepient : sRecipientsTo + "," + sExternalRecepient;
                            }
                            else if (iRecipientsType == 1)
                            {
                                sRecipientsCC = sRecipientsCC.Length == 0 ? sExternalRecepient : sRecipientsCC + "," + sExternalRecepient;
                            }
                            else if (iRecipientsType == 2)
                            {
                                sRecipientsBCC = sRecipientsBCC.Length == 0 ? sExternalRecepient : sRecipientsBCC + "," + sExternalRecepient;
                            }
                        }
                    }
                }

                // Distribution option files
                if (oDsInput.Tables.Contains("INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE") && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count > 0)
                {
                    // Removal rows are queued only when DOC_TYPE, IDOC_ID and FILE_ID all parse as
                    // integers; other rows are skipped without a message. Statement 2063 receives
                    // the CORR_ID and those three values.
                    for (int i = 0; i < oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count; i++)
                    {
                        DataRow drRemove = oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i];
                        int iRemoveDocType, iRemoveDocId, iRemoveFileId;
                        if (int.TryParse(drRemove["DOC_TYPE"].ToString(), out iRemoveDocType) && int.TryParse(drRemove["IDOC_ID"].ToString(), out iRemoveDocId) && int.TryParse(drRemove["FILE_ID"].ToString(), out iRemoveFileId))
                        {
                            liParams = new List<string>();
                            liParams.Add(CORR_ID.ToString());
                            liParams.Add(iRemoveDocType.ToString());
                            liParams.Add(iRemoveDocId.ToString());
                            liParams.Add(iRemoveFileId.ToString());
                            liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 2063, liParams));
                        }
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD") && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count; i++)
                    {
                        DataRow drAdd = oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i];
                        dsParams = new DataSet();
                        // Each added distribution file takes a fresh CORR_DISTRIBUTION_FILES_ID
                        // from GetNextId, one call per row. IDOC_ID and FILE_ID are optional,
                        // while IS_CHECKED and REMARKS are always passed as their text.
                        CSQLManager.MakeParm(ref dsParams, "CORR_DISTRIBUTION_FILES_ID", CEnumerator.DBManager.DataTypes.Numeric, GetNextId(CEnumerator.Document.Identifiers.CORR_DISTRIBUTION_FILES_ID, 1).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsParams, "CORR_ID", CEnumerator.DBManager.DataTypes.Numeric, CORR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsParams, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Numeric, drAdd["DOC_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (drAdd["IDOC_ID"] != DBNull.Value && drAdd["IDOC_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, drAdd["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (drAdd["FILE_ID"] != DBNull.Value && drAdd["FILE_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParams, "FILE_ID", CEnumerator.DBManager.DataTypes.Numeric, drAdd["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        CSQLManager.MakeParm(ref dsParams, "IS_CHECKED", CEnumerator.DBManager.DataTypes.Numeric, drAdd["IS_CHECKED"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsParams, "REMARKS", CEnumerator.DBManager.DataTypes.String, drAdd["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        liSQL.Add(CSQLManager.GetSQL("CORRESPONDENCE_DISTRIBUTION_OPTION_FILES", dsParams));
                    }
                }

                if (sRecipientsCC.Length > 0 || sRecipientsTo.Length > 0 || sRecipientsBCC.Length > 0)
                {
                    // Each display list is capped at 1020 characters plus "...", so the stored
                    // text is at most 1023 characters. Example: a 1500-character To list keeps its
                    // first 1020 characters and ends in "...". The cut may fall inside a name.
                    if (sRecipientsTo.Length > 1020)
                    {
                        sRecipientsTo = sRecipientsTo.Substring(0, 1020);
                        sRecipientsTo += "...";
                    }
                    if (sRecipientsCC.Length > 1020)
                    {
                        sRecipientsCC = sRecipientsCC.Substring(0, 1020);
                        sRecipientsCC += "...";
                    }
                    if (sRecipientsBCC.Length > 1020)
                    {
                        sRecipientsBCC = sRecipientsBCC.Substring(0, 1020);
                        sRecipientsBCC += "...";
                    }

                    oDs = new DataSet();
                    if (sRecipientsTo.Length > 0)
                    {
                        // Lists go into dsCorrParams only when non-empty. Combined with the
                        // earlier nulling statement, a replaced list that resolves to no names
                        // ends up null.
                        CSQLManager.MakeParm(ref dsCorrParams, "RECIPIENTS_TO", CEnumerator.DBManager.DataTypes.String, sRecipientsTo, CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (sRecipientsCC.Length > 0)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "RECIPIENTS_CC", CEnumerator.DBManager.DataTypes.String, sRecipientsCC, CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (sRecipientsBCC.Length > 0)
                    {
                        CSQLManager.MakeParm(ref dsCorrParams, "RECIPIENTS_BCC", CEnumerator.DBManager.DataTypes.String, sRecipientsBCC, CEnumerator.DBManager.DBOperators.Equals);
                    }
                }

                if (dsCorrParams != null && dsCorrParams.Tables.Count > 0 && dsCorrParams.Tables[0].Rows.Count > 0)
                {
                    sFiltColValueParams = string.Empty;
                    // The correspondence SET list runs as statement 1004 against the document id.
                    // It is queued after the main document update and after any nulling of the
                    // lists.
                    sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsCorrParams);
                    liParams = new List<string>();
                    liParams.Add(sFiltColValueParams);
                    liParams.Add(iDocID.ToString());
                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1004, liParams));
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"] != DBNull.Value || (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"] != DBNull.Value))
                {
                    // Statement 1033 with the document id is queued whenever a description or mail
                    // subject was supplied, the same condition under which DOC_DESCRIPTION was set
                    // above.
                    liParams = new List<string>();
                    liParams.Add(iDocID.ToString());
                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1033, liParams));
                }

                if (liRecipientSQL.Count > 0)
                {
                    // Recipient statements are appended last. Deletes 2044 and 2045 therefore run
                    // before the inserts built in the loop, and internal inserts run before
                    // external ones.
                    liSQL.AddRange(liRecipientSQL);
                }

                if (liExtRecipientSQL.Count > 0)
                {
                    liSQL.AddRange(liExtRecipientSQL);
                }
                #endregion

                if (!CanModifyOldRevision && liSQL.Count > 0)
                {
                    // LAST_EDITED_BY and LAST_EDITED_ON are stamped by a second 1001 statement.
                    // This happens only when something else was queued and the current revision is
                    // being edited, so an old-revision edit never touches these columns.
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, sUpdatedOn, CEnumerator.DBManager.DBOperators.Equals);
                    sFiltColValueParams = string.Empty;
                    sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                    liParams = new List<string>();
                    liParams.Add(sFiltColValueParams);
                    liParams.Add(iDocID.ToString());
                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1001, liParams));
                }

                int iScanFileId = -1;
                // SCAN_DOC_TYPE sets DOC_TYPE on the file whose id is in _FILE_ID_. The _FILE_ID_
                // column is read whenever SCAN_DOC_TYPE exists, and nothing is queued when its
                // text does not parse.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SCAN_DOC_TYPE") && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["_FILE_ID_"].ToString(), out iScanFileId))
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SCAN_DOC_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                    liParams = new List<string>();
                    liParams.Add(sFiltColValueParams);
                    liParams.Add(iScanFileId.ToString());
                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1007, liParams));
                }

                if (liSQL.Count > 0)
                {
                    // All queued statements run in one ExecuteSQL call inside the open
                    // transaction. A FAIL returns, and the finally block rolls back.
                    if (oDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.FAIL)
                    {
                        eRetVal = CEnumerator.ReturnCode.FAIL;
                        return eRetVal;
                    }

                    // Inheritance from linked tasks or documents is attempted only when
                    // GetInheritPropertiesFromInput returns true, and only after the document row
                    // holds the new values. A failed inheritance is hard.
                    if (GetInheritPropertiesFromInput(CEnumerator.Objects.DOCUMENT, iDocID, oDsInput.Tables["INPUT_MAIN"]) && InheritPropertiesFromLinkedTaskORDocuments(CEnumerator.Objects.DOCUMENT, iDocID) == CEnumerator.ReturnCode.FAIL)
                    {
                        eRetVal = CEnumerator.ReturnCode.FAIL;
                        return eRetVal;
                    }
                }

                // Resolve the document number of the linked task
                dsDocTask = new DataSet();
                liParams = new List<string>();
                liParams.Add(iDocID.ToString());
                // Only TASK_ID is selected from query RIS 111. The first row's task, when above 0,
                // is passed to ResolveDocumentNumber, whose failure is hard. This runs even when
                // no statement was queued above.
                liSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_RIS, 111), "TASK_ID"), Parameter = liParams });
                dsDocTask = oDBManager.GetData(liSQLs, false);

                if (dsDocTask != null && dsDocTask.Tables.Count > 0 && dsDocTask.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsDocTask.Tables[0].Rows[0]["TASK_ID"].ToString(), out taskID);
                }

                if (taskID > 0 && ResolveDocumentNumber(iDocID, taskID) == CEnumerator.ReturnCode.FAIL)
                {
                    eRetVal = CEnumerator.ReturnCode.FAIL;
                    return eRetVal;
                }

                // The edit is recorded in the affectivity details even when nothing was written.
                oDTools.FillAffectivityDetails(ref dtAffectivityDetails, iProcessId, iDocID, CEnumerator.Objects.DOCUMENT, CEnumerator.Document.Operations.Edit, "document edit");

                #region -------- CUSTOM PROPERTIES ---------
                // SKIP_CUSTOM_PROPERTY "1" bypasses this whole region, including the
                // mandatory-property check. The updates this method pushes to a task's other
                // documents set it.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {
                    bSkipCustomProperty = true;
                }
                else
                {
                    bSkipCustomProperty = false;
                }

                if (!bSkipCustomProperty)
                {
                    if (oDsInput.Tables.Contains("DOCUMENT_CUSTOM_PROPERTY") && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                        oCustomProperties = new CCustomProperties(ref moBaton);
                        dsSaveCustomProperties = oCustomProperties.GetSchemaSaveCustomProperties();
                        foundRows = null;
                        // Only rows for this document (OBJECT_TYPE DOCUMENT and OBJECT_ID iDocID)
                        // are saved; rows for other objects are ignored here. Merging the selected
                        // rows into a new DataSet gives a table to iterate without touching the
                        // input.
                        foundRows = oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)CEnumerator.Objects.DOCUMENT + " AND OBJECT_ID = " + iDocID);

                        if (foundRows != null && foundRows.Length != 0)
                        {
                            dsCustomProperties = new DataSet();
                            dsCustomProperties.Merge(foundRows);

                            oDataRow = null;
                            // The save input has one INPUT_MAIN row for the document, with
                            // OBJECT_REV_NO set only for an old-revision edit. It has one
                            // INPUT_PROPERTIES row per property, carrying CHAR_FIELD, CHAR_VALUE
                            // and LOV_ID.
                            oDataRow = dsSaveCustomProperties.Tables["INPUT_MAIN"].NewRow();
                            oDataRow["PROCESS_ID"] = 1;
                            oDataRow["OBJECT_ID"] = iDocID;
                            oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.DOCUMENT;
                            if (CanModifyOldRevision)
                            {
                                oDataRow["OBJECT_REV_NO"] = iInternalRevNo;
                            }
                            dsSaveCustomProperties.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                            for (int i = 0; i < dsCustomProperties.Tables[0].Rows.Count; i++)
                            {
                                oDataRow = null;
                                oDataRow = dsSaveCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();
                                oDataRow["PROCESS_ID"] = 1;
                                oDataRow["CHAR_FIELD"] = dsCustomProperties.Tables[0].Rows[i]["CHAR_FIELD"];
                                oDataRow["CHAR_VALUE"] = dsCustomProperties.Tables[0].Rows[i]["CHAR_VALUE"];
                                oDataRow["LOV_ID"] = dsCustomProperties.Tables[0].Rows[i]["LOV_ID"];
                                dsSaveCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(oDataRow);
                            }
                            // AcceptChanges marks every built row as Unchanged before the set is
                            // handed to SaveCustomProperties by reference.
                            dsSaveCustomProperties.AcceptChanges();

                            // A copy of the property rows is taken for the checklist pass before
                            // the save receives the set by reference.
                            dtCustomPropertyInput = dsSaveCustomProperties.Tables["INPUT_PROPERTIES"].Copy();
                            oChecklist.RemoveAllExistingCustomPropertyColumnNames(dtCustomPropertyInput, (int)CEnumerator.Objects.DOCUMENT, iDocID, iInternalRevNo);

                            // A failed save is hard and returns FAIL.
                            if (oCustomProperties.SaveCustomProperties(ref dsSaveCustomProperties) != CEnumerator.ReturnCode.PASS)
                            {
                                eRetVal = CEnumerator.ReturnCode.FAIL;
                                return eRetVal;
                            }

                            // Saved properties mark the drive copy for a refresh in the drive
                            // region.
                            bManageWrenchDrive = true;

                            dsParams = new DataSet();
                            CSQLManager.MakeParm(ref dsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // ORDER_ID is read from DOC_INFO, which by now holds any ORDER_ID
                            // written above. For an order above 0, a failed read of
                            // SYNCH_INHERITED_CUSTOM_PROPERTY is a hard failure. Without an order
                            // the flag stays -1 and no sync happens.
                            oDBManager.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref iORDER_ID, dsParams);

                            if (iORDER_ID > 0)
                            {
                                dsParams = new DataSet();
                                CSQLManager.MakeParm(ref dsParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, iORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (oDBManager.GetFieldValue<int>("ORDER_MASTER", "SYNCH_INHERITED_CUSTOM_PROPERTY", ref iSynchInheritedProp, dsParams) != CEnumerator.ReturnCode.PASS)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 280, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                                    eRetVal = CEnumerator.ReturnCode.FAIL;
                                    return eRetVal;
                                }
                            }

                            // Copy the properties to the order tasks of this document
                            if (iSynchInheritedProp == 1)
                            {
                                // With sync on, each task from query 353 receives the same
                                // property values and is saved as an MKTTASK object, one task at a
                                // time; the first failing save ends the method. liSQL is reused as
                                // a fresh list because the main batch has already run.
                                liSQL = new List<string>();
                                liParams = new List<string>();
                                liParams.Add(iDocID.ToString());
                                liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 353, liParams));
                                dsOrderTasks = new DataSet();
                                dsOrderTasks = oDBManager.GetData(liSQL, false);

                                if (dsOrderTasks != null && dsOrderTasks.Tables.Count > 0 && dsOrderTasks.Tables[0].Rows.Count > 0)
                                {
                                    for (int i = 0; i < dsOrderTasks.Tables[0].Rows.Count; i++)
                                    {
                                        int.TryParse(dsOrderTasks.Tables[0].Rows[i]["TASK_ID"].ToString(), out taskID);

                                        oCustomProperties = new CCustomProperties(ref moBaton);
                                        dsSaveCustomProperties = oCustomProperties.GetSchemaSaveCustomProperties();
                                        foundRows = null;
                                        oDataRow = null;
                                        oDataRow = dsSaveCustomProperties.Tables["INPUT_MAIN"].NewRow();
                                        oDataRow["PROCESS_ID"] = 1;
                                        oDataRow["OBJECT_ID"] = taskID;
                                        oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.MKTTASK;
                                        dsSaveCustomProperties.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                                        for (int iProp = 0; iProp < dsCustomProperties.Tables[0].Rows.Count; iProp++)
                                        {
                                            oDataRow = null;
                                            oDataRow = dsSaveCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();
                                            oDataRow["PROCESS_ID"] = 1;
                                            // Field names map from the document set to the task
                                            // set by replacing every "_000" with "_001". Example:
                                            // X_000 becomes X_001, and a name holding "_000" twice
                                            // has both replaced.
                                            oDataRow["CHAR_FIELD"] = dsCustomProperties.Tables[0].Rows[iProp]["CHAR_FIELD"].ToString().Replace("_000", "_001");
                                            oDataRow["CHAR_VALUE"] = dsCustomProperties.Tables[0].Rows[iProp]["CHAR_VALUE"];
                                            oDataRow["LOV_ID"] = dsCustomProperties.Tables[0].Rows[iProp]["LOV_ID"];
                                            dsSaveCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(oDataRow);
                                        }
                                        dsSaveCustomProperties.AcceptChanges();

                                        if (oCustomProperties.SaveCustomProperties(ref dsSaveCustomProperties) != CEnumerator.ReturnCode.PASS)
                                        {
                                            eRetVal = CEnumerator.ReturnCode.FAIL;
                                            return eRetVal;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"] == DBNull.Value || sNewRevNoValue.Trim().Length < 1 || sNewRevNoValue == sOldRevNoValue)
                    {
                        // When no property table or an empty one was sent, mandatory properties
                        // are checked only if this call did not revise: REV_NO_VALUE is DBNull,
                        // blank or unchanged. A missing mandatory property is a hard failure,
                        // reported in PROCESS_DETAILS with sAppl cleared.
                        oCustomProperties = new CCustomProperties(ref moBaton);
                        if (oCustomProperties.CheckMandatoryCustomProperties(iDocID, iInternalRevNo, CEnumerator.Objects.DOCUMENT, -1) != CEnumerator.ReturnCode.PASS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_CustomProperties, 76, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                            sAppl = string.Empty;
                            oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                            eRetVal = CEnumerator.ReturnCode.FAIL;
                            return eRetVal;
                        }
                    }
                }
                #endregion

                ////////// DOCUMENT AUDIT ////////// 
                ManageLog(oDsInput, oDsDocDetails);

                // For an old-revision edit, the audit text is prefixed with a note naming the
                // current REV_NO_VALUE from DOC_INFO. Example: "Old revision has been modified
                // while current revision is C." followed by a line break. A failed read is hard.
                if (CanModifyOldRevision)
                {
                    dsParams = new DataSet();
                    CSQLManager.MakeParm(ref dsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetFieldValue<string>("DOC_INFO", "REV_NO_VALUE", ref sCurrentRevNoValue, dsParams) == CEnumerator.ReturnCode.FAIL)
                    {
                        eRetVal = CEnumerator.ReturnCode.FAIL;
                        return eRetVal;
                    }
                    sOldRevisionNote = "Old revision has been modified while current revision is " + sCurrentRevNoValue + ". \n";
                }

                // The audit text is whatever moBaton.AuditChange holds after ManageLog, joined
                // with single spaces. An empty result writes no Edit log entry.
                liAuditChange = moBaton.AuditChange;
                sAuditChanges = string.Join(" ", liAuditChange);

                if (CanModifyOldRevision)
                {
                    sAuditChanges = sOldRevisionNote + sAuditChanges;
                }

                if (sAuditChanges.Length != 0)
                {
                    // Revision, version and file numbers for the log come from the stored details,
                    // read before this edit, even when Revise ran above. A failed log is hard.
                    int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString(), out iInternalRevNo);
                    int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                    int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out DocFileID);

                    if (LogOperation(CEnumerator.Document.Operations.Edit, iDocID, DocFileID, iInternalRevNo, iVersionNo, sAuditChanges) == CEnumerator.ReturnCode.FAIL)
                    {
                        eRetVal = CEnumerator.ReturnCode.FAIL;
                        return eRetVal;
                    }
                }

                // AuditChange is cleared after logging, so entries do not carry into the next
                // operation on the same baton, including the updates of sibling documents below.
                moBaton.AuditChange.Clear();

                if (bUpdateDocPropertyOnly)
                {
                    // Properties-only mode ends here with PASS, leaving commit to the finally
                    // block. Callers, sibling updates and every old-revision edit enter it. An
                    // old-revision edit first copies the client response to the transmittal of
                    // that revision.
                    if (CanModifyOldRevision)
                    {
                        dsTransDetails = new DataSet();
                        liParams = new List<string>();
                        liParams.Add(iDocID.ToString());
                        liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString());
                        // The transmittal of the edited revision comes from Radar query 37, using
                        // the INT_REV_NO the caller sent.
                        dsTransDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_Radar, 37, liParams), false);

                        if (dsTransDetails != null && dsTransDetails.Tables.Count > 0 && dsTransDetails.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsTransDetails.Tables[0].Rows[0]["TRANS_STATUS"].ToString(), out iTransStatus);
                            int.TryParse(dsTransDetails.Tables[0].Rows[0]["TRANS_ID"].ToString(), out iTransId);

                            if (iTransId > 0)
                            {
                                oDs = new DataSet();
                                // A transmittal with status 0 and an EXPECTED_RCPT_DATE gets only
                                // EXPECTED_RECEIVE_BACK_DATE, passed as the text received. In any
                                // other case APP_STAT_CODE, CLIENT_REF and RECIVE_BACK_ON are
                                // copied when present.
                                if (iTransStatus == 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RCPT_DATE"] != DBNull.Value)
                                {
                                    CSQLManager.MakeParm(ref oDs, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RCPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                else
                                {
                                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                                    {
                                        CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] != DBNull.Value)
                                    {
                                        CSQLManager.MakeParm(ref oDs, "CLIENT_REF", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value)
                                    {
                                        CSQLManager.MakeParm(ref oDs, "RECIVE_BACK_ON", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                }
                                sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                                liSQL = new List<string>();
                                liParams = new List<string>();
                                liParams.Add(sFiltColValueParams);
                                liParams.Add(iTransId.ToString());
                                liParams.Add(iDocID.ToString());
                                liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString());

                                // Nothing runs when no pair was collected. Statement 1018 is added
                                // only when an APP_STAT_CODE is present. A failed run is soft:
                                // bUpdateTransmittal is cleared, and the finally block then rolls
                                // back.
                                if (sFiltColValueParams.Length > 0)
                                {
                                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_Radar, 1002, liParams));

                                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                                    {
                                        liParams = new List<string>();
                                        liParams.Add(iTransId.ToString());
                                        liParams.Add(iDocID.ToString());
                                        liParams.Add(oDsInput.Tables[0].Rows[0]["INT_REV_NO"].ToString());
                                        liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString());
                                        liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_Radar, 1018, liParams));
                                    }

                                    if (oDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.FAIL)
                                    {
                                        oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                                        bUpdateTransmittal = false;
                                    }
                                }
                            }
                        }
                    }

                    eRetVal = CEnumerator.ReturnCode.PASS;
                    return eRetVal;
                }

                // Update document (Defaults)
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] == DBNull.Value)
                {
                    // From here the input row is completed from the stored details: each of these
                    // columns that is DBNull takes the stored value. The update statement has
                    // already run, so nothing more is written by this. The filled values only feed
                    // the comparisons and propagation below, where an omitted column therefore
                    // counts as unchanged.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"] == DBNull.Value)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"] = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"];
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"] != DBNull.Value)
                {
                    // The description is also written separately, by statement 1009 with the
                    // document id. A failure there is soft and clears bUpdateDocmentTitle.
                    string DOC_DESCRIPTION = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString();

                    liSQL = new List<string>();
                    liParams = new List<string>();

                    sFiltColValueParams = String.Empty;
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, DOC_DESCRIPTION, CEnumerator.DBManager.DBOperators.Equals);

                    sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                    liParams.Add(sFiltColValueParams);
                    liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString());

                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1009, liParams));

                    if (oDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.FAIL)
                    {
                        bUpdateDocmentTitle = false;
                    }
                }

                // PROCESS_ID, the trimmed DOC_NO (filled from stored details when omitted) and the
                // step name label every PROCESS_DETAILS entry written from here on.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                sTargetFullName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim();
                sAppl = "update document";

                // Obsolete Doc
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"].ToString().Trim().Length > 0)
                {
                    // A past END_OF_LIFE obsoletes the document at once, unless the stored
                    // DOC_STATUS is already 4. Example: END_OF_LIFE yesterday with a stored status
                    // of 1 calls Obsolete with empty comments, while a future date is only stored.
                    // A failed Obsolete is soft.
                    DateTime.TryParse(sUpdatedOn, out CurrentDateTime);
                    DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"].ToString(), out ToBeObsoletedOn);

                    int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"].ToString(), out iOldDocStatus);
                    if (iOldDocStatus != 4 && ToBeObsoletedOn < CurrentDateTime)
                    {
                        oDsObsolete = GetSchemaObsolete();
                        dr = oDsObsolete.Tables["INPUT_MAIN"].NewRow();
                        dr["PROCESS_ID"] = 1;
                        dr["IDOC_ID"] = iDocID;
                        dr["OBSOLETE_COMMENTS"] = string.Empty;
                        oDsObsolete.Tables["INPUT_MAIN"].Rows.Add(dr);
                        if (Obsolete(oDsObsolete) != CEnumerator.ReturnCode.PASS)
                        {
                            oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                            bObsoleteDoc = false;
                        }
                        else
                        {
                            oDTools.FillAffectivityDetails(ref dtAffectivityDetails, iProcessId, iDocID, CEnumerator.Objects.DOCUMENT, CEnumerator.Document.Operations.Obsolete, "document obsolete");
                        }
                    }
                }

                #region ------------- LINKED TASK ---------------
                // DocGenoKey is the new GENO_KEY, filled from the stored value when omitted;
                // TaskGenoKey holds the stored document GENO_KEY. A difference between them marks
                // both a task check and a drive refresh.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out DocGenoKey);
                int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out TaskGenoKey);

                bCheckTask = false;

                // INHERIT_DOC_GENO_KEY_ON_AUTO_LINK equal to 1 lets a changed GENO_KEY reach a
                // linked task that is not a document task.
                oDBManager.GetFieldValue<int>("CONFIG_WBS", "INHERIT_DOC_GENO_KEY_ON_AUTO_LINK", ref Auto_Link_Prop_Exists, null);

                // Get if any Task exists for This Document
                dsDocument = new DataSet();
                liParams = new List<string>();
                liParams.Add(iDocID.ToString());
                // Two queries run in one call: RIS 189 lists this document's task link rows, and
                // rows from RIS 187 decide whether the task's workflow is looked up.
                liSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_RIS, 189), Parameter = liParams });
                liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_RIS, 187), Parameter = liParams });
                dsDocument = oDBManager.GetData(liSQLs, false);

                // The task counts as single-document when rows exist and none has an OBJECT_ID
                // other than this document. Only then is the workflow of the first row's task
                // fetched. A positive GetObjectWF result sets bTaskHasWorkflow.
                if (dsDocument != null && dsDocument.Tables.Count > 0 && dsDocument.Tables[0].Rows.Count > 0 && dsDocument.Tables[0].Select("OBJECT_ID <>" + iDocID.ToString()).Length == 0)
                {
                    bSingleDocTask = true;

                    if (dsDocument.Tables.Count > 1 && dsDocument.Tables[1].Rows.Count > 0)
                    {
                        taskID = -1;
                        int.TryParse(dsDocument.Tables[0].Rows[0]["TASK_ID"].ToString(), out taskID);

                        if (oWorkflow.GetObjectWF(CEnumerator.Objects.MKTTASK, taskID, true) > 0)
                        {
                            bTaskHasWorkflow = true;
                        }
                    }
                }

                // The chain stops at the first column found changed. Numbers, approval code, sheet
                // and GENO_KEY always count. Internal status and the internal revision flag count
                // only for a single-document task. The client response columns count only when the
                // task has a workflow. A match that fails its task condition still ends the chain.
                // RECIVE_BACK_ON is compared to the minute.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["DOC_NO"] == DBNull.Value) || (oDsDocDetails.Tables[0].Rows[0]["DOC_NO"] != DBNull.Value && oDsDocDetails.Tables[0].Rows[0]["DOC_NO"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim())))
                {
                    bCheckTask = true;
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["CLIENT_DOC_NO"] == DBNull.Value) || (oDsDocDetails.Tables[0].Rows[0]["CLIENT_DOC_NO"] != DBNull.Value && oDsDocDetails.Tables[0].Rows[0]["CLIENT_DOC_NO"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString().Trim())))
                {
                    bCheckTask = true;
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["VENDOR_DOC_NO"] == DBNull.Value) || (oDsDocDetails.Tables[0].Rows[0]["VENDOR_DOC_NO"] != DBNull.Value && oDsDocDetails.Tables[0].Rows[0]["VENDOR_DOC_NO"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString().Trim())))
                {
                    bCheckTask = true;
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["APR_REQ_CODE"] == DBNull.Value) || (oDsDocDetails.Tables[0].Rows[0]["APR_REQ_CODE"] != DBNull.Value && oDsDocDetails.Tables[0].Rows[0]["APR_REQ_CODE"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString().Trim())))
                {
                    bCheckTask = true;
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["SHEET_NO"] == null) || (oDsDocDetails.Tables[0].Rows[0]["SHEET_NO"] != null && oDsDocDetails.Tables[0].Rows[0]["SHEET_NO"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Trim())))
                {
                    bCheckTask = true;
                }
                else if (DocGenoKey != TaskGenoKey)
                {
                    bCheckTask = true;
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["INT_APPR_STATUS_CODE"] == null) || (oDsDocDetails.Tables[0].Rows[0]["INT_APPR_STATUS_CODE"] != null && oDsDocDetails.Tables[0].Rows[0]["INT_APPR_STATUS_CODE"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString().Trim())))
                {
                    if (bSingleDocTask)
                    {
                        bCheckTask = true;
                    }
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["REV_REQ_INTERNAL"] == null) || (oDsDocDetails.Tables[0].Rows[0]["REV_REQ_INTERNAL"] != null && oDsDocDetails.Tables[0].Rows[0]["REV_REQ_INTERNAL"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString().Trim())))
                {
                    if (bSingleDocTask)
                    {
                        bCheckTask = true;
                    }
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["APP_STAT_CODE"] == null) || (oDsDocDetails.Tables[0].Rows[0]["APP_STAT_CODE"] != null && oDsDocDetails.Tables[0].Rows[0]["APP_STAT_CODE"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Trim())))
                {
                    if (bTaskHasWorkflow)
                    {
                        bCheckTask = true;
                    }
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["CLIENT_REF"] == null) || (oDsDocDetails.Tables[0].Rows[0]["CLIENT_REF"] != null && oDsDocDetails.Tables[0].Rows[0]["CLIENT_REF"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString().Trim())))
                {
                    if (bTaskHasWorkflow)
                    {
                        bCheckTask = true;
                    }
                }
                else if (!oDTools.CompareDates(oDsInput.Tables[0].Rows[0], oDsDocDetails.Tables[0].Rows[0], "RECIVE_BACK_ON", "RECIVE_BACK_ON", CEnumerator.TimeAccuracy.Minute))
                {
                    if (bTaskHasWorkflow)
                    {
                        bCheckTask = true;
                    }
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["REV_REQ"] == null) || (oDsDocDetails.Tables[0].Rows[0]["REV_REQ"] != null && oDsDocDetails.Tables[0].Rows[0]["REV_REQ"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString().Trim())))
                {
                    if (bTaskHasWorkflow)
                    {
                        bCheckTask = true;
                    }
                }

                if (DocGenoKey != TaskGenoKey)
                {
                    // A GENO_KEY change always refreshes the drive copy, whether or not a task is
                    // linked.
                    bManageWrenchDrive = true;
                }

                if (bCheckTask)
                {
                    dsDocTask = new DataSet();
                    liParams = new List<string>();
                    liParams.Add(iDocID.ToString());
                    // Task rows come from RIS 111, one per document attached to the task. Only the
                    // first row supplies the old task values used below.
                    dsDocTask = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_RIS, 111, liParams), false);

                    if (dsDocTask != null && dsDocTask.Tables.Count > 0 && dsDocTask.Tables[0].Rows.Count > 0)
                    {
                        oDsTask = new DataSet();
                        sameDocumentTask = false;
                        bUpdateTaskDetails = false;
                        bUpdateDocForTask = false;
                        bEditDocNum = false;
                        bEditClientDocNum = false;
                        bEditVendorDocNum = false;
                        bEditSheetNo = false;

                        // The EDIT schema must come back with at least two tables. Otherwise the
                        // task step is a soft failure and the task is left untouched.
                        if (oWBS.GetInputSchemaManageTask(CEnumerator.Task.Operations.EDIT, ref oDsTask) == CEnumerator.ReturnCode.FAIL || oDsTask == null || oDsTask.Tables.Count < 2)
                        {
                            oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                            bUpdateTask = false;
                        }
                        else
                        {
                            #region SETUP THE IMPORTANT VALUES
                            is_documentTask = -1;
                            taskID = -1;
                            iTaskDocGenoKey = -1;
                            old_doc_no = dsDocTask.Tables[0].Rows[0]["TASK_DOC_NO"].ToString();
                            old_task_client_doc_no = dsDocTask.Tables[0].Rows[0]["TASK_CLIENT_DOC_NO"].ToString();
                            old_task_vendor_doc_no = dsDocTask.Tables[0].Rows[0]["TASK_VENDOR_DOC_NO"].ToString();
                            old_sheet_no = dsDocTask.Tables[0].Rows[0]["SHEET_NO"].ToString();
                            old_apr_req_code = dsDocTask.Tables[0].Rows[0]["APR_REQ_CODE"].ToString();
                            old_task_name = dsDocTask.Tables[0].Rows[0]["TASK_NAME"].ToString();
                            old_int_status = dsDocTask.Tables[0].Rows[0]["TASK_INT_APPR_STATUS_CODE"].ToString();
                            old_app_status = dsDocTask.Tables[0].Rows[0]["APP_STATUS_CODE"].ToString();
                            old_client_ref = dsDocTask.Tables[0].Rows[0]["CLIENT_REF"].ToString();
                            old_recive_back_datetime = dsDocTask.Tables[0].Rows[0]["RECIVE_BACK_ON"].ToString();
                            old_rev_req = dsDocTask.Tables[0].Rows[0]["REV_REQ"].ToString();
                            int.TryParse(dsDocTask.Tables[0].Rows[0]["TASK_ID"].ToString(), out taskID);
                            int.TryParse(dsDocTask.Tables[0].Rows[0]["DOC_GENO_KEY"].ToString(), out iTaskDocGenoKey);
                            int.TryParse(dsDocTask.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString(), out is_documentTask);
                            int.TryParse(dsDocTask.Tables[0].Rows[0]["TASK_REV_REQ_INTERNAL"].ToString(), out old_rev_req_internal);
                            #endregion

                            // IS_DOCUMENTTASK 1 marks a document task. For such a task a changed
                            // GENO_KEY is always copied to DOC_GENO_KEY.
                            if (is_documentTask == 1)
                            {
                                sameDocumentTask = true;
                            }

                            // The task edit runs with SKIP_EDIT_SECURITY 1, and both rows use the
                            // task id as their PROCESS_ID.
                            if (!oDsTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                            {
                                oDsTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                            }

                            dr = oDsTask.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = taskID;
                            dr["TASK_ID"] = taskID;
                            dr["SKIP_EDIT_SECURITY"] = 1;
                            oDsTask.Tables["INPUT_MAIN"].Rows.Add(dr);

                            dr = oDsTask.Tables["INPUT_TASK_DETAILS"].NewRow();
                            dr["PROCESS_ID"] = taskID;

                            #region UPDATE THE TASK DETAILS
                            if (DocGenoKey != iTaskDocGenoKey)
                            {
                                if (sameDocumentTask || Auto_Link_Prop_Exists == 1)
                                {
                                    dr["DOC_GENO_KEY"] = DocGenoKey;
                                    bUpdateTaskDetails = true;
                                }
                            }

                            // Each task column is set only when it differs from the task's current
                            // value. DOC_NO, SHEET_NO, CLIENT_DOC_NO and VENDOR_DOC_NO change only
                            // when the task already holds a non-empty value, and each sets its
                            // bEdit flag for the sibling documents. APR_REQ_CODE is copied
                            // whenever it differs, including to an empty value.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString() != old_apr_req_code)
                            {
                                dr["APR_REQ_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString();
                                bUpdateTaskDetails = true;
                            }

                            if (old_doc_no.Length > 0 && old_doc_no != sTargetFullName)
                            {
                                dr["DOC_NO"] = sTargetFullName;
                                bUpdateTaskDetails = true;
                                bEditDocNum = true;
                            }

                            if (old_sheet_no.Length > 0 && old_sheet_no != oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString())
                            {
                                dr["SHEET_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"];
                                bUpdateTaskDetails = true;
                                bEditSheetNo = true;
                            }

                            if (old_task_client_doc_no.Length > 0 && old_task_client_doc_no != oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString())
                            {
                                dr["CLIENT_DOC_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"];
                                bUpdateTaskDetails = true;
                                bEditClientDocNum = true;
                            }

                            if (old_task_vendor_doc_no.Length > 0 && old_task_vendor_doc_no != oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString())
                            {
                                dr["VENDOR_DOC_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"];
                                bUpdateTaskDetails = true;
                                bEditVendorDocNum = true;
                            }

                            // Internal status only goes to a task holding this document alone
                            if (bSingleDocTask)
                            {
                                // INT_STATUS_CODE takes a non-empty internal status that differs
                                // from the task's. REV_REQ_INTERNAL is compared as text against
                                // the task value parsed to int. For example, input "1" against a
                                // task value of 0 is written.
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString() != old_int_status)
                                {
                                    dr["INT_STATUS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_APPR_STATUS_CODE"].ToString();
                                    bUpdateTaskDetails = true;
                                }

                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString().Length > 0 && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString().Equals(old_rev_req_internal.ToString()))
                                {
                                    dr["REV_REQ_INTERNAL"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString();
                                    bUpdateTaskDetails = true;
                                }
                                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString().Equals("0"))
                                {
                                    dr["REV_REQ_INTERNAL"] = 0;
                                    bUpdateTaskDetails = true;
                                }
                            }

                            // Client response only goes to a task running a workflow
                            if (bTaskHasWorkflow)
                            {
                                // For a task with a workflow, APP_STATUS_CODE, CLIENT_REF and
                                // REV_REQ are copied when non-empty and different from the task's
                                // values.
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString() != old_app_status)
                                {
                                    dr["APP_STATUS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString();
                                    bUpdateTaskDetails = true;
                                }

                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString().Length > 0 && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString().Equals(old_client_ref))
                                {
                                    dr["CLIENT_REF"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString();
                                    bUpdateTaskDetails = true;
                                }

                                // RECIVE_BACK_ON is written when the task has none, or when the
                                // two fall on different days. Times on the same day, such as 10:00
                                // and 16:30, count as equal. Convert.ToDateTime throws on text it
                                // cannot parse, and the catch then returns FAIL.
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString().Length > 0 && string.IsNullOrEmpty(old_recive_back_datetime))
                                {
                                    dr["RECIVE_BACK_ON"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString();
                                    bUpdateTaskDetails = true;
                                }
                                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString().Length > 0 && !string.IsNullOrEmpty(old_recive_back_datetime) && old_recive_back_datetime.Length > 0)
                                {
                                    if (!(Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"]).ToString("dd-MM-yyyy").Equals(Convert.ToDateTime(old_recive_back_datetime).ToString("dd-MM-yyyy"))))
                                    {
                                        dr["RECIVE_BACK_ON"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString();
                                        bUpdateTaskDetails = true;
                                    }
                                }

                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString().Length > 0 && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString().Equals(old_rev_req))
                                {
                                    dr["REV_REQ"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString();
                                    bUpdateTaskDetails = true;
                                }
                            }
                            #endregion

                            // The details row is added even when nothing changed. ManageTask is
                            // called only when bUpdateTaskDetails is set.
                            oDsTask.Tables["INPUT_TASK_DETAILS"].Rows.Add(dr);

                            #region EDIT ALL THE ROWS
                            if (bUpdateTaskDetails)
                            {
                                // Update the other documents attached to the task
                                if (dsDocTask.Tables[0].Rows.Count > 1)
                                {
                                    // When the task holds several documents, each of the other
                                    // documents receives the same changes through a recursive
                                    // UpdateDocument call in properties-only mode with
                                    // SKIP_CUSTOM_PROPERTY 1. The nested call writes the columns
                                    // and logs its own audit, then returns before the task,
                                    // transmittal and numbering steps. INPUT_MAIN is cleared and
                                    // rebuilt for each document.
                                    oDsUpdateDocument = new DataSet();
                                    oDsUpdateDocument = GetSchemaUpdateDocument();
                                    if (oDsUpdateDocument != null && oDsUpdateDocument.Tables.Count > 0 && oDsUpdateDocument.Tables.Contains("INPUT_MAIN") && !oDsUpdateDocument.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                                    {
                                        oDsUpdateDocument.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                                    }

                                    int docID = -1;
                                    for (int i = 0; i < dsDocTask.Tables[0].Rows.Count; i++)
                                    {
                                        oDsUpdateDocument.Tables["INPUT_MAIN"].Rows.Clear();
                                        bUpdateDocForTask = false;
                                        docID = -1;

                                        int.TryParse(dsDocTask.Tables[0].Rows[i]["IDOC_ID"].ToString(), out docID);

                                        // This document itself is skipped, and bUpdateDocForTask
                                        // stays false, so no call is made for it. GENO_KEY and
                                        // APR_REQ_CODE are compared against this document's stored
                                        // values, while the number columns follow the bEdit flags.
                                        if (docID != iDocID)
                                        {
                                            dr = oDsUpdateDocument.Tables["INPUT_MAIN"].NewRow();
                                            dr["PROCESS_ID"] = docID;
                                            dr["IDOC_ID"] = docID;
                                            dr["SKIP_CUSTOM_PROPERTY"] = 1;

                                            if (DocGenoKey != TaskGenoKey)
                                            {
                                                dr["GENO_KEY"] = DocGenoKey;
                                                bUpdateDocForTask = true;
                                            }

                                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString() != oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString())
                                            {
                                                dr["APR_REQ_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString();
                                                bUpdateDocForTask = true;
                                            }

                                            if (bEditDocNum)
                                            {
                                                dr["DOC_NO"] = sTargetFullName;
                                                bUpdateDocForTask = true;
                                            }

                                            if (bEditClientDocNum)
                                            {
                                                dr["CLIENT_DOC_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString();
                                                bUpdateDocForTask = true;
                                            }

                                            if (bEditVendorDocNum)
                                            {
                                                dr["VENDOR_DOC_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString();
                                                bUpdateDocForTask = true;
                                            }

                                            if (bEditSheetNo)
                                            {
                                                dr["SHEET_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString();
                                                bUpdateDocForTask = true;
                                            }

                                            if (bUpdateDocForTask)
                                            {
                                                oDsUpdateDocument.Tables["INPUT_MAIN"].Rows.Add(dr);
                                            }
                                        }

                                        if (bUpdateDocForTask)
                                        {
                                            // A failing sibling update is soft: bUpdateLinkedDocs
                                            // is cleared and the loop goes on to the next
                                            // document. A success records an Edit affectivity row
                                            // for that document.
                                            if (UpdateDocument(oDsUpdateDocument, true, false) != CEnumerator.ReturnCode.PASS)
                                            {
                                                oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                                                bUpdateLinkedDocs = false;
                                            }
                                            else
                                            {
                                                oDTools.FillAffectivityDetails(ref dtAffectivityDetails, iProcessId, docID, CEnumerator.Objects.DOCUMENT, CEnumerator.Document.Operations.Edit, "document edited");
                                            }
                                        }
                                    }
                                }

                                // update task
                                if (oWBS.ManageTask(ref oDsTask, CEnumerator.Task.Operations.EDIT) == CEnumerator.ReturnCode.FAIL)
                                {
                                    // ManageTask EDIT applies the collected task details. Its
                                    // failure is soft and clears bUpdateTask.
                                    oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                                    bUpdateTask = false;
                                }
                            }
                            #endregion
                        }
                    }
                }
                #endregion

                #region ------------- TRANSMITTAL ---------------
                // Transmittal for the revision that was current before this edit: Radar query 37
                // with the stored INT_REV_NO. The writes mirror the properties-only block, except
                // that EXPECTED_RECEIVE_BACK_DATE is reformatted as yyyy/MM/dd HH:mm:ss in the
                // en-US culture.
                dsTransDetails = new DataSet();
                liParams = new List<string>();
                liParams.Add(iDocID.ToString());
                liParams.Add(oDsDocDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString());
                liSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_Radar, 37), Parameter = liParams });
                dsTransDetails = oDBManager.GetData(liSQLs, false);

                if (dsTransDetails != null && dsTransDetails.Tables.Count > 0 && dsTransDetails.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsTransDetails.Tables[0].Rows[0]["TRANS_STATUS"].ToString(), out iTransStatus);
                    int.TryParse(dsTransDetails.Tables[0].Rows[0]["TRANS_ID"].ToString(), out iTransId);

                    if (iTransId > 0)
                    {
                        oDs = new DataSet();
                        if (iTransStatus == 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RCPT_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDs, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.String, Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPECTED_RCPT_DATE"].ToString()).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US")), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            // APP_STAT_CODE, CLIENT_REF and RECIVE_BACK_ON were filled from stored
                            // values above. They are therefore written whenever the document holds
                            // them, whether or not they changed.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDs, "CLIENT_REF", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDs, "RECIVE_BACK_ON", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                        }
                        sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                        liSQL = new List<string>();
                        liParams = new List<string>();

                        liParams.Add(sFiltColValueParams);
                        liParams.Add(iTransId.ToString());
                        liParams.Add(iDocID.ToString());
                        liParams.Add(oDsDocDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString());

                        // An empty SET list skips the write. Statement 1018 follows only when
                        // APP_STAT_CODE is present. A failure is soft and clears
                        // bUpdateTransmittal.
                        if (sFiltColValueParams.Length > 0)
                        {
                            liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_Radar, 1002, liParams));

                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                            {
                                liParams = new List<string>();
                                liParams.Add(iTransId.ToString());
                                liParams.Add(iDocID.ToString());
                                liParams.Add(oDsDocDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString());
                                liParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString());
                                liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_Radar, 1018, liParams));
                            }

                            if (oDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.FAIL)
                            {
                                oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                                bUpdateTransmittal = false;
                            }
                        }
                    }
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                {
                    // With no transmittal for the old revision but an APP_STAT_CODE present, query
                    // 436 must return a configuration row, or the method fails hard.
                    liParams = new List<string>();
                    liParams.Add(iDocID.ToString());
                    liSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                    liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 436), Parameter = liParams });
                    dsConfig = new DataSet();
                    dsConfig = oDBManager.GetData(liSQLs, false);

                    if (dsConfig == null || dsConfig.Tables.Count < 1 || dsConfig.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                        eRetVal = CEnumerator.ReturnCode.FAIL;
                        return eRetVal;
                    }

                    int.TryParse(dsConfig.Tables[0].Rows[0]["CAN_UPDATE_ASC_WITHOUT_RELEASE_TRANS"].ToString(), out iCanUpdateAscWithoutRelease);

                    // When CAN_UPDATE_ASC_WITHOUT_RELEASE_TRANS is 1, APP_STAT_CODE is written by
                    // statement 1002 to every transmittal that Radar query 91 returns for the
                    // document and old revision, in one batch. A failure is soft.
                    if (iCanUpdateAscWithoutRelease == 1)
                    {
                        dsTransDetails = new DataSet();
                        liParams = new List<string>();
                        liParams.Add(iDocID.ToString());
                        liParams.Add(oDsDocDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString());
                        liSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                        liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_Radar, 91), Parameter = liParams });
                        dsTransDetails = oDBManager.GetData(liSQLs, false);

                        if (dsTransDetails != null && dsTransDetails.Tables.Count > 0 && dsTransDetails.Tables[0].Rows.Count > 0)
                        {
                            oDs = new DataSet();
                            CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                            liSQL = new List<string>();
                            for (int i = 0; i < dsTransDetails.Tables[0].Rows.Count; i++)
                            {
                                int.TryParse(dsTransDetails.Tables[0].Rows[i]["TRANS_ID"].ToString(), out iTransId);
                                liParams = new List<string>();
                                liParams.Add(sFiltColValueParams);
                                liParams.Add(iTransId.ToString());
                                liParams.Add(iDocID.ToString());
                                liParams.Add(oDsDocDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString());
                                liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_Radar, 1002, liParams));
                            }

                            if (oDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.FAIL)
                            {
                                oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                                bUpdateTransmittal = false;
                            }
                        }
                    }
                }
                #endregion

                // DOC_STATUS and ORDER_ID are read after the defaults were filled, so they fall
                // back to the stored values. forOrderId keeps the stored order.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iORDER_ID);
                int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out forOrderId);

                #region ------------- CLIENT RESPONSE ---------------
                // bAppStatusChanged is set when APP_STAT_CODE, CLIENT_REF, RECIVE_BACK_ON or
                // REV_REQ differs from the stored value as trimmed text. isAppprStatChanged is set
                // only for APP_STAT_CODE. An omitted column never counts, since it was filled from
                // stored values. RECIVE_BACK_ON is compared as text here, not to the minute.
                bAppStatusChanged = false;
                isAppprStatChanged = false;

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["APP_STAT_CODE"] == DBNull.Value) || (oDsDocDetails.Tables[0].Rows[0]["APP_STAT_CODE"] != DBNull.Value && oDsDocDetails.Tables[0].Rows[0]["APP_STAT_CODE"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Trim())))
                {
                    bAppStatusChanged = true;
                    isAppprStatChanged = true;
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["CLIENT_REF"] == DBNull.Value) || (oDsDocDetails.Tables[0].Rows[0]["CLIENT_REF"] != DBNull.Value && oDsDocDetails.Tables[0].Rows[0]["CLIENT_REF"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString().Trim())))
                {
                    bAppStatusChanged = true;
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["RECIVE_BACK_ON"] == DBNull.Value) || (oDsDocDetails.Tables[0].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value && oDsDocDetails.Tables[0].Rows[0]["RECIVE_BACK_ON"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString().Trim())))
                {
                    bAppStatusChanged = true;
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] != DBNull.Value && ((oDsDocDetails.Tables[0].Rows[0]["REV_REQ"] == DBNull.Value) || (oDsDocDetails.Tables[0].Rows[0]["REV_REQ"] != DBNull.Value && oDsDocDetails.Tables[0].Rows[0]["REV_REQ"].ToString().Trim() != oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString().Trim())))
                {
                    bAppStatusChanged = true;
                }

                if (bAppStatusChanged && isAppprStatChanged && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("APP_STAT_CODE"))
                {
                    // An APP_STAT_CODE change writes its own Modify_Client_Comment audit entry. It
                    // names the document number (from the input, else stored) and the new code,
                    // and carries the pre-edit revision and version with file id -1. Its result is
                    // not checked.
                    int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString(), out iLogRevNo);
                    int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["VERSION_NO"].ToString(), out iLogVersionNo);

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim().Length > 0)
                    {
                        DocNoFormat = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString();
                    }
                    else
                    {
                        DocNoFormat = oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString();
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Trim().Length > 0)
                    {
                        Client_Comment_Status = oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Trim();
                    }
                    else
                    {
                        Client_Comment_Status = string.Empty;
                    }

                    sAuditChanges = "Client Comment updated for the Document '" + DocNoFormat + "' is updated with '" + Client_Comment_Status + "'.";

                    // Audit
                    LogOperation(CEnumerator.Document.Operations.Modify_Client_Comment, iDocID, -1, iLogRevNo, iLogVersionNo, sAuditChanges);
                    sAuditChanges = string.Empty;
                }

                if (bAppStatusChanged)
                {
                    // Percentage progress follows only a changed APP_STAT_CODE, and only while
                    // bCheckValidations holds. The CRS count is read into iCrsCount first.
                    if (bCheckValidations)
                    {
                        // Get the Total count of the CRS
                        dsDocApprCount = new DataSet();
                        liParams = new List<string>();
                        liParams.Add(iDocID.ToString());

                        dsDocApprCount = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DP, 61, liParams), false);

                        if (dsDocApprCount != null && dsDocApprCount.Tables.Count > 0 && dsDocApprCount.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsDocApprCount.Tables[0].Rows[0]["CNT"].ToString(), out iCrsCount);
                        }

                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Trim() != oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString().Trim())
                        {
                            // With an order, PERCENTAGE_APPROVAL for that order and code is used,
                            // cast to int, so 87.5 becomes 87. Without an order, RESPONSE_VALUE
                            // from DP_LEVEL_DOC_APPR_MAP for the document's GENO_KEY and code is
                            // used. A failed lookup is hard. Zero or negative values leave
                            // percentageCompleted at 0, and nothing is written.
                            if (iORDER_ID > 0)
                            {
                                double percentageApproval = -1;
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, iORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (oDBManager.GetFieldValue<double>("ORDER_APP_STATUS_CODES", "PERCENTAGE_APPROVAL", ref percentageApproval, oDs) == CEnumerator.ReturnCode.FAIL)
                                {
                                    eRetVal = CEnumerator.ReturnCode.FAIL;
                                    return eRetVal;
                                }
                                if (percentageApproval > 0)
                                {
                                    percentageCompleted = (int)percentageApproval;
                                }
                            }
                            else
                            {
                                int dp_level_doc_appr_map_value = -1;
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.Numeric, DocGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (oDBManager.GetFieldValue<int>("DP_LEVEL_DOC_APPR_MAP", "RESPONSE_VALUE", ref dp_level_doc_appr_map_value, oDs) == CEnumerator.ReturnCode.FAIL)
                                {
                                    eRetVal = CEnumerator.ReturnCode.FAIL;
                                    return eRetVal;
                                }
                                if (dp_level_doc_appr_map_value > 0)
                                {
                                    percentageCompleted = dp_level_doc_appr_map_value;
                                }
                            }

                            if (percentageCompleted > 0)
                            {
                                // The percentage goes to PERCENTAGE_PROGRESS through RIS 1069 and
                                // to PERCENTAGE_COMPLETED_DOC through 1001, in one batch. Success
                                // sets flagPerComp; failure is soft and clears bUpdateDocStatus.
                                liSQL = new List<string>();
                                sFiltColValueParams = String.Empty;
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "PERCENTAGE_PROGRESS", CEnumerator.DBManager.DataTypes.Numeric, percentageCompleted.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                                liParams = new List<string>();
                                liParams.Add(sFiltColValueParams);
                                liParams.Add(iDocID.ToString());
                                liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_RIS, 1069, liParams));

                                sFiltColValueParams = String.Empty;
                                oDs = new DataSet();
                                liParams = new List<string>();
                                CSQLManager.MakeParm(ref oDs, "PERCENTAGE_COMPLETED_DOC", CEnumerator.DBManager.DataTypes.Numeric, percentageCompleted.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                                liParams.Add(sFiltColValueParams);
                                liParams.Add(iDocID.ToString());
                                liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1001, liParams));

                                if (oDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.FAIL)
                                {
                                    oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                                    bUpdateDocStatus = false;
                                }
                                else
                                {
                                    flagPerComp = true;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region ------------- LCS HISTORY ---------------
                // LCS history is written when the stored document had a user revision value and
                // the input value now differs. The history row keeps the outgoing LCS_CODE,
                // USER_REV_NO_VALUE, USER_REV_NO_INDEX, TRANS_ID and remarks, together with the
                // new DOC_STATUS and the current FILE_ID.
                if (oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() != oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString())
                {
                    // Get the Internal Revision Number
                    dsInternalRev = new DataSet();
                    int iLcsRevNo = 0;
                    int iOldUserRevSeriesId = 0;
                    int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iOldUserRevSeriesId);

                    liParams = new List<string>();
                    liParams.Add(iDocID.ToString());
                    liParams.Add(iOldUserRevSeriesId.ToString());

                    dsInternalRev = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 47, liParams), false);
                    if (dsInternalRev != null && dsInternalRev.Tables.Count > 0 && dsInternalRev.Tables[0].Rows.Count > 0)
                    {
                        // INT_LCS_REV_NO from query 47 for the old series is incremented when
                        // positive, so 3 becomes 4; any other value gives 0. It stays 0 when the
                        // query returns no row.
                        int.TryParse(dsInternalRev.Tables[0].Rows[0]["INT_LCS_REV_NO"].ToString(), out iLcsRevNo);
                        if (iLcsRevNo > 0)
                        {
                            iLcsRevNo += 1;
                        }
                        else
                        {
                            iLcsRevNo = 0;
                        }
                    }

                    dsInternalRev = null;

                    dsInternalRev = new DataSet();
                    liParams = new List<string>();
                    liParams.Add(iDocID.ToString());

                    dsInternalRev = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 209, liParams), false);
                    if (dsInternalRev != null && dsInternalRev.Tables.Count > 0 && dsInternalRev.Tables[0].Rows.Count > 0)
                    {
                        // INT_USER_REV_NO from query 209 is incremented for the history row when
                        // it is 0 or more. The -1 left when no row is found becomes 0. The
                        // document is then set one higher again, so a stored 2 gives 3 in the
                        // history row and 4 in DOC_INFO.
                        int.TryParse(dsInternalRev.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iUserRevNo);
                    }
                    if (iUserRevNo >= 0)
                    {
                        iUserRevNo += 1;
                    }
                    else
                    {
                        iUserRevNo = 0;
                    }

                    // Get File_Id
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // The current FILE_ID is read from DOC_INFO, so after a Revise it names the
                    // new file. A failed read is hard.
                    if (oDBManager.GetFieldValue<int>("DOC_INFO", "FILE_ID", ref DocFileID, oDs) != CEnumerator.ReturnCode.PASS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 261, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                        eRetVal = CEnumerator.ReturnCode.FAIL;
                        return eRetVal;
                    }

                    liParams = new List<string>();
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "INT_LCS_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, iLcsRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Numeric, iOldUserRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "DOC_STATUS", CEnumerator.DBManager.DataTypes.Numeric, iDocStatus.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "LCS_CODE", CEnumerator.DBManager.DataTypes.String, oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "TRANS_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Numeric, oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    if (oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_REMARKS"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "REVISION_REMARKS", CEnumerator.DBManager.DataTypes.String, oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["USER_REV_REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }

                    CSQLManager.MakeParm(ref oDs, "DOC_REVISED_ON", CEnumerator.DBManager.DataTypes.DateTime, sUpdatedOn, CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "FILE_ID", CEnumerator.DBManager.DataTypes.Numeric, DocFileID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // The history insert and the INT_USER_REV_NO update run together in one batch.
                    // A failure is hard.
                    liSQL = new List<string>();
                    liSQL.Add(CSQLManager.GetSQL("DOC_LCS_HISTORY", oDs));

                    sFiltColValueParams = String.Empty;
                    oDs = new DataSet();
                    iUserRevNo = iUserRevNo + 1;
                    CSQLManager.MakeParm(ref oDs, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    sFiltColValueParams = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                    liParams.Add(sFiltColValueParams);
                    liParams.Add(iDocID.ToString());
                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 1001, liParams));

                    if (oDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.FAIL)
                    {
                        eRetVal = CEnumerator.ReturnCode.FAIL;
                        return eRetVal;
                    }
                }
                #endregion

                #region ------------- TASKS AFFECTIVITY ---------------
                // Each task linked to the document gets a scheduled process request for MKTTASK
                // with arguments 2 and 0. A failed task query is soft and clears
                // bUpdateTasksAffectivity. The requests are issued inside the open transaction,
                // before the commit.
                oDsTasksOfDocument = new DataSet();
                int iTaskId = -1;
                liParams = new List<string>();
                liParams.Add(iDocID.ToString());
                liSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_RIS, 110), Parameter = liParams });
                oDsTasksOfDocument = oDBManager.GetData(liSQLs, false);

                if (oDsTasksOfDocument == null || oDsTasksOfDocument.Tables.Count < 1)
                {
                    oDTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sAppl, CEnumerator.Objects.DOCUMENT, iDocID, sTargetFullName, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.SystemError);
                    bUpdateTasksAffectivity = false;
                }
                else
                {
                    for (int i = 0; i < oDsTasksOfDocument.Tables[0].Rows.Count; i++)
                    {
                        iTaskId = -1;
                        int.TryParse(oDsTasksOfDocument.Tables[0].Rows[i]["TASK_ID"].ToString(), out iTaskId);
                        oProcessScheduler.ScheduledProcessRequest(iTaskId, CEnumerator.Objects.MKTTASK, 2, 0);
                    }
                }

                if (flagPerComp)
                {
                    // The document itself is queued only when the percentage was written above.
                    oProcessScheduler.ScheduledProcessRequest(iDocID, CEnumerator.Objects.DOCUMENT, 1, 0);
                }
                #endregion

                #region ------------- NUMBER GENERATION ---------------
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.Numeric, DocGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // GENO_CORRES of the DP_LEVEL_DOC row for the GENO_KEY picks the level passed on.
                // 0 passes 0; any other value passes 19, including the initial -1 if the lookup
                // does not set it. A failed lookup only sets PASS_WITH_NOTE.
                if (oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "GENO_CORRES", ref iDP_LEVEL_DOC, oDs) != CEnumerator.ReturnCode.PASS)
                {
                    eRetVal = CEnumerator.ReturnCode.PASS_WITH_NOTE;
                }

                if (iDP_LEVEL_DOC == 0)
                {
                    iDP_LEVEL_DOC_GENO_CORRESPONDENCE = 0;
                }
                else
                {
                    iDP_LEVEL_DOC_GENO_CORRESPONDENCE = 19;
                }

                // With a DOC_NO (filled from stored when omitted), the generation status of the
                // trimmed number is updated for this document, and MarkDeletedNumbers runs on the
                // untrimmed text. A failure in either only sets PASS_WITH_NOTE.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Length > 0)
                {
                    if (oNumberGenerator.UpdateNumberGenerationStatus(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim(), iDP_LEVEL_DOC_GENO_CORRESPONDENCE, iDocID, false) != CEnumerator.ReturnCode.PASS)
                    {
                        eRetVal = CEnumerator.ReturnCode.PASS_WITH_NOTE;
                    }

                    // Mark Deleted DocNos
                    if (oNumberGenerator.MarkDeletedNumbers(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString(), iDP_LEVEL_DOC_GENO_CORRESPONDENCE) != CEnumerator.ReturnCode.PASS)
                    {
                        eRetVal = CEnumerator.ReturnCode.PASS_WITH_NOTE;
                    }
                }
                #endregion

                #region ------------- WRENCH DRIVE ---------------
                if (bManageWrenchDrive)
                {
                    // This region runs when custom properties were saved or GENO_KEY changed, and
                    // only with the drive integration enabled. Every failure here is hard.
                    sVaultPath = string.Empty;
                    sWrenchDrivePath = string.Empty;
                    sOriginalFileName = string.Empty;
                    dsFileDetails = new DataTable();
                    iWSId = -1;

                    if (oDBManager.GetFieldValue<int>("CONFIG_INTEGRATION", "INTEGRATE_WRENCH_DRIVE", ref iWrenchDriveExists, null) == CEnumerator.ReturnCode.FAIL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                        eRetVal = CEnumerator.ReturnCode.FAIL;
                        return eRetVal;
                    }

                    if (iWrenchDriveExists == 1)
                    {
                        // A windows affectivity flag with CHECK_DOC_IN is created for the document
                        // on this server. The WS_ID it returns is kept for statement 1006 below
                        // and stays -1 when creation does not pass, which does not stop the run.
                        oCUtility = new CUtility(ref moBaton);
                        dsWindowsAffectivityFlag = oCUtility.GetSchemaCreateWindowsAffectivityFlag();

                        drWindowsAffectivityFlag = dsWindowsAffectivityFlag.Tables["INPUT_MAIN"].NewRow();
                        drWindowsAffectivityFlag["PROCESS_ID"] = 1;
                        drWindowsAffectivityFlag["OBJECT_ID"] = iDocID;
                        drWindowsAffectivityFlag["OBJECT_TYPE"] = (int)CEnumerator.Objects.DOCUMENT;
                        drWindowsAffectivityFlag["SERVER_ID"] = moBaton.iServerId;
                        dsWindowsAffectivityFlag.Tables["INPUT_MAIN"].Rows.Add(drWindowsAffectivityFlag);

                        drWindowsAffectivityFlag = dsWindowsAffectivityFlag.Tables["INPUT_USER_SECURITY"].NewRow();
                        drWindowsAffectivityFlag["PROCESS_ID"] = 1;
                        drWindowsAffectivityFlag["LOGIN_ID"] = iDocID;
                        drWindowsAffectivityFlag["OPERATION_TYPE"] = (int)CEnumerator.Windows_Affect_Action.CHECK_DOC_IN;
                        dsWindowsAffectivityFlag.Tables["INPUT_USER_SECURITY"].Rows.Add(drWindowsAffectivityFlag);

                        if (dsWindowsAffectivityFlag != null && dsWindowsAffectivityFlag.Tables.Count > 0 && dsWindowsAffectivityFlag.Tables[0].Rows.Count > 0 && oCUtility.CreateWindowsAffectivityFlag(ref dsWindowsAffectivityFlag) == CEnumerator.ReturnCode.PASS)
                        {
                            int.TryParse(dsWindowsAffectivityFlag.Tables["INPUT_MAIN"].Rows[0]["WS_ID"].ToString(), out iWSId);
                        }

                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBManager.GetFieldValue<int>("DOC_INFO", "FILE_ID", ref DocFileID, oDs) != CEnumerator.ReturnCode.PASS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 261, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                            eRetVal = CEnumerator.ReturnCode.FAIL;
                            return eRetVal;
                        }

                        // The file location is resolved as in the revise region. When the file's
                        // SERVER_ID is this server, the file record's VAULT_PATH is used;
                        // otherwise the per-server row of query 46, which must be RECEIVED.
                        dsFileDetails = GetFileProperties(DocFileID);
                        if (dsFileDetails == null || dsFileDetails.Rows.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_FileManager, 215, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                            eRetVal = CEnumerator.ReturnCode.FAIL;
                            return eRetVal;
                        }

                        sOriginalFileName = dsFileDetails.Rows[0]["ORIGINAL_F_NAME"].ToString();
                        int.TryParse(dsFileDetails.Rows[0]["SERVER_ID"].ToString(), out iFileServerId);

                        if (iFileServerId == moBaton.iServerId)
                        {
                            sVaultPath = dsFileDetails.Rows[0]["VAULT_PATH"].ToString();
                        }
                        else
                        {
                            liParams = new List<string>();
                            liParams.Add(DocFileID.ToString());
                            liParams.Add(moBaton.iServerId.ToString());
                            liSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                            liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 46), Parameter = liParams });
                            dsCurrent = oDBManager.GetData(liSQLs, false);

                            if (dsCurrent != null && dsCurrent.Tables.Count > 0 && dsCurrent.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(dsCurrent.Tables[0].Rows[0]["STATUS"].ToString(), out iReleaseServerId);
                                if (iReleaseServerId == (int)CEnumerator.File_Status.RECEIVED)
                                {
                                    sVaultPath = dsCurrent.Tables[0].Rows[0]["VAULT_PATH"].ToString();
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 159, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
                                    eRetVal = CEnumerator.ReturnCode.FAIL;
                                    return eRetVal;
                                }
                            }
                        }

                        // Nothing more happens unless GetWrenchDrivePath passes and both paths are
                        // non-empty. In that case ManageWrenchDriveDocument must pass, followed by
                        // statement 1006 with "1", the WS_ID and the server id.
                        if (GetWrenchDrivePath(DocFileID, ref sWrenchDrivePath, iFileServerId) == CEnumerator.ReturnCode.PASS && sWrenchDrivePath.Length > 0 && sVaultPath.Length > 0)
                        {
                            if (ManageWrenchDriveDocument(DocFileID) == CEnumerator.ReturnCode.PASS)
                            {
                                liParams = new List<string>();
                                liSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                                liSQL = new List<string>();
                                liParams.Add("1");
                                liParams.Add(iWSId.ToString());
                                liParams.Add(moBaton.iServerId.ToString());
                                liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_FileManager, 1006), Parameter = liParams });
                                if (oDBManager.ExecuteSQL(liSQLs) == CEnumerator.ReturnCode.FAIL)
                                {
                                    eRetVal = CEnumerator.ReturnCode.FAIL;
                                    return eRetVal;
                                }
                            }
                            else
                            {
                                eRetVal = CEnumerator.ReturnCode.FAIL;
                                return eRetVal;
                            }
                        }
                    }
                }
                #endregion

                if (oDsInput.Tables.Contains("INPUT_REPLACE") && oDsInput.Tables["INPUT_REPLACE"].Rows.Count > 0)
                {
                    // INPUT_REPLACE rows are merged into the Replace schema's INPUT_MAIN and
                    // passed to Replace. A failure is hard.
                    oDsReplace = new DataSet();
                    oDsReplace = GetSchemaReplace();
                    oDsReplace.Tables["INPUT_MAIN"].Merge(oDsInput.Tables["INPUT_REPLACE"]);

                    if (Replace(oDsReplace) == CEnumerator.ReturnCode.FAIL)
                    {
                        eRetVal = CEnumerator.ReturnCode.FAIL;
                        return eRetVal;
                    }
                }

                // GET EMAIL ADDRESS FOR THE ADDRESS BOOK
                liSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                // Query 257, made distinct, runs with the CORR_ID and the login name. Each
                // returned address that GetEmailName accepts is added to the login's address book
                // with its name and company when found. A failed ManageAddressBook only sets
                // PASS_WITH_NOTE.
                liParams = new List<string>();
                liParams.Add(CORR_ID.ToString());
                liParams.Add(moBaton.msLoginName.ToString());
                liSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 257), 0, ""), Parameter = liParams });
                dsMailID = oDBManager.GetData(liSQLs, false);

                if (dsMailID != null && dsMailID.Tables.Count > 0 && dsMailID.Tables[0].Rows.Count > 0)
                {
                    dsFileRcvProp = new DataSet();
                    oCUtility = new CUtility(ref moBaton);
                    dsFileRcvProp = oCUtility.GetSchemaManageAddressBook();
                    oDataRow = dsFileRcvProp.Tables["INPUT_MAIN"].NewRow();
                    // The address book belongs to the login: OBJECT_TYPE GENERAL_CONFIG, the login
                    // name as OBJECT_ID and ADDRESS_BOOK as the sub type.
                    oDataRow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                    oDataRow["OBJECT_TYPE"] = ((int)CEnumerator.Objects.GENERAL_CONFIG).ToString();
                    oDataRow["OBJECT_ID"] = moBaton.msLoginName;
                    oDataRow["OBJECT_SUB_TYPE"] = ((int)CEnumerator.Checklist_Selection_Set.ADDRESS_BOOK).ToString();
                    dsFileRcvProp.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                    for (int count = 0; count < dsMailID.Tables[0].Rows.Count; count++)
                    {
                        emailName = "";
                        emailCompany = "";

                        if (oCUtility.GetEmailName(dsMailID.Tables[0].Rows[count]["EMAIL_ADDRESS"].ToString(), ref emailName, ref emailCompany) == CEnumerator.ReturnCode.PASS)
                        {
                            oDataRow = dsFileRcvProp.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();

                            oDataRow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();

                            if (dsMailID.Tables[0].Rows[count]["EMAIL_ADDRESS"] != DBNull.Value)
                            {
                                oDataRow["EMAIL_ADDRESS"] = dsMailID.Tables[0].Rows[count]["EMAIL_ADDRESS"].ToString();
                            }
                            if (emailName.Length > 0)
                            {
                                oDataRow["EMAIL_NAME"] = emailName;
                            }
                            if (emailCompany.Length > 0)
                            {
                                oDataRow["COMPANY"] = emailCompany;
                            }
                            dsFileRcvProp.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(oDataRow);
                        }
                    }

                    if (dsFileRcvProp.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count > 0 && oCUtility.ManageAddressBook(ref dsFileRcvProp) == CEnumerator.ReturnCode.FAIL)
                    {
                        eRetVal = CEnumerator.ReturnCode.PASS_WITH_NOTE;
                    }
                }

                // Column names for the checklist pass are collected from the INPUT_MAIN snapshot.
                // When properties were saved, they also come from the property copy renamed
                // DOCUMENT_CUSTOM_PROPERTY. Both copies can be added to the new DataSets because
                // they belong to no other set.
                oChecklist = new CChecklist(ref moBaton);
                Dictionary<string, List<string>> liColumns = new Dictionary<string, List<string>>();
                var dsColumns = new DataSet();
                dsColumns.Tables.Add(dsChecklistInputMain);
                oChecklist.GetAllNotNullColumnNames(dsColumns, ref liColumns);

                dsColumns = new DataSet();
                if (dtCustomPropertyInput.Rows.Count > 0)
                {
                    dsColumns.Tables.Add(dtCustomPropertyInput);
                    dsColumns.Tables[0].TableName = "DOCUMENT_CUSTOM_PROPERTY";
                    oChecklist.GetAllCustomPropertyColumnNames(dsColumns, CEnumerator.Objects.DOCUMENT, ref liColumns, true);
                }

                // A separate baton keeps the checklist thread off this connection
                oCUtility = new CUtility(ref moBaton);
                // The task is only built here. It starts in the finally block after a successful
                // commit, so it runs only for a committed edit. It captures iDocID and liColumns.
                CBaton threadBaton = oCUtility.CopyBaton(moBaton);
                oChecklistThread = new CChecklist(ref threadBaton);
                oChecklistTask = new Task(() =>
                {
                    oChecklistThread.ProcessCheckList(iDocID, (int)CEnumerator.Objects.DOCUMENT, true, liColumns);
                });

                #region ------------- CORRESPONDENCE LINKS ---------------
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // CORR_ID is read again for the link step.
                oDBManager.GetFieldValue<decimal>("DOC_CORRESPONDENCE", "CORR_ID", ref CORR_ID, oDs);

                // Get Corr_Source
                if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"].ToString().Trim().Length != 0)
                {
                    // CORR_SOURCE comes from the input when given, else from query 407 by CORR_ID.
                    // It stays -1 when neither yields a value, and then no link handling runs.
                    int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"].ToString(), out iCorrSource);
                }
                else
                {
                    dsDocLink = new DataSet();
                    liParams = new List<string>();
                    liParams.Add(CORR_ID.ToString());
                    sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 407, liParams);

                    dsDocLink = oDBManager.GetData(sSQLQuery, false);

                    if (dsDocLink != null && dsDocLink.Tables.Count > 0 && dsDocLink.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsDocLink.Tables[0].Rows[0]["CORR_SOURCE"].ToString(), out iCorrSource);
                    }
                }

                if (iCorrSource == (int)CEnumerator.CORR_SOURCE.CORRESPONDENCE_MODULE)
                {
                    // Delink
                    iProcessID = 1;
                    dsCorrLink = new DataSet();
                    dsCorrLink = GetSchemaDelinkCorrespondence();

                    if (oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE_DELINK") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Rows.Count; i++)
                        {
                            dr = null;
                            dr = dsCorrLink.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = iProcessID;
                            dr["PARENT_CORR_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Rows[i]["CORR_ID"];
                            dr["CORR_ID"] = CORR_ID;
                            dsCorrLink.Tables["INPUT_MAIN"].Rows.Add(dr);
                            iProcessID = iProcessID + 1;
                        }
                    }

                    if (dsCorrLink != null && dsCorrLink.Tables.Count > 0 && dsCorrLink.Tables["INPUT_MAIN"].Rows.Count > 0)
                    {
                        iProcessID = 1;
                        dsProcess = new DataSet();
                        for (int i = 0; i < dsCorrLink.Tables["INPUT_MAIN"].Rows.Count; i++)
                        {
                            int.TryParse(dsCorrLink.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out iProcessID);
                            dsProcess = oDTools.GetSingleProcessInputData<DataSet>(iProcessID, dsCorrLink, true);
                            eRetVal = DeLinkCorrespondence(dsProcess);

                            if (eRetVal != CEnumerator.ReturnCode.PASS)
                            {
                                eRetVal = CEnumerator.ReturnCode.FAIL;
                                return eRetVal;
                            }
                        }
                    }

                    // Link Corr Records
                    iProcessID = 1;
                    dsCorrLink = new DataSet();
                    dsCorrLink = GetSchemaLinkCorrespondence();

                    if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PARENT_CORR_ID"] != DBNull.Value)
                    {
                        // The parent from INPUT_DOC_CORRESPONDENCE is linked first when given,
                        // together with its CORR_GROUP_ID, and then each
                        // INPUT_DOC_CORRESPONDENCE_LINK row. Example: a parent plus two link rows
                        // give process ids 1, 2 and 3, each with this CORR_ID as REPLY_CORR_ID.
                        dr = null;
                        dr = dsCorrLink.Tables["INPUT_MAIN"].NewRow();
                        dr["PROCESS_ID"] = iProcessID;
                        dr["PARENT_CORR_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PARENT_CORR_ID"];
                        dr["REPLY_CORR_ID"] = CORR_ID;
                        dr["CORR_GROUP_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_GROUP_ID"];
                        dsCorrLink.Tables["INPUT_MAIN"].Rows.Add(dr);
                        iProcessID = iProcessID + 1;
                    }

                    if (oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE_LINK") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count; i++)
                        {
                            dr = null;
                            dr = dsCorrLink.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = iProcessID;
                            dr["PARENT_CORR_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows[i]["CORR_ID"];
                            dr["REPLY_CORR_ID"] = CORR_ID;
                            dsCorrLink.Tables["INPUT_MAIN"].Rows.Add(dr);
                            iProcessID = iProcessID + 1;
                        }
                    }

                    if (dsCorrLink != null && dsCorrLink.Tables.Count > 0 && dsCorrLink.Tables["INPUT_MAIN"].Rows.Count > 0)
                    {
                        iProcessID = 1;
                        dsProcess = new DataSet();
                        for (int i = 0; i < dsCorrLink.Tables["INPUT_MAIN"].Rows.Count; i++)
                        {
                            int.TryParse(dsCorrLink.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out iProcessID);
                            dsProcess = oDTools.GetSingleProcessInputData<DataSet>(iProcessID, dsCorrLink, true);
                            eRetVal = LinkCorrespondence(dsProcess);

                            if (eRetVal != CEnumerator.ReturnCode.PASS)
                            {
                                eRetVal = CEnumerator.ReturnCode.FAIL;
                                return eRetVal;
                            }
                        }
                    }
                }
                else if (iCorrSource == (int)CEnumerator.CORR_SOURCE.DOCUMENT_MODULE && oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PARENT_CORR_ID"] != DBNull.Value)
                {
                    // For document-module items only the parent changes. The input parent is
                    // compared with the stored PARENT_CORR_ID from query 311. Example: stored 10
                    // and input 12 delink 10 with its GROUP_CORR_ID, then link 12. Input 0 only
                    // delinks, and equal values do nothing.
                    int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PARENT_CORR_ID"].ToString(), out parent_CorrID_inputs);
                    liParams = new List<string>();
                    liParams.Add(CORR_ID.ToString());

                    sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, 311, liParams);
                    dsDocCorr = new DataSet();

                    dsDocCorr = oDBManager.GetData(sSQLQuery, false);

                    if (dsDocCorr != null && dsDocCorr.Tables.Count > 0 && dsDocCorr.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsDocCorr.Tables[0].Rows[0]["PARENT_CORR_ID"].ToString(), out parent_Corr_ID);
                        int.TryParse(dsDocCorr.Tables[0].Rows[0]["GROUP_CORR_ID"].ToString(), out group_corr_ID);
                    }

                    if (parent_CorrID_inputs != parent_Corr_ID)
                    {
                        if (parent_Corr_ID > 0)
                        {
                            // UnLink Correspondence
                            dsCorrLink = GetSchemaDelinkCorrespondence();

                            dr = null;
                            dr = dsCorrLink.Tables["INPUT_MAIN"].NewRow();
                            dr["PARENT_CORR_ID"] = parent_Corr_ID;
                            dr["CORR_ID"] = CORR_ID;
                            dr["GROUP_CORR_ID"] = group_corr_ID;
                            dsCorrLink.Tables["INPUT_MAIN"].Rows.Add(dr);

                            eRetVal = DeLinkCorrespondence(dsCorrLink);
                            if (eRetVal != CEnumerator.ReturnCode.PASS)
                            {
                                eRetVal = CEnumerator.ReturnCode.FAIL;
                                return eRetVal;
                            }
                        }
                        if (parent_CorrID_inputs > 0)
                        {
                            // Link Correspondence
                            dsCorrLink = GetSchemaLinkCorrespondence();

                            dr = null;
                            dr = dsCorrLink.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = 1;
                            dr["PARENT_CORR_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PARENT_CORR_ID"];
                            dr["REPLY_CORR_ID"] = CORR_ID;
                            dr["CORR_GROUP_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_GROUP_ID"];
                            dsCorrLink.Tables["INPUT_MAIN"].Rows.Add(dr);

                            eRetVal = LinkCorrespondence(dsCorrLink);
                            if (eRetVal != CEnumerator.ReturnCode.PASS)
                            {
                                eRetVal = CEnumerator.ReturnCode.FAIL;
                                return eRetVal;
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception, including the input check thrown above and DataRow or conversion
                // errors, becomes FAIL with message 1 carrying the exception text. The finally
                // block then rolls back.
                eRetVal = CEnumerator.ReturnCode.FAIL;
                liErrMsg = new List<string>();
                liErrMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 1, liErrMsg, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAIL);
            }
            finally
            {
                // A commit needs a PASS result and every soft-failure flag still true. A failed
                // commit is logged and turns the result into FAIL.
                if (eRetVal == CEnumerator.ReturnCode.PASS && bUpdateDocmentTitle && bObsoleteDoc && bReviseDoc && bUpdateTask && bUpdateDocStatus && bUpdateTasksAffectivity && bUpdateLinkedDocs && bUpdateTransmittal)
                {
                    if (bIsThisProcessRunningInTransaction == true)
                    {
                        bIsThisProcessRunningInTransaction = false;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.PASS)
                        {
                            oDTools.TransactionErrorLogger("Method Name : Release" + "\t" + " Transaction Commit Failed", null);
                            eRetVal = CEnumerator.ReturnCode.FAIL;
                        }
                    }

                    // The checklist task starts only when the commit did not fail. Affectivity
                    // rows are then handed back in oDsInput, merged into an existing
                    // AFFECTIVITY_DETAILS table or attached as a new table.
                    if (oChecklistTask != null && eRetVal != CEnumerator.ReturnCode.FAIL)
                    {
                        oChecklistTask.Start();
                    }

                    if (dtAffectivityDetails != null && dtAffectivityDetails.Rows.Count > 0)
                    {
                        if (oDsInput.Tables.Contains("AFFECTIVITY_DETAILS"))
                        {
                            oDsInput.Tables["AFFECTIVITY_DETAILS"].Merge(dtAffectivityDetails);
                        }
                        else
                        {
                            oDsInput.Tables.Add(dtAffectivityDetails);
                        }
                    }
                }
                else
                {
                    // Every other outcome is reported as FAIL and rolled back when this call
                    // opened the transaction. A failed rollback is only logged.
                    eRetVal = CEnumerator.ReturnCode.FAIL;

                    if (bIsThisProcessRunningInTransaction == true)
                    {
                        bIsThisProcessRunningInTransaction = false;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.PASS)
                        {
                            oDTools.TransactionErrorLogger("Method Name : Release" + "\t" + " Transaction Rollback Failed", null);
                            eRetVal = CEnumerator.ReturnCode.FAIL;
                        }
                    }
                }

                // Diagnostics completion runs on every path, and the locals are released
                // afterwards.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completion);
                oDiagnostics = null;
                liSQL = null;
                liParams = null;
                oDBManager = null;
                oDsDocDetails = null;
                oDs = null;
                oDTools = null;
                oNumberGenerator = null;
                sUpdatedOn = null;
                sFiltColValueParams = null;
                sAppl = null;
                sTargetFullName = null;
                oDsObsolete = null;
                dr = null;
                sNewRevNoValue = null;
                sOldRevNoValue = null;
                dsReviseData = null;
                dsDocTask = null;
                oDsTask = null;
                dtProcessDetails = null;
                oWBS = null;
                oDsUpdateDocument = null;
                oWorkflow = null;
                dsDocApprCount = null;
                old_doc_no = null;
                old_task_client_doc_no = null;
                old_task_vendor_doc_no = null;
                old_sheet_no = null;
                old_apr_req_code = null;
                dtAffectivityDetails = null;
                dsInternalRev = null;
                oDsTasksOfDocument = null;
                liAuditChange = null;
                sAuditChanges = null;
                sOldRevisionNote = null;
                sCurrentRevNoValue = null;
                dsParams = null;
                dsFileRcvProp = null;
                liErrMsg = null;
                dsFileDetails = null;
                dsCorrParams = null;
                liRecipientSQL = null;
                liExtRecipientSQL = null;
                dsMailID = null;
                oCustomProperties = null;
                dsCustomProperties = null;
                dsTransDetails = null;
                dsDocument = null;
                oCUtility = null;
                oDsReplace = null;
                liSQLs = null;
                dsGroupUsers = null;
                dsDistributionGroups = null;
            }
            // This return reads eRetVal after the finally block has run, so a failed commit or a
            // soft-failure rollback on this path is reported as FAIL.
            return eRetVal;
        }

        #endregion
    }
}
