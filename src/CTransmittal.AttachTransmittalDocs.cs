/*
 * Attaches documents to a transmittal and resolves a transmittal's documents in the database.
 * AttachTransmittalDocs checks the input DataSet and reads the transmittal's category, reference
 * number and next serial number. It then walks each INPUT_TRANS_DOC_DETAILS row: it looks up the
 * document's previous transmittal and queue state, reads the current or requested old revision,
 * and builds a TRANS_DOC_DET statement plus an optional queue status update. For current revisions
 * it also updates the document at once and queues a release flag update. The queued statements run
 * after the loop in two batches, the second only when the first succeeds, while
 * ResolveTransDocuments runs a single statement keyed by transmittal id.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Wrench_DataContract.Utilities;
    using Wrench_Utilities;
    using Wrench_Shared;
    using Wrench_SQLBank;
    using Wrench_MessageBank;

    /// <summary>
    /// Provides all biz logic operations related to Transmittal
    /// </summary>
    public partial class CTransmittal
    {
        #region Public Methods
        /// <summary>
        /// Method to attach documents to transmittal
        /// </summary>
        /// <param name="oDsInput">Dataset containining attach trans document info</param>
        /// <returns>
        /// 0 - if failure occurred
        /// 1 - success
        /// </returns>
        public CEnumerator.ReturnCode AttachTransmittalDocs(DataSet oDsInput)
        {
            // Diagnostics are opened here and closed in the finally block, so the exit trace is
            // written on every return path, including the early returns inside the try.
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDB = null;
            CTools oTool = null;
            CDocument oDoc = null;

            // The result starts as eFailure and is raised only at the end, after the batched
            // statements succeed; every early return therefore reports failure.
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.eFailure;
            
            DataSet oDs = null, oDsOld = null, oDsPreviousInfo = null, oDsProcess = new DataSet(), oDsParams = null;

            DataRow dr;

            List<string> inputParameters = null;
            List<string> sqlStatements = null;
            List<SQL> getSQLs = null;
            List<SQL> executeSQLs = null;
            // These per-document values are declared outside the loop. The revision and approval
            // strings are cleared at the top of each pass, so a value from one document is not
            // carried into the next.
            string sClientApprovalStatusCode = string.Empty, sPrevIntRevNo = string.Empty, sSetValue = string.Empty, sMessage = string.Empty,
                sDesc = string.Empty, sDocNo = string.Empty, sRtrnValue = string.Empty,sPrevUserRevNo= string.Empty,
                sFields = string.Empty, sTransReferenceNo = string.Empty;
            // iAssigneeId defaults to 2 and is remapped from the transmittal category below. The
            // revision and status integers start at -1 so that "not found" can be told apart from
            // a real 0.
            int iSlNo = 0, iAssigneeId = 2, iTransCategory = 0, iTransId = 0, iQueueId = 0, iIDocId = 0, iIsOldRevision = 0, iIntRevNo = -1, iVersionNo = -1, iIntPrevRevNo = -1, iDocStatus = -1;
            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eEntry);
                // Only the table count and INPUT_MAIN are checked here. The loop below reads
                // INPUT_TRANS_DOC_DETAILS by name, and that table is left to
                // ValidateAttachTransmittalDocs.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.eTransmittal, (int)CEnumerator.MessageCode.eOutOfContextMsg), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.eCustom);
                    return oRetCode;
                }

                //Do the input validations
                if (ValidateAttachTransmittalDocs(oDsInput) == CEnumerator.ReturnCode.eFailure)
                {
                    return oRetCode;
                }

                //Get transmittal id
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out iTransId);

                //Get transmittal information                
                inputParameters = new List<string>();
                inputParameters.Add(iTransId.ToString());
                getSQLs = new List<SQL>();
                // FilterFields narrows the entry query to the listed columns. Both queries go to
                // GetData in one list, and their results come back as Tables[0] (transmittal
                // details) and Tables[1] (next SL_NO) in that order.
                getSQLs.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.eTransmittal, (int)CEnumerator.TransmittalQueries.entryExistenceNDetailsQuery), "TRANS_CATEGORY,LCS_CODE,CREATED_ON_SYS,TRANS_REF_NO,TRANSMIT_OLD_REVISION"), Parameter = inputParameters });
                //Get next slno
                inputParameters = new List<string>();
                inputParameters.Add(iTransId.ToString());
                getSQLs.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.eTransmittal, (int)CEnumerator.TransmittalQueries.getNextSLNOQuery), "SL_NO"), Parameter = inputParameters });

                oDs = new DataSet();
                oDB = new CDBManager(ref moBaton);
                oDs = oDB.GetData(getSQLs);
                // A missing transmittal row means the id matched nothing, which is reported as
                // eEntryNotExists. Only the first table's row count is tested.
                if (oDs == null || oDs.Tables.Count < 2 || oDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.eTransmittal, (int)CEnumerator.MessageCode.eEntryNotExists), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.eCustom);
                    return oRetCode;
                }

                int.TryParse(oDs.Tables[0].Rows[0]["TRANS_CATEGORY"].ToString(), out iTransCategory);                
                oDs.Tables[0].Rows[0]["LCS_CODE"].ToString();
                // The reference number is kept only for the log message written for each attached
                // document.
                sTransReferenceNo = oDs.Tables[0].Rows[0]["TRANS_REF_NO"].ToString();
                // iSlNo is the first serial number given to a new TRANS_DOC_DET row, and it is
                // raised by one for each document that is actually queued.
                int.TryParse(oDs.Tables[1].Rows[0]["SL_NO"].ToString(), out iSlNo);
                
                // Category decides which assignee is used to look up the previous queue entry:
                // category 2 gives 1, category 3 gives 0, and any other category keeps the default
                // 2. For example, a category 3 transmittal searches the queue with assignee 0.
                if (iTransCategory == 2)
                {
                    iAssigneeId = 1;
                }
                if (iTransCategory == 3)
                {
                    iAssigneeId = 0;
                }

                oTool = new CTools(ref moBaton);
                sqlStatements = new List<string>();
                executeSQLs = new List<SQL>();
                // One CDBManager is shared by all reads in the loop and by the final ExecuteSQL
                // calls, while CDocument is recreated for each document further down.
                oDoc = new CDocument(ref moBaton);

                // Each input row is handled on its own. With zero rows nothing is queued,
                // sqlStatements stays empty and the method returns eFailure.
                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; i++)
                {
                    sPrevIntRevNo = string.Empty;
                    sPrevUserRevNo = string.Empty;
                    sClientApprovalStatusCode = string.Empty;

                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["IDOC_ID"].ToString(), out iIDocId);
                    // IS_OLD_REVISION equal to 1 selects the old-revision path throughout the
                    // loop; any other value, including a non-numeric one parsed as 0, is treated
                    // as the current revision.
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["IS_OLD_REVISION"].ToString(), out iIsOldRevision);

                    //Get Previous RevisionNo and ClientApprovalStatusCode               
                    inputParameters = new List<string>();
                    inputParameters.Add(iIDocId.ToString());
                    List<SQL> transSearchSQL = new List<SQL>();
                    // The first query checks for an earlier TRANS_DOC_DET entry for this document,
                    // and the second fetches the pending queue entry for the document and
                    // assignee.
                    transSearchSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.eTransmittal, (int)CEnumerator.TransmittalQueries.isDocAlreadyExistsTRNSMDocDetQuery), Parameter = inputParameters });
                    inputParameters = new List<string>();
                    inputParameters.Add(iIDocId.ToString());
                    inputParameters.Add(iAssigneeId.ToString());
                    transSearchSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.eTransmittal, (int)CEnumerator.TransmittalQueries.getPreviousTransQueueInfoQuery), Parameter = inputParameters });
                    oDsPreviousInfo = new DataSet();
                    oDsPreviousInfo = oDB.GetData(transSearchSQL);
                    // The two result tables are renamed only so they can be read by name below. If
                    // GetData does not return exactly two tables, the previous revision values
                    // stay empty and iQueueId keeps the 0 set at the end of the last pass.
                    if (oDsPreviousInfo != null && oDsPreviousInfo.Tables.Count == 2)
                    {
                        oDsPreviousInfo.Tables[0].TableName = "PREVIOUS_TRANS_INFO";
                        oDsPreviousInfo.Tables[1].TableName = "TRANS_QUEUE_INFO";
                        if (oDsPreviousInfo.Tables["PREVIOUS_TRANS_INFO"].Rows.Count > 0)
                        {
                            // When the document was transmitted before, the earlier internal and
                            // user revision values and client approval code are copied into the
                            // new row's PREV_* columns.
                            sPrevIntRevNo = oDsPreviousInfo.Tables["PREVIOUS_TRANS_INFO"].Rows[0]["REV_NO_VALUE"].ToString();
                            sPrevUserRevNo = oDsPreviousInfo.Tables["PREVIOUS_TRANS_INFO"].Rows[0]["USER_REV_NO_VALUE"].ToString();
                            sClientApprovalStatusCode = oDsPreviousInfo.Tables["PREVIOUS_TRANS_INFO"].Rows[0]["PREV_CLIENT_APPROVAL_STATUS_CODE"].ToString();
                        }
                        if (oDsPreviousInfo.Tables["TRANS_QUEUE_INFO"].Rows.Count > 0)
                        {
                            // QUEUE_ID is set only when a queue row exists. Otherwise iQueueId
                            // stays 0, and no queue status update is queued for this document.
                            int.TryParse(oDsPreviousInfo.Tables["TRANS_QUEUE_INFO"].Rows[0]["QUEUE_ID"].ToString(), out iQueueId);
                        }
                    }
                    if (oDB == null)
                    {
                        oDB = new CDBManager(ref moBaton);
                    }

                    //Get Current Revision details
                    inputParameters = new List<string>();
                    List<string> newtInputParameters = new List<string>();
                    List<SQL> documentSearchSQL = new List<SQL>();
                    // The old-revision path looks up the exact INT_REV_NO given in the input,
                    // while the other path passes only IDOC_ID to intRevQuery. Both fetch the same
                    // five columns.
                    if (iIsOldRevision == 1)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_REV_NO"].ToString(), out iIntRevNo);
                        inputParameters.Add(iIDocId.ToString());
                        inputParameters.Add(iIntRevNo.ToString());
                        sFields = "INT_REV_NO,DOC_STATUS,DOC_NO,VERSION_NO,DOC_DESCRIPTION";
                        documentSearchSQL.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.eDocument, (int)CEnumerator.DocumentQueries.intRevOldQuery), sFields), Parameter = inputParameters });
                    }
                    else
                    {
                        inputParameters.Add(iIDocId.ToString());
                        sFields = "INT_REV_NO,DOC_STATUS,DOC_NO,VERSION_NO,DOC_DESCRIPTION";
                        documentSearchSQL.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.eDocument, (int)CEnumerator.DocumentQueries.intRevQuery), sFields), Parameter = inputParameters });
                    }

                    oDsOld = oDB.GetData(documentSearchSQL);
                    // A document with no revision row is skipped with a message, and the loop
                    // moves on. iQueueId is cleared first so the next document cannot reuse it,
                    // and the skipped row does not consume a serial number.
                    if (oDsOld == null || oDsOld.Tables.Count < 1 || oDsOld.Tables[0].Rows.Count < 1)
                    {                        
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.eTransmittal, (int)CEnumerator.MessageCode.eNoDocumentsAttachedError), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.eCustom);                        
                        iQueueId = 0;
                        continue;
                    }

                    int.TryParse(oDsOld.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                    int.TryParse(oDsOld.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                    // For an old revision, VERSION_NO comes from the input row; for the current
                    // revision it comes from the document record just read.
                    if (iIsOldRevision == 1)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["VERSION_NO"].ToString(), out iVersionNo);
                    }
                    else
                    {
                        int.TryParse(oDsOld.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                    }
                    sDocNo = oDsOld.Tables[0].Rows[0]["DOC_NO"].ToString();
                    sDesc = oDsOld.Tables[0].Rows[0]["DOC_DESCRIPTION"].ToString();

                    // iIntPrevRevNo is reset to -1 for each document and receives
                    // USER_REV_NO_INDEX only when that field is non-empty. A non-empty,
                    // non-numeric index makes TryParse store 0.
                    iIntPrevRevNo = -1;
                    int iUserRevSeriesId = 0;
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_SERIES_ID"].ToString(), out iUserRevSeriesId);
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString(), out iIntPrevRevNo);
                    }

                    //Fix to set USER_REV_NO_VALUE for the Supplier"s external doc with correct value. External Doc's USER_REV_NO_VALUE were set to empty for all the rows in document table
                    if ((oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"].ToString().Length == 0) && iUserRevSeriesId > 0 && iIntPrevRevNo >= 0)
                    {
                        oDsParams = new DataSet();
                        CSQLManager.MakeParm(ref oDsParams, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.eNumeric, iIntPrevRevNo.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                        CSQLManager.MakeParm(ref oDsParams, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.eNumeric, iUserRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                        if (oDB.GetFieldValue("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", ref sRtrnValue, oDsParams) == CEnumerator.ReturnCode.eSuccess)
                        {
                            if (sRtrnValue.Length > 0)
                            {
                                // The looked-up label is written back into the caller's input row.
                                // Later checks on USER_REV_NO_VALUE then see it, which lets
                                // USER_REV_SERIES_ID and USER_REV_NO_STATUS be included.
                                oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"] = sRtrnValue.ToString();
                            }
                        }
                    }

                    //Insert trans_doc_det
                    oDsParams = new DataSet();
                    // Each MakeParm call adds one column and value to oDsParams, and the
                    // TRANS_DOC_DET statement is later built from that set. Optional columns are
                    // added only when the input field is non-empty.
                    CSQLManager.MakeParm(ref oDsParams, "TRANS_ID", CEnumerator.DBManager.DataTypes.eNumeric, iTransId.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.eNumeric, iIDocId.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "INT_REV_NO", CEnumerator.DBManager.DataTypes.eNumeric, iIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "DOC_STATUS", CEnumerator.DBManager.DataTypes.eNumeric, iDocStatus.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "COPIES", CEnumerator.DBManager.DataTypes.eNumeric, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["COPIES"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "REMARKS", CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "ROUTE_ON_RELEASE", CEnumerator.DBManager.DataTypes.eNumeric, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["ROUTE_ON_RELEASE"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "PRINT_SIZE", CEnumerator.DBManager.DataTypes.eNumeric, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["PRINT_SIZE"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "SL_NO", CEnumerator.DBManager.DataTypes.eNumeric, iSlNo.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    // Both expected dates are passed as date parameters, and only when present, so
                    // an empty string is never sent as a date.
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RCPT_DATE"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsParams, "EXPECTED_RCPT_DATE", CEnumerator.DBManager.DataTypes.eDate, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RCPT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RECEIVE_BACK_DATE"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsParams, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.eDate, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RECEIVE_BACK_DATE"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    }
                    
                    CSQLManager.MakeParm(ref oDsParams, "QUEUE_ID", CEnumerator.DBManager.DataTypes.eNumeric, iQueueId.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.eString, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.eDate, oTool.GetDate(CEnumerator.TimeAccuracy.eTimeAccurate), CEnumerator.DBManager.DBOperators.eEqual);
                    // USER_REV_SERIES_ID is written only when both the user revision value and
                    // index are present. USER_REV_NO_INDEX and USER_REV_NO_VALUE themselves are
                    // always added, even when empty.
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"].ToString().Length > 0 && oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString().Length > 0)
                    {                        
                        CSQLManager.MakeParm(ref oDsParams, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.eNumeric, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    }                    
                    CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.eNumeric, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "PREV_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.eString, sPrevIntRevNo, CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "PREV_USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.eString, sPrevUserRevNo, CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref oDsParams, "PREV_CLIENT_APPROVAL_STATUS_CODE", CEnumerator.DBManager.DataTypes.eString, sClientApprovalStatusCode, CEnumerator.DBManager.DBOperators.eEqual);
                    // USER_REV_NO_STATUS needs all three user revision fields to be non-empty
                    // before it is written.
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"].ToString().Length > 0 && oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString().Length > 0 && oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_STATUS"].ToString().Length > 0)
                    {                        
                        CSQLManager.MakeParm(ref oDsParams, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.eNumeric, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_STATUS"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    }
                    //Implement CR-210805-585
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["OVERRIDEN_BY"].ToString().Length > 0)
                    {                        
                        CSQLManager.MakeParm(ref oDsParams, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["OVERRIDEN_BY"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    }
                    //End of Implement CR-210805-585
                    
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_APPR_STATUS_CODE"].ToString().Length > 0)
                    {                        
                        CSQLManager.MakeParm(ref oDsParams, "INT_APPR_STATUS_CODE", CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_APPR_STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    }
                    // Old-revision rows also carry the version, document number and description
                    // read for that revision, and these come from the revision lookup rather than
                    // the input (version excepted).
                    if (iIsOldRevision == 1)
                    {
                        CSQLManager.MakeParm(ref oDsParams, "VERSION_NO", CEnumerator.DBManager.DataTypes.eNumeric, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["VERSION_NO"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                        CSQLManager.MakeParm(ref oDsParams, "DOC_NO", CEnumerator.DBManager.DataTypes.eString, sDocNo, CEnumerator.DBManager.DBOperators.eEqual);
                        CSQLManager.MakeParm(ref oDsParams, "DOC_DESCRIPTION", CEnumerator.DBManager.DataTypes.eString, sDesc, CEnumerator.DBManager.DBOperators.eEqual);
                    }                    
                    CSQLManager.MakeParm(ref oDsParams, "IS_OLD_REVISION", CEnumerator.DBManager.DataTypes.eNumeric, iIsOldRevision.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    
                    // The statement is built now but only queued; nothing is written to
                    // TRANS_DOC_DET until ExecuteSQL runs after the loop.
                    sqlStatements.Add(CSQLManager.GetSQL("TRANS_DOC_DET", oDsParams));
                    
                    // When a pending queue entry was found, its routing status is set to
                    // eAttached. GetSetStatement builds the SET clause using the client time zone,
                    // and the update query takes that clause and the queue id as its two
                    // parameters.
                    if (iQueueId > 0)
                    {
                        oDsParams = new DataSet();
                        CSQLManager.MakeParm(ref oDsParams, "STATUS", CEnumerator.DBManager.DataTypes.eNumeric, ((int)CEnumerator.TransmittalDocumentRoutingStatus.eAttached).ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                        sSetValue = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
                        newtInputParameters = new List<string>();
                        newtInputParameters.Add(sSetValue);
                        newtInputParameters.Add(iQueueId.ToString());
                        sqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.eTransmittal, (int)CEnumerator.TransmittalQueries.transQueueStatusUpdationQuery, newtInputParameters));
                    }

                    // The serial number advances only for queued documents, and iQueueId is
                    // cleared so the next document starts without a queue id. For example, with a
                    // starting SL_NO of 5 and three inputs where the second is skipped, the rows
                    // get 5 and 6.
                    iSlNo++;
                    iQueueId = 0;
                    oDsPreviousInfo = null;
                    oDsParams = null;
                    oDoc = new CDocument(ref moBaton);
                    // Only current-revision documents are updated through UpdateDocument with the
                    // eECA process and flagged by updateIsReleasedQuery; old revisions are
                    // recorded in TRANS_DOC_DET only.
                    if (iIsOldRevision != 1)
                    {
                        oDsProcess = new DataSet();
                        oDsProcess = oDoc.GetSchemaUpdateDocument();
                        // The schema from GetSchemaUpdateDocument may lack SKIP_EDIT_SECURITY, so
                        // the column is added before the row is created.
                        if (!oDsProcess.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        {
                            oDsProcess.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        }
                        dr = oDsProcess.Tables["INPUT_MAIN"].NewRow();
                        dr["PROCESS_ID"] = (int)CEnumerator.DocumentProcessIDs.eECA;
                        dr["IDOC_ID"] = iIDocId;
                        if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RCPT_DATE"].ToString().Length > 0)
                        {
                            dr["EXPECTED_RCPT_DATE"] = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RCPT_DATE"].ToString();
                        }
                        oDsProcess.Tables["INPUT_MAIN"].Rows.Add(dr);
                        // AcceptChanges marks the new row Unchanged. The following assignment then
                        // makes it Modified, with SKIP_EDIT_SECURITY as its only changed value.
                        oDsProcess.AcceptChanges();
                        dr["SKIP_EDIT_SECURITY"] = 1;
                        // UpdateDocument runs at once for each document, before any queued
                        // statement is executed. A failure here returns eFailure, and the
                        // statements queued so far are never run.
                        if (oDoc.UpdateDocument(oDsProcess) != CEnumerator.ReturnCode.eSuccess)
                        {
                            return oRetCode;
                        }
                        inputParameters = new List<string>();
                        inputParameters.Add(iIDocId.ToString());
                        // The release flag updates are collected in a separate list, and they run
                        // only after the TRANS_DOC_DET batch has succeeded.
                        executeSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.eDocument, (int)CEnumerator.DocumentQueries.updateIsReleasedQuery), Parameter = inputParameters });
                    }                    
                    sMessage = "Document " + sDocNo + " is attached to transmittal " + sTransReferenceNo;
                    // The log entry is written inside the loop for each document handled, before
                    // the batched statements run.
                    oDoc.LogOperation(CEnumerator.Document.Operations.eTransmittal, iIDocId, -1, iIntRevNo, iVersionNo, sMessage);

                }
                // The result becomes eSuccess only when the TRANS_DOC_DET and queue batch succeeds
                // and, if any release updates were queued, that second batch succeeds too.
                if (sqlStatements.Count > 0)
                {
                    if (oDB.ExecuteSQL(sqlStatements) == CEnumerator.ReturnCode.eSuccess)
                    {
                        if (executeSQLs.Count > 0)
                        {                            
                            if (oDB.ExecuteSQL(executeSQLs) == CEnumerator.ReturnCode.eSuccess)
                            {
                                oRetCode = CEnumerator.ReturnCode.eSuccess;
                            }
                        }
                        else
                        {
                            oRetCode = CEnumerator.ReturnCode.eSuccess;
                        }
                    }
                }
            }
            catch (Exception ex)
            {                
                // Any exception in the try block is turned into an eException message with its
                // text, and the method then returns the current result, which is eFailure unless
                // the final batches already succeeded.
                inputParameters = new List<string>();
                inputParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.eTransmittal, (int)CEnumerator.MessageCode.eException, inputParameters), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.eCustom);
            }
            finally
            {
                // The exit trace is written before the references are released. Clearing the
                // locals has no effect on the returned code.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eExit);
                diagnostics = null;
                oDB = null;
                oTool = null;
                oDs = null;
                oDsOld = null;
                oDsPreviousInfo = null;
                oDsParams = null;
                inputParameters = null;
                sqlStatements = null;
                executeSQLs = null;
                getSQLs = null;
                oDoc = null;
            }
            return oRetCode;
        }

        /// <summary>
        /// Method to resolve trans docs
        /// </summary>
        /// <param name="iTransId">TransId of the transmittal</param>
        /// <returns></returns>
        /// 0 - if failure occurred
        /// 1 - success
        public CEnumerator.ReturnCode ResolveTransDocuments(int iTransId)
        {
            // Rejects ids below 1 and otherwise runs the resolve query once with the transmittal
            // id as its only parameter. Only an explicit eFailure from ExecuteSQL is treated as
            // failure, and any other return code leads to eSuccess.
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.eFailure;
            List<string> messageParameters = null;
            List<string> dbParameters = null;
            List<string> sqlStatements = null;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eEntry);

                if (iTransId < 1)
                {
                    //Out of context call
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.eTransmittal, (int)CEnumerator.MessageCode.eOutOfContextMsg), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.eCustom);
                    return oRetCode;
                }                

                // The CDBManager is local to the try block and is not cleared in finally, unlike
                // the lists.
                CDBManager oDB = new CDBManager(ref moBaton);
                sqlStatements = new List<string>();
                dbParameters = new List<string>();
                dbParameters.Add(iTransId.ToString());
                sqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.eTransmittal, (int)CEnumerator.TransmittalQueries.resolveTransDocumentsQuery, dbParameters));
                if (oDB.ExecuteSQL(sqlStatements) == CEnumerator.ReturnCode.eFailure)
                {
                    return oRetCode;
                }
                oRetCode = CEnumerator.ReturnCode.eSuccess;
            }
            catch (Exception ex)
            {                
                // Exceptions are reported as an eException message carrying the exception text,
                // and the method then returns eFailure.
                messageParameters = new List<string>();
                messageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.eTransmittal, (int)CEnumerator.MessageCode.eException, messageParameters), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.eCustom);
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eExit);
                diagnostics = null;
                messageParameters = null;
                sqlStatements = null;
                dbParameters = null;
            }
            return oRetCode;
        }
        #endregion
    }
}
