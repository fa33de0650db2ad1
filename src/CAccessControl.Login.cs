/*
 * Signs a user in to a server and hands back a session token and login id. Login holds a mutex for
 * the whole call, settles the UI language, then tries to reuse an existing token or login before
 * checking the server, the password (with a temporary-password fallback), password expiry, the
 * authentication mode and password strength, each of which can set iActionFlag. A new sign-in then
 * takes a licence seat through AllotLicense, is logged, and gets a token from GenerateToken. On
 * success the finally block applies or saves the user's language, and then releases the mutex.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        /// <summary>
        /// This function is used to validate the login information and return a session id.
        /// </summary>
        /// <param name="sLoginName">Requested by this user</param>
        /// <param name="sPassword">Password</param>
        /// <param name="iActionFlag">
        ///                 Return Value if login validation is successful
        ///                 Else Return value is -1
        /// </param>
        ///  <param name="rsLoginId">Login id of the user.</param>
        /// <param name="rsToken">Token key to be passed for Session Initiatation.</param>
        /// <param name="iServerID">Server id.</param>
        /// <param name="sWorkStationId">Workstationid.</param>
        /// <param name="sWorkStationName">Workstationname.</param>
        /// <returns>Return code of the login.</returns>

        public Wrench_Shared.CEnumerator.ReturnCode Login(int iServerID, string sLoginName, string sPassword, string sWorkStationId, string sWorkStationName, ref string rsToken, ref string rsLoginId, ref int iActionFlag, string sTimeZoneId = "", string sLanguage = "", bool bOTPValidationRequired = true, System.Data.DataSet oDsAdditionalParameters = null)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

            Wrench_Utilities.CDBManager oDBManager = null;

            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            CUtility oUtility = new CUtility(ref moBaton);

            // variable to store user id and password
            System.Data.DataSet oLoginDs = null;

            System.Data.DataSet oTempDs = null;

            // variable to store user details.
            System.Data.DataSet oProfileDs = null;

            List<string> lsErrInfo = null;

            List<string> lsParm = null;

            // variable to store user id.
            int iUserId = -1;

            int iValidateFlag = -1;

            int iServerType = -1;

            string sTmpPWD = string.Empty;

            string sPwd = string.Empty;

            // Starts at 1 and is read from SYS_CONFIG.DENY_MASKED_IP_LOGIN before the workstation
            // check.
            int iDenyMaskedIpLogin = 1;

            List<Wrench_DataContract.Utilities.SQL> oSQL = null;

            string sUserLanguage = string.Empty;

            string sTemp = string.Empty;

            Wrench_DataContract.Master.User oUser = null;

            Wrench_DataContract.Master.UserInfo oUserInfo = null;

            System.Data.DataSet oUserDs = null;

            int iProfileUserId = -1;

            System.Globalization.CultureInfo sCulture = null;

            // Holds the authentication details read in the OTP block; it is reassigned when the
            // mode has to be looked up at configuration or origin level.
            System.Data.DataSet oRecoveryDS = new System.Data.DataSet();

            int iAuthMode = 0;

            int iOriginId = 0;

            int iFetchIsStrongPwd = -1;

            int iIsStrongPwd = -1;

            int iSkipPassword = 0;

            System.Data.DataSet oOneTimePasswordDs = null;

            Wrench_FileManager.CFileManager oFileManagerTask = null;

            int iPwdExpiryDays = -1;

            Wrench_Shared.CBaton oTempBaton;

            try
            {
                // Enum.IsDefined on a string is case-sensitive, so the lowered, underscored form
                // must match a Language member name exactly, e.g. "fr-FR" is tested as "fr_fr". A
                // null or unmatched value falls back to en-US, so sLanguage is never empty after
                // this line.
                if (sLanguage == null || !Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Language), sLanguage.ToLower().Replace("-", "_")))
                    sLanguage = "en-US";

                moBaton.msLanguage = sLanguage;

                sCulture = new System.Globalization.CultureInfo(moBaton.msLanguage);

                System.Threading.Thread.CurrentThread.CurrentUICulture = sCulture;

                // Sign-ins sharing oLock run one at a time from here. Every later path, including
                // early returns and exceptions, reaches ReleaseMutex in the finally block.
                oLock.WaitOne();

                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                //validate empty loginname
                if (sLoginName.Equals(string.Empty))
                {
                    // The message is recorded but the method does not return here; ValidateLogin's
                    // result decides whether the sign-in stops. A null sLoginName makes Equals
                    // throw, which ends in the catch block.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.CommonErrors.InvalidLoginID));
                }

                //validate server id
                if (iServerID <= 0)
                {
                    // A server id of zero or less gets the same invalid-login-id message; the id
                    // is checked again against SERVER_MST further down.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.CommonErrors.InvalidLoginID));
                }

                // sLoginName is passed by ref, so every later query, the licence seat and the
                // token use the name as it comes back from ValidateLogin.
                if (ValidateLogin(ref sLoginName, sPassword, ref iActionFlag, ref iValidateFlag, true) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    return oReturnCode;

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                //get the data for login name matched records from user table
                lsParm = new List<string>();

                lsParm.Add(sLoginName);

                oSQL = new List<Wrench_DataContract.Utilities.SQL>();

                oSQL.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER_USER, CMsgManager.MessageTypes.AccessControl.GetProfileIdByUserName),
                    Parameter = lsParm
                });

                // This profile row is needed twice: without it the sign-in fails here, and on
                // success the finally block reads LANGUAGE and USER_ID from it.
                oUserDs = oDBManager.GetData(oSQL);

                if (oUserDs == null || oUserDs.Tables.Count <= 0 || oUserDs.Tables[0].Rows.Count <= 0)
                    return oReturnCode;

                oSQL = new List<Wrench_DataContract.Utilities.SQL>();

                oOneTimePasswordDs = new DataSet();

                oOneTimePasswordDs = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.AccessControl.GetOTPAuthdonUserRetry));

                // Temp files are cleared only when the OTP retry query returns a table with no
                // rows; a null result or a missing table skips the clean-up.
                if (oOneTimePasswordDs != null && oOneTimePasswordDs.Tables.Count > 0 && oOneTimePasswordDs.Tables[0].Rows.Count == 0)
                {
                    // The background task works with the baton returned by CopyBaton rather than
                    // with moBaton.
                    oTempBaton = oUtility.CopyBaton(moBaton);
                    oFileManagerTask = new Wrench_FileManager.CFileManager(ref oTempBaton);
                    // The task is not awaited, so the sign-in does not wait for the clean-up, and
                    // an exception inside it never reaches this method's catch block.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        oFileManagerTask.ClearFiles(oFileManagerTask.GetTempFilePath(), System.DateTime.Now, true);
                    });
                }

                // A return of -1 means the setting could not be read, and the sign-in fails before
                // any workstation check.
                if ((int)oDBManager.GetFieldValue<int>("SYS_CONFIG", "DENY_MASKED_IP_LOGIN", ref iDenyMaskedIpLogin, null) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTER_COMMON, CMsgManager.MessageTypes.AccessControl.FAILED_TO_RETRIEVE_SYSTEM_SETTINGS));
                    return oReturnCode;
                }

                if (iDenyMaskedIpLogin == 1)
                {
                    // With masked-IP sign-ins denied, an empty workstation id refuses the sign-in.
                    if (sWorkStationId.Equals(string.Empty))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, 60));
                        return oReturnCode;
                    }
                }
                else if (sWorkStationId.Equals(string.Empty))
                {
                    // Where masked IPs are allowed, an empty workstation id is replaced so the
                    // seat, log entry and token still carry a value.
                    sWorkStationId = "Unknown Client TCP/IP";
                }

                // Reusing a token or an existing login returns success before the server,
                // password, expiry, authentication-mode and strength checks below, and before a
                // licence seat is taken.
                if (ReuseExistingToken(rsToken, sLoginName, sPassword, ref rsLoginId) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;

                    return oReturnCode;
                }

                // On this path iUserId comes back from ReuseExistingLogin and becomes rsLoginId,
                // and rsToken is filled by that call.
                if (ReuseExistingLogin(sLoginName, sPassword, sWorkStationId, iServerID, sTimeZoneId, ref iUserId, ref rsToken) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    rsLoginId = iUserId.ToString();

                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;

                    return oReturnCode;
                }

                // Cleared so the filter holds only the SERVER_ID condition built next; the same is
                // done before the second filter.
                oTempDs = null;

                Wrench_SQLBank.CSQLManager.MakeParm(ref oTempDs, "SERVER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, iServerID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                // The server must have a readable SERVER_TYPE greater than zero; otherwise the
                // sign-in fails with the server-details message.
                if ((int)oDBManager.GetFieldValue<int>("SERVER_MST", "SERVER_TYPE", ref iServerType, oTempDs) == -1 || iServerType <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTER_COMMON, CMsgManager.MessageTypes.AccessControl.FAILED_TO_GET_SERVER_DETAILS));
                    return oReturnCode;
                }

                oTempDs = null;

                Wrench_SQLBank.CSQLManager.MakeParm(ref oTempDs, "SERVER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, iServerID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oTempDs, "DISABLED", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                // The second filter requires SERVER_ID to match and DISABLED to be 0, so a
                // disabled server counts zero rows and is refused.
                if (oDBManager.GetRowCount("SERVER_MST", "SERVER_ID", oTempDs) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.AccessControl.INVALID_SERVER_ID));
                    return oReturnCode;
                }

                //get the user id for login name
                lsParm = new List<string>();

                lsParm.Add(sLoginName);

                oProfileDs = new System.Data.DataSet();

                oSQL = new List<Wrench_DataContract.Utilities.SQL>();

                oSQL.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER_USER, CMsgManager.MessageTypes.AccessControl.GetProfTmppwdPwdIP), "PASSWORD,TEMP_PASSWORD,USER_ID,IS_STRONG_PWD,PWD_LAST_EDITED_ON"),
                    Parameter = lsParm
                });

                // Only PASSWORD, TEMP_PASSWORD, USER_ID, IS_STRONG_PWD and PWD_LAST_EDITED_ON are
                // kept from the query; all later password decisions read this first row.
                oProfileDs = oDBManager.GetData(oSQL);

                if (oProfileDs == null || oProfileDs.Tables.Count <= 0 || oProfileDs.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTER_USER, CMsgManager.MessageTypes.UserMaster.FAILED_TO_RETRIEVE_USER_DETAILS));
                    return oReturnCode;
                }

                // Empty columns leave sTmpPWD, iProfileUserId and iIsStrongPwd at their defaults
                // (empty, -1, -1).
                if (oProfileDs.Tables[0].Rows[0]["TEMP_PASSWORD"].ToString().Length > 0)
                    sTmpPWD = oProfileDs.Tables[0].Rows[0]["TEMP_PASSWORD"].ToString();

                if (oProfileDs.Tables[0].Rows[0]["USER_ID"].ToString().Length > 0)
                    int.TryParse(oProfileDs.Tables[0].Rows[0]["USER_ID"].ToString(), out iProfileUserId);

                if (oProfileDs.Tables[0].Rows[0]["IS_STRONG_PWD"].ToString().Length > 0)
                    int.TryParse(oProfileDs.Tables[0].Rows[0]["IS_STRONG_PWD"].ToString(), out iIsStrongPwd);

                // Whatever value iActionFlag held on entry or after ValidateLogin is reset here,
                // so the flag reflects only the checks below.
                iActionFlag = 0;

                oTempDs = new System.Data.DataSet();

                oLoginDs = new System.Data.DataSet();

                lsParm = new List<string>();

                lsParm.Add(sLoginName);
                lsParm.Add(sPassword);

                oSQL = new List<Wrench_DataContract.Utilities.SQL>();

                oSQL.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.AccessControl.ValidateUserNamePassword),
                    Parameter = lsParm
                });

                // A returned LOGIN_COUNT of "0", or no row at all, means the name and password did
                // not match.
                oLoginDs = oDBManager.GetData(oSQL);

                if (oLoginDs == null || oLoginDs.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.AccessControl.FAILED_TO_AUTHENTICATE_USER));
                    return oReturnCode;
                }

                else if (oLoginDs.Tables[0].Rows.Count < 1 || oLoginDs.Tables[0].Rows[0]["LOGIN_COUNT"].ToString().Equals("0"))/*invalid password*/
                {
                    // On a failed match, the sign-in can still go ahead only through the temporary
                    // password: with none stored, or one that differs from sPassword, it is
                    // refused as an invalid password.
                    if (sTmpPWD == null || sTmpPWD.Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.AccessControl.INVALID_PASSWORD));
                        return oReturnCode;
                    }
                    else
                    {
                        if (sTmpPWD != sPassword)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.AccessControl.INVALID_PASSWORD));
                            return oReturnCode;
                        }
                        // Signing in with the temporary password sets the flag to 1.
                        iActionFlag = 1;
                    }
                }
                else
                {
                    if (oProfileDs.Tables[0].Rows[0]["PASSWORD"].ToString().Length > 0)
                        sPwd = oProfileDs.Tables[0].Rows[0]["PASSWORD"].ToString();

                    // Example: stored password "x" with an empty temporary password skips nothing
                    // but compares unequal, so the flag stays 0; both columns holding the same
                    // non-empty value sets it to 1. Both empty fails the outer test and leaves the
                    // flag at 0.
                    if ((sPwd != null && sPwd.Length > 0) || (sTmpPWD != null && sTmpPWD.Length > 0))/*if this is not the first time*/
                    {
                        if (sTmpPWD == sPwd)
                        {
                            iActionFlag = 1;
                        }
                    }
                }

                /*code is for checking expiry days*/

                oDBManager.GetFieldValue<int>("SYS_CONFIG", "PWD_EXPIRY_DAYS", ref iPwdExpiryDays, null);

                // Only checked while the flag is still 0. Example: with PWD_EXPIRY_DAYS 90 and the
                // password last edited 100 days before GetDate, the date is past the edit date
                // plus 90 days, so the flag becomes 1. Zero or less, an unreadable setting, or an
                // empty edit date skips the check.
                if (iPwdExpiryDays > 0 && iActionFlag == 0 && oProfileDs.Tables[0].Rows[0]["PWD_LAST_EDITED_ON"].ToString().Length > 0)
                {
                    if (System.Convert.ToDateTime(oTools.GetDate()) > System.Convert.ToDateTime(oProfileDs.Tables[0].Rows[0]["PWD_LAST_EDITED_ON"].ToString()).AddDays(iPwdExpiryDays))
                    {
                        iActionFlag = 1;
                    }
                }

                // Authentication-mode checks run only when the caller requires OTP validation and
                // the upper-cased name is not ADMIN.
                if (bOTPValidationRequired && sLoginName.ToUpper() != "ADMIN")
                {
                    lsParm = new List<string>();

                    lsParm.Add(sLoginName);

                    oSQL = new List<Wrench_DataContract.Utilities.SQL>();

                    oSQL.Add(new Wrench_DataContract.Utilities.SQL()
                    {
                        Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.CommonErrors.GetAuthDetailsOnLoginName),
                        Parameter = lsParm
                    });

                    oRecoveryDS = oDBManager.GetData(oSQL);

                    if (oRecoveryDS != null && oRecoveryDS.Tables.Count > 0 && oRecoveryDS.Tables[0].Rows.Count > 0)
                    {
                        // Non-numeric or empty columns parse to 0, which sends the lookup down the
                        // configuration branch below.
                        int.TryParse(oRecoveryDS.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString(), out iAuthMode);
                        int.TryParse(oRecoveryDS.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);

                        if (iAuthMode == 2)
                        {
                            iActionFlag = 3;
                            // Returns Success directly while oReturnCode stays Failure, so no seat
                            // is taken, no token or rsLoginId is set, and the finally block skips
                            // the language update.
                            return Wrench_Shared.CEnumerator.ReturnCode.Success;
                        }
                        else if (iAuthMode == 0)
                        {
                            // A user mode of 0 defers to a wider setting: the origin decides
                            // whether the global or the origin-specific configuration supplies the
                            // mode.
                            oTempDs = new DataSet();

                            Wrench_SQLBank.CSQLManager.MakeParm(ref oTempDs, "ORIGIN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, iOriginId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oTempDs, "ORIGIN", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, ((int)Wrench_Shared.CEnumerator.TermConfiguration.OriginSetting.Application).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                            // An ORIGIN row with this id whose ORIGIN equals the Application
                            // setting selects the global configuration; any other origin reads its
                            // own configuration by id.
                            if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", oTempDs) > 0)
                            {
                                oRecoveryDS = new System.Data.DataSet();

                                oSQL = new List<Wrench_DataContract.Utilities.SQL>();

                                oSQL.Add(new Wrench_DataContract.Utilities.SQL()
                                {
                                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER_USER, CMsgManager.MessageTypes.AccessControl.GetAuthDetailsFromConfiguration)
                                });

                                oRecoveryDS = oDBManager.GetData(oSQL);
                            }
                            else
                            {
                                oRecoveryDS = new System.Data.DataSet();

                                lsParm = new List<string>();

                                lsParm.Add(iOriginId.ToString());

                                oSQL = new List<Wrench_DataContract.Utilities.SQL>();

                                oSQL.Add(new Wrench_DataContract.Utilities.SQL()
                                {
                                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER_USER, CMsgManager.MessageTypes.AccessControl.GetAuthDetailsFromOriginConfig, lsParm)
                                });

                                oRecoveryDS = oDBManager.GetData(oSQL);
                            }

                            if (oRecoveryDS != null && oRecoveryDS.Tables.Count > 0 && oRecoveryDS.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oRecoveryDS.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString(), out iAuthMode);

                                // Only a resolved mode of 2 ends the sign-in early; any other mode
                                // continues to the strength check.
                                if (iAuthMode == 2)
                                {
                                    iActionFlag = 3;
                                    return Wrench_Shared.CEnumerator.ReturnCode.Success;
                                }
                            }
                        }
                    }
                }

                // The strength check runs only when no earlier step has set the flag.
                if (iActionFlag == 0)
                {
                    // A caller passing a non-empty dataset is expected to include an INPUT_MAIN
                    // table; a row whose skip column is not DBNull can turn the check off with a
                    // non-zero value.
                    if (oDsAdditionalParameters != null && oDsAdditionalParameters.Tables.Count > 0 && oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows.Count > 0 && oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows[0]["SKIP_STRONG_PWD_VALIDATION"] != System.DBNull.Value)
                    {
                        int.TryParse(oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows[0]["SKIP_STRONG_PWD_VALIDATION"].ToString(), out iSkipPassword);
                    }

                    oDBManager.GetFieldValue<int>("SYS_CONFIG", "IS_STRONG_PWD", ref iFetchIsStrongPwd, null);

                    /*code is for checking strong pwd*/
                    if (iFetchIsStrongPwd == 1 && iIsStrongPwd != 1 && iSkipPassword == 0)
                    {
                        // The check applies only when the system requires strong passwords, the
                        // user is not yet marked strong and the caller did not skip it.
                        if (!IsStrongPassword(iProfileUserId, sPassword, true))
                        {
                            // A weak password sets the flag to 4 but does not stop the sign-in.
                            iActionFlag = 4;
                        }
                        else
                        {
                            sTemp = string.Empty;

                            oTempDs = new DataSet();

                            // A password that passes marks the user IS_STRONG_PWD = 1 so later
                            // sign-ins skip this check; if that update fails, the sign-in fails.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oTempDs, "IS_STRONG_PWD", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

                            sTemp = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oTempDs);

                            lsParm = new List<string>();

                            lsParm.Add(sTemp);
                            lsParm.Add(sLoginName);

                            if (oDBManager.ExecuteSQL(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER_USER, CMsgManager.MessageTypes.AccessControl.EnableIsStrongPwdFlag, lsParm)) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                return oReturnCode;
                            }
                        }
                    }
                }

                // The seat, log entry, token and the name stored with a later language update all
                // use the upper-cased name.
                sLoginName = sLoginName.ToUpper();
                // iUserId receives the login id of the new session from AllotLicense, not the
                // profile's USER_ID; that id is what the log entry, token and rsLoginId carry.
                if (AllotLicense(iServerID, sLoginName, sWorkStationId, sWorkStationName, ref iUserId, oDsAdditionalParameters, ref iActionFlag) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    return oReturnCode;

                ManageUserLogDetails(iUserId, Wrench_Shared.CEnumerator.AccessControl.Operations.LogIn, sLoginName, sWorkStationName, sWorkStationId, iServerID, Wrench_Shared.CEnumerator.AccessControl.LoginStatus.UserLoginActive, Wrench_Shared.CEnumerator.AccessControl.LogOutType.UserActionLogOut, oDsAdditionalParameters);

                // An empty token refuses the sign-in with the token message even though the seat
                // and log entry were already written.
                rsToken = GenerateToken(iServerID.ToString(), iUserId.ToString(), sLoginName, sWorkStationId, sTimeZoneId);

                if (rsToken.Equals(string.Empty))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.AccessControl.FAILED_TO_GENERATE_TOKEN));
                    return oReturnCode;
                }

                rsLoginId = iUserId.ToString();

                oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception ex)
            {
                lsErrInfo = new List<string>();

                lsErrInfo.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_ACCESSCTRL, CMsgManager.MessageTypes.BizLogicException, lsErrInfo));
            }
            finally
            {
                try
                {
                    // Runs only when oReturnCode is Success, which happens through token reuse,
                    // login reuse or the full sign-in, not through the early return for
                    // authentication mode 2.
                    if (oReturnCode == Wrench_Shared.CEnumerator.ReturnCode.Success && oUserDs != null && oUserDs.Tables.Count > 0 && oUserDs.Tables[0].Rows.Count > 0)
                    {
                        // A NULL column comes back as DBNull rather than null, and DBNull converts
                        // to an empty string, so the length test below is what skips it.
                        if (oUserDs.Tables[0].Rows[0]["LANGUAGE"] != null)
                            sUserLanguage = oUserDs.Tables[0].Rows[0]["LANGUAGE"].ToString();

                        int.TryParse(oUserDs.Tables[0].Rows[0]["USER_ID"].ToString(), out iProfileUserId);

                        if (sUserLanguage.Length > 0)
                        {
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Language), sUserLanguage.ToLower().Replace("-", "_")))
                                sUserLanguage = "en-US";
                            moBaton.msLanguage = sUserLanguage;
                            sCulture = new System.Globalization.CultureInfo(moBaton.msLanguage);

                            System.Threading.Thread.CurrentThread.CurrentUICulture = sCulture;
                        }

                        // A user with no stored language gets the request's language saved, with
                        // SKIP_SECURITY set on the update; sLanguage is never empty by this point.
                        if ((sUserLanguage != null && sUserLanguage.Length == 0) && sLanguage.Length > 0)
                        {
                            oUser = new Wrench_DataContract.Master.User();

                            CMaster osb = new CMaster(ref moBaton);

                            moBaton.msLoginName = sLoginName;

                            oUserInfo = new Wrench_DataContract.Master.UserInfo()
                            {
                                LANGUAGE = sLanguage,
                                USER_ID = iProfileUserId,
                                SKIP_SECURITY = 1
                            };

                            oUser.PROCESS_ID = 1;

                            oUser.userInfo = oUserInfo;

                            // Any exception from the update, or from reading the row, is swallowed
                            // by the empty catch below, so it neither changes the result nor keeps
                            // the mutex from being released.
                            osb.UpdateUser(oUser);
                        }
                    }
                }
                catch
                {
                }

                // Released after the language step, so the next sign-in waits until this user's
                // language has been applied and saved.
                oLock.ReleaseMutex();

                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oDBManager = null;
                oTempDs = null;
                lsErrInfo = null;
                lsParm = null;
                oTools = null;
                oUtility = null;
                oProfileDs = null;
                oLoginDs = null;
                oSQL = null;
                oUserInfo = null;
                oUser = null;
                oUserDs = null;
                sCulture = null;
            }

            return oReturnCode;
        }
    }
}
