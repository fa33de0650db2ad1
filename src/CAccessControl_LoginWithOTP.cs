/*
 * Implements one-time-password logins for CAccessControl by checking the OTP and then delegating
 * to the 12-argument password Login overload, which issues the token and login id. Two routes
 * check an OTP. One looks up an OTP_ID row, unpacks login name, password and a timestamp through
 * GetOTPValues, and rejects timestamps more than five minutes old. The other passes login name and
 * OTP to CUtility.ValidateOTP. After a successful inner login, each public overload runs query 23
 * on the login id to get USER_ID, and the OTP_ID route also records the login against the OTP with
 * query 1005. Every public overload holds oLock from entry until its finally block.
 */
using System.Collections.Generic;
using System;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.AccessControl;
using Wrench_SQLBank;
using Wrench_MessageBank;

using System.DirectoryServices;
using System.Threading;
using Wrench_FileManager;
using System.Web;
using System.Security.Principal;
using System.Web.UI.WebControls;
using System.Xml.Serialization;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        /// <summary>
        /// Validates wrench user. <br />
        /// Authenticates user based on 'OTP' and 'WorkstationId', 
        /// and generates a token for successful login. <br />
        /// This token should be used thru out application for any subsequent MWatch module calls.
        /// </summary>
        /// <param name="iServerID">Server / Plant identifier</param>
        /// <param name="sOTP">OTP Value</param>
        /// <param name="sWorkStationId">User's Workstation identifier</param>
        /// <param name="sWorkStationName">User's Workstation name</param> 
        /// <param name="rsToken">[OUT] Wrench token for successful login.</param>
        /// <param name="rsLoginId">[OUT] User's Login identifier of user logged in.</param>
        /// <param name="iUserID">[OUT] User identifier of user logged in.</param>
        /// <param name="sLoginName">[OUT] User Login name logged in.</param>
        /// <param name="sLanguage">Language to use for generating language specific messages.</param> 
        /// <returns>Login Status. Success or Failure</returns>
        public CEnumerator.ReturnCode Login(int iServerID, string sOTP, string sWorkStationId, string sWorkStationName,
                                    ref string rsToken, ref string rsLoginId, ref int iUserID, ref string sLoginName, string sLanguage = "")
        {

            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);

            CTools oTools = new CTools(ref moBaton);

            // Stays RC_FAILURE until the inner Login call, so each early return before that call
            // reports failure.
            CEnumerator.ReturnCode iLoginStatus = CEnumerator.ReturnCode.RC_FAILURE;

            CUtility oCommon = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton); 

            List<string> lstError = null;
            string sLoginPassword = String.Empty;
            string sEpochTime = String.Empty;
            DateTime dEpochTime = DateTime.Now;
            DateTime dCurrentTime = DateTime.Now;
            DataSet dsOTPDetail;
        DataSet dsUpdateOTPDetail;
            List<string> lstSql; 
            List<string> lstUpdateSQL;
            string sLogin = string.Empty;
            int iOTPId = 0;
            // Filled by the inner Login call; this overload has no parameter to pass it back
            // through.
            int iActionFlag = -1;
            List<SQL> lstSQLs= null;


            try
            {
                // The lock is held through the OTP lookup, the inner Login call and the follow-up
                // queries, so other calls on this object that wait on oLock run one at a time; the
                // finally block releases it on every exit path.
                oLock.WaitOne(); //Lock 
                 
                oDiagnostic.WrenchDiagnosis(); 

                //// Check for OTP ////
                lstSql = new List<string>();
                // A null sOTP throws here and ends in the catch block with the generic message 1.
                lstSql.Add(sOTP.ToString());

                lstSQLs = new List<SQL>();
                // Query 13 takes the raw OTP as its only parameter; a matching row identifies the
                // OTP record.
                lstSQLs.Add(new SQL{Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 13), Parameter = lstSql});

                dsOTPDetail = new DataSet();
                dsOTPDetail = oDBManager.GetData(lstSQLs);

                // An empty result, or an OTP_ID that does not parse, leaves iOTPId at 0, which the
                // next check treats as an invalid OTP.
                if (dsOTPDetail != null && dsOTPDetail.Tables.Count > 0 && dsOTPDetail.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(dsOTPDetail.Tables[0].Rows[0]["OTP_ID"].ToString(), out iOTPId);                    
                }

                // OTP is invalid
                if (iOTPId <= 0)
        {
                    // Message 52 marks an OTP with no matching record; iLoginStatus is still
                    // RC_FAILURE at this point.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 52), CMessage.CATEGORY_FATAL, -1);
            return iLoginStatus;
        }
        
                // Get Login ID, Password and EpochTime from OTP.
                GetOTPValues(sOTP, ref sLoginName, ref sLoginPassword, ref sEpochTime);
        
                // Get Local Time
                DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false), out dCurrentTime);
                // The OTP is good for five minutes after its timestamp. For example, a timestamp
                // of 10:00:00 gives a limit of 10:05:00: at 10:05:00 the test is false and login
                // proceeds, and at 10:05:01 it is true and the OTP is rejected with message 40.
                if (DateTime.TryParse(sEpochTime, out dEpochTime) == true)
        {
                    // Check for Valid OTP    
                    if (dEpochTime.AddMinutes(5) < dCurrentTime)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 40), CMessage.CATEGORY_FATAL, -1);
                return iLoginStatus;
            }
        }
        else
        {
                    // Reached when the timestamp from GetOTPValues cannot be parsed as a date;
                    // message 39 is raised and no login is tried.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 39), CMessage.CATEGORY_FATAL, -1);
            return iLoginStatus;
        }

        //// Proceed with Login ////       

                iLoginStatus = this.Login(iServerID, sLoginName, sLoginPassword, sWorkStationId, sWorkStationName, ref rsToken,
                        ref rsLoginId, ref iActionFlag, "", sLanguage, false, null);

                // A success code alone is not enough: the follow-up updates need a non-blank login
                // id to key on.
                if (iLoginStatus == CEnumerator.ReturnCode.RC_SUCCESS && rsLoginId.Trim().Length > 0)
                {
                    // Update UsedOTP
                    dsUpdateOTPDetail = null;

                    dsUpdateOTPDetail = new DataSet();

                    lstUpdateSQL = new List<string>();

                    // Builds a one-parameter DataSet (LOGIN_ID as Int, EQUALS) that
                    // GetSetStatement turns into the SET part of the update.
                    CSQLManager.MakeParm(ref dsUpdateOTPDetail, "LOGIN_ID", CEnumerator.DBManager.DataTypes.Int, rsLoginId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    // The client time zone from moBaton is passed along so the generated statement
                    // is built for that zone.
                    sLogin = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdateOTPDetail);

                    lstSql = new List<string>();

                    // Order matters: query 1005's placeholders take the SET clause first and the
                    // OTP id second.
                    lstSql.Add(sLogin);
                    lstSql.Add(iOTPId.ToString());

                    lstUpdateSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 1005, lstSql));

                    // If this update fails, the method returns RC_FAILURE, although rsToken and
                    // rsLoginId may already have been filled by the inner Login call.
                    if (lstUpdateSQL.Count > 0 && oDBManager.ExecuteSQL(lstUpdateSQL) != CEnumerator.ReturnCode.RC_SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 26), CMessage.CATEGORY_FATAL, -1);
                        return CEnumerator.ReturnCode.RC_FAILURE;
                    }

                    // Update User ID
                    lstSQLs = new List<SQL>();
                    lstSql = new List<string>();
                    dsOTPDetail = new DataSet();

                    lstSql.Add(rsLoginId.ToString());

                    // Query 23 maps the login id just issued to its USER_ID.
                    lstSQLs.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 23), Parameter = lstSql });

                dsOTPDetail = oDBManager.GetData(lstSQLs);

                    if (dsOTPDetail != null && dsOTPDetail.Tables.Count > 0 && dsOTPDetail.Tables[0].Rows.Count > 0)
                {
                    // TryParse writes iUserID directly, so a USER_ID that does not parse sets the
                    // caller's value to 0 while the method still returns success.
                    Int32.TryParse(dsOTPDetail.Tables[0].Rows[0]["USER_ID"].ToString(), out iUserID);
            }
                    else
                    {
                        // No user row for a successful login id is reported with message 237 from
                        // the USER_MANAGEMENT module.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER_MANAGEMENT, 237), CMessage.CATEGORY_FATAL, -1);
                return CEnumerator.ReturnCode.RC_FAILURE;
            }
                    
        }
}
catch (Exception ex)
{
                // The exception text goes into message 1. The method then returns whatever
                // iLoginStatus held when the exception was thrown, which can be RC_SUCCESS if the
                // exception came after the inner Login call.
                lstError = new List<string>();
                lstError.Add(ex.Message.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 1, lstError), CMessage.CATEGORY_FATAL, -1);

}
finally
{
    // Runs after every return in the try block, so the lock is always released and the diagnostic
    // exit is always recorded.
    oLock.ReleaseMutex();    // Release Lock  
    oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

    oDiagnostic = null;
    lstError = null;
    oTools = null;
                oDBManager = null;
                lstSql = null;
                dsUpdateOTPDetail= null;
                dsOTPDetail = null;
                lstUpdateSQL = null;
                lstSQLs = null;
}

return iLoginStatus;
        }

        /// <summary>
        /// Login Access Control with OTP and Password to Validate wrench user. <br />
        /// Authenticates user based on 'LoginName', 'Password' and 'WorkstationId', and 'OTP' 
        /// and generates a token for successful login. <br />
        /// This token should be used thru out application for any subsequent MWatch module calls.
        /// </summary>
        /// <param name="iServerId">Server / Plant identifier</param>
        /// <param name="sOTP">OTP Value</param>
        /// <param name="sLoginName">Login Name for the user</param> 
        /// <param name="sPassword">Password for the user</param>
        /// <param name="sWorkStationId">User's Workstation identifier</param>
        /// <param name="sWorkStationName">User's Workstation name</param>
        /// <param name="rsToken">[OUT] Wrench token for successful login.</param>
        /// <param name="rsLoginId">[OUT] User's Login identifier of user logged in.</param>
        /// <param name="iUserID">[OUT] User identifier of user logged in.</param>
        /// <param name="iActionFlag">[OUT] Action flag for the user when password is about to expire.</param>
        /// <param name="sTimeZoneId">Client Time Zone ID</param>
        /// <param name="sLanguage">Language to use for generating language specific messages.</param> 
        /// <returns>Login Status. Success or Failure</returns>
        public CEnumerator.ReturnCode Login(int iServerID, string sOTP, string sLoginName, string sPassword, string sWorkStationId, string sWorkStationName,
                                    ref string rsToken, ref string rsLoginId, ref int iUserID, ref int iActionFlag, string sTimeZoneId = "", string sLanguage = "")
        {
            // Unlike the OTP-only overload, the login name and password come from the caller, and
            // the OTP is only checked against that login name by ValidateOTP.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);

            CTools oTools = new CTools(ref moBaton);           

            CEnumerator.ReturnCode iLoginStatus = CEnumerator.ReturnCode.RC_FAILURE;
            
            CUtility oCommon = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);

            List<string> lstError = null;

            Wrench_DataContract.Utilities.OTPAuthentication oOTPAuthentication = new Wrench_DataContract.Utilities.OTPAuthentication();

            DataSet oDSOTPDetail = null;
            List<string> lstSql = null;
            List<SQL> lstSQLs = null;

            try
            {
                oLock.WaitOne(); //Lock

                oDiagnostic.WrenchDiagnosis();

                // ValidateOTP receives the login name as AUTHENTICATION_ID and the USED status
                // value along with the OTP.
                oOTPAuthentication.AUTHENTICATION_ID = sLoginName;
                oOTPAuthentication.OTP = sOTP;
                oOTPAuthentication.UPDATE_STATUS = (int)CEnumerator.Utilities.UPDATE_STATUS.USED;

                //// Check if it is valid OTP
                if (oCommon.ValidateOTP(oOTPAuthentication) == CEnumerator.ReturnCode.RC_FAILURE)
                {
                    // This overload adds no message of its own here; any explanation comes from
                    // what ValidateOTP placed in moBaton.
                    return iLoginStatus;
                }

                // The caller's time zone and language are passed through, and false and null fill
                // the last two parameters, where the request-based overload passes
                // bAddOTPProcessFlag and its extra-parameter DataSet.
                iLoginStatus = Login(iServerID, sLoginName, sPassword, sWorkStationId, sWorkStationName, ref rsToken, ref rsLoginId, ref iActionFlag, sTimeZoneId, sLanguage, false, null);

                if (iLoginStatus == CEnumerator.ReturnCode.RC_SUCCESS && rsLoginId.Trim().Length > 0)
                {
                    // Update User ID
                    CDBManager oCDBMange = new CDBManager(ref moBaton);

                    // This path has no OTP_ID, so no used-OTP update runs; only the USER_ID lookup
                    // follows the login.
                    lstSQLs = new List<SQL>();
                    lstSql = new List<string>();
                    lstSql.Add(rsLoginId.ToString());

                    lstSQLs.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 23), Parameter = lstSql });

                    oDSOTPDetail = oCDBMange.GetData(lstSQLs);

                    if (oDSOTPDetail != null && oDSOTPDetail.Tables.Count > 0 && oDSOTPDetail.Tables[0].Rows.Count > 0)
                    {
                        // As in the first overload, a USER_ID that does not parse leaves iUserID
                        // at 0.
                        Int32.TryParse(oDSOTPDetail.Tables[0].Rows[0]["USER_ID"].ToString(), out iUserID);
                    }
                    else
                    {
                        // A successful login with no user row is turned into RC_FAILURE with
                        // message 237.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER_MANAGEMENT, 237), CMessage.CATEGORY_FATAL, -1);
                        return CEnumerator.ReturnCode.RC_FAILURE;
                    }                   
                }
            }
            catch (Exception ex)
            {
                // The exception message is logged, and the current iLoginStatus is returned
                // unchanged.
                lstError = new List<string>();
                lstError.Add(ex.Message.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 1, lstError), CMessage.CATEGORY_FATAL, -1);
            }
            finally
            {
                // Releases the lock that was taken at the start of the try block, including after
                // the early returns.
                oLock.ReleaseMutex();    // Release Lock  
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

                oDiagnostic = null;
                lstError = null;
                oTools = null;
                oCommon = null;
                oDBManager = null;
            }

            return iLoginStatus;
        }
        /// <summary>
        /// Validates wrench user. <br />
        /// Authenticates user based on 'LoginId', 'PassWord' and 'WorkstationId', 
        /// and generates a token for successful login. <br />
        /// This token should be used thru out application for any subsequent MWatch module calls.
        /// </summary>
        /// <param name="oLoginRequest">Input parameters used for Login</param>
        /// <returns>DataResponse</returns>
        public DataResponse Login(LoginRequest oLoginRequest)
        {
            // Builds a DataResponse instead of ref outputs: a "LOGIN" entry holding one list of
            // named fields. Success or failure is signalled through
            // moBaton.Messages.ProcessStatus.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);

            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode iLoginStatus = CEnumerator.ReturnCode.RC_FAILURE;
            CUtility oCommon = new CUtility(ref moBaton);
            CDBManager oCDBMange = new CDBManager(ref moBaton);
            List<string> lstError = null;
            Wrench_DataContract.Utilities.OTPAuthentication oOTPAuthentication = new Wrench_DataContract.Utilities.OTPAuthentication();
            DataSet oDSOTPDetail = null;
            List<string> lstQueries = null;
            List<SQL> lstSQLs = null;

            string sToken = string.Empty;
            string sLoginName = string.Empty;
            int iOTPId = -1;
            string sLoginPassword = string.Empty;
            string sEpochTime = string.Empty;
            CCryptography oCCryptography = new CCryptography(ref moBaton);

            int iActionFlag1 = 0;
            int iUserId = -1;
            int iOrigindId = -1;

            

            string sLoginId = string.Empty;
            DateTime dEpochTime = DateTime.Now;
            DateTime dCurrentTime = DateTime.Now;
            // Set only on the OTP-without-login-name path, after its expiry check passes; it alone
            // decides whether the used-OTP update runs.
            bool bOTPValidated = false;
            DataSet oDSUpdateOTPDetail;
            string sLogin = string.Empty;
            List<string> lstSql;
         

        // The same object is returned on every path. The finally block adds the "LOGIN" data
        // before the return completes, so even early failures return a response with that entry,
        // possibly with an empty field list.
        DataResponse oDataResponse = new DataResponse();
        List<List<BaseDataType>> oPopulatedData = new List<List<BaseDataType>>();
        List<BaseDataType> oOutputData = new List<BaseDataType>();
        BaseDataType oOutputDataType = new BaseDataType();

            DataSet oDSInputData = new DataSet();
            DataRow oInputRow;
            // Starts true and is cleared when an OTP has already been checked here or the request
            // sets OTP_VALIDATION_REQUIRED to 0; its value is passed to the inner Login call.
            bool bAddOTPProcessFlag = true;

            try
            {
                oLock.WaitOne(); //Lock

                oDiagnostic.WrenchDiagnosis();

                // A null login name or password stays as an empty string instead of being passed
                // on as null.
                if (oLoginRequest.LOGIN_NAME != null)
                {
                    sLoginName = oLoginRequest.LOGIN_NAME;
                }

                if (oLoginRequest.PASSWORD != null)
                {
                    sLoginPassword = oLoginRequest.PASSWORD;
                }

                // A non-empty password is encrypted only when IS_PASSWORD_ENCRYPTED is exactly 0.
                // A null flag or any other value passes the password through as given.
                if (oLoginRequest.PASSWORD != null && oLoginRequest.PASSWORD.ToString().Length > 0
                        && oLoginRequest.IS_PASSWORD_ENCRYPTED != null && oLoginRequest.IS_PASSWORD_ENCRYPTED == 0)
                {
                    sLoginPassword = oCCryptography.EncryptString(oLoginRequest.PASSWORD);
                }

        //// Proceed with OTP Validation ////
        if (oLoginRequest.OTP != null && oLoginRequest.OTP.Trim().Length > 0 
                && oLoginRequest.LOGIN_NAME != null && oLoginRequest.LOGIN_NAME.Trim().Length > 0)
                {
                    // Path taken when both the OTP and the login name are non-blank: the OTP is
                    // checked against that login name, as in the second overload.
                    oOTPAuthentication.AUTHENTICATION_ID = oLoginRequest.LOGIN_NAME;
                    oOTPAuthentication.OTP = oLoginRequest.OTP;
                    oOTPAuthentication.UPDATE_STATUS = (int)CEnumerator.Utilities.UPDATE_STATUS.USED;

                    //// Check if it is valid OTP
                    if (oCommon.ValidateOTP(oOTPAuthentication) == CEnumerator.ReturnCode.RC_FAILURE)
                    {
                // Failure is signalled only through ProcessStatus; the response carries no login
                // fields.
                moBaton.Messages.ProcessStatus = (short)CEnumerator.ReturnCode.RC_FAILURE;
                return oDataResponse;
            }

                    // The OTP has already been checked here, so the inner Login call is told not
                    // to add its own OTP step.
                    bAddOTPProcessFlag = false;
        }
        else if (oLoginRequest.OTP != null && oLoginRequest.OTP.Trim().Length > 0) 
        {
                    // OTP is provided without LoginName

                    // Check for OTP

                    lstQueries = new List<string>();
                    // Path taken when only an OTP is given: the OTP record must identify the user,
                    // and GetOTPValues overwrites sLoginName and sLoginPassword, so request values
                    // are ignored.
                    lstQueries.Add(oLoginRequest.OTP.ToString());
            lstSQLs = new List<SQL>();
                    lstSQLs.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 13), Parameter = lstQueries });
                    
                    oDSOTPDetail = new DataSet();
                    oDSOTPDetail = oCDBMange.GetData(lstSQLs);

                    if (oDSOTPDetail != null && oDSOTPDetail.Tables.Count > 0 && oDSOTPDetail.Tables[0].Rows.Count > 0)
                    {
                        // A missing row or an OTP_ID that does not parse leaves iOTPId at -1,
                        // which the next check rejects.
                        Int32.TryParse(oDSOTPDetail.Tables[0].Rows[0]["OTP_ID"].ToString(), out iOTPId);                        
                    }

                    // OTP is invalid
                    if (iOTPId <= 0)
        {
                        // Same rejection as the OTP-only overload (message 52), with ProcessStatus
                        // also set to failure.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 52), CMessage.CATEGORY_FATAL, -1);
                moBaton.Messages.ProcessStatus = (short)CEnumerator.ReturnCode.RC_FAILURE;
                return oDataResponse;
            }

                    // Get Login ID, Password and EpochTime from OTP.
                    GetOTPValues(oLoginRequest.OTP, ref sLoginName, ref sLoginPassword, ref sEpochTime);

                    // Get Local Time
                    DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false), out dCurrentTime);
                    // Same five-minute window as the OTP-only overload: a timestamp of 10:00:00 is
                    // accepted up to 10:05:00 and rejected from 10:05:01.
                    if (DateTime.TryParse(sEpochTime, out dEpochTime) == true)
        {
                        // Check for Valid OTP                        
                        if (dEpochTime.AddMinutes(5) < dCurrentTime)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 40), CMessage.CATEGORY_FATAL, -1);
                    moBaton.Messages.ProcessStatus = (short)CEnumerator.ReturnCode.RC_FAILURE;
                    return oDataResponse;
                }
                // Both flags are set only after the window check passes, so an expired OTP never
                // reaches the used-OTP update.
                bOTPValidated = true;
                bAddOTPProcessFlag = false;
            }
            else
            {
                        // A timestamp from GetOTPValues that cannot be parsed ends the call with
                        // message 39.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 39), CMessage.CATEGORY_FATAL, -1);
                moBaton.Messages.ProcessStatus = (short)CEnumerator.ReturnCode.RC_FAILURE;
                return oDataResponse;
            }

        }


        //// Proceed with Login ////

        oDSInputData = GetSchemaLoginAdditionalParameters();
                // The row is built from the INPUT_MAIN schema, so every column name written below
                // must exist there or the assignment throws.
                oInputRow = oDSInputData.Tables["INPUT_MAIN"].NewRow();


                // Populate Location Related Information
                if (oLoginRequest.GPS_LONGITUDE != null)
                {
                    // Optional location values are copied only when present; absent ones keep the
                    // column default.
                    oInputRow["GPS_LONGITUDE"] = oLoginRequest.GPS_LONGITUDE;
                }

                if (oLoginRequest.GPS_LATITUDE != null)
                {
                    oInputRow["GPS_LATITUDE"] = oLoginRequest.GPS_LATITUDE;
                }

                if (oLoginRequest.GPS_ALTITUDE != null)
                {
                    oInputRow["GPS_ALTITUDE"] = oLoginRequest.GPS_ALTITUDE;
                }

                oInputRow["GPS_LOCATION"] = oLoginRequest.GPS_LOCATION;

                if (oLoginRequest.SKIP_STRONG_PWD_VALIDATION != null)
                {
                    oInputRow["SKIP_STRONG_PWD_VALIDATION"] = oLoginRequest.SKIP_STRONG_PWD_VALIDATION;
                }

                // Only an explicit 0 turns off the inner OTP step; null or any other value keeps
                // the flag as set above.
                if (oLoginRequest.OTP_VALIDATION_REQUIRED != null && oLoginRequest.OTP_VALIDATION_REQUIRED == 0)
                {
                    bAddOTPProcessFlag = false;
                }

                // Exactly one row is added, and it goes to the inner Login call together with the
                // rest of the DataSet.
                oDSInputData.Tables["INPUT_MAIN"].Rows.Add(oInputRow);



                // Results go into local variables, which are copied into the response fields
                // below.
                iLoginStatus = this.Login(oLoginRequest.SERVER_ID, sLoginName, sLoginPassword, oLoginRequest.WORKSTATION_ID, oLoginRequest.WORKSTATION_NAME,
                        ref sToken, ref sLoginId, ref iActionFlag1, oLoginRequest.TIME_ZONE_ID, oLoginRequest.LANGUAGE, bAddOTPProcessFlag, oDSInputData);


        // TOKEN, LOGIN_ID and ACTION_FLAG are added whatever the login result, so a failed login
        // still returns these three fields with the values the inner call left.
        oOutputDataType = new BaseDataType();
        oOutputDataType.FieldName = "TOKEN";
                oOutputDataType.Value = sToken;
        oOutputDataType.ValueType = (int)CEnumerator.DataTypes.STRING;
        oOutputData.Add(oOutputDataType);

              
        oOutputDataType = new BaseDataType();
        oOutputDataType.FieldName = "LOGIN_ID";
                oOutputDataType.Value = sLoginId;
        oOutputDataType.ValueType = (int)CEnumerator.DataTypes.STRING;
        oOutputData.Add(oOutputDataType);

       
        oOutputDataType = new BaseDataType();
        oOutputDataType.FieldName = "ACTION_FLAG";
                oOutputDataType.Value = iActionFlag1;
        oOutputDataType.ValueType = (int)CEnumerator.DataTypes.INT;
        oOutputData.Add(oOutputDataType);



                // Any return code other than RC_SUCCESS or RC_FAILURE falls through both branches
                // and leaves ProcessStatus untouched here.
                if (iLoginStatus == CEnumerator.ReturnCode.RC_SUCCESS)
                {
                    // A success without a login id skips both lookups and the OTP update, but is
                    // still reported as success below.
                    if (sLoginId.Trim().Length > 0)
            {
                        // Update User ID
                        oCDBMange = new CDBManager(ref moBaton);

                        lstSQLs = new List<SQL>();
                        lstQueries = new List<string>();
                        lstQueries.Add(sLoginId.ToString());

                        // Query 23 supplies both USER_ID and ORIGIN_ID for the login id just
                        // issued.
                        lstSQLs.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 23), Parameter = lstQueries });

                        oDSOTPDetail = oCDBMange.GetData(lstSQLs);

                        if (oDSOTPDetail != null && oDSOTPDetail.Tables.Count > 0 && oDSOTPDetail.Tables[0].Rows.Count > 0)
                        {
                            // A USER_ID that does not parse is sent as 0, because TryParse
                            // overwrites the initial -1.
                            Int32.TryParse(oDSOTPDetail.Tables[0].Rows[0]["USER_ID"].ToString(), out iUserId);

                            // Populate  UserID            
                            oOutputDataType = new BaseDataType();
                            oOutputDataType.FieldName = "USER_ID";
                            oOutputDataType.Value = iUserId;
                            oOutputDataType.ValueType = (int)CEnumerator.DataTypes.INT;
                            oOutputData.Add(oOutputDataType);

                            // ORIGIN_ID is read from the same first row and follows the same parse
                            // rule.
                            Int32.TryParse(oDSOTPDetail.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOrigindId);

                            // Populate OriginId            
                            oOutputDataType = new BaseDataType();
                            oOutputDataType.FieldName = "ORIGIN_ID";
                            oOutputDataType.Value = iOrigindId;
                            oOutputDataType.ValueType = (int)CEnumerator.DataTypes.INT;
                            oOutputData.Add(oOutputDataType);
                        }
                        else
                        {
                            // A login with no user row becomes a failure, but TOKEN, LOGIN_ID and
                            // ACTION_FLAG are still returned through the finally block.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER_MANAGEMENT, 237), CMessage.CATEGORY_FATAL, -1);
                    moBaton.Messages.ProcessStatus = (short)CEnumerator.ReturnCode.RC_FAILURE;
                    return oDataResponse;
                }



                        // Only the OTP-only path records the OTP against the login; the path with
                        // a login name relies on ValidateOTP.
                        if (bOTPValidated == true)
                {
                            // Update UsedOTP
                            oDSUpdateOTPDetail = null;

                            oDSUpdateOTPDetail = new DataSet();

                            lstSql = new List<string>();

                // Same SET-statement construction as the OTP-only overload, keyed on the new login
                // id.
                CSQLManager.MakeParm(ref oDSUpdateOTPDetail, "LOGIN_ID", CEnumerator.DBManager.DataTypes.Int, sLoginId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                            sLogin = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSUpdateOTPDetail);

                            lstQueries = new List<string>();

                            lstQueries.Add(sLogin);
                            // The second placeholder of query 1005 gets the OTP_ID found earlier
                            // on this path.
                            lstQueries.Add(iOTPId.ToString());

                            lstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 1005, lstQueries));

                            // On a failed update the response keeps the token already placed in
                            // its fields, while ProcessStatus reports failure.
                            if (lstSql.Count > 0 && oCDBMange.ExecuteSQL(lstSql) != CEnumerator.ReturnCode.RC_SUCCESS)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 26), CMessage.CATEGORY_FATAL, -1);
                        moBaton.Messages.ProcessStatus = (short)CEnumerator.ReturnCode.RC_FAILURE;
                        return oDataResponse;
                    }
                }

                    }

                    // Reached only after every follow-up step on the success path has passed.
                    moBaton.Messages.ProcessStatus = (short)CEnumerator.ReturnCode.RC_SUCCESS;

                }
                else if (iLoginStatus == CEnumerator.ReturnCode.RC_FAILURE)
                {
                    // The inner Login call failed; the token and login-id fields already added are
                    // still returned.
                    moBaton.Messages.ProcessStatus = (short)CEnumerator.ReturnCode.RC_FAILURE;
                    return oDataResponse;
                }

}
catch (Exception ex)
{
                // The exception is logged as message 1, but ProcessStatus is not changed here.
                lstError = new List<string>();
                lstError.Add(ex.Message.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 1, lstError), CMessage.CATEGORY_FATAL, -1);

}
finally
{
                // Adding the output is wrapped so that any exception from it is swallowed and the
                // lock release and diagnostic exit below still run.
                try
                {
                    oPopulatedData.Add(oOutputData);
                    oDataResponse.DataList.Add("LOGIN", oPopulatedData);
                }
                catch
                {
                }

                // Releases the lock on every path, including each early return above.
                oLock.ReleaseMutex();    // Release Lock  
    oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

    oDiagnostic = null;
    lstError = null;
    oTools = null;
    oCommon = null;
                oCDBMange = null;
}

return oDataResponse;
        }


        /// <summary>
        /// Gets an additional parameters schema.
        /// </summary>
        /// <returns>DataSet</returns>
        private DataSet GetSchemaLoginAdditionalParameters()
        {
            // Builds the INPUT_MAIN schema that the request-based overload fills with one row of
            // location and password-policy values; it must be called before any row is created.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);

            DataTable oData = null;
            DataSet oAdditionalParameters = new DataSet();

            try
            {
                oDiagnostic.WrenchDiagnosis();

                CTools oTools = new CTools(ref moBaton);

                oData = new DataTable();
                // The request-based overload finds this table by name, so the name must stay
                // INPUT_MAIN.
                oData.TableName = "INPUT_MAIN";

                // Column names match the keys that Login(LoginRequest) writes into the row, so the
                // two lists must be kept the same.
                oTools.AddInputDataColumn(ref oData, "GPS_LATITUDE", CEnumerator.DBManager.DataTypes.Decimal);
                oTools.AddInputDataColumn(ref oData, "GPS_LONGITUDE", CEnumerator.DBManager.DataTypes.Decimal);
                oTools.AddInputDataColumn(ref oData, "GPS_ALTITUDE", CEnumerator.DBManager.DataTypes.Decimal);
                oTools.AddInputDataColumn(ref oData, "GPS_LOCATION", CEnumerator.DBManager.DataTypes.String);

                // Integer column; the caller copies SKIP_STRONG_PWD_VALIDATION into it only when
                // the request gives a value.
                oTools.AddInputDataColumn(ref oData, "SKIP_STRONG_PWD_VALIDATION", CEnumerator.DBManager.DataTypes.Int);


                //// Place additional pameter in the datatable.
                oAdditionalParameters.Tables.Add(oData);
            }
            finally
            {
                // There is no catch block, so an exception while building the schema reaches the
                // caller after the diagnostic exit is recorded.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

                oDiagnostic = null;
                oData = null;
            }
            // Returns a DataSet with one empty table; the caller adds the only row.
            return oAdditionalParameters;
        }
    }
}
