/*
 * Links one main document, identified by MAIN_DOC_ID in INPUT_MAIN, to every row of
 * INPUT_DOC_ATTACHMENTS, as part of the partial CDocument class. After the input checks and
 * ValidateAddAssoDocument, it reads the main document's order, type and correspondence source and
 * works out how the default flag should be handled. It then walks the attachment rows. Input,
 * Output and OutputConsolidatedPDF rows point at an existing document found through FILE_ID. Every
 * other type gets a new document id and, when needed, new file and origin records. Each row's
 * DOC_INFO_ASSO insert is queued and run in one batch, followed by audit logging, replication
 * requests, the association status update, default-flag SQL and WBS rebuild requests.
 */
#region NameSpaces...
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
#endregion

namespace PelvaNix
{
    public partial class CDocument
    {
        #region " Methods..."
        /// <summary>
        /// The [AddAssoDocument] Method is used to Associate documents like Reference documents, Links, Attachment with IDOC.  
        /// </summary>
        /// <param name="oDsInput">Input DataSet</param>
        /// <returns>Result of Operation</returns>
        public Wrench_Shared.CEnumerator.ReturnCode AddAssoDocument(DataSet oDsInput)
        {
            // Diagnostics are opened with AppStart here and closed with AppEnd in the finally
            // block, so the pair brackets every exit path, including early returns and exceptions.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CTools oTools = null;
            CDBManager oDB = null;

            // Starts as GracefulFailed, so every early return up to and including a failed batch
            // ExecuteSQL reports GracefulFailed; only the final status step sets Successful.
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.GracefulFailed;
            // Defaults to RefDoc, and it is not reset per row: when the switch below matches no
            // case, a row inherits the previous row's document type (or RefDoc for the first row).
            CEnumerator.Document.DocumentType eDocType = CEnumerator.Document.DocumentType.RefDoc;

            DataSet oDsValidate = null, oDsVer = null, oDsMax = null, oDsDetail = null, oDsDocument = null, oDsOrigin = null;
            DataSet oDsFile = null, oDsSharing = null, oDsTasks = null;
            DataRow oDr_local = null;
            DataSet oDsParam = null;

            List<string> oSQLColl = null, oParam = null, oMessages = null;
            List<string> oSQLMax = null;
            List<string> oOutput_Messages = null;

            string sSQL = string.Empty;
            string sDate = string.Empty;
            string sFile_Name = string.Empty;
            string sFile_Url = string.Empty;
            string sFile_Type = string.Empty;
            string sDefaultAssoDesc = string.Empty;
            string sSource_Location = string.Empty;
            string sUserName = string.Empty;
            string sMessage = string.Empty;
            string sCommentText = string.Empty;
            string sCommentBy = string.Empty;

            int iIDoc_Id = 0;
            int iAssoc_Type = 0;
            int iFile_Id = 0;
            int iIDoc_Id_Unied = 0;
            int iIDoc_Ver = 0;
            int iIDoc_Rev = 0;
            // -1 means no association id or file id has been taken yet; both are overwritten for
            // each row inside the loop.
            int iAsso_Id = -1, iFile_Id_Unied = -1;
            // Holds the ASSO_ID of the single PrivateRef row flagged as default, and is passed to
            // the C28469 default-flag update after the batch runs.
            int iMax_Asso_Id = -1;
            int iRelated_File_Id = 0;
            // Stays at -1 when the main document info query returns no row; it is then written as
            // OBJECT_ID for new files whose origin parameters are kept.
            int iOrderId = -1;
            int iOrganization_Id = -1;
            int iSingleDefault = 0;
            int iAuto_Attach = 0;
            int iOriginId = -1;
            int iCommentId = 0;
            int iShareType = -1;
            // Markup and comment sharing types start at 2, so when the sharing query returns no
            // row the origin rows still get share type 2.
            int iMarkupShareType = 2;
            int iCommentShareType = 2;
            int iDocType = 0;
            int iCorrSource = 0;
            // -1 marks "version unknown"; the per-row resolution below replaces it from the input,
            // a revision-level query or DOC_INFO_REV.
            int iDocVer = -1;
            int iDocRev = 0;
            int iAssoDocType = -1;
            // Set only when the main document is an incoming working document; it then stops order
            // origin parameters being attached to new WorkingRef files.
            bool bProcessDefault = false;

            // These three flags come from how many input rows carry IS_DEFAULT = 1, and together
            // they choose which default-flag SQL runs after the batch.
            bool bDuplicateDefaultAssoFlagInInput = false;
            bool bSetDefaultToFirstAssociation = false;
            bool bDefaultAssociationExists = false;
            DataRow[] oDr_Temp = null;
            DataSet oDsOldDefault = null;

            CUtility oUtility = new CUtility(ref this.moBaton);
            CEnumerator.Document.Operations oOperation = CEnumerator.Document.Operations.Unknown;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AppStart);
                // The guard needs a non-null DataSet with at least two tables, an INPUT_MAIN table
                // with a row, and an integer MAIN_DOC_ID. The throw lands in the catch below,
                // which posts an ExceptionOccurred message and returns GracefulFailed.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 2) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) || (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_ID"].ToString(), out iIDoc_Id)))
                { throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DOC, (int)CEnumerator.Document.Messages.InvalidInputData)); }

                // Returns GracefulFailed without adding a message of its own; any explanation is
                // left to ValidateAddAssoDocument.
                if (this.ValidateAddAssoDocument(oDsInput) != CEnumerator.ReturnCode.Successful)
                { return oRC; }

                oDB = new CDBManager(ref this.moBaton);

                // These columns are added to the caller's own table so the loop can write each
                // row's generated ids back, and the caller sees them after the call.
                if (!oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Contains("DOC_ID_ASSO"))
                { oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Add("DOC_ID_ASSO", typeof(int)); }
                if (!oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Contains("ASSO_ID"))
                { oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Add("ASSO_ID", typeof(int)); }

                // REPLICATION collects one FILE_ID per queued association, so auto-replication can
                // be requested only after the batch insert has run.
                oDsVer = new DataSet();
                oDsVer.Tables.Add("REPLICATION");
                oDsVer.Tables["REPLICATION"].Columns.Add("FILE_ID", typeof(int));

                oDsValidate = new DataSet();
                oParam = new List<string>();
                oParam.Add(iIDoc_Id.ToString());

                // FilterFields narrows the query to CORR_SOURCE, ORDER_ID and DOC_TYPE. If no row
                // comes back, the order id stays -1 and bProcessDefault stays false.
                oDsValidate = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOC, (int)CEnumerator.Document.ID.C28127_GetDocumentInfoForRefLinkOrAtt, oParam), "CORR_SOURCE,ORDER_ID,DOC_TYPE"), false);
                if ((oDsValidate != null) && (oDsValidate.Tables.Count > 0) && (oDsValidate.Tables[0].Rows.Count > 0))
                {
                    int.TryParse(oDsValidate.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(oDsValidate.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out iDocType);
                    int.TryParse(oDsValidate.Tables[0].Rows[0]["CORR_SOURCE"].ToString(), out iCorrSource);
                    // Both conditions must hold. For example, a WorkingDoc whose CORR_SOURCE is
                    // Incoming sets the flag, while a WorkingDoc with any other source leaves it
                    // false.
                    if ((iDocType == (int)CEnumerator.Document.DocumentTypes.WorkingDoc) && (iCorrSource == (int)CEnumerator.Document.CorresSourceConstants.Incoming))
                    { bProcessDefault = true; }
                }

                oDsParam = new DataSet();
                // Looks up the current user's ORIGIN_ID in USER_MSTR. That value becomes the first
                // origin row for OutputDocument and InputDocument files.
                CSQLManager.MakeParm(ref oDsParam, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                oDB.GetFieldValue("USER_MSTR", "ORIGIN_ID", ref iOrganization_Id, oDsParam);

                oDr_Temp = null;
                // DataTable.Select throws if IS_DEFAULT is not a column, which ends in the catch
                // block. The row count then sets the flags: 2 or more flagged rows is a duplicate,
                // exactly 1 means a default exists, and 0 leads to a check of the database.
                oDr_Temp = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Select("IS_DEFAULT = 1");
                if ((oDr_Temp != null) && (oDr_Temp.Length > 1)) // If Multiple asso are set as default
                { bDuplicateDefaultAssoFlagInInput = true; }
                else if ((oDr_Temp != null) && (oDr_Temp.Length == 1)) // Only one asso is there as default
                { bDefaultAssociationExists = true; }
                else if ((oDr_Temp != null) && (oDr_Temp.Length == 0)) // None of the asso are set to default in Input
                {
                    /****** Check Existing Default Associations for Latest DOC_VER_NO. ****/
                    if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"] != DBNull.Value) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"].ToString().Length > 0))
                    { int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"].ToString(), out iDocVer); }
                    // The version is parsed only when MAIN_DOC_VER_NO is present and non-empty;
                    // otherwise iDocVer stays -1, and the query below receives -1 as the version.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_REV_NO"].ToString(), out iDocRev);

                    oParam = new List<string>();
                    oParam.Add(iIDoc_Id.ToString());
                    oParam.Add(iDocRev.ToString());
                    oParam.Add(iDocVer.ToString());
                    // C28468 takes the id, revision and version. Any row it returns sets
                    // bSetDefaultToFirstAssociation, which later stops the main document's default
                    // being reset to base.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DOC, (int)CEnumerator.Document.ID.C28468_GetDocumentAssociationDefaultList, oParam);
                    oDsOldDefault = new DataSet();
                    oDsOldDefault = oDB.GetData(sSQL, false);
                    if ((oDsOldDefault != null) && (oDsOldDefault.Tables.Count > 0) && (oDsOldDefault.Tables[0].Rows.Count > 0))
                    {
                        bSetDefaultToFirstAssociation = true;
                    }
                }

                // Nothing is written to DOC_INFO_ASSO during the loop. Inserts collect in oSQLColl
                // and audit texts in oOutput_Messages, one per row that reaches the end of the
                // loop body.
                oOutput_Messages = new List<string>();
                oSQLColl = new List<string>();
                // Any return inside this loop abandons every queued insert. However, ManageFile
                // and ManageFileOrigin calls made for earlier rows have already run.
                for (int iTempRow = 0; iTempRow < oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows.Count; iTempRow++)
                {
                    // Only these three strings are cleared per row; sFile_Url keeps the previous
                    // row's value until a row that creates a file sets it again.
                    sFile_Name = string.Empty;
                    sMessage = string.Empty;
                    sFile_Type = string.Empty;
                    int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["ASSO_TYPE"].ToString(), out iAssoc_Type);
                    int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["RELATED_FILE_ID"].ToString(), out iRelated_File_Id);
                    // The association id is taken and written to ASSO_ID before the type is
                    // examined, so a row later skipped by the continue below still carries an
                    // ASSO_ID.
                    iAsso_Id = GetNextId(CEnumerator.Document.Identifiers.AssociationId);
                    oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["ASSO_ID"] = iAsso_Id;

                    // These three types refer to an existing document: its id, revision and
                    // version come from the document that owns FILE_ID, and no new document id is
                    // taken.
                    if ((iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.Input) || (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.Output) || (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.OutputConsolidatedPDF))
                    {
                        // This is the only place oOperation is set. Audit logging after the loop
                        // uses FileDocAssociation if any row took this branch, and Unknown
                        // otherwise.
                        oOperation = CEnumerator.Document.Operations.FileDocAssociation;
                        int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["FILE_ID"].ToString(), out iFile_Id_Unied);
                        if (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.Input)
                        {
                            eDocType = CEnumerator.Document.DocumentType.TransmittalDoc;
                            sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.InputDocumentAdded).ToString();
                        }
                        else if (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.Output)
                        {
                            eDocType = CEnumerator.Document.DocumentType.StdDoc;
                            sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.OutputDocumentAdded).ToString();
                        }
                        else if (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.OutputConsolidatedPDF)
                        {
                            // For OutputConsolidatedPDF the type comes from this row's DOC_TYPE.
                            int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["DOC_TYPE"].ToString(), out iAssoDocType);
                            // If DOC_TYPE is not an integer, TryParse yields 0, and the cast then
                            // gives the DocumentType whose value is 0.
                            eDocType = (CEnumerator.Document.DocumentType)iAssoDocType;
                            sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.OutputConsolidatedPDFAdded).ToString();
                        }

                        oParam = new List<string>();
                        oParam.Add(iFile_Id_Unied.ToString());
                        // C28126 maps the file id to its owning document's IDOC_ID, INT_REV_NO and
                        // VERSION_NO. These become DOC_ID_ASSO, ASSO_INT_REV_NO and ASSO_VER_NO in
                        // the insert.
                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOC, (int)CEnumerator.Document.ID.C28126_GetDocumentInfoForAssociatedDocuments, oParam), "IDOC_ID,INT_REV_NO,VERSION_NO");
                        oDsDocument = new DataSet();
                        oDsDocument = oDB.GetData(sSQL, false);
                        // An unknown file aborts the whole call with InValidInputParameters and
                        // GracefulFailed, so no row's association is inserted.
                        if ((oDsDocument == null) || (oDsDocument.Tables.Count < 1) || (oDsDocument.Tables[0].Rows.Count < 1))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOC, (int)CEnumerator.Document.Messages.InValidInputParameters));
                            return oRC;
                        }

                        int.TryParse(oDsDocument.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iIDoc_Id_Unied);
                        int.TryParse(oDsDocument.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIDoc_Rev);
                        int.TryParse(oDsDocument.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iIDoc_Ver);
                        // In this branch DOC_ID_ASSO and FILE_ID are not written back to the input
                        // row; only ASSO_ID was set.
                        sFile_Name = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["FILE_NAME"].ToString();
                    }
                    else
                    {
                        // Every other association type gets a fresh document id, even when FILE_ID
                        // names an existing file.
                        int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["FILE_ID"].ToString(), out iFile_Id_Unied);
                        iIDoc_Id_Unied = GetNextId(CEnumerator.Document.Identifiers.DocumentId);

                        // The switch has no default case. An unlisted type keeps the previous
                        // row's eDocType and leaves sMessage empty, so its audit text is built
                        // from an empty prefix.
                        switch (iAssoc_Type)
                        {
                            case (int)CEnumerator.Document.AssociationTypes.OutputDocument:
                                eDocType = CEnumerator.Document.DocumentType.OutputFileDoc;
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.OutputDocumentAssociated).ToString();
                                break;
                            case (int)CEnumerator.Document.AssociationTypes.Output:
                                eDocType = CEnumerator.Document.DocumentType.StdDoc;
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.OutputDocumentAdded).ToString();
                                break;
                            case (int)CEnumerator.Document.AssociationTypes.PrivateRef:
                                eDocType = CEnumerator.Document.DocumentType.FileDoc;
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.PrivateReferenceAdded).ToString();
                                break;
                            case (int)CEnumerator.Document.AssociationTypes.WorkingRef:
                                eDocType = CEnumerator.Document.DocumentType.WorkingDoc;
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.WorkingReferenceAdded).ToString();
                                break;
                            case (int)CEnumerator.Document.AssociationTypes.ReplicatedSource:
                                eDocType = CEnumerator.Document.DocumentType.ReplicatedDoc;
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.ReplicatedDocumentAdded).ToString();
                                break;
                            case (int)CEnumerator.Document.AssociationTypes.Input:
                                eDocType = CEnumerator.Document.DocumentType.TransmittalDoc;
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.InputDocumentAdded).ToString();
                                break;
                            case (int)CEnumerator.Document.AssociationTypes.InputDocument:
                                eDocType = CEnumerator.Document.DocumentType.InputFileDoc;
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.AuditTrail, (int)CEnumerator.Document.Messages.InputDocumentAssociated).ToString();
                                break;
                        }

                        // A positive DOC_TYPE on the row overrides the type chosen by the switch.
                        // A value of 0, or text that does not parse, leaves the switch's choice in
                        // place.
                        int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["DOC_TYPE"].ToString(), out iAssoDocType);
                        if (iAssoDocType > 0)
                        { eDocType = (CEnumerator.Document.DocumentType)iAssoDocType; }

                        // A file record is created only when the row has no positive FILE_ID. Rows
                        // with a file id reuse it and skip CreateFileInfo and ManageFile.
                        if (iFile_Id_Unied <= 0)
                        {
                            int m_ServerID = this.moBaton.iServerId;
                            // If CreateFileInfo fails, only this row is skipped: it gets no
                            // insert, no audit message and no replication entry, and the loop
                            // continues with the next row.
                            if (CreateFileInfo(eDocType, ref iFile_Id_Unied, m_ServerID, true) != CEnumerator.ReturnCode.Successful)
                            { continue; }

                            sFile_Name = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["FILE_NAME"].ToString();
                            sFile_Url = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["TEMP_FILE_URL"].ToString();
                            sSource_Location = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["SOURCE_LOCATION"].ToString();
                            sFile_Type = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["FILE_TYPE"].ToString();
                            int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["AUTO_ATTACH"].ToString(), out iAuto_Attach);

                            bool bAddOriginParams = true;

                            // Order origin parameters are left off in two cases: WorkingRef rows
                            // when the main document is an incoming working document, and
                            // PrivateRef rows with AUTO_ATTACH equal to 1.
                            if ((bProcessDefault) && (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.WorkingRef))
                            { bAddOriginParams = false; }
                            else if ((iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.PrivateRef) && (iAuto_Attach == 1))
                            { bAddOriginParams = false; }

                            oTools = new CTools(ref this.moBaton);
                            oDsFile = new DataSet();

                            // GetSchemaManageFile supplies the INPUT_MAIN table layout that
                            // ManageFile reads; a single row describing the new file is added to
                            // it.
                            oDsFile = GetSchemaManageFile();
                            oDr_local = oDsFile.Tables["INPUT_MAIN"].NewRow();
                            oDr_local["PROCESS_ID"] = 1;
                            oDr_local["FILE_ID"] = iFile_Id_Unied;
                            // The name is passed through RemoveIllegalCharacters_In_FileNames
                            // before it is stored. The unmodified name is kept in sFile_Name for
                            // the audit message.
                            oDr_local["FILE_NAME"] = oTools.RemoveIllegalCharacters_In_FileNames(sFile_Name);
                            oDr_local["FILE_URL"] = sFile_Url;
                            oDr_local["SOURCE_LOCATION"] = sSource_Location;
                            oDr_local["FILE_TYPE"] = sFile_Type;
                            oDr_local["IS_ENCRYPTED"] = 0;
                            oDr_local["OPERATION_ID"] = 0;
                            oDr_local["DOC_TYPE"] = (int)eDocType;
                            oDr_local["RELATED_FILE_ID"] = iRelated_File_Id;
                            if (bAddOriginParams)
                            {
                                oDr_local["OBJECT_ID"] = iOrderId;
                                oDr_local["OBJECT_TYPE"] = (int)CEnumerator.Objects.Order;
                            }

                            oDsFile.Tables["INPUT_MAIN"].Rows.Add(oDr_local);
                            // A ManageFile failure aborts the whole call with GracefulFailed; the
                            // association inserts queued so far are never executed.
                            if (ManageFile(ref oDsFile) != CEnumerator.ReturnCode.Successful)
                            { return oRC; }
                        }

                        // New documents in this branch are linked at revision 0, version 0, which
                        // go into ASSO_INT_REV_NO and ASSO_VER_NO.
                        iIDoc_Rev = 0;
                        iIDoc_Ver = 0;

                        // The generated document id and the file id, whether supplied or just
                        // created, are written back so the caller can see them.
                        oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["DOC_ID_ASSO"] = iIDoc_Id_Unied;
                        oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["FILE_ID"] = iFile_Id_Unied;

                        // Origin and sharing rows are written only when the input has a SHARE_TYPE
                        // column and the row is an OutputDocument or an InputDocument.
                        if (oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Contains("SHARE_TYPE"))
                        {
                            if ((iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.OutputDocument) || (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.InputDocument))
                            {
                                // A missing or non-numeric SHARE_TYPE parses to 0, which falls
                                // into the system-default lookup below.
                                int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["SHARE_TYPE"].ToString(), out iShareType);
                                oDsOrigin = new DataSet();
                                oDsOrigin = GetSchemaManageFileOrigin();
                                // The INPUT_MAIN row names the file whose origins are being set;
                                // the INPUT_FILE_ORIGIN_ADD rows that follow list the origins.
                                oDr_local = oDsOrigin.Tables["INPUT_MAIN"].NewRow();
                                oDr_local["PROCESS_ID"] = 1;
                                oDr_local["FILE_ID"] = iFile_Id_Unied;
                                oDsOrigin.Tables["INPUT_MAIN"].Rows.Add(oDr_local);

                                // The first origin is always the current user's organisation, read
                                // earlier from USER_MSTR.
                                oDr_local = oDsOrigin.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                                oDr_local["PROCESS_ID"] = 1;
                                oDr_local["ORIGIN_ID"] = iOrganization_Id;

                                // When no positive share type is given, it comes from C28987:
                                // markup sharing for OutputDocument and comment sharing for
                                // InputDocument.
                                if (iShareType <= 0)
                                {
                                    oDsSharing = new DataSet();
                                    oDsSharing = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOC, (int)CEnumerator.Document.ID.C28987_GetCommentSharingAndMarkupSharingType), false);
                                    if ((oDsSharing != null) && (oDsSharing.Tables.Count > 0) && (oDsSharing.Tables[0].Rows.Count > 0))
                                    {
                                        int.TryParse(oDsSharing.Tables[0].Rows[0]["COMMENT_SHARING_TYPE"].ToString(), out iCommentShareType);
                                        int.TryParse(oDsSharing.Tables[0].Rows[0]["MARKUP_SHARING_TYPE"].ToString(), out iMarkupShareType);
                                    }

                                    if (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.OutputDocument)
                                    { iShareType = (iMarkupShareType == 0 ? 2 : iMarkupShareType); }
                                    if (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.InputDocument)
                                    { iShareType = (iCommentShareType == 0 ? 2 : iCommentShareType); }
                                }

                                oDr_local["SHARE_TYPE"] = iShareType;
                                oDsOrigin.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(oDr_local);
                                // Extra origins from INPUT_FILE_ORIGIN_ADD are matched to this row
                                // through TEMP_FILE_URL, and each one reuses the same share type.
                                if (oDsInput.Tables.Contains("INPUT_FILE_ORIGIN_ADD") && oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Count > 0)
                                {
                                    // Single quotes are doubled for the Select filter syntax. For
                                    // example, a:\x'y.doc becomes TEMP_FILE_URL='a:\x''y.doc'.
                                    foreach (DataRow oDrFileOriginAdd in oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Select("TEMP_FILE_URL='" + sFile_Url.Replace("'", "''") + "'"))
                                    {
                                        int.TryParse(oDrFileOriginAdd["ORIGIN_ID"].ToString(), out iOriginId);
                                        oDr_local = oDsOrigin.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                                        oDr_local["PROCESS_ID"] = 1;
                                        oDr_local["ORIGIN_ID"] = iOriginId;
                                        oDr_local["SHARE_TYPE"] = iShareType;
                                        oDsOrigin.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(oDr_local);
                                    }
                                }

                                // Only GracefulFailed aborts the call; any other non-successful
                                // code from ManageFileOrigin lets processing go on.
                                if (ManageFileOrigin(oDsOrigin) == CEnumerator.ReturnCode.GracefulFailed)
                                { return oRC; }
                            }
                        }
                    }

                    // A non-empty input version replaces iDocVer on every row. An empty one leaves
                    // whatever an earlier row resolved, so the lookup below then runs at most
                    // until a version is found.
                    if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"] != DBNull.Value) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"].ToString().Length > 0))
                    { int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"].ToString(), out iDocVer); }
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_REV_NO"].ToString(), out iDocRev);

                    oDsParam = new DataSet();
                    // These id and revision parameters are used only by the DOC_INFO_REV fallback
                    // lookup.
                    CSQLManager.MakeParm(ref oDsParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iIDoc_Id.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iDocRev.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // The version is resolved in order: C28138's VERSION_NO for the same revision,
                    // then DOC_INFO_REV.VERSION_NO. If it is still negative, the call ends with
                    // GracefulFailed.
                    if (iDocVer < 0)
                    {
                        oDsMax = new DataSet();
                        oSQLMax = new List<string>();
                        oParam = new List<string>();
                        oParam.Add(iIDoc_Id.ToString());
                        oParam.Add(iDocRev.ToString());
                        oSQLMax.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOC, (int)CEnumerator.Document.ID.C28138_GetDocumentInfoDetailsForSameRevision, oParam));
                        oDsMax = oDB.GetData(oSQLMax, false);
                        if ((oDsMax != null) && (oDsMax.Tables.Count > 0) && (oDsMax.Tables[0].Rows.Count > 0))
                        { int.TryParse(oDsMax.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iDocVer); }

                        if (iDocVer < 0)
                        {
                            if (oDB.GetFieldValue("DOC_INFO_REV", "VERSION_NO", ref iDocVer, oDsParam) == CEnumerator.ReturnCode.GracefulFailed)
                            { this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOC, (int)CEnumerator.Document.Messages.InValidInputParameters)); return oRC; }
                            // This return adds no message, unlike the GracefulFailed case just
                            // above.
                            if (iDocVer < 0)
                            { return oRC; }
                        }
                    }

                    oTools = new CTools(ref this.moBaton);
                    // An empty DESCRIPTION is replaced by a generated text naming the user and the
                    // time.
                    sDefaultAssoDesc = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["DESCRIPTION"].ToString();

                    if (sDefaultAssoDesc.Length == 0)
                    {
                        // The date uses millisecond accuracy in the sortable format. The text
                        // reads "Attached by <user name> on <date>", or "Referred by" for
                        // consolidated PDFs.
                        sDate = oTools.GetDate(CEnumerator.TimeAccuracy.MilliSecond, false, CEnumerator.Utilities.CustomDateFormat.InternationalSortableDate);
                        oDsParam = new DataSet();
                        CSQLManager.MakeParm(ref oDsParam, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        oDB.GetFieldValue("USER_MSTR", "USER_NAME", ref sUserName, oDsParam);
                        if (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.OutputConsolidatedPDF)
                        { sDefaultAssoDesc = "Referred by " + sUserName + " on " + sDate; }
                        else
                        { sDefaultAssoDesc = "Attached by " + sUserName + " on " + sDate; }
                    }

                    // A fresh parameter set is started for this row's DOC_INFO_ASSO insert.
                    oDsParam = new DataSet();
                    int Run_ID = 0, Route_ID = 0, Route_Sub_ID = 0;
                    // Run and routing ids on the row are used only when all three are positive;
                    // otherwise the workflow lookup below supplies them.
                    int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["RUN_ID"].ToString(), out Run_ID);
                    int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["ROUTING_ID"].ToString(), out Route_ID);
                    int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["ROUTING_SUB_ID"].ToString(), out Route_Sub_ID);
                    int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["AUTO_ATTACH"].ToString(), out iAuto_Attach);

                    // Reset per row so that a previous PrivateRef's flag cannot leak into this
                    // row; only PrivateRef rows read IS_DEFAULT.
                    iSingleDefault = 0;
                    if (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.PrivateRef)
                    { int.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["IS_DEFAULT"].ToString(), out iSingleDefault); }

                    string sAsso_Purpose = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["ASSO_PURPOSE"].ToString();

                    oTools = new CTools(ref this.moBaton);

                    // LINK_OBJECT_* identify the main document at the resolved revision and
                    // version; DOC_ID_ASSO and ASSO_* identify the linked document.
                    CSQLManager.MakeParm(ref oDsParam, "ASSO_ID", CEnumerator.DBManager.DataTypes.Integer, iAsso_Id.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "DOC_ID_ASSO", CEnumerator.DBManager.DataTypes.Integer, iIDoc_Id_Unied.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "ASSOCIATION_TYPE", CEnumerator.DBManager.DataTypes.Integer, iAssoc_Type.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "ASSO_VER_NO", CEnumerator.DBManager.DataTypes.Integer, iIDoc_Ver.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "LINK_OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, iIDoc_Id.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "LINK_OBJECT_INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iDocRev.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "LINK_OBJECT_VER_NO", CEnumerator.DBManager.DataTypes.Integer, iDocVer.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // For example, RUN_ID 5, ROUTING_ID 2 and ROUTING_SUB_ID 0 fail this test, so
                    // the routing comes from the workflow lookup instead.
                    if (Run_ID > 0 && Route_ID > 0 && Route_Sub_ID > 0)
                    {
                        CSQLManager.MakeParm(ref oDsParam, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, Run_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsParam, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Integer, Route_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsParam, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Integer, Route_Sub_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    else
                    {
                        CWorkflow oWF = new CWorkflow(ref this.moBaton);
                        oDsDetail = new DataSet();
                        // When the user is active on the main document, the first row of oDsDetail
                        // supplies the routing. Otherwise the insert carries no RUN_ID, ROUTING_ID
                        // or ROUTING_SUB_ID parameters.
                        if (oWF.IsActiveUser(iIDoc_Id, CEnumerator.Objects.IDoc, moBaton.msLoginName, ref oDsDetail, false))
                        {
                            CSQLManager.MakeParm(ref oDsParam, "RUN_ID", CEnumerator.DBManager.DataTypes.Integer, oDsDetail.Tables[0].Rows[0]["RUN_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Integer, oDsDetail.Tables[0].Rows[0]["ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Integer, oDsDetail.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                    }
                    CSQLManager.MakeParm(ref oDsParam, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, sDefaultAssoDesc, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFile_Id_Unied.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "CREATED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    // CREATED_ON and LAST_EDITED_ON use the DateOnly format, unlike the sortable
                    // timestamp used in the generated description.
                    CSQLManager.MakeParm(ref oDsParam, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.MilliSecond, false, CEnumerator.Utilities.CustomDateFormat.DateOnly).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.MilliSecond, false, CEnumerator.Utilities.CustomDateFormat.DateOnly).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "ASSOC_PURPOSE", CEnumerator.DBManager.DataTypes.String, sAsso_Purpose, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "ASSO_INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iIDoc_Rev.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsParam, "AUTO_ATTACH", CEnumerator.DBManager.DataTypes.Integer, iAuto_Attach.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // ASSOCIATION_SUB_TYPE is added only when the row has a non-empty value, so an
                    // empty cell leaves the column out of the insert.
                    if ((oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["ASSOCIATION_SUB_TYPE"].ToString().Length > 0))
                    { CSQLManager.MakeParm(ref oDsParam, "ASSOCIATION_SUB_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iTempRow]["ASSOCIATION_SUB_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal); }
                    // IS_DEFAULT is set on the insert only when exactly one input row was flagged
                    // and this PrivateRef row is the flagged one; its ASSO_ID is kept for the
                    // C28469 update.
                    if (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.PrivateRef && iSingleDefault == 1 && bDefaultAssociationExists)
                    {
                        CSQLManager.MakeParm(ref oDsParam, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Integer, iSingleDefault.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        iMax_Asso_Id = iAsso_Id;
                    }


                    // The insert is built from the table name and the parameter set and only
                    // queued here; it runs in the single batch after the loop.
                    sSQL = CSQLManager.GetSQL("DOC_INFO_ASSO", oDsParam);
                    oSQLColl.Add(sSQL);

                    // A replication entry is added for every queued row, even when the file id is
                    // 0; such entries are filtered out after the batch.
                    oDr_local = oDsVer.Tables["REPLICATION"].NewRow();
                    oDr_local["FILE_ID"] = iFile_Id_Unied;
                    oDsVer.Tables["REPLICATION"].Rows.Add(oDr_local);

                    // Every INPUT_DOC_ANNOT_COMMENTS row is copied for each replicated row, each
                    // with a new comment id. For example, 2 replicated rows and 3 comments queue 6
                    // comment inserts.
                    if (eDocType == CEnumerator.Document.DocumentType.ReplicatedDoc)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_DOC_ANNOT_COMMENTS"].Rows.Count; i++)
                        {
                            iCommentId = GetNextId(CEnumerator.Document.Identifiers.CommentId);
                            sCommentText = oDsInput.Tables["INPUT_DOC_ANNOT_COMMENTS"].Rows[i]["COMMENT_TEXT"].ToString();
                            sCommentBy = oDsInput.Tables["INPUT_DOC_ANNOT_COMMENTS"].Rows[i]["TITLE"].ToString();
                            oDsParam = new DataSet();
                            CSQLManager.MakeParm(ref oDsParam, "ASSO_ID", CEnumerator.DBManager.DataTypes.Integer, iAsso_Id.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "IDOC_ID_ASSO", CEnumerator.DBManager.DataTypes.Integer, iIDoc_Id_Unied.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "COMMENT_ID", CEnumerator.DBManager.DataTypes.Integer, iCommentId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "ASSOCIATION_TYPE", CEnumerator.DBManager.DataTypes.Integer, iAssoc_Type.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "COMMENT_TEXT", CEnumerator.DBManager.DataTypes.String, sCommentText, CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "COMMENT_BY", CEnumerator.DBManager.DataTypes.String, sCommentBy, CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.MilliSecond, false, CEnumerator.Utilities.CustomDateFormat.DateOnly).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            sSQL = CSQLManager.GetSQL("DOC_ANNOT_COMMENTS", oDsParam);
                            oSQLColl.Add(sSQL);
                        }
                    }

                    // For example, an InputDocumentAdded text followed by " (plan.pdf) has been
                    // added." when a file name is known.
                    if (sFile_Name.Length > 0)
                    { sMessage = sMessage + " (" + sFile_Name + ") has been added."; }
                    else
                    {
                        // With no file name, the linked document's DOC_NO is used for consolidated
                        // PDFs with an id, TransmittalDoc, StdDoc, or a RefDoc with an id; other
                        // types get only " has been added.".
                        if (((iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.OutputConsolidatedPDF) && (iIDoc_Id_Unied > 0)) || (eDocType == CEnumerator.Document.DocumentType.TransmittalDoc) || (eDocType == CEnumerator.Document.DocumentType.StdDoc) || ((eDocType == CEnumerator.Document.DocumentType.RefDoc) && (iIDoc_Id_Unied > 0)))
                        {
                            //FileName
                            oDsParam = new DataSet();
                            CSQLManager.MakeParm(ref oDsParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iIDoc_Id_Unied.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The DOC_NO lookup runs on a new CDBManager, and oDB then refers to
                            // this new instance for the batch and the queries that follow.
                            oDB = new CDBManager(ref this.moBaton);
                            oDB.GetFieldValue("DOC_INFO", "DOC_NO", ref sFile_Name, oDsParam);
                            sMessage = sMessage + " (" + sFile_Name + ") has been added.";
                        }
                        else
                        { sMessage += " has been added."; }
                    }

                    oOutput_Messages.Add(sMessage);
                }

                // All queued association and comment inserts go to ExecuteSQL as one list. A
                // failure returns GracefulFailed before any audit entry or replication request is
                // made.
                if (oSQLColl != null && oSQLColl.Count > 0)
                {
                    if (oDB.ExecuteSQL(oSQLColl) != CEnumerator.ReturnCode.Successful)
                    {
                        return oRC;
                    }
                    if (oOutput_Messages.Count > 0)
                    {
                        for (int iTemp = 0; iTemp < oOutput_Messages.Count; iTemp++)
                        {
                            // Each audit text is logged against the main document at the resolved
                            // revision and version. A GracefulFailed result marks oRC Failed, but
                            // the status update below sets oRC again.
                            if (this.LogOperation(oOperation, iIDoc_Id, -1, iDocRev, iDocVer, oOutput_Messages[iTemp]) == CEnumerator.ReturnCode.GracefulFailed)
                            { oRC = CEnumerator.ReturnCode.Failed; }
                        }
                    }
                }


                // Replication is requested only after the inserts succeed, and only for positive
                // file ids.
                for (int iExisting = 0; iExisting < oDsVer.Tables["REPLICATION"].Rows.Count; iExisting++)
                {
                    int.TryParse(oDsVer.Tables["REPLICATION"].Rows[iExisting]["FILE_ID"].ToString(), out iFile_Id);
                    if (iFile_Id > 0)
                    { CreateAutoReplicationRequest(iFile_Id); }
                }

                // The association status of the main document is updated last; its result alone
                // decides whether oRC becomes Failed or Successful.
                oRC = this.UpdateAssoStatusInDocument(iIDoc_Id);
                if (oRC != CEnumerator.ReturnCode.Successful)
                {
                    oRC = CEnumerator.ReturnCode.Failed;
                }
                else
                {
                    oRC = CEnumerator.ReturnCode.Successful;

                    //used to remove default flag in selected to base doc while adding multiple as default (having ref id id as 0)
                    if (iAssoc_Type == (int)CEnumerator.Document.AssociationTypes.PrivateRef)
                    {
                        // Rules: several flagged rows reset the main document's default to base
                        // through C28427; one flagged row marks that association through C28469;
                        // no flagged row and no existing default also resets to base.
                        if (bDuplicateDefaultAssoFlagInInput)
                        {
                            oSQLColl = new List<string>();
                            oParam = new List<string>();
                            oParam.Add(iIDoc_Id.ToString());
                            oParam.Add(iDocRev.ToString());
                            oParam.Add(iDocVer.ToString());
                            oDB = new CDBManager(ref this.moBaton);
                            oSQLColl.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOC, (int)CEnumerator.Document.ID.C28427_SetDefaultFlagToBase, oParam));
                            if (oSQLColl.Count > 0 && oDB.ExecuteSQL(oSQLColl) != CEnumerator.ReturnCode.Successful)
                            {
                                // oRC is already Successful at this point, so this return passes
                                // that value back to the caller.
                                return oRC;
                            }
                        }
                        else if (bDefaultAssociationExists)
                        {
                            oSQLColl = new List<string>();
                            oParam = new List<string>();
                            oParam.Add(iMax_Asso_Id.ToString());
                            oParam.Add(iIDoc_Id.ToString());
                            oParam.Add(iDocRev.ToString());
                            oParam.Add(iDocVer.ToString());
                            oDB = new CDBManager(ref this.moBaton);
                            oSQLColl.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOC, (int)CEnumerator.Document.ID.C28469_UpdateDefaultFlagForAsso, oParam));
                            if (oSQLColl.Count > 0 && oDB.ExecuteSQL(oSQLColl) != CEnumerator.ReturnCode.Successful)
                            {
                                return oRC;
                            }
                        }
                        else if (!bSetDefaultToFirstAssociation)
                        {
                            oSQLColl = new List<string>();
                            oParam = new List<string>();
                            oParam.Add(iIDoc_Id.ToString());
                            oParam.Add(iDocRev.ToString());
                            oParam.Add(iDocVer.ToString());
                            oDB = new CDBManager(ref this.moBaton);
                            oSQLColl.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOC, (int)CEnumerator.Document.ID.C28427_SetDefaultFlagToBase, oParam));
                            if (oSQLColl.Count > 0 && oDB.ExecuteSQL(oSQLColl) != CEnumerator.ReturnCode.Successful)
                            {
                                return oRC;
                            }
                        }

                    }


                }

                /****************** Rebuild WBS for tasks linked to this document *******************/
                int iTaskId = -1;
                // Tasks found by GetUnProcessedTaskIDByTaskDocId for the main document are each
                // queued for a WBS rebuild, whether oRC ended Failed or Successful.
                oDsTasks = new DataSet();
                new CWorkBreakdownStructure(ref this.moBaton);

                oParam = new List<string>();
                oParam.Add(iIDoc_Id.ToString());
                oDsTasks = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.WBS.ID.GetUnProcessedTaskIDByTaskDocId, oParam), false);
                if (oDsTasks != null && oDsTasks.Tables.Count > 0 && oDsTasks.Tables[0].Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < oDsTasks.Tables[0].Rows.Count; iRow++)
                    {
                        int.TryParse(oDsTasks.Tables[0].Rows[iRow]["TASK_ID"].ToString(), out iTaskId);
                        // Each task id is queued through ScheduledProcessRequest with the
                        // RebuildWBSInfo process code, once per task row.
                        oUtility.ScheduledProcessRequest(iTaskId, CEnumerator.Objects.Document, (int)CEnumerator.WF.SpecialProcess.RebuildWBSInfo, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the input guard's, is reported as an ExceptionOccurred
                // message carrying ex.Message; oRC keeps whatever value it had at that moment.
                oMessages = new List<string>();
                oMessages.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOC, (int)CEnumerator.Document.Messages.ExceptionOccurred, oMessages));
            }
            finally
            {
                // The AppEnd diagnosis runs on every exit path, and the local references are then
                // cleared.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AppEnd);
                oDiag = null;
                oTools = null;
                oDB = null;
                oDsParam = null;
                oDsDocument = null;
                oParam = null;
                oMessages = null;
                oSQLColl = null;
                oDsTasks = null;
                oDsMax = null;
                oSQLMax = null;
                oDsVer = null;
                oOutput_Messages = null;
                oDsDetail = null;
                oDsFile = null;
                oDsValidate = null;
            }
            // Reached after the WBS step or the catch block. Early returns inside the try block
            // still pass through the finally block first.
            return oRC;
        }
        #endregion
    }
}
