/*
 * Resolves a login identifier to a user record and returns that user's details, plus configuration
 * details for database-authenticated users, and issues and unpacks encrypted guest tokens.
 * GetLoginPrerequisites reads the email and mobile login switches from system configuration,
 * matches the supplied name by email, mobile number or login name, validates the user, then loads
 * user and configuration rows into a DataResponse. The DataResponse GuestLogin overload holds
 * oLock and calls the ReturnCode overload, which checks the OTP, builds a token and encrypts it
 * behind fixed-width authentication fields. GetGuestTokenValues reverses that fixed-width layout.
 * Failures are reported through moBaton.Messages, and each method records diagnosis IN and OUT.
 */
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.AccessControl;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using SharedCls = Wrench_Shared;
using NbUtilsCls = Wrench_Utilities;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        #region Login

        /// <summary>
        /// Used to get the User Dtl informations for Logging In
        /// </summary> 
        public DataResponse GetLoginPrerequisites(DataRequest ogetLoginRequest)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CUtility objCore = new CUtility(ref moBaton);

            CDBManager objDBMgr = null;
            List<string> lstLog = null;
            List<string> lstCondition = null;
            Dictionary<string, string> dictSQLClauses = null;
            DataResponse objResponse = null;
            DataResponse objConfigResponse = null;
            string sFilterCondition = "";
            String sLoginName = string.Empty;
            CUtility objUtil = null;
            int nLoginWithEmail = 0;
            int nLoginWithMobile = 0;
            int nOriginId = 0;
            int nUserId = 0;
            int nAuthenticationMode = 0;
            List<SQL> lstSQL = null;
            DataSet objSetTemp = null;
            DataSet objReturnData = null;
            int nClear = -1;
            int nBegin = -1;
            try
            {
                oDiagnosis.WrenchDiagnosis(SharedCls.CEnumerator.DiagnosisTrigger.IN);
                objDBMgr = new CDBManager(ref moBaton);
                objUtil = new CUtility(ref moBaton);

                // Check whether any parameter passed is null.
                if (ogetLoginRequest == null || ogetLoginRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON,2));
                    moBaton.Messages.ProcessStatus = -1;
                    return objResponse;
                }

                // Get Parameter value to fetch data.
                for (int nRow = 0; nRow < ogetLoginRequest.objectProperties.Count; nRow++)
                {
                    // The property name is compared upper-cased, so "login_name" also matches; if
                    // several entries match, the last one wins.
                    if (ogetLoginRequest.objectProperties[nRow].PROPERTY is string && ogetLoginRequest.objectProperties[nRow].PROPERTY.ToUpper() == "LOGIN_NAME" && ogetLoginRequest.objectProperties[nRow].PROPERTY_VALUE is string)
                    {
                        sLoginName = ogetLoginRequest.objectProperties[nRow].PROPERTY_VALUE;
                    }
                }

                // Get Filter Criteria
                if (ogetLoginRequest.filterCriteria != null && ogetLoginRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = objUtil.MakeFilterCondition(ogetLoginRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        // A filter "A = 1" becomes " AND ( A = 1 )", ready to append to an
                        // existing WHERE clause.
                        sFilterCondition = " AND "+"( "+ sFilterCondition+" )";
                    }
                }

                if (string.IsNullOrEmpty(sLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return objResponse;
                }
                // The name SYSTEM, in any letter case and with surrounding spaces trimmed, is
                // turned away with message 62; ProcessStatus is not set on this path.
                if(sLoginName.ToUpper().Trim() == "SYSTEM")
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 62));
                    return objResponse;
                }

                // Fetch the login settings from the system configuration.
                objReturnData = new DataSet();
                // Only the two ALLOW_LOGIN flags from this row are read below; the other listed
                // fields are selected but not used in this method.
                objReturnData = objDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 10),"ALLOW_LOGIN_WITH_EMAIL,ALLOW_LOGIN_WITH_MOBILE_NO,NATIVE_SERVER_ID,PRIVACY_POLICY_VERSION,GUEST_USER_LOGIN_NAME"),false);

                if (objReturnData == null || objReturnData.Tables.Count < 1 || objReturnData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 255, lstCondition, 1));
                    return objResponse;
                }
                // Convert.ToInt32 throws on a DBNull column; the catch block then reports the
                // exception text through message 1.
                nLoginWithEmail = Convert.ToInt32(objReturnData.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_EMAIL"]);
                nLoginWithMobile = Convert.ToInt32(objReturnData.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_MOBILE_NO"]);

                // When either switch is on, the supplied name is looked up as an email, a mobile
                // number or either, depending on which switches are on; when both are 0, it is
                // treated as a plain login name.
                if (nLoginWithEmail == 1 || nLoginWithMobile == 1)
                {
                    lstCondition = new List<string>();
                    lstCondition.Add(sLoginName);

                    lstSQL = new List<SQL>();
                    if (nLoginWithEmail == 1 && nLoginWithMobile == 0)
                    {
                        lstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 106), Parameter = lstCondition });    //EMail
                    }
                    else if (nLoginWithEmail == 0 && nLoginWithMobile == 1)
                    {
                        lstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 132), Parameter = lstCondition });    //MobileNumber
                    }
                    else if (nLoginWithEmail == 1 && nLoginWithMobile == 1)
                    {
                        lstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 133), Parameter = lstCondition });    //EMail and MobileNumber
                    }

                    objSetTemp = new DataSet();
                    objSetTemp = objDBMgr.GetData(lstSQL);
                    if (objSetTemp == null || objSetTemp.Tables.Count < 1 || objSetTemp.Tables[0].Rows.Count < 1)
                    {
                        if (nLoginWithEmail == 1 && nLoginWithMobile == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 47));   //Invalid Username Email
                        }
                        if (nLoginWithEmail == 0 && nLoginWithMobile == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 47)); // Invalid Mobile Number
                        }
                        if (nLoginWithEmail == 1 && nLoginWithMobile == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 47)); // Invalid Username Email Mobile Number
                        }
                        return objResponse;
                    }

                    // An identifier that matches more than one user is rejected with the same
                    // generic message, so no user is chosen when the match is ambiguous.
                    if (objSetTemp.Tables[0].Rows.Count > 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 47));
                        return objResponse;
                    }
                    // The identifier is replaced by the stored LOGIN_NAME, so an email such as a
                    // user's address is turned into that user's login name before IsValidUser
                    // runs; TryParse leaves nUserId at 0 if USER_ID is not numeric.
                    sLoginName = objSetTemp.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                    Int32.TryParse(objSetTemp.Tables[0].Rows[0]["USER_ID"].ToString(), out nUserId);
                }
                else
                {
                    //Fetch USER_ID from LOGIN_NAME
                    objSetTemp = new DataSet();
                    CSQLManager.MakeParm(ref objSetTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQ); // To accept underscore in the username

                    objDBMgr.GetFieldValue<Int32>("USER_MSTR", "USER_ID", ref nUserId, objSetTemp);
                }

                // Records how many messages exist before validation, so that any messages
                // IsValidUser adds can be stripped again.
                nBegin = moBaton.Messages.Count;

                //To Validate Login Prerequisites
                if (!objUtil.IsValidUser(sLoginName))
                {
                    nClear = moBaton.Messages.Count;
                    if (nClear > nBegin)
                    {
                        // Removes only the messages added by IsValidUser, working from the end
                        // back. For example, with nBegin 2 and nClear 5, indexes 4, 3 and 2 are
                        // removed, and the caller then sees the single generic message 47.
                        for (int nEnd = nClear - 1; nEnd >= nBegin; nEnd--)
                        {
                            moBaton.Messages.RemoveAt(nEnd);
                        }
                    }
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 47)); // Invalid LoginName
                    return objResponse;
                }

                #region to fetch config dtls

                dictSQLClauses = new Dictionary<string, string>();
                //to fetch after login config dtls
                objDBMgr = new CDBManager(ref moBaton);

                lstCondition = new List<string>();
                lstSQL = new List<SQL>();
                // If no user was resolved, nUserId is still 0 and that value is passed as the
                // query parameter.
                lstCondition.Add(nUserId.ToString());
                lstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 114), Parameter = lstCondition });//USER_DTL
                objSetTemp = new DataSet();
                objSetTemp = objDBMgr.GetData(lstSQL);

                if (objSetTemp != null && objSetTemp.Tables.Count > 0 && objSetTemp.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(objSetTemp.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString(), out nAuthenticationMode);
                    Int32.TryParse(objSetTemp.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out nOriginId);
                    // Configuration details are loaded only for authentication mode 0; for other
                    // modes objConfigResponse stays null and the response holds only USER_DTL.
                    if (nAuthenticationMode == 0) //0-DBLogin
                    {
                        objReturnData = new DataSet();
                        CSQLManager.MakeParm(ref objReturnData, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOriginId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        CSQLManager.MakeParm(ref objReturnData, "ORIGIN", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.ConfigDetailsOriginType.DATABASE).ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        // Counts ORIGIN rows whose ORIGIN_ID is the user's origin and whose ORIGIN
                        // is the DATABASE type. If there is at least one, query 319 is run without
                        // parameters; otherwise query 318 is run with the origin id.
                        if (objDBMgr.GetRowCount("ORIGIN", "ORIGIN_ID", objReturnData) > 0)
                        {
                            dictSQLClauses.Add("CONFIG_DTL", CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 319));
                            objConfigResponse = objDBMgr.GetData(dictSQLClauses);
                        }
                        else
                        {
                            lstCondition = new List<string>();
                            lstCondition.Add(nOriginId.ToString());
                            dictSQLClauses.Add("CONFIG_DTL", CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, 318, lstCondition));
                            objConfigResponse = objDBMgr.GetData(dictSQLClauses);
                        }

                    }


                }
                // Renaming the table sets the key under which ConvertDataSetToDataResponse stores
                // the user rows in DataList.
                objSetTemp.Tables[0].TableName = "USER_DTL";
                objResponse = objCore.ConvertDataSetToDataResponse(objSetTemp);
                if (objConfigResponse != null)
                {
                    // The CONFIG_DTL list from the separate configuration response is merged into
                    // the same DataList, so the caller gets both sets of rows in one response.
                    objResponse.DataList.Add("CONFIG_DTL", objConfigResponse.DataList["CONFIG_DTL"]);
                }
                #endregion

                // Reached only after every step succeeds. Early returns leave ProcessStatus as it
                // was, or at -1 on the null-request and empty-name paths.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                lstLog = new List<string>();
                lstLog.Add(ex.Message);
                // The exception text is reported through message 1; objResponse keeps any value it
                // already had, so it is null if the failure came before the conversion.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1, lstLog));
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(SharedCls.CEnumerator.DiagnosisTrigger.OUT);
                oDiagnosis = null;

                objDBMgr = null;
                lstLog = null;
                lstCondition = null;
                dictSQLClauses = null;
                objUtil = null;
            }

            return objResponse;
        }


        #endregion
        /// <summary>
        /// Validates the guest's OTP, generates a token for the native server, and returns it
        /// through sToken in encrypted form. The result is SUCCESS only when the encrypted token
        /// has been assigned.
        /// </summary>
        public CEnumerator.ReturnCode GuestLogin(GuestLoginRequest guestLogin, ref string sToken)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            List<string> lstLog = null;
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.FAILURE;
            int nDefaultServerId = -1;
            CDBManager objDBMgr = null;

            try
            {

                oDiagnosis.WrenchDiagnosis(SharedCls.CEnumerator.DiagnosisTrigger.IN);
                objDBMgr = new CDBManager(ref moBaton);

                //Check whether any parameter passed is null
                if (guestLogin == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_SHEET, 2));
                    return nRetVal;
                }

                // UPDATE_STATUS 1 is passed with the OTP to ValidateOTP. A result of -1 returns
                // FAILURE without adding a message here.
                OTPAuthentication objOTP = new OTPAuthentication();
                objOTP.AUTHENTICATION_ID = guestLogin.AUTHENTICATION_ID;
                objOTP.UPDATE_STATUS = 1;
                objOTP.OTP = guestLogin.AUTHENTICATION_KEY;
                CUtility objCore = new CUtility(ref moBaton);
                var result = objCore.ValidateOTP(objOTP);
                if (((int)result) == -1)
                {
                    return nRetVal;
                }

                // The server id comes from SYS_CONFIG.NATIVE_SERVER_ID, and a -1 return from the
                // lookup is reported as message 238.
                if ((int)objDBMgr.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref nDefaultServerId) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, 238));
                    return nRetVal;
                }

                // The token is issued with "-1" and "admin" as arguments, and with the request's
                // workstation id, or the fixed "::2" when none is given.
                sToken = GenerateToken(nDefaultServerId.ToString(), "-1", "admin", string.IsNullOrEmpty(guestLogin.WORK_STATION_ID) ? "::2" : guestLogin.WORK_STATION_ID, "");
                
                if (sToken.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26));
                    return nRetVal;
                }
                // Encrypt Validate Token

                CCryptography objEncrypt = new CCryptography(ref moBaton);
                // Layout is the authentication type right-aligned in 16 characters, then the
                // authentication id right-aligned in 100 characters, then the token. For example,
                // type 2 becomes 15 spaces followed by "2". PadLeft never truncates, so values
                // must fit those widths for GetGuestTokenValues to split the string at the same
                // fixed offsets.
                sToken = objEncrypt.EncryptString(guestLogin.AUTHENTICATION_TYPE.ToString().PadLeft(16) + guestLogin.AUTHENTICATION_ID.PadLeft(100)
                    + sToken); //Storing AUTHENTICATION_TYPE and AUTHENTICATION_ID along with Token
                nRetVal = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                lstLog = new List<string>();
                lstLog.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_SHEET, 1, lstLog));
                nRetVal = CEnumerator.ReturnCode.FAILURE;
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(SharedCls.CEnumerator.DiagnosisTrigger.OUT);
                oDiagnosis = null;

                lstLog = null;
            }

            return nRetVal;

        }

        /// <summary>
        /// Wraps the ReturnCode overload under oLock and returns the token as a TOKEN string field
        /// inside a LOGIN list.
        /// </summary>
        public DataResponse GuestLogin(GuestLoginRequest guestLogin)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager objDBMgr = new CDBManager(ref moBaton);
            List<string> lstLog = null;

            string sToken = string.Empty;
            DataResponse objLoginInfo = new DataResponse();
            List<List<BaseDataType>> listOfData = new List<List<BaseDataType>>();
            List<BaseDataType> listProperties = new List<BaseDataType>();
            BaseDataType token = new BaseDataType();


            try
            {
                // The mutex is released in the finally block, so every path that acquires it also
                // frees it.
                oLock.WaitOne();

                oDiagnosis.WrenchDiagnosis(SharedCls.CEnumerator.DiagnosisTrigger.IN);

                // On failure this returns at once, but the finally block still adds a LOGIN entry
                // whose property list is empty.
                if (GuestLogin(guestLogin, ref sToken) == CEnumerator.ReturnCode.FAILURE)
                {
                    return objLoginInfo;
                }
                token = new BaseDataType();
                token.FieldName = "TOKEN";
                token.Value = sToken;
                token.ValueType = (int)CEnumerator.DataType.STRING;
                listProperties.Add(token);

                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                lstLog = new List<string>();
                lstLog.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1, lstLog));
            }
            finally
            {
                // The inner try keeps a failure while building the LOGIN entry from skipping the
                // mutex release that follows.
                try
                {
                    listOfData.Add(listProperties);
                    objLoginInfo.DataList.Add("LOGIN", listOfData);
                }
                catch { }
                oLock.ReleaseMutex();

                oDiagnosis.WrenchDiagnosis(SharedCls.CEnumerator.DiagnosisTrigger.OUT);
                oDiagnosis = null;

                lstLog = null;
            }

            return objLoginInfo;
        }


        /// <summary>
        /// Splits a guest token produced by GuestLogin into the inner token, authentication id and
        /// authentication type. There is no catch block, so exceptions reach the caller.
        /// </summary>
        public void GetGuestTokenValues(string sGuestToken, ref string sToken, ref string sAuthenticationId, ref string sAuthenticationType)
        {

            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            string sDecToken = string.Empty;
            
            
            try
            {
                oDiagnosis.WrenchDiagnosis(SharedCls.CEnumerator.DiagnosisTrigger.IN);
                // A blank token raises NucleusException with message 13; a null token raises a
                // NullReferenceException from Trim.
                if (sGuestToken.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 13));
                }
                
                CCryptography objDecrypt = new CCryptography(ref moBaton);
                sDecToken = objDecrypt.DecryptString(sGuestToken);

                // Characters 0 to 15 hold the type and 16 to 115 hold the id, and Trim strips the
                // padding. A decrypted string shorter than 116 characters makes Substring throw
                // ArgumentOutOfRangeException.
                sAuthenticationType = sDecToken.Substring(0, 16).Trim();
                sAuthenticationId = sDecToken.Substring(16, 100).Trim();
                // The two Remove calls drop the first 116 characters in total, leaving only the
                // token that GenerateToken produced.
                sDecToken = sDecToken.Remove(0, 16);// removing AUTHENTICATION_TYPE
                sDecToken = sDecToken.Remove(0, 100);//removing AUTHENTICATION_ID
                sToken = sDecToken;
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(SharedCls.CEnumerator.DiagnosisTrigger.OUT);
                oDiagnosis = null;

                sDecToken = null;
                
            }

        }

    }
}
