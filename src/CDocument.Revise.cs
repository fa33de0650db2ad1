/*
 * Revises a document together with any dependent child documents found through its external
 * references, inside one database transaction. Revise builds an INPUT_MAIN work table of child
 * rows (PARENT 0) followed by the requested document's rows (PARENT 1), then makes two passes over
 * it. The first pass runs before the transaction starts and gives each row a new file record by
 * cloning, copying or creating file info. The second pass runs inside the transaction and updates
 * each document's revision fields, then runs follow-up steps such as custom properties, access
 * lists, task revival, publishing and attachment inheritance. Hard failures roll everything back,
 * while failures of follow-up steps only downgrade the result.
 */
#region USING DIRECTIVES
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.Task;
using Wrench_SQLBank;
using Wrench_Utilities;
using FileOperation = Wrench_Shared.CEnumerator.Document.FileOperation;
using DocumentType = Wrench_Shared.CEnumerator.Document.DocumentType;
#endregion USING DIRECTIVES

namespace PelvaNix
{
    /// <summary>
    /// Type             : Class 
    /// Class Name       : CDocument
    /// Purpose          : Having all methods which are using DataSet input for all document operations 
    /// </summary> 
    public partial class CDocument
    {
        /// <summary>
        /// Function Name   : Revise
        /// Function Desc   : This function used for Revise operation for Document
        /// </summary>
        /// <param name="oDsInput"> Input is a Dataset</param>
        /// <param name="bCanReviseWithOutFile">Input is a boolean.If set as true,this function skips even when files not cloned in vault</param>
        /// <returns> Retuns the result</returns>
        public Wrench_Shared.CEnumerator.ReturnCode Revise(DataSet oDsInput,bool bUpdatePercentage, bool bUpdateStatus, bool bCanReviseWithOutFile = false)
        {
            // Returns FAILED, SUCCESSFUL or SUCCESSFUL_WITH_ERROR. Failures are reported through
            // moBaton.Messages and, per document, as rows in the caller's PROCESS_DETAILS table,
            // which is created here if it is missing. An AFFECTIVITY_DETAILS table may also be
            // added to oDsInput. bUpdateStatus forces DOC_STATUS to NONE for every row and
            // suppresses task completion. bUpdatePercentage copies DOC_PERCENTAGE to parent rows
            // and resets progress on every row.
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CDBManager oDBManager = null;

            // eReturnCode stays FAILED until the last statements of the try block, so every early
            // return reports failure and lets finally roll back an open transaction.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.FAILED;
            // Tracks whether a transaction is open. It is set from BEGIN and reset to NONE as soon
            // as the transaction is committed or rolled back, so finally never ends it a second
            // time.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCodeDBTransaction = Wrench_Shared.CEnumerator.ReturnCode.NONE;
            DocumentType eDocType = DocumentType.NONE;

            CWorkBreakdownStructure oWorkBreakdownStructure = null;

            DataSet oDsDocInput = null;
            DataSet oDsExternalRef = null;
            DataSet oDsTransaction = null;
            DataSet oDsParm = null;
            DataSet oDsOutput = new DataSet();


            DataSet oDsTask = new DataSet();
            DataSet oDsCustomProperties = new DataSet();


            DataTable oDtExternalRef = null;
            DataTable oDtDwgInput = null;
            DataTable oDtAffectivity = null;
            DataTable oDsReviseTask = null;
            DataTable oDsProcess = null;

            DataRow[] drInputRow = null;
            DataRow[] drSuccessRows = null;
            DataRow drRow = null, drW = null, drCustomPropertiesIRow = null;

            List<string> oParamList = null;
            List<string> oErrorList = null;
            List<string> oLstErrorProcessDetails = null;

            String sDocumentNo = String.Empty;
            String sComments = String.Empty;
            String sRequestComments = String.Empty;
            String sCurrentDate = String.Empty;
            String sProcessName = String.Empty;
            String sSQL = String.Empty;
            String sWorkDirectory = String.Empty;
            String sExternalRevisionNo = String.Empty;
            String sRevNumValue = String.Empty;
            String sWhere = String.Empty;
            String processOwner = String.Empty;

            Int32 iDocStatus = 0;
            Int32 iDocId = 0;
            Int32 iCustomWSConfigValue = 0;
            Int32 iCloneFileId = 0;
            Int32 iFileId = 0;
            Int32 iFileUploadedStatus = -1;
            // Keeps -1 when the request has an empty REV_NO_INDEX; a negative value later means no
            // index was requested, so the current index plus one is used.
            Int32 iReviseSequence = -1;
            Int32 iRevisionSeriesId = 0;
            Int32 iOldReviseSeriesID = 0;
            Int32 iDocumentType_Id = 0;
            Int32 i, j, l = 0;
            Int32 iOldIntRevNo = 0;
            Int32 iRequestReviseSequence = -1;
            Int32 iRequestRevisionSeriesId = 0;
            Int32 iNewIntRevNo = 0;
            Int32 iVersionNumber = 0;
            Decimal dPercentage = 0;
            Int32 iProcessId = 0;
            Int32 iTaskId = 0;
            Int32 taskStatus = 0;

            // Shared by all rows. A hard failure in any row makes the whole batch roll back. Later
            // rows also test it, so they skip access-list creation and latest-revision linking
            // after any earlier failure.
            Boolean bSuccess = true;
            // Collects failures of follow-up steps that do not cause a rollback; when the batch
            // commits it turns the result into SUCCESSFUL_WITH_ERROR.
            Boolean bTaskSubError = false;
            Boolean bWorkAroundForReviseRejection = false;

            DataSet oDsTransaction_Rel = null;
            DataSet oDsLatestReferenceDIn = new DataSet();
            DataSet dsLatestDoc = new DataSet();
            DataRow drDocAssoLatest = null;
            DataSet oDsTransaction_HistoryInstance = null;

            String sPrevUserRevNoValue = String.Empty;
            Int32 iIntrStatId = -1;
            Int32 iLCSStatusId = -1;

            try
            {
                // START is paired with FINISH in finally, so the diagnosis is closed on every exit
                // path, including early returns and exceptions.
                oDiagnosis.WrenchDiagnosis(DiagnosisTrigger.START);

                // Only the first INPUT_MAIN row of the request is read. Its IDOC_ID must parse as
                // an integer; otherwise a HARD message is added and FAILED is returned before any
                // work is done.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 1) || (!oDsInput.Tables.Contains("INPUT_MAIN")) ||
                    (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) || (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocId)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.HARD, null, ReturnCode.FAILED, null);
                    return eReturnCode;
                }

                // ValidateRevise receives the whole request; on false the method returns FAILED
                // without adding a message of its own.
                if (ValidateRevise(oDsInput) == false)
                {
                    return eReturnCode;
                }

                // oDtDwgInput becomes the work table for this run, with one row per document to
                // revise. It holds the values both passes read and the results they write back:
                // CLONE_FILE_ID, FILE_UPLOADED_ON, LOGIN_NAME and IS_SUCCESS.
                oDtDwgInput     = new DataTable();
                oTools          = new CTools(ref moBaton);
                oDsDocInput     = new DataSet();

                oDtDwgInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtDwgInput, "IDOC_ID", DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDtDwgInput, "PARENT", DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDtDwgInput, "DOC_STATUS", DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDtDwgInput, "DOC_TYPE", DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDtDwgInput, "DOC_NO", DBManager.DataTypes.VARCHAR);
                oTools.AddInputDataColumn(ref oDtDwgInput, "REV_NO_INDEX", DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDtDwgInput, "REV_SERIES_ID", DBManager.DataTypes.INT);
                // IS_SUCCESS becomes 1 only after a row's revise SQL batch has executed; at the
                // end, affectivity is recorded only if at least one row has 1.
                oTools.AddInputDataColumn(ref oDtDwgInput, "IS_SUCCESS", DBManager.DataTypes.INT, true, false, "0");
                oTools.AddInputDataColumn(ref oDtDwgInput, "FILE_ID", DBManager.DataTypes.INT);

                //to check revision no
                oTools.AddInputDataColumn(ref oDtDwgInput, "INT_REV_NO", DBManager.DataTypes.INT);

                //Version Number
                oTools.AddInputDataColumn(ref oDtDwgInput, "VERSION_NO", DBManager.DataTypes.INT);

                //Need to clone file with upload status same as current file
                oTools.AddInputDataColumn(ref oDtDwgInput, "CLONE_FILE_ID", DBManager.DataTypes.INT);

                //WrenchDrive Path for this file
                oTools.AddInputDataColumn(ref oDtDwgInput, "WRENCH_DRIVE_PATH", DBManager.DataTypes.VARCHAR);

                //file modification flag
                oTools.AddInputDataColumn(ref oDtDwgInput, "FILE_UPLOADED_ON", DBManager.DataTypes.DATE);
                oTools.AddInputDataColumn(ref oDtDwgInput, "LOGIN_NAME", DBManager.DataTypes.VARCHAR);      
             
                oDsDocInput.Tables.Add(oDtDwgInput);

                // The request's work directory is copied into every row, children included, so the
                // clone step treats all documents alike.
                sWorkDirectory = oDsInput.Tables["INPUT_MAIN"].Rows[0]["WRENCH_DRIVE_PATH"].ToString();

                sRequestComments = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISION_COMMENTS"].ToString();
                
                // An empty REV_NO_INDEX leaves -1. A non-empty value that does not parse makes
                // TryParse set 0, which later counts as a requested index. The same holds for
                // REV_SERIES_ID: a missing or unparsable value gives 0, which keeps each
                // document's own series.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString().Length > 0)
                {
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(), out iReviseSequence);
                }
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevisionSeriesId);
                // The requested index and series are saved here because the second pass overwrites
                // iReviseSequence and iRevisionSeriesId for every row and restores them for each
                // parent row.
                iRequestReviseSequence = iReviseSequence;
                iRequestRevisionSeriesId = iRevisionSeriesId;
                Decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_PERCENTAGE"].ToString(), out dPercentage);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                oParamList = new List<string>();
                oParamList.Add(iDocId.ToString());

                // Query BIZLOGIC 1 is run for the requested IDOC_ID and filtered to the listed
                // fields, which are the ones copied into parent rows below. If it returns no rows,
                // the method fails before anything is changed.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1, oParamList), "IDOC_ID,DOC_STATUS,DOC_TYPE,DOC_NO,REV_NO_INDEX,REV_SERIES_ID,FILE_ID,INT_REV_NO,REV_NO_VALUE,VERSION_NO");

                oDsTransaction = new DataSet();
                oDBManager = new CDBManager(ref moBaton);

                oDsTransaction = oDBManager.GetData(sSQL, false);

                if ((oDsTransaction == null) || (oDsTransaction.Tables.Count < 1) || (oDsTransaction.Tables[0].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 272, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.HARD, null, ReturnCode.FAILED, null);
                    return eReturnCode;
                }

                // Dependent children are gathered only when NeedConsiderDependedChilds returns
                // true. Their rows are added before the parent rows, so the second pass revises
                // the children first.
                if (NeedConsiderDependedChilds(iDocId))
                {
                    if (GetExternalRefDetails(iDocId, ref oDsExternalRef) != ReturnCode.SUCCESSFUL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 78, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.HARD, null, ReturnCode.FAILED, null);
                        return eReturnCode;
                    }
                    // The references are sorted by IDOC_ID and copied into a new table, so the
                    // loop walks them in ascending id order and clears IS_DEPENDENT flags only in
                    // the copy.
                    oDsExternalRef.Tables[0].DefaultView.Sort = "IDOC_ID ASC";
                    oDtExternalRef = new DataTable();
                    oDtExternalRef = oDsExternalRef.Tables[0].DefaultView.ToTable();

                    for (j = 0; j < oDtExternalRef.Rows.Count; j++)
                    {
                        if (oDtExternalRef.Rows[j]["IS_DEPENDENT"].ToString().Equals("1"))
                        {
                            // A dependent row is dropped, with its flag cleared to 0, when another
                            // row has this row's IDOC_ID as X_IDOC_ID and no dependent row has
                            // this row's X_IDOC_ID as IDOC_ID; otherwise it becomes a child input
                            // row. Example: A has IDOC_ID 10 and X_IDOC_ID 5, B has IDOC_ID 20 and
                            // X_IDOC_ID 10, both dependent. For A, B matches X_IDOC_ID = 10 and no
                            // dependent row has IDOC_ID 5, so A is cleared. For B, no row has
                            // X_IDOC_ID 20, so B is added. Because flags are cleared in place,
                            // later Select calls see the earlier clears.
                            drInputRow = oDtExternalRef.Select("X_IDOC_ID = " + oDtExternalRef.Rows[j]["IDOC_ID"]);

                            if (drInputRow != null && drInputRow.Length > 0 && oDtExternalRef.Select("IDOC_ID = " + oDtExternalRef.Rows[j]["X_IDOC_ID"] +" AND IS_DEPENDENT = 1").Length == 0)
                            {
                                oDtExternalRef.Rows[j]["IS_DEPENDENT"] = 0;
                            }
                            else
                            {
                                drRow = oDsDocInput.Tables["INPUT_MAIN"].NewRow();
                                drRow["IDOC_ID"] = oDtExternalRef.Rows[j]["IDOC_ID"];
                                // PARENT 0 marks a child row. A child always moves to its own
                                // revision plus one within its own series and never receives the
                                // request's percentage.
                                drRow["PARENT"] = 0;

                                drRow["DOC_STATUS"] = oDtExternalRef.Rows[j]["DOC_STATUS"];
                                drRow["DOC_TYPE"] = oDtExternalRef.Rows[j]["DOC_TYPE"];
                                drRow["DOC_NO"] = oDtExternalRef.Rows[j]["DOC_NO"];
                                drRow["REV_NO_INDEX"] = oDtExternalRef.Rows[j]["REV_NO_INDEX"];
                                drRow["REV_SERIES_ID"] = oDtExternalRef.Rows[j]["REV_SERIES_ID"];
                                drRow["IS_SUCCESS"] = 0;
                                drRow["FILE_ID"] = oDtExternalRef.Rows[j]["FILE_ID"];
                                drRow["INT_REV_NO"] = oDtExternalRef.Rows[j]["INT_REV_NO"];
                                // Children take their version from PUBLISHED_VERSION_NO, while
                                // parent rows take VERSION_NO; the value is used only when the
                                // revise is logged.
                                drRow["VERSION_NO"] = oDtExternalRef.Rows[j]["PUBLISHED_VERSION_NO"];
                                drRow["WRENCH_DRIVE_PATH"] = sWorkDirectory;
                                oDsDocInput.Tables["INPUT_MAIN"].Rows.Add(drRow);
                            }                            
                        }
                    }
                    oDsDocInput.AcceptChanges();
                }


                // Every row returned for the requested document becomes a PARENT 1 row, which
                // later receives the requested revision index and series when they were given.
                for (i = 0; i < oDsTransaction.Tables[0].Rows.Count; i++)
                {
                    drRow = oDsDocInput.Tables["INPUT_MAIN"].NewRow();
                    drRow["IDOC_ID"] = oDsTransaction.Tables[0].Rows[i]["IDOC_ID"];
                    drRow["PARENT"] = 1;

                    drRow["DOC_STATUS"] = oDsTransaction.Tables[0].Rows[i]["DOC_STATUS"];
                    drRow["DOC_TYPE"] = oDsTransaction.Tables[0].Rows[i]["DOC_TYPE"];
                    drRow["DOC_NO"] = oDsTransaction.Tables[0].Rows[i]["DOC_NO"];
                    drRow["REV_NO_INDEX"] = oDsTransaction.Tables[0].Rows[i]["REV_NO_INDEX"];
                    drRow["REV_SERIES_ID"] = oDsTransaction.Tables[0].Rows[i]["REV_SERIES_ID"];
                    drRow["IS_SUCCESS"] = 0;
                    drRow["FILE_ID"] = oDsTransaction.Tables[0].Rows[i]["FILE_ID"];
                    drRow["INT_REV_NO"] = oDsTransaction.Tables[0].Rows[i]["INT_REV_NO"];
                    drRow["VERSION_NO"] = oDsTransaction.Tables[0].Rows[i]["VERSION_NO"];
                    drRow["WRENCH_DRIVE_PATH"] = sWorkDirectory;
                    oDsDocInput.Tables["INPUT_MAIN"].Rows.Add(drRow);
                }
                oDsDocInput.AcceptChanges();

                sProcessName = "Revise Document";

                // PROCESS_DETAILS is added to the caller's DataSet so per-document failures can be
                // returned there; the table that is added comes from CreateTableProcessDetails.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDsProcess = new DataTable();
                    oDsProcess.TableName = "PROCESS_DETAILS";
                    oDsProcess = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDsProcess);
                }

                //for every input row
                for ( i = 0;i < oDsDocInput.Tables["INPUT_MAIN"].Rows.Count; i++)
                {
                    // First pass: every row gets a new file record, and its id is stored in
                    // CLONE_FILE_ID. Any failure here returns FAILED at once, before the second
                    // pass, so no document row is updated. This pass also runs before the
                    // transaction is begun, so it is not part of that transaction.
                    sWorkDirectory = string.Empty;
                    iFileUploadedStatus = -1;
                    
                    #region Clone File

                    String sUploadedDate = string.Empty;
                    String sLoginName = string.Empty;
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["FILE_ID"].ToString(), out iFileId);
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["DOC_TYPE"].ToString(), out iDocumentType_Id);
                    sWorkDirectory = oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["WRENCH_DRIVE_PATH"].ToString();
                    
                    //Get Upload Status
                    Enum.TryParse(iDocumentType_Id.ToString(), out eDocType);

                    // Query BIZLOGIC 40 reads the current file's upload status, upload time and
                    // login name. If no row comes back, the whole revise stops.
                    oParamList = new List<string>();
                    oParamList.Add(iFileId.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 40, oParamList), "UPLOAD_STATUS,FILE_UPLOADED_ON,LOGIN_NAME");
                    oDsTransaction_Rel = new DataSet();
                    oDBManager = new CDBManager(ref moBaton);
                    oDsTransaction_Rel = oDBManager.GetData(sSQL, false);

                    if ((oDsTransaction_Rel == null) || (oDsTransaction_Rel.Tables.Count < 1) || (oDsTransaction_Rel.Tables[0].Rows.Count < 1))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 261, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.HARD, null, ReturnCode.FAILED, null);
                        return eReturnCode;
                    }

                    Int32.TryParse(oDsTransaction_Rel.Tables[0].Rows[0]["UPLOAD_STATUS"].ToString(), out iFileUploadedStatus);
                    sUploadedDate = oDsTransaction_Rel.Tables[0].Rows[0]["FILE_UPLOADED_ON"].ToString();
                    sLoginName = oDsTransaction_Rel.Tables[0].Rows[0]["LOGIN_NAME"].ToString();

                    // With upload status 2 and a work directory, FileClone clones from that
                    // directory. With status 2 and no work directory, CopyVaultToVault copies the
                    // file. Any other status only calls CreateFileInfo. If cloning or copying
                    // fails and bCanReviseWithOutFile is true, CreateFileInfo is called instead.
                    // If it is false, the failure is recorded in PROCESS_DETAILS against the
                    // requested document and FAILED is returned.
                    if ((sWorkDirectory.Trim().Length > 0) && (iFileUploadedStatus == 2))
                    {
                        if (FileClone(iFileId,ref iCloneFileId,sWorkDirectory, eDocType) != ReturnCode.SUCCESSFUL)
                        {
                            if (bCanReviseWithOutFile == true)
                            {
                                if (CreateFileInfo(eDocType, ref iCloneFileId, moBaton.iServerId, true) == ReturnCode.FAILED)
                                {
                                    // The most recent message on moBaton, indexed at Count - 1, is
                                    // copied into the process detail as the failure text, so this
                                    // relies on the failed call having added a message.
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                                    return eReturnCode;
                                }
                            }
                            else
                            {
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                                return eReturnCode;
                            }
                        }
                    }
                    else if (iFileUploadedStatus == 2)
                    {
                        if (CopyVaultToVault(iFileId, moBaton.iServerId, ref iCloneFileId, eDocType, "", true, FileOperation.REVISE) != ReturnCode.SUCCESSFUL)
                        {
                            if (bCanReviseWithOutFile == true)
                            {
                                if (CreateFileInfo(eDocType, ref iCloneFileId, moBaton.iServerId, true) == ReturnCode.FAILED)
                                {
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                                    return eReturnCode;
                                }
                            }
                            else
                            {
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                                return eReturnCode;
                            }
                        }
                    }
                    else 
                    {
                        if (CreateFileInfo(eDocType, ref iCloneFileId, moBaton.iServerId, true) == ReturnCode.FAILED)
                        {
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                            return eReturnCode;
                        }
                    }

                    // The second pass uses this id as the document's new FILE_ID and as the file
                    // record that SQL 1007 updates.
                    oDsDocInput.Tables[0].Rows[i]["CLONE_FILE_ID"] = iCloneFileId;

                    // The upload time is stored only when present, so otherwise the column stays
                    // DBNull and the second pass leaves FILE_UPLOADED_ON out of the file update.
                    if(sUploadedDate != null && sUploadedDate.Length > 0)
                        oDsDocInput.Tables[0].Rows[i]["FILE_UPLOADED_ON"] = sUploadedDate;
                    
                    oDsDocInput.Tables[0].Rows[i]["LOGIN_NAME"] = sLoginName;

                    #endregion Clone File
                }

                oDsDocInput.AcceptChanges();

                // The transaction is begun on the CDBManager created last in the first pass. Every
                // later query and update in this method goes through that same instance.
                eReturnCodeDBTransaction = oDBManager.DBTransaction(DBManager.DBTransactionCode.BEGIN);
                if (eReturnCodeDBTransaction == ReturnCode.FAILED)
                {
                    return ReturnCode.FAILED;
                }

                // CLEAR_CUST_WS_DET_ON_REV is read once for all rows. A value of 1 makes each row
                // clear its custom work-space information after the revise.
                if (oDBManager.GetFieldValue<Int32>("CONFIG_DOC", "CLEAR_CUST_WS_DET_ON_REV", ref iCustomWSConfigValue, null) == ReturnCode.FAILED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DSN_MANAGEMENT, 401, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.HARD, null, ReturnCode.FAILED, null);
                    return eReturnCode;
                }
                
                

                //for every input row
                for ( i = 0;i < oDsDocInput.Tables["INPUT_MAIN"].Rows.Count; i++)
                {
                    // Second pass: each row's SQL statements are collected in a fresh list and
                    // executed together as one batch, so statements from different rows never mix.
                    oLstErrorProcessDetails = new List<string>();
                    
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["FILE_ID"].ToString(), out iFileId);

                    // iDocId now holds the current row's document. After the loop it is reread
                    // from the request for the affectivity record.
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["IDOC_ID"].ToString(), out iDocId);
                    sDocumentNo = oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["DOC_NO"].ToString();
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["INT_REV_NO"].ToString(), out iNewIntRevNo);
                    // The row's current REV_NO_INDEX is the base for its next revision, and its
                    // own REV_SERIES_ID is the fallback series.
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["REV_NO_INDEX"].ToString(), out iOldIntRevNo);
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["REV_SERIES_ID"].ToString(), out iOldReviseSeriesID);

                    oDsParm = new DataSet();
                    // Get Active Revision No or not
                    if (oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["PARENT"].ToString().Equals("1"))
                    {
                        // Parent example: with a current index of 2 and no requested index, the
                        // lookup and the new index both use 3. A requested index of 5 gives 5
                        // whatever the current index is. For the series, a requested 0 keeps the
                        // document's own series, and any other value switches to the requested
                        // one.
                        iReviseSequence = iRequestReviseSequence;
                        iRevisionSeriesId = iRequestRevisionSeriesId;
                        if (iReviseSequence >= 0)
                        {
                            CSQLManager.MakeParm(ref oDsParm, "INTERNAL_REV_NO", DBManager.DataTypes.INT, iReviseSequence.ToString(), DBManager.DBOperators.EQUAL);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsParm, "INTERNAL_REV_NO", DBManager.DataTypes.INT, (iOldIntRevNo + 1).ToString(), DBManager.DBOperators.EQUAL);
                        }
                        if (iRevisionSeriesId == 0)
                        {
                            iRevisionSeriesId = iOldReviseSeriesID;
                        }
                        // iReviseSequence is filled in here when no index was requested, so a
                        // parent with no requested index ends up with its own revision plus one.
                        if (iReviseSequence < 0)
                        {
                            iReviseSequence = iOldIntRevNo + 1;
                        }
                    }
                    else
                    {
                        // Child example: a current index of 4 in series 7 moves to index 5 in
                        // series 7, whatever the request asks for the parent.
                        CSQLManager.MakeParm(ref oDsParm, "INTERNAL_REV_NO", DBManager.DataTypes.INT, (iOldIntRevNo + 1).ToString(), DBManager.DBOperators.EQUAL);
                        iRevisionSeriesId = iOldReviseSeriesID;
                        iReviseSequence = iOldIntRevNo + 1;
                    }
                    CSQLManager.MakeParm(ref oDsParm, "REV_SERIES_ID", DBManager.DataTypes.INT, iRevisionSeriesId.ToString(), DBManager.DBOperators.EQUAL);

                    // The external revision label for the chosen index and series is read from
                    // REV_SERIES_DTL_MSTR. If the read does not succeed, the method returns FAILED
                    // and finally rolls back the transaction, discarding earlier rows as well.
                    if (oDBManager.GetFieldValue<String>("REV_SERIES_DTL_MSTR","EXTERNAL_REV_NO", ref sExternalRevisionNo, oDsParm) != ReturnCode.SUCCESSFUL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DSN_MANAGEMENT, 402, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.HARD, null, ReturnCode.FAILED, null);
                        return eReturnCode;
                    }

                    sRevNumValue = sExternalRevisionNo;

                    Int32.TryParse(oDsDocInput.Tables[0].Rows[i]["FILE_ID"].ToString(), out iFileId);
                    // DOC_STATUS here is the status read before this revise. It decides the
                    // release comment, the DOC_STATUS reset and the task revival below.
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["DOC_STATUS"].ToString(), out iDocStatus);

                    // release comments
                    sComments = sRequestComments;
                    if (iDocStatus == 1)
                    {
                        // sComments starts from the request's comment for each row, so the
                        // sentence is added only to this document's comment.
                        if (sComments.Length == 0)
                        {
                            // The login name is upper-cased. With an empty request comment only
                            // this sentence is stored; with a request comment such as "fix", the
                            // stored text is "fix; Released document has been revised ...".
                            sComments = "Released document has been revised and made work in progress by '" + moBaton.msLoginName.ToUpper() + "'.";
                        }
                        else
                        {
                            sComments = sComments + "; Released document has been revised and made work in progress by '" + moBaton.msLoginName.ToUpper() + "'.";
                        }
                    }

                    // revise document

                    sCurrentDate = oTools.GetDate(TimeAccuracy.MILLISECONDS, false);

                    // SQL 3001 receives the document id, the comment with each single quote
                    // doubled so it fits inside a quoted SQL string, and the current time text.
                    oParamList = new List<string>();
                    oParamList.Add(iDocId.ToString());
                    oParamList.Add(sComments.Replace("'", "''"));
                    oParamList.Add(sCurrentDate);

                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 3001, oParamList);

                    oLstErrorProcessDetails.Add(sSQL);

                    // These parameters become the SET clause of SQL 1001, built further down. They
                    // write the new index, external label and series, point FILE_ID at the cloned
                    // file, and set the external agency, release and approval fields to null.
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "REV_NO_INDEX", DBManager.DataTypes.INT, iReviseSequence.ToString(), DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsParm, "REV_NO_VALUE", DBManager.DataTypes.VARCHAR, sRevNumValue, DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsParm, "LAST_EDITED_ON", DBManager.DataTypes.DATE, oTools.GetDate(TimeAccuracy.MILLISECONDS, true), DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsParm, "LAST_EDITED_BY", DBManager.DataTypes.VARCHAR, moBaton.msLoginName, DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsParm, "EXT_AGENCY_TRN_NO", DBManager.DataTypes.VARCHAR, null, DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsParm, "EXT_AGENCY_TRN_RCPT_DATE", DBManager.DataTypes.DATE, null, DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsParm, "EXPECTED_RECEIVE_BACK_DATE", DBManager.DataTypes.DATE, null, DBManager.DBOperators.EQUAL);

                    CSQLManager.MakeParm(ref oDsParm, "REV_SERIES_ID", DBManager.DataTypes.INT, iRevisionSeriesId.ToString(), DBManager.DBOperators.EQUAL);

                    CSQLManager.MakeParm(ref oDsParm, "FILE_ID", DBManager.DataTypes.INT, oDsDocInput.Tables[0].Rows[i]["CLONE_FILE_ID"].ToString(), DBManager.DBOperators.EQUAL);
                    
                    CSQLManager.MakeParm(ref oDsParm, "RELEASED_BY", DBManager.DataTypes.VARCHAR, null, DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsParm, "RELEASED_ON", DBManager.DataTypes.DATE, null, DBManager.DBOperators.EQUAL);
                    
                    CSQLManager.MakeParm(ref oDsParm, "APPROVED_BY", DBManager.DataTypes.VARCHAR, null, DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsParm, "APPROVED_ON", DBManager.DataTypes.DATE, null, DBManager.DBOperators.EQUAL);

                    // When bUpdateStatus is true, DOC_STATUS is reset to NONE for every row;
                    // otherwise only RELEASED rows are reset and all other statuses are left
                    // unchanged. GetHashCode on these enums yields their integer value.
                    if (bUpdateStatus)
                    {
                        CSQLManager.MakeParm(ref oDsParm, "DOC_STATUS", DBManager.DataTypes.INT, DocState.NONE.GetHashCode().ToString(), DBManager.DBOperators.EQUAL);
                    }
                    else if (iDocStatus == DocState.RELEASED.GetHashCode())
                    {
                        CSQLManager.MakeParm(ref oDsParm, "DOC_STATUS", DBManager.DataTypes.INT, DocState.NONE.GetHashCode().ToString(), DBManager.DBOperators.EQUAL);
                    }

                    // Only parent rows receive the request's DOC_PERCENTAGE; children keep their
                    // own value.
                    if (bUpdatePercentage && oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["PARENT"].ToString().Equals("1"))
                    {
                        CSQLManager.MakeParm(ref oDsParm, "PERCENTAGE_COMPLETED_DOC", DBManager.DataTypes.NUMERIC, dPercentage.ToString(), DBManager.DBOperators.EQUAL);
                    }

                    oParamList = new List<string>();
                    oParamList.Add(iDocId.ToString());
                    // SQL 1034 is queued right after 3001. Nothing queued runs until ExecuteSQL,
                    // so the history lookup below still sees the data before this row's changes.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1034, oParamList);
                    oLstErrorProcessDetails.Add(sSQL);

                    oParamList = new List<string>();
                    oParamList.Add(iDocId.ToString());
                    oDsTransaction_HistoryInstance = new DataSet();
                    // SQL 421 runs before this row's batch, so it returns the pre-revise history.
                    // Its status ids and user revision label are copied into the PREV_ columns
                    // only when positive or non-empty. Because they join the same parameter set,
                    // they land in the same SET clause as the revise fields.
                    oDsTransaction_HistoryInstance = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 421, oParamList), false);

                    if (oDsTransaction_HistoryInstance != null && oDsTransaction_HistoryInstance.Tables.Count > 0 && oDsTransaction_HistoryInstance.Tables[0].Rows.Count > 0)
                    {
                        Int32.TryParse(oDsTransaction_HistoryInstance.Tables[0].Rows[0]["INTR_STAT_ID"].ToString(), out iIntrStatId);
                        Int32.TryParse(oDsTransaction_HistoryInstance.Tables[0].Rows[0]["STATUS_ID"].ToString(), out iLCSStatusId);
                        sPrevUserRevNoValue = oDsTransaction_HistoryInstance.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();

                        if (iIntrStatId > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParm, "PREV_INTR_STAT_ID", DBManager.DataTypes.INT, iIntrStatId.ToString(), DBManager.DBOperators.EQUAL);
                        }

                        if (iLCSStatusId > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParm, "PREV_LCS_STATUS_ID", DBManager.DataTypes.INT, iLCSStatusId.ToString(), DBManager.DBOperators.EQUAL);
                        }

                        if (!string.IsNullOrEmpty(sPrevUserRevNoValue))
                        {
                            CSQLManager.MakeParm(ref oDsParm, "PREV_USER_REV_NO_VALUE", DBManager.DataTypes.VARCHAR, sPrevUserRevNoValue.ToString(), DBManager.DBOperators.EQUAL);
                        }
                    }

                    // GetSetStatement turns the collected parameters into SET text, with
                    // moBaton.clientTimeZone passed along; SQL 1001 applies that text to this
                    // document.
                    sWhere = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                    oParamList = new List<string>();
                    oParamList.Add(sWhere);
                    oParamList.Add(iDocId.ToString());

                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1001, oParamList);
                    oLstErrorProcessDetails.Add(sSQL);

                    oParamList = new List<string>();
                    oParamList.Add(iDocId.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 3002, oParamList);
                    oLstErrorProcessDetails.Add(sSQL);

                    oParamList = new List<string>();

                    oParamList.Add(iDocId.ToString());
               
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1005, oParamList);
                    oLstErrorProcessDetails.Add(sSQL);
                    
                    //Update Percentage Progress
                    if (bUpdatePercentage == true)
                    {
                        // With bUpdatePercentage, WORK_BREAKDOWN_STRUCTURE SQL 1069 sets
                        // PERCENTAGE_PROGRESS to 0 for this document. Unlike the percentage copy
                        // above, this also applies to child rows.
                        sWhere = string.Empty;
                        oDsParm = new DataSet();

                        CSQLManager.MakeParm(ref oDsParm, "PERCENTAGE_PROGRESS", DBManager.DataTypes.INT, "0", DBManager.DBOperators.EQUAL);
                        sWhere = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                        oParamList = new List<string>();
                        oParamList.Add(sWhere);
                        oParamList.Add(iDocId.ToString());

                        oLstErrorProcessDetails.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 1069, oParamList));
                    }

                    sWhere = string.Empty;
                    oParamList = new List<string>();

                    oDsParm = new DataSet();

                    // The clone's file record receives the original file's login name and, when
                    // the original had one, its upload time; both were read in the first pass.
                    if (oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["FILE_UPLOADED_ON"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsParm, "FILE_UPLOADED_ON", DBManager.DataTypes.DATE, oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["FILE_UPLOADED_ON"].ToString(), DBManager.DBOperators.EQUAL);
                    }
                    CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", DBManager.DataTypes.VARCHAR, oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["LOGIN_NAME"].ToString(), DBManager.DBOperators.EQUAL);

                    sWhere = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
                    oParamList.Add(sWhere);
                    // This row's CLONE_FILE_ID from the first pass identifies its clone file record.
                    oParamList.Add(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["CLONE_FILE_ID"].ToString());

                    oLstErrorProcessDetails.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1007, oParamList));

                    // Execute SQL

                    if (oLstErrorProcessDetails.Count > 0)
                    {

                        // The batch runs in queued order through ExecuteSQL. On failure the row is
                        // recorded in PROCESS_DETAILS and bSuccess is cleared, so the transaction
                        // will roll back. The continue then skips every remaining step for this
                        // row and leaves IS_SUCCESS at 0, while later rows still run.
                        if (oDBManager.ExecuteSQL(oLstErrorProcessDetails) != ReturnCode.SUCCESSFUL)
                        {
                            bSuccess = false;
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                            continue;
                        }

                        // Mark SUCCESS 
                        oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["IS_SUCCESS"] = 1;
                    }

                    #region Revise Custom Properties

                    // Custom properties are revised through a one-row request on the schema from
                    // GetSchemaReviseCustomProperties, with PROCESS_ID 1 and the document as the
                    // object. A failure clears bSuccess, which rolls back the whole batch, but the
                    // row's other steps still run.
                    CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
                    oDsCustomProperties = oCustomProperties.GetSchemaReviseCustomProperties();

                    drCustomPropertiesIRow = oDsCustomProperties.Tables["INPUT_MAIN"].NewRow();
                    drCustomPropertiesIRow["PROCESS_ID"] = 1;
                    drCustomPropertiesIRow["OBJECT_ID"] = iDocId;
                    drCustomPropertiesIRow["OBJECT_TYPE"] = CustomProperties.ObjectTypes.DOCUMENT.GetHashCode();
                    oDsCustomProperties.Tables["INPUT_MAIN"].Rows.Add(drCustomPropertiesIRow);
                    oDsCustomProperties.AcceptChanges();

                    if (oCustomProperties.ReviseCustomProperties(ref oDsCustomProperties) == ReturnCode.FAILED)
                    {
                        bSuccess = false;
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                    }

                    #endregion Revise Custom Properties

                    #region creating Access list
                    // Because bSuccess spans all rows, this step is skipped for every later row
                    // once any earlier row has failed.
                    if (bSuccess == true && iDocId > 0)
                    {
                        if (CreateDocUserOriginAccess(iDocId, DBDocAccessMgr.AccessAllowOrHoldOnRevise.ALLOWED.GetHashCode()) == ReturnCode.FAILED)
                        {
                            bSuccess = false;
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                        }
                    }
                    #endregion creating Access list

                    #region UPDATE Spector for Auto Attach
                    // Failures of this step and of the association status, task, log and
                    // attachment steps below only set bTaskSubError and are recorded. They do not
                    // roll back; a committed run then returns SUCCESSFUL_WITH_ERROR.
                    if (CreateAutoAttachSpector(iDocId) == ReturnCode.FAILED)
                    {
                        bTaskSubError = true;
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                    }
                    #endregion UPDATE Spector for Auto Attach

                    //Update AssoStatus based on Its Primary reference status
                    if(UpdateAssoStatusInDocument(iDocId) != ReturnCode.SUCCESSFUL)
                    {
                        bTaskSubError = true;
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                    }

                    
                    //Move from HISTORY → ACTIVE : If the document is in history and if the document got revised; 
                    //Mark the action item as open within the WBS Track.
                    int docStatus;
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["DOC_STATUS"].ToString(), out docStatus);
                    //DocState.RELEASED ( 1) and DocState.OBSOLETE (3) are only Located in HISTORY; 
                    //So Incase Revising a released/Obsolete Document Revive the tasks

                    oWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);

                    // Tasks are revived only for documents that were RELEASED or OBSOLETE before
                    // the revise, and SQL 112 lists those tasks. A null result or a result with no
                    // tables counts as a sub-error, while an empty table simply revives nothing.
                    if (docStatus == 3 || docStatus == 1)
                    {
                        oParamList = new List<string>();
                        oParamList.Add(iDocId.ToString());
                        sSQL = CSQLManager.GetSQL((CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE), 112, oParamList);
                        oDsTask = oDBManager.GetData(sSQL, false);

                        if (oDsTask != null && oDsTask.Tables.Count > 0)
                        {
                            for (l = 0; l < oDsTask.Tables[0].Rows.Count; l++)
                            {
                                // The flag is reset for each task, so only a task whose status is
                                // REJECTED passes true to ReviseTask.
                                bWorkAroundForReviseRejection = false;

                                Int32.TryParse(oDsTask.Tables[0].Rows[l]["TASK_ID"].ToString(), out iTaskId);
                                Int32.TryParse(oDsTask.Tables[0].Rows[l]["STATUS"].ToString(), out taskStatus);

                                if (taskStatus == TaskState.REJECTED.GetHashCode())
                                {
                                    //If the Action Item is already in rejected state : It Will be moved to Ready State
                                    //Mark the flag : Will be used further to make sure the Task's Wait Setting allows to
                                    //Move it to ready state
                                    bWorkAroundForReviseRejection = true;
                                }

                                oDsReviseTask = new DataTable();

                                // After a successful ReviseTask, the task is also completed only
                                // when bUpdateStatus is false and the document was not RELEASED;
                                // within this branch that means it was OBSOLETE. For example,
                                // status 3 with bUpdateStatus false revives and completes the
                                // task, while status 1 only revives it.
                                if (oWorkBreakdownStructure.ReviseTask(iTaskId, ref oDsReviseTask, false, true, bWorkAroundForReviseRejection, false, true,RevisePurpose.AfterDocRevise) == ReturnCode.SUCCESSFUL)
                                {
                                    if (!bUpdateStatus && docStatus != DocState.RELEASED.GetHashCode())
                                    {
                                        // A missing completion schema is a hard failure: the
                                        // method returns FAILED, and finally rolls back the
                                        // transaction.
                                        oDsOutput = oWorkBreakdownStructure.GetSchemaCompleteTask();

                                        if (oDsOutput == null || oDsOutput.Tables.Count < 1)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.HARD, null, ReturnCode.FAILED, null);
                                            return eReturnCode;
                                        }

                                        // SKIP_EDIT_SECURITY is added when the schema lacks it.
                                        // The completion request then sets it to 1, along with
                                        // NEED_RELEASED_OBJECT 1 and the request's PROCESS_ID.
                                        if (!oDsOutput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                        {
                                            oDsOutput.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(Int32));
                                        }

                                        drW = oDsOutput.Tables["INPUT_MAIN"].NewRow();

                                        drW["PROCESS_ID"] = iProcessId;
                                        drW["TASK_ID"] = iTaskId;
                                        drW["NEED_RELEASED_OBJECT"] = 1;
                                        drW["SKIP_EDIT_SECURITY"] = 1;
                                       
                                        oDsOutput.Tables["INPUT_MAIN"].Rows.Add(drW);
                                        oDsOutput.AcceptChanges();

                                        if (oWorkBreakdownStructure.CompleteTask(oDsOutput) != ReturnCode.SUCCESSFUL)
                                        {
                                            bTaskSubError = true;
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, processOwner, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                                        }
                                    }

                                    
                                }
                                else
                                {
                                    bTaskSubError = true;
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, processOwner, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                                    // The rows that ReviseTask placed in oDsReviseTask are merged
                                    // into PROCESS_DETAILS beside the summary row.
                                    oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsReviseTask);
                                }
                            }
                        }
                        else
                        {
                            bTaskSubError = true;
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, processOwner, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                        }
                    }

                    // trigger publish process
                    CUtility oUtility = new CUtility(ref moBaton);
                    // A PUBLISH request is scheduled for every row that got past its SQL batch. No
                    // result of this call is examined, so it does not affect the outcome.
                    oUtility.ScheduledProcessRequest(iDocId, CEnumerator.Objects.DOCUMENT, DBSchedulerMgr.TransactionTypes.PUBLISH.GetHashCode());

                    // Log Revise operation
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["VERSION_NO"].ToString(), out iVersionNumber);
                    // The log entry uses the row's INT_REV_NO and VERSION_NO as they were read
                    // before the revise.
                    Int32.TryParse(oDsDocInput.Tables["INPUT_MAIN"].Rows[i]["INT_REV_NO"].ToString(), out iNewIntRevNo);
                    if (LogOperation(Document.Operations.REVISE, iDocId, -1, iNewIntRevNo, iVersionNumber, "Document revised.") != ReturnCode.SUCCESSFUL)
                    {
                        bTaskSubError = true;
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, processOwner, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                    }

                    #region Inherit Attachments

                    if (InheritAttachmentsOnRevision(AssociationType.DOCUMENT_ATTACHMENT, iDocId) == ReturnCode.FAILED)
                    {
                        bTaskSubError = true;
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, processOwner, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                    }

                    #endregion Inherit Attachments

                    #region Work Space Info MGMT

                    // When the config value is 1, a failure to clear custom work-space information
                    // returns FAILED at once, and finally then rolls back every row's changes.
                    if (iCustomWSConfigValue == 1)
                    {
                        if (ClearCustomerWorkSpceInformation(iDocId, Document.Operations.REVISE) == ReturnCode.FAILED)
                        {
                            return eReturnCode;
                        }
                    }

                    #endregion Work Space Info MGMT

                    // Latest-revision links are refreshed only while bSuccess holds. SQL 405 lists
                    // PARENT_IDOC_ID values, and each one gets a LATEST_REVISION association to
                    // this document. Each is sent as its own one-row request because the table is
                    // cleared after every call. A failure clears bSuccess, so the batch rolls
                    // back.
                    if (bSuccess)
                    {
                        oParamList = new List<string>();
                        oParamList.Add(iDocId.ToString());

                        oDsLatestReferenceDIn = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 405, oParamList), false);

                        if (oDsLatestReferenceDIn != null && oDsLatestReferenceDIn.Tables.Count > 0 && oDsLatestReferenceDIn.Tables[0].Rows.Count > 0)
                        {
                            dsLatestDoc = GetSchemaUpdateAssoDocumentWithLatest();

                            if (dsLatestDoc != null && !dsLatestDoc.Tables["INPUT_MAIN"].Columns.Contains("IS_AUTO_PROCESS"))
                            {
                                dsLatestDoc.Tables["INPUT_MAIN"].Columns.Add("IS_AUTO_PROCESS", typeof(int));
                            }

                            for(int counter = 0; counter < oDsLatestReferenceDIn.Tables[0].Rows.Count; counter ++)
                            {
                                drDocAssoLatest = dsLatestDoc.Tables["INPUT_MAIN"].NewRow();
                                drDocAssoLatest["PROCESS_ID"] = 1;
                                drDocAssoLatest["PARENT_IDOC_ID"] = oDsLatestReferenceDIn.Tables[0].Rows[counter]["PARENT_IDOC_ID"];
                                drDocAssoLatest["ASSO_IDOC_ID"] = iDocId.ToString();
                                drDocAssoLatest["ASSO_TYPE"] = AssociationType.LATEST_REVISION.GetHashCode();
                                drDocAssoLatest["IS_AUTO_PROCESS"] = 1;

                                dsLatestDoc.Tables["INPUT_MAIN"].Rows.Add(drDocAssoLatest);

                                if (UpdateAssoDocumentWithLatest(dsLatestDoc) == ReturnCode.FAILED)
                                {
                                    bSuccess = false;
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iDocId, sProcessName, CEnumerator.Objects.DOCUMENT, iDocId, sDocumentNo, ReturnCode.FAILED, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, ErrorType.SERVER_ERROR);
                                }
                                dsLatestDoc.Clear();
                            }
                        }
                    }
                } // for end - every record loop

                // After all rows, any hard failure rolls back and otherwise the batch commits.
                // eReturnCodeDBTransaction is set to NONE first so finally does not end the
                // transaction again. A failed commit or rollback is written to the transaction
                // error log.
                if (!bSuccess)
                {

                    if (eReturnCodeDBTransaction == ReturnCode.SUCCESSFUL)
                    {
                        eReturnCodeDBTransaction = ReturnCode.NONE;
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.ROLLBACK) != ReturnCode.SUCCESSFUL)
                        {
                            oTools.TransactionErrorLogger("Method Name : Revise " + "\t" + " Transaction Rollback Failed", null);
                            eReturnCode = ReturnCode.FAILED;
                        }
                    }
                }
                else
                {
                    if (eReturnCodeDBTransaction == ReturnCode.SUCCESSFUL)
                    {
                        eReturnCodeDBTransaction = ReturnCode.NONE;
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.COMMIT) != ReturnCode.SUCCESSFUL)
                        {
                            oTools.TransactionErrorLogger("Method Name :Revise" + "\t" + " Transaction Commit Failed", null);
                            eReturnCode = ReturnCode.FAILED;
                        }
                    }
                }

                // Affectivity is recorded against the requested document and process, and only if
                // at least one row's SQL succeeded and the transaction was not rolled back.
                drSuccessRows = oDsDocInput.Tables[0].Select("IS_SUCCESS =" + 1);

                if (bSuccess && drSuccessRows != null && drSuccessRows.Length > 0)
                {
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                    // IDOC_ID is reread from the request because iDocId was overwritten by each
                    // row, so affectivity is recorded against the requested document.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocId);

                    oDtAffectivity = null;
                    oTools.FillAffectivityDetails(ref oDtAffectivity, iProcessId, iDocId, CEnumerator.Objects.DOCUMENT, Document.Operations.REVISE, "Document Revised");
                }

                // oDtAffectivity is non-null only when FillAffectivityDetails ran, so failed runs
                // add nothing. An existing AFFECTIVITY_DETAILS table receives the rows through
                // Merge; otherwise the new table is added.
                if (oDtAffectivity != null && oDtAffectivity.Rows.Count > 0)
                {
                    if (oDsInput.Tables.Contains("AFFECTIVITY_DETAILS"))
                    {
                        oDsInput.Tables["AFFECTIVITY_DETAILS"].Merge(oDtAffectivity);
                    }
                    else
                    {
                        oDsInput.Tables.Add(oDtAffectivity);
                    }
                }
                // A rolled-back batch reports FAILED; partial errors apply only when committed.
                if (!bSuccess)
                {
                    eReturnCode = ReturnCode.FAILED;
                }
                else if (bTaskSubError)
                {
                    // Example: every row's SQL and custom properties succeed, but
                    // CreateAutoAttachSpector fails for one row. The batch commits, this code is
                    // returned, and that row appears in PROCESS_DETAILS.
                    eReturnCode = ReturnCode.SUCCESSFUL_WITH_ERROR;
                }
                else
                {
                    eReturnCode = ReturnCode.SUCCESSFUL;
                }
            }
            catch (Exception pException)
            {
                // Any exception becomes a HARD message carrying the exception text. eReturnCode is
                // not SUCCESSFUL at that point, so finally rolls back an open transaction.
                oErrorList = new List<string>();
                oErrorList.Add(pException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oErrorList, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.HARD, null, ReturnCode.FAILED, null);
            }
            finally
            {
                // finally ends any transaction still marked open: it commits only when eReturnCode
                // is SUCCESSFUL and rolls back otherwise. Early returns after BEGIN leave
                // eReturnCode at FAILED with the transaction open, so they are rolled back here.
                if (eReturnCode == ReturnCode.SUCCESSFUL)
                {
                    if (eReturnCodeDBTransaction == ReturnCode.SUCCESSFUL)
                    {
                        eReturnCodeDBTransaction = ReturnCode.NONE;
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.COMMIT) != ReturnCode.SUCCESSFUL)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Commit Failed", null);
                            eReturnCode = ReturnCode.FAILED;
                        }
                    }
                }
                else
                {
                    if (eReturnCodeDBTransaction == ReturnCode.SUCCESSFUL)
                    {
                        eReturnCodeDBTransaction = ReturnCode.NONE;
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.ROLLBACK) != ReturnCode.SUCCESSFUL)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Rollback Failed", null);
                            eReturnCode = ReturnCode.FAILED;
                        }
                    }
                }


                oDiagnosis.WrenchDiagnosis(DiagnosisTrigger.FINISH);

                // Clearing these locals only drops references; no Dispose calls are made.
                oDiagnosis = null;
                oTools = null;
                oDBManager = null;
                oWorkBreakdownStructure = null;

                //DataSet Dispose
                oDsDocInput = null;
                oDsTask = null;
                oDsOutput = null;
                oDsExternalRef = null;
                oDsTransaction = null;
                oDsParm = null;
                oDsCustomProperties = null;

                //Datattable Dispose
                oDtExternalRef = null;
                oDtDwgInput = null;
                oDtAffectivity = null;
                oDsReviseTask = null;
                oDsProcess = null;

                //DataRow Dipose
                drInputRow = null;
                drSuccessRows = null;
                drW = null;
                drRow = null;

                //Collection Dispose
                oParamList = null;
                oErrorList = null;
                oLstErrorProcessDetails = null;
                oDsLatestReferenceDIn = null;

                drDocAssoLatest = null;

            }
            // Returns the code set in the try block, or FAILED if finally could not end an open
            // transaction.
            return eReturnCode;
        }
    }
}
