/*
 * Handles three steps for a document: deciding whether an approval status code may be added,
 * describing and checking the check-in input table, and saving the current revision as a numbered
 * version and then trimming old versions. Every method builds its helpers (CDBManager, CTools,
 * CDiagnostics and others) over the shared moBaton and reports problems by adding to
 * moBaton.Messages while returning a bool or a ReturnCode. Each method logs the diagnosis Start
 * trigger on entry and the End trigger in its finally block, so End is logged on early returns and
 * exceptions too. CreateDocVersion writes the new version row first and only then, unless told not
 * to, calls RemoveDocVersion, which deletes rows and queues vault files for DeleteFile.
 * GetSchemaCheckin declares the INPUT_MAIN columns that ValidateDataCheckin later requires by
 * name, so the two column lists must change together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;


namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// This function validates whether Approval Status Code can be added to the docID.
        /// </summary>
        /// <param name="iDocID">Doc ID</param>
        /// <returns>true or false</returns>
        private bool CanAddApprovalStatusCode(int iDocID)
        {
            // Returns true when the operation is allowed and false otherwise. A document ID below
            // 1 throws, and because there is no catch the exception reaches the caller after the
            // finally block runs. A document with no info row returns false with a DOC_ID_MISSING
            // message. Inside the method bCanCheckin acts as a denial flag: true means refuse, and
            // the returned bCheckInFlag is its negation.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            bool bCheckInFlag = false;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CWorkflow oCWorkflow = new CWorkflow(ref moBaton);
            System.Data.DataSet oDsTaskSteps;
            int iTaskStepCnt = -1;
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            int iIsExternalUser = -1;
            int iResult = -1;
            bool bCanCheckin = false;
            System.Data.DataSet oDsGetIsInternalusers = null;
            System.Collections.Generic.List<string> olsParam = null;
            System.Collections.Generic.List<SQL> olsSQL = null;
            System.Data.DataSet oDsDocInfo = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iDocID < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOC_MGMT_ERROR_CODES.DOC_ID_MISSING));
                }

                olsParam = new List<string>(); olsParam.Add(iDocID.ToString());
                olsSQL = new List<SQL>();
                olsSQL.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM.GET_DOC_INFO_ASC_CONFIG),
                    Parameter = olsParam
                });
                oDsDocInfo = new System.Data.DataSet();
                // The DataSet created on the line above is replaced by whatever GetData returns,
                // so the null check below still applies; the query is GET_DOC_INFO_ASC_CONFIG with
                // the document ID as its only parameter.
                oDsDocInfo = oDBManager.GetData(olsSQL);
                if ((oDsDocInfo == null) || (oDsDocInfo.Tables.Count < 1) || (oDsDocInfo.Tables[0].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOC_MGMT_ERROR_CODES.DOC_ID_MISSING), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    return bCheckInFlag;
                }
                // int.TryParse sets iResult to 0 when the column is empty or not numeric, so an
                // unreadable setting follows the same restricted path as an explicit 0. Any other
                // number skips both checks below and leaves bCanCheckin false, so the method
                // returns true.
                int.TryParse(oDsDocInfo.Tables[0].Rows[0][CEnumerator.Document.DocProperties.CAN_UPDATE_ASC_WITHOUT_RELEASE_TRANS.ToString()].ToString(), out iResult);
                if (iResult == 0) // can_update_asc_without_release_trans = 0
                {

                    //Checking whether external user can perform check-in with released status.

                    olsParam = new List<string>(); olsParam.Add(iDocID.ToString());
                    olsSQL = new List<SQL>();
                    olsSQL.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.Document.WF_SQL_QUERY_MAP_ENUM.IS_ASC_ON_DOC),
                        Parameter = olsParam
                    });
                    oDsTaskSteps = new System.Data.DataSet();
                    oDsTaskSteps = oDBManager.GetData(olsSQL);
                    // The denial flag is set when any of these holds: no result table, no row, a
                    // CNT that is not an integer, or a count below 1. For example CNT "0" adds the
                    // USER_CAN_NOT_PERFORM_ADD_APPROVAL_STATUS_CODE_OPERATION message and sets the
                    // flag, while CNT "2" leaves the flag false.
                    if ((oDsTaskSteps == null) || (oDsTaskSteps.Tables.Count < 1) || (oDsTaskSteps.Tables[0].Rows.Count < 1) ||
                        (int.TryParse(oDsTaskSteps.Tables[0].Rows[0]["CNT"].ToString(), out iTaskStepCnt) == false) || (iTaskStepCnt < 1))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOC_MGMT_ERROR_CODES.USER_CAN_NOT_PERFORM_ADD_APPROVAL_STATUS_CODE_OPERATION), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        bCanCheckin = true;
                    }

                }

                // This block runs only when the login has NoAccess for EditDelete on the document
                // and the setting read above is 0. Users with edit rights keep whatever the count
                // check decided. When the block runs it assigns bCanCheckin outright, which
                // overwrites the value the count check set.
                if ((oCSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, iDocID, CEnumerator.Document.Security.EditDelete, moBaton.msLoginName) == CEnumerator.SecurityAccess.NoAccess) && (iResult == 0))
                {
                    oDsGetIsInternalusers = new System.Data.DataSet(); // Will hold information about the user
                    // IsActiveUser fills the dataset through the ref argument, and only the
                    // IS_EXTERNAL column of its first row is read below.
                    oCWorkflow.IsActiveUser(iDocID, CEnumerator.Objects.DOCUMENT, moBaton.msLoginName, ref oDsGetIsInternalusers, false);
                    // IS_ACTIVE will always be 1 because this function is called when task is 'Under Review' or 'Checked Out'
                    // To detect whether user is external or internal, we need to check IS_EXTERNAL column
                    if ((oDsGetIsInternalusers != null) && (oDsGetIsInternalusers.Tables.Count > 0) && (oDsGetIsInternalusers.Tables[0].Rows.Count > 0) &&
                    (int.TryParse(oDsGetIsInternalusers.Tables[0].Rows[0]["IS_EXTERNAL"].ToString(), out iIsExternalUser)) && (iIsExternalUser == 1))
                    {
                        // Only IS_EXTERNAL equal to 1 clears the denial flag, so an external user
                        // without edit rights is allowed. An empty result, a non-numeric value or
                        // any other number sets the flag.
                        bCanCheckin = false;
                    }
                    else // user not in users table, user is a internal user. Therefore check in approver access.
                    {
                        bCanCheckin = true;
                    }
                }

                // Worked case: the setting is 0, CNT is 0 and the user has edit rights, so the
                // flag stays true and the method returns false. With the setting at 1 the flag
                // stays false and the method returns true.
                if (!bCanCheckin)
                {
                    bCheckInFlag = true;
                }
            }
            finally
            {
                // cleanup
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oDBManager = null;
                oCWorkflow = null;
                oCSecurity = null;
                oDsGetIsInternalusers = null;
                oDsTaskSteps = null;
                olsParam = null;
            }
            return bCheckInFlag;
        }
        /// <summary>
        /// This function gets the input schema required for the function containing batch process on DOC_MGMT.CheckinOnly.
        /// </summary>
        /// <returns>System.Data.DataSet</returns>
        private DataSet GetSchemaCheckin()
        {
            // Returns a DataSet with a single empty INPUT_MAIN table for the CheckinOnly batch;
            // callers add one row per check-in request. There is no catch, so an exception from
            // AddInputDataColumn reaches the caller after the End trigger is logged.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable oInputDataTable = null;
            System.Data.DataSet oDsDatSetFuncInput = new System.Data.DataSet();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);
                #region INPUT_MAIN
                oInputDataTable = new DataTable();
                oInputDataTable.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column whose fourth argument is true, and it is made the
                // table's primary key further down.
                oTools.AddInputDataColumn(ref oInputDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, true, true, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "TEMP_FILE_URL", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "COMMENTS", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "SOURCE_LOCATION", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "FILE_COMPOSITION", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "ORIGINAL_F_NAME", CEnumerator.DBManager.DataTypes.String, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "FILE_TYPE", CEnumerator.DBManager.DataTypes.String, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "FILE_LAST_MODIFIED_ON", CEnumerator.DBManager.DataTypes.DateTime, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "IS_PUBLISHED", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "IS_ENCRYPTED", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "NEW_FILE_ID", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "MANAGE_PRESERVED_FILE", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "LCS_CODE", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "REV_NO_VALUE", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                // USER_REV_NO_STATUS is the only column given a non-null fifth argument, the
                // string "0".
                oTools.AddInputDataColumn(ref oInputDataTable, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Number, false, false, "0", null, null, false, false, 0);
                // The GPS latitude and longitude use the Currency data type and altitude uses
                // Float, while GPS_LOCATION is a string.
                oTools.AddInputDataColumn(ref oInputDataTable, "GPS_LATITUDE", CEnumerator.DBManager.DataTypes.Currency, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "GPS_LONGITUDE", CEnumerator.DBManager.DataTypes.Currency, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "GPS_ALTITUDE", CEnumerator.DBManager.DataTypes.Float, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oInputDataTable, "GPS_LOCATION", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);

                oDsDatSetFuncInput.Tables.Add(oInputDataTable);
                // Setting PrimaryKey makes the DataTable reject a null PROCESS_ID or a second row
                // with the same PROCESS_ID, so each request in a batch needs a distinct ID.
                oDsDatSetFuncInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsDatSetFuncInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                #endregion
            }
            finally
            {
                // cleanup
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oInputDataTable = null;
            }
            return oDsDatSetFuncInput;
        }
        /// <summary>
        /// This function checks if the input data set has all the required columns according to the schema and 
        /// also checks for the data type and mandatory fields
        /// </summary>
        /// <param name="oDsInput">System.Data.DataSet</param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateDataCheckin(DataSet oDsInput)
        {
            // Returns Normal or Error and does not throw. The null-input and no-table guards throw
            // NucleusException, but the catch turns any exception into Error plus an
            // UNHANDLED_EXCEPTION message that carries the exception text. So the DATA_REQUIRED
            // and OBJECT_INPUT_EMPTY texts reach the caller only as that parameter.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eStatus = CEnumerator.ReturnCode.Normal;
            string sInputTableNames = string.Empty;
            string sMandatoryColumns = string.Empty;
            string sNullableColumns = string.Empty;
            List<CMessage> olsCMessages = null;
            List<string> olsStrMsgParams = null; // used for parameterised message framing
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOC_MGMT_ERROR_CODES.DATA_REQUIRED));
                }
                if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.FILEMGMT, (int)CEnumerator.FileManager.FILE_MGMT_ERROR_CODES.OBJECT_INPUT_EMPTY));
                }

                CTools oTools = new CTools(ref moBaton);
                olsCMessages = new List<CMessage>();
                sInputTableNames = "INPUT_MAIN";

                // These are the first eighteen schema columns, in the order GetSchemaCheckin
                // declares them. REV_NO_VALUE, USER_REV_NO_STATUS and the four GPS columns exist
                // in the schema but are not listed here. The list is comma-separated with no
                // spaces.
                sMandatoryColumns = "PROCESS_ID,FILE_ID,REV_NO_INDEX,USER_REV_NO_INDEX,USER_REV_NO_VALUE,TEMP_FILE_URL,COMMENTS,SOURCE_LOCATION,FILE_COMPOSITION,ORIGINAL_F_NAME,FILE_TYPE,FILE_LAST_MODIFIED_ON,IS_PUBLISHED,IS_ENCRYPTED,NEW_FILE_ID,MANAGE_PRESERVED_FILE,LCS_CODE,USER_REV_SERIES_ID";
                // These four mandatory columns are passed as the nullable list alongside the
                // mandatory list.
                sNullableColumns = "PROCESS_ID,FILE_ID,ORIGINAL_F_NAME,FILE_COMPOSITION";
                //Check all the input tables for mandatory columns
                if (oTools.ValidateInputDataTable(CEnumerator.Modules.DOCMGMT, ref olsCMessages, ref oDsInput, sInputTableNames, sMandatoryColumns, sNullableColumns) == false)
                {
                    // Only a false return changes the status. The messages ValidateInputDataTable
                    // wrote into olsCMessages stay there until the finally block moves them.
                    eStatus = CEnumerator.ReturnCode.Error;
                }
            }
            catch (System.Exception Ex)
            {
                eStatus = CEnumerator.ReturnCode.Error;
                olsStrMsgParams = new List<string>();
                olsStrMsgParams.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOC_MGMT_ERROR_CODES.UNHANDLED_EXCEPTION, olsStrMsgParams), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // This runs on every exit, so validation messages reach moBaton.Messages both
                // after a false return and after an exception thrown partway through validation.
                if (olsCMessages != null && olsCMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(olsCMessages);
                }

                // cleanup
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                olsCMessages = null;
                olsStrMsgParams = null;
            }

            return eStatus;
        }


        public CEnumerator.ReturnCode CreateDocVersion(int iDocID, bool bManageOldVersions = true)
        {
            // Saves the document's current revision as a version row, advances VERSION_NO and,
            // when bManageOldVersions is true, trims old versions. It adds its own message for a
            // missing document, an unset native server ID and any exception. An ExecuteSQL or
            // RemoveDocVersion failure returns Error without a message from this method. Passing
            // false leaves every older version in place.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Normal;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> olsStrMsgParams = null;
            DataSet oDataSet = new DataSet();
            List<string> olsParam = new List<string>();
            List<CEnumerator.Document.DocumentProperties> olsFilterFields = new List<CEnumerator.Document.DocumentProperties>();
            List<string> olsSql = new List<string>();
            CDBManager oDBManager = new CDBManager(ref moBaton);// Database Manager
            CTools oTools = new CTools(ref moBaton);
            int iIntRevNo = -1;
            int iVersionNo = -1;
            int iFileID = -1;
            string sFilename = string.Empty;
            string sVibSourceUrl = string.Empty;
            int iDefaultServerID = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                olsParam = new List<string>(); olsParam.Add(iDocID.ToString());
                // Here the parameter list goes to GetSQL, and the SQL string it returns is handed
                // to GetData. CanAddApprovalStatusCode instead passes SQL objects that carry a
                // separate Parameter list.
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM.GET_DOC_SINGLE_ROW, olsParam), false);
                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOC_MGMT_ERROR_CODES.INVALID_DOC), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    eReturnCode = CEnumerator.ReturnCode.Error;
                    return eReturnCode;
                }
                // TryParse stores 0 for an empty or non-numeric value, so a NULL VERSION_NO or
                // INT_REV_NO is passed to the insert as 0.
                int.TryParse(oDataSet.Tables[0].Rows[0][CEnumerator.Document.DocProperties.FILE_ID.ToString()].ToString(), out iFileID);
                int.TryParse(oDataSet.Tables[0].Rows[0][CEnumerator.Document.DocProperties.VERSION_NO.ToString()].ToString(), out iVersionNo);
                int.TryParse(oDataSet.Tables[0].Rows[0][CEnumerator.Document.DocProperties.INT_REV_NO.ToString()].ToString(), out iIntRevNo);

                if (iDocID > 0)
                {
                    // This runs after the document row is confirmed and before the server check,
                    // so it happens even when the NATIVE_SERVER_ID check below then stops with
                    // Error.
                    ResolveVersionConflict(iDocID);
                }
                // NATIVE_SERVER_ID in SYS_CONFIG must be a positive integer. A read error, 0 or a
                // negative value stops the method before any write and reports
                // FILE_NATIVE_SERVER_ID_NOT_SET.
                if ((oDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iDefaultServerID, null) == CEnumerator.ReturnCode.Error) || iDefaultServerID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEMGMT, (int)CEnumerator.FileManager.FILE_MGMT_ERROR_CODES.FILE_NATIVE_SERVER_ID_NOT_SET), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    eReturnCode = CEnumerator.ReturnCode.Error;
                    return eReturnCode;
                }

                //Copy the latest file with new VERSION_NO
                olsParam = new List<string>(); olsParam.Add(iDocID.ToString());
                // The insert gets doc ID, INT_REV_NO, VERSION_NO and server ID in that order. All
                // of these values were read before the VERSION_NO update queued next, so the
                // version row records the numbers as they stood before the update.
                olsParam.Add(iIntRevNo.ToString());
                olsParam.Add(iVersionNo.ToString());
                olsParam.Add(iDefaultServerID.ToString());
                olsSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM.INSERT_DOC_INFO_VER, olsParam));

                olsParam = new List<string>(); olsParam.Add(iDocID.ToString());
                olsSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM.UPDATE_DOC_INFO_VERSION_NO, olsParam));

                // Both statements go to ExecuteSQL as one list with the insert first. A failure
                // returns Error before any pruning is tried.
                if (oDBManager.ExecuteSQL(olsSql) == CEnumerator.ReturnCode.Error)
                {
                    eReturnCode = CEnumerator.ReturnCode.Error;
                    return eReturnCode;
                }
                // Pruning runs only after the new version row is written, so the row just inserted
                // is part of what RemoveDocVersion sees when it counts.
                if (bManageOldVersions)
                {
                    if (RemoveDocVersion(iDocID) == CEnumerator.ReturnCode.Error)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Error;
                        return eReturnCode;
                    }
                }
            }
            catch (System.Exception ex)
            {
                eReturnCode = CEnumerator.ReturnCode.Error;
                olsStrMsgParams = null;
                olsStrMsgParams = new List<string>();
                olsStrMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOC_MGMT_ERROR_CODES.UNHANDLED_EXCEPTION, olsStrMsgParams), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);


            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                olsStrMsgParams = null;
                oDataSet = null;
                olsParam = null;
                olsFilterFields = null;
                olsSql = null;
                oDBManager = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// This function removes one by one the last created VERSION_NO so as to maintain the number of versions set for a particular doc type,
        /// where the number of versions is taken from the NUMBER_OF_VERSIONS row of the DOC_TYPE table
        /// </summary>
        /// <param name="iDocID">Int</param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode RemoveDocVersion(int iDocID)
        {
            // Trims one document's versions to the limit held in NUMBER_OF_VERSIONS, which is
            // looked up through the document's GENO_KEY. Each candidate row gets its own SQL batch
            // and its own DeleteFile call, so an Error partway through the loop leaves earlier
            // candidates already deleted. It returns Normal without deleting anything when the
            // limit is missing, not numeric or negative, or when the count does not exceed it.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Normal;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> olsStrMsgParams = null;
            DataSet oDataSet = new DataSet();
            DataSet oDsGetDocTypeVersions = null;
            List<string> olsParam = new List<string>();
            List<CEnumerator.Document.DocumentProperties> olsFilterFields = new List<CEnumerator.Document.DocumentProperties>();
            DataSet oDsDocTypeVersionsGet = null;
            DataSet oDsGetIsInternalusers = null;
            List<string> olsSql = new List<string>();
            CDBManager oDBManager = new CDBManager(ref moBaton);// Database Manager
            CTools oTools = new CTools(ref moBaton);
            int iGenId = -1;
            int iDocTypeVersions = -1;
            int iDocTypeVersionsGet = -1;
            int iTransConfigVal = -1;
            int iDeleletionStatus = 0;
            DataSet oDataSetCanDelete = null;
            DataRow oRow = null;
            DataSet oDsInput = null;
            string sFilename = string.Empty;
            string sVibSourceUrl = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                olsFilterFields.Add(CEnumerator.Document.DocumentProperties.ALL);
                // MakeParm puts an IDOC_ID equal-to filter into oDataSet, and GetFieldValue uses
                // that filter to read GENO_KEY from DOC_INFO.
                CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // A read error throws INVALID_DOC. The catch below turns it into Error plus an
                // UNHANDLED_EXCEPTION message.
                if (oDBManager.GetFieldValue<int>("DOC_INFO", CEnumerator.Document.DocProperties.GENO_KEY.ToString(), ref iGenId, oDataSet) == CEnumerator.ReturnCode.Error)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOC_MGMT_ERROR_CODES.INVALID_DOC));
                }

                olsParam = new List<string>(); olsParam.Add(iGenId.ToString());
                // GET_HELPKEYS is keyed by the GENO_KEY, not the document ID, and only
                // NUMBER_OF_VERSIONS from its first row is used.
                oDsGetDocTypeVersions = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.KEYMGMT, (int)CEnumerator.Document.KEYMGMT_SQL_QUERY_MAP_ENUM.GET_HELPKEYS, olsParam), false);
                if ((oDsGetDocTypeVersions != null) && (oDsGetDocTypeVersions.Tables[0].Rows.Count > 0))
                {
                    // The reset to -1 matters because TryParse stores 0 on failure. Without it an
                    // unreadable limit would become 0 and every counted version would become a
                    // candidate.
                    if (int.TryParse(oDsGetDocTypeVersions.Tables[0].Rows[0][CEnumerator.Document.DocProperties.NUMBER_OF_VERSIONS.ToString()].ToString(), out iDocTypeVersions) == false)
                    { iDocTypeVersions = -1; }
                }

                // A limit of 0 passes this test, and then every counted version becomes a
                // candidate for removal.
                if (iDocTypeVersions >= 0)
                {
                    // PRSRV_TRANS_RELEASE_DOC selects the counting mode. A value of 1 counts
                    // through the CNT of GET_COUNT_DOC_ASC_EVENT; any other value counts
                    // DOC_INFO_VER rows for the document. A read error returns Error without a
                    // message from this method.
                    if ((oDBManager.GetFieldValue<int>("SYS_CONFIG", "PRSRV_TRANS_RELEASE_DOC", ref iTransConfigVal, null) == CEnumerator.ReturnCode.Error))
                    {
                        eReturnCode = CEnumerator.ReturnCode.Error;
                        return eReturnCode;
                    }
                    oDsGetIsInternalusers = new System.Data.DataSet();
                    if (iTransConfigVal == 1) // AGGRIGATE(ADD_APPROVAL_STATUS_CODE_EVENT) values
                    {
                        oDsGetIsInternalusers = new System.Data.DataSet();
                        olsParam = new List<string>(); olsParam.Add(iDocID.ToString());
                        oDsGetIsInternalusers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM_V2529.GET_COUNT_DOC_ASC_EVENT, olsParam), false);
                        // With no result row the count stays -1, so the difference below is
                        // negative and nothing is removed. A non-numeric CNT parses to 0, which
                        // also cannot exceed a limit of 0 or more.
                        if (oDsGetIsInternalusers != null && oDsGetIsInternalusers.Tables.Count > 0 && oDsGetIsInternalusers.Tables[0].Rows.Count > 0)
                        { int.TryParse(oDsGetIsInternalusers.Tables[0].Rows[0]["CNT"].ToString(), out iDocTypeVersionsGet); }
                    }
                    else
                    {
                        oDsDocTypeVersionsGet = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref oDsDocTypeVersionsGet, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        iDocTypeVersionsGet = oDBManager.GetRowCount("DOC_INFO_VER", "IDOC_ID", oDsDocTypeVersionsGet);
                    }
                    // The excess is count minus limit. For example, limit 3 and count 5 give 2,
                    // which is passed as the first parameter, with the document ID second, to the
                    // candidate query for the current mode. Count 3 gives 0, and nothing happens.
                    if ((iDocTypeVersionsGet - iDocTypeVersions) > 0)
                    {
                        oDsGetIsInternalusers = new System.Data.DataSet();
                        olsParam = new List<string>();
                        if (iTransConfigVal == 1)
                        {
                            olsParam.Add((iDocTypeVersionsGet - iDocTypeVersions).ToString()); 
                           olsParam.Add(iDocID.ToString());
                            oDsGetIsInternalusers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM.GET_LEAST_DOC_ASC_EVENT, olsParam), false);
                        }
                        else
                        {
                            olsParam.Add((iDocTypeVersionsGet - iDocTypeVersions).ToString()); 
                            olsParam.Add(iDocID.ToString());
                            oDsGetIsInternalusers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM.GET_DOC_VER_INFO, olsParam), false);
                        }
                        if ((oDsGetIsInternalusers != null) && (oDsGetIsInternalusers.Tables.Count > 0) && (oDsGetIsInternalusers.Tables[0].Rows.Count > 0))
                        {
                            int iGetDocId = -1;
                            int iGetIntRevNoVer = -1;
                            int iGetVersionNoVer = -1;
                            int iGetFileIdVer = -1;
                            int iCanDelete = -1;
                            // iProcessId is declared outside the loop and never reset, so the
                            // PROCESS_ID values keep rising across candidates (1, 2, 3 and so on)
                            // even though each pass sends at most one row.
                            int iProcessId = 0;
                            // The dataset from GetSchemaDeleteFile is reused for every candidate.
                            // Its INPUT_MAIN rows are cleared at the start of each pass, so
                            // DeleteFile only receives the current candidate's file.
                            oDsInput = GetSchemaDeleteFile();
                            for (int i = 0; i < oDsGetIsInternalusers.Tables[0].Rows.Count; i++)
                            {
                                iGetDocId = -1;
                                iGetIntRevNoVer = -1;
                                iGetVersionNoVer = -1;
                                iGetFileIdVer = -1;
                                iCanDelete = -1;
                                oDataSetCanDelete = new System.Data.DataSet();
                                // A new list is made on each pass so statements queued for the
                                // previous candidate are not run again.
                                olsSql = new List<string>();
                                oDsInput.Tables["INPUT_MAIN"].Rows.Clear();
                                int.TryParse(oDsGetIsInternalusers.Tables[0].Rows[i]["IDOC_ID"].ToString(), out iGetDocId);
                                int.TryParse(oDsGetIsInternalusers.Tables[0].Rows[i]["INT_REV_NO"].ToString(), out iGetIntRevNoVer);
                                int.TryParse(oDsGetIsInternalusers.Tables[0].Rows[i]["VERSION_NO"].ToString(), out iGetVersionNoVer);
                                int.TryParse(oDsGetIsInternalusers.Tables[0].Rows[i]["FILE_ID"].ToString(), out iGetFileIdVer);
                                // In any mode other than 1, iCanDelete stays -1, and that value
                                // decides both delete branches below.
                                if (iTransConfigVal == 1)
                                {
                                    //checking whether the doc can be deleted with respect to TRANSACTIONS STATUS
                                    olsParam = new List<string>(); olsParam.Add(iGetDocId.ToString());
                                    olsParam.Add(iGetIntRevNoVer.ToString()); olsParam.Add(iGetVersionNoVer.ToString());
                                    oDataSetCanDelete = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM.CAN_DELETE_DOC, olsParam), false);
                                    // A missing CAN_DELETE row ends all pruning with Error, even
                                    // though earlier candidates have already been deleted.
                                    if ((oDataSetCanDelete == null) || (oDataSetCanDelete.Tables.Count < 1) || (oDataSetCanDelete.Tables[0].Rows.Count < 1))
                                    {
                                        eReturnCode = CEnumerator.ReturnCode.Error;
                                        return eReturnCode;
                                    }
                                    // A non-numeric CAN_DELETE parses to 0, which is handled the
                                    // same as any value other than 1.
                                    int.TryParse(oDataSetCanDelete.Tables[0].Rows[0]["CAN_DELETE"].ToString(), out iCanDelete);
                                }

                                oDataSetCanDelete = new System.Data.DataSet();
                                olsParam = new List<string>();
                                olsParam.Add(iGetFileIdVer.ToString());
                                // GET_VAULT_PATH is looked up by the candidate's FILE_ID, and
                                // FilterFields is given the field list SERVER_VAULT_PATH,
                                // VAULT_PATH. A missing row stops the loop with Error before any
                                // statement for this candidate runs.
                                oDataSetCanDelete = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM.GET_VAULT_PATH, olsParam), CEnumerator.Document.FileManagerProperties.SERVER_VAULT_PATH.ToString() + ", " + CEnumerator.Document.FileManagerProperties.VAULT_PATH.ToString()), false);
                                if ((oDataSetCanDelete == null) || (oDataSetCanDelete.Tables.Count < 1) || (oDataSetCanDelete.Tables[0].Rows.Count < 1))
                                {
                                    eReturnCode = CEnumerator.ReturnCode.Error;
                                    return eReturnCode;
                                }
                                string sVaultPath = oDataSetCanDelete.Tables[0].Rows[0]["VAULT_PATH"].ToString();
                                sVibSourceUrl = oDataSetCanDelete.Tables[0].Rows[0]["SERVER_VAULT_PATH"].ToString();
                                iDeleletionStatus = 0;
                                // The file is queued for deletion only when its VAULT_PATH begins
                                // with SERVER_VAULT_PATH. String.StartsWith returns true for an
                                // empty prefix, so an empty SERVER_VAULT_PATH matches any path.
                                if (sVaultPath.StartsWith(sVibSourceUrl))
                                {
                                    iDeleletionStatus = 1;
                                }

                                // Case by case: in a mode other than 1, iCanDelete is -1, so both
                                // DELETE_DOCUMENT and DELETE_DOC_VER are queued. In mode 1 with
                                // CAN_DELETE equal to 1, only DELETE_DOCUMENT is queued. In mode 1
                                // with any other CAN_DELETE value, only DELETE_DOC_VER is queued
                                // and the file is never sent to DeleteFile.
                                if ((iCanDelete == 1) || (iTransConfigVal != 1))  // WHERE DELETE IS TRUE
                                {
                                    // Deleting only the previous version of doc,files associated with it and FILE_ID is deleted from VIB if the deletion status is set to 1.
                                    olsParam = new List<string>(); olsParam.Add(iGetDocId.ToString());
                                    olsParam.Add(iGetIntRevNoVer.ToString()); olsParam.Add(iGetVersionNoVer.ToString());
                                    olsSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM_V2406.DELETE_DOCUMENT, olsParam));
                                    if (iDeleletionStatus == 1)
                                    {
                                        iProcessId++;

                                        // Only PROCESS_ID and FILE_ID are set on the row passed to
                                        // DeleteFile, and the row is added only when the
                                        // vault-path test above passed.
                                        oRow = oDsInput.Tables["INPUT_MAIN"].NewRow();
                                        oRow["PROCESS_ID"] = iProcessId;
                                        oRow["FILE_ID"] = iGetFileIdVer;
                                        oDsInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
                                    }
                                }

                                if (iCanDelete != 1) // DELETES ONLY THE INFO FROM DOC_INFO_VER
                                {
                                    olsParam = new List<string>(); olsParam.Add(iGetDocId.ToString());
                                    olsParam.Add(iGetIntRevNoVer.ToString()); olsParam.Add(iGetVersionNoVer.ToString());
                                    olsSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOCMGMT_SQL_QUERY_MAP_ENUM.DELETE_DOC_VER, olsParam));
                                }
                                // Each candidate's statements run as their own batch before the
                                // next candidate is read. On Error the method returns at once and
                                // skips DeleteFile for this candidate.
                                if ((oDBManager.ExecuteSQL(olsSql) == CEnumerator.ReturnCode.Error))
                                {
                                    eReturnCode = CEnumerator.ReturnCode.Error;
                                    return eReturnCode;
                                }

                                //Cannot check if the file is deleted because the file always exists as it points to the latest file,
                                //hence will clean the old ones whenever we check in the next time.
                                if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                                {
                                    // This runs only after the candidate's SQL batch succeeded and
                                    // only if a file row was queued on this pass. The second
                                    // argument is false.
                                    DeleteFile(oDsInput, false);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                eReturnCode = CEnumerator.ReturnCode.Error;
                olsStrMsgParams = null;
                olsStrMsgParams = new List<string>();
                olsStrMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCMGMT, (int)CEnumerator.Document.DOC_MGMT_ERROR_CODES.UNHANDLED_EXCEPTION, olsStrMsgParams), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                olsStrMsgParams = null;
                oDataSet = null;
                oDsGetDocTypeVersions = null;
                olsParam = null;
                olsFilterFields = null;
                oDsDocTypeVersionsGet = null;
                olsSql = null;
                oDBManager = null;
                oDataSetCanDelete = null;
                oRow = null;
                oDsInput = null;
                oDsGetIsInternalusers = null;
            }
            return eReturnCode;
        }
    }
}
