/*
 * Processes a batch of document replace requests row by row, decides whether the current login may
 * view a document, and loads the inherited properties of a source object. All three methods share
 * the instance's baton, which carries the login name, user id and the message list that errors are
 * added to. Each method brackets its work with diagnostics Start and End triggers, firing End in
 * finally so it also runs on early returns. BulkReplace writes each row's status and messages back
 * into the caller's DataSet. ValidateGetDocumentDetails grants access only when layered SQL yields
 * CAN_VIEW 1.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using System.Linq;

namespace PelvaNix
{
    public partial class CDocument
    {

        #region Functions
      
        /// <summary>
        /// Runs Replace once per INPUT_MAIN row, each time on a single-process DataSet cut from the
        /// input by that row's PROCESS_ID. The outcome goes into the row's _PROCESS_STATUS_ and
        /// _NUCLEUS_ERROR_MESSAGE_ columns, so the caller's DataSet doubles as the result. iRetVal
        /// starts as Failed, which is what comes back for empty input.
        /// </summary>
        public CEnumerator.ReturnCode BulkReplace(DataSet oDsInput)
        {

            CDiagnostics oCDiag = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failed;

            List<string> oListError = null;
            string sErrorMessage = string.Empty;

            int iProcessId = -1;

            DataSet oDsProcessInput = new DataSet();
            CTools oCTools = new CTools(ref this.moBaton);

            CUtility oCUtility = new CUtility(ref this.moBaton);

            DataSet oCurrDs = new DataSet();
            DataSet oBulkOpDs = new DataSet();

            DataTable oDtProcessDetails = null;
            DataSet oUpdateBulkDs = null;
            DataRow oUpdateBulkOpDr = null;

            DataRow[] oDrPendingForProccess;


            // Overall batch outcome sent to the bulk-operation record; it keeps this starting
            // value until every row has been processed.
            int iBulkProcessStatus = -5;

            int iBulkOpId = -1;
            int iTotCount = -1;

            try
            {
                // trigger start
                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Null input, input with no tables, or an INPUT_MAIN with no rows is rejected with
                // INVALID_PARAMETERS, and the method returns the initial Failed.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables["INPUT_MAIN"].Rows.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.MessageNumber.INVALID_PARAMETERS, messageType: CEnumerator.MessageType.Error));
                }
                else
                {
                    // Both result columns are added only when absent, so a DataSet already
                    // returned by an earlier call can be passed in again.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_") == false)
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(int));

                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_") == false)
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));

                    oCTools = new CTools(ref this.moBaton);

                    // PROCESS_DETAILS must exist before the loop because each row's details are
                    // merged into it. Its schema comes from CTools.CreateTableProcessDetails.
                    if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDtProcessDetails = new DataTable();
                        oDtProcessDetails = oCTools.CreateTableProcessDetails();
                        oDsInput.Tables.Add(oDtProcessDetails);
                    }

                    iTotCount = oDsInput.Tables["INPUT_MAIN"].Rows.Count;
                    // Only the first row's BULK_OPERATION_ID is read, and the whole batch counts
                    // as one bulk operation. A missing column leaves iBulkOpId at -1, and an
                    // unparsable value sets it to 0 through TryParse. Either case, or any value of
                    // 0 or less, turns off all progress reporting.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOpId);

                        if (iBulkOpId > 0)
                        {
                            // Records the batch size on the bulk-operation record before any row
                            // runs. PROCESS_ID is set to 1 in each of these update rows.
                            oUpdateBulkDs = new DataSet();
                            oUpdateBulkDs = oCUtility.GetSchemaBulkOperation();

                            oUpdateBulkOpDr = oUpdateBulkDs.Tables["INPUT_MAIN"].NewRow();
                            oUpdateBulkOpDr["PROCESS_ID"] = 1;
                            oUpdateBulkOpDr["BULK_OPERATION_ID"] = iBulkOpId;
                            oUpdateBulkOpDr["TOTAL_COUNT"] = iTotCount;
                            oUpdateBulkDs.Tables["INPUT_MAIN"].Rows.Add(oUpdateBulkOpDr);
                            oCUtility.UpdateBulkOperation(oUpdateBulkDs);
                        }
                    }

                    // Rows are processed strictly in order. A row whose Replace returns a failure
                    // code does not stop the loop; it only marks that row's status.
                    for (int index = 0; index < oDsInput.Tables["INPUT_MAIN"].Rows.Count; index++)
                    {
                        // An unparsable PROCESS_ID becomes 0, TryParse's failure value, and is
                        // still passed to GetSingleProcessInputData.
                        Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[index]["PROCESS_ID"].ToString(), out iProcessId);
                        oDsProcessInput = oCTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInput, true);

                        // Bulk process
                        if (iBulkOpId > 0)
                        {
                            iRetVal = this.Replace(oDsProcessInput);

                            oUpdateBulkDs = new DataSet();
                            oUpdateBulkDs = oCUtility.GetSchemaBulkOperation();

                            oUpdateBulkOpDr = oUpdateBulkDs.Tables["INPUT_MAIN"].NewRow();
                            oUpdateBulkOpDr["PROCESS_ID"] = 1;
                            oUpdateBulkOpDr["BULK_OPERATION_ID"] = iBulkOpId;
                            // Progress is reported as a one-based count after each row. For
                            // example, 4 rows send 1, 2, 3 and 4 in turn.
                            oUpdateBulkOpDr["PROCESS_COUNT"] = index + 1;
                            oUpdateBulkDs.Tables["INPUT_MAIN"].Rows.Add(oUpdateBulkOpDr);

                            oCUtility.UpdateBulkOperation(oUpdateBulkDs);
                        }
                        else
                        {
                            iRetVal = this.Replace(oDsProcessInput);
                        }

                        // collecting messages
                        sErrorMessage = string.Empty;
                        // ManageMessage gathers the messages for this process id into
                        // sErrorMessage. The baton's list is then cleared so the next row's
                        // messages are not mixed in with this row's.
                        oCTools.ManageMessage(iProcessId, ref sErrorMessage);
                        oDsInput.Tables["INPUT_MAIN"].Rows[index]["_PROCESS_STATUS_"] = (int)iRetVal;
                        oDsInput.Tables["INPUT_MAIN"].Rows[index]["_NUCLEUS_ERROR_MESSAGE_"] = sErrorMessage;
                        oDsProcessInput.AcceptChanges();

                        this.moBaton.Messages.Clear();

                        // The single-process DataSet gets the same status and message, so merging
                        // it back below carries them together with any other changes Replace made
                        // to its row.
                        if (!oDsProcessInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                            oDsProcessInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));

                        oDsProcessInput.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)iRetVal;

                        if (!oDsProcessInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                            oDsProcessInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));

                        oDsProcessInput.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sErrorMessage;

                        // Merging folds the processed row, and any PROCESS_DETAILS rows it
                        // produced, back into the caller's tables.
                        oDsInput.Tables["INPUT_MAIN"].Merge(oDsProcessInput.Tables["INPUT_MAIN"]);

                        if (oDsProcessInput.Tables.Contains("PROCESS_DETAILS"))
                            oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsProcessInput.Tables["PROCESS_DETAILS"]);
                    }


                    oDrPendingForProccess = null;
                    // Rows whose status differs from Successfull decide the batch outcome: none
                    // gives Successfull, all gives Failed, and a mix gives PartiallySuccessfull.
                    // For example, 3 rows with 1 failure give PartiallySuccessfull.
                    oDrPendingForProccess = oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + ((int)CEnumerator.ReturnCode.Successfull).ToString());

                    if (oDrPendingForProccess.Length == 0)
                        iBulkProcessStatus = (int)CEnumerator.ReturnCode.Successfull;
                    else if (oDrPendingForProccess.Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        iBulkProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    else
                        iBulkProcessStatus = (int)CEnumerator.ReturnCode.PartiallySuccessfull;

                    // The final status is posted only for a bulk operation, and only after
                    // progress has reached the total count.
                    if (iBulkOpId > 0)
                    {
                        oUpdateBulkDs = new DataSet();
                        oUpdateBulkDs = oCUtility.GetSchemaBulkOperation();

                        oUpdateBulkOpDr = oUpdateBulkDs.Tables["INPUT_MAIN"].NewRow();
                        oUpdateBulkOpDr["PROCESS_ID"] = 1;
                        oUpdateBulkOpDr["BULK_OPERATION_ID"] = iBulkOpId;
                        oUpdateBulkOpDr["PROCESS_STATUS"] = iBulkProcessStatus;
                        oUpdateBulkDs.Tables["INPUT_MAIN"].Rows.Add(oUpdateBulkOpDr);
                        oCUtility.UpdateBulkOperation(oUpdateBulkDs);
                    }

                    // The return value is set to Successfull only when every row's status equals
                    // 1. Otherwise iRetVal keeps the code that Replace returned for the last row
                    // processed.
                    if (oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ = 1").Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        iRetVal = CEnumerator.ReturnCode.Successfull;
                }


            }
            catch (Exception oExp)
            {
                // Any exception stops the batch, and rows not yet reached keep whatever status
                // they had. The exception text is added as ERROR_OCCURRED and Failed is returned;
                // the finally block still fires the End trigger.
                iRetVal = CEnumerator.ReturnCode.Failed;
                oListError = new List<string>();
                oListError.Add(oExp.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.MessageNumber.ERROR_OCCURRED, oListError, CEnumerator.MessageType.Error));
                return iRetVal;
            }
            finally
            {
                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiag = null;
                oDsProcessInput = null;
                oCTools = null;
                sErrorMessage = string.Empty;
                oListError = null;
                oCUtility = null;
                oUpdateBulkOpDr = null;
                oUpdateBulkDs = null;
                oDrPendingForProccess = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Decides whether the current login may see document idocId. It returns Successfull when
        /// allowed, and Failed, with a permission-denied or error message on the baton, when not.
        /// </summary>
        public CEnumerator.ReturnCode ValidateGetDocumentDetails(int idocId)
        {

            CDiagnostics oCDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oCDbManager = null;
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failed;
            List<string> oListError = null;
            List<string> oListParameters = null;

            int iRestrictDocVisiiblityToUser = 0;
            bool bIsGranted = true;
            string sDataSecurity = string.Empty;

            DataSet oCDSQueryResult = null;
            string sSqlQuery = string.Empty;

            CEnumerator.ReturnCode iRetVal1 = CEnumerator.ReturnCode.Failed;
            int iCanView = 0;
            int iResetCanView = -1;
            int iShowProjIndependentDocs = -1;
            string sSqlSecurity = string.Empty;
            int iRestrictOriginWiseDocAccess = 0;
            try
            {
                // trigger start
                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if ( idocId < 1 )
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.MessageNumber.INVALID_PARAMETERS, messageType: CEnumerator.MessageType.Error));
                }
                else
                {
                    // The logins ADMIN and SYSTEM, compared after trimming and upper-casing,
                    // bypass every check below. The finally block still fires the End trigger for
                    // them.
                    if (this.moBaton.msLoginName.ToUpper().Trim() == "ADMIN")
                        return CEnumerator.ReturnCode.Successfull;


                    if (this.moBaton.msLoginName.ToUpper().Trim() == "SYSTEM")
                        return CEnumerator.ReturnCode.Successfull;

                    oCDbManager = new CDBManager(ref this.moBaton);
                    oCDSQueryResult = new DataSet();
                    // A failed read of the origin flag is treated as 0, so origin-wise restriction
                    // applies only when the read succeeds and returns 1.
                    iRetVal1 = oCDbManager.GetFieldValue("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iRestrictOriginWiseDocAccess, null);
                    if (iRetVal1 != CEnumerator.ReturnCode.Successfull)
                        iRestrictOriginWiseDocAccess = 0;

                    if (iRestrictOriginWiseDocAccess == 1)
                    {
                        oListParameters = new List<string>(); ;
                        oListParameters.Add(idocId.ToString());
                        oListParameters.Add(this.moBaton.iUserId.ToString()); ;
                        // With origin restriction on, the PACKAGE_ORIGIN query for this document
                        // and user id must return at least one row. An empty or missing result
                        // denies access at once, skipping all later checks.
                        sSqlQuery = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.SQLBank.PACKAGE_ORIGIN, oListParameters);
                        oCDSQueryResult = oCDbManager.GetData(sSqlQuery, false);
                        if (oCDSQueryResult == null || oCDSQueryResult.Tables.Count == 0 || oCDSQueryResult.Tables[0].Rows.Count == 0)
                        {
                            bIsGranted = false;
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.MessageNumber.ORIGINS_PERM_DENIED, messageType: CEnumerator.MessageType.Error));
                            return CEnumerator.ReturnCode.Failed;
                        }
                    }

                    // checking security
                    iRetVal1 = oCDbManager.GetFieldValue("SYS_CONFIG", "RESTRICT_DOC_VISIBLITY_TO_USER", ref iRestrictDocVisiiblityToUser, null);
                    // Same fallback as for the origin flag: an unread visibility flag means no
                    // per-user restriction.
                    if (iRetVal1 != CEnumerator.ReturnCode.Successfull)
                        iRestrictDocVisiiblityToUser = 0;
                    
                    oListParameters = new List<string>();
                    List<string> oListSQLIds = new List<string>();

                    oListParameters.Add(this.moBaton.msLoginName);
                    // Only the ENABLE_PROJ_SECURITY and SHOW_PROJ_INDEPENDENT_DOCS fields of the
                    // login's configuration are kept. If no row comes back, both stay -1, which
                    // later counts as not enabled.
                    oListSQLIds.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_RESOURCE, (int)CEnumerator.SQLBank.GET_CONFIGURATION_INFO, oListParameters), "ENABLE_PROJ_SECURITY,SHOW_PROJ_INDEPENDENT_DOCS"));
                    oCDSQueryResult = new DataSet();
                    oCDSQueryResult = oCDbManager.GetData(oListSQLIds, false);
                    if (oCDSQueryResult != null && oCDSQueryResult.Tables.Count > 0 && oCDSQueryResult.Tables[0].Rows.Count > 0)
                    {
                        Int32.TryParse(oCDSQueryResult.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjIndependentDocs);
                        // iResetCanView holds ENABLE_PROJ_SECURITY, and a value of 1 switches on
                        // the project-security query parts below.
                        Int32.TryParse(oCDSQueryResult.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iResetCanView);
                    }

                    if (iRestrictDocVisiiblityToUser == 1)
                    {
                        // Project security builds a fragment keyed on DOC_INFO.ORDER_ID for this
                        // login. It is nested into the next template as a parameter, so its single
                        // quotes are first swapped for the *_NCS_SINGLE_QUOTES_* token.
                        if (iResetCanView == 1)
                        {
                            oListParameters = new List<string>();
                            oListParameters.Add("DOC_INFO.ORDER_ID");
                            oListParameters.Add(this.moBaton.msLoginName);

                            sDataSecurity = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_DATA_SECURITY, (int)DataSecurity.CEnumerator.ObjectSecuritySQLIds.GET_PROJECT_SECURITY_QRY, oListParameters);

                            sDataSecurity = sDataSecurity.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        }

                        oListParameters = new List<string>();
                        oListParameters.Add(this.moBaton.msLoginName);
                        oListParameters.Add(sDataSecurity);
                        // When visibility is not restricted, this is skipped and sSqlSecurity
                        // stays empty, so the basic document query runs with no security clause.
                        sSqlSecurity = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_DATA_SECURITY, (int)DataSecurity.CEnumerator.ObjectSecuritySQLIds.GET_DOCINFO_ALL_ORDER_SECURITY_QRY, oListParameters);
                        sSqlSecurity = sSqlSecurity.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                    }

                    oListParameters = new List<string>();

                    oListParameters.Add(sSqlSecurity);
                    oListParameters.Add(idocId.ToString());

                    // The third parameter of SELECT_DOC_INFO_BASIC is empty when visibility is
                    // restricted and "1" otherwise. Together with an empty security string, "1"
                    // marks the unrestricted path.
                    if(iRestrictDocVisiiblityToUser == 1)
                        oListParameters.Add(string.Empty);
                    else
                        oListParameters.Add("1");
                    sSqlQuery = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.SQLBank.SELECT_DOC_INFO_BASIC, oListParameters);

                    // With project security on, the basic query is quote-escaped and wrapped in a
                    // CAN_VIEW template. When SHOW_PROJ_INDEPENDENT_DOCS is 1, the chosen variant
                    // also admits project-independent documents.
                    if (iResetCanView == 1)
                    {
                        oListParameters = new List<string>();
                        oListParameters.Add(sSqlQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        oListParameters.Add(this.moBaton.msLoginName);

                        if (iShowProjIndependentDocs == 1)
                        {
                            sSqlQuery = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_DATA_SECURITY, (int)DataSecurity.CEnumerator.ObjectSecuritySQLIds.GET_MOD_CAN_VIEW_PROJ_INDEP, oListParameters);
                        }
                        else
                        {
                            sSqlQuery = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_DATA_SECURITY, (int)DataSecurity.CEnumerator.ObjectSecuritySQLIds.GET_MOD_CAN_VIEW, oListParameters);
                        }
                    }

                    oCDSQueryResult = new DataSet();
                    oCDSQueryResult = oCDbManager.GetData(sSqlQuery, false);
                    if (oCDSQueryResult != null && oCDSQueryResult.Tables.Count > 0 && oCDSQueryResult.Tables[0].Rows.Count > 0)
                    {
                        // iCanView starts at 0, so an empty result or an unparsable CAN_VIEW
                        // denies access just as an explicit 0 does.
                        Int32.TryParse(oCDSQueryResult.Tables[0].Rows[0]["CAN_VIEW"].ToString(), out iCanView);
                    }

                    if (iCanView != 1)
                    {
                        bIsGranted = false;
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.MessageNumber.DOCS_PERM_DENIED, messageType: CEnumerator.MessageType.Error));
                    }

                    if (bIsGranted)
                        iRetVal = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception oExp)
            {
                iRetVal = CEnumerator.ReturnCode.Failed;
                oListError = new List<string>();
                oListError.Add(oExp.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.MessageNumber.ERROR_OCCURRED, oListError, CEnumerator.MessageType.Error));
            }
            finally
            {
                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiag = null;
                oCDbManager = null;
                oListError = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Loads the inherited properties of the object identified by type and id into oDsResult,
        /// replacing whatever DataSet the caller passed in.
        /// </summary>
        public CEnumerator.ReturnCode GetObjectPropertiesInherits(int iSourceObjectType, int iSouceObjectId, ref DataSet oDsResult)
        {
            CDiagnostics oCDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oCDbManager = null;
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failed;
            List<string> oListError = null;
            List<string> oListParameters = null;
            
            try
            {
                // trigger start
                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Input is rejected only when the id is below 1 and the type is also below -2. For
                // example, id 0 with type 5 passes and is still queried.
                if (iSouceObjectId < 1 && iSourceObjectType < -2)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.MessageNumber.INVALID_PARAMETERS, messageType: CEnumerator.MessageType.Error));
                }
                else
                {                  

                    oCDbManager = new CDBManager(ref this.moBaton);
                    oListParameters = new List<string>(); ;
                    oListParameters.Add(iSouceObjectId.ToString());
                    oListParameters.Add(iSourceObjectType.ToString()); ;

                    oDsResult = new DataSet();
                    // Successfull is returned whenever GetData completes, however many rows come
                    // back, so callers inspect oDsResult themselves.
                    oDsResult = oCDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.SQLBank.SELECT_OBJ_PROPERTIES_INHERITS, oListParameters), false);
                    iRetVal = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception oExp)
            {
                iRetVal = CEnumerator.ReturnCode.Failed;
                oListError = new List<string>();
                oListError.Add(oExp.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.MessageNumber.ERROR_OCCURRED, oListError, CEnumerator.MessageType.Error));
            }
            finally
            {
                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiag = null;
                oCDbManager = null;
                oListError = null;
            }

            return iRetVal;
        }



        #endregion

    }
   
}
