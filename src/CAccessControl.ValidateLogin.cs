/*
 * Checks a login attempt against stored settings and user profiles, and reports the result through
 * a return code plus messages added to the shared moBaton message list. It reads the main settings
 * row first. It may then map an email or mobile number to the stored login name and confirm the
 * user exists. It then authenticates the password, and falls back to a temporary password when the
 * main check finds no match. When called from the login screen, it also requires a positive native
 * server id and, for non-guest users, an accepted privacy policy version that matches the current
 * one, signalling otherwise through iActionFlag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Security.Cryptography;
using System.Xml.Resolvers;
using System.Net.Mime;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.ComponentModel.DataAnnotations;
using System.Web.Hosting;
using Wrench_DataContract.Utilities;
using System.Linq.Expressions;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Web;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        #region Public Methods

        /// <summary>
        /// sLoginName and iNativeServerId are overwritten for the caller. The name becomes the
        /// stored LOGIN_NAME when email or mobile login resolves it. The server id is copied from
        /// the settings row as soon as that row is read, so it is set even if later steps fail.
        /// iActionFlag is written only when the privacy policy must be accepted, and then it is set
        /// to 2.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateLogin(ref string sLoginName, string sPassword, ref int iActionFlag, ref int iNativeServerId, bool bFromLogin = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools ooTools = new CTools(ref moBaton);
            CDBManager ooDBManager = null;
            // Every early return hands back this NucleusError value; only reaching the end of the
            // try block switches it to Successful.
            Wrench_Shared.CEnumerator.ReturnCode oReturn = Wrench_Shared.CEnumerator.ReturnCode.NucleusError;
            CUtility ooUtility = new CUtility(ref moBaton);
            DataSet odsUserResult = null;
            DataSet odsResult = null;
            DataSet odsWrenchResult = null;
            List<string> olsDetail = null;
            List<string> olsInputs = null;
            string sBrivaraAppMasterPassword = string.Empty;
            string sBrivaraAppSubPassword = string.Empty;
            string sAbsoluteFilePath = string.Empty;
            int iAllowLoginWithEmail = 0;
            int iAllowLoginWithMobileNo = 0;
            int iUserPrivacyPolicyVersion = -1;
            int iWrenchPrivacyPolicyVersion = -1;
            List<Wrench_DataContract.Utilities.SQL> olsSQLs = null;
            string sGuestUserLoginName = string.Empty;

            int iMessageOldCount = -1;
            int iMessageNewCount = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodStart);

                if (sLoginName.Equals(string.Empty))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.LOGIN_NAME_NOT_FOUND));
                }

                // The name is upper-cased and then trimmed, so " system " becomes "SYSTEM" and is
                // refused before any database work starts.
                if (sLoginName.ToUpper().Trim() == "SYSTEM")
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.SYSTEM_USER_LOGIN_NOT_ALLOWED));
                    return oReturn;
                }

                ooDBManager = new CDBManager(ref moBaton);

                odsWrenchResult = new DataSet();
                // Only the five listed columns are kept from the settings query. The row supplies
                // the login options and also the values needed later by the privacy policy and
                // guest checks.
                odsWrenchResult = ooDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WRENC, (int)CEnumerator.AUTHENTICATION.VALIDATE_WRENCH_MAIN_SETTINGS), "ALLOW_LOGIN_WITH_EMAIL,ALLOW_LOGIN_WITH_MOBILE_NO,NATIVE_SERVER_ID,PRIVACY_POLICY_VERSION,GUEST_USER_LOGIN_NAME"), false);
                if (odsWrenchResult == null || odsWrenchResult.Tables.Count < 1 || odsWrenchResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WRENC, CEnumerator.WRENCH.SELECT_ERROR, olsInputs));
                    return oReturn;
                }

                iAllowLoginWithEmail = Convert.ToInt32(odsWrenchResult.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_EMAIL"]);
                iAllowLoginWithMobileNo = Convert.ToInt32(odsWrenchResult.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_MOBILE_NO"]);
                iNativeServerId = Convert.ToInt32(odsWrenchResult.Tables[0].Rows[0]["NATIVE_SERVER_ID"]);
                iWrenchPrivacyPolicyVersion = Convert.ToInt32(odsWrenchResult.Tables[0].Rows[0]["PRIVACY_POLICY_VERSION"]);
                sGuestUserLoginName = odsWrenchResult.Tables[0].Rows[0]["GUEST_USER_LOGIN_NAME"].ToString();

                // When either flag is 1, the typed name is looked up as an email, a mobile number
                // or either one, depending on the flag pair. The lookup must find exactly one
                // profile, whose LOGIN_NAME then replaces sLoginName. With both flags 0, the typed
                // name is used as it is.
                if (iAllowLoginWithEmail == 1 || iAllowLoginWithMobileNo == 1)
                {
                    olsInputs = new List<string>();
                    olsInputs.Add(sLoginName);

                    olsSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                    if (iAllowLoginWithEmail == 1 && iAllowLoginWithMobileNo == 0)
                        olsSQLs.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WRENC, (int)CEnumerator.AUTHENTICATION.AUTHENTICATE_USER_LOGIN_BY_EMAIL), Parameter = olsInputs });
                    else if (iAllowLoginWithEmail == 0 && iAllowLoginWithMobileNo == 1)
                        olsSQLs.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WRENC, (int)CEnumerator.AUTHENTICATION.AUTHENTICATE_USER_LOGIN_BY_MOBILE_NO), Parameter = olsInputs });
                    else if (iAllowLoginWithEmail == 1 && iAllowLoginWithMobileNo == 1)
                        olsSQLs.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WRENC, (int)CEnumerator.AUTHENTICATION.AUTHENTICATE_USER_LOGIN_BY_EMAIL_AND_MOBILE_NO), Parameter = olsInputs });

                    odsResult = new DataSet();
                    odsResult = ooDBManager.GetData(olsSQLs, false);
                    // No match and more than one match both give the same wrong-name-or-password
                    // message, so the caller cannot tell them apart. For example, two profiles
                    // that share one email are rejected.
                    if (odsResult == null || odsResult.Tables.Count < 1 || odsResult.Tables[0].Rows.Count < 1)
                    {
                        if (iAllowLoginWithEmail == 1 && iAllowLoginWithMobileNo == 0)
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.LOGIN_NAME_OR_PSW_INCORRECT));
                        if (iAllowLoginWithEmail == 0 && iAllowLoginWithMobileNo == 1)
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.LOGIN_NAME_OR_PSW_INCORRECT));
                        if (iAllowLoginWithEmail == 1 && iAllowLoginWithMobileNo == 1)
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.LOGIN_NAME_OR_PSW_INCORRECT));

                        return oReturn;
                    }
                    else if (odsResult.Tables[0].Rows.Count > 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.LOGIN_NAME_OR_PSW_INCORRECT));
                        return oReturn;
                    }

                    sLoginName = odsResult.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                }

                // Any messages that IsValidUser adds on failure are removed again, newest first,
                // so only the generic message below is left. For example, with 2 messages before
                // the call and 4 after, index 3 and then index 2 are removed.
                iMessageOldCount = moBaton.Messages.Count;
                if (!ooUtility.IsValidUser(sLoginName))
                {
                    iMessageNewCount = moBaton.Messages.Count;
                    if (iMessageNewCount > iMessageOldCount)
                    {
                        for (int iIdx = iMessageNewCount - 1; iIdx >= iMessageOldCount; iIdx--)
                        {
                            moBaton.Messages.RemoveAt(iIdx);
                        }
                    }

                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.LOGIN_NAME_OR_PSW_INCORRECT));
                    return oReturn;
                }

                olsInputs = new List<string>();
                olsInputs.Add(sLoginName);

                odsResult = new DataSet();

                olsSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                // Only PASSWORD and TEMP_PASSWORD are kept from the profile query; an empty result
                // stops the login with a profile-not-found message.
                olsSQLs.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WRENC, (int)CEnumerator.AUTHENTICATION.RETRIEVE_USER_PROFILE_DETAIL), "PASSWORD,TEMP_PASSWORD"), Parameter = olsInputs });
                odsResult = ooDBManager.GetData(olsSQLs, false);
                if (odsResult == null || odsResult.Tables.Count <= 0 || odsResult.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WRENC, CEnumerator.WRENCH.LOGIN_NAME_CANNOT_RETRIEVED_FROM_USER_PROFILE));
                    return oReturn;
                }

                // A non-empty TEMP_PASSWORD is kept as the fallback credential that is checked
                // below.
                if (odsResult.Tables[0].Rows[0]["TEMP_PASSWORD"].ToString().Length > 0)
                    sBrivaraAppSubPassword = odsResult.Tables[0].Rows[0]["TEMP_PASSWORD"].ToString();

                olsInputs = new List<string>();
                olsInputs.Add(sLoginName);
                olsInputs.Add(sPassword);

                odsResult = new DataSet();
                // The login name and the password as typed are passed to the authentication query.
                // An empty result or a LOGIN_COUNT of "0" counts as no match.
                odsResult = ooDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GENRC, (int)CEnumerator.GENERIC.AUTHENTICATE_APPLICATION_LOGIN, olsInputs), false);
                if (odsResult == null || odsResult.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.AUTHENTICATION_ERROR));
                    return oReturn;
                }

                // On no match, the supplied password must equal the stored temporary password
                // exactly. With no temporary password on file, the attempt fails at once with the
                // generic message.
                if (odsResult.Tables[0].Rows.Count < 1 || odsResult.Tables[0].Rows[0]["LOGIN_COUNT"].ToString().Equals("0"))
                {
                    if (sBrivaraAppSubPassword == null || sBrivaraAppSubPassword.Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.LOGIN_NAME_OR_PSW_INCORRECT));
                        return oReturn;
                    }

                    if (sBrivaraAppSubPassword != sPassword)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.LOGIN_NAME_OR_PSW_INCORRECT));
                        return oReturn;
                    }
                }

                if (bFromLogin)
                {
                    // The NucleusException thrown here is caught below and reported as an
                    // unsuccessful login that carries its message.
                    if (iNativeServerId <= 0)
                        throw new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Framework, CEnumerator.FRAMEWORK.APP_INVALID_SETTINGS));
                    // This comparison is case-sensitive. The privacy policy checks are skipped
                    // only for the exact guest login name taken from the settings row.
                    if (string.Compare(sLoginName, sGuestUserLoginName) != 0)
                    {
                        //validate if need to show the privacy policy verification button
                        olsInputs = new List<string>();
                        olsInputs.Add(sLoginName);
                        odsResult = new DataSet();
                        olsSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                        olsSQLs.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WRENC, (int)CEnumerator.AUTHENTICATION.RETRIEVE_USER_PROFILE_DETAIL), "PRIVACY_POLICY_VERSION"), Parameter = olsInputs });
                        odsResult = ooDBManager.GetData(olsSQLs, false);
                        if (odsResult == null || odsResult.Tables.Count <= 0 || odsResult.Tables[0].Rows.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WRENC, CEnumerator.WRENCH.LOGIN_NAME_CANNOT_RETRIEVED_FROM_USER_PROFILE));
                            return oReturn;
                        }
                        // An empty PRIVACY_POLICY_VERSION leaves the version at -1, which takes
                        // the first-time branch below.
                        if (odsResult.Tables[0].Rows[0]["PRIVACY_POLICY_VERSION"].ToString().Length > 0)
                            iUserPrivacyPolicyVersion = Convert.ToInt32(odsResult.Tables[0].Rows[0]["PRIVACY_POLICY_VERSION"]);

                        if (iUserPrivacyPolicyVersion <= 0)
                        {
                            iActionFlag = 2;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.FIRST_TIME_VERIFY_PRIVACY_POLICY));
                            return oReturn;
                        }

                        // Any mismatch sets the flag, whether the user's version is older or
                        // newer. For example, a current version of 3 against a user's accepted 2
                        // returns flag 2, the version-changed message and NucleusError.
                        if (iWrenchPrivacyPolicyVersion != iUserPrivacyPolicyVersion)
                        {
                            iActionFlag = 2;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.PRIVACY_POLICY_VERSION_IS_DIFFERENT));
                            return oReturn;
                        }
                    }
                }

                oReturn = Wrench_Shared.CEnumerator.ReturnCode.Successful;
            }
            catch (Exception exc)
            {
                // Any exception, including a database failure or a settings value that does not
                // convert to a number, becomes one message carrying the exception text, and the
                // method returns NucleusError.
                olsDetail = new List<string>();
                olsDetail.Add(exc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENRC, CEnumerator.GENERIC.UNSUCCESS_VALID_LOGIN, olsDetail));
            }
            finally
            {
                // Records the method end for diagnostics on every path, including the early
                // returns inside the try block.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                ooDBManager = null;
                olsDetail = null;
                olsInputs = null;
                ooUtility = null;
                odsUserResult = null;
                odsResult = null;
                olsSQLs = null;
            }
            return oReturn;
        }

        #endregion
    }
}
