/*
 * Checks an update request for an existing user account before it is saved, and reports every
 * problem it finds through moBaton.Messages. It first reads the stored user row and the shared
 * settings from query 107. The request's origin and its config entries can then replace the stored
 * origin and authentication settings, and later checks use the result. After that it checks, one
 * area at a time, status, origin access, email and mobile, short name, groups, plants, signature
 * and image files, project roles, Windows logins, cost details and user name. Most failures clear
 * bValid and carry on, so that all messages are gathered, while a few return at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json.Linq;
using Wrench_DataContract.Document;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns Success when every check passes, and Closed when the only objection is a
        /// duplicate user name that the duplication setting permits. Otherwise it returns NotSet,
        /// usually with messages on moBaton explaining why. oUser is expected to carry userInfo
        /// with USER_ID, because USER_ID is read before any null test on it.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateUser(User oUser)
        {
            // NotSet is the value for every early return and for the catch block. Only the tail of
            // the method turns it into Success or Closed.
            CEnumerator.ReturnCode nReturnValue = CEnumerator.ReturnCode.NotSet;
            List<string> olstrError = null;
            List<string> olstrQuery = null;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            CDiagnostics oDiagonistics = new CDiagnostics(ref moBaton);
            CSecurity nSecurity = new CSecurity(ref moBaton);
            CDocument oDocument = new CDocument(ref moBaton);
            DataSet ds = new DataSet();
            DataSet dsConfig = new DataSet();
            DataSet ds1 = new DataSet();
            DataSet dsUserAcccess = new DataSet();
            DataSet ds2 = new DataSet();
            DataSet dsDisable = new DataSet();
            List<CMessage> olstrMessage = new List<CMessage>();

            // iOrigin and iDefaultOrigin start as the stored ORIGIN and ORIGIN_ID. They are
            // replaced by the requested origin's values when a valid ORIGIN_ID is sent. The
            // origin-access checks and the origin-level authentication lookups read them after
            // that point.
            int iOrigin = -1;
            int iUserPrimaryUserGroup = -1;
            // iDefaultOperator holds the stored IS_USER_DISABLED value. It is compared with the
            // requested IS_USER_DISABLED to tell whether the account is being enabled, being
            // disabled, or staying as it is.
            int iDefaultOrigin = -1;
            int iDefaultOperator = -1;

            // These three settings keep their start values when the stored column is DBNull and no
            // config override is sent. A mode of 0 makes the email and mobile checks fetch the
            // origin-level authentication row. Values of -1 match none of the tested combinations.
            int iAuthenticationMode = 0;
            int iMultiFactorAuthentication = -1;
            int iCanOverRide = -1;

            // bValid collects the outcome of the non-fatal checks. bUser marks a duplicate user
            // name that the USER_NAME_DUPLICATION setting allows, and it is read only after the
            // finally block.
            bool bValid = true;
            bool bSuperUser = false;
            bool bUser = false;
            bool bSkipSecurity = false;

            Regex rgx1 = null;

            string sLoginNameDB = string.Empty;
            string sUserNameDB = string.Empty;
            string sQuery = string.Empty;
            string sExtEmailId = string.Empty;
            string sMobileNoWithCode = string.Empty;
            string sErrorMessage = string.Empty;
            string sAssignTo = string.Empty;
            string sPath = string.Empty;
            try
            {
                // Pairs with the ExitingMethod call in the finally block, which also runs on every
                // early return below.
                oDiagonistics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BecameMethod);
                // When ValidateInputData rejects the contract object, its messages are copied to
                // moBaton and the method returns NotSet.
                if (!oTool.ValidateInputData(oUser, ref olstrMessage))
                {
                    if (olstrMessage != null && olstrMessage.Count > 0)
                    {
                        moBaton.Messages.AddRange(olstrMessage);
                    }
                    return nReturnValue;
                }

                // SKIP_SECURITY is read from the incoming user record. Only the value 1 sets
                // bSkipSecurity, and null or any other value leaves it false.
                if (oUser.userInfo.SKIP_SECURITY != null)
                {
                    if (oUser.userInfo.SKIP_SECURITY == 1)
                    {
                        bSkipSecurity = true;
                    }
                }

                // bSuperUser exempts the caller from the permission gate just below and from the
                // group-access check in the group section. It does not exempt the caller from the
                // origin-access check.
                bSuperUser = oTool.IsAdminUser(moBaton.msLoginName);

                // The request goes on if the caller's login is ADMIN in any letter case, if the
                // caller is a super user, if bSkipSecurity is set, or if CheckSecurity returns
                // ALLOW. In every other case it returns NotSet and adds no message of its own.
                if (!((moBaton.msLoginName.ToUpper().Equals(CEnumerator.AdminUser.ADMIN.ToString()) || bSuperUser) || bSkipSecurity || new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.USERSETUP, 88, CEnumerator.Masters.Security.NEW, moBaton.msLoginName) == CEnumerator.SecurityAccess.ALLOW))
                {
                    return nReturnValue;
                }

                // A failed settings load adds message 255 but does not stop validation. The
                // settings are loaded again further down before their columns are read.
                dsConfig = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 107), false);
                if (dsConfig == null || dsConfig.Tables.Count == 0 || dsConfig.Tables[0].Rows.Count == 0)
                {
                    bValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 255), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                }

                olstrError = new List<string>();
                olstrError.Add(oUser.userInfo.USER_ID.ToString());
                // Query 114 loads the stored row for USER_ID. Without that row there is nothing to
                // compare against, so the method stops with message 406.
                ds1 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 114, olstrError), false);
                if (ds1 == null || ds1.Tables.Count == 0 || ds1.Tables[0].Rows.Count == 0)
                {
                    bValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 406), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    return nReturnValue;
                }

                sLoginNameDB = ds1.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                sUserNameDB = ds1.Tables[0].Rows[0]["USER_NAME"].ToString();
                // ORIGIN, ORIGIN_ID and IS_USER_DISABLED are converted with no DBNull test. An
                // empty value would throw, and the catch block would report it as message 1.
                iOrigin = Convert.ToInt32(ds1.Tables[0].Rows[0]["ORIGIN"].ToString());
                iDefaultOrigin = Convert.ToInt32(ds1.Tables[0].Rows[0]["ORIGIN_ID"].ToString());
                iDefaultOperator = Convert.ToInt32(ds1.Tables[0].Rows[0]["IS_USER_DISABLED"].ToString());

                if (ds1.Tables[0].Rows[0]["EXT_MAIL_ID"] != null && ds1.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString().Length > 0)
                {
                    sAssignTo = ds1.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString();
                }

                // These three columns may be DBNull. In that case the defaults declared above stay
                // in place until a config override replaces them.
                if (ds1.Tables[0].Rows[0]["AUTHENTICATION_MODE"] != DBNull.Value)
                {
                    iAuthenticationMode = Convert.ToInt32(ds1.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString());
                }

                if (ds1.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"] != DBNull.Value)
                {
                    iMultiFactorAuthentication = Convert.ToInt32(ds1.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString());
                }

                if (ds1.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"] != DBNull.Value)
                {
                    iCanOverRide = Convert.ToInt32(ds1.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString());
                }
                // When a disabled account is being enabled (stored 1, requested 0), any contact
                // field the request leaves null is filled from the stored row. The email and
                // mobile checks below then judge the values the enabled account will really have.
                // A stored DBNull becomes an empty string here, which those checks treat as
                // cleared.
                if (iDefaultOperator == 1 && (oUser.userInfo.IS_USER_DISABLED != null && oUser.userInfo.IS_USER_DISABLED == 0))
                {

                    if (oUser.userInfo.MOBILE_COUNTRY_CODE == null)
                    {
                        oUser.userInfo.MOBILE_COUNTRY_CODE = ds1.Tables[0].Rows[0]["MOBILE_COUNTRY_CODE"].ToString();
                    }
                    if (oUser.userInfo.MOBILE_NO == null)
                    {
                        oUser.userInfo.MOBILE_NO = ds1.Tables[0].Rows[0]["MOBILE_NO"].ToString();
                    }
                    if (oUser.userInfo.EXTERNAL_EMAIL_ID == null)
                    {
                        oUser.userInfo.EXTERNAL_EMAIL_ID = ds1.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString();
                    }
                }

                // The stored login SYSTEM, compared after trimming and in upper case, may not be
                // changed at all, so the method stops with message 458.
                if (sLoginNameDB.ToUpper().Trim() == CEnumerator.AdminUser.SYSTEM.ToString())
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 458), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    return nReturnValue;
                }

                // Only a change from enabled (stored 0) to disabled (requested 1) calls
                // ValidateDisableUser. If that does not return Success, the method returns NotSet
                // and adds no message here.
                if ((oUser.userInfo.IS_USER_DISABLED != null && oUser.userInfo.IS_USER_DISABLED == 1) && iDefaultOperator == 0)
                {
                    if (ValidateDisableUser(oUser.userInfo.USER_ID.Value) != CEnumerator.ReturnCode.Success)
                    {
                        return nReturnValue;
                    }
                }

                // int.MinValue in ORIGIN_ID is handled by the else branch below and fails with
                // message 287. A null ORIGIN_ID leaves the stored origin unchanged.
                if (oUser.userInfo.ORIGIN_ID != null && oUser.userInfo.ORIGIN_ID != int.MinValue)
                {
                    olstrError = new List<string>();
                    olstrError.Add(oUser.userInfo.ORIGIN_ID.ToString());
                    ds = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 104, olstrError), false);
                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 287), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                    else
                    {
                        // When the origin really changes, the user must not be DEFAULT_USER_ID of
                        // any origin. A found ORIGIN_NAME is shown in message 472, and a failed
                        // lookup gives message 46.
                        if (iDefaultOrigin != oUser.userInfo.ORIGIN_ID)
                        {
                            DataSet dsUSer = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsUSer, "DEFAULT_USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oUser.userInfo.USER_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                            if (oDBManager.GetFieldValue("ORIGIN", "ORIGIN_NAME", ref sPath, dsUSer) == CEnumerator.ReturnCode.Fail)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 46), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                            else if (sPath != null && sPath.Length > 0)
                            {
                                bValid = false;
                                olstrError = new List<string>();
                                olstrError.Add(sPath);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 472, olstrError), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }

                        // From here on, iOrigin and iDefaultOrigin describe the requested origin,
                        // so the access and authentication checks use it. If a column does not
                        // parse, TryParse sets the variable to 0.
                        int.TryParse(ds.Tables[0].Rows[0]["ORIGIN"].ToString(), out iOrigin);
                        int.TryParse(ds.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iDefaultOrigin);
                    }
                }

                else if (oUser.userInfo.ORIGIN_ID != null && oUser.userInfo.ORIGIN_ID == int.MinValue)
                {
                    bValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 287), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                }

                // Unlike the permission gate above, super users are not exempt here. Only an ADMIN
                // login or bSkipSecurity skips the origin-wise access check.
                if (!(moBaton.msLoginName.ToUpper().Equals(CEnumerator.AdminUser.ADMIN.ToString()) || bSkipSecurity))
                {
                    int iUserOrglevelAccess = -1;
                    // iUserOrglevelAccess starts at -1, so the check below runs only when
                    // SYS_CONFIG really yields 1 for ENABLE_ORIGIN_WISE_USER_ACCOUNT.
                    oDBManager.GetFieldValue<int>("SYS_CONFIG", "ENABLE_ORIGIN_WISE_USER_ACCOUNT", ref iUserOrglevelAccess);
                    if (iUserOrglevelAccess == 1)
                    {
                        olstrError = new List<string>();
                        // Query 295 is given the text 3 and the caller's user id. It returns the
                        // origin rows that the caller may manage.
                        olstrError.Add("3");
                        olstrError.Add(moBaton.iUserId.ToString());
                        string sQuery2 = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 295, olstrError);
                        dsUserAcccess = oDBManager.GetData(sQuery2, false);
                        if (dsUserAcccess == null || dsUserAcccess.Tables.Count == 0 || dsUserAcccess.Tables[0].Rows.Count == 0)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 287), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                        else if (dsUserAcccess.Tables[0].Select("ORIGIN = " + iOrigin.ToString()).Length == 0)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 453), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                        else if (dsUserAcccess.Tables[0].Select("ORIGIN_ID = " + iDefaultOrigin.ToString()).Length == 0)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 454), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                    }
                }

                if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0)
                {
                    rgx1 = new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");

                    Match m1 = rgx1.Match(oUser.userInfo.EXTERNAL_EMAIL_ID);
                    if (m1.Success == false || !m1.Value.Equals(oUser.userInfo.EXTERNAL_EMAIL_ID.Trim()))
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 290), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                }
                else if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length == 0)
                {
                    ds2 = new DataSet();

                    Wrench_SQLBank.CSQLManager.MakeParm(ref ds2, "DEFAULT_USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oUser.userInfo.USER_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    if (oDBManager.GetRowCount("ORIGIN", "DEFAULT_USER_ID", ds2) > 0)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 448), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                }

                List<Wrench_DataContract.Utilities.Config> lstConfigs;
                if (oUser.userConfigs != null && oUser.userConfigs.Count() > 0)
                {
                    // Config entries in the request replace the stored settings. CONFIG_ID 449
                    // sets iAuthenticationMode, 450 sets iMultiFactorAuthentication and 525 sets
                    // iCanOverRide. Only the first entry for each id is used. The checks below
                    // therefore judge the settings as they will be after the update.
                    lstConfigs = oUser.userConfigs.Where(x => x.CONFIG_ID == 449).ToList();
                    if (lstConfigs != null && lstConfigs.Count > 0)
                    {
                        iAuthenticationMode = Convert.ToInt32(lstConfigs[0].VALUE);
                    }

                    lstConfigs = null;
                    lstConfigs = oUser.userConfigs.Where(x => x.CONFIG_ID == 450).ToList();
                    if (lstConfigs != null && lstConfigs.Count > 0)
                    {
                        iMultiFactorAuthentication = Convert.ToInt32(lstConfigs[0].VALUE);
                    }

                    lstConfigs = null;
                    lstConfigs = oUser.userConfigs.Where(x => x.CONFIG_ID == 525).ToList();
                    if (lstConfigs != null && lstConfigs.Count > 0)
                    {
                        iCanOverRide = Convert.ToInt32(lstConfigs[0].VALUE);
                    }
                }

                if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length == 0)
                {
                    // The rule for clearing an email applies unless the account is stored as
                    // disabled and the request does not set IS_USER_DISABLED to 0. With mode 2,
                    // OTP source 0 and no override allowed, clearing fails with message 491.
                    if (iDefaultOperator == 0 || (oUser.userInfo.IS_USER_DISABLED != null && oUser.userInfo.IS_USER_DISABLED == 0))
                    {
                        if (iAuthenticationMode == 2 && iMultiFactorAuthentication == 0 && iCanOverRide == 0)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 491), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                        else if (iAuthenticationMode == 0)
                        {
                            dsUserAcccess = new DataSet();

                            // Origin-level settings come from query 329 with no parameters when
                            // iOrigin is 3. Otherwise they come from query 381 for iDefaultOrigin.
                            // The same choice is repeated in each place that needs these settings.
                            if (iOrigin == 3)
                            {
                                dsUserAcccess = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, 329), false);

                            }
                            else
                            {
                                olstrError = new List<string>();
                                olstrError.Add(iDefaultOrigin.ToString());
                                dsUserAcccess = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, 381, olstrError), false);
                            }

                            // A missing table gives message 255. If the origin's first row has
                            // method 0, mode 2, OTP source 0 and override 0, clearing the email is
                            // refused with message 491, the same message as in the user-level
                            // case.
                            if (dsUserAcccess == null || dsUserAcccess.Tables.Count == 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 255), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                            else if (dsUserAcccess.Tables[0].Rows.Count > 0 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["AUTHENTICATION_METHOD"].ToString()) == 0 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString()) == 2
                       && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString()) == 0 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString()) == 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 491), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                    }
                }
                // This load runs whenever the user-level mode is 0, even when the block above did
                // not run. It leaves dsUserAcccess holding origin settings for the
                // email-uniqueness test that follows.
                if (iAuthenticationMode == 0)
                {
                    dsUserAcccess = new DataSet();
                    if (iOrigin == 3)
                    {
                        dsUserAcccess = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, 329), false);

                    }
                    else
                    {
                        olstrError = new List<string>();
                        olstrError.Add(iDefaultOrigin.ToString());
                        dsUserAcccess = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, 381, olstrError), false);
                    }
                    if (dsUserAcccess == null || dsUserAcccess.Tables.Count == 0)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 255), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                }

                // The email must be unique when it is the OTP source. That is the case either at
                // user level (mode 2, source 0) or through the origin row when the user-level mode
                // is 0 (method 0, mode 2, source 0). The override setting plays no part in this
                // test.
                if ((iAuthenticationMode == 2 && iMultiFactorAuthentication == 0) || (iAuthenticationMode == 0 && dsUserAcccess != null && dsUserAcccess.Tables.Count > 0 && dsUserAcccess.Tables[0].Rows.Count > 0 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["AUTHENTICATION_METHOD"].ToString()) == 0 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString()) == 2
                        && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString()) == 0))
                {
                    // The account must end up enabled. Either it is stored enabled and the request
                    // leaves IS_USER_DISABLED null or 0, or it is stored disabled and the request
                    // sets 0.
                    if ((iDefaultOperator == 0 && (oUser.userInfo.IS_USER_DISABLED == null || (oUser.userInfo.IS_USER_DISABLED != null && oUser.userInfo.IS_USER_DISABLED == 0))) ||
                    (iDefaultOperator == 1 && (oUser.userInfo.IS_USER_DISABLED != null && oUser.userInfo.IS_USER_DISABLED == 0)))
                    {
                        if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0)
                        {
                            sExtEmailId = "";
                            if (oUser.userInfo.EXTERNAL_EMAIL_ID != null)
                            {
                                sExtEmailId = oUser.userInfo.EXTERNAL_EMAIL_ID;
                            }

                            if (sExtEmailId.Length > 0)
                            {
                                olstrError = new List<string>();
                                olstrError.Add(oUser.userInfo.USER_ID.ToString());
                                // Single quotes are doubled so that the address can sit inside a
                                // quoted SQL literal in query 262. Query 262 also receives the
                                // user id, so its rows are the other users with this address.
                                olstrError.Add(oUser.userInfo.EXTERNAL_EMAIL_ID.Replace("'", "''"));
                                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 262, olstrError);
                                // dsUserAcccess is reused for the query 262 result, which replaces
                                // the origin settings. For that reason the mobile section loads
                                // the origin settings again itself.
                                dsUserAcccess = oDBManager.GetData(sQuery, false);
                                if (dsUserAcccess != null && dsUserAcccess.Tables.Count > 0 && dsUserAcccess.Tables[0].Rows.Count > 0)
                                {
                                    // Each conflicting USER_ID becomes a SubObject of type 20
                                    // carrying its own copy of message 1426. The whole list is
                                    // attached to the single 1426 message, so a caller can see
                                    // every account that clashes.
                                    DataRow[] rows = dsUserAcccess.Tables[0].Select();
                                    List<SubObject> lstParentObj = new List<SubObject>();
                                    if (rows != null && rows.Length != 0)
                                    {
                                        for (int i = 0; i < rows.Length; i++)
                                        {

                                            SubObject pmObj = new SubObject();
                                            pmObj.SubObjectId = Convert.ToInt32(rows[i]["USER_ID"].ToString());
                                            pmObj.SubObjectType = 20;
                                            pmObj.oErrorMessage = CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, 1426);
                                            lstParentObj.Add(pmObj);
                                        }
                                    }

                                    bValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, 1426), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NotSet, lstParentObj);
                                }
                            }
                        }
                    }
                }

                //----Validation for the Mobile Number Start
                sMobileNoWithCode = (oUser.userInfo.MOBILE_COUNTRY_CODE != null ? oUser.userInfo.MOBILE_COUNTRY_CODE : string.Empty) + (oUser.userInfo.MOBILE_NO != null ? oUser.userInfo.MOBILE_NO : string.Empty);
                // An explicitly empty MOBILE_NO or MOBILE_COUNTRY_CODE counts as clearing the
                // mobile number. The combined value built just above joins the code and the
                // number, for example "44" and "12345" give "4412345", and null parts add nothing.
                if ((oUser.userInfo.MOBILE_NO != null && oUser.userInfo.MOBILE_NO.Length == 0) || (oUser.userInfo.MOBILE_COUNTRY_CODE != null && oUser.userInfo.MOBILE_COUNTRY_CODE.Length == 0))
                {
                    // This mirrors the email-clearing rule with OTP source 2 and message 490. The
                    // test is made at user level when the mode is 2, and against the origin row
                    // when the mode is 0.
                    if (iDefaultOperator == 0 || (oUser.userInfo.IS_USER_DISABLED != null && oUser.userInfo.IS_USER_DISABLED == 0))
                    {
                        if (iAuthenticationMode == 2 && iMultiFactorAuthentication == 2 && iCanOverRide == 0)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 490), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                        else if (iAuthenticationMode == 0)
                        {
                            dsUserAcccess = new DataSet();

                            if (iOrigin == 3)
                            {
                                dsUserAcccess = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, 329), false);

                            }
                            else
                            {
                                olstrError = new List<string>();
                                olstrError.Add(iDefaultOrigin.ToString());
                                dsUserAcccess = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, 381, olstrError), false);
                            }

                            if (dsUserAcccess == null || dsUserAcccess.Tables.Count == 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 255), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                            else if (dsUserAcccess.Tables[0].Rows.Count > 0 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["AUTHENTICATION_METHOD"].ToString()) == 0 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString()) == 2
                       && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString()) == 2 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString()) == 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 490), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                    }
                }
                else if (sMobileNoWithCode.Length > 0 && (oUser.userInfo.MOBILE_NO != null && oUser.userInfo.MOBILE_NO.Length > 0))
                {

                    // This branch handles a non-empty MOBILE_NO. The account must end up enabled,
                    // by the same test as for email, before the mobile number's uniqueness is
                    // checked.
                    if ((iDefaultOperator == 0 && (oUser.userInfo.IS_USER_DISABLED == null || (oUser.userInfo.IS_USER_DISABLED != null && oUser.userInfo.IS_USER_DISABLED == 0))) ||
                (iDefaultOperator == 1 && (oUser.userInfo.IS_USER_DISABLED != null && oUser.userInfo.IS_USER_DISABLED == 0)))
                    {
                        // Origin settings are loaded here only for mode 0. The second half of the
                        // test just below also requires mode 0, so it always reads this fresh load
                        // and never the query 262 result left from the email check.
                        if (iAuthenticationMode == 0)
                        {
                            dsUserAcccess = new DataSet();

                            if (iOrigin == 3)
                            {
                                dsUserAcccess = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, 329), false);
                            }
                            else
                            {
                              
                                olstrError = new List<string>();
                                olstrError.Add(iDefaultOrigin.ToString());
                                dsUserAcccess = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, 381, olstrError), false);
                            }

                            if (dsUserAcccess == null || dsUserAcccess.Tables.Count == 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 255), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }

                        // When the mobile number is the OTP source (user level mode 2 and source
                        // 2, or origin method 0, mode 2 and source 2), query 263 finds other users
                        // with the same combined number. Each one is attached as a SubObject to a
                        // single message 1424.
                        if ((iAuthenticationMode == 2 && iMultiFactorAuthentication == 2) || (iAuthenticationMode == 0 && dsUserAcccess != null && dsUserAcccess.Tables.Count > 0 && dsUserAcccess.Tables[0].Rows.Count > 0 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["AUTHENTICATION_METHOD"].ToString()) == 0 && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString()) == 2
                       && Convert.ToInt32(dsUserAcccess.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString()) == 2))
                        {
                            olstrError = new List<string>();
                            olstrError.Add(oUser.userInfo.USER_ID.ToString());
                            olstrError.Add(sMobileNoWithCode.Replace("'", "''"));
                            sQuery = (CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 263, olstrError));
                            ds2 = oDBManager.GetData(sQuery, false);
                            if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {
                                DataRow[] rows = ds2.Tables[0].Select();
                                List<SubObject> lstParentObj = new List<SubObject>();
                                if (rows != null && rows.Length != 0)
                                {
                                    for (int i = 0; i < rows.Length; i++)
                                    {

                                        SubObject pmObj = new SubObject();
                                        pmObj.SubObjectId = Convert.ToInt32(rows[i]["USER_ID"].ToString());
                                        pmObj.SubObjectType = 20;
                                        pmObj.oErrorMessage = CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, 1424);
                                        lstParentObj.Add(pmObj);
                                    }
                                }

                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, 1424), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NotSet, lstParentObj);
                            }
                        }
                    }
                }

                // A non-blank SHORT_NAME must not equal the INITIAL of another enabled user, that
                // is one with USERDISABLED 0 and a different USER_ID. A clash adds message 363.
                // The value is compared as sent, without trimming.
                if (oUser.userInfo.SHORT_NAME != null && oUser.userInfo.SHORT_NAME.Trim().Length > 0)
                {
                    ds = new DataSet();
                    CSQLManager.MakeParm(ref ds, "INITIAL", CEnumerator.DBManager.DataTypes.STRING, oUser.userInfo.SHORT_NAME, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref ds, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oUser.userInfo.USER_ID.ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUAL);
                    CSQLManager.MakeParm(ref ds, "USERDISABLED", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EQUAL);
                    if (oDBManager.GetRowCount("USER_MSTR", "USER_ID", ds) > 0)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 363), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                }

                // The settings are loaded again, and the format and login-uniqueness checks run
                // only when a row comes back. This is also where the ALLOW_LOGIN flags are read.
                dsConfig = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 107), false);
                if (dsConfig != null && dsConfig.Tables.Count > 0 && dsConfig.Tables[0].Rows.Count > 0)
                {

                    // The country code may hold digits, underscores and parentheses, with an
                    // optional leading group such as "(+44)". Spaces and hyphens are rejected, so
                    // "44-1" gives message 198. The patterns for the mobile and phone numbers also
                    // allow spaces and hyphens, so "12 345-678" passes.
                    rgx1 = new Regex(@"^(\(?\+?[0-9]*\)?)?[0-9_\(\)]*$");
                    if (oUser.userInfo.MOBILE_COUNTRY_CODE != null && !rgx1.IsMatch(oUser.userInfo.MOBILE_COUNTRY_CODE))
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 198), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }

                    rgx1 = new Regex(@"^(\(?\+?[0-9]*\)?)?[0-9_\- \(\)]*$");
                    if (oUser.userInfo.MOBILE_NO != null && !rgx1.IsMatch(oUser.userInfo.MOBILE_NO))
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 199), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }

                    rgx1 = new Regex(@"^(\(?\+?[0-9]*\)?)?[0-9_\- \(\)]*$");
                    if (oUser.userInfo.PHONE != null && !rgx1.IsMatch(oUser.userInfo.PHONE))
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 204), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }

                    // The pattern above lets a leading "+" through, but a mobile number that
                    // starts with "+" after trimming is refused with message 200. For example,
                    // "+4412345" passes the pattern and still fails here.
                    if (oUser.userInfo.MOBILE_NO != null && oUser.userInfo.MOBILE_NO.Trim().Length > 0 && oUser.userInfo.MOBILE_NO.Trim().Substring(0, 1).Equals("+"))
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 200), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }

                    sQuery = string.Empty;
                    sMobileNoWithCode = (oUser.userInfo.MOBILE_COUNTRY_CODE != null ? oUser.userInfo.MOBILE_COUNTRY_CODE : string.Empty) + (oUser.userInfo.MOBILE_NO != null ? oUser.userInfo.MOBILE_NO : string.Empty);
                    // Login uniqueness depends on which login methods the settings enable. With
                    // email and mobile login both enabled, query 262, 263 or 264 is chosen by
                    // which of the two values is present, and any match gives message 360. If only
                    // one login method is enabled, only that value is checked, giving message 361
                    // for email and 362 for mobile.
                    if (sMobileNoWithCode.Length > 0 || oUser.userInfo.EXTERNAL_EMAIL_ID != null)
                    {
                        if (dsConfig.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_EMAIL"].ToString().Equals("1")
                            && dsConfig.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_MOBILE_NO"].ToString().Equals("1"))
                        {
                            olstrError = new List<string>();
                            olstrError.Add(oUser.userInfo.USER_ID.ToString());
                            if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0 && sMobileNoWithCode == string.Empty)
                            {
                                olstrError.Add(oUser.userInfo.EXTERNAL_EMAIL_ID.Replace("'", "''"));
                                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 262, olstrError);
                            }
                            else if (sMobileNoWithCode.Length > 0 && (oUser.userInfo.EXTERNAL_EMAIL_ID == null || oUser.userInfo.EXTERNAL_EMAIL_ID.Length == 0))
                            {
                                olstrError.Add(sMobileNoWithCode.Replace("'", "''"));
                                sQuery = (CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 263, olstrError));
                            }
                            else if (sMobileNoWithCode.Length > 0 && oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0)
                            {
                                olstrError.Add(oUser.userInfo.EXTERNAL_EMAIL_ID.Replace("'", "''"));
                                olstrError.Add(sMobileNoWithCode.Replace("'", "''"));
                                sQuery = (CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 264, olstrError));
                            }

                            // sQuery stays empty when both login methods are enabled but the email
                            // is empty and there is no mobile number, so no query runs.
                            if (sQuery.Length > 0)
                            {
                                ds2 = oDBManager.GetData(sQuery, false);
                                if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                                {
                                    bValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 360), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                }
                            }
                        }

                        else if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0 && dsConfig.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_EMAIL"].ToString().Equals("1"))
                        {
                            olstrError = new List<string>();
                            olstrError.Add(oUser.userInfo.USER_ID.ToString());
                            olstrError.Add(oUser.userInfo.EXTERNAL_EMAIL_ID.Replace("'", "''"));
                            sQuery = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 262, olstrError);
                            ds2 = oDBManager.GetData(sQuery, false);
                            if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 361), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                        else if (sMobileNoWithCode.Length > 0 && dsConfig.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_MOBILE_NO"].ToString().Equals("1"))
                        {
                            olstrError = new List<string>();
                            olstrError.Add(oUser.userInfo.USER_ID.ToString());
                            olstrError.Add(sMobileNoWithCode.Replace("'", "''"));
                            sQuery = (CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 263, olstrError));
                            ds2 = oDBManager.GetData(sQuery, false);
                            if (ds2 != null && ds2.Tables.Count > 0 && ds2.Tables[0].Rows.Count > 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 362), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                    }
                }

                //----Validation for the Mobile Number End

                #region[Update Group Information]
                if (oUser.userGroup != null && oUser.userGroup.Count > 0)
                {
                    // Entries are duplicates only when both GROUP_CODE and OPERATION_ID repeat.
                    // For example, two entries for code 7 with OPERATION_ID 0 give message 50 with
                    // "Group Code (7)", while code 7 once with 0 and once with 2 does not.
                    var duplicates = oUser.userGroup.GroupBy(i => new { GROUP_CODE = i.GROUP_CODE, OPERATION_ID = i.OPERATION_ID }).Where(g => g.Count() > 1).Select(g => g.Key);
                    if (duplicates != null && duplicates.Count() > 0)
                    {
                        bValid = false;
                        olstrError = new List<string>();
                        olstrError.Add("Group Code (" + string.Join(",", duplicates.Select(a => a.GROUP_CODE).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 50, olstrError), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }

                    // Every group entry, whatever its OPERATION_ID, must name a group in
                    // USER_GROUP_MSTR. Each missing one adds its own message 291.
                    for (int i = 0; i < oUser.userGroup.Count; i++)
                    {
                        ds = new DataSet();
                        CSQLManager.MakeParm(ref ds, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, oUser.userGroup[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        if (oDBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", ds) < 1)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 291), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                    }

                    if (oUser.userGroup.Where(x => x.OPERATION_ID == 2).Count() > 0)
                    {
                        ds = new DataSet();
                        CSQLManager.MakeParm(ref ds, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref ds, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oUser.userInfo.USER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // The stored primary group is looked up first. If the lookup fails,
                        // message 250 is added and iUserPrimaryUserGroup stays -1, so the
                        // primary-group test below normally finds nothing to match.
                        if (oDBManager.GetFieldValue("USERS_IN_GROUP", "GROUP_CODE", ref iUserPrimaryUserGroup, ds) != CEnumerator.ReturnCode.Success)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 250), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }

                        // An OPERATION_ID 2 entry on the current primary group needs another entry
                        // that does not have OPERATION_ID 2, has IS_PRIMARY 1 and has a different
                        // code. For example, with primary 5, the entries {5, op 2} and {8, op 0,
                        // IS_PRIMARY 1} pass, while {5, op 2} alone gives message 282.
                        List<UserGroup> lstUserGroupOperationDelete = oUser.userGroup.Where(x => x.OPERATION_ID == 2 && x.GROUP_CODE == iUserPrimaryUserGroup).ToList();
                        if (lstUserGroupOperationDelete != null && lstUserGroupOperationDelete.Count > 0)
                        {

                            List<UserGroup> lstUserGroupIsPrimary = oUser.userGroup.Where(x => !(x.OPERATION_ID == 2) && x.IS_PRIMARY == 1 && x.GROUP_CODE != iUserPrimaryUserGroup).ToList();
                            if (lstUserGroupIsPrimary == null || lstUserGroupIsPrimary.Count() == 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 282), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }

                        // For the stored ADMIN account, an OPERATION_ID 2 entry on group code 1 is
                        // refused with message 282 as well.
                        if (sLoginNameDB.ToUpper().Equals(CEnumerator.AdminUser.ADMIN.ToString()))
                        {
                            if (oUser.userGroup.Where(X => X.OPERATION_ID == 2 && X.GROUP_CODE == 1).Count() > 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 282), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                    }

                    if (oUser.userGroup.Where(x => x.OPERATION_ID == 2 || x.OPERATION_ID == 1).Count() > 0)
                    {
                        List<UserGroup> lstUserGroup = oUser.userGroup.Where(x => x.OPERATION_ID == 2 || x.OPERATION_ID == 1).ToList();
                        for (int i = 0; i < lstUserGroup.Count; i++)
                        {
                            olstrError = new List<string>();
                            olstrError.Add(oUser.userInfo.USER_ID.ToString());
                            olstrError.Add(lstUserGroup[i].GROUP_CODE.ToString());
                            // When query 110 returns no row for an OPERATION_ID 1 or 2 entry, the
                            // group's GROUP_DESC is looked up. A failed or empty lookup gives
                            // message 29. Otherwise the same request must also carry an
                            // OPERATION_ID 0 entry for that code, or message 190 names the group.
                            dsDisable = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 110, olstrError), false);
                            if (dsDisable == null || dsDisable.Tables.Count < 1 || dsDisable.Tables[0].Rows.Count < 1)
                            {
                                sErrorMessage = string.Empty;
                                ds = new DataSet();
                                CSQLManager.MakeParm(ref ds, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, lstUserGroup[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                if (oDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sErrorMessage, ds) != CEnumerator.ReturnCode.Success || sErrorMessage.Length < 1)
                                {
                                    bValid = false;
                                    olstrError = new List<string>();
                                    olstrError.Add("Group Code (" + lstUserGroup[i].GROUP_CODE.ToString() + ")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 29, olstrError), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                }
                                else if (oUser.userGroup.Where(x => x.OPERATION_ID == 0 && x.GROUP_CODE == lstUserGroup[i].GROUP_CODE).Count() < 1)
                                {
                                    bValid = false;
                                    olstrError = new List<string>();
                                    olstrError.Add(sErrorMessage);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 190, olstrError), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                }
                            }

                            // Non-super-user callers may not touch a group that has
                            // USER_GROUP_ACCESS rows unless one of those rows is for the caller. A
                            // group with no access rows is open to them. The first refusal adds
                            // message 207 and ends the loop.
                            if (!bSuperUser)
                            {
                                ds2 = new DataSet();
                                CSQLManager.MakeParm(ref ds2, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, lstUserGroup[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref ds2, "USER_ID", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                if (oDBManager.GetRowCount("USER_GROUP_ACCESS", "GROUP_CODE", ds2) < 1)
                                {
                                    ds2 = new DataSet();
                                    CSQLManager.MakeParm(ref ds2, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, lstUserGroup[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                    if (oDBManager.GetRowCount("USER_GROUP_ACCESS", "GROUP_CODE", ds2) > 0)
                                    {
                                        bValid = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 207), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (oUser.userGroup.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {

                        List<UserGroup> olstrUserGroup = oUser.userGroup.Where(x => x.OPERATION_ID == 0).ToList();
                        for (int i = 0; i < olstrUserGroup.Count; i++)
                        {
                            olstrError = new List<string>();
                            olstrError.Add(oUser.userInfo.USER_ID.ToString());
                            olstrError.Add(olstrUserGroup[i].GROUP_CODE.ToString());
                            // For OPERATION_ID 0 entries, a row from query 110 means the entry is
                            // refused, and message 189 names the group from that row's GROUP_DESC.
                            dsDisable = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 110, olstrError), false);
                            if (dsDisable != null && dsDisable.Tables.Count > 0 && dsDisable.Tables[0].Rows.Count > 0)
                            {
                                bValid = false;
                                olstrError = new List<string>();
                                olstrError.Add(dsDisable.Tables[0].Rows[0]["GROUP_DESC"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 189, olstrError), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }

                        if (iOrigin < 0)
                        {
                            olstrError = new List<string>();
                            olstrError.Add("=");
                            olstrError.Add(oUser.userInfo.USER_ID.Value.ToString());
                            olstrError.Add("=");
                            olstrError.Add("0");
                            olstrError.Add("");
                            olstrError.Add("");
                            olstrError.Add("DESCR");
                            olstrQuery = new List<string>();
                            olstrQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 117, olstrError), "ORIGIN"));
                            ds = oDBManager.GetData(olstrQuery, false);
                            if (ds == null || ds.Tables.Count < 1 || ds.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 237), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                            else
                            {
                                int.TryParse(ds.Tables[0].Rows[0]["ORIGIN"].ToString(), out iOrigin);
                            }
                        }
                    }
                }
                #endregion

                #region[Update Plant Information]
                if (oUser.userPlants != null && oUser.userPlants.Count > 0)
                {
                    for (int i = 0; i < oUser.userPlants.Count; i++)
                    {
                        ds = new DataSet();

                        // Plants with OPERATION_ID 2 skip the PLANT_MASTER lookup because of the
                        // short-circuit. Every other entry must name an existing plant, or message
                        // 292 is added.
                        CSQLManager.MakeParm(ref ds, "PLANT_ID", CEnumerator.DBManager.DataTypes.INT, oUser.userPlants[i].PLANT_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        if (!(oUser.userPlants[i].OPERATION_ID == 2) && oDBManager.GetRowCount("PLANT_MASTER", "PLANT_ID", ds) < 1)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 292), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                    }

                    if (oUser.userPlants.Where(x => x.OPERATION_ID == 2).Count() > 0)
                    {
                        List<UserPlants> olstrUserPlant = oUser.userPlants.Where(x => x.OPERATION_ID == 2).ToList();
                        for (int i = 0; i < olstrUserPlant.Count; i++)
                        {
                            ds = new DataSet();

                            // An OPERATION_ID 2 entry on the user's current default plant needs
                            // another entry that does not have OPERATION_ID 2, has IS_DEFAULT 1
                            // and names a different plant. Otherwise message 283 is added. The
                            // default is found through a USER_PLANTS row with IS_DEFAULT 1 whose
                            // count is exactly 1.
                            CSQLManager.MakeParm(ref ds, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oUser.userInfo.USER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref ds, "PLANT_ID", CEnumerator.DBManager.DataTypes.INT, olstrUserPlant[i].PLANT_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref ds, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EQUAL);
                            if (olstrUserPlant[i].OPERATION_ID == 2 && oDBManager.GetRowCount("USER_PLANTS", "USER_ID", ds) == 1)
                            {
                                if (oUser.userPlants.Where(x => x.OPERATION_ID != 2 && x.IS_DEFAULT == 1 && x.PLANT_ID != olstrUserPlant[i].PLANT_ID).Count() < 1)
                                {
                                    bValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 283), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                }
                            }
                        }
                    }
                }
                #endregion

                #region[Upload Signature Information]

                // A signature URL needs a file name whose extension, compared in upper case, is
                // JPG, JPEG, GIF, BMP or PNG. For example, "sign.Png" passes, while "sign.tiff"
                // and "sign" with no extension get message 438. A missing name gives message 321.
                if (oUser.userInfo.SIGN_FILE_URL != null && oUser.userInfo.SIGN_FILE_URL.Length > 0)
                {
                    if (oUser.userInfo.SIGN_FILE_NAME == null || oUser.userInfo.SIGN_FILE_NAME.Length == 0)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 321), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                    else
                    {
                        sPath = System.IO.Path.GetExtension(oUser.userInfo.SIGN_FILE_NAME).ToUpper();
                        if (!sPath.Equals(".JPG") && !sPath.Equals(".JPEG") && !sPath.Equals(".GIF") && !sPath.Equals(".BMP") && !sPath.Equals(".PNG"))
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 438), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                    }
                }

                // A signature file name sent without a URL is refused with message 326.
                if (oUser.userInfo.SIGN_FILE_URL == null || oUser.userInfo.SIGN_FILE_URL.Length == 0)
                {
                    if (oUser.userInfo.SIGN_FILE_NAME != null && oUser.userInfo.SIGN_FILE_NAME.Length > 0)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 326), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                }
                #endregion

                #region[Upload Image Information]
                // When IMAGE_FILE_ID is set, only that id's existence in FILE_INDEX is checked
                // (message 410). The image URL and name are checked, with the same rules as the
                // signature and messages 322, 439 and 323, only when no file id is given.
                if (oUser.userInfo.IMAGE_FILE_ID != null)
                {
                    ds = new DataSet();

                    CSQLManager.MakeParm(ref ds, "FILE_ID", CEnumerator.DBManager.DataTypes.INT, oUser.userInfo.IMAGE_FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", ds) < 1)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 410), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                }
                else
                {
                    if (oUser.userInfo.IMAGE_FILE_URL != null && oUser.userInfo.IMAGE_FILE_URL.Length > 0)
                    {
                        if (oUser.userInfo.IMAGE_FILE_NAME == null || oUser.userInfo.IMAGE_FILE_NAME.Length == 0)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 322), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                        else
                        {
                            sPath = System.IO.Path.GetExtension(oUser.userInfo.IMAGE_FILE_NAME).ToUpper();
                            if (!sPath.Equals(".JPG") && !sPath.Equals(".JPEG") && !sPath.Equals(".GIF") && !sPath.Equals(".BMP") && !sPath.Equals(".PNG"))
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 439), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                    }

                    if (oUser.userInfo.IMAGE_FILE_URL == null || oUser.userInfo.IMAGE_FILE_URL.Length == 0)
                    {
                        if (oUser.userInfo.IMAGE_FILE_NAME != null && oUser.userInfo.IMAGE_FILE_NAME.Length > 0)
                        {
                            bValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 323), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                    }
                }
                #endregion

                #region[Update User Resource Information - Default Group IS Account Owner]
                if (oUser.userProjectRoles != null && oUser.userProjectRoles.Count > 0)
                {
                    // Only OPERATION_ID 0 role entries are checked, and each check uses the stored
                    // login name. The login must already be a resource of the order (message 191).
                    // The user must belong to the role's group (message 192). The order, group and
                    // login must not already be paired in ORDER_RES_GROUP (message 193).
                    for (int i = 0; i < oUser.userProjectRoles.Count; i++)
                    {
                        if (oUser.userProjectRoles[i].OPERATION_ID == 0)
                        {
                            ds = new DataSet();

                            CSQLManager.MakeParm(ref ds, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, oUser.userProjectRoles[i].ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref ds, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginNameDB, CEnumerator.DBManager.DBOperators.EQUAL);
                            if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", ds) < 1)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 191), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }

                            ds = new DataSet();
                            CSQLManager.MakeParm(ref ds, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oUser.userInfo.USER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref ds, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, oUser.userProjectRoles[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            if (oDBManager.GetRowCount("USERS_IN_GROUP", "USER_ID", ds) < 1)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 192), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }

                            ds = new DataSet();
                            CSQLManager.MakeParm(ref ds, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, oUser.userProjectRoles[i].ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref ds, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes.INT, oUser.userProjectRoles[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref ds, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginNameDB, CEnumerator.DBManager.DBOperators.EQUAL);
                            if (oDBManager.GetRowCount("ORDER_RES_GROUP", "LOGIN_NAME", ds) > 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 193), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                    }
                }
                #endregion

                #region[Update Windows Authentication Information]
                if (oUser.windowsAuthenticationList != null && oUser.windowsAuthenticationList.Count > 0)
                {
                    // Among OPERATION_ID 0 entries, the same domain and account name pair may
                    // appear only once. Duplicates are listed by AD_USER_NAME in message 50.
                    var duplicates = oUser.windowsAuthenticationList.Where(a => a.OPERATION_ID == 0).GroupBy(i => new { AD_DOMAIN_NAME = i.AD_DOMAIN_NAME, AD_USER_NAME = i.AD_USER_NAME }).Where(g => g.Count() > 1).Select(g => g.Key);
                    if (duplicates != null && duplicates.Count() > 0)
                    {
                        bValid = false;
                        olstrError = new List<string>();
                        olstrError.Add("Windows Authentication (" + string.Join(",", duplicates.Select(a => a.AD_USER_NAME).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 50, olstrError), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }

                    for (int i = 0; i < oUser.windowsAuthenticationList.Count; i++)
                    {
                        if (oUser.windowsAuthenticationList[i].OPERATION_ID == 0)
                        {
                            ds = new DataSet();
                            CSQLManager.MakeParm(ref ds, "WINDOWS_USER_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oUser.windowsAuthenticationList[i].AD_USER_NAME, CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref ds, "DOMAIN_MACID", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oUser.windowsAuthenticationList[i].AD_DOMAIN_NAME, CEnumerator.DBManager.DBOperators.EQUAL);
                            // For a new entry, any existing row with the same account name and
                            // domain, whichever user owns it, gives message 201. For an
                            // OPERATION_ID 1 entry, the same test leaves out the entry's own
                            // USER_AUTHENTICATION_ID.
                            if (oDBManager.GetRowCount("USER_AUTHENTICATION_DETAILS", "USER_ID", ds) > 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 201), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                        else if (oUser.windowsAuthenticationList[i].OPERATION_ID == 1)
                        {
                            ds = new DataSet();
                            CSQLManager.MakeParm(ref ds, "WINDOWS_USER_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oUser.windowsAuthenticationList[i].AD_USER_NAME, CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref ds, "DOMAIN_MACID", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oUser.windowsAuthenticationList[i].AD_DOMAIN_NAME, CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref ds, "USER_AUTHENTICATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oUser.windowsAuthenticationList[i].USER_AUTHENTICATION_ID.ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUAL);
                            if (oDBManager.GetRowCount("USER_AUTHENTICATION_DETAILS", "USER_ID", ds) > 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 201), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                    }
                }
                #endregion

                #region[Update Cost Details Information]
                if (oUser.userCostDetails != null && oUser.userCostDetails.Count > 0)
                {
                    // Among OPERATION_ID 0 cost entries, each WITH_EEFECT_FROM value may appear
                    // only once. Duplicates are listed in message 50.
                    var duplicates = oUser.userCostDetails.Where(a => a.OPERATION_ID == 0).GroupBy(i => new { WITH_EEFECT_FROM = i.WITH_EEFECT_FROM }).Where(g => g.Count() > 1).Select(g => g.Key);
                    if (duplicates != null && duplicates.Count() > 0)
                    {
                        bValid = false;
                        olstrError = new List<string>();
                        olstrError.Add("Cost details (" + string.Join(",", duplicates.Select(a => a.WITH_EEFECT_FROM.ToString()).ToArray()) + ")");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 50, olstrError), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }

                    for (int i = 0; i < oUser.userCostDetails.Count; i++)
                    {
                        if (oUser.userCostDetails[i].OPERATION_ID == 0)
                        {
                            ds = new DataSet();
                            CSQLManager.MakeParm(ref ds, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oUser.userInfo.USER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            // The date is converted from its string form and passed as year,
                            // abbreviated month name and day. The en-US culture keeps the month
                            // names English whatever culture the server uses. An existing
                            // USER_COST_DETAILS row for the user and date gives message 466.
                            CSQLManager.MakeParm(ref ds, "WITH_EFFECT_FROM", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, Convert.ToDateTime(oUser.userCostDetails[i].WITH_EEFECT_FROM.ToString()).ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")), CEnumerator.DBManager.DBOperators.EQUAL);
                            if (oDBManager.GetRowCount("USER_COST_DETAILS", "USER_ID", ds) > 0)
                            {
                                bValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 466), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            }
                        }
                    }
                }
                #endregion

                #region[Update If User Name is empty]
                if (oUser.userInfo.USER_NAME != null)
                {
                    // A user name containing ";", or equal to "SYSTEM USER" in any letter case, is
                    // refused with message 289.
                    if (oUser.userInfo.USER_NAME.Trim().Contains(";"))
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 289), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                    else if (oUser.userInfo.USER_NAME.ToUpper().Equals("SYSTEM USER"))
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 289), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    }
                    else if (bValid && oUser.userInfo.USER_NAME.ToUpper() != sUserNameDB.ToUpper())
                    {
                        if (dsConfig.Tables[0].Rows[0]["USER_NAME_DUPLICATION"] == DBNull.Value || Convert.ToInt32(dsConfig.Tables[0].Rows[0]["USER_NAME_DUPLICATION"].ToString()) != 1)
                        {
                            olstrError = new List<string>();
                            // The trimmed name has its quotes doubled, and the extra condition
                            // leaves this user out, so query 322 returns only other accounts with
                            // the same name.
                            olstrError.Add(oUser.userInfo.USER_NAME.Trim().Replace("'", "''"));
                            olstrError.Add(" AND USER_ID != " + oUser.userInfo.USER_ID.Value.ToString());
                            dsDisable = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 322, olstrError), false);
                            // A missing result table stops the method with message 237 and returns
                            // NotSet.
                            if (dsDisable == null || dsDisable.Tables.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 237), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                return nReturnValue;
                            }
                            else if (dsDisable.Tables[0].Rows.Count > 0)
                            {
                                // With USER_NAME_DUPLICATION set to 2, a duplicate adds message
                                // 483 (first match disabled) or 482 but does not clear bValid. It
                                // sets bUser so that the result becomes Closed. Any other value,
                                // including null, adds message 485 or 484 and fails the
                                // validation.
                                if (dsConfig.Tables[0].Rows[0]["USER_NAME_DUPLICATION"] != DBNull.Value && Convert.ToInt32(dsConfig.Tables[0].Rows[0]["USER_NAME_DUPLICATION"].ToString()) == 2)
                                {
                                    if (dsDisable.Tables[0].Rows[0]["USERDISABLED"].ToString().Equals("1"))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 483), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 482), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                    }

                                    bUser = true;
                                }
                                else
                                {
                                    if (dsDisable.Tables[0].Rows[0]["USERDISABLED"].ToString().Equals("1"))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 485), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 484), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                                    }

                                    bValid = false;
                                }
                            }
                        }
                    }
                }
                #endregion

                // Success is set only when no non-fatal check cleared bValid. Messages 237 and 482
                // or 483 are added without clearing it, so they do not block Success.
                if (bValid)
                {
                    nReturnValue = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, from a query, a conversion or a null value, becomes message 1
                // carrying the exception text. It is not rethrown, and the result stays NotSet.
                olstrError = new List<string>();
                olstrError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olstrError), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagonistics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitingMethod);
                oDiagonistics = null;
                oDBManager = null;
                oTool = null;
                olstrError = null;
                olstrMessage = null;
                dsConfig = null;
                ds = null;
                ds1 = null;
                dsUserAcccess = null;
                ds2 = null;
                rgx1 = null;
                dsDisable = null;
            }

            // This runs after the finally block. A valid request that only hit an allowed
            // duplicate user name returns Closed instead of Success. For example, with
            // USER_NAME_DUPLICATION set to 2, one other user with the same name and nothing else
            // wrong, the result is Closed.
            if (bUser && nReturnValue == CEnumerator.ReturnCode.Success)
            {
                nReturnValue = CEnumerator.ReturnCode.Closed;
            }

            return nReturnValue;
        }
    }
}
