/*
 * Validates a guest token and, when the guest's record is still inside the normal-user timeout,
 * switches the shared baton into guest-login state and swaps the token for its embedded security
 * token. It also reports which front end called in by searching the current call-stack text. Both
 * methods wrap their work in diagnosis Initialize/Terminate calls, log failures into
 * moBaton.Messages, and return Failure unless they reach the end of their try block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.DirectoryServices;
using System.Linq;
using System.Threading;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using Wrench_DataContract;
using d = Wrench_Shared.CEnumerator;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        private static readonly Mutex oLock = new Mutex(false);

        /// <summary>
        /// Takes the guest token in sToken; only on success is it overwritten with the security
        /// token. bIdleUser is only ever set to true here (when the guest has timed out), never
        /// reset, so callers should pass it in as false.
        /// </summary>
        public d.ReturnCode ManageGuestLogin(ref string sToken, ref bool bIdleUser)
        {
            CDiagnostics oWrenchDiag = new CDiagnostics(ref moBaton);
            d.ReturnCode enmRetCode = d.ReturnCode.Failure;
            CDBManager oDBMngr = null;
            List<string> saMessageValues = null;
            string sSecToken = string.Empty;
            string sAuthIdGst = string.Empty;
            string sAuthTypeGst = string.Empty;
            int iTimeout = -1;
            DataSet dsParams = null;
            DateTime dtLastUserModified = DateTime.Now;
            CTools oTools = new CTools(ref moBaton);
            int iAuthTypeGst = -1;
            try
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialize);
                oDBMngr = new CDBManager(ref moBaton);
                // Splits the incoming token into security token, authentication id and
                // authentication type; if any of the three comes back empty the call fails with
                // Loading message 26.
                GetGuestTokenValues(sToken, ref sSecToken, ref sAuthIdGst, ref sAuthTypeGst);

                if (sSecToken.Length == 0 || sAuthIdGst.Length == 0 || sAuthTypeGst.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Loading, 26), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.Error, default(int?),
                    CEnumerator.ReturnCode.Failure);
                    return enmRetCode;
                }

                // A non-numeric authentication type returns AccessDenied without adding any
                // message, unlike the other failure paths.
                if (int.TryParse(sAuthTypeGst, out iAuthTypeGst) == false)
                {
                    enmRetCode = d.ReturnCode.AccessDenied;
                    return enmRetCode;
                }

                // Reads the timeout in minutes; it is later added to the guest's last-edit time.
                if (oDBMngr.GetFieldValue("SYS_CONFIG", "TIMEOUT_NORMAL_USER", ref iTimeout) == d.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_CAccessControl, 238),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, default(int?),
                    CEnumerator.ReturnCode.Failure);
                    return enmRetCode;
                }

                dsParams = new DataSet();
                // These two equality parameters select the WRENCH_OTP row belonging to this
                // guest's id and type.
                CSQLManager.MakeParm(ref dsParams, "AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.String, sAuthIdGst, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsParams, "AUTHENTICATION_TYPE", CEnumerator.DBManager.DataTypes.Int, sAuthTypeGst, CEnumerator.DBManager.DBOperators.Equal);

                if (oDBMngr.GetFieldValue("WRENCH_OTP", "LAST_EDITED_ON", ref dtLastUserModified, dsParams) == d.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_CAccessControl, 238),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, default(int?),
                    CEnumerator.ReturnCode.Failure);
                    return enmRetCode;
                }

                // Example: LAST_EDITED_ON 10:00 with a 30-minute timeout gives a limit of 10:30;
                // at 10:31 Compare returns a positive value, so the guest is flagged idle and
                // Failure is returned, while at exactly 10:30 the result is 0 and the login
                // proceeds.
                if (System.DateTime.Compare(DateTime.Now, dtLastUserModified.AddMinutes(iTimeout)) > 0)
                {
                    bIdleUser = true;
                    return enmRetCode;
                }

                // Reached only after every check above has passed, so the baton is marked as a
                // guest login only for a valid, non-idle token.
                sToken = sSecToken;
                moBaton.sGuestAuthenticationId = sAuthIdGst;
                moBaton.bIsGuestLogin = true;
                moBaton.msLoginName = "[Guest Login]";

                enmRetCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oExp)
            {
                // Any exception is logged as Loading message 1 with its text, and the return code
                // stays Failure.
                saMessageValues = new List<string>();
                saMessageValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Loading, 1,
                saMessageValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, default(int?),
                CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Runs on every path, including the early returns above, so each Initialize is
                // matched by a Terminate.
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Terminate);
                oWrenchDiag = null;
            }
            return enmRetCode;
        }
        
        /// <summary>
        /// Gets the type of the connected service.
        /// </summary>
        /// <param name="eConnectedService">The e connected service  either of Wrench Client / Atom SOAP / Wrench WebAPI</param>
        public d.ReturnCode GetConnectedService(ref d.AccessControl.ConnectedService eConnectedService)
        {
            // Classifies the caller by searching the text of the current stack trace. The checks
            // run in order and the first match wins; if none match, eConnectedService keeps the
            // caller's value and the method still returns Successful.
            CDiagnostics oWrenchDiag = new CDiagnostics(ref moBaton);
            d.ReturnCode enmRetCode = d.ReturnCode.Failure;
            List<string> saMessageValues = null;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialize);
                CDBManager oDBMngr = new CDBManager(ref moBaton);
                // Captures the frames of the current thread at this point, so the result depends
                // on the code path that led into this method.
                StackTrace oStackTrace = new StackTrace();
                if (oStackTrace.ToString().Contains("Atom.Legacy.ASMXCode"))
                {
                    eConnectedService = CEnumerator.AccessControl.ConnectedService.AtomSOAP;
                }
                else if (oStackTrace.ToString().Contains("App_Code.dll"))
                {
                    eConnectedService = CEnumerator.AccessControl.ConnectedService.WrenchClient;
                }
                else if (oStackTrace.ToString().Contains("WrenchWebAPI.Controllers"))
                {
                    eConnectedService = CEnumerator.AccessControl.ConnectedService.WrenchWebAPI;
                }

                enmRetCode = CEnumerator.ReturnCode.Successful;

            }
            catch (Exception oExp)
            {
                // Only an exception leaves the return code at Failure; the message carries the
                // exception text.
                saMessageValues = new List<string>();
                saMessageValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Loading, 1,
                saMessageValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, default(int?),
                CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Runs on both the normal and the exception path.
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Terminate);
                oWrenchDiag = null;
            }
            return enmRetCode;
        }
    }
}
