/*
 * Releases a transmittal inside one database transaction. It reads the header and its document
 * rows, then brings each document's lifecycle code and user revision in line with the transmittal.
 * It stamps expected receive-back or receipt dates on each document and records who released the
 * transmittal and when. It then handles the workflow runs tied to the transmittal: outward runs
 * issue their task or document and route it on, plan runs release the attached documents and
 * complete tasks, and inward releases with no runs reassign stage recipients. Most failure paths
 * return while eRetCode is still WRN_GENERAL_ERROR, and the finally block then rolls back. A
 * successful release commits inside the try, writes the gathered mail ids back into the caller's
 * INPUT_MAIN row, and may start an exchange request in the background.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Wrench_DataContract.Mail;
using Wrench_DataContract.ShortMessage;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WrenchXchange;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;



namespace PelvaNix
{
    public partial class CTransmittal
    {

        #region Release

        /// <summary>
        /// Returns WRN_SUCCESS, or WRN_SUCCESS_WITH_EVENT_ERROR when only the inward stage
        /// reassignment failed, or WRN_GENERAL_ERROR with a message added to moBaton.Messages.
        /// oDsInput must carry an INPUT_MAIN table with at least one row. The first row supplies
        /// TRANS_ID, PROCESS_ID, RELEASED_ON, ROUTE_REQUIRED and RELEASE_AGAIN, and may carry
        /// IS_LEGACY. RELEASED_ON, MAIL_IDS and BATCH_MAIL_IDS are written back into that same row,
        /// so the caller sees the release time and the mail ids after the call. Routing failures
        /// are recorded into the caller's PROCESS_DETAILS table.
        /// </summary>
        public CEnumerator.ReturnCode Release(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);     // error logging //
            CDBManager oDbMananger = null;  // make it null since we want to raise exception in case the DB connection fails             
            // eRetCode starts as the error code and only turns into a success code at the very end
            // of the try, so every early return and every exception counts as a failure in the
            // finally block. eDBRetCode records whether Begin succeeded. It is set back to
            // WRN_TRANSACTION_NOT_SUPPORTED before each commit or rollback, so the finally block
            // never ends the same transaction a second time.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.WRN_GENERAL_ERROR, eDBRetCode = CEnumerator.ReturnCode.WRN_TRANSACTION_NOT_SUPPORTED;
            int iSiteOperationId = 0;
            CTools oTools = null;
            CDocument oDoc = null;
            CWorkflow oWf = null;
            CWorkBreakdownStructure oWbs = null;
            CMail oMail = null;
            DataSet oDsFilterDocList = null, oDsWhere = null, oDsTransHdr = null, oDsSelect = null, oDsInputMain = null, oDsDocInfo = null,
                oDsRelease = null, oDsWfRuns = null, oDsReassign = null, oDsWfHdr = null, oDsAddDoc = null, oDsCompleteTask = null,
                oDsDocRelease = null, oDsDocCheck = null, oDsWBSTask = null, oDsSelectRevSeriesId = null;
            DataRow oDRDocRelease = null, oDRCompleteTask = null, oDRAddDoc = null, oDRNewRow = null, oDRDocInfo = null, oDRRelease = null,
                    oDRReassign = null, oDRResource = null, oDRFilter = null;
            DataRow[] oDRSelect = null;
            DataTable oDtErrorLog = null;

            List<string> oList = null;
            List<string> oListOut = null;
            List<string> oMsgParams = null;
            string sSQL = string.Empty;
            string sSet = string.Empty;
            string sDocNo = string.Empty;
            string sExtRevNo = string.Empty;
            string sLCSCode = string.Empty;
            string sObjType = string.Empty;
            string sErrorDescription = string.Empty;
            string sTransRefNo = string.Empty;
            string sNextLifecycleCode = string.Empty;
            string sCompileValue = string.Empty;
            string sTransmittalType = string.Empty;
            // The -1 starting values mark "not read yet". Several of these fields are refilled for
            // each document row by int.TryParse, which writes 0 when a column is empty or not
            // numeric. An unparsable flag therefore behaves like 0 from then on, not like -1.
            int iDRRevIndex = -1;
            int iTransmittalTransId = -1;
            int iExtRevSeriesUse = 0;
            int iSchemaParentRevSeriesId = 0;
            int iTransCategory = 0;
            int iUserRevNoStatus = -1;
            int iDocId = -1;
            int iProcessId = 0;
            int iExtRevSeriesId = 0;
            int iInternalRevNo = 0;
            int iRevIndex = 0;
            int iDRRevSeriesId = 0;
            int iQueueId = 0;
            int iWfTeamId = 0;
            int iRunId = 0;
            int iDR_WF_RtgHist_StageId = 0;
            int iDocumentId = 0;
            int iRoutingId = 0;
            int iDocStatus = -1;
            int iRevSeriesIndex = 0;
            int iTaskStatus = -1;
            int iCheckRestrictUserRevisionEditing = -1;
            // Stays -1 unless the duplicate-revision setting query returns a row. The duplicate
            // check runs only when this value equals 0, so a missing setting means the check is
            // skipped.
            int iAllowDuplicateRev = -1;
            DateTime dtCurrTime = default(DateTime);
            DateTime dtExpCurrentRevRecDateBySystem = default(DateTime);
            DateTime dtExpCurrentRevRecDate = default(DateTime);
            DateTime dtPlanDate = default(DateTime);

            // Set when a document gets a lifecycle code without a user revision being picked from
            // a series, or when no revision branch applies. While it is set, the
            // duplicate-revision check and the refresh of the detail row from the document's
            // stored revision run further down the loop.
            bool isNoLifecyclePresent = false;
            // Reset to true for each new-revision document and cleared when
            // GET_TRANS_DOC_USER_REV_INFO returns no rows. While it is false, the next-revision
            // lookups and the USER_REV_* fields are skipped in the series branches, and only the
            // lifecycle code and the related fields are written.
            bool bHasUserRevision = true;

            // List for storing messages
            //
            List<ShortMessage> oShortMessages = new List<ShortMessage>();

            int iOldRevision = -1;
            int iDocOldRevision = -1;
            DataSet oDsSet = null;
            int iTaskId = -1;
            DataSet oDsDocTasks = null;
            bool isLcsUpdated = false;
            DataSet oDsRecipients = null;
            // Becomes true for an inward release when the first available recipient row has
            // ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE equal to "1". Only then are the stage resources
            // of the listed runs changed.
            bool bAssignTransmittalRecipientsToWfStage = false;
            DataSet oDsResult = null;
            DataSet oDsReassignInput = null;
            // Set when the inward stage-resource change fails. That failure neither aborts nor
            // rolls back the release; it only turns the final result into
            // WRN_SUCCESS_WITH_EVENT_ERROR.
            bool bAddAsynFailTaskRes = false;

            List<SQL> oSqlList = null;
            List<SQL> AllSqlList = null;

            // Cleared when routing a workflow run fails. The remaining runs are still visited and
            // the failure is first recorded in PROCESS_DETAILS. Once the run loop ends, a cleared
            // flag returns the error, so the whole transaction rolls back.
            bool hyperlinkissue = true;

            List<BatchMailOutput> oBatchMailReply = new List<BatchMailOutput>();

            // Collects one entry for each routed queue entry that reports mail ids in MAIL_IDS.
            // The number of entries decides later whether the ids go through batch mail or are
            // written straight back to the caller.
            BatchMailRequest oBMR = new BatchMailRequest();
            string sBatchMailIds = string.Empty;
            string sMailIds = string.Empty;
            List<int> oListBatchMailIds = null;
            List<int> oListMailIds = null;
            // The restriction flag is read first from the lifecycle settings. When a project is
            // set, the project's own value replaces it. Any value other than 1 lets the
            // per-document revision and lifecycle updates run.
            int iEnableRestrictionOverridingTransmittalRelease = -1;
            CUtility oUtility = new CUtility(ref moBaton);

            CWrenchXchange oWrenchXchnage = null;
            XchangeDetail oXchangeDetail = null;

            CUtility oCopyUtility = null;
            DataSet oDsCBR = null;
            // Set once the header update batch has run. The closing step then does not queue the
            // workflow-run-started flag statement a second time.
            bool isTransMstUpdated = false;
            // Read from IS_LEGACY when that column is present. A non-zero value skips the ageing
            // check, every per-document pass, the package and workflow handling, and the exchange
            // request. What remains is the header update, the released-flag batch, the log entry
            // and the access records.
            int iLegacy = 0;

            try
            {
                oDiag.WrenchDiagnosis( CEnumerator.DiagnosisTrigger.Entry );    // log entry //

                // The request is rejected before any transaction exists. eRetCode is still the
                // error value and eDBRetCode is not success, so the finally block leaves the
                // database alone.
                if ( oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains( "INPUT_MAIN" ) || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 )
                {
                    moBaton.Messages.Add( CMsgManager.GetMessage( CEnumerator.Modules.InnovaDocs, 2 ) );
                    return eRetCode;
                }

                // A separate utility whose only use here is copying the baton for the exchange
                // request started after commit.
                oCopyUtility = new CUtility(ref moBaton);

                // initialize //

                int.TryParse( oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out iTransmittalTransId );
                // The batch-mail request is tagged with the transmittal object type before routing
                // adds entries to internalMailIds.
                oBMR.ObjectType = ( int ) CEnumerator.Objects.TRANSMITTAL;
                oBMR.internalMailIds = new List<InternalMailId>();

                oDbMananger = new CDBManager( ref moBaton );    // throws exception if connection fails //
                // Every database write below runs inside this transaction. A Begin result of
                // WRN_GENERAL_ERROR returns at once. Any other non-success result lets the release
                // go on, but eDBRetCode then never equals WRN_SUCCESS, so neither a commit nor a
                // rollback is issued.
                eDBRetCode = oDbMananger.DBTransaction( CEnumerator.DBManager.DBTransactionCode.Begin );

                if ( eDBRetCode == CEnumerator.ReturnCode.WRN_GENERAL_ERROR )
                {
                    return CEnumerator.ReturnCode.WRN_GENERAL_ERROR;
                }

                oDsWhere = null;

                // This is the first write of the transaction. A SET clause of TRANS_ID equal to
                // the transmittal's own id is applied to that transmittal through
                // UPDATE_RELEASE_ATTRIBUTE, before validation and before any detail read. If
                // TRANS_ID did not parse, iTransmittalTransId is 0 and this update and every
                // lookup below use 0. A failed update returns the error and rolls back.
                CSQLManager.MakeParm(
                    ref oDsWhere,
                    "TRANS_ID",
                    CEnumerator.DBManager.DataTypes.INTEGER,
                    iTransmittalTransId.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUAL_TO
                );
                sSet = CSQLManager.GetSetStatement( moBaton.clientTimeZone, oDsWhere );

                oListOut = new List<string>();
                oList = new List<string>();
                oList.Add( sSet );
                oList.Add( iTransmittalTransId.ToString() );                
                oListOut.Add( CSQLManager.GetSQL( CEnumerator.Modules.QMS, ( int ) CEnumerator.DB_QMS.UPDATE_RELEASE_ATTRIBUTE, oList ) );

                if ( oDbMananger.ExecuteSQL( oListOut ) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR )
                {
                    return eRetCode;
                }

                // Validate the transmittal for the release                
                //
                if (ValidateRelease(oDsInput) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                    return eRetCode;

                // ValidateRelease has passed by this point. TRANSMIT_OLD_REVISION decides which
                // detail query is paired with the header query. If the field cannot be read, the
                // release stops with TRANSMITTAL_DETAILS_NOT_AVAILABLE.
                oDsWhere = new DataSet();

                CSQLManager.MakeParm( ref oDsWhere, "TRANS_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTransmittalTransId.ToString( ), CEnumerator.DBManager.DBOperators.EQUAL_TO );
                if (oDbMananger.GetFieldValue<int>("TRANSMITTAL_MST", "TRANSMIT_OLD_REVISION", ref iOldRevision, oDsWhere) != CEnumerator.ReturnCode.WRN_SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS, (int)CEnumerator.Gibraltar.TRANSMITTAL_DETAILS_NOT_AVAILABLE));
                    return eRetCode;
                }

                // IS_LEGACY is optional. Without the column, iLegacy stays 0 and the full release
                // runs.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString(), out iLegacy);

                // Get transmittal header information
                //
                oList = new List<string>();
                // The same one-item parameter list, holding only the transmittal id, is shared by
                // the header query and by whichever detail query is added next.
                oList.Add( iTransmittalTransId.ToString( ) );

                oListOut = new List<string>();
                oSqlList = new List<SQL>( );
                // AllSqlList gathers the per-document "released" detail updates. They run only
                // after the header update and all workflow work have succeeded, near the end of
                // the try.
                AllSqlList = new List<SQL>( );

                // FilterFields narrows the header query to the listed columns. LCS_CODE,
                // TRANS_REF_NO, TRANS_TYPE_CODE, TRANS_CATEGORY and PROJECT_ID are read from the
                // first row below.
                oSqlList.Add( new SQL( ) { Query = CSQLManager.FilterFields( CSQLManager.GetSQL( CEnumerator.Modules.QMS,
                                                    ( int ) CEnumerator.DB_QMS.GET_RELEASE_TRANS_HDR_BY_TRANS_ID ), "TRANS_ID,TRANS_REF_NO,TRANS_CATEGORY,TRANS_STATUS,CREATED_ON,LOCKED_BY,REPORT_FILE_ID,TRANS_TYPE_CODE,PROJECT_ID,LCS_CODE" ), Parameter = oList } );                

                // Values 1, 0 and 2 each add their own detail query. Any other value adds nothing,
                // so GetData returns at most one table and the two-table check below ends the
                // release. For example, a value of 3 queues only the header query and fails with
                // TRANSMITTAL_DETAILS_NOT_AVAILABLE.
                if ( iOldRevision == 1 )
                {
                    oSqlList.Add( new SQL( ){ Query = CSQLManager.GetSQL( CEnumerator.Modules.QMS,
                                                ( int ) CEnumerator.DB_QMS.GET_TR_DTLS_FOR_RELEASE_P ), Parameter = oList } );
                }
                else if ( iOldRevision == 0 )
                {
                    oSqlList.Add( new SQL( ){ Query = CSQLManager.GetSQL( CEnumerator.Modules.QMS,
                                                ( int ) CEnumerator.DB_QMS.GET_TR_DTLS_FOR_RELEASE ), Parameter = oList } );
                }
                else if (iOldRevision == 2)
                {
                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                ( int ) CEnumerator.DB_QMS.GET_TR_DTLS_FOR_RELEASE_LEGACY_P), Parameter = oList });
                }

                oDsTransHdr = new DataSet();
                // Both queries go through one GetData call. The renaming below takes the first
                // table as the header and the second as the document rows.
                oDsTransHdr = oDbMananger.GetData( oSqlList, false );

                if ( oDsTransHdr == null || oDsTransHdr.Tables.Count < 2 )
                {
                    moBaton.Messages.Add( CMsgManager.GetMessage( CEnumerator.Modules.QMS,
                                                                  ( int ) CEnumerator.Gibraltar.TRANSMITTAL_DETAILS_NOT_AVAILABLE ) );

                    return eRetCode;
                }

                // Naming the tables lets later code address them by name. TRANS_DOCS may be empty,
                // and then every per-document loop does nothing.
                oDsTransHdr.Tables[0].TableName = "TRANS_HDR";
                oDsTransHdr.Tables[1].TableName = "TRANS_DOCS";

                // Only the first header row is read. If the header table came back empty, Rows[0]
                // throws; the catch block reports the exception and the transaction rolls back. An
                // empty LCS_CODE skips both revision-series lookups and several per-document
                // branches.
                sLCSCode    = oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["LCS_CODE"].ToString( );
                sTransRefNo = oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["TRANS_REF_NO"].ToString( );
                sTransmittalType = oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["TRANS_TYPE_CODE"].ToString();

                #region Get LCS Rev Series Details

                // Reads the lifecycle-level settings: the series id, whether an existing revision
                // series is reused, and the transmittal override restriction. A missing lifecycle
                // record stops the release with TRANSMITTAL_RELEASE_ERROR.
                if (sLCSCode.Length > 0)
                {
                    oList = new List<string>();
                    oList.Add(sLCSCode);
                    oSqlList = new List<SQL>();
                    oSqlList.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Lifecycle,
                                                                (int)CEnumerator.DB_Lifecycle.GET_LCS_DETAILS_BY_LCS_CODE), "REV_SERIES_ID,USE_EXT_REV_SERIES,RESTRICT_OVERRIDING_ON_TRANSMITTAL"), Parameter = oList });

                    oDsSelect = new DataSet();
                    oDsSelect = oDbMananger.GetData(oSqlList, false);

                    if (oDsSelect == null || oDsSelect.Tables.Count < 1 || oDsSelect.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS,
                                                                     (int)CEnumerator.Gibraltar.TRANSMITTAL_RELEASE_ERROR));
                        return eRetCode;

                    }

                    // USE_EXT_REV_SERIES and RESTRICT_OVERRIDING_ON_TRANSMITTAL set defaults here;
                    // the project-level lookup below may replace both.
                    int.TryParse(oDsSelect.Tables[0].Rows[0]["USE_EXT_REV_SERIES"].ToString(), out iExtRevSeriesUse);
                    int.TryParse(oDsSelect.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), out iSchemaParentRevSeriesId);
                    int.TryParse(oDsSelect.Tables[0].Rows[0]["RESTRICT_OVERRIDING_ON_TRANSMITTAL"].ToString(), out iEnableRestrictionOverridingTransmittalRelease);


                }

                #endregion

                oTools = new CTools(ref moBaton);

                // Check if the release date is available or not
                //
                if ( oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELEASED_ON"].ToString( ).Length == 0 ||
                     oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELEASED_ON"].ToString( ) == DateTime.MinValue.ToString( ) )
                {
                    // RELEASED_ON is filled with the current time to the second when it is empty
                    // or equals DateTime.MinValue as text. The value is written into the caller's
                    // row. It later becomes the header's RELEASED_ON and, through dtCurrTime, the
                    // reference time for every date choice.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELEASED_ON"] = oTools.GetDate( CEnumerator.TimeAccuracy.SECONDS );
                }

                // The category decides which of the Outward, Inward and Plan branches apply to
                // each document and to each workflow run below.
                int.TryParse( oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["TRANS_CATEGORY"].ToString( ), out iTransCategory );

                oDoc = new CDocument(ref moBaton);

                int.TryParse( oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString( ), out iProcessId );
                int.TryParse( oDsTransHdr.Tables["TRANS_HDR"].Rows[0]["PROJECT_ID"].ToString( ), out iSiteOperationId );

                // If RELEASED_ON cannot be parsed, dtCurrTime stays at DateTime.MinValue. Every
                // "not earlier than the release time" comparison below then holds.
                DateTime.TryParse( oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELEASED_ON"].ToString( ), out dtCurrTime );

                // A project-level record overrides the lifecycle settings when both an LCS code
                // and a project id are present. Unlike the lifecycle lookup, a missing project
                // record stops the release with REV_SERIES_NOT_DEFINED. USE_EXISTING_REV_SERIES
                // replaces iExtRevSeriesUse, and the project's restriction flag replaces the
                // lifecycle one.
                if (sLCSCode.Length > 0 && (iSiteOperationId > 0))
                {
                    oList = new List<string>();
                    oList.Add(sLCSCode);
                    oList.Add(iSiteOperationId.ToString());
                    oSqlList = new List<SQL>();
                    oSqlList.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Project,
                                                                (int)CEnumerator.DB_Project.GET_REV_SERIES_ID_PRJ_LCS), "REV_SERIES_ID,USE_EXISTING_REV_SERIES,RESTRICT_OVERRIDING_ON_TRANSMITTAL"), Parameter = oList });

                    oDsSelectRevSeriesId = new DataSet();
                    oDsSelectRevSeriesId = oDbMananger.GetData(oSqlList, false);

                    if (oDsSelectRevSeriesId == null || oDsSelectRevSeriesId.Tables.Count < 1 || oDsSelectRevSeriesId.Tables[0].Rows.Count < 1)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS,
                                                                 (int)CEnumerator.Gibraltar.REV_SERIES_NOT_DEFINED));
                        return eRetCode;

                    }

                    int.TryParse(oDsSelectRevSeriesId.Tables[0].Rows[0]["USE_EXISTING_REV_SERIES"].ToString(), out iExtRevSeriesUse);

                    int.TryParse(oDsSelectRevSeriesId.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesIndex);

                    int.TryParse(oDsSelectRevSeriesId.Tables[0].Rows[0]["RESTRICT_OVERRIDING_ON_TRANSMITTAL"].ToString(), out iEnableRestrictionOverridingTransmittalRelease);


                }

                #region Validation for Check Back Date
                // Only outward and inward releases that are not legacy fill
                // dtExpCurrentRevRecDateBySystem; plan releases leave it at DateTime.MinValue.
                // GetAgeingDays fills iCheckRestrictUserRevisionEditing for the transmittal. That
                // value, the project id and the release time are then passed to
                // CalculateExpectedReceiveBackDate. A failure in either call rolls back the
                // release.
                if ( iTransCategory == ( int ) CEnumerator.Transmittal.Outward || iTransCategory == ( int ) CEnumerator.Transmittal.Inward )
                {
                    if(iLegacy == 0)
                    {
                        if (GetAgeingDays(iTransmittalTransId, ref iCheckRestrictUserRevisionEditing) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                        {
                            return eRetCode;
                        }
                        if (CalculateExpectedReceiveBackDate(iSiteOperationId, iCheckRestrictUserRevisionEditing, dtCurrTime, ref dtExpCurrentRevRecDateBySystem) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                        {
                            return eRetCode;
                        }
                    }

                }
                #endregion

                #region Release
                // Legacy releases skip the whole per-document pass.
                if(iLegacy == 0)
                {
                    // Each document row is handled and written on its own. Its queued statements
                    // in oListOut run at the end of its iteration, while its "released" flag
                    // update is placed in AllSqlList for later.
                    for (int i = 0; i < oDsTransHdr.Tables["TRANS_DOCS"].Rows.Count; i++)
                    {
                        oListOut = new List<string>();

                        // Marks whether this document's old-revision lifecycle update was queued;
                        // it decides task scheduling after the statements run.
                        isLcsUpdated = false;

                        // USER_REV_NO_STATUS, IDOC_ID, IS_OLD_REVISION and USER_REV_SERIES_ID come
                        // from the detail row. A missing or non-numeric value parses to 0.
                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_STATUS"].ToString(), out iUserRevNoStatus);

                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["IDOC_ID"].ToString(), out iDocId);
                        sDocNo = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["DOC_NO"].ToString();

                        //Check the Old Revision flag
                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["IS_OLD_REVISION"].ToString(), out iDocOldRevision);

                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_SERIES_ID"].ToString(), out iExtRevSeriesId);

                        // Documents flagged as old revisions skip every revision and lifecycle
                        // change here. They are handled by the LCS_CODE updates queued after the
                        // date block.
                        if (iDocOldRevision != 1)
                        {
                            sNextLifecycleCode = string.Empty;
                            iDRRevIndex = -1;
                            bHasUserRevision = true;

                            // GET_TRANS_DOC_USER_REV_INFO is keyed by document id only. An empty
                            // result means the document has no user revision yet and switches off
                            // the next-revision lookups for it.
                            oList = new List<string>();
                            oList.Add(iDocId.ToString());
                            oSqlList = new List<SQL>();
                            oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                        (int)CEnumerator.DB_QMS.GET_TRANS_DOC_USER_REV_INFO), Parameter = oList });
                            oDsDocCheck = new DataSet();
                            oDsDocCheck = oDbMananger.GetData(oSqlList, false);

                            if (oDsDocCheck == null || oDsDocCheck.Tables.Count == 0 || oDsDocCheck.Tables[0].Rows.Count == 0)
                            {
                                bHasUserRevision = false;
                            }

                            // When the project or lifecycle sets
                            // RESTRICT_OVERRIDING_ON_TRANSMITTAL to 1, the document gets no
                            // revision or lifecycle update. Only the dates and flags further down
                            // are written for it.
                            if (iEnableRestrictionOverridingTransmittalRelease != 1)
                            {
                                // Status 1 with a user revision value: the document takes the
                                // transmittal's revision text as an overridden value. The series
                                // is set to 0 and the index to -1, and OVERRIDEN_BY records the
                                // current login.
                                if (iUserRevNoStatus == 1 && oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_VALUE"].ToString().Length != 0)
                                {
                                    oDsInputMain = new DataSet();

                                    // Each UpdateDocument call gets a fresh input schema with one
                                    // INPUT_MAIN row. The two skip columns are added when the
                                    // schema lacks them, and both are set to 1 on the row, as in
                                    // every UpdateDocument call in this method.
                                    oDsInputMain = oDoc.GetSchemaUpdateDocument();

                                    if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                    {
                                        oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                    }

                                    if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                                    {
                                        oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                                    }


                                    oDRNewRow = oDsInputMain.Tables["INPUT_MAIN"].NewRow();

                                    // The single row gets process id 1 and the document id.
                                    // LCS_CODE is set only when the transmittal has a lifecycle
                                    // code; otherwise that column stays unset on the row.
                                    oDRNewRow["PROCESS_ID"] = 1;
                                    oDRNewRow["IDOC_ID"] = iDocId;
                                    if (sLCSCode.Length > 0)
                                    {
                                        oDRNewRow["LCS_CODE"] = sLCSCode;
                                    }

                                    // The USER_REV_COMMENTS text is built from the reference
                                    // number. For example, reference T-100 stores "Transmittal
                                    // T-100 released".
                                    oDRNewRow["USER_REV_SERIES_ID"] = 0;
                                    oDRNewRow["USER_REV_NO_INDEX"] = -1;
                                    oDRNewRow["USER_REV_NO_VALUE"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_VALUE"];
                                    oDRNewRow["USER_REV_NO_STATUS"] = iUserRevNoStatus;

                                    oDRNewRow["OVERRIDEN_BY"] = moBaton.msLoginName;
                                    oDRNewRow["USER_REV_COMMENTS"] = "Transmittal " + sTransRefNo + " released";
                                    oDRNewRow["TRANS_ID"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["TRANS_ID"];
                                    // Reset the next lifecycle and reset the next revision values to empty
                                    //
                                    if (iTransCategory == (int)CEnumerator.Transmittal.Outward || iTransCategory == (int)CEnumerator.Transmittal.Plan)
                                    {
                                        // For outward and plan releases, the pending
                                        // next-lifecycle and next-revision fields are cleared to
                                        // empty or 0 in the same update. Inward releases do not
                                        // set these columns.
                                        oDRNewRow["NEXT_LCS_CODE"] = string.Empty;
                                        oDRNewRow["NEXT_LCS_REV_SER_ID"] = 0;
                                        oDRNewRow["NEXT_USER_REV_NO_VALUE"] = string.Empty;
                                        oDRNewRow["NEXT_USER_REV_NO_INDEX"] = 0;
                                        oDRNewRow["NEXT_REV_OVERRIDDEN"] = 0;
                                    }

                                    // For inward releases, CheckNeedtoRevise is asked, with the
                                    // document id and the transmittal's revision text, whether the
                                    // document must be revised. REV_NO_VALUE and REV_NO_INDEX are
                                    // set from sNextLifecycleCode and iDRRevIndex only when it
                                    // returns true with a non-empty code. Both variables were
                                    // reset for this document, so an earlier row's values are not
                                    // reused.
                                    if (iTransCategory == (int)CEnumerator.Transmittal.Inward &&
                                        oDoc.CheckNeedtoRevise(iDocId, oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_VALUE"].ToString(), ref sNextLifecycleCode, ref iDRRevIndex) &&
                                        sNextLifecycleCode.Length > 0)
                                    {
                                        oDRNewRow["REV_NO_VALUE"] = sNextLifecycleCode;
                                        oDRNewRow["REV_NO_INDEX"] = iDRRevIndex;
                                    }
                                    oDRNewRow["SKIP_EDIT_SECURITY"] = 1;
                                    oDRNewRow["SKIP_EDIT_METADATA_SECURITY"] = 1;
                                    oDsInputMain.Tables["INPUT_MAIN"].Rows.Add(oDRNewRow);
                                    oDsInputMain.AcceptChanges();
                                    // A failed document update returns the error, which rolls back
                                    // every change made so far for all documents of this
                                    // transmittal.
                                    if (oDoc.UpdateDocument(oDsInputMain, false, false) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {
                                        return eRetCode;
                                    }

                                }
                                else if (iUserRevNoStatus == 2 && oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_VALUE"].ToString().Length != 0)
                                {
                                    // Status 2 with a user revision value: the document takes the
                                    // series id, the index and the value exactly as stored on the
                                    // transmittal row, with no OVERRIDEN_BY entry.
                                    oDsInputMain = new DataSet();

                                    oDsInputMain = oDoc.GetSchemaUpdateDocument();

                                    if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                    {
                                        oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                    }

                                    if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                                    {
                                        oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                                    }


                                    oDRNewRow = oDsInputMain.Tables["INPUT_MAIN"].NewRow();

                                    oDRNewRow["PROCESS_ID"] = 1;
                                    oDRNewRow["IDOC_ID"] = iDocId;
                                    if (sLCSCode.Length > 0)
                                    {
                                        oDRNewRow["LCS_CODE"] = sLCSCode;
                                    }

                                    oDRNewRow["USER_REV_SERIES_ID"] = iExtRevSeriesId;
                                    oDRNewRow["USER_REV_NO_STATUS"] = iUserRevNoStatus;
                                    oDRNewRow["USER_REV_NO_INDEX"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_INDEX"];
                                    oDRNewRow["USER_REV_NO_VALUE"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_VALUE"];
                                    oDRNewRow["USER_REV_COMMENTS"] = "Transmittal " + sTransRefNo + " released";
                                    oDRNewRow["TRANS_ID"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["TRANS_ID"];

                                    oDRNewRow["SKIP_EDIT_SECURITY"] = 1;
                                    oDRNewRow["SKIP_EDIT_METADATA_SECURITY"] = 1;
                                    // Reset the next lifecycle and reset the next revision values to empty
                                    //
                                    if (iTransCategory == (int)CEnumerator.Transmittal.Outward || iTransCategory == (int)CEnumerator.Transmittal.Plan)
                                    {
                                        oDRNewRow["NEXT_LCS_CODE"] = string.Empty;
                                        oDRNewRow["NEXT_LCS_REV_SER_ID"] = 0;
                                        oDRNewRow["NEXT_USER_REV_NO_VALUE"] = string.Empty;
                                        oDRNewRow["NEXT_USER_REV_NO_INDEX"] = 0;
                                        oDRNewRow["NEXT_REV_OVERRIDDEN"] = 0;
                                    }

                                    if (iTransCategory == (int)CEnumerator.Transmittal.Inward &&
                                        oDoc.CheckNeedtoRevise(iDocId, oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_VALUE"].ToString(), ref sNextLifecycleCode, ref iDRRevIndex) &&
                                        sNextLifecycleCode.Length > 0)
                                    {
                                        oDRNewRow["REV_NO_VALUE"] = sNextLifecycleCode;
                                        oDRNewRow["REV_NO_INDEX"] = iDRRevIndex;
                                    }


                                    oDsInputMain.Tables["INPUT_MAIN"].Rows.Add(oDRNewRow);
                                    oDsInputMain.AcceptChanges();

                                    if (oDoc.UpdateDocument(oDsInputMain, false, false) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {
                                        return eRetCode;
                                    }
                                }

                                // Check for active life cycle if it is null or blank then make the lifecycle as current revision and make that revision as active
                                else if (iUserRevNoStatus == (int)CEnumerator.UserRevNotes.Present && iExtRevSeriesId > 0 && sLCSCode.Trim().Length != 0 && iExtRevSeriesUse != 1)
                                {
                                    // Present status, with a series chosen on the transmittal, a
                                    // lifecycle code, and no reuse of an existing series: the
                                    // document moves to a revision of that series.
                                    // GET_LCS_CODE_FROM_ARCH_WHERE_DOC_LCS_CODE_IS_NULL is asked
                                    // with the series and document ids, and its result picks
                                    // between the first revision and the next one.
                                    oList = new List<string>();
                                    oList.Add(iExtRevSeriesId.ToString());
                                    oList.Add(iDocId.ToString());
                                    oSqlList = new List<SQL>();
                                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.InnovaDocs,
                                                                (int)CEnumerator.DB_IDOC.GET_LCS_CODE_FROM_ARCH_WHERE_DOC_LCS_CODE_IS_NULL), Parameter = oList });
                                    oDsSelect = null;
                                    oDsSelect = new DataSet();
                                    oDsSelect = oDbMananger.GetData(oSqlList, false);

                                    // No row from that query: the first revision of the series is
                                    // fetched by passing index "0". bHasUserRevision is then
                                    // forced to true, so the revision is written even if the
                                    // earlier check found no user revision. A missing first
                                    // revision stops the release with Lifecycle message 254.
                                    if (oDsSelect == null || oDsSelect.Tables.Count < 1 || oDsSelect.Tables[0].Rows.Count < 1)
                                    {
                                        oList = new List<string>();
                                        oList.Add(iExtRevSeriesId.ToString());
                                        oList.Add("0");
                                        oSqlList = new List<SQL>();
                                        oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Lifecycle,
                                                    ( int ) CEnumerator.DB_Lifecycle.GET_CUR_NEXT_USR_REV_ARCH), Parameter = oList });
                                        oDsSelect = null;
                                        oDsSelect = new DataSet();
                                        oDsSelect = oDbMananger.GetData(oSqlList, false);

                                        if (oDsSelect == null || oDsSelect.Tables.Count < 1 || oDsSelect.Tables[0].Rows.Count < 1)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Lifecycle, 254));
                                            return eRetCode;
                                        }

                                        int.TryParse(oDsSelect.Tables[0].Rows[0]["INTERNAL_REV_NO"].ToString(), out iInternalRevNo);
                                        sExtRevNo = oDsSelect.Tables[0].Rows[0]["EXTERNAL_REV_NO"].ToString();

                                        bHasUserRevision = true;
                                    }
                                    else if (bHasUserRevision)  // Revise the document with the next user revision
                                    {
                                        // A row was found and the document has a user revision, so
                                        // the next revision is fetched at index plus one. For
                                        // example, USER_REV_NO_INDEX 2 asks
                                        // GET_CUR_NEXT_USR_REV_ARCH for index 3 of the same
                                        // series, and its INTERNAL_REV_NO and EXTERNAL_REV_NO
                                        // become the new index and value. If no such revision
                                        // exists, the release stops with Lifecycle message 14.
                                        int.TryParse(oDsSelect.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iRevIndex);

                                        oList = new List<string>();
                                        oList.Add(iExtRevSeriesId.ToString());
                                        oList.Add((iRevIndex + 1).ToString());
                                        oSqlList = new List<SQL>();
                                        oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Lifecycle,
                                                    ( int ) CEnumerator.DB_Lifecycle.GET_CUR_NEXT_USR_REV_ARCH), Parameter = oList });
                                        oDsSelect = null;
                                        oDsSelect = new DataSet();
                                        oDsSelect = oDbMananger.GetData(oSqlList, false);

                                        if (oDsSelect == null || oDsSelect.Tables.Count < 1 || oDsSelect.Tables[0].Rows.Count < 1)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Lifecycle, 14));
                                            return eRetCode;
                                        }

                                        int.TryParse(oDsSelect.Tables[0].Rows[0]["INTERNAL_REV_NO"].ToString(), out iInternalRevNo);
                                        sExtRevNo = oDsSelect.Tables[0].Rows[0]["EXTERNAL_REV_NO"].ToString();
                                    }

                                    // When neither lookup ran, bHasUserRevision is false. Only the
                                    // lifecycle code, TRANS_ID and the skip and reset fields are
                                    // written, and any iInternalRevNo or sExtRevNo values left
                                    // from earlier documents are not used.
                                    oDsInputMain = new DataSet();
                                    oDsInputMain = oDoc.GetSchemaUpdateDocument();

                                    if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                    {
                                        oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                    }

                                    if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                                    {
                                        oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                                    }

                                    oDRNewRow = oDsInputMain.Tables["INPUT_MAIN"].NewRow();

                                    oDRNewRow["PROCESS_ID"] = 1;
                                    oDRNewRow["IDOC_ID"] = iDocId;
                                    oDRNewRow["LCS_CODE"] = sLCSCode;
                                    if (bHasUserRevision)
                                    {
                                        oDRNewRow["USER_REV_SERIES_ID"] = iExtRevSeriesId;
                                        oDRNewRow["USER_REV_NO_INDEX"] = iInternalRevNo;
                                        oDRNewRow["USER_REV_NO_VALUE"] = sExtRevNo;
                                        oDRNewRow["USER_REV_COMMENTS"] = "Transmittal " + sTransRefNo + " released";
                                    }
                                    oDRNewRow["TRANS_ID"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["TRANS_ID"];

                                    oDRNewRow["SKIP_EDIT_SECURITY"] = 1;
                                    oDRNewRow["SKIP_EDIT_METADATA_SECURITY"] = 1;
                                    // Reset the next lifecycle and reset the next revision values to empty
                                    //
                                    if (iTransCategory == (int)CEnumerator.Transmittal.Outward || iTransCategory == (int)CEnumerator.Transmittal.Plan)
                                    {
                                        oDRNewRow["NEXT_LCS_CODE"] = string.Empty;
                                        oDRNewRow["NEXT_LCS_REV_SER_ID"] = 0;
                                        oDRNewRow["NEXT_USER_REV_NO_VALUE"] = string.Empty;
                                        oDRNewRow["NEXT_USER_REV_NO_INDEX"] = 0;
                                        oDRNewRow["NEXT_REV_OVERRIDDEN"] = 0;
                                    }

                                    oDsInputMain.Tables["INPUT_MAIN"].Rows.Add(oDRNewRow);
                                    oDsInputMain.AcceptChanges();

                                    if (oDoc.UpdateDocument(oDsInputMain, false, false) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {
                                        return eRetCode;
                                    }

                                    // The chosen revision is also copied into this document's
                                    // transmittal detail row through UPDATE_TRANS_DTLS_FOR_IDOC.
                                    // The statement is queued in oListOut and runs with the date
                                    // update at the end of the iteration.
                                    if (bHasUserRevision)
                                    {
                                        oDsWhere = new DataSet();

                                        CSQLManager.MakeParm(ref oDsWhere, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.INTEGER, iInternalRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                        CSQLManager.MakeParm(ref oDsWhere, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, sExtRevNo, CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                        sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsWhere);

                                        oList = new List<string>();
                                        oList.Add(sSet);
                                        oList.Add(iTransmittalTransId.ToString());
                                        oList.Add(iDocId.ToString());
                                        oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                   ( int ) CEnumerator.DB_QMS.UPDATE_TRANS_DTLS_FOR_IDOC, oList));
                                    }
                                }
                                else if (iUserRevNoStatus == (int)CEnumerator.UserRevNotes.Present && sLCSCode.Length != 0)
                                {
                                    // Present status with a lifecycle code, when the series branch
                                    // above did not apply. With iExtRevSeriesUse equal to 1, the
                                    // document's own active user revision decides the next one.
                                    // Otherwise only the lifecycle code is written and the
                                    // duplicate check below runs.
                                    if (iExtRevSeriesUse == 1)
                                    {
                                        // Override the user revision no with the LCS rev series if available

                                        oList = new List<string>();
                                        // GET_ACTIVE_USER_REV_BY_IDOC reads the document's active
                                        // user revision. No row means there is nothing to advance,
                                        // so the document only receives the lifecycle code and is
                                        // flagged for the duplicate check.
                                        oList.Add(iDocId.ToString());
                                        oSqlList = new List<SQL>();
                                        oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.InnovaDocs,
                                                               ( int ) CEnumerator.DB_IDOC.GET_ACTIVE_USER_REV_BY_IDOC), Parameter = oList });
                                        oDsSelect = null;
                                        oDsSelect = new DataSet();
                                        oDsSelect = oDbMananger.GetData(oSqlList, false);

                                        if (oDsSelect == null || oDsSelect.Tables.Count < 1 || oDsSelect.Tables[0].Rows.Count < 1)
                                        {
                                            isNoLifecyclePresent = true;

                                            oDsInputMain = new DataSet();
                                            oDsInputMain = oDoc.GetSchemaUpdateDocument();

                                            if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                            {
                                                oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                            }

                                            if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                                            {
                                                oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                                            }

                                            oDRNewRow = oDsInputMain.Tables["INPUT_MAIN"].NewRow();

                                            oDRNewRow["PROCESS_ID"] = 1;
                                            oDRNewRow["IDOC_ID"] = iDocId;
                                            oDRNewRow["LCS_CODE"] = sLCSCode;
                                            oDRNewRow["TRANS_ID"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["TRANS_ID"];
                                            oDRNewRow["SKIP_EDIT_SECURITY"] = 1;
                                            oDRNewRow["SKIP_EDIT_METADATA_SECURITY"] = 1;

                                            if (iTransCategory == (int)CEnumerator.Transmittal.Outward || iTransCategory == (int)CEnumerator.Transmittal.Plan)
                                            {
                                                oDRNewRow["NEXT_LCS_CODE"] = string.Empty;
                                                oDRNewRow["NEXT_LCS_REV_SER_ID"] = 0;
                                                oDRNewRow["NEXT_USER_REV_NO_VALUE"] = string.Empty;
                                                oDRNewRow["NEXT_USER_REV_NO_INDEX"] = 0;
                                                oDRNewRow["NEXT_REV_OVERRIDDEN"] = 0;
                                            }

                                            oDsInputMain.Tables["INPUT_MAIN"].Rows.Add(oDRNewRow);
                                            oDsInputMain.AcceptChanges();

                                            if (oDoc.UpdateDocument(oDsInputMain, false, false) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                            {
                                                return eRetCode;
                                            }
                                        }
                                        else
                                        {
                                            if (bHasUserRevision)
                                            {
                                                // The next revision comes from the document's own
                                                // series, not the transmittal's. For example, for
                                                // series 5 at index 2, index 3 of series 5 is
                                                // fetched, and series 5 is what gets written back to
                                                // the document and to the detail row.
                                                int.TryParse(oDsSelect.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iRevIndex);
                                                int.TryParse(oDsSelect.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iDRRevSeriesId);

                                                oList = new List<string>();
                                                oList.Add(iDRRevSeriesId.ToString());
                                                oList.Add((iRevIndex + 1).ToString());
                                                oSqlList = new List<SQL>();
                                                oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Lifecycle,
                                                            ( int ) CEnumerator.DB_Lifecycle.GET_CUR_NEXT_USR_REV_ARCH), Parameter = oList });
                                                oDsSelect = null;
                                                oDsSelect = new DataSet();
                                                oDsSelect = oDbMananger.GetData(oSqlList, false);

                                                if (oDsSelect == null || oDsSelect.Tables.Count < 1 || oDsSelect.Tables[0].Rows.Count < 1)
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Lifecycle, 14));
                                                    return eRetCode;
                                                }

                                                int.TryParse(oDsSelect.Tables[0].Rows[0]["INTERNAL_REV_NO"].ToString(), out iInternalRevNo);
                                                sExtRevNo = oDsSelect.Tables[0].Rows[0]["EXTERNAL_REV_NO"].ToString();
                                            }

                                            oDsInputMain = new DataSet();
                                            oDsInputMain = oDoc.GetSchemaUpdateDocument();

                                            if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                            {
                                                oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                            }

                                            if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                                            {
                                                oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                                            }

                                            oDRNewRow = oDsInputMain.Tables["INPUT_MAIN"].NewRow();

                                            oDRNewRow["PROCESS_ID"] = 1;
                                            oDRNewRow["IDOC_ID"] = iDocId;
                                            oDRNewRow["LCS_CODE"] = sLCSCode;
                                            if (bHasUserRevision)
                                            {
                                                oDRNewRow["USER_REV_SERIES_ID"] = iDRRevSeriesId;
                                                oDRNewRow["USER_REV_NO_INDEX"] = iInternalRevNo;
                                                oDRNewRow["USER_REV_NO_VALUE"] = sExtRevNo;
                                                oDRNewRow["USER_REV_COMMENTS"] = "Transmittal " + sTransRefNo + " released";
                                            }
                                            oDRNewRow["TRANS_ID"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["TRANS_ID"];
                                            oDRNewRow["SKIP_EDIT_SECURITY"] = 1;
                                            oDRNewRow["SKIP_EDIT_METADATA_SECURITY"] = 1;

                                            if (iTransCategory == (int)CEnumerator.Transmittal.Outward || iTransCategory == (int)CEnumerator.Transmittal.Plan)
                                            {
                                                oDRNewRow["NEXT_LCS_CODE"] = string.Empty;
                                                oDRNewRow["NEXT_LCS_REV_SER_ID"] = 0;
                                                oDRNewRow["NEXT_USER_REV_NO_VALUE"] = string.Empty;
                                                oDRNewRow["NEXT_USER_REV_NO_INDEX"] = 0;
                                                oDRNewRow["NEXT_REV_OVERRIDDEN"] = 0;
                                            }

                                            // Here CheckNeedtoRevise gets the newly chosen
                                            // revision value sExtRevNo. The status 1 and status 2
                                            // branches pass the text from the transmittal row
                                            // instead.
                                            if (iTransCategory == (int)CEnumerator.Transmittal.Inward &&
                                                oDoc.CheckNeedtoRevise(iDocId, sExtRevNo, ref sNextLifecycleCode, ref iDRRevIndex) &&
                                                sNextLifecycleCode.Length > 0)
                                            {
                                                oDRNewRow["REV_NO_VALUE"] = sNextLifecycleCode;
                                                oDRNewRow["REV_NO_INDEX"] = iDRRevIndex;
                                            }

                                            oDsInputMain.Tables["INPUT_MAIN"].Rows.Add(oDRNewRow);
                                            oDsInputMain.AcceptChanges();

                                            if (oDoc.UpdateDocument(oDsInputMain, false, false) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                            {
                                                return eRetCode;
                                            }

                                            if (bHasUserRevision)
                                            {
                                                oDsWhere = new DataSet();

                                                // Unlike the transmittal-series branch, this detail
                                                // update also writes the series id, because it came
                                                // from the document and may differ from the one on
                                                // the transmittal row.
                                                CSQLManager.MakeParm(ref oDsWhere, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDRRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                                CSQLManager.MakeParm(ref oDsWhere, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.INTEGER, iInternalRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                                CSQLManager.MakeParm(ref oDsWhere, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, sExtRevNo, CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                                sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsWhere);

                                                oList = new List<string>();
                                                oList.Add(sSet);
                                                oList.Add(iTransmittalTransId.ToString());
                                                oList.Add(iDocId.ToString());
                                                oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                              ( int ) CEnumerator.DB_QMS.UPDATE_TRANS_DTLS_FOR_IDOC, oList));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No reuse of an existing series: the document only
                                        // receives the lifecycle code, plus the outward or plan
                                        // reset of the next-revision fields.
                                        isNoLifecyclePresent = true;

                                        oDsInputMain = new DataSet();
                                        oDsInputMain = oDoc.GetSchemaUpdateDocument();

                                        if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                        {
                                            oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                        }

                                        if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                                        {
                                            oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                                        }

                                        oDRNewRow = oDsInputMain.Tables["INPUT_MAIN"].NewRow();

                                        oDRNewRow["PROCESS_ID"] = 1;
                                        oDRNewRow["IDOC_ID"] = iDocId;
                                        oDRNewRow["LCS_CODE"] = sLCSCode;
                                        oDRNewRow["TRANS_ID"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["TRANS_ID"];
                                        oDRNewRow["SKIP_EDIT_SECURITY"] = 1;
                                        oDRNewRow["SKIP_EDIT_METADATA_SECURITY"] = 1;

                                        if (iTransCategory == (int)CEnumerator.Transmittal.Outward || iTransCategory == (int)CEnumerator.Transmittal.Plan)
                                        {
                                            oDRNewRow["NEXT_LCS_CODE"] = string.Empty;
                                            oDRNewRow["NEXT_LCS_REV_SER_ID"] = 0;
                                            oDRNewRow["NEXT_USER_REV_NO_VALUE"] = string.Empty;
                                            oDRNewRow["NEXT_USER_REV_NO_INDEX"] = 0;
                                            oDRNewRow["NEXT_REV_OVERRIDDEN"] = 0;
                                        }

                                        oDsInputMain.Tables["INPUT_MAIN"].Rows.Add(oDRNewRow);
                                        oDsInputMain.AcceptChanges();

                                        if (oDoc.UpdateDocument(oDsInputMain, false, false) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                        {
                                            return eRetCode;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other status, or an empty lifecycle code, changes
                                    // nothing on the document. The duplicate check and the detail
                                    // refresh below still run.
                                    isNoLifecyclePresent = true;
                                }

                                if (isNoLifecyclePresent)
                                {
                                    // Reached when the document got only a lifecycle code, or
                                    // nothing at all. GET_ALLOW_DUPLICATE_USER_REV_SETTING is read
                                    // for the transmittal. Its ALLOW value, when a row exists,
                                    // decides whether a revision already sent in another
                                    // transmittal blocks this release.
                                    oList = new List<string>();
                                    oList.Add(iTransmittalTransId.ToString());
                                    oSqlList = new List<SQL>();
                                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                           ( int ) CEnumerator.DB_QMS.GET_ALLOW_DUPLICATE_USER_REV_SETTING), Parameter = oList });
                                    oDsSelect = new DataSet();
                                    oDsSelect = oDbMananger.GetData(oSqlList, false);

                                    if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count > 0)
                                    {
                                        int.TryParse(oDsSelect.Tables[0].Rows[0]["ALLOW"].ToString(), out iAllowDuplicateRev);
                                    }

                                    // Only an ALLOW of 0 enforces uniqueness. A value of 1, any
                                    // other value, or a missing setting skips the check.
                                    if (iAllowDuplicateRev == 0)
                                    {
                                        // Check whether the user revision is already released in another transmittal
                                        sExtRevNo = string.Empty;
                                        // The document's stored user revision value is read first
                                        // and used in the search.
                                        oList = new List<string>();
                                        oList.Add(iDocId.ToString());
                                        oSqlList = new List<SQL>();
                                        oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.InnovaDocs,
                                                               ( int ) CEnumerator.DB_IDOC.GET_USER_REV_SERIES_INFORMATION), Parameter = oList });
                                        oDsSelect = oDbMananger.GetData(oSqlList, false);
                                        if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count > 0)
                                        {
                                            sExtRevNo = oDsSelect.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();
                                        }

                                        // These values go to GetSQL for
                                        // CHECK_DUPLICATE_USER_REV_IN_TRANS: comparison operators
                                        // paired with values, and the revision text with single
                                        // quotes doubled so it can sit inside a SQL string
                                        // literal. The trailing clause leaves this transmittal out
                                        // of the search.
                                        oList = new List<string>();
                                        oList.Add(iDocId.ToString());
                                        oList.Add(">=");
                                        oList.Add("0");
                                        oList.Add("=");
                                        oList.Add(sExtRevNo.Replace("'", "''"));
                                        oList.Add(">=");
                                        oList.Add("0");
                                        oList.Add("<>");
                                        oList.Add("");
                                        oList.Add("=");
                                        oList.Add(oTools.CompileSQL(sCompileValue));
                                        oList.Add(" AND TM.TRANS_ID <>" + iTransmittalTransId.ToString());
                                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.QMS, ( int ) CEnumerator.DB_QMS.CHECK_DUPLICATE_USER_REV_IN_TRANS, oList);

                                        oDsSelect = new DataSet();
                                        oDsSelect = oDbMananger.GetData(sSQL, false);

                                        // Any row means the same document and revision already
                                        // appear in another transmittal. InnovaDocs message 383 is
                                        // raised with the document number and revision, and the
                                        // release rolls back. For example, DOC-7 at revision B,
                                        // already sent in another transmittal, stops this release.
                                        if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count > 0)
                                        {
                                            oMsgParams = new List<string>();
                                            oMsgParams.Add(sDocNo);
                                            oMsgParams.Add(sExtRevNo);
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.InnovaDocs, 383, oMsgParams));
                                            return eRetCode;
                                        }
                                    }

                                    // read the rev series information

                                    oList = new List<string>();
                                    // The document's stored series, index and value are then
                                    // copied into its transmittal detail row, so the detail row
                                    // records what the document carries after the lifecycle
                                    // update.
                                    oList.Add(iDocId.ToString());
                                    oSqlList = new List<SQL>();
                                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.InnovaDocs,
                                                           ( int ) CEnumerator.DB_IDOC.GET_USER_REV_SERIES_INFORMATION), Parameter = oList });
                                    oDsSelect = null;
                                    oDsSelect = new DataSet();
                                    oDsSelect = oDbMananger.GetData(oSqlList, false);

                                    if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count > 0)
                                    {

                                        int.TryParse(oDsSelect.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iDRRevSeriesId);

                                        int.TryParse(oDsSelect.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iInternalRevNo);

                                        sExtRevNo = oDsSelect.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();

                                        oDsWhere = new DataSet();

                                        // Each field is written as null when it has no usable
                                        // value: a series id of 0 or less, a blank index, or a
                                        // zero-length value. For example, series 0, index 4 and
                                        // value C write null, 4 and C.
                                        if (iDRRevSeriesId <= 0)
                                        {
                                            CSQLManager.MakeParm(ref oDsWhere, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.INTEGER, null, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                        }
                                        else
                                        {
                                            CSQLManager.MakeParm(ref oDsWhere, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDRRevSeriesId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                        }

                                        if (oDsSelect.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString().Trim().Length == 0)
                                        {
                                            CSQLManager.MakeParm(ref oDsWhere, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.INTEGER, null, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                        }
                                        else
                                        {
                                            CSQLManager.MakeParm(ref oDsWhere, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.INTEGER, iInternalRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);


                                        }

                                        if (sExtRevNo.Length == 0)
                                        {
                                            CSQLManager.MakeParm(ref oDsWhere, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, null, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                        }
                                        else
                                        {
                                            CSQLManager.MakeParm(ref oDsWhere, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, sExtRevNo, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                        }

                                        sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsWhere);

                                        oList = new List<string>();
                                        oList.Add(sSet);
                                        oList.Add(iTransmittalTransId.ToString());
                                        oList.Add(iDocId.ToString());
                                        oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                              ( int ) CEnumerator.DB_QMS.UPDATE_TRANS_DTLS_FOR_IDOC, oList));

                                    }
                                }
                            }
                        }

                        // Expected Receive back date//

                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["QUEUE_ID"].ToString(), out iQueueId);
                        // QUEUE_ID and DOC_STATUS are read for every document, old revisions
                        // included. They govern issuing in the outward branch.
                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["DOC_STATUS"].ToString(), out iDocStatus);

                        // Outward: the expected receive-back date is written both to the
                        // transmittal detail row and to the document record.
                        if (iTransCategory == (int)CEnumerator.Transmittal.Outward)
                        {
                            DateTime.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["EXPECTED_RECEIVE_BACK_DATE"].ToString(), out dtExpCurrentRevRecDate);
                            oDsDocInfo = new DataSet();

                            oDsDocInfo = oDoc.GetSchemaUpdateDocument();

                            oDRDocInfo = oDsDocInfo.Tables["INPUT_MAIN"].NewRow();

                            if (!oDsDocInfo.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                            {
                                oDsDocInfo.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                            }

                            if (!oDsDocInfo.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                            {
                                oDsDocInfo.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                            }

                            oDRDocInfo["PROCESS_ID"] = 1;
                            oDRDocInfo["IDOC_ID"] = iDocId;
                            oDsWhere = new DataSet();

                            // The date is chosen against the release time. The transmittal's own
                            // date is kept if it is not earlier; failing that, the system-computed
                            // date is used if it is not earlier; otherwise null is written. For
                            // example, with a release on the 10th, a stored date of the 8th and a
                            // system date of the 24th, the 24th is written. With a system date of
                            // the 9th, null is written.
                            if (dtExpCurrentRevRecDate >= dtCurrTime)
                            {
                                CSQLManager.MakeParm(ref oDsWhere, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.DATE, dtExpCurrentRevRecDate.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                oDRDocInfo["EXPECTED_RECEIVE_BACK_DATE"] = dtExpCurrentRevRecDate.ToString();

                            }
                            else if (dtExpCurrentRevRecDateBySystem >= dtCurrTime)
                            {
                                CSQLManager.MakeParm(ref oDsWhere, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.DATE, dtExpCurrentRevRecDateBySystem.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                oDRDocInfo["EXPECTED_RECEIVE_BACK_DATE"] = dtExpCurrentRevRecDateBySystem.ToString();

                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oDsWhere, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.DATE, null, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                oDRDocInfo["EXPECTED_RECEIVE_BACK_DATE"] = null;
                            }

                            sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsWhere);

                            oList = new List<string>();
                            oList.Add(sSet);
                            oList.Add(iTransmittalTransId.ToString());
                            oList.Add(iDocId.ToString());
                            oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                       ( int ) CEnumerator.DB_QMS.UPDATE_TRANS_DTLS_FOR_IDOC, oList));


                            // The document is issued, at the release time, only when it is not in
                            // a workflow queue (QUEUE_ID 0 or less) and is not already issued.
                            // Because of the && order, IssueDocument is not called at all
                            // otherwise.
                            if (iQueueId <= 0 && iDocStatus != (int)CEnumerator.Status.Issued && oDoc.IssueDocument(iDocId, dtCurrTime) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                            {
                                return eRetCode;
                            }

                            // Old-revision documents still get the date on their detail row, but
                            // the document record itself is left untouched.
                            if (iDocOldRevision != 1)
                            {
                                oDRDocInfo["SKIP_EDIT_SECURITY"] = 1;
                                oDRDocInfo["SKIP_EDIT_METADATA_SECURITY"] = 1;
                                oDsDocInfo.Tables["INPUT_MAIN"].Rows.Add(oDRDocInfo);
                                oDsDocInfo.AcceptChanges();
                                if (oDoc.UpdateDocument(oDsDocInfo, false, false) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                {
                                    return eRetCode;
                                }
                            }
                        }
                        else if (iTransCategory == (int)CEnumerator.Transmittal.Inward)
                        {
                            // Inward: the same three-way date choice is applied to
                            // EXPECTED_RCPT_DATE, against the same system-computed date.
                            DateTime.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["EXPECTED_RCPT_DATE"].ToString(), out dtExpCurrentRevRecDate);

                            oDsWhere = new DataSet();
                            oDsDocInfo = new DataSet();

                            oDsDocInfo = oDoc.GetSchemaUpdateDocument();

                            oDRDocInfo = oDsDocInfo.Tables["INPUT_MAIN"].NewRow();

                            if (!oDsDocInfo.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                            {
                                oDsDocInfo.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                            }

                            if (!oDsDocInfo.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                            {
                                oDsDocInfo.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                            }

                            if (!oDsDocInfo.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                            {
                                oDsDocInfo.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                            }

                            oDRDocInfo["PROCESS_ID"] = 1;
                            oDRDocInfo["IDOC_ID"] = iDocId;

                            if (dtExpCurrentRevRecDate >= dtCurrTime)
                            {
                                CSQLManager.MakeParm(ref oDsWhere, "EXPECTED_RCPT_DATE", CEnumerator.DBManager.DataTypes.DATE, dtExpCurrentRevRecDate.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                oDRDocInfo["EXPECTED_RCPT_DATE"] = dtExpCurrentRevRecDate.ToString();

                            }
                            else if (dtExpCurrentRevRecDateBySystem >= dtCurrTime)
                            {
                                CSQLManager.MakeParm(ref oDsWhere, "EXPECTED_RCPT_DATE", CEnumerator.DBManager.DataTypes.DATE, dtExpCurrentRevRecDateBySystem.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                oDRDocInfo["EXPECTED_RCPT_DATE"] = dtExpCurrentRevRecDateBySystem.ToString();
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oDsWhere, "EXPECTED_RCPT_DATE", CEnumerator.DBManager.DataTypes.DATE, null, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                oDRDocInfo["EXPECTED_RCPT_DATE"] = null;
                            }

                            sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsWhere);

                            oList = new List<string>();
                            oList.Add(sSet);
                            oList.Add(iTransmittalTransId.ToString());
                            oList.Add(iDocId.ToString());
                            oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                     ( int ) CEnumerator.DB_QMS.UPDATE_TRANS_DTLS_FOR_IDOC, oList));

                            if (iDocOldRevision != 1)
                            {
                                oDRDocInfo["SKIP_EDIT_SECURITY"] = 1;
                                oDRDocInfo["SKIP_EDIT_METADATA_SECURITY"] = 1;
                                // The internal approval status code is carried over to the
                                // document only when the transmittal row has a non-empty one.
                                if ( oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["TRANS_INT_APPR_STATUS_CODE"] != null &&
                                     oDsTransHdr.Tables["TRANS_DOCS"].Rows[ i ]["TRANS_INT_APPR_STATUS_CODE"].ToString().Length > 0 )
                                {
                                    oDRDocInfo["INT_APPR_STATUS_CODE"] = oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["TRANS_INT_APPR_STATUS_CODE"].ToString();
                                }
                                                            
                                oDsDocInfo.Tables["INPUT_MAIN"].Rows.Add(oDRDocInfo);
                                oDsDocInfo.AcceptChanges();                              
                                if (oDoc.UpdateDocument(oDsDocInfo, false, false) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                {
                                    return eRetCode;
                                }
                            }
                        }

                        // The "released" update for this document is held in AllSqlList, not run
                        // now. Old revisions use UPDATE_TRANS_DTLS_OLD_REV_RELEASED and all other
                        // documents use UPDATE_TRANS_DTLS_RELEASED; both take the transmittal and
                        // document ids.
                        oList = new List<string>();
                        oList.Add(iTransmittalTransId.ToString());
                        oList.Add(iDocId.ToString());

                        if (iDocOldRevision == 1)
                        {
                            AllSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                     ( int ) CEnumerator.DB_QMS.UPDATE_TRANS_DTLS_OLD_REV_RELEASED), Parameter = oList });
                        }
                        else
                        {
                            AllSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                     ( int ) CEnumerator.DB_QMS.UPDATE_TRANS_DTLS_RELEASED), Parameter = oList });
                        }

                        // For an old revision, the lifecycle updates for that revision are added
                        // after the trans-detail updates queued earlier for this document, and
                        // all of them run.
                        if (iDocOldRevision == 1)
                        {
                            // Update the lifecycle of the old revision
                            oList = new List<string>();
                            // Old revision: the transmittal's lifecycle code is written onto the
                            // document revision whose value matches the row's USER_REV_NO_VALUE.
                            // isLcsUpdated then marks the document for task scheduling once its
                            // statements have run.
                            sSet = string.Empty;

                            oDsSet = new DataSet();
                            CSQLManager.MakeParm(ref oDsSet, "LCS_CODE", CEnumerator.DBManager.DataTypes.STRING, sLCSCode.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsSet);

                            oList.Add(sSet);
                            oList.Add(iDocId.ToString());
                            oList.Add(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_VALUE"].ToString());
                            oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.InnovaDocs,
                                                     ( int ) CEnumerator.DB_IDOC.UPDATE_LCS_CODE_FOR_IDOC_REV, oList));

                            isLcsUpdated = true;

                            // The archive row, keyed by document id, internal revision and user
                            // revision value, is updated only when the lifecycle code is not
                            // blank.
                            if (sLCSCode.Trim().Length > 0)
                            {
                                oDsSet = new DataSet();
                                CSQLManager.MakeParm(ref oDsSet, "LCS_CODE", CEnumerator.DBManager.DataTypes.STRING, sLCSCode, CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsSet);

                                oList = new List<string>();
                                oList.Add(sSet);
                                oList.Add(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["IDOC_ID"].ToString());
                                oList.Add(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["INT_REV_NO"].ToString());
                                oList.Add(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["USER_REV_NO_VALUE"].ToString());
                                oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.InnovaDocs,
                                                         ( int ) CEnumerator.DB_IDOC.UPDATE_LCS_CODE_FOR_ARCH, oList));
                            }
                        }

                        // All statements queued for this document run in one ExecuteSQL call. When
                        // the list is empty, both the call and the task scheduling are skipped.
                        if (oListOut.Count > 0)
                        {
                            if (oDbMananger.ExecuteSQL(oListOut) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                            {
                                return eRetCode;
                            }

                            if (isLcsUpdated)
                            {
                                // Schedule the tasks associated with the document
                                iTaskId = -1;
                                // Each WBS task linked to the document gets a
                                // ScheduledProcessRequest. A document with no linked tasks needs
                                // nothing more.
                                oDsDocTasks = new DataSet();
                                oWbs = new CWorkBreakdownStructure(ref moBaton);

                                oList = new List<string>();
                                oList.Add(iDocId.ToString());
                                oSqlList = new List<SQL>();
                                oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                            (int)CEnumerator.DB_WBS.GET_TASK_ID_FROM_DOC_ID), Parameter = oList });
                                oDsDocTasks = oDbMananger.GetData(oSqlList, false);

                                if (oDsDocTasks != null && oDsDocTasks.Tables.Count > 0 && oDsDocTasks.Tables[0].Rows.Count > 0)
                                {
                                    for (int t = 0; t < oDsDocTasks.Tables[0].Rows.Count; t++)
                                    {
                                        int.TryParse(oDsDocTasks.Tables[0].Rows[t]["TASK_ID"].ToString(), out iTaskId);
                                        oUtility.ScheduledProcessRequest(iTaskId, CEnumerator.Objects.TASK, 2, 2);
                                    }
                                }
                            }
                        }
                    }
                }

                // A second pass runs after every document has been written. Outward releases clear
                // customer workspace information for each document, and the first failure returns
                // and rolls back everything.
                if (iLegacy == 0)
                {
                    for (int i = 0; i < oDsTransHdr.Tables["TRANS_DOCS"].Rows.Count; i++)
                    {
                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["IDOC_ID"].ToString(), out iDocId);

                        if (iTransCategory == (int)CEnumerator.Transmittal.Outward &&
                            oDoc.ClearCustomerWorkSpceInformation(iDocId, CEnumerator.Document.Operations.TRANSMITTAL_RELEASE) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                        {
                            return eRetCode;
                        }
                    }
                }

                #endregion

                #region Update Transmittal Header with STATUS-RELEASE,RELEASED_ON,RELEASED_BY and RELEASED_ON_SYS

                // Header release stamp: TRANS_STATUS 1, RELEASED_BY set to the current login, and
                // RELEASED_ON taken from the request row, which may have just been filled in. All
                // three go through UPDATE_RELEASE_ATTRIBUTE.
                oDsWhere = new DataSet();

                CSQLManager.MakeParm(ref oDsWhere, "TRANS_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                CSQLManager.MakeParm(ref oDsWhere, "RELEASED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL_TO);
                CSQLManager.MakeParm(ref oDsWhere, "RELEASED_ON", CEnumerator.DBManager.DataTypes.DATE, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELEASED_ON"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsWhere);

                oList = new List<string>();
                oList.Add(sSet);
                oList.Add(iTransmittalTransId.ToString());

                oListOut = new List<string>();
                oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                          ( int ) CEnumerator.DB_QMS.UPDATE_RELEASE_ATTRIBUTE, oList));

                oDsWhere = new DataSet();
                // RELEASED_ON_SYS gets the current time to the second from GetDate with its second
                // argument true. It is kept separate from RELEASED_ON and has its own statement,
                // UPDATE_RELEASE_SYS_ATTRIBUTE.
                CSQLManager.MakeParm(ref oDsWhere, "RELEASED_ON_SYS", CEnumerator.DBManager.DataTypes.DATE,
                                    oTools.GetDate( CEnumerator.TimeAccuracy.SECONDS , true ), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsWhere);

                oList = new List<string>();
                oList.Add(sSet);
                oList.Add(iTransmittalTransId.ToString());

                oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                          ( int ) CEnumerator.DB_QMS.UPDATE_RELEASE_SYS_ATTRIBUTE, oList));

                // Non-legacy releases also set the workflow-run-started flag on the transmittal
                // master in this same batch.
                if (iLegacy == 0)
                {
                    oList = new List<string>();
                    oList.Add(iTransmittalTransId.ToString());
                    oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                (int)CEnumerator.DB_QMS.SET_HAS_TRANS_WF_RUN_STARTED_FLAG_TRANSMITTAL_MST, oList));
                }

                // The batch always holds at least two statements, so this block always runs. A
                // failure adds ERROR_RELEASIN_TRANSMITTAL and rolls back.
                if (oListOut.Count > 0)
                {
                    if (oDbMananger.ExecuteSQL(oListOut) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES,
                                                                            (int)CEnumerator.Utilities.ERROR_RELEASIN_TRANSMITTAL));
                        return eRetCode;
                    }

                    // Recorded so the flag statement is not queued again near the end of the try.
                    isTransMstUpdated = true;
                }
                
                #endregion

                #region Update the status of the documents, the package and the attached workflows

                // For plan transmittals release the documents which are not in a workflow
                //
                if (iLegacy == 0)
                {
                    // The check uses QUEUE_ID 0 or less and a status other than Released. Each
                    // document gets its own one-row release schema carrying the request's
                    // PROCESS_ID, and the first failed release rolls back the whole transmittal.
                    for (int i = 0; i < oDsTransHdr.Tables["TRANS_DOCS"].Rows.Count; i++)
                    {
                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["IDOC_ID"].ToString(), out iDocId);
                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["QUEUE_ID"].ToString(), out iQueueId);
                        int.TryParse(oDsTransHdr.Tables["TRANS_DOCS"].Rows[i]["DOC_STATUS"].ToString(), out iDocStatus);

                        // A fresh process-details table is made for each document. It receives
                        // errors from oDoc.Release, and the last one made is reused by the plan
                        // workflow step below.
                        oDtErrorLog = new DataTable();
                        oDtErrorLog = oTools.CreateTableProcessDetails();

                        if (iTransCategory == (int)CEnumerator.Transmittal.Plan && iQueueId <= 0 && iDocStatus != (int)CEnumerator.Status.Released)
                        {
                            oDsRelease = new DataSet();
                            oDsRelease = oDoc.GetSchemaRelease();

                            oDRRelease = oDsRelease.Tables["INPUT_MAIN"].NewRow();
                            oDRRelease["PROCESS_ID"] = iProcessId;
                            oDRRelease["IDOC_ID"] = iDocId;

                            oDsRelease.Tables["INPUT_MAIN"].Rows.Add(oDRRelease);
                            oDsRelease.AcceptChanges();

                            if (oDoc.Release(oDsRelease, ref oDtErrorLog, true) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                            {
                                return eRetCode;
                            }
                        }
                    }
                }

                if (iLegacy == 0)
                {
                    // Non-legacy releases look up a package for the transmittal with
                    // GETWKFLTEMPLIDBYSITEOPRID. When one is found, its PACKAGE_ID goes to
                    // CompletePackage in a one-row INPUT_MAIN. The result of that call is not
                    // inspected, so the release continues either way.
                    oList = new List<string>();
                    oList.Add(iTransmittalTransId.ToString());

                    oSqlList = new List<SQL>();
                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PWSP,
                                              ( int ) CEnumerator.DB_PWSP.GETWKFLTEMPLIDBYSITEOPRID), Parameter = oList });

                    oDsSelect = new DataSet();
                    oDsSelect = oDbMananger.GetData(oSqlList, false);

                    if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count > 0)
                    {
                        int iPackageId = -1;

                        oDsFilterDocList = new DataSet();
                        CPackage oPckg = new CPackage(ref moBaton);

                        int.TryParse(oDsSelect.Tables[0].Rows[0]["PACKAGE_ID"].ToString(), out iPackageId);

                        oDsFilterDocList = oPckg.GetSchemaCompletePackage();

                        oDRFilter = oDsFilterDocList.Tables["INPUT_MAIN"].NewRow();
                        oDRFilter["PROCESS_ID"] = 1;
                        oDRFilter["PACKAGE_ID"] = iPackageId;

                        oDsFilterDocList.Tables["INPUT_MAIN"].Rows.Add(oDRFilter);

                        // Complete the package
                        oPckg.CompletePackage(ref oDsFilterDocList);
                    }
                }

                if (iLegacy == 0)
                {
                    oList = new List<string>();
                    oList.Add(iTransmittalTransId.ToString());

                    oSqlList = new List<SQL>();
                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                              ( int ) CEnumerator.DB_QMS.GET_TRANS_WF_RUNS_INFORMATION), Parameter = oList });

                    // Workflow runs tied to the transmittal. With no runs returned, the outward
                    // and plan handling is skipped, and only inward releases go on to the
                    // recipient reassignment branch below.
                    oDsWfRuns = new DataSet();
                    oDsWfRuns = oDbMananger.GetData(oSqlList, false);

                    if (oDsWfRuns != null && oDsWfRuns.Tables.Count > 0 && oDsWfRuns.Tables[0].Rows.Count > 0)
                    {
                        oWf = new CWorkflow(ref moBaton);
                        oWbs = new CWorkBreakdownStructure(ref moBaton);

                        // If the transmittal is normal transmit then hold the workflow
                        if (iTransCategory == (int)CEnumerator.Transmittal.Outward || iTransCategory == (int)CEnumerator.Transmittal.Plan)
                        {
                            // Before any run is processed, outward and plan releases write STATUS
                            // 2 through UPDATE_WF_LCS_PROC_STATE for the transmittal. Inward runs
                            // skip this step.
                            oDsWhere = new DataSet();

                            CSQLManager.MakeParm(ref oDsWhere, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, "2", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsWhere);

                            oList = new List<string>();
                            oList.Add(sSet);
                            oList.Add(iTransmittalTransId.ToString());

                            oListOut = new List<string>();
                            oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                    ( int ) CEnumerator.DB_QMS.UPDATE_WF_LCS_PROC_STATE, oList));


                            if (oListOut.Count > 0 && oDbMananger.ExecuteSQL(oListOut) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                            {
                                return eRetCode;
                            }
                        }

                        // For each run: QUEUE_ID becomes the process id of the routing request,
                        // RUN_ID selects the run, and NEXT_ROUTING_ID is the routing id passed to
                        // CollectInfoForRouting and RUN_ROUTE.
                        for (int j = 0; j < oDsWfRuns.Tables[0].Rows.Count; j++)
                        {
                            int.TryParse(oDsWfRuns.Tables[0].Rows[j]["QUEUE_ID"].ToString(), out iQueueId);
                            int.TryParse(oDsWfRuns.Tables[0].Rows[j]["RUN_ID"].ToString(), out iRunId);
                            int.TryParse(oDsWfRuns.Tables[0].Rows[j]["NEXT_ROUTING_ID"].ToString(), out iRoutingId);

                            oDsWhere = new DataSet();
                            CSQLManager.MakeParm(ref oDsWhere, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                            // WF_TEAM_ID is read from WF_RUN for the run. A failed lookup stops
                            // the release with TRANSMITTAL_DETAILS_NOT_AVAILABLE.
                            if (oDbMananger.GetFieldValue<int>("WF_RUN", "WF_TEAM_ID", ref iWfTeamId, oDsWhere) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                            {

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS,
                                                     ( int ) CEnumerator.Gibraltar.TRANSMITTAL_DETAILS_NOT_AVAILABLE));
                                return eRetCode;
                            }

                            // When the request has ROUTE_REQUIRED "1", or the login is ADMIN, the
                            // run's routing history is searched for a ROUTE_SUB_TYPE 2 entry on
                            // the next routing that was sent to the current login. Its stage id is
                            // read into iDR_WF_RtgHist_StageId.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_REQUIRED"].ToString().Equals("1") ||
                                (moBaton.msLoginName == "ADMIN")
                               )
                            {
                                oDsWhere = new DataSet();

                                CSQLManager.MakeParm(ref oDsWhere, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                CSQLManager.MakeParm(ref oDsWhere, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWfRuns.Tables[0].Rows[j]["NEXT_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                CSQLManager.MakeParm(ref oDsWhere, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, 2.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                CSQLManager.MakeParm(ref oDsWhere, "SENT_TO", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                if (oDbMananger.GetFieldValue<int>("WF_RUN_ROUTING_HISTORY", "SENT_TO_STAGE_ID", ref iDR_WF_RtgHist_StageId, oDsWhere) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                {

                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS,
                                                         ( int ) CEnumerator.Gibraltar.TRANSMITTAL_DETAILS_NOT_AVAILABLE));
                                    return eRetCode;
                                }

                                // No such entry, meaning a stage id of 0 or less: the stage of the
                                // same routing is read again without the login filter. The current
                                // login is then added to that stage as a TO resource through
                                // RUN_MODIFYSTAGERESOURCE, with the ReleaseTransmittal routing
                                // comment.
                                if (iDR_WF_RtgHist_StageId <= 0)
                                {
                                    oDsWhere = new DataSet();

                                    CSQLManager.MakeParm(ref oDsWhere, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                    CSQLManager.MakeParm(ref oDsWhere, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsWfRuns.Tables[0].Rows[j]["NEXT_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                    CSQLManager.MakeParm(ref oDsWhere, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, 2.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                    if (oDbMananger.GetFieldValue<int>("WF_RUN_ROUTING_HISTORY", "SENT_TO_STAGE_ID", ref iDR_WF_RtgHist_StageId, oDsWhere) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {

                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS,
                                                             ( int ) CEnumerator.Gibraltar.TRANSMITTAL_DETAILS_NOT_AVAILABLE));
                                        return eRetCode;
                                    }

                                    oDsReassign = new DataSet();

                                    oWf.GetInputSchema(CEnumerator.Workflow.Operations.ProcessManager_ModifyStageResources, ref oDsReassign);

                                    if (!oDsReassign.Tables["INPUT_MAIN"].Columns.Contains("SKIP_REASSIGN_SECURITY"))
                                    {
                                        oDsReassign.Tables["INPUT_MAIN"].Columns.Add("SKIP_REASSIGN_SECURITY", typeof(int));
                                    }

                                    if (!oDsReassign.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                    {
                                        oDsReassign.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                    }

                                    oDRNewRow = oDsReassign.Tables["INPUT_MAIN"].NewRow();

                                    oDRNewRow["PROCESS_ID"] = iProcessId;
                                    oDRNewRow["RUN_ID"] = iRunId;
                                    oDRNewRow["STAGE_ID"] = iDR_WF_RtgHist_StageId;
                                    oDRNewRow["ROUTING_COMMENTS"] = "This user is added for transmittal release";
                                    oDRNewRow["SKIP_REASSIGN_SECURITY"] = 1;
                                    oDRNewRow["ROUTING_COMMENTS_ID"] = ( int ) CEnumerator.RoutingComment.ReleaseTransmittal;

                                    oDsReassign.Tables["INPUT_MAIN"].Rows.Add(oDRNewRow);
                                    oDsReassign.AcceptChanges();

                                    // INPUT_RESOURCES holds the single added resource. Both its
                                    // row and the INPUT_MAIN row carry iProcessId, and
                                    // ADD_UPDATE_DELETE_REOPEN is 0.
                                    oDRNewRow = oDsReassign.Tables["INPUT_RESOURCES"].NewRow();
                                    oDRNewRow["PROCESS_ID"] = iProcessId;
                                    oDRNewRow["LOGIN_NAME"] = moBaton.msLoginName;
                                    oDRNewRow["RESOURCE_TYPE"] = (int)CEnumerator.RouteSubType.TO;
                                    oDRNewRow["ADD_UPDATE_DELETE_REOPEN"] = 0;

                                    oDsReassign.Tables["INPUT_RESOURCES"].Rows.Add(oDRNewRow);
                                    oDsReassign.AcceptChanges();

                                    if (oWf.WFOperations(CEnumerator.Workflow.Operations.RUN_MODIFYSTAGERESOURCE, ref oDsReassign, null) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {

                                        return eRetCode;
                                    }
                                }
                            }

                            // OBJECT_ID and OBJECT_TYPE say whether the run carries a WBS task or
                            // a document. The type is compared with the codes from
                            // GetObjectTypeCode.
                            int.TryParse(oDsWfRuns.Tables[0].Rows[j]["OBJECT_ID"].ToString(), out iDocumentId);
                            sObjType = oDsWfRuns.Tables[0].Rows[j]["OBJECT_TYPE"].ToString();

                            if (iTransCategory == (int)CEnumerator.Transmittal.Outward)
                            {
                                // Outward task run: the task name is read into sErrorDescription,
                                // which is later passed to FillProcessDetails if routing fails.
                                // The task is issued at the release time, and its
                                // EXPECTED_RECEIVE_BACK_DATE becomes the plan date for the stage
                                // resources. A task with no details stops the release with
                                // InnovaDocs message 258.
                                if (sObjType == CSQLManager.GetObjectTypeCode(CEnumerator.Objects.TASK, CEnumerator.Modules.WBS))
                                {
                                    oDsSet = new DataSet();

                                    CSQLManager.MakeParm(ref oDsSet, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDocumentId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                    oDbMananger.GetFieldValue<string>("WBS_DETAILS", "TASK_NAME", ref sErrorDescription, oDsSet);

                                    if (oWbs.IssueTask(iDocumentId, dtCurrTime) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {

                                        return eRetCode;
                                    }

                                    oList = new List<string>();
                                    oList.Add(iDocumentId.ToString());
                                    oDsWBSTask = new DataSet();
                                    oSqlList = new List<SQL>();
                                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                            ( int ) CEnumerator.DB_WBS.GET_WBS_TASK_DETAILS_BY_TASKID), Parameter = oList });
                                    oDsWBSTask = oDbMananger.GetData(oSqlList, false);

                                    if (oDsWBSTask != null && oDsWBSTask.Tables.Count > 0 && oDsWBSTask.Tables[0].Rows.Count > 0)
                                    {
                                        DateTime.TryParse(oDsWBSTask.Tables[0].Rows[0]["EXPECTED_RECEIVE_BACK_DATE"].ToString(), out dtPlanDate);
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.InnovaDocs, 258));
                                        return eRetCode;
                                    }
                                }

                                // Outward document run: the document number is read for error
                                // reports, and IssueDocument is called here whatever the
                                // document's current status. The document's
                                // EXPECTED_RECEIVE_BACK_DATE from DOC_INFO becomes the plan date,
                                // and a failed read stops the release.
                                if (sObjType == CSQLManager.GetObjectTypeCode(CEnumerator.Objects.DOC, CEnumerator.Modules.InnovaDocs))
                                {
                                    oDsSet = new DataSet();

                                    CSQLManager.MakeParm(ref oDsSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDocumentId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                    oDbMananger.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref sErrorDescription, oDsSet);

                                    if (oDoc.IssueDocument(iDocumentId, dtCurrTime) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {
                                        return eRetCode;
                                    }

                                    oDsWhere = new DataSet();

                                    CSQLManager.MakeParm(ref oDsWhere, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDocumentId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                    if (oDbMananger.GetFieldValue<DateTime>("DOC_INFO", "EXPECTED_RECEIVE_BACK_DATE", ref dtPlanDate, oDsWhere) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {

                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS,
                                                             ( int ) CEnumerator.Gibraltar.TRANSMITTAL_DETAILS_NOT_AVAILABLE));
                                        return eRetCode;
                                    }
                                }

                                // Routing happens unless ROUTE_REQUIRED is "2". The run is moved
                                // on with RUN_ROUTE, using the details that CollectInfoForRouting
                                // places in oDsWfHdr: WF_DETAILS, STAGE_DETAILS and MAIL_DETAILS,
                                // whose first rows are read, and all RESOURCE_DETAILS rows.
                                if (!oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTE_REQUIRED"].ToString().Equals("2"))
                                {
                                    //Add the document to the workflow
                                    //
                                    if (oWf.CollectInfoForRouting(iRoutingId, ref oDsWfHdr, iTransmittalTransId) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {
                                        return eRetCode;
                                    }

                                    // The RUN_ROUTE schema supplies INPUT_MAIN, INPUT_STAGES,
                                    // INPUT_RESOURCES and INPUT_ROBOS, each filled below with rows
                                    // for this run.
                                    oDsAddDoc = new DataSet();

                                    oWf.GetInputSchema(CEnumerator.Workflow.Operations.RUN_ROUTE, ref oDsAddDoc);

                                    oDRAddDoc = oDsAddDoc.Tables["INPUT_MAIN"].NewRow();

                                    // PROCESS_ID is the run's queue id on every table of the
                                    // routing input. It ties the main row, the stage row, the
                                    // resources and any imported INPUT_ROBOS rows together.
                                    oDRAddDoc["PROCESS_ID"] = iQueueId;
                                    oDRAddDoc["RUN_ID"] = iRunId;
                                    oDRAddDoc["ROUTING_ID"] = iRoutingId;
                                    oDRAddDoc["ROUTING_SUB_ID"] = oDsWfHdr.Tables["WF_DETAILS"].Rows[0]["ROUTING_SUB_ID"];
                                    oDsAddDoc.Tables["INPUT_MAIN"].Rows.Add(oDRAddDoc);
                                    oDsAddDoc.AcceptChanges();

                                    if (!oDsAddDoc.Tables["INPUT_STAGES"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                    {
                                        oDsAddDoc.Tables["INPUT_STAGES"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                    }

                                    oDRAddDoc = oDsAddDoc.Tables["INPUT_STAGES"].NewRow();

                                    oDRAddDoc["PROCESS_ID"] = iQueueId;
                                    oDRAddDoc["STAGE_ID"] = oDsWfHdr.Tables["STAGE_DETAILS"].Rows[0]["STAGE_ID"];
                                    oDRAddDoc["APPROVAL_OF_STAGE"] = oDsWfHdr.Tables["STAGE_DETAILS"].Rows[0]["APPROVAL_OF_PARALLEL_STAGES"];
                                    oDRAddDoc["STAGE_TYPE"] = oDsWfHdr.Tables["STAGE_DETAILS"].Rows[0]["STAGE_TYPE"];
                                    // A non-empty mail subject becomes the task text for both the
                                    // next stage and its CC users; otherwise the fixed text
                                    // "Transmittal Released" is used. The mail message likewise
                                    // becomes the routing comment, and only the fixed comment also
                                    // gets a ROUTING_COMMENTS_ID.
                                    if (oDsWfHdr.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"].ToString().Length != 0)
                                    {

                                        oDRAddDoc["TASK_FOR_NEXT_STAGE"] = oDsWfHdr.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"];
                                        oDRAddDoc["TASK_FOR_NEXT_STAGE_CC_USER"] = oDsWfHdr.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"];
                                    }
                                    else
                                    {
                                        oDRAddDoc["TASK_FOR_NEXT_STAGE"] = "Transmittal Released";
                                        oDRAddDoc["TASK_FOR_NEXT_STAGE_CC_USER"] = "Transmittal Released";
                                    }
                                    oDRAddDoc["IS_FINAL_TRANSMITTAL"] = 0;

                                    if (oDsWfHdr.Tables["MAIL_DETAILS"].Rows[0]["MESSAGE"].ToString().Length != 0)
                                    {
                                        oDRAddDoc["ROUTING_COMMENTS"] = oDsWfHdr.Tables["MAIL_DETAILS"].Rows[0]["MESSAGE"];
                                    }
                                    else
                                    {
                                        oDRAddDoc["ROUTING_COMMENTS"] = "Transmittal Released";
                                        oDRAddDoc["ROUTING_COMMENTS_ID"] = ( int ) CEnumerator.RoutingComment.TransmittalReleased;
                                    }


                                    oDsAddDoc.Tables["INPUT_STAGES"].Rows.Add(oDRAddDoc);
                                    oDsAddDoc.AcceptChanges();

                                    // Rows of the caller's INPUT_ROBOS whose QUEUE_ID equals this
                                    // run's queue id are copied into the routing input. The filter
                                    // is a DataTable.Select expression built from the integer id.
                                    if ( oDsInput.Tables.Contains("INPUT_ROBOS"))
                                    {
                                        oDRSelect = oDsInput.Tables["INPUT_ROBOS"].Select("QUEUE_ID = " + iQueueId);
                                        foreach (DataRow oDRRobo in oDRSelect)
                                        {
                                            oDsAddDoc.Tables["INPUT_ROBOS"].ImportRow(oDRRobo);
                                        }
                                    }
                                
                                    oDsAddDoc.AcceptChanges();                                           
                                    oDsAddDoc.AcceptChanges();

                                    // Each RESOURCE_DETAILS row becomes one resource, carrying its
                                    // stage, login, route sub type and sequence.
                                    for (int i = 0; i < oDsWfHdr.Tables["RESOURCE_DETAILS"].Rows.Count; i++)
                                    {
                                        oDRResource = oDsAddDoc.Tables["INPUT_RESOURCES"].NewRow();

                                        oDRResource["PROCESS_ID"] = iQueueId;
                                        oDRResource["STAGE_ID"] = oDsWfHdr.Tables["RESOURCE_DETAILS"].Rows[i]["STAGE_ID"];
                                        oDRResource["LOGIN_NAME"] = oDsWfHdr.Tables["RESOURCE_DETAILS"].Rows[i]["LOGIN_NAME"];
                                        oDRResource["RESOURCE_TYPE"] = oDsWfHdr.Tables["RESOURCE_DETAILS"].Rows[i]["ROUTE_SUB_TYPE"];
                                        oDRResource["SEQUENCE"] = oDsWfHdr.Tables["RESOURCE_DETAILS"].Rows[i]["SEQUENCE"];

                                        // PLAN_DATE is attached only when the plan date is today
                                        // or later, compared with GetDate at day accuracy.
                                        // dtPlanDate starts at DateTime.MinValue, and an
                                        // unparsable task date also leaves MinValue, so in those
                                        // cases no PLAN_DATE is set.
                                        if (dtPlanDate >= Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.DAYS)))
                                        {
                                            oDRResource["PLAN_DATE"] = dtPlanDate;
                                        }

                                        oDsAddDoc.Tables["INPUT_RESOURCES"].Rows.Add(oDRResource);

                                    }
                                    oDsAddDoc.AcceptChanges();

                                    // A routing failure does not return at once. The last message
                                    // in moBaton.Messages is recorded in the caller's
                                    // PROCESS_DETAILS with the object type, the id and the name
                                    // read earlier. hyperlinkissue is then cleared and the loop
                                    // goes on to the next run.
                                    if (oWf.WFOperations(CEnumerator.Workflow.Operations.RUN_ROUTE, ref oDsAddDoc, oShortMessages) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {

                                        if (sObjType == CSQLManager.GetObjectTypeCode(CEnumerator.Objects.DOC, CEnumerator.Modules.InnovaDocs))
                                        {
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"],
                                                                          iProcessId,
                                                                          "Release Transmittal",
                                                                          CEnumerator.Objects.DOC,
                                                                          iDocumentId,
                                                                          sErrorDescription,
                                                                          CEnumerator.ReturnCode.WRN_GENERAL_ERROR,
                                                                          moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                                                          -1,
                                                                          CEnumerator.ErrorType.DETAILED_ERROR_WITH_SOLUTION);
                                        }
                                        else
                                        {
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"],
                                                                          iProcessId,
                                                                          "Release Transmittal",
                                                                          CEnumerator.Objects.TASK,
                                                                          iDocumentId,
                                                                          sErrorDescription,
                                                                          CEnumerator.ReturnCode.WRN_GENERAL_ERROR,
                                                                          moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                                                          -1,
                                                                          CEnumerator.ErrorType.DETAILED_ERROR_WITH_SOLUTION);
                                        }

                                        hyperlinkissue = false;
                                    }

                                    // RUN_ROUTE can hand back MAIL_IDS on its main row. A
                                    // non-empty comma list is parsed to integers and stored with
                                    // that row's PROCESS_ID. For example, "12,15" for queue 40
                                    // adds an entry with process 40 and mail ids 12 and 15. A
                                    // non-numeric piece makes int.Parse throw, which ends in the
                                    // catch block and a rollback.
                                    if (oDsAddDoc.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                                    {
                                        string mailIds = oDsAddDoc.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"].ToString();

                                        if (!string.IsNullOrEmpty(mailIds))
                                        {
                                            List<int> mailIdsList = mailIds.Split(',').ToList().ConvertAll(int.Parse);
                                            oBMR.internalMailIds.Add(new InternalMailId()
                                            {
                                                PROCESS_ID = Convert.ToInt32(oDsAddDoc.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()),
                                                mailIds = mailIdsList
                                            });
                                        }
                                    }
                                }
                            }

                            // Plan run, reached only while no routing has failed. A task run
                            // releases each attached document that is not yet released and then
                            // completes the task. A document run releases the document if it is
                            // not already released.
                            if (iTransCategory == (int)CEnumerator.Transmittal.Plan && hyperlinkissue)
                            {

                                //Update the status of the object in the workflow
                                if (sObjType == CSQLManager.GetObjectTypeCode(CEnumerator.Objects.TASK, CEnumerator.Modules.WBS))
                                {
                                    // Release the documents attached to the task
                                    oList = new List<string>();
                                    // GET_TASK_OBJECTS_BY_TASK_ID must return at least one object;
                                    // otherwise InnovaDocs message 301 stops the release.
                                    oList.Add(iDocumentId.ToString());
                                    oSqlList = new List<SQL>();
                                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                            ( int ) CEnumerator.DB_WBS.GET_TASK_OBJECTS_BY_TASK_ID), Parameter = oList });

                                    oDsSelect = new DataSet();
                                    oDsSelect = oDbMananger.GetData(oSqlList, false);

                                    if (oDsSelect == null || oDsSelect.Tables.Count < 1 || oDsSelect.Tables[0].Rows.Count < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.InnovaDocs, 301));
                                        return eRetCode;
                                    }

                                    oDsRelease = null;
                                    oDsRelease = new DataSet();
                                    oDsRelease = oDoc.GetSchemaRelease();

                                    for (int k = 0; k < oDsSelect.Tables[0].Rows.Count; k++)
                                    {
                                        // The release schema is reused. Each document gets one
                                        // row, is released on its own, and the rows are then
                                        // cleared so the next call sees only the next document.
                                        // Rows whose DOC_STATUS does not parse are skipped, just
                                        // like released ones.
                                        if (int.TryParse(oDsSelect.Tables[0].Rows[k]["DOC_STATUS"].ToString(), out iDocStatus) && iDocStatus != (int)CEnumerator.Status.Released)
                                        {
                                            oDRRelease = oDsRelease.Tables["INPUT_MAIN"].NewRow();
                                            oDRRelease["PROCESS_ID"] = iProcessId;
                                            oDRRelease["IDOC_ID"] = oDsSelect.Tables[0].Rows[k]["OBJECT_ID"];

                                            oDsRelease.Tables["INPUT_MAIN"].Rows.Add(oDRRelease);
                                            oDsRelease.AcceptChanges();

                                            if (oDoc.Release(oDsRelease, ref oDtErrorLog, true) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                            {
                                                return eRetCode;
                                            }

                                            oDsRelease.Tables["INPUT_MAIN"].Rows.Clear();
                                        }
                                    }

                                    oDsWhere = new DataSet();

                                    //Update the task status to Completed
                                    CSQLManager.MakeParm(ref oDsWhere, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDocumentId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                    // The task is completed only if its current STATUS is not
                                    // already Completed, with NEED_RELEASED_OBJECT set to 0 on the
                                    // request. A failed status read stops the release with
                                    // ERROR_COMPLETING_TASK.
                                    if (oDbMananger.GetFieldValue<int>("WBS_DETAILS", "STATUS", ref iTaskStatus, oDsWhere) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {

                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS,
                                                             ( int ) CEnumerator.Gibraltar.ERROR_COMPLETING_TASK));
                                        return eRetCode;
                                    }

                                    if (iTaskStatus != (int)CEnumerator.Status.Completed)
                                    {
                                        oDsCompleteTask = new DataSet();

                                        oDsCompleteTask = oWbs.GetSchemaCompleteTask();

                                        oDRCompleteTask = oDsCompleteTask.Tables["INPUT_MAIN"].NewRow();


                                        oDRCompleteTask["PROCESS_ID"] = iProcessId;
                                        oDRCompleteTask["TASK_ID"] = iDocumentId;
                                        oDRCompleteTask["NEED_RELEASED_OBJECT"] = 0;

                                        oDsCompleteTask.Tables["INPUT_MAIN"].Rows.Add(oDRCompleteTask);
                                        oDsCompleteTask.AcceptChanges();

                                        if (oWbs.CompleteTask(oDsCompleteTask) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                        {
                                            return eRetCode;
                                        }
                                    }

                                }

                                if (sObjType == CSQLManager.GetObjectTypeCode(CEnumerator.Objects.DOC, CEnumerator.Modules.InnovaDocs))
                                {
                                    oDsWhere = new DataSet();

                                    CSQLManager.MakeParm(ref oDsWhere, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDocumentId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                                    // Document run: the status is read from DOC_INFO at this
                                    // point. A failed read stops the release with
                                    // ERROR_MOVING_DOCUMENT, and a document not yet released is
                                    // released with a one-row schema.
                                    if (oDbMananger.GetFieldValue<int>("DOC_INFO", "DOC_STATUS", ref iDocStatus, oDsWhere) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                    {

                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS,
                                                             ( int ) CEnumerator.Gibraltar.ERROR_MOVING_DOCUMENT));
                                        return eRetCode;
                                    }

                                    if (iDocStatus != (int)CEnumerator.Status.Released)
                                    {
                                        oDsDocRelease = new DataSet();

                                        oDsDocRelease = oDoc.GetSchemaRelease();

                                        oDRDocRelease = oDsDocRelease.Tables["INPUT_MAIN"].NewRow();


                                        oDRDocRelease["PROCESS_ID"] = iProcessId;
                                        oDRDocRelease["IDOC_ID"] = iDocumentId;

                                        oDsDocRelease.Tables["INPUT_MAIN"].Rows.Add(oDRDocRelease);
                                        oDsDocRelease.AcceptChanges();

                                        if (oDoc.Release(oDsDocRelease, ref oDtErrorLog, false) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                        {
                                            return eRetCode;
                                        }
                                    }


                                }
                            }
                        }

                        // After all runs, any routing failure returns the error. This rolls back
                        // the whole release, including the runs that routed successfully.
                        if (!hyperlinkissue)
                        {
                            return eRetCode;
                        }

                        // Send a mail with the attachments
                        //
                        oMail = new CMail(ref moBaton);

                        // Mail ids from routing go back to the caller. With more than one routed
                        // entry, ManageBatchMail combines them and the reply's ids are split into
                        // batch mail ids and plain mail ids. With exactly one entry, its first
                        // mail id is written straight to MAIL_IDS.
                        if (oBMR != null && oBMR.internalMailIds != null && oBMR.internalMailIds.Count > 0)
                        {
                            if (oBMR.internalMailIds.Count > 1)
                            {
                                oBatchMailReply = oMail.ManageBatchMail(oBMR).ToList();

                                if (oBatchMailReply != null && oBatchMailReply.Count > 0)
                                {
                                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                                    {
                                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_IDS", typeof(string));
                                    }

                                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BATCH_MAIL_IDS"))
                                    {
                                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("BATCH_MAIL_IDS", typeof(string));
                                    }

                                    oListBatchMailIds = new List<int>();
                                    oListMailIds = new List<int>();
                                    // Each reply's internalBatchMail entries go to the batch list
                                    // when batchMailId has a value, and to the plain list
                                    // otherwise.
                                    for (int i = 0; i < oBatchMailReply.Count; i++)
                                    {
                                        for (int j = 0; j < oBatchMailReply[i].internalBatchMail.Count; j++)
                                        {
                                            if (oBatchMailReply[i].internalBatchMail[j].batchMailId.HasValue)
                                            {
                                                oListBatchMailIds.Add(oBatchMailReply[i].internalBatchMail[j].batchMailId.Value);


                                            }
                                            else
                                            {
                                                oListMailIds.Add(oBatchMailReply[i].internalBatchMail[j].mailId);


                                            }

                                        }
                                    }
                                    // Ids are de-duplicated and comma-joined. BATCH_MAIL_IDS is
                                    // written when there is any batch id, and MAIL_IDS only when
                                    // there is none. For example, batch ids 7 and 7 plus plain id
                                    // 12 give BATCH_MAIL_IDS "7" and leave MAIL_IDS unset.
                                    if (oListBatchMailIds.Count > 0)
                                    {
                                        sBatchMailIds = string.Join(",", oListBatchMailIds.Distinct());
                                        sBatchMailIds = sBatchMailIds.TrimEnd(',');


                                    }
                                    if (oListMailIds.Count > 0)
                                    {
                                        sMailIds = string.Join(",", oListMailIds.Distinct());
                                        sMailIds = sMailIds.TrimEnd(',');


                                    }
                                    if (!string.IsNullOrEmpty(sBatchMailIds))
                                    {

                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["BATCH_MAIL_IDS"] = sBatchMailIds;
                                    }
                                    else
                                    {

                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"] = sMailIds;
                                    }

                                }
                            }
                            else
                            {
                                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                                {
                                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_IDS", typeof(string));
                                }

                                // Only the first id of the single entry is written, even when that
                                // entry holds several mail ids.
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"] = oBMR.internalMailIds[0].mailIds[0];

                            }
                        }

                        if (oShortMessages != null && oShortMessages.Count > 0)
                        {
                            CShortMessage oShortMessage = new CShortMessage(ref moBaton);
                        }

                    }
                    else if (iTransCategory == (int)CEnumerator.Transmittal.Inward)
                    {

                        // Inward release with no workflow runs returned. Three queries keyed by
                        // transmittal id run in one GetData call. Their results decide whether
                        // transmittal recipients are assigned to workflow stages and supply the
                        // runs and stages to change.
                        oWf = new CWorkflow(ref moBaton);

                        oDsRecipients = new DataSet();
                    
                        oList = new List<string>();
                        oSqlList = new List<SQL>();

                        oList.Add(iTransmittalTransId.ToString());

                        oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                    ( int ) CEnumerator.DB_QMS.GET_DOC_ID_FROM_TRANS), Parameter = oList });

                        oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                    ( int ) CEnumerator.DB_QMS.GET_QUEUE_ID_FROM_TRANS), Parameter = oList });

                        oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                    ( int ) CEnumerator.DB_QMS.HAS_WF_ASSOCIATED_WITH_TRANS_FOR_UPDATE), Parameter = oList });

                        oDsRecipients = oDbMananger.GetData(oSqlList, false);

                        // ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE is taken from the first row of the
                        // first result, or from the second result when the first is empty. A value
                        // of "1" turns the assignment on.
                        if (oDsRecipients != null && oDsRecipients.Tables.Count > 0)
                        {
                            if (oDsRecipients.Tables[0].Rows.Count > 0)
                            {
                                if (oDsRecipients.Tables[0].Rows[0]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"].ToString() == "1")
                                {
                                    bAssignTransmittalRecipientsToWfStage = true;
                                }
                            }
                            else if (oDsRecipients.Tables[1].Rows.Count > 0)
                            {
                                if (oDsRecipients.Tables[1].Rows[0]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"].ToString() == "1")
                                {
                                    bAssignTransmittalRecipientsToWfStage = true;
                                }
                            }

                            // For each run and stage in the third result, two workflow queries run
                            // together: COUNT_MAIL_RECIPIENTS_OF_UPDATE_TRANS comes back as table
                            // 0 and GET_TRANS_DETAILS_BY_STAGE_ID_FOR_TRANS as table 1. Each list
                            // is used both to format its SQL text and as its parameters.
                            if (bAssignTransmittalRecipientsToWfStage && oDsRecipients.Tables[2].Rows.Count > 0)
                            {
                                for (int j = 0; j < oDsRecipients.Tables[2].Rows.Count; j++)
                                {
                                    oSqlList = new List<SQL>();

                                    oList = new List<string>();

                                    oList.Add("");
                                    oList.Add("");
                                    oList.Add(iTransmittalTransId.ToString());
                                    oList.Add(oDsRecipients.Tables[2].Rows[j]["RUN_ID"].ToString());
                                    oList.Add(oDsRecipients.Tables[2].Rows[j]["STAGE_ID"].ToString());

                                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Workflow,
                                                                ( int ) CEnumerator.DB_Workflow.COUNT_MAIL_RECIPIENTS_OF_UPDATE_TRANS, oList), Parameter = oList });

                                    oList = new List<string>();

                                    oList.Add("");
                                    oList.Add("");
                                    oList.Add(oDsRecipients.Tables[2].Rows[j]["RUN_ID"].ToString());
                                    oList.Add(oDsRecipients.Tables[2].Rows[j]["STAGE_ID"].ToString());

                                    oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Workflow,
                                                                ( int ) CEnumerator.DB_Workflow.GET_TRANS_DETAILS_BY_STAGE_ID_FOR_TRANS, oList), Parameter = oList });

                                    if (oSqlList.Count > 0)
                                    {
                                        oDsResult = new DataSet();
                                        oDsResult = oDbMananger.GetData(oSqlList, false);

                                        if (oDsResult != null && oDsResult.Tables.Count > 0)
                                        {

                                            oDsReassignInput = new DataSet();
                                            if (oWf.GetInputSchema(CEnumerator.Workflow.Operations.ProcessManager_ModifyStageResources, ref oDsReassignInput) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                            {
                                                return eRetCode;
                                            }

                                            if (!oDsReassignInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_REASSIGN_SECURITY"))
                                            {
                                                oDsReassignInput.Tables["INPUT_MAIN"].Columns.Add("SKIP_REASSIGN_SECURITY", typeof(int));
                                            }

                                            if (!oDsReassignInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                                            {
                                                oDsReassignInput.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                                            }

                                            // Table 1 rows become resources under process 1 with
                                            // ADD_UPDATE_DELETE_REOPEN set to 2. Table 0 rows
                                            // become resources under process 2 with that code set
                                            // to 0. Both main rows name the same run and stage,
                                            // use the UserReassigned comment, and set
                                            // MAIL_REQUIRED to 0.
                                            if (oDsResult.Tables[1].Rows.Count > 0)
                                            {
                                                oDRReassign = oDsReassignInput.Tables["INPUT_MAIN"].NewRow();

                                                oDRReassign["PROCESS_ID"] = 1;
                                                oDRReassign["RUN_ID"] = oDsRecipients.Tables[2].Rows[j]["RUN_ID"].ToString();
                                                oDRReassign["STAGE_ID"] = oDsRecipients.Tables[2].Rows[j]["STAGE_ID"].ToString();
                                                oDRReassign["ROUTING_COMMENTS"] = "User reassigned.";
                                                oDRReassign["MAIL_REQUIRED"] = 0;
                                                oDRReassign["SKIP_REASSIGN_SECURITY"] = 1;
                                                oDRReassign["ROUTING_COMMENTS_ID"] = (int)CEnumerator.RoutingComment.UserReassigned;

                                                oDsReassignInput.Tables["INPUT_MAIN"].Rows.Add(oDRReassign);

                                                for (int k = 0; k < oDsResult.Tables[1].Rows.Count; k++)
                                                {
                                                    oDRReassign = oDsReassignInput.Tables["INPUT_RESOURCES"].NewRow();

                                                    oDRReassign["PROCESS_ID"] = 1;
                                                    oDRReassign["LOGIN_NAME"] = oDsResult.Tables[1].Rows[k]["LOGIN_NAME"].ToString();
                                                    oDRReassign["RESOURCE_TYPE"] = oDsResult.Tables[1].Rows[k]["ROUTE_SUB_TYPE"].ToString();
                                                    oDRReassign["ADD_UPDATE_DELETE_REOPEN"] = 2;

                                                    oDsReassignInput.Tables["INPUT_RESOURCES"].Rows.Add(oDRReassign);
                                                    oDsReassignInput.AcceptChanges();
                                                }
 
                                            }

                                            if (oDsResult.Tables[0].Rows.Count > 0)
                                            {
                                                oDRReassign = oDsReassignInput.Tables["INPUT_MAIN"].NewRow();

                                                oDRReassign["PROCESS_ID"] = 2;
                                                oDRReassign["RUN_ID"] = oDsRecipients.Tables[2].Rows[j]["RUN_ID"].ToString();
                                                oDRReassign["STAGE_ID"] = oDsRecipients.Tables[2].Rows[j]["STAGE_ID"].ToString();
                                                oDRReassign["ROUTING_COMMENTS"] = "User reassigned.";
                                                oDRReassign["MAIL_REQUIRED"] = 0;
                                                oDRReassign["SKIP_REASSIGN_SECURITY"] = 1;
                                                oDRReassign["ROUTING_COMMENTS_ID"] = (int)CEnumerator.RoutingComment.UserReassigned;

                                                oDsReassignInput.Tables["INPUT_MAIN"].Rows.Add(oDRReassign);

                                                for (int k = 0; k < oDsResult.Tables[0].Rows.Count; k++)
                                                {
                                                    oDRReassign = oDsReassignInput.Tables["INPUT_RESOURCES"].NewRow();

                                                    oDRReassign["PROCESS_ID"] = 2;
                                                    oDRReassign["LOGIN_NAME"] = oDsResult.Tables[0].Rows[k]["LOGIN_NAME"].ToString();
                                                    oDRReassign["RESOURCE_TYPE"] = oDsResult.Tables[0].Rows[k]["ROUTE_SUB_TYPE"].ToString();
                                                    oDRReassign["ADD_UPDATE_DELETE_REOPEN"] = 0;

                                                    oDsReassignInput.Tables["INPUT_RESOURCES"].Rows.Add(oDRReassign);
                                                    oDsReassignInput.AcceptChanges();
                                                }

                                            }

                                            // The change is sent only when at least one main row
                                            // was built. WFProcess is called with its last
                                            // argument true. A failure only sets
                                            // bAddAsynFailTaskRes and leaves the release to
                                            // commit.
                                            if (oDsReassignInput != null && oDsReassignInput.Tables["INPUT_MAIN"] != null && oDsReassignInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                                            {
                                                if (oWf.WFProcess(CEnumerator.Workflow.Operations.RUN_MODIFYSTAGERESOURCE, ref oDsReassignInput, true) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                                                {
                                                    bAddAsynFailTaskRes = true;
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The per-document "released" updates queued in AllSqlList run now, after the
                // header update and all workflow work. A failure rolls back everything.
                if (AllSqlList.Count > 0 && oDbMananger.ExecuteSQL(AllSqlList) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                {
                    return eRetCode;
                }
                #endregion

                // A RELEASE_AGAIN value of "0" logs a first release; any other value logs a
                // re-release.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RELEASE_AGAIN"].ToString().Equals("0"))
                {

                    LogOperation(CEnumerator.LogOperations.Release, iTransmittalTransId, "Transmittal released.");
                }
                else
                {
                    LogOperation(CEnumerator.LogOperations.Release, iTransmittalTransId, "Transmittal Rereleased");
                }

                // Changes users security flow to Document creation
                //
                if (oDoc.CreateDocUserOriginAccess(iTransmittalTransId, (int)CEnumerator.Desktop.TRANSMITTALS) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                {
                    // A failure of CreateDocUserOriginAccess, called with the transmittal id and
                    // the TRANSMITTALS desktop code, returns the error and rolls back. A failure
                    // of the TRANS_INDEPENDENT access call that follows does the same.
                    return eRetCode;
                }

                // Creator Independent Security Access
                //
                if (CreateTransmitalUserOriginAccess(iTransmittalTransId, (int)CEnumerator.Departments.TRANS_INDEPENDENT) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                {
                    return eRetCode;
                }

                // The workflow-run-started flag is set here only for a non-legacy release whose
                // header batch did not run. A failure adds the same error message as the header
                // batch.
                if (iLegacy == 0 && !isTransMstUpdated)
                {
                    oListOut = new List<string>();
                    oList = new List<string>();

                    oList.Add(iTransmittalTransId.ToString());

                    oListOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.QMS,
                                                (int)CEnumerator.DB_QMS.SET_HAS_TRANS_WF_RUN_STARTED_FLAG_TRANSMITTAL_MST, oList));

                    if (oListOut.Count > 0 && oDbMananger.ExecuteSQL(oListOut) == CEnumerator.ReturnCode.WRN_GENERAL_ERROR)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES,
                                                            (int)CEnumerator.Utilities.ERROR_RELEASIN_TRANSMITTAL));
                        return eRetCode;
                    }
                }

                // Commit inside the try. eDBRetCode is reset before committing, so the finally
                // block sees no open transaction and does nothing more. A failed commit is logged
                // and the method returns the error without attempting a rollback.
                if (eDBRetCode == CEnumerator.ReturnCode.WRN_SUCCESS)
                {
                    eDBRetCode = CEnumerator.ReturnCode.WRN_TRANSACTION_NOT_SUPPORTED;

                    if (oDbMananger.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.WRN_SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : Release" + "\t" + " Transaction Commit Failed", null);
                        eRetCode = CEnumerator.ReturnCode.WRN_GENERAL_ERROR;
                        return eRetCode;
                    }
                }

                // Work after the commit: for non-legacy releases, CHECK_REQ_FOR_XCHNG is queried
                // with the transmittal id, and any row starts an exchange request for the
                // transmittal.
                if (iLegacy == 0)
                {
                    oDsCBR = new DataSet();

                    oList = new List<string>();
                    oList.Add(iTransmittalTransId.ToString());

                    oDsCBR = oDbMananger.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WRSX,
                                        (int)CEnumerator.DB_WRSX.CHECK_REQ_FOR_XCHNG,
                                        oList), false);

                    if (oDsCBR != null && oDsCBR.Tables.Count > 0 &&
                        oDsCBR.Tables[0].Rows.Count > 0)
                    {
                        // The request gets its own copy of the baton and runs on a separate task
                        // that is not awaited. Neither its outcome nor any exception it raises
                        // changes this method's return code.
                        CBaton oTempBaton = oCopyUtility.CopyBaton(moBaton);
                        oWrenchXchnage = new CWrenchXchange(ref oTempBaton);
                        oXchangeDetail = new XchangeDetail();
                        oXchangeDetail.OPERATION_ID = 0;
                        oXchangeDetail.OBJECT_TYPE = 13;
                        oXchangeDetail.OBJECT_ID = iTransmittalTransId;

                        Task.Factory.StartNew(() =>
                        {
                            oWrenchXchnage.CreateXchangeRequest(oXchangeDetail, true);
                        });
                    }
                }

                // Final result: plain success, or success with an event error when the inward
                // stage reassignment failed.
                if (bAddAsynFailTaskRes)
                {
                    eRetCode = CEnumerator.ReturnCode.WRN_SUCCESS_WITH_EVENT_ERROR;
                }
                else
                {
                    eRetCode = CEnumerator.ReturnCode.WRN_SUCCESS;
                }

            }

            catch ( Exception Ex )
            {
                // An exception leaves eRetCode at WRN_GENERAL_ERROR, so the finally block rolls
                // back the transaction if it is still open. The exception text is passed into the
                // GENERAL_EXCEPTION message.
                oMsgParams = new List<string>();
                oMsgParams.Add( Ex.Message );
                moBaton.Messages.Add( CMsgManager.GetMessage( CEnumerator.Modules.QMS,
                                      ( int ) CEnumerator.Gibraltar.GENERAL_EXCEPTION, oMsgParams ) );
            }
            finally
            {
                // A rollback happens only when a transaction was begun and is still open. A failed
                // rollback is logged and the result stays an error.
                if ( eRetCode == CEnumerator.ReturnCode.WRN_GENERAL_ERROR )
                {
                    if ( eDBRetCode == CEnumerator.ReturnCode.WRN_SUCCESS )
                    {
                        eDBRetCode = CEnumerator.ReturnCode.WRN_TRANSACTION_NOT_SUPPORTED;

                        if ( oDbMananger.DBTransaction( CEnumerator.DBManager.DBTransactionCode.Rollback ) != CEnumerator.ReturnCode.WRN_SUCCESS )
                        {
                            oTools.TransactionErrorLogger( "Method Name : Release" + "\t" + " Transaction Rollback Failed", null );
                            eRetCode = CEnumerator.ReturnCode.WRN_GENERAL_ERROR;
                        }
                    }
                }
                else if ( eDBRetCode == CEnumerator.ReturnCode.WRN_SUCCESS )
                {
                    // Commits a transaction that is still open when the result is not an error.
                    eDBRetCode = CEnumerator.ReturnCode.WRN_TRANSACTION_NOT_SUPPORTED;

                    if ( oDbMananger.DBTransaction( CEnumerator.DBManager.DBTransactionCode.Commit ) != CEnumerator.ReturnCode.WRN_SUCCESS )
                    {
                        oTools.TransactionErrorLogger( "Method Name : Release" + "\t" + " Transaction Commit Failed", null );
                        eRetCode = CEnumerator.ReturnCode.WRN_GENERAL_ERROR;

                    }

                }

                oDiag.WrenchDiagnosis( CEnumerator.DiagnosisTrigger.Exit );    // log exit //

                // deconstruct
                oDiag = null;
                // References are dropped in the finally block, so they are cleared on every exit
                // path, early returns included.
                oDbMananger = null;
                oTools = null;
                oDoc = null;
                oWf = null;
                oWbs = null;
                oDsWhere = null;
                oDsTransHdr = null;
                oDsSelect = null;
                oDsInputMain = null;
                oDsRelease = null;
                oDsWfRuns = null;
                oDsReassign = null;
                oDsWfHdr = null;
                oDsAddDoc = null;
                oDsCompleteTask = null;
                oDsDocRelease = null;
                oDRDocRelease = null;
                oDRCompleteTask = null;
                oDRAddDoc = null;
                oDRNewRow = null;
                oDRRelease = null;
                oDRReassign = null;
                oDRResource = null;
                oDtErrorLog = null;
                oListOut = null;
                oList = null;
                oMsgParams = null;
                oDsDocCheck = null;
                oDsDocInfo = null;
                oDsFilterDocList = null;
                oMail = null;
                oDsWBSTask = null;
                oShortMessages = null;
                oSqlList = null;
                AllSqlList = null;
                oDsCBR = null;
            }

            return eRetCode;

        }

        #endregion

    }
}
