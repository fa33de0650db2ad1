/*
 * Gateway entry points for part operations. Each public method builds a new baton, records entry
 * diagnostics, checks the request token through access control, then hands the request to
 * PelvaNix.CPart, which works on the same baton. A failed login returns the response early, and an
 * exception is logged as a message on the baton instead of being rethrown. In every case the
 * finally block records exit diagnostics, runs the scheduled-process and exit handlers, and copies
 * the collected process details onto the response. The moBaton field is replaced at the start of
 * every call, and each helper created in that call receives it by reference.
 */
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using CEnum = Wrench_Shared.CEnumerator;

namespace PelvaNix.GateWay
{
    public class CPart

    {
        /// <summary>
        /// Per-call state shared by reference with access control, diagnostics, the business-layer
        /// part object and the exit helpers; its Messages collection gathers errors and carries the
        /// process id.
        /// </summary>
        private CBaton moBaton;

        #region Constructors

        public CPart()
        {
        }
		
		        #endregion Constructors


        #region Methods


        /// <summary>
        /// Authenticates the caller, then returns the business layer's part response, with this
        /// layer's process details attached.
        /// </summary>
        public Wrench_DataContract.Part.PartResponse ManagePart(Wrench_DataContract.Part.PartRequests oPartRequests)
        {
            moBaton = new CBaton();
            Wrench_DataContract.Part.PartResponse oResponse = new Wrench_DataContract.Part.PartResponse();
            // Both helpers are created after the new baton so they work on this call's baton, not
            // the previous call's.
            CAccessControl oAC = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oStringList = null;
            List<ProcessDetail> lstProcessDetails = new List<ProcessDetail>();
            string strEncryptedContact = string.Empty;
            bool blnDoActivityLogging = false;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Entry);
                oResponse.Token = oPartRequests.Token;
                // All three methods check access under the Part module and AddPart sub-module. A
                // Failure result ends the try block early.
                if (oAC.ManageLogin(oResponse.Token, ref blnDoActivityLogging, true, CEnum.Modules.Part, CEnum.SubModules.AddPart, false) == CEnum.ReturnCode.Failure)
                {
                    // The token is blanked only when ManageLogin set the activity-logging flag
                    // through its ref argument; otherwise the caller's token is echoed back.
                    if (blnDoActivityLogging)
                        oResponse.Token = string.Empty;
                    return oResponse;
                }

                PelvaNix.CPart oPart = new PelvaNix.CPart(ref moBaton);
                {
                    // Process id 1 is set on the baton's messages before the business call so that
                    // call runs under it.
                    moBaton.Messages.ProcessId = 1;
                    // The whole response object is replaced here, so the token assigned earlier
                    // survives only if the returned response carries it.
                    oResponse = oPart.ManagePart(oPartRequests);
                }

            }

            catch (System.Exception err)
            {
                oStringList = new List<string>();
                oStringList.Add(err.Message);
                // The exception text becomes the single argument of a Part-module method-exception
                // message. Nothing is rethrown, so the caller gets whatever response existed at
                // the failure point.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnum.Modules.Part,
                    (int) CEnum.Messages.MethodException, oStringList));
            }
            finally
            {
                // Runs after the early login-failure return as well, so even a rejected request
                // gets exit diagnostics and process details.
                oDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // ExitHandler fills lstProcessDetails through the ref argument; the list is
                // attached to the response on the next line.
                oTools.ExitHandler(null, ref lstProcessDetails); 
                oResponse.ProcessDetails = lstProcessDetails;
                oDiagnostics = null;
                oAC = null;
                lstProcessDetails = null;

            }

            return oResponse;
        }

        /// <summary>
        /// Same gateway flow as ManagePart, but only the DataList of the business result is copied,
        /// so the token set here is kept.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetPartDetails(Wrench_DataContract.Part.GetPartDetails oGetPartDetails)
        {
            moBaton = new CBaton();
            CAccessControl oAC = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oResponse = new Wrench_DataContract.Utilities.DataResponse();
            PelvaNix.CPart oPart = null;
            List<string> oStringList = null;
            List<ProcessDetail> lstProcessDetails = new List<ProcessDetail>();
            string strEncryptedContact = string.Empty;
            bool blnDoActivityLogging = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Entry);
                oResponse.Token = oGetPartDetails.Token;
                if (oAC.ManageLogin(oResponse.Token, ref blnDoActivityLogging, true, CEnum.Modules.Part, CEnum.SubModules.AddPart, false) == CEnum.ReturnCode.Failure)
                {
                    if (blnDoActivityLogging)
                        oResponse.Token = string.Empty;
                    return oResponse;
                }

                oPart = new PelvaNix.CPart(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only DataList is taken from the business result; any other fields it carries are
                // dropped.
                oResponse.DataList = oPart.GetPartDetails(oGetPartDetails).DataList;

            }

            catch (System.Exception err)
            {

                oStringList = new List<string>();
                oStringList.Add(err.Message);
                // Exceptions here are reported under the DataTransferTask module rather than Part.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnum.Modules.DataTransferTask,
                    (int) CEnum.Messages.MethodException, oStringList));


            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref lstProcessDetails);
                oResponse.ProcessDetails = lstProcessDetails;
                oDiagnostics = null;
                oPart = null;
                oAC = null;
                lstProcessDetails = null;
            }

            return oResponse;
        }

        /// <summary>
        /// Same flow as GetPartDetails, delegating to the revision-history lookup with the same
        /// request type.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetPartRevisionHistory(Wrench_DataContract.Part.GetPartDetails oGetPartDetails)
        {
            moBaton = new CBaton();
            CAccessControl oAC = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oResponse = new Wrench_DataContract.Utilities.DataResponse();
            PelvaNix.CPart oPart = null;
            List<string> oStringList = null;
            List<ProcessDetail> lstProcessDetails = new List<ProcessDetail>();
            string strEncryptedContact = string.Empty;
            bool blnDoActivityLogging = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Entry);
                oResponse.Token = oGetPartDetails.Token;
                if (oAC.ManageLogin(oResponse.Token, ref blnDoActivityLogging, true, CEnum.Modules.Part, CEnum.SubModules.AddPart, false) == CEnum.ReturnCode.Failure)
                {
                    if (blnDoActivityLogging)
                        oResponse.Token = string.Empty;
                    return oResponse;
                }

                oPart = new PelvaNix.CPart(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Copies only the history rows from the business result into the gateway response.
                oResponse.DataList = oPart.GetPartRevisionHistory(oGetPartDetails).DataList;

            }

            catch (System.Exception err)
            {
                oStringList = new List<string>();
                oStringList.Add(err.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnum.Modules.DataTransferTask,
                       (int)CEnum.Messages.MethodException, oStringList));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // Process details are gathered after the scheduled-process handler runs, matching
                // the order in the other two methods.
                oTools.ExitHandler(null, ref lstProcessDetails);
                oResponse.ProcessDetails = lstProcessDetails;
                oDiagnostics = null;
                oPart = null;
                oAC = null;
            }

            return oResponse;
        }
        #endregion Methods
    }
}
