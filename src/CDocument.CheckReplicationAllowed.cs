/*
 * Four private helpers of the partial CDocument class prepare and check document work. One builds
 * a file name for a document made from a template, one reads the PDF conversion setting for an
 * object type and operation, one adds a revision through Revise, and one decides whether a file
 * may be replicated to a server. Each brackets its work with Entry and Exit diagnosis calls,
 * reports problems by adding messages to moBaton.Messages and turns an exception into one
 * ExceptionOccurredDetail message. Queries are built by CSQLManager from query ids and a list of
 * string parts, then run by a CDBManager created on the same moBaton. A caller learns of failure
 * from the return code or bool, and of its reason from moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Reflection;

using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

using Wrench_FileManager;


namespace PelvaNix
{
    public partial class CDocument
    {
        #region Private Methods
        /// <summary>
        /// Builds the file name for a document created from a template and returns it through
        /// sFileName. With iTemplateId of zero or less nothing is looked up, sFileName is left
        /// unchanged and the method returns Failed without adding a message. A negative
        /// iTemplateFileNameLOgic means "read the naming logic from the template's settings".
        /// </summary>
        private CEnumerator.ReturnCode GenarateTemplateFileName(ref string sFileName, int iTemplateId, string sRevNo, int iFileid, DataSet oDsInput, int iTemplateFileNameLOgic = -1)
        {
            // The diagnostics object is created before the try so the finally block can log Exit
            // on every path, including the early returns inside the try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Failed and becomes Successful only after the template row has been read,
            // so each early return, the non-positive template id case and every exception report
            // Failed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CTools oTools = new CTools(ref moBaton);
            List<string> oParts = null;
            List<string> oErrMsgParts = null;
            string sOrginalFileName = string.Empty;
            string sTemplateName = string.Empty;
            string sDocNo = string.Empty;
            string sSheetNo = string.Empty;
            string fileExtensionPart = string.Empty;
            string sSQL1 = string.Empty;
            string sTemplateFileNameLocal = string.Empty;
            DataSet oDsTransmittalTypeDetail = new DataSet();
            DataSet oDsSetting = null;
            // Holds the naming logic actually applied: the caller's value when it is zero or more,
            // otherwise the template's FILE_NAMING_LOGIC setting.
            int iFileNameReqLogicLocal = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // One CDBManager serves both template queries of this method.
                oDBManager = new CDBManager(ref moBaton);


                if (iTemplateId > 0)
                {
                    //Set iFileNameReqLogicLocal Logic type from input
                    if (iTemplateFileNameLOgic >= 0)
                    {
                        iFileNameReqLogicLocal = iTemplateFileNameLOgic;
                    }
                    else
                    {
                        //template file naming logic for the template id provided
                        oDsSetting = new DataSet();
                        // The template id is the single part handed to the FILE_NAMING_LOGIC
                        // query.
                        oParts = new List<string>();
                        oParts.Add(iTemplateId.ToString());
                        sSQL1 = CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qGetFileNameReqLogic, oParts);
                        oDsSetting = oDBManager.GetData(sSQL1,false);
                        if (oDsSetting != null && oDsSetting.Tables.Count > 0 && oDsSetting.Tables[0].Rows.Count > 0 && oDsSetting.Tables[0].Rows[0]["FILE_NAMING_LOGIC"] != null)
                        {
                            // If FILE_NAMING_LOGIC is DBNull or not numeric, TryParse leaves the
                            // logic at 0, and that value then decides which branch below applies.
                            int.TryParse(oDsSetting.Tables[0].Rows[0]["FILE_NAMING_LOGIC"].ToString(), out iFileNameReqLogicLocal);
                        }
                        else
                        {
                            // A missing setting row stops the method before sFileName is touched.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Documents.UnableToFetch, null, 1));
                            eReturnCode = CEnumerator.ReturnCode.Failed;
                            return eReturnCode;
                        }
                    }
                    // This second query runs with the same template id whichever way the logic was
                    // chosen, and supplies ORIGINAL_F_NAME for the extension and TEMPLATE_NAME for
                    // the comparison and the file id naming.
                    oParts = new List<string>();
                    oParts.Add(iTemplateId.ToString());
                    sSQL1 = CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qfetchFileName, oParts);
                    oDsTransmittalTypeDetail = oDBManager.GetData(sSQL1,false);

                    // Without a row both names stay empty, so the check below fails and
                    // UnableToFetch is reported.
                    if (oDsTransmittalTypeDetail != null && oDsTransmittalTypeDetail.Tables.Count > 0 && oDsTransmittalTypeDetail.Tables[0].Rows.Count > 0)
                    {
                        // ToString on a DBNull value gives an empty string, so a null
                        // ORIGINAL_F_NAME also leads into the failure branch below.
                        sOrginalFileName = oDsTransmittalTypeDetail.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                        sTemplateName = oDsTransmittalTypeDetail.Tables[0].Rows[0]["TEMPLATE_NAME"].ToString();
                    }

                    // An empty ORIGINAL_F_NAME is treated the same as a missing template row,
                    // because every branch below takes its extension from this name.
                    if (sOrginalFileName == null || sOrginalFileName.Length < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Documents.UnableToFetch, null, 1));
                        eReturnCode = CEnumerator.ReturnCode.Failed;
                        return eReturnCode;
                    }

                    //here assigning the file name
                    //if template name entered for the  new doc No/sheet no 
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_FILE_NAME"].ToString().Length > 0 && sTemplateName != oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_FILE_NAME"].ToString())
                    {
                        // Reached when the input's TEMPLATE_FILE_NAME is non-empty and differs
                        // from TEMPLATE_NAME; a value equal to the template name falls through to
                        // the naming logic instead. oDsInput must hold an INPUT_MAIN table with a
                        // first row, or the indexing throws and the catch returns Failed.
                        sTemplateFileNameLocal = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_FILE_NAME"].ToString();

                        // Path.GetExtension returns the text from the last dot on, dot included,
                        // so "Spec.v2" yields ".v2" and the name is used as given, while "Spec"
                        // yields an empty string.
                        fileExtensionPart = System.IO.Path.GetExtension(sTemplateFileNameLocal);
                        // If the file extension part is present, use template name as is
                        if (fileExtensionPart.Length > 0)
                        {
                            sFileName = sTemplateFileNameLocal;
                        }
                        else
                        {
                            // No extension part, append extension from original file name
                            fileExtensionPart = System.IO.Path.GetExtension(sOrginalFileName);
                            // Example: "Spec" with original file "base.dwg" gives "Spec.dwg".
                            sFileName = sTemplateFileNameLocal + fileExtensionPart;

                        }

                        // Illegal characters are stripped after the extension has been added, so
                        // the check covers the whole name.
                        sFileName = oTools.RemoveIllegalCharacters_In_FileNames(sFileName);
                    }
                    else
                    {
                        // Only three naming logics are handled. For any other value sFileName
                        // keeps whatever the caller passed in, yet the method still returns
                        // Successful.
                        if (iFileNameReqLogicLocal == (int)CEnumerator.FileNamingLogic.DocumentFileId)
                        {
                            // Example: template name "Pump", file id 42 and original file
                            // "base.dwg" give "Pump_42.dwg".
                            sFileName = sTemplateName + "_" + iFileid.ToString() + System.IO.Path.GetExtension(sOrginalFileName);
                            sFileName = oTools.RemoveIllegalCharacters_In_FileNames(sFileName);
                        }
                        else if (iFileNameReqLogicLocal == (int)CEnumerator.FileNamingLogic.DocumentNumber)
                        {
                            // Example: DOC_NO "D-100" with original file "base.pdf" gives
                            // "D-100.pdf"; an empty DOC_NO leaves only ".pdf".
                            sDocNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString();
                            sFileName = sDocNo + System.IO.Path.GetExtension(sOrginalFileName);
                            sFileName = oTools.RemoveIllegalCharacters_In_FileNames(sFileName);
                        }
                        else if (iFileNameReqLogicLocal == (int)CEnumerator.FileNamingLogic.DocumentNoSheetNo)
                        {
                            // This logic also needs a SHEET_NO column in INPUT_MAIN, while DOC_NO
                            // is read by both document number logics.
                            sDocNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString();
                            sSheetNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString();

                            // Example: doc no "D-100", sheet "2" and revision "A" with original
                            // "base.pdf" give "D-100_2_A.pdf". An empty sheet or revision still
                            // keeps its underscore, as in "D-100__A.pdf".
                            sFileName = sDocNo + "_" + sSheetNo + "_" + sRevNo;
                            sFileName += System.IO.Path.GetExtension(sOrginalFileName);
                            sFileName = oTools.RemoveIllegalCharacters_In_FileNames(sFileName);
                        }
                    }
                    // Every path that passed the ORIGINAL_F_NAME check ends here, whether or not a
                    // branch above set sFileName.
                    eReturnCode = CEnumerator.ReturnCode.Successful;
                }

                // Reached with Failed only when iTemplateId is not positive. Exceptions are
                // reported through moBaton and also return Failed.
                return eReturnCode;
            }
            catch (Exception _exc)
            {
                // sFileName is a ref parameter, so a value assigned before the exception stays
                // visible to the caller even though Failed is returned.
                oErrMsgParts = new List<string>();
                oErrMsgParts.Add(_exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Task.ExceptionOccurredDetail, oErrMsgParts));
            }
            finally
            {
                // Runs after every return in the try as well as after the catch, so each Entry
                // diagnosis is matched by an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                // Clearing these strings touches only locals; the result has already left through
                // sFileName.
                sOrginalFileName = string.Empty;
                // sRevNo is a by-value parameter, so clearing it here has no effect on the caller.
                sRevNo = string.Empty;
                sSheetNo = string.Empty;
                sDocNo = string.Empty;
                oDsTransmittalTypeDetail = null;
                oTools = null;
                oParts = null;
                oErrMsgParts = null;
                oDsSetting = null;
            }


            // Reached only after the catch, because every path through the try returns;
            // eReturnCode is then still Failed.
            return eReturnCode;
        }

        /// <summary>
        /// Looks up CHECK_STATE in PDF_CONVERSION_INSTANCES for the object type and operation, and
        /// writes it into iNeedPDFconversion. eOperationType must be convertible by
        /// Convert.ChangeType to the operations enum that matches eObjectType, otherwise the call
        /// throws and Failed is returned.
        /// </summary>
        private CEnumerator.ReturnCode NeedPDFConversion<T>(CEnumerator.Objects eObjectType, T eOperationType, ref int iNeedPDFconversion)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;


            List<string> oErrMsgParts = null;
            DataSet oDataSet = null;
            // Stays -1 for any object type other than Document or Transmittal, so the query then
            // filters on OPERATION_ID = -1.
            int iOperationType = -1; //will be either "document or tranmittal operation"


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                // Example: for Document, an operation whose enum value is 3 gives iOperationType
                // 3, which is then matched against OPERATION_ID.
                switch (eObjectType)
                {
                    case CEnumerator.Objects.Document:
                        iOperationType = (int)Convert.ChangeType(eOperationType, typeof(CEnumerator.Document.Operations));
                        break;
                    case CEnumerator.Objects.Transmittal:
                        iOperationType = (int)Convert.ChangeType(eOperationType, typeof(CEnumerator.Transmittal.Operations));
                        break;
                }
                //Dataset to inject parameters
                oDataSet = new DataSet();
                // The two parameters are equality filters on OBJECT_TYPE and OPERATION_ID, each
                // passed as the string of its integer value.
                CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes._Integer, ((int)eObjectType).ToString(), CEnumerator.DBManager.DBOperators._Equalto);
                CSQLManager.MakeParm(ref oDataSet, "OPERATION_ID", CEnumerator.DBManager.DataTypes._Integer, iOperationType.ToString(), CEnumerator.DBManager.DBOperators._Equalto);

                // Failed from GetFieldValue means no conversion setting is defined for this pair.
                // iNeedPDFconversion may then still hold the caller's value.
                if (oDBManager.GetFieldValue<int>("PDF_CONVERSION_INSTANCES", "CHECK_STATE", ref iNeedPDFconversion, oDataSet) == CEnumerator.ReturnCode.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Documents.PdfConversionNotDefined, null, 1));
                    return eReturnCode;

                }

                // Success only means a setting exists; the setting itself reaches the caller
                // through iNeedPDFconversion.
                eReturnCode = CEnumerator.ReturnCode.Successful;

                return eReturnCode;
            }
            catch (Exception _exc)
            {
                // A failed Convert.ChangeType in the switch ends up here, so the caller sees
                // Failed with the exception text rather than PdfConversionNotDefined.
                oErrMsgParts = new List<string>();
                oErrMsgParts.Add(_exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Task.ExceptionOccurredDetail, oErrMsgParts));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oErrMsgParts = null;
                oDataSet = null;
            }
            // Reached only after the catch, with eReturnCode still Failed.
            return eReturnCode;
        }

        /// <summary>
        /// Adds a new revision to a document through Revise and records the current login name in
        /// the revision comment. Revision index zero is allowed, but the document and series ids
        /// must be positive.
        /// </summary>
        private CEnumerator.ReturnCode CreateRevision(int iDocumentId, int iRevsionIndex, int iRevisionSeriesId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            List<string> oErrMsgParts = null;
            DataSet oDataset = null;
            DataRow oRow = null;
            // Passed to Revise so that the revision is overridden without the folio.
            bool bOverrideRevButNotFolio = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A zero or negative document or series id, or a negative revision index, is
                // rejected with a Missing message before any data is built.
                if (iDocumentId <= 0 || iRevsionIndex < 0 || iRevisionSeriesId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Documents.Missing, null, 1));
                    return eReturnCode;
                }

                oDataset = new DataSet();
                // GetSchemaRevise supplies the INPUT_MAIN layout that Revise expects, so the
                // DataSet created just above is discarded.
                oDataset = GetSchemaRevise();

                // A null or table-less schema returns Failed without adding a message of its own.
                if (oDataset == null || oDataset.Tables.Count < 1)
                {
                    return eReturnCode;
                }

                // Assumes the schema contains an INPUT_MAIN table; if it does not, the exception
                // is reported through moBaton and the method returns Failed.
                oRow = oDataset.Tables["INPUT_MAIN"].NewRow();
                // The single row carries the AddNewRevision process id and the three input ids, so
                // Revise receives exactly one revision request.
                oRow["PROCESS_ID"] = (int)CEnumerator.Document.ProcessIDs.AddNewRevision;
                oRow["IDOC_ID"] = iDocumentId;
                oRow["REV_NO_INDEX"] = iRevsionIndex;
                oRow["REV_SERIES_ID"] = iRevisionSeriesId;
                // Example: with msLoginName "admin" the stored comment is "overridden by admin".
                oRow["REVISION_COMMENTS"] = "overridden by " + moBaton.msLoginName;
                oDataset.Tables["INPUT_MAIN"].Rows.Add(oRow);

                // When Revise does not succeed, its return code, and any messages it added to
                // moBaton, pass straight to the caller.
                eReturnCode = Revise(oDataset, false, false, bOverrideRevButNotFolio);
                if (eReturnCode != CEnumerator.ReturnCode.Successful)
                {
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception _exc)
            {
                // Exceptions from GetSchemaRevise, the column assignments or Revise are all
                // reported here, and the method returns Failed.
                oErrMsgParts = new List<string>();
                oErrMsgParts.Add(_exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Task.ExceptionOccurredDetail, oErrMsgParts));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDataset = null;
                oErrMsgParts = null;
            }

            // Returns Successful only when Revise succeeded; every other path leaves Failed.
            return eReturnCode;
        }

        /// <summary>
        /// Returns true when the file may be replicated to iTargetServerId. A file whose own server
        /// is already the target always passes. Otherwise the per-type BLOCK_MANUAL_REPLICATION
        /// flag decides, and an unknown file id returns false with an UnknownID message.
        /// </summary>
        private bool CheckReplicationAllowed(int iFileId,int iTargetServerId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);


            // Starts false so an unknown file, a block flag or an exception refuses replication
            // unless a later step sets it true.
            bool bMustReplicate = false;
            List<string> oParts = null;
            List<string> oErrMsgParts = null;
            string sSQL = string.Empty;
            DataSet oDataSet = new DataSet();
            // These defaults hold only until TryParse runs on a found row below.
            int iDocServerId = -1;
            int iDocType = -1;
            int iBlockOrSuspendReplication = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oParts = new List<string>();
                // The file id is the only part for this query and for each flag query in the
                // switch.
                oParts.Add(iFileId.ToString());

                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchDocTypeBlockorsuspendrepld, oParts), "DOC_TYPE,SERVER_ID");
                oDataSet = new DataSet();
                // Each query gets its own CDBManager on the shared moBaton, so database messages
                // land in the same list.
                oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // TryParse writes 0 when the text is not a number, DBNull included, so an
                    // empty SERVER_ID becomes server 0 and an empty DOC_TYPE becomes 0 rather than
                    // staying -1. Example: SERVER_ID 5 with iTargetServerId 5 returns true at
                    // once, without reading any block flag.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["SERVER_ID"].ToString(), out iDocServerId);
                    int.TryParse(oDataSet.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out iDocType);

                    // SERVER_ID (target server) equals to DOC_MASTER.SERVER_ID 
                    if (iDocServerId == iTargetServerId)
                    {
                        bMustReplicate = true;
                        return bMustReplicate;
                    }
                }
                else
                {
                    // No row for the file id: the UnknownID message is added and false is
                    // returned.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Documents.UnknownID, null, 1));
                    return bMustReplicate;
                }

                // A DOC_TYPE outside these cases, or one that fails to parse (-1), performs no
                // lookup, leaves the flag at 0 and so allows replication.
                switch (iDocType)
                {
                    // Folders read the flag through the query for documents, while every other
                    // listed type has a query of its own; each reads only BLOCK_MANUAL_REPLICATION
                    // from the first row.
                    case (int)CEnumerator.Document.Types.Folder:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForDoc, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                        // When the flag query returns no row, the flag stays 0 and replication is
                        // allowed.
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            // On unparsable text TryParse also writes 0 here, which lets
                            // replication go ahead.
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }

                        break;
                    // These six types share the revision file query.
                    case (int)CEnumerator.Document.Types.LinkedDocument:
                    case (int)CEnumerator.Document.Types.Drawing:
                    case (int)CEnumerator.Document.Types.DrawingDetail:

                    case (int)CEnumerator.Document.Types.SchedulingSlip:
                    case (int)CEnumerator.Document.Types.Document:
                    case (int)CEnumerator.Document.Types.Others:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForRevFile, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }
                        break;
                    // The remaining cases repeat the same steps and differ only in the query id
                    // passed to GetSQL.
                    case (int)CEnumerator.Document.Types.Print:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForPrint, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }
                        break;
                    case (int)CEnumerator.Document.Types.MSProject:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForForMSProject, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }
                        break;

                    case (int)CEnumerator.Document.Types.MarkupFile:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForMarkUpFile, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }
                        break;
                    case (int)CEnumerator.Document.Types.Revision:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForMarkUpRevision, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }
                        break;
                    case (int)CEnumerator.Document.Types.FileTransmittal:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());
                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForFileTransmittal, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL, false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }
                        break;
                    case (int)CEnumerator.Document.Types.MarkupToolsetDataFile:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForMarkUpTlstFile, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }
                        break;
                    case (int)CEnumerator.Document.Types.TransmittalBackup:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForMarkUpTransmittlBackup, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }
                        break;
                    case (int)CEnumerator.Document.Types.TransmittalAttachmnetBackup:
                        oParts = new List<string>();
                        oParts.Add(iFileId.ToString());

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDocuments, (int)CSQLManager.Documents.qFetchManualReplcnstausForMarkUpTrnsmttlAchmntBackup, oParts), "BLOCK_MANUAL_REPLICATION,SERVER_ID");
                        oDataSet = new DataSet();
                        oDataSet = new CDBManager(ref moBaton).GetData(sSQL,false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), out iBlockOrSuspendReplication);
                        }
                        break;

                }

                // if iBlockOrSuspendReplication = 1 then report error
                if (iBlockOrSuspendReplication == 0)
                {
                    // Example: flag 0 gives true with no message; flag 1 gives false with a
                    // CannotReplicate message.
                    bMustReplicate = true;
                }
                else if (iBlockOrSuspendReplication == 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Documents.CannotReplicate, null, 1));
                    bMustReplicate = false;
                    // do no more processing
                    return bMustReplicate;
                }
                // Any other flag value, for example 2, reaches here with bMustReplicate still
                // false and no message added.
                return bMustReplicate;
            }
            catch (Exception _exc)
            {
                oErrMsgParts = new List<string>();
                oErrMsgParts.Add(_exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDocuments, (int)CMsgManager.Task.ExceptionOccurredDetail, oErrMsgParts));
            }
            finally
            {
                // Runs after the early returns in the try as well, so each Entry diagnosis is
                // matched by an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oParts = null;
                oDataSet = null;
                oErrMsgParts = null;
            }
            // Reached only after an exception, which was reported above; replication is then
            // refused.
            return bMustReplicate;

        }
        #endregion
    }
}
