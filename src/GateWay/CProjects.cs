/*
 * Handles a request to process custom char LOV project link records. It creates a fresh CBaton and
 * shares it by reference with the access-control, diagnostics, project and tool helpers. It then
 * checks the request token and hands each record, in list order, to
 * PelvaNix.CProjects.ManageCustomCharLOVProjectLink, recording the process id and status on the
 * baton's Messages. The finally block runs shutdown diagnostics, scheduled-process handling and
 * ExitHandler after an early login return or an exception as well, so the response still gets
 * ProcessDetails.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using MBM = Wrench_MessageBank.CMsgManager;
using TOOL = Wrench_Utilities.CTools;
using UTIL = Wrench_Utilities.CDiagnostics;
namespace PelvaNix.GateWay
{
    /// <summary>
    /// Manage operations related to project management
    /// </summary>
    public class CProjects
    {
        /// <summary>
        /// Per-call state: replaced with a new CBaton at the start of each call and passed by ref
        /// to every helper built in that call, so they all report into the same Messages.
        /// </summary>
        CBaton moBaton;
        /// <summary>
        /// Method to manage actions related with custom char LOV project link
        /// </summary>
        /// <param name="oCustomCharLOVProjectLinkRequest"></param>
        /// <returns></returns>
        public ProcessResponse ManageCustomCharLOVProjectLink(Wrench_DataContract.Projects.CustomCharLOVProjectLinkRequest oCustomCharLOVProjectLinkRequest)
        {
            // Message number passed to MBM.GetMessage, together with the CProjects module, when an
            // exception is caught.
            int iNum = 1;
            // Starts as Unsuccess so that a rejected login reports Unsuccess as the process
            // status; inside the loop it holds each record's result.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Unsuccess;
            moBaton = new CBaton();
            CAccessControl oAccess = new CAccessControl(ref moBaton);
            UTIL oDiag = new UTIL(ref moBaton);
            PelvaNix.CProjects oProjects = new PelvaNix.CProjects(ref moBaton);
            List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> lstErrors = null;
            bool bExist = false;
            int i = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Startup);
                //?----------------------------------------------------------------?
                //? Apply access control                                           ?
                //?----------------------------------------------------------------?
                oProcessResponse.Token = oCustomCharLOVProjectLinkRequest.Token;
                // A -1 login result ends the call, and the token is blanked in the response only
                // when bExist came back true; because this return is inside try, the finally block
                // still builds ProcessDetails.
                if (Convert.ToInt32(oAccess.ManageLogin(oProcessResponse.Token, ref bExist)) == -1) { if (bExist) oProcessResponse.Token = string.Empty; moBaton.Messages.ProcessStatus = (int)enmReturnCode; return oProcessResponse; }
                //?----------------------------------------------------------------?
                //? Instance tools method                                          ?
                //?----------------------------------------------------------------?
                TOOL oTools = new TOOL(ref moBaton);

                // Records run in order and each one overwrites ProcessStatus, so if one record
                // returns Success and the next returns Unsuccess, the final status is Unsuccess;
                // an empty list leaves ProcessStatus unset by this loop.
                for (i = 0; i < oCustomCharLOVProjectLinkRequest.customCharLOVProjectLinkMaster.Count; i++)
                {
                    // Set before the record is handled, so the baton carries the current record's
                    // PROCESS_ID while it is processed.
                    moBaton.Messages.ProcessId = (int)oCustomCharLOVProjectLinkRequest.customCharLOVProjectLinkMaster[i].PROCESS_ID;
                    enmReturnCode = oProjects.ManageCustomCharLOVProjectLink(oCustomCharLOVProjectLinkRequest.customCharLOVProjectLinkMaster[i]);
                    moBaton.Messages.ProcessStatus = (int)enmReturnCode;
                }
            }
            catch (Exception ex)
            {
                lstErrors = new List<string>();
                lstErrors.Add(ex.Message);
                // Any exception skips the remaining records; its text becomes a module message for
                // CProjects and the status is forced to Failure.
                moBaton.Messages.Add(MBM.GetMessage(CEnumerator.Modules.CProjects, iNum, lstErrors, 1));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Runs on success, login rejection and exception alike; ExitHandler fills
                // lstProcessDetail, which then becomes the response's ProcessDetails.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Shutdown);
                TOOL oTools = new TOOL(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess();
                oTools.ExitHandler(null, ref lstProcessDetail);
                oProcessResponse.ProcessDetails = lstProcessDetail;
                oAccess = null;
                oDiag = null;
                oProjects = null;
            }
            return oProcessResponse;
        }
    }
}
