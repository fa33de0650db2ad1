/*
 * Runs two access-control checks on the same partial class: a server-details lookup keyed by a URL
 * taken from a request, and a policy check for a proposed password. GetAccessibleServerDetails
 * holds the shared oLock mutex for its whole run and reports its outcome through
 * moBaton.Messages.ProcessStatus. IsStrongPassword returns a bool and leaves the reason for a
 * refusal as an error message on moBaton. It loads the user row and the policy row in one batch,
 * then applies the name, length, character-class, recent-password and expiry rules in that order,
 * stopping at the first that fails.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Wrench_DataContract.Utilities;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using Wrench_Shared;
    using Wrench_Utilities;

    /// <summary>
    /// Class file for AccessControl BizzLogic
    /// </summary>
    public partial class CAccessControl
    {
        /// <summary>
        /// method to get accessible server details
        /// </summary>
        /// <returns>DataResponse object</returns>
        public DataResponse GetAccessibleServerDetails(DataRequest oDataRequest)
        {
            // The diagnostics and database helpers are created outside the try block, so they
            // exist before the lock is taken.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            List<string> lsTokens = null;
            List<string> lsParameter = null;
            Dictionary<string, string> loQuery = null;
            string sUserName = string.Empty;
            DataResponse oDataResponse = new DataResponse();

            try
            {
                // The wait is inside the try block, so the ReleaseMutex in the finally block runs
                // on every path, including the early return for a null request.
                oLock.WaitOne();
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BegOfFun);
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Invalid_Parameters), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                    // A null request sets ProcessStatus to Failed and returns an empty
                    // DataResponse.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oDataResponse;
                }

                // PROPERTY is compared case-insensitively against SERVER_URL, and only string
                // values are taken. When several properties match, the last one wins; when none
                // match, an empty string is sent as the query parameter.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string && (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "SERVER_URL") && (oDataRequest.objectProperties[i].PROPERTY_VALUE is string))
                    {
                        sUserName = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }

                lsParameter = new List<string>();
                lsParameter.Add(sUserName);

                loQuery = new Dictionary<string, string>();
                // The request is a single query stored under the key SERVER_DETAILS, using the
                // AccessControl SQL GET_SERVER_DETAILS with the URL value as its only parameter.
                loQuery.Add("SERVER_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AccessControlSQL.GET_SERVER_DETAILS, lsParameter));

                // The response from GetData replaces the empty one created at the start.
                oDataResponse = oCDBManager.GetData(loQuery);

                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The catch block adds an Unhandled_Error message but does not set ProcessStatus,
                // and returns whatever oDataResponse held when the exception occurred.
                lsTokens = new List<string>();
                lsTokens.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Unhandled_Error, lsTokens), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
            }
            finally
            {
                oLock.ReleaseMutex();
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfFun);
                oCDiagnostics = null;
                lsTokens = null;
                oCDBManager = null;
            }

            return oDataResponse;
        }
        /// <summary>
        /// This Method is to check whether entered new password meets required strength
        /// </summary>
        /// <param name="iUserId">UserId of User</param>
        /// <param name="sPassword">Enter Password</param>
        /// <param name="bIsPwdEncripted">flag to decide whether should decrypt Password</param>
        /// <param name="bSkipRecentPasswordValidation">to skip the new password validation whether it is equal to last entire records</param>
        public bool IsStrongPassword(int iUserId, string sPassword, bool bIsPwdEncripted, bool bSkipRecentPasswordValidation = false)
        {
            // Every helper shares moBaton, so the error message for a refused password is left
            // there for the caller to read.
            Wrench_Utilities.CDiagnostics oDiagnostic = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager objwrebench_DBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools objCTools = new Wrench_Utilities.CTools(ref moBaton);
            bool bResult = false;
            DataSet loResult = new DataSet();
            DataSet loResult1 = new DataSet();
            List<string> loMsgParameter = new List<string>();
            List<string> loParameter = new List<string>();
            List<string> loParameter1 = new List<string>();
            List<Wrench_DataContract.Utilities.SQL> loQuery = null;
            bool bUPPERCASE = false;
            bool bLOWERCASE = false;
            bool bNUMERIC = false;
            bool bSPECIALCHAR = false;
            int iCONTAIN_UNAME_LOGINAME = 0;
            int iPREV_PASS_COUNT = 0;
            int iLENGTH_FROM = 0;
            int iLENGTH_TO = 0;
            int iPWD_EXP_DAYS = 0;
            string sSPECIALCHARS = string.Empty;
            int bcheck1 = 0;
            int bcheck2 = 0;
            int bcheck3 = 0;
            int bcheck4 = 0;
            string[] sNameData;
            int color;
            string sPasswordHash = string.Empty;
            // Only these five characters count toward the special-character rule; any other
            // punctuation satisfies none of the character classes.
            sSPECIALCHARS = "@!$#%";
            string sUsername = string.Empty;
            string sUserLogin = string.Empty;
            string sCharS = string.Empty;
            Wrench_Utilities.CCryptography objCCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
            DateTime datLastChangedOn = DateTime.MinValue;

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BegOfFun);
                objwrebench_DBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // When bIsPwdEncripted is true, the password is decrypted first, and every rule
                // below checks the plain text.
                if (bIsPwdEncripted)
                {
                    sPassword = objCCryptography.DecryptString(sPassword);
                }

                loQuery = new List<Wrench_DataContract.Utilities.SQL>();

                loParameter = new List<string>();
                loParameter.Add(iUserId.ToString());
                // Both queries go in one batch: table 0 holds the user row for iUserId, and table
                // 1 holds the password policy, which takes no parameters.
                loQuery.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AccessControlSQL.GET_USER_DETAILS), Parameter = loParameter });
                loQuery.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AccessControlSQL.GET_PASSWORD_POLICY_DETAILS) });
                loResult = new DataSet();
                loResult = objwrebench_DBManager.GetData(loQuery, false);
                // A missing user row refuses the password with No_Accessible_Records.
                if (loResult == null || loResult.Tables.Count < 1 || loResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.No_Accessible_Records), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                    return bResult;
                }

                if (loResult != null && loResult.Tables.Count > 0 && loResult.Tables[0].Rows.Count > 0)
                {
                    sUserLogin = loResult.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                    sUsername = loResult.Tables[0].Rows[0]["USER_NAME"].ToString();
                    if (loResult.Tables[0].Rows[0]["PWD_LAST_EDITED_ON"].ToString().Trim().Length > 0)
                        DateTime.TryParse(loResult.Tables[0].Rows[0]["PWD_LAST_EDITED_ON"].ToString(), out datLastChangedOn);
                }
                // Without a policy row, no rule runs and the method returns false without adding
                // any message.
                if (loResult != null && loResult.Tables.Count > 1 && loResult.Tables[1].Rows.Count > 0)
                {
                    // Each policy flag is true only for "1". Any other non-empty value clears it,
                    // and an empty value leaves the default of false.
                    if (loResult.Tables[1].Rows[0]["IS_UPPERCASE"].ToString() != "")
                    {
                        if (loResult.Tables[1].Rows[0]["IS_UPPERCASE"].ToString() == "1")
                        {
                            bUPPERCASE = true;
                        }
                        else
                        {
                            bUPPERCASE = false;
                        }
                    }
                    if (loResult.Tables[1].Rows[0]["IS_LOWERCASE"].ToString() != "")
                    {
                        if (loResult.Tables[1].Rows[0]["IS_LOWERCASE"].ToString() == "1")
                        {
                            bLOWERCASE = true;
                        }
                        else
                        {
                            bLOWERCASE = false;
                        }
                    }
                    if (loResult.Tables[1].Rows[0]["IS_NUMERIC"].ToString() != "")
                    {
                        if (loResult.Tables[1].Rows[0]["IS_NUMERIC"].ToString() == "1")
                        {
                            bNUMERIC = true;
                        }
                        else
                        {
                            bNUMERIC = false;
                        }
                    }
                    if (loResult.Tables[1].Rows[0]["IS_SPECIALCHAR"].ToString() != "")
                    {
                        if (loResult.Tables[1].Rows[0]["IS_SPECIALCHAR"].ToString() == "1")
                        {
                            bSPECIALCHAR = true;
                        }
                        else
                        {
                            bSPECIALCHAR = false;
                        }
                    }
                    if (loResult.Tables[1].Rows[0]["IS_CONTAIN_UNAME_LOGINAME"].ToString() != "")
                    {
                        if (loResult.Tables[1].Rows[0]["IS_CONTAIN_UNAME_LOGINAME"].ToString() == "1")
                        {
                            iCONTAIN_UNAME_LOGINAME = 1;
                        }
                        else
                        {
                            iCONTAIN_UNAME_LOGINAME = 0;
                        }
                    }
                    // These numeric settings go through Convert.ToInt32, so a non-numeric value
                    // throws and ends as Unhandled_Error.
                    if (loResult.Tables[1].Rows[0]["DIFF_PREV_PASS_COUNT"].ToString() != "")
                    {
                        iPREV_PASS_COUNT = Convert.ToInt32(loResult.Tables[1].Rows[0]["DIFF_PREV_PASS_COUNT"].ToString());
                    }
                    if (loResult.Tables[1].Rows[0]["CHAR_LENGTH_FROM"].ToString() != "")
                    {
                        iLENGTH_FROM = Convert.ToInt32(loResult.Tables[1].Rows[0]["CHAR_LENGTH_FROM"].ToString());
                    }
                    if (loResult.Tables[1].Rows[0]["CHAR_LENGTH_TO"].ToString() != "")
                    {
                        iLENGTH_TO = Convert.ToInt32(loResult.Tables[1].Rows[0]["CHAR_LENGTH_TO"].ToString());
                    }
                    if (loResult.Tables[1].Rows[0]["PWD_EXPIRY_DAYS"].ToString() != "")
                    {
                        iPWD_EXP_DAYS = Convert.ToInt32(loResult.Tables[1].Rows[0]["PWD_EXPIRY_DAYS"].ToString());
                    }
                    // When the name rule is on, the password must not contain, in any letter case,
                    // the whole login name or any word longer than one character from the login
                    // name or the user name.
                    if (iCONTAIN_UNAME_LOGINAME == 1)
                    {
                        // An empty login name is contained in every string, so with this rule on
                        // it refuses every password.
                        if (sPassword.ToUpper().Contains(sUserLogin.ToUpper()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Match_Failed), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                            return bResult;
                        }
                        // Spaces are turned into commas and empty pieces are dropped, so "Ann
                        // Lee" splits into "Ann" and "Lee".
                        sNameData = sUserLogin.Replace(" ", ",").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < sNameData.Length; i++)
                        {
                            // One-letter words are ignored. With the user name "Ann Lee", the
                            // password "xLEEx9@" is refused, while "J" in "J Doe" never matches
                            // anything.
                            if (sNameData[i].ToString().Length > 1 && sPassword.ToUpper().Contains(sNameData[i].ToString().ToUpper()))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Match_Failed), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                                return bResult;
                            }
                        }
                        sUsername = sUsername.Replace(" ", ",");
                        sNameData = sUsername.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < sNameData.Length; i++)
                        {
                            if (sNameData[i].ToString().Length > 1 && sPassword.ToUpper().Contains(sNameData[i].ToString().ToUpper()))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Match_Failed), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                                return bResult;
                            }
                        }
                    }
                    // CHAR_LENGTH_TO of 0 means there is no upper limit. With a range of 8 to 0, a
                    // 20-character password passes and a 7-character one fails.
                    if (sPassword.Length < iLENGTH_FROM || (iLENGTH_TO > 0 && sPassword.Length > iLENGTH_TO))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Match_Failed), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                        return bResult;
                    }
                    // Each character is tested against the four classes, and the loop stops early
                    // once all four have been seen; "Abc1@" sets every flag.
                    for (int j = 0; j < sPassword.Length; j++)
                    {
                        sCharS = sPassword.Substring(j, 1);
                        if (sCharS != "")
                        {
                            color = Convert.ToChar(sCharS);
                            // The ranges are the ASCII codes for A–Z, a–z and 0–9, so accented or
                            // other non-ASCII letters count as neither case.
                            if ((color >= 65) && (color <= 90)) { bcheck1 = 1; }
                            if ((color >= 97) && (color <= 122)) { bcheck2 = 1; }
                            if ((color >= 48) && (color <= 57)) { bcheck3 = 1; }
                            if (sSPECIALCHARS.Contains(sCharS)) { bcheck4 = 1; }
                            if ((bcheck1 + bcheck2 + bcheck3 + bcheck4) >= 4)
                                break;
                        }
                    }
                    // Each class that the policy requires must have been seen; every refusal below
                    // uses the same Password_Match_Failed message, so the caller cannot tell which
                    // rule failed.
                    if (bUPPERCASE && bcheck1 == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Match_Failed), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                        return bResult;
                    }
                    if (bLOWERCASE && bcheck2 == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Match_Failed), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                        return bResult;
                    }
                    if (bNUMERIC && bcheck3 == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Match_Failed), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                        return bResult;
                    }
                    if (bSPECIALCHAR && bcheck4 == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Match_Failed), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                        return bResult;
                    }
                    // This check can be skipped by the caller. Otherwise the encrypted form of the
                    // new password, not the plain text, is sent to the password-history query
                    // together with the login name and DIFF_PREV_PASS_COUNT.
                    if (!bSkipRecentPasswordValidation)
                    {
                        sPasswordHash = objCCryptography.EncryptString(sPassword);
                        loParameter1 = new List<string>();
                        loParameter = new List<string>();
                        loParameter.Add(sUserLogin);
                        loParameter.Add(sPasswordHash);
                        loParameter.Add(iPREV_PASS_COUNT.ToString());
                        loParameter1.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AccessControlSQL.GET_PASSWORD_HISTORY, loParameter));
                        loResult1 = new DataSet();
                        loResult1 = objwrebench_DBManager.GetData(loParameter1, false);


                        // A history query that returns no row refuses the password with
                        // No_Accessible_Records rather than accepting it.
                        if (loResult1 == null || loResult1.Tables.Count < 1 || loResult1.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.No_Accessible_Records), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                            return bResult;
                        }

                        // A CNT above zero means the history query matched this password, so it is
                        // refused.
                        if (Convert.ToInt32(loResult1.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Match_Failed), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                            return bResult;
                        }
                    }
                    // The expiry rule applies only when PWD_EXPIRY_DAYS is positive and
                    // PWD_LAST_EDITED_ON parsed to a date. An empty or unparsable date stays at
                    // MinValue, and the check is skipped.
                    if (iPWD_EXP_DAYS > 0)
                    {
                        if (datLastChangedOn != DateTime.MinValue)
                        {
                            // The password is refused as expired when the last change plus the
                            // expiry days falls before the server date. With a last change on day
                            // 1 and 30 days, any server date after day 31 fails.
                            if (datLastChangedOn.AddDays(iPWD_EXP_DAYS) < Convert.ToDateTime(objCTools.GetDate(CEnumerator.TimeAccuracy.SERVER, false, CEnumerator.Utilities.CustomDateFormat.NONE)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Password_Expired), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
                                return bResult;
                            }
                        }
                    }
                    // True is returned only when every enabled rule has passed.
                    bResult = true;
                }
            }
            catch (Exception oException)
            {
                loMsgParameter = new List<string>();
                loMsgParameter.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AppMessages.Unhandled_Error, loMsgParameter), "", -1, -1, string.Empty, (int)CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfFun);
                oDiagnostic = null;
                loMsgParameter = null;
                loQuery = null;
                objwrebench_DBManager = null;
                objCTools = null;
                loParameter = null;
            }
            return bResult;
        }
    }
}
