/*
 * Issues session tokens and records logins by checking user, login and guest records through
 * CDBManager, using SQL fetched from CSQLManager by module and number. Every method starts with
 * WRENCH_ERROR and switches to WRENCH_OK only at the end of its success path. Failures are
 * reported by adding a message to moBaton.Messages rather than by throwing. Caught exceptions are
 * wrapped in ACCESSCONTROL message 1 with the exception text as its argument, and each finally
 * block closes the diagnostics capture so Start and End stay paired even on early returns. The
 * credential-based ManageGuestLogin runs ValidateManageGuestLogin before repeating the same query,
 * and the SAML and Windows AcceptPrivacyPolicy overloads validate their request and then delegate
 * to the name/password overload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.AccessControl;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>
    /// Class to manage Login.
    /// </summary>
    public partial class CAccessControl
    {
        /// <summary>
        /// Method to generate token.
        /// </summary>
        public CEnumerator.ReturnCode GenerateToken(string sToken, string sTimeZoneId, ref string sNewToken)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CTools moTools = new CTools(ref moBaton);
            // Stays WRENCH_ERROR on every early return and on a caught exception; only the full
            // success path changes it.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;


            List<string> loErrorMessages = null;

            string sDescription = string.Empty;
            string sDetails = string.Empty;
            string sLoginName = string.Empty;
            string sWorkStationID = string.Empty;
            string sSessionID = string.Empty;


            try
            {
                //capture diagnostics information
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Null, empty or whitespace-only tokens are rejected with message 2 before any
                // parsing is attempted.
                if (string.IsNullOrWhiteSpace(sToken) || sToken.Length < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 2), "", -1, -1, "");
                    return iReturnCode;
                }

                // GetTokenValues fills the five ref strings from the incoming token; sDetails is
                // filled but not checked or used afterwards.
                GetTokenValues(sToken, ref sSessionID, ref sWorkStationID, ref sDescription, ref sLoginName, ref sDetails);

                // If any of the four parts is empty, the token is rejected with message 13. For
                // example, a token whose login name comes back empty fails here even when its
                // session id is present.
                if (sSessionID.Length == 0 || sLoginName.Length == 0 || sWorkStationID.Length == 0 || sDescription.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 13), "", -1, -1, "");
                    return iReturnCode;
                }

                // Rebuilds the token from the parsed parts in the order session id, description,
                // login name, workstation id, with the caller's time zone in the last position.
                // The old token's identity carries over and only the time zone comes from this
                // call.
                sNewToken = GenerateToken(sSessionID, sDescription, sLoginName, sWorkStationID, sTimeZoneId);

                // An empty result counts as a failure and adds message 26. sNewToken has already
                // been set to that empty value when the method returns.
                if (sNewToken.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 26), "", -1, -1, "");
                    return iReturnCode;
                }

                iReturnCode = CEnumerator.ReturnCode.WRENCH_OK;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single argument of message 1, so the caller sees
                // the raw reason inside the standard access-control error.
                loErrorMessages = new List<string>();
                loErrorMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 1, loErrorMessages), "", -1, -1, "");
            }
            finally
            {
                //capture diagnostics information  
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                //disposal
                oDiagnosis = null;
                loErrorMessages = null;
            }

            return iReturnCode;
        }

        /// <summary>
        /// Method to check if user is already logged in the current instance or any other instance in the same server.
        /// </summary>
        public CEnumerator.ReturnCode ReuseExistingLogin(string sLoginName, string sPassword, string sWorkStationId, int iServerID, string sTimeZoneId, ref int iLoginId, ref string sToken)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = new CDBManager(ref moBaton);
            CTools moTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;


            DataSet oDataSetTemp = new DataSet();
            DataSet oDataSetLoginDetails = new DataSet();
            List<string> loErrorMessages = new List<string>();
            List<string> loParameters = new List<string>();
            List<SQL> loSQLs = null;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDataSetTemp = new DataSet();
                // Parameter set for an equality match on LOGIN_NAME, used only to count matching
                // authentication records.
                CSQLManager.MakeParm(ref oDataSetTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TEXT, sLoginName, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                // Only a login name present in USER_AUTHENTICATION_DETAILS goes further. An
                // unknown name falls through to the final return with WRENCH_ERROR and no message
                // added.
                if (moDBManager.GetRowCount("USER_AUTHENTICATION_DETAILS", "LOGIN_NAME", oDataSetTemp) > 0)
                {
                    // A fresh CDBManager is created for the credential query instead of reusing
                    // the one that just ran the count.
                    moDBManager = new CDBManager(ref moBaton);
                    oDataSetLoginDetails = new DataSet();
                    loParameters = new List<string>();
                    loSQLs = new List<SQL>();
                    loParameters.Add(sLoginName);
                    loParameters.Add(sPassword);
                    // SQL 11 takes its parameters by position, login name first and password
                    // second.
                    loSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESSCONTROL, 11), Parameter = loParameters });
                    oDataSetLoginDetails = moDBManager.GetData(loSQLs, false);

                    // A missing result set fails the login silently: no message is added, so
                    // callers only see the return code.
                    if (oDataSetLoginDetails == null || oDataSetLoginDetails.Tables.Count < 1)
                    {
                        //Login Fails
                        return iReturnCode;
                    }
                    // The login also fails when SQL 11 returns no row or its LOGIN_COUNT reads as
                    // the text "0". The match is on the string form, so a row with LOGIN_COUNT 3
                    // passes and one with 0 returns WRENCH_ERROR.
                    if (oDataSetLoginDetails.Tables[0].Rows.Count < 1 || oDataSetLoginDetails.Tables[0].Rows[0]["LOGIN_COUNT"].ToString().Equals("0"))
                    {
                        //Login Fails
                        return iReturnCode;
                    }

                    // A new parameter set looks up an existing LOGIN_DETAILS record that matches
                    // login name, server id and workstation id together.
                    oDataSetTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TEXT, sLoginName, CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oDataSetTemp, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER, iServerID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oDataSetTemp, "WORKSTATION_ID", CEnumerator.DBManager.DataTypes.TEXT, sWorkStationId, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                    // GetFieldValue writes LOGIN_ID into the caller's iLoginId through the ref.
                    // Any other return code leaves the method returning WRENCH_ERROR with no
                    // message.
                    if (moDBManager.GetFieldValue("LOGIN_DETAILS", "LOGIN_ID", ref iLoginId, oDataSetTemp) == CEnumerator.ReturnCode.WRENCH_OK)
                    {
                        // The first two token positions hold the server id and login id, the same
                        // positions GenerateToken above fills from the parsed session id and
                        // description.
                        sToken = GenerateToken(iServerID.ToString(), iLoginId.ToString(), sLoginName, sWorkStationId, sTimeZoneId);

                        // A token that is empty after trimming keeps the error code, although
                        // iLoginId already holds the found id at that point.
                        if (sToken.Trim().Length > 0)
                        {
                            iReturnCode = CEnumerator.ReturnCode.WRENCH_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                loErrorMessages = new List<string>();
                loErrorMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 1, loErrorMessages), "", -1, -1, "");

            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                loErrorMessages = null;
                loSQLs = null;
                moDBManager = null;
                oDataSetTemp = null;
                loParameters = null;
            }

            return iReturnCode;
        }

        /// <summary>
        /// Method to clean process status
        /// </summary>
        public CEnumerator.ReturnCode ResetProcessStatus()
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;

            List<string> loErrorMessages = null;
            List<string> loQueryItems = null;
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CDBManager moDBManager = new CDBManager(ref moBaton);
                loQueryItems = new List<string>();
                // SQL 1007 is executed as a single statement with no parameters.
                loQueryItems.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACCESSCONTROL, 1007));

                // When execution does not return WRENCH_OK, the method returns the error without
                // adding a message of its own.
                if (moDBManager.ExecuteSQL(loQueryItems) != CEnumerator.ReturnCode.WRENCH_OK)
                {
                    return iReturnCode;
                }
                else
                {
                    iReturnCode = CEnumerator.ReturnCode.WRENCH_OK;
                }
            }
            catch (Exception ex)
            {
                loErrorMessages = new List<string>();
                loErrorMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 1, loErrorMessages), "", -1, -1, "");
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                loErrorMessages = null;
                loQueryItems = null;
            }

            return iReturnCode;
        }

        /// <summary>
        /// Authenticate Guest Login
        /// </summary>
        public CEnumerator.ReturnCode ManageGuestLogin(ref string sToken, string sWorkStationId = "::1")
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;

            List<string> loErrorMessages = null;

            // sLoginName is declared but never used in this method.
            string sLoginName = string.Empty;
            int iNativeServerId = -1;
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                // NATIVE_SERVER_ID is read from SYS_CONFIG with no filter. Only an explicit
                // WRENCH_ERROR stops the flow, and that case adds ANALYTICS message 238 rather
                // than an access-control message.
                if (oDBManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNativeServerId) == CEnumerator.ReturnCode.WRENCH_ERROR)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ANALYTICS, 238), "", -1, -1, "");
                    return iReturnCode;
                }

                // The guest token uses the native server id, "-1" as the login id, "ADMIN" as the
                // login name and an empty time zone. The default workstation "::1" is the IPv6
                // loopback address.
                sToken = GenerateToken(iNativeServerId.ToString(), "-1", "ADMIN", sWorkStationId, "");

                // An empty token adds message 26 and returns the error, matching the check in the
                // string-token GenerateToken method.
                if (sToken.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 26), "", -1, -1, "");
                    return iReturnCode;
                }

                iReturnCode = CEnumerator.ReturnCode.WRENCH_OK;
            }
            catch (Exception ex)
            {
                loErrorMessages = new List<string>();
                loErrorMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 1, loErrorMessages), "", -1, -1, "");
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// Authenticate Guest Login
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageGuestLogin(string sAuthenticationId, string sPassword, int iObjectType)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;

            List<string> loErrorMessages = null;
            List<string> loParameters = null;

            string sLoginName = string.Empty;
            DataSet oDataSet = null;
            List<SQL> loSQLs = null;
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Rejects an empty authentication id, an empty password or a negative object type
                // with message 2. Object type 0 is accepted.
                if (string.IsNullOrEmpty(sAuthenticationId) || string.IsNullOrEmpty(sPassword) || iObjectType < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 2), "", -1, -1, "");
                    return iReturnCode;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);

                loParameters = new List<string>();
                loSQLs = new List<SQL>();
                // SQL 24 takes its parameters by position: object type, then authentication id,
                // then password.
                loParameters.Add(iObjectType.ToString());
                loParameters.Add(sAuthenticationId);
                loParameters.Add(sPassword);
                loSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESSCONTROL, 24), Parameter = loParameters });
                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(loSQLs, false);

                // Only the existence of a row matters and its contents are discarded. No table or
                // no row adds message 49.
                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 49), "", -1, -1, "");
                    return iReturnCode;
                }

                iReturnCode = CEnumerator.ReturnCode.WRENCH_OK;
            }
            catch (Exception ex)
            {
                loErrorMessages = new List<string>();
                loErrorMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 1, loErrorMessages), "", -1, -1, "");
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// Authenticate Guest Login
        /// </summary>
        public CEnumerator.ReturnCode ManageGuestLogin(string sAuthenticationId, string sPassword, int iObjectType, ref int iObjectId, ref string sToken, string sWorkStationId = "")
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;


            CDBManager oDBManager = null; ;
            List<string> loErrorMessages = null;
            List<string> loParameters = null;

            string sLoginName = string.Empty;
            DataSet oDataSet = null;
            List<SQL> loSQLs = null;
            int iNativeServerId = -1;
            int iGuestLoginId = -1;
            DataSet oDataSetTemp = null;
            // loSQL collects statements to execute at the end. It is reassigned at the start of
            // the try block and stays empty unless a guest row is found.
            List<string> loSQL = new List<string>();
            CTools moTools = new CTools(ref moBaton);
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                loSQL = new List<string>();

                // Repeats the validator's input check so that bad input returns here with message
                // 2 before any query runs.
                if (string.IsNullOrEmpty(sAuthenticationId) || string.IsNullOrEmpty(sPassword) || iObjectType < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 2), "", -1, -1, "");
                    return iReturnCode;
                }

                // On no match the validator has already added message 49, so this method returns
                // without adding a second message.
                if (ValidateManageGuestLogin(sAuthenticationId, sPassword, iObjectType) == CEnumerator.ReturnCode.WRENCH_ERROR)
                {
                    return iReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);

                // SQL 24 and 25 are given the same list object, so both receive whatever this list
                // holds when GetData runs.
                loParameters = new List<string>();
                loSQLs = new List<SQL>();
                loParameters.Add(iObjectType.ToString());
                loParameters.Add(sAuthenticationId);
                loParameters.Add(sPassword);
                loSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESSCONTROL, 24), Parameter = loParameters });
                loSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESSCONTROL, 25), Parameter = loParameters });

                // For object type 85, the incoming iObjectId is appended as a fourth parameter for
                // SQL 26. Because the list is shared, SQL 24 and 25 are also passed all four
                // values. iObjectId is read here as input and overwritten with the found object id
                // further down.
                if (iObjectType == 85) //reviewer
                {
                    loParameters.Add(iObjectId.ToString());
                    loSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESSCONTROL, 26), Parameter = loParameters });
                }
                oDataSet = new DataSet();
                // The code reads the tables in the order the statements were added: table 0 for
                // SQL 24, table 1 for SQL 25 and table 2 for SQL 26.
                oDataSet = oDBManager.GetData(loSQLs, false);

                // When SQL 24 returns no row, nothing is queued and no token is set. The execution
                // check below is then skipped and the method returns WRENCH_OK.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // For object type 85, SQL 26 must return at least one row. Otherwise REVIEW
                    // message 206 is added and nothing is recorded.
                    if (iObjectType == 85 && oDataSet.Tables[2].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.REVIEW, 206), "", -1, -1, "");
                        return iReturnCode;
                    }

                    // int.TryParse sets its out value to 0 when parsing fails, so an unparsable
                    // OBJECT_ID reaches the caller as 0 rather than the value passed in.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                    // The native server id comes from the first row of the SQL 25 result and stays
                    // 0 if it does not parse.
                    int.TryParse(oDataSet.Tables[1].Rows[0]["NATIVE_SERVER_ID"].ToString(), out iNativeServerId);

                    // An empty workstation id is replaced with "::1" in the token only. The
                    // IP_ADDRESS column further down is then left out instead of being filled with
                    // that default.
                    if (sWorkStationId.Length > 0)
                    {
                        sToken = GenerateToken(iNativeServerId.ToString(), "-1", "ADMIN", sWorkStationId, "");
                    }
                    else
                    {
                        sToken = GenerateToken(iNativeServerId.ToString(), "-1", "ADMIN", "::1", "");
                    }

                    // GetNextId is asked for the next GuestLoginId with a count of 1, and that
                    // value keys the new guest login record.
                    iGuestLoginId = GetNextId(CEnumerator.AccessControl.Identifiers.GuestLoginId, 1);
                    oDataSetTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetTemp, "GUEST_LOGIN_ID", CEnumerator.DBManager.DataTypes.NUMBER, iGuestLoginId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oDataSetTemp, "GUEST_USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDataSet.Tables[0].Rows[0]["GUEST_USER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    // LOGIN_ON is taken from moTools.GetDate at seconds accuracy.
                    CSQLManager.MakeParm(ref oDataSetTemp, "LOGIN_ON", CEnumerator.DBManager.DataTypes.DATE, moTools.GetDate(CEnumerator.TimeAccuracy.SECS, false), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                    if (sWorkStationId.Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDataSetTemp, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.TEXT, sWorkStationId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    }

                    // CSQLManager builds one statement for GUEST_LOGIN_DETAILS from the
                    // column/value set assembled above.
                    loSQL.Add(CSQLManager.GetSQL("GUEST_LOGIN_DETAILS ", oDataSetTemp));
                }

                // sToken is already set before this runs, so an execution failure returns
                // WRENCH_ERROR while the caller still holds the generated token.
                if (loSQL.Count > 0 && oDBManager.ExecuteSQL(loSQL) == CEnumerator.ReturnCode.WRENCH_ERROR)
                {
                    return iReturnCode;
                }
                else
                {
                    iReturnCode = CEnumerator.ReturnCode.WRENCH_OK;
                }
            }
            catch (Exception ex)
            {
                loErrorMessages = new List<string>();
                loErrorMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 1, loErrorMessages), "", -1, -1, "");
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// To accept privacy policy
        /// </summary>
        public CEnumerator.ReturnCode AcceptPrivacyPolicy(string sLoginName, string sPassword)
        {

            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager moDBManager = null;
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;
            CUtility moUtility = new CUtility(ref moBaton);

            List<string> oMessages = null;
            List<string> oParameters = null;
            string sQuery = string.Empty;
            int iUserId = -1;
            int iCheckPasswordNeverExpires = -1;
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // ValidateLogin can change sLoginName through its ref, and the update query below
                // uses the value it leaves behind. The iUserId and iCheckPasswordNeverExpires
                // values it returns are not used here.
                if (ValidateLogin(ref sLoginName, sPassword, ref iUserId, ref iCheckPasswordNeverExpires, false) != CEnumerator.ReturnCode.WRENCH_OK)
                {
                    return iReturnCode;
                }

                DataSet loDataSet = new DataSet();

                oTools = new CTools(ref moBaton);

                oParameters = new List<string>();
                oParameters.Add(sLoginName.ToString());
                // SQL 1009 gets the login name through GetSQL's parameter list when the query text
                // is built, rather than as positional parameters passed to GetData.
                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACCESSCONTROL, 1009, oParameters);
                moDBManager = new CDBManager(ref moBaton);

                // An empty query text leaves the result as WRENCH_ERROR without adding a message.
                if (sQuery.Length > 0)
                {
                    // The return code is taken directly from SQLOutOfTrans.
                    if (moDBManager.SQLOutOfTrans(sQuery) == CEnumerator.ReturnCode.WRENCH_OK)
                    {
                        iReturnCode = CEnumerator.ReturnCode.WRENCH_OK;
                    }
                    else
                    {
                        iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;
                    }
                }

            }
            catch (Exception e)
            {
                oMessages = new List<string>();
                oMessages.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 1, oMessages), "", -1, -1, "");

            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                moDBManager = null;
                oMessages = null;
                oParameters = null;

            }
            return iReturnCode;
        }

        /// <summary>
        /// To accept privacy policy
        /// </summary>
        public CEnumerator.ReturnCode AcceptPrivacyPolicy(SAMLLoginRequest oSAMLLoginRequest)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;
            CUtility moUtility = new CUtility(ref moBaton);

            List<string> oMessages = null;
            string sQuery = string.Empty;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The SAML request must pass ValidateSAMLLogin first. The delegated call then runs
                // ValidateLogin again on the request's LOGIN_NAME and PASSWORD, so both checks
                // have to succeed.
                if (ValidateSAMLLogin(oSAMLLoginRequest) != CEnumerator.ReturnCode.WRENCH_OK)
                {
                    return iReturnCode;
                }

                // The inner overload's return code is passed straight through, including any
                // messages it added to moBaton.
                iReturnCode = AcceptPrivacyPolicy(oSAMLLoginRequest.LOGIN_NAME, oSAMLLoginRequest.PASSWORD);

            }
            catch (Exception e)
            {
                oMessages = new List<string>();
                oMessages.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 1, oMessages), "", -1, -1, "");
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                oMessages = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// To accept privacy policy
        /// </summary>
        public CEnumerator.ReturnCode AcceptPrivacyPolicy(WindowsLoginRequest oWindowsLoginRequest)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.WRENCH_ERROR;
            CUtility moUtility = new CUtility(ref moBaton);

            List<string> oMessages = null;
            string sQuery = string.Empty;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The Windows request must pass ValidateWindowsLogin before delegating, and the
                // delegated overload then runs its own ValidateLogin on the same name and
                // password.
                if (ValidateWindowsLogin(oWindowsLoginRequest) != CEnumerator.ReturnCode.WRENCH_OK)
                {
                    return iReturnCode;
                }

                // Returns whatever the name/password overload returns, so a failed update shows up
                // as WRENCH_ERROR here as well.
                iReturnCode = AcceptPrivacyPolicy(oWindowsLoginRequest.LOGIN_NAME, oWindowsLoginRequest.PASSWORD);

            }
            catch (Exception e)
            {
                oMessages = new List<string>();
                oMessages.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESSCONTROL, 1, oMessages), "", -1, -1, "");
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                oMessages = null;
            }
            return iReturnCode;
        }
    }
}
