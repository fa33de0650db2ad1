/*
 * Handles an operation-log report request. It creates a fresh CBaton and shares it by reference
 * with the access-control, diagnostics, CReport and tool helpers. It then validates the request
 * token and passes each reportOperationLogs entry, in order, to CReport.ReportLogOperation.
 * Entries that return Success or Warning are echoed back in ObjectInfo with their REPORT_ID and
 * PROCESS_ID. The finally block runs shutdown diagnostics, scheduled-process handling and
 * ExitHandler on every exit path, so ProcessDetails is filled.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using MBM = Wrench_MessageBank.CMsgManager;
using TOOL = Wrench_Utilities.CTools;
using UTIL = Wrench_Utilities.CDiagnostics;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;
namespace PelvaNix.GateWay
{
    public class CReports
    {
        /// <summary>
        /// Replaced by a new CBaton on every OperationLogReport call; helpers built afterwards
        /// receive it by ref and write to its Messages.
        /// </summary>
        CBaton moBaton;
        public CReports()
        {
        }
        /// <summary>
        /// To handle operation log request
        /// </summary>
        /// <param name="oReportOperationLog"></param>
        /// <returns></returns>
        public ProcessResponse OperationLogReport(Wrench_DataContract.Report.ReportOperationLogRequest oReportOperationLog)
        {
            moBaton = new CBaton();
            bool bExist = false;
            ProcessResponse oProcessResponse = new ProcessResponse();
            CAccessControl oAccess = new CAccessControl(ref moBaton);
            UTIL oDiag = new UTIL(ref moBaton);
            CReport oReporting = new CReport(ref moBaton);
            List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
            // Unsuccess is the status a rejected login reports; inside the loop it takes each
            // entry's result.
            ReturnCode enmReturnCode = ReturnCode.Unsuccess;
            List<string> lstErrors = new List<string>();
            int i = 0;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Startup);
                //?----------------------------------------------------------------?
                //? Apply access control                                           ?
                //?----------------------------------------------------------------?
                oProcessResponse.Token = oReportOperationLog.Token;
                // A -1 login result returns early, clearing the token only when bExist came back
                // true; finally still runs and sets ProcessDetails.
                if (Convert.ToInt32(oAccess.ManageLogin(oProcessResponse.Token, ref bExist)) == -1) { if (bExist) oProcessResponse.Token = string.Empty; moBaton.Messages.ProcessStatus = (int)enmReturnCode; return oProcessResponse; }
                //?----------------------------------------------------------------?
                //? Instance tools method                                          ?
                //?----------------------------------------------------------------?
                TOOL oTools = new TOOL(ref moBaton);

                for (i = 0; i < oReportOperationLog.reportOperationLogs.Count; i++)
                {
                    moBaton.Messages.ProcessId = (int)oReportOperationLog.reportOperationLogs[i].PROCESS_ID;
                    enmReturnCode = oReporting.ReportLogOperation(oReportOperationLog.reportOperationLogs[i]);
                    // Warning counts as handled here, so an entry with a warning is still listed
                    // in ObjectInfo; entries with any other result are left out.
                    if (enmReturnCode == ReturnCode.Success || enmReturnCode == ReturnCode.Warning)
                    {
                        // ObjectInfo is created on the first handled entry, so it stays null when
                        // no entry returns Success or Warning, including for an empty list.
                        if (oProcessResponse.ObjectInfo == null)
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        // Convert.ToInt32 turns REPORT_ID and PROCESS_ID into ints; a value that
                        // cannot be converted throws, which lands in the catch below and skips the
                        // remaining entries.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo() { ObjectId = Convert.ToInt32(oReportOperationLog.reportOperationLogs[i].REPORT_ID), ProcessId = Convert.ToInt32(oReportOperationLog.reportOperationLogs[i].PROCESS_ID) });
                    }
                    // Set after each entry, so the final status is the last entry's result rather
                    // than a summary of all entries.
                    moBaton.Messages.ProcessStatus = (int)enmReturnCode;
                }
            }
            catch (Exception ex)
            {
                // Unlike the projects gateway, the raw exception text is added directly rather
                // than through MBM, and the status becomes Unsuccess rather than Failure.
                moBaton.Messages.Add(ex.Message);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Unsuccess;
            }
            finally
            {
                // Same exit sequence on every path: ExitHandler fills lstProcessDetail, which is
                // copied into the response before the local references are set to null.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Shutdown);
                TOOL oTools = new TOOL(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess();
                oTools.ExitHandler(null, ref lstProcessDetail);
                oProcessResponse.ProcessDetails = lstProcessDetail;
                oAccess = null;
                oDiag = null;
                oReporting = null;
                lstProcessDetail = null;
            }
            return oProcessResponse;
        }

    }
}
