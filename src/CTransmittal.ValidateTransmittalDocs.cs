/*
 * Checks whether the documents listed in an input DataSet may be attached to, or added to, an
 * existing transmittal, and returns GS_OK only if every check passes. It reads the transmittal
 * from INPUT_MAIN, loads its category, project and LCS rules from the database, then applies
 * set-level LCS checks to the combined set of already attached and newly supplied documents. Next
 * it checks each INPUT_TRANS_DOC_DETAILS row for status, project, revision, receipt date, access
 * and old-revision rules. Failures do not stop the run: each one adds a message to
 * moBaton.Messages and usually a row to a process-details table. That table is attached to the
 * caller's DataSet as PROCESS_DETAILS when the result is a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// To Validate Transmittal Documents
        /// </summary>
        /// <param name="oDsInput">Input Params</param>
        /// <returns>YES-1, NO- (-1)</returns>
        public CEnumerator.ReturnCode ValidateTransmittalDocs(DataSet oDsInput, CEnumerator.Transmittal.Operations eTransnittalOperation = CEnumerator.Transmittal.Operations.NONE)
        {
            // The matching exit call is in the finally block, so the entry and exit diagnostics
            // stay paired even on the early returns below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oCommonFn = null;
            // Starts as GS_ERR and is set to GS_OK in only one place, after all checks, so every
            // early return and every caught exception reports failure.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.GS_ERR;

            DataSet dsCount = null;
            CDocument oDocument = null;
            DataSet dsGetDetails = null;
            DataSet dsGetDocDetails = null;
            DataTable dtGetDetails;
            DataTable dtProcessDetails;
            DataSet dsGetTransDocDetails = null;
            DataRow[] drDocDetails;
            List<string> olsParams = null;
            List<string> olsErrorDetails;

            string sSQLToExecute = string.Empty;
            string sDocumentNos = string.Empty;
            string sDocNo = string.Empty;
            string sLCSCode = string.Empty;
            string sExternalRevNo = string.Empty;
            // Label written into each process-details row; it becomes "Failed to update" when the
            // operation is ADDDOCS.
            string sProcessType = "Failed to attach";
            string sSelectCondition = string.Empty;
            string sTransactionCategory = string.Empty;

            int iTransId = 0;
            int iRevSeriesId = 0;
            int iIdocId = 0;
            int iProcessId = 0;
            int iIntRevNo = 0;
            // Only the value 1 turns on the transmittal-LCS check, so the -1 default, or 0 from a
            // failed parse, leaves it off.
            int iAllowDocWithTransLCS = -1;
            int iSpecificDocId = 0;
            int iOrderId = -1;
            int iIsOldRevision = 0;
            int iAllowDocWithSameLCS = 0;
            int iPassValue = 0;
            int iManagedLCSWorkflow = -1;
            int iIternalRevNo = -1;
            int iTransactionCatgory = -1;
            int iDocStatus = -1;
            int iStatus = -1;
            int iVersionNo = 0;
            int iUserRevSeriesId = 0;
            int iProjectId = 0;
            int iUserRevStatus = 0;


            // Becomes true only when the LCS configuration value read into iPassValue is 0, and it
            // gates the document-status-against-LCS check further down.
            bool blnAllowDocInLCS = false;
            // Any failed check sets this to false and nothing sets it back, so one bad document
            // fails the whole batch.
            bool blnInsert = true;

            try
            {
                oDiagnostics.WrenchDiagnosis((int)CEnumerator.DiagnosisTrigger.DBGNGIN);
                // Both named tables must exist and hold at least one row; only row 0 of INPUT_MAIN
                // is ever read.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !oDsInput.Tables.Contains("INPUT_TRANS_DOC_DETAILS") ||
                    oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count < 1)
                {
                    // Returns GS_ERR without building any process details, because no document
                    // rows have been looked at yet.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 2), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                    return iRetVal;
                }

                oCommonFn = new CTools(ref moBaton);
                dtProcessDetails = new DataTable();
                // The empty table created on the previous line is replaced by the shaped table
                // from CreateTableProcessDetails, and every per-document failure row goes into it.
                dtProcessDetails = oCommonFn.CreateTableProcessDetails();

                //Get the details of transmittal details
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out iTransId);
                // int.TryParse leaves 0 when the column is blank or not numeric, so a missing
                // TRANS_ID or PROCESS_ID quietly becomes 0 instead of throwing.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                olsParams = new List<string>();
                olsParams.Add(iTransId.ToString());
                // FilterFields narrows the stored query to the four columns read below.
                sSQLToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRNSMTL, 4, olsParams), "TRANS_CATEGORY,PROJECT_ID,LCS_CODE,TRANS_TYPE_CODE");
                dsGetDetails = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                dsGetDetails = oDBManager.GetData(sSQLToExecute);
                // A transmittal id with no matching row stops validation here with GS_ERR.
                if (dsGetDetails == null || dsGetDetails.Tables.Count < 1 || dsGetDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 90), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                    return iRetVal;
                }
                // The category is compared later both with enum members and with the literal 1; a
                // value that cannot be parsed becomes 0.
                int.TryParse(dsGetDetails.Tables[0].Rows[0]["TRANS_CATEGORY"].ToString(), out iTransactionCatgory);
                sLCSCode = dsGetDetails.Tables[0].Rows[0]["LCS_CODE"].ToString();
                int.TryParse(dsGetDetails.Tables[0].Rows[0]["PROJECT_ID"].ToString(), out iProjectId);
                sTransactionCategory = dsGetDetails.Tables[0].Rows[0]["TRANS_TYPE_CODE"].ToString();

                //For the project managed documents, need to validate the LCS from transmittal type table also
                if (sLCSCode.Length > 0)
                {
                    // With a project, the revision series comes first from the project-level
                    // lookup. The LCS-level value below is used only if this leaves iRevSeriesId
                    // at 0 or less.
                    if (iProjectId > 0)
                    {
                        olsParams = new List<string>();
                        olsParams.Add(sLCSCode);
                        olsParams.Add(iProjectId.ToString());
                        sSQLToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PREFERENCE, 95, olsParams), "REV_SERIES_ID");
                        dsGetDocDetails = new DataSet();
                        dsGetDocDetails = oDBManager.GetData(sSQLToExecute);
                        if (dsGetDocDetails != null && dsGetDocDetails.Tables.Count > 0 && dsGetDocDetails.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesId);
                        }
                    }

                    //Now, get the details of the LCS in transmittal creation
                    olsParams = new List<string>();
                    olsParams.Add(sLCSCode);
                    sSQLToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJMGMT, 80, olsParams), "REV_SERIES_ID,STATUS_TYPE");
                    dsGetDocDetails = new DataSet();
                    dsGetDocDetails = oDBManager.GetData(sSQLToExecute);
                    // An LCS code that the project-management lookup cannot find is a hard stop,
                    // even though the project lookup above may have succeeded.
                    if (dsGetDocDetails == null || dsGetDocDetails.Tables.Count < 1 || dsGetDocDetails.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 90), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                        return iRetVal;
                    }
                    if (iRevSeriesId <= 0)
                    {
                        int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesId);
                    }
                    // STATUS_TYPE is the LCS status that the per-document check compares with each
                    // document's DOC_STATUS.
                    int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["STATUS_TYPE"].ToString(), out iStatus);

                    //Get the LCS Managed configaration
                    iManagedLCSWorkflow = (int)(oDBManager.GetFieldValue<int>("CONFIG_DOC", "ALLOW_STATUS_INDPNDNT_LCS", ref iPassValue, null));
                    //If not able to get the preference details
                    if (iManagedLCSWorkflow == (int)CEnumerator.ReturnCode.GS_ERR)
                    {
                        // Reached when GetFieldValue's return equals GS_ERR. The configuration
                        // value itself arrives through iPassValue by ref, and only that value is
                        // used afterwards.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 97), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                        return iRetVal;
                    }
                    //If not uer managed LCS, a document can belongs one of the LCS only.
                    if (iPassValue == 0)
                    {
                        // Only this configuration value of 0 enables the status comparison inside
                        // the document loop.
                        blnAllowDocInLCS = true;
                    }
                }

                // Only the message label changes for ADDDOCS; the checks themselves are the same
                // for every operation.
                if (eTransnittalOperation == CEnumerator.Transmittal.Operations.ADDDOCS)
                {
                    sProcessType = "Failed to update";
                }

                //Validate whether the document needs to be exist in the same LCS as specified in the transmittal creation
                if (iProjectId > 0)
                {
                    // The project-scoped rule lookup passes both the transaction type code and the
                    // project id. The else branch uses a different query keyed on the type code
                    // alone.
                    olsParams = new List<string>();
                    olsParams.Add(sTransactionCategory);
                    olsParams.Add(iProjectId.ToString());
                    sSQLToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRNSMTL, 17, olsParams), "ALLOW_DOC_WITH_TRANS_LCS,ALLOW_DOC_WITH_SAME_LCS");
                    dsGetDocDetails = new DataSet();
                    dsGetDocDetails = oDBManager.GetData(sSQLToExecute);
                    if (dsGetDocDetails == null || dsGetDocDetails.Tables.Count < 1 || dsGetDocDetails.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 90), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                        return iRetVal;
                    }
                    // A blank or non-numeric flag parses to 0, which disables the corresponding
                    // rule.
                    int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["ALLOW_DOC_WITH_TRANS_LCS"].ToString(), out iAllowDocWithTransLCS);
                    int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["ALLOW_DOC_WITH_SAME_LCS"].ToString(), out iAllowDocWithSameLCS);
                }
                else
                {
                    // Transmittals without a project read the two LCS rules from the
                    // creation-module query instead.
                    olsParams = new List<string>();
                    olsParams.Add(sTransactionCategory);
                    sSQLToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CREATETRANS, 17, olsParams), "ALLOW_DOC_WITH_TRANS_LCS,ALLOW_DOC_WITH_SAME_LCS");
                    dsGetDocDetails = new DataSet();
                    dsGetDocDetails = oDBManager.GetData(sSQLToExecute);
                    if (dsGetDocDetails == null || dsGetDocDetails.Tables.Count < 1 || dsGetDocDetails.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 90), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                        return iRetVal;
                    }
                    int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["ALLOW_DOC_WITH_TRANS_LCS"].ToString(), out iAllowDocWithTransLCS);
                    int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["ALLOW_DOC_WITH_SAME_LCS"].ToString(), out iAllowDocWithSameLCS);
                }

                //Get the list of Document Number
                olsParams = new List<string>();
                // Fetches the documents already attached to the transmittal, so the LCS rules are
                // judged on the final set and not only on the new rows.
                olsParams.Add(iTransId.ToString());
                sSQLToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRNSMTL, 29, olsParams), "IDOC_ID");
                dsCount = new DataSet();
                dsCount = oDBManager.GetData(sSQLToExecute);
                if ((dsCount != null) && (dsCount.Tables.Count > 0) && (dsCount.Tables[0].Rows.Count > 0))
                {
                    dtGetDetails = new DataTable();
                    // The input table is projected down to just IDOC_ID so the merge adds only
                    // that column's values to the fetched rows.
                    dtGetDetails = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].DefaultView.ToTable(false, "IDOC_ID");
                    dsCount.Tables[0].Merge(dtGetDetails);
                    // Distinct removes ids that are both attached and resubmitted. For example,
                    // attached 5,7 and input 7,9 give the list "5,7,9".
                    var tempRowsIntRevNo = dsCount.Tables[0].AsEnumerable()
                                                            .Select(row => row.Field<int?>("IDOC_ID"))
                                                            .Distinct();
                    sDocumentNos = string.Join(",", tempRowsIntRevNo.ToArray());
                }
                else
                {
                    // With nothing attached yet, the list is built from the input rows alone.
                    var tempRowsIntRevNo = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].AsEnumerable()
                                                            .Select(row => row.Field<int?>("IDOC_ID"))
                                                            .Distinct();
                    sDocumentNos = string.Join(",", tempRowsIntRevNo.ToArray());
                }
                olsParams = new List<string>();
                olsParams.Add(sDocumentNos);
                // The comma-separated ids are passed as the single query parameter; the result
                // supplies DOC_NO, IDOC_ID and LCS_CODE for the LCS checks.
                sSQLToExecute = CSQLManager.GetSQL(CEnumerator.Modules.PROJMGMT, 254, olsParams);
                dsGetTransDocDetails = new DataSet();
                dsGetTransDocDetails = oDBManager.GetData(sSQLToExecute);
                // If none of the ids resolve to documents, the method stops here, before any
                // per-document process rows exist.
                if (dsGetTransDocDetails == null || dsGetTransDocDetails.Tables.Count < 1 || dsGetTransDocDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 19), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                    return iRetVal;
                }

                // When this rule is on, every document in the combined set must share the
                // transmittal's LCS. If the transmittal has no LCS, documents must have none.
                if (iAllowDocWithTransLCS == 1)
                {
                    if (sLCSCode.Length > 0)
                    {
                        // The filter is built by string concatenation. For LCS "IFC" it reads
                        // LCS_CODE <>'IFC' OR LCS_CODE IS NULL, so documents with no LCS also
                        // count as mismatches.
                        drDocDetails = dsGetTransDocDetails.Tables[0].Select("LCS_CODE <>'" + sLCSCode + "' OR LCS_CODE IS NULL");
                        if (drDocDetails != null && drDocDetails.Length > 0)
                        {
                            for (int iIndex = 0; iIndex < drDocDetails.Length; iIndex++)
                            {
                                sDocNo = drDocDetails[iIndex]["DOC_NO"].ToString();
                                int.TryParse(drDocDetails[iIndex]["IDOC_ID"].ToString(), out iSpecificDocId);

                                //Addd in process detail to inform the user about same issue and the message need to be same in Attach other trans
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 111), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                // FillProcessDetails takes the text of the last message, so the
                                // message must be added just before each call; the same pattern is
                                // used after every check below.
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iSpecificDocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                                blnInsert = false;
                            }
                        }
                    }
                    else
                    {
                        // With no LCS on the transmittal, any document that carries an LCS breaks
                        // the rule.
                        drDocDetails = dsGetTransDocDetails.Tables[0].Select("LCS_CODE IS NOT NULL");
                        if (drDocDetails != null && drDocDetails.Length > 0)
                        {
                            for (int iIndex = 0; iIndex < drDocDetails.Length; iIndex++)
                            {
                                sDocNo = drDocDetails[iIndex]["DOC_NO"].ToString();
                                int.TryParse(drDocDetails[iIndex]["IDOC_ID"].ToString(), out iSpecificDocId);

                                //Addd in process detail to inform the user about same issue and the message need to be same in Attach other trans
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 111), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iSpecificDocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                                blnInsert = false;
                            }
                        }
                    }
                }

                // When this rule is on, all documents in the combined set must share one LCS
                // value. For example, codes "A","A","B" give two distinct rows and fail.
                if (iAllowDocWithSameLCS == 1)
                {
                    DataTable dtDocSplit = new DataTable();
                    if (dsGetTransDocDetails.Tables[0].DefaultView.ToTable(true, "LCS_CODE").Rows.Count > 1)
                    {
                        // Unlike the other checks, this adds no process-details row. A failure
                        // caused only by this rule returns GS_ERR without a PROCESS_DETAILS table.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 112), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                        blnInsert = false;
                    }
                }

                //Now loop through each documents
                for (int iIndex = 0; iIndex < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; iIndex++)
                {
                    // A blank or non-numeric value in any of these four input columns parses to 0.
                    // A series id of 0 is then treated as no series supplied by the revision
                    // checks below.
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["IDOC_ID"].ToString(), out iIdocId);
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["USER_REV_SERIES_ID"].ToString(), out iUserRevSeriesId);
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["USER_REV_NO_STATUS"].ToString(), out iUserRevStatus);
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["IS_OLD_REVISION"].ToString(), out iIsOldRevision);

                    olsParams = new List<string>();
                    olsParams.Add(iIdocId.ToString());
                    // Each document is looked up again to get its current status, order, number
                    // and revision values.
                    sSQLToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJMGMT, 1, olsParams), "DOC_STATUS,ORDER_ID,DOC_NO,IS_CHECKEDOUT,VERSION_NO,REV_NO_VALUE,USER_REV_NO_VALUE");
                    dsGetDocDetails = new DataSet();
                    dsGetDocDetails = oDBManager.GetData(sSQLToExecute);
                    // An id that no longer resolves is recorded with an empty document number, so
                    // the row does not reuse the previous document's number.
                    if (dsGetDocDetails == null || dsGetDocDetails.Tables.Count < 1 || dsGetDocDetails.Tables[0].Rows.Count < 1)
                    {
                        blnInsert = false;
                        sDocNo = string.Empty;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 19), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                        oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                        sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                    }
                    else
                    {
                        //Get the document details
                        sDocNo = dsGetDocDetails.Tables[0].Rows[0]["DOC_NO"].ToString();
                        int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                        sExternalRevNo = dsGetDocDetails.Tables[0].Rows[0]["USER_REV_NO_VALUE"] != DBNull.Value && dsGetDocDetails.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 ? dsGetDocDetails.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString() : dsGetDocDetails.Tables[0].Rows[0]["REV_NO_VALUE"].ToString();
                        int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                        // A deleted document skips the category checks that follow in this else-if
                        // chain, but still goes through the LCS, revision, date and access checks.
                        if (iDocStatus == (int)CEnumerator.Document.DocStatus.DELETED)
                        {
                            blnInsert = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 98), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                            oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                            sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                        }
                        else if (iTransactionCatgory == (int)CEnumerator.Transmittal.Category.CONTRACTOR || iTransactionCatgory == (int)CEnumerator.Transmittal.Category.DISTRIBUTION)
                        {
                            //Transmittal category is Distribution or Transmittal to contractor then don't allow documents that are already part of another transmittal
                            int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                            // With a project, a contractor or distribution document must have
                            // ORDER_ID equal to the transmittal's project id; without a project
                            // this check is skipped.
                            if (iProjectId > 0)
                            {
                                if (iOrderId != iProjectId)
                                {
                                    blnInsert = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 26), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                    oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                    sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                                }
                            }
                            int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                            // Warehoused documents are refused for contractor and distribution
                            // transmittals.
                            if (iDocStatus == (int)CEnumerator.Document.DocStatus.WAREHOUSED)
                            {
                                blnInsert = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 27), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                            }
                        }

                        // The status comparison applies only when the transmittal carries an LCS.
                        if (sLCSCode.Length > 0)
                        {
                            //If managed lcs and transmittal catogry is distribution or transmittal to contractor, 
                            //then ignore document status from LCS entry difined in preference else consider the configuration
                            int.TryParse(dsGetDocDetails.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                            // Runs only for category 1 with the configuration value 0. LCS status
                            // 0 requires document status 0, and LCS status 1 or 3 requires
                            // document status 1 or 3. Any other LCS status imposes nothing, and
                            // both mismatches use message 32.
                            if (blnAllowDocInLCS && iTransactionCatgory == 1)
                            {
                                if (iStatus == 0 && iDocStatus != 0)
                                {
                                    blnInsert = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 32), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                    oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                    sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                                }
                                if (iStatus == 1 || iStatus == 3)
                                {
                                    if (iDocStatus != 1 && iDocStatus != 3)
                                    {
                                        blnInsert = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 32), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                        oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                        sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                                    }
                                }
                            }
                        }

                        //Check whether the project contains the given Revision Series Id or not
                        //If zero, no need to validate revision
                        //If -1, its not specified in input hence no need to validate this
                        if (iUserRevSeriesId > 0 && iUserRevStatus != 1)
                        {
                            // A fresh parameter set is built for each row-count query. Here it
                            // holds only the series id, so the test is whether that series has any
                            // detail rows.
                            dsGetDocDetails = new DataSet();
                            CSQLManager.MakeParm(ref dsGetDocDetails, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.NUMBER, iUserRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.E);
                            if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", dsGetDocDetails) < 1)
                            {
                                blnInsert = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 320), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                            }
                        }

                        //Check internal revision mindatory for except distribution and contractor
                        iIternalRevNo = -1;
                        // The index is reset to -1 for each document and stays -1 when the column
                        // is blank. This separates not supplied from an explicit index of 0 in the
                        // checks below.
                        if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["USER_REV_NO_INDEX"].ToString().Length > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["USER_REV_NO_INDEX"].ToString(), out iIternalRevNo);
                        }
                        // The external revision value checked from here on comes from the input
                        // row, not from the database.
                        sExternalRevNo = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["USER_REV_NO_VALUE"].ToString();

                        //Check only if user is providing revision
                        if (iUserRevSeriesId > 0 && iIternalRevNo >= 0 && sExternalRevNo.Length > 0 && iUserRevStatus != 1)
                        {
                            // The series id, internal index and external value must all match one
                            // detail row of that series.
                            dsGetDocDetails = new DataSet();
                            CSQLManager.MakeParm(ref dsGetDocDetails, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.NUMBER, iUserRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.E);
                            CSQLManager.MakeParm(ref dsGetDocDetails, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, iIternalRevNo.ToString(), CEnumerator.DBManager.DBOperators.E);
                            CSQLManager.MakeParm(ref dsGetDocDetails, "EXTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.STRING, sExternalRevNo, CEnumerator.DBManager.DBOperators.E);
                            if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", dsGetDocDetails) < 1)
                            {
                                blnInsert = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 123), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                            }
                        }

                        // An index without a series fails here. Together with one of the two
                        // checks below, it gives two rows per document. For example, series 0,
                        // index 2 and value "B" produce messages 320 and 123.
                        if (iUserRevSeriesId == 0 && iIternalRevNo >= 0 && iUserRevStatus != 1)
                        {
                            blnInsert = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 320), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                            oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                            sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                        }

                        // Series 0 with both an index and an external value also gets message 123,
                        // on top of the 320 above.
                        if (iUserRevSeriesId == 0 && iIternalRevNo >= 0 && sExternalRevNo.Length > 0 && iUserRevStatus != 1)
                        {
                            blnInsert = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 123), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                            oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                            sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                        }

                        // An external value within a known series must come with an internal
                        // index.
                        if (sExternalRevNo.Length > 0 && iUserRevSeriesId > 0 && iIternalRevNo == -1 && iUserRevStatus != 1)
                        {
                            blnInsert = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 320), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                            oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                            sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                        }

                        // Series 0 with an index but no external value gets message 120, on top of
                        // the 320 above.
                        if (iUserRevSeriesId == 0 && iIternalRevNo >= 0 && sExternalRevNo.Length == 0 && iUserRevStatus != 1)
                        {
                            blnInsert = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 120), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                            oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                            sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                        }

                        // Only category 1 transmittals accept an expected receipt date; any
                        // non-blank value fails for other categories.
                        if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["EXPECTED_RCPT_DATE"].ToString().Length > 0 && iTransactionCatgory != 1)
                        {
                            blnInsert = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 46), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                            oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                            sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                        }

                        //Check whether user has permission to work in this folder or not
                        if (oDocument == null)
                        {
                            // Created once on first use and reused for the remaining documents.
                            oDocument = new CDocument(ref moBaton);
                        }
                        // Access is checked against the current login name. A refusal is recorded
                        // like the other failures and does not stop the loop.
                        if (!oDocument.IsDocumentAccessibleToExternalUsers(iIdocId, moBaton.msLoginName, -1, -1, CEnumerator.Document.DocumentType.DOC))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 362), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                            blnInsert = false;
                            oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                            sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                        }

                        //On revision, no need to validated the old revision documents 
                        if (iTransactionCatgory == 1 && iIsOldRevision == 1)
                        {
                            // Category 1 documents flagged as old revisions must state both
                            // INT_REV_NO and VERSION_NO. If either is blank, it parses to 0 on the
                            // next lines and the lookups still run with that 0.
                            if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["INT_REV_NO"].ToString().Trim().Length == 0)
                            {
                                blnInsert = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 85), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                            }
                            if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["VERSION_NO"].ToString().Trim().Length == 0)
                            {
                                blnInsert = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 86), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                            }
                            int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["INT_REV_NO"].ToString(), out iIntRevNo);
                            int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["VERSION_NO"].ToString(), out iVersionNo);

                            dsGetDocDetails = new DataSet();
                            CSQLManager.MakeParm(ref dsGetDocDetails, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMBER, iIdocId.ToString(), CEnumerator.DBManager.DBOperators.E);
                            CSQLManager.MakeParm(ref dsGetDocDetails, "INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, iIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.E);
                            CSQLManager.MakeParm(ref dsGetDocDetails, "VERSION_NO", CEnumerator.DBManager.DataTypes.NUMBER, iVersionNo.ToString(), CEnumerator.DBManager.DBOperators.E);
                            CSQLManager.MakeParm(ref dsGetDocDetails, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.E);
                            // A DOC_INFO row that already matches this id, internal revision,
                            // version and user revision value is rejected. Continue then moves to
                            // the next document, skipping the revision lookup below.
                            if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", dsGetDocDetails) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 87), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                                blnInsert = false;
                                continue;
                            }

                            olsParams = new List<string>();
                            olsParams.Add(iIdocId.ToString());
                            olsParams.Add(iIntRevNo.ToString());
                            // Single quotes are doubled because this value is placed into the SQL
                            // text. For example, A'1 becomes A''1.
                            olsParams.Add(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iIndex]["USER_REV_NO_VALUE"].ToString().Replace("'", "''"));
                            olsParams.Add(iVersionNo.ToString());
                            sSQLToExecute = CSQLManager.GetSQL(CEnumerator.Modules.TRNSMTL, 73, olsParams);
                            dsGetDocDetails = new DataSet();
                            dsGetDocDetails = oDBManager.GetData(sSQLToExecute);
                            // A query that returns no table at all is recorded with a different
                            // message from one that returns an empty table.
                            if (dsGetDocDetails == null || dsGetDocDetails.Tables.Count < 1)
                            {
                                blnInsert = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJMGMT, 258), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                                continue;
                            }
                            // An empty result means the requested old revision could not be found
                            // for this document.
                            if (dsGetDocDetails.Tables[0].Rows.Count < 1)
                            {
                                blnInsert = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 88), "", -1, -1, "", (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
                                oCommonFn.FillProcessDetails(dtProcessDetails, iProcessId, sProcessType, CEnumerator.Objects.DOCUMENT, iIdocId,
                                                                sDocNo, CEnumerator.ReturnCode.GS_ERR, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.INFORMATION);
                            }
                        }
                    }
                }
                // Success requires that no check at set level or per document cleared the flag.
                if (blnInsert)
                {
                    iRetVal = CEnumerator.ReturnCode.GS_OK;
                }
                else
                {
                    // Process rows are handed back only on failure. A failure caused only by the
                    // single-LCS rule adds no rows, so no table is attached.
                    if (dtProcessDetails != null && dtProcessDetails.Rows.Count > 0)
                    {
                        // Merging keeps any rows the caller already placed in PROCESS_DETAILS
                        // instead of replacing them.
                        if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                        {
                            oDsInput.Tables["PROCESS_DETAILS"].Merge(dtProcessDetails);
                        }
                        else
                        {
                            // The table must carry this name to be found by the Contains check on
                            // a later call with the same DataSet.
                            dtProcessDetails.TableName = ("PROCESS_DETAILS");
                            oDsInput.Tables.Add(dtProcessDetails);
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                // Any exception, including a missing input column, is reported as a message only.
                // iRetVal stays GS_ERR and no process details are attached.
                olsErrorDetails = new List<string>();
                olsErrorDetails.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRNSMTL, 1, olsErrorDetails), "", -1, -1, "",
                               (int)CEnumerator.MessageType.INFORMATION, null, CEnumerator.MessageType.INFORMATION);
            }
            finally
            {
                // Runs on every exit path, including the early returns.
                oDiagnostics.WrenchDiagnosis((int)CEnumerator.DiagnosisTrigger.DBGNGOUT);
                oDiagnostics = null;
                oDBManager = null;
                oCommonFn = null;
                dsCount = null;
                dsGetDetails = null;
                dsGetTransDocDetails = null;
                dtProcessDetails = null;
                olsErrorDetails = null;
                olsParams = null;
                oDocument = null;
            }
            return iRetVal;
        }
    }
}
