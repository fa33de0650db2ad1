/*
 * Validates Windows-domain and SAML sign-ins and turns each one into an ordinary password login.
 * ValidateWindowsLogin decrypts a handshake code into domain, user and issue time and checks them
 * against the request. ValidateSAMLLogin checks that the decrypted handshake equals the request
 * token. Both then look up the stored LOGIN_NAME and PASSWORD and write them onto the request; the
 * SAML path does this only for email or AD identities. WindowsLogin and SAMLLogin run the matching
 * validation, switch off OTP and strong-password checks and call Login, and SAMLLogin then issues
 * update query 1001 to store the request token. GetCurrentServerLicenseDetails picks the licence
 * table bound to a MAC address of this machine.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Reflection;
using System.Threading;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.AccessControl;
using System.Linq;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        #region Windows Login
        /// <summary>
        /// Returns Success only when the handshake matches the request and a user row is found, and
        /// it then writes LOGIN_NAME and PASSWORD onto the request as a side effect. Any failure
        /// adds one message to moBaton.Messages and sets ProcessStatus to -1, except exceptions,
        /// which add message 1 without changing ProcessStatus.
        /// </summary>
        public CEnumerator.ReturnCode ValidateWindowsLogin(WindowsLoginRequest oWindowsLoginRequest)
        {
            // Diagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // DB Manager
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> oLstMessages = null;
            List<string> oParameter = null;
            List<SQL> oLstSQLs = null;

            string sForID = String.Empty;
            string sQuery = String.Empty;
            string sIV = String.Empty;

            DataSet oDsUserDet = null;

            CCryptography oCryptography = new CCryptography(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            LoginRequest oLoginRequest = new LoginRequest();
            string sHandShakeParams = String.Empty;
            List<string> oLstHandShakeParams = new List<string>();

            // The current UTC time is taken before waiting on the lock, so time spent blocked does
            // not count against the handshake's five-minute window.
            DateTime oCDT = DateTime.UtcNow;

            // Starts as Failure so that every early return, and the path through the catch block,
            // reports Failure unless the end of the validation block is reached.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;

            try
            {
                // Lock
                oLock.WaitOne();

                // Each Incoming diagnosis is paired with the Outgoing call in the finally block,
                // which runs on early returns as well.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Incoming);

                #region Validate

                // If HAND_SHAKE_CODE, DOMAIN or DOMAIN_USER is null rather than empty, reading
                // Length throws; the catch block then reports it as message 1 instead of message
                // 2.
                if (oWindowsLoginRequest == null ||
                    oWindowsLoginRequest.HAND_SHAKE_CODE.Length == 0 ||
                    oWindowsLoginRequest.DOMAIN.Length == 0 ||
                    oWindowsLoginRequest.DOMAIN_USER.Length == 0)
                {
                    // Error - 0002 - Internal Error!
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 2, null, 1));
                    moBaton.Messages.ProcessStatus = -1;

                    return eReturnCode;
                }

                if (oWindowsLoginRequest.DOMAIN == null || oWindowsLoginRequest.DOMAIN.Length == 0)
                {
                    // 0068 Domain parameter is not valid!
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 68, null, 1));
                    moBaton.Messages.ProcessStatus = -1;

                    return eReturnCode;
                }

                if (oWindowsLoginRequest.DOMAIN_USER == null || oWindowsLoginRequest.DOMAIN_USER.Length == 0)
                {
                    // 0069 User name is not valid!
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 69, null, 1));
                    moBaton.Messages.ProcessStatus = -1;

                    return eReturnCode;
                }

                // The decrypted handshake must have at least three comma-separated parts: domain,
                // domain user and issue time. With fewer parts the index access throws and the
                // exception is reported as message 1.
                oLstHandShakeParams = (oCryptography.DecryptString(oWindowsLoginRequest.HAND_SHAKE_CODE)).Split(',').ToList();
                // Convert.ToDateTime parses the issue time using the current culture, so the
                // handshake text must match that culture's date format.
                DateTime handShakeCodeGeneratedTime = Convert.ToDateTime(oLstHandShakeParams[2]);

                // The handshake is accepted only if its domain and user match the request exactly
                // and its issue time is strictly inside the last five minutes. For example, with
                // an issue time of 10:00, a check at 10:03 passes, while a check at exactly 10:05
                // fails because 10:00 >= 10:00. A time at or after now also fails.
                if ((oLstHandShakeParams[0] != oWindowsLoginRequest.DOMAIN) ||
                    (oLstHandShakeParams[1] != oWindowsLoginRequest.DOMAIN_USER) ||
                    (oCDT <= handShakeCodeGeneratedTime) ||
                    (oCDT.AddMinutes(-5) >= handShakeCodeGeneratedTime))
                {
                    // 0064 Handshake code is expired!
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 64, null, 1));
                    moBaton.Messages.ProcessStatus = -1;

                    return eReturnCode;
                }

                // To get Login attributes from the domain user
                oLstSQLs = new List<SQL>();

                // The parameter order, domain then domain user, must match the placeholders
                // expected by query 12.
                oParameter = new List<string>();
                oParameter.Add(oWindowsLoginRequest.DOMAIN);
                oParameter.Add(oWindowsLoginRequest.DOMAIN_USER);

                oLstSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.AccessControl, 12), Parameter = oParameter });

                oDsUserDet = new DataSet();
                // Only the first row of the first table is used, so if query 12 returns several
                // rows for the domain user, the first one wins.
                oDsUserDet = oDBManager.GetData(oLstSQLs, false);

                if (oDsUserDet != null && oDsUserDet.Tables.Count > 0 && oDsUserDet.Tables[0].Rows.Count > 0)
                {
                    oWindowsLoginRequest.LOGIN_NAME = oDsUserDet.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                    oWindowsLoginRequest.PASSWORD = oDsUserDet.Tables[0].Rows[0]["PASSWORD"].ToString();
                }
                else
                {
                    // 0047 No records found!
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 47, null, 1));
                    moBaton.Messages.ProcessStatus = -1;

                    return eReturnCode;
                }

                // Success is set only after the credentials have been copied onto the request, and
                // the callers rely on those fields being present.
                eReturnCode = CEnumerator.ReturnCode.Success;
                #endregion
            }
            catch (Exception exc)
            {
                oLstMessages = new List<string>();
                oLstMessages.Add(exc.Message);

                // 0001 - Exception Occurred   {0}    
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 1, oLstMessages, 1));
            }
            finally
            {
                // ReleaseMutex in finally balances the WaitOne on every exit path. A Mutex is
                // re-entrant for its owning thread, so this call nested inside WindowsLogin
                // releases only one level of ownership.
                oLock.ReleaseMutex();

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Outgoing);
                oDiagnostics = null;

                oLstMessages = null;

                oDBManager = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// On a failed validation it returns an empty DataResponse, and the reason is left in
        /// moBaton.Messages.
        /// </summary>
        public DataResponse WindowsLogin(WindowsLoginRequest oWindowsLoginRequest)
        {
            // Diagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // DB Manager
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> oLstMessages = null;

            DataResponse oDataResponse = new DataResponse();
            LoginRequest oLoginRequest = new LoginRequest();

            try
            {
                // Lock
                oLock.WaitOne();

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Incoming);

                // ValidateWindowsLogin takes oLock again on this same thread. That works because
                // the mutex is already owned here, and each of the two releases undoes one
                // acquisition.
                if (ValidateWindowsLogin(oWindowsLoginRequest) == CEnumerator.ReturnCode.Failure)
                {
                    return oDataResponse;
                }

                // The request now carries the LOGIN_NAME and PASSWORD filled in by validation, so
                // Login receives the stored credentials rather than anything the caller supplied.
                oLoginRequest = oWindowsLoginRequest;

                // The domain handshake takes the place of OTP and strong-password checks, so both
                // are turned off before Login runs.
                oLoginRequest.OTP_VALIDATION_REQUIRED = 0;
                oLoginRequest.SKIP_STRONG_PWD_VALIDATION = 1;
                oDataResponse = Login(oLoginRequest);
            }
            catch (Exception exc)
            {
                oLstMessages = new List<string>();
                oLstMessages.Add(exc.Message);

                // 0001 - Exception Occurred   {0}    
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 1, oLstMessages, 1));
            }
            finally
            {
                oLock.ReleaseMutex();

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Outgoing);
                oDiagnostics = null;

                oLstMessages = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Returns null when the input is empty or no table matches a local MAC id. Otherwise it
        /// returns a new DataSet holding a copy of the first matching table. This method does not
        /// take oLock.
        /// </summary>
        public DataSet GetCurrentServerLicenseDetails(DataSet oDsLicenceDet)
        {
            // Diagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oLstMessages = null;
            // Tools
            CTools oTools = new CTools(ref moBaton);
            DataSet oDsLicence = null;
            List<string> oMacIds = null;
            int iFoundAt = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Incoming);

                // Only the first table is checked for rows here, but the loop below reads row 2 of
                // every table, so each table needs at least three rows or the resulting exception
                // is rethrown.
                if (oDsLicenceDet == null || oDsLicenceDet.Tables.Count < 1 || oDsLicenceDet.Tables[0].Rows.Count < 1)
                {
                    // License details not fetched from the zero table
                    return oDsLicence;
                }

                oMacIds = new List<string>();
                // The MAC ids come from the local machine, which is why the result depends on the
                // server that runs this code.
                oMacIds = oTools.GetMacIds();

                for (int count = 0; count < oDsLicenceDet.Tables.Count; count++)
                {
                    // Row 2 of each licence table holds the MAC id the licence is bound to
                    if (oMacIds.Contains(oDsLicenceDet.Tables[count].Rows[2]["Value_Field"].ToString()))
                    {
                        // The search stops at the first match, so if several tables name local MAC
                        // ids, the one with the lowest index wins.
                        iFoundAt = count;
                        break;
                    }
                }

                if (iFoundAt != -1)
                {
                    oDsLicence = new DataSet();
                    // Copy() is used because a DataTable can belong to only one DataSet at a time;
                    // adding the original table would throw.
                    oDsLicence.Tables.Add(oDsLicenceDet.Tables[iFoundAt].Copy());
                }
            }
            catch (Exception exc)
            {
                // Unlike the login methods, this method rethrows exceptions to the caller instead
                // of turning them into a message.
                throw exc;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Outgoing);
                oDiagnostics = null;
                oTools = null;
                oMacIds = null;
            }

            return oDsLicence;
        }
        #endregion

        #region SAML Login
        /// <summary>
        /// Returns Success when the token matches the handshake and the identity is valid. For
        /// email and AD identities it also copies the stored LOGIN_NAME and PASSWORD onto the
        /// request. This method does not take oLock itself; SAMLLogin holds the lock around it.
        /// </summary>
        public CEnumerator.ReturnCode ValidateSAMLLogin(SAMLLoginRequest oSAMLLoginRequest)
        {
            // Diagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // DB Manager
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> oLstMessages = null;
            List<string> oParameter = null;
            List<SQL> oLstSQLs = null;

            string sForID = String.Empty;
            string sQuery = String.Empty;
            string sIV = String.Empty;

            DataSet oDsUserDet = null;

            CCryptography oCryptography = new CCryptography(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            BaseDataType oBaseDTLogin = new BaseDataType();

            LoginRequest oLoginRequest = new LoginRequest();

            List<List<BaseDataType>> oLstLogin = new List<List<BaseDataType>>();
            List<BaseDataType> oLstLoginInner = new List<BaseDataType>();
            
           
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Incoming);

                #region Validate

                // A null HAND_SHAKE_CODE or TOKEN throws on Length and is reported as message 1
                // instead of message 2.
                if (oSAMLLoginRequest == null || oSAMLLoginRequest.HAND_SHAKE_CODE.Length == 0 || oSAMLLoginRequest.TOKEN.Length == 0)
                {
                    // Error - 0002 - Internal Error!
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 2, null, 1));
                    moBaton.Messages.ProcessStatus = -1;

                    return eReturnCode;
                }

                // The handshake is valid only when its decrypted text equals TOKEN exactly. There
                // is no time-window check here as there is on the Windows path.
                if (!oCryptography.DecryptString(oSAMLLoginRequest.HAND_SHAKE_CODE).Equals(oSAMLLoginRequest.TOKEN))
                {
                    // 0064 Handshake code is expired!
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 64, null, 1));
                    moBaton.Messages.ProcessStatus = -1;

                    return eReturnCode;
                }

                if (oSAMLLoginRequest.IDENTITY == null || oSAMLLoginRequest.IDENTITY.Length == 0)
                {
                    // 0065 IDENTITY parameter is not valid!
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 65, null, 1));
                    moBaton.Messages.ProcessStatus = -1;

                    return eReturnCode;
                }

                // Enum.IsDefined rejects any integer that is not a declared IdentityType member,
                // so a value outside the enum never reaches the lookups below.
                if (!Enum.IsDefined(typeof(CEnumerator.AccessControl.IdentityType), oSAMLLoginRequest.IDENTITY_TYPE))
                {
                    // 0066 IDENTITY_TYPE parameter is not valid!
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 66, null, 1));
                    moBaton.Messages.ProcessStatus = -1;

                    return eReturnCode;
                }

                // Email identities are resolved with query 20 and AD user ids with query 30. Any
                // other defined identity type goes straight to Success without a lookup, so
                // LOGIN_NAME and PASSWORD keep whatever the caller sent.
                if (oSAMLLoginRequest.IDENTITY_TYPE == (int)CEnumerator.AccessControl.IdentityType.EmailID)
                {
                    oLstSQLs = new List<SQL>();

                    oParameter = new List<string>();
                    oParameter.Add(oSAMLLoginRequest.IDENTITY);

                    oLstSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.AccessControl, 20), Parameter = oParameter });

                    oDsUserDet = new DataSet();
                    oDsUserDet = oDBManager.GetData(oLstSQLs, false);

                    // As in the Windows path, only the first returned row supplies the
                    // credentials.
                    if (oDsUserDet != null && oDsUserDet.Tables.Count > 0 && oDsUserDet.Tables[0].Rows.Count > 0)
                    {
                        oSAMLLoginRequest.LOGIN_NAME = oDsUserDet.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                        oSAMLLoginRequest.PASSWORD = oDsUserDet.Tables[0].Rows[0]["PASSWORD"].ToString();
                    }
                    else
                    {
                        // 0047 No records found!
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 47, null, 1));
                        moBaton.Messages.ProcessStatus = -1;

                        return eReturnCode;
                    }
                }
                else if (oSAMLLoginRequest.IDENTITY_TYPE == (int)CEnumerator.AccessControl.IdentityType.AD_UserID)
                {
                    oLstSQLs = new List<SQL>();

                    oParameter = new List<string>();
                    oParameter.Add(oSAMLLoginRequest.IDENTITY);

                    oLstSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.AccessControl, 30), Parameter = oParameter });

                    oDsUserDet = new DataSet();
                    oDsUserDet = oDBManager.GetData(oLstSQLs, false);

                    if (oDsUserDet != null && oDsUserDet.Tables.Count > 0 && oDsUserDet.Tables[0].Rows.Count > 0)
                    {
                        oSAMLLoginRequest.LOGIN_NAME = oDsUserDet.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                        oSAMLLoginRequest.PASSWORD = oDsUserDet.Tables[0].Rows[0]["PASSWORD"].ToString();
                    }
                    else
                    {
                        // 0047 No records found!
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 47, null, 1));
                        moBaton.Messages.ProcessStatus = -1;

                        return eReturnCode;
                    }
                }
                // Success is reached only after the credentials have been copied onto the request
                // for email and AD identities.
                eReturnCode = CEnumerator.ReturnCode.Success;
                #endregion
            }
            catch (Exception exc)
            {
                oLstMessages = new List<string>();
                oLstMessages.Add(exc.Message);

                // 0001 - Exception Occurred   {0}    
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 1, oLstMessages, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Outgoing);
                oDiagnostics = null;

                oLstMessages = null;

                oDBManager = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Returns whatever Login produced. If storing the SAML token fails afterwards, the login
        /// response is still returned, but message 26 and ProcessStatus -1 are added.
        /// </summary>
        public DataResponse SAMLLogin(SAMLLoginRequest oSAMLLoginRequest)
        {
            // Diagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // DB Manager
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> oLstMessages = null;
            List<string> oParameter = null;
            string sQuery = String.Empty;
            string sSamlToken = String.Empty;
            CCryptography oCryptography = new CCryptography(ref moBaton);
            DataSet oDsUpdate = null;
            string sGetSetStatement = String.Empty;
            List<string> oLstUpdates = null;

            DataResponse oDataResponse = new DataResponse();
            LoginRequest oLoginRequest = new LoginRequest();
            List<List<BaseDataType>> oLstLogin = new List<List<BaseDataType>>();
            List<BaseDataType> oLstLoginInner = new List<BaseDataType>();
            BaseDataType oBaseDT = new BaseDataType();

            try
            {
                // Lock
                oLock.WaitOne();

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Incoming);

                // A validation failure returns an empty DataResponse; the reason has already been
                // recorded in moBaton.Messages.
                if (ValidateSAMLLogin(oSAMLLoginRequest) == CEnumerator.ReturnCode.Failure)
                {
                    return oDataResponse;
                }

                // The cast keeps the credentials that ValidateSAMLLogin wrote onto the request, so
                // Login authenticates with the stored password.
                oLoginRequest = (LoginRequest)oSAMLLoginRequest;

                oLoginRequest.OTP_VALIDATION_REQUIRED = 0;
                oLoginRequest.SKIP_STRONG_PWD_VALIDATION = 1;
                oDataResponse = Login(oLoginRequest);

                // The token update runs only when Login returned data with a LOGIN entry whose
                // first row has at least two items.
                if (oDataResponse != null && oDataResponse.DataList.Count > 0)
                {
                    // The cast assumes the LOGIN entry is a list of rows of BaseDataType; a
                    // different shape throws and is reported as message 1.
                    oLstLogin = (List<List<BaseDataType>>)oDataResponse.DataList["LOGIN"];

                    if (oLstLogin.Count > 0)
                    {
                        oLstLoginInner = oLstLogin[0];

                        if (oLstLoginInner.Count > 1)
                        {
                            // The second item of the first LOGIN row is taken as the token value
                            // used to target the update.
                            oBaseDT = oLstLoginInner[1];

                            sSamlToken = oBaseDT.Value;

                            // An empty token value skips the update entirely and leaves the Login
                            // response as the result.
                            if (sSamlToken.Length > 0)
                            {
                                oDsUpdate = new DataSet();
                                oLstUpdates = new List<string>();

                                // This builds a single SAML_TOKEN = TOKEN assignment, which
                                // GetSetStatement then renders as a SET clause using the client's
                                // time zone.
                                CSQLManager.MakeParm(ref oDsUpdate, "SAML_TOKEN", (int)CEnumerator.DBManager.DataTypes.MultiChar, oSAMLLoginRequest.TOKEN, (int)CEnumerator.DBManager.DBOperators.Equal);
                                sGetSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsUpdate);

                                // Query 1001 takes the SET clause first and the token value from
                                // Login second; swapping them changes which value is written and
                                // which row is matched.
                                oParameter = new List<string>();
                                oParameter.Add(sGetSetStatement);
                                oParameter.Add(sSamlToken);

                                oLstUpdates.Add(CSQLManager.GetSQL(CEnumerator.Modules.AccessControl, 1001, oParameter));


                                if (oLstUpdates.Count > 0)
                                {
                                    // The update runs after Login has already succeeded, so a
                                    // failure here adds message 26 but does not undo the login.
                                    if (oDBManager.ExecuteSQL(oLstUpdates) != CEnumerator.ReturnCode.Success)
                                    {
                                        // 0026  Updation Failed
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 26, null, 1));
                                        moBaton.Messages.ProcessStatus = -1;

                                        return oDataResponse;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                oLstMessages = new List<string>();
                oLstMessages.Add(exc.Message);

                // 0001 - Exception Occurred   {0}    
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, 1, oLstMessages, 1));
            }
            finally
            {
                // Released in finally so that the mutex is freed on the early returns after a
                // failed validation or a failed update, as well as after an exception.
                oLock.ReleaseMutex();

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Outgoing);
                oDiagnostics = null;

                oLstMessages = null;

                oDBManager = null;
            }

            return oDataResponse;
        }

        #endregion
    }
}
