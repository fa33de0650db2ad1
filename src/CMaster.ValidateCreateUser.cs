/*
 * Checks a request to create a user before it is saved and reports the outcome as GSSuccess,
 * GSMessage or GSError, with explanations added to moBaton.Messages. The checks run in order:
 * input and permission, system configuration, login name availability, origin and tenant access,
 * contact details and their uniqueness, one-time-password requirements from the authentication
 * setup, picture files, groups, plants, custom properties, and finally the user name. Most checks
 * add a message, clear bIsValidData and carry on, so the caller sees several problems at once; a
 * few return at once instead. When no plants are sent, a default plant is added to oUser itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Validates the Create User      
        /// </summary>
        /// <param name="oUser">Input argument holding logged in User details. Output argument has return code and other data (if any). </param>  

        private CEnumerator.ReturnCode ValidateCreateUser(Wrench_DataContract.Master.User oUser)
        {
            // GSError is the default, so each early return below reports failure without further
            // work.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GSError;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CDocument oCDocument = new CDocument(ref moBaton);
            CCustomProperties oCustomProperties = null;
            DataSet oDataSet = new DataSet();
            DataSet oConfigDataSet = new DataSet();
            DataSet oMasterSetup = new DataSet();
            DataSet oOperatorDataSet = new DataSet();
            DataSet oCommonDataSet = new DataSet();
            DataSet oAuthSetupDataSet = new DataSet();
            DataSet oAuthDataSet = new DataSet();
            DataRow oDataRow = null;
            List<string> sMessageParam = null;
            List<string> slistMsg = null;
            List<CMessage> slist = new List<CMessage>();
            Wrench_DataContract.Master.UserPlants oUserPlant = null;
            Regex objRegExp = null;

            bool bIsValidData = true;
            bool bIsAdminUser = false;
            bool bIsDuplicateReq = false;
            int iUserOrigin = -1;
            int iOriginWiseAccount = -1;
            string sConfigQry = string.Empty;
            string sExtPhNo = string.Empty;
            string sImagefileNm = string.Empty;
            string sSignfileNm = string.Empty;
            string sSQL = string.Empty;

            try
            {
                // The matching End diagnosis is in the finally block, so it is paired with this
                // call on every path, including the early returns.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Messages from input validation are copied to the baton before GSError is
                // returned.
                if (!(oCTools.ValidateInputData(oUser, ref slist)))
                {
                    if (slist != null && slist.Count > 0)
                    {
                        moBaton.Messages.AddRange(slist);
                    }
                    
                    return eReturnCode;
                }

                // The result is kept because it also decides later whether group assignments must
                // be checked against the creator's own group access.
                bIsAdminUser = oCTools.IsAdminUser(moBaton.msLoginName);

                // check whether the user has permission to create user
                if (!bIsAdminUser)
                {
                    // Admin users skip this check. For anyone else, any answer other than Allow
                    // returns GSError without a message being added here.
                    if ((oCSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.User,
                                                      (int)CMsg.Masters.Security.CREATE_USER,
                                                      CEnumerator.Masters.Security.SYSTEM , moBaton.msLoginName, false)) != CEnumerator.SecurityAccess.Allow)
                    {
                        return eReturnCode;
                    }
                }

                // The configuration row read here is reused by the phone, login-with-email or
                // mobile, strong-password and user-name-duplication checks further down.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Utilities,
                    (int)CEnumerator.UtilitiesSql.GET_SYSTEM_CONFIG);
                oConfigDataSet = oCDBManager.GetData(sSQL, false);

                // A missing configuration row clears bIsValidData, and it is never set back to
                // true. The later direct reads of oConfigDataSet.Tables[0].Rows[0] inside "if
                // (bIsValidData)" therefore only run when that row exists.
                if (oConfigDataSet == null || oConfigDataSet.Tables.Count == 0 || oConfigDataSet.Tables[0].Rows.Count == 0)
                {
                    bIsValidData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CMsg.Masters.Config.CONFIGURATION_SETUP_NOT_SAVED, null));
                }

                // This returns at once because every later login name step trims the value and
                // queries the database with it.
                if ((oUser.userInfo.LOGIN_NAME == null) || (oUser.userInfo.LOGIN_NAME == String.Empty))
                {
                    bIsValidData = false;
                    slistMsg = new List<string>();
                    slistMsg.Add("Login Name");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                        (int)CMsg.Masters.Common.MANDATORY_FIELD, slistMsg));
                    return eReturnCode;
                }
                else
                {
                    // The name is trimmed and upper-cased first, so "  wrench " is rejected the
                    // same way as "WRENCH".
                    if (oUser.userInfo.LOGIN_NAME.Trim().ToUpper().Equals("WRENCH"))
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.SYSTEM_USER_NOT_TO_BE_USED, null));
                    }

                    // Four characters are refused anywhere in the trimmed name: the at sign,
                    // backslash, single quote and semicolon. For example, "ann@x" fails here.
                    if (oUser.userInfo.LOGIN_NAME.Trim().Contains("@") || oUser.userInfo.LOGIN_NAME.Trim().Contains("\\") ||
                        oUser.userInfo.LOGIN_NAME.Trim().Contains("\'") || oUser.userInfo.LOGIN_NAME.Trim().Contains(";"))
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.LOGIN_NAME_CANNOT_CONTAIN, null));
                    }

                    // The limit applies to the untrimmed length, so a 16-character name passes and
                    // a 17-character one fails.
                    if (oUser.userInfo.LOGIN_NAME.Length > 16)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.LOGIN_NAME_LENGTH_EXCEEDING, null));
                    }
                }

                slistMsg = new List<string>();
                // Single quotes are doubled, the SQL string literal escape, because the name
                // travels as text into the query that GetSQL builds.
                slistMsg.Add(oUser.userInfo.LOGIN_NAME.Trim().Replace("'", "''"));

                oDataSet = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, 
                    (int)CMsg.Masters.Security.USER_NAME_AVAIL_QRY, slistMsg), false);

                // A null result or one with no tables is treated as a database error and returns
                // at once. Any returned row means the login name is taken, and the method also
                // returns.
                if (oDataSet == null || oDataSet.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)CMsg.Common.DATABASEERROR, null));
                    return eReturnCode;
                }
                else if (oDataSet.Tables[0].Rows.Count > 0)
                {
                    // The message tells why the name is unavailable. A deleted row is reported
                    // first, then a disabled one, and otherwise plain "not available".
                    if(oDataSet.Tables[0].Rows[0]["IS_DELETED"].ToString().Equals("1"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.LOGINNAME_IS_INACTIVE, null));
                    }
                    else if (oDataSet.Tables[0].Rows[0]["USERDISABLED"].ToString().Equals("1"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.LOGINNAME_IS_DISABLED, null));
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Security.USER_NAME_NOT_AVAIL, null));
                    }
                    return eReturnCode;
                }

                // ORIGIN_ID must be present and must match an origin row. Its ORIGIN value decides
                // the authentication lookup and the custom-property owner later.
                if (oUser.userInfo.ORIGIN_ID != null)
                {
                    slistMsg = new List<string>();
                    slistMsg.Add(oUser.userInfo.ORIGIN_ID.ToString());

                    oOperatorDataSet = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master,
                        (int)CMsg.Masters.Users.GET_LOGIN_ORIGIN_DET, slistMsg), false);

                    if (oOperatorDataSet == null || oOperatorDataSet.Tables.Count == 0 || oOperatorDataSet.Tables[0].Rows.Count == 0)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CMsg.Masters.Users.EMPTY_OPERATOR,
                            null));
                    }
                    else
                    {
                        // int.TryParse writes 0 into iUserOrigin when the text does not parse. So
                        // the -1 sentinel survives only when ORIGIN_ID is null or no origin row is
                        // found.
                        int.TryParse(oOperatorDataSet.Tables[0].Rows[0]["ORIGIN"].ToString(), out iUserOrigin);
                    }
                }
                else
                {
                    bIsValidData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CMsg.Masters.Users.EMPTY_OPERATOR,
                        null));
                }
                
                // Validate origin based tenant access for current user
                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                {
                    // Only a stored value of exactly 1 turns on the origin-wise account rule. Any
                    // other value skips the tenant check.
                    oCDBManager.GetFieldValue<int>("SYS_CONFIG", "ENABLE_ORIGIN_WISE_USER_ACCOUNT", ref iOriginWiseAccount, null);
                    if (iOriginWiseAccount == 1)
                    {
                        slistMsg = new List<string>();
                        // The query receives the AD operator value and the current user's id. It
                        // lists the origins that this user may create accounts for.
                        slistMsg.Add(((int)CEnumerator.Operators.AD).ToString());
                        slistMsg.Add(moBaton.iUserId.ToString());

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.User.GET_ACCESSIBLE_TENANT_DET, slistMsg);

                        // The three outcomes are checked in order. An empty list reports
                        // EMPTY_OPERATOR. If none of the rows has the origin type,
                        // NOT_AUTHORIZED_FOR_OPERATOR_TYPE is reported. If the type matches but
                        // none of the rows has the specific ORIGIN_ID, NOT_AUTHORIZED_FOR_OPERATOR
                        // is reported.
                        oDataSet = oCDBManager.GetData(sSQL, false);

                        if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.EMPTY_OPERATOR, null));
                        }
                        else if (oDataSet.Tables[0].Select("ORIGIN = " + iUserOrigin.ToString()).Length == 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.NOT_AUTHORIZED_FOR_OPERATOR_TYPE, null));
                        }
                        else if (oDataSet.Tables[0].Select("ORIGIN_ID = " + oUser.userInfo.ORIGIN_ID.ToString()).Length == 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.NOT_AUTHORIZED_FOR_OPERATOR, null));
                        }
                    }
                }
                
                if ((oUser.userInfo.DESIGNATION == null) || (oUser.userInfo.DESIGNATION == String.Empty))
                {
                    bIsValidData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                         (int)CMsg.Masters.Users.MANDATORY_DESIGNATION, null));
                }

                // The email format is checked only when an email is given, so an empty email is
                // allowed here.
                if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0)
                {
                    objRegExp = new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");

                    Match match = objRegExp.Match(oUser.userInfo.EXTERNAL_EMAIL_ID);
                    if (!(match.Success && match.Value.Equals(oUser.userInfo.EXTERNAL_EMAIL_ID.Trim())))
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.User.EMAIL_FORMAT_INVALID, null));
                    }
                }

                //validate only mobile number or phone number / both mobile number and phone number (phone prefix is optional)
                if (oConfigDataSet != null && oConfigDataSet.Tables.Count > 0 && oConfigDataSet.Tables[0].Rows.Count > 0)
                {
                    // The pattern allows an optional prefix such as "(+44)" or "+91", then only
                    // digits, underscores, hyphens, spaces and parentheses. So "(+44) 20-1234"
                    // passes, "12a" fails, and an empty string passes.
                    objRegExp = new Regex(@"^(\(?\+?[0-9]*\)?)?[0-9_\- \(\)]*$");

                    if (oUser.userInfo.MOBILE_COUNTRY_CODE != null && !(objRegExp.IsMatch(oUser.userInfo.MOBILE_COUNTRY_CODE)))
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.MOBILE_COUNTRY_CODE_INVALID, null));
                    }

                    if (oUser.userInfo.MOBILE_NO != null && !(objRegExp.IsMatch(oUser.userInfo.MOBILE_NO)))
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.MOBILE_NO_INVALID, null));
                    }

                    if (oUser.userInfo.PHONE != null && !(objRegExp.IsMatch(oUser.userInfo.PHONE)))
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.PHONE_NO_INVALID, null));
                    }

                    // The country code travels in MOBILE_COUNTRY_CODE, so a mobile number starting
                    // with "+" after trimming is rejected, for example "+9876".
                    if (oUser.userInfo.MOBILE_NO != null && oUser.userInfo.MOBILE_NO.Trim().Length > 0)
                    {
                        if (oUser.userInfo.MOBILE_NO.Trim().Substring(0, 1).Equals("+"))
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.MOBILE_NO_RESTRICT_COUNTRY_CODE, null));
                        }
                    }                    
                }
                
                sExtPhNo = string.Empty;
                // The country code and number are joined with no separator, so "+91" and "98765"
                // give "+9198765". The result is empty only when both parts are null or empty.
                // This combined value is what the duplicate lookups compare.
                sExtPhNo = (oUser.userInfo.MOBILE_COUNTRY_CODE != null ? oUser.userInfo.MOBILE_COUNTRY_CODE : string.Empty ) 
                    + (oUser.userInfo.MOBILE_NO != null ? oUser.userInfo.MOBILE_NO : string.Empty);

                // This decides which uniqueness check runs, based on which login methods are
                // enabled. When both email and mobile login are on, one combined query is chosen.
                // Otherwise only the enabled method whose value was supplied is checked, against
                // users with USERDISABLED = 0.
                if (oConfigDataSet != null && oConfigDataSet.Tables.Count > 0 && oConfigDataSet.Tables[0].Rows.Count > 0)
                {
                    if (oConfigDataSet.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_EMAIL"].ToString().Equals("1")
                        && oConfigDataSet.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_MOBILE_NO"].ToString().Equals("1"))
                    {
                        slistMsg = new List<string>();
                        // "-1" is the first query argument in all three variants, ahead of the
                        // email and/or phone values.
                        slistMsg.Add("-1");

                        // The variant depends on what was supplied: email only, phone only, or
                        // both. When neither is supplied, sConfigQry stays empty and no query is
                        // run.
                        if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0
                            && sExtPhNo == string.Empty)
                        {
                            slistMsg.Add(oUser.userInfo.EXTERNAL_EMAIL_ID.Replace("'", "''"));
                            sConfigQry = CSQLManager.GetSQL(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.USER_EMAIL_DUPLICATION_CHECK, slistMsg);
                        }
                        else if (sExtPhNo.Length > 0
                            && (oUser.userInfo.EXTERNAL_EMAIL_ID == null || oUser.userInfo.EXTERNAL_EMAIL_ID.Length == 0))
                        {
                            slistMsg.Add(sExtPhNo.Replace("'", "''"));
                            sConfigQry = CSQLManager.GetSQL(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.USER_PH_NO_DUPLICATION_CHECK, slistMsg);
                        }
                        else if (sExtPhNo.Length > 0 && oUser.userInfo.EXTERNAL_EMAIL_ID != null
                            && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0)
                        {
                            slistMsg.Add(oUser.userInfo.EXTERNAL_EMAIL_ID.Replace("'", "''"));
                            slistMsg.Add(sExtPhNo.Replace("'", "''"));
                            sConfigQry = CSQLManager.GetSQL(CEnumerator.Modules.Master,
                                        (int)CMsg.Masters.Users.USER_EXT_MAIL_PHNO_DUPLICATION_CHECK, slistMsg);
                        }
                        
                        if (sConfigQry.Length > 0)
                        {
                            oDataSet = oCDBManager.GetData(sConfigQry, false);

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                bIsValidData = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                    (int)CMsg.Masters.Users.USER_EMAIL_PH_NO_ALREADY_EXIST, null));
                            }                                                        
                        }
                    }
                    else if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0
                        && oConfigDataSet.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_EMAIL"].ToString().Equals("1"))
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "EXT_MAIL_ID", CEnumerator.DBManager.DataTypes.String,
                            oUser.userInfo.EXTERNAL_EMAIL_ID, CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "USERDISABLED", CEnumerator.DBManager.DataTypes.Byte,
                            "0", CEnumerator.DBManager.DBOperators.Equal);

                        if (oCDBManager.GetRowCount("USER_MSTR", "USER_ID", oDataSet) > 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.USER_EMAIL_ALREADY_EXIST, null));
                        }
                    }
                    else if (sExtPhNo.Length > 0 && oConfigDataSet.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_MOBILE_NO"].ToString().Equals("1"))
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "MOBILE", CEnumerator.DBManager.DataTypes.String,
                            sExtPhNo , CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "USERDISABLED", CEnumerator.DBManager.DataTypes.Byte,
                            "0", CEnumerator.DBManager.DBOperators.Equal);

                        if (oCDBManager.GetRowCount("USER_MSTR", "USER_ID", oDataSet) > 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.USER_PH_NO_ALREADY_EXIST, null));
                        }
                    }
                }

                // Any row in the authentication setup makes the email unique among active users as
                // well, with its own approver message. An empty result table is not treated as an
                // error; only a null result or one with no tables is.
                oAuthSetupDataSet = new DataSet();
                oAuthSetupDataSet = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Utilities,
                    (int)CEnumerator.UtilitiesSql.GET_AUTH_SETUP_DET), false);

                if (oAuthSetupDataSet == null || oAuthSetupDataSet.Tables.Count == 0)
                {
                    bIsValidData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                        (int)CMsg.Masters.Common.DATABASEERROR, null));
                }
                else if(oAuthSetupDataSet.Tables[0].Rows.Count > 0 && oUser.userInfo.EXTERNAL_EMAIL_ID != null
                    && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "EXT_MAIL_ID", CEnumerator.DBManager.DataTypes.String,
                        oUser.userInfo.EXTERNAL_EMAIL_ID, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDataSet, "USERDISABLED", CEnumerator.DBManager.DataTypes.Byte,
                        "0", CEnumerator.DBManager.DBOperators.Equal);

                    if (oCDBManager.GetRowCount("USER_MSTR", "USER_ID", oDataSet) > 0)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.APPROVER_USER_EMAIL_ALREADY_EXIST, null));
                    }
                } 
                
                oAuthDataSet = new DataSet(); 
                // AD-origin users take the system-wide authentication mode and method. Every other
                // origin reads the settings for its own ORIGIN_ID.
                if (iUserOrigin == (int)CEnumerator.Operators.AD)
                {
                    oAuthDataSet = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Utilities,
                        (int)CEnumerator.UtilitiesSql.GET_AUTH_MODE_AND_METHOD), false);
                }
                else
                {
                    slistMsg = new List<string>();
                    slistMsg.Add(oUser.userInfo.ORIGIN_ID.ToString());

                    oAuthDataSet = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Utilities,
                        (int)CMsg.Masters.Users.GET_OPERATOR_AUTH_MODE_DET, slistMsg), false);
                }

                if (oAuthDataSet == null || oAuthDataSet.Tables.Count == 0)
                {
                    bIsValidData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                        (int)CMsg.Masters.Common.DATABASEERROR, null));
                }
                else if (oAuthDataSet.Tables[0].Rows.Count > 0
                    && Convert.ToInt32(oAuthDataSet.Tables[0].Rows[0]["AUTHENTICATION_METHOD"].ToString()) == (int)CEnumerator.AUTH_METHOD.Two_Factor_Authentication
                    && Convert.ToInt32(oAuthDataSet.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString()) == (int)CEnumerator.AUTH_MODE.OTP)
                {
                    if (Convert.ToInt32( oAuthDataSet.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString()) == (int)CEnumerator.MULTI_FACTOR_AUTH_OTP_SOURCE.Email)
                    {
                        // When the OTP source is email and it cannot be overridden (ReadOnly), an
                        // email is required. Otherwise a supplied email must not already belong to
                        // another user.
                        if (Convert.ToInt32(oAuthDataSet.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString()) == (int)CEnumerator.CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE.ReadOnly
                            && (oUser.userInfo.EXTERNAL_EMAIL_ID == null || oUser.userInfo.EXTERNAL_EMAIL_ID.Length == 0))
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 
                                (int)CMsg.Masters.Users.EMPTY_MULTI_FACTOR_AUTH_OTP_EMAIL, null));
                        }
                        else if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0)
                        {
                            slistMsg = new List<string>();
                            slistMsg.Add(oUser.userInfo.USER_ID.ToString());
                            slistMsg.Add(oUser.userInfo.EXTERNAL_EMAIL_ID.Replace("'", "''"));
                            sConfigQry = CSQLManager.GetSQL(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.USER_EMAIL_DUPLICATION_CHECK, slistMsg);

                            oOperatorDataSet = oCDBManager.GetData(sConfigQry, false);
                            if (oOperatorDataSet != null && oOperatorDataSet.Tables.Count > 0
                                && oOperatorDataSet.Tables[0].Rows.Count > 0)
                            {
                                // Each conflicting row becomes a SubObject that carries its
                                // USER_ID and the same error text. The list is attached to the
                                // single message added below, so the caller can see which existing
                                // users clash.
                                DataRow[] drSelect = oOperatorDataSet.Tables[0].Select();

                                List<SubObject> lSubObject = new List<SubObject>();
                                if (drSelect != null && drSelect.Length >= 1)
                                {
                                    for (int iFetch = 0; iFetch < drSelect.Length; iFetch++)
                                    {
                                        SubObject oSubObject = new SubObject();
                                        oSubObject.SubObjectId = Convert.ToInt32(drSelect[iFetch]["USER_ID"].ToString());
                                        oSubObject.SubObjectType = 20;
                                        oSubObject.oErrorMessage = CMsgManager.GetMessage(CEnumerator.Modules.Utilities,
                                            (int)CMsg.Masters.User.USER_EMAIL_DUPLICATION_VAL_FOR_AUTH_SETUP, null);
                                        lSubObject.Add(oSubObject);
                                    }
                                }
                                
                                bIsValidData = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities,
                                (int)CMsg.Masters.User.USER_EMAIL_DUPLICATION_VAL_FOR_AUTH_SETUP, null), 
                                string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, 
                                CEnumerator.ReturnCode.GSError, lSubObject);
                            }
                        }
                    } 
                    else if (Convert.ToInt32(oAuthDataSet.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString()) == (int)CEnumerator.MULTI_FACTOR_AUTH_OTP_SOURCE.Mobile)
                    {
                        // This recomputes the combined number in the same way as before, for the
                        // mobile OTP source.
                        sExtPhNo = (oUser.userInfo.MOBILE_COUNTRY_CODE != null ? oUser.userInfo.MOBILE_COUNTRY_CODE : string.Empty)
                                    + (oUser.userInfo.MOBILE_NO != null ? oUser.userInfo.MOBILE_NO : string.Empty);
                        
                        // Under ReadOnly, both the country code and the number must be non-empty.
                        // A number without a code fails here, even though the combined string
                        // would not be empty.
                        if (Convert.ToInt32(oAuthDataSet.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString())
                            == (int)CEnumerator.CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE.ReadOnly
                            && (oUser.userInfo.MOBILE_COUNTRY_CODE == null || oUser.userInfo.MOBILE_COUNTRY_CODE.Length == 0
                            || oUser.userInfo.MOBILE_NO == null || oUser.userInfo.MOBILE_NO.Length == 0))
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.EMPTY_MULTI_FACTOR_AUTH_OTP_MOBILE, null));
                        }
                        else if (sExtPhNo.Length > 0)
                        {
                            // As in the email branch, every clashing user is collected into the
                            // message's SubObject list.
                            slistMsg = new List<string>();
                            slistMsg.Add(oUser.userInfo.USER_ID.ToString());
                            slistMsg.Add(sExtPhNo.Replace("'", "''"));
                            sConfigQry = CSQLManager.GetSQL(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.USER_PH_NO_DUPLICATION_CHECK, slistMsg);

                            oOperatorDataSet = oCDBManager.GetData(sConfigQry, false);

                            if (oOperatorDataSet != null && oOperatorDataSet.Tables.Count > 0
                                && oOperatorDataSet.Tables[0].Rows.Count > 0)
                            {
                                DataRow[] drSelect = oOperatorDataSet.Tables[0].Select();

                                List<SubObject> lSubObject = new List<SubObject>();
                                if (drSelect != null && drSelect.Length >= 1)
                                {
                                    for (int iFetch = 0; iFetch < drSelect.Length; iFetch++)
                                    {
                                        SubObject oSubObject = new SubObject();
                                        oSubObject.SubObjectId = Convert.ToInt32(drSelect[iFetch]["USER_ID"].ToString());
                                        oSubObject.SubObjectType = 20;
                                        oSubObject.oErrorMessage = CMsgManager.GetMessage(CEnumerator.Modules.Utilities,
                                            (int)CMsg.Masters.User.USER_PH_NO_DUPLICATION_VAL_FOR_AUTH_SETUP, null);
                                        lSubObject.Add(oSubObject);
                                    }
                                }

                                bIsValidData = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities,
                                    (int)CMsg.Masters.User.USER_PH_NO_DUPLICATION_VAL_FOR_AUTH_SETUP, null),
                                    string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null,
                                    CEnumerator.ReturnCode.GSError, lSubObject);
                            }
                        }
                    }
                }
            
                // A non-blank short name must not already be used by an active user. It is
                // compared as given, without trimming.
                if (oUser.userInfo.SHORT_NAME != null && oUser.userInfo.SHORT_NAME.Trim().Length > 0)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "INITIAL", CEnumerator.DBManager.DataTypes.String,
                        oUser.userInfo.SHORT_NAME, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDataSet, "USERDISABLED", CEnumerator.DBManager.DataTypes.Byte,
                        "0", CEnumerator.DBManager.DBOperators.Equal);

                    if (oCDBManager.GetRowCount("USER_MSTR", "USER_ID", oDataSet) > 0)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.SHORT_NAME_ALREADY_EXIST, null));
                    }
                }

                // A signature URL requires a file name with an image extension. The extension is
                // upper-cased, so "sig.Png" gives ".PNG" and passes, while "sig" gives an empty
                // extension and fails.
                if (oUser.userInfo.SIGN_FILE_URL != null && oUser.userInfo.SIGN_FILE_URL.Length > 0)
                {
                    if (oUser.userInfo.SIGN_FILE_NAME == null || oUser.userInfo.SIGN_FILE_NAME.Length == 0)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.SIGNATURE_FILE_NAME_EMPTY, null));
                    }
                    else
                    {
                        sSignfileNm = Path.GetExtension(oUser.userInfo.SIGN_FILE_NAME).ToUpper();

                        if (!(sSignfileNm.Equals(".JPG") || sSignfileNm.Equals(".JPEG") || sSignfileNm.Equals(".GIF") ||
                            sSignfileNm.Equals(".BMP") || sSignfileNm.Equals(".PNG")))
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.INVALID_SIGNATURE_FILE_TYPE, null));
                        }
                    }
                }

                // An existing image file id must be found in FILE_INDEX. Without one, the image
                // URL and file name must come as a pair.
                if(oUser.userInfo.IMAGE_FILE_ID != null)
                {
                    //check whether the file id is available in FILE_INDEX
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Byte,
                        oUser.userInfo.IMAGE_FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oCDBManager.GetRowCount("FILE_INDEX", "FILE_ID", oDataSet) < 1)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Users.INVALID_IMAGE_FILE_ID, null));
                    }
                }
                else
                {
                    if (oUser.userInfo.IMAGE_FILE_URL != null && oUser.userInfo.IMAGE_FILE_URL.Length > 0)
                    {
                        if (oUser.userInfo.IMAGE_FILE_NAME == null || oUser.userInfo.IMAGE_FILE_NAME.Length == 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                    (int)CMsg.Masters.User.IMAGE_FILE_NAME_EMPTY, null));
                        }
                        else
                        {
                            sImagefileNm = Path.GetExtension(oUser.userInfo.IMAGE_FILE_NAME).ToUpper();
                            if (!(sImagefileNm.Equals(".JPG") || sImagefileNm.Equals(".JPEG") || sImagefileNm.Equals(".GIF") ||
                                sImagefileNm.Equals(".BMP") || sImagefileNm.Equals(".PNG")))
                            {
                                bIsValidData = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                    (int)CMsg.Masters.User.INVALID_IMAGE_FILE_TYPE, null));
                            }
                        }
                    }

                    // A file name without a URL is also rejected, so supplying only one of the two
                    // always yields a message.
                    if ((oUser.userInfo.IMAGE_FILE_URL == null || oUser.userInfo.IMAGE_FILE_URL.Length == 0) && oUser.userInfo.IMAGE_FILE_NAME != null
                        && oUser.userInfo.IMAGE_FILE_NAME.Length > 0)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.IMAGE_FILE_URL_EMPTY, null));
                    }
                }

                // At least one group with the INSERT operation is required, and one of the
                // inserted groups must be primary. For example, two inserted groups that are both
                // primary fail the second test with ONLY_ONE_GROUP_PRIMARY. That count covers
                // every group, not only inserted ones.
                if (oUser.userGroup != null && oUser.userGroup.Count > 0
                    && oUser.userGroup.Where(x => x.OPERATION_ID == (int)CEnumerator.MasterOperations.INSERT).Count() > 0)
                {
                    if (oUser.userGroup.Where(x => x.IS_PRIMARY == 1 && x.OPERATION_ID == (int)CEnumerator.MasterOperations.INSERT).Count() == 0)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Security.REQUIRED_SIGN_OFF_GROUP_PRIMARY, null));
                    }
                    else if (oUser.userGroup.Where(x => x.IS_PRIMARY == 1).Count() > 1)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Security.ONLY_ONE_GROUP_PRIMARY, null));
                    }
                   
                    //check whether the user group is available in user group master
                    for (int i = 0; i < oUser.userGroup.Count; i++)
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Byte,
                            oUser.userGroup[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oCDBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oDataSet) < 1)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Security.INVALID_USER_GROUP, null));
                        }

                        //Validate Group assigned by admin user only
                        if (!(moBaton.msLoginName.ToUpper().Equals("ADMIN") || bIsAdminUser))
                        {
                            oCommonDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oCommonDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Byte,
                                oUser.userGroup[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oCommonDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Byte,
                                moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);


                            if (oCDBManager.GetRowCount("USER_GROUP_ACCESS", "GROUP_CODE", oCommonDataSet) < 1)
                            {
                                oCommonDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oCommonDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Byte,
                                oUser.userGroup[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                if (oCDBManager.GetRowCount("USER_GROUP_ACCESS", "GROUP_CODE", oCommonDataSet) > 0)
                                {
                                    bIsValidData = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                        (int)CMsg.Masters.Users.NOT_AUTHORIZED_USER_GROUP, null));
                                }
                            }
                        }
                    }
                }
                else
                {
                    bIsValidData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Security.MANDATORY_USER_GROUP, null));
                }

                // Every plant sent must exist in PLANT_MASTER.
                if (oUser.userPlants != null && oUser.userPlants.Count > 0)
                {
                    //check whether the plant id is available in plant master
                    for (int i = 0; i < oUser.userPlants.Count; i++)
                    {
                        oDataSet = new DataSet();

                        CSQLManager.MakeParm(ref oDataSet, "PLANT_ID", CEnumerator.DBManager.DataTypes.Byte,
                             oUser.userPlants[i].PLANT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oCDBManager.GetRowCount("PLANT_MASTER", "PLANT_ID", oDataSet) < 1)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.INVALID_PLANT, null));
                        }                            
                    }
                }
                else
                {
                    // When no plants are sent, the creator's default plant is looked up and added
                    // to oUser.userPlants as an inserted default plant. The caller's object
                    // therefore changes even though this is a validation step.
                    int iPrimaryPlant = -1;
                    // Fetch Default Primary Plant
                    oCommonDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oCommonDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String,
                        moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oCommonDataSet, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Byte,
                        "1", CEnumerator.DBManager.DBOperators.Equal);

                    oCDBManager.GetFieldValue<int>("USER_PLANTS", "PLANT_ID", ref iPrimaryPlant, oCommonDataSet);

                    oUserPlant = new Wrench_DataContract.Master.UserPlants();
                    
                    oUser.userPlants = new List<Wrench_DataContract.Master.UserPlants>();

                    oUserPlant.OPERATION_ID = (int)CEnumerator.MasterOperations.INSERT;
                    oUserPlant.PLANT_ID = iPrimaryPlant;
                    oUserPlant.IS_DEFAULT = 1;
                    oUser.userPlants.Add(oUserPlant);

                }


                // A user with neither a password nor an email is refused only when strong
                // passwords are required in the configuration.
                if ((oUser.userInfo.PASSWORD == null) || (oUser.userInfo.PASSWORD.Length < 1))
                {
                    if ((oUser.userInfo.EXTERNAL_EMAIL_ID == null) || (oUser.userInfo.EXTERNAL_EMAIL_ID.Length < 1))
                    {
                        if (oConfigDataSet != null && oConfigDataSet.Tables.Count > 0 && oConfigDataSet.Tables[0].Rows.Count > 0
                            && oConfigDataSet.Tables[0].Rows[0]["IS_STRONG_PWD"].ToString().Equals("1"))
                        {
                            moBaton.AddNoParamMessage(CEnumerator.Modules.Master, (int)CMsg.Masters.Users.ALLOW_STRONG_PWD);
                            bIsValidData = false;
                        }
                    }
                }

                // Custom properties are validated against the origin found earlier. One INPUT_MAIN
                // row is added, with OBJECT_ID set to the origin, OBJECT_TYPE set to Operator and
                // revision 0. Then one INPUT_PROPERTIES row is added per property.
                if (iUserOrigin != -1 && oUser.customProperty != null && oUser.customProperty.Count > 0)
                {
                    oCustomProperties = new CCustomProperties(ref moBaton);

                    oMasterSetup = new DataSet();

                    oMasterSetup = oCustomProperties.GetSchemaSaveCustomProperties();

                    // The schema must hold at least two tables, because both the INPUT_MAIN and
                    // INPUT_PROPERTIES tables are filled below.
                    if (oMasterSetup == null || oMasterSetup.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            (int)CMsg.Masters.Common.UDF_SCHEMA, slistMsg));

                        bIsValidData = false;
                    }
                    else
                    {
                        oDataRow = null;
                        oDataRow = oMasterSetup.Tables["INPUT_MAIN"].NewRow();

                        oDataRow["PROCESS_ID"] = oUser.PROCESS_ID.Value;
                        oDataRow["OBJECT_ID"] = iUserOrigin;
                        oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.Operator;
                        oDataRow["OBJECT_REV_NO"] = 0;

                        oMasterSetup.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                        for (int iIndex = 0; iIndex < oUser.customProperty.Count; iIndex++)
                        {
                            oDataRow = oMasterSetup.Tables["INPUT_PROPERTIES"].NewRow();
                            oDataRow["PROCESS_ID"] = oUser.PROCESS_ID;
                            oDataRow["CHAR_FIELD"] = oUser.customProperty[iIndex].CHAR_FIELD;
                            oDataRow["CHAR_VALUE"] = oUser.customProperty[iIndex].CHAR_VALUE;
                            // LOV_ID is set only when the property supplies one, so the column
                            // keeps its default otherwise.
                            if (oUser.customProperty[iIndex].LOV_ID != null)
                            {
                                oDataRow["LOV_ID"] = oUser.customProperty[iIndex].LOV_ID;
                            }
                            oMasterSetup.Tables["INPUT_PROPERTIES"].Rows.Add(oDataRow);
                        }

                        // AcceptChanges marks the added rows as unchanged before the set is passed
                        // to ValidateSaveCustomProperties.
                        oMasterSetup.AcceptChanges();

                        // Only a GSError result marks the request invalid. That validator adds its
                        // own messages to the shared baton.
                        if ((oCustomProperties.ValidateSaveCustomProperties(ref oMasterSetup)) == CEnumerator.ReturnCode.GSError)
                        {
                            bIsValidData = false;
                        }
                    }
                }
                else
                {
                    // When no properties are sent, the operator's property definitions are
                    // fetched. Any mandatory, non-obsolete one makes the request invalid, and the
                    // message lists their CHAR_NAME values joined with commas, for example
                    // "Region,Cost Centre".
                    oCustomProperties = new CCustomProperties(ref moBaton);
                    oMasterSetup = new DataSet();

                    // A null ORIGIN_ID compares as false here, so the lookup is skipped when the
                    // origin is missing.
                    if (oUser.userInfo.ORIGIN_ID > 0 && iUserOrigin != -1)
                    {
                        oCustomProperties.GetCustomProperties(CEnumerator.Objects.Operator, iUserOrigin, -1, ref oMasterSetup);

                        if (oMasterSetup != null && oMasterSetup.Tables.Count > 0 && oMasterSetup.Tables[0].Rows.Count > 0)
                        {
                            if (oMasterSetup.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0").Length > 0)
                            {
                                slistMsg = new System.Collections.Generic.List<string>();
                                slistMsg.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.Common, 
                                    (int)CMsg.Common.PROPERTY, null));
                                slistMsg.Add(string.Join(",", oMasterSetup.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0").Select(row => row.Field<string>("CHAR_NAME")).ToArray()));

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 
                                    (int)CMsg.Common.PROPERTY_REQUIRED, slistMsg));
                                bIsValidData = false;
                            }
                        }
                    }

                }


                // The user name must not be blank, must not contain a semicolon, and must not
                // equal "SYSTEM USER" in any case. The duplicate check runs only when these pass
                // and no earlier check failed.
                if (oUser.userInfo.USER_NAME == null || oUser.userInfo.USER_NAME.ToString().Trim() == string.Empty)
                {
                    bIsValidData = false;
                    slistMsg = new List<string>();
                    slistMsg.Add("User Name");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                        (int)CMsg.Masters.Common.MANDATORY_FIELD, slistMsg));
                }
                else if(oUser.userInfo.USER_NAME.Trim().Contains(";"))
                {
                    bIsValidData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                             (int)CMsg.Masters.Users.USER_NAME_CANNOT_CONTAIN, null));
                }
                else if (oUser.userInfo.USER_NAME.ToUpper().Equals("SYSTEM USER"))
                {
                    bIsValidData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                             (int)CMsg.Masters.Users.USER_NAME_CANNOT_CONTAIN, null));
                }
                else 
                {
                    if(bIsValidData)
                    {
                        // The duplicate check is skipped only when USER_NAME_DUPLICATION equals
                        // Yes. A null or any other setting runs it.
                        if(oConfigDataSet.Tables[0].Rows[0]["USER_NAME_DUPLICATION"] == DBNull.Value ||
                            Convert.ToInt32(oConfigDataSet.Tables[0].Rows[0]["USER_NAME_DUPLICATION"].ToString()) != (int)CEnumerator.Enable.Yes)
                        {
                            //check whether the user already exists
                            slistMsg = new List<string>();
                            slistMsg.Add(oUser.userInfo.USER_NAME.Trim().Replace("'", "''"));
                            slistMsg.Add(string.Empty);

                            oCommonDataSet = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master,
                                (int)CMsg.Masters.Users.GET_USER_NAME_WITH_ID, slistMsg), false);

                            // A failed query returns at once with a database error message.
                            if (oCommonDataSet == null || oCommonDataSet.Tables.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 
                                    (int)CMsg.Common.DATABASEERROR, null));
                                return eReturnCode;
                            }
                            else if (oCommonDataSet.Tables[0].Rows.Count > 0)
                            {
                                // Under Yes_Outside_Region, an existing name only adds an
                                // informational message and sets bIsDuplicateReq, so the request
                                // stays valid. Under any other checked setting, an existing name
                                // makes it invalid.
                                if (oConfigDataSet.Tables[0].Rows[0]["USER_NAME_DUPLICATION"] != DBNull.Value 
                                    && Convert.ToInt32(oConfigDataSet.Tables[0].Rows[0]["USER_NAME_DUPLICATION"].ToString()) == (int)CEnumerator.Enable.Yes_Outside_Region)
                                {
                                    if (oCommonDataSet.Tables[0].Rows[0]["USERDISABLED"].ToString().Equals("1"))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                            (int)CMsg.Master.NAME_AVAILABLE_FOR_NON_ADMIN_USER_AS_DISABLED, null));
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                            (int)CMsg.Master.NAME_AVAILABLE_FOR_NON_ADMIN_USER_AS_ACTIVE, null));
                                    }

                                    bIsDuplicateReq = true;
                                }
                                else
                                {
                                    if (oCommonDataSet.Tables[0].Rows[0]["USERDISABLED"].ToString().Equals("1"))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                            (int)CMsg.Master.NAME_AVAILABLE_AS_DISABLED, null));
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                            (int)CMsg.Master.NAME_AVAILABLE_AS_ACTIVE, null));
                                    }
                                    bIsValidData = false;
                                }
                            }
                        }
                    }
                }


                // Success is set only when no check cleared bIsValidData. Nothing after this line
                // in the try block can throw.
                if (bIsValidData)
                {
                    eReturnCode = CEnumerator.ReturnCode.GSSuccess;
                }
            }
            catch (Exception ex)
            {
                // Any exception adds the EXCEPTION message with its text. The method then returns
                // the default GSError.
                sMessageParam = new System.Collections.Generic.List<string>();
                sMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CMsg.Masters.Common.EXCEPTION, sMessageParam));
            }
            finally
            {
                // The finally block runs before any of the early returns above take effect, so the
                // exit diagnosis is always logged.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;
                oCDBManager = null;
                oCTools = null;
                slistMsg = null;
                sMessageParam = null;
                oCTools = null;
                oCustomProperties = null;
                oDataRow = null;
                oConfigDataSet = null;
                oMasterSetup = null;
                oDataSet = null;
                oOperatorDataSet = null;
                oCommonDataSet = null;
                oUserPlant = null;
                objRegExp = null;
                oAuthDataSet = null;
                oAuthSetupDataSet = null;
            }
            // A valid request with an allowed duplicate name returns GSMessage instead of
            // GSSuccess. This tells the caller that the user may be created but the messages
            // should be shown.
            if (bIsDuplicateReq && eReturnCode == CEnumerator.ReturnCode.GSSuccess)
            {
                eReturnCode = CEnumerator.ReturnCode.GSMessage;
            }
            return eReturnCode;
        }
    }
}
