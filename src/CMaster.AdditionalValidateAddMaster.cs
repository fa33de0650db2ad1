/*
 * Loads master configuration (a header row and its field-definition rows) and runs master-specific
 * checks before a new master record is added. GetMasterConfigData picks one or two SQL queries
 * based on the header/detail mode and the master ID. It runs them in a single GetData call and
 * names the returned tables so callers can find them. AdditionalValidateAddMaster reads the first
 * row of the INPUT_MAIN table and switches on the master ID to apply lookups, duplicate counts,
 * security checks and range checks. Both methods report problems by adding messages to
 * moBaton.Messages, start from Failure, and set Success only after every step passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Security;
using static Wrench_Shared.CEnumerator;
using System.Linq;
using System.Xml.Serialization;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
namespace PelvaNix
{
    public partial class CMaster
    {

        //This method is generic method to fetch all the relevant header and details table data for master
        //Data set response is always in following order DataTable ["MASTER_HEADER"], DataTable ["MASTER_DTL"]
        public Wrench_Shared.CEnumerator.ReturnCode GetMasterConfigData(int iHeaderOrDetails, int iMasterID, ref DataSet oDsMasterDetails)
        {
            // The Entry call here is paired with the Exit call in finally, which runs on every
            // early return as well as on exceptions.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);                                            //Initialize Diagnostics Object
            // Only the assignment after the table-naming loop sets Success, so every early return
            // and every caught exception hands Failure back to the caller.
            ReturnCode loReturn = ReturnCode.Failure;                                                                       //Variable to initialize Return Values and default to Failure
            CDBManager loDBMgr = null;                                                                          //DB Manager Class Intialization        
            List<string> loMessageStr = null;                                          //List variable to hold MessageString
            List<string> loParameters = null;                                                     //List Variable to hold Parameters for SQL Query Data 
            List<string> loSqlQueries = null;
            List<string> loTestTableNames = null;
            CTools oTools = new CTools(ref moBaton);
            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // The mode must be exactly one of the two enum values; any other integer is
                // rejected before any SQL is built.
                if (iHeaderOrDetails != (int)CEnumerator.MasterHeaderDetails.HEADER_ONLY && iHeaderOrDetails != (int)CEnumerator.MasterHeaderDetails.HEADER_AND_DETAILS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_INVALID_DATA_PASSED_TO_METHOD, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.InvalidDataPassedToMethod);
                    return loReturn;
                }

                // Details belong to one master, so HEADER_AND_DETAILS needs a positive ID; a zero
                // or negative ID is accepted only with HEADER_ONLY, where it selects all masters.
                if (iMasterID < 1 && iHeaderOrDetails == (int)CEnumerator.MasterHeaderDetails.HEADER_AND_DETAILS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_INVALID_DATA_PASSED_TO_METHOD, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.InvalidDataPassedToMethod);
                    return loReturn;
                }

                // These two lists stay in step: the name at index i labels the table produced by
                // query i.
                loTestTableNames = new List<string>();
                loSqlQueries = new List<string>();

                // The mode and the sign of the ID choose the queries. HEADER_ONLY with ID 0 gives
                // one all-masters query. HEADER_ONLY with ID 7 gives one query for master 7.
                // HEADER_AND_DETAILS with ID 7 gives that same query plus a details query.
                if (iHeaderOrDetails == (int)CEnumerator.MasterHeaderDetails.HEADER_ONLY && iMasterID < 1)
                {
                    loSqlQueries.Add(CSQLManager.GetSQL(Modules.MASTERS, (int)CEnumerator.MastersSQL.GET_ALL_MASTER_QUERIES));
                    loTestTableNames.Add("MASTER_HEADER");
                }
                else if (iHeaderOrDetails == (int)CEnumerator.MasterHeaderDetails.HEADER_ONLY && iMasterID > 0)
                {
                    loParameters = new List<string>();
                    loParameters.Add(iMasterID.ToString());
                    loSqlQueries.Add(CSQLManager.GetSQL(Modules.MASTERS, (int)CEnumerator.MastersSQL.GET_SPECIFIC_MASTER_QUERIES, loParameters));
                    loTestTableNames.Add("MASTER_HEADER");
                }
                else if (iHeaderOrDetails == (int)CEnumerator.MasterHeaderDetails.HEADER_AND_DETAILS && iMasterID > 0)
                {
                    loParameters = new List<string>();
                    loParameters.Add(iMasterID.ToString());
                    loSqlQueries.Add(CSQLManager.GetSQL(Modules.MASTERS, (int)CEnumerator.MastersSQL.GET_SPECIFIC_MASTER_QUERIES, loParameters));
                    loTestTableNames.Add("MASTER_HEADER");

                    // The parameter list is extended, not replaced, so the details query receives
                    // the master ID followed by the language-specific PROPERTY_NAME field name;
                    // for master 7 that is "7" and then the field name.
                    loParameters.Add(oTools.GetLanguageSpecificField("PROPERTY_NAME"));
                    loSqlQueries.Add(CSQLManager.GetSQL(Modules.MASTERS, (int)CEnumerator.MastersSQL.GET_DETAILS, loParameters));
                    loTestTableNames.Add("MASTER_DTL");
                }

                loDBMgr = new CDBManager(ref moBaton);
                oDsMasterDetails = new DataSet();

                // The DataSet created on the line above is replaced by whatever GetData returns,
                // so the caller's ref variable ends up holding this result, or null.
                oDsMasterDetails = loDBMgr.GetData(loSqlQueries);

                // Only the first table's rows are tested. A HEADER_AND_DETAILS call whose details
                // query returns no rows still succeeds, with an empty MASTER_DTL table.
                if (oDsMasterDetails == null || oDsMasterDetails.Tables.Count < 1 || oDsMasterDetails.Tables[0].Rows.Count < 1)
                {
                    //No target Data Found- Messages
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_NO_DATA_FOUND, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                    return loReturn;
                }

                // Naming assumes GetData returns tables in query order. If fewer tables come back
                // than names, the indexer throws and the catch block reports a generic error.
                for (int liCnt = 0; liCnt < loTestTableNames.Count; liCnt++)
                {
                    oDsMasterDetails.Tables[liCnt].TableName = loTestTableNames[liCnt];
                }

                loReturn = ReturnCode.Success;

            }
            catch (Exception oException)
            {
                // The exception text becomes the message argument, and loReturn remains Failure.
                loMessageStr = new List<string>();
                loMessageStr.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_GENERIC_ERRMSG, loMessageStr, (int)CEnumerator.MessageType.ERR), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.ERR, returnCode: ReturnCode.Failure);

            }
            finally
            {
                // Runs after any return inside try as well, so the Exit diagnosis is always logged
                // once per call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                loDBMgr = null;
                loParameters = null;
                loMessageStr = null;
                oTools = null;

            }

            return loReturn;
        }
        /// <summary>
        /// Checks that a record for master iMasterID can be added, using row 0 of INPUT_MAIN in
        /// oDsInput. It returns Success when the checks for that master pass, or when the master
        /// has no checks. Otherwise it adds a message to moBaton.Messages and returns Failure.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode AdditionalValidateAddMaster(int iMasterID, ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);                                            //Initialize Diagnostics Object
            ReturnCode loReturn = ReturnCode.Failure;
            CDBManager loDBMgr = null;                                                                          //DB Manager Class Intialization
            DataSet loDsTemp = null;
            List<string> loMessage = null;
            CSecurity oSecurity = new CSecurity(ref moBaton);
            List<string> loParameters = null;
            List<string> loSqlQueries = null;
            DataSet loDSHeader = null;
            DataSet loDSDtl = null;
            string lsSql = string.Empty;
            string lsUserLoginID = string.Empty;
            string lsFieldName = string.Empty;
            string lsConditions = string.Empty;
            string lsResultResponse = string.Empty;
            string lsSQL = string.Empty;
            int liDataType = -1;
            int liRecordCount = -1;
            bool lbsuccess = true;
            long lnFileSize = -1;
            string lsFileSize = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                loDBMgr = new CDBManager(ref moBaton);

                // The input must have an INPUT_MAIN table with at least one row and a PROCESS_ID
                // column, and the master ID must be positive; all of this is checked before any
                // case reads a column.
                if (oDsInput is null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 || !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID") || iMasterID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_INVALID_DATA_PASSED_TO_METHOD, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.InvalidDataPassedToMethod);
                    return loReturn;
                }


                // The cases read INPUT_MAIN columns without first checking that they exist. A
                // missing column throws, and the catch block turns that into a generic error with
                // Failure. Only row 0 is examined; further rows are ignored.
                switch (iMasterID)
                {
                    case (int)CEnumerator.Masters.Masters.DOC_ORIGIN:
                        //Source Validation

                        loDsTemp = new DataSet();
                        //Validate Source which is an master ID itself
                        CSQLManager.MakeParm(ref loDsTemp, "ID", DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString(), DBManager.DBOperators.EQUALS);
                        // Together these two parameters require a DOC_ORG_MSTR row whose ID equals
                        // the input ORIGIN and whose DESCR equals ORIGIN_TYPE; a count below 1
                        // means that pair is not on record.
                        CSQLManager.MakeParm(ref loDsTemp, "DESCR", DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_TYPE"].ToString(), DBManager.DBOperators.EQUALS);
                        if (loDBMgr.GetRowCount("DOC_ORG_MSTR", "DESCR", loDsTemp) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_ORIGIN_TYPE_VALIDATION, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                            return loReturn;

                        }



                        // ORIGIN is compared as text. "0", "1", "2" and "3" each require a
                        // different permission from CheckSecurity. Any other value skips these
                        // permission checks and continues to the duplicate test. A denied check
                        // returns Failure without adding a message in this method.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString() == "0")
                        {
                            //Validate Security for internal user
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, (int)Masters.Security.PKSEC_ADMIN_MASTER_INTERNAL, Masters.Security.USER_TYPE_ALL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                            {
                                //No Security Access for the Internal User
                                return loReturn;
                            }
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString() == "1")
                        {
                            //Validate Security for Vendor
                            //Validate Security for Vendor User
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, (int)Masters.Security.PKSEC_ADMIN_MASTER_VENDOR, Masters.Security.USER_TYPE_ALL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                            {
                                return loReturn;
                            }
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString() == "2")
                        {
                            //Validate Security for Approver (External)
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, (int)Masters.Security.PKSEC_ADMIN_MASTER_APPROVER, Masters.Security.USER_TYPE_ALL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                            {
                                return loReturn;
                            }
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString() == "3")
                        {
                            //Validate Security for Customer
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, (int)Masters.Security.SEC_ORG_ADMIN_SECURITY_MAINTENANCE_USER, Masters.Security.USER_TYPE_ALL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                            {
                                return loReturn;
                            }
                        }


                        // A new DataSet is used so the parameters from the DOC_ORG_MSTR lookup
                        // don't carry over. An existing ORIGIN row counts as a duplicate only when
                        // all four values match.
                        loDsTemp = new DataSet();
                        CSQLManager.MakeParm(ref loDsTemp, "ORIGIN", DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref loDsTemp, "ORIGIN_STR", DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_STR"].ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref loDsTemp, "ORIGIN_TYPE", DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_TYPE"].ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref loDsTemp, "ORIGIN_CODE", DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_CODE"].ToString(), DBManager.DBOperators.EQUALS);

                        if (loDBMgr.GetRowCount("ORIGIN", "ORIGIN_ID", loDsTemp) > 0)
                        {
                            //Origin already exists
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_ORG_ALREADY_EXISTS, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                            return loReturn;
                        }
                        //Validate filesize
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAXIMUM_ALLOWED_FILE_SIZE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAXIMUM_ALLOWED_FILE_SIZE"] != DBNull.Value && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAXIMUM_ALLOWED_FILE_SIZE"].ToString().Length > 4294967296L.ToString().Length || (long.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAXIMUM_ALLOWED_FILE_SIZE"].ToString(), out lnFileSize) && lnFileSize > 4294967296L)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_DOC_SIZE_INVALID, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                            return loReturn;
                        }
                        break;
                    case (int)CEnumerator.Masters.Masters.CHECK_POINT_MASTER:
                        // This builds the same header-plus-details query pair as
                        // GetMasterConfigData in HEADER_AND_DETAILS mode, with the parameter list
                        // again extended by the language-specific field name.
                        loParameters = new List<string>();
                        loSqlQueries = new List<string>();

                        loParameters.Add(iMasterID.ToString());
                        loSqlQueries.Add(CSQLManager.GetSQL(Modules.MASTERS, (int)CEnumerator.MastersSQL.GET_SPECIFIC_MASTER_QUERIES, loParameters));
                        loParameters.Add(oTools.GetLanguageSpecificField("PROPERTY_NAME"));
                        loSqlQueries.Add(CSQLManager.GetSQL(Modules.MASTERS, (int)CEnumerator.MastersSQL.GET_DETAILS, loParameters));

                        loDSHeader = new DataSet();
                        loDSHeader = loDBMgr.GetData(loSqlQueries);

                        // Unlike GetMasterConfigData, this path requires both the header table and
                        // the details table to have rows.
                        if (loDSHeader == null || loDSHeader.Tables.Count < 2 || loDSHeader.Tables[0].Rows.Count < 1 || loDSHeader.Tables[1].Rows.Count < 1)
                        {
                            //No target Data Found- Messages
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_NO_DATA_FOUND, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                            return loReturn;
                        }

                        lsSql = loDSHeader.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                        string lsMasterName = loDSHeader.Tables[0].Rows[0]["MASTER_NAME"].ToString();

                        // Each detail row names a field of this master. The loop picks out only
                        // the two fields that are needed for the duplicate query.
                        for (int liCnt = 0; liCnt < loDSHeader.Tables[1].Rows.Count; liCnt++)
                        {
                            int.TryParse(loDSHeader.Tables[1].Rows[liCnt]["DATA_TYPE"].ToString(), out liDataType);
                            lsFieldName = loDSHeader.Tables[1].Rows[liCnt]["FIELD_NAME"].ToString();

                            // A value is taken only if its field is listed in the details, the
                            // input has that column, and the value isn't blank after trimming.
                            // Otherwise the variable keeps its empty-string start.
                            if (lsFieldName == "CHECK_POINT_DESCRIPTION" && oDsInput.Tables["INPUT_MAIN"].Columns.Contains(lsFieldName) && oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString().Trim().Length > 0)
                            {
                                lsUserLoginID = oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString();
                            }
                            if (lsFieldName == "CHECK_POINT_REMARKS" && oDsInput.Tables["INPUT_MAIN"].Columns.Contains(lsFieldName) && oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString().Trim().Length > 0)
                            {
                                lsResultResponse = oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString();
                            }
                        }
                        // The first parameter is the CHECK_POINT_DESCRIPTION value, or an empty
                        // string if none was supplied. The second parameter is a comparison
                        // fragment that the count query uses for the remarks.
                        loParameters = new List<string>();
                        loParameters.Add(lsUserLoginID);
                        // With remarks "late" the fragment is " = " followed by "late" between the
                        // two marker tokens. With no remarks it is "IS NULL", so the count then
                        // matches check points that have the same description and no remarks.
                        if (lsResultResponse.Length > 0)
                        {
                            loParameters.Add(" = " + "*_ZENDAVO_SINGLE_QUOTES_*" + lsResultResponse + "*_ZENDAVO_SINGLE_QUOTES_*");
                        }
                        else
                        {
                            loParameters.Add("IS NULL");
                        }


                        lsSQL = CSQLManager.GetSQL(Modules.CHECKPOINTS, (int)CEnumerator.CheckPointSQL.GET_COUNT_RESULT_POINT, loParameters);

                        // The result is expected to be a single row with a CNT column; a missing
                        // result is treated as a failed validation rather than as "no duplicates".
                        loDSHeader = loDBMgr.GetData(lsSQL);
                        if (loDSHeader == null || loDSHeader.Tables.Count < 1 || loDSHeader.Tables[0].Rows.Count < 1)
                        {
                            //No target Data Found- Messages
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_VALIDATION_FAILED, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                            return loReturn;
                        }
                        // If CNT doesn't parse, int.TryParse sets liRecordCount to 0, so the
                        // record is treated as having no duplicate.
                        int.TryParse(loDSHeader.Tables[0].Rows[0]["CNT"].ToString(), out liRecordCount);
                        if (liRecordCount > 0)
                        {
                            // loMessage is still null here, so the duplicate message is built
                            // without arguments.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.CHECKPOINT_DUPLICATE, loMessage, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                            return loReturn;
                        }
                        break;
                    case (int)CEnumerator.Masters.Masters.REV_SERIES_DETAILS_MASTER:
                        //Error Message Check
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USE_EXT_REV_SERIES"].ToString() == "1" && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            loMessage = new List<string>();
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.REVISION_SERIES_NOT_ALLOWED_WITH_EXT, loMessage, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                            return loReturn;
                        }

                        // A supplied REV_SERIES_ID must match a REV_SERIES_HDR_MST row that also
                        // has IS_DOC_SERIES = 1; an ID that exists only without that flag is
                        // rejected.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            loDsTemp = new DataSet();

                            CSQLManager.MakeParm(ref loDsTemp, "IS_DOC_SERIES", DBManager.DataTypes.INTEGER, "1", DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref loDsTemp, "REV_SERIES_ID", DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), DBManager.DBOperators.EQUALS);
                            if (loDBMgr.GetRowCount("REV_SERIES_HDR_MST", "REV_SERIES_ID", loDsTemp) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.REVISION_INVALID_REV_REQ, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                                return loReturn;

                            }
                        }

                        break;
                    case (int)CEnumerator.Masters.Masters.REV_SERIES_MASTER:
                        //Check that no duplicate with the same name exists
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTERNAL_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"].ToString().Length > 0)
                        {


                            loDsTemp = new DataSet();

                            // Internal and external numbers are counted separately within the same
                            // series, so each kind of clash gets its own message.
                            CSQLManager.MakeParm(ref loDsTemp, "INTERNAL_REV_NO", DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"].ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref loDsTemp, "REV_SERIES_ID", DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), DBManager.DBOperators.EQUALS);
                            if (loDBMgr.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", loDsTemp) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.REVISION_DUPLICATE, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                                return loReturn;

                            }
                            loDsTemp = new DataSet();

                            CSQLManager.MakeParm(ref loDsTemp, "EXTERNAL_REV_NO", DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTERNAL_REV_NO"].ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref loDsTemp, "REV_SERIES_ID", DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), DBManager.DBOperators.EQUALS);
                            if (loDBMgr.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", loDsTemp) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.REVISION_EXT_EXISTS, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                                return loReturn;
                            }
                        }
                        //So if parent Rev_series header if it exists contains minor, then Rev_DTL should contain US_MINOR=1 then EXT_MAINOR_NOT NULL AND <> '' OR USE_MINOR=0 THEN EXT_MINOR = NULL
                        //Check that if use major. then minor cannot be null. 
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] != DBNull.Value)
                        {
                            // liUseMajor receives the series header's USE_MINOR value. If that
                            // value can't be read, for example when no header row matches, the
                            // request is treated as invalid.
                            int liUseMajor = -1;
                            loDsTemp = new DataSet();
                            CSQLManager.MakeParm(ref loDsTemp, "REV_SERIES_ID", DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), DBManager.DBOperators.EQUALS);
                            if (loDBMgr.GetFieldValue<int>("REV_SERIES_HDR_MST", "USE_MINOR", ref liUseMajor, loDsTemp) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.REVISION_INVALID_REV_REQ, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION);
                                return loReturn;
                            }

                            // For example, if the series header has USE_MINOR = 1 and
                            // EXTERNAL_REV_NO_MINOR is null or "", the add is refused; with
                            // USE_MINOR = 0 this field isn't checked here.
                            if (liUseMajor == 1 && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTERNAL_REV_NO_MINOR"] == DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTERNAL_REV_NO_MINOR"].ToString().Length == 0))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.REVISION_REQUIRED, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION);
                                return loReturn;
                            }
                        }
                        break;
                    case (int)CEnumerator.Masters.Masters.SCORE_MASTER:
                        //Score Validation
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_VALUE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_VALUE"].ToString().Length > 0 && (Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_VALUE"].ToString()) > 100 || Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_VALUE"].ToString()) < 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.SCORE_INVALID, null, (int)CEnumerator.MessageType.INFORMATION), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.INFORMATION, returnCode: ReturnCode.Failure);
                            return loReturn;
                        }
                        break;
                    // Masters without a case here have no additional checks and fall through to
                    // Success.
                    default:
                        break;
                }

                // Reaching this point means no case returned early; lbsuccess is still true from
                // its declaration, so Success is set.
                if (lbsuccess)
                {
                    loReturn = ReturnCode.Success;
                }

            }
            catch (Exception oException)
            {
                // Any exception from a lookup, a missing column or a conversion ends here and
                // keeps loReturn at Failure.
                loMessage = new List<string>();
                loMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, (int)CMessages.BIZLOGIC_GENERIC_ERRMSG, loMessage, (int)CEnumerator.MessageType.ERR), sourceModule: Modules.MASTERS, currentUser: moBaton.msLoginName, messageType: CEnumerator.MessageType.ERR, returnCode: ReturnCode.Failure);

            }
            finally
            {

                // Runs after every early return inside the switch too, so each call logs exactly
                // one Exit to match its Entry.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oTools = null;
                loDBMgr = null;
                loDsTemp = null;
                loSqlQueries = null;
                loMessage = null;
                loDSHeader = null;
                loDSDtl = null;
                loParameters = null;
                oSecurity = null;
            }

            return loReturn;

        }
    }
}
