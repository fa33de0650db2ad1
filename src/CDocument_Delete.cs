/*
 * Deletes the document named in INPUT_MAIN. It works in one of two modes, chosen by comparing the
 * requested internal revision with the document's current one. An older revision is removed by one
 * batch of revision-scoped marking statements, then its file is deleted if nothing else refers to
 * it, and checklists are triggered. Otherwise the whole document is removed inside a transaction:
 * its workflow run, related tasks, packages and correspondences are detached, a long marking batch
 * runs, custom properties and the document number are released, and after the commit its physical
 * files are deleted. Errors are added to moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Checklist;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Successful only when the try reaches its final logging step and any commit still
        /// pending in the finally block succeeds.
        /// </summary>
        public CEnumerator.ReturnCode DeleteDocument(DataSet oDsInput)
        {
            // Diagnostics get the Collectable trigger at the start of the try and the Disposable
            // trigger in the finally block, so the pair brackets every path, including exceptions.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = default;
            CWorkflow oCWorkflow = default;
            CWorkBreakdownStructure oCWorkBreakdownStructure = default;
            CNumberGenerator oCNumberGenerator = default;
            CCustomProperties oCCustomProperties = default;
            CTools oCTools = default;
            CPackage oCPackage = default;


            // result starts at Failure and becomes Successful only at the end of the try. The
            // finally block chooses commit or rollback from it, so an early return after the
            // transaction begins leads to a rollback.
            CEnumerator.ReturnCode result = CEnumerator.ReturnCode.Failure;
            // Holds the return code of the transaction Begin in whole-document mode. The finally
            // block acts on the transaction only while rc still equals Successful. The revision
            // path opens no transaction and leaves rc at its default.
            CEnumerator.ReturnCode rc = default;
            DataSet oDsGetData = default;
            DataSet oDsGetData1 = default;
            DataSet oDSGetFileInfo = default;
            DataSet oDsRemoveWorkflow = default;
            DataSet oDsGetDataTask = default;
            DataSet oDsRemoveDocumentRelatedLink = default;
            DataSet oDsUpdateDocumentRelatedLink = default;
            DataSet oDsRemoveCustomsProperties = default;
            DataSet oDsGetFileIdCount = default;
            DataSet oDsRemoveFile = default;
            DataRow odr = default;
            DataTable oDtTable = default;
            DataSet oDsGetDocFiles = default;
            DataSet oDsGetLinkPR = default;
            DataSet oDsAccessGroup = default;
            string strDocNo = string.Empty;
            string strFileName = string.Empty;
            string strProcessName = string.Empty;
            string strMsg = string.Empty;
            // -1 marks values not yet read. TryParse overwrites a variable with 0 when the source
            // value is present but not an integer.
            int idocumentId = -1;
            int filrId = -1;
            int ilinkObjectType = -1;
            int ilinkObjectId = -1;
            int irunId = -1;
            int iTask = -1;
            int iFileNo = -1;
            int iFileRev = -1;
            int iGenoKey = -1;
            int iObjectType = -1;
            int iProcessId = -1;
            int iCorrId = -1;
            List<string> strSQLs = null;
            List<string> strParams = null;
            List<string> strMsgParams = null;
            List<string> strDeletedByParams = null;
            List<int> iAffectedRows = null;

            // Passed as the modification description each time a failure is written into the
            // PROCESS_DETAILS table.
            string strModificationDesc = "Delete";
            // True when only an older internal revision is to be deleted rather than the whole
            // document. It is decided once, after the document details are read.
            bool bRevisionBased = false;
            // The requested internal revision taken from INPUT_MAIN. A DBNull value leaves it at
            // -1, which selects whole-document deletion.
            int iUrevId = -1;
            // Count of items that still reference the revision's file. The file is deleted only
            // while this is 0.
            int iRowView = -1;

            ChecklistTransactionHeader transactionHeader;
            DataSet ods = default;


            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Collectable);

                //! validate input
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out idocumentId) == false)
                {
                    // Reached when the input is null, lacks an INPUT_MAIN table or row, or has an
                    // IDOC_ID that is not an integer. The tests are ordered so that each one
                    // guards the indexing in the next. A missing IDOC_ID column still throws and
                    // is reported by the catch block.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocTransformationBank, (int)CMsgManager.CommonMessages.INPUT_PARAMETERS_INSUFFICIENT), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return result;
                }

                // A non-numeric PROCESS_ID leaves iProcessId at 0. The value is used only when
                // failure details are filled into PROCESS_DETAILS.
                _ = int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                // A value that is not DBNull but is not an integer parses to 0. Zero still counts
                // as a specific revision in the mode test below.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"] != System.DBNull.Value)
                {
                    _ = int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString(), out iUrevId);
                }
                else
                {
                    iUrevId = -1;
                }

                // Each helper receives moBaton by reference, so messages it adds land in
                // moBaton.Messages. The failure branches below copy the last entry of that list
                // into PROCESS_DETAILS.
                oCDBManager = new CDBManager(ref moBaton);
                oCWorkflow = new CWorkflow(ref moBaton);
                oCWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);
                oCNumberGenerator = new CNumberGenerator(ref moBaton);
                oCCustomProperties = new CCustomProperties(ref moBaton);
                oCTools = new CTools(ref moBaton);

                // Get Document details
                strParams = new List<string>();
                strParams.Add(idocumentId.ToString());
                // The first row of the details query supplies the file id, current internal
                // revision, version number, document number and GENO key used later. No row means
                // the document is treated as not found.
                oDsGetData = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.GetDocumentDetails, strParams), false);
                if (oDsGetData == null || oDsGetData.Tables.Count < 1 || oDsGetData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocTransformationBank, (int)CEnumerator.Document.DocumentDetailsNotFound), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return result;
                }

                // An empty or non-numeric column leaves the matching variable at 0, because
                // TryParse assigns 0 when it fails.
                _ = int.TryParse(oDsGetData.Tables[0].Rows[0]["FILE_ID"].ToString(), out filrId);
                _ = int.TryParse(oDsGetData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iFileRev);
                _ = int.TryParse(oDsGetData.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iFileNo);
                strDocNo = oDsGetData.Tables[0].Rows[0]["DOC_NO"].ToString();
                strFileName = oDsGetData.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                _ = int.TryParse(oDsGetData.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);


                // Example: with a current INT_REV_NO of 5, a requested revision of 3 selects
                // revision mode. A request of 5 or 7, or a DBNull input (-1), deletes the whole
                // document.
                if (iUrevId != -1 && iUrevId < iFileRev)
                {
                    bRevisionBased = true;
                }

                // Validate
                if (ValidateDeleteDocument(oDsInput, bRevisionBased) != CEnumerator.ReturnCode.Successful)
                {
                    // ValidateDeleteDocument is told which mode applies. This method adds no
                    // message of its own on this exit.
                    return result;
                }

                if (bRevisionBased)
                {
                    // Get Document details
                    oDsGetData1 = new DataSet();
                    // Two equality filters select the DOC_INFO_REV row for this document and the
                    // requested revision.
                    CSQLManager.MakeParm(ref oDsGetData1, "IDOC_ID", CEnumerator.DBManager.DataTypes.Ntype, idocumentId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsGetData1, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Ntype, iUrevId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // On success filrId is overwritten with that revision's own FILE_ID, replacing
                    // the current file id read from the details. The file removal below therefore
                    // targets the older revision's file.
                    if (oCDBManager.GetFieldValue("DOC_INFO_REV", "FILE_ID", ref filrId, oDsGetData1) == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocTransformationBank, (int)CEnumerator.Document.DocumentRevisionNotFound), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return result;
                    }

                    // Every statement in this first group uses the same two parameters, document
                    // id then revision, and the whole list goes to a single ExecuteSQL call below.
                    strSQLs = new List<string>();

                    strParams = new List<string>();
                    strParams.Add(idocumentId.ToString());
                    strParams.Add(iUrevId.ToString());
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkReviseDocDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.UpdateDocFileReviseDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.EditCorrespondenceDocSetFlags, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.EditCorrespondenceDocSetDXMLFlags, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageBank, (int)PackageSQL.Package.DOCUMENT_TABLES.MARK_DELETED_SUPERSEDED_BY, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.DocFileMarkFlags, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.DocInfoRomMarkFlags, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.DocMarkuPfileMarkFlags, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDxmlsasDeleted_s, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkProcessAndLogsAsDeleted_s, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkTransmittalAndTransmittalDocAsDeleted_s, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocRelatedLinksAsDeleted_s, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocCommentsAsDeleted_s, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocDistributionAsDeleted_s, strParams));
                    // The file, correspondence, markup, transmittal and checklist modules add
                    // their own revision-scoped statements, built from the same document id and
                    // revision pair.
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FileBank, (int)CEnumerator.SQLFile.RevisedDocumentFiles, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CorrespondenceBank, (int)CEnumerator.SQLCorrespondence.UpdateCorrespondenceDocLatestInfo, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MarkupBank, (int)CEnumerator.SQLMarkup.DeleteRevisionMarkups, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MarkupBank, (int)CEnumerator.SQLMarkup.DeleteRevisionMarkupFiles, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.TransmittalBank, (int)CEnumerator.SQLTransmittal.MarkRevisionTransmittalDocDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ChecklistBank, (int)CEnumerator.SQLChecklist.DeleteRevisionChecklist, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ChecklistBank, (int)CEnumerator.SQLChecklist.DeleteRevisionChecklistItems, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkRevisionRelatedItemsDeleted_s, strParams));

                    // The custom-property statements take the Document object type, the document
                    // id and the revision number.
                    strParams = new List<string>();
                    strParams.Add(((int)CEnumerator.Objects.Document).ToString());
                    strParams.Add(idocumentId.ToString());
                    strParams.Add(iUrevId.ToString());
                    // The fourth parameter is the custom object table name returned by
                    // GetCustomObjectTableName for the Document type.
                    strParams.Add(oCCustomProperties.GetCustomObjectTableName((int)CEnumerator.Objects.Document, false));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MetaDataBank, (int)MetaData.MetaData.DeleteCustomObjectRevHist, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MetaDataBank, (int)MetaData.MetaData.DeleteCustomPropertyValue, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MetaDataBank, (int)MetaData.MetaData.DeleteCustomProperty, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MetaDataBank, (int)MetaData.MetaData.DeleteCustomPropVerHist, strParams));

                    strParams = new List<string>();
                    strParams.Add(idocumentId.ToString());
                    // The MDR report statements take the document id, a literal 0 and the
                    // revision, in that order.
                    strParams.Add(0.ToString());
                    strParams.Add(iUrevId.ToString());
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MdrReportBank, (int)MdrReport.Report.DeleteMDRReportVerHist, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MdrReportBank, (int)MdrReport.Report.DeleteMDRReport, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MdrReportBank, (int)MdrReport.Report.DeleteMDRReportSettingsVerHist, strParams));

                    // iAffectedRows receives the row counts reported for the batch. If the batch
                    // fails, the method returns Failure before any file is touched.
                    if (oCDBManager.ExecuteSQL(strSQLs, ref iAffectedRows) != CEnumerator.ReturnCode.Successful)
                    {
                        return result;
                    }

                    // Remove Old Revision File if Doc_Rev_Int != -1
                    if (filrId > 0)
                    {
                        // Starts at 0, so a reference query that returns no rows lets the file be
                        // deleted.
                        iRowView = 0;

                        strParams = new List<string>();
                        strParams.Add(filrId.ToString());

                        ods = new DataSet();
                        // The CNT column counts items that still refer to this file id. For
                        // example, CNT 2 keeps the file and CNT 0 removes it.
                        ods = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.ValidateItemInFileForDeleteDocument, strParams), false);

                        if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(ods.Tables[0].Rows[0]["CNT"].ToString(), out iRowView);
                        }

                        if (iRowView == 0)
                        {
                            // DeleteFile takes a one-row INPUT_MAIN naming the file. The row is
                            // cleared after a successful call.
                            oDsRemoveFile = GetSchemaDeleteFile();

                            odr = null;
                            odr = oDsRemoveFile.Tables["INPUT_MAIN"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["FILE_ID"] = filrId;
                            oDsRemoveFile.Tables["INPUT_MAIN"].Rows.Add(odr);
                            oDsRemoveFile.AcceptChanges();

                            // A failed file delete returns Failure. The marking batch above has
                            // already run and is not undone by this method, since this path opened
                            // no transaction.
                            if (DeleteFile(oDsRemoveFile, false) != CEnumerator.ReturnCode.Successful)
                            {
                                return result;
                            }
                            oDsRemoveFile.Tables["INPUT_MAIN"].Rows.Clear();
                        }
                    }

                    // From here on, the operation log records the deleted revision number with a
                    // version number of 0 instead of the current document's values.
                    iFileRev = iUrevId;
                    iFileNo = 0;

                    // Checklists for the document are re-evaluated through TriggerChecklist. The
                    // header sets only the object id and object type.
                    CChecklist searchCriteria = new CChecklist(ref moBaton);
                    transactionHeader = new ChecklistTransactionHeader();

                    transactionHeader.OBJECT_ID = idocumentId;
                    transactionHeader.OBJECT_TYPE = (int?)CEnumerator.Objects.Document;

                    searchCriteria.TriggerChecklist(transactionHeader);
                }
                else
                {
                    // Get Document details
                    strParams = new List<string>();
                    strParams.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Document, CEnumerator.Modules.WorkflowBank));
                    strParams.Add(idocumentId.ToString());
                    // Looks up the workflow run attached to the document, using the workflow
                    // module's code for the Document type. An empty table is accepted and means
                    // there is no run. A null result or a result with no table aborts before any
                    // transaction starts.
                    oDSGetFileInfo = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WorkflowBank, (int)CEnumerator.SQLWorkflow.GetObjectRunDetails, strParams), false);
                    if (oDSGetFileInfo == null || oDSGetFileInfo.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgBank, (int)CMsgManager.CommonMessages.NODATA_FOUND), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return result;
                    }

                    // Conditional start transaction
                    rc = oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                    // Once Begin has succeeded, any exit before the commit below that leaves
                    // result other than Successful is rolled back in the finally block.
                    if (rc == CEnumerator.ReturnCode.Failure)
                    {
                        return CEnumerator.ReturnCode.Failure;
                    }

                    #region Remove related Workflows
                    if (oDSGetFileInfo.Tables[0].Rows.Count > 0)
                    {
                        // Only a positive RUN_ID triggers workflow deletion. An empty or
                        // non-numeric value gives 0 and skips this step.
                        int.TryParse(oDSGetFileInfo.Tables[0].Rows[0]["RUN_ID"].ToString(), out irunId);
                        if (irunId > 0)
                        {
                            // Get current Input Schema
                            if (oCWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.DeleteWorkflowObject, ref oDsRemoveWorkflow) != CEnumerator.ReturnCode.Successful)
                            {
                                return result;
                            }

                            // GetInputSchema fills oDsRemoveWorkflow by reference. The new row
                            // comes from its INPUT_MAIN table.
                            odr = oDsRemoveWorkflow.Tables["INPUT_MAIN"].NewRow();
                            // The workflow input carries the document id in PROCESS_ID, together
                            // with the run id.
                            odr["PROCESS_ID"] = idocumentId;
                            odr["RUN_ID"] = irunId;
                            oDsRemoveWorkflow.Tables["INPUT_MAIN"].Rows.Add(odr);
                            oDsRemoveWorkflow.AcceptChanges();

                            // NEW CODE ADDED TO SKIP FLUSH SECURITY ON DELETE.(WORKFLOW BIZLOGIC WAS TAKING LONGER TIME TO RESECURITY FLUSH DELETED ITEMS)
                            if (!oDsRemoveWorkflow.Tables["INPUT_MAIN"].Columns.Contains("SKIP_FLUSH_SECURITY"))
                                oDsRemoveWorkflow.Tables["INPUT_MAIN"].Columns.Add("SKIP_FLUSH_SECURITY", typeof(int));

                            oDsRemoveWorkflow.Tables["INPUT_MAIN"].Rows[0]["SKIP_FLUSH_SECURITY"] = 1;
                            oDsRemoveWorkflow.AcceptChanges();
                            // END NEW CODE

                            // Trigger Workflow Delete Workflow
                            if (oCWorkflow.WFOperations(CEnumerator.Workflow.Operations.DeleteWorkflowObject, ref oDsRemoveWorkflow, null) != CEnumerator.ReturnCode.Successful)
                            {
                                return result;
                            }
                        }
                    }
                    #endregion

                    // Get Document files
                    strParams = new List<string>();
                    strParams.Add(idocumentId.ToString());
                    // The file list is read now but used only after the commit, to delete the
                    // physical files. A null result or one with no table aborts with NODATA_FOUND.
                    oDsGetDocFiles = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.GetFilesByDocumentId, strParams), false);
                    if (oDsGetDocFiles == null || oDsGetDocFiles.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgBank, (int)CMsgManager.CommonMessages.NODATA_FOUND), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return result;
                    }

                    // Mark document data as deleted
                    strSQLs = new List<string>();
                    // strDeletedByParams collects the document id, the current user id and the
                    // current date to seconds, in that order, for UpdateDocDeletedBy.
                    strDeletedByParams = new List<string>();
                    strParams = new List<string>();
                    strParams.Add(idocumentId.ToString());
                    // MarkReviseDocDeleted is reused with -1 in the revision slot. The document
                    // statements after it take only the document id.
                    strParams.Add("-1");
                    // Statements are only queued here. The whole list runs in one ExecuteSQL call
                    // after the related tasks and correspondences have been detached.
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkReviseDocDeleted, strParams));
                    strParams = new List<string>();
                    strParams.Add(idocumentId.ToString());
                    strDeletedByParams.Add(idocumentId.ToString());
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.UpdateDocFileDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.EditCorrespondenceDocClearFlags, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.EditCorrespondenceDocClearDXMLFlags, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BundleBank, (int)CEnumerator.SQLBundle.MarkBundleDocDeleted, strParams));
                    strDeletedByParams.Add(moBaton.iUserId.ToString());
                    strDeletedByParams.Add(oCTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.Default));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.UpdateDocDeletedBy, strDeletedByParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.DocFileMarkDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.DocInfoRomMarkDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.DocMarkupFileMarkDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDxmlsAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkProcessAndLogsAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkTransmittalAndTransmittalDocAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocRelatedLinksAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocCommentsAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CorrespondenceBank, (int)CEnumerator.SQLCorrespondence.MarkCorrespondenceDocDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.TransmittalBank, (int)CEnumerator.SQLTransmittal.MarkTransmittalDocDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocDistributionAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocReviewAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocSubscriptionAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocFavouritesAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocHistoryAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocAttributesAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocTagsAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocNotesAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FileBank, (int)CEnumerator.SQLFile.DocumentFiles, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocPackageLinksAsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocRelatedItemsDeleted, strParams));
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.MarkDocLatestInfoDeleted, strParams));

                    strParams = new List<string>();
                    strParams.Add(((int)CEnumerator.Objects.Document).ToString());
                    strParams.Add(idocumentId.ToString());
                    // Object security for the document is removed in the same batch, keyed by
                    // object type and object id.
                    strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.SecurityBank, (int)CEnumerator.SQLSecurity.DeleteObjectSecurity, strParams));

                    // Remove links of the Document
                    strParams = new List<string>();
                    oDsGetLinkPR = new DataSet();
                    strParams.Add(idocumentId.ToString());
                    // Each link row found adds one RemoveDocumentLinkObject statement to the same
                    // batch, keyed by its LINK_OBJECT_ID.
                    oDsGetLinkPR = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.GetDocumentLinks, strParams), false);
                    if (oDsGetLinkPR != null && oDsGetLinkPR.Tables.Count > 0 && oDsGetLinkPR.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsGetLinkPR.Tables[0].Rows.Count; i++)
                        {
                            strParams = new List<string>();
                            strParams.Add(oDsGetLinkPR.Tables[0].Rows[i]["LINK_OBJECT_ID"].ToString());
                            strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.RemoveDocumentLinkObject, strParams));
                        }
                    }

                    #region Get Document related Tasks

                    strParams = new List<string>();
                    strParams.Add(idocumentId.ToString());
                    // Two lists drive the detaching below: items linked to the document, and
                    // correspondence tasks that reference it. Only the first must be present; the
                    // second may be null or empty.
                    oDsGetDataTask = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocTransformationBank, (int)DocumentTransformation.Document.GetTaskByDocumentId, strParams), false);
                    oDsAccessGroup = new DataSet();
                    oDsAccessGroup = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CorrespondenceBank, (int)CEnumerator.SQLCorrespondence.GetCorrespondenceTasksByDocument, strParams), false);
                    if (oDsGetDataTask == null || oDsGetDataTask.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MsgBank, (int)CMsgManager.CommonMessages.NODATA_FOUND), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return result;
                    }
                    #endregion

                    #region Remove Document related task/ Non-Prime data

                    // The PROCESS_DETAILS table is added to the caller's own DataSet, so failure
                    // details written below stay visible to the caller after the method returns.
                    if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDtTable = new DataTable();
                        oDtTable.TableName = "PROCESS_DETAILS";

                        oDtTable = oCTools.CreateTableProcessDetails();
                        oDsInput.Tables.Add(oDtTable);
                    }


                    // Each related row is dispatched on its OBJECT_TYPE, and types without a case
                    // are skipped. The first failing removal returns Failure, which the finally
                    // block turns into a rollback.
                    for (int i = 0; i < oDsGetDataTask.Tables[0].Rows.Count; i++)
                    {
                        // Reset for each row so that a name filled in by a helper for one row is
                        // not reported for the next row.
                        strProcessName = string.Empty;

                        _ = int.TryParse(oDsGetDataTask.Tables[0].Rows[i]["OBJECT_ID"].ToString(), out ilinkObjectId);
                        _ = int.TryParse(oDsGetDataTask.Tables[0].Rows[i]["OBJECT_TYPE"].ToString(), out ilinkObjectType);

                        switch (ilinkObjectType)
                        {
                            case (int)CEnumerator.Objects.Transmittal:
                                {
                                    // Transmittal and project removals report failure through
                                    // moBaton. The last message is copied into PROCESS_DETAILS
                                    // only when the list is not empty, so no index of -1 is used.
                                    if (RemoveRelatedItemTransmittal(ilinkObjectId, idocumentId) != CEnumerator.ReturnCode.Successful)
                                    {
                                        if (moBaton.Messages.Count > 0)
                                        {
                                            oCTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strModificationDesc, CEnumerator.Objects.Document, idocumentId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.General);
                                        }
                                        return result;
                                    }
                                    break;
                                }
                            case (int)CEnumerator.Objects.Project:
                                {
                                    if (RemoveRelatedItemProject(ilinkObjectId, idocumentId) != CEnumerator.ReturnCode.Successful)
                                    {
                                        if (moBaton.Messages.Count > 0)
                                        {
                                            oCTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strModificationDesc, CEnumerator.Objects.Document, idocumentId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.General);
                                        }
                                        return result;
                                    }
                                    break;
                                }
                            case (int)CEnumerator.Objects.Task:
                                {
                                    // Call Management of Task deletion
                                    oDsRemoveDocumentRelatedLink = null;
                                    // A fresh ManageTask Update schema is fetched for each task
                                    // row, so rows built for an earlier task never reach the next
                                    // call.
                                    if (oCWorkBreakdownStructure.GetInputSchemaManageTask(CEnumerator.Task.Operations.Update, ref oDsRemoveDocumentRelatedLink) != CEnumerator.ReturnCode.Successful)
                                    {
                                        return result;
                                    }

                                    if (!oDsRemoveDocumentRelatedLink.Tables.Contains("PROCESS_DETAILS"))
                                    {
                                        oDtTable = null;
                                        oDtTable = new DataTable();
                                        oDtTable = oCTools.CreateTableProcessDetails();
                                        oDsRemoveDocumentRelatedLink.Tables.Add(oDtTable);
                                    }

                                    odr = null;
                                    odr = oDsRemoveDocumentRelatedLink.Tables["INPUT_MAIN"].NewRow();
                                    // PROCESS_ID 1 ties the single-row inputs of one call
                                    // together. The same value is used for every single-row schema
                                    // in this method.
                                    odr["PROCESS_ID"] = 1;
                                    // INPUT_MAIN names the task. The
                                    // INPUT_TASK_RELATED_ITEMS_REMOVE row names this document as
                                    // the related item to drop from that task.
                                    odr["TASK_ID"] = ilinkObjectId;
                                    oDsRemoveDocumentRelatedLink.Tables["INPUT_MAIN"].Rows.Add(odr);
                                    oDsRemoveDocumentRelatedLink.AcceptChanges();

                                    // Add Required Parameters
                                    odr = null;
                                    // LOG_OPERATION_TYPE is added when the schema lacks it and is
                                    // set to the ManagingTask label.
                                    if (!oDsRemoveDocumentRelatedLink.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Columns.Contains("LOG_OPERATION_TYPE"))
                                        oDsRemoveDocumentRelatedLink.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Columns.Add("LOG_OPERATION_TYPE", typeof(int));

                                    odr = oDsRemoveDocumentRelatedLink.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].NewRow();
                                    odr["PROCESS_ID"] = 1;
                                    odr["OBJECT_ID"] = idocumentId;
                                    odr["OBJECT_TYPE"] = (int)CEnumerator.Objects.Document;
                                    odr["LOG_OPERATION_TYPE"] = (int)CEnumerator.MsgLabel.ManagingTask;
                                    oDsRemoveDocumentRelatedLink.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Add(odr);
                                    oDsRemoveDocumentRelatedLink.AcceptChanges();

                                    if (oCWorkBreakdownStructure.ManageTask(ref oDsRemoveDocumentRelatedLink, CEnumerator.Task.Operations.Update) != CEnumerator.ReturnCode.Successful)
                                    {
                                        strMsgParams = new List<string>();
                                        // For task rows strProcessName is still empty, so the
                                        // message parameter is an empty string.
                                        strMsgParams.Add(strProcessName);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocTransformationBank, (int)CEnumerator.Document.DocumentTaskDeleteFailed, strMsgParams), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                        oCTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strModificationDesc, CEnumerator.Objects.Document, idocumentId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.General);
                                        return result;
                                    }
                                }
                                break;
                            case (int)CEnumerator.Objects.ChangeRequest:
                                {
                                    // These helpers return an int, with 1 meaning success, and
                                    // fill strProcessName by reference for the failure message.
                                    if (RemoveRelatedItemCR(ilinkObjectId, idocumentId, ref strProcessName) != 1)
                                    {
                                        strMsgParams = new List<string>();
                                        strMsgParams.Add(strProcessName);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocTransformationBank, (int)CEnumerator.Document.DocumentCRDeleteFailed, strMsgParams), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                        oCTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strModificationDesc, CEnumerator.Objects.Document, idocumentId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.General);
                                        return result;
                                    }
                                }
                                break;
                            case (int)CEnumerator.Objects.ChangeNotes:
                                {
                                    if (RemoveRelatedItemCN(ilinkObjectId, idocumentId, ref strProcessName) != 1)
                                    {
                                        strMsgParams = new List<string>();
                                        strMsgParams.Add(strProcessName);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocTransformationBank, (int)CEnumerator.Document.DocumentCNDeleteFailed, strMsgParams), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                        oCTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strModificationDesc, CEnumerator.Objects.Document, idocumentId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.General);
                                        return result;
                                    }
                                }
                                break;
                            case (int)CEnumerator.Objects.Part:
                                {
                                    if (RemoveRelatedItemPart(ilinkObjectId, idocumentId, ref strProcessName) != 1)
                                    {
                                        strMsgParams = new List<string>();
                                        strMsgParams.Add(strProcessName);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocTransformationBank, (int)CEnumerator.Document.DocumentPartDeleteFailed, strMsgParams), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                        oCTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strModificationDesc, CEnumerator.Objects.Document, idocumentId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.General);
                                        return result;
                                    }
                                }
                                break;
                            case (int)CEnumerator.Objects.Package:
                                {
                                    // CPackage is created the first time a package row appears and
                                    // is reused for later package rows.
                                    if (oCPackage == null)
                                    {
                                        oCPackage = new CPackage(ref moBaton);
                                    }

                                    oDsUpdateDocumentRelatedLink = new DataSet();
                                    oDsUpdateDocumentRelatedLink = oCPackage.GetSchemaUpdatePackage();
                                    if (!oDsUpdateDocumentRelatedLink.Tables.Contains("PROCESS_DETAILS"))
                                    {
                                        oDtTable = null;
                                        oDtTable = new DataTable();
                                        oDtTable = oCTools.CreateTableProcessDetails();
                                        oDsUpdateDocumentRelatedLink.Tables.Add(oDtTable);
                                    }

                                    odr = null;
                                    odr = oDsUpdateDocumentRelatedLink.Tables["INPUT_MAIN"].NewRow();
                                    odr["PROCESS_ID"] = 1;
                                    // INPUT_MAIN names the package, and INPUT_PACKAGE_DOC_REMOVE
                                    // names the document to take out of it.
                                    odr["PACKAGE_ID"] = ilinkObjectId;
                                    oDsUpdateDocumentRelatedLink.Tables["INPUT_MAIN"].Rows.Add(odr);
                                    oDsUpdateDocumentRelatedLink.AcceptChanges();

                                    odr = null;
                                    odr = oDsUpdateDocumentRelatedLink.Tables["INPUT_PACKAGE_DOC_REMOVE"].NewRow();
                                    odr["PROCESS_ID"] = 1;
                                    odr["IDOC_ID"] = idocumentId;
                                    oDsUpdateDocumentRelatedLink.Tables["INPUT_PACKAGE_DOC_REMOVE"].Rows.Add(odr);
                                    oDsUpdateDocumentRelatedLink.AcceptChanges();

                                    if (oCPackage.UpdatePackage(oDsUpdateDocumentRelatedLink) != CEnumerator.ReturnCode.Successful)
                                    {
                                        oCTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strModificationDesc, CEnumerator.Objects.Document, idocumentId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.General);
                                        return result;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    #endregion

                    #region Prime data related to Other Objects

                    // Remove document related Correspondences
                    if (oDsAccessGroup != null && oDsAccessGroup.Tables.Count > 0 && oDsAccessGroup.Tables[0].Rows.Count > 0)
                    {
                        // Each row detaches one correspondence, identified by CORR_ID, from its
                        // task through the task-management Update operation.
                        for (int i = 0; i < oDsAccessGroup.Tables[0].Rows.Count; i++)
                        {
                            // A non-numeric TASK_ID gives 0. CORR_ID is copied as the raw column
                            // value into the DETACH_CORRESPONDENCE row for the same task.
                            _ = int.TryParse(oDsAccessGroup.Tables[0].Rows[i]["TASK_ID"].ToString(), out iTask);

                            // Call Management of Task deletion
                            oDsRemoveDocumentRelatedLink = null;
                            if (oCWorkBreakdownStructure.GetInputSchemaManageTask(CEnumerator.Task.Operations.Update, ref oDsRemoveDocumentRelatedLink) != CEnumerator.ReturnCode.Successful)
                            {
                                return result;
                            }

                            if (!oDsRemoveDocumentRelatedLink.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDtTable = null;
                                oDtTable = new DataTable();
                                oDtTable = oCTools.CreateTableProcessDetails();
                                oDsRemoveDocumentRelatedLink.Tables.Add(oDtTable);
                            }

                            odr = null;
                            odr = oDsRemoveDocumentRelatedLink.Tables["INPUT_MAIN"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["TASK_ID"] = iTask;
                            oDsRemoveDocumentRelatedLink.Tables["INPUT_MAIN"].Rows.Add(odr);
                            oDsRemoveDocumentRelatedLink.AcceptChanges();

                            // Add Required Parameters
                            odr = null;
                            odr = oDsRemoveDocumentRelatedLink.Tables["DETACH_CORRESPONDENCE"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["CORR_ID"] = oDsAccessGroup.Tables[0].Rows[i]["CORR_ID"];
                            oDsRemoveDocumentRelatedLink.Tables["DETACH_CORRESPONDENCE"].Rows.Add(odr);
                            oDsRemoveDocumentRelatedLink.AcceptChanges();


                            if (oCWorkBreakdownStructure.ManageTask(ref oDsRemoveDocumentRelatedLink, CEnumerator.Task.Operations.Update) != CEnumerator.ReturnCode.Successful)
                            {
                                strMsgParams = new List<string>();
                                strMsgParams.Add(strProcessName);
                                // Unlike the failures in the task loop above, this failure writes
                                // no PROCESS_DETAILS row.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocTransformationBank, (int)CEnumerator.Document.DocumentTaskDeleteFailed, strMsgParams), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);

                                return result;
                            }
                        }
                    }

                    // Remove from Metadata Tables for the Document
                    if (oCDBManager.ExecuteSQL(strSQLs) != CEnumerator.ReturnCode.Successful)
                    {
                        // The queued marking, link-removal and security statements run here. A
                        // failure returns Failure, and the finally block rolls the transaction
                        // back.
                        return result;
                    }

                    odr = null;
                    // Custom properties are removed through CCustomProperties, using a one-row
                    // INPUT_MAIN that names the document's object id and object type.
                    oDsRemoveCustomsProperties = oCCustomProperties.GetSchemaRemoveCustomProperties();
                    odr = oDsRemoveCustomsProperties.Tables["INPUT_MAIN"].NewRow();
                    odr["PROCESS_ID"] = 1;
                    odr["OBJECT_ID"] = idocumentId;
                    odr["OBJECT_TYPE"] = (int)CEnumerator.Objects.Document;
                    oDsRemoveCustomsProperties.Tables["INPUT_MAIN"].Rows.Add(odr);
                    oDsRemoveCustomsProperties.Tables["INPUT_MAIN"].AcceptChanges();

                    if (oCCustomProperties.RemoveCustomProperties(ref oDsRemoveCustomsProperties) != CEnumerator.ReturnCode.Successful)
                    {
                        return result;
                    }
                    #endregion

                    // Validate whether file entry exists for the geno
                    oDsGetFileIdCount = new DataSet();
                    CSQLManager.MakeParm(ref oDsGetFileIdCount, "GENO_KEY", CEnumerator.DBManager.DataTypes.Ntype, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // Reads GENO_CORRES from DP_LEVEL_DOC for the document's GENO key. A failed
                    // read sets result to Exception but does not stop the deletion. result is set
                    // to Successful later if the end of the try is reached.
                    if (oCDBManager.GetFieldValue("DP_LEVEL_DOC", "GENO_CORRES", ref iCorrId, oDsGetFileIdCount) != CEnumerator.ReturnCode.Successful)
                    {
                        result = CEnumerator.ReturnCode.Exception;
                    }

                    // Example: a GENO_CORRES of 0 releases the number with object type 0. Any
                    // other value, such as 12, releases it as DocumentPackageCorrespondence.
                    if (iCorrId == 0)
                        iObjectType = 0;
                    else
                        iObjectType = (int)CEnumerator.SQLKWM.DocumentPackageCorrespondence;

                    // The document number is released through the number generator, using the
                    // object type chosen above.
                    oCNumberGenerator.MarkDeletedNumbers(strDocNo, iObjectType);

                    // Commits while rc still holds the successful Begin result. rc is cleared
                    // first, so the finally block no longer treats the transaction as open. If the
                    // commit fails, the failure is logged and the method returns Failure.
                    if (rc == CEnumerator.ReturnCode.Successful)
                    {
                        // Commit
                        rc = default;
                        if (oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Successful)
                        {
                            oCTools.TransactionErrorLogger("Method Name : DeleteDocument" + "\t" + " Transaction Commit Failed", null);
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }


                    #region Remove Physical File
                    // Physical files are removed only after the commit, with one DeleteFile call
                    // per file and the row cleared between calls. A failure returns Failure, and
                    // the committed database changes remain in place.
                    if (oDsGetDocFiles.Tables[0].Rows.Count > 0)
                    {
                        oDsRemoveFile = GetSchemaDeleteFile();

                        for (int i = 0; i < oDsGetDocFiles.Tables[0].Rows.Count; i++)
                        {
                            _ = int.TryParse(oDsGetDocFiles.Tables[0].Rows[i]["FILE_ID"].ToString(), out filrId);

                            odr = null;
                            odr = oDsRemoveFile.Tables["INPUT_MAIN"].NewRow();
                            // PROCESS_ID numbers the rows 1, 2, 3 by loop position, although each
                            // call holds only one row.
                            odr["PROCESS_ID"] = i + 1;
                            odr["FILE_ID"] = filrId;
                            oDsRemoveFile.Tables["INPUT_MAIN"].Rows.Add(odr);
                            oDsRemoveFile.AcceptChanges();

                            if (DeleteFile(oDsRemoveFile, false) != CEnumerator.ReturnCode.Successful)
                            {
                                return result;
                            }
                            oDsRemoveFile.Tables["INPUT_MAIN"].Rows.Clear();
                        }
                    }
                    #endregion
                }

                #region Log for Document
                // Log Operation
                strMsg = "Document <" + strDocNo + "> has been removed.";
                // Runs in both modes. In whole-document mode iFileRev and iFileNo are the current
                // document's values. In revision mode they are the deleted revision and 0.
                LogOperation(CEnumerator.Document.Operations.DeleteDocument, idocumentId, -1, iFileRev, iFileNo, strMsg);
                result = CEnumerator.ReturnCode.Successful;
                #endregion
            }
            catch (Exception ex)
            {
                // The exception text becomes a CATCH_EXCEPTION message. result is not Successful
                // here, so the finally block rolls back any transaction still open.
                strMsgParams = new List<string>();
                strMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocTransformationBank, (int)CMsgManager.CommonMessages.CATCH_EXCEPTION, strMsgParams), "", -1, -1, "", (int)CEnumerator.MsgLabel.Create, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // For returns inside the try, the return value is fixed before this block runs.
                // Changes to result made here affect only the final return after the block.
                if (result == CEnumerator.ReturnCode.Successful)
                {
                    if (rc == CEnumerator.ReturnCode.Successful)
                    {
                        // Commit
                        rc = default;
                        // Commits a transaction still marked open in rc. A commit failure is
                        // logged and turns the result into Failure.
                        if (oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Successful)
                        {
                            oCTools.TransactionErrorLogger("Method Name : Delete Document" + "\t" + " Transaction Commit Failed", null);
                            result = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    if (rc == CEnumerator.ReturnCode.Successful)
                    {
                        // Rollback
                        rc = default;
                        // Rolls back when Begin succeeded and the outcome is not Successful. A
                        // rollback failure is logged and forces Failure.
                        if (oCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Successful)
                        {
                            oCTools.TransactionErrorLogger("Method Name : Delete Document" + "\t" + " Transaction Rollback Failed", null);
                            result = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                // Closes the diagnostics and clears the references held in locals. The objects
                // themselves are only dereferenced here, not disposed.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disposable);
                oDiagnostic = null;
                oCNumberGenerator = null;
                oCWorkflow = null;
                oCWorkBreakdownStructure = null;
                oCPackage = null;
                oCDBManager = null;
                oCCustomProperties = null;
                oDsRemoveCustomsProperties = null;
                oDsGetFileIdCount = null;
                odr = null;
                oDsGetData = null;
                oDsGetDataTask = null;
                oDsRemoveFile = null;
                oDsRemoveDocumentRelatedLink = null;
                oDtTable = null;
                oDsGetDocFiles = null;
                oDsRemoveWorkflow = null;
                oDsAccessGroup = null;
                oDSGetFileInfo = null;
                oDsUpdateDocumentRelatedLink = null;
                strMsgParams = null;
                strSQLs = null;
                strParams = null;
                oCTools = null;
                oDsGetData1 = null;
                transactionHeader = null;
                strDeletedByParams = null;
                oDsGetLinkPR = null;
            }
            return result;
        }
    }
}
