/*
 * Checks in a new file in place of a checked-out one for a CDocument object. It reads the
 * checked-out file's properties and clears the lock on the old file row. For DOCUMENT, DRAWING,
 * DOCMASTER and PROJMASTER objects it either revises the document or adds a version. It then
 * registers or creates the new file, queues type-specific updates in sqlCollection, runs them in
 * one call, refreshes associations after a revision and inserts a newly created file through
 * ManageFile. Immediate and queued statements share the transaction begun after validation;
 * operation logging and the background checklist task run after the commit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;

using Wrench_Shared;


namespace PelvaNix
{
    /// <summary>
    /// This class performs all the operations related to a document.
    /// </summary>
    public partial class CDocument
    {
        /// <summary>
        /// This  function performs all the tasks involved in checking in a file.
        /// </summary>
        /// <param name="oDsInput">It is a dataset of type INPUT_ADD_DOCUMENT.
        /// It Contains the information about the file to be checked in.
        /// </param>
        /// <param name="bKeepCheckedOut">if true, the new file of a document stays checked out.</param>
        /// <param name="bFromReplace">if the checkin has been called from Replace, this parameter must be true.</param>
        /// <returns>Success or Failure.</returns>
        public CEnumerator.ReturnCode Checkin(DataSet oDsInput, bool bKeepCheckedOut, bool bFromReplace = false)
        {
            // Checks in the edited file of a document or other file-based object inside one
            // database transaction. The transaction is committed only when Begin returned Success,
            // and it is committed or rolled back exactly once, because rc is reset to None after
            // the first commit or rollback. Returns Success, Warning when only the operation log
            // failed, or Fail.
            var WrenchDiag = new CDiagnostics(ref moBaton);

            // iutil, Wrench and oCUtil each receive moBaton by reference. The Begin, Commit and
            // Rollback calls all go through this one Wrench instance, as do the queries and
            // statements issued below, so the finally block closes the same transaction that the
            // try block opened.
            var iutil = new CTools(ref moBaton);
            CDBManager Wrench = new CDBManager(ref moBaton);

            // rc tracks the transaction, not the outcome. It stays None until Begin is attempted,
            // then holds Begin's result, and is reset to None once a commit or rollback has been
            // attempted. rcReturn is what the caller gets: it starts as Success and only moves to
            // Fail on an early exit or exception, or to Warning when logging fails after the
            // commit.
            var rc = CEnumerator.ReturnCode.None;
            var rcReturn = CEnumerator.ReturnCode.Success;
            // iFileId is the checked-out file being replaced and iNewFileId the file that takes
            // its place. Both start at -1, but int.TryParse overwrites them with 0 when the input
            // cell is blank or not a number.
            int iFileId = -1;
            int iNewFileId = -1;
            DataTable dtFileInfo = null;
            int iIDocId = -1;
            int iDocType = -1;
            int iTransId = -1;
            int iTemplateId = -1;
            int iSessionId = -1;
            // Checkout owner, time, machine and path of the old file default to empty strings and
            // are only replaced by non-blank values from the properties row.
            string sCOutBy = string.Empty;
            string sCOutOn = string.Empty;
            string sCOutMcId = string.Empty;
            string sCOutPath = string.Empty;
            string sOrgFileName = string.Empty;
            int iIndivReport2Id = -1;
            string sReturnMsg = string.Empty;
            string sServerVaultPath = string.Empty;
            string sVaultPath = string.Empty;
            // iIncrRevNo receives INC_REV_NO_ON_REPLACE for the document's GENO_KEY; only the
            // values 1 and 2 let a changed revision index or value trigger a revision. iOperation
            // stays -1 unless INPUT_MAIN carries a non-blank OPERATION column.
            int iIncrRevNo = -1;
            int iOperation = -1;
            DataSet dsRecord = null;
            DataSet parms = null;
            // sqlCollection gathers statements that run together in one ExecuteSQL call near the
            // end of the try block, after every statement that runs immediately. Entries come from
            // the released-revision remark, the new-file updates and the type-specific updates.
            List<string> sqlCollection = new List<string>();
            CUtility oCUtil = new CUtility(ref moBaton);
            CChecklist oChecklist = null;
            // GPS values default to 0 and an empty location; they only reach ManageFile when the
            // new file is created in this call.
            decimal Latitude = default(decimal);
            decimal Longitude = default(decimal);
            float Altitude = 0;
            string GPSLocation = string.Empty;


            var dsReports = new DataSet();
            DataSet dsIndivReports2 = null;

            // Origin and sharing values used when the new file is granted to the user's origin.
            // The markup and comment sharing types start at 2 and keep that value when the
            // configuration query returns no row; a configured 0 is later replaced by SHARED_VIEW.
            int iUserOriginId = 0;
            int iSharingType = 0;
            int iMarkupSharingtype = 2;
            int iCommentSharingtype = 2;
            DataSet dsViewType = null;

            DataSet dsAccessibleObjFileorigin = null;
            DataSet DSFileOriginData = null;
            DataRow dr = null;
            // blnDocNew becomes true when no new file id was supplied and one is created here; it
            // selects the ManageFile insert and skips the registration statement 1031.
            // blnDocUpdated marks that the document-type update branch ran, and blnNotifyUsers
            // that a revision was triggered; both must be true for the association refresh.
            bool blnDocNew = false;
            bool blnDocUpdated = false;
            List<string> saAssoCollection = null;
            bool blnNotifyUsers = false;
            var dsAssoDocs = new DataSet();
            DataSet dsSchUpdateDoc = null;

            try
            {
                // Diagnostics started here are stopped in the finally block, so every exit path,
                // including early returns and exceptions, pairs Start with Stop.
                WrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                iutil.CreateTableProcessDetails();
                oCUtil = new CUtility(ref moBaton);

                // Validation runs before the transaction begins. At this point rc is still None,
                // so the finally block neither commits nor rolls back when this returns Fail.
                if (ValidateCheckin(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    rcReturn = CEnumerator.ReturnCode.Fail;
                    return rcReturn;
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId);

                // A FILE_ID that is blank or not numeric parses to 0 before this lookup. If
                // GetFileProperties returns no row for the id, the 'file' not-found exception
                // below is thrown.
                dtFileInfo = GetFileProperties(iFileId);

                // This exception is thrown before Begin. The catch block then records the message
                // and sets Fail while rc is still None, so no rollback is attempted.
                if ((dtFileInfo == null) || dtFileInfo.Rows.Count < 1)
                {
                    List<string> saValues = new List<string>();
                    saValues.Add("file");
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Engine,
                                                                           3, saValues, 1)));
                }

                // All values of the checked-out file come from the first properties row. A failed
                // int.TryParse stores 0, not the -1 the variable started with; for example a blank
                // VERSION_NO gives iCOutVersion 0.
                int.TryParse(dtFileInfo.Rows[0]["IDOC_ID"].ToString(), out iIDocId);

                int.TryParse(dtFileInfo.Rows[0]["DOC_TYPE"].ToString(), out iDocType);

                // The old file's IS_CHECKEDOUT value is kept here and written unchanged onto the
                // new file when bKeepCheckedOut keeps it checked out.
                int iIsUploadedYN = -1;
                int.TryParse(dtFileInfo.Rows[0]["IS_CHECKEDOUT"].ToString(), out iIsUploadedYN);

                int iCOutVersion = -1;
                int.TryParse(dtFileInfo.Rows[0]["VERSION_NO"].ToString(), out iCOutVersion);

                int iCOutIntRevNo = -1;
                int.TryParse(dtFileInfo.Rows[0]["INT_REV_NO"].ToString(), out iCOutIntRevNo);

                // The checkout columns are captured before the lock is cleared further down,
                // because the keep-checked-out branch copies them onto the new file row.
                if (dtFileInfo.Rows[0]["COUT_BY"].ToString().Length > 0)
                    sCOutBy = dtFileInfo.Rows[0]["COUT_BY"].ToString();

                if (dtFileInfo.Rows[0]["COUT_ON"].ToString().Length > 0)
                    sCOutOn = dtFileInfo.Rows[0]["COUT_ON"].ToString();

                if (dtFileInfo.Rows[0]["COUT_MCID"].ToString().Length > 0)
                    sCOutMcId = dtFileInfo.Rows[0]["COUT_MCID"].ToString();

                if (dtFileInfo.Rows[0]["COUT_PATH"].ToString().Length > 0)
                    sCOutPath = dtFileInfo.Rows[0]["COUT_PATH"].ToString();


                int iVaultType = -1;
                int.TryParse(dtFileInfo.Rows[0]["VAULT_TYPE"].ToString(), out iVaultType);
                
                // ORIGINAL_F_NAME from the input is the name given to ManageFile for a new file.
                // The stored SOURCE_LOCATION takes precedence over the input's, as chosen before
                // ManageFile is called.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGINAL_F_NAME"].ToString().Length > 0)
                    sOrgFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGINAL_F_NAME"].ToString();

                string sOriginalSrcLocation = string.Empty;
                if (dtFileInfo.Rows[0]["SOURCE_LOCATION"].ToString().Length > 0)
                    sOriginalSrcLocation = dtFileInfo.Rows[0]["SOURCE_LOCATION"].ToString();

                CEnumerator.Document.DocumentType eDocType;
                // Enum.TryParse on the numeric DOC_TYPE string yields the matching enum value. A
                // number outside the defined members still parses, matches none of the type
                // branches below, and so only the shared file-level steps run for it.
                Enum.TryParse(iDocType.ToString(), out eDocType);
                // NEW_FILE_ID may name a file that already exists; when it is blank or 0 it parses
                // to 0 and a new file is created further down.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_FILE_ID"].ToString(), out iNewFileId);

                int iRelatedFileId = -1;
                // RELATED_FILE_ID is handed to ManageFile for a new file, except for
                // LINKED_DOCUMENT, where it is reset to -1 first.
                int.TryParse(dtFileInfo.Rows[0]["RELATED_FILE_ID"].ToString(), out iRelatedFileId);

                // Every database change from here on belongs to this transaction. If Begin fails,
                // rc is Fail as well as rcReturn, so the finally block neither commits nor rolls
                // back.
                rc = Wrench.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);

                if (rc == CEnumerator.ReturnCode.Fail)
                {
                    rcReturn = CEnumerator.ReturnCode.Fail;
                    return rcReturn;
                }

                int iPreservedFile = -1;
                // For a file whose VAULT_TYPE is 1, the server's SERVER_VAULT_PATH is looked up,
                // the file's VAULT_PATH is kept for ManageFile and MANAGE_PRESERVED_FILE is read.
                // A failed server lookup only adds an error message, and the check-in continues.
                if (iVaultType == 1)
                {
                    //1. Get Server Path
                    CSQLManager.MakeParm(ref parms, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER, this.moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    if (Wrench.GetFieldValue("SERVER_MST", "SERVER_VAULT_PATH", ref sServerVaultPath, parms) == CEnumerator.ReturnCode.Fail)
                    {
                        saAssoCollection = new List<string>();
                        saAssoCollection.Add("document");
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Engine,
                                                          3, saAssoCollection, 1),"",-1,-1,"",(int)CEnumerator.MessageClass.Debugging,null, CEnumerator.MessageType.Error,null,CEnumerator.ReturnCode.Fail);
                    }

                    //2. Get Vault Path of the file
                    sVaultPath = dtFileInfo.Rows[0]["VAULT_PATH"].ToString();

                    // iPreservedFile stays -1 for other vault types. So the VAULT_TYPE 1 written
                    // to the new file and the vault path passed to ManageFile occur only for vault
                    // type 1 with MANAGE_PRESERVED_FILE set to 1.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MANAGE_PRESERVED_FILE"].ToString(), out iPreservedFile);

                    
                    // MANAGE_W_DRIVE_CHECKOUT_XML is set to 1 on the caller's own input row, and
                    // the int column is added first if it is missing. The caller's DataSet
                    // therefore changes as a side effect of this call.
                    if(!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MANAGE_W_DRIVE_CHECKOUT_XML"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("MANAGE_W_DRIVE_CHECKOUT_XML",typeof(int));
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["MANAGE_W_DRIVE_CHECKOUT_XML"] = 1;
                    }
                    else
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["MANAGE_W_DRIVE_CHECKOUT_XML"] = 1;
                }

                #region update values to remove lock on file
                string sSetStatement = string.Empty;
                // The set clause clears IS_CHECKEDOUT and nulls the four checkout columns of the
                // old file, and for vault type 1 also sets its VAULT_TYPE to 0. It runs at once
                // through statement 1007, not through sqlCollection, so ManageVault and the
                // revision logic already see the unlocked row inside the transaction.
                parms = new DataSet();
                CSQLManager.MakeParm(ref parms, "IS_CHECKEDOUT", CEnumerator.DBManager.DataTypes.NUMBER, "0", CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref parms, "COUT_BY", CEnumerator.DBManager.DataTypes.STRING, null, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref parms, "COUT_ON", CEnumerator.DBManager.DataTypes.DATETIME, null, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref parms, "COUT_MCID", CEnumerator.DBManager.DataTypes.STRING, null, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref parms, "COUT_PATH", CEnumerator.DBManager.DataTypes.STRING, null, CEnumerator.DBManager.DBOperators.EQUAL);
                if (iVaultType == 1)
                {
                    CSQLManager.MakeParm(ref parms, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, "0", CEnumerator.DBManager.DBOperators.EQUAL);
                }
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, parms);
                var lstParams = new List<string>();
                lstParams.Add(sSetStatement);
                lstParams.Add(iFileId.ToString());

                // Any result other than Success stops the check-in. The finally block then rolls
                // back, because rc still holds Success from Begin.
                if (Wrench.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Engine,
                                                1007, lstParams)) != CEnumerator.ReturnCode.Success)
                {
                    rcReturn = CEnumerator.ReturnCode.Fail;
                    return rcReturn;
                }
                #endregion

                #region Migrate Document
                if (iVaultType == 1)
                {
                    // ManageVault runs on the old file after its VAULT_TYPE has been set to 0 in
                    // this transaction. A Fail adds message 173 and aborts the check-in with a
                    // rollback.
                    if (ManageVault(iFileId, false) == CEnumerator.ReturnCode.Fail)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Engine, 173, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.Debugging, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }
                }
                #endregion

                // OPERATION is optional. Of its values, only FILE_REPLACE changes the flow below,
                // by skipping both the revision block and the user-revision update.
                if(oDsInput.Tables["INPUT_MAIN"].Columns.Contains("OPERATION") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION"].ToString(), out iOperation);
                }

                #region Checkin Document

                // Revision and version handling apply only to DOCUMENT, DRAWING, DOCMASTER and
                // PROJMASTER objects; every other type goes straight to file registration.
                if (eDocType == CEnumerator.Document.DocumentType.DOCUMENT || eDocType == CEnumerator.Document.DocumentType.DRAWING
                    || eDocType == CEnumerator.Document.DocumentType.DOCMASTER || eDocType == CEnumerator.Document.DocumentType.PROJMASTER)
                {
                    // iIntRevNo is set only on the revisable-checkout path, where it targets the
                    // internal revision after the checked-out one.
                    int iIntRevNo = -1;
                    /* Get the Document Details */
                    dsRecord = new DataSet();
                    bool blnIsRevisableChkout = false;

                    int iDocStatus = -1;
                    int iCanCreateRevision = 0;
                    string sUserRevNoValue = string.Empty;
                    string sComments = string.Empty;

                    saAssoCollection = new List<string>();
                    saAssoCollection.Add(iIDocId.ToString());
                    // Statement 13 reads the current document record for IDOC_ID. Its
                    // REV_NO_INDEX, user revision fields, GENO_KEY, LCS_CODE and series ids are
                    // the baseline the input is compared with, and its DOC_NO is reused in the log
                    // message after the commit.
                    dsRecord = Wrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 13, saAssoCollection), false);

                    if (dsRecord == null || dsRecord.Tables.Count < 1
                        || dsRecord.Tables[0].Rows.Count < 1)
                    {
                        saAssoCollection = new List<string>();
                        saAssoCollection.Add("document");
                        throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Engine,
                                                                           3, saAssoCollection, 1)));
                    }


                    int.TryParse(dsRecord.Tables[0].Rows[0]["DOC_STATUS"].ToString(),
                                      out iDocStatus);

                    // Index and value pairs start equal, at -1 and empty, so a blank input column
                    // never counts as a change. The stored value is only read when the input
                    // supplies one; for example input REV_NO_INDEX 3 against a blank stored index
                    // compares 3 with -1, which counts as changed.
                    int iExtRevIndex = -1;
                    int iCurrentExtRevIndex = -1;
                    string sExtRevValue = string.Empty;
                    string sCurrentExtRevValue = string.Empty;
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString().Trim().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(), out iExtRevIndex);
                        if (dsRecord.Tables[0].Rows[0]["REV_NO_INDEX"].ToString().Trim().Length > 0)
                            int.TryParse(dsRecord.Tables[0].Rows[0]["REV_NO_INDEX"].ToString(), out iCurrentExtRevIndex);
                    }
                    // USER_REV_NO_INDEX takes precedence over USER_REV_NO_VALUE, and the stored
                    // column of the same name supplies the comparison value. Input 'B' against
                    // stored 'A' is a change; blanks in both input columns leave both sides empty
                    // and equal.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim().Length > 0)
                    {
                        sExtRevValue = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString();
                        if (dsRecord.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim().Length > 0)
                            sCurrentExtRevValue = dsRecord.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString();
                    }
                    else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Trim().Length > 0)
                    {
                        sExtRevValue = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString();
                        if (dsRecord.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString().Trim().Length > 0)
                            sCurrentExtRevValue = dsRecord.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();
                    }

                    int iLCStatus = -1;
                    // The document's GENO_KEY selects the DP_LEVEL_DOC row whose
                    // INC_REV_NO_ON_REPLACE becomes iIncrRevNo. A failed lookup aborts the
                    // check-in and the transaction is rolled back.
                    int.TryParse(dsRecord.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iLCStatus);
                    parms = new DataSet();
                    CSQLManager.MakeParm(ref parms, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, iLCStatus.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    if (Wrench.GetFieldValue("DP_LEVEL_DOC", "INC_REV_NO_ON_REPLACE", ref iIncrRevNo, parms) == CEnumerator.ReturnCode.Fail)
                    {
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }

                    string sLifeCyclePhase = string.Empty;
                    string sCurrentLifeCyclePhase = string.Empty;
                    // When the input has no LCS_CODE, both phase strings stay empty, so the phase
                    // comparison below is equal and cannot trigger a revision by itself.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString().Trim().Length > 0)
                    {
                        sLifeCyclePhase = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString();
                        sCurrentLifeCyclePhase = dsRecord.Tables[0].Rows[0]["LCS_CODE"].ToString();
                    }

                    // REV_REQUIRED is optional. Only the value 1 forces a revision; a blank or
                    // missing column leaves iCanCreateRevision at 0.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REV_REQUIRED") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQUIRED"].ToString().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQUIRED"].ToString(), out iCanCreateRevision);
                    }

                    // Any operation other than FILE_REPLACE, including none given (-1), enters the
                    // revision and user-revision logic.
                    if (iOperation < 0 || iOperation != (int)CEnumerator.Document.Operations.FILE_REPLACE)
                    {
                        
                        // Because && binds tighter than ||, a revision is triggered when
                        // REV_REQUIRED is 1, or when iIncrRevNo is 1 or 2 and the revision index
                        // or user revision value differs, or when the lifecycle phase code differs
                        // whatever iIncrRevNo is. Example: iIncrRevNo 0 with index 2 to 3 and the
                        // same phase gives no revision; the same input with phase A to B gives
                        // one.
                        if (iCanCreateRevision == 1 || (((iIncrRevNo == 1 || iIncrRevNo == 2)
                                && (iExtRevIndex != iCurrentExtRevIndex || !(sExtRevValue.Equals(sCurrentExtRevValue)))
                                || !(sLifeCyclePhase.Equals(sCurrentLifeCyclePhase)))))
                        {
                            blnNotifyUsers = true;
                            dsSchUpdateDoc = new DataSet();
                            dsSchUpdateDoc = this.GetSchemaUpdateDocument();

                            // Allows the checked out document to be migrated to the new revision.
                            if (!(dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("CAN_REVISE_CHECKEDOUT_DOC")))
                            {
                                dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("CAN_REVISE_CHECKEDOUT_DOC");
                            }

                            // A single UpdateDocument row is built for this IDOC_ID. Each optional
                            // part is filled only when the input supplies it, so the other columns
                            // stay unset in the row.
                            dr = dsSchUpdateDoc.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = 1;
                            dr["IDOC_ID"] = iIDocId;

                            // iExtRevIndex is 0 or more only when REV_NO_INDEX was supplied. The
                            // matching EXTERNAL_REV_NO is read from REV_SERIES_DTL_MSTR by the
                            // document's REV_SERIES_ID with this index as INTERNAL_REV_NO; a
                            // failed lookup adds message 258 and aborts. blnIsRevisableChkout
                            // records that this path ran.
                            if (iExtRevIndex >= 0)
                            {
                                dr["REV_NO_INDEX"] = iExtRevIndex;
                                dr["REV_SERIES_ID"] = dsRecord.Tables[0].Rows[0]["REV_SERIES_ID"].ToString();

                                var tparms = new DataSet();
                                CSQLManager.MakeParm(ref tparms, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.NUMBER, dsRecord.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref tparms, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, iExtRevIndex.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                if (Wrench.GetFieldValue("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", ref sUserRevNoValue, tparms) == CEnumerator.ReturnCode.Fail)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Engine, 258, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.Debugging, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                    rcReturn = CEnumerator.ReturnCode.Fail;
                                    return rcReturn;
                                }
                                dr["REV_NO_VALUE"] = sUserRevNoValue;
                                blnIsRevisableChkout = true;
                            }
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString().Trim().Length > 0)
                            {
                                dr["LCS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString();
                            }

                            // With a user revision index, the series id comes from the input when
                            // it parses to a positive number, else from the stored
                            // USER_REV_SERIES_ID, else from the stored REV_SERIES_ID. Example: an
                            // input of '0' is not positive, so a stored user series of 12 is used,
                            // or the main series if that is blank.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim().Length > 0)
                            {
                                dr["USER_REV_NO_INDEX"] = sExtRevValue;

                                int preUsrRevSeriesID = 0;
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString().Trim().Length > 0 && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out preUsrRevSeriesID) && preUsrRevSeriesID > 0)
                                {
                                    dr["USER_REV_SERIES_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"].ToString();
                                }
                                else if (dsRecord.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString().Length > 0)
                                {
                                    dr["USER_REV_SERIES_ID"] = dsRecord.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString();
                                }
                                else
                                {
                                    dr["USER_REV_SERIES_ID"] = dsRecord.Tables[0].Rows[0]["REV_SERIES_ID"].ToString();
                                }
                                
                                // On the indexed path USER_REV_NO_VALUE is written either way, as
                                // an empty string when the input leaves it blank.
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Trim().Length > 0)
                                {
                                    dr["USER_REV_NO_VALUE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString();
                                }
                                else
                                    dr["USER_REV_NO_VALUE"] = string.Empty;

                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString().Trim().Length > 0)
                                {
                                    dr["USER_REV_NO_STATUS"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString();
                                }
                            }
                            else if (sExtRevValue.Length > 0)
                            {
                                dr["USER_REV_NO_VALUE"] = sExtRevValue;
                                dr["USER_REV_SERIES_ID"] = 0;
                                dr["USER_REV_NO_INDEX"] = -1;

                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString().Trim().Length > 0)
                                {
                                    dr["USER_REV_NO_STATUS"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_STATUS"].ToString();
                                }
                            }

                            dr["CAN_REVISE_CHECKEDOUT_DOC"] = 1;

                            dsSchUpdateDoc.Tables["INPUT_MAIN"].Rows.Add(dr);

                           
                            // Both skip flags are set on row 0, the only row added, before
                            // UpdateDocument runs. The finally block later removes
                            // SKIP_EDIT_METADATA_SECURITY from this DataSet when it has rows.
                            if (!(dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY")))
                                dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY");

                            dsSchUpdateDoc.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"] = "1";

                            if (!(dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY")))
                                dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));

                            dsSchUpdateDoc.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_METADATA_SECURITY"] = "1";
                            // UpdateDocument runs immediately inside the open transaction; any
                            // result other than Success aborts and rolls back.
                            if (UpdateDocument(dsSchUpdateDoc, false, false) != CEnumerator.ReturnCode.Success)
                            {
                                rcReturn = CEnumerator.ReturnCode.Fail;
                                return rcReturn;
                            }
  
                            // The revision remark and the new version below run only when the
                            // revision index changed. With an unchanged index, including both at
                            // -1, the version is created by the check after this block instead.
                            if (iExtRevIndex != iCurrentExtRevIndex)
                            {
                                // For a RELEASED document, a remark 'overridden by <name>' is
                                // queued in sqlCollection rather than run now, keyed by the
                                // document and its checked-out internal revision number. USER_NAME
                                // is used when the lookup yields a non-empty value; otherwise the
                                // login name is used.
                                if (iDocStatus == (int)CEnumerator.Status.RELEASED)
                                {
                                    parms = new DataSet();
                                    CSQLManager.MakeParm(ref parms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, this.moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                                    Wrench.GetFieldValue("USER_MSTR", "USER_NAME", ref sComments, parms);
                                    parms = new DataSet();
                                    CSQLManager.MakeParm(ref parms, "REVISION_REMARKS", CEnumerator.DBManager.DataTypes.STRING, "overridden by " + (!String.IsNullOrEmpty(sComments) ? sComments : this.moBaton.msLoginName), CEnumerator.DBManager.DBOperators.EQUAL);
                                    
                                    sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, parms);
                                    saAssoCollection = new List<string>();
                                    saAssoCollection.Add(sSetStatement);

                                    saAssoCollection.Add(iIDocId.ToString());
                                    saAssoCollection.Add(iCOutIntRevNo.ToString());
                                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 1017, saAssoCollection));
                                }

                                /* Create New Version for the Document */
                                if (CreateDocVersion(iIDocId, true) == CEnumerator.ReturnCode.Fail)
                                {
                                    rcReturn = CEnumerator.ReturnCode.Fail;
                                    return rcReturn;
                                }

                                // Only on the external-index path, statement 1047 runs at once
                                // with INT_REV_NO set to the checked-out revision, keyed by the
                                // document, the next internal revision and the checked-out
                                // version. Example: checked-out INT_REV_NO 3 gives iIntRevNo 4,
                                // and the set clause writes 3.
                                if (blnIsRevisableChkout)
                                {
                                    /* Update Is_Revisable_chkout Flag to DOC_REV_DTL */
                                    var sqlRevisableCollection = new List<string>();
                                    iIntRevNo = iCOutIntRevNo + 1;
                                    sSetStatement = string.Empty;
                                    saAssoCollection = new List<string>();
                                    parms = new DataSet();
                                    CSQLManager.MakeParm(ref parms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, iCOutIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                    sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, parms);
                                    saAssoCollection.Add(sSetStatement);
                                    saAssoCollection.Add(iIDocId.ToString());
                                    saAssoCollection.Add(iIntRevNo.ToString());
                                    saAssoCollection.Add(iCOutVersion.ToString());
                                    sqlRevisableCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 1047, saAssoCollection));
                                    if (Wrench.ExecuteSQL(sqlRevisableCollection) != CEnumerator.ReturnCode.Success)
                                    {
                                        rcReturn = CEnumerator.ReturnCode.Fail;
                                        return rcReturn;
                                    }
                                }
                            }
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim().Length > 0)
                        {

                            int usrExtRevIndex = -1;
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"].ToString(), out usrExtRevIndex);
                            dsSchUpdateDoc = new DataSet();
                            dsSchUpdateDoc = this.GetSchemaUpdateDocument();
                            dr = dsSchUpdateDoc.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = 1;
                            dr["IDOC_ID"] = iIDocId;

                            if (usrExtRevIndex == -1)
                            {
                                dr["USER_REV_NO_VALUE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString();
                                dr["USER_REV_SERIES_ID"] = 0;
                                dr["USER_REV_NO_INDEX"] = -1;
                            }
                            else
                            {
                                dr["USER_REV_NO_VALUE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString();
                                if (dsRecord.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString().Length > 0)
                                {
                                    dr["USER_REV_SERIES_ID"] = dsRecord.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString();
                                }
                                else
                                {
                                    dr["USER_REV_SERIES_ID"] = dsRecord.Tables[0].Rows[0]["REV_SERIES_ID"].ToString();
                                }
                                dr["USER_REV_NO_INDEX"] = usrExtRevIndex;
                            }
                            dsSchUpdateDoc.Tables["INPUT_MAIN"].Rows.Add(dr);

                            if (!(dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY")))
                                dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY");

                            dsSchUpdateDoc.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"] = "1";

                            if (!(dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY")))
                                dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));

                            dsSchUpdateDoc.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_METADATA_SECURITY"] = "1";
                            if (UpdateDocument(dsSchUpdateDoc, false, false) != CEnumerator.ReturnCode.Success)
                            {
                                rcReturn = CEnumerator.ReturnCode.Fail;
                                return rcReturn;
                            }
                        }
                    }

                    // True when the revision index is unchanged, or when no revision was forced
                    // and either iIncrRevNo is neither 1 nor 2 or neither index nor user value
                    // changed. Example: no REV_NO_INDEX in the input leaves both indexes at -1, so
                    // a version is created here; a FILE_REPLACE that skipped the block above is
                    // also evaluated here.
                    if ((iCanCreateRevision != 1 && ((iIncrRevNo != 1 && iIncrRevNo != 2)
                                                    || (iExtRevIndex == iCurrentExtRevIndex && sExtRevValue.Equals(sCurrentExtRevValue))))
                                                    || iExtRevIndex == iCurrentExtRevIndex)
                    {                    
                            if (CreateDocVersion(iIDocId, true) == CEnumerator.ReturnCode.Fail)
                            {
                                rcReturn = CEnumerator.ReturnCode.Fail;
                                return rcReturn;
                            }
                    }

                    // CreateXrefDocVersion runs for every document-type check-in after versioning;
                    // a Fail aborts and rolls back.
                    if (CreateXrefDocVersion(iIDocId) == CEnumerator.ReturnCode.Fail)
                    {
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }


                    var dsTask = new DataSet();
                    saAssoCollection = new List<string>();
                    saAssoCollection.Add(iIDocId.ToString());
                    saAssoCollection.Add("0");
                    // Schedule statement 79 lists tasks for this document, with 0 as its second
                    // argument. A result with no table adds message 271 and fails the check-in,
                    // while an empty table is accepted. Each returned TASK_ID gets a
                    // SCHEDULED_TASK_DOCCHANGERQST request through oCUtil.
                    dsTask = Wrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Schedule, 79, saAssoCollection), false);


                    // If the task query returns no table, an error message is added and the
                    // check-in returns Fail.
                    if (dsTask == null || dsTask.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Engine, 271, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.Debugging, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }
                    else
                    {
                        if (dsTask.Tables[0].Rows.Count > 0)
                        {
                            var oCWbs = new CWorkBreakdownStructure(ref moBaton);
                            for (var iRow = 0; iRow < dsTask.Tables[0].Rows.Count; iRow++)
                            {
                                int iTaskId = -1;
                                int.TryParse(dsTask.Tables[0].Rows[iRow]["TASK_ID"].ToString(), out iTaskId);
                                oCUtil.ScheduledProcessRequest(iTaskId, CEnumerator.Objects.Document, (int)(CEnumerator.Schedule.TaskType.SCHEDULED_TASK_DOCCHANGERQST), 0);
                            }
                        }
                    }
                }
                #endregion

                int iServerIdParam = -1;
                int.TryParse(dtFileInfo.Rows[0]["SERVER_ID"].ToString(), out iServerIdParam);
                // A file stored on another server keeps that server id only when
                // DENY_REPLICATION_SERVER has a row for that source and this server; otherwise the
                // new file is assigned to the current server. Example: stored on server 2, running
                // on 5, no deny row: iServerIdParam becomes 5.
                if (iServerIdParam != this.moBaton.iServerId)
                {
                    parms = new DataSet();
                    CSQLManager.MakeParm(ref parms, "SOURCE_SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER, iServerIdParam.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "DEST_SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER, this.moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    if (Wrench.GetRowCount("DENY_REPLICATION_SERVER", "SOURCE_SERVER_ID", parms) == 0)
                    {
                        iServerIdParam = this.moBaton.iServerId;
                    }

                }



                #region create entries in EXTN_TBL and FILE_TBL for the new file, and check availability of the new document in denyreplicationservers
                // With no usable NEW_FILE_ID, CreateFileInfo creates the new file on the chosen
                // server and returns its id by ref. blnDocNew then routes the later ManageFile
                // insert and skips statement 1031.
                if (iNewFileId < 1)
                {
                    blnDocNew = true;
                    // To add the new file (in EXTN_TBL and FILE_TBL)
                    if (CreateFileInfo(eDocType, ref iNewFileId, iServerIdParam, true) == CEnumerator.ReturnCode.Fail)
                    {
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }
                }
                /*Use the source location of the original file; if it has none, use the one sent in the input*/
                string sLocation;
                if (sOriginalSrcLocation.Length == 0)
                    sLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_LOCATION"].ToString();
                else
                    sLocation = sOriginalSrcLocation;

                // TEMP_FILE_URL, IS_ENCRYPTED and FILE_TYPE are used by ManageFile for a new file;
                // FILE_TYPE is read again for the PDF conversion check.
                string sTempFileUrl = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMP_FILE_URL"].ToString();

                int iEncrypted = 0;
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_ENCRYPTED"].ToString(), out iEncrypted);
                string sFileType = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_TYPE"].ToString();


                // For document types checked in with bKeepCheckedOut, the new file row gets the
                // old file's IS_CHECKEDOUT value and checkout columns captured earlier, so the
                // checkout carries over to the new file. The check-in COMMENTS are not written on
                // this path.
                if ((eDocType == CEnumerator.Document.DocumentType.DOCUMENT ||
                    eDocType == CEnumerator.Document.DocumentType.DRAWING ||
                    eDocType == CEnumerator.Document.DocumentType.DOCMASTER ||
                    eDocType == CEnumerator.Document.DocumentType.PROJMASTER) && bKeepCheckedOut)
                {
                    /* Keep the new file checked out by the user */
                    sSetStatement = string.Empty;
                    saAssoCollection = new List<string>();
                    parms = new DataSet();
                    CSQLManager.MakeParm(ref parms, "IS_CHECKEDOUT", CEnumerator.DBManager.DataTypes.NUMBER, iIsUploadedYN.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "COUT_BY", CEnumerator.DBManager.DataTypes.STRING, sCOutBy, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "COUT_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCOutOn, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "COUT_MCID", CEnumerator.DBManager.DataTypes.STRING, sCOutMcId, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "COUT_PATH", CEnumerator.DBManager.DataTypes.STRING, sCOutPath, CEnumerator.DBManager.DBOperators.EQUAL);

                    // FILE_LAST_MODIFIED_ON is set here only when supplied, unlike the other
                    // branch, which writes it in every case.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_LAST_MODIFIED_ON"].ToString().Trim().Length > 0)
                    {
                        CSQLManager.MakeParm(ref parms, "FILE_LAST_MODIFIED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_LAST_MODIFIED_ON"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    // A preserved vault file gets VAULT_TYPE 1 on the new row, matching the 0
                    // written to the old row earlier.
                    if ((iPreservedFile == 1))
                    {
                        CSQLManager.MakeParm(ref parms, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, "1", CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    // For a new file that already existed, DOC_TYPE is copied from the old file
                    // and statement 1031 is queued to mark it SUBMITED with the current time and
                    // login as registration. A file created by CreateFileInfo skips both.
                    if ((blnDocNew == false))
                    {
                        CSQLManager.MakeParm(ref parms, "DOC_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, iDocType.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, parms);
                    saAssoCollection.Add(sSetStatement);
                    saAssoCollection.Add(iNewFileId.ToString());

                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine,
                                                         1007, saAssoCollection));
                    if (blnDocNew == false)
                    {
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Document.FileStatus.SUBMITED).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref parms, "REGISTERED_ON", CEnumerator.DBManager.DataTypes.DATETIME, iutil.GetDate(CEnumerator.TimeAccuracy.Sec, false, CEnumerator.Utilities.CustomDateFormat.SQL_DATETIME_DB), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref parms, "REGISTERED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, parms);
                        saAssoCollection = new List<string>();
                        saAssoCollection.Add(sSetStatement);
                        saAssoCollection.Add(iNewFileId.ToString());

                        
                        sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine,
                                                             1031, saAssoCollection));

                    }
                }
                else
                {
                    // This branch covers every other case, document types without bKeepCheckedOut
                    // as well as every non-document type. It writes the check-in COMMENTS and
                    // FILE_LAST_MODIFIED_ON to the new file; the VAULT_TYPE, DOC_TYPE and
                    // registration steps match the branch above.
                    sSetStatement = string.Empty;
                    saAssoCollection = new List<string>();
                    parms = new DataSet();
                    CSQLManager.MakeParm(ref parms, "CIN_COMMENT", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "FILE_LAST_MODIFIED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_LAST_MODIFIED_ON"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    if ((iPreservedFile == 1))
                    {
                        CSQLManager.MakeParm(ref parms, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, "1", CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if ((blnDocNew == false))
                    {
                        CSQLManager.MakeParm(ref parms, "DOC_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, iDocType.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, parms);
                    saAssoCollection.Add(sSetStatement);
                    saAssoCollection.Add(iNewFileId.ToString());

                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine,
                                                         1007, saAssoCollection));

                    if (blnDocNew == false)
                    {
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Document.FileStatus.SUBMITED).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref parms, "REGISTERED_ON", CEnumerator.DBManager.DataTypes.DATETIME, iutil.GetDate(CEnumerator.TimeAccuracy.Sec, false, CEnumerator.Utilities.CustomDateFormat.SQL_DATETIME_DB), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref parms, "REGISTERED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, parms);
                        saAssoCollection = new List<string>();
                        saAssoCollection.Add(sSetStatement);
                        saAssoCollection.Add(iNewFileId.ToString());
                        sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine,
                                                             1031, saAssoCollection));

                    }
                }
                #endregion
                #region Update INTERNAL extn values
                // For document types the document record is pointed at the new file and stamped as
                // last edited by the current login. The new file is also shared with the user's
                // origin when that origin has no access row for it yet.
                if (eDocType == CEnumerator.Document.DocumentType.DOCUMENT || eDocType == CEnumerator.Document.DocumentType.DRAWING
                    || eDocType == CEnumerator.Document.DocumentType.DOCMASTER || eDocType == CEnumerator.Document.DocumentType.PROJMASTER)
                {

                    int iEnablePublish = -1;
                    int iIsPublished = -1;
                    // IS_PUBLISHED from the input is used only when ENABLE_PUBLISHING is 1;
                    // otherwise 0 is written. A blank input value also parses to 0.
                    if (Wrench.GetFieldValue("CONFIG_DOC", "ENABLE_PUBLISHING", ref iEnablePublish, null) == CEnumerator.ReturnCode.Fail)
                    {
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }

                    if (iEnablePublish == 1)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PUBLISHED"].ToString(), out iIsPublished);
                    }
                    else
                        iIsPublished = 0;


                    sSetStatement = string.Empty;
                    parms = new DataSet();
                    saAssoCollection = new List<string>();
                    CSQLManager.MakeParm(ref parms, "FILE_COMPOSITION", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_COMPOSITION"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, iutil.GetDate(CEnumerator.TimeAccuracy.Sec, true, CEnumerator.Utilities.CustomDateFormat.SQL_DATETIME_DB), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "IS_EMPTY_FILE", CEnumerator.DBManager.DataTypes.NUMBER, "0", CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "IS_PUBLISHED", CEnumerator.DBManager.DataTypes.NUMBER, iIsPublished.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // FILE_ID and FILE_ID_ON_CHECK_IN both receive the new file id in statement
                    // 1001 for this document.
                    CSQLManager.MakeParm(ref parms, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iNewFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "FILE_ID_ON_CHECK_IN", CEnumerator.DBManager.DataTypes.NUMBER, iNewFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, parms);
                    saAssoCollection.Add(sSetStatement);
                    saAssoCollection.Add(iIDocId.ToString());
                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 1001, saAssoCollection));

                    // Statements 3008 and 1036 are queued with the login, the current time and the
                    // document id, and 1036 also with the new file id. The same pair is queued for
                    // the correspondence, comment, markup, attachment and report types below.
                    saAssoCollection = new List<string>();
                    saAssoCollection.Add(moBaton.msLoginName);
                    saAssoCollection.Add(iutil.GetDate(CEnumerator.TimeAccuracy.Sec, false, CEnumerator.Utilities.CustomDateFormat.SQL_DATETIME_DB));
                    saAssoCollection.Add(iIDocId.ToString());
                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 3008, saAssoCollection));

                    saAssoCollection = new List<string>();
                    saAssoCollection.Add(iNewFileId.ToString());
                    saAssoCollection.Add(moBaton.msLoginName);
                    saAssoCollection.Add(iutil.GetDate(CEnumerator.TimeAccuracy.Sec, true, CEnumerator.Utilities.CustomDateFormat.SQL_DATETIME_DB));
                    saAssoCollection.Add(iIDocId.ToString());
                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 1036, saAssoCollection));

                    parms = new DataSet();
                    CSQLManager.MakeParm(ref parms, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, this.moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    Wrench.GetFieldValue("USER_MSTR", "ORIGIN_ID", ref iUserOriginId, parms);
                    saAssoCollection = new List<string>();
                    dsAccessibleObjFileorigin = new DataSet();
                    saAssoCollection.Add(iNewFileId.ToString());
                    saAssoCollection.Add(iUserOriginId.ToString());
                    // Statement 420 looks for access of the user's origin to the new file. Only an
                    // empty result table leads to a SHARED_VIEW grant through ManageFileOrigin,
                    // whose Fail aborts; a null result or no table adds nothing.
                    dsAccessibleObjFileorigin = Wrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 420, saAssoCollection), false);

                    // if already no entry for doc in the file_origin
                    if (dsAccessibleObjFileorigin != null && dsAccessibleObjFileorigin.Tables.Count > 0
                          && dsAccessibleObjFileorigin.Tables[0].Rows.Count == 0)
                    {
                        parms = new DataSet();
                        DSFileOriginData = new DataSet();
                        DSFileOriginData = this.GetSchemaManageFileOrigin();
                        dr = DSFileOriginData.Tables["INPUT_MAIN"].NewRow();
                        dr["PROCESS_ID"] = 1;
                        dr["FILE_ID"] = iNewFileId;
                        DSFileOriginData.Tables["INPUT_MAIN"].Rows.Add(dr);

                        dr = DSFileOriginData.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                        dr["PROCESS_ID"] = 1;
                        dr["ORIGIN_ID"] = iUserOriginId;
                        dr["SHARE_TYPE"] = (int)CEnumerator.Document.ShareType.SHARED_VIEW;
                        DSFileOriginData.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(dr);

                        // to given view access for the current added file to the current origin.
                        if (ManageFileOrigin(DSFileOriginData) == CEnumerator.ReturnCode.Fail)
                        {
                            rcReturn = CEnumerator.ReturnCode.Fail;
                            return rcReturn;
                        }
                    }

                    // blnDocUpdated is set only after every document-type update above has run or
                    // been queued, and it gates the association refresh after execution.
                    blnDocUpdated = true;
                }
                else if (eDocType == CEnumerator.Document.DocumentType.OUTCORRESPONDENCE ||
                    eDocType == CEnumerator.Document.DocumentType.COMMENT ||
                    eDocType == CEnumerator.Document.DocumentType.INCORRESPONDENCE ||
                    eDocType == CEnumerator.Document.DocumentType.MARKUP_SESSION ||
                    eDocType == CEnumerator.Document.DocumentType.COMMENT_ATTACHMENT ||
                    eDocType == CEnumerator.Document.DocumentType.ISSUE_ATTACHMENT ||
                    eDocType == CEnumerator.Document.DocumentType.TASK_ATTACHMENT ||
                    eDocType == CEnumerator.Document.DocumentType.DISCUSSION_ATTACHMENT ||
                    eDocType == CEnumerator.Document.DocumentType.REPORT ||
                    eDocType == CEnumerator.Document.DocumentType.MARKUP_ATTACHMENT ||
                    eDocType == CEnumerator.Document.DocumentType.MARKUP_IMAGE ||
                    eDocType == CEnumerator.Document.DocumentType.MARKUP_PDF ||
                    eDocType == CEnumerator.Document.DocumentType.MOBILE_MARKUP)
                {
                    saAssoCollection = new List<string>();
                    saAssoCollection.Add(moBaton.msLoginName);
                    saAssoCollection.Add(iutil.GetDate(CEnumerator.TimeAccuracy.Sec, false, CEnumerator.Utilities.CustomDateFormat.SQL_DATETIME_DB));
                    saAssoCollection.Add(iIDocId.ToString());
                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 3008, saAssoCollection));

                    saAssoCollection = new List<string>();
                    saAssoCollection.Add(iNewFileId.ToString());
                    saAssoCollection.Add(moBaton.msLoginName);
                    saAssoCollection.Add(iutil.GetDate(CEnumerator.TimeAccuracy.Sec, true, CEnumerator.Utilities.CustomDateFormat.SQL_DATETIME_DB));
                    saAssoCollection.Add(iIDocId.ToString());
                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 1036, saAssoCollection));

                    if ((eDocType == CEnumerator.Document.DocumentType.COMMENT ||
                        eDocType == CEnumerator.Document.DocumentType.MARKUP_SESSION ||
                        eDocType == CEnumerator.Document.DocumentType.MARKUP_ATTACHMENT ||
                        eDocType == CEnumerator.Document.DocumentType.MARKUP_IMAGE ||
                        eDocType == CEnumerator.Document.DocumentType.MARKUP_PDF ||
                        eDocType == CEnumerator.Document.DocumentType.COMMENT_ATTACHMENT ||
                        eDocType == CEnumerator.Document.DocumentType.ISSUE_ATTACHMENT ||
                        eDocType == CEnumerator.Document.DocumentType.TASK_ATTACHMENT ||
                        eDocType == CEnumerator.Document.DocumentType.DISCUSSION_ATTACHMENT ||
                        eDocType == CEnumerator.Document.DocumentType.MOBILE_MARKUP)
                        && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SHARE_TYPE"))
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString(), out iSharingType);

                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iNewFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // An origin row is added only when FILE_ORIGIN has none for the new file,
                        // and only for the comment, markup and attachment types whose input
                        // carries a SHARE_TYPE column.
                        if (Wrench.GetRowCount("FILE_ORIGIN", "FILE_ID", parms) < 1)
                        {
                            parms = new DataSet();
                            CSQLManager.MakeParm(ref parms, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, this.moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            Wrench.GetFieldValue("USER_MSTR", "ORIGIN_ID", ref iUserOriginId, parms);

                            DSFileOriginData = new DataSet();
                            DSFileOriginData = this.GetSchemaManageFileOrigin();

                            dr = DSFileOriginData.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = 1;
                            dr["FILE_ID"] = iNewFileId;
                            DSFileOriginData.Tables["INPUT_MAIN"].Rows.Add(dr);

                            dr = DSFileOriginData.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                            dr["PROCESS_ID"] = 1;
                            dr["ORIGIN_ID"] = iUserOriginId;

                            // A SHARE_TYPE of 0 or less, including one that fails to parse, falls
                            // back to configuration statement 345. Markup types use
                            // MARKUP_SHARING_TYPE and the rest COMMENT_SHARING_TYPE, and a
                            // configured 0 becomes SHARED_VIEW. With no configuration row, both
                            // stay at 2.
                            if (iSharingType <= 0)
                            {
                                dsViewType = new DataSet();
                                dsViewType = Wrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 345), false);

                                if (dsViewType != null && dsViewType.Tables.Count > 0 && dsViewType.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(dsViewType.Tables[0].Rows[0]["COMMENT_SHARING_TYPE"].ToString(), out iCommentSharingtype);
                                    int.TryParse(dsViewType.Tables[0].Rows[0]["MARKUP_SHARING_TYPE"].ToString(), out iMarkupSharingtype);
                                }

                                //access for markups and comments need to be given with different share type
                                if (eDocType == CEnumerator.Document.DocumentType.MARKUP_SESSION ||
                                    eDocType == CEnumerator.Document.DocumentType.MARKUP_IMAGE ||
                                    eDocType == CEnumerator.Document.DocumentType.MOBILE_MARKUP ||
                                    eDocType == CEnumerator.Document.DocumentType.MARKUP_PDF ||
                                    eDocType == CEnumerator.Document.DocumentType.MARKUP_ATTACHMENT)
                                {
                                    iSharingType = iMarkupSharingtype == 0 ? (int)CEnumerator.Document.ShareType.SHARED_VIEW : iMarkupSharingtype;
                                }
                                else
                                {
                                    iSharingType = iCommentSharingtype == 0 ? (int)CEnumerator.Document.ShareType.SHARED_VIEW : iCommentSharingtype;
                                }
                            }


                            dr["SHARE_TYPE"] = iSharingType;
                            DSFileOriginData.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(dr);

                            if (ManageFileOrigin(DSFileOriginData) == CEnumerator.ReturnCode.Fail)
                            {
                                rcReturn = CEnumerator.ReturnCode.Fail;
                                return rcReturn;
                            }

                        }
                    }
                }
                else if (eDocType == CEnumerator.Document.DocumentType.TRANSMITTAL)
                {
                    // The transmittal is found by a REPORT_FILE_ID equal to the old file id, and
                    // statement 1005 is queued to point it at the new file. iTransId is reused
                    // later for the PDF conversion lookup.
                    parms = new DataSet();
                    CSQLManager.MakeParm(ref parms, "REPORT_FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    if (Wrench.GetFieldValue("TRANSMITTAL_MST", "TRANS_ID", ref iTransId, parms) == CEnumerator.ReturnCode.Fail)
                    {
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }
                    sSetStatement = string.Empty;
                    parms = new DataSet();
                    saAssoCollection = new List<string>();
                    CSQLManager.MakeParm(ref parms, "REPORT_FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iNewFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, iutil.GetDate(CEnumerator.TimeAccuracy.Sec, true, CEnumerator.Utilities.CustomDateFormat.SQL_DATETIME_DB), CEnumerator.DBManager.DBOperators.EQUAL);
                    sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, parms);
                    saAssoCollection.Add(sSetStatement);
                    saAssoCollection.Add(iTransId.ToString());
                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Transmittal, 1005, saAssoCollection));
                }
                else if (eDocType == CEnumerator.Document.DocumentType.CORRESPONDENCE)
                {
                    // Statement 392 reads the old file's correspondence template. A result with no
                    // table aborts, but an empty table leaves iTemplateId at -1, and statement
                    // 1023 is still queued with -1.
                    iTemplateId = -1;
                    dsReports = new DataSet();
                    saAssoCollection = new List<string>();
                    saAssoCollection.Add(iFileId.ToString());
                    dsReports = Wrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 392, saAssoCollection), false);
                    if (dsReports != null && dsReports.Tables.Count > 0)
                    {
                        if (dsReports.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsReports.Tables[0].Rows[0]["TEMPLATE_ID"].ToString(), out iTemplateId);
                        }
                    }
                    else
                    {
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }
                    sSetStatement = string.Empty;
                    parms = new DataSet();
                    saAssoCollection = new List<string>();
                    CSQLManager.MakeParm(ref parms, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iNewFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref parms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, iutil.GetDate(CEnumerator.TimeAccuracy.Sec, true, CEnumerator.Utilities.CustomDateFormat.SQL_DATETIME_DB), CEnumerator.DBManager.DBOperators.EQUAL);
                    sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, parms);
                    saAssoCollection.Add(sSetStatement);
                    saAssoCollection.Add(iTemplateId.ToString());
                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 1023, saAssoCollection));

                    // The TEMPLATE_HTML_LINK row of the old file supplies a second template id,
                    // whose FILE_ID is set to the new file by statement 1024.
                    parms = new DataSet();
                    iTemplateId = -1;
                    CSQLManager.MakeParm(ref parms, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    if (Wrench.GetFieldValue("TEMPLATE_HTML_LINK", "TEMPLATE_ID", ref iTemplateId, parms) == CEnumerator.ReturnCode.Fail)
                    {
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }
                    sSetStatement = string.Empty;
                    parms = new DataSet();
                    saAssoCollection = new List<string>();
                    CSQLManager.MakeParm(ref parms, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iNewFileId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, parms);
                    saAssoCollection.Add(sSetStatement);
                    saAssoCollection.Add(iTemplateId.ToString());
                    sqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 1024, saAssoCollection));
                }
                #endregion

                

                // All queued statements run here in one call, after every immediate statement
                // above. This check compares with Fail while earlier ones compare with Success, so
                // a Warning result continues.
                if (Wrench.ExecuteSQL(sqlCollection) == CEnumerator.ReturnCode.Fail)
                {
                    rcReturn = CEnumerator.ReturnCode.Fail;
                    return rcReturn;
                }


                // Associations move to the latest version only for document types where a revision
                // was triggered. rcReturn cannot be Fail here, because every Fail above returns at
                // once.
                if (blnDocUpdated && blnNotifyUsers && rcReturn != CEnumerator.ReturnCode.Fail)
                {
                    /*
                     * Update Association for Latest ODT/HTML on Revise Operation
                     * Associations like Correpondence, Comment, SCB, Deliverable re associated with latest available ODT/HTML document version
                     * after a document revise operation.
                     */

                    saAssoCollection = new List<string>();
                    saAssoCollection.Add(iIDocId.ToString());
                    dsAssoDocs = Wrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Engine, 405, saAssoCollection), false);
                    if (dsAssoDocs != null && dsAssoDocs.Tables.Count > 0 && dsAssoDocs.Tables[0].Rows.Count > 0)
                    {
                        // One schema DataSet is reused for all parents. After each
                        // UpdateAssoDocumentWithLatest call its rows are cleared, so the next call
                        // sees only its own parent row; Clear removes rows but keeps the
                        // IS_AUTO_PROCESS column added once here.
                        DataSet dsSchUpdateAssoDoc = GetSchemaUpdateAssoDocumentWithLatest();
                        if (dsSchUpdateAssoDoc != null && !(dsSchUpdateAssoDoc.Tables["INPUT_MAIN"].Columns.Contains("IS_AUTO_PROCESS")))
                        {
                            dsSchUpdateAssoDoc.Tables["INPUT_MAIN"].Columns.Add("IS_AUTO_PROCESS", typeof(int));
                        }

                        for (int iRow = 0; iRow < dsAssoDocs.Tables[0].Rows.Count; iRow++)
                        {
                            dr = dsSchUpdateAssoDoc.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = 1;
                            dr["PARENT_IDOC_ID"] = dsAssoDocs.Tables[0].Rows[iRow]["PARENT_IDOC_ID"];
                            dr["ASSO_IDOC_ID"] = iIDocId.ToString();
                            dr["ASSO_TYPE"] = (int)CEnumerator.Document.OperationCategory.ASSOCIATION;
                            dr["IS_AUTO_PROCESS"] = 1;

                            dsSchUpdateAssoDoc.Tables["INPUT_MAIN"].Rows.Add(dr);
                            if (UpdateAssoDocumentWithLatest(dsSchUpdateAssoDoc) == CEnumerator.ReturnCode.Fail)
                            {
                                rcReturn = CEnumerator.ReturnCode.Fail;
                                return rcReturn;
                            }
                            // Adding file as association will change the revision number ,
                            // clear the datatset to copy only the new revision number during the next iteration
                            dsSchUpdateAssoDoc.Clear();
                        }
                    }

                }

                // The vault path becomes the message passed to ManageFile only for a preserved
                // vault file; otherwise sReturnMsg stays empty.
                if (iVaultType == 1 && iPreservedFile == 1)
                {
                    sReturnMsg = sVaultPath;
                }


                #region Manage File Function to update EXTN_TBL And FILE_TBL For the New File
                // Only a file created in this call is inserted through ManageFile. Its GPS values
                // come from optional columns, each parsed only when present, and a failed parse
                // leaves 0.
                if (blnDocNew)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LOCATION"))
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LATITUDE"))
                            decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LATITUDE"].ToString(), out Latitude);
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_LONGITUDE"))
                            decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LONGITUDE"].ToString(), out Longitude);
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GPS_ALTITUDE"))
                            float.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_ALTITUDE"].ToString(), out Altitude);
                        // A DataRow cell holding DBNull compares unequal to null, so a present but
                        // empty GPS_LOCATION column gives an empty string here; null reaches
                        // ManageFile when the column is absent.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"] != null)
                        {
                            GPSLocation = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"].ToString();
                        }
                        else
                        {
                            GPSLocation = null;
                        }
                    }
                    else
                    {
                        GPSLocation = null;
                    }
                    // Linked documents are inserted with a related file id of -1.
                    if (eDocType == CEnumerator.Document.DocumentType.LINKED_DOCUMENT)
                        iRelatedFileId = -1;

                    // ManageFile inserts the new file with the name, temporary URL, location,
                    // encryption flag, type, vault message and GPS data gathered above; a Fail
                    // aborts and rolls back.
                    if (ManageFile(iNewFileId, sOrgFileName, sTempFileUrl, sLocation, iEncrypted,
                                       sFileType, (int)CEnumerator.Document.IndMgmtType.INSERT, sReturnMsg, string.Empty,
                                       Latitude, Longitude, Altitude, GPSLocation, iRelatedFileId, -1) == CEnumerator.ReturnCode.Fail)
                    {
                        rcReturn = CEnumerator.ReturnCode.Fail;
                        return rcReturn;
                    }

                    // The created file id is written back to the caller's input row, so the caller
                    // can read it after the check-in.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_FILE_ID"] = iNewFileId;
                }
                #endregion

                #region get the state of related reports and incorrespondences

                // A CONVERT_RPT_TO_PDF value of 1 on the transmittal makes its new file a
                // candidate for the PDF request below.
                if (eDocType == CEnumerator.Document.DocumentType.TRANSMITTAL)
                {
                    saAssoCollection = new List<string>();
                    saAssoCollection.Add(iTransId.ToString());
                    dsIndivReports2 = new DataSet();
                    dsIndivReports2 = Wrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Transmittal, 47, saAssoCollection), false);
                    if (dsIndivReports2 != null && dsIndivReports2.Tables.Count > 0)
                    {
                        if (dsIndivReports2.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsIndivReports2.Tables[0].Rows[0]["CONVERT_RPT_TO_PDF"].ToString(), out iIndivReport2Id);
                        }
                    }

                }
                #endregion

                // A PDF request is created for a DOCUMENT, or a transmittal flagged for
                // conversion, when the upper-cased FILE_TYPE is listed in
                // PDF_CONVERTABLE_FILETYPES and NeedPDFConversion succeeds with session RECORD.
                // Drawings and master types do not get one, and a blank FILE_TYPE skips the check.
                if ((eDocType == CEnumerator.Document.DocumentType.DOCUMENT) || (eDocType == CEnumerator.Document.DocumentType.TRANSMITTAL && iIndivReport2Id == 1))
                {
                    int iobjectType = -1;
                    int iRefId = -1;
                    int iAssoType = -1;
                    sFileType = string.Empty;
                    sFileType = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_TYPE"].ToString();
                    if (sFileType.Length > 0)
                    {
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "FILE_TYPE", CEnumerator.DBManager.DataTypes.STRING, sFileType.ToString().ToUpper(), CEnumerator.DBManager.DBOperators.EQUAL);
                        if (Wrench.GetRowCount("PDF_CONVERTABLE_FILETYPES", "FILE_TYPE", parms) > 0)
                        {
                            
                            DataSet dsOperation = new DataSet();
                            DataRow drOperation = null;

                            if (this.NeedPDFConversion(CEnumerator.Objects.File, CEnumerator.Document.Operations.CHECKIN, ref iSessionId) == CEnumerator.ReturnCode.Success
                                && iSessionId == (int)CEnumerator.Session.OnDemandPdf.RECORD)
                            {

                                // Documents are recorded against the document id as ARCHIVE,
                                // transmittals against the transmittal id as FILE_REV.
                                if (eDocType == CEnumerator.Document.DocumentType.DOCUMENT)
                                {
                                    iobjectType = (int)CEnumerator.Document.OperationCategory.DOCUMENT;
                                    iAssoType = (int)CEnumerator.File.RevisionLogFileType.ARCHIVE;
                                    iRefId = iIDocId;
                                }
                                else if (eDocType == CEnumerator.Document.DocumentType.TRANSMITTAL)
                                {
                                    iobjectType = (int)CEnumerator.Document.OperationCategory.TRANSMITTAL;
                                    iAssoType = (int)CEnumerator.File.RevisionLogFileType.FILE_REV;
                                    iRefId = iTransId;
                                }

                                dsOperation = GetSchemaCreatePDFRequest();
                                drOperation = dsOperation.Tables["INPUT_MAIN"].NewRow();

                                drOperation["PROCESS_ID"] = (int)CEnumerator.Document.PDFOperations.ADD_DOC;
                                drOperation["FILE_ID"] = iNewFileId;
                                drOperation["FORCE_CREATE"] = 0;
                                drOperation["OBJECT_TYPE"] = iobjectType;
                                drOperation["OBJECT_ID"] = iRefId;
                                drOperation["OBJECT_ASSO_TYPE"] = iAssoType;
                                dsOperation.Tables["INPUT_MAIN"].Rows.Add(drOperation);
                                CreatePDFRequest(dsOperation);
                            }
                        }
                    }
                }
                //add entry to Autoreplicaitonqueue
                if (iNewFileId > 0)
                    CreateAutoReplicationRequest(iNewFileId);

                // The commit happens here, before logging and checklist processing. rc is set to
                // None so the finally block does not commit again.
                if ((rcReturn == CEnumerator.ReturnCode.Success) ||
                    (rcReturn == CEnumerator.ReturnCode.Warning))
                {
                    // Any path reaching this point still has rcReturn Success, so the commit runs
                    // whenever Begin succeeded. A failed commit returns Fail, and with rc already
                    // None the finally block attempts no rollback.
                    if (rc == CEnumerator.ReturnCode.Success)
                    {
                        rc = CEnumerator.ReturnCode.None;
                        if (Wrench.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            iutil.TransactionErrorLogger("Method Name : CheckIn" + '\t' + " Transaction Commit Failed");
                            rcReturn = CEnumerator.ReturnCode.Fail;
                            return rcReturn;
                        }
                    }
                }

                

                /* Log Operation */
                if (!bFromReplace)
                {
                    // Logging runs after the commit, so its failure only lowers the result to
                    // Warning and cannot undo the check-in. Document types log against IDOC_ID
                    // with the checked-out revision, version and DOC_NO; other types log against
                    // the old file id with ORIGINAL_F_NAME. A check-in called from Replace skips
                    // logging.
                    if (eDocType == CEnumerator.Document.DocumentType.DOCUMENT || eDocType == CEnumerator.Document.DocumentType.DRAWING || eDocType == CEnumerator.Document.DocumentType.DOCMASTER || eDocType == CEnumerator.Document.DocumentType.PROJMASTER)
                    {
                        if (LogOperation(CEnumerator.Document.Operations.CHECKIN,
                                        iIDocId, -1, iCOutIntRevNo, iCOutVersion,
                                        "Document " + '\'' + dsRecord.Tables[0].Rows[0]["DOC_NO"].ToString() + '\'' + " has been checked in.") == CEnumerator.ReturnCode.Fail)
                        {
                            rcReturn = CEnumerator.ReturnCode.Warning;
                        }
                    }
                    else
                    {
                        if (LogOperation(CEnumerator.Document.Operations.CHECKIN,
                                        -1, iFileId, -1, -1,
                                         "File " + '\'' + oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGINAL_F_NAME"].ToString() + '\'' + " has been checked in.") == CEnumerator.ReturnCode.Fail)
                        {
                            rcReturn = CEnumerator.ReturnCode.Warning;
                        }
                    }
                }


                #region Create Checklist Instance
                // The checklist runs on a background task with the baton returned by CopyBaton
                // rather than moBaton itself. The task is not awaited, its outcome never reaches
                // rcReturn, and it starts only after the commit above.
                if (eDocType == CEnumerator.Document.DocumentType.DOCUMENT || eDocType == CEnumerator.Document.DocumentType.DRAWING || eDocType == CEnumerator.Document.DocumentType.DOCMASTER || eDocType == CEnumerator.Document.DocumentType.PROJMASTER)
                {
                    oCUtil = new CUtility(ref moBaton);
                    var taskEngineBaton = oCUtil.CopyBaton(moBaton);

                    oChecklist = new CChecklist(ref taskEngineBaton);
                    // Create/Update Instance with current version no of document
                    Task.Factory.StartNew(() =>
                    {
                        oChecklist.ProcessCheckList(iIDocId, 0, true);
                        return;
                    });
                }
                #endregion
            }
            #region exception handling
            catch (Exception ex)
            {
                // Any exception, including the not-found errors thrown above, ends as Fail with
                // its message added. The finally block rolls back only while the transaction is
                // still open, so work committed before the exception stays committed.
                rcReturn = CEnumerator.ReturnCode.Fail;
                var saExceptionMsg = new List<string>();
                saExceptionMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Engine, 1, saExceptionMsg, 1), "",-1,-1,"",(int)CEnumerator.MessageClass.Debugging,null, CEnumerator.MessageType.Error,null, CEnumerator.ReturnCode.Fail);
            }
            finally
            {
                // Success or Warning commits an open transaction, and anything else rolls it back.
                // Both run only while rc holds Success, which is not the case before Begin, after
                // a failed Begin or after the commit in the try block.
                if ((rcReturn == CEnumerator.ReturnCode.Success) ||
                    (rcReturn == CEnumerator.ReturnCode.Warning))
                {
                    if (rc == CEnumerator.ReturnCode.Success)
                    {
                        rc = CEnumerator.ReturnCode.None;
                        if (Wrench.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            iutil.TransactionErrorLogger("Method Name : Checkin" + '\t' + " Transaction Commit Failed");
                            rcReturn = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
                else
                { 
                    if (rc == CEnumerator.ReturnCode.Success)
                    {
                        rc = CEnumerator.ReturnCode.None;
                        if (Wrench.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            iutil.TransactionErrorLogger("Method Name : Checkin" + '\t' + " Transaction Rollback Failed");
                            rcReturn = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }


                // The SKIP_EDIT_METADATA_SECURITY column set on the update DataSet is removed
                // again whenever that DataSet has rows.
                if (dsSchUpdateDoc != null && dsSchUpdateDoc.Tables.Count > 0 && dsSchUpdateDoc.Tables.Contains("INPUT_MAIN") && dsSchUpdateDoc.Tables["INPUT_MAIN"].Rows.Count > 0
                    && dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                {
                    dsSchUpdateDoc.Tables["INPUT_MAIN"].Columns.Remove("SKIP_EDIT_METADATA_SECURITY");
                }

                // Diagnostics are stopped and the locals released on every path, including early
                // returns and exceptions.
                WrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                WrenchDiag = null;
                dtFileInfo = null;
                sCOutBy = null;
                sCOutOn = null;
                sCOutMcId = null;
                sCOutPath = null;
                sOrgFileName = null;
                dsRecord = null;
                iutil = null;
            }
            #endregion

            // Reached when the try block finishes or an exception has been caught; early returns
            // inside the try block have already returned their own value.
            return rcReturn;
        }
    }
}
