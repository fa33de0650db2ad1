/*
 * Issues, reads and checks encrypted login tokens and ends sessions by releasing the license a
 * login holds. A token is built from fixed-width, space-padded fields (server 16, login 16, name
 * 32, workstation 64, then an optional time zone), encrypted with a date-derived key, prefixed
 * with that key and encrypted again; GetTokenValues reverses these steps and every other method
 * reads tokens through it. ManageLogin chains token validation, user and license checks, idle
 * detection and session setup, then copies the token's values into the shared CBaton. All results,
 * messages and session state pass through that one baton, which each method reads and updates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using static Wrench_Shared.CEnumerator;
using System.Threading;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CAccessControl  // To handle all the works related to Access Control
    {
        #region Public Methods

        /// <summary>
        /// Keeps a reference to the caller's baton, so messages and session fields set by any
        /// method here land in the caller's context.
        /// </summary>
        public CAccessControl(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Re-issues an existing token for another server: name, workstation and time zone are read
        /// from sToken, while its server and login ids are replaced by iTargetServerId and "-1".
        /// Failures are reported as baton messages with ReturnCode.Failure, not as exceptions.
        /// </summary>
        public ReturnCode GenerateToken(string sToken, int iTargetServerId, ref string sNewToken)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oRetVal = ReturnCode.Failure;

            List<string> sbPropertyValues = null;

            string sServerID = string.Empty;
            string sWorkStationId = string.Empty;
            string sLoginId = string.Empty;
            string sLoginName = string.Empty;
            string sTimeZone = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                // A zero or negative target server is rejected before any decryption.
                if (iTargetServerId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.TokenMissing, null, (int)MessageTypes.Error));
                    return oRetVal;
                }

                // decrypt the token and get its values
                GetTokenValues(sToken, ref sServerID, ref sWorkStationId, ref sLoginId, ref sLoginName, ref sTimeZone);

                // Any blank core field means the token could not be decoded into the fixed layout;
                // the time zone may be blank.
                if (sServerID.Length == 0 || sLoginId.Length == 0 || sWorkStationId.Length == 0 || sLoginName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.FailedToReadToken, null, (int)MessageTypes.Error));
                    return oRetVal;
                }

                // "-1" fills the login id slot so the generator's non-empty check passes;
                // ValidateToken later parses it to -1, which is not the rejected 0, and
                // ManageLogin skips login-detail checks for ids that are not positive.
                sNewToken = GenerateToken(iTargetServerId.ToString(), "-1", sLoginName, sWorkStationId, sTimeZone);

                // An empty result is checked here although the overload throws in that case;
                // either way the caller gets Failure with a message.
                if (sNewToken.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.TokenGenerationFailure, null, (int)MessageTypes.Error));
                    return oRetVal;
                }
                oRetVal = ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // Exceptions from GetTokenValues or the generator (bad token, missing parameter)
                // end up here as an uncategorized error carrying the exception text.
                sbPropertyValues = new List<string>();
                sbPropertyValues.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.UnCategorizedError, sbPropertyValues, (int)MessageTypes.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiag = null;
            }
            return oRetVal;
        }

        /// <summary>
        /// Generates token 
        /// </summary>
        /// <param name="sServerID">Server ID</param>
        /// <param name="sLoginID">Login ID. Send 0, in case it is unavailable at this moment (Login not yet Successfull)</param>
        /// <param name="sLoginName">Login Name</param>
        /// <param name="sWorkStationID">Workstation ID</param>
        /// <param name="sTimeZoneId">TimeZone</param>
        /// <returns>Generated Token</returns>

        public string GenerateToken(string sServerID, string sLoginId, string sLoginName, string sWorkStationId, string sTimeZoneId = "")
        {
            // Builds a token string that GetTokenValues can split back into its fields. Missing
            // parameters or an empty result throw NucleusException; there is no catch here, so
            // callers must handle it.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CCryptography oCryptography;

            string sToken = string.Empty;
            string sEncKey = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                // The time zone is the only optional part; the other four must be non-empty, so
                // "0" or "-1" is passed when no login id exists yet.
                if (sServerID.Length == 0 || sLoginId.Length == 0 || sLoginName.Length == 0 || sWorkStationId.Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.ParameterMissing, null, (int)MessageTypes.Error));
                }

                oCryptography = new CCryptography(ref moBaton);
                // PadLeft adds leading spaces up to the width but never truncates, so each value
                // must fit its width (16, 16, 32, 64) for GetTokenValues to find the fields at
                // offsets 0, 16, 32 and 64; e.g. server "7" becomes fifteen spaces then "7".
                sServerID = sServerID.PadLeft(16);
                sLoginId = sLoginId.PadLeft(16);
                sLoginName = sLoginName.PadLeft(32);
                sWorkStationId = sWorkStationId.PadLeft(64);
                // The padded fields total 128 characters; the time zone, when given, follows at
                // offset 128 without padding, which is how GetTokenValues tells whether one is
                // present.
                sToken = sServerID + sLoginId + sLoginName + sWorkStationId + sTimeZoneId;

                // The key is the date string returned at second accuracy in the named custom
                // format; GetTokenValues takes exactly the first 19 characters as the key, so this
                // format must produce 19 characters.
                sEncKey = new CTools(ref moBaton).GetDate(TimeAccuracy.SECOND, false, CEnumerator.Utilities.CustomDateFormat.DATE_WITH_TIME_FF5678);
                sToken = oCryptography.EncryptString(sToken, sEncKey);
                // The key travels in clear text at the front of the inner ciphertext, and the
                // outer EncryptString call (without an explicit key) then hides both.
                sToken = sEncKey + sToken;
                sToken = oCryptography.EncryptString(sToken);

                if (sToken.Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.TokenGenerationFailure, null, (int)MessageTypes.Error));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oCryptography = null;
                oDiag = null;
            }
            return sToken;
        }

        /// <summary>
        /// Decrypt the token and provides server id, login id, login name, workstation,
        /// time zone from the decrypted token.
        /// </summary>
        /// <param name="sToken">LoginToken</param>
        /// <param name="rsServerID">Server ID</param>
        /// <param name="rsLoginID">Login ID</param>
        /// <param name="rsLoginName">Login Name</param>
        /// <param name="rsWorkStationID">Workstation ID</param>
        /// <param name="rsTimeZoneId">TimeZone</param>
        public void GetTokenValues(string sToken, ref string rsServerID, ref string rsWorkStationId, ref string rsLoginId, ref string rsLoginName, ref string rsTimeZoneId)
        {
            // Undoes GenerateToken: outer decryption, split off the 19-character key, inner
            // decryption with that key, then fixed-offset reads of each field with padding
            // trimmed. Nothing is caught here, so errors from decryption or Substring propagate to
            // the caller.
            string sEncKey = string.Empty;
            string sDecryptedValue = string.Empty;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                // A blank or whitespace token throws NucleusException; a null token fails earlier
                // at Trim with a NullReferenceException.
                if (sToken.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.FailedToReadToken, null, (int)MessageTypes.Error));
                }

                CCryptography oCryptography = new CCryptography(ref moBaton);

                sDecryptedValue = oCryptography.DecryptString(sToken);

                // The outer plaintext must be at least 19 characters or Substring throws; those 19
                // characters are the key GenerateToken prefixed.
                sEncKey = sDecryptedValue.Substring(0, 19);  // Get the Encryption key which is 19 chars long
                sDecryptedValue = sDecryptedValue.Remove(0, 19);

                sDecryptedValue = oCryptography.DecryptString(sDecryptedValue, sEncKey);  // Decrypt the Token values

                // Trim removes the left padding added by PadLeft, so "               7" yields
                // "7".
                rsServerID = sDecryptedValue.Substring(0, 16).Trim();
                rsLoginId = sDecryptedValue.Substring(16, 16).Trim();
                rsLoginName = sDecryptedValue.Substring(32, 32).Trim();

                // Exactly 128 characters means the token was built without a time zone; more than
                // 128 means the remainder from offset 128 is the time zone id. rsTimeZoneId is
                // only assigned in the longer case and otherwise keeps the caller's value.
                if (sDecryptedValue.Length > 128)
                {
                    rsWorkStationId = sDecryptedValue.Substring(64, 64).Trim();
                    rsTimeZoneId = sDecryptedValue.Substring(128).Trim();
                }
                else
                {
                    // With no time zone the workstation is everything after offset 64, i.e. 64
                    // characters in a well-formed token.
                    rsWorkStationId = sDecryptedValue.Substring(64).Trim();
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiag = null;
                sDecryptedValue = null;
            }
        }

        /// <summary>
        /// Remove the used license from the session table and update the login out time in login details table
        /// </summary>
        /// <param name="iLoginID">LoginId</param>
        /// <param name="eLogOutType">LogOut Type</param>
        /// <returns>Returns ReturnCode</returns>
        public ReturnCode ReleaseUsedLicense(int iLoginID, CEnumerator.AccessControl.LogOutType eLogOutType)
        {
            // Runs the logout update and the license release as two separate SQL statements, then
            // records the logout in the user log. Every message added during the call is removed
            // in the finally block, so callers learn the outcome only from the return code.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBMnger = null;
            ReturnCode oRetVal = ReturnCode.Failure;

            List<string> sbPropertyValues = null;
            List<string> sParameterList = null;
            List<string> sQryCollection = null;

            int iMessageCountBeforeDBCall = 0;
            int iMessageCountAfterDBCall = 0;
            bool isSuccess = true;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                // The message count is taken first so the finally block can strip whatever this
                // call adds, errors included.
                iMessageCountBeforeDBCall = moBaton.Messages.Count;
                sParameterList = new List<string>();
                // Both statements take the same single parameter, the login id as text.
                sParameterList.Add(iLoginID.ToString());
                sQryCollection = new List<string>();
                sQryCollection.Add(CSQLManager.GetSQL(Modules.BizLogic, (int)CEnumerator.BizLogic.GetUpdateLoginDetailLogoutQry, sParameterList));
                sQryCollection.Add(CSQLManager.GetSQL(Modules.BizLogic, (int)CEnumerator.BizLogic.ReleaseUsedLicenceQry, sParameterList));
                if (sQryCollection.Count() > 0)
                {
                    oDBMnger = new CDBManager(ref moBaton);
                    // Statements run in order and stop at the first failure; if the release
                    // statement fails after the logout update ran, that update is not undone here.
                    for (int i = 0; i < sQryCollection.Count; i++)
                    {
                        if (oDBMnger.ExecuteSQL(sQryCollection[i]) != ReturnCode.Success)
                        {
                            isSuccess = false;
                            break;
                        }
                    }
                    if (isSuccess)
                    {
                        // The log entry is written only when both statements succeed; its return
                        // value is not checked, so a logging failure still returns Success.
                        ManageUserLogDetails(iLoginID, CEnumerator.AccessControl.Operations.LogOut, "", "", "", 0, CEnumerator.AccessControl.LoginStatus.Inactive, eLogOutType);
                        oRetVal = ReturnCode.Success;
                    }
                }
            }
            catch (Exception oEx)
            {
                sbPropertyValues = new List<string>();
                sbPropertyValues.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.UnCategorizedError, sbPropertyValues, (int)MessageTypes.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                // The diagnostics exit call runs before the count is taken, so messages it adds
                // are removed too.
                iMessageCountAfterDBCall = moBaton.Messages.Count;
                if (iMessageCountAfterDBCall > iMessageCountBeforeDBCall)
                {
                    // Removing at the same index repeatedly deletes the block of new messages;
                    // e.g. 3 messages before and 5 after removes index 3 twice, leaving the
                    // original 3.
                    for (int i = 0; i < (iMessageCountAfterDBCall - iMessageCountBeforeDBCall); i++)
                    {
                        moBaton.Messages.RemoveAt(iMessageCountBeforeDBCall);
                    }
                }
                oDiag = null;
                sbPropertyValues = null;
                sParameterList = null;
                oDBMnger = null;
                sQryCollection = null;
            }
            return oRetVal;
        }

        /// <summary>
        /// Removes the licence used for the token which is given as input parameter
        /// </summary>
        /// <param name="sToken">LoginToken</param>
        /// <returns>Returns ReturnCode</returns>
        public ReturnCode Logout(string sToken)
        {
            // Logs out the session described by a client token: decodes it, parses the login id
            // and releases that login's license as a manual logout.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oRetVal = ReturnCode.Failure;

            List<string> sbPropertyValues = null;

            string sServerId = string.Empty;
            string sLoginId = string.Empty;
            string sLoginName = string.Empty;
            string sWorkStationId = string.Empty;
            string sTimeZoneId = string.Empty;
            int iLoginId = -1;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                if (string.IsNullOrEmpty(sToken))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.TokenMissing, null, (int)MessageTypes.Error));
                    return oRetVal;
                }

                GetTokenValues(sToken, ref sServerId, ref sWorkStationId, ref sLoginId, ref sLoginName, ref sTimeZoneId);

                // Unlike ValidateToken, the server id is not required here, since only the login
                // id is used.
                if (sLoginId.Length == 0 || sLoginName.Length == 0 || sWorkStationId.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.FailedToReadToken, null, (int)MessageTypes.Error));
                    return oRetVal;
                }

                // A non-numeric login id throws FormatException, which the catch below reports as
                // an uncategorized error.
                iLoginId = Convert.ToInt32(sLoginId);

                // ReleaseUsedLicense removes its own messages, so a failed release returns Failure
                // here without an explanatory message.
                if (ReleaseUsedLicense(iLoginId, CEnumerator.AccessControl.LogOutType.Manual) == ReturnCode.Success)
                {
                    oRetVal = ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                sbPropertyValues = new List<string>();
                sbPropertyValues.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.UnCategorizedError, sbPropertyValues, (int)MessageTypes.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiag = null;
                sbPropertyValues = null;
            }
            return oRetVal;

        }

        /// <summary>
        /// Releases the licence used by the user
        /// </summary>
        /// Overloaded Function
        /// <param name="oLogoutRequest">LogoutRequest Object which contains either token or SAML_TOKEN for identifying the user</param>
        /// <returns>Returns status code for the performed operation</returns>
        public ReturnCode Logout(Wrench_DataContract.AccessControl.LogoutRequest oLogoutRequest)
        {
            // Logs out from a request carrying a SAML token or a client token; the SAML token wins
            // when both are set. If neither is set, the method returns Failure without adding a
            // message.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oRetVal = ReturnCode.Failure;

            List<string> sbPropertyValues = null;
            string sQuery = string.Empty;
            int iLoginId = -1;
            DataSet dsTempData = new DataSet();
            CDBManager oDBManager = new CDBManager(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                if (oLogoutRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.TokenMissing, null, (int)MessageTypes.Error));
                    return oRetVal;
                }

                if (oLogoutRequest.SAML_TOKEN != null && oLogoutRequest.SAML_TOKEN.Length > 0)
                {
                    // Builds an equality filter on the SAML_TOKEN column, used to look up the
                    // matching LOGIN_ID in LOGIN_DETAILS.
                    CSQLManager.MakeParm(ref dsTempData, "SAML_TOKEN", DBManager.DataTypes.STRING, oLogoutRequest.SAML_TOKEN, DBManager.DBOperators.EQUAL);
                    // A failed lookup and a found id of zero or less are treated alike as an
                    // unvalidated token; iLoginId starts at -1, so no match at all also lands
                    // here.
                    if (oDBManager.GetFieldValue<int>("LOGIN_DETAILS", "LOGIN_ID", ref iLoginId, dsTempData) == ReturnCode.Failure ||
                        iLoginId <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.FailedToValidateToken, null, (int)MessageTypes.Error));
                        return oRetVal;
                    }

                    if (ReleaseUsedLicense(iLoginId, CEnumerator.AccessControl.LogOutType.Manual) == ReturnCode.Success)
                    {
                        oRetVal = ReturnCode.Success;
                    }
                }
                else if (oLogoutRequest.TOKEN != null && oLogoutRequest.TOKEN.Length > 0)
                {
                    // Delegates to the string overload, which decodes the token and releases the
                    // license itself.
                    oRetVal = Logout(oLogoutRequest.TOKEN);
                }

            }
            catch (Exception oEx)
            {
                sbPropertyValues = new List<string>();
                sbPropertyValues.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.UnCategorizedError, sbPropertyValues, (int)MessageTypes.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiag = null;
                sbPropertyValues = null;
            }
            return oRetVal;
        }

        /// <summary>
        /// Manages the login details in case of Successfull Login
        /// </summary>
        /// <param name="sToken">LoginToken</param>
        /// <returns>Returns ReturnCode and Updates the moBaton</returns>
        public ReturnCode ManageLogin(string sToken, ref bool bIdleUser, bool bValidateLicense = true, Modules eModule = Modules.None, SubModules eSubModule = SubModules.None, bool bIsGuestUser = false)
        {
            // Admits a request carrying a token and fills the baton with its session state. Order:
            // optional guest login (which may replace sToken), token decoding, user check, license
            // and idle checks when bValidateLicense is set, then time zone, identity, connected
            // service, and user id, name and language. Success is returned only after the user row
            // is found; bIdleUser is set true when the user is invalid, the login record is
            // missing or idle time is exceeded.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            CDBManager oDBMnger = null;
            DataSet odsTables = null;
            CUtility oUtility = null;
            ReturnCode oRetVal = ReturnCode.Failure;

            List<string> sbPropertyValues = null;
            List<string> parameterList = null;

            string sClientLoginName = string.Empty;
            string sLoginName = string.Empty;
            string sWorkStationID = string.Empty;
            string sTimeZoneId = string.Empty;
            string sValidTokenKey = string.Empty;

            int iLoginId = -1;
            int iAvailableLicenses = -1;
            int iServerId = -1;
            int iTargetId = -1;
            int iServerType = -1;
            int iParentServerId = -1;

            CEnumerator.AccessControl.ConnectedService eConnectedService = CEnumerator.AccessControl.ConnectedService.None;
            List<SQL> oQueries = null;

            try
            {
                oDiag.ManageDiagnostics();
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                // A null, empty or whitespace-only token stops processing with a TokenMissing
                // message.
                if (string.IsNullOrWhiteSpace(sToken) || sToken.Length < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.TokenMissing, null, (int)MessageTypes.Error));
                    return oRetVal;
                }

                parameterList = new List<string>();
                oDBMnger = new CDBManager(ref moBaton);
                List<string> sbColumnName = new List<string>();
                odsTables = new DataSet();
                oUtility = new CUtility(ref moBaton);

                if (bIsGuestUser)
                {
                    // ManageGuestLogin receives sToken by ref, so later steps validate the token
                    // it produces rather than the one passed in.
                    if (ManageGuestLogin(ref sToken, ref bIdleUser) == ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.TokenMissing, null, (int)MessageTypes.Error));
                        return oRetVal;
                    }
                }

                // ValidateToken already adds its own message on failure, so none is added here.
                if (ValidateToken(sToken, ref iLoginId, ref iServerId, ref sLoginName, ref sWorkStationID, ref sTimeZoneId) == ReturnCode.Failure)
                {
                    return oRetVal;
                }

                // The bracketed name is set before IsValidUser so the baton carries it during that
                // check; it is replaced by the plain name once the checks pass.
                moBaton.msLoginName = "[" + sLoginName + "]";
                if (!oUtility.IsValidUser(sLoginName))
                {
                    bIdleUser = true;
                    return oRetVal;
                }

                if (bValidateLicense)
                {
                    // The native server id is compared with the token's server to decide whether
                    // login-session checks apply on this server.
                    iTargetId = oTools.GetNativeServerID();
                    odsTables = new DataSet();
                    sbColumnName = new List<string>();
                    oQueries = new List<SQL>();
                    parameterList = new List<string>();
                    parameterList.Add(iServerId.ToString());
                    oQueries.Add(new SQL() { Query = CSQLManager.GetSQL(Modules.Utilities, (int)CEnumerator.BizLogic.GetServerTypeDetails), Parameter = parameterList });
                    odsTables = oDBMnger.GetData(oQueries, false);
                    if (odsTables == null || odsTables.Tables.Count == 0 || odsTables.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RadarUtilities, (int)CEnumerator.UtilityError.ServerRecordNotFound, null, (int)MessageTypes.Error));
                        return ReturnCode.Failure;
                    }

                    // TryParse leaves 0 in the output when a column is null or non-numeric, which
                    // matches neither the virtual type check nor, in most cases, the parent
                    // comparison.
                    int.TryParse(odsTables.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out iServerType);
                    int.TryParse(odsTables.Tables[0].Rows[0]["PARENT_SERVER_ID"].ToString(), out iParentServerId);
                    // Session checks run when the token was issued for this server, or for a
                    // virtual server whose parent is this server; e.g. native 5 and token server 9
                    // of type VIRTUAL with parent 5 qualifies.
                    if (iTargetId == iServerId || (iServerType == (int)ServerType.VIRTUAL && iParentServerId == iTargetId))
                    {
                        // Tokens re-issued with login id -1 skip the session, idle and last-access
                        // checks and go straight to the module license check.
                        if (iLoginId > 0)
                        {

                            if (iLoginId > 0)
                            {
                                odsTables = new DataSet();
                                sbColumnName = new List<string>();
                                oQueries = new List<SQL>();
                                parameterList = new List<string>();
                                parameterList.Add(iLoginId.ToString());
                                oQueries.Add(new SQL() { Query = CSQLManager.GetSQL(Modules.BizLogic, (int)CEnumerator.BizLogic.GetLoginDetailsQry), Parameter = parameterList });
                                odsTables = oDBMnger.GetData(oQueries, false);
                                // A missing result set is reported as a missing server record,
                                // while an empty table or a null LOGIN_ID means the session no
                                // longer exists and the user is flagged as idle.
                                if (odsTables == null || odsTables.Tables.Count == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RadarUtilities, (int)CEnumerator.UtilityError.ServerRecordNotFound, null, (int)MessageTypes.Error));
                                    return ReturnCode.Failure;
                                }
                                else if (odsTables.Tables[0].Rows.Count == 0 || odsTables.Tables[0].Rows[0]["LOGIN_ID"] == DBNull.Value)
                                {
                                    bIdleUser = true;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.UnAuthorized_Token, null, (int)MessageTypes.Error));
                                    return ReturnCode.Failure;
                                }
                            }
                            else if (iLoginId != -1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.NoLicenseAvailable, null, (int)MessageTypes.Error));
                                return ReturnCode.Failure;
                            }

                            // An idle session has its license released as an idle logout, and the
                            // method returns Failure with bIdleUser set so the caller can tell it
                            // apart from other failures.
                            bIdleUser = CheckIdleTimeExceeds(iLoginId);
                            if (bIdleUser)
                            {
                                //RM-43487 DB updation of release used licence to make user inactive and logout type change 
                                ReleaseUsedLicense(iLoginId, CEnumerator.AccessControl.LogOutType.IdleLogout);
                                return oRetVal;
                            }

                            // The access time is refreshed only after the idle check, so the same
                            // request does not reset the idle clock first.
                            if (oTools.UpdateLastAccessTimeAndProcessStatus(iLoginId, true) == ReturnCode.Failure)
                            {
                                return oRetVal;
                            }
                        }
                    }

                    // The module license check applies to every token, whichever server it names.
                    if (ValidateModuleLicense(eModule, eSubModule) == ReturnCode.Failure)
                    {
                        return oRetVal;
                    }
                }

                if (sTimeZoneId.Trim().Length > 0)
                {
                    // An unknown time zone id throws TimeZoneNotFoundException, which the outer
                    // catch turns into an uncategorized error before the baton identity fields
                    // below are set.
                    moBaton.clientTimeZone = TimeZoneInfo.FindSystemTimeZoneById(sTimeZoneId);
                }
                // These fields are assigned only after every check above passes, so a failed call
                // leaves the baton without this session's identity, apart from the bracketed name.
                moBaton.msToken = sToken;
                moBaton.miLoginId = iLoginId;
                moBaton.msLoginName = sLoginName;
                moBaton.iServerId = iServerId;
                moBaton.msWorkStationID = sWorkStationID;

                try
                {
                    // A failure to determine the connected service is ignored, leaving
                    // iConnectedService unchanged.
                    if (GetConnectedService(ref eConnectedService) == ReturnCode.Success)
                    {
                        moBaton.iConnectedService = (int)eConnectedService;
                    }
                }
                catch (Exception)
                {
                    //Potential failure code. Should not happen but handling it with proper exception.
                }

                odsTables = new DataSet();
                parameterList = new List<string>();
                parameterList.Add(sLoginName);
                oQueries = new List<SQL>();
                oQueries.Add(new SQL() { Query = CSQLManager.GetSQL(Modules.BizLogic, (int)CEnumerator.BizLogic.GetUserCodeFromLoginName), Parameter = parameterList });
                odsTables = oDBMnger.GetData(oQueries, false);
                if (odsTables != null && odsTables.Tables.Count > 0 && odsTables.Tables[0].Rows.Count > 0)
                {
                    moBaton.iUserId = Convert.ToInt32(odsTables.Tables[0].Rows[0]["USER_ID"].ToString());
                    moBaton.sUserName = odsTables.Tables[0].Rows[0]["USER_NAME"].ToString();
                    // The stored language is accepted when, lower-cased with hyphens replaced by
                    // underscores, it names a Language member, e.g. "en-US" is checked as "en_us";
                    // otherwise it falls back to "en-US".
                    if (odsTables.Tables[0].Rows[0]["LANGUAGE"] != null &&
                        odsTables.Tables[0].Rows[0]["LANGUAGE"].ToString().Length > 0 &&
                        Enum.IsDefined(typeof(Language), odsTables.Tables[0].Rows[0]["LANGUAGE"].ToString().ToLower().Replace('-', '_')))
                    {
                        moBaton.msLanguage = odsTables.Tables[0].Rows[0]["LANGUAGE"].ToString();
                    }
                    else
                    {
                        moBaton.msLanguage = "en-US";
                    }
                    // Sets the UI culture of the current thread only, affecting resources loaded
                    // later on this thread; a value that passes the enum check but is no valid
                    // culture name throws and is caught below.
                    CultureInfo oCInfo = new CultureInfo(moBaton.msLanguage);
                    Thread.CurrentThread.CurrentUICulture = oCInfo;
                }
                else
                {
                    // A token whose login name matches no user fails the whole call even though
                    // all token and license checks passed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, (int)CEnumerator.Common.USERNAME_NOT_FOUND, null, (int)MessageTypes.Error));
                    return ReturnCode.Failure;
                }
                oRetVal = ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                sbPropertyValues = new List<string>();
                sbPropertyValues.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.UnCategorizedError, sbPropertyValues, (int)MessageTypes.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiag = null;
                sbPropertyValues = null;
                parameterList = null;
                odsTables = null;
                oDBMnger = null;
                oTools = null;
                oUtility = null;
                oQueries = null;
            }
            return oRetVal;
        }

        /// <summary>
        /// Validates the supplied token
        /// </summary>
        /// <param name="sToken">Token supplied by client</param>
        /// <param name="iLoginID">Login ID from the token</param>
        /// <param name="iServerID">Sevrer ID from the token</param>
        /// <param name="sLoginName">Login Name from the token</param>
        /// <param name="sWorkStationID">Workstation ID from the token</param>
        /// <returns>Return ReturnCode</returns>
        public ReturnCode ValidateToken(string sToken, ref int iLoginID, ref int iServerID, ref string sLoginName, ref string sWorkStationID, ref string sTimeZoneId)
        {
            // Decodes the token and turns its ids into integers, adding a FailedToReadToken
            // message when a core field is blank or an id is zero. The string out-parameters are
            // assigned by GetTokenValues even when the method later returns Failure.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string sLoginId = string.Empty;
            string sServerId = string.Empty;

            List<string> sbPropertyValues = null;
            ReturnCode oRetVal = ReturnCode.Failure;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                GetTokenValues(sToken, ref sServerId, ref sWorkStationID, ref sLoginId, ref sLoginName, ref sTimeZoneId);

                if (sServerId.Length == 0 || sWorkStationID.Length == 0 || sLoginName.Length == 0 || sLoginId.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.FailedToReadToken, null, (int)MessageTypes.Error));
                    return ReturnCode.Failure;
                }

                // Non-numeric ids throw FormatException, reported by the catch below as an
                // uncategorized error.
                iLoginID = Convert.ToInt32(sLoginId);
                iServerID = Convert.ToInt32(sServerId);
                // Only zero is rejected; negative ids pass, so a token re-issued with login "-1"
                // validates with iLoginID -1.
                if (iLoginID == 0 || iServerID == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.FailedToReadToken, null, (int)MessageTypes.Error));
                    return ReturnCode.Failure;
                }
                oRetVal = ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                sbPropertyValues = new List<string>();
                sbPropertyValues.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CEnumerator.BizLogic.UnCategorizedError, sbPropertyValues, (int)MessageTypes.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiag = null;
                sbPropertyValues = null;
            }
            return oRetVal;

        }

        #endregion

        #region Private Members

        /// <summary>
        /// Shared per-request context holding the message list and session fields; every method
        /// here reads and writes it.
        /// </summary>
        CBaton moBaton;

        #endregion

    }

}
